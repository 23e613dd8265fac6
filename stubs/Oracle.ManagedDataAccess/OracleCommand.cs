// Stand-in for ODP.NET's OracleCommand: runs the SQL on the stand-in's SQLite file, making good
// only what Oracle has and SQLite lacks, binds as ODP.NET binds, and carries out the package
// calls of the PL/SQL blocks that OraGlance sends (DBMS_OUTPUT, DBMS_SQLTUNE); it runs no PL/SQL.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Types;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleCommand
    {
        private static readonly Regex Tokens = new Regex(@"'(?:[^']|'')*'|""[^""]*""|:[A-Za-z_]\w*|[A-Za-z_][\w$#]*|\d+(?:\.\d+)?|<=|\s+|.", RegexOptions.Singleline);
        private readonly OracleConnection connection;

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public bool BindByName { get; set; }
        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        public OracleCommand(string text, OracleConnection connection)
        {
            CommandText = text;
            this.connection = connection;
        }

        public OracleDataReader ExecuteReader()
        {
            // This stub answers report_tuning_task with TuningReport's short text built from
            // SQLite rows. ODP.NET instead sends the query to the server, whose report holds the
            // advisor's findings.
            if (Regex.IsMatch(CommandText, @"dbms_sqltune\.report_tuning_task", RegexOptions.IgnoreCase))
            {
                DataTable report = new DataTable();
                report.Columns.Add("REPORT");
                report.Rows.Add(TuningReport(Convert.ToString(Binds(false)[0].Value)));
                return new OracleDataReader(report);
            }
            DataTable dt = new DataTable();
            using (SQLiteDataReader r = Translate().ExecuteReader())
            {
                for (int i = 0; i < r.FieldCount; i++)
                {
                    dt.Columns.Add(r.GetName(i), r.GetName(i) == "SYSDATE" ? typeof(DateTime) : typeof(object));
                }
                while (r.Read())
                {
                    object[] row = new object[r.FieldCount];
                    r.GetValues(row);
                    dt.Rows.Add(row);
                }
            }
            return new OracleDataReader(dt);
        }

        public int ExecuteNonQuery()
        {
            if (!Regex.IsMatch(CommandText, @"^\s*(BEGIN|DECLARE)\b", RegexOptions.IgnoreCase))
            {
                return Translate().ExecuteNonQuery();
            }
            List<OracleParameter> binds = Binds(true);
            if (Regex.IsMatch(CommandText, @"DBMS_OUTPUT\.ENABLE", RegexOptions.IgnoreCase))
            {
                connection.OutputEnabled = true;
            }
            else if (Regex.IsMatch(CommandText, @"DBMS_OUTPUT\.GET_LINES", RegexOptions.IgnoreCase))
            {
                int count = Math.Min(Convert.ToInt32(binds[1].Value), connection.Output.Count);
                binds[0].Value = connection.Output.Take(count).Select(line => new OracleString(line)).ToArray();
                binds[1].Value = count;
                connection.Output.RemoveRange(0, count);
            }
            else if (Regex.IsMatch(CommandText, @"dbms_sqltune\.create_tuning_task", RegexOptions.IgnoreCase))
            {
                TuningBlock(Convert.ToString(binds[0].Value));
            }
            else
            {
                // Any other PL/SQL block throws NotSupportedException in this stub, whereas
                // ODP.NET passes any block to the server to run.
                throw new NotSupportedException("The Oracle stand-in runs no PL/SQL but the calls OraGlance makes.");
            }
            return -1;
        }

        // The parameter of each placeholder outside quoted text, as ODP.NET binds: by name when
        // BindByName, else by position, where a PL/SQL block binds each distinct name once.
        private List<OracleParameter> Binds(bool plsql)
        {
            List<string> names = Tokens.Matches(CommandText).Cast<Match>().Where(m => m.Value[0] == ':').Select(m => m.Value.Substring(1)).ToList();
            if (plsql)
            {
                names = names.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            }
            return names.Select((name, position) =>
                (BindByName ? Parameters.FirstOrDefault(p => string.Equals(p.ParameterName?.TrimStart(':'), name, StringComparison.OrdinalIgnoreCase))
                            : position < Parameters.Count ? Parameters[position] : null)
                ?? throw new OracleError(1008, "not all variables bound")).ToList();
        }

        // The statement as SQLite runs it: placeholders as @p0.., names with # quoted, SYSDATE as
        // one literal, ROWNUM <= n as limit n, and NUMBER division that keeps its fraction.
        private SQLiteCommand Translate()
        {
            List<OracleParameter> binds = Binds(false);
            SQLiteCommand command = new SQLiteCommand(connection.Db);
            // SYSDATE becomes the client machine's local time at translation, whereas in Oracle it
            // is the database server's clock.
            string now = "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            List<string> t = Tokens.Matches(CommandText).Cast<Match>().Select(m => m.Value).ToList();
            // The next or previous token that is not white space.
            Func<int, int, string> near = (i, step) =>
            {
                for (i += step; i >= 0 && i < t.Count; i += step)
                {
                    if (t[i].Trim().Length > 0) return t[i].ToUpperInvariant();
                }
                return "";
            };
            StringBuilder sql = new StringBuilder();
            for (int i = 0; i < t.Count; i++)
            {
                string word = t[i].ToUpperInvariant();
                if (word[0] == ':')
                {
                    // An Oracle DATE holds whole seconds, so a DateTime bound as OracleDbType.Date loses its fraction.
                    OracleParameter bind = binds[command.Parameters.Count];
                    object value = bind.OracleDbType == OracleDbType.Date && bind.Value is DateTime date ? date.AddTicks(-(date.Ticks % TimeSpan.TicksPerSecond)) : bind.Value;
                    command.Parameters.AddWithValue("@p" + command.Parameters.Count, value ?? DBNull.Value);
                    sql.Append("@p" + (command.Parameters.Count - 1));
                }
                else if (word[0] != '\'' && word[0] != '"' && word.Contains("#"))
                {
                    sql.Append('"').Append(t[i]).Append('"');
                }
                else if (word == "SYSDATE")
                {
                    string before = near(i, -1), after = near(i, 1);
                    bool column = (before == "," || before == "SELECT") && (after == "," || after == "FROM");
                    sql.Append(column ? now + " AS SYSDATE" : now);
                }
                else if (word == "WHERE" && near(i, 1) == "ROWNUM")
                {
                    Match limit = Regex.Match(string.Concat(t.Skip(i + 1)), @"^\s*ROWNUM\s*<=\s*(\d+)", RegexOptions.IgnoreCase);
                    sql.Append("limit " + limit.Groups[1].Value);
                    for (int length = 0; length < limit.Length; i++) length += t[i + 1].Length;
                }
                else
                {
                    sql.Append(word == "/" ? "*1.0/" : t[i]);
                }
            }
            command.CommandText = sql.ToString();
            return command;
        }

        private void PutLine(string line)
        {
            if (connection.OutputEnabled) connection.Output.Add(line);
        }

        // The tuning block: DBMS_SQLTUNE.CREATE_TUNING_TASK, then put_line of the task name; an
        // error that the block's handler names by SQLCODE runs that handler's put_line calls.
        private void TuningBlock(string sqlid)
        {
            try
            {
                // No analysis runs here: the stub only checks that the sql_id appears in two
                // SQLite tables, then inserts a task row whose name it prints. DBMS_SQLTUNE
                // creates a real advisor task.
                SQLiteCommand known = new SQLiteCommand("select (select count(*) from gv$sqlstats where sql_id=@id) + (select count(*) from dba_hist_sqlstat where sql_id=@id)", connection.Db);
                known.Parameters.AddWithValue("@id", sqlid);
                if (Convert.ToInt64(known.ExecuteScalar()) == 0)
                {
                    throw new OracleError(13780, "SQL statement does not exist.");
                }
                SQLiteCommand create = new SQLiteCommand("insert into dba_advisor_tasks(sql_id) values(@id); update dba_advisor_tasks set task_name='TASK_'||task_id where task_id=last_insert_rowid(); select task_name from dba_advisor_tasks where task_id=last_insert_rowid()", connection.Db);
                create.Parameters.AddWithValue("@id", sqlid);
                PutLine((string)create.ExecuteScalar());
            }
            catch (OracleError e)
            {
                Match handler = Regex.Match(CommandText, @"SQLCODE\s*=\s*-" + e.Number + @"\)?\s*THEN(.*?)\bELSE\b", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!handler.Success) throw;
                foreach (Match call in Regex.Matches(handler.Groups[1].Value, @"put_line\s*\((.*?)\);", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    PutLine(string.Concat(Regex.Matches(call.Groups[1].Value, "'((?:[^']|'')*)'").Cast<Match>().Select(m => m.Groups[1].Value.Replace("''", "'"))));
                }
            }
        }

        // DBMS_SQLTUNE.REPORT_TUNING_TASK: a plain text report made from the task's statement.
        private string TuningReport(string taskName)
        {
            SQLiteCommand query = new SQLiteCommand(@"select t.sql_id, coalesce(s.sql_fulltext, (select sql_text from dba_hist_sqltext h where h.sql_id=t.sql_id)),
coalesce(s.executions, (select sum(executions_delta) from dba_hist_sqlstat h where h.sql_id=t.sql_id)),
coalesce(s.elapsed_time, (select sum(elapsed_time_delta) from dba_hist_sqlstat h where h.sql_id=t.sql_id))
from dba_advisor_tasks t left join (select sql_id, max(sql_fulltext) sql_fulltext, sum(executions) executions, sum(elapsed_time) elapsed_time from gv$sqlstats group by sql_id) s on s.sql_id=t.sql_id
where t.task_name=@name", connection.Db);
            query.Parameters.AddWithValue("@name", taskName);
            using (SQLiteDataReader r = query.ExecuteReader())
            {
                if (!r.Read()) throw new OracleError(13605, "The specified task or object " + taskName + " does not exist for the current user.");
                return "GENERAL INFORMATION SECTION\n" +
                       "Tuning Task Name : " + taskName + "\n" +
                       "SQL ID           : " + r.GetValue(0) + "\n" +
                       "SQL Text         : " + r.GetValue(1) + "\n" +
                       "Executions       : " + r.GetValue(2) + "\n" +
                       "Elapsed Time (s) : " + Convert.ToDecimal(r.IsDBNull(3) ? 0 : r.GetValue(3)) / 1000000 + "\n";
            }
        }
    }
}
