/*
 * Tracks the open editor documents and a separate set of registered loaded files, and carries out
 * opening, creating, saving, reloading and closing them through editor factories, dialogs and File
 * menu commands. Most open paths canonicalize the name, check for a tracked document with the same
 * path, and otherwise add the factory's document with _addDoc, attach matching margin indicators,
 * raise FileOpened through DocumentOpened and record the path in the recent-files settings. Close
 * unhooks indicators and removes every document from the list before closing any of them and
 * raising the close events. Margin indicators live in one list, and an indicator is attached to a
 * document only while a document with its path is tracked. The constructor also registers four
 * find/replace scopes: current document, current window, all open documents and current selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.JalneMex;
using NorleNo.Framework.FindReplace;
using NorleNo.Framework.Properties;

namespace NorleNo.Framework
{
    /// <summary>
    /// Acts as the command target for the File commands it registers, enumerates its tracked
    /// documents, manages margin indicators and receives FileSystemQuery tickets. Its main state is
    /// m_documents, m_loadedFiles and m_indicators, which are shared by all the open, save, close
    /// and indicator methods.
    /// </summary>
    public class CyDocumentManager : ICyCommandTarget, ICyEnumerable<ICyDocument>, IEnumerable<ICyDocument>, IDisposable, ICyMarginIndicatorManager, ICyRfrReceivingClient
    {
        /// <summary>
        /// Backing delegates for the public events. The custom accessors add and remove handlers
        /// under m_lock, and the protected On... methods raise them.
        /// </summary>
        private event EventHandler<CyDocumentEventArgs> m_fileOpened;
        private event EventHandler<CyDocumentEventArgs> m_fileClosed;
        private event EventHandler<CyValueEventArgs<IEnumerable<string>>> m_documentsSaved;
        private event EventHandler m_openingFile;

        /// <summary>
        /// Raised by DocumentOpened after the document is in the tracked list, so handlers can
        /// already find it through TryGetDocument or GetSelectedDocument.
        /// </summary>
        public event EventHandler<CyDocumentEventArgs> FileOpened
        {
            add
            {
                lock(m_lock)
                {
                    m_fileOpened += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_fileOpened -= value;
                }
            }
        }
        /// <summary>
        /// Field-like event with no lock in its accessors. Close raises it once per batch with
        /// every document it closed, after the FileClosed event for each one.
        /// </summary>
        public event EventHandler<CyMultiDocumentEventArgs> FilesClosed;
        /// <summary>
        /// Raised once per document by Close after CloseDoc. By then every document in the batch
        /// has already been removed from the tracked list.
        /// </summary>
        public event EventHandler<CyDocumentEventArgs> FileClosed
        {
            add
            {
                lock(m_lock)
                {
                    m_fileClosed += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_fileClosed -= value;
                }
            }
        }
        /// <summary>
        /// Carries the names of the files saved in one action. SaveAll, SaveDoc, PromptShouldClose
        /// and the main-form closing handler each raise it once per batch, not once per file.
        /// </summary>
        public event EventHandler<CyValueEventArgs<IEnumerable<string>>> DocumentsSaved
        {
            add
            {
                lock(m_lock)
                {
                    m_documentsSaved += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_documentsSaved -= value;
                }
            }
        }
        /// <summary>
        /// Raised at the start of every open or create call, before any validation, so listeners
        /// see it even when the open then fails.
        /// </summary>
        public event EventHandler OpeningFile
        {
            add
            {
                lock(m_lock)
                {
                    m_openingFile += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_openingFile -= value;
                }
            }
        }

        /// <summary>
        /// Command IDs for the recent-files submenu. When the list command pops up,
        /// m_framework_CommandPoppedUp rebuilds its entries.
        /// </summary>
        public static readonly CyCommandID ClearRecentFileId = CyCommandID.ObtainID("Recent Files", "Clear List");
        public static readonly CyCommandID RecentFilesListId = CyCommandID.ObtainID("Recent Files", "File List");
        /// <summary>
        /// One command shared by every recent-file entry. Each entry is a separate link of this
        /// command whose Tag holds the path that RecentFileClicked opens.
        /// </summary>
        private static readonly CyCommandID OpenRecentFileId = CyCommandID.ObtainID("Recent Files", "Open");

        /// <summary>
        /// Guards subscription to every event with custom accessors, and the walks and edits of
        /// m_indicators in the indicator methods.
        /// </summary>
        private readonly object m_lock;
        /// <summary>
        /// Extension patterns kept from pvt_AddDefaultOpenFilter. OpenClicked joins them with ';'
        /// into one product entry at the top of the open dialog's filter list.
        /// </summary>
        private readonly CyVector<string> m_defaultFilters;
        private readonly WellaTo m_framework;
        /// <summary>
        /// Documents this manager tracks, in the order they were added. GetOpenDocuments asks the
        /// dock manager instead, so the two sources can differ.
        /// </summary>
        private readonly List<ICyDocument> m_documents;
        /// <summary>
        /// Every registered margin indicator, including ones whose file is not open. An indicator's
        /// Document is set only while a matching document is tracked.
        /// </summary>
        private readonly List<ICyMarginIndicator> m_indicators;
        private readonly CyEditorFactoryMaster m_masterFactory;
        /// <summary>
        /// Flags that GetRestrictions ORs into every result. Only AddGlobalRestriction and
        /// RemoveGlobalRestriction change this value.
        /// </summary>
        private CyDocRestrictions m_globalRestrictions;
        /// <summary>
        /// Re-entry guard for CheckFileUpdates.
        /// </summary>
        private bool m_alreadyCheckingFileUpdates;
        /// <summary>
        /// Filter string for the open dialog, made of description|pattern pairs.
        /// pvt_AddOpenFileFilter puts new pairs in front, so the catch-all pair stays last.
        /// </summary>
        private string m_openFilter = "All Files (*.*)|*.*";
        /// <summary>
        /// Read-only-on-disk flag for each file. GetRestrictions fills it only for tracked
        /// documents and registered loaded files. _removeDoc and UnRegisterLoadedFile drop the
        /// entry.
        /// </summary>
        private Dictionary<ICyLoadedFile, bool> m_readonlyOnDiskCache = new Dictionary<ICyLoadedFile, bool>();
        /// <summary>
        /// Files registered through RegisterLoadedFile, which need not be shown as documents. They
        /// still take part in save prompts, reload checks, Save All and restriction caching.
        /// </summary>
        private readonly List<ICyLoadedFile> m_loadedFiles = new List<ICyLoadedFile>();

        /// <summary>
        /// Hooks the framework's idle, closing, closed, saved and command-popup events, builds and
        /// registers the File commands, registers for FileSystemQuery tickets and adds the four
        /// find/replace scopes.
        /// </summary>
        public CyDocumentManager(WellaTo framework, CyEditorFactoryMaster master)
        {
            m_lock = new object();
            m_framework = framework;
            m_masterFactory = master;
            m_documents = new List<ICyDocument>();
            m_indicators = new List<ICyMarginIndicator>();
            // Runs on every framework idle pass, so tab captions follow each document's modified
            // state without a per-document event.
            m_framework.Idle += UpdateDocumentTabs;
            AddToFramework();
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.FileSystemQuery, this);
            m_framework.Closing += m_framework_Closing;
            m_framework.Closed += m_framework_Closed;
            m_framework.Saved += m_framework_Saved;
            m_framework.CommandPoppedUp += m_framework_CommandPoppedUp;
            m_framework.FindReplaceManager.RegisterScope(new CyCurrentDocFindReplaceScope(m_framework));
            m_framework.FindReplaceManager.RegisterScope(new CyCurrentWindowFindReplaceScope(m_framework));
            m_framework.FindReplaceManager.RegisterScope(new CyOpenDocumentsFindReplaceScope(this));
            m_framework.FindReplaceManager.RegisterScope(new CyCurrentSelectionFindReplaceScope(m_framework));
            m_defaultFilters = new CyVector<string>();
        }

        /// <summary>
        /// Combines three sources: the read-only attribute on disk, the global restrictions, and
        /// InstalledFile for paths under the install location. The disk flag is cached per file
        /// unless clearCache is set, and only files that are open or registered are cached, so
        /// other files are read from disk on every call. Example: a writable file under the install
        /// directory with no global flags yields InstalledFile alone.
        /// </summary>
        public CyDocRestrictions GetRestrictions(ICyLoadedFile document, bool clearCache)
        {
            CyErr err;
            bool readOnlyOnDisk;
            CyDocRestrictions restrictions = CyDocRestrictions.None;
            if (clearCache || !m_readonlyOnDiskCache.ContainsKey(document))
            {
                FileAttributes attributes = CyFile.GetAttributes(document.CanonicalName, out err);
                // A failed attribute read counts as not read-only rather than as an error.
                readOnlyOnDisk = err.IsOk && (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
                if (IsOpen(document.CanonicalName) || m_loadedFiles.Contains(document))
                {
                    m_readonlyOnDiskCache[document] = readOnlyOnDisk;
                }
            }
            else
            {
                readOnlyOnDisk = m_readonlyOnDiskCache[document];
            }
            if (readOnlyOnDisk)
            {
                restrictions |= CyDocRestrictions.Readonly;
            }
            restrictions |= m_globalRestrictions;

            // Canonicalizes against an empty base. If that fails, the stored name is used as is
            // for the install-location test.
            string canonical = CyApp.GetCurrentApp().PathUtil.CreateCanonical(document.CanonicalName, string.Empty, out err);
            if (err.IsNotOk)
            {
                canonical = document.CanonicalName;
            }
            // Case-insensitive prefix test against the install location. InstalledFile is set when
            // the file exists, and also when the existence check itself reports an error.
            if (canonical.StartsWith(CyApp.GetCurrentApp().InstallLocation, StringComparison.OrdinalIgnoreCase))
            {
                if (CyFile.Exists(canonical, out err) || err.IsNotOk)
                {
                    restrictions |= CyDocRestrictions.InstalledFile;
                }
            }
            return restrictions;
        }

        /// <summary>
        /// Acts only when at least one flag in rest is not yet set, then has each tracked document
        /// recompute with RestrictionsUpdated(false). Example: with Readonly already set, adding
        /// Readonly does nothing, while adding Readonly|InstalledFile sets InstalledFile and
        /// notifies every document.
        /// </summary>
        public void AddGlobalRestriction(CyDocRestrictions rest)
        {
            if ((m_globalRestrictions & rest) != rest)
            {
                m_globalRestrictions |= rest;
                foreach (ICyDocument doc in m_documents)
                {
                    doc.RestrictionsUpdated(false);
                }
            }
        }

        /// <summary>
        /// Acts when any flag in rest is currently set, and then clears all of rest's flags.
        /// Removing flags that are not set notifies no document.
        /// </summary>
        public void RemoveGlobalRestriction(CyDocRestrictions rest)
        {
            if ((m_globalRestrictions & rest) != 0)
            {
                m_globalRestrictions &= ~rest;
                foreach (ICyDocument doc in m_documents)
                {
                    doc.RestrictionsUpdated(false);
                }
            }
        }

        /// <summary>
        /// Counts tracked documents only; registered loaded files are not included.
        /// </summary>
        public int Count
        {
            get
            {
                return m_documents.Count;
            }
        }

        /// <summary>
        /// Returns the live list itself. Enumerating it while a document is added or removed makes
        /// the List enumerator throw.
        /// </summary>
        public IEnumerable<ICyDocument> Documents
        {
            get
            {
                return m_documents;
            }
        }

        /// <summary>
        /// Fetched through CyApp.AquireSettings on each access. The recent list, its length and
        /// both reload options all come from here.
        /// </summary>
        public static CyDocumentManagerSettings DocumentManagerSettings
        {
            get
            {
                return CyApp.AquireSettings<CyDocumentManagerSettings>();
            }
        }

        /// <summary>
        /// After a framework save, resets the caption of every document that has a path and is no
        /// longer modified to its plain short name. This removes the asterisk before the next idle
        /// pass would.
        /// </summary>
        private void m_framework_Saved(object sender, EventArgs e)
        {
            foreach (ICyDocument doc in m_documents)
            {
                if (doc.CanonicalName != null && !doc.IsModified)
                {
                    doc.TabText = doc.ShortName;
                }
            }
        }

        /// <summary>
        /// Closes every tracked document without prompting, because the closing handler has already
        /// prompted. The documents are copied first because Close enumerates its input twice and
        /// removes from m_documents between the two passes.
        /// </summary>
        private void m_framework_Closed(object sender, FormClosedEventArgs e)
        {
            CyVector<ICyLoadedFile> files = new CyVector<ICyLoadedFile>();
            foreach (ICyLoadedFile file in this)
            {
                files.Add(file);
            }
            Close(files);
        }

        /// <summary>
        /// Offers to save the modified documents and loaded files before the main form closes. Each
        /// file is keyed by canonical name, or by short name when it has none, and a later file
        /// with the same key replaces the earlier one. YES saves the checked files and raises
        /// DocumentsSaved once, NO closes without saving, and CANCEL keeps the form open.
        /// </summary>
        private void m_framework_Closing(object sender, FormClosingEventArgs e)
        {
            List<ICyLoadedFile> modifiedFiles = new List<ICyLoadedFile>(GetModifiedFiles());
            if (modifiedFiles.Count > 0)
            {
                Dictionary<string, ICyLoadedFile> filesByName = new Dictionary<string, ICyLoadedFile>();
                foreach (ICyLoadedFile file in modifiedFiles)
                {
                    if (!string.IsNullOrEmpty(file.CanonicalName))
                    {
                        filesByName[file.CanonicalName] = file;
                    }
                    else
                    {
                        filesByName[file.ShortName] = file;
                    }
                }

                // Every entry starts checked, so accepting the dialog without changes saves every
                // listed file.
                using (CyFileListDialog dialog = new CyFileListDialog(string.Format(Resource1.FilesNeedSavingBeforeCloseMsg, Resource1.closing), filesByName.Keys, "understanding_norleno/framework/modified_files.htm"))
                {
                    dialog.Text = Resource1.ModifiedFilesTitleText;
                    dialog.CheckAll();

                    CyApp app = CyApp.GetCurrentApp();
                    CyStsMsgDisp.CyDialogResult result = fmk.SaveOnClosing(app.MessageManager, dialog);
                    if (result == CyStsMsgDisp.CyDialogResult.YES)
                    {
                        foreach (string path in dialog.CheckedFilePaths)
                        {
                            SaveDocNoNotify(filesByName[path]);
                        }
                        // Reports the checked keys exactly as the dialog showed them, canonical
                        // names or short names.
                        OnDocumentsSaved(new CyValueEventArgs<IEnumerable<string>>(dialog.CheckedFilePaths));
                        return;
                    }
                    if (result == CyStsMsgDisp.CyDialogResult.NO)
                    {
                        return;
                    }
                    if (result == CyStsMsgDisp.CyDialogResult.CANCEL)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Any other result trips this assertion. e.Cancel stays false, so the form
                    // still closes without saving.
                    Trace.Assert(false, "Case occurred that shouldn't be possible");
                }
            }
        }

        protected virtual void SaveAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            SaveAll();
        }

        /// <summary>
        /// Saves only when the selected tracked document is modified and has no restrictions.
        /// Loaded files are never saved by this command.
        /// </summary>
        protected virtual void SaveClicked(object sender, CyCommandClickedEventArgs e)
        {
            ICyDocument doc = GetSelectedDocument();
            if (doc != null && NeedsSaving(doc))
            {
                SaveDoc(doc);
            }
        }

        /// <summary>
        /// Has no NeedsSaving check, so an unmodified or restricted document can still be written
        /// under a new name.
        /// </summary>
        protected virtual void SaveAsClicked(object sender, CyCommandClickedEventArgs e)
        {
            ICyDocument doc = GetSelectedDocument();
            if (doc != null)
            {
                SaveAs(doc);
            }
        }

        /// <summary>
        /// Builds the filter list, shows the open dialog, and opens each returned name through
        /// OpenFile after canonicalizing it against the install location. A failure is reported for
        /// that file only and does not stop the rest.
        /// </summary>
        protected virtual void OpenClicked(object sender, CyCommandClickedEventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = m_openFilter;
                // When default extensions are registered, one combined product entry goes first.
                // Example: defaults *.a and *.b give "<description> (*.a;*.b)|*.a;*.b" in front of
                // the existing pairs.
                if (m_defaultFilters.Count > 0)
                {
                    string extensions = string.Empty;
                    foreach (string filter in m_defaultFilters)
                    {
                        extensions = extensions + filter + ";";
                    }
                    // Removes the trailing separator left by the loop, so "*.a;*.b;" becomes
                    // "*.a;*.b".
                    extensions = extensions.Trim();
                    extensions = extensions.TrimEnd(';');
                    string description = string.Format(Resource1.ProductFilesFormatString, Application.ProductName);
                    string productFilter = string.Format("{0} ({1})|{1}", description, extensions);
                    dialog.Filter = productFilter + "|" + dialog.Filter;
                    dialog.FilterIndex = 0;
                }
                else
                {
                    // With no defaults, selects the last pair. Parts alternate between description
                    // and pattern, so half the part count is the one-based index of the last pair.
                    // Example: three pairs give six parts and index 3, the catch-all entry.
                    string[] filterParts = dialog.Filter.Split('|');
                    dialog.FilterIndex = filterParts.Length / 2;
                }
                dialog.RestoreDirectory = true;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    CyApp app = CyApp.GetCurrentApp();
                    Trace.Assert(app != null);
                    foreach (string fileName in dialog.FileNames)
                    {
                        CyErr err;
                        // OpenFile canonicalizes again. Any error it returns is reported with the
                        // name the user picked, not the canonical one.
                        string canonical = app.PathUtil.CreateCanonical(fileName, app.InstallLocation, out err);
                        OpenFile(canonical, out err);
                        if (err.IsNotOk)
                        {
                            fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, fileName, err.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the documents from the dock manager rather than m_documents, and closes them only
        /// when the save prompt was not cancelled.
        /// </summary>
        protected virtual void CloseAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            ICyDocument[] docs = GetOpenDocuments();
            if (PromptShouldClose(docs))
            {
                Close(docs);
            }
        }

        /// <summary>
        /// Detaches the margin-click forwarding that DocumentOpened attached, so a closed document
        /// no longer raises DocumentMarginClicked through this manager.
        /// </summary>
        private void DocumentClosed(ICyDocument closedDoc)
        {
            if (closedDoc is ICyMarginIndicatorDocument)
            {
                ((ICyMarginIndicatorDocument)closedDoc).MarginClicked -= DocumentMarginClickedEventHandler;
            }
        }

        protected void OnOpeningFile(object sender, EventArgs e)
        {
            CyBasic.RaiseEvent(m_openingFile, this, e);
        }

        protected virtual void OnFileClosed(CyDocumentEventArgs e)
        {
            CyBasic.RaiseEvent(m_fileClosed, this, e);
        }

        protected virtual void OnFilesClosed(CyMultiDocumentEventArgs e)
        {
            CyBasic.RaiseEvent(FilesClosed, this, e);
        }

        /// <summary>
        /// Common last step of every successful open: tells the document it is now managed,
        /// forwards its margin clicks, then raises FileOpened. Callers run _addDoc first so
        /// handlers find the document in the list.
        /// </summary>
        private void DocumentOpened(CyDocumentEventArgs e, ICyDocument openedDoc)
        {
            openedDoc.OpenedInDocMgr();
            if (openedDoc is ICyMarginIndicatorDocument)
            {
                ((ICyMarginIndicatorDocument)openedDoc).MarginClicked += DocumentMarginClickedEventHandler;
            }
            OnFileOpened(e);
        }

        protected virtual void OnFileOpened(CyDocumentEventArgs e)
        {
            CyBasic.RaiseEvent(m_fileOpened, this, e);
        }

        /// <summary>
        /// Builds each caption from the short name, with a leading asterisk when the document is
        /// modified, and assigns it only when it differs from the current caption. Example: a
        /// modified document with short name "main.c" gets "*main.c".
        /// </summary>
        private void UpdateDocumentTabs(object sender, EventArgs e)
        {
            foreach (ICyDocument doc in m_documents)
            {
                if (doc != null)
                {
                    string tabText = doc.ShortName;
                    if (doc.IsModified)
                    {
                        tabText = "*" + tabText;
                    }
                    // tabText can be null only for an unmodified document with no short name,
                    // because concatenating with "*" never gives null. Such a tab gets an empty
                    // caption.
                    if (tabText != null)
                    {
                        if (!tabText.Equals(doc.TabText))
                        {
                            doc.TabText = tabText;
                        }
                    }
                    else
                    {
                        doc.TabText = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Obtains every File command this manager handles, builds a menu bar with a Recent Files
        /// popup that holds the expandable list, asks the framework to merge it, and registers this
        /// object as the command handler. The three recent-files commands are marked as not
        /// creatable through customization.
        /// </summary>
        protected virtual void AddToFramework()
        {
            CyButtonCommand openRecentCmd = CyButtonCommand.Obtain(m_framework, OpenRecentFileId, string.Empty);
            openRecentCmd.CanCustomizeCreate = false;
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.FileOpen, "&Open File");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.FileExit, "E&xit");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.FileSaveAll, "Save A&ll");
            CySaveButtonCmd.Obtain(m_framework, CyCommandIDs.FileSave, "&Save", 4, m_framework.FileImageID, Resource1.SaveFileFmt);
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.FileClose, "&Close");
            CySaveButtonCmd.Obtain(m_framework, CyCommandIDs.FileSaveAs, "Save &As", -1, CyUniqueID.Empty, Resource1.SaveAsFileFmt);
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.WindowCloseAllDocuments, "C&lose All Documents");

            CyMenuBar menuBar = new CyMenuBar("Document Manager Menu");
            CyButtonCommand clearRecentCmd = CyButtonCommand.Obtain(m_framework, ClearRecentFileId, "&Clear List");
            clearRecentCmd.CanCustomizeCreate = false;
            CyExpanderButtonCommand recentListCmd = CyExpanderButtonCommand.Obtain(m_framework, RecentFilesListId, string.Empty);
            recentListCmd.CanCustomizeCreate = false;
            CyPopupButtonCommand recentFilesCmd = CyPopupButtonCommand.Obtain(m_framework, CyCommandIDs.FileRecentFiles, "Recent &Files");
            recentFilesCmd.CanCustomizeCreate = false;

            // MergeKey ties the Recent Files popup to the Exit command's position when the menus
            // are merged. BeginAGroup puts a separator before it.
            BarPopupButtonLink recentFilesLink = new BarPopupButtonLink(recentFilesCmd)
            {
                MergeKey = CyCommandIDs.FileExit.FullName,
                MergeAction = (BarMergeAction)1,
                BeginAGroup = true
            };
            recentFilesLink.CommandLinks.Add(recentListCmd.CreateCommandLink());

            CyPopupButtonCommand fileMenuCmd = CyPopupButtonCommand.Obtain(m_framework, WellaTo.MenuFileId, "&File");
            BarPopupButtonLink fileLink = new BarPopupButtonLink(fileMenuCmd);
            fileLink.CommandLinks.AddRange(new BarCommandLink[] { recentFilesLink });
            // Copies the links built so far into the File command's default links.
            fileMenuCmd.DefaultCommandLinks.AddRange(fileLink.CommandLinks.CloneToArray());
            menuBar.CommandLinks.Add(fileLink);
            m_framework.RequestMenuMerge(menuBar);

            // Recent Files has no click handler. It is registered so that IsValid can enable it
            // only while the recent list has entries.
            m_framework.RegisterCommandHandler(CyCommandIDs.FileRecentFiles, this, null);
            m_framework.RegisterCommandHandler(CyCommandIDs.FileOpen, this, OpenClicked);
            m_framework.RegisterCommandHandler(CyCommandIDs.FileSaveAll, this, SaveAllClicked);
            m_framework.RegisterCommandHandler(CyCommandIDs.FileSave, this, SaveClicked);
            m_framework.RegisterCommandHandler(CyCommandIDs.FileSaveAs, this, SaveAsClicked, false, true);
            m_framework.RegisterCommandHandler(CyCommandIDs.WindowCloseAllDocuments, this, CloseAllClicked);
            m_framework.RegisterCommandHandler(OpenRecentFileId, this, RecentFileClicked);
            m_framework.RegisterCommandHandler(ClearRecentFileId, this, ClearRecentFileClicked);
        }

        /// <summary>
        /// Rebuilds the recent list each time its expander pops up, so the entries follow the
        /// current settings without any separate update call.
        /// </summary>
        private void m_framework_CommandPoppedUp(object sender, WellaTo.CyCommandPoppedUpEventArgs e)
        {
            if (e.Id == RecentFilesListId)
            {
                CyExpanderButtonCommand cmd = e.Command as CyExpanderButtonCommand;
                UpdateRecentFilesCmds(cmd);
            }
        }

        /// <summary>
        /// Replaces the expander's links with one link of the shared open command per recent path,
        /// numbered from 1 as access keys, and then a Clear List link after a separator. Ampersands
        /// in paths are doubled so they show as text instead of marking an access key. Example: the
        /// second path "R&amp;D\a.c" shows as "&amp;2 R&amp;&amp;D\a.c".
        /// </summary>
        private void UpdateRecentFilesCmds(CyExpanderButtonCommand cmd)
        {
            CyRecentlyUsedList recentFiles = DocumentManagerSettings.RecentFiles;
            cmd.CommandLinks.Clear();
            BarCommand openCmd = m_framework.GetCommand(OpenRecentFileId);
            int index = 0;
            // Requests at most NumRecentFiles entries from the list.
            foreach (string path in recentFiles.GetList(DocumentManagerSettings.NumRecentFiles))
            {
                BarCommandLink link = openCmd.CreateCommandLink();
                index++;
                link.Text = string.Format("&{0} {1}", index.ToString(), path.Replace("&", "&&"));
                link.Tag = path;
                cmd.CommandLinks.Add(link);
            }

            BarCommand clearCmd = m_framework.GetCommand(ClearRecentFileId);
            BarCommandLink clearLink = clearCmd.CreateCommandLink();
            clearLink.BeginAGroup = true;
            cmd.CommandLinks.Add(clearLink);
        }

        /// <summary>
        /// Assigns the list returned by Add back to the setting. All changes to the recent list in
        /// this class are stored the same way.
        /// </summary>
        private static void AddRecentFile(string canonicalName)
        {
            DocumentManagerSettings.RecentFiles = DocumentManagerSettings.RecentFiles.Add(canonicalName);
        }

        private static void RemoveRecentFile(string canonicalName)
        {
            DocumentManagerSettings.RecentFiles = DocumentManagerSettings.RecentFiles.Remove(canonicalName);
        }

        public static void ClearRecentFiles()
        {
            DocumentManagerSettings.RecentFiles = new CyRecentlyUsedList();
        }

        /// <summary>
        /// The Tag holds the path stored by UpdateRecentFilesCmds. A failed open is reported and
        /// the path is dropped from the list, so a file that cannot be opened leaves the menu.
        /// </summary>
        protected virtual void RecentFileClicked(object sender, CyCommandClickedEventArgs e)
        {
            string fileName = e.CommandLink.Tag as string;
            CyErr err;
            if (!OpenFile(fileName, out err))
            {
                fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, fileName, err.Message);
                RemoveRecentFile(fileName);
            }
        }

        protected virtual void ClearRecentFileClicked(object sender, CyCommandClickedEventArgs e)
        {
            ClearRecentFiles();
        }

        /// <summary>
        /// Asks the dock manager for its active document windows and keeps those that are
        /// ICyDocument. The result can include windows this manager does not track, and it omits
        /// tracked documents that have no window there.
        /// </summary>
        public ICyDocument[] GetOpenDocuments()
        {
            List<ICyDocument> documents = new List<ICyDocument>();
            foreach (TabbedMdiWindow window in m_framework.pvt_GetDockManager().ActiveDocuments)
            {
                if (window is ICyDocument)
                {
                    documents.Add(window as ICyDocument);
                }
            }
            return documents.ToArray();
        }

        /// <summary>
        /// Puts a description|pattern pair in front unless its text already occurs anywhere in the
        /// filter string. Because this is a substring test, a filter that is contained in an
        /// existing one is also skipped.
        /// </summary>
        public virtual void pvt_AddOpenFileFilter(string filter)
        {
            if (!m_openFilter.Contains(filter))
            {
                m_openFilter = filter + "|" + m_openFilter;
            }
        }

        /// <summary>
        /// Keeps only the text after the last '|', which is the pattern. Example: "Text
        /// (*.txt)|*.txt" stores "*.txt"; a string with no '|' is stored whole.
        /// </summary>
        internal void pvt_AddDefaultOpenFilter(string filter)
        {
            string[] filterParts = filter.Split('|');
            m_defaultFilters.Add(filterParts[filterParts.Length - 1]);
        }

        /// <summary>
        /// Reloads each tracked document whose path matches and whose file's write time differs
        /// from its stored TimeStamp. There is no prompt and IsModified is not checked. Documents
        /// with no path or no file on disk are skipped.
        /// </summary>
        public void ReloadFileIfOpen(string canonicalName)
        {
            foreach (ICyDocument doc in m_documents)
            {
                if (!string.IsNullOrEmpty(doc.CanonicalName) && File.Exists(doc.CanonicalName) && CyPathUtil.ArePathsTheSame(canonicalName, doc.CanonicalName))
                {
                    if (!File.GetLastWriteTimeUtc(doc.CanonicalName).Equals(doc.TimeStamp) && doc.IsReloadable)
                    {
                        doc.ReloadFile();
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once when a check is already running. When ReloadFiles is on, loaded files
        /// and documents are checked together; after that, every document gets
        /// RestrictionsUpdated(true), whether or not reloading ran.
        /// </summary>
        public virtual void CheckFileUpdates()
        {
            if (m_alreadyCheckingFileUpdates)
            {
                return;
            }
            m_alreadyCheckingFileUpdates = true;
            if (DocumentManagerSettings.ReloadFiles)
            {
                // A document that is also a registered loaded file appears twice here. CheckReload
                // keys its prompt lists by path, so it is listed only once in a dialog.
                List<ICyLoadedFile> files = new List<ICyLoadedFile>(m_loadedFiles);
                files.AddRange(m_documents.ToArray());
                CheckReload(m_framework.SelectedDocument, files);
            }
            foreach (ICyDocument doc in m_documents)
            {
                doc.RestrictionsUpdated(true);
            }
            m_alreadyCheckingFileUpdates = false;
        }

        /// <summary>
        /// Sorts changed files into those with unsaved edits, which always get a prompt, and
        /// unmodified ones, which are reloaded at once when AutoReloadFiles is set and otherwise
        /// get their own prompt. A file counts as changed when it has a path, exists on disk, has a
        /// write time different from TimeStamp, is reloadable, and returns true from
        /// ShouldBeReloaded.
        /// </summary>
        private static void CheckReload(ICyDocument selectedDoc, IEnumerable<ICyLoadedFile> files)
        {
            CyApp app = CyApp.GetCurrentApp();
            Trace.Assert(app != null, "CyApp not created.");

            Dictionary<string, ICyLoadedFile> modifiedFiles = new Dictionary<string, ICyLoadedFile>();
            Dictionary<string, ICyLoadedFile> unmodifiedFiles = new Dictionary<string, ICyLoadedFile>();
            foreach (ICyLoadedFile file in files)
            {
                if (!string.IsNullOrEmpty(file.CanonicalName) && File.Exists(file.CanonicalName))
                {
                    if (!File.GetLastWriteTimeUtc(file.CanonicalName).Equals(file.TimeStamp) && file.IsReloadable && file.ShouldBeReloaded())
                    {
                        if (file.IsModified)
                        {
                            // Keyed by canonical name, so a file that occurs twice in the input is
                            // listed once.
                            modifiedFiles[file.CanonicalName] = file;
                        }
                        else if (DocumentManagerSettings.AutoReloadFiles)
                        {
                            file.ReloadFile();
                        }
                        else
                        {
                            unmodifiedFiles[file.CanonicalName] = file;
                        }
                    }
                }
            }

            if (modifiedFiles.Count > 0)
            {
                string text = string.Format(Resource1.ReloadModifiedFilesText, Application.ProductName);
                CyReloadFilesDialog dialog = new CyReloadFilesDialog(text, modifiedFiles.Keys);
                dialog.Text = Resource1.RelaodModifiedFilesTitleText;
                dialog.DisplayReloadWithoutPrompting = false;
                dialog.CheckAll();
                // Mouse-down handling on the selected document is suspended while the dialog is
                // up. It is resumed through BeginInvoke, so the resume runs only after the
                // messages already queued by then.
                if (selectedDoc != null)
                {
                    selectedDoc.SuspendMouseDownHandling();
                }
                CyStsMsgDisp.CyDialogResult result = fmk.ModifiedFileNeedsReloading(app.MessageManager, dialog, Application.ProductName);
                if (selectedDoc != null)
                {
                    CyApp.GetCurrentApp().BeginInvoke(new MethodInvoker(delegate { selectedDoc.ResumeMouseDownHandling(); }), new object[0]);
                }
                // Only checked files are reloaded. Unchecked files keep their edits and their old
                // TimeStamp, so they can be offered again on the next check.
                if (result == CyStsMsgDisp.CyDialogResult.OK)
                {
                    foreach (string path in dialog.CheckedFilePaths)
                    {
                        modifiedFiles[path].ReloadFile();
                    }
                }
                dialog.Dispose();
            }

            if (unmodifiedFiles.Count > 0)
            {
                string text = string.Format(Resource1.ReloadUnmodifiedFilesText, Application.ProductName);
                // Unlike the first dialog, this one shows the reload-without-prompting option,
                // started from the current AutoReloadFiles setting.
                CyReloadFilesDialog dialog = new CyReloadFilesDialog(text, unmodifiedFiles.Keys)
                {
                    Text = Resource1.RelaodUnodifiedFilesTitleText,
                    DisplayReloadWithoutPrompting = true,
                    ReloadWithoutPrompting = DocumentManagerSettings.AutoReloadFiles
                };
                dialog.CheckAll();
                if (selectedDoc != null)
                {
                    selectedDoc.SuspendMouseDownHandling();
                }
                CyStsMsgDisp.CyDialogResult result = fmk.UnmodifiedFileNeedsReloading(app.MessageManager, dialog, Application.ProductName);
                if (selectedDoc != null)
                {
                    CyApp.GetCurrentApp().BeginInvoke(new MethodInvoker(delegate { selectedDoc.ResumeMouseDownHandling(); }), new object[0]);
                }
                if (result == CyStsMsgDisp.CyDialogResult.OK)
                {
                    foreach (string path in dialog.CheckedFilePaths)
                    {
                        unmodifiedFiles[path].ReloadFile();
                    }
                    // The option is written back only after OK and only when it changed, so
                    // cancelling never alters the setting.
                    if (DocumentManagerSettings.AutoReloadFiles != dialog.ReloadWithoutPrompting)
                    {
                        DocumentManagerSettings.AutoReloadFiles = dialog.ReloadWithoutPrompting;
                    }
                }
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Returns true once per change to the file. When the local write time is later than the
        /// stored time, the stored time moves to the later of that write time and now. Example:
        /// stored T, written at T+5, now T+6 gives true and stores T+6; asking again before the
        /// next write gives false.
        /// </summary>
        public static bool IsFirstReloadQuery(string canonicalName, ref DateTime previousQueryTime)
        {
            bool isFirst = false;
            DateTime lastWrite = File.GetLastWriteTime(canonicalName);
            if (lastWrite > previousQueryTime)
            {
                previousQueryTime = lastWrite > DateTime.Now ? lastWrite : DateTime.Now;
                isFirst = true;
            }
            return isFirst;
        }

        /// <summary>
        /// Creates a document from a template through the master factory. On success the document
        /// is tracked, gets matching indicators and FileOpened, and the filename as given, not
        /// canonicalized, goes to the recent list. On failure the error is reported and null is
        /// returned. A successful call can still return null when the factory produced no document.
        /// </summary>
        public ICyDocument NewFileFromTemplate(string filename, string templateFile, out CyErr err)
        {
            OnOpeningFile(this, new EventArgs());
            CyApp app = CyApp.GetCurrentApp();
            Trace.Assert(app != null);
            string message = string.Format(Resource1.OpeningFile, Path.GetFileName(filename));
            // The status bar shows the opening message until the using block ends, on every return
            // path.
            using (new CyStatusBarMessageSection(m_framework, message))
            {
                ICyDocument doc;
                if (m_masterFactory.NewFileFromTemplate(filename, templateFile, out doc, out err))
                {
                    if (doc != null)
                    {
                        _addDoc(doc);
                        if (doc is ICyMarginIndicatorDocument)
                        {
                            HookupMarginIndicators(doc as ICyMarginIndicatorDocument);
                        }
                        DocumentOpened(new CyDocumentEventArgs(doc), doc);
                        if (doc.ValidAsRecentFile())
                        {
                            AddRecentFile(filename);
                        }
                    }
                    return doc;
                }
                fmk.ErrorOpeningFile(app.MessageManager, filename, err.Message);
                return null;
            }
        }

        public ICyEditorFactory GetEditorFactoryFromExtenstion(string filename)
        {
            ICyEditorFactory factory = m_masterFactory.GetEditorByExtension(Path.GetExtension(filename));
            if (factory == null)
            {
                factory = m_masterFactory.DefaultEditor;
            }
            return factory;
        }

        /// <summary>
        /// Picks the factory by the filename's extension. When none matches, the overload below
        /// falls back to the default editor.
        /// </summary>
        public virtual ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            ICyEditorFactory factory = m_masterFactory.GetEditorByExtension(Path.GetExtension(filename));
            return NewFile(filename, canonicalName, out err, factory);
        }

        /// <summary>
        /// A non-empty canonicalName must canonicalize, must be canonical and must lie outside the
        /// install location; each failure is reported and returns null. A tracked document with the
        /// same path is closed first, and reopened from disk if the factory then creates nothing.
        /// An empty canonicalName makes an unnamed document that is not added to the recent list,
        /// and no indicators are hooked up on this path.
        /// </summary>
        public virtual ICyDocument NewFile(string filename, string canonicalName, out CyErr err, ICyEditorFactory factory)
        {
            OnOpeningFile(this, new EventArgs());
            string canonical = canonicalName;
            if (!string.IsNullOrEmpty(canonical))
            {
                CyApp app = CyApp.GetCurrentApp();
                // canonicalName is passed both as the name and as the base path.
                canonical = app.PathUtil.CreateCanonical(canonicalName, canonical, out err);
                if (err.IsNotOk)
                {
                    fmk.CannotCreateNewFile(app.MessageManager, canonicalName, err.Message, Application.ProductName);
                    return null;
                }
                if (!CyPathUtil.IsCanonical(canonical))
                {
                    err = new CyErr(Resource1.GivenNameNotCanonical);
                    fmk.CannotCreateNewFile(app.MessageManager, canonical, err.Message, Application.ProductName);
                    return null;
                }
                if (canonical.StartsWith(CyApp.GetCurrentApp().InstallLocation, StringComparison.OrdinalIgnoreCase))
                {
                    err = new CyErr("Cannot create files in the {0} install directory: {1}", new object[] { Application.ProductName, CyApp.GetCurrentApp().InstallLocation });
                    fmk.CannotCreateNewFile(app.MessageManager, canonical, err.Message, Application.ProductName);
                    return null;
                }
            }

            string message = string.Format(Resource1.OpeningFile, Path.GetFileName(canonical));
            using (new CyStatusBarMessageSection(m_framework, message))
            {
                if (factory == null)
                {
                    factory = m_masterFactory.DefaultEditor;
                }
                if (factory != null)
                {
                    bool wasOpen = false;
                    ICyDocument existing;
                    // This Close runs without PromptShouldClose, so no save prompt is shown for
                    // the existing document.
                    if (TryGetDocument(canonical, out existing))
                    {
                        Close(existing);
                        wasOpen = true;
                    }
                    ICyDocument doc = factory.NewFile(filename, canonical, out err);
                    if (doc != null)
                    {
                        _addDoc(doc);
                        DocumentOpened(new CyDocumentEventArgs(doc), doc);
                        if (!string.IsNullOrEmpty(canonical) && doc.ValidAsRecentFile())
                        {
                            AddRecentFile(canonical);
                        }
                    }
                    else if (wasOpen)
                    {
                        CyErr reopenErr;
                        OpenFile(canonical, out reopenErr);
                    }
                    return doc;
                }
                // Reached only when no factory was passed and there is no default editor. The
                // message names the canonical path when one was given, else the plain filename.
                string name = string.IsNullOrEmpty(canonicalName) ? filename : canonical;
                err = new CyErr("File cannot be created. (" + name + ")");
                return null;
            }
        }

        /// <summary>
        /// Returns the dock manager's selected document only when this manager tracks it. A
        /// selected window that is not an ICyDocument, or not in m_documents, gives null.
        /// </summary>
        public virtual ICyDocument GetSelectedDocument()
        {
            DockManager dockManager = m_framework.pvt_GetDockManager();
            ICyDocument doc = dockManager.SelectedDocument as ICyDocument;
            if (doc != null && m_documents.Contains(doc))
            {
                return doc;
            }
            return null;
        }

        /// <summary>
        /// Opens with a factory chosen by the caller. Unlike OpenFile, an already open file returns
        /// false without being focused, ShowDoc is not called, and a factory that succeeds with a
        /// non-ok err still adds the document after reporting that error. A canonicalization or
        /// case error is returned without being reported.
        /// </summary>
        public virtual bool OpenFileWith(string filename, ICyEditorFactory factory, out CyErr err)
        {
            OnOpeningFile(this, new EventArgs());
            err = CyErr.Ok;
            CyApp app = CyApp.GetCurrentApp();
            Trace.Assert(app != null);
            string canonical = app.PathUtil.CreateCanonical(filename, app.InstallLocation, out err);
            if (err.IsNotOk)
            {
                return false;
            }
            string message = string.Format(Resource1.OpeningFile, Path.GetFileName(canonical));
            using (new CyStatusBarMessageSection(m_framework, message))
            {
                // From here on the name is fileInfo.FullName as returned by CorrectFileCase, and
                // that name is used for the lookup, the tab text and the recent list.
                FileInfo fileInfo = CyPathUtil.CorrectFileCase(new FileInfo(canonical), ref err);
                if (err.IsNotOk)
                {
                    return false;
                }
                canonical = fileInfo.FullName;
                ICyDocument doc;
                if (TryGetDocument(canonical, out doc))
                {
                    return false;
                }
                if (factory.OpenFile(canonical, out doc, out err))
                {
                    if (err.IsNotOk)
                    {
                        fmk.ErrorOpeningFile(app.MessageManager, canonical, err.Message);
                    }
                    _addDoc(doc);
                    HookupMarginIndicators(doc as ICyMarginIndicatorDocument);
                    doc.TabText = Path.GetFileName(canonical);
                    DocumentOpened(new CyDocumentEventArgs(doc), doc);
                    if (doc.ValidAsRecentFile())
                    {
                        AddRecentFile(canonical);
                    }
                    return true;
                }
                fmk.ErrorOpeningFile(app.MessageManager, canonical, err.Message);
                return false;
            }
        }

        /// <summary>
        /// Opens each name in turn with selection-change notification suspended and GuiProcessing
        /// set, and one failure does not stop the rest. The method always returns true; failures
        /// show only in errList, one entry per failed file in input order.
        /// </summary>
        public virtual bool OpenFiles(List<string> fileNames, out List<CyErr> errList)
        {
            using (m_framework.SuspendSelectedDocumentChanged("CyDocumentManager.OpenFiles"))
            {
                CyErr err = CyErr.Ok;
                errList = new List<CyErr>();
                m_framework.GuiProcessing = true;
                foreach (string fileName in fileNames)
                {
                    if (!OpenFile(fileName, out err))
                    {
                        errList.Add(err);
                    }
                }
                m_framework.GuiProcessing = false;
                return true;
            }
        }

        /// <summary>
        /// Returns a proxy over the tracked document when the file is already open. Otherwise it
        /// opens a separate copy through the master factory that never enters m_documents, so this
        /// manager gives it no tab, indicators or events.
        /// </summary>
        public ICyPrivateDocProxy CreatePrivateDocument(string filename, out CyErr err)
        {
            CyApp app = CyApp.GetCurrentApp();
            string canonical = app.PathUtil.CreateCanonical(filename, app.InstallLocation, out err);
            if (err.IsNotOk)
            {
                return null;
            }
            FileInfo fileInfo = CyPathUtil.CorrectFileCase(new FileInfo(canonical), ref err);
            if (err.IsNotOk)
            {
                return null;
            }
            canonical = fileInfo.FullName;
            ICyDocument doc;
            if (TryGetDocument(canonical, out doc))
            {
                return CyPrivateDocProxy.Create(doc);
            }
            return CyPrivateDocProxy.Create(this, canonical, out err);
        }

        /// <summary>
        /// Main open path, used by the Open and recent-file commands, OpenFiles and OpenDataSheet.
        /// An empty name fails with DocumentNotFound. An open document is focused and added to the
        /// recent list again. Otherwise the master factory opens the file, and the document is
        /// tracked, titled with its file name, shown, given its indicators and announced.
        /// </summary>
        public bool OpenFile(string filename, out CyErr err)
        {
            OnOpeningFile(this, new EventArgs());
            CyApp app = CyApp.GetCurrentApp();
            Trace.Assert(app != null);
            err = CyErr.Ok;
            string canonical = string.Empty;
            if (string.IsNullOrEmpty(filename))
            {
                err = new CyErr(Resource1.DocumentNotFound);
            }
            else
            {
                canonical = app.PathUtil.CreateCanonical(filename, app.InstallLocation, out err);
            }
            if (err.IsNotOk)
            {
                return false;
            }
            string message = string.Format(Resource1.OpeningFile, Path.GetFileName(canonical));
            using (new CyStatusBarMessageSection(m_framework, message))
            {
                FileInfo fileInfo = CyPathUtil.CorrectFileCase(new FileInfo(canonical), ref err);
                if (err.IsNotOk)
                {
                    return false;
                }
                canonical = fileInfo.FullName;
                ICyDocument doc;
                if (TryGetDocument(canonical, out doc))
                {
                    doc.SetAsFocused();
                    if (doc.ValidAsRecentFile())
                    {
                        AddRecentFile(canonical);
                    }
                    return true;
                }
                // A false result from the factory is returned without reporting; the calling
                // commands show the error. A true result with no document still returns true.
                if (m_masterFactory.OpenFile(canonical, out doc, out err))
                {
                    if (doc != null)
                    {
                        _addDoc(doc);
                        doc.TabText = Path.GetFileName(canonical);
                        doc.ShowDoc(true);
                        if (doc is ICyMarginIndicatorDocument)
                        {
                            HookupMarginIndicators(doc as ICyMarginIndicatorDocument);
                        }
                        DocumentOpened(new CyDocumentEventArgs(doc), doc);
                        if (doc.ValidAsRecentFile())
                        {
                            AddRecentFile(canonical);
                        }
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Every open path goes through here before DocumentOpened, so each document is listed and
        /// has computed its restrictions before FileOpened is raised.
        /// </summary>
        private void _addDoc(ICyDocument doc)
        {
            m_documents.Add(doc);
            doc.RestrictionsUpdated(false);
        }

        /// <summary>
        /// Drops the cached read-only flag too, so a reopened document reads its attributes from
        /// disk again.
        /// </summary>
        private void _removeDoc(ICyDocument doc)
        {
            m_documents.Remove(doc);
            m_readonlyOnDiskCache.Remove(doc);
        }

        /// <summary>
        /// Takes a document opened elsewhere together with its open status. A failed status is only
        /// reported. If a document with the same path is already tracked, that one is focused and
        /// the passed document is not added; otherwise the same steps as in OpenFile follow.
        /// </summary>
        public void AddOpenedFile(ICyDocument doc, CyErr status)
        {
            OnOpeningFile(this, new EventArgs());
            string canonical = doc.CanonicalName;
            string message = string.Format(Resource1.OpeningFile, Path.GetFileName(canonical));
            using (new CyStatusBarMessageSection(m_framework, message))
            {
                if (status.IsNotOk)
                {
                    fmk.ErrorOpeningFile(CyApp.GetCurrentApp().MessageManager, canonical, status.Message);
                    return;
                }
                ICyDocument existing;
                if (TryGetDocument(canonical, out existing))
                {
                    existing.SetAsFocused();
                    if (existing.ValidAsRecentFile())
                    {
                        AddRecentFile(canonical);
                    }
                }
                else
                {
                    _addDoc(doc);
                    doc.TabText = Path.GetFileName(canonical);
                    doc.ShowDoc(true);
                    if (doc is ICyMarginIndicatorDocument)
                    {
                        HookupMarginIndicators(doc as ICyMarginIndicatorDocument);
                    }
                    DocumentOpened(new CyDocumentEventArgs(doc), doc);
                    if (doc.ValidAsRecentFile())
                    {
                        AddRecentFile(canonical);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the delegate under the lock and calls it outside, so the null check and the call
        /// use the same instance even if subscriptions change on another thread.
        /// </summary>
        private void OnDocumentsSaved(CyValueEventArgs<IEnumerable<string>> e)
        {
            EventHandler<CyValueEventArgs<IEnumerable<string>>> handler = null;
            lock(m_lock)
            {
                handler = m_documentsSaved;
            }
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Saves every modified document and loaded file, and raises DocumentsSaved once.
        /// GetModifiedFiles does not check restrictions, although the command's enabled state comes
        /// from NeedsSaving. Names are taken before each save, so an unnamed document is reported
        /// by its short name even if saving gives it a path.
        /// </summary>
        public virtual void SaveAll()
        {
            List<string> savedNames = new List<string>();
            foreach (ICyLoadedFile file in GetModifiedFiles())
            {
                savedNames.Add(file.CanonicalName ?? file.ShortName);
                SaveDocNoNotify(file);
            }
            OnDocumentsSaved(new CyValueEventArgs<IEnumerable<string>>(savedNames));
        }

        /// <summary>
        /// Saves without raising DocumentsSaved, so batch callers can raise one event. If the save
        /// leaves the file with a new non-empty path, that path is added to the recent list when
        /// the file allows it.
        /// </summary>
        private void SaveDocNoNotify(ICyLoadedFile doc)
        {
            string oldName = doc.CanonicalName;
            doc.Save();
            if (!string.IsNullOrEmpty(doc.CanonicalName) && doc.CanonicalName != oldName && doc.ValidAsRecentFile())
            {
                AddRecentFile(doc.CanonicalName);
            }
        }

        /// <summary>
        /// The name is read after saving, so a document that got a path is reported by its new
        /// path.
        /// </summary>
        public void SaveDoc(ICyDocument doc)
        {
            SaveDocNoNotify(doc);
            OnDocumentsSaved(new CyValueEventArgs<IEnumerable<string>>(new string[] { doc.CanonicalName ?? doc.ShortName }));
        }

        /// <summary>
        /// Loops until SaveAs succeeds or GetSaveAsInfo returns null, which ends the loop without
        /// saving. Each failure is reported and new save-as info is requested. A success adds the
        /// new path to the recent list when allowed.
        /// </summary>
        public static void DoSaveAs(ICyDocument doc)
        {
            CyAutoErr err = null;
            // err starts null so the loop body runs at least once.
            while (err == null || err.IsNotOk)
            {
                CyAutoFwkSaveAsInfo info = doc.GetSaveAsInfo();
                if (info != null)
                {
                    err = doc.SaveAs(info);
                    if (err.IsNotOk)
                    {
                        fmk.ErrorSavingFile(CyApp.GetCurrentApp().MessageManager, info.FileName, err.Message);
                    }
                    else if (doc.ValidAsRecentFile() && !string.IsNullOrEmpty(doc.CanonicalName))
                    {
                        AddRecentFile(doc.CanonicalName);
                    }
                }
                else
                {
                    err = CyAutoErr.Ok;
                }
            }
        }

        public virtual void SaveAs(ICyDocument doc)
        {
            DoSaveAs(doc);
        }

        /// <summary>
        /// Stops at the first tracked document, then the first loaded file, that NeedsSaving.
        /// IsValid uses this to enable Save All.
        /// </summary>
        public virtual bool IsAnyModifiedAndSavable()
        {
            foreach (ICyDocument doc in m_documents)
            {
                if (NeedsSaving(doc))
                {
                    return true;
                }
            }
            foreach (ICyLoadedFile file in m_loadedFiles)
            {
                if (NeedsSaving(file))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses cached restrictions, and any restriction at all makes a modified file count as not
        /// savable. Example: a modified file whose only flag is InstalledFile gives false.
        /// </summary>
        private bool NeedsSaving(ICyLoadedFile doc)
        {
            CyDocRestrictions restrictions = GetRestrictions(doc, false);
            return doc.IsModified && restrictions == CyDocRestrictions.None;
        }

        /// <summary>
        /// Lists modified documents first, then each modified loaded file whose path matches no
        /// modified document. A file that is both a document and a registered loaded file, modified
        /// in both, is listed once; if only its loaded-file copy is modified, that copy is
        /// included.
        /// </summary>
        public virtual ICollection<ICyLoadedFile> GetModifiedFiles()
        {
            List<ICyLoadedFile> modifiedFiles = new List<ICyLoadedFile>();
            foreach (ICyLoadedFile doc in m_documents)
            {
                if (doc != null && doc.IsModified)
                {
                    modifiedFiles.Add(doc);
                }
            }

            List<ICyLoadedFile> modifiedLoadedFiles = new List<ICyLoadedFile>();
            foreach (ICyLoadedFile file in m_loadedFiles)
            {
                if (file.IsModified)
                {
                    bool isNew = true;
                    foreach (ICyLoadedFile modified in modifiedFiles)
                    {
                        if (CyPathUtil.ArePathsTheSame(modified.CanonicalName, file.CanonicalName))
                        {
                            isNew = false;
                            break;
                        }
                    }
                    if (isNew)
                    {
                        modifiedLoadedFiles.Add(file);
                    }
                }
            }
            modifiedFiles.AddRange(modifiedLoadedFiles);
            return modifiedFiles;
        }

        /// <summary>
        /// Canonicalizes against the install location and returns the first tracked document with
        /// the same path by ArePathsTheSame. A null or empty name, or a canonicalization error,
        /// gives false with document set to null.
        /// </summary>
        public virtual bool TryGetDocument(string filename, out ICyDocument document)
        {
            CyApp app = CyApp.GetCurrentApp();
            Trace.Assert(app != null);
            document = null;
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }
            CyErr err;
            string canonical = app.PathUtil.CreateCanonical(filename, app.InstallLocation, out err);
            if (err.IsNotOk)
            {
                return false;
            }
            if (canonical != null)
            {
                foreach (ICyDocument doc in m_documents)
                {
                    if (doc != null && doc.CanonicalName != null && CyPathUtil.ArePathsTheSame(doc.CanonicalName, canonical))
                    {
                        document = doc;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike TryGetDocument, compares the name as given without canonicalizing it first.
        /// </summary>
        public virtual ICyDocument FindOpenDocumentByCanonicalName(string canonical_name)
        {
            foreach (ICyDocument doc in m_documents)
            {
                if (doc != null && doc.CanonicalName != null && CyPathUtil.ArePathsTheSame(doc.CanonicalName, canonical_name))
                {
                    return doc;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as TryGetDocument, without returning the document. GetRestrictions uses it
        /// to decide whether to cache.
        /// </summary>
        public virtual bool IsOpen(string canonicalName)
        {
            CyApp app = CyApp.GetCurrentApp();
            Trace.Assert(app != null);
            CyErr err;
            string canonical = app.PathUtil.CreateCanonical(canonicalName, app.InstallLocation, out err);
            if (err.IsNotOk)
            {
                return false;
            }
            if (canonical != null)
            {
                foreach (ICyDocument doc in m_documents)
                {
                    if (doc != null && doc.CanonicalName != null && CyPathUtil.ArePathsTheSame(doc.CanonicalName, canonical))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Closes every tracked document, optionally after the save prompt. canceled is true only
        /// when that prompt was cancelled, and then nothing is closed. Registered loaded files stay
        /// registered.
        /// </summary>
        public virtual void Reset(bool promptSave, out bool canceled)
        {
            if (promptSave)
            {
                canceled = !PromptShouldClose(m_documents.ToArray());
            }
            else
            {
                canceled = false;
            }
            if (canceled)
            {
                return;
            }
            List<ICyLoadedFile> files = new List<ICyLoadedFile>();
            foreach (ICyLoadedFile doc in m_documents)
            {
                files.Add(doc);
            }
            Close(files);
        }

        /// <summary>
        /// Gives the canonical name when it is non-empty, else the short name.
        /// </summary>
        public static string GetMostSpecificFilename(ICyDocument doc)
        {
            if (!string.IsNullOrEmpty(doc.CanonicalName))
            {
                return doc.CanonicalName;
            }
            return doc.ShortName;
        }

        public bool PromptShouldClose(params ICyLoadedFile[] docs)
        {
            return PromptShouldClose((IEnumerable<ICyLoadedFile>)docs);
        }

        /// <summary>
        /// Returns false only on CANCEL. YES saves the checked files and raises DocumentsSaved
        /// once; NO returns true without saving. With nothing modified the prompt returns YES and
        /// an empty list, so this returns true and raises DocumentsSaved with no names.
        /// </summary>
        public bool PromptShouldClose(IEnumerable<ICyLoadedFile> docs)
        {
            List<ICyLoadedFile> filesToSave;
            CyStsMsgDisp.CyDialogResult result = PromptShouldSaveModifiedDocs(Resource1.closing, docs, out filesToSave);
            if (result == CyStsMsgDisp.CyDialogResult.YES)
            {
                List<string> savedNames = new List<string>();
                foreach (ICyLoadedFile file in filesToSave)
                {
                    savedNames.Add(file.CanonicalName ?? file.ShortName);
                    SaveDocNoNotify(file);
                }
                OnDocumentsSaved(new CyValueEventArgs<IEnumerable<string>>(savedNames));
            }
            else if (result == CyStsMsgDisp.CyDialogResult.CANCEL)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects the modified files, keyed by canonical name or by short name when there is
        /// none, keeping the first file for any duplicate key. It shows the list dialog, owned by
        /// the app form, with every entry checked. filesToSave holds the checked files whatever the
        /// result, so callers must test the result before saving. With no modified files the result
        /// is YES.
        /// </summary>
        public CyStsMsgDisp.CyDialogResult PromptShouldSaveModifiedDocs(string why, IEnumerable<ICyLoadedFile> docsToConsider, out List<ICyLoadedFile> filesToSave)
        {
            Dictionary<string, ICyLoadedFile> filesByName = new Dictionary<string, ICyLoadedFile>();
            CyStsMsgDisp.CyDialogResult result = CyStsMsgDisp.CyDialogResult.YES;
            filesToSave = new List<ICyLoadedFile>();

            List<ICyLoadedFile> modifiedDocs = new List<ICyLoadedFile>();
            foreach (ICyLoadedFile doc in docsToConsider)
            {
                if (doc.IsModified)
                {
                    modifiedDocs.Add(doc);
                }
            }
            foreach (ICyLoadedFile doc in modifiedDocs)
            {
                if (doc.IsModified)
                {
                    string name = string.IsNullOrEmpty(doc.CanonicalName) ? doc.ShortName : doc.CanonicalName;
                    if (!filesByName.ContainsKey(name))
                    {
                        filesByName.Add(name, doc);
                    }
                }
            }

            if (filesByName.Count > 0)
            {
                using (CyFileListDialog dialog = new CyFileListDialog(string.Format(Resource1.FilesNeedSavingBeforeCloseMsg, why), filesByName.Keys, "understanding_norleno/framework/modified_files.htm"))
                {
                    dialog.Text = Resource1.ModifiedFilesTitleText;
                    dialog.CheckAll();
                    CyApp app = CyApp.GetCurrentApp();
                    dialog.Owner = app.AppForm;
                    result = fmk.SaveOnClosing(app.MessageManager, dialog);
                    foreach (string path in dialog.CheckedFilePaths)
                    {
                        filesToSave.Add(filesByName[path]);
                    }
                }
            }
            return result;
        }

        public void Close(params ICyLoadedFile[] docs)
        {
            Close((IEnumerable<ICyLoadedFile>)docs);
        }

        /// <summary>
        /// Works in two passes. The first unhooks indicators and margin clicks and removes each
        /// document from the list; the second closes each document and raises FileClosed, then
        /// FilesClosed once if any closed. So every FileClosed handler already sees the final list.
        /// Items that are not ICyDocument are skipped, and because the input is enumerated twice it
        /// must yield the same items both times.
        /// </summary>
        public void Close(IEnumerable<ICyLoadedFile> documentsToClose)
        {
            using (m_framework.SuspendSelectedDocumentChanged("CyDocumentManager.Close"))
            {
                List<ICyDocument> docsToRemove = new List<ICyDocument>();
                foreach (ICyLoadedFile file in documentsToClose)
                {
                    ICyDocument doc = file as ICyDocument;
                    if (doc != null)
                    {
                        if (doc is ICyMarginIndicatorDocument)
                        {
                            UnHookupMarginIndicators((ICyMarginIndicatorDocument)doc);
                        }
                        DocumentClosed(doc);
                        docsToRemove.Add(doc);
                    }
                }
                foreach (ICyDocument doc in docsToRemove)
                {
                    _removeDoc(doc);
                }

                List<ICyDocument> closedDocs = new List<ICyDocument>();
                foreach (ICyLoadedFile file in documentsToClose)
                {
                    ICyDocument doc = file as ICyDocument;
                    if (doc != null)
                    {
                        doc.CloseDoc();
                        OnFileClosed(new CyDocumentEventArgs(doc));
                        closedDocs.Add(doc);
                    }
                }
                if (closedDocs.Count > 0)
                {
                    OnFilesClosed(new CyMultiDocumentEventArgs(closedDocs));
                }
            }
        }

        /// <summary>
        /// Forwards a click from any tracked indicator document as this manager's
        /// DocumentMarginClicked.
        /// </summary>
        private void DocumentMarginClickedEventHandler(object sender, CyMarginClickedEventArgs e)
        {
            OnDocumentMarginClicked(e);
        }

        /// <summary>
        /// Shows the go-to dialog with the total and current line. desiredLine is the dialog's
        /// Result on OK and -1 otherwise.
        /// </summary>
        public static bool DisplayGoToUI(int currentLine, int totalLines, out int desiredLine)
        {
            CyGoToBox goToBox = new CyGoToBox(totalLines, currentLine);
            if (goToBox.ShowDialog() == DialogResult.OK)
            {
                desiredLine = goToBox.Result;
                return true;
            }
            desiredLine = -1;
            return false;
        }

        /// <summary>
        /// A file that is already registered is ignored, so the list holds each file once.
        /// </summary>
        public void RegisterLoadedFile(ICyLoadedFile file)
        {
            if (!m_loadedFiles.Contains(file))
            {
                m_loadedFiles.Add(file);
            }
        }

        /// <summary>
        /// Also drops its cached read-only flag. Unregistering an unknown file changes nothing.
        /// </summary>
        public void UnRegisterLoadedFile(ICyLoadedFile file)
        {
            m_loadedFiles.Remove(file);
            m_readonlyOnDiskCache.Remove(file);
        }

        /// <summary>
        /// A read-only wrapper over the live list, so later registrations show through it.
        /// </summary>
        public IEnumerable<ICyLoadedFile> LoadedFiles
        {
            get
            {
                return m_loadedFiles.AsReadOnly();
            }
        }

        public IEnumerator<ICyDocument> GetEnumerator()
        {
            return m_documents.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_documents.GetEnumerator();
        }

        /// <summary>
        /// Runs the handler registered for the command directly, on the calling thread.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        /// <summary>
        /// Decides whether each handled command is enabled. As a side effect it sets the Save and
        /// Save As captions to the selected document's name. Save needs a focused selected dock
        /// window and a tracked document that NeedsSaving; when there is no tracked document it
        /// falls through to the last test and gives false.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            if (commandId == CyCommandIDs.FileRecentFiles)
            {
                return DocumentManagerSettings.RecentFiles.Count > 0;
            }
            if (commandId == CyCommandIDs.FileOpen)
            {
                return true;
            }
            if (commandId == CyCommandIDs.FileSaveAs)
            {
                ICyDocument doc = GetSelectedDocument();
                CySaveButtonCmd saveAsCmd = (CySaveButtonCmd)m_framework.GetCommand(CyCommandIDs.FileSaveAs);
                if (doc != null && doc.IsSaveAsMenuItemCurrentlyValid)
                {
                    saveAsCmd.Target = doc.ShortName;
                    return true;
                }
                saveAsCmd.Target = string.Empty;
                return false;
            }
            if (commandId == CyCommandIDs.FileSaveAll)
            {
                return IsAnyModifiedAndSavable();
            }
            if (commandId == CyCommandIDs.WindowCloseAllDocuments)
            {
                return GetOpenDocuments().Length > 0;
            }
            if (commandId == CyCommandIDs.FileSave)
            {
                DockManager dockManager = m_framework.pvt_GetDockManager();
                TabbedMdiWindow selectedWindow = dockManager.SelectedDocument;
                // ContainsFocus is false while focus is in another window, such as a tool window,
                // so Save is disabled then.
                if (selectedWindow == null || !selectedWindow.ContainsFocus)
                {
                    return false;
                }
                ICyDocument doc = GetSelectedDocument();
                if (doc != null)
                {
                    CySaveButtonCmd saveCmd = CySaveButtonCmd.Obtain(m_framework, commandId, "Save");
                    saveCmd.Target = doc.ShortName;
                    return NeedsSaving(doc);
                }
            }
            if (commandId == OpenRecentFileId)
            {
                return true;
            }
            return commandId == ClearRecentFileId && DocumentManagerSettings.RecentFiles.Count > 0;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the idle subscription is removed, and only on an explicit Dispose; the finalizer
        /// path detaches nothing.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                m_framework.Idle -= UpdateDocumentTabs;
            }
        }

        ~CyDocumentManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Backing delegates for the indicator events, subscribed under m_lock like the document
        /// events.
        /// </summary>
        private event EventHandler<CyMarginIndicatorEventArgs> m_indicatorAdded;
        private event EventHandler<CyMarginIndicatorEventArgs> m_indicatorRemoved;
        private event EventHandler<CyMarginIndicatorMovedEventArgs> m_indicatorMoved;
        private event EventHandler<CyCancelableMarginIndicatorEventArgs> m_indicatorAdding;
        private event EventHandler<CyCancelableMarginIndicatorEventArgs> m_indicatorRemoving;
        private event EventHandler<CyMarginIndicatorMovingEventArgs> m_indicatorMoving;
        private event EventHandler<CyMarginClickedEventArgs> m_documentMarginClicked;
        private event EventHandler m_indicatorChange;

        public event EventHandler<CyMarginIndicatorEventArgs> IndicatorAdded
        {
            add
            {
                lock(m_lock)
                {
                    m_indicatorAdded += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_indicatorAdded -= value;
                }
            }
        }
        public event EventHandler<CyMarginIndicatorEventArgs> IndicatorRemoved
        {
            add
            {
                lock(m_lock)
                {
                    m_indicatorRemoved += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_indicatorRemoved -= value;
                }
            }
        }
        public event EventHandler<CyMarginIndicatorMovedEventArgs> IndicatorMoved
        {
            add
            {
                lock(m_lock)
                {
                    m_indicatorMoved += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_indicatorMoved -= value;
                }
            }
        }
        public event EventHandler<CyCancelableMarginIndicatorEventArgs> IndicatorAdding
        {
            add
            {
                lock(m_lock)
                {
                    m_indicatorAdding += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_indicatorAdding -= value;
                }
            }
        }

        public event EventHandler<CyCancelableMarginIndicatorEventArgs> IndicatorRemoving
        {
            add
            {
                lock(m_lock)
                {
                    m_indicatorRemoving += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_indicatorRemoving -= value;
                }
            }
        }

        public event EventHandler<CyMarginIndicatorMovingEventArgs> IndicatorMoving
        {
            add
            {
                lock(m_lock)
                {
                    m_indicatorMoving += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_indicatorMoving -= value;
                }
            }
        }
        public event EventHandler<CyMarginClickedEventArgs> DocumentMarginClicked
        {
            add
            {
                lock(m_lock)
                {
                    m_documentMarginClicked += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_documentMarginClicked -= value;
                }
            }
        }
        public event EventHandler IndicatorChange
        {
            add
            {
                lock(m_lock)
                {
                    m_indicatorChange += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_indicatorChange -= value;
                }
            }
        }

        /// <summary>
        /// Raised only for changes that involve an ICySerializableMarginIndicator, alongside
        /// IndicatorChange.
        /// </summary>
        private event EventHandler m_serializableIndicatorChange;
        public event EventHandler SerializableIndicatorChange
        {
            add
            {
                lock(m_lock)
                {
                    m_serializableIndicatorChange += value;
                }
            }
            remove
            {
                lock(m_lock)
                {
                    m_serializableIndicatorChange -= value;
                }
            }
        }

        private delegate void GotoIndicatorDelegate(ICyMarginIndicator indicator);
        /// <summary>
        /// Called from another thread, it posts itself to the app's thread with BeginInvoke and
        /// returns before the navigation runs. On the app's thread it navigates at once.
        /// </summary>
        public void GotoIndicator(ICyMarginIndicator indicator)
        {
            if (CyApp.GetCurrentApp().InvokeRequired)
            {
                CyApp.GetCurrentApp().BeginInvoke(new GotoIndicatorDelegate(GotoIndicator), new object[] { indicator });
            }
            else
            {
                InternalGotoIndicator(indicator);
            }
        }
        /// <summary>
        /// jump to the indicator location
        /// </summary>
        /// <param name="indicator"></param>
        private void InternalGotoIndicator(ICyMarginIndicator indicator)
        {
			// Does nothing for an indicator with no document name. Otherwise it goes to the
			// indicator's line, column 0, through the location manager.
			if (!string.IsNullOrEmpty(indicator.CanonicalDocName))
			{
                CyFileLocation1 f = new CyFileLocation1(indicator.CanonicalDocName, (uint)indicator.LineNumber, 0);
                CyDocLoc dl = CyDocLoc.CreateFileEditorDocLoc(f);
                m_framework.DocLocMgr.GoTo(dl);
			}
        }

        public void AddIndicator(ICyMarginIndicatorDocument doc, ICyMarginIndicator indicator)
        {
            // Single-indicator form that raises the change events.
            AddIndicator(doc, indicator, true);
        }
        public void AddIndicator(ICyMarginIndicatorDocument doc, ICyMarginIndicator indicator, bool raiseChangeEvent)
        {
            AddIndicatorRange(doc, new ICyMarginIndicator[] { indicator }, raiseChangeEvent);
        }

        public void AddIndicatorRange(ICyMarginIndicatorDocument doc, IEnumerable<ICyMarginIndicator> indicators)
        {
            AddIndicatorRange(doc, indicators, true);
        }
        /// <summary>
        /// For each indicator, raises IndicatorAdding and skips the indicator if cancelled.
        /// Otherwise it registers the indicator once, attaches it to doc when doc is tracked, or
        /// with no doc to an open document matching its CanonicalDocName, and raises
        /// IndicatorAdded. A doc that is not tracked leaves the indicator registered but
        /// unattached. Everything, handlers included, runs under m_lock.
        /// </summary>
        public void AddIndicatorRange(ICyMarginIndicatorDocument doc, IEnumerable<ICyMarginIndicator> indicators, bool raiseChangeEvent)
        {
            bool raiseSerializableIndicatorChanged = false;
            lock(m_lock)
            {
                // Change events are raised per indicator, and the serializable flag stays set once
                // any earlier indicator was serializable. Example: for the range [serializable S,
                // plain N], both S and N raise IndicatorChange and SerializableIndicatorChange.
                foreach (ICyMarginIndicator indicator in indicators)
                {
                    if (indicator is ICySerializableMarginIndicator)
                    {
                        raiseSerializableIndicatorChanged = true;
                    }
                    CyCancelableMarginIndicatorEventArgs addingArgs = new CyCancelableMarginIndicatorEventArgs(indicator);
                    OnIndicatorAdding(addingArgs);
                    if (!addingArgs.Cancel)
                    {
                        if (!m_indicators.Contains(indicator))
                        {
                            m_indicators.Add(indicator);
                        }
                        if (doc != null && m_documents.Contains(doc))
                        {
                            indicator.Document = doc;
                            doc.AddIndicator(indicator);
                            doc.Refresh(indicator);
                        }
                        else if (doc == null && indicator.CanonicalDocName != null)
                        {
                            // The name is compared as stored on the indicator, without
                            // canonicalizing it.
                            ICyDocument document = FindOpenDocumentByCanonicalName(indicator.CanonicalDocName);
                            if (document != null && document is ICyMarginIndicatorDocument)
                            {
                                ICyMarginIndicatorDocument mdoc = document as ICyMarginIndicatorDocument;
                                indicator.Document = mdoc;
                                mdoc.AddIndicator(indicator);
                                mdoc.Refresh(indicator);
                            }
                        }
                        OnIndicatorAdded(new CyMarginIndicatorEventArgs(indicator));
                        if (raiseChangeEvent)
                        {
                            OnIndicatorChange();
                            if (raiseSerializableIndicatorChanged)
                            {
                                OnSerializableIndicatorChange();
                            }
                        }
                    }
                }
            }
        }

        public void RemoveIndicator(ICyMarginIndicator indicator)
        {
            RemoveIndicator(indicator, true);
        }

        /// <summary>
        /// Unknown indicators are ignored. IndicatorRemoving is raised outside the lock and the
        /// removal happens inside it. If the removal is cancelled, the indicator stays registered
        /// and attached.
        /// </summary>
        public void RemoveIndicator(ICyMarginIndicator indicator, bool raiseChangedEvent)
        {
            if (m_indicators.Contains(indicator))
            {
                CyCancelableMarginIndicatorEventArgs removingArgs = new CyCancelableMarginIndicatorEventArgs(indicator);
                OnIndicatorRemoving(removingArgs);
                lock(m_lock)
                {
                    if (!removingArgs.Cancel)
                    {
                        m_indicators.Remove(indicator);
                        if (indicator.Document != null)
                        {
                            indicator.Document.RemoveIndicator(indicator);
                            indicator.Document.Refresh(indicator);
                        }
                        OnIndicatorRemoved(new CyMarginIndicatorEventArgs(indicator));
                        if (raiseChangedEvent)
                        {
                            OnIndicatorChange();
                            if (indicator is ICySerializableMarginIndicator)
                            {
                                OnSerializableIndicatorChange();
                            }
                        }
                    }
                }
            }
        }

        public void MoveIndicator(ICyMarginIndicator indicator, int newLineLocation)
        {
            MoveIndicator(indicator, newLineLocation, true);
        }

        /// <summary>
        /// Does nothing when the line is unchanged or the move is cancelled. An attached indicator
        /// is taken out of its document, given the new line and added back, so the document places
        /// it again. The line is set again after that for unattached indicators. This method does
        /// not take m_lock.
        /// </summary>
        public void MoveIndicator(ICyMarginIndicator indicator, int newLineLocation, bool raiseChangedEvent)
        {
            if (indicator.LineNumber != newLineLocation)
            {
                int oldLineLocation = indicator.LineNumber;
                CyMarginIndicatorMovingEventArgs movingArgs = new CyMarginIndicatorMovingEventArgs(indicator, oldLineLocation, newLineLocation);
                OnIndicatorMoving(movingArgs);
                if (!movingArgs.Cancel)
                {
                    if (indicator.Document != null)
                    {
                        ICyMarginIndicatorDocument doc = indicator.Document;
                        doc.RemoveIndicator(indicator);
                        indicator.LineNumber = newLineLocation;
                        doc.AddIndicator(indicator);
                        doc.Refresh(indicator);
                    }
                    indicator.LineNumber = newLineLocation;
                    OnIndicatorMoved(new CyMarginIndicatorMovedEventArgs(indicator, oldLineLocation, indicator.LineNumber));
                    if (raiseChangedEvent)
                    {
                        OnIndicatorChange();
                        if (indicator is ICySerializableMarginIndicator)
                        {
                            OnSerializableIndicatorChange();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears all indicators across all documents
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void ClearAllIndicators<T>() where T : ICyMarginIndicator
        {
            // Matches are collected first because RemoveIndicator changes m_indicators, which
            // cannot change while it is being enumerated. Each removal suppresses its own change
            // events, and one IndicatorChange follows at the end, raised even when nothing
            // matched.
            bool raiseSerializableIndicatorChanged = false;
            List<ICyMarginIndicator> indicatorsToRemove = new List<ICyMarginIndicator>();
            foreach (ICyMarginIndicator indicator in m_indicators)
            {
                if (indicator is T)
                {
                    indicatorsToRemove.Add(indicator);
                }
            }

            foreach (ICyMarginIndicator indicator in indicatorsToRemove)
            {
                if (indicator is ICySerializableMarginIndicator)
                {
                    raiseSerializableIndicatorChanged = true;
                }
                RemoveIndicator(indicator, false);
            }
            OnIndicatorChange();
            if (raiseSerializableIndicatorChanged)
            {
                OnSerializableIndicatorChange();
            }
        }

        public void ClearAllIndicators<T>(ICyMarginIndicatorDocument doc) where T : ICyMarginIndicator
        {
            // Matches only indicators whose Document is doc right now. Registered indicators for
            // the same path that are unattached are kept.
            bool raiseSerializableIndicatorChanged = false;
            List<ICyMarginIndicator> indicatorsToRemove = new List<ICyMarginIndicator>();
            foreach (ICyMarginIndicator indicator in m_indicators)
            {
                if (doc.Equals(indicator.Document) && indicator is T)
                {
                    indicatorsToRemove.Add(indicator);
                }
            }

            foreach (ICyMarginIndicator indicator in indicatorsToRemove)
            {
                if (indicator is ICySerializableMarginIndicator)
                {
                    raiseSerializableIndicatorChanged = true;
                }
                RemoveIndicator(indicator, false);
            }
            OnIndicatorChange();
            if (raiseSerializableIndicatorChanged)
            {
                OnSerializableIndicatorChange();
            }
        }

        /// <summary>
        /// returns all indicator that are a subclass of T and all loaded documents
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public ICollection<ICyMarginIndicator> GetIndicators<T>() where T : ICyMarginIndicator
        {
            // Returns a new list, so callers can remove indicators while walking it. Indicators
            // with no tracked document are included.
            List<ICyMarginIndicator> indicator_copy = new List<ICyMarginIndicator>();
            foreach (ICyMarginIndicator indicator in m_indicators)
            {
                if (indicator is T)
                {
                    indicator_copy.Add(indicator);
                }
            }
            return indicator_copy;
        }
        public ICollection<ICyMarginIndicator> GetIndicators<T>(ICyMarginIndicatorDocument doc) where T : ICyMarginIndicator
        {
            // Like the overload above, but keeps only indicators currently attached to doc.
            List<ICyMarginIndicator> indicator_copy = new List<ICyMarginIndicator>();
            foreach (ICyMarginIndicator indicator in m_indicators)
            {
                if (doc.Equals(indicator.Document) && indicator is T)
                {
                    indicator_copy.Add(indicator);
                }
            }
            return indicator_copy;
        }

        public void Refresh(ICyMarginIndicator indicator)
        {
            // Does nothing for an indicator that is not attached to a document.
            if (indicator.Document != null)
            {
                indicator.Document.Refresh(indicator);
            }
        }

        /// <summary>
        /// Attaches every registered indicator whose CanonicalDocName matches the new document's
        /// path by calling AddIndicator with change events off. Listeners get IndicatorAdding and
        /// IndicatorAdded again for each one. The walk over m_indicators is not disturbed because
        /// each indicator is already in the list, so AddIndicatorRange does not add it again. A
        /// null document does nothing.
        /// </summary>
        private void HookupMarginIndicators(ICyMarginIndicatorDocument doc)
        {
            if (doc != null)
            {
                lock(m_lock)
                {
                    foreach (ICyMarginIndicator indicator in m_indicators)
                    {
                        // only hook up indicators if they match the document
                        if (CyPathUtil.ArePathsTheSame(doc.CanonicalName, indicator.CanonicalDocName))
                        {
                            AddIndicator(doc, indicator, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches each indicator from the closing document. Indicators with a document name stay
        /// registered and are attached again when that file is reopened. Those with no name are
        /// removed, with change events, after the lock is released.
        /// </summary>
        private void UnHookupMarginIndicators(ICyMarginIndicatorDocument doc)
        {
            CyVector<ICyMarginIndicator> indicators = new CyVector<ICyMarginIndicator>();
            lock(m_lock)
            {
                foreach (ICyMarginIndicator indicator in m_indicators)
                {
                    if (indicator.Document == doc)
                    {
                        indicator.Document = null;
                        if (String.IsNullOrEmpty(indicator.CanonicalDocName))
                        {
                            indicators.Add(indicator);
                        }
                    }
                }
            }
            foreach (ICyMarginIndicator indicator in indicators)
            {
                RemoveIndicator(indicator);
            }
        }

        /// <summary>
        /// Removes each serializable indicator one at a time with full events, so listeners get one
        /// pair of change events per indicator.
        /// </summary>
        public void ResetSerializableIndicators()
        {
            CyVector<ICyMarginIndicator> indicatorsToRem = new CyVector<ICyMarginIndicator>();
            lock(m_lock)
            {
                foreach (ICyMarginIndicator indicator in m_indicators)
                {
                    if (indicator is ICySerializableMarginIndicator)
                    {
                        indicatorsToRem.Add(indicator);
                    }
                }
            }
            foreach (ICyMarginIndicator indicator in indicatorsToRem)
            {
                RemoveIndicator(indicator);
            }
        }

        protected virtual void OnIndicatorAdded(CyMarginIndicatorEventArgs e)
        {
            // Each On... method raises its backing delegate through CyBasic.RaiseEvent with this
            // manager as sender.
            CyBasic.RaiseEvent( m_indicatorAdded, this, e );
        }
        protected virtual void OnIndicatorAdding(CyCancelableMarginIndicatorEventArgs e)
        {
            CyBasic.RaiseEvent( m_indicatorAdding, this, e );
        }
        protected virtual void OnIndicatorRemoved(CyMarginIndicatorEventArgs e)
        {
            CyBasic.RaiseEvent( m_indicatorRemoved, this, e );
        }
        protected virtual void OnIndicatorRemoving(CyCancelableMarginIndicatorEventArgs e)
        {
            CyBasic.RaiseEvent( m_indicatorRemoving, this, e );
        }
        protected virtual void OnIndicatorMoved(CyMarginIndicatorMovedEventArgs e)
        {
            CyBasic.RaiseEvent(m_indicatorMoved, this, e); 
        }
        protected virtual void OnIndicatorMoving(CyMarginIndicatorMovingEventArgs e)
        {
            CyBasic.RaiseEvent( m_indicatorMoving, this, e );
        }
        protected virtual void OnDocumentMarginClicked(CyMarginClickedEventArgs e)
        {
            CyBasic.RaiseEvent( m_documentMarginClicked, this, e );
        }
        protected virtual void OnIndicatorChange()
        {
            CyBasic.RaiseEvent(m_indicatorChange, this, EventArgs.Empty);
        }
        protected virtual void OnSerializableIndicatorChange()
        {
            CyBasic.RaiseEvent(m_serializableIndicatorChange, this, EventArgs.Empty);
        }

        public CyErr OpenDataSheet(CyRsltOrErr<string> filePathResult, string pdfCmdLineArg)
        {
            // Reports an unavailable datasheet and returns the result's error when there is no
            // path; otherwise it uses the string overload.
            if(filePathResult.IsNotOk)
            {
                fmk.DatasheetNotAvailable(CyApp.CurrentMsgMgr);
                return filePathResult.Error;
            }

            return OpenDataSheet(filePathResult.Value, pdfCmdLineArg);
        }

        public CyErr OpenDataSheet(string filePath, string pdfCmdLineArg)
        {
            // An empty path is reported and returns an error. A path whose extension matches
            // ".pdf" by CyBasic.StringEqual goes to OpenPDF with the optional argument; any other
            // path opens as a document, and a failure there is reported as datasheet not available
            // rather than as an open error.
            CyErr err = CyErr.Ok;
            if (string.IsNullOrEmpty(filePath))
            {
                fmk.DatasheetNotAvailable(CyApp.CurrentMsgMgr);
                return new CyErr(Resource1.DatasheetNotAvailable);
            }
            else if (CyBasic.StringEqual(Path.GetExtension(filePath), ".pdf"))
            {
                err = OpenPDF(filePath, pdfCmdLineArg);
                if (err.IsNotOk)
                {
                    fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, filePath, err.Message);
                }
            }
            else
            {
                OpenFile(filePath, out err);
                if (err.IsNotOk)
                {
                    fmk.DatasheetNotAvailable(CyApp.CurrentMsgMgr);
                }
            }
            return err;
        }

        /// <summary>
        /// Passes no argument when argument is null or empty, and exactly one otherwise.
        /// </summary>
        public static CyErr OpenPDF(string filename, string argument)
        {
            return CyWinShell.OpenPDF(filename, string.IsNullOrEmpty(argument) ? new string[] {} : new string[]{argument});
        }

        #region ICyRfrReceivingClient Members

        private CyRfrMgr RfrMgr
        {
            get
            {
                return CyApp.GetCurrentApp().RfrMgr;
            }
        }

        /// <summary>
        /// Reads only the first ticket, so the list must not be empty. For a FileSystemQuery it
        /// calls IgnoreIncomingTickets for that action, runs CheckFileUpdates, and then raises a
        /// ProjectModelUpdate ticket with the UserInput reason.
        /// </summary>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            ICyRfrTkt info = rfrInfos[0];
            if (info.RfrAction == CyRfrMgrAction.FileSystemQuery)
            {
                RfrMgr.IgnoreIncomingTickets(CyRfrMgrAction.FileSystemQuery);
                CheckFileUpdates();
                RfrMgr.RaiseEvent(CyRfrMgrAction.ProjectModelUpdate, null, CySsModelRefreshReasons.UserInput);
            }
        }
        #endregion

        /// <summary>
        /// Adds a document that is not yet tracked. Unlike OpenFile, indicators are attached after
        /// FileOpened is raised, and no tab text, ShowDoc or recent-list update happens. A tracked
        /// document is left untouched.
        /// </summary>
        internal void EnsureIsKnownDocument(ICyDocument document)
        {
            if (!m_documents.Contains(document))
            {
                _addDoc(document);
                DocumentOpened(new CyDocumentEventArgs(document), document);
                ICyMarginIndicatorDocument indicatorDoc = document as ICyMarginIndicatorDocument;
                if (indicatorDoc != null)
                {
                    HookupMarginIndicators(indicatorDoc);
                }
            }
        }

        /// <summary>
        /// Search scope over the selected document alone. It follows SelectedDocumentChanged and
        /// raises Changed when the selection moves to another document.
        /// </summary>
        private class CyCurrentDocFindReplaceScope : CyFindReplaceScope
        {
            public const string KEY = "Current Document";
            private WellaTo m_framework;
            private ICyFindReplaceDoc m_doc;

            public CyCurrentDocFindReplaceScope(WellaTo framework)
            {
                m_framework = framework;
                m_framework.SelectedDocumentChanged += m_framework_SelectedDocumentChanged;
                UpdateCurrentDocument(m_framework.SelectedDocument);
            }

            protected override void Dispose(bool wasUser)
            {
                if (wasUser)
                {
                    m_framework.SelectedDocumentChanged -= m_framework_SelectedDocumentChanged;
                }
                base.Dispose(wasUser);
            }

            private void m_framework_SelectedDocumentChanged(object sender, CyDocumentChangedEventArgs e)
            {
                UpdateCurrentDocument(e.Document);
            }

            private void UpdateCurrentDocument(ICyDocument doc)
            {
                // Compares the incoming document, not its cast, with the stored one. Example:
                // moving between two documents that are not ICyFindReplaceDoc still raises
                // Changed, even though m_doc stays null.
                bool changed = !ReferenceEquals(doc, m_doc);
                m_doc = doc as ICyFindReplaceDoc;
                if (changed)
                {
                    OnChanged(EventArgs.Empty);
                }
            }

            protected override string Key
            {
                get
                {
                    return KEY;
                }
            }

            protected override string DisplayName
            {
                get
                {
                    // Example: a document named "dir/main.c" is labelled with the current-document
                    // text followed by " (main.c)".
                    string suffix = m_doc != null && !string.IsNullOrEmpty(m_doc.Name) ? " (" + Path.GetFileName(m_doc.Name) + ")" : string.Empty;
                    return Resource1.CurrentDoc + suffix;
                }
            }

            protected override bool IsValid(CyFindReplaceState state)
            {
                return m_doc != null;
            }

            protected override bool SupportsMultiFileSearching
            {
                get
                {
                    return false;
                }
            }

            protected override IEnumerable<ICyFindReplaceDoc> GetDocuments()
            {
                if (m_doc != null)
                {
                    yield return m_doc;
                }
            }
        }

        /// <summary>
        /// Search scope over the selected tool window: the window itself if it is searchable, else
        /// the first of its direct child controls that is. Deeper nested controls are not searched.
        /// </summary>
        private class CyCurrentWindowFindReplaceScope : CyFindReplaceScope
        {
            public const string KEY = "Current Window";
            private WellaTo m_framework;
            private ICyFindReplaceDoc m_doc;

            public CyCurrentWindowFindReplaceScope(WellaTo framework)
            {
                m_framework = framework;
                m_framework.SelectedWindowChanged += m_framework_SelectedWindowChanged;
                UpdateCurrentDocument(m_framework.SelectedToolWindow);
            }

            protected override void Dispose(bool wasUser)
            {
                if (wasUser)
                {
                    m_framework.SelectedWindowChanged -= m_framework_SelectedWindowChanged;
                }
                base.Dispose(wasUser);
            }

            private void m_framework_SelectedWindowChanged(object sender, TabbedMdiWindowEventArgs e)
            {
                UpdateCurrentDocument(m_framework.SelectedToolWindow);
            }

            private void UpdateCurrentDocument(CyToolWindow window)
            {
                ICyFindReplaceDoc doc = window as ICyFindReplaceDoc;
                if (doc == null && window != null)
                {
                    foreach (Control control in window.Controls)
                    {
                        doc = control as ICyFindReplaceDoc;
                        if (doc != null)
                        {
                            break;
                        }
                    }
                }
                bool changed = !ReferenceEquals(doc, m_doc);
                m_doc = doc;
                if (changed)
                {
                    OnChanged(EventArgs.Empty);
                }
            }

            protected override string Key
            {
                get
                {
                    return KEY;
                }
            }

            protected override string DisplayName
            {
                get
                {
                    string suffix = m_doc != null && !string.IsNullOrEmpty(m_doc.Name) ? " (" + Path.GetFileName(m_doc.Name) + ")" : string.Empty;
                    return Resource1.CurrentWindow + suffix;
                }
            }

            protected override bool IsValid(CyFindReplaceState state)
            {
                return m_doc != null;
            }

            protected override bool SupportsMultiFileSearching
            {
                get
                {
                    return false;
                }
            }

            protected override IEnumerable<ICyFindReplaceDoc> GetDocuments()
            {
                if (m_doc != null)
                {
                    yield return m_doc;
                }
            }
        }

        /// <summary>
        /// Search scope over every open document in the dock manager that is searchable. Changed is
        /// raised on every open and every close.
        /// </summary>
        private class CyOpenDocumentsFindReplaceScope : CyFindReplaceScope
        {
            public const string KEY = "All Open Document";
            private CyDocumentManager m_docMgr;

            public CyOpenDocumentsFindReplaceScope(CyDocumentManager docMgr)
            {
                m_docMgr = docMgr;
                m_docMgr.FileClosed += m_docMgr_FileClosed;
                m_docMgr.FileOpened += m_docMgr_FileOpened;
            }

            protected override void Dispose(bool wasUser)
            {
                if (wasUser)
                {
                    m_docMgr.FileClosed -= m_docMgr_FileClosed;
                    m_docMgr.FileOpened -= m_docMgr_FileOpened;
                }
                base.Dispose(wasUser);
            }

            private void m_docMgr_FileOpened(object sender, CyDocumentEventArgs e)
            {
                OnChanged(EventArgs.Empty);
            }

            private void m_docMgr_FileClosed(object sender, CyDocumentEventArgs e)
            {
                OnChanged(EventArgs.Empty);
            }

            protected override string Key
            {
                get
                {
                    return KEY;
                }
            }

            protected override string DisplayName
            {
                get
                {
                    return Resource1.AllOpenDoc;
                }
            }

            protected override bool IsValid(CyFindReplaceState state)
            {
                // Valid as soon as any open document is an ICyFindReplaceDoc.
                if (m_docMgr.GetOpenDocuments().Length > 0)
                {
                    foreach (ICyDocument doc in m_docMgr.GetOpenDocuments())
                    {
                        if (doc is ICyFindReplaceDoc)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            protected override bool SupportsMultiFileSearching
            {
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Enumeration is lazy, so the documents are read when the result is walked, not when
            /// the method is called. A document whose CanonicalName equals the selected one's is
            /// swapped with the first entry, so the search starts there. Example: [A, B, C] with C
            /// selected becomes [C, B, A]. Unnamed documents all match an unnamed selection.
            /// </summary>
            protected override IEnumerable<ICyFindReplaceDoc> GetDocuments()
            {
                ICyDocument[] docs = m_docMgr.GetOpenDocuments();
                ICyDocument selectedDoc = m_docMgr.GetSelectedDocument();
                if (selectedDoc != null)
                {
                    for (int i = 0; i < docs.Length; i++)
                    {
                        if (docs[i].CanonicalName == selectedDoc.CanonicalName)
                        {
                            ICyDocument temp = docs[i];
                            docs[i] = docs[0];
                            docs[0] = temp;
                        }
                    }
                }
                foreach (ICyDocument doc in docs)
                {
                    ICyFindReplaceDoc findDoc = doc as ICyFindReplaceDoc;
                    if (findDoc != null)
                    {
                        yield return findDoc;
                    }
                }
            }
        }

        /// <summary>
        /// Search scope limited to the selection in the selected document. It moves its
        /// SelectionInfoChanged subscription whenever the selected document changes, and raises
        /// Changed for both kinds of change.
        /// </summary>
        private class CyCurrentSelectionFindReplaceScope : CyFindReplaceScope
        {
            public const string KEY = "Selection";
            private WellaTo m_framework;
            private ICyFindReplaceDoc m_currDoc;

            public CyCurrentSelectionFindReplaceScope(WellaTo framework)
            {
                m_framework = framework;
                m_framework.SelectedDocumentChanged += m_framework_SelectedDocumentChanged;
                m_currDoc = m_framework.SelectedDocument as ICyFindReplaceDoc;
                if (m_currDoc != null)
                {
                    m_currDoc.SelectionInfoChanged += m_currDoc_SelectionInfoChanged;
                }
            }

            protected override void Dispose(bool wasUser)
            {
                if (wasUser)
                {
                    m_framework.SelectedDocumentChanged -= m_framework_SelectedDocumentChanged;
                    if (m_currDoc != null)
                    {
                        m_currDoc.SelectionInfoChanged -= m_currDoc_SelectionInfoChanged;
                    }
                }
                base.Dispose(wasUser);
            }

            private void m_framework_SelectedDocumentChanged(object sender, CyDocumentChangedEventArgs e)
            {
                if (m_currDoc != null)
                {
                    m_currDoc.SelectionInfoChanged -= m_currDoc_SelectionInfoChanged;
                }
                m_currDoc = m_framework.SelectedDocument as ICyFindReplaceDoc;
                if (m_currDoc != null)
                {
                    m_currDoc.SelectionInfoChanged += m_currDoc_SelectionInfoChanged;
                }
                OnChanged(e);
            }

            private void m_currDoc_SelectionInfoChanged(object sender, EventArgs e)
            {
                OnChanged(e);
            }

            protected override string Key
            {
                get
                {
                    return KEY;
                }
            }

            protected override string DisplayName
            {
                get
                {
                    return Resource1.Selection;
                }
            }

            protected override bool IsValid(CyFindReplaceState state)
            {
                ICyFindReplaceDoc doc = m_currDoc;
                // Valid only when there is a searchable selected document and it reports a
                // selection.
                if (doc == null)
                {
                    return false;
                }
                return doc.HasAreaSelected;
            }

            protected override bool SupportsMultiFileSearching
            {
                get
                {
                    return false;
                }
            }

            protected override IEnumerable<ICyFindReplaceDoc> GetDocuments()
            {
                ICyFindReplaceDoc currDoc = m_currDoc;
                if (currDoc != null)
                {
                    // Wraps the document so the search sees only the selected blocks.
                    yield return new CyTextSelectionWrapper(currDoc);
                }
            }

            /// <summary>
            /// Forwards name, file and replace queries, replacement, locations and result display
            /// to the wrapped document. Block search always requests the selection only, and
            /// HasAreaSelected reports false for the wrapper itself.
            /// </summary>
            private class CyTextSelectionWrapper : ICyFindReplaceDoc
            {
                private readonly ICyFindReplaceDoc CurrentDocument;

                public CyTextSelectionWrapper(ICyFindReplaceDoc document)
                {
                    CurrentDocument = document;
                }

                public event EventHandler SelectionInfoChanged;

                protected virtual void OnSelectionInfoChanged(EventArgs e)
                {
                    CyBasic.RaiseEvent(SelectionInfoChanged, this, e);
                }

                string ICyFindReplaceDoc.Name
                {
                    get
                    {
                        return CurrentDocument.Name;
                    }
                }

                bool ICyFindReplaceDoc.IsFile
                {
                    get
                    {
                        return CurrentDocument.IsFile;
                    }
                }

                bool ICyFindReplaceDoc.IsReplaceSupported
                {
                    get
                    {
                        return CurrentDocument.IsReplaceSupported;
                    }
                }

                bool ICyFindReplaceDoc.HasAreaSelected
                {
                    get
                    {
                        return false;
                    }
                }

                IEnumerable<CyFindReplaceBlock> ICyFindReplaceDoc.GetBlocksToSearch(bool includeHidden, bool reverse, bool justSelection)
                {
                    // Ignores the justSelection argument and passes true, copying the result into
                    // a list.
                    List<CyFindReplaceBlock> blocks = new List<CyFindReplaceBlock>(CurrentDocument.GetBlocksToSearch(includeHidden, reverse, true));
                    return blocks;
                }

                CyErr ICyFindReplaceDoc.Replace(IDictionary<object, IList<CyFindReplaceLocation>> locations, string replacement)
                {
                    return CurrentDocument.Replace(locations, replacement);
                }

                CyRsltOrErr<IList<CyDocLoc>> ICyFindReplaceDoc.GetDocLoc(CyFindReplaceBlock block, int startOffset, int len)
                {
                    return CurrentDocument.GetDocLoc(block, startOffset, len);
                }

                Rectangle ICyFindReplaceDoc.DisplayResults(IList<CyDocLoc> docLocs)
                {
                    return CurrentDocument.DisplayResults(docLocs);
                }
            }
        }

        /// <summary>
        /// Gives private access to a document. A proxy over an already tracked document only wraps
        /// it. One made by opening a file suspends ticket distribution and requests a handshake
        /// suspend, and its Dispose disposes that document and resumes.
        /// </summary>
        private class CyPrivateDocProxy : ICyPrivateDocProxy, IDisposable
        {
            private ICyDocument m_document;
            private IDisposable m_suspendObj;

            private CyPrivateDocProxy()
            {
            }

            public static CyPrivateDocProxy Create(ICyDocument doc)
            {
                return new CyPrivateDocProxy() { m_document = doc };
            }

            /// <summary>
            /// Suspends before opening. If an exception is thrown it resumes at once and clears
            /// m_suspendObj, so a later Dispose neither disposes the document nor resumes a second
            /// time. A factory failure without an exception keeps the suspension and whatever
            /// document came back, with err describing the failure.
            /// </summary>
            public static CyPrivateDocProxy Create(CyDocumentManager mgr, string canonical, out CyErr err)
            {
                CyPrivateDocProxy proxy = new CyPrivateDocProxy();
                proxy.Suspend();
                try
                {
                    ICyDocument doc;
                    if (mgr.m_masterFactory.OpenFile(canonical, out doc, out err) && doc != null && err.IsOk)
                    {
                        // The tab text is set only on a fully successful open.
                        doc.TabText = Path.GetFileName(canonical);
                    }
                    proxy.m_document = doc;
                }
                catch (Exception ex)
                {
                    proxy.Resume();
                    proxy.m_suspendObj = null;
                    err = new CyErr(ex);
                }
                return proxy;
            }

            private void Suspend()
            {
                m_suspendObj = CyApp.GetCurrentApp().RfrMgr.SuspendDistributeTkts("CyPrivateDocProxy.Suspend");
                CyApp.GetCurrentApp().RfrMgr.HandShake.RequestSuspend(this);
            }

            private void Resume()
            {
                // Disposes the distribution suspension first, then requests the handshake resume,
                // in the reverse order of Suspend.
                m_suspendObj.Dispose();
                CyApp.GetCurrentApp().RfrMgr.HandShake.RequestResume(this);
            }

            protected virtual void Dispose(bool wasUser)
            {
                // Acts only when this proxy still holds a suspension, so a proxy that wraps an
                // open document never disposes it.
                if (wasUser && m_suspendObj != null)
                {
                    IDisposable disposableDoc = m_document as IDisposable;
                    if (disposableDoc != null)
                    {
                        disposableDoc.Dispose();
                    }
                    Resume();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            ~CyPrivateDocProxy()
            {
                Dispose(false);
            }

            ICyDocument ICyPrivateDocProxy.Document
            {
                get
                {
                    // Null when the factory produced no document or the open threw.
                    return m_document;
                }
            }
        }
    }
}
