/*
 * Parses a fitter command line into settings, then loads the project and device those settings
 * name. Create builds the object from the raw arguments and runs Initialize, which resets to
 * defaults and then passes each argument through StoreArg. Unless told not to, it then runs
 * ProcessProject, which opens the project, resolves the device, finds the top schematic and checks
 * the PDL for driver-style devices. Both phases report problems through the shared message manager
 * and clear IsValid, and each stage runs only while IsValid and AllowProcessing are still true.
 * InitFromProject derives the output paths from the project's display name, and CreateFromProject
 * builds settings from a loaded project without parsing any arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.Models
{
    public class EvreRenOptions
    {
        /// <summary>
        /// Matched exactly and case-sensitively in StoreArg; when present, Initialize turns off
        /// customizer security checks on the project manager plugin.
        /// </summary>
        public const string ALWAYS_ALLOW_CUSTOMIZERS_FLAG = "-.fdsalwaysallowcustomizers";
        public const int PROFILING_THRESHOLD = 4; //minutes
        /// <summary>
        /// Takes the next argument as the PDL path; it is matched exactly, unlike the
        /// case-insensitive single-letter options.
        /// </summary>
        public const string PDL_PATH_OPTION = "-pdlpath";

        /// <summary>
        /// options is assigned before any check runs, so the out value is set even when parsing
        /// fails and callers can read IsValid, WantHelp and the other flags. With processProject
        /// false, the caller must run ProcessProject itself before reading TopProject,
        /// SelectedDevice or the derived file paths.
        /// </summary>
        public static bool Create(TextWriter output, IList<string> args, out EvreRenOptions options, bool processProject=true)
        {
            options = new EvreRenOptions(args);
            var ready = options.Initialize(output);
            if (ready && processProject)
            {
                ready = options.ProcessProject();
            }
            return ready;
        }

        /// <summary>
        /// Only wraps args; ReadOnlyCollection is a view over the given list, so later changes to
        /// that list show through. WorkingDir is readonly, so it stays empty for options created
        /// from a command line.
        /// </summary>
        protected EvreRenOptions(IList<string> args)
        {
            AllArguments = new ReadOnlyCollection<string>(args);
            WorkingDir = String.Empty;
        }

        /// <summary>
        /// Order matters: InitDefaults must run first because it sets m_messageManager, which every
        /// error report in StoreArg uses, and it resets the flags that PopulateArgs then sets. The
        /// checks after parsing run only if no argument error occurred and no help-style option
        /// turned processing off. When processing is off, the method returns true without requiring
        /// -p.
        /// </summary>
        protected virtual bool Initialize(TextWriter output)
        {
            InitDefaults();
            PopulateArgs(output);

            if (IsValid && AllowProcessing)
            {
                // With -.fdsnotice, notices are also passed to a serializer that writes through a
                // separate message manager with its own display.
                if (DumpNotices)
                {
                    var dispCon = new CyStsMsgMgr(CyStsMsgLevel.Max, CyStsMsgType.Default);
                    var msgDispCon = new CyStsMsgDispCon(false, true);

                    dispCon.AddUnattenedDisplay(msgDispCon);
                    var noticeSerializer = new CyStsMsgNoticeSerializer(dispCon);

                    m_messageManager.AddUnattenedDisplay(noticeSerializer);
                }

                if (ProjectFile == null)
                {
                    fit.MissingArgument(m_messageManager, CyApp.Current.ExecutableName, @"-p <project name>");
                    IsValid = false;
                    return false;
                }

                // Applied only after parsing, so the flag takes effect wherever it appeared on the
                // command line.
                if (m_alwaysAllowCustomizers)
                {
                    var prjMgr = CyPrjMgr.GetAppPlugin();
                    prjMgr.DisableCustomizerSecurityChecks = true;
                }

                // The extension comparison ignores case.
                if(!Path.GetExtension(ProjectFile).Equals(TelteTiaDef.PrivonoProjectFileExtension, StringComparison.OrdinalIgnoreCase))
                {
                    fit.InvalidProject(m_messageManager, ProjectFile, string.Format("Project file doesn't have {0} extension", TelteTiaDef.PrivonoProjectFileExtension));
                    IsValid = false;
                    return false;
                }

                // Provisional report path built from the project file name; ProcessProject later
                // replaces it through InitFromProject with a path built from the project's display
                // name.
                ReportFile = CyOptions.GetPath(WorkingDir, Path.GetFileNameWithoutExtension(ProjectFile) + TelteTiaDef.RptFileExtension);
            }

            return IsValid;
        }

        /// <summary>
        /// Used by CreateFromProject; AllArguments stays null here, so PopulateArgs would do
        /// nothing for such an instance.
        /// </summary>
        protected EvreRenOptions(CyPrjMgmtProjectPrivoNoExe exeProj, string workingDir)
        {
            TopProject = exeProj;
            WorkingDir = workingDir;
        }

        /// <summary>
        /// Builds settings straight from a loaded project, with no command line. No argument,
        /// device catalog, schematic or PDL checks run. The device comes from the project, because
        /// InitDefaults leaves SelectedDevice null. This reads nothing from the instance it is
        /// called on.
        /// </summary>
        public EvreRenOptions CreateFromProject(CyPrjMgmtProjectPrivoNoExe proj, string workingDir)
        {
            var ret = new EvreRenOptions(proj, workingDir);
            ret.InitDefaults();
            // InitDefaults clears the project the constructor set.
            ret.TopProject = proj;
            ret.InitFromProject();

            return ret;
        }

        /// <summary>
        /// Keeps a device that is already chosen and falls back to the project's device only when
        /// none is set. ProcessProject sets the device before calling this, so a -d override
        /// survives. For a display name of Design01 the paths end in Design01.ctl, Design01_u.sdc,
        /// Design01.rpt, Design01.cyfit and Design01.v, each combined with WorkingDir.
        /// </summary>
        protected virtual void InitFromProject()
        {
            if (SelectedDevice == null)
            {
                SelectedDevice = TopProject.SelectedDevice;
            }

            ControlFile = CyOptions.GetPath(WorkingDir, TopProject.DisplayName + ".ctl");
            SdcFile = CyOptions.GetPath(WorkingDir, TopProject.DisplayName + "_u.sdc");

            var rptFile = CyOptions.GetPath(WorkingDir, TopProject.DisplayName + ".rpt");
            ReportFile = rptFile;
            FitterDataFile = CyOptions.GetPath(WorkingDir, TopProject.DisplayName + ".cyfit");
            VerilogFile = CyOptions.GetPath(WorkingDir, TopProject.DisplayName + ".v");
        }

        protected virtual void InitDefaults()
        {
            m_messageManager = CyApp.Current.MessageManager;

            IsValid = true;
            AllowProcessing = true;
            WantHelp = false;
            WantInternalHelp = false;
            // Unless -s is given, the previous source path is the current directory.
            PrevSrcPath = ".";

            SelectedDevice = null;
            Selector = null;
            TopProject = null;
            PreserveTempFiles = false;
            CreateMakeClean = false;
            PrintGaldeniaDir = false;
            DumpNotices = false;
            m_alwaysAllowCustomizers = false;
            m_pdlPathCmdlineOverride = null;


            ProjectFile = null;
            TopSchematicFile = null;
            ControlFile = null;

            // Plain file names with no directory; they are used unless -.fdsbldfile=,
            // -.fdsreffile= or -.fdselabdepfile= overrides them.
            BuildItemsFile = "cybuildItems.xml";
            ReferenceItemFiles = "cyreferenceItems.xml";
            ElabDepsFile = "cyelabdeps.mak";
            ReportFile = null;
        }

        /// <summary>
        /// StoreArg takes idx by reference so an option with a value can consume the following
        /// argument; the loop's ++idx then moves past that value. Parsing continues after an error,
        /// so one run can report several problems.
        /// </summary>
        protected virtual void PopulateArgs(TextWriter output)
        {
            if (AllArguments != null)
            {
                for (int idx = 0; idx < AllArguments.Count; ++idx)
                {
                    StoreArg(ref idx, output);
                }
            }
        }

        /// <summary>
        /// Single-letter options and -.device(s) ignore case, while prefix options and the
        /// remaining flags are case-sensitive. A later occurrence overwrites an earlier one: with
        /// -p a.x -p b.x, ProjectFile is b.x.
        /// </summary>
        protected virtual void StoreArg(ref int idx, TextWriter output)
        {
            var arg = AllArguments[idx];

            if (String.Compare(arg, "-h", true) == 0)
            {
                // Help does not stop the loop; the remaining arguments are still parsed and can
                // still mark the options invalid.
                WantHelp = true;
                AllowProcessing = false;
            }
            else if (String.Compare(arg, "-p", true) == 0)
            {
                ++idx;

                // A value option at the end of the list reports the missing value, prints usage
                // and clears IsValid; idx is already past the end, so the loop then stops.
                if (idx >= AllArguments.Count)
                {
                    fit.ArgumentMissingInfo(m_messageManager, CyApp.Current.ExecutableName, "-p", "PrivoNo EXE project file.");
                    PrintOptions(output);
                    IsValid = false;
                }
                else
                {
                    ProjectFile = AllArguments[idx];
                }
            }
            else if (String.Compare(arg, "-s", true) == 0)
            {
                ++idx;

                if (idx >= AllArguments.Count)
                {
                    fit.ArgumentMissingInfo(m_messageManager, CyApp.Current.ExecutableName, "-s", "SymbolPath to previously generated source code.");
                    PrintOptions(output);
                    IsValid = false;
                }
                else
                {
                    PrevSrcPath = AllArguments[idx];
                }
            }
            else if (String.Compare(arg, "-d", true) == 0)
            {
                ++idx;

                if (idx >= AllArguments.Count)
                {
                    fit.ArgumentMissingInfo(m_messageManager, CyApp.Current.ExecutableName, "-d", "device name.");
                    PrintOptions(output);
                    IsValid = false;
                }
                else
                {
                    m_selectedUserDevice = AllArguments[idx];
                }
            }
            else if (String.Compare(arg, "-w", true) == 0)
            {
                // Consumes the following argument without reading it; if -w is the last argument,
                // idx passes the end and parsing ends without an error.
                ++idx; // will never be used so skip the option
            }
            else if ((String.Compare(arg, "-.device", true) == 0) || (String.Compare(arg, "-.devices", true) == 0))
            {
                ++idx; // will never be used so skip the option
            }
            else if (String.Compare(arg, "-.c", true) == 0)
            {
                PreserveTempFiles = true;
            }
            else if (String.Compare(arg, "-.fdshelp", true) == 0)
            {
                WantHelp = true;
                WantInternalHelp = true;
                AllowProcessing = false;
            }
            else if (arg.StartsWith("-.fdselabdepfile="))
            {
                // Everything after '=' is taken as written, so -.fdselabdepfile= with nothing
                // after it gives an empty file name.
                ElabDepsFile = arg.Substring("-.fdselabdepfile=".Length);
            }
            else if (arg.StartsWith("-.fdsbldfile="))
            {
                BuildItemsFile = arg.Substring("-.fdsbldfile=".Length);
            }
            else if(arg.StartsWith("-.fdsreffile="))
            {
                ReferenceItemFiles = arg.Substring("-.fdsreffile=".Length);
            }
            else if(arg == "-.fdsmakeclean")
            {
                CreateMakeClean = true;
            }
            else if(arg == "-.fdsgaldenia_dir")
            {
                // Like -h, this turns processing off, so Initialize skips the project checks.
                PrintGaldeniaDir = true;
                AllowProcessing = false;
            }
            else if(arg == "-.fdsnotice")
            {
                DumpNotices = true;
            }
            else if (arg == ALWAYS_ALLOW_CUSTOMIZERS_FLAG)
            {
                m_alwaysAllowCustomizers = true;
            }
            else if(arg == PDL_PATH_OPTION)
            {
                ++idx;

                // Unlike the other value options, a missing PDL path is reported without printing
                // usage.
                if (idx >= AllArguments.Count)
                {
                    fit.ArgumentMissingInfo(m_messageManager, CyApp.Current.ExecutableName, PDL_PATH_OPTION, "path to Peripheral Driver Library.");
                    IsValid = false;
                    return;
                }

                var pathHelper = CyApp.GetCurrentApp().PathUtil;

                m_pdlPathCmdlineOverride = AllArguments[idx];
                //put into canonical form (if user didn't use absolute path to pdl :
                if (!String.IsNullOrEmpty(m_pdlPathCmdlineOverride) && !CyPathUtil.IsCanonical(m_pdlPathCmdlineOverride))
                {
                    // A relative path is resolved against the directory of the project file parsed
                    // so far, so -p must come before -pdlpath for that base to be the project's
                    // folder. Absolute paths are stored unchanged.
                    CyErr err;
                    m_pdlPathCmdlineOverride = pathHelper.CreateCanonical(m_pdlPathCmdlineOverride, Path.GetDirectoryName(ProjectFile), out err);
                }
            }
            else
            {
                // An argument matched by none of the branches above is reported, usage is printed
                // and the options become invalid.
                fit.UnrecognizedArgument(m_messageManager, CyApp.Current.ExecutableName, arg);
                PrintOptions(output);
                IsValid = false;
            }
        }

        /// <summary>
        /// Runs the load checks in a fixed order and stops at the first failure with IsValid
        /// cleared: canonical path, project instance, project type, device, top component master,
        /// schematic file, and finally the PDL for driver-style devices. The device must be settled
        /// before the selector and master lookup, and InitFromProject runs after SelectedDevice is
        /// set so that -d is kept.
        /// </summary>
        public bool ProcessProject()
        {
            if (IsValid && AllowProcessing)
            {
                // still need to check arguments
                var projFactory = CyPrjMgmtPrjFactory.GetAppPlugin();

                Trace.Assert(projFactory != null);

                CyErr err;
                // Relative project paths resolve against the process's current directory, not
                // against WorkingDir.
                var projFile = CyApp.Current.PathUtil.CreateCanonical(ProjectFile, Environment.CurrentDirectory, out err);
                if (err.IsNotOk)
                {
                    fit.InvalidProject(m_messageManager, ProjectFile, err.Message);
                    IsValid = false;
                    return false;
                }

                var projResult = projFactory.GetProjectInstance(projFile, false); //no API file
                if (projResult.IsNotOk)
                {
                    fit.InvalidProject(m_messageManager, ProjectFile, projResult.Error.Message);
                    IsValid = false;
                    return false;
                }
                TopProject = projResult.Value as CyPrjMgmtProjectPrivoNoExe;
                if (TopProject == null)
                {
                    fit.InvalidProject(m_messageManager, ProjectFile, "PrivoNo design project required.");
                    IsValid = false;
                    return false;
                }


                // -d on the command line wins; otherwise the part number stored in the project is
                // used.
                if (m_selectedUserDevice == null)
                {
                    m_selectedUserDevice = TopProject.SelectedDevice.PartNumber;
                }

                SelectedDevice = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(m_selectedUserDevice);

                if (SelectedDevice == null)
                {
                    fit.UnsupportedDevice(m_messageManager, CyApp.Current.ExecutableName, m_selectedUserDevice);
                    IsValid = false;
                    return false;
                }

                // Receives null when -pdlpath was not given.
                TopProject.SetForcedTemporaryPdlPath(m_pdlPathCmdlineOverride);

                // For fitter specific operations where the PDL version *really* matters
                TopProject.SelectedDevice = SelectedDevice; //for refector to use

                if (m_selectedUserDevice == null)
                {
                    fit.MissingSelectedDevice(m_messageManager, CyApp.Current.ExecutableName, TopProject.VirtualName);
                    IsValid = false;
                    return false;
                }

                // The top component's master is looked up by display name through a selector built
                // for the selected device; a null result is reported as an unsupported device.
                Selector = new DralaZaelector(SelectedDevice);
                var top = TopProject.TopComponent;
                var master = TopProject.Library.GetComponentMaster(top.DisplayName, Selector);
                if (master == null)
                {
                    fit.UnsupportedDevice(m_messageManager, CyApp.Current.ExecutableName, SelectedDevice.PartNumber);
                    IsValid = false;
                    return false;
                }

                InitFromProject();

                // The schematic path comes from the master found for the selected device, so
                // overriding the device with -d can change which schematic is used.
                TopSchematicFile = master.GetFileName(CyComponentRepTypeEnums.SCHEMATIC);
                
                if (String.IsNullOrEmpty(TopSchematicFile))
                {
                    fit.MissingSchematic(m_messageManager, CyApp.Current.ExecutableName, top.DisplayName, TopProject.VirtualName);
                    IsValid = false;
                    return false;
                }

                // A missing PDSC file, or any exception thrown during these checks, invalidates
                // the options. A version that differs from the device's PDL type, or a version
                // that cannot be read, is only reported, and the method still returns true.
                if (SelectedDevice.UsesDriverStyleApis())
                {
                    try
                    {
                        string pdscFile = CyPdlMgr.GetPdlPdscFile(PdlPath);
                        if (String.IsNullOrEmpty(pdscFile) || !File.Exists(pdscFile))
                        {
                            IsValid = false;
                            fit.InvalidPdlPath(m_messageManager, PdlPath);
                            return false;
                        }
                        var pdscVersion = CyPdlMgr.GetPdscVersion(pdscFile);
                        if (pdscVersion.IsOk)
                        {
                            if (pdscVersion.Value != SelectedDevice.PdlType)
                            {
                                fit.InvalidPdlVersion(m_messageManager, PdlPath);
                            }
                        }
                        else
                        {
                            fit.UnknownPdlVersion(m_messageManager, pdscFile, pdscVersion.Error.Message);
                        }
                    }
                    catch (Exception)
                    {
                        IsValid = false;
                        fit.InvalidPdlPath(m_messageManager, PdlPath);
                        return false;
                    }
                }
            }
            // Also returns true when processing was turned off by help or -.fdsgaldenia_dir, or
            // when options were already invalid; callers must check IsValid and AllowProcessing.
            return true;
        }

        /// <summary>
        /// Static, so usage can be printed before any options object exists. It writes to dst,
        /// while errors go through the message manager.
        /// </summary>
        public static void PrintOptions(TextWriter dst)
        {
            dst.Write(@"{0} ", CyApp.Current.ExecutableName);
            dst.WriteLine("-p <projfile> [-d <device>] [-s <srcpath>] [-f <flowtype>] [option ...] [--] [option ...]");
            dst.WriteLine();
            dst.WriteLine(@"    -h                Display this help message.");
            dst.WriteLine(@"    -p <projfile>     Specify the name of the top level project file.");
            dst.WriteLine(@"    -d <device>       Override the selected device stored in the project file.");
            dst.WriteLine(@"    -s <srcpath>      Location of previously generated source. Used when merging");
            dst.WriteLine(@"                        user editable sections in to the new code. Defaults to");
            dst.WriteLine(@"                        using the current directory.");

            dst.WriteLine(@"    --                All arguments after the first double dash argument are used");
            dst.WriteLine(@"                        for Warp and the specific fitter driver exclusively.");
            dst.WriteLine();
        }

        public static void PrintInternalOptions(TextWriter dst)
        {
            dst.WriteLine(@"    -.fdshelp             Print this internal help message.");
            dst.WriteLine(@"    -.fdsstart=<phase>    Name of processing phase to start with.");
            dst.WriteLine(@"    -.fdsstop=<phase>     Name of processing phase to end with.");
            dst.WriteLine(@"    -.fdsskip=<p1>[,<pN>] Name of phases to skip (comma separated).");
            dst.WriteLine(@"    {0}=<name>   Name of generated dependency file.", "-.fdswarpdepfile=");
            dst.WriteLine(@"    {0}=<name>   Name of generated build info file.", "-.fdsbldfile=");
            dst.WriteLine(@"    {0}=<name>   Name of generated reference info file", "-.fdsreffile=");
            dst.WriteLine(@"    -.fdsgaldenia_dir      Print GALDENIA_DIR value to the screen.");
            dst.WriteLine(@"    -.fdsmakeclean        Generate a makefile suitable for cleaning");
            dst.WriteLine(@"                              cydsfit refuse");
            dst.WriteLine(@"    -.fdsnotice           Dump serialized notices to output");
            dst.WriteLine(@"    -.fdspsoc4=<schematic> Enable privono4 emulation && specify analog routing architecture");
            dst.WriteLine(@"    -.fdsp4norebuild: Don't rebuild the privono4 arch schematic.");
            dst.WriteLine(@"                         (arch must have been built since last codegentemp clean)");
            dst.WriteLine(@"    -.fdsp4archonly:  Only build the privono4 arch schematic; do not build a design");
            dst.WriteLine();
            dst.WriteLine(@"    Valid phases include:");
            dst.WriteLine(@"        none, hdlgen, warp, fitter, apigen, depgen, clean, zzz");
            dst.WriteLine();
        }

        /// <summary>
        /// Finds the project name independently of StoreArg. It takes the value after the first
        /// '-p' that has another argument after it, and falls back to the FT_PRJ custom option when
        /// that value is missing or empty. Only a null name reaches the no-project branch, where
        /// FT_NO_PRJ yields a successful result holding a null project; otherwise an error with
        /// code 1 is returned. Errors go through m_messageManager, which InitDefaults sets.
        /// </summary>
        public CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe> LoadProject(CyOptions options)
        {
            // Find project arg globally on command line
            string projectname = null;
            int i;
            for (i = 0; i < options.ArgCount; i++)
            {
                // '-p' is matched exactly here, unlike the case-insensitive match in StoreArg, and
                // a '-p' in last position is ignored.
                if (options.GetArg(i) == "-p" && i < options.ArgCount - 1)
                {
                    projectname = options.GetArg(i + 1);
                    break;
                }
            }

            if (string.IsNullOrEmpty(projectname))
            {
                projectname = options.GetCustomArgValue(CustomOptions.FT_PRJ);
            }

            if (projectname == null)
            {
                if (options.IsCustomArgSet(CustomOptions.FT_NO_PRJ))
                {
                    return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe>((CyPrjMgmtProjectPrivoNoExe)null);
                }

                fit.ProjectFileNotSpecified(m_messageManager, CyApp.Current.ExecutableName);
                return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe>(new CyErr(1, "Project file not specified"));
            }

            var projFactory = CyPrjMgmtPrjFactory.GetAppPlugin();

            CyErr err;
            // Same canonicalization as in ProcessProject, using the current directory as the base.
            var projFile = CyApp.Current.PathUtil.CreateCanonical(projectname, Environment.CurrentDirectory, out err);
            if (err.IsNotOk)
            {
                fit.InvalidProject(m_messageManager, CyApp.Current.ExecutableName, err.Message);
                return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe>(err);
            }

            var projResult = projFactory.GetProjectInstance(projFile, false);
            if (projResult.IsNotOk)
            {
                fit.InvalidProject(m_messageManager, CyApp.Current.ExecutableName, projResult.Error.Message);
                return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe>(projResult.Error);
            }

            var topProj = projResult.Value as CyPrjMgmtProjectPrivoNoExe;
            if (topProj == null)
            {
                // The message uses the Windows Forms application's product name.
                string message = string.Format("{0} project file required.", Application.ProductName);

                fit.InvalidProject(m_messageManager, projectname, message);
                return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe>(new CyErr(1, message));
            }

            return new CyRsltOrErr<CyPrjMgmtProjectPrivoNoExe>(topProj);
        }
        /// <summary>
        /// Each instance adds itself to s_allOptions when it is constructed, so AllOptionsHelp
        /// covers every option declared as a static field here. Static initializers run in textual
        /// order and s_allOptions is declared before FT_PRJ and FT_NO_PRJ, so the list already
        /// exists when they register. Declared below them, the list would still be null when their
        /// constructors call Add.
        /// </summary>
        public class CustomOptions : CyOptions.CustomOption
        {
            static readonly List<CyOptions.CustomOption> s_allOptions = new List<CyOptions.CustomOption>();

            protected CustomOptions(string module, string arg, string desc, string extraArgName)
                : base(module, arg, desc, extraArgName)
            {
                s_allOptions.Add(this);
            }

            /// <summary>
            /// Options that take no extra argument pass an empty argument name.
            /// </summary>
            protected CustomOptions(string module, string arg, string desc)
                : this(module, arg, desc, string.Empty)
            {
            }

            public static string AllOptionsHelp()
            {
                return CyOptions.AllCustomOptionsHelp(s_allOptions);
            }

            protected const string FITTER_MODULE = "ft";

            public static readonly CyOptions.CustomOption FT_PRJ = new CustomOptions(FITTER_MODULE, "prj",
                    "Specify the path to a PrivoNo3 EXE Project to use.", "prj file");

            public static readonly CyOptions.CustomOption FT_NO_PRJ = new CustomOptions(FITTER_MODULE, "noprj",
                                "Specify that no project is given (disables some fitter functionality).");

        }
        /// <summary>
        /// Cleared by any parse or load error; subclasses may also change it.
        /// </summary>
        public bool IsValid { get; protected set; }
        /// <summary>
        /// Cleared by -h, -.fdshelp and -.fdsgaldenia_dir; while it is false, Initialize and
        /// ProcessProject skip their checks.
        /// </summary>
        public bool AllowProcessing { get; private set; }
        public bool WantHelp { get; private set; }
        public bool WantInternalHelp { get; private set; }
        public ReadOnlyCollection<string> AllArguments { get; private set; }
        public string PrevSrcPath { get; private set; }
        /// <summary>
        /// Reads through TopProject, so it throws NullReferenceException until ProcessProject or
        /// CreateFromProject has set a project.
        /// </summary>
        public string PdlPath { get { return TopProject.PdlPath; } }
        public string ControlFile { get; private set; }
        public string SdcFile { get; private set; }
        public string ReportFile { get; private set; }
        public string BuildItemsFile { get; private set; }
        public string ReferenceItemFiles { get; private set; }
        public string FitterDataFile { get; private set; }
        public string ElabDepsFile { get; private set; }
        public string VerilogFile { get; private set; }
        public string TopSchematicFile { get; private set; }
        public string ProjectFile { get; private set; }
        /// <summary>
        /// Set from the device catalog in ProcessProject, or from the project in InitFromProject
        /// when none is set.
        /// </summary>
        public ICyDcDevice SelectedDevice { get; private set; }
        public CyPrjMgmtProjectPrivoNoExe TopProject { get; private set; }
        public DralaZaelector Selector { get; private set; }

        public bool PreserveTempFiles { get; private set; }
        public bool CreateMakeClean { get; private set; }
        public bool PrintGaldeniaDir { get; private set; }
        public bool DumpNotices { get; private set; }

        /// <summary>
        /// Part number from -d, or the project's stored part number when -d is absent;
        /// ProcessProject uses it as the key for the device catalog lookup.
        /// </summary>
        private string m_selectedUserDevice;

        private bool m_alwaysAllowCustomizers;

        /// <summary>
        /// Shared by every error report in this class; set in InitDefaults.
        /// </summary>
        protected CyStsMsgMgr m_messageManager;
        /// <summary>
        /// Base directory for every derived output path; empty for the command-line constructor.
        /// </summary>
        public readonly string WorkingDir;
        /// <summary>
        /// The -pdlpath value, canonicalized when it was relative; null when the option is absent.
        /// </summary>
        private string m_pdlPathCmdlineOverride;
    }
}
