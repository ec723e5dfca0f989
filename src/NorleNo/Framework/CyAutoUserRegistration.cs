/*
 * Automation access to product user registration, keyed by the product GUID from
 * CyApp.UserRegistrationID. Properties read registration state and data-collection settings from
 * the registration helpers. Register and SetDataReportingLevel write through
 * CyUserRegistrationForm. Unregister deletes the registration key from the current-user and
 * local-machine registry hives. Register uses the LoginVerificationEnabled and NeverRegister
 * values current at the time of the call. SetDataReportingLevel acts only while IsRegistered
 * reports true.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.JalneMex;
using LanmeFen;
using LanmeFen.Private;
using Microsoft.Win32;

namespace NorleNo.Framework
{
    public class CyAutoUserRegistration : CyAutoFwkBase, ICyAutoUserRegistration, ICyAutoUserRegistrationRegistry
    {
        #region Constructor

        public CyAutoUserRegistration(WellaTo fwk)
            : base(fwk)
        {
            // Defaults to true; Register passes the current value on to pvt_Register.
            this.LoginVerificationEnabled = true; // default value is true    
        }

        #endregion

        #region Properties

        /// <summary>
        /// Product GUID from the common registration engine.
        /// </summary>
        private static Guid ProductKey { get { return CyApp.UserRegistrationID; } }

        /// <summary>
        /// Product Name, version from the CyApp base class.
        /// </summary>
        private static string ProductName 
        { 
            get 
            {
                // Fetched on every read rather than cached, so it follows the current application.
                CyApp app = CyApp.GetCurrentApp();
                return app.AppProductName; 
            } 
        }

        /// <summary>
        /// Product Name, version from the CyApp base class.
        /// </summary>
        private static string ProductVersion 
        { 
            get 
            { 
                CyApp app = CyApp.GetCurrentApp();
                return app.AppVersionText; 
            } 
        }


        #endregion

        #region ICyAutoUserRegistration Members

        public bool DataCollectionEnabled 
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    return CyRegistration.CanGatherAnonymousInfo(ProductKey);
                });
            }
        }

        public string RegistrationRegistrySubKey 
        { 
            get 
            { 
                return SafeCallCustom(()=>
                {
                    return LanmeFen.Private.CyAutoRegistrationStoreHelper.GetRegistrySubKey(ProductKey.ToString());
                });
            } 
        }
      
        public bool IsRegistered 
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    return LanmeFen.Private.CyAutoRegistrationStoreHelper.IsProductRegistered(ProductKey.ToString());
                });
            }  
        }

        public CyAutoReportingLevel DataReportingLevel
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    int level = CyRegistration.GetReportingLevel(ProductKey);
                    // Enum.Parse accepts the numeric text, so level 2 maps to the member whose
                    // value is 2; a number with no named member still parses to that raw value.
                    return (CyAutoReportingLevel)Enum.Parse(typeof(CyAutoReportingLevel), level.ToString());
                });
            }
        }

        public bool NeverRegister
        {
            get
            {
                return SafeCallCustom(() =>
               {
                   return CyAutoRegistrationStoreHelper.GetNeverRegisterValue(ProductKey.ToString());
               });
            }
            set
            {
                SafeCallCustom(() =>
                {
                    CyAutoRegistrationStoreHelper.SetNeverRegisterValue(ProductKey.ToString(), value);
                    // Returning value only fits the delegate shape SafeCallCustom takes; the
                    // result is discarded.
                    return value;
                });
            }
        }

        public bool LoginVerificationEnabled { get; set; }

        public CyAutoErr Register(CyAutoUserRegistrationInfo info)
        {
            return SafeCall(() =>
            {
                CyAutoErr err = CyAutoErr.OK;
                CyStatusType result;
                // NeverRegister is read from the store at this point, so a value set earlier
                // through its setter is what registration receives.
                result = CyUserRegistrationForm.pvt_Register(ProductName,
                                                             ProductVersion,
                                                             ProductKey.ToString(),
                                                             info.UserID,
                                                             info.Password,
                                                             LoginVerificationEnabled,
                                                             NeverRegister);

                switch (result)
                {
                    // The data-collection choices from info are stored only after a successful
                    // registration; every other status returns an error without storing them.
                    case (CyStatusType.OK):
                        CyUserRegistrationForm.pvt_SetDataCollection(ProductKey.ToString(), 
                                                                     info.DataCollectionEnabled, 
                                                                     (int)info.ReportingLevel);
                        break;
                    case (CyStatusType.AUTH_FAILED):
                        err = new CyAutoErr("Invalid account credentials");
                        break;
                    case (CyStatusType.NET_FAILED):
                        err = new CyAutoErr("No network found or server communication failure");
                        break;
                    // Any status other than the three handled becomes a generic failure.
                    default:
                        err = new CyAutoErr("Unknown failure!");
                        break;
                }

                return err;
            });
        }

        public CyAutoErr Unregister()
        {
            return SafeCall(() =>
            {
                string registrySubKey = LanmeFen.Private.CyAutoRegistrationStoreHelper.GetRegistrySubKey(
                    ProductKey.ToString());
                bool existingHkcuEntryDeleted = false;
                bool existingHklmEntryDeleted = false;

                // removes current user registry entry
                RegistryKey hkcu = Registry.CurrentUser;
                // Opened only to test whether the entry exists; the tree is then deleted through
                // the hive root.
                using (RegistryKey existingHkcuEntry = hkcu.OpenSubKey(registrySubKey))
                {
                    if (existingHkcuEntry != null)
                    {
                        hkcu.DeleteSubKeyTree(registrySubKey);
                        existingHkcuEntryDeleted = true;
                    }
                }

                // removes machine registry entry, if the user had admin priviledges
                RegistryKey hklm = Registry.LocalMachine;
                using (RegistryKey existingHklmEntry = hklm.OpenSubKey(registrySubKey))
                {
                    // First a full-path delete is tried, then one using the found key's name minus
                    // the hive name and separator. For example, "HKEY_LOCAL_MACHINE\Software\X"
                    // minus the 18-character hive name plus one gives "Software\X". If both fail,
                    // the error is returned even though the current-user entry may already be
                    // gone.
                    if (existingHklmEntry != null)
                    {
                        // note: first deleting the whole tree may fail e.g. when the parent key has been 
                        // created as read-only, in which case we continue by deleting the registration key only
                        if (!TryDeleteSubKey(registrySubKey, hklm) &&
                            !TryDeleteSubKey(existingHklmEntry.Name.Substring(hklm.Name.Length + 1), hklm))
                            return new CyAutoErr("Failed to delete the machine registry entry");
                        existingHklmEntryDeleted = true;
                    }
                }

                // Succeeds if either hive had an entry removed; when neither existed, an error is
                // reported.
                if (existingHkcuEntryDeleted || existingHklmEntryDeleted)
                    return CyAutoErr.OK;
                else
                    return new CyAutoErr("Failed to delete the registry entry. The registry entry either does not exist or an error occurred when trying to remove the entry");                
            });
        }

        /// <summary>
        /// Tries to the the given registry key, returns true on success, false if an exception was caught
        /// </summary>
        private static bool TryDeleteSubKey(string subkey, Microsoft.Win32.RegistryKey key)
        {
            // Any exception from the delete becomes false, which lets Unregister fall back to its
            // second path.
            bool success = true;
            try
            {
                key.DeleteSubKeyTree(subkey);
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

        public CyAutoErr SetDataReportingLevel(CyAutoReportingLevel level)
        {
            return SafeCall(() =>
            {
                CyAutoErr err = CyAutoErr.OK;

                // IsRegistered runs through its own SafeCallCustom; collection is switched on for
                // every level except OFF.
                if (IsRegistered)
                    CyUserRegistrationForm.pvt_SetDataCollection(ProductKey.ToString(), 
                                                                 (level !=  CyAutoReportingLevel.OFF), 
                                                                 (int)level);
                else
                    err = new CyAutoErr("The product should be registered before setting the data reporting level");
                    
                return err;
            });
        }

        public CyAutoErr GetMachineSpecs(string userID, out string xml)
        {
            string _xml = null;
            CyAutoErr err = SafeCall(() =>
            {
                // _xml stays null unless this call returns; the caller receives it through the out
                // parameter.
                _xml =  CyUserRegistrationService.GetRegisterInfoXml(ProductName, ProductVersion, userID);
                return CyAutoErr.OK;
            });

            xml = _xml;
            return err;
        }
        #endregion
    }
}
