using Oracle.ManagedDataAccess.Client;
using OraGlance.Storage;
using System;
using System.Data.SQLite;

namespace OraGlance.Engine
{
    /// <summary>
    /// What the start and the capture share: the database connection and the store.
    /// </summary>
    public static class Helpers
    {
        public static OracleConnection OpenConnection(string connectionString)
        {
            OracleConnection ocn = new OracleConnection(connectionString);
            ocn.Open();
            return ocn;
        }

        /// <summary>
        /// Opens the database's store and creates its tables when the store has none yet; an
        /// existing store is used as it is. The window and the capture each have a connection
        /// to it, so one waits while the other writes.
        /// </summary>
        public static SQLite OpenStore(Ora ora)
        {
            SQLite store = new SQLite(ora);
            new SQLiteCommand("PRAGMA busy_timeout=10000", store.m_dbConnection).ExecuteNonQuery();
            if (Convert.ToInt64(new SQLiteCommand("select count(*) from sqlite_master", store.m_dbConnection).ExecuteScalar()) == 0)
            {
                store.CreateBaseTable();
            }
            return store;
        }
    }
}
