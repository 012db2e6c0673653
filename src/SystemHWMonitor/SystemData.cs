using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using SystemHWMonitor.DevicesInfo;

namespace SystemHWMonitor
{
    /// <summary>
    /// The live figures of the memory, disk and network tiles. MainWindow's worker calls it once a
    /// second.
    /// </summary>
    public class SystemData
    {
        public enum DiskData
        {
            Read,
            Write
        }

        public enum NetData
        {
            Received,
            Sent
        }

        // A rate counter gives 0 on its first sample, so each one is kept between calls, keyed by
        // its category, counter and the device it was found for.
        readonly Dictionary<string, PerformanceCounter> counters = new Dictionary<string, PerformanceCounter>();

        public string GetMemoryVData()
        {
            return GetMemoryData("TotalVirtualMemorySize", "FreeVirtualMemory");
        }

        public string GetMemoryPData()
        {
            return GetMemoryData("TotalVisibleMemorySize", "FreePhysicalMemory");
        }

        /// <summary>
        /// Used and total memory from Win32_OperatingSystem, whose figures are in kilobytes.
        /// Example: "3.2 GB / 8 GB". An empty string when WMI gives nothing.
        /// </summary>
        private string GetMemoryData(string totalName, string freeName)
        {
            try
            {
                foreach (ManagementBaseObject mo in new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem").Get())
                {
                    double total = Convert.ToDouble(mo[totalName]) * 1024;
                    double free = Convert.ToDouble(mo[freeName]) * 1024;
                    return string.Format("{0} / {1}", FormatBytes(total - free), FormatBytes(total));
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Bytes per second that the disk reads or writes. Its PhysicalDisk instance is the one
        /// whose name starts with the disk's Index, such as "0 C: D:". No disk gives 0.
        /// </summary>
        public double GetDiskData(DiskData type, HDD hdd)
        {
            if (hdd == null) return 0;
            string index = hdd.Index.ToString(CultureInfo.InvariantCulture);
            return ReadCounter("PhysicalDisk", type == DiskData.Read ? "Disk Read Bytes/sec" : "Disk Write Bytes/sec", index,
                x => x == index || x.StartsWith(index + " ", StringComparison.Ordinal));
        }

        /// <summary>
        /// Bytes per second that the adapter receives or sends. Its Network Interface instance is
        /// the adapter's name with the characters that counter names can't hold replaced, as
        /// Windows does: "Intel(R) Ethernet #2" becomes "Intel[R] Ethernet _2". No adapter gives 0.
        /// </summary>
        public double GetNetData(NetData type, NetworkData adapter)
        {
            if (adapter == null || adapter.AdaptorName == null) return 0;
            string name = adapter.AdaptorName.Replace('(', '[').Replace(')', ']').Replace('#', '_').Replace('/', '_').Replace('\\', '_');
            return ReadCounter("Network Interface", type == NetData.Received ? "Bytes Received/sec" : "Bytes Sent/sec", name,
                x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The counter's next value. Its instance is looked up only the first time; a category or
        /// instance that the machine lacks gives 0.
        /// </summary>
        private double ReadCounter(string category, string counter, string device, Func<string, bool> isInstance)
        {
            try
            {
                string key = category + "|" + counter + "|" + device;
                PerformanceCounter pc;
                if (!counters.TryGetValue(key, out pc))
                {
                    string instance = new PerformanceCounterCategory(category).GetInstanceNames().FirstOrDefault(isInstance);
                    if (instance == null) return 0;
                    pc = new PerformanceCounter(category, counter, instance, true);
                    counters.Add(key, pc);
                }
                return pc.NextValue();
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Bytes in the largest binary unit that keeps the number at 1 or more, with up to two
        /// decimals. Example: 1536 gives "1.5 KB", 0 gives "0 B".
        /// </summary>
        public string FormatBytes(double bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            int unit = 0;
            while (bytes >= 1024 && unit < units.Length - 1)
            {
                bytes /= 1024;
                unit++;
            }
            return string.Format(CultureInfo.InvariantCulture, "{0:0.##} {1}", bytes, units[unit]);
        }
    }
}
