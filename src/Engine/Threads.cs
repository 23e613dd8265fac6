using NLog;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Threading;
using static OraGlance.Engine.Helpers;

namespace OraGlance.Engine
{
    /// <summary>
    /// The capture: a background thread with its own connection, store and PerfView.
    /// </summary>
    public static class Threads
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Runs a capture pass every interval until the program ends.
        /// </summary>
        public static void StartCapture(string connectionString, int seconds)
        {
            new Thread(() =>
            {
                OracleConnection ocn = OpenConnection(connectionString);
                PerfView pv = new PerfView(OpenStore(new Ora(ocn)), ocn);
                while (true)
                {
                    Capture(pv);
                    Thread.Sleep(seconds * 1000);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// One pass over the performance views into the store. A pass that throws is logged, and
        /// the next pass stores again, as SaveData has rolled back the insert that failed.
        /// </summary>
        public static void Capture(PerfView pv)
        {
            try
            {
                pv.SaveSysstat();
                pv.SaveGAsh();
                pv.SaveSqlStats();
                pv.SaveGSQLMonitor();
                pv.SaveSessionBlockers();
                pv.SaveGSQL();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "capture pass failed");
            }
        }
    }
}
