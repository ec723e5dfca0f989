/*
 * Moves project content and workspace state between disk, the project tree and the document
 * manager. Import helpers create destination folders, clear an existing folder once the user
 * agrees, choose a free component name and copy a component's files. A single-file representation
 * is renamed to match the destination component. OpenWorkspace and CloseWorkspace bracket the
 * current workspace: opening first closes the previous one, then restores bookmarks and previously
 * open documents. Closing suspends the RfrMgr handshake, saves explorer state and closes
 * documents, then resumes in a finally block. A static path fills SystemLibraries from installed
 * component projects and a schema-validated search-path XML file.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        #region Public Methods

        /// <summary>
        /// Returns null only when creating the customizer directory fails. In that branch an
        /// AddItem failure still returns the new folder with err set, so callers must check err as
        /// well as the result. The generic branch takes both its result and err from
        /// CreatePhyFolder.
        /// </summary>
        private CyPrjMgmtPhyFolder CreatePhysicalFolder(CyPrjMgmtPhyFolder destPhyFolder, string destinationFolderPath, string destFolderName, out CyErr err)
        {
            CyPrjMgmtPhyFolder destFolder = null;

            // A customizer folder is created on disk and wrapped explicitly as
            // CyPrjMgmtCustomizerPhyFolder. Every other name goes through the generic
            // CreatePhyFolder path.
            if (CyBasic.StringEqual(destFolderName, CyPrjMgmtResource.CustomizerFolderName))
            {
                err = CyDirectory.CreateDirectory(destinationFolderPath);
                if (err.IsNotOk)
                    return null;

                // The customizer wrapper is built from the absolute form of the path rather than
                // the path as given.
                var absDestFolderPath = CyAbsPath.Convert(destinationFolderPath).Value;
                destFolder = new CyPrjMgmtCustomizerPhyFolder(absDestFolderPath);
                err = destPhyFolder.AddItem(destFolder, false, false);
            }
            else
                destFolder = destPhyFolder.CreatePhyFolder(destinationFolderPath, out err);

            return destFolder;
        }
        /// <summary>
        /// Makes room for a new folder at destinationFolderPath. If nothing is there, it returns Ok
        /// with cancel false. If a folder exists, the user is asked whether to overwrite: answering
        /// NO sets cancel and returns Ok, so callers must test cancel as well as the error. Any
        /// other answer deletes the folder recursively.
        /// </summary>
        private static CyErr CheckFolderExists(string destinationFolderPath, string destFolderName, out bool cancel)
        {
            cancel = false;

            if (Directory.Exists(destinationFolderPath))
            {
                var err = CyErr.Ok;
                var response = prj.FolderExistsOnDiskOverwrite(CyApp.CurrentMsgMgr, destFolderName);
                if (response == CyStsMsgDisp.CyDialogResult.NO)
                {
                    cancel = true;
                    return CyErr.Ok;
                }

                // Up to five recursive deletes are tried, 100 ms apart, and the loop stops as soon
                // as the directory is gone. Only the last attempt's error is kept.
                var retryCount = 0;
                while (Directory.Exists(destinationFolderPath) && retryCount < 5)
                {
                    retryCount++;
                    err = CyDirectory.Delete(destinationFolderPath, true);
                    Thread.Sleep(100);
                }
                
                // The directory is still present after all attempts, so the last delete's error is
                // returned.
                if (Directory.Exists(destinationFolderPath))
                {
                    return err;
                }

                // The directory is gone, but an error reported by the last delete still fails the
                // call.
                if (err.IsNotOk)
                    return err;
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Chooses the virtual path for an imported component. A free display name is joined to the
        /// component manager's virtual directory through CreateCanonical. A taken name has its
        /// minor version raised until no component anywhere below the manager has that display
        /// name, and the result is joined with Path.Combine. Errors from CreateCanonical and
        /// IncrementMinorVersion are not returned to the caller.
        /// </summary>
        private static string GetValidImportComponentName(ICyComponentManager cmpMgr, string destFolderName)
        {
            var existingComponent = cmpMgr.FindItemByDisplayName<CyPrjMgmtComponent>(destFolderName, SearchOption.AllDirectories, false);

            var pathUtil = CyApp.GetCurrentApp().PathUtil;

            CyErr err;
            if (existingComponent == null)
                return  pathUtil.CreateCanonical(destFolderName, cmpMgr.VirtualDirectoryName, out err);

            // Each pass raises the minor version of the previous candidate rather than of the
            // original name, so the loop walks upward until it finds a free name.
            do
            {
                destFolderName = CyComponentUtil.IncrementMinorVersion(destFolderName, out err);

            } while (cmpMgr.FindItemByDisplayName<CyPrjMgmtComponent>(destFolderName, SearchOption.AllDirectories, false) != null);

            return Path.Combine(cmpMgr.VirtualDirectoryName, destFolderName);
        }

        /// <summary>
        /// Copies one file of sourceComponent into destFolder, registers it there and returns the
        /// new entry through destFile. A single-file representation named like its source
        /// component, ignoring case, takes the destination component's name. For example,
        /// SrcCmp.ext imported into DstCmp becomes DstCmp.ext, while other files keep their names.
        /// Returns Ok with destFile null when the user declines to overwrite.
        /// </summary>
        public CyErr ImportComponentFile(CyPrjMgmtComponent sourceComponent, CyPrjMgmtFile sourceFile, CyPrjMgmtComponent destComponent, CyPrjMgmtPhyFolder destFolder, bool promptOverwrite, out CyPrjMgmtFile destFile)
        {
            var retVal = CyErr.Ok;
            destFile = null;

            var newFileName = Path.GetFileNameWithoutExtension(sourceFile.DisplayName);
            var repType = CyComponentRepTypeInfo.GetRepType(Path.GetExtension(sourceFile.DisplayName));

            // The EXCLUDE representation type is never renamed, even when it is single-file and
            // matches the component name.
            var renameFile = CyComponentRepTypeInfo.IsSingleFile(repType)
                             && string.Compare(newFileName, sourceComponent.DisplayName, StringComparison.OrdinalIgnoreCase) == 0
                             && repType != CyComponentRepTypeEnums.EXCLUDE;

            if (renameFile)
                newFileName = destComponent.DisplayName;
            
            var newFileVirtualName = Path.Combine(destFolder.VirtualName, newFileName + Path.GetExtension(sourceFile.DisplayName));
            // The existing-entry lookup uses the absolute form of the target name.
            var existingFile = destFolder.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(newFileVirtualName).Value, false);
            // Importing a file onto itself when it is already registered does nothing: the
            // existing entry is returned and nothing is copied or re-added.
            if (CyBasic.StringEqual(newFileVirtualName, sourceFile.VirtualName) && existingFile != null)
            {
                destFile = existingFile;
                return CyErr.Ok;
            }

            // Symbol files may only sit directly in a component, not in a plain folder. The
            // message names the file and the folder.
            if (!(destFolder is CyPrjMgmtComponent) && (repType == CyComponentRepTypeEnums.SYMBOL))
            {
                var msg = string.Format(CyPrjMgmtResource.SymbolRestrictedToComponent, Path.GetFileName(newFileVirtualName), destFolder.DisplayName);

                return new CyErr(msg);
            }

            // Without prompting, any existing entry is replaced. With prompting, the user is asked
            // only when a different file already exists on disk at the target. When prompting and
            // no such file exists, performAdd stays false: an existing entry is then not removed,
            // but the copy and AddItem below still run.
            var performAdd = !promptOverwrite;
            if (promptOverwrite && File.Exists(newFileVirtualName) && !sourceFile.VirtualName.Equals(newFileVirtualName, StringComparison.OrdinalIgnoreCase))
            {
                var response = prj.AlreadyExistsPromptOverwrite(CyApp.GetCurrentApp().MessageManager, newFileVirtualName);
                if (response == CyStsMsgDisp.CyDialogResult.YES)
                    performAdd = true;
                else
                    return CyErr.Ok;
            }

            var wasOpen = false;
            if (performAdd)
            {
                // An entry being replaced is removed from the folder first. Whether its document
                // was open is recorded before it is closed, so it can be reopened from the new
                // copy after the add.
                if (existingFile != null)
                {
                    retVal = destFolder.RemoveFile(existingFile);
                    if (retVal.IsNotOk)
                        return retVal;
                    wasOpen = DesignerFramework.DocumentManager.IsOpen(newFileVirtualName);
                    ICyDocument cyDocument;
                    if (DesignerFramework.DocumentManager.TryGetDocument(newFileVirtualName, out cyDocument))
                        DesignerFramework.DocumentManager.Close(new ICyLoadedFile[] {cyDocument});
                }
            }

            // The copy is skipped when source and destination are the same name. In that case the
            // existing file on disk is registered again.
            if (!CyBasic.StringEqual(sourceFile.VirtualName, newFileVirtualName))
            {
                retVal = CyFile.Copy(sourceFile.VirtualName, newFileVirtualName, true);
                if (retVal.IsNotOk)
                    return retVal;
            }
            var absPath = CyAbsPath.Convert(newFileVirtualName).Value;
            // The new entry keeps the source file's build type.
            var file = new CyPrjMgmtFile(absPath, sourceFile.BuildType, false);
            retVal = destFolder.AddItem(file, false, false);

            if (retVal.IsNotOk)
                return retVal;

            // A document that was open before the replacement is reopened. An open failure is only
            // reported through fmk.ErrorOpeningFile and does not fail the import.
            if (wasOpen)
            {
                DesignerFramework.DocumentManager.OpenFile(newFileVirtualName, out retVal);
                if (retVal.IsNotOk)
                    fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, newFileVirtualName, retVal.Message);
            }

            destFile = file;
            return CyErr.Ok;
        }

        /// <summary>
        /// Templates are appended with no duplicate check.
        /// </summary>
        public void RegisterComponentItemTemplate(ICyComponentItemListViewItem template)
        {
            m_componentItemTemplates.Add(template);
        }
        public void RegisterItemTemplate(ICyItemListViewItem template)
        {
            m_itemTemplates.Add(template);
        }
        /// <summary>
        /// Builds a new list on each read: one extension per registered item template, in
        /// registration order, with duplicates kept.
        /// </summary>
        public IEnumerable<string> RegisteredExtensions
        {
            get
            {
                var extensions = new List<string>();

                foreach (var itemTemplate in m_itemTemplates)
                    extensions.Add(itemTemplate.FileExtension);

                return extensions;
            }
        }

        /// <summary>
        /// Auto-archiving is supported in graphical sessions, or anywhere when
        /// pvt_AutoArchiveSupportedOverride is set.
        /// </summary>
        private bool AutoArchiveSupported
        {
            get
            {
                var retVal = pvt_AutoArchiveSupportedOverride || CyApp.GetCurrentApp().IsGraphical;
                return retVal;
            }
        }
        /// <summary>
        /// Setting this makes AutoArchiveSupported true even when the app is not graphical.
        /// </summary>
        public bool pvt_AutoArchiveSupportedOverride { get; set; }

        /// <summary>
        /// Makes workspace the current one. It returns with nothing changed if CloseWorkspace
        /// declines, for example when the user keeps a build running or refuses to close modified
        /// documents. LoadingWorkspace is true from here until the end of the method.
        /// </summary>
        public void OpenWorkspace(CyPrjMgmtWrkspc workspace)
        {
            if (!CloseWorkspace())
                return;

            LoadingWorkspace = true;
            CurrentWrkspc = workspace;
            Settings.LastLoadedWkspOrPrj = workspace.VirtualName;
            AutoArchive();

            OnLoadWrkspc(workspace);

            if (ExplorerWindow != null)
                ExplorerWindow.LoadWorkspace(CurrentWrkspc);
            
            // The saving handler stores bookmarks for the next open. CloseWorkspace detaches
            // EventSaving.
            CurrentWrkspc.EventSaving += m_currentWrkspc_EventSaving;

            CurrentWrkspc.EventCurrentConfigChanged += CurrentWrkspc_EventCurrentConfigChanged;

            if (DesignerFramework != null) 
            {
                // A workspace loaded from disk joins the document manager as the wizard's new one
                // does, so Save All and the close prompts include it.
                DesignerFramework.DocumentManager.AddOpenedFile(workspace, CyErr.Ok);
                // Bookmarks saved by m_currentWrkspc_EventSaving are keyed by CyBookmarkData's
                // type GUID. Existing serializable indicators are cleared first so the restored
                // set does not mix with earlier ones.
                var tempObj = CurrentWrkspc.GetCustomData(typeof(CyBookmarkData).GUID);
                if (tempObj != null)
                {
                    var bookData = (CyBookmarkData)tempObj;
                    DesignerFramework.DocumentManager.ResetSerializableIndicators(); //clear group bookmark data before restoring saved data
                    DesignerFramework.DocumentManager.AddIndicatorRange(null, bookData, false);
                }
            }

            // Only remembered documents that still resolve to an item in this workspace are
            // reopened. Other names are dropped, and open errors are ignored.
            if (DesignerFramework != null && Settings.ReloadDocs)
            {
                var loadDocs = CurrentWrkspc.PreviouslyOpenDocs;

                var reloadDocs = new List<string>();
                foreach (var docName in loadDocs)
                {
                    if(workspace.FindItemByCanonicalName<CyPrjMgmtItem>(CyAbsPath.Convert(docName).Value, true) != null)
                        reloadDocs.Add(docName);
                }

                if (reloadDocs.Count > 0)
                {
                    List<CyErr> errs;
                    DesignerFramework.DocumentManager.OpenFiles(reloadDocs, out errs);
                }

                // The saved dock layout is applied only if SelectedDocument can be read. If
                // reading it or applying the layout throws, the layout in place before is
                // restored.
                var layout = CurrentWrkspc.PreviouslyOpenDocsLayout;
                if (layout != null)
                {
                    var currentCyDocumentLayoutData = DesignerFramework.DockManager.DockManager.CyDocumentLayoutData;
                    try
                    {
                        var currentDoc = DesignerFramework.SelectedDocument; //SelectedDocument is used to cause exception if the document does not exist
                        DesignerFramework.DockManager.DockManager.CyDocumentLayoutData = layout;
                    }
                    catch (Exception)
                    {
                        DesignerFramework.DockManager.DockManager.CyDocumentLayoutData  = currentCyDocumentLayoutData;
                    }
                }
            }

            LoadingWorkspace = false;
        }

        void CurrentWrkspc_EventCurrentConfigChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Before each save, the document manager's bookmarks are captured relative to the
        /// workspace directory. They are registered under the same GUID that OpenWorkspace reads
        /// them from.
        /// </summary>
        void m_currentWrkspc_EventSaving(object sender, EventArgs e)
        {
            if (DesignerFramework != null)
            {
                var p = DesignerFramework.DocumentManager;
                var bookmarkData = new CyBookmarkData(p, CurrentWrkspc.VirtualDirectoryName);
                CurrentWrkspc.RegisterCustomData(bookmarkData.GetType().GUID, bookmarkData);
            }
        }

        /// <summary>
        /// Returns true at once when there is no workspace or another close is already running;
        /// that second caller does not wait. ClosingWorkspace is tested and set under m_wrkspcLock,
        /// so only one caller goes on to tear down. Returns false, keeping the workspace, if the
        /// build is not cancelled or the user refuses to close documents. On success CurrentWrkspc
        /// is null.
        /// </summary>
        public bool CloseWorkspace()
        {
            var updateLocks = false;
            if (CurrentWrkspc != null)
            {
                var wrkspcLock = false;
                try
                {
                    Monitor.Enter(m_wrkspcLock, ref wrkspcLock);

                    if (ClosingWorkspace)
                        updateLocks = true;
                    else
                        ClosingWorkspace = true;
                }
                finally
                {
                    if (wrkspcLock) Monitor.Exit(m_wrkspcLock);
                }
            }
            else
                updateLocks = true;

            if (updateLocks)
                return true;

            // Suspension is requested and awaited before anything is torn down. The finally block
            // resumes it and clears ClosingWorkspace on every exit, including the early false
            // returns.
            RfrMgr.HandShake.RequestSuspend(this);
            RfrMgr.HandShake.WaitUntilSuspendRequestProcessed();

            try
            {
                if (!CheckCancelBuild(true)) 
                    return false;

                // Explorer tree state is stored in the workspace before the explorer unloads it
                // further down.
                GetNodeState();
                UpdateWorkspaceDocs();

                var close = GetDocsToClose(CurrentWrkspc);

                // On exit the framework's close has asked about the modified files already.
                if (!DesignerFramework.IsClosing && !DesignerFramework.DocumentManager.PromptShouldClose(close))
                    return false;

                // The status bar shows the closing message, and ticket distribution is held, until
                // both using blocks dispose at the end of the teardown.
                using (new CyStatusBarMessageSection(DesignerFramework, CyPrjMgmtResource.ClosingWorkspace))
                using (RfrMgr.SuspendDistributeTkts("CyPrjMgr.CloseWorkspace"))
                {
                    ExplorerWindow.PreCloseWorkspace();
                    // OnUnloadWrkspc runs while the workspace is still current and its documents
                    // are still open.
                    OnUnloadWrkspc(CurrentWrkspc);

                    DesignerFramework.DocumentManager.Close(close);

                    //Close clears all indicator ranges, so clear out the deserialized bookmarks too
                    DesignerFramework.DocumentManager.ResetSerializableIndicators();

                    ExplorerWindow.UnloadWorkspace();
                    CurrentWrkspc.EventSaving -= m_currentWrkspc_EventSaving;

                    ResetBldPrjMenu();
                    ClearBuildOutput();

                    ExplorerWindow.PostCloseWorkspace();
                    // Cleared before the held tickets are delivered: a ticket about a project of
                    // this workspace, disposed above, then finds no current project.
                    CurrentWrkspc = null;
                }
            }
            finally 
            {
                RfrMgr.HandShake.RequestResume(this);
                ClosingWorkspace = false;
            }

            return true;
        }

        /// <summary>
        /// Removes item from its parent after closing the documents under it. The prompt covers
        /// those documents, plus the item itself when it is a loaded file. If the user declines, or
        /// the item is null or has no parent, an error result is returned and nothing is removed.
        /// </summary>
        public CyErr ExcludeItem(CyPrjMgmtItem item, bool prompt)
        {
            var ret = CyErr.Ok;

            if (item != null && item.Parent != null)
            {
                var parentContainer = item.Parent;

                var close = GetDocsToClose(item);

                var cyItems = close.ToList();

                var cyLoadedFile = item as ICyLoadedFile;
                if (cyLoadedFile != null)
                    cyItems.Add(cyLoadedFile);

                if (!prompt || DesignerFramework.DocumentManager.PromptShouldClose(cyItems))
                {
                    // When any affected entry is a project, the RfrMgr handshake is suspended
                    // around the close and removal, as CloseWorkspace does, and resumed in
                    // finally.
                    var inBuild = cyItems.Any(d => d is CyPrjMgmtProject);

                    try
                    {
                        if (inBuild)
                        {
                            RfrMgr.HandShake.RequestSuspend(this);
                            RfrMgr.HandShake.WaitUntilSuspendRequestProcessed();
                        }
                        
                        // Only the documents under the item are closed here. The item, which was
                        // added to cyItems for the prompt, is detached from the tree instead.
                        DesignerFramework.DocumentManager.Close(close);

                        ret = parentContainer.RemoveItem(item);
                    }
                    finally
                    {
                        if (inBuild)
                        {
                            RfrMgr.HandShake.RequestResume(this);
                        }
                    }

                    if (ret.IsOk)
                    {
                        // The explorer view is refreshed only after a successful removal.
                        ExplorerWindow.UpdateView();
                    }
                }
                else
                {
                    ret = new CyErr("should not be an option");
                }
            }
            else
            {
                ret = new CyErr("should not be an option");
            }

            return ret;
        }

        /// <summary>
        /// Stores the explorer tree state in the workspace's custom data only when there is a
        /// workspace, the app is graphical and the explorer shows this same workspace. Otherwise
        /// nothing is stored.
        /// </summary>
        private void GetNodeState()
        {
            if (CurrentWrkspc == null)
                return;
            var app = CyApp.GetCurrentApp();
            if (!app.IsGraphical)
                return;

            if (CurrentWrkspc != ExplorerWindow.Workspace)
                return;

            var dieNode = CyExplorerWindow.CyExplorerWindowState.Save(ExplorerWindow);
            CurrentWrkspc.RegisterCustomData(CyExplorerWindow.CyExplorerWindowState.Guid, dieNode);
        }
        #endregion


        /// <summary>
        /// Does nothing when no plugin instance is available.
        /// </summary>
        public static void CheckDocFileUpdates()
        {
            var plugin = GetAppPlugin();
            if (plugin != null)
            {
                plugin._CheckDocFileUpdates();
            }
        }

        /// <summary>
        /// Called off the UI thread, it posts itself with BeginInvoke and returns at once, so the
        /// check runs later on the UI thread and the caller does not wait. Nothing happens while
        /// WellaTo.MainFramework is null.
        /// </summary>
        private void _CheckDocFileUpdates()
        {
            if (WellaTo.MainFramework != null)
            {
                var app = CyApp.GetCurrentApp();
                if (app.InvokeRequired)
                {
                    app.BeginInvoke(new CheckDocDelegate(_CheckDocFileUpdates), new object[0]);
                    return;
                }

                DesignerFramework.DocumentManager.CheckFileUpdates();
            }
        }

        /// <summary>
        /// Does nothing without a plugin or a designer framework.
        /// </summary>
        internal static void ReloadFileIfOpen(string canonicalName)
        {
            var projMgr = GetAppPlugin();
            if(projMgr != null && projMgr.DesignerFramework != null)
                projMgr.DesignerFramework.DocumentManager.ReloadFileIfOpen(canonicalName);
        }

        /// <summary>
        /// The cancel result of the reset is discarded.
        /// </summary>
        public static void ResetDocManager()
        {
            var projMgr = GetAppPlugin();
            if (projMgr != null)
            {
                bool cancel;
                projMgr.DesignerFramework.DocumentManager.Reset(false, out cancel);
            }
        }

        /// <summary>
        /// The settings list is read, changed and assigned back, so the change goes through the
        /// RecentPrjs setter.
        /// </summary>
        private static void AddRecentlyUsedProjectEntry(string entryName)
        {
            var recentlyUsedProjects = PrjMgmtSettings.RecentPrjs;
            recentlyUsedProjects.Add(entryName);
            PrjMgmtSettings.RecentPrjs = recentlyUsedProjects;
        }

        private static void RemoveRecentlyUsedProjectEntry(string entryName)
        {
            var recentlyUsedProjects = PrjMgmtSettings.RecentPrjs;
            recentlyUsedProjects.Remove(entryName);
            PrjMgmtSettings.RecentPrjs = recentlyUsedProjects;
        }

        /// <summary>
        /// Checks a candidate parent against a placement restriction, using only the project that
        /// contains it. Wksp passes only outside any project, Design needs an executable project,
        /// Library needs a library project and Project needs any project. All always passes and
        /// None always fails. On failure msg holds the reason; on success it stays
        /// CyErr.Ok.Message.
        /// </summary>
        public static bool IsValidParent(ICyBaseContainer potentialParent, CyParentTypes validParent, out string msg)
        {
            var prj = potentialParent.Project;
            msg = CyErr.Ok.Message;
            switch (validParent)
            {
                case CyParentTypes.None:
                    msg = "Restricted to not have a parent.";
                    return false;
                case CyParentTypes.Wksp:
                    if (prj == null)
                        return true;

                    msg = "Restricted to be the descendant of a workspace.";
                    return false;
                case CyParentTypes.Design:
                    if (prj is CyPrjMgmtProjectExe)
                        return true;

                    msg = "Restricted to be the descendant of a design project.";
                    return false;
                case CyParentTypes.Library:
                    if (prj is CyPrjMgmtProjectLib)
                        return true;

                    msg = "Restricted to be the descendant of a library project.";
                    return false;
                case CyParentTypes.Project:
                    if (prj != null)
                        return true;

                    msg = "Restricted to be the descendant of a project.";
                    return false;
                case CyParentTypes.All:
                    return true;
                default:
                    msg = "Unknown restriction.";
                    return false;
            }
        }

        /// <summary>
        /// Resolves the search-path XML under the install directory and loads it only if that path
        /// could be made canonical.
        /// </summary>
        private static CyErr InitializeSystemDependencies()
        {
            CyErr err;

            var app = CyApp.GetCurrentApp();
            var installBase = app.InstallLocation;
            var libPathXml = app.PathUtil.CreateCanonical("dev/lanlatosearchpath.xml", installBase, out err);
            if(err.IsOk)
                err = InitializeSystemDependencies(libPathXml);
            
            return err;
        }

        /// <summary>
        /// Fills SystemLibraries from two sources: first the installed component projects, newest
        /// first, then each library in libPathXml that exists on disk. The XML is validated against
        /// the installed schema. Any exception, such as a validation error or a missing attribute,
        /// returns an error and leaves SystemLibraries unchanged. A missing schema file is reported
        /// before anything else runs.
        /// </summary>
        public static CyErr InitializeSystemDependencies(string libPathXml)
        {
            var app = CyApp.GetCurrentApp();
            var fw = app.InstallLocation + "/dtd/lanlatosearchpath.xsd";
            if (!File.Exists(fw))
                return new CyErr("The search path file does not exist");

			CreateInstalledComponentsProject();
            var getDepsRslt = FindInstalledComponentDeps();
            if(getDepsRslt.IsNotOk)
                return getDepsRslt.Error;

            var libs = getDepsRslt.Value;
            try
            {
                using (var fileStream = new FileStream(libPathXml, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var schemaSet = new XmlSchemaSet {XmlResolver = new CyXmlResolver()};
                    schemaSet.Add(null, fw);

                    var settings = new XmlReaderSettings {ValidationType = ValidationType.Schema, Schemas = schemaSet};

                    var dtdDir = app.InstallLocation;
                    var pathUtil = app.PathUtil;
                    using (var reader = XmlReader.Create(fileStream, settings))
                    {
                        var doc = new XmlDocument();
                        doc.Load(reader);

                        // Only searchPath elements at document level, their libraryPath children
                        // and those children's library elements are read; all other nodes are
                        // skipped.
                        foreach (XmlNode subNode in doc)
                        {
                            if(subNode.Name.Equals("searchPath", StringComparison.OrdinalIgnoreCase))
                            {
                                foreach (XmlNode node in subNode.ChildNodes)
                                {
                                    if (node.Name.Equals("libraryPath", StringComparison.OrdinalIgnoreCase))
                                    {
                                        var path = node.Attributes["path"].Value;
                                        CyErr err;
                                        // Each libraryPath is made canonical relative to the
                                        // install directory, and a failure aborts the whole load.
                                        var canonicalPath = pathUtil.CreateCanonical(path, dtdDir, out err);
                                        if(err.IsNotOk)
                                            return err;

                                        var children = node.ChildNodes;

                                        foreach (XmlNode child in children)
                                        {
                                            if (child.Name.Equals("library", StringComparison.OrdinalIgnoreCase))
                                            {
                                                var projName = child.Attributes["name"].Value;
                                                var typeAttrVal = child.Attributes["type"].Value;
                                                // The type attribute must name a CyPrjType member
                                                // exactly. An unknown value makes Enum.Parse throw,
                                                // which is caught below.
                                                var type = (CyPrjType) Enum.Parse(typeof (CyPrjType), typeAttrVal);
                                                var prjPath = CyPrjMgmtPrjFactory.MakeProjectName(canonicalPath, projName, type, out err);

                                                // A library missing on disk is reported unless
                                                // IgnoreUnloadableSystemDeps is set, and it is left
                                                // out of the list either way.
                                                if (!File.Exists(prjPath))
                                                {
                                                    if (!IgnoreUnloadableSystemDeps)
                                                        prj.SystemDepNotFoundOnDisk(CyApp.CurrentMsgMgr, prjPath);
                                                }
                                                else
                                                {
                                                    libs.Add(prjPath);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return new CyErr(e);
            }

            SystemLibraries = libs;
            return CyErr.Ok;
        }

        /// <summary>
        /// Makes sure the installed components project exists. If needed, it creates the project's
        /// directory recursively and copies the downloads template from the install's templates
        /// folder. Returns the project path, or the first error met.
        /// </summary>
        private static CyRsltOrErr<CySysPath> CreateInstalledComponentsProject()
        {
            var err = CyErr.Ok;

            var orErr = GetCurrentInstalledComponentsPath();
            err = orErr.Error;

            if (err.IsOk && !orErr.Value.DirectoryName.DirectoryExists)
                err = orErr.Value.DirectoryName.CreateDirectory(CyCreateFlags.CreateRecursive);

            if (err.IsOk && !orErr.Value.FileExists)
            {
                var tmplPath = CyAbsPath.Convert(CyApp.Current.InstallLocation).Value;
                tmplPath = tmplPath.Append("templates\\projects\\downloads.cyprj").Value;
                err = tmplPath.Copy(orErr.Value, CyCopyFlags.FailIfExists | CyCopyFlags.CreatePath);
            }

            if (err.IsOk)
                return new CyRsltOrErr<CySysPath>(orErr.Value);

            return new CyRsltOrErr<CySysPath>(err);
        }

        /// <summary>
        /// Collects at most one installed component project per release version, newest first. When
        /// the DisableWcd feature is set, nothing is searched and the result is an empty list.
        /// </summary>
        private static CyRsltOrErr<List<string>> FindInstalledComponentDeps()
        {
            var vers = new SortedDictionary<CyVersion, string>();
            var err = CyErr.Ok;

            if (!CyApp.Current.IsFeatureCfgSet(CyAppFeatureCfg.DisableWcd))
            {
                var installBaseRslt = (Db.DeviceDb.Catalog.CyWcdMgr.InstallBaseDir);
                if (installBaseRslt.IsOk)
                {
                    if (installBaseRslt.Value.DirectoryExists)
                    {
                        IList<string> releaseDirs = new List<string>();

                        // Accepts only single-digit parts: 3.4 matches, while 10.1 and 3.4.1 do
                        // not.
                        var wcdPattern = new Regex("^\\d\\.\\d$");

                        var dirs = Directory.GetDirectories(installBaseRslt.Value.DirectoryName.ToString());
                        foreach (var dir in dirs)
                        {
                            if (wcdPattern.IsMatch(Path.GetFileName(dir)))
                            {
                                releaseDirs.Add(dir);
                            }
                        }

                        foreach (var releaseDir in releaseDirs)
                        {
                            var releaseVersion = CyVersion.Create(Path.GetFileName(releaseDir));
                            var currVersion = new CyVersion(CyApp.Current.AppVersion.Major, CyApp.Current.AppVersion.Minor);

                            // Only releases not newer than the app's major.minor are scanned. For
                            // example, with app version 3.4, folders 3.3 and 3.4 are scanned and
                            // 3.5 is skipped.
                            if (releaseVersion != null && releaseVersion <= currVersion)
                            {
                                var instDirs = Directory.GetDirectories(releaseDir);
                                foreach (var installedDllDir in instDirs)
                                {
                                    var tmpRslt = CySysPath.Convert(installedDllDir);
                                    if(tmpRslt.IsNotOk)
                                    {
                                        // A path conversion failure stops scanning the current
                                        // release only. Later releases are still scanned, but the
                                        // error is returned at the end in place of the list.
                                        err = tmpRslt.Error;
                                        break;
                                    }
                                    if (IsValidInstalledComponentDir(tmpRslt.Value))
                                    {
                                        var installedPrjDll = tmpRslt.Value.Append(tmpRslt.Value.FileNameWithoutExtension + ".cyprj").Value;
                                        // The dictionary holds one entry per version, so only the
                                        // first valid project found under a release is kept;
                                        // directory enumeration order decides which one.
                                        if (installedPrjDll.FileExists && !vers.ContainsKey(releaseVersion))
                                            vers.Add(releaseVersion, installedPrjDll.ToString());
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        err = new CyErr(string.Format("{0} does not exist", installBaseRslt.Value));
                    }

                }
                else
                {
                    err = installBaseRslt.Error;
                }
            }

            // SortedDictionary yields versions in ascending order, and reversing puts the newest
            // first: 3.3 and 3.4 become 3.4 then 3.3.
            var libs = vers.Values.ToList();
            libs.Reverse();

            // Any recorded error takes precedence over the collected list.
            if(err.IsNotOk)
                return new CyRsltOrErr<List<string>>(err);

            return new CyRsltOrErr<List<string>>(libs);
        }
    }
}
