using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec.Properties {
    
    [global::System.Configuration.SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CySsModelSettings : CyApplicationSettingsBase
    {
        public const string CURRENT_USER = "CurrentUser";

        public CySsModelSettings()
        {
            if (UpgradeRequired)
            {
                Upgrade();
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
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DefaultCompanyName {
            get {
                return ((string)(this["DefaultCompanyName"]));
            }
            set {
                this["DefaultCompanyName"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DefaultCompanyAddr1 {
            get {
                return ((string)(this["DefaultCompanyAddr1"]));
            }
            set {
                this["DefaultCompanyAddr1"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DefaultCompanyAddr2 {
            get {
                return ((string)(this["DefaultCompanyAddr2"]));
            }
            set {
                this["DefaultCompanyAddr2"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DefaultCompanyAddr3 {
            get {
                return ((string)(this["DefaultCompanyAddr3"]));
            }
            set {
                this["DefaultCompanyAddr3"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string CurrentUser
        {
            get {
                return ((string) (this[CURRENT_USER]));
            }
            set {
                this[CURRENT_USER] = value;
            }
        }
    }
}
