/*
 * Holds the mainboard, BIOS, memory and video details as plain properties, each backed by its own
 * field with no checks or conversion. Only the constructor does any work: it gives MemmoryBlanks
 * an empty list. Dates, versions, resolution and video memory are kept as text, so their format is
 * whatever the code that fills the object writes.
 */
using System;
using System.Collections.Generic;

namespace SystemHWMonitor.DevicesInfo
{
    /// <summary>
    /// The mainboard, BIOS, memory slots and video adapter, as GetMotherBoardInfo reads them. The
    /// text fields stay null until they are read.
    /// </summary>
    public class DefaultMainBoard
    {
        public DefaultMainBoard()
        {
            // An empty list rather than null, so slot entries can be added at once; the setter can
            // still replace it, with null too.
            MemmoryBlanks = new List<MemmoryBlank>();
        }

        String manufacturer;
        public String Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }
        String model;
        public String Model
        {
            get { return model; }
            set { model = value; }
        }
        String serialNumber;
        public String SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }
        String version;
        public String Version
        {
            get { return version; }
            set { version = value; }
        }
        String biosManufacturer;
        public String BIOSManufacturer
        {
            get { return biosManufacturer; }
            set { biosManufacturer = value; }
        }
        String biosDate;
        /// <summary>
        /// The BIOS date as text, not a DateTime; nothing here parses it, so its format is the one
        /// it was set with.
        /// </summary>
        public String BIOSDate
        {
            get { return biosDate; }
            set { biosDate = value; }
        }
        String biosVersion;
        public String BIOSVersion
        {
            get { return biosVersion; }
            set { biosVersion = value; }
        }
        /// <summary>
        /// A count of its own: nothing in this class keeps it equal to MemmoryBlanks.Count, so the
        /// two can differ.
        /// </summary>
        int memorySlotsCount;
        public int MemorySlotsCount
        {
            get { return memorySlotsCount; }
            set { memorySlotsCount = value; }
        }
        List<MemmoryBlank> memmoryBlanks;
        public List<MemmoryBlank> MemmoryBlanks
        {
            get { return memmoryBlanks; }
            set { memmoryBlanks = value; }
        }
        String videoDevice;
        public String VideoDevice
        {
            get { return videoDevice; }
            set { videoDevice = value; }
        }
        String videoManufacturer;
        public String VideoManufacturer
        {
            get { return videoManufacturer; }
            set { videoManufacturer = value; }
        }
        String videoResolution;
        public String VideoResolution
        {
            get { return videoResolution; }
            set { videoResolution = value; }
        }
        String videoDriverVersion;
        public String VideoDriverVersion
        {
            get { return videoDriverVersion; }
            set { videoDriverVersion = value; }
        }
        String videoDriverDate;
        public String VideoDriverDate
        {
            get { return videoDriverDate; }
            set { videoDriverDate = value; }
        }
        /// <summary>
        /// Text like the other video fields, so any unit comes with the value that is set.
        /// </summary>
        String videoRam;
        public String VideoRam
        {
            get { return videoRam; }
            set { videoRam = value; }
        }
    }
}
