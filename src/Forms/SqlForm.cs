/*
 * Shows one statement, chosen by sql_id, in a single-column layout: its text, its execution
 * history, a button and the tuning advisor's output. Text and history are loaded once, while the
 * form is built. The advisor runs only on a click: PerfView creates a tuning task, then fetches
 * that task's report.
 */
using OraGlance.Engine;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OraGlance.Forms
{
    /// <summary>
    /// One statement as the database knows it: its text, its execution history and, on demand,
    /// the tuning advisor's report.
    /// </summary>
    public class SqlForm : Form
    {
        public SqlForm(PerfView pv, string sqlid)
        {
            Text = "SQL " + sqlid;
            Width = 1000;
            Height = 750;
            TextBox sqlText = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
            DataGridView history = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };
            TextBox report = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Font = new Font(FontFamily.GenericMonospace, 9) };
            Button tune = new Button { Text = "Run tuning advisor", AutoSize = true };
            tune.Click += (s, e) =>
            {
                // task stays null when RunTuningTask throws, so the box shows only the message.
                // When the report call fails instead, the task name comes before the message.
                string task = null;
                try
                {
                    task = pv.RunTuningTask(sqlid);
                    report.Text = pv.GetTuningReport(task);
                }
                catch (Exception ex)
                {
                    report.Text = task + Environment.NewLine + ex.Message;
                }
            };

            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4 };
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 25));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 35));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 40));
            // The four controls fill the rows in order: text at 25%, history at 35%, the button at
            // its own height, and the report at 40%.
            layout.Controls.AddRange(new Control[] { sqlText, history, tune, report });
            Controls.Add(layout);

            try
            {
                sqlText.Text = pv.GetSQLText(sqlid);
            }
            catch (Exception)
            {
                sqlText.Text = "The SQL text of " + sqlid + " was not found in the database.";
            }
            // Unlike the text, a failure to load the history is not caught here and propagates out
            // of the constructor to the double-click handler.
            history.DataSource = pv.GetExecutionDetail(sqlid);
            history.AutoResizeColumns();
        }
    }
}
