using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PCSteward.BatteryExtender
{
    /// <summary>
    /// The Windows power API (powrprof.dll): the machine's power schemes and the active one.
    /// </summary>
    public static class PowerSchemeHelper
    {
        private const uint ACCESS_SCHEME = 16;

        [DllImport("powrprof.dll")]
        private static extern uint PowerEnumerate(IntPtr rootPowerKey, IntPtr schemeGuid, IntPtr subGroupOfPowerSettingsGuid, uint accessFlags, uint index, ref Guid buffer, ref uint bufferSize);

        [DllImport("powrprof.dll")]
        private static extern uint PowerReadFriendlyName(IntPtr rootPowerKey, ref Guid schemeGuid, IntPtr subGroupOfPowerSettingsGuid, IntPtr powerSettingGuid, IntPtr buffer, ref uint bufferSize);

        [DllImport("powrprof.dll")]
        private static extern uint PowerGetActiveScheme(IntPtr userRootPowerKey, out IntPtr activePolicyGuid);

        [DllImport("powrprof.dll")]
        private static extern uint PowerSetActiveScheme(IntPtr userRootPowerKey, ref Guid schemeGuid);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr mem);

        /// <summary>
        /// Makes the scheme the active one; true when Windows accepts it.
        /// </summary>
        public static bool SetPowerScheme(Guid schemeGuid)
        {
            return PowerSetActiveScheme(IntPtr.Zero, ref schemeGuid) == 0;
        }

        /// <summary>
        /// Every power scheme of the machine with its name, the active one marked.
        /// </summary>
        public static Dictionary<Guid, PowerPlanInfo> GetPowerPlans()
        {
            var plans = new Dictionary<Guid, PowerPlanInfo>();
            IntPtr activePtr;
            Guid active = Guid.Empty;
            if (PowerGetActiveScheme(IntPtr.Zero, out activePtr) == 0)
            {
                active = (Guid)Marshal.PtrToStructure(activePtr, typeof(Guid));
                LocalFree(activePtr);
            }
            var scheme = Guid.Empty;
            uint size = (uint)Marshal.SizeOf(typeof(Guid));
            for (uint i = 0; PowerEnumerate(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ACCESS_SCHEME, i, ref scheme, ref size) == 0; i++)
            {
                plans[scheme] = new PowerPlanInfo { SchemeGuid = scheme, FriendlyName = ReadFriendlyName(scheme), IsActive = scheme == active };
            }
            return plans;
        }

        private static string ReadFriendlyName(Guid scheme)
        {
            uint size = 0;
            PowerReadFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref size);
            IntPtr buffer = Marshal.AllocHGlobal((int)size);
            try
            {
                PowerReadFriendlyName(IntPtr.Zero, ref scheme, IntPtr.Zero, IntPtr.Zero, buffer, ref size);
                return Marshal.PtrToStringUni(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }

    public static class Battery
    {
        private static Dictionary<Guid, PowerPlanInfo> powerPlans;

        /// <summary>
        /// Read once, so that the combo boxes and the active plan share the same PowerPlanInfo
        /// objects.
        /// </summary>
        public static Dictionary<Guid, PowerPlanInfo> PowerPlans
        {
            get
            {
                if (powerPlans == null)
                    powerPlans = PowerSchemeHelper.GetPowerPlans();
                return powerPlans;
            }
        }
    }

    public static class PowerMngr
    {
        [DllImport("dwmapi.dll")]
        private static extern int DwmEnableComposition(uint compositionAction);

        /// <summary>
        /// Desktop composition can be switched off only on Windows Vista and 7 (version 6.0 and
        /// 6.1); later versions keep it on.
        /// </summary>
        public static bool IsAeroSupport
        {
            get
            {
                var version = Environment.OSVersion.Version;
                return Environment.OSVersion.Platform == PlatformID.Win32NT && version.Major == 6 && version.Minor < 2;
            }
        }

        public static void EnableComposition(bool enable)
        {
            DwmEnableComposition(enable ? 1u : 0u);
        }
    }
}
