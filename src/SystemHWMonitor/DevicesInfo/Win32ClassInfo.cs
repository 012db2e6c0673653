using System;
using System.Management;

namespace SystemHWMonitor.DevicesInfo
{
    public class Win32ClassInfo
    {
        /// <summary>
        /// Returns the property of the first WMI instance of the class as text, or an empty string
        /// when the class has no instance or the property is null.
        /// </summary>
        public static String GetClassProperty(String className, String propertyName)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(String.Format("SELECT {0} FROM {1}", propertyName, className));
            foreach (ManagementBaseObject mo in searcher.Get())
            {
                return mo[propertyName] != null ? mo[propertyName].ToString().Trim() : "";
            }
            return "";
        }
    }
}
