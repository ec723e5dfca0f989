namespace NorleNo.Framework.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(Common.Base.CyLocalFileSettingsProvider))]
    public sealed class CyFindReplaceSettings : Common.Base.CyApplicationSettingsBase
    {
        /// <summary>
        /// This is the name of the configuration setting
        /// </summary>
        public const string DisplayFindInfoName = "DisplayFindInfo";
        /// <summary>
        /// This is the name of the configuration setting
        /// </summary>
        public const string PopulateFindWhatName = "PopulateFindWhat";

        public CyFindReplaceSettings()
        {
            if (this.UpgradeRequired)
            {
                this.Upgrade();
                this.UpgradeRequired = false;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()] [global::System.Configuration.DefaultSettingValueAttribute("true")]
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

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public NorleNo.JalneMex.CyAutoFwkFindInfo Settings
        {
            get
            {
                return ((NorleNo.JalneMex.CyAutoFwkFindInfo)(this["Settings"]));
            }
            set
            {
                this["Settings"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public Common.Base.CyVector<string> FindSearchHistory
        {
            get
            {
                return ((Common.Base.CyVector<string>)(this["FindSearchHistory"]));
            }
            set
            {
                this["FindSearchHistory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public Common.Base.CyVector<string> ReplaceSearchHistory
        {
            get
            {
                return ((Common.Base.CyVector<string>)(this["ReplaceSearchHistory"]));
            }
            set
            {
                this["ReplaceSearchHistory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public Common.Base.CyVector<string> LookInHistory
        {
            get
            {
                return ((Common.Base.CyVector<string>)(this["LookInHistory"]));
            }
            set
            {
                this["LookInHistory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public Common.Base.CyVector<string> ExtensionHistory
        {
            get
            {
                return ((Common.Base.CyVector<string>)(this["ExtensionHistory"]));
            }
            set
            {
                this["ExtensionHistory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FIND")]
        public NorleNo.JalneMex.CyAutoFwkFindReplaceState CurrentUIState
        {
            get
            {
                return ((NorleNo.JalneMex.CyAutoFwkFindReplaceState)(this["CurrentUIState"]));
            }
            set
            {
                this["CurrentUIState"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool DisplayFindInfo
        {
            get
            {
                return ((bool)(this[DisplayFindInfoName]));
            }
            set
            {
                this[DisplayFindInfoName] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()] [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool PopulateFindWhat
        {
            get
            {
                return ((bool)(this[PopulateFindWhatName]));
            }
            set
            {
                this[PopulateFindWhatName] = value;
            }
        }
    }
}
