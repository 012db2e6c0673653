// Stands in for OpenHardwareMonitor.Utilities.EmbeddedResources and OpenHardwareMonitor.WMI's
// WmiProvider. Images are only named here; no image is loaded.
using OpenHardwareMonitor.Hardware;

namespace OpenHardwareMonitor.Utilities
{
    public static class EmbeddedResources
    {
        /// <summary>
        /// The image's file name: "computer" gives "computer.png".
        /// </summary>
        public static string GetImage(string name)
        {
            return name + ".png";
        }
    }
}

namespace OpenHardwareMonitor.WMI
{
    /// <summary>
    /// Stands in for the publisher of the sensors to WMI: a plain stand-in that publishes nothing.
    /// </summary>
    public class WmiProvider
    {
        public WmiProvider(Computer computer)
        {
        }
    }
}
