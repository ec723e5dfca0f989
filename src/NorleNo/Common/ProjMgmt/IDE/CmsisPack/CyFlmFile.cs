/*
 * Finds the flash-programming algorithm files that the project's device can use. GetFlmFiles
 * locates flm.ini under the programmer install directory and reads the FLM key for the selected
 * device's hardware die. It hands that entry to ParseFlmEntry, which splits it into file names,
 * reads an optional memory-type tag and size from each, and keeps those whose memory type
 * CheckMemoryType can map to a start address and size on the device. GetProgrammerPath finds the
 * programmer directory by trying installed-tool registration, then the registry, then a default
 * under Program Files. Nothing is cached, so every call to FlmIniPath or GetFlmFiles searches
 * again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.Base;
using System.IO;
using NorleNo.Common.Db.DeviceDb.Catalog;
using Microsoft.Win32;
using LanmeFen;
using System.Text.RegularExpressions;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    /// <summary>
    /// One usable flash algorithm: its file name without extension, its full path, the device
    /// region's start and size, the size parsed from its flm.ini tag, and its memory type.
    /// </summary>
    [DebuggerDisplay("Name={Name}, StartAddress={StartAddress}, SizeInBytes={SizeInBytes}, MemorySpace={MemorySpace}")]
    public class CyFlmFile
    {
        /// <summary>
        /// Matches a letters-only tag such as '[SMIF]'. It cannot match '[SFLASH=64]' because a ']'
        /// must follow the letters, so the two patterns never match the same tag.
        /// </summary>
        static readonly Regex FlmHasMemoryType          = new Regex(@"\[([a-zA-Z][a-zA-Z]*)\]", RegexOptions.Compiled);
        /// <summary>
        /// Matches a tag with a decimal size in KiB, e.g. '[SFLASH=64]', where group 2 holds '64'.
        /// </summary>
        static readonly Regex FlmHasMemoryTypeWithSize  = new Regex(@"\[([a-zA-Z][a-zA-Z]*)=([0-9][0-9]*)\]", RegexOptions.Compiled);

        public readonly string Name;
        public readonly string FilePath;
        public readonly uint StartAddress;
        public readonly uint SizeInBytes;
        /// <summary>
        /// Size in bytes taken from the entry's '=size' tag, or 0 when the entry has no size.
        /// </summary>
        public readonly uint RequiredSizeInBytes;
        public readonly string MemorySpace;
        /// <summary>
        /// The only mutable field; the constructor leaves it false.
        /// </summary>
        public bool IsDefault;

        public CyFlmFile(string name, string filepath, uint startAddress, uint sizeInBytes, uint reqSizeInBytes, string memorySpace)
        {
            Name = name;
            FilePath = filepath;
            StartAddress = startAddress;
            SizeInBytes = sizeInBytes;
            RequiredSizeInBytes = reqSizeInBytes;
            MemorySpace = memorySpace;
        }

        /// <summary>
        /// Return the path to flm.ini or null if not found.
        /// </summary>
        public static string FlmIniPath
        {
            get
            {
                string programmerPath = GetProgrammerPath();
                if (!String.IsNullOrEmpty(programmerPath))
                {
                    // The ini file sits in a fixed subfolder of the programmer directory, and a
                    // missing file yields null just as a missing programmer does.
                    var flmInipath = Path.Combine(programmerPath, @"3rd_Party_Configuration_Files", @"flm.ini");
                    if (File.Exists(flmInipath))
                    {
                        return flmInipath;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns a list of flash algorithms that can be used by the project.
        /// The list may be empty if the programmer path is not set or if memory types are not compatible.
        /// It logs a message in case of an error.
        /// </summary>
        internal static ICyEnumerable<CyFlmFile> GetFlmFiles(CyPrjMgmtProjectPrivoNoExe dsn)
        {
            CyErr err;
            string flmIniPath = FlmIniPath;

            if (flmIniPath != null)
            {
                var flmParser = new CyINIFile(flmIniPath);
                // The key is the hardware die name, while the messages report the marketing series
                // name.
                string flmEntry = flmParser.GetValue("FLM", dsn.SelectedDevice.HardwareDie.Name);

                // An empty entry is only logged here; ParseFlmEntry logs it again and returns an
                // empty list.
                if (String.IsNullOrEmpty(flmEntry))
                {
                    string message = String.Format("Unable to find FLM files for family '{0}'", dsn.SelectedDevice.MarketingSeries.Name);
                    CyApp.Current.MessageManager.WriteLine(message);
                }

                string programmerPath = GetProgrammerPath();
                // err is read only when the directory exists, because || stops at the first true
                // operand. A missing programmer is logged, but parsing still runs with
                // programmerPath possibly null, so file paths stay as written in flm.ini.
                if (String.IsNullOrEmpty(programmerPath) || !CyDirectory.Exists(programmerPath, out err) || err.IsNotOk)
                {
                    // Some tools expect the path to be set.
                    const string message = "Unable to find PrivoNo Programmer.";
                    CyApp.Current.MessageManager.WriteLine(message);
                }

                return ParseFlmEntry(dsn.SelectedDevice.MarketingSeries.Name, dsn.SelectedDevice, flmEntry, programmerPath);
            }
            else
            {
                // Without flm.ini there are no algorithms and no message.
                return new CyVector<CyFlmFile>();
            }
        }

        /// <summary>
        /// Parse flm.ini for flash algorithms for a specific device.
        /// </summary>
        internal static ICyEnumerable<CyFlmFile> ParseFlmEntry(string family, ICyDcDevice device, string flmEntry, string programmerPath)
        {
            var list = new CyVector<CyFlmFile>();

            if (String.IsNullOrEmpty(flmEntry))
            {
                string message = String.Format("Unable to find flash algorithms for family '{0}'.", family);
                CyApp.Current.MessageManager.WriteLine(message);
                return list;
            }

            // Split never returns an empty array, so the check below only guards; blank pieces
            // from a trailing ';' are skipped in the loop.
            var files = flmEntry.Split(';');
            if (files.Length == 0)
            {
                string message = String.Format("Unable to find flash algorithms for family '{0}'.", family);
                CyApp.Current.MessageManager.WriteLine(message);
                return list;
            }

            // Each piece is 'file', 'file[TYPE]' or 'file[TYPE=KiB]'. For 'a.FLM;
            // b.FLM[SFLASH=64];' the pieces give 'a.FLM' (FLASH, size 0) and 'b.FLM' (SFLASH,
            // 65536 bytes), and the empty last piece is skipped.
            foreach (string f in files)
            {
                string file = f.Trim();
                if (file.Length == 0)
                {
                    continue;
                }

                string flm = null;
                string memoryType = "FLASH";
                uint sizeInBytes = 0u;

                Match m;
                if ((m = FlmHasMemoryType.Match(file)).Success)
                {
                    // Group 1 starts just after '[', so Index - 1 is the bracket, and Remove cuts
                    // the tag and everything after it: 'b.FLM[SMIF]' becomes 'b.FLM'.
                    flm = file.Remove(m.Groups[1].Index - 1);
                    memoryType = m.Groups[1].Value;
                }
                else if ((m = FlmHasMemoryTypeWithSize.Match(file)).Success)
                {
                    flm = file.Remove(m.Groups[1].Index - 1);
                    memoryType = m.Groups[1].Value;

                    // The pattern allows only digits, so parsing fails only when the number
                    // exceeds the uint range. That stops the whole entry and returns just the
                    // files accepted so far.
                    if (!UInt32.TryParse(m.Groups[2].Value, out sizeInBytes))
                    {
                        string message = String.Format("Size is not an unsigned integer '{0}'.", m.Groups[2].Value);
                        CyApp.Current.MessageManager.WriteLine(message);
                        return list;
                    }
                    // The tag is in KiB, so 64 becomes 65536.
                    sizeInBytes *= 1024;
                }
                else
                {
                    flm = file;
                }

                if (!String.IsNullOrEmpty(programmerPath))
                {
                    flm = Path.Combine(programmerPath, flm);
                }

                uint startAddress = 0;
                uint reqSizeInBytes = 0;
                // Entries whose memory type does not fit the device are dropped. Unsupported types
                // are logged, but SMIF rejections are not.
                if (CheckMemoryType(family, device, flm, memoryType, out startAddress, out reqSizeInBytes))
                {
                    // SizeInBytes receives the region size found by CheckMemoryType, and
                    // RequiredSizeInBytes receives the size parsed from the tag.
                    list.Add(new CyFlmFile(Path.GetFileNameWithoutExtension(flm), flm, startAddress, reqSizeInBytes, sizeInBytes, memoryType));
                }
            }

            return list;
        }

        /// <summary>
        /// Verifies the memory space and memory type.  Generates a message on error.
        /// </summary>
        private static bool CheckMemoryType(string family, ICyDcDevice device, string file, string memoryType,
                                     out uint startAddress, out uint sizeInBytes)
        {
            startAddress = 0;
            sizeInBytes = 0;

            // Type names compare case-sensitively, so '[flash]' falls to the default branch and is
            // rejected. Start and size stay 0 in any branch that does not set them, so EEPROM
            // reports a size with a start of 0.
            switch (memoryType)
            {
                case "FLASH":
                    {
                        // The FLASH size comes from the device catalog's KiB resource, not the
                        // register block, so a missing block still gives a size, with start 0.
                        var flashBlock = device.RegisterMap.GetBlockByName("FLASH");
                        startAddress = (flashBlock != null) ? flashBlock.Address : 0;
                        sizeInBytes = CyDcUtils.GetMemSizeInBytes(device, CyDevCatRsc.FLASH_KB);
                    }
                    break;
                case "SFLASH":
                case "WFLASH":
                    {
                        var block = device.RegisterMap.GetBlockByName(memoryType);
                        startAddress = (block != null) ? block.Address : 0;
                        sizeInBytes = (block != null) ? block.Size : 0;
                    }
                    break;
                case "SMIF":
                    // SMIF needs the cache resource present and an XIP register block; otherwise
                    // the entry is refused without a message.
                    if (CyResourceMap.IsResourceRemoved(device.GetResource(CyDevCatRsc.CACHE_RESOURCE), 0))
                        return false;
                    {
                        var XIPBlock = device.RegisterMap.GetBlockByName("XIP");
                        if (XIPBlock == null)
                            return false;
                        startAddress = (XIPBlock != null) ? XIPBlock.Address : 0;
                        sizeInBytes = XIPBlock.Size;
                    }
                    break;
                case "ECC":
                    // The helper fills the outputs by ref, starting from the zeros set above.
                    CyHexTool.GetEccSpace(device, ref startAddress, ref sizeInBytes);
                    break;
                case "NVL":
                    CyHexTool.GetNvlSpace(device, ref startAddress, ref sizeInBytes);
                    break;
                case "EEPROM":
                    sizeInBytes = CyDcUtils.GetMemSizeInBytes(device, CyDevCatRsc.EEPROM_KB);
                    break;
                case "PROT":
                    CyHexTool.GetFlashProtSpace(device, ref startAddress, ref sizeInBytes);
                    break;
                case "WONVL":
                    CyHexTool.GetWoNvlSpace(device, ref startAddress, ref sizeInBytes);
                    break;
                default:
                    {
                        string message = String.Format("Unsupported memory type '{0}' for file '{1}' in family '{2}'.", memoryType, file, family);
                        CyApp.Current.MessageManager.WriteLine(message);
                        return false;
                    }
            }

            return true;
        }

        internal static string GetProgrammerPath()
        {
            string programmerInstallPath = null;

            // Sources are tried in order, and the first non-null path wins. If that path is not an
            // existing directory, later sources are not tried and null is returned.
            programmerInstallPath = GetProgrammerViaCyRegistration();

            if (programmerInstallPath == null)
            {
                programmerInstallPath = GetProgrammerViaRegistry();
            }

            if (programmerInstallPath == null)
            {
                programmerInstallPath = GetProgrammerDefault();
            }

            if (programmerInstallPath != null && Directory.Exists(programmerInstallPath))
            {
                return programmerInstallPath;
            }

            return null;
        }

        private static string GetProgrammerViaCyRegistration()
        {
            var tools = CyInstalledTools.GetInstalledTools(CyInstalledTools.PRIVONO_PROGRAMMER_GUID);

            CyInstalledTool tool = null;
            // Keeps the highest version; on a tie the first one listed stays.
            foreach (var t in tools)
            {
                if (tool == null || t.Version > tool.Version)
                {
                    tool = t;
                }
            }

            if (tool == null)
            {
                return null;
            }

            // The programmer path is the directory that holds its executable.
            return Path.GetDirectoryName(tool.ExePath);
        }

        private static string GetProgrammerViaRegistry()
        {
            string programmerInstallPath = null;
            RegistryKey liveUpdateKey = null;
            try
            {
                // A failure opening the native key is ignored so the WOW6432 view can still be
                // tried; a failure there returns null.
                liveUpdateKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Galdenia\CyLiveUpdate\clients\Programmer 3.10");
            }
            catch
            {
            }

            // Try WOW6432 if CyLiveUpdate registry setting is not found.
            // 64-bit machine only.
            if (liveUpdateKey == null)
            {
                try
                {
                    liveUpdateKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Galdenia\CyLiveUpdate\clients\Programmer 3.10");
                }
                catch
                {
                    return null;
                }
            }

            if (liveUpdateKey != null)
            {
                try
                {
                    programmerInstallPath = liveUpdateKey.GetValue("installerpath") as string;
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // Closing in finally releases the key even when reading the value throws.
                    liveUpdateKey.Close();
                }
            }

            if (String.IsNullOrEmpty(programmerInstallPath))
            {
                // Not installed or unusable.
                return null;
            }

            // Strip off the filename: cyprogrammer.exe and one directory: bin
            return Path.GetDirectoryName(Path.GetDirectoryName(programmerInstallPath));
        }

        private static String GetProgrammerDefault()
        {
            // Not installed or unusable so assume a default installation location (none where
            // the system has no Program Files).
            string programFiles = GetProgramFilesx86();
            return programFiles != null ? Path.Combine(programFiles, @"Galdenia\Programmer") : null;
        }

        private static string GetProgramFilesx86()
        {
            // A 64-bit process reads the x86 Program Files variable; otherwise the plain
            // ProgramFiles variable is used. Either may be unset, which gives null.
            if (Environment.Is64BitProcess)
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }
    }
}
