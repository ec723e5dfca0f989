/*
 * Copies projects into a workspace, imports component folder trees, and converts library
 * dependency names between canonical paths and persisted form. PasteProject works through the file
 * system: it packs the source into an archive under a random temporary directory, opens and
 * renames that copy, copies it to its destination, then reopens it there and adds it to the target
 * container. ImportComponentFolder calls itself for each subfolder, and imports files one by one
 * while refresh-ticket distribution is suspended and the destination is in batch-update mode. The
 * dependency helpers share one system-library list stored on the app plugin instance. They also
 * read and write a "${REGISTRY:...}" prefix that ties a library path to installer registry
 * entries.
 */
namespace NorleNo.Common.ProjMgmt
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Resources;
    using System.Globalization;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Text;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Security;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using NorleNo.Common.ProjMgmt.Library;
    using NorleNo.Common.ProjMgmt.Model;

    using NorleNo.Framework;
    using NorleNo.Common.ProjMgmt.Common;
    using ICSharpCode.SharpZipLib.Zip;
    #endregion

    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        public CyRsltOrErr<CyPrjMgmtProject> PasteProject(ICyProjectContainer target, CyPrjMgmtWrkspc currentWorkspace, CyPrjMgmtProject proj)
        {
            CyErr err;

            if (File.Exists(proj.VirtualName) == false)
            {
                err = new CyErr(string.Format(CyPrjMgmtResource.CantPasteProjectNotFound, proj.VirtualName));
                return new CyRsltOrErr<CyPrjMgmtProject>(err);
            }

            // When the workspace already holds this project, the copy goes in the directory above
            // the project's own directory, next to the original. Otherwise it goes in the
            // workspace directory.
            string parentPath =  currentWorkspace.ContainsProject(proj) ? (Directory.GetParent(proj.VirtualDirectoryName).FullName) : (currentWorkspace.VirtualDirectoryName);

            // Names of every project in the workspace, used below to check each candidate name for
            // a clash, ignoring case.
            List<string> displayNames = new List<string>();
            foreach (CyPrjMgmtProject p in currentWorkspace.AllProjects)
            {
                displayNames.Add(p.DisplayName);
            }

            // create a unique display name using the naming convention.
            string copyName = string.Empty;
            // Every "#" in the template is replaced by the counter padded to at least two digits,
            // so postfix 1 gives "01", 12 gives "12" and 100 gives "100". If there is no "#",
            // every candidate is the same string.
            string newName = proj.DisplayName + CyPrjMgmtResource.PrjCpTemplate;
            bool useTemporaryName = true;
            // Tries postfix 1 to 1999 and stops at the first candidate that is accepted. Here
            // useTemporaryName means the current candidate was rejected, so it starts as true to
            // enter the loop.
            for (long postfix = 1; postfix < 2000 && useTemporaryName != false; postfix++)
            {
                useTemporaryName = false;
                copyName = newName.Replace("#", string.Format(CultureInfo.InvariantCulture, "{0:00}", postfix));
                foreach (string s in displayNames)
                {
                    if (s.Equals(copyName, StringComparison.OrdinalIgnoreCase))
                    {
                        useTemporaryName = true;
                        break;
                    }
                }

                // A candidate whose name does not clash must also not have its project directory
                // already on disk, whether as a directory or as a file.
                if (useTemporaryName == false)
                {
                    // -- some conditions need to be tested to make sure we have a valid copyName            
                    string copyFileName = CyPrjMgmtPrjFactory.MakeProjectName(parentPath, copyName, proj.ProjType, out err);

                    // The project file path is reduced to its parent directory, which is the
                    // directory the copy will occupy. If that lookup fails, the whole paste is
                    // abandoned.
                    err = CyDirectory.GetParent(copyFileName, out var parentDirectory);
                    if (err.IsNotOk)
                    {
                        return new CyRsltOrErr<CyPrjMgmtProject>(err);
                    }
                    copyFileName = parentDirectory.FullName;
                    if (Directory.Exists(copyFileName) || File.Exists(copyFileName))
                    {
                        useTemporaryName = true;
                    }
                }
            }

            // Still true only when all 1999 candidates were rejected.
            if (useTemporaryName)
            {
                err = new CyErr(CyPrjMgmtResource.CopyNameCreationError);
                return new CyRsltOrErr<CyPrjMgmtProject>(err);
            }

            // copy an archive into a unique directory in the system temporary directory
            string tempDirectory;
            // A random name under the system temp path, generated again until nothing exists at
            // that path, so the archive never mixes with existing files.
            do
            {
                tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            } while (Directory.Exists(tempDirectory) || File.Exists(tempDirectory));

            // The temporary project keeps the original display name, while the destination paths
            // use the new copy name. Each workspace directory is the parent of its project file.
            var tempProject = CyPrjMgmtPrjFactory.MakeProjectName(tempDirectory, proj.DisplayName, proj.ProjType, out err);
            var tempWorkspace = Directory.GetParent(tempProject).FullName;
            var destProject = CyPrjMgmtPrjFactory.MakeProjectName(parentPath, copyName, proj.ProjType, out err);
            var destWorkspace = Directory.GetParent(destProject).FullName;

            DirectoryInfo tempParentDirectory;
            CyDirectory.GetParent(tempWorkspace, out tempParentDirectory);
            // The archive is created in the parent of the temporary workspace directory. A null
            // result is passed to PasteProjectErrorChecker along with the temporary directory, and
            // that call decides whether the paste stops here.
            var archiveFileName = CyPrjWrkSpcArchiver.CreateArchive(proj, tempParentDirectory.FullName, CyArchiverLevel.TYPICAL, false);
            if (archiveFileName == null)
            {
                if (PasteProjectErrorChecker(new CyErr(string.Empty), new string[]{tempWorkspace})){

                    return new CyRsltOrErr<CyPrjMgmtProject>(err);
                }
            }

            var factory = CyPrjMgmtPrjFactory.GetAppPlugin();

            // turn off customizer build so the rename operation doesn't attempt to build the project
            EnableCustomizerBuild = false;

            // The finally block turns customizer build back on for every exit from this block,
            // including the early returns and any exception.
            try
            {
                // Opens the temporary copy. From here on, each error check gets the directories
                // that exist at that point: only the temporary one before the copy, both during
                // the copy, and only the destination after it.
                var result = factory.GetProjectInstance(tempProject, true);
                if (PasteProjectErrorChecker(result.Error, new string[] { tempWorkspace }))
                {
                    return new CyRsltOrErr<CyPrjMgmtProject>(result.Error);
                }

                proj = result.Value;

                // rename the temporary project to the new name
                err = proj.Rename(copyName, CyPrjMgmtItem.CyRenameOptionFilesBehavior.RENAME_ALL_WITHOUT_PROMPT);
                if (PasteProjectErrorChecker(err, new string[] { tempWorkspace }))
                {
                    return new CyRsltOrErr<CyPrjMgmtProject>(err);
                }

                // Saved before the instance is released, so the renamed project is on disk before
                // its directory is copied.
                proj.Save();

                factory.ReleaseProjectInstance(proj.VirtualName);

                // move the renamed project to its destination now that the file lock is released
                err = CyDirectory.Copy(proj.VirtualDirectoryName, destWorkspace);
                // The temporary project directory is deleted only when the copy succeeded. If the
                // copy failed, err still holds the copy error for the check below.
                bool isCopySucceeded = err.IsOk;
                if (isCopySucceeded)
                {
                    err = CyDirectory.Delete(proj.VirtualDirectoryName, true);
                }

                if (PasteProjectErrorChecker(err, new string[] { tempWorkspace, destWorkspace }))
                {
                     return new CyRsltOrErr<CyPrjMgmtProject>(err);
                }
                // Removes the whole random temporary directory, including the archive written in
                // it.
                CyDirectory.Delete(tempDirectory, true);
            }
            finally
            {
                // turn customizer build back on
                EnableCustomizerBuild = true;
            }

            // load the project so we can add it to the app
            var result2 = factory.GetProjectInstance(destProject, true);
            // Reopens the project from its destination path, so the returned instance points at
            // the final location rather than the deleted temporary one.
            if (PasteProjectErrorChecker(result2.Error, new string[] { destWorkspace }))
            {
                return new CyRsltOrErr<CyPrjMgmtProject>(result2.Error);
            }
            proj = result2.Value;
            proj.Save();

            // The document manager is updated only when a designer framework is present. Adding
            // the project to the target and refreshing the explorer happen either way.
            if (DesignerFramework != null)
            {
                DesignerFramework.DocumentManager.AddOpenedFile(proj, CyErr.Ok);
            }

            // Registering the project with the target is the last step that can fail. On failure,
            // the error checker gets only the destination directory.
            err = target.AddProject(proj);
            if (PasteProjectErrorChecker(err, new string[] { destWorkspace }))
            {
                return new CyRsltOrErr<CyPrjMgmtProject>(err);
            }

            ExplorerWindow.UpdateView();

            return new CyRsltOrErr<CyPrjMgmtProject>(proj);

        }
        #region renaming components
        /// <summary>
        /// First collects every file in the component, at any folder depth, whose extension matches
        /// ".v" according to CyBasic.StringEqual. Then it passes each of them to
        /// UpdateComponentNameInFile to replace oldName with newName. Other files are not touched.
        /// </summary>
        public void RenameComponents(CyPrjMgmtComponent component, string oldName, string newName)
        {
            var cFilesToCheck = new CyVector<string>();

            // for each file in the component look for .v files
            var files = component.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false);

            foreach(CyPrjMgmtFile file in files)
            {
                string ext = Path.GetExtension(file.VirtualName);
                if (CyBasic.StringEqual(ext, ".v"))
                {
                    cFilesToCheck.Add(file.VirtualName);                    
                }
            }

            // check the .v files for hard coded references to the old name
            foreach(string cFile in cFilesToCheck)
            {
                UpdateComponentNameInFile(cFile, oldName, newName);
            }
        }
        #endregion

        #region Design Wide Resources added to every project
        /// <summary>
        /// A template without "#" is returned unchanged. Otherwise CyPathUtil.FindFirstAvailable
        /// numbers it from 1 within location. If that search fails, the raw template is returned.
        /// </summary>
        public static string GetDefaultProjectName(string nameTemplate, CyPrjType prjType, string location, bool useNewPrjNameAsWkspName, CyWkspAction action)
        {
            if (!nameTemplate.Contains("#"))
            {
                return nameTemplate;
            }

            string fileExtension = "";
            string appndStr = "";
            CyErr err = CyErr.Ok;

            // An extension is used only when the project is added to the current workspace or the
            // new project name is not reused as the workspace name. Only DESIGN and LIBRARY get
            // one; every other type, ZZZ included, searches with an empty extension.
            if ((action == CyWkspAction.AddToCurrentWksp) || (!useNewPrjNameAsWkspName))
            {
                if (prjType != CyPrjType.ZZZ)
                {
                    switch(prjType)
                    {
                        case CyPrjType.DESIGN:
                            fileExtension = ".cydsn";
                            break;
                        case CyPrjType.LIBRARY:
                            fileExtension = ".cylib";
                            break;
                    }
                }
            }

            err = CyPathUtil.FindFirstAvailable(location, nameTemplate, fileExtension, 1, out appndStr);
            if (err.IsOk)
            {
                return appndStr;
            }
            return nameTemplate;
        }

        //////////////////////////////////////////////////////////////////////

        public static Image GetWkspPrjImage(String canonicalName, out CyErr err)
        {
            // A ".cywrk" extension means a workspace and gets the workspace image. Any other name
            // is read as a project file to find its type. If that fails, the method returns null
            // and err carries the error.
            string projExt = Path.GetExtension(canonicalName);
            if (CyBasic.StringEqual(projExt, ".cywrk"))
            {
                err = CyErr.Ok;
                return CyPrjMgmtWrkspcFactory.GetWkspImage();
            }

            CyPrjType prjType = CyPrjMgmtPrjFactory.GetPrjType(canonicalName, out err);
            if (err.IsNotOk)
            {
                return null;
            }

            return CyPrjMgmtPrjFactory.GetPrjImage(prjType);
        }
        #endregion

        /// <summary>
        /// Maps a component item group to its display string. Any group other than the four listed
        /// falls back to the miscellaneous text.
        /// </summary>
        public static string GetGroupText(CyComponentItemGroup group)
        {
            switch (group)
            {
                case CyComponentItemGroup.Symbol:
                    return CyPrjMgmtResource.ComponentItemSymbolGroup;
                case CyComponentItemGroup.Api:
                    return CyPrjMgmtResource.ComponentItemApiGroup;
                case CyComponentItemGroup.Implementation:
                    return CyPrjMgmtResource.ComponenetItemImplGroup;
                case CyComponentItemGroup.Library:
                    return CyPrjMgmtResource.ComponentItemLibGroup;
                default:
                    return CyPrjMgmtResource.ComponenetItemMiscGroup;
            }
        }

        #region Properties
        /// <summary>
        /// Can be set only from within this class.
        /// </summary>
        public ICyBuildProgressMonitor BuildProgressMonitor {get; private set;}

        /// <summary>
        /// A static wrapper around the m_systemDeps field of the app plugin instance, so all static
        /// callers read and replace the same list. It stays null until it is set, for example by
        /// InitializeSystemDependencies.
        /// </summary>
        private static List<string> SystemLibraries {
            get {
                var prjMgr = GetAppPlugin();
                return prjMgr.m_systemDeps;
            }
            set {
                var prjMgr = GetAppPlugin();
                prjMgr.m_systemDeps = value;
            }
        }
        #endregion
               
        #region "Dependancies"
        /// <summary>
        /// A library is System only if the shared list exists and contains its name, ignoring case.
        /// A null list or a missing name gives User.
        /// </summary>
        public static CyPrjMgmtDependencySet GetDependencySet(string canonicalLibraryName)
        {        
            if (SystemLibraries == null)
            {
                return  CyPrjMgmtDependencySet.User;
            }
            if (!CyBasic.ListContainsStringCaseInsensitive(SystemLibraries, canonicalLibraryName))
            {
                return CyPrjMgmtDependencySet.User;
            }
            return CyPrjMgmtDependencySet.System;
        }

        public static bool IsSystemLibrary(string canonicalLibraryName)
        {
            return (GetDependencySet(canonicalLibraryName) == CyPrjMgmtDependencySet.System);
        }

        #region ExpandInstallerRegistry
        /*
         * Purist warning:  I know method naming is wrong for actions being performed.  
         * It is what it is for ease of readability for now...
         */

        public static IEnumerable<string> GetCanonicalDependencyNames(string persistentDependencyName, string anchorDirectory, out CyErr err)
        {
            // Returns the canonical paths for one persisted dependency name. err reports the
            // failure, if any, of the last path operation.
            err = CyErr.Ok;
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            var result = new List<string>();
            var match = RegistryMacroRegEx.Match(persistentDependencyName);
            
            // A name that matches the registry macro has its registry entries in the ENTRIES
            // group, separated by ";", and a path in the PATH group.
            if (match.Success)      // registry macro makes up part of the path?
            {
                string macroEntries = match.Result("${ENTRIES}");

                string[] entries = macroEntries.Split(';');
                string macroPath = match.Result("${PATH}");

                // An empty macro path returns an empty sequence with err still Ok. The two checks
                // below return an empty sequence with err set.
                if (string.IsNullOrEmpty(macroPath))
                {
                    return new string[] { };
                }

                CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                string canonicalProjectPath = pathUtil.CreateCanonical(macroPath, anchorDirectory, out err);
                
                if (!err.IsOk)
                {
                    return new string[] { };
                }
                
                string shortProjectName = CyPrjMgmtPrjFactory.GetProjectShortName(canonicalProjectPath, out err);
                
                if (!err.IsOk)
                {
                    return new string[] { };
                }

                // Each registry entry maps to installed paths. A mapped path counts only if its
                // project short name equals the macro path's short name. Each match is
                // canonicalized against anchorDirectory and added once, with duplicates checked
                // ignoring case.
                foreach (string registryEntry in entries)
                {
                    var mappedPaths = settings.LibraryToInstallerMap.GetPathsForRegistryEntry(registryEntry);
                    foreach (var path in mappedPaths)
                    {
                        // if short names are equal, they are the same project - get the absolute path
                        string projectName = CyPrjMgmtPrjFactory.GetProjectShortName(path, out err);
                        if (CyBasic.StringEqual(projectName, shortProjectName))
                        {
                            string theCanonicalName = pathUtil.CreateCanonical(path, anchorDirectory, out err);
                            if (err.IsOk &&
                            !CyBasic.ListContainsStringCaseInsensitive(result, theCanonicalName))
                            {
                                result.Add(theCanonicalName);
                            }
                        }
                    }
                }

                // If no registry mapping matched, the method falls back to the macro's own
                // canonical path. So a macro with a valid path always returns at least one name.
                if (result.Count == 0)
                {
                    result.Add(canonicalProjectPath);
                }
            }
            else
            {
                // A name without a macro gives exactly one entry. err comes from CreateCanonical.
                result.Add(pathUtil.CreateCanonical(persistentDependencyName, anchorDirectory, out err));
            }

            return result;
        }

        /// <summary>
        /// Reverses GetCanonicalDependencyNames. The path is stored relative to anchorDirectory as
        /// directed by flags, and a registry prefix is added when installers know the library.
        /// </summary>
        public static string GetPersistentDependencyName(string canonicalName, string anchorDirectory, CyPersistentFlags flags = CyPersistentFlags.NormalizedClientRelativePath)
        {
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            var settings = CyApp.AquireSettings<CyPrjMgmtSettings>();

            var absPathResult = CyAbsPath.Convert(canonicalName);
            var perPathResult = CyAbsPath.Convert(anchorDirectory);

            CyRsltOrErr<CyPerPath> perPath = null;
            // If either path fails to convert to an absolute path, or the persistent conversion
            // fails, persistentName stays empty. It can still receive a registry prefix below.
            if (absPathResult.IsOk && perPathResult.IsOk) 
            {
                perPath = CyPerPath.Convert(absPathResult.Value, perPathResult.Value, flags);
            }

            string persistentName = string.Empty;
            if (perPath != null && perPath.IsOk)
            {
                persistentName = perPath.Value.ToString();
            }

            List<string> entries = new List<string>(settings.LibraryToInstallerMap.GetApplicationsForPath(canonicalName, CyLibraryToInstallerMap.InstalledEntryType.Registry));

            if (entries.Count > 0)
            {
                // The doubled braces produce literal braces. For example, entries A and B with the
                // path "..\Lib\x.cylib" give "${REGISTRY:A;B}..\Lib\x.cylib".
                persistentName = string.Format("${{REGISTRY:{0}}}{1}", string.Join(";", entries.ToArray()), persistentName);
            }

            return persistentName;
        }
        #endregion

        /// <summary>
        /// Fills the shared system-library list the first time it is needed, then passes the
        /// request to the system or user variant. Any other set value returns null.
        /// </summary>
        public static IEnumerable<string> GetDefaultDependencies(string project, CyPrjMgmtDependencySet set, CyPrjMgmtDependencyTypeFlags types)
        {
            if (SystemLibraries == null)
            {
                InitializeSystemDependencies();
            }


            switch (set)
            {
                case CyPrjMgmtDependencySet.System:
                    return GetDefaultSystemDependencies(project, types);
                case CyPrjMgmtDependencySet.User:
                    return GetDefaultUserDependencies(project, types);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs lazily as an iterator. Each unused dependency is expanded only when the caller
        /// enumerates that item.
        /// </summary>
        public static IEnumerable<string> GetUnusedDefaultDependencies(string project)
        {
            foreach (var dependency in CyDependencyUtil.GetUnusedDependenciesForProject(project))
            {
                yield return CyDependencyUtil.expandInstalledDependency(dependency);
            }
        }
        /// <summary>
        /// Fills one list entry for every value of CyPrjMgmtDependencySet. The single dependency
        /// type is passed on as a flags value by converting its underlying number through uint.
        /// </summary>
        public static CyDependencyList GetDefaultDependencyList(string project, CyPrjMgmtDependencyType type)
        {
            
            CyDependencyList dependencyList = new CyDependencyList();

            foreach (CyPrjMgmtDependencySet dependencySet in Enum.GetValues(typeof(CyPrjMgmtDependencySet)))
            {
                dependencyList.SetDependencies(dependencySet, GetDefaultDependencies(project, dependencySet, (CyPrjMgmtDependencyTypeFlags)(uint)type));
            }

            return dependencyList;
        }

        #endregion


        /// <summary>
        /// DesignerFramework must be non-null here, because its DocumentManager is used without a
        /// check. For each file that rootItem reports, the method collects both open documents and
        /// loaded-but-unopened files with the same path.
        /// </summary>
        public IEnumerable<ICyLoadedFile> GetDocsToClose(CyPrjMgmtItem rootItem)
        {
             List<ICyLoadedFile> retFiles = new List<ICyLoadedFile>();
             var filesToClose = rootItem.GetFilesToClose();

            foreach (string fileName in filesToClose)
            {
                foreach (ICyDocument doc in DesignerFramework.DocumentManager)
                {
                    if (doc != null)
                    {

                        // Documents without a canonical name are skipped. The Contains check keeps
                        // each document only once, even when several file names resolve to the
                        // same path.
                        if (doc.CanonicalName != null && CyPathUtil.ArePathsTheSame(doc.CanonicalName, fileName))
                        {
                            if (!retFiles.Contains(doc))
                            {
                                retFiles.Add(doc);
                            }
                        }
                    }
                }

                // also add any non open but loaded documents
                foreach (ICyLoadedFile loadedFile in DesignerFramework.DocumentManager.LoadedFiles)
                {
                    if (loadedFile.CanonicalName != null && CyPathUtil.ArePathsTheSame(loadedFile.CanonicalName, fileName))
                    {
                        bool foundADocument = false;
                        foreach (ICyLoadedFile doc in retFiles)
                        {
                            if (doc.CanonicalName != null && !CyPathUtil.ArePathsTheSame(doc.CanonicalName, fileName))
                            {
                                if (!retFiles.Contains(loadedFile))
                                {
                                    foundADocument = true;
                                    break;
                                }
                            }
                        }
                        // A file that is both open and loaded is the same object in both
                        // collections, so this check keeps it from being added twice.
                        if (!retFiles.Contains(loadedFile))
                        {
                            retFiles.Add(loadedFile);
                        }
                    }
                }
            }

            return retFiles;
        }

        /// <summary>
        /// Copies sourceFolder into destFolder and returns the error of the last step.
        /// importedPrjMgmtFiles receives a (source file, imported file) pair for each file
        /// imported, including files in subfolders.
        /// </summary>
        public CyErr ImportComponentFolder(
            CyPrjMgmtComponent sourceComponent,
            CyPrjMgmtPhyFolder sourceFolder,
            CyPrjMgmtBaseContainer destFolder,
            out ICollection<CyPair<CyPrjMgmtFile, CyPrjMgmtFile>> importedPrjMgmtFiles)
        {
            importedPrjMgmtFiles = new List<CyPair<CyPrjMgmtFile, CyPrjMgmtFile>>();
            CyErr err;

            CyPrjMgmtPhyFolder destPhyFolder = null;
            string destPhyFolderName = sourceFolder.DisplayName;
            bool doSymbolVerification = false;  // true if the new component is import in a container that requires symbol verification.
            bool folderExists = false;
            CyRfrMgr rfrMgrApp = CyApp.GetCurrentApp().RfrMgr;
            // Refresh-ticket distribution stays suspended until this block ends.
            // StartingLargeUpdate is paired with the EndingLargeUpdate call that runs after the
            // block.
            using (var distributeTktSuspender = rfrMgrApp.SuspendDistributeTkts("CyPrjMgr.ImportComponentFolder"))
            {
                    StartingLargeUpdate();

                    // Turn the batching on
                    ICyComponentManager container = destFolder as ICyComponentManager;
                    if (container != null)
                        container.BatchUpdateInProgress = true;

                    // get the metadata of the source component
                    ICyComponentManager sourceProject = sourceComponent.Project as ICyComponentManager;
                    // If the source component has a customizer, as a DLL, a resx or source code,
                    // the destination component folder must be on the ComponentSecurePath list.
                    if(sourceProject != null)
                    {
                        CyLibrary sourceLibrary = sourceProject.Library;
                            CyComponentMaster sourceMaster = sourceLibrary.GetComponentMaster(
                                                                sourceComponent.DisplayName, DralaZaelector.EXIST_SELECTOR);
                        if(sourceMaster != null)
                        {
                            if(sourceMaster.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_DLL) ||
                               sourceMaster.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_RESX) ||
                               sourceMaster.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_SRC))
                            {
                                if(container != null)
                                {
                                    bool addComponentFolder = true;
                                    // A lowercase comparison with a trailing separator matches
                                    // whole path segments. With the secure path "c:\a\lib", the
                                    // container "c:\a\lib\comps" is covered, but "c:\a\library" is
                                    // not.
                                    string canonicalPathToUserComponentsFolder = container.VirtualDirectoryName.ToLower() + Path.DirectorySeparatorChar;
                                    List<string> newSecurePath = new List<string>();

                                    foreach (string securePath in CyApp.AquireSettings<CyPrjMgmtSettings>().ComponentSecurePath)
                                    {
                                        newSecurePath.Add(securePath);
                                        string canonicalSecurePath = securePath.ToLower() + Path.DirectorySeparatorChar;

                                        if (canonicalPathToUserComponentsFolder.StartsWith(canonicalSecurePath))
                                            addComponentFolder = false;
                                    }

                                    // The container directory is added in its original case. The
                                    // settings are saved and the refresh event is raised even when
                                    // nothing new was added.
                                    if (addComponentFolder)
                                        newSecurePath.Add(container.VirtualDirectoryName);

                                    CyPrjMgmtSettings cyPrjMgmtSettings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                                    cyPrjMgmtSettings.ComponentSecurePath = newSecurePath.ToArray();
                                    cyPrjMgmtSettings.Save();

                                    CyApp.Current.RfrMgr.RaiseEvent(CyRfrMgrAction.ModelRefresh, sourceProject.Project.GetAsMarker(), CySsModelRefreshReasons.SecurePathChanged);
                                    }
                            }
                        }
                    }

                    // Create a folder for the project component in the destination folder
                        if (container != null)
                        {
                            // since the project component will be managed by the project, it will check for a valid
                            // name, and not allow the folder to be created if it doesnt want us to call it what we want
                            // ie) its named differently in the dictionary, or windows doesnt allow this folder name
                            string destFolderName = GetValidImportComponentName(container, destPhyFolderName);
                                // The validated name may differ from the source name, and only its
                                // final segment becomes the new folder name.
                                destPhyFolderName = Path.GetFileName(destFolderName);

                            // create the physical directory on the file sytem
                            if (CyBasic.StringEqual(sourceFolder.VirtualName, destFolderName) && Directory.Exists(destFolderName))
                            {
                                // When the source folder is the destination folder itself and it
                                // exists on disk, it is wrapped as a component and added to the
                                // container, and nothing is created.
                                CyAbsPath absDirName = CyAbsPath.Convert(destFolderName).Value;
                                destPhyFolder = new CyPrjMgmtComponent(absDirName);
                                err = container.AddItem(destPhyFolder, false, false);
                            }
                            else
                            {
                                err = CheckFolderExists(destFolderName, destPhyFolderName, out folderExists);

                            // A new component is created only when the folder does not exist yet.
                            // A changed name marks the component for the .v file rename below.
                            if ((err.IsOk) && (!folderExists))
                            {
                                if(!CyBasic.StringEqual(sourceFolder.DisplayName, destPhyFolderName))
                                {
                                    doSymbolVerification = true;
                                }
                                destPhyFolder = container.CreateComponent(destFolderName,  out err);
                            }
                        }
                    }
                    else
                    {
                        // A destination that is not a component manager must be a physical folder,
                        // because this cast throws otherwise.
                        CyPrjMgmtPhyFolder parentFolder = (CyPrjMgmtPhyFolder)destFolder;
                        string folderName = Path.Combine(parentFolder.VirtualName, destPhyFolderName);

                        CyAbsPath absDirName = CyAbsPath.Convert(folderName).Value;
                        if (CyBasic.StringEqual(sourceFolder.VirtualName, folderName) && Directory.Exists(folderName))
                        {
                            // The folder type follows its name and its parent's name. A folder
                            // named after the customizer folder gets the customizer folder type, a
                            // folder inside one gets the customizer subfolder type, and any other
                            // folder gets the plain type.
                            if (CyBasic.StringEqual(destPhyFolderName, CyPrjMgmtResource.CustomizerFolderName))
                            {
                                destPhyFolder = new CyPrjMgmtCustomizerPhyFolder(absDirName);
                            }
                            else if (CyBasic.StringEqual(parentFolder.DisplayName, CyPrjMgmtResource.CustomizerFolderName))
                                destPhyFolder = new CyPrjMgmtCustomizerPhySubFolder(absDirName);
                            else
                                destPhyFolder = new CyPrjMgmtPhyFolder(absDirName);

                            err = parentFolder.AddItem(destPhyFolder, false, false);
                        }
                        else
                        {
                            err = CheckFolderExists(folderName, destPhyFolderName, out folderExists);
                            if ((err.IsOk) && (!folderExists))
                            {
                                // A stale project item that already uses this path is removed from
                                // the parent before the physical folder is created.
                                CyPrjMgmtPhyFolder oldFolder = parentFolder.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(CyAbsPath.Convert(folderName).Value, true);
                                if (oldFolder != null)
                                    err = parentFolder.RemoveItem(oldFolder);

                                if (err.IsOk)
                                    destPhyFolder = CreatePhysicalFolder(parentFolder, folderName, destPhyFolderName, out err);
                            }
                        }
                    }

                    // Contents are imported only into a folder that was just created or adopted.
                    // If the folder already existed, nothing is imported and the list stays empty.
                    if ((err.IsOk) && (!folderExists))
                    {
                        // Import all the items of the source folder
                        var items = sourceFolder.AllItems<CyPrjMgmtItem>(SearchOption.TopDirectoryOnly, true);
                        // Only the top level is listed here. Each subfolder is handled by a
                        // recursive call that uses the new folder as its destination, and its file
                        // pairs are added to this list.
                        foreach (CyPrjMgmtItem item in items)
                        {
                            // If it's a folder, import it recursively
                            CyPrjMgmtPhyFolder cyPhyFolder = item as CyPrjMgmtPhyFolder;
                            if (cyPhyFolder != null)
                            {
                                CyPrjMgmtPhyFolder subSourceFolder = cyPhyFolder;
                                err = ImportComponentFolder(sourceComponent, subSourceFolder, destPhyFolder, out var subImportedPrjMgmtFilePairs);

                                foreach (CyPair<CyPrjMgmtFile, CyPrjMgmtFile> filePair in subImportedPrjMgmtFilePairs)
                                {
                                    importedPrjMgmtFiles.Add(filePair);
                                }

                            }
                            else
                            {
                                CyPrjMgmtFile fileItem = (CyPrjMgmtFile)item;
                                // Files are registered with the nearest component: the new folder
                                // itself, or its closest component ancestor.
                                CyPrjMgmtComponent destinationPrjMgmtComponent = destPhyFolder is CyPrjMgmtComponent ? (CyPrjMgmtComponent)destPhyFolder : destPhyFolder.GetAncestorOfType<CyPrjMgmtComponent>();
                                err = ImportComponentFile(sourceComponent, fileItem, destinationPrjMgmtComponent, destPhyFolder, false, out CyPrjMgmtFile importedPrjMgmtFile);

                                if ((err.IsOk) && (importedPrjMgmtFile != null))
                                {
                                    importedPrjMgmtFiles.Add(new CyPair<CyPrjMgmtFile, CyPrjMgmtFile>(fileItem, importedPrjMgmtFile));
                                }

                            }

                            // The first failure stops the import. Items already imported stay in
                            // place and stay in the output list.
                            if (err.IsNotOk)
                            {
                                break;
                            }
                        }

                        if (err.IsOk)
                        {
                            if (doSymbolVerification)
                            {
                                // if destination folder isnt a component, we need to deal with it if the component is renamed:
                                // search all the files for instances of the old name and and replace them with the new name
                                if (String.Compare(sourceFolder.DisplayName, destPhyFolderName, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    RenameComponents((CyPrjMgmtComponent)destPhyFolder, sourceFolder.DisplayName, destPhyFolderName);
                                }
                            }
                        }
                    }
            }
            // Runs after the suspender is disposed, so distribution has already resumed when the
            // large update ends.
            EndingLargeUpdate();

            // Turn the batching off
            if (destFolder is ICyComponentManager container1)
            {
                // Ends the batch mode that was turned on when destFolder is a component manager.
                container1.BatchUpdateInProgress = false;
            }

            return err;
        }


        /// <summary>
        /// Given an itemInAComponent, this method finds the component that it is a part of
        /// </summary>
        /// <param name="itemInAComponent"></param>
        /// <returns></returns>
        internal static CyPrjMgmtComponent FindComponent(CyPrjMgmtItem itemInAComponent)
        {
            // An item that is already a component is returned as it is. A null item gives null.
            CyPrjMgmtComponent component = itemInAComponent as CyPrjMgmtComponent;
            if ((itemInAComponent != null) && (component == null))
            {
                ICyBaseContainer comp = itemInAComponent.Parent;
                component = comp as CyPrjMgmtComponent;
                // Walks up the parent chain until it finds a component or runs out of parents, in
                // which case the method returns null.
                for( ; (comp != null) && (component == null); comp = comp.Parent, component = comp as CyPrjMgmtComponent );
            }
            return component;
        }

    }
}
