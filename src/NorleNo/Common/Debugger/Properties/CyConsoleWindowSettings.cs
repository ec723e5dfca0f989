/*
 * User-scoped font and color settings for console input and output, stored through the local-file
 * settings provider. The ICyFontColorSettings members let a preferences page list the keys, show
 * their display names and enablement, and restore defaults.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.Debugger.Preferences;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Debugger.Properties
{
    [global::System.Configuration.SettingsProviderAttribute(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyConsoleWindowSettings : CyApplicationSettingsBase, ICyFontColorSettings
    {
        /// <summary>
        /// The key string must equal the property name, because the settings base looks values up
        /// by this name.
        /// </summary>
        private const string INPUT_STYLE = "InputStyle";
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Microsoft Sans Serif\n8.25\nfalse\nWindowText\nWindow")]
        public CyFontColor InputStyle
        {
            get
            {
                return ((CyFontColor)(this[INPUT_STYLE]));
            }
            set
            {
                this[INPUT_STYLE] = value;
            }
        }

        /// <summary>
        /// Must stay identical to the DefaultSettingValue attribute above, or a reset and
        /// GetDefault will disagree.
        /// </summary>
        private const string INPUT_STYLE_DEFAULT = "Microsoft Sans Serif\n8.25\nfalse\nWindowText\nWindow";

        private const string OUTPUT_STYLE = "OutputStyle";
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Microsoft Sans Serif\n8.25\nfalse\nControlText\nControl")]
        public CyFontColor OutputStyle
        {
            get
            {
                return ((CyFontColor)(this[OUTPUT_STYLE]));
            }
            set
            {
                this[OUTPUT_STYLE] = value;
            }
        }

        private const string OUTPUT_STYLE_DEFAULT = "Microsoft Sans Serif\n8.25\nfalse\nControlText\nControl";

        /// <summary>
        /// Maps each setting key to its display name and enablement options. Its keys are what
        /// SettingKeys enumerates.
        /// </summary>
        CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>> m_settings;

        public CyConsoleWindowSettings()
        {
            m_settings = new CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>>();
            m_settings.Add(INPUT_STYLE, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.preference_text_input, CyFontColorGroup.EnablementOpts.ALL));
            m_settings.Add(OUTPUT_STYLE, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.preference_text_output, CyFontColorGroup.EnablementOpts.ALL));

            // UpgradeRequired defaults to true, so settings with no stored value call Upgrade and
            // then set the flag to false.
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

        public override string ToString()
        {
            return cypreferencemsg.preference_group_console;
        }

        /// <summary>
        /// The key is the localized console group name.
        /// </summary>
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
            // The cast yields null, not an exception, when the stored value is not a CyFontColor.
            get { return this[key] as CyFontColor; }
            set { this[key] = value; }
        }

        /// <summary>
        /// Only keys added to m_settings in the constructor are valid here.
        /// </summary>
        public string DisplayName(string key)
        {
            return m_settings[key].First;
        }

        public CyFontColorGroup.EnablementOpts Enablement(string key)
        {
            return m_settings[key].Second;
        }

        /// <summary>
        /// Rebuilds the default by parsing the newline-separated font and color text with the
        /// CyFontColor type converter. Keys other than the two styles return null.
        /// </summary>
        public CyFontColor GetDefault(string key)
        {
            TypeConverter cvt = TypeDescriptor.GetConverter(typeof(CyFontColor));
            switch (key)
            {
                case INPUT_STYLE:
                    return cvt.ConvertFromString(INPUT_STYLE_DEFAULT) as CyFontColor;
                case OUTPUT_STYLE:
                    return cvt.ConvertFromString(OUTPUT_STYLE_DEFAULT) as CyFontColor;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The explicit interface member forwards to the settings base Reset.
        /// </summary>
        void ICyFontColorSettings.Reset()
        {
            this.Reset();
        }

        #endregion
    }
}
