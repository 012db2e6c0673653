/*
 * Unit tests fix the helpers behind the hardware monitor: the zero results and byte formatting of
 * SystemData, the template-based substring extraction of DeviceManager, when a SmartInfo counts as
 * holding data, and the SMART attribute table that a new HDD starts with.
 */
using System;
using System.Collections.Generic;
using SystemHWMonitor;
using SystemHWMonitor.DevicesInfo;
using Xunit;

namespace PCSteward.Tests
{
    public class SystemHWMonitorTests
    {
        [Fact]
        public void TilesShowFormattedRatesAndZeroForNoDevice()
        {
            var sd = new SystemData();
            // A null device gives 0 and does not throw.
            Assert.Equal(0, sd.GetDiskData(SystemData.DiskData.Read, null));
            Assert.Equal(0, sd.GetNetData(SystemData.NetData.Sent, null));
            Assert.Equal("0 B", sd.FormatBytes(0));
            Assert.Equal("1023 B", sd.FormatBytes(1023));
            // Units step by 1024 and keep fractions: 1536 / 1024 = 1.5 KB and 2147483648 / 1024^3
            // = 2 GB. TB is the largest unit, so 2^51 bytes shows as 2048 TB.
            Assert.Equal("1.5 KB", sd.FormatBytes(1536));
            Assert.Equal("2 GB", sd.FormatBytes(2147483648));
            Assert.Equal("2048 TB", sd.FormatBytes(2251799813685248));
        }

        [Fact]
        public void ExtractSubstringFollowsItsTemplates()
        {
            Assert.Equal("3", DeviceManager.ExtractSubstring("Memory Device 3", "Memory Device "));
            // The text between the start and end templates is returned. Without the end template
            // the rest of the text is kept, and without the start template the result is empty.
            Assert.Equal("0", DeviceManager.ExtractSubstring("Disk #0, Partition #1", "Disk #", ","));
            Assert.Equal("1 Partition", DeviceManager.ExtractSubstring("Disk #1 Partition", "Disk #", ","));
            Assert.Equal("", DeviceManager.ExtractSubstring("Partition #1", "Disk #", ","));
            // With the last argument true, this input gives "Date:". A null source throws
            // NullReferenceException.
            Assert.Equal("Date:", DeviceManager.ExtractSubstring("BIOS Date: 2012 Ver", "Date: ", " ", true));
            Assert.Throws<NullReferenceException>(() => DeviceManager.ExtractSubstring(null, "x"));
        }

        [Fact]
        public void SmartInfoHasDataWhenAnyValueIsSet()
        {
            // A name and IsOK alone do not count. Setting any of Current, Worst, Threshold or Data
            // does, even to -1.
            Assert.False(new SmartInfo("Temperature") { IsOK = "Ok" }.HasData);
            Assert.True(new SmartInfo { Current = 1 }.HasData);
            Assert.True(new SmartInfo { Worst = 1 }.HasData);
            Assert.True(new SmartInfo { Threshold = 1 }.HasData);
            Assert.True(new SmartInfo { Data = -1 }.HasData);
        }

        [Fact]
        public void NewHddHoldsAnEntryForEveryIdFrom1To255()
        {
            var hdd = new HDD();
            // Keys run from 1 to 255 with no key 0, and IDs without a name read "Vendor specific".
            Assert.Contains("Power-on hours count", hdd.Attributes[9].Attribute);
            Assert.Equal("Temperature", hdd.Attributes[194].Attribute);
            Assert.All(hdd.Attributes.Values, x => Assert.False(x.HasData));
            Assert.Throws<KeyNotFoundException>(() => hdd.Attributes[0]);
            Assert.Equal("Vendor specific", hdd.Attributes[100].Attribute);
            Assert.Equal(255, hdd.Attributes.Count);
            // Each HDD gets its own SmartInfo instances.
            Assert.NotSame(hdd.Attributes[9], new HDD().Attributes[9]);
        }
    }
}
