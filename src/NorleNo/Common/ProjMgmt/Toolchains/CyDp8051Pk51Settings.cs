/*
 * Builds the toolchain settings for four build tools: assembler, compiler, library generator and
 * linker. It also turns the values a user picks into command-line arguments. The public
 * constructor calls four static factories, and their results go to the base class in a fixed
 * order: assembler, compiler, library, linker. Each factory fills a list of settings. Most of them
 * are combo lists whose table maps a display value to a flag fragment, which may be empty.
 * Settings that need more than a fixed table get a private formatting function. Those functions
 * read the project (include paths, defines, device memory) when arguments are produced.
 */
namespace NorleNo.Common.ProjMgmt.Toolchains {
    using ProjMgmt;
    using Common;
    using Base;
    using Model;

    using System.Collections.Generic;
    using System.Text;

    using Db.DeviceDb;
    using Db.DeviceDb.Catalog;

    /// <summary>
    /// Holds the four per-tool settings objects built below. A copy is made through Clone, which
    /// uses the private copy constructor.
    /// </summary>
    public class CyDp8051Pk51Settings : CyToolChainSettings {

        #region ID constants

        /// <summary>
        /// Identifiers for individual settings. The compiler and linker share ID_WarnLevel, and the
        /// assembler and compiler share ID_GenerateListingFiles. Each use sits in a different
        /// tool's list, so a lookup by ID has to be scoped to one tool.
        /// </summary>
        public const string ID_AsmConditionalList = "AssemblyConditionalList";
        public const string ID_GenerateListingFiles = "PrintListingFile";
        public const string ID_AsmGenDebug = "AssemblyGenDebugInfo";
        public const string ID_AsmMacroExpansion = "AssemblyMacroExpansion";
        public const string ID_AsmMacroList = "AssemblyMacroList";
        public const string ID_ListInclude = "ListInclude";
        public const string ID_GenDbgInfo = "GenerateDebugInfo";
        public const string ID_FloatFuzzy = "FloatFuzzy";
        public const string ID_WarnLevel = "WarningLevel";
        public const string ID_IntPromote = "IntPromote";
        public const string ID_InlineAsmPromote = "InlineAsm";
        public const string ID_OptEmphasis = "OptimizationEmphasis";
        public const string ID_OptLevel = "OptimizationLevel";
        public const string ID_ObjAdv = "ObjectAdvanced";

        public const string ID_AsmCodeList = "AssemblyCodeList";

        public const string ID_BrowseInfo = "BrowseInformation";

        public const string ID_GenDbgPublics = "GenDebugPublicSyms";
        public const string ID_GenDbgSyms = "GenDebugLocalSyms";
        public const string ID_SymTypes = "SymbolTypeInfoInOutput";

        public const string ID_GenerateMapFile = "PrintMapFile";
        public const string ID_CodeListing = "GenerateCodeListing";
        public const string ID_DisableUnref = "DisableUnrefWarnings";
        public const string ID_Recursions = "Recursions";
        public const string ID_RemoveUnused = "RemoveUnused";
        public const string ID_CrossRef = "CrossRef";
        public const string ID_GenDbgLines = "GenDebugLines";
        public const string ID_GenMap = "GenMemoryMap";
        
        #endregion

        /// <summary>
        /// The factories run in argument order before the base constructor. Only the assembler and
        /// compiler factories need the build context, which gives them per-configuration defaults
        /// and standard include paths.
        /// </summary>
        internal CyDp8051Pk51Settings(CyBuildContext context) : base(CreateAssemberSettings(context), CreateCompilerSettings(context),
                                                                        CreateLibrarySettings(), CreateLinkerSettings())
        {

        }

        /// <summary>
        /// Used only by Clone. The copying itself is done by the base class from src.
        /// </summary>
        private CyDp8051Pk51Settings(CyDp8051Pk51Settings src) : base(src)
        {

        }

        /// <summary>
        /// Returns a new instance built from this one through the copy constructor, so the result
        /// has the same concrete type.
        /// </summary>
        public override CyToolChainSettings Clone()
        {
            return new CyDp8051Pk51Settings(this);
        }

        #region Assembler

        /// <summary>
        /// Builds the assembler's settings in four sections: general, listing and command-line,
        /// plus the fixed arguments CASE and EP passed with the returned object.
        /// </summary>
        private static JalvaLorettings CreateAssemberSettings(CyBuildContext context)
        {
            // Reused for each combo setting's table. The table's keys are display values and its
            // values are the fragment that choice contributes.
            Dictionary<string, string> q;
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();

            // Maps the stored keys "True" and "False" onto the resource strings used as keys in
            // each on/off table. Every on/off combo in this method receives it as its last
            // argument.
            Dictionary<string, string> c_onOffId = new Dictionary<string, string> {
                {"True", CyPrjMgmtResource.BooleanValueTrue},
                {"False", CyPrjMgmtResource.BooleanValueFalse}
            };


            #region GENERAL SETTINGS

            //header file paths
            CyToolChainSetting s = new CyToolChainSetting("Additional Include Directories", CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.AddIncDirsName, CyPrjMgmtResource.AddIncDirsDesc,
                                                        string.Empty, CyToolChainEditStyle.PATH_LIST,
                                                        (p, v) => FormatIncludeDirs(p, context, v));
            // The include-directory formatter captures context, so standard include paths are
            // resolved per project when arguments are produced.
            settings.Add(s);

            //Insert debug info into object file (DB or nothing)
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "DB"},
                {CyPrjMgmtResource.BooleanValueFalse, ""}
            };
            // Enabled maps to DB and disabled to an empty string, so the disabled choice
            // contributes no fragment of its own. The default is enabled.
            settings.Add(new CyToolChainSettingComboList(ID_AsmGenDebug, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.GenDebugInfoName, CyPrjMgmtResource.KeilGenDebugInfoDesc,
                                                        q, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));
            
            //Select kind of macro expansion to use on the assembly listing (MACRO or NOMACRO)
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "MACRO"},
                {CyPrjMgmtResource.BooleanValueFalse, "NOMACRO"}
            };
            // Both choices produce a word, MACRO or NOMACRO, so a fragment is present whichever is
            // selected.
            settings.Add(new CyToolChainSettingComboList(ID_AsmMacroExpansion, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.KeilAsmMacroExpansionName, CyPrjMgmtResource.KeilAsmMacroExpansionDesc,
                                                        q, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));
            
            //-defines
            string defaultDefine = context.Configuration == "Debug" ? "DEBUG" : "NDEBUG";
            // The default is DEBUG only when the configuration name equals "Debug" exactly, using
            // an ordinal, case-sensitive comparison. Any other name, including null, gets NDEBUG.
            s = new CyToolChainSetting("Preprocessor Definitions", CyToolChainSetting.Group.GENERAL,
                                        CyPrjMgmtResource.PreprocessorDefsName, CyPrjMgmtResource.KeilPreProcDefsDesc,
                                        defaultDefine, CyToolChainEditStyle.LIST, (proj, v) => FormatPreprocessorDefines(proj, v));
            settings.Add(s);

            #endregion

            #region LISTING SETTINGS

            //conditional list (nothing or NOCO)
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOCO"}
            };
            // Inverted sense: enabled maps to empty and disabled to NOCO. With the default off,
            // NOCO is the starting fragment.
            settings.Add(new CyToolChainSettingComboList(ID_AsmConditionalList, CyToolChainSetting.Group.LISTING,
                                                        CyPrjMgmtResource.KeilAsmConditionalListName,
                                                        CyPrjMgmtResource.KeilAsmConditionalListDesc,
                                                        q, CyPrjMgmtResource.BooleanValueFalse,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));
            
            //PR or NOPR
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOPR"}
            };
            // FormatListFile replaces an empty value with a PR(...) path under the output
            // directory. The enabled choice, whose table entry is empty, therefore leads to an
            // explicit listing file.
            settings.Add(new CyToolChainSettingComboList(ID_GenerateListingFiles, CyToolChainSetting.Group.LISTING,
                                                        CyPrjMgmtResource.GenListFileName, CyPrjMgmtResource.KeilGenListFileDesc,
                                                        q, CyPrjMgmtResource.BooleanValueTrue,
                                                        (proj, value) => FormatListFile(proj, value), c_onOffId));
            
            //list macro definitions/usage on list file (GE or nothing)
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "GE"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Enabled maps to GE and disabled to an empty string. The default is off.
            settings.Add(new CyToolChainSettingComboList(ID_AsmMacroList, CyToolChainSetting.Group.LISTING,
                                                        CyPrjMgmtResource.KeilAsmMacroListName, CyPrjMgmtResource.KeilAsmMacroListDesc,
                                                        q, CyPrjMgmtResource.BooleanValueFalse,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            #endregion

            #region COMMAND LINE

            // Free-form text setting for custom flags, turned into arguments by the shared
            // FormatCmdArguments.
            settings.Add(new CyToolChainSetting(CyToolChainSettings.GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE,
                                                CyPrjMgmtResource.CustomFlags, string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.AssemblyToolName),
                                                string.Empty, CyToolChainEditStyle.TEXT,
                                                CyToolChainSettings.FormatCmdArguments));

            #endregion

            // Passes the listing setting's ID along with the fixed arguments CASE and EP to the
            // list-file-aware settings type.
            return new JalvaLorettingsListFileGen(CyPropertyPagesEnums.Asm, CyPrjMgmtResource.AssemblyToolName, settings,
                                                 "build/Assembler_Properties.htm", CyDp8051Pk51Settings.ID_GenerateListingFiles,
                                                 new string[] { "CASE", "EP" });
        }

        #endregion

        #region Compiler

        /// <summary>
        /// Builds the compiler's settings in five sections: code generation, general, listing,
        /// optimization and command-line.
        /// </summary>
        private static JalvaLorettings CreateCompilerSettings(CyBuildContext context)
        {
            Dictionary<string, string> q;
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();

            Dictionary<string, string> c_onOffId = new Dictionary<string, string> {
                {"True", CyPrjMgmtResource.BooleanValueTrue},
                {"False", CyPrjMgmtResource.BooleanValueFalse}
            };

            #region CODE GENERATION SETTINGS

            //output asm during compile (SRC or nothing)
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "SRC"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Enabled maps to SRC and disabled to an empty string. The default is off.
            settings.Add(new CyToolChainSettingComboList(ID_InlineAsmPromote, CyToolChainSetting.Group.CODE_GEN,
                                                        CyPrjMgmtResource.KeilInlineAsmName, CyPrjMgmtResource.KeilInlineAsmDesc,
                                                        q, CyPrjMgmtResource.BooleanValueFalse, CyToolChainSettings.FormatNoFormat, c_onOffId));
            
            //nothing or NOIP
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOIP"}
            };
            // Inverted sense: enabled maps to empty and disabled to NOIP. With the default off,
            // NOIP is the starting fragment.
            settings.Add(new CyToolChainSettingComboList(ID_IntPromote, CyToolChainSetting.Group.CODE_GEN,
                                                        CyPrjMgmtResource.KeilIntPromoteName, CyPrjMgmtResource.KeilIntPromoteDesc,
                                                        q, CyPrjMgmtResource.BooleanValueFalse, CyToolChainSettings.FormatNoFormat, c_onOffId));

            #endregion

            #region GENERAL SETTINGS

            //header file paths
            CyToolChainSetting s = new CyToolChainSetting("Additional Include Directories", CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.AddIncDirsName, CyPrjMgmtResource.AddIncDirsDesc,
                                                        string.Empty, CyToolChainEditStyle.PATH_LIST,
                                                        (p, v) => FormatIncludeDirs(p, context, v));
            // Same INCDIR formatter as the assembler. User paths come first, and the project's
            // standard paths for this context follow.
            settings.Add(s);

            //BR (browse information)
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "BR"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Enabled maps to BR, disabled to an empty string. The default is off.
            settings.Add(new CyToolChainSettingComboList(ID_BrowseInfo, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.BrowseInformationName, CyPrjMgmtResource.BrowseInformationDesc,
                                                        q, CyPrjMgmtResource.BooleanValueFalse, CyToolChainSettings.FormatNoFormat, c_onOffId));

            //floatfuzzy
            q = new Dictionary<string, string> {
                {"0", "0"}, {"1", "1"}, {"2", "2"}, {"3", "3"}, {"4", "4"}, {"5", "5"}, {"6", "6"}, {"7", "7"}
            };
            // Keys and values are the digits 0 to 7, and the same table also serves as the value
            // map. FormatFuzzyFloat wraps the value, so the default "3" becomes FF(3).
            settings.Add(new CyToolChainSettingComboList(ID_FloatFuzzy, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.KeilFloatFuzzyName, CyPrjMgmtResource.KeilFloatFuzzyDesc,
                                                        q, "3", (proj, v) => FormatFuzzyFloat(proj, v), q));

            //DB
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "DB"}, 
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Same DB-or-empty table as the assembler's debug-info setting, with the default on.
            settings.Add(new CyToolChainSettingComboList(ID_GenDbgInfo, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.GenDebugInfoName, CyPrjMgmtResource.KeilGenDebugInfoDesc,
                                                        q, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            //-defines
            string defaultDefine = context.Configuration == "Debug" ? "DEBUG" : "NDEBUG";
            // Same define handling as the assembler. The configuration-based default is followed
            // by the project's extra defines.
            s = new CyToolChainSetting("Preprocessor Definitions",
                                        CyToolChainSetting.Group.GENERAL, 
                                        CyPrjMgmtResource.PreprocessorDefsName,
                                        CyPrjMgmtResource.KeilPreProcDefsDesc,
                                        defaultDefine, CyToolChainEditStyle.LIST, (proj, v) => FormatPreprocessorDefines(proj, v));
            settings.Add(s);

            //warn level
            q = new Dictionary<string, string> {
                {"0", "WL(0)"}, {"1", "WL(1)"}, {"2", "WL(2)"}
            };
            // Identity map for "0" to "2". The stored value is the bare digit, and q supplies the
            // WL(n) text, so the default "2" yields WL(2).
            Dictionary<string, string> actualValues = new Dictionary<string, string> {
                {"0", "0"}, {"1", "1"}, {"2", "2"}
            };
            // Shares ID_WarnLevel with the linker's warning setting, but the two are independent
            // entries in separate lists.
            settings.Add(new CyToolChainSettingComboList(ID_WarnLevel, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.WarningLevelName, CyPrjMgmtResource.KeilWarningLevelDesc,
                                                        q, "2", CyToolChainSettings.FormatNoFormat, actualValues));

            #endregion

            #region LISTING SETTINGS

            //PR or NOPR
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOPR"}
            };
            // Same PR/NOPR table and FormatListFile formatter as the assembler's listing setting,
            // with the default on.
            settings.Add(new CyToolChainSettingComboList(ID_GenerateListingFiles, CyToolChainSetting.Group.LISTING,
                                                        CyPrjMgmtResource.GenListFileName, CyPrjMgmtResource.KeilGenListFileDesc,
                                                        q, CyPrjMgmtResource.BooleanValueTrue,
                                                        (proj, value) => FormatListFile(proj, value), c_onOffId));
            
            //CD or nothing
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "CD"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Enabled maps to CD and disabled to an empty string. The default is on.
            settings.Add(new CyToolChainSettingComboList(ID_AsmCodeList, CyToolChainSetting.Group.LISTING,
                                                        CyPrjMgmtResource.AsmCodeListingName, CyPrjMgmtResource.AsmCodeListingDesc,
                                                        q, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));
                  
            //LC
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "LC"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Enabled maps to LC and disabled to an empty string. The default is off.
            settings.Add(new CyToolChainSettingComboList(ID_ListInclude, CyToolChainSetting.Group.LISTING,
                                                        CyPrjMgmtResource.KeilListIncName, CyPrjMgmtResource.KeilListIncDesc,
                                                        q, CyPrjMgmtResource.BooleanValueFalse,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            #endregion

            #region OPTIMIZATION SETTINGS

            //keil optimization level
            q = new Dictionary<string, string>();
            // The optimization level and emphasis are two settings whose fragments together form
            // one option.
            actualValues = new Dictionary<string, string>();
            // Builds keys "0" to "11". Each maps to an unclosed "OT(n", and the emphasis setting
            // supplies the closing text.
            for (int i = 0; i < 12; i++) {
                string value = i.ToString();
                // The level fragment is left open on purpose. For example, level 8 gives "OT(8",
                // and with Size emphasis ",Size)" follows, which together read OT(8,Size). With
                // None, the closing ")" alone gives OT(8).
                q.Add(value, "OT(" + i);
                actualValues.Add(value, value);
            }

            // The default level is 2 when the configuration is exactly "Debug" and 8 otherwise,
            // both within the 0 to 11 range built above.
            string defaultOptLevel = (context.Configuration == "Debug") ? "2" : "8";
            settings.Add(new CyToolChainSettingComboList(ID_OptLevel, CyToolChainSetting.Group.OPTIMIZATION,
                                                        CyPrjMgmtResource.KeilOptLevelName, CyPrjMgmtResource.KeilOptLevelDesc,
                                                        q, defaultOptLevel, CyToolChainSettings.FormatNoFormat, actualValues));

            //keil optimization emphasis
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.OptimizationLevelNone, ")"},
                {CyPrjMgmtResource.OptimizationLevelSize, ",Size)"},
                {CyPrjMgmtResource.OptimizationLevelSpeed, ",Speed)"}
            };
            // Maps the stored values "None", "Size" and "Speed" onto the resource strings used as
            // keys in q, so a saved value resolves to the right closing fragment.
            Dictionary<string, string> actualVals = new Dictionary<string, string>()
                { {"None", CyPrjMgmtResource.OptimizationLevelNone}, 
                  {"Size", CyPrjMgmtResource.OptimizationLevelSize}, 
                  {"Speed", CyPrjMgmtResource.OptimizationLevelSpeed}  
                };
            // The default emphasis is Size. Its fragment always ends with ")", which closes the
            // "OT(" opened by the level setting.
            CyToolChainSettingComboList comp = new CyToolChainSettingComboList(ID_OptEmphasis, CyToolChainSetting.Group.OPTIMIZATION,
                                                        CyPrjMgmtResource.KeilOptEmphasisName, CyPrjMgmtResource.KeilOptEmphasisDesc,
                                                        q, CyPrjMgmtResource.OptimizationLevelSize,
                                                        CyToolChainSettings.FormatNoFormat, actualVals);
            settings.Add(comp);

            //keil optimizer of existing object file - OA or nothing
            q = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "OA"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Enabled maps to OA and disabled to an empty string. The default is off.
            settings.Add(new CyToolChainSettingComboList(ID_ObjAdv, CyToolChainSetting.Group.OPTIMIZATION,
                                                        CyPrjMgmtResource.KeilObjectAdvName, CyPrjMgmtResource.KeilObjectAdvDesc,
                                                        q, CyPrjMgmtResource.BooleanValueFalse,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            #endregion

            #region COMMAND LINE

            //custom flags
            settings.Add(new CyToolChainSetting(CyToolChainSettings.GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE,
                                                CyPrjMgmtResource.CustomFlags, string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.C_Cpp_CompilerToolName),
                                                string.Empty, CyToolChainEditStyle.TEXT,
                                                CyToolChainSettings.FormatCmdArguments));

            #endregion

            // Fixed compiler arguments are passed beside the settings: NOIV, LARGE, MODDP2, OMF2
            // and VB(1). The listing setting's ID is handed over as with the assembler.
            return new JalvaLorettingsListFileGen(CyPropertyPagesEnums.Compile, CyPrjMgmtResource.C_Cpp_CompilerToolName, settings,
                                                 "build/Compiler_Properties.htm", CyDp8051Pk51Settings.ID_GenerateListingFiles,
                                                 new string[] { "NOIV", "LARGE", "MODDP2", "OMF2", "VB(1)" });
        }

        #endregion

        #region LibraryGen

        /// <summary>
        /// The library generator has no settings of its own. Only the page and its help page are
        /// registered.
        /// </summary>
        private static JalvaLorettings CreateLibrarySettings()
        {
            return new JalvaLorettings(CyPropertyPagesEnums.LibGen, CyPrjMgmtResource.LibraryGenToolName,
                                      new List<CyToolChainSetting>(), "build/Library_Generation_Properties.htm");
        }

        #endregion

        #region Linker

        /// <summary>
        /// Builds the linker's settings in four sections: general, listing, debug and command-line.
        /// It also builds the fixed TO argument naming the output file.
        /// </summary>
        private static JalvaLorettings CreateLinkerSettings()
        {
            Dictionary<string, string> modes;
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();

            Dictionary<string, string> c_onOffId = new Dictionary<string, string> {
                {"True", CyPrjMgmtResource.BooleanValueTrue},
                {"False", CyPrjMgmtResource.BooleanValueFalse}
            };


            #region GENERAL SETTINGS

            // The formatter returns an empty array, so this setting adds no arguments through this
            // path.
            settings.Add(new CyToolChainSetting("Additional Link Files", CyToolChainSetting.Group.GENERAL,
                                                CyPrjMgmtResource.KeilAddLinkFilesName, CyPrjMgmtResource.KeilAddLinkFilesDesc,
                                                string.Empty, CyToolChainEditStyle.FILE_LIST, (p, v) => new string[0]));

            //CODE or nothing
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "CODE"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Enabled maps to CODE and disabled to an empty string. The default is on.
            settings.Add(new CyToolChainSettingComboList(ID_CodeListing, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.KeilCodeListingName, CyPrjMgmtResource.KeilCodeListingDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            //RU or nothing
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "RU"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Enabled maps to RU and disabled to an empty string. The default is on.
            settings.Add(new CyToolChainSettingComboList(ID_RemoveUnused, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.KeilRemoveUnusedName, CyPrjMgmtResource.KeilRemoveUnusedDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            //recursions
            settings.Add(new CyToolChainSetting(ID_Recursions, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.KeilRecursionsName, CyPrjMgmtResource.KeilRecursionsDesc,
                                                        "10", CyToolChainEditStyle.PATH_LIST, FormatRecursionDeapth));

            // This table belongs to the unreferenced-segment warning setting below. Enabled maps
            // to DW(16). The recursion setting just above defaults to "10", which
            // FormatRecursionDeapth turns into RC(10).
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "DW(16)"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // The default is on, so DW(16) is the starting fragment.
            settings.Add(new CyToolChainSettingComboList(ID_DisableUnref, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.KeilDisableUnrefSegWarningName, CyPrjMgmtResource.KeilDisableUnrefSegWarningDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            //warn level

            modes = new Dictionary<string, string> {
                {"0", "WL(0)"}, {"1", "WL(1)"}, {"2", "WL(2)"}
            };
            Dictionary<string, string> actualValues = new Dictionary<string, string> {
                {"0", "0"}, {"1", "1"}, {"2", "2"}
            };
            // Same WL(0) to WL(2) table and identity map as the compiler, with the default "2".
            settings.Add(new CyToolChainSettingComboList(ID_WarnLevel, CyToolChainSetting.Group.GENERAL,
                                                        CyPrjMgmtResource.WarningLevelName, CyPrjMgmtResource.KeilWarningLevelDesc,
                                                        modes, "2", CyToolChainSettings.FormatNoFormat, actualValues));

            #endregion

            #region LISTING SETTINGS

            //PR or NOPR
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOPR"}
            };
            // Same PR/NOPR table as the listing settings. FormatMapFile turns an empty value into
            // a PR(...) path to a .map file named after the project.
            settings.Add(new CyToolChainSettingComboList(ID_GenerateMapFile, CyToolChainSetting.Group.LISTING,
                                                        CyPrjMgmtResource.GenMapFileName, CyPrjMgmtResource.KeilGenMapFileDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        (proj, value) => FormatMapFile(proj, value), c_onOffId));

            //IX or blank
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, "IX"},
                {CyPrjMgmtResource.BooleanValueFalse, string.Empty}
            };
            // Enabled maps to IX and disabled to an empty string. The default is on.
            settings.Add(new CyToolChainSettingComboList(ID_CrossRef, CyToolChainSetting.Group.LISTING,
                                                        CyPrjMgmtResource.KeilCrossRefRptName, CyPrjMgmtResource.KeilCrossRefRptDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            //NOMA or blank
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOMA"}
            };
            // Inverted sense: enabled maps to empty and disabled to NOMA. The default is on.
            settings.Add(new CyToolChainSettingComboList(ID_GenMap, CyToolChainSetting.Group.LISTING,
                                                        CyPrjMgmtResource.KeilGenMemoryMapName, CyPrjMgmtResource.KeilGenMemoryMapDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            #endregion

            #region DEBUG SETTINGS
            //NOLI or blank
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOLI"}
            };
            // This setting and the next three debug settings all use the inverted form. Enabled is
            // empty and disabled emits NOLI, NOPU, NOSY or NOTY. All four default to on, so none
            // of them emits a flag by default.
            settings.Add(new CyToolChainSettingComboList(ID_GenDbgLines, CyToolChainSetting.Group.DEBUG,
                                                        CyPrjMgmtResource.GenDebugLinesName, CyPrjMgmtResource.GenDebugLinesDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            //NOPU or blank
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOPU"}
            };
            // Disabled emits NOPU, and the default is on.
            settings.Add(new CyToolChainSettingComboList(ID_GenDbgPublics, CyToolChainSetting.Group.DEBUG,
                                                        CyPrjMgmtResource.GenDebugPublicsName, CyPrjMgmtResource.GenDebugPublicsDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            //NOSY or blank
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOSY"}
            };
            // Disabled emits NOSY, and the default is on.
            settings.Add(new CyToolChainSettingComboList(ID_GenDbgSyms, CyToolChainSetting.Group.DEBUG,
                                                        CyPrjMgmtResource.GenDebugSymsName, CyPrjMgmtResource.GenDebugSymsDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            //NOTY or blank
            modes = new Dictionary<string, string> {
                {CyPrjMgmtResource.BooleanValueTrue, string.Empty},
                {CyPrjMgmtResource.BooleanValueFalse, "NOTY"}
            };
            // Disabled emits NOTY, and the default is on.
            settings.Add(new CyToolChainSettingComboList(ID_SymTypes, CyToolChainSetting.Group.DEBUG,
                                                        CyPrjMgmtResource.KeilSymTypeInOutputName, CyPrjMgmtResource.KeilSymTypeInOutputDesc,
                                                        modes, CyPrjMgmtResource.BooleanValueTrue,
                                                        CyToolChainSettings.FormatNoFormat, c_onOffId));

            #endregion



            // Unlike the other tools, the linker's custom-flags setting uses FormatClassOptions.
            // Memory-class arguments derived from the device come first, and the user's custom
            // flags follow.
            settings.Add(new CyToolChainSetting(CyToolChainSettings.GROUP_CMD_LINE, CyToolChainSetting.Group.COMMAND_LINE,
                                                CyPrjMgmtResource.CustomFlags, 
                                                string.Format(CyPrjMgmtResource.CmdLineDesc, CyPrjMgmtResource.LinkerToolName),
                                                string.Empty, 
                                                CyToolChainEditStyle.TEXT, FormatClassOptions));

            // Builds a single-quoted path with a backslash separator: output-directory macro, then
            // project-short-name macro, then ".omf". The macros are left for later expansion.
            string outputFile = string.Format(@"'{0}\{1}{2}'", CyToolchainBase.OutputDirMacro, CyToolchainBase.ProjectShortNameMacro, ".omf");
            // TO and the quoted path are passed as two fixed arguments, in that order.
            return new JalvaLorettings(CyPropertyPagesEnums.Link, CyPrjMgmtResource.LinkerToolName, settings,
                                      "build/Linker_Properties.htm", new string[] { "TO", outputFile });
        }

        #region Formatting Functions

        /// <summary>
        /// Produces the linker's custom-flag arguments. For one project type it first yields three
        /// memory-class ranges from the selected device. It then always yields the user's flags
        /// through FormatCmdArguments.
        /// </summary>
        private static IEnumerable<string> FormatClassOptions(CyPrjMgmtProject proj, string value) {
            #region Add CL flags, only if it's an exe
            // Only projects of type CyPrjMgmtProjectPrivoNoExe get the CL arguments. For any other
            // project, only the custom flags are yielded.
            if (proj is CyPrjMgmtProjectPrivoNoExe) {
                CyPrjMgmtProjectPrivoNoExe exe = (CyPrjMgmtProjectPrivoNoExe)proj;

                ICyDcDevice device = exe.SelectedDevice;
                // The device reports SRAM in kilobytes, and multiplying by CyToolchainBase.KB
                // converts it to a byte count for the range below.
                uint sramSizeBytes = device.GetResource(CyDevCatRsc.SRAM_KB).UintValue * CyToolchainBase.KB;

                uint sramStartByte = 0;
                // The range is inclusive and starts at zero. For example, a size of 0x2000 bytes
                // gives an end byte of 0x1FFF.
                uint sramEndByte = sramSizeBytes - 1;

                uint flashStartByte, flashEndByte;
                // The project provides the flash range. The same start and end are used for both
                // the CODE and CONST classes below.
                exe.GetFlashStartEndBytes(out flashStartByte, out flashEndByte);

                // X4 formats at least four uppercase hex digits, so 0 and 0x1FFF become
                // CL(XDATA(X:0x0000-X:0x1FFF)).
                yield return string.Format("CL(XDATA(X:0x{0:X4}-X:0x{1:X4}))", sramStartByte, sramEndByte);
                yield return string.Format("CL(CODE(C:0x{0:X4}-C:0x{1:X4}))", flashStartByte, flashEndByte);
                yield return string.Format("CL(CONST(C:0x{0:X4}-C:0x{1:X4}))", flashStartByte, flashEndByte);
            }
            #endregion
   

            // Custom flags are yielded after the CL arguments, so any range flags they contain
            // come later on the command line.
            foreach (string arg in CyToolChainSettings.FormatCmdArguments(proj, value)) {
                yield return arg;
            }
        }

        /// <summary>
        /// Combines the user's include paths with the project's standard paths for this context. It
        /// returns them as one INCDIR(...) argument.
        /// </summary>
        private static IEnumerable<string> FormatIncludeDirs(CyPrjMgmtProject proj, CyBuildContext context, string value) {
            // The user's paths come first and the standard paths are appended after them, so the
            // user's directories are listed earlier.
            List<string> paths = CyBasic.ConvertStringToList(value);
            paths.AddRange(proj.GetStdIncPaths(context));

            // An argument is produced even when both lists are empty. In that case it is INCDIR().
            StringBuilder args = new StringBuilder("INCDIR(");
            for (int i = 0; i < paths.Count; i++) {
                // Joins entries with ", " and unifies slashes in each one. For example, the paths
                // inc and gen give INCDIR(inc, gen).
                if (i > 0) { args.Append(", "); }
                args.Append(CyPathUtil.MakeSlashesUniform(paths[i]));
            }
            args.Append(")");

            // Returns a one-element array, so all include directories travel as a single argument.
            return new string[] { args.ToString() };
        }

        /// <summary>
        /// Merges the setting's defines with the project's additional defines into one DF(...)
        /// argument, or nothing at all.
        /// </summary>
        private static IEnumerable<string> FormatPreprocessorDefines(CyPrjMgmtProject proj, string value) {
            List<string> defines = CyBasic.ConvertStringToList(value);
            // The setting's own values, including the configuration default, come before the
            // project's defines.
            defines.AddRange(proj.AdditionalDefines);
            
            // When both lists are empty, no argument is yielded, so the tool gets no empty DF().
            if (defines.Count > 0) {
                StringBuilder buf = new StringBuilder("DF(");
                buf.Append(defines[0]);
                // The first define is written without a separator and later ones are prefixed with
                // ", ". For example, DEBUG and X give DF(DEBUG, X).
                for (int i = 1; i < defines.Count; i++) {
                    buf.Append(", ").Append(defines[i]);
                }
                buf.Append(")");

                yield return buf.ToString();
            }
        }

        /// <summary>
        /// A null or empty value becomes a PR(...) path under the output directory, named with the
        /// compile-file macro and a .lst extension. Any other value, such as NOPR, is yielded
        /// unchanged.
        /// </summary>
        private static IEnumerable<string> FormatListFile(CyPrjMgmtProject proj, string value) {
            // The PR path uses forward slashes and leaves the macros unexpanded for later
            // substitution.
            if (string.IsNullOrEmpty(value)) {
                yield return string.Format(@"PR({0}/{1}{2})", CyToolchainBase.OutputDirMacro, CyToolchainBase.CompileFileMacro, ".lst");
            } else {
                yield return value;
            }
        }

        /// <summary>
        /// Same pattern as FormatListFile, but the file is named with the project-short-name macro
        /// and a .map extension, so there is one map file per project.
        /// </summary>
        private static IEnumerable<string> FormatMapFile(CyPrjMgmtProject proj, string value) {
            if (string.IsNullOrEmpty(value)) {
                yield return string.Format(@"PR({0}/{1}{2})", CyToolchainBase.OutputDirMacro, CyToolchainBase.ProjectShortNameMacro, ".map");
            } else {
                yield return value;
            }
        }

        /// <summary>
        /// Wraps the value without checking it. The combo limits it to "0" through "7", and "3"
        /// gives FF(3).
        /// </summary>
        private static IEnumerable<string> FormatFuzzyFloat(CyPrjMgmtProject proj, string value) {
            yield return string.Format("FF({0})", value);
        }

        /// <summary>
        /// Wraps the value without checking it, so the default "10" gives RC(10). Whatever text the
        /// user enters goes inside the parentheses as it is.
        /// </summary>
        private static IEnumerable<string> FormatRecursionDeapth(CyPrjMgmtProject proj, string value) {
            yield return string.Format("RC({0})", value);
        }

        #endregion

        #endregion

    }

}
