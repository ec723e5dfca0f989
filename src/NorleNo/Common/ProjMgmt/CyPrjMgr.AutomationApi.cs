/*
 * Part of the project manager plugin that carries out workspace and project operations on request.
 * It makes files writable under source control, reacts to refresh tickets, and hands build, clean,
 * rebuild and API-generation requests to BuildMgr, with BuildActionComplete as the usual
 * completion callback. It adds files, projects and folders to containers and reports each refusal
 * through the message manager. It marks open document windows active or inactive depending on
 * whether the current project or one of its dependencies owns them. It also copies and opens kit
 * workspaces. All of these share the current workspace, the explorer window and the designer
 * framework's document manager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using pj = NorleNo.Common.ProjMgmt;
using fmk = NorleNo.Common.Base;
using xml = NorleNo.Framework;
using pjm = NorleNo.Common.ProjMgmt.Model;
using pgui = NorleNo.Common.ProjMgmt.GUI;
using srv = NorleNo.Extensions.Scc;
using fnd = NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt
{
    #region CyPrjMgr class
    public partial class CyPrjMgr :
        NorleNo.Framework.ICyPlugin, fnd.ICyCommandTarget, fmk.ICyRfrReceivingClient, ICyAutoArchiverTester,
        fnd.ICyPdlDocumentationPathProvider
    {
        /// <summary>
        /// Custom accessors keep handlers in the subStructureModifiedHandlers field, which
        /// OnCurrentWorkspaceSubStructureModified passes to CyBasic.RaiseEvent.
        /// </summary>
        public event EventHandler CurrentWorkspaceSubStructureModified
        {
            add { subStructureModifiedHandlers += value; }
            remove { subStructureModifiedHandlers -= value; }
        }

        private void OnCurrentWorkspaceSubStructureModified(EventArgs e)
        {
            fmk.CyBasic.RaiseEvent(subStructureModifiedHandlers, this, e);
        }

        /// <summary>
        /// Update the string in the titlebar just after we have set the app's "current workspace."
        /// </summary>
        private void ChangeTitleBarText()
        {
            // Disposes any live title text before creating a new one, so at most one title text
            // from this manager exists at a time. The IsDisposed check stops a second Dispose on
            // an object that is already gone.
            if (m_titlebarText != null && !this.m_titlebarText.IsDisposed)
            {
                m_titlebarText.Dispose();
                m_titlebarText = null;
            }

            // With no current workspace the field stays null, so the title bar shows no workspace
            // name.
            if (CurrentWrkspc != null)
            {
                m_titlebarText = new fnd.NorleNoTitleBarText(this.DesignerFramework, CurrentWrkspc.DisplayName,
                    fnd.NorleNoTitleBarText.CyTextPriority.Primary);
            }
        }

        /// <param name="cntx">Only used if the file is added to a VC. Desctibes the context of the operation.</param>
        /// <param name="userInitiated">Should only be true if the user is really doing this. Can cause message boxes to be shown.</param>
        public fmk.CyErr EnsureSCCFileWritable(string cntx, string canonicalName, bool userInitiated)
        {
            srv.CySCCItemStatus status;
            Framework.SCCMgr.CySCCMgr mgr = Framework.SCCMgr.CySCCMgr.GetAppPlugin();
            // Without a source control manager, the file is treated as uncontrolled. That means
            // the CHECKED_IN branch, which calls mgr, runs only when mgr is non-null.
            if (mgr != null)
            {
                // A failed status query returns its error at once and no checkout is tried.
                status = mgr.GetItemStatus(canonicalName, out fmk.CyErr err);
                if (!err.IsOk)
                {
                    return err;
                }
            }
            else
            {
                status = srv.CySCCItemStatus.NOT_CONTROLLED;
            }

            // Only CHECKED_IN leads to a checkout. Uncontrolled, latest, out-of-date, already
            // checked out and add-pending items all fall through to Ok unchanged.
            switch (status)
            {
                case srv.CySCCItemStatus.NOT_CONTROLLED:
                case srv.CySCCItemStatus.LATEST:
                    break;
                case srv.CySCCItemStatus.OUT_OF_DATE:
                    break;
                case srv.CySCCItemStatus.CHECKED_OUT:
                case srv.CySCCItemStatus.ADD_PENDING:
                    break;
                case srv.CySCCItemStatus.CHECKED_IN:
                    // Checkout takes a batch of names and returns one result per name. Here the
                    // batch holds a single file.
                    IEnumerable<KeyValuePair<string, fmk.CyErr>> rslt = mgr.Checkout(cntx, new string[] { canonicalName }, userInitiated);
                    // The first failed result is returned. If every result is Ok, the method goes
                    // on to return CyErr.Ok.
                    foreach (KeyValuePair<string, fmk.CyErr> pair in rslt)
                    {
                        if (!pair.Value.IsOk)
                        {
                            return pair.Value;
                        }
                    }
                    break;
                default:
                    break;
            }

            return fmk.CyErr.Ok;
        }

        #region ICyRfrReceivingClient Members
        public void ProcessTkt(List<fmk.ICyRfrTkt> rfrInfos)
        {
            // Only the first ticket's action decides whether the message display is refreshed. The
            // list must hold at least one ticket, because it is read by index.
            fmk.ICyRfrTkt rfrInfo = rfrInfos[0];
            if (rfrInfo.RfrAction == fmk.CyRfrMgrAction.REINIT_ALL)
            {
                fmk.CyApp.CurrentMsgMgr.RefreshDisplay();
            }

            // Every ticket is scanned for REP_CHANGED, but the method returns after the first one
            // that triggers GetNodeState, so the node state is fetched at most once per call.
            foreach (fmk.ICyRfrTkt r in rfrInfos)
            {
                // If there was a dependency change, first refresh the repository.
                if (r.RfrAction == fmk.CyRfrMgrAction.REP_CHANGED)
                {
                    // While a workspace is loading, REP_CHANGED tickets are skipped here and the
                    // loop goes on to the remaining tickets.
                    if (!this.LoadingWorkspace)//we are already doing this if we are loading
                    {
                        this.GetNodeState();
                        return;
                    }
                }
            }
        }
        #endregion

        #region Build
        internal fmk.CyErr BuildWorkspace()
        {
            // The workspace-level methods gather items from the whole current workspace. The
            // project-level ones below use GetBuildItems for a single project. Each pairs a
            // buildable item with the build contexts it applies to.
            List<fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>> ctxs = GetCurrentWrkspcBuildItems(pjm.CyBuildAction.BUILD);
            return BuildMgr.Build<object>(ctxs, BuildActionComplete, null);
        }

        internal fmk.CyErr CleanWorkspace()
        {
            List<fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>> ctxs = GetCurrentWrkspcBuildItems(pjm.CyBuildAction.CLEAN);
            return BuildMgr.Clean<object>(ctxs, BuildActionComplete, null);
        }

        internal fmk.CyErr RebuildWorkspace()
        {
            List<fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>> ctxs = GetCurrentWrkspcBuildItems(pjm.CyBuildAction.REBUILD);
            return BuildMgr.Rebuild<object>(ctxs, BuildActionComplete, null);
        }

        internal fmk.CyErr GenerateApplication(pjm.CyPrjMgmtProject prj)
        {
            List<fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>> items;
            GetBuildItems(prj, pjm.CyBuildAction.GENERATE_API, out items);
            return BuildMgr.GenerateAPI<object>(items, BuildActionComplete, null);
        }

        internal fmk.CyErr BuildProject(pjm.CyPrjMgmtProject prj)
        {
            // Uses the standard completion callback. Callers that need their own completion
            // handling call BuildProjectWithCallback directly.
            return BuildProjectWithCallback(prj, BuildActionComplete);
        }

        internal fmk.CyErr BuildProjectWithCallback(pjm.CyPrjMgmtProject prj, pjm.CyBuildManager.ActionCompleteDelegate<object> callback)
        {
            List<fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>> items;
            GetBuildItems(prj, pjm.CyBuildAction.BUILD, out items);
            return BuildMgr.Build<object>(items, callback, null);
        }

        internal fmk.CyErr CleanProject(pjm.CyPrjMgmtProject prj)
        {
            List<fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>> items;
            GetBuildItems(prj, pjm.CyBuildAction.CLEAN, out items);
            return BuildMgr.Clean<object>(items, BuildActionComplete, null);
        }

        internal fmk.CyErr RebuildProject(pjm.CyPrjMgmtProject prj)
        {
            List<fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>> items;
            GetBuildItems(prj, pjm.CyBuildAction.REBUILD, out items);
            return BuildMgr.Rebuild<object>(items, BuildActionComplete, null);
        }

        internal void CancelBuild()
        {
            // Aborting is left to BuildMgr. Whatever the build reports on abort arrives through
            // the callback that started it.
            BuildMgr.Abort();
        }


        internal fmk.CyErr CompileFile(pjm.CyPrjMgmtFile file)
        {
            // Builds a one-item request for this file alone, with one context per selected
            // processor of its project. Contexts the file's build type rejects are dropped.
            List<fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>> ctxs =
                new List<fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>>();

            List<pjm.CyBuildContext> prj_file_ctxs = new List<pjm.CyBuildContext>();
            foreach (NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessor p in file.Project.SelectedProcessors)
            {
                pjm.CyBuildContext ctx = new pjm.CyBuildContext(file.Project.ToolchainID, p, file.Project.Workspace.CurrentConfig);
                // With two selected processors and a build type valid for only one of them, a
                // single context is passed. If none is valid, the file is still submitted with an
                // empty context list.
                if (file.BuildType.IsValidFor(ctx))
                {
                    prj_file_ctxs.Add(ctx);
                }
            }

            ctxs.Add(new fmk.CyPair<pjm.ICyBuildable, IEnumerable<pjm.CyBuildContext>>(file, prj_file_ctxs));
            // A single-file compile goes through Rebuild rather than Build.
            return BuildMgr.Rebuild<object>(ctxs, BuildActionComplete, null);
        }
        #endregion

        #region Project Management
        internal fmk.CyErr ClearRecentPrjList()
        {
            // Clearing replaces the settings list with a new empty list rather than removing
            // entries from the old one.
            PrjMgmtSettings.RecentPrjs = new fnd.CyRecentlyUsedList();
            return fmk.CyErr.Ok;
        }

        internal fmk.CyErr GetRecentPrjList(out IEnumerable<string> prjNames)
        {
            List<string> strs = new List<string>();
            // Asking for Count entries returns the whole recent list. The names are copied into a
            // new list handed to the caller.
            foreach (string prjName in PrjMgmtSettings.RecentPrjs.GetList(PrjMgmtSettings.RecentPrjs.Count))
            {
                strs.Add(prjName);
            }
            prjNames = strs;
            return fmk.CyErr.Ok;
        }

        internal fmk.CyErr SetAsActivePrj(pjm.CyPrjMgmtProjectExe prj)
        {
            // BeginUpdate and EndUpdate bracket the change of current project so the explorer
            // window redraws once after the switch.
            this.ExplorerWindow.BeginUpdate();
            this.CurrentWrkspc.CurrentProject = prj;
            this.ExplorerWindow.EndUpdate();

            return fmk.CyErr.Ok;
        }

        internal void SetAsTopComponent(pjm.CyPrjMgmtComponent component)
        {
            // Only PrivoNo executable projects have a top component. For any other project this does
            // nothing.
            pjm.CyPrjMgmtProjectPrivoNoExe prj = component.Project as pjm.CyPrjMgmtProjectPrivoNoExe;
            if (prj != null)
            {
                prj.TopComponent = component;
                this.ExplorerWindow.UpdateView();
            }
        }

        internal fmk.CyErr OpenDWR(pjm.CyPrjMgmtProjectPrivoNoExe prj)
        {
            fmk.CyErr err;
            this.DesignerFramework.DocumentManager.OpenFile(prj.DWRMgr.CanonicalName, out err);
            return err;
        }

        internal static fmk.CyErr GetItemProperties(pjm.CyPrjMgmtItem item, pgui.CyWrkspcViewMode mode, out fmk.CyPropBag propBag)
        {
            // The controller is looked up by the item's exact runtime type, so each concrete item
            // class needs its own registered controller. The same lookup is used for import in
            // SetItemProperties.
            pgui.CyCtrlr ctrlr = pgui.CyCtrlr.Controllers[item.GetType()];
            propBag = ctrlr.ExportPropBag(item, mode);
            return fmk.CyErr.Ok;
        }

        private fmk.CyErr SetItemProperties(pjm.CyPrjMgmtItem item, fmk.CyPropBag propBag)
        {
            pgui.CyCtrlr ctrlr = pgui.CyCtrlr.Controllers[item.GetType()];
            ctrlr.ImportPropBag(item, propBag);
            return fmk.CyErr.Ok;
        }

        /// <param name="container">The container to which to add the file.</param>
        /// <param name="fileName">The file name of the item to be added.</param>
        /// <param name="batchAdd">True if this file is one of many files being added at once. Must call CyCmdMgr.StartingLargeUpdate
        /// and CyCmdMgr.EndingLargeUpdate before and after making calls, respectively. False if this file is to be the only file
        /// added.</param>
        /// <param name="buildType">The BuildType of the new file.</param>
        /// <returns>CyErr.Ok on success, an error that should be shown to the user if the operation wasn't successful.</returns>
        internal fmk.CyErr AddExistingItem(pjm.ICyFileContainer container, string fileName, bool batchAdd,
            pjm.CyBuildType buildType, out pjm.CyPrjMgmtFile file)
        {
            fmk.CyErr err = fmk.CyErr.Ok;

            file = null;
            // A null container skips every check and returns Ok with file left null.
            if (container != null)
            {
                // A single add brackets itself with StartingLargeUpdate and EndingLargeUpdate. A
                // batch add relies on its caller to do this once around all the files.
                if (!batchAdd)
                {
                    this.StartingLargeUpdate();
                }

                string ext = Path.GetExtension(fileName);
                string fileNameNoExt = Path.GetFileNameWithoutExtension(fileName);
                // innerExt is the extension left after stripping the outer one. It catches
                // per-user files wrapped around a workspace or project, for example a workspace
                // file name followed by UserFileExt, where ext is UserFileExt and innerExt is
                // ".cywrk".
                string innerExt = Path.GetExtension(fileNameNoExt);
                // Component symbol and schematic files are refused here, since this path is not
                // for components.
                if (fmk.CyBasic.StringEqual(ext, Library.CyComponentRepTypeInfo.GetFileExtension(Library.CyComponentRepTypeEnums.SYMBOL))
                    ||
                    fmk.CyBasic.StringEqual(ext, Library.CyComponentRepTypeInfo.GetFileExtension(Library.CyComponentRepTypeEnums.SCHEMATIC)))
                {
                    prj.CannotAdd(fmk.CyApp.CurrentMsgMgr, fileName, CyPrjMgmtResource.CannotUseAddExistingWithComponent);
                    err = new fmk.CyErr(CyPrjMgmtResource.CannotUseAddExistingWithComponent);
                }
                else if (fmk.CyBasic.StringEqual(ext, ".cywrk") || (fmk.CyBasic.StringEqual(innerExt, ".cywrk") && fmk.CyBasic.StringEqual(ext, CyPrjMgr.UserFileExt)))
                {
                    prj.CannotAdd(fmk.CyApp.CurrentMsgMgr, fileName, pj.CyPrjMgmtResource.CannotAddWrkspToWrkspc);
                    err = new fmk.CyErr(pj.CyPrjMgmtResource.CannotAddWrkspToWrkspc);
                }
                else if (fmk.CyBasic.StringEqual(ext, ".cyprj") || (fmk.CyBasic.StringEqual(innerExt, ".cyprj") && fmk.CyBasic.StringEqual(ext, CyPrjMgr.UserFileExt)))
                {
                    prj.CannotAdd(fmk.CyApp.CurrentMsgMgr, fileName, pj.CyPrjMgmtResource.PrjMustBeAddThruAddPrj);
                    err = new fmk.CyErr(pj.CyPrjMgmtResource.PrjMustBeAddThruAddPrj);
                }
                else
                {
                    // Creation errors are reported and returned, and the container is left
                    // untouched.
                    file = this.CreatePrjMgmtFile(fileName, buildType, container, out err);
                    if (!err.IsOk)
                    {
                        prj.CannotAdd(fmk.CyApp.CurrentMsgMgr, fileName, err.Message);
                    }
                    else if (file != null)
                    {
                        // Creation and insertion are separate steps. If AddFile fails, the created
                        // file object is still handed back through the out parameter along with
                        // the error.
                        err = container.AddFile(file);
                        if (!err.IsOk)
                        {
                            prj.CannotAdd(fmk.CyApp.CurrentMsgMgr, file.VirtualName, err.Message);
                        }
                    }
                }

                // Closes the update bracket opened above for a single add. This runs on both the
                // success and the refusal paths.
                if (!batchAdd)
                {
                    this.EndingLargeUpdate();
                }
            }
            return err;
        }

        /// <summary>
        /// Will assume that the file should be put in the default build group.
        /// </summary>
        internal fmk.CyErr AddExistingItem(pjm.ICyFileContainer container, string fileName, bool batchAdd,
            out pjm.CyPrjMgmtFile file)
        {
            // The build type is chosen from the file's extension alone, then the full overload
            // does the work.
            pjm.CyBuildType bt = pjm.CyBuildType.GetDefaultBuildTypeForFileExtention(Path.GetExtension(fileName));
            return this.AddExistingItem(container, fileName, batchAdd, bt, out file);
        }

        /// <param name="prjContainer">The directory to which to add the project.</param>
        internal void AddExistingPrj(pjm.ICyProjectContainer prjContainer, string prjCanonicalName,
            out pjm.CyPrjMgmtProject project)
        {
            // project stays null on every early return, so callers can test it to see whether the
            // add took place.
            project = null;
            pjm.CyPrjMgmtWrkspc prjSpc;
            pjm.CyPrjMgmtWrkspc wrkspc = prjContainer as pjm.CyPrjMgmtWrkspc;
            if (wrkspc != null)
            {
                prjSpc = wrkspc;
            }
            else
            {
                // Any container that is not a workspace is cast to a workspace folder, so a
                // container of another type throws here. A folder's parent workspace is used for
                // the duplicate check.
                pjm.CyPrjMgmtWrkspcFolder folder = (pjm.CyPrjMgmtWrkspcFolder)prjContainer;
                prjSpc = folder.ParentWrkspc;
            }

            // see if we're adding a project which already exists in the workspace
            fmk.CyAbsPath lowerCasName = fmk.CyAbsPath.Convert(prjCanonicalName).Value;
            pjm.CyPrjMgmtProject pdupPrj = prjSpc.FindItemByCanonicalName<pjm.CyPrjMgmtProject>(lowerCasName, false);

            // A project already in the workspace is reported and the method stops before touching
            // any open document.
            if (pdupPrj != null)
            {
                prj.CannotAddDupProject(fmk.CyApp.CurrentMsgMgr);
                return;
            }

            /*
             * At this point, if the project is open, we know that either we're adding a project that
             * already exists in the database which itself isn't open and new component files
             * exist or we are upgrading the project in place (the project we're adding to the workspace still
             * exists on disk but is not in the workspace) and we need to be sure to close it.
             */
            fnd.CyDocumentManager dm = this.DesignerFramework.DocumentManager;
            fmk.ICyDocument doc;
            // An open document for the same project file must be closed before the project is
            // loaded into the workspace. If the user declines to close it, the add is abandoned
            // with a failure message.
            if (dm.TryGetDocument(prjCanonicalName, out doc))
            {
                if (dm.PromptShouldClose(new fmk.ICyLoadedFile[] { doc }))
                {
                    dm.Close(new fmk.ICyLoadedFile[] { doc });
                }
                else
                {
                    prj.FailedAddingItem(fmk.CyApp.CurrentMsgMgr, prjCanonicalName, prjSpc.DisplayName, "");
                    return;
                }
            }

            fmk.CyErr err = fmk.CyErr.Ok;
            pjm.CyPrjMgmtPrjFactory prjFact = pjm.CyPrjMgmtPrjFactory.GetAppPlugin();
            // Without the project factory plugin the project cannot be loaded. An unable-to-open
            // error is built instead, with an empty reason.
            if (prjFact != null)
            {
                fmk.CyRsltOrErr<pjm.CyPrjMgmtProject> projRslt = prjFact.GetProjectInstance(prjCanonicalName, true);
                if (projRslt.IsOk)
                {
                    project = projRslt.Value;
                }
                else
                {
                    err = projRslt.Error;
                }
            }
            else
            {
                err = new fmk.CyErr(string.Format(CyPrjMgmtResource.UnableToOpenProject, prjCanonicalName, ""));
            }

            if (err.IsNotOk)
            {
                // cannot open the project
                prj.CannotAdd(fmk.CyApp.CurrentMsgMgr, prjCanonicalName, err.Message);
                return;
            }

            // Only a project that loaded successfully reaches this point. If the container rejects
            // it, project is reset to null, the message is shown only when a current app exists,
            // and the project is not registered with the document manager.
            err = prjContainer.AddProject(project);
            if (err.IsNotOk)
            {
                fmk.CyApp app = fmk.CyApp.GetCurrentApp();
                if (app != null)
                {
                    prj.CannotAdd(app.MessageManager, prjCanonicalName, err.Message);
                }
                project = null;
                return;
            }

            // Registers the newly added project as an open file, passing the Ok result from
            // AddProject, then refreshes the explorer.
            dm.AddOpenedFile(project, err);

            this.ExplorerWindow.UpdateView();
        }

        internal void ShowAllFiles(pjm.CyPrjMgmtBaseContainer container)
        {
            if (container != null)
            {
                // Opens every file under the container, including those in nested folders. A
                // failure is reported for that file and the loop moves on to the rest.
                foreach (pjm.CyPrjMgmtFile file in container.AllItems<pjm.CyPrjMgmtFile>(SearchOption.AllDirectories, false))
                {
                    fmk.CyErr err;
                    this.DesignerFramework.DocumentManager.OpenFile(file.VirtualName, out err);
                    if (!err.IsOk)
                    {
                        xml.fmk.ErrorOpeningFile(fmk.CyApp.CurrentMsgMgr, file.VirtualName, err.Message);
                    }
                }
            }
        }

        internal fmk.CyErr CreateNewFolder(pjm.ICyFolderContainer container, string folderName, out pjm.ICyFolder folder)
        {
            // The public overload never starts in-place renaming. Passing a null or empty name
            // gets a generated one.
            return CreateNewFolder(container, folderName, false, out folder);
        }


        private fmk.CyErr CreateNewFolder(pjm.ICyFolderContainer container, string folderName,
            bool putInRenameMode, out pjm.ICyFolder folder)
        {
            if (string.IsNullOrEmpty(folderName))
            {
                // Generated names are padded to two digits and the first unused one is taken: 1
                // gives "New Folder01", 9 gives "New Folder09", 10 gives "New Folder10", and 100
                // gives "New Folder100". The loop stops only when the container reports the name
                // as free.
                int num = 1;
                while (true)
                {
                    folderName = "New Folder" + (num < 10 ? ("0" + num) : num.ToString());
                    if (!container.ContainsFolder(folderName))
                    {
                        break;
                    }
                    num++;
                }
            }

            fmk.CyErr rslt;
            folder = container.CreateFolder(folderName, out rslt);
            // The view is refreshed, and rename mode entered, only if creation succeeded. The
            // error is returned either way, with folder set by CreateFolder.
            if (rslt.IsOk)
            {
                this.ExplorerWindow.UpdateView();

                if (putInRenameMode)
                {
                    this.ExplorerWindow.PutInRenameMode(folder);
                }
            }

            return rslt;
        }

        internal void DependenciesChanged(pjm.CyPrjMgmtWrkspc wrkspc)
        {
            // Dependency changes in a workspace that is not current are ignored, because active
            // state depends only on the current workspace.
            if (this.CurrentWrkspc == wrkspc)
            {
                this.UpdateActiveStateOfOpenDocs();
                fmk.CyApp.CurrentMsgMgr.RefreshDisplay();
            }
        }

        /// <summary>
        /// Handles changes to the current workspace's structure. It recomputes document active
        /// state, refreshes messages, then forwards the change to subscribers of
        /// CurrentWorkspaceSubStructureModified, in that order.
        /// </summary>
        private void m_pvt_currentWrkspc_SubStructureModified(object sender, EventArgs e)
        {
            this.UpdateActiveStateOfOpenDocs();
            fmk.CyApp.CurrentMsgMgr.RefreshDisplay();

            this.OnCurrentWorkspaceSubStructureModified(e);
        }
        #endregion

        private void DocumentManager_FileOpened(object sender, fnd.CyDocumentEventArgs e)
        {
            // Documents that are not document windows give null here, and
            // UpdateDocumentActiveState ignores them.
            fnd.CyDocumentWindow docWindow = e.Document as fnd.CyDocumentWindow;
            this.UpdateDocumentActiveState(docWindow);
        }

        private void UpdateActiveStateOfOpenDocs()
        {
            if (this.DesignerFramework != null)
            {
                // Each window is re-evaluated on its own, so the active project and dependency id
                // set is rebuilt once per open document.
                foreach (fmk.ICyDocument doc in this.DesignerFramework.DocumentManager.Documents)
                {
                    fnd.CyDocumentWindow docWindow = doc as fnd.CyDocumentWindow;
                    this.UpdateDocumentActiveState(docWindow);
                }
            }
        }

        private void UpdateDocumentActiveState(fnd.CyDocumentWindow docWindow)
        {
            if (docWindow != null)
            {
                // A window with no canonical name cannot belong to any project, so it is always
                // marked inactive.
                if (string.IsNullOrEmpty(docWindow.CanonicalName))
                {
                    docWindow.SetAsInactive();
                    return;
                }

                // A window is active if any project among the active project and its dependencies
                // contains its file, or reports that the file might be one of its build files. Ids
                // that no longer resolve to a project are skipped.
                ICollection<Guid> ids = GetActivePrjAndDepsIds();
                bool isActive = false;
                foreach (Guid prjId in ids)
                {
                    pjm.CyPrjMgmtProject project = pjm.CyPrjMgmtPrjFactory.GetAppPlugin().GetPrjFromId(new Guid?(prjId));
                    if (project != null)
                    {
                        if (project.Contains(docWindow.CanonicalName) || project.MightBeBuildFile(docWindow.CanonicalName))
                        {
                            isActive = true;
                            break;
                        }
                    }
                }

                if (isActive)
                {
                    docWindow.SetAsActive();
                }
                else
                {
                    docWindow.SetAsInactive();
                }
            }
        }

        private ICollection<Guid> GetActivePrjAndDepsIds()
        {
            // A HashSet makes ids collected from several sources count once. A project that is
            // both a library dependency and a code dependency appears a single time.
            HashSet<Guid> ids = new HashSet<Guid>();
            // With no current workspace or no current project the set is empty, which makes every
            // named document inactive.
            pjm.CyPrjMgmtProject activePrj = this.CurrentWrkspc != null ? this.CurrentWrkspc.CurrentProject : null;
            if (activePrj != null)
            {
                ids.Add(activePrj.ProjectID);

                // Only projects that manage components have a library search path. Paths that do
                // not resolve to a project are skipped.
                pjm.ICyComponentManager compMgr = activePrj as pjm.ICyComponentManager;
                if (compMgr != null)
                {
                    foreach (string path in compMgr.Library.SearchPath)
                    {
                        fmk.CyRsltOrErr<pjm.CyPrjMgmtProject> depRslt = pjm.CyPrjMgmtPrjFactory.GetAppPlugin().GetProjectInstanceFromPath(path);
                        if (depRslt.IsOk)
                        {
                            ids.Add(depRslt.Value.ProjectID);
                        }
                    }
                }

                fmk.CyErr err;
                List<pjm.CyPrjMgmtProject> codeDeps = activePrj.Workspace.GetCodeDependencyProjects(activePrj,
                    pjm.CyPrjMgmtDependencySetFlags.All, out err);
                // If the code dependency query reports an error, the set keeps the active project
                // and any library dependencies already gathered.
                if (err.IsOk)
                {
                    foreach (pjm.CyPrjMgmtProject dep in codeDeps)
                    {
                        ids.Add(dep.ProjectID);
                    }
                }
            }

            return ids;
        }

        /// <summary>
        /// Returns the project's VirtualName, or null when no project has the id.
        /// </summary>
        private string GetProjectCanonicalNameForId(Guid? prjId)
        {
            pjm.CyPrjMgmtProject project = pjm.CyPrjMgmtPrjFactory.GetAppPlugin().GetPrjFromId(prjId);
            if (project != null)
            {
                return project.VirtualName;
            }

            return null;
        }

        /// <summary>
        /// Reports whether a project belongs to the active set. It reads that set from the app
        /// plugin instance rather than from this object.
        /// </summary>
        private bool GetIsActive(Guid? prjId)
        {
            // A missing id, or an id that matches no known project, counts as active. Only a known
            // project outside the active set gives false.
            if (prjId.HasValue)
            {
                pjm.CyPrjMgmtProject project = pjm.CyPrjMgmtPrjFactory.GetAppPlugin().GetPrjFromId(prjId);
                if (project != null)
                {
                    ICollection<Guid> ids = GetAppPlugin().GetActivePrjAndDepsIds();
                    return ids.Contains(prjId.Value);
                }
            }

            return true;
        }

        public static Guid? GetProjectId(pjm.ICyComponentManager compMgr)
        {
            // Returns an empty Guid? when the manager or its project is null. A caller passing
            // this result to GetIsActive therefore gets true.
            if (compMgr != null && compMgr.Project != null)
            {
                return new Guid?(compMgr.Project.ProjectID);
            }

            return new Guid?();
        }

        public static pjm.CyBuildStsMsgWriter BuildStsMsgWriter
        {
            // Static access to the writer held by the app's project manager plugin instance.
            get { return GetAppPlugin().m_buildStsMsgWriter; }
        }

        #region ICyAutoArchiverTester Members

        /// <summary>
        /// Validity here means only that the workspace file exists. A missing file is reported to
        /// the user and gives false.
        /// </summary>
        public bool IsKitWorkspaceValid(string wksPath)
        {
            // does the path exist?
            if (!fmk.CyFile.Exists(wksPath, out fmk.CyErr err))
            {
                prj.KitPrjNotFound(fmk.CyApp.CurrentMsgMgr, wksPath);
                return false;
            }

            return true;
        }

        public void CloneAndOpenKitWorkspace(string wksPath, string createPath)
        {
            // does the path exist?
            bool wksExists = fmk.CyFile.Exists(wksPath, out fmk.CyErr err);
            // A missing kit workspace makes this method do nothing at all, with no message.
            // OpenKitWorkspace, by contrast, reports the missing file.
            if (wksExists)
            {
                // Do a copy from the kit location to the new location.  Create the second location if it doesn't exist.
                string wksFilename = Path.GetFileName(wksPath);
                // The new-project dialog's default location is set to createPath before any copy
                // decision, so it changes even if the user later declines to overwrite.
                fmk.CyApp.AquireSettings<pgui.Properties.CyNewProjectDialogSettings>().DefaultLocation = createPath;

                // The whole directory holding the workspace file is copied under createPath,
                // keeping its folder name. For example, kits\Blink\Blink.cywrk copied to work goes
                // to work\Blink, and work\Blink\Blink.cywrk is opened.
                string projectPath = Path.GetDirectoryName(wksPath);
                string projectName = Path.GetFileName(projectPath);

                string newProjectPath = Path.Combine(createPath, projectName);

                // The user is asked about overwriting only when the target folder already exists.
                // Otherwise the copy goes ahead without a prompt.
                bool allowedToCopy = !Directory.Exists(newProjectPath) ||
                    (Directory.Exists(newProjectPath) && prj.OverWriteKitFiles(fmk.CyApp.CurrentMsgMgr, newProjectPath) == fmk.CyStsMsgDisp.CyDialogResult.YES);

                if (allowedToCopy)
                {
                    // The copy's result decides whether the copied workspace is opened or a copy
                    // failure is reported.
                    err = fmk.CyDirectory.Copy(projectPath, newProjectPath, true);
                    if (err.IsOk)
                    {
                        // open the new workspace file
                        string newWksPath = Path.Combine(newProjectPath, wksFilename);
                        OpenKitWorkspace(newWksPath);
                    }
                    else
                    {
                        prj.CannotCopyPrj(fmk.CyApp.CurrentMsgMgr, projectPath, newProjectPath, err.Message);
                    }
                }
            }
        }

        public void OpenKitWorkspace(string wksPath)
        {
            // does the path exist?
            bool wksExists = fmk.CyFile.Exists(wksPath, out fmk.CyErr err);
            if (wksExists)
            {
                // Opens through the app plugin instance rather than this object.
                pj.CyPrjMgr mgr = pj.CyPrjMgr.GetAppPlugin();
                mgr.OpenItem(wksPath);
            }
            else
            {
                prj.KitPrjNotFound(fmk.CyApp.CurrentMsgMgr, wksPath);
            }
        }

        public static void PerformNewProjCreationAndOpenInCreator(CyNewPrjCreationData data)
        {
            pjm.CyPrjMgmtProject prj;
            PerformNewProjCreationAndOpenInCreator(data, out prj);
        }

        #endregion
    }
    #endregion
}
