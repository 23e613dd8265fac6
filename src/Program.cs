/*
 * Reads the connection string and capture interval from the app settings. It then opens the
 * window's own Oracle connection and store, and starts the capture thread, which opens a second
 * connection. Finally it runs the main window on the STA UI thread.
 */
using Oracle.ManagedDataAccess.Client;
using OraGlance.Engine;
using OraGlance.Forms;
using System;
using System.Configuration;
using System.Windows.Forms;
using static OraGlance.Engine.Helpers;
using static OraGlance.Engine.Threads;

namespace OraGlance
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
            int seconds = int.Parse(ConfigurationManager.AppSettings["CaptureSeconds"]);
            OracleConnection ocn = OpenConnection(connectionString);
            Ora ora = new Ora(ocn);
            ora.PrintMe();
            // The store is opened, creating its tables if needed, before the capture thread starts
            // its own.
            PerfView pv = new PerfView(OpenStore(ora), ocn);
            StartCapture(connectionString, seconds);
            Application.EnableVisualStyles();
            Application.Run(new MainForm(pv, seconds));
        }
    }
}
