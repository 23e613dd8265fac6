/*
 * Keeps a local SQLite file for one Oracle database, opened through a single connection that every
 * method shares. The constructor names the file from the Ora's name and id, creates it if missing
 * and opens it; CreateBaseTable then builds the tables and indexes from the DDL strings in the
 * fields, and DropBaseTable removes them. The LastDate methods return the newest stored time in
 * one table for a dbid, or DateTime.MinValue when there is none or the read fails. CheckTimeAvai
 * matches a time to a stored gvsysstat snapshot no more than 30 seconds away. The DDL keeps Oracle
 * type names, which SQLite accepts and maps to its own type affinities.
 */
using OraGlance.Engine;
using System;
using System.Data.SQLite;

namespace OraGlance.Storage
{
    public class SQLite
    {
        /// <summary>
        /// Shared by all instances; only CreateBaseTable logs through it, while DropBaseTable
        /// writes to the console instead.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Opened in the constructor and used by every method without a state check, so it must
        /// stay open from the constructor until CloseConnection. It is public, so callers can run
        /// their own commands on the same connection and share its transaction state.
        /// </summary>
        public SQLiteConnection m_dbConnection;

        public SQLite(Ora myora)
        {
            // The name is relative, so it resolves against the process's current directory. For
            // dbname ORCL and dbid 1234567890 the file is ORCL_1234567890.sqlite; another database
            // with the same name but a different dbid gets its own file.
            string db_fullname = myora.dbname + "_" + myora.dbid.ToString() + ".sqlite";

            // An existing file is opened as is, keeping its tables and rows from earlier runs.
            if (!System.IO.File.Exists(db_fullname))
            {
                // CreateFile writes an empty file, which SQLite then opens as a database with no
                // tables.
                SQLiteConnection.CreateFile(db_fullname);
            }

            m_dbConnection = new SQLiteConnection("Data Source=" + db_fullname + "; Version=3;");
            m_dbConnection.Open();
            new SQLiteCommand("PRAGMA synchronous=OFF", m_dbConnection).ExecuteNonQuery();
        }

        /// <summary>
        /// No method here reopens m_dbConnection, so every other call on this object fails after
        /// this one.
        /// </summary>
        public void CloseConnection()
        {
            m_dbConnection.Close();
        }

        /// <summary>
        /// Drops the tables inside one explicit transaction opened with "begin" and closed with
        /// "end". If any drop fails, for example because a table of CreateBaseTable does not
        /// exist, the exception escapes before "end" runs. The transaction is then left open on
        /// this connection.
        /// </summary>
        public void DropBaseTable()
        {
            new SQLiteCommand("begin", m_dbConnection).ExecuteNonQuery();
            // Dropping a table in SQLite also drops its indexes, so the indexes made by
            // CreateBaseTable need no drop statements of their own.
            new SQLiteCommand("drop table ash", m_dbConnection).ExecuteNonQuery();
            new SQLiteCommand("drop table dblist", m_dbConnection).ExecuteNonQuery();
            new SQLiteCommand("drop table gvsql", m_dbConnection).ExecuteNonQuery();
            // Only the gvsql drop prints a console line; the other drops print nothing.
            Console.WriteLine("drop table gvsql");
            new SQLiteCommand("drop table gvsqlmonitor", m_dbConnection).ExecuteNonQuery();
            new SQLiteCommand("drop table gvsysstat", m_dbConnection).ExecuteNonQuery();
            new SQLiteCommand("drop table gvsessionblockers", m_dbConnection).ExecuteNonQuery();
            new SQLiteCommand("drop table gvsqlstats", m_dbConnection).ExecuteNonQuery();
            // Nothing here creates gvsysstatold, so it is dropped only where it exists.
            new SQLiteCommand("drop table if exists gvsysstatold", m_dbConnection).ExecuteNonQuery();
            // In SQLite "end" is a synonym for COMMIT, so the drops become permanent only here;
            // closing the connection while the transaction is still open rolls them back.
            new SQLiteCommand("end", m_dbConnection).ExecuteNonQuery();

        }

        /// <summary>
        /// dbid is a long, so the text joined into the SQL holds only digits and an optional minus
        /// sign. Only Read and GetDateTime sit inside the try: an error from ExecuteReader, such as
        /// a missing gvsqlmonitor table, is raised in the using header and reaches the caller.
        /// </summary>
        public DateTime GetSqlMonitorLastDate(long dbid)
        {
            SQLiteCommand qry;
            // max compares the stored values themselves, so it gives the latest time only while
            // every row stores it in one fixed-width, year-first text form like the one shown at
            // CheckTimeAvai.
            qry = new SQLiteCommand(@"select max(sysdate) from gvsqlmonitor where dbid=" + dbid.ToString(), m_dbConnection);
            // The reader is disposed after the try, so the store's lock is not held until it is
            // garbage collected.
            using (SQLiteDataReader reader = qry.ExecuteReader())
            try
            {
                // max() without GROUP BY yields one row even when no row matches this dbid,
                // holding NULL, so this branch is taken also for an empty table; a value
                // GetDateTime cannot read goes to the catch.
                if (reader.Read()) return reader.GetDateTime(0);
                // Reached only when the query returns no row at all; new DateTime(0) equals
                // DateTime.MinValue, the value every fallback in these lookups uses for no time.
                return new DateTime(0);
            }
            catch (Exception ex)
            {
                // Callers cannot tell a failed read from an empty table, since both give
                // DateTime.MinValue.
                return new DateTime(0);
            }
        }

        /// <summary>
        /// Same lookup as GetSqlMonitorLastDate, over gvsessionblockers.sysdate, the column that
        /// idx_gvsessionblockers_1 indexes.
        /// </summary>
        public DateTime GetSessionBlockersLastDate(long dbid)
        {
            SQLiteCommand qry;
            qry = new SQLiteCommand(@"select max(sysdate) from gvsessionblockers where dbid=" + dbid.ToString(), m_dbConnection);
            using (SQLiteDataReader reader = qry.ExecuteReader())
            try
            {
                if (reader.Read()) return reader.GetDateTime(0);
                return new DateTime(0);
            }
            catch (Exception ex)
            {
                return new DateTime(0);
            }
        }
        /// <summary>
        /// Same lookup over gvsysstat, the table that CheckTimeAvai also searches.
        /// </summary>
        public DateTime GetSysstatLastDate(long dbid)
        {
            SQLiteCommand qry;
            qry = new SQLiteCommand(@"select max(sysdate) from gvsysstat where dbid=" + dbid.ToString(), m_dbConnection);
            using (SQLiteDataReader reader = qry.ExecuteReader())
            try
            {
                if (reader.Read()) return reader.GetDateTime(0);
                return new DateTime(0);
            }
            catch (Exception ex)
            {
                return new DateTime(0);
            }
        }

        /// <summary>
        /// Same lookup over gvsqlstats.
        /// </summary>
        public DateTime GetSqlStatsLastDate(long dbid)
        {
            SQLiteCommand qry;
            qry = new SQLiteCommand(@"select max(sysdate) from gvsqlstats where dbid=" + dbid.ToString(), m_dbConnection);
            using (SQLiteDataReader reader = qry.ExecuteReader())
            try
            {
                if (reader.Read()) return reader.GetDateTime(0);
                return new DateTime(0);
            }
            catch (Exception ex)
            {
                return new DateTime(0);
            }
        }

        /// <summary>
        /// Same lookup, but ash keeps its time in sample_time, the column ash_idx_1 covers; the
        /// other tables use sysdate.
        /// </summary>
        public DateTime GetAshLastDate(long dbid)
        {
            SQLiteCommand qry;
            qry = new SQLiteCommand(@"select max(sample_time) from ash where dbid=" + dbid.ToString(), m_dbConnection);
            using (SQLiteDataReader reader = qry.ExecuteReader())
            try
            {
                if (reader.Read()) return reader.GetDateTime(0);
                return new DateTime(0);
            }
            catch (Exception ex)
            {
                return new DateTime(0);
            }
        }
        /// <summary>
        /// Returns the gvsysstat sysdate for dbid that lies nearest to target if it is at most 30
        /// seconds away, otherwise DateTime.MinValue. Unlike the LastDate lookups nothing is caught
        /// here, so a missing table or an unreadable value reaches the caller.
        /// </summary>
        public DateTime CheckTimeAvai(DateTime target,long dbid)
        {

            SQLiteCommand qry;
            // strftime('%s', ...) turns each time into Unix seconds, and abs of the difference is
            // its distance from target. The inner query keeps only the nearest row and the outer
            // where tests just that row, so a farther row is never tried. Example: target 10:00:20
            // with rows at 09:59:00 and 10:00:45 gives 80 and 25; the 10:00:45 row sorts first and
            // 25 <= 30 returns it. Had the nearest row been 40 seconds away, no row would come
            // back.
            qry = new SQLiteCommand(@"
select * from (
select sysdate,abs(strftime('%s',@mydate) - strftime('%s', sysdate)) date1 from gvsysstat where dbid=@dbid
order by abs(strftime('%s',@mydate) - strftime('%s', sysdate))
limit 1) where date1<=30", m_dbConnection);
            // Bound as a parameter, unlike the dbid joined into the text of the LastDate queries;
            // it is compared with the NUMERIC DBID column as an integer.
            qry.Parameters.AddWithValue("@dbid", dbid);
            // The 'HH' format keeps the hour's leading zero, as in the stored "2024-01-05 09:05:00":
            // SQLite's strftime only parses two-digit hours.
            qry.Parameters.AddWithValue("@mydate", target.ToString("yyyy-MM-dd HH:mm:ss"));
            // The reader is disposed whichever return leaves the using.
            using (SQLiteDataReader reader = qry.ExecuteReader())
            if (reader.Read()) return reader.GetDateTime(0);
            // Reached when there is no row for dbid or the nearest one is over 30 seconds away. A
            // sysdate that strftime cannot parse gives a NULL distance, which SQLite sorts before
            // all numbers, so such a row is the one kept by limit 1 and then removed by date1<=30,
            // also ending here.
            return new DateTime(0);
        }

        /// <summary>
        /// SQLite keeps the Oracle type names as declared types and derives affinity from them:
        /// NUMBER and DATE get NUMERIC, VARCHAR2 gets TEXT because it contains CHAR, and the
        /// lengths in parentheses are not enforced.
        /// </summary>
        public readonly string gvsessionblockers = @"create table gvsessionblockers(
 INST_ID               NUMBER           ,
 SID                   NUMBER           ,
 SESS_SERIAL$          NUMBER           ,
 WAIT_ID               NUMBER           ,
 WAIT_EVENT            NUMBER           ,
 WAIT_EVENT_TEXT       VARCHAR2(64)     ,
 BLOCKER_INSTANCE_ID   NUMBER           ,
 BLOCKER_SID           NUMBER           ,
 BLOCKER_SESS_SERIAL$  NUMBER           ,
 DBID                  NUMBER           ,
 SYSDATE               DATE)";

        /// <summary>
        /// Index on the column that GetSessionBlockersLastDate aggregates; CreateBaseTable must run
        /// it after the table, since an index needs its table to exist.
        /// </summary>
        public readonly string gvsessionblockers_idx_1 = "create index idx_gvsessionblockers_1 on  gvsessionblockers(sysdate)";

        /// <summary>
        /// This table is created by none of the code in this class. It is only dropped, in
        /// DropBaseTable, where it exists.
        /// </summary>
        public readonly string gvsysstatold = @"create table gvsysstatold(
DBID             NUMBER,
INSTANCE_NUMBER  NUMBER,
INSTANCE_NAME    VARCHAR2(999),
NAME             VARCHAR2(999),
VALUE            NUMBER,
SYSDATE          DATE)";

        /// <summary>
        /// DBID and SYSDATE are not null, so an insert lacking either fails; GetSysstatLastDate and
        /// CheckTimeAvai both filter on dbid and read sysdate.
        /// </summary>
        public readonly string gvsysstat = @"create table gvsysstat(
DBID             NUMBER not null,
INSTANCE_NUMBER  NUMBER,
INSTANCE_NAME    VARCHAR2(999),
NAME             VARCHAR2(999),
VALUE            NUMBER,
SYSDATE          DATE not null)";

        /// <summary>
        /// Index on the sysdate column that GetSysstatLastDate aggregates.
        /// </summary>
        public readonly string gvsysstat_idx_1 = "create index gvsysstat_idx_1 on gvsysstat(sysdate) ";

        /// <summary>
        /// The leading space in the text is ignored by SQLite, and the 2000 on sql_text is no limit
        /// there, as the column simply has TEXT affinity.
        /// </summary>
        public readonly string gvsqlstats = @" create table gvsqlstats
 (
 sql_id                                             VARCHAR2(999),
 elapsed                                            NUMBER,
 sql_text                                           VARCHAR2(2000),
 dbid                                               NUMBER not null,
 sysdate                                            DATE not null)";

        /// <summary>
        /// Created in CreateBaseTable right after gvsqlstats itself.
        /// </summary>
        public readonly string gvsqlstats_idx_1 = "create index gvsqlstats_idx_1 on gvsqlstats(sysdate) ";

        /// <summary>
        /// Declared before the table it indexes, but CreateBaseTable runs gvsqlmonitor first and
        /// this index later, the order SQLite needs.
        /// </summary>
        public readonly string gvsqlmonitor_idx_1 = "create index gvsqlmonitor_idx_1 on gvsqlmonitor(sysdate) ";
        /// <summary>
        /// Only DBID and SYSDATE are not null. The CLOB columns get TEXT affinity and RAW(8) gets
        /// NUMERIC, since RAW contains none of the keywords SQLite maps to other affinities.
        /// </summary>
        public readonly string gvsqlmonitor = @"create table gvsqlmonitor(
 DBID                                               NUMBER      not null      ,
 SYSDATE                                            DATE        not null      ,
 INST_ID                                            NUMBER            ,
 KEY                                                NUMBER            ,
 STATUS                                             VARCHAR2(19)      ,
 USER$                                              NUMBER            ,
 USERNAME                                           VARCHAR2(30)      ,
 MODULE                                             VARCHAR2(64)      ,
 ACTION                                             VARCHAR2(64)      ,
 SERVICE_NAME                                       VARCHAR2(64)      ,
 CLIENT_IDENTIFIER                                  VARCHAR2(64)      ,
 CLIENT_INFO                                        VARCHAR2(64)      ,
 PROGRAM                                            VARCHAR2(64)      ,
 PLSQL_ENTRY_OBJECT_ID                              NUMBER            ,
 PLSQL_ENTRY_SUBPROGRAM_ID                          NUMBER            ,
 PLSQL_OBJECT_ID                                    NUMBER            ,
 PLSQL_SUBPROGRAM_ID                                NUMBER            ,
 FIRST_REFRESH_TIME                                 DATE              ,
 LAST_REFRESH_TIME                                  DATE              ,
 REFRESH_COUNT                                      NUMBER            ,
 SID                                                NUMBER            ,
 PROCESS_NAME                                       VARCHAR2(5)       ,
 SQL_ID                                             VARCHAR2(13)      ,
 SQL_TEXT                                           VARCHAR2(2000)    ,
 IS_FULL_SQLTEXT                                    VARCHAR2(1)       ,
 SQL_EXEC_START                                     DATE              ,
 SQL_EXEC_ID                                        NUMBER            ,
 SQL_PLAN_HASH_VALUE                                NUMBER            ,
 EXACT_MATCHING_SIGNATURE                           NUMBER            ,
 FORCE_MATCHING_SIGNATURE                           NUMBER            ,
 SQL_CHILD_ADDRESS                                  RAW(8)            ,
 SESSION_SERIAL$                                    NUMBER            ,
 PX_IS_CROSS_INSTANCE                               VARCHAR2(1)       ,
 PX_MAXDOP                                          NUMBER            ,
 PX_MAXDOP_INSTANCES                                NUMBER            ,
 PX_SERVERS_REQUESTED                               NUMBER            ,
 PX_SERVERS_ALLOCATED                               NUMBER            ,
 PX_SERVER$                                         NUMBER            ,
 PX_SERVER_GROUP                                    NUMBER            ,
 PX_SERVER_SET                                      NUMBER            ,
 PX_QCINST_ID                                       NUMBER            ,
 PX_QCSID                                           NUMBER            ,
 ERROR_NUMBER                                       VARCHAR2(40)      ,
 ERROR_FACILITY                                     VARCHAR2(4)       ,
 ERROR_MESSAGE                                      VARCHAR2(256)     ,
 BINDS_XML                                          CLOB              ,
 OTHER_XML                                          CLOB              ,
 ELAPSED_TIME                                       NUMBER            ,
 QUEUING_TIME                                       NUMBER            ,
 CPU_TIME                                           NUMBER            ,
 FETCHES                                            NUMBER            ,
 BUFFER_GETS                                        NUMBER            ,
 DISK_READS                                         NUMBER            ,
 DIRECT_WRITES                                      NUMBER            ,
 IO_INTERCONNECT_BYTES                              NUMBER            ,
 PHYSICAL_READ_REQUESTS                             NUMBER            ,
 PHYSICAL_READ_BYTES                                NUMBER            ,
 PHYSICAL_WRITE_REQUESTS                            NUMBER            ,
 PHYSICAL_WRITE_BYTES                               NUMBER            ,
 APPLICATION_WAIT_TIME                              NUMBER            ,
 CONCURRENCY_WAIT_TIME                              NUMBER            ,
 CLUSTER_WAIT_TIME                                  NUMBER            ,
 USER_IO_WAIT_TIME                                  NUMBER            ,
 PLSQL_EXEC_TIME                                    NUMBER            ,
 JAVA_EXEC_TIME                                     NUMBER            ,
 RM_LAST_ACTION                                     VARCHAR2(48)      ,
 RM_LAST_ACTION_REASON                              VARCHAR2(30)      ,
 RM_LAST_ACTION_TIME                                DATE              ,
 RM_CONSUMER_GROUP                                  VARCHAR2(30)      )";

        /// <summary>
        /// The field name differs from the table name: this creates dblist, which DropBaseTable
        /// drops by that name. Its three columns match the three values Ora reads from v$database.
        /// </summary>
        public readonly string dbtable = @"create table dblist(
DBID NUMBER,
NAME VARCHAR2(999),
DB_UNIQUE_NAME VARCHAR2(999)
)";

        /// <summary>
        /// Creates gvsql, which gets no index in CreateBaseTable. FIRST_LOAD_TIME and
        /// LAST_LOAD_TIME are declared as text, while LAST_ACTIVE_TIME is DATE and so gets NUMERIC
        /// affinity.
        /// </summary>
        public readonly string gvsqltable = @"create table gvsql(
 DBID                                               NUMBER,
 INST_ID                                            NUMBER          ,
 SQL_TEXT                                           VARCHAR2(1000)  ,
 SQL_FULLTEXT                                       CLOB            ,
 SQL_ID                                             VARCHAR2(13)    ,
 SHARABLE_MEM                                       NUMBER          ,
 PERSISTENT_MEM                                     NUMBER          ,
 RUNTIME_MEM                                        NUMBER          ,
 SORTS                                              NUMBER          ,
 LOADED_VERSIONS                                    NUMBER          ,
 OPEN_VERSIONS                                      NUMBER          ,
 USERS_OPENING                                      NUMBER          ,
 FETCHES                                            NUMBER          ,
 EXECUTIONS                                         NUMBER          ,
 PX_SERVERS_EXECUTIONS                              NUMBER          ,
 END_OF_FETCH_COUNT                                 NUMBER          ,
 USERS_EXECUTING                                    NUMBER          ,
 LOADS                                              NUMBER          ,
 FIRST_LOAD_TIME                                    VARCHAR2(19)    ,
 INVALIDATIONS                                      NUMBER          ,
 PARSE_CALLS                                        NUMBER          ,
 DISK_READS                                         NUMBER          ,
 DIRECT_WRITES                                      NUMBER          ,
 BUFFER_GETS                                        NUMBER          ,
 APPLICATION_WAIT_TIME                              NUMBER          ,
 CONCURRENCY_WAIT_TIME                              NUMBER          ,
 CLUSTER_WAIT_TIME                                  NUMBER          ,
 USER_IO_WAIT_TIME                                  NUMBER          ,
 PLSQL_EXEC_TIME                                    NUMBER          ,
 JAVA_EXEC_TIME                                     NUMBER          ,
 ROWS_PROCESSED                                     NUMBER          ,
 COMMAND_TYPE                                       NUMBER          ,
 OPTIMIZER_MODE                                     VARCHAR2(10)    ,
 OPTIMIZER_COST                                     NUMBER          ,
 OPTIMIZER_ENV                                      RAW(2000)       ,
 OPTIMIZER_ENV_HASH_VALUE                           NUMBER          ,
 PARSING_USER_ID                                    NUMBER          ,
 PARSING_SCHEMA_ID                                  NUMBER          ,
 PARSING_SCHEMA_NAME                                VARCHAR2(30)    ,
 KEPT_VERSIONS                                      NUMBER          ,
 ADDRESS                                            RAW(8)          ,
 TYPE_CHK_HEAP                                      RAW(8)          ,
 HASH_VALUE                                         NUMBER          ,
 OLD_HASH_VALUE                                     NUMBER          ,
 PLAN_HASH_VALUE                                    NUMBER          ,
 CHILD_NUMBER                                       NUMBER          ,
 SERVICE                                            VARCHAR2(64)    ,
 SERVICE_HASH                                       NUMBER          ,
 MODULE                                             VARCHAR2(64)    ,
 MODULE_HASH                                        NUMBER          ,
 ACTION                                             VARCHAR2(64)    ,
 ACTION_HASH                                        NUMBER          ,
 SERIALIZABLE_ABORTS                                NUMBER          ,
 OUTLINE_CATEGORY                                   VARCHAR2(64)    ,
 CPU_TIME                                           NUMBER          ,
 ELAPSED_TIME                                       NUMBER          ,
 OUTLINE_SID                                        NUMBER          ,
 CHILD_ADDRESS                                      RAW(8)          ,
 SQLTYPE                                            NUMBER          ,
 REMOTE                                             VARCHAR2(1)     ,
 OBJECT_STATUS                                      VARCHAR2(19)    ,
 LITERAL_HASH_VALUE                                 NUMBER          ,
 LAST_LOAD_TIME                                     VARCHAR2(19)    ,
 IS_OBSOLETE                                        VARCHAR2(1)     ,
 IS_BIND_SENSITIVE                                  VARCHAR2(1)     ,
 IS_BIND_AWARE                                      VARCHAR2(1)     ,
 IS_SHAREABLE                                       VARCHAR2(1)     ,
 CHILD_LATCH                                        NUMBER          ,
 SQL_PROFILE                                        VARCHAR2(64)    ,
 SQL_PATCH                                          VARCHAR2(30)    ,
 SQL_PLAN_BASELINE                                  VARCHAR2(30)    ,
 PROGRAM_ID                                         NUMBER          ,
 PROGRAM_LINE                                       NUMBER          ,
 EXACT_MATCHING_SIGNATURE                           NUMBER          ,
 FORCE_MATCHING_SIGNATURE                           NUMBER          ,
 LAST_ACTIVE_TIME                                   DATE            ,
 BIND_DATA                                          RAW(2000)       ,
 TYPECHECK_MEM                                      NUMBER          ,
 IO_CELL_OFFLOAD_ELIGIBLE_BYTES                     NUMBER          ,
 IO_INTERCONNECT_BYTES                              NUMBER          ,
 PHYSICAL_READ_REQUESTS                             NUMBER          ,
 PHYSICAL_READ_BYTES                                NUMBER          ,
 PHYSICAL_WRITE_REQUESTS                            NUMBER          ,
 PHYSICAL_WRITE_BYTES                               NUMBER          ,
 OPTIMIZED_PHY_READ_REQUESTS                        NUMBER          ,
 LOCKED_TOTAL                                       NUMBER          ,
 PINNED_TOTAL                                       NUMBER          ,
 IO_CELL_UNCOMPRESSED_BYTES                         NUMBER          ,
 IO_CELL_OFFLOAD_RETURNED_BYTES                     NUMBER          )";

        /// <summary>
        /// The only private DDL field, used only by CreateBaseTable. SQLite accepts the trailing
        /// semicolon after the single statement. SAMPLE_TIME is the column that GetAshLastDate
        /// reads and ash_idx_1 indexes.
        /// </summary>
        private readonly string ashtable = @"create table ash (
 DBID                                               NUMBER,
 INST_ID                                            NUMBER,
 SAMPLE_ID                                          NUMBER ,
 SAMPLE_TIME                                        DATE       ,
 IS_AWR_SAMPLE                                      VARCHAR2(1)        ,
 SESSION_ID                                         NUMBER             ,
 SESSION_SERIAL$                                    NUMBER             ,
 SESSION_TYPE                                       VARCHAR2(10)       ,
 FLAGS                                              NUMBER             ,
 USER_ID                                            NUMBER             ,
 SQL_ID                                             VARCHAR2(13)       ,
 IS_SQLID_CURRENT                                   VARCHAR2(1)        ,
 SQL_CHILD_NUMBER                                   NUMBER             ,
 SQL_OPCODE                                         NUMBER             ,
 SQL_OPNAME                                         VARCHAR2(64)       ,
 FORCE_MATCHING_SIGNATURE                           NUMBER             ,
 TOP_LEVEL_SQL_ID                                   VARCHAR2(13)       ,
 TOP_LEVEL_SQL_OPCODE                               NUMBER             ,
 SQL_PLAN_HASH_VALUE                                NUMBER             ,
 SQL_PLAN_LINE_ID                                   NUMBER             ,
 SQL_PLAN_OPERATION                                 VARCHAR2(30)       ,
 SQL_PLAN_OPTIONS                                   VARCHAR2(30)       ,
 SQL_EXEC_ID                                        NUMBER             ,
 SQL_EXEC_START                                     DATE               ,
 PLSQL_ENTRY_OBJECT_ID                              NUMBER             ,
 PLSQL_ENTRY_SUBPROGRAM_ID                          NUMBER             ,
 PLSQL_OBJECT_ID                                    NUMBER             ,
 PLSQL_SUBPROGRAM_ID                                NUMBER             ,
 QC_INSTANCE_ID                                     NUMBER             ,
 QC_SESSION_ID                                      NUMBER             ,
 QC_SESSION_SERIAL$                                 NUMBER             ,
 PX_FLAGS                                           NUMBER             ,
 EVENT                                              VARCHAR2(64)       ,
 EVENT_ID                                           NUMBER             ,
 EVENT$                                             NUMBER             ,
 SEQ$                                               NUMBER             ,
 P1TEXT                                             VARCHAR2(64)       ,
 P1                                                 NUMBER             ,
 P2TEXT                                             VARCHAR2(64)       ,
 P2                                                 NUMBER             ,
 P3TEXT                                             VARCHAR2(64)       ,
 P3                                                 NUMBER             ,
 WAIT_CLASS                                         VARCHAR2(64)       ,
 WAIT_CLASS_ID                                      NUMBER             ,
 WAIT_TIME                                          NUMBER             ,
 SESSION_STATE                                      VARCHAR2(7)        ,
 TIME_WAITED                                        NUMBER             ,
 BLOCKING_SESSION_STATUS                            VARCHAR2(11)       ,
 BLOCKING_SESSION                                   NUMBER             ,
 BLOCKING_SESSION_SERIAL$                           NUMBER             ,
 BLOCKING_INST_ID                                   NUMBER             ,
 BLOCKING_HANGCHAIN_INFO                            VARCHAR2(1)        ,
 CURRENT_OBJ$                                       NUMBER             ,
 CURRENT_FILE$                                      NUMBER             ,
 CURRENT_BLOCK$                                     NUMBER             ,
 CURRENT_ROW$                                       NUMBER             ,
 TOP_LEVEL_CALL$                                    NUMBER             ,
 TOP_LEVEL_CALL_NAME                                VARCHAR2(64)       ,
 CONSUMER_GROUP_ID                                  NUMBER             ,
 XID                                                RAW(8)             ,
 REMOTE_INSTANCE$                                   NUMBER             ,
 TIME_MODEL                                         NUMBER             ,
 IN_CONNECTION_MGMT                                 VARCHAR2(1)        ,
 IN_PARSE                                           VARCHAR2(1)        ,
 IN_HARD_PARSE                                      VARCHAR2(1)        ,
 IN_SQL_EXECUTION                                   VARCHAR2(1)        ,
 IN_PLSQL_EXECUTION                                 VARCHAR2(1)        ,
 IN_PLSQL_RPC                                       VARCHAR2(1)        ,
 IN_PLSQL_COMPILATION                               VARCHAR2(1)        ,
 IN_JAVA_EXECUTION                                  VARCHAR2(1)        ,
 IN_BIND                                            VARCHAR2(1)        ,
 IN_CURSOR_CLOSE                                    VARCHAR2(1)        ,
 IN_SEQUENCE_LOAD                                   VARCHAR2(1)        ,
 CAPTURE_OVERHEAD                                   VARCHAR2(1)        ,
 REPLAY_OVERHEAD                                    VARCHAR2(1)        ,
 IS_CAPTURED                                        VARCHAR2(1)        ,
 IS_REPLAYED                                        VARCHAR2(1)        ,
 SERVICE_HASH                                       NUMBER             ,
 PROGRAM                                            VARCHAR2(64)       ,
 MODULE                                             VARCHAR2(64)       ,
 ACTION                                             VARCHAR2(64)       ,
 CLIENT_ID                                          VARCHAR2(64)       ,
 MACHINE                                            VARCHAR2(64)       ,
 PORT                                               NUMBER             ,
 ECID                                               VARCHAR2(64)       ,
 DBREPLAY_FILE_ID                                   NUMBER             ,
 DBREPLAY_CALL_COUNTER                              NUMBER             ,
 TM_DELTA_TIME                                      NUMBER             ,
 TM_DELTA_CPU_TIME                                  NUMBER             ,
 TM_DELTA_DB_TIME                                   NUMBER             ,
 DELTA_TIME                                         NUMBER             ,
 DELTA_READ_IO_REQUESTS                             NUMBER             ,
 DELTA_WRITE_IO_REQUESTS                            NUMBER             ,
 DELTA_READ_IO_BYTES                                NUMBER             ,
 DELTA_WRITE_IO_BYTES                               NUMBER             ,
 DELTA_INTERCONNECT_IO_BYTES                        NUMBER             ,
 PGA_ALLOCATED                                      NUMBER             ,
 TEMP_SPACE_ALLOCATED                               NUMBER            );";

        /// <summary>
        /// Must run after ashtable in CreateBaseTable.
        /// </summary>
        public readonly string ash_idx_1 = "create index ash_idx_1 on ash(SAMPLE_TIME) ";

        /// <summary>
        /// Creates every table and index inside one begin/end transaction. If any object already
        /// exists, the statement fails and nothing is created, so this is meant for a fresh file
        /// only.
        /// </summary>
        public void CreateBaseTable()
        {
            // If this connection already has an open transaction, for example one left by a failed
            // DropBaseTable, this begin throws before the try, so no rollback runs and that
            // transaction stays open.
            new SQLiteCommand("begin", m_dbConnection).ExecuteNonQuery();
            try
            {
                // Each statement runs at once, so an error such as "table already exists" is thrown
                // here and the tables created before it are rolled back.
                new SQLiteCommand(this.ashtable, m_dbConnection).ExecuteNonQuery();
                // Each log line is written as its step succeeds, so after a later failure and
                // rollback the log can still name tables that no longer exist.
                logger.Info("sqlite: created table ASH ");
                new SQLiteCommand(this.dbtable, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created table DBLIST ");
                new SQLiteCommand(this.gvsqltable, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created table gv$sql ");
                new SQLiteCommand(this.gvsqlmonitor, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created table gv$sql_monitor ");
                new SQLiteCommand(this.gvsysstat, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created table gv$sysstat ");
                // Each index follows its own table; moving one above its table makes it fail with
                // no such table and rolls back the whole call.
                new SQLiteCommand(this.gvsysstat_idx_1, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created index gvsysstat_idx_1 ");
                new SQLiteCommand(this.gvsqlmonitor_idx_1, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created index gvsqlmonitor_idx_1 ");
                new SQLiteCommand(this.ash_idx_1, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created index ash_idx_1 ");
                new SQLiteCommand(this.gvsqlstats, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created table gv$sqlstats ");
                new SQLiteCommand(this.gvsqlstats_idx_1, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created index gvsqlstats_idx_1 ");
                new SQLiteCommand(this.gvsessionblockers, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created table gvsessionblockers ");
                new SQLiteCommand(this.gvsessionblockers_idx_1, m_dbConnection).ExecuteNonQuery();
                logger.Info("sqlite: created index gvsessionblockers_idx_1 ");
                // "end" commits everything created since "begin".
                new SQLiteCommand("end", m_dbConnection).ExecuteNonQuery();
            }
            catch
            {
                // Undoes every table and index created since begin. If the rollback itself throws,
                // that error replaces the original one; otherwise throw; rethrows the original
                // with its stack trace.
                new SQLiteCommand("rollback", m_dbConnection).ExecuteNonQuery();
                throw;
            }
        }




    }
}
