/*
 * Turns a project's toolchain settings into build commands, runs them and tracks where their
 * outputs go. Compile, Link and GenerateLibrary follow the same order: create the output folder,
 * create a command spawner, let the derived toolchain add commands through the abstract hooks,
 * record file dependencies, run the spawner with a step-specific line parser, then call the step's
 * clean-up hook. Every output path comes from GetExpandedOutputDir, which reads the "Output
 * Directory" setting of proj.GetToolChainSettings(context) and expands the macros built in
 * GetBaseMacros. The static helpers GetLinkerScript, GetOutFileSuffixes and
 * UpdateLinkerFileNamesIfNeccessary are also called from outside, such as by the settings' linker
 * script path code.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// Base of every build toolchain. It runs the build steps: the commands a toolchain adds for
    /// compiling, archiving and linking (AddFileCompileCmd, AddLibCmds, AddLinkCmds) are collected
    /// in a command spawner, run as one process in the project folder, and their output goes
    /// through the toolchain's error parsers into the build messages and notices. Paths of the
    /// outputs come from the "Output Directory" setting, in which the macros below are expanded.
    /// </summary>
    public abstract class CyToolchainBase : ICyToolChain, ICyCodeEditorToolchainInfo
    {
        #region Constants
        public const uint KB = 1024;

        /// <summary>
        /// These are the named groups of GENERIC_MSG and the groups DisplayErrorMessage reads, so a
        /// derived parser's regex must use the same names; loc is read only when file is empty or
        /// absent.
        /// </summary>
        protected const string TAG_FILE = "file";
        protected const string TAG_LINE = "line";
        protected const string TAG_COL = "col";
        protected const string TAG_LOC = "loc";
        protected const string TAG_CODE = "code";
        protected const string TAG_MSG = "msg";
        protected const string TAG_TYPE = "type";

        /// <summary>
        /// Bare macro names: GetBaseMacros keys its dictionary by these, while the *Macro fields
        /// below hold the decorated form that CyMacro.GetMacroName produces for use inside setting
        /// values.
        /// </summary>
        private const string ProjectDirName = "ProjectDir";
        private const string ProjectShortNameName = "ProjectShortName";
        private const string OutputDirName = "OutputDir";
        private const string CompileFileName = "CompileFile";
        private const string ProcessorTypeName = "ProcessorType";
        private const string ToolchainName = "Toolchain";
        private const string ConfigName = "Config";

        /// <summary>
        /// The decorated forms are what appear in setting text, for example
        /// DEFAULT_OUTPUT_DIRECTORY, and what UpdateLinkerFileNamesIfNeccessary searches for in
        /// linker arguments.
        /// </summary>
        public static readonly string ProjectDirMacro = CyMacro.GetMacroName(ProjectDirName);
        public static readonly string ProjectShortNameMacro = CyMacro.GetMacroName(ProjectShortNameName);
        public static readonly string OutputDirMacro = CyMacro.GetMacroName(OutputDirName);
        public static readonly string CompileFileMacro = CyMacro.GetMacroName(CompileFileName);
        public static readonly string ProcessorTypeMacro = CyMacro.GetMacroName(ProcessorTypeName);
        public static readonly string ToolchainMacro = CyMacro.GetMacroName(ToolchainName);
        public static readonly string ConfigMacro = CyMacro.GetMacroName(ConfigName);

        /// <summary>
        /// Error and warning lines of the design tools ("Error: ...", "Warning: ...").
        /// </summary>
        public static readonly Regex WARP_ERROR = new Regex(@"^\s*[Ee]rror(\s*\[[^\]]*\])?\s*:", RegexOptions.Compiled);
        /// <summary>
        /// The bracketed code after the word is optional, so both "warning: text" and "Warning
        /// [code]: text" match; leading whitespace is allowed.
        /// </summary>
        public static readonly Regex WARP_WARNING = new Regex(@"^\s*[Ww]arning(\s*\[[^\]]*\])?\s*:", RegexOptions.Compiled);

        /// <summary>
        /// The line a command spawner writes when a command fails (see CyCmdSpawner).
        /// </summary>
        public static readonly Regex EXIT_CODE_ERROR = new Regex(@"^The command '(?<cmd>.*)' failed with exit code '(?<code>-?[0-9]+)'\.", RegexOptions.Compiled);

        /// <summary>
        /// "file:line:col: error: msg" as GCC-like tools write it; the column is optional.
        /// </summary>
        private static readonly Regex GENERIC_MSG = new Regex(
            @"^(?<" + TAG_FILE + @">.:?[^:]+):(?<" + TAG_LINE + @">[0-9]+):((?<" + TAG_COL + @">[0-9]+):)?\s*(?<" + TAG_TYPE +
            @">(fatal )?[Ee]rror|[Ww]arning)\s*(\[(?<" + TAG_CODE + @">[^\]]*)\])?\s*:?\s*(?<" + TAG_MSG + @">.*)", RegexOptions.Compiled);

        /// <summary>
        /// The map file name is only used to list outputs for cleaning; one map is expected beside
        /// each linked image.
        /// </summary>
        private const string MAP_FILE_EXT = ".map";
        private const string HEX_FILE_EXT = ".hex";
        #endregion

        #region Fields
        /// <summary>
        /// Set once in the constructor and only exposed through the read-only ICyToolChain
        /// properties below.
        /// </summary>
        private readonly string m_name;
        private readonly string m_outputFolderName;
        private readonly string m_genericName;
        private readonly string m_description;
        private readonly Guid m_guid;
        private readonly bool m_isGeneric;
        #endregion

        /// <summary>
        /// outputFolderName becomes the Toolchain macro value, so it names the folder under the
        /// processor type folder in the default output directory, while name is what the spawner
        /// and messages show.
        /// </summary>
        protected CyToolchainBase(string name, string outputFolderName, string genericName, string description, Guid guid, bool isGeneric)
        {
            m_name = name;
            m_outputFolderName = outputFolderName;
            m_genericName = genericName;
            m_description = description;
            m_guid = guid;
            m_isGeneric = isGeneric;
        }

        #region ICyToolChain properties
        public Guid Guid { get { return m_guid; } }
        public string Name { get { return m_name; } }
        public string OutputFolderName { get { return m_outputFolderName; } }
        public string GenericName { get { return m_genericName; } }
        public string Description { get { return m_description; } }
        public bool IsGeneric { get { return m_isGeneric; } }

        /// <summary>
        /// Drives SupportsProcessorType, and through it VerifyCompatableWithProject.
        /// </summary>
        public abstract IEnumerable<CyDcProcessorType> SupportedProcessorTypes { get; }
        public virtual bool IsBigEndianOutput { get { return false; } }
        public virtual uint BaseFlashAddress { get { return 0; } }
        /// <summary>
        /// Extension of each linked image in GetExeTargetPathWithSuffix; changing it also changes
        /// which files Clean deletes.
        /// </summary>
        public virtual string DebugFileExtension { get { return ".elf"; } }
        /// <summary>
        /// Appended to each source's base name in GetOutputFile to name its object file.
        /// </summary>
        public virtual string ObjectFileExt { get { return ".o"; } }
        /// <summary>
        /// Used by GetLibraryTargetFile to name the archive.
        /// </summary>
        public virtual string LibraryExtension { get { return ".a"; } }
        public virtual string EntryVectorName { get { return "Reset"; } }
        /// <summary>
        /// Fallback used by GetBinDirFromSettings when no folder is stored and fallbackOnDefaults
        /// is set.
        /// </summary>
        public abstract string DefaultBinLocation { get; }
        public virtual bool IsUserVisible { get { return true; } }

        /// <summary>
        /// False for toolchains whose linker reads no linker script.
        /// </summary>
        public virtual bool UsesLinkerScript { get { return true; } }
        #endregion

        #region ICyCodeEditorToolchainInfo
        public virtual bool SupportsC99 { get { return true; } }
        public abstract IEnumerable<string> GetSystemIncludePaths();
        public abstract Dictionary<string, string> GetDefines();

        /// <summary>
        /// A new dictionary each call, so a caller may add to it without affecting later calls.
        /// </summary>
        public virtual Dictionary<string, string> GetCustomKeywords()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Adds nothing by default; overrides add to the caller's set.
        /// </summary>
        public virtual void AddAdditionalClangDefinesForToolchain(HashSet<string> defines)
        {
        }
        #endregion

        #region Tools and settings
        public abstract CyToolChainSettings CreateSettings(CyDcProcessor processor, string configuration);
        public abstract string GetToolExeName(CyToolChainTool tool);
        /// <summary>
        /// CreateSpawner asks this for every value of CyToolChainTool and adds all the folders to
        /// the search path, whatever step is running.
        /// </summary>
        public abstract IList<string> GetToolBinDirs(CyToolChainTool tool);
        public abstract string GetMakeDepGenArgs(string outDir);

        public bool SupportsProcessorType(CyDcProcessorType processor)
        {
            // A linear Contains over the enumerable the derived class returns.
            return SupportedProcessorTypes.Contains(processor);
        }

        public bool SupportsProcessorTypes(IEnumerable<CyDcProcessorType> processorTypes)
        {
            // All is true on an empty sequence, so an empty list of processor types counts as
            // supported.
            return processorTypes.All(SupportsProcessorType);
        }

        /// <summary>
        /// The tool folder stored in the project management settings under settingsKey; when none
        /// is stored and fallbackOnDefaults is set, DefaultBinLocation.
        /// </summary>
        public virtual string GetBinDirFromSettings(string settingsKey, bool fallbackOnDefaults)
        {
            string dir = null;
            try
            {
                // The settings indexer throws for a key it does not know, which is caught so an
                // unknown key acts like an empty value; the "as string" cast also gives null for a
                // non-string value.
                dir = CyApp.AquireSettings<CyPrjMgmtSettings>()[settingsKey] as string;
            }
            catch (SettingsPropertyNotFoundException)
            {
            }
            // An empty stored folder falls back too, not only a missing one.
            if (string.IsNullOrEmpty(dir) && fallbackOnDefaults)
            {
                dir = DefaultBinLocation;
            }
            // Never returns null: without a stored folder and without fallback the result is an
            // empty string.
            return dir ?? string.Empty;
        }

        /// <summary>
        /// Environment variables the tools need; none by default.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, string>> GetEnv()
        {
            // No variables by default, so CreateSpawner adds none.
            return new KeyValuePair<string, string>[0];
        }

        protected virtual CyCmdSpawner GetCmdSpawner(string cmdFile, string basename)
        {
            // Overrides may return a derived spawner; CreateSpawner is the caller that then
            // configures it.
            return new CyCmdSpawner(cmdFile, basename);
        }

        protected IEnumerable<string> GetCompileCmdArgs(CyPrjMgmtFile file, CyBuildContext context)
        {
            // A file without its own toolchain settings contributes no arguments instead of
            // failing.
            JalvaLorettings settings = file.GetToolchainSetting(context);
            return settings != null ? settings.GetCommandLine(file.Project) : new string[0];
        }

        protected IEnumerable<string> GetLinkArgs(CyPrjMgmtProject proj, CyBuildContext context)
        {
            // Only the link page's arguments, as CyToolChainSettings.GetCommandLineArgs selects
            // them for LINK.
            return proj.GetToolChainSettings(context).GetCommandLineArgs(proj, CyToolChainTool.LINK);
        }

        /// <summary>
        /// The settings checks done before a build; the base checks the output directory.
        /// </summary>
        protected virtual bool ValidateSettings(CyPrjMgmtProjectPrivoNoExe exePrj, CyToolChainSettings settings)
        {
            string reason = null;
            // The raw setting text is checked, before macro expansion, so characters that come
            // from macro values are not seen here.
            string outDir = settings.GeneralSettings.GetValue(CyToolChainSetting.ID_OutputDir);
            if (string.IsNullOrEmpty(outDir) || outDir.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                // An empty or null directory gives an empty reason; otherwise the reason is the
                // offending text.
                reason = outDir ?? string.Empty;
            }
            if (reason != null)
            {
                prj.InvalidBuildOutputDirectory(CyApp.CurrentMsgMgr, reason);
                return false;
            }
            return true;
        }

        public bool ValidatePreBuild(CyPrjMgmtProject prj, CyBuildContext context)
        {
            CyPrjMgmtProjectPrivoNoExe exe = prj as CyPrjMgmtProjectPrivoNoExe;
            // Projects that are not CyPrjMgmtProjectPrivoNoExe skip the check and pass.
            return exe == null || ValidateSettings(exe, prj.GetToolChainSettings(context));
        }

        public CyErr VerifyCompatableWithProject(CyPrjMgmtProject proj)
        {
            // The first unsupported processor ends the loop and is the one named; no selected
            // processors gives Ok.
            foreach (CyDcProcessor processor in proj.SelectedProcessors)
            {
                if (!SupportsProcessorType(processor.Type))
                {
                    return new CyErr(string.Format("The toolchain {0} does not support the processor {1} of project {2}.",
                        Name, processor.DisplayName, proj.DisplayName));
                }
            }
            return CyErr.Ok;
        }
        #endregion

        #region Paths and macros
        public IDictionary<string, string> GetMacros(CyPrjMgmtProject proj, CyBuildContext context, string rootDir)
        {
            Dictionary<string, string> macros = GetBaseMacros(proj, context, rootDir);
            // OutputDir is added after the base macros because its own expansion needs them; the
            // output directory setting therefore cannot refer to OutputDir itself.
            macros[OutputDirName] = GetExpandedOutputDir(proj, context, rootDir);
            return macros;
        }

        private Dictionary<string, string> GetBaseMacros(CyPrjMgmtProject proj, CyBuildContext context, string rootDir)
        {
            return new Dictionary<string, string>
            {
                { ProjectDirName, string.IsNullOrEmpty(rootDir) ? proj.VirtualDirectoryName : rootDir },
                { ProjectShortNameName, proj.DisplayName },
                { ProcessorTypeName, context.Processor.GetShortName() },
                { ToolchainName, OutputFolderName },
                { ConfigName, context.Configuration },
            };
        }

        /// <summary>
        /// The "Output Directory" setting with its macros expanded; relative to the project folder
        /// (or rootDir) when the setting is relative.
        /// </summary>
        public string GetExpandedOutputDir(CyPrjMgmtProject proj, CyBuildContext context, string rootDir)
        {
            string dir = proj.GetToolChainSettings(context).GeneralSettings.GetValue(CyToolChainSetting.ID_OutputDir);
            if (string.IsNullOrEmpty(dir))
            {
                // Example: an empty setting uses ProjectDir, ProcessorType, Toolchain and Config
                // macros in turn; with rootDir C:\w\P, processor short name P1, output folder name
                // Tc and configuration Debug this expands to C:\w\P\P1\Tc\Debug.
                dir = CyToolChainSettings.DEFAULT_OUTPUT_DIRECTORY;
            }
            // Only the base macros are given, so an OutputDir macro in the setting is not
            // expanded.
            dir = CyMacro.ReplaceMacros(GetBaseMacros(proj, context, rootDir), dir);
            if (!Path.IsPathRooted(dir))
            {
                // A relative result such as out\Debug is combined with the same root that
                // ProjectDir uses, so it is rooted whenever that root is.
                dir = Path.Combine(string.IsNullOrEmpty(rootDir) ? proj.VirtualDirectoryName : rootDir, dir);
            }
            return dir;
        }

        public string GetOutputFile(CyPrjMgmtFile file, CyBuildContext context)
        {
            // Uses the project's virtual folder as root, as the spawner's working folder is that
            // folder.
            return GetOutputFile(file, context, file.Project.VirtualDirectoryName);
        }

        /// <summary>
        /// The object file of a source file: its name with the object extension, in the output
        /// directory.
        /// </summary>
        protected string GetOutputFile(CyPrjMgmtFile file, CyBuildContext context, string rootDir)
        {
            // Only the file name is kept, without folder or extension: main.c gives main plus
            // ObjectFileExt, such as main.o, directly in the output directory.
            return Path.Combine(GetExpandedOutputDir(file.Project, context, rootDir),
                Path.GetFileNameWithoutExtension(file.VirtualName) + ObjectFileExt);
        }

        public string GetLibraryTargetFile(CyPrjMgmtProject proj, string suffix, CyBuildContext context)
        {
            // An empty rootDir means the project folder; for DisplayName App and an empty suffix
            // this gives App.a with the default extension.
            return Path.Combine(GetExpandedOutputDir(proj, context, string.Empty), proj.DisplayName + suffix + LibraryExtension);
        }

        public string GetHexTargetFile(CyPrjMgmtProject proj, CyBuildContext context)
        {
            // One hex file per project, with no image suffix, even when two images are linked.
            return Path.Combine(GetExpandedOutputDir(proj, context, string.Empty), proj.DisplayName + HEX_FILE_EXT);
        }

        public string GetDebugTargetFile(CyPrjMgmtProject proj, CyBuildContext context)
        {
            // The empty suffix selects the first image.
            return GetExeTargetPathWithSuffix(proj, context, string.Empty);
        }

        /// <summary>
        /// The file the linker writes for the image with the given suffix.
        /// </summary>
        protected string GetExeTargetPathWithSuffix(CyPrjMgmtProject proj, CyBuildContext context, string suffix)
        {
            // For DisplayName App and suffix _1 this gives App_1.elf with the default extension.
            return Path.Combine(GetExpandedOutputDir(proj, context, string.Empty), proj.DisplayName + suffix + DebugFileExtension);
        }

        /// <summary>
        /// The outputs of one build context, or null when the output directory is not valid.
        /// </summary>
        public IEnumerable<string> GetBuildOutputConfigBasedFiles(CyPrjMgmtProject proj, CyBuildContext context)
        {
            string outDir;
            try
            {
                outDir = GetExpandedOutputDir(proj, context, string.Empty);
                // GetFullPath only checks that the path is usable; its result is dropped, and a
                // bad path makes the method return null, which Clean turns into a failed build.
                Path.GetFullPath(outDir);
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
            {
                return null;
            }

            List<string> files = new List<string>();
            // One object file per C or assembly source, matching what Compile produces.
            foreach (CyPrjMgmtFile file in GetCompiledFiles(proj, context))
            {
                files.Add(GetOutputFile(file, context));
            }
            // Executable projects list images, maps and the hex file; any other project lists only
            // its library.
            if (proj is CyPrjMgmtProjectExe)
            {
                foreach (string suffix in GetOutFileSuffixes(proj))
                {
                    files.Add(GetExeTargetPathWithSuffix(proj, context, suffix));
                    // A map file beside each image, named with the same suffix.
                    files.Add(Path.Combine(outDir, proj.DisplayName + suffix + MAP_FILE_EXT));
                }
                files.Add(GetHexTargetFile(proj, context));
            }
            else
            {
                files.Add(GetLibraryTargetFile(proj, string.Empty, context));
            }
            return files;
        }

        /// <summary>
        /// The outputs of a design project that do not depend on the build context (fitter and
        /// report files beside the project).
        /// </summary>
        public static IEnumerable<string> GetBuildOutputConfigIndependentFiles(CyPrjMgmtProject proj)
        {
            // Only CyPrjMgmtProjectPrivoNoExe projects have these files; the method is an
            // iterator, so nothing runs until the result is enumerated.
            if (!(proj is CyPrjMgmtProjectPrivoNoExe))
            {
                yield break;
            }
            string basePath = Path.Combine(proj.VirtualDirectoryName, proj.DisplayName);
            // Each name is built from the project folder and DisplayName, with its slashes made
            // uniform.
            yield return CyPathUtil.MakeSlashesUniform(basePath + ".cyfit");
            yield return CyPathUtil.MakeSlashesUniform(basePath + ".rpt");
            yield return CyPathUtil.MakeSlashesUniform(basePath + "_timing.html");
            yield return CyPathUtil.MakeSlashesUniform(basePath + ".svd");
            yield return CyPathUtil.MakeSlashesUniform(basePath + ".cycdx");
        }

        /// <summary>
        /// One suffix per application image the project links: "" and, for two images, "_1".
        /// </summary>
        public static IList<string> GetOutFileSuffixes(CyPrjMgmtProject proj)
        {
            CyPrjMgmtProjectPrivoNoExe exe = proj as CyPrjMgmtProjectPrivoNoExe;
            // Two suffixes only when the image count equals MULTI_APPLICATION_IMAGES; any other
            // count, or any other project type, gives the single empty suffix, and Link passes
            // each suffix's position as the image index.
            if (exe != null && exe.GetBuildApplicationImageCount() == CyPrjMgmtProjectPrivoNoExe.MULTI_APPLICATION_IMAGES)
            {
                return new[] { string.Empty, "_1" };
            }
            return new[] { string.Empty };
        }

        /// <summary>
        /// The linker script of a build: the "Custom Linker Script" setting when set, otherwise the
        /// script generated for the processor and toolchain in the generated source folder.
        /// </summary>
        public static string GetLinkerScript(CyPrjMgmtProject proj, CyBuildContext context)
        {
            // A custom script is canonicalised relative to the project folder; when that fails,
            // the setting text is returned as written.
            string custom = proj.GetToolChainSettings(context).LinkSettings.GetValue(CyToolChainSetting.ID_CustomLinkerScript);
            if (!string.IsNullOrEmpty(custom))
            {
                CyErr err;
                string canonical = CyApp.GetCurrentApp().PathUtil.CreateCanonical(custom, proj.VirtualDirectoryName, out err);
                return err.IsOk ? canonical : custom;
            }
            CyPrjMgmtProjectPrivoNoExe exe = proj as CyPrjMgmtProjectPrivoNoExe;
            // The empty suffix names the first image's script.
            string name = GetLinkerScriptName(context, string.Empty);
            // No generated script for other project types or for toolchains without a known name;
            // Link then records no script dependency.
            if (exe == null || string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            return Path.Combine(exe.GenArchitectureDir.ToString(), name);
        }

        private static string GetLinkerScriptName(CyBuildContext context, string suffix)
        {
            ICyToolChain toolchain;
            // The toolchain is looked up by the context's ID in the plugin's registry, not taken
            // from an instance, so this static method works for any toolchain.
            if (!CyToolchainMgr.GetAppPlugin().TryGetToolchain(context.ToolchainID, out toolchain))
            {
                return string.Empty;
            }
            CyDcProcessorType processor = context.Processor.Type;
            // Only the three generic toolchain families below have generated script names; any
            // other gives an empty name.
            switch (toolchain.GenericName)
            {
                case CyArmGccGenericToolChain.GENERIC_NAME:
                    return BrisaTiaToolsUtils.CyArmGCCLinkScriptName(processor, suffix);
                case CyArmMdkGenericToolChain.GENERIC_NAME:
                    return BrisaTiaToolsUtils.CyArmRealViewScatterName(processor, suffix);
                case CyArmIarGenericToolChain.GENERIC_NAME:
                    return BrisaTiaToolsUtils.CyArmIarLinkScriptName(processor, suffix);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// For the second and later images (suffix not empty) the linker script and the files
        /// named after the project in the linker arguments get the suffix, so each image links with
        /// its own script and writes its own map.
        /// </summary>
        public static IEnumerable<string> UpdateLinkerFileNamesIfNeccessary(CyPrjMgmtProject proj, CyBuildContext context, IEnumerable<string> args, string suffix)
        {
            if (string.IsNullOrEmpty(suffix))
            {
                // The first image's arguments are returned as they are, as the same enumerable.
                return args;
            }
            // Example: a script named s.ld with suffix _1 becomes s_1.ld; an empty script name
            // skips the script replacement.
            string script = Path.GetFileName(GetLinkerScript(proj, context));
            string suffixedScript = string.IsNullOrEmpty(script) ? script
                : Path.GetFileNameWithoutExtension(script) + suffix + Path.GetExtension(script);
            List<string> result = new List<string>();
            foreach (string arg in args)
            {
                // Only the short name macro followed by a dot is changed, so a map option ending
                // in the macro plus .map gets _1 before the dot while other uses of the macro
                // stay.
                string updated = arg.Replace(ProjectShortNameMacro + ".", ProjectShortNameMacro + suffix + ".");
                if (!string.IsNullOrEmpty(script))
                {
                    // A plain text replace anywhere in the argument, so an option that embeds the
                    // script file name is also updated.
                    updated = updated.Replace(script, suffixedScript);
                }
                result.Add(updated);
            }
            return result;
        }

        /// <summary>
        /// The memory usage lines shown after a link ("Flash used: ..."); the usage is also
        /// reported to the project's build report.
        /// </summary>
        public static string CreateUsageMessage(CyPrjMgmtProject proj, CyBuildContext context, long bootloaderSize, long flashSize, long sramSize)
        {
            if (proj != null)
            {
                // The project is told of the new usage first; a null project only skips this and
                // still gets the text.
                proj.OnMemoryUsageChanged((int)flashSize, (int)sramSize);
            }
            // The bootloader part appears only for a positive size; for flash 1000, bootloader 200
            // and SRAM 300 the result is the flash line with (bootloader: 200 bytes) and a second
            // line SRAM used: 300 bytes.
            string flash = bootloaderSize > 0
                ? string.Format("Flash used: {0} bytes (bootloader: {1} bytes).", flashSize, bootloaderSize)
                : string.Format("Flash used: {0} bytes.", flashSize);
            return flash + Environment.NewLine + string.Format("SRAM used: {0} bytes.", sramSize);
        }
        #endregion

        #region Build steps
        public virtual CyBuildStatus PreBuild(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context)
        {
            // The step name prebuild names the command file in the output directory.
            return RunUserCommands(proj, context, CyToolChainSetting.ID_PreBuildCommands, "prebuild");
        }

        public virtual CyBuildStatus PostBuild(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context)
        {
            return RunUserCommands(proj, context, CyToolChainSetting.ID_PostBuildCommands, "postbuild");
        }

        /// <summary>
        /// Runs the commands of a user command setting (one shell command a line).
        /// </summary>
        private CyBuildStatus RunUserCommands(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context, string settingId, string name)
        {
            string commands = proj.GetToolChainSettings(context).UserCommandsSettings.GetValue(settingId);
            // Splitting on both CR and LF with empty entries removed, then dropping
            // whitespace-only lines, turns "a\r\n\r\n  \r\nb" into the two commands a and b.
            string[] lines = (commands ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(l => l.Trim().Length > 0).ToArray();
            if (lines.Length == 0)
            {
                // Without commands no spawner or command file is created.
                return CyBuildStatus.Succeeded;
            }
            CyCmdSpawner spawner = CreateSpawner(proj, context, name);
            // Any platform other than Unix and MacOSX is treated as Windows.
            bool windows = Environment.OSVersion.Platform != PlatformID.Unix && Environment.OSVersion.Platform != PlatformID.MacOSX;
            foreach (string line in lines)
            {
                // Each line is its own shell invocation, so a directory change or variable set on
                // one line does not reach the next.
                if (windows)
                    spawner.AddCommand("cmd.exe", "/c", line.Trim());
                else
                    spawner.AddCommand("/bin/sh", "-c", line.Trim());
            }
            // User command output is read with the generic parser, so GCC-style lines still become
            // notices.
            return RunSpawner(proj, spawner, delegate(string line, out List<CyDocLoc> locs) { return GenericErrorParser(line, proj, out locs); });
        }

        public virtual CyBuildStatus Compile(CyPrjMgmtProject proj, CyBuildContext context, ICyEnumerable<CyPrjMgmtFile> filesToCompile, out CyFileDeps deps)
        {
            // deps is created before the output folder check so the out value is set even on
            // failure.
            deps = new CyFileDeps(proj.VirtualDirectoryName);
            if (!CreateOutputDir(proj, context))
            {
                // CreateOutputDir has already reported the reason.
                return CyBuildStatus.Failed;
            }
            CyCmdSpawner spawner = CreateSpawner(proj, context, "compile");
            foreach (CyPrjMgmtFile file in filesToCompile)
            {
                // The CompileFile macro is set to the file's base name before its commands are
                // added, so they can refer to the current file.
                spawner.SetMacro(CompileFileName, Path.GetFileNameWithoutExtension(file.VirtualName));
                AddFileCompileCmd(file, context, spawner);
                // Each object file depends on its source only.
                deps.AddDependencies(GetOutputFile(file, context), new[] { file.VirtualName });
            }
            // All files' commands run in one spawner process, and its output goes through
            // CompilerErrorParser.
            return RunSpawner(proj, spawner, delegate(string line, out List<CyDocLoc> locs) { return CompilerErrorParser(line, proj, out locs); });
        }

        public string GetCompileCmdLine(CyPrjMgmtFile file, CyBuildContext context)
        {
            // Built from the file's setting arguments alone, as one command line string.
            return CyProcess.MakeCommandLine(GetCompileCmdArgs(file, context));
        }

        public virtual CyBuildStatus Link(CyPrjMgmtProjectExe proj, CyBuildContext context, out CyFileDeps deps)
        {
            deps = new CyFileDeps(proj.VirtualDirectoryName);
            if (!CreateOutputDir(proj, context))
            {
                return CyBuildStatus.Failed;
            }
            CyVector<string> files = new CyVector<string>();
            // Inputs are gathered once and the same list is given to each image's link commands.
            files.AddRange(GetLinkInputs(proj, context));

            CyCmdSpawner spawner = CreateSpawner(proj, context, "link");
            IList<string> suffixes = GetOutFileSuffixes(proj);
            // The index passed with each suffix is 0 for the first image and 1 for the second.
            for (int i = 0; i < suffixes.Count; i++)
            {
                AddLinkCmds(proj, context, spawner, suffixes[i], i, files);
            }

            List<string> linkDeps = new List<string>(files);
            // Toolchains whose linker reads no script do not depend on one.
            string linkerScript = UsesLinkerScript ? GetLinkerScript(proj, context) : string.Empty;
            if (!string.IsNullOrEmpty(linkerScript))
            {
                linkDeps.Add(linkerScript);
            }
            // All link inputs and the script are recorded against the hex file.
            deps.AddDependencies(GetHexTargetFile(proj, context), linkDeps);

            // exe is null when the project is not a CyPrjMgmtProjectPrivoNoExe; the parser
            // receives it as it is.
            CyPrjMgmtProjectPrivoNoExe exe = proj as CyPrjMgmtProjectPrivoNoExe;
            CyBuildStatus status = RunSpawner(proj, spawner, delegate(string line, out List<CyDocLoc> locs) { return LinkerErrorParser(line, exe, context, out locs); });
            // Clean-up runs after the spawner whether the link succeeded or failed.
            CleanUpLinkBuildTempFiles(proj, context);
            return status;
        }

        public string GetLinkCmdLine(CyPrjMgmtProject proj, CyBuildContext context)
        {
            // Built from the link page's arguments alone.
            return CyProcess.MakeCommandLine(GetLinkArgs(proj, context));
        }

        /// <summary>
        /// The object files of the compiled sources, the object files of the project, and the
        /// libraries to link.
        /// </summary>
        private List<string> GetLinkInputs(CyPrjMgmtProjectExe proj, CyBuildContext context)
        {
            List<string> files = new List<string>();
            // Order matters to the linker: compiled objects, then the project's object files, then
            // libraries last.
            foreach (CyPrjMgmtFile file in GetCompiledFiles(proj, context))
            {
                files.Add(GetOutputFile(file, context));
            }
            foreach (CyPrjMgmtFile file in proj.GetFilesByAction(context, CyFileType.OBJECT))
            {
                files.Add(file.VirtualName);
            }
            foreach (string lib in GetLinkerLibs(proj, context))
            {
                string validated;
                string path = lib;
                // Another path is asked for only when the library is not found at the given path;
                // the base ValidateDepPath finds none, so the path is kept.
                if (!File.Exists(lib) && ValidateDepPath(lib, CyApp.GetCurrentApp().PathUtil.CreatePersistent(lib, proj.VirtualDirectoryName), out validated))
                {
                    path = validated;
                }
                files.Add(path);
            }
            return files;
        }

        public List<string> GetLinkerLibs(CyPrjMgmtProjectExe proj, CyBuildContext context)
        {
            CyErr err = CyErr.Ok;
            // A project with no workspace has no dependency projects.
            List<CyPrjMgmtProject> libDeps = proj.ParentWrkspc != null
                ? proj.ParentWrkspc.GetCodeDependencyProjects(proj, CyPrjMgmtDependencySetFlags.All, out err)
                : new List<CyPrjMgmtProject>();
            // A null list is replaced by an empty one; order is expected dependency libraries, the
            // project's library files, additional link libraries, then code-sharing libraries.
            List<string> libs = proj.GetExpectedLibraryDependencies(context, libDeps ?? new List<CyPrjMgmtProject>());
            foreach (CyPrjMgmtFile file in proj.GetFilesByAction(context, CyFileType.LIBRARY))
            {
                libs.Add(file.VirtualName);
            }
            libs.AddRange(proj.AdditionalLinkLibraries(context));
            // Code-sharing libraries are added only when the derived toolchain also implements
            // ICyCodeSharingToolchain.
            ICyCodeSharingToolchain codeSharing = this as ICyCodeSharingToolchain;
            if (codeSharing != null)
            {
                libs.AddRange(codeSharing.GetCodeSharingLinkLibs(proj, context));
            }
            return libs;
        }

        public virtual CyBuildStatus GenerateLibrary(CyPrjMgmtProject proj, CyBuildContext context, IEnumerable<CyPrjMgmtFile> filesToCompile, out CyFileDeps deps)
        {
            deps = new CyFileDeps(proj.VirtualDirectoryName);
            if (!CreateOutputDir(proj, context))
            {
                return CyBuildStatus.Failed;
            }
            // The member list is computed once and used for the commands, the dependencies and
            // nothing else.
            List<string> members = GetLibraryMembers(proj, context, filesToCompile);
            CyCmdSpawner spawner = CreateSpawner(proj, context, "library");
            // The empty suffix builds the single library file.
            AddLibCmds(proj, context, spawner, string.Empty, members);
            deps.AddDependencies(GetLibraryTargetFile(proj, string.Empty, context), members);

            CyBuildStatus status = RunSpawner(proj, spawner, delegate(string line, out List<CyDocLoc> locs) { return LibMgrErrorParser(line, proj, out locs); });
            // Clean-up runs after the spawner whatever its status.
            CleanUpLibBuildTempFiles(proj, context);
            return status;
        }

        public string GetLibGenCmdLine(CyPrjMgmtProject proj, CyBuildContext context, IEnumerable<CyPrjMgmtFile> files)
        {
            // Uses the same member list GenerateLibrary would, so the shown line matches the
            // command that runs.
            return CyProcess.MakeCommandLine(GetLibGenArgs(proj, context, string.Empty, GetLibraryMembers(proj, context, files)));
        }

        /// <summary>
        /// A library holds the objects of the compiled sources and the given object files.
        /// </summary>
        private List<string> GetLibraryMembers(CyPrjMgmtProject proj, CyBuildContext context, IEnumerable<CyPrjMgmtFile> files)
        {
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            List<string> members = new List<string>();
            foreach (CyPrjMgmtFile file in GetCompiledFiles(proj, context))
            {
                // Object paths are stored as persistent names relative to the project folder.
                members.Add(pathUtil.CreatePersistent(GetOutputFile(file, context), proj.VirtualDirectoryName));
            }
            foreach (CyPrjMgmtFile file in files)
            {
                // The given files are added as relative-only persistent names, after the objects
                // of the compiled sources.
                members.Add(file.CalcPersistentNameString(CyPersistentFlags.RelativeOnly));
            }
            return members;
        }

        /// <summary>
        /// The files and the link pairs of a library build, for writers of outside build files.
        /// The sources compiled into the library are returned with their object files; object and
        /// library files of the project go to addFilesToLink, as they are linked as they are.
        /// </summary>
        public List<CyPair<CyPrjMgmtFile, string>> GetLibraryFiles(CyPrjMgmtProject proj, CyBuildContext context, string suffix, List<CyPrjMgmtFile> filesCompiled, out Dictionary<CyPrjMgmtFile, string> addFilesToLink)
        {
            List<CyPair<CyPrjMgmtFile, string>> result = new List<CyPair<CyPrjMgmtFile, string>>();
            // Keyed by file, so each object or library file appears once.
            addFilesToLink = new Dictionary<CyPrjMgmtFile, string>();
            foreach (CyPrjMgmtFile file in filesCompiled)
            {
                result.Add(new CyPair<CyPrjMgmtFile, string>(file, GetOutputFile(file, context)));
            }
            // Object and library files are taken in one query and linked as they are, not
            // compiled.
            foreach (CyPrjMgmtFile file in proj.GetFilesByAction(context, CyFileType.OBJECT, CyFileType.LIBRARY))
            {
                addFilesToLink[file] = file.VirtualName;
            }
            return result;
        }

        public virtual CyBuildStatus Clean(CyPrjMgmtProject proj, CyBuildContext context)
        {
            IEnumerable<string> outputs = GetBuildOutputConfigBasedFiles(proj, context);
            // An invalid output directory fails the clean without deleting anything.
            if (outputs == null)
            {
                return CyBuildStatus.Failed;
            }
            foreach (string file in outputs)
            {
                // Files that do not exist are skipped silently.
                if (File.Exists(file))
                {
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(string.Format("Deleting {0}", file));
                    CyErr err = CyFile.Delete(file);
                    if (err.IsNotOk)
                    {
                        CyPrjMgr.BuildStsMsgWriter.WriteLine(err.Message);
                        // The first failed delete stops the clean, so later files stay on disk.
                        return CyBuildStatus.Failed;
                    }
                }
            }
            return CyBuildStatus.Succeeded;
        }

        private static List<CyPrjMgmtFile> GetCompiledFiles(CyPrjMgmtProject proj, CyBuildContext context)
        {
            // Only C and assembly sources are compiled; every output list and member list uses
            // this same set.
            return proj.GetFilesByAction(context, CyFileType.SOURCE_C, CyFileType.SOURCE_ASM);
        }
        #endregion

        #region Commands of the steps
        /// <summary>
        /// customDefines lets callers add define pairs; Compile passes none.
        /// </summary>
        protected abstract void AddFileCompileCmd(CyPrjMgmtFile file, CyBuildContext context, CyCmdSpawner spawner, params CyPair<string, string>[] customDefines);

        /// <summary>
        /// linkFileIndex is the position of outNameSuffix in GetOutFileSuffixes.
        /// </summary>
        protected abstract void AddLinkCmds(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner, string outNameSuffix, int linkFileIndex, ICyEnumerable<string> files);

        /// <summary>
        /// Also used by GetLibGenCmdLine, so the shown command and the run command come from the
        /// same arguments.
        /// </summary>
        protected abstract IEnumerable<string> GetLibGenArgs(CyPrjMgmtProject proj, CyBuildContext context, string suffix, IEnumerable<string> filesCompiled);

        protected virtual void AddLibCmds(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner, string suffix, List<string> filesCompiled)
        {
            AddLibDepCmd(proj, context, spawner, suffix, filesCompiled);
            // The archiver gets the arguments for the same suffix and member list whose old
            // library was just removed.
            spawner.AddCommand(GetToolExeName(CyToolChainTool.LIBRARY_GEN), GetLibGenArgs(proj, context, suffix, filesCompiled));
        }

        /// <summary>
        /// The archivers add to an existing library, so the previous library is removed first and
        /// the new one holds exactly the listed objects.
        /// </summary>
        protected void AddLibDepCmd(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner, string suffix, List<string> filesCompiled)
        {
            // The delete happens now, while commands are collected, not as a spawner command; its
            // result is not used, so a missing library is no problem.
            CyFile.Delete(GetLibraryTargetFile(proj, suffix, context));
        }

        /// <summary>
        /// Called after the library spawner finishes; does nothing by default.
        /// </summary>
        protected virtual void CleanUpLibBuildTempFiles(CyPrjMgmtProject proj, CyBuildContext context)
        {
        }

        /// <summary>
        /// Called after the link spawner finishes; does nothing by default.
        /// </summary>
        protected virtual void CleanUpLinkBuildTempFiles(CyPrjMgmtProject proj, CyBuildContext context)
        {
        }

        /// <summary>
        /// Looks for a library dependency that is missing under another path; false when there is
        /// none.
        /// </summary>
        protected virtual bool ValidateDepPath(string fullDepPath, string relativePath, out string validatedPath)
        {
            // The base finds no other path, so callers keep the original.
            validatedPath = string.Empty;
            return false;
        }

        /// <summary>
        /// Writes the options of a tool into a file in the output directory (tools read them with
        /// "@file"); the result is the file's path.
        /// </summary>
        protected CyRsltOrErr<string> CreateOptionsFile(CyPrjMgmtProject proj, CyBuildContext context, CyToolChainTool tool)
        {
            try
            {
                string outDir = GetExpandedOutputDir(proj, context, string.Empty);
                // Only the folder is created; the options file itself is not written here.
                Directory.CreateDirectory(outDir);
                // For LINK and DisplayName App the name is App.link.opt, from the enum name in
                // lower case; any exception on the way becomes an error result.
                return new CyRsltOrErr<string>(Path.Combine(outDir, proj.DisplayName + "." + tool.ToString().ToLowerInvariant() + ".opt"));
            }
            catch (Exception e)
            {
                return new CyRsltOrErr<string>(new CyErr(e.Message));
            }
        }

        private bool CreateOutputDir(CyPrjMgmtProject proj, CyBuildContext context)
        {
            try
            {
                // CreateDirectory also succeeds when the folder already exists.
                Directory.CreateDirectory(GetExpandedOutputDir(proj, context, string.Empty));
                return true;
            }
            catch (Exception e)
            {
                // The exception message becomes the reported reason.
                prj.InvalidBuildOutputDirectory(CyApp.CurrentMsgMgr, e.Message);
                return false;
            }
        }

        private CyCmdSpawner CreateSpawner(CyPrjMgmtProject proj, CyBuildContext context, string step)
        {
            string outDir = GetExpandedOutputDir(proj, context, string.Empty);
            // The command file goes in the output directory, named after the step with .sh on Unix
            // and .bat otherwise; the spawner is named after the toolchain.
            CyCmdSpawner spawner = GetCmdSpawner(Path.Combine(outDir, step + (Environment.OSVersion.Platform == PlatformID.Unix ? ".sh" : ".bat")), Name);
            // Commands run in the project folder, so relative paths in arguments resolve against
            // it.
            spawner.CurrentDirectory = proj.VirtualDirectoryName;
            // The macros include the expanded OutputDir, so commands can refer to it.
            spawner.SetMacros(GetMacros(proj, context, string.Empty));
            foreach (KeyValuePair<string, string> env in GetEnv())
            {
                spawner.AddEnvironmentVariable(env.Key, env.Value);
            }
            // Search paths of every tool are added, not only the tool of this step.
            foreach (CyToolChainTool tool in Enum.GetValues(typeof(CyToolChainTool)))
            {
                foreach (string dir in GetToolBinDirs(tool))
                {
                    spawner.AddSearchPath(dir);
                }
            }
            return spawner;
        }

        private CyBuildStatus RunSpawner(CyPrjMgmtProject proj, CyCmdSpawner spawner, CyBuildManager.CyLineParser parser)
        {
            // No commands means success without starting a process.
            if (!spawner.Commands.Any())
            {
                return CyBuildStatus.Succeeded;
            }
            CyRsltOrErr<CySysPath> dir = CySysPath.Convert(proj.VirtualDirectoryName);
            // Messages are tagged with the project folder, or with no folder when it cannot be
            // converted.
            using (CyPrjMgr.BuildStsMsgWriter.PushContext(dir.IsOk ? dir.Value : null))
            {
                try
                {
                    // The commands are printed before the process starts.
                    spawner.Print();
                    CyErr err = spawner.Start(null);
                    if (err.IsNotOk)
                    {
                        CyPrjMgr.BuildStsMsgWriter.WriteLine(err.Message);
                        return CyBuildStatus.Failed;
                    }
                    // The spawner is added to a process group once it has started.
                    new CyProcessGroup().AddProcess(spawner);
                    // Each output line goes through FilterLine and then parser, and ManageProcess
                    // gives the status of the step.
                    return CyBuildManager.ManageProcess(spawner, proj, FilterLine, parser);
                }
                finally
                {
                    // In debug builds the command file is kept; otherwise it is deleted in
                    // finally, after success, failure or an exception.
                    if (!CyBasic.IsDebugBuild)
                    {
                        CyFile.Delete(spawner.CommandFile);
                    }
                }
            }
        }
        #endregion

        #region Output parsing
        /// <summary>
        /// True for a tool output line that is not shown; blank lines by default.
        /// </summary>
        protected virtual bool FilterLine(string line)
        {
            // Whitespace-only lines are hidden as well as empty ones.
            return string.IsNullOrEmpty(line.Trim());
        }

        protected virtual string CompilerErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs)
        {
            // Derived toolchains override one of these parsers per step; by default all three use
            // the generic one.
            return GenericErrorParser(errorLine, proj, out locs);
        }

        protected virtual string LibMgrErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs)
        {
            return GenericErrorParser(errorLine, proj, out locs);
        }

        protected virtual string LinkerErrorParser(string errorLine, CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context, out List<CyDocLoc> locs)
        {
            return GenericErrorParser(errorLine, proj, out locs);
        }

        /// <summary>
        /// Reads "file:line:col: error|warning: message" lines and the failed-command line into
        /// build notices; the line itself is returned to be shown.
        /// </summary>
        protected string GenericErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs)
        {
            // locs is always a new list, so callers get a non-null list even when nothing matches.
            locs = new List<CyDocLoc>();
            Match match = GENERIC_MSG.Match(errorLine);
            if (match.Success)
            {
                // "error", "fatal error" and "Error" all end in rror and become errors; anything
                // else matched is a warning.
                CyStsMsgType type = match.Groups[TAG_TYPE].Value.EndsWith("rror") ? CyStsMsgType.ERROR : CyStsMsgType.WARNING;
                DisplayErrorMessage(type, match, proj, locs);
            }
            else if (EXIT_CODE_ERROR.IsMatch(errorLine))
            {
                // A failed-command line raises an error with no location and the whole line as its
                // message.
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, locs, errorLine);
            }
            // The line is returned unchanged in every case.
            return errorLine;
        }

        /// <summary>
        /// Raises the build notice of a matched error or warning line (groups file or loc, line,
        /// code and msg) and adds its location to locs. Other message types raise nothing.
        /// </summary>
        protected void DisplayErrorMessage(CyStsMsgType type, Match match, CyPrjMgmtProject proj, List<CyDocLoc> locs)
        {
            // Other message types, or a missing or failed match, raise nothing and leave locs
            // empty.
            if ((type != CyStsMsgType.ERROR && type != CyStsMsgType.WARNING) || match == null || !match.Success)
            {
                return;
            }
            string file = match.Groups[TAG_FILE].Value.Trim();
            if (string.IsNullOrEmpty(file))
            {
                // Derived parsers may name the location group loc instead of file.
                file = match.Groups[TAG_LOC].Value.Trim();
            }
            string msg = match.Groups[TAG_MSG].Value.Trim();
            string code = match.Groups[TAG_CODE].Value.Trim();
            if (!string.IsNullOrEmpty(code))
            {
                // A code of E1 with message m gives "E1: m".
                msg = code + ": " + msg;
            }

            if (!string.IsNullOrEmpty(file))
            {
                // Relative names are made canonical against the project folder; if that fails the
                // name stays as the tool wrote it.
                if (!CyPathUtil.IsCanonical(file))
                {
                    CyErr err;
                    string canonical = CyApp.GetCurrentApp().PathUtil.CreateCanonical(file, proj.VirtualDirectoryName, out err);
                    if (err.IsOk)
                    {
                        file = canonical;
                    }
                }
                uint line;
                uint col;
                // A missing or zero line gives a location in the file with no line.
                if (uint.TryParse(match.Groups[TAG_LINE].Value, out line) && line > 0)
                {
                    if (uint.TryParse(match.Groups[TAG_COL].Value, out col) && col > 0)
                    {
                        // Tools count lines and columns from 1, so the location is converted to
                        // base 0.
                        locs.Add(CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation1(file, line, col).ConvertToBase0()));
                    }
                    else
                    {
                        // Line only: line minus one and column -1.
                        locs.Add(CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(file, (int)line - 1, -1)));
                    }
                }
                else
                {
                    locs.Add(CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(file, -1, -1)));
                }
            }

            // A notice is raised even without a file, with whatever locations were added.
            CyStsMsgNoticeSet notices = CyPrjMgr.GetAppPlugin().NoticeSet;
            if (type == CyStsMsgType.ERROR)
            {
                prj.BuildError(notices, CyPrjMgmtProject.GetProjectId(proj), proj, locs, msg);
            }
            else
            {
                prj.BuildWarning(notices, CyPrjMgmtProject.GetProjectId(proj), proj, locs, msg);
            }
        }
        #endregion
    }
}
