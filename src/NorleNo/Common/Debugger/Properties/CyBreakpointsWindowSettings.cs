/*
 * Stores the Breakpoints window's user-scoped font and color settings, and exposes them to
 * font/color preference code through ICyFontColorSettings. The constructor fills m_settings with
 * the one customizable entry, then runs a one-time upgrade of stored values. Callers list entries
 * through SettingKeys, use each key to get a display name, enablement options and default, and
 * read or write the value itself through the interface indexer. That indexer and the PlainText
 * property reach the same stored value.
 */
using System.Collections.Generic;
using System.Configuration;
using NorleNo.Common.Base;
using NorleNo.Framework.FontColor;
using System.Windows.Forms;
using System.ComponentModel;
using NorleNo.Common.Debugger.Preferences;

namespace NorleNo.Common.Debugger.Properties
{
     [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyBreakpointsWindowSettings : CyApplicationSettingsBase, ICyFontColorSettings
    {
        private const string PLAIN_TEXT = "PlainText";
        /// <summary>
        /// The same string serves as the declared default of PlainText and as the input GetDefault
        /// converts, so both defaults come from one source.
        /// </summary>
        private const string PLAIN_TEXT_DEFAULT = "Microsoft Sans Serif\n8.25\nfalse\nWindowText\nWindow";

        /// <summary>
        /// Maps each customizable setting name to its display label (First) and to which of font,
        /// foreground and background the user may change (Second).
        /// </summary>
        public CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>> m_settings = null;

        public CyBreakpointsWindowSettings()
        {
            m_settings = new CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>>();
            // The key must equal the PlainText property's name, because the interface indexer
            // passes the key straight to the base indexer to find the stored setting.
            m_settings.Add(PLAIN_TEXT, 
                new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.preference_text_plain, CyFontColorGroup.EnablementOpts.FONT | CyFontColorGroup.EnablementOpts.FORE | CyFontColorGroup.EnablementOpts.BACK));
            
            // The flag's default is true, so a store with no saved flag takes this path and pulls
            // values forward through the inherited Upgrade.
            if (UpgradeRequired)
            {
                Upgrade();
                // Cleared after Upgrade so that any flag value Upgrade brings in cannot replace
                // it.
                UpgradeRequired = false;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            get { return (bool)(this["UpgradeRequired"]); }
            set { this["UpgradeRequired"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(PLAIN_TEXT_DEFAULT)]
        public CyFontColor PlainText
        {
            get { return (CyFontColor)(this[PLAIN_TEXT]); }
            set { this[PLAIN_TEXT] = value; }
        }

        public override string ToString()
        {
            return cypreferencemsg.preference_group_breakpoints;
        }

        #region ICyFontColorSettings Members

        public string Key
        {
            get { return this.ToString(); }
        }

        public IEnumerable<string> SettingKeys
        {
            get { return m_settings.Keys; }
        }

        /// <summary>
        /// The as cast yields null rather than throwing when the stored value is not a CyFontColor.
        /// </summary>
        CyFontColor ICyFontColorSettings.this[string key]
        {
            get
            {
                return this[key] as CyFontColor;
            }
            set
            {
                this[key] = value;
            }
        }
        #endregion

        #region ICyFontColorGroup members

        /// <summary>
        /// Returns the display name for a given setting
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string DisplayName(string key)
        {
            return m_settings[key].First;
        }

        /// <summary>
        /// Returns the customization options for a given setting
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public CyFontColorGroup.EnablementOpts Enablement(string key)
        {
            return m_settings[key].Second;
        }

        /// <summary>
        /// Gets the default value for a setting
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public CyFontColor GetDefault(string key)
        {
            TypeConverter sc = TypeDescriptor.GetConverter(typeof(CyFontColor));

            // Only PlainText has a default here; any other key returns null.
            if (key == PLAIN_TEXT)
                return (CyFontColor)sc.ConvertFromString(PLAIN_TEXT_DEFAULT);
            return null;
        }

        void ICyFontColorSettings.Reset()
        {
            this.Reset();
        }

        #endregion
    }
}
