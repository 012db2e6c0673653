/*
 * Battery states; BatteryControl shows any but Unknown beside the percent.
 */
namespace PCSteward.BatteryExtender
{
    public enum BatteryState
    {
        Charging,
        PluggedIn,
        Unknown
    }
}
