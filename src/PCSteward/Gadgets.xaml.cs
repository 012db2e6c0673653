/*
 * Shows sensor readings as tiles in a small borderless window that the user drags with the left
 * mouse button. One constructor walks a TreeModel, picks a tile style for each piece of hardware
 * from its icon name, and makes a tile for each sensor with a tooltip and its current value. The
 * other constructor makes one tile for each SensorNode in a list. Both chain to the parameterless
 * constructor, which loads the XAML and creates the timer before any tile is added. While the
 * window is visible, the timer reads the tree every 1500 ms and writes each sensor's value into
 * its tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using OpenHardwareMonitor.GUI;
using MahApps.Metro.Controls;

using System.Windows.Threading;


namespace PCSteward
{
    /// <summary>
    /// Interaction logic for Gadgets.xaml
    /// </summary>
    public partial class Gadgets : Window
    {
        /// <summary>
        /// Set only by the TreeModel constructor. It stays null for a window built from a list, so
        /// the timer then changes nothing.
        /// </summary>
        private TreeModel treeModel;
        /// <summary>
        /// Created once in the parameterless constructor; Start and Stop attach and detach its Tick
        /// handler.
        /// </summary>
        private readonly DispatcherTimer autoApdater;

        public Gadgets(TreeModel treeModel)
            :this()
        {
            this.treeModel = treeModel;
                
            Tile tile=null;
            Style style=null;
            // Holds the tooltip; AutoUpdateTemparatureData finds each tile again by its sensor,
            // kept in the tile's Tag, as several sensors may share one tooltip.
            string toolTip = "";
            // Only the root's direct children are read, one per piece of hardware, and the style
            // picked below applies to all of that hardware's tiles.
            foreach (Node tm in treeModel.Nodes[0].Nodes)
            {
                toolTip = "";
                // The icon file name decides the style. Hardware matching none of the three names
                // gets the other style and a tooltip that starts with its own text.
                if (tm.Image.IndexOf("chipset.png", StringComparison.OrdinalIgnoreCase) >= 0)//motherboard
                {
                    toolTip = "Motherboard ";
                    style = (Style)this.FindResource("tileMainBoardStyle");
                }
                else if (tm.Image.IndexOf("processor.png", StringComparison.OrdinalIgnoreCase) >= 0) //CPU
                {
                    toolTip = "";
                    style = (Style)this.FindResource("tileCPUStyle");
                }
                else if (tm.Image.IndexOf("harddrive.png", StringComparison.OrdinalIgnoreCase) >= 0) //Hard Disk 
                {
                    toolTip = "HDD "+tm.Text;
                    style = (Style)this.FindResource("tileHddStyle");
                }
                else
                {
                    toolTip = tm.Text+" ";
                    style = (Style)this.FindResource("tileOtherStyle");
                }
                // Hardware with anything but exactly one child node gets no tiles, and the timer
                // skips it by the same test.
                if (tm.Nodes.Count == 1)
                {
                    foreach (Node node in tm.Nodes[0].Nodes)
                    {
                        // A type node with a single child adds its sensor under the combined
                        // name.
                        if (node is TypeNode && node.Nodes.Count == 1)
                        {
                            toolTip = toolTip + node.Text;

                            foreach (Node n in node.Nodes)
                            {
                                if (n is SensorNode)
                                {
                                    tile = new Tile();
                                    tile.Style = style;
                                    // A sensor whose name contains "temperature" keeps the text
                                    // gathered so far. Any other sensor replaces it with its own
                                    // name, placed after "Motherboard " on a motherboard. toolTip
                                    // is reset only per piece of hardware, so a later temperature
                                    // sensor inherits whatever text the previous sensor left.
                                    if (n.Text.IndexOf("temperature", StringComparison.OrdinalIgnoreCase) < 0)
                                    {
                                        if (toolTip.IndexOf("Motherboard ", StringComparison.OrdinalIgnoreCase) >= 0)
                                            if (toolTip.Length== "Motherboard ".Length)
                                                toolTip += n.Text;
                                            else 
                                                toolTip="Motherboard "+n.Text;
                                        else toolTip = n.Text;
                                    }
                                    tile.ToolTip = toolTip;
                                    tile.Tag = n;
                                    // The tile starts with the reading taken now, so it shows a
                                    // value before the first timer tick.
                                    tile.Count = ((SensorNode)n).Value;
                                    wrapPanSensors.Children.Add(tile);
                                }
                            }
                        }
                        else
                        {
                            // A sensor sitting directly under the hardware's child gets a tile the
                            // same way, under the same tooltip rule.
                            if (node is SensorNode)
                            {
                                tile = new Tile();
                                tile.Style = style;
                                if (node.Text.IndexOf("temperature", StringComparison.OrdinalIgnoreCase) < 0)
                                {
                                    if (toolTip.IndexOf("Motherboard ", StringComparison.OrdinalIgnoreCase) >= 0)
                                        if (toolTip.Length== "Motherboard ".Length)
                                            toolTip +=node.Text;
                                        else 
                                            toolTip="Motherboard "+node.Text;
                                    else toolTip = node.Text;
                                }
                                tile.ToolTip = toolTip;
                                tile.Tag = node;
                                tile.Count = ((SensorNode)node).Value;
                                wrapPanSensors.Children.Add(tile);
                            }
                        }
                    }
                }
            }
            // Each row of two tiles takes 56 units plus 20 overall, with an odd count rounded up:
            // 5 tiles give 3 rows, so 3 * 56 + 20 = 188. With no tiles the window is 80 high and
            // shows a "No Data" label, which makes the first tick stop the timer.
            if (wrapPanSensors.Children.Count > 0) this.Height = wrapPanSensors.Children.Count % 2 == 0 ? wrapPanSensors.Children.Count / 2 * 56 + 20 : (wrapPanSensors.Children.Count + 1) / 2 * 56 + 20;
            else { this.Height = 80; Label l = new Label(); l.Content = "No Data"; l.Style = (Style)this.FindResource("whiteLabelStyle"); wrapPanSensors.Children.Add(l); Stop(); }
        }

        public  List<SensorNode> Sensors = null;

        
        /// <summary>
        /// Every tile uses the hard drive style and the sensor's text as its tooltip. The tiles get
        /// no Tag and treeModel stays null, so their values are never refreshed.
        /// </summary>
        public Gadgets(List<SensorNode> sensors)
            :this()
        {
            Tile tile = null;
            foreach (SensorNode n in sensors)
            {
                tile = new Tile();
                tile.Style = (Style)this.FindResource("tileHddStyle");
                tile.ToolTip = n.Text;
                tile.Count = n.Value;
                wrapPanSensors.Children.Add(tile);
            }
            // Uses the same row formula with no empty case: an empty list gives 0 / 2 * 56 + 20 =
            // 20.
            this.Height = sensors.Count % 2 == 0 ? sensors.Count / 2 * 56 + 20 : (sensors.Count + 1) / 2 * 56 + 20;
        }
            
        public Gadgets()
        {
            InitializeComponent();
            // The timer is created on this window's Dispatcher, so ticks run on the UI thread and
            // may touch the tiles. ContextIdle makes them wait behind input, rendering and
            // background work.
            autoApdater = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher);
            autoApdater.Interval = TimeSpan.FromMilliseconds(1500);
        }

   
   
        private void Window_Button_Down(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
   
        private void CloseGadgetsWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


      




        private void Start()
        {
            // Stop removes the handler that Start adds, and the show, hide and unload events call
            // them in turn.
            autoApdater.Tick += AutoUpdateTemparatureData;
            autoApdater.Start();
        }

        private void Stop()
        {
            autoApdater.Stop();
            autoApdater.Tick -= AutoUpdateTemparatureData;
        }

        /// <summary>
        /// Mirrors the constructor's walk of the tree and gives each sensor's value to the tile
        /// whose Tag holds that sensor.
        /// </summary>
        private void AutoUpdateTemparatureData(object sender, EventArgs e)
        {
            if (treeModel != null)
            {
                // A lone child may be the "No Data" label added by the TreeModel constructor.
                // Finding it stops the timer, since there is no tile to update.
                if (wrapPanSensors.Children.Count == 1)
                {
                    DependencyObject noDataLabel = TreeHelper.GetChildObjects(wrapPanSensors).FirstOrDefault( x => x is Label && ((Label)x).Content.ToString().IndexOf("no data",StringComparison.OrdinalIgnoreCase)>=0);
                    if (noDataLabel != null) { Stop();  return; }
                }
                    // Follows the same path and the same child-count tests as the constructor, so
                    // the tiles it made can be found again.
                    foreach (Node tm in treeModel.Nodes[0].Nodes)
                    {
                        if (tm.Nodes.Count == 1)
                        {
                            foreach (Node node in tm.Nodes[0].Nodes)
                            {
                                if (node is TypeNode && node.Nodes.Count == 1)
                                {
                                    foreach (Node n in node.Nodes)
                                    {
                                        if (n is SensorNode)
                                        {
                                            if (wrapPanSensors.Children.Count > 0)
                                            {
                                                // The tile made for this very sensor gets the value.
                                                DependencyObject tile = TreeHelper.GetChildObjects(wrapPanSensors).FirstOrDefault(x => x is Tile && ((Tile)x).Tag == n);
                                                if (tile != null && tile is Tile) ((Tile)tile).Count = ((SensorNode)n).Value;
                                            }
                                        }
                                    }
                                }
                                else if (node is SensorNode)
                                {
                                    // Tag is compared by reference, so only the tile made for this
                                    // SensorNode matches. A sensor with no tile yields null and is
                                    // skipped.
                                    DependencyObject tile = TreeHelper.GetChildObjects(wrapPanSensors).FirstOrDefault(x => x is Tile && ((Tile)x).Tag == node);
                                    if (tile != null && tile is Tile) ((Tile)tile).Count = ((SensorNode)node).Value;
                                }


                            }
                        }
                    }
                }
            }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue carries the new IsVisible, so showing the window starts the timer and
            // hiding it stops it.
            bool state = ((bool)e.NewValue);
            if (state) Start();
            else Stop();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the timer once the window is unloaded, so ticks do not keep reading the model.
            Stop();
        }

       
       

     

       
    }
}
