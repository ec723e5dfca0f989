using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.TabStrip;

using Microsoft.Win32;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Common.Properties;
using NorleNo.Gde.Schematic.Symbolcatalog;
using NorleNo.Common.Db.GarreTec.Properties;

namespace NorleNo.Gde.Schematic
{
    public class CySymbolToolboxControl : CyToolWindow, ICyCommandTarget, ICyRfrReceivingClient
    {
        #region constants

        /// <summary>
        /// Tab used by BuildDisplayBranch when a component gives an empty display hierarchy;
        /// together with MISC_NODE_NAME it forms the branch Default/Components/&lt;component&gt;.
        /// </summary>
        private const string MISC_TAB_NAME = "Default";
        /// <summary>
        /// Folder placed under MISC_TAB_NAME for components without a display hierarchy.
        /// </summary>
        private const string MISC_NODE_NAME = "Components";
        /// <summary>
        /// Separates several display hierarchies inside one header string, so one component can
        /// appear in several branches; a ';' preceded by a backslash is kept as part of a
        /// hierarchy.
        /// </summary>
        private const char HIERARCHY_SEPERATOR = ';';
        /// <summary>
        /// Separates levels inside one hierarchy: the first level is the tab, the last level is the
        /// leaf, and a '/' preceded by a backslash stays part of a level name.
        /// </summary>
        private const char NODE_SEPERATOR = '/';

        // image indices
        private const int ExpandAllImageIndex = 0;
        private const int CollapseAllImageIndex = 1;
        private const int RefreshImageIndex = 2;
        private const int ShowAllVerImageIndex = 3;
        private const int ShowLatestVerImageIndex = 4;
        private const int searchImageIndex = 2;
        #endregion

        #region member variables

        /// <summary>
        /// Shared by the toolbar and context-menu image strip IDs created in
        /// CySymbolToolboxControl_pvt, so both strips belong to this window.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{AF77C4A3-EE82-4ce9-B752-CED603B3CB48}");
        /// <summary>
        /// Each command ID pairs a toolbar or menu name with a command name;
        /// CySymbolToolboxControl_pvt and CreateSearchToolbar register a handler for each, and
        /// IsValid reports which of them are currently enabled.
        /// </summary>
        private static readonly CyCommandID m_refreshCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.Refresh);
        private static readonly CyCommandID m_expandAllCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.ExpandAll);
        private static readonly CyCommandID m_collapseAllCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.CollapseAll);
        private static readonly CyCommandID m_showAllVerCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.ShowAllVersions);
        private static readonly CyCommandID m_ShowLatestVerCmdId = CyCommandID.ObtainID(ValleRixResource.ComponentCatalogToolbar, ValleRixResource.ShowLatestVersions);
        /// <summary>
        /// Context-menu command IDs; their button commands are created at the end of
        /// CySymbolToolboxControl_pvt and linked into the pop-up menus by SetupContextMenu.
        /// </summary>
        private static readonly CyCommandID m_propertiesCmdId = CyCommandID.ObtainID(symbolcatalog.CompCatContextMenu, symbolcatalog.Properties);
        private static readonly CyCommandID m_viewDSAnotherApp = CyCommandID.ObtainID(symbolcatalog.CompCatContextMenu, symbolcatalog.ViewDSAnotherApp);
        private static readonly CyCommandID m_openExampleDesignId = CyCommandID.ObtainID(symbolcatalog.CompCatContextMenu, symbolcatalog.OpenExampleDesign);
        private static readonly CyCommandID m_translatedDatasheetId = CyCommandID.ObtainID(symbolcatalog.CompCatContextMenu, symbolcatalog.CheckTranslatedDatasheet);
        /// <summary>
        /// Search toolbar command IDs, registered in CreateSearchToolbar; Back and Next are enabled
        /// by IsValid only while more than one highlighted result exists.
        /// </summary>
        private static readonly CyCommandID m_searchCmdId = CyCommandID.ObtainID(ValleRixResource.CatalogSearchToolbar, ValleRixResource.SearchToolTip);
        private static readonly CyCommandID m_clearResultsCmdId = CyCommandID.ObtainID(ValleRixResource.CatalogSearchToolbar, ValleRixResource.ClearResultsToolTip);
        private static readonly CyCommandID m_searchTextBoxId = CyCommandID.ObtainID(ValleRixResource.CatalogSearchToolbar, ValleRixResource.SearchTextBox);
        private static readonly CyCommandID m_nextSearchCmdId = CyCommandID.ObtainID(ValleRixResource.CatalogSearchToolbar, ValleRixResource.NextSearchToolTip);
        private static readonly CyCommandID m_backSearchCmdId = CyCommandID.ObtainID(ValleRixResource.CatalogSearchToolbar, ValleRixResource.BackSearchToolTip);

        public static int NewWindowCount;

        private WellaTo m_framework;
        private CySymbolToolbox m_toolbox;
        private SplitContainer m_container;
        private CyCanvas m_previewCanvas;
        private CyTabStrip m_tabControl;
        // This dictionary should only contain the tab names without display numbers
        private SortedDictionary<string, TabStripPage> m_tabPages;
        /// <summary>
        /// Tree for each tab, keyed by the lowercased tab name exactly like m_tabPages;
        /// GetTreeControl fills both maps together and _refreshToolWindow disposes and clears both.
        /// </summary>
        private CyDictionary<string, System.Windows.Forms.TreeView> m_treeViews;
        /// <summary>
        /// Number of times each leaf name has been handed out by GetUniqueName during the current
        /// rebuild; cleared at the start of every refresh so numbering restarts.
        /// </summary>
        private CyDictionary<string, int> m_symNames;

        private ImageList m_imageList;
        private CyUniqueID m_contextMenuImageID;
        private LinkLabel m_dataSheetLink;

        /// <summary>
        /// Captured once from the current application when the control is created; used for
        /// hierarchy error messages in BuildDisplayBranch.
        /// </summary>
        private CyStsMsgMgr m_msgMgr = CyApp.GetCurrentApp().MessageManager;
        private Label m_noSymbolsMessage;
        private TabStripPage m_noSymbolsTabPage;
        private GroupBox m_symPreviewControl;
        private GroupBox m_dataSheetControl;
        /// <summary>
        /// Node the window treats as current: set by tree selection, right-click, drag start and
        /// search navigation, and read by the context-menu commands; reset to null on refresh
        /// because its tree is disposed.
        /// </summary>
        private CySymbolTreeNode m_selectedNode;
        /// <summary>
        /// Set only in the AfterSelect handler; Next/Back use it as the starting point of a
        /// positional search when the current node is not taken as a result.
        /// </summary>
        private CySymbolTreeNode m_userSelectedNode;
        private CyPopupMenu m_popupMenu;
        private CyPopupMenu m_popupMenuPropOnly;
        private CyButtonCommand m_propertiesCmd;
        private CyButtonCommand m_viewDSAnotherAppCmd;
        private CyButtonCommand m_openExampleDesignCmd;
        private CyButtonCommand m_checkTranslatedDatasheetCmd;
        /// <summary>
        /// Passed to the toolbox on each data reload; the Show All Versions and Show Latest
        /// Versions commands set it before refreshing.
        /// </summary>
        private bool m_showAllVersions;
        /// <summary>
        /// Index into m_foundNodesList of the result currently drawn in white; Next/Back move it
        /// with wrap-around.
        /// </summary>
        private int m_currentSearchSelectionId;
        /// <summary>
        /// When set (after a Back click), the next Next click uses the positional search instead of
        /// stepping from the selected result.
        /// </summary>
        private bool m_nextClickedAfterSelect;
        /// <summary>
        /// When set (after a Next click), the next Back click uses the positional search instead of
        /// stepping from the selected result.
        /// </summary>
        private bool m_backClickedAfterSelect;

        /// <summary>
        /// File name of the symbol representation of the block master most recently read by
        /// GetCatalogNodeForSymbol; BuildDisplayBranch also uses it in its hierarchy error
        /// messages.
        /// </summary>
        private string m_symbolCanonicalName;

        /// <summary>
        /// Shape last placed on the preview canvas; the resize handler checks its bounds before
        /// zooming.
        /// </summary>
        private CyShape m_currentCompShape;

        /// <summary>
        /// Counts nodes for which every display branch built without error, so it is the number
        /// shown in the window title.
        /// </summary>
        private int m_componentCount;
        private CyUniqueID m_key;

        /// <summary>
        /// FullPath strings of expanded tree nodes, kept in the settings so branches re-open after
        /// a rebuild.
        /// </summary>
        private List<String> m_openNodePaths;

        private CySymbolFactory m_symbolFactory;
        private CySchMacroFactory m_schMacroFactory;

        /// <summary>
        /// Leaf nodes of each tree in display order, keyed like m_treeViews; rebuilt after every
        /// refresh and read by search and by the positional Next/Back search.
        /// </summary>
        private CyDictionary<string, List<TreeNode>> m_treeNodeDict;
        /// <summary>
        /// Current search results; matches from the last-used tab come first, then matches from the
        /// other tabs.
        /// </summary>
        private List<TreeNode> m_foundNodesList;
        /// <summary>
        /// Text of the last search; Search compares against it to decide whether results must be
        /// found again or only re-highlighted.
        /// </summary>
        private string m_prevSearchText;
        private CyTextBoxCommand m_searchTextBox;
        private CyButtonCommand m_nextSearchBtn;
        private CyButtonCommand m_backSearchBtn;
        /// <summary>
        /// True while results are coloured; collapsing a node or clearing results resets it, and
        /// IsValid enables Back/Next only while it is set.
        /// </summary>
        private bool m_areResultsHighlighted;
        private ToolTip m_toolTip;
        /// <summary>
        /// Signature used to marshal a refresh onto the UI thread in RefreshToolWindow.
        /// </summary>
        private delegate void CyRefreshToolWindowInvoker(bool reloadLibraryData);

        #endregion

        #region accessors

        /// <summary>
        /// Forwards to the toolbox; the project event handler, tab selection handler and
        /// GetLastUsedTab all reach the project through it.
        /// </summary>
        public ICyBlockManager BlockManager
        {
            get
            {
                return m_toolbox.BlockManager;
            }
            set
            {
                m_toolbox.BlockManager = value;
            }
        }

        public CySymbolToolbox SymbolToolbox
        {
            get
            {
                return m_toolbox;
            }
            set
            {
                m_toolbox = value;
            }
        }

        public CySymbolTreeNode SelectedNode
        {
            get
            {
                return m_selectedNode;
            }
        }

        /// <summary>
        /// Exposes the tab strip so other code can inspect the pages directly.
        /// </summary>
        public TabStrip pvt_ToolBoxTabStrip
        {
            get
            {
                return m_tabControl;
            }
        }

        /// <summary>
        /// Returns null when no tree exists for the name. The key must be the lowercased tab name,
        /// because GetTreeControl lowercases keys; for a tab shown as "Analog", pass "analog".
        /// </summary>
        public System.Windows.Forms.TreeView pvt_GetTreeView(string tabName)
        {
            System.Windows.Forms.TreeView tree = null;
            m_treeViews.TryGetValue(tabName, out tree);
            return tree;
        }

        #endregion

        #region constructor

        public CySymbolToolboxControl(WellaTo framework, CyUniqueID key, string name)
            : base(framework, key, name)
        {
            // m_framework must be set before CySymbolToolboxControl_pvt runs, because that method
            // obtains every command and toolbar from it.
            m_framework = framework;
            m_key = key;
            GlobalDefaultDockInfo = new CyDefaultDockInfo(framework, DockOperationType.DockAsTab);
            // The search state is created before the UI so that the first refresh can clear and
            // repopulate it.
            m_treeNodeDict = new CyDictionary<string, List<TreeNode>>();
            m_foundNodesList = new List<TreeNode>();
            m_prevSearchText = string.Empty;
            this.m_areResultsHighlighted = false;
            this.m_currentSearchSelectionId = 0;
            this.m_nextClickedAfterSelect = this.m_backClickedAfterSelect = false;
            this.m_toolTip = new ToolTip();
            // Builds the toolbars, split panels, preview canvas, tab strip, image list and context
            // menus, and registers all command handlers.
            CySymbolToolboxControl_pvt();
            // Runs after CySymbolToolboxControl_pvt, so its Name and client size replace the
            // values in effect when that method ran; the splitter distance had already been
            // derived from the earlier height.
            InitializeComponent();
            m_showAllVersions = false;

            this.m_helpProvider = NorleNo.Common.Base.CyApp.GetCurrentApp().CreateHelpProvider(this, CyDocumentationPlugin.GetAppPlugin().Topics.ComponentCatalog);
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            // Reloads the catalog when a project is added; Dispose removes this subscription
            // again.
            prjMgr.EventProjectLoadedUnloaded += new EventHandler<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtPrjStatusEventArgs>(CyPrjMgmtProject_EventProjectLoadedUnloaded);
        }

        protected override void ResetDock(string perspective)
        {
            // Prevents the window from being turned into a document tab before the base class
            // restores docking for the perspective.
            CanBecomeDocument = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            base.ResetDock(perspective);
        }

        #endregion

        #region private methods

        /// <summary>
        /// One-time construction of the window's commands, layout and helpers; called from the
        /// constructor before InitializeComponent.
        /// </summary>
        private void CySymbolToolboxControl_pvt()
        {
            m_componentCount = 0;
            // The duplicate-name counter must exist before any branch is built, since
            // BuildDisplayBranch calls GetUniqueName for every leaf.
            m_symNames = new CyDictionary<string, int>();

            // Both image strip IDs share m_guid; the toolbar strip supplies the icons picked by
            // the image index constants above.
            CyUniqueID imageStripID = new CyUniqueID("ToolbarImages", m_guid, "Component Catalog Images");
            m_contextMenuImageID = new CyUniqueID("ContextMenu", m_guid, "Component Catalog Images");
            // The second strip holds the datasheet images that the Properties and datasheet
            // context commands use at indices 3 and 2.
            m_framework.ImageStrips.Add(imageStripID, global::NorleNo.Gde.Schematic.Symbolcatalog.symbolcatalog.symbol_catalog_toolbar);
            m_framework.ImageStrips.Add(ValleRixSheetEditor.DataSheetImageId, ValleRixResource.DataSheetImages);
            // Each toolbar command is obtained from the framework by its command ID and given an
            // icon index from the toolbar strip; CanCustomizeCreate is cleared on each one.
            CyButtonCommand refreshCommand = CyButtonCommand.Obtain(m_framework, m_refreshCmdId, ValleRixResource.Refresh,
                RefreshImageIndex, imageStripID);
            refreshCommand.CanCustomizeCreate = false;

            CyButtonCommand expandAllCommand = CyButtonCommand.Obtain(m_framework, m_expandAllCmdId, ValleRixResource.ExpandAll,
                ExpandAllImageIndex, imageStripID);
            expandAllCommand.CanCustomizeCreate = false;

            CyButtonCommand collapseAllCommand = CyButtonCommand.Obtain(m_framework, m_collapseAllCmdId, ValleRixResource.CollapseAll,
                CollapseAllImageIndex, imageStripID);
            collapseAllCommand.CanCustomizeCreate = false;

            CyButtonCommand showAllVersionsCommand = CyButtonCommand.Obtain(m_framework, m_showAllVerCmdId, ValleRixResource.ShowAllVersions,
                ShowAllVerImageIndex, imageStripID);
            showAllVersionsCommand.CanCustomizeCreate = false;

            CyButtonCommand showLatestVersionsCommand = CyButtonCommand.Obtain(m_framework, m_ShowLatestVerCmdId, ValleRixResource.ShowLatestVersions,
                ShowLatestVerImageIndex, imageStripID);
            showLatestVersionsCommand.CanCustomizeCreate = false;

            refreshCommand.Enabled = true;
            expandAllCommand.Enabled = true;
            collapseAllCommand.Enabled = true;
            showAllVersionsCommand.Enabled = true;
            showLatestVersionsCommand.Enabled = true;

            // Link order sets the button order on the main toolbar: refresh, expand, collapse, all
            // versions, latest versions.
            CyToolBar toolBar = new CyToolBar(m_framework);
            toolBar.CommandLinks.AddRange(new BarCommandLink[] {refreshCommand.CreateCommandLink(),
                                                                expandAllCommand.CreateCommandLink(),
                                                                collapseAllCommand.CreateCommandLink(),
                                                                showAllVersionsCommand.CreateCommandLink(),
                                                                showLatestVersionsCommand.CreateCommandLink()});

            // Also registers the search handlers and stores the text box and Back/Next commands in
            // fields.
            CyToolBar ToolBarSearch = CreateSearchToolbar();

            // Handlers for the toolbar and context-menu commands; IsValid decides separately
            // whether each command is enabled.
            m_framework.RegisterCommandHandler(m_refreshCmdId, this, this.RefreshCommandClicked);
            m_framework.RegisterCommandHandler(m_expandAllCmdId, this, this.ExpandAllCommandClicked);
            m_framework.RegisterCommandHandler(m_collapseAllCmdId, this, this.CollapseAllCommandClicked);
            m_framework.RegisterCommandHandler(m_showAllVerCmdId, this, this.ShowAllVersionsCommandClicked);
            m_framework.RegisterCommandHandler(m_ShowLatestVerCmdId, this, this.ShowLatestVersionsCommandClicked);
            m_framework.RegisterCommandHandler(m_propertiesCmdId, this, this.NodePropertiesDispHandler);
            m_framework.RegisterCommandHandler(m_viewDSAnotherApp, this, this.DataSheetLinkAnotherApp);
            m_framework.RegisterCommandHandler(m_openExampleDesignId, this, this.OpenExampleDesignClicked);
            m_framework.RegisterCommandHandler(m_translatedDatasheetId, this, this.CheckTranslatedDatasheetClicked);



            // Panel1 holds the tab strip with the trees; Panel2 holds the preview group above the
            // datasheet group.
            m_container = new SplitContainer();
            m_container.Dock = DockStyle.Fill;
            // Splitter placed at 65% of the current height; for a height of 300 it would sit at
            // 195.
            m_container.SplitterDistance = (int)(this.Height * 0.65F);
            m_container.Orientation = Orientation.Horizontal;
            m_container.BorderStyle = BorderStyle.FixedSingle;
            // Docked controls are laid out from the last added to the first, so the main toolbar
            // takes the top edge, the search toolbar sits below it, and the container fills what
            // remains.
            Controls.Add(m_container);
            toolBar.Dock = DockStyle.Top;

            ToolBarSearch.Dock = DockStyle.Top;

            Controls.Add(ToolBarSearch);
            Controls.Add(toolBar);

            this.Name = ValleRixResource.SymbolToolbox;

            // Grid hidden; the canvas only shows the selected component's shape and is fitted to
            // it by SetPreviewCanvas.
            m_previewCanvas = new CyCanvas(25);
            m_previewCanvas.AutoScroll = true;
            m_previewCanvas.GridUnit = CySsModel.UserBaseUnit;
            m_previewCanvas.PageUnits = GraphicsUnit.Point;
            m_previewCanvas.Grid.MajorSpacing = (int)CySsModel.UserBaseUnit;
            m_previewCanvas.Grid.MajorPenColor = S3DbSettings.MajorGridColor;
            m_previewCanvas.Grid.MinorPenColor = S3DbSettings.MinorGridColor;
            m_previewCanvas.Grid.Visible = false;
            // docking and z order
            m_previewCanvas.Dock = DockStyle.Fill;
            // qualified name
            m_previewCanvas.Name = "Preview Canvas";
            m_previewCanvas.TabIndex = 2;
            m_previewCanvas.BorderStyle = BorderStyle.None;
            m_previewCanvas.BackColor = SystemColors.Window;
            // MouseMove with the left button held starts a drag of the selected leaf, so
            // components can be dragged from the preview as well as from the tree.
            m_previewCanvas.MouseMove += new MouseEventHandler(PreviewCanvas_MouseDownAndDrag);


            m_symPreviewControl = new System.Windows.Forms.GroupBox();
            m_symPreviewControl.Text = "Component Preview";
            m_symPreviewControl.Controls.Add(m_previewCanvas);
            m_symPreviewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            m_symPreviewControl.BackColor = SystemColors.Window;

            // The preview group fills Panel2, and the datasheet group added after it docks to the
            // bottom, so the preview takes the space left above the datasheet box.
            m_container.Panel2.Controls.Add(m_symPreviewControl);
            
            // Refits the preview whenever the group is resized.
            m_symPreviewControl.Resize += new System.EventHandler(this.PreviewCanvasResize);

            m_dataSheetControl = new System.Windows.Forms.GroupBox();
            m_dataSheetControl.Text = "Datasheet";
            // Fixed height for the datasheet text area.
            m_dataSheetControl.Height = 72;
            m_dataSheetControl.BackColor = SystemColors.Window;
            m_dataSheetControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            m_dataSheetLink = new System.Windows.Forms.LinkLabel();
            m_dataSheetLink.TextAlign = ContentAlignment.MiddleCenter;
            m_dataSheetLink.Dock = System.Windows.Forms.DockStyle.Fill;
            // Click handler casts the event arguments to MouseEventArgs and opens the datasheet
            // only on a left click.
            m_dataSheetLink.Click += new System.EventHandler(DataSheetLinkClicked);
            m_dataSheetLink.MouseHover += new System.EventHandler(DataSheetLinkMouseHover);
            m_dataSheetControl.Controls.Add(m_dataSheetLink);

            m_container.Panel2.Controls.Add(m_dataSheetControl);

            // Tab pages are added in AddGUIControls after the trees are built.
            m_tabControl = new CyTabStrip();
            m_tabControl.Name = "Component catalog tabs";
            m_tabControl.Dock = DockStyle.Fill;

            m_container.Panel1.Controls.Add(m_tabControl);

            // Stores the chosen tab in the project data and re-applies that tab's selection;
            // several methods detach this handler while pages are being added or removed.
            m_tabControl.SelectionChanged += new TabStripPageEventHandler(
                TabControlSelectionChanged);
            m_tabPages = new SortedDictionary<string, TabStripPage>();
            m_treeViews = new CyDictionary<string, System.Windows.Forms.TreeView>();

            // Creates a default toolbox when none has been assigned yet; the SymbolToolbox setter
            // can replace it later.
            if (m_toolbox == null)
            {
                m_toolbox = new CySymbolToolbox();
            }

            // Refresh tickets for these actions arrive in ProcessTkt.
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.SYMMASTER_ADD, this);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.SYMMASTER_DELETE, this);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.BLOCKMGR_CONFIGCHANGED, this);

            m_symbolCanonicalName = string.Empty;
            m_currentCompShape = null;

            // Order of the images defines the node indices used elsewhere: 0 root, 1 folder, 2
            // leaf, 3 open folder, 4 greyed leaf, 5 schematic macro.
            m_imageList = new ImageList();
            m_imageList.ColorDepth = ColorDepth.Depth32Bit;
            m_imageList.TransparentColor = Color.Magenta;
            m_imageList.Images.Add(symbolcatalog.symbol_root);
            m_imageList.Images.Add(symbolcatalog.symbol_folder);
            m_imageList.Images.Add(symbolcatalog.symbol_leaf);
            m_imageList.Images.Add(symbolcatalog.symbol_open_folder);
            m_imageList.Images.Add(symbolcatalog.symbol_leaf_grey);
            m_imageList.Images.Add(symbolcatalog.schematic_macro);

            // Page shown alone by BuildSymbolTabPages when no tab was built; ClearGuiControls
            // never disposes it, so it is reused across refreshes.
            m_noSymbolsTabPage = new TabStripPage();
            m_noSymbolsTabPage.Name = string.Empty;
            m_noSymbolsTabPage.Text = "No components found";
            m_noSymbolsMessage = new Label();
            m_noSymbolsMessage.Text = symbolcatalog.NoSymbolsMesg;
            m_noSymbolsMessage.TextAlign = ContentAlignment.MiddleCenter;
            m_noSymbolsMessage.Dock = DockStyle.Fill;

            m_selectedNode = null;

            // Filled from the settings so the first build re-opens the nodes that were expanded in
            // an earlier session.
            m_openNodePaths = new List<string>();

            if (GdeSettings.ComponentCatalogOpenNodePaths != null)
            {
                m_openNodePaths.AddRange(GdeSettings.ComponentCatalogOpenNodePaths);
            }

            // Factories used to read symbol and schematic macro headers while building catalog
            // nodes.
            m_symbolFactory = GarreTecFactory.GetAppPlugin().SymbolFactory;
            m_schMacroFactory = GarreTecFactory.GetAppPlugin().SchMacroFactory;

            // Properties and View Datasheet take icons 3 and 2 from the datasheet image strip; the
            // other two context commands have no icon.
            m_propertiesCmd = CyButtonCommand.Obtain(m_framework, m_propertiesCmdId, symbolcatalog.Properties, 3, ValleRixSheetEditor.DataSheetImageId);
            m_propertiesCmd.CanCustomizeCreate = false;
            m_viewDSAnotherAppCmd = CyButtonCommand.Obtain(m_framework, m_viewDSAnotherApp, symbolcatalog.ViewDSAnotherApp,
                2, ValleRixSheetEditor.DataSheetImageId);
            m_viewDSAnotherAppCmd.CanCustomizeCreate = false;
            m_openExampleDesignCmd = CyButtonCommand.Obtain(m_framework, m_openExampleDesignId, symbolcatalog.OpenExampleDesign);
            m_openExampleDesignCmd.CanCustomizeCreate = false;
            m_checkTranslatedDatasheetCmd = CyButtonCommand.Obtain(m_framework, m_translatedDatasheetId, symbolcatalog.CheckTranslatedDatasheet);
            m_checkTranslatedDatasheetCmd.CanCustomizeCreate = false;

            // Needs the four context commands created just above.
            SetupContextMenu();
        }

        /// <summary>
        /// Builds two menus: the full menu for leaf nodes and a properties-only menu for folders
        /// and the root; TreeViewMouseDownEventhandler picks between them.
        /// </summary>
        private void SetupContextMenu()
        {
            m_popupMenu = new CyPopupMenu(m_framework, new CyUniqueID(typeof(CySymbolToolboxControl).FullName, typeof(CySymbolToolboxControl).GUID, "Component catalog pop-up menu"));
            // Properties appears in both menus, created with a different argument from the other
            // links.
            m_popupMenu.CommandLinks.AddRange(new BarCommandLink[] {m_viewDSAnotherAppCmd.CreateCommandLink(false), 
                                                                    m_openExampleDesignCmd.CreateCommandLink(false),
                                                                    m_checkTranslatedDatasheetCmd.CreateCommandLink(false), 
                                                                    m_propertiesCmd.CreateCommandLink(true)});

            m_popupMenuPropOnly = new CyPopupMenu(m_framework, new CyUniqueID(typeof(CySymbolToolboxControl).FullName, typeof(CySymbolToolboxControl).GUID, "Component catalog pop-up menu properties only"));
            m_popupMenuPropOnly.CommandLinks.AddRange(new BarCommandLink[] {m_propertiesCmd.CreateCommandLink(true)});
        }

        #region refresh handling

        /// <summary>
        /// Entry point for every refresh; callers on other threads are marshalled to the UI thread.
        /// </summary>
        public void RefreshToolWindow(bool reloadLibraryData)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                // EndInvoke blocks until the UI thread has finished, so the refresh completes
                // before this method returns on any thread.
                IAsyncResult ar = app.BeginInvoke(new CyRefreshToolWindowInvoker(_refreshToolWindow), new object[] { reloadLibraryData });
                app.EndInvoke(ar);
            }
            else
            {
                _refreshToolWindow(reloadLibraryData);
            }
        }

        /// <summary>
        /// Rebuilds the whole catalog: tear down old trees, optionally reload data, rebuild
        /// branches and tabs, then rebuild the search index.
        /// </summary>
        private void _refreshToolWindow(bool reloadLibraryData)
        {
            SuspendLayout();
            // Detached so that disposing pages does not run the selection handler, which would
            // write a tab name into the project's last-used-tab data; ClearGuiControls attaches it
            // again.
            m_tabControl.SelectionChanged -= TabControlSelectionChanged;

            {
                // Cleared first because the node belongs to a tree disposed just below.
                m_selectedNode = null;
                foreach (System.Windows.Forms.TreeView t in m_treeViews.Values)
                {
                    t.Dispose();
                }
                m_treeViews.Clear();
                foreach (TabStripPage tsp in m_tabPages.Values)
                {
                    tsp.Dispose();
                }
                m_tabPages.Clear();
                // Restarts duplicate numbering so leaf names come out the same as in the previous
                // build.
                m_symNames.Clear();
                ClearGuiControls();
            }

            // Reloaded from the settings so BuildDisplayBranch re-expands exactly the saved paths.
            m_openNodePaths.Clear();

            if (GdeSettings.ComponentCatalogOpenNodePaths != null)
            {
                m_openNodePaths.AddRange(GdeSettings.ComponentCatalogOpenNodePaths);
            }

            // Reload all component and SchMacro master from Project into ToolBox Selector
            if (reloadLibraryData)
            {
                // Only a requested reload asks the toolbox to collect block masters again, passing
                // the version mode.
                m_toolbox.RefreshToolBoxData(m_showAllVersions);
            }

            // Build tree structure for all symbol in Selector
            CyErr err;
            // Builds the tree contents and, when any tab exists, attaches trees to the tab strip.
            BuildSymbolTabPages(out err);

            {
                m_treeNodeDict.Clear();
                // Must run after the tabs are built and sorted so each leaf list follows the
                // displayed order.
                err = PopulateTreeNodeDict();
                // The index is rebuilt even when a hierarchy build failed, so that it never
                // holds nodes from the disposed trees.
                this.ClearHighlightedResults();

                // Emptying the previous text makes the next Search treat the same text as a new
                // search and find results in the new trees.
                this.m_prevSearchText = string.Empty;
            }

            ResumeLayout();
        }


        /// <summary>
        /// Returns leaf node cooresponding to a block master with out display hierarchy.
        /// </summary>
        /// <param name="bm"></param>
        /// <param name="node"></param>
        /// <param name="dispHiers"></param>
        /// <returns></returns>
        private CyErr GetCatalogNodeForSymbol(CyBlockMaster bm, out CySymbolTreeNode node, out string dispHiers, out bool isVisible)
        {
            // Outputs are set first so every return path leaves them defined; a failed lookup
            // leaves node null.
            node = null;
            dispHiers = null;
            isVisible = true;
            // Stored in the shared field so BuildDisplayBranch can name the symbol in its error
            // messages.
            m_symbolCanonicalName = bm.GetFileName(CyBlockRepTypeEnum.Sym);

            // A master without a symbol file yields an error, and BuildSymbolTabPages skips it
            // without building a branch.
            if (m_symbolCanonicalName == null)
            {
                node = null;
                dispHiers = null;
                return new CyErr("Symbol does not exist");
            }

            CySymbolHeader symHeader = m_symbolFactory.AcquireHeader(m_symbolCanonicalName);
            if (symHeader == null) 
            {
                // Logs the unreadable header before returning the error, so the skip in
                // BuildSymbolTabPages is still reported.
                NorleNo.Common.Base.bse.UnableToDeserializeFile(CyApp.GetCurrentApp().MessageManager, m_symbolCanonicalName, "Cannot load header");
                return new CyErr("Unable to de-serialize header");
            }
            
            // Hidden symbols are reported as invisible with no node unless hidden components are
            // shown; the caller skips them without counting an error.
            if (!symHeader.IsVisible && !S3DbSettings.ShowHiddenComponents)
            {
                isVisible = false;
                return CyErr.Ok;
            }

            // Tree text comes from the header's component name; BuildDisplayBranch later builds
            // the visible leaf from ComponentName instead.
            node = new CySymbolTreeNode(symHeader.CompName);
            node.CanonicalName = m_symbolCanonicalName;
            node.Master = bm;
            node.LibraryCanonicalPath = bm.LibPath;

            node.Summary = symHeader.Summary;

            // Annotations and masters with an implementation are shown normally. Any other symbol
            // is greyed and shown only when hidden components are enabled; with that setting off
            // it is built and then dropped by the caller.
            if (symHeader.IsAnnotation || bm.HasImplementationRep())
            {
                isVisible = true;
                node.IsGreyedOut = false;
            }
            else
            {
                isVisible = S3DbSettings.ShowHiddenComponents;
                node.IsGreyedOut = true;
            }
            // When set, BuildDisplayBranch appends the version string to the leaf text.
            node.HasMultipleVersions = bm.HasMultipleVersions;
            node.ComponentType = CySymbolTreeNode.ComponentTypeEnum.SYMBOL;

            // Parsed storage name; BuildDisplayBranch uses its BaseName as the leaf text and its
            // VersionString as the suffix.
            node.ComponentName = new CyCompName(bm.StorageName);

            // Raw header string, which may list several hierarchies separated by ';'.
            dispHiers = symHeader.DisplayHierarchies;

            return CyErr.Ok;
        }

        /// <summary>
        /// Builds a display branch for the node for each of the given display hierarchies.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="dispHiers"></param>
        /// <returns></returns>
        public CyErr pvt_BuildSymbolDispHierTree(CySymbolTreeNode node, string dispHiers)
        {
            // finalErr keeps the last failing hierarchy's error; a later success does not reset
            // it, so one bad hierarchy makes the whole node count as failed.
            CyErr finalErr = CyErr.Ok;
            CyErr err = CyErr.Ok;


            // A missing hierarchy is handled like an empty one and ends up in Default/Components.
            if (dispHiers == null)
            {
                dispHiers = string.Empty;
            }

            // Runs of separators collapse into one, so "A/B/;;C/D/" becomes "A/B/;C/D/" and no
            // empty hierarchy is produced between them.
            String seperator = HIERARCHY_SEPERATOR + "+";
            dispHiers = Regex.Replace(dispHiers, seperator, HIERARCHY_SEPERATOR.ToString());

            // Splits only on unescaped ';'; the backslash stays in the tokens until the loop below
            // removes it.
            List<string> dispHiersArr = SplitWithEscapeChar(dispHiers, HIERARCHY_SEPERATOR, '\\');
            // An empty string gives no tokens, so one empty hierarchy is added to place the
            // component on the default branch.
            if (dispHiersArr.Count == 0)
            {
                dispHiersArr.Add(string.Empty);
            }

            foreach (string dispHier in dispHiersArr)
            {
                // Turns an escaped "\;" back into ";" inside a single hierarchy. The regex "\\;"
                // matches the backslash together with the ';'.
                string tmpDispHier = Regex.Replace(dispHier, @"\\" + HIERARCHY_SEPERATOR, HIERARCHY_SEPERATOR.ToString());
                // Each hierarchy builds its own leaf, so a component with two hierarchies appears
                // twice with distinct names.
                err = BuildDisplayBranch(node, tmpDispHier);
                if (err.IsNotOk)
                {
                    finalErr = err;
                }
            }

            return finalErr;
        }

        /// <summary>
        /// Puts the built trees on the tab strip in key order and restores the last-used tab;
        /// called by BuildSymbolTabPages only when at least one tab exists.
        /// </summary>
        public void AddGUIControls()
        {
            m_tabControl.SelectionChanged -= new TabStripPageEventHandler(TabControlSelectionChanged);
            // SortedDictionary enumerates by lowercased key, so tabs appear alphabetically
            // regardless of the case of their names.
            foreach(KeyValuePair<string, TabStripPage> item in m_tabPages)
            {
                TabStripPage tsp = (TabStripPage)item.Value;
                string key = tsp.Name.ToLower();
                System.Windows.Forms.TreeView t;
                // Page Name equals the tab name given to GetTreeControl, so lowercasing it gives
                // the same key used for m_treeViews.
                m_treeViews.TryGetValue(key, out t);

                t.ImageList = m_imageList;
                t.ShowRootLines = false;
                t.HideSelection = false;
                // Sorting happens once here, after all branches are added; the leaf index built
                // later follows this sorted order.
                t.TreeViewNodeSorter = new CyNodeSorter();
                t.Sort();

                // Handlers are attached to each new tree; trees are disposed on every refresh, so
                // they are never attached twice.
                t.ItemDrag += new ItemDragEventHandler(TreeViewItemDragEventHandler);
                t.AfterSelect += new TreeViewEventHandler(TreeViewAfterSelectEventHandler);
                t.AfterExpand += TreeViewAfterExpandEventHandler;
                t.AfterCollapse += TreeviewAfterCollapseEventHandler;
                t.BeforeCollapse += TreeViewBeforeCollapseEventHandler;
                t.MouseDown += new MouseEventHandler(TreeViewMouseDownEventhandler);

                t.Scrollable = true;
                t.Dock = DockStyle.Fill;
                tsp.Controls.Add(t);

                // Each page with its tree is placed on the strip in the same loop that configures
                // the tree.
                m_tabControl.Controls.Add(tsp);
            }

            // Restores the tab named in the project data or the project's default tab, only when a
            // page with that name exists.
            string lastUsedTab = GetLastUsedTab();
            if (!string.IsNullOrEmpty(lastUsedTab) && this.m_tabControl.Pages.Contains(lastUsedTab))
            {
                this.m_tabControl.SelectedPage = this.m_tabControl.Pages[lastUsedTab];
                this.m_tabControl.SelectedPage.Active = true;
            }
            // Whatever page is selected ends up active, whether or not a stored tab matched.
            if (!this.m_tabControl.SelectedPage.Active)
            {
                this.m_tabControl.SelectedPage.Active = true;
            }
            // Reattached only after pages are added and selected, so building the tabs does not
            // overwrite the stored last-used tab.
            m_tabControl.SelectionChanged += TabControlSelectionChanged;
        }

        public void ClearGuiControls()
        {
            // Pages are removed without the selection handler running, so the stored last-used tab
            // is kept.
            m_tabControl.SelectionChanged -= new TabStripPageEventHandler(TabControlSelectionChanged);
            foreach (TabStripPage tsp in m_tabControl.Pages)
            {
                // The no-components page is kept alive because BuildSymbolTabPages reuses it.
                if (tsp != m_noSymbolsTabPage)
                {
                    tsp.Dispose();
                }
            }
            m_tabControl.Pages.Clear();
            m_tabControl.SelectionChanged += TabControlSelectionChanged;
            // Preview and datasheet text are emptied together with the pages, so nothing from a
            // disposed tree stays on screen.
            m_previewCanvas.Clear();
            m_dataSheetLink.Text = string.Empty;
            m_dataSheetLink.Links.Clear();

            // Title without a count; BuildSymbolTabPages sets the counted title after the rebuild.
            Text = symbolcatalog.ComponentCatalog;
        }

        #endregion

        public int pvt_FindTreeNodeIndex(string nodeName, TreeNodeCollection nodes)
        {
            return FindTreeNodeIndex(nodeName, nodes);
        }


        /// <summary>
        /// Makes leaf names unique across all tabs: the first "Comp" stays "Comp", the second
        /// becomes "Comp(2)", the third "Comp(3)"; the counter is cleared on each refresh.
        /// </summary>
        public string GetUniqueName(string p)
        {
            int count;

            // A hit means the name was handed out before, so the stored count is raised and used
            // as the suffix.
            if (m_symNames.TryGetValue(p, out count))
            {
                ++count;
                m_symNames.AddOrReplace(p, count);
                return string.Format("{0}({1})", p, count);
            }

            // First use records a count of 1 and returns the name unchanged.
            m_symNames.Add(p, 1);
            return p;
        }

        #region Search Controls
        /// <summary>
        /// Builds the toolbar with the search box and the Search, Clear, Back and Next buttons, and
        /// registers their handlers.
        /// </summary>
        private CyToolBar CreateSearchToolbar()
        {
            CyToolBar searchToolBar = new CyToolBar(m_framework);

            // the textbox
            CyTextBoxCommand searchTextBoxCommand = CyTextBoxCommand.Obtain(m_framework, m_searchTextBoxId, ValleRixResource.SearchTextBox);
            // Fixed width for the search text box.
            searchTextBoxCommand.Width = 108;
            searchTextBoxCommand.Enabled = true;
            searchTextBoxCommand.CanCustomizeCreate = false;
            CyTextBoxCommandLink textboxcommandLink = searchTextBoxCommand.CreateCyTextBoxCommandLink();
            // Pressing Return in the box runs the same Search as the button.
            textboxcommandLink.TextBoxCommandKeyDown += this.searchTextBoxLink_TextBoxCommandKeyDown;
            m_framework.RegisterCommandHandler(m_searchTextBoxId, this, this.SearchTextBoxEditCommited);
            m_searchTextBox = searchTextBoxCommand;


            // the search button
            CyButtonCommand searchBtnCommand = CyButtonCommand.Obtain(m_framework, m_searchCmdId, ValleRixResource.SearchToolTip);
            searchBtnCommand.Image = ValleRixResource.Find;
            // Search and Clear start disabled here; IsValid reports both commands as valid.
            searchBtnCommand.Enabled = false;
            searchBtnCommand.CanCustomizeCreate = false;
            m_framework.RegisterCommandHandler(m_searchCmdId, this, this.SearchBtnClicked);

            // the clear button
            CyButtonCommand clearBtnCommand = CyButtonCommand.Obtain(m_framework, m_clearResultsCmdId, ValleRixResource.ClearResultsToolTip);
            clearBtnCommand.Image = ValleRixResource.FindClear;
            clearBtnCommand.Enabled = false;
            clearBtnCommand.CanCustomizeCreate = false;
            m_framework.RegisterCommandHandler(m_clearResultsCmdId, this, this.ClearBtnClicked);

            // next button
            this.m_nextSearchBtn = CyButtonCommand.Obtain(m_framework, m_nextSearchCmdId, ValleRixResource.NextSearchToolTip);
            this.m_nextSearchBtn.Image = ValleRixResource.NextButton;
            this.m_nextSearchBtn.Enabled = true;
            this.m_nextSearchBtn.CanCustomizeCreate = false;
            m_framework.RegisterCommandHandler(m_nextSearchCmdId, this, this.NextSearchClicked);

            // back buton
            this.m_backSearchBtn = CyButtonCommand.Obtain(m_framework, m_backSearchCmdId, ValleRixResource.BackSearchToolTip);
            this.m_backSearchBtn.Image = ValleRixResource.BackButton;
            this.m_backSearchBtn.Enabled = true;
            this.m_backSearchBtn.CanCustomizeCreate = false;
            m_framework.RegisterCommandHandler(m_backSearchCmdId, this, this.BackSearchClicked);

            // Button order on the search toolbar: text box, Search, Clear, Back, Next.
            searchToolBar.CommandLinks.AddRange(new BarCommandLink[] { 
                textboxcommandLink, 
                
                searchBtnCommand.CreateCommandLink(),
                clearBtnCommand.CreateCommandLink(),
                m_backSearchBtn.CreateCommandLink(),
                m_nextSearchBtn.CreateCommandLink()
            });

            return searchToolBar;
        }
        #endregion

        /// <summary>
        /// Keeps the block manager in step with reloaded projects and rebuilds the catalog when a
        /// project is added.
        /// </summary>
        private void CyPrjMgmtProject_EventProjectLoadedUnloaded(object sender, NorleNo.Common.ProjMgmt.Model.CyPrjMgmtPrjStatusEventArgs e)
        {
            // Ignored until a block manager has been assigned.
            if (BlockManager == null)
                return;

            if (BlockManager.CanonicalName == e.Project.CanonicalName)
            {
                // When the reloaded project is the one being shown, the new project object becomes
                // the block manager; if it is not a block manager the cast gives null.
                ICyBlockManager newBlockManager = e.Project as ICyBlockManager;
                BlockManager = newBlockManager;
            }

            // Only additions refresh the catalog; an unload alone leaves the current trees in
            // place.
            if (e.IsAdd)
            {
                RefreshToolWindow(true);
            }
        }

        /// <summary>
        /// Build display branch for a leaf node. E.g. 
        /// Given hierarchy - Tab/A/B, a branch - Tab/A/B is built.
        /// Given an empty hierarchy, leaf node is added to a default branch - Default/Components/Component
        /// Given hierarchy - Tab/A/, leaf node is added to a branch - Tab/A/Component
        /// A hierarchy holding only a tab name is rejected.
        /// </summary>
        /// <param name="leafNode"></param>
        /// <param name="hierarchy"></param>
        /// <returns></returns>
        private CyErr BuildDisplayBranch(CySymbolTreeNode leafNode, string hierarchy)
        {
            TreeView tree = null;

            // Set from the raw string, so a hierarchy ending in '/' means the component is added
            // as a new leaf under the last named folder.
            bool endsWithNodeSeperator = false;
            string componentDisplayText = string.Empty;

            // Symbols show their base component name; schematic macros show the node name given
            // from the macro file name.
            if (leafNode.ComponentType == CySymbolTreeNode.ComponentTypeEnum.SYMBOL)
            {
                componentDisplayText = leafNode.ComponentName.BaseName;
            }
            else if (leafNode.ComponentType == CySymbolTreeNode.ComponentTypeEnum.SCHEMATIC_MACRO)
            {
                componentDisplayText = leafNode.Name;
            }

            // Empty unless the master has several versions, in which case the version string is
            // appended directly to the leaf text.
            string componentVersionText = string.Empty;
            if (leafNode.HasMultipleVersions)
                componentVersionText = leafNode.ComponentName.VersionString;

            // replace all continous /'s with one '/' to make sure no empty strings are formed after split
            hierarchy = Regex.Replace(hierarchy, @"/+", @"/");


            // Checked after collapsing slashes, so "Tab/A//" also counts as ending with a
            // separator.
            if (hierarchy.Length > 0 && hierarchy[hierarchy.Length - 1] == NODE_SEPERATOR)
            {
                endsWithNodeSeperator = true;
            }

            // Escaped slashes survive the split and are turned back into plain '/' just below;
            // "Tab/A/B" gives ["Tab","A","B"] and "Tab/A/" gives ["Tab","A"].
            List<string> hierarchyArray = SplitWithEscapeChar(hierarchy, NODE_SEPERATOR, '\\');

            // Unescape escape characters '\/'
            for (int i = 0; i < hierarchyArray.Count; i++)
            {
                hierarchyArray[i] = Regex.Replace(hierarchyArray[i], @"\\/", @"/");
            }

            // The token count picks how the leaf is attached; every accepted case leaves at least
            // three entries (tab, folder, leaf).
            switch (hierarchyArray.Count)
            {
                // Empty hierarchy: the component goes to Default/Components/<name><version>.
                case 0:
                    hierarchyArray.Add(MISC_TAB_NAME);
                    hierarchyArray.Add(MISC_NODE_NAME);
                    hierarchyArray.Add(componentDisplayText + componentVersionText);
                    break;
                // A lone tab name such as "Tab" or "Tab/" is rejected and logged, so the component
                // is not shown for this hierarchy.
                case 1:
                    // log message that hierarchy specified is incorrect and component will not be displayed in toolbox
                    gde.IncorrectSymbolHierarchy(m_msgMgr, hierarchy, m_symbolCanonicalName);
                    return new CyErr("Display hierarchy incorrect, only tab name is present");
                // Two tokens are accepted only with a trailing '/': "Tab/A/" gives
                // Tab/A/<name><version>, while "Tab/A" is rejected because its last level would
                // have to be the leaf.
                case 2:
                    if (!endsWithNodeSeperator)
                    {
                        // log message that hierarchy specified is incorrect and component will not be displayed in toolbox
                        gde.IncorrectSymbolHierarchy(m_msgMgr, hierarchy, m_symbolCanonicalName);
                        return new CyErr("Display hierarchy incorrect, only tab name is present");
                    }
                    else
                    {
                        hierarchyArray.Add(componentDisplayText + componentVersionText);
                    }
                    break;
                // With three or more tokens, "Tab/A/B/" adds the component name as a new leaf,
                // while "Tab/A/B" uses "B" as the leaf text and only appends the version.
                default:
                    if (endsWithNodeSeperator)
                    {
                        hierarchyArray.Add(componentDisplayText + componentVersionText);
                    }
                    else
                    {
                        hierarchyArray[hierarchyArray.Count - 1] += componentVersionText;
                    }
                    break;
            }


            // The first token names the tab; GetTreeControl creates the tab and its tree with a
            // root node if needed.
            string tabname = hierarchyArray[0];
            GetTreeControl(tabname, out tree);

            // Branches hang below the root node, which GetTreeControl always adds as the tree's
            // first node.
            TreeNodeCollection parentNodes = tree.Nodes[0].Nodes;
            // Full path including the leaf text, e.g. ["Tab","A","Comp"] gives "Tab/A/Comp";
            // stored on the leaf and passed along for preview and drag.
            string dispPath = GetDispPath(hierarchyArray);

            // Starts at 1 because the tab itself is the tree, not a node.
            for (int i = 1; i < hierarchyArray.Count; ++i)
            {
                CySymbolTreeNode cysTreeNode;
                // The last token becomes the leaf carrying all data copied from the catalog node.
                if (i == hierarchyArray.Count - 1)
                {
                    cysTreeNode = new CySymbolTreeNode(hierarchyArray[i]);
                    // Name, Text and DisplayName all get the unique name, so a second "Comp"
                    // anywhere in the catalog shows as "Comp(2)".
                    cysTreeNode.Name = cysTreeNode.Text = cysTreeNode.DisplayName = GetUniqueName(hierarchyArray[i]);
                    cysTreeNode.Summary = leafNode.Summary;
                    cysTreeNode.CanonicalName = leafNode.CanonicalName;
                    cysTreeNode.Master = leafNode.Master as CyBlockMaster;
                    cysTreeNode.LibraryCanonicalPath = leafNode.LibraryCanonicalPath;
                    cysTreeNode.ComponentType = leafNode.ComponentType;
                    cysTreeNode.ComponentName = leafNode.ComponentName;
                    // Leaf icon: normal symbol 2, greyed symbol 4 with dark grey text, schematic
                    // macro 5.
                    if (leafNode.ComponentType == CySymbolTreeNode.ComponentTypeEnum.SYMBOL)
                    {
                        if (!leafNode.IsGreyedOut)
                        {
                            cysTreeNode.ImageIndex = cysTreeNode.SelectedImageIndex = 2;
                        }
                        else
                        {
                            cysTreeNode.ImageIndex = cysTreeNode.SelectedImageIndex = 4;
                            cysTreeNode.ForeColor = Color.DarkGray;
                        }
                    }
                    else
                    {
                        cysTreeNode.ImageIndex = cysTreeNode.SelectedImageIndex = 5;
                    }
                    cysTreeNode.NodeType = CySymbolTreeNode.NodeTypeEnum.LEAF;
                    // Stored so preview and drag can tell which hierarchy this copy of the
                    // component came from.
                    cysTreeNode.DisplayHierarchyPath = dispPath;
                }
                else
                {
                    // Intermediate tokens become folders with the folder icon.
                    cysTreeNode = new CySymbolTreeNode(hierarchyArray[i]);
                    cysTreeNode.Name = hierarchyArray[i];
                    cysTreeNode.ImageIndex = 1;
                    cysTreeNode.SelectedImageIndex = 1;
                    cysTreeNode.NodeType = CySymbolTreeNode.NodeTypeEnum.NON_LEAF;
                }

                // Leaves are matched by exact name and folders by lowercased name, the same rule
                // FindTreeNode applies, so "analog" and "Analog" folders merge.
                string key = (cysTreeNode.NodeType == CySymbolTreeNode.NodeTypeEnum.LEAF) ?
                             cysTreeNode.Name :
                             cysTreeNode.Name.ToLower();

                // FindTreeNode returns a matching folder before any leaf of the same name.
                CySymbolTreeNode toBeModified = FindTreeNode(key, parentNodes);
                int found_index;

                if (toBeModified == null)
                {
                    // Nothing with this name yet: add the new node.
                    found_index = parentNodes.Add(cysTreeNode);
                }
                else if (i == hierarchyArray.Count - 1) // if it is last node in the hierarchy
                {
                    // The last token is always added as a new leaf, because leaf names are already
                    // unique.
                    found_index = parentNodes.Add(cysTreeNode);
                }
                else if (toBeModified.NodeType == CySymbolTreeNode.NodeTypeEnum.LEAF)
                {
                    // Only a leaf carries this name, so a separate folder with the same name is
                    // added next to it.
                    found_index = parentNodes.Add(cysTreeNode);
                }
                else
                {
                   // A matching folder exists: reuse it and drop the new folder object;
                   // FindTreeNodeIndex compares without case and prefers the folder.
                   found_index = FindTreeNodeIndex(cysTreeNode.Name, parentNodes);
                }

                // Descend into the added or reused node for the next token.
                parentNodes = parentNodes[found_index].Nodes;


                // expand current node if it is in the list
                if (cysTreeNode.TreeView != null && m_openNodePaths.Contains(cysTreeNode.FullPath))
                {
                    cysTreeNode.Expand();
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Joins the tokens with '/', e.g. ["Default","Components","Comp"] gives
        /// "Default/Components/Comp".
        /// </summary>
        private string GetDispPath(List<string> branchComponents)
        {
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < branchComponents.Count; i++)
            {
                str.Append(branchComponents[i]);
                if (i != branchComponents.Count - 1)
                    str.Append(NODE_SEPERATOR);
            }

            return str.ToString();
        }

        #region Symbol Preview Methods

        /// <summary>
        /// Keeps the preview fitted to the panel size while a shape is shown.
        /// </summary>
        private void PreviewCanvasResize(object sender, System.EventArgs e)
        {
            if (m_currentCompShape != null)
            {
                RectangleF shapeSize = m_currentCompShape.MaxDisplayBounds;

                // A shape with zero width and height has nothing to fit.
                if (shapeSize.Height == 0 && m_currentCompShape.MaxDisplayBounds.Width == 0)
                {
                    return;
                }

                // ZoomToFit runs only when the shape is on the canvas; SetPreviewCanvas leaves
                // zero-sized shapes off it.
                if (m_previewCanvas.ShapeCount > 0)
                {
                    m_previewCanvas.ZoomToFit();
                }
            }
        }

        /// <summary>
        /// Empties the preview and datasheet text and gives the panels the window background;
        /// BuildSymbolTabPages calls it when tabs exist.
        /// </summary>
        private void EnablePreview()
        {
            m_previewCanvas.Clear();
            m_dataSheetLink.Text = string.Empty;
            m_dataSheetLink.Links.Clear();

            m_symPreviewControl.BackColor = 
                m_dataSheetControl.BackColor = 
                    m_previewCanvas.BackColor =
                        m_dataSheetLink.BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Updates the preview and datasheet text for a node without changing m_selectedNode.
        /// </summary>
        private void NodeSelection(TreeNode tNode)
        {
            CySymbolTreeNode node = tNode as CySymbolTreeNode;
            if (node != null)
            {
                // A node without children that is not the root is treated as a component.
                if (tNode.LastNode == null && node.NodeType != CySymbolTreeNode.NodeTypeEnum.ROOT) //check
                {
                    // Text is built from two parts: with no datasheet and summary "S" it is the
                    // not-available text, a newline, then "S"; with a datasheet and no summary it
                    // is the view-datasheet text; with both it is the summary alone.
                    String datasheetText = "";
                    if (CyDatasheetProvider.HasDatasheet(node.Master, m_toolbox.BlockSelector, m_toolbox.Library, false))
                    {
                        m_dataSheetLink.Enabled = true;
                    }
                    else
                    {
                        datasheetText = ValleRixResource.DataSheetNotAvailable;
                        m_dataSheetLink.Enabled = false;
                    }
                    
                    if (!string.IsNullOrEmpty(node.Summary))
                    {
                        if (!m_dataSheetLink.Enabled)
                        {
                            datasheetText += "\n";
                        }
                        datasheetText += node.Summary;
                    }
                    else if (m_dataSheetLink.Enabled)
                    {
                        datasheetText += symbolcatalog.ViewDSAnotherApp;
                    }
                    m_dataSheetLink.Text = datasheetText;
                    m_dataSheetLink.Links.Clear();
                    // The whole text is made a single link, so clicking anywhere on it opens the
                    // datasheet.
                    m_dataSheetLink.Links.Add(0, datasheetText.Length);

                    DisplayPreviewNode(node);
                }
                else
                {
                    // Folders and the root clear the preview and the datasheet text.
                    DisplayPreviewNode(null);
                    m_dataSheetLink.Text = string.Empty;
                    m_dataSheetLink.Links.Clear();
                }
            }
        }

        /// <summary>
        /// Same display update as NodeSelection, but also makes the node current for the
        /// context-menu commands; used by tree selection, tab changes and search navigation.
        /// </summary>
        private void HandleNodeSelection(TreeNode tNode)
        {
            CySymbolTreeNode node = tNode as CySymbolTreeNode;

            if (node != null)
            {
                // Set for any node, including folders, so the properties command can show folder
                // names too.
                m_selectedNode = node;
                if (tNode.LastNode == null && node.NodeType != CySymbolTreeNode.NodeTypeEnum.ROOT) //check if it is leaf node
                {
                    String datasheetText = "";
                    if (CyDatasheetProvider.HasDatasheet(node.Master, m_toolbox.BlockSelector, m_toolbox.Library, false))
                    {
                        m_dataSheetLink.Enabled = true;
                    }
                    else
                    {
                        datasheetText = ValleRixResource.DataSheetNotAvailable;
                        m_dataSheetLink.Enabled = false;
                    }

                    if (!string.IsNullOrEmpty(node.Summary))
                    {
                        if (!m_dataSheetLink.Enabled)
                        {
                            datasheetText += "\n";
                        }
                        datasheetText += node.Summary;
                    }
                    else if (m_dataSheetLink.Enabled)
                    {
                        datasheetText += symbolcatalog.ViewDSAnotherApp;
                    }
                    m_dataSheetLink.Text = datasheetText;
                    m_dataSheetLink.Links.Clear();
                    m_dataSheetLink.Links.Add(0, datasheetText.Length);

                    DisplayPreviewNode(node);
                }
                else
                {
                    DisplayPreviewNode(null);
                    m_dataSheetLink.Text = string.Empty;
                    m_dataSheetLink.Links.Clear();
                }
            }
        }

        #endregion

        #region tree structure manupulation methods

        /// <summary>
        /// Returns tree node whos name matches the param nodeName
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="nodes"></param>
        /// <returns></returns>
        public CySymbolTreeNode FindTreeNode(String nodeName, TreeNodeCollection nodes)
        {
            // Scans every child: the first folder with the name is returned at once, otherwise the
            // last matching leaf, or null. The caller must pass a lowercased name for folders and
            // the exact name for leaves.
            IEnumerator treeNodes = nodes.GetEnumerator();
            CySymbolTreeNode rtNode = null;
            while (treeNodes.MoveNext())
            {
                CySymbolTreeNode node = (CySymbolTreeNode)treeNodes.Current;
                String tNodeName;

                // Folder names are compared lowercased and leaf names exactly, matching the key
                // built in BuildDisplayBranch.
                if (node.NodeType == CySymbolTreeNode.NodeTypeEnum.LEAF)
                {
                    tNodeName = node.Name;
                }
                else
                {
                    tNodeName = node.Name.ToLower();
                }
                
                if (tNodeName == nodeName)
                {
                    if (node.NodeType == CySymbolTreeNode.NodeTypeEnum.LEAF)
                    {
                        rtNode = node;
                    }
                    else if (node.NodeType == CySymbolTreeNode.NodeTypeEnum.NON_LEAF)
                    {
                        return node;
                    }
                }
            }
            return rtNode;
        }

        /// <summary>
        /// Returns index of nodes which matches nodeName param
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="nodes"></param>
        /// <returns></returns>
        private int FindTreeNodeIndex(String nodeName, TreeNodeCollection nodes)
        {
            // Case-insensitive: returns the index of the first matching folder, otherwise the last
            // matching leaf, and 0 when nothing matches. For children ["a"(leaf), "A"(folder)] and
            // "a" it returns 1.
            int count = nodes.Count;
            int rtnIndex = 0;
            String cmpText = nodeName.ToLower();

            for (int i = 0; i < count; ++i)
            {
                CySymbolTreeNode node = (CySymbolTreeNode)nodes[i];
                String tNodeName = node.Name.ToLower();

                if (tNodeName == cmpText)
                {
                    if (node.NodeType == CySymbolTreeNode.NodeTypeEnum.LEAF)
                    {
                        rtnIndex = i;
                    }
                    else if (node.NodeType == CySymbolTreeNode.NodeTypeEnum.NON_LEAF)
                    {
                        return i;
                    }
                }
            }

            // BuildDisplayBranch calls this only after FindTreeNode found a folder, so the
            // fallback index is not reached there.
            return rtnIndex;
        }

        /// <summary>
        /// Gets the tree control of the tab corresponding to tabName, creating the tab and tree if they don't exist
        /// </summary>
        /// <param name="tabName"></param>
        /// <param name="tree"></param>
        private void GetTreeControl(string tabName, out System.Windows.Forms.TreeView tree) 
        {
            // Returns the tree for a tab, creating the page, the tree and its root node on first
            // use.
            TabStripPage tsp = null;
            string key = tabName.ToLower();
            // Lookup is case-insensitive, so "Analog" and "analog" share one tab whose title is
            // the spelling met first.
            if (!m_tabPages.TryGetValue(key, out tsp))
            {
                // The page keeps the original spelling as Name and title; AddGUIControls and the
                // selection handler lowercase that Name to find the tree again.
                tsp = new TabStripPage(tabName, tabName, null);
                tsp.Name = tabName;
                m_tabPages.Add(key, tsp);

                System.Windows.Forms.TreeView t = new System.Windows.Forms.TreeView();
                t.Name = tabName;

                // Root text is the tab name followed by the toolbox name; it is part of every
                // node's FullPath, so saved open paths depend on it.
                string text = tabName + " " + ValleRixResource.SymbolToolbox;
                CySymbolTreeNode rootNode = new CySymbolTreeNode(text, string.Empty, text, CySymbolTreeNode.NodeTypeEnum.ROOT);
                rootNode.ImageIndex = rootNode.SelectedImageIndex = 0;

                // The root is the first node of the tree, which BuildDisplayBranch relies on when
                // it reads tree.Nodes[0].
                t.Nodes.Add(rootNode);
                rootNode.Expand();

                m_treeViews.Add(key, t);

                tree = t;
                return;
            }
            // Existing tab: return its tree from the map filled when the tab was created.
            m_treeViews.TryGetValue(key, out tree);
            return;
        }

        #endregion

        /// <summary>
        /// Shows a node's shape in the preview, or clears the preview for null.
        /// </summary>
        private void DisplayPreviewNode(CySymbolTreeNode symbolTreeNode)
        {
            if (symbolTreeNode == null)
            {
                m_previewCanvas.Clear();
                m_previewCanvas.Invalidate();
                return;
            }

            // Symbols and schematic macros are drawn from different sources in the toolbox.
            if (symbolTreeNode.ComponentType == CySymbolTreeNode.ComponentTypeEnum.SYMBOL)
            {
                DisplaySymbolNode(symbolTreeNode);
            }
            else
            {
                DisplaySchMacroNode(symbolTreeNode);
            }
        }

        private void DisplaySchMacroNode(CySymbolTreeNode symbolTreeNode)
        {
            if (symbolTreeNode.CanonicalName != null)
            {
                // Macro shape is fetched by the macro file name.
                m_currentCompShape = m_toolbox.GetMacroShape(symbolTreeNode.CanonicalName);
                SetPreviewCanvas(m_currentCompShape); // it will be disposed later
            }
        }


        private void DisplaySymbolNode(CySymbolTreeNode symbolTreeNode)
        {
            if (symbolTreeNode.CanonicalName != null)
            {
                // The leaf's display path is passed along with the symbol file, so each hierarchy
                // copy of a component asks for its own shape.
                string dispHier = GetDispLoc(symbolTreeNode);
                m_currentCompShape = m_toolbox.GetSymbolShape(symbolTreeNode.CanonicalName, dispHier);
                SetPreviewCanvas(m_currentCompShape); // it will be disposed later
            }
        }

        /// <summary>
        /// Returns the path stored on the leaf by BuildDisplayBranch; folders carry none.
        /// </summary>
        private string GetDispLoc(CySymbolTreeNode node)
        {
            return node.DisplayHierarchyPath;
        }

        private void SetPreviewCanvas(CyShape s)
        {

            // The previous shape is removed first, so a zero-sized shape leaves the canvas empty.
            m_previewCanvas.Clear();

            RectangleF shapeSize = s.MaxDisplayBounds;

            if (shapeSize.Height == 0 && s.MaxDisplayBounds.Width == 0)
            {
                return;
            }

            // The shape is added and the view zoomed to fit it.
            m_previewCanvas.Add(s);
            m_previewCanvas.ZoomToFit();
        }

        #region Private methods
        
        /// <summary>
        /// Gives the control its default client size of 295 by 267 and its Name; the constructor
        /// calls it after CySymbolToolboxControl_pvt.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CySymbolToolboxControl
            // 
            this.ClientSize = new System.Drawing.Size(295, 267);
            this.Name = "CySymbolToolboxControl";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Get schematic macro as a leaf node
        /// </summary>
        /// <param name="bm"></param>
        /// <param name="macroFileName"></param>
        /// <param name="node"></param>
        /// <param name="displayHierarchies"></param>
        /// <returns></returns>
        private CyErr GetCatalogNodeForSchMacro(CyBlockMaster bm, string macroFileName, out CySymbolTreeNode node, out string displayHierarchies, out bool isVisible)
        {
            // Works like GetCatalogNodeForSymbol for one macro file of the master: null node on
            // error, isVisible false with Ok for hidden macros.
            node = null;
            displayHierarchies = null;
            isVisible = true;

            // A missing file name is an error and BuildSymbolTabPages skips this macro.
            if (macroFileName == null)
            {
                node = null;
                displayHierarchies = null;
                return new CyErr("Macro does not exist");
            }

            // Unreadable headers are logged before returning an error.
            CySchMacroHeader header = m_schMacroFactory.AcquireHeader(macroFileName);

            if (header == null) {
                NorleNo.Common.Base.bse.UnableToDeserializeFile(CyApp.GetCurrentApp().MessageManager, macroFileName, "Cannot load schematic macro");
                node = null;
                displayHierarchies = null;
                return new CyErr("Unable to de-serialize schematic macro");
            }


            // Hidden macros are skipped unless hidden components are shown; unlike symbols, a
            // shown macro is never greyed.
            if (!header.IsVisible && !S3DbSettings.ShowHiddenComponents)
            {
                isVisible = false;
                return CyErr.Ok;
            }

            // Node text is the macro file name without extension; BuildDisplayBranch uses the
            // node's Name as leaf text for macros.
            node = new CySymbolTreeNode(Path.GetFileNameWithoutExtension(macroFileName));
            node.CanonicalName = macroFileName;
            node.LibraryCanonicalPath = bm.LibPath;
            node.ComponentType = CySymbolTreeNode.ComponentTypeEnum.SCHEMATIC_MACRO;
            // Holds the raw header hierarchies; the leaves built from it get their own single
            // display path.
            node.DisplayHierarchyPath = header.DisplayHierarchies;
            node.HasMultipleVersions = bm.HasMultipleVersions;
            // Version data comes from the owning block master, as for symbols.
            node.ComponentName = new CyCompName(bm.StorageName);
            node.Master = bm;

            node.IsGreyedOut = false;

            // Returned so the caller can split it into branches.
            displayHierarchies = node.DisplayHierarchyPath;
            node.Summary = header.Summary;

            return CyErr.Ok;
        }

        /// <summary>
        /// Build gui trees from symbols in the given master.
        /// </summary>
        private void BuildSymbolTabPages(out CyErr error)
        {
            // Walks all block masters, builds branches for each visible macro and symbol, then
            // shows either the tabs or the no-components page and sets the title.
            CyErr err = CyErr.Ok;
            m_componentCount = 0;

            // The toolbox's current list; it is reloaded only when the refresh asked for it.
            List<CyBlockMaster> blockMasters = m_toolbox.BlockMasters;

            // No list means nothing is built and the page state and title are left untouched.
            if (blockMasters == null)
            {
                error = CyErr.Ok;
                return;
            }

            foreach (CyBlockMaster bm in blockMasters)
            {
                CySymbolTreeNode node;
                string dispHiers;
                bool isVisible;

                // Add sch macros
                if (bm.HasRepresentation(CyBlockRepTypeEnum.SchematicMacro))
                {
                    // A master can carry several macros; each macro file name becomes its own
                    // catalog node and branch.
                    foreach (KeyValuePair<string, string> kvp in bm.GetSchMacroFileNames())
                    {
                        string schMacroFileName = kvp.Value;

                        error = GetCatalogNodeForSchMacro(bm, schMacroFileName, out node, out dispHiers, out isVisible);

                        // Lookup failures only skip the item; header read failures were already
                        // logged.
                        if (error.IsNotOk)
                        {
                            continue;
                        }

                        if (!isVisible)
                        {
                            continue;
                        }

                        // err is overwritten per node, so after the loop it holds the result of
                        // the last branch built.
                        err = pvt_BuildSymbolDispHierTree(node, dispHiers);
                        if (err.IsOk)
                        {
                            m_componentCount++;
                        }
                    }
                }

                // Add symbols
                error = GetCatalogNodeForSymbol(bm, out node, out dispHiers, out isVisible);

                // Each master contributes at most one symbol node, after its macros.
                if (error.IsNotOk)
                {
                    continue;
                }

                if (!isVisible)
                {
                    continue;
                }

                // The component counts only when all of its hierarchies produced a branch.
                err = pvt_BuildSymbolDispHierTree(node, dispHiers);
                if (err.IsOk)
                {
                    m_componentCount++;
                }
            }

            // The placeholder is removed first so the strip holds either it or real tabs, never
            // both.
            if (m_tabControl.Controls.Contains(m_noSymbolsTabPage))
            {
                m_tabControl.Controls.Remove(m_noSymbolsTabPage);
            }

            // No tab was created at all, so the preview is greyed and the message page is shown.
            if (m_tabPages.Count == 0)
            {
                DisablePreview();

                m_noSymbolsTabPage.Controls.Add(m_noSymbolsMessage);
                m_tabControl.Controls.Add(m_noSymbolsTabPage);
            }
            else
            {
                // Tabs exist: reset the preview, then attach the trees and restore the last-used
                // tab.
                EnablePreview();
                AddGUIControls();
            }

            // Title shows the count with the right noun, e.g. 1 gives "(1 component)" and 3 gives
            // "(3 components)".
            Text = string.Format("{0} ({1} {2})", symbolcatalog.ComponentCatalog, m_componentCount, m_componentCount == 1 ? "component" : "components");
            // The reported error is the last branch result, not the result of the symbol or macro
            // lookups.
            error = err;
        }



        /// <summary>
        /// Empties the preview and datasheet text and paints the panels with the control colour to
        /// show there is nothing to preview.
        /// </summary>
        private void DisablePreview()
        {
            m_previewCanvas.Clear();
            m_dataSheetLink.Text = string.Empty;
            m_dataSheetLink.Links.Clear();

            m_symPreviewControl.BackColor = 
                m_dataSheetControl.BackColor = 
                    m_previewCanvas.BackColor =
                        m_dataSheetLink.BackColor = SystemColors.Control;
        }

        /// <summary>
        /// Reloads all data and, if results were highlighted before, searches again in the new
        /// trees.
        /// </summary>
        private void RefreshCommandClicked(object sender, NorleNo.Framework.CyCommandClickedEventArgs e)
        {
            // Saved first because the refresh clears the highlight flag.
            bool storeResultsLoaded = this.m_areResultsHighlighted;
            RefreshToolWindow(true);
            if (storeResultsLoaded)
            {
                // isNewSearch true forces matching against the rebuilt trees, since the old result
                // nodes were disposed.
                this.LoadSearchResults(this.m_searchTextBox.ControlValue, true);
            }
        }

        private void ExpandAllCommandClicked(object sender, NorleNo.Framework.CyCommandClickedEventArgs e)
        {
            // Expands every tree on every tab.
            foreach (TabStripPage tsp in m_tabPages.Values)
            {
                string key = tsp.Name.ToLower();
                System.Windows.Forms.TreeView t;
                m_treeViews.TryGetValue(key, out t);

                // Expanding does not recolour anything, so the flag is set back when results and
                // search text exist, re-enabling Back/Next.
                t.ExpandAll();
                // Reload previous results highlighted
                if (m_foundNodesList.Count != 0 && this.m_searchTextBox.Text != string.Empty)
                {
                    this.m_areResultsHighlighted = true;
                }
            }
            // Re-applies the current node as its tree's selection, which also raises AfterSelect
            // for it.
            if (m_selectedNode != null)
            {
                m_selectedNode.TreeView.SelectedNode = m_selectedNode;
            }
        }

        /// <summary>
        /// Collapses every tree; the root is kept open by the BeforeCollapse handler.
        /// </summary>
        private void CollapseAllCommandClicked(object sender, NorleNo.Framework.CyCommandClickedEventArgs e)
        {
            foreach (TabStripPage tsp in m_tabPages.Values)
            {
                string key = tsp.Name.ToLower();
                System.Windows.Forms.TreeView t;
                m_treeViews.TryGetValue(key, out t);

                t.CollapseAll();
                // Marks results as not highlighted, which disables Back/Next through IsValid.
                this.m_areResultsHighlighted = false;
            }
        }

        private void ShowAllVersionsCommandClicked(object sender, NorleNo.Framework.CyCommandClickedEventArgs e)
        {
            // Switching versions needs a data reload; saved highlight state decides whether the
            // search is rerun.
            bool storeResultsLoaded = this.m_areResultsHighlighted;
            m_showAllVersions = true;
            RefreshToolWindow(true);

            if (storeResultsLoaded)
            {
                this.LoadSearchResults(this.m_searchTextBox.ControlValue, true);
                // Restarts navigation at the first result of the rerun search.
                this.m_currentSearchSelectionId = 0;
            }
        }

        private void ShowLatestVersionsCommandClicked(object sender, NorleNo.Framework.CyCommandClickedEventArgs e)
        {
            bool storeResultsLoaded = this.m_areResultsHighlighted;
            m_showAllVersions = false;
            RefreshToolWindow(true);

            if (storeResultsLoaded)
            {
                this.LoadSearchResults(this.m_searchTextBox.ControlValue, true);
                this.m_currentSearchSelectionId = 0;
            }
        }

        /// <summary>
        /// Shows a message box describing the current node: full details for leaves, only the node
        /// name otherwise.
        /// </summary>
        private void NodePropertiesDispHandler(object sender, NorleNo.Framework.CyCommandClickedEventArgs e)
        {
            CySymbolTreeNode node = m_selectedNode;

            if (node != null)
            {
                string message;
                // Leaf details include the file name without extension, major and minor version,
                // full canonical path and component type.
                if (node.NodeType == CySymbolTreeNode.NodeTypeEnum.LEAF)
                {
                    message = string.Format(
                        "Display Name: {0}\n\n" + "Name: {1}\n\n" + "Major Version: {2}, Minor Version: {3}\n\n" + "Symbol Path: {4}\n\n" + "Type: {5}\n",
                        node.DisplayName, Path.GetFileNameWithoutExtension(node.CanonicalName),
                        node.ComponentName.Version.Major, node.ComponentName.Version.Minor,
                        node.CanonicalName, node.ComponentType.ToString());

                    MessageBox.Show(message, "Component Properties", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // Folders and the root only report their name.
                message = string.Format("Node Name: {0}\n", node.Name);
                MessageBox.Show(message, "Properties", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Cancelling the collapse of a parentless node keeps each tree's root open.
        /// </summary>
        private void TreeViewBeforeCollapseEventHandler(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Parent == null)
            {
                e.Cancel = true; //prevents root Node collapse
            }
        }

        /// <summary>
        /// Forgets the collapsed node's path and saves the list at once, so the next rebuild keeps
        /// it closed.
        /// </summary>
        private void TreeviewAfterCollapseEventHandler(object sender, TreeViewEventArgs e)
        {
            m_openNodePaths.Remove(e.Node.FullPath);
            GdeSettings.ComponentCatalogOpenNodePaths = m_openNodePaths.ToArray();
            // Collapsing may hide results, so Back/Next are disabled until results are shown
            // again.
            this.m_areResultsHighlighted = false;
        }

        /// <summary>
        /// Paths are stored once each; a rebuild expands nodes whose FullPath is in the list.
        /// </summary>
        private void TreeViewAfterExpandEventHandler(object sender, TreeViewEventArgs e)
        {
            // Save expanded states of nodes so that they be expanded when toolbox is reloaded (i.e. - project loaded)
            if (!m_openNodePaths.Contains(e.Node.FullPath))
            {
                m_openNodePaths.Add(e.Node.FullPath);
                GdeSettings.ComponentCatalogOpenNodePaths = m_openNodePaths.ToArray();
            }
        }

        /// <summary>
        /// Opens example projects matching the current node's names through the project manager,
        /// only when the application has a UI.
        /// </summary>
        private void OpenExampleDesignClicked(object sender, EventArgs e)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            CyApp app = CyApp.GetCurrentApp();

            if (app.IsGraphical)
            {
                string compoenntName = this.m_selectedNode.DisplayName;
                string blockName = this.m_selectedNode.BlockName;

                // A display name containing '[' contributes the trimmed text before the first '[';
                // "Counter [v2]" gives "Counter".
                if (this.m_selectedNode.DisplayName.Contains("["))
                {
                    string[] s = this.m_selectedNode.DisplayName.Split(new char[] { '[' });
                    blockName = s[0].Trim();
                }
                // Name variations of the component, plus the display name and block name, form the
                // set of names handed to the example launcher.
                CyCompName actualCompName = new CyCompName(this.m_selectedNode.ComponentName.ComponentName);

                CySet<string> names = actualCompName.NameVariationsList;
                names.Add(compoenntName);
                names.Add(blockName);

                prjMgr.LaunchExampleProjectHandler(false, names, true);
            }
        }

        /// <summary>
        /// Opens the URL the toolbox maps to the current node's file, through the shell.
        /// </summary>
        private void CheckTranslatedDatasheetClicked(object sender, EventArgs e)
        {
            // Empty when no URL applies, in which case nothing is started.
            string pdfFilePath = GetSelectedSymbolURL();
            if (!string.IsNullOrEmpty(pdfFilePath))
            {
                System.Diagnostics.Process.Start(pdfFilePath);
            }
        }

        /// <summary>
        /// Returns the URL for the current node, or an empty string; IsValid uses it to enable the
        /// translated-datasheet command.
        /// </summary>
        private string GetSelectedSymbolURL()
        {
            // Requires a current node that is visible in its tree view, has a file name and a
            // valid component type.
            if (this.m_selectedNode != null && this.m_selectedNode.IsVisible && !string.IsNullOrEmpty(this.m_selectedNode.CanonicalName) &&
                this.m_selectedNode.ComponentType != CySymbolTreeNode.ComponentTypeEnum.INVALID)
            {
                // Only file names present in the toolbox's URL map produce a result.
                if (m_toolbox.SymbolUrlMap.ContainsKey(this.m_selectedNode.CanonicalName))
                {
                    return m_toolbox.SymbolUrlMap[this.m_selectedNode.CanonicalName];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens a datasheet file: PDFs go through the registered reader, other files through the
        /// shell.
        /// </summary>
        public void OpenDataSheet(string filePath)
        {
            FileInfo fiPdf = new FileInfo(filePath);
            // Exact, case-sensitive extension check; a file ending in ".PDF" takes the shell
            // branch.
            if (fiPdf.Extension == ".pdf")
            {
                try
                {
                    // Bookmark-pane parameter, passed only to the one reader identified below.
                    string pdfParams = "pagemode=bookmarks";

                    // Get the pdf reader app path from the system registry
                    string appPath;
                    string pdfReader;
                    try
                    {
                        string regValue;
                        // The default value of the .pdf key gives the ProgID of the registered
                        // reader.
                        using (RegistryKey extKey = Registry.ClassesRoot.OpenSubKey(".pdf"))
                        {
                            regValue = pdfReader = extKey.GetValue("").ToString();
                        }

                        // The ProgID's shell\open\command value holds the command line used to
                        // open PDFs.
                        using (RegistryKey cmdKey = Registry.ClassesRoot.OpenSubKey(regValue + @"\shell\open\command"))
                        {
                            regValue = cmdKey.GetValue("").ToString();
                        }

                        // Any missing key or value throws here and is caught below, leaving an
                        // empty path.
                        appPath = GetApplicationPath(regValue);
                    }
                    catch
                    {
                        appPath = string.Empty;
                        pdfReader = string.Empty;
                    }

                    // Without an existing reader executable the file is handed to the shell, and a
                    // shell failure is reported as no document available.
                    if (File.Exists(appPath))
                    {
                        Process pr = new Process();
                        pr.StartInfo.FileName = appPath;

                        // special handling for popular pdf readers
                        if (pdfReader == "AcroExch.Document")
                        {
                            // For this one ProgID the reader is started with the bookmark
                            // parameter and the quoted file path.
                            pr.StartInfo.Arguments = "/A \"" + pdfParams + "\" \"" + filePath + "\"";
                            pr.Start();
                        }
                        else
                        {
                            // Any other reader is bypassed and the PDF file itself is started,
                            // which opens it with its associated program.
                            pr.StartInfo.FileName = filePath;
                            pr.Start();
                        }
                    }
                    else if (CyWinShell.OpenFileInExternalApp(filePath).IsNotOK)
                    {
                        // no pdf reader found
                        gde.DocNotAvailable(CyApp.CurrentMsgMgr);
                    }
                }
                catch (Exception )
                {
                    // Any failure while starting the reader is reported as unable to launch the
                    // PDF reader.
                    gde.CannotLaunchPDFReader(CyApp.CurrentMsgMgr);
                }
            }
            else
            {
                // Non-PDF files are opened by the shell; its result is not checked.
                CyWinShell.OpenFileInExternalApp(filePath);
            }
        }

        /// <summary>
        /// Opens the current node's datasheet, or reports that none exists.
        /// </summary>
        private void DataSheetLinkAnotherApp(object sender, EventArgs e)
        {
            // Needs a current node and non-empty datasheet text; after a refresh or tab change
            // clears the text, nothing happens.
            if (this.m_selectedNode != null && m_dataSheetLink.Text != string.Empty)
            {
                if (CyDatasheetProvider.HasDatasheet(this.m_selectedNode.Master, m_toolbox.BlockSelector, m_toolbox.Library, false))
                {
                    // An empty path opens nothing and reports nothing.
                    string filePath = CyDatasheetProvider.GetDatasheet(this.m_selectedNode.Master, m_toolbox.BlockSelector, m_toolbox.Library, false);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        OpenDataSheet(filePath);
                    }
                }
                else
                {
                    gde.DocNotAvailable(CyApp.CurrentMsgMgr);
                }
            }
        }

        /// <summary>
        /// Registry values for the command that opens a file usually enclose the app path in " (quotation) marks,
        /// but some programs don't. Returns the first non-blank part of the value between quotation marks.
        /// </summary>
        /// <param name="regValue"></param>
        /// <returns></returns>
        private string GetApplicationPath(string regValue)
        {
            // Returns the first non-blank piece between quote marks, or an empty string when every
            // piece is blank.
            string path = string.Empty;

            // "\"C:\\App\\r.exe\" \"%1\"" splits into ["", "C:\App\r.exe", " ", "%1", ""], giving
            // "C:\App\r.exe". An unquoted value such as "C:\App\r.exe %1" comes back whole, fails
            // File.Exists, and the caller falls back to the shell.
            string[] regSplit = regValue.Split("\"".ToCharArray());

            for (int i=0; i<regSplit.Length; i++) {
                if (regSplit[i].Trim().Length > 0) {
                    path = regSplit[i];
                    break;
                }
            }

            return path;
        }

        /// <summary>
        /// Click arguments are read as mouse arguments so only the left button opens the datasheet.
        /// </summary>
        private void DataSheetLinkClicked(object sender, EventArgs e)
        {
            MouseEventArgs l_e = e as MouseEventArgs;
            MouseButtons button = l_e.Button;
            switch (button)
            {
                case MouseButtons.Left:
                    DataSheetLinkAnotherApp(sender, e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts a drag of the current leaf when the mouse moves over the preview with the left
        /// button held.
        /// </summary>
        private void PreviewCanvas_MouseDownAndDrag(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // Only leaves can be dropped, so folders and an empty selection start nothing.
                if (m_selectedNode != null && m_selectedNode.NodeType == CySymbolTreeNode.NodeTypeEnum.LEAF)
                {
                    CySymbolTreeNode symbolTreeNode = m_selectedNode;
                    // Drop targets must ask for the format named by the CyComponentCatalogDragDrop
                    // type's full name to read the payload.
                    CyComponentCatalogDragDrop dragDrop = new CyComponentCatalogDragDrop(symbolTreeNode, GetDispLoc(symbolTreeNode));
                    DataObject ddarg = new DataObject(typeof(CyComponentCatalogDragDrop).FullName, dragDrop);
                    // DoDragDrop returns only after the drop or cancel.
                    m_previewCanvas.DoDragDrop(ddarg, DragDropEffects.Copy | DragDropEffects.Move);

                    return;
                }
            }
        }

        /// <summary>
        /// Remembers the newly selected tab in the project and shows the datasheet of that tab's
        /// own selected node.
        /// </summary>
        private void TabControlSelectionChanged(object sender, TabStripPageEventArgs e)
        {
            // GetLastUsedTab reads this data back when tabs are rebuilt and when ordering search
            // results.
            BlockManager.Project.RegisterCustomData(typeof(CyCompCatalogData).GUID, new CyCompCatalogData(e.TabStripPage.Name));

            m_previewCanvas.Invalidate();
            // The datasheet text is cleared before the selection is reapplied, so the new tab
            // shows only the datasheet text of its own selected node.
            m_dataSheetLink.Text = string.Empty;
            m_dataSheetLink.Links.Clear();
            System.Windows.Forms.TreeView t;
            // The page Name is lowercased to match the keys of m_treeViews.
            if (m_treeViews.TryGetValue(e.TabStripPage.Name.ToLower(), out t))
            {
                System.Windows.Forms.TreeNode selNode = t.SelectedNode;
                if (selNode != null)
                {
                    // Goes through HandleNodeSelection, so the current node follows the visible
                    // tab.
                    HandleNodeSelection(selNode);
                }
            }
        }

        private void DataSheetLinkMouseHover(object sender, EventArgs e)
        {
            // Tooltip text is set on each hover of the datasheet link.
            m_toolTip.SetToolTip(m_dataSheetLink, ValleRixResource.DataSheetToolWindowToolTip);
        }


        /// <summary>
        /// Any change of tree selection, including ones made in code, updates the display and
        /// becomes the user-selected node.
        /// </summary>
        private void TreeViewAfterSelectEventHandler(object sender, TreeViewEventArgs e)
        {
            this.HandleNodeSelection(e.Node);
            // record user selected node
            if (e.Node is CySymbolTreeNode)
            {
                // Setting a tree's SelectedNode in code also raises AfterSelect, so right-click
                // and drag selections are recorded here too.
                this.m_userSelectedNode = (CySymbolTreeNode)e.Node;
            }
        }

        /// <summary>
        /// Starts dragging a leaf out of a tree; other nodes only log a message.
        /// </summary>
        private void TreeViewItemDragEventHandler(object sender, ItemDragEventArgs e)
        {
            CySymbolTreeNode symbolTreeNode = e.Item as CySymbolTreeNode;

            if (symbolTreeNode.NodeType == CySymbolTreeNode.NodeTypeEnum.LEAF)
            {
                CyComponentCatalogDragDrop dragDrop = new CyComponentCatalogDragDrop(symbolTreeNode, GetDispLoc(symbolTreeNode));
                DataObject ddarg = new DataObject(typeof(CyComponentCatalogDragDrop).FullName, dragDrop);
                System.Windows.Forms.TreeView treeView = symbolTreeNode.TreeView;
                // The dragged leaf becomes the current and selected node, so preview and datasheet
                // match what is dropped.
                m_selectedNode = symbolTreeNode;
                treeView.SelectedNode = symbolTreeNode;
                // Returns when the drop ends.
                treeView.DoDragDrop(ddarg, DragDropEffects.Copy | DragDropEffects.Move);
                return;
            }

            // log message saying that such operation can't be done with this item
            CyApp.CurrentMsgMgr.Write("Can drag and drop only leaf nodes from component catalog.\n");
        }

        /// <summary>
        /// A right click selects the node under the pointer and shows the menu that fits it.
        /// </summary>
        private void TreeViewMouseDownEventhandler(object sender, MouseEventArgs e)
        {
            // The sender is the tree whose node was clicked; nodes in these trees are
            // CySymbolTreeNode.
            TreeView tree = sender as TreeView;
            CySymbolTreeNode symbolNode = tree.GetNodeAt(e.Location) as CySymbolTreeNode;
            if (symbolNode != null)
            {
                switch (e.Button)
                {
                    case MouseButtons.Right:
                        // Selection is set before the menu opens so its commands act on the
                        // clicked node.
                        m_selectedNode = symbolNode;
                        tree.SelectedNode = symbolNode;
                        if (m_selectedNode.NodeType == CySymbolTreeNode.NodeTypeEnum.LEAF)
                        {
                            if (m_popupMenu != null)
                            {
                                // Command links are refreshed first so IsValid can enable or
                                // disable items, e.g. the translated datasheet entry.
                                m_framework.UpdateCommandLinks(m_popupMenu.CommandLinks);
                                m_popupMenu.Show(tree, e.Location);
                            }
                        }
                        else
                        {
                            // Folders and the root get only the properties menu.
                            m_popupMenuPropOnly.Show(tree, e.Location);
                        }
                        break;
                    default:
                        break;
                }
            }
            // Passes the click on with coordinates relative to the tree.
            base.OnMouseDown(e);
        }

        #endregion

        #region helper methods

        //Splits the string with the seperator, if the seperator is preceded by escape character it will be joined to nex token
        private List<string> SplitWithEscapeChar(string s, char seperator, char escapeChar)
        {
            // Tokens keep the escape character; callers strip it. "A;B" gives ["A","B"], "a\;b"
            // gives ["a\;b"], "A;" gives ["A"] and "" gives an empty list.
            List<string> tokenList = new List<string>();
            if (s.Length == 0)
            {
                return tokenList;
            }
            StringBuilder token = new StringBuilder();
            // k is the 1-based position of c, so reaching the last character always closes the
            // final token.
            int k = 1;
            // Starting from the first character means a leading separator counts as unescaped, so
            // ";A" gives ["", "A"].
            char lastChar = s[0];
            foreach (char c in s)
            {
                // A separator closes the token unless the previous character is the escape; the
                // last character closes it in any case.
                if ((c == seperator && lastChar != escapeChar) || k == s.Length)
                {
                    // A trailing separator is not copied into the final token.
                    if (c != seperator)
                    {
                        token.Append(c);
                    }
                    tokenList.Add(token.ToString());
                    token = new StringBuilder();
                }
                else
                {
                    token.Append(c);
                }
                // Only the immediately preceding character decides whether a separator is escaped.
                lastChar = c;
                k++;
            }

            return tokenList;
        }

        #endregion

        #endregion

        /// <summary>
        /// Decides which of this window's commands are enabled; anything not listed is passed to
        /// the base class.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            if (commandId == m_refreshCmdId)
            {
                return true;
            }
            else if (commandId == m_expandAllCmdId)
            {
                return true;
            }
            else if (commandId == m_collapseAllCmdId)
            {
                return true;
            }
            else if (commandId == m_propertiesCmdId)
            {
                return true;
            }
            else if (commandId == m_viewDSAnotherApp)
            {
                return true;
            }
            else if (commandId == m_openExampleDesignId)
            {
                return true;
            }
            else if (commandId == m_translatedDatasheetId && !String.IsNullOrEmpty(GetSelectedSymbolURL()))
            {
                // Translated datasheet is enabled only when the current node has a mapped URL.
                return true;
            }
            else if (commandId == m_showAllVerCmdId)
            {
                return true;
            }
            else if (commandId == m_ShowLatestVerCmdId)
            {
                return true;
            }
            else if (commandId == m_clearResultsCmdId)
            {
                return true;
            }
            else if (commandId == m_searchCmdId)
            {
                return true;
            }
            else if (commandId == m_searchTextBoxId)
            {
                return true;
            }
            else if (commandId == m_backSearchCmdId && this.m_areResultsHighlighted &&
                this.m_foundNodesList.Count > 1)
            {
                // Back and Next need highlighted results and at least two of them, since stepping
                // through one result has nowhere to go.
                return true;
            }
            else if (commandId == m_nextSearchCmdId && this.m_areResultsHighlighted &&
                this.m_foundNodesList.Count > 1)
            {
                return true;
            }
            // Commands not handled here keep the base class's answer.
            return base.IsValid(commandId);
        }

        #region Search Methods
        /// <summary>
        /// To clear the highlited results
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="BtnClickedArg"></param>
        private void ClearBtnClicked(Object sender, CyCommandClickedEventArgs BtnClickedArg)
        {
            // Focus moves off the search box before the results and text are cleared.
            this.m_container.Focus();
            this.ClearHighlightedResults();
            // m_foundNodesList and m_prevSearchText are kept, so searching the same text again
            // only re-highlights the old list.
            this.m_searchTextBox.ControlValue = string.Empty;
        }

        /// <summary>
        /// To show next search result on component catalog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextSearchClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The result emphasized so far goes back to black text before the next one is chosen.
            if (this.m_foundNodesList[this.m_currentSearchSelectionId] != null)
            {
                this.m_foundNodesList[this.m_currentSearchSelectionId].ForeColor = Color.Black;
            }
            // Without a current node the index simply advances from its current value after
            // wrap-around checks.
            if (this.SelectedNode != null)
            {
                // check whether selection list contains current node
                if (m_foundNodesList.Contains(this.SelectedNode) && !this.m_nextClickedAfterSelect)
                {
                    // Steps from the current result: if it is result 2, result 3 is next; an index
                    // past the end wraps to 0 below.
                    this.m_currentSearchSelectionId = m_foundNodesList.IndexOf(this.SelectedNode) + 1;
                }
                else // if user selected some other random node, the find next node in the current tree
                {
                    // find currently selected nodes index
                    List<TreeNode> nodeList;
                    // Positional search in the tree of the user's own selection, using the leaf
                    // order stored in m_treeNodeDict.
                    TreeView curSelectedTree = this.m_userSelectedNode.TreeView;
                    this.m_treeNodeDict.TryGetValue(curSelectedTree.Name.ToLower(), out nodeList);
                    int curIndex = nodeList.IndexOf(this.m_userSelectedNode);
                    // Starts at the leaf count so any later leaf can win; the result with the
                    // smallest leaf index after curIndex is chosen. With leaves L0..L5, the user
                    // at L2 and results at L1, L4, L5, L4 is picked.
                    int maxNextIndex = nodeList.Count;

                    // search next node, who has least index but is found after curIndex
                    foreach (TreeNode node in this.m_foundNodesList)
                    {
                        if (node.TreeView == curSelectedTree &&
                            nodeList.IndexOf(node) > curIndex && nodeList.IndexOf(node) < maxNextIndex)
                        {
                            // If no result follows the user's node in that tree, the index keeps
                            // its previous value.
                            this.m_currentSearchSelectionId = this.m_foundNodesList.IndexOf(node);
                            maxNextIndex = nodeList.IndexOf(node);
                        }
                    }
                }
            }
            // Past the last result wraps to the first.
            if (this.m_currentSearchSelectionId >= this.m_foundNodesList.Count)
            {
                this.m_currentSearchSelectionId = 0;
            }
            // The chosen result is scrolled into view, drawn in white and its tab selected.
            this.m_foundNodesList[this.m_currentSearchSelectionId].EnsureVisible();
            this.m_foundNodesList[this.m_currentSearchSelectionId].ForeColor = Color.White;
            this.m_tabControl.SelectedPage = this.GetTreeTabPage(this.m_foundNodesList[this.m_currentSearchSelectionId].TreeView);
            // Becomes the current node, so the next click continues from it while the tree
            // selection itself is unchanged.
            this.HandleNodeSelection(this.m_foundNodesList[this.m_currentSearchSelectionId]);

            // After Next, a following Back uses the positional search and a following Next steps
            // by index.
            this.m_backClickedAfterSelect = true;
            this.m_nextClickedAfterSelect = false;
        }

        /// <summary>
        /// to show back result on the component catalog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackSearchClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Mirror of NextSearchClicked moving backwards through the results.
            if (this.m_foundNodesList[this.m_currentSearchSelectionId] != null)
            {
                this.m_foundNodesList[this.m_currentSearchSelectionId].ForeColor = Color.Black;
            }
            if (this.SelectedNode != null)
            {
                // check whether selection list contains current node
                if (m_foundNodesList.Contains(this.SelectedNode) && !this.m_backClickedAfterSelect)
                {
                    // Steps back from the current result; from result 0 this gives -1, which wraps
                    // to the last result below.
                    this.m_currentSearchSelectionId = m_foundNodesList.IndexOf(this.SelectedNode) - 1;
                }
                else // if user selected some other random node, the find next node in the current tree
                {
                    // find currently selected nodes index
                    List<TreeNode> nodeList;
                    // Positional search in the tree of the user's own selection, using stored leaf
                    // order.
                    TreeView curSelctedTree = this.m_userSelectedNode.TreeView;
                    this.m_treeNodeDict.TryGetValue(curSelctedTree.Name.ToLower(), out nodeList);
                    // Picks the result with the largest leaf index before curIndex: with the user
                    // at L4 and results at L1, L2, L5, L2 is chosen.
                    int curIndex = nodeList.IndexOf(this.m_userSelectedNode);
                    // A starting point of -1 lets a result at leaf index 0 be chosen by this
                    // positional search.
                    int minPostIndex = -1;

                    // search post node, who has more index but is found before curIndex
                    foreach (TreeNode node in this.m_foundNodesList)
                    {
                        // Only results in the same tree and before the user's node qualify;
                        // without one the index keeps its previous value.
                        if (node.TreeView == curSelctedTree &&
                            nodeList.IndexOf(node) < curIndex && nodeList.IndexOf(node) > minPostIndex)
                        {
                            this.m_currentSearchSelectionId = this.m_foundNodesList.IndexOf(node);
                            minPostIndex = nodeList.IndexOf(node);
                        }
                    }
                }
            }
            // Before the first result wraps to the last.
            if (this.m_currentSearchSelectionId < 0)
            {
                this.m_currentSearchSelectionId = this.m_foundNodesList.Count - 1;
            }
            // The chosen result is drawn in white, scrolled into view, its tab selected and it
            // becomes the current node.
            this.m_foundNodesList[this.m_currentSearchSelectionId].ForeColor = Color.White;
            this.m_foundNodesList[this.m_currentSearchSelectionId].EnsureVisible();
            this.m_tabControl.SelectedPage = this.GetTreeTabPage(this.m_foundNodesList[this.m_currentSearchSelectionId].TreeView);
            this.HandleNodeSelection(this.m_foundNodesList[this.m_currentSearchSelectionId]);

            // After Back, a following Next uses the positional search and a following Back steps
            // by index.
            this.m_nextClickedAfterSelect = true;
            this.m_backClickedAfterSelect = false;
        }

        /// <summary>
        /// To search for the searched node on component catalog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="BtnClickedArg"></param>
        private void SearchBtnClicked(Object sender, CyCommandClickedEventArgs BtnClickedArg)
        {
            // Button and Return key share the same search logic.
            this.Search();
        }

        private void searchTextBoxLink_TextBoxCommandKeyDown(object sender, CyTextBoxCommandLinkKeyDownEventArgs e)
        {
            if (e.Key == Keys.Return)
            {
                this.Search();
            }
        }
        /// <summary>
        /// Triggers the logic of searching for the input(input from the user) on component catalog. 
        /// </summary>
        private void Search()
        {
            // Searches the catalog for the text in the search box and reports when nothing
            // matches.
            this.m_container.Focus();
            // Without a selected tab there is nothing to search and a message is written instead.
            if (this.m_tabControl.SelectedPage != null)
            {
                // An empty box does nothing.
                if (this.m_searchTextBox.ControlValue != string.Empty)
                {
                    string inputText = this.m_searchTextBox.ControlValue;

                    // Text that differs from the last search is matched again; the same text only
                    // re-highlights results that were cleared.
                    if (this.IsNewSearch(inputText))
                    {
                        this.LoadSearchResults(inputText, true);
                    }
                    else
                    {
                        this.LoadSearchResults(inputText, false);
                    }
                    // Reports an empty result list for the current text.
                    this.CheckForNoResults();
                    // Remembered so repeating the same text does not search again.
                    this.m_prevSearchText = inputText;
                }
            }
            else
            {
                gde.SchematicNotOpen(CyApp.CurrentMsgMgr);
            }
        }

        private void SearchTextBoxEditCommited(object sender, CyCommandClickedEventArgs BtnClickedArg)
        {
        }

        /// <summary>
        /// Finds all the matching node according to the input search text 
        /// and appends them in the global list m_foundNodesList.
        /// </summary>
        /// <param name="searchString"></param>
        private void FindAllMatchingNodes(string searchString)
        {
            // Rebuilds the result list from the leaf index; matches in the last-used tab come
            // first, then those from other tabs, each group in index order.
            this.m_foundNodesList.Clear();
            List<TreeNode> nodeList;
            List<TreeNode> tabNodeList = new List<TreeNode>();
            // Matches in other tabs are collected separately and appended after the last-used
            // tab's matches.
            List<TreeNode> noTabNodeList = new List<TreeNode>();
            foreach (KeyValuePair<string, List<TreeNode>> keyVal in this.m_treeNodeDict)
            {
                string tabName = keyVal.Key;
                nodeList = keyVal.Value;
                for (int i = 0; i < nodeList.Count; i++)
                {

                    TreeNode treeNode = nodeList[i];

                    // Every leaf is tested, with names and summary compared case-insensitively.
                    if (MatchString(searchString, treeNode as CySymbolTreeNode))
                    {
                        string cmpTabName = GetLastUsedTab();
                        // Keys are lowercased while the stored tab name keeps its case, so both
                        // sides are uppercased: "Analog" matches key "analog".
                        if (tabName.ToUpper() == cmpTabName.ToUpper() && !tabNodeList.Contains(treeNode))
                        {
                            tabNodeList.Add(treeNode);

                        }
                        else if (!noTabNodeList.Contains(treeNode))
                        {
                            noTabNodeList.Add(treeNode);
                        }
                    }
                }
            }
            // The list is only refilled here; clearing highlights leaves it untouched.
            m_foundNodesList.AddRange(tabNodeList.ToArray());
            m_foundNodesList.AddRange(noTabNodeList.ToArray());
        }

        /// <summary>
        /// Returns the tab stored by the selection handler, else the project's default tab, else an
        /// empty string.
        /// </summary>
        private string GetLastUsedTab()
        {
            String lasttabUsed;

            // get last tab
            CyCompCatalogData lastTab = BlockManager.Project.GetCustomData(typeof(CyCompCatalogData).GUID) as CyCompCatalogData;

            // Stored data wins only when it holds a non-empty tab name.
            if (lastTab != null && !string.IsNullOrEmpty(lastTab.LastTabUsed) )
            {
                lasttabUsed = lastTab.LastTabUsed;
            } 
            else
            {
                // Default tab comes from the project when nothing was stored.
                lasttabUsed = BlockManager.Project.DefaultTab;

                if (lasttabUsed == null)
                {
                    // Null becomes empty so callers can call string methods on the result.
                    lasttabUsed = string.Empty;
                }
            }
            return lasttabUsed;
        }

        /// <summary>
        /// Writes a no-results message only when the box holds text and nothing matched.
        /// </summary>
        private void CheckForNoResults()
        {
            if (this.m_foundNodesList.Count == 0 && !string.IsNullOrEmpty(this.m_searchTextBox.ControlValue))
            {
                gde.NoSearchResult(CyApp.CurrentMsgMgr);
            }
        }

        /// <summary>
        /// Same text as last time, or empty text, is not a new search.
        /// </summary>
        private bool IsNewSearch(string searchText)
        {
            if (this.m_prevSearchText.Equals(searchText) || string.IsNullOrEmpty(searchText))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds and highlights results for new text, or re-highlights the existing list when it
        /// was cleared.
        /// </summary>
        private void LoadSearchResults(string searchText, bool isNewSearch)
        {
            // Text made only of spaces, such as "   ", is ignored.
            if (!string.IsNullOrEmpty(searchText) && !string.IsNullOrEmpty(searchText.Replace(" ", "")))
            {
                if (isNewSearch)
                {
                    // Old colours are cleared before the list is replaced, because clearing walks
                    // m_foundNodesList.
                    if (this.m_areResultsHighlighted)
                    {
                        this.ClearHighlightedResults();
                    }
                    // Results are found, coloured, and navigation restarts at the first result.
                    this.FindAllMatchingNodes(searchText);
                    this.HighLightResults();
                    this.m_currentSearchSelectionId = 0;
                }
                else if (!this.m_areResultsHighlighted && this.m_foundNodesList.Count != 0)
                {
                    // Same text with results not shown: colour the stored list again without
                    // matching.
                    this.HighLightResults();
                    this.m_currentSearchSelectionId = 0;
                }
            }
        }

        /// <summary>
        /// Populates the treenode dictionary(m_treeNodeDict) with the tree nodes in the tree views corresponding to the tab pages present.
        /// The populated tree nodes are only leaf nodes.
        /// </summary>
        /// <returns>Returns CyError.Ok if sucessfull else otherwise.</returns>
        private CyErr PopulateTreeNodeDict()
        {

            // Fills one leaf list per tree, under the same key as m_treeViews; the caller clears
            // the dictionary first.
            System.Windows.Forms.TreeView tree;
            CyErr err = CyErr.Ok;
            List<TreeNode> nodeList;
            foreach (KeyValuePair<string, System.Windows.Forms.TreeView> keyVal in this.m_treeViews)
            {
                tree = keyVal.Value;

                if (tree != null)
                {
                    nodeList = new List<TreeNode>();
                    // Starting at the root, leaves are collected depth-first in the tree's current
                    // sorted order, which the positional Next/Back search relies on.
                    for (int i = 0; i < tree.Nodes.Count; i++)
                    {
                        TraverseTreeForLeafNodes(ref nodeList, tree.Nodes[i]);
                    }
                    // Each tree key gets exactly one list per rebuild.
                    this.m_treeNodeDict.Add(keyVal.Key, nodeList);
                }
                else
                {
                    // A missing tree is reported but the other trees are still indexed.
                    err = new CyErr(ValleRixResource.TabPageNotFound);
                }
            }

            return err;
        }

        /// <summary>
        /// Traverses the tree to find leaf nodes, recurses to the tree to find all leaf nodes, 
        /// adds the leaf nodes to the referenced nodeList.
        /// </summary>
        /// <param name="nodeList"></param>
        /// <param name="node"></param>
        private void TraverseTreeForLeafNodes(ref List<TreeNode> nodeList, TreeNode node)
        {
            // Nodes without children are taken as leaves.
            if (node.Nodes.Count == 0)
            {
                // Depth-first order matches the order nodes appear in the expanded tree.
                nodeList.Add(node);
            }
            else
            {
                for (int i = 0; i < node.Nodes.Count; i++)
                {
                    TraverseTreeForLeafNodes(ref nodeList, node.Nodes[i]);
                }
            }
        }

        /// <summary>
        /// Checks whether the node.DisplayName, the component name or node.Summary contains searchText in it.
        /// Spaces in the searchText are ignored for the names.
        /// Search is not case-sensitive.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="node"></param>
        /// <returns>Boolean value, true if matched else false. </returns>
        private bool MatchString(string searchText, CySymbolTreeNode node)
        {
            // Case-insensitive match on display name, component name or summary; "shift reg"
            // matches a display name "ShiftReg_v1" because spaces are also removed for the name
            // checks.
            string nodeDisplayName = node.DisplayName.ToUpper();
            // Component name comes from the node's parsed storage name.
            string nodeComponentName = node.ComponentName.ComponentName.ToUpper();
            string searchTextUpper = searchText.ToUpper();

            // The summary check keeps the spaces, so "shift reg" only matches summary text that
            // contains those two words with the space.
            return (
                   nodeDisplayName.Contains(searchTextUpper) ||
                   nodeDisplayName.Contains(searchTextUpper.Replace(" ", "")) ||
                   nodeComponentName.Contains(searchTextUpper) ||
                   nodeComponentName.Contains(searchTextUpper.Replace(" ", "")) ||
                   node.Summary.ToUpper().Contains(searchTextUpper)
                   );
        }

        /// <summary>
        /// Performs the highlighting for the results matched to the Search input from the user.
        /// </summary>
        private void HighLightResults()
        {
            // Colours every result, marks tabs holding results, and shows the first result.
            this.m_container.Focus();
            // With no results nothing changes and the highlight flag stays as it was.
            if (this.m_foundNodesList.Count != 0)
            {
                foreach (TreeNode node in this.m_foundNodesList)
                {
                    // Background marks every result; the current result is shown by white text.
                    node.BackColor = Color.YellowGreen;

                    // focus on the tabstrip with the selected treeview
                    node.TreeView.Select();

                    // Tabs with results get green header text while unselected.
                    TabStripPage tabPage = this.GetTreeTabPage(node.TreeView);
                    if (tabPage != null)
                    {
                        tabPage.TabUnselectedForeColor = Color.Green;
                    }
                }
                // The first result becomes the current one, its tab is selected and its preview
                // shown.
                this.m_foundNodesList[0].ForeColor = Color.White;
                this.m_foundNodesList[0].EnsureVisible();
                this.m_tabControl.SelectedPage = this.GetTreeTabPage(this.m_foundNodesList[0].TreeView);
                HandleNodeSelection(this.m_foundNodesList[0]);
                // Enables Back/Next through IsValid when more than one result exists.
                this.m_areResultsHighlighted = true;
            }
        }

        /// <summary>
        /// Clears the highlightedd results.
        /// </summary>
        private void ClearHighlightedResults()
        {
            // Resets colours of the listed results and all tab headers; the list itself is kept
            // for re-highlighting.
            foreach (TreeNode node in this.m_foundNodesList)
            {
                node.BackColor = Color.Empty;
                node.ForeColor = Color.Black;
            }

            TabStripPage curTabStripPage;
            // Every tab header returns to its default colour.
            foreach (KeyValuePair<string, TabStripPage> keyVal in this.m_tabPages)
            {
                curTabStripPage = keyVal.Value;
                curTabStripPage.TabUnselectedForeColor = Color.Empty;
            }
            // Navigation flags are reset too, so the next Next/Back steps from the current result.
            this.m_areResultsHighlighted = false;
            this.m_nextClickedAfterSelect = this.m_backClickedAfterSelect = false;
        }

        /// <summary>
        /// Gets the TabStripPage  having TreeView as the child.
        /// </summary>
        /// <param name="tree"></param>
        /// <returns></returns>
        private TabStripPage GetTreeTabPage(System.Windows.Forms.TreeView tree)
        {
            // Finds the tab holding a tree by comparing tree references, then looks up the page by
            // the same key.
            string stripKey = string.Empty;
            foreach (string key in this.m_treeViews.Keys)
            {
                if (this.m_treeViews[key] == tree)
                {
                    stripKey = key;
                    break;
                }
            }
            TabStripPage tabPage;
            if (this.m_tabPages.TryGetValue(stripKey, out tabPage))
            {
                return tabPage;
            }
            // Null when the tree is not in the map.
            return null;
        }
        #endregion

        #region package refresh handling
        /// <summary>
        /// Refresh manager of the current application, used for registration and ticket checks.
        /// </summary>
        private CyRfrMgr RfrMgr { get { return CyApp.GetCurrentApp().RfrMgr; } }

        /// <summary>
        /// Handles refresh tickets for symbol master additions, deletions and block manager
        /// configuration changes.
        /// </summary>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            // Tickets are ignored until a block manager is set.
            if (m_toolbox.BlockManager == null)
            {
                return;
            }

            // Only the first ticket's action is examined; the whole list is passed to the refresh
            // check.
            ICyRfrTkt info = rfrInfos[0];

            if (info.RfrAction == CyRfrMgrAction.SYMMASTER_ADD || info.RfrAction == CyRfrMgrAction.SYMMASTER_DELETE)
            {
                // Reloads only when the refresh manager finds tickets that concern this window's
                // project.
                if (RfrMgr.RefreshRequired(rfrInfos, m_toolbox.BlockManager.Project.GetAsMarker(), string.Empty))
                {
                    RefreshToolWindow(true);
                }
            }

            // A configuration change of the shown project resets the block selector filter before
            // reloading.
            if (info.RfrAction == CyRfrMgrAction.BLOCKMGR_CONFIGCHANGED)
            {
                ICyProjectMarker refreshMarkerProj = info.Project;
                ICyProjectMarker blkMgrProj = m_toolbox.BlockManager.Project.GetAsMarker();

                // Projects are compared by marker reference.
                if (refreshMarkerProj == blkMgrProj)
                {
                    // A fresh selector is used as the toolbox filter.
                    CyBlockSelector bs = BlockManager.GetSelector("");
                    m_toolbox.SetFilter(bs);
                    RefreshToolWindow(true);
                }
            }
        }
        #endregion

        #region disposable

        protected override void Dispose(bool userInvoked)
        {
            // On explicit disposal the project event subscription and the tab strip are released.
            if (userInvoked)
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                prjMgr.EventProjectLoadedUnloaded -= new EventHandler<NorleNo.Common.ProjMgmt.Model.CyPrjMgmtPrjStatusEventArgs>(CyPrjMgmtProject_EventProjectLoadedUnloaded);

                m_tabControl.SelectionChanged -= TabControlSelectionChanged;
                // Handler is detached first so disposing the strip does not write a last-used tab.
                m_tabControl.Dispose();
            }
            base.Dispose(userInvoked);
        }

        #endregion

        #region Settings accessors

        /// <summary>
        /// Settings are fetched from the application on every access.
        /// </summary>
        private NorleNo.Common.Db.GarreTec.Properties.GarreTecSettings S3DbSettings
        {
            get
            {
                return CyApp.AquireSettings<NorleNo.Common.Db.GarreTec.Properties.GarreTecSettings>();
            }
        }

        /// <summary>
        /// Holds the persisted open node paths read on every refresh.
        /// </summary>
        private ValleRixSettings GdeSettings
        {
            get
            {
                return CyApp.AquireSettings<ValleRixSettings>();
            }
        }

        #endregion

        #region Custom user data

        /// <summary>
        /// Project data storing the last selected catalog tab; the GUID identifies it when stored
        /// and read through RegisterCustomData and GetCustomData.
        /// </summary>
        [Guid("86D01F21-B452-4e2c-A46E-44CABF408646")]
        [CyTypeMapper]
        private class CyCompCatalogData : CyCustomUserData
        {
            /// <summary>
            /// XML attribute holding the tab name.
            /// </summary>
            const String LAST_USED_KEY = "last_tab_used";
            /// <summary>
            /// Element name for an always-empty string list written and read back.
            /// </summary>
            const string NOOP_KEY = "NOOP";

            /// <summary>
            /// Tab page Name recorded by the selection handler.
            /// </summary>
            string m_lastTabUsed;

            public string LastTabUsed
            {
                get { return m_lastTabUsed; }
            }

            /// <summary>
            /// Copy constructor used by Clone.
            /// </summary>
            protected CyCompCatalogData(CyCompCatalogData src)
                : this(src.m_lastTabUsed)
            { }

            public CyCompCatalogData()
            { }

            /// <summary>
            /// Created by TabControlSelectionChanged with the newly selected page's name.
            /// </summary>
            public CyCompCatalogData(string lastUsedTab) 
            {
                m_lastTabUsed = lastUsedTab;
            }

            /// <summary>
            /// Reads the tab attribute, then consumes the empty list written by WriteXmlContents so
            /// the reader ends after this element's content.
            /// </summary>
            protected override void Deserialize(int version, System.Xml.XmlReader reader, string expectedTag)
            {
                // A missing attribute leaves the tab name null, and GetLastUsedTab then falls back
                // to the project's default tab.
                m_lastTabUsed = reader.GetAttribute(LAST_USED_KEY);

                CyXmlSerializableTools.ReadToContent(reader);

                List<string> temp = new List<string>();
                // The list is read into a temporary and discarded; it exists only to keep the
                // written and read layout identical.
                CyXmlSerializableTools.ReadStringListNoCount(reader, NOOP_KEY, temp);
                CyXmlSerializableTools.ReadToContent(reader);
            }

            /// <summary>
            /// Writes the tab name attribute followed by the empty list that Deserialize expects.
            /// </summary>
            protected override void WriteXmlContents(System.Xml.XmlWriter writer)
            {
                writer.WriteAttributeString(LAST_USED_KEY, m_lastTabUsed);

                CyXmlSerializableTools.WriteStringListNoCount(writer, NOOP_KEY, new String[0]);
            }

            /// <summary>
            /// Format version 1, passed to Deserialize when the data is read.
            /// </summary>
            protected override int Version { get { return 1; } }

            /// <summary>
            /// Returns a copy holding the same tab name.
            /// </summary>
            public override ICyCustomData Clone()
            {
                return new CyCompCatalogData(this);
            }
        }

        #endregion
    }
}
