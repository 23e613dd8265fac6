using OraGlance.Engine;
using System;
using System.Data.SQLite;
using Xunit;

namespace OraGlance.Tests
{
    public class CaptureTests
    {
        [Fact]
        public void ACapturePassStoresEveryViewUnderTheDbidAndNoAshSampleTwice()
        {
            PerfView pv = StandIn.Open(StandIn.Create());
            // The dbid goes into each count query as text, so every table must hold rows under
            // this instance, not just any rows.
            string dbid = pv.oracleInstance.dbid.ToString();

            Threads.Capture(pv);

            foreach (string table in new[] { "gvsysstat", "ash", "gvsqlstats", "gvsqlmonitor", "gvsessionblockers", "gvsql" })
            {
                Assert.True(StandIn.Count(pv, "select count(*) from " + table + " where dbid=" + dbid) > 0, table);
            }
            Assert.Equal(1, StandIn.Count(pv, "select count(*) from gvsessionblockers where sess_serial$=51 and blocker_sess_serial$=913"));
            Assert.Equal(1, StandIn.Count(pv, "select count(*) from gvsqlmonitor where px_server$=1 and session_serial$=3301"));
            long samples = StandIn.Count(pv, "select count(*) from ash where session_serial$ is not null");
            Assert.Equal(720, samples);

            Threads.Capture(pv);

            // The second pass is checked against all ash rows, not just those with a serial, so a
            // re-stored sample or one without a serial would raise the count.
            Assert.Equal(samples, StandIn.Count(pv, "select count(*) from ash"));
        }

        [Fact]
        public void ACapturePassStoresWhileTheWindowHasReadTheStore()
        {
            string connectionString = StandIn.Create();
            PerfView window = StandIn.Open(connectionString), capture = StandIn.Open(connectionString);
            Threads.Capture(capture);
            long dbid = window.oracleInstance.dbid;

            DateTime last = window.mysl.GetSysstatLastDate(dbid);
            window.mysl.GetAshLastDate(dbid);
            window.mysl.GetSqlMonitorLastDate(dbid);
            window.mysl.GetSessionBlockersLastDate(dbid);
            window.mysl.GetSqlStatsLastDate(dbid);
            window.mysl.CheckTimeAvai(last, dbid);
            window.GetSB(last);
            window.GetMonitor(last);
            // Even after the window's reads, this second pass must add a full set: 56 sysstat rows
            // and 3 gvsql rows per pass, hence the doubled counts.
            Threads.Capture(capture);

            Assert.Equal(2 * 56, StandIn.Count(window, "select count(*) from gvsysstat"));
            Assert.Equal(2 * 3, StandIn.Count(window, "select count(*) from gvsql"));
        }

        [Fact]
        public void TheResetEmptiesEveryTableAndTheCaptureStoresAgainAfterAFailedPassOrAFailedCreate()
        {
            string connectionString = StandIn.Create();
            PerfView window = StandIn.Open(connectionString), capture = StandIn.Open(connectionString);
            Threads.Capture(capture);

            window.mysl.DropBaseTable();
            // This pass runs while the base tables are gone; the zero counts below show that
            // nothing from it survives the recreate.
            Threads.Capture(capture);
            window.mysl.CreateBaseTable();

            foreach (string table in new[] { "ash", "dblist", "gvsql", "gvsqlmonitor", "gvsysstat", "gvsqlstats", "gvsessionblockers" })
            {
                Assert.Equal(0, StandIn.Count(window, "select count(*) from " + table));
            }
            Threads.Capture(capture);
            Assert.Equal(56, StandIn.Count(window, "select count(*) from gvsysstat"));
            Assert.Equal(720, StandIn.Count(window, "select count(*) from ash"));
            Assert.Equal(3, StandIn.Count(window, "select count(*) from gvsqlstats"));

            // Creating over tables that already exist throws, and the capture that follows, run
            // through window, must still add its 56 sysstat rows.
            Assert.ThrowsAny<SQLiteException>(() => window.mysl.CreateBaseTable());
            Threads.Capture(window);
            Assert.Equal(2 * 56, StandIn.Count(window, "select count(*) from gvsysstat"));
        }
    }
}
