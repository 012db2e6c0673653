/*
 * Runs a hardware monitoring, power and benchmark window on top of the OpenHardwareMonitor
 * Computer and a MahApps UI. The constructor opens the Computer, whose HardwareAdded events fill
 * one master sensor tree, and builds filtered copies of it for temperatures, load, voltage, fans,
 * CPU and drives. A one-second DispatcherTimer then refreshes sensor values, redraws only the
 * visible trees, polls battery state and starts a BackgroundWorker that sends memory, disk and
 * network figures back as numbered progress slots. A CPU stress test writes an input file, runs an
 * external tester process and parses its console output into a grid. A disk test runs HddTester
 * phases on another worker while a UI timer reads shared counters to show live rates. Fields
 * marked volatile carry state between those workers and the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using OpenHardwareMonitor;
using OpenHardwareMonitor.GUI;
using OpenHardwareMonitor.Hardware;
using OpenHardwareMonitor.WMI;
using PCSteward.BatteryExtender;
using SystemHWMonitor;
using SystemHWMonitor.DevicesInfo;
using BatteryChargeStatus = System.Windows.Forms.BatteryChargeStatus;
using PowerLineStatus = System.Windows.Forms.PowerLineStatus;
using PowerStatus = System.Windows.Forms.PowerStatus;
using SystemInformation = System.Windows.Forms.SystemInformation;
using PowerPlanInfo = PCSteward.BatteryExtender.PowerPlanInfo;
using Utilities = OpenHardwareMonitor.Utilities;

namespace PCSteward
{

	public partial class MainWindow
	{
		#region Members

		/// <summary>
		/// Copied from App._splash at startup; whether it is visible decides if the window starts
		/// minimized.
		/// </summary>
		private static SplashScreen _splash;
		private UserNotifyIcon component;
		private DispatcherTimer dispatcherTimer;
		private TreeModel treeModel;
		private TreeModel treeTemperatureModel;
		private PersistentSettings settings;
		private UnitManager unitManager;
		private Node root;
		private Computer computer;
		/// <summary>
		/// Created only when the platform is not Unix or 128, so it can stay null; OnClosing
		/// disposes it only when a gadget window exists.
		/// </summary>
		public SensorGadget gadget { get; set; }
		public WmiProvider wmiProvider { get; set; }
		private SystemData sd;
		/// <summary>
		/// Passed to computer.Accept on every tick so each hardware item refreshes its sensor
		/// values before the labels and trees read them.
		/// </summary>
		private UpdateVisitor updateVisitor = new UpdateVisitor();
		/// <summary>
		/// Last non-null "CPU VCore" reading found under the mainboard's sub-hardware; it keeps its
		/// value between ticks, so the label shows the last known voltage when a tick finds none.
		/// </summary>
		private double _voltage = 0;
		/// <summary>
		/// Built lazily by HideAllTrees or Tile_Click, so it is null until one of them first runs;
		/// Summary_Tile_Click may pass it while still null.
		/// </summary>
		private List<Grid> _trees;
		private Gadgets gadgetWindow;
		public ObservableCollection<HDD> _drivesList;
		private readonly System.Media.SoundPlayer myPlayer = new System.Media.SoundPlayer();
		/// <summary>
		/// Percentages in descending order, exposed through BatteryLevels and bound to the battery
		/// level combo box.
		/// </summary>
		private List<int> _batteryLevels = new List<int> { 50, 45, 40, 35, 30, 25, 20, 15, 10, 7, 5 };
		private AutoUpdatePowerSchemeEngine _autoUpdate;
		private DispatcherTimer batteryTimer;
		private string wavFile;
		private BackgroundWorker bckgwUpdateData;
		private BackgroundWorker bgwCPUTest;
		private DispatcherTimer dtCPUTime;
		/// <summary>
		/// Seconds shown for the CPU test; reset when a run starts and incremented once per
		/// dtCPUTime tick.
		/// </summary>
		private volatile int elapsed = 0;
		/// <summary>
		/// Turned on when the tester prints its result table header and off at the summary heading;
		/// only output lines in between are parsed as result rows.
		/// </summary>
		private volatile bool LeggiOutput = false;
		private string LinInputFileName = "";
		/// <summary>
		/// Problem size written into the tester's input file; Output_LinProcess also uses it to
		/// recognize result rows, which start with this number.
		/// </summary>
		private long DimensioneProblema = 0;
		private volatile int LDA = 0;
		/// <summary>
		/// Result rows parsed in the current run; reset before each start and passed as the
		/// progress value of each reported row.
		/// </summary>
		private volatile int NumeroElementi = 0;
		/// <summary>
		/// Assigned from the settings only while it is zero, so the thread count of the first run
		/// stays in use for every later run.
		/// </summary>
		private volatile int NumeroThread = 0;
		private Process LinProcess;
		private BackgroundWorker backgroundWorker1;
		private DispatcherTimer dtHddTime;
		private DispatcherTimer dtHddTotalTime;
		/// <summary>
		/// Test file location, set by the disk worker and read by the cleanup thread that runs
		/// after a cancelled or failed disk test.
		/// </summary>
		private static string path = "";
		private volatile int hddTimeElapsed = 0;
		/// <summary>
		/// Written by the disk worker before each phase and read by dtHddTime_Tick to choose which
		/// label to refresh; the cancel click sets Cancelled.
		/// </summary>
		private volatile CurrentHddTest currentTest;
		/// <summary>
		/// The toggle-switch states are copied here by tglSwchChangeChecked so the disk worker can
		/// read them without touching controls from its thread.
		/// </summary>
		private volatile bool tgbSeqSel;
		private volatile bool tgb4KSel = false;
		private volatile bool tgb4KThrSel = false;
		private volatile bool tgbAccTSel = false;
		/// <summary>
		/// Previous access counts; each tick shows only the change since the last reading and then
		/// moves the marker forward.
		/// </summary>
		private volatile int readAccessMarker = 0;
		private volatile int writeAccessMarker = 0;
		/// <summary>
		/// Tick counter whose parity alternates the font weight of the running test's label; it
		/// wraps to 1 once it passes 100.
		/// </summary>
		private volatile int counter = 0;
		/// <summary>
		/// Started by the disk worker at the beginning of a phase and stopped by each UI tick to
		/// take an elapsed time for the live rate.
		/// </summary>
		private readonly HiPerfTimer temp_timer = new HiPerfTimer();

		#endregion

		#region Window Loading

		private void HidenStartUp()
		{
			WindowState = WindowState.Minimized;
		}

		/// <summary>
		/// InitializeComponent must run before any named control is touched, which is why the
		/// constructor calls this first; a splash that exists but is not visible means a hidden
		/// start, so the window opens minimized.
		/// </summary>
		private void StratupInitialization()
		{
			_splash = App._splash;
			InitializeComponent();
			component = new UserNotifyIcon(this);
			if (_splash != null && !_splash.IsVisible)
			{
				HidenStartUp();
			}
			else
			{
				WindowState = WindowState.Normal;
			}
			if (flSettings != null)
			{
				flSettings.IsOpenChanged += FlSettingsIsOpenChanged;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Order matters here: controls must exist, the master tree must be filled by the
		/// Computer's HardwareAdded events, and only then are the filtered trees copied from it and
		/// attached to their views.
		/// </summary>
		public MainWindow()
		{
			// MUST BE CALLED FIRST
			StratupInitialization();

			cmbButteryLevels.ItemsSource = BatteryLevels;
			cmbPlaySoundEvery.ItemsSource = new List<int> { 20, 10, 7, 5, 3, 1 };
			chbDisableAero.IsEnabled = PowerMngr.IsAeroSupport;
			lblBatteryState.Content = SystemInformation.PowerStatus.BatteryChargeStatus;
			wavFile = Properties.Settings.Default.WAVFile;
			tbFilePath.Text = wavFile;
			batteryTimer = new DispatcherTimer();
			// The repeat interval comes from the settings in minutes; this timer is not started
			// here but by power-mode changes or by its own tick while the battery stays low.
			batteryTimer.Interval = TimeSpan.FromMinutes(Properties.Settings.Default.RepeatSoundEvery);
			batteryTimer.Tick += batteryTimer_Tick;

			// The same one-second timer drives both the sensor refresh and the battery control
			// update.
			dispatcherTimer = new DispatcherTimer();
			dispatcherTimer.Tick += dispatcherTimer_Tick;
			dispatcherTimer.Tick += UpdateBatteryStatus;
			dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
			sd = new SystemData();
			var systemHwMonitor = new SystemHWMonitor.SystemHWMonitor();
			settings = new PersistentSettings();
			unitManager = new UnitManager(settings);

			treeModel = new TreeModel();
			// Root of the master tree; every hardware item reported by the Computer is inserted
			// beneath it.
			root = new Node(Environment.MachineName);
			root.Image = Utilities.EmbeddedResources.GetImage("computer");
			treeModel.Nodes.Add(root);
			computer = new Computer(settings);
			OperatingSystem os = Environment.OSVersion;
			PlatformID pid = os.Platform;
			switch (pid)
			{
				case (PlatformID)128:
				case PlatformID.Unix:
					break;
				default:
					{
						gadget = new SensorGadget(computer, settings, unitManager);
						wmiProvider = new WmiProvider(computer);
					}
					break;
			}

			// The handlers are attached before Open and before the Enabled flags are set, so
			// hardware reported from this point on is inserted into the master tree.
			computer.HardwareAdded += HardwareAdded;
			computer.HardwareRemoved += HardwareRemoved;
			computer.Open();

			//setting default for monitoring of components
			computer.CPUEnabled = true;
			computer.MainboardEnabled = true;
			computer.RAMEnabled = true;
			computer.GPUEnabled = true;
			computer.FanControllerEnabled = true;
			computer.HDDEnabled = true;

			// Blocks the UI thread for one second before the refresh timer starts and the filtered
			// trees are copied from the master tree.
			Thread.Sleep(1000);


			dispatcherTimer.Start();

			// The summary view wraps the master tree itself; every other view gets a model copied
			// once at this point, so hardware added later shows up only in the summary.
			treeDevMonitor.Model = new HWDevicesModel(treeModel);
			treeTemperatureModel = CreateTemperatureModel(treeModel);
			treeTempMonitor.Model = new HWDevicesModel(treeTemperatureModel);
			treeLoadMonitor.Model = new HWDevicesModel(CreateSensorModel(treeModel, "load"));
			treeVoltageMonitor.Model = new HWDevicesModel(CreateSensorModel(treeModel, "voltage"));
			treeFanMonitor.Model = new HWDevicesModel(CreateSensorModel(treeModel, "fan"));
			treeCPUMonitor.Model = new HWDevicesModel(CreateCPUSensorModel(treeModel));
			treeHddMonitor.Model = new HWDevicesModel(CreateHddSensorModel(treeModel));
			if (_splash != null)
			{
				// The splash belongs to its own dispatcher, so it is closed through that
				// dispatcher.
				_splash.Dispatcher.Invoke(new WpfMethodInvoker(() => { _splash.Close(); }));
			}
			//Set Power Events
			if (Environment.OSVersion.Version.Major >= 6)
			{
				cntrlBattery.IsCharging = true;
				cmbPowerPlans.ItemsSource = Battery.PowerPlans;
				var activeScheme = Battery.PowerPlans.Values.FirstOrDefault(x => x.IsActive);
				if (activeScheme != null)
				{
					cmbPowerPlans.SelectedValue = activeScheme;

					// Each scheme setting still at Guid.Empty defaults to the plan that is active
					// now; when no active plan is found all three are left as they are.
					if (Properties.Settings.Default.OnAcScheme == Guid.Empty)
						Properties.Settings.Default.OnAcScheme = activeScheme.SchemeGuid;

					if (Properties.Settings.Default.OnFullBatteryScheme == Guid.Empty)
						Properties.Settings.Default.OnFullBatteryScheme = activeScheme.SchemeGuid;

					if (Properties.Settings.Default.OnLowBatteryScheme == Guid.Empty)
						Properties.Settings.Default.OnLowBatteryScheme = activeScheme.SchemeGuid;
				}

				_autoUpdate = new AutoUpdatePowerSchemeEngine();
				_autoUpdate.Update();
			}
			else
				grdPowerSettings.IsEnabled = false;
			// The gadget window shares the temperature model, so both show the same copied sensor
			// nodes.
			if (Properties.Settings.Default.ShowGadgetsWindow)
			{
				gadgetWindow = new Gadgets(treeTemperatureModel);
				gadgetWindow.Show();

			}
		}

		#endregion

		#region Methods

		#region Creating modells
		/// <summary>
		/// Returns an empty model unless the master tree has exactly one root. Mainboard entries
		/// are replaced by their child nodes, so sensors on the board's sub-hardware appear as
		/// separate entries; only hardware with a temperature group is included.
		/// </summary>
		private TreeModel CreateTemperatureModel(TreeModel tm)
		{
			var tprModel = new TreeModel();
			if (tm != null && tm.Nodes.Count == 1)
			{
				var title = new Node(Environment.MachineName);
				title.Image = Utilities.EmbeddedResources.GetImage("computer");
				foreach (var node in tm.Nodes[0].Nodes)
				{
					if (node != null && node.Nodes != null)
					{
						if (((HardwareNode)node).Hardware.HardwareType == HardwareType.Mainboard)
						{
							foreach (var subnode in node.Nodes)
							{
								GetTemperatureSensorData(title, subnode);
							}
						}
						else
						{
							GetTemperatureSensorData(title, node);
						}
					}
				}
				tprModel.Nodes.Add(title);
			}
			return tprModel;
		}
		/// <summary>
		/// Works like CreateTemperatureModel with a caller-chosen group name; "fan", for example,
		/// matches a child node titled "Fans" because the search is a case-insensitive substring
		/// test.
		/// </summary>
		private TreeModel CreateSensorModel(TreeModel tm, string text)
		{
			var tprModel = new TreeModel();
			if (tm != null && tm.Nodes.Count == 1)
			{
				var title = new Node(Environment.MachineName);
				title.Image = Utilities.EmbeddedResources.GetImage("computer");
				foreach (var node in tm.Nodes[0].Nodes)
				{
					if (node != null && node.Nodes != null)
					{
						if (((HardwareNode)node).Hardware.HardwareType == HardwareType.Mainboard)
						{
							foreach (var subnode in node.Nodes)
							{
								GetSensorData(title, subnode, text);
							}
						}
						else
						{
							GetSensorData(title, node, text);
						}
					}
				}
				tprModel.Nodes.Add(title);
			}
			return tprModel;
		}
		/// <summary>
		/// Keeps only CPU hardware, with all of its sensor groups; unlike the other filters it does
		/// not look inside the mainboard.
		/// </summary>
		private TreeModel CreateCPUSensorModel(TreeModel tm)
		{
			var tprModel = new TreeModel();
			if (tm != null && tm.Nodes.Count == 1)
			{
				var title = new Node(Environment.MachineName);
				title.Image = Utilities.EmbeddedResources.GetImage("computer");
				foreach (var node in tm.Nodes[0].Nodes)
				{
					if (node != null && node.Nodes != null)
					{
						if (((HardwareNode)node).Hardware.HardwareType == HardwareType.CPU)
						{
							GetAllSensorData(title, node);
						}
					}
				}
				tprModel.Nodes.Add(title);
			}
			return tprModel;
		}
		/// <summary>
		/// Same as CreateCPUSensorModel but keeps hardware of type HDD.
		/// </summary>
		private TreeModel CreateHddSensorModel(TreeModel tm)
		{
			var tprModel = new TreeModel();
			if (tm != null && tm.Nodes.Count == 1)
			{
				var title = new Node(Environment.MachineName);
				title.Image = Utilities.EmbeddedResources.GetImage("computer");
				foreach (var node in tm.Nodes[0].Nodes)
				{
					if (node != null && node.Nodes != null)
					{
						if (((HardwareNode)node).Hardware.HardwareType == HardwareType.HDD)
						{
							GetAllSensorData(title, node);
						}
					}
				}
				tprModel.Nodes.Add(title);
			}
			return tprModel;
		}

		/// <summary>
		/// Copies one hardware node with every TypeNode child and a clone of each sensor beneath
		/// it; children that are not TypeNodes are skipped, and the copy is added even when it ends
		/// up with no groups.
		/// </summary>
		private static void GetAllSensorData(Node rootNode, Node hwNode)
		{
			var node = new Node(hwNode.Text);
			node.Image = hwNode.Image;
			foreach (var tempNode in hwNode.Nodes)
			{
				if (tempNode != null)
				{
					TypeNode newTypeNode = null;
					if (tempNode is TypeNode)
					{
						newTypeNode = new TypeNode(((TypeNode)tempNode).SensorType);
						foreach (var item1 in ((TypeNode)tempNode).Nodes)
						{
							newTypeNode.Nodes.Add(((SensorNode)item1).Clone() as SensorNode);
						}
						node.Nodes.Add(newTypeNode);
					}
				}
			}
			rootNode.Nodes.Add(node);
		}
		/// <summary>
		/// Takes only the first child whose text contains the given word; when that child is not a
		/// TypeNode the hardware entry is still added, but empty.
		/// </summary>
		private static void GetSensorData(Node rootNode, Node hwNode, string text)
		{
			var xnode = hwNode.Nodes.FirstOrDefault(x => x.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
			if (xnode != null)
			{
				var node = new Node(hwNode.Text);
				node.Image = hwNode.Image;
				if (xnode is TypeNode)
				{
					var newTypeNode = new TypeNode(((TypeNode)xnode).SensorType);
					foreach (var tempNode in ((TypeNode)xnode).Nodes)
					{
						newTypeNode.Nodes.Add(((SensorNode)tempNode).Clone() as SensorNode);
					}
					node.Nodes.Add(newTypeNode);
				}
				rootNode.Nodes.Add(node);
			}
		}
		/// <summary>
		/// Same as GetSensorData with the word fixed to "temperature".
		/// </summary>
		private static void GetTemperatureSensorData(Node rootNode, Node hwNode)
		{
			var xnode =
				hwNode.Nodes.FirstOrDefault(x => x.Text.IndexOf("temperature", StringComparison.OrdinalIgnoreCase) >= 0);
			if (xnode != null)
			{
				var node = new Node(hwNode.Text);
				node.Image = hwNode.Image;
				if (xnode is TypeNode)
				{
					var newTypeNode = new TypeNode(((TypeNode)xnode).SensorType);
					foreach (var tempNode in ((TypeNode)xnode).Nodes)
					{
						newTypeNode.Nodes.Add(((SensorNode)tempNode).Clone() as SensorNode);
					}
					node.Nodes.Add(newTypeNode);
				}
				rootNode.Nodes.Add(node);
			}
		}
		#endregion


		/// <summary>
		/// Searches only the root's direct children; matches are collected first and removed
		/// afterwards because root.Nodes cannot change while it is being enumerated.
		/// </summary>
		private void HardwareRemoved(IHardware hardware)
		{
			var nodes = new List<HardwareNode>();
			foreach (var xnode in root.Nodes)
			{
				var node = xnode as HardwareNode;
				if (node != null && node.Hardware == hardware)
					nodes.Add(node);
			}
			foreach (var node in nodes)
				root.Nodes.Remove(node);
		}

		private void HardwareAdded(IHardware hardware)
		{
			SubHardwareAdded(hardware, root);
		}

		/// <summary>
		/// Recurses so each sub-hardware item is nested under the node of its parent.
		/// </summary>
		private void SubHardwareAdded(IHardware hardware, Node node)
		{
			HardwareNode hardwareNode = new HardwareNode(hardware, settings, unitManager);
			InsertSorted(node.Nodes, hardwareNode);
			foreach (IHardware child in hardware.SubHardware)
				SubHardwareAdded(child, hardwareNode);
		}

		/// <summary>
		/// RAM is relabelled "Memory", and a mainboard has its sub-hardware updated once so a CPU
		/// VCore reading is available before the first tick.
		/// </summary>
		private void InsertSorted(Collection<Node> nodes, HardwareNode node)
		{
			if (node.Hardware.HardwareType == HardwareType.RAM)
			{
				node.Text = "Memory";
			}
			if (node.Hardware.HardwareType == HardwareType.Mainboard)
			{
				foreach (var hw in node.Hardware.SubHardware)
				{
					hw.Update();
					foreach (var se in hw.Sensors)
					{
						if (se.Name == "CPU VCore")
							if (se.Value != null) _voltage = (float)se.Value;
					}
				}
			}
			node.Image = HardwareTypeImage.GetImage(node.Hardware.HardwareType);


			// The walk stops at the first node whose HardwareType is not smaller, so nodes stay
			// ordered by the enum value and a new node goes ahead of existing nodes of the same
			// type; a non-HardwareNode also stops the walk.
			int index = 0;
			while (index < nodes.Count && nodes[index] is HardwareNode &&
			  ((HardwareNode)nodes[index]).Hardware.HardwareType < node.Hardware.HardwareType)
				index++;
			nodes.Insert(index, node);
		}

		/// <summary>
		/// The timer is switched off while the handler runs and back on at its end, so no further
		/// tick is raised during a pass. Battery state and the background data sample come first,
		/// then the visitor refreshes sensor values that the labels and trees read afterwards.
		/// </summary>
		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			dispatcherTimer.IsEnabled = false;
			UpdateBatteryState();
			UpdateData();
			computer.Accept(updateVisitor);
			var nodes = treeModel.Nodes[0].Nodes;
			if (tcMain.SelectedIndex == 0 || flSensors.IsOpen)
				UpdateListView();
			if (tcMain.SelectedIndex == 0)
			{
				var mbNode =
					nodes.FirstOrDefault(
						x => ((HardwareNode)x).Hardware.HardwareType == HardwareType.Mainboard);
				if (mbNode != null)
				{
					foreach (var hw in ((HardwareNode)mbNode).Hardware.SubHardware)
					{
						foreach (var se in hw.Sensors)
						{
							if (se.Name == "CPU VCore")
								if (se.Value != null) _voltage = (float)se.Value;
						}
					}
				}
				// Clock sensors whose name contains "Bus" give the bus clock; every other clock
				// overwrites core, so core ends as the last non-bus clock listed. With 3600 and
				// 100 MHz, multi is 36 and the core label reads 3.60 GHz.
				var nd = nodes.FirstOrDefault(x => ((HardwareNode)x).Hardware.HardwareType == HardwareType.CPU);
				var bus = 0.0d;
				var core = 0.0d;
				var multi = 0.0d;
				if (nd != null)
				{
					foreach (var se in ((HardwareNode)nd).Hardware.Sensors)
					{
						if (se.SensorType == SensorType.Clock)
						{
							if (se.Name.Contains("Bus"))
							{
								if (se.Value != null)
									bus = (float)se.Value;
							}
							else
							{
								if (se.Value != null)
									core = (float)se.Value;
							}
						}
					}
					if (bus > 0)
						multi = core / bus;
				}
				if (bus > 0)
					lblBusSpeed.Content = string.Format("{0:0.0} MHz", Math.Round(bus, 2));
				if (multi > 0)
					lblMultiplier.Content = string.Format("{0:N0}", multi);
				if (core > 0)
					lblCoreSpeed.Content = string.Format("{0:0.00} GHz", Math.Round(core / 1000, 2));
				if (_voltage > 0)
					lblCurrentVoltage.Content = string.Format("{0:0.000} v", Math.Round(_voltage, 4));
			}
			// Only visible trees are redrawn, which keeps each tick's work limited to what is on
			// screen.
			if (treeSummary.Visibility == Visibility.Visible)
				treeDevMonitor.UpdateTree();
			if (grdTemperatures.Visibility == Visibility.Visible)
				treeTempMonitor.UpdateTree();
			if (treeLoadSensors.Visibility == Visibility.Visible)
				treeLoadMonitor.UpdateTree();
			if (treeVoltageSensors.Visibility == Visibility.Visible)
				treeVoltageMonitor.UpdateTree();
			if (treeFanSensors.Visibility == Visibility.Visible)
				treeFanMonitor.UpdateTree();
			if (treeHddSensors.Visibility == Visibility.Visible)
				treeHddMonitor.UpdateTree();
			if (treeCPUSensors.Visibility == Visibility.Visible)
				treeCPUMonitor.UpdateTree();
			dispatcherTimer.IsEnabled = true;
		}

		/// <summary>
		/// The processor node is found by the Image string containing "processor". All four lists
		/// are cleared and refilled every call, and the same SensorsData object is added to two
		/// lists.
		/// </summary>
		private void UpdateListView()
		{
			lvCPULoad.Items.Clear();
			lvCPUTemp.Items.Clear();
			lvTest.Items.Clear();
			lvProcTemperatureInfo.Items.Clear();
			var nd = treeModel.Nodes[0].Nodes.FirstOrDefault(x => x.Image.IndexOf("processor", StringComparison.OrdinalIgnoreCase) >= 0);
			if (nd != null)
			{
				double num = 0;
				double count = 0;
				foreach (var node in nd.Nodes)
				{
					if (node.Text.IndexOf("load", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						foreach (var snode in node.Nodes)
						{
							var info = new SensorsData();
							info.SensorName = ((SensorNode)snode).Text;
							info.SensorValue = ((SensorNode)snode).Value;
							lvTest.Items.Add(info);
							lvCPULoad.Items.Add(info);
						}
					}
					if (node.Text.IndexOf("temperat", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						foreach (var temp in node.Nodes)
						{
							var info = new SensorsData();
							info.SensorName = ((SensorNode)temp).Text;
							info.SensorValue = ((SensorNode)temp).Value;
							lvProcTemperatureInfo.Items.Add(info);
							lvCPUTemp.Items.Add(info);
							count++;

							if (temp != null)
							{
								// The first space-separated token of each value is added when
								// CpuTestSettings.IsDigits accepts it; with "40 °C" and "50 °C"
								// the sum is 90, divided by count 2 gives a tile of "45.0 °C".
								var sensorValue = ((SensorNode)temp).Value.Trim();
								if (!string.IsNullOrEmpty(sensorValue) && sensorValue.Contains(" "))
								{
									if (CpuTestSettings.IsDigits(sensorValue.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)[0]))
									{
										num = num + Double.Parse(((SensorNode)temp).Value.Trim().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)[0]);
									}
								}
							}
						}

					}
				}
				if (count != 0)
					num = num / count;
				// The suffix follows unitManager, so it changes with the temperature unit tile.
				tileCPUInfo.Count = string.Format("{0:N1} {1}", num, unitManager.TemperatureUnit == TemperatureUnit.Celsius ? "°C" : "°F");

			}
		}


		private void BtnSettingsClick(object sender, RoutedEventArgs e)
		{
			flSettings.IsOpen = !flSettings.IsOpen;
		}

		private void BtnInfoClick(object sender, RoutedEventArgs e)
		{
			flSensors.IsOpen = !flSensors.IsOpen;
		}

		/// <summary>
		/// Settings are saved on every close. When minimizing to tray is chosen the close is
		/// cancelled and the window only minimizes; otherwise each resource is released inside its
		/// own try block so one failure does not stop the others.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			Properties.Settings.Default.Save();
			if (!Properties.Settings.Default.MinimizeToTrayOnClosing)
			{
				try
				{
					if (gadgetWindow != null)
					{
						gadgetWindow.Close();
						gadget.Dispose();
					}

				}
				catch (Exception)
				{
				}

				try
				{
					if (component != null)
						component.Dispose();
				}
				catch (Exception)
				{
				}
				try
				{
					if (bckgwUpdateData != null)
					{
						if (bckgwUpdateData.IsBusy)
							bckgwUpdateData.CancelAsync();
						bckgwUpdateData.Dispose();
					}
				}
				catch (Exception)
				{

				}
				try
				{
					if (bgwCPUTest != null)
					{
						if (bgwCPUTest.IsBusy)
						{
							bgwCPUTest.CancelAsync();
							// The tester process would outlive the window.
							LinProcess.Kill();
						}
						bgwCPUTest.Dispose();
					}
				}
				catch (Exception)
				{
				}

				try
				{
					if (backgroundWorker1 != null)
					{
						if (backgroundWorker1.IsBusy)
							backgroundWorker1.CancelAsync();
						backgroundWorker1.Dispose();
					}
				}
				catch (Exception)
				{

				}
				if (dispatcherTimer != null)
				{
					dispatcherTimer.Stop();
				}
				if (batteryTimer != null)
				{
					batteryTimer.Stop();
				}
				if (dtCPUTime != null)
				{
					dtCPUTime.Stop();
				}
				if (dtHddTime != null)
				{
					dtHddTime.Stop();
				}
				if (dtHddTotalTime != null)
				{
					dtHddTotalTime.Stop();
				}
				base.OnClosing(e);
			}
			else
			{
				e.Cancel = true;
				WindowState = WindowState.Minimized;
			}

		}

		/// <summary>
		/// Settings are saved when the settings flyout closes.
		/// </summary>
		private void FlSettingsIsOpenChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
		{
			var toggleSwitch = sender as Flyout;
			if (toggleSwitch != null)
			{
				if (!toggleSwitch.IsOpen)
				{
					Properties.Settings.Default.Save();
				}
			}
		}

		/// <summary>
		/// An indeterminate checkbox counts as unchecked.
		/// </summary>
		private void AddToAutostart(object sender, RoutedEventArgs e)
		{
			var toggleSwitch = sender as CheckBox;
			if (toggleSwitch != null)
			{
				bool addToStartUp = toggleSwitch.IsChecked ?? false;
				AddRemoveFromStartUp(addToStartUp);
			}
		}

		private void ShowMainWindow(object sender, RoutedEventArgs e)
		{
			if (WindowState == WindowState.Minimized)
				WindowState = WindowState.Normal;
		}

		/// <summary>
		/// The tray icon is disposed before shutdown.
		/// </summary>
		private void ExitApp(object sender, RoutedEventArgs e)
		{
			component.Dispose();
			System.Windows.Application.Current.Shutdown();
		}

		/// <summary>
		/// The tray icon is recreated if it is missing. A minimized window leaves the taskbar so
		/// only the tray icon remains; a maximized window leaves ShowInTaskbar as it was.
		/// </summary>
		private void WindowStateChanged(object sender, EventArgs e)
		{
			if (component == null)
				component = new UserNotifyIcon(this);
			if (WindowState == WindowState.Minimized)
			{
				ShowInTaskbar = false;
			}
			else if (WindowState == WindowState.Normal)
			{
				ShowInTaskbar = true;
			}
		}

		/// <summary>
		/// The tile's CommandParameter first character picks the tab. A longer value also picks an
		/// action: "12" selects tab 1 and opens the disk test flyout, and "53" selects tab 5 and
		/// shows the voltage tree. The tab change and the closing of the sensors flyout are queued
		/// with BeginInvoke, so they run after this handler.
		/// </summary>
		private void Summary_Tile_Click(object sender, RoutedEventArgs e)
		{
			var tile = sender as Tile;
			if (tile != null)
			{
				if (tcMain != null)
				{
					Dispatcher.BeginInvoke(
						new ThreadStart(() => { tcMain.SelectedIndex = (int.Parse(tile.CommandParameter.ToString()[0].ToString())); }));
					if (tile.CommandParameter.ToString().Trim().Length > 1)
					{
						var i = int.Parse(tile.CommandParameter.ToString());
						if (i == 1)
							flCPUTest.IsOpen = true;
						else if (i == 12)
							flHddTest.IsOpen = true;
						else if (i == 50)
							HideAllTrees(_trees, treeSummary);
						else if (i == 51)
							HideAllTrees(_trees, treeCPUSensors);
						else if (i == 52)
							HideAllTrees(_trees, treeHddSensors);
						else if (i == 53)
							HideAllTrees(_trees, treeVoltageSensors);
						else if (i == 54)
							HideAllTrees(_trees, treeFanSensors);
						else if (i == 55)
							HideAllTrees(_trees, treeLoadSensors);

					}
				}
				Dispatcher.BeginInvoke(new ThreadStart(() =>

				{
					flSensors.IsOpen = false;
				}));
			}
		}

		private void NextStep(object sender, RoutedEventArgs e)
		{
			if (tcMain != null)
				tcMain.SelectedIndex = tcMain.SelectedIndex + 1;

		}

		/// <summary>
		/// The About grid is hidden on any tab change. CPU details, the drive list and the network
		/// adapters are each loaded once, the first time their tab is shown while the DataContext
		/// is still null.
		/// </summary>
		private void TcMainSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (grdAbout != null)
				if (grdAbout.Visibility == Visibility.Visible)
					grdAbout.Visibility = Visibility.Hidden;
			var t = sender as TabControl;
			if (t != null)
			{
				if (t.SelectedIndex == 0)
				{
					if (grdCPUSummary.DataContext == null)
					{
						grdCPUSummary.DataContext = DeviceManager.GetCPUInfo();
					}
				}
				else if (t.SelectedIndex == 1)
				{
					if (cmbDrives.DataContext == null)
					{
						_drivesList = new ObservableCollection<HDD>();
						var drivers = DeviceManager.GetDrivesInfo();
						foreach (var hdd in drivers.Values)
						{
							_drivesList.Add(hdd);
						}
						cmbDrives.DataContext = _drivesList;
						// Selecting the first drive raises cmbDrives_SelectionChanged, which fills
						// the attribute grid and drive temperature tile.
						if (_drivesList.Count > 0)
							cmbDrives.SelectedIndex = 0;
					}
				}
				else if (t.SelectedIndex == 2)
				{
					if (cmbNtwAdapter.DataContext == null)
					{
						var net = DeviceManager.GetNetworkInformation();
						cmbNtwAdapter.DataContext = net;
						if (net.Count > 0)
							cmbNtwAdapter.SelectedIndex = 0;
					}
				}
			}
		}

		/// <summary>
		/// USB drives hide the attribute grid and show "No Data" for temperature. Only attributes
		/// that report HasData are listed.
		/// </summary>
		private void cmbDrives_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var cm = sender as ComboBox;
			if (cm != null)
			{
				var hdd = cm.SelectedItem as HDD;
				if (hdd != null)
				{
					if (hdd.Type.IndexOf("USB", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						grdProfHDDInfo.Visibility = Visibility.Hidden;
						tileHddTemp.Count = "No Data";
					}
					else
						grdProfHDDInfo.Visibility = Visibility.Visible;
					grdProfHDDInfo.ItemsSource = hdd.Attributes.Values.Where(x => x.HasData).ToList();
				}
				var nodes = treeModel.Nodes[0].Nodes;
				// A master tree node matches when its text occurs inside the drive's model string;
				// the first sensor of its temperature group feeds the tile.
				var nd = nodes.FirstOrDefault(x => hdd.Model.IndexOf(x.Text, StringComparison.OrdinalIgnoreCase) >= 0);
				if (nd != null)
				{
					var temp =
						nd.Nodes.FirstOrDefault(x => x.Text.IndexOf("temperat", StringComparison.OrdinalIgnoreCase) >= 0);
					if (temp != null)
					{
						var xnode = temp as TypeNode;
						if (xnode != null && xnode.Nodes.Count > 0)
						{
							tileHddTemp.Count = (xnode.Nodes[0] as SensorNode).Value;
						}
					}
				}
			}
		}

		/// <summary>
		/// The flyout is made visible before its open state is toggled.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			flCPUTest.Visibility = Visibility.Visible;
			flCPUTest.IsOpen = !flCPUTest.IsOpen;
		}
		#region Power Management Extended

		public List<int> BatteryLevels
		{
			get { return _batteryLevels; }
			set { _batteryLevels = value; }
		}

		/// <summary>
		/// Items come from the Battery.PowerPlans dictionary, so each selected item is a key/value
		/// pair whose plan is applied with Set.
		/// </summary>
		private void cmbPowerPlansChenged(object sender, SelectionChangedEventArgs e)
		{
			var obj = (sender as System.Windows.Controls.ComboBox).SelectedItem;

			if (obj is KeyValuePair<Guid, PowerPlanInfo>)
			{
				((KeyValuePair<Guid, PowerPlanInfo>)obj).Value.Set();
			}
		}

		/// <summary>
		/// BatteryLifePercent is a fraction, so 0.5 shows as 50. Off mains the state is always
		/// Unknown.
		/// </summary>
		private void UpdateBatteryStatus(object sender, EventArgs e)
		{
			var ps = SystemInformation.PowerStatus;
			cntrlBattery.BatteryValue = Math.Round(ps.BatteryLifePercent * 100);
			// A charge status below NoSystemBattery means that flag is not set. At 98% or above
			// on mains, the battery counts as plugged in, not charging.
			if (ps.PowerLineStatus == PowerLineStatus.Online && (ps.BatteryChargeStatus < BatteryChargeStatus.NoSystemBattery)
				&& ps.BatteryLifePercent < 0.98)
				cntrlBattery.State = BatteryState.Charging;
			else if (ps.PowerLineStatus == PowerLineStatus.Online && (ps.BatteryLifePercent >= 0.98 || ps.BatteryChargeStatus == BatteryChargeStatus.NoSystemBattery))
				cntrlBattery.State = BatteryState.PluggedIn;
			else
				cntrlBattery.State = BatteryState.Unknown;
		}

		/// <summary>
		/// Returns text only on battery and with a positive seconds estimate; 5400 seconds gives "1
		/// hr 30 min". On mains, or when no estimate exists, it returns an empty string.
		/// </summary>
		private string GetLifeRemaining(PowerStatus ps)
		{
			string lifeLeft = "";
			if (ps.PowerLineStatus != PowerLineStatus.Online)
			{
				if (ps.BatteryLifeRemaining > 0)
				{

					var span = new TimeSpan(0, 0, ps.BatteryLifeRemaining);
					lifeLeft = span.Hours + " hr " + span.Minutes + " min";
				}
				else
					lifeLeft = "";
			}
			return lifeLeft;
		}

		/// <summary>
		/// The power status is read once and the captured value is used inside each queued update.
		/// On battery with no estimate the state label is cleared; on mains the plugged-in panel is
		/// shown.
		/// </summary>
		private void UpdateBatteryState()
		{
			var ps = SystemInformation.PowerStatus;
			if (ps.PowerLineStatus != PowerLineStatus.Online)
			{
				string lifeLeft = GetLifeRemaining(ps);
				if (!string.IsNullOrEmpty(lifeLeft))
				{
					Dispatcher.BeginInvoke(
							 new ThreadStart(() =>
							 {
								 stpPluggedBattery.Visibility = Visibility.Hidden;
								 cntrlBattery.BatteryValue = ps.BatteryLifePercent * 100;
								 tileBatteryTimeRemaining.Count = lifeLeft;
							 }));
				}
				else
				{
					Dispatcher.BeginInvoke(
							 new ThreadStart(() =>
							 {
								 stpPluggedBattery.Visibility = Visibility.Hidden;
								 cntrlBattery.BatteryValue = ps.BatteryLifePercent * 100;
								 lblBatteryState.Content = "";
							 }));
				}

			}

			else
			{
				Dispatcher.BeginInvoke(
							 new ThreadStart(() =>
							 {
								 stpPluggedBattery.Visibility = Visibility.Visible;
								 cntrlBattery.BatteryValue = ps.BatteryLifePercent * 100;
							 }));
			}
		}


		private void BrowseButton_Click(object sender, RoutedEventArgs e)
		{
			OpenFile();
		}

		/// <summary>
		/// The dialog starts in the Windows media folder when it exists and in the Windows folder
		/// otherwise; a chosen file is stored in the settings and saved at once.
		/// </summary>
		private void OpenFile()
		{
			var dlg = new Microsoft.Win32.OpenFileDialog();
			var windir = Environment.GetEnvironmentVariable("WINDIR");
			dlg.DefaultExt = "*.wav";
			if (System.IO.Directory.Exists(windir + "\\media"))
				dlg.InitialDirectory = windir + "\\media";
			else
				dlg.InitialDirectory = windir;

			dlg.Filter = "wav|*.wav";
			if (dlg.ShowDialog() == true)
			{
				Properties.Settings.Default.WAVFile = dlg.FileName;
				wavFile = dlg.FileName;
				tbFilePath.Text = wavFile;
				Properties.Settings.Default.Save();
			}
		}

		private void PlayButton_Click(object sender, RoutedEventArgs e)
		{
			PlaySound();
		}

		/// <summary>
		/// Works as a one-shot timer: it stops, reloads the interval so a changed setting applies
		/// to the next round, and on mains stays stopped. On battery it plays the sound and
		/// restarts only at or below the threshold; with a threshold of 20, 15% restarts it and 25%
		/// does not.
		/// </summary>
		private void batteryTimer_Tick(object sender, EventArgs e)
		{
			batteryTimer.Stop();
			batteryTimer.Interval = TimeSpan.FromMinutes(Properties.Settings.Default.RepeatSoundEvery);
			var powerStatus = SystemInformation.PowerStatus;
			if (PowerLineStatus.Online == powerStatus.PowerLineStatus)
				return;
			PlaySound();
			if (PowerLineStatus.Online != powerStatus.PowerLineStatus)
			{
				if ((powerStatus.BatteryLifePercent * 100 <= Properties.Settings.Default.LowBatteryPercentageSound))
					batteryTimer.Start();

			}
		}

		/// <summary>
		/// Any failure while loading or playing the file replaces the path box text with a message
		/// instead of throwing.
		/// </summary>
		private void PlaySound()
		{
			try
			{
				myPlayer.SoundLocation = wavFile;
				myPlayer.Play();
			}
			catch (Exception)
			{
				tbFilePath.Text = "Selected file not supported";
			}
		}

		/// <summary>
		/// Starts the repeating warning when the battery is at or below the sound threshold and
		/// stops it on mains. This handler is attached only while the switch in tglSwChecked is on.
		/// </summary>
		private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			var powerStatus = SystemInformation.PowerStatus;
			Dispatcher.BeginInvoke(
				new ThreadStart(() =>
				{
					lblBatteryState.Content = SystemInformation.PowerStatus.BatteryChargeStatus;
				}), null);
			if (PowerLineStatus.Online != powerStatus.PowerLineStatus)
			{
				if ((powerStatus.BatteryLifePercent * 100 <= Properties.Settings.Default.LowBatteryPercentageSound))
				{
					batteryTimer.Start();
				}
			}
			else
			{
				batteryTimer.Stop();
			}
			UpdateBatteryState();
		}

		#endregion

		private void tglSwChecked(object sender, RoutedEventArgs e)
		{
			var toggleSwitch = sender as HorizontalToggleSwitch;
			if (toggleSwitch != null)
			{
				// The stored flag becomes true when the switch is on and otherwise keeps its
				// stored value.
				Properties.Settings.Default.AddToStartUp = toggleSwitch.IsChecked || Properties.Settings.Default.AddToStartUp;
				Properties.Settings.Default.Save();
				var addToStartUp = Properties.Settings.Default.AddToStartUp;
				AddRemoveFromStartUp(addToStartUp);

				//---------disable sound if battery state changed to plugged-in 
				if (toggleSwitch.IsChecked)
				{
					SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
				}
				else
				{
					SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
				}
			}
		}

		/// <summary>
		/// The task scheduler work runs on a new thread so the UI does not wait for it.
		/// </summary>
		private static void AddRemoveFromStartUp(bool addToStartUp)
		{
			if (addToStartUp)
			{
				var t = new Thread(() => TaskSchedulerWizard.AddToStartUp("PCSteward", SettingsWizard.ProgramPath));
				t.Start();
			}
			else
			{
				var t = new Thread(() => TaskSchedulerWizard.RemoveFromStartUp("PCSteward"));
				t.Start();
			}
		}

		private void ShowSensorsWindow(object sender, RoutedEventArgs e)
		{
			// A new window is built when none exists or the previous one is hidden.
			if (gadgetWindow == null || gadgetWindow != null && !gadgetWindow.IsVisible)
			{
				gadgetWindow = new Gadgets(treeTemperatureModel);
			}
			gadgetWindow.Activate();
			gadgetWindow.Show();

		}

		private void HDDTest_Tile_Click(object sender, RoutedEventArgs e)
		{
			flHddTest.IsOpen = !flHddTest.IsOpen;
		}

		private void CPUTest_Tile_Click(object sender, RoutedEventArgs e)
		{
			flCPUTest.IsOpen = !flCPUTest.IsOpen;
		}

		private void cmbNtwAdapterSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// The worker is created on first use, and a new sample starts only when the previous one
		/// has finished, so at most one sample is in flight. The selected drive and adapter are
		/// read here on the UI thread because the worker cannot touch controls.
		/// </summary>
		private void UpdateData()
		{
			if (bckgwUpdateData == null)
			{
				bckgwUpdateData = new BackgroundWorker();
				bckgwUpdateData.WorkerReportsProgress = true;
				bckgwUpdateData.DoWork += bckgwUpdateData_DoWork;
				bckgwUpdateData.ProgressChanged += bckgwUpdateData_ProgressChanged;
			}
			if (!bckgwUpdateData.IsBusy)
				bckgwUpdateData.RunWorkerAsync(new UpdateDt { Hdd = cmbDrives.SelectedItem as HDD, NwD = cmbNtwAdapter.SelectedItem as NetworkData });
		}

		private class UpdateDt
		{

			public HDD Hdd { get; set; }
			public NetworkData NwD { get; set; }
		}

		/// <summary>
		/// Carries one finished disk phase to the UI, reported with progress value 100.
		/// </summary>
		private class HddTestResultData
		{
			public CurrentHddTest TestType { get; set; }
			public double TestResult { get; set; }
		}

		/// <summary>
		/// The progress value is a slot number from 1 to 6 choosing the tile, not a percentage.
		/// </summary>
		private void bckgwUpdateData_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.ProgressPercentage == 1)
				tileVMemory.Count = e.UserState.ToString();
			else if (e.ProgressPercentage == 2)
				tilePMemory.Count = e.UserState.ToString();
			else if (e.ProgressPercentage == 3)
				tileHddRead.Count = e.UserState.ToString();
			else if (e.ProgressPercentage == 4)
				tileHddWrite.Count = e.UserState.ToString();
			else if (e.ProgressPercentage == 5)
				tlInput.Count = e.UserState.ToString();
			else if (e.ProgressPercentage == 6)
				tlOut.Count = e.UserState.ToString();
		}
		/// <summary>
		/// Runs on a pool thread and reports each figure as soon as it is taken, in slot order:
		/// virtual memory, physical memory, disk read, disk write, network received, network sent.
		/// </summary>
		private void bckgwUpdateData_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			var worker = sender as BackgroundWorker;
			if (worker != null)
			{
				var ud = e.Argument as UpdateDt;
				var str = "";
				double nm = 0;
				str = sd.GetMemoryVData();
				worker.ReportProgress(1, str);
				str = sd.GetMemoryPData();
				worker.ReportProgress(2, str);
				nm = sd.GetDiskData(SystemData.DiskData.Read, ud.Hdd);
				worker.ReportProgress(3, sd.FormatBytes(nm) + "/s");
				nm = sd.GetDiskData(SystemData.DiskData.Write, ud.Hdd);
				worker.ReportProgress(4, sd.FormatBytes(nm) + "/s");
				nm = sd.GetNetData(SystemData.NetData.Received, ud.NwD);
				worker.ReportProgress(5, sd.FormatBytes(nm) + "ps");
				nm = sd.GetNetData(SystemData.NetData.Sent, ud.NwD);
				worker.ReportProgress(6, sd.FormatBytes(nm) + "ps");
			}
		}

		/// <summary>
		/// Toggles between Celsius and Fahrenheit; UpdateListView reads the unit again on the next
		/// tick.
		/// </summary>
		private void tileTemperatureUnitClick(object sender, RoutedEventArgs e)
		{
			if (unitManager.TemperatureUnit == TemperatureUnit.Fahrenheit)
				unitManager.TemperatureUnit = TemperatureUnit.Celsius;
			else
				unitManager.TemperatureUnit = TemperatureUnit.Fahrenheit;
			tileTempUnit.Count = unitManager.TemperatureUnit == TemperatureUnit.Celsius ? "°C" : "°F";
		}

		private void TileTempGadgetClick(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// Grids are matched by Name; the matching one is shown and any other visible one is
		/// hidden. The temperature grid is not in the default list, so this leaves it as it is.
		/// </summary>
		private void HideAllTrees(List<Grid> grids, Grid makeVisible)
		{
			if (_trees == null)
				_trees = new List<Grid>() { treeSummary, treeLoadSensors, treeFanSensors, treeVoltageSensors, treeHddSensors, treeCPUSensors };
			if (grids == null)
				grids = this._trees;
			for (var i = 0; i < grids.Count; i++)
			{
				if (grids[i] != null)
				{
					if (grids[i].Name == makeVisible.Name)
					{
						grids[i].Visibility = Visibility.Visible;
					}
					else
					{
						if (grids[i].Visibility == Visibility.Visible)
							grids[i].Visibility = Visibility.Hidden;
					}
				}
			}
		}

		/// <summary>
		/// Value 0 is handled by its own if; values 1 to 5 pick the CPU, drive, voltage, fan and
		/// load trees.
		/// </summary>
		private void Tile_Click(object sender, RoutedEventArgs e)
		{
			if (_trees == null)
				_trees = new List<Grid>() { treeSummary, treeLoadSensors, treeFanSensors, treeVoltageSensors, treeHddSensors, treeCPUSensors };
			var tile = sender as Tile;
			if (tile != null)
			{
				var value = int.Parse(tile.CommandParameter.ToString());
				if (value == 0)
				{
					HideAllTrees(_trees, treeSummary);
				}
				if (value == 1)
				{
					HideAllTrees(_trees, treeCPUSensors);
				}
				else if (value == 2)
				{
					HideAllTrees(_trees, treeHddSensors);
				}
				else if (value == 3)
				{
					HideAllTrees(_trees, treeVoltageSensors);
				}
				else if (value == 4)
				{
					HideAllTrees(_trees, treeFanSensors);
				}
				else if (value == 5)
				{
					HideAllTrees(_trees, treeLoadSensors);
				}
			}
		}
		/// <summary>
		/// Nodes whose Nodes collection is null are left unchanged and end the recursion.
		/// </summary>
		private void HideShowNodes(Node item, bool isVisible)
		{
			if (item.Nodes == null)
				return;
			item.IsVisible = isVisible;
			foreach (var node in item.Nodes)
			{
				HideShowNodes(node, isVisible);
			}
		}
		private delegate void WpfMethodInvoker();

		#endregion
		#region CPU Test
		/// <summary>
		/// The button caption decides the action: one containing "start" begins a run, any other
		/// caption cancels. The start button is hidden during a run, and the worker starts only
		/// when idle.
		/// </summary>
		private void btnCPUBeginStressClick(object sender, RoutedEventArgs e)
		{
			if (bgwCPUTest == null)
			{
				bgwCPUTest = new BackgroundWorker();
				bgwCPUTest.WorkerReportsProgress = true;
				bgwCPUTest.WorkerSupportsCancellation = true;
				bgwCPUTest.DoWork += bgwCPUTest_DoWork;
				bgwCPUTest.ProgressChanged += bgwCPUTest_ProgressChanged;
				bgwCPUTest.RunWorkerCompleted += bgwCPUTest_RunWorkerCompleted;
			}
			if (dtCPUTime == null)
			{
				dtCPUTime = new DispatcherTimer();
				dtCPUTime.Interval = TimeSpan.FromMilliseconds(1000);
				dtCPUTime.Tick += dtCPUTime_Tick;
			}
			var b = sender as Button;
			if (b != null)
			{
				if (b.Content.ToString().IndexOf("start", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					b.Visibility = Visibility.Hidden;
					if (!bgwCPUTest.IsBusy)
					{
						bgwCPUTest.RunWorkerAsync(new CpuTestSettings(tbCpuTestMemory.Text.Trim(), tbCpuTestLoops.Text.Trim(), tbCpuTestThreads.Text.Trim()));
						elapsed = 0;
						lblcpuTestTime.Content = TimeSpan.FromSeconds(elapsed).ToString();
						grdCPUTestSettings.IsEnabled = false;
						dtCPUTime.IsEnabled = true;
						dtCPUTime.Start();
						grdCPUTestInfo.Items.Clear();
					}
				}
				else
				{
					bgwCPUTest.CancelAsync();
					CPUTestEndedGUIActions();
					btnCPUBeginStress.Visibility = Visibility.Visible;
					// Killing the tester process ends WaitForExit in the worker, so the worker can
					// finish and observe the cancellation. A tester not started yet, or already
					// exited, has nothing to kill.
					try
					{
						if (LinProcess != null)
							LinProcess.Kill();
					}
					catch (InvalidOperationException)
					{
					}
				}
			}
		}
		private void dtCPUTime_Tick(object sender, EventArgs e)
		{
			elapsed++;
			lblcpuTestTime.Content = TimeSpan.FromSeconds(elapsed).ToString();
		}
		/// <summary>
		/// Runs on a pool thread. It writes a fresh input file, launches the 32- or 64-bit tester,
		/// and blocks in WaitForExit while Output_LinProcess parses output lines on another thread;
		/// cancellation is checked only after the process ends.
		/// </summary>
		private void bgwCPUTest_DoWork(object sender, DoWorkEventArgs e)
		{
			var cputBgw = sender as BackgroundWorker;
			var settings = e.Argument as CpuTestSettings;
			if (cputBgw != null)
			{
				ClearFolder("CpuTester\\Input");
				LinInputFileName = "cputester_" + CustomString(8);
				// The problem size grows with the square root of the memory setting and is rounded
				// down.
				DimensioneProblema = (long)(Math.Round(Math.Floor((Math.Sqrt(2097152 * (Convert.ToDouble(settings.Memmory) + 1) - 4160079) - 195) / 4)));
				LDA = CalculateLda((Int32)DimensioneProblema);
				// The empty file is created and closed first; the StreamWriter then overwrites it
				// with the input lines.
				System.IO.File.Create("CpuTester\\Input\\" + LinInputFileName).Close();
				using (StreamWriter file = new StreamWriter("CpuTester\\Input\\" + LinInputFileName))
				{
					file.WriteLine("CpuTester input file");
					file.WriteLine("Generated by PC Steward");
					file.WriteLine("1");
					file.WriteLine(DimensioneProblema.ToString());
					file.WriteLine(LDA.ToString());
					// A loop count that is not positive is written as 1.
					if (Convert.ToDouble(settings.Loops) > 0)
					{
						file.WriteLine(settings.Loops);
					}
					else
					{
						file.WriteLine("1");
					}
					file.WriteLine("4");
					file.Close();
				}
				LinProcess = new Process();
				if (CPUArchitecture() == "32")
				{
					LinProcess.StartInfo.FileName = "CpuTester\\32 bit\\cputester.exe";
				}
				else
				{
					LinProcess.StartInfo.FileName = "CpuTester\\64 bit\\cputester.exe";
				}
				LinProcess.StartInfo.Arguments = "\"CpuTester\\Input\\" + LinInputFileName + "\"";
				LinProcess.StartInfo.CreateNoWindow = true;
				LinProcess.StartInfo.UseShellExecute = false;
				LinProcess.StartInfo.RedirectStandardOutput = true;
				LinProcess.OutputDataReceived += new DataReceivedEventHandler(Output_LinProcess);
				LinProcess.EnableRaisingEvents = true;
				NumeroElementi = 0;
				if (NumeroThread == 0)
					NumeroThread = settings.Threads;
				// Thread counts are passed through the tester's environment, with dynamic
				// adjustment turned off so the count is kept.
				LinProcess.StartInfo.EnvironmentVariables.Add("MKL_NUM_THREADS", NumeroThread.ToString());
				LinProcess.StartInfo.EnvironmentVariables.Add("MKL_DYNAMIC", "FALSE");
				LinProcess.Start();
				LinProcess.BeginOutputReadLine();
				LinProcess.WaitForExit();

				if (cputBgw.CancellationPending)
				{
					e.Cancel = true;
				}
			}
		}
		private void bgwCPUTest_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			CPUTestEndedGUIActions();
		}
		/// <summary>
		/// Called both by the stop click and by RunWorkerCompleted, so it runs twice after a
		/// cancel; each step leaves the same state when repeated.
		/// </summary>
		private void CPUTestEndedGUIActions()
		{
			btnCPUBeginStress.Visibility = Visibility.Visible;
			dtCPUTime.IsEnabled = false;
			dtCPUTime.Stop();
			grdCPUTestSettings.IsEnabled = true;
			lblcpuTestTime.Content = TimeSpan.FromSeconds(elapsed).ToString();
		}


		private void bgwCPUTest_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			var temp = e.UserState as CpuTestItem;
			if (temp != null)
				grdCPUTestInfo.Items.Add(temp);
		}

		/// <summary>
		/// Deletes files but not subfolders, and creates the folder when it is missing; the path is
		/// relative to the working directory.
		/// </summary>
		private void ClearFolder(string folderPath)
		{
			if (Directory.Exists(folderPath))
			{
				foreach (string file in System.IO.Directory.GetFiles(folderPath))
				{
					File.Delete(file);
				}
			}
			else
			{
				Directory.CreateDirectory(folderPath);
			}
		}
		/// <summary>
		/// Each character is drawn from 36 letters and digits with a new Random seeded per call.
		/// </summary>
		public string CustomString(int lunghezza)
		{
			string abc = "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890";
			Random r = new Random();
			StringBuilder sb = new StringBuilder();
			for (int i = 1; i <= lunghezza; i++)
			{
				char c = abc[r.Next(0, abc.Length)];
				sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Rounds the size up to a multiple of 8 whose eighth is odd: 1000 gives 125 blocks, odd,
		/// so 1000; 1001 gives 126, even, so 127 × 8 = 1016.
		/// </summary>
		public int CalculateLda(int DimensioneProblema)
		{
			int valore = (int)(Math.Round(Math.Ceiling((double)DimensioneProblema / 8)));//Intero per eccesso più vicino
			if ((valore % 2) > 0)
			{
				return valore *= 8;
			}
			else
			{
				return (valore + 1) * 8;
			}
		}

		/// <summary>
		/// The Identifier of processor 0 in the registry decides: text containing "x86" gives "32",
		/// anything else "64".
		/// </summary>
		public string CPUArchitecture()
		{
			if (Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Hardware\Description\System\CentralProcessor\0").GetValue("Identifier").ToString().Contains("x86"))
			{
				return "32";
			}
			else
				return "64";
		}

		public void Aggiungi_valori_medi_e_migliori()
		{
			if (NumeroElementi > 1)
			{
			}
		}

		/// <summary>
		/// Called once per output line on a thread other than the UI. A result row starts with the
		/// problem size, and the columns are peeled off one space-run at a time, skipping Size, LDA
		/// and Align to take Time and then GFlops.
		/// </summary>
		public void Output_LinProcess(object sender, DataReceivedEventArgs e)
		{
			try
			{
				string output = e.Data;

				if (output == "Size   LDA    Align. Time(s)    GFlops   Residual     Residual(norm)")
				{
					LeggiOutput = true;
				}
				if (LeggiOutput == true && output.StartsWith(DimensioneProblema.ToString()))
				{
					// Only Time and GFlops come from the line; the size and LDA are filled from
					// the fields. For "1000 1000 4 0.05 13.3 …" the row becomes "", 1000, 1000,
					// 0.05, 13.3. A row with nothing after GFlops makes Substring throw and is
					// dropped by the empty catch.
					string[] datiOut = new string[5];
					datiOut[0] = "";
					datiOut[1] = DimensioneProblema.ToString();
					string temp_strOut = output.Substring(output.IndexOf(" "));
					string strOut = temp_strOut.TrimStart(new Char[] { ' ' });
					datiOut[2] = LDA.ToString();
					string temp_strOut1 = strOut.Substring(strOut.IndexOf(" "));
					string strOut1 = temp_strOut1.TrimStart(new Char[] { ' ' });
					string temp_strOut2 = strOut1.Substring(strOut1.IndexOf(" "));
					string strOut2 = temp_strOut2.TrimStart(new Char[] { ' ' });
					datiOut[3] = strOut2.Substring(0, strOut2.IndexOf(" "));
					string temp_strOut4 = strOut2.Substring(strOut2.IndexOf(" "));
					string strOut4 = temp_strOut4.TrimStart(new Char[] { ' ' });
					datiOut[4] = strOut4.Substring(0, strOut4.IndexOf(" "));
					NumeroElementi += 1;

					bgwCPUTest.ReportProgress(NumeroElementi, new CpuTestItem(datiOut));
				}
				if (output == "Performance Summary (GFlops)")
				{
					LeggiOutput = false;
				}
			}
			catch
			{
			}
		}
		#endregion
		#region HDD Test




		private enum CurrentHddTest
		{
			TestSeqR,
			TestSeqW,
			Test4KR,
			Test4KW,
			Test4KThrR,
			Test4KThrW,
			TestAccTimeR,
			TestAccTimeW,
			Cancelled,
			None
		}

		/// <summary>
		/// Starting turns off disk monitoring in the Computer until completion, locks the drive
		/// list and hides the button after renaming it "Cancelling...". The phases to run come from
		/// the volatile toggle fields, and the settings object supplies the drive.
		/// </summary>
		private void btnHddBeginStress_Click(object sender, RoutedEventArgs e)
		{
			if (backgroundWorker1 == null)
			{
				backgroundWorker1 = new BackgroundWorker();
				backgroundWorker1.WorkerReportsProgress = true;
				backgroundWorker1.WorkerSupportsCancellation = true;
				backgroundWorker1.DoWork += backgroundWorker1_DoWork;
				backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
				backgroundWorker1.ProgressChanged += backgroundWorker1_ProgressChanged;

			}
			if (dtHddTime == null)
			{
				dtHddTime = new DispatcherTimer();
				// The live-rate timer and the elapsed-time timer run separately at 900 and 999 ms.
				dtHddTime.Interval = TimeSpan.FromMilliseconds(900);
				dtHddTime.Tick += dtHddTime_Tick;
			}
			if (dtHddTotalTime == null)
			{
				dtHddTotalTime = new DispatcherTimer();
				dtHddTotalTime.Interval = TimeSpan.FromMilliseconds(999);
				dtHddTotalTime.Tick += dtHddTotalTime_Tick;
			}
			var b = sender as Button;
			if (b != null)
			{
				if (b.Content.ToString().IndexOf("start", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					computer.HDDEnabled = false;
					cmbDrives.IsEnabled = false;
					b.IsEnabled = false;
					b.Visibility = Visibility.Hidden;
					b.Content = "Cancelling...";
					tblcurrentTest.Text = "";
					dtHddTime.IsEnabled = true;
					dtHddTime.Start();
					hddTimeElapsed = 0;
					lblhddTestTime.Content = TimeSpan.FromSeconds(hddTimeElapsed).ToString();
					dtHddTotalTime.IsEnabled = true;
					dtHddTotalTime.Start();
					if (!backgroundWorker1.IsBusy)
						backgroundWorker1.RunWorkerAsync(new HddTestSettings(tglSwchSeq.IsChecked, tglSwch4K.IsChecked, tglSwch4KTr.IsChecked, tglSwchAccT.IsChecked, cmbDrives.SelectedItem as HDD));
				}
				else
				{
					btnHddBeginStress.Visibility = Visibility.Visible;
					// Cancelled makes the next tick show the cancelling text; the worker stops at
					// its next cancellation check.
					currentTest = CurrentHddTest.Cancelled;
					tblcurrentTest.Text = "Cancelling ...";
					backgroundWorker1.CancelAsync();
				}
			}
		}
		private void dtHddTotalTime_Tick(object sender, EventArgs e)
		{
			hddTimeElapsed++;
			lblhddTestTime.Content = TimeSpan.FromSeconds(hddTimeElapsed).ToString();
		}
		/// <summary>
		/// The timer is stopped while the labels are updated and restarted at the end. Each rate
		/// divides the shared counters by temp_timer.Duration since the worker's Start: 2560 blocks
		/// of 4096 bytes is 10 MB, so over 2 seconds the label shows 5.00 MB/s.
		/// </summary>
		private void dtHddTime_Tick(object sender, EventArgs e)
		{
			dtHddTime.Stop();
			if (counter > 100)
				counter = 0;
			counter++;
			switch (this.currentTest)
			{
				case CurrentHddTest.TestSeqR:
					temp_timer.Stop();
					lblSegTestRead.Content = string.Format("{0:0.00} MB/s", (HddTester.R_f_s * 8) / temp_timer.Duration);
					lblSegTestRead.FontWeight = counter % 2 == 0 ? FontWeights.SemiBold : FontWeights.Normal;
					tblcurrentTest.Text = "Runned 'Disk sequential read' Test";
					break;
				case CurrentHddTest.TestSeqW:
					// A value of -1 means the temp file is still being prepared. The label is
					// collapsed until real figures arrive.
					if (HddTester.W_f_s == -1)
						lblSegTestWrite.Visibility = Visibility.Collapsed;
					else
					{
						if (lblSegTestWrite.Visibility == Visibility.Collapsed)
							lblSegTestWrite.Visibility = Visibility.Visible;
						tblcurrentTest.Text = "Runned 'Disk sequential write' Test";
						temp_timer.Stop();
						lblSegTestWrite.Content = string.Format("{0:0.00} MB/s", (HddTester.W_f_s * 8) / temp_timer.Duration);
						lblSegTestWrite.FontWeight = counter % 2 == 0 ? FontWeights.SemiBold : FontWeights.Normal;
					}
					break;
				case CurrentHddTest.Test4KR:
					temp_timer.Stop();
					lbl4KTestRead.Content = string.Format("{0:0.00} MB/s", ((double)HddTester.R_f_4k * 4096) / 1048576 / temp_timer.Duration);
					lbl4KTestRead.FontWeight = counter % 2 == 0 ? FontWeights.SemiBold : FontWeights.Normal;
					tblcurrentTest.Text = "Runned 'Disk random 4kb blocks read' Test";
					break;
				case CurrentHddTest.Test4KW:
					if (HddTester.W_f_4k == -1)
					{
						lbl4KTestWrite.Visibility = Visibility.Collapsed;
						tblcurrentTest.Text = "Create temp file for 'Disk random 4kb blocks write' Test";

					}
					else
					{
						if (lbl4KTestWrite.Visibility == Visibility.Collapsed)
							lbl4KTestWrite.Visibility = Visibility.Visible;
						tblcurrentTest.Text = "Runned 'Disk random 4kb blocks write' Test";
						temp_timer.Stop();
						lbl4KTestWrite.Content = string.Format("{0:0.00} MB/s", ((double)HddTester.W_f_4k * 4096) / 1048576 / temp_timer.Duration);
						lbl4KTestWrite.FontWeight = counter % 2 == 0 ? FontWeights.SemiBold : FontWeights.Normal;
					}
					break;
				case CurrentHddTest.Test4KThrR:

					// The threaded test keeps one block counter for each of 64 threads; they are
					// summed before the rate is taken.
					int readBlocks = 0;
					for (int i = 0; i < 64; i++)
						readBlocks += HddTester.A_4k_r[i];
					temp_timer.Stop();
					lbl4KThrTestRead.Content = string.Format("{0:0.00} MB/s", ((double)readBlocks * 4096) / 1048576 / temp_timer.Duration);
					lbl4KThrTestRead.FontWeight = counter % 2 == 0 ? FontWeights.SemiBold : FontWeights.Normal;
					tblcurrentTest.Text = "Runned 'Disk random 4kb blocks with 64-threads read' Test";
					break;
				case CurrentHddTest.Test4KThrW:
					int writtenBlocks = 0;
					for (int i = 0; i < 64; i++)
						writtenBlocks += HddTester.A_4k_w[i];
					temp_timer.Stop();
					lbl4KThrTestWrite.Content = string.Format("{0:0.00} MB/s", ((double)writtenBlocks * 4096) / 1048576 / temp_timer.Duration);
					lbl4KThrTestWrite.FontWeight = counter % 2 == 0 ? FontWeights.SemiBold : FontWeights.Normal;
					tblcurrentTest.Text = "Runned 'Disk random 4kb blocks with 64-threads write' Test";
					break;
				case CurrentHddTest.TestAccTimeR:
					temp_timer.Stop();
					lblAccTestRead.Content = string.Format("{0:0.000} ms", (HddTester.R_a - readAccessMarker) / temp_timer.Duration);
					lblAccTestRead.FontWeight = counter % 2 == 0 ? FontWeights.SemiBold : FontWeights.Normal;
					readAccessMarker = HddTester.R_a;
					tblcurrentTest.Text = "Runned 'Disk Access read time' Test";
					break;
				case CurrentHddTest.TestAccTimeW:
					if (HddTester.W_a == -1)
					{
						tblcurrentTest.Text = "Create temp file for 'Disk Access write time' Test";
						lblAccTestWrite.Visibility = Visibility.Collapsed;
					}
					else
					{
						if (lblAccTestWrite.Visibility == Visibility.Collapsed)
							lblAccTestWrite.Visibility = Visibility.Visible;
						tblcurrentTest.Text = "Runned 'Disk Access write time' Test";
						temp_timer.Stop();
						lblAccTestWrite.Content = string.Format("{0:0.000} ms", ((HddTester.W_a - writeAccessMarker - 1) > 0 ? HddTester.W_a - writeAccessMarker - 1 : HddTester.W_a - writeAccessMarker) / temp_timer.Duration);
						lblAccTestWrite.FontWeight = counter % 2 == 0 ? FontWeights.SemiBold : FontWeights.Normal;
						writeAccessMarker = HddTester.W_a;
					}
					break;
				case CurrentHddTest.Cancelled:
					tblcurrentTest.Text = "Cancelling ...";
					break;
				default: break;
			}
			dtHddTime.Start();
		}

		/// <summary>
		/// Tags for the toggle switch and labels of one test group; the progress value carries the
		/// direction.
		/// </summary>
		private enum HDDGuiAction
		{
			DisabletgbSeq,
			Disabletgb4K,
			Disabletgb4KAs,
			DisabletgbAccT
		}

		/// <summary>
		/// Values below 10 switch a group's toggle on or off: even disables and odd enables, so 0
		/// and 1 bracket the sequential phase and 6 and 7 the access phase. Disabling resets the
		/// group's labels to zero. Value 100 carries a finished phase result.
		/// </summary>
		private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.ProgressPercentage < 10)
			{
				var state = (HDDGuiAction)e.UserState;
				var value = e.ProgressPercentage % 2 == 1;

				switch (state)
				{
					case HDDGuiAction.DisabletgbSeq:
						tglSwchSeq.IsEnabled = value;
						if (!value)
						{
							lblSegTestRead.Content = "0.00  MB/s";
							lblSegTestWrite.Content = "0.00  MB/s";
						}
						break;
					case HDDGuiAction.Disabletgb4K:
						tglSwch4K.IsEnabled = value;
						if (!value)
						{
							lbl4KTestRead.Content = "0.00  MB/s";
							lbl4KTestWrite.Content = "0.00  MB/s";
						}
						break;
					case HDDGuiAction.Disabletgb4KAs:
						tglSwch4KTr.IsEnabled = value;
						break;
					case HDDGuiAction.DisabletgbAccT:
						tglSwchAccT.IsEnabled = value;
						if (!value)
						{
							lblAccTestRead.Content = "0.000 ms";
							lblAccTestWrite.Content = "0.000 ms";
						}
						break;
					default:
						break;
				}
			}
			else if (e.ProgressPercentage == 100)
			{
				var test = e.UserState as HddTestResultData;
				if (test != null)
				{
					var result = string.Format("{0:0.00} MB/s", test.TestResult);
					switch (test.TestType)
					{
						case CurrentHddTest.TestSeqR:
							lblSegTestRead.Content = result;
							lblSegTestRead.FontWeight = FontWeights.Normal;
							break;
						case CurrentHddTest.TestSeqW:
							lblSegTestWrite.Content = result;
							lblSegTestWrite.FontWeight = FontWeights.Normal;
							break;
						case CurrentHddTest.Test4KR:
							lbl4KTestRead.Content = result;
							lbl4KTestRead.FontWeight = FontWeights.Normal;
							break;
						case CurrentHddTest.Test4KW:
							lbl4KTestWrite.Content = result;
							lbl4KTestWrite.FontWeight = FontWeights.Normal;
							break;
						case CurrentHddTest.Test4KThrR:
							lbl4KThrTestRead.Content = result;
							lbl4KThrTestRead.FontWeight = FontWeights.Normal;
							break;
						case CurrentHddTest.Test4KThrW:
							lbl4KThrTestWrite.Content = result;
							lbl4KThrTestWrite.FontWeight = FontWeights.Normal;
							break;
						case CurrentHddTest.TestAccTimeR:
							lblAccTestRead.Content = string.Format("{0:0.000} ms", test.TestResult);
							lblAccTestRead.FontWeight = FontWeights.Normal;
							break;
						case CurrentHddTest.TestAccTimeW:
							lblAccTestWrite.Content = string.Format("{0:0.000} ms", test.TestResult);
							lblAccTestWrite.FontWeight = FontWeights.Normal;
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Stops both timers. After a cancel or error the labels return to normal weight and the
		/// test file is deleted; disk monitoring is turned back on in every case.
		/// </summary>
		private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			dtHddTime.IsEnabled = false;
			dtHddTime.Stop();
			dtHddTotalTime.IsEnabled = false;
			dtHddTotalTime.Stop();
			if (e.Cancelled || e.Error != null)
			{
				tblcurrentTest.Text = e.Cancelled ? "Cancelled" : e.Error.Message;
				lblSegTestRead.FontWeight = FontWeights.Normal;
				lblSegTestWrite.FontWeight = FontWeights.Normal;
				lbl4KTestRead.FontWeight = FontWeights.Normal;
				lbl4KTestWrite.FontWeight = FontWeights.Normal;
				lbl4KThrTestRead.FontWeight = FontWeights.Normal;
				lbl4KThrTestWrite.FontWeight = FontWeights.Normal;
				lblAccTestRead.FontWeight = FontWeights.Normal;
				lblAccTestWrite.FontWeight = FontWeights.Normal;
				// After a cancel or a failure the test file may remain. It is deleted on a separate
				// thread so the UI thread does not wait on disk I/O.
				var th = new Thread(() =>
				{
					HddTester.DeleteSeqFile(path, true);
				});
				th.Start();
			}
			else
				tblcurrentTest.Text = "Completed";
			UpdateHDDTestValues();
			computer.HDDEnabled = true;
		}

		/// <summary>
		/// Restores the "Start!" caption, so the next click starts a run, and shows again any
		/// labels collapsed during write phases.
		/// </summary>
		private void UpdateHDDTestValues()
		{
			cmbDrives.IsEnabled = true;
			btnHddBeginStress.Visibility = Visibility.Visible;
			btnHddBeginStress.IsEnabled = true;
			btnHddBeginStress.Content = "Start!";
			currentTest = CurrentHddTest.None;
			if (!tglSwchSeq.IsEnabled)
				tglSwchSeq.IsEnabled = true;
			if (!tglSwch4K.IsEnabled)
				tglSwch4K.IsEnabled = true;
			if (!tglSwch4KTr.IsEnabled)
				tglSwch4KTr.IsEnabled = true;
			if (!tglSwchAccT.IsEnabled)
				tglSwchAccT.IsEnabled = true;
			if (lblSegTestRead.Visibility == Visibility.Collapsed)
				lblSegTestRead.Visibility = Visibility.Visible;
			if (lblSegTestWrite.Visibility == Visibility.Collapsed)
				lblSegTestWrite.Visibility = Visibility.Visible;
			if (lbl4KTestWrite.Visibility == Visibility.Collapsed)
				lbl4KTestWrite.Visibility = Visibility.Visible;
			if (lbl4KTestRead.Visibility == Visibility.Collapsed)
				lbl4KTestRead.Visibility = Visibility.Visible;
			if (lbl4KThrTestWrite.Visibility == Visibility.Collapsed)
				lbl4KThrTestWrite.Visibility = Visibility.Visible;
			if (lbl4KThrTestRead.Visibility == Visibility.Collapsed)
				lbl4KThrTestRead.Visibility = Visibility.Visible;
			if (lblAccTestRead.Visibility == Visibility.Collapsed)
				lblAccTestRead.Visibility = Visibility.Visible;
			if (lblAccTestWrite.Visibility == Visibility.Collapsed)
				lblAccTestWrite.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Phases run in a fixed order, sequential, 4K, threaded 4K and access, each writing and
		/// then reading the same file on the first logical disk of the selected drive. currentTest
		/// is set before each phase so the UI tick updates the right label, and cancellation is
		/// checked between phases.
		/// </summary>
		private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
		{
			var worker = sender as BackgroundWorker;
			if (worker != null)
			{
				var arg = e.Argument as HddTestSettings;
				if (arg != null)
				{

					var hddtester = new HddTester(8388608);

					hddtester.generate_random_array();

					HiPerfTimer timer = new HiPerfTimer();

					path = (arg.GetFirstLogicalDiskPath() + "PCSteward_TestFolderForDelete\\test.bin");

					if (tgbSeqSel)
					{
						currentTest = CurrentHddTest.TestSeqW;
						worker.ReportProgress(0, HDDGuiAction.DisabletgbSeq);
						timer.Start();
						temp_timer.Start();
						hddtester.write_file_seq(path, worker);
						timer.Stop();
						worker.ReportProgress(100, new HddTestResultData { TestResult = 512 / timer.Duration, TestType = CurrentHddTest.TestSeqW });
						if (worker.CancellationPending)
						{
							e.Cancel = true;
							return;
						}
						currentTest = CurrentHddTest.TestSeqR;
						temp_timer.Start();
						timer.Start();
						hddtester.read_file_seq(path, worker);
						timer.Stop();
						worker.ReportProgress(100, new HddTestResultData { TestResult = 512 / timer.Duration, TestType = CurrentHddTest.TestSeqR });
						if (worker.CancellationPending)
						{
							e.Cancel = true;
							return;
						}
						worker.ReportProgress(1, HDDGuiAction.DisabletgbSeq);
					}
					if (worker.CancellationPending)
					{
						e.Cancel = true;
						return;
					}
					if (tgb4KSel)
					{
						currentTest = CurrentHddTest.Test4KW;
						worker.ReportProgress(2, HDDGuiAction.Disabletgb4K);
						var temp_r4k = hddtester.write_file_4k(path, temp_timer, worker);
						currentTest = CurrentHddTest.Test4KR;
						worker.ReportProgress(100, new HddTestResultData { TestResult = temp_r4k, TestType = CurrentHddTest.Test4KW });
						if (worker.CancellationPending)
						{
							e.Cancel = true;
							return;
						}
						temp_r4k = hddtester.read_file_4k(path, worker);
						worker.ReportProgress(100, new HddTestResultData { TestResult = temp_r4k, TestType = CurrentHddTest.Test4KR });
						currentTest = CurrentHddTest.Test4KR;

						worker.ReportProgress(3, HDDGuiAction.Disabletgb4K);
					}
					if (worker.CancellationPending)
					{
						e.Cancel = true;
						return;
					}
					if (tgb4KThrSel)
					{
						currentTest = CurrentHddTest.Test4KThrW;
						worker.ReportProgress(4, HDDGuiAction.Disabletgb4KAs);
						temp_timer.Start();
						var temp_t4k = hddtester.Write_Async_4K(path, worker);
						currentTest = CurrentHddTest.Test4KThrR;
						worker.ReportProgress(100, new HddTestResultData { TestResult = temp_t4k, TestType = CurrentHddTest.Test4KThrW });
						if (worker.CancellationPending)
						{
							e.Cancel = true;
							return;
						}
						var temp_t4k1 = hddtester.Read_Async_4K(path, worker);
						currentTest = CurrentHddTest.None;
						worker.ReportProgress(100, new HddTestResultData { TestResult = temp_t4k1, TestType = CurrentHddTest.Test4KThrR });
						worker.ReportProgress(5, HDDGuiAction.Disabletgb4KAs);
					}
					if (worker.CancellationPending)
					{
						e.Cancel = true;
						return;
					}
					if (tgbAccTSel)
					{
						currentTest = CurrentHddTest.TestAccTimeR;
						worker.ReportProgress(6, HDDGuiAction.DisabletgbAccT);
						readAccessMarker = 0;
						temp_timer.Start();
						// The access results are multiplied by 1000 before display: a return of
						// 0.008 becomes 8 and is shown as 8.000 ms.
						var temp_ar = hddtester.read_access(path, arg.SelectedHdd, worker) * 1000;
						currentTest = CurrentHddTest.TestAccTimeW;
						worker.ReportProgress(100, new HddTestResultData { TestType = CurrentHddTest.TestAccTimeR, TestResult = temp_ar });
						if (worker.CancellationPending)
						{
							e.Cancel = true;
							return;
						}
						writeAccessMarker = 0;
						temp_timer.Start();
						var temp_aw = hddtester.write_access(path, worker) * 1000;
						worker.ReportProgress(100, new HddTestResultData { TestType = currentTest, TestResult = temp_aw });
						worker.ReportProgress(7, HDDGuiAction.DisabletgbAccT);
					}
					if (worker.CancellationPending)
					{
						e.Cancel = true;
					}
				}
			}
		}

		/// <summary>
		/// Switches are matched by name. The 4K and threaded 4K checks also compare lengths,
		/// because "tglSwch4K" occurs inside "tglSwch4KTr" and a containment test alone would match
		/// both.
		/// </summary>
		private void tglSwchChangeChecked(object sender, RoutedEventArgs e)
		{
			var tgb = sender as HorizontalToggleSwitch;
			if (tgb != null)
			{
				if (tgb.Name.IndexOf(tglSwchSeq.Name) >= 0) tgbSeqSel = tgb.IsChecked;
				else if (tgb.Name.IndexOf(tglSwch4K.Name) >= 0 && tgb.Name.Length == tglSwch4K.Name.Length) tgb4KSel = tgb.IsChecked;
				else if (tgb.Name.IndexOf(tglSwch4KTr.Name) >= 0 && tgb.Name.Length == tglSwch4KTr.Name.Length) tgb4KThrSel = tgb.IsChecked;
				else if (tgb.Name.IndexOf(tglSwchAccT.Name) >= 0) tgbAccTSel = tgb.IsChecked;
			}
		}

		#endregion

		#region AboutSection

		/// <summary>
		/// Closing the flyout also hides the help text and image.
		/// </summary>
		private void BtnAboutClick(object sender, RoutedEventArgs e)
		{
			flAbout.IsOpen = !flAbout.IsOpen;
			if (flAbout.IsOpen)
				grdAbout.Visibility = Visibility.Visible;
			else
			{
				grdAbout.Visibility = Visibility.Hidden;
				cmdHideTextImage(null, null);
			}
		}

		/// <summary>
		/// The flyout is closed before the product home page opens in the default browser.
		/// </summary>
		private void cmdVisiHomePageSelected(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			cmdHideTextImage(sender, e);
			RunDefaultBrowser("http://www.vendor.example/pc_steward.php");
		}

		/// <summary>
		/// Process.Start with an address hands it to the shell, which opens the default browser.
		/// </summary>
		private void RunDefaultBrowser(string navigateUrl)
		{
			System.Diagnostics.Process.Start(navigateUrl);
		}

		private void cmdMoreProductsSelected(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			cmdHideTextImage(sender, e);
			RunDefaultBrowser("http://www.vendor.example/");
		}

		private void cmdHelpSelected(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (imageAbout != null)
				imageAbout.Visibility = Visibility.Visible;
			if (tbAbout != null)
				tbAbout.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Closes the About flyout if open and hides the help image and text when they exist.
		/// </summary>
		private void cmdHideTextImage(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (flAbout.IsOpen)
				flAbout.IsOpen = false;
			if (imageAbout != null)
				imageAbout.Visibility = Visibility.Hidden;
			if (tbAbout != null)
				tbAbout.Visibility = Visibility.Hidden;

		}
		#endregion

	}
}
