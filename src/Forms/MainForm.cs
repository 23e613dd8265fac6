using OraGlance.Engine;
using System.Windows.Forms;

namespace OraGlance.Forms
{
    /// <summary>
    /// The main window of one monitored database.
    /// </summary>
    public class MainForm : Form
    {
        private readonly PerfView pv;

        public MainForm(PerfView pv, int seconds)
        {
            this.pv = pv;
            Text = "OraGlance - " + pv.oracleInstance.dbname + " (" + pv.oracleInstance.dbuniquename + ", dbid " + pv.oracleInstance.dbid + ")";
        }
    }
}
