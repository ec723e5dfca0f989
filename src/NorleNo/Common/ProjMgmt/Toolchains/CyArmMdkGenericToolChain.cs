/*
 * Supplies a build toolchain that turns project files into compile, assemble, archive and link
 * command lines, and turns the tools' output lines into build warnings and errors.
 * AddFileCompileCmd and AddLinkCmds push commands onto a CyCmdSpawner in call order, and
 * GetLibGenArgs builds the archiver arguments. Each output line goes to one of three error
 * parsers. A parser either reports a matched linker or archiver message itself and returns an
 * empty string, drops the warning/error summary line, or passes the line on to GenericErrorParser.
 * The class also supplies preprocessor defines, include paths and environment variables for older
 * tool installs. It writes the symbol-definition and linker-argument files for projects that
 * export shared code, and returns the symbol file as a link library for projects that import it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.IDE;

namespace NorleNo.Common.ProjMgmt.Toolchains {
    /// <summary>
    /// Tool names come from GetToolExeName and their folder from the "KeilMDKArmGenericPlatLoc"
    /// setting, so subclasses that keep those overrides reuse the same executables.
    /// </summary>
    public class CyArmMdkGenericToolChain : CyCodeSharingToolchain {
        public const string GENERIC_NAME = "ARM MDK Generic";
        private const string GENERIC_DESC = "ARM MDK Generic";
        private const string OUTPUT_FOLDER = "ARM_MDK_Generic";
        /// <summary>
        /// Used as a key in GetDefines, so the defines it returns name this toolchain's compiler
        /// macro.
        /// </summary>
        public const string DEFINE_IDENTIFIER = "__ARMCC_VERSION";

        /// <summary>
        /// Environment variable names that GetEnv fills in for older installs when the process does
        /// not already define them.
        /// </summary>
        private const string ENV_BIN_DIR_4_1 = "ARMCC41BIN";
        private const string ENV_INC_DIR_4_1 = "ARMCC41INC";
        private const string ENV_LIB_DIR_4_1 = "ARMCC41LIB";

        /// <summary>
        /// Shown as the document location for matched linker messages whose code does not start
        /// with "L".
        /// </summary>
        private const string OBJCOPY_EXE = "fromelf.exe";

        /// <summary>
        /// Group 1 is the warning/error keyword and group 2 is the message, which starts with L or
        /// Q, digits, letters and a colon; for "Error: L1234E: text" group 2 is "L1234E: text".
        /// </summary>
        private static readonly Regex CUST_LINK_ERR = new Regex(@"([Ww]arning[s]?|[Ee]rror[s]?):\s*([LQ][0-9]+[a-zA-Z]+:\s*.*)", RegexOptions.Compiled);

        #region Constructors
        /// <summary>
        /// Registers under GENERIC_NAME for both the name and output display, passing true as the
        /// final base argument.
        /// </summary>
        internal CyArmMdkGenericToolChain(Guid guid)
            : base(GENERIC_NAME, OUTPUT_FOLDER, GENERIC_NAME, GENERIC_DESC, guid, true) { }
        /// <summary>
        /// For subclasses that give their own name, output folder and description; GENERIC_NAME is
        /// still passed as the third base argument and the final flag is false.
        /// </summary>
        protected CyArmMdkGenericToolChain(string name, string outputFolder, string description, Guid guid) 
            : base(name, outputFolder, GENERIC_NAME, description, guid, false) { }
        #endregion

        public override string DefaultBinLocation { get { return @"C:\Keil\ARM\ARMCC\bin"; } }
        /// <summary>
        /// Yields the two processor types in this fixed order; any other processor type is not
        /// offered.
        /// </summary>
        public override IEnumerable<CyDcProcessorType> SupportedProcessorTypes {
            get {
                yield return CyDcProcessorType.CortexM3;
                yield return CyDcProcessorType.CortexM0;
            }
        }

        #region Global C/C++/Asm Tools
        /// <summary>
        /// Arguments are ordered as base compile args, "-c" for compile-page files only, the quoted
        /// file, "-o" with the output file, then one "-D name=value" pair per custom define. A pair
        /// ("X","1") adds "-D" and "X=1".
        /// </summary>
        protected override void AddFileCompileCmd(CyPrjMgmtFile file, CyBuildContext context, CyCmdSpawner spawner, params CyPair<string, string>[] customDefines) {
            List<string> argsBase = new List<string>(GetCompileCmdArgs(file, context));
            List<string> args = new List<string>();
            string outputFile = GetOutputFile(file, context, file.Project.VirtualDirectoryName);
            string persistentName = file.CalcPersistentNameString(CyPersistentFlags.NoSlashes | CyPersistentFlags.Quoted);

            args.AddRange(argsBase);
            CyToolChainTool toolType;
            // Files on any property page other than Compile are sent to the assembler, which gets
            // no "-c".
            if (file.PropertyPage == CyPropertyPagesEnums.Compile) {
                toolType = CyToolChainTool.COMPILE;
                args.Add("-c"); //Compile Only Flag
            } else {
                toolType = CyToolChainTool.ASSEMBLE;
            }
            args.Add(persistentName);
            args.Add("-o"); 
            args.Add(outputFile);
            
            foreach (CyPair<string, string> pair in customDefines) {
                args.Add("-D");
                args.Add(pair.First + "=" + pair.Second);
            }

            spawner.AddCommand(this.GetToolExeName(toolType), args);

            //Hack to fix the listing generator duplicate file name problem
            {
                // The listing is named after the compile-file macro and is moved into the output
                // directory by a command added as cascading, right after the compile command.
                string file1 = CompileFileMacro + ".lst";
                {
                    string file2 = OutputDirMacro + Path.DirectorySeparatorChar + file1;
                    spawner.AddCommand("move", CyCmdModifier.CASCADING_COMMAND, new string[] { file1, file2 });
                }
            }
        }
        /// <summary>
        /// Command form is "-o target", then the object files, then the link arguments, with linker
        /// file names adjusted to the suffix picked by linkFileIndex.
        /// </summary>
        protected override void AddLinkCmds(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner, string outNameSuffix, int linkFileIndex, ICyEnumerable<string> files) {
            string outFileSuffix = CyToolchainBase.GetOutFileSuffixes(proj as CyPrjMgmtProjectPrivoNoExe)[linkFileIndex];
            List<string> args = new List<string>();

            IEnumerable<string> linkArgs = GetLinkArgs(proj, context);
            // Runs before the command is built so that linker files match the output suffix for
            // this link index.
            linkArgs = UpdateLinkerFileNamesIfNeccessary( proj, context, linkArgs, outFileSuffix );

            //output file name must proceed files being linked
            string targetExe = GetExeTargetPathWithSuffix(proj, context, outNameSuffix);
            args.Add("-o"); //output file flag
            args.Add(targetExe);  //target name is output name
            args.AddRange(files);
            args.AddRange(linkArgs);
            spawner.AddCommand(GetToolExeName(CyToolChainTool.LINK), args);
        }

        /// <summary>
        /// Returns the symbol-definition file as the only extra library when the project is of the
        /// expected type and imports code and its path lookup succeeds; in every other case it
        /// returns an empty array.
        /// </summary>
        public override IEnumerable<string> GetCodeSharingLinkLibs(CyPrjMgmtProject proj, CyBuildContext context) {
            CyPrjMgmtProjectPrivoNoExe uvProj = proj as CyPrjMgmtProjectPrivoNoExe;
            if (uvProj != null && uvProj.IsImportingCode()) {
                var result = GetCodeShareLinkerFilePath(uvProj, SYMDEFS_FILE_NAME);
                if (result.IsOk) {
                    return new[] { result.Value.ToString() };
                }
            }
            return new string[0];
        }

        protected override IEnumerable<string> GetLibGenArgs(CyPrjMgmtProject proj, CyBuildContext context, string suffix, IEnumerable<string> filesCompiled) {
            List<string> retVal = new List<string>();
            retVal.Add("-rs"); //Create Library w/ Symbol Table -- all build tools require this flag
            string outputLib = GetLibraryTargetFile(proj, suffix, context);
            // The library path is made persistent relative to the project's virtual directory, so
            // the command line does not carry the expanded absolute path.
            outputLib = CyApp.GetCurrentApp().PathUtil.CreatePersistent(outputLib, proj.VirtualDirectoryName);
            retVal.Add(outputLib);
            retVal.AddRange(filesCompiled);

            return retVal;
        }
        #endregion
        #region Error Parsers
        // "499 warnings, 0 errors"
        private string ARMCCErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs) {
            // Matches summary lines such as "3 warnings, 0 errors"; the count must be followed by
            // at least one space or tab and the comma must come straight after the word.
            Regex buildSummaryPattern = new Regex(@"(([0-9]+)([ \t]+)warning[s]?,([ \t]+)([0-9]+)([ \t]+)error[s]?)");
            Match m = buildSummaryPattern.Match(errorLine);
            // A summary line gives no location and no message, so it is not reported as a build
            // notice.
            if (m.Success) {
                locs = null;
                return string.Empty;
            } else {
                return this.GenericErrorParser(errorLine, proj, out locs);
            }
        }
        /// <summary>
        /// The compiler uses only the summary filter plus the generic parser, with no special
        /// handling for L/Q codes.
        /// </summary>
        protected override string CompilerErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs) {
            return ARMCCErrorParser(errorLine, proj, out locs);
        }
        /// <summary>
        /// A matched archiver line is reported here as a build warning or error plus a status
        /// message, and the empty return means the caller has nothing more to show; unmatched lines
        /// fall through to the summary and generic parsing.
        /// </summary>
        protected override string LibMgrErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs) {
            Match m = CUST_LINK_ERR.Match(errorLine);
            if (m.Success) {
                // Only the keyword captured in group 1 decides between the warning and error
                // branches.
                bool isWarning = m.Groups[1].Value.Trim().Equals("warning", StringComparison.OrdinalIgnoreCase);

                string msgText = m.Groups[2].Value.Trim();

                CyDocLoc loc = new CyDocLoc(GetToolExeName( CyToolChainTool.LIBRARY_GEN ), null, null, msgText);

                locs = new List<CyDocLoc>();
                locs.Add(loc);

                CyPrjMgr prjMgrPlugin = CyPrjMgr.GetAppPlugin();

                if (isWarning) {
                    NorleNo.Common.ProjMgmt.prj.BuildWarning(prjMgrPlugin.NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, locs, msgText);
                    CyPrjMgr.BuildStsMsgWriter.Write(string.Format(CyPrjMgmtResource.WarningMsg, msgText), proj, locs);
                } else {
                    NorleNo.Common.ProjMgmt.prj.BuildError(prjMgrPlugin.NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, locs, msgText);
                    CyPrjMgr.BuildStsMsgWriter.Write(CyPrjMgmtResource.GenericErrorText + ": " + msgText, proj, locs);
                }

                return string.Empty;
            }
            return ARMCCErrorParser(errorLine, proj, out locs);
        }

        /// <summary>
        /// Same reporting as the archiver parser, but the location differs: "L" codes point at the
        /// project's linker script with no line or column (-1, -1), other codes point at
        /// OBJCOPY_EXE.
        /// </summary>
        protected override string LinkerErrorParser(string errorLine, CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context, out List<CyDocLoc> locs) {
            Match m = CUST_LINK_ERR.Match(errorLine);
            if (m.Success) {
                CyDocLoc loc = null;
                string msgText = m.Groups[2].Value.Trim();
                if (msgText.StartsWith("L")) {
                    //use linker script for location
                    string linkerScriptPath = GetLinkerScript(proj, context);
                    loc = CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(linkerScriptPath, -1, -1));
                } else {
                    loc = new CyDocLoc(OBJCOPY_EXE, null, null, msgText);
                }

                locs = new List<CyDocLoc>();
                locs.Add(loc);

                CyPrjMgr prjMgrPlugin = CyPrjMgr.GetAppPlugin();
                // Compared case-insensitively, so "Warning" and "warnings" both take the warning
                // branch.
                if (m.Groups[1].Value.StartsWith("warning", StringComparison.OrdinalIgnoreCase)) {
                    NorleNo.Common.ProjMgmt.prj.BuildWarning(prjMgrPlugin.NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, locs, msgText);
                    CyPrjMgr.BuildStsMsgWriter.Write(string.Format(CyPrjMgmtResource.WarningMsg, msgText), proj, locs);
                } else {
                    NorleNo.Common.ProjMgmt.prj.BuildError(prjMgrPlugin.NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, locs, msgText);
                    CyPrjMgr.BuildStsMsgWriter.Write(CyPrjMgmtResource.GenericErrorText + ": " + msgText, proj, locs);
                }
                return string.Empty;
            }
            return ARMCCErrorParser(errorLine, proj, out locs);
        }
        #endregion
        #region Settings

        /// <summary>
        /// Each call makes a new settings object over a new build context built from this
        /// toolchain's Guid, processor and configuration.
        /// </summary>
        public override CyToolChainSettings CreateSettings(CyDcProcessor processor, string configuration) {
            return new CyArmMdkSettings(new CyBuildContext(this.Guid, processor, configuration));
        }
        #endregion
        /// <summary>
        /// Any tool not listed, including ones a caller might ask for, gets an empty string.
        /// </summary>
        public override string GetToolExeName(CyToolChainTool tool) {
            switch (tool) {
                case CyToolChainTool.ASSEMBLE:
                    return "armasm.exe";
                case CyToolChainTool.COMPILE:
                    return "armcc.exe";
                case CyToolChainTool.LIBRARY_GEN:
                    return "armar.exe";
                case CyToolChainTool.LINK:
                    return "armlink.exe";
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Ignores the tool and always returns a single folder, so all tools run from the same bin
        /// directory.
        /// </summary>
        public override IList<string> GetToolBinDirs(CyToolChainTool tool) {
            return new[] {
                GetBinDirFromSettings("KeilMDKArmGenericPlatLoc", false)
            };
        }

        /// <summary>
        /// Returns nothing unless the installed version counts as 4.1 or older. For a bin path
        /// "C:\X\ARMCC\bin\", the trailing separator is trimmed and the parent "C:\X\ARMCC" is
        /// used, giving "C:\X\ARMCC\RV31\INC" and "C:\X\ARMCC\RV31\LIB". Variables already set in
        /// the process environment are left out, and if the parent folder cannot be found none are
        /// returned.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, string>> GetEnv() {
            List<KeyValuePair<string, string>> tempRetval = new List<KeyValuePair<string, string>>();
            if (Is41OrOlder()) {
                char[] dirSeps = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
                
                string binPath = GetToolBinDirs(CyToolChainTool.COMPILE)[0];
                string armPath = binPath.TrimEnd(dirSeps);  									// Remove any trailing "/" or same thing on Windows/Mac
                CyErr err;
                armPath = CyPathUtil.GetDirectoryName(armPath, out err);						// Remove "Bin" at the end of the path
                if (err.IsOk) {
                    // Set the ENV to point to the folders in the MDK 4.1 & Older installations
                    if (Environment.GetEnvironmentVariable(ENV_BIN_DIR_4_1) == null) {
                        // The bin variable gets the path as read from settings, not the trimmed
                        // one.
                        tempRetval.Add(new KeyValuePair<string, string>(ENV_BIN_DIR_4_1, binPath));
                    }
                    if (Environment.GetEnvironmentVariable(ENV_INC_DIR_4_1) == null) {
                        string includeFolder = Path.Combine(armPath, @"RV31\INC");
                        tempRetval.Add(new KeyValuePair<string, string>(ENV_INC_DIR_4_1, includeFolder));
                    }

                    if (Environment.GetEnvironmentVariable(ENV_LIB_DIR_4_1) == null) {
                        string libFolder = Path.Combine(armPath, @"RV31\LIB");
                        tempRetval.Add(new KeyValuePair<string, string>(ENV_LIB_DIR_4_1, libFolder));
                    }
                }
            }
            return tempRetval;
        }
        /// <summary>
        /// A missing version counts as newer. For example, 3.x and 4.54 return true, while 4.60 and
        /// 5.0 return false.
        /// </summary>
        private bool Is41OrOlder() {
            bool retVal = false;
            CyVersion mdkVer = CyUVisionInfo.GetMDKVersion();
            if (null != mdkVer) {
                // Assuming major=4, minor=54, build=0 is the same as 4.1
                if ((mdkVer.Major < 4) || ((mdkVer.Major == 4) && (mdkVer.Minor <= 54))) {
                    retVal = true;
                }
            }
            return retVal;
        }

        public override string GetMakeDepGenArgs(string outDir) { //$(Main_CROSS_PREFIX)gcc$($(CurProcessor)_FILE_OPTIONS)-MM $< > $(Main_CYPROJECT_DIR)/$(Main_OBJECT_DIR)/%.d
            return String.Format("--mm $< > $({0})/$(<F).d -E -o $({0})/$(@F) ", outDir);
        }

        /// <summary>
        /// A new dictionary is built on every call, so callers may change it. The IRQ functions and
        /// __declspec map to empty values, so they expand to nothing.
        /// </summary>
        public override Dictionary<string, string> GetDefines() {
            return new Dictionary<string, string>
            {
            {"__enable_irq(void)", ""},
            {"__disable_irq(void)", ""},
            {"__declspec",""},
            {"__APCS_INTERWORK","1"},
            {"__arm","1"},
            {DEFINE_IDENTIFIER ,"5030076"},
            {"__arm__","1"},
            {"__CC_ARM","1"},
            {"__EDG_PTRDIFF_TYPE__","int"},
            {"__EDG_SIZE_TYPE__","unsigned int"},
            {"__EDG_VERSION__","401"},
            {"__EDG__","1"},
            {"__OPTIMISE_LEVEL","2"},
            {"__OPTIMISE_SPACE","1"},
            {"__OPT_SMALL_ASSERT","1"},
            {"__sizeof_int","4"},
            {"__sizeof_long","4"},
            {"__sizeof_ptr","4"},
            {"__SOFTFP__","1"},
            {"__STDC_HOSTED__","1"},
            {"__STDC_ISO_10646__","200607"},
            {"__STDC_VERSION__","199901L"},
            {"__STDC__","1"},
            {"__TARGET_ARCH_6S_M","1"},
            {"__TARGET_ARCH_ARM","0"},
            {"__TARGET_ARCH_THUMB","3"},
            {"__TARGET_CPU_CORTEX_M0","1"},
            {"__TARGET_FEATURE_EXTENSION_REGISTER_COUNT","0"},
            {"__TARGET_FEATURE_HALFWORD","1"},
            {"__TARGET_FEATURE_THUMB","1"},
            {"__TARGET_FPU_SOFTVFP","1"},
            {"__TARGET_PROFILE_M","1"},
            {"__thumb","1"},
            {"__thumb__","1"},
            };
        }

        /// <summary>
        /// Only macro names are added, with no values; HashSet.Add skips names the caller already
        /// has.
        /// </summary>
        public override void AddAdditionalClangDefinesForToolchain (HashSet<string> defines) {

            defines.Add ("__APCS_32__");
            defines.Add ("__ARM_32BIT_STATE");
            defines.Add ("__ARM_ACLE");
            defines.Add ("__ARM_ARCH");
            defines.Add ("__ARM_ARCH_7M__");
            defines.Add ("__ARM_ARCH_EXT_IDIV__");
            defines.Add ("__ARM_ARCH_ISA_THUMB");
            defines.Add ("__ARM_ARCH_PROFILE");
            defines.Add ("__ARM_EABI__");
            defines.Add ("__ARM_FEATURE_CLZ");
            defines.Add ("__ARM_FEATURE_IDIV");
            defines.Add ("__ARM_FEATURE_LDREX");
            defines.Add ("__ARM_FEATURE_QBIT");
            defines.Add ("__ARM_FEATURE_SAT");
            defines.Add ("__ARM_FP16_ARGS");
            defines.Add ("__ARM_FP16_FORMAT_IEEE");
            defines.Add ("__ARM_PCS");
            defines.Add ("__ARM_SIZEOF_MINIMAL_ENUM");
            defines.Add ("__ARM_SIZEOF_WCHAR_T");
            defines.Add ("__ARMEL__");
            defines.Add ("__CHAR_UNSIGNED__");
            defines.Add ("__ELF__");
            defines.Add ("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_1");
            defines.Add ("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_2");
            defines.Add ("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_4");
            defines.Add ("__GCC_HAVE_SYNC_COMPARE_AND_SWAP_8");
            defines.Add ("__THUMB_INTERWORK__");
            defines.Add ("__thumb2__");
            defines.Add ("__THUMBEL__");
        }

        /// <summary>
        /// Both folders sit beside the bin folder. For "C:\X\ARMCC\bin" they are
        /// "C:\X\ARMCC\include" and "C:\X\ARMCC\RV31\INC".
        /// </summary>
        public override IEnumerable<string> GetSystemIncludePaths() {
            string binFolder = GetBinDirFromSettings("KeilMDKArmGenericPlatLoc", true);
            return new[] {
                Path.Combine(Path.GetDirectoryName(binFolder), "include"),
                Path.Combine(Path.GetDirectoryName(binFolder), @"RV31\INC"),
            };
        }

        /// <summary>
        /// Runs the export steps only for exporting projects of the expected type, but always
        /// finishes by calling the base method. Failed writes are reported as errors without
        /// stopping the remaining steps.
        /// </summary>
        public override void GenerateCodeSharingExportLinkerFiles(CyPrjMgmtProject proj, CyBuildContext context, CyAbsPath dir) {
            var exportingProject = proj as CyPrjMgmtProjectPrivoNoExe;
            if (exportingProject != null && exportingProject.IsExportingCode()) {
                var symdefsFilePath = dir.Append(SYMDEFS_FILE_NAME).Value;
                try {
                    // Each symbol gets address zero and type T under a "#<SYMDEFS>#" header. Only
                    // symbols whose build type matches this context are written. Write failures
                    // are reported as build errors.
                    using (var writer = new StreamWriter(symdefsFilePath.ToString(), false)) {
                        writer.WriteLine("#<SYMDEFS>#");
                        foreach (var codeSharingArchive in exportingProject.GetExportedCodeShareArchives()) {
                            writer.WriteLine("#Symbols from component: " + codeSharingArchive.InstHierName);
                            foreach (var kvp in codeSharingArchive.Symbols) {
                                var buildType = kvp.Key;
                                var symbols = kvp.Value;
                                if (CyPrjMgmtProjectPrivoNoExe.StaticLibBuildTypeMatches(buildType, context)) {
                                    foreach (var symbol in symbols) {
                                        writer.WriteLine("0x00000000 T " + codeSharingArchive.GetLinkingName(buildType, symbol));
                                    }
                                }
                            }
                        }
                    }
                } catch (Exception e) {
                    bse.UnableToOpenFileForWrite(CyApp.Current.MessageManager, symdefsFilePath.ToString(), e.Message);
                }

                // The file copied into the expanded output folder comes from GenArchitectureDir,
                // not the one just written to dir, and any existing target is overwritten.
                var linkerArgFolder = CyAbsPath.Convert(GetExpandedOutputDir(proj, context, string.Empty)).Value;
                var intSymdefsFileSource = exportingProject.GenArchitectureDir.Append(SYMDEFS_FILE_NAME).Value;
                var intSymdefsFileTarget = linkerArgFolder.Append(SYMDEFS_FILE_NAME).Value;
                CyFile.Copy(intSymdefsFileSource.ToString(), intSymdefsFileTarget.ToString(), true);
                string linkerArgsPath = dir.Append(LINKER_ARGS_FILE_NAME).Value.ToString();
                try {
                    using (var writer = new StreamWriter(linkerArgsPath, false)) {
                        // All export arguments are written on one line, separated by spaces.
                        writer.WriteLine(string.Join(" ", CyArmMdkSettings.GenerateCodeSharingExportArgs(exportingProject)));
                    }
                } catch (Exception e) {
                    bse.UnableToOpenFileForWrite(CyApp.Current.MessageManager, linkerArgsPath, e.Message);
                }
            }
            base.GenerateCodeSharingExportLinkerFiles(proj, context, dir);
        }

        /// <summary>
        /// The same symbol file name serves as the linker argument file here and as the library
        /// returned to importing projects.
        /// </summary>
        public override string CodeShareLinkerArgumentFile { get { return SYMDEFS_FILE_NAME; } }
        public override string CodeShareLinkerIncludeFile { get { return LOADABLE_INCLUDE_NAME; } }
        public const string SYMDEFS_FILE_NAME = "exported_symbols.obj";
        public const string LINKER_ARGS_FILE_NAME = "linker_args.txt";
        public const string LOADABLE_INCLUDE_NAME = "cycodeshareimport.scat";
    }
}
