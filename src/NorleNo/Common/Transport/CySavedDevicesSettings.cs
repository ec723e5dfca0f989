using System.Configuration;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Settings which store the devices that the user wants to see in the list of devices
    /// </summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CySavedDevicesSettings : CyApplicationSettingsBase
    {
        /// <summary>Name for SavedDevices setting.</summary>
        public const string SAVED_DEVICES_NAME = "SavedDevices";

        /// <summary>Setup constructor for upgrade if necessary.</summary>
        public CySavedDevicesSettings()
        {
            // UpgradeRequired defaults to true, so the first construction with a fresh user store
            // pulls values from the previous version's store. Clearing the flag makes later
            // constructions skip this step.
            if (UpgradeRequired)
            {
                this.Upgrade();
                UpgradeRequired = false;
            }
        }

        /// <summary>Flag that shows whether user's settings need to be upgraded</summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }

        /// <summary>List of saved devices to set up if reset is invoked</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("<ArrayOfCySavedDevice />")]
        public List<CySavedDevice> SavedDevices
        {
            get
            {
                // When nothing is stored, the default "<ArrayOfCySavedDevice />" deserializes to
                // an empty list rather than null.
                return (List<CySavedDevice>)this[SAVED_DEVICES_NAME];
            }
            set
            {
                this[SAVED_DEVICES_NAME] = value;
            }
        }
    }
}
