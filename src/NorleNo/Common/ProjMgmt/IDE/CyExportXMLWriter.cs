/*
 * Gathers the files, linker files and export settings that a derived writer needs to produce an
 * IDE export XML file, and checks the written file against a schema. Initialize reads the export
 * description found through CyIdeExportFileMgr and works out the output file path. It then builds
 * a map from persistent project paths to exported files and sorts generated and application files
 * into named groups stored in Files. Derived writers call the base WriteExportXMLFile first and
 * use Info, Files, LinkerFiles and XMLOutputFile only after it succeeds, since those properties
 * stay unset until then. _ValidateExportXMLFile reads the finished file back and fails on any
 * schema warning or error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Xml;
using System.Xml.Schema;
using static NorleNo.JalneMex.CyAutoPmInternalExport;

namespace NorleNo.Common.ProjMgmt.IDE
{
    public abstract class CyExportXMLWriter
    {
        #region Member Fields

        /// <summary>
        /// Static, so one flag is shared by every instance; _ValidateExportXMLFile resets it to
        /// true and the validation handler clears it on any warning or error.
        /// </summary>
        private static bool ValidationSuccess = true;
        #endregion

        #region Properties
        protected CyPrjMgmtProjectPrivoNoExe Project { get; private set; }
        protected CyDcProcessor Processor { get; private set; }

        protected CyIDEData Data { get; private set; }
        protected CyIdeExportData Info { get; private set; }

        /// <summary>
        /// Appended directly to the output file name in Initialize, so it must include the leading
        /// dot.
        /// </summary>
        protected string XMLExtension { get; set; }
        /// <summary>
        /// Relative to the application's install location; it is loaded as an XML schema (XSD)
        /// during validation, not as a DTD.
        /// </summary>
        protected string DTDFilePath { get; set; }

        /// <summary>
        /// Keyed by the persistent project path from GetPersistPrjPath; filled in Initialize and
        /// read by GetAppFiles, which therefore has to run after it.
        /// </summary>
        private Dictionary<string, CyIdeExportDataFile> AppFileMap { get; set; }

        public string XMLOutputFile { get; private set; }
        /// <summary>
        /// Group name to files; the keys are "Generated_Source" and "Generated_Header" (always
        /// present), plus "Source", "Header", "Documents" and "Misc" only when those groups are
        /// non-empty.
        /// </summary>
        protected CyDictionary<string, List<CyIdeExportDataFile>> Files { get; private set; }
        protected List<CyIdeExportDataLinkerFile> LinkerFiles { get; private set; }

        #endregion

        #region Constructors
        protected CyExportXMLWriter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data, string xmlExtension, string dtdPath, CyDcProcessor proc = null)
        {
            Project = proj;
            Processor = proc;
            Data = data;
            XMLExtension = xmlExtension;
            DTDFilePath = dtdPath;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns the first error met and stops there, leaving later properties unset. The order
        /// matters: Info must be loaded before the app file map and the file groups are built,
        /// because both read Info.Project.
        /// </summary>
        internal CyErr Initialize()
        {
            string path;
            CyErr result = CyIdeExportFileMgr.GetIdeXmlPath(Project, out path, Processor);

            if (result.IsOk)
            {
                var fileMgr = new CyIdeExportFileMgr();
                CyIdeExportData info;
                result = fileMgr.DeserializeFromXML(path, out info);

                if (result.IsOk)
                {
                    Info = info;

                    string dir = Path.GetDirectoryName(path);
                    dir = Path.Combine(dir, Project.DisplayName);
                    // With an export XML at C:\x\export.xml, display name Proj and extension
                    // .ipcf, a single processor gives C:\x\Proj.ipcf. With several selected
                    // processors and a Processor set, the serialization name is inserted with no
                    // separator, giving C:\x\Proj<name>.ipcf.
                    dir = dir + ((Processor != null) &&
                                 (Project.SelectedProcessors.Count() > 1) ? Processor.GetSerializationName() + XMLExtension : XMLExtension);
                    XMLOutputFile = dir;

                    // A duplicate persistent path in the export data makes this fail, and
                    // Initialize returns that error.
                    var appFileMapResult = CreateAppFileMap();

                    if (appFileMapResult.IsOk)
                        AppFileMap = appFileMapResult.Value;
                    else
                        return appFileMapResult.Error;

                    CyDictionary<string, List<CyIdeExportDataFile>> filesInFolders = new CyDictionary<string, List<CyIdeExportDataFile>>();

                    List<CySysPath> nonPdlGenFilePaths = new List<CySysPath>();

                    // The file list is filtered only when the device uses driver-style APIs and
                    // IAR export is set to ExportNoPdl. Otherwise the list stays empty and
                    // GetGenFiles keeps every generated file.
                    if (Project.SelectedDevice.UsesDriverStyleApis() && Project.ExportSettings.GetSetting(TargetIde.IAR) == Setting.ExportNoPdl)
                    {
                        var generatedNonPdlFiles = Project.GetGeneratedNonPdlFiles().ToList();
                        foreach (CyPrjMgmtFile nonPdlGeneratedFile in generatedNonPdlFiles)
                        {
                            var nonPdlGenFilePath = CySysPath.Convert(nonPdlGeneratedFile.CalcPersistentNameString(CyPersistentFlags.AbsoluteStart));
                            if (nonPdlGenFilePath.Error.IsNotOk)
                            {
                                return nonPdlGenFilePath.Error;
                            }
                            nonPdlGenFilePaths.Add(nonPdlGenFilePath.Value);
                        }
                    }

                    // Generated groups are appended before application groups.
                    filesInFolders.Append(GetGenFiles(nonPdlGenFilePaths));
                    filesInFolders.Append(GetAppFiles());
                    Files = filesInFolders;
 
                    // Copied into a new list so derived writers can search it with List.Find.
                    LinkerFiles = new List<CyIdeExportDataLinkerFile>(Info.Project.GetLinkerFiles());
                }
            }

            return result;
        }

        /// <summary>
        /// The base implementation only prepares data and writes nothing; overrides call it first
        /// and return its error unchanged.
        /// </summary>
        public virtual CyErr WriteExportXMLFile()
        {
            return Initialize();
        }

        /// <summary>
        /// Dictionary.Add throws when two exported files map to the same persistent path, so one
        /// file listed twice ends the build with an error. Any exception caught here becomes an
        /// error, and the duplicate note is added whenever the file has a path.
        /// </summary>
        private CyRsltOrErr<Dictionary<string, CyIdeExportDataFile>> CreateAppFileMap()
        {
            var result = new Dictionary<string, CyIdeExportDataFile>();
            foreach (var exportedFolder in Info.Project.GetFolders())
            {
                foreach (var exportedFile in exportedFolder.GetFiles())
                {
                    try
                    {
                        string otherToPersist = GetPersistPrjPath(exportedFile.Path);
                        result.Add(otherToPersist, exportedFile);
                    }
                    catch (Exception ex)
                    {
                        CyErr err;
                        if (exportedFile.Path != null)
                            err = new CyErr(ex, ex.Message + String.Format(" The file {0} has been added to the project more than once.", Path.GetFileName(exportedFile.Path)));
                        else
                            err = new CyErr(ex);

                        return new CyRsltOrErr<Dictionary<string, CyIdeExportDataFile>>(err);
                    }
                }
            }
            return new CyRsltOrErr<Dictionary<string, CyIdeExportDataFile>>(result);
        }

        /// <summary>
        /// Excludes a file only when it can be resolved to a project file whose build type is not
        /// valid for Processor. A null Processor, a failed path conversion or a file that is not in
        /// the project all count as a match. The path is treated as persistent (relative) and made
        /// absolute against the project directory before the lookup.
        /// </summary>
        private bool MatchesProcessor(string path)
        {
            if (Processor == null)
                return true;

            var relativePath = CyPerPath.Convert(path);
            if (relativePath.IsNotOk)
                return true;

            var canonicalPath = CyAbsPath.Convert(relativePath.Value, Project.DirectoryName);
            if (canonicalPath.IsNotOk)
                return true;

            var file = Project.FindItemByCanonicalName<CyPrjMgmtFile>(canonicalPath.Value, false);
            return (null == file || file.BuildType.IsValidFor(Processor));
        }

        /// <summary>
        /// Predicate for generated files: the file must be of BUILD type, must be either common (no
        /// toolchains) or list the current toolchain, and must match the processor.
        /// </summary>
        private bool FileFinder(CyIdeExportDataFile m)
        {
            bool isCommon = m.Toolchains.Count == 0;
            bool isToolchain = m.Toolchains.Contains(Data.Toolchain);
            CyIDEExportFileBuildTypeEnum buildType = m.BuildType;
            return (buildType == CyIDEExportFileBuildTypeEnum.BUILD) && (isCommon || isToolchain) && MatchesProcessor(m.Path);
        }

        /// <summary>
        /// Scans only export folders whose path starts with the project's generated-files
        /// directory. Files other than source and header files are dropped, and both groups are
        /// added even when empty.
        /// </summary>
        private CyDictionary<string, List<CyIdeExportDataFile>> GetGenFiles(List<CySysPath> nonPdlGenFilePaths)
        {
            var filesInFolders = new CyDictionary<string, List<CyIdeExportDataFile>>();

            List<CyIdeExportDataFile> genSource = new List<CyIdeExportDataFile>();
            List<CyIdeExportDataFile> genHeaders = new List<CyIdeExportDataFile>();
            List<CyIdeExportDataFile> genFiles;
            foreach (CyIdeExportDataFolder outputFolder in Info.Project.GetFolders())
            {
                if (outputFolder.Path.StartsWith(Project.GenFilesDir.ToString()))
                {
                    genFiles = new List<CyIdeExportDataFile>(outputFolder.GetFiles());
                    if (nonPdlGenFilePaths != null && nonPdlGenFilePaths.Count > 0)
                        genFiles = GetNonPdlFiles(nonPdlGenFilePaths, genFiles);

                    genFiles = genFiles.FindAll(FileFinder);
                    genSource.AddRange(GetSource(genFiles));
                    genHeaders.AddRange(GetHeader(genFiles));
                }
            }

            filesInFolders.Add("Generated_Source", genSource);
            filesInFolders.Add("Generated_Header", genHeaders);
            return filesInFolders;
        }

        /// <summary>
        /// Keeps only the files whose converted system path appears in the given list; order
        /// follows the input list.
        /// </summary>
        private static List<CyIdeExportDataFile> GetNonPdlFiles(List<CySysPath> nonPdlFilesPaths, List<CyIdeExportDataFile> files)
        {
            List<CyIdeExportDataFile> nonPdlGenFiles = new List<CyIdeExportDataFile>();
            foreach (var file in files)
            {
                var path = CySysPath.Convert(file.Path);
                if (nonPdlFilesPaths.Contains(path.Value))
                    nonPdlGenFiles.Add(file);
            }

            return nonPdlGenFiles;
        }

        /// <summary>
        /// Lazy iterator; it is evaluated when AddRange enumerates it in GetGenFiles.
        /// </summary>
        private IEnumerable<CyIdeExportDataFile> GetSource(IList<CyIdeExportDataFile> files)
        {
            foreach (var file in files)
            {
                if (IsSourcePath(file.Path))
                    yield return file;
            }
        }

        private IEnumerable<CyIdeExportDataFile> GetHeader(IList<CyIdeExportDataFile> files)
        {
            List<CyIdeExportDataFile> header = new List<CyIdeExportDataFile>();
            foreach (var file in files)
            {
                if (IsHeader(file.Path))
                    header.Add(file);
            }

            return header;
        }

        /// <summary>
        /// Yields the linker tool options of the current toolchain, split on spaces with empty
        /// pieces dropped. For example, "--keep a  --diag_suppress Pe1" yields "--keep", "a",
        /// "--diag_suppress", "Pe1". Every toolchain with a matching name and every tool named
        /// "linker" contributes.
        /// </summary>
        protected IEnumerable<string> GetLinkerArguments()
        {
            foreach (var toolchain in Info.GetToolchains())
            {
                if (toolchain.Name == Data.Toolchain)
                {
                    foreach (var linkerTool in toolchain.GetTools())
                    {
                        if (linkerTool.Name == "linker")
                        {
                            foreach (string attribute in linkerTool.Options.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                                yield return attribute;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The extension is compared in lower case, so ".S" and ".C" count as source; a path with
        /// no extension gives "" and returns false.
        /// </summary>
        private bool IsSourcePath(string filePath)
        {
            string ext = Path.GetExtension(filePath);
            bool result = false;

            switch (ext.ToLower())
            {
                case ".s":
                case ".asm":
                case ".c":
                    result = true;
                    break;
            }
            return result;
        }

        private bool IsHeader(string filePath)
        {
            string ext = Path.GetExtension(filePath);
            bool result = false;

            switch (ext.ToLower())
            {
                case ".inc":
                case ".h":
                    result = true;
                    break;
            }
            return result;
        }

        private bool IsDocumentPath(string filePath)
        {
            string ext = Path.GetExtension(filePath);
            bool result = false;

            switch (ext.ToLower())
            {
                case ".pdf":
                case ".htm":
                case ".html":
                case ".txt":
                case ".xml":
                case ".chm":
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Each application file is looked up by persistent path in AppFileMap. When it is missing,
        /// a project file with the same file name found anywhere in the project is used to create a
        /// temporary BUILD entry. Unlike generated files, only the processor filter applies here,
        /// not the BUILD-type or toolchain check. Files are classified as source, header, document
        /// or misc in that order of precedence.
        /// </summary>
        private CyDictionary<string, List<CyIdeExportDataFile>> GetAppFiles()
        {
            var filesInFolders = new CyDictionary<string, List<CyIdeExportDataFile>>();

            List<CyIdeExportDataFile> appSource = new List<CyIdeExportDataFile>();
            List<CyIdeExportDataFile> appHeaders = new List<CyIdeExportDataFile>();
            List<CyIdeExportDataFile> docs = new List<CyIdeExportDataFile>();
            List<CyIdeExportDataFile> misc = new List<CyIdeExportDataFile>();

            foreach (string appFileStr in Data.AppFiles)
            {
                string key = GetPersistPrjPath(appFileStr);

                CyIdeExportDataFile exportedFile;
                AppFileMap.TryGetValue(key, out exportedFile);

                // try to find it to just pick up the stuff we need if there
                // it's a shared file and there may be no entry for it in the export data
                var origPrjFile = Project.FindItemByDisplayName<CyPrjMgmtFile>(Path.GetFileName(appFileStr), SearchOption.AllDirectories, false);

                // create a temporary one
                if (null == exportedFile && null != origPrjFile)
                {
                    // A null toolchain list becomes empty, so the temporary entry counts as common
                    // to all toolchains.
                    var toolchains = origPrjFile.BuildType.Toolchains ?? new string[0];
                    exportedFile = new CyIdeExportDataFile(origPrjFile.CalcPersistentNameString(CyPersistentFlags.AbsoluteStart), CyIDEExportFileBuildTypeEnum.BUILD,
                    toolchains);
                }

                if (exportedFile != null && MatchesProcessor(exportedFile.Path))
                {
                    if (IsSourcePath(exportedFile.Path))
                        appSource.Add(exportedFile);
                    else if (IsHeader(exportedFile.Path))
                        appHeaders.Add(exportedFile);
                    else if (IsDocumentPath(exportedFile.Path))
                        docs.Add(exportedFile);
                    else
                        misc.Add(exportedFile);
                }
            }

            if (appSource.Count > 0)
                filesInFolders.Add("Source", appSource);
            if (appHeaders.Count > 0)
                filesInFolders.Add("Header", appHeaders);
            if (docs.Count > 0)
                filesInFolders.Add("Documents", docs);
            if (misc.Count > 0)
                filesInFolders.Add("Misc", misc);

            return filesInFolders;
        }

        /// <summary>
        /// Combines with the virtual directory and converts back to a persistent path, so relative
        /// and absolute inputs give the same key; Path.Combine returns the second argument alone
        /// when it is rooted.
        /// </summary>
        private string GetPersistPrjPath(string fileStr)
        {
            var pathUtil = CyApp.Current.PathUtil;
            string testPath = Path.Combine(Project.VirtualDirectoryName, fileStr);
            string pathToPersist = pathUtil.CreatePersistent(testPath, Project.VirtualDirectoryName);

            return pathToPersist;
        }

        /// <summary>
        /// Must be called after the derived writer has written XMLOutputFile. Only XmlException
        /// becomes an error here; other exceptions, such as file access failures, leave the method.
        /// </summary>
        public CyErr _ValidateExportXMLFile()
        {
            var cyApp = CyApp.GetCurrentApp();
            CyErr result = CyErr.Ok; ;

            // Reset needed because the flag is static and may still be false from an earlier
            // validation.
            ValidationSuccess = true;

            string installPath = cyApp.InstallLocation;
            string dtdFile = Path.Combine(installPath, this.DTDFilePath);
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();

                // A null target namespace makes the schema's own targetNamespace apply.
                settings.Schemas.Add(null, dtdFile);

                // Warnings reach the handler too, and the handler treats them as failures, so a
                // file with only warnings still fails validation.
                settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationEventHandler += settings_ValidationEventHandler;

                // Validation happens during Read, so the file must be read to the end for every
                // event to fire.
                using (XmlReader reader = XmlReader.Create(this.XMLOutputFile, settings))
                {
                    while (reader.Read()) ;
                }
            }
            catch (XmlException ex)
            {
                result = new CyErr(ex);
            }

            if (!ValidationSuccess && result.IsOk)
                result = new CyErr("XML validation failed.");

            return result;
        }

        /// <summary>
        /// Prints each message to the console; both warnings and errors mark the validation as
        /// failed.
        /// </summary>
        private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Warning)
            {
                Console.Write("WARNING: ");
                Console.WriteLine(e.Message);
                ValidationSuccess = false;
            }
            else if (e.Severity == XmlSeverityType.Error)
            {
                Console.Write("ERROR: ");
                Console.WriteLine(e.Message);
                ValidationSuccess = false;
            }
        }

        #endregion
    }
}
