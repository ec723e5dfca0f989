namespace CalreVia.Common.PrjMgmt
{
    [global::System.Configuration.SettingsProviderAttribute(typeof(global::CalreVia.Common.CommonLibrary.CyLocalFileSettingsProvider))]
    public sealed class CyPrjMgmtSettings : global::CalreVia.Common.CommonLibrary.CyApplicationSettingsBase {

        public static string RecentPrjName = "RecentPrjs";
        public static string ShowErrorWinName = "ShowErrorWin";
        public static string ShowOutputName = "ShowOutput";

        public CyPrjMgmtSettings()
        {
            if (this.UpgradeRequired)
            {
                this.Upgrade();
                this.UpgradeRequired = false;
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


        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultLocation
        {
            get
            {
                string result = (string)(this["DefaultLocation"]);
                if (string.IsNullOrEmpty(result))
                {
                    result = this.DefaultLocation = CommonLibrary.CyApp.DefaultUserDataPath;
                }
                return result;
            }
            set
            {
                this["DefaultLocation"] = CommonLibrary.CyBasic.StringEqual(value, CommonLibrary.CyApp.DefaultUserDataPath) ? string.Empty : value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public CyRecentlyUsedList RecentPrjs
        {
            get
            {
                CyRecentlyUsedList recentList = (CyRecentlyUsedList)(this[RecentPrjName]);
                return new CyRecentlyUsedList(recentList);
            }
            set
            {
                this[RecentPrjName] = new CyRecentlyUsedList(value);
            }
        }
    }
}
