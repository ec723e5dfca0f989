/*
 * Builds argument lists for the ELF post-processing tool named by ELF_TOOL_NAME after a firmware
 * build, and picks which ones run from the project's build variation. GetElfToolCmds derives the
 * hex and per-image ELF paths, returns nothing to run when the hex file is newer than every ELF
 * (CheckHexUpToDate), and otherwise dispatches to one Create...PostBuildCmds method, appends a
 * size command, and pairs each quote-stripped argument list with the tool name. The Create...
 * methods combine a single-letter mode switch with flash, EEPROM, bootloader and code-share option
 * groups read from the selected device and project. GetCyElfToolSizeParser rewrites the size
 * output as a usage message, and ConvertArgToString flattens argument lists into command-line
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.IO;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Holds no state: every member is static or constant and all inputs arrive as parameters, so
    /// the methods can be called in any order.
    /// </summary>
    public static class CyElfToolHelper
    {
        /// <summary>
        /// Paired as the executable with every argument list that GetElfToolCmds returns.
        /// </summary>
        public const string ELF_TOOL_NAME = "cyelftool.exe";

        public const string LIB_ELF_NAME = "libelf.dll";

        /// <summary>
        /// Option names passed to the tool; each is followed by its value as a separate list entry,
        /// never joined to it.
        /// </summary>
        private const string FlashSizeParameter = "--flash_size";
        private const string FlashRowSizeParameter = "--flash_row_size";
        private const string FlashOffsetParameter = "--flash_offset";
        private const string FlashPaddingParameter = "--padding";
        /// <summary>
        /// Value that follows --padding, added only for devices where IsFM() is true.
        /// </summary>
        private const string FlashFmPaddingValue = "0xFF";
        private const string FlashArraySizeParameter = "--flash_array_size";
        private const string EEStartArrayParameter = "--ee_array";
        private const string EERowSizeParameter = "--ee_row_size";
        private const string EEArraySizeParameter = "--ee_array_size";
        private const string SizeVarNameParameter = "--size_var_name";
        private const string ChecksumVarNameParameter = "--checksum_var_name";

        #region PrvMethods

        /// <summary>
        /// Returns either an error or a possibly empty sequence of (executable, arguments) pairs.
        /// An empty sequence means the hex file is already newer than every ELF and nothing needs
        /// to run. The context supplies the toolchain ID; the project supplies the build variation,
        /// device and paths.
        /// </summary>
        internal static CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>> GetElfToolCmds(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context)
        {
            ICyToolChain tc = CyToolchainMgr.GetAppPlugin().GetToolchain(context.ToolchainID);

            //All cycommand scripts for a given image are placed in their image specific output directory
            string cyCmdFileName = Path.Combine(tc.GetExpandedOutputDir(project, context, string.Empty), string.Format(@"{0}.cmd", context.Processor.ToString()));
            CyCmdSpawner spawner = new CyCmdSpawner(cyCmdFileName, "CyElfTool");
            spawner.CurrentDirectory = project.VirtualDirectoryName;

            // The hex target anchors every other path: the ELF names are derived from it, and the
            // merge commands write back to it.
            var hexFile = tc.GetHexTargetFile(project, context);
            var elfFile = Path.ChangeExtension(hexFile, ".elf");

            // Remove the file extension. 
            var elfFileBase = elfFile.Substring(0, elfFile.LastIndexOf("."));

            // Example: hex out/App.hex gives base out/App, and each suffix S from
            // GetOutFileSuffixes yields out/AppS.elf, in suffix order; elfFiles[0] is treated as
            // the first image everywhere below.
            List<string> elfFiles = new List<string>();
            foreach (string suffix in CyToolchainBase.GetOutFileSuffixes(project))
            {
                string currentElfFile = elfFileBase + suffix + ".elf";
                elfFiles.Add(currentElfFile);
            }

            // Only one or two images are handled, since the multi-app paths index elfFiles[1].
            if (elfFiles.Count != 2 && elfFiles.Count != 1)
            {
                return new CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>>(new CyErr("Expected 1 or 2 elf files"));
            }

            List<Tuple<string, IEnumerable<string>>> cmds = new List<Tuple<string, IEnumerable<string>>>();

            // When no ELF timestamp is newer than the hex, cmds stays empty and a successful empty
            // result is returned.
            if (!CheckHexUpToDate(hexFile, elfFiles))
            {
                // Only build postbuild commands if hex file is out of date

                string toolchainName = project.GetCurrentToolchain().GenericName;
                string outputDir = project.GetCurrentToolchain().GetExpandedOutputDir(project, context, string.Empty);

                List<List<string>> argsList;
                // The variation picks the command sequence; the three bootloader-like variations
                // share one path.
                switch (project.BuildVariation)
                {
                    case DralaLixProjectVariation.Standard:
                        argsList = CreateStandardPostBuildCmds(project, elfFiles[0]);
                        break;
                    case DralaLixProjectVariation.Bootloader:
                    case DralaLixProjectVariation.MultiAppBootloader:
                    case DralaLixProjectVariation.Launcher:
                        argsList = CreateBootloaderPostBuildCmds(project, toolchainName, outputDir, elfFiles[0]);
                        break;
                    case DralaLixProjectVariation.Loadable:
                        // One suffix means a single-app loadable; two means both images are built
                        // and then merged into the hex file.
                        if (elfFiles.Count == 1)
                        {
                            argsList = CreateSingleAppLoadablePostBuildCmds(project, elfFile);
                        }
                        else
                        {
                            argsList = CreateMultiAppLoadablePostBuildCmds(project, hexFile, elfFiles[0], elfFiles[1]);
                        }
                        break;
                    case DralaLixProjectVariation.LoadableAndBootloader:
                        argsList = CreateLoadableAndBootloaderPostBuildCmds(project, toolchainName, outputDir, hexFile, elfFiles.ToArray());
                        break;
                    // An unknown variation produces an error rather than a partial command list.
                    default:
                        argsList = new List<List<string>>();
                        return new CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>>(new CyErr("unsupported project variation"));
                }

                // The size command is placed last in the list for every supported variation and
                // always runs on the first image.
                argsList.Add(CreateElfToolSizeCmdArgs(elfFiles[0]));

                foreach (IEnumerable<string> args in argsList)
                {
                    var arglist = new List<string>();
                    foreach (var item in args)
                    {
                        // Embedded double quotes are stripped, so paths quoted in
                        // CreateCodeSharingExportCmds reach the result unquoted; quoting for paths
                        // with spaces is left to whoever turns these lists into a command line, as
                        // ConvertArgToString does.
                        arglist.Add(item.Replace("\"", ""));
                    }

                    cmds.Add(new Tuple<string, IEnumerable<string>>(ELF_TOOL_NAME, arglist));
                }
            }

            return new CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>>(cmds);
        }

        // Note that only whether ANY OF THE ELF FILES are newer than the hex file is checked.
        // If this function returns FALSE, the caller *MUST* rebuild the specified hex file to ensure proper ELF conversion / resolution.
        internal static bool CheckHexUpToDate(string hexFile, IEnumerable<string> elfFiles)
        {
            // This is set to false when the hex file's write time cannot be read, so the hex
            // file is rebuilt.
            bool cmdsRequired = true;

            DateTime hexWriteTime;
            CyErr cyErr = CyFile.GetLastWriteTimeUtc(hexFile, out hexWriteTime);
            if (cyErr.IsOk)
            {
                // The loop stops at the first ELF that is newer or unreadable; with no ELF paths
                // it never runs, and the hex file counts as up to date.
                foreach (string elfFile in elfFiles)
                {
                    DateTime elfWriteTime;
                    cyErr = CyFile.GetLastWriteTimeUtc(elfFile, out elfWriteTime);
                    if (cyErr.IsOk)
                    {
                        // Equal timestamps count as up to date.
                        if (elfWriteTime.CompareTo(hexWriteTime) <= 0)
                        {
                            cmdsRequired = true;
                        }
                        else
                        {
                            cmdsRequired = false;
                            break;
                        }
                    }
                    else
                    {
                        // If we can't get the write time of one of the elf files, assume the output file needs to be rebuilt.
                        cmdsRequired = false;
                        break;
                    }
                }
            }
            else
            {
                // If we can't get the write time of the hex file, assume it needs to be rebuilt.
                cmdsRequired = false;
            }

            return cmdsRequired;
        }

        /// <summary>
        /// proj must be a CyPrjMgmtProjectPrivoNoExe; otherwise the cast yields null and reading
        /// BuildVariation throws.
        /// </summary>
        internal static CyBuildManager.CyLineParser GetCyElfToolSizeParser(CyPrjMgmtProject proj, CyBuildContext context)
        {
            var project = proj as CyPrjMgmtProjectPrivoNoExe;

            // The delegate captures a single parser, so whatever it gathers persists from line to
            // line of the run; each call to this method starts a fresh parser.
            var parser = new CyElfToolSizeParser(project.BuildVariation);

            return new CyBuildManager.CyLineParser(delegate(string line, out List<NorleNo.Common.Base.CyDocLoc> locs)
            {
                // No source locations are reported: locs is always an empty list.
                locs = new List<NorleNo.Common.Base.CyDocLoc>();

                string newLine;

                // A recognised line is replaced by the usage message built from the parser's
                // bootloader, flash and SRAM sizes; every other line passes through unchanged.
                if (parser.ParseLine(line))
                {
                    newLine = CyToolchainBase.CreateUsageMessage(proj, context, parser.BootloaderSize, parser.FlashSize, parser.SramSize);
                }
                else
                {
                    newLine = line;
                }
                return newLine;
            });
        }

        /// <summary>
        /// Standard projects get only the checksum command.
        /// </summary>
        internal static List<List<string>> CreateStandardPostBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            return new List<List<string>>()
            {
                CreateElfToolCheckSumCmdArgs(proj, elfFile),
            };
        }

        /// <summary>
        /// The patch command comes before any code-sharing export commands, which run on the same
        /// ELF.
        /// </summary>
        internal static List<List<string>> CreateBootloaderPostBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string toolchainName, string outputDir, string elfFile)
        {
            List<List<string>> argsList = new List<List<string>>();

            argsList.Add(CreateElfToolPatchBootloaderCmdArgs(proj, elfFile));
            argsList.AddRange(CreateCodeSharingExportCmds(proj, toolchainName, outputDir, elfFile));

            return argsList;
        }

        /// <summary>
        /// Single-app loadables run one build command on their one ELF, without the offset flag.
        /// </summary>
        internal static List<List<string>> CreateSingleAppLoadablePostBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            return new List<List<string>>()
            {
                CreateElfToolBuildCmdArgs(proj, elfFile),
            };
        }

        /// <summary>
        /// Both images are processed before the merge, which reads both ELFs and writes hexFile, so
        /// the list order matters.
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
        /// elfFiles must hold one or two paths. Only the first image can get the --offset flag, and
        /// only when the copier is enabled.
        /// </summary>
        internal static List<List<string>> CreateLoadableAndBootloaderPostBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string toolchainName, string outputDir, string hexFile, params string[] elfFiles)
        {
            CyBootloadableBuildData data;
            // A failed read of the bootloadable data counts as no copier.
            bool copierEnabled = proj.GetBootloadableData(out data).IsOk &&
                data.GetBootloaderData(proj.VirtualDirectoryName).CopierEnabled;

            var elfFile1 = elfFiles[0];

            List<List<string>> argsList = new List<List<string>>();

            argsList.Add(CreateElfToolBuildCmdArgs(proj, elfFile1, copierEnabled));

            // With two images, the second is built without the offset and both are merged into
            // hexFile, as in the multi-app loadable case.
            if (elfFiles.Length == 2)
            {
                var elfFile2 = elfFiles[1];
                argsList.Add(CreateElfToolBuildCmdArgs(proj, elfFile2));

                argsList.Add(CreateElfToolMergeCmdArgs(proj, elfFile1, elfFile2, hexFile));
            }

            // Code-sharing exports use the first image only.
            argsList.AddRange(CreateCodeSharingExportCmds(proj, toolchainName, outputDir, elfFile1));

            return argsList;
        }

        /// <summary>
        /// Extract-bootloader arguments mirror the build arguments: flash, array size, and PrivoNo 5
        /// EEPROM settings.
        /// </summary>
        internal static List<List<string>> CreateLoadablePreBuildCmds(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            // GetElfToolCmds does not call this; callers get a list holding exactly one extract
            // command.
            return new List<List<string>>()
            {
                CreateElfToolExtractBootloaderCmdArgs(proj, elfFile)
            };
        }

        /// <summary>
        /// Returns an empty list unless the project exports code. Only the two toolchain names
        /// matched exactly below produce commands; any other name yields an empty list.
        /// </summary>
        internal static List<List<string>> CreateCodeSharingExportCmds(CyPrjMgmtProjectPrivoNoExe proj, string toolchainName, string outputDir, string elfFile)
        {
            List<List<string>> argsList = new List<List<string>>();
            if (proj.IsExportingCode())
            {
                // For GCC, provides are generated for the exported symbols into a linker script,
                // and then the rename step is applied to that same script.
                if( toolchainName == "ARM GCC Generic" )
                {
                    // The path is outputDir, then the separator, then cycodeshareimport.ld,
                    // wrapped in literal double quotes that GetElfToolCmds later strips.
                    var cycodeshareimport = "\"" + outputDir + CyPathUtil.PathDirSeperator + "cycodeshareimport.ld\"";
                    argsList.Add(CreateElfToolGenerateCodeShareProvidesArgs(proj, elfFile, cycodeshareimport, toolchainName));
                    argsList.Add(CreateElfToolRenameSymbolCmdArgs(proj, cycodeshareimport));
                }
                if( toolchainName == "ARM MDK Generic" )
                {
                    // MDK gets a scatter file instead of a linker script, and the rename step runs
                    // on both that file and exported_symbols.obj.
                    var cycodeshareimport = "\"" + outputDir + CyPathUtil.PathDirSeperator + "cycodeshareimport.scat\"";
                    var exports = "\"" + outputDir + CyPathUtil.PathDirSeperator + "exported_symbols.obj\"";

                    argsList.Add(CreateElfToolGenerateCodeShareProvidesArgs(proj, elfFile, cycodeshareimport, toolchainName));
                    argsList.Add(CreateElfToolRenameSymbolCmdArgs(proj, cycodeshareimport));
                    argsList.Add(CreateElfToolRenameSymbolCmdArgs(proj, exports));
                }
            }

            return argsList;
        }
        #endregion

        #region Cmd Args

        /// <summary>
        /// -C is followed by the ELF path and then the flash option group.
        /// </summary>
        private static List<string> CreateElfToolCheckSumCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            List<string> args = new List<string>()
            {
                "-C", 
                elfFile
            };

            args.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));

            return args;
        }

        /// <summary>
        /// Takes no device options, only the ELF path.
        /// </summary>
        private static List<string> CreateElfToolSizeCmdArgs(string elfFile)
        {
            return new List<string>()
            {
                "-S",
                elfFile
            }; ;
        }

        /// <summary>
        /// After the flash options come the bootloader variable-name options.
        /// </summary>
        private static List<string> CreateElfToolPatchBootloaderCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            List<string> args = new List<string>()
            {
                "-P",
                elfFile
            };

            args.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));
            args.AddRange(CreateBootloaderParams(proj));

            return args;
        }

        private static List<string> CreateElfToolGenerateCodeShareProvidesArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile, string outputFile, string toolchainName)
        {
            List<string> args;

            // The symbol list is read from exported_symbols.txt in the project's generated
            // architecture directory; the leading entries are mode, ELF, symbol list and output
            // file, in that order.
            var galdeniaHeaderFileInRootFolder = proj.GenArchitectureDir.Append("exported_symbols.txt").Value;
            args = new List<string>()
            {
                "-R",
                elfFile,
                galdeniaHeaderFileInRootFolder.ToString(),
                outputFile
            };

            args.AddRange(CreateCodeShareToolchainParams(toolchainName));

            return args;
        }

        private static List<string> CreateElfToolRenameSymbolCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string file)
        {
            var toolchainName = proj.GetCurrentToolchain().GenericName;

            // The rename list comes from renamed_symbols.txt in the same generated directory.
            var galdeniaHeaderFileInRootFolder = proj.GenArchitectureDir.Append("renamed_symbols.txt").Value;

            return new List<string>()
            {
                "-A",
                file,
                galdeniaHeaderFileInRootFolder.ToString()
            }; ;
        }

        /// <summary>
        /// Overload for callers that never pass the offset flag.
        /// </summary>
        private static List<string> CreateElfToolBuildCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            return CreateElfToolBuildCmdArgs(proj, elfFile, false);
        }

        private static List<string> CreateElfToolBuildCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile, bool applyOffset)
        {
            List<string> args = new List<string>()
            {
                "-B",
                elfFile
            };

            args.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));
            args.AddRange(CreateFlashArraySizeParams(proj.SelectedDevice));

            // EEPROM layout arguments are sent only for PrivoNo 5 devices. This also applies to the
            // extract-bootloader command.
            if (proj.SelectedDevice.IsPrivoNo5())
            {
                args.AddRange(CreateEepromParams(proj.SelectedDevice));
            }

            // --offset takes no value and is always the final argument when present.
            if (applyOffset)
            {
                args.Add("--offset");
            }
            return args;
        }

        /// <summary>
        /// Unlike the other builders, this one is public. mergeHex is the output and follows both
        /// ELF inputs. No EEPROM options are passed, even for PrivoNo 5 devices.
        /// </summary>
        public static List<string> CreateElfToolMergeCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elf1, string elf2, string mergeHex)
        {
            List<string> args = new List<string>()
            {
                "-M",
                elf1,
                elf2,
                mergeHex,
            };

            args.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));
            args.AddRange(CreateFlashArraySizeParams(proj.SelectedDevice));

            return args;
        }

        /// <summary>
        /// Uses the same option groups as the build command minus --offset, with EEPROM settings
        /// only for PrivoNo 5 devices.
        /// </summary>
        private static List<string> CreateElfToolExtractBootloaderCmdArgs(CyPrjMgmtProjectPrivoNoExe proj, string elfFile)
        {
            List<string> args = new List<string>()
            {
                "-E",
                elfFile
            };

            args.AddRange(CreateFlashSizeAndFlashRowSizeParams(proj.SelectedDevice));
            args.AddRange(CreateFlashArraySizeParams(proj.SelectedDevice));

            if (proj.SelectedDevice.IsPrivoNo5())
            {
                args.AddRange(CreateEepromParams(proj.SelectedDevice));
            }

            return args;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Produces one string per argument list, and every argument is followed by a space, so
        /// each string ends with a trailing space. Example: [-B, C:\My Dir\a.elf] becomes -B "C:\My
        /// Dir\a.elf" followed by a space.
        /// </summary>
        public static List<string> ConvertArgToString(List<List<string>> cmdList)
        {
            List<string> fullCmdList = new List<string>(); 

            foreach (List<string> fullArgsArr in cmdList)
            {
                StringBuilder fullCmd = new StringBuilder();
                foreach (string argument in fullArgsArr)
                {
                    var tempArg = argument;

                    // An argument is wrapped only if it contains a space and neither starts nor
                    // ends with a double quote. IndexOf is checked first, so an empty argument
                    // never reaches the index checks.
                    if (argument.IndexOf(' ') != -1 && argument[0] != '\"' && argument[argument.Length - 1] != '\"' )
                    {
                        tempArg = string.Format("\"{0}\"", argument);
                    }

                    fullCmd.Append(tempArg + " ");
                }

                fullCmdList.Add(fullCmd.ToString());
            }

            return fullCmdList;
        }

        private static List<string> CreateFlashSizeAndFlashRowSizeParams(ICyDcDevice device)
        {
            List<string> args = new List<string>();

            args.Add(FlashRowSizeParameter);
            args.Add(device.DeviceParams.FlashRowSizeBytes.ToString());
            args.Add(FlashSizeParameter);
            // Usable flash in bytes. Example: FLASH_KB 256 with 512 reserved bytes gives 256 *
            // 1024 - 512 = 261632.
            args.Add((device.GetResource(CyDevCatRsc.FLASH_KB).UintValue * 1024 - device.DeviceParams.FlashReservedBytes).ToString());

            // The offset option is added only when the device has a register map that contains an
            // element named FLASH.
            if (device.RegisterMap != null)
            {
                CyBlockElement flashElement = device.RegisterMap.GetElementByFullName("FLASH");
                if (flashElement != null)
                {
                    args.Add(FlashOffsetParameter);
                    // The address is written as eight uppercase hex digits after 0x, so 0x1000
                    // becomes 0x00001000.
                    args.Add("0x" + flashElement.Address.ToString("X8"));
                }
            }

            // Devices where IsFM() is false get no padding option.
            if(device.IsFM())
            {
                args.Add(FlashPaddingParameter);
                args.Add(FlashFmPaddingValue);
            }

            return args;
        }

        private static List<string> CreateFlashArraySizeParams(ICyDcDevice device)
        {
            List<string> args = new List<string>();

            args.Add(FlashArraySizeParameter);
            args.Add(device.DeviceParams.FlashArraySizeBytes.ToString());

            return args;
        }

        private static List<string> CreateEepromParams(ICyDcDevice device)
        {
            List<string> args = new List<string>();
            
            // The EEPROM options come in pairs, in this order: array id, array size in bytes, row
            // size.
            args.Add(EEStartArrayParameter);
            args.Add(device.DeviceParams.EepromArrayId.ToString());

            args.Add(EEArraySizeParameter);
            args.Add(device.GetMemSizeInBytes(CyDevCatRsc.EEPROM_KB).ToString());

            args.Add(EERowSizeParameter);
            args.Add(device.DeviceParams.EepromRowSizeBytes.ToString());

            return args;
        }

        private static List<string> CreateBootloaderParams(CyPrjMgmtProjectPrivoNoExe proj)
        {
            List<string> args = new List<string>();

            CyBootloaderBuildData data;
            proj.GetBootloaderData(out data);

            // The size and checksum variable names come from the project's bootloader build data.
            args.Add(SizeVarNameParameter);
            args.Add(data.BootloaderSizeName);
            args.Add(ChecksumVarNameParameter);
            args.Add(data.BootloaderChecksumName);

            // M0S8 devices also get --ignore 0xC0, appended after the variable names.
            if (proj.SelectedDevice.IsM0S8())
            {
                args.Add("--ignore");
                args.Add("0xC0");
            }

            return args;
        }

        private static List<string> CreateCodeShareToolchainParams(string toolchainName)
        {
            string toolchainParam;

            // IAR and any unrecognised name both map to unknownToolchain, and names must match
            // exactly, including case.
            switch(toolchainName)
            {
                case "ARM GCC Generic" : toolchainParam = "gcc"; break;
                case "ARM MDK Generic" : toolchainParam = "mdk"; break;
                case "ARM IAR Generic" : toolchainParam = "unknownToolchain"; break;
                default : toolchainParam = "unknownToolchain"; break;
            }

            return new List<string>()
            {
                "--toolchain",
                toolchainParam
            };
        }
        #endregion
    }
}
