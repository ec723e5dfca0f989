using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.TabStrip;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.Products.Docking;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.Drawing;

using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// Document tab base class. It reports restrictions through the tab tooltip, the warning image
    /// and a status bar message, tints its tab by active state, and routes tab closing through the
    /// document manager.
    /// </summary>
    public abstract class CyDocumentWindow : DocumentWindow, ICyDocument, ICyLoadedFile, ICyCommandTarget
    {
        private ToolTip m_modifiedToolTip;

        // Track whether the document should be closed by the DocumentManager or if we should
        //     close it.  We do the following because we need to track whether th document window is
        //     closed from the x in the corner of the panel, OR the document window being closed by the document manager
        private bool m_closedByDocumentMgr;
        /// <summary>
        /// Data repository key for the context menu. All document windows share one menu, built on
        /// first use.
        /// </summary>
        private const string POPUP_MENU = "b64e053e-8418-47f6-a570-8684d6414413";
        /// <summary>
        /// Data repository key for the shared Save link in that menu. Its text is rewritten for
        /// each document before the menu is shown.
        /// </summary>
        private const string SAVE_LINK = "945ace67-84b5-496f-abc0-da71299d6add";
        public static readonly CyCommandID CopyPathId = CyCommandID.ObtainID("Document", "Copy Path");
        public static readonly CyCommandID OpenContainingFolderId = CyCommandID.ObtainID("Document", "Open Containing Folder");

        /// <summary>
        /// Set while a user-started close is under way, so CloseDoc called back from the document
        /// manager does not close the window a second time.
        /// </summary>
        private bool m_closing;

        private WellaTo m_framework;

        private BackgroundFill m_cachedTabBackgroundFill;
        private string m_canonicalName;
        private NorleNo.Common.Base.CyApp.CyHelpProvider m_helpProvider;
        private readonly object m_lock = new object();
        private bool m_isActive;

        [CyNonSerializable]
        private DateTime m_reloadQueryTime = DateTime.MinValue;

        private event EventHandler m_canonicalNameChanged;

        private CyStatusBarMessageSection m_restrictedStatus;

        //Added to help Detection of Focus Loss after the underlying Document state has changed
        private Timer m_focusTimer = null;

        /// <summary>
        /// The base window gets a fresh GUID as its key until a canonical name replaces it. The tab
        /// starts inactive so it has the dull tint from the first paint.
        /// </summary>
        protected CyDocumentWindow(WellaTo framework)
            : base(framework.pvt_GetDockManager(), Guid.NewGuid().ToString(), "", -1, null)
        {
            m_framework = framework;

            m_closedByDocumentMgr = false;
            m_closing = false;

            // Add tool tip with previous comment
            m_modifiedToolTip = new ToolTip();
            m_modifiedToolTip.IsBalloon = false;
            m_modifiedToolTip.ShowAlways = true;
            m_modifiedToolTip.ToolTipIcon = ToolTipIcon.Info;
            m_modifiedToolTip.ToolTipTitle = Resource1.RestrictedFile;
            m_modifiedToolTip.UseAnimation = true;
            m_modifiedToolTip.UseFading = true;

            // Add in Copy Path to the clipboard routed command
            m_framework.RegisterCommandHandler(CopyPathId, this, CopyPathClicked, true);

            // Add in Open Containing Folder routed command
            m_framework.RegisterCommandHandler(OpenContainingFolderId, this, OpenContainingFolderClicked, true);

            // Runs before a canonical name exists, so the tooltip shows only the short name and
            // the "not in active project" line.
            SetAsInactive();
        }

        [CyNonSerializable]
        public abstract bool IsModified
        {
            get;
        }

        public abstract void Save();
        public abstract bool ValidAsRecentFile();

        /// <summary>
        /// Explicit accessors with a lock, so handlers can be added and removed from any thread
        /// without losing one.
        /// </summary>
        public event EventHandler CanonicalNameChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_canonicalNameChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_canonicalNameChanged -= value;
                }
            }
        }

        [CyNonSerializable]
        protected WellaTo Framework
        {
            get {return m_framework;}
        }

        /// <summary>
        /// Reapplies the cached fill because a tab fill set before the window had a TabStripPage
        /// parent was only stored, not applied.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            // During initialization of document, parent is null, so need to cache it until it is not null
            //      Calling SetTabColors here will not work if passing new colors or null.  We need to saved the values
            //      and set again, otherwise, the first time a document is open, it will use the colors that were set
            //      by the first document being open
            SetTabColors(m_cachedTabBackgroundFill);
            base.OnParentChanged(e);
        }


        protected void AddHelp(string helpTopic)
        {
            m_helpProvider = CyApp.CreateHelpProvider(this, helpTopic, this.HelpRequested_handler);
        }

        /// <summary>
        /// clearCache asks the document manager to recompute restrictions instead of using cached
        /// ones. Tooltip, warning image and status bar message are all refreshed from the same
        /// flags.
        /// </summary>
        public virtual void RestrictionsUpdated(bool clearCache)
        {
            CyDocRestrictions rest = Framework.DocumentManager.GetRestrictions(this, clearCache);
            UpdateToolTip(rest);
            UpdateLockedIcon(rest);

            if ((rest & CyDocRestrictions.InstalledFile) == CyDocRestrictions.InstalledFile)
                AddInstalledFileStatusMessage();
            else
                RemoveStatusMessage();
        }

        private void RemoveStatusMessage()
        {
            if (m_restrictedStatus != null)
            {
                m_restrictedStatus.Dispose();
                m_restrictedStatus = null;
            }
        }

        /// <summary>
        /// Removes any earlier section first, so at most one installed-file message exists per
        /// window.
        /// </summary>
        private void AddInstalledFileStatusMessage()
        {
            RemoveStatusMessage();
            m_restrictedStatus = new CyStatusBarMessageSection(Framework, Resource1.GaldeniaInstalledMsg);
        }

        private delegate void ActivateDelegate(bool setfocus);

        // delegate is used to marshall control back to gui thread
        private delegate void UpdateLockedIconDelegate(CyDocRestrictions rest);

        /// <summary>
        /// Can be called off the GUI thread. In that case it reposts itself with BeginInvoke and
        /// returns at once, so the image changes later.
        /// </summary>
        private void UpdateLockedIcon(CyDocRestrictions rest)
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                app.BeginInvoke(new UpdateLockedIconDelegate(UpdateLockedIcon), new object[] { rest });
                return;
            }

            // Any restriction flag at all shows the warning image. Only None clears it.
            if (rest != CyDocRestrictions.None)
                base.ContextImage = AssemblyInfo.Instance.GetImage(ImageResource.WarningSmall);
            else
                base.ContextImage = null;
        }

        /// <summary>
        /// A null fill sets both tab fills to null, which puts the tab back on its default
        /// coloring.
        /// </summary>
        public void SetAsActive()
        {
            m_isActive = true;
            UpdateToolTip();

            // set coloring to Window's highlight
            SetTabColors(null);
        }

        public void SetAsInactive()
        {
            m_isActive = false;
            UpdateToolTip();

            // A gray vertical gradient for inactive tabs. The selected and unselected fills are
            // the same, so selecting the tab does not change its tint.
            TwoColorLinearGradient bkgnd = new TwoColorLinearGradient(SystemColors.Control, SystemColors.ControlDark, 270, TwoColorLinearGradientStyle.Normal, BackgroundFillRotationType.Horizontal);
            SetTabColors(bkgnd);
        }

        private void SetTabColors(BackgroundFill backFill)
        {
            // set the colors of the document to be not active, and a dull color
            TabStripPage parent = Parent as TabStripPage;
            if (parent != null)
            {
                parent.TabSelectedBackgroundFill = backFill;
                parent.TabUnselectedBackgroundFill = backFill;
            }

            // Cache the values to reset when OnParentChanged is called.  During initialization of Docs, parent will be null so the colors will not get changed
            m_cachedTabBackgroundFill = backFill;
        }


        public virtual bool IsReloadable
        {
            get { return true; }
            // The setter does nothing, so the property stays true unless a subclass overrides the
            // getter.
            protected set { }
        }


        /// <summary>
        /// A window that is activated again gets both close flags cleared, so a stale flag cannot
        /// skip the prompt or block CloseDoc.
        /// </summary>
        protected override void OnActivating(TabbedMdiWindowEventArgs e)
        {
            base.OnActivating(e);

            m_framework.DocumentManager.EnsureIsKnownDocument(this);
            m_closedByDocumentMgr = false;
            m_closing = false;
        }

        protected override void OnClosing(TabbedMdiWindowClosingEventArgs e)
        {
            // Closing events can come for other windows. Only a close of this window is sent
            // through the document manager.
            bool isDocClosing = ReferenceEquals(e.TabbedMdiWindow, this);
            if (!isDocClosing)
            {
                base.OnClosing(e);
                return;
            }

            // A close that did not start in the document manager (for example the tab's X) must
            // ask the manager first. A refusal cancels it and clears the flags. Otherwise the
            // manager is told to close, and it calls back into CloseDoc.
            if (!m_closedByDocumentMgr)
            {
                m_closing = true;

                e.Cancel = !m_framework.DocumentManager.PromptShouldClose(new ICyLoadedFile[] { this });
                if (e.Cancel)
                {
                    m_closedByDocumentMgr = false;
                    m_closing = false;
                }
                else
                    m_framework.DocumentManager.Close(new ICyLoadedFile[] { this });
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Releases the tooltip, status message, help provider and command handlers registered in
        /// the constructor. Any exception from the base dispose is swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_modifiedToolTip.Dispose();
                RemoveStatusMessage();

                if (m_helpProvider != null)
                    m_helpProvider.Dispose();

                if (m_focusTimer != null)
                    m_focusTimer.Dispose();

                if(m_framework != null)
                    m_framework.UnregisterAllCommandHandlers(this);
            }

            try
            {
                base.Dispose(disposing);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// An event already handled elsewhere is left to that handler and stays handled.
        /// </summary>
        private void HelpRequested_handler(object sender, HelpEventArgs hevent)
        {
            bool wasHandled = hevent.Handled;
            if (!hevent.Handled)
            {
                if (m_helpProvider != null)
                    wasHandled = m_helpProvider.ShowHelp();
            }

            hevent.Handled = wasHandled;
        }

        public virtual CyPopupMenu TabContextMenu
        {
            get { return GetContextMenu(ShortName); }
        }

        public CyApp.CyHelpProvider HelpProvider
        {
            get { return m_helpProvider; }
        }

        /// <summary>
        /// Activation alone may not move keyboard focus. A 100 ms timer keeps calling Select until
        /// the window holds focus. Only one timer exists at a time.
        /// </summary>
        public void ShowDoc(bool giveFocus)
        {
            Activate(giveFocus);

            //If we are supposed to give the focus and have not already created our timer and we do not already have focus
            if (giveFocus && m_focusTimer == null && ContainsFocus == false)
            {
                //Create it and start it ticking
                m_focusTimer = new Timer();
                m_focusTimer.Tick += new EventHandler(m_focusTimer_Tick);
                m_focusTimer.Interval = 100; //Adjsut this to optimize
                m_focusTimer.Start();
            }
        }

        /// <summary>
        /// Keeps ticking until focus arrives, then stops and releases itself so a later ShowDoc can
        /// start a new timer.
        /// </summary>
        private void m_focusTimer_Tick(object sender, EventArgs e)
        {
            Select();
            if (ContainsFocus)
            {
                m_focusTimer.Stop();
                m_focusTimer.Dispose();
                m_focusTimer = null;
            }
        }

        public virtual void SetAsFocused()
        {
            ShowDoc(true);
        }

        /// <summary>Moves to a column of a one-based row; documents without rows ignore it.</summary>
        public virtual void GoTo(int column, int row)
        {
        }

        public virtual string ShortName
        {
            get { return FileName; }
            // Sets the file name and the tab text together. The canonical path is left unchanged.
            protected set
            {
                FileName = value;
                Text = value;
            }
        }

        public virtual string CanonicalName
        {
            get { return m_canonicalName; }
            // Assigning the same value raises no events. Subclasses get a before hook and an after
            // hook around the change.
            protected set
            {
                if (value != m_canonicalName)
                {
                    OnBeforeCanonicalNameChanged(EventArgs.Empty);
                    m_canonicalName = value;
                    OnCanonicalNameChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// With canonical false, only the file name changes. An existing path keeps its folder,
        /// e.g. "C:\p\a.c" renamed to "b.c" becomes "C:\p\b.c".
        /// </summary>
        public virtual void RenameDoc(string newName, bool canonical)
        {
            FileName = Path.GetFileName(newName);
            if(canonical)
                CanonicalName = newName;
            else
            {
                if(!String.IsNullOrEmpty(CanonicalName))
                    CanonicalName = Path.Combine(Path.GetDirectoryName(CanonicalName), FileName);
            } 
        }


        private void CopyPathClicked(object sender, CyCommandClickedEventArgs e)
        {
            DoCopyPath();
        }

        public void DoCopyPath()
        {
            Clipboard.SetData(DataFormats.Text, CanonicalName);
        }


        private void OpenContainingFolderClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyWinShell.RevealInWindowsExplorer(CanonicalName);
        }


        /// <summary>
        /// One Save link is shared by all windows and cached in the data repository. The command is
        /// only used on the first call, when the link is created.
        /// </summary>
        private static BarCommandLink GetSavePopupMenuLink(CyButtonCommand saveCmd)
        {
            CyDataRepository repo = CyApp.GetCurrentApp().DataRepository;
            object savePopMenuLink;
            if (repo.TryGetValue(SAVE_LINK, out savePopMenuLink) == false)
            {
                savePopMenuLink = saveCmd.CreateCommandLink();

                repo[SAVE_LINK] = savePopMenuLink;
            }

            return savePopMenuLink as BarCommandLink;
        }

        /// <summary>
        /// Builds the shared popup menu once per app, then labels its Save item with this
        /// document's name, e.g. "Save main.c".
        /// </summary>
        private CyPopupMenu GetContextMenu(string shortName)
        {
            CyDataRepository repo = CyApp.GetCurrentApp().DataRepository;
            object popupMenu;
            if (repo.TryGetValue(POPUP_MENU, out popupMenu) == false)
            {
                popupMenu = InitializeContextMenu(m_framework);

                repo[POPUP_MENU] = popupMenu;
            }

            // Update Save link text because each document can have a different name for it
            CyButtonCommand saveCmd = null;
            BarCommandLink saveCmdLink = GetSavePopupMenuLink(saveCmd);
            saveCmdLink.Text = ("Save " + shortName);

            return popupMenu as CyPopupMenu;
        }

        /// <summary>
        /// An unsaved document has no path, so it is not checked with the document manager.
        /// </summary>
        private void UpdateToolTip()
        {
            CyDocRestrictions rest;
            // no canonical name means it hasn't been saved yet, so its a new doc
            if (String.IsNullOrEmpty(CanonicalName))
                rest = CyDocRestrictions.None;
            else
                rest = Framework.DocumentManager.GetRestrictions(this, false);

            UpdateToolTip(rest);
        }

        /// <summary>
        /// The text is: an optional inactive line, then the path (or short name), then at most one
        /// restriction note. Installed-file wins over debugging, and debugging wins over read-only.
        /// Read-only is added on the same line in brackets.
        /// </summary>
        private void UpdateToolTip(CyDocRestrictions rest)
        {
            StringBuilder builder = new StringBuilder();

            if (!m_isActive)
                builder.AppendLine("Not in active project or one of its dependencies.");

            if (!String.IsNullOrEmpty(CanonicalName))
                builder.Append(CanonicalName);
            else
                builder.Append(ShortName);

            if ((rest & CyDocRestrictions.InstalledFile) == CyDocRestrictions.InstalledFile)
            {
                builder.AppendLine();
                builder.Append(Resource1.GaldeniaInstalledMsg);
            }
            else if ((rest & CyDocRestrictions.Debugging) == CyDocRestrictions.Debugging)
            {
                builder.AppendLine();
                builder.Append(Resource1.DebuggerLockedMsg);
            }
            else if ((rest & CyDocRestrictions.Readonly) == CyDocRestrictions.Readonly)
            {
                builder.Append(" [");
                builder.Append(Resource1.ReadOnly);
                builder.Append("]");
            }

            ToolTipText = builder.ToString();
        }

        protected virtual void OnBeforeCanonicalNameChanged(EventArgs e)
        {
        }

        /// <summary>
        /// A real path becomes the window key and file name, and restrictions are recomputed with a
        /// cleared cache. Subscribers are notified in both branches.
        /// </summary>
        protected virtual void OnCanonicalNameChanged(EventArgs e)
        {
            if (!String.IsNullOrEmpty(CanonicalName))
            {
                Key = CanonicalName;
                FileName = Path.GetFileName(CanonicalName);
                RestrictionsUpdated(true);
            }
            else
            {
                CyDocRestrictions rest = Framework.DocumentManager.GetRestrictions(this, false);
                UpdateToolTip(rest);
            }

            CyBasic.RaiseEvent(m_canonicalNameChanged, this, e);
        }

        /// <summary>
        /// Builds the shared tab menu. The true argument to CreateCommandLink starts a new group,
        /// which splits Save/Close, path, and tab-group items apart.
        /// </summary>
        private static CyPopupMenu InitializeContextMenu(WellaTo framework)
        {
            CyButtonCommand closeCmd = (CyButtonCommand)framework.GetCommand(CyCommandIDs.FileClose);
            CyButtonCommand closeAllExceptCmd = CyButtonCommand.Obtain(framework, CyCommandIDs.WindowCloseAllButThis, "Close &All But This");
            CyButtonCommand newHorTabGroup = CyButtonCommand.Obtain(framework, CyCommandIDs.WindowNewHorizontalTabGroup, "New Hori&zontal Tab Group");
            CyButtonCommand newVerTabGroup = CyButtonCommand.Obtain(framework, CyCommandIDs.WindowNewVerticalTabGroup, "New &Vertical Tab Group");
            CyButtonCommand moveToNextTabGroup = CyButtonCommand.Obtain(framework, CyCommandIDs.WindowMoveToNextTabGroup, "Move To Ne&xt Tab Group");
            CyButtonCommand moveToPrevTabGroup = CyButtonCommand.Obtain(framework, CyCommandIDs.WindowMoveToPreviousTabGroup, "Move To P&revious Tab Group");
            CyButtonCommand saveCmd = CySaveButtonCmd.Obtain(framework, CyCommandIDs.FileSave, "&Save");

            CyButtonCommand copyPathCmd = CyButtonCommand.Obtain(framework, CopyPathId, "Copy &Full Path");
            // The copy-path and open-folder commands cannot be created by the user through
            // customization.
            copyPathCmd.CanCustomizeCreate = false;

            CyButtonCommand openContainingFolderCmd = CyButtonCommand.Obtain(framework, OpenContainingFolderId, "&Open Containing Folder");
            openContainingFolderCmd.CanCustomizeCreate = false;

            BarCommandLink saveCmdLink = GetSavePopupMenuLink(saveCmd);

            CyPopupMenu popupMenu = new CyPopupMenu(framework, new CyUniqueID("CyDocumentWindow", new Guid("402CEFCA-DCF1-4dbd-A096-FE7F856F0737"), "Default Document Window Popup Menu"));
            popupMenu.CommandLinks.AddRange(new BarCommandLink[] { saveCmdLink,
                                            closeCmd.CreateCommandLink(),
                                            closeAllExceptCmd.CreateCommandLink(),
                                            copyPathCmd.CreateCommandLink(true),
                                            openContainingFolderCmd.CreateCommandLink(),
                                            newHorTabGroup.CreateCommandLink(true),
                                            newVerTabGroup.CreateCommandLink(),
                                            moveToNextTabGroup.CreateCommandLink(true),
                                            moveToPrevTabGroup.CreateCommandLink() });
            return popupMenu;
        }

        public virtual void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        /// <summary>
        /// Only the two path commands are valid here, and only when the document has a path. Every
        /// other command is reported invalid.
        /// </summary>
        public virtual bool IsValid(CyCommandID commandId)
        {
            if (commandId == CopyPathId)
                return !String.IsNullOrEmpty(CanonicalName);

            if (commandId == OpenContainingFolderId)
                return !String.IsNullOrEmpty(CanonicalName);

            return false;
        }

        /// <summary>
        /// Helper function that shows the Save As dialog an initializes CyAutoFwkSaveAsInfo using the specified 
        /// extension, filter, and the ShortName (if it exists).
        /// </summary>
        /// <param name="extension">Extension of the file to save as.</param>
        /// <param name="filter">Filter to use in the dialog.</param>
        /// <returns>CyAutoFwkSaveAsInfo would contain the full path of where to save as, folder name, file name, and encoding</returns>
        protected CyAutoFwkSaveAsInfo GetSaveAsInfo(string extension, string filter, string initialDirectory)
        {
            CyAutoFwkSaveAsInfo info = null;

            using (SaveFileDialog saveDlg = new SaveFileDialog())
            {
                // initialize the Save dialog with the release name and release settings folder (if present)
                saveDlg.AddExtension = true;
                saveDlg.DefaultExt = extension;
                saveDlg.Filter = filter;
                saveDlg.InitialDirectory = initialDirectory;
                saveDlg.RestoreDirectory = true;
                // With no short name, the dialog is prefilled with a wildcard for the extension,
                // e.g. "*.txt".
                saveDlg.FileName = !String.IsNullOrEmpty(ShortName) ? ShortName : string.Format("*{0}", extension);

                // bring up the save dialog and get the save as type the user selected
                if (saveDlg.ShowDialog() == DialogResult.OK)
                {
                    // set the SaveAsInfo object with the appropriate path and encoding
                    info = new CyAutoFwkSaveAsInfo();
                    info.FileName = saveDlg.FileName;
                    info.FileEncoding = Encoding.Default;           // Hope we don't need to add an encoding page...
                }

                return info;
            }
        }

        /// <summary>
        /// The chosen name is made canonical relative to the install location before the rename and
        /// save. A failed conversion skips the save and returns its error.
        /// </summary>
        public virtual CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                CyErr err;
                string fullPath = app.PathUtil.CreateCanonical(info.FileName, app.InstallLocation, out err);
                if(err.IsOk)
                {
                    ShortName = Path.GetFileName(fullPath);
                    CanonicalName = fullPath;
                    Save();
                }
                else
                    return new CyAutoErr(err.Message);
            }
            return CyAutoErr.Ok;
        }

        /// <summary>
        /// In some apps, this is the only way to support SaveAs dialog from the DocMgr.
        /// </summary>
        /// <returns>CyAutoFwkSaveAsInfo containing path, directory, and filename.</returns>
        public abstract CyAutoFwkSaveAsInfo GetSaveAsInfo();

        public abstract CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName);

        public virtual void SaveAs()
        {
            CyDocumentManager.DoSaveAs(this);
        }


        /// <summary>
        /// Entering the window shows the installed-file status message when it applies. Leaving
        /// removes it again, so only the focused document shows one.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            CyDocRestrictions rest = Framework.DocumentManager.GetRestrictions(this, false);
            if ((rest & CyDocRestrictions.InstalledFile) == CyDocRestrictions.InstalledFile)
                AddInstalledFileStatusMessage();
            else
                RemoveStatusMessage();

            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            RemoveStatusMessage();
            m_modifiedToolTip.Hide(this);
            base.OnLeave(e);
        }

        public abstract string Mode
        {
            get;
        }

        public virtual string TabText
        {
            get { return base.Text; }
            // Each new text first hides the old tooltip. The balloon is shown again only for a
            // modified installed file, for 10 seconds.
            set
            {
                base.Text = value;

                // If the document is restricted and modified, add a tool tip to it
                m_modifiedToolTip.Hide(this);
                CyDocRestrictions rest = Framework.DocumentManager.GetRestrictions(this, false);
                if (((rest & CyDocRestrictions.InstalledFile) == CyDocRestrictions.InstalledFile) && IsModified)
                    m_modifiedToolTip.Show(Resource1.GaldeniaInstalledMsg, this, this.ClientRectangle.X, this.ClientRectangle.Y, 10000);
            }
        }


        public virtual IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels
        {
            get { return null; }
        }

        public abstract void ReloadFile();

        public virtual bool IsSaveAsMenuItemCurrentlyValid
        {
            get { return true; }
        }

        /// <summary>
        /// If a user-started close is already running in OnClosing, this does not call Close again.
        /// </summary>
        public virtual void CloseDoc()
        {
            m_closedByDocumentMgr = true;
            if (!m_closing)
                base.Close();
        }

        public virtual void OpenedInDocMgr()
        {

        }

        /// <summary>
        /// Gets the current datetime of the file this loaded file represents.
        /// </summary>
        public abstract DateTime TimeStamp
        {
            get;
        }

        public virtual void SuspendMouseDownHandling()
        {

        }
        public virtual void ResumeMouseDownHandling()
        {

        }

        protected virtual ICyAutoFwkDoc CreateAutomationProxy()
        {
            return new CyAutoFwkDoc(m_framework, this);
        }

        ICyAutoFwkDoc ICyDocument.CreateAutomationProxy()
        {
            return CreateAutomationProxy();
        }

        /// <summary>
        /// Lets the document manager decide whether this document asks to reload for the first
        /// time, using the time stored with this window.
        /// </summary>
        public bool ShouldBeReloaded()
        {
            return CyDocumentManager.IsFirstReloadQuery(this.CanonicalName, ref m_reloadQueryTime);
        }
    }
}
