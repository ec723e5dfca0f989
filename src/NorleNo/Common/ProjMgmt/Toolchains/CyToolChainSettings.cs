/*
 * Holds a project's toolchain settings as six groups: general and user-command groups built here,
 * plus assembler, compiler, library and linker groups supplied by a derived toolchain. Both
 * protected constructors funnel into one private constructor, which stores the groups and hands
 * every setting this instance through PopulateParentData, so a clone's settings refer to the
 * clone. Properties are read and written by tool enum and setting id through GetSettings, and
 * GetCommandLineArgs asks a build tool's group for its arguments. Static helpers turn raw setting
 * values into argument lists, map string keys and category enums, and derive a relative linker
 * script path.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using Path = System.IO.Path;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// An abstract base class to model the toolchain settings per project.  Derived classes
    /// can add additional settings pages or remove settings pages but should add
    /// onto this base class not replace it.
    /// </summary>
    public abstract class CyToolChainSettings
    {
        #region Settings/Properties

        /// <summary>
        /// Keys that GetToolFromKey maps to tool enums.
        /// </summary>
        internal const string TOOL_KEY_GENERAL = "General";
        internal const string TOOL_KEY_ASSEMBLY = "Assembly";
        internal const string TOOL_KEY_COMPILER = "C/C++";
        internal const string TOOL_KEY_LIBRARY = "Library Generation";
        internal const string TOOL_KEY_LINKER = "Linker";
        internal const string TOOL_KEY_USER_COMMANDS = "User Commands";

        /// <summary>
        /// Headings that ConvertCategory maps setting categories onto.
        /// </summary>
        internal const string GROUP_DEBUG = "Debugging";
        internal const string GROUP_GENERAL = "General";
        internal const string GROUP_CMD_LINE = "Command Line";
        internal const string GROUP_OPTIMIZE = "Optimization";
        internal const string GROUP_USER_COMMANDS = "User Commands";

        public const string CORE_ID_DEFINE_PREFIX = "CY_CORE_ID";

        /// <summary>
        /// Combines four macros in order: project directory, processor type, toolchain and
        /// configuration.
        /// </summary>
        internal static readonly string DEFAULT_OUTPUT_DIRECTORY =
            Path.Combine(CyToolchainBase.ProjectDirMacro,
                CyToolchainBase.ProcessorTypeMacro,
                CyToolchainBase.ToolchainMacro,
                CyToolchainBase.ConfigMacro);

        #endregion

        /// <summary>
        /// The group references never change; SetProperty changes values inside a group, not the
        /// group itself.
        /// </summary>
        public readonly JalvaLorettings GeneralSettings;
        public readonly JalvaLorettings UserCommandsSettings;
        public readonly JalvaLorettings AsmSettings;
        public readonly JalvaLorettings CompileSettings;
        public readonly JalvaLorettings LibrarySettings;
        public readonly JalvaLorettings LinkSettings;

        /// <summary>
        /// Used by toolchain editor to revert user settings
        /// </summary>
        /// <returns></returns>
        public abstract CyToolChainSettings Clone();

        /// <summary>
        /// PostInitialization runs only after all six fields are set, because it walks each group.
        /// </summary>
        private CyToolChainSettings(JalvaLorettings general, JalvaLorettings user, JalvaLorettings asm, JalvaLorettings compile, JalvaLorettings library, JalvaLorettings link)
        {
            GeneralSettings = general;
            UserCommandsSettings = user;
            AsmSettings = asm;
            CompileSettings = compile;
            LibrarySettings = library;
            LinkSettings = link;

            PostInitialization();
        }

        /// <summary>
        /// Construction of the settings
        /// </summary>
        /// <param name="asm"></param>
        /// <param name="compile"></param>
        /// <param name="library"></param>
        /// <param name="link"></param>
        protected CyToolChainSettings(JalvaLorettings asm, JalvaLorettings compile, JalvaLorettings library, JalvaLorettings link)
            : this(CreateGeneralSettings(), CreateUserCommandsSettings(), asm, compile, library, link)
        {
        }

        /// <summary>
        /// Cloning all the settings
        /// </summary>
        /// <param name="src"></param>
        protected CyToolChainSettings(CyToolChainSettings src) :
            this(src.GeneralSettings.Clone(), 
                src.UserCommandsSettings.Clone(),
                src.AsmSettings.Clone(), 
                src.CompileSettings.Clone(), 
                src.LibrarySettings.Clone(),
                src.LinkSettings.Clone())
        {
        }

        private static JalvaLorettings CreateGeneralSettings()
        {
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();
            // A single text setting whose default is the macro-based output directory, passed
            // through unchanged as one argument.
            settings.Add(new CyToolChainSetting("Output Directory", CyToolChainSetting.Group.GENERAL,
                CyPrjMgmtResource.OutputDir,
                CyPrjMgmtResource.OutputDirDesc,
                DEFAULT_OUTPUT_DIRECTORY, CyToolChainEditStyle.TEXT,
                FormatNoFormat
                ));

            return new JalvaLorettings(CyPropertyPagesEnums.None, CyPrjMgmtResource.GeneralPageName, settings, @"build/General_Properties.htm");
        }

        private static JalvaLorettings CreateUserCommandsSettings()
        {
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();
            // Pre- and post-build commands default to empty, so FormatNoFormat yields nothing for
            // them until they are set.
            settings.Add(new CyToolChainSetting("Pre Build Commands", CyToolChainSetting.Group.USER_COMMANDS,
                CyPrjMgmtResource.PreBuild,
                CyPrjMgmtResource.PreBuildDesc,
                string.Empty, CyToolChainEditStyle.TEXT,
                FormatNoFormat
                ));

            settings.Add(new CyToolChainSetting("Post Build Commands", CyToolChainSetting.Group.USER_COMMANDS,
                CyPrjMgmtResource.PostBuild,
                CyPrjMgmtResource.PostBuildDesc,
                string.Empty, CyToolChainEditStyle.TEXT,
                FormatNoFormat
                ));

            return new JalvaLorettings(CyPropertyPagesEnums.UserCommands, CyPrjMgmtResource.UserCommandPageName, settings, @"build/User_Command_Properties.htm");
        }

        /// <summary>
        /// Yields the value as one argument, or nothing when it is null or empty.
        /// </summary>
        protected static IEnumerable<string> FormatNoFormat(CyPrjMgmtProject proj, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                yield return value;
            }
        }

        public static IEnumerable<string> FormatCmdArguments(CyPrjMgmtProject proj, string value)
        {
            // Line breaks are turned into spaces, so text on separate lines stays separate;
            // "-O2\r\n-g" becomes "-O2  -g".
            string noCRLF = value.Replace("\r", " ").Replace("\n", " ").Trim();
            // Input that is only whitespace gives no arguments rather than one empty argument.
            if (noCRLF.Length == 0)
            {
                return new string[0];
            }

            CyErr err;
            string[] cmdArgs = CyPInvoke.CommandLineToArgvW(noCRLF, out err);
            // If splitting reports an error, the text is cut at spaces and tabs with no quote
            // handling, so -D "A B" gives -D, "A and B".
            if (!err.IsOk)
            {
                // This implementation differs in that two (or more) adjacent double quotes are kept as two (or more)
                // consecutive double quotes rather than interpreted to mean a single double quote character.
                return noCRLF.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            }

            return cmdArgs;
        }

        public CyRsltOrErr<string> GetPropertyAsString(CyPropertyPagesEnums toolID, string settingID)
        {
            // An unknown tool yields an error result, and so does a setting whose value comes back
            // null.
            JalvaLorettings settings = GetSettings(toolID);
            if (settings != null)
            {
                string value = settings.GetValue(settingID);
                if (value != null)
                {
                    return new CyRsltOrErr<string>(value);
                }else
                {
                    return new CyRsltOrErr<string>(new CyErr("Unable to find setting: " + settingID));
                }
            }
            else
            {
                return new CyRsltOrErr<string>(new CyErr("Unable to find tool: " + toolID));
            }

        }

        /// <summary>
        /// SetValue returning false is reported as a missing setting, naming only the id.
        /// </summary>
        public CyErr SetProperty(CyPropertyPagesEnums toolID, string category, string settingID, string val)
        {
            JalvaLorettings settings = GetSettings(toolID);
            if (settings != null)
            {
                if (!settings.SetValue(category, settingID, val))
                {
                    return new CyErr("Unable to find setting: " + settingID); 
                }
                return CyErr.Ok;
            }
            else
            {
                return new CyErr("Unable to find tool: " + toolID); 
            }
        }

        internal JalvaLorettings GetSettings(CyPropertyPagesEnums toolID)
        {
            // None selects the general group; an unknown value fails an assertion in debug builds
            // and returns null, which both property methods turn into an error result.
            switch (toolID)
            {
                case CyPropertyPagesEnums.None:
                    return GeneralSettings;
                case CyPropertyPagesEnums.Asm:
                    return AsmSettings;
                case CyPropertyPagesEnums.Compile:
                    return CompileSettings;
                case CyPropertyPagesEnums.LibGen:
                    return LibrarySettings;
                case CyPropertyPagesEnums.Link:
                    return LinkSettings;
                case CyPropertyPagesEnums.UserCommands:
                    return UserCommandsSettings;
                default:
                    Debug.Fail("Unkown CompType enum: " + toolID);
                    break;
            }
            return null;
        }

        /// <summary>
        /// Only the four build tools produce arguments; general and user-command settings never
        /// appear here, and any other tool gets an empty list.
        /// </summary>
        public virtual IEnumerable<string> GetCommandLineArgs(CyPrjMgmtProject proj, CyToolChainTool tool)
        {
            JalvaLorettings settings;
            switch (tool)
            {
                case CyToolChainTool.ASSEMBLE:
                    settings = AsmSettings;
                    break;
                case CyToolChainTool.COMPILE:
                    settings = CompileSettings;
                    break;
                case CyToolChainTool.LIBRARY_GEN:
                    settings = LibrarySettings;
                    break;
                case CyToolChainTool.LINK:
                    settings = LinkSettings;
                    break;
                default:
                    return new string[0];
            }
            
            return settings.GetCommandLine(proj);
        }

        /// <summary>
        /// Converts the given PropertyPages category enum to a human readable string
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        internal static string ConvertCategory(CyToolChainSetting.Group category)
        {
            // Six categories share the General heading; an unknown one asserts in debug builds and
            // still falls back to General.
            switch (category)
            {
                case CyToolChainSetting.Group.GENERAL:
                case CyToolChainSetting.Group.CODE_GEN:
                case CyToolChainSetting.Group.LISTING:
                case CyToolChainSetting.Group.FITTER:
                case CyToolChainSetting.Group.SYNTHESIS:
                case CyToolChainSetting.Group.USER_COMMANDS:
                    return GROUP_GENERAL;
                case CyToolChainSetting.Group.DEBUG:
                    return GROUP_DEBUG;
                case CyToolChainSetting.Group.COMMAND_LINE:
                    return GROUP_CMD_LINE;
                case CyToolChainSetting.Group.OPTIMIZATION:
                    return GROUP_OPTIMIZE;
                default:
                    Debug.Fail("Unknown Category enum: " + category);
                    break;
            }
            return GROUP_GENERAL;
        }

        internal static CyPropertyPagesEnums GetToolFromKey(string toolStr)
        {
            // An unrecognised key maps to None, the same tool that TOOL_KEY_GENERAL selects.
            switch (toolStr)
            {
                case TOOL_KEY_GENERAL:
                    return CyPropertyPagesEnums.None;
                case TOOL_KEY_ASSEMBLY:
                    return CyPropertyPagesEnums.Asm;
                case TOOL_KEY_COMPILER:
                    return CyPropertyPagesEnums.Compile;
                case TOOL_KEY_LIBRARY:
                    return CyPropertyPagesEnums.LibGen;
                case TOOL_KEY_LINKER:
                    return CyPropertyPagesEnums.Link;
                case TOOL_KEY_USER_COMMANDS:
                    return CyPropertyPagesEnums.UserCommands;
                default:
                    return CyPropertyPagesEnums.None;
            }
        }

        protected static string GetRelativeLinkerScriptPath(CyPrjMgmtProject proj, CyBuildContext context, string value)
        {
            // The default is looked up only for CyPrjMgmtProjectPrivoNoExe projects; for any other
            // project the value passes through, even when it is empty.
            CyPrjMgmtProjectPrivoNoExe privono = proj as CyPrjMgmtProjectPrivoNoExe;

            // A given value is returned unchanged; only an empty one on a PrivoNo executable gets the
            // default script.
            if (string.IsNullOrEmpty(value) && privono != null)
            {
                value = CyToolchainBase.GetLinkerScript(privono, context);
                // takes care fo the case when the path isn't retrieved and default refers the documentation
                // and we do not want that to interfere with the final relative path
                if (CyPathUtil.IsRooted(value))
                {
                    CyRsltOrErr<CyAbsPath> path = CyAbsPath.Convert(value);
                    if (path.IsOk)
                    {
                        // Made relative to the project's directory; if that fails, the absolute
                        // path is kept.
                        CyRsltOrErr<CySysPath> relPath = CySysPath.TryMakeRelative(path.Value, privono.DirectoryName);
                        // retrieve the relative path only
                        // can compile if the build system can work with absolute paths
                        value = relPath.IsOk ? relPath.Value.ToString() : value;
                    }
                }
            }
            return value;
        }


        /// <summary>
        /// Every setting in all six groups is given this instance, in the same order as the fields.
        /// </summary>
        private void PostInitialization()
        {
            _postInitialization(GeneralSettings);
            _postInitialization(UserCommandsSettings);
            _postInitialization(AsmSettings);
            _postInitialization(CompileSettings);
            _postInitialization(LibrarySettings);
            _postInitialization(LinkSettings);
        }

        private void _postInitialization(JalvaLorettings toolSetting)
        {
            foreach (CyToolChainSetting setting in toolSetting.Settings)
            {
                setting.PopulateParentData(this);
            }
        }
    }
}
