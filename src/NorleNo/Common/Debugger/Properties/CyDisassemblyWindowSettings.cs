/*
 * Keeps the Disassembly window's user-scoped settings: four display toggles and two font/color
 * entries, one for source lines and one for instructions. Only the two font/color entries are
 * registered in m_settings, so only those reach preference code through SettingKeys, DisplayName,
 * Enablement, GetDefault and the interface indexer. The toggles are read and written only through
 * their own properties. The constructor registers the entries, then upgrades stored values once
 * when the flag asks for it.
 */
using System.Collections.Generic;
using System.Configuration;
using NorleNo.Common.Base;
using NorleNo.Framework.FontColor;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using NorleNo.Common.Debugger.Preferences;

namespace NorleNo.Common.Debugger.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyDisassemblyWindowSettings : CyApplicationSettingsBase, ICyFontColorSettings
    {
        private const string SOURCE_CODE = "SourceCode";
        /// <summary>
        /// The two default strings differ only in their fourth field, GrayText here against
        /// WindowText for instructions. This sets source lines apart in the default look.
        /// </summary>
        private const string SOURCE_TEXT_DEFAULT = "Courier New\n8.0\nfalse\nGrayText\nWindow";

        private const string DISASSEMBLY_INSTR = "DisassemblyInstr";
        /// <summary>
        /// The declared default of DisassemblyInstr, and also the value GetDefault converts for
        /// that key.
        /// </summary>
        private const string DISASSEM_TEXT_DEFAULT = "Courier New\n8.0\nfalse\nWindowText\nWindow";

        /// <summary>
        /// Lists only the font/color settings. The boolean toggles below are left out, so they
        /// never show up in SettingKeys.
        /// </summary>
        public CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>> m_settings = null;

        public CyDisassemblyWindowSettings()
        {
            m_settings = new CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>>();
            // The key and the property name must both be SourceCode, because the indexer looks up
            // stored values by the key string. The label reuses the plain-text resource.
            m_settings.Add(SOURCE_CODE, 
                new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.preference_text_plain, CyFontColorGroup.EnablementOpts.FONT | CyFontColorGroup.EnablementOpts.FORE | CyFontColorGroup.EnablementOpts.BACK));
            // The second entry; its key likewise matches the DisassemblyInstr property name.
            m_settings.Add(DISASSEMBLY_INSTR, 
                new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.preference_text_assembly, CyFontColorGroup.EnablementOpts.FONT | CyFontColorGroup.EnablementOpts.FORE | CyFontColorGroup.EnablementOpts.BACK));

            // A store with no saved flag reads the default of true and goes through the inherited
            // Upgrade once.
            if (UpgradeRequired)
            {
                Upgrade();
                // Cleared after Upgrade so that a flag value copied in by Upgrade does not
                // override it.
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

        /// <summary>
        /// Defaults to true, as do ShowLineNumbers and HideBlankLines. ShowBinary below defaults to
        /// false.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool ShowSource
        {
            get
            {
                return (bool)(this["ShowSource"]);
            }
            set
            {
                this["ShowSource"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool ShowLineNumbers
        {
            get
            {
                return (bool)(this["ShowLineNumbers"]);
            }
            set
            {
                this["ShowLineNumbers"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("true")]
        public bool HideBlankLines
        {
            get
            {
                return (bool)(this["HideBlankLines"]);
            }
            set
            {
                this["HideBlankLines"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("false")]
        public bool ShowBinary
        {
            get
            {
                return (bool)(this["ShowBinary"]);
            }
            set
            {
                this["ShowBinary"] = value;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue(SOURCE_TEXT_DEFAULT)]
        public CyFontColor SourceCode
        {
            get { return (CyFontColor)(this[SOURCE_CODE]); }
            set { this[SOURCE_CODE] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(DISASSEM_TEXT_DEFAULT)]
        public CyFontColor DisassemblyInstr
        {
            get { return (CyFontColor)(this[DISASSEMBLY_INSTR]); }
            set { this[DISASSEMBLY_INSTR] = value; }
        }

        public override string ToString()
        {
            return cypreferencemsg.preference_group_disassembly;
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
        /// The key goes straight to the base indexer. The as cast gives null for a stored value
        /// that is not a CyFontColor.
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

            // Each case converts the same constant used in that property's DefaultSettingValue, so
            // both defaults match.
            switch (key)
            { 
                case SOURCE_CODE:
                    return (CyFontColor)sc.ConvertFromString(SOURCE_TEXT_DEFAULT);
                case DISASSEMBLY_INSTR:
                    return (CyFontColor)sc.ConvertFromString(DISASSEM_TEXT_DEFAULT);
            }
            // Any key outside the two font/color entries, such as a toggle's name, gets null.
            return null;
        }

        void ICyFontColorSettings.Reset()
        {
            this.Reset();
        }

        #endregion
    }
}
