/*
 * Builds the default per-tool settings for the IAR ARM toolchain (assembler, compiler, library
 * generator and linker) and turns each tool's command-line text into argument sequences at build
 * time. The constructor runs four static factories, each returning a JalvaLorettings whose
 * defaults depend on the build context's configuration name and processor. The formatting lambdas
 * stored in those settings capture that context and only run later, when a project's arguments are
 * produced. Linker formatting rewrites the flag text so it names an entry point and the project's
 * linker script. GetCommandLineArgs then appends link-only flags for projects that export or
 * import shared code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows.Forms;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// Holds the settings for the IAR toolchain
    /// </summary>
    internal class CyArmIarSettings : CyToolChainSettings
    {
        /// <summary>
        /// Linker option tokens. Entry and config are found by substring search in the user's flag
        /// text, so any existing occurrence stops the default from being added again.
        /// </summary>
        private const string SEMIHOSTING_ARG = "--semihosting";
        private const string ENTRY_ARG = "--entry";
        private const string CONFIG_ARG = "--config";

        /// <summary>
        /// The context passed here is captured by the formatting lambdas, so include paths and
        /// linker scripts are resolved against this build's processor and configuration.
        /// </summary>
        internal CyArmIarSettings(CyBuildContext context)
            : base(CreateAssemberSettings(context),
                   CreateCompilerSettings(context),
                   CreateLibrarySettings(),
                   CreateLinkerSettings(context))
        {

        }

        /// <summary>
        /// Copy constructor used only by Clone; all copying is done by the base constructor.
        /// </summary>
        private CyArmIarSettings(CyArmIarSettings src)
            : base(src)
        {

        }

        public override CyToolChainSettings Clone()
        {
            return new CyArmIarSettings(this);
        }

        /// <summary>
        /// Returns "--cpu" followed by the IAR core name, e.g. CortexM0p gives ["--cpu",
        /// "Cortex-M0+"]. For any processor type not listed, the list holds "--cpu" alone with no
        /// name.
        /// </summary>
        private static List<String> GetProcessorArgs(CyDcProcessorType processor)
        {
            var procArgs = new List<string> { "--cpu" };
            switch (processor)
            {
                case CyDcProcessorType.CortexM0:
                    procArgs.Add("Cortex-M0");
                    break;
                case CyDcProcessorType.CortexM0p:
                    procArgs.Add("Cortex-M0+");
                    break;
                case CyDcProcessorType.CortexM3:
                    procArgs.Add("Cortex-M3");
                    break;
                case CyDcProcessorType.CortexM4:
                    procArgs.Add("Cortex-M4");
                    break;
                case CyDcProcessorType.CortexM7:
                    procArgs.Add("Cortex-M7");
                    break;
            }
            return procArgs;
        }

        /// <summary>
        /// Yields one "-I" token per standard include path before the user's arguments, so include
        /// directories always come first. For example, paths A and B with value "-w" give "-IA",
        /// "-IB" and then whatever FormatCmdArguments yields for "-w". The paths are read lazily,
        /// when the sequence is enumerated.
        /// </summary>
        private static IEnumerable<string> FormatCmdArgumentsWithIncDirs(CyPrjMgmtProject proj, CyBuildContext context,
                string value)
        {
            foreach(string dir in proj.GetStdIncPaths(context))
            {
                yield return "-I" + dir;
            }

            foreach(string arg in FormatCmdArguments(proj, value))
            {
                yield return arg;
            }
        }

        /// <summary>
        /// Assembler defaults differ only in the DEBUG or NDEBUG define. The match against "Debug"
        /// is exact and case-sensitive, so any other configuration name, such as "Release", gets
        /// NDEBUG.
        /// </summary>
        private static JalvaLorettings CreateAssemberSettings(CyBuildContext context)
        {
            var l = new List<CyToolChainSetting>();

            string defArgs = ("Debug" == context.Configuration) ?
                "-s+ -M<> -w+ -r -DDEBUG --fpu None" :
                "-s+ -M<> -w+ -r -DNDEBUG --fpu None";

            l.Add(new CyToolChainSetting(GROUP_CMD_LINE,
                                         CyToolChainSetting.Group.COMMAND_LINE,
                                         CyPrjMgmtResource.CustomFlags,
                                         String.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.AssemblyToolName),
                                         defArgs,
                                         CyToolChainEditStyle.TEXT,
                                         (p, v) => { return FormatCmdArgumentsWithIncDirs(p, context, v); }));
       

            // The processor arguments ("--cpu ...") are handed to the settings object separately
            // from the editable command-line text.
            return new JalvaLorettings(
                CyPropertyPagesEnums.Asm,
                CyPrjMgmtResource.AssemblyToolName,
                l,
                @"build/Assembler_Properties.htm",
                GetProcessorArgs(context.Processor.Type)
                );
        }

        /// <summary>
        /// Compiler defaults: a preprocessor list setting plus a free-text command line that
        /// repeats the same defines.
        /// </summary>
        private static JalvaLorettings CreateCompilerSettings(CyBuildContext context)
        {
            var l = new List<CyToolChainSetting>();

            // Example: in Debug with processor ID 0 this becomes "-D DEBUG -D
            // <CORE_ID_DEFINE_PREFIX>=0".
            String preprocessorOption = ("Debug" == context.Configuration) ? "-D DEBUG" : "-D NDEBUG";
            preprocessorOption = String.Format("{0} -D {1}={2}", preprocessorOption, CORE_ID_DEFINE_PREFIX,
                context.Processor.ID);

            // Its formatter emits the project's additional defines first, then include
            // directories, then these values.
            l.Add(new CyToolChainSetting("Preprocessor Definitions",
                                         CyToolChainSetting.Group.GENERAL,
                                         CyPrjMgmtResource.PreprocessorDefsName,
                                         CyPrjMgmtResource.PreprocessorDefsDesc,
                                         preprocessorOption,
                                         CyToolChainEditStyle.LIST,
                                         (p, v) => { return FormatCompileLinkCmdArguments(p, context, v); }));

            // Debug turns optimisation off (-On plus the --no_* flags). Both variants keep
            // --debug, little-endian, -e and no FPU.
            String cmdDefaults = ("Debug" == context.Configuration) ?  preprocessorOption + " --no_cse --no_unroll --no_inline --no_code_motion --no_tbaa --no_clustering --no_scheduling --debug --endian=little -e --fpu=None -On --no_wrap_diagnostics" :
              preprocessorOption + " --debug --endian=little -e --fpu=None --no_wrap_diagnostics";
            
            l.Add(new CyToolChainSetting(GROUP_CMD_LINE,
                                         CyToolChainSetting.Group.COMMAND_LINE,
                                         CyPrjMgmtResource.CustomFlags,
                                         String.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.C_Cpp_CompilerToolName),
                                         cmdDefaults,
                                         CyToolChainEditStyle.TEXT,
                                         (p, v) => { return FormatCmdArgumentsWithIncDirs(p, context, v); }));

            return new JalvaLorettings(
                CyPropertyPagesEnums.Compile,
                CyPrjMgmtResource.C_Cpp_CompilerToolName,
                l,
                @"build/Compiler_Properties.htm",
                 GetProcessorArgs(context.Processor.Type)
                );
        }

        /// <summary>
        /// The library generator needs no context. Its only setting defaults to empty, is passed
        /// through FormatNoFormat, and gets no processor arguments.
        /// </summary>
        private static JalvaLorettings CreateLibrarySettings()
        {
            var l = new List<CyToolChainSetting>();

            l.Add(new CyToolChainSetting(GROUP_CMD_LINE,
                                         CyToolChainSetting.Group.COMMAND_LINE,
                                         CyPrjMgmtResource.CustomFlags,
                                         String.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.LibraryGenToolName),
                                         String.Empty,
                                         CyToolChainEditStyle.TEXT,
                                         FormatNoFormat));

            return new JalvaLorettings(
                CyPropertyPagesEnums.LibGen,
                CyPrjMgmtResource.LibraryGenToolName,
                l,
                @"build/Library_Generation_Properties.htm"
                );
        }

        /// <summary>
        /// The linker's default text is only the semihosting flag; FormatLinkCmdArguments adds the
        /// entry point and config file when arguments are formatted.
        /// </summary>
        private static JalvaLorettings CreateLinkerSettings(CyBuildContext context)
        {
            var l = new List<CyToolChainSetting>();
            string scriptPattern = BrisaTiaToolsUtils.CyArmIarLinkScriptName(context.Processor.Type, string.Empty);
            string defArgs = SEMIHOSTING_ARG;
            Func<CyPrjMgmtProject, string, IEnumerable<string>> formattingFunction = 
                (proj, value) => FormatLinkCmdArguments(proj, context, value);

            l.Add(new CyToolChainSetting(GROUP_CMD_LINE,
                                         CyToolChainSetting.Group.COMMAND_LINE,
                                         CyPrjMgmtResource.CustomFlags,
                                         String.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.LinkerToolName),
                                         defArgs,
                                         CyToolChainEditStyle.TEXT,
                                         formattingFunction));
            return new JalvaLorettings(
                CyPropertyPagesEnums.Link,
                CyPrjMgmtResource.LinkerToolName,
                l,
                @"build/Linker_Properties.htm"
                );
        }

        /// <summary>
        /// Each additional define becomes two separate tokens, "-D" and the define itself, followed
        /// by include directories and the user's arguments.
        /// </summary>
        private static IEnumerable<string> FormatCompileLinkCmdArguments(CyPrjMgmtProject proj, CyBuildContext context, string value)
        {
            foreach (string def in proj.AdditionalDefines)
            {
                yield return "-D";
                yield return def;
            }

            foreach (string val in FormatCmdArgumentsWithIncDirs(proj, context, value))
            {
                yield return val;
            }
        }

        /// <summary>
        /// Only CyPrjMgmtProjectPrivoNoExe projects have their text rewritten; any other project's
        /// value reaches FormatCmdArguments unchanged.
        /// </summary>
        private static IEnumerable<string> FormatLinkCmdArguments(CyPrjMgmtProject proj, CyBuildContext context, string value)
        {
            var privonoExe = proj as CyPrjMgmtProjectPrivoNoExe;
            if (privonoExe != null)
            {
                // Devices without driver-style APIs: append the entry and config options when they
                // are missing, e.g. "--semihosting" becomes "--semihosting --entry
                // __iar_program_start" followed by "--config" and the script name. Trim only
                // removes whitespace at the ends.
                if (!privonoExe.SelectedDevice.UsesDriverStyleApis())
                {
                    string scriptName = BrisaTiaToolsUtils.CyArmIarLinkScriptName(context.Processor.Type, string.Empty);
                    if (!value.Contains(ENTRY_ARG))
                    {
                        value = string.Format("{0} {1} {2} ", value, ENTRY_ARG, "__iar_program_start");
                    }

                    if (!value.Contains(CONFIG_ARG))
                    {
                        value = string.Format("{0} {1} {2}", value, CONFIG_ARG, scriptName);
                    }
                    value = value.Trim();

                    // The bare script name is replaced with the project's linker script, relative
                    // to the project directory when both conversions succeed and that path is not
                    // already present. If absolute conversion fails, a non-empty script string is
                    // used as-is. If the relative conversion fails, the bare name stays.
                    String linkerScript = CyToolchainBase.GetLinkerScript(privonoExe, context);
                
                    CyRsltOrErr<CyAbsPath> absPath = CyAbsPath.Convert(linkerScript);
                    if(absPath.IsOk)
                    {
                        var relPathResult = CySysPath.TryMakeRelative(absPath.Value, privonoExe.DirectoryName);
                        if(relPathResult.IsOk)
                        {
                            
                            string relativeLnkerScriptPath = relPathResult.Value.ToString();
                            if(!value.Contains(relativeLnkerScriptPath))
                            {
                                value = value.Replace(scriptName, relativeLnkerScriptPath);
                            }
                        }
                    }
                    else if(!string.IsNullOrEmpty(linkerScript))
                    {
                        value = value.Replace(scriptName, linkerScript);
                    }
                }
                else
                {
                    // Driver-style devices: if no relative script path is found, the value is left
                    // alone. Otherwise "--config <path>" is appended, or every token that follows
                    // a "--config" token is overwritten.
                    string relativeLnkerScriptPath = GetRelativeLinkerScriptPath(proj, context, string.Empty);
                    if(!string.IsNullOrEmpty(relativeLnkerScriptPath))
                    {
                        if (!value.Contains(CONFIG_ARG))
                        {
                            value = string.Format("{0} {1} {2}", value, CONFIG_ARG, relativeLnkerScriptPath);
                        }
                        else
                        {
                            // Splitting drops empty entries, so runs of spaces collapse to single
                            // spaces when the tokens are rejoined. A trailing "--config" with
                            // nothing after it is not changed, because the loop stops one token
                            // before the end. Example: "--semihosting --config old.icf" becomes
                            // "--semihosting --config <path>".
                            string[] tokens = value.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < (tokens.Length - 1); i++)
                            {
                                if (tokens[i] == CONFIG_ARG)
                                {
                                    tokens[i + 1] = relativeLnkerScriptPath;
                                }
                            }
                            value = string.Join(" ", tokens);
                        }
                    }
                }
            }

            // Every branch ends here, so the rewritten text is tokenised the same way as any other
            // tool's flags.
            return FormatCmdArguments(proj, value);
        }
        
        /// <summary>
        /// Non-link tools get the base arguments unchanged. Link adds "--keep" entries when
        /// exporting and a diagnostic suppression when importing. The two checks are independent,
        /// so both can apply, with the keeps coming first.
        /// </summary>
        public override IEnumerable<string> GetCommandLineArgs(CyPrjMgmtProject proj, CyToolChainTool tool)
        {
            IEnumerable<string> cmdLineArgs;
            if(tool == CyToolChainTool.LINK)
            {
                var args = new List<string>(base.GetCommandLineArgs(proj, tool));
                var privonoExe = proj as CyPrjMgmtProjectPrivoNoExe;
                if (privonoExe != null)
                {
                    if (privonoExe.IsExportingCode())
                    {
                        // need to retain unresolved references for shared code archives
                        var processorList = new List<CyDcProcessorType>();
                        // Collects distinct processor types in first-seen order; the list forms
                        // part of the build-type key used to look up archive symbols.
                        foreach (var processor in privonoExe.SelectedDevice.UsableProcessors)
                        {
                            if (!processorList.Contains(processor.Type))
                            {
                                processorList.Add(processor.Type);
                            }
                        }

                        // The key is a LIBRARY build type for the processors collected above under
                        // the "ARM IAR Generic" toolchain name. Archives with no symbol set for
                        // this key add nothing.
                        var buildType = new CyBuildType(CyFileType.LIBRARY, processorList, null, new[] { "ARM IAR Generic", }, null);
                        foreach (var codeShareArchive in privonoExe.GetExportedCodeShareArchives())
                        {
                            ISet<string> symbols;
                            if (codeShareArchive.Symbols.TryGetValue(buildType, out symbols))
                            {
                                // Every symbol is kept unless the archive renamed it for this
                                // build type; without a rename map, all symbols are kept. For
                                // example, symbols {a, b} with b renamed give only "--keep=a".
                                foreach (string symbol in symbols)
                                {
                                    IDictionary<string, string> renamedSymbols;
                                    if(!codeShareArchive.RenamedSymbols.TryGetValue(buildType, out renamedSymbols)
                                        || !renamedSymbols.ContainsKey(symbol))
                                    {
                                        args.Add("--keep=" + symbol);
                                    }
                                }
                            }
                        }
                    }

                    if (privonoExe.IsImportingCode())
                    {
                        args.Add("--diag_suppress=Lp023");
                    }
                }
                // The list holds the base arguments first, then the appended flags in the order
                // they were added.
                cmdLineArgs = args;
            }
            else
            {
                cmdLineArgs = base.GetCommandLineArgs(proj, tool);
            }

            return cmdLineArgs;
        }
    }
}
