/*
 * Brings code-generation output into the project tree. GetAllGenFileInfos pairs each generated
 * path with an earlier generated project file of the same file name, and GetUpdatedFileInfos keeps
 * only the entries that need work. GetWritablePermission checks out, through source control, the
 * read-only project files those entries will overwrite. UpdateGenFilesHelper copies generated
 * files into GenArchitectureDir and registers them. UpdateRefFilesHelper copies referenced files
 * to their target paths, choosing a container from processor and toolchain folders or from
 * generated-source subfolders. UpdateCoreSpecificFolders separately moves main files and per-core
 * folders when a device change switches between one usable processor and several.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Templates;

using NorleNo.Common.Db.DeviceDb.Catalog;

using NorleNo.Framework.SCCMgr;

namespace NorleNo.Common.ProjMgmt.Model
{
    public partial class CyPrjMgmtProjectPrivoNoExe : CyPrjMgmtProjectExe, ICyComponentManager
    {
        /// <summary>
        /// For each entry, the destination is GenArchitectureDir plus the file name of the
        /// generated file. A file with no project entry is registered and then copied. A file with
        /// an entry is reparented, copied, renamed if only its letter case differs, and given the
        /// new build type. The loop stops at the first failing entry and returns that error, and
        /// files already handled stay as they are.
        /// </summary>
        private CyErr UpdateGenFilesHelper(List<CyCodeGenFileInfo> filesToUpdate)
        {
            CyErr err = CyErr.Ok;

            foreach (CyCodeGenFileInfo info in filesToUpdate)
            {
                CyPrjMgmtFile prjFile = info.ProjectFile;
                CyAbsPath newGeneratedFile = info.PhysicalFilePath;

                string virtualPath = info.VirtualFilePath;
                string genFileName = newGeneratedFile.FileName.ToString();
                // Only the file name is kept, so a generated file at gen/sub/foo.c lands directly
                // in GenArchitectureDir as foo.c, without sub.
                var genDstFileRslt = GenArchitectureDir.Append(genFileName);

                if (genDstFileRslt.IsNotOk)
                {
                    // Returning here skips every remaining entry, while earlier entries have
                    // already been copied and added.
                    return genDstFileRslt.Error;
                }

                var genDstFile = genDstFileRslt.Value;

                // If a prjFile doesn't exist, add it
                if (prjFile == null)
                {
                    // The project entry is created before the file exists at its destination, and
                    // the copy runs only when that add succeeds.
                    err = AddNewGenFile(genDstFile, info.BuildType, virtualPath);
                    if (err.IsOk)
                    {
                        // copy new file directly to the generated architecture folder
                        err = newGeneratedFile.Copy(genDstFile, CyCopyFlags.CREATE_DIRS | CyCopyFlags.MAKE_WRITEABLE);
                        if (err.IsNotOk)
                        {
                            string error = string.Format(CyPrjMgmtResource.FailedToCopyFile, newGeneratedFile, genDstFile.ToString(), err.Message);
                            CyPrjMgr.BuildStsMsgWriter.WriteLine(error);
                        }
                    }
                }
                else
                {
                    // The parent is brought in line with the virtual path before the copy, whether
                    // or not the copy later succeeds.
                    CheckAndUpdateParent(prjFile, virtualPath);

                    // A failed copy is logged and also left in err, so the check at the end of the
                    // iteration stops the loop.
                    err = newGeneratedFile.Copy(genDstFile, CyCopyFlags.CREATE_DIRS | CyCopyFlags.MAKE_WRITEABLE);
                    if (err.IsNotOk)
                    {
                        string error = string.Format(CyPrjMgmtResource.FailedToCopyFile, newGeneratedFile, genDstFile.ToString(), err.Message);
                        CyPrjMgr.BuildStsMsgWriter.WriteLine(error);
                    }

                    // Renaming happens only when the names match ignoring case but differ exactly.
                    // For example, "Foo.c" in the project and "foo.c" generated renames the item
                    // to "foo.c", while equal names or unrelated names leave it alone.
                    if (String.Equals(prjFile.DisplayName, genFileName, StringComparison.OrdinalIgnoreCase)
                        && !String.Equals(prjFile.DisplayName, genFileName))
                    {
                        prjFile.Rename(genFileName, CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER);
                    }

                    // this function assumes that newGeneratedFile.BuildType has been set, since it doesn't know what it is.
                    prjFile.BuildType = info.BuildType;
                }

                // Any error left by the add, the copy or the earlier steps ends processing of the
                // list here.
                if (err.IsNotOk)
                {
                    break;
                }
            }

            return err;
        }

        /// <summary>
        /// Builds a path under root from the file's name and lengthens it with enclosing folder
        /// names while it clashes with other files. Each other file in conflicts is tested once, in
        /// list order, by a case-insensitive EndsWith on its physical path. For example, file
        /// p/q/r.h with conflict s/r.h gives "q/r.h" under root. If a later conflict ends with
        /// q/r.h, the name becomes "p/q/r.h". The file itself is skipped when it appears in
        /// conflicts.
        /// </summary>
        private static CyRsltOrErr<CyAbsPath> GetUniqePathForRefFile(CyAbsPath root, CyPathFile file, List<CyPathFile> conflicts)
        {
            string newVirtualPath = Path.GetDirectoryName(file.PhysicalFilePath.ToString());
            string newDisplayName = Path.GetFileName(file.PhysicalFilePath.ToString());

            foreach (CyPathFile f in conflicts)
            {
                // EndsWith compares plain text, not path segments, so a conflict named xr.h also
                // matches r.h and adds a folder layer.
                if ((file != f) && f.PhysicalFilePath.ToString().EndsWith(newDisplayName, StringComparison.CurrentCultureIgnoreCase))
                {
                    // One name conflict is where two files both have the basename of their containing folder. e.g
                    // Configuration/Bootloadable/Bootloadable.cydwr and Configuration/Bootloadable/Bootloadable.h
                    // The solution to this is to search deeper up the tree for basenames to use and add a new enclosing layer to existing names
                    // e.g:
                    // target/Configuration.cydwr
                    //        /Bootloadable/Bootloadable/Bootloadable.cydwr  (1)
                    //                            /Bootloadable.h (2)
                    //
                    // In this case the new path to file (2) will now be: target/Bootloadable/Bootloadable.h

                    var newConflictDisplayName = Path.GetFileName(newVirtualPath);
                    // Each match moves one folder up: the last folder of newVirtualPath becomes
                    // the new leading part of the display name.
                    newVirtualPath = Path.GetDirectoryName(newVirtualPath);
                    newDisplayName = Path.Combine(newConflictDisplayName, newDisplayName);
                }
            }

            return root.Append(newDisplayName);
        }

        /// <summary>
        /// Config files are copied only when the target is missing, or when it differs from the
        /// source and overwriting is allowed, and then the old copy is backed up first. Non-config
        /// files are copied on every pass into a generated-source subfolder. In both cases a
        /// project file that already exists is made visible, and a missing one is added. A failing
        /// entry stops the loop, except for the backup-and-overwrite path of an existing config
        /// file.
        /// </summary>
        private CyErr UpdateRefFilesHelper(List<CyCodeGenFileInfo> filesToUpdate)
        {
            CyErr err = CyErr.Ok;

            foreach (CyCodeGenFileInfo info in filesToUpdate)
            {
                CyAbsPath newFile = info.TargetPath;
                CyAbsPath newGeneratedFile = info.PhysicalFilePath;
                CyPrjMgmtFile prjFile = info.ProjectFile;
                
                if (info.IsConfig)
                {
                    if (!newFile.FileExists)
                    {
                        string containingFolder = Path.GetDirectoryName(newFile.ToString());
                        
                        // The out parameter of Exists gives err its value, and CreateDirectory
                        // replaces it when the folder is missing. The copy runs only if whichever
                        // call ran last reports Ok.
                        if (!CyDirectory.Exists(containingFolder, out err))
                        {
                            err = CyDirectory.CreateDirectory(containingFolder);
                        }

                        if (err.IsOk)
                        {
                            // CopyRefFile copies only when info.CopyLocal is set; otherwise it
                            // returns Ok without copying, and the entry is still added to the
                            // project below.
                            err = CopyRefFile(info, newFile, newGeneratedFile, CyCopyFlags.CREATE_DIRS | CyCopyFlags.OVERWRITE);
                        }
                    }
                    else
                    {
                        // err is Ok on entry here, because an earlier failing entry would already
                        // have ended the loop. An existing config file that matches its source, or
                        // that may not be overwritten, is left untouched.
                        if (info.PrjFileDifferentFromSourceFile && info.OverwriteExisting)
                        {
                            err = BackupAsOld(newFile);
                            if (err.IsOk)
                            {
                                err = CopyRefFile(info, newFile, newGeneratedFile, CyCopyFlags.CREATE_DIRS | CyCopyFlags.MAKE_WRITEABLE);
                                if (err.IsOk && prjFile != null)
                                {
                                    prjFile.BuildType = info.BuildType;
                                }
                            }
                            // Resetting err keeps a failed backup or copy of an existing config
                            // file from stopping the remaining files. BackupAsOld and CopyRefFile
                            // have already written any copy failure to the build status output.
                            err = CyErr.Ok;
                        }
                    }

                    if (prjFile != null)
                    {
                        SetFileVisible(prjFile);
                    }
                    else
                    {
                        // A new config file is added only when creating the directory and copying
                        // it succeeded, or when the target already existed.
                        if (err.IsOk)
                        {
                            CyPrjMgmtBaseContainer folder = GetContainerOfConfigRefFile(info);
                            err = AddRefFileToProject(info, newFile, folder, true);
                        }
                    }
                }
                else
                {
                    if (prjFile != null)
                    {
                        SetFileVisible(prjFile);
                    }

                    CyPrjMgmtPhyFolder genSubFolder;
                    // The subfolder is found or created before copying, and the copy and add are
                    // skipped when it cannot be created.
                    err = GetOrCreateGenSourceSubFolder(info, out genSubFolder);

                    if (err.IsOk)
                    {
                        // Unlike config files, non-config files are copied whether or not the
                        // target exists and without a backup.
                        err = CopyRefFile(info, newFile, newGeneratedFile, CyCopyFlags.CREATE_DIRS | CyCopyFlags.MAKE_WRITEABLE);

                        if (err.IsOk)
                        {
                            if (prjFile == null)
                            {
                                err = AddRefFileToProject(info, newFile, genSubFolder, false);
                            }
                            else
                            {
                                // update properties
                                prjFile.BuildType = info.BuildType;
                            }
                        }
                    }
                }

                if (err.IsNotOk)
                {
                    break;
                }
            }

            return err;
        }

        /// <summary>
        /// Gives tests access to the private container lookup at internal visibility, and hides it
        /// from default editor member lists.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal CyPrjMgmtBaseContainer Test_GetContainerOfConfigRefFile(CyCodeGenFileInfo info)
        {
            return GetContainerOfConfigRefFile(info);
        }

        /// <summary>
        /// Starts at the project root. On a device with more than one usable processor, the build
        /// type picks the folder of the one matching core: its source subfolder for C or assembly,
        /// its header subfolder for headers, or the core folder itself otherwise. If a second core
        /// folder matches, the result falls back to the root. With exactly one toolchain, the
        /// result then moves into a folder named after it, which is created when absent. For
        /// example, a header valid only for the second core goes to that core's header folder.
        /// </summary>
        private CyPrjMgmtBaseContainer GetContainerOfConfigRefFile(CyCodeGenFileInfo info)
        {
            // calling MatchingFilters(...).Single(...) doesn't work here because this file should belong
            // to a specific host and target, but may belong to everything, or to everything in Platform 1, or everything in PrivoNo3, etc.
            CyPrjMgmtBaseContainer folder = this;
            CyBuildType buildType = info.BuildType;

            // first add any processor folders
            if (buildType.Processors != null && SelectedDevice.UsableProcessors.Count > 1)
            {
                // coreIdx advances for every usable processor, including skipped ones, so it
                // matches the processor's position in UsableProcessors and the folder names made
                // from that position.
                int coreIdx = 0;
                foreach (var proc in SelectedDevice.UsableProcessors)
                {
                    if (buildType.IsValidFor(proc))
                    {
                        string coreName = CyPrjTemplates.GenCoreFolderName(proc, coreIdx);
                        CyPrjMgmtMCUFolder processorFolder = FindItemByDisplayName<CyPrjMgmtMCUFolder>(coreName);

                        if (processorFolder != null)
                        {
                            CyPrjMgmtMCUFolder procSpecificFolder = null;

                            if (buildType.FileType == CyFileType.SOURCE_C || buildType.FileType == CyFileType.SOURCE_ASM)
                            {
                                procSpecificFolder = CyPrjTemplates.GetSourceFolder(processorFolder);
                            }
                            else if (buildType.FileType == CyFileType.HEADER)
                            {
                                procSpecificFolder = CyPrjTemplates.GetHeaderFolder(processorFolder);
                            }
                            else
                            {
                                procSpecificFolder = processorFolder;
                            }

                            // Only processors whose core folder exists count here, so a matching
                            // processor with no folder does not trigger the fallback.
                            if (folder == this)
                            {
                                // If the template helper returns no source or header subfolder,
                                // the core folder itself is used.
                                folder = procSpecificFolder ?? processorFolder;
                            }
                            else
                            {
                                // error, not handled. let default handling process it
                                folder = this;
                                break;
                            }
                        }
                    }

                    coreIdx++;
                }
            }

            // second add toolchain
            if (buildType.Toolchains != null && buildType.Toolchains.Count == 1)
            {
                string toolName = buildType.Toolchains[0];
                CyErr err;
                CyPrjMgmtBaseContainer toolFolder = null;

                // Within the chosen folder, a filter matching the file's virtual path is preferred
                // when one exists.
                folder = folder.FindMatchingFilter(info.VirtualFilePath) ?? folder;

                // Only the top level is searched. An item with the toolchain's name that is not a
                // folder yields null through the as cast, which leaves folder unchanged.
                CyPrjMgmtItem baseItem = folder.FindItemByDisplayName<CyPrjMgmtItem>(toolName, SearchOption.TopDirectoryOnly, false);

                if (baseItem != null)
                {
                    toolFolder = baseItem as CyPrjMgmtFolder;
                }
                else if (folder is CyPrjMgmtProject)
                {
                    // A toolchain folder is created only when no item of that name exists. If
                    // creation fails, the file stays in the current folder.
                    ICyFolder newt = ((CyPrjMgmtProject)folder).CreateFolder(toolName, out err);
                    toolFolder = err.IsOk ? newt as CyPrjMgmtBaseContainer : null;
                }
                else if (folder is CyPrjMgmtFolder)
                {
                    ICyFolder newt = ((CyPrjMgmtFolder)folder).CreateFolder(toolName, out err);
                    toolFolder = err.IsOk ? newt as CyPrjMgmtBaseContainer : null;
                }

                if (toolFolder != null)
                {
                    folder = toolFolder;
                }
            }

            return folder;
        }

        /// <summary>
        /// Walks the directory part of the virtual path below the GenArchitectureDir folder,
        /// finding or creating one physical folder per segment. For example, a virtual path a/b/x.c
        /// yields folder a, then a/b inside it. Segments equal to "." are skipped.
        /// </summary>
        private CyErr GetOrCreateGenSourceSubFolder(CyCodeGenFileInfo info, out CyPrjMgmtPhyFolder folder)
        {
            CyErr err = CyErr.Ok;

            var genSource = this.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(GenArchitectureDir);

            // Create virtual folders to match those inside COMPONENT_SOURCE/Generated_Source/PrivoNo5
            var virtualFolders = Path.GetDirectoryName(info.VirtualFilePath).Split(Path.DirectorySeparatorChar);

            folder = genSource;

            foreach (var vf in virtualFolders)
            {
                if (vf != ".")
                {
                    var childFolder = folder.FindItemByDisplayName<CyPrjMgmtPhyFolder>(vf);
                    if (childFolder == null)
                    {
                        // The new folder's virtual name joins the parent's virtual name with the
                        // segment. folder is replaced before err is checked, so on failure the out
                        // value is whatever CreatePhyFolder returned.
                        childFolder = folder.CreatePhyFolder(Path.Combine(folder.VirtualName, vf), out err);
                    }
                    folder = childFolder;
                }
                if (err.IsNotOk)
                {
                    break;
                }
            }

            return err;
        }

        /// <summary>
        /// Rearranges the per-core folders and main files when the number of usable processors
        /// changes between one and many. Any other change does nothing. Every exception is
        /// written to the build status output and not rethrown, so a partial rearrangement is
        /// possible and is not returned to the caller.
        /// </summary>
        private void UpdateCoreSpecificFolders(ICyDcDevice newDevice)
        {
            // Both branches compare newDevice with m_selectedDevice, so the field must still hold
            // the previous device while this runs.
            CyErr err = CyErr.Ok;

            try
            {
                // One-to-many branch: cyapicallbacks.h is taken out of the top header folder, the
                // single main file is removed, and empty top folders are dropped. Shared and
                // per-core folders are then added, one main file is added per core, and
                // cyapicallbacks.h is re-added to the shared folder.
                if (newDevice.UsableProcessors.Count > 1 && m_selectedDevice.UsableProcessors.Count == 1)
                {
                    var headerFolder = this.FindItemByDisplayName<CyPrjMgmtFolder>(CyPrjMgmtResource.HeaderFilesFolderName);

                    CyPrjMgmtFile cyapicallbacks = null;

                    if (headerFolder != null)
                    {
                        // The file object is kept so that the same project item can be added to
                        // the shared folder after the per-core folders exist.
                        cyapicallbacks = headerFolder.FindItemByDisplayName<CyPrjMgmtFile>("cyapicallbacks.h");
                        if (cyapicallbacks != null)
                        {
                            err = headerFolder.RemoveFile(cyapicallbacks);
                        }

                        err = RemoveIfEmptyFolder(headerFolder);
                    }

                    // remove original main.c
                    if (err.IsOk)
                    {
                        // The main file to remove is named from the old device and its first
                        // processor, because that is the name it was created with.
                        var mainCName = GenerateMainFileName(m_selectedDevice, m_selectedDevice.UsableProcessors[0]);
                        var sourceFolder = this.FindItemByDisplayName<CyPrjMgmtFolder>(CyPrjMgmtResource.SourceFilesFolderName);
                        
                        if (sourceFolder != null)
                        {
                            var mainFile = sourceFolder.FindItemByDisplayName<CyPrjMgmtFile>(mainCName);
                            if (mainFile != null)
                            {
                                err = sourceFolder.RemoveFile(mainFile);
                            }

                            err = RemoveIfEmptyFolder(sourceFolder);
                        }
                    }

                    var sharedFilesFolder = this.FindItemByDisplayName<CyPrjMgmtMCUFolder>(CyPrjMgmtResource.SharedFilesFolderName); 

                    if (err.IsOk && sharedFilesFolder == null)
                    {
                        err = CyPrjTemplates.AddSharedFilesFolder(Project);
                    }

                    if (err.IsOk)
                    {
                        err = CyPrjTemplates.AddHeaderFilesSourceFilesFolders(Project, newDevice.UsableProcessors);
                    }

                    if (err.IsOk)
                    {
                        int coreIdx = 0;
                        foreach (var proc in newDevice.UsableProcessors)
                        {
                            var coreName = CyPrjTemplates.GenCoreFolderName(proc, coreIdx);
                            var coreFolder = this.FindItemByDisplayName<CyPrjMgmtMCUFolder>(coreName);
                            var subSourceFolder = coreFolder.FindItemByDisplayName<CyPrjMgmtMCUFolder>(CyPrjMgmtResource.SourceFilesFolderName);
                            var mainFileName = GenerateMainFileName(newDevice, proc);

                            // Each core's main file path joins the core folder's virtual
                            // directory, its source subfolder's virtual directory and the
                            // per-processor main file name.
                            var mainFilePath = Path.Combine(coreFolder.VirtualDirectoryName, subSourceFolder.VirtualDirectoryName, mainFileName);
                            CyAbsPath cn = CyAbsPath.Convert(mainFilePath).Value;

                            // When the die has at most one processor in total, the plain C build
                            // type is used. Otherwise, on a two-processor die for example, each
                            // main file is bound to its own processor and processor type.
                            var buildType = (newDevice.HardwareDie.AllProcessors.Count <= 1)
                                                ? CyBuildType.SOURCE_C
                                                : new CyBuildType(CyFileType.SOURCE_C, new CyDcProcessorType[] { proc.Type }, new CyDcProcessor[] { proc });

                            // add main.c
                            err = AddMainCfile(newDevice, proc, cn, buildType, subSourceFolder);
                            if (err.IsNotOk)
                            {
                                break;
                            }

                            ++coreIdx;
                        }
                    }

                    // The shared folder is looked up again because AddSharedFilesFolder may have
                    // created it after the first lookup returned null.
                    sharedFilesFolder = this.FindItemByDisplayName<CyPrjMgmtMCUFolder>(CyPrjMgmtResource.SharedFilesFolderName); 
                    if (err.IsOk && sharedFilesFolder != null && cyapicallbacks != null)
                    {
                        err = sharedFilesFolder.AddFile(cyapicallbacks);
                    }
                }
                else if (newDevice.UsableProcessors.Count == 1 && m_selectedDevice.UsableProcessors.Count > 1)
                {
                    // get shared files before they are removed
                    CyPrjMgmtMCUFolder sharedFilesFolder =
                        this.FindItemByDisplayName<CyPrjMgmtMCUFolder>(CyPrjMgmtResource.SharedFilesFolderName);

                    // Many-to-one branch: cyapicallbacks.h is taken out of the shared folder,
                    // top-level source and header folders are ensured, and each old core's main
                    // file and empty folders are removed. A single main file for the new processor
                    // is then added, and cyapicallbacks.h goes back into the header folder.
                    CyPrjMgmtFile cyapicallbacks = null;
                    if (sharedFilesFolder != null)
                    {
                        cyapicallbacks = sharedFilesFolder.FindItemByDisplayName<CyPrjMgmtFile>("cyapicallbacks.h");
                        if (cyapicallbacks != null)
                        {
                            err = sharedFilesFolder.RemoveFile(cyapicallbacks);
                        }
                        err = RemoveIfEmptyFolder(sharedFilesFolder);
                    }

                    // remove main.c for multi device
                    var sourceFolder = this.FindItemByDisplayName<CyPrjMgmtFolder>(CyPrjMgmtResource.SourceFilesFolderName);
                    var headerFolder = this.FindItemByDisplayName<CyPrjMgmtFolder>(CyPrjMgmtResource.HeaderFilesFolderName);
                    if (err.IsOk && sourceFolder == null)
                    {
                        err = CyPrjTemplates.AddSourceFilesFolder(Project);
                    }

                    if (err.IsOk && headerFolder == null)
                    {
                        err = CyPrjTemplates.AddHeaderFilesFolder(Project);
                    }
                    
                    // The core index follows the old device's processor order, so the generated
                    // names match the core folders made for it.
                    int coreIdx = 0;
                    foreach (var proc in m_selectedDevice.UsableProcessors)
                    {
                        var coreName = CyPrjTemplates.GenCoreFolderName(proc, coreIdx);
                        var coreFolder = this.FindItemByDisplayName<CyPrjMgmtMCUFolder>(coreName);
                        if (coreFolder != null)
                        {
                            var subSourceFolder = coreFolder.FindItemByDisplayName<CyPrjMgmtMCUFolder>(CyPrjMgmtResource.SourceFilesFolderName);
                            if (subSourceFolder != null)
                            {
                                var mainCName = GenerateMainFileName(m_selectedDevice, proc);
                                var mainFile = subSourceFolder.FindItemByDisplayName<CyPrjMgmtFile>(mainCName);
                                if (mainFile != null)
                                {
                                    err = subSourceFolder.RemoveFile(mainFile);
                                }

                                err = RemoveIfEmptyFolder(subSourceFolder);
                            }

                            // The core folder is removed only if no file is left anywhere beneath
                            // it, and the result of this call is not kept in err.
                            RemoveIfEmptyFolder(coreFolder);
                        }
                        
                        if (err.IsNotOk)
                        {
                            break;
                        }

                        ++coreIdx;
                    }

                    if (err.IsOk)
                    {
                        var mainCName = GenerateMainFileName(newDevice, newDevice.UsableProcessors[0]);
                        // The new main file sits in the project's virtual directory, named for the
                        // new device's only usable processor.
                        var mainFilePath = Path.Combine(Project.VirtualDirectoryName, mainCName);
                        CyAbsPath cn = CyAbsPath.Convert(mainFilePath).Value;

                        sourceFolder = this.FindItemByDisplayName<CyPrjMgmtFolder>(CyPrjMgmtResource.SourceFilesFolderName);
                        if (sourceFolder != null)
                        {
                            err = AddMainCfile(newDevice, newDevice.UsableProcessors[0], cn, CyBuildType.SOURCE_C, sourceFolder);
                        }
                    }

                    if (err.IsOk)
                    {
                        // The header folder is looked up again, since it may have just been
                        // created by AddHeaderFilesFolder.
                        var cfPrjFolder = this.FindItemByDisplayName<CyPrjMgmtFolder>(CyPrjMgmtResource.HeaderFilesFolderName);
                        if (cfPrjFolder != null && cyapicallbacks != null)
                        {
                            err = cfPrjFolder.AddFile(cyapicallbacks);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is written, and steps completed before the throw stay
                // in place.
                CyPrjMgr.BuildStsMsgWriter.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Counts project files at every depth below the folder and removes the folder only when
        /// there are none, so a folder holding only empty subfolders is removed too. Exceptions
        /// from the search or removal are returned as a CyErr.
        /// </summary>
        private CyErr RemoveIfEmptyFolder(CyPrjMgmtFolder folder)
        {
            var err = CyErr.Ok;

            try
            {
                var customization = new CyFindCustomization<CyPrjMgmtFile>(SearchOption.AllDirectories,
                                                                                false);
                var enumerable = folder.FindAll<CyPrjMgmtFile>(customization);

                if (enumerable.Count() == 0)
                {
                    RemoveItem(folder);
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }

            return err;
        }

        /// <summary>
        /// An existing file on disk is wrapped in a project file and added as it is, so its content
        /// is kept. Otherwise a project file is created and its content is generated from the
        /// template, but only if creation succeeded.
        /// </summary>
        private static CyErr AddMainCfile(ICyDcDevice device, CyDcProcessor proc, CyAbsPath cn, CyBuildType buildType, CyPrjMgmtFolder sourceFolder)
        {
            CyErr err = CyErr.Ok;

            if (cn.FileExists)
            {
                // add the existing main.c file
                CyPrjMgmtFile newFile = new CyPrjMgmtFile(cn, buildType, false);
                err = sourceFolder.AddFile(newFile);
            }
            else
            {
                // create a new main.c file
                sourceFolder.CreateFile(cn, buildType, out err);
                if (err.IsOk)
                {
                    err = CyPrjTemplates.GenerateMainFile(proc, device, cn.ToString());
                }
            }

            return err;
        }

        /// <summary>
        /// Returns Ok without touching disk when info.CopyLocal is not set. A failed copy is
        /// written to the build status output as well as returned.
        /// </summary>
        private CyErr CopyRefFile(CyCodeGenFileInfo info, CyAbsPath newFilePath, CyAbsPath generatedFilePath, CyCopyFlags copyFlags)
        {
            CyErr err = CyErr.Ok;

            if (info.CopyLocal)
            {
                err = generatedFilePath.Copy(newFilePath, copyFlags);
                // The file is made writable and stamped with the current UTC time only when the
                // copy succeeded.
                if (err.IsOk)
                {
                    newFilePath.MakeWriteable();
                    // Stamping the current time makes the copied target newer than the generated
                    // file it came from.
                    newFilePath.SetLastWriteTimeUtc(DateTime.UtcNow);
                }

                if (err.IsNotOk)
                {
                    string error = string.Format(CyPrjMgmtResource.FailedToCopyFile, generatedFilePath, newFilePath.ToString(), err.Message);
                    CyPrjMgr.BuildStsMsgWriter.WriteLine(error);
                }
            }

            return err;
        }

        /// <summary>
        /// Picks the first unused backup name and copies the file there. For example, if foo.c.old
        /// and foo.c.old.1 exist, the backup goes to foo.c.old.2. If the name cannot be converted
        /// to a path, no copy is made and Ok is returned.
        /// </summary>
        private static CyErr BackupAsOld(CyAbsPath file)
        {
            string oldFilePath = file.ToString();
            bool bNotDone = true;
            int count = 1;
            string extension = ".old";
            string newPath = oldFilePath + extension;
            while (bNotDone)
            {
                if (File.Exists(newPath))
                {
                    newPath = oldFilePath + string.Format("{0}.{1}", extension, count++);
                }
                else
                {
                    bNotDone = false;
                }
            }

            CyErr err = CyErr.Ok;
            var oldfileRslt = CyAbsPath.Convert(newPath);
            if (oldfileRslt.IsOk)
            {
                err = file.Copy(oldfileRslt.Value, CyCopyFlags.CREATE_DIRS | CyCopyFlags.OVERWRITE);
            }

            if (err.IsNotOk)
            {
                string error = string.Format(CyPrjMgmtResource.FailedToCopyFile, file.ToString(), newPath, err.Message);
                CyPrjMgr.BuildStsMsgWriter.WriteLine(error);
            }

            return err;
        }

        /// <summary>
        /// Wraps the path in a new project file and adds it to the container. A failure is logged
        /// with the path and this project. On success, the build type is set again and config files
        /// are flagged as added by code generation.
        /// </summary>
        private CyErr AddRefFileToProject(CyCodeGenFileInfo info, CyAbsPath newFilePath, ICyFileContainer container, bool configFile = false)
        {
            CyPrjMgmtFile newPrjFile = new CyPrjMgmtFile(newFilePath, info.BuildType, false);
            CyErr err = container.AddFile(newPrjFile);

            if (err.IsNotOk)
            {
                string error = string.Format(CyPrjMgmtResource.FailedAddingItem, newFilePath, this, err.Message);
                CyPrjMgr.BuildStsMsgWriter.WriteLine(error);
            }
            else
            {
                // this function assumes that prjFile.BuildType has been set, since it doesn't know what it is.
                newPrjFile.BuildType = info.BuildType;

                if (configFile)
                {
                    newPrjFile.AddedByCodeGen = true;
                }
            }

            return err;
        }

        /// <summary>
        /// Collects the read-only project files that are about to be overwritten and checks them
        /// out in a single source-control call made with the project's canonical name. With nothing
        /// to check out, no call is made and Ok is returned. Otherwise the first failing result in
        /// enumeration order is returned.
        /// </summary>
        private CyErr GetWritablePermission(List<CyPrjMgmtFile> allReadonlyFiles, List<CyCodeGenFileInfo> generatedFilesToUpdate, List<CyCodeGenFileInfo> referencedFilesToUpdate)
        {
            List<string> filesToCheckout = new List<string>();

            foreach (CyPrjMgmtFile readonlyFile in allReadonlyFiles)
            {
                // A read-only file qualifies if any generated entry owns it, or if a referenced
                // entry owns it, differs from its source, and is either non-config or allowed to
                // overwrite.
                if (generatedFilesToUpdate.Find(delegate(CyCodeGenFileInfo info) { return info.ProjectFile == readonlyFile; }) != null ||
                    referencedFilesToUpdate.Find(delegate(CyCodeGenFileInfo info) { return (info.ProjectFile == readonlyFile) && info.PrjFileDifferentFromSourceFile && (info.IsConfig == false || info.OverwriteExisting); }) != null)
                {
                    filesToCheckout.Add(readonlyFile.CanonicalName.ToString());
                }
            }

            CyErr error = CyErr.Ok;
            if (filesToCheckout.Count > 0)
            {
                CySCCMgr sccMgr = CySCCMgr.GetAppPlugin();
                IEnumerable<KeyValuePair<string, CyErr>> errors =
                    sccMgr.Checkout(CanonicalName.ToString(), filesToCheckout, false);

                foreach (KeyValuePair<string, CyErr> err in errors)
                {
                    if (err.Value.IsNotOk)
                    {
                        error = err.Value;
                        break;
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// Keeps entries with no project file, entries whose file differs from the new output,
        /// hidden entries so they can be made visible again, and unchanged entries whose parent
        /// name changed. For example, an unchanged visible file under the same parent is dropped.
        /// PrjFileDifferentFromSourceFile is set only on entries kept by the first test.
        /// </summary>
        private List<CyCodeGenFileInfo> GetUpdatedFileInfos(List<CyCodeGenFileInfo> fileInfos)
        {
            List<CyCodeGenFileInfo> ret = new List<CyCodeGenFileInfo>();

            foreach (CyCodeGenFileInfo info in fileInfos)
            {
                CyPrjMgmtFile prjFile = info.ProjectFile;
                if (prjFile != null)
                {
                    // check if it is different from source file
                    var srcPath = info.PhysicalFilePath;
                    bool isSameFile = IsGenFileSameAsCurFile(prjFile, srcPath, info.BuildType);

                    if (!isSameFile || prjFile.Hidden)
                    {
                        info.PrjFileDifferentFromSourceFile = !isSameFile;
                        ret.Add(info);
                    }
                    else
                    {
                        if (info.ParentNameChanged)
                        {
                            ret.Add(info);
                        }
                    }
                }
                else
                {
                    ret.Add(info);
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds one info per generated path and matches it by file name against
        /// oldGeneratedFiles. Each matched file is removed from that caller-owned list, so
        /// afterwards it holds only earlier files with no counterpart in this output. A path that
        /// cannot be converted returns an error at once and discards the infos built so far.
        /// oldGeneratedFiles keeps the removals already made.
        /// </summary>
        private CyRsltOrErr<List<CyCodeGenFileInfo>> GetAllGenFileInfos(CyPathDictionary<CyBuildItem> updatedFiles, List<CyPrjMgmtFile> oldGeneratedFiles)
        {
            var allInfos = new List<CyCodeGenFileInfo>();

            foreach (KeyValuePair<string, CyBuildItem> updatedFile in updatedFiles)
            {
                var genPath = updatedFile.Key;
                var buildItem = updatedFile.Value;

                string updatedFileName = Path.GetFileName(genPath);
                // Only the first file with an equal display name is taken, so files of the same
                // name in different folders pair in list order.
                CyPrjMgmtFile origGenFile = oldGeneratedFiles.Find(delegate(CyPrjMgmtFile info) { return CyBasic.StringEqual(updatedFileName, info.DisplayName); });
                var addedPrjFile = origGenFile != null;
                var itemWithParentNameChanged = false;

                if (addedPrjFile)
                {
                    // check if parent is different than what it used to be and update if necessary
                    if (!string.IsNullOrEmpty(buildItem.Parent) && !string.IsNullOrEmpty(origGenFile.Parent.VirtualName) && origGenFile.Parent.VirtualName != buildItem.Parent)
                    {
                        // A parent change is flagged only when both the old and the new parent
                        // names are non-empty and differ.
                        itemWithParentNameChanged = true;
                    }

                    oldGeneratedFiles.Remove(origGenFile);
                }

                var genPathRslt = CyAbsPath.Convert(genPath);
                if (genPathRslt.IsOk)
                {
                    var info = new CyCodeGenFileInfo(
                        buildItem.Parent,
                        genPathRslt.Value,
                        buildItem.BuildType,
                        origGenFile,
                        true,
                        itemWithParentNameChanged,
                        false,
                        null,
                        false,
                        false);

                    allInfos.Add(info);
                }
                else
                {
                    var error = new CyErr("Unable to include generated file: '{0}'. {1}", genPath, genPathRslt.Error.Message);
                    return new CyRsltOrErr<List<CyCodeGenFileInfo>>(error);
                }
            }

            return new CyRsltOrErr<List<CyCodeGenFileInfo>>(allInfos);
        }
    }
}
