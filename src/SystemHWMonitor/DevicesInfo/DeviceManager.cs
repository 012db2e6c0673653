/*
 * Reads hardware details from WMI and turns them into display objects: the board, BIOS, memory
 * slots and video adapter; physical drives with their logical disks and failure-prediction data;
 * IP-enabled network adapters; and the processor with its caches. Every public method is static,
 * runs its own queries and returns a fresh object, so calls share no state and can run in any
 * order. Most methods swallow errors and return whatever they filled before the failure.
 * GetNetworkInformation has no try, so its errors reach the caller. ExtractSubstring is the shared
 * helper for cutting a value out of WMI text between two markers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Management;

namespace SystemHWMonitor.DevicesInfo
{
    /// <summary>
    /// Holds only static methods and no fields, so each call queries WMI afresh.
    /// </summary>
    public class DeviceManager
    {
        #region BaseBoard Information
        /*
            Win32_BaseBoard class represents a board, also frequently referred to as a system board, planar board or a motherboard. 
         *  A baseboard can be a simple or complex as required by the implementation. A baseboard typically has elements which 
         * may include a processor, memory, bus adapters and ports or connections, such as serial and parallel port connectors. 
         * A baseboard can also be as complex as a high-density, 19-inch, rack-mounted board, which contains many cards and ports. 
         * It can be certified as a planar board by Microsoft 
         */

        /*
            Class Win32_BIOS
            Win32_BIOS class represents the attributes of the computer system's basic input/output services (BIOS) that are installed on a computer. 
        */

        public static DefaultMainBoard GetMotherBoardInfo()
        {

            // Every section shares one try. A null baseboard property reads as empty; any other
            // null WMI property or a parse failure stops all the sections after it, and the board
            // is returned partly filled.
            DefaultMainBoard mainBoard = new DefaultMainBoard();
            try
            {
                // If several baseboard objects come back, each one overwrites the same four
                // fields, so the last one wins; the BIOS and video loops below behave the same
                // way.
                ManagementObjectSearcher MOS = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
                foreach (ManagementBaseObject mo in MOS.Get())
                {
                    mainBoard.Manufacturer = Convert.ToString(mo["Manufacturer"]).Trim();
                    mainBoard.Model = Convert.ToString(mo["Product"]).Trim();
                    mainBoard.SerialNumber = Convert.ToString(mo["SerialNumber"]).Trim();
                    mainBoard.Version = Convert.ToString(mo["Version"]).Trim();
                }

                ManagementObjectSearcher BIOS = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
                foreach (ManagementBaseObject mbo in BIOS.Get())
                {
                    mainBoard.BIOSManufacturer = mbo["Manufacturer"].ToString().Trim();


                    // ReleaseDate text longer than eight characters is cut to its first eight,
                    // which ParseExact then reads as yyyyMMdd and rewrites as yyyy/MM/dd. A
                    // shorter value is replaced at once by the text in Caption after "Date: ", up
                    // to the next space.
                    string bios_date = mbo["ReleaseDate"].ToString();
                    bios_date = bios_date.Length > 8 ? bios_date.Substring(0, 8) : ExtractSubstring(mbo["Caption"].ToString(), "Date: ", " ");
                    try
                    {
                        DateTime convert_date = DateTime.ParseExact(bios_date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        bios_date = convert_date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

                    }

                    catch
                    {
                        // Reached when the chosen eight characters are not a valid yyyyMMdd date,
                        // including when the Caption text was already chosen above. The Caption
                        // text is then stored as it is, and it is empty when Caption has no "Date:
                        // ".
                        bios_date = ExtractSubstring(mbo["Caption"].ToString(), "Date: ", " ");
                    }
                    mainBoard.BIOSDate = bios_date;
                    mainBoard.BIOSVersion = mbo["SMBIOSBIOSVersion"].ToString().Trim();
                }

                ManagementObjectSearcher Mem = new ManagementObjectSearcher("SELECT * FROM Win32_MemoryDevice");

                foreach (ManagementBaseObject m in Mem.Get())    // Each MemoryDevice is slot
                {

                    // MemorySlotsCount is raised as each device is reached, before any parsing, so
                    // a parse failure leaves the count one ahead of the MemmoryBlanks list when
                    // the method ends.
                    MemmoryBlank ml = new MemmoryBlank();
                    mainBoard.MemorySlotsCount += 1;
                    // Takes the text after "Memory Device " in DeviceID, so "Memory Device 3"
                    // gives 3. Without that prefix the result is empty, Convert.ToInt32 throws
                    // FormatException, and the shared try skips the rest of the memory loop and
                    // the whole video section.
                    string devid = ExtractSubstring(m["DeviceID"].ToString(), "Memory Device ");
                    ml.DeviceId = Convert.ToInt32(devid);
                    double startingAddress = Convert.ToDouble(m["StartingAddress"].ToString());
                    double endingAddress = Convert.ToDouble(m["EndingAddress"].ToString());
                    // The slot size is the difference between the two addresses; a zero or
                    // negative difference leaves ml.Size unset but still adds the slot.
                    double slotSize = endingAddress - startingAddress;
                    if (slotSize > 0)
                    {
                        // The unit is chosen by digit count. Eight or more digits (at least
                        // 10,000,000) is divided by 1048576 and labelled Gb; anything shorter is
                        // divided by 1024 and labelled Mb. For example 16777215 has eight digits
                        // and shows as "16.00 Gb", while 8388607 has seven and shows as "8,192.00
                        // Mb" under a culture that groups digits with commas.
                        ml.Size = (slotSize.ToString(CultureInfo.InvariantCulture).Length > 7
                            ? string.Format("{0:N2} Gb", (slotSize / 1048576))
                            : string.Format("{0:N2} Mb", (slotSize / 1024)));
                    }
                    mainBoard.MemmoryBlanks.Add(ml);
                }

                // All video adapters write to one set of fields, so with two adapters only the
                // last one's values remain.
                ManagementObjectSearcher ManagementSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");          

                foreach (ManagementBaseObject mo in ManagementSearcher.Get())
                {
                    mainBoard.VideoDevice = mo["Caption"].ToString().Trim();
                    mainBoard.VideoManufacturer = mo["AdapterCompatibility"].ToString();
                    // The resolution values go straight into string.Format, so a null yields an
                    // empty side such as " x " rather than an exception.
                    mainBoard.VideoResolution = string.Format("{0} x {1}", mo["CurrentHorizontalResolution"], mo["CurrentVerticalResolution"]);
                    mainBoard.VideoDriverVersion = mo["DriverVersion"].ToString();
                    // DriverDate is cut and parsed the same way as the BIOS date, but it has no
                    // Caption fallback, so a bad value becomes "Can't read data".
                    string strDriverDate = mo["DriverDate"].ToString();
                    if (strDriverDate.Length > 8) strDriverDate = strDriverDate.Substring(0, 8);

                    try
                    {
                        DateTime convert_date = DateTime.ParseExact(strDriverDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        strDriverDate = convert_date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

                    }

                    catch
                    {
                        strDriverDate = "Can't read data";
                    }
                    mainBoard.VideoDriverDate = strDriverDate;


                    // The unit is again chosen by digit count. Ten or more digits is divided by
                    // 1073741824 and shown with two decimals as Gb; fewer is divided by 1048576
                    // and shown whole as Mb. For example 4293918720 gives "4.00 Gb" and 536870912
                    // gives "512 Mb". A null AdapterRAM throws here and ends the method with the
                    // fields set so far.
                    string strRam = mo["AdapterRAM"].ToString();
                    mainBoard.VideoRam = strRam.Length > 9
                                             ? string.Format("{0:N2} Gb", (Convert.ToDouble(strRam) / 1073741824))
                                             : string.Format("{0:N0} Mb", (Convert.ToDouble(strRam) / 1048576));

                }
            }
            catch
            {
            }
            // Returned whether or not a section failed, so a skipped section shows only as empty
            // or default fields.
            return mainBoard;

        }
        #endregion

        #region HDD Information

        /// <summary>
        /// Builds a map from each physical drive's WMI Index to an HDD, then enriches the entries
        /// in order: logical disk names and summed free space, then failure status, attribute
        /// values and thresholds from the root\wmi storage classes. The map must be filled before
        /// the later passes, because they find drives by PNPDeviceId or by Index. Any exception
        /// outside the small inner tries returns the map as built so far.
        /// </summary>
        public static Dictionary<int, HDD> GetDrivesInfo()
        {
            Dictionary<int, HDD> result = new Dictionary<int, HDD>();
            try
            {
                ManagementObjectSearcher LogicalDisksToPartitionsSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition");

                Dictionary<string, string> linkParamPartition = new Dictionary<string, string>();

                foreach (var oq in LogicalDisksToPartitionsSearcher.Get())
                {
                    // The disk number is the text between "Disk #" and "," in Antecedent, and the
                    // logical disk is the quoted DeviceID in Dependent. Links for the same disk
                    // number are joined, so a disk carrying C: and D: maps its number to "C:, D:".
                    string partition = ExtractSubstring(oq["Antecedent"].ToString().Trim(), "Disk #", ",");
                    string logicalDisk = ExtractSubstring(oq["Dependent"].ToString().Trim(), ".DeviceID=\"", "\"");
                    if (linkParamPartition.ContainsKey(partition))
                    {
                        linkParamPartition[partition] += string.Format(", {0}", logicalDisk);
                    }
                    else
                    {
                        linkParamPartition.Add(partition, logicalDisk);
                    }
                }

                // Logical disk

                ManagementObjectSearcher LogicalDiskSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk");

                List<LogicalDisk> LogicalDisks = new List<LogicalDisk>();
                foreach (var oq in LogicalDiskSearcher.Get())
                {
                    // Only logical disks whose Description contains "Local Fixed Disk" or
                    // "Removable Disk", ignoring case, are kept, and only these add to a drive's
                    // free space. A null Description, Caption or FreeSpace on any logical disk
                    // throws and returns the still empty map.
                    string description = oq["Description"].ToString().Trim();
                    if ((description.IndexOf("Local Fixed Disk", StringComparison.OrdinalIgnoreCase) >= 0
                         || description.IndexOf("Removable Disk", StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        LogicalDisk LD = new LogicalDisk();
                        LD.Description = description;
                        LD.Name = oq["Caption"].ToString().Trim();
                        string freeSpace = oq["FreeSpace"].ToString().Trim();
                        LD.FreeSpace = freeSpace;
                        LogicalDisks.Add(LD);
                    }

                }

                ManagementObjectSearcher ManagementSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");

                int keyNumber = 0;

                foreach (ManagementObject mo in ManagementSearcher.Get())
                {

                    HDD hdd = new HDD();

                    // Model and InterfaceType are read outside any inner try, so a null in either
                    // ends the whole method. Each field below has its own try: Firmware and Serial
                    // fall back to "No data", while the two ids stay unset.
                    hdd.Model = mo["Model"].ToString().Trim();
                    hdd.Type = mo["InterfaceType"].ToString().Trim();

                    try
                    {
                        hdd.HddDeviceId = mo["DeviceID"].ToString().Trim();
                    }
                    catch (Exception)
                    {

                    }
                    try
                    {
                        hdd.PNPDeviceId = mo["PNPDeviceID"].ToString().Trim();
                    }
                    catch
                    {
                    }
                    try
                    {
                        hdd.Firmware = mo["FirmwareRevision"].ToString().Trim();
                    }
                    catch
                    {
                        hdd.Firmware = "No data";
                    }
                    try
                    {
                        hdd.Serial = mo["SerialNumber"].ToString().Trim();
                    }
                    catch
                    {
                        hdd.Serial = "No data";
                    }

                    // A drive with no Size, such as an empty card reader slot, counts as 0 bytes.
                    double HddSpace = Convert.ToDouble(mo["Size"]);
                    hdd.RealSize = (long)HddSpace;
                    // Size is shown in decimal gigabytes, so 500107862016 bytes gives "500.1 Gb";
                    // RealSize keeps the byte count truncated to a long.
                    hdd.Size = string.Format("{0:N1} Gb", (HddSpace / (1000000000)));
                    int Index = Convert.ToInt32(mo["Index"].ToString().Trim());
                    hdd.Index = Index;
                    // The partition map is keyed by the disk number as text, so Index is turned
                    // into a string to match it.
                    if (linkParamPartition.ContainsKey(Index.ToString()))
                    {
                        hdd.LogicalDisks = linkParamPartition[Index.ToString()];
                        // The joined names are split back on ", " and each is looked up
                        // case-insensitively among the kept logical disks. FrSp adds up their
                        // FreeSpace, and names that were filtered out add nothing.
                        string[] logDiscs = linkParamPartition[Index.ToString()].Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = 0; i < logDiscs.Length; i++)
                        {
                            LogicalDisk foundLD = LogicalDisks.Find(x => x.Name.ToLower().Trim() == logDiscs[i].ToLower().Trim());
                            if (foundLD != null) hdd.FrSp += Convert.ToDouble(foundLD.FreeSpace);
                        }
                    }
                    string Name = mo["Name"].ToString().Trim();
                    // Dictionary.Add throws on a repeated Index, which drops into the outer catch
                    // and returns the map without any of the passes that follow.
                    result.Add(Index,hdd);
                }

                // SmartData 

                ManagementObjectSearcher mySearcher = new ManagementObjectSearcher("Select * from Win32_DiskDrive") { Scope = new ManagementScope(@"\root\wmi") };

                // Of the searcher's construction only its root\wmi scope is kept; each pass below
                // swaps in a new query on that scope.
                mySearcher.Query = new ObjectQuery("Select * from MSStorageDriver_FailurePredictStatus");

                keyNumber = 0;

                // Get General drive status info

                foreach (ManagementObject mo in mySearcher.Get())

                {
                    try
                    {
                        // The first match looks for a drive whose PNPDeviceId appears inside
                        // InstanceName, ignoring case. A null PNPDeviceId on any drive makes
                        // IndexOf throw for the whole search; this try swallows it, so the model
                        // match is tried next. FirstOrDefault gives a pair with a null Value when
                        // nothing matches.
                        string driveName = mo.Properties["InstanceName"].Value.ToString();
                        if (!string.IsNullOrEmpty(driveName))
                        {
                            var item = result.FirstOrDefault(x => (driveName.IndexOf(x.Value.PNPDeviceId, StringComparison.OrdinalIgnoreCase) >= 0));
                            if (item.Value != null)
                            {
                                // PredictFailure set to true marks the drive as not OK; a value
                                // that is not a boolean throws and is swallowed, the same as a
                                // failed match.
                                item.Value.IsOK = !(bool)mo.Properties["PredictFailure"].Value;
                                continue;
                            }
                        }

                    }
                    catch
                    {

                    }

                    try
                    {
                        string driveName = mo.Properties["InstanceName"].Value.ToString();
                        if (!string.IsNullOrEmpty(driveName))
                        {
                            // The second match looks for the drive's Model, with spaces turned
                            // into underscores, inside InstanceName, using a case-sensitive
                            // comparison in the current culture.
                            var item = result.FirstOrDefault(x => (driveName.IndexOf(x.Value.Model.Replace(' ', '_')) >= 0));
                            if (item.Value != null)
                            {
                                item.Value.IsOK = !(bool)mo.Properties["PredictFailure"].Value;
                                continue;
                            }
                        }

                    }
                    catch (Exception)
                    {

                    }
                    // Falls back to position when neither id nor model matched. keyNumber only
                    // advances on this path, so it counts unmatched status objects, not all of
                    // them. A position with no drive is skipped, so the later passes still run.
                    if (result.ContainsKey(keyNumber))
                        result[keyNumber].IsOK = !(bool)mo.Properties["PredictFailure"].Value;

                    keyNumber++;

                }

                // Get more data 

                mySearcher.Query = new ObjectQuery("Select * from MSStorageDriver_FailurePredictData");

                keyNumber = 0;

                foreach (ManagementObject mo in mySearcher.Get())

                {
                    // Unlike in the status pass, keyNumber rises for every object here. An object
                    // that doesn't match by PNPDeviceId is therefore applied to the drive whose
                    // Index equals its position in the results.
                    int currentDriveID = keyNumber;

                    try
                    {
                        string driveName = mo.Properties["InstanceName"].Value.ToString();
                        if (!string.IsNullOrEmpty(driveName))
                        {
                            var item = result.FirstOrDefault(x => (driveName.IndexOf(x.Value.PNPDeviceId, StringComparison.OrdinalIgnoreCase) >= 0));
                            if (item.Value != null)
                                currentDriveID = item.Value.Index;
                        }
                    }
                    catch
                    {
                        currentDriveID = keyNumber;
                    }

                    // A null value casts to a null array, so every entry below fails inside its
                    // own try. A value of another type throws outside those tries and ends the
                    // method before the threshold pass.
                    byte[] arrVendorSpecific = (byte[])mo.Properties["VendorSpecific"].Value;

                    // Walks 30 fixed 12-byte entries. Entry i keeps its id at i*12+2, flags at +4,
                    // value at +5, worst at +6 and vendordata at +7 to +10, so for i = 1 the id
                    // comes from byte 14. Reading past the end of a short array throws inside the
                    // per-entry try, which skips that entry and each later one.
                    for (int i = 0; i < 30; i++)
                    {
                        try
                        {
                            int id = arrVendorSpecific[i * 12 + 2];

                            int flags = arrVendorSpecific[i * 12 + 4];

                            bool advisory = ((flags & 0x1) == 0x1);

                            int value = arrVendorSpecific[i * 12 + 5];

                            int worst = arrVendorSpecific[i * 12 + 6];

                            // Reads four bytes as one Int32 in the machine's byte order.
                            int vendordata = BitConverter.ToInt32(arrVendorSpecific, i * 12 + 7);

                            // An id of 0 skips the entry. This test runs after the reads, so a
                            // read past the end of the array has already been swallowed before it.
                            if (id == 0) continue;


                            // A currentDriveID with no drive in the map throws
                            // KeyNotFoundException, which is swallowed, so only this entry is
                            // lost.
                            var smartInfo = result[currentDriveID].Attributes[id];

                            // The attribute's name text decides which entry supplies PowerOnHours,
                            // and the raw vendordata is stored as text with no unit conversion.
                            if (smartInfo.Attribute.IndexOf("Power-on hours count", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                result[currentDriveID].PowerOnHours = vendordata.ToString();
                            }
                            smartInfo.Current = value;

                            smartInfo.Worst = worst;

                            smartInfo.Data = vendordata;

                            // Bit 0 of flags sets the label: clear gives "Ok" and set gives "Bad",
                            // so flags 0x02 gives "Ok" and 0x03 gives "Bad".
                            if (!advisory) smartInfo.IsOK = "Ok"; else smartInfo.IsOK = "Bad";
                        }
                        catch
                        {

                        }
                    }

                    keyNumber++;

                }

                // Uses the same drive matching and positional fallback as the data pass; the
                // threshold is byte 3 of each 12-byte entry, next to the id at byte 2.
                mySearcher.Query = new ObjectQuery("Select * from MSStorageDriver_FailurePredictThresholds");

                keyNumber = 0;

                // Get data threshold from another query

                foreach (ManagementObject mo in mySearcher.Get())

                {
                    int currentDriveID = keyNumber;

                    try
                    {
                        string driveName = mo.Properties["InstanceName"].Value.ToString();
                        if (!string.IsNullOrEmpty(driveName))
                        {
                            var item = result.FirstOrDefault(x => (driveName.IndexOf(x.Value.PNPDeviceId, StringComparison.OrdinalIgnoreCase) >= 0));
                            if (item.Value != null) currentDriveID = item.Value.Index;
                        }
                    }
                    catch
                    {
                        currentDriveID = keyNumber;
                    }

                    byte[] arrVendorSpecific = (byte[])mo.Properties["VendorSpecific"].Value;

                    for (int i = 0; i < 30; i++)
                    {
                        try
                        {
                            int id = arrVendorSpecific[i * 12 + 2];

                            int thresh = arrVendorSpecific[i * 12 + 3];

                            if (id == 0) continue;

                            // The threshold is written onto the same attribute object the data
                            // pass filled, found again by drive and id; a lookup failure is
                            // swallowed per entry.
                            var smartInfo = result[currentDriveID].Attributes[id];

                            smartInfo.Threshold = thresh;
                        }
                        catch
                        {

                        }
                    }

                    keyNumber++;

                }

                return result;

            }
            catch
            {
                // On any uncaught failure the partly filled map is returned, so a caller may see
                // drives without attribute values or an empty map.
                return result;
            }
        }

        #endregion

        #region Network Information

        /// <summary>
        /// Unlike the other readers this method has no try, so an exception in a query or a
        /// conversion reaches the caller.
        /// </summary>
        public static ObservableCollection<NetworkData> GetNetworkInformation()
        {
            ObservableCollection<NetworkData> networkSet = new ObservableCollection<NetworkData>();
            int j;
            ManagementObjectCollection moc = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = TRUE").Get();
            // The order of this array matters: each j below indexes into it, so j = 1 reads
            // IPAddress and j = 11 reads SettingId. Reordering the array without changing the j
            // values puts properties into the wrong fields.
            String[] pList = new[] { "IPSubnet", "IPAddress", "DNSServerSearchOrder", "DefaultIPGateway", "DHCPServer", "DHCPLeaseObtained", "DHCPLeaseExpires", "DHCPEnabled", "DNSHostName", "MACAddress", "Description", "SettingId" };
            // The domain is read once and stamped on every adapter.
            string domain = Win32ClassInfo.GetClassProperty("Win32_ComputerSystem", "Domain");
            foreach (ManagementObject moEach in moc)
            {
                var networkData = new NetworkData();
                j = 0;
                if (moEach[pList[j]] != null)
                {
                    string[] addresses = (String[])moEach[pList[j]];
                    networkData.IPSubnet = addresses[0];

                }
                j = 1;
                if (moEach[pList[j]] != null)
                {
                    var addresses = (String[])moEach[pList[j]];
                    if (addresses[0] == "0.0.0.0") { continue; }
                    networkData.IPAddress = addresses[0];
                    // The second entry of IPAddress, when present, is taken as the IPv6 address;
                    // entries after the second are ignored.
                    if (addresses.Length > 1) networkData.IP6Address = addresses[1];

                }

                j = 2;
                if (moEach[pList[j]] != null)
                {
                    string[] addresses = (String[])moEach[pList[j]];
                    networkData.DnsServer = addresses[0];
                }
                j = 3;
                if (moEach[pList[j]] != null)
                {
                    string[] addresses = (String[])moEach[pList[j]];
                    networkData.DefaultGateway = addresses[0];
                }
                j = 4;
                if (moEach[pList[j]] != null)
                {
                    networkData.DhcpServer = moEach[pList[j]].ToString();
                }
                j = 5;
                if (moEach[pList[j]] != null)
                {
                    // ManagementDateTimeConverter turns the DMTF datetime into a local DateTime,
                    // which is kept only as a yyyy-MM-dd date.
                    networkData.DhcpLeaseObtained = ManagementDateTimeConverter.ToDateTime(moEach[pList[j]].ToString()).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
                j = 6;
                if (moEach[pList[j]] != null)
                {
                    networkData.DhcpLeaseExpires = ManagementDateTimeConverter.ToDateTime(moEach[pList[j]].ToString()).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
                j = 7;
                if (moEach[pList[j]] != null)
                {
                    networkData.DhcpEnabled = Convert.ToBoolean(moEach[pList[j]]);
                }
                j = 8;
                if (moEach[pList[j]] != null)
                {
                    networkData.DnsHostName = moEach[pList[j]].ToString();
                }
                j = 9;
                if (moEach[pList[j]] != null)
                {
                    networkData.MacAddress = moEach[pList[j]].ToString();
                }
                j = 10;
                if (moEach[pList[j]] != null)
                {
                    networkData.AdaptorName = moEach[pList[j]].ToString();
                }
                // The connection name comes from a second query per adapter, matched by the
                // adapter's Index.
                networkData.AdaptorType = GetConnectionType(Convert.ToInt32(moEach["Index"]));
                networkData.Domain = domain;
                j = 11;
                networkData.SettingId = moEach[pList[j]].ToString();
                networkSet.Add(networkData);
            }
            return networkSet;
        }
        #endregion

        #region CPU Information
        /// <summary>
        /// Cache sizes are read first, inside the same try, so a failed cache query leaves every
        /// processor field at its default. With several processors, each one overwrites the same
        /// fields and the last one wins.
        /// </summary>
        public static Processor GetCPUInfo()
        {
            Processor Cpu = new Processor();
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                // cache

                RetrieveProcessorCacheInfo(Cpu);

                foreach (ManagementBaseObject mo in searcher.Get())
                {

                    Cpu.Manufacturer = mo["Manufacturer"].ToString().Trim();
                    string strArchitecture = "Not applicable";
                    try
                    {
                        // The numeric Architecture code is mapped through the listed cases. Any
                        // other code, or a null that makes the read throw, keeps "Not applicable".
                        switch (Convert.ToInt32(mo["Architecture"].ToString()))
                        {
                            case 0:
                                strArchitecture = "x86";
                                break;

                            case 1:
                                strArchitecture = "MIPS";
                                break;

                            case 2:
                                strArchitecture = "Alpha";
                                break;

                            case 3:
                                strArchitecture = "PowerPC";
                                break;

                            case 6:
                                strArchitecture = "Intel Itanium";
                                break;

                            case 9:
                                strArchitecture = "x64";
                                break;
                        }
                    }
                    catch
                    {
                    }
                    Cpu.Architecture = strArchitecture;
                    Cpu.Identifier = mo["Caption"].ToString().Trim();
                    Cpu.Specification = mo["Name"].ToString().Trim();
                    Cpu.Socket = mo["SocketDesignation"].ToString().Trim();
                    Cpu.NumberOfCores = Convert.ToInt32(mo["NumberOfCores"].ToString().Trim());
                    Cpu.NumberOfLogicalProcessors = Convert.ToInt32(mo["NumberOfLogicalProcessors"].ToString().Trim());
                    Cpu.CurrentClockSpeed = mo["CurrentClockSpeed"].ToString().Trim() + " MHz";
                    // CurrentVoltage is treated as tenths of a volt, so 12 gives "1.2 Volts", with
                    // the decimal mark of the current culture.
                    Cpu.CurrentVoltage = string.Format("{0} Volts", (Convert.ToInt32(mo["CurrentVoltage"].ToString().Trim()) * 0.1));
                    Cpu.BusSpeed = mo["ExtClock"].ToString().Trim() + " MHz";
                    Cpu.Family = mo["Family"].ToString().Trim();
                }
            }
            catch
            {
            }
            return Cpu;
        }

        private static void RetrieveProcessorCacheInfo(Processor cpu)
        {
            // Only caches with a non-zero InstalledSize are returned. Each object is tested
            // against all three levels by a substring of Purpose, so a later object of the same
            // level overwrites an earlier one, and a Purpose naming two levels fills both. "
            // KBytes" is appended to the raw size.
            ManagementObjectCollection ret = new ManagementObjectSearcher("SELECT * FROM Win32_CacheMemory Where InstalledSize > 0").Get();
            foreach (ManagementObject quer in ret)
            {

                if (quer["Purpose"] != null && quer["Purpose"].ToString().Contains("L1"))
                {
                    cpu.L1CacheSize = quer["InstalledSize"].ToString() + " KBytes";
                }

                if (quer["Purpose"] != null && quer["Purpose"].ToString().Contains("L2"))
                {
                    cpu.L2CacheSize = quer["InstalledSize"].ToString() + " KBytes";
                }

                if (quer["Purpose"] != null && quer["Purpose"].ToString().Contains("L3"))
                {
                    cpu.L3CacheSize = quer["InstalledSize"].ToString() + " KBytes";
                }
            }
        }
        #endregion

        #region Support

        /// <summary>
        /// Finds the adapter with the given Index; the index is an int, so the query text holds
        /// only its digits and sign.
        /// </summary>
        private static string GetConnectionType(int index)
        {

            String connectionType = "No information available";
            // Query for the adapter
            ManagementObjectSearcher adapters = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter WHERE Index = " + index.ToString());
            ManagementObjectCollection moc = adapters.Get();
            foreach (ManagementObject adapter in moc)
            {
                // With no matching adapter, or a null NetConnectionID, the default text is returned.
                if (adapter["NetConnectionID"] != null)
                    connectionType = adapter["NetConnectionID"].ToString();
            }

            return connectionType;
        }

        /// <summary>
        /// Returns the trimmed text after startTemplate, or from it when includeFirst is true, up
        /// to the first stringEndTemplate found after that point, or to the end of source when the
        /// end marker is null or absent. For example ("Disk #1, Partition #0", "Disk #", ",") gives
        /// "1", and with includeFirst it gives "Disk #1". A missing start marker gives "", and a
        /// null source throws NullReferenceException.
        /// </summary>
        public static string ExtractSubstring(string source, string startTemplate, string stringEndTemplate = null, bool includeFirst = false)
        {
            int endIndex = -1;
            int indexStart = source.IndexOf(startTemplate, 0, StringComparison.Ordinal);
            if (indexStart == -1) return "";
            if (!includeFirst) indexStart += startTemplate.Length;
            // With includeFirst true the end search starts at the start marker itself, so an end
            // marker that occurs inside startTemplate is found first: "Disk #" with end "#" yields
            // "Disk".
            if (stringEndTemplate != null) endIndex = source.IndexOf(stringEndTemplate, indexStart, StringComparison.Ordinal);
            if (endIndex == -1) endIndex = source.Length;
            try
            {
                return source.Substring(indexStart, endIndex - indexStart).Trim();
            }
            catch
            {
                return "";
            }
        }
        #endregion
    }
}
