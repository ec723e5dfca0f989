using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// The command handlers the project manager registers (menus, toolbars, explorer context
    /// menus) and the members the rest of the program calls on it. Each handler picks the item
    /// the command is for and calls the code that does the work.
    /// </summary>
    public partial class CyPrjMgr
    {
        /// <summary>
        /// Subfolder of the workspace directory that holds automatic archives. AutoArchive and
        /// DeleteBackupFolder both build the same path from it, so a change here moves both.
        /// </summary>
        private const string BackupFolderName = "Backup";

        private EventHandler subStructureModifiedHandlers;
        private EventHandler<CyPrjMgmtPrjStatusEventArgs> projectLoadedUnloadedHandlers;
        private EventHandler<CyPrjMgrWrkscpEventArgs> loadWorkspaceHandlers;
        private EventHandler<CyPrjMgrWrkscpEventArgs> unloadWorkspaceHandlers;
        private EventHandler currentWorkspaceChangedHandlers;
        private EventHandler<CyPrjMgmtWrkspcCurPrjChangeEventArgs> currentProjectChangedHandlers;

        /// <summary>
        /// Filled by RegisterProjectTemplate in call order and read through ProjectTemplates.
        /// Nothing here checks for duplicates.
        /// </summary>
        private readonly List<ICyPrjListViewItem> m_projectTemplates = new List<ICyPrjListViewItem>();
        /// <summary>
        /// Filled by RegisterBlockItemTemplate; no duplicate check is made.
        /// </summary>
        private readonly List<ICyBlockItemListViewItem> m_blockItemTemplates = new List<ICyBlockItemListViewItem>();

        /// <summary>
        /// The project manager plugin of the running program.
        /// </summary>
        public static CyPrjMgr GetAppPlugin()
        {
            object retVal;
            CyApp app = CyApp.GetCurrentApp();
            // The plugin is stored in the application's data repository under the text of m_guid.
            // Null comes back when there is no current app, no entry, or an entry that is not a
            // CyPrjMgr.
            if (app != null && app.DataRepository.TryGetValue(m_guid.ToString(), out retVal))
            {
                return retVal as CyPrjMgr;
            }
            return null;
        }

        /// <summary>
        /// The build log pane. WriteToBuildMgr checks it for null before writing.
        /// </summary>
        private CyOutputWindowPane Output
        {
            get { return m_buildLogWindow; }
        }

        /// <summary>
        /// Writes a line to the build output.
        /// </summary>
        public static void WriteToBuildMgr(string text)
        {
            // Static so callers need no plugin reference. The text is dropped without notice when
            // there is no plugin or no build log pane.
            var mgr = GetAppPlugin();
            if (mgr != null && mgr.Output != null)
                mgr.Output.WriteLine(text, CyStsMsgLevel.INFO);
        }

        #region templates
        internal IEnumerable<ICyPrjListViewItem> ProjectTemplates
        {
            get { return m_projectTemplates; }
        }

        public void RegisterProjectTemplate(ICyPrjListViewItem template)
        {
            // Appended at the end, so templates keep their registration order.
            m_projectTemplates.Add(template);
        }

        public void RegisterBlockItemTemplate(ICyBlockItemListViewItem template)
        {
            m_blockItemTemplates.Add(template);
        }

        /// <summary>
        /// Gives each registered item template that may be added to the container.
        /// </summary>
        internal void GetValidTemplates(CyPrjMgmtBaseContainer container, Action<ICyItemListViewItem> add)
        {
            // The message IsValidParent produces is not used; a template is only passed on or
            // skipped. AddNewItemClicked passes a list's Add method as the callback to collect
            // them.
            foreach (ICyItemListViewItem template in m_itemTemplates)
            {
                string msg;
                if (IsValidParent(container, template.ValidParentType, out msg))
                    add(template);
            }
        }
        #endregion

        #region ICyPlugin closing
        /// <summary>
        /// The program closes only when the open workspace closes (the user may keep it open when
        /// asked to cancel a running build; the framework's close has asked about the changes).
        /// </summary>
        public CyClosingResult Closing()
        {
            // CloseWorkspace returning false means the user kept the workspace open, and that
            // turns into Deny for the whole program.
            return CloseWorkspace() ? CyClosingResult.Allow : CyClosingResult.Deny;
        }

        public void Closed()
        {
            // Settings are written once, after closing was allowed.
            Settings.Save();
        }
        #endregion

        #region workspace open, close, save
        /// <summary>
        /// Opens a workspace (.cywrk) or the workspace of a project (.cyprj). A project that no
        /// workspace beside it lists gets a new workspace of its own name.
        /// </summary>
        public bool OpenItem(string path)
        {
            // A null or empty path fails without a message.
            if (string.IsNullOrEmpty(path))
                return false;

            string wrkspcPath = path;
            if (CyBasic.StringEqual(Path.GetExtension(path), ".cyprj"))
            {
                // For a project file, the workspace to open is the one that lists it, not the
                // project path itself.
                wrkspcPath = FindOwningWorkspace(path);
                if (wrkspcPath == null)
                {
                    // Success is judged by whether any workspace is current afterwards.
                    // OpenProjectInNewWorkspace reports nothing itself.
                    OpenProjectInNewWorkspace(path);
                    return CurrentWrkspc != null;
                }
            }

            // Asking for the workspace already open is a success with no reload. Both sides are
            // compared as full paths.
            if (CurrentWrkspc != null && CyBasic.StringEqual(CurrentWrkspc.VirtualName, Path.GetFullPath(wrkspcPath)))
                return true;

            var rslt = CyPrjMgmtWrkspc.Load(Path.GetFullPath(wrkspcPath));
            if (rslt.IsNotOk)
            {
                // The failure is shown and the path removed from the recent list, so it is not
                // offered again.
                prj.UnableToOpenWorkspace(CyApp.CurrentMsgMgr, wrkspcPath, rslt.Error.Message);
                RemoveRecentlyUsedProjectEntry(wrkspcPath);
                return false;
            }
            OpenWorkspace(rslt.Value);
            // OpenWorkspace can leave some other workspace current. The open then counts as
            // failed, and the recent list is not changed.
            if (CurrentWrkspc != rslt.Value)
                return false;
            AddRecentlyUsedProjectEntry(rslt.Value.VirtualName);
            return true;
        }

        private void OpenProjectInNewWorkspace(string projectPath)
        {
            // Two GetDirectoryName calls give the folder above the project's own folder, the same
            // folder FindOwningWorkspace searches. Example: C:\w\Design01.cydsn\Design01.cyprj
            // yields C:\w\Design01.cywrk.
            string dir = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(projectPath)));
            string wrkspcPath = Path.Combine(dir, Path.GetFileNameWithoutExtension(projectPath) + ".cywrk");
            var absPath = CyAbsPath.Convert(wrkspcPath);
            // If the path cannot be made absolute, nothing is created and no message is shown.
            if (absPath.IsNotOk)
                return;

            var wrkspc = new CyPrjMgmtWrkspc(absPath.Value);
            CyPrjMgmtProject project;
            AddExistingPrj(wrkspc, projectPath, out project);
            // When the project could not be added, the new workspace is dropped unsaved.
            if (project == null)
                return;
            // The cast yields null for a project that is not a CyPrjMgmtProjectExe, so such a
            // workspace starts with no current project.
            wrkspc.CurrentProject = project as CyPrjMgmtProjectExe;
            // Saving before opening puts the .cywrk on disk, so a later FindOwningWorkspace call
            // for this project finds it.
            wrkspc.Save();
            OpenWorkspace(wrkspc);
            AddRecentlyUsedProjectEntry(wrkspc.VirtualName);
        }

        /// <summary>
        /// The workspace file beside the project's directory that lists the project, or null.
        /// </summary>
        public static string FindOwningWorkspace(string projectPath)
        {
            string full = Path.GetFullPath(projectPath);
            string dir = Path.GetDirectoryName(Path.GetDirectoryName(full));
            // dir is null when the project's folder is a root, and then no workspace can own it.
            if (dir == null || !Directory.Exists(dir))
                return null;
            // Files are checked in the order GetFiles returns them, and the first workspace that
            // lists the project wins.
            foreach (string wrkspcFile in Directory.GetFiles(dir, "*.cywrk"))
            {
                var data = CyPrjMgmtXmlSerializationTools.DeserializeWorkspace(wrkspcFile);
                // Workspace files that cannot be read are skipped, not reported.
                if (data.IsNotOk)
                    continue;
                var pathUtil = CyApp.GetCurrentApp().PathUtil;
                foreach (string persistent in data.Value.Projects)
                {
                    CyErr err;
                    // Stored project paths are resolved against the workspace folder and then
                    // compared as full paths. Example: a stored Design01.cydsn\Design01.cyprj
                    // under C:\w matches C:\w\Design01.cydsn\Design01.cyprj.
                    string canonical = pathUtil.CreateCanonical(persistent, dir, out err);
                    if (err.IsOk && CyBasic.StringEqual(Path.GetFullPath(canonical), full))
                        return wrkspcFile;
                }
            }
            return null;
        }

        private void OpenWkspClicked(object sender, CyCommandClickedEventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                // Both extensions sit in one filter entry, and OpenItem decides per extension what
                // to do with the chosen file.
                dlg.Filter = "Workspace and project files (*.cywrk;*.cyprj)|*.cywrk;*.cyprj|" + CyPrjMgmtResource.AllFiles;
                dlg.CheckFileExists = true;
                if (dlg.ShowDialog(DesignerFramework.Form) == DialogResult.OK)
                    OpenItem(dlg.FileName);
            }
        }

        private void CloseWorkspaceClicked(object sender, CyCommandClickedEventArgs e)
        {
            CloseWorkspace();
        }

        /// <summary>
        /// Asks to cancel a build that is running; false when it runs on.
        /// </summary>
        private bool CheckCancelBuild(bool prompt)
        {
            // With no build running there is nothing to cancel, so the caller may go on.
            if (!BuildMgr.IsBusy)
                return true;
            // When prompt is false the build is cancelled without asking. A No answer leaves it
            // running and returns false.
            if (prompt && MessageBox.Show(DesignerFramework.Form, "A build is running. Cancel it?",
                    Application.ProductName, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return false;
            CancelBuild();
            return true;
        }

        /// <summary>
        /// The documents of the container (the container itself included) that have changes
        /// not saved.
        /// </summary>
        internal ICyEnumerable<ICyLoadedFile> GetModifiedFilesInContainer(CyPrjMgmtBaseContainer container)
        {
            var files = new CyVector<ICyLoadedFile>();
            // Returns an empty list, not null, when there is no container or framework.
            if (container == null || DesignerFramework == null)
                return files;

            // Names are matched without regard to case. The set holds the container and every item
            // below it, searched through all nested levels.
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            names.Add(container.VirtualName);
            foreach (var item in container.AllItems<CyPrjMgmtItem>(SearchOption.AllDirectories, true))
                names.Add(item.VirtualName);

            foreach (ICyDocument doc in DesignerFramework.DocumentManager.Documents)
            {
                // Open documents are matched to items by comparing the document's canonical name
                // with the item's virtual name.
                if (doc.IsModified && doc.CanonicalName != null && names.Contains(doc.CanonicalName))
                    files.Add(doc);
            }
            var loaded = container as ICyLoadedFile;
            // The container's own file counts too when it has unsaved changes and was not already
            // found among the open documents.
            if (loaded != null && loaded.IsModified && !files.Contains(loaded))
                files.Add(loaded);
            return files;
        }

        /// <summary>
        /// Saves what is modified in the item to archive; false when something stays unsaved.
        /// </summary>
        internal bool SaveModifiedFilesForArchiving(CyPrjMgmtBaseContainer item)
        {
            // An item with nothing modified gives an empty list, so this returns true.
            return SaveModifiedFiles(GetModifiedFilesInContainer(item));
        }

        /// <summary>
        /// Saves the files; false when one could not be saved.
        /// </summary>
        internal bool SaveModifiedFiles(IEnumerable<ICyLoadedFile> files)
        {
            // The sequence is copied first, so saves that change the source collection cannot
            // break the loop.
            foreach (ICyLoadedFile file in files.ToList())
            {
                file.Save();
                // A file still modified after Save counts as not saved. The loop stops there,
                // leaving later files unsaved. Empty input returns true.
                if (file.IsModified)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps a copy of the workspace in its Backup folder when it is opened, if the setting
        /// asks for it.
        /// </summary>
        private void AutoArchive()
        {
            // Runs only when archiving is supported and a workspace is open.
            if (AutoArchiveSupported && CurrentWrkspc != null)
                AutoArchive(CurrentWrkspc);
        }

        public bool AutoArchive(CyPrjMgmtWrkspc wksp)
        {
            // Returns false, with no archive made, when the setting is off.
            if (!Settings.AutoArchiveWksp)
                return false;
            string backupDir = Path.Combine(wksp.VirtualDirectoryName, BackupFolderName);
            CyErr err = CyDirectory.CreateDirectory(backupDir);
            if (err.IsNotOk)
                return false;
            // A design-level archive is written into the Backup folder. An empty or null path back
            // from CreateArchive means it failed.
            string created = CyPrjWrkSpcArchiver.CreateArchive(wksp, backupDir, CyArchiverLevel.DESIGN, true);
            return !string.IsNullOrEmpty(created);
        }

        public void DeleteBackupFolder(CyPrjMgmtWrkspc wksp)
        {
            string backupDir = Path.Combine(wksp.VirtualDirectoryName, BackupFolderName);
            // Deletes recursively. A missing folder is left alone.
            if (Directory.Exists(backupDir))
                CyDirectory.Delete(backupDir, true);
        }
        #endregion

        #region explorer window and framework events
        private void m_window_WorkspaceLoaded(object sender, EventArgs e)
        {
            ResetBldPrjMenu();
        }

        private void m_window_WorkspaceUnloaded(object sender, EventArgs e)
        {
            ResetBldPrjMenu();
        }

        private void DocumentManager_SerializableIndicatorChange(object sender, EventArgs e)
        {
            // Bookmarks are kept with the workspace's user data: mark it changed.
            if (CurrentWrkspc != null && !LoadingWorkspace)
                CurrentWrkspc.OnModified();
        }

        private void m_framework_CommandPoppedUp(object sender, WellaTo.CyCommandPoppedUpEventArgs e)
        {
            // Only the recent-projects command refreshes its list when it pops up, but the
            // explorer view is refreshed on every popup.
            if (e.Id == m_recentProjectsListCmdId)
                UpdateRecentPrjList(e.Command as CyExpanderButtonCommand);
            if (ExplorerWindow != null)
                ExplorerWindow.UpdateView();
        }

        private void m_framework_Idled(object sender, EventArgs e)
        {
            if (m_itemsToDeferredOpen.Count > 0)
            {
                // The queue is copied and cleared before opening, so files queued while OpenFiles
                // runs wait for the next idle.
                var items = m_itemsToDeferredOpen.ToList();
                m_itemsToDeferredOpen.Clear();
                List<CyErr> errs;
                DesignerFramework.DocumentManager.OpenFiles(items, out errs);
            }
        }

        private void DesignerFramework_Idle(object sender, EventArgs e)
        {
            // The handler removes itself first, so this runs only on the first idle after
            // start-up.
            DesignerFramework.Idle -= DesignerFramework_Idle;
            // The last workspace or project is reopened only when the reload setting is on, and
            // OpenItem is given the stored path as it stands.
            if (Settings.ReloadWrkspc)
                OpenItem(Settings.LastLoadedWkspOrPrj);
            CheckDocFileUpdates();
        }

        /// <summary>
        /// The project manager's pages of Tools > Options: general settings, default
        /// dependencies, and the toolchain of each processor family.
        /// </summary>
        private CyOptionsTreeNode CreateOptionsNode(WellaTo framework)
        {
            // The root node has no editor of its own and only groups the pages below it.
            var node = new CyOptionsTreeNode(CyPrjMgmtResource.PrjMgmtPluginName, string.Empty);
            node.Nodes.Add(new CyOptionsTreeNode(CyPrjMgmtResource.GeneralPageName, new CyPrjMgmtGeneralPropEditor(Settings), string.Empty));
            node.Nodes.Add(new CyOptionsTreeNode(CyPrjMgmtResource.DefaultDependencies, new CyPrjMgmtDependenciesPropEditor(Settings), string.Empty));
            // Toolchain pages appear only when the toolchain plugin exists, one page per processor
            // family.
            var toolchainMgr = CyToolchainMgr.GetAppPlugin();
            if (toolchainMgr != null)
            {
                foreach (CyProcessorFamily family in toolchainMgr.ProcessorFamilies)
                    node.Nodes.Add(new CyOptionsTreeNode(family.Name, new CyToolchainPropertyEditor(family, Settings), string.Empty));
            }
            return node;
        }
        #endregion

        #region item the command is for
        /// <summary>
        /// The explorer's selection for context menus, else the active project.
        /// </summary>
        private CyPrjMgmtItem CommandItem(bool fromContextMenu)
        {
            // A context-menu command with nothing selected falls through to the active project,
            // just like a main-menu command.
            if (fromContextMenu && ExplorerWindow != null && ExplorerWindow.SelectedItem != null)
                return ExplorerWindow.SelectedItem;
            // The project focused in the Workspace Explorer comes before the workspace's current
            // project. Null results when neither exists.
            return (CyPrjMgmtItem)FocusedProjectInWkspExp ?? (CurrentWrkspc != null ? CurrentWrkspc.CurrentProject : null);
        }

        private CyPrjMgmtBaseContainer SelectedContainer
        {
            get
            {
                var item = ExplorerWindow.SelectedItem;
                // Order: the selection if it is a container, else its parent if that is one, else
                // the workspace. Example: a file selected inside a folder gives the folder.
                return item as CyPrjMgmtBaseContainer ?? (item != null ? item.Parent as CyPrjMgmtBaseContainer : null) ?? CurrentWrkspc;
            }
        }
        #endregion

        #region view
        private void ViewWkspExplorerClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The window is made visible before it is activated.
            DesignerFramework.RequestVisible(ExplorerWindow);
            ExplorerWindow.Activate(true);
        }

        private void ShowAllFilesClicked(object sender, CyCommandClickedEventArgs e)
        {
            ShowAllFiles(SelectedContainer);
        }
        #endregion

        #region add, exclude, rename, folders
        private void AddNewPrjClicked(object sender, CyCommandClickedEventArgs e)
        {
            // When the selected container cannot hold projects, the workspace is used. That can be
            // null when no workspace is open.
            ShowNewPrjDialog(SelectedContainer as ICyProjectContainer ?? CurrentWrkspc);
        }

        private void AddExistingPrjClicked(object sender, CyCommandClickedEventArgs e)
        {
            var container = SelectedContainer as ICyProjectContainer ?? CurrentWrkspc;
            if (container == null)
                return;
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = string.Format(CyPrjMgmtResource.ProjectFilesFilter, ".cyprj");
                dlg.CheckFileExists = true;
                if (dlg.ShowDialog(DesignerFramework.Form) != DialogResult.OK)
                    return;
                CyPrjMgmtProject project;
                // The added project is not used here; AddExistingPrj deals with the outcome.
                AddExistingPrj(container, dlg.FileName, out project);
            }
        }

        private void AddNewItemClicked(object sender, CyCommandClickedEventArgs e)
        {
            var container = SelectedContainer as ICyFileContainer;
            if (container == null)
                return;
            using (var dlg = new CyNewItemDialog(container))
            {
                var templates = new List<ICyItemListViewItem>();
                // The same object is cast back to the base container type that GetValidTemplates
                // takes.
                GetValidTemplates((CyPrjMgmtBaseContainer)container, templates.Add);
                foreach (var template in templates)
                    dlg.AddTemplate(template);
                dlg.ShowDialog(DesignerFramework.Form);
            }
            // The view is refreshed whatever the dialog's result.
            ExplorerWindow.UpdateView();
        }

        private void AddExistingItemClicked(object sender, CyCommandClickedEventArgs e)
        {
            var container = SelectedContainer as ICyFileContainer;
            if (container == null)
                return;
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = CyPrjMgmtResource.AllFiles;
                dlg.Multiselect = true;
                // The dialog starts in the container's folder.
                dlg.InitialDirectory = ((CyPrjMgmtItem)container).VirtualDirectoryName;
                if (dlg.ShowDialog(DesignerFramework.Form) != DialogResult.OK)
                    return;
                // All chosen files are added between StartingLargeUpdate and EndingLargeUpdate.
                // The finally block makes sure the end call is made even if an add throws.
                StartingLargeUpdate();
                try
                {
                    foreach (string fileName in dlg.FileNames)
                    {
                        CyPrjMgmtFile file;
                        AddExistingItem(container, fileName, true, out file);
                    }
                }
                finally
                {
                    EndingLargeUpdate();
                }
            }
            ExplorerWindow.UpdateView();
        }

        private void ExcludeClicked(object sender, CyCommandClickedEventArgs e)
        {
            var item = ExplorerWindow.SelectedItem;
            // The workspace itself cannot be excluded, so it is filtered out here.
            if (item != null && !(item is CyPrjMgmtWrkspc))
                ExcludeItem(item, true);
        }

        private void RenameClicked(object sender, CyCommandClickedEventArgs e)
        {
            var item = ExplorerWindow.SelectedItem;
            if (item != null)
                ExplorerWindow.PutInRenameMode(item);
        }

        private void NewFolderClicked(object sender, CyCommandClickedEventArgs e)
        {
            var container = SelectedContainer as ICyFolderContainer;
            if (container == null)
                return;
            ICyFolder folder;
            // No name is given, so CreateNewFolder picks one. A failure is reported under the New
            // Folder command's text.
            CyErr err = CreateNewFolder(container, null, true, out folder);
            if (err.IsNotOk)
                prj.CannotAdd(CyApp.CurrentMsgMgr, CyPrjMgmtResource.CmdTextNewFolder, err.Message);
        }

        private void NewPhyFolderClicked(object sender, CyCommandClickedEventArgs e)
        {
            var container = SelectedContainer as ICyPhyFolderContainer;
            if (container == null)
                return;
            string dir = ((CyPrjMgmtItem)container).VirtualDirectoryName;
            string name = "New Folder";
            // Takes the first name that is free on disk. Example: if "New Folder" exists, try "New
            // Folder01", then "New Folder02", up to "New Folder09", then "New Folder10".
            for (int i = 1; Directory.Exists(Path.Combine(dir, name)); i++)
                name = "New Folder" + (i < 10 ? "0" + i : i.ToString());

            CyErr err;
            CyPrjMgmtPhyFolder folder = container.CreatePhyFolder(name, out err);
            if (err.IsNotOk)
            {
                prj.CannotAdd(CyApp.CurrentMsgMgr, Path.Combine(dir, name), err.Message);
                return;
            }
            // The view is refreshed first so the new folder's node exists before it is put in
            // rename mode.
            ExplorerWindow.UpdateView();
            ExplorerWindow.PutInRenameMode(folder);
        }
        #endregion

        #region projects
        private void SetAsActiveClicked(object sender, CyCommandClickedEventArgs e)
        {
            // GetSelected gives null unless the selection is of the asked type, so other
            // selections do nothing.
            var project = ExplorerWindow.GetSelected<CyPrjMgmtProjectExe>();
            if (project != null)
                SetAsActivePrj(project);
        }

        private void SetAsTopComponentClicked(object sender, CyCommandClickedEventArgs e)
        {
            var component = ExplorerWindow.GetSelected<CyPrjMgmtComponent>();
            if (component != null)
                SetAsTopComponent(component);
        }

        /// <summary>
        /// Unloads the selected project, or loads it again when it is unloaded.
        /// </summary>
        private void UnReLoadProjectClicked(object sender, CyCommandClickedEventArgs e)
        {
            var item = ExplorerWindow.SelectedItem;
            var unloaded = item as CyPrjMgmtProjectUnloaded;
            if (unloaded != null)
            {
                CyPrjMgmtProject project;
                CyErr err = DoReloadProject(unloaded, out project);
                if (err.IsNotOk)
                    prj.UnableToOpenProject(CyApp.CurrentMsgMgr, unloaded.DisplayName, err.Message);
            }
            else if (item is CyPrjMgmtProject)
            {
                DoUnloadProject((CyPrjMgmtProject)item);
            }
        }

        /// <summary>
        /// Closes the project's documents and puts an unloaded stand-in in its place.
        /// </summary>
        internal CyPrjMgmtProjectUnloaded DoUnloadProject(CyPrjMgmtProject project)
        {
            // Null means nothing was done: the project is not in a project container, or the user
            // cancelled.
            var container = project.Parent as ICyProjectContainer;
            if (container == null)
                return null;
            var close = GetDocsToClose(project).ToList();
            // The user may refuse to close modified documents, and then the project stays loaded.
            if (!DesignerFramework.DocumentManager.PromptShouldClose(close))
                return null;
            // The documents are closed before the swap, so none stays open for a project that is
            // no longer loaded.
            DesignerFramework.DocumentManager.Close(close);

            var unloaded = new CyPrjMgmtProjectUnloaded(project.CanonicalName);
            CyErr err = container.ReplaceProject(project, unloaded);
            if (err.IsNotOk)
                return null;
            // Listeners hear of the unload only after the swap has succeeded.
            ProjectLoadedUnloaded(project, false);
            ExplorerWindow.UpdateView();
            return unloaded;
        }

        /// <summary>
        /// Loads an unloaded project again in its place.
        /// </summary>
        internal CyErr DoReloadProject(CyPrjMgmtProjectUnloaded unloaded, out CyPrjMgmtProject project)
        {
            project = null;
            var container = unloaded.Parent as ICyProjectContainer;
            if (container == null)
                return new CyErr(string.Format("'{0}' is not in a workspace.", unloaded.DisplayName));

            var rslt = CyPrjMgmtPrjFactory.GetAppPlugin().GetProjectInstance(unloaded.VirtualName, true);
            if (rslt.IsNotOk)
                return rslt.Error;
            CyErr err = container.ReplaceProject(unloaded, rslt.Value);
            if (err.IsNotOk)
                return err;
            // project is set only after a successful swap, so it stays null on every error path.
            project = rslt.Value;
            ProjectLoadedUnloaded(project, true);
            ExplorerWindow.UpdateView();
            return CyErr.Ok;
        }

        private void ProjectDependanciesProjectMenuClicked(object sender, CyCommandClickedEventArgs e)
        {
            ShowDependencies(CommandItem(false) as CyPrjMgmtProject, false);
        }

        private void ProjectDependanciesContextMenuClicked(object sender, CyCommandClickedEventArgs e)
        {
            ShowDependencies(CommandItem(true) as CyPrjMgmtProject, false);
        }

        private void BuildOrderClicked(object sender, CyCommandClickedEventArgs e)
        {
            ShowDependencies(CommandItem(true) as CyPrjMgmtProject, true);
        }

        private void ShowDependencies(CyPrjMgmtProject project, bool buildOrder)
        {
            if (CurrentWrkspc == null)
                return;
            // A null project falls back to the workspace's current project.
            using (var dlg = new CyDependenciesDialog(CurrentWrkspc, project ?? CurrentWrkspc.CurrentProject))
            {
                // The build-order command opens the same dialog with its build-order page
                // selected.
                if (buildOrder)
                    dlg.SelectedPage = dlg.BuildOrderPage;
                dlg.ShowDialog(DesignerFramework.Form);
            }
        }

        private void BuildSettingsFromProjectMenu(object sender, CyCommandClickedEventArgs e)
        {
            ShowBuildSettings(CommandItem(false));
        }

        private void BuildSettingsFromContextMenu(object sender, CyCommandClickedEventArgs e)
        {
            ShowBuildSettings(CommandItem(true));
        }

        private void ShowBuildSettings(CyPrjMgmtItem item)
        {
            // The item itself is used when it carries properties, otherwise its project. With
            // neither, nothing is shown.
            var properties = item as ICyPrjMgmtItemProperties ?? (item != null ? item.Project : null);
            if (properties == null)
                return;
            using (var dlg = new CyBuildSettingsDialog((CyPrjMgmtItem)properties, properties))
                dlg.ShowDialog(DesignerFramework.Form);
        }

        private void PropertiesProjectMenuClicked(object sender, CyCommandClickedEventArgs e)
        {
            ShowProperties(CommandItem(false));
        }

        private void PropertiesContextMenuClicked(object sender, CyCommandClickedEventArgs e)
        {
            ShowProperties(CommandItem(true));
        }

        /// <summary>
        /// Shows the item's properties in the framework's property window.
        /// </summary>
        private void ShowProperties(CyPrjMgmtItem item)
        {
            if (item == null)
                return;
            CyPropBag propBag;
            // Properties are gathered for the explorer's current view mode.
            CyErr err = GetItemProperties(item, ExplorerWindow.SelectedWrkspcViewMode, out propBag);
            // Changes are written back only when the dialog closes with OK. If GetItemProperties
            // fails, nothing is shown.
            if (err.IsOk)
                using (var dialog = new NorleNo.Common.Base.Dialogs.CyPropertyGridDialog(propBag, "understanding_norleno/framework/Properties_window.htm"))
                    if (dialog.ShowDialog(DesignerFramework.Form) == DialogResult.OK)
                        SetItemProperties(item, propBag);
        }

        private void CopyToMyTemplatesMenuClicked(object sender, CyCommandClickedEventArgs e)
        {
            CopyToMyTemplates(CommandItem(false) as CyPrjMgmtProjectPrivoNoExe);
        }

        private void CopyToMyTemplatesContextMenuClicked(object sender, CyCommandClickedEventArgs e)
        {
            CopyToMyTemplates(CommandItem(true) as CyPrjMgmtProjectPrivoNoExe);
        }

        /// <summary>
        /// Copies the design project (with what it needs) into the My Templates folder, where the
        /// new-project dialog offers it.
        /// </summary>
        internal CyErr CopyToMyTemplates(CyPrjMgmtProjectPrivoNoExe project)
        {
            // The handlers pass the item through an 'as' cast, so any item other than a design
            // project arrives here as null.
            if (project == null)
                return new CyErr("No design project is selected.");
            // The My Templates folder comes from its settings object and is created if it does not
            // exist.
            string location = CyApp.AquireSettings<CyMyTemplatesLocationSettings>().MyTemplatesLocation;
            CyErr err = CyDirectory.CreateDirectory(location);
            if (err.IsOk)
            {
                List<string> missingFiles;
                Dictionary<string, string> copied;
                // A complete-level archive of the project is written into that folder.
                string created = CyPrjWrkSpcArchiver.CreateArchive(project, location, CyArchiverLevel.COMPLETE, false, null,
                    out err, out missingFiles, out copied);
                // A copy that succeeded but lacked some files gets a warning that lists them.
                if (err.IsOk && missingFiles != null && missingFiles.Count > 0)
                    prj.CopyMyTemplatesSucceededWithMissingFiles(CyApp.CurrentMsgMgr, string.Join(", ", missingFiles));
            }
            // Both a folder error and an archive error end up here and are reported once.
            if (err.IsNotOk)
                prj.FailedToCopyProjectAsMyTemplates(CyApp.CurrentMsgMgr, err.Message);
            return err;
        }

        #endregion

        #region components, DWR
        private void ImportComponentClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The selected project (or the active one) is the target the dialog starts with.
            var item = CommandItem(true);
            // The target is the item if it manages components, otherwise its project. Anything
            // else ends the command.
            var destination = item as ICyComponentManager ?? (item != null ? item.Project as ICyComponentManager : null);
            if (destination == null)
                return;
            using (var dlg = new CyImportComponentDialog(DesignerFramework))
                dlg.ImportComponent(destination, null, null);
            ExplorerWindow.UpdateView();
        }

        /// <summary>
        /// Imports a component of another project into destination (a component dropped on a
        /// project in the Workspace Explorer).
        /// </summary>
        internal void StartImportComponentDialog(ICyComponentManager destination, string componentName, string sourceProjectPath)
        {
            using (var dlg = new CyImportComponentDialog(DesignerFramework))
                dlg.ImportComponent(destination, componentName, sourceProjectPath);
            ExplorerWindow.UpdateView();
        }

        /// <summary>
        /// The component item templates registered with the project manager.
        /// </summary>
        internal IEnumerable<ICyComponentItemListViewItem> GetValidComponentItemTemplates()
        {
            return m_componentItemTemplates;
        }

        private void OpenDWRClicked(object sender, CyCommandClickedEventArgs e)
        {
            OpenDWRFor(CommandItem(false));
        }

        private void OpenDWRContextClicked(object sender, CyCommandClickedEventArgs e)
        {
            OpenDWRFor(CommandItem(true));
        }

        private void OpenDWRFor(CyPrjMgmtItem item)
        {
            // Works for a design project or any item inside one; other items are ignored.
            var project = item as CyPrjMgmtProjectPrivoNoExe ?? (item != null ? item.Project as CyPrjMgmtProjectPrivoNoExe : null);
            if (project == null)
                return;
            CyErr err = OpenDWR(project);
            // The error names the project's DWR file, not the project.
            if (err.IsNotOk)
                NorleNo.Framework.fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, project.DWRMgr.CanonicalName, err.Message);
        }

        /// <summary>
        /// Opens the example projects that use the components.
        /// </summary>
        public void LaunchExampleProjectHandler(bool fromMenu, IEnumerable<string> compNames, bool showDialog)
        {
            LaunchExampleProjectDialog(compNames);
        }
        #endregion

        #region export, archive, bundle, tools
        /// <summary>
        /// Project > Export to IDE names the active project; the explorer's context menu the
        /// selected item's project.
        /// </summary>
        private void IdeExportClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The context-menu command id decides whether the selection or the active project is
            // used.
            var item = CommandItem(e.CommandID == IdeExportContextMenuCommandId);
            var project = item as CyPrjMgmtProjectPrivoNoExe ?? (item != null ? item.Project as CyPrjMgmtProjectPrivoNoExe : null);
            if (project != null)
                CyIDEExportManager.LaunchIDEWizard(DesignerFramework, project);
        }

        private void ArchiveProjectClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (CurrentWrkspc == null)
                return;
            // The wizard offers the workspace first, then every project in it.
            var sources = new List<CyPrjMgmtBaseContainer> { CurrentWrkspc };
            sources.AddRange(CurrentWrkspc.AllProjects);
            var selected = CommandItem(true);
            // Default source: the selected container, else the selected item's project, else the
            // workspace.
            var defaultSource = selected as CyPrjMgmtBaseContainer ?? (selected != null ? (CyPrjMgmtBaseContainer)selected.Project : null) ?? CurrentWrkspc;
            using (var wizard = new CyArchivingWizard(sources, defaultSource, CyArchiverLevel.TYPICAL))
                wizard.ShowDialog(DesignerFramework.Form);
        }

        /// <summary>
        /// Makes a zip of the workspace with everything it uses, beside the workspace.
        /// </summary>
        private void CreateWkspBundleClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Build-related files must be saved first. If that fails, no bundle is made.
            if (CurrentWrkspc == null || !SaveBuildRelatedFiles())
                return;
            string dest;
            // The zip is named after the workspace with ".Bundle" added and written into the
            // workspace folder. Its full path comes back in dest.
            CyErr err = CyPrjWrkSpcArchiver.CreateZippedArchive(CurrentWrkspc, CurrentWrkspc.DisplayName + ".Bundle",
                CurrentWrkspc.VirtualDirectoryName, CyArchiverLevel.BUNDLE, false, out dest);
            if (err.IsNotOk)
                prj.CannotPerformDiskOperation(CyApp.CurrentMsgMgr, err.Message);
            else
                WriteToBuildMgr(string.Format("{0}: {1}", CyPrjMgmtResource.Bundle, dest));
        }

        /// <summary>
        /// Registers the devices of this program with the uVision installations found.
        /// </summary>
        private void InstallUvDriversClicked(object sender, CyCommandClickedEventArgs e)
        {
            var results = new List<string>();
            // Each of the two processor types adds exactly one line: not found, installed with its
            // path, or the registration error.
            foreach (CyDcProcessorType type in new[] { CyDcProcessorType.Arm, CyDcProcessorType.DP8051 })
            {
                var path = CyUVisionInfo.GetUVisionInstallPath(type);
                if (path == null)
                {
                    results.Add(string.Format(CyPrjMgmtResource.DriverCheck_UVisionNotFoundFmtString, CyIDEExportManager.UVisionProductName, type));
                    continue;
                }
                CyErr err = new CyuVisionCDBRegister(type).RegisterDeviceDatabase();
                results.Add(err.IsOk ? string.Format(CyPrjMgmtResource.DriverCheck_InstalledFmtString, CyIDEExportManager.UVisionProductName, path.Path) : err.Message);
            }
            // All results are shown together in one message box.
            MessageBox.Show(DesignerFramework.Form, string.Join(Environment.NewLine, results), Application.ProductName);
        }

        private void DataPathConfigClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Starts the executable only when it was found to exist.
            if (m_datapathExecutableExists)
                Process.Start(m_datapathExecutablePath);
        }
        #endregion
    }
}
