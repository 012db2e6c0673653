using System;

namespace SystemHWMonitor.DevicesInfo
{
    /// <summary>
    /// One local fixed or removable volume, as GetDrivesInfo reads it from Win32_LogicalDisk.
    /// </summary>
    public class LogicalDisk
    {
        String description;
        String name;
        String freeSpace;

        public String Description
        {
            get { return description; }
            set { description = value; }
        }
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
        public String FreeSpace
        {
            get { return freeSpace; }
            set { freeSpace = value; }
        }
    }
}
