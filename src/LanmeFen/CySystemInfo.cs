/*
 * Reads hardware, OS and runtime facts for the registration report, each through its own static
 * property. Most values are read once and cached in a static field, with zero, null or empty text
 * marking "not read yet", so a failed or empty read is tried again on the next get. Memory, CPU
 * speed and OS name come from WMI queries whose exceptions are swallowed. The CPU name and the
 * installed framework list come from HKLM registry keys.
 */
using System;
using System.Management;
using System.Globalization;
using Microsoft.Win32;

namespace LanmeFen
{
    public static class CySystemInfo
    {
        /// <summary>
        /// Cached total RAM in MB; 0 means it has not been read yet, or the last query failed or
        /// found no memory modules.
        /// </summary>
        static ulong s_ramInMB = 0;
        public static ulong Memory
        {
            get 
            {
                if (s_ramInMB == 0)
                {
                    try
                    {
                        using (ManagementObjectSearcher search = new ManagementObjectSearcher())
                        {
                        // In megabytes hence '1048576' (1024 (MB) * 1024 (KB))
                        ulong totalRam = 0;
                        ulong oneMB = 1048576;
                        search.Query = new ObjectQuery("select * from Win32_PhysicalMemory");
                        using (ManagementObjectCollection results = search.Get())
                        foreach (ManagementObject obj in results)
                        {
                            // Capacity is each module's size in bytes; the loop adds up every
                            // module WMI returns.
                            ulong curRam = (ulong)obj.GetPropertyValue("Capacity");
                            totalRam += curRam;
                        }

                        // Integer division truncates. For example, two 4294967296-byte modules
                        // give 8589934592 / 1048576 = 8192 MB.
                        s_ramInMB = totalRam / oneMB;
                        }
                    }
                    catch (Exception) { }
                }
                return s_ramInMB; 
            }
        }

        static string s_cpuDescription = null;
        public static string CPUDescription
        {
            get
            {
                // Null means not read yet. Unlike the WMI properties, this lookup has no try
                // block, so any exception reaches the caller and the next get tries again.
                if (s_cpuDescription == null)
                {
                    // Gets the CPU type information from the HARDWARE registry entry
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                    {
                        // Gets the ProcessorNameString entry that has the information about the processor manufacturer and model.
                        string sValue = (string)key.GetValue(@"ProcessorNameString");
                        s_cpuDescription = sValue;
                    }
                }
                return s_cpuDescription;
            }
        }

        /// <summary>
        /// Cached clock speed in MHz; 0 means not read yet or the read failed.
        /// </summary>
        static UInt32 s_cpuSpeedInMHz = 0;
        public static UInt32 CPUSpeed
        {
            get
            {
                if (s_cpuSpeedInMHz == 0)
                {
                    try
                    {
                        using (ManagementObjectSearcher search = new ManagementObjectSearcher())
                        {
                        UInt32 speed = 0;

                        search.Query = new ObjectQuery("select * from Win32_Processor");
                        using (ManagementObjectCollection results = search.Get())
                        foreach (ManagementObject obj in results)
                        {
                            // Only the first processor row that WMI returns is read; the break
                            // skips any others.
                            speed = (UInt32)obj.GetPropertyValue("MaxClockSpeed");
                            break;
                        }

                        s_cpuSpeedInMHz = speed;
                        }
                    }
                    catch (Exception) { }
                }

                return s_cpuSpeedInMHz; 
            }
        }
        
        /// <summary>
        /// s_OSName holds the last successful OSName result, which is returned when a later query
        /// throws.
        /// </summary>
        static string s_OSName = null;
        static string s_OSInfo = null;
        public static string OSInfo
        {
          get
          {
              if (s_OSInfo == null)
              {
                  s_OSInfo = Environment.OSVersion.ToString();
              }
              return s_OSInfo;
          }
        }

        public static string OSName
        {
            get
            {
                // The WMI query runs on every get. If it throws, including when no row comes back
                // and separator stays null, the previous s_OSName is returned, which is null
                // before any success.
                try
                {
                    string [] separator = null;
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher())
                    {
                    searcher.Query = new ObjectQuery("SELECT * FROM Win32_OperatingSystem");
                    using (ManagementObjectCollection results = searcher.Get())
                    foreach (ManagementObject mo in results)
                    {
                        string name;                      
                        name = (string)mo.GetPropertyValue("Name");
                        // WMI's Name packs several fields separated by '|'. Only the text before
                        // the first '|' is kept, and if there are several rows the last one wins.
                        separator = name.Split('|');
                    }
                    }
                    s_OSName = separator[0];
                }
                catch (Exception) { }                    
            
                return s_OSName;
            }
        }

        
        public static string OSLanguage
        {
          get
          {
              // Not cached. This gives a tag such as "en-US" for the culture the OS was installed
              // with, not the current user's culture.
              return CultureInfo.InstalledUICulture.IetfLanguageTag;
          }
        }

        /// <summary>
        /// Empty text marks "not read yet", so if the NDP key is missing or has no subkeys, the
        /// registry is read again on each get.
        /// </summary>
        static string s_frameworkVersion = "";
        public static string AllDotNetVersions
        {
          get
          {
              if (s_frameworkVersion.Length == 0)
              {
                  using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP"))
                  {
                      if (key != null)
                      {
                          string [] subKeyNames = key.GetSubKeyNames();
                          foreach (string r in subKeyNames)
                          {
                              // Each subkey name gets ", " appended, so subkeys A and B give "A,
                              // B, " with a trailing separator.
                              s_frameworkVersion += r + ", ";
                          }
                      }
                  }                  
              }
              return s_frameworkVersion;
          }
        }        

        static string s_runtimeVersion = null;
        public static string ActiveDotNetVersion
        {
            get 
            {
                if (s_runtimeVersion == null)
                {
                    // This is the version of the CLR running this process, not the list of
                    // installed frameworks.
                    s_runtimeVersion = Environment.Version.ToString();
                }
                return s_runtimeVersion;
            }
        }
    }
}
