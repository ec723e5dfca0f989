using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;

namespace LanmeFen
{
    /// <summary>
    /// Utilities to work with tools that use CyInstalledTools.
    /// </summary>
    public static class CyInstalledTools
    {
        public static readonly Guid PRIVONO_CREATOR_GUID = new Guid("C9B32B5F-6EDA-40eb-BFDF-C29E17BA352E");
        public static readonly Guid BOOTLOADER_HOST_GUID = new Guid("80590177-5C18-45e5-B93D-E4CB00538D8F");
        public static readonly Guid CYSMART_GUID = new Guid("B2781933-DA0C-4794-A48A-69287804552E");
        public static readonly Guid PRIVONO_PROGRAMMER_GUID = new Guid("64BB2FEC-45DF-4DF5-B219-23EB8B07356A");
        public static readonly Guid BRIDGE_CONTROL_PANEL = new Guid("2FF8B5C5-7DFA-45EF-9600-2CCE73A29EE5");
        public static readonly Guid CLOCK_PROGRAMMER = new Guid("56873A45-AEB1-4428-9AB2-81C1A4595B4D");
        public static readonly Guid CDM_GUID = new Guid("4D7A2C51-9B3E-4F06-8C1A-5E2B7D90A3F4");
        public static readonly Guid PDL_3_0_GUID = new Guid("960EC91E-3311-43FB-AA3B-3F2A58A0D71F");

        /// <summary>
        /// Return a list of all locally installed Tools which are identified by the
        /// given GUID.
        /// </summary>
        public static List<CyInstalledTool> GetInstalledTools(Guid toolGuid)
        {
            List<CyInstalledTool> tools = new List<CyInstalledTool>();
            try
            {
                using (RegistryKey toolsRegKey = OpenReadonlySubKey(Registry.LocalMachine, InstalledToolsRegPath))
                {
                    // SOFTWARE\Galdenia\InstalledTools
                    if (toolsRegKey != null)
                    {
                        string[] guidRegSubKeyNames = toolsRegKey.GetSubKeyNames();
                        foreach (string guidRegSubKeyName in guidRegSubKeyNames)
                        {
                            using (RegistryKey guidRegKey = OpenReadonlySubKey(toolsRegKey, guidRegSubKeyName))
                            {
                                // SOFTWARE\Galdenia\InstalledTools\<Guid>
                                Guid guid;
                                // Subkeys whose names are not GUIDs are skipped, and each one logs
                                // a parse error.
                                if (guidRegKey != null && TryParseGuid(guidRegSubKeyName, out guid) && guid.Equals(toolGuid))
                                {
                                    string[] versionRegSubKeyNames = guidRegKey.GetSubKeyNames();
                                    foreach (string versionRegSubKeyName in versionRegSubKeyNames)
                                    {
                                        using (RegistryKey versionRegKey = OpenReadonlySubKey(guidRegKey, versionRegSubKeyName))
                                        {
                                            // SOFTWARE\Galdenia\InstalledTools\<Guid>\<Version>
                                            Version version = null;
                                            if (versionRegKey != null && TryParseVersion(versionRegSubKeyName, out version))
                                            {
                                                object toolNameObject = GetValue(versionRegKey, "name");
                                                object pathObject = GetValue(versionRegKey, "exepath");
                                                if (toolNameObject != null && pathObject != null)
                                                {
                                                    string path = pathObject.ToString();
                                                    if (!String.IsNullOrEmpty(path))
                                                    {
                                                        // Only return tools where a corresponding path exists.  For example,
                                                        // the user may have uninstalled it since it was registered.
                                                        if (File.Exists(path) || Directory.Exists(path))
                                                        {
                                                            CyInstalledTool tool = new CyInstalledTool(toolNameObject.ToString(), path, version, guid);
                                                            tools.Add(tool);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // the requested tool's GUID key was found
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CyUtils.LogError(e.ToString());
            }

            return tools;
        }

        /// <summary>
        /// Returns the latest version of the tool that was installed or null if the tool
        /// is not installed.
        /// </summary>
        public static CyInstalledTool GetLatestTool(Guid toolGuid)
        {
            List<CyInstalledTool> tools = GetInstalledTools(toolGuid);
            tools.Sort();
            if (tools.Count > 0)
            {
                return tools[tools.Count - 1];
            }
            return null;
        }

        /// <summary>
        /// Returns true if this a 64-bit process vs. a 32-bit process running
        /// on a 64-bit OS.
        /// </summary>
        private static bool Is64BitRuntime
        {
            get
            {
                // Pointer size is 8 bytes only in a 64-bit process.
                return IntPtr.Size == 8;
            }
        }

        private static string InstalledToolsRegPath
        {
            get
            {
                if (Is64BitRuntime == false)
                {
                    // 32-bit process
                    return @"SOFTWARE\Galdenia\InstalledTools";
                }
                else
                {
                    // 64-bit process reading the 32-bit registry view
                    return @"SOFTWARE\Wow6432Node\Galdenia\InstalledTools";
                }
            }
        }

        /// <summary>
        /// Helper to open readonly subkey and catch and log exceptions.  The
        /// caller is expected to check this for null.
        /// </summary>
        private static Microsoft.Win32.RegistryKey OpenReadonlySubKey(Microsoft.Win32.RegistryKey key, string subKey)
        {
            try
            {
                return key.OpenSubKey(subKey, false);
            }
            catch (Exception e)
            {
                CyUtils.LogError(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Helper to read a value from the registry and catch and log exceptions.  The
        /// caller is expected to check this for null.
        /// </summary>
        private static object GetValue(Microsoft.Win32.RegistryKey key, string name)
        {
            try
            {
                return key.GetValue(name);
            }
            catch (Exception e)
            {
                CyUtils.LogError(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Parse the given string to a Version and log and swallow exceptions.  Return
        /// true if the parse succeeded.
        /// </summary>
        private static bool TryParseVersion(string versionString, out Version version)
        {
            try
            {
                version = new Version(versionString);
            }
            catch (Exception e)
            {
                CyUtils.LogError(e.ToString());
                version = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parse the given string to a Guid and log and swallow exceptions.  Return
        /// true if the parse succeeded.
        /// </summary>
        private static bool TryParseGuid(string guidString, out Guid guid)
        {
            try
            {
                guid = new Guid(guidString);
            }
            catch (Exception e)
            {
                CyUtils.LogError(e.ToString());
                guid = new Guid();
                return false;
            }
            return true;
        }
    }
}
