/*
 * Draws the battery level as a bar with a percent line beneath it. The constructor and both
 * setters call Show, which copies the two fields into the bar and the text, so each change redraws
 * at once.
 */
using System.Windows.Controls;
using PCSteward.BatteryExtender;

namespace PCSteward.Resources.Controls
{
    /// <summary>
    /// The battery's level as a bar, with the percent below it and the state when it is known.
    /// </summary>
    public class BatteryControl : UserControl
    {
        /// <summary>
        /// Maximum 100 makes BatteryValue a percent; the bar coerces values outside 0 to 100, while
        /// the text prints them as set.
        /// </summary>
        private readonly ProgressBar bar = new ProgressBar { Height = 24, Maximum = 100 };
        private readonly TextBlock text = new TextBlock();
        private double batteryValue;
        private BatteryState state = BatteryState.Unknown;

        public BatteryControl()
        {
            Content = new StackPanel { Children = { bar, text } };
            Show();
        }

        public bool IsCharging { get; set; }

        public double BatteryValue
        {
            get { return batteryValue; }
            set
            {
                batteryValue = value;
                Show();
            }
        }

        public BatteryState State
        {
            get { return state; }
            set
            {
                state = value;
                Show();
            }
        }

        private void Show()
        {
            bar.Value = batteryValue;
            // {0:0} rounds to a whole number: 57.6 with Charging gives "58 % (Charging)", and with
            // Unknown just "58 %".
            text.Text = state == BatteryState.Unknown
                ? string.Format("{0:0} %", batteryValue)
                : string.Format("{0:0} % ({1})", batteryValue, state);
        }
    }
}
