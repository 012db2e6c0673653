// Stands in for OpenHardwareMonitor.Hardware. It reads no sensor chip: the computer holds one CPU
// with what Windows reports itself: the total load from the OS's performance counter, the core and
// bus clocks from Win32_Processor, and the first ACPI thermal zone's temperature where there is one.
using System;
using System.Diagnostics;
using System.Management;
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
            hardware = new IHardware[] { new Cpu() };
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
    /// The processor, named as the registry names it, with its total load in percent, its clocks in
    /// MHz and, where Windows reports a thermal zone, its temperature in °C.
    /// </summary>
    internal class Cpu : IHardware
    {
        private const string ThermalZoneQuery = "SELECT CurrentTemperature FROM MSAcpi_ThermalZoneTemperature";
        private readonly Sensor total = new Sensor { Name = "CPU Total", SensorType = SensorType.Load };
        private readonly Sensor core = new Sensor { Name = "CPU Core", SensorType = SensorType.Clock };
        private readonly Sensor bus = new Sensor { Name = "Bus Speed", SensorType = SensorType.Clock };
        private readonly Sensor package;
        private readonly ISensor[] sensors;
        private PerformanceCounter counter;

        public Cpu()
        {
            var key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");
            object name = key != null ? key.GetValue("ProcessorNameString") : null;
            Name = name != null ? name.ToString().Trim() : "CPU";
            if (ReadWmi(@"root\WMI", ThermalZoneQuery, "CurrentTemperature")[0] != null)
            {
                package = new Sensor { Name = "CPU Package", SensorType = SensorType.Temperature };
                sensors = new ISensor[] { total, core, bus, package };
            }
            else
                sensors = new ISensor[] { total, core, bus };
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
            get { return sensors; }
        }

        /// <summary>
        /// Reads the counter and WMI; a value that can't be read is left unknown. The load's first
        /// reading is 0. The thermal zone gives tenths of a kelvin.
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
            float?[] clocks = ReadWmi(@"root\CIMV2", "SELECT CurrentClockSpeed, ExtClock FROM Win32_Processor", "CurrentClockSpeed", "ExtClock");
            core.Value = clocks[0];
            bus.Value = clocks[1];
            if (package != null)
                package.Value = ReadWmi(@"root\WMI", ThermalZoneQuery, "CurrentTemperature")[0] / 10 - 273.15f;
        }

        /// <summary>
        /// The properties of the query's first object; each is null when there is no object, the
        /// object lacks it or WMI fails.
        /// </summary>
        private static float?[] ReadWmi(string scope, string query, params string[] properties)
        {
            var values = new float?[properties.Length];
            try
            {
                using (var searcher = new ManagementObjectSearcher(scope, query))
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        for (int i = 0; i < properties.Length; i++)
                            values[i] = mo[properties[i]] != null ? Convert.ToSingle(mo[properties[i]]) : (float?)null;
                        break;
                    }
            }
            catch
            {
                values = new float?[properties.Length];
            }
            return values;
        }
    }
}
