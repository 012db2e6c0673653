/*
 * Holds one power scheme's display name, GUID, a free-form tag and an active flag, and can make
 * that scheme current through PowerSchemeHelper.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;

namespace PCSteward.BatteryExtender
{
    public class PowerPlanInfo
    {
        bool _isActive;
        public string FriendlyName;
        public Guid SchemeGuid;
        public object Tag;

        public bool Set()
        {
            return PowerSchemeHelper.SetPowerScheme(SchemeGuid);
        }

        /// <summary>
        /// Only a stored flag: setting it does not switch plans, and Set does not update it.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }

            set
            {
                _isActive = value;

            }
        }

        public override string ToString()
        {
            return FriendlyName;
        }
    }
}
