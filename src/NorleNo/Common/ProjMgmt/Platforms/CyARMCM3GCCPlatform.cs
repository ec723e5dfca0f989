/*
 * Describes the generic ARM GCC toolchain as a build platform: it supplies the tool command lines
 * the build spawner runs, locates the toolchain binaries through a user setting, and turns linker
 * output into build errors and warnings. Compiling or assembling a file becomes one spawner
 * command. Linking queues an optional linker-script preprocessing step, a grouped link that
 * produces a debug image, and an objcopy step that converts that image to Intel hex.
 * LinkerErrorParser tries a linker-script pattern, then a file:line pattern, then the base generic
 * parser.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using ICSharpCode.SharpZipLib;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.ProjMgmt.Platforms
{
    /// <summary>
    /// Has no fields, and its constructor does nothing.
    /// </summary>
    public class CyCodeGenOutput
    {
        public CyCodeGenOutput()
        {
        }
    }

    /// <summary>
    /// The GuidAttribute value is this platform's identity: m_guid reads it through Type.GUID, and
    /// the same GUID appears under the name "ARM GCC Generic" in the platform manager's legacy name
    /// map.
    /// </summary>
    [CyTypeMapperAttribute]
    [System.Runtime.InteropServices.GuidAttribute("B98F980C-3BD1-4fc7-A887-C56A20A46FDD")]
    public class CyARMGCCGenericPlatform : CyPlatform
    {
        #region Statics & Consts

        /// <summary>
        /// Used as the platform's Guid in the default constructor and, as a string, as the
        /// DataRepository key in GetAppPlugin.
        /// </summary>
        private static readonly System.Guid m_guid = typeof(CyARMGCCGenericPlatform).GUID;
        #endregion

        #region Methods

        /// <summary>
        /// Each build context gets its own freshly built CyARMGCC410Settings.
        /// </summary>
        protected override CyToolChainSettings BuildNewSettingsForBuildContext(CyBuildContext context)
        {
            return new CyARMGCC410Settings(context);
        }

        /// <summary>
        /// Enumerated lazily, yielding Cortex-M3 first and then Cortex-M0.
        /// </summary>
        public override IEnumerable<CyDcProcessorType> SupportedProcessorTypes
        {
            get
            {
                yield return CyDcProcessorType.ARM_Cortex_M3;
                yield return CyDcProcessorType.Cortex_M0;
            }
        }

        #endregion

        #region Properties


        public override string ObjectFileExt
        {
            get { return ".o"; }
        }

        internal const string GENERIC_NAME = "ARM GCC";
        /// <summary>
        /// Relative path that GetPlatDllDir resolves against the application's install location.
        /// </summary>
        const string REL_PLATFORM_LOC = "import/gnu_cs/arm";
        /// <summary>
        /// Evaluates to "ARM GCC Generic", the same name the default constructor passes to the base
        /// class.
        /// </summary>
        public const string CyArmGCCGenericName = GENERIC_NAME + " Generic";
        public const string CyArmGCCSpecificName = "ARM_GCC_Generic";
        public const string GenericPlatLocSetting = "GnuArmGenericPlatLoc";
        /// <summary>
        /// Invoked by bare file name in AddLinkCmds rather than through GetTool, so it is not among
        /// the binaries AreBinariesAvailable checks.
        /// </summary>
        protected const string OBJ_COPY_EXE_NAME = "arm-none-eabi-objcopy.exe";
        /// <summary>
        /// Group names built into SCRIPT_ERROR and read back in LinkerErrorParser.
        /// </summary>
        private const string WARNING = "warning";
        private const string MSG = "message";

        public override string GenericName
        {
            get { return GENERIC_NAME; }
        }

        public override bool IsGeneric
        {
            get { return true; }
        }

        public override string SpecificName
        {
            get { return CyArmGCCSpecificName; }
        }

        internal override string GenericPlatformLocSettingName
        {
            get { return GenericPlatLocSetting; }
        }

        public override string LibraryExtension
        {
            get { return ".a"; }
        }

        protected override string EntryVectorName
        {
            get { return "Reset"; }
        }

        /// <summary>
        /// Read from the project-management settings on every access, so a changed
        /// GnuArmGenericPlatLoc value takes effect without recreating the platform; the stored
        /// value is cast to string.
        /// </summary>
        protected override string GetBinDir
        {
            get
            {
                CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                return (string)settings[GenericPlatLocSetting];
            }
        }

        /// <summary>
        /// Resolves REL_PLATFORM_LOC against the install path; only the resolved directory is
        /// returned, and the other outputs are discarded.
        /// </summary>
        protected override string GetPlatDllDir()
        {
            CyApp app = CyApp.GetCurrentApp();
            string installPath = app.InstallLocation;
            string platDllsDir;
            string ignored;
            CyPathUtil pathUtil = app.PathUtil;
            CyErr err;
            pathUtil.GetNames(CyARMGCCGenericPlatform.REL_PLATFORM_LOC, installPath, out platDllsDir, out ignored, out err);
            return platDllsDir;
        }


        #endregion

        #region c'tors

        /// <summary>
        /// Builds the name "ARM GCC Generic" and takes the GUID from the class attribute.
        /// </summary>
        public CyARMGCCGenericPlatform()
            : this(GENERIC_NAME + " Generic", m_guid, "ARM GNU Generic") { }

        /// <summary>
        /// Lets derived platforms supply their own name, GUID and description.
        /// </summary>
        protected CyARMGCCGenericPlatform(string name, System.Guid guid, string description)
            : base(name, guid, description)
        {
        }

        #endregion

        #region Virtual Methods


        /// <summary>
        /// Sealed, so derived platforms keep this loading rule: every file in PlatformDllLocation
        /// whose extension compares equal to ".dll" via CyBasic.StringEqual is loaded as a plugin,
        /// and other files are ignored.
        /// </summary>
        protected sealed override void LoadSpecificPlats(WellaTo framework)
        {
            string[] filePaths;
            CyDirectory.GetFiles(PlatformDllLocation, out filePaths);
            foreach (string filePath in filePaths)
            {
                if (CyBasic.StringEqual(".dll", Path.GetExtension(filePath)))
                {
                    LoadExternalPlatformPlugin(filePath, framework);
                }
            }
        }

        /// <summary>
        /// Adds the command for compiling a file to the spawner.
        /// </summary>
        /// <param name="file">The file to build.</param>
        /// <param name="spawner">The object to modify.</param>
        protected override void AddFileCompileCmd(CyPrjMgmtFile file, CyBuildContext context, CyCmdSpawner spawner, CyPropertyPagesEnum tool, params CyPair<string,string>[] customDefines)
        {
            // Copied into a list so the base arguments can be combined with the per-tool input and
            // output arguments below.
            List<string> args = new List<string>(GetCompileCmdArgs(file, context));
            List<string> toolArgs = new List<string>();

            // The object path is derived relative to the project's canonical directory.
            string outFile = GetOutputFile(file, context, file.Project.CanonicalDir);

            // The compiler gets -c so it stops after producing an object, giving args, -c, main.c,
            // -o, outFile for main.c. Any other tool gets no -c and takes -o before the input
            // file.
            if (tool == CyPropertyPagesEnum.Compile)
            {
                toolArgs.AddRange(args);
                toolArgs.Add("-c");
                toolArgs.Add(file.PersistentName);
                toolArgs.Add("-o");
                toolArgs.Add(outFile);
            }
            else
            {
                toolArgs.AddRange(args);
                toolArgs.Add("-o");
                toolArgs.Add(outFile);
                toolArgs.Add(file.PersistentName);
            }

            // Custom defines follow the file arguments as separate -D and name=value items; a pair
            // ("DEBUG", "1") adds -D and DEBUG=1.
            foreach (CyPair<string, string> pair in customDefines)
            {
                toolArgs.Add("-D");
                toolArgs.Add(pair.First + "=" + pair.Second);
            }

            // The executable is chosen per context and tool by GetTool.
            spawner.AddCommand(GetTool(context, tool), toolArgs);
        }

        /// <summary>
        /// Queues up to three commands in this order: linker-script preprocessing for older boot
        /// components, the link, and the objcopy conversion. The link writes the debug image that
        /// objcopy reads to produce the .ihx file, so this order must hold.
        /// </summary>
        protected override void AddLinkCmds(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner, string outNameSuffix, uint start, uint end, ICyEnumerable<string> files)
        {
            List<string> cmd = new List<string>();

            IEnumerable<string> switches = GetLinkArgs(proj, context);
            switches = UpdateOutputFileNamesIfNeccessary(switches, outNameSuffix);
            cmd.AddRange(switches);

            // Built from path macros rather than a concrete path. With suffix "_2" it is the
            // output directory macro, a separator, the project short name macro, then "_2.ihx".
            // The debug file shares that path but uses DebugFileExtension.
            string outputFile = CyPlatform.OutputDirMacro + CyPathUtil.PathDirSeperator + CyPlatform.ProjectShortNameMacro + outNameSuffix + ".ihx";
            string debugFile = Path.ChangeExtension(outputFile, CyARMGCCGenericPlatform.DebugFileExtension);

            CyToolChainSettings settings = GetSettings(context);
            CyCSGCCLinkSettings linkSettings = (CyCSGCCLinkSettings)settings.GetToolProperties("Linker");

            // Only executable projects of this type have a boot component; for other projects no
            // preprocessing command is queued.
            CyPrjMgmtProjectPrivoNoExe exeSettings = proj as CyPrjMgmtProjectPrivoNoExe;
            if (null != exeSettings)
            {
                CyCompName bootName = new CyCompName(exeSettings.BootComponent);
                // Boot components below major version 2 need their linker script run through the C
                // preprocessor first. -P drops line markers and -C keeps comments. The output name
                // is the script's file name only, without its directory, with a .pld extension: a
                // script named cm3gcc.ld produces cm3gcc.pld.
                if (bootName.Version.Major < 2)
                {
                    //preprocess linker script
                    string linkerScript = linkSettings.GetLinkerScript(exeSettings);
                    string linkerScriptName = Path.GetFileName(linkerScript);
                    List<string> linkerScriptPPArgs = new List<string>();
                    linkerScriptPPArgs.Add("-P");
                    linkerScriptPPArgs.Add("-C");
                    linkerScriptPPArgs.Add(linkerScript);
                    linkerScriptPPArgs.Add("-o");
                    linkerScriptPPArgs.Add(Path.ChangeExtension(linkerScriptName, ".pld"));
                    spawner.AddCommand("arm-none-eabi-cpp.exe", linkerScriptPPArgs);
                }
            }

            // The --start-group/--end-group pair makes the linker rescan the enclosed objects and
            // libraries until no new symbols resolve, so libraries may reference each other in any
            // order.
            cmd.Add("-Wl,--start-group");
            cmd.Add("-o");
            cmd.Add(debugFile);
            cmd.AddRange(files);
            cmd.AddRange(GetValidLibDeps(proj, context, outNameSuffix));
            //add libs as well
            List<string> libArgs = linkSettings.GetAddLibArgs();
            cmd.AddRange(libArgs);
            cmd.Add("-Wl,--end-group");

            spawner.AddCommand(GetTool(context, CyPropertyPagesEnum.Link), cmd);

            // objcopy -O ihex converts the linked debug image into Intel hex at outputFile.
            List<string> binGenSwitches = new List<string>();
            binGenSwitches.Add("-O");
            binGenSwitches.Add("ihex");
            binGenSwitches.Add(debugFile);
            binGenSwitches.Add(outputFile);
            spawner.AddCommand(OBJ_COPY_EXE_NAME, binGenSwitches);
        }

        /// <summary>
        /// Only the two supported processors get an -mcpu flag; any other value yields just
        /// -mthumb. Cortex_M0 yields -mcpu=cortex-m0 and then -mthumb. The sequence is lazy, so
        /// nothing runs until it is enumerated.
        /// </summary>
        internal static IEnumerable<string> GetProcessorFlags(CyDcProcessorType processor)
        {
            switch (processor)
            {
                case CyDcProcessorType.Cortex_M0:
                    yield return "-mcpu=cortex-m0";
                    break;
                case CyDcProcessorType.ARM_Cortex_M3:
                    yield return "-mcpu=cortex-m3";
                    break;
            }

            yield return "-mthumb";
            yield break;
        }

        /// <summary>
        /// Archiver arguments: -r inserts or replaces members and -s writes a symbol index. These
        /// are followed by the library path, made persistent relative to the project's canonical
        /// directory, and then each compiled file in the given order.
        /// </summary>
        protected override IEnumerable<string> GetLibGenArgs(CyPrjMgmtProject proj, CyBuildContext context, string suffix, IEnumerable<string> compiledFiles)
        {
            List<string> sw = new List<string>();

            sw.Add("-rs");
            string libPath = GetLibraryTargetFile(proj, suffix, context);
            libPath = CyApp.GetCurrentApp().PathUtil.CreatePersistent(libPath, proj.CanonicalDir);
            sw.Add(libPath);
            sw.AddRange(compiledFiles);

            return sw;
        }

        /// <summary>
        /// No extra environment variables are supplied to the tools.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string,string>> GetEnv()
        {
            return new CyDictionary<string, string>();
        }

        public override void PostPluginsLoadedInit()
        {
        }

        public override CyClosingResult Closing()
        {
            return CyClosingResult.CCR_CanClose;
        }

        public override void Closed()
        {
            base.Closed();
        }

        /// <summary>
        /// Returns null when there is no current app, no entry under this platform's GUID string,
        /// or an entry of another type.
        /// </summary>
        public static CyARMGCCGenericPlatform GetAppPlugin()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (null != app)
            {
                object plugin;
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out plugin))
                {
                    return plugin as CyARMGCCGenericPlatform;
                }
            }
            return null;
        }

        /// <summary>
        /// IsGeneric is true in this class, so the configured toolchain location is always checked
        /// here. A derived class whose IsGeneric is false gets CyErr.Ok without that check.
        /// </summary>
        public override CyErr CheckProjectValidity(CyPrjMgmtProject proj)
        {
            CyErr err = CyErr.Ok;

            if (IsGeneric)
            {
                err = CheckGenericPlatform(GenericPlatLocSetting, LocalizedName, GetBinDir);
            }

            return err;
        }

        /// <summary>
        /// For each build context, the assembler, compiler, library and linker tools are looked up
        /// in GetBinDir, and each missing tool's name is appended. A tool missing in two contexts
        /// therefore appears twice. Returns true only when nothing was missing, which includes the
        /// case of no contexts.
        /// </summary>
        protected override bool AreBinariesAvailable(out List<string> missingBinaries)
        {
            //get contexts
            missingBinaries = new List<string>();
            string binaryName;
            string binaryPath;

            foreach (CyBuildContext context in GetBuildContexts())
            {
                //Assembler
                binaryName = GetTool(context, CyPropertyPagesEnum.Asm);
                CyBasicPath.Combine(GetBinDir, binaryName, out binaryPath);
                if (!File.Exists(binaryPath))
                {
                    missingBinaries.Add(binaryName);
                }

                //Compiler
                binaryName = GetTool(context, CyPropertyPagesEnum.Compile);
                CyBasicPath.Combine(GetBinDir, binaryName, out binaryPath);
                if (!File.Exists(binaryPath))
                {
                    missingBinaries.Add(binaryName);
                }

                //Lib
                binaryName = GetTool(context, CyPropertyPagesEnum.LibGen);
                CyBasicPath.Combine(GetBinDir, binaryName, out binaryPath);
                if (!File.Exists(binaryPath))
                {
                    missingBinaries.Add(binaryName);
                }

                //Linker
                binaryName = GetTool(context, CyPropertyPagesEnum.Link);
                CyBasicPath.Combine(GetBinDir, binaryName, out binaryPath);
                if (!File.Exists(binaryPath))
                {
                    missingBinaries.Add(binaryName);
                }
            }

            return 0 == missingBinaries.Count;
        }

        /// <summary>
        /// A new list is built on each access, so callers may modify it without affecting the
        /// platform.
        /// </summary>
        public override List<CyBuildType> BuildTypes
        {
            get
            {
                 return new List<CyBuildType>() { CyBuildTypeMgr.C_FILE, CyBuildTypeMgr.ARM_C_FILE, CyBuildTypeMgr.GNU_ARM_ASM_FILE };
            }
        }

        public override CyBuildType AssemblerBuildType
        {
            get { return CyBuildTypeMgr.GNU_ARM_ASM_FILE; }
        }

        /// <summary>
        /// Matches linker output lines whose tool path ends in /ld.exe. An optional "warning:"
        /// prefix fills the warning group, and the rest of the line fills message. For ".../ld.exe:
        /// warning: foo", warning is "warning" and message is "foo"; without the prefix, warning is
        /// empty.
        /// </summary>
        private static readonly Regex SCRIPT_ERROR = new Regex(String.Format(String.Format("^.+/ld\\.exe:\\s+((?<{0}>{0}):\\s+)?(?<{1}>.*)", WARNING, MSG))); //First match appends groups "warning" and "message"
        private static readonly Regex LINK_ERROR = new Regex("^(?<file>.:?[^:]+):(?<line>[0-9]+):(?<col>[0-9]*):? (?<msg>.+)", RegexOptions.Compiled);

        /// <summary>
        /// Patterns are tried in order. Linker-script messages are reported and consumed,
        /// file-and-line errors are reported and the line is returned, and anything else goes to
        /// GenericErrorParser. Every path assigns locs.
        /// </summary>
        protected override String LinkerErrorParser(String errorLine, CyPrjMgmtProject proj, CyBuildContext context, out List<CyDocLoc> locs)
        {
            //First, check for errors related to the linker script
            Match scriptError = SCRIPT_ERROR.Match(errorLine);
            if (scriptError.Success)
            {
                //Extract the error message and create appropriate error/warning
                string scriptPath = string.Empty;
                // The script path is known only for executable projects; otherwise the location
                // carries an empty path.
                CyPrjMgmtProjectPrivoNoExe appmanProj = proj as CyPrjMgmtProjectPrivoNoExe;
                if (null != appmanProj)
                {
                    CyToolChainSettings settings = GetSettings(context);
                    CyCSGCCLinkSettings linkSettings = (CyCSGCCLinkSettings)settings.GetToolProperties("Linker");
                    scriptPath = linkSettings.GetLinkerScript(appmanProj);
                }

                // A captured warning prefix makes this a warning; otherwise it is reported as an
                // error.
                bool warn = !String.IsNullOrEmpty(scriptError.Groups[WARNING].Value);
                string msg = scriptError.Groups[MSG].Value.Trim();
                CyDocLoc loc = new CyDocLoc(scriptPath, TAG_LINE, "Line 0", msg);

                locs = new List<CyDocLoc>();
                locs.Add(loc);

                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

                if (warn)
                {
                    prj.BuildWarning(prjMgr.NoticeSet, proj, locs, msg);
                    prjMgr.BuildMsgMgr.Write(string.Format(CyPrjMgmtResource.WarningMsg, msg), locs);
                }
                else
                {
                    prj.BuildError(prjMgr.NoticeSet, proj, locs, msg);
                    prjMgr.BuildMsgMgr.Write(CyPrjMgmtResource.GenericErrorText + ": " + msg, locs);
                }

                return String.Empty; //We found a match here.  We don't want to search further, just exit now.
            }

            //Next, try linker errors
            Match errorMatch = LINK_ERROR.Match(errorLine);
            if (errorMatch.Success)
            {
                string fileName = errorMatch.Groups[TAG_FILE].Value;
                string col = errorMatch.Groups[TAG_COL].Value;
                string line = errorMatch.Groups[TAG_LINE].Value;
                string loc = string.IsNullOrEmpty(col) ? string.Format("line {0}", line) : string.Format("line {0}, col {1}", line, col);
                string msg = errorMatch.Groups[TAG_MSG].Value;

                // Relative names are made canonical against the project directory. If that
                // conversion reports an error, the name is kept as the linker printed it.
                if (!CyPathUtil.IsCanonical(fileName))
                {
                    CyErr pathErr;
                    string newFileName = CyApp.GetCurrentApp().PathUtil.CreateCanonical(fileName, proj.CanonicalDir, out pathErr);
                    if (pathErr.IsOk)
                    {
                        fileName = newFileName;
                    }
                }

                locs = new List<CyDocLoc>();
                locs.Add(new CyDocLoc(fileName, TAG_LINE, line, loc));

                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, proj, locs, msg);
                // Unlike the script case, the original line is returned to the caller.
                return errorLine;
            }
            return GenericErrorParser(errorLine, proj, out locs);
        }
        #endregion
    }
}
