using System;
using System.Linq;
using Microsoft.Win32;
using PowerLineStatus = System.Windows.Forms.PowerLineStatus;
using SystemInformation = System.Windows.Forms.SystemInformation;

namespace PCSteward.BatteryExtender
{
    /// <summary>
    /// Keeps the power scheme that the settings name for the current power state, and switches
    /// desktop composition off on battery when the settings say so.
    /// </summary>
    public class AutoUpdatePowerSchemeEngine
    {
        public AutoUpdatePowerSchemeEngine()
        {
            SystemEvents.PowerModeChanged += (sender, e) =>
            {
                if (e.Mode == PowerModes.StatusChange)
                    Update();
            };
            // A new choice on the Power tab applies at once.
            var choices = new[] { "OnAcScheme", "OnFullBatteryScheme", "OnLowBatteryScheme", "LowBatteryLevel", "DisableAeroOnBattery" };
            Properties.Settings.Default.PropertyChanged += (sender, e) =>
            {
                if (choices.Contains(e.PropertyName))
                    Update();
            };
        }

        /// <summary>
        /// OnAcScheme on mains, OnLowBatteryScheme on battery at or below LowBatteryLevel percent,
        /// otherwise OnFullBatteryScheme. An unset scheme (Guid.Empty) leaves the active one.
        /// </summary>
        public void Update()
        {
            var settings = Properties.Settings.Default;
            var ps = SystemInformation.PowerStatus;
            bool onBattery = ps.PowerLineStatus == PowerLineStatus.Offline;
            Guid scheme = !onBattery ? settings.OnAcScheme
                : ps.BatteryLifePercent * 100 <= settings.LowBatteryLevel ? settings.OnLowBatteryScheme
                : settings.OnFullBatteryScheme;
            if (scheme != Guid.Empty)
                PowerSchemeHelper.SetPowerScheme(scheme);
            if (PowerMngr.IsAeroSupport)
                PowerMngr.EnableComposition(!(onBattery && settings.DisableAeroOnBattery));
        }
    }
}
