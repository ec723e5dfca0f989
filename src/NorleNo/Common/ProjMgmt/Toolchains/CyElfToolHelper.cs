/*
 * Runs a project's post-build step through cyelftool.exe. PostBuild derives one or two output ELF
 * paths from the project's suffixes, skips all work when the hex file is already newer than every
 * output, and otherwise picks a list of argument lists by build variation. Each list is a separate
 * cyelftool invocation, and a size report is appended last; CallCyElfTool queues them in order on
 * one spawner and runs them through the caller's startBuild. Output lines pass through
 * ElfToolSizeParser, which turns the size report into a usage message, while the Create helpers
 * build arguments from the selected device's flash and EEPROM geometry and the project's
 * bootloader settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public static class CyElfToolHelper
    {
        /// <summary>
        /// Option names passed to cyelftool; each is followed by its value as a separate argument,
        /// for example --flash_row_size and then the row size.
        /// </summary>
        private const string FlashSizeParameter = "--flash_size";
        private const string FlashRowSizeParameter = "--flash_row_size";
        private const string FlashPadding = "--padding";
        /// <summary>
        /// Value passed after --padding, only for devices that CyDcUtils.IsFM reports as FM.
        /// </summary>
        private const string FlashFmPadding = "0xFF";
        private const string FlashArraySizeParameter = "--flash_array_size";
        private const string EEStartArrayParameter = "--ee_array";
        private const string EERowSizeParameter = "--ee_row_size";
        private const string EEArraySizeParameter = "--ee_array_size";
        private const string SizeVarNameParameter = "--size_var_name";
        private const string ChecksumVarNameParameter = "--checksum_var_name";
        #region Building

        
        /// <summary>
        /// Precondition: elfFile must contain a '.', since LastIndexOf returning -1 makes Substring
        /// throw. createSpawner and startBuild come from the caller, so this method only decides
        /// which cyelftool commands to run. It returns Succeeded without spawning anything when the
        /// hex file is up to date.
        /// </summary>
        internal static CyBuildStatus PostBuild(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context, string elfFile, Func<CyCmdSpawner> createSpawner, Func<CyCmdSpawner, CyBuildManager.CyLineParser, CyBuildStatus> startBuild)
        {
            var status = CyBuildStatus.Failed;

            var ext = Path.GetExtension(elfFile);
            // The hex sits beside the main ELF with the same base name: for out/App.elf it is
            // out/App.hex. The freshness check and the merge commands use this file.
            var hexFile = Path.ChangeExtension(elfFile, ".hex");

            var outputFiles = new List<string>();
            // Each output suffix goes before the extension: base out/App, suffix S and extension
            // .elf give out/App + S + .elf. One output selects the single-image paths below, and
            // two select the merging paths.
            var basePath = elfFile.Substring(0, elfFile.LastIndexOf("."));
            foreach (var outputSuffix in CyToolchainBase.GetOutFileSuffixes(proj))
            {
                var outFile = basePath + outputSuffix + ext;
                outputFiles.Add(outFile);
            }

            // Only one or two outputs are handled; zero or more than two returns Failed before any
            // command is built.
            if (outputFiles.Count != 2 && outputFiles.Count != 1) // bootloader, bootloadable
            {
                return CyBuildStatus.Failed; // invalid build variation
            }

            // The hex is compared against every derived output, not just elfFile, so a single
            // newer output forces the whole command list to rerun.
            if (!CheckHexUpToDate(hexFile, outputFiles))
            {
                // This is an unfortunate hack needed by the various generic toolchains to get the output dir
                // to be correct for bootloader management. Why? The concept is silly but the amount of work 
                // needed to fix it correctly is perhaps too much just now.
                var genericName = proj.GetCurrentToolchain().GenericName; 
                var outputDir = proj.GetCurrentToolchain().GetExpandedOutputDir(proj, context, string.Empty);
                // The MDK branch of CreateCodeSharingExportCmds joins outputDir and file names by
                // plain concatenation, so the trailing backslash is needed there; the GCC branch
                // inserts its own separator.
                if (genericName == "ARM MDK Generic")
                {
                    outputDir += "\\";
                }
                
                List<List<string>> postBuildCmds;
                // Standard and the bootloader-like variations use only outputFiles[0]. Loadable
                // chooses the single or the merged path from the output count.
                // LoadableAndBootloader gets all outputs and merges them when there are two.
                switch (proj.BuildVariation)
                {
                    case DralaLixProjectVariation.Standard:
                        postBuildCmds = CreateStandardPostBuildCmds(proj, outputFiles[0]);
                        break;
                    case DralaLixProjectVariation.Bootloader:
                    case DralaLixProjectVariation.MultiAppBootloader:
                    case DralaLixProjectVariation.Launcher:
                        postBuildCmds = CreateBootloaderPostBuildCmds(proj, genericName, outputDir, outputFiles[0]);
                        break;
                    case DralaLixProjectVariation.Loadable:
                        if (outputFiles.Count == 1)
                        {
                            postBuildCmds = CreateSingleAppLoadablePostBuildCmds(proj, elfFile);
                        }
                        else
                        {
                            postBuildCmds = CreateMultiAppLoadablePostBuildCmds(proj, hexFile, outputFiles[0], outputFiles[1]);
                        }
                        break;
                    case DralaLixProjectVariation.LoadableAndBootloader:
                        postBuildCmds = CreateLoadableAndBootloaderPostBuildCmds(proj, genericName, outputDir, hexFile, outputFiles.ToArray());
                        break;
                    default:
                        postBuildCmds = new List<List<string>>();
                        status = CyBuildStatus.Failed;
                        break;
                }
                // The size report reads outputFiles[0], and its output line is what
                // ElfToolSizeParser converts into the usage message.
                postBuildCmds.Add(CreateElfToolSizeCmdArgs(outputFiles[0])); // Always run the size command last so that output is consistent
                // Whatever list was built, even the empty one from the default case plus the size
                // command, is run here, and its status is returned.
                status = CallCyElfTool(proj, context, elfFile, createSpawner, startBuild, postBuildCmds);
            }
            else
            {
                // do nothing-the hex file is more recent than the main elf file, so nothing more needs to be done
                status = CyBuildStatus.Succeeded;
            }
            return status;
        }

        /// <summary>
        /// All commands go on one spawner created here, in list order, each as a separate
        /// cyelftool.exe run. startBuild executes them, and its status is returned unchanged on
        /// normal completion. On a thread abort, the hex file is deleted and Canceled is returned.
        /// On any other exception, the error is written to the build status writer and reported as
        /// a build error against the project; the hex file is then deleted and Failed is returned.
        /// </summary>
        private static CyBuildStatus CallCyElfTool(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context, string elfFile, Func<CyCmdSpawner> createSpawner, Func<CyCmdSpawner, CyBuildManager.CyLineParser, CyBuildStatus> startBuild, IEnumerable<List<string>> runCommands)
        {
            var status = CyBuildStatus.Failed;
            var hexFile = Path.ChangeExtension(elfFile, ".hex");

            CyBuildStatus elfToolStatus;
            try
            {
                var cyElfToolSpawner = createSpawner();
                foreach (var command in runCommands)
                {
                    cyElfToolSpawner.AddCommand("cyelftool.exe", command);
                }

                // The parser lambda captures proj and context so each output line can be turned
                // into a usage message for this project.
                elfToolStatus = startBuild(cyElfToolSpawner, (string line, out List<CyDocLoc> locs) => ElfToolSizeParser(line, proj, context, out locs));
            }
            catch (System.Threading.ThreadAbortException)
            {
                status = CyBuildStatus.Canceled;
                if (status != CyBuildStatus.Succeeded)
                {
                    CyFile.Delete(hexFile);
                }
                return status;
            }
            catch (Exception e)
            {
                status = CyBuildStatus.Failed;
                CyPrjMgr.BuildStsMsgWriter.WriteLine(string.Format("{0} {1}", CyPrjMgmtResource.ErrorTag, e));
                NorleNo.Common.ProjMgmt.prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, new CyDocLoc[] { }, e.Message);
                if (status != CyBuildStatus.Succeeded)
                {
                    CyFile.Delete(hexFile);
                }
                return status;
            }
            return elfToolStatus;
        }
        #endregion

        #region Postprocessing
        /// <summary>
        /// Returns true only when the hex file exists and no ELF is newer than it. Equal timestamps
        /// count as up to date. If the hex file can't be read, the result is false. If any ELF
        /// can't be read, the result is false.
        /// </summary>
        private static bool CheckHexUpToDate(string hexFile, IEnumerable<string> elfFiles)
        {
            var hexFileModifiedTime = new DateTime();
            // An empty ELF list leaves this false, which forces a rebuild. Example: a hex written
            // at 10:00 with ELFs at 09:59 and 10:00 gives true, while an ELF at 10:01 sets false
            // and stops the loop.
            bool buildStatus = false;

            var retErr = CyFile.GetLastWriteTimeUtc(hexFile, out hexFileModifiedTime);
            if (retErr.IsOK)
            {
                foreach (var elfFile in elfFiles)
                {
                    var elfFileModifiedTime = new DateTime();
                    retErr = CyFile.GetLastWriteTimeUtc(elfFile, out elfFileModifiedTime);
                    if (retErr.IsOK)
                    {
                        if (elfFileModifiedTime.CompareTo(hexFileModifiedTime) <= 0)
                        {
                            buildStatus = true;
                        }
                        else
                        {
                            buildStatus = false;
                            break;
                        }
                    }
                    else
                    {
                        buildStatus = false;
                        break;
                    }
                }
            }
            return buildStatus;
        }

        static string ElfToolSizeParser(string line, CyPrjMgmtProject proj, CyBuildContext context, out List<CyDocLoc> locs)
        {
            string message;
            // Matches only lines that begin with decimal counts for code:, sram: and bootloader:,
            // each separated by one whitespace character, for example code:1024 sram:256
            // bootloader:0. Anything after the bootloader number is ignored.
            Match m = Regex.Match(line, @"^code:(?<flash>[0-9]+)\ssram:(?<sram>[0-9]+)\sbootloader:(?<bl>[0-9]+)");
            if (m.Success)
            {
                long flashSize;
                // The groups hold only digits, so TryParse fails only on overflow, which leaves
                // the value at 0.
                Int64.TryParse(m.Groups["flash"].Value, out flashSize);

                long sramSize;
                Int64.TryParse(m.Groups["sram"].Value, out sramSize);

                long bootloaderSize;
                Int64.TryParse(m.Groups["bl"].Value, out bootloaderSize);

                // Arguments go in the order flash, bootloader, sram, so the example above passes
                // 1024, 0, 256.
                message = CyToolchainBase.CreateUsageMessage(proj, context, flashSize, bootloaderSize, sramSize);
            }
            else
            {
                // Lines that are not the size report pass through unchanged.
                message = line;
            }
            // No document locations are ever reported, so the list is always empty.
            locs = new List<CyDocLoc>();
            return message;
        }

        /// <summary>
        /// Standard builds get only a checksum command (-C) with the device's flash geometry.
        /// </summary>
        internal static List<List<string>> CreateStandardPostBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            var ret = new List<List<string>>();
            ret.Add(CreateElfToolCheckSumCmdArgs(proj, elfFile));
            return ret;
        }

        /// <summary>
        /// The bootloader patch (-P) is queued first, followed by any code-sharing export commands,
        /// which act on the same ELF.
        /// </summary>
        internal static List<List<string>> CreateBootloaderPostBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string toolchainName, string outputDir, string elfFile)
        {
            var ret = new List<List<string>>();
            ret.Add(CreateElfToolPatchBootloaderCmdArgs(proj, elfFile));
            ret.AddRange(CreateCodeSharingExportCmds(proj, toolchainName, outputDir, elfFile));
            return ret;
        }

        internal static List<List<string>> CreateSingleAppLoadablePostBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            return new List<List<string>>()
            {
                CreateElfToolBuildCmdArgs(proj, elfFile)
            };
        }

        /// <summary>
        /// Each ELF is built (-B), and then both are merged into hexFile (-M); the merge is queued
        /// after both builds.
        /// </summary>
        internal static List<List<string>> CreateMultiAppLoadablePostBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string hexFile, string elfFile1, string elfFile2)
        {
            return new List<List<string>>()
            { 
                CreateElfToolBuildCmdArgs(proj, elfFile1),
                CreateElfToolBuildCmdArgs(proj, elfFile2),			
                CreateElfToolMergeCmdArgs(proj, elfFile1, elfFile2, hexFile)
            };
        }

        /// <summary>
        /// Reads the bootloader settings for this project's virtual directory; when the copier is
        /// enabled, only the first ELF is built with --offset. With two ELFs, the second is built
        /// and both are merged into hexFile; with one, no merge runs. elfFiles needs at least one
        /// entry, because elfFiles[0] is read unconditionally. Code-sharing exports are made from
        /// the first ELF.
        /// </summary>
        internal static List<List<string>> CreateLoadableAndBootloaderPostBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string toolchainName, string outputDir, string hexFile, params string[] elfFiles)
        {
            CyBootloadableBuildData bootloadableBuildData;
            proj.GetBootloadableData(out bootloadableBuildData);
            CyBootloaderData bootloaderData = bootloadableBuildData.GetBootloaderData(proj.VirtualDirectoryName);
            bool copieable = bootloaderData.CopierEnabled;

            string elfFile1 = elfFiles[0];

            var ret = new List<List<string>>();
            ret.Add(CreateElfToolBuildCmdArgs(proj, elfFile1, copieable));

            if (elfFiles.Length == 2)
            {
                string elfFile2 = elfFiles[1];
                ret.Add(CreateElfToolBuildCmdArgs(proj, elfFile2));
                ret.Add(CreateElfToolMergeCmdArgs(proj, elfFile1, elfFile2, hexFile));
            }

            ret.AddRange(CreateCodeSharingExportCmds(proj, toolchainName, outputDir, elfFile1));
            return ret;
        }

        /// <summary>
        /// Produces a single extract-bootloader (-E) command with the same flash and EEPROM
        /// geometry that the build command uses.
        /// </summary>
        internal static List<List<string>> CreateLoadablePreBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            return new List<List<string>>() 
            { 
                CreateElfToolExtractBootloaderCmdArgs(proj, elfFile) 
            };
        }

        /// <summary>
        /// Returns an empty list unless the project exports code and the toolchain is the GCC or
        /// MDK generic one; any other name, IAR included, adds nothing. GCC writes a .ld linker
        /// import, and MDK writes a .scat import, applying -A to both the scatter file and
        /// exported_symbols.obj.
        /// </summary>
        internal static List<List<string>> CreateCodeSharingExportCmds(CyPrjMgmtProjectPrivoNoExe proj, string toolchainName, string outputDir, string elfFile)
        {
            var ret = new List<List<string>>();
            if (proj.IsExportingCode())
            {
                if (toolchainName == "ARM GCC Generic")
                {
                    string outputFile = outputDir + CyPathUtil.PathDirSeperator + "cycodeshareimport.ld";
                    ret.Add(CreateElfToolGenerateCodeShareProvidesArgs(proj, elfFile, outputFile, toolchainName));
 
                    // renamed_symbols.txt is generated when "cyelftool -R ..." is run.
                    // This needs to run after the "cyelftool -R ..." above.
                    ret.Add(CreateElfToolRenameSymbolCmdArgs(proj, outputFile));
                }
 
                if (toolchainName == "ARM MDK Generic")
                {
                    // For MDK, outputDir already ends with a backslash added in PostBuild, so no
                    // separator is inserted here.
                    string outputFile = outputDir + "cycodeshareimport.scat";
                    string objFile = outputDir + "exported_symbols.obj";
                    
                    // This needs to run before cyelftool -A to produce the renamed_symbols.txt file
                    ret.Add(CreateElfToolGenerateCodeShareProvidesArgs(proj, elfFile, outputFile, toolchainName));

                    ret.Add(CreateElfToolRenameSymbolCmdArgs(proj, outputFile));
                    ret.Add(CreateElfToolRenameSymbolCmdArgs(proj, objFile));
                }
            }
            return ret;
        }

        private static List<string> CreateElfToolCheckSumCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            var cmd = new List<string>() { "-C", elfFile };
            cmd.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));
            return cmd;
        }

        private static List<string> CreateElfToolSizeCmdArgs(string elfFile)
        {
            // The size command takes no device parameters; ElfToolSizeParser parses its output
            // line.
            var cmd = new List<string>() { "-S", elfFile };
            return cmd;
        }

        private static List<string> CreateElfToolPatchBootloaderCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            var cmd = new List<string>() { "-P", elfFile };
            cmd.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));
            cmd.AddRange(CreateBootloaderParams(proj));
            return cmd;
        }

        private static List<string> CreateElfToolGenerateCodeShareProvidesArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile, string outputFile, string toolchainName)
        {
            // note that the path to the file to be used when linking in the codeshared apps (exported_symbols.txt) is given in the project relative path!
            // this must be made to match the appropriate path based on the toolchain!
            List<string> cmd;
            // The -R arguments are the ELF, this exported_symbols.txt path under
            // GenArchitectureDir, and the output file, followed by the --toolchain pair.
            string symbolPath = (proj.GenArchitectureDir.Append("exported_symbols.txt").Value).ToString();
            cmd = new List<string>() { "-R", elfFile, symbolPath, outputFile };
            cmd.AddRange(CreateCodeShareToolchainParams(toolchainName));
            return cmd;
        }

        private static List<string> CreateElfToolRenameSymbolCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string file)
        {
            var toolchainName = proj.GetCurrentToolchain().GenericName; 
            // -A takes the file to update, followed by the renamed_symbols.txt path under
            // GenArchitectureDir.
            string renameSymbolPath = (proj.GenArchitectureDir.Append("renamed_symbols.txt").Value).ToString();
            var cmd = new List<string>() { "-A", file, renameSymbolPath };
            return cmd;
        }

        /// <summary>
        /// Same as the three-argument form, without --offset.
        /// </summary>
        private static List<string> CreateElfToolBuildCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            return CreateElfToolBuildCmdArgs(proj, elfFile, false);
        }

        /// <summary>
        /// Flash size, row size and array size are always passed. EEPROM geometry is added only for
        /// PrivoNo 5 devices. applyOffset adds "--offset".
        /// </summary>
        private static List<string> CreateElfToolBuildCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile, bool applyOffset)
        {
            // Argument order: -B, the ELF, flash row size and flash size, flash array size,
            // optional EEPROM geometry, then --offset.
            var cmd = new List<string>() { "-B", elfFile };
            cmd.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));
            cmd.AddRange(CreateFlashArraySizeParams(proj.SelectedDevice));
            if (CyDcUtils.IsPrivoNo5(proj.SelectedDevice))
            {
                cmd.AddRange(CreateEepromParams(proj.SelectedDevice));
            }
            if (applyOffset)
            {
                cmd.Add("--offset");
            }

            return cmd;
        }

        /// <summary>
        /// The merge arguments are the two ELFs and then the output hex, followed by flash and
        /// array geometry; EEPROM geometry is never added here.
        /// </summary>
        public static List<string> CreateElfToolMergeCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elf1, string elf2, string mergeHex)
        {
            var cmd = new List<string>() { "-M", elf1, elf2, mergeHex };
            cmd.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));
            cmd.AddRange(CreateFlashArraySizeParams(proj.SelectedDevice));
            return cmd;
        }

        private static List<string> CreateElfToolExtractBootloaderCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            var cmd = new List<string>() { "-E", elfFile };
            cmd.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));
            cmd.AddRange(CreateFlashArraySizeParams(proj.SelectedDevice));
            if (CyDcUtils.IsPrivoNo5(proj.SelectedDevice))
            {
                cmd.AddRange(CreateEepromParams(proj.SelectedDevice));
            }

            return cmd;
        }

        /// <summary>
        /// Joins each argument list into one command string. An argument containing a space is
        /// wrapped in double quotes unless it already starts or ends with one. Example: [-C, C:\My
        /// Dir\a.elf] becomes -C "C:\My Dir\a.elf" with a trailing space after every argument. An
        /// empty argument is appended as is, because the space test fails before any character is
        /// indexed.
        /// </summary>
        public static List<string> ConvertArgToString(List<List<string>> cmdList)
        {
            List<string> cmds = new List<string>();

            foreach (var command in cmdList)
            {
                StringBuilder commandBuilder = new StringBuilder();
                foreach (var argument in command)
                {
                    string arg = argument;
                    if (argument.IndexOf(' ') != -1
                        && argument[0] != '"'
                        && argument[argument.Length - 1] != '"') // guard against already quoted args
                    {
                        arg = string.Format("\"{0}\"", argument);
                    }
                     
                    commandBuilder.Append(arg + " ");
                }
                cmds.Add(commandBuilder.ToString());
            }

            return cmds;
        }

        private static List<string> CreateFlashSizeAndFlashRowSizeParams(ICyDcDevice device)
        {
            var cmd = new List<string>();
            cmd.Add(FlashRowSizeParameter);
            cmd.Add(device.DeviceParams.FlashRowSizeBytes.ToString());
            cmd.Add(FlashSizeParameter);
            // Usable flash is the Flash resource value times 1024, minus the reserved bytes. For
            // example, 128 gives 131072, and with 512 reserved bytes that leaves 130560.
            cmd.Add((device.GetResource(CyDevCatRscs.Flash).UintValue*1024 - device.DeviceParams.FlashReservedBytes).ToString());
            if (CyDcUtils.IsFM(device))
            {
                cmd.Add(FlashPadding);
                cmd.Add(FlashFmPadding);
            }
            return cmd;
        }

        private static List<string> CreateFlashArraySizeParams(ICyDcDevice device)
        {
            var cmd = new List<string>();
            cmd.Add(FlashArraySizeParameter);
            cmd.Add(device.DeviceParams.FlashArraySizeBytes.ToString());
            return cmd;
        }

        private static List<string> CreateEepromParams(ICyDcDevice device)
        {
            var cmd = new List<string>();
            cmd.Add(EEStartArrayParameter);
            cmd.Add(device.DeviceParams.EepromArrayId.ToString());
            cmd.Add(EEArraySizeParameter);
            // The array size comes from CyDcUtils.GetMemSizeInBytes for the EE resource, while the
            // value after --ee_array is the device's EEPROM array id.
            cmd.Add(CyDcUtils.GetMemSizeInBytes(device, CyDevCatRscs.EE).ToString());
            cmd.Add(EERowSizeParameter);
            cmd.Add(device.DeviceParams.EepromRowSizeBytes.ToString());
            return cmd;
        }

        #region Bootloader CLI helpers
        /// <summary>
        /// Passes the names of the bootloader's size and checksum variables from the project's
        /// bootloader build data, each after its own option.
        /// </summary>
        private static List<string> CreateBootloaderParams(CyPrjMgmtProjectPrivoNoExe proj)
        {
            var cmd = new List<string>();
            CyBootloaderBuildData bootloaderBuildData;
            proj.GetBootloaderData(out bootloaderBuildData);
            cmd.Add(SizeVarNameParameter);
            cmd.Add(bootloaderBuildData.BootloaderSizeName);
            cmd.Add(ChecksumVarNameParameter);
            cmd.Add(bootloaderBuildData.BootloaderChecksumName);
            //Ensure bootloader doesn't touch the app's PC-2 bytes, it is leveraged by Quick bootloading (Fast Boot)
            if (CyDcUtils.IsPrivoNo4(proj.SelectedDevice))
            {
                cmd.Add("--ignore");
                cmd.Add("0xC0");
            }
            return cmd;
        }

        /// <summary>
        /// Maps the generic toolchain name to the --toolchain value; IAR and any other name give
        /// unknownToolchain.
        /// </summary>
        private static List<string> CreateCodeShareToolchainParams(string toolchainName)
        {
            string toolchain;
            switch (toolchainName)
            {
                case "ARM GCC Generic":
                    toolchain = "gcc";
                    break;
                case "ARM MDK Generic":
                    toolchain = "mdk";
                    break;
                case "ARM IAR Generic": // IAR not supported yet
                default:
                    toolchain = "unknownToolchain";
                    break;
            }

            var cmd = new List<string>() { "--toolchain", toolchain };
            return cmd;
        }
        #endregion
        #endregion
    }
}
