/*
 * Samples Oracle performance views over one shared OracleConnection, copies each sample into a
 * local SQLite store tagged with the database's dbid, and queries that store back for display. The
 * Save methods fetch a DataTable through a Get reader, and SaveData writes it in one transaction
 * with an insert built from the table's own column names, so each local table needs matching
 * columns once '#' has become '$'. Snapshot captures carry Oracle's SYSDATE, which is the same for
 * every row of one query. The local readers select one capture by that value, or an ASH
 * sample_time window, ending either at the latest stored time or at a caller's target. A few
 * methods query Oracle directly for SQL text, execution history and SQL Tuning Advisor tasks and
 * reports.
 */
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using OraGlance.Storage;
using System.Data.SQLite;
using NLog;
namespace OraGlance.Engine
{
    public class PerfView
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Local SQLite wrapper: its m_dbConnection runs every insert and local query in this
        /// class, and it supplies the latest stored time per table for a dbid.
        /// </summary>
        public SQLite mysl;
        /// <summary>
        /// Shared by every Oracle read here; RunTuningTask's three steps must run in the one
        /// session this connection gives, so that enabled DBMS_OUTPUT can be read back.
        /// </summary>
        public OracleConnection oracleConnection;
        /// <summary>
        /// Built from the same connection; its dbid is written into every stored row and filters
        /// every local query, while dbname appears only in log lines.
        /// </summary>
        public Ora oracleInstance;
        public PerfView(SQLite sl,OracleConnection ocn)
        {
            this.mysl = sl;
            this.oracleConnection = ocn;
            oracleInstance = new Ora(ocn);

        }

        /// <summary>
        /// Writes all rows of dt into targetname inside one SQLite transaction. 'begin' opens it,
        /// ExecuteSQL runs the generated insert once per row, and 'end', SQLite's COMMIT, makes the
        /// whole sample visible at once. The named table must already have a column for each
        /// DataTable column plus dbid.
        /// </summary>
        public void SaveData(DataTable dt,String targetname)
        {
            String thesql = BuildInsertSQL(dt, targetname);
            Console.WriteLine(thesql);
            // 'begin' runs before the try, so if it fails no rollback is attempted and the error
            // goes straight to the caller.
            SQLiteCommand mycommand = new SQLiteCommand("begin", mysl.m_dbConnection);
            mycommand.ExecuteNonQuery();
            try
            {
                mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
                ExecuteSQL(dt, mycommand);
                mycommand = new SQLiteCommand("end", mysl.m_dbConnection);
                mycommand.ExecuteNonQuery();
            }
            catch
            {
                // A failed insert is rolled back, so the sample stores nothing and the next "begin"
                // opens a transaction of its own.
                new SQLiteCommand("rollback", mysl.m_dbConnection).ExecuteNonQuery();
                throw;
            }
        }


        /// <summary>
        /// Captures one snapshot of the counters from GetSysstat into gvsysstat; errors from Oracle
        /// or SQLite propagate to the caller.
        /// </summary>
        public void SaveSysstat()
        {
            DataTable dt = GetSysstat();
            logger.Info("db " + oracleInstance.dbname + ":" + oracleInstance.dbid + " gv$sysstat loaded into sqlite : " + dt.Rows.Count + " rows");
            SaveData(dt, "gvsysstat");
        }
        /// <summary>
        /// Reads the current waiter and blocker pairs with SYSDATE attached. After GetOraData's
        /// rename the two serial# columns come back as SESS_SERIAL$ and BLOCKER_SESS_SERIAL$, the
        /// names GetSB concatenates.
        /// </summary>
        public DataTable GetSessionBlockers()
        {
            return GetOraData(@"
select
sysdate              ,
INST_ID              ,
SID                  ,
SESS_SERIAL#         ,
WAIT_ID              ,
WAIT_EVENT           ,
WAIT_EVENT_TEXT      ,
BLOCKER_INSTANCE_ID  ,
BLOCKER_SID          ,
BLOCKER_SESS_SERIAL#
from gv$session_blockers
");
        }
        /// <summary>
        /// Unlike the other Save methods, any failure here is logged at Info level and swallowed,
        /// so the caller continues.
        /// </summary>
        public void SaveSessionBlockers()
        {
            try
            {
                DataTable dt = GetSessionBlockers();
                logger.Info("db " + oracleInstance.dbname + ":" + oracleInstance.dbid + " gv$session_blockers loaded into sqlite : " + dt.Rows.Count + " rows");
                SaveData(dt, "gvsessionblockers");
            }
            catch (Exception ex)
            {
                logger.Info("SaveSessionBlockers error with " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the blocker pairs from the stored snapshot closest to target, as three display
        /// strings per row. Returns null when that snapshot is more than two minutes from target,
        /// when none is stored or when any step fails.
        /// </summary>
        public DataTable GetSB(DateTime target)
        {
            try
            {
                // Finds the stored sysdate nearest target by absolute difference in seconds;
                // strftime('%s') turns both times into epoch seconds. With snapshots at 10:00:00
                // and 10:01:00 and a target of 10:00:40, the differences are 40 and 20, so
                // 10:01:00 wins.
                String thesql = "select sysdate from gvsessionblockers where dbid=@dbid order by abs(strftime('%s',@sysdate) - strftime('%s', sysdate)) limit 1";
                SQLiteCommand vcommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
                vcommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
                vcommand.Parameters.AddWithValue("@sysdate", target.ToString("yyyy-MM-dd HH:mm:ss"));
                SQLiteDataReader r = vcommand.ExecuteReader();
                // With no stored rows for this dbid, Read finds nothing and GetDateTime throws,
                // which lands in the catch and yields null.
                r.Read();
                DateTime realdate = r.GetDateTime(0);
                r.Close();
                // Both directions are checked, so the gap is absolute. Target 10:05:00 with a
                // nearest capture at 10:03:30 gives 1.5 minutes and carries on; a nearest capture
                // at 10:02:00 gives 3 minutes and returns null.
                if ((target - realdate).TotalMinutes > 2 || (realdate - target).TotalMinutes > 2)
                {
                    return null;
                }


                // Repeats the nearest-time subquery with the same parameters rather than binding
                // realdate. Each row joins inst_id, sid and serial into text for both the waiting
                // session and its blocker, with the wait event text as waiting_for.
                thesql = "select 'inst_id:'||inst_id||' sid:' ||sid|| ' SESSION_SERIAL#:'||SESS_SERIAL$ waiter, wait_event_text waiting_for ,  'inst_id:'||blocker_instance_id||' sid:' ||blocker_sid|| ' SESSION_SERIAL#:'||blocker_SESS_SERIAL$ blocker from gvsessionblockers where dbid=@dbid and sysdate=(select sysdate from gvsessionblockers where dbid=@dbid order by abs(strftime('%s',@sysdate) - strftime('%s', sysdate)) limit 1)";
                SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
                mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
                mycommand.Parameters.AddWithValue("@sysdate", target.ToString("yyyy-MM-dd HH:mm:ss"));
                DataTable dt = new DataTable();
                SQLiteDataReader dr = mycommand.ExecuteReader();
                dt.Load(dr);
                return dt;
            }
            catch (Exception ex)
            {
                logger.Info("error in GetSB(DateTime target) " +ex.Message+" "+ ex.StackTrace);
                return null;
            }
          
        }

        /// <summary>
        /// Live variant: uses the newest stored blocker snapshot for this dbid and returns null
        /// once it is more than two minutes older than the local clock.
        /// </summary>
        public DataTable GetSB()
        {
            DateTime lastdate = mysl.GetSessionBlockersLastDate(oracleInstance.dbid);
            
            Console.WriteLine("GetSB date is " + lastdate.ToString());
            if ((DateTime.Now - lastdate).TotalMinutes > 2)
            {
                return null;
            }

            // Selects every row whose sysdate equals that latest time, which is one whole capture
            // since all its rows share one SYSDATE.
            String thesql = "select 'inst_id:'||inst_id||' sid:' ||sid|| ' SESSION_SERIAL#:'||SESS_SERIAL$ waiter, wait_event_text waiting_for ,  'inst_id:'||blocker_instance_id||' sid:' ||blocker_sid|| ' SESSION_SERIAL#:'||blocker_SESS_SERIAL$ blocker from gvsessionblockers where dbid=@dbid and sysdate=@sysdate";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
            mycommand.Parameters.AddWithValue("@sysdate", lastdate.ToString("yyyy-MM-dd HH:mm:ss") );
            DataTable dt = new DataTable();
            SQLiteDataReader dr = mycommand.ExecuteReader();
            dt.Load(dr);
            return dt;
        }
        /// <summary>
        /// Collects one set of counters per instance. It joins the chosen gv$sysstat statistics to
        /// their names, adds OS CPU time figures from gv$osstat, and adds the two message-received
        /// counters from gv$dlm_misc. All three branches return the same five columns, so UNION ALL
        /// can stack them. Oracle evaluates SYSDATE once per statement, so every row of a capture
        /// carries the same timestamp.
        /// </summary>
        public DataTable GetSysstat()
        {
            String thesql = @"SELECT
    a.instance_number,
    a.instance_name,
    b.name,
    c.value,
    SYSDATE
FROM
    gv$instance a,
    gv$statname b,
    gv$sysstat c
WHERE
    a.inst_id = b.inst_id
    AND b.inst_id = c.inst_id
    AND b.statistic# = c.statistic#
    AND b.name IN (
        'execute count',
        'parse count (hard)',
        'parse count (total)',
        'physical read total IO requests',
        'physical read total bytes',
        'physical write total IO requests',
        'physical write total bytes',
        'redo size',
        'session logical reads',
        'user commits',
        'cell physical IO interconnect bytes returned by smart scan',
        'cell physical IO bytes saved by storage index',
        'cell flash cache read hits',
        'gc cr blocks served',
        'gc current blocks served',
        'gc cr blocks received',
        'gc current blocks received',
        'gcs messages sent',
        'ges messages sent'
    )
UNION ALL
SELECT
    d.inst_id,
    e.instance_name,
    d.stat_name,
    d.value,
    SYSDATE
FROM
    gv$osstat d,
    gv$instance e
WHERE
    d.inst_id = e.inst_id
    AND d.stat_name IN (
        'IDLE_TIME',
        'USER_TIME',
        'SYS_TIME',
        'IOWAIT_TIME',
        'BUSY_TIME',
        'NICE_TIME',
        'NUM_CPU_CORES'
    )
UNION ALL
SELECT
    i.inst_id,
    i.instance_name,
    d.name,
    d.value,
    SYSDATE
FROM
    gv$instance i,
    gv$dlm_misc d
WHERE
    i.inst_id = d.inst_id
    AND d.name IN (
        'gcs msgs received',
        'ges msgs received'
    )";
            return GetOraData(thesql);

        }

        /// <summary>
        /// Fetches ASH samples newer than the latest sample_time already stored for this dbid, so
        /// repeated calls copy only new samples. The strict &gt; keeps the boundary sample from
        /// being inserted a second time.
        /// </summary>
        public DataTable GetAsh()
        {
            DateTime lastdate = mysl.GetAshLastDate(oracleInstance.dbid);
            Console.WriteLine("lastdate is " + lastdate.ToString());
            String thesql = @"select
 INST_ID                        ,
 SAMPLE_ID                      ,
 SAMPLE_TIME                    ,
 IS_AWR_SAMPLE                  ,
 SESSION_ID                     ,
 SESSION_SERIAL#                ,
 SESSION_TYPE                   ,
 FLAGS                          ,
 USER_ID                        ,
 SQL_ID                         ,
 IS_SQLID_CURRENT               ,
 SQL_CHILD_NUMBER               ,
 SQL_OPCODE                     ,
 FORCE_MATCHING_SIGNATURE       ,
 TOP_LEVEL_SQL_ID               ,
 TOP_LEVEL_SQL_OPCODE           ,
 SQL_OPNAME                     ,
 SQL_PLAN_HASH_VALUE            ,
 SQL_PLAN_LINE_ID               ,
 SQL_PLAN_OPERATION             ,
 SQL_PLAN_OPTIONS               ,
 SQL_EXEC_ID                    ,
 SQL_EXEC_START                 ,
 PLSQL_ENTRY_OBJECT_ID          ,
 PLSQL_ENTRY_SUBPROGRAM_ID      ,
 PLSQL_OBJECT_ID                ,
 PLSQL_SUBPROGRAM_ID            ,
 QC_INSTANCE_ID                 ,
 QC_SESSION_ID                  ,
 QC_SESSION_SERIAL#             ,
 EVENT                          ,
 EVENT_ID                       ,
 EVENT#                         ,
 SEQ#                           ,
 P1TEXT                         ,
 P1                             ,
 P2TEXT                         ,
 P2                             ,
 P3TEXT                         ,
 P3                             ,
 WAIT_CLASS                     ,
 WAIT_CLASS_ID                  ,
 WAIT_TIME                      ,
 SESSION_STATE                  ,
 TIME_WAITED                    ,
 BLOCKING_SESSION_STATUS        ,
 BLOCKING_SESSION               ,
 BLOCKING_SESSION_SERIAL#       ,
 BLOCKING_INST_ID               ,
 BLOCKING_HANGCHAIN_INFO        ,
 CURRENT_OBJ#                   ,
 CURRENT_FILE#                  ,
 CURRENT_BLOCK#                 ,
 CURRENT_ROW#                   ,
 TOP_LEVEL_CALL#                ,
 TOP_LEVEL_CALL_NAME            ,
 CONSUMER_GROUP_ID              ,
 XID                            ,
 REMOTE_INSTANCE#               ,
 TIME_MODEL                     ,
 IN_CONNECTION_MGMT             ,
 IN_PARSE                       ,
 IN_HARD_PARSE                  ,
 IN_SQL_EXECUTION               ,
 IN_PLSQL_EXECUTION             ,
 IN_PLSQL_RPC                   ,
 IN_PLSQL_COMPILATION           ,
 IN_JAVA_EXECUTION              ,
 IN_BIND                        ,
 IN_CURSOR_CLOSE                ,
 IN_SEQUENCE_LOAD               ,
 CAPTURE_OVERHEAD               ,
 REPLAY_OVERHEAD                ,
 IS_CAPTURED                    ,
 IS_REPLAYED                    ,
 SERVICE_HASH                   ,
 PROGRAM                        ,
 MODULE                         ,
 ACTION                         ,
 CLIENT_ID                      ,
 MACHINE                        ,
 PORT                           ,
 ECID                           ,
 TM_DELTA_TIME                  ,
 TM_DELTA_CPU_TIME              ,
 TM_DELTA_DB_TIME               ,
 DELTA_TIME                     ,
 DELTA_READ_IO_REQUESTS         ,
 DELTA_WRITE_IO_REQUESTS        ,
 DELTA_READ_IO_BYTES            ,
 DELTA_WRITE_IO_BYTES           ,
 DELTA_INTERCONNECT_IO_BYTES    ,
 PGA_ALLOCATED                  ,
 TEMP_SPACE_ALLOCATED            from gv$active_session_history where sample_time >:date1 ";
            OracleCommand command = new OracleCommand(thesql, oracleConnection);
            // The parameter is unnamed and is bound by position to :date1. It is a TimeStamp, as
            // sample_time is, so the stored sample's fraction of a second is kept.
            OracleParameter date1 = new OracleParameter();
            date1.OracleDbType = OracleDbType.TimeStamp;
            command.Parameters.Add(date1);
            date1.Value = lastdate;
            OracleDataReader reader = command.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(reader);
            // Renames columns such as SESSION_SERIAL# to SESSION_SERIAL$ so the names can be
            // written unquoted in SQLite statements and parameters by BuildInsertSQL. Changing
            // ColumnName does not alter the collection, so the foreach can go on.
            foreach (DataColumn item in dt.Columns)
            {
                if (item.ColumnName.Contains("#"))
                {
                    dt.Columns[item.ColumnName].ColumnName = item.ColumnName.Replace("#", "$");
                }

            }
            reader.Close();
            return dt;
        }

        /// <summary>
        /// Takes the five statements with the highest cumulative elapsed_time across all instances.
        /// ROWNUM is applied outside the ordered inline view, so it cuts the list after sorting.
        /// elapsed is in seconds: 3,500,000 microseconds becomes 3.5.
        /// </summary>
        public DataTable GetGVSqlStats()
        {
            return GetOraData(@" select sql_id,elapsed,sql_text,sysdate from (
 select sql_id, elapsed_time / 1000000 as elapsed, sql_text
 from   GV$SQLSTATS
 order by elapsed_time desc
) where ROWNUM <= 5
 ");
        }

        /// <summary>
        /// Stores that top-five list as one gvsqlstats snapshot.
        /// </summary>
        public void SaveSqlStats()
        {
            DataTable dt = GetGVSqlStats();
            logger.Info("db " + oracleInstance.dbname + ":" + oracleInstance.dbid + " gv$sqlstats loaded into sqlite : " + dt.Rows.Count + " rows");
            SaveData(dt, "gvsqlstats");
        }

        /// <summary>
        /// Returns the top-statement list from the newest gvsqlstats snapshot for this dbid. No age
        /// limit is applied, so the last capture is returned however old it is.
        /// </summary>
        public DataTable GetExpensiveStats()
        {
            DateTime lastdate = mysl.GetSqlStatsLastDate(oracleInstance.dbid);
            Console.WriteLine("GetExpensiveStats date is " + lastdate.ToString());


            String thesql = "  select sql_id,sql_text,elapsed from gvsqlstats where dbid=@dbid and sysdate=@sysdate";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
            mycommand.Parameters.AddWithValue("@sysdate", lastdate.ToString("yyyy-MM-dd HH:mm:ss"));
            DataTable dt = new DataTable();
            SQLiteDataReader dr = mycommand.ExecuteReader();
            dt.Load(dr);
            return dt;
        }
        /// <summary>
        /// Returns the gvsqlstats snapshot nearest target by epoch-second distance. There is no cap
        /// on how far away it may be and no catch, so errors reach the caller.
        /// </summary>
        public DataTable GetExpensiveStats(DateTime target)
        {

            String thesql = "select sql_id,sql_text,elapsed from gvsqlstats where dbid=@dbid and sysdate=(select sysdate from gvsqlstats where dbid=@dbid order by abs(strftime('%s',@sysdate) - strftime('%s', sysdate)) limit 1)";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
            mycommand.Parameters.AddWithValue("@sysdate", target.ToString("yyyy-MM-dd HH:mm:ss"));
            DataTable dt = new DataTable();
            SQLiteDataReader dr = mycommand.ExecuteReader();
            dt.Load(dr);
            return dt;
        }

        /// <summary>
        /// Stores the currently executing monitored statements as one gvsqlmonitor snapshot.
        /// </summary>
        public void SaveGSQLMonitor()
        {
            DataTable dt = GetGSQLMonitor();
            logger.Info("db " + oracleInstance.dbname + ":" + oracleInstance.dbid + " gv$sql_monitor loaded into sqlite : " + dt.Rows.Count + " rows");
            SaveData(dt, "gvsqlmonitor");
        }
        /// <summary>
        /// Summarises per sql_id the gvsqlmonitor snapshot nearest target. Returns null when that
        /// snapshot is over two minutes away, when none is stored or when a query fails.
        /// </summary>
        public DataTable GetMonitor(DateTime target)
        {
            try
            {
                String thesql = "select sysdate from gvsqlmonitor where dbid=@dbid order by abs(strftime('%s',@sysdate) - strftime('%s', sysdate)) limit 1";
                SQLiteCommand vcommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
                vcommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
                vcommand.Parameters.AddWithValue("@sysdate", target.ToString("yyyy-MM-dd HH:mm:ss"));
                SQLiteDataReader r = vcommand.ExecuteReader();
                r.Read();
                DateTime realdate = r.GetDateTime(0);
                r.Close();
                if ((target - realdate).TotalMinutes > 2 || (realdate - target).TotalMinutes > 2)
                {
                    return null;
                }


                // Grouping by sql_id folds all rows of one statement together, such as one row per
                // parallel server. username, session_info and sql_text come from one row of each
                // group, as SQLite allows for bare columns. time(seconds,'unixepoch') renders
                // seconds as HH:MM:SS, so 3,723,000,000 microseconds becomes 3723 and then
                // 01:02:03; it wraps after 24 hours. Capture keeps only rows with elapsed_time >
                // 0, so each percentage divisor is positive.
                thesql = @"select  username,'inst_id:'||inst_id||' sid:' ||sid|| ' SESSION_SERIAL#:'||SESSION_SERIAL$ session_info,
sql_id,sql_text,max(time(ELAPSED_TIME/1000000,'unixepoch')) elapsed_time
,(100*sum(cpu_time) /sum(elapsed_time)) CPU_TIME_PERCENT
,(100*sum(cluster_Wait_Time) /sum(elapsed_time)) CLUSTER_TIME_PERCENT
,(100*sum(concurrency_Wait_Time) /sum(elapsed_time))  CONCURRENCY_TIME_PERCENT
,(100*sum(user_io_wait_time) /sum(elapsed_time)) IO_TIME_PERCENT
,(sum(physical_read_bytes) /1048576) PhyReadMb
from gvsqlmonitor where dbid=@dbid and sysdate=@realdate
group by sql_id";
                SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
                mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
                // Binds the snapshot time already found, which the check above has placed within
                // two minutes of target.
                mycommand.Parameters.AddWithValue("@realdate", realdate.ToString("yyyy-MM-dd HH:mm:ss"));
                DataTable dt = new DataTable();
                SQLiteDataReader dr = mycommand.ExecuteReader();
                dt.Load(dr);
                return dt;
            }
            catch (Exception ex)
            {
                logger.Info("error in GetMonitor(DateTime target) " + ex.Message + " " + ex.StackTrace);
                return null;
            }
            
        }


        /// <summary>
        /// Same summary for the newest gvsqlmonitor snapshot, with shorter display column names.
        /// Returns null when that snapshot is more than two minutes older than the local clock.
        /// </summary>
        public DataTable GetMonitor() 
        {
            DateTime lastdate = mysl.GetSqlMonitorLastDate(oracleInstance.dbid);
            Console.WriteLine("GetMonitor date is " + lastdate.ToString());
            if ((DateTime.Now - lastdate).TotalMinutes > 2)
            {
                return null;
            }


            String thesql = @"select  username user,'inst_id:'||inst_id||' sid:' ||sid|| ' SESSION_SERIAL#:'||SESSION_SERIAL$ session,
sql_id,sql_text,max(time(ELAPSED_TIME/1000000,'unixepoch')) time
,(100*sum(cpu_time) /sum(elapsed_time)) 'CPU%'
,(100*sum(cluster_Wait_Time) /sum(elapsed_time)) 'CLUSTER%'
,(100*sum(concurrency_Wait_Time) /sum(elapsed_time))  'CONCUR%'
,(100*sum(user_io_wait_time) /sum(elapsed_time)) 'IO%'
,(sum(physical_read_bytes) /1048576) PhyReadMb
from gvsqlmonitor where dbid=@dbid and sysdate=@sysdate
group by sql_id";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
            mycommand.Parameters.AddWithValue("@sysdate", lastdate.ToString("yyyy-MM-dd HH:mm:ss"));
            DataTable dt = new DataTable();
            SQLiteDataReader dr = mycommand.ExecuteReader();
            dt.Load(dr);
            return dt;
        }


        /// <summary>
        /// Builds an average-active-sessions table for the 15 minutes up to target. The inner query
        /// counts ASH samples per minute and wait class, and the outer query pivots the classes
        /// into columns, one row per HH:MM label.
        /// </summary>
        public DataTable GetAAS(DateTime target)
        {
            // Samples with no wait_class are counted as CPU. Each class count is an integer
            // divided by 60 in integer arithmetic, so 90 samples in one minute show as 1 and 59 as
            // 0. The inner grouping uses date and minute, and within a 15-minute window each HH:MM
            // label is unique for the outer grouping.
            String thesql = @"select time,  sum((CASE wait_class WHEN  'Administrative' THEN aas ELSE 0 END ))/60 Administrative,  sum((CASE wait_class WHEN  'Concurrency' THEN aas ELSE 0 END ))/60 Concurrency,  sum((CASE wait_class WHEN  'Other' THEN aas ELSE 0 END ))/60 Other,sum((CASE wait_class WHEN  'User I/O' THEN aas ELSE 0 END ))/60 USER_IO, sum(( CASE WHEN wait_class IS NULL THEN aas ELSE 0 END ))/60 CPU, sum((CASE wait_class WHEN  'System I/O' THEN aas ELSE 0 END ))/60 System_IO,sum((CASE wait_class WHEN  'Configuration' THEN aas ELSE 0 END ))/60 Configuration,sum((CASE wait_class WHEN  'Application' THEN aas ELSE 0 END ))/60 Application,sum((CASE wait_class WHEN  'Network' THEN aas ELSE 0 END ))/60 Network,sum((CASE wait_class WHEN  'Commit' THEN aas ELSE 0 END ))/60 Commits,sum((CASE wait_class WHEN  'Scheduler' THEN aas ELSE 0 END ))/60 Scheduler,sum((CASE wait_class WHEN  'Cluster' THEN aas ELSE 0 END ))/60 Cluster,sum((CASE wait_class WHEN  'Queueing' THEN aas ELSE 0 END ))/60 Queueing  from (
             select count(*) aas,wait_class,strftime('%H:%M', sample_time) time from ash where dbid=@dbid and sample_time between @date1 and @date2 group by strftime('%Y-%m-%d %H:%M',sample_time),wait_class )
	        group by time";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            // between is inclusive at both ends, so samples exactly 15 minutes before target and
            // exactly at target are both counted.
            mycommand.Parameters.AddWithValue("@date1", target.AddMinutes(-15));
            mycommand.Parameters.AddWithValue("@date2",target);
            mycommand.Parameters.AddWithValue("@dbid",oracleInstance.dbid);
            SQLiteDataReader reader = mycommand.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(reader);
            return dt;
            

        }

        /// <summary>
        /// Lists the statements with more than 1% of all ASH samples in the minute before target,
        /// busiest first.
        /// </summary>
        public DataTable GetSessionEvent(DateTime target)
        {
            // The divisor counts every sample in the window, including those with no sql_id, so
            // each share is of all activity. The integer division works like this: with 200
            // samples, a statement with 3 gets 1 and is dropped by having > 1, while one with 4
            // gets 2 and stays. plan_hash, event and operation come from one row of each sql_id
            // group.
            String thesql = "select sql_id,sql_plan_hash_value plan_hash,(case when event is null then 'ON CPU' ELSE event end) event,sql_plan_operation operation,count(*)*100/(select count(*) from ash  where dbid=@dbid and sample_time between @date1 and @date2) active_percent  from ash  where dbid=@dbid and sample_time between @date1 and @date2 and sql_id is not null group by sql_id having active_percent>1 order by active_percent desc";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            mycommand.Parameters.AddWithValue("@date1", target.AddMinutes(-1));
            mycommand.Parameters.AddWithValue("@date2", target);
            mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
            SQLiteDataReader reader = mycommand.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(reader);
            return dt;
        }


        /// <summary>
        /// Same one-minute view anchored at the latest stored ASH sample_time for this dbid, with
        /// no check on how old that sample is.
        /// </summary>
        public DataTable GetSessionEvent()
        {
            DateTime lastdate = mysl.GetAshLastDate(oracleInstance.dbid);
            Console.WriteLine("GetSessionEvent date is " + lastdate.ToString());
            String thesql = "select sql_id,sql_plan_hash_value plan_hash,(case when event is null then 'ON CPU' ELSE event end) event,sql_plan_operation operation,count(*)*100/(select count(*) from ash  where dbid=@dbid and sample_time between @date1 and @date2) active_percent  from ash  where dbid=@dbid and sample_time between @date1 and @date2 and sql_id is not null group by sql_id having active_percent>1 order by active_percent desc";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            mycommand.Parameters.AddWithValue("@date1", lastdate.AddMinutes(-1));
            mycommand.Parameters.AddWithValue("@date2", lastdate);
            mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
            SQLiteDataReader reader = mycommand.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(reader);
            return dt;
        }

        /// <summary>
        /// Same 15-minute table as GetAAS(target), ending at the newest stored ASH sample for this
        /// dbid.
        /// </summary>
        public DataTable GetAAS()
        {
            DateTime lastdate = mysl.GetAshLastDate(oracleInstance.dbid);
            Console.WriteLine("GetAAS date is " + lastdate.ToString());
            String thesql = @"select time,  sum((CASE wait_class WHEN  'Administrative' THEN aas ELSE 0 END ))/60 Administrative,  sum((CASE wait_class WHEN  'Concurrency' THEN aas ELSE 0 END ))/60 Concurrency,  sum((CASE wait_class WHEN  'Other' THEN aas ELSE 0 END ))/60 Other,sum((CASE wait_class WHEN  'User I/O' THEN aas ELSE 0 END ))/60 USER_IO, sum(( CASE WHEN wait_class IS NULL THEN aas ELSE 0 END ))/60 CPU, sum((CASE wait_class WHEN  'System I/O' THEN aas ELSE 0 END ))/60 System_IO,sum((CASE wait_class WHEN  'Configuration' THEN aas ELSE 0 END ))/60 Configuration,sum((CASE wait_class WHEN  'Application' THEN aas ELSE 0 END ))/60 Application,sum((CASE wait_class WHEN  'Network' THEN aas ELSE 0 END ))/60 Network,sum((CASE wait_class WHEN  'Commit' THEN aas ELSE 0 END ))/60 Commits,sum((CASE wait_class WHEN  'Scheduler' THEN aas ELSE 0 END ))/60 Scheduler,sum((CASE wait_class WHEN  'Cluster' THEN aas ELSE 0 END ))/60 Cluster,sum((CASE wait_class WHEN  'Queueing' THEN aas ELSE 0 END ))/60 Queueing  from (
             select count(*) aas,wait_class,strftime('%H:%M', sample_time) time from ash where dbid=@dbid and sample_time between @date1 and @date2 group by strftime('%Y-%m-%d %H:%M',sample_time),wait_class )
	        group by time";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            mycommand.Parameters.AddWithValue("@date1", lastdate.AddMinutes(-15));
            mycommand.Parameters.AddWithValue("@date2", lastdate);
            mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
            SQLiteDataReader reader = mycommand.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(reader);
            return dt;


        }

        /// <summary>
        /// Ranks events over the 15 minutes up to target by their share of all ASH samples. Samples
        /// with no event are reported as event ON CPU in class WORK ON CPU. IMPACT_PERCENT is an
        /// integer, so an event with 5 of 1,000 samples shows 0 yet still appears, as no having
        /// filter applies.
        /// </summary>
        public DataTable GetAASEvent(DateTime target)
        {
            String thesql = "select case when event is null then 'WORK ON CPU'  else wait_class end   wait_class ,case when event is null then 'ON CPU'  else event end event ,count(*)*100/(select count(*) from ash where dbid=@dbid and sample_time between @date1 and @date2 ) IMPACT_PERCENT from ash  where dbid=@dbid and sample_time between @date1 and @date2 group by event,wait_class order by IMPACT_PERCENT desc ";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            mycommand.Parameters.AddWithValue("@date1", target.AddMinutes(-15));
            mycommand.Parameters.AddWithValue("@date2", target);
            mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
            SQLiteDataReader reader = mycommand.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(reader);
            return dt;
        }

        /// <summary>
        /// Same ranking ending at the newest stored ASH sample for this dbid.
        /// </summary>
        public DataTable GetAASEvent()
        {
            DateTime lastdate = mysl.GetAshLastDate(oracleInstance.dbid);
            Console.WriteLine("GetAASEvent date is " + lastdate.ToString());
            String thesql = "select case when event is null then 'WORK ON CPU'  else wait_class end   wait_class ,case when event is null then 'ON CPU'  else event end event ,count(*)*100/(select count(*) from ash where dbid=@dbid and sample_time between @date1 and @date2 ) IMPACT_PERCENT from ash  where dbid=@dbid and sample_time between @date1 and @date2 group by event,wait_class order by IMPACT_PERCENT desc ";
            SQLiteCommand mycommand = new SQLiteCommand(thesql, mysl.m_dbConnection);
            mycommand.Parameters.AddWithValue("@date1", lastdate.AddMinutes(-15));
            mycommand.Parameters.AddWithValue("@date2", lastdate);
            mycommand.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
            SQLiteDataReader reader = mycommand.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(reader);
            return dt;
        }

        public static string BuildInsertSQL(DataTable dt, String targettablename)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into ");
            sb.Append(targettablename);
            sb.Append("(");
           
            foreach (DataColumn dc in dt.Columns)
            {
                sb.Append(dc.ColumnName);
                sb.Append(",");
            }
            sb.Append("dbid) values(");

            foreach (DataColumn dc in dt.Columns)
            {
                sb.Append("@");
                sb.Append(dc.ColumnName);
                sb.Append(",");
               
            }
            
            sb.Append("@dbid);");

            return sb.ToString();
        }

        public void ExecuteSQL(DataTable dt,SQLiteCommand command)
        {
            
            foreach (DataRow item in dt.Rows)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    command.Parameters.AddWithValue("@" + dc.ColumnName, item[dc.ColumnName]);
                }
                command.Parameters.AddWithValue("@dbid", oracleInstance.dbid);
                command.ExecuteNonQuery();
                
            }
            
            
        }

        /// <summary>
        /// Looks up one statement's text in dba_hist_sqltext for this database's dbid and in
        /// gv$sqlstats across instances. The three unnamed parameters bind by position to :dbid,
        /// :sqlid and :sqlid, which is why the same sqlid value is added twice.
        /// </summary>
        public string GetSQLText(string sqlid)
        {
            OracleCommand command = new OracleCommand("select sql_text sqltext from dba_hist_sqltext where dbid=:dbid and sql_id=:sqlid union all select  SQL_FULLTEXT sqltext from gv$sqlstats where sql_id=:sqlid", oracleConnection);
            OracleParameter dbid = new OracleParameter();
            dbid.OracleDbType = OracleDbType.Int64;
            command.Parameters.Add(dbid);
            dbid.Value = oracleInstance.dbid;
            OracleParameter sqlid1 = new OracleParameter();
            sqlid1.OracleDbType = OracleDbType.Varchar2;
            command.Parameters.Add(sqlid1);
            sqlid1.Value = sqlid;
            OracleParameter sqlid2 = new OracleParameter();
            sqlid2.OracleDbType = OracleDbType.Varchar2;
            command.Parameters.Add(sqlid2);
            sqlid2.Value = sqlid;

            DbDataReader reader = command.ExecuteReader();
            // Only the first row is read. No ORDER BY is given, so when both sources match, the
            // row taken is whichever Oracle returns first.
            reader.Read();
            return reader.GetString(0);
        }

        /// <summary>
        /// Collects per-execution averages for one sql_id from four sources: the cursor cache per
        /// instance, SQL tuning sets, advisor statistics, and AWR history joined to snapshot times.
        /// The 1. to 4. prefixes in source make ORDER BY list the sources in that order. Within
        /// each source, begin_time sorts descending as text, which for the AWR format means newest
        /// interval first. decode(executions,0,1,executions) divides by 1 when there were no
        /// executions, so 5,000 buffer gets with 0 executions show 5,000.
        /// </summary>
        public DataTable GetExecutionDetail(String sqlid)
        {
            OracleCommand command = new OracleCommand(@"SELECT *
    FROM (SELECT '1.v$sql '||' inst_id: '||GV$SQL.inst_id source,
                 SQL_ID,
                 plan_hash_value,
                 TO_CHAR (FIRST_LOAD_TIME) begin_time,
                 'in cursor cache' end_time,
                 executions ""No. of exec"",
                 round(buffer_gets / decode(executions,0,1,executions)) ""LIO/exec"",
                 round(cpu_time / decode(executions,0,1,executions) / 1000000) ""CPUTIM/exec"",
                 round(elapsed_time / decode(executions,0,1,executions) / 1000000) ""ETIME/exec"",
                 round(disk_reads / decode(executions,0,1,executions)) ""PIO/exec"",
                 round(ROWS_PROCESSED / decode(executions,0,1,executions)) ""ROWs/exec""
            FROM Gv$SQL
           WHERE sql_id = :sqlid
          UNION ALL
          SELECT '2.sqltuning set' source,
                 sql_id,
                 plan_hash_value,
                 'JUST SQLSET NO DATE' begin_time,
                 'JUST SQLSET NO DATE' end_time,
                 EXECUTIONS ""No. of exec"",
                 round(buffer_gets / decode(executions,0,1,executions)) ""LIO/exec"",
                 round(cpu_time / decode(executions,0,1,executions) / 1000000) ""CPUTIM/exec"",
                 round(elapsed_time / decode(executions,0,1,executions) / 1000000) ""ETIME/exec"",
                 round(disk_reads / decode(executions,0,1,executions)) ""PIO/exec"",
                 round(ROWS_PROCESSED / decode(executions,0,1,executions)) ""ROWs/exec""
            FROM dba_sqlset_statements
           WHERE SQL_ID = :sqlid
          UNION ALL
          SELECT '3.dba_advisor_sqlstats' source,
                 sql_id,
                 plan_hash_value,
                 'JUST SQLSET NO DATE' begin_time,
                 'JUST SQLSET NO DATE' end_time,
                 EXECUTIONS ""No. of exec"",
                 round(buffer_gets / decode(executions,0,1,executions)) ""LIO/exec"",
                 round(cpu_time / decode(executions,0,1,executions) / 1000000) ""CPUTIM/exec"",
                 round(elapsed_time / decode(executions,0,1,executions) / 1000000) ""ETIME/exec"",
                 round(disk_reads / decode(executions,0,1,executions)) ""PIO/exec"",
                 round(ROWS_PROCESSED / decode(executions,0,1,executions)) ""ROWs/exec""
            FROM dba_advisor_sqlstats
           WHERE SQL_ID = :sqlid
          UNION ALL
          SELECT DISTINCT
                 '4.dba_hist_sqlstat' || ' inst_id: ' || SQL.INSTANCE_NUMBER
                    source,
                 sql_id,
                 PLAN_HASH_VALUE,
                 TO_CHAR (s.BEGIN_INTERVAL_TIME ,'YYYY-MM-DD hh24:mi:ss') begin_time,
                 TO_CHAR (s.END_INTERVAL_TIME,'YYYY-MM-DD hh24:mi:ss') end_time,
                 SQL.executions_delta,
                 round(SQL.buffer_gets_delta
                 / DECODE (NVL (SQL.executions_delta, 0),
                           0, 1,
                           SQL.executions_delta))
                    ""LIO/exec"",
                 round((SQL.cpu_time_delta / 1000000)
                 / DECODE (NVL (SQL.executions_delta, 0),
                           0, 1,
                           SQL.executions_delta))
                    ""CPUTIM/exec"",
                 round((SQL.elapsed_time_delta / 1000000)
                 / DECODE (NVL (SQL.executions_delta, 0),
                           0, 1,
                           SQL.executions_delta))
                    ""ETIME/exec"",
                 round(SQL.DISK_READS_DELTA
                 / DECODE (NVL (SQL.executions_delta, 0),
                           0, 1,
                           SQL.executions_delta))
                    ""PIO/exec"",
                 round(SQL.ROWS_PROCESSED_DELTA
                 / DECODE (NVL (SQL.executions_delta, 0),
                           0, 1,
                           SQL.executions_delta))
                    ""ROWs/exec""
            FROM dba_hist_sqlstat SQL, dba_hist_snapshot s
           WHERE     SQL.INSTANCE_NUMBER = s.INSTANCE_NUMBER
                 AND SQL.dbid = (SELECT dbid FROM v$database)
                 AND s.snap_id = SQL.snap_id
                 AND sql_id = :sqlid)
ORDER BY source, begin_time DESC", oracleConnection);
            // :sqlid stands four times and one parameter serves them all, so bind by name.
            command.BindByName = true;
            command.Parameters.Add(new OracleParameter("sqlid", OracleDbType.Varchar2));
            command.Parameters["sqlid"].Value = sqlid;
            
            OracleDataReader reader = command.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(reader);
            return dt;
        }


        /// <summary>
        /// Creates and runs a SQL Tuning Advisor task for sqlid and returns what the block printed
        /// through DBMS_OUTPUT. The block uses the cursor cache when GV$SQLSTATS has the statement,
        /// and otherwise the AWR range from the lowest to the highest snap_id in dba_hist_sqlstat.
        /// ORA-13780 becomes two printed lines of advice; any other error is raised to this call.
        /// The steps below share one command and session and must run in this order: enable output,
        /// run the block, read the lines.
        /// </summary>
        public string RunTuningTask(String sqlid)
        {
            string plsqlText = @"DECLARE
  cnt      NUMBER;
  bid      NUMBER;
  eid      NUMBER;
  task_name varchar(2000);

BEGIN
  -- If it's not in V$SQL we will have to query the workload repository
  select count(*) into cnt from GV$SQLSTATS where sql_id = :sqlid;

  IF (cnt > 0) THEN
    task_name := dbms_sqltune.create_tuning_task(sql_id => :sqlid);
  ELSE
    select min(snap_id) into bid
    from   dba_hist_sqlstat
    where  sql_id = :sqlid;

    select max(snap_id) into eid
    from   dba_hist_sqlstat
    where  sql_id = :sqlid;

    task_name := dbms_sqltune.create_tuning_task(begin_snap => bid,
                                                  end_snap => eid,
                                                  sql_id => :sqlid);
  END IF;

  dbms_sqltune.execute_tuning_task(task_name);
  dbms_output.put_line(task_name);

EXCEPTION
  WHEN OTHERS THEN

    IF (SQLCODE = -13780) THEN
      dbms_output.put_line ('ERROR: statement is not in the cursor cache ' ||
                            'or the workload repository.');
      dbms_output.put_line('Execute the statement and try again');
    ELSE
      RAISE;
    END IF;

END;";

            OracleCommand myCommand = new OracleCommand(plsqlText, oracleConnection);

            // Turn on serverouput
            myCommand.CommandText = "BEGIN DBMS_OUTPUT.ENABLE(NULL); END;";
            myCommand.CommandType = CommandType.Text;
            // ENABLE(NULL) sets no buffer limit; without enabling, the block's put_line calls are
            // not buffered and GET_LINES has nothing to return.
            myCommand.ExecuteNonQuery();

            myCommand.CommandText = plsqlText;
            myCommand.CommandType = CommandType.Text;
            myCommand.Parameters.Add(new OracleParameter("sqlid", OracleDbType.Varchar2)); 
            myCommand.Parameters["sqlid"].Value = sqlid;
           
            // On success the block prints only the task name, which GetTuningReport takes.
            myCommand.ExecuteNonQuery();


            // GET_LINES fills outString with up to numLines buffered lines and sets numLines to
            // how many it returned.
            myCommand.CommandText = "BEGIN DBMS_OUTPUT.GET_LINES(:outString, :numLines); END;";
            myCommand.CommandType = CommandType.Text;

            // Notice you must clear for array usage.  
            myCommand.Parameters.Clear();
            myCommand.Parameters.Add(
              new OracleParameter("outString",
                OracleDbType.Varchar2, int.MaxValue,
                ParameterDirection.Output));
            // outString is bound as a PL/SQL associative array of strings, sized to
            // plsqlText.Length elements of up to 32000 each through ArrayBindSize.
            myCommand.Parameters["outString"].CollectionType = OracleCollectionType.PLSQLAssociativeArray;
            myCommand.Parameters["outString"].Size = plsqlText.Length;
            myCommand.Parameters["outString"].ArrayBindSize = new int[plsqlText.Length];
            for (int i = 0; i < plsqlText.Length; i++)
            {
                myCommand.Parameters["outString"].ArrayBindSize[i] = 32000;
            }

            myCommand.Parameters.Add("numLines", OracleDbType.Int32, ParameterDirection.InputOutput);
            myCommand.Parameters["numLines"].Value = 10; // Size of variable length array
            myCommand.ExecuteNonQuery();

            // GET_LINES is called again until it reports zero lines, and each line is appended
            // with \r\n. Lines are taken off the buffer as read, so each repeat call returns only
            // lines not yet read.
            int numLines = Convert.ToInt32(myCommand.Parameters["numLines"].Value.ToString());
            
            string text = string.Empty;
            // Read in Text
            while (numLines > 0)
            {
                for (int i = 0; i < numLines; i++)
                {
                    OracleString strM = ((OracleString[])myCommand.Parameters["outString"].Value)[i];
                    text += strM.ToString();
                    text +=  "\r\n";
                   
                }
                myCommand.ExecuteNonQuery(); // Retrieve again.
                numLines = Convert.ToInt32(myCommand.Parameters["numLines"].Value.ToString());
            }
           
            // The "\r\n" separators added above are removed, whatever Environment.NewLine is, and
            // the lines come back joined into one string. On success that string is just the task
            // name.
            return text.Replace("\r\n", "");
        }

        /// <summary>
        /// Returns the text report for a tuning task name, such as the one RunTuningTask returns;
        /// only the first row from dual is read.
        /// </summary>
        public string GetTuningReport(String taskname)
        {
            OracleCommand command = new OracleCommand("select dbms_sqltune.report_tuning_task(:task_name) from dual", oracleConnection);
            command.Parameters.Add(new OracleParameter("task_name", OracleDbType.Varchar2));
            command.Parameters["task_name"].Value = taskname;

            DbDataReader reader = command.ExecuteReader();
            reader.Read();
            return reader.GetString(0);
        }

       
        /// <summary>
        /// Runs any Oracle query over the shared connection and returns all its rows. Columns
        /// containing '#' are renamed to use '$', as in GetAsh, so the result can go straight to
        /// BuildInsertSQL. The time printed is the local time of the call and is not added to the
        /// data.
        /// </summary>
        public DataTable GetOraData(String thesql)
        {
            DateTime lastdate = DateTime.Now;
            Console.WriteLine("GetOraData date is " + lastdate.ToString());
            OracleCommand command = new OracleCommand(thesql, oracleConnection);
            
            OracleDataReader reader = command.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(reader);
            foreach (DataColumn item in dt.Columns)
            {
                if (item.ColumnName.Contains("#"))
                {
                    dt.Columns[item.ColumnName].ColumnName = item.ColumnName.Replace("#", "$");
                }

            }
            reader.Close();
            return dt;
        }


        /// <summary>
        /// Reads inst_id, both text columns and sql_id of every cursor in gv$SQL, with no filter,
        /// for storage in gvsql.
        /// </summary>
        public DataTable GetGSQL()
        {
            return GetOraData("select inst_id,sql_text,sql_fulltext,sql_id from gv$SQL ");
        }

        /// <summary>
        /// Takes only statements still executing with some elapsed time and cuts sql_text to its
        /// first 100 characters. SESSION_SERIAL# and px_server# come back as SESSION_SERIAL$ and
        /// px_server$; GetMonitor reads SESSION_SERIAL$.
        /// </summary>
        public DataTable GetGSQLMonitor()
        {
            return GetOraData(@"select  username,module,sid,SESSION_SERIAL#,inst_id,sql_id,substr(sql_text,1,100) sql_text,elapsed_time,cpu_time,concurrency_wait_time,cluster_wait_Time,user_io_wait_time,physical_read_bytes,px_server#,sysdate from gv$sql_monitor where status = 'EXECUTING' and elapsed_time > 0 ");
        }
        public void SaveGSQL()
        {
            DataTable dt = GetGSQL();
            logger.Info("db " + oracleInstance.dbname + ":" + oracleInstance.dbid + " gv$sql loaded into sqlite : " + dt.Rows.Count  +" rows");
            SaveData(dt, "gvsql");
        }
        /// <summary>
        /// Appends the ASH samples newer than the last stored one, as selected by GetAsh, to the
        /// ash table that the AAS and session-event readers query.
        /// </summary>
        public void SaveGAsh()
        {
            DataTable dt = GetAsh();
            logger.Info("db "+oracleInstance.dbname+":"+oracleInstance.dbid + " gv$active_session_history loaded into sqlite : " + dt.Rows.Count + " rows");
            SaveData(dt, "ash");
        }
    }
}
