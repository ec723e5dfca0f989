using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.IDE.CmsisPack;

namespace NorleNo.Common.ProjMgmt.IDE.Make
{
    internal class CyMakefileWriter
    {
        private const string DESIGN = "DESIGN";
        private const string CONFIG = "CONFIG";
        private const string APP_SOURCE_FILE_NAME = "app_source";
        private const string GEN_SOURCE_FILE_NAME = "gen_source";
        private const string MAKE_FILE = "makefile";
        private const string OUTPUT_FOLDER = "output";
        private const string PREBUILD = "prebuild";
        private const string POSTBUILD = "postbuild";
        private const string ALL = "all";
        private const string GEN_SOURCE_DIR = "GEN_SOURCE_DIR";
        private const string EXPORT_TOOLCHAIN_DIR = "EXPORT_TOOLCHAIN_DIR";
        private const string OUT_DIR = "OUT_DIR";
        private const string CREATOR_DIR = "CREATOR_DIR";
        private const string TOOLCHAIN_DIR = "TOOLCHAIN_DIR";
        private const string CC = "CC";
        private const string CFLAGS = "CFLAGS";
        private const string CDEPGEN = "CDEPGEN";
        private const string LD = "LD";
        private const string LDFLAGS = "LDFLAGS";
        private const string AS = "AS";
        private const string ASFLAGS = "ASFLAGS";
        private const string AR = "AR";
        private const string ARFLAGS = "ARFLAGS";
        private const string RM = "RM";
        private const string RMFLAGS = "RMFLAGS";
        private const string DEPS = "DEPS";
        private const string APP_C_SOURCE = "APP_C_SOURCE";
        private const string APP_GNU_ASM_SOURCE = "APP_GNU_ASM_SOURCE";
        private const string APP_ASM_SOURCE = "APP_ASM_SOURCE";
        private const string APP_CAPITAL_S_ASM_SOURCE = "APP_CAPITAL_S_ASM_SOURCE";
        private const string APP_LIBS = "APP_LIBS";
        private const string GEN_C_SOURCE = "GEN_C_SOURCE";
        private const string GEN_SEP_C_SOURCE = "GEN_SEP_C_SOURCE";
        private const string GEN_ASM_SOURCE = "GEN_ASM_SOURCE";
        private const string GEN_LIBS = "GEN_LIBS";
        private const string APP_OBJECTS = "APP_OBJECTS";
        private const string GEN_OBJECTS = "GEN_OBJECTS";
        private const string GEN_SEP_OBJECTS = "GEN_SEP_OBJECTS";

        private Dictionary<CyDcProcessor, List<CyPrjMgmtFile>> m_appFilesList = new Dictionary<CyDcProcessor, List<CyPrjMgmtFile>>();
        private Dictionary<CyDcProcessor, List<CyPrjMgmtFile>> m_genFilesList = new Dictionary<CyDcProcessor, List<CyPrjMgmtFile>>();
        private IList<string> m_outNameSuffixes = new List<string>();

        public CyMakefileWriter(CyPrjMgmtProjectPrivoNoExe proj)
        {
            IllegalMakeCharacter = false;
            m_appFilesList = new Dictionary<CyDcProcessor, List<CyPrjMgmtFile>>();
            m_genFilesList = new Dictionary<CyDcProcessor, List<CyPrjMgmtFile>>();
            m_outNameSuffixes = CyToolchainBase.GetOutFileSuffixes(proj);
        }

        /// <summary>
        /// Creates the make file.
        /// </summary>
        /// <param name="sw">Input Stream</param>
        /// <param name="project">Input Project</param>
        /// <returns>The sucess of operation in CyErr format.</returns>
        internal CyErr CreateMakefile(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project)
        {
            CyErr err = CyErr.Ok;
            List<string> errMsgs = new List<string>();
            try
            {
                WriteMakeHeader(sw, project);
                WriteMakeMacros(sw, project);

                sw.WriteLine(string.Empty);
                // Write 'all' target
                WriteAllRules(sw, project);

                sw.WriteLine(string.Empty);
                WriteHexElfRules(sw, project);

                err = WriteFilesTargetSource(sw, project, m_genFilesList, project.GenArchitectureDir);
                if (err.IsNotOk)
                {
                    errMsgs.Add(err.Message);
                }

                err = WriteFilesTargetSource(sw, project, m_appFilesList, project.DirectoryName);
                if (err.IsNotOk)
                {
                    errMsgs.Add(err.Message);
                }

                //Write 'clean' target
                sw.WriteLine("clean:");
                sw.WriteLine(string.Format("\t$({0}) $({1}) $({2})", RM, RMFLAGS, OUT_DIR));

                foreach (CyDcProcessor procType in project.SelectedProcessors)
                {
                    sw.WriteLine(string.Format("-include $({0}_{1})", DEPS, procType.GetSerializationName()));
                }
            }
            catch (System.Exception ex)
            {
                errMsgs.Add(new CyErr(ex).Message);
            }

            if (errMsgs.Count != 0)
            {
                err = new CyErr(string.Join(System.Environment.NewLine, errMsgs.ToArray()));
            }

            return err;
        }

        private void WriteHexElfRules(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project)
        {
            string libSuffix = CyDcUtils.IsMxS40(project.SelectedDevice) ? "_link" : string.Empty;
            
            foreach (CyDcProcessor procType in project.SelectedProcessors)
            {
                string name = procType.GetSerializationName();

                for (int i = 0; i < m_outNameSuffixes.Count; i++)
                {
                    if (CyDcUtils.IsMxS40(project.SelectedDevice))
                    {
                        sw.WriteLine(string.Format("$({0}_{1})/$({2}){3}.hex : {4} $({0}_{1})/$({2}){3}{5}.elf {6}",
                            OUT_DIR, name, DESIGN, m_outNameSuffixes[i], PREBUILD + "_" + name, libSuffix, POSTBUILD + "_" + name));
                        sw.WriteLine(string.Format("\t{0}/{1} --sign $({2}_{3})/$({4}){5}{6}.elf --output $({2}_{3})/$({4}){5}.elf --hex $({2}_{3})/$({4}){5}.hex",
                            "Export", Path.GetFileNameWithoutExtension(CyElfToolMgr.GetElfToolExeName(project, CyPdlElfHelper.CyMcuElfToolPlatform.WIN)),
                            OUT_DIR, name, DESIGN, m_outNameSuffixes[i], libSuffix));
                    }
                    else
                    {
                        sw.WriteLine(string.Format("$({0}_{1})/$({2}){3}.hex : {4} $({0}_{1})/$({2}){3}{5}.elf",
                            OUT_DIR, name, DESIGN, m_outNameSuffixes[i], PREBUILD + "_" + name, libSuffix));
                        sw.WriteLine(string.Format("\t$({0}) $({1}_{2})/$({3}){4}.elf $({5}_{6})",
                            POSTBUILD + "_" + name, OUT_DIR, name, DESIGN, m_outNameSuffixes[i], OUT_DIR, name));
                    }
                    sw.WriteLine(string.Empty);

                    var archLib = CreateArchiveLibrary ? string.Format(" $({0}_{1})/$({2}){3}.a", OUT_DIR, name, DESIGN, m_outNameSuffixes[i]) : string.Empty;

                    sw.WriteLine(string.Format("$({0}_{1})/$({2}){7}{8}.elf : $({3}_{1}) $({4}{7}_{1}){9} $({5}_{1}) $({6}_{1})",
                        OUT_DIR, name, DESIGN, APP_OBJECTS, GEN_SEP_OBJECTS, GEN_LIBS, APP_LIBS, m_outNameSuffixes[i], libSuffix, archLib));

                    var ldFlags = m_outNameSuffixes[i] + "_" + name;
                    if (project.GetCurrentToolchain().GenericName == "ARM MDK Generic")
                    {
                        sw.WriteLine(string.Format("\t\"$({0})\" $^ -o $@ $({1}{2})",
                            LD, LDFLAGS, ldFlags));
                    }
                    else
                    {
                        sw.WriteLine(string.Format("\t\"$({0})\" -Wl,--start-group $^ -o $@ $({1}{2}) -Wl,--end-group",
                                                    LD, LDFLAGS, ldFlags));
                    }

                    sw.WriteLine(string.Empty);
                    sw.WriteLine(string.Format("$({0}_{1})/$({2}){4}.a : $({3}{4}_{1})",
                                OUT_DIR, name, DESIGN, GEN_OBJECTS, m_outNameSuffixes[i]));
                    sw.WriteLine(string.Format("\t\"$({0})\" $({1}) $@ $^",AR, ARFLAGS));
                    sw.WriteLine(string.Empty);
                }
            }

            // Merged hex rule for a single processor with two output images
            if (m_outNameSuffixes.Count == 2 && project.SelectedProcessors.Count() == 1)
            {
                string procName = project.SelectedProcessors.First().GetSerializationName();

                // create elf-tool arguments
                List<string> elfToolArgs = CyElfToolHelper.CreateElfToolMergeCmdArgs(project,
                    string.Format("$({0}_{1})/$({2})_1.elf", OUT_DIR, procName, DESIGN),
                    string.Format("$({0}_{1})/$({2})_2.elf", OUT_DIR, procName, DESIGN),
                    string.Format("$({0}_{1})/$({2}).hex", OUT_DIR, procName, DESIGN));
                sw.WriteLine(string.Format("$({0}_{1})/$({2}).hex :", OUT_DIR, procName, DESIGN));

                CyIdeExportFileMgr fileMgr = new CyIdeExportFileMgr();
                sw.WriteLine(string.Format("\t{0}/{1} {2}", "Export", "cyelftool.exe", fileMgr.OptionsString(elfToolArgs)));

                sw.WriteLine(string.Empty);
            }
        }

        private void WriteAllRules(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project)
        {
            sw.Write(string.Format("{0} :", ALL));

            string config = project.Workspace != null ? project.Workspace.CurrentConfig : "Release";
            var buildContexts = CyPrjMgr.GetSortedBuildOrder(project, config);

            // Go through procs in order
            foreach (CyBuildContext context in buildContexts)
            {
                CyDcProcessor proc = context.Processor;
                string name = proc.GetSerializationName();

                if ((m_outNameSuffixes.Count != 1 &&
                     project.BuildVariation == DralaLixProjectVariation.Loadable) ||
                    project.BuildVariation == DralaLixProjectVariation.LoadableAndBootloader)
                {
                    for (int i = 0; i < m_outNameSuffixes.Count; i++)
                    {
                        sw.Write(string.Format(" $({0}_{1})/$({2}){3}.hex", OUT_DIR, name, DESIGN, m_outNameSuffixes[i]));
                    }
                }

                sw.Write(string.Format(" $({0}_{1})/$({2}).hex", OUT_DIR, name, DESIGN));
            }

            if (project.SelectedProcessors.Count() > 1)
            {
                sw.WriteLine(string.Format(" $({0})/$({1}).hex", OUT_DIR, DESIGN));
                sw.WriteLine(string.Empty);

                WriteMulticoreCombinedHex(sw, project);
            }

            if (CyDcUtils.IsMxS40(project.SelectedDevice))
            {
                sw.WriteLine(string.Empty);
                foreach (CyDcProcessor procType in project.SelectedProcessors)
                {
                    sw.WriteLine(string.Format("{0}_{1} :", PREBUILD, procType.GetSerializationName()));
                    sw.WriteLine(string.Format("\t{0}/{1}", "Export", project.GetFileNameWithProc(procType, "prebuild.sh")));
                }
            }
            else
            {
                sw.WriteLine(string.Empty);
                sw.WriteLine(string.Format("{0}_{1} :", PREBUILD, project.SelectedProcessors.First().GetSerializationName()));
                sw.WriteLine(string.Format("\t{0}/{1}", "Export", "prebuild.sh"));
            }

            if (CyDcUtils.IsMxS40(project.SelectedDevice))
            {
                sw.WriteLine(string.Empty);
                foreach (CyDcProcessor procType in project.SelectedProcessors)
                {
                    string name = procType.GetSerializationName();
                    sw.WriteLine(POSTBUILD + "_" + name + " : ");
                }
            }
            else
            {
                sw.WriteLine(string.Empty);
                string name = project.SelectedProcessors.First().GetSerializationName();
                sw.WriteLine(string.Format("{0}_{1}= {2}/{3}",POSTBUILD,name, "Export", "postbuild.sh"));
            }
        }

        private void WriteMakeMacros(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project)
        {
            string procSerializationName;
            foreach (CyDcProcessor procType in project.SelectedProcessors)
            {
                sw.WriteLine(string.Empty);
                procSerializationName = procType.GetSerializationName();
                var dependencies = new StringBuilder(GetDepsCommands(".c.d", APP_C_SOURCE + "_" + procSerializationName, procSerializationName));
                for (int i = 0; i < m_outNameSuffixes.Count; i++)
                {
                    string suffix = m_outNameSuffixes[i] + "_" + procSerializationName;

                    sw.WriteLine(string.Format("{0}{1}= {2}{3}",
                        GEN_OBJECTS, suffix, GetDepsCommands(".o", GEN_C_SOURCE + suffix, procSerializationName),
                        GetDepsCommands(".o", GEN_ASM_SOURCE + suffix, procSerializationName)));

                    dependencies.Append(GetDepsCommands(".c.d", GEN_C_SOURCE + suffix, procSerializationName));
                    dependencies.Append(GetDepsCommands(".c.d", GEN_SEP_C_SOURCE + suffix, procSerializationName));

                    sw.WriteLine(string.Format("{0}{1}= {2}", GEN_SEP_OBJECTS, suffix,
                        GetDepsCommands(".o", GEN_SEP_C_SOURCE + suffix, procSerializationName)));
                }

                sw.WriteLine(string.Format("{0}_{1}= {2}", DEPS, procSerializationName, dependencies.ToString()));
                sw.Write(string.Format("{0}_{1}= ", APP_OBJECTS, procSerializationName));
                int cFileCount = 0;
                int asmFileCount = 0;
                foreach (CyPrjMgmtFile appProjFile in m_appFilesList[procType])
                {
                    switch (appProjFile.BuildType.FileType)
                    {
                        case CyFileType.SOURCE_C:
                            if (cFileCount == 0)
                            {
                                sw.Write(GetDepsCommands(".o", APP_C_SOURCE + "_" + procSerializationName, procSerializationName));
                            }
                            cFileCount++;
                            break;

                        case CyFileType.SOURCE_ASM:
                            if (asmFileCount == 0)
                            {
                                sw.Write(GetDepsCommands(".o", APP_ASM_SOURCE + "_" + procSerializationName, procSerializationName));
                            }
                            asmFileCount++;
                            break;
                    }
                }
                sw.WriteLine(string.Empty);
            }
        }

        private static void WriteMakeHeader(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project)
        {
            sw.WriteLine("# Generic GNU Make driver file.");

            // Config-dependent variables
            sw.WriteLine(string.Format("{0}= {1}", OUT_DIR, OUTPUT_FOLDER));
            sw.WriteLine(string.Format("{0}= {1}", CONFIG, project.Workspace.CurrentConfig.ToLowerInvariant()));

            sw.WriteLine(string.Format("{0}= {1}", GEN_SOURCE_DIR, CyPathMgr.EscapePathForMake(project.GenArchitectureDirRelative.ToString(), CyPathMgr.ESCAPE_BACKSLASH_FOR_MAKE)));
            sw.WriteLine(string.Empty);

            sw.WriteLine(string.Format("include platform_$({0}){1}", CONFIG, ".mk"));
            sw.WriteLine(string.Format("include {0}{1}", APP_SOURCE_FILE_NAME, ".mk"));
            sw.WriteLine(string.Format("include $({0})/{1}{2}", GEN_SOURCE_DIR, GEN_SOURCE_FILE_NAME, ".mk"));
        }

        private void WriteMulticoreCombinedHex(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project)
        {
            StringBuilder buildPath = new StringBuilder();
            StringBuilder mergePath = new StringBuilder();
            List<CyDcProcessorType> procTypes = new List<CyDcProcessorType>();
            Dictionary<CyDcProcessorType, List<CyDcProcessor>> procLists = new Dictionary<CyDcProcessorType, List<CyDcProcessor>>();

            foreach (CyDcProcessor proc in project.SelectedProcessors)
            {
                if (!procTypes.Contains(proc.Type))
                {
                    procTypes.Add(proc.Type);
                }

                if (!procLists.ContainsKey(proc.Type))
                {
                    procLists.Add(proc.Type, new List<CyDcProcessor>());
                }
                if (!procLists[proc.Type].Contains(proc))
                {
                    procLists[proc.Type].Add(proc);
                }
            }
            IList<CyDcProcessorType> sortedList = CyPackUtils.GetSortedList(procTypes);
            // If we are merging, we need to do in reverse order of dependency
            for (int j = sortedList.Count - 1; j >= 0; j--)
            {
                var processorsList = procLists[sortedList[j]];
                foreach (CyDcProcessor proc in processorsList)
                {
                    for (int i = 0; i < m_outNameSuffixes.Count; i++)
                    {
                        string elfPath = string.Format(" $({0}_{1})/$({2}){3}.elf", OUT_DIR, proc.GetSerializationName(), DESIGN, m_outNameSuffixes[i]);
                        string hexPath = string.Format(" $({0}_{1})/$({2}){3}.hex", OUT_DIR, proc.GetSerializationName(), DESIGN, m_outNameSuffixes[i]);

                        buildPath.Append(elfPath);
                        mergePath.Append(hexPath);
                    }
                }
            }

            sw.WriteLine(string.Format("$({0})/$({1}).hex :{2}", OUT_DIR, DESIGN, mergePath.ToString()));
            sw.WriteLine("\t{0}/{1} --merge{2} --output $({3})/$({4}).elf --hex $({3})/$({4}).hex",
                "Export", Path.GetFileNameWithoutExtension(CyElfToolMgr.GetElfToolExeName(project, CyPdlElfHelper.CyMcuElfToolPlatform.WIN)),
                buildPath, OUT_DIR, DESIGN);
        }

        private CyErr WriteFilesTargetSource(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project, Dictionary<CyDcProcessor, List<CyPrjMgmtFile>> filesDict, CyAbsPath anchor)
        {
            CyErr err = CyErr.Ok;
            List<string> errMsgs = new List<string>();
            foreach (CyDcProcessor procType in project.SelectedProcessors)
            {
                string name = procType.GetSerializationName();
                Dictionary<string, string> cSourcePath = new Dictionary<string, string>();
                Dictionary<string, string> asmSourcePath = new Dictionary<string, string>();

                foreach (CyPrjMgmtFile sourceFile in filesDict[procType])
                {
                    CyRsltOrErr<string> sourcePath = new CyRsltOrErr<string>(string.Empty);
                    sourcePath = CyMakefileWriter.GetMakeValidatedRelPath(sourceFile.CanonicalName, anchor);
                    if (sourcePath.IsOk)
                    {
                        string sourceRelDir = string.Empty;
                        if (!string.IsNullOrEmpty(sourcePath.Value) && !string.Equals(sourcePath.Value, sourceFile.DisplayName))
                        {
                            sourceRelDir = CyPathMgr.EscapePathForMake(Path.GetDirectoryName(sourcePath.Value), CyPathMgr.ESCAPE_BACKSLASH_FOR_MAKE);
                        }

                        if (object.Equals(anchor, project.GenArchitectureDir))
                        {
                            if (string.IsNullOrEmpty(sourceRelDir))
                            {
                                sourceRelDir = string.Format("$({0})", GEN_SOURCE_DIR);
                            }
                            else
                            {
                                sourceRelDir = string.Format("$({0})/{1}", GEN_SOURCE_DIR, sourceRelDir);
                            }
                        }

                        switch (sourceFile.BuildType.FileType)
                        {
                            case CyFileType.SOURCE_C:
                                if (cSourcePath.Count != 0 && cSourcePath.ContainsKey(sourceRelDir))
                                {
                                    continue;
                                }

                                WriteTargetSource(sw, sourceRelDir, sourceFile.CanonicalName.Extension, name);
                                WriteCompileCommands(sw, name);
                                sw.WriteLine(string.Empty);

                                cSourcePath.Add(sourceRelDir, sourceFile.CanonicalName.Extension);
                                break;

                            case CyFileType.SOURCE_ASM:
                                if (asmSourcePath.Count != 0 && asmSourcePath.ContainsKey(sourceRelDir))
                                {
                                    continue;
                                }

                                WriteTargetSource(sw, sourceRelDir, sourceFile.CanonicalName.Extension, name);
                                WriteAsmCommands(sw, name);
                                sw.WriteLine(string.Empty);

                                asmSourcePath.Add(sourceRelDir, sourceFile.CanonicalName.Extension);
                                break;
                        }
                    }
                    else
                    {
                        errMsgs.Add(string.Format("Could not get the relative path for the application file: {0}", sourceFile.VirtualName));
                    }
                }
            }

            if (errMsgs.Count != 0)
            {
                err = new CyErr(string.Join(System.Environment.NewLine, errMsgs.ToArray()));
            }

            return err;
        }

        /// <summary>
        /// Returns the set of characters that are not allowed in names used in a make file.
        /// </summary>
        /// <returns>The set of restricted characters.</returns>
        internal static HashSet<char> GetInvalidMakeCharacters()
        {
            return new HashSet<char>() {
                '$', '/', '\\', '%', ',',
                '[', ']', '(', ')', '{', '}',
                '!', ':', ';', '"', '\'',
                '*', '?', '<', '>', '|',
                ' ', '\t', '\b'
            };
        }

        internal static string GetMakeFile(CyPrjMgmtProjectPrivoNoExe project)
        {
            return Path.Combine(project.VirtualDirectoryName, MAKE_FILE);
        }

        internal CyErr CreatePlatformMake(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project)
        {
            CyErr err = CyErr.Ok;
            Dictionary<CyBuildContext, string> compilerOptions;
            Dictionary<CyBuildContext, string[]> linkerOptions;
            Dictionary<CyBuildContext, string> assemblerOptions;
            string compilerTool, linkerTool, assemblerTool, libGenTool, toolchainDir;
            ICyToolChain currentToolchain;

            err = GetBuildSettingsInfo(project, out compilerOptions, out linkerOptions,
                out assemblerOptions, out compilerTool, out linkerTool,
                out assemblerTool, out libGenTool, out toolchainDir, out currentToolchain);
            if (err.IsNotOk)
            {
                return err;
            }

            try
            {
                sw.WriteLine("# Macros required for the generic driver for toolchain and/or operating system.");
                sw.WriteLine(string.Empty);

                err = IsValidNameInMake(project.DisplayName);
                if (err.IsNotOk)
                {
                    err = new CyErr(err.Message + " Please rename the project if you would like to export the design to Makefile.");
                    return err;
                }
                sw.WriteLine(string.Format("{0}= {1}", DESIGN, project.DisplayName));
                
                sw.WriteLine(string.Format("{0}= {1}", CONFIG, project.Workspace.CurrentConfig.ToLowerInvariant()));
                sw.WriteLine(string.Format("{0} ?= {1}", TOOLCHAIN_DIR, toolchainDir));

                sw.WriteLine(string.Empty);
                WriteToolchainTool(sw, CC, compilerTool);

                foreach (CyBuildContext context in compilerOptions.Keys)
                {
                    sw.WriteLine(string.Empty);
                    string name = context.Processor.GetSerializationName();
                    WriteCoreOutDir(sw, name);
                    WriteCompilerFlags(sw, compilerOptions, currentToolchain, context, name);
                }

                sw.WriteLine(string.Empty);
                WriteDepGen(sw, project, currentToolchain);

                sw.WriteLine(string.Empty);
                WriteToolchainTool(sw, LD, linkerTool);
                sw.WriteLine(string.Empty);
                WriteLinkerFlags(sw, linkerOptions);


                sw.WriteLine(string.Empty);
                WriteToolchainTool(sw, AS, assemblerTool);
                sw.WriteLine(string.Empty);
                WriteAssemblerFlags(sw, assemblerOptions);


                sw.WriteLine(string.Empty);
                WriteToolchainTool(sw, AR, libGenTool);
                WriteLibGenFlags(sw, "-rs");

                sw.WriteLine(string.Empty);
                sw.WriteLine(string.Format("{0}= {1}", RM, "rm"));
                sw.WriteLine(string.Format("{0}= {1}", RMFLAGS, "-rf"));
            }
            catch (System.Exception ex)
            {
                err = new CyErr(ex);
            }

            return err;
        }

        private static void WriteLibGenFlags(StreamWriter sw, string libGenOptions)
        {
            sw.WriteLine(string.Format("{0}= {1}", ARFLAGS, libGenOptions));
        }

        private static void WriteAssemblerFlags(StreamWriter sw, Dictionary<CyBuildContext, string> assemblerOptions)
        {
            string asmOptions;
            foreach (CyBuildContext context in assemblerOptions.Keys)
            {
                if (assemblerOptions.TryGetValue(context, out asmOptions))
                {
                    sw.WriteLine(string.Format("{0}_{1}= {2}", ASFLAGS, context.Processor.GetSerializationName(), asmOptions));
                }
            }
        }

        private void WriteLinkerFlags(StreamWriter sw, Dictionary<CyBuildContext, string[]> linkerOptions)
        {
            string[] ldOptions;
            foreach (CyBuildContext context in linkerOptions.Keys)
            {
                if (linkerOptions.TryGetValue(context, out ldOptions))
                {
                    for (int i = 0; i < m_outNameSuffixes.Count; i++)
                    {
                        sw.WriteLine(string.Format("{0}{1}_{2}= {3}",
                            LDFLAGS, m_outNameSuffixes[i], context.Processor.GetSerializationName(), ldOptions[i]));
                    }
                }
            }
        }

        private static void WriteDepGen(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project, ICyToolChain currentToolchain)
        {
            string name, depGenOptions, outDir;
            foreach (CyDcProcessor procType in project.SelectedProcessors)
            {
                name = procType.GetSerializationName();
                outDir = currentToolchain.GetMakeDepGenArgs(OUT_DIR + "_" + name);
                depGenOptions = string.Format("{0} $({1}_{2})", outDir, CFLAGS, procType.GetSerializationName());
                sw.WriteLine(string.Format("{0}_{1}= {2}", CDEPGEN, name, depGenOptions));
            }
        }

        private static void WriteCoreOutDir(StreamWriter sw, string procName)
        {
            sw.WriteLine(string.Format("{0}_{1}= {2}/$({3})/{1}", OUT_DIR, procName, OUTPUT_FOLDER, CONFIG));
        }

        private static void WriteCompilerFlags(StreamWriter sw, Dictionary<CyBuildContext, string> compilerOptions, ICyToolChain currentToolchain, CyBuildContext context, string procName)
        {
            string compilerFlag;
            if (compilerOptions.TryGetValue(context, out compilerFlag))
            {
                if (currentToolchain.GenericName == "ARM MDK Generic")
                {
                    sw.WriteLine(string.Format("{0}_{1}= {2} {3}", CFLAGS, procName, "--list_dir=$(OUT_DIR_" + procName + ")", compilerFlag));
                }
                else
                {
                    sw.WriteLine(string.Format("{0}_{1}= {2}", CFLAGS, procName, compilerFlag));
                }
            }
        }

        private CyErr GetBuildSettingsInfo(CyPrjMgmtProjectPrivoNoExe project, out Dictionary<CyBuildContext, string> compilerOptions,
                                        out Dictionary<CyBuildContext, string[]> linkerOptions, out Dictionary<CyBuildContext, string> assemblerOptions,
                                        out string compilerTool, out string linkerTool, out string assemblerTool, out string libGenTool, out string toolchainDir,
                                        out ICyToolChain currentToolchain)
        {
            CyErr err = CyErr.Ok;
            compilerOptions = new Dictionary<CyBuildContext, string>();
            linkerOptions = new Dictionary<CyBuildContext, string[]>();
            assemblerOptions = new Dictionary<CyBuildContext, string>();
            compilerTool = String.Empty;
            linkerTool = String.Empty;
            assemblerTool = String.Empty;
            libGenTool = String.Empty;
            toolchainDir = String.Empty;

            currentToolchain = project.GetCurrentToolchain();
            if (currentToolchain != null)
            {
                toolchainDir = GetToolchainDir(project);
                libGenTool = Path.GetFileNameWithoutExtension(currentToolchain.GetToolExeName(CyToolChainTool.LIBRARY_GEN));
                assemblerTool = Path.GetFileNameWithoutExtension(currentToolchain.GetToolExeName(CyToolChainTool.ASSEMBLE));
                compilerTool = Path.GetFileNameWithoutExtension(currentToolchain.GetToolExeName(CyToolChainTool.COMPILE));
                linkerTool = Path.GetFileNameWithoutExtension(currentToolchain.GetToolExeName(CyToolChainTool.LINK));
            }
            else
            {
                return new CyErr("There is no toolchain to perform export to Makefile.");
            }

            List<CyBuildContext> buildContexts = GetBuildContexts(project, currentToolchain);

            CyIdeExportFileMgr fileMgr = new CyIdeExportFileMgr();
            string compilerArgsRelative;
            CyToolChainSettings toolChainSettings;
            foreach(CyBuildContext buildContext in buildContexts )
            {
                var procSerialization = buildContext.Processor.GetSerializationName();
                toolChainSettings = project.GetToolChainSettings(buildContext);
                var assemblerOpsRelative = fileMgr.OptionsString(toolChainSettings.GetCommandLineArgs(project, CyToolChainTool.ASSEMBLE));
                compilerArgsRelative = fileMgr.OptionsString(toolChainSettings.GetCommandLineArgs(project, CyToolChainTool.COMPILE));

                string[] linkerArgsRelatives = new string[m_outNameSuffixes.Count];

                compilerArgsRelative = compilerArgsRelative.Replace("${OutputDir}/${CompileFile}", string.Format(@"$(OUT_DIR_{0})/$(basename $(<F))", procSerialization));
                
                compilerArgsRelative = CyPathMgr.EscapePathForMake(compilerArgsRelative, CyPathMgr.ESCAPE_BACKSLASH_FOR_MAKE);

                for (int i = 0; i < m_outNameSuffixes.Count; i++)
                {

                    var linkerOptionsList = CyToolchainBase.UpdateLinkerFileNamesIfNeccessary(project, buildContext, toolChainSettings.GetCommandLineArgs(project, CyToolChainTool.LINK), m_outNameSuffixes[i]);
                    linkerArgsRelatives[i] = fileMgr.OptionsString(linkerOptionsList);
                    linkerArgsRelatives[i]=linkerArgsRelatives[i].Replace("${OutputDir}/${ProjectShortName}", string.Format(@"$(OUT_DIR_{0})/$(DESIGN)", procSerialization));
                    linkerArgsRelatives[i] = CyPathMgr.EscapePathForMake(linkerArgsRelatives[i], CyPathMgr.ESCAPE_BACKSLASH_FOR_MAKE);
                }

                assemblerOpsRelative = assemblerOpsRelative.Replace("${OutputDir}/${CompileFile}", string.Format(@"$(OUT_DIR_{0})/$(basename $(<F))", procSerialization));
                assemblerOpsRelative = CyPathMgr.EscapePathForMake(assemblerOpsRelative, CyPathMgr.ESCAPE_BACKSLASH_FOR_MAKE);
                compilerOptions[buildContext] = compilerArgsRelative;
                linkerOptions[buildContext] = linkerArgsRelatives;
                assemblerOptions[buildContext] = assemblerOpsRelative;
            }

            return err;
        }

        private static void WriteToolchainTool(StreamWriter sw, string toolAcr, string tool)
        {
            sw.WriteLine(string.Format("{0}_BASE= {1}", toolAcr, Path.GetFileNameWithoutExtension(tool)));
            sw.WriteLine(string.Format("{0}_PATH= $(shell which $({0}_BASE) 2>/dev/null)", toolAcr));
            sw.WriteLine(string.Format("{0}= $(if $({0}_PATH),$({0}_PATH),$({1})/$({0}_BASE))", toolAcr, TOOLCHAIN_DIR));
        }

        /// <summary>
        /// Returns the path if the user provided it in the Design-Wide Resources for Programmers, else it will
        /// return a statement asking the user to fix the Toolchain path. Makefile expects the toolchain path in Unix style.
        /// so convert the path obtained from Design-Wide Resources to a Unix like path.
        /// This can be done by using EscapePathForMake function with last argument set to false, which will escape the back slashes present in the path.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        private string GetToolchainDir(CyPrjMgmtProjectPrivoNoExe project)
        {
            IList<string> toolDirs = project.GetCurrentToolchain().GetToolBinDirs(CyToolChainTool.COMPILE);
            if (toolDirs != null && toolDirs.Count > 0 && !string.IsNullOrEmpty(toolDirs[0]))
            {
                return CyPathMgr.EscapePathForMake(toolDirs[0], CyPathMgr.ESCAPE_BACKSLASH_FOR_MAKE);
            }
            return "Please specify the path for the selected toolchain.";
        }

        internal static string GetMakeConfigFile(CyPrjMgmtProjectPrivoNoExe project)
        {
            string config = project.Workspace.CurrentConfig.ToLowerInvariant();
            return Path.Combine(project.VirtualDirectoryName, string.Concat("platform_", config, ".mk"));
        }

        private static List<CyBuildContext> GetBuildContexts(CyPrjMgmtProjectPrivoNoExe project, ICyToolChain tch)
        {
            List<CyBuildContext> contexts = new List<CyBuildContext>();
            foreach (var proc in project.SelectedProcessors)
            {
                contexts.Add(new CyBuildContext(tch.Guid, proc, project.Workspace.CurrentConfig));
            }

            return contexts;
        }

        internal CyErr CreateGenSourceMake(CyPrjMgmtProjectPrivoNoExe project, CyIDEData data)
        {
            CyErr err = CyErr.Ok;
            List<string> errMsgs = new List<string>();
            // Key: library file suffix Value: List with file names to be added to library
            Dictionary<string, List<string>> asmFilesToAddToLib = new Dictionary<string, List<string>>();
            Dictionary<string, List<CyPrjMgmtFile>> filesToAddToLib = new Dictionary<string, List<CyPrjMgmtFile>>();
            List<string> libDependencies = new List<string>();
            Dictionary<CyPrjMgmtFile, string> resolvedFileToPath = new Dictionary<CyPrjMgmtFile, string>();
            Dictionary<string, List<CyPrjMgmtFile>> sepFilesToLink = new Dictionary<string, List<CyPrjMgmtFile>>();

            string genSourceFile = Path.Combine(project.VirtualDirectoryName, "codegentemp", GEN_SOURCE_FILE_NAME + ".mk");
            try
            {
                using (StreamWriter sw = System.IO.File.CreateText(genSourceFile))
                {
                    sw.WriteLine("#This abstracts the generated source files in the design. DO NOT EDIT. This document is generated by PrivoNo Creator design builds.");
                    sw.WriteLine(string.Empty);
                    sw.WriteLine(string.Format("{0}= {1}", GEN_SOURCE_DIR, CyPathMgr.EscapePathForMake(project.GenArchitectureDirRelative.ToString(), CyPathMgr.ESCAPE_BACKSLASH_FOR_MAKE)));
                    ICyToolChain tch = project.GetCurrentToolchain();
                    var buildContexts = GetBuildContexts(project, tch);
                    foreach (CyBuildContext context in buildContexts)
                    {
                        List<CyAbsPath> pdlLibrariesToLink = new List<CyAbsPath>();
                        sw.WriteLine(string.Empty);
                        string name = context.Processor.GetSerializationName();

                        List<CyPrjMgmtFile> genFilesList = new List<CyPrjMgmtFile>();
                        List<CyPrjMgmtFile> sourceFiles = project.GetFilesByAction(context, new CyFileType[] { CyFileType.SOURCE_C, CyFileType.SOURCE_ASM });

                        // Go through library file suffixes (i.e. in PrivoNo 6 there are two - _cm0p, _cm4)
                        for (int i = 0; i < m_outNameSuffixes.Count; i++)
                        {
                            string suffix = m_outNameSuffixes[i];
                            List<CyPair<CyPrjMgmtFile, string>> libFiles = tch.GetLibraryFiles(project.Project, context, suffix, sourceFiles, out resolvedFileToPath);

                            List<CyPrjMgmtFile> libFilesList = new List<CyPrjMgmtFile>();
                            foreach (CyPair<CyPrjMgmtFile, string> libFile in libFiles)
                            {
                                libFilesList.Add(libFile.First);
                            }
                            filesToAddToLib[suffix] = libFilesList;

                            List<CyPrjMgmtFile> sepFiles = new List<CyPrjMgmtFile>();
                            foreach (CyPrjMgmtFile fileToBuild in resolvedFileToPath.Keys)
                            {
                                if (fileToBuild.BuildType.FileType == CyFileType.LIBRARY)
                                {
                                    pdlLibrariesToLink.Add(fileToBuild.CanonicalName);
                                }
                                else
                                {
                                    sepFiles.Add(fileToBuild);
                                }
                            }
                            sepFilesToLink[suffix] = sepFiles;
                        }

                        CreateArchiveLibrary = filesToAddToLib.Values.Any(list => list.Count > 0);

                        WriteGenCsource(project, errMsgs, asmFilesToAddToLib, filesToAddToLib, sw, name, genFilesList);
                        WriteAssemblySource(asmFilesToAddToLib, sw, name);

                        sw.WriteLine(string.Empty);

                        // Write C files with path resolution
                        WriteGenSepCsource(project, errMsgs, sw, name, sepFilesToLink, genFilesList); // Adds to genFilesList
                        // Write other library files, if any
                        CyPrePostBuildAction pp = new CyPrePostBuildAction(project, data);
                        libDependencies= pp.AddLibraryDependencies(project.Workspace.CurrentConfig, tch, context.Processor);

                        sw.WriteLine(string.Empty);

                        err = WriteGenLibs(project, errMsgs, libDependencies, pdlLibrariesToLink, sw, tch, name);
                        sw.WriteLine(string.Empty);
                        m_genFilesList.Add(context.Processor, genFilesList);
                    }
                }
            }
            catch (System.Exception ex)
            {
                err = new CyErr(ex);
            }

            if (errMsgs.Count != 0)
            {
                err = new CyErr(string.Join(System.Environment.NewLine, errMsgs.ToArray()));
            }

            if (err.IsOk)
            {
                // All things require updating
                string origGenMakeFile = GetMakeGenSourceFile(project);
                if (CyFile.Exists(origGenMakeFile, out err))
                {
                    var result = CyFile.Compare(origGenMakeFile, genSourceFile);
                    if (result.IsOk && result.Value) //Value is ( origGenMakeFile == genSourceFile )
                    {
                        return err;
                    }
                }

                err = CyFile.Copy(genSourceFile, origGenMakeFile, true);
            }
            return err;
        }

        private static CyErr WriteGenLibs(CyPrjMgmtProjectPrivoNoExe project, List<string> errMsgs, 
                                        List<string> genLibsToLink, List<CyAbsPath> pdlLibsToLink, StreamWriter sw, 
                                        ICyToolChain tch, string procName)
        {
            var err = CyErr.Ok;
            sw.WriteLine(string.Format("{0}_{1}=\\", GEN_LIBS, procName));
            string relPath = Path.Combine("Export", tch.GenericName.Replace(" ", "_"));
            string exportPath = Path.Combine(project.VirtualDirectoryName, relPath);
            bool exportPathExists = CyDirectory.Exists(exportPath, out err);
            if (err.IsNotOk)
            {
                errMsgs.Add(err.Message);
            }

            CyDictionary<string, CyAbsPath> libFilesInExportFolder = new CyDictionary<string, CyAbsPath>();
            if (exportPathExists)
            {
                string[] files = Directory.GetFiles(exportPath, "*.a", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    string fileName = Path.GetFileName(file);
                    libFilesInExportFolder[fileName] = CyAbsPath.Convert(file).Value;
                }

                foreach (string libFile in genLibsToLink)
                {
                    CyAbsPath libraryPath = null;
                    if (libFilesInExportFolder.Count > 0)
                    {
                        libFilesInExportFolder.TryGetValue(Path.GetFileName(libFile), out libraryPath);
                    }
                    
                    if (libraryPath != null)
                    {
                        var validPath = GetMakeValidatedRelPath(libraryPath, project.DirectoryName);
                        if (validPath.IsOk)
                        {
                            sw.Write(string.Format("\t{0}", validPath.Value));

                            if (genLibsToLink.IndexOf(libFile) < genLibsToLink.Count - 1)
                            {
                                // write last visible entry without '\' because there is a next line
                                sw.WriteLine("\\");
                            }
                            else if (pdlLibsToLink.Count == 0)
                            {
                                sw.WriteLine(string.Empty);
                            }
                            else
                            {
                                sw.WriteLine("\\");
                            }
                        }
                        else
                        {
                            errMsgs.Add(validPath.Error.Message);
                        }
                    }
                }
            }
            
            foreach (CyAbsPath libFile in pdlLibsToLink)
            {
                if (libFile != null)
                {
                    var validPath = GetMakeValidatedRelPath(libFile, project.DirectoryName);
                    if (validPath.IsOk)
                    {
                        sw.Write(string.Format("\t{0}", validPath.Value));

                        if (pdlLibsToLink.IndexOf(libFile) < pdlLibsToLink.Count - 1)
                        {
                            // write last visible entry without '\'          
                            sw.WriteLine("\\");
                        }
                        else
                        {
                            sw.WriteLine(string.Empty);
                        }
                    }
                    else
                    {
                        errMsgs.Add(validPath.Error.Message);
                    }
                }
            }
            return err;
        }

        private void WriteGenSepCsource(CyPrjMgmtProjectPrivoNoExe project, List<string> errMsgs, StreamWriter sw,
                                         string procName, Dictionary<string, List<CyPrjMgmtFile>> sepFilesToLink, List<CyPrjMgmtFile> genFilesList)
        {
            // Individual files after source directory resolution
            // Go through library file suffixes (i.e. in PrivoNo 6 there are two - _cm0p, _cm4)
            for (int i = 0; i < m_outNameSuffixes.Count; i++)
            {
                string suffix = m_outNameSuffixes[i];

                sw.WriteLine(string.Format("{0}{1}_{2}=\\", GEN_SEP_C_SOURCE, suffix, procName));
                Dictionary<CyAbsPath, CyPrjMgmtFile> dictGeneratedSources = new Dictionary<CyAbsPath, CyPrjMgmtFile>();
                foreach (var prjMgmtFile in CyPackUtils.GetGeneratedSource(project))
                {
                    dictGeneratedSources[prjMgmtFile.CanonicalName] = prjMgmtFile;
                }
                int max = sepFilesToLink[suffix].Count;
                for (int filesCounter = 0; filesCounter < max; ++filesCounter)
                {
                    CyPrjMgmtFile cFile = sepFilesToLink[suffix][filesCounter];
                    
                    if (dictGeneratedSources.ContainsKey(cFile.CanonicalName) || cFile.DisplayName.StartsWith("evreren_cfg", StringComparison.OrdinalIgnoreCase))
                    {
                        var validPath = GetMakeValidatedRelPath(cFile.CanonicalName, project.GenArchitectureDir);
                        if (validPath.IsOk)
                        {
                            sw.Write(string.Format("\t$({0})/{1}", GEN_SOURCE_DIR, validPath.Value));

                            // Write if not last entry
                            if (sepFilesToLink[suffix].IndexOf(cFile) < sepFilesToLink[suffix].Count - 1)
                            {
                                sw.WriteLine("\\");
                            }
                            else
                            {
                                sw.WriteLine(string.Empty);
                            }

                            genFilesList.Add(cFile);
                        }
                        else
                        {
                            errMsgs.Add(validPath.Error.Message);
                        }
                    }
                }
                if (i < m_outNameSuffixes.Count-1)
                {
                sw.WriteLine(string.Empty);
                }
            }
        }

        private void WriteAssemblySource(Dictionary<string, List<string>> asmFilesToAddToLib, StreamWriter sw, string procName)
        {
            // Go through library file suffixes (i.e. in PrivoNo 6 there are two - _cm0p, _cm4)
            for (int i = 0; i < m_outNameSuffixes.Count; i++)
            {
                string suffix = m_outNameSuffixes[i];

                sw.WriteLine(string.Format("{0}{1}_{2}=\\", GEN_ASM_SOURCE, suffix, procName));
                for (int j = 0; j < asmFilesToAddToLib[suffix].Count; ++j)
                {
                    string srcPath = asmFilesToAddToLib[suffix][j];
                    sw.Write(string.Format("\t$({0})/{1}", GEN_SOURCE_DIR, srcPath));
                    // Write if not last entry
                    if (asmFilesToAddToLib[suffix].IndexOf(srcPath) < asmFilesToAddToLib[suffix].Count - 1)
                    {
                        sw.WriteLine("\\");
                    }
                    else
                    {
                        sw.WriteLine(string.Empty);
                    }
                }

                if (i < m_outNameSuffixes.Count - 1)
                {
                    sw.WriteLine(string.Empty);
                }
            }
        }

        private void WriteGenCsource(CyPrjMgmtProjectPrivoNoExe project, List<string> errMsgs, 
                                    Dictionary<string, List<string>> asmFilesToAddToLib, Dictionary<string, List<CyPrjMgmtFile>> filesToAddToLib,
                                    StreamWriter sw, string procName, List<CyPrjMgmtFile> genFilesList)
        {
            for (int i = 0; i < m_outNameSuffixes.Count; i++)
            {
                string suffix = m_outNameSuffixes[i];
                
                // Assembly files are collected here and written by the assembly writer
                var asmFiles = new List<string>();

                sw.WriteLine(string.Format("{0}{1}_{2}=\\", GEN_C_SOURCE, suffix, procName));
                for (int j = 0; j < filesToAddToLib[suffix].Count; ++j)
                {
                    var validPath = GetMakeValidatedRelPath(filesToAddToLib[suffix][j].CanonicalName, project.GenArchitectureDir);

                    if (validPath.IsOk)
                    {
                        if (filesToAddToLib[suffix][j].PropertyPage == CyPropertyPagesEnums.Asm && !asmFiles.Contains(validPath.Value))
                        {
                            asmFiles.Add(validPath.Value);
                        }
                        else
                        {
                            sw.Write(string.Format("\t$({0})/{1}", GEN_SOURCE_DIR, validPath.Value));

                            // Continue the list unless no non-assembly entry follows
                            if (filesToAddToLib[suffix].Skip(j + 1).Any(f => f.PropertyPage != CyPropertyPagesEnums.Asm))
                            {
                                sw.WriteLine("\\");
                            }
                            else
                            {
                                sw.WriteLine(string.Empty);
                            }
                        }

                        genFilesList.Add(filesToAddToLib[suffix][j]);
                    }
                    else
                    {
                        errMsgs.Add(validPath.Error.Message);
                    }
                }
                sw.WriteLine(string.Empty);

                // Set the new asmFilesToAddToLib for the assembly writer
                asmFilesToAddToLib[suffix] = asmFiles;
            }
        }

        internal CyBuildStatus ReGenerateMakeGenSource(CyPrjMgmtProjectPrivoNoExe project, CyIDEData data)
        {
            CyBuildStatus status = CyBuildStatus.Succeeded;
            var result = CreateGenSourceMake(project, data);

            if (result.IsNotOk)
            {
                status = CyBuildStatus.Skipped;
                var msg = CyPrjMgr.GetAppPlugin().NoticeSet.MsgMgr;
                msg.Write("The gen_source file associated with the previously exported Makefile is not up to date.");
                NorleNo.Common.ProjMgmt.prj.BuildWarning(CyPrjMgr.GetAppPlugin().NoticeSet, project.ProjectID, null, new CyDocLoc[] { }, result.Message);
            }

            return status;
        }

        internal static string GetMakeGenSourceFile(CyPrjMgmtProjectPrivoNoExe project)
        {
            return Path.Combine(project.GenArchitectureDir.ToString(), GEN_SOURCE_FILE_NAME + ".mk");
        }

        internal CyErr CreateAppSourceMake(StreamWriter sw, CyPrjMgmtProjectPrivoNoExe project, CyIDEData data)
        {
            CyErr err = CyErr.Ok;
            List<string> errMsgs = new List<string>();

            List<CyPrjMgmtFile> prjItems = CyIDEExportManager.GetAppPrjItems(project, project.GetCurrentToolchain());

            try
            {
                sw.WriteLine("#This abstracts the application source files selected by the user.");
                sw.WriteLine(string.Empty);

                foreach (CyDcProcessor procType in project.SelectedProcessors)
                {
                    string name = procType.GetSerializationName();
                    List<string> cSourcePath = new List<string>();
                    List<string> asmSourcePath = new List<string>();
                    List<string> libFilesPath = new List<string>();
                    List<CyPrjMgmtFile> appFilesList = new List<CyPrjMgmtFile>();

                    // get list of application source files.
                    foreach (CyPrjMgmtFile prjMgmtFile in prjItems)
                    {
                        if (data.AppFiles.Contains(prjMgmtFile.VirtualName) && prjMgmtFile.BuildType.IsValidFor(procType))
                        {
                            appFilesList.Add(prjMgmtFile);
                        }
                    }

                    // Write C files
                    foreach (CyPrjMgmtFile prjMgmtFile in appFilesList)
                    {
                        var appFilePath = GetMakeValidatedRelPath(prjMgmtFile.CanonicalName, project.DirectoryName);
                        if (appFilePath.IsOk)
                        {
                            switch (prjMgmtFile.BuildType.FileType)
                            {
                                case CyFileType.SOURCE_C:
                                    cSourcePath.Add(appFilePath.Value);
                                    break;

                                case CyFileType.SOURCE_ASM:
                                    asmSourcePath.Add(appFilePath.Value);
                                    break;

                                case CyFileType.LIBRARY:
                                    libFilesPath.Add(appFilePath.Value);
                                    break;
                            }
                        }
                        else
                        {
                            errMsgs.Add(appFilePath.Error.Message);
                        }
                    }
                    // Write C file entries.
                    sw.WriteLine(string.Format("{0}_{1}=\\", APP_C_SOURCE, name));
                    WriteAppFiles(sw, cSourcePath);
                    sw.WriteLine(string.Empty);

                    // Write ASM file entries.
                    sw.WriteLine(string.Format("{0}_{1}=\\", APP_ASM_SOURCE, name));
                    WriteAppFiles(sw, asmSourcePath);
                    sw.WriteLine(string.Empty);


                    sw.WriteLine(string.Format("{0}_{1}=\\", APP_LIBS, name));
                    WriteAppFiles(sw, libFilesPath);
                    sw.WriteLine(string.Empty);

                    m_appFilesList[procType] = appFilesList;
                }
            }
            catch (System.Exception ex)
            {
                errMsgs.Add(new CyErr(ex).Message);
            }

            if (errMsgs.Count != 0)
            {
                err = new CyErr(string.Join(System.Environment.NewLine, errMsgs.ToArray()));
            }

            return err;
        }

        private static void WriteAppFiles(StreamWriter sw, List<string> appFilesPaths)
        {
            foreach (string appFile in appFilesPaths)
            {
                sw.Write(string.Format("\t{0}", appFile));
                if (appFilesPaths.IndexOf(appFile) < appFilesPaths.Count - 1)
                {
                    // write last visible entry without '\' because there is a next line
                    sw.WriteLine("\\");
                }
                else
                {
                    sw.WriteLine(string.Empty);
                }
            }
        }

        internal static string GetMakeAppSourceFile(CyPrjMgmtProjectPrivoNoExe project)
        {
            return Path.Combine(project.VirtualDirectoryName, APP_SOURCE_FILE_NAME + ".mk");
        }

        private static void WriteTargetSource(StreamWriter sw, string sourcePath, string sourceExt, string procName)
        {
            if (!string.IsNullOrEmpty(sourcePath))
            {
                sw.WriteLine(string.Format("$({0}_{1})/%.o : {2}/%{3}", OUT_DIR, procName, sourcePath, sourceExt));
            }
            else
            {
                sw.WriteLine(string.Format("$({0}_{1})/%.o : %{2}", OUT_DIR, procName, sourceExt));
            }
        }

        private static void WriteAsmCommands(StreamWriter sw, string procName)
        {
            sw.WriteLine(string.Format("\t@mkdir -p $({0}_{1})", OUT_DIR, procName));
            sw.WriteLine(string.Format("\t\"$({0})\" $({1}_{2}) $< -o $@", AS, ASFLAGS, procName));
        }

        private static void WriteCompileCommands(StreamWriter sw, string procName)
        {
            sw.WriteLine(string.Format("\t@mkdir -p $({0}_{1})", OUT_DIR, procName));
            sw.WriteLine(string.Format("\t@\"$({0})\" $({1}_{2})", CC, CDEPGEN, procName));
            sw.WriteLine(string.Format("\t\"$({0})\" -c $({1}_{2}) $< -o $@", CC, CFLAGS, procName));
        }

        private static string GetDepsCommands(string targetExt, string sourceName, string procName)
        {
            return string.Format("$(addprefix $({0}_{1})/,$(notdir $(addsuffix {2},$(basename $({3}))))) ", OUT_DIR, procName, targetExt, sourceName);
        }

        /// <summary>
        /// Takes the given path and verifies whether it is valid for use with
        /// GMake on the file system, and returns a validated path.
        /// More specifically, each object in the given relative path is
        /// checked for whether it contains a character that is not allowed in GMake,
        /// as tested by IsValidNameInMake ().
        /// </summary>
        /// <param name="path">The relative path with the operating system's path separator delimiting objects in the path.</param>
        /// The returned path, if it is valid, is the normalized form of the given one.
        static CyRsltOrErr<string> ValidatePathInMake(string path)
        {
            CyErr err = CyErr.Ok;

            string normPath = CyPath.GetNormalizedPath(path, Path.DirectorySeparatorChar, true);
            var sep = Path.DirectorySeparatorChar;

           err = CyPath.VerifyNormalizedPath(normPath, sep);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<string>(err);
            }
            
            string fileName = Path.GetFileNameWithoutExtension(normPath);

            err = IsValidNameInMake(fileName);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<string>(err);
            }

            string directory = Path.GetDirectoryName(normPath);
            if (!string.IsNullOrEmpty(directory))
            {
                var paths = directory.Split(new char[] { sep }, StringSplitOptions.None);
                foreach (string p in paths)
                {
                   err = IsValidNameInMake(p);
                   if (err.IsNotOk)
                   {
                       return new CyRsltOrErr<string>(err);
                   }
                }
            }


            return new CyRsltOrErr<string>(normPath);
        }

        private static CyErr IsValidNameInMake(string name)
        {
            CyErr err = CyPath.VerifyGivenPath(name);
            if (err.IsNotOk)
            {
                return new CyErr("Illegal name: {0}", err.Message);
            }

            foreach (char fsChar in name)
            {
                if (GetInvalidMakeCharacters().Contains(fsChar))
                {
                    IllegalMakeCharacter = true;
                    return new CyErr(string.Format(@"At least one illegal character for Makefile appears in the name: ""{0}"".", name));
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Takes the given path and verifies whether it is valid for use with
        /// Gmake on the file system, and returns a validated relative path.
        /// More specifically, each object in the given canonical path is
        /// checked for whether it contains a character that is not allowed in Gmake,
        /// as tested by IsValidNameInMake().  Before the validation
        /// is performed, however, a relative path is taken against the given anchor.
        /// If the path is invalid, an error is returned.
        /// </summary>
        /// <param name="canonicalPath">The absolute path whose validation is desired.</param>
        /// <param name="anchor">
        /// The path within which the canonical path must reside.
        /// </param>
        /// The returned relative path, if it is valid, is the same one as the
        /// canonical path, but escaped for use in a makefile.
        private static CyRsltOrErr<string> GetMakeValidatedRelPath(CyAbsPath canonicalPath, CyAbsPath anchor)
        {
            var sysPath = CySysPath.TryMakeRelative(canonicalPath, anchor);
            CyRsltOrErr<string> rsltOrErr = null;
            rsltOrErr = ValidatePathInMake(sysPath.Value.ToString());
            if (rsltOrErr.Error.IsOk)
            {
                return new CyRsltOrErr<string>(CyPathMgr.EscapePathForMake(rsltOrErr.Value, CyPathMgr.ESCAPE_BACKSLASH_FOR_MAKE));
            }
            else
            {
                return new CyRsltOrErr<string>(new CyErr(rsltOrErr.Error.Message + string.Format(" This happens in path: {0}.", canonicalPath)));
            }
        }

        internal static bool IllegalMakeCharacter { get; private set; }
        private bool CreateArchiveLibrary { get; set; }
    }
}
