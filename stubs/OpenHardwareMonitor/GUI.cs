// Stands in for OpenHardwareMonitor.GUI: the tree of hardware, sensor groups and sensors, the
// settings store, the temperature unit and the update visitor, with no windows of their own.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using OpenHardwareMonitor.Hardware;

namespace OpenHardwareMonitor.GUI
{
    public class TreeModel
    {
        public TreeModel()
        {
            Nodes = new Collection<Node>();
        }

        public Collection<Node> Nodes { get; private set; }
    }

    public class Node
    {
        public Node(string text)
        {
            Text = text;
            Nodes = new Collection<Node>();
            IsVisible = true;
        }

        public string Text { get; set; }
        public string Image { get; set; }
        public Collection<Node> Nodes { get; private set; }
        public bool IsVisible { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// A hardware, with one group under it for each type of sensor that it has.
    /// </summary>
    public class HardwareNode : Node
    {
        public HardwareNode(IHardware hardware, PersistentSettings settings, UnitManager unitManager)
            : base(hardware.Name)
        {
            Hardware = hardware;
            foreach (var group in hardware.Sensors.GroupBy(x => x.SensorType).OrderBy(x => x.Key))
            {
                var typeNode = new TypeNode(group.Key);
                foreach (var sensor in group)
                    typeNode.Nodes.Add(new SensorNode(sensor, settings, unitManager));
                Nodes.Add(typeNode);
            }
        }

        public IHardware Hardware { get; private set; }
    }

    /// <summary>
    /// A group of sensors of one type, named in the plural, such as "Temperatures".
    /// </summary>
    public class TypeNode : Node
    {
        public TypeNode(SensorType sensorType)
            : base(sensorType + "s")
        {
            SensorType = sensorType;
        }

        public SensorType SensorType { get; private set; }
    }

    public class SensorNode : Node
    {
        private readonly ISensor sensor;
        private readonly PersistentSettings settings;
        private readonly UnitManager unitManager;

        public SensorNode(ISensor sensor, PersistentSettings settings, UnitManager unitManager)
            : base(sensor.Name)
        {
            this.sensor = sensor;
            this.settings = settings;
            this.unitManager = unitManager;
        }

        /// <summary>
        /// The sensor's value now, with its unit, such as "45.0 °C"; "-" while it is unknown.
        /// </summary>
        public string Value
        {
            get
            {
                if (sensor.Value == null)
                    return "-";
                float value = sensor.Value.Value;
                switch (sensor.SensorType)
                {
                    case SensorType.Voltage:
                        return string.Format(CultureInfo.CurrentCulture, "{0:F3} V", value);
                    case SensorType.Clock:
                        return string.Format(CultureInfo.CurrentCulture, "{0:F1} MHz", value);
                    case SensorType.Temperature:
                        if (unitManager.TemperatureUnit == TemperatureUnit.Fahrenheit)
                            return string.Format(CultureInfo.CurrentCulture, "{0:F1} °F", value * 1.8 + 32);
                        return string.Format(CultureInfo.CurrentCulture, "{0:F1} °C", value);
                    case SensorType.Load:
                        return string.Format(CultureInfo.CurrentCulture, "{0:F1} %", value);
                    default:
                        return string.Format(CultureInfo.CurrentCulture, "{0:F0} RPM", value);
                }
            }
        }

        /// <summary>
        /// A new node on the same sensor, so that it shows the same live value.
        /// </summary>
        public object Clone()
        {
            return new SensorNode(sensor, settings, unitManager);
        }

        public override string ToString()
        {
            return Text + ": " + Value;
        }
    }

    /// <summary>
    /// The settings, kept in memory: nothing loads or saves them.
    /// </summary>
    public class PersistentSettings : ISettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetValue(string name, string value)
        {
            string result;
            return values.TryGetValue(name, out result) ? result : value;
        }

        public void SetValue(string name, string value)
        {
            values[name] = value;
        }
    }

    public enum TemperatureUnit
    {
        Celsius = 0,
        Fahrenheit = 1
    }

    public class UnitManager
    {
        private readonly PersistentSettings settings;

        public UnitManager(PersistentSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Kept in the settings as "TemperatureUnit"; Celsius until set.
        /// </summary>
        public TemperatureUnit TemperatureUnit
        {
            get { return (TemperatureUnit)int.Parse(settings.GetValue("TemperatureUnit", "0"), CultureInfo.InvariantCulture); }
            set { settings.SetValue("TemperatureUnit", ((int)value).ToString(CultureInfo.InvariantCulture)); }
        }
    }

    /// <summary>
    /// Updates each hardware and, below it, its sub-hardware.
    /// </summary>
    public class UpdateVisitor : IVisitor
    {
        public void VisitHardware(IHardware hardware)
        {
            hardware.Update();
            foreach (var sub in hardware.SubHardware)
                VisitHardware(sub);
        }
    }

    /// <summary>
    /// Stands in for the desktop gadget: a plain stand-in that shows nothing.
    /// </summary>
    public class SensorGadget : IDisposable
    {
        public SensorGadget(Computer computer, PersistentSettings settings, UnitManager unitManager)
        {
        }

        public void Dispose()
        {
        }
    }

    public static class HardwareTypeImage
    {
        /// <summary>
        /// The name of the hardware type's image, such as "processor.png" for a CPU.
        /// </summary>
        public static string GetImage(HardwareType hardwareType)
        {
            switch (hardwareType)
            {
                case HardwareType.Mainboard:
                    return Utilities.EmbeddedResources.GetImage("chipset");
                case HardwareType.CPU:
                    return Utilities.EmbeddedResources.GetImage("processor");
                case HardwareType.RAM:
                    return Utilities.EmbeddedResources.GetImage("ram");
                case HardwareType.HDD:
                    return Utilities.EmbeddedResources.GetImage("harddrive");
                default:
                    return Utilities.EmbeddedResources.GetImage("gpu");
            }
        }
    }
}
