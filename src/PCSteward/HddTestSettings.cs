/*
 * Holds which of four disk tests are switched on and the chosen disk, and picks a root folder on
 * that disk for the test files.
 */
using System;
using SystemHWMonitor.DevicesInfo;
using System.Linq;

namespace PCSteward
{
    class HddTestSettings
    {
        public HDD SelectedHdd { get; set; }

        public bool TestSeqEnable { get; set; }
        public bool Test4KEnable { get; set; }
        public bool Test4KThrEnable { get; set; }
        public bool TestAccTimeEnable { get; set; }
        public HddTestSettings() { }
        /// <summary>
        /// The flags are assigned in order: t1 sequential, t2 4K, t3 threaded 4K and t4 access
        /// time.
        /// </summary>
        public HddTestSettings(bool t1, bool t2, bool t3, bool t4, HDD disk)
        {
            TestSeqEnable = t1;
            Test4KEnable = t2;
            Test4KThrEnable = t3;
            TestAccTimeEnable = t4;
            SelectedHdd = disk;
        }
        public string GetFirstLogicalDiskPath()
        {
            // Falls back to c:\ when no disk is chosen or it lists no logical disks.
            string tempathdderase = @"c:\";
            if (SelectedHdd != null && !string.IsNullOrEmpty(SelectedHdd.LogicalDisks))
            {
                if (SelectedHdd.LogicalDisks.Contains(','))
                {
                    string[] split = SelectedHdd.LogicalDisks.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                    // Scans from the end, so "C:, D:" returns "D:\"; if no entry has a colon the
                    // fallback stays.
                    for (int i = split.Length - 1; i >= 0; i--)
                    {
                        if (split[i].Contains(':'))
                        {
                            tempathdderase = split[i].Trim() + @"\";
                            break;
                        }
                    }
                }
                else tempathdderase = SelectedHdd.LogicalDisks.Trim() + @"\";
            }
            return tempathdderase;
        }
    }
}
