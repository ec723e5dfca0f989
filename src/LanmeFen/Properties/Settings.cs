using System.Configuration;

namespace LanmeFen.Properties
{
    /// <summary>
    /// Where the registration and usage-data web services are. Both point at this machine, where
    /// a stand-in of the services listens (stubs/LanmeFenService).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings s_default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return s_default; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8723/api/SoftwareRegistration.cfc")]
        public string RegistrationServiceUrl
        {
            get { return (string)this["RegistrationServiceUrl"]; }
            set { this["RegistrationServiceUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8723/api/DataCollection.cfc")]
        public string DataCollectionServiceUrl
        {
            get { return (string)this["DataCollectionServiceUrl"]; }
            set { this["DataCollectionServiceUrl"] = value; }
        }
    }
}
