using System.Configuration;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Library.Properties
{
    /// <summary>
    /// Persistent user settings for localization.
    /// </summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyLanguageSettings : CyApplicationSettingsBase
    {
        /// <summary>
        /// Name of the datasheet language setting.
        /// </summary>
        public const string DatasheetLanguageName = "DatasheetLanguage";

        /// <summary>
        /// Constructor. Upgrades settings from a previous version when required.
        /// </summary>
        public CyLanguageSettings()
        {
            // UpgradeRequired defaults to true, so a fresh settings file, or one from an earlier
            // version, triggers Upgrade once to copy older values across; clearing the flag stops
            // it running on later starts.
            if (UpgradeRequired)
            {
                this.Upgrade();
                UpgradeRequired = false;
            }
        }

        /// <summary>
        /// True if the settings have to be upgraded from a previous version.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            // Read through the indexer under this literal name, which must match the property name
            // for the settings system to find it.
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }

        /// <summary>
        /// ISO 639-1 code of the preferred datasheet language, or "default" to use the locale.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("default")]
        public string DatasheetLanguage
        {
            // Stores either an ISO 639-1 code such as "fr" or the literal "default"; readers must
            // check for "default" before treating the value as a code.
            get { return (string)this[DatasheetLanguageName]; }
            set { this[DatasheetLanguageName] = value; }
        }
    }
}
