/*
 * Collects a project's device, toolchain, file and folder settings into one CyIdeExportData and
 * writes it as indented XML for an external IDE, or reads such XML back with schema validation.
 * SetProject fills the shared m_fileData through SetDeviceData, SetToolchainData and
 * SetProjectData. SetProjectData then gathers linker scripts, sorts source files into build
 * folders and appends library folders and exclusion folders. Toolchains are narrowed to one per
 * generic name by GetExportToolchains, which both the toolchain and library steps use.
 * SerializeToXML writes m_fileData. DeserializeFromXML returns a fresh object through its out
 * parameter and leaves m_fileData untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using System.Xml;
using System.Xml.Schema;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Each manager starts with an empty CyIdeExportData that the Set methods fill; SetFileData
    /// swaps in a whole object, and pvt_GetFileData hands back the live instance rather than a
    /// copy.
    /// </summary>
    class CyIdeExportFileMgr
    {
        public const string CHECKSUM_TOOL_NAME = "md5.exe";
        public const string CY_COMPONENT_LIBRARY_NAME = "CyComponentLibrary.a"; 

        /// <summary>
        /// These five names become the Name of each CyIdeExportDataTool built in SetToolchainData,
        /// one per tool for every exported toolchain.
        /// </summary>
        public const string PREBUILD_TOOL = "prebuild";
        public const string POSTBUILD_TOOL = "postbuild";
        public const string ASM_TOOL = "assembler";
        public const string COMPILER_TOOL = "compiler";
        public const string LINKER_TOOL = "linker";
        /// <summary>
        /// Base name of the export XML; GetIdeXmlPath appends an optional processor suffix and
        /// ".xml".
        /// </summary>
        public const string IDEExportXMLFileName = "PrivoNoCreatorExportIDE";
        /// <summary>
        /// SetProjectData lists the two .bat names in the export folder; the .sh names are not
        /// referenced in this class.
        /// </summary>
        public const string POSTBUILD_BAT_NAME = "postbuild.bat";
        public const string PREBUILD_BAT_NAME = "prebuild.bat";
        public const string POSTBUILD_BASH_NAME = "postbuild.sh";
        public const string PREBUILD_BASH_NAME = "prebuild.sh";
        public const string MSVCP_DLL = "msvcp120.dll";
        public const string MSVCR_DLL = "msvcr120.dll";

        /// <summary>
        /// Relative root put in front of export and exclusion folder paths, so Path.Combine(".",
        /// "codegentemp") yields ".\codegentemp" on Windows.
        /// </summary>
        public static string CWD_STRING = ".";

        private CyIdeExportData m_fileData;

        public CyIdeExportFileMgr()
        {
            m_fileData = new CyIdeExportData();
        }

        /// <summary>
        /// Returns the CyErr from CyBasicPath.Combine, and xmlFile is cleared first so it is
        /// assigned on every path. The processor suffix is added only when proc is given and the
        /// project has more than one selected processor; with one processor the name is just
        /// "PrivoNoCreatorExportIDE.xml" inside the export directory.
        /// </summary>
        public static CyErr GetIdeXmlPath(CyPrjMgmtProjectPrivoNoExe project, out string xmlFile, CyDcProcessor proc = null)
        {
            xmlFile = string.Empty;
            var fileVariant = proc != null && project.SelectedProcessors.Count() > 1 ? proc.GetSerializationName() : string.Empty;

            return CyBasicPath.Combine(CyIdeUtils.GetExportDirPath(project), IDEExportXMLFileName + fileVariant + ".xml", out xmlFile);
        }

        /// <summary>
        /// Joins a sequence of arguments into one command-line string through
        /// CyProcess.MakeCommandLine; SetToolchainData uses it for the assembler, compiler and
        /// linker arguments.
        /// </summary>
        internal string OptionsString(IEnumerable<string> enumer)
        {
            return CyProcess.MakeCommandLine(enumer);
        }

        /// <summary>
        /// Each step writes its own part of m_fileData: first the device, then the toolchain list,
        /// then the project with its files and folders.
        /// </summary>
        public void SetProject(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context)
        {
            SetDeviceData(project, context);
            SetToolchainData(project, context);
            SetProjectData(project, context);
        }

        public CyIdeExportData pvt_GetFileData()
        {
            return m_fileData;
        }

        public void SetFileData(CyIdeExportData _data)
        {
            m_fileData = _data;
        }

        /// <summary>
        /// Fills m_fileData.Project with the name, path, version, type, SVD file, linker scripts,
        /// optional datasheet and every folder of files to build or exclude. Folder entries are
        /// appended in a fixed order: sorted source folders, then library folders per toolchain,
        /// then exclusion folders.
        /// </summary>
        public void SetProjectData( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context )
        {
            m_fileData.Project.Name = project.DisplayName;
            m_fileData.Project.Path = project.VirtualDirectoryName;

            //Get project version
            m_fileData.Project.Version = "Unknown";
            var bootComp = project.BootComponent;
            if (bootComp != null)
            {
                var bootCompVersion = bootComp.Version;
                // For example, a boot component with major string "3" and minor string "1" gives
                // the version "3.1"; without a boot component the version stays "Unknown".
                m_fileData.Project.Version = bootCompVersion.MajorString + "." + bootCompVersion.MinorString;
            }

            //get project type
            DralaLixProjectVariation prjType = project.BuildVariation;
            // Variations that no case matches keep UNSUPPORTED; Bootloader and Launcher both map
            // to BOOTLOADER.
            CyIDEExportProjectTypeEnum prjTypeEnum = CyIDEExportProjectTypeEnum.UNSUPPORTED;
            switch (prjType)
            {
                case DralaLixProjectVariation.Standard:
                    prjTypeEnum = CyIDEExportProjectTypeEnum.NORMAL;
                    break;
                case DralaLixProjectVariation.Bootloader:
                case DralaLixProjectVariation.Launcher:
                    prjTypeEnum = CyIDEExportProjectTypeEnum.BOOTLOADER;
                    break;
                case DralaLixProjectVariation.Loadable:
                    prjTypeEnum = CyIDEExportProjectTypeEnum.BOOTLOADABLE;
                    break;
            }

            m_fileData.Project.Type = prjTypeEnum;

            //generate SVD file
            string svdFileName = project.GetSvdFileName();
            // The SVD name is stored as returned by the project; its existence is not checked
            // here.
            m_fileData.Project.SVD_File = svdFileName;

            // Adds one linker-script entry per toolchain generic name before any folder is added.
            GetToolchainLinkerFiles(project, context);

            // Add generated datasheet.
            var datasheetName = NordaVexGenGenerator.GetOutputDatasheetName(project.DisplayName, true);
            var projectLoc = project.VirtualDirectoryName;
            var fullDatasheetLocation = Path.Combine(projectLoc, datasheetName);
            // Only the bare datasheet name is stored, and only when that file already exists in
            // the project directory.
            if (File.Exists(fullDatasheetLocation))
            {
                m_fileData.Project.Datasheet_File = datasheetName;
            }
            //gather the source and header files
            List<CyPrjMgmtFile> srcFileList = new List<CyPrjMgmtFile>(project.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false));
            // GenSrcFilesOfInterest keeps non-hidden files with the source, header, library,
            // object and linker-script extensions it lists.
            List<CyPrjMgmtFile> filteredFilesList = srcFileList.FindAll(GenSrcFilesOfInterest);

            List<CyPrjMgmtFile> customCompFileList;
            //Sorting needs to occur here after gather as there might be lots of ignored files
            SortFileLists(project, context, m_fileData.Project, filteredFilesList, out customCompFileList);

            CyPathUtil pathUtil = new CyPathUtil();

            // Only folders whose path ends with the export directory path receive these entries,
            // which are added by name with an empty toolchain whether or not the files exist on
            // disk.
            foreach (CyIdeExportDataFolder fold in m_fileData.Project.GetFolders())
            {
                if (fold.Path.EndsWith(CyIdeUtils.GetExportDirPath(project)))
                {
                    addFileInfo(project, fold, pathUtil, PREBUILD_BAT_NAME, string.Empty);
                    addFileInfo(project, fold, pathUtil, POSTBUILD_BAT_NAME, string.Empty);

                    addFileInfo(project, fold, pathUtil, CyElfToolMgr.GetElfToolExeName(project,
                        CyPdlElfHelper.CyMcuElfToolPlatform.WIN), string.Empty);

                    addFileInfo(project, fold, pathUtil, "libelf.dll", string.Empty);
                }
            }

            Guid toolchainId = context.ToolchainID;
            CyDcProcessor processor = context.Processor;
            // One entry per toolchain generic name; each library folder is built with a context
            // that keeps this processor and configuration but swaps in that toolchain's Guid.
            var exportedToolchains = GetExportToolchains(processor.Type, toolchainId);
            foreach (var toolchain in exportedToolchains.Values)
            {
                var toolContext = new CyBuildContext(toolchain.Guid, processor, context.Configuration);

                AddLibraryFolder(project, pathUtil, toolchain.GenericName, toolContext);
            }

            // Exclude the Gcc 4.4.1 and generated 8051 indirect reference folders
            AddExtraExcludeFolders(project, customCompFileList);
        }

        /// <summary>
        /// Joins the folder path and file name, converts the result into a persistent path relative
        /// to the project directory, and adds it as a BUILD file tagged with a single toolchain
        /// name; callers pass an empty string for files that belong to no toolchain.
        /// </summary>
        private void addFileInfo(CyPrjMgmtProjectPrivoNoExe project, CyIdeExportDataFolder folder, CyPathUtil util, string fileName, string toolchain)
        {
            var fileLoc = Path.Combine(folder.Path, fileName);
            fileLoc = util.CreatePersistent(fileLoc, project.VirtualDirectoryName);
            CyIdeExportDataFile file = new CyIdeExportDataFile(fileLoc, CyIDEExportFileBuildTypeEnum.BUILD, new[] { toolchain });
            folder.AddFile(file);
        }

        /// <summary>
        /// Groups the project's extra link libraries for one toolchain under ".\&lt;export
        /// dir&gt;\&lt;toolchain name&gt;", e.g. a toolchain named "Tool Chain 1" becomes the
        /// folder "Tool_Chain_1". Libraries whose path yields a component name go into a
        /// per-component subfolder; the others go into the toolchain root folder, which reaches the
        /// project only if at least one such library exists.
        /// </summary>
        private void AddLibraryFolder(CyPrjMgmtProjectPrivoNoExe project, CyPathUtil util, string toolchainName, CyBuildContext context)
        {
            // Invalid IDE slick edit path chars
            string badIdePathCharsSanitized = toolchainName.Replace(" ", "_");

            string path = Path.Combine(CWD_STRING, CyIdeUtils.GetExportDirPath(project));
            path = Path.Combine(path, badIdePathCharsSanitized);

            var exportFolder = new CyIdeExportDataFolder(path, CyIDEExportFileBuildTypeEnum.STRICT);

            // Keyed by full component folder path, so all libraries of one component share one
            // folder object, and that folder is added to the project only once.
            var nameToFolder = new CyDictionary<string, CyIdeExportDataFolder>(); // Map
            foreach (string lib in project.AdditionalLinkLibraries(context))
            {
                var curFolder = exportFolder;

                string libCompName = CyIdeUtils.GetCompNameFromLibPath(lib);
                if (!string.IsNullOrEmpty(libCompName))
                {
                    string libComponentPath = Path.Combine(path, libCompName);

                    if (nameToFolder.ContainsKey(libComponentPath))
                    {
                        curFolder = nameToFolder[libComponentPath];
                    }
                    else
                    {
                        // Create a new folder
                        curFolder = new CyIdeExportDataFolder(libComponentPath, CyIDEExportFileBuildTypeEnum.STRICT);
                        nameToFolder.Add(libComponentPath, curFolder);
                        m_fileData.Project.AddFolder(curFolder);
                    }
                }
                else
                {
                    // Component library is in default folder
                    m_fileData.Project.AddFolder(curFolder);
                }

                addFileInfo(project, curFolder, util, Path.GetFileName(lib), toolchainName);
            }
        }

        /// <summary>
        /// Appends EXCLUDE folders: fixed generated-code folders, one per processor type, every
        /// sibling of this build's generated architecture directory, and one per parent folder of
        /// component files. Component files themselves are listed as excluded under their folder.
        /// </summary>
        private void AddExtraExcludeFolders(CyPrjMgmtProjectPrivoNoExe project, List<CyPrjMgmtFile> custCompFileList)
        {
            //exclude the gcc headers and source for generated 8051 indirect reference files
            m_fileData.Project.AddFolder(new CyIdeExportDataFolder(Path.Combine(CWD_STRING, "codegentemp"), CyIDEExportFileBuildTypeEnum.EXCLUDE));
            m_fileData.Project.AddFolder(new CyIdeExportDataFolder(Path.Combine(CWD_STRING, "ARM_GCC_441"), CyIDEExportFileBuildTypeEnum.EXCLUDE));
            m_fileData.Project.AddFolder(new CyIdeExportDataFolder(Path.Combine(CWD_STRING, "ARM_GCC_473"), CyIDEExportFileBuildTypeEnum.EXCLUDE));
            m_fileData.Project.AddFolder(new CyIdeExportDataFolder(Path.Combine(CWD_STRING, "DP8051_Keil_952"), CyIDEExportFileBuildTypeEnum.EXCLUDE));

            //excluding all folders with privono designer object data, that are structure compatible
            var arch_dirs = Enum.GetValues(typeof(CyDcProcessorType));
            foreach (CyDcProcessorType pd in arch_dirs)
            {
                if (pd == CyDcProcessorType.NoTarget)
                    continue;

                string dirName = pd.ToString();
                m_fileData.Project.AddFolder(new CyIdeExportDataFolder(Path.Combine(CWD_STRING, dirName), CyIDEExportFileBuildTypeEnum.EXCLUDE));
            }

            string tempGenDirName = project.GenArchitectureDir.DirectoryName.ToString();
            string individualGenDir = project.GenArchitectureDir.ToString();
            // The generated architecture directory's parent is listed; Directory.GetDirectories
            // throws if it does not exist, and nothing in this class catches that.
            string[] dirs = Directory.GetDirectories(tempGenDirName);

            foreach (string dir in dirs)
            {
                // The match is an exact string comparison between the listed path and
                // GenArchitectureDir.ToString().
                if (dir == individualGenDir)
                {
                    // Skip this as it contains the main.c and cyapicallbacks.h
                    continue;
                }

                CyRsltOrErr<CyAbsPath> absPath = CyAbsPath.Convert(dir);
                // Directories that cannot be turned into an absolute path, or made relative to the
                // project directory, are skipped with no message.
                if (absPath.IsOk)
                {
                    CyRsltOrErr<CySysPath> sysPath = CySysPath.TryMakeRelative(absPath.Value, project.DirectoryName);
                    if (sysPath.IsOk)
                    {
                        string path = Path.Combine(CWD_STRING, sysPath.Value.ToString());
                        m_fileData.Project.AddFolder(new CyIdeExportDataFolder(path, CyIDEExportFileBuildTypeEnum.EXCLUDE));
                    }
                }
            }

            // One EXCLUDE folder per distinct parent folder canonical name; GetOrCreateEntry
            // builds it the first time that name appears.
            CyDictionary<string, CyIdeExportDataFolder> customCompFolders = new CyDictionary<string, CyIdeExportDataFolder>();

            //Add the gcc stuff to IDE data
            foreach (CyPrjMgmtFile custCompFile in custCompFileList)
            {
                // Each component file is expected to have a CyPrjMgmtFolder ancestor; a null
                // result would throw when CanonicalName is read on the next line.
                CyPrjMgmtFolder folder = (CyPrjMgmtFolder)custCompFile.FindParentOfType(typeof(CyPrjMgmtFolder));

                CyIdeExportDataFolder existingFolder = customCompFolders.GetOrCreateEntry(folder.CanonicalName.ToString(), () =>
                {
                    return new CyIdeExportDataFolder(folder.CanonicalName.ToString(), CyIDEExportFileBuildTypeEnum.EXCLUDE);
                });

                // Excluded component files carry a single empty toolchain entry, matching the
                // empty toolchain that addFileInfo uses.
                existingFolder.AddFile(new CyIdeExportDataFile(custCompFile.CalcPersistentNameString( CyPersistentFlags.WorkspaceRelativeCanonical ), CyIDEExportFileBuildTypeEnum.EXCLUDE, new List<string> { string.Empty, } ) );
            }

            foreach (var  custCompFolder in customCompFolders.Values)
            {
                 m_fileData.Project.AddFolder(custCompFolder);
            }
        }

        /// <summary>
        /// Matches on the lower-cased display name, so "Main.C" counts as ".c". Hidden files are
        /// rejected before the extension check.
        /// </summary>
        private static bool GenSrcFilesOfInterest(CyPrjMgmtFile f)
        {
            bool fileOfInterest = false;
            string l = f.DisplayName.ToLower();

            if (f.Hidden)
                fileOfInterest = false;
            else if (l.EndsWith(".c") || l.EndsWith(".h") || l.EndsWith(".s") || l.EndsWith(".asm") || l.EndsWith(".a51") || l.EndsWith(".inc") ||
                     l.EndsWith(".ld") || l.EndsWith(".scat") || l.EndsWith(".icf") || l.EndsWith(".a") || l.EndsWith(".obj") || l.EndsWith(".symbols"))
                fileOfInterest = true; //assumption, special purpose files have a specific design category if we are going to export them

            return fileOfInterest;
        }

        /// <summary>
        /// For every toolchain the processor supports, asks for its linker script. The caller's
        /// context is used for the selected toolchain; other toolchains get a context built from
        /// the workspace's current configuration. An empty script path means that toolchain has
        /// none.
        /// </summary>
        private void GetToolchainLinkerFiles(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context)
        {
            var linkScriptByToolchain = new CyDictionary<string, string>();

            CyToolchainMgr toolchainMgr = CyToolchainMgr.GetAppPlugin();
            var supportedToolchains = toolchainMgr.GetAllSupportedToolchains(context.Processor.Type);

            var origToolChainId = context.ToolchainID;
            var proc = context.Processor;
            var pathUtil = CyApp.GetCurrentApp().PathUtil;

            foreach (ICyToolChain toolChain in supportedToolchains)
            {
                CyBuildContext curContext = context;
                if (toolChain.Guid != origToolChainId)
                {
                    curContext = new CyBuildContext(toolChain.Guid, proc, project.Workspace.CurrentConfig);
                }

                string scriptPath = CyToolchainBase.GetLinkerScript(project, curContext);
                if (scriptPath.Length > 0)
                {
                    string persScriptPath = pathUtil.CreatePersistent(scriptPath, project.VirtualDirectoryName);
                    // The first script found for a generic name wins; later toolchains with the
                    // same generic name are ignored even if one of them is the selected toolchain.
                    if (!linkScriptByToolchain.ContainsKey(toolChain.GenericName))
                    {
                        linkScriptByToolchain.Add(toolChain.GenericName, persScriptPath);
                    }
                }
            }

            foreach (KeyValuePair<string, string> linkScriptInfo in linkScriptByToolchain)
            {
                CyIdeExportDataLinkerFile linkFile = new CyIdeExportDataLinkerFile(linkScriptInfo.Value, linkScriptInfo.Key);
                m_fileData.Project.AddLinkerFile(linkFile);
            }
        }

        /// <summary>
        /// Splits the filtered files three ways. Files under a component go to customCompFileList
        /// for exclusion. Generated files outside this build's architecture directory are dropped.
        /// All remaining files are grouped into one STRICT export folder per project folder.
        /// </summary>
        private void SortFileLists(CyPrjMgmtProjectPrivoNoExe privonoProj, CyBuildContext context, CyIdeExportDataProject proj, List<CyPrjMgmtFile> items, out List<CyPrjMgmtFile> customCompFileList)
        {
            CyDictionary<CyPrjMgmtFolder, CyIdeExportDataFolder> folderByFolder = new CyDictionary<CyPrjMgmtFolder, CyIdeExportDataFolder>();
            // Dictionary key shared by every file whose own folder cannot be found, so all such
            // files land in one export folder.
            CyPrjMgmtFolder canonicalIncludeFolder = new CyPrjMgmtFolder("");
            CyIdeExportDataFolder folder = null;
            var selProcType = privonoProj.SelectedDevice.MarketingSeries.MarketingFamily.LegacyName;

            customCompFileList = new List<CyPrjMgmtFile>();

            // Organize into folders
            foreach (CyPrjMgmtFile f in items)
            {
                var f_persName = f.CalcPersistentNameString(CyPersistentFlags.WorkspaceRelativeCanonical);

                //Keeping this logic because, eventually the components are going to be built in a canonical fashion
                if (f.FindParentOfType(typeof(CyPrjMgmtComponent)) != null)
                {
                    customCompFileList.Add(f);
                    continue;
                }

                // The folder is looked up by the last segment of the file's virtual directory.
                CyPrjMgmtFolder cyFolder = f.LookUp<CyPrjMgmtFolder>(Path.GetFileName(f.VirtualDirectoryName));
                string folderPath = f.VirtualDirectoryName;

                // Both checks are substring tests, so a folder path containing the generated-files
                // directory name but not GenArchitectureDir is skipped.
                if (cyFolder != null && folderPath.Contains(CyPrjMgmtResource.GeneratedFilesDirName))
                {
                    string gendir = privonoProj.GenArchitectureDir.ToString();
                    if (!folderPath.Contains(gendir))
                    {
                        continue;
                    }
                }

                if (cyFolder == null)
                    cyFolder = canonicalIncludeFolder; 

                if (folderByFolder.ContainsKey(cyFolder))
                {
                    folder = folderByFolder[cyFolder];
                }
                else
                {
                    string fullPath = string.Empty;
                    if (cyFolder.CanonicalName != null)
                    {
                        CyRsltOrErr<CyAbsPath> absPath = cyFolder.CanonicalName.GetAbsolutePath();
                        if (absPath.IsOk)
                        {
                            fullPath = absPath.Value.ToString();
                        }
                    }
                    else
                    {
                        fullPath = privonoProj.VirtualDirectoryName;
                    }

                    folder = new CyIdeExportDataFolder(fullPath, CyIDEExportFileBuildTypeEnum.STRICT);
                    folderByFolder.Add(cyFolder, folder);
                }

                if (folder != null)
                {
                    var fileToolchains = f.BuildType.Toolchains;
                    var fileProcs = f.BuildType.Processors;

                    // A file with no toolchain list is exported with an empty one.
                    if (fileToolchains == null)
                    {
                        fileToolchains = new string[] { };
                    }

                    //So here we figure out if we are including this file - check if its one of the processors we are building for
                    if (fileProcs == null || fileProcs.Contains(context.Processor.Type))
                    {
                        folder.AddFile(new CyIdeExportDataFile(f_persName, CyIDEExportFileBuildTypeEnum.BUILD, fileToolchains));
                    }
                }
            }

            // Add folders to project
            foreach (var kvp in folderByFolder)
            {
                CyPrjMgmtFolder prjMgmtFold = kvp.Key;
                folder = kvp.Value;
                if (folder != null)
                {
                    // A folder containing the generated-files directory stays STRICT only if it
                    // also has a subfolder named after the device family's LegacyName; otherwise
                    // it becomes EXCLUDE.
                    CyPrjMgmtFolder genFolder = prjMgmtFold.LookUp<CyPrjMgmtFolder>(CyPrjMgmtResource.GeneratedFilesDirName);
                    if (genFolder != null)
                    {
                        CyPrjMgmtFolder propFold = prjMgmtFold.LookUp<CyPrjMgmtFolder>(selProcType);
                        if (propFold != null)
                        {
                            folder.BuildType = CyIDEExportFileBuildTypeEnum.STRICT;
                        }
                        else
                        {
                            folder.BuildType = CyIDEExportFileBuildTypeEnum.EXCLUDE;
                        }
                    }
                    proj.AddFolder(folder);
                }
            }
        }

        /// <summary>
        /// The silicon ID is written as uppercase hex with no prefix or padding, e.g. 255 becomes
        /// "FF"; the processor is written as its enum name.
        /// </summary>
        private void SetDeviceData(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context)
        {
            var device = project.SelectedDevice;
            var processor = context.Processor.Type;
            var siliconId = device.GetSiliconID();
            m_fileData.Device = new CyIdeExportDataDevice(device.PartNumber, processor.ToString(), siliconId.ToString("X"));
        }

        /// <summary>
        /// Keeps one toolchain per generic name. The first one seen is kept unless a later one has
        /// the selected Guid, which then replaces it. For example, with A then B sharing a generic
        /// name and B selected, the result holds B. If the selected one comes first, later
        /// duplicates are skipped.
        /// </summary>
        public static CyDictionary<string, ICyToolChain> GetExportToolchains(CyDcProcessorType proc, Guid selectedToolchainId)
        {
            var toolChainSet = new CyDictionary<string, ICyToolChain>();
            CyToolchainMgr toolchainMgr = CyToolchainMgr.GetAppPlugin();
            var supportedToolchains = toolchainMgr.GetAllSupportedToolchains(proc);

            foreach (ICyToolChain toolChain in supportedToolchains)
            {
                bool preferred = toolChain.Guid == selectedToolchainId;

                if (toolChainSet.ContainsKey(toolChain.GenericName))
                {
                    if (!preferred)
                    {
                        continue;
                    }

                    toolChainSet.Remove(toolChain.GenericName);
                }

                toolChainSet.Add(toolChain.GenericName, toolChain);
            }

            return toolChainSet;
        }

        /// <summary>
        /// Builds one toolchain entry per exported toolchain, marked preferred when its Guid is the
        /// selected one. Tools are added in the order prebuild, assembler, compiler, linker,
        /// postbuild. Prebuild and postbuild always have empty executable and arguments.
        /// </summary>
        private void SetToolchainData(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context)
        {
            var toolchainId = context.ToolchainID;
            var proc = context.Processor;
            var toolChainSet = GetExportToolchains(proc.Type, toolchainId);

            foreach (ICyToolChain toolChain in toolChainSet.Values)
            {
                bool preferred = toolChain.Guid == toolchainId;
                var curContext = context;
                if (!preferred)
                {
                    // Non-selected toolchains are read with the workspace's current configuration,
                    // not the configuration in the caller's context.
                    curContext = new CyBuildContext(toolChain.Guid, proc, project.Workspace.CurrentConfig);
                }

                var toolChainSettings = project.GetToolChainSettings(curContext);
                string asmExe = "";
                string compExe = "";
                string linkExe = "";
                string asmArgs = "";
                string compArgs = "";
                string linkArgs = "";

                //win2k fails to come back with valid toolchain settings sometimes
                if (toolChainSettings != null)
                {
                    asmExe = toolChain.GetToolExeName(CyToolChainTool.ASSEMBLE);
                    asmArgs = OptionsString(toolChainSettings.GetCommandLineArgs(project, CyToolChainTool.ASSEMBLE));

                    compExe = toolChain.GetToolExeName(CyToolChainTool.COMPILE);
                    compArgs = OptionsString(toolChainSettings.GetCommandLineArgs(project, CyToolChainTool.COMPILE));

                    linkExe = toolChain.GetToolExeName(CyToolChainTool.LINK);
                    linkArgs = OptionsString(toolChainSettings.GetCommandLineArgs(project, CyToolChainTool.LINK));
                }

                CyIdeExportDataTool preBuildTool = new CyIdeExportDataTool(CyIdeExportFileMgr.PREBUILD_TOOL, "", "");
                CyIdeExportDataTool postBuildTool = new CyIdeExportDataTool(CyIdeExportFileMgr.POSTBUILD_TOOL, "", "");
                CyIdeExportDataTool asmTool = new CyIdeExportDataTool(CyIdeExportFileMgr.ASM_TOOL, asmExe, asmArgs);
                CyIdeExportDataTool compTool = new CyIdeExportDataTool(CyIdeExportFileMgr.COMPILER_TOOL, compExe, compArgs);
                CyIdeExportDataTool linkerTool = new CyIdeExportDataTool(CyIdeExportFileMgr.LINKER_TOOL, linkExe, linkArgs);
                CyIdeExportDataToolchain tc = new CyIdeExportDataToolchain(toolChain.GenericName, preferred);

                tc.AddTool(preBuildTool);
                tc.AddTool(asmTool);
                tc.AddTool(compTool);
                tc.AddTool(linkerTool);
                tc.AddTool(postBuildTool);

                m_fileData.AddToolchain(tc);
            }
        }

        /// <summary>
        /// Writes m_fileData as indented XML. Any exception from creating the file or from WriteXml
        /// is logged with its full text and turns the result into false; a file opened before the
        /// failure can be left partly written.
        /// </summary>
        public bool SerializeToXML(string filePath)
        {
            bool success = true;

            try
            {
                var settings = new XmlWriterSettings();
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(filePath, settings))
                {
                    m_fileData.WriteXml(writer, filePath);
                }
            }
            catch (Exception exc)
            {
                CyApp app = CyApp.GetCurrentApp();
                string msg = string.Format("Could not create XML writer for \"{0}\" : {1}", filePath, exc.ToString());
                app.MessageManager.WriteLine(msg);

                success = false;
            }

            return success;
        }

        /// <summary>
        /// Validates against "dtd\cyideexport.xsd" under the install location and fills a new
        /// CyIdeExportData. Opening the file and loading the schema happen outside the try, so a
        /// missing file or schema throws to the caller. Validation problems are logged and recorded
        /// but do not stop parsing, so resultData is still filled. Exceptions during parsing or
        /// ReadXml replace the error and set resultData to null.
        /// </summary>
        public CyErr DeserializeFromXML(string filePath, out CyIdeExportData resultData) 
        {
            CyErr errors = CyErr.Ok;

            CyApp app = CyApp.GetCurrentApp();
            string installPath = app.InstallLocation;
            CyPathUtil pathUtil = app.PathUtil;
            // An error from building the schema path is kept in errors, and the validation handler
            // only records a message while errors is still Ok.
            string idProgramsXsdFile = pathUtil.CreateCanonical("dtd\\cyideexport.xsd", installPath, out errors);


            resultData = new CyIdeExportData();

            using (var fs = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                XmlSchemaSet xsdSchemaSet = new XmlSchemaSet();
                xsdSchemaSet.XmlResolver = new CyXmlResolver();
                xsdSchemaSet.Add(null, idProgramsXsdFile);

                XmlReaderSettings readerSettings = new XmlReaderSettings
                {
                    IgnoreComments = true,
                    IgnoreWhitespace = true,
                    ValidationType = ValidationType.Schema,
                    Schemas = xsdSchemaSet,
                };

                // Every validation message is logged, but only the first one becomes the returned
                // CyErr; with a handler attached, validation problems do not throw.
                readerSettings.ValidationEventHandler += (object sender, System.Xml.Schema.ValidationEventArgs args) =>
                {
                    app.MessageManager.WriteLine("XML validation error in \"{0}\": {1}", filePath, args.Message);
                    if (errors.IsOk)
                    {
                        errors = new CyErr(args.Message);
                    }
                };

                try
                {
                    var xmlReader = XmlReader.Create(fs, readerSettings);

                    using (xmlReader)
                    {
                        // Read the xml data into the object
                        XmlDocument doc = new XmlDocument();
                        doc.Load(xmlReader);
                        resultData.ReadXml(doc);
                    }

                }
                catch (Exception e)
                {
                    errors = new CyErr(e);
                    resultData = null;
                }
            }

            return errors;
        }
    }
}
