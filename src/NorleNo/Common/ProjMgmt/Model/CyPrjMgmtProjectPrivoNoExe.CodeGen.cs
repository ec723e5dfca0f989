/*
 * Decides whether code generation must run again, runs the generation build step, and places
 * generated and referenced files into the project tree under the generated-files and architecture
 * folders while keeping their hidden state consistent. CodeGenStep asks IsCodeGenUpToDate, runs
 * EvreRenMgr.GenerateCode in a cleaned temp directory, calls UpdateProject, and then registers a
 * CyCodeGenDepUserInfo record. IsCodeGenUpToDate later reads that record as its baseline, and
 * CleanStep removes it, so the next check reports OutOfDate. The saved code-gen command line in
 * m_cmdLineData is shared the same way. LinkStep adds code-sharing validation and linker fragments
 * before the base link.
 */
using System;
using System.IO;
using System.Diagnostics;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Customizer;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Framework.SCCMgr;
using NorleNo.Extensions.Scc;
using System.Collections.Generic;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    ///  PrivoNo Executable Project 
    /// </summary>
    public partial class CyPrjMgmtProjectPrivoNoExe : CyPrjMgmtProjectExe
    {
        # region Private / Internal Methods
        /// <summary>
        /// Builds one CyCodeGenFileInfo per referenced file in two passes. The first pass counts
        /// clashing names of copy-local config files, and the second computes each destination and
        /// pairs it with an existing project file. Config files go to the project DirectoryName and
        /// all other files go under GenArchitectureDir. Matched files are removed in place from
        /// oldProjectFiles or userspaceFilesAddedByUser, so after the call those lists hold only
        /// entries that no reference maps to. The first failure stops the loop, and only the error
        /// is returned, never a partial list.
        /// </summary>
        private CyRsltOrErr<List<CyCodeGenFileInfo>> GetAllRefFileInfos(CyReferencePathDict refPathDict,
                                                                        List<CyPrjMgmtFile> oldProjectFiles,
                                                                        List<CyPrjMgmtFile> userspaceFilesAddedByUser)
        {
            // Copied into a list because the references are walked twice and both passes must see
            // the same files in the same order.
            List<System.Tuple<string, CyPathFile>> allRefFilesList = new List<System.Tuple<string, CyPathFile>>(refPathDict.GetFiles());
            Dictionary<string, List<CyPathFile>> configNamesToFile = new Dictionary<string, List<CyPathFile>>();

            foreach (System.Tuple<string, CyPathFile> tup in allRefFilesList)
            {
                string otherName = tup.Item1;
                CyPathFile curFile = tup.Item2;
                // Only copy-local config files are grouped, so the dictionary lookup below happens
                // only when CopyLocal is true; the && short-circuit keeps it from looking up a
                // missing key.
                if (curFile.IsConfig && curFile.CopyLocal)
                {
                    string fileNameLower = curFile.FileName.ToLowerInvariant();
                    List<CyPathFile> values;
                    // Keys are lower-cased, so "App.cfg" and "app.CFG" from two references share
                    // the key "app.cfg" and count as a clash.
                    if (!configNamesToFile.TryGetValue(fileNameLower, out values))
                    {
                        configNamesToFile[fileNameLower] = values = new List<CyPathFile>();
                    }
                    values.Add(curFile);
                }
            }
            List<CyCodeGenFileInfo> refFileInfos = new List<CyCodeGenFileInfo>();
            
            string fitterDir = this.GenArchitectureDir.ToString();

            // Stays Ok unless a break below replaces it with the first failure.
            CyErr err = CyErr.Ok;
            foreach (System.Tuple<string, CyPathFile> tup in allRefFilesList)
            {
                // Cannot use normal methods since the normal name calculation will canonicalize this path, making it
                // the same as the original file path which we are trying to avoid.
                string otherName = tup.Item1;
                CyPathFile curFile = tup.Item2;
                // absPath is the source location of the reference; the destination is computed
                // separately below.
                CyRsltOrErr<CyAbsPath> absPath = CyAbsPath.Convert(curFile.PhysicalFilePath);
                if (absPath.IsNotOk)
                {
                    err = new CyErr("Unable to include referenced file: '{0}'. {1}", curFile.PhysicalFilePath, absPath.Error.Message);
                    break;
                }
                CyRsltOrErr<CyAbsPath> newFilePath;
                if (curFile.IsConfig)
                {
                    
                    string fileNameLower = curFile.FileName.ToLowerInvariant();
                    // With two copy-local config files both keyed "app.cfg", the count is 2, so
                    // each gets a distinct path from GetUniqePathForRefFile. A lone "app.cfg" is
                    // placed at DirectoryName plus its name as given.
                    newFilePath = curFile.CopyLocal && configNamesToFile[fileNameLower].Count > 1
                                                           ? GetUniqePathForRefFile(DirectoryName, curFile, configNamesToFile[fileNameLower])
                                                           : DirectoryName.Append(otherName);
                    if (newFilePath.IsNotOk)
                    {
                        err = newFilePath.Error;
                        break;
                    }
                }
                else
                {
                    // Non-config files are placed under the architecture directory using the
                    // reference's name as given.
                    newFilePath = CyAbsPath.Convert(Path.Combine(fitterDir, otherName));
                    if (newFilePath.IsNotOk)
                    {
                        err = new CyErr("Unable to copy file to: '{0}'. {1}", Path.Combine(fitterDir, otherName), newFilePath.Error.Message);
                        break;
                    }
                }
                CyAbsPath canonicalName = newFilePath.Value;
                // oldProjectFiles is searched first; the user-added list is searched only when no
                // old entry matches, so at most one entry is removed per reference.
                CyPrjMgmtFile foundProjFile = oldProjectFiles.Find(delegate(CyPrjMgmtFile item)
                                                                   {
                                                                       return canonicalName.Equals(item.
                                                                                                       CanonicalName);
                                                                   });
                if (foundProjFile != null)
                {
                    oldProjectFiles.Remove(foundProjFile);
                }
                else
                {
                    foundProjFile = userspaceFilesAddedByUser.Find(delegate(CyPrjMgmtFile item)
                                                                   {
                                                                       return canonicalName.Equals(item.CanonicalName);
                                                                   });
                    if (foundProjFile != null)
                    {
                        userspaceFilesAddedByUser.Remove(foundProjFile);
                    }
                }
                // foundProjFile is null when the destination has no project entry yet; the source
                // path and the computed destination are both kept.
                CyCodeGenFileInfo fileInfo = new CyCodeGenFileInfo(otherName, absPath.Value, curFile.BuildType,
                                                                   foundProjFile,
                                                                   curFile.CopyLocal, false, curFile.IsConfig,
                                                                   canonicalName, false, false);
                refFileInfos.Add(fileInfo);
            }
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<List<CyCodeGenFileInfo>>(err);
            }
            return new CyRsltOrErr<List<CyCodeGenFileInfo>>(refFileInfos);
        }

        /// <summary>
        /// Asks the source-control plugin for the status of every file anywhere in the project,
        /// passing the project and file canonical names, and collects the files it reports as
        /// ReadOnly. Returns an empty list when none are.
        /// </summary>
        private List<CyPrjMgmtFile> FindReadOnlyProjectFiles()
        {
            CySCCMgr sccMgr = CySCCMgr.GetAppPlugin();
            CyErr err = CyErr.Ok;
            List<CyPrjMgmtFile> readonlyFiles = new List<CyPrjMgmtFile>();
            foreach (CyPrjMgmtFile curFile in AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false))
            {
                CySCCItemStatus scStatus = sccMgr.GetItemStatus(CanonicalName.ToString(), curFile.CanonicalName.ToString(),
                                                                out err);
                if (scStatus == CySCCItemStatus.ReadOnly)
                {
                    readonlyFiles.Add(curFile);
                }
            }
            return readonlyFiles;
        }

        /// <summary>
        /// Creates a generated-file entry and adds it under the architecture folder, first creating
        /// that folder inside the generated-files folder if it is absent. The generated-files
        /// folder must already exist, because genFolder is used without a null check. The parent
        /// "Hidden" hides the file and keeps it directly in the architecture folder. Any other
        /// non-empty parent names a top-level subfolder, found by display name or created.
        /// </summary>
        private CyErr AddNewGenFile(CyAbsPath newFileName, CyBuildType buildType, string parent)
        {
            CyErr error = CyErr.Ok;
            CyPrjMgmtFileGenerated prjFile = new CyPrjMgmtFileGenerated(newFileName, buildType);
            CyPrjMgmtFolderGenerated genFolder = FindItemByCanonicalName<CyPrjMgmtFolderGenerated>(GenFilesDir, true);
            CyPrjMgmtFolderGenerated fitterFolder = genFolder.FindItemByCanonicalName<CyPrjMgmtFolderGenerated>(GenArchitectureDir, true);

            // Check if the fitter has already been added to the project,
            //  if not add the fitter folder.
            if (fitterFolder == null)
            {
                fitterFolder = new CyPrjMgmtFolderGenerated(GenArchitectureDir);
                error = genFolder.AddItem(fitterFolder, false, false);
                if (error.IsNotOk)
                {
                    return error;
                }
            }

            CyPrjMgmtFolder parentFolder = fitterFolder;

            // Files with the .hex or .cycsa extension start hidden regardless of the parent given.
            if (CyBasic.StringEqual(newFileName.Extension, ".hex") || CyBasic.StringEqual(newFileName.Extension, ".cycsa"))
            {
                prjFile.SetHidden = true;
            }

            // if a parent was specified, add it under fitterFolder
            if (!string.IsNullOrEmpty(parent))
            {
                if (CyBasic.StringEqual(parent, "Hidden"))
                {
                    prjFile.SetHidden = true;
                }
                else
                {
                    CyPrjMgmtFolder userParentFolder =
                        fitterFolder.FindItemByDisplayName<CyPrjMgmtFolder>(parent, SearchOption.TopDirectoryOnly, true);

                    // If the folder cannot be created, the error is written to the build status
                    // output and returned, and the file is not added.
                    if (userParentFolder == null)
                    {
                        userParentFolder = (CyPrjMgmtFolder)fitterFolder.CreateFolder(parent, out error);

                        if (userParentFolder == null)
                        {
                            CyPrjMgr.BuildStsMsgWriter.WriteLine(error.Message);
                            return error;
                        }
                    }

                    // The chosen folder is unhidden even when the file itself was hidden by its
                    // extension.
                    userParentFolder.SetHidden = false;
                    parentFolder = userParentFolder;
                }
            }

            error = parentFolder.AddFile(prjFile);
            return error;
        }
        /// <param name="parent">Name of parent folder specifed by cydwr</param>
        /// <param name="parentFolder">Outputs the reference to the existing/newly created parent folder</param>
        private CyErr FindCreateParentFolder(string parent, out CyPrjMgmtFolder parentFolder)
        {
            CyErr error;

            CyPrjMgmtFolder genFolder = FindItemByCanonicalName<CyPrjMgmtFolder>(GenFilesDir, true);
            // An out parameter must be assigned before any return, so it starts as the
            // generated-files folder.
            parentFolder = genFolder;

            CyPrjMgmtFolder fitterFolder = genFolder.FindItemByCanonicalName<CyPrjMgmtFolder>(GenArchitectureDir, true);

            // Check if the fitter has already been added to the project,
            //  if not add the fitter folder.
            if (fitterFolder == null)
            {
                fitterFolder = new CyPrjMgmtFolderGenerated(GenArchitectureDir);
                error = genFolder.AddItem(fitterFolder, false, false);
                if (error.IsNotOk)
                {
                    return error;
                }
            }

            parentFolder = fitterFolder;

            if (!string.IsNullOrEmpty(parent) && !CyBasic.StringEqual(parent, "Hidden"))
            {
                CyPrjMgmtFolder userParentFolder =
                    fitterFolder.FindItemByDisplayName<CyPrjMgmtFolder>(parent, SearchOption.AllDirectories, true);

                if (userParentFolder == null)
                {
                    userParentFolder = (CyPrjMgmtFolder)fitterFolder.CreateFolder(parent, out error);

                    if (userParentFolder == null)
                    {
                        CyPrjMgr.BuildStsMsgWriter.WriteLine(error.Message);
                        return error;
                    }
                }
                else if (!string.Equals(userParentFolder.DisplayName, parent))
                {
                    // This can happen when a customer attempts to change the case of a folder.
                    // we cannot rename to the same name.
                    // We'll rename to backup (deleting any backup) then rename to the desired name.
                    error = userParentFolder.Rename(parent+".bak", CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER);
                    // Renaming "drivers" to "Drivers" goes through "Drivers.bak" first, because
                    // renaming straight to the same name differing only in case cannot be done. If
                    // the first rename fails, its own error is returned. If the second fails, a
                    // generic message replaces the error.
                    if (error.IsOk)
                    {
                        error = userParentFolder.Rename(parent, CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER);
                        if (error.IsNotOk)
                        {
                            error = new CyErr("Error copying new build files into the project. In many cases a rebuild will correct this.  Please try again.");
                        }
                    }
                    if (error.IsNotOk)
                    {
                        return error;
                    }
                }

                // The folder is made visible because a file is about to be placed in it.
                userParentFolder.SetHidden = false;
                parentFolder = userParentFolder;
            }
            // A failed case-change rename returns its error above and is passed to the caller.
            return CyErr.Ok;
        }

        /// <summary>
        /// Applies visibility rules to an existing generated file and then moves it to the folder
        /// FindCreateParentFolder resolves. The .hex test here uses EndsWith, so a name ending in
        /// ".HEX" does not match it and falls through to the other rules. Visibility changes made
        /// before a folder failure stay in place.
        /// </summary>
        private CyErr CheckAndUpdateParent(CyPrjMgmtFile projFile, string parent)
        {
            // With exceptions determined by customer feedback, all .hex files should be auto-hidden in the project
            if (projFile.DisplayName.EndsWith(".hex"))
            {
                projFile.SetHidden = true;
            }
            else if (!string.IsNullOrEmpty(parent) && CyBasic.StringEqual(parent, "Hidden"))
            {
                projFile.SetHidden = true;
            }
            else
            {
                // Unhiding a file also unhides every hideable ancestor, so a visible file is never
                // left inside a hidden folder.
                SetFileVisible(projFile);
            }
            CyPrjMgmtFolder desiredParentFolder;
            CyErr error = FindCreateParentFolder(parent, out desiredParentFolder);
            if (error.IsNotOk)
            {
                return error;
            }
            // UpdateParent() will just return if it's already correct
            CyPrjMgmtItem currentParentFolder = (CyPrjMgmtItem)projFile.Parent;
            // The file is moved only when its current parent compares unequal to the desired
            // folder.
            if (currentParentFolder.CompareTo(desiredParentFolder) != 0)
            {
                projFile.UpdateParent(desiredParentFolder);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Returns true only when the generated file's contents compare equal to the project file
        /// and the build type is unchanged. A comparison error counts as different.
        /// </summary>
        private bool IsGenFileSameAsCurFile(CyPrjMgmtFile projFile, CyAbsPath genFileCanonical, CyBuildType newBuildType)
        {
            CyRsltOrErr<bool> compareRslt;
            string projFileCanonical = projFile.CanonicalName.ToString();
            string curGenFileCanonical = genFileCanonical.ToString();
            compareRslt = CyFile.Compare(curGenFileCanonical, projFileCanonical);

            bool isBuildTypeSame = (projFile.BuildType == newBuildType);
            if (compareRslt.IsOk && compareRslt.Value)
            {
                return isBuildTypeSame;
            }
            return false;
        }

        /// <summary>
        /// Walks upward from a container, hiding it when none of its descendants at any depth is
        /// visible. It repeats the check on the parent after each hide and stops at the
        /// architecture directory, which is never hidden. A container with no items at all is
        /// hidden too, because the loop finds nothing visible.
        /// </summary>
        private void HideContainersIfNothingVisible(ICyBaseContainer container)
        {
            if (CyBasic.StringEqual(container.VirtualName, GenArchitectureDir.ToString()))
            {
                return;
            }
            IEnumerable<CyPrjMgmtItem> containerItems = container.AllItems<CyPrjMgmtItem>(SearchOption.AllDirectories, true);
            bool hideContainer = true;
            foreach (CyPrjMgmtItem curItem in containerItems)
            {
                if (!curItem.Hidden)
                {
                    hideContainer = false;
                    break;
                }
            }
            if (hideContainer)
            {
                // The cast assumes every container reached here, other than the stopping one, can
                // be hidden.
                ICyHideable curContainer = (ICyHideable)container;
                curContainer.SetHidden = true;
                HideContainersIfNothingVisible(container.Parent);
            }
        }
        /// <summary>
        /// Removes subfolders under the architecture folder whose direct item count is zero.
        /// Folders holding only other folders are not empty by this test.
        /// </summary>
        private void CleanFamFolder()
        {
            CyPrjMgmtFolderGenerated famFolder = FindItemByCanonicalName<CyPrjMgmtFolderGenerated>(GenArchitectureDir,
                                                                                                   true);
            if (famFolder != null)
            {
                IEnumerable<CyPrjMgmtFolder> subFolders = famFolder.AllItems<CyPrjMgmtFolder>(SearchOption.AllDirectories,
                                                                                              true);
                foreach (CyPrjMgmtFolder subFolder in subFolders)
                {
                    if (subFolder.Items.Count == 0)
                    {
                        subFolder.Parent.RemoveItem(subFolder);
                    }
                }
            }
        }
        /// <summary>
        /// Unhides the file, then climbs through every ancestor to the root and unhides those that
        /// can be hidden. Containers that cannot be hidden are passed over, not stopped at.
        /// </summary>
        private void SetFileVisible(CyPrjMgmtFile projFile)
        {
            projFile.SetHidden = false;
            ICyBaseContainer parentContainer = projFile.Parent;
            // loop through all the parents until we get to the project folder
            //  and set them to visible as well
            while (parentContainer != null)
            {
                if (parentContainer is ICyHideable)
                {
                    ((ICyHideable)parentContainer).SetHidden = false;
                }
                parentContainer = parentContainer.Parent;
            }
        }
        #endregion

        #region Private / Internal Methods
        /// <summary>
        /// Runs ordered checks against the CyCodeGenDepUserInfo saved by the last successful
        /// CodeGenStep and returns OutOfDate at the first check that fails. The checks cover
        /// generated files, the .cyfit file, variation data, dependency times, the command line,
        /// the bin directory, the .cyre file, the top component, PDL data and the library
        /// generation. When all pass, the result is UpToDate, or TimeStampFromFuture if the saved
        /// run time lies more than 2 seconds ahead of now. pvt_ForceUpToDate skips every check.
        /// </summary>
        public CyPrjMgmtBuildStatus IsCodeGenUpToDate()
        {
            if (pvt_ForceUpToDate)
            {
                return CyPrjMgmtBuildStatus.UpToDate;
            }
            bool futureTimeSeen = false;
            CyCodeGenDepUserInfo customData = (GetCustomData(typeof(CyCodeGenDepUserInfo).GUID)) as CyCodeGenDepUserInfo;

            // No saved record, as after CleanStep or before any successful generation, always
            // means OutOfDate.
            if (customData == null)
            {
                return CyPrjMgmtBuildStatus.OutOfDate;
            }
            List<string> genFileDepsCanonical = CanonicalizeDeps(customData.GeneratedFiles);
            // if any generated files were modified or deleted, run codegen again
            foreach (string genFile in genFileDepsCanonical)
            {
                CyPrjMgmtFile genProjFile = FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(genFile).Value, false);
                if (genProjFile == null)
                {
                    return CyPrjMgmtBuildStatus.OutOfDate;
                }
                // A hidden generated file may be missing from disk without forcing regeneration; a
                // visible one may not.
                if (!genProjFile.Hidden && !File.Exists(genFile))
                {
                    return CyPrjMgmtBuildStatus.OutOfDate;
                }
            }
            // check if the .cyfit file exists
            string cyFitPath;
            // For a project named "Blinky" this looks for "Blinky.cyfit" in the project directory.
            CyErr error = CyBasicPath.Combine(this.VirtualDirectoryName,
                                              this.DisplayName + ".cyfit", out cyFitPath);
            if (error.IsNotOk || !File.Exists(cyFitPath))
            {
                return CyPrjMgmtBuildStatus.OutOfDate;
            }
            List<string> elabDepsCanonical = CanonicalizeDeps(customData.ElabDeps);
            List<string> warpDepsCanonical = CanonicalizeDeps(customData.WarpDeps);

            DateTime codeGenRunDeps = customData.LastCodeGenRunTimeUTC;
            // The 2-second margin lets clock jitter pass before a time counts as coming from the
            // future.
            DateTime currentTimePlus2Secs = DateTime.UtcNow.AddSeconds(2); // 2 secs allowed
            DateTime depWriteTime;
            // Bootloader, MultiAppBootloader and Launcher only require readable bootloader data
            // before the standard checks. LoadableAndBootloader checks that data and then runs the
            // Loadable checks. Loadable checks its bootloadable data and the bootloader hex time,
            // then runs the standard checks.
            switch (this.BuildVariation)
            {
                case DralaLixProjectVariation.Bootloader:
                case DralaLixProjectVariation.MultiAppBootloader:
                case DralaLixProjectVariation.Launcher:
                    {
                        CyBootloaderBuildData bootloaderBuildData;
                        error = GetBootloaderData(out bootloaderBuildData);
                        if (error.IsNotOk)
                        {
                            return CyPrjMgmtBuildStatus.OutOfDate;
                        }
                    }
                    // continue with the checks of the Standard variation
                    goto default;
                case DralaLixProjectVariation.LoadableAndBootloader:
                    {
                        CyBootloaderBuildData bootloaderBuildData;
                        error = GetBootloaderData(out bootloaderBuildData);
                        if (error.IsNotOk)
                        {
                            return CyPrjMgmtBuildStatus.OutOfDate;
                        }
                    }

                    // fall-through since we are both a bootloadable which needs to check other files		
                    goto case DralaLixProjectVariation.Loadable;
                case DralaLixProjectVariation.Loadable:
                    {
                        CyBootloadableBuildData loadableData;
                        CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
                        error = GetBootloadableData(out loadableData);
                        if (error.IsNotOk)
                        {
                            return CyPrjMgmtBuildStatus.OutOfDate;
                        }
                        string bootloaderHexFile =
                            pathUtil.CreateCanonical(loadableData.BootloaderHexFilePath, this.VirtualDirectoryName,
                                                     out error);
                        // If the bootloader hex path cannot be made canonical, its time check is
                        // skipped and the standard checks still run.
                        if (!error.IsOk)
                        {
                            goto default;
                        }

                        // A bootloader hex written after the last code-gen run forces
                        // regeneration.
                        error = CyFile.GetLastWriteTimeUtc(bootloaderHexFile, out depWriteTime);
                        if (depWriteTime.CompareTo(codeGenRunDeps) > 0)
                        {
                            return CyPrjMgmtBuildStatus.OutOfDate;
                        }
                    }
                    // fall-through so that we will pick up information from the Standard variation
                    goto case DralaLixProjectVariation.Standard;
                case DralaLixProjectVariation.Standard:
                default:
                    // if any script/elab files modified than last code gen or dependency files is modified after code gen, regen code
                    foreach (string elabDep in elabDepsCanonical)
                    {
                        // Only a strictly later write time counts; a dependency stamped exactly at
                        // the run time is treated as current.
                        error = CyFile.GetLastWriteTimeUtc(elabDep, out depWriteTime);
                        if (depWriteTime.CompareTo(codeGenRunDeps) > 0)
                        {
                            if (currentTimePlus2Secs.CompareTo(depWriteTime) < 0)
                            {
                                futureTimeSeen = true;
                            }
                            return CyPrjMgmtBuildStatus.OutOfDate;
                        }
                    }
                    foreach (string warpDep in warpDepsCanonical)
                    {
                        error = CyFile.GetLastWriteTimeUtc(warpDep, out depWriteTime);
                        if (depWriteTime.CompareTo(codeGenRunDeps) > 0)
                        {
                            if (currentTimePlus2Secs.CompareTo(depWriteTime) < 0)
                            {
                                futureTimeSeen = true;
                            }
                            return CyPrjMgmtBuildStatus.OutOfDate;
                        }
                    }
                    // if command line is different, run codegen again
                    string curCmdLine = GetGenCodeCmdLine();
                    // The saved command line is stored by CodeGenStep on both its paths, so any
                    // textual change in the current one means regeneration.
                    string savedCmdLine = m_cmdLineData.CodeGenCmdLine;
                    if (savedCmdLine != curCmdLine)
                    {
                        return CyPrjMgmtBuildStatus.OutOfDate;
                    }
                    // if bin directory is modified, run codegen again
                    string binDir = Path.Combine(CyApp.Current.InstallLocation, "bin");
                    // The write time of the install's bin directory is compared against the last
                    // run, the same as a dependency file.
                    error = CyFile.GetLastWriteTimeUtc(binDir, out depWriteTime);
                    if (depWriteTime.CompareTo(codeGenRunDeps) > 0)
                    {
                        if (currentTimePlus2Secs.CompareTo(depWriteTime) < 0)
                        {
                            futureTimeSeen = true;
                        }
                        return CyPrjMgmtBuildStatus.OutOfDate;
                    }
                    string cyreFile;
                    error = CyBasicPath.Combine(this.VirtualDirectoryName,
                                                               this.DisplayName + ".cyre", out cyreFile);
                    
                    // Regeneration is needed when the presence of the .cyre file in the project
                    // disagrees with the saved dependencies. For example, a "Blinky.cyre" added
                    // after the last run is found here but absent from the elab dependencies, so
                    // the result is OutOfDate.
                    CyPrjMgmtItem userCydwr = FindItemByCanonicalName<CyPrjMgmtItem>(CyAbsPath.Convert(cyreFile).Value, true);
                    bool userHasCyre = elabDepsCanonical.Contains(cyreFile);
                    // && binds tighter than ||, so this is true exactly when one side holds and
                    // the other does not.
                    if (userHasCyre && userCydwr == null || !userHasCyre && userCydwr != null)
                    {
                        return CyPrjMgmtBuildStatus.OutOfDate;
                    }
                    // A change of top component since the last run forces regeneration.
                    if (!CyBasic.StringEqual(TopComponentName, customData.TopComponent))
                    {
                        return CyPrjMgmtBuildStatus.OutOfDate;
                    }
                    // For devices using driver-style APIs, the PDL path and software packages must
                    // match the saved ones. A null package set on either side is compared as an
                    // empty set, so null and empty count as equal.
                    if (CyDcUtils.UsesDriverStyleApis(SelectedDevice))
                    {
                        CyRsltOrErr<CyAbsPath> curPdlPath = CyAbsPath.Convert(PdlPath);
                        CyRsltOrErr<CyAbsPath> prevPdlPath = CyAbsPath.Convert(customData.PdlPath);

                        // paths must match
                        if (curPdlPath.IsNotOk || prevPdlPath.IsNotOk || !curPdlPath.Value.Equals(prevPdlPath.Value))
                        {
                            return CyPrjMgmtBuildStatus.OutOfDate;
                        }

                        // sw packages must match
                        if (!(PdlSwPackages ?? new HashSet<CyPdlSwPackage>()).SetEquals(customData.SwPackages ?? new HashSet<CyPdlSwPackage>()))
                        {
                            return CyPrjMgmtBuildStatus.OutOfDate;
                        }
                    }
                    // library generation
                    if (customData.LastGeneration != ProjectComponentMgr.Library.Generation)
                    {
                        return CyPrjMgmtBuildStatus.OutOfDate;
                    }

                    // no dependency file is modified
                    if (currentTimePlus2Secs.CompareTo(codeGenRunDeps) < 0)
                    {
                        futureTimeSeen = true;
                    }
                    // All checks passed, so the only remaining question is whether the saved run
                    // time is from the future.
                    if (!futureTimeSeen)
                    {
                        return CyPrjMgmtBuildStatus.UpToDate;
                    }
                    return CyPrjMgmtBuildStatus.TimeStampFromFuture;
            }
        }

        /// <summary>
        /// Reports whether a function name appears as a line of the project's .cyre file. Each line
        /// is trimmed of surrounding whitespace and then of trailing semicolons, and the comparison
        /// is exact and case-sensitive, so " foo; " matches "foo". When the .cyre file is not in
        /// the project, the result is false with err left Ok. A read failure gives false with err
        /// describing it.
        /// </summary>
        public bool IsReentrantFunction(string functionName, out CyErr err)
        {
            err = CyErr.Ok;
            string reentrantFuncFilePath;
            _ = CyBasicPath.Combine(VirtualDirectoryName,
                                       DisplayName + ".cyre", out reentrantFuncFilePath);

            CyPrjMgmtItem userCyre = FindItemByCanonicalName<CyPrjMgmtItem>(CyAbsPath.Convert(reentrantFuncFilePath).Value, true);
           
            if (userCyre != null)
            {
                try
                {
                    // FileShare.ReadWrite lets the file be read while another handle has it open
                    // for writing.
                    using (FileStream fs = new FileStream(userCyre.VirtualName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        string curLine;
                        while ((curLine = sr.ReadLine()) != null)
                        {
                            curLine = curLine.Trim();
                            // Whitespace is trimmed before semicolons, so "foo;;" becomes "foo",
                            // but "foo ;" becomes "foo " and does not match "foo".
                            curLine = curLine.TrimEnd(';');
                            if (curLine.Equals(functionName))
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    err = new CyErr("Unable to read the CYRE file, {0}. ({1})", userCyre.VirtualName, e.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns one canonical absolute path per input, in input order, resolving relative
        /// entries against the project directory.
        /// </summary>
        private List<string> CanonicalizeDeps(IEnumerable<string> deps)
        {
            List<string> absoluteDepsCanonical = new List<string>();
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            foreach (string curDep in deps)
            {
                CyErr error;
                string absoluteDepCanonical = pathUtil.CreateCanonical(curDep, VirtualDirectoryName, out error);
                absoluteDepsCanonical.Add(absoluteDepCanonical);
            }
            return absoluteDepsCanonical;
        }

        /// <summary>
        /// Removing the saved dependency record after the base clean makes the next
        /// IsCodeGenUpToDate return OutOfDate. The base clean status is returned unchanged.
        /// </summary>
        protected override CyBuildStatus CleanStep(IEnumerable<CyBuildContext> buildContexts, ICyBuildProgressMonitor progressMonitor)
        {
            CyBuildStatus stepStatus = base.CleanStep(buildContexts, progressMonitor);
            RemoveCustomData(typeof(CyCodeGenDepUserInfo).GUID);
            return stepStatus;
        }

        /// <summary>
        /// Marks the IDE library creation phase, then picks the generator by device family and
        /// returns its status.
        /// </summary>
        private CyBuildStatus IdeLibGenStep(CyBuildContext context, ICyBuildProgressMonitor progressMonitor)
        {
            Debug.Assert(progressMonitor != null,"progressMonitor is null in IdeLibGenStep" );

            progressMonitor.StartingPhase(CyBuildPhaseData.IDE_LIBRARY_CREATION);
            // PrivoNo 3 devices get full library files; other devices get only the IDE XML file.
            CyBuildStatus Result = CyDcUtils.IsPrivoNo3(SelectedDevice)
                                       ? CyIdeLibProjectBuildMgr.GenerateLibraryFiles(this, context)
                                       : CyIdeLibProjectBuildMgr.GenerateIdeXmlFile(this, context);
            return Result;
        }

        /// <summary>
        /// Builds customizers, then skips generation when IsCodeGenUpToDate allows it. Otherwise it
        /// prepares an empty temp directory, writes the project ids file and runs
        /// EvreRenMgr.GenerateCode. On success it updates the project and saves the dependency
        /// record and command line that later up-to-date checks read.
        /// </summary>
        private CyBuildStatus CodeGenStep(ICyBuildProgressMonitor progressMonitor)
        {
            IEvreRen fitter = TryGetFitter();

            // The fitter's first build phase is reported only when a fitter is available.
            if (fitter != null)
            {
                progressMonitor.StartingPhase(fitter.BuildPhases[0]);
            }

            RemoveOldGenSourcDir();

            // Customizer Build phase
            string custBuildRetValue;
            CyCustomizerBuilder.BuildIfNeeded(this, out custBuildRetValue);

            bool genForFutureTime = false;
            // The user is asked about future timestamps only in that case; answering Yes forces
            // generation.
            if (IsCodeGenUpToDate() == CyPrjMgmtBuildStatus.TimeStampFromFuture)
            {
                genForFutureTime = prj.TimeUpdateMayNeeded(CyApp.CurrentMsgMgr) == CyStsMsgDisp.CyDialogResult.YES;
            }

            string codeGenMsg;

            // TimeStampFromFuture is treated as up to date unless the user answered Yes to
            // generate code.
            if (!genForFutureTime && IsCodeGenUpToDate() != CyPrjMgmtBuildStatus.OutOfDate)
            {
                // Even when generation is skipped, the current command line is saved so the next
                // check compares against it.
                codeGenMsg = CyPrjMgmtResource.CodeGenerationUpToDate;
                CyPrjMgr.BuildStsMsgWriter.WriteLine(codeGenMsg);
                m_cmdLineData.CodeGenCmdLine = GetGenCodeCmdLine();
                return CyBuildStatus.Succeeded;
            }

            // Create a clean temp directory for the fitter
            string codeGenTemp;

            // A BP_BuildTempDir build parameter overrides the default temp directory name, which
            // is joined to the project directory.
            if (!m_buildParams.TryGetValue(BP_BuildTempDir, out codeGenTemp))
            {
                codeGenTemp = CodeGenTemp;
            }

            string codeGenTempDir = Path.Combine(VirtualDirectoryName, codeGenTemp);

            CyErr terr;
            string msg = null;

            // The temp directory is created if absent or emptied if present, so no output from an
            // earlier run remains.
            if (!Directory.Exists(codeGenTempDir))
            {
                terr = CyDirectory.CreateDirectory(codeGenTempDir);
                if (terr.IsNotOk)
                { 
                    // The assertion fires only in debug builds and only on a failed creation.
                    Debug.Assert(terr == CyErr.Ok, "CreateDirectory(" + codeGenTempDir + ") failed.");
                    msg = String.Format("Build process unable to create the code gen dir: '{0}', error: {1}", codeGenTempDir, terr.Message);
                }
            }
            else
            {
                terr = CyDirectory.DeleteContents(codeGenTempDir);
                if (terr.IsNotOk)
                {
                    msg = String.Format("Build process unable to delete contents of code gen dir.  Error: {0}", terr.Message);
                }
            }

            // $CYPROJ_ID includes all extra projects
            string idsFileName = Path.Combine(codeGenTempDir, "project_ids.txt");
            // The ids file is attempted before the directory error is acted on; its own failure is
            // only logged and does not fail the build.
            var srv = CyPrjMgmtPrjFactory.GetAppPlugin();
            CyErr idsErr = srv.SaveProjectIdsFile(idsFileName);
            if (idsErr.IsNotOk)
            {
                CyApp.Current.LogFileMsgMgr.WriteLine("Unable to save project ids: " + idsErr.Message);
            }

            // A failure to create or empty the temp directory ends the step as Failed after
            // writing the saved message.
            if (terr != CyErr.Ok)
            {
                CyPrjMgr.BuildStsMsgWriter.WriteLine(msg);
                return CyBuildStatus.Failed;
            }

            CyFileDeps warpDeps;
            CyPathDictionary<CyBuildItem> buildItemDict;
            CyReferencePathDict referencePathDict;
            IEnumerable<string> elabeditDeps;

            CyBuildStatus res = EvreRenMgr.GenerateCode(this, codeGenTempDir, VirtualDirectoryName, progressMonitor,
                                                         out buildItemDict, out referencePathDict, out warpDeps, out elabeditDeps);

            // The build variation is refreshed whether or not generation succeeded.
            UpdateBuildVariation();

            if (res == CyBuildStatus.Succeeded)
            {
                // Note: we do this whole chunk regardless of whether EvreRenMgr.GenerateCode already copied them
                //       into the project. We do this because GenerateCode can skip copying of unmodified files.
				// Copy results to project
                CyErr err;
                // If the project cannot be updated, a notice is raised, a message is written and
                // the step fails without registering a new dependency record.
                if ((err = UpdateProject(buildItemDict, referencePathDict)).IsNotOk)
                {
                    CyStsMsgNoticeSet NoticeSet = CyPrjMgr.GetAppPlugin().NoticeSet;

                    prj.FailedToUpdateProject(NoticeSet, ProjectID, this, new List<CyDocLoc>(),
                                              DisplayName, err.Message);

                    CyPrjMgr.BuildStsMsgWriter.WriteLine(CyPrjMgmtResource.GenericErrorText + ": " + string.Format(CyPrjMgmtResource.FailedToUpdateProject, DisplayName, err.Message));
                    return CyBuildStatus.Failed;
                }

                // This record is the baseline that IsCodeGenUpToDate checks; its run time is taken
                // after the project update has finished.
                CyCodeGenDepUserInfo userData = new CyCodeGenDepUserInfo
                {
                    LastCodeGenRunTimeUTC = DateTime.UtcNow,
                    ElabDeps = elabeditDeps,
                    WarpDeps = warpDeps.Targets,
                    TopComponent = TopComponentName,
                    LastGeneration = ProjectComponentMgr.Library.Generation,
                    PdlPath = PdlPath,
                    SwPackages = PdlSwPackages
                };
				
                List<string> genFilesRelative = new List<string>();
                // Generated file names are stored project-relative, and CanonicalizeDeps turns
                // them back into absolute paths when checked.
                foreach (CyPrjMgmtFile genProjFile in GetGeneratedFiles())
                {
                    genFilesRelative.Add(genProjFile.CalcPersistentNameString(CyPersistentFlags.Project));
                }
                userData.GeneratedFiles = genFilesRelative;
                RegisterCustomData(userData.GetType().GUID, userData);
				m_cmdLineData.CodeGenCmdLine = GetGenCodeCmdLine();

                // The check for fitter success (TryGetFitter) can have the side effect of both loading
                // the component manifests (if they haven't been loaded already, and recording the generation
                // for the library). If we have loaded the manifests because fitter succeeded, SetInterestingCompsOnLibrary
                // might throw because elabedits can't be interpretted until the manifests are loaded.
                // Therefore, refresh the library and populate the InterestingComps from this project.
                SetInterestingCompsOnLibrary();
            }

            return res;
        }

        /// <summary>
        /// Only when the link is not up to date does it validate code-sharing imports and the
        /// toolchain, then generate the code-share linker fragments. A validation failure returns
        /// Failed without running the base link. Otherwise the base LinkStep always runs.
        /// </summary>
        protected override CyBuildStatus LinkStep(CyBuildContext context, ICyBuildProgressMonitor progressMonitor)
        {
            // Get linker dependencies
            CyFileDeps linkDeps = m_deps.GetDependencyInfo(DEP_LINK_KEY, context);

            // Check if we need to rebuild the link from scratch
            if (!LinkUpToDate(context, linkDeps))
            {
                ICyToolChain toolchain = CyPrjMgmtProject.GetToolchain(context.ToolchainID);

                if (!ValidateCodeSharingImports() || !toolchain.ValidatePreBuild(this, context))
                {
                    return CyBuildStatus.Failed;
                }

                GenerateToolchainCodeShareFiles(context);
            }

            return base.LinkStep(context, progressMonitor);
        }

        /// <summary>
        /// Collects the distinct component names behind the saved elab dependencies and sets them
        /// on the library, replacing any earlier list. Dependencies that cannot be made canonical
        /// or mapped to a component are skipped. With no saved record, an empty list is set.
        /// </summary>
        private void SetInterestingCompsOnLibrary()
        {
            CyVector<string> interestingComps = new CyVector<string>();
            ICyCustomData customData = GetCustomData(typeof(CyCodeGenDepUserInfo).GUID);
            CyCodeGenDepUserInfo userData = customData as CyCodeGenDepUserInfo;
            if (userData != null)
            {
                CyApp app = CyApp.GetCurrentApp();
                CyPathUtil pathUtil = app.PathUtil;
                foreach (string elabDep in userData.ElabDeps)
                {
                    CyErr err;
                    string canonElabDep = pathUtil.CreateCanonical(elabDep, VirtualDirectoryName, out err);
                    if (err.IsNotOk)
                    {
                        continue;
                    }
                    DralaZaelector interestingCompSelector;
                    string compName;
                    err = ProjectComponentMgr.Library.GetComponentSelector(canonElabDep,
                        out interestingCompSelector, out compName);
                    if (err.IsNotOk)
                    {
                        continue;
                    }
                    if (!interestingComps.Contains(compName))
                    {
                        interestingComps.Add(compName);
                    }
                }
            }
            ProjectComponentMgr.Library.InterestingComps = interestingComps;
        }

        /// <summary>
        /// This generates the code share exporter and import linker fragments.
        /// </summary>
        /// <remarks>
        /// This must not be called until the main linker directives have been generated.
        /// </remarks>
        public void GenerateToolchainCodeShareFiles(CyBuildContext context)
        {
            // Toolchains that do not implement code sharing get no fragments; for those that do,
            // export fragments are generated before import fragments, both under the architecture
            // directory.
            if (CyPrjMgmtProject.GetToolchain(context.ToolchainID) is ICyCodeSharingToolchain toolchain)
            {
                toolchain.GenerateCodeSharingExportLinkerFiles(this, context, GenArchitectureDir);
                toolchain.GenerateCodeSharingImportLinkerFiles(this, context, GenArchitectureDir);
            }
        }

        /// <summary>
        /// True only when the fitter database's "CodeSharingExport" section yields a non-null,
        /// non-empty symbol list.
        /// </summary>
        public bool IsExportingCode()
        {
            CyMultiArchiver.GetFileSection(GetFitterDBCanonicalName(), "CodeSharingExport", out List<string> exportedSymbols);
            return exportedSymbols != null && exportedSymbols.Count > 0;
        }

        /// <summary>
        /// True only when the fitter database's "CodeSharingImport" section yields a non-null,
        /// non-empty symbol map.
        /// </summary>
        public bool IsImportingCode()
        {
            CyMultiArchiver.GetFileSection(GetFitterDBCanonicalName(), "CodeSharingImport", out CyDictionary<string, string> importedSymbols);
            return importedSymbols != null && importedSymbols.Count > 0;
        }
        #endregion // Private / Internal Methods
    }
}
