using OraGlance.Engine;
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace OraGlance.Tests
{
    /// <summary>
    /// The SQL window's calls to the database about one statement, on the stand-in's seed.
    /// </summary>
    public class SqlTests
    {
        private readonly PerfView pv = StandIn.Open(StandIn.Create());

        [Fact]
        public void TheTextOfAStatementComesFromTheRepositoryOrTheCursorCache()
        {
            Assert.Equal("delete from audit_log where created < sysdate - 90", pv.GetSQLText("4ztz048yfq32s"));
            Assert.StartsWith("select o.region, sum(l.amount) from orders o", pv.GetSQLText("3gm2r0abcv1sd"));
            // An id with no text throws here, while RunTuningTask below returns an error string
            // for the same id.
            Assert.ThrowsAny<Exception>(() => pv.GetSQLText("fz6r1bbzy5x2q"));
        }

        [Fact]
        public void TheExecutionHistoryListsEverySourceOfTheStatement()
        {
            DataRow[] rows = pv.GetExecutionDetail("7h35uxf5uhmm1").Rows.Cast<DataRow>().ToArray();

            // The sources come numbered in this fixed order, and the repository row's begin_time
            // comes back as formatted text.
            Assert.Equal(new[] { "1.v$sql  inst_id: 1", "2.sqltuning set", "3.dba_advisor_sqlstats", "4.dba_hist_sqlstat inst_id: 1" }, rows.Select(r => r["source"]));
            Assert.Equal(40.0, rows[0]["LIO/exec"]);
            Assert.Equal("2026-12-01 09:00:00", rows[3]["begin_time"]);
            Assert.Equal(5000.0, pv.GetExecutionDetail("4ztz048yfq32s").Rows[0]["LIO/exec"]);
        }

        [Fact]
        public void TheTuningAdvisorReportsOnTheTaskItRan()
        {
            // The returned task name is the argument GetTuningReport takes to find that task's
            // report.
            string task = pv.RunTuningTask("3gm2r0abcv1sd");

            Assert.Equal("TASK_1", task);
            Assert.Contains("select o.region, sum(l.amount) from orders o", pv.GetTuningReport(task));
            Assert.Contains("4ztz048yfq32s", pv.GetTuningReport(pv.RunTuningTask("4ztz048yfq32s")));
            Assert.Equal("ERROR: statement is not in the cursor cache or the workload repository.Execute the statement and try again", pv.RunTuningTask("fz6r1bbzy5x2q"));
        }
    }
}
