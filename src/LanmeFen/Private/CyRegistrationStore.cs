/*
 * Keeps per-product registration settings as string registry values under a fixed base path, with
 * one subkey per product key, mirrored in both HKEY_CURRENT_USER and HKEY_LOCAL_MACHINE. Typed
 * getters read the user hive first and fall back to the machine hive only when the user hive gives
 * no usable value; otherwise they return a caller default. Setters write both hives independently
 * and swallow every error. Because setters open keys without creating them, CreateProductEntry
 * must run first for a product's values to be stored. The public Get/Set pairs map each setting
 * name onto these helpers with its own default.
 */
using System;
using Microsoft.Win32;

namespace LanmeFen.Private
{
    internal static class CyRegistrationStore
    {
        // Strings used for saving registry values
        const string TRUE = "true";
        const string FALSE = "false";

        /// <summary>
        /// A null productKey returns the base key itself, which is used for settings shared by all
        /// products, such as the last registered user. Otherwise the product key becomes one more
        /// path level.
        /// </summary>
        internal static string GetRegSubKey(string productKey)
        {
            string BASE_SUB_KEY      = @"Software\Contoso\Registration";
            string regSubKey = BASE_SUB_KEY;
            if (productKey != null)
            {
                regSubKey += @"\" + productKey;
            }
            return regSubKey;
        }

        private static bool GetRegBool(string productKey, string valueName, bool defaultValue)
        {
            bool value = defaultValue;
            string regSubKey = GetRegSubKey(productKey);
            // foundRecord decides whether the machine hive is consulted. It is set only after a
            // user-hive value has been read successfully.
            bool foundRecord = false;

            try
            {
                RegistryKey rkey = Registry.CurrentUser;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey))
                {
                    if (subKey != null)
                    {
                        object regValue = subKey.GetValue(valueName);
                        if (regValue != null)
                        {
                            string str = regValue.ToString();
                            // Only the text "true" in any letter case yields true. Any other
                            // stored text, such as "1" or "yes", gives false and still counts as
                            // found, so the machine hive is then skipped.
                            value = (StringComparer.OrdinalIgnoreCase.Compare(TRUE, str) == 0);
                            foundRecord = true;
                        }
                    }
                }
            }
            catch (Exception) { }

            // Example: if the user hive lacks the value and the machine hive holds "TRUE", the
            // result is true. If neither hive holds it, defaultValue is returned.
            if (false == foundRecord)
            {
                try
                {
                    RegistryKey rkey = Registry.LocalMachine;
                    using (RegistryKey subKey = rkey.OpenSubKey(regSubKey))
                    {
                        if (subKey != null)
                        {
                            object regValue = subKey.GetValue(valueName);
                            if (regValue != null)
                            {
                                string str = regValue.ToString();
                                value = (StringComparer.OrdinalIgnoreCase.Compare(TRUE, str) == 0);
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            return value;
        }

        private static void SetRegBool(string productKey, string valueName, bool value)
        {
            string regSubKey = GetRegSubKey(productKey);
            // Booleans are stored as the strings "true" and "false", which GetRegBool compares
            // against.
            string regBoolValue = (value) ? TRUE : FALSE;

            try
            {
                RegistryKey rkey = Registry.CurrentUser;
                // OpenSubKey returns null for a missing key, so SetValue then throws and the catch
                // drops this hive's write. A machine-hive write fails the same way when the
                // process lacks rights to HKLM.
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey, true))
                {
                    subKey.SetValue(valueName, regBoolValue, RegistryValueKind.String);
                }
            }
            catch (Exception) { }

            // The machine-hive write runs even if the user-hive write failed, and the reverse also
            // holds, so the two hives can end up holding different values.
            try
            {
                RegistryKey rkey = Registry.LocalMachine;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey, true))
                {
                    subKey.SetValue(valueName, regBoolValue, RegistryValueKind.String);
                }
            }
            catch (Exception) { }
        }

        private static int GetRegInt(string productKey, string valueName, int defaultValue)
        {
            int value = defaultValue;
            string regSubKey = GetRegSubKey(productKey);
            bool foundRecord = false;

            try
            {
                RegistryKey rkey = Registry.CurrentUser;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey))
                {
                    if (subKey != null)
                    {
                        object regValue = subKey.GetValue(valueName);
                        if (regValue != null)
                        {
                            string str = regValue.ToString();
                            // int.Parse throws on non-numeric or out-of-range text before
                            // foundRecord is set, so a bad user value falls back to the machine
                            // hive. For example, user "abc" with machine "3" returns 3.
                            value = int.Parse(str);
                            foundRecord = true;
                        }
                    }
                }
            }
            catch (Exception) { }

            if (false == foundRecord)
            {
                try
                {
                    RegistryKey rkey = Registry.LocalMachine;
                    using (RegistryKey subKey = rkey.OpenSubKey(regSubKey))
                    {
                        if (subKey != null)
                        {
                            object regValue = subKey.GetValue(valueName);
                            if (regValue != null)
                            {
                                string str = regValue.ToString();
                                // A bad machine-hive value leaves defaultValue in place.
                                value = int.Parse(str);
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            return value;
        }

        private static void SetRegInt(string productKey, string valueName, int value)
        {
            string regSubKey = GetRegSubKey(productKey);
            // Stored as decimal text, which GetRegInt parses back.
            string regIntValue = value.ToString();

            try
            {
                RegistryKey rkey = Registry.CurrentUser;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey, true))
                {
                    subKey.SetValue(valueName, regIntValue, RegistryValueKind.String);
                }
            }
            catch (Exception) { }

            try
            {
                RegistryKey rkey = Registry.LocalMachine;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey, true))
                {
                    subKey.SetValue(valueName, regIntValue, RegistryValueKind.String);
                }
            }
            catch (Exception) { }
        }

        private static string GetRegString(string productKey, string valueName, string defaultValue)
        {
            string value = defaultValue;
            string regSubKey = GetRegSubKey(productKey);
            bool foundRecord = false;

            try
            {
                RegistryKey rkey = Registry.CurrentUser;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey))
                {
                    if (subKey != null)
                    {
                        object regValue = subKey.GetValue(valueName);
                        if (regValue != null)
                        {
                            // Any value kind is turned into text with ToString, so a DWORD of 5
                            // reads back as "5".
                            value = regValue.ToString();
                            foundRecord = true;
                        }
                    }
                }
            }
            catch (Exception) { }

            if (false == foundRecord)
            {
                try
                {
                    RegistryKey rkey = Registry.LocalMachine;
                    using (RegistryKey subKey = rkey.OpenSubKey(regSubKey))
                    {
                        if (subKey != null)
                        {
                            object regValue = subKey.GetValue(valueName);
                            if (regValue != null)
                            {
                                value = regValue.ToString();
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            return value;
        }

        private static void SetRegString(string productKey, string valueName, string value)
        {
            string regSubKey = GetRegSubKey(productKey);

            try
            {
                RegistryKey rkey = Registry.CurrentUser;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey, true))
                {
                    // SetValue throws on a null value, and the catch swallows it, so null is never
                    // stored.
                    subKey.SetValue(valueName, value, RegistryValueKind.String);
                }
            }
            catch (Exception) { }

            try
            {
                RegistryKey rkey = Registry.LocalMachine;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey, true))
                {
                    subKey.SetValue(valueName, value, RegistryValueKind.String);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true if either hive holds the value, whatever its content. This separates an
        /// explicit setting from a fallback default.
        /// </summary>
        private static bool IsValueDefined(string productKey, string valueName)
        {
            string regSubKey = GetRegSubKey(productKey);
            try
            {
                RegistryKey rkey = Registry.CurrentUser;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey))
                {
                    if (subKey != null)
                    {
                        object regValue = subKey.GetValue(valueName);
                        if (regValue != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception) { }

            try
            {
                RegistryKey rkey = Registry.LocalMachine;
                using (RegistryKey subKey = rkey.OpenSubKey(regSubKey))
                {
                    if (subKey != null)
                    {
                        object regValue = subKey.GetValue(valueName);
                        if (regValue != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception) { }

            return false;
        }

        public static void CreateProductEntry(string productKey, string productName)
        {
            try
            {
                RegistryKey rkey = Registry.CurrentUser;
                // CreateSubKey opens the key or creates the whole path, which is what lets later
                // Set calls write into it.
                using (RegistryKey subKey = rkey.CreateSubKey(GetRegSubKey(productKey)))
                {
                    // The product name is written only once; an existing name is kept even if a
                    // different productName is passed.
                    if (subKey.GetValue(PRODUCT_NAME_KEY) == null)
                    {
                        subKey.SetValue(PRODUCT_NAME_KEY, productName, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception) { }

            try 
            {
                RegistryKey rkey = Registry.LocalMachine;
                using (RegistryKey subKey = rkey.CreateSubKey(GetRegSubKey(productKey)))
                {
                    if (subKey.GetValue(PRODUCT_NAME_KEY) == null)
                    {
                        subKey.SetValue(PRODUCT_NAME_KEY, productName, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception) { }
        }

        const string NEVER_REGISTER_KEY = @"NeverRegister";
        public static void SetNeverRegisterFlag(string productKey, bool isNeverRegisterSet)
        {
            SetRegBool(productKey, NEVER_REGISTER_KEY, isNeverRegisterSet);
        }

        public static bool GetNeverRegisterFlag(string productKey)
        {
            // Returns false when neither hive holds the value.
            return GetRegBool(productKey, NEVER_REGISTER_KEY, false);
        }

        const string NUM_APPEARANCES_KEY = @"NumAppearances";
        public static void SetNumberOfAppearances(string productKey, int numAppearances)
        {
            SetRegInt(productKey, NUM_APPEARANCES_KEY, numAppearances);
        }

        public static int GetNumberOfAppearances(string productKey)
        {
            // Returns 0 when the count is missing or unparsable in both hives.
            return GetRegInt(productKey, NUM_APPEARANCES_KEY, 0);
        }

        const string REGISTERED_USERNAME_KEY = @"RegisteredUsername";
        public static void SetProductRegisteredUsername(string productKey, string username)
        {
            SetRegString(productKey, REGISTERED_USERNAME_KEY, username);
        }

        public static string GetProductRegisteredUsername(string productKey)
        {
            // Returns an empty string, not null, when no username is stored.
            return GetRegString(productKey, REGISTERED_USERNAME_KEY, "");
        }

        const string LAST_REGISTERED_USER_KEY = @"LastRegisteredUser";
        public static void SetLastRegisteredUsername(string username)
        {
            // Passing null stores this value at the base key, where every product shares it.
            SetRegString(null, LAST_REGISTERED_USER_KEY, username);
        }

        public static string GetLastRegisteredUsername()
        {
            return GetRegString(null, LAST_REGISTERED_USER_KEY, "");
        }

        public static bool IsProductRegistered(string productKey)
        {
            // Registration means only that a non-empty username is stored; nothing else is
            // checked.
            return !string.IsNullOrEmpty(GetProductRegisteredUsername(productKey));
        }

        const string PRODUCT_NAME_KEY = @"ProductName";
        const string GATHER_INFO_KEY = @"GatherInfo";
        public static void SetGatherInfo(string productKey, bool isGatherInfoChecked)
        {
            SetRegBool(productKey, GATHER_INFO_KEY, isGatherInfoChecked);
        }

        public static bool GetGatherInfo(string productKey)
        {
            // The flag defaults to true, but the result is true only when a registered username
            // also exists, so an unregistered product always reports false.
            bool isGatherInfoChecked = GetRegBool(productKey, GATHER_INFO_KEY, true);
            string userName = GetProductRegisteredUsername(productKey);
            return (isGatherInfoChecked && !string.IsNullOrEmpty(userName));
        }

        const string REPORTING_LEVEL_KEY = @"ReportingLevel";
        public static void SetReportingLevel(string productKey, int reportingLevel)
        {
            SetRegInt(productKey, REPORTING_LEVEL_KEY, reportingLevel);
        }

        public static int GetReportingLevel(string productKey)
        {
            // A stored GatherInfo of anything but "true" forces level 0, whatever level is stored.
            // When GatherInfo is absent, the default of true lets the stored level through, or 0
            // if there is none.
            if (!GetRegBool(productKey, GATHER_INFO_KEY, true))
            {
                return 0;
            }

            return GetRegInt(productKey, REPORTING_LEVEL_KEY, 0);
        }

        public static void AddMissingReportingLevel(string productKey, int reportingLevel)
        {
            // Writes the level only when GatherInfo is explicitly stored as true and
            // ReportingLevel is absent from both hives. An existing level, even 0, is never
            // overwritten.
            if (IsValueDefined(productKey, GATHER_INFO_KEY) && GetRegBool(productKey, GATHER_INFO_KEY, true) 
                && !IsValueDefined(productKey, REPORTING_LEVEL_KEY))
            {
                SetReportingLevel(productKey, reportingLevel);
            }
        }
    }
}
