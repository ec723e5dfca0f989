/*
 * Supplies the IAR ARM build behaviour: tool executable names, include paths, defines, per-file
 * compile and assemble commands, link and library commands, and parsers that turn tool output
 * lines into build notices with editor locations. Commands are queued on a CyCmdSpawner, not run
 * here. Code sharing links three members: GenerateCodeSharingExportLinkerFiles writes an
 * isymexport steering file of renamed and shown symbols, AddLinkCmds queues isymexport after the
 * link of an exporting project to produce symexport.symbols, and GetCodeSharingLinkLibs passes
 * that symbols file to the linker of an importing project. Tool directories all come from the
 * IarArmGenericPlatLoc setting.
 */
#region Using

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

#endregion

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// Generic ARM IAR toolchain.  This toolchain does not have a platform portion to it's path.
    /// The platform choice is compiler argument.
    /// </summary>
    public class CyArmIarGenericToolChain : CyCodeSharingToolchain
    {
        #region Constructors

        /// <summary>
        /// Must be used to instantiate specific ToolChain
        /// </summary>
        /// <param name="guid"></param>
        internal CyArmIarGenericToolChain(Guid guid) :
            base(GENERIC_NAME, OUTPUT_FOLDER, GENERIC_NAME, GENERIC_DESC, guid, true)
        {
        }

        /// <summary>
        /// Must be used to instantiate specific ToolChain
        /// </summary>
        protected CyArmIarGenericToolChain(string name, string outputFolder, string description, Guid guid) :
            base(name, outputFolder, GENERIC_NAME, description, guid, false)
        {
        }

        #endregion

        #region Public

        /// <summary>
        /// The internal constructor uses this as the name, the description and the base name;
        /// derived toolchains pass it only as their base name.
        /// </summary>
        public const string GENERIC_NAME = "ARM IAR Generic";
        private const string GENERIC_DESC = GENERIC_NAME;
        /// <summary>
        /// Output folder name that only the internal constructor passes to the base class.
        /// </summary>
        private const string OUTPUT_FOLDER = "ARM_IAR_Generic";

        /// <summary>
        /// GetDefines defines this with the value 1, so shared sources can test which compiler is
        /// building them.
        /// </summary>
        public const string DEFINE_IDENTIFIER = "__ICCARM__";
        
        /// <summary>
        /// Looked up in the configured bin directory by AddLinkCmds, and only when the project
        /// exports code.
        /// </summary>
        public const string ISYMEXPORT_EXE_NAME = "isymexport.exe";
        /// <summary>
        /// Written by GenerateCodeSharingExportLinkerFiles and handed to isymexport after the
        /// --edit switch.
        /// </summary>
        public const string ISYMEXPORT_STEERING_FILE = "sym_export.txt";
        /// <summary>
        /// isymexport writes this into the expanded output directory; CodeShareLinkerArgumentFile
        /// returns it, and GetCodeSharingLinkLibs locates it for importing projects.
        /// </summary>
        public const string ISYMEXPORT_OUTPUT_FILE = "symexport.symbols";
        #endregion

        #region Protected

        protected const string OBJ_COPY_EXE_NAME = "ielfdumparm.exe";
        #endregion

        #region Private

        // errors formatted: lib.c","260      Error[Pe177]: declared but never used   static const char8 g_rnm120_1Schematic_1SPIM_1_TXSTS = '\xab'
        private static readonly Regex COMPILE_ERROR = new Regex(
            "^((\"(?<" + TAG_FILE + ">.+)\",(?<" + TAG_LINE + ">[0-9]+))|((?<" + TAG_LOC + ">.+)))\\s+" +
            "Error\\[(?<" + TAG_CODE + ">.+)\\]:\\s+(?<" + TAG_MSG + ">.+)", RegexOptions.Compiled);

        // errors formatted: hw.c","253      Warning[Pe187]: externally visible object "g_rnmNew_Source_1_intr_1__LEVEL" is not declared in a header file
        private static readonly Regex COMPILE_WARNING = new Regex(
            "^((\"(?<" + TAG_FILE + ">.+)\",(?<" + TAG_LINE + ">[0-9]+))|((?<" + TAG_LOC + ">.+)))\\s+" +
            "Warning\\[(?<" + TAG_CODE + ">.+)\\]:\\s+(?<" + TAG_MSG + ">.+)", RegexOptions.Compiled);

        // error formatted: scattertxt","50      Warning[w006]: cannot resolve symbol: __start___romvect_array, copy from init failed.
        private static readonly Regex SCRIPT_ERROR = new Regex(
           "^((\"(?<" + TAG_FILE + ">.+)\",(?<" + TAG_LINE + ">[0-9]+))|((?<" + TAG_LOC + ">.+)))\\s+" +
           "Warning\\[(?<" + TAG_MSG + ">.+)\\]:\\s+(?<" + TAG_CODE + ">.+)", RegexOptions.Compiled);

        // error formatted: cydwregs.c:52:10: error[Li005]: no definition for "CY_CHIP_DIE_CORE_CSD_OFFSET" [referenced from sysdsi.o] 
        private static readonly Regex LINK_ERROR = new Regex("^(?<file>.:?[^:]+):(?<line>[0-9]+):(?<col>[0-9]*):? (?<msg>.+)", RegexOptions.Compiled);

        private const string CODE = "code";
        private const string WARNING = "warning";

        #endregion

        #region CyToolchainBase Members

        public override string DefaultBinLocation
        {
            // Fixed default install location of the IAR ARM bin directory.
            get { return @"C:\Program Files\IAR Systems\Embedded Workbench 6.5\arm\bin"; }
        }

        public override IEnumerable<CyDcProcessorType> SupportedProcessorTypes
        {
            // Iterator, so the processor types are produced lazily and in this order each time the
            // property is enumerated.
            get
            {
                yield return CyDcProcessorType.CortexM0p;
                yield return CyDcProcessorType.CortexM0;
                yield return CyDcProcessorType.CortexM3;
                yield return CyDcProcessorType.CortexM3;
                yield return CyDcProcessorType.CortexM4;
            }
        }

        public override bool IsUserVisible
        {
            get
            {
                // The toolchain is shown only when the IAR plugin has recorded that its
                // command-line argument was found.
                return CyArmIarPlugin.IarCmdLineArgFound;
            }
        }

        public override string GetMakeDepGenArgs(string outDir)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override Dictionary<string, string> GetDefines()
        {
            // A new dictionary is built on each call, so a caller can change it without affecting
            // later calls.
            return new Dictionary<string, string>()
            {
                {DEFINE_IDENTIFIER, "1"}
            };
        }

        public override IEnumerable<string> GetSystemIncludePaths()
        {
            string binDir = GetBinDirFromSettings("IarArmGenericPlatLoc", true);

            // Takes the parent of the configured bin directory and appends inc\c; for example a
            // bin directory ending in arm\bin yields the matching arm\inc\c.
            return new String[] { Path.Combine(Path.GetDirectoryName(binDir), "inc\\c") };
        }

        public override CyToolChainSettings CreateSettings(CyDcProcessor processor, string configuration)
        {
            // The settings are bound to this toolchain's Guid together with the given processor
            // and configuration.
            return new CyArmIarSettings(new CyBuildContext(Guid, processor, configuration));
        }

        public override string GetToolExeName(CyToolChainTool tool)
        {
            // Maps each tool kind to its IAR executable; any tool not listed falls through to an
            // empty name.
            switch (tool)
            {
                case CyToolChainTool.ASSEMBLE:
                    return "iasmarm.exe";
                case CyToolChainTool.COMPILE:
                    return "iccarm.exe";
                case CyToolChainTool.LIBRARY_GEN:
                    return "iarchive.exe";
                case CyToolChainTool.LINK:
                    return "ilinkarm.exe";
            }

            return string.Empty;
        }

        public override IList<string> GetToolBinDirs(CyToolChainTool tool)
        {
            // Every tool uses the same single directory from the IarArmGenericPlatLoc setting; the
            // tool argument is not consulted.
            return new String[] { GetBinDirFromSettings("IarArmGenericPlatLoc", false) };
        }

        protected override void AddFileCompileCmd(CyPrjMgmtFile file, CyBuildContext context, CyCmdSpawner spawner,
            params CyPair<string, string>[] customDefines)
        {
            // Shared compile options for this file and context; they are appended after the file
            // and output arguments built below.
            List<String> baseArgs = new List<string>(GetCompileCmdArgs(file, context));
            List<String> args = new List<string>();
            // Object file path, resolved against the owning project's virtual directory.
            string outFile = GetOutputFile(file, context, file.Project.VirtualDirectoryName);

            CyToolChainTool tool;
            // Files on the Compile property page go to iccarm with the source first; every other
            // file is treated as assembly and goes to iasmarm with -o first. Both get -o followed
            // by the object path.
            if (file.PropertyPage == CyPropertyPagesEnums.Compile)
            {
                tool = CyToolChainTool.COMPILE;
                args.Add(file.CalcPersistentNameString(CyPersistentFlags.BUILD_ENV_STRING));
                args.Add("-o");
                args.Add(outFile);
            }
            else
            {
                tool = CyToolChainTool.ASSEMBLE;
                args.Add("-o");
                args.Add(outFile);
                args.Add(file.CalcPersistentNameString(CyPersistentFlags.BUILD_ENV_STRING));
            }

            args.AddRange(baseArgs);

            // Add custom defines.
            foreach (CyPair<string, string> def in customDefines)
            {
                // Each custom define adds two arguments after the base options, e.g. the pair
                // (FOO, 2) adds -D and FOO=2.
                args.Add("-D");
                args.Add(def.First + "=" + def.Second);
            }

            spawner.AddCommand(GetToolExeName(tool), args);
        }

        protected override void AddLinkCmds(CyPrjMgmtProject proj, CyBuildContext context, CyCmdSpawner spawner,
            string outNameSuffix, int linkFileIndex, ICyEnumerable<string> files)
        {
            // linkFileIndex must be a valid index into the suffixes for this project. A project
            // that is not a PrivoNo exe is passed as null.
            string linkFileSuffix = GetOutFileSuffixes(proj as CyPrjMgmtProjectPrivoNoExe)[linkFileIndex];
            List<String> args = new List<string>();

            IEnumerable<String> linkArgs = GetLinkArgs(proj, context);

            // Updates the output .bin and .hex to match the right platform
            linkArgs = UpdateLinkerFileNamesIfNeccessary(proj, context, linkArgs, linkFileSuffix);

            // Output ELF path, with the caller's suffix applied to the executable name.
            string outFilePath = GetExeTargetPathWithSuffix(proj, context, outNameSuffix);

            // ilinkarm argument order: -o and the output path, then every object file, then the
            // linker options from GetLinkArgs.
            args.Add("-o");
            args.Add(outFilePath);
            args.AddRange(files);
            args.AddRange(linkArgs);
            
            spawner.AddCommand(GetToolExeName(CyToolChainTool.LINK), args);

            CyPrjMgmtProjectPrivoNoExe projExe = proj as CyPrjMgmtProjectPrivoNoExe;
            // Only executable projects can export code; other project types get just the link
            // command.
            if (projExe != null)
            {
                if (projExe.IsExportingCode())
                {
                    // isymexport is expected in the same configured bin directory as the compiler
                    // and linker.
                    CyAbsPath isymExportDir = CyAbsPath.Convert(GetBinDirFromSettings("IarArmGenericPlatLoc", false)).Value;
                    CyAbsPath isymExportExe = isymExportDir.Append(ISYMEXPORT_EXE_NAME).Value;
                    // The steering file is read from the project's GenArchitectureDir under the
                    // name GenerateCodeSharingExportLinkerFiles uses.
                    CyAbsPath isymExportSteeringFile = projExe.GenArchitectureDir.Append(ISYMEXPORT_STEERING_FILE).Value;
                    // The symbols file goes into the current toolchain's expanded output
                    // directory, computed with an empty suffix.
                    CyAbsPath isymExportOutputFile = CyAbsPath.Convert(projExe.GetCurrentToolchain().GetExpandedOutputDir(proj, context, String.Empty)).Value;
                    isymExportOutputFile = isymExportOutputFile.Append(ISYMEXPORT_OUTPUT_FILE).Value;
                    // Queued after the link command so it works on the ELF that link writes; the
                    // arguments are the ELF, the symbols output file, then --edit with the
                    // steering file.
                    spawner.AddCommand(isymExportExe.ToString(), new String[]
                    {
                        outFilePath, // the elf
                        isymExportOutputFile.ToString(),
                        "--edit",
                        isymExportSteeringFile.ToString()
                    });
                }
            }
        }

        public override IEnumerable<string> GetCodeSharingLinkLibs(CyPrjMgmtProject proj, CyBuildContext context)
        {
            // Only an importing executable gets a library here; any other project, or a failed
            // path lookup, yields an empty array.
            if (proj is CyPrjMgmtProjectPrivoNoExe)
            {
                if (((CyPrjMgmtProjectPrivoNoExe)proj).IsImportingCode())
                {
                    // Resolves where the exporting side's symexport.symbols lives for this
                    // project; its path is then passed to the linker like a library.
                    CyRsltOrErr<CyAbsPath> symbolExportFile = GetCodeShareLinkerFilePath((CyPrjMgmtProjectPrivoNoExe)proj, ISYMEXPORT_OUTPUT_FILE);
                    if (symbolExportFile.IsOk)
                    {
                        return new String[] { symbolExportFile.Value.ToString() };
                    }
                }
            }

            return new String[0];
        }

        public override string CodeShareLinkerArgumentFile
        {
            get
            {
                return ISYMEXPORT_OUTPUT_FILE;
            }
        }

        protected override IEnumerable<string> GetLibGenArgs(CyPrjMgmtProject proj, CyBuildContext context, string suffix,
            IEnumerable<string> filesCompiled)
        {
            List<String> args = new List<string>();

           // The library path is made persistent relative to the project's virtual directory
           // before it is used.
           string libFilePath = GetLibraryTargetFile(proj, suffix, context);
           libFilePath = CyApp.GetCurrentApp().PathUtil.CreatePersistent(libFilePath, proj.VirtualDirectoryName);

            // iarchive takes the archive path first, followed by every compiled object to put in
            // it.
            args.Add(libFilePath);
            args.AddRange(filesCompiled);

            return args;
        }

        protected override String CompilerErrorParser(string errorLine, CyPrjMgmtProject proj, out List<CyDocLoc> locs)
        {
            // Stays NONE unless the warning or error pattern matches.
            CyStsMsgType level = CyStsMsgType.NONE;

            Match errorMatch;
            locs = new List<CyDocLoc>();

            // see if this is a warning
            if ((errorMatch = COMPILE_WARNING.Match(errorLine)).Success)
            {
                // The warning pattern is tried first. Both patterns take as location either a
                // quoted file name, a comma and a line number, or any leading text, followed by
                // whitespace and Warning[code]: or Error[code]: and the message.
                level = CyStsMsgType.WARNING;
            }
            // see if this is an error
            else if ((errorMatch = COMPILE_ERROR.Match(errorLine)).Success)
            {
                level = CyStsMsgType.ERROR;
            }
            else if ((errorMatch = CyToolchainBase.EXIT_CODE_ERROR.Match(errorLine)).Success)
            {
                // A line matching the shared exit-code pattern is raised as a build error with the
                // whole line as its message and an empty location list; the level stays NONE.
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, locs, errorLine);
            }

            // Runs for every line, passing the last match tried even when none succeeded; the line
            // itself is returned unchanged.
            DisplayErrorMessage(level, errorMatch, proj, locs);
            return errorLine;
        }

        protected override string LinkerErrorParser(string errorLine, CyPrjMgmtProjectPrivoNoExe proj,
            CyBuildContext context, out List<CyDocLoc> locs)
        {
            // Script files are exported as ARM ELFs.  IAR throws an warning if there are no ARM Elfs for PC relative addressing.
            Match errorMatch = SCRIPT_ERROR.Match(errorLine);
            // Linker lines are checked in order: script pattern, then the file:line:col pattern,
            // then the generic parser.
            if (errorMatch.Success)
            {
                // The notice points at the project's linker script with line and column -1, since
                // the message carries no usable location.
                string linkerScript = GetLinkerScript(proj, context);
                bool isWarning = !String.IsNullOrEmpty(errorMatch.Groups[WARNING].Value);
                // Message text is trimmed before it goes into the notice and the status text.
                string msg = errorMatch.Groups[TAG_MSG].Value.Trim();

                CyDocLoc loc = CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(linkerScript, -1, -1));
                locs = new List<CyDocLoc>();
                locs.Add(loc);

                // Besides the notice, the text is written to the build status stream with a
                // warning format or the generic error prefix.
                CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
                if (isWarning)
                {
                    prj.BuildWarning(mgr.NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, locs, msg);
                    CyPrjMgr.BuildStsMsgWriter.Write(String.Format(CyPrjMgmtResource.WarningMsg, msg), proj, locs);
                }
                else
                {
                    prj.BuildError(mgr.NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, locs, msg);
                    CyPrjMgr.BuildStsMsgWriter.Write(CyPrjMgmtResource.GenericErrorText + ": " + msg, proj, locs);
                }

                // Script lines return an empty string, unlike the other paths, which return the
                // original line.
                return string.Empty;
            }

            if ((errorMatch = LINK_ERROR.Match(errorLine)).Success)
            {
                string filePath = errorMatch.Groups[TAG_FILE].Value;
                string strCol = errorMatch.Groups[TAG_COL].Value;
                string strLine = errorMatch.Groups[TAG_LINE].Value;
                string msg = errorMatch.Groups[TAG_MSG].Value;

                // A path that is not canonical is converted relative to the project's virtual
                // directory; if that fails, the path is kept as printed.
                if (!CyPathUtil.IsCanonical(filePath))
                {
                    // Check if it's a canonical path.
                    CyErr err;
                    string man = CyApp.GetCurrentApp().PathUtil.CreateCanonical(filePath, proj.VirtualDirectoryName, out err);

                    if (err.IsOk)
                    {
                        filePath = man;
                    }
                }

                locs = new List<CyDocLoc>();
                uint lineNum;
                if (UInt32.TryParse(strLine, out lineNum))
                {
                    uint colNum;
                    if (UInt32.TryParse(strCol, out colNum))
                    {
                        CyFileLocation1 targLoc = new CyFileLocation1(filePath, lineNum, colNum);
                        locs.Add(CyDocLoc.CreateFileEditorDocLoc(targLoc.ConvertToBase0()));
                    }
                    else
                    {
                        locs.Add(CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(filePath, (int)lineNum - 1, -1)));
                    }
                }
                else
                {
                    locs.Add(CyDocLoc.CreateFileEditorDocLoc(new CyFileLocation0(filePath, -1, -1)));
                }
                
                // since this was not launched from the build manager, we need to manual put the target in the notice
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, CyPrjMgmtProject.GetProjectId(proj), proj, locs, msg);

                // Returns the raw line, after the located build error has been raised above.
                return errorLine;
            }

            // Lines matching neither pattern go to the shared generic parser, which also fills
            // locs.
            return GenericErrorParser(errorLine, proj, out locs);
        }

        /// <summary>
        /// Writes nothing; importing projects reach the exported symbols through
        /// GetCodeSharingLinkLibs.
        /// </summary>
        public override void GenerateCodeSharingImportLinkerFiles(CyPrjMgmtProject proj, CyBuildContext context, CyAbsPath dir)
        {
        }

        public override void GenerateCodeSharingExportLinkerFiles(CyPrjMgmtProject proj, CyBuildContext context, CyAbsPath dir)
        {
            // See this link on how to generate a command file for linking
            // http://www.clear.rice.edu/elec381/ARM/manuals/IAR_linker_cmd.pdf

            CyPrjMgmtProjectPrivoNoExe exe = proj as CyPrjMgmtProjectPrivoNoExe;

            // Same file name that AddLinkCmds later passes to isymexport after --edit.
            CyAbsPath isymExportSteeringFile = dir.Append(ISYMEXPORT_STEERING_FILE).Value;
            if (exe != null)
            {
                if (exe.IsExportingCode())
                {
                    try
                    {
                        // Opened with append false, so each export overwrites any earlier steering
                        // file.
                        using (StreamWriter sw = new StreamWriter(isymExportSteeringFile.ToString(), false))
                        {
                            foreach (CyCodeSharingArchive archive in exe.GetExportedCodeShareArchives())
                            {
                                // The "rename" symbol is used to strongly export symbols i.e. export the symbol to override the source file.
                                sw.WriteLine("/*Symbols from component: " + archive.InstHierName + " */");
                                // For each build type that matches the context, writes one rename
                                // line per pair, value first then key; e.g. key NEW with value OLD
                                // gives "rename OLD as NEW".
                                foreach (KeyValuePair<CyBuildType, IDictionary<String, String>> renamedSymbols in archive.RenamedSymbols)
                                {
                                    // Only the export the symbols used for OUR static library
                                    CyBuildType currentBuildType = renamedSymbols.Key;
                                    if (CyPrjMgmtProjectPrivoNoExe.StaticLibBuildTypeMatches(currentBuildType, context))
                                    {
                                        foreach (KeyValuePair<String, String> symbolTypes in renamedSymbols.Value)
                                        {
                                            sw.WriteLine("rename " + symbolTypes.Value + " as " + symbolTypes.Key);
                                        }
                                    }
                                }

                                // Then writes a "show" line for every symbol of matching build
                                // types; entries for other build types are skipped.
                                foreach (KeyValuePair<CyBuildType, ISet<String>> kvp in archive.Symbols)
                                {
                                    CyBuildType config = kvp.Key;
                                    if (!CyPrjMgmtProjectPrivoNoExe.StaticLibBuildTypeMatches(config, context))
                                    {
                                        continue;
                                    }

                                    ISet<String> symbols = kvp.Value;
                                    foreach (String sym in symbols)
                                    {
                                        sw.WriteLine("show " + sym);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The base implementation runs whether or not a steering file was written.
            base.GenerateCodeSharingExportLinkerFiles(proj, context, dir);
        }

        #endregion
    }
}
