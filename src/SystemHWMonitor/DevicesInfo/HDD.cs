/*
 * Describes one physical disk: identity and size fields are plain properties, and the constructor
 * prefills Attributes with a SmartInfo for each SMART id so that a reader can look up any id
 * without a missing-key check. The constructor passes each SmartInfo only its name; everything
 * else in it is left for the code that fills the disk. SystemData.GetDiskData uses Index to pick
 * the disk's performance counters.
 */
using System;
using System.Collections.Generic;

namespace SystemHWMonitor.DevicesInfo
{
    /// <summary>
    /// One physical disk, as GetDrivesInfo reads it from Win32_DiskDrive and the SMART tables.
    /// </summary>
    public class HDD
    {
        /// <summary>
        /// The standard SMART attribute ids and their names. A new HDD holds one SmartInfo for every
        /// id from 1 to 255, named from this table or "Vendor specific" for an id it lacks.
        /// </summary>
        static readonly Dictionary<int, String> SmartAttributeNames = new Dictionary<int, String>
        {
            { 1, "Raw read error rate" },
            { 2, "Throughput performance" },
            { 3, "Spin-up time" },
            { 4, "Start/Stop count" },
            { 5, "Reallocated sectors count" },
            { 6, "Read channel margin" },
            { 7, "Seek error rate" },
            { 8, "Seek time performance" },
            { 9, "Power-on hours count" },
            { 10, "Spin-up retry count" },
            { 11, "Calibration retry count" },
            { 12, "Power cycle count" },
            { 13, "Soft read error rate" },
            { 170, "Available reserved space" },
            { 171, "Program fail count" },
            { 172, "Erase fail count" },
            { 173, "Wear leveling count" },
            { 174, "Unexpected power loss count" },
            { 175, "Program fail count (chip)" },
            { 176, "Erase fail count (chip)" },
            { 177, "Wear range delta" },
            { 179, "Used reserved block count" },
            { 180, "Unused reserved block count" },
            { 181, "Program fail count (total)" },
            { 182, "Erase fail count (total)" },
            { 183, "SATA downshift error count" },
            { 184, "End-to-end error" },
            { 187, "Reported uncorrectable errors" },
            { 188, "Command timeout" },
            { 189, "High fly writes" },
            { 190, "Airflow temperature" },
            { 191, "G-sense error rate" },
            { 192, "Power-off retract count" },
            { 193, "Load/Unload cycle count" },
            { 194, "Temperature" },
            { 195, "Hardware ECC recovered" },
            { 196, "Reallocation event count" },
            { 197, "Current pending sector count" },
            { 198, "Offline uncorrectable sector count" },
            { 199, "UltraDMA CRC error count" },
            { 200, "Write error rate" },
            { 201, "Soft read error rate" },
            { 202, "Data address mark errors" },
            { 203, "Run out cancel" },
            { 204, "Soft ECC correction" },
            { 205, "Thermal asperity rate" },
            { 206, "Flying height" },
            { 207, "Spin high current" },
            { 208, "Spin buzz" },
            { 209, "Offline seek performance" },
            { 220, "Disk shift" },
            { 221, "G-sense error rate" },
            { 222, "Loaded hours" },
            { 223, "Load/Unload retry count" },
            { 224, "Load friction" },
            { 225, "Load/Unload cycle count" },
            { 226, "Load in-time" },
            { 227, "Torque amplification count" },
            { 228, "Power-off retract cycle" },
            { 230, "GMR head amplitude" },
            { 231, "Life left" },
            { 232, "Endurance remaining" },
            { 233, "Media wearout indicator" },
            { 240, "Head flying hours" },
            { 241, "Total LBAs written" },
            { 242, "Total LBAs read" },
            { 250, "Read error retry rate" },
            { 254, "Free fall protection" }
        };

        /// <summary>
        /// Builds 255 entries for every disk, keyed by id; key 0 is never added, so Attributes[0]
        /// throws KeyNotFoundException.
        /// </summary>
        public HDD()
        {
            Attributes = new Dictionary<int, SmartInfo>();
            for (int id = 1; id <= 255; id++)
            {
                String name;
                // For example, id 194 is in the table and gets "Temperature", while id 100 is not
                // and gets "Vendor specific". Names repeat across ids (13 and 201, 191 and 221,
                // 193 and 225), so an attribute is identified by its key, not its name.
                Attributes.Add(id, new SmartInfo(SmartAttributeNames.TryGetValue(id, out name) ? name : "Vendor specific"));
            }
        }

        String model;
        public String Model
        {
            get { return model; }
            set { model = value; }
        }
        String type;
        public String Type
        {
            get { return type; }
            set { type = value; }
        }
        String hddDeviceId;
        public String HddDeviceId
        {
            get { return hddDeviceId; }
            set { hddDeviceId = value; }
        }
        String pnpDeviceId;
        public String PNPDeviceId
        {
            get { return pnpDeviceId; }
            set { pnpDeviceId = value; }
        }
        String firmware;
        public String Firmware
        {
            get { return firmware; }
            set { firmware = value; }
        }
        String serial;
        public String Serial
        {
            get { return serial; }
            set { serial = value; }
        }
        /// <summary>
        /// The size as a long, kept beside the text Size below; nothing here converts one into the
        /// other, so both must be set.
        /// </summary>
        long realSize;
        public long RealSize
        {
            get { return realSize; }
            set { realSize = value; }
        }
        String size;
        public String Size
        {
            get { return size; }
            set { size = value; }
        }
        /// <summary>
        /// Starts at 0, and SystemData.GetDiskData matches it against PhysicalDisk instance names
        /// such as "0 C: D:", so an unset Index reads the counters of disk 0.
        /// </summary>
        int index;
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        /// <summary>
        /// A single string, not LogicalDisk objects; how the volume names are joined is up to the
        /// code that sets it.
        /// </summary>
        String logicalDisks;
        public String LogicalDisks
        {
            get { return logicalDisks; }
            set { logicalDisks = value; }
        }
        double frSp;
        public double FrSp
        {
            get { return frSp; }
            set { frSp = value; }
        }
        /// <summary>
        /// False by default, so a disk whose status is never set reads as not OK.
        /// </summary>
        bool isOK;
        public bool IsOK
        {
            get { return isOK; }
            set { isOK = value; }
        }
        /// <summary>
        /// Text held apart from Attributes[9], the SMART power-on hours entry; setting one does not
        /// update the other.
        /// </summary>
        String powerOnHours;
        public String PowerOnHours
        {
            get { return powerOnHours; }
            set { powerOnHours = value; }
        }
        Dictionary<int, SmartInfo> attributes;
        /// <summary>
        /// The setter replaces the prefilled dictionary whole, so a dictionary set here may lack
        /// ids that the constructor guaranteed.
        /// </summary>
        public Dictionary<int, SmartInfo> Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }
    }
}
