/*
 * User-scoped settings of the new-project dialog, kept through CyLocalFileSettingsProvider. They
 * hold an upgrade flag that brings earlier settings forward once, and the default location, which
 * is stored as empty while it equals the application's default user data path.
 */
using System.Configuration;
using NorleNo.Common.Base;


namespace NorleNo.Common.ProjMgmt.GUI.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyNewProjectDialogSettings : CyApplicationSettingsBase
    {
        public const string DefaultLocationName = "DefaultLocation";

        public CyNewProjectDialogSettings() {

            // UpgradeRequired defaults to true, so a fresh settings store runs Upgrade once and
            // then clears the flag.
            if (this.UpgradeRequired) {
                this.Upgrade();
                this.UpgradeRequired = false;
            }
        }

        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("true")]
        public bool UpgradeRequired
        {
            get
            {
                return ((bool)(this["UpgradeRequired"]));
            }
            set
            {
                this["UpgradeRequired"] = value;
            }
        }

        [UserScopedSettingAttribute()]
        [DefaultSettingValueAttribute("")]
        public string DefaultLocation
        {
            get
            {
                string location = ((string)(this[DefaultLocationName])).Trim();
                if (string.IsNullOrEmpty(location))
                {
                    // This assignment goes through the setter, which stores an empty string again
                    // because the value equals the default path, so the location keeps following
                    // CyApp.DefaultUserDataPath.
                    location = DefaultLocation = CyApp.DefaultUserDataPath;
                }
                return location;
            }
            set
            {
                this[DefaultLocationName] = CyBasic.StringEqual(value, CyApp.DefaultUserDataPath) ? string.Empty : value;
            }
        }
    }
}
