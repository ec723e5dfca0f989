/*
 * Shows the current workspace as four trees (one per view mode), each on a tab whose Tag holds
 * that mode, and derives the selection from whichever tab is active. LoadWorkspace and
 * UnloadWorkspace hand the workspace to every tree and then rebuild all of them. Calls to
 * UpdateView made between BeginUpdate and EndUpdate are held and collapse into one rebuild. Cut
 * and Copy only record the item; Paste and Delete change the workspace and the disk through the
 * plugin and then rebuild. The nested state class saves each tree's expanded and selected nodes
 * with the workspace, and LoadWorkspace restores them once the trees are built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// The Workspace Explorer: a tool window with one tree of the current workspace per view
    /// (source files, components, datasheets, build results). It keeps what the views share: the
    /// selection, the clipboard of the explorer, the images of the nodes and the datasheets found
    /// for each project.
    /// </summary>
    public class CyExplorerWindow : CyToolWindow
    {
        /// <summary>
        /// Used by Paste and Delete to add, move and exclude items; its CurrentWrkspc is the paste
        /// target when the container cannot hold projects.
        /// </summary>
        private readonly CyPrjMgr m_plugin;
        private readonly TabControl m_tabs;
        /// <summary>
        /// One tree per view mode. A second tree with a mode already present would replace the
        /// first entry here but would still get its own tab.
        /// </summary>
        private readonly Dictionary<CyWrkspcViewMode, CyPrjMgmtTreeView> m_trees = new Dictionary<CyWrkspcViewMode, CyPrjMgmtTreeView>();
        /// <summary>
        /// Keys ignore case. Only images that were found are stored, so a missing file is looked
        /// for again on every request.
        /// </summary>
        private readonly Dictionary<string, Image> m_imageCache = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keyed by the VirtualName of the project that reported the datasheets, ignoring case. A
        /// manager that is not a CyPrjMgmtItem is stored under the empty key.
        /// </summary>
        private readonly Dictionary<string, List<CyCompDoc>> m_componentDatasheets = new Dictionary<string, List<CyCompDoc>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Same keying as m_componentDatasheets; GetDeviceDatasheets reads it by project
        /// VirtualName.
        /// </summary>
        private readonly Dictionary<string, List<CyCompDoc>> m_dwComponentDatasheets = new Dictionary<string, List<CyCompDoc>>(StringComparer.OrdinalIgnoreCase);

        private CyPrjMgmtWrkspc m_workspace;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; m_updatePending records an UpdateView that came in
        /// while the depth was above zero.
        /// </summary>
        private int m_updateDepth;
        private bool m_updatePending;
        /// <summary>
        /// True from PreCloseWorkspace until every tree has finished PostCloseWorkspace.
        /// </summary>
        private bool m_closeInProgress;

        // What Cut or Copy put aside for Paste.
        private CyPrjMgmtItem m_clipboardItem;
        /// <summary>
        /// True after DoCut. A cut item is moved by Paste and the clipboard is then emptied; a
        /// copied item stays on the clipboard and can be pasted again.
        /// </summary>
        private bool m_clipboardIsCut;

        public event EventHandler WorkspaceLoaded;
        public event EventHandler WorkspaceUnloaded;

        /// <summary>
        /// The trees were rebuilt from the workspace.
        /// </summary>
        public event EventHandler TreesUpdated;

        /// <summary>
        /// The tabs are created in the order Source, Components, Datasheet, Results. The edit and
        /// Save As commands are routed to this window, and IsValid decides when each of them is
        /// enabled.
        /// </summary>
        public CyExplorerWindow(WellaTo framework, CyPrjMgr plugin, CyUniqueID id, string title)
            : base(framework, id, title)
        {
            m_plugin = plugin;
            m_tabs = new TabControl { Dock = DockStyle.Fill, Alignment = TabAlignment.Bottom };

            // Each tree receives this window so it can use the shared selection, images and
            // datasheets.
            AddTree(new CyTreeViewSource(framework, this), "Source");
            AddTree(new CyTreeViewComponent(framework, this), "Components");
            AddTree(new CyTreeViewDatasheet(framework, this), "Datasheet");
            AddTree(new CyTreeViewOutput(framework, this), "Results");
            Controls.Add(m_tabs);

            framework.RegisterCommandHandler(CyCommandIDs.EditCut, this, CutClicked, true);
            framework.RegisterCommandHandler(CyCommandIDs.EditCopy, this, CopyClicked, true);
            framework.RegisterCommandHandler(CyCommandIDs.EditPaste, this, PasteClicked, true);
            framework.RegisterCommandHandler(CyCommandIDs.EditDelete, this, DeleteClicked, true);
            framework.RegisterCommandHandler(CyCommandIDs.FileSaveAs, this, SaveAsClicked, true);
        }

        private void AddTree(CyPrjMgmtTreeView tree, string text)
        {
            // The page Tag is read back as the mode by SelectedWrkspcViewMode, which ties each tab
            // to its tree.
            m_trees[tree.Mode] = tree;
            var page = new TabPage(text) { Tag = tree.Mode };
            page.Controls.Add(tree);
            m_tabs.TabPages.Add(page);
        }

        #region state of the views
        public CyPrjMgmtWrkspc Workspace
        {
            get { return m_workspace; }
        }

        /// <summary>
        /// The trees show the workspace itself as their root.
        /// </summary>
        internal bool ShowWrkspc
        {
            get { return true; }
        }

        public bool CloseInProgress
        {
            get { return m_closeInProgress; }
        }

        public CyWrkspcViewMode SelectedWrkspcViewMode
        {
            get
            {
                // Mono keeps the selected index of a tab control whose pages are gone (SelectedTab then throws).
                int index = m_tabs.SelectedIndex;
                // An index out of range, such as -1 when no tab is selected, falls back to the
                // Source view.
                return index >= 0 && index < m_tabs.TabCount ? (CyWrkspcViewMode)m_tabs.TabPages[index].Tag : CyWrkspcViewMode.Source;
            }
            set
            {
                // Every page is checked; when no page carries the value, the current tab stays
                // selected.
                foreach (TabPage page in m_tabs.TabPages)
                {
                    if ((CyWrkspcViewMode)page.Tag == value)
                        m_tabs.SelectedTab = page;
                }
            }
        }

        public CyPrjMgmtTreeView SelectedTree
        {
            get { return GetTree(SelectedWrkspcViewMode); }
        }

        public CyPrjMgmtTreeView GetTree(CyWrkspcViewMode mode)
        {
            CyPrjMgmtTreeView tree;
            return m_trees.TryGetValue(mode, out tree) ? tree : null;
        }

        public CyTreeNode SelectedNode
        {
            get { return SelectedTree != null ? SelectedTree.SelectedNode : null; }
        }

        public CyPrjMgmtItem SelectedItem
        {
            get { return SelectedNode != null ? SelectedNode.Tag as CyPrjMgmtItem : null; }
        }

        public CyPrjMgmtProject SelectedProject
        {
            get { return GetSelected<CyPrjMgmtProject>(); }
        }

        /// <summary>
        /// The selected item when it is a T, else the nearest T above it.
        /// </summary>
        public T GetSelected<T>() where T : class
        {
            CyPrjMgmtItem item = SelectedItem;
            if (item == null)
                return null;
            // For example, with a file inside a project selected, GetSelected<CyPrjMgmtProject>()
            // returns that project through the ancestor search. It returns null when neither the
            // item nor any ancestor is a T.
            return item as T ?? item.GetAncestorOfType<T>();
        }

        public CyPrjMgmtTreeNode FindNodeForItem(CyPrjMgmtItem item)
        {
            // The active tree is searched first, so the node in the visible view wins; the other
            // trees follow in dictionary order. A null tree is skipped by the check below.
            var trees = new List<CyPrjMgmtTreeView> { SelectedTree };
            trees.AddRange(m_trees.Values.Where(t => t != SelectedTree));
            foreach (var tree in trees)
            {
                var node = tree != null ? tree.Find(item) as CyPrjMgmtTreeNode : null;
                if (node != null)
                    return node;
            }
            return null;
        }

        public void PutInRenameMode(ICyPrjMgmtItem item)
        {
            if (SelectedTree != null)
                SelectedTree.PutNodeInRenameMode(item);
        }
        #endregion

        #region loading and updating
        public void LoadWorkspace(CyPrjMgmtWrkspc workspace)
        {
            // The field and every tree are set before the rebuild, and the saved state is applied
            // only after the rebuild, because it can only expand and select nodes that already
            // exist.
            m_workspace = workspace;
            foreach (var tree in m_trees.Values)
                tree.Workspace = workspace;
            PerformUpdateViewNow();

            // The state is restored only when the workspace's custom data holds a
            // CyExplorerWindowState under its Guid.
            var state = workspace.GetCustomData(CyExplorerWindowState.Guid) as CyExplorerWindowState;
            if (state != null)
                state.Restore(this);

            if (WorkspaceLoaded != null)
                WorkspaceLoaded(this, EventArgs.Empty);
        }

        public void UnloadWorkspace()
        {
            // The trees are detached and the clipboard and datasheet caches are cleared before the
            // rebuild, so the trees come out empty and nothing from the old workspace stays
            // pasteable.
            foreach (var tree in m_trees.Values)
                tree.Workspace = null;
            m_workspace = null;
            m_clipboardItem = null;
            m_componentDatasheets.Clear();
            m_dwComponentDatasheets.Clear();
            PerformUpdateViewNow();

            if (WorkspaceUnloaded != null)
                WorkspaceUnloaded(this, EventArgs.Empty);
        }

        internal void PreCloseWorkspace()
        {
            // The flag is raised before any tree is told and lowered only after all of them
            // finish, so CloseInProgress is true throughout the per-tree work.
            m_closeInProgress = true;
            foreach (var tree in m_trees.Values)
                tree.PreCloseWorkspace();
        }

        internal void PostCloseWorkspace()
        {
            foreach (var tree in m_trees.Values)
                tree.PostCloseWorkspace();
            m_closeInProgress = false;
        }

        /// <summary>
        /// Holds the updates of the trees until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            m_updateDepth++;
        }

        public void EndUpdate()
        {
            // An EndUpdate without a matching BeginUpdate does nothing. For example, Begin, Begin,
            // UpdateView, End leaves the depth at 1 with no rebuild; the next End brings it to 0
            // and rebuilds once.
            if (m_updateDepth > 0 && --m_updateDepth == 0 && m_updatePending)
                PerformUpdateViewNow();
        }

        public void UpdateView()
        {
            if (m_updateDepth > 0)
                m_updatePending = true;
            else
                PerformUpdateViewNow();
        }

        public void PerformUpdateViewNow()
        {
            // This ignores m_updateDepth, so a direct call rebuilds even while updates are held,
            // and it also clears any pending request.
            m_updatePending = false;
            foreach (var tree in m_trees.Values)
                tree.UpdateTreeView();
            if (TreesUpdated != null)
                TreesUpdated(this, EventArgs.Empty);
        }
        #endregion

        #region images
        /// <summary>
        /// The image of that name from the images folder of the installation (res/img), read once.
        /// </summary>
        public Image GetImageFromCache(string key)
        {
            Image image;
            if (!m_imageCache.TryGetValue(key, out image))
            {
                // For example, the key "x.png" resolves to <install>/res/img/x.png.
                string path = Path.Combine(Path.Combine(CyApp.GetCurrentApp().InstallLocation, "res"), Path.Combine("img", key));
                // A missing file gives null, which is not cached; the caller then receives the
                // ImageNotFound placeholder instead of null.
                image = File.Exists(path) ? Image.FromFile(path) : null;
                if (image != null)
                    m_imageCache[key] = image;
            }
            return image ?? CyPrjMgmtResource.ImageNotFound;
        }

        public bool ImageCacheContains(string key)
        {
            // The lookup runs first so that the image is loaded if its file exists; the result is
            // true only when a real image was found and cached.
            GetImageFromCache(key);
            return m_imageCache.ContainsKey(key);
        }
        #endregion

        #region datasheets
        private static string KeyOf(ICyComponentManager manager)
        {
            var item = manager as CyPrjMgmtItem;
            // The VirtualName of the project is the key under which GetDeviceDatasheets later
            // looks it up.
            return item != null ? item.VirtualName : string.Empty;
        }

        /// <summary>
        /// Takes the datasheets of the components used in a project's design (found by the
        /// background elaborator) and shows them.
        /// </summary>
        public void UpdateComponentDataSheets(ICyComponentManager manager, List<CyCompDoc> docs)
        {
            // The incoming list is copied, so later changes to the caller's list do not reach the
            // cache; a new report replaces the earlier one for that project.
            m_componentDatasheets[KeyOf(manager)] = new List<CyCompDoc>(docs);
            UpdateView();
        }

        /// <summary>
        /// Takes the system reference guides of the components the design-wide resources use.
        /// </summary>
        public void UpdateDwComponentDataSheets(ICyComponentManager manager, IEnumerable<CyCompDoc> docs)
        {
            m_dwComponentDatasheets[KeyOf(manager)] = new List<CyCompDoc>(docs);
            UpdateView();
        }

        public bool GetComponentDatasheets(string projectName, out List<CyCompDoc> docs)
        {
            List<CyCompDoc> found;
            // The caller gets a copy of the list. An unknown project name gives an empty list and
            // false.
            docs = m_componentDatasheets.TryGetValue(projectName, out found) ? new List<CyCompDoc>(found) : new List<CyCompDoc>();
            return docs.Count > 0;
        }

        public CyDeviceDocSet GetDeviceDatasheets(CyPrjMgmtProjectPrivoNoExe project)
        {
            List<CyCompDoc> guides;
            if (!m_dwComponentDatasheets.TryGetValue(project.VirtualName, out guides))
                guides = new List<CyCompDoc>();
            // With no stored guides the set holds an empty list; the first two arguments are
            // always null here.
            return new CyDeviceDocSet(null, null, guides, CyPdlDoc.CreateIfUsesDriverStyleApis(project));
        }

        /// <summary>
        /// The datasheet generated for the project, when there is one.
        /// </summary>
        public CyProjectDatasheetDoc GetProjectDatasheet(CyPrjMgmtProjectPrivoNoExe project)
        {
            var doc = new CyProjectDatasheetDoc(project.DisplayName, project.VirtualDirectoryName);
            // Null when the generated datasheet file is not on disk.
            return File.Exists(doc.Path) ? doc : null;
        }
        #endregion

        #region cut, copy, paste, delete
        /// <summary>
        /// Cut and Copy take a selected item that allows it (in a view that allows it), Paste needs
        /// something cut or copied, Delete a selected item other than the workspace.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            // When item is not null it came from the selected tree's selected node, so tree is
            // also not null in the checks below.
            CyPrjMgmtItem item = SelectedItem;
            CyPrjMgmtTreeView tree = SelectedTree;
            if (commandId == CyCommandIDs.EditCut)
                return item != null && tree.CanCut && item.CanCut;
            if (commandId == CyCommandIDs.EditCopy)
                return item != null && tree.CanCopy && item.CanCopy;
            if (commandId == CyCommandIDs.EditPaste)
                return m_clipboardItem != null && item != null;
            if (commandId == CyCommandIDs.EditDelete)
                return item != null && !(item is CyPrjMgmtWrkspc);
            if (commandId == CyCommandIDs.FileSaveAs)
            {
                // A selected project is saved under another name, as a document is.
                var project = item as CyPrjMgmtProject;
                if (project == null || !project.IsSaveAsMenuItemCurrentlyValid)
                    return false;
                ((CySaveButtonCmd)Framework.GetCommand(CyCommandIDs.FileSaveAs)).Target = project.DisplayName;
                return true;
            }
            return base.IsValid(commandId);
        }

        private void SaveAsClicked(object sender, CyCommandClickedEventArgs e)
        {
            var project = SelectedItem as CyPrjMgmtProject;
            if (project != null)
                Framework.DocumentManager.SaveAs(project);
        }

        private void CutClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (SelectedItem != null)
                DoCut(SelectedItem, SelectedWrkspcViewMode);
        }

        private void CopyClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (SelectedItem != null)
                DoCopy(SelectedItem, SelectedWrkspcViewMode);
        }

        private void PasteClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The selected item is used when it is a container, else its parent; for example, with
            // a file selected, the paste goes into the container that holds the file.
            var container = SelectedItem as CyPrjMgmtBaseContainer ?? (SelectedItem != null ? SelectedItem.Parent as CyPrjMgmtBaseContainer : null);
            if (container != null)
                DoPaste(container);
        }

        private void DeleteClicked(object sender, CyCommandClickedEventArgs e)
        {
            var node = SelectedNode;
            if (SelectedItem != null && node != null)
                DoDelete(SelectedItem, SelectedTree.SupportDelete, node.IsEditing);
        }

        public CyErr DoCut(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            if (!item.CanCut)
                return new CyErr(string.Format("'{0}' cannot be cut.", item.DisplayName));
            // Only a reference is kept; nothing moves until DoPaste runs.
            m_clipboardItem = item;
            m_clipboardIsCut = true;
            return CyErr.Ok;
        }

        public CyErr DoCopy(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            if (!item.CanCopy)
                return new CyErr(string.Format("'{0}' cannot be copied.", item.DisplayName));
            m_clipboardItem = item;
            m_clipboardIsCut = false;
            return CyErr.Ok;
        }

        /// <summary>
        /// Puts what was cut or copied into the container: a project is copied (or moved) into the
        /// workspace, a file is copied into the container's directory (a cut file is moved) and
        /// added. Returns the canonical name of the pasted item, or null when nothing was pasted.
        /// </summary>
        public string DoPaste(CyPrjMgmtBaseContainer container)
        {
            CyPrjMgmtItem item = m_clipboardItem;
            if (item == null || container == null)
                return null;

            var project = item as CyPrjMgmtProject;
            if (project != null)
            {
                // The container is the target when it can hold projects; otherwise the current
                // workspace is.
                var target = container as ICyProjectContainer ?? m_plugin.CurrentWrkspc;
                if (m_clipboardIsCut)
                {
                    // The clipboard is emptied whether or not the move succeeds; null is returned
                    // on failure.
                    CyErr moveErr = project.UpdateParent(target);
                    m_clipboardItem = null;
                    UpdateView();
                    return moveErr.IsOk ? project.VirtualName : null;
                }
                // A copied project is pasted through the plugin and stays on the clipboard.
                var pasted = m_plugin.PasteProject(target, m_plugin.CurrentWrkspc, project);
                UpdateView();
                return pasted.IsOk ? pasted.Value.VirtualName : null;
            }

            var file = item as CyPrjMgmtFile;
            var fileContainer = container as ICyFileContainer;
            if (file == null || fileContainer == null)
                return null;

            string destDir = container.VirtualDirectoryName;
            // A cut file that stays in the same directory needs no copy on disk.
            if (m_clipboardIsCut && CyBasic.StringEqual(file.VirtualDirectoryName, destDir))
            {
                // Same directory: only the place in the tree changes.
                CyErr moveErr = file.UpdateParent(container);
                m_clipboardItem = null;
                UpdateView();
                return moveErr.IsOk ? file.VirtualName : null;
            }

            // For example, when main.c already exists, the paste tries main_1.c, then main_2.c,
            // and so on.
            string destFile = UniqueFileName(destDir, Path.GetFileName(file.VirtualName));
            try
            {
                // The destination name is unused at this point; if the copy fails, the error is
                // reported, null is returned and the clipboard is unchanged.
                File.Copy(file.VirtualName, destFile);
            }
            catch (Exception ex)
            {
                prj.CannotAdd(CyApp.CurrentMsgMgr, destFile, ex.Message);
                return null;
            }

            CyPrjMgmtFile newFile;
            // The new file is added with the source file's build type; if adding fails, the copied
            // file stays on disk and a cut original is left in place.
            CyErr err = m_plugin.AddExistingItem(fileContainer, destFile, false, file.BuildType, out newFile);
            if (err.IsNotOk || newFile == null)
                return null;

            // For a cut, the original is removed only after the new file has been added: it is
            // excluded from its project, then deleted from disk.
            if (m_clipboardIsCut)
            {
                m_plugin.ExcludeItem(file, false);
                CyFile.Delete(file.VirtualName);
                m_clipboardItem = null;
            }
            UpdateView();
            return newFile.VirtualName;
        }

        private static string UniqueFileName(string dir, string fileName)
        {
            string path = Path.Combine(dir, fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);
            // The loop stops at the first name with no file on disk.
            for (int i = 1; File.Exists(path); i++)
                path = Path.Combine(dir, string.Format("{0}_{1}{2}", name, i, ext));
            return path;
        }

        /// <summary>
        /// Deletes the item through its controller where the view deletes: its question answers
        /// delete from disk (Yes), take out of the project only (No, OK) or cancel. Else the item is
        /// removed from the workspace (the files stay on disk).
        /// </summary>
        public void DoDelete(CyPrjMgmtItem item, bool supportDelete, bool isEditing)
        {
            // Nothing happens while the node is being renamed.
            if (isEditing || item == null)
                return;

            CyCtrlr ctrlr;
            // The controller is looked up by the item's exact runtime type. When there is none, or
            // the view does not delete, the item is only taken out of the workspace.
            if (supportDelete && CyCtrlr.Controllers.TryGetValue(item.GetType(), out ctrlr))
            {
                CyStsMsgDisp.CyDialogResult answer = ctrlr.DeleteItem(item);
                // The path is read after the question so that the disk delete below uses the
                // item's current name.
                string path = item.VirtualName;
                // YES, NO and OK all exclude the item, but files leave the disk only on YES and
                // only when the exclusion succeeded. Any other answer changes nothing.
                if ((answer == CyStsMsgDisp.CyDialogResult.YES || answer == CyStsMsgDisp.CyDialogResult.NO ||
                     answer == CyStsMsgDisp.CyDialogResult.OK) && m_plugin.ExcludeItem(item, false).IsOk &&
                    answer == CyStsMsgDisp.CyDialogResult.YES)
                {
                    if (Directory.Exists(path))
                        Directory.Delete(path, true);
                    else
                        CyFile.Delete(path);
                }
            }
            else
                m_plugin.ExcludeItem(item, true);
            // Compared by reference, and done whatever the answer was, so the clipboard never
            // keeps the deleted item.
            if (ReferenceEquals(m_clipboardItem, item))
                m_clipboardItem = null;
            UpdateView();
        }
        #endregion

        #region CyExplorerWindowState
        /// <summary>
        /// The expanded and selected nodes of each view, kept with the workspace's user data so
        /// the explorer looks the same when the workspace is opened again.
        /// </summary>
        [Guid("6A0C2E71-3B5D-4F0B-9D8E-2C7A11F4B6D3"), CyTypeMapper]
        public class CyExplorerWindowState : ICyCustomData
        {
            /// <summary>
            /// Taken from the Guid attribute; LoadWorkspace uses it to find this state among the
            /// workspace's custom data.
            /// </summary>
            public static readonly Guid Guid = typeof(CyExplorerWindowState).GUID;

            private const int VERSION = 1;
            /// <summary>
            /// Per view: the ids of its expanded nodes and the id of its selected node; m_mode is
            /// the active tab.
            /// </summary>
            private readonly Dictionary<CyWrkspcViewMode, List<string>> m_expanded = new Dictionary<CyWrkspcViewMode, List<string>>();
            private readonly Dictionary<CyWrkspcViewMode, string> m_selected = new Dictionary<CyWrkspcViewMode, string>();
            private CyWrkspcViewMode m_mode;

            /// <summary>
            /// A node's id is the path of the names of the items from the root to the node; the
            /// workspace's own name is left out, so a workspace copied elsewhere or archived under
            /// another name keeps its state.
            /// </summary>
            public static string NodeIdMaker(CyTreeNode node)
            {
                if (node == null)
                    return string.Empty;
                var item = node.Tag as CyPrjMgmtItem;
                // Example: a workspace root gives "", its project Blinky gives "\Blinky", and a
                // file main.c in it gives "\Blinky\main.c". Nodes without an item use their Text.
                string own = item is CyPrjMgmtWrkspc ? string.Empty : item != null ? item.DisplayName : node.Text;
                return node.Parent != null ? NodeIdMaker(node.Parent) + "\\" + own : own;
            }

            public static CyExplorerWindowState Save(CyExplorerWindow window)
            {
                var state = new CyExplorerWindowState { m_mode = window.SelectedWrkspcViewMode };
                foreach (var pair in window.m_trees)
                {
                    var tree = pair.Value;
                    // Only expanded nodes are listed; a view without a selection gets no entry in
                    // m_selected.
                    state.m_expanded[pair.Key] = tree.GetAllNodesInTree().Where(n => n.IsExpanded).Select(n => NodeIdMaker(n)).ToList();
                    if (tree.SelectedNode != null)
                        state.m_selected[pair.Key] = NodeIdMaker(tree.SelectedNode);
                }
                return state;
            }

            internal void Restore(CyExplorerWindow window)
            {
                foreach (var pair in window.m_trees)
                {
                    List<string> expanded;
                    string selected;
                    m_expanded.TryGetValue(pair.Key, out expanded);
                    m_selected.TryGetValue(pair.Key, out selected);
                    // In a view with a saved list, any node not on it is collapsed; a view without
                    // a list keeps its nodes as built. When no node matches the saved selection,
                    // the tree's selection is left as it is.
                    foreach (CyTreeNode node in pair.Value.GetAllNodesInTree().ToList())
                    {
                        string id = NodeIdMaker(node);
                        if (expanded != null && expanded.Contains(id))
                            node.Expand();
                        else if (expanded != null)
                            node.Collapse();
                        if (id == selected)
                            pair.Value.SelectedNode = node;
                    }
                }
                // The active tab is restored after all trees are set up.
                window.SelectedWrkspcViewMode = m_mode;
            }

            public CySerializationMode DataType
            {
                // The state is stored as user data.
                get { return CySerializationMode.USER; }
            }

            public string CanonicalAnchor { get; set; }

            public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
            {
                return CyErr.Ok;
            }

            public ICyCustomData Clone()
            {
                // The lists are copied, so changing the clone does not change this state.
                var copy = new CyExplorerWindowState { m_mode = m_mode, CanonicalAnchor = CanonicalAnchor };
                foreach (var pair in m_expanded)
                    copy.m_expanded[pair.Key] = new List<string>(pair.Value);
                foreach (var pair in m_selected)
                    copy.m_selected[pair.Key] = pair.Value;
                return copy;
            }

            object ICloneable.Clone()
            {
                return Clone();
            }

            public XmlSchema GetSchema()
            {
                return null;
            }

            public void ReadXml(XmlReader reader)
            {
                // The callback returns true for the elements it consumes: "mode" sets the active
                // view, and "view" with a parsable mode attribute gives that view's optional
                // selected id and its list of expanded ids. Any other element is answered with
                // false.
                CyPrjMgmtSerializeValues.ReadTyped(reader, typeof(CyExplorerWindowState), VERSION, null, (r, v) =>
                {
                    CyWrkspcViewMode mode;
                    if (r.LocalName == "mode")
                    {
                        Enum.TryParse(CyPrjMgmtSerializeValues.ReadValue(r), out m_mode);
                        return true;
                    }
                    if (r.LocalName == "view" && Enum.TryParse(r["mode"], out mode))
                    {
                        if (r["selected"] != null)
                            m_selected[mode] = r["selected"];
                        m_expanded[mode] = CyPrjMgmtSerializeValues.ReadList(r);
                        return true;
                    }
                    return false;
                });
            }

            public void WriteXml(XmlWriter writer)
            {
                // The layout matches ReadXml: a mode element, then one view element per mode with
                // an optional selected attribute and one v element per expanded id. A selection is
                // written only for a mode that also has an expanded list.
                CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyExplorerWindowState), VERSION);
                CyPrjMgmtSerializeValues.WriteValue(writer, "mode", m_mode.ToString());
                foreach (var pair in m_expanded)
                {
                    writer.WriteStartElement("view");
                    writer.WriteAttributeString("mode", pair.Key.ToString());
                    string selected;
                    if (m_selected.TryGetValue(pair.Key, out selected))
                        writer.WriteAttributeString("selected", selected);
                    foreach (string id in pair.Value)
                        CyPrjMgmtSerializeValues.WriteValue(writer, "v", id);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
