using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;
using NorleNo.JalneMex;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    /// <summary>
    /// The document of a project's design-wide resources file (.cydwr): one tab per resource
    /// editor the project's fitter offers for its device (pins, clocks, interrupts, DMA, system,
    /// flash security, EEPROM, directives). The settings live in the project's design-wide
    /// resources manager, which saves and reloads the file.
    /// </summary>
    public class CyDWREditor : CyDocumentWindow, ICyResouceEditorParent, ICyLocDocument
    {
        private readonly CyDWRMgr m_dwrMgr;
        private readonly TabControl m_tabs;
        private readonly List<ICyResourceEditor> m_editors = new List<ICyResourceEditor>();
        private readonly CyDockableToolBar m_toolBar;
        /// <summary>Edit > Undo / Redo: each setting an editor gives the manager, the manager as the host.</summary>
        private readonly CyUndoStack<ICyUndoHelper> m_undoStack;

        public CyDWREditor(WellaTo framework, CyDWRMgr dwrMgr, CyDockableToolBar toolBar)
            : base(framework)
        {
            m_dwrMgr = dwrMgr;
            m_toolBar = toolBar;
            CanonicalName = dwrMgr.CanonicalName;
            ShortName = Path.GetFileName(dwrMgr.CanonicalName);

            m_tabs = new TabControl { Dock = DockStyle.Fill, ImageList = new ImageList() };
            CreateTabs();
            m_tabs.Deselecting += Tabs_Deselecting;
            m_tabs.Selected += Tabs_Selected;
            Controls.Add(m_tabs);
            m_dwrMgr.DataChanged += DwrMgr_DataChanged;
            m_dwrMgr.SelectedDeviceChanged += DwrMgr_SelectedDeviceChanged;
            Tabs_Selected(m_tabs, null);
            m_undoStack = new CyUndoStack<ICyUndoHelper>(dwrMgr, true);
            m_dwrMgr.DataChanging += DwrMgr_DataChanging;
            Framework.RegisterCommandHandler(CyCommandIDs.EditUndo, this, (s, e) => m_undoStack.Undo());
            Framework.RegisterCommandHandler(CyCommandIDs.EditRedo, this, (s, e) => m_undoStack.Redo());
        }

        /// <summary>One tab for each editor the manager makes for its device.</summary>
        private void CreateTabs()
        {
            foreach (ICyResourceEditor editor in m_dwrMgr.CreateResourceEditors(CanonicalName))
            {
                editor.Parent = this;
                m_editors.Add(editor);
                var page = new TabPage(editor.ResourceName) { Tag = editor };
                if (editor.ResourceImage != null)
                {
                    m_tabs.ImageList.Images.Add(editor.ResourceImage);
                    page.ImageIndex = m_tabs.ImageList.Images.Count - 1;
                }
                editor.DisplayControl.Dock = DockStyle.Fill;
                page.Controls.Add(editor.DisplayControl);
                m_tabs.TabPages.Add(page);
            }
        }

        /// <summary>
        /// The manager has made new models for the new device (the old ones are disposed after
        /// this event): the tabs are made again for it, and the tab of the same resource stays
        /// shown where the new device has one.
        /// </summary>
        private void DwrMgr_SelectedDeviceChanged(object sender, CyDeviceEventArgs e)
        {
            string shown = SelectedEditor == null ? null : SelectedEditor.ResourceName;
            Tabs_Deselecting(m_tabs, null);
            m_tabs.Selected -= Tabs_Selected;
            m_tabs.Deselecting -= Tabs_Deselecting;
            m_tabs.TabPages.Cast<TabPage>().ToList().ForEach(page => page.Dispose());
            m_tabs.ImageList.Images.Clear();
            m_editors.ForEach(editor => editor.Dispose());
            m_editors.Clear();
            m_undoStack.Clear();
            CreateTabs();
            SelectEditor(shown);
            m_tabs.Deselecting += Tabs_Deselecting;
            m_tabs.Selected += Tabs_Selected;
            Tabs_Selected(m_tabs, null);
        }

        private ICyResourceEditor SelectedEditor
        {
            get { return m_tabs.SelectedTab == null ? null : (ICyResourceEditor)m_tabs.SelectedTab.Tag; }
        }

        /// <summary>Shows the editor whose resource name is given.</summary>
        public void SelectEditor(string resourceName)
        {
            foreach (TabPage page in m_tabs.TabPages)
            {
                if (((ICyResourceEditor)page.Tag).ResourceName == resourceName)
                {
                    m_tabs.SelectedTab = page;
                }
            }
        }

        private void Tabs_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            ICyResourceEditor editor = SelectedEditor;
            if (editor != null)
            {
                editor.CommitChanges();
                HideToolbar(editor);
                editor.Hidden();
            }
        }

        private void Tabs_Selected(object sender, TabControlEventArgs e)
        {
            ICyResourceEditor editor = SelectedEditor;
            if (editor != null)
            {
                editor.Shown();
                DisplayToolbar(editor);
            }
        }

        /// <summary>
        /// A setting an editor gives the manager makes the file modified, so that it can be saved;
        /// loading or replacing the whole data set does not, and leaves no undo step behind.
        /// </summary>
        private void DwrMgr_DataChanged(object sender, CyDataChangeEventArgs e)
        {
            if (e.DataChangeType == CyDWRChangeType.COMPONENT)
            {
                m_dwrMgr.SetIsModifiedState(true);
            }
            else if (e.DataChangeType == CyDWRChangeType.Replace)
            {
                m_undoStack.Clear();
            }
        }

        /// <summary>A setting an editor gives the manager is one undo step: the data as it was before it.</summary>
        private void DwrMgr_DataChanging(object sender, CyDataChangeEventArgs e)
        {
            if (e.DataChangeType == CyDWRChangeType.COMPONENT && !m_dwrMgr.IsInUndoApply)
            {
                m_undoStack.PushModify(m_dwrMgr.UndoObj);
            }
        }

        /// <summary>Edit > Undo / Redo act on this document in front, while its shown editor allows them.</summary>
        public override bool IsValid(CyCommandID commandId)
        {
            bool undoRedoValid = SelectedEditor != null && IsFocusedEditor(SelectedEditor) && SelectedEditor.IsUndoRedoValid;
            if (commandId == CyCommandIDs.EditUndo)
            {
                return undoRedoValid && m_undoStack.CanUndo;
            }
            if (commandId == CyCommandIDs.EditRedo)
            {
                return undoRedoValid && m_undoStack.CanRedo;
            }
            return base.IsValid(commandId);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            m_editors.ForEach(editor => editor.ParentEnter());
        }

        protected override void OnLeave(EventArgs e)
        {
            m_editors.ForEach(editor => editor.ParentLeave());
            base.OnLeave(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (SelectedEditor != null)
                {
                    HideToolbar(SelectedEditor);
                }
                m_dwrMgr.DataChanged -= DwrMgr_DataChanged;
                m_dwrMgr.DataChanging -= DwrMgr_DataChanging;
                m_dwrMgr.SelectedDeviceChanged -= DwrMgr_SelectedDeviceChanged;
                m_editors.ForEach(editor => editor.Dispose());
                m_editors.Clear();
            }
            base.Dispose(disposing);
        }

        #region ICyLocDocument

        /// <summary>
        /// A location of this file names the resource editor (its name space) and the place in
        /// it: the editor is shown and goes to the place.
        /// </summary>
        public void GoToLocs(IList<CyDocLoc> locations)
        {
            ICyResourceEditor editor = ShowEditorOf(locations);
            if (editor != null)
            {
                editor.GoToLocs(locations);
            }
        }

        public void GoToLocRange(CyDocLoc begin, CyDocLoc end)
        {
            ICyResourceEditor editor = ShowEditorOf(new[] { begin });
            if (editor != null)
            {
                editor.GoToLocRange(begin, end);
            }
        }

        public void ShowLocs(IList<CyDocLoc> locations)
        {
            m_editors.ForEach(editor => editor.ShowLocs(locations));
        }

        public void HideLocs(IList<CyDocLoc> locations)
        {
            m_editors.ForEach(editor => editor.HideLocs(locations));
        }

        private ICyResourceEditor ShowEditorOf(IList<CyDocLoc> locations)
        {
            CyDocLoc loc = locations == null ? null : locations.FirstOrDefault(l => l != null);
            if (loc != null && !string.IsNullOrEmpty(loc.NameSpace))
            {
                SelectEditor(loc.NameSpace);
            }
            return SelectedEditor;
        }

        #endregion

        #region ICyResouceEditorParent

        public bool IsSelectedEditor(ICyResourceEditor editor)
        {
            return ReferenceEquals(editor, SelectedEditor);
        }

        public bool IsFocusedEditor(ICyResourceEditor editor)
        {
            // Shown: its tab selected and this document the one in front (keyboard focus may stay elsewhere,
            // in the Workspace Explorer after a double-click).
            return IsSelectedEditor(editor) && ReferenceEquals(Framework.SelectedDocument, this);
        }

        public void HideToolbar(ICyResourceEditor editor)
        {
            if (m_toolBar != null && IsSelectedEditor(editor))
            {
                m_toolBar.CommandLinks.Clear();
            }
        }

        public void DisplayToolbar(ICyResourceEditor editor)
        {
            if (m_toolBar != null && IsSelectedEditor(editor) && editor.ToolbarLinks != null)
            {
                m_toolBar.CommandLinks.Clear();
                m_toolBar.CommandLinks.AddRange(editor.ToolbarLinks.ToArray());
                Framework.RequestVisible(m_toolBar);
            }
        }

        #endregion

        #region CyDocumentWindow

        public override bool IsModified
        {
            get { return m_dwrMgr.IsModified || m_editors.Any(editor => editor.ContainsUncommitedChanges); }
        }

        /// <summary>
        /// The settings live in the manager and outlive this window: closed unsaved, the manager
        /// is given back the file as it is on disk.
        /// </summary>
        public override void CloseDoc()
        {
            if (m_dwrMgr.IsModified)
            {
                m_dwrMgr.ResetInMemoryData();
            }
            base.CloseDoc();
        }

        public override void Save()
        {
            m_editors.ForEach(editor => editor.CommitChanges());
            m_dwrMgr.Save();
            if (!m_dwrMgr.IsModified)
            {
                // Saved: undoing or redoing any step now leaves the document different from the file.
                m_undoStack.SetAllModified();
            }
        }

        public override bool ValidAsRecentFile()
        {
            return m_dwrMgr.ValidAsRecentFile();
        }

        /// <summary>The file belongs to its project: it is saved under its own name only.</summary>
        public override bool IsSaveAsMenuItemCurrentlyValid
        {
            get { return false; }
        }

        public override CyAutoFwkSaveAsInfo GetSaveAsInfo()
        {
            return null;
        }

        public override CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName)
        {
            return null;
        }

        public override string Mode
        {
            get { return string.Empty; }
        }

        public override void ReloadFile()
        {
            m_dwrMgr.ReloadFile();
        }

        public override DateTime TimeStamp
        {
            get { return m_dwrMgr.TimeStamp; }
        }

        #endregion
    }

    /// <summary>
    /// Opens a project's design-wide resources file in the design-wide resources editor. The file
    /// is made with its project, so the factory makes no new ones.
    /// </summary>
    public class CyDWREditorFactory : ICyEditorFactory
    {
        public const string Extension = ".cydwr";

        private readonly WellaTo m_framework;
        private readonly CyDockableToolBar m_toolBar;

        public CyDWREditorFactory(WellaTo framework)
        {
            m_framework = framework;
            m_toolBar = new CyDockableToolBar(framework, new CyUniqueID("CyDWREditorToolBar", typeof(CyDWREditorFactory).GUID, ralrilor.DWRResourceWindowTitle));
        }

        public string FileTypeHandled
        {
            get { return ralrilor.DWRResourceWindowTitle; }
        }

        public IEnumerable<string> Extensions
        {
            get { return new[] { Extension }; }
        }

        public event EventHandler ExtensionsHandledChanged
        {
            add { }
            remove { }
        }

        public bool ProvidesDefaultFilter
        {
            get { return false; }
        }

        public string Filter
        {
            get { return string.Format("{0} (*{1})|*{1}", FileTypeHandled, Extension); }
        }

        public bool SupportsFindReplace
        {
            get { return false; }
        }

        public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName)
        {
            return null;
        }

        public bool OpenFile(string canonicalName, out ICyDocument document, out CyErr err)
        {
            document = null;
            CyPrjMgmtProjectPrivoNoExe project = FindProject(canonicalName);
            if (project == null)
            {
                err = new CyErr("'{0}' belongs to no project of the open workspace.", canonicalName);
                return false;
            }
            document = new CyDWREditor(m_framework, project.DWRMgr, m_toolBar);
            err = CyErr.Ok;
            return true;
        }

        public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
        {
            document = null;
            err = new CyErr("A design-wide resources file is made with its project.");
            return false;
        }

        public ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            ICyDocument document;
            NewFileFromTemplate(canonicalName, null, out document, out err);
            return document;
        }

        /// <summary>The project of the open workspace whose design-wide resources file this is.</summary>
        private static CyPrjMgmtProjectPrivoNoExe FindProject(string canonicalName)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (prjMgr == null || prjMgr.CurrentWrkspc == null)
            {
                return null;
            }
            string path = Path.GetFullPath(canonicalName);
            return prjMgr.CurrentWrkspc.AllProjects.OfType<CyPrjMgmtProjectPrivoNoExe>()
                .FirstOrDefault(prj => prj.DWRMgr != null && string.Equals(Path.GetFullPath(prj.DWRMgr.CanonicalName), path, StringComparison.Ordinal));
        }

        public void Dispose()
        {
        }
    }
}
