using OraGlance.Engine;
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace OraGlance.Tests
{
    /// <summary>
    /// The main window's panels, each from its PerfView, Sample or SnapDiff call on a filled store.
    /// </summary>
    public class PanelTests
    {
        private static readonly DateTime Nine = new DateTime(2026, 1, 5, 9, 0, 0);
        /// <summary>
        /// Parsing back the formatted local time drops the sub-second part, so Now and the rows
        /// built from it hold whole seconds.
        /// </summary>
        private static readonly DateTime Now = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets a fresh store.
        /// </summary>
        private readonly PerfView pv = StandIn.Open(StandIn.Create());

        /// <summary>
        /// Builds count rows of sample time, sql_id, event and wait class, with times cycling from
        /// from+0 to from+59 seconds, so 120 rows put two samples in every second of one minute.
        /// </summary>
        private static object[][] Samples(DateTime from, int count, string sqlid, string eventName, string waitClass)
        {
            return Enumerable.Range(0, count).Select(i => new object[] { from.AddSeconds(i % 60), sqlid, eventName, waitClass }).ToArray();
        }

        [Fact]
        public void AverageActiveSessionsCountEachMinutesSamplesByWaitClassOver60()
        {
            // The 120 User I/O samples in 09:01 give 120/60 = 2 sessions. The 90 samples with no
            // wait class in 09:02 give 90/60, shown as 1 in the CPU column, so a null wait class
            // counts as CPU.
            StandIn.Put(pv, "ash", "sample_time,sql_id,event,wait_class", Samples(Nine.AddMinutes(1), 120, "a", "db file sequential read", "User I/O"));
            StandIn.Put(pv, "ash", "sample_time,sql_id,event,wait_class", Samples(Nine.AddMinutes(2), 90, "b", null, null));

            // Both the default call and a call for 09:05 return both minutes, while a call for
            // 09:30 returns none.
            foreach (DataTable aas in new[] { pv.GetAAS(), pv.GetAAS(Nine.AddMinutes(5)) })
            {
                Assert.Equal(2, aas.Rows.Count);
                DataRow first = aas.Select("time = '09:01'").Single(), second = aas.Select("time = '09:02'").Single();
                Assert.Equal(2L, first["USER_IO"]);
                Assert.Equal(0L, first["CPU"]);
                Assert.Equal(1L, second["CPU"]);
            }
            Assert.Equal(0, pv.GetAAS(Nine.AddMinutes(30)).Rows.Count);
        }

        [Fact]
        public void TopEventsAndTopSqlShareOutTheSamples()
        {
            // Of 120 samples, 90 have no wait class and 30 are User I/O. That gives 90/120 = 75%
            // as ON CPU under WORK ON CPU, and 30/120 = 25%.
            StandIn.Put(pv, "ash", "sample_time,sql_id,event,wait_class", Samples(Nine.AddSeconds(1), 30, "a", "db file sequential read", "User I/O"));
            StandIn.Put(pv, "ash", "sample_time,sql_id,event,wait_class", Samples(Nine.AddSeconds(1), 90, "b", null, null));

            DataTable events = pv.GetAASEvent();
            Assert.Equal(new object[] { "WORK ON CPU", "ON CPU", 75L }, events.Rows[0].ItemArray);
            Assert.Equal(new object[] { "User I/O", "db file sequential read", 25L }, events.Rows[1].ItemArray);
            DataTable topSql = pv.GetSessionEvent(Nine.AddMinutes(1));
            Assert.Equal(new object[] { "b", "ON CPU", 75L }, new[] { topSql.Rows[0]["sql_id"], topSql.Rows[0]["event"], topSql.Rows[0]["active_percent"] });
            Assert.Equal("a", topSql.Rows[1]["sql_id"]);
            // The samples run from 09:00:01 to 09:01:00, so they show for 09:01 but not for 09:03.
            Assert.Equal(0, pv.GetSessionEvent(Nine.AddMinutes(3)).Rows.Count);
        }

        [Fact]
        public void RunningSqlFoldsAStatementsParallelServersIntoOneRow()
        {
            // Both rows are statement c; the second has px_server$ 1 and the first has none.
            // Summed, CPU is 4,000,000 of 6,000,000 elapsed, shown as 66 (cut down, not rounded).
            // I/O is 1,500,000 of 6,000,000, giving 25, and 2 × 5,242,880 read bytes give 10 MB.
            StandIn.Put(pv, "gvsqlmonitor", "sysdate,inst_id,sid,session_serial$,username,sql_id,sql_text,elapsed_time,cpu_time,user_io_wait_time,cluster_wait_time,concurrency_wait_time,physical_read_bytes,px_server$",
                new object[] { Now, 1, 10, 7, "SALES", "c", "select", 4000000, 3000000, 1000000, 0, 0, 5242880, null },
                new object[] { Now, 1, 11, 8, "SALES", "c", "select", 2000000, 1000000, 500000, 0, 0, 5242880, 1 });

            DataTable running = pv.GetMonitor();
            Assert.Single(running.Rows);
            Assert.Equal(66L, running.Rows[0]["CPU%"]);
            Assert.Equal(25L, running.Rows[0]["IO%"]);
            Assert.Equal(10L, running.Rows[0]["PhyReadMb"]);
            // The time matches the first row's 4,000,000 read as microseconds, not the 6,000,000
            // sum.
            Assert.Equal("00:00:04", running.Rows[0]["time"]);
        }

        [Fact]
        public void BlockingSessionsNameTheWaiterAndItsBlocker()
        {
            StandIn.Put(pv, "gvsessionblockers", "sysdate,inst_id,sid,sess_serial$,wait_event_text,blocker_instance_id,blocker_sid,blocker_sess_serial$",
                new object[] { Now, 2, 201, 51, "enq: TX - row lock contention", 1, 230, 913 });

            DataRow blocked = pv.GetSB().Rows.Cast<DataRow>().Single();

            Assert.Equal("inst_id:2 sid:201 SESSION_SERIAL#:51", blocked["waiter"]);
            Assert.Equal("inst_id:1 sid:230 SESSION_SERIAL#:913", blocked["blocker"]);
        }

        [Fact]
        public void BlockersAndRunningSqlShowNoSampleOlderThanTwoMinutes()
        {
            // Both rows sit 3 minutes before Now. The asserts show a row 2 minutes before or 1
            // minute after the asked time is reached. A row 2 minutes 1 second after or 3 minutes
            // 1 second before is not. With nothing in reach, the methods return null rather than
            // an empty table.
            StandIn.Put(pv, "gvsessionblockers", "sysdate,sid", new object[] { Now.AddMinutes(-3), 201 });
            StandIn.Put(pv, "gvsqlmonitor", "sysdate,sql_id,elapsed_time,cpu_time", new object[] { Now.AddMinutes(-3), "c", 2, 1 });

            Assert.Null(pv.GetSB());
            Assert.Null(pv.GetMonitor());
            Assert.Single(pv.GetSB(Now.AddMinutes(-1)).Rows);
            Assert.Single(pv.GetMonitor(Now.AddMinutes(-4)).Rows);
            Assert.Null(pv.GetSB(Now.AddMinutes(-5).AddSeconds(-1)));
            Assert.Null(pv.GetMonitor(Now.AddSeconds(1)));
        }

        [Fact]
        public void ExpensiveSqlIsTheSnapshotAskedForEvenBeforeTen()
        {
            StandIn.Put(pv, "gvsqlstats", "sysdate,sql_id,elapsed,sql_text",
                new object[] { Nine.AddHours(-1), "old", 1.5, "select 1" },
                new object[] { Nine.AddMinutes(5), "new", 2.5, "select 2" });

            // With no time given, the latest snapshot at 09:05 is used; asking for 08:20 gets the
            // 08:00 snapshot instead.
            Assert.Equal("new", pv.GetExpensiveStats().Rows.Cast<DataRow>().Single()["sql_id"]);
            Assert.Equal("old", pv.GetExpensiveStats(Nine.AddHours(-1).AddMinutes(20)).Rows.Cast<DataRow>().Single()["sql_id"]);
        }

        [Fact]
        public void APickedTimeNeedsASnapshotWithin30Seconds()
        {
            StandIn.Put(pv, "gvsysstat", "sysdate,instance_number,name,value", new object[] { Nine, 1, "execute count", 1 });

            // The single 09:00 snapshot is found from 25 seconds after and from 30 seconds before.
            // At 31 seconds after, the call returns DateTime(0), the value for no snapshot.
            Assert.Equal(Nine, pv.mysl.CheckTimeAvai(Nine.AddSeconds(25), pv.oracleInstance.dbid));
            Assert.Equal(Nine, pv.mysl.CheckTimeAvai(Nine.AddSeconds(-30), pv.oracleInstance.dbid));
            Assert.Equal(new DateTime(0), pv.mysl.CheckTimeAvai(Nine.AddSeconds(31), pv.oracleInstance.dbid));
        }

        [Fact]
        public void RatesArePerSecondBetweenTheNearestSnapshots()
        {
            // Two instances at 09:00:00 and 09:00:10, each adding 50 executions, 3 commits and
            // 1,500,000 read bytes between the two times.
            foreach (DateTime at in new[] { Nine, Nine.AddSeconds(10) })
            {
                long k = at == Nine ? 0 : 1;
                foreach (int instance in new[] { 1, 2 })
                {
                    StandIn.Put(pv, "gvsysstat", "sysdate,instance_number,name,value",
                        new object[] { at, instance, "execute count", 1000 + k * 50 },
                        new object[] { at, instance, "physical read total bytes", 5000000 + k * 1500000 },
                        new object[] { at, instance, "user commits", 10 + k * 3 });
                }
            }

            // 09:00:12 resolves to the 09:00:10 snapshot, whose execute count sums both instances
            // to 2 × 1050 = 2100. 09:00:04 resolves to 09:00:00, which sums to 2000.
            Sample later = new Sample(pv.mysl, pv.oracleInstance.dbid, Nine.AddSeconds(12));
            Sample earlier = new Sample(pv.mysl, pv.oracleInstance.dbid, Nine.AddSeconds(4));
            SnapDiff rates = new SnapDiff(later, earlier);

            Assert.Equal(Nine.AddSeconds(10), later.snapdate);
            Assert.Equal(2100, later.TotExec);
            // Over 10 seconds, 100 executions give 10 per second, 6 commits give 0.6, and
            // 3,000,000 read bytes give 0.3 in PhyRMB.
            Assert.Equal(10m, rates.TotExec);
            Assert.Equal(0.6m, rates.Ccommit);
            Assert.Equal(0.3m, rates.PhyRMB);
            // A sample diffed with itself has a zero interval and still yields 0.
            Assert.Equal(0m, new SnapDiff(later, later).TotExec);
        }
    }
}
