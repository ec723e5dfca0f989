using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using NorleNo.Framework;
using NorleNo.Framework.SCCMgr;
using NorleNo.Extensions.Scc;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.JalneMex;


namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin,
                            ICyCommandTarget,
                            ICyRfrReceivingClient,
                            ICyAutoArchiverTester,
                            ICyPdlDocumentationPathProvider
    {
        #region UTILITIES

        /// <summary>
        /// A utility that determines if <paramref name="child"/> is a directory whose name is of the
        /// form: Downloads ( component_version).cylib
        /// </summary>
        /// <param name="child"></param>
        /// <returns>true/false</returns>
        private static bool IsValidInstalledComponentDir(CySysPath child)
        {
            bool isValidInstalledComponentDir = false;
            bool isDir = child.DirectoryExists;
            bool isExtensionCyLib = CyBasic.StringEqual(child.Extension, ".cylib");
            bool isNameMatchingPrefix = child.FileName.ToString().StartsWith(
                                            InstalledComponentProjectPrefix,
                                            StringComparison.OrdinalIgnoreCase);

            // All three tests are computed up front. Only a directory with the .cylib extension
            // whose name starts with the prefix, compared case-insensitively, goes on to version
            // parsing.
            if (isDir && isExtensionCyLib && isNameMatchingPrefix)
            {
                // remove the "Downloads ( " at the beginning of the directory name
                string filename = child.FileNameWithoutExtension.Remove
                    (0, InstalledComponentProjectPrefix.Length);

                // remove the ")" from the end of the name, since CyVersion.Create expects the string
                // to be a valid version-looking string
                filename = filename.Substring(0, filename.Length - ")".Length); //remove the last ).

                // Determine the version associated with the name
                CyVersion childVer = CyVersion.Create(filename);
                CyVersion designerVer =
                    new CyVersion(CyApp.Current.AppVersion.Major, CyApp.Current.AppVersion.Minor);

                // Accepted only when the trimmed name parses as a version and is not newer than
                // the running designer's major.minor. With designer 3.1, a name yielding "2.5" or
                // "3.1" passes, "3.2" fails, and an unparsable name gives null and is rejected.
                if (childVer != null && childVer <= designerVer)
                {
                    isValidInstalledComponentDir = true;
                }
            }

            return isValidInstalledComponentDir;
        }



        public void pct_ResetForTest()
        {
            // Test hook that sets m_systemDeps back to null.
            m_systemDeps = null;
        }


        /// <summary>
        /// Adds the given item to scc.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="item">The item.</param>
        public static void AddItemToSCC(string context, string item, bool userInitiated)
        {
            CySCCMgr mgr = CySCCMgr.GetAppPlugin();
            // The single item is wrapped in a list because AddItems takes a collection.
            List<string> items = new List<string>() { item };
            mgr.AddItems(context, items, userInitiated);
        }

        #endregion

        /// <summary>
        /// Publishes the build notices and shows the notice manager if required.
        /// </summary>
        public void PublishNotices()
        {
            _PublishNotices();
        }

        void _PublishNotices()
        {
            CyApp app = CyApp.GetCurrentApp();
            // When called from a worker thread, this posts itself to the UI thread and returns at
            // once. The notices are therefore not yet published when PublishNotices returns.
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new Action(_PublishNotices));
                return;
            }

            // Don't display the notice manager unless the user wants to see
            // errors and warnings.
            bool showNow = false;

            // publish the notices for updating the Common Errors, Warnings, Information groups in message manager
            NoticeSet.Publish(CyStsMsgNoticeReasons.Build, true);

            // The notice manager is forced open only when the ShowErrorWin setting is on and at
            // least one error or warning exists. Information-only results never pop it up.
            if (Settings.ShowErrorWin)
            {
                showNow = (NoticeSet.CountType(CyStsMsgType.Error) > 0) ||
                          (NoticeSet.CountType(CyStsMsgType.Warning) > 0);
            }
            NoticeSet.NoticeMgr.Display(CyStsMsgNoticeReasons.Build, showNow);
        }

        /// <summary>
        /// Starts a large notice change and update in display.
        /// </summary>
        public void StartingLargeUpdate()
        {
            CyApp app = CyApp.GetCurrentApp();
            // Without a graphical UI there is no explorer window to suspend, so both update calls
            // do nothing.
            if (!app.IsGraphical)
                return;

            // These calls are posted asynchronously. Each StartingLargeUpdate must be matched by
            // an EndingLargeUpdate, or the explorer view stays suspended.
            if (app.InvokeRequired)
            {
                app.BeginInvoke(
                    new MethodInvoker(
                        StartingLargeUpdate));
                return;
            }

            if (ExplorerWindow != null)
                ExplorerWindow.BeginUpdate();
        }


        /// <summary>
        /// Ends the large notice change and update in display.
        /// </summary>
        public void EndingLargeUpdate()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (!app.IsGraphical)
                return;
            
            if (app.InvokeRequired)
            {
                app.BeginInvoke(
                    new MethodInvoker(
                        EndingLargeUpdate));
                return;
            }
            if (ExplorerWindow != null)
                ExplorerWindow.EndUpdate();
        }

        /// <summary>
        /// Determines whether the project file or any of its visible files
        /// is open with unsaved changes.
        /// </summary>
        /// <param name="proj">The project to check.</param>
        /// <returns>true if an unsaved file was found.</returns>
        public bool ContainsUnsavedFiles(CyPrjMgmtProjectPrivoNoExe proj)
        {
            // A null project, or no designer framework, counts as having no unsaved files.
            if (proj == null)
            {
                return false;
            }

            if (DesignerFramework != null)
            {
                CyDocumentManager dm = DesignerFramework.DocumentManager;

                ICyDocument doc = dm.FindOpenDocumentByCanonicalName(proj.VirtualName);
                // The project file itself is checked before its items.
                if (doc != null && doc.IsModified)
                {
                    return true;
                }

                foreach (CyPrjMgmtFile file in proj.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false))
                {
                    // Hidden files are skipped, so unsaved changes in them are not reported.
                    if (file.Hidden)
                        continue;

                    doc = dm.FindOpenDocumentByCanonicalName(file.VirtualName);
                    if (doc != null && doc.IsModified)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal static void ItemRenamed(
            string oldCanonical,
            string newCanonical)
        {
            CyPrjMgr prjmgr = CyPrjMgr.GetAppPlugin();
            if (prjmgr != null)
            {
                CyPrjMgmtSettings settings = prjmgr.Settings;
                // The remembered last-loaded workspace or project follows a rename. It changes
                // only when it matched the old name.
                if (CyBasic.StringEqual(settings.LastLoadedWkspOrPrj, oldCanonical))
                {
                    settings.LastLoadedWkspOrPrj = newCanonical;
                }
            }
        }

        internal CyAutoFwkSaveAsInfo ProjectSaveAs(CyPrjMgmtProject proj)
        {
            CyErr err;

            string dir = CyPrjMgmtPrjFactory.GetProjectDirectory(proj.VirtualName, out err);
            string ext = Path.GetExtension(dir);

            CyPrjType projType =
                CyPrjMgmtPrjFactory.GetPrjType(proj.VirtualName, out err);

            string desc = String.Empty;
            // Project types other than design and library leave the filter description empty.
            switch (projType)
            {
                    case CyPrjType.DESIGN:
                        desc = CyPrjMgmtResource.DesignProjects;
                        break;
                    case CyPrjType.LIBRARY:
                        desc = CyPrjMgmtResource.LibraryProjects;
                        break;
            }

            // AddExtension is false, so the typed name is used exactly as entered. The filter
            // extension comes from the current project's directory path.
            SaveFileDialog dlg =
                new SaveFileDialog()
                {
                    CheckPathExists = true,
                    InitialDirectory = Path.GetDirectoryName(dir),
                    RestoreDirectory = true,
                    DefaultExt = string.Empty,
                    AddExtension = false,
                    Tag = proj,
                    FileName = proj.DisplayName,
                    Title = string.Format(CyPrjMgmtResource.SaveProjAsFmt, proj.DisplayName),
                    Filter = CyBasic.CreateFilter(desc, new string[] { ext }),
                    ShowHelp = true,
                };

            // Validation runs in FileOk, so setting Cancel there keeps the dialog open for another
            // name instead of returning a bad one.
            dlg.FileOk += new CancelEventHandler(ValidateProjectRenameInput);
            dlg.HelpRequest += HandleHelpRequest;
            CyAutoFwkSaveAsInfo retVal = null;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                retVal =
                        new CyAutoFwkSaveAsInfo()
                        {
                            FileName = dlg.FileName,
                            FileType = default(NorleNo.JalneMex.CyAutoPmTplType),
                            FileEncoding = Encoding.UTF8,
                        };
            }
            // Both handlers are detached before returning. A cancelled dialog returns null.
            dlg.FileOk -= new CancelEventHandler(ValidateProjectRenameInput);
            dlg.HelpRequest -= HandleHelpRequest;
            return retVal;
        }

        private void HandleHelpRequest(object sender, EventArgs args)
        {
            Control c = new Control();
            // A throwaway control serves as the owner for the help provider. If no provider is
            // created, no help is shown.
            using (CyApp.CyHelpProvider hlpProvider = CyApp.CreateHelpProvider(c,
                                @"understanding_norleno/basic_tasks/Saving_a_Project_As.htm",
                                null))
            {
                if (hlpProvider != null)
                {
                    hlpProvider.ShowHelp();
                }
            }
        }


        private void ValidateProjectRenameInput(object sender, CancelEventArgs e)
        {
            CyErr err;
            SaveFileDialog dlg = (SaveFileDialog)sender;
            string projectName = Path.GetFileNameWithoutExtension(dlg.FileName);
            string dir = Path.GetDirectoryName(dlg.FileName);
            // Tag was set to the project being saved when the dialog was created.
            CyPrjMgmtProject proj = (CyPrjMgmtProject)dlg.Tag;
            string msg;
            string name = CyPrjMgmtPrjFactory.MakeProjectName(
                dir, projectName, proj.ProjType, out err);
            if (err.IsNotOk)
            {
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, projectName, err.Message);
                e.Cancel = true;
                return;
            }

            // The name is built first, then checked for validity, and only then tested against the
            // disk. Each failure reports a message and cancels the dialog.
            err = CyPrjMgmtItem.IsValidName(name);
            if (err.IsNotOk)
            {
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, projectName, err.Message);
                e.Cancel = true;
                return;
            }

            // The directory path is held in msg. A new name is refused if either the project file
            // or its directory already exists, and the file check takes precedence.
            msg = CyPrjMgmtPrjFactory.GetProjectDirectory(name, out err);

            if (File.Exists(name))
            {
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, projectName,
                string.Format(CyPrjMgmtResource.PrjSaveAsFileAlreadyExists, name));
                e.Cancel = true;
            }
            else if (Directory.Exists(msg))
            {
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, projectName,
                   string.Format(CyPrjMgmtResource.PrjSaveAsDirAlreadyExists, msg));
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Given a document name, closes the document if open.
        /// </summary>
        /// <param name="canonicalName">The canonical name of the
        /// document to close.</param>
        internal static void CloseDoc(string canonicalName)
        {
            CyPrjMgr prjmgr = CyPrjMgr.GetAppPlugin();

            // With no plugin, framework or document manager, this does nothing.
            if (prjmgr != null && prjmgr.DesignerFramework != null && prjmgr.DesignerFramework.DocumentManager != null)
            {
                ICyDocument doc;

                // The return value is not used. The document is closed only if the lookup produced
                // a non-null document.
                prjmgr.DesignerFramework.DocumentManager.TryGetDocument(canonicalName, out doc);
                if (doc != null)
                {
                    prjmgr.DesignerFramework.DocumentManager.Close(new ICyLoadedFile[] { doc });
                }
            }
        }

        private void UpdateWorkspaceDocs()
        {
            // Nothing is recorded while a workspace is loading. The open documents and their
            // layout are saved only from the current workspace otherwise.
            if (LoadingWorkspace)
            {
                return;
            }
            UpdateWorkspaceDocs(CurrentWrkspc);
        }

        internal static void UpdateWorkspaceDocs(CyPrjMgmtWrkspc wksp)
        {
            // A null workspace is ignored.
            if (wksp == null)
            {
                return;
            }
            WellaTo frm = CyPrjMgr.GetAppPlugin().DesignerFramework;
            // The document names and the dock layout are saved together, so both reflect the same
            // moment.
            wksp.SaveOpenDocs(frm.GetOpenFileNames());
            wksp.SaveOpenDocsLayout(frm.DockManager.DockManager.CyDocumentLayoutData);
        }

        /// <summary>
        /// Clears the build log window and all notices.
        /// </summary>
        internal static void ClearBuildOutput()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (!app.IsGraphical)
                return;
            CyPrjMgr pm = CyPrjMgr.GetAppPlugin();
            // The log window is cleared before the notices. In a non-graphical run, neither is
            // touched.
            pm.m_buildLogWindow.Clear();

            ClearNotices();
        }

        /// <summary>
        /// Clears all notices and refreshes the notice manager.
        /// </summary>
        private static void ClearNotices()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (!app.IsGraphical)
                return;

            CyPrjMgr pm = CyPrjMgr.GetAppPlugin();

            // No special exceptions needed... clear everything!
            pm.NoticeSet.Purge(null, null);

            pm.NoticeSet.Publish(CyStsMsgNoticeReasons.Build);
            pm.NoticeSet.NoticeMgr.Display(CyStsMsgNoticeReasons.Build, false);

            pm.BuildNoticeSet.Purge(null, null);
            pm.BuildNoticeSet.Publish(CyStsMsgNoticeReasons.Build);
            pm.BuildNoticeSet.NoticeMgr.Display(CyStsMsgNoticeReasons.Build, false);
        }

        /// <summary>
        /// Gives the build output window focus.
        /// </summary>
        internal static void GiveBuildOutputWindowFocus()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (!app.IsGraphical)
                return;

            CyPrjMgr pm = CyPrjMgr.GetAppPlugin();
            // The output window is activated only when the ShowOutput setting is on.
            if (pm.Settings.ShowOutput)
            {
                CyOutputPlugin outputPlugin = CyOutputPlugin.GetAppPlugin();
                outputPlugin.OutputWindow.UserActivate(true);
            }
        }

        /// <summary>
        /// Occurs if the file name changes for a document already loaded in framework.
        /// </summary>
        /// <param name="oldCanName">Old Can File Name</param>
        /// <param name="newCanName">New Can File Name</param>
        internal static void FileNameChanged(string oldCanName, string newCanName)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (!app.IsGraphical)
                return;

            CyPrjMgr prjPlugin = CyPrjMgr.GetAppPlugin();
            ICyDocument doc;
            // Only a document that is currently open is renamed. Otherwise the rename is ignored
            // here.
            if (prjPlugin.DesignerFramework.DocumentManager.TryGetDocument(oldCanName, out doc))
            {
                doc.RenameDoc(newCanName, true);
                prjPlugin.DesignerFramework.UpdateSelectedDocTitle();
            }
        }

        /// <summary>
        /// Called when the name of the project or workspace is changed.
        /// </summary>
        /// <param name="oldCanName">Old Can File Name</param>
        /// <param name="newCanName">New Can File Name</param>
        internal static void WrkpscNameChanged(string oldCanName, string newCanName)
        {
            // The new name is added to the recent list before the old one is removed. The open
            // document, title bar and last-loaded setting are then updated in that order.
            AddRecentlyUsedProjectEntry(newCanName);
            RemoveRecentlyUsedProjectEntry(oldCanName);

            FileNameChanged(oldCanName, newCanName);

            CyPrjMgr.GetAppPlugin().ChangeTitleBarText();

            ItemRenamed(oldCanName, newCanName);
        }


        /// <summary>
        /// A utility that guarentees that a given context has the
        /// permissions required to modify a given file.
        /// 
        /// This method will block as long as it takes to get the file. It's
        /// up to the framework/ui thread to provide a progress indicator.
        /// Usually, that's the status bar.
        /// </summary>
        /// <param name="context">The context which wants to modify the file.</param>
        /// <param name="canonicalName">The file the context wants to modify.</param>
        /// <param name="userInitiated">Was this request directly initiated by the user.</param>
        /// <returns>An error id the context doesn't have permission.</returns>
        internal static CyErr HavePermissionToModify(string context, string canonicalName, bool userInitiated = false)
        {
            CySCCMgr m = CySCCMgr.GetAppPlugin();
            CyApp app = CyApp.GetCurrentApp();
            // Without a source-control manager, unit tests get Ok here. Every other caller also
            // reaches Ok below, because the status check is skipped.
            if (m == null)
            {
                if (app.IsUnitTest)
                {
                    return CyErr.Ok;
                }
            }
            if (m != null)
            {
                CyErr err;
                CySCCItemStatus status = m.GetItemStatus(canonicalName, out err);

                if (err.IsNotOk)
                {
                    return err;
                }

                // A checkout is attempted for any item under source control. An item outside
                // source control counts as permission granted without contacting source control.
                if (status != CySCCItemStatus.OUT_OF_SCC_CONTROL)
                {
                    List<string> lst = new List<string>() { canonicalName };
                    IEnumerable<KeyValuePair<string, CyErr>> f =
                        m.Checkout(context, lst, userInitiated);
                    // The first failing entry is returned and the rest are ignored. An empty
                    // result falls through to Ok.
                    foreach (KeyValuePair<string, CyErr> entry in f)
                    {
                        if (entry.Value.IsNotOk)
                        {
                            return entry.Value;
                        }

                    }
                }
            }

            return CyErr.Ok;

        }

        internal void ProjectLoadedUnloaded(CyPrjMgmtProject project, bool loaded)
        {
            OnProjectLoadedUnloaded(project, loaded);
        }

        /// <summary>
        /// Returns the default set of user dependencies.
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<string> GetDefaultUserDependencies(string project,
            CyPrjMgmtDependencyTypeFlags types)
        {
            // The four default entries (ODataTypes.ProjResourceZip, CmdScript, CmdTxt, CmdXml) are
            // defined nowhere in the sources, so the default set is empty.
            yield break;
        }

        /// <summary>
        /// Returns the default set of system dependencies.
        /// </summary>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage",
            "CA1801:ReviewUnusedParameters", MessageId = "types")]
        private static IEnumerable<string> GetDefaultSystemDependencies(string project,
            CyPrjMgmtDependencyTypeFlags types)
        {
            // This is an iterator, so SystemLibraries is read only when the caller enumerates. A
            // null list yields an empty sequence.
            List<string> systemLibraries = SystemLibraries;
            if (systemLibraries != null)
            {
                int index = CyBasic.ListIndexOfStringCaseInsensitive(systemLibraries, project);
                // If the project is not in the list, index is -1 and every library is returned.
                // For the list [A, B, C], project "b" yields C, project "C" yields nothing, and
                // project "Z" yields A, B, C.
                for (int i = index + 1; i < systemLibraries.Count; i++)
                {
                    yield return systemLibraries[i];
                }
            }
        }

        internal void BuildActionComplete<T>(CyBuildStatus status, T buildDone)
        {
            // The order is fixed: document-file updates first, then notices, then the explorer
            // view. The status and result arguments are not used here.
            CheckDocFileUpdates();

            PublishNotices();

            ExplorerWindow.UpdateView();

        }

        internal void BuildActionCompleteForDatasheetGen<T>(CyBuildStatus status, T buildDone)
        {
            BuildActionComplete<T>(status, buildDone);
            // A datasheet is generated only after a successful build. The shared completion steps
            // run first regardless of status.
            if (status == CyBuildStatus.Succeeded)
            {
                CyApp app = CyApp.GetCurrentApp();
                if (app.InvokeRequired)
                {
                    // The call is marshalled to the UI thread, and EndInvoke blocks until the
                    // datasheet has been generated. This is unlike the fire-and-forget BeginInvoke
                    // used for notices.
                    MethodInvoker generatePdsk = new MethodInvoker(GenerateDatasheet);
                    IAsyncResult result = app.BeginInvoke(generatePdsk);
                    app.EndInvoke(result);
                }
                else
                {
                    GenerateDatasheet();
                }
            }
        }

        #region EVENT PROJECT LOADED UNLOADED

        /// <summary>
        /// Event to indicate that a project has been loaded or unloaded.
        /// </summary>
        private event EventHandler<CyPrjMgmtPrjStatusEventArgs> m_eventPrjLoadedUnloaded
        {
            // Each private event only forwards to its handler field. The public event below wraps
            // it in m_lock, so subscribing and unsubscribing are serialized. Raising through
            // CyBasic.RaiseEvent does not take that lock.
            add { projectLoadedUnloadedHandlers += value; }
            remove { projectLoadedUnloadedHandlers -= value; }
        }

        /// <summary>
        /// Method to fire the project loaded/unloaded event.
        /// </summary>
        /// <param name="project"></param>
        /// <param name="loaded">True if project was loaded;  false if project was unloaded.</param>
        private void OnProjectLoadedUnloaded(CyPrjMgmtProject project, bool loaded)
        {
            CyPrjMgmtPrjStatusEventArgs e = new CyPrjMgmtPrjStatusEventArgs(project, loaded);
            CyBasic.RaiseEvent(projectLoadedUnloadedHandlers, this, e);
        }

        /// <summary>
        /// Add/Remove Event handlers
        /// </summary>
        public event EventHandler<CyPrjMgmtPrjStatusEventArgs> EventProjectLoadedUnloaded
        {
            // Add and remove take m_lock, so concurrent subscriptions cannot lose a handler.
            add { lock (m_lock) { m_eventPrjLoadedUnloaded += value; } }
            remove { lock (m_lock) { m_eventPrjLoadedUnloaded -= value; } }
        }

        #endregion

        #region EVENT CURRENT PROJECT CHANGED

        /// <summary>
        /// Event to indicate that a current project has changed
        /// </summary>
        private event EventHandler<CyPrjMgmtWrkspcCurPrjChangeEventArgs> m_currPrjChanged
        {
            add { currentProjectChangedHandlers += value; }
            remove { currentProjectChangedHandlers -= value; }
        }

        /// <summary>
        /// Method to fire CurProjChange event.
        /// </summary>
        private void OnCurrentProjectChanged(CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            CyBasic.RaiseEvent(currentProjectChangedHandlers, this, e);
        }

        /// <summary>
        /// trigger for ProjectChanged event to update the CurProjChangeEventArgs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_pvt_currentWrkspc_EventCurrentProjectChanged(object sender, CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            OnCurrentProjectChanged(e);
        }

        /// <summary>
        /// Add/Remove Event handlers
        /// </summary>
        public event EventHandler<CyPrjMgmtWrkspcCurPrjChangeEventArgs> CurrentProjectChanged
        {
            add { lock (m_lock) { m_currPrjChanged += value; } }
            remove { lock (m_lock) { m_currPrjChanged -= value; } }
        }

        #endregion

        #region EVENT UNLOAD WORKSPACE

        private event EventHandler<CyPrjMgrWrkscpEventArgs> m_eventUnloadWrkspc
        {
            add { unloadWorkspaceHandlers += value; }
            remove { unloadWorkspaceHandlers -= value; }
        }

        private void OnUnloadWrkspc(CyPrjMgmtWrkspc unloadedWrkscp)
        {
            CyBasic.RaiseEvent(unloadWorkspaceHandlers, this, new CyPrjMgrWrkscpEventArgs(unloadedWrkscp));
        }

        /// <summary>
        /// Add/Remove Event handlers
        /// </summary>
        public event EventHandler<CyPrjMgrWrkscpEventArgs> EventUnloadWrkspc
        {
            add { lock (m_lock) { m_eventUnloadWrkspc += value; } }
            remove { lock (m_lock) { m_eventUnloadWrkspc -= value; } }
        }

        #endregion

        #region EVENT LOAD WORKSPACE

        private event EventHandler<CyPrjMgrWrkscpEventArgs> m_eventLoadWrkspc
        {
            add { loadWorkspaceHandlers += value; }
            remove { loadWorkspaceHandlers -= value; }
        }

        private void OnLoadWrkspc(CyPrjMgmtWrkspc loadedWrkscp)
        {
            CyBasic.RaiseEvent(loadWorkspaceHandlers, this, new CyPrjMgrWrkscpEventArgs(loadedWrkscp));
        }

        /// <summary>
        /// Add/Remove Event handlers
        /// </summary>
        public event EventHandler<CyPrjMgrWrkscpEventArgs> EventLoadWrkspc
        {
            add { lock (m_lock) { m_eventLoadWrkspc += value; } }
            remove { lock (m_lock) { m_eventLoadWrkspc -= value; } }
        }

        #endregion

        #region EVENT CURRENT WORKSPACE CHANGED

        /// <summary>
        /// This event is fired when the current workspace changes.
        /// A new workspace becoming the current workspace will fire this event.
        /// A new workspace being loaded will not fire this event, since it does not
        /// become the current workspace.
        /// </summary>
        private event EventHandler m_currentWorkspaceChanged
        {
            add { currentWorkspaceChangedHandlers += value; }
            remove { currentWorkspaceChangedHandlers -= value; }
        }

        private void OnCurrentWorkspaceChanged(EventArgs e)
        {
            // The title bar, active-document state and message display are refreshed before
            // handlers run, so subscribers see the updated UI. The title bar is skipped when there
            // is no framework.
            if (DesignerFramework != null)
            {
                ChangeTitleBarText();
            }
            UpdateActiveStateOfOpenDocs();
            CyApp.CurrentMsgMgr.RefreshDisplay();

            CyBasic.RaiseEvent(currentWorkspaceChangedHandlers, this, e);
        }

        /// <summary>
        /// This event is fired when the current workspace is changed.  The event is passed
        /// arguments that contain information about the current workspace.
        /// </summary>
        public event EventHandler CurrentWorkspaceChanged
        {
            add { lock (m_lock) { m_currentWorkspaceChanged += value; } }
            remove { lock (m_lock) { m_currentWorkspaceChanged -= value; } }
        }

        #endregion
    }
}
