// Stands in for OpenHardwareMonitor.Hardware. It reads no sensor chip: the computer holds one CPU
// whose one sensor is the processor's total load, read from the OS's performance counter.
using System.Diagnostics;
using Microsoft.Win32;

namespace OpenHardwareMonitor.Hardware
{
    /// <summary>
    /// In the order that hardware is sorted in the tree.
    /// </summary>
    public enum HardwareType
    {
        Mainboard,
        CPU,
        RAM,
        GpuNvidia,
        GpuAti,
        HDD
    }

    public enum SensorType
    {
        Voltage,
        Clock,
        Temperature,
        Load,
        Fan
    }

    public interface ISettings
    {
        string GetValue(string name, string value);

        void SetValue(string name, string value);
    }

    public interface ISensor
    {
        string Name { get; }
        SensorType SensorType { get; }
        float? Value { get; }
    }

    public interface IHardware
    {
        string Name { get; }
        HardwareType HardwareType { get; }
        IHardware[] SubHardware { get; }
        ISensor[] Sensors { get; }

        void Update();
    }

    public interface IVisitor
    {
        void VisitHardware(IHardware hardware);
    }

    public delegate void HardwareEventHandler(IHardware hardware);

    public class Computer
    {
        private IHardware[] hardware = new IHardware[0];

        public event HardwareEventHandler HardwareAdded;
        public event HardwareEventHandler HardwareRemoved;

        public bool CPUEnabled { get; set; }
        public bool MainboardEnabled { get; set; }
        public bool RAMEnabled { get; set; }
        public bool GPUEnabled { get; set; }
        public bool FanControllerEnabled { get; set; }
        public bool HDDEnabled { get; set; }

        public Computer(ISettings settings)
        {
        }

        /// <summary>
        /// Finds the hardware, here the one CPU, and reports it through HardwareAdded.
        /// </summary>
        public void Open()
        {
            hardware = new IHardware[] { new CpuLoad() };
            foreach (var hw in hardware)
                if (HardwareAdded != null)
                    HardwareAdded(hw);
        }

        public void Accept(IVisitor visitor)
        {
            foreach (var hw in hardware)
                visitor.VisitHardware(hw);
        }
    }

    internal class Sensor : ISensor
    {
        public string Name { get; set; }
        public SensorType SensorType { get; set; }
        public float? Value { get; set; }
    }

    /// <summary>
    /// The processor, named as the registry names it, with its total load in percent.
    /// </summary>
    internal class CpuLoad : IHardware
    {
        private readonly Sensor total = new Sensor { Name = "CPU Total", SensorType = SensorType.Load };
        private PerformanceCounter counter;

        public CpuLoad()
        {
            var key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");
            object name = key != null ? key.GetValue("ProcessorNameString") : null;
            Name = name != null ? name.ToString().Trim() : "CPU";
        }

        public string Name { get; private set; }

        public HardwareType HardwareType
        {
            get { return HardwareType.CPU; }
        }

        public IHardware[] SubHardware
        {
            get { return new IHardware[0]; }
        }

        public ISensor[] Sensors
        {
            get { return new ISensor[] { total }; }
        }

        /// <summary>
        /// Reads the counter; a machine without it leaves the value unknown. Its first reading is 0.
        /// </summary>
        public void Update()
        {
            try
            {
                if (counter == null)
                    counter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
                total.Value = counter.NextValue();
            }
            catch
            {
                total.Value = null;
            }
        }
    }
}
