/*
 * Builds the option pages for four tools (assembler, C compiler, library generator and linker) and
 * turns each option's value into command-line arguments. The constructor calls four static
 * factories. Each factory fills a list of setting objects, where every setting carries an ID,
 * display resources, a default value, and either an option-to-flag map or a formatter delegate.
 * The helpers in the second region are those formatters: each takes the project and the setting's
 * value and yields argument strings. Processor flags from GetProcessorArgs seed each tool's fixed
 * extra arguments, and GetCommandLineArgs adds code-sharing export arguments to linker invocations
 * only.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    using Base;
    using NorleNo.Common.ProjMgmt.Model;
    using Db.DeviceDb.Catalog;
    using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

    /// <summary>
    /// Clone goes through the private copy constructor and base(src) instead of the factories, so
    /// making a copy needs no build context.
    /// </summary>
    internal class CyArmMdkSettings : CyToolChainSettings
    {
        /// <summary>
        /// These IDs act as setting keys. ID_GenListFiles and ID_GenDebugInfo are reused on more
        /// than one tool page, and ID_UseMicroLib also names the linker setting that the assembler
        /// and compiler slave settings point at, so changing one of these strings affects every
        /// page that uses it.
        /// </summary>
        public const string ID_GenListFiles = "Generate List Files";
        public const string ID_GenDebugInfo = "Generate Debugging Information";
        public const string ID_SuppressWarn = "Suppress Warnings";
        public const string ID_PedanticComp = "Strict Compilation";
        public const string ID_SplitSections = "Split Sections";
        public const string ID_DefaultCharUnsign = "Default Char Unsigned";
        public const string ID_InlineFunc = "Inline Functions";
        public const string ID_GenerateMapFile = "Generate Map File";
        public const string ID_UseMicroLib = "Use MicroLib";
        public const string ID_UseDefaultLibs = "Use Default Libs";

        /// <summary>
        /// The four factories run in argument order before the base constructor. Three of them read
        /// context.Processor.Type at once through GetProcessorArgs, and context is also captured by
        /// lambdas that run whenever those settings are formatted. The library page is the only one
        /// built without context.
        /// </summary>
        internal CyArmMdkSettings(CyBuildContext context)
            : base(CreateAssemberSettings(context), CreateCompilerSettings(context), CreateLibrarySettings(), CreateLinkerSettings(context))
        {

        }

        private CyArmMdkSettings(CyArmMdkSettings src)
            : base(src)
        {
        }

        public override CyToolChainSettings Clone()
        {
            return new CyArmMdkSettings(this);
        }

        #region Setting creation
        private static JalvaLorettings CreateAssemberSettings(CyBuildContext context)
        {
            var settings = new List<CyToolChainSetting>();

            // Maps the "True" and "False" keys to the resource display values for booleans; every
            // boolean combo setting in this factory takes it as its last argument.
            var booleanOptionsMap = new Dictionary<string, string>
            {
                {"True", CyPrjMgmtResource.BooleanValueTrue},
                {"False", CyPrjMgmtResource.BooleanValueFalse}
            };

            // The lambda captures context so that FormatIncludeDirsAsm can append the project's
            // standard include paths, each prefixed with the lowercase "-i".
            settings.Add(new CyToolChainSetting("Additional Include Directories", CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.AddIncDirsName, CyPrjMgmtResource.AddIncDirsDesc, string.Empty,
                CyToolChainEditStyle.PATH_LIST, (p, v) => FormatIncludeDirsAsm(p, context, v)));


            // toggles
            var optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "-g"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            // Debug information is on by default; True maps to "-g" and False to no flag.
            settings.Add(new CyToolChainSettingComboList(ID_GenDebugInfo,
                CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GenDebugInfoName, CyPrjMgmtResource.GenDebugInfoDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueTrue, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "--no_warn"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            // Suppressing warnings is off by default, so no "--no_warn" is passed unless the user
            // enables it.
            settings.Add(new CyToolChainSettingComboList(ID_SuppressWarn, CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.SuppressWarnings, CyPrjMgmtResource.RVAsmSuppressWarningsDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueFalse, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "--list"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            // Unlike the compiler's list-file setting, which uses FormatNoFormat, this one is
            // formatted through FormatListFile so the listing path is built per source file.
            // ID_GenListFiles is also passed to JalvaLorettingsListFileGen below.
            settings.Add(new CyToolChainSettingComboList(ID_GenListFiles, CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.GenListFileName, CyPrjMgmtResource.RVGenerateListFilesDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueTrue, FormatListFile, booleanOptionsMap));
            
            // Free-text custom flags are formatted by FormatCmdArguments; the description resource
            // is filled with the assembler tool name.
            settings.Add(new CyToolChainSetting(GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE, CyPrjMgmtResource.CustomFlags,
                string.Format(CyPrjMgmtResource.CmdLineDesc,CyPrjMgmtResource.AssemblyToolName), string.Empty, CyToolChainEditStyle.TEXT, 
                CyToolChainSettings.FormatCmdArguments));

            // This setting has no editor of its own. It refers to the linker page's ID_UseMicroLib
            // setting, and FormatAsmMicroLib emits the __MICROLIB predefine only when that value
            // equals BooleanValueTrue.
            settings.Add(new CyToolChainSettingSlave(CyPropertyPagesEnums.Link, ID_UseMicroLib, CyToolChainSetting.Group.GENERAL, 
                FormatAsmMicroLib));


            // GetProcessorArgs returns a new list on every call, so the assembler-only flags added
            // here do not reach the compiler or linker arguments.
            var miscArgs = GetProcessorArgs(context.Processor.Type);
            miscArgs.Add("--diag_style=gnu");
            miscArgs.Add("--thumb");

            // Besides the settings and the help page path, this passes ID_GenListFiles and the
            // fixed arguments that are not shown as settings.
            return new JalvaLorettingsListFileGen(CyPropertyPagesEnums.Asm, CyPrjMgmtResource.AssemblyToolName, settings,
                "build/Assembler_Properties.htm", 
                ID_GenListFiles,
                miscArgs);
        }


        private static JalvaLorettings CreateCompilerSettings(CyBuildContext context)
        {
            var settings = new List<CyToolChainSetting>();

            var booleanOptionsMap = new Dictionary<string, string>
            {
                {"True", CyPrjMgmtResource.BooleanValueTrue},
                {"False", CyPrjMgmtResource.BooleanValueFalse}
            };

            // This is the same include-directory setting as the assembler's, but its prefix is the
            // uppercase "-I" through FormatIncludeDirsComp.
            settings.Add(new CyToolChainSetting("Additional Include Directories", CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.AddIncDirsName, CyPrjMgmtResource.AddIncDirsDesc,
                string.Empty, CyToolChainEditStyle.PATH_LIST, (p, v) => FormatIncludeDirsComp(p, context, v)));

            var optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "--list"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            // Here the mapped flag "--list" is used with FormatNoFormat, unlike the assembler,
            // which builds an explicit list-file path.
            settings.Add(new CyToolChainSettingComboList(ID_GenListFiles, CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.GenListFileName, CyPrjMgmtResource.RVGenerateListFilesDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueTrue, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            // The mapping is inverted. Choosing True (char unsigned) emits nothing, while the
            // default False emits "--signed_chars", so a default build passes that flag.
            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, ""},
                {CyPrjMgmtResource.BooleanValueFalse, "--signed_chars"}
            };
            settings.Add(new CyToolChainSettingComboList(ID_DefaultCharUnsign, CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.CharUnsignedName, CyPrjMgmtResource.RVCharUnsignedDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueFalse, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "-g"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            settings.Add(new CyToolChainSettingComboList(ID_GenDebugInfo,
                CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GenDebugInfoName, CyPrjMgmtResource.GenDebugInfoDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueTrue, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            // Only a configuration named exactly "Debug" gets DEBUG; every other name, including
            // "debug", gets NDEBUG. The core ID define is then appended after a semicolon. For
            // example, a Release build on processor ID 1 yields "NDEBUG;" + CORE_ID_DEFINE_PREFIX
            // + "=1" as the default value of the list setting below.
            var preprocDef = "Debug" == context.Configuration ? "DEBUG" : "NDEBUG";
            preprocDef = string.Format("{0}{1}{2}={3}", preprocDef, ';',
                CORE_ID_DEFINE_PREFIX, context.Processor.ID);

            // The list is formatted by FormatPreprocessorDefines, which also appends the project's
            // AdditionalDefines after the user's entries.
            settings.Add(new CyToolChainSetting("Preprocessor Definitions", CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.PreprocessorDefsName, CyPrjMgmtResource.KeilPreProcDefsDesc, preprocDef,
                CyToolChainEditStyle.LIST, FormatPreprocessorDefines));

            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "--strict_warnings"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            // Strict compilation is off by default; True maps to "--strict_warnings".
            settings.Add(new CyToolChainSettingComboList(ID_PedanticComp, CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.PedanticName, CyPrjMgmtResource.RVARMCCStrictCompilationDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueFalse, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "--autoinline"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            // Inline functions sits in the optimization group and is off by default; True maps to
            // "--autoinline".
            settings.Add(new CyToolChainSettingComboList(ID_InlineFunc, CyToolChainSetting.Group.OPTIMIZATION,
                CyPrjMgmtResource.InlineFunctionsName, CyPrjMgmtResource.RVInlineFunctionsDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueFalse, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            // Optimization
            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.OptimizationLevelNone, "-O0"},
                {CyPrjMgmtResource.OptimizationLevelSize, "-Ospace"},
                {CyPrjMgmtResource.OptimizationLevelSpeed, "-O3"}
            };

            // Maps the "None", "Size" and "Speed" keys to their display values, as
            // booleanOptionsMap does for the toggles.
            var numMap = new Dictionary<string, string>
            {
                {"None", CyPrjMgmtResource.OptimizationLevelNone},
                {"Size", CyPrjMgmtResource.OptimizationLevelSize},
                {"Speed", CyPrjMgmtResource.OptimizationLevelSpeed}
            };
            // A configuration named exactly "Debug" defaults to None (-O0), and any other
            // configuration defaults to Size (-Ospace). Speed (-O3) is never chosen as a default.
            var optLevelVal = "Debug" == context.Configuration
                ? CyPrjMgmtResource.OptimizationLevelNone
                : CyPrjMgmtResource.OptimizationLevelSize;
            settings.Add(new CyToolChainSettingComboList("Optimization Level", CyToolChainSetting.Group.OPTIMIZATION,
                CyPrjMgmtResource.OptimizationLevelName, CyPrjMgmtResource.GnuOptLevelDesc, optionsMap, optLevelVal,
                CyToolChainSettings.FormatNoFormat, numMap));

            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "--split_sections"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            // Split sections is on by default, so "--split_sections" is passed unless the user
            // turns it off.
            settings.Add(new CyToolChainSettingComboList(ID_SplitSections, CyToolChainSetting.Group.OPTIMIZATION,
                CyPrjMgmtResource.SplitSectionsName, CyPrjMgmtResource.SplitSectionsDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueTrue, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            settings.Add(new CyToolChainSetting(GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE, CyPrjMgmtResource.CustomFlags,
                string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.C_Cpp_CompilerToolName), 
                string.Empty, CyToolChainEditStyle.TEXT, CyToolChainSettings.FormatCmdArguments));

            // This is the compiler counterpart of the assembler slave: FormatCompileMicroLib emits
            // "-D__MICROLIB" when the linker's Use MicroLib value equals BooleanValueTrue.
            settings.Add(new CyToolChainSettingSlave(CyPropertyPagesEnums.Link, ID_UseMicroLib,
                CyToolChainSetting.Group.GENERAL, FormatCompileMicroLib));

            // Beyond the processor flags, the compiler always gets "--C99" and the gnu diagnostic
            // style.
            var miscArgs = GetProcessorArgs(context.Processor.Type);
            miscArgs.Add("--C99");
            miscArgs.Add("--diag_style=gnu");

            return new JalvaLorettingsListFileGen(CyPropertyPagesEnums.Compile, CyPrjMgmtResource.C_Cpp_CompilerToolName,
                settings,
                "build/Compiler_Properties.htm",
                ID_GenListFiles,
                miscArgs);
        }


        /// <summary>
        /// The library generator exposes only custom flags. These are formatted with FormatNoFormat
        /// rather than FormatCmdArguments, and no processor arguments or fixed extra arguments are
        /// added.
        /// </summary>
        private static JalvaLorettings CreateLibrarySettings()
        {
            var settings = new List<CyToolChainSetting>();

            settings.Add(new CyToolChainSetting(GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE, CyPrjMgmtResource.CustomFlags,
                string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.LibraryGenToolName), string.Empty,
                CyToolChainEditStyle.TEXT, CyToolChainSettings.FormatNoFormat));

            return new JalvaLorettings(CyPropertyPagesEnums.LibGen, CyPrjMgmtResource.LibraryGenToolName, settings,
                "build/Library_Generation_Properties.htm");
        }


        private static JalvaLorettings CreateLinkerSettings(CyBuildContext context)
        {
            var settings = new List<CyToolChainSetting>();

            var booleanOptionsMap = new Dictionary<string, string>
            {
                {"True", CyPrjMgmtResource.BooleanValueTrue},
                {"False", CyPrjMgmtResource.BooleanValueFalse}
            };


            // Library files are passed trimmed and with no option prefix; library directories go
            // through FormatIncludePath instead.
            settings.Add(new CyToolChainSetting("Additional Libraries", CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.AddLibraryName, CyPrjMgmtResource.RVAddLibDesc, string.Empty,
                CyToolChainEditStyle.FILE_LIST, FormatIncludeFiles));

            // Each directory becomes a pair of arguments, "--userlibpath" followed by the trimmed
            // path.
            settings.Add(new CyToolChainSetting("Additional Library Directories", CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.AddLibDirNam, CyPrjMgmtResource.RVAddLibDirDesc, 
                string.Empty, CyToolChainEditStyle.PATH_LIST, FormatIncludePath));

            var optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "--library_type=microlib"}, 
                {CyPrjMgmtResource.BooleanValueFalse,""}
            };
            // MicroLib is on by default. This is the value the assembler and compiler slave
            // settings refer to by ID_UseMicroLib, so changing its default changes their output as
            // well.
            settings.Add(new CyToolChainSettingComboList(ID_UseMicroLib, CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.UseMicroLibName, CyPrjMgmtResource.UseMicroLibDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueTrue, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, "--map --list"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            // The option map holds "--map --list" as one string, but the formatter FormatMapFile
            // yields "--map" and "--list" as separate arguments, followed by the map file path.
            settings.Add(new CyToolChainSettingComboList(ID_GenerateMapFile,
                CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GenMapFileName, CyPrjMgmtResource.RVGenMapFileDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueTrue, FormatMapFile, booleanOptionsMap));

            // The lambda captures context for the relative-path lookup. Its formatter also emits
            // the bootloader --keep arguments, so those appear even when no custom script is set.
            settings.Add(new CyToolChainSetting("Custom Linker Script", CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GnuCustomLinkerScriptName,
                CyPrjMgmtResource.GnuCustomLinkerScriptDesc, string.Empty, CyToolChainEditStyle.FILE,
                (proj, value) => FormatReturnLinkerScript(proj, context, value)));

            // The mapping is inverted: keeping debug information adds nothing, and turning it off
            // adds "--no_debug".
            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, ""}, 
                {CyPrjMgmtResource.BooleanValueFalse, "--no_debug"}
            };
            settings.Add(new CyToolChainSettingComboList(ID_GenDebugInfo,
                CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GenDebugInfoName, CyPrjMgmtResource.RVGenDebugInfoDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueTrue, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            optionsMap = new Dictionary<string, string>
            {
                {CyPrjMgmtResource.BooleanValueTrue, ""}, 
                {CyPrjMgmtResource.BooleanValueFalse, "--no_scanlib"}
            };
            // Using the default libraries is on by default; turning it off adds "--no_scanlib".
            settings.Add(new CyToolChainSettingComboList(ID_UseDefaultLibs,
                CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GnuUseDefaultLibsName, CyPrjMgmtResource.RVUseDefaultLibsDesc,
                optionsMap, CyPrjMgmtResource.BooleanValueTrue, CyToolChainSettings.FormatNoFormat, booleanOptionsMap));

            settings.Add(new CyToolChainSetting(GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE, CyPrjMgmtResource.CustomFlags,
                string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.LinkerToolName), string.Empty, CyToolChainEditStyle.TEXT,
                CyToolChainSettings.FormatCmdArguments));

            // The linker always gets "--no_startup" along with the processor flags and the gnu
            // diagnostic style.
            var miscArgs = GetProcessorArgs(context.Processor.Type);
            miscArgs.Add("--diag_style=gnu");
            miscArgs.Add("--no_startup");

            return new JalvaLorettings(CyPropertyPagesEnums.Link, CyPrjMgmtResource.LinkerToolName, settings,
                "build/Linker_Properties.htm", miscArgs);
        }

        /// <summary>
        /// The switch has no default branch, so any other processor type yields an empty list and
        /// no --cpu flag is passed. Only CortexM4 adds a second argument, the "--fpu" option.
        /// </summary>
        private static List<string> GetProcessorArgs(CyDcProcessorType processor)
        {
            var miscArgs= new List<string>();
            switch (processor)
            {
                case CyDcProcessorType.CortexM0:
                    miscArgs.Add("--cpu=Cortex-M0");
                    break;
                case CyDcProcessorType.CortexM0p:
                    miscArgs.Add("--cpu=Cortex-M0plus");
                    break;
                case CyDcProcessorType.CortexM3:
                    miscArgs.Add("--cpu=Cortex-M3");
                    break;
                case CyDcProcessorType.CortexM4:
                    miscArgs.Add("--cpu=Cortex-M4");
                    miscArgs.Add("--fpu=softvfp+fpv4-sp");
                    break;
                case CyDcProcessorType.CortexM7:
                    miscArgs.Add("--cpu=Cortex-M7");
                    break;
            }

            return miscArgs;
        }

        #endregion

        #region Helpers
        private static IEnumerable<string> FormatIncludeDirsAsm(CyPrjMgmtProject proj, CyBuildContext context,
            string value)
        {
            return FormatIncludeDirs(proj, context, value, "-i");
        }
        private static IEnumerable<string> FormatIncludeDirsComp(CyPrjMgmtProject proj, CyBuildContext context, string value)
        {
            return FormatIncludeDirs(proj, context, value, "-I");
        }

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated; the project's
        /// standard paths are read at that time. User entries come first, followed by
        /// proj.GetStdIncPaths(context). The prefix is joined with no space and the entries are not
        /// trimmed, so an item "inc" with arg "-I" yields "-Iinc".
        /// </summary>
        private static IEnumerable<string> FormatIncludeDirs(CyPrjMgmtProject proj, CyBuildContext context,
            string value, string arg)
        {
            var items = CyBasic.ConvertStringToList(value);
            items.AddRange(proj.GetStdIncPaths(context));

            foreach (var dir in items)
            {
                yield return arg + dir;
            }
        }
        /// <summary>
        /// Each define becomes two arguments, "-D" and the trimmed text. User entries come first,
        /// then the project's AdditionalDefines; for example, items "DEBUG" and " X=1" yield "-D",
        /// "DEBUG", "-D", "X=1".
        /// </summary>
        private static IEnumerable<string> FormatPreprocessorDefines(CyPrjMgmtProject proj, string value)
        {
            var defines = CyBasic.ConvertStringToList(value);
            defines.AddRange(proj.AdditionalDefines);

            foreach (var def in defines)
            {
                yield return "-D";
                yield return def.Trim();
            }
        }

        /// <summary>
        /// A null or empty value yields nothing. Otherwise a single "--list=" argument is built
        /// from the output-directory and compile-file macros with a ".lst" extension, and the
        /// macros are left unexpanded here.
        /// </summary>
        private static IEnumerable<string> FormatListFile(CyPrjMgmtProject proj, string value)
        {
            // if list file generation is on, then proceed
            if (!string.IsNullOrEmpty(value))
            {
                yield return "--list=" + CyToolchainBase.OutputDirMacro + "/" + CyToolchainBase.CompileFileMacro + ".lst";
            }
        }

        /// <summary>
        /// A null or empty value yields nothing. Otherwise three arguments are yielded, the last
        /// being a path made of the output-directory macro, the project short-name macro and
        /// ".map".
        /// </summary>
        private static IEnumerable<string> FormatMapFile(CyPrjMgmtProject proj, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                yield return "--map";
                yield return "--list";
                yield return CyToolchainBase.OutputDirMacro + "/" + CyToolchainBase.ProjectShortNameMacro +
                             ".map";
            }
        }

        private static IEnumerable<string> FormatIncludeFiles(CyPrjMgmtProject proj, string value)
        {
            foreach (var lib in CyBasic.ConvertStringToList(value))
            {
                yield return lib.Trim();
            }
        }

        private static IEnumerable<string> FormatIncludePath(CyPrjMgmtProject proj, string value)
        {
            foreach (var lib in CyBasic.ConvertStringToList(value))
            {
                yield return "--userlibpath";
                yield return lib.Trim();
            }
        }

        /// <summary>
        /// If the relative script path is non-empty, "--scatter" and the path are yielded first.
        /// Then, for a PrivoNo executable whose variation is Bootloader, MultiAppBootloader or
        /// Launcher, the bootloader checksum and size symbol names are each kept with "--keep=". If
        /// GetBootloaderData returns an error, those two arguments are skipped without notice.
        /// Other projects and other variations add nothing after the scatter pair.
        /// </summary>
        private static IEnumerable<string> FormatReturnLinkerScript(CyPrjMgmtProject proj, CyBuildContext context, string value)
        {
            value = GetRelativeLinkerScriptPath(proj, context, value);

            if (!string.IsNullOrEmpty(value))
            {
                yield return "--scatter";
                yield return value;
            }

            var exeProj = proj as CyPrjMgmtProjectPrivoNoExe;
            if (exeProj != null)
            {
                var variation = exeProj.BuildVariation;
                if (variation == DralaLixProjectVariation.Bootloader ||
                    variation == DralaLixProjectVariation.MultiAppBootloader ||
                    variation == DralaLixProjectVariation.Launcher)
                {
                    CyBootloaderBuildData btldrData;
                    var err = exeProj.GetBootloaderData(out btldrData);
                    if (err.IsOk)
                    {
                        yield return "--keep=" + btldrData.BootloaderChecksumName;
                        yield return "--keep=" + btldrData.BootloaderSizeName;
                    }
                }
            }
        }

        /// <summary>
        /// This compares the value with BooleanValueTrue by exact string equality, so any other
        /// value, null included, yields an empty array.
        /// </summary>
        private static IEnumerable<string> FormatAsmMicroLib(CyPrjMgmtProject proj, string value)
        {
            if (value == CyPrjMgmtResource.BooleanValueTrue)
            {
                return new[] { "--predefine=__MICROLIB SETA 1" };
            }

            return new string[0];
        }

        /// <summary>
        /// This uses the same exact comparison as FormatAsmMicroLib but emits a compiler define
        /// instead of an assembler predefine.
        /// </summary>
        private static IEnumerable<string> FormatCompileMicroLib(CyPrjMgmtProject proj, string value)
        {
            if (value == CyPrjMgmtResource.BooleanValueTrue)
            {
                return new[]{"-D__MICROLIB"};
            }

            return new string[0];
        }

        /// <summary>
        /// The base arguments are copied into a new list. Only LINK gets the code-sharing export
        /// arguments appended after them, and every other tool receives the base arguments
        /// unchanged.
        /// </summary>
        public override IEnumerable<string> GetCommandLineArgs(CyPrjMgmtProject proj, CyToolChainTool tool)
        {
            var listFile = new List<string>(base.GetCommandLineArgs(proj, tool));
            switch (tool)
            {
                case CyToolChainTool.LINK:
                {
                    // A project that is not a PrivoNo executable becomes null here, and
                    // GenerateCodeSharingExportArgs returns an empty list for it.
                    var exePrj = proj as CyPrjMgmtProjectPrivoNoExe;
                    listFile.AddRange(GenerateCodeSharingExportArgs(exePrj));
                    break;
                }
            }
            return listFile;
        }

        /// <summary>
        /// Returns an empty list when exePrj is null or the project is not exporting code. When
        /// exporting, First() needs at least one selected processor and throws
        /// InvalidOperationException otherwise; only that first processor is used. Once exporting,
        /// "--symdefs=exported_symbols.obj" is always appended last, even if no symbol was kept.
        /// </summary>
        internal static List<string> GenerateCodeSharingExportArgs(CyPrjMgmtProjectPrivoNoExe exePrj)
        {
            var retVal = new List<string>();

            if (exePrj != null)
            {
                if (exePrj.IsExportingCode())
                {
                    // Export only supports a single core
                    var proc = exePrj.SelectedProcessors.First();
                    // This key must equal the build type under which each archive recorded its
                    // symbols; if the lookup below misses, that archive contributes no --keep
                    // arguments.
                    var buildType = new CyBuildType(CyFileType.LIBRARY, new List<CyDcProcessorType> {proc.Type},
                        null, new List<string> { "ARM MDK Generic" }, null);

                    // Add the exported symbols option
                    foreach (var archive in exePrj.GetExportedCodeShareArchives())
                    {
                        ISet<string> symbols;
                        if (archive.Symbols.TryGetValue(buildType, out symbols))
                        {
                            foreach (var sym in symbols)
                            {
                                IDictionary<string, string> renamedSymbols;
                                // A symbol is kept unless the archive's renamed map for this build
                                // type contains it; an archive with no renamed map keeps every
                                // symbol. For example, symbols {a, b} with b renamed produce
                                // "--keep=a", followed by the symdefs argument.
                                if (!archive.RenamedSymbols.TryGetValue(buildType, out renamedSymbols) || !renamedSymbols.ContainsKey(sym))
                                {
                                    retVal.Add("--keep=" + sym);
                                }
                            }
                        }
                    }

                    // Define the name of the custom object containing all the exported symbols
                    retVal.Add("--symdefs=exported_symbols.obj");
                }
            }

            return retVal;
        }
        #endregion
    }
}
