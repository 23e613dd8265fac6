/*
 * Shows one monitored database in seven read-only grids, each refilled from one PerfView query.
 * The query reads either the newest stored capture or a time the user picks. While the window is
 * live, a timer refreshes every grid once per capture interval. Showing a picked time leaves live
 * mode until Live is pressed. The store behind pv.mysl is shared with the capture thread. It
 * answers whether any capture, or a snapshot near a time, exists, and the toolbar can empty it.
 * The rates grid is built here from two stored samples one capture interval apart.
 */
using OraGlance.Engine;
using System;
using System.Data;
using System.Windows.Forms;

namespace OraGlance.Forms
{
    /// <summary>
    /// The main window of one monitored database: a panel per question, each filled from one
    /// PerfView call, live or at a chosen time. Double-clicking a statement opens its SqlForm.
    /// </summary>
    public class MainForm : Form
    {
        private readonly PerfView pv;
        private readonly int seconds;
        /// <summary>
        /// Row 0 holds the average-active-sessions grid spanning both columns; the other six grids
        /// fill rows 1 to 3, two per row.
        /// </summary>
        private readonly TableLayoutPanel panels = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 4 };
        private readonly DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss", ShowUpDown = true, Width = 160 };
        private readonly Label status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
        private readonly DataGridView aas, events, topSql, monitor, blockers, expensive, rates;
        /// <summary>
        /// Decides whether timer ticks refresh the grids: ShowTime clears it only after a snapshot
        /// is found, and ShowLive sets it.
        /// </summary>
        private bool live = true;

        public MainForm(PerfView pv, int seconds)
        {
            this.pv = pv;
            this.seconds = seconds;
            Text = "OraGlance - " + pv.oracleInstance.dbname + " (" + pv.oracleInstance.dbuniquename + ", dbid " + pv.oracleInstance.dbid + ")";
            Width = 1280;
            Height = 900;
            for (int i = 0; i < 2; i++) panels.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            for (int i = 0; i < 4; i++) panels.RowStyles.Add(new RowStyle(SizeType.Percent, 25));
            aas = Panel("Average active sessions per minute by wait class", 0, 0, 2);
            events = Panel("Top wait events", 0, 1);
            topSql = Panel("Top SQL by activity", 1, 1);
            monitor = Panel("Running SQL", 0, 2);
            blockers = Panel("Blocking sessions", 1, 2);
            expensive = Panel("Most expensive SQL", 0, 3);
            rates = Panel("System rates per second", 1, 3);
            foreach (DataGridView grid in new[] { topSql, monitor, expensive })
            {
                // RowIndex is -1 for a double-click on the header, which is skipped. The tables of
                // these three grids must carry a sql_id column, because the cell is looked up by
                // that name.
                grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) new SqlForm(pv, grid.Rows[e.RowIndex].Cells["sql_id"].Value.ToString()).Show(); };
            }

            Button show = new Button { Text = "Show time", AutoSize = true };
            show.Click += (s, e) => ShowTime(picker.Value);
            Button back = new Button { Text = "Live", AutoSize = true };
            back.Click += (s, e) => ShowLive();
            Button reset = new Button { Text = "Reset store", AutoSize = true };
            reset.Click += (s, e) => ResetStore();
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.AddRange(new Control[] { picker, show, back, reset, status });
            // Docking runs from the last-added control, so bar takes the top strip first and
            // panels fills what remains. In the other order the Fill panel would take the whole
            // client area and the bar would sit over the top grids.
            Controls.Add(panels);
            Controls.Add(bar);

            // A Windows Forms timer ticks on the UI thread, so ShowLive can touch the grids
            // directly. A 60-second capture gives an interval of 60000 ms.
            Timer timer = new Timer { Interval = seconds * 1000 };
            timer.Tick += (s, e) => { if (live) ShowLive(); };
            timer.Start();
            ShowLive();
        }

        private DataGridView Panel(string caption, int column, int row, int span = 1)
        {
            // Tag keeps the caption so Fill can rebuild the group box title, with or without the
            // no-sample suffix.
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, Tag = caption };
            GroupBox box = new GroupBox { Text = caption, Dock = DockStyle.Fill };
            box.Controls.Add(grid);
            panels.Controls.Add(box, column, row);
            panels.SetColumnSpan(box, span);
            return grid;
        }

        private static void Fill(DataGridView grid, DataTable dt)
        {
            grid.DataSource = dt;
            grid.AutoResizeColumns();
            // grid.Parent is the GroupBox made in Panel. A null table empties the grid and appends
            // the suffix; a real table restores the plain caption.
            grid.Parent.Text = grid.Tag + (dt == null ? ": no recent sample" : "");
        }

        /// <summary>
        /// The newest data, once the store holds a capture's ASH samples, which a pass stores
        /// after its gv$sysstat snapshot.
        /// </summary>
        private void ShowLive()
        {
            live = true;
            // DateTime(0) is the store's answer for no stored ASH sample. Until a sample exists,
            // every grid is emptied and no rates are computed.
            if (pv.mysl.GetAshLastDate(pv.oracleInstance.dbid) == new DateTime(0))
            {
                status.Text = "Live: no capture stored yet";
                foreach (DataGridView grid in new[] { aas, events, topSql, monitor, blockers, expensive, rates }) Fill(grid, null);
                return;
            }
            // The rates end at the newest gv$sysstat snapshot rather than the current time, so
            // they match the stored data that the other grids show.
            DateTime last = pv.mysl.GetSysstatLastDate(pv.oracleInstance.dbid);
            status.Text = "Live, captured at " + last;
            Fill(aas, pv.GetAAS());
            Fill(events, pv.GetAASEvent());
            Fill(topSql, pv.GetSessionEvent());
            Fill(monitor, pv.GetMonitor());
            Fill(blockers, pv.GetSB());
            Fill(expensive, pv.GetExpensiveStats());
            Fill(rates, Rates(last));
        }

        /// <summary>
        /// Every panel at the picked time, when a snapshot lies within 30 seconds of it.
        /// </summary>
        private void ShowTime(DateTime target)
        {
            // When no snapshot is near, the grids and the mode stay as they were, so a live window
            // keeps refreshing.
            if (pv.mysl.CheckTimeAvai(target, pv.oracleInstance.dbid) == new DateTime(0))
            {
                status.Text = "No snapshot within 30 seconds of " + target;
                return;
            }
            live = false;
            status.Text = "At " + target;
            Fill(aas, pv.GetAAS(target));
            Fill(events, pv.GetAASEvent(target));
            Fill(topSql, pv.GetSessionEvent(target));
            Fill(monitor, pv.GetMonitor(target));
            Fill(blockers, pv.GetSB(target));
            Fill(expensive, pv.GetExpensiveStats(target));
            Fill(rates, Rates(target));
        }

        /// <summary>
        /// Empties the captured history of this database once the user confirms; the capture
        /// goes on filling the new tables.
        /// </summary>
        private void ResetStore()
        {
            if (MessageBox.Show(this, "Empty the captured history of " + pv.oracleInstance.dbname + "?", "Reset store", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                // Drop then create leaves empty tables at once. The capture thread's next pass
                // fills them, and until it stores ASH samples ShowLive shows the no-capture state.
                pv.mysl.DropBaseTable();
                pv.mysl.CreateBaseTable();
                ShowLive();
            }
        }

        /// <summary>
        /// The rates between the snapshot at t and the one a capture interval before it.
        /// </summary>
        private DataTable Rates(DateTime t)
        {
            // With seconds = 60 and t = 12:00:00, the two samples are read at 12:00:00 and
            // 11:59:00. SnapDiff compares them, and its figures fill the per second column.
            SnapDiff d = new SnapDiff(new Sample(pv.mysl, pv.oracleInstance.dbid, t), new Sample(pv.mysl, pv.oracleInstance.dbid, t.AddSeconds(-seconds)));
            DataTable dt = new DataTable();
            dt.Columns.Add("rate");
            dt.Columns.Add("per second", typeof(decimal));
            dt.Rows.Add("logical reads", d.SessLIO);
            dt.Rows.Add("executions", d.TotExec);
            dt.Rows.Add("parses", d.Tparse);
            dt.Rows.Add("hard parses", d.Hparse);
            dt.Rows.Add("physical read requests", d.PhyRIO);
            dt.Rows.Add("physical read MB", d.PhyRMB);
            dt.Rows.Add("physical write requests", d.PhyWIO);
            dt.Rows.Add("physical write MB", d.PhyWMB);
            dt.Rows.Add("redo MB", d.RedoMB);
            dt.Rows.Add("commits", d.Ccommit);
            return dt;
        }
    }
}
