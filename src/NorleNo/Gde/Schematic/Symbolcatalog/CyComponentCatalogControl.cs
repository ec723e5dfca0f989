/*
 * Shows the component catalog as one tree per tab, with a preview canvas and description and
 * datasheet labels below. UpdateDisplay rebuilds all tabs from a set of component masters. For
 * each master it reads the macro and symbol headers, applies device, visibility and
 * hidden-component rules, expands the display hierarchies into tab/folder/leaf paths and keeps the
 * nodes that match the search text. It then restores expand, collapse and selection state, either
 * from data stored on the project or from an in-memory filtered snapshot. Tree selection, expand,
 * collapse, tab change and scroll (delayed 500 ms) call SaveState, which writes the state back to
 * the project. Dragging a leaf from a tree or from the preview starts a copy drag-and-drop.
 */
using System;
using System.Media;
using System.Windows.Forms;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.TabStrip;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using NorleNo.Common.Base;
using System.Diagnostics;
using System.Drawing;
using System.Xml.Serialization;
using System.Xml;
using NorleNo.Common.ProjMgmt.Library;
using System.Collections.ObjectModel;
using System.Text;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.GUI;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Framework;

namespace NorleNo.Gde.Schematic.Symbolcatalog
{
    /// <summary>
    /// The split container holds the tab strip in its top panel and the preview canvas and labels
    /// in its bottom panel. The no-components message is a sibling of the split container, and its
    /// z-order decides whether it is shown.
    /// </summary>
    public class CyComponentCatalogControl : UserControl
    {
        /// <summary>
        /// The context menu, preview, datasheet, URL and save paths each ask this object for the
        /// catalog client and build a new bind context from it. None of them keeps a bind context
        /// between calls.
        /// </summary>
        private readonly ICyCompCatalogData m_compCatalogData;

        // Track whether the display is showing a filtered list of existing categories
        private bool m_displayIsFiltered;

        /// <summary>
        /// One image list shared by every tree. The IMG_INDEX_* fields hold the indices AddImage
        /// returned, in the order the constructor adds the images.
        /// </summary>
        private readonly CyTableViewBase.CyImageList m_treeImageList;
        // Component catalog image indices
        private readonly int IMG_INDEX_FOLDER;
        private readonly int IMG_INDEX_SYMBOL;
        private readonly int IMG_INDEX_MULTI_DEF_SYMBOL;
        private readonly int IMG_INDEX_SYMBOL_NO_IMPL;
        private readonly int IMG_INDEX_MACRO;
        private readonly int IMG_INDEX_MULTI_DEF_MACRO;
        private readonly int IMG_INDEX_EXTERNAL_SYMBOL;
        private readonly int IMG_INDEX_MULTI_DEF_EXTERNAL_SYMBOL;
        private readonly int IMG_INDEX_ROOT;

        /// <summary>
        /// The fallback tab name and folder name used when a component has no visible display
        /// hierarchy. GetDefaultCatalogPlacement joins them with "/".
        /// </summary>
        private const string MISC_TAB_NAME = "Default";
        private const string MISC_NODE_NAME = "Components";

        // Track the count of displayed components
        public int DisplayedComponentCount { get; private set; }

        /// <summary>
        /// Counts every node created in the last UpdateDisplay, whether or not it matched the
        /// search. Nodes rejected by ShouldDisplayComponent or by a visibility expression are never
        /// created, so they are not counted.
        /// </summary>
        public int TotalComponentCount { get; private set; }

        /// <summary>
        /// InitializeComponent must run first, because the lines after it reconfigure controls the
        /// designer code creates.
        /// </summary>
        public CyComponentCatalogControl(ICyCompCatalogData catalog)
        {
            InitializeComponent();

            m_compCatalogData = catalog;

            m_previewCanvas.BorderStyle = BorderStyle.None;
            m_previewCanvas.BackColor = SystemColors.Window;
            m_previewCanvas.AutoScroll = true;

            // Replaces the GridUnit of 1 set in InitializeComponent.
            m_previewCanvas.GridUnit = 6;                       // In screen pixels
            m_previewCanvas.PageUnits = GraphicsUnit.Pixel;

            // The message control is added after the split container and then sent to the back, so
            // it starts out hidden behind the split container. UpdateNoCompsDisplayMessage later
            // brings it forward or sends it back.
            m_noCompnentsMsg = new CyCenteredTextControl();
            m_noCompnentsMsg.Text = symbolcatalog.NoSymbolsMesg;
            m_noCompnentsMsg.Dock = DockStyle.Fill;
            m_noCompnentsMsg.BorderStyle = BorderStyle.FixedSingle;
            m_noCompnentsMsg.CenterVertically = false;

            // Use the system-defined default font.
            m_noCompnentsMsg.Font = Control.DefaultFont;

            this.Controls.Add(m_noCompnentsMsg);
            m_noCompnentsMsg.SendToBack();

            // configure tree images
            m_treeImageList = new CyTableViewBase.CyImageList();
            // Each AddImage returns the index that nodes later assign to ImageIndex. Reordering
            // these calls changes the indices, but only through these fields.
            IMG_INDEX_FOLDER = m_treeImageList.AddImage(symbolcatalog.symbol_folder.ToBitmap());
            IMG_INDEX_SYMBOL = m_treeImageList.AddImage(symbolcatalog.symbol_leaf.ToBitmap());
            IMG_INDEX_MULTI_DEF_SYMBOL = m_treeImageList.AddImage(symbolcatalog.MultiDefSymbolImage);
            IMG_INDEX_SYMBOL_NO_IMPL = m_treeImageList.AddImage(symbolcatalog.symbol_leaf_grey.ToBitmap());
            IMG_INDEX_MACRO = m_treeImageList.AddImage(symbolcatalog.schematic_macro.ToBitmap());
            IMG_INDEX_MULTI_DEF_MACRO = m_treeImageList.AddImage(symbolcatalog.MultiDefMacroImage);
            IMG_INDEX_EXTERNAL_SYMBOL = m_treeImageList.AddImage(symbolcatalog.symbol_leaf_external.ToBitmap());
            IMG_INDEX_MULTI_DEF_EXTERNAL_SYMBOL = m_treeImageList.AddImage(symbolcatalog.MultiDefExternalImage);
            IMG_INDEX_ROOT = m_treeImageList.AddImage(symbolcatalog.symbol_root.ToBitmap());

            // These four handlers live as long as the control and are removed in PerformDispose.
            // Tree handlers are attached per tree in HookupTreeEvents instead, because the trees
            // are replaced on every UpdateDisplay.
            m_previewCanvas.ClientSizeChanged += m_previewCanvas_ClientSizeChanged;
            m_previewCanvas.MouseMove += m_previewCanvas_MouseMove;
            m_componentTabStrip.SelectionChanged += m_componentTabStrip_SelectionChanged;
            m_datasheetLinkLabel.LinkClicked += m_datasheetLinkLabel_LinkClicked;
        }

        /// <summary>
        /// Runs only from Dispose(true). It detaches the long-lived handlers, empties the display,
        /// and then stops any pending scroll timer so that no SaveState tick fires after disposal.
        /// </summary>
        private void PerformDispose()
        {
            m_previewCanvas.ClientSizeChanged -= m_previewCanvas_ClientSizeChanged;
            m_previewCanvas.MouseMove -= m_previewCanvas_MouseMove;
            m_componentTabStrip.SelectionChanged -= m_componentTabStrip_SelectionChanged;
            m_datasheetLinkLabel.LinkClicked -= m_datasheetLinkLabel_LinkClicked;

            // With null masters no nodes are built and RestoreState gets empty data because the
            // manager is null. UpdatePreviewArea(null) then hides the labels and clears the
            // canvas.
            UpdateDisplay(false, null, null, null, string.Empty, null);

            // UpdateDisplay and UpdatePreviewArea hook these again, so they are removed afterwards.
            m_previewCanvas.ClientSizeChanged -= m_previewCanvas_ClientSizeChanged;
            m_componentTabStrip.SelectionChanged -= m_componentTabStrip_SelectionChanged;

            StopScrollTimer();
        }

        /// <summary>
        /// Yields one tree per page in tab order. It relies on every page holding its CyTreeView as
        /// Controls[0], which is how AddToCatalog builds them.
        /// </summary>
        private IEnumerable<CyTreeView> Trees
        {
            get
            {
                foreach (TabStripPage page in m_componentTabStrip.Pages)
                {
                    CyTreeView tree = GetTreeFromPage(page);
                    yield return tree;
                }
            }
        }

        /// <summary>
        /// Returns null for a null page, or when the page's first control is not a CyTreeView.
        /// </summary>
        private static CyTreeView GetTreeFromPage(TabStripPage page)
        {
            if (page == null)
                return null;

            CyTreeView tree = page.Controls[0] as CyTreeView;
            return tree;
        }

        /// <summary>
        /// AddToCatalog stores the tab name in the tree's Tag. That string is the key of every
        /// saved tree-state dictionary.
        /// </summary>
        private string GetTabName(CyTreeView tree)
        {
            return tree.Tag as string;
        }

        /// <summary>
        /// Returns null when no page is selected or when the selected node is not a
        /// CyComponentTreeNode, such as a folder or the tab root.
        /// </summary>
        private CyComponentTreeNode GetSelectedNode()
        {
            if (m_componentTabStrip.SelectedPage != null)
            {
                CyTreeView tree = GetTreeFromPage(m_componentTabStrip.SelectedPage);
                return tree.SelectedNode as CyComponentTreeNode;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds every tab from scratch and restores its state. The order of steps matters: the
        /// selection handler and tree handlers come off before pages are cleared, and they go back
        /// on only after RestoreState. As a result, clearing pages, inserting pages and restoring
        /// expansion never reach SaveState. overrides is queried for every master, so it must not
        /// be null when masters is not null. A null bindContext makes ShouldDisplayComponent reject
        /// every master.
        /// </summary>
        public void UpdateDisplay(bool mgrChanged, ICyComponentManager currentMgr, 
            IEnumerable<CyComponentMaster> masters, 
            Dictionary<CyComponentMaster, List<CyComponentMaster>> overrides, 
            string searchText, CyInstBindContext bindContext)
        {
            // Any non-empty text counts as a filtered update, even whitespace. For "  " IsMatch
            // gets no filter terms and matches every node, but the filtered restore path is still
            // taken.
            bool isFilteredUpdate = !string.IsNullOrEmpty(searchText);

            // Without this, clearing and inserting pages would raise SelectionChanged, which would
            // refresh the preview and call SaveState partway through the rebuild.
            m_componentTabStrip.SelectionChanged -= m_componentTabStrip_SelectionChanged;

            this.SuspendLayout();
            m_componentTabStrip.SuspendLayout();

            // Unhooking must come before Pages.Clear, because Trees reaches the old trees only
            // through the pages. Once the pages are cleared, their handlers could no longer be
            // removed.
            UnhookTreeEvents();
            m_componentTabStrip.Pages.Clear();

            int totalCompCount = 0;
            int displayedCompCount = 0;
            if (masters != null)
            {
                foreach (CyComponentMaster master in masters)
                {
                    bool hasMultipleDefs = false;
                    string definitionsList = string.Empty;
                    StringBuilder filesString = new StringBuilder();

                    List<CyComponentMaster> overrideMasters;
                    // A master found in overrides has several definitions. Their directories
                    // become a numbered list, for example "1. dirA", a newline, then "2. dirB".
                    // Trim drops the trailing newline left by the last AppendLine.
                    if (overrides.TryGetValue(master, out overrideMasters))
                    {
                        hasMultipleDefs = true;

                        int i = 1;
                        foreach (CyComponentMaster mast in overrideMasters)
                        {
                            string mastFile = mast.ComponentDir;
                            filesString.Append(i).Append(". ").AppendLine(mastFile);

                            i++;
                        }

                        definitionsList = filesString.ToString().Trim();
                    }

                    // One macro node set is built per macro file of the master. The key has its
                    // extension stripped, so "name.ext" gives "name". The file path itself is what
                    // is passed on for the header lookup.
                    if (master.HasRepresentation(CyComponentRepTypeEnums.SCHEMATIC_MACRO))
                    {
                        foreach (KeyValuePair<string, string> nameAndPath in master.GetSchMacroFileNames())
                        {
                            string macroName = nameAndPath.Key;
                            string macroFileName = nameAndPath.Value;
                            // Key is componentName, value is the file path
                            string canonicalMacroName = Path.GetFileNameWithoutExtension(macroName);

                            var macroNodes = CreateMacroTreeNodes(master, canonicalMacroName, macroFileName,
                                hasMultipleDefs, definitionsList, bindContext);
                            foreach (var node in macroNodes)
                            {
                                // Every created node adds to the total, but only matching nodes
                                // are placed in a tab and add to the displayed count. For example,
                                // 5 created and 2 matching gives total 5 and displayed 2.
                                if (IsMatch(searchText, node))
                                {
                                    AddToCatalog(node);
                                    displayedCompCount++;
                                }
                                totalCompCount++;
                            }
                        }
                    }

                    // Symbol nodes are built after macro nodes for the same master, so a master
                    // can contribute both kinds of node.
                    IEnumerable<CySymbolTreeNode> nodes = CreateComponentTreeNodes(
                        master, hasMultipleDefs, definitionsList, bindContext);
                    foreach (var node in nodes)
                    {
                        if (IsMatch(searchText, node))
                        {
                            AddToCatalog(node);
                            displayedCompCount++;
                        }
                        totalCompCount++;
                    }
                }
            }

            DisplayedComponentCount = displayedCompCount;
            TotalComponentCount = totalCompCount;

            // This must run after both counts are assigned, because it compares them.
            UpdateNoCompsDisplayMessage(isFilteredUpdate);

            m_componentTabStrip.ResumeLayout();
            this.ResumeLayout();

            // Update the tree states to match the catalog as saved in the manager or 
            // as stored in the filtered states
            RestoreState(currentMgr, isFilteredUpdate, mgrChanged);

            // Reattaching only after RestoreState keeps the expands and collapses done during the
            // restore from triggering SaveState and overwriting the stored state with an
            // intermediate one.
            HookupTreeEvents();

            // Shows the node selected after the restore, or clears the preview when there is none.
            UpdatePreviewArea(GetSelectedNode());

            m_componentTabStrip.SelectionChanged += m_componentTabStrip_SelectionChanged;

            // Assigned last. SaveState reads this flag to decide whether the current tree states
            // go into m_filteredStates or into the project data.
            m_displayIsFiltered = isFilteredUpdate;
        }

        /// <summary>
        /// Sets only the background colour and the tooltip. The caller chooses the icon, and for
        /// symbols without an implementation the grey icon is kept even with multiple definitions.
        /// </summary>
        private static void SetStyleForMultipleDefinitionsNode(CyCatalogTreeNode node, string definitionsList)
        {
            node.BackColor = Color.Yellow;
            node.ToolTipText = symbolcatalog.MultipleDefinitionsToolTip +
                Environment.NewLine + Environment.NewLine +
                definitionsList;
        }

        /// <summary>
        /// Per-tab tree states captured while a filter was active. They are held only in memory and
        /// replaced as a whole by each filtered SaveState.
        /// </summary>
        private Dictionary<string, CyTreeViewState> m_filteredStates = new Dictionary<string, CyTreeViewState>();
        /// <summary>
        /// First selects the saved tab, or the first tab if the saved one is gone. Then it handles
        /// three cases: a filtered refresh under the same manager expands every node so all matches
        /// are visible; a filtered refresh after a manager change reuses m_filteredStates; an
        /// unfiltered refresh uses the states stored on the project. The trees are still inside the
        /// BeginUpdate started in AddToCatalog. Branches that do not call tree.RestoreState call
        /// EndUpdate directly.
        /// </summary>
        private void RestoreState(ICyComponentManager mgr, bool isFilteredUpdate, bool mgrChanged)
        {
            // A null manager yields an empty tab name and no tree states, so the first tab is
            // selected and every tree collapses to its root.
            CyCompCatalogData data = GetSavedState(mgr);

            string selectedTab = data.SelectedTab;
            // The lookup uses the page key. AddToCatalog creates each page with its tab name as
            // key and name, and SaveState stores the page Text, which is that same tab name.
            if (m_componentTabStrip.Pages.Contains(selectedTab))
            {
                m_componentTabStrip.SelectedPage = m_componentTabStrip.Pages[selectedTab];
            }
            // Ensure that a tab is selected
            else if (m_componentTabStrip.Pages.Count > 0)
            {
                m_componentTabStrip.SelectedIndex = 0;
            }

            if (isFilteredUpdate)
            {
                // Same manager with a filter: every node is expanded so each matching leaf is
                // visible without the user opening folders.
                if (!mgrChanged)
                {
                    // Show all the nodes
                    foreach (CyTreeView tree in Trees)
                    {
                        tree.Sort();

                        foreach (CyTreeNode node in tree.GetAllNodesInTree())
                        {
                            node.Expand();
                        }

                        tree.EndUpdate();
                    }
                }
                // The filtered list has changed
                else
                {
                    // A filtered refresh after a manager change. Tabs that were open in an earlier
                    // filtered view get that view's expansion back, and other tabs only have their
                    // root expanded.
                    Dictionary<string, CyTreeViewState> filteredStates = m_filteredStates;
                    //  Check to see if this tab has been filtered before. 
                    //  If so, restore the state
                    foreach (CyTreeView tree in Trees)
                    {
                        tree.Sort();

                        string tabName = GetTabName(tree);

                        CyTreeViewState state;
                        if (filteredStates.TryGetValue(tabName, out state))
                        {
                            tree.RestoreState(state);
                        }
                        else
                        {
                            tree.EndUpdate();
                        }

                        // Always ensure that the root tab is expanded
                        tree.Nodes[0].Expand();
                    }
                }
            }
            else
            {
                // Otherwise, restore from the stored tree state
                Dictionary<string, CyTreeViewState> treeStates = data.TreeStates;
                // Unfiltered refresh. Tabs with a stored state get it back; tabs without one are
                // collapsed everywhere except the root, which is expanded again below.
                foreach (CyTreeView tree in Trees)
                {
                    tree.Sort();

                    string tabName = GetTabName(tree);

                    CyTreeViewState state;
                    if (treeStates.TryGetValue(tabName, out state))
                    {
                        tree.RestoreState(state);
                    }
                    else
                    {
                        foreach (CyTreeNode node in tree.GetAllNodesInTree())
                        {
                            node.Collapse();
                        }

                        tree.EndUpdate();
                    }

                    // Always ensure that the root tab is expanded
                    tree.Nodes[0].Expand();
                }
            }
        }

        /// <summary>
        /// Only matters when nothing is shown. If the total exceeds zero, the search excluded
        /// everything: for example, total 12 and displayed 0 gives NoMatchFound. A total of 0 gives
        /// NoSymbolsMesg. When any node is shown, the message goes behind the split container.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "isFilteredUpdate")]
        private void UpdateNoCompsDisplayMessage(bool isFilteredUpdate)
        {
            if (DisplayedComponentCount == 0)
            {
                if (TotalComponentCount != DisplayedComponentCount)
                {
                    m_noCompnentsMsg.Text = symbolcatalog.NoMatchFound;
                }
                else
                {
                    m_noCompnentsMsg.Text = symbolcatalog.NoSymbolsMesg;
                }
                m_noCompnentsMsg.BringToFront();
            }
            else
            {
                m_noCompnentsMsg.SendToBack();
            }
        }


        /// <summary>
        /// This handler list must stay identical to the one in UnhookTreeEvents. Any handler added
        /// here but not removed there stays attached to discarded trees.
        /// </summary>
        private void HookupTreeEvents()
        {
            foreach (CyTreeView tree in Trees)
            {
                tree.AfterSelect += tree_AfterSelect;
                tree.ItemDrag += tree_ItemDrag;
                tree.ContextMenuRequested += tree_ContextMenuRequested;
                tree.BeforeCollapse += tree_BeforeCollapse;
                tree.AfterCollapse += tree_AfterCollapse;
                tree.AfterExpand += tree_AfterExpand;
                tree.BeforeAllExpandCollapse += tree_BeforeAllExpandCollapse;
                tree.AfterAllExpandCollapse += tree_AfterAllExpandCollapse;
                tree.AutoScrollPositionChanged += tree_AutoScrollPositionChanged;
            }
        }

        private void UnhookTreeEvents()
        {
            foreach (CyTreeView tree in Trees)
            {
                tree.AfterSelect -= tree_AfterSelect;
                tree.ItemDrag -= tree_ItemDrag;
                tree.ContextMenuRequested -= tree_ContextMenuRequested;
                tree.BeforeCollapse -= tree_BeforeCollapse;
                tree.AfterCollapse -= tree_AfterCollapse;
                tree.AfterExpand -= tree_AfterExpand;
                tree.BeforeAllExpandCollapse -= tree_BeforeAllExpandCollapse;
                tree.AfterAllExpandCollapse -= tree_AfterAllExpandCollapse;
                tree.AutoScrollPositionChanged -= tree_AutoScrollPositionChanged;
            }
        }

        /// <summary>
        /// Only the tab's root node has no parent. Cancelling its collapse keeps the root expanded,
        /// matching what RestoreState and AddToCatalog enforce.
        /// </summary>
        private void tree_BeforeCollapse(object sender, CyTreeViewCancelEventArgs e)
        {
            if (e.Node.Parent == null)
            {
                // Stop the root node from collapsing
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Element 0 of DisplayHierarchy names the tab, the middle elements name folders, and the
        /// last element is the leaf text. For example, {"Tab", "A", "Leaf"} puts folder A under the
        /// Tab root and Leaf inside A. With a single element, the loop is skipped and the leaf sits
        /// directly under the root, with the tab name as its text.
        /// </summary>
        private void AddToCatalog(CyComponentTreeNode node)
        {
            // tab name is determined by the first element of the display hierarchy
            string tabName = node.DisplayHierarchy[0];

            CyTreeView tree;
            // Add a tab strip item for the tab with the root of the component's display hierarchy (add the tab if it doesn't already exist)
            if (m_componentTabStrip.Pages.Contains(tabName))
            {
                TabStripPage page = m_componentTabStrip.Pages[tabName];
                tree = GetTreeFromPage(page);
            }
            else
            {
                // The page key, text and Name all equal the tab name. The new tree is left in
                // BeginUpdate, and RestoreState ends the update after all nodes are added.
                var page = new TabStripPage(tabName, tabName, -1);
                page.Name = tabName;
                tree = new CyTreeView();
                tree.Tag = tabName;
                tree.Dock = DockStyle.Fill;
                tree.ShowRootLines = false;
                tree.ShowNodeToolTips = true;
                tree.ImageList = m_treeImageList;
                tree.HideSelection = false;
                tree.BeginUpdate();
                // The root label is the tab name followed by the resource text, for example "Tab "
                // plus that text.
                string rootLabel = tabName + " " + ValleRixResource.SymbolToolbox;
                var treeRoot = new CyCatalogTreeNode(rootLabel);
                treeRoot.ImageIndex = IMG_INDEX_ROOT;

                tree.Nodes.Add(treeRoot);
                // The root must always be expanded
                treeRoot.Expand();
                page.Controls.Add(tree);

                // Inserts before the first page whose text compares ordinally greater or equal, so
                // tabs stay sorted ordinally. For example, with pages "Analog" and "Digital", a
                // new "Comm" stops at "Digital" and goes in at position 1. Ordinal order places
                // uppercase before lowercase.
                int position = 0;
                foreach (TabStripPage existingPage in m_componentTabStrip.Pages)
                {
                    if (string.CompareOrdinal(existingPage.Text, page.Text) >= 0)
                        break;

                    position++;
                }

                m_componentTabStrip.Pages.Insert(position, page);
            }

            // traverse the rest of the display hierarchy, creating a tree node for all nodes that do not exist already
            CyTreeNodeCollection nodeCollection = tree.Nodes[0].Nodes;
            // An existing node with the same key is reused only if it is not a leaf. If a leaf
            // holds that name, a new folder with the same name is added next to it.
            for (int i = 1; i < node.DisplayHierarchy.Length - 1; i++)
            {
                if (nodeCollection.ContainsKey(node.DisplayHierarchy[i]) && !nodeCollection[node.DisplayHierarchy[i]].IsLeaf)
                {
                    nodeCollection = nodeCollection[node.DisplayHierarchy[i]].Nodes;
                }
                else
                {
                    CyFolderTreeNode newNode = new CyFolderTreeNode(node.DisplayHierarchy[i]);
                    newNode.ImageIndex = IMG_INDEX_FOLDER;
                    newNode.Name = node.DisplayHierarchy[i];
                    nodeCollection.Add(newNode);
                    nodeCollection = newNode.Nodes;
                }
            }

            // if a node already exists with the same DisplayHierarchy and ComponentMaster, add a number to the end of the node text.
            string nodeText = node.DisplayHierarchy[node.DisplayHierarchy.Length - 1];
            // Adds a counter to repeated leaf names: "Leaf" becomes "Leaf (2)", then "Leaf (3)",
            // and so on. ContainsKey also sees folders, so a folder with the same name forces a
            // suffix too.
            int count = 2;
            string uniqueNodeText = nodeText;
            while (nodeCollection.ContainsKey(uniqueNodeText))
            {
                uniqueNodeText = String.Concat(nodeText, " (", count, ")");
                count++;
            }

            // Name is set as well as Text because it is the key that later ContainsKey and
            // FindNode lookups use.
            node.Name = node.Text = uniqueNodeText;
            nodeCollection.Add(node);
        }

        /// <summary>
        /// Builds one macro node per visible catalog placement. macroFileName is used both as the
        /// header path and as the node's file, and marcoName becomes the leaf name. A null header
        /// makes ShouldDisplayComponent return false, so the list comes back empty.
        /// </summary>
        private IEnumerable<CyMacroTreeNode> CreateMacroTreeNodes(CyComponentMaster master,
            string marcoName, string macroFileName, bool hasMultipleDefs, string definitionsList,
            CyInstBindContext bindContext)
        {
            CySchMacroHeader header = GetMacroHeader(master, macroFileName);

            List<CyMacroTreeNode> nodeList = new List<CyMacroTreeNode>();

            if (ShouldDisplayComponent(master, header, false, bindContext))
            {
                string[] catalogPlacements;
                List<string[]> displayHierarchies = this.ProcessDisplayHierarchies(
                    header.CatalogVisibilityExpression, bindContext, master, marcoName,
                    header.DisplayHierarchies ?? string.Empty, out catalogPlacements);
                // ProcessDisplayHierarchies returns the hierarchy and placement lists
                // index-aligned and of equal length, so entry i of each describes the same node.
                for (int i = 0; i < displayHierarchies.Count && i < catalogPlacements.Length; i++)
                {
                    string[] displayHierarchy = displayHierarchies[i];
                    string catalogPlacement = catalogPlacements[i];

                    CyErr err;
                    // The error from the project lookup is not checked, and projPath is passed on
                    // as returned.
                    string projPath = CyPrjMgmtPrjFactory.GetProjectPathFromPath(macroFileName, out err);
                    var node = new CyMacroTreeNode(macroFileName, displayHierarchy, catalogPlacement,
                        header.Summary, master.StorageName, projPath);

                    if (hasMultipleDefs)
                    {
                        node.ImageIndex = IMG_INDEX_MULTI_DEF_MACRO;
                        SetStyleForMultipleDefinitionsNode(node, definitionsList);
                    }
                    else
                    {
                        node.ImageIndex = IMG_INDEX_MACRO;
                    }
                    nodeList.Add(node);
                }
            }

            return nodeList;
        }

        /// <summary>
        /// Builds one symbol node per visible placement, named from the storage name's base name.
        /// If there is no symbol header, no nodes are produced. The icon depends on the component:
        /// annotations get the external icon, components with an implementation get the symbol
        /// icon, and the rest get a grey icon and grey text.
        /// </summary>
        private IEnumerable<CySymbolTreeNode> CreateComponentTreeNodes(CyComponentMaster master,
            bool hasMultipleDefs, string definitionsList, 
            CyInstBindContext bindContext)
        {
            List<CySymbolTreeNode> nodeList = new List<CySymbolTreeNode>();

            // create and add a tree node if the catalog information allows it to be displayed
            // (and if the component has a symbol)
            if (master != null)
            {
                string symbolName = master.GetFileName(CyComponentRepTypeEnums.SYMBOL);
                CySymbolHeader header = GetSymbolHeader(master, symbolName);
                if (header != null && ShouldDisplayComponent(master, header, header.IsAnnotation, bindContext))
                {
                    string displayHierarchies = header.DisplayHierarchies;
                    // The leaf name comes from the base name. The version text is appended later
                    // inside ProcessDisplayHierarchies.
                    CyCompName cn = new CyCompName(master.StorageName);
                    string[] catalogPlacements;
                    List<string[]> displayHierarchyArrays = this.ProcessDisplayHierarchies(header.CatalogVisibilityExpression,
                        bindContext, master, cn.BaseName, displayHierarchies ?? string.Empty, out catalogPlacements);
                    for (int i = 0; i < displayHierarchyArrays.Count && i < catalogPlacements.Length; i++)
                    {
                        string[] displayHierarchy = displayHierarchyArrays[i];
                        string catalogPlacement = catalogPlacements[i];

                        CyErr err;
                        string projPath = CyPrjMgmtPrjFactory.GetProjectPathFromPath(symbolName, out err);
                        CySymbolTreeNode node = new CySymbolTreeNode(symbolName, displayHierarchy, catalogPlacement,
                            header.Summary, master.StorageName, projPath);
                        if (hasMultipleDefs)
                        {
                            SetStyleForMultipleDefinitionsNode(node, definitionsList);
                        }

                        // Use an annotation icon if the component is an annotation
                        if (header.IsAnnotation)
                        {
                            node.ImageIndex = (hasMultipleDefs) ?
                                IMG_INDEX_MULTI_DEF_EXTERNAL_SYMBOL : IMG_INDEX_EXTERNAL_SYMBOL;
                        }
                        // other icon choices based on symbol status
                        else if (master.HasImplementationRep())
                        {
                            node.ImageIndex = (hasMultipleDefs) ?
                                IMG_INDEX_MULTI_DEF_SYMBOL : IMG_INDEX_SYMBOL;
                        }
                        else
                        {
                            node.ImageIndex = IMG_INDEX_SYMBOL_NO_IMPL;
                            node.ForeColor = Color.DarkGray;
                        }
                        nodeList.Add(node);
                    }
                }
            }

            return nodeList;
        }

        /// <summary>
        /// The evaluator is created on first use and then shared by every ProcessDisplayHierarchies
        /// call on this control.
        /// </summary>
        private ICyExprEval m_sharedExprEval;
        private ICyExprEval ExprEval
        {
            get
            {
                if (m_sharedExprEval == null && m_sharedExprEval == null)
                {
                    m_sharedExprEval = CyExprEval.Create(new CyExprTypeMgr(string.Empty));
                }
                return m_sharedExprEval;
            }
        }

        /// <summary>
        /// Returns true without evaluating when the ShowHiddenComponents setting is on. Otherwise
        /// it evaluates the expression as a boolean against the bind context and placement, with a
        /// null expression treated as an empty string. An error-typed result counts as visible, so
        /// an expression that fails to evaluate shows the component.
        /// </summary>
        private static bool CheckVisibilityExpression(ICyExprEval exprEval, 
            string visibilityExpr, CyInstBindContext bindContext, string placement)
        {
            var settings = CyApp.AquireSettings<GarreTecSettings>();
            if (settings.ShowHiddenComponents)
                return true;

            ICyExprContext exprContext = new CyCatalogExpressionChain(bindContext, placement);
            CyExprItem result = exprEval.Evaluate(exprEval.TypeMgr.BoolType, visibilityExpr ?? string.Empty, exprContext);
            bool show = (result.ValueType == exprEval.TypeMgr.ErrorType) || result.GetValueAsBool();
            return show;
        }

        /// <summary>
        /// Returns false, after a debug assertion, when the master, header or bind context is null.
        /// It also returns false when a device is set and the component is not legal for that part.
        /// Otherwise, with hidden components off, a component shows if it is marked visible and has
        /// an implementation, or if it is an annotation. For example, a visible component with no
        /// implementation that is not an annotation is hidden unless the setting is on.
        /// </summary>
        private bool ShouldDisplayComponent(CyComponentMaster master, ICyCompCatalogHeader header, bool isAnnotation,
            CyInstBindContext bindContext)
        {
            if (master != null && header != null && bindContext != null)
            {
                CyDcPlugin.GetAppPlugin();
                ICyDcDevice chipDevice = bindContext.ComponentSelector.Device;
                if ((chipDevice != null) && !chipDevice.IsLegalComponentForPart(new CyCompName(master.StorageName), isAnnotation))
                {
                    return false;
                }

                var settings = CyApp.AquireSettings<GarreTecSettings>();
                if (!settings.ShowHiddenComponents)
                {
                    // Either the component must be visible and implemented or it must be an annotation
                    bool show = header.IsVisible && master.HasImplementationRep();
                    show |= isAnnotation;

                    return show;
                }

                return true;
            }
            Debug.Fail("Null master or catalog header");
            return false;
        }

        /// <summary>
        /// Supplies the master's version text and the shared evaluator to the static overload.
        /// </summary>
        private List<string[]> ProcessDisplayHierarchies(
            string visibilityExpr, CyInstBindContext bindContext,
            CyComponentMaster master, string name, string displayHierarchies,
            out string[] catalogPlacements)
        {
            string displayVersion = GetDisplayVersion(master);
            var result = ProcessDisplayHierarchies(visibilityExpr, bindContext, ExprEval, displayVersion,
                name, displayHierarchies, out catalogPlacements);
            return result;
        }

        /// <summary>
        /// Public overload for callers that need only the hierarchies and not the placements.
        /// </summary>
        public List<string[]> ProcessDisplayHierarchies(
            string visibilityExpr, CyInstBindContext bindContext,
            string displayVersion, string name, string displayHierarchies)
        {
            string[] catalogPlacements;
            return ProcessDisplayHierarchies(visibilityExpr, bindContext, ExprEval, displayVersion,
                name, displayHierarchies, out catalogPlacements);
        }

        /// <summary>
        /// Splits the placement list into paths. A path ending in a slash names a folder, so the
        /// component name is appended to it; the version text is then appended to every path. For
        /// example, with name "Comp" and version text v, "Tab/F/" becomes "Tab/F/Comp" plus v,
        /// while "Tab/F/X" becomes "Tab/F/X" plus v. Only paths that split into at least one part
        /// and pass the visibility check are kept.
        /// </summary>
        public static List<string[]> ProcessDisplayHierarchies(
            string visibilityExpr, CyInstBindContext bindContext,
            ICyExprEval exprEval,
            string displayVersion, string name, string displayHierarchies,
            out string[] catalogPlacements)
        {
            string[] hierarchyPaths = CyCommonPlacementEditor.SplitPathList(displayHierarchies);

            var displayHierarchyArray = new List<string[]>();
            var catalogPlacementsList = new List<string>();

            foreach (string nodeCatalogPlacementString in hierarchyPaths)
            {
                string catalogPlacementString = nodeCatalogPlacementString;
                if (CyCommonPlacementEditor.HasTrailingSlash(catalogPlacementString))
                    catalogPlacementString += name;
                catalogPlacementString += displayVersion;

                string[] paths = CyCommonPlacementEditor.SplitPath(catalogPlacementString, true);
                if (paths.Length > 0)
                {
                    // Visibility is evaluated against the placement string as written, not the one
                    // with the name and version added, and that raw string is what is recorded as
                    // the placement.
                    bool visible = CheckVisibilityExpression(exprEval, visibilityExpr, bindContext, nodeCatalogPlacementString);

                    if (visible)
                    {
                        displayHierarchyArray.Add(paths);
                        catalogPlacementsList.Add(nodeCatalogPlacementString);
                    }
                }
            }

            // When no path survives, including when the list is empty, the fallback is
            // Default/Components/name plus version. It is still subject to the visibility
            // expression, so the result can be no hierarchy and no placement at all.
            if (displayHierarchyArray.Count == 0)
            {
                string[] displayHierarchy = new string[3] { MISC_TAB_NAME, MISC_NODE_NAME, name + displayVersion };
                string catalogPlacement = GetDefaultCatalogPlacement(name, displayVersion);
                bool visible = CheckVisibilityExpression(exprEval, visibilityExpr, bindContext, catalogPlacement);
                if (visible)
                {
                    displayHierarchyArray.Add(displayHierarchy);

                    catalogPlacements = new string[1] { catalogPlacement };
                }
                else
                {
                    catalogPlacements = new string[0];
                }
            }
            else
            {
                catalogPlacements = catalogPlacementsList.ToArray();
            }

            return displayHierarchyArray;
        }

        /// <summary>
        /// For example, name "Comp" with empty version text gives "Default/Components/Comp".
        /// </summary>
        public static string GetDefaultCatalogPlacement(string name, string displayVersion)
        {
            string catalogPlacement = MISC_TAB_NAME + "/" + MISC_NODE_NAME + "/" + name + displayVersion;
            return catalogPlacement;
        }

        /// <summary>
        /// Returns the bracketed version taken from the storage name. Callers append it directly to
        /// the leaf names and placements.
        /// </summary>
        public static string GetDisplayVersion(CyComponentMaster master)
        {
            CyCompName cn = new CyCompName(master.StorageName);
            return cn.BracketedVersion;
        }

        /// <summary>
        /// The value passed as canonicalName is the macro file path, and it is used as the header
        /// path in the macro cache.
        /// </summary>
        private static CySchMacroHeader GetMacroHeader(CyComponentMaster master, string canonicalName)
        {
            return GetHeader(master, canonicalName, headerPath =>
                {
                    CySchematicMacroCache cache = GarreTecFactory.GetAppPlugin().SchMacroFactory;
                    var headerOrErr = cache.AcquireSharedHeader(headerPath);
                    CySchMacroHeader header = headerOrErr.IsNotOk ? null : headerOrErr.Value;
                    return header;
                });
        }

        private static CySymbolHeader GetSymbolHeader(CyComponentMaster master, string canonicalName)
        {
            return GetHeader(master, canonicalName, headerPath =>
                {
                    CySymbolCache cache = GarreTecFactory.GetAppPlugin().SymbolFactory;
                    var headerOrErr = cache.AcquireSharedHeader(headerPath);
                    CySymbolHeader header = headerOrErr.IsNotOk ? null : headerOrErr.Value;
                    return header;
                });
        }

        /// <summary>
        /// Returns null for a null master or name without calling acquireHeader. Both acquire
        /// lambdas also turn an error result into null, so callers only ever see a header or null.
        /// </summary>
        private static T GetHeader<T>(CyComponentMaster master, string canonicalName, Func<string, T> acquireHeader)
            where T : class, ICyCompCatalogHeader
        {
            if (master == null || canonicalName == null)
                return null;

            T header = acquireHeader(canonicalName);
            return header;
        }

        /// <summary>
        /// The comparison ignores case because the name, summary, hierarchy and search text are all
        /// upper-cased first. The search text is split on spaces into terms with empty entries
        /// dropped, so "a  b" gives {"A", "B"}.
        /// </summary>
        private bool IsMatch(string searchText, CyComponentTreeNode node)
        {
            if (string.IsNullOrEmpty(searchText))
                return true;

            CyCompName cn = node.GetComponentName();
            string componentName = cn.ComponentName.ToUpper();
            string summaryText = node.Description.ToUpper();
            string hierarchy = string.Join(" ", node.DisplayHierarchy).ToUpper();
            string filter = searchText.ToUpper();

            string[] filters = filter.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return MatchesTextFilter(componentName, summaryText, hierarchy, filters);
        }

        /// <summary>
        /// Each field must contain every term; once a field misses one term, it is not checked
        /// again. The result is true if the name or the summary holds all terms, and otherwise
        /// depends on the hierarchy. For example, terms {"ADC", "DELTA"} against name "ADC_X" fail,
        /// while a summary "DELTA ADC" passes. An empty term list returns true.
        /// </summary>
        internal static bool MatchesTextFilter(string componentName, string summaryText, string hierarchy, IEnumerable<string> filters)
        {
            bool inSummary = true;
            bool matchesComponentName = true;
            bool inHierarchy = true;
            foreach (string filter in filters)
            {
                if (matchesComponentName)
                {
                    matchesComponentName = componentName.Contains(filter);
                }
                if (inSummary)
                {
                    inSummary = summaryText.Contains(filter);
                }
                if (inHierarchy)
                {
                    inHierarchy = hierarchy.Contains(filter);
                }
            }

            // If neither the name nor the summary matched, fall back on the hierarchy
            if (!(matchesComponentName) && !(inSummary))
            {
                return inHierarchy;
            }
            return true;
        }

        #region POP-UP MENU
        /// <summary>
        /// Only right clicks on component nodes open a menu. Folders and roots are ignored.
        /// </summary>
        private void tree_ContextMenuRequested(object sender, CyTreeNodeMouseClickEventArgs e)
        {
            CyComponentTreeNode node = e.Node as CyComponentTreeNode;

            if (node != null && e.Button == MouseButtons.Right)
            {
                DisplayContextMenu(node, e.Location);
            }
        }

        /// <summary>
        /// The bind context is null when there is no catalog client, and it is passed to
        /// CreateContextMenu as is. When no menu is returned, nothing is shown.
        /// </summary>
        private void DisplayContextMenu(CyComponentTreeNode node, Point clientPt)
        {
            if (node != null)
            {
                ICyComponentCatalogClient client = m_compCatalogData.GetComponentCatalogClient();
                CyInstBindContext bindContext = client == null ? null : client.CreateBindContext();

                CyPopupMenu menu = node.CreateContextMenu(m_compCatalogData.Framework, bindContext);
                if (menu != null)
                {
                    // Update the state of the menu items
                    m_compCatalogData.Framework.UpdateCommandLinks(menu.CommandLinks);

                    // Show the menu
                    menu.Show(node.TreeView, clientPt);
                }
            }
        }
        #endregion

        /// <summary>
        /// Refits the shown shape whenever the canvas area changes size.
        /// </summary>
        private void m_previewCanvas_ClientSizeChanged(object sender, EventArgs e)
        {
            UpdatePreviewZoom();
        }

        /// <summary>
        /// Does nothing on an empty canvas, so clearing the preview leaves the zoom unchanged.
        /// </summary>
        private void UpdatePreviewZoom()
        {
            if (m_previewCanvas.ShapeCount > 0)
            {
                m_previewCanvas.ZoomToFit();
            }
        }

        /// <summary>
        /// Refreshes the preview for the newly selected tab's node and saves the state, so the
        /// selected tab is persisted.
        /// </summary>
        private void m_componentTabStrip_SelectionChanged(object sender, TabStripPageEventArgs e)
        {
            CyComponentTreeNode node = GetSelectedNode();
            UpdatePreviewArea(node);

            SaveState();
        }

        private void tree_AfterSelect(object sender, CyTreeViewEventArgs e)
        {
            CyComponentTreeNode node = e.Node as CyComponentTreeNode;
            UpdatePreviewArea(node);

            SaveState();
        }

        /// <summary>
        /// Detaches the resize handler during the update, so resizes from showing or hiding the
        /// labels do not trigger a zoom before the new shape is added; the zoom is called
        /// explicitly instead. The shape is added only when both its width and height are positive,
        /// so a zero-area shape leaves the canvas empty. PerformDispose removes the reattached
        /// handler a second time for this reason.
        /// </summary>
        private void UpdatePreviewArea(CyComponentTreeNode node)
        {
            m_previewCanvas.ClientSizeChanged -= m_previewCanvas_ClientSizeChanged;
            if (node == null)
            {
                m_datasheetLinkLabel.Visible = false;
                m_descLabel.Visible = false;
                m_previewCanvas.SuspendRendering();
                m_previewCanvas.Clear();
                m_previewCanvas.ResumeRendering();
            }
            else
            {
                ICyComponentCatalogClient client = m_compCatalogData.GetComponentCatalogClient();
                CyInstBindContext bindContext = client == null ? null : client.CreateBindContext();

                // Display the component description, if it exists
                m_descLabel.Text = node.Description;
                m_descLabel.Visible = !string.IsNullOrEmpty(m_descLabel.Text);

                // Display the datasheet label, if a datasheet exists
                m_datasheetLinkLabel.Visible = node.HasDatasheet(bindContext);

                m_previewCanvas.SuspendRendering();
                m_previewCanvas.Clear();
                CyShape prevShape = node.GetShape(bindContext);
                if (prevShape != null)
                {
                    if (prevShape.MaxDisplayBounds.Width > 0 && prevShape.MaxDisplayBounds.Height > 0)
                    {
                        m_previewCanvas.Add(new CyShape[] { prevShape });
                    }
                }
                m_previewCanvas.ResumeRendering();

                UpdatePreviewZoom();
            }

            m_previewCanvas.ClientSizeChanged += m_previewCanvas_ClientSizeChanged;
        }

        /// <summary>
        /// The link handler discards the returned error.
        /// </summary>
        public CyErr OpenSelectedNodeDatasheet()
        {
            return OpenDatasheet(GetSelectedNode());
        }

        private void m_datasheetLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenSelectedNodeDatasheet();
        }

        /// <summary>
        /// Passes the datasheet result, which may itself be an error, and the PDF named destination
        /// from the storage name to the document manager. A null node yields a NoDataSheet error
        /// without contacting the manager.
        /// </summary>
        public CyErr OpenDatasheet(CyComponentTreeNode node)
        {
            CyErr err;
            if (node != null)
            {
                ICyComponentCatalogClient client = m_compCatalogData.GetComponentCatalogClient();
                CyInstBindContext bindContext = client == null ? null : client.CreateBindContext();

                var datasheetOrErr = node.GetDatasheet(bindContext);
                CyCompName cn = new CyCompName(node.StorageName);
                string pdfNamedDest = cn.GetPdfNamedDest();

                err = m_compCatalogData.Framework.DocumentManager.OpenDataSheet(datasheetOrErr, pdfNamedDest);
            }
            else
            {
                err = new CyErr(ValleRixResource.NoDataSheet);
            }

            return err;
        }

        /// <summary>
        /// Starts a drag only when the left button is among the buttons pressed.
        /// </summary>
        private void tree_ItemDrag(object sender, CyTreeViewItemDragEventArgs e)
        {
            CyComponentTreeNode node = e.Node as CyComponentTreeNode;
            if (node != null && (e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                StartDragFrom(node);
            }
        }

        /// <summary>
        /// Any mouse move with the left button held over the preview drags the selected node.
        /// DoDragDrop does not return until the drop ends.
        /// </summary>
        private void m_previewCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                CyComponentTreeNode node = GetSelectedNode();
                if (node != null)
                {
                    StartDragFrom(node);
                }
            }
        }

        /// <summary>
        /// Only leaves can be dragged. The data object carries two formats: the catalog drag
        /// object, keyed by its full type name, and an import object with the storage name and
        /// project path.
        /// </summary>
        private void StartDragFrom(CyComponentTreeNode node)
        {
            if (node != null && node.IsLeaf)
            {
                CyCompCatalogDragDropObj dpObj = new CyCompCatalogDragDropObj(node.IsMacro, node.IsExternalComp, node.CanonicalName, node.CatalogPlacement, node.StorageName);

                DataObject data = new DataObject(typeof(CyCompCatalogDragDropObj).FullName, dpObj);
                data.SetData(typeof(CyDragDropComponentImport), new CyDragDropComponentImport(node.StorageName, node.ProjectPath));

                node.TreeView.DoDragDrop(data, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Restarts the timer on every scroll, so SaveState runs once, 500 ms after the last scroll
        /// rather than on every scroll step.
        /// </summary>
        private void tree_AutoScrollPositionChanged(object sender, EventArgs e)
        {
            StopScrollTimer();
            StartScrollTimer();
        }

        private Timer m_scrollTimer;

        /// <summary>
        /// Does nothing when there is no timer, so it can be called repeatedly, as PerformDispose
        /// and the tick handler do.
        /// </summary>
        private void StopScrollTimer()
        {
            if (m_scrollTimer != null)
            {
                m_scrollTimer.Enabled = false;
                m_scrollTimer.Tick -= m_scrollTimer_Tick;
                m_scrollTimer.Dispose();
                m_scrollTimer = null;
            }
        }

        /// <summary>
        /// Overwrites m_scrollTimer without stopping the old one. The caller stops any existing
        /// timer first.
        /// </summary>
        private void StartScrollTimer()
        {
            m_scrollTimer = new Timer();
            m_scrollTimer.Interval = 500;

            m_scrollTimer.Tick += m_scrollTimer_Tick;
            m_scrollTimer.Enabled = true;
        }

        /// <summary>
        /// The timer fires once: it stops and disposes itself before saving.
        /// </summary>
        private void m_scrollTimer_Tick(object sender, EventArgs e)
        {
            StopScrollTimer();

            SaveState();
        }

        /// <summary>
        /// Removes the per-node expand and collapse handlers for the length of a bulk operation.
        /// AfterAllExpandCollapse restores them and saves once, instead of once per node. sender is
        /// assumed to be a CyTreeView.
        /// </summary>
        private void tree_BeforeAllExpandCollapse(object sender, EventArgs e)
        {
            CyTreeView tree = sender as CyTreeView;
            tree.AfterCollapse -= tree_AfterCollapse;
            tree.AfterExpand -= tree_AfterExpand;
        }

        private void tree_AfterAllExpandCollapse(object sender, EventArgs e)
        {
            CyTreeView tree = sender as CyTreeView;
            tree.AfterCollapse += tree_AfterCollapse;
            tree.AfterExpand += tree_AfterExpand;

            SaveState();
        }

        private void tree_AfterExpand(object sender, CyTreeViewEventArgs e)
        {
            SaveState();
        }

        private void tree_AfterCollapse(object sender, CyTreeViewEventArgs e)
        {
            SaveState();
        }

        // Snapshot the current state of the trees.
        private void SaveState()
        {
            // Saves only when the client yields a bind context with a component manager; otherwise
            // nothing is stored. In unfiltered mode, every tab's tree state is taken from the
            // trees. In filtered mode, the trees go into m_filteredStates, and the project keeps
            // its previously saved tree states while only the selected tab is updated. Registering
            // under the GUID replaces the earlier data.
            ICyComponentCatalogClient client = m_compCatalogData.GetComponentCatalogClient();
            CyInstBindContext bindContext = client == null ? null : client.CreateBindContext();
            if (bindContext != null && bindContext.ComponentManager != null)
            {
                // The page Text equals the page key set in AddToCatalog, which is what
                // RestoreState looks up.
                string selectedTab = 
                    m_componentTabStrip.SelectedPage != null ?
                    m_componentTabStrip.SelectedPage.Text : string.Empty;

                Dictionary<string, CyTreeViewState> treeStates;
                if (!m_displayIsFiltered)
                {
                    treeStates = new Dictionary<string, CyTreeViewState>();
                    //  Iteratively save off all tree states
                    foreach (CyTreeView tree in Trees)
                    {
                        string tabName = GetTabName(tree);
                        treeStates[tabName] = tree.SaveState();
                    }
                }
                else
                {
                    // Save off the filtered tree states for for later restore
                    m_filteredStates = new Dictionary<string, CyTreeViewState>();
                    foreach (CyTreeView tree in Trees)
                    {
                        string tabName = GetTabName(tree);
                        m_filteredStates[tabName] = tree.SaveState();
                    }

                    // Get the states from the component manager, so they will 
                    // be merged with the current states
                    CyCompCatalogData mgrState = GetSavedState(bindContext.ComponentManager);
                    treeStates = mgrState.TreeStates;
                }

                CyCompCatalogData data = new CyCompCatalogData(selectedTab, treeStates);
                bindContext.ComponentManager.Project.RegisterCustomData(typeof(CyCompCatalogData).GUID, data);
            }
        }

        /// <summary>
        /// A null manager gives empty data. A project with no stored data gives the project's
        /// DefaultTab and no tree states.
        /// </summary>
        private CyCompCatalogData GetSavedState(ICyComponentManager manager)
        {
            if (manager == null)
                return new CyCompCatalogData(string.Empty, new Dictionary<string, CyTreeViewState>());

            CyCompCatalogData mgrState = manager.Project.GetCustomData(typeof(CyCompCatalogData).GUID) as CyCompCatalogData;
            if (mgrState == null)
            {
                mgrState = new CyCompCatalogData(manager.Project.DefaultTab, new Dictionary<string, CyTreeViewState>());
            }

            return mgrState;
        }

        /// <summary>
        /// Persisted per project through GetCustomData and RegisterCustomData, with this class's
        /// GUID as the key in both places.
        /// </summary>
        [CyTypeMapper]
        [Guid("718B6B01-68BA-4a17-B632-D38DC61EBB3B")]
        private class CyCompCatalogData : CyCustomUserData
        {
            private const string SELECTED_TAB_KEY = "tab";
            private const string TREE_STATES_TAB_NAMES_KEY = "tree_states_tab_names";
            private const string TREE_STATES_KEY = "tree_states";

            /// <summary>
            /// May be null after deserialization when the attribute is missing. SelectedTab turns
            /// that into an empty string.
            /// </summary>
            private string m_selectedTab;
            public string SelectedTab
            {
                get
                {
                    return m_selectedTab ?? string.Empty;
                }
            }

            private Dictionary<string, CyTreeViewState> m_treeStates;
            public Dictionary<string, CyTreeViewState> TreeStates
            {
                get
                {
                    return m_treeStates;
                }
            }

            /// <summary>
            /// Used by Clone. It goes through the public constructor, so the clone gets its own
            /// dictionary, while the CyTreeViewState objects in it are shared with the source.
            /// </summary>
            protected CyCompCatalogData(CyCompCatalogData src)
                : this(src.m_selectedTab, src.m_treeStates)
            {
            }

            /// <summary>
            /// Leaves both fields null until Deserialize fills them, so TreeStates returns null
            /// before then.
            /// </summary>
            public CyCompCatalogData()
            {
            }

            /// <summary>
            /// The dictionary is copied, so later edits to the caller's dictionary do not reach
            /// this object. treeStates must not be null.
            /// </summary>
            public CyCompCatalogData(string selectedTab, Dictionary<string, CyTreeViewState> treeStates)
            {
                m_selectedTab = selectedTab;
                m_treeStates = new Dictionary<string, CyTreeViewState>(treeStates);
            }

            public override CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
            {
                CyErr err = CyErr.Ok;
                return err;
            }

            #region Xml Serialization
            /// <summary>
            /// Reads the selected tab from an attribute, then the parallel lists. The extra
            /// ReadToContent runs only when at least one state was read. The version argument is
            /// not used.
            /// </summary>
            protected override void Deserialize(int version, XmlReader reader, string expectedTag)
            {
                m_selectedTab = reader.GetAttribute(SELECTED_TAB_KEY);
                reader.ReadToContent();

                m_treeStates = DeserializeTreeStates(reader, TREE_STATES_TAB_NAMES_KEY, TREE_STATES_KEY);
                if (m_treeStates.Count > 0)
                {
                    reader.ReadToContent();
                }
            }

            /// <summary>
            /// The names and states are stored as two parallel lists. If their counts differ, an
            /// empty dictionary is returned. Entries with a null name, or whose value is not a
            /// CyTreeViewState, are skipped.
            /// </summary>
            private Dictionary<string, CyTreeViewState> DeserializeTreeStates(XmlReader reader, string keysKey, string valuesKey)
            {
                List<string> keys = new List<string>(reader.ReadStringListNoCount(keysKey));

                reader.ReadToContent();
                List<IXmlSerializable> values = reader.ReadXmlListNoCount(valuesKey);

                var dictionary = new Dictionary<string, CyTreeViewState>();
                if (keys.Count == values.Count)
                {
                    for (int i = 0; i < keys.Count; i++)
                    {
                        string key = keys[i];
                        CyTreeViewState state = values[i] as CyTreeViewState;
                        if (key != null && state != null)
                        {
                            dictionary[key] = state;
                        }
                    }
                }

                return dictionary;
            }

            /// <summary>
            /// Keys and Values of an unchanged Dictionary enumerate in the same order, which keeps
            /// the two written lists aligned for DeserializeTreeStates.
            /// </summary>
            protected override void WriteXmlContents(XmlWriter writer)
            {
                writer.WriteAttributeString(SELECTED_TAB_KEY, m_selectedTab);
                writer.WriteStringListNoCount(TREE_STATES_TAB_NAMES_KEY, m_treeStates.Keys);
                writer.WriteSerializableListNoCount(TREE_STATES_KEY, m_treeStates.Values);
            }
            #endregion

            #region CyCustomUserData Overrides
            /// <summary>
            /// Written with the data. Deserialize receives it but reads every version the same way.
            /// </summary>
            protected override int Version
            {
                get
                {
                    return 1;
                }
            }
            #endregion

            public override ICyCustomData Clone()
            {
                return new CyCompCatalogData(this);
            }
        }

        /// <summary>
        /// Acts on every tab. tree_BeforeCollapse cancels any collapse of a tab root.
        /// </summary>
        internal void CollapseAll()
        {
            foreach (CyTreeView tree in Trees)
            {
                tree.CollapseAll();
            }
        }

        internal void ExpandAll()
        {
            foreach (CyTreeView tree in Trees)
            {
                tree.ExpandAll();
            }
        }

        #region Datasheets and URLs
        /// <summary>
        /// Uses the current selection, which may be null, in which case nothing happens.
        /// </summary>
        public void OpenSelectedNodeUrl()
        {
            CyComponentTreeNode node = GetSelectedNode();

            OpenSelectedNodeUrl(node);
        }

        /// <summary>
        /// Failures to open the URL are reported through the application's message manager instead
        /// of being returned.
        /// </summary>
        public void OpenSelectedNodeUrl(CyComponentTreeNode node)
        {
            if (node != null)
            {
                ICyComponentCatalogClient client = m_compCatalogData.GetComponentCatalogClient();
                CyInstBindContext bindContext = client == null ? null : client.CreateBindContext();
                string url = node.GetUrl(bindContext);
                CyErr err = CyWinShell.OpenUrlInDefaultBrowser(url);
                if (err.IsNotOk)
                {
                    bse.UnableToOpenUrl(CyApp.GetCurrentApp().MessageManager, url, err.Message);
                }
            }
        }

        #endregion Datasheets and URLs

        /// <summary>
        /// Returns null when nothing is selected. For a macro node, it first collects every
        /// non-macro node, across all tabs, with the same storage name and passes them on. For
        /// other nodes, the list passed is empty.
        /// </summary>
        internal IEnumerable<string> GetSelectedNodeNameVariationsForExPrjDialog()
        {
            CyComponentTreeNode node = GetSelectedNode();
            if (node != null)
            {
                List<CyComponentTreeNode> nonMacroNodes = new List<CyComponentTreeNode>();
                if (node.IsMacro) // Java 2977, we use name variations of the component on schematic to open the example project.
                {
                    foreach (CyTreeView tree in Trees)
                    {
                        foreach (CyTreeNode n in tree.GetAllNodesInTree())
                        {
                            CyComponentTreeNode nonMacroNode = n as CyComponentTreeNode;
                            // the nonMacroNode will be non-null for non-parent leaf nodes only
                            if (nonMacroNode != null && !nonMacroNode.IsMacro && nonMacroNode.StorageName == node.StorageName)
                            {
                                nonMacroNodes.Add(nonMacroNode);
                            }
                        }
                    }
                }
                return node.CreateNameVariationsForExamplePrjDialog(nonMacroNodes);
            }
            return null;
        }

        /// <summary>
        /// Shows the properties in a modal message box. It does nothing without a selection.
        /// </summary>
        internal void DisplaySelectedNodeProperties()
        {
            CyComponentTreeNode node = GetSelectedNode();
            if (node != null)
            {
                string props = node.GetPropertiesString();
                MessageBox.Show(props, "Component Properties", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #region Programmatic Navigation
        /// <summary>
        /// path[0] names the tab and the remaining entries name nested folders, so {"Tab", "A",
        /// "B"} returns folder B inside A. Any missing segment returns null. A path with only the
        /// tab name also returns null, because the loop never runs.
        /// </summary>
        internal CyFolderTreeNode FindFolderNode(ReadOnlyCollection<string> path)
        {
            CyCatalogTreeNode result = null;
            if (path.Count > 0)
            {
                CyTreeNode root = GetRootTabNode(path[0]);
                if (root != null)
                {
                    CyTreeNodeCollection col = root.Nodes;
                    for (int i = 1; i < path.Count; i++)
                    {
                        result = FindNode(path[i], col, IsFolderNode);
                        if (result == null)
                            break;
                        col = result.Nodes;
                    }
                }
            }
            return result as CyFolderTreeNode;
        }

        /// <summary>
        /// Matches the page Text with CyBasic.StringEqual and returns that tab's root node, or null
        /// when no tab matches.
        /// </summary>
        internal CyTreeNode GetRootTabNode(string tabName)
        {
            CyTreeNode node = null;
            foreach (TabStripPage page in m_componentTabStrip.Pages)
            {
                if (CyBasic.StringEqual(page.Text, tabName))
                {
                    CyTreeView tree = GetTreeFromPage(page);
                    node = tree.Nodes[0];
                    break;
                }
            }
            return node;
        }

        /// <summary>
        /// Returns the first node in this collection that passes the filter and has the given Name.
        /// Only direct children are searched.
        /// </summary>
        internal static CyCatalogTreeNode FindNode(string nodeName, CyTreeNodeCollection collection, Func<CyCatalogTreeNode, bool> filter)
        {
            foreach (CyCatalogTreeNode node in collection)
            {
                if (filter(node) && CyBasic.StringEqual(node.Name, nodeName))
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Type tests used as FindNode filters.
        /// </summary>
        internal static bool IsFolderNode(CyCatalogTreeNode node)
        {
            CyFolderTreeNode c = node as CyFolderTreeNode;
            return c != null;
        }
        internal static bool IsComponentNode(CyCatalogTreeNode node)
        {
            CySymbolTreeNode c = node as CySymbolTreeNode;
            return c != null;
        }
        internal static bool IsMacroNode(CyCatalogTreeNode node)
        {
            CyMacroTreeNode c = node as CyMacroTreeNode;
            return c != null;
        }
        #endregion

        /// <summary>
        /// The number of tabs built by the last UpdateDisplay.
        /// </summary>
        internal int TabCount
        {
            get
            {
                return m_componentTabStrip.Pages.Count;
            }
        }

        internal IEnumerable<string> TabNames
        {
            get
            {
                foreach (TabStripPage page in m_componentTabStrip.Pages)
                {
                    yield return page.Text;
                }
            }
        }

        #region Properties and fields
        /// <summary>
        /// Created in the constructor rather than in InitializeComponent, which is why it is
        /// declared here.
        /// </summary>
        private readonly CyCenteredTextControl m_noCompnentsMsg;
        #endregion Properties and fields

        #region Dispose and InitializeComponent
        /// <summary>
        /// PerformDispose runs before the designer components and the base control are disposed,
        /// while the tab strip, canvas and labels it uses are still alive.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private IContainer components = null;
        private SplitContainer m_splitContainer;
        private CyTabStrip m_componentTabStrip;
        private TableLayoutPanel m_tableLayoutPanel;
        private LinkLabel m_datasheetLinkLabel;
        private Label m_descLabel;
        private CyCanvas m_previewCanvas;

        /// <summary>
        /// Designer-generated layout. The constructor overrides several canvas settings afterwards,
        /// including BorderStyle and GridUnit.
        /// </summary>
        private void InitializeComponent()
        {
            NorleNo.Common.GdeGfxlib.CyGrid cyGrid1 = new NorleNo.Common.GdeGfxlib.CyGrid();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyComponentCatalogControl));
            this.m_splitContainer = new System.Windows.Forms.SplitContainer();
            this.m_componentTabStrip = new NorleNo.Common.Base.Controls.CyTabStrip();
            this.m_previewCanvas = new NorleNo.Common.GdeGfxlib.CyCanvas();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_datasheetLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_descLabel = new System.Windows.Forms.Label();
            this.m_splitContainer.Panel1.SuspendLayout();
            this.m_splitContainer.Panel2.SuspendLayout();
            this.m_splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_componentTabStrip)).BeginInit();
            this.m_tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_splitContainer
            // 
            this.m_splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.m_splitContainer.Location = new System.Drawing.Point(0, 0);
            this.m_splitContainer.Name = "m_splitContainer";
            this.m_splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // m_splitContainer.Panel1
            // 
            this.m_splitContainer.Panel1.Controls.Add(this.m_componentTabStrip);
            // 
            // m_splitContainer.Panel2
            // 
            this.m_splitContainer.Panel2.Controls.Add(this.m_previewCanvas);
            this.m_splitContainer.Panel2.Controls.Add(this.m_tableLayoutPanel);
            this.m_splitContainer.Size = new System.Drawing.Size(427, 458);
            this.m_splitContainer.SplitterDistance = 203;
            this.m_splitContainer.TabIndex = 0;
            // 
            // m_componentTabStrip
            // 
            this.m_componentTabStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_componentTabStrip.Location = new System.Drawing.Point(0, 0);
            this.m_componentTabStrip.Name = "m_componentTabStrip";
            this.m_componentTabStrip.Size = new System.Drawing.Size(423, 199);
            this.m_componentTabStrip.TabIndex = 0;
            this.m_componentTabStrip.Text = "tabStrip1";
            // 
            // m_previewCanvas
            // 
            this.m_previewCanvas.AutoScrollPositionInWorld = new System.Drawing.Point(0, 0);
            this.m_previewCanvas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_previewCanvas.CalcToolTipOnTheFlyHandler = null;
            this.m_previewCanvas.Dock = System.Windows.Forms.DockStyle.Fill;
            cyGrid1.HorizontalSpacing = 20F;
            cyGrid1.Lines = true;
            cyGrid1.MajorPenColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(169)))), ((int)(((byte)(169)))), ((int)(((byte)(169)))));
            cyGrid1.MajorSpacing = 5;
            cyGrid1.MinorPenColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(211)))), ((int)(((byte)(211)))), ((int)(((byte)(211)))));
            cyGrid1.Unit = System.Drawing.GraphicsUnit.Point;
            cyGrid1.VerticalSpacing = 20F;
            cyGrid1.Visible = false;
            this.m_previewCanvas.Grid = cyGrid1;
            this.m_previewCanvas.GridUnit = 1F;
            this.m_previewCanvas.Location = new System.Drawing.Point(0, 34);
            this.m_previewCanvas.Name = "m_previewCanvas";
            this.m_previewCanvas.PageBounds = ((System.Drawing.RectangleF)(resources.GetObject("m_previewCanvas.PageBounds")));
            this.m_previewCanvas.PageUnits = System.Drawing.GraphicsUnit.Pixel;
            this.m_previewCanvas.ScrollHorizontallyWhenShiftPressed = true;
            this.m_previewCanvas.ShowAxis = false;
            this.m_previewCanvas.ShowShadowSelection = true;
            this.m_previewCanvas.Size = new System.Drawing.Size(423, 213);
            this.m_previewCanvas.SplitThreshold = 25;
            this.m_previewCanvas.SuspendScrollUpdate = false;
            this.m_previewCanvas.TabIndex = 0;
            this.m_previewCanvas.TurnOffScrollToFocusedControl = true;
            this.m_previewCanvas.UsingPageBorderLayout = false;
            this.m_previewCanvas.ZoomScale = 1F;
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.AutoSize = true;
            this.m_tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_tableLayoutPanel.BackColor = System.Drawing.SystemColors.Window;
            this.m_tableLayoutPanel.ColumnCount = 1;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Controls.Add(this.m_datasheetLinkLabel, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_descLabel, 0, 1);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 2;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(423, 34);
            this.m_tableLayoutPanel.TabIndex = 0;
            // 
            // m_datasheetLinkLabel
            // 
            this.m_datasheetLinkLabel.AutoSize = true;
            this.m_datasheetLinkLabel.Location = new System.Drawing.Point(3, 0);
            this.m_datasheetLinkLabel.Name = "m_datasheetLinkLabel";
            this.m_datasheetLinkLabel.Size = new System.Drawing.Size(110, 17);
            this.m_datasheetLinkLabel.TabIndex = 0;
            this.m_datasheetLinkLabel.TabStop = true;
            this.m_datasheetLinkLabel.Text = "Open datasheet";
            this.m_datasheetLinkLabel.Visible = false;
            // 
            // m_descLabel
            // 
            this.m_descLabel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.m_descLabel.AutoEllipsis = true;
            this.m_descLabel.AutoSize = true;
            this.m_descLabel.Location = new System.Drawing.Point(3, 17);
            this.m_descLabel.Name = "m_descLabel";
            this.m_descLabel.Size = new System.Drawing.Size(79, 17);
            this.m_descLabel.TabIndex = 1;
            this.m_descLabel.Text = "Description";
            this.m_descLabel.Visible = false;
            // 
            // CyComponentCatalogControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_splitContainer);
            this.Name = "CyComponentCatalogControl";
            this.Size = new System.Drawing.Size(427, 458);
            this.m_splitContainer.Panel1.ResumeLayout(false);
            this.m_splitContainer.Panel2.ResumeLayout(false);
            this.m_splitContainer.Panel2.PerformLayout();
            this.m_splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_componentTabStrip)).EndInit();
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
