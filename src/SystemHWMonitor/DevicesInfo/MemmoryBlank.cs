/*
 * Holds one memory slot's display data: a zero-based device id, shown one-based in the slot label,
 * and a size text that starts as "Empty".
 */
using System;

namespace SystemHWMonitor.DevicesInfo
{
    public class MemmoryBlank
    {

        public MemmoryBlank()
        {
            Size = "Empty";
        }
        

        string size;
        public String Slot
        {
            // DeviceId 0 gives "Slot #1".
            get { return string.Format("Slot #{0}", deviceId + 1); }
        }
        public String Size
        {
            get { return size; }
            set { size = value; }
        }

        int deviceId;

        public int DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
    }
}
