/*
 * Builds the GCC-for-ARM option pages for the assembler, compiler, library generator and linker,
 * each as a list of settings that turn a stored choice into command-line arguments. The
 * constructor runs four static factories and passes their results to the base class. The library
 * factory needs no build context; the others read the configuration name and processor from it.
 * Most choices are combo lists that map a display value to flag text and hand that text to a
 * formatter, while path and list fields use the Format methods at the end, which yield argument
 * tokens lazily. Processor flags from GetProcessorArgs are attached to the assembler, compiler and
 * linker pages.
 */
namespace NorleNo.Common.ProjMgmt.Toolchains
{
    using System;
    using System.Collections.Generic;
    using NorleNo.Common.Base;
    using NorleNo.Common.ProjMgmt.Model;

    public class CyArmGccSettings : CyToolChainSettings
    {
        #region Constants

        /// <summary>
        /// Setting identifiers passed as the first argument of each setting. ID_GenListFiles is
        /// also handed to JalvaLorettingsListFileGen, and the linker's slave entries refer to
        /// compiler settings by these IDs, so renaming one changes every page that uses it.
        /// </summary>
        public const string ID_GenDebugInfo = "Generate Debugging Information";
        public const string ID_JoinDataTextSec = "Join Data and Text Sections";
        public const string ID_GenListFiles = "Create Listing File";
        public const string ID_SuppressWarn = "Suppress Warnings";
        public const string ID_WarnLevel = "Warning Level";
        public const string ID_StructRetMethod = "Struct Return Method";
        public const string ID_VerboseAsm = "Verbose Asm";
        public const string ID_InlineFunc = "Inline Functions";
        public const string ID_RmvUnusedFunc = "Remove Unused Functions";
        public const string ID_DefaultCharUnsign = "Default Char Unsigned";
        public const string ID_PedanticComp = "Pedantic Compilation";
        public const string ID_WarnAsErr = "Warnings as Errors";
        public const string ID_GenerateMapFile = "Generate Map File";
        public const string ID_UseDefaultLibs = "Use Default Libs";
        public const string ID_UseNanoLib = "Use Nano Lib";
        public const string ID_PrintfFloat = "Enable Float printf";

        /// <summary>
        /// Flag text placed in the combo maps below. Val_FuncSects feeds the compiler's
        /// unused-function option and Val_GCSects feeds the linker's option of the same ID.
        /// </summary>
        public const string Val_FuncSects = "-ffunction-sections";
        public const string Val_FatLTO = "-ffat-lto-objects";
        public const string Val_NanoLib = "-specs=nano.specs";
        public const string Val_GCSects = "-Wl,--gc-sections";
        /// <summary>
        /// Stored keys for the warning-level and struct-return combos, each paired with a localized
        /// display string in a value map. ID_WarnValueNone and ID_WarnValueHigh are also reused as
        /// keys in the optimization-level map.
        /// </summary>
        public const string ID_WarnValueNone = "None";
        public const string ID_WarnValueLow = "Low";
        public const string ID_WarnValueHigh = "High";
        public const string ID_StructReturnValueDefault = "System Default";
        public const string ID_StructReturnValueMemory = "Memory";
        public const string ID_StructReturnValueRegister = "Register";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// The factories are static because they run before the instance exists. Their results go
        /// to the base in the order assembler, compiler, library, linker, and the same context
        /// object is given to the assembler, compiler and linker factories.
        /// </summary>
        internal CyArmGccSettings(CyBuildContext context) : base(CreateAssemberSettings(context), CreateCompilerSettings(context), CreateLibrarySettings(), CreateLinkerSettings(context))
        {
        }

        /// <summary>
        /// Copy constructor used only by Clone; all copying is left to the base constructor.
        /// </summary>
        private CyArmGccSettings(CyArmGccSettings src) : base(src)
        {
        }

        /// <summary>
        /// Returns a new CyArmGccSettings rather than a base instance, so a clone keeps this
        /// toolchain's type.
        /// </summary>
        public override CyToolChainSettings Clone()
        {
            return new CyArmGccSettings(this);
        }

        #endregion Constructors

        #region Settings Creation

        /// <summary>
        /// Builds the assembler page: include dirs, listing file, debug info, joined sections,
        /// warning suppression and custom flags, followed by the processor arguments.
        /// </summary>
        private static JalvaLorettings CreateAssemberSettings(CyBuildContext context)
        {
            var settings = new List<CyToolChainSetting>();
            // Pairs the plain keys "True" and "False" with the localized boolean display strings.
            // Every boolean combo on this page receives it as its last argument, together with a
            // flag map whose keys are those same display strings.
            var valueMap = new Dictionary<string, string>
                           {
                               {"True", CyPrjMgmtResource.BooleanValueTrue},
                               {"False", CyPrjMgmtResource.BooleanValueFalse}
                           };

            // The format delegate only gets the project and the value, so an anonymous method
            // captures context and forwards it to FormatIncludeDirs. The user's directories come
            // out before the project's standard include paths.
            settings.Add(new CyToolChainSetting("Additional Include Directories", CyToolChainSetting.Group.GENERAL,
                                                CyPrjMgmtResource.AddIncDirsName, CyPrjMgmtResource.AddIncDirsDesc, string.Empty,
                                                CyToolChainEditStyle.PATH_LIST, delegate(CyPrjMgmtProject p, string v)
                                                {
                                                    return FormatIncludeDirs(p, context, v);
                                                }));

            var listMap = new Dictionary<string, string>
                          {
                              {CyPrjMgmtResource.BooleanValueTrue, "-alh"},
                              {CyPrjMgmtResource.BooleanValueFalse, ""}
                          };
            // For the assembler the listing flag is "-alh", and FormatListFile turns it into
            // "-alh=<OutputDirMacro>/<CompileFileMacro>.lst". When the choice is false the flag is
            // "", and FormatListFile yields nothing.
            settings.Add(new CyToolChainSettingComboList(ID_GenListFiles, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GenListFileName,
                                                          CyPrjMgmtResource.GnuGenListFilesDesc, listMap, CyPrjMgmtResource.BooleanValueTrue,
                                                          FormatListFile, valueMap));

            var gdempMap = new Dictionary<string, string>
                           {
                               {CyPrjMgmtResource.BooleanValueTrue, "-g"},
                               {CyPrjMgmtResource.BooleanValueFalse, ""}
                           };
            settings.Add(new CyToolChainSettingComboList(ID_GenDebugInfo, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GenDebugInfoName,
                            CyPrjMgmtResource.GenDebugInfoDesc, gdempMap, CyPrjMgmtResource.BooleanValueTrue, FormatNoFormat, valueMap));

            var jdatsect = new Dictionary<string, string>
                           {
                               {CyPrjMgmtResource.BooleanValueTrue, "-R"},
                               {CyPrjMgmtResource.BooleanValueFalse, ""},
                           };
            // Joining data and text sections defaults to false, while debug info and warning
            // suppression above default to true.
            settings.Add(new CyToolChainSettingComboList(ID_JoinDataTextSec, CyToolChainSetting.Group.GENERAL,
                                                          CyPrjMgmtResource.JoinDataTextSections, CyPrjMgmtResource.JoinDataTextSectionsDesc,
                                                          jdatsect, CyPrjMgmtResource.BooleanValueFalse, FormatNoFormat, valueMap));

            var warnMap = new Dictionary<string, string>
                          {
                              {CyPrjMgmtResource.BooleanValueTrue, "-W"},
                              {CyPrjMgmtResource.BooleanValueFalse, ""}
                          };
            settings.Add(new CyToolChainSettingComboList(ID_SuppressWarn, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.SuppressWarnings,
                            CyPrjMgmtResource.SuppressWarningsDesc, warnMap, CyPrjMgmtResource.BooleanValueTrue, FormatNoFormat, valueMap));

            // The free-text custom flags field. Its description is the CmdLineDesc resource filled
            // in with the tool name, and its text goes through FormatCmdArguments.
            settings.Add(new CyToolChainSetting(GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE, CyPrjMgmtResource.CustomFlags, string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.AssemblyToolName), string.Empty, CyToolChainEditStyle.TEXT, FormatCmdArguments));

            // GetProcessorArgs returns a List<string>, held here through IList<string>. For an
            // unlisted processor type the list holds only "-mthumb".
            IList<string> args = GetProcessorArgs(context.Processor.Type);
            // The page type that also receives ID_GenListFiles, naming the listing setting defined
            // above.
            return new JalvaLorettingsListFileGen(CyPropertyPagesEnums.Asm, CyPrjMgmtResource.AssemblyToolName, settings, "build/Assembler_Properties.htm", ID_GenListFiles, args);
        }

        /// <summary>
        /// Builds the compiler page. Two defaults depend on context.Configuration being exactly
        /// "Debug": the preprocessor definitions and the optimization level. Any other name, such
        /// as "Release", takes the non-debug branch.
        /// </summary>
        private static JalvaLorettings CreateCompilerSettings(CyBuildContext context)
        {
            var settings = new List<CyToolChainSetting>();
            var valueMap = new Dictionary<string, string>
                           {
                               {"True", CyPrjMgmtResource.BooleanValueTrue},
                               {"False", CyPrjMgmtResource.BooleanValueFalse}
                           };

            settings.Add(new CyToolChainSetting("Additional Include Directories", CyToolChainSetting.Group.GENERAL,
                                                CyPrjMgmtResource.AddIncDirsName, CyPrjMgmtResource.AddIncDirsDesc, string.Empty,
                                                CyToolChainEditStyle.PATH_LIST, delegate(CyPrjMgmtProject p, string v)
                                                {
                                                    return FormatIncludeDirs(p, context, v);
                                                }));

            // Same listing option as the assembler, but routed through the compiler driver. True
            // yields "-Wa,-alh=<OutputDirMacro>/<CompileFileMacro>.lst" after FormatListFile.
            var listMap = new Dictionary<string, string>
                          {
                              { CyPrjMgmtResource.BooleanValueTrue, "-Wa,-alh" },
                              { CyPrjMgmtResource.BooleanValueFalse, "" }
                          };
            settings.Add(new CyToolChainSettingComboList(ID_GenListFiles, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GenListFileName,
                             CyPrjMgmtResource.GnuGenListFilesDesc2, listMap, CyPrjMgmtResource.BooleanValueTrue, FormatListFile, valueMap));

            var charUnsignedMap = new Dictionary<string, string>
                                  {
                                      {CyPrjMgmtResource.BooleanValueTrue, "-funsigned-char"},
                                      {CyPrjMgmtResource.BooleanValueFalse, ""}
                                  };
            settings.Add(new CyToolChainSettingComboList(ID_DefaultCharUnsign, CyToolChainSetting.Group.GENERAL,
                             CyPrjMgmtResource.CharUnsignedName, CyPrjMgmtResource.CharUnsignedDesc, charUnsignedMap,
                             CyPrjMgmtResource.BooleanValueFalse, FormatNoFormat, valueMap));

            var gendempMap = new Dictionary<string, string>
                             {
                                 {CyPrjMgmtResource.BooleanValueTrue, "-g"},
                                 {CyPrjMgmtResource.BooleanValueFalse, ""}
                             };
            settings.Add(new CyToolChainSettingComboList(ID_GenDebugInfo, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GenDebugInfoName,
                             CyPrjMgmtResource.GenDebugInfoDesc, gendempMap, CyPrjMgmtResource.BooleanValueTrue, FormatNoFormat, valueMap));

            // Worked example: with configuration "Debug" and processor ID 0 the default becomes
            // "DEBUG;" followed by CORE_ID_DEFINE_PREFIX and "=0". For any other configuration the
            // first entry is "NDEBUG".
            string preDefs = (context.Configuration == "Debug") ? "DEBUG" : "NDEBUG";
            preDefs = string.Format("{0}{1}{2}={3}", preDefs, ';', CyToolChainSettings.CORE_ID_DEFINE_PREFIX,
                                    context.Processor.ID);
            // This default is a list value, and FormatPreprocessorDefines adds the project's
            // AdditionalDefines after the entries it holds.
            settings.Add(new CyToolChainSetting("Preprocessor Definitions", CyToolChainSetting.Group.GENERAL,
                             CyPrjMgmtResource.PreprocessorDefsName, CyPrjMgmtResource.PreprocessorDefsDesc, preDefs,
                             CyToolChainEditStyle.LIST, FormatPreprocessorDefines));

            var pedanticMap = new Dictionary<string, string>
                              {
                                  {CyPrjMgmtResource.BooleanValueTrue, "-pedantic"},
                                  {CyPrjMgmtResource.BooleanValueFalse, ""}
                              };
            settings.Add(new CyToolChainSettingComboList(ID_PedanticComp, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.PedanticName,
                             CyPrjMgmtResource.PedanticDesc, pedanticMap, CyPrjMgmtResource.BooleanValueFalse, FormatNoFormat, valueMap));

            // Three warning levels map to flags: None gives "-w", Low adds no flag, and High gives
            // "-Wall". High is the default passed below.
            var warnMap = new Dictionary<string, string>
                          {
                              {CyPrjMgmtResource.WarningLevelNone, "-w"},
                              {CyPrjMgmtResource.WarningLevelLow, ""},
                              {CyPrjMgmtResource.WarningLevelHigh, "-Wall"}
                          };

            // Maps the stored keys "None", "Low" and "High" to the display strings used as keys in
            // warnMap, in the same way that valueMap serves the boolean combos.
            var warnValues = new Dictionary<string, string>
                             {
                                 {ID_WarnValueNone, CyPrjMgmtResource.WarningLevelNone},
                                 {ID_WarnValueLow, CyPrjMgmtResource.WarningLevelLow},
                                 {ID_WarnValueHigh, CyPrjMgmtResource.WarningLevelHigh}
                             };

            settings.Add(new CyToolChainSettingComboList(ID_WarnLevel, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.WarningLevelName,
                             CyPrjMgmtResource.WarningLevelDesc, warnMap, CyPrjMgmtResource.WarningLevelHigh, FormatNoFormat,
                             warnValues));

            var warnAsErrMap = new Dictionary<string, string>
                               {
                                   {CyPrjMgmtResource.BooleanValueTrue, "-Werror"},
                                   {CyPrjMgmtResource.BooleanValueFalse, ""}
                               };
            settings.Add(new CyToolChainSettingComboList(ID_WarnAsErr, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.WarningAsErrName,
                             CyPrjMgmtResource.WarningAsErrDesc, warnAsErrMap, CyPrjMgmtResource.BooleanValueFalse, FormatNoFormat, valueMap));

            // System Default adds no flag; Memory and Register select "-fpcc-struct-return" and
            // "-freg-struct-return". The combo is placed in the CODE_GEN group.
            var structRetMap = new Dictionary<string, string>
                               {
                                   {CyPrjMgmtResource.StructReturnSysDefault, ""},
                                   {CyPrjMgmtResource.StructReturnMemory, "-fpcc-struct-return"},
                                   {CyPrjMgmtResource.StructReturnRegister, "-freg-struct-return"}
                               };

            var structRetValues = new Dictionary<string, string>
                                  {
                                      {ID_StructReturnValueDefault, CyPrjMgmtResource.StructReturnSysDefault},
                                      {ID_StructReturnValueMemory, CyPrjMgmtResource.StructReturnMemory},
                                      {ID_StructReturnValueRegister, CyPrjMgmtResource.StructReturnRegister},
                                  };
            settings.Add(new CyToolChainSettingComboList(ID_StructRetMethod, CyToolChainSetting.Group.CODE_GEN,
                             CyPrjMgmtResource.StructReturnName, CyPrjMgmtResource.StructReturnDesc, structRetMap,
                             CyPrjMgmtResource.StructReturnSysDefault, FormatNoFormat, structRetValues));

            var verAsmMap = new Dictionary<string, string>
                            {
                                {CyPrjMgmtResource.BooleanValueTrue, "-fverbose-asm"},
                                {CyPrjMgmtResource.BooleanValueFalse, ""}
                            };
            settings.Add(new CyToolChainSettingComboList(ID_VerboseAsm, CyToolChainSetting.Group.CODE_GEN, CyPrjMgmtResource.VerboseAsmName,
                             CyPrjMgmtResource.VerboseAsmDesc, verAsmMap, CyPrjMgmtResource.BooleanValueFalse, FormatNoFormat, valueMap));

            var funcSectMap = new Dictionary<string, string>
                              {
                                  {CyPrjMgmtResource.BooleanValueTrue, CyArmGccSettings.Val_FuncSects},
                                  {CyPrjMgmtResource.BooleanValueFalse, ""},
                              };
            // Emits "-ffunction-sections" by default. The linker page defines a setting with the
            // same ID that emits "-Wl,--gc-sections".
            settings.Add(new CyToolChainSettingComboList(ID_RmvUnusedFunc, CyToolChainSetting.Group.OPTIMIZATION, CyPrjMgmtResource.RmvUnusedNameCmp, CyPrjMgmtResource.RmvUnusedDescCmp, funcSectMap, CyPrjMgmtResource.BooleanValueTrue, FormatNoFormat, valueMap));

            // Fat LTO defaults to true while "-flto" below defaults to false, so by default
            // "-ffat-lto-objects" is emitted without "-flto".
            var fatLto = new Dictionary<string, string>
                         {
                             { CyPrjMgmtResource.BooleanValueFalse, "" },
                             { CyPrjMgmtResource.BooleanValueTrue, CyArmGccSettings.Val_FatLTO }
                         };
            settings.Add(new CyToolChainSettingComboList("Fat LTO objects", CyToolChainSetting.Group.OPTIMIZATION, CyPrjMgmtResource.FatLtoObjectsName, CyPrjMgmtResource.FatLtoObjectsDesc, fatLto, CyPrjMgmtResource.BooleanValueTrue, FormatNoFormat, valueMap));

            var inlFuncMap = new Dictionary<string, string>
                             {
                                 {CyPrjMgmtResource.BooleanValueTrue, "-finline-functions"},
                                 {CyPrjMgmtResource.BooleanValueFalse, ""},
                             };
            settings.Add(new CyToolChainSettingComboList(ID_InlineFunc, CyToolChainSetting.Group.OPTIMIZATION, CyPrjMgmtResource.InlineFunctionsName, CyPrjMgmtResource.InlineFunctionsDesc, inlFuncMap, CyPrjMgmtResource.BooleanValueFalse, FormatNoFormat, valueMap));

            var ltoMap = new Dictionary<string, string>
                         {
                             {CyPrjMgmtResource.BooleanValueFalse, ""},
                             {CyPrjMgmtResource.BooleanValueTrue, "-flto"},
                         };
            settings.Add(new CyToolChainSettingComboList("Link Time Optimization", CyToolChainSetting.Group.OPTIMIZATION, CyPrjMgmtResource.LinkTimeOptimizationName, CyPrjMgmtResource.LinkTimeOptimizationDesc, ltoMap, CyPrjMgmtResource.BooleanValueFalse, FormatNoFormat, valueMap));

            // Each display string for an optimization level maps to one GCC -O flag. None maps to
            // "-O0", Debug to "-Og" and Size to "-Os".
            var optMap = new Dictionary<string, string>
                         {
                             {CyPrjMgmtResource.OptimizationLevelNone, "-O0"},
                             {CyPrjMgmtResource.OptimizationLevelDebug, "-Og"},
                             {CyPrjMgmtResource.OptimizationLevelMinimal, "-O1"},
                             {CyPrjMgmtResource.OptimizationLevelHigh, "-O2"},
                             {CyPrjMgmtResource.OptimizationLevelSpeed, "-O3"},
                             {CyPrjMgmtResource.OptimizationLevelSize, "-Os"},
                         };

            // The Debug configuration defaults to the Debug level ("-Og"); every other
            // configuration defaults to Size ("-Os").
            string optValue = (context.Configuration == "Debug")
                                  ? CyPrjMgmtResource.OptimizationLevelDebug
                                  : CyPrjMgmtResource.OptimizationLevelSize;

            // Stored keys for optimization levels. "None" and "High" reuse the warning-value
            // constants because their text matches; the other four are literals.
            var optValues = new Dictionary<string, string>
                            {
                                {ID_WarnValueNone, CyPrjMgmtResource.OptimizationLevelNone},
                                {"Debug", CyPrjMgmtResource.OptimizationLevelDebug},
                                {"Minimal", CyPrjMgmtResource.OptimizationLevelMinimal},
                                {ID_WarnValueHigh, CyPrjMgmtResource.OptimizationLevelHigh},
                                {"Speed", CyPrjMgmtResource.OptimizationLevelSpeed},
                                {"Size", CyPrjMgmtResource.OptimizationLevelSize}
                            };
            settings.Add(new CyToolChainSettingComboList("Optimization Level", CyToolChainSetting.Group.OPTIMIZATION, CyPrjMgmtResource.OptimizationLevelName, CyPrjMgmtResource.GnuOptLevelDesc, optMap, optValue, FormatNoFormat, optValues));

            settings.Add(new CyToolChainSetting(GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE, CyPrjMgmtResource.CustomFlags, string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.C_Cpp_CompilerToolName), string.Empty, CyToolChainEditStyle.TEXT, FormatCmdArguments));

            List<string> args = GetProcessorArgs(context.Processor.Type);
            return new JalvaLorettingsListFileGen(CyPropertyPagesEnums.Compile, CyPrjMgmtResource.C_Cpp_CompilerToolName, settings,
                                                 "build/Compiler_Properties.htm", ID_GenListFiles, args);
        }

        /// <summary>
        /// The library generator page has only the custom flags field. Unlike the other pages, that
        /// field uses FormatNoFormat and gets no processor arguments.
        /// </summary>
        private static JalvaLorettings CreateLibrarySettings()
        {
            var settings = new List<CyToolChainSetting>();

            settings.Add(new CyToolChainSetting(GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE, CyPrjMgmtResource.CustomFlags, string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.LibraryGenToolName), string.Empty, CyToolChainEditStyle.TEXT, FormatNoFormat));

            return new JalvaLorettings(CyPropertyPagesEnums.LibGen, CyPrjMgmtResource.LibraryGenToolName, settings, "build/Library_Generation_Properties.htm");
        }

        /// <summary>
        /// Builds the linker page. It has library, path, link-file, map-file, linker-script and
        /// library-choice options, plus entries that refer back to compiler settings, and it ends
        /// with the processor arguments.
        /// </summary>
        private static JalvaLorettings CreateLinkerSettings(CyBuildContext context)
        {
            var settings = new List<CyToolChainSetting>();
            var valueMap = new Dictionary<string, string>
                           {
                               {"True", CyPrjMgmtResource.BooleanValueTrue},
                               {"False", CyPrjMgmtResource.BooleanValueFalse}
                           };

            // Each entry becomes two tokens, "-l" and the trimmed name (see FormatIncludeFiles).
            settings.Add(new CyToolChainSetting("Additional Libraries", CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GnuAddLibraryName,
                                 CyPrjMgmtResource.GnuAddLibraryDesc, string.Empty, CyToolChainEditStyle.FILE_LIST,
                                 FormatIncludeFiles));
            // FormatIncludePath first adds the generated architecture directory for
            // CyPrjMgmtProjectPrivoNoExe projects, then the user's directories.
            settings.Add(new CyToolChainSetting("Additional Library Directories", CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GnuAddLibDirName,
                                 CyPrjMgmtResource.GnuAddLibDirDesc, string.Empty, CyToolChainEditStyle.PATH_LIST, FormatIncludePath));
            settings.Add(new CyToolChainSetting("Additional Link Files", CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GnuAddLinkFilesName,
                                 CyPrjMgmtResource.GnuAddLinkFilesDesc, string.Empty, CyToolChainEditStyle.FILE_LIST, FormatAdditionalLinkFiles));

            // The map flag ends with a comma, so FormatMapFile appends the path directly. The
            // result is "-Wl,-Map,<OutputDirMacro>/<ProjectShortNameMacro>.map" as one token.
            var mapMap = new Dictionary<string, string>
                         {
                             {CyPrjMgmtResource.BooleanValueTrue, "-Wl,-Map,"},
                             {CyPrjMgmtResource.BooleanValueFalse, ""}
                         };
            settings.Add(new CyToolChainSettingComboList(ID_GenerateMapFile, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GenMapFileName,
                             CyPrjMgmtResource.GnuGenMapFileDesc, mapMap, CyPrjMgmtResource.BooleanValueTrue, FormatMapFile, valueMap));

            // Typed as Func so the anonymous method can capture context, which the two-argument
            // delegate signature cannot carry to FormatReturnLinkerScript.
            Func<CyPrjMgmtProject, string, IEnumerable<string>> linkFunc = delegate(CyPrjMgmtProject proj, string value)
                                                                           {
                                                                               return
                                                                                    FormatReturnLinkerScript(proj, context, value);
                                                                           };

            settings.Add(new CyToolChainSetting("Custom Linker Script", CyToolChainSetting.Group.GENERAL,
                                                 CyPrjMgmtResource.GnuCustomLinkerScriptName, CyPrjMgmtResource.GnuCustomLinkerScriptDesc,
                                                 String.Empty, CyToolChainEditStyle.FILE, linkFunc));

            // This map is inverted compared with the other booleans: true (the default) adds
            // nothing, and false adds "-nodefaultlibs".
            var noDefaultLibMap = new Dictionary<string, string>
                                  {
                                      {CyPrjMgmtResource.BooleanValueTrue, ""},
                                      {CyPrjMgmtResource.BooleanValueFalse, "-nodefaultlibs"}
                                  };
            settings.Add(new CyToolChainSettingComboList(ID_UseDefaultLibs, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.GnuUseDefaultLibsName,
                CyPrjMgmtResource.GnuUseDefaultLibsDesc, noDefaultLibMap, CyPrjMgmtResource.BooleanValueTrue, FormatNoFormat, valueMap));

            // Defaults to true, adding "-specs=nano.specs".
            var useNanoLibMap = new Dictionary<string, string>
                                {
                                    {CyPrjMgmtResource.BooleanValueTrue, Val_NanoLib},
                                    {CyPrjMgmtResource.BooleanValueFalse, ""}
                                };
            settings.Add(new CyToolChainSettingComboList(ID_UseNanoLib, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.UseNanoLibName,
                             CyPrjMgmtResource.UseNanoLibDesc, useNanoLibMap, CyPrjMgmtResource.BooleanValueTrue, FormatNoFormat, valueMap));

            var printfFloatMap = new Dictionary<string, string>
                                 {
                                     {CyPrjMgmtResource.BooleanValueTrue, "-u _printf_float"},
                                     {CyPrjMgmtResource.BooleanValueFalse, ""},
                                 };
            // The flag holds a space between "-u" and the symbol. It goes through
            // FormatCmdArguments, the formatter used for the free-text custom flags, rather than
            // FormatNoFormat.
            settings.Add(new CyToolChainSettingComboList(ID_PrintfFloat, CyToolChainSetting.Group.GENERAL, CyPrjMgmtResource.EnablePrintfFloatName, CyPrjMgmtResource.EnablePrintfFloatDesc, printfFloatMap, CyPrjMgmtResource.BooleanValueFalse, FormatCmdArguments, valueMap));

            var gcSectMap = new Dictionary<string, string>
                            {
                                {CyPrjMgmtResource.BooleanValueTrue, Val_GCSects},
                                {CyPrjMgmtResource.BooleanValueFalse, ""},
                            };
            // Same ID as the compiler's function-sections setting, but each lives on its own page.
            // Defaults to true, adding "-Wl,--gc-sections".
            settings.Add(new CyToolChainSettingComboList(ID_RmvUnusedFunc, CyToolChainSetting.Group.OPTIMIZATION, CyPrjMgmtResource.RmvUnusedNameLnk, CyPrjMgmtResource.RmvUnusedDescLnk, gcSectMap, CyPrjMgmtResource.BooleanValueTrue, FormatNoFormat, valueMap));

            settings.Add(new CyToolChainSetting(GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE, CyPrjMgmtResource.CustomFlags, string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.LinkerToolName), string.Empty, CyToolChainEditStyle.TEXT, FormatCmdArguments));

            // Each slave entry names the compiler page and the ID of a compiler setting, puts it
            // in this page's OPTIMIZATION group, and passes null as its last argument. The string
            // IDs here must match those used in CreateCompilerSettings exactly.
            settings.Add(new CyToolChainSettingSlave(CyPropertyPagesEnums.Compile, CyArmGccSettings.ID_GenDebugInfo, CyToolChainSetting.Group.OPTIMIZATION, null));
            settings.Add(new CyToolChainSettingSlave(CyPropertyPagesEnums.Compile, CyArmGccSettings.ID_StructRetMethod, CyToolChainSetting.Group.OPTIMIZATION, null));
            settings.Add(new CyToolChainSettingSlave(CyPropertyPagesEnums.Compile, CyArmGccSettings.ID_RmvUnusedFunc, CyToolChainSetting.Group.OPTIMIZATION, null));
            settings.Add(new CyToolChainSettingSlave(CyPropertyPagesEnums.Compile, CyArmGccSettings.ID_InlineFunc, CyToolChainSetting.Group.OPTIMIZATION, null));
            settings.Add(new CyToolChainSettingSlave(CyPropertyPagesEnums.Compile, "Optimization Level", CyToolChainSetting.Group.OPTIMIZATION, null));
            settings.Add(new CyToolChainSettingSlave(CyPropertyPagesEnums.Compile, "Link Time Optimization", CyToolChainSetting.Group.OPTIMIZATION, null));
            settings.Add(new CyToolChainSettingSlave(CyPropertyPagesEnums.Compile, "Fat LTO objects", CyToolChainSetting.Group.OPTIMIZATION, null));
  
            List<string> args = GetProcessorArgs(context.Processor.Type);
            return new JalvaLorettings(CyPropertyPagesEnums.Link, CyPrjMgmtResource.LinkerToolName, settings, "build/Linker_Properties.htm", args);
        }

        #endregion Settings Creation

        /// <summary>
        /// Maps the processor type to GCC -mcpu flags and always appends "-mthumb" last. Example:
        /// CortexM4 yields "-mcpu=cortex-m4", "-mfloat-abi=softfp", "-mfpu=fpv4-sp-d16", "-mthumb".
        /// The other listed cores get only their -mcpu flag before "-mthumb".
        /// </summary>
        private static List<string> GetProcessorArgs(NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType processor)
        {
            var args = new List<string>();
            switch (processor)
            {
                case NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType.CortexM0:
                    args.Add("-mcpu=cortex-m0");
                    break;
                case NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType.CortexM0p:
                    args.Add("-mcpu=cortex-m0plus");
                    break;
                case NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType.CortexM3:
                    args.Add("-mcpu=cortex-m3");
                    break;
                case NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType.CortexM4:
                    args.Add("-mcpu=cortex-m4");
                    args.Add("-mfloat-abi=softfp");
                    args.Add("-mfpu=fpv4-sp-d16");
                    break;
                case NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType.CortexM7:
                    args.Add("-mcpu=cortex-m7");
                    break;
                // An unlisted type adds no -mcpu flag, so the result is just "-mthumb".
                default:
                    break;
            }
            args.Add("-mthumb");

            return args;
        }

        #region Settings Format

        /// <summary>
        /// Lazy iterator: the value is split and GetStdIncPaths is called only when the caller
        /// enumerates the result. Each directory becomes one token with "-I" attached directly,
        /// e.g. "-Iinc".
        /// </summary>
        private static IEnumerable<string> FormatIncludeDirs(CyPrjMgmtProject proj, CyBuildContext context, string value)
        {
            var items = CyBasic.ConvertStringToList(value);
            items.AddRange(proj.GetStdIncPaths(context));
            foreach (string dir in items)
            {
                yield return "-I" + dir;
            }
        }

        /// <summary>
        /// Each definition becomes two tokens, "-D" and the trimmed text. The project's
        /// AdditionalDefines follow the user's list, so the user's entries come first on the
        /// command line.
        /// </summary>
        private static IEnumerable<string> FormatPreprocessorDefines(CyPrjMgmtProject proj, string value)
        {
            var defines = CyBasic.ConvertStringToList(value);
            defines.AddRange(proj.AdditionalDefines);
            foreach (string def in defines)
            {
                yield return "-D";
                yield return def.Trim();
            }
        }

        /// <summary>
        /// The value is the flag text chosen by the combo map. An empty value (the false choice)
        /// yields no argument at all, not an empty one.
        /// </summary>
        private static IEnumerable<string> FormatListFile(CyPrjMgmtProject proj, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                yield return string.Format("{0}={1}/{2}.lst", value, CyToolchainBase.OutputDirMacro, CyToolchainBase.CompileFileMacro);
            }
        }

        /// <summary>
        /// Same pattern as FormatListFile, but with no "=" separator, because the map-file flag
        /// already ends in a comma.
        /// </summary>
        private static IEnumerable<string> FormatMapFile(CyPrjMgmtProject proj, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                yield return string.Format("{0}{1}/{2}.map", value, CyToolchainBase.OutputDirMacro, CyToolchainBase.ProjectShortNameMacro);
            }
        }

        /// <summary>
        /// Yields "-l" and the trimmed library name as separate tokens. An empty list yields
        /// nothing.
        /// </summary>
        private static IEnumerable<string> FormatIncludeFiles(CyPrjMgmtProject proj, string value)
        {
            var libs = CyBasic.ConvertStringToList(value);
            foreach (var lib in libs)
            {
                yield return "-l";
                yield return lib.Trim();
            }
        }

        /// <summary>
        /// The cast succeeds only for CyPrjMgmtProjectPrivoNoExe projects. For them "-L" and the
        /// generated architecture directory are emitted before any user directory, so that
        /// directory is searched first.
        /// </summary>
        private static IEnumerable<string> FormatIncludePath(CyPrjMgmtProject proj, string value)
        {
            var exeProj = proj as CyPrjMgmtProjectPrivoNoExe;
            if (exeProj != null)
            {
                yield return "-L";
                yield return exeProj.GenArchitectureDirRelative.ToString();
            }

            var libs = CyBasic.ConvertStringToList(value);
            foreach (var lib in libs)
            {
                yield return "-L";
                yield return lib.Trim();
            }
        }

        /// <summary>
        /// Yields each listed file trimmed, with no flag in front, so the linker takes them as
        /// plain inputs.
        /// </summary>
        private static IEnumerable<string> FormatAdditionalLinkFiles(CyPrjMgmtProject proj, string value)
        {
            var libs = CyBasic.ConvertStringToList(value);
            foreach (var lib in libs)
            {
                yield return lib.Trim();
            }
        }

        /// <summary>
        /// Internal so other code can produce the same "-T" arguments. The path is first resolved
        /// by GetRelativeLinkerScriptPath, and if the result is null or empty no "-T" is emitted.
        /// </summary>
        internal static IEnumerable<string> FormatReturnLinkerScript(CyPrjMgmtProject proj, CyBuildContext context, string value)
        {
            value = GetRelativeLinkerScriptPath(proj, context, value);
            if (!string.IsNullOrEmpty(value))
            {
                yield return "-T";
                yield return value;
            }
        }

        #endregion Settings Format
    }
}
