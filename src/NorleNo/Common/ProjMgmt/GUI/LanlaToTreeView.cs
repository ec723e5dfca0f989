using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// This class is the Workspace Explorer tree view. It contains all the necessary fields and methods
    /// to handle the full creation and management of the workspace explorer.
    /// </summary>
    public abstract class CyPrjMgmtTreeView : CyTreeView, IEnumerable<CyPrjMgmtTreeNode>
    {
        protected delegate void UpdateNextLevelDelegate(CyPrjMgmtItem item, CyTreeNode itemNode, bool collapseChildren);
        private delegate void UpdateTreeViewDelegate();

        /// <summary>
        /// This class is an implemenation of the IComparer interface. It is used solely
        /// to do comparison between workspace items.
        /// </summary>
        internal class CyTreeViewNodeComparer : IComparer<CyTreeNode>
        {
            /// <summary>
            /// Compares the two items.
            /// </summary>
            /// <see cref="IComparer&lt;CyTreeNode&gt;.Compare"/>
            public int Compare(CyTreeNode x, CyTreeNode y)
            {
                // Ordering rule: nodes sharing a tag are equal, an untagged node sorts first, the
                // top design node sorts before any other, and everything else follows the items'
                // own CompareTo.
                int compareVal;
                if (ReferenceEquals(x, y))
                {
                    compareVal = 0;
                }
                else if (ReferenceEquals(x.Tag, y.Tag))
                {
                    compareVal = 0;
                }
                else if (x.Tag == null)
                {
                    compareVal = -1;
                }
                else if (y.Tag == null)
                {
                    compareVal = 1;
                }
                else if (x is CyTreeTopDesignNode)
                {
                    compareVal = -1;
                }
                else if (y is CyTreeTopDesignNode)
                {
                    compareVal = 1;
                }
                else
                {
                    // Both tags are assumed to be CyPrjMgmtItem here; any other non-null tag type
                    // throws InvalidCastException.
                    CyPrjMgmtItem one = (CyPrjMgmtItem)x.Tag;
                    CyPrjMgmtItem two = (CyPrjMgmtItem)y.Tag;
                    compareVal = one.CompareTo(two);
                }

                return compareVal;
            }
        }

        /// <summary>
        /// This constant is the internal name of the node format for when drag/drop operations are occurring.
        /// </summary>
        private const string TreeNodeFormat = "Tree Node Format";

        /// <summary>
        /// This constant is the drag/drop key state when only the CTRL key is pressed.
        /// </summary>
        private const int CtrlKeyState = 8;

        /// <summary>
        /// This event is raised when the title of the tree view has changed.
        /// </summary>
        private event EventHandler m_titleChanged;

        /// <summary>
        /// This flags is true when updating the tree view and false otherwise.
        /// </summary>
        private bool m_processingUpdateTreeViewCall;

        /// <summary>
        /// This field contains the design framework reference.
        /// </summary>
        protected WellaTo m_framework;

        /// <summary>
        /// This field is the root workspace.
        /// </summary>
        private CyPrjMgmtWrkspc m_rootWorkspace;

        /// <summary>
        /// This field is the index of the image that represents an item whose image could not be found.
        /// </summary>
        private int m_imageNotFoundIndex;

        /// <summary>
        /// This field contains the title that is displayed across the top of the tree view.
        /// </summary>
        private string m_title;

        /// <summary>
        /// This field is flag that is true when the controller is closing the workspace
        /// and false otherwise. This is use to track when the workspace is closing to
        /// prevent updating the tree when modifying the rootWorkspace.
        /// </summary>
        private bool m_closeInProgress;

        /// <summary>
        /// This field is the bold font.
        /// </summary>
        protected Font m_boldFont;

        /// <summary>
        /// This field is the normal font.
        /// </summary>
        protected Font m_normalFont;

        /// <summary>
        /// This field is the delegate to update the tree view.
        /// </summary>
        private UpdateTreeViewDelegate m_updateTreeViewDelegate;

        /// <summary>
        /// This is the parent control where we can get the latest Workspace Explorer settings
        /// </summary>
        protected CyExplorerWindow m_parent;

        /// <summary>
        /// This field is the cached result from m_parent.showWrkspc.  Cached just in
        /// case m_parent == null.
        /// </summary>
        private bool m_showingWrkspc;

        /// <summary>
        /// This controls the mode for what types of items are displayed in the tree
        /// </summary>
        protected CyWrkspcViewMode m_mode;

        /// <summary>
        /// This field contains the IDisposable object returned after suspending updates
        /// </summary>
        private IDisposable m_suspendObj;

        /// <summary>
        /// The lock object used for title changed thread synchronization.
        /// </summary>
        private readonly object m_lock = new object();

        #region Events

        /// <summary>
        /// This event is raised when the title of the tree view is changed.
        /// </summary>
        public event EventHandler TitleChanged
        {
            add
            {
                // The lock keeps concurrent subscribe and unsubscribe from losing a handler, since
                // the title may change from non-UI threads.
                lock (m_lock)
                {
                    m_titleChanged += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_titleChanged -= value;
                }
            }
        }

        #endregion

        #region interface properties

        public bool CloseInProgress
        {
            get { return m_closeInProgress; }
        }

        /// <summary>
        /// This indicates the ability to copy is availabled
        /// </summary>
        public virtual bool CanCopy
        {
            get { return true; }
        }

        /// <summary>
        /// This indicates the ability to cut is availabled
        /// </summary>
        public virtual bool CanCut
        {
            get { return true; }
        }

        internal virtual bool SupportDelete
        {
            get { return true; }
        }

        protected bool ShowWrkspc
        {
            // With no parent window the workspace node is shown by default.
            get { return m_parent == null || m_parent.ShowWrkspc; }
        }

        /// <summary>
        /// This is the project count.  This is public so menus may cache it.
        /// </summary>
        public int ProjectCount
        {
            get
            {
                if (Workspace == null)
                {
                    return 0;
                }
                else
                {
                    return Workspace.ProjectCount;
                }
            }
        }

        /// <summary>
        /// This is the workspace name.  This is public so menus may cache it.
        /// </summary>
        public string WorkspaceName
        {
            get
            {
                if (Workspace == null)
                {
                    return String.Empty;
                }
                else
                {
                    return Workspace.DisplayName;
                }
            }
        }

        /// <summary>
        /// This is the root workspace
        /// </summary>
        public CyPrjMgmtWrkspc Workspace
        {
            get
            {
                return m_rootWorkspace;
            }
            set
            {
                // The handler is moved from the old workspace to the new one so a closed workspace
                // can no longer trigger tree rebuilds.
                if (m_rootWorkspace != null)
                {
                    m_rootWorkspace.SubStructureModified -= m_rootWorkspace_SubStructureModified;
                }
                m_rootWorkspace = value;
                if (m_rootWorkspace != null)
                {
                    m_rootWorkspace.SubStructureModified += m_rootWorkspace_SubStructureModified;
                }
            }
        }

        /// <summary>
        /// This is the title of the tree view which is displayed across the top.
        /// </summary>
        public string Title
        {
            get { return m_title; }
            set
            {
                m_title = value;
                OnTitleChanged(EventArgs.Empty);
            }
        }

        internal CyWrkspcViewMode Mode
        {
            get { return m_mode; }
        }

        private static CyRfrMgr RfrMgr
        {
            get { return CyApp.GetCurrentApp().RfrMgr; }
        }

        #endregion


        #region ctor

        /// <summary>
        /// This method is the default contructor.
        /// </summary>
        /// <param name="framework">This parameter is the framework</param>
        /// <param name="parent">This is the parent control for invoking</param>
        protected CyPrjMgmtTreeView(WellaTo framework, CyExplorerWindow parent)
        {
            m_framework = framework;
            // Assigning through the property keeps subscription handling in one place; with null
            // nothing is subscribed.
            Workspace = null;
            ImageList = new CyTableViewBase.CyImageList();
            MakeId = CyExplorerWindow.CyExplorerWindowState.NodeIdMaker;
            HideSelection = false;

            //add the image not found image
            Bitmap bitmap = CyPrjMgmtResource.ImageNotFound;
            bitmap.MakeTransparent(Color.Magenta);
            ImageList.AddImage("ImageNotFound", bitmap);
            // Items whose image cannot be resolved fall back to this index.
            m_imageNotFoundIndex = ImageList.IndexOfKey("ImageNotFound");

            m_boldFont = new Font(Font, FontStyle.Bold);
            m_normalFont = new Font(Font, FontStyle.Regular);

            m_updateTreeViewDelegate = UpdateTreeView;

            //these settings should always be the same.
            m_parent = parent;
            // Cached so ChangeRootView can tell whether the setting actually changed.
            m_showingWrkspc = ShowWrkspc;
            Enabled = true;
            AllowDrop = true;
            Dock = System.Windows.Forms.DockStyle.Fill;
            ShowRootLines = false;
            ExpandAll();

            m_mode = CyWrkspcViewMode.ZZZ;

            m_closeInProgress = false;
            // The handle is created now so InvokeRequired and Invoke work even before the control
            // is shown.
            CreateHandle();

            // Only this comparer type triggers sorting in UpdateNextLevel; a different sorter
            // disables it.
            CyTreeViewNodeSorter = new CyTreeViewNodeComparer();
        }

        #endregion ctor

        #region updating, adding and renaming

        /// <summary>
        /// This calls the generic partent control to Update the view
        /// </summary>
        public void UpdateParentView()
        {
            m_parent.UpdateView();
        }

        /// <summary>
        /// This method updates the tree view by recreating and selecting the
        /// same selected node.
        /// </summary>
        internal void UpdateTreeView()
        {
            //Put this on the UI thread.  This helps with asynchronous
            //things like build and window close.
            if (InvokeRequired)
            {
                // Invoke blocks until the UI thread has run the update, so callers on other
                // threads see the rebuilt tree when this returns.
                Invoke(m_updateTreeViewDelegate);
                return;
            }

            // fix GIS 223 stack overflow on select
            if (m_processingUpdateTreeViewCall || IsUpdating)
            {
                // Re-entry is dropped rather than queued: selecting a node during the rebuild can
                // call back into this method, and a call made while the view is suspended by
                // BeginUpdate is ignored.
                return;
            }
            m_processingUpdateTreeViewCall = true;

            // settings title are really expensive to scroll, since it causes a complete
            // relayout, so only do it when needed
            bool fixScroll = true;
            // The node count taken before and after the rebuild decides whether items were
            // removed; only a shrinking tree forces an immediate refresh.
            List<CyTreeNode> preNodes = new List<CyTreeNode>(GetAllNodesInTree());
            int preCount = preNodes.Count;

            CyPrjMgmtItem selectedItem = SelectedNode == null ? null : SelectedNode.Tag as CyPrjMgmtItem;
            BeginUpdate();
            if (Workspace != null)
            {
                // Scroll fixing is only needed when the tree was cleared; when roots are rebuilt
                // in place the layout is kept.
                fixScroll = false;
                CreateRoots();
            }
            else
            {
                foreach (CyTreeNode item in Nodes)
                {
                    CyPrjMgmtTreeNode prjItemNode = (CyPrjMgmtTreeNode)item;
                    CleanUpSubTree(prjItemNode);
                }
                Nodes.Clear();
            }
            m_title = CyPrjMgmtResource.WorkspaceExplorerTitle;
            OnTitleChanged(EventArgs.Empty);
            // Selection is restored by item identity, not by node, because nodes may have been
            // replaced; if the item is gone nothing is selected.
            SetSelectedNode(selectedItem);
            EndUpdate();
            List<CyTreeNode> postNodes = new List<CyTreeNode>(GetAllNodesInTree());
            int postCount = postNodes.Count;
            if (postCount < preCount)
            {
                //Delete files or projects
                RfrMgr.RaiseEvent(CyRfrMgrAction.FORCE_IMMEDIATE_UPDATE, null);
            }

            if (fixScroll)
            {
                // the next two lines are necessary to fixup GIS 216
                Scrollable = false;
                Scrollable = true;
            }
            // This flag is not reset if anything above throws, which would leave later updates
            // silently skipped.
            m_processingUpdateTreeViewCall = false;
        }

        private bool SetSelectedNode(CyPrjMgmtItem item)
        {
            if (item == null)
            {
                SelectedNode = null;
                return true;
            }
            foreach (CyTreeNode node in GetAllNodesInTree())
            {
                if (ReferenceEquals(item, node.Tag))
                {
                    SelectedNode = node;
                    return true;
                }
            }
            SelectedNode = null;
            return false;
        }

        protected virtual ICollection<CyPrjMgmtItem> GetRoots()
        {
            ICollection<CyPrjMgmtItem> items;
            if (ShowWrkspc)
            {
                items = new List<CyPrjMgmtItem>();
                items.Add(Workspace);
            }
            else
            {
                // Without the workspace node, the workspace's direct items become the roots;
                // Workspace must not be null here.
                items = Workspace.Items;
            }
            return items;
        }


        private void CreateRoots()
        {
            ICollection<CyPrjMgmtItem> items = GetRoots();
            AddRoots(items);
            // Root lines are needed only when several roots stand side by side.
            ShowRootLines = !ShowWrkspc;
        }

        private void AddRoots(ICollection<CyPrjMgmtItem> items)
        {

            // Removals are collected first because the Nodes collection cannot be changed while it
            // is enumerated.
            List<CyTreeNode> toRemove = new List<CyTreeNode>();
            foreach (CyTreeNode node in Nodes)
            {
                CyPrjMgmtTreeNode prjItemNode = (CyPrjMgmtTreeNode)node;
                prjItemNode.Refresh(this);
                // A root survives only if its item is still among the roots and not hidden in the
                // current mode; survivors are updated recursively.
                if (items.Contains((CyPrjMgmtItem)node.Tag) && !IrrelevantNodeForMode((CyPrjMgmtItem)node.Tag))
                {
                    UpdateTreeView((CyPrjMgmtItem)node.Tag, prjItemNode);
                }
                else
                {
                    toRemove.Add(node);
                }
            }
            foreach (CyTreeNode node in toRemove)
            {
                CyPrjMgmtTreeNode prjItemNode = node as CyPrjMgmtTreeNode;
                // Detached before disposal so the tree never holds a disposed node.
                Nodes.Remove(node);
                CleanUpSubTree(prjItemNode);
            }

            List<CyPrjMgmtItem> toAdd = new List<CyPrjMgmtItem>();
            foreach (CyPrjMgmtItem item in items)
            {
                if (!IrrelevantNodeForMode(item))
                {
                    bool found;

                    found = false;
                    // Matching is by reference, so an equal but distinct item object would get a
                    // new node.
                    foreach (CyTreeNode node in Nodes)
                    {
                        if (ReferenceEquals(node.Tag, item))
                        {
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        toAdd.Add(item);
                    }
                }
            }
            foreach (CyPrjMgmtItem item in toAdd)
            {
                CyTreeNode node = CreateNode(item);
                CyPrjMgmtTreeNode prjItemNode = (CyPrjMgmtTreeNode)node;
                prjItemNode.Refresh(this);
                Nodes.Add(node);
                UpdateTreeView(item, node);
            }
        }

        /// <summary>
        /// Synchronises one level: adds nodes for new relevant items, drops nodes for hidden or
        /// vanished ones, recurses through updateDel, then re-sorts.
        /// </summary>
        protected void UpdateNextLevel(CyPrjMgmtItem currentItem, CyTreeNode currentItemsNode, IEnumerable<CyPrjMgmtItem> list, bool collapseChildren, UpdateNextLevelDelegate updateDel)
        {
            bool create;
            bool irrelevant;
            CyPrjMgmtTreeNode itemNode = null;

            foreach (CyPrjMgmtItem item in list)
            {
                create = false;
                irrelevant = IrrelevantNodeForMode(item);

                // Lookup here uses Equals, unlike the reference match used for roots.
                itemNode = GetItemsNode(currentItemsNode.Nodes, item);

                if (itemNode != null)
                {
                    if (irrelevant && currentItemsNode.Nodes.Contains(itemNode))
                    {
                        currentItemsNode.Nodes.Remove(itemNode);
                        CleanUpSubTree(itemNode);
                    }
                }
                else if (!irrelevant)
                {
                    itemNode = CreateNode(item);
                    currentItemsNode.Nodes.Add(itemNode);
                    create = true;
                }

                if (!irrelevant)
                {
                    // Recursion happens before the new node is collapsed or expanded so its
                    // children already exist.
                    updateDel(item, itemNode, collapseChildren);
                }
                if (create)
                {
                    if (collapseChildren)
                    {
                        itemNode.Collapse();
                    }
                    else
                    {
                        itemNode.ExpandUp();
                    }
                }
            }

            List<CyPrjMgmtTreeNode> toRemove = new List<CyPrjMgmtTreeNode>();
            foreach (CyTreeNode node in currentItemsNode.Nodes)
            {
                CyPrjMgmtTreeNode prjItemNode = (CyPrjMgmtTreeNode)node;
                prjItemNode.Refresh(this);
                bool found = false;
                foreach (CyPrjMgmtItem item in list)
                {
                    // The top design node is always kept, regardless of the item list.
                    if (node is CyTreeTopDesignNode)
                    {
                        found = true;
                        break;
                    }
                    if (item == node.Tag)
                    {
                        found = true;
                        break;
                    }
                }
                // Nodes flagged AlwaysShown stay even with no matching item.
                if (!found && !prjItemNode.AlwaysShown)
                {
                    toRemove.Add(prjItemNode);
                }
            }

            foreach (CyPrjMgmtTreeNode prjItemNode in toRemove)
            {
                currentItemsNode.Nodes.Remove(prjItemNode);
                CleanUpSubTree(prjItemNode);
            }

            if (currentItem is CyPrjMgmtProjectPrivoNoExe)
            {
                // The current project of the workspace is drawn bold, every other project normal.
                currentItemsNode.NodeFont = Workspace.CurrentProject == currentItem ? m_boldFont : m_normalFont;
            }

            // Sorting runs once per level after all changes, keeping children in comparer order.
            if (CyTreeViewNodeSorter is CyTreeViewNodeComparer)
            {
                Sort();
            }
        }

        private CyPrjMgmtTreeNode GetItemsNode(CyTreeNodeCollection nodes, CyPrjMgmtItem item)
        {
            foreach (CyTreeNode node in nodes)
            {
                if (node.Tag != null && node.Tag.Equals(item))
                {
                    return (CyPrjMgmtTreeNode)node;
                }
            }
            return null;
        }

        /// <summary>
        /// This method updates the tree view by recreating and selecting the
        /// same selected node.
        /// </summary>
        protected virtual void UpdateTreeView(CyPrjMgmtItem currentItem, CyTreeNode currentItemsNode, bool collapseChildren = false)
        {
            // Only containers have children to synchronise; every node still gets its name
            // refreshed.
            ICyBaseContainer baseContainer = currentItem as ICyBaseContainer;
            if (baseContainer != null)
            {
                UpdateNextLevel(currentItem, currentItemsNode, baseContainer, collapseChildren, UpdateTreeView);
            }

            CyPrjMgmtTreeNode prjMgmtTreeNode = (CyPrjMgmtTreeNode)currentItemsNode;
            prjMgmtTreeNode.UpdateName();
        }

        protected virtual bool IrrelevantNodeForMode(CyPrjMgmtItem item)
        {
            return item.Hidden;
        }

        /// <summary>
        /// This method puts a node in rename mode.
        /// </summary>
        /// <param name="node">This method tries to put this node in rename mode</param>
        public void PutNodeInRenameMode(CyTreeNode node)
        {
            // Rename is a no-op for a null node.
            Rename(node);
        }

        /// <summary>
        /// This method puts a node in rename mode.
        /// </summary>
        /// <param name="item">This method tries to put this item's node in rename mode</param>
        public void PutNodeInRenameMode(ICyPrjMgmtItem item)
        {
            CyTreeNode node = Find(item);
            if (node != null)
            {
                PutNodeInRenameMode(node);
            }
        }

        /// <summary>
        /// This method tries to locate the node with a tag that matches the list.
        /// This method looks from the designated top node downwards.
        /// </summary>
        /// <param name="item">This object is the tag we are searching for</param>
        /// <returns>If null, then the node is not found or the list is null</returns>
        public CyTreeNode Find(ICyPrjMgmtItem item)
        {
            return Find(Nodes, item);
        }

        private CyTreeNode Find(IEnumerable nodes, ICyPrjMgmtItem item)
        {
            if (item != null)
            {
                foreach (CyTreeNode node in nodes)
                {
                    // Depth-first search by reference; the first match in tree order wins.
                    if (ReferenceEquals(item, node.Tag))
                    {
                        return node;
                    }
                    CyTreeNode retVal = Find(node.Nodes, item);
                    if (retVal != null)
                    {
                        return retVal;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This method puts the node in rename mode.
        /// </summary>
        private void Rename(CyTreeNode node)
        {
            if (node != null)
            {
                SelectedNode = node;
                // Label editing is enabled per node only for the duration of a rename.
                node.LabelEdit = true;
                if (!node.IsEditing)
                {
                    CyPrjMgmtItem item = (CyPrjMgmtItem)node.Tag;
                    if (item != null)
                    {
                        // The editor starts from the item's display name, which may differ from
                        // the node text.
                        node.Text = item.DisplayName;
                    }
                    node.BeginEdit();
                }
            }
        }

        /// <summary>
        /// This method finishes up the rename action.
        /// </summary>
        protected override void OnAfterLabelEdit(CyNodeLabelEditEventArgs e)
        {
            BeginUpdate();
            // An empty label cancels the edit and leaves the item unchanged.
            if (String.IsNullOrEmpty(e.Label))
            {
                e.LabelEditResult = CyNodeLabelEditResult.Cancel;
                e.Node.LabelEdit = false;
            }
            else
            {
                CyPrjMgmtItem item = e.Node.Tag as CyPrjMgmtItem;
                Trace.Assert(item != null,
                             "Workspace Explorer tree node not correctly created. The Tag should contain a CyPrjMgmtItem.");
                string oldName = item.DisplayName;
                string newName = e.Label;
                bool errHandled;
                CyErr err = RenameItem(item, newName, out errHandled);
                if (err.IsNotOk)
                {
                    // On failure the editor reopens so the user can correct the name; EndUpdate
                    // must still be balanced before the early return.
                    e.LabelEditResult = CyNodeLabelEditResult.CancelAndResumeEditing;
                    // Rename may already have shown its own message, in which case none is added
                    // here.
                    if (!errHandled) // if already handled, don't annoy the user with another message
                    {
                        prj.CannotRename(CyApp.CurrentMsgMgr, oldName, newName, err.Message);
                    }
                    EndUpdate();
                    return;
                }
                e.Node.LabelEdit = false;
                e.Node.Text = e.Label;
                m_parent.UpdateView();
                RfrMgr.RaiseEvent(CyRfrMgrAction.FORCE_IMMEDIATE_UPDATE, null);
            }

            if (e.Node != null)
            {
                CyPrjMgmtTreeNode node = (CyPrjMgmtTreeNode)e.Node;
                if (node.Tag != null)
                {
                    node.UpdateName();
                }
            }
            EndUpdate();
            base.OnAfterLabelEdit(e);
        }

        /// <summary>
        /// This method finishes up the rename action.
        /// </summary>
        protected override void OnAfterLabelEditComplete(EventArgs e)
        {
            // The full rebuild waits until editing ends, because rebuilding while the editor is
            // open would disturb it.
            UpdateTreeView();
            base.OnAfterLabelEditComplete(e);
        }

        internal static CyErr RenameItem(CyPrjMgmtItem item, String newName, out bool errHandled)
        {
            errHandled = false;
            CyRfrMgr rfrMgr = CyApp.GetCurrentApp().RfrMgr;
            CyErr ret;
            // Refresh tickets are held back while renaming so listeners see one consistent change
            // when the suspension is disposed.
            using (rfrMgr.SuspendDistributeTkts("CyTreeView.RenameItem"))
            {
                ret = item.Rename(newName, CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER);
            }
            return ret;
        }

        #endregion updating, adding and renaming

        /// <summary>
        /// This method finds the controller registered for the item's type,
        /// creates a node for the item with it and returns that node.
        /// </summary>
        protected CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item)
        {
            // Every item type shown in the tree must have a registered controller; otherwise the
            // lookup below throws KeyNotFoundException.
            Trace.Assert(CyCtrlr.Controllers.ContainsKey(item.GetType()), item.GetType() + " not found in dictionary.");
            CyPrjMgmtTreeNode node = CyCtrlr.Controllers[item.GetType()].CreateNode(item, m_mode, Font);
            node.Refresh(this);
            return node;
        }

        #region setting tree view options and event raising

        /// <summary>
        /// This method raises the TitleChanged event.
        /// </summary>
        protected virtual void OnTitleChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_titleChanged, this, e);
        }

        protected virtual bool Contains(IEnumerable nodes, CyPrjMgmtItem item)
        {
            foreach (CyTreeNode node in nodes)
            {
                if (node.Tag != null && node.Tag.Equals(item))
                {
                    return true;
                }
            }
            return false;
        }

        internal void ChangeRootView(bool showWrkspc)
        {
            // Repeated calls with the same setting do nothing; the new setting is recorded even
            // when no workspace is open.
            if (showWrkspc == m_showingWrkspc)
            {
                return;
            }
            m_showingWrkspc = showWrkspc;

            if (Workspace == null)
            {
                return;
            }

            BeginUpdate();
            if (showWrkspc)
            {
                // Existing root nodes are copied out before Nodes is cleared, then reparented
                // under a fresh workspace node.
                List<CyTreeNode> list = new List<CyTreeNode>();
                foreach (CyTreeNode node in Nodes)
                {
                    list.Add(node);
                }
                
                CyPrjMgmtTreeNode wrkspcRoot = CreateNode(Workspace);
                Nodes.Clear();
                wrkspcRoot.Nodes.AddRange(list.ToArray());
                Nodes.Add(wrkspcRoot);
                wrkspcRoot.Expand();
                wrkspcRoot.Refresh(this);
            }
            else
            {
                // Assumes the single root is the workspace node when switching it off.
                CyPrjMgmtTreeNode wrkspcRoot = (CyPrjMgmtTreeNode)Nodes[0];
                CyTreeNodeCollection nodes = wrkspcRoot.Nodes;
                // The workspace node is disposed while its children are still read from its
                // collection afterwards.
                wrkspcRoot.Dispose();

                Nodes.Clear();
                foreach (CyTreeNode node in nodes)
                {
                    Nodes.Add(node);
                }
            }

            EndUpdate();
        }

        protected void CleanUpSubTree(CyPrjMgmtTreeNode root)
        {
            // Children are disposed before their parent, depth first.
            foreach (CyTreeNode node in root.Nodes)
            {
                CyPrjMgmtTreeNode prjItemNode = (CyPrjMgmtTreeNode)node;
                CleanUpSubTree(prjItemNode);
            }
            root.Dispose();
        }

        /// <summary>
        /// This method gets an enumerable tree view for iterative navigation.
        /// </summary>
        /// <returns>Never returns null.</returns>
        private IEnumerable<CyPrjMgmtTreeNode> GetEnumerableTreeView()
        {
            return GetEnumerableTreeView(this);
        }

        /// <summary>
        /// This method gets an enumerable tree view for iterative navigation.
        /// </summary>
        /// <returns>Never returns null.</returns>
        private IEnumerable<CyPrjMgmtTreeNode> GetEnumerableTreeView(CyPrjMgmtTreeView treeView)
        {
            // Pre-order walk: each node is yielded before its descendants; nodes that are not
            // CyPrjMgmtTreeNode come through as null.
            foreach (CyTreeNode node in treeView.Nodes)
            {
                CyPrjMgmtTreeNode cyNode = node as CyPrjMgmtTreeNode;
                yield return cyNode;
                foreach (CyTreeNode childnode in GetEnumerableTreeView(node))
                {
                    CyPrjMgmtTreeNode prjItemNode = childnode as CyPrjMgmtTreeNode;
                    yield return prjItemNode;
                }
            }
        }

        private static IEnumerable<CyPrjMgmtTreeNode> GetEnumerableTreeView(CyTreeNode node)
        {
            foreach (CyTreeNode childnode in node.Nodes)
            {
                CyPrjMgmtTreeNode cyChild = childnode as CyPrjMgmtTreeNode;
                yield return cyChild;
                foreach (CyTreeNode descendant in GetEnumerableTreeView(childnode))
                {
                    CyPrjMgmtTreeNode prjItemNode = descendant as CyPrjMgmtTreeNode;
                    yield return prjItemNode;
                }
            }
        }

        #region updates

        protected override void UpdatesSuspending()
        {
            base.UpdatesSuspending();
            // Refresh tickets are held back for as long as tree updates are suspended.
            m_suspendObj = RfrMgr.SuspendDistributeTkts("CyPrjMgmtTreeView.UpdatesSuspending");
        }

        protected override void UpdatesResuming()
        {
            base.UpdatesResuming();
            // Resuming assumes a matching suspend stored the handle; without one this throws
            // NullReferenceException.
            m_suspendObj.Dispose();
            m_suspendObj = null;
        }

        #endregion updates

        #endregion setting tree view options and event raising

        #region drag/drop

        /// <summary>
        /// This event handler gets called when an item is dragged.  This sets
        /// up the drop data and allows items to be moved.
        /// </summary>
        protected override void OnItemDrag(CyTreeViewItemDragEventArgs e)
        {
            DataObject item = new DataObject(TreeNodeFormat, e.Node);
            // DoDragDrop blocks until the drop finishes, so base.OnItemDrag runs after the drop.
            DoDragDrop(item, DragDropEffects.Move);
            base.OnItemDrag(e);
        }

        /// <summary>
        /// This event handles the event of objects dropped.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
            {
                DropFile(drgevent);
            }
            else if (drgevent.Data.GetDataPresent(TreeNodeFormat))
            {
                // This is a workspace explorer object being dragged.
                if (DropTreeNode(drgevent))
                {
                    return;
                }
            }
            else if (drgevent.Data.GetDataPresent(typeof(CyDragDropComponentImport)))
            {
                CyTreeNode dropNode = GetNodeAt(PointToClient(new Point(drgevent.X, drgevent.Y)));
                if (dropNode != null)
                {
                    ICyComponentManager componentManager = dropNode.Tag as ICyComponentManager;
                    if (componentManager != null)
                    {
                        CyDragDropComponentImport data =
                            drgevent.Data.GetData(typeof(CyDragDropComponentImport)) as CyDragDropComponentImport;

                        //Pass data to the build manager interface to handle
                        CyPrjMgr.GetAppPlugin().StartImportComponentDialog(componentManager,
                                                                           data.ComponentName, data.ProjectPath);
                    }
                }
            }
            base.OnDragDrop(drgevent);
        }

        /// <summary>
        /// This method handles Tree drag-and-drop of objects onto an existing node.
        /// </summary>
        private bool DropTreeNode(DragEventArgs e)
        {
            CyTreeNode dragNode = (CyTreeNode)e.Data.GetData(TreeNodeFormat);
            CyTreeNode dropNode = GetNodeAt(PointToClient(new Point(e.X, e.Y)));

            // Dropping onto the node's current parent is ignored.
            if (dragNode != null && dropNode != null && dragNode.Parent != dropNode)
            {
                CyPrjMgmtItem dragPrjMgmtItem = dragNode.Tag as CyPrjMgmtItem;
                CyPrjMgmtBaseContainer dropPrjMgmtItem =
                    dropNode.Tag as CyPrjMgmtBaseContainer;

                // Restricted-name files are recreated in the target so they get the name the
                // target requires, then the original is removed.
                if (dragPrjMgmtItem is CyPrjMgmtNameRestrictedFile)
                {
                    // if the file name is restricted, the name must change when moved
                    CyPrjMgmtFile file = (CyPrjMgmtNameRestrictedFile)dragPrjMgmtItem;
                    CyErr err;
                    file = CyPrjMgr.GetAppPlugin().CreatePrjMgmtFile(file.VirtualName, file.BuildType, dropPrjMgmtItem, out err);
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(CyApp.CurrentMsgMgr, dragPrjMgmtItem.VirtualName, err.Message);
                        base.OnDragDrop(e);
                        return true;
                    }
                    if (file != null)
                    {
                        ICyBaseContainer dragFolder = dragPrjMgmtItem.Parent;
                        err = dragFolder.RemoveItem(dragPrjMgmtItem);
                        if (err.IsNotOk)
                        {
                            prj.FailedRemovingItem(CyApp.CurrentMsgMgr, dragPrjMgmtItem.DisplayName, dragFolder.DisplayName, err.Message);
                        }
                        else
                        {
                            err = dropPrjMgmtItem.AddFile(file);
                            if (err.IsNotOk)
                            {
                                // If adding the new file fails, the original is put back into its
                                // old folder.
                                dragFolder.AddFile((CyPrjMgmtFile)dragPrjMgmtItem);
                                prj.CannotAdd(CyApp.CurrentMsgMgr, file.VirtualName, err.Message);
                            }
                        }
                    }
                    base.OnDragDrop(e);
                    return true;
                }
                else if (dragPrjMgmtItem != null && dropPrjMgmtItem != null)
                {
                    CyPrjMgmtComponent dropComponentContainer =
                        dropPrjMgmtItem as CyPrjMgmtComponent;
                    if (dropComponentContainer == null)
                    {
                        dropComponentContainer = dropPrjMgmtItem.GetAncestorOfType<CyPrjMgmtComponent>();
                    }

                    // Component files and folders are imported rather than reparented when either
                    // end lies inside a component.
                    if (dropComponentContainer != null ||
                        dragPrjMgmtItem is CyPrjMgmtComponent)
                    {
                        CyPrjMgmtComponent realDragComponentContainer =
                            dragPrjMgmtItem as CyPrjMgmtComponent;
                        if (realDragComponentContainer == null)
                        {
                            realDragComponentContainer = dragPrjMgmtItem.GetAncestorOfType<CyPrjMgmtComponent>();
                        }

                        if (dragPrjMgmtItem is CyPrjMgmtFile)
                        {
                            CyPrjMgmtFile fileToAdd;
                            CyErr err = CyPrjMgr.GetAppPlugin().ImportComponentFile(realDragComponentContainer,
                                (CyPrjMgmtFile)dragPrjMgmtItem,
                                dropComponentContainer,
                                (CyPrjMgmtPhyFolder)dropPrjMgmtItem,
                                true, out fileToAdd);
                            if (err.IsNotOk)
                            {
                                Trace.Fail(err.Message);
                            }
                            else if (err.IsOk && fileToAdd != null)
                            {
                                // Without Ctrl alone the original is removed, making the drop a
                                // move; Ctrl alone keeps it, making it a copy.
                                if (fileToAdd.Parent != dragPrjMgmtItem.Parent && e.KeyState != CtrlKeyState)
                                {
                                    err = dragPrjMgmtItem.Parent.RemoveItem(dragPrjMgmtItem);
                                }

                                if (!CyBasic.StringEqual(fileToAdd.VirtualName, dragPrjMgmtItem.VirtualName))
                                {
                                    ICyDocument doc = null;
                                    // An open document for the old file is closed before the file
                                    // is deleted from disk.
                                    if(m_framework.DocumentManager.TryGetDocument(dragPrjMgmtItem.VirtualName, out doc) && (e.KeyState != CtrlKeyState))
                                    {
                                        m_framework.DocumentManager.Close(new ICyLoadedFile[] { doc });
                                    }

                                    if (e.KeyState != CtrlKeyState)
                                    {
                                        CyFile.Delete(dragPrjMgmtItem.VirtualName);
                                    }
                                }
                            }
                        }
                        else if (dragPrjMgmtItem is CyPrjMgmtPhyFolder)
                        {
                            CyPrjMgmtPhyFolder realDragPrjMgmtPhysFolder = (CyPrjMgmtPhyFolder)dragPrjMgmtItem;
                            CyPrjMgmtComponent realRealDragComponentContainer = realDragPrjMgmtPhysFolder as CyPrjMgmtComponent;
                            if (realRealDragComponentContainer == null)
                            {
                                realRealDragComponentContainer = realDragPrjMgmtPhysFolder.GetAncestorOfType<CyPrjMgmtComponent>();
                            }

                            // Find out if this is an internal drag/drop.  If it is, we want to simply move the folder in the Workspace explorer.
                            // If it is external, we need to move the files into the component and project folders.

                            if (!CyBasic.StringEqual(dropPrjMgmtItem.VirtualName, realDragPrjMgmtPhysFolder.VirtualName))
                            {
                                ICollection<CyPair<CyPrjMgmtFile, CyPrjMgmtFile>> filePairs;
                                CyErr err = CyPrjMgr.GetAppPlugin().ImportComponentFolder(realRealDragComponentContainer,
                                    realDragPrjMgmtPhysFolder,
                                    dropPrjMgmtItem, out filePairs);
                                if (err.IsOk)
                                {
                                    foreach (CyPair<CyPrjMgmtFile, CyPrjMgmtFile> pair in filePairs)
                                    {
                                        CyPrjMgmtFile oldFile = pair.First;
                                        CyPrjMgmtFile newFile = pair.Second;
                                        if (oldFile.Parent != newFile.Parent)
                                        {
                                            // Each imported file replaces its source: the source
                                            // is removed from its old parent and its file deleted
                                            // if the path changed.
                                            oldFile.Parent.RemoveItem(oldFile);
                                        }
                                        if (!CyBasic.StringEqual(oldFile.VirtualName, newFile.VirtualName))
                                        {
                                            CyFile.Delete(oldFile.VirtualName);
                                        }
                                    }
                                    // Once its files have moved out, the source folder is removed
                                    // if empty.
                                    realDragPrjMgmtPhysFolder.DeleteEmpty();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Items outside components are simply reparented.
                        CyErr err = dragPrjMgmtItem.UpdateParent(dropPrjMgmtItem);
                        if (err.IsOk)
                        {
                            UpdateTreeView();
                        }
                        else
                        {
                            prj.FailedAddingItem(CyApp.CurrentMsgMgr, dropPrjMgmtItem.DisplayName,
                                                 dragPrjMgmtItem.DisplayName, err.Message);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This method handles dropping a file in which a file was dragged and/or dropped onto
        /// an existing node.
        /// </summary>
        private void DropFile(DragEventArgs e)
        {
            string[] draggedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
            CyTreeNode dropNode = GetNodeAt(PointToClient(new Point(e.X, e.Y)));

            if (draggedFiles != null && dropNode != null)
            {
                ICyBaseContainer prjMgmtItem = dropNode.Tag as ICyBaseContainer;
                if (prjMgmtItem != null)
                {
                    // Each file is tried on its own; one failure is reported and the rest still go
                    // in.
                    foreach (string path in draggedFiles)
                    {
                        CyErr err;
                        CyBuildType buildType =
                            CyBuildType.GetDefaultBuildTypeForFileExtention(Path.GetExtension(path));
                        CyPrjMgmtFile toAdd = CyPrjMgr.GetAppPlugin().CreatePrjMgmtFile(path, buildType, prjMgmtItem, out err);
                        if (err.IsNotOk)
                        {
                            prj.CannotAdd(CyApp.CurrentMsgMgr, path, err.Message);
                        }
                        else if (toAdd != null)
                        {
                            err = prjMgmtItem.AddFile(toAdd);
                            if (err.IsNotOk)
                            {
                                prj.CannotAdd(CyApp.CurrentMsgMgr, path, err.Message);
                            }
                        }
                    }
                    UpdateTreeView();
                }
            }
        }

        /// <summary>
        /// This method sets the drag/drop allowable effect.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            CheckDropValidity(drgevent);
            base.OnDragEnter(drgevent);
        }

        /// <summary>
        /// This method sets the drag/drop allowable effect.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            CheckDropValidity(drgevent);
            base.OnDragOver(drgevent);
        }

        /// <summary>
        /// This method checks to see whether the target can accept a drop of the data that is being dragged
        /// over or onto it.
        /// </summary>
        /// <param name="e">This parameter stores the relevant data for the drop.</param>
        protected virtual void CheckDropValidity(DragEventArgs e)
        {
            // Starts as None so any path that does not approve leaves the drop refused.
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] draggedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                CyTreeNode dropNode = GetNodeAt(PointToClient(new Point(e.X, e.Y)));

                if (draggedFiles != null && dropNode != null)
                {
                    CyPrjMgmtItem dropPrjMgmtItem = dropNode.Tag as CyPrjMgmtItem;
                    if (dropPrjMgmtItem != null)
                    {
                        bool canAdopt = true;
                        CyCtrlr controller = CyCtrlr.Controllers[dropPrjMgmtItem.GetType()];
                        foreach (string file in draggedFiles)
                        {
                            // A file drop is allowed only if every dragged file can be adopted;
                            // one refusal blocks all.
                            canAdopt &= controller.CanAdopt(dropPrjMgmtItem, file);
                        }
                        if (canAdopt)
                        {
                            e.Effect = DragDropEffects.Copy;
                        }
                    }
                }
            }
            else if (e.Data.GetDataPresent(TreeNodeFormat))
            {
                CyTreeNode dragNode = (CyTreeNode)e.Data.GetData(TreeNodeFormat);
                CyTreeNode dropNode = GetNodeAt(PointToClient(new Point(e.X, e.Y)));

                if (dragNode != null && dropNode != null)
                {
                    CyPrjMgmtItem dragTag = dragNode.Tag as CyPrjMgmtItem;
                    CyPrjMgmtItem dropTag = dropNode.Tag as CyPrjMgmtItem;
                    if (dragTag != null && dropTag != null
                        && CyCtrlr.Controllers[dropTag.GetType()].CanAdopt(dropTag, dragTag))
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
            }
            else if (e.Data.GetDataPresent(typeof(CyDragDropComponentImport)))
            {
                CyTreeNode dropNode = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
                if (dropNode != null)
                {
                    ICyComponentManager componentManger = dropNode.Tag as ICyComponentManager;
                    if (componentManger != null)
                    {
                        e.Effect = DragDropEffects.Copy;
                    }
                }
            }
        }

        #endregion drag/drop

        /// <summary>
        /// This method fires when a tree node is clicked.
        /// </summary>
        protected override void OnNodeMouseClick(CyTreeNodeMouseClickEventArgs e)
        {
            CyTreeNode node = e.Node;
            if (node != null)
            {
                if (node.IsEditing)
                {
                    node.EndEdit(CyNodeLabelEditResult.Commit);
                }
                SelectedNode = node;

                if (e.Button == MouseButtons.Right)
                {
                    if (node.Tag != null)
                    {
                        CyPopupMenu prjMgmtContextMenu =
                            CyCtrlr.Controllers[node.Tag.GetType()].GetCtrlContextMenu(m_framework,
                                                                                       node.Tag as CyPrjMgmtItem,
                                                                                       m_mode);
                        if (prjMgmtContextMenu != null)
                        {
                            prjMgmtContextMenu.UpdateLinksAndShow(this, e.Location);
                        }
                    }
                }
            }
            base.OnNodeMouseClick(e);
        }

        /// <summary>
        /// This enter makes Enter invoke the default selected menu item.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (SelectedNode != null)
            {
                // The Apps key or Shift+F10 opens the context menu at the node's lower-left
                // corner, as a right click would.
                if (e.KeyData == Keys.Apps || (e.Shift && ((e.KeyData & Keys.F10) == Keys.F10)))
                {
                    OnNodeMouseClick(new CyTreeNodeMouseClickEventArgs(SelectedNode, MouseButtons.Right, 1,
                                                                       SelectedNode.Bounds.Left,
                                                                       SelectedNode.Bounds.Bottom, 0));
                    e.Handled = true;
                }
                else if (e.KeyData == Keys.Return)
                {
                    CyPrjMgmtTreeNode node = SelectedNode as CyPrjMgmtTreeNode;
                    node.HandleDoubleClick(m_framework);
                    e.Handled = true;
                }
                else if (e.Alt && ((e.KeyData & Keys.Return) == Keys.Return))
                {
                    m_framework.RaiseCommand(CyPrjMgr.PropertiesContextMenuId);
                    e.Handled = true;
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// The on collapse method sets the image when a node is collapsed.
        /// </summary>
        protected override void OnAfterCollapse(CyTreeViewEventArgs e)
        {
            CyPrjMgmtTreeNode prjMgmtTreeNode = (CyPrjMgmtTreeNode)e.Node;
            string imageKey = prjMgmtTreeNode.CollapsedImageKey;
            // Images are added to the list lazily, keyed by name, on first use.
            if (!ImageList.ContainsKey(imageKey))
            {
                ImageList.AddImage(imageKey, prjMgmtTreeNode.CollapsedImage);
            }
            e.Node.ImageIndex = ImageList.IndexOfKey(imageKey);
            base.OnAfterCollapse(e);

            RfrMgr.RaiseEvent(CyRfrMgrAction.FORCE_IMMEDIATE_UPDATE, null);
        }

        /// <summary>
        /// The on expand method sets the image when a node is expanded.
        /// </summary>
        protected override void OnAfterExpand(CyTreeViewEventArgs e)
        {
            CyPrjMgmtTreeNode prjMgmtTreeNode = (CyPrjMgmtTreeNode)e.Node;
            string imageKey = prjMgmtTreeNode.ExpandedImageKey;
            if (!ImageList.ContainsKey(imageKey))
            {
                ImageList.AddImage(imageKey, prjMgmtTreeNode.ExpandedImage);
            }
            e.Node.ImageIndex = ImageList.IndexOfKey(imageKey);
            base.OnAfterExpand(e);

            RfrMgr.RaiseEvent(CyRfrMgrAction.FORCE_IMMEDIATE_UPDATE, null);
        }

        /// <summary>
        /// This method allows items to expand when they are able to be expanded.
        /// </summary>
        protected override void OnBeforeCollapse(CyTreeViewCancelEventArgs e)
        {
            // Nodes that declare themselves not collapsible refuse to collapse.
            if (e.Node is ICyTreeNode && !(e.Node as ICyTreeNode).IsCollapsible)
            {
                e.Cancel = true;
            }
            base.OnBeforeCollapse(e);
        }

        protected override void OnAfterSelect(CyTreeViewEventArgs e)
        {
            setDispName(SelectedNode);
            base.OnAfterSelect(e);
        }

        private void setDispName(CyTreeNode node)
        {
            string name = CyPrjMgmtResource.WorkspaceExplorerTitle;
            // A selected project leaves the title plain; otherwise the project count is appended,
            // singular for exactly one.
            if (node != null && node.Tag is CyPrjMgmtProject)
            {
                name = CyPrjMgmtResource.WorkspaceExplorerTitle;
            }
            else if (WorkspaceName != null)
            {
                name = CyPrjMgmtResource.WorkspaceExplorerTitle + " (" + ProjectCount +
                       (ProjectCount == 1 ? " project)" : " projects)");
            }

            Title = name;
        }
        /// <summary>
        /// This method fires when a tree node is double clicked.
        /// </summary>
        protected override void OnNodeMouseDoubleClick(CyTreeNodeMouseClickEventArgs e)
        {
            CyPrjMgmtTreeNode item = e.Node as CyPrjMgmtTreeNode;
            // Double-click toggles expansion only for nodes with children that allow it; a
            // non-collapsible expanded node stays open.
            if (item.Nodes.Count > 0 && item.ToggleExpandOnDoubleClick)
            {
                if (item.IsCollapsible && item.IsExpanded)
                {
                    item.Collapse();
                }
                else if (!item.IsExpanded)
                {
                    item.Expand();
                }
            }
            item.HandleDoubleClick(m_framework);
            base.OnNodeMouseDoubleClick(e);
        }

        private void m_rootWorkspace_SubStructureModified(object sender, EventArgs e)
        {
            // Model changes made while the workspace is closing do not rebuild the tree.
            if (!CloseInProgress)
            {
                UpdateTreeView();
            }
        }

        internal virtual void PreCloseWorkspace()
        {
            m_closeInProgress = true;
        }

        internal void PostCloseWorkspace()
        {
            m_closeInProgress = false;
        }

        public IEnumerator<CyPrjMgmtTreeNode> GetEnumerator()
        {
            return GetEnumerableTreeView().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerableTreeView().GetEnumerator();
        }
    }
}
