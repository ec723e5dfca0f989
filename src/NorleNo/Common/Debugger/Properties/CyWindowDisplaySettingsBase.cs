/*
 * Shared ICyFontColorSettings plumbing for debugger window settings. It fixes the three text-style
 * key names and their display names and enablement, runs the one-time upgrade, and leaves defaults
 * and the typed properties to subclasses.
 */
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.Debugger.Preferences;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Debugger.Properties
{
    public abstract class CyWindowDisplaySettingsBase : CyApplicationSettingsBase, ICyFontColorSettings
    {
        /// <summary>
        /// Public so subclasses can use the names as case labels and indexer keys. Each must equal
        /// the name of the matching subclass property.
        /// </summary>
        public const string PLAIN_TEXT = "PlainText";
        public const string CHANGED_TEXT = "ChangedText";
        public const string CHANGING_TEXT = "ChangingText";
        /// <summary>
        /// Protected so subclasses can add their own keys to what SettingKeys and DisplayName
        /// expose.
        /// </summary>
        protected CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>> m_settings;
        private string m_fcPreferenceName;
        public abstract CyFontColor GetDefault(string key);

        protected CyWindowDisplaySettingsBase(string fcPreferenceName)
        {
            m_fcPreferenceName = fcPreferenceName;
            m_settings = new CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>>();
            m_settings.Add(PLAIN_TEXT, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.preference_text_plain, CyFontColorGroup.EnablementOpts.ALL));
            m_settings.Add(CHANGED_TEXT, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.preference_text_changed, CyFontColorGroup.EnablementOpts.ALL));
            m_settings.Add(CHANGING_TEXT, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.preference_text_changing, CyFontColorGroup.EnablementOpts.ALL));

            // Runs in the base constructor, so the upgrade happens before any subclass constructor
            // body executes.
            if (UpgradeRequired)
            {
                this.Upgrade();
                UpgradeRequired = false;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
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
        #region ICyFontColorSettings Members

        /// <summary>
        /// Returns the name given at construction, which also serves as Key.
        /// </summary>
        public override string ToString()
        {
            return m_fcPreferenceName;
        }

        public string Key
        {
            get { return ToString(); }
        }

        public IEnumerable<string> SettingKeys
        {
            get { return m_settings.Keys; }
        }

        CyFontColor ICyFontColorSettings.this[string key]
        {
            // The cast yields null when the stored value is not a CyFontColor.
            get { return this[key] as CyFontColor; }
            set { this[key] = value; }
        }

        public string DisplayName(string key)
        {
            return m_settings[key].First;
        }

        public CyFontColorGroup.EnablementOpts Enablement(string key)
        {
            return m_settings[key].Second;
        }

        void ICyFontColorSettings.Reset()
        {
            this.Reset();
        }

        #endregion
    }
}
