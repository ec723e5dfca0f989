/*
 * Turns a project's selected device and its toolchain settings into the values a uVision project
 * and options document needs. GetToolchainSettings builds one dictionary per default workspace
 * configuration. Each key is an XPath of the form //Target[TargetName='cfg']/TargetOption/..., and
 * the base toolchain (C51, MDK or GCC) decides which compiler, assembler and linker helpers fill
 * it. ApplyToolchainSettings then writes those values into the matching nodes of an XmlDocument
 * and reports whether any node changed. Smaller helpers derive the memory and CPU strings, the
 * debugger driver path, the output folder name, File entries, the generated-file lists, and the
 * toolchain read back from an existing project.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;

using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Holds only static helpers and derives from CyIdeUtils, whose GetBaseToolchain and
    /// GetAvailableMemory it calls.
    /// </summary>
    internal class CyUVisionUtils : CyIdeUtils
    {
        // keys for values we overwrite in uvopt.uvopt
        internal const string OPT_TEMPATE_NAME = "uvision_opt.uvopt";

        /// <summary>
        /// CPU is the key SetExpectedFlashAndSRAM fills with the string built by GenerateCpuString;
        /// DEVICE sits beside it as a key for the same dictionary.
        /// </summary>
        internal const string CPU = "Cpu";
        internal const string DEVICE = "Device";
        // flash 
        //uv4.exe reads these values to configuring the download option in debugger.
        //set the expected flash start address and flash size here.
        internal const string FLASH_START_ADDR = "OnChipMemories/IRO/StartAddress";
        /// <summary>
        /// FLASH_START_ADDR and FLASH_SIZE are paired, and SetExpectedFlashAndSRAM writes both,
        /// formatted as "0x" plus uppercase hex.
        /// </summary>
        internal const string FLASH_SIZE = "OnChipMemories/IRO/Size";
        // RAM 
        //uv4.exe reads these values to configuring the RAM  in debugger.
        //set the expected RAM start address and RAM size here.
        internal const string SRAM_START_ADDR = "OnChipMemories/Ocm1/StartAddress";
        /// <summary>
        /// SRAM_START_ADDR and SRAM_SIZE are written in the same hex format as the flash pair, and
        /// by the same call.
        /// </summary>
        internal const string SRAM_SIZE = "OnChipMemories/Ocm1/Size";
        internal const string OUTPUT_NAME = "OutputName";
        internal const string INCLUDE_PATH = "IncludePath";
        internal const string CREATE_LIB = "CreateLib";
        internal const string CREATE_EXE = "CreateExe";
        internal const string FLASH_DRIVER = "FlashDriverDll";
        internal const string TARGET_DRIVER = "TargetDlls/Driver";
        internal const string UTILS_FLASH = "Utils/Flash";
        internal const string UTILS_CAPABILITY = "Utils/Flash1/Capability";

        // destination for hex/elf
        internal const string DEBUG_OUTPUT_DIRECTORY = "Debug/OutputDirectory";
        internal const string DEBUG_LISTING_PATH = "Debug/ListingPath";
        internal const string DEBUG_USER_PROG1_NAME = "Debug/UserProg1Name";
        internal const string RELEASE_OUTPUT_DIRECTORY = "Release/OutputDirectory";
        internal const string RELEASE_LISTING_PATH = "Release/ListingPath";
        internal const string RELEASE_USER_PROG1_NAME = "Release/UserProg1Name";

        /// <summary>
        /// The private constructor stops other classes from creating instances, so every member is
        /// reached through the type name.
        /// </summary>
        private CyUVisionUtils()
        {
        }

        /// <summary>
        /// Fills or overwrites the flash, SRAM and CPU entries of the caller's dictionary and
        /// leaves all other keys alone.
        /// </summary>
        internal static void SetExpectedFlashAndSRAM(Dictionary<string, string> expected, CyPrjMgmtProjectPrivoNoExe p)
        {
            uint flsAddr, flsSize, sramAddr, sramSize;
            // All four values come from GetAvailableMemory for this project, and the CPU string is
            // built from the same numbers so the two always agree.
            GetAvailableMemory(p, out flsAddr, out flsSize, out sramAddr, out sramSize);

            // "X" gives uppercase hex with no leading zeros: an address of 0 becomes "0x0" and a
            // size of 32768 becomes "0x8000".
            expected[FLASH_START_ADDR] = string.Format("0x{0:X}", flsAddr);
            expected[FLASH_SIZE] = string.Format("0x{0:X}", flsSize);
            expected[SRAM_START_ADDR] = string.Format("0x{0:X}", sramAddr);
            expected[SRAM_SIZE] = string.Format("0x{0:X}", sramSize);
            // The indexer assigns rather than adds, so calling this twice on the same dictionary
            // replaces the earlier values instead of throwing.
            expected[CPU] = GenerateCpuString(p.SelectedDevice, flsAddr, flsSize, sramAddr, sramSize);
        }

        /// <summary>
        /// Builds the CPU description from the device's speed and the inclusive flash and RAM
        /// ranges; which resource format is used depends on the device family.
        /// </summary>
        internal static string GenerateCpuString(ICyDcDevice device, uint flsAddr, uint flsSize, uint sramAddr, uint sramSize)
        {
            string retVal = String.Empty;
            // SPEED_MHZ holds the clock in MHz and is converted to Hz on the next line.
            CyDcResource res = device.GetResource(CyDevCatRsc.SPEED_MHZ);

            // A device rated at 48 MHz gives 48000000 here.
            ulong freq = res.UintValue * 1000000;
            string ram_start;
            // The end of the range is inclusive, so it is start + size - 1: a start of 0x0 with a
            // size of 0x8000 gives "0x0-0x7FFF".
            string rom = String.Format("0x{0:X}-0x{1:X}",
                                        flsAddr, (flsAddr + flsSize - 1));

            // The family checks run in order and the first match wins, so a device matching more
            // than one test takes the earliest branch.
            if (CyDcUtils.IsM0S8(device))
            {
                ram_start = String.Format("0x{0:X}-0x{1:X}",
                                            sramAddr, (sramAddr + sramSize - 1));

                // IdeKeilArmCpuTag receives four arguments: the RAM range, the ROM range, the
                // frequency in Hz and the core name (Cm0 here).
                retVal = String.Format(CyPrjMgmtResource.IdeKeilArmCpuTag, ram_start, rom, freq, CyPrjMgmtResource.Cm0CpuValue);
            }
            else if (CyDcUtils.IsPrivoNo5(device))
            {
                ram_start = String.Format("0x{0:X}-0x{1:X}",
                                            sramAddr, (sramAddr + sramSize - 1));

                // Uses the same ARM format as the M0S8 branch, with the Cm3 core name in place of
                // Cm0.
                retVal = String.Format(CyPrjMgmtResource.IdeKeilArmCpuTag, ram_start, rom, freq, CyPrjMgmtResource.Cm3CpuValue);
            }
            else if (CyDcUtils.IsPrivoNo3(device))
            {
                // PrivoNo3 ignores the SRAM arguments and always reports the fixed 0x00-0xFF range
                // for RAM.
                ram_start = "0x00-0xFF";

                // Privono3CpuValue takes only three arguments (RAM range, ROM range and frequency)
                // and has no core-name slot.
                retVal = String.Format(CyPrjMgmtResource.Privono3CpuValue, ram_start, rom, freq);
            }

            // A device that is none of M0S8, PrivoNo5 or PrivoNo3 yields an empty CPU string.
            return retVal;
        }

        /// <summary>
        /// Only the 8051 processor type gets the 8051 driver. Every other processor type gets the
        /// ARM driver.
        /// </summary>
        internal static string GetDriverPath(CyDcProcessorType processor)
        {
            // dest is filled by CalculateDriverPath through its out parameter and returned
            // unchanged.
            string dest;
            string driver = (processor == CyDcProcessorType.DP8051) ? "cyuvdriver_8051.dll" : "cyuvdriver_arm.dll";
            // A fresh CyPathUtil is created for each call, and DRIVER_DISPLAY_NAME is passed along
            // with the DLL name chosen above.
            CyUVisionInfo.CalculateDriverPath(new CyPathUtil(), driver, CyUVisionInfo.DRIVER_DISPLAY_NAME, out dest);

            return dest;
        }

        // docment is expected to be the document for the whole project, node is expected to be the file node for the project
        internal static void AddFileToProject(XmlDocument document, XmlNode node, string srcPath, string anchorDir)
        {
            // The application's PathUtil is needed below to turn srcPath into a path stored
            // relative to anchorDir.
            CyApp app = CyApp.GetCurrentApp();
            // Creates an element named File in no namespace; the three child elements built next
            // are appended to it.
            XmlNode childElement = document.CreateNode("element", "File", "");
            XmlNode nameElement = document.CreateElement("FileName");
            nameElement.InnerText = Path.GetFileName(srcPath);
            XmlNode typeElement = document.CreateElement("FileType");
            // Path.GetExtension keeps the leading dot and the match is exact and case-sensitive,
            // so "main.C" or a header "x.h" falls to the default type "5".
            switch (Path.GetExtension(srcPath))
            {
                case ".s":
                case ".asm":
                case ".a51":
                    // ".s", ".asm" and ".a51" share type "2", C sources get "1" and libraries
                    // (".lib", ".a") get "4".
                    typeElement.InnerText = "2";
                    break;
                case ".c":
                    typeElement.InnerText = "1";
                    break;
                case ".lib":
                case ".a":
                    typeElement.InnerText = "4";
                    break;
                default:
                    typeElement.InnerText = "5";  // other
                    break;
            }

            XmlNode pathElement = document.CreateElement("FilePath");

            // create relative path to cydsn
            pathElement.InnerText = app.PathUtil.CreatePersistent(srcPath, anchorDir, false);

            // Children are appended in the order FileName, FileType, FilePath, and the finished
            // File element is added as the last child of node.
            childElement.AppendChild(nameElement);
            childElement.AppendChild(typeElement);
            childElement.AppendChild(pathElement);
            node.AppendChild(childElement);
        }

        /// <summary>
        /// Maps a toolchain to the folder name used for its output; the same three strings are what
        /// CheckUVisionPrjToolChain reads back from ToolsetName.
        /// </summary>
        internal static string GetToolchainOutputDir(Guid toolchainId)
        {
            String dir = String.Empty;
            
            // A base toolchain other than C51, MDK or GCC matches no case, and an empty string is
            // returned.
            switch (CyIdeUtils.GetBaseToolchain(toolchainId))
            {
                case CyBaseToolchain.C51:
                    dir = "MCS-51";
                    break;

                case CyBaseToolchain.MDK:
                    dir = "ARM-ADS";
                    break;

                case CyBaseToolchain.GCC:
                    dir = "ARM-GNU";
                    break;
            }
            return dir;
        }

        /// <summary>
        /// Returns a map from configuration name to a dictionary of XPath key to text value, ready
        /// for ApplyToolchainSettings.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, string>> GetToolchainSettings(CyPrjMgmtProjectPrivoNoExe project, Guid toolchainId)
        {
            // Only the first usable processor decides the CPU value and the build context; if the
            // device lists no usable processors, this index throws.
            CyDcProcessorType procType = project.SelectedDevice.UsableProcessors[0].Type;
            CyToolchainMgr.GetAppPlugin().GetToolchain(toolchainId);
            string cpu = string.Empty;

            // The value is wrapped in double quotes, so for a Cortex-M3 it becomes the quoted
            // Cm3CpuValue; any other processor type leaves cpu empty.
            switch (procType)
            {
                case CyDcProcessorType.CortexM0:
                    cpu = "\"" + CyPrjMgmtResource.Cm0CpuValue + "\"";
                    break;
                case CyDcProcessorType.CortexM0p:
                    cpu = "\"" + CyPrjMgmtResource.Cm0plusCpuValue + "\"";
                    break;
                case CyDcProcessorType.CortexM3:
                    cpu = "\"" + CyPrjMgmtResource.Cm3CpuValue + "\"";
                    break;
                case CyDcProcessorType.CortexM4:
                    cpu = "\"" + CyPrjMgmtResource.Cm4CpuValue + "\"";
                    break;
                case CyDcProcessorType.CortexM7:
                    cpu = "\"" + CyPrjMgmtResource.Cm7CpuValue + "\"";
                    break;
            }

            Dictionary<string, Dictionary<string, string>> toolChainSettings = new Dictionary<string, Dictionary<string, string>>();

            // Each default configuration gets its own dictionary, and its name goes into every
            // XPath key, so keys from different configurations never clash.
            foreach (var s in CyPrjMgmtWrkspc.DefaultWorkspaceConfigurations)
            {
                // The context pairs the toolchain with a generic processor of the same type and
                // this configuration; the settings and the linker script are both resolved through
                // it.
                var context = new CyBuildContext(toolchainId, CyDcProcessor.GetGenericProcessorForType(procType), s);
                var settings = project.GetToolChainSettings(context);
                var dict = new Dictionary<string, string>();
                // The linker script path is computed for every toolchain, but only the MDK and GCC
                // linker helpers receive it.
                string loadFilePath = CyToolchainBase.GetLinkerScript(project, context);
                // The configuration name is inserted as is inside single quotes, so it has to
                // match TargetName exactly; for "Debug" the prefix is
                // //Target[TargetName='Debug']/TargetOption.
                string linkerGenPath = string.Format("//Target[TargetName='{0}']/TargetOption", context.Configuration);
                CyBaseToolchain baseTc = CyIdeUtils.GetBaseToolchain(toolchainId);

                // The compiler, assembler and linker helpers all write into the same dictionary.
                // Each uses Add for its own keys and the indexer for the shared DebugInformation
                // key, so those calls do not collide.
                switch (baseTc)
                {
                    case CyBaseToolchain.C51:
                        AddCompilerSettingsC51(project, settings, context.Configuration, dict);
                        AddAssemblerSettingsC51(project, settings, context.Configuration, dict);
                        AddLinkerSettingsC51(project, settings, context.Configuration, dict);
                        break;

                    case CyBaseToolchain.MDK:
                        AddCompilerSettingsMDK(project, settings, context.Configuration, dict);
                        AddAssemblerSettingsMDK(project, settings, context.Configuration, dict);
                        AddLinkerSettingsMDK(project, loadFilePath, settings, context.Configuration, dict);
                        // The quoted CPU string goes in only after the three helpers have run; an
                        // unknown processor type still adds this key, with an empty value.
                        dict.Add(linkerGenPath + "/TargetArmAds/ArmAdsMisc/AdsCpuType", cpu);
                        break;

                    case CyBaseToolchain.GCC:
                        AddCompilerSettingsGCC(project, settings, context.Configuration, dict);
                        AddAssemblerSettingsGCC(project, settings, context.Configuration, dict);
                        AddLinkerSettingsGCC(project, loadFilePath, settings, context.Configuration, dict);
                        dict.Add(linkerGenPath + "/TargetArm/ArmMisc/GCPUTYP", cpu);
                        break;
                }

                // A base toolchain that matches no case still stores an empty dictionary for this
                // configuration, and a repeated configuration name replaces the earlier entry.
                toolChainSettings[context.Configuration] = dict;
            }

            return toolChainSettings;
        }

        /// <summary>
        /// Routes each C51 compiler setting either to its own node under Target51/C51 or, when it
        /// has none, into the MiscControls command line. Each setting ID may appear only once,
        /// because Add throws on a duplicate key.
        /// </summary>
        private static void AddCompilerSettingsC51(CyPrjMgmtProject proj, CyToolChainSettings creatorSettings, string config, Dictionary<string, string> data)
        {
            string s;
            // Collects command-line fragments for settings without a dedicated node; they are
            // joined into MiscControls after the loop.
            List<string> miscCompilerSettings = new List<string>();
            var toolSettings = creatorSettings.CompileSettings;
            string path = string.Format("//Target[TargetName='{0}']/TargetOption", config);

            foreach (var cs in toolSettings.Settings)
            {
                switch (cs.ID)
                {
                    case "PrintListingFile":
                    case "AssemblyCodeList":
                    case "ListInclude":
                    case "InlineAsm":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Additional Include Directories":
                        // Unlike most cases, this adds the include path even when it is empty, so
                        // the IncludePath node is always written and still gets merged with extra
                        // includes in ApplyToolchainSettings.
                        data.Add(path + "/Target51/C51/VariousControls/IncludePath", cs.CurrentValue);
                        break;

                    case "BrowseInformation":
                        s = cs.CurrentValue;
                        if (!String.IsNullOrEmpty(s))
                        {
                            // Convert.ToBoolean accepts "True" or "False" in any case and throws
                            // FormatException on other text; "True" becomes "1".
                            s = Convert.ToBoolean(s) ? "1" : "0";
                            data.Add(path + "/TargetCommonOption/BrowseInformation", s);
                        }
                        break;

                    case "GenerateDebugInfo":
                        s = cs.CurrentValue;
                        if (!String.IsNullOrEmpty(s))
                        {
                            string devPath = path + "/TargetCommonOption/DebugInformation";
                            if (Convert.ToBoolean(s))
                            {
                                // The indexer is used because the assembler helper may set the
                                // same DebugInformation key. A false value writes nothing, so once
                                // any tool enables debug info the value stays "1".
                                data[devPath] = "1";
                            }
                        }
                        break;

                    case "Preprocessor Definitions":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/Target51/C51/VariousControls/Define", s);
                        }
                        break;

                    case "FloatFuzzy":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/Target51/C51/Fuzzy", s);
                        }
                        break;

                    case "WarningLevel":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/Target51/C51/WarningLevel", s);
                        }
                        break;

                    case "IntPromote":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            s = Convert.ToBoolean(s) ? "1" : "0";
                            data.Add(path + "/Target51/C51/IntegerPromotion", s);
                        }
                        break;

                    case "OptimizationEmphasis":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            // Only a value equal to the Speed enum name gives "1"; Size or any
                            // other non-empty value gives "0".
                            s = (s == CyOptimizationLevel.Speed.ToString()) ? "1" : "0";
                            data.Add(path + "/Target51/C51/SizeSpeed", s);
                        }
                        break;

                    case "OptimizationLevel":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            // The optimization level is passed through as text, without mapping.
                            data.Add(path + "/Target51/C51/Optimize", s);
                        }
                        break;

                    case "ObjectAdvanced":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            s = Convert.ToBoolean(s) ? "1" : "0";
                            data.Add(path + "/Target51/C51/ACallAJmp", s);
                        }
                        break;

                    case "Command Line":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    default:
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
                }
            }
            // These four Target51 values are fixed and are written whatever the user's settings
            // say.
            data.Add(path + "/Target51/C51/UseInterruptVector", "0");
            data.Add(path + "/Target51/Target51Misc/useXB", "1");
            data.Add(path + "/Target51/Target51Misc/useXBS", "1");

            data.Add(path + "/Target51/Target51Misc/Moddp2", "1");
            // MODDP2 is added after the loop, so it always ends the compiler command line, while
            // the Moddp2 node is set to "1" as well.
            miscCompilerSettings.Add("MODDP2");

            {
                // Every collected fragment is joined into one command-line string by
                // MakeCommandLine, even when the list is empty.
                string miscSettings = CyProcess.MakeCommandLine(miscCompilerSettings);
                data.Add(path + "/Target51/C51/VariousControls/MiscControls", miscSettings);
            }
        }

        /// <summary>
        /// Same scheme for the A51 assembler under Target51/Ax51. Unlike the C51 compiler helper,
        /// it also appends the tool's DefaultArgs to the misc command line.
        /// </summary>
        private static void AddAssemblerSettingsC51(CyPrjMgmtProject proj, CyToolChainSettings creatorSettings, string config, Dictionary<string, string> data)
        {
            string s;
            List<string> miscCompilerSettings = new List<string>();
            string path = string.Format("//Target[TargetName='{0}']/TargetOption", config);
            
            var toolSettings = creatorSettings.AsmSettings;

            foreach (var cs in toolSettings.Settings)
            {
                switch (cs.ID)
                {
                    case "AssemblyConditionalList":
                    case "AssemblyMacroList":
                    case "PrintListingFile":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
             
                    case "Additional Include Directories":
                        s = cs.CurrentValue;
                        // Like the compiler's include path, this is added without an empty check.
                        data.Add(path + "/Target51/Ax51/VariousControls/IncludePath", s);
                        break;

                    case "AssemblyMacroExpansion":
                        s = cs.CurrentValue;
                        if (!String.IsNullOrEmpty(s))
                        {
                            // I don't know why the optopt file text for this is the exact opposite of the UI text
                            data.Add(path + "/Target51/Ax51/UseMpl", "0");
                            // A "True" setting therefore writes UseStandard "0", and "False"
                            // writes "1"; UseMpl is set to "0" in both cases.
                            s = Convert.ToBoolean(s) ? "0" : "1";
                            data.Add(path + "/Target51/Ax51/UseStandard", s);
                        }
                        break;

                    case "AssemblyGenDebugInfo":
                        s = cs.CurrentValue;
                        if (!String.IsNullOrEmpty(s))
                        {
                            string devPath = path + "/TargetCommonOption/DebugInformation";
                            if (Convert.ToBoolean(s))
                            {
                                // Shares the DebugInformation key with the compiler and linker
                                // helpers, hence the indexer rather than Add.
                                data[devPath] = "1";
                            }
                        }
                        break;

                    case "Preprocessor Definitions":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/Target51/Ax51/VariousControls/Define", s);
                        }
                        break;

                    case "Command Line":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    default:
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
                }
            }
            // DefaultArgs go after the per-setting fragments, so they come last on the command
            // line.
            miscCompilerSettings.AddRange(toolSettings.DefaultArgs);

            {
                string miscSettings = CyProcess.MakeCommandLine(miscCompilerSettings);
                data.Add(path + "/Target51/Ax51/VariousControls/MiscControls", miscSettings);

                // UseCase is fixed at "1" for every configuration.
                data.Add(path + "/Target51/Ax51/UseCase", "1");
            }
        }

        /// <summary>
        /// Builds the Lx51 linker values. Nearly every setting ends up in the Lx51 MiscControls
        /// command line, and only warning-related settings get their own nodes.
        /// </summary>
        private static void AddLinkerSettingsC51(CyPrjMgmtProject proj, CyToolChainSettings creatorSettings, string config, Dictionary<string, string> data)
        {
            string value = string.Empty;
            List<string> miscCompilerSettings = new List<string>();
            var toolSettings = creatorSettings.LinkSettings;
            string path = string.Format("//Target[TargetName='{0}']/TargetOption", config);

            foreach (var cs in toolSettings.Settings)
            {
                switch (cs.ID)
                {
                    case "Additional Link Files":
                    case "CrossRef":
                    case "GenMemoryMap":
                    case "GenerateCodeListing":
                    case "Recursions":
                    case "RemoveUnused":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "PrintMapFile":
                        value = cs.CurrentValue;
                        break;

                    case "DisableUnrefWarnings":
                        value = cs.CurrentValue;
                        // A true value disables warning number 16, and false writes an empty
                        // string. The key is added either way; a null value converts to false,
                        // while an empty string throws.
                        value = Convert.ToBoolean(value) ? "16" : string.Empty;
                        data.Add(path + "/Target51/Lx51/DisableWarningNumbers", value);
                        break;

                    case "WarningLevel":
                        value = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(value))
                        {
                            // The linker warning level goes to its own Lx51 node; an empty value
                            // writes nothing.
                            data.Add(path + "/Target51/Lx51/WarningLevel", value);
                        }
                        break;

                    case "GenDebugLines":
                    case "GenDebugPublicSyms":
                    case "GenDebugLocalSyms":
                    case "SymbolTypeInfoInOutput":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Command Line":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    default:
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
                }
            }

            {
                // No DefaultArgs are appended here; only the fragments collected in the loop form
                // the Lx51 MiscControls value.
                string miscSettings = CyProcess.MakeCommandLine(miscCompilerSettings);
                data.Add(path + "/Target51/Lx51/MiscControls", miscSettings);
            }
        }
        // MDK *******************************

        private static void AddCompilerSettingsMDK(CyPrjMgmtProject proj, CyToolChainSettings creatorSettings, string config, Dictionary<string, string> data)
        {
            string s;
            List<string> miscCompilerSettings = new List<string>();
            var toolSettings = creatorSettings.CompileSettings;
            string path = string.Format("//Target[TargetName='{0}']/TargetOption", config);

            foreach (var cs in toolSettings.Settings)
            {
                switch (cs.ID)
                {
                    case "Strict Compilation":
                    case "Generate List Files":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Additional Include Directories":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/TargetArmAds/Cads/VariousControls/IncludePath", s);
                        }
                        break;

                    case "Generate Debugging Information":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            string devPath = path + "/TargetCommonOption/DebugInformation";
                            if (Convert.ToBoolean(s))
                            {
                                data[devPath] = "1";
                            }
                        }
                        break;

                    case "Preprocessor Definitions":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/TargetArmAds/Cads/VariousControls/Define", s);
                        }
                        break;

                    case "Default Char Unsigned":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            // The value is inverted: "Default Char Unsigned" = "True" writes
                            // PlainCh "0", and "False" writes "1".
                            s = Convert.ToBoolean(s) ? "0" : "1";
                            data.Add(path + "/TargetArmAds/Cads/PlainCh", s);
                        }
                        break;

                    case "Inline Functions":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Optimization Level":
                        s = cs.CurrentValue;
                        // None gives Optim "1" / oTime "0", Size gives "1" / "1" and Speed gives
                        // "4" / "0". Any other value writes neither key.
                        if (s == CyOptimizationLevel.None.ToString())
                        {
                            data.Add(path + "/TargetArmAds/Cads/Optim", "1");
                            data.Add(path + "/TargetArmAds/Cads/oTime", "0");
                        }
                        else if (s == CyOptimizationLevel.Size.ToString())
                        {
                            data.Add(path + "/TargetArmAds/Cads/Optim", "1");
                            data.Add(path + "/TargetArmAds/Cads/oTime", "1");
                        }
                        else if (s == CyOptimizationLevel.Speed.ToString())
                        {
                            data.Add(path + "/TargetArmAds/Cads/Optim", "4");
                            data.Add(path + "/TargetArmAds/Cads/oTime", "0");
                        }
                        break;


                    case "Split Sections":
                        s = cs.CurrentValue;
                        // There is no empty check here: a null value becomes "0", and an empty or
                        // non-boolean string makes Convert.ToBoolean throw.
                        s = Convert.ToBoolean(s) ? "1" : "0";
                        data.Add(path + "/TargetArmAds/Cads/OneElfS", s);
                        break;

                    case "Command Line":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    default:
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
                }
            }

            // Default arguments are appended after all per-setting fragments.
            miscCompilerSettings.AddRange(toolSettings.DefaultArgs);

            {
                string miscSettings = CyProcess.MakeCommandLine(miscCompilerSettings);
                data.Add(path + "/TargetArmAds/Cads/VariousControls/MiscControls", miscSettings);
            }
        }

        /// <summary>
        /// Maps MDK assembler settings onto TargetArmAds/Aads nodes, and list-file generation onto
        /// ArmAdsMisc/AdsALst.
        /// </summary>
        private static void AddAssemblerSettingsMDK(CyPrjMgmtProject proj, CyToolChainSettings creatorSettings, string config, Dictionary<string, string> data)
        {
            string s;
            List<string> miscCompilerSettings = new List<string>();
            var toolSettings = creatorSettings.AsmSettings;
            string path = string.Format("//Target[TargetName='{0}']/TargetOption", config);

            foreach (var cs in toolSettings.Settings)
            {
                switch (cs.ID)
                {
                    case "Suppress Warnings":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Additional Include Directories":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/TargetArmAds/Aads/VariousControls/IncludePath", s);
                        }
                        break;

                    case "Generate Debugging Information":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            string devPath = path + "/TargetCommonOption/DebugInformation";
                            if (Convert.ToBoolean(s))
                            {
                                // Same shared DebugInformation key as the compiler helper, set
                                // through the indexer so the second write does not throw.
                                data[devPath] = "1";
                            }
                        }
                        break;

                    case "Generate List Files":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            s = Convert.ToBoolean(s) ? "1" : "0";
                            data.Add(path + "/TargetArmAds/ArmAdsMisc/AdsALst", s);
                        }
                        break;

                    case "Command Line":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    default:
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
                }
            }

            // As with the compiler, DefaultArgs close the assembler command line.
            miscCompilerSettings.AddRange(toolSettings.DefaultArgs);

            {
                string miscSettings = CyProcess.MakeCommandLine(miscCompilerSettings);
                data.Add(path + "/TargetArmAds/Aads/VariousControls/MiscControls", miscSettings);
            }
        }

        /// <summary>
        /// Maps MDK linker settings onto TargetArmAds/LDads and ArmAdsMisc nodes; linkerScript
        /// comes from GetToolchainSettings rather than from the setting's own value.
        /// </summary>
        private static void AddLinkerSettingsMDK(CyPrjMgmtProject proj, string linkerScript, CyToolChainSettings creatorSettings, string config, Dictionary<string, string> data)
        {
            string s;
            List<string> miscCompilerSettings = new List<string>();
            var toolSettings = creatorSettings.LinkSettings;
            string path = string.Format("//Target[TargetName='{0}']/TargetOption", config);

            foreach (var cs in toolSettings.Settings)
            {
                switch (cs.ID)
                {
                    case "Additional Libraries":
                    case "Additional Library Directories":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Generate Debugging Information":
                        s = cs.CurrentValue;
                        string devPath = path + "/TargetCommonOption/DebugInformation";
                        // Without an empty check, a null value reads as false and leaves the key
                        // untouched, while an empty string throws.
                        if (Convert.ToBoolean(s))
                        {
                            data[devPath] = "1";
                        }
                        break;

                    case "Generate Map File":
                        s = cs.CurrentValue;
                        // One boolean drives both the listing and the map flags, so AdsLLst and
                        // AdsLmap always hold the same value.
                        s = Convert.ToBoolean(s) ? "1" : "0";
                        data.Add(path + "/TargetArmAds/ArmAdsMisc/AdsLLst", s);
                        data.Add(path + "/TargetArmAds/ArmAdsMisc/AdsLmap", s);
                        break;

                    case "Use Default Libs":
                        s = cs.CurrentValue;
                        // Inverted: using the default libraries ("True") writes noStLib "0".
                        s = Convert.ToBoolean(s) ? "0" : "1";
                        data.Add(path + "/TargetArmAds/LDads/noStLib", s);
                        break;

                    case "Custom Linker Script":
                        // The scatter file is always the resolved linker script path, whatever
                        // value the "Custom Linker Script" setting holds.
                        data.Add(path + "/TargetArmAds/LDads/ScatterFile", linkerScript);
                        break;

                    case "Command Line":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    default:
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
                }
            }

            miscCompilerSettings.AddRange(toolSettings.DefaultArgs);

            {
                string miscSettings = CyProcess.MakeCommandLine(miscCompilerSettings);
                // This key is LDads/Misc rather than VariousControls/MiscControls like the
                // compiler and assembler keys.
                data.Add(path + "/TargetArmAds/LDads/Misc", miscSettings);
            }
        }

        /// <summary>
        /// Maps GCC compiler settings onto TargetArm/Carm nodes and puts the rest into the Carm
        /// MiscControls line; no DefaultArgs are appended for this tool.
        /// </summary>
        private static void AddCompilerSettingsGCC(CyPrjMgmtProject proj, CyToolChainSettings creatorSettings, string config, Dictionary<string, string> data)
        {
            string s;
            List<string> miscCompilerSettings = new List<string>();
            var toolSettings = creatorSettings.CompileSettings;
            string path = string.Format("//Target[TargetName='{0}']/TargetOption", config);

            foreach (var cs in toolSettings.Settings)
            {
                switch (cs.ID)
                {
                    case "Additional Include Directories":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/TargetArm/Carm/VariousControls/IncludePath", s);
                        }
                        break;

                    case "Default Char Unsigned":
                    case "Pedantic Compilation":
                    case "Warnings as Errors":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Warning Level":
                        s = cs.CurrentValue;
                        // "None" gives wLevel "0" and "Low" gives "1"; any other value, null and
                        // empty included, gives "2", so this key is always written.
                        if (s == "None")
                        {
                            data.Add(path + "/TargetArm/Carm/wLevel", "0");
                        }
                        else if (s == "Low")
                        {
                            data.Add(path + "/TargetArm/Carm/wLevel", "1");
                        }
                        else
                        {
                            data.Add(path + "/TargetArm/Carm/wLevel", "2");
                        }
                        break;

                    case "Generate Debugging Information":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            string devPath = path + "/TargetCommonOption/DebugInformation";
                            if (Convert.ToBoolean(s))
                            {
                                data[devPath] = "1";
                            }
                        }
                        break;

                    case "Preprocessor Definitions":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/TargetArm/Carm/VariousControls/Define", s);
                        }
                        break;

                    case "Create Listing File":
                        var cmds = new List<string>();
                        // If the setting yields no command-line fragment, nothing is added.
                        // Otherwise only the first fragment is kept, after its path is rewritten
                        // on the next lines.
                        var cmdLineTemp = new List<string>(cs.GetCommandLine(proj));
                        if (cmdLineTemp.Count > 0)
                        {
                            cmds.AddRange(cs.GetCommandLine(proj));
                            // The output placeholder becomes a folder under ARM-GNU, the same name
                            // GetToolchainOutputDir returns for GCC: for "Debug",
                            // "${OutputDir}\${CompileFile}" turns into ".\ARM-GNU\Debug\*".
                            s = cmds[0].Replace(@"${OutputDir}\${CompileFile}", @".\ARM-GNU\" + config + @"\*");
                            miscCompilerSettings.Add(s);
                        }
                        break;

                    case "Optimization Level":
                        s = cs.CurrentValue;
                        string val;
                        // Size maps to Optim "4" and Speed to "3"; every other value, None
                        // included, maps to "1", so the key is always written.
                        if (s == CyOptimizationLevel.Size.ToString())
                        {
                            val = "4";
                        }
                        else if (s == CyOptimizationLevel.Speed.ToString())
                        {
                            val = "3";
                        }
                        else
                        {
                            val = "1";
                        }
                        data.Add(path + "/TargetArm/Carm/Optim", val);
                        break;

                    case "Inline Functions":
                    case "Remove Unused Functions":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Struct Return Method":
                    case "Verbose Asm":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;


                    case "Command Line":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    // for now we accept common misc. settings that we know about and 
                    // blast anything that we don't understand in the common misc. 
                    // section in the UI. This is the bext solution we can come up 
                    // with until uVision supports invoking GCC exactly as Creator does. 
                    default:
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
                }
            }

            {
                // The Carm MiscControls value holds only the fragments gathered in this loop.
                string miscSettings = CyProcess.MakeCommandLine(miscCompilerSettings);
                data.Add(path + "/TargetArm/Carm/VariousControls/MiscControls", miscSettings);
            }
        }

        /// <summary>
        /// Maps GCC assembler settings onto TargetArm/Aarm nodes, and the listing flag onto
        /// ArmMisc/asLst.
        /// </summary>
        private static void AddAssemblerSettingsGCC(CyPrjMgmtProject proj, CyToolChainSettings creatorSettings, string config, Dictionary<string, string> data)
        {
            string s;
            List<string> miscCompilerSettings = new List<string>();
            var toolSettings = creatorSettings.AsmSettings;
            string path = string.Format("//Target[TargetName='{0}']/TargetOption", config);

            foreach (var cs in toolSettings.Settings)
            {
                switch (cs.ID)
                {
                    case "Additional Include Directories":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/TargetArm/Aarm/VariousControls/IncludePath", s);
                        }
                        break;

                    case "Suppress Warnings":
                    case "Join Data and Text Sections":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Generate Debugging Information":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            string devPath = path + "/TargetCommonOption/DebugInformation";
                            if (Convert.ToBoolean(s))
                            {
                                // The indexer again avoids a duplicate-key exception, since the
                                // compiler and linker helpers may set the same DebugInformation
                                // key.
                                data[devPath] = "1";
                            }
                        }
                        break;

                    case "Create Listing File":
                        s = cs.CurrentValue;
                        if (!string.IsNullOrEmpty(s))
                        {
                            s = Convert.ToBoolean(s) ? "1" : "0";
                            // A "True" setting gives asLst "1"; an empty value writes nothing.
                            data.Add(path + "/TargetArm/ArmMisc/asLst", s);
                        }
                        break;

                    case "Command Line":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    // for now we accept common misc. settings that we know about and 
                    // blast anything that we don't understand in the common misc. 
                    // section in the UI. This is the bext solution we can come up 
                    // with until uVision supports invoking GCC exactly as Creator does. 
                    default:
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
                }
            }

            {
                // As with the GCC compiler, no DefaultArgs are appended to the assembler command
                // line.
                string miscSettings = CyProcess.MakeCommandLine(miscCompilerSettings);
                data.Add(path + "/TargetArm/Aarm/VariousControls/MiscControls", miscSettings);
            }
        }

        /// <summary>
        /// Maps GCC linker settings onto TargetArm/LDarm and ArmMisc nodes. Libraries and library
        /// directories get their own nodes here, whereas the MDK linker puts them on the command
        /// line.
        /// </summary>
        private static void AddLinkerSettingsGCC(CyPrjMgmtProject proj, string linkerScript, CyToolChainSettings creatorSettings, string config, Dictionary<string, string> data)
        {
            string s;
            List<string> miscCompilerSettings = new List<string>();
            var toolSettings = creatorSettings.LinkSettings;
            string path = string.Format("//Target[TargetName='{0}']/TargetOption", config);

            foreach (var cs in toolSettings.Settings)
            {
                switch (cs.ID)
                {
                    case "Additional Link Files":
                    case "Remove Unused Functions":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    case "Additional Libraries":
                        s = cs.CurrentValue;
                        if (!String.IsNullOrEmpty(s))
                        {
                            // The library list is copied as text into IncludeLibs, and an empty
                            // value writes nothing.
                            data.Add(path + "/TargetArm/LDarm/IncludeLibs", s);
                        }
                        break;

                    case "Additional Library Directories":
                        s = cs.CurrentValue;
                        if (!String.IsNullOrEmpty(s))
                        {
                            data.Add(path + "/TargetArm/LDarm/IncludeDir", s);
                        }
                        break;

                    case "Generate Map File":
                        s = cs.CurrentValue;
                        // A null value gives "0", and an empty or non-boolean string throws in
                        // Convert.ToBoolean.
                        s = Convert.ToBoolean(s) ? "1" : "0";
                        data.Add(path + "/TargetArm/ArmMisc/ldLst", s);
                        break;

                    case "Use Default Libs":
                        s = cs.CurrentValue;
                        // Inverted like the MDK flag: default libraries on ("True") means noStLib
                        // "0".
                        s = Convert.ToBoolean(s) ? "0" : "1";
                        data.Add(path + "/TargetArm/LDarm/noStLib", s);
                        break;

                    case "Custom Linker Script":
                        // As in the MDK linker, the ScatterFile value is the resolved linker
                        // script path and not the setting's value.
                        data.Add(path + "/TargetArm/LDarm/ScatterFile", linkerScript);
                        break;

                    case "Command Line":
                    // The nano-lib choice has no node of its own, so its fragment goes on the
                    // command line in LDarm/Misc.
                    case "Use Nano Lib":
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;

                    default:
                        miscCompilerSettings.AddRange(cs.GetCommandLine(proj));
                        break;
                }
            }

            {
                string miscSettings = CyProcess.MakeCommandLine(miscCompilerSettings);
                data.Add(path + "/TargetArm/LDarm/Misc", miscSettings);
            }
        }

        /// <summary>
        /// Writes every value from every configuration into the document nodes its XPath key
        /// selects, and returns true if at least one node's text changed.
        /// </summary>
        internal static bool ApplyToolchainSettings(string additionalIncludes, XmlDocument document, Dictionary<string, Dictionary<string, string>> toolchainSettings)
        {
            bool changed = false;

            foreach (var dict in toolchainSettings)
            {
                foreach (var item in dict.Value)
                {
                    // A key that selects no node is skipped without error, and a key that selects
                    // several nodes sets them all to the same text.
                    var values = document.SelectNodes(item.Key);

                    foreach (XmlNode node in values)
                    {
                        string s = item.Value;
                        if (item.Key.EndsWith("/IncludePath"))
                        {
                            // Any key ending in /IncludePath is merged with additionalIncludes as
                            // a ';'-separated list, so extra include directories reach every
                            // compiler and assembler include node.
                            s = CombineStringLists(additionalIncludes, item.Value, ';');
                        }
                        // Writing only when the text differs keeps the return value meaningful: a
                        // document that already holds every value comes back unchanged, and the
                        // method returns false.
                        if (node.InnerText != s)
                        {
                            node.InnerText = s;
                            changed = true;
                        }
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Splits the project's generated files into ordinary sources and startup code by display
        /// name; both lists hold VirtualName values.
        /// </summary>
        internal static CyErr GetProjectGeneratedFiles(CyPrjMgmtProjectPrivoNoExe project, Guid toolchainId, out List<string> sources, out List<string> startCode)
        {
            CyErr err = CyErr.Ok;
            sources = new List<string>();
            startCode = new List<string>();

            IEnumerable<CyPrjMgmtFile> files = project.GetGeneratedFiles();

            CyRsltOrErr<CyPdscAcceptedFiles> pdlRslt = null;
            // The startup-group PDL lookup runs only for devices that use driver-style APIs;
            // otherwise pdlRslt stays null and only the fixed names below mark startup files.
            if (CyDcUtils.UsesDriverStyleApis(project.SelectedDevice))
            {
                pdlRslt = CyPdlMgr.GetPdlFilesForFilter(project.PdlPath, project.SelectedDevice, new KeyValuePair<string, string>("Cgroup", "Startup"));
            }

            // Startup files are collected separately from the regular sources.
            foreach (var file in files)
            {
                bool add = true;
                bool addToStarts = false;

                // Hidden files are skipped before any other test, so they land in neither list.
                if (file.Hidden)
                {
                    // don't include .h or .lib
                    add = false;
                    continue;
                }

                // A file counts as startup code if it has one of the four fixed names or if its
                // display name equals the file name of any startup file the PDL lookup returned.
                // The comparison is exact and case-sensitive, and a failed lookup falls back to
                // the fixed names alone.
                if (file.DisplayName == "KeilStart.a51" || 
                    file.DisplayName == "Cm3Start.c" || 
                    file.DisplayName == "Cm0Start.c" ||
                    file.DisplayName == "Cm0plusStart.c" ||
                    (pdlRslt != null && pdlRslt.IsOk && 
                        // we got the startup file(s) from the Pdl we don't need to generate them
                        pdlRslt.Value.Files.Any(item => Path.GetFileName(item.Item1) == file.DisplayName)))
                {
                    add = false;
                    addToStarts = true;
                }

                // The boot assembly file is chosen by toolchain: CyBootAsmRv.s is kept only for
                // the generic MDK toolchain and CyBootAsmGnu.s only for the others. For a GCC
                // project, CyBootAsmRv.s is dropped and CyBootAsmGnu.s stays.
                if (file.DisplayName == "CyBootAsmRv.s" && toolchainId != CyToolchainMgr.TOOLCHAIN_GUID_ARM_MDK_GENERIC)
                {
                    add = false;
                }
                else if (file.DisplayName == "CyBootAsmGnu.s" && toolchainId == CyToolchainMgr.TOOLCHAIN_GUID_ARM_MDK_GENERIC)
                {
                    add = false;
                }

                // The startup test and the boot-file test only ever clear add, so a startup file
                // never also appears in sources.
                if (add)
                {
                    sources.Add(file.VirtualName);
                }
                if (addToStarts)
                {
                    startCode.Add(file.VirtualName);
                }
            }

            // err is never reassigned, so the result is CyErr.Ok and the real output is in the two
            // lists.
            return err;
        }

        /// <summary>
        /// Reads which toolchain an existing uVision project targets, using the same three folder
        /// names GetToolchainOutputDir produces.
        /// </summary>
        internal static CyBaseToolchain CheckUVisionPrjToolChain(XmlDocument prjDocument)
        {
            // GCC is the fallback when the document is null, has no ToolsetName node, or holds a
            // name other than the three below.
            CyBaseToolchain baseTC = CyBaseToolchain.GCC;
            if (prjDocument != null)
            {
                // "//ToolsetName" matches anywhere in the document, and only the first such node
                // is read.
                var node = prjDocument.SelectSingleNode("//ToolsetName");
                if (node != null)
                {
                    switch (node.InnerText)
                    {
                        case "MCS-51":
                            baseTC = CyBaseToolchain.C51;
                            break;
                        case "ARM-GNU":
                            baseTC = CyBaseToolchain.GCC;
                            break;
                        case "ARM-ADS":
                            baseTC = CyBaseToolchain.MDK;
                            break;
                    }
                }
            }
            return baseTC;
        }
    }
}
