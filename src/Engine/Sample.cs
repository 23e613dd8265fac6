/*
 * Loads one stored snapshot of database statistics for a database id from the local SQLite store
 * into counter fields. The constructor picks the snapshot time closest to a requested moment. It
 * sums each statistic over all rows that share that time, then copies ten known statistic names
 * into fields. SnapDiff subtracts two such samples to get per-second rates.
 */
using System;
using System.Data;

namespace OraGlance.Engine
{
    public class Sample
    {
        public long dbtime;
        public long Tparse;
        public long Hparse;
        public long PhyWIO;
        /// <summary>
        /// PhyWMB, PhyRMB and RedoMB receive raw byte totals, not megabytes; SnapDiff converts the
        /// differences to MB.
        /// </summary>
        public long PhyWMB;
        public long PhyRIO;
        public long PhyRMB;
        public long SessLIO;
        public long TotExec;
        public long RedoMB;
        public long Ccommit;
        public long idle_time;
        public long user_time;
        public long sys_time;
        public long iowait_time;
        public long busy_time;
        public long nice_time;
        public long ExSSMB;
        public long ExSIMB;
        public long ExFCRh;
        public long GCCRBS;
        public long GCCUBS;
        public long GCCRBR;
        public long GCCUBR;
        public long GCSMR;
        public long GESMR;
        public long GCSMS;
        public long GESMS;
        /// <summary>
        /// Time of the snapshot actually loaded, which can differ from the requested target.
        /// </summary>
        public DateTime snapdate;
        public Sample(OraGlance.Storage.SQLite sl, long dbid, DateTime target)
        {
            // The subquery orders this dbid's snapshot times by their distance in seconds from the
            // target and keeps the nearest one, so a target between two snapshots maps to
            // whichever is closer. The outer query then sums value per name over every row at that
            // time. If the dbid has no rows, the subquery yields null, nothing matches and the
            // table is empty.
            System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand("select name,sum(value) value,sysdate from gvsysstat where dbid=@dbid and sysdate=(select sysdate from gvsysstat where dbid=@dbid order by abs(strftime('%s', @sysdate) - strftime('%s', sysdate)) limit 1) group by name,sysdate", sl.m_dbConnection);
            command.Parameters.AddWithValue("@dbid", dbid);
            // The target is written as yyyy-MM-dd HH:mm:ss because strftime parses only SQLite's
            // own date text formats. The stored sysdate values need the same form for the distance
            // to work.
            command.Parameters.AddWithValue("@sysdate", target.ToString("yyyy-MM-dd HH:mm:ss"));
            var reader = command.ExecuteReader();
            DataTable table = new DataTable();
            table.Load(reader);
            foreach (DataRow row in table.Rows)
            {
                // Statistic names not listed here are ignored, and each listed name occurs at most
                // once because of the group by.
                switch (row["name"] as string)
                {
                    case "user commits":
                        {
                            this.Ccommit = (long)row["value"];
                            break;
                        }
                    case "session logical reads":
                        {
                            this.SessLIO = (long)row["value"];
                            break;
                        }
                    case "physical read total IO requests":
                        {
                            this.PhyRIO = (long)row["value"];
                            break;
                        }
                    case "physical read total bytes":
                        {
                            this.PhyRMB = (long)row["value"];
                            break;
                        }
                    case "physical write total IO requests":
                        {
                            this.PhyWIO = (long)row["value"];
                            break;
                        }
                    case "physical write total bytes":
                        {
                            this.PhyWMB = (long)row["value"];
                            break;
                        }
                    case "parse count (total)":
                        {
                            this.Tparse = (long)row["value"];
                            break;
                        }
                    case "parse count (hard)":
                        {
                            this.Hparse = (long)row["value"];
                            break;
                        }
                    case "execute count":
                        {
                            this.TotExec = (long)row["value"];
                            break;
                        }
                    case "redo size":
                        {
                            this.RedoMB = (long)row["value"];
                            break;
                        }
                }
                // Every row carries the same sysdate, so repeating the assignment keeps that
                // value; with no rows, snapdate and all counters stay at their defaults.
                this.snapdate = (DateTime)row["sysdate"];
            }
        }
    }
}
