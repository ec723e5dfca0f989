/*
 * Drives an 8051 build through an external compiler, assembler, library manager, linker and hex
 * converter. It builds their command lines and response files, sets up their environment, and
 * turns their console output into build notices and a memory-usage report. A build context's
 * settings supply tool names and options, and AddFileCompileCmd, AddLibCmds and AddLinkCmds queue
 * commands on a spawner. Output lines pass through FilterLine and the compiler, linker and usage
 * parsers, which share m_multiLineErr to collect diagnostics spread over several lines and
 * m_linkerFlash/m_linkerSram to carry linker sizes into the usage report. Plugin DLLs from the
 * platform directory go into m_miniPlatPluginList, and each plugin is told when all plugins have
 * loaded and when the platform closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    /// <summary>
    /// The GUID given here is read back through typeof(...).GUID into m_guid, which keys this
    /// platform in the application data repository that GetAppPlugin searches.
    /// </summary>
    [Guid("C659702B-5F69-4783-8160-EB7977F1C97A")]
    public class CyDP8051KeilGenericPlatform : CyPlatform
    {
        #region Constants

        private const string KeilLinkCmds = "keilLinkCmds.lnp";
        /// <summary>
        /// Response file name that CleanUpLibBuildTempFiles removes from the project directory.
        /// </summary>
        private const string KeilLibCmdFile = "keilLibCmds.lnp";
        internal new const string GENERIC_NAME = "DP8051-Keil";
        /// <summary>
        /// Resolved against the install location by GetPlatDllDir.
        /// </summary>
        private const string REL_PLAT_DLL_PATH = @"import\keil\pk51";
        /// <summary>
        /// GetOMF2ELFBinDir resolves this through the path utility, while GetCompileToolsDirs joins
        /// it directly to the install location.
        /// </summary>
        public const string REL_OMF2ELF_PATH = @"import\gnu_cs\c8051\1.0\bin";

        private const string TAG_PARAM = "param";
        private const string TAG_ACTION = "action";
        private const string TAG_EXCEPTION = "exception";
        /// <summary>
        /// Taken from the Guid attribute on the class, so it is the same on every run and serves as
        /// the key GetAppPlugin looks up.
        /// </summary>
        private static readonly Guid m_guid = typeof(CyDP8051KeilGenericPlatform).GUID;
        public const string CyDP8051KeilGenericName = "DP8051 Keil Generic";
        public const string CyDP8051KeilSpecificName = "DP8051_Keil_Generic";
        /// <summary>
        /// Settings key holding the toolchain's bin directory; GetBinDir reads it and
        /// CheckProjectValidity passes it to CheckGenericPlatform.
        /// </summary>
        public const string GenericPlatLocSetting = "DP8051KeilGenericPlatLoc";
        /// <summary>
        /// AddLinkCmds invokes the hex converter by bare name, and AreBinariesAvailable looks it up
        /// under GetBinDir.
        /// </summary>
        protected const string Obj2HexTool = "OHx51.exe";
        /// <summary>
        /// Run by bare name after the hex step; GetCompileToolsDirs adds its directory to the tool
        /// directory list.
        /// </summary>
        public const string Omf2ElfTool = @"c8051-elf-omf2elf.exe";

        private const string ShortLibNameMacroName = "SHORTLIBNAME";
        private static readonly string ShortLibNameMacro = CyMacro.GetMacroName(ShortLibNameMacroName);

        #endregion

        #region Complex Fields

        private static readonly Regex KEIL_WARNING =
            new Regex(@"^WARNING: (?<file>.:?[^:]+):(?<line>[0-9]+):(?<col>[0-9]*):? (?<msg>.+)",
                      RegexOptions.Compiled);

        /// <summary>
        /// Same layout as KEIL_WARNING with an ERROR: prefix; CreateError tries the warning form
        /// first.
        /// </summary>
        private static readonly Regex KEIL_ERROR =
            new Regex(@"^ERROR: (?<file>.:?[^:]+):(?<line>[0-9]+):(?<col>[0-9]*):? (?<msg>.+)",
                      RegexOptions.Compiled);

        /// <summary>
        /// Raw compiler form "*** WARNING ... LINE n OF file: text". CompilerErrorParser rewrites a
        /// match to "WARNING: file:n: text", which KEIL_WARNING then accepts with an empty column.
        /// </summary>
        private static readonly Regex KEIL_WARNING1 =
            new Regex(@"^\*\*\* WARNING .* LINE (?<line>[0-9]+) OF (?<file>.:?[^:]+): (?<msg>.+)",
                      RegexOptions.Compiled);

        /// <summary>
        /// Error counterpart of KEIL_WARNING1, rewritten to the ERROR: form.
        /// </summary>
        private static readonly Regex KEIL_ERROR1 =
            new Regex(@"^\*\*\* ERROR .* LINE (?<line>[0-9]+) OF (?<file>.:?[^:]+): (?<msg>.+)",
                      RegexOptions.Compiled);

        /// <summary>
        /// First line of a C51 or AX51 fatal-error block; FATAL and ERROR may be joined by a hyphen
        /// or a space.
        /// </summary>
        private static readonly Regex KEIL_FATAL_ERR_START =
            new Regex(@"(AX|C)51 FATAL(-| )ERROR -", RegexOptions.Compiled);

        /// <summary>
        /// This pattern and the four after it each pick out one indented field line inside an open
        /// fatal-error block.
        /// </summary>
        private static readonly Regex KEIL_FATAL_ERR_ACTION =
            new Regex(@"\s+ACTION:\s+(?<action>.*)");

        private static readonly Regex KEIL_FATAL_ERR_LINE =
            new Regex(@"\s+LINE:\s+(?<line>.*)");

        private static readonly Regex KEIL_FATAL_ERR_FILE =
            new Regex(@"\s+FILE:\s+(?<file>.*)");

        private static readonly Regex KEIL_FATAL_ERR_PARAM =
            new Regex(@"\s+PARAMETER:\s+(?<param>.*)");

        private static readonly Regex KEIL_FATAL_ERR_MSG =
            new Regex(@"\s+ERROR:\s+(?<msg>.*)");

        private static readonly Regex KEIL_FATAL_ERR_END =
            new Regex(@"(AX|C)51 TERMINATED.");

        /// <summary>
        /// Starts a multi-line linker diagnostic, "*** ERROR ..." or "*** WARNING ...", and keeps
        /// the type and the rest of the line.
        /// </summary>
        private static readonly Regex KEIL_LINK_ERR_START =
            new Regex(@"^\*\*\* (?<type>(ERROR|WARNING)) (?<msg>.*)",
                      RegexOptions.Compiled);

        /// <summary>
        /// Catch-all continuation line "TOKEN: text". LinkerErrorParser tests it last, because
        /// FILE:, MODULE: and the LIMIT/POS/ADDRESS/SYMBOL labels also fit this shape and need
        /// their own handling.
        /// </summary>
        private static readonly Regex KEIL_LINK_MSG_PART =
            new Regex(@"^\s*[A-Z0-9]+:\s+(?<msg>.*)",
                      RegexOptions.Compiled);

        private static readonly Regex KEIL_LINK_ERR_EXCEPTION =
            new Regex(@"\s+(?<exception>EXCEPTION .*)");

        /// <summary>
        /// Supplies the location field. LinkerErrorParser appends ":0:" to it so that the finished
        /// line fits KEIL_WARNING/KEIL_ERROR.
        /// </summary>
        private static readonly Regex KEIL_LINK_ERR_FILE =
            new Regex(@"\s+(FILE|MODULE):\s+(?<file>.*)");

        /// <summary>
        /// Labelled detail lines; LinkerErrorParser appends the label and text to the extra field.
        /// </summary>
        private static readonly Regex KEIL_LINK_ERR_MSG =
            new Regex(@"\s+(?<type>(LIMIT|POS|ADDRESS|SYMBOL)):\s+(?<msg>.*)");

        #endregion

        #region Base Platform Overrides

        public override string ObjectFileExt
        {
            get { return ".obj"; }
        }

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
            get
            {
                return CyDP8051KeilSpecificName;
            }
        }

        internal override string GenericPlatformLocSettingName
        {
            get { return GenericPlatLocSetting; }
        }

        public override string LibraryExtension
        {
            get { return ".lib"; }
        }

        protected override string EntryVectorName
        {
            get { return "STARTUP1"; }
        }

        public override bool IsBigEndianOutput
        {
            get
            {
                return true;
            }
        }

        protected internal override uint BaseFlashAddress
        {
            get
            {
                return 0xFF0000;
            }
        }

        #endregion

        /// <summary>
        /// Get the relative path to the OMF2ELF directory
        /// </summary>
        public virtual string GetOMF2ELFBinDir
        {
            // Resolves REL_OMF2ELF_PATH against the install directory through the path utility and
            // returns the resolved directory, not its macro form.
            get
            {
                CyApp app = CyApp.GetCurrentApp();
                string rootDir = app.InstallLocation;
                string outputDir;
                string outputDirMacro;
                CyPathUtil util = app.PathUtil;
                util.GetNames(
                    REL_OMF2ELF_PATH,
                    rootDir,
                    out outputDir,
                    out outputDirMacro,
                    out CyErr err);
                return outputDir;
            }
        }

        protected override string GetBinDir
        {
            // Comes from user settings rather than the install tree, so it can be null or empty
            // when not configured; GetEnv checks for that. The cast assumes the stored value is a
            // string.
            get
            {
                CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                return (string)settings[GenericPlatLocSetting];
            }
        }

        /// <summary>
        /// Same resolution as GetOMF2ELFBinDir, applied to the plugin DLL directory.
        /// </summary>
        protected override string GetPlatDllDir()
        {
            CyApp app = CyApp.GetCurrentApp();
            string rootDir = app.InstallLocation;
            string outputDir;
            string outputDirMacro;
            CyPathUtil util = app.PathUtil;
            util.GetNames(
                REL_PLAT_DLL_PATH,
                rootDir,
                out outputDir,
                out outputDirMacro,
                out CyErr err);
            return outputDir;
        }

        /// <summary>
        /// Passes the GUID taken from the class attribute, so instances made this way are found by
        /// GetAppPlugin.
        /// </summary>
        public CyDP8051KeilGenericPlatform()
            : this(CyDP8051KeilGenericName, m_guid, "DP8051 Keil Generic")
        {
        }

        /// <summary>
        /// Reads a linker summary line beginning with Program and takes the four numbers after =
        /// signs, in order, as data, xdata, const and code. With exactly four = signs, "Program
        /// Size: data=9 xdata=12 const=40 code=800" gives 9, 12, 40 and 800.
        /// </summary>
        private Regex m_programSizeRegEx =
            new Regex(@"^Program.+=(?<data>[0-9]+).+=(?<xdata>[0-9]+).+=(?<const>[0-9]+).+=(?<code>[0-9]+)",
                      RegexOptions.Compiled);

        /// <summary>
        /// The plugin list must exist before LoadSpecificPlats, PostPluginsLoadedInit or Closed
        /// run, because all three use it without a null check.
        /// </summary>
        protected CyDP8051KeilGenericPlatform(string name, Guid guid, string description)
            : base (name, guid, description)
        {
            m_miniPlatPluginList = new List<ICyMiniPlatformPlugin>();
        }


        /// <summary>
        /// Sealed, so derived platforms share this loading. Every file in PlatformDllLocation whose
        /// extension compares equal to .dll is handed to pvt_LoadExternalPlatformPlugin, and any
        /// plugins it returns are appended, so several DLLs can each contribute.
        /// </summary>
        protected sealed override void LoadSpecificPlats(WellaTo framework)
        {
            string platDllDir = PlatformDllLocation;
            string[] files;
            CyDirectory.GetFiles(platDllDir, out files);
            foreach (string file in files)
            {
                if (CyBasic.StringEqual(".dll", Path.GetExtension(file)))
                {
                    List<ICyMiniPlatformPlugin> plugins = pvt_LoadExternalPlatformPlugin(file, framework);
                    if (plugins.Count > 0)
                    {
                        m_miniPlatPluginList.AddRange(plugins);
                    }
                }
            }
        }

        #region Settings

        /// <summary>
        /// Each build context gets its own 8051 compiler settings object.
        /// </summary>
        protected override CyToolChainSettings BuildNewSettingsForBuildContext(CyBuildContext context)
        {
            return new Cy8051C51Settings(context);
        }

        #endregion
        #region Processor types

        /// <summary>
        /// Gets an enumeration of supported processor types for this platform.
        /// </summary>
        public override IEnumerable<CyDcProcessorType> SupportedProcessorTypes
        {
            get { yield return CyDcProcessorType.DP8051; }
        }

        #endregion

        #region Overridden Platform Methods

        /// <summary>
        /// Base cleanup runs first, then the library response file is removed from the project
        /// directory.
        /// </summary>
        protected override void CleanUpLibBuildTempFiles(CyPrjMgmtProject proj, CyBuildContext context)
        {
            base.CleanUpLibBuildTempFiles(proj, context);

            CyFile.Delete(Path.Combine(proj.CanonicalDir, KeilLibCmdFile));
        }

        protected override void CleanUpLinkBuildTempFiles(CyPrjMgmtProject proj, CyBuildContext context)
        {
            base.CleanUpLinkBuildTempFiles(proj, context);

            CyFile.Delete(Path.Combine(proj.CanonicalDir, KeilLinkCmds));
        }

        /// <summary>
        /// Classifies a line that is already normalised: the warning form first, then the error
        /// form, and otherwise INFORMATION. On no match, the unsuccessful Match is still handed to
        /// DisplayErrorMessage together with locs.
        /// </summary>
        private void CreateError(string errorLine, CyPrjMgmtProject proj, List<CyDocLoc> locs)
        {
            CyStsMsgType msgType = CyStsMsgType.INFORMATION;
            Match match;
            if ((match = KEIL_WARNING.Match(errorLine)).Success)
            {
                msgType = CyStsMsgType.WARNING;
            }
            else if ((match = KEIL_ERROR.Match(errorLine)).Success)
            {
                msgType = CyStsMsgType.ERROR;
            }
            DisplayErrorMessage(msgType, match, proj, locs);
        }
        /// <summary>
        /// Handles one output line per call. A fatal-error header opens m_multiLineErr as six
        /// fields: type, file, line, action, message and parameter. Indented field lines fill those
        /// fields, and while the block stays open each line is swallowed. The first line that is
        /// none of these closes the block and is replaced by one normalised ERROR line.
        /// </summary>
        protected override string CompilerErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs)
        {
            locs = new List<CyDocLoc>();
            errorLine = errorLine.TrimEnd();
            Match match;
            if ((match = KEIL_FATAL_ERR_START.Match(errorLine)).Success)
            {
                // The file defaults to two spaces and the line to 0, so the formatted line still
                // fits KEIL_ERROR when FILE: or LINE: never arrives.
                m_multiLineErr = new[] { "ERROR", "  ", "0", "", "", "" };
            }
            else if (m_multiLineErr != null)
            {
                // Each field line overwrites its slot, so a repeated field keeps its last value.
                if ((match = KEIL_FATAL_ERR_FILE.Match(errorLine)).Success)
                {
                    m_multiLineErr[1] = match.Groups[TAG_FILE].Value;
                }
                else if ((match = KEIL_FATAL_ERR_LINE.Match(errorLine)).Success)
                {
                    m_multiLineErr[2] = match.Groups[TAG_LINE].Value;
                }
                else if ((match = KEIL_FATAL_ERR_ACTION.Match(errorLine)).Success)
                {
                    m_multiLineErr[3] = match.Groups[TAG_ACTION].Value;
                }
                else if ((match = KEIL_FATAL_ERR_MSG.Match(errorLine)).Success)
                {
                    m_multiLineErr[4] = match.Groups[TAG_MSG].Value;
                }
                else if ((match = KEIL_FATAL_ERR_PARAM.Match(errorLine)).Success)
                {
                    m_multiLineErr[5] = match.Groups[TAG_PARAM].Value;
                }
                else
                {
                    errorLine = string.Format("{0}: {1}:{2}: {3} {4} {5}",
                                              m_multiLineErr[0], m_multiLineErr[1], m_multiLineErr[2], m_multiLineErr[3], m_multiLineErr[4], m_multiLineErr[5]);
                    m_multiLineErr = KEIL_FATAL_ERR_START.Match(errorLine).Success
                                         ? new[] { "ERROR", "  ", "0", "", "", "" }
                                         : null;
                }
            }

            // While a block is open, the method returns an empty string and raises no notice for
            // the line.
            if (m_multiLineErr != null)
            {
                return string.Empty;
            }

            // Single-line compiler diagnostics are rewritten into the normalised form. A line of
            // neither form reaches CreateError unchanged and becomes information unless it already
            // fits a normalised pattern.
            if ((match = KEIL_WARNING1.Match(errorLine)).Success)
            {
                string msg = match.Groups[TAG_MSG].Value;
                // License messages also post a project notice and a note or error line to the
                // build manager; the warning itself is still reported through CreateError
                // afterwards.
                if (msg.Contains("license limits optimization"))
                {
                    CyStsMsgNoticeSet noticeSet = CyPrjMgr.GetAppPlugin().NoticeSet;
                    prj.KeilCompilerLicenseInfo(noticeSet, this, new List<CyDocLoc>(), Application.ProductName);
                    CyPrjMgr.WriteToBuildMgr(string.Format("{0}: {1}", CyPrjMgmtResource.GenericNoteText,
                                           string.Format(CyPrjMgmtResource.KeilCompilerLicenseInfo, Application.ProductName)));
                }
                else if (msg.Contains("LICENSE ID CODE"))
                {
                    CyStsMsgNoticeSet noticeSet = CyPrjMgr.GetAppPlugin().NoticeSet;
                    prj.KeilLicenseError(noticeSet, this, new List<CyDocLoc>(), Application.ProductName);
                    CyPrjMgr.WriteToBuildMgr(string.Format("{0}: {1}", CyPrjMgmtResource.GenericErrorText,
                        string.Format(CyPrjMgmtResource.KeilLicenseError, Application.ProductName)));
                }

                errorLine = string.Format("WARNING: {0}:{1}: {2}", match.Groups[TAG_FILE].Value, match.Groups[TAG_LINE].Value,
                                          msg);
            }
            else if ((match = KEIL_ERROR1.Match(errorLine)).Success)
            {
                errorLine = string.Format("ERROR: {0}:{1}: {2}", match.Groups[TAG_FILE].Value, match.Groups[TAG_LINE].Value,
                                          match.Groups[TAG_MSG].Value);
            }
            CreateError(errorLine, proj, locs);
            return errorLine;
        }

        /// <summary>
        /// Library manager output is returned as is, with no notices and an empty location list.
        /// </summary>
        protected override string LibMgrErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs)
        {
            locs = new List<CyDocLoc>();
            return errorLine;
        }

        /// <summary>
        /// Unlike CompilerErrorParser, this parser never swallows lines. A four-field
        /// m_multiLineErr (type, file, message, extra) collects diagnostics that span lines, and
        /// when a block finishes it is reported through CreateError before the current line. That
        /// shared field is laid out differently from the compiler's six-field block.
        /// </summary>
        protected override string LinkerErrorParser(string errorLine, CyPrjMgmtProject proj, CyBuildContext context, out List<CyDocLoc> locs)
        {
            locs = new List<CyDocLoc>();
            errorLine = errorLine.TrimEnd();
            Match match;
            // Flash is code plus const and SRAM is xdata, so the sample in m_programSizeRegEx
            // gives 840 and 12.
            Match memusageMatch = m_programSizeRegEx.Match(errorLine);
            if (memusageMatch.Success)
            {
                // A value that fails to parse becomes 0.
                int.TryParse(memusageMatch.Groups["code"].Value, out m_linkerFlash);
                int flashConst;
                int.TryParse(memusageMatch.Groups["const"].Value, out flashConst);
                int.TryParse(memusageMatch.Groups["xdata"].Value, out m_linkerSram);

                m_linkerFlash += flashConst;
            }
            // Segment listing lines are blanked. The resulting empty line still closes an open
            // block below, because it fits none of the continuation patterns.
            if (errorLine.StartsWith("  segment ."))
            {
                errorLine = string.Empty;
            }

            string multiLineLine = string.Empty;

            // A new start line first flushes any open block, so two back-to-back diagnostics are
            // both reported.
            if ((match = KEIL_LINK_ERR_START.Match(errorLine)).Success)
            {
                if (m_multiLineErr != null)
                {
                    multiLineLine = FinishMultiLineError(proj);
                }

                // The file field starts empty, and the message keeps the rest of the start line.
                m_multiLineErr = new[] { match.Groups[TAG_TYPE].Value, "", match.Groups[TAG_MSG].Value, "" };
            }
            else if (m_multiLineErr != null)
            {
                // FILE:/MODULE: must be tested before KEIL_LINK_MSG_PART, which would also match
                // them.
                if ((match = KEIL_LINK_ERR_FILE.Match(errorLine)).Success)
                {
                    m_multiLineErr[1] = match.Groups[TAG_FILE].Value + ":0:";
                }
                else if ((match = KEIL_LINK_ERR_EXCEPTION.Match(errorLine)).Success)
                {
                    m_multiLineErr[3] = match.Groups[TAG_EXCEPTION].Value;
                }
                else if ((match = KEIL_LINK_ERR_MSG.Match(errorLine)).Success)
                {
                    m_multiLineErr[3] += match.Groups[TAG_TYPE].Value + ": " + match.Groups[TAG_MSG].Value + " ";
                }
                else if ((match = KEIL_LINK_MSG_PART.Match(errorLine)).Success)
                {
                    m_multiLineErr[3] += match.Groups[TAG_MSG].Value + " ";
                }
                else
                {
                    // Any other line ends the block; the line itself is still handled by the
                    // CreateError call below.
                    multiLineLine = FinishMultiLineError(proj);
                }
            }
            else if (errorLine.Contains("Error: cyp3isrpatcher"))
            {
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, proj, new List<CyDocLoc>(), errorLine);
            }

            // The flushed block is reported first, so notices keep the order of the output.
            if (string.Empty != multiLineLine)
            {
                CreateError(multiLineLine, proj, locs);
            }
            CreateError(errorLine, proj, locs);
            return errorLine;
        }

        protected List<ICyMiniPlatformPlugin> m_miniPlatPluginList;
        private string[] m_multiLineErr;
        /// <summary>
        /// Formats the collected linker fields and clears m_multiLineErr, so callers must invoke it
        /// only while a block is open. With a file the text becomes e.g. "ERROR: x.obj:0: msg
        /// extra", which CreateError classifies. Without one, the text has no line number, fits
        /// neither normalised pattern, and so is raised here directly.
        /// </summary>
        private string FinishMultiLineError(CyPrjMgmtProject proj)
        {
            string retValue = string.Empty;
            // This branch posts its own build-manager line and license notice, and its formatted
            // text leaves out the file field.
            if (m_multiLineErr[1].StartsWith("L250"))
            {
                CyPrjMgr.WriteToBuildMgr(CyPrjMgmtResource.KeilLinkerLicError);
                retValue = string.Format("{0}: {1} {2}", m_multiLineErr[0], m_multiLineErr[2], m_multiLineErr[3]);
                prj.KeilLicenseError(CyPrjMgr.GetAppPlugin().NoticeSet, this, new List<CyDocLoc>(), Application.ProductName);
            }
            else
            {
                retValue = string.Format("{0}: {1} {2} {3}", m_multiLineErr[0], m_multiLineErr[1], m_multiLineErr[2],
                                         m_multiLineErr[3]);
                if (m_multiLineErr[1] == string.Empty)
                {
                    // The comparison ignores case, so the linker's WARNING matches. Any other type
                    // raises an error.
                    if (m_multiLineErr[0].Equals("warning", StringComparison.InvariantCultureIgnoreCase))
                    {
                        prj.BuildWarning(CyPrjMgr.GetAppPlugin().NoticeSet, proj, new List<CyDocLoc>(), retValue);
                    }
                    else
                    {
                        prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, proj, new List<CyDocLoc>(), retValue);
                    }
                }
            }
            m_multiLineErr = null;
            return retValue;
        }

        /// <summary>
        /// Queues the dependency command from AddLibDepCmd first. When there are objects, it then
        /// builds "TRANSFER 'a.obj', 'b.obj' TO 'lib'": each file adds " 'name',", Trim(',') drops
        /// only the final comma, and the target is made relative to the project directory.
        /// </summary>
        protected override void AddLibCmds(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner, string suffix, List<string> compiledFiles)
        {
            AddLibDepCmd(proj, context, spawner, suffix, compiledFiles);
            string target = GetLibraryTargetFile(proj, suffix, context);
            string relativeTarget = CyApp.GetCurrentApp().PathUtil.CreatePersistent(target, proj.CanonicalDir);
            string libGenArgs;
            if (compiledFiles.Count > 0)
            {
                libGenArgs = "TRANSFER";
                foreach (string file in compiledFiles)
                {
                    libGenArgs += string.Format(" '{0}',", file);
                }
                libGenArgs = libGenArgs.Trim(',');
                libGenArgs += string.Format(" TO '{0}'", relativeTarget);
                var tool = GetTool(context, CyPropertyPagesEnum.LibGen);
                spawner.AddCommand("echo", CyCmdModifier.EchoOff, new[] { tool + " " + libGenArgs });
                // A second echo is given tempLink, and the tool then reads it as @tempLink, so the
                // full object list never goes on the tool's own command line.
                string tempLink = Path.Combine(OutputDirMacro, KeilLinkCmds);
                spawner.AddCommand("echo", CyCmdModifier.EchoOff, string.Empty, tempLink, string.Empty, new[] { libGenArgs });
                spawner.AddCommand(tool, CyCmdModifier.EchoOff, new[] { "@" + tempLink });
            }
            else
            {
                // With no compiled objects, only a message naming the target is echoed and no
                // library tool runs.
                spawner.AddCommand("echo", CyCmdModifier.EchoOff, new[] { CyPrjMgmtResource.CreatingLibMsg, target });
            }
        }

        /// <summary>
        /// Returns the library command as a list: TRANSFER, the object names unquoted and without
        /// commas, TO, then the project-relative target. With no objects it still yields TRANSFER,
        /// TO and the target.
        /// </summary>
        protected override IEnumerable<string> GetLibGenArgs(CyPrjMgmtProject proj, CyBuildContext context, string suffix, IEnumerable<string> compiledFiles)
        {
            var result = new List<string>();
            result.Add("TRANSFER");
            result.AddRange(compiledFiles);
            result.Add("TO");
            string target = GetLibraryTargetFile(proj, suffix, context);
            target = CyApp.GetCurrentApp().PathUtil.CreatePersistent(target, proj.CanonicalDir);
            result.Add(target);

            return result;
        }

        /// <summary>
        /// Commands queued by this platform, including the "keil" ones, go to a CyKeilSpawner.
        /// </summary>
        protected override CyCmdSpawner GetCmdSpawner(string cmdFile, string basename)
        {
            return new CyKeilSpawner(cmdFile, basename);
        }

        /// <summary>
        /// Derives the include and library directories as siblings of the configured bin directory.
        /// Path.GetDirectoryName drops the last segment, so X\BIN gives X\INC and X\LIB, but a
        /// trailing separator would leave BIN in place. An empty or unset bin directory yields no
        /// variables at all, not even the CPU ones.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, string>> GetEnv()
        {
            var variables = new CyDictionary<string, string>();
            string rootDir = GetBinDir;
            if (!string.IsNullOrEmpty(rootDir))
            {
                string dir = Path.GetDirectoryName(rootDir);
                string c51Includes = Path.Combine(dir, "INC");
                string c51Libs = Path.Combine(dir, "LIB");

                variables.Add("C51INC", c51Includes);
                variables.Add("C51LIB", c51Libs);
                variables.Add("CPU_TYPE", "PrivoNo51");
                variables.Add("CPU_VENDOR", "Galdenia Semiconductor");
            }
            return variables;
        }

        /// <summary>
        /// Returns false early for two kinds of indented numeric line: a line number followed by
        /// ***, and rows of four numbers such as the size table that UsageErrorParser parses. The
        /// early check matters because such rows also fit the broader [^*]{3} pattern below, which
        /// returns true along with the tool banners, listing headers, .lnp references and TRANSFER
        /// echoes. Every other line is left to the base class.
        /// </summary>
        protected override bool FilterLine(string line)
        {
            if (Regex.Match(line, @"^\s+[0-9]+\s+[*]{3}\s+.+").Success
                || Regex.Match(line, @"^\s+[0-9]+\s+[0-9]+\s+[0-9]+\s+[0-9]+").Success)
            {
                return false;
            }

            if (line.StartsWith("C51 COMPILER V")
                || line.StartsWith("COPYRIGHT KEIL ELEKTRONIK")
                || line.StartsWith("C51 COMPILATION COMPLETE.")
                || line.StartsWith("LX51 LINKER/LOCATER")
                || line.StartsWith("LX51 RUN COMPLETE.")
                || line.StartsWith("LIBX51 LIBRARY MANAGER")
                || line.StartsWith("Extended 8051/251 Object to Hex File Converter")
                || line.StartsWith("MACRO ASSEMBLER AX51")
                || line.StartsWith("ASSEMBLY COMPLETE.")
                || line.StartsWith("NO OBJECT MODULE")
                || line.StartsWith("ASSEMBLER INVOKED BY:")
                || line.StartsWith("TRANSFER ")
                || line.StartsWith("BL51 BANKED LINKER/LOCATER")
                || line.StartsWith("A51 MACRO ASSEMBLER")
                || Regex.Match(line, @"^LOC\s+OBJ\s+LINE\s+SOURCE").Success
                || Regex.Match(line, @"^\*\*\*\s+_+").Success
                || Regex.Match(line, @"^\s+[0-9]+\s+[^*]{3}\s+.+").Success
                || Regex.Match(line, @"@.*\.lnp").Success
                || line.StartsWith("GENERATING INTEL HEX FILE:"))
            {
                return true;
            }
            return base.FilterLine(line);
        }

        #endregion

        /// <summary>
        /// Get notified that all plugins are loaded and can be used.
        /// </summary>
        public override void PostPluginsLoadedInit()
        {
            // An exception from one plugin is swallowed and ends the loop, so plugins after it are
            // not notified.
            try
            {
                foreach (ICyMiniPlatformPlugin p in m_miniPlatPluginList)
                {
                    p.PostPluginsLoadedInit();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closing never vetoes, and the plugins are not consulted.
        /// </summary>
        public override CyClosingResult Closing()
        {
            return CyClosingResult.CLOSING_CONTINUE;
        }

        /// <summary>
        /// The list is cleared in finally whatever a plugin throws. As in PostPluginsLoadedInit, a
        /// throwing plugin stops later ones from being notified. Base Closed runs last.
        /// </summary>
        public override void Closed()
        {
            try
            {
                foreach (ICyMiniPlatformPlugin p in m_miniPlatPluginList)
                {
                    p.Closed();
                }
            }
            catch (Exception)
            {
                // Do nothing.
            }
            finally
            {
                m_miniPlatPluginList.Clear();
            }
            base.Closed();
        }

        /// <summary>
        /// Returns null when there is no current app, when no entry exists under the GUID string,
        /// or when the entry is of another type.
        /// </summary>
        public static CyDP8051KeilGenericPlatform GetAppPlugin()
        {
            object obj;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null && app.DataRepository.TryGetValue(m_guid.ToString(), out obj))
            {
                return obj as CyDP8051KeilGenericPlatform;
            }
            return null;
        }

        #region Project Validation
        /// <summary>
        /// Checks only the bin directory setting, and only when IsGeneric is true, which this class
        /// always answers.
        /// </summary>
        public override CyErr CheckProjectValidity(CyPrjMgmtProject proj)
        {
            var err = CyErr.Ok;
            if (IsGeneric)
            {
                err = CheckGenericPlatform(GenericPlatLocSetting, LocalizedName, GetBinDir);
            }
            return err;
        }

        /// <summary>
        /// For every build context, checks the assembler, compiler, library manager and linker
        /// under GetBinDir, plus the hex converter. The four tools are recorded by name but the
        /// converter by full path, and nothing is deduplicated, so a tool missing for two contexts
        /// appears twice. Returns true only when the list is empty.
        /// </summary>
        protected override bool AreBinariesAvailable(out List<string> missingBinaries)
        {
            missingBinaries = new List<string>();
            foreach (CyBuildContext buildContext in GetBuildContexts())
            {
                string tool = GetTool(buildContext, CyPropertyPagesEnum.Asm);
                string exe;
                CyBasicPath.Combine(GetBinDir, tool, out exe);
                if (!File.Exists(exe))
                {
                    missingBinaries.Add(tool);
                }
                tool = GetTool(buildContext, CyPropertyPagesEnum.Compile);
                CyBasicPath.Combine(GetBinDir, tool, out exe);
                if (!File.Exists(exe))
                {
                    missingBinaries.Add(tool);
                }
                tool = GetTool(buildContext, CyPropertyPagesEnum.LibGen);
                CyBasicPath.Combine(GetBinDir, tool, out exe);
                if (!File.Exists(exe))
                {
                    missingBinaries.Add(tool);
                }
                tool = GetTool(buildContext, CyPropertyPagesEnum.Link);
                CyBasicPath.Combine(GetBinDir, tool, out exe);
                if (!File.Exists(exe))
                {
                    missingBinaries.Add(tool);
                }
                tool = Path.Combine(GetBinDir, Obj2HexTool);
                if (!File.Exists(tool))
                {
                    missingBinaries.Add(tool);
                }
            }
            return 0 == missingBinaries.Count;
        }

        #endregion
        #region Build types

        /// <summary>
        /// Builds a new list on each call, so callers may modify it.
        /// </summary>
        public override List<CyBuildType> BuildTypes
        {
            get
            {
                return new List<CyBuildType> { CyBuildTypeMgr.C_FILE, CyBuildTypeMgr.DP8051_C_FILE, CyBuildTypeMgr.KEIL_8051_ASM_FILE };
            }
        }

        public override CyBuildType AssemblerBuildType
        {
            get { return CyBuildTypeMgr.KEIL_8051_ASM_FILE; }
        }
        #endregion
        /// <summary>
        /// Resets the size fields, gathers the link options, patches class ranges from start and
        /// end, and renames outputs with the suffix. The argument string lists the quoted objects
        /// and valid library dependencies first, then each option after a space, e.g. "'a.obj',
        /// 'x.lib' OPT1 OPT2". After linking through the response file, the hex and ELF converters
        /// run inside the expanded output directory.
        /// </summary>
        protected override void AddLinkCmds(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner, string outNameSuffix, uint start, uint end, ICyEnumerable<string> files)
        {
            // Reset here so UsageErrorParser can tell whether this build's linker output supplied
            // sizes.
            m_linkerFlash = m_linkerSram = 0;
            IEnumerable<string> args = GetLinkArgs(proj, context);
            // C51 *can* support class locations!
            args = Cy8051KeilLX51LinkSettings.PatchClassOptions(args, start, end);
            args = UpdateOutputFileNamesIfNeccessary(args, outNameSuffix);

            // Only the file name of this path is used below, with its project-name macro and
            // suffix kept; the .omf, .ihx and .elf names all derive from it.
            string ihexFile = OutputDirMacro + Path.DirectorySeparatorChar + CyPlatform.ProjectShortNameMacro
                          + outNameSuffix + ".ihx";
            string omfFile = Path.ChangeExtension(ihexFile, ".omf");

            string argsStr = string.Empty;
            foreach (var file in files)
            {
                argsStr += string.Format("'{0}', ", file);
            }

            var validLibDeps = GetValidLibDeps(proj, context, outNameSuffix);
            if (validLibDeps.Count > 0)
            {
                foreach (string file in validLibDeps)
                {
                    argsStr += string.Format("'{0}', ", file);
                }
            }



            // Trim removes the trailing space and Trim(',') then the trailing comma, so "'a.obj',
            // 'b.obj', " becomes "'a.obj', 'b.obj'".
            argsStr = argsStr.Trim();
            argsStr = argsStr.Trim(',');

            foreach (string arg in args)
            {
                argsStr += " " + arg;
            }

            spawner.AddCommand("echo", CyCmdModifier.EchoOff, new[] { GetTool(context, CyPropertyPagesEnum.Link), argsStr });
            string tempLink = Path.Combine(OutputDirMacro, KeilLinkCmds);
            spawner.AddCommand("echo", CyCmdModifier.EchoOff, string.Empty, tempLink, string.Empty, new[] { argsStr });
            // The linker reads its arguments from the response file that the previous echo was
            // given.
            spawner.AddCommand("keil", CyCmdModifier.EchoOff, new[] { GetTool(context, CyPropertyPagesEnum.Link), "@" + tempLink });

            string expanedOutDir = GetExpandedOutputDir(proj, context, string.Empty);
            // The converters get bare file names, so they must run inside the output directory;
            // popd restores the previous directory at the end.
            spawner.AddCommand("pushd", CyCmdModifier.EchoOff, new[] { expanedOutDir });

            string omfRelative = Path.GetFileName(omfFile);
            // Converts name.omf to HEXFILE(name.ihx).
            spawner.AddCommand(Obj2HexTool, new[] { omfRelative, string.Format("HEXFILE({0})", Path.ChangeExtension(omfRelative, ".ihx")) });

            string tool;
            string[] toolArgs;
            string elfRelative = Path.ChangeExtension(omfRelative, ".elf");
            GetOmf2ElfCommand(omfRelative, elfRelative, out tool, out toolArgs);
            spawner.AddCommand(tool, toolArgs);
            // switch us back to original dir.

            spawner.AddCommand("popd", CyCmdModifier.EchoOff, new string[0]);
        }

        /// <summary>
        /// The command name carries no directory, only the converter's file name.
        /// </summary>
        internal static void GetOmf2ElfCommand(string omfFileName, string elfFileName, out string commandName, out string[] args)
        {
            commandName = Omf2ElfTool;
            args = new string[] { omfFileName, elfFileName };
        }

        /// <summary>
        /// Adds the ELF converter directory, joined directly to the install location, to the base
        /// list.
        /// </summary>
        protected override List<string> GetCompileToolsDirs()
        {
            List<string> toolDirs = base.GetCompileToolsDirs();
            toolDirs.Add(Path.Combine(CyApp.GetCurrentApp().InstallLocation, REL_OMF2ELF_PATH));
            return toolDirs;
        }

        /// <summary>
        /// Compiles one file with the tool chosen by the caller. Defines become a single DF(...)
        /// argument: for (A,1) and (B,2) the builder reaches DF(A='1',B='2', and the last comma is
        /// overwritten with ')'. With no defines the overwrite hits the '(' instead, and the string
        /// is not added.
        /// </summary>
        protected override void AddFileCompileCmd(CyPrjMgmtFile file, CyBuildContext context, CyCmdSpawner spawner, CyPropertyPagesEnum tool, params CyPair<string, string>[] customDefines)
        {
            var args = new List<string>(GetCompileCmdArgs(file, context));
            var tempArgs = new List<string>();

            tempArgs.Add(GetTool(context, tool));
            tempArgs.Add(file.PersistentName);
            tempArgs.AddRange(args);
            StringBuilder defSb = new StringBuilder("DF(");
            foreach (CyPair<string, string> def in customDefines)
            {
                defSb.Append(def.First).Append("='").Append(def.Second).Append("',");
            }
            defSb[defSb.Length - 1] = ')';
            if (customDefines.Length > 0)
            {
                tempArgs.Add(defSb.ToString());
            }

            string objFile = GetOutputFile(file, context, file.Project.CanonicalDir);
            // When the options include SRC, the compiler gets no OJ(...). Instead, the .src file
            // beside the source is assembled into the same object by a second command.
            if (!args.Contains("SRC"))
            {
                tempArgs.Add(string.Format("OJ({0})", objFile));
            }

            spawner.AddCommand("keil", tempArgs);

            if (args.Contains("SRC"))
            {
                var tempArgs1 = new List<string>();
                var srcFile = Path.ChangeExtension(file.CanonicalName, ".src");
                // A project file of the assembler build type with the same parent lets
                // GetCompileCmdArgs return assembler options in that file's context.
                var srcCyFile = new CyPrjMgmtFile(srcFile, CyBuildTypeMgr.KEIL_8051_ASM_FILE);
                srcCyFile.Parent = file.Parent;
                tempArgs1.Add(GetTool(context, CyPropertyPagesEnum.Asm));
                tempArgs1.Add(srcFile);
                tempArgs1.AddRange(GetCompileCmdArgs(srcCyFile, context));
                tempArgs1.Add(string.Format("OJ({0})", objFile));
                spawner.AddCommand("keil", tempArgs1);
            }
        }

        /// <summary>
        /// Sizes parsed from linker output; reset on each link and read by UsageErrorParser.
        /// </summary>
        int m_linkerFlash;
        int m_linkerSram;

        /// <summary>
        /// Blanks the size tool's own command line and header, then builds the usage message from a
        /// numeric row "text data bss dec". Linker figures win when either is nonzero; only when
        /// both are 0 are text and data taken as flash and SRAM, so the row 800 12 5 817 gives 800
        /// and 12. Other lines pass through unchanged, and locs is always empty.
        /// </summary>
        protected override string UsageErrorParser(string line, CyPrjMgmtProject proj, CyBuildContext context, out List<CyDocLoc> locs)
        {
            string retLine;
            var executable = SizeExectuable(context.Processor);
            if (line.Contains(executable) || Regex.Match(line, @"^\s+text\s+data\s+").Success)
            {
                retLine = string.Empty;
            }
            else
            {
                Match match = Regex.Match(line, @"^\s+(?<text>[0-9]+)\s+(?<data>[0-9]+)\s+(?<bss>[0-9]+)\s+[0-9]+");
                if (match.Success)
                {
                    if (m_linkerFlash == 0 && m_linkerSram == 0)
                    {
                        int.TryParse(match.Groups["text"].Value, out m_linkerFlash);
                        int.TryParse(match.Groups["data"].Value, out m_linkerSram);
                    }
                    retLine = CreateUsageMessage(proj, m_linkerFlash, m_linkerSram);
                }
                else
                {
                    retLine = line;
                }
            }
            locs = new List<CyDocLoc>();
            return retLine;
        }

        /// <summary>
        /// Repairs only one case: a path naming iAP.LIB under the DP8051_Keil_Generic folder is
        /// rewritten to DP8051-Keil_Generic, with every occurrence replaced. It counts as valid
        /// only if the rewritten full path exists, and then the rewritten relative path is
        /// returned. Every other path is reported invalid with an empty result.
        /// </summary>
        protected override bool ValidateDepPath(string fullDepPath, string relativePath, out string relativePathValidated)
        {
            relativePathValidated = string.Empty;
            string relativePathFixed = string.Empty;
            bool valid = false;

            const string iAPLib = "iAP.LIB";
            const string newFolderName = "DP8051-Keil_Generic";

            if (relativePath.Contains(iAPLib) && relativePath.Contains(SpecificName) )
            {
                relativePathValidated = relativePath.Replace(SpecificName, newFolderName);
                relativePathFixed = fullDepPath.Replace(SpecificName, newFolderName);
                if (File.Exists(relativePathFixed))
                {
                    valid = true;
                }
                else
                {
                    relativePathValidated = string.Empty;
                }
            }
            
            return valid;
        }

    }
}
