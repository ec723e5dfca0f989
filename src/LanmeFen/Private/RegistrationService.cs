/*
 * Connects the registration store and system information to the remote registration web service.
 * The store helper exposes selected internal store operations publicly. The user service checks
 * credentials and returns a status, and it uploads an XML report of product and machine details
 * built from CySystemInfo.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace LanmeFen.Private
{
    public static class CyAutoRegistrationStoreHelper
    {
        public static bool IsProductRegistered(string productKey)
        {
            return CyRegistrationStore.IsProductRegistered(productKey);
        }

        public static string GetRegistrySubKey(string productKey)
        {
            return CyRegistrationStore.GetRegSubKey(productKey);
        }

        public static bool GetNeverRegisterValue(string productKey)
        {
            return CyRegistrationStore.GetNeverRegisterFlag(productKey);
        }

        public static void SetNeverRegisterValue(string productKey, bool neverRegister)
        {
            CyRegistrationStore.SetNeverRegisterFlag(productKey, neverRegister);
        }
    }

    public static class CyUserRegistrationService
    {
        /// <summary>
        /// Passed as the first argument to both service calls below.
        /// </summary>
        internal const string ACCESS_KEY_GUID = "YOUR-ACCESS-KEY-GUID";
        internal const string REGISTER_SERVER_URL = @"https://secure.contoso.example/api/SoftwareRegistration.cfc";

        public static CyRegistrationStatus VerifyAccount(string username, string password)
        {
            SoftwareRegistrationService registerService = new SoftwareRegistrationService();
            // The endpoint comes from application settings.
            registerService.Url = Properties.Settings.Default.RegistrationServiceUrl;
            registerService.RequestEncoding = Encoding.Unicode;
            registerService.EnableDecompression = true;
            registerService.AllowAutoRedirect = true;

            try
            {
                // An empty or null password skips the network call and falls through to
                // ACCOUNT_INVALID.
                if (!string.IsNullOrEmpty(password))
                {
                    string registerInfo = registerService.IsRegistered(CyUserRegistrationService.ACCESS_KEY_GUID, username, password);

                    // Strip the XML tag that gets tacked on to something like this <?xml version="1.0"?>
                    if (registerInfo.StartsWith(@"<?"))
                    {
                        // Drops everything up to and including the first '>', so "<?xml
                        // version=\"1.0\"?><RegisterCheck>…" becomes "<RegisterCheck>…" before
                        // deserializing.
                        registerInfo = registerInfo.Substring(registerInfo.IndexOf('>') + 1);
                    }

                    XmlSerializer serializer = new XmlSerializer(typeof(RegisterCheck));
                    RegisterCheck check = serializer.Deserialize(new StringReader(registerInfo)) as RegisterCheck;
                    // Both the access key and the credentials must pass; otherwise the method ends
                    // with ACCOUNT_INVALID and an empty user ID.
                    if (check.IsAccessKeyAccepted && check.IsAuthenticated)
                    {
                        return new CyRegistrationStatus(CyStatusType.ACCOUNT_VALID, check.UserID);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether network or parsing, is logged with the inner exception's
                // message appended. It is reported as NO_NETWORK_OR_SERVER_FAIL rather than as an
                // invalid account.
                string error = ex.Message;
                if (ex.InnerException != null)
                {
                    error += " (" + ex.InnerException.Message + ")";
                }
                LogError(error);
                return new CyRegistrationStatus(CyStatusType.NO_NETWORK_OR_SERVER_FAIL, "");
            }

            return new CyRegistrationStatus(CyStatusType.ACCOUNT_INVALID, "");
        }

        public static void SendRegistrationInfo(string productName, string productVersion, string userID)
        {
            SoftwareRegistrationService registerService = new SoftwareRegistrationService();
            registerService.Url = Properties.Settings.Default.RegistrationServiceUrl;
            registerService.RequestEncoding = Encoding.Unicode;
            registerService.EnableDecompression = true;
            registerService.AllowAutoRedirect = true;
            
            try
            {
                // All errors here, including those from gathering system information, are dropped
                // without logging, so callers cannot tell whether the upload succeeded.
                string info = GetRegisterInfoXml(productName, productVersion, userID);
                registerService.SetRegistrationInfo(CyUserRegistrationService.ACCESS_KEY_GUID, info);
            }
            catch (Exception) { }
        }

        public static string GetRegisterInfoXml(string productName, string productVersion, string userID)
        {
            RegisterInfo ri = new RegisterInfo();
            // The CPU name lookup can throw, and SendRegistrationInfo catches that. WMI-backed
            // values are 0 or null when their queries failed.
            ri.CPUName = CySystemInfo.CPUDescription;
            ri.CPUSpeedInMHZ = CySystemInfo.CPUSpeed;
            ri.DotNETVersion = CySystemInfo.ActiveDotNetVersion;
            ri.OSLanguage = CySystemInfo.OSLanguage;
            ri.OSName = CySystemInfo.OSName;
            ri.OSVersion = CySystemInfo.OSInfo;
            ri.ProductName = productName;
            ri.ProductVersion = productVersion;
            ri.RAMInMB = CySystemInfo.Memory;
            ri.UserID = userID;

            XmlSerializer serializer = new XmlSerializer(typeof(RegisterInfo));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, ri);
            // Writing through a StringWriter makes the XML declaration name UTF-16 as the
            // encoding.
            return writer.GetStringBuilder().ToString();
        }

        private static void LogError(string message)
        {
            CyUtils.LogError(message);
        }
    }
}
