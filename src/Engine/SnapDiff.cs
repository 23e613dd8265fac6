/*
 * Turns two snapshots into per-second rates by subtracting their counters and dividing by the
 * seconds between their snapshot times, rounded to one decimal place.
 */
using System;

namespace OraGlance.Engine
{
    class SnapDiff
    {
        public Sample cs1, cs2;
        public decimal v_sampl_time,
    Tparse,
    Hparse,
    PhyWIO,
    PhyWMB,
    PhyRIO,
    PhyRMB,
    SessLIO,
    TotExec,
    RedoMB,
    Ccommit;
        /// <summary>
        /// Math.Round on a decimal with no mode rounds halves to even, so 0.25 becomes 0.2 and 0.35
        /// becomes 0.4.
        /// </summary>
        public decimal myround(decimal value)
        {
            return Math.Round(value, 1);
        }
    public SnapDiff(Sample ms1, Sample ms2)
    {
        cs1 = ms1;
        cs2 = ms2;
        // The interval is positive only when ms1 is the later snapshot; swapped arguments give
        // negative rates.
        v_sampl_time = (decimal)(ms1.snapdate - ms2.snapdate).TotalSeconds;
        // Equal snapshot times would divide by zero, so every rate is left at zero.
        if (v_sampl_time == 0) { return; }
        // For example, 1,000,000 minus 400,000 logical reads over 60 seconds gives 10000.0 per
        // second.
        SessLIO = myround((decimal)(ms1.SessLIO - ms2.SessLIO) / v_sampl_time);
        TotExec = myround((decimal)(ms1.TotExec - ms2.TotExec) / v_sampl_time);
        Tparse = myround((decimal)(ms1.Tparse - ms2.Tparse) / v_sampl_time);
        Hparse = myround((decimal)(ms1.Hparse - ms2.Hparse) / v_sampl_time);
        PhyWIO = myround((decimal)(ms1.PhyWIO - ms2.PhyWIO) / v_sampl_time);
        // Bytes are turned into MB as decimals, so 3,000,000 bytes over 10 s gives 0.3 MB/s.
        PhyWMB = myround((decimal)(ms1.PhyWMB - ms2.PhyWMB) / 1048576 / v_sampl_time);
        PhyRIO = myround((decimal)(ms1.PhyRIO - ms2.PhyRIO) / v_sampl_time);
        PhyRMB = myround((decimal)(ms1.PhyRMB - ms2.PhyRMB) / 1048576 / v_sampl_time);
        RedoMB = myround((decimal)(ms1.RedoMB - ms2.RedoMB) / 1048576 / v_sampl_time);
        Ccommit = myround((decimal)(ms1.Ccommit - ms2.Ccommit) / v_sampl_time);
    }
}
}
