using Oracle.ManagedDataAccess.Client;
using OraGlance.Engine;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using static OraGlance.Engine.Helpers;

namespace OraGlance.Tests
{
    /// <summary>
    /// A fresh stand-in database for each test, under a dbid of its own so that each test has its
    /// own store, opened the way the program's start opens it.
    /// </summary>
    static class StandIn
    {
        public static string Create()
        {
            string connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid() + ".sqlite");
            OpenConnection(connectionString).Close();
            long dbid = 1 + Math.Abs(Guid.NewGuid().GetHashCode());
            Exec(connectionString, "update \"v$database\" set dbid = " + dbid + "; update dba_hist_sqltext set dbid = " + dbid + "; update dba_hist_sqlstat set dbid = " + dbid);
            return connectionString;
        }

        public static PerfView Open(string connectionString)
        {
            OracleConnection ocn = OpenConnection(connectionString);
            return new PerfView(OpenStore(new Ora(ocn)), ocn);
        }

        /// <summary>Changes the stand-in's rows, as the README does with sqlite3.</summary>
        public static void Exec(string connectionString, string sql)
        {
            using (SQLiteConnection db = new SQLiteConnection(connectionString))
            {
                db.Open();
                new SQLiteCommand(sql, db).ExecuteNonQuery();
            }
        }

        /// <summary>Fills the store the way a capture does, through PerfView.SaveData.</summary>
        public static void Put(PerfView pv, string table, string columns, params object[][] rows)
        {
            DataTable dt = new DataTable();
            foreach (string column in columns.Split(',')) dt.Columns.Add(column, typeof(object));
            foreach (object[] row in rows) dt.Rows.Add(row);
            pv.SaveData(dt, table);
        }

        public static long Count(PerfView pv, string sql)
        {
            return Convert.ToInt64(new SQLiteCommand(sql, pv.mysl.m_dbConnection).ExecuteScalar());
        }
    }
}
