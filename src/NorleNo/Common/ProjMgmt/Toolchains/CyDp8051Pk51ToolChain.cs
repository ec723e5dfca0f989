/*
 * Sets up an 8051 build toolchain. It names the compiler, assembler, library manager and linker
 * executables, builds their command lines for compiling, archiving and linking, and turns their
 * console output into build messages. CompilerErrorParser and LinkerErrorParser both trim each
 * line and share the m_multiLineErr buffer, which gathers a message spread over several lines
 * until a line arrives that ends it, so output lines must be fed in order. The linker parser also
 * takes flash and xdata sizes from the size summary line into fields that UsageErrorParser reads
 * when the memory usage marker line appears. Link serializes itself with a named system mutex,
 * then AddLinkCmds queues linking, hex conversion and ELF conversion commands on a spawner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public class CyDp8051Pk51ToolChain : CyToolchainBase
    {
        #region Keil defines/Members

        /// <summary>
        /// The exact line that UsageErrorParser replaces with the memory usage message built from
        /// the sizes LinkerErrorParser captured.
        /// </summary>
        internal const string MEMORY_USAGE = "MEMORY USAGE HERE";
        public const string GENERIC_NAME = "DP8051 Keil Generic";
        private const string GENERIC_DESC = "DP8051 Keil Generic";
        private const string OUTPUT_FOLDER = "DP8051_Keil_Generic";
        private const string KeilLinkCmds = "keilLinkCmds.lnp";
        /// <summary>
        /// Deleted from the project directory by CleanUpLibBuildTempFiles.
        /// </summary>
        private const string KeilLibCmdFile = "keilLibCmds.lnp";
        private const string BinaryNamesText = "(CX51.exe, AX51.exe, etc.)";
        /// <summary>
        /// Fallback that GetSystemIncludePaths uses when the settings give an empty compiler
        /// directory.
        /// </summary>
        private const string DefaultBinPathLocation = "C:\\Keil\\C51\\BIN\\";

        private static readonly Regex KEIL_WARNING  = new Regex("^WARNING: (?<file>.:?[^:]+):(?<line>[0-9]+):(?<col>[0-9]*):? (?<msg>.+)", RegexOptions.Compiled);
        private static readonly Regex KEIL_ERROR = new Regex("^ERROR: (?<file>.:?[^:]+):(?<line>[0-9]+):(?<col>[0-9]*):? (?<msg>.+)", RegexOptions.Compiled);
        /// <summary>
        /// Matches the compiler's own "*** WARNING ... LINE n OF file: msg" form, which
        /// CompilerErrorParser rewrites into the form KEIL_WARNING reads.
        /// </summary>
        private static readonly Regex KEIL_WARNING1  = new Regex(@"^\*\*\* WARNING .* LINE (?<line>[0-9]+) OF (?<file>.:?[^:]+): (?<msg>.+)", RegexOptions.Compiled);
        private static readonly Regex KEIL_ERROR1 = new Regex(@"^\*\*\* ERROR .* LINE (?<line>[0-9]+) OF (?<file>.:?[^:]+): (?<msg>.+)", RegexOptions.Compiled);

        /// <summary>
        /// Opens a fatal error block; the FILE, LINE, ACTION, ERROR and PARAMETER patterns below
        /// fill its slots until some other line closes it.
        /// </summary>
        private static readonly Regex KEIL_FATAL_ERR_START = new Regex("(AX|C)51 FATAL(-| )ERROR -", RegexOptions.Compiled);
        private static readonly Regex KEIL_FATAL_ERR_ACTION = new Regex(@"\s+ACTION:\s+(?<action>.*)");
        private static readonly Regex KEIL_FATAL_ERR_LINE = new Regex(@"\s+LINE:\s+(?<line>.*)");
        private static readonly Regex KEIL_FATAL_ERR_FILE = new Regex(@"\s+FILE:\s+(?<file>.*)");
        private static readonly Regex KEIL_FATAL_ERR_PARAM = new Regex(@"\s+PARAMETER:\s+(?<param>.*)");
        private static readonly Regex KEIL_FATAL_ERR_MSG = new Regex(@"\s+ERROR:\s+(?<msg>.*)");
        private static readonly Regex KEIL_FATAL_ERR_END = new Regex("(AX|C)51 TERMINATED.");

        /// <summary>
        /// Opens a linker message block whose type is ERROR or WARNING; the patterns below add file
        /// and detail text to it.
        /// </summary>
        private static readonly Regex KEIL_LINK_ERR_START = new Regex(@"^\*\*\* (?<type>(ERROR|WARNING)) (?<msg>.*)", RegexOptions.Compiled);
        /// <summary>
        /// Fallback for indented continuation lines like "  NAME:  text", tried only after the
        /// FILE/MODULE, EXCEPTION and LIMIT/POS/ADDRESS/SYMBOL patterns have failed.
        /// </summary>
        private static readonly Regex KEIL_LINK_MSG_PART = new Regex(@"^\s*[A-Z0-9]+:\s+(?<msg>.*)", RegexOptions.Compiled);
        private static readonly Regex KEIL_LINK_ERR_EXCEPTION = new Regex(@"\s+(?<exception>EXCEPTION .*)");
        private static readonly Regex KEIL_LINK_ERR_FILE = new Regex(@"\s+(FILE|MODULE):\s+(?<file>.*)");
        private static readonly Regex KEIL_LINK_ERR_MSG = new Regex(@"\s+(?<type>(LIMIT|POS|ADDRESS|SYMBOL)):\s+(?<msg>.*)");
        private const string TAG_PARAM = "param";
        private const string TAG_ACTION = "action";

        private const string TAG_EXCEPTION =  "exception";

	/// <summary>
	/// Run after linking, inside the output directory, to turn the .omf image into an .ihx hex
	/// file.
	/// </summary>
	protected const string Obj2HexTool = "OHx51.exe";
	/// <summary>
	/// Run after the hex step to turn the same .omf image into an .elf file; GetOmf2ElfCommand
	/// supplies it.
	/// </summary>
	public const string Omf2ElfTool = "c8051-elf-omf2elf.exe";
        #endregion Keil defines/Members

        #region Overrides

        public override string ObjectFileExt
        {
            get { return ".obj"; }
        }

        public override string LibraryExtension
        {
            get { return ".lib"; }
        }

        public override string EntryVectorName
        {
            get { return "STARTUP1"; }
        }

        public override bool IsBigEndianOutput
        {
            get { return true; }
        }

        public override uint BaseFlashAddress
        {
            get { return 0xFF0000; }
        }

        /// <summary>
        /// Yields DP8051 as the single supported processor type.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType> SupportedProcessorTypes
        {
            get 
            {
                yield return NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType.DP8051;
            }

        }

        #endregion Overrides

        /// <summary>
        /// Joins the fixed relative bin folder with the application install location through the
        /// path utility and returns that result.
        /// </summary>
        public string GetOMF2ELFBinDir
        {
            get 
            {
                CyApp app = CyApp.GetCurrentApp();
                string currentDir = app.InstallLocation;
                CyErr err;
                string binPath = app.PathUtil.CreateCanonical("import\\gnu\\c8051\\1.0\\bin", currentDir, out err);
                return binPath;                
            }
        }

        #region Fields

        /// <summary>
        /// Reads the linker's size summary by taking the four "=number" values in order. With four
        /// "=" signs, "Program Size: data=9 xdata=100 const=20 code=500" gives data 9, xdata 100,
        /// const 20 and code 500.
        /// </summary>
        private Regex m_programSizeRegEx = new Regex(@"^Program.+=(?<data>[0-9]+).+=(?<xdata>[0-9]+).+=(?<const>[0-9]+).+=(?<code>[0-9]+)", RegexOptions.Compiled);
        /// <summary>
        /// Code plus const bytes from the last size summary; AddLinkCmds resets it to zero before
        /// each link.
        /// </summary>
        private uint m_linkerFlash;
        /// <summary>
        /// Bootloader size rounded up to whole flash rows; nonzero only for loadable builds.
        /// </summary>
        private uint m_bootloaderSize;
        /// <summary>
        /// Xdata bytes from the last size summary.
        /// </summary>
        private uint m_linkerSram;
        /// <summary>
        /// Slots of the message block being collected, or null when no block is open; the compiler
        /// parser uses six slots and the linker parser four.
        /// </summary>
        private string[] m_multiLineErr;

        #endregion Fields


        #region Constructors

        /// <summary>
        /// Builds the generic instance under the fixed generic name, output folder and description,
        /// passing true as the last base argument.
        /// </summary>
        internal CyDp8051Pk51ToolChain(Guid guid)
            : base(GENERIC_NAME, OUTPUT_FOLDER, GENERIC_DESC, GENERIC_DESC, guid, true)
        {
          
        }

        /// <summary>
        /// Lets derived toolchains give their own name, output folder and description; passes false
        /// as the last base argument.
        /// </summary>
        protected CyDp8051Pk51ToolChain(string name, string outputFolder, string description, Guid guid)
            : base(name, outputFolder, GENERIC_DESC, description, guid, false)
        {

        }
        #endregion

        public override string GetMakeDepGenArgs(string outDir)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public override string DefaultBinLocation
        {
            get
            {
                return DefaultBinPathLocation;
            }
        }

        /// <summary>
        /// Runs the base cleanup first, then deletes the library response file from the project's
        /// virtual directory.
        /// </summary>
        protected override void CleanUpLibBuildTempFiles(CyPrjMgmtProject proj, CyBuildContext context)
        {
            base.CleanUpLibBuildTempFiles(proj, context);
            CyFile.Delete(System.IO.Path.Combine(proj.VirtualDirectoryName, KeilLibCmdFile));
        }

        /// <summary>
        /// Runs the base cleanup first, then deletes the link response file from the project's
        /// virtual directory.
        /// </summary>
        protected override void CleanUpLinkBuildTempFiles(CyPrjMgmtProject proj, CyBuildContext context)
        {
            base.CleanUpLinkBuildTempFiles(proj, context);
            CyFile.Delete(System.IO.Path.Combine(proj.VirtualDirectoryName, KeilLinkCmds));
        }
        /// <summary>
        /// Tries the warning pattern and then the error pattern. If neither matches, the type stays
        /// Undefined and the failed error match is still passed to DisplayErrorMessage along with
        /// the project and the location list.
        /// </summary>
        private void CreateError(string errorLine, CyPrjMgmtProject proj, List<CyDocLoc> locs)
        {
            CyStsMsgType msgType = CyStsMsgType.Undefined;
            Match match;
            if ((match = KEIL_WARNING.Match(errorLine)).Success)
            {
                msgType = CyStsMsgType.Warning;
            }
            else if ((match = KEIL_ERROR.Match(errorLine)).Success)
            {
                msgType = CyStsMsgType.Error;
            }
            DisplayErrorMessage(msgType,match,proj,locs);
        }
        /// <summary>
        /// Turns each compiler output line into either an empty string, while a fatal error block
        /// is being gathered, or a line in "WARNING:/ERROR: file:line: msg" form, and sends the
        /// result to CreateError.
        /// </summary>
        protected override string CompilerErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs)
        {
            locs = new List<CyDocLoc>();

            // first trim off the trailing spaces
            errorLine = errorLine.TrimEnd();

            Match match;
            if ((match = KEIL_FATAL_ERR_START.Match(errorLine)).Success)
            {
                // Seeds a fatal block with type ERROR, a two-space file placeholder, line "0" and
                // empty action, message and parameter, so a block that never gets a FILE or LINE
                // line still formats as "ERROR:   :0: ...".
                m_multiLineErr = new string[] { "ERROR", "  ", "0", "", "", "" };
            }
            else if (m_multiLineErr != null)
            {                
                // FILE, LINE, ACTION, ERROR and PARAMETER lines each fill one slot; the first
                // pattern that matches wins.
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
                    // we are at the end   ... create the error message
                    errorLine = String.Format("{0}: {1}:{2}: {3} {4} {5}", m_multiLineErr[0], m_multiLineErr[1], m_multiLineErr[2], m_multiLineErr[3], m_multiLineErr[4], m_multiLineErr[5]);
                    // The line that closes the block is replaced by the composed message and not
                    // parsed on its own. The buffer is cleared unless that composed text itself
                    // matches the fatal start pattern.
                    m_multiLineErr = (KEIL_FATAL_ERR_START.Match(errorLine).Success) ? new string[] { "ERROR", "  ", "0", "", "", "" } : null;
                }
            }


            // Every line of an open block, its start line included, returns empty and skips
            // CreateError, so only the composed message is reported.
            if (m_multiLineErr != null)
            {
                return String.Empty;
            }

            // regular older errors
            // make it compatible with the GCC standard. 
            if ((match = KEIL_WARNING1.Match(errorLine)).Success)
            {
                string msg = match.Groups[TAG_MSG].Value;

                // License notices are raised and echoed to the build status writer, and the line
                // is still rewritten and reported as a warning below.
                if (msg.Contains("license limits optimization"))
                {
                    CyStsMsgNoticeSet notices = CyPrjMgr.GetAppPlugin().NoticeSet;
                    prj.KeilCompilerLicenseInfo(notices, CyPrjMgmtProject.GetProjectId(proj), this, new List<CyDocLoc>(), Application.ProductName);
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(String.Format("{0}: {1}", CyPrjMgmtResource.GenericNoteText, String.Format(CyPrjMgmtResource.KeilCompilerLicenseInfo, Application.ProductName)));
                }                   
                else if (msg.Contains("LICENSE ID CODE"))
                {
                    CyStsMsgNoticeSet notices = CyPrjMgr.GetAppPlugin().NoticeSet;
                    prj.KeilLicenseError(notices, CyPrjMgmtProject.GetProjectId(proj), this, new List<CyDocLoc>(), Application.ProductName);
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(String.Format("{0}: {1}", CyPrjMgmtResource.GenericErrorText, String.Format(CyPrjMgmtResource.KeilLicenseError, Application.ProductName)));             
                }

                errorLine = String.Format("WARNING: {0}:{1}: {2}", match.Groups[TAG_FILE].Value, match.Groups[TAG_LINE].Value, msg);
            }
            else if ((match = KEIL_ERROR1.Match(errorLine)).Success)
            {
                errorLine = String.Format("ERROR: {0}:{1}: {2}", match.Groups[TAG_FILE].Value, match.Groups[TAG_LINE].Value, match.Groups[TAG_MSG].Value);
            }
            
            // Every line that gets here goes to CreateError, lines matching neither pattern
            // included, and the rewritten line is returned.
            CreateError(errorLine,proj,locs);

            return errorLine;
        }

        /// <summary>
        /// Library manager output is returned unchanged, with no locations.
        /// </summary>
        protected override string LibMgrErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs)
        {
            locs = new List<CyDocLoc>();
            return errorLine;
        }

        /// <summary>
        /// Parses linker output. It records size figures, gathers linker message blocks, reports
        /// their composed text and the current line, and returns the current line.
        /// </summary>
        protected override string LinkerErrorParser(string errorLine, CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context, out List<CyDocLoc> locs)
        {
            locs = new List<CyDocLoc>();

            // first trim off the trailing spaces
            errorLine = errorLine.TrimEnd();

            // collect the error pieces if it is a multi line error
            Match match;

            // Any line can be the size summary; its figures are stored for UsageErrorParser
            // whatever else the line turns out to be.
            Match sizeMatch = m_programSizeRegEx.Match(errorLine);
            if (sizeMatch.Success)
            {
                uint.TryParse(sizeMatch.Groups["code"].Value, out m_linkerFlash);
                uint constant;
                uint.TryParse(sizeMatch.Groups["const"].Value, out constant);
                uint.TryParse(sizeMatch.Groups["xdata"].Value, out m_linkerSram);
                // Flash usage counts code plus constants, so code=500 and const=20 store 520.
                m_linkerFlash += constant;
                m_bootloaderSize = 0;

                // get bootloader data size
                CyPrjMgmtProjectPrivoNoExe p = proj;
                // Only loadable builds reserve bootloader space. The size is rounded up to a whole
                // number of flash rows: 5000 bytes with 128-byte rows gives (5000+127)/128 = 40
                // rows, which is 5120 bytes.
                if (p != null && p.BuildVariation == DralaLixProjectVariation.Loadable)
                {
                    CyBootloadableBuildData bootloadableData;
                    CyErr data = p.GetBootloadableData(out bootloadableData);
                    CyBootloaderData bootloaderData = data.IsOk
                        ? bootloadableData.GetBootloaderData(proj.VirtualDirectoryName)
                        : null;
                    if (bootloaderData != null)
                    {
                        uint rowSize = p.SelectedDevice.DeviceParams.FlashRowSizeBytes;
                        m_bootloaderSize = (bootloaderData.Size + rowSize - 1) / rowSize * rowSize;
                    }
                }
            }
            // Segment listing lines are blanked, so they add nothing to a message; the empty
            // string still reaches CreateError at the end.
            if (errorLine.StartsWith("  segment ."))
            {
                errorLine = string.Empty;
            }
            string msgToBuildLog = String.Empty;

            // A new start line first finishes any open block, so two messages that follow each
            // other are reported apart.
            if ((match = KEIL_LINK_ERR_START.Match(errorLine)).Success)
            {
                if (m_multiLineErr != null)
                {
                    msgToBuildLog = FinishMultiLineError(proj);
                }
                // Slot 0 holds the type, slot 1 the file, slot 2 the header text and slot 3 the
                // detail text gathered from later lines.
                m_multiLineErr = new string[] { match.Groups[TAG_TYPE].Value, "", match.Groups[TAG_MSG].Value, "" };
            }
            else if (m_multiLineErr != null)
            {
                if ((match = KEIL_LINK_ERR_FILE.Match(errorLine)).Success)
                {
                    m_multiLineErr[1] = match.Groups[TAG_FILE].Value + ":0:";
                }
                else if ((match = KEIL_LINK_ERR_EXCEPTION.Match(errorLine)).Success)
                {
                    // Assigning rather than appending drops any detail text gathered before the
                    // exception line.
                    m_multiLineErr[3] = match.Groups[TAG_EXCEPTION].Value;
                }
                else if ((match = KEIL_LINK_ERR_MSG.Match(errorLine)).Success)
                {
                    // Each detail is appended with a trailing space, so several
                    // LIMIT/POS/ADDRESS/SYMBOL lines join into one sentence.
                    m_multiLineErr[3] += match.Groups[TAG_TYPE].Value + ": " + match.Groups[TAG_MSG].Value + " ";
                }
                else if ((match = KEIL_LINK_MSG_PART.Match(errorLine)).Success)
                {
                    m_multiLineErr[3] += match.Groups[TAG_MSG].Value + " ";
                }
                else
                {
                    // Any line that is not a continuation closes the block; that line is also
                    // passed to CreateError at the end, after the composed message.
                    msgToBuildLog = FinishMultiLineError(proj);
                }
            }
            else if (errorLine.Contains("Error: cyp3isrpatcher"))
            {
                // Checked only when no block is open and the line does not start one.
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, new List<CyDocLoc>(), errorLine);
            }            
            // add the error if we have one
            if (String.Empty != msgToBuildLog)
            {
                // The composed block message is reported before the current line, keeping the
                // output order.
                CreateError(msgToBuildLog, proj, locs);
            }

            CreateError(errorLine, proj, locs);
            return errorLine;
        }

        /// <summary>
        /// Composes the gathered block into one line, raises extra notices in two cases and always
        /// clears the buffer so the next block starts fresh.
        /// </summary>
        private string FinishMultiLineError(CyPrjMgmtProject proj)
        {
            string msg = string.Empty;
            // hardcode a hack for the lincense
            if (m_multiLineErr[1].StartsWith("L250"))
            {
                CyPrjMgr.BuildStsMsgWriter.WriteLine(CyPrjMgmtResource.KeilLinkerLicError);
                msg = String.Format("{0}: {1} {2}", m_multiLineErr[0], m_multiLineErr[2], m_multiLineErr[3]);
                prj.KeilLicenseError(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(proj), this, new List<CyDocLoc>(), Application.ProductName);
            }
            else
            {
                msg = String.Format("{0}: {1} {2} {3}", m_multiLineErr[0], m_multiLineErr[1], m_multiLineErr[2], m_multiLineErr[3]);

                // if the file is blank it must be installation issue and add it as a build error is we have one
                if (m_multiLineErr[1] == String.Empty)
                {
                    if (m_multiLineErr[0].Equals("warning", StringComparison.OrdinalIgnoreCase))
                    {
                        prj.BuildWarning(CyPrjMgr.GetAppPlugin().NoticeSet,CyPrjMgmtProject.GetProjectId(proj),proj,new List<CyDocLoc>(),msg);
                    }
                    else
                    {
                        prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(proj),
                            proj, new List<CyDocLoc>(), msg);
                    }
                }

            }
            m_multiLineErr = null;
            return msg;
        }

        protected override void AddLibCmds(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner,
            string suffix, List<string> filesCompiled)
        {
            //lib spawner
            AddLibDepCmd(proj, context, spawner, suffix, filesCompiled);
            string libFileName = GetLibraryTargetFile(proj, suffix, context);

            string lib = CyApp.GetCurrentApp().PathUtil.CreatePersistent(libFileName,proj.VirtualDirectoryName);

            // Files a.obj and b.obj give "TRANSFER 'a.obj', 'b.obj'," and trimming the trailing
            // comma then appending " TO 'lib'" gives the full argument text.
            if (filesCompiled.Count > 0)
            {
                string args = "TRANSFER";
                foreach (string s in filesCompiled)
                {
                    args += string.Format(" '{0}',", s);
                }
                args = args.Trim(',');
                args += string.Format(" TO '{0}'",lib);

                string binName = GetToolExeName(CyToolChainTool.LIBRARY_GEN);
                // This echo only shows the command in the build log; the next two commands do the
                // work.
                spawner.AddCommand("echo", CyCmdModifier.None,
                                   binName + " " + args);

                //Please consider keil lib command line size is limited.
                //write the command into a linkercmd file. So it can solve the limitation size problem
                string keilLibCmdFile = Path.Combine(OutputDirMacro, KeilLinkCmds);
                spawner.AddCommand("echo", CyCmdModifier.None,
                    string.Empty, keilLibCmdFile, string.Empty, args);
                spawner.AddCommand(binName, CyCmdModifier.None, "@" + keilLibCmdFile);
            }
            else
            {
                spawner.AddCommand("echo", CyCmdModifier.None,CyPrjMgmtResource.CreatingLibMsg,libFileName);
            }

        }

        /// <summary>
        /// Builds the same TRANSFER ... TO arguments as a list, without quotes or commas, with the
        /// library path made persistent against the project directory.
        /// </summary>
        protected override IEnumerable<string> GetLibGenArgs(CyPrjMgmtProject proj, CyBuildContext context, string suffix,
            IEnumerable<string> filesCompiled)
        {
         
            List<string> args = new List<string>();
            args.Add("TRANSFER");
            args.AddRange(filesCompiled);
            args.Add("TO");
            string libFileName = GetLibraryTargetFile(proj, suffix, context);
            libFileName = CyApp.GetCurrentApp().PathUtil.CreatePersistent(libFileName, proj.VirtualDirectoryName);
            args.Add(libFileName);

            return args;
        }

        /// <summary>
        /// Build commands for this toolchain run through CyKeilSpawner.
        /// </summary>
        protected override CyCmdSpawner GetCmdSpawner(string cmdFile, string basename)
        {
            return new CyKeilSpawner(cmdFile, basename);
        }


        #region IToolChain Interface
        /// <summary>
        /// Does this toolchain support C99.  
        /// It is used to determine which tool chains can support inlines
        /// </summary>

        public override bool SupportsC99
        {
            get { return false; }
        }

        public override bool UsesLinkerScript
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Maps each 8051 extension keyword to its replacement text: "_at_" becomes "=", "bit"
        /// becomes "char", and the rest become empty.
        /// </summary>
        public override Dictionary<string, string> GetCustomKeywords()
        {
            return new Dictionary<string, string>
            {
                {"_at_","="},
                {"alien",""},
                {"bdata",""},
                {"bit","char"},
                {"code",""},
                {"compact",""},
                {"data",""},
                {"far",""},
                {"idata",""},
                {"interrupt",""},
                {"large",""},
                {"pdata",""},
                {"_priority_",""},
                {"reentrant",""},
                {"sbit",""},
                {"sfr",""},
                {"sfr16",""},
                {"small",""},
                {"_task_",""},
                {"using",""},
                {"xdata",""},
            };

        }

        /// <summary>
        /// Only __C51__ carries a value; the other predefined names map to empty strings.
        /// </summary>
        public override Dictionary<string, string> GetDefines()
        {
            return new Dictionary<string, string>
            {
                {"__C51__","1"},
                {"__DATE__",""},
                {"__DATE2__",""},
                {"__FILE__",""},
                {"__LINE__",""},
                {"__MODEL__",""},
                {"__TIME__",""},
                {"__STDC__",""}
            };
        }

        /// <summary>
        /// Adds to the caller's set, so names already present stay single.
        /// </summary>
        public override void AddAdditionalClangDefinesForToolchain(HashSet<string> defines)
        {
            defines.Add("__FXSR__");
            defines.Add("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_1");
            defines.Add("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_2");
            defines.Add("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_4");
            defines.Add("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_8");
            defines.Add("__STRICT_ANSI__");
        }
        /// <summary>
        /// Uses the first compile directory, or the default location when that is empty, and takes
        /// its parent folder plus INC; "C:\Tools\C51\BIN" gives "C:\Tools\C51\INC".
        /// </summary>
        public override IEnumerable<string> GetSystemIncludePaths()
        {
            string binDir = GetToolBinDirs(CyToolChainTool.COMPILE)[0];
            if(String.Empty == binDir )
            {
                binDir = DefaultBinLocation;
            }
            return new string[] { Path.Combine(Path.GetDirectoryName(binDir),"INC") };
        }

        /// <summary>
        /// Create a toolchain setting object for this toolchain
        /// </summary>
        /// <returns></returns>
        public override CyToolChainSettings CreateSettings(CyDcProcessor processor, string configuration)
        {
            return new CyDp8051Pk51Settings(new CyBuildContext(Guid, processor, configuration));
        }

        /// <summary>
        /// Get the environment variables that need to be set before the make call
        /// along with there values.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<KeyValuePair<string, string>> GetEnv()
        {
            CyDictionary<string, string> env = new CyDictionary<string, string>();
            IList<string> compileBinDirs = GetToolBinDirs(CyToolChainTool.COMPILE);
            if (!string.IsNullOrEmpty(compileBinDirs[0]))
            {
                string currentDir = Path.GetDirectoryName(compileBinDirs[0]);
                string incDir = Path.Combine(currentDir, "INC");
                string libDir = Path.Combine(currentDir, "LIB");
                env.Add("C51INC", incDir);
                env.Add("C51LIB", libDir);
                env.Add("CPU_TYPE", "PrivoNo51");
                env.Add("CPU_VENDOR", "Galdenia Semiconductor");
                
               
            }
            return env;
        }

        /// <summary>
        /// Decides per output line whether it counts as tool noise; lines that no check here
        /// matches fall through to the base filter.
        /// </summary>
        protected override bool FilterLine(string line)
        {
            #region line filter cyprpx error messages
            // Numbered listing lines carrying a "***" marker return false here, before the banner
            // checks, so the broader numbered-line pattern further down never catches them.
            Match match = Regex.Match(line, @"^\s+[0-9]+\s+[*]{3}\s+.+");
            if (match.Success)
            {
                return false;
            }

            // Rows of four numbers also return false before the banner checks.
            Match numberMatch = Regex.Match(line, @"^\s+[0-9]+\s+[0-9]+\s+[0-9]+\s+[0-9]+");
            if (numberMatch.Success)
            {
                return false;
            }
            #endregion line filter 

            // Tool banners, completion notices, listing headers, response-file echoes and TRANSFER
            // echoes all return true.
            if (line.StartsWith("C51 COMPILER V")
                || line.StartsWith(@"COPYRIGHT Copyright (C) 2012 ")
                || line.StartsWith(@"COPYRIGHT ARM Germany")
                || line.StartsWith(@"COPYRIGHT KEIL ELEKTRONIK")
                || line.StartsWith(@"C51 COMPILATION COMPLETE.")
                || line.StartsWith("LX51 LINKER/LOCATER")
                || line.StartsWith(@"LX51 RUN COMPLETE.")
                || line.StartsWith("LIBX51 LIBRARY MANAGER")
                || line.StartsWith("Extended 8051/251 Object to Hex File Converter")
                || line.StartsWith("MACRO ASSEMBLER AX51")
                || line.StartsWith(@"ASSEMBLY COMPLETE.")
                || line.StartsWith("NO OBJECT MODULE")
                || line.StartsWith(@"ASSEMBLER INVOKED BY:")
                || line.StartsWith("TRANSFER ")
                || line.StartsWith("BL51 BANKED LINKER/LOCATER")
                || line.StartsWith(@"A51 MACRO ASSEMBLER")
                || Regex.Match(line, @"^LOC\s+OBJ\s+LINE\s+SOURCE").Success
                || Regex.Match(line, @"^\*\*\*\s+_+").Success
                || Regex.Match(line, @"^\s+[0-9]+\s+[^*]{3}\s+.+").Success
                || Regex.Match(line, @"@.*\.lnp").Success
                || line.StartsWith(@"GENERATING INTEL HEX FILE:")
            )
            {
                return true;
            }

            return base.FilterLine(line);
        }



        /// <summary>
        /// Tools not listed give an empty name.
        /// </summary>
        public override string GetToolExeName(CyToolChainTool tool)
        {
            switch (tool)
            {
                case (CyToolChainTool.ASSEMBLE):
                    return "Ax51.exe";
                case (CyToolChainTool.COMPILE):
                    return "c51.exe";
                case (CyToolChainTool.LIBRARY_GEN): 
                    return "LIBX51.exe";
                case (CyToolChainTool.LINK):
                    return "LX51.exe";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The first entry comes from settings and may be empty; only LINK gets a second directory.
        /// </summary>
        public override IList<string> GetToolBinDirs(CyToolChainTool tool)
        {
            IList<string> binDirs = new List<string>();
            binDirs.Add(GetBinDirFromSettings("DP8051KeilGenericPlatLoc", false));
            if (CyToolChainTool.LINK == tool)
            {
                binDirs.Add(CyExternalExecutables.PRIVONO3_BIN);
            }
            return binDirs;
        }

        /// <summary>
        /// Builds up all the necessary commands that need to be spawned in order
        /// to perform a link of the application.
        /// </summary>
        /// <param name="proj">The project we are linking.</param>
        /// <param name="context">The context in which the project is being built.</param>
        /// <param name="deps">The file dependencies of the link.</param>
        /// <returns>
        /// The status of the build.
        /// </returns>
        public override CyBuildStatus Link(
             CyPrjMgmtProjectExe proj,
             CyBuildContext context,
            out CyFileDeps deps)
        {
            // mutex prevents a Keil Linker crash
            using (Mutex pk51LinkerMutex = new Mutex(false, "Global\\AvoidPK51LinkerCrash"))
            {
                // The name has the "Global\" prefix, so links in separate processes wait on the
                // same mutex; the finally block releases it even when the base link throws.
                pk51LinkerMutex.WaitOne();
                try
                {
                    return base.Link(proj, context, out deps);
                }
                finally
                {
                    pk51LinkerMutex.ReleaseMutex();    //release mutex to allow other compiles to continue               
                }
            }
        }

        /// <summary>
        /// Queues the whole link for one output image: the linker run through a response file,
        /// renames of bracketed files, then hex and ELF conversion inside the output directory.
        /// </summary>
        protected override void AddLinkCmds(
            CyPrjMgmtProject proj,
            CyBuildContext context,
            CyCmdSpawner spawner,
            string outNameSuffix,
            int linkFileIndex,
            ICyEnumerable<string> files)
        {
            uint flsStart = 0;
            uint flsEnd = 0;

            CyPrjMgmtProjectPrivoNoExe pProj = proj as CyPrjMgmtProjectPrivoNoExe;


            IList<string> suffixes = GetOutFileSuffixes(pProj);
            string suffix = suffixes[linkFileIndex];


            // With one image the project's flash range is used; with two, the range for
            // linkFileIndex comes from bootloadable data. Any other count, or a failed lookup,
            // leaves 0..0, which PatchClassOptions writes as "C:0x0000-C:0x0000".
            int buildApplicationImageCount = pProj.GetBuildApplicationImageCount();
            if (buildApplicationImageCount == 1)
            {
                pProj.GetFlashStartEndBytes(out flsStart, out flsEnd);
            }
            else if (buildApplicationImageCount == 2)
            {
                CyBootloadableBuildData buildData = null;
                CyErr err = pProj.GetBootloadableData(out buildData);
                if (err.IsOk)
                {
                    pProj.GetIndexedLoadableApplicationFlashMemoryRange(buildData, linkFileIndex,
                        out flsStart, out flsEnd); 
                }                
            }
            // reset each time	
            m_bootloaderSize = 0;
            m_linkerFlash = m_linkerSram = 0;

            IEnumerable<string> linkArgs = GetLinkArgs(proj, context);

            CyToolChainSettings s = proj.GetToolChainSettings(context);

            string binDir = GetToolExeName(CyToolChainTool.LINK);

            // patch the args !!!
            linkArgs = PatchClassOptions(linkArgs, flsStart, flsEnd);
			linkArgs = UpdateLinkerFileNamesIfNeccessary(proj,context,linkArgs,suffix);

            // Get the objs in quotes and with commas as separators
            string arglist = string.Empty;
            // Files a.obj and b.obj give "'a.obj', 'b.obj', "; Trim then drops the space and
            // TrimEnd the comma.
            foreach (string arg in files)
            {               
                    arglist += string.Format("'{0}', ", arg);
            }

            string additionalPath = s.LinkSettings.GetValue("Additional Link Files");
            var additionalLinkFiles = CyBasic.ConvertStringToList(additionalPath);
            foreach (string additionalLinkFile in additionalLinkFiles)
            {
                arglist += string.Format("'{0}', ", additionalLinkFile);
            }
            arglist = arglist.Trim();
            arglist = arglist.TrimEnd(',');
            

            string newArg;
            string srcFile;
            string dstFile;
            bool needBuildActionToRenameObjs;
            List<CyPair<string, string>> renames = new List<CyPair<string, string>>();
            foreach (string @link in linkArgs)
            {
                // Each option is rewritten when the project name has brackets, and the file it
                // names is remembered so it can be moved back after linking.
                needBuildActionToRenameObjs = ReplaceInvalidKeilCharators(proj, link, out newArg, out srcFile,out dstFile);
                if (needBuildActionToRenameObjs)
                {
                    renames.Add(new CyPair<string,string>(srcFile,dstFile));
                }
                arglist = arglist + " " + newArg;
            }

            string[] filesAndOptions = { binDir, arglist };
            // Echoes the linker name and arguments to the build log only.
            spawner.AddCommand("echo", CyCmdModifier.None, filesAndOptions);

            //The keil linker will crash if command line is too big.
            //solution is to save the link commands in a linkercmd file.
            string keilLinkCmdFile = Path.Combine(OutputDirMacro, KeilLinkCmds);

            // Writes the argument list to the response file that the next command passes to the
            // linker with "@".
            spawner.AddCommand("echo", CyCmdModifier.None, string.Empty, keilLinkCmdFile,
                string.Empty, arglist);
            spawner.AddCommand("keil", CyCmdModifier.None, GetToolExeName(CyToolChainTool.LINK), "@" + keilLinkCmdFile);

            //rename the dependency files to their original name
            foreach (CyPair<string, string> pair in renames)
            {
                spawner.AddCommand("move", CyCmdModifier.Overwrite, pair.First, pair.Second);
            }
            // The list is emptied here and reused for the hex argument below.
            renames.Clear();

            string binDirWithCorrectType = GetExpandedOutputDir(proj, context, string.Empty);
            // Entering the output directory lets the hex and ELF tools take bare file names; popd
            // at the end restores the directory.
            spawner.AddCommand("pushd", CyCmdModifier.None, binDirWithCorrectType);

            //get omfName
            string output = string.Empty;           
            output = outNameSuffix;
            // Built as <output dir>/<short name><suffix>.ihx and then changed to .omf, so the
            // linker image, the hex file and the ELF file share one base name.
            string omfName = (string.Concat(CyToolchainBase.OutputDirMacro, 
                System.IO.Path.DirectorySeparatorChar, 
                CyToolchainBase.ProjectShortNameMacro, output, ".ihx"));
            string omfNameExtPatched = System.IO.Path.ChangeExtension(omfName, ".omf");

            string omfFileName = Path.GetFileName(omfNameExtPatched);            
            string hexFilename = System.IO.Path.ChangeExtension(omfFileName, ".ihx");
            string hexArg = string.Format(@"HEXFILE({0})", hexFilename);
            if (ReplaceInvalidKeilCharators(proj, hexArg, out hexArg, out srcFile, out dstFile))
            {
                renames.Add(new CyPair<string, string>(srcFile, dstFile));
            }
            spawner.AddCommand(Obj2HexTool, omfFileName, hexArg);


            string[] c3commandArgs;

            string m_executable;

            string elfFileName = System.IO.Path.ChangeExtension(omfFileName, ".elf");
            GetOmf2ElfCommand(omfFileName, elfFileName, out m_executable, out c3commandArgs);
            spawner.AddCommand(m_executable, c3commandArgs);

            foreach (CyPair<string, string> pair in renames)
            {
                spawner.AddCommand("move", CyCmdModifier.Overwrite, pair.First, pair.Second);
            }

            spawner.AddCommand("popd", CyCmdModifier.None);

        }

        /// <summary>
        /// Replaces every CODE or CONST class option with the given range and keeps all other
        /// arguments in order. A range of 0 to 0x7FFF gives "CL(CODE(C:0x0000-C:0x7FFF))"; values
        /// above 0xFFFF print more than four hex digits.
        /// </summary>
        internal static IEnumerable<string> PatchClassOptions(IEnumerable<string> args, uint flsStart, uint flsEnd)
        {
            List<string> list = new List<string>();
            foreach (var arg in args)
            {
                if (arg.StartsWith("CL(CODE("))
                {
                    list.Add(string.Format("CL(CODE(C:0x{0:X4}-C:0x{1:X4}))", flsStart, flsEnd));
                }
                else if (arg.StartsWith("CL(CONST("))
                {
                    list.Add(string.Format("CL(CONST(C:0x{0:X4}-C:0x{1:X4}))", flsStart, flsEnd));
                }
                else
                {
                    list.Add(arg);
                }
            }
            return list;
        }

        /// <summary>
        /// Keil compiler cannot recognize ( file path if it contains ( ) . 
        /// Replace the ( with [ ,  ) with ]
        /// After successfully compilation. Replace the dependency file back with orignal name
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="newArg"></param>
        /// <returns></returns>
        static private bool ReplaceInvalidKeilCharators(CyPrjMgmtProject proj,string arg, out string newArg,out string srcFile,out string dstFile)
        {
            newArg = arg;
            srcFile = dstFile = string.Empty;
            //working on project with brackets        
            {
                if (proj.DisplayName.Contains("(") || proj.DisplayName.Contains(")"))
                {
                    //the link command file options
                    if (arg.Contains("(") && arg.EndsWith(")"))
                    {
                        string noBracketShortName = proj.DisplayName.Replace('(', '[').Replace(')', ']');
                        newArg = arg.Replace(ProjectShortNameMacro, noBracketShortName);
                        newArg = newArg.Replace(proj.DisplayName, noBracketShortName);
                        if (newArg != arg)//work on brackets
                        {
                            srcFile = newArg.Substring(newArg.IndexOf('(') + 1);
                            srcFile = srcFile.Substring(0, srcFile.IndexOf(')'));
                            dstFile = srcFile.Replace(noBracketShortName, proj.DisplayName);
                        }
                    }
                }
            }

            return srcFile != string.Empty;

        }

        /// <summary>
        /// Pairs the converter name with the .omf input and the .elf output, in that order.
        /// </summary>
        static internal void GetOmf2ElfCommand(string omfFileName, string elfFileName, out string commandName, out string[] args)
        {
            commandName = Omf2ElfTool;
            args = new[]{ omfFileName, elfFileName };
        }

        /// <summary>
        /// Only a relative path containing both "iAP.LIB" and this toolchain's output folder name
        /// is retried with the folder name replaced; it succeeds only if the rewritten absolute
        /// path exists, otherwise the validated path stays empty and false is returned.
        /// </summary>
        protected override bool ValidateDepPath(string fullDepPath, string relativePath, out string validatedPath)
        {
            validatedPath = string.Empty;
            string absPath = string.Empty;
            bool fileExist = false;

            const string oldOut = "iAP.LIB";
            const string newOut = "DP8051-Keil_Generic";

            if(relativePath.Contains(oldOut) && relativePath.Contains(OutputFolderName))
            {
                validatedPath = relativePath.Replace(OutputFolderName, newOut);
                absPath = fullDepPath.Replace(OutputFolderName, newOut);
                if(File.Exists(absPath))
                {
                  fileExist = true;
                }
                else
                {
                    validatedPath = string.Empty;
                }
            }

            return fileExist;
        }

        /// <summary>
        /// Queues one compile or assemble command per file, chosen by its property page. When the
        /// arguments include SRC, the compiler writes assembly source, and a second command
        /// assembles the .src file into the object file.
        /// </summary>
        protected override void AddFileCompileCmd(CyPrjMgmtFile file,CyBuildContext context, CyCmdSpawner spawner, params CyPair<string, string>[] customDefines)
        {
            List<string> compileArgs = new List<string>(GetCompileCmdArgs(file, context));

            List<string> compileFileArgs = new List<string>();
            CyToolChainTool tool = file.PropertyPage == CyPropertyPagesEnums.Compile ? CyToolChainTool.COMPILE : CyToolChainTool.ASSEMBLE;
            compileFileArgs.Add(GetToolExeName(tool));
            compileFileArgs.Add(file.CalcPersistentNameString(CyPersistentFlags.RelativeOnly));
            compileFileArgs.AddRange(compileArgs);

            //add in the defines
            StringBuilder defs = new StringBuilder("DF(");
            foreach (CyPair<string, string> customDefine in customDefines)
            {
                defs.Append(customDefine.First).Append("='").Append(customDefine.Second).Append("',");
            }
            // Overwrites the trailing comma with ")", so defines A=1 and B=x give
            // "DF(A='1',B='x')"; with no defines the text is never added.
            defs[defs.Length-1] = ')';
            if (customDefines.Length > 0)
            {
                compileFileArgs.Add(defs.ToString());
            }

            string relativeOutFile = GetOutputFile(file, context, file.Project.VirtualDirectoryName);

            // SRC mode leaves out the object option, because the object file comes from the
            // assembler step below.
            if (!compileArgs.Contains("SRC"))
            {
                compileFileArgs.Add(String.Format("OJ({0})", relativeOutFile));
            }

            spawner.AddCommand("keil", compileFileArgs);

            if (compileArgs.Contains("SRC"))
            {
                 List<string> asmCommand = new List<string>();
                string srcfile = Path.ChangeExtension(file.VirtualName, ".src");
                CyAbsPath srcFileAbs = CyAbsPath.Convert(srcfile).Value;
                CyPrjMgmtFile srcToAssemble = new CyPrjMgmtFile(srcFileAbs,
                    new CyBuildType(CyFileType.SOURCE_C,new CyDcProcessorType[] { CyDcProcessorType.DP8051 },
                        null, new string[] { GENERIC_NAME }, null), false);

                // The temporary .src file takes the original file's parent before its compile
                // arguments are gathered.
                srcToAssemble.SetParent(file.Parent);

                asmCommand.Add(GetToolExeName(CyToolChainTool.ASSEMBLE));
                asmCommand.Add(srcfile);
                asmCommand.AddRange(GetCompileCmdArgs(srcToAssemble, context));
                asmCommand.Add(String.Format("OJ({0})", relativeOutFile));
                spawner.AddCommand("keil", asmCommand);
            }            
        }

        /// <summary>
        /// A parser to parse the output from CyPrtLib.  Convert MEMORY_USAGE here into the usage string to output.
        /// </summary>
        /// <param name="line">The line to parse</param>
        /// <param name="proj">The project which is being built</param>
        /// <param name="context">The context in which the project is being built</param>
        /// <param name="locs">The error locations found by parsing the error line, not including any
        /// system level locations.</param>
        /// <returns>The parsed line.</returns>
        internal string UsageErrorParser(string line, CyPrjMgmtProject proj, CyBuildContext context, out List<CyDocLoc> locs)
        {
            locs = new List<CyDocLoc>();

            string usageLine = line;
            // overwrite stderr with message
            if (line == MEMORY_USAGE)
            {
                usageLine = CreateUsageMessage(proj, context, m_bootloaderSize, m_linkerFlash, m_linkerSram);
            }
            return usageLine;
        }
        #endregion
    }
}
