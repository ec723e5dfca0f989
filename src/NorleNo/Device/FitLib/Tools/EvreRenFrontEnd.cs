/*
 * Turns fitter and code-generator output lines into build progress updates and project notices,
 * and builds the process launcher that produces those lines. Setup pairs a spawner with a line
 * parser that calls back into CodeGenErrorParser for each output line. CodeGenErrorParser first
 * checks whether the line names a build phase and reports it to the monitor, then hands the line
 * to ParseFitterError. ParseFitterError tries two regular expressions and, through CreateLocation
 * or a hdlpath lookup, builds document locations and a message type for the notice.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;

namespace NorleNo.Device.FitLib.Tools
{
    public abstract class EvreRenFrontEnd : IEvreRen
    {
        /// <summary>
        /// Set once by the constructor and only read back through DesignWideResourceFactory.
        /// </summary>
        private readonly ICyResourceFactory Factory;

        #region Build Phases

        public static readonly CyBuildPhaseData PHASE_INITIALIZATION = new CyBuildPhaseData("Initializing Build...", "", 6000);
        public static readonly CyBuildPhaseData PHASE_ELABORATION = new CyBuildPhaseData("Elaborating Design...", "Digital", 6000);
        public static readonly CyBuildPhaseData PHASE_HDL_GENERATION = new CyBuildPhaseData("HDL Generation...", "Digital", 200);
        public static readonly CyBuildPhaseData PHASE_SYNTHESIS = new CyBuildPhaseData("Synthesis...", "Digital", 4000);
        public static readonly CyBuildPhaseData PHASE_TECH_MAPPING = new CyBuildPhaseData("Tech Mapping...", "Digital", 4000);
        public static readonly CyBuildPhaseData PHASE_ANALOG_PLACEMENT = new CyBuildPhaseData("Analog Placement...", "Analog", 3000);
        public static readonly CyBuildPhaseData PHASE_ANALOG_ROUTING = new CyBuildPhaseData("Analog Routing...", "Analog", 15000);
        public static readonly CyBuildPhaseData PHASE_ANALOG_CODE_GEN = new CyBuildPhaseData("Analog Code Generation...", "Analog", 100);
        public static readonly CyBuildPhaseData PHASE_DIGITAL_PLACEMENT = new CyBuildPhaseData("Digital Placement...", "Digital", 3000);
        public static readonly CyBuildPhaseData PHASE_DIGITAL_ROUTING = new CyBuildPhaseData("Digital Routing...", "Digital", 13000);
        public static readonly CyBuildPhaseData PHASE_BITSTREAM_GENERATION = new CyBuildPhaseData("Bitstream Generation...", "Digital", 3000);
        public static readonly CyBuildPhaseData PHASE_BITSTREAM_VERIFICATION = new CyBuildPhaseData("Bitstream Verification...", "Digital", 300);
		public static readonly CyBuildPhaseData PHASE_STATIC_TIMING_ANALYSIS = new CyBuildPhaseData("Static timing analysis...", "Digital", 2000);
        public static readonly CyBuildPhaseData PHASE_API_GENERATION = new CyBuildPhaseData("API Generation...", "Software", 2000);
        public static readonly CyBuildPhaseData PHASE_DEP_GENERATION = new CyBuildPhaseData("Dependency Generation...", "Software", 200);
        public static readonly CyBuildPhaseData PHASE_CLEANUP = new CyBuildPhaseData("Cleanup...", "Software", 200);

        /// <summary>
        /// Order of the phases in this list is the order CodeGenErrorParser searches when matching
        /// a line against phase names.
        /// </summary>
        private static readonly IList<CyBuildPhaseData> ALL_BUILD_PHASES = new[]
		{
			EvreRenFrontEnd.PHASE_INITIALIZATION,
			EvreRenFrontEnd.PHASE_ELABORATION,
			EvreRenFrontEnd.PHASE_HDL_GENERATION,
			EvreRenFrontEnd.PHASE_SYNTHESIS,
			EvreRenFrontEnd.PHASE_TECH_MAPPING,
			EvreRenFrontEnd.PHASE_ANALOG_PLACEMENT,
			EvreRenFrontEnd.PHASE_ANALOG_ROUTING,
			EvreRenFrontEnd.PHASE_ANALOG_CODE_GEN,
			EvreRenFrontEnd.PHASE_DIGITAL_PLACEMENT,
			EvreRenFrontEnd.PHASE_DIGITAL_ROUTING,
			EvreRenFrontEnd.PHASE_BITSTREAM_GENERATION,
			EvreRenFrontEnd.PHASE_BITSTREAM_VERIFICATION,
			EvreRenFrontEnd.PHASE_STATIC_TIMING_ANALYSIS,
			EvreRenFrontEnd.PHASE_API_GENERATION,
			EvreRenFrontEnd.PHASE_DEP_GENERATION,
			EvreRenFrontEnd.PHASE_CLEANUP,
		};
        #endregion
        /// <summary>
        /// Each concrete front end supplies its own settings object.
        /// </summary>
        public abstract EvreRenSettings CreateSettings();

        protected EvreRenFrontEnd(ICyResourceFactory factory)
        {
            this.Factory = factory;
        }

        public virtual IList<CyBuildPhaseData> BuildPhases
        {
            // The same static array instance is returned on every call unless a subclass overrides
            // this property.
            get { return EvreRenFrontEnd.ALL_BUILD_PHASES; }
        }

        public ICyResourceFactory DesignWideResourceFactory
        {
            get { return this.Factory; }
        }



        public virtual Tuple<CySpawner, FitterLineParser> Setup(CyPrjMgmtProjectPrivoNoExe proj, string workingDir)
        {
            // Uses the location of the assembly that defines the runtime subclass, not necessarily
            // this base class, as the program to spawn.
            var programName = GetType().Assembly.Location;
            var cmdLine = GetGenCodeCmdLine(proj);

            var spawner = new CySpawner(programName, cmdLine, "FITTER")
            {
                CurrentDirectory = workingDir,
            };

            // Each output line the spawner produces reaches CodeGenErrorParser through this
            // parser.
            var parser = new FitterLineParser(CodeGenErrorParser);

            return new Tuple<CySpawner, FitterLineParser>(spawner, parser);
        }

        protected string CodeGenErrorParser(string errorLine, CyPrjMgmtProject proj, ICyDcDevice device, ICyBuildProgressMonitor monitor, out List<CyDocLoc> locs)
        {
            // Phase tracking runs only in the graphical app with a monitor; the line is still
            // parsed for errors either way.
            if (CyApp.GetCurrentApp().IsGraphical && monitor != null)
            {
                string line = errorLine.Trim();

                // Compares the trimmed line with each phase Name and starts only the first match,
                // so a line such as a padded phase name still advances progress.
                foreach (CyBuildPhaseData phase in BuildPhases)
                {
                    if (phase.Name == line)
                    {
                        monitor.StartingPhase(phase);
                        break;
                    }
                }
            }

            // A null result means neither regex matched; the out parameter is then an empty list
            // rather than null.
            CyParsedErrorInfo parsedErrorInfo = ParseFitterError(errorLine, proj, device);
            if (parsedErrorInfo != null)
            {
                locs = parsedErrorInfo.DocLocs;
                var prjMgr = CyPrjMgr.GetAppPlugin();
                // Message types other than these three are parsed but produce no notice.
                if (parsedErrorInfo.MsgType == CyStsMsgType.STS_MSG_TYPE_ERR)
                {
                    prj.BuildError(prjMgr.NoticeSet, parsedErrorInfo.PrjID, proj, parsedErrorInfo.DocLocs, parsedErrorInfo.Msg);
                }
                else if (parsedErrorInfo.MsgType == CyStsMsgType.STS_MSG_TYPE_INFO)
                {
                    prj.BuildInfo(prjMgr.NoticeSet, parsedErrorInfo.PrjID, proj, parsedErrorInfo.DocLocs, parsedErrorInfo.Msg);
                }
                else if (parsedErrorInfo.MsgType == CyStsMsgType.STS_MSG_TYPE_WARN)
                {
                    prj.BuildWarning(prjMgr.NoticeSet, parsedErrorInfo.PrjID, proj, parsedErrorInfo.DocLocs, parsedErrorInfo.Msg);
                }
            }
            else
            {
                locs = new List<CyDocLoc>();
            }
            // The line is returned unchanged so the caller can still show the raw text.
            return errorLine;
        }

        static readonly Regex CODEGEN_REGEX = new Regex(@"(?<file>.*\.v)\s+\((?<loc>line (?<line>[0-9]+), .+)\): .+\((?<type>[EW]).+\)\s(?<msg>.+)", RegexOptions.Compiled);
        /// <summary>
        /// Matches lines that start with "topld: ", a .v path and a colon, then an E or W type in
        /// parentheses and the message.
        /// </summary>
        static readonly Regex WARP_REGEX = new Regex(@"topld: (?<file>.*\.v):\s+\((?<type>[EW]).+\)\s+(?<msg>.*)", RegexOptions.Compiled);
        #pragma warning disable 649
        /// <summary>
        /// Holds one parsed message: its type, owning project id, document locations and text.
        /// </summary>
        internal class CyParsedErrorInfo
        {
            public readonly CyStsMsgType MsgType;
            public readonly Guid? PrjID;
            public readonly List<CyDocLoc> DocLocs;
            public readonly string Msg;
            public CyParsedErrorInfo(CyStsMsgType msgType, Guid? prjID, List<CyDocLoc> docLocs, string msg)
            {
                MsgType = msgType;
                PrjID = prjID;
                DocLocs = docLocs;
                Msg = msg;
            }
        }
        #pragma warning restore 649
        internal static CyParsedErrorInfo ParseFitterError(string errorLine, CyPrjMgmtProject proj, ICyDcDevice device)
        {
            List<CyDocLoc> locs = new List<CyDocLoc>();

            Match m;
            // Sample errors:
            // error   : M0029: C:/path/to/GeneratedFile.v
            // (line 12, col 8): VHDL: Signal 'depend0.mxp_concat_3' was not declared as
            // type 'Vector' (expression [12:12]').
            if ((m = CODEGEN_REGEX.Match(errorLine)).Success)
            {
                string file = m.Groups["file"].Value;
                string loc = m.Groups["loc"].Value;
                CyDocLoc docLoc = CreateLocation(proj, file, loc);
                locs.Add(docLoc);
            }
            // Sample errors:
            //  warp: c:/path/to/
            // ..\design.cydsn/codegentemp/analog.v:
            // (W 104) (Port Declaration: No
            // net/variable discipline found)
            // This has to be tied to the right component.
            // warp: user_col_child:top
            // (W 104) (Port Declaration: No
            // net/variable discipline found)
            else if ((m = WARP_REGEX.Match(errorLine)).Success)
            {
                // The cast fails when proj is not a CyPrjMgmtProjectPrivoNoExe, so this branch
                // assumes the fitter's own project type.
                CyPrjMgmtProjectPrivoNoExe pExe = (CyPrjMgmtProjectPrivoNoExe)proj;
                string topComponentName = pExe.TopComponentName;
                // Looks up the top component of the project for the current device so its Verilog
                // file can anchor the hdlpath location.
                CyComponentMaster master = pExe.Library.GetComponentMaster(topComponentName, new DralaZaelector(device));
                string relFileName = master.GetFileName(CyComponentRepTypeEnums.VERILOG);
                string file = m.Groups["file"].Value;
                string loc = m.Groups["loc"].Value;

                locs = new List<CyDocLoc>();
                // With a location string the file path is resolved as in the first branch;
                // otherwise the location comes from quoted text in the message.
                if (loc != string.Empty)
                {
                    CyDocLoc docLoc = CreateLocation(proj, file, loc);
                    locs.Add(docLoc);
                }
                else
                {
                    // Greedy matching puts the text between the last two single quotes into loc,
                    // e.g. "x 'top:u1' y" gives "top:u1"; with no quotes loc becomes empty.
                    Match m1 = Regex.Match(m.Groups["msg"].Value, @".*'(?<loc>.*)'.*");
                    loc = m1.Groups["loc"].Value;

                    // This is a temporary hack.  The builder needs to put the hdlpath in the error messages in the
                    // future since builder knows how verilog file is organized vs. our usable (for editor) location.
                    //
                    // Interpret the hdlpath to get rid of all ':'s.   It is needed since we can't even use the
                    // forward locator to find this ugly path.
                    //
                    loc = loc.Replace(':', '/');
                    // Removes backslashes only at the ends; "top:u1" has already become "top/u1"
                    // by this step.
                    loc = loc.Trim(new[] { '\\' });

                    CyDocLoc docLoc = new CyDocLoc(relFileName, "hdlpath", loc, loc);
                    locs.Add(docLoc);
                    // Translation maps the hdlpath location to an editor location through the
                    // shared translator.
                    locs = CyDocLocTranslator.GetInstance().Translate(locs);
                }
            }

            // m holds whichever match ran last, so this is true only when one of the two regexes
            // matched.
            if (m.Success)
            {
                string msg = m.Groups["msg"].Value;
                // We are only getting erros and warnings from the hdl generator.

                CyStsMsgType level;
                // "E" maps to error and "I" to info; any other type letter, such as "W", is
                // treated as a warning.
                if (m.Groups["type"].Value == "E")
                    level = CyStsMsgType.STS_MSG_TYPE_ERR;
                else if (m.Groups["type"].Value == "I")
                    level = CyStsMsgType.STS_MSG_TYPE_INFO;
                else
                    level = CyStsMsgType.STS_MSG_TYPE_WARN;
                return new CyParsedErrorInfo(level, CyPrjMgmtProject.GetProjectId(proj), locs, msg);
            }
            return null;
        }

        private static CyDocLoc CreateLocation(CyPrjMgmtProject proj, string file, string loc)
        {
            string actualLoc = loc;

            // Only non-canonical names are rewritten; if making the path canonical fails, the
            // original name is kept.
            if (!CyPathUtil.IsCanonical(file))
            {
                // File name may be a partial path (or possibly some other form that is non-canonical), so make it canonical relative to codegentemp.
                string tempFile = Path.Combine(proj.VirtualDirectoryName, "codegentemp");
                // Relative names are resolved against the project virtual directory joined with
                // codegentemp.
                tempFile = CyApp.GetCurrentApp().PathUtil.CreateCanonical(file, tempFile, out CyErr err);
                if (err.IsOk)
                {
                    file = tempFile;
                }
            }

            // Sometimes the location is specified as "line N, col N" - parse that to get N.
            Regex regex = new Regex("line (?<line>[0-9]+), col (?<col>[0-9]+)");
            var m1 = regex.Match(loc);
            if (m1.Success)
            {
                actualLoc = m1.Groups["line"].Value;
            }

            uint lineNum;
            if (uint.TryParse(actualLoc, out lineNum))
            {
                return CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation1(file, lineNum, 0u));
            }

            return CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation1(file, 0u, 0u));
        }

        private static string GetGenCodeCmdLine(CyPrjMgmtProjectPrivoNoExe proj)
        {
            string argsString = proj.GetGenCodeCmdLine();

            CyApp app = CyApp.GetCurrentApp();

            // Stops one short of the end so that the ++i read of the device value stays in range.
            for (int i = 0; i < app.CommandLineArgs.Count - 1; i++)
            {
                string token = app.CommandLineArgs[i];
                // Remember multiple devices can be specified.  We are only looking for the current selected device.
                if ((token == "-.devices") || (token == "-.device"))
                {
                    // With arguments "-.device" "X" and project arguments "a b", the result is
                    // -.device "X" a b; only the first device option found is copied.
                    argsString = string.Format("{0} \"{1}\" {2}", token, app.CommandLineArgs[++i], argsString);
                    break;
                }
            }

            return argsString;
        }
    }
}
