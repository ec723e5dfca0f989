/*
 * Builds the list of external tool invocations that sign, merge and allocate ELF images after
 * linking, each as a tool path plus an argument list. GetMcuElfToolCmds drives the flow. It
 * derives output names from the first build context's hex target and looks up the Windows tool
 * path through PdlElfToolPath, which reads the PDL manifest XML. It adds nothing when
 * CheckHexUpToDate finds the signed outputs newer than every linked ELF. For third-party IDE
 * output, MakePathRelToBatchScript rewrites paths relative to a batch script argument. The
 * platform helpers map manifest variant strings to an enum and choose tool and library file names
 * for each platform.
 */
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using NorleNo.Common.ProjMgmt.PDL;

namespace NorleNo.Common.ProjMgmt.Model
{
    public static class CyPdlElfHelper
    {
        /// <summary>
        /// Default tool file name, used in the missing-tool error and as the fallback name in
        /// GetElfToolNameBasedOnPlatform.
        /// </summary>
        private const string PDL_ELF_TOOL_NAME = "cymcuelftool.exe";
        /// <summary>
        /// Windows library name; GetLibElfNameBasedOnPlatform swaps its extension to .a for Linux
        /// and OS X.
        /// </summary>
        private const string MCU_LIB_ELF_NAME = "libelf.dll";
        /// <summary>
        /// Inserted before the extension to name the linked, not yet signed ELF that the sign step
        /// reads.
        /// </summary>
        internal const string TEMPORARY_ELF_SUFFIX = "_link";
        /// <summary>
        /// Inserted before the extension of per-core outputs in multi-core builds, so the signed
        /// images keep names apart from the merged image.
        /// </summary>
        internal const string SIGNED_SUFFIX = "_signed";
        /// <summary>
        /// These three variant strings are matched against the manifest CVariant value and mapped
        /// to the enum by GetMcuPlatformFromVariant.
        /// </summary>
        private const string CYMCUELFTOOL_WINDOWS_VARIANT = "Windows";
        private const string CYMCUELFTOOL_LINUX_VARIANT = "Linux";
        private const string CYMCUELFTOOL_OSX_VARIANT = "OS X";
        /// <summary>
        /// Passed to XmlDocument.Validate. Because a handler is supplied, schema validation
        /// problems are reported to it instead of being thrown, and it takes no action on them.
        /// </summary>
        private static ValidationEventHandler ExceptionValidationEventHandler = (s, e) => { };

        /// <summary>
        /// Returns commands in order: sign, then merge for a multi-core build, then allocate. The
        /// list is empty when the outputs are up to date and thirdPartyIde is false. An error
        /// result comes only when no Windows tool path is found. contexts must hold at least one
        /// element, since First() is called on it.
        /// </summary>
        internal static CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>> GetMcuElfToolCmds(CyPrjMgmtProjectPrivoNoExe project, IEnumerable<CyBuildContext> contexts, bool thirdPartyIde)
        {
            int numberOfCores = project.SelectedDevice.UsableProcessors.Count;
            // Multi-core mode needs both more than one usable processor and exactly one context
            // per processor. For example, 2 processors with 2 contexts is multi-core, while 2
            // processors with 1 context is not.
            bool isMultipleCoresBuild = numberOfCores > 1 && contexts.ToList().Count == numberOfCores;

            CyBuildContext firstBuildContext = contexts.First();
            CyToolchainMgr toolchainManager = CyToolchainMgr.GetAppPlugin();
            ICyToolChain tool = toolchainManager.GetToolchain(firstBuildContext.ToolchainID);

            string outputHex = tool.GetHexTargetFile(project, firstBuildContext);  // "cm0plus/CM0P_Blinky" (need to check .elf extension later)
            string outputElf = Path.ChangeExtension(outputHex, ".elf");            // "cm0plus/CM0P_Blinky.elf"
            // In a single-core build the signed hex and elf reuse the plain output names, so
            // signing writes the final image directly.
            string outputSignedHex = isMultipleCoresBuild ? AddSuffixToFileName(outputHex, SIGNED_SUFFIX) : outputHex;           // "cm0plus/CM0P_Blinky_signed.hex"
            string outputSignedElf = isMultipleCoresBuild ? AddSuffixToFileName(outputElf, SIGNED_SUFFIX) : outputElf;          // "cm0plus/CM0P_Blinky_signed.elf"
            string outputElfToSign = AddSuffixToFileName(outputElf, TEMPORARY_ELF_SUFFIX);      // "cm0plus/CM0P_Blinky_link.elf"
            // Only the Windows entry is consulted here; every command in the result uses that
            // path.
            Dictionary<CyMcuElfToolPlatform, string> platformToToolPath = PdlElfToolPath(project);
            string pathToTool;
            if (!platformToToolPath.TryGetValue(CyMcuElfToolPlatform.WIN, out pathToTool) ||
                 string.IsNullOrEmpty(pathToTool))
            {
                return new CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>>(new CyErr("Can't find {0} in PDL. The file has been deleted or you have an old version of PDL. Please install latest PDL and build again.", PDL_ELF_TOOL_NAME));
            }

            List<Tuple<string, IEnumerable<string>>> cmds = new List<Tuple<string, IEnumerable<string>>>();

            // Linked ELF names for every context, each carrying the _link suffix, used only as
            // inputs to the staleness check. When thirdPartyIde is true these are script-relative,
            // but the || below short-circuits before they are checked.
            var outputAllElfFilesWithLinkSuffix = GetAllElfFilesWithSuffix(project, contexts, toolchainManager, tool, thirdPartyIde, TEMPORARY_ELF_SUFFIX);

            // A third-party IDE request always gets the commands regardless of file times.
            // Otherwise they are added only when a signed output is missing or older than some
            // linked ELF.
            if (thirdPartyIde || !CheckHexUpToDate(outputSignedHex, outputSignedElf, outputAllElfFilesWithLinkSuffix))
            {
                if (thirdPartyIde)
                {
                    // Rewritten after the staleness check, which needs the absolute paths.
                    outputSignedElf = MakePathRelToBatchScript(project, outputSignedElf);
                    outputSignedHex = MakePathRelToBatchScript(project, outputSignedHex);
                    outputElfToSign = MakePathRelToBatchScript(project, outputElfToSign);
                }

                //1st step: cymcuelftool.exe --sign cm0plus/CM0P_Blinky_link.elf --output cm0plus/CM0P_Blinky_signed.elf --hex cm0plus/CM0P_Blinky_signed.hex
                cmds.Add(Tuple.Create(pathToTool, CreateSignElfCmdArgs(outputSignedElf, outputSignedHex, outputElfToSign)));

                if (isMultipleCoresBuild)
                {
                    if (thirdPartyIde)
                    {
                        // From here outputElf and outputHex name the merged image, made relative
                        // to the script when needed.
                        outputElf = MakePathRelToBatchScript(project, outputElf);
                        outputHex = MakePathRelToBatchScript(project, outputHex);
                    }

                    //"--merge cm0plus/CM0P_Blinky_signed.elf cm4/CM4_Blinky_signed.elf --output Blinky.elf --hex Blinky.hex
                    var outputAllElfFilesWithSignedSuffix = GetAllElfFilesWithSuffix(project, contexts, toolchainManager, tool, thirdPartyIde, SIGNED_SUFFIX, firstBuildContext);
                    // Passing firstBuildContext as currentContext adds _signed only to the first
                    // context's ELF, and the other cores' ELFs are merged under their plain names.
                    // With contexts cm0plus and cm4, the inputs are cm0plus/..._signed.elf and
                    // cm4/....elf.
                    cmds.Add(Tuple.Create(pathToTool, CreateMergeElfCmdArgs(outputElf, outputHex, outputAllElfFilesWithSignedSuffix)));
                }

                // With several processors but a context count that does not match, neither merge
                // nor allocate is added, leaving only the sign command.
                if (isMultipleCoresBuild || numberOfCores == 1)
                {
                    cmds.Add(Tuple.Create(pathToTool, CreateAllocateElfCmdArgs(isMultipleCoresBuild ? outputElf : outputSignedElf))); //cymcuelftool.exe -A cm0plus/CM0P_Blinky.elf OR cymcuelftool.exe -A Blinky.elf 
                }
            }

            return new CyRsltOrErr<IEnumerable<Tuple<string, IEnumerable<string>>>>(cmds);
        }

        /// <summary>
        /// Maps each context, in order, to its toolchain's hex target with the extension changed to
        /// .elf. With no currentContext every name gets the suffix; with one, only the context that
        /// compares equal to it does. The tool parameter is overwritten for each context, so the
        /// caller's value is not used.
        /// </summary>
        private static List<string> GetAllElfFilesWithSuffix(CyPrjMgmtProjectPrivoNoExe project, IEnumerable<CyBuildContext> contexts, CyToolchainMgr mgr, ICyToolChain tool, bool thirdPartyIde, string suffix, CyBuildContext currentContext = null)
        {
            List<string> outputAllElfFilesWithSuffix = new List<string>();
            foreach (CyBuildContext context in contexts)
            {
                tool = mgr.GetToolchain(context.ToolchainID);
                string outputElfWithSuffix = Path.ChangeExtension(tool.GetHexTargetFile(project, context), ".elf");

                if (thirdPartyIde)
                {
                    outputElfWithSuffix = MakePathRelToBatchScript(project, outputElfWithSuffix);
                }
                string outputElfTemp = (currentContext == null || context.CompareTo(currentContext) == 0) ? AddSuffixToFileName(outputElfWithSuffix, suffix) : outputElfWithSuffix;
                outputAllElfFilesWithSuffix.Add(outputElfTemp);
            }
            return outputAllElfFilesWithSuffix;
        }

        /// <summary>
        /// Turns an absolute path into a batch-script expression: the project-relative part
        /// prefixed by %~2 and a backslash. For example, cm4\X.elf under the project folder becomes
        /// %~2\cm4\X.elf. Both Value properties are read without checking the result, so the path
        /// must be absolute and lie under the project directory.
        /// </summary>
        private static string MakePathRelToBatchScript(CyPrjMgmtProjectPrivoNoExe project, string path)
        {
            CyRsltOrErr<CyAbsPath> absolutePath = CyAbsPath.Convert(path);
            CyRsltOrErr<CySysPath> relativePath = CySysPath.TryMakeRelative(absolutePath.Value, project.DirectoryName);
            //Project folder will be passed to the batch script as command line argument: "-pf <=Project_DIR=>"
            //Replace the <=Project_DIR=> mark by the argument: "-pf %CY_PROJECT_FOLDER%".
            //%~2: remove the (") in the begin and the end of the argument.
            string relativePathToBatchScript = string.Format(@"%~2\{0}",relativePath.Value.ToString());
            return relativePathToBatchScript;
        }

        /// <summary>
        /// Add a suffix (e.g. _link) to the filename. Eg: D:\Project1\CortexM0.elf -> D:\Project1\CortexM0_link.elf
        /// </summary>
        private static string AddSuffixToFileName(string file, string suffix)
        {
            // Path.ChangeExtension with null strips the extension, so a\b.hex with _signed gives
            // a\b_signed.hex. A file with no extension just gets the suffix appended.
            return string.Format("{0}{1}{2}", Path.ChangeExtension(file, null), suffix, Path.GetExtension(file));
        }

        /// <summary>
        /// Check whether outputHex is update.
        /// </summary>
        /// <param name="outputHex">The target hex file.</param>
        /// <param name="elfFiles">All elf files in a project (not signed).</param>
        /// <returns>True if target Hex is up to date.</returns>
        private static bool CheckHexUpToDate(string outputHex, string outputElf, IEnumerable<string> elfFiles)
        {
            // Starts true and is cleared if either target cannot be read, if any input cannot be
            // read, or if any input is newer than either target. An empty elfFiles leaves it true
            // when both targets exist.
            bool isUpToDate = true;

            DateTime outputHexFileModifiedTime, outputElfFileModifiedTime;
            CyErr hexFileErr = CyFile.GetLastWriteTimeUtc(outputHex, out outputHexFileModifiedTime);
            CyErr elfFileErr = CyFile.GetLastWriteTimeUtc(outputElf, out outputElfFileModifiedTime);

            if (hexFileErr.IsOk && elfFileErr.IsOk)
            {
                DateTime elfFileModifiedTime;
                CyErr e;

                foreach (string elfFileName in elfFiles)
                {
                    e = CyFile.GetLastWriteTimeUtc(elfFileName, out elfFileModifiedTime);
                    if (e.IsOk)
                    {
                        // Only strictly newer inputs count, so an input with the same timestamp as
                        // a target is still up to date.
                        if (elfFileModifiedTime.CompareTo(outputHexFileModifiedTime) > 0 || elfFileModifiedTime.CompareTo(outputElfFileModifiedTime) > 0)
                        {
                            isUpToDate = false;
                            break;
                        }
                    }
                    else
                    {
                        // An unreadable input marks the output stale, but the loop goes on to the
                        // next file.
                        isUpToDate = false;
                    }
                }
            }
            else
            {
                isUpToDate = false;
            }
            return isUpToDate;
        }

        /// <summary>
        /// Create argument for command: cymcuelftool.exe --merge cm0plus/CM0P_Blinky_signed.elf cm4/CM4_Blinky_signed.elf --output Blinky.elf --hex Blinky.hex
        /// </summary>
        /// <param name="outputCombinedElfFile">Blinky.elf</param>
        /// <param name="outputMergedHexFile">Blinky.hex</param>
        /// <param name="signedElfFiles">cm0plus/CM0P_Blinky_signed.elf cm4/CM4_Blinky_signed.elf</param>
        /// <returns>List of arguments used in command cymcuelftool.exe --merge</returns>
        private static IEnumerable<string> CreateMergeElfCmdArgs(string outputCombinedElfFile, string outputMergedHexFile, IEnumerable<string> signedElfFiles)
        {
            List<string> cmdArgs = new List<string>();

            cmdArgs.Add("--merge");
            // Input ELFs sit between --merge and --output in the order given, which is the context
            // order.
            cmdArgs.AddRange(signedElfFiles);
            cmdArgs.Add("--output");
            cmdArgs.Add(outputCombinedElfFile);
            cmdArgs.Add("--hex");
            cmdArgs.Add(outputMergedHexFile);
            return cmdArgs;
        }

        /// <summary>
        /// Create argument for command: cymcuelftool.exe -A cm0plus/CM0P_Blinky.elf
        /// </summary>
        /// <param name="combinedElfFile">cm0plus/CM0P_Blinky.elf</param>
        private static IEnumerable<string> CreateAllocateElfCmdArgs(string combinedElfFile)
        {
            return new List<string> { "-A", combinedElfFile };
        }

        /// <summary>
        /// Create arguments for command: cymcuelftool.exe --sign cm0plus/CM0P_Blinky_link.elf --output cm0plus/CM0P_Blinky_signed.elf --hex cm0plus/CM0P_Blinky_signed.hex
        /// </summary>
        /// <param name="outputElfSignedFile">cm0plus/CM0P_Blinky_signed.elf</param>
        /// <param name="outputSignedHexFile">cm0plus/CM0P_Blinky_signed.hex</param>
        /// <param name="elfFile">cm0plus/CM0P_Blinky_link.elf</param>
        /// <returns>List of arguments used in command cymcuelftool.exe --sign</returns>
        private static IEnumerable<string> CreateSignElfCmdArgs(string outputElfSignedFile, string outputSignedHexFile, string elfFile)
        {
            // The input ELF follows --sign, and the two outputs follow --output and --hex.
            return new List<string>
            {
                "--sign", elfFile, "--output", outputElfSignedFile, "--hex", outputSignedHexFile
            };
        }

        /// <summary>
        /// Keys of the dictionary built by PdlElfToolPath; GetMcuPlatformFromVariant produces them
        /// from manifest strings.
        /// </summary>
        public enum CyMcuElfToolPlatform
        {
            WIN,
            LINUX,
            OSX
        }

        //Return a dictionary contains the path to cymcuelftool for each platform 
        internal static Dictionary<CyMcuElfToolPlatform, string> PdlElfToolPath(CyPrjMgmtProjectPrivoNoExe project)
        {
            // Without a project this falls back to the PrivoNo 6 PDL location from the app settings.
            string pdlLocation = project != null ? project.PdlPath : CyApp.AquireSettings<CyPrjMgmtSettings>().GetPdlLocation(Db.DeviceDb.Catalog.CyPdlType.PDL_3);

            Dictionary<CyMcuElfToolPlatform, string> platformToToolPath = new Dictionary<CyMcuElfToolPlatform, string>();

            // With no PDL location or no manifest file the dictionary comes back empty, which
            // GetMcuElfToolCmds reports as a missing tool.
            if (!string.IsNullOrEmpty(pdlLocation))
            {
                var filename = CyPdlMgr.GetPdlManifestFile(pdlLocation);
                if (File.Exists(filename))
                {
                    try
                    {
                        var xdoc = new XmlDocument();
                        xdoc.Load(filename);
                        // Schema validation runs only when an application instance is present.
                        if (CyApp.Current != null)
                        {
                            var xsdfile = Path.Combine(CyApp.Current.InstallLocation, "dtd", "cypdscdefaults.xsd");
                            xdoc.Schemas.Add("http://galdenia.com/xsd/PdscDefaults", xsdfile);
                            xdoc.Validate(ExceptionValidationEventHandler);
                        }

                        // Only the first tools element of the manifest is parsed.
                        ObnoVik.ComponentsType tools = ObnoVik.ComponentsType.Parse(xdoc.DocumentElement.GetElementsByTagName("tools")[0] as XmlElement);

                        if (tools != null)
                        {
                            foreach (ObnoVik.ComponentGroup component in tools.Components)
                            {
                                if (component.Component != null)
                                {
                                    // A component qualifies only when its class is Tools, its
                                    // group is cymcuelftool and its variant is one of the three
                                    // known values.
                                    bool isClassTool = component.Component.CClass != null && component.Component.CClass.Value == "Tools";
                                    bool isGroupNameCymcuelftool = component.Component.CGroup != null && component.Component.CGroup.Value == "cymcuelftool";
                                    bool matchedVariant = component.Component.CVariant != null && (component.Component.CVariant.Value == CYMCUELFTOOL_WINDOWS_VARIANT || component.Component.CVariant.Value == CYMCUELFTOOL_LINUX_VARIANT || component.Component.CVariant.Value == CYMCUELFTOOL_OSX_VARIANT);

                                    if (isClassTool && isGroupNameCymcuelftool &&  matchedVariant)
                                    {
                                        // Only the first file listed by a matching component is
                                        // taken as the tool, relative to the PDL location.
                                        var cymcuelftool = component.Component.Files[0].Name;
                                        if (!string.IsNullOrEmpty(cymcuelftool))
                                        {
                                            var cymcuelftoolPath = string.Empty;
                                            var err = CyBasicPath.Combine(pdlLocation, cymcuelftool, out cymcuelftoolPath);
                                            if (err.IsOk)
                                            {
                                                // Dictionary.Add throws on a second component with
                                                // the same variant, and the catch then returns
                                                // whatever was collected before it.
                                                platformToToolPath.Add(GetMcuPlatformFromVariant(component.Component.CVariant.Value), CyPathUtil.MakeSlashesUniform(cymcuelftoolPath));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while loading, validating or parsing returns the entries
                        // gathered so far, possibly none.
                        return platformToToolPath;
                    }
                }
            }
            return platformToToolPath;
        }
        /// <summary>
        /// Returns only the file name of the platform's tool, or the default name when that
        /// platform has no entry or an empty path.
        /// </summary>
        internal static string GetElfToolNameBasedOnPlatform(CyPrjMgmtProjectPrivoNoExe project, CyMcuElfToolPlatform platform)
        {
            Dictionary<CyMcuElfToolPlatform, string> platformToToolPath = PdlElfToolPath(project);
            string pathToTool;
            return !platformToToolPath.TryGetValue(platform, out pathToTool) || string.IsNullOrEmpty(pathToTool) ? PDL_ELF_TOOL_NAME :  Path.GetFileName(pathToTool);
        }

        /// <summary>
        /// An enum value outside the three platforms gives an empty string.
        /// </summary>
        internal static string GetLibElfNameBasedOnPlatform(CyMcuElfToolPlatform platform)
        {
            switch (platform)
            {
                case CyMcuElfToolPlatform.WIN:
                    return MCU_LIB_ELF_NAME;
                case CyMcuElfToolPlatform.LINUX:
                case CyMcuElfToolPlatform.OSX:
                    return Path.ChangeExtension(MCU_LIB_ELF_NAME, ".a");
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Unrecognized strings map to WIN; PdlElfToolPath passes only the three matched variants.
        /// </summary>
        private static CyMcuElfToolPlatform GetMcuPlatformFromVariant(string variant)
        {
            switch (variant)
            {
                case (CYMCUELFTOOL_WINDOWS_VARIANT): return CyMcuElfToolPlatform.WIN ;
                case (CYMCUELFTOOL_LINUX_VARIANT): return CyMcuElfToolPlatform.LINUX;
                case (CYMCUELFTOOL_OSX_VARIANT): return CyMcuElfToolPlatform.OSX;
                default : return CyMcuElfToolPlatform.WIN;
            }
        }
    }
}
