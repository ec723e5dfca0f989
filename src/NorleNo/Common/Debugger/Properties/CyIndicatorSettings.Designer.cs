namespace NorleNo.Common.Debugger.Properties
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.ComponentModel;

    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Preferences;
    using NorleNo.Framework.FontColor;

    [SettingsProviderAttribute(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyIndicatorSettings : CyApplicationSettingsBase, ICyFontColorSettings
    {
        #region - Constructor -
        public CyIndicatorSettings()
        {
            this.m_settings = new CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>>();
            this.m_settings.Add(BREAKPOINT, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.indicator_breakpoint, CyFontColorGroup.EnablementOpts.FORE | CyFontColorGroup.EnablementOpts.BACK));
            this.m_settings.Add(CURRENT_LINE, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.indicator_current_line, CyFontColorGroup.EnablementOpts.FORE | CyFontColorGroup.EnablementOpts.BACK));
            this.m_settings.Add(CURRENT_STACK, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.indicator_current_frame, CyFontColorGroup.EnablementOpts.FORE | CyFontColorGroup.EnablementOpts.BACK));
            this.m_settings.Add(STACK_ELEMENT, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.indicator_stack_element, CyFontColorGroup.EnablementOpts.FORE | CyFontColorGroup.EnablementOpts.BACK));
            if (this.UpgradeRequired)
            {
                // NOTE: This call copies the user settings from the prior version of the application to the 
                //       current version.
                this.Upgrade();
                this.UpgradeRequired = false;
            }
        }
        #endregion

        #region - Data Members -
        private const string BREAKPOINT = "Breakpoint";
        private const string BREAKPOINT_DEFAULT = "Microsoft Sans Serif\n8\nfalse\nWhite\nff963a46";
        private const string CURRENT_LINE = "CurrentLine";
        private const string CURRENT_LINE_DEFAULT = "Microsoft Sans Serif\n8\nfalse\nBlack\nffffee62";
        private const string CURRENT_STACK = "CurrentStack";
        private const string CURRENT_STACK_DEFAULT = "Microsoft Sans Serif\n8\nfalse\nBlack\nffb4e4b4";
        private const string STACK_ELEMENT = "StackElement";
        private const string STACK_ELEMENT_DEFAULT = "Microsoft Sans Serif\n8\nfalse\nBlack\nffd4d4d4";

        /// <summary>
        /// Display name,  enablement options pair for every setting in the system.
        /// </summary>
        public CyDictionary<string, CyPair<string, CyFontColorGroup.EnablementOpts>> m_settings;
        #endregion

        #region - Properties -
        [DefaultSettingValue("true")]
        [UserScopedSetting]
        public bool UpgradeRequired
        {
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }

        [DefaultSettingValue(BREAKPOINT_DEFAULT)]
        [UserScopedSetting]
        public CyFontColor Breakpoint
        {
            get { return (CyFontColor)this[BREAKPOINT]; }
            set { this[BREAKPOINT] = value; }
        }

        [DefaultSettingValue(CURRENT_LINE_DEFAULT)]
        [UserScopedSetting]
        public CyFontColor CurrentLine
        {
            get { return (CyFontColor)this[CURRENT_LINE]; }
            set { this[CURRENT_LINE] = value; }
        }

        [DefaultSettingValue(CURRENT_STACK_DEFAULT)]
        [UserScopedSetting]
        public CyFontColor CurrentStack
        {
            get { return (CyFontColor)this[CURRENT_STACK]; }
            set { this[CURRENT_STACK] = value; }
        }

        [DefaultSettingValue(STACK_ELEMENT_DEFAULT)]
        [UserScopedSetting]
        public CyFontColor StackElement
        {
            get { return (CyFontColor)this[STACK_ELEMENT]; }
            set { this[STACK_ELEMENT] = value; }
        }
        #endregion

        #region - Member Functions -
        /// <see cref="Object.ToString" />  
        public override string ToString()
        {
            return cypreferencemsg.preference_group_indicators;
        }

        public string DisplayName(string key)
        {
            return this.m_settings[key].First;
        }

        public CyFontColorGroup.EnablementOpts Enablement(string key)
        {
            return this.m_settings[key].Second;
        }

        public CyFontColor GetDefault(string key)
        {
            TypeConverter fcConverter = TypeDescriptor.GetConverter(typeof(CyFontColor));
            switch (key)
            {
                case BREAKPOINT:
                    return (CyFontColor)fcConverter.ConvertFromString(BREAKPOINT_DEFAULT);
                case CURRENT_LINE:
                    return (CyFontColor)fcConverter.ConvertFromString(CURRENT_LINE_DEFAULT);
                case CURRENT_STACK:
                    return (CyFontColor)fcConverter.ConvertFromString(CURRENT_STACK_DEFAULT);
                case STACK_ELEMENT:
                    return (CyFontColor)fcConverter.ConvertFromString(STACK_ELEMENT_DEFAULT);
                default:
                    break;
            }
            return null;
        }

        void ICyFontColorSettings.Reset()
        {
            base.Reset();
        }
        #endregion

        #region < ICyFontColorCommon Members >
        public string Key
        {
            get
            {
                return this.ToString();
            }
        }
        #endregion

        #region < ICyFontColorSettings Members >
        public IEnumerable<string> SettingKeys
        {
            get
            {
                return this.m_settings.Keys;
            }
        }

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
    }
}
