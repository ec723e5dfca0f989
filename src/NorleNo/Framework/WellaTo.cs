/*
 * Hosts the main application window of a docked, tabbed editor shell built on the ActiproSoftware
 * UIStudio DockManager and BarManager. It builds the framework menus and toolbars, and routes
 * every command click and every enable check through one table of registered handlers. Selecting a
 * document sets the bar manager's mode, which merges that mode's menus and shows or closes its
 * tool windows. Perspectives form a stack whose layouts are cached in memory, written to settings
 * when the form closes and read back on the next load. Command validity is recomputed on
 * application idle, spaced out by a timer, and closing runs the plugins' Closing and Closed hooks
 * in reverse load order.
 */
namespace NorleNo.Framework
{
    using ActiproSoftware.UIStudio.Dock;
    using ActiproSoftware.UIStudio.TabStrip;
    using NorleNo.Common.Base;
    using NorleNo.Framework.FindReplace;
    using NorleNo.Framework.Properties;
    using LanmeFen;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    public class WellaTo : ICyCommandTarget, IEnumerable<ICyEditorFactory>, IDisposable
    {
        /// <summary>
        /// Wiring order matters here. The form must exist before the dock and bar managers take it
        /// as their host. The image strip directory must exist before both managers share its image
        /// list. Command handlers are registered only after CreateCommandRelatedComponents has
        /// obtained the commands. The shell menus are registered with a null handler, so this
        /// object's IsValid can enable them even though clicking them runs nothing. m_idleThread
        /// records the constructing thread, which ApplicationIdled later compares against.
        /// </summary>
        public WellaTo()
        {
            // The 100 ms timer never runs a validity pass itself. Its tick only re-arms
            // m_updateCommands so that the idle handler may run the next pass, which keeps passes
            // spaced apart.
            m_updateCommandsTimer = new Timer();
            m_updateCommandsTimer.Interval = 100;
            m_updateCommandsTimer.Tick += m_updateCommandsTimer_Tick;

            m_launchDataReporter = new CyLaunchDataReporter();
            m_launchDataReporter.LaunchStTime = DateTime.UtcNow;

            // Image strip IDs and toolbar IDs in this class are all built from the framework name,
            // the class GUID and a label. This one names the file-command image strip.
            m_fileImageID = new CyUniqueID(m_name, m_guid, "File Commands");
            m_form = new NorleNoForm();
            m_globalMenus = new List<CyMenuBar>();
            m_perspectiveMenus = new CyDictionary<string, List<CyMenuBar>>();
            m_toolWindowsByPerspective = new CyDictionary<string, List<CyToolWindow>>();
            m_dockManager = new DockManager();

            m_dockManager.HostContainerControl = m_form;
            // SetDocumentMdiStyle saves and restores the form's location and window state around
            // the style change. Switching to tabbed documents here therefore does not move the
            // form.
            SetDocumentMdiStyle(DocumentMdiStyle.TabbedDocuments);
            m_dockManager.DockRenderer = new VisualStudio2005DockRenderer();
            m_dockManager.TabbedMdiContainerTabStripRenderer = new VisualStudio2005DocumentWindowTabStripRenderer();
            m_dockManager.ToolWindowContainerTabStripRenderer = new VisualStudio2005ToolWindowTabStripRenderer();
            m_dockManager.TabbedMdiContainerButtonStyle = TabbedMdiContainerButtonStyle.Cascading;
            m_dockManager.AutoCreateToolWindowsForLayoutLoad = false;
            m_dockManager.UnknownToolWindowStatePreservationEnabled = true;
            // Captured straight after the dock manager is configured, before any document window
            // exists. DefaultDocumentLayoutData therefore holds the empty tabbed layout.
            m_defaultDocumentLayoutData = m_dockManager.CyDocumentLayoutData;

            m_barManager = new ActiproSoftware.UIStudio.Bar.BarManager();
            m_barManager.HostContainerControl = m_form;
            m_barManager.Renderer = new CyBarRenderer();
            // Clearing ProtectedKeys leaves no key combination reserved by the bar manager. Every
            // shortcut set up in the Create*Commands methods can then be assigned.
            m_barManager.ProtectedKeys.Clear();
            m_barManager.AutoUpdateCheckGroups = true;
            m_barManager.CustomizeModeChanged += m_barManager_CustomizeModeChanged;

            m_commandHandlers = new CyDictionary<CyCommandID, List<CyCommandHandlerData>>();
            m_imagestripsDirectory = new CyImageStripDirectory();
            m_pluginsDirectory = new CyPluginDirectory();
            // Both managers share one image list. An image index handed to CyButtonCommand.Obtain
            // together with an image-strip ID therefore resolves the same way in menus, toolbars
            // and dock tabs.
            m_barManager.ImageList = m_imagestripsDirectory.Images;
            m_dockManager.ImageList = m_imagestripsDirectory.Images;
            m_toolWindowsByMode = new CyDictionary<string, List<CyToolWindow>>();
            m_menubars = new CyDictionary<string, List<CyMenuBar>>();
            m_masterFactory = new CyEditorFactoryMaster();
            // The find/replace manager receives this object before any menu exists. Its toolbar is
            // created later in this constructor, and its menus are created inside
            // CreateEditCommands and CreateViewCommands.
            m_findReplaceMgr = new CyFindReplaceMgr(this);

            // The file image strip is added before the command creation code runs, because
            // CreateFileCommands pairs m_fileImageID with image indexes into this strip.
            m_imagestripsDirectory.Add(m_fileImageID, Resource1.bar2);
            m_documentManager = new CyDocumentManager(this, m_masterFactory);
            m_docLocMgr = new CyDocLocMgr(this);
            m_collectionInfo = new LanmeFen.CyRegistration.LevelInfo();
            // Three data-collection levels, numbered 1 to 3, each with a text and a title taken
            // from resources. They are exposed through DataCollectionInfo.
            m_collectionInfo.AddLevel(1, Resource1.DataCollectionLvl1, Resource1.DataCollectionLvl1Title);
            m_collectionInfo.AddLevel(2, Resource1.DataCollectionLvl2, Resource1.DataCollectionLvl2Title);
            m_collectionInfo.AddLevel(3, Resource1.DataCollectionLvl3, Resource1.DataCollectionLvl3Title);
            m_suspendMgr = new CySuspendResumeMethod();

            // Indicates that the command validity needs to be tested.
            m_updateCommands = true;
            m_ignoreNextIdle = false;

            m_perspectiveStack = new Stack<string>();
            m_inMemoryToolWindowLayout = new CyDictionary<string, System.Xml.XmlDocument>();
            m_inMemoryToolBarLayout = new CyDictionary<string, System.Xml.XmlDocument>();

            // Cached once. The mode overloads of RequestVisible and RequestModalMenuMerge consult
            // it and do nothing in a non-graphical app.
            m_isGraphical = NorleNo.Common.Base.CyApp.GetCurrentApp().IsGraphical;

            m_fmkClosed = false;
            IsClosing = false;

            // Creation order is status bar, then menus and toolbars, then the find/replace
            // toolbar. m_fmkMenu, which ResetMainMenu later copies from, is filled during
            // CreateCommandRelatedComponents.
            CreateStatusBar();
            CreateCommandRelatedComponents();
            m_findReplaceMgr.CreateToolbar();

            // Every registration here uses this object as the target. Both the enable check and
            // the execution therefore pass through this class's IsValid and Execute.
            RegisterCommandHandler(CyCommandIDs.FileNew, this, NewFileClicked);
            RegisterCommandHandler(CyCommandIDs.FileExit, this, FileExitClicked);
            RegisterCommandHandler(CyCommandIDs.WindowNewHorizontalTabGroup, this, HorizontalTabClicked);
            RegisterCommandHandler(CyCommandIDs.WindowNewVerticalTabGroup, this, VerticalTabClicked);
            RegisterCommandHandler(CyCommandIDs.WindowAutoHideAll, this, AutoHideAllClicked);
            RegisterCommandHandler(CyCommandIDs.WindowMoveToNextTabGroup, this, MoveToNextClicked);
            RegisterCommandHandler(CyCommandIDs.WindowMoveToPreviousTabGroup, this, MoveToPreviousClicked);
            RegisterCommandHandler(CyCommandIDs.FileClose, this, FileCloseClicked);
            RegisterCommandHandler(CyCommandIDs.WindowCloseAllButThis, this, FileCloseAllButThisClicked);
            RegisterCommandHandler(CyCommandIDs.ToolsOptions, this, OptionsClicked);
            RegisterCommandHandler(ResetLayoutId, this, ResetLayoutClicked);
            // A null handler still lets this target vote in UpdateCommandValidity, so the popup
            // menu gets enabled. CommandClicked skips the entry, because it runs only entries that
            // carry a handler.
            RegisterCommandHandler(MenuEditId, this, null);
            RegisterCommandHandler(MenuFileId, this, null);
            RegisterCommandHandler(MenuNewId, this, null);
            RegisterCommandHandler(MenuOpenId, this, null);
            RegisterCommandHandler(MenuOtherWindowsId, this, null);
            RegisterCommandHandler(MenuToolsId, this, null);
            RegisterCommandHandler(MenuViewId, this, null);
            RegisterCommandHandler(MenuWindowId, this, null);
            RegisterCommandHandler(HelpId, this, null);
            RegisterCommandHandler(DocumentationsId, this, null);
            RegisterCommandHandler(RegisterId, this, null);
            RegisterCommandHandler(SupportId, this, null);

            m_barManager.CommandClick += CommandClicked;
            m_barManager.CommandPopup += m_barManager_CommandPopup;
            // Application.Idle drives the deferred command-validity pass. The thread recorded on
            // the next line lets ApplicationIdled ignore idles raised for other threads' message
            // loops.
            Application.Idle += ApplicationIdled;
            m_idleThread = System.Threading.Thread.CurrentThread;
            Application.ApplicationExit += ApplicationExited;
            m_form.FormClosing += FormClosing;
            m_form.FormClosed += FormClosed;
            m_form.Resize += m_form_Resize;
            
            m_dockManager.WindowContextMenu += DockManager_WindowContextMenu;
            m_dockManager.SelectedDocumentChanged += DockManager_SelectedDocumentChanged;

            m_form.Activated += FormActivated;
            m_form.Deactivate += FormDeactivate;
            m_dockManager.WindowFocused += m_dockManager_WindowFocused;

            // setup drag and drops
            m_form.AllowDrop = true;
            // DragEnter and DragOver accept only file drops and show the copy effect for them.
            // DragDrop opens the dropped files.
            m_form.DragDrop += m_form_DragDrop;
            m_form.DragEnter += m_form_DragEnter;
            m_form.DragOver += m_form_DragOver;

            // The right-click tab selection setting is applied now.
            // documentSettings_PropertyChanged applies it again whenever that setting changes.
            CyDocumentManagerSettings docMgrSettings = NorleNo.Common.Base.CyApp.AquireSettings<CyDocumentManagerSettings>();
            docMgrSettings.PropertyChanged += documentSettings_PropertyChanged;
            m_dockManager.TabbedMdiRightClickSelectsTab = docMgrSettings.RightClickSelectPage;

            // Sets the first title from the app text, before any document is selected or any title
            // text is registered.
            UpdateTitlebar();
            m_autoHost = new CyAutoHost(this);
            m_stsBarHelper = new CyAutoStsBarHelper();
        }
        /// <summary>
        /// Static fields initialize in textual order, so the GUID must precede the CyUniqueID
        /// fields built from it. m_name is a constant and needs no such ordering.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{69BFC5E4-83EF-49b5-B614-3D799808627D}");
        public static readonly CyUniqueID FindReplaceToolbarID = new CyUniqueID(WellaTo.m_name, WellaTo.m_guid, "Find Replace");
        private static readonly CyUniqueID m_standardToolbarID = new CyUniqueID(WellaTo.m_name, WellaTo.m_guid, "Standard");
        private static readonly CyUniqueID m_viewToolbarID = new CyUniqueID(WellaTo.m_name, WellaTo.m_guid, "View");
        public const string DefaultPerspectiveName = "";
        /// <summary>
        /// CreatorRegPath uses this path for a 32-bit process. The next constant is the path it
        /// picks for a 64-bit process.
        /// </summary>
        private const string CREATOR_REGPATH = @"SOFTWARE\Galdenia\PrivoNo Creator";
        private const string CREATOR_REGPATH64 = @"SOFTWARE\Wow6432Node\Galdenia\PrivoNo Creator";
        private const string m_layoutExtension = ".layout";
        private const string m_name = "Framework";
        private const int m_viewPropertiesImageIndex = 1;
        private const int m_newHorGroupImageIndex = 4;
        private const int m_newVerGroupImageIndex = 5;
        private const int m_closeAllDocsImageIndex = 0;
        private const int ZoomInImageIndex = 0;
        private const int ZoomOutImageIndex = 1;
        private readonly XmlDocument m_defaultDocumentLayoutData;
        private static readonly CyCommandID m_menuNewId = CyCommandID.ObtainID("Menu", "New");
        private static readonly CyCommandID m_menuOpenId = CyCommandID.ObtainID("Menu", "Open");
        private static readonly CyCommandID m_menuProjectCopyAsId = CyCommandID.ObtainID("Menu", "Copy Project As");
        private static readonly CyCommandID m_menuFileId = CyCommandID.ObtainID("Menu", "File");
        private static readonly CyCommandID m_menuEditId = CyCommandID.ObtainID("Menu", "Edit");
        private static readonly CyCommandID m_menuViewId = CyCommandID.ObtainID("Menu", "View");
        private static readonly CyCommandID m_menuToolsId = CyCommandID.ObtainID("Menu", "Tools");
        private static readonly CyCommandID m_menuWindowId = CyCommandID.ObtainID("Menu", "Window");
        private static readonly CyCommandID m_viewZoomTo400 = CyCommandID.ObtainID("Zoom To", "Zoom To 400");
        private static readonly CyCommandID m_viewZoomTo200 = CyCommandID.ObtainID("Zoom To", "Zoom To 200");
        private static readonly CyCommandID m_viewZoomTo150 = CyCommandID.ObtainID("Zoom To", "Zoom To 150");
        private static readonly CyCommandID m_viewZoomTo100 = CyCommandID.ObtainID("Zoom To", "Zoom To 100");
        private static readonly CyCommandID m_viewZoomTo75 = CyCommandID.ObtainID("Zoom To", "Zoom To 75");
        private static readonly CyCommandID m_viewZoomTo50 = CyCommandID.ObtainID("Zoom TO", "Zoom To 50");
        private static readonly CyCommandID m_viewZoomToPage = CyCommandID.ObtainID("Zoom To", "Page");
        private static readonly CyCommandID m_viewZoomToSelection = CyCommandID.ObtainID("Zoom To", "Selection");
        private static readonly CyCommandID m_menuOtherWindowsId = CyCommandID.ObtainID("Menu", "Other Windows");
        private static readonly CyCommandID m_editAdvancedId = CyCommandID.ObtainID("Edit", "Advanced");
        private static readonly CyCommandID m_editOutliningId = CyCommandID.ObtainID("Edit", "Outlining");
        private static readonly CyCommandID m_editIntellisenseId = CyCommandID.ObtainID("Edit", "Snippets");
        public static readonly CyCommandID ResetLayoutId = CyCommandID.ObtainID("Window", "Reset Layout");
        private static readonly CyCommandID m_helpHelpID = CyCommandID.ObtainID("Help", "Help");
        private static readonly CyCommandID m_helpJapaneseTranslations = CyCommandID.ObtainID("Help", "Japanese Translations");
        private static readonly CyCommandID m_helpChineseTranslations = CyCommandID.ObtainID("Help", "Chinese Translations");
        private static readonly CyCommandID m_helpGccDocumentation = CyCommandID.ObtainID("Help", "GCC Documentation");
        private static readonly CyCommandID m_systemRefID = CyCommandID.ObtainID("Help", "System Reference");
        private static readonly CyCommandID m_menuDocumentationsID = CyCommandID.ObtainID("Help", "Documentation");
        private static readonly CyCommandID m_registerID = CyCommandID.ObtainID("Help", "Register");
        private static readonly CyCommandID m_supportID = CyCommandID.ObtainID("Help", "Support");
        /// <summary>
        /// Guards every custom event accessor below. OnClosing and OnClosed also copy their
        /// delegate under this lock before invoking it, so each invocation uses a snapshot taken
        /// under the same lock that add and remove take.
        /// </summary>
        private readonly object m_lock = new object();
        private NorleNoForm m_form;
        private DockManager m_dockManager;
        private ActiproSoftware.UIStudio.Bar.BarManager m_barManager;
        /// <summary>
        /// Toolbars registered through RequestVisible(params CyDockableToolBar[]). They stay active
        /// in every mode. Each baseline reset marks them DoNotStoreInBarLayout, so saved bar
        /// layouts do not carry them.
        /// </summary>
        private List<CyDockableToolBar> m_globalToolbars = new List<CyDockableToolBar>();
        /// <summary>
        /// Maps a command ID to every registration for it, in registration order, with duplicates
        /// kept. GetIntersetedHandlers scans each list in this order, and that order decides which
        /// single-handler entry wins.
        /// </summary>
        private CyDictionary<CyCommandID, List<CyCommandHandlerData>> m_commandHandlers;
        private CyImageStripDirectory m_imagestripsDirectory;
        private CyPluginDirectory m_pluginsDirectory;
        /// <summary>
        /// Maps a mode name to the tool windows shown while that mode is selected.
        /// UpdateToolWindows reads it on every mode change.
        /// </summary>
        private CyDictionary<string, List<CyToolWindow>> m_toolWindowsByMode;
        /// <summary>
        /// Maps a mode name to the menus merged into the main menu bar while that mode is selected.
        /// UpdateMenuBar applies them.
        /// </summary>
        private CyDictionary<string, List<CyMenuBar>> m_menubars;
        private CyEditorFactoryMaster m_masterFactory;
        private CyDocumentManager m_documentManager;
        private CyDocLocMgr m_docLocMgr;
        /// <summary>
        /// Template menu holding the framework's own top-level menus. ResetMainMenu copies its
        /// links into the live menu bar before it merges the global and perspective menus.
        /// </summary>
        private CyMenuBar m_fmkMenu;
        private List<CyMenuBar> m_globalMenus;
        /// <summary>
        /// Maps a perspective name to menus merged only while that perspective is loaded. The
        /// global menus in m_globalMenus are merged before these.
        /// </summary>
        private CyDictionary<string, List<CyMenuBar>> m_perspectiveMenus;
        /// <summary>
        /// Maps a perspective name to the tool windows activated when that perspective has no saved
        /// layout. They are also activated when a saved layout does not mention them.
        /// </summary>
        private CyDictionary<string, List<CyToolWindow>> m_toolWindowsByPerspective;
        private readonly CyFindReplaceMgr m_findReplaceMgr;
        private List<NorleNo.Common.Base.ICyListViewItem> m_newFileTemplates = new List<NorleNo.Common.Base.ICyListViewItem>();
        private List<Func<WellaTo, CyOptionsTreeNode>> m_toolsOptionsProviders = new List<Func<WellaTo, CyOptionsTreeNode>>();
        private CyStatusBar m_statusBar;
        private List<NorleNoTitleBarText> m_primaryTitlebarText = new List<NorleNoTitleBarText>();
        private List<NorleNoTitleBarText> m_secondaryTitlebarText = new List<NorleNoTitleBarText>();
        /// <summary>
        /// The top of the stack is the current perspective. StartNewPerspective pushes and
        /// EndCurrentPerspective pops, and each of them saves the outgoing layout first.
        /// </summary>
        private Stack<string> m_perspectiveStack;
        /// <summary>
        /// Per-perspective tool-window and toolbar layouts captured by Save. Load prefers these
        /// over the copies in settings, and FormClosed writes both dictionaries to settings.
        /// </summary>
        private CyDictionary<string, XmlDocument> m_inMemoryToolWindowLayout;
        private CyDictionary<string, XmlDocument> m_inMemoryToolBarLayout;
        private bool m_isGraphical;
        /// <summary>
        /// Set by the timer tick and consumed by ApplicationIdled. True means a validity pass is
        /// due.
        /// </summary>
        private bool m_updateCommands;
        /// <summary>
        /// Set together with m_updateCommands on each timer tick, so the first idle after the tick
        /// is passed over. Every idle clears it at its end.
        /// </summary>
        private bool m_ignoreNextIdle;
        /// <summary>
        /// While true, UpdateCommandValidity disables every command and CommandClicked ignores
        /// clicks. Load sets it around the layout reload.
        /// </summary>
        internal bool m_guiProcessing;
        private Timer m_updateCommandsTimer;
        /// <summary>
        /// CommandClicked writes into this whether any interested handler existed for the clicked
        /// command. RaiseCommand resets it, raises the command and returns it.
        /// </summary>
        private bool m_actiproBugWorkAround_commandHandled;
        /// <summary>
        /// The previous window seen by WindowFocused. It is sent as the old window in
        /// WindowFocusChange and reused by RefreshContextSensitiveStatusPanels.
        /// </summary>
        private ActiproSoftware.UIStudio.Dock.TabbedMdiWindow m_lastFocusedWindow;
        private bool m_fmkClosed;
        private readonly CyUniqueID m_fileImageID;
        private NorleNoTitleBarText m_titleText;
        private bool m_preFormDisposeCalled;
        private LanmeFen.CyRegistration.LevelInfo m_collectionInfo;
        private CyLaunchDataReporter m_launchDataReporter;
        /// <summary>
        /// The window whose tab was last right-clicked. It outranks focus and selection as the
        /// command target until CommandClicked clears it after the next dispatched command.
        /// </summary>
        private ActiproSoftware.UIStudio.Dock.TabbedMdiWindow m_rightClickedDoc;
        private CyAutoHost m_autoHost;
        private CyDataTool.MonitorHandle m_queueMonitor;
        private CyAutoStsBarHelper m_stsBarHelper;

        public static CyCommandID MenuNewId { get { return WellaTo.m_menuNewId; } }
        public static CyCommandID MenuOpenId { get { return WellaTo.m_menuOpenId; } }
        public static CyCommandID MenuProjectCopyAs { get { return WellaTo.m_menuProjectCopyAsId; } }
        public static CyCommandID MenuFileId { get { return WellaTo.m_menuFileId; } }
        public static CyCommandID MenuEditId { get { return WellaTo.m_menuEditId; } }
        public static CyCommandID MenuViewId { get { return WellaTo.m_menuViewId; } }
        public static CyCommandID MenuToolsId { get { return WellaTo.m_menuToolsId; } }
        public static CyCommandID MenuWindowId { get { return WellaTo.m_menuWindowId; } }
        public static CyCommandID ViewZoomTo400 { get { return WellaTo.m_viewZoomTo400; } }
        public static CyCommandID ViewZoomTo200 { get { return WellaTo.m_viewZoomTo200; } }
        public static CyCommandID ViewZoomTo150 { get { return WellaTo.m_viewZoomTo150; } }
        public static CyCommandID ViewZoomTo100 { get { return WellaTo.m_viewZoomTo100; } }
        public static CyCommandID ViewZoomTo75 { get { return WellaTo.m_viewZoomTo75; } }
        public static CyCommandID ViewZoomTo50 { get { return WellaTo.m_viewZoomTo50; } }
        public static CyCommandID ViewZoomToPage { get { return WellaTo.m_viewZoomToPage; } }
        public static CyCommandID ViewZoomToSelection { get { return WellaTo.m_viewZoomToSelection; } }
        public static CyCommandID MenuOtherWindowsId { get { return WellaTo.m_menuOtherWindowsId; } }
        public static CyCommandID EditAdvancedId { get { return WellaTo.m_editAdvancedId; } }
        public static CyCommandID EditOutliningId { get { return WellaTo.m_editOutliningId; } }
        public static CyCommandID EditIntellisenseId { get { return WellaTo.m_editIntellisenseId; } }
        public static CyCommandID HelpId { get { return WellaTo.m_helpHelpID; } }

        public static CyCommandID JapaneseLanguageId { get { return WellaTo.m_helpJapaneseTranslations; } }
        public static CyCommandID ChineseLanguageId { get { return WellaTo.m_helpChineseTranslations; } }
        public static CyCommandID GccDocumentationId { get { return WellaTo.m_helpGccDocumentation; } }
        public static CyCommandID SystemRefId { get { return WellaTo.m_systemRefID; } }
        public static CyCommandID DocumentationsId { get { return WellaTo.m_menuDocumentationsID; } }
        public static CyCommandID RegisterId { get { return WellaTo.m_registerID; } }
        public static CyCommandID SupportId { get { return WellaTo.m_supportID; } }

        private event EventHandler m_idle;

        /// <remarks>The sender is this WellaTo.</remarks>
        private event EventHandler<CyModeChangedEventArgs> m_modeChanged;

        /// <remarks>The sender is this WellaTo.</remarks>
        private event EventHandler<CyDocumentChangedEventArgs> m_selectedDocumentChanged;

        /// <remarks>The sender is this WellaTo.</remarks>
        private event EventHandler<ActiproSoftware.UIStudio.Dock.TabbedMdiWindowEventArgs> m_selectedWindowChanged;

        /// <remarks>The sender is this WellaTo.</remarks>
        private event EventHandler m_configFilePluginsLoaded;

        /// <remarks>The sender is this WellaTo.</remarks>
        private event EventHandler m_deactivate;

        private event FormClosingEventHandler m_closing;

        /// <remarks>The sender is this WellaTo.</remarks>
        private event FormClosedEventHandler m_closed;

        /// <summary>
        /// These two events are forwarded to the form. Handlers attach to the form's own events
        /// rather than to a field of this class.
        /// </summary>
        public event EventHandler<HelpEventArgs> InterceptHelpRequested { add { lock (m_lock)m_form.InterceptHelpRequested += value; } remove { lock (m_lock)m_form.InterceptHelpRequested -= value; } }

        public event EventHandler ClipboardContentsChanged { add { lock (m_lock)m_form.ClipboardContentsChanged += value; } remove { lock (m_lock)m_form.ClipboardContentsChanged -= value; } }

        /// <remarks>The sender is this WellaTo.</remarks>
        public event EventHandler Idle { add { lock (m_lock)m_idle += value; } remove { lock (m_lock)m_idle -= value; } }

        /// <remarks>The sender is this WellaTo.</remarks>
        public event EventHandler<CyModeChangedEventArgs> ModeChanged { add { lock (m_lock)m_modeChanged += value; } remove { lock (m_lock)m_modeChanged -= value; } }

        /// <remarks>The sender is this WellaTo.</remarks>
        public event EventHandler<CyDocumentChangedEventArgs> SelectedDocumentChanged { add { lock (m_lock)m_selectedDocumentChanged += value; } remove { lock (m_lock)m_selectedDocumentChanged -= value; } }

        /// <remarks>The sender is this WellaTo.</remarks>
        public event EventHandler<ActiproSoftware.UIStudio.Dock.TabbedMdiWindowEventArgs> SelectedWindowChanged { add { lock (m_lock)m_selectedWindowChanged += value; } remove { lock (m_lock)m_selectedWindowChanged -= value; } }

        /// <remarks>The sender is this WellaTo.</remarks>
        public event EventHandler ConfigFilePluginsLoaded { add { lock (m_lock)m_configFilePluginsLoaded += value; } remove { lock (m_lock)m_configFilePluginsLoaded -= value; } }

        /// <remarks>The sender is this WellaTo.</remarks>
        public event EventHandler Deactivate { add { lock (m_lock)m_deactivate += value; } remove { lock (m_lock)m_deactivate -= value; } }

        public event FormClosingEventHandler Closing { add { lock (m_lock)m_closing += value; } remove { lock (m_lock)m_closing -= value; } }

        /// <remarks>The sender is this WellaTo.</remarks>
        public event FormClosedEventHandler Closed { add { lock (m_lock)m_closed += value; } remove { lock (m_lock)m_closed -= value; } }

        public CyUniqueID FileImageID { get { return m_fileImageID; } }

        private event EventHandler m_saved;

        /// <remarks>The sender is this WellaTo.</remarks>
        public event EventHandler Saved { add { lock (m_lock)m_saved += value; } remove { lock (m_lock)m_saved -= value; } }

        /// <remarks>The sender is this WellaTo.</remarks>
        private event EventHandler m_menusAndToolbarsLoaded;

        /// <remarks>The sender is this WellaTo.</remarks>
        public event EventHandler MenusAndToolbarsLoaded { add { lock (m_lock)m_menusAndToolbarsLoaded += value; } remove { lock (m_lock)m_menusAndToolbarsLoaded -= value; } }

        /// <summary>
        /// Event data for CommandPoppedUp: the bar command whose popup opened, plus its CyCommandID
        /// rebuilt from the command's category and name.
        /// </summary>
        public class CyCommandPoppedUpEventArgs : EventArgs
        {
            private ActiproSoftware.UIStudio.Bar.BarCommand m_cmd;
            private CyCommandID m_id;

            public ActiproSoftware.UIStudio.Bar.BarCommand Command { get { return m_cmd; } }
            public CyCommandID Id {  get { return m_id; } }

            public CyCommandPoppedUpEventArgs(ActiproSoftware.UIStudio.Bar.BarCommand cmd, CyCommandID id)
            {
                m_cmd = cmd;
                m_id = id;
            }
        }

        /// <summary>
        /// Result of StartNewPerspective. It lists the keys of tool windows that the loaded layout
        /// places outside the Hidden group but that are not registered with the dock manager.
        /// </summary>
        public class CyPerspectiveStartedData
        {
            private ICyEnumerable<string> m_missingToolWindowKeys;

            public ICyEnumerable<string> MissingToolWindowKeys { get { return m_missingToolWindowKeys; } }

            public CyPerspectiveStartedData(ICyEnumerable<string> missingToolWindowKeys)
            {
                m_missingToolWindowKeys = missingToolWindowKeys;
            }
        }

        private event EventHandler<CyCommandPoppedUpEventArgs> m_commandPoppedUp;
        public event EventHandler<CyCommandPoppedUpEventArgs> CommandPoppedUp { add { lock (m_lock)m_commandPoppedUp += value; } remove { lock (m_lock)m_commandPoppedUp -= value; } }

        protected virtual void OnCommandPoppedUp(CyCommandPoppedUpEventArgs e)
        {
            CyBasic.RaiseEvent<CyCommandPoppedUpEventArgs>(m_commandPoppedUp, this, e);
        }

        /// <summary>
        /// Acts only on the RightClickSelectPage property. The new value is read again from the
        /// settings store rather than taken from sender.
        /// </summary>
        private void documentSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RightClickSelectPage")
            {
                m_dockManager.TabbedMdiRightClickSelectsTab = NorleNo.Common.Base.CyApp.AquireSettings<CyDocumentManagerSettings>().RightClickSelectPage;
            }
        }

        /// <summary>
        /// Switches the form's help topic to the customization page while the customize dialog is
        /// open, and back to the welcome page when customization ends. Any other customize mode
        /// leaves the topic unchanged.
        /// </summary>
        private void m_barManager_CustomizeModeChanged(object sender, EventArgs e)
        {
            switch (m_barManager.CustomizeMode)
            {
                case ActiproSoftware.UIStudio.Bar.BarCustomizeMode.None:
                    m_form.HelpProvider.ChangeHelpTopic("Welcome.htm");
                    break;
                case ActiproSoftware.UIStudio.Bar.BarCustomizeMode.CustomizeDialog:
                    m_form.HelpProvider.ChangeHelpTopic("understanding_norleno/framework/Customize.htm");
                    break;
            }
        }

        /// <summary>
        /// Refreshes the enabled state of every link in the main menu, recursing into submenus,
        /// before raising CommandPoppedUp. A menu that opens between idle passes therefore shows
        /// the current state. The ID is rebuilt from category and name, the same key that handler
        /// lookup uses.
        /// </summary>
        private void m_barManager_CommandPopup(object sender, ActiproSoftware.UIStudio.Bar.BarCommandLinkEventArgs e)
        {
            CyCommandID id = CyCommandID.ObtainID(e.Command.Category, e.Command.Name);
            UpdateCommandLinks(m_barManager.MenuBar.CommandLinks);
            OnCommandPoppedUp(new CyCommandPoppedUpEventArgs(e.Command, id));
        }

        /// <summary>
        /// Shows the status bar's sizing gripper in every window state except maximized.
        /// </summary>
        private void m_form_Resize(object sender, EventArgs e)
        {
            m_statusBar.GripperVisible = m_form.WindowState != FormWindowState.Maximized;
        }

        public XmlDocument DefaultDocumentLayoutData { get { return m_defaultDocumentLayoutData; } }

        public CyDataTool.MonitorHandle DataToolQueueMonitor { get { return m_queueMonitor; } }

        internal CyAutoStsBarHelper AutoStsBarHelper { get { return m_stsBarHelper; } }

        public CyAutoHost AutomationHost { get { return m_autoHost; } }

        public CyAutoApp AutomationApp { get { return AutomationHost.AutomationApp; } }

        public IDockObject DockManager { get { return m_dockManager; } }

        public CyDocumentManager DocumentManager { get { return m_documentManager; } }

        public CyFindReplaceMgr FindReplaceManager { get { return m_findReplaceMgr; } }

        public CyDocLocMgr DocLocMgr { get { return m_docLocMgr; } }

        public ICyEditorFactory DefaultEditor { get { return m_masterFactory.DefaultEditor; } set { m_masterFactory.DefaultEditor = value; } }

        public Form Form { get { return m_form; } }

        /// <summary>
        /// Process-wide reference to a framework instance. It starts null and is assigned from
        /// outside this class.
        /// </summary>
        public static WellaTo MainFramework { get { return WellaTo.m_mainFramework; } set { WellaTo.m_mainFramework = value; } }

        private static WellaTo m_mainFramework = null;

        /// <summary>
        /// Looks the toolbar up by its ID string in the bar manager. Returns null when it is not
        /// registered or is not a CyDockableToolBar; the View toolbar below works the same way.
        /// </summary>
        public CyDockableToolBar StandardToolbar
        {
            get
            {
                return ToolBars.Contains(m_standardToolbarID.Id) ? ToolBars[m_standardToolbarID.Id] as CyDockableToolBar : null;
            }
        }

        public CyDockableToolBar ViewToolbar
        {
            get
            {
                return ToolBars.Contains(m_viewToolbarID.Id) ? ToolBars[m_viewToolbarID.Id] as CyDockableToolBar : null;
            }
        }

        public ActiproSoftware.UIStudio.Bar.BarCommandCollection Commands { get { return m_barManager.Commands; } }
        public ToolWindowCollection ToolWindows { get { return m_dockManager.ToolWindows; } }
        public ActiproSoftware.UIStudio.Bar.BarManagerDockableToolBarCollection ToolBars { get { return m_barManager.DockableToolBars; } }
        public CyImageStripDirectory ImageStrips { get { return m_imagestripsDirectory; } }
        public CyPluginDirectory Plugins { get { return m_pluginsDirectory; } }
        public ActiproSoftware.UIStudio.Bar.PopupMenuCollection PopupMenus { get { return m_barManager.PopupMenus; } }

        /// <summary>
        /// Every assignment, true or false, also runs a full validity pass. Setting it to true
        /// disables every command; setting it back to false re-enables the commands whose handlers
        /// report valid.
        /// </summary>
        internal bool GuiProcessing
        {
            get { return m_guiProcessing; }
            set
            {
                m_guiProcessing = value;
                UpdateCommandValidity();
            }
        }


        /// <summary>
        /// Fetched from the app's settings store on each access. Assignments go to that shared
        /// settings object.
        /// </summary>
        private NorleNo.Framework.Properties.BrisaTorSettings FrameworkSettings
        {
            get { return NorleNo.Common.Base.CyApp.AquireSettings<NorleNo.Framework.Properties.BrisaTorSettings>(); }
        }

        public LanmeFen.CyRegistration.LevelInfo DataCollectionInfo { get { return m_collectionInfo; } }

        /// <summary>
        /// A bool property for determining if the resource view should be ignored.
        /// Since this is a global setting it should be set as soon as the 
        /// framework is available.
        /// </summary>
        public bool IgnoreResources { get; set; }

        /// <summary>
        /// Picks the registry path by process bitness. A 64-bit process gets the path under
        /// Wow6432Node, and a 32-bit process gets the plain path.
        /// </summary>
        public static string CreatorRegPath
        {
            get
            {
                return Environment.Is64BitProcess ? WellaTo.CREATOR_REGPATH64 : WellaTo.CREATOR_REGPATH;
            }
        }

        public CyLaunchDataReporter DataReporter { get { return m_launchDataReporter; } }

        public bool IsClosing { get; private set; }

        public int TabbedDocumentCount { get { return m_dockManager.DocumentWindows.Count; } }

        private delegate CyPerspectiveStartedData PerspectiveMethodInvoker(string text);

        /// <summary>
        /// Saves the current perspective's layout if one exists, loads the requested one, and
        /// pushes it so it becomes current. Called off the UI thread, it re-invokes itself on the
        /// app's thread and blocks in EndInvoke until that call returns its result. Layout is
        /// suspended on the form during the swap, so the many dock and toolbar changes are laid out
        /// once, at ResumeLayout.
        /// </summary>
        public WellaTo.CyPerspectiveStartedData StartNewPerspective(string perspectiveName)
        {
            if (NorleNo.Common.Base.CyApp.GetCurrentApp().InvokeRequired)
            {
                var newInvoke = NorleNo.Common.Base.CyApp.Current.BeginInvoke(new PerspectiveMethodInvoker(StartNewPerspective), perspectiveName);
                return NorleNo.Common.Base.CyApp.Current.EndInvoke(newInvoke) as CyPerspectiveStartedData;
            }
            
            //Suspend Layout
            m_form.SuspendLayout();

            // Skipped for the first perspective, when nothing is loaded yet that could be saved.
            if (m_perspectiveStack.Count > 0)
            {
                Save(m_perspectiveStack.Peek());
            }

            ICyEnumerable<String> missingToolWindowKeys;
            Load(perspectiveName, out missingToolWindowKeys);

            // Pushed after Load, so during Load the previous perspective is still on top of the
            // stack.
            m_perspectiveStack.Push(perspectiveName);
            
            //Resume Layout
            m_form.ResumeLayout();
            return new CyPerspectiveStartedData(missingToolWindowKeys);
        }

        /// <summary>
        /// Counterpart of StartNewPerspective: saves the current layout, pops it and reloads the
        /// perspective now on top. With an empty stack it only suspends and resumes layout. Called
        /// off the UI thread, it queues itself with BeginInvoke and returns at once, unlike
        /// StartNewPerspective, which waits for its result.
        /// </summary>
        public void EndCurrentPerspective()
        {
            if (NorleNo.Common.Base.CyApp.Current.InvokeRequired)
            {
                NorleNo.Common.Base.CyApp.Current.BeginInvoke(new MethodInvoker(EndCurrentPerspective));
                return;
            }
            
            //Suspend Layout
            m_form.SuspendLayout();
            
            if (m_perspectiveStack.Count > 0)
            {
                Save(m_perspectiveStack.Peek());
            }

            if (m_perspectiveStack.Count > 0)
                m_perspectiveStack.Pop();

            // After the last perspective is popped nothing is loaded, so the on-screen layout
            // stays as it was.
            if (m_perspectiveStack.Count > 0)
            {
                ICyEnumerable<string> missingToolWindowKeys;
                Load(m_perspectiveStack.Peek(), out missingToolWindowKeys);
            }
            
            //Resume Layout
            m_form.ResumeLayout();
        }

        /// <summary>
        /// Captures the current tool-window and toolbar layouts into the in-memory dictionaries
        /// under perspectiveName, replacing any earlier entry. First, UpdateToolWindows(mode, null)
        /// closes the current mode's tool windows that the user did not activate, so the saved
        /// layout holds perspective-level placement. UpdateToolWindows(null, mode) then shows them
        /// again.
        /// </summary>
        private void Save(string perspectiveName)
        {
            // save the tool window stuff
            UpdateToolWindows(m_barManager.SelectedMode, null);
            XmlDocument windows = m_dockManager.GetToolWindowLayoutData(false);

            if (!m_inMemoryToolWindowLayout.ContainsKey(perspectiveName))
                m_inMemoryToolWindowLayout.Add(perspectiveName, windows);
            else
                m_inMemoryToolWindowLayout[perspectiveName] = windows;
            UpdateToolWindows(null, m_barManager.SelectedMode);


            // save the toolbars
            List<ActiproSoftware.UIStudio.Bar.BarCommand> remove = new List<ActiproSoftware.UIStudio.Bar.BarCommand>();
            // Commands of type CyNonSerializedButtonCommand are taken out of the bar manager while
            // the differential layout is read, so the stored layout does not include them. They
            // are added back right after the layout is stored.
            foreach (ActiproSoftware.UIStudio.Bar.BarCommand cmd in m_barManager.Commands)
            {
                if (cmd is CyNonSerializedButtonCommand)
                    remove.Add(cmd);
            }

            foreach (ActiproSoftware.UIStudio.Bar.BarCommand cmd in remove)
            {
                m_barManager.Commands.Remove(cmd);
            }

            m_inMemoryToolBarLayout[perspectiveName] = m_barManager.DifferentialBarLayoutData;

            foreach (ActiproSoftware.UIStudio.Bar.BarCommand cmd in remove)
            {
                m_barManager.Commands.Add(cmd);
            }
        }

        /// <summary>
        /// Reloads menus, toolbars and tool windows for a perspective, but only in a graphical app.
        /// Otherwise it leaves the layout alone and reports no missing windows. GuiProcessing stays
        /// true throughout, so all commands are disabled and clicks are ignored during the reload;
        /// resetting it runs a final validity pass.
        /// </summary>
        private void Load(string perspectiveName, out ICyEnumerable<String> missingToolWindowKeys)
        {
            CyApp app = CyApp.GetCurrentApp();
            missingToolWindowKeys = new CyVector<string>();
            if (app.IsGraphical)
            {
                //Suspend GUI processing
                GuiProcessing = true;

                LoadMenuAndToolbars(perspectiveName);
                LoadToolWindows(perspectiveName, out missingToolWindowKeys);

                //Resume GUI processing
                GuiProcessing = false;
            }
        }

        private void SetDocumentMdiStyle(ActiproSoftware.UIStudio.Dock.DocumentMdiStyle style)
        {
            //save off location and state
            Point location = m_form.Location;
            FormWindowState windowState = m_form.WindowState;

            //set style
            m_dockManager.DocumentMdiStyle = style;

            //set location and state
            m_form.Location = location;
            m_form.WindowState = windowState;
        }

        /// <summary>
        /// Reapplies the top perspective's layout without saving first. Whatever is in memory or in
        /// settings then replaces the current arrangement; after ResetLayoutClicked has cleared
        /// both, the defaults are used.
        /// </summary>
        private void ReloadCurrentPerspective()
        {
            if (m_perspectiveStack.Count > 0)
            {
                ICyEnumerable<String> missingToolWindowKeys;
                Load(m_perspectiveStack.Peek(), out missingToolWindowKeys);
            }
        }

        /// <summary>
        /// Rebuilds the main menu bar from scratch: framework menus first, then every global menu,
        /// then the perspective's menus, in that order. The merged result then becomes the menu
        /// bar's default links, so a later reset returns to this merged menu rather than to the
        /// bare framework one.
        /// </summary>
        private void ResetMainMenu(string perspective)
        {
            // update main menu
            m_barManager.MenuBar.CommandLinks.Clear();
            m_barManager.MenuBar.DefaultCommandLinks.Clear();
            m_barManager.MenuBar.CommandLinks.AddRange(m_fmkMenu.CommandLinks.CloneToArray());

            foreach (CyMenuBar menu in m_globalMenus)
            {
                ActiproSoftware.UIStudio.Bar.BarManager.Merge(menu, m_barManager.MenuBar, false);
            }

            if (m_perspectiveMenus.ContainsKey(perspective))
            {
                foreach (CyMenuBar menu in m_perspectiveMenus[perspective])
                {
                    ActiproSoftware.UIStudio.Bar.BarManager.Merge(menu, m_barManager.MenuBar, false);
                }
            }

            m_barManager.MenuBar.DefaultCommandLinks.Clear();
            m_barManager.MenuBar.DefaultCommandLinks.AddRange(m_barManager.MenuBar.CommandLinks.CloneToArray());

            m_barManager.MenuBar.Reset();
        }

        /// <summary>
        /// The menu and toolbars are reset and set as the baseline before any saved differential
        /// layout is applied, because that layout is read relative to the baseline. The sources are
        /// tried in order: the in-memory copy, then the settings copy, then none.
        /// </summary>
        private void LoadMenuAndToolbars(string perspectiveName)
        {
            // reset the left menu
            ResetMainMenu(perspectiveName);

            ResetMenuAndToolbarsAndSetBaseLine();

            // load the menu/toolbars from memory/files
            if (m_inMemoryToolBarLayout.ContainsKey(perspectiveName))
            {
                LoadToolBarLayout(m_inMemoryToolBarLayout[perspectiveName]);
            }
            else
            {
                int index;
                // Settings hold keys and values as parallel arrays, and the key's index selects
                // the value. For example, keys ["Main", "Debug"] with "Debug" give index 1, and
                // the second stored layout is used.
                if (FrameworkSettings.BarLayoutKeys != null && FrameworkSettings.BarLayoutValues != null && (index = Array.IndexOf<string>(FrameworkSettings.BarLayoutKeys, perspectiveName)) >= 0)
                {
                    LoadToolBarLayout(FrameworkSettings.BarLayoutValues[index]);
                }
                else
                {
                    // With no saved layout anywhere, toolbars whose creation style is
                    // StoreInBarLayout are removed from the bar manager. They are gathered into a
                    // list first, so the collection is not changed while it is being enumerated.
                    List<ActiproSoftware.UIStudio.Bar.DockableToolBar> removeThese = new List<ActiproSoftware.UIStudio.Bar.DockableToolBar>();
                    foreach (ActiproSoftware.UIStudio.Bar.DockableToolBar toolbar in m_barManager.DockableToolBars)
                    {
                        if (toolbar.CreationStyle == ActiproSoftware.UIStudio.Bar.DockableToolBarCreationStyle.StoreInBarLayout)
                            removeThese.Add(toolbar);
                    }

                    foreach (ActiproSoftware.UIStudio.Bar.DockableToolBar toolbar in removeThese)
                    {
                        m_barManager.DockableToolBars.Remove(toolbar);
                    }
                }
            }

            OnMenusAndToolbarsLoaded(EventArgs.Empty);
        }

        /// <summary>
        /// Orders toolbars by DefaultRow, then by DefaultColumn, and places null entries first. For
        /// example, toolbars at (row 1, col 2), (1, 0) and (0, 5) sort as (0, 5), (1, 0), (1, 2).
        /// </summary>
        private int DefaultDockedSorter(CyDockableToolBar toolbar1, CyDockableToolBar toolbar2)
        {

            if (toolbar1 == null && toolbar2 == null)
            {
                return 0;
            }
            if (toolbar1 == null)
            {
                return -1;
            }
            if (toolbar2 == null)
            {
                return 1;
            }

            // sort based on rows
            if (toolbar1.DefaultRow < toolbar2.DefaultRow)
            {
                return -1;
            }

            // sort based on columns
            else if (toolbar1.DefaultRow == toolbar2.DefaultRow)
            {
                if (toolbar1.DefaultColumn < toolbar2.DefaultColumn)
                {
                    return -1;
                }
                else if (toolbar1.DefaultColumn == toolbar2.DefaultColumn)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Returns every CyDockableToolBar and the menu bar to their default layout and makes that
        /// state the bar manager's baseline. Toolbars are reset in the row/column order from
        /// DefaultDockedSorter. Global toolbars are flagged DoNotStoreInBarLayout, visibility is
        /// set from the current mode, and AutoShowForMode is turned on before SetAsBaselineLayout
        /// records the result.
        /// </summary>
        private void ResetMenuAndToolbarsAndSetBaseLine()
        {
            List<CyDockableToolBar> toolbars = new List<CyDockableToolBar>();
            foreach (ActiproSoftware.UIStudio.Bar.DockableToolBar toolbar in m_barManager.DockableToolBars)
            {
                if (toolbar is CyDockableToolBar)
                {
                    toolbars.Add(toolbar as CyDockableToolBar);
                }
            }

            toolbars.Sort(DefaultDockedSorter);

            // reset the toolbar/menu edits
            ((CyMenuBar)m_barManager.MenuBar).ResetLayout();
            foreach (CyDockableToolBar toolbar in toolbars)
            {
                toolbar.ResetLayout();

                if (m_globalToolbars.Contains(toolbar))
                    toolbar.CreationStyle = ActiproSoftware.UIStudio.Bar.DockableToolBarCreationStyle.DoNotStoreInBarLayout;
            }
            UpdateVisibilityBasedOnMode(toolbars);

            foreach (CyDockableToolBar toolbar in toolbars)
            {
                toolbar.AutoShowForMode = true;
            }

            // set new base line layout
            m_barManager.SetAsBaselineLayout();
            m_barManager.MenuBar.Reset();
        }

        /// <summary>
        /// With no mode selected, only global toolbars stay active. With a mode selected, a toolbar
        /// is active when that mode is in its Modes list or when it is global. For example, a
        /// non-global toolbar registered only for mode "C" is active while "C" is selected and
        /// inactive in any other mode.
        /// </summary>
        private void UpdateVisibilityBasedOnMode(IEnumerable<CyDockableToolBar> toolbars)
        {
            if (m_barManager.SelectedMode == null)
            {
                foreach (CyDockableToolBar tb in toolbars)
                {
                    tb.Active = m_globalToolbars.Contains(tb);
                }
            }
            else
            {
                foreach (CyDockableToolBar tb in toolbars)
                {
                    tb.Active = tb.Modes.Contains(m_barManager.SelectedMode) || m_globalToolbars.Contains(tb);
                }
            }
        }

        protected virtual void OnMenusAndToolbarsLoaded(EventArgs e)
        {
            NorleNo.Common.Base.CyBasic.RaiseEvent(m_menusAndToolbarsLoaded, this, e);
        }

        /// <summary>
        /// Any exception raised while the stored layout is applied is swallowed, which leaves the
        /// baseline layout in place. Afterwards, toolbars that set ResetCommandLinksOnLoad get
        /// their command links reset whether or not the layout applied.
        /// </summary>
        private void LoadToolBarLayout(XmlDocument doc)
        {
            try
            {
                m_barManager.DifferentialBarLayoutData = doc;
            }
            catch (Exception) { }

            foreach (ActiproSoftware.UIStudio.Bar.DockableToolBar toolbar in m_barManager.DockableToolBars)
            {
                var cyToolbar = toolbar as CyDockableToolBar;
                if(cyToolbar != null && cyToolbar.ResetCommandLinksOnLoad)
                    cyToolbar.Reset();
            }
        }

        /// <summary>
        /// Lazily yields each dock tool window cast to CyToolWindow, for passing to
        /// CyToolWindow.ResetDock.
        /// </summary>
        private IEnumerable<CyToolWindow> AllToolWindows
        {
            get
            {
                foreach (CyToolWindow window in m_dockManager.ToolWindows) { yield return window; }
            }
        }

        /// <summary>
        /// Applies the perspective's tool-window layout from memory, else from settings, else
        /// builds the default arrangement. The default resets every window's dock, closes all
        /// active tool windows and activates the windows requested for this perspective. Missing
        /// keys come from whichever layout was used and are empty in the default case. The closing
        /// UpdateToolWindows(null, mode) shows the current mode's windows in every case.
        /// </summary>
        private void LoadToolWindows(string perspectiveName, out ICyEnumerable<string> missingToolWindowKeys)
        {
            if (m_inMemoryToolWindowLayout.ContainsKey(perspectiveName))
            {
                LoadToolWindowLayout(m_inMemoryToolWindowLayout[perspectiveName], perspectiveName);
                missingToolWindowKeys = pvt_GetMissingToolWindowKeys(m_inMemoryToolWindowLayout[perspectiveName]);
            }
            else
            {
                int index;
                if (FrameworkSettings.DockLayoutKeys != null && FrameworkSettings.DockLayoutValues != null && (index = Array.IndexOf<string>(FrameworkSettings.DockLayoutKeys, perspectiveName)) >= 0)
                {
                    LoadToolWindowLayout(FrameworkSettings.DockLayoutValues[index], perspectiveName);
                    missingToolWindowKeys = pvt_GetMissingToolWindowKeys(FrameworkSettings.DockLayoutValues[index]);
                }
                else
                {
                    // With no layout to place any window, every tool window gets its dock reset,
                    // not only the ones a layout fails to mention.
                    CyToolWindow.ResetDock(AllToolWindows, perspectiveName);
                    m_dockManager.CloseAllActiveToolWindows(true, TabbedMdiWindowCloseReason.ApplicationAction);

                    if (m_toolWindowsByPerspective.ContainsKey(perspectiveName))
                    {
                        foreach (CyToolWindow window in m_toolWindowsByPerspective[perspectiveName])
                        {
                            window.Activate(false);
                        }
                    }
                    missingToolWindowKeys = new CyVector<string>();
                }
            }

            UpdateToolWindows(null, m_barManager.SelectedMode);
        }

        /// <summary>
        /// Before the layout is applied, windows the layout does not mention get their dock reset
        /// for this perspective. Afterwards they are activated if they were requested for this
        /// perspective; windows the layout does name are left to the layout. Exceptions raised
        /// while the layout is applied are swallowed.
        /// </summary>
        private void LoadToolWindowLayout(XmlDocument doc, string perspectiveName)
        {
            CyVector<CyToolWindow> toolWindows = new CyVector<CyToolWindow>(GetUnknownToolWindows(doc));
            CyToolWindow.ResetDock(toolWindows, perspectiveName);
            try
            {
                m_dockManager.ToolWindowLayoutData = doc;
                m_dockManager.ToolWindowLayoutData = doc;
            }
            catch (Exception) { }

            foreach (CyToolWindow window in toolWindows)
            {
                if (m_toolWindowsByPerspective.ContainsKey(perspectiveName) && m_toolWindowsByPerspective[perspectiveName].Contains(window))
                {
                    window.Activate(false);
                }
            }
        }

        /// <summary>
        /// A window counts as unknown when its key does not appear anywhere in the layout's XML
        /// text. The test is a substring search over the raw text, not a lookup of parsed elements.
        /// </summary>
        private IEnumerable<CyToolWindow> GetUnknownToolWindows(XmlDocument doc)
        {
            String xml = doc.InnerXml;
            foreach (CyToolWindow window in m_dockManager.ToolWindows)
            {
                if (false == xml.Contains(window.Key)) { yield return window; }
            }
        }

        /// <summary>
        /// Each key is reported once, even when several ToolWindow elements carry it. Keys of
        /// elements whose parent is Hidden, and keys already registered with the dock manager, are
        /// left out.
        /// </summary>
        private ICyEnumerable<string> pvt_GetMissingToolWindowKeys(XmlDocument doc)
        {
            CyVector<string> retVal = new CyVector<string>();
            
            // look for all toolwindow elements in the document that aren't children of the "Hidden" element (which means they are intentionally hidden).
            XmlNodeList list = doc.GetElementsByTagName("ToolWindow");
            foreach (XmlNode node in list)
            {
                string key = (node.Attributes["Key"]).Value;
                if (node.ParentNode.LocalName != "Hidden" && false == m_dockManager.ToolWindows.Contains(key) && false == retVal.Contains(key))
                {
                    retVal.Add(key);
                }
            }
            return retVal;
        }

        public bool UnknownToolWindowStatePreservationInfoExistsFor(CyUniqueID key)
        {
            return m_dockManager.UnknownToolWindowStatePreservationInfoExistsFor(key.Id);
        }

        /// <summary>
        /// Shows the focused window's own status panels in the context-sensitive part of the status
        /// bar, for tool windows and document windows alike. It then raises WindowFocusChange with
        /// the previous and the new window, and only after that records the new window as previous.
        /// </summary>
        void m_dockManager_WindowFocused(object sender, ActiproSoftware.UIStudio.Dock.TabbedMdiWindowEventArgs e)
        {
            // figure out the status elements
            if (e.TabbedMdiWindow is CyToolWindow)
            {
                CyToolWindow w = e.TabbedMdiWindow as CyToolWindow;
                m_statusBar.ShowInContextSensitiveArea(w.StatusPanels);
            }

            if (e.TabbedMdiWindow is CyDocumentWindow)
            {
                CyDocumentWindow w = e.TabbedMdiWindow as CyDocumentWindow;
                m_statusBar.ShowInContextSensitiveArea(w.StatusPanels);
            }

            OnWindowFocusChange(new CyWindowFocusChangeEventArgs(m_lastFocusedWindow, e.TabbedMdiWindow));
            m_lastFocusedWindow = e.TabbedMdiWindow;
        }

        /// <summary>
        /// Shows the last focused window's status panels again, for example after that window
        /// replaced them. Before the first focus event it does nothing.
        /// </summary>
        public void RefreshContextSensitiveStatusPanels()
        {
            if (m_lastFocusedWindow != null)
            {
                if (m_lastFocusedWindow is CyToolWindow)
                {
                    CyToolWindow w = m_lastFocusedWindow as CyToolWindow;
                    m_statusBar.ShowInContextSensitiveArea(w.StatusPanels);
                }

                if (m_lastFocusedWindow is CyDocumentWindow)
                {
                    CyDocumentWindow w = m_lastFocusedWindow as CyDocumentWindow;
                    m_statusBar.ShowInContextSensitiveArea(w.StatusPanels);
                }
            }
        }

        /// <summary>
        /// Asks the refresh manager to query the file system again each time the main window is
        /// activated.
        /// </summary>
        private void FormActivated(object sender, EventArgs e)
        {
            CyRfrMgr mgr = CyApp.GetCurrentApp().RfrMgr;
            mgr.RaiseEvent(CyRfrMgrAction.FileSystemQuery, null);
        }

        private void FormDeactivate(object sender, EventArgs e)
        {
            OnDeactivate(e);
        }

        /// <summary>
        /// Asserts that no tool window with this key is registered yet, then returns the dock
        /// manager. Trace.Assert reports a failure but lets the call go on, so a duplicate key
        /// still gets the manager back.
        /// </summary>
        internal ActiproSoftware.UIStudio.Dock.DockManager pvt_CanCreateToolWindow(CyUniqueID key)
        {
            Trace.Assert(false == m_dockManager.ToolWindows.Contains(key.Id), "Cannot create CyToolWindow. A CyToolWindow with the key " + key.ToString() + " has already been registered with the framework.");
            return m_dockManager;
        }

        internal ActiproSoftware.UIStudio.Bar.BarManager pvt_GetBarManager()
        {
            return m_barManager;
        }

        internal ActiproSoftware.UIStudio.Dock.DockManager pvt_GetDockManager()
        {
            return m_dockManager;
        }

        public bool pvt_ContainsImageKey(CyUniqueID imageID)
        {
            return m_imagestripsDirectory.Offset.ContainsKey(imageID);
        }

        /// <summary>
        /// Runs the close sequence with an application-exit reason. pvt_Close ignores calls after
        /// its first completed run.
        /// </summary>
        public void pvt_Close()
        {
            pvt_Close(new FormClosedEventArgs(CloseReason.ApplicationExitCall));
        }

        public int pvt_GetOffset(CyUniqueID imageID) { return m_imagestripsDirectory.Offset[imageID]; }

        /// <summary>
        /// Virtual, so a derived class can supply its own status bar. It is called from the base
        /// constructor, so an override runs before the derived class's constructor body.
        /// </summary>
        protected virtual void CreateStatusBar()
        {
            m_statusBar = new CyStatusBar();
            m_form.Controls.Add(m_statusBar);
        }

        /// <summary>
        /// Builds the framework menus into m_fmkMenu, not into the live menu bar: the menu bar
        /// added here starts empty, and ResetMainMenu copies m_fmkMenu into it when a perspective
        /// loads. The Create* calls add File, Edit, View, Tools and Window to m_fmkMenu in that
        /// order, and Help is added last.
        /// </summary>
        protected virtual void CreateCommandRelatedComponents()
        {
            CyMenuBar mainMenu = new CyMenuBar(Resource1.MainMenuText);
            m_barManager.DockableToolBars.Add(mainMenu);
            m_barManager.MenuBar.Active = true;

            m_fmkMenu = new CyMenuBar("Framework Menu");

            //create commands
            CyButtonCommand newFileCmd, openCmd;
            CySaveButtonCmd saveCmd;
            CyButtonCommand saveAllCmd, printCmd, printPreviewCmd;
            CreateFileCommands(out newFileCmd, out openCmd, out saveCmd, out saveAllCmd, out printCmd, out printPreviewCmd);

            CyButtonCommand undoCmd, redoCmd, cutCmd, copyCmd, pasteCmd, deleteCmd;
            CreateEditCommands(out undoCmd, out redoCmd, out cutCmd, out copyCmd, out pasteCmd, out deleteCmd);

            CyUniqueID viewImageID = CreateViewCommands();
            CreateToolCommands();
            CreateWindowCommands(viewImageID);

            CyPopupButtonCommand systemRef = CyPopupButtonCommand.Obtain(this, m_systemRefID, "System Reference");
            systemRef.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink systemLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(systemRef);
            systemLink.BeginAGroup = true;
            CyPopupButtonCommand jpTrans = CyPopupButtonCommand.Obtain(this, JapaneseLanguageId, Resource1.JapaneseLanguageTranslationsCmdText);
            jpTrans.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink jpLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(jpTrans);
            jpLink.BeginAGroup = true;
            CyPopupButtonCommand chTrans = CyPopupButtonCommand.Obtain(this, ChineseLanguageId, Resource1.ChineseLanguageTranslationCmdText);
            chTrans.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink chLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(chTrans);

            CyPopupButtonCommand gccDocs = CyPopupButtonCommand.Obtain(this, GccDocumentationId, Resource1.GccMainHelpCmdTxt);
            gccDocs.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink gccLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(gccDocs);
            gccLink.BeginAGroup = true;
            CyPopupButtonCommand docs = CyPopupButtonCommand.Obtain(this, DocumentationsId, "Docum&entation");
            docs.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink docsLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(docs);
            CyPopupButtonCommand register = CyPopupButtonCommand.Obtain(this, RegisterId, "Re&gister");
            register.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink registerLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(register);
            CyPopupButtonCommand support = CyPopupButtonCommand.Obtain(this, SupportId, Resource1.SupportText);
            support.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink supportLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(support);

            CyPopupButtonCommand help = CyPopupButtonCommand.Obtain(this, HelpId, "&Help");
            help.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink helpLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(help);
            // The Help popup holds Documentation, Register and Support. Its links are copied into
            // DefaultCommandLinks so that a reset of the popup restores them.
            helpLink.CommandLinks.Add(docsLink);
            helpLink.CommandLinks.Add(registerLink);
            helpLink.CommandLinks.Add(supportLink);
            help.DefaultCommandLinks.AddRange(helpLink.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(helpLink);
            // Snapshot of the framework menu taken as its defaults, after all top-level menus have
            // been added.
            m_fmkMenu.DefaultCommandLinks.AddRange(m_fmkMenu.CommandLinks.CloneToArray());

            // create standard toolbar
            CyDockableToolBar standard = new CyDockableToolBar(this, m_standardToolbarID, 1);
            RequestVisible(standard);

            standard.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    newFileCmd.CreateCommandLink(),
                    openCmd.CreateCommandLink(),
                    saveCmd.CreateCommandLink(),
                    saveAllCmd.CreateCommandLink(),
                    printCmd.CreateCommandLink(),
                    printPreviewCmd.CreateCommandLink(),
                    cutCmd.CreateCommandLink(true),
                    copyCmd.CreateCommandLink(),
                    pasteCmd.CreateCommandLink(),
                    deleteCmd.CreateCommandLink(),
                    undoCmd.CreateCommandLink(true),
                    redoCmd.CreateCommandLink()
                }
            );
            standard.DefaultCommandLinks.AddRange(standard.CommandLinks.CloneToArray());
        }

        /// <summary>
        /// Builds the Window menu. The two new-tab-group commands use images 4 and 5 of the View
        /// image strip, which is why CreateViewCommands runs first and passes that strip's ID in.
        /// </summary>
        private void CreateWindowCommands(CyUniqueID viewImageID)
        {
            CyUniqueID mdiImageId = new CyUniqueID(WellaTo.m_name, WellaTo.m_guid, "Document Commands");
            ImageStrips.Add(mdiImageId, Resource1.DocumentImages);

            CyButtonCommand newHoriCmd = CyButtonCommand.Obtain(this, CyCommandIDs.WindowNewHorizontalTabGroup, "New Hori&zontal Tab Group", 4, viewImageID);
            CyButtonCommand newVertCmd = CyButtonCommand.Obtain(this, CyCommandIDs.WindowNewVerticalTabGroup, "New &Vertical Tab Group", 5, viewImageID);
            CyButtonCommand moveNextCmd = CyButtonCommand.Obtain(this, CyCommandIDs.WindowMoveToNextTabGroup, "Move to Ne&xt Tab Group");
            CyButtonCommand movePrevCmd = CyButtonCommand.Obtain(this, CyCommandIDs.WindowMoveToPreviousTabGroup, "Move to &Previous Tab Group");
            CyButtonCommand autoHideCmd = CyButtonCommand.Obtain(this, CyCommandIDs.WindowAutoHideAll, "A&uto Hide All");
            CyButtonCommand closeAllCmd = CyButtonCommand.Obtain(this, CyCommandIDs.WindowCloseAllDocuments, "&Close All Documents", 0, mdiImageId);

            CyButtonCommand resetCmd = CyButtonCommand.Obtain(this, ResetLayoutId, "&Reset Layout");

            CyPopupButtonCommand winCmd = CyPopupButtonCommand.Obtain(this, MenuWindowId, "&Window");
            winCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink winLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(winCmd);
            winLink.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    newHoriCmd.CreateCommandLink(),
                    newVertCmd.CreateCommandLink(),
                    movePrevCmd.CreateCommandLink(),
                    moveNextCmd.CreateCommandLink(),
                    resetCmd.CreateCommandLink(),
                    autoHideCmd.CreateCommandLink(true),
                    closeAllCmd.CreateCommandLink()
                }
            );
            winCmd.DefaultCommandLinks.AddRange(winLink.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(winLink);
        }

        /// <summary>
        /// Builds the Tools menu with Options as its only item. The constructor registers the
        /// Options handler.
        /// </summary>
        private void CreateToolCommands()
        {
            //Tools Menu
            CyButtonCommand optionsCmd = CyButtonCommand.Obtain(this, CyCommandIDs.ToolsOptions, "&Options...");
            optionsCmd.CanCustomizeCreate = false;
            CyPopupButtonCommand toolCmd = CyPopupButtonCommand.Obtain(this, MenuToolsId, "&Tools");
            toolCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink toolLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(toolCmd);
            toolLink.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    optionsCmd.CreateCommandLink(true)
                }
            );
            toolCmd.DefaultCommandLinks.AddRange(toolLink.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(toolLink);

            // end Tools Menu
        }

        /// <summary>
        /// Builds the View menu with Other Windows, the find results menu, zoom in and out, and a
        /// Zoom To submenu. It returns the View image-strip ID for the Window menu to reuse. Zoom
        /// in and zoom out use images 0 and 1 of the zoom strip and get Ctrl+Plus and Ctrl+Minus.
        /// </summary>
        private CyUniqueID CreateViewCommands()
        {
            //View Menu
            CyUniqueID viewImageID = new CyUniqueID(WellaTo.m_name, WellaTo.m_guid, "View Commands");
            ImageStrips.Add(viewImageID, Resource1.ViewImages);

            CyUniqueID zoomImageId = new CyUniqueID(WellaTo.m_name, WellaTo.m_guid, "Zoom Images");
            ImageStrips.Add(zoomImageId, Resource1.ZoomImages);
            CyButtonCommand zoomInCmd = CyButtonCommand.Obtain(this, CyCommandIDs.ViewZoomIn, Resource1.ZoomInCmdText, 0, zoomImageId);
            CyButtonCommand zoomOutCmd = CyButtonCommand.Obtain(this, CyCommandIDs.ViewZoomOut, Resource1.ZoomOutCmdText, 1, zoomImageId);
            zoomInCmd.KeyboardShortcuts.Add(new CyBarKeyBoardShortcut(null, Keys.None, Keys.Oemplus | Keys.Control));
            zoomOutCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.None, Keys.OemMinus | Keys.Control));

            CyPopupButtonCommand viewCmd = CyPopupButtonCommand.Obtain(this, MenuViewId, "&View");
            viewCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink viewLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(viewCmd);
            CyPopupButtonCommand viewWindowsCmd = CyPopupButtonCommand.Obtain(this, MenuOtherWindowsId, "Oth&er Windows");
            viewWindowsCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink viewOtherLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(viewWindowsCmd);
            viewOtherLink.BeginAGroup = true;

            // zoom to
            CyPopupButtonCommand zoomToCmd = CyPopupButtonCommand.Obtain(this, CyCommandIDs.ViewZoomTo, "Zoom &To");
            zoomToCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink zoomToLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(zoomToCmd);
            CreateZoomCommands(zoomToLink, zoomInCmd, zoomOutCmd);
            
            viewLink.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    viewOtherLink,
                    m_findReplaceMgr.CreateFindResultsMenu(),
                    zoomInCmd.CreateCommandLink(true),
                    zoomOutCmd.CreateCommandLink(),
                    zoomToLink
                }
            );
            viewCmd.DefaultCommandLinks.AddRange(viewLink.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(viewLink);
            // end view menu
            return viewImageID;
        }

        /// <summary>
        /// Creates the File commands and the New, Open and File menus, and hands the toolbar's
        /// commands back through out parameters. Save and Save As are fetched with GetCommand
        /// instead of Obtain, so both must already be in the bar manager as CySaveButtonCmd before
        /// this runs.
        /// </summary>
        private void CreateFileCommands(out CyButtonCommand newFileCmd, out CyButtonCommand openCmd, out CySaveButtonCmd saveCmd, out CyButtonCommand saveAllCmd, out CyButtonCommand printCmd, out CyButtonCommand printPreviewCmd)
        {
            newFileCmd = CyButtonCommand.Obtain(this, CyCommandIDs.FileNew, "&New File", 1, m_fileImageID);
            openCmd = CyButtonCommand.Obtain(this, CyCommandIDs.FileOpen, "&Open File", 0, m_fileImageID);
            CyButtonCommand exitCmd = CyButtonCommand.Obtain(this, CyCommandIDs.FileExit, "E&xit");
            saveCmd = GetCommand(CyCommandIDs.FileSave) as CySaveButtonCmd;
            CySaveButtonCmd saveAsCmd = GetCommand(CyCommandIDs.FileSaveAs) as CySaveButtonCmd;
            saveAllCmd = CyButtonCommand.Obtain(this, CyCommandIDs.FileSaveAll, "Save A&ll", 5, m_fileImageID);
            printCmd = CyButtonCommand.Obtain(this, CyCommandIDs.FilePrint, "&Print", 3, m_fileImageID);
            printPreviewCmd = CyButtonCommand.Obtain(this, CyCommandIDs.FilePrintPreview, "Print Pre&view", 7, m_fileImageID);
            CyButtonCommand pageSetupCmd = CyButtonCommand.Obtain(this, CyCommandIDs.PrintPageSetup, "Pa&ge Setup...");

            CyButtonCommand closeCmd = CyButtonCommand.Obtain(this, CyCommandIDs.FileClose, "&Close");

            // Close gets two shortcuts, Ctrl+F4 and Ctrl+W, both for the same command.
            closeCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Control));
            closeCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.W | System.Windows.Forms.Keys.Control));
            saveAsCmd.CanCustomizeCreate = false;
            openCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control));
            saveCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control));
            saveAllCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control));
            printCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control));

            // new menu
            CyPopupButtonCommand newMenuCmd = CyPopupButtonCommand.Obtain(this, MenuNewId, "&New");
            newMenuCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink newMenuLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(newMenuCmd);
            newMenuLink.CommandLinks.Add(newFileCmd.CreateCommandLink("&File..."));
            newMenuCmd.DefaultCommandLinks.AddRange(newMenuLink.CommandLinks.CloneToArray());
            // end new menu

            // open menu
            CyPopupButtonCommand openMenuCmd = CyPopupButtonCommand.Obtain(this, MenuOpenId, "&Open");
            openMenuCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink openMenuLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(openMenuCmd);
            openMenuLink.CommandLinks.Add(openCmd.CreateCommandLink("&File..."));
            openMenuCmd.DefaultCommandLinks.AddRange(openMenuLink.CommandLinks.CloneToArray());
            // end open menu

            // file menu
            CyPopupButtonCommand fileMenuCmd = CyPopupButtonCommand.Obtain(this, MenuFileId, "&File");
            fileMenuCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink fileMenuLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(fileMenuCmd);
            fileMenuLink.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    newMenuLink,
                    openMenuLink,
                    closeCmd.CreateCommandLink(true),
                    saveCmd.CreateCommandLink(true),
                    saveAsCmd.CreateCommandLink(),
                    saveAllCmd.CreateCommandLink(),
                    pageSetupCmd.CreateCommandLink(true),
                    printCmd.CreateCommandLink(false),
                    printPreviewCmd.CreateCommandLink(false),
                    exitCmd.CreateCommandLink(true)
                }
            );
            fileMenuCmd.DefaultCommandLinks.AddRange(fileMenuLink.CommandLinks.CloneToArray());
            // end file menu

            m_fmkMenu.CommandLinks.Add(fileMenuLink);
        }

        /// <summary>
        /// Creates the Edit menu with its Advanced, Outlining and Snippets submenus. Single-key
        /// shortcuts pass Keys.None as the second constructor argument. The others pass a first
        /// chord there, such as Ctrl+E followed by C for Comment Selection.
        /// </summary>
        private void CreateEditCommands(out CyButtonCommand undoCmd, out CyButtonCommand redoCmd, out CyButtonCommand cutCmd, out CyButtonCommand copyCmd, out CyButtonCommand pasteCmd, out CyButtonCommand deleteCmd)
        {
            CyUniqueID editImageID = new CyUniqueID(WellaTo.m_name, WellaTo.m_guid, "Edit Commands");
            ImageStrips.Add(editImageID, Resource1.bar1);

            undoCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditUndo, "&Undo", 4, editImageID);
            redoCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditRedo, "&Redo", 5, editImageID);
            cutCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditCut, "Cu&t", 0, editImageID);
            copyCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditCopy, "&Copy", 1, editImageID);
            pasteCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditPaste, "&Paste", 2, editImageID);
            deleteCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditDelete, "&Delete", 3, editImageID);
            CyButtonCommand selectAllCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditSelectAll, "Select &All");
            CyButtonCommand gotoCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditGoTo, "&Go To");

            CyButtonCommand untabifyCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvUnTabifySelection, "U&nTabify Selected Text");
            CyButtonCommand tabifyCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvTabifySelection, "&Tabify Selected Text");
            CyButtonCommand increaseIndentCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvIncreaseLineIndent, "Inc&rease Line Indent");
            CyButtonCommand decreaseIndentCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvDecreaseLineIndent, "D&ecrease Line Indent");
            CyButtonCommand uppercaseCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvMakeUpperCase, "Make &Uppercase");
            CyButtonCommand lowercaseCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvMakeLowerCase, "Make &Lowercase");
            CyButtonCommand viewWhiteSpaceCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvViewWhiteSpace, "View &White Space");
            CyButtonCommand incrSearchCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvIncrementalSearch, "&Incremental Search");
            CyButtonCommand commentCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvCommentSelection, "&Comment Selection");
            CyButtonCommand uncomentCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvUncommentSelection, "Unc&omment Selection");
            CyButtonCommand insertSnipCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvInsertSnippetID, "&Insert Snippet...");
            CyButtonCommand surroundSnipCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvSurroundSnippetID, "&Surround With...");

            CyButtonCommand toggleOutliningCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditOutToggleOutlining, "T&oggle Outlining Expansion");
            CyButtonCommand toggleAllCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditOutToggleAllOutlining, "Toggle &All Outlining");
            CyButtonCommand starOutliningCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditOutStopOutling, "&Stop Automatic Outlining");
            CyButtonCommand stopOutliningCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditOutStartOutlining, "S&tart Automatic Outlining");

            CyButtonCommand toggleBookMarkCmd = CyButtonCommand.Obtain(this, CyCommandIDs.EditToggleBookmarkId, "To&ggle Bookmark");

            // setup keyboard shortcuts
            undoCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control));
            redoCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.Y | System.Windows.Forms.Keys.Control));
            cutCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control));
            copyCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control));
            pasteCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control));
            deleteCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.Delete));
            selectAllCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Control));
            gotoCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.G | System.Windows.Forms.Keys.Control));

            uppercaseCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.None, Keys.U | Keys.Shift | Keys.Control));
            lowercaseCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.None, Keys.U | Keys.Control));
            viewWhiteSpaceCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.E | Keys.Control, Keys.S));
            incrSearchCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.None, Keys.I | Keys.Control));
            commentCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.E | Keys.Control, Keys.C));
            uncomentCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.E | Keys.Control, Keys.U));
            insertSnipCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.K | Keys.Control, Keys.X));
            surroundSnipCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.K | Keys.Control, Keys.S));

            toggleOutliningCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.M | Keys.Control, Keys.M));
            toggleAllCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.M | Keys.Control, Keys.L));
            starOutliningCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.M | Keys.Control, Keys.P));
            stopOutliningCmd.KeyboardShortcuts.Add(new ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut(null, Keys.M | Keys.Control, Keys.O));
            // end setup keyboard shortcuts

            // edit menu
            CyPopupButtonCommand editMenuCmd = CyPopupButtonCommand.Obtain(this, MenuEditId, "&Edit");
            editMenuCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink editMenuLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(editMenuCmd);

            // advanced menu
            CyPopupButtonCommand advancedCmd = CyPopupButtonCommand.Obtain(this, EditAdvancedId, "Ad&vanced");
            advancedCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink advMenuLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(advancedCmd);
            advMenuLink.BeginAGroup = true;
            // end advanced menu

            // outlining menu
            CyPopupButtonCommand outliningCmd = CyPopupButtonCommand.Obtain(this, EditOutliningId, "&Outlining");
            outliningCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink outliningMenuLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(outliningCmd);
            // intellisense menu
            CyPopupButtonCommand snippetCmd = CyPopupButtonCommand.Obtain(this, EditIntellisenseId, "&Snippets");
            snippetCmd.CanCustomizeCreate = false;
            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink intellisenseMenuLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(snippetCmd);
            // end intellisense menu
            advMenuLink.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    tabifyCmd.CreateCommandLink(),
                    untabifyCmd.CreateCommandLink(),
                    uppercaseCmd.CreateCommandLink(),
                    lowercaseCmd.CreateCommandLink(),
                    viewWhiteSpaceCmd.CreateCommandLink(),
                    incrSearchCmd.CreateCommandLink(),
                    commentCmd.CreateCommandLink(),
                    uncomentCmd.CreateCommandLink(),
                    increaseIndentCmd.CreateCommandLink(),
                    decreaseIndentCmd.CreateCommandLink(),
                    toggleBookMarkCmd.CreateCommandLink()
                }
            );
            outliningMenuLink.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    toggleOutliningCmd.CreateCommandLink(),
                    toggleAllCmd.CreateCommandLink(),
                    starOutliningCmd.CreateCommandLink(),
                    stopOutliningCmd.CreateCommandLink()
                }
            );
            intellisenseMenuLink.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    insertSnipCmd.CreateCommandLink(),
                    surroundSnipCmd.CreateCommandLink()
                }
            );

            editMenuLink.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    undoCmd.CreateCommandLink(),
                    redoCmd.CreateCommandLink(),
                    cutCmd.CreateCommandLink(true),
                    copyCmd.CreateCommandLink(),
                    pasteCmd.CreateCommandLink(),
                    deleteCmd.CreateCommandLink(),
                    selectAllCmd.CreateCommandLink(true),
                    m_findReplaceMgr.CreateFindReplaceMenu(),
                    gotoCmd.CreateCommandLink(),
                    advMenuLink,
                    outliningMenuLink,
                    intellisenseMenuLink
                }
            );
            editMenuCmd.DefaultCommandLinks.AddRange(editMenuLink.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(editMenuLink);
            // end edit menu
        }

        /// <summary>
        /// Fills Zoom To with fixed percentages plus page and selection entries. It also builds the
        /// View toolbar with a zoom combo whose items mirror those choices, followed by zoom in and
        /// zoom out. The toolbar is not passed to RequestVisible, so it is not global.
        /// </summary>
        private void CreateZoomCommands(ActiproSoftware.UIStudio.Bar.BarPopupButtonLink zoomToLink, CyButtonCommand zoomInCmd, CyButtonCommand zoomOutCmd)
        {   
            CyButtonCommand to400 = CyButtonCommand.Obtain(this, ViewZoomTo400, "&400%");
            CyButtonCommand to200 = CyButtonCommand.Obtain(this, ViewZoomTo200, "&200%");
            CyButtonCommand to150 = CyButtonCommand.Obtain(this, ViewZoomTo150, "&150%");
            CyButtonCommand to100 = CyButtonCommand.Obtain(this, ViewZoomTo100, "1&00%");
            CyButtonCommand to75 = CyButtonCommand.Obtain(this, ViewZoomTo75, "&75%");
            CyButtonCommand to50 = CyButtonCommand.Obtain(this, ViewZoomTo50, "&50%");
            CyButtonCommand toPage = CyButtonCommand.Obtain(this, ViewZoomToPage, Resource1.ZoomToPageCmdText);
            CyButtonCommand toSelection = CyButtonCommand.Obtain(this, ViewZoomToSelection, Resource1.ZoomToSelectionCmdText);
            
            to400.CanCustomizeCreate = false;
            to200.CanCustomizeCreate = false;
            to150.CanCustomizeCreate = false;
            to100.CanCustomizeCreate = false;
            to75.CanCustomizeCreate = false;
            to50.CanCustomizeCreate = false;
            toPage.CanCustomizeCreate = false;
            toSelection.CanCustomizeCreate = false;

            zoomToLink.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    to400.CreateCommandLink(),
                    to200.CreateCommandLink(),
                    to150.CreateCommandLink(),
                    to100.CreateCommandLink(),
                    to75.CreateCommandLink(),
                    to50.CreateCommandLink(),
                    toPage.CreateCommandLink(),
                    toSelection.CreateCommandLink()
                }
            );

            CyDockableToolBar viewToolbar = new CyDockableToolBar(this, m_viewToolbarID, 1);
            CyComboBoxCommand zoomCmd = CyComboBoxCommand.Obtain(this, CyCommandIDs.ViewZoom, Resource1.ZoomCmdText);
            zoomCmd.CanCustomizeCreate = false;
            // UpdateZoomOptions later adds or removes the selection entry whenever the enabled
            // state of Zoom To Selection flips.
            zoomCmd.Items.AddRange(new string[] {"400%", "200%", "150%", "100%", "75%", "50%", Resource1.ZoomToPageText, Resource1.ZoomToSelectionText});
            viewToolbar.CommandLinks.AddRange(
                new ActiproSoftware.UIStudio.Bar.BarCommandLink[]
                {
                    zoomCmd.CreateCommandLink(false),
                    zoomInCmd.CreateCommandLink(false),
                    zoomOutCmd.CreateCommandLink(false)
                }
            );

            viewToolbar.DefaultCommandLinks.AddRange(viewToolbar.CommandLinks.CloneToArray());
        }

        /// <summary>
        /// The mode is updated first. ModeChanged handlers and the menu and tool-window swap
        /// therefore run before SelectedWindowChanged and SelectedDocumentChanged are raised.
        /// </summary>
        protected virtual void DockManager_SelectedDocumentChanged(object sender, ActiproSoftware.UIStudio.Dock.TabbedMdiWindowEventArgs e)
        {
            UpdateCurrentMode();
            OnSelectedWindowChanged(e);
            OnSelectedDocumentChanged(new CyDocumentChangedEventArgs(SelectedDocument));
        }

        /// <summary>
        /// The mode comes from the selected document when it is an ICyDocument, and is null
        /// otherwise. The event fires only on a real change: null to "A", "A" to null, or "A" to
        /// "B"; "A" to "A" does nothing. The event args are built before SelectedMode is
        /// overwritten, so they carry the old mode.
        /// </summary>
        public void UpdateCurrentMode()
        {
            String newMode = (m_dockManager.SelectedDocument is Common.Base.ICyDocument) ? (m_dockManager.SelectedDocument as Common.Base.ICyDocument).Mode : null;
            if ((m_barManager.SelectedMode != null && newMode == null) ||
                (m_barManager.SelectedMode == null && newMode != null) ||
                (m_barManager.SelectedMode != null && false == m_barManager.SelectedMode.Equals(newMode)))
            {
                CyModeChangedEventArgs args = new CyModeChangedEventArgs(newMode, m_barManager.SelectedMode);
                m_barManager.SelectedMode = newMode;
                OnModeChanged(args);
            }
        }

        /// <summary>
        /// Returns the suspension token from m_suspendMgr. OnSelectedDocumentChanged routes its
        /// work through the same manager.
        /// </summary>
        internal IDisposable SuspendSelectedDocumentChanged(string source)
        {
            return m_suspendMgr.Suspend(source);
        }
        private readonly CySuspendResumeMethod m_suspendMgr;
        /// <summary>
        /// The title update, the event and the refresh manager's open-editors notice are passed as
        /// one action to CallOrDeferMethod. That is the same manager that
        /// SuspendSelectedDocumentChanged suspends.
        /// </summary>
        protected virtual void OnSelectedDocumentChanged(CyDocumentChangedEventArgs e)
        {
            m_suspendMgr.CallOrDeferMethod(() =>
                {
                    UpdateSelectedDocTitle();
                    NorleNo.Common.Base.CyBasic.RaiseEvent<CyDocumentChangedEventArgs>(m_selectedDocumentChanged, this, e);
                    CyRfrMgr mgr = CyApp.GetCurrentApp().RfrMgr;
                    mgr.RaiseEvent(CyRfrMgrAction.OpenEditors, null);
                }
            );
        }

        protected virtual void OnSelectedWindowChanged(TabbedMdiWindowEventArgs e)
        {
            NorleNo.Common.Base.CyBasic.RaiseEvent<TabbedMdiWindowEventArgs>(m_selectedWindowChanged, this, e);
        }

        /// <summary>
        /// Subscribers hear of the change before menus are merged and tool windows swapped.
        /// </summary>
        protected virtual void OnModeChanged(CyModeChangedEventArgs e)
        {
            NorleNo.Common.Base.CyBasic.RaiseEvent<CyModeChangedEventArgs>(m_modeChanged, this, e);
            UpdateMenuBar(e.OldMode, e.NewMode);
            UpdateToolWindows(e.OldMode, e.NewMode);
        }

        /// <summary>
        /// Swaps mode tool windows. A window listed for both modes is kept. A window listed only
        /// for the old mode is closed unless the user activated it. New-mode windows that were not
        /// kept are made visible. With old {A, B} and new {B, C}: A closes unless user-activated, B
        /// stays, C is activated. A null mode, or one with no list, contributes no windows on its
        /// side.
        /// </summary>
        protected virtual void UpdateToolWindows(string previousMode, string currentMode)
        {
            List<CyToolWindow> remainVisible = new List<CyToolWindow>();
            if (previousMode != null && m_toolWindowsByMode.ContainsKey(previousMode))
            {
                if (currentMode != null && m_toolWindowsByMode.ContainsKey(currentMode))
                {
                    foreach (CyToolWindow window in m_toolWindowsByMode[previousMode])
                    {
                        if (m_toolWindowsByMode[currentMode].Contains(window))
                        {
                            remainVisible.Add(window);
                        }
                        else
                        {
                            if (false == window.UserActivated)
                            {
                                window.Close();
                            }                            
                        }
                    }
                }
                else
                {
                    foreach (CyToolWindow window in m_toolWindowsByMode[previousMode])
                    {
                        if (window.UserActivated == false)
                        {
                            window.Close();
                        }
                    }
                }
            }

            if (currentMode != null && m_toolWindowsByMode.ContainsKey(currentMode))
            {
                foreach (CyToolWindow window in m_toolWindowsByMode[currentMode])
                {
                    if (!remainVisible.Contains(window))
                    {
                        MakeToolWindowVisible(window);
                    }
                }
            }
        }

        /// <summary>
        /// Does the same swap for menus. Menus shared by both modes stay merged, old-only menus are
        /// unmerged with RevertMerge, and new ones are merged. The default links are refreshed only
        /// when the new mode has menus, so moving to a mode without menus leaves the earlier
        /// defaults in place.
        /// </summary>
        protected virtual void UpdateMenuBar(string previousMode, string currentMode)
        {
            List<CyMenuBar> remainVisible = new List<CyMenuBar>();
            if (previousMode != null && m_menubars.ContainsKey(previousMode))
            {
                if (currentMode != null && m_menubars.ContainsKey(currentMode))
                {
                    foreach (CyMenuBar menu in m_menubars[previousMode])
                    {
                        if (m_menubars[currentMode].Contains(menu))
                        {
                            remainVisible.Add(menu);
                        }
                        else
                        {
                            ActiproSoftware.UIStudio.Bar.BarManager.RevertMerge(menu, m_barManager.MenuBar);
                        }
                    }
                }
                else
                {
                    foreach (CyMenuBar menu in m_menubars[previousMode])
                    {
                        ActiproSoftware.UIStudio.Bar.BarManager.RevertMerge(menu, m_barManager.MenuBar);
                    }
                }
            }

            if (currentMode != null && m_menubars.ContainsKey(currentMode))
            {
                foreach (CyMenuBar menu in m_menubars[currentMode])
                {
                    if (!remainVisible.Contains(menu))
                    {
                        ActiproSoftware.UIStudio.Bar.BarManager.Merge(menu, m_barManager.MenuBar, false);
                    }
                }

                m_barManager.MenuBar.DefaultCommandLinks.Clear();
                m_barManager.MenuBar.DefaultCommandLinks.AddRange(m_barManager.MenuBar.CommandLinks.CloneToArray());
            }
        }

        /// <summary>
        /// The welcome help topic is set before subscribers run, so handlers of
        /// ConfigFilePluginsLoaded find the help provider already in place.
        /// </summary>
        protected virtual void OnConfigFilePluginsLoaded(EventArgs e)
        {
            HookupFrameworkDocumentation();
            NorleNo.Common.Base.CyBasic.RaiseEvent(m_configFilePluginsLoaded, this, e);
        }

        protected virtual void OnDeactivate(EventArgs e)
        {
            NorleNo.Common.Base.CyBasic.RaiseEvent(m_deactivate, this, e);
        }

        /// <summary>
        /// The timer stops itself, so one tick arms one pass. ApplicationIdled starts it again
        /// after that pass runs.
        /// </summary>
        private void m_updateCommandsTimer_Tick(object sender, EventArgs e)
        {
            m_updateCommandsTimer.Stop();
            m_updateCommands = true;
            m_ignoreNextIdle = true;
        }

        /// <summary>
        /// Idle subscribers are raised on every idle, even when minimized. The validity pass is
        /// limited: it needs a visible window, a pending m_updateCommands and no pending skip.
        /// After each pass the timer is restarted, so passes are at least one 100 ms tick apart.
        /// </summary>
        // Windows Forms raises Idle for the subscribing thread's loop only; Mono raises it for every
        // loop (the splash screen's too), so idles of other threads are passed over.
        private System.Threading.Thread m_idleThread;

        /// <summary>
        /// Trace: a tick sets both flags. The first idle after the tick only clears
        /// m_ignoreNextIdle. The next idle runs UpdateCommandValidity, clears m_updateCommands and
        /// starts the timer again. Idle subscribers are raised whether or not a pass runs.
        /// </summary>
        protected virtual void ApplicationIdled(object sender, EventArgs e)
        {
            if (System.Threading.Thread.CurrentThread != m_idleThread) return;
            NorleNo.Common.Base.CyBasic.RaiseEvent(m_idle, this, e);
            if (Form != null && Form.WindowState != FormWindowState.Minimized && false == m_ignoreNextIdle && m_updateCommands == true)
            {
                UpdateCommandValidity();
                m_updateCommands = false;
                m_updateCommandsTimer.Stop();
                m_updateCommandsTimer.Start();
            }
            m_ignoreNextIdle = false;
        }

        /// <summary>
        /// Unsubscribes from the static Application events, whose handler lists would otherwise
        /// still reference this object after exit.
        /// </summary>
        protected virtual void ApplicationExited(object sender, EventArgs e)
        {
            Application.Idle -= new EventHandler(ApplicationIdled);
            Application.ApplicationExit -= new EventHandler(ApplicationExited);
        }

        /// <summary>
        /// Runs after the form has closed. The refresh manager is asked to suspend, and this waits
        /// until it has. Then, with ticket distribution suspended, plugins are closed, layouts are
        /// written to settings, the manager is resumed and its clients are unregistered.
        /// PreFormDispose runs last, outside that block.
        /// </summary>
        protected internal virtual void FormClosed(object sender, FormClosedEventArgs e)
        {
            CyRfrMgr mgr = CyApp.GetCurrentApp().RfrMgr;
            mgr.HandShake.RequestSuspend(this);
            mgr.HandShake.WaitUntilSuspendRequestProcessed();

            using (mgr.SuspendDistributeTkts("WellaTo.FormClosed"))
            {
                pvt_Close(e);

                SaveInMemoryLayoutsToSettings();

                mgr.HandShake.RequestResume(this);
                mgr.UnRegisterAllClients();
            }

            PreFormDispose();
        }

        /// <summary>
        /// Writes both layout dictionaries to settings as parallel key and value arrays, matching
        /// the IndexOf lookup used on load. It copies only what Save last stored and does not
        /// capture the on-screen layout itself.
        /// </summary>
        private void SaveInMemoryLayoutsToSettings()
        {
            CyVector<string> keys = new CyVector<string>(m_inMemoryToolWindowLayout.Keys);
            CyVector<XmlDocument> values = new CyVector<XmlDocument>(m_inMemoryToolWindowLayout.Values);

            FrameworkSettings.DockLayoutKeys = keys.ToArray();
            FrameworkSettings.DockLayoutValues = values.ToArray();

            keys = new CyVector<string>(m_inMemoryToolBarLayout.Keys);
            values = new CyVector<XmlDocument>(m_inMemoryToolBarLayout.Values);

            FrameworkSettings.BarLayoutKeys = keys.ToArray();
            FrameworkSettings.BarLayoutValues = values.ToArray();
        }

        /// <summary>
        /// Test hook that does nothing outside a unit-test app. Inside one it saves the current
        /// perspective, copies the layouts into settings and saves the settings.
        /// </summary>
        public void UnitTestForceSaveOfLayoutInfo()
        {
            if (NorleNo.Common.Base.CyApp.Current.IsUnitTest)
            {
                Save(m_perspectiveStack.Peek());
                SaveInMemoryLayoutsToSettings();
                FrameworkSettings.Save();
            }
        }

        /// <summary>
        /// Runs once: m_fmkClosed is set at the end, so later calls return at once. Closed is
        /// raised first, then plugins get Closed in reverse load order. A plugin that throws is
        /// reported, and the remaining plugins still run. Finally the close time is recorded and
        /// the launch data reported.
        /// </summary>
        protected void pvt_Close(FormClosedEventArgs e)
        {
            if (m_fmkClosed)
            {
                return;
            }

            OnClosed(e);
            for (int i = m_pluginsDirectory.Count - 1; i >= 0; i--)
            {
                try
                {
                    m_pluginsDirectory[i].Closed();
                }
                catch (Exception ex)
                {
                    fmk.PluginClosedException(CyApp.GetCurrentApp().MessageManager, m_pluginsDirectory[i].PluginInfo.Name, m_pluginsDirectory[i].PluginInfo.Guid.ToString(), ex.Message);
                    CyApp.CurrentMsgMgr.WriteLine(ex.ToString());
                }
            }

            m_fmkClosed = true;
            m_launchDataReporter.CloseTime = DateTime.UtcNow;
            m_launchDataReporter.ReportCollectedData();
        }

        /// <summary>
        /// Sets IsClosing, lets Closing subscribers cancel, then asks plugins in reverse load
        /// order. The first Deny cancels the close and stops the loop. A plugin that throws is
        /// reported and counts as not denying. If anything cancelled, IsClosing goes back to false,
        /// so it stays true only while the close is still going ahead.
        /// </summary>
        protected internal virtual void FormClosing(object sender, FormClosingEventArgs e)
        {
            IsClosing = true;
            OnClosing(e);
            if (false == e.Cancel)
            {
                for (int i = m_pluginsDirectory.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        if (m_pluginsDirectory[i].Closing() == CyClosingResult.Deny)
                        {
                            e.Cancel = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        fmk.PluginClosingException(CyApp.GetCurrentApp().MessageManager, m_pluginsDirectory[i].PluginInfo.Name, m_pluginsDirectory[i].PluginInfo.Guid.ToString(), ex.Message);
                        CyApp.CurrentMsgMgr.WriteLine(ex.ToString());
                    }
                }
            }
            if (e.Cancel) { IsClosing = false; }
        }

        /// <summary>
        /// Guarded by m_preFormDisposeCalled, because both FormClosed and Dispose call it.
        /// Renderers are disposed explicitly, and the bar and dock handlers are unhooked before
        /// each manager is disposed.
        /// </summary>
        private void PreFormDispose()
        {
            if (!m_preFormDisposeCalled)
            {
                m_preFormDisposeCalled = true;
                m_statusBar.Renderer.Dispose();
                ((CyBarRenderer)m_barManager.Renderer).Dispose();

                m_barManager.CommandClick -= new ActiproSoftware.UIStudio.Bar.BarCommandLinkEventHandler(CommandClicked);
                m_barManager.CommandPopup -= new ActiproSoftware.UIStudio.Bar.BarCommandLinkEventHandler(m_barManager_CommandPopup);
                m_barManager.CustomizeModeChanged -= new EventHandler(m_barManager_CustomizeModeChanged);
                m_barManager.Dispose();

                m_dockManager.DockRenderer.Dispose();
                m_dockManager.TabbedMdiContainerTabStripRenderer.Dispose();
                m_dockManager.ToolWindowContainerTabStripRenderer.Dispose();

                m_dockManager.WindowContextMenu -= new TabbedMdiWindowContextMenuEventHandler(DockManager_WindowContextMenu);
                m_dockManager.SelectedDocumentChanged -= new TabbedMdiWindowEventHandler(DockManager_SelectedDocumentChanged);
                m_dockManager.Dispose();
            }
        }

        /// <summary>
        /// The handler is copied under m_lock and invoked outside it, so subscribers run without
        /// the lock held.
        /// </summary>
        protected virtual void OnClosing(FormClosingEventArgs e)
        {
            FormClosingEventHandler handler;
            lock (m_lock) { handler = m_closing; }
            if (handler != null) { handler(this, e); }
        }

        protected internal virtual void OnClosed(FormClosedEventArgs e)
        {
            FormClosedEventHandler handler;
            lock (m_lock) { handler = m_closed; }
            if (handler != null) { handler(this, e); }
        }

        /// <summary>
        /// Dispatches a clicked command; clicks during GuiProcessing are ignored. Otherwise the
        /// interested handlers are found for the current command target, and e.Handled reports
        /// whether there are any. Of those, entries whose target is valid now and that carry a
        /// handler run in order until one sets Handled. Save, Save All and Save As then raise Saved
        /// whether or not a handler ran.
        /// </summary>
        protected virtual void CommandClicked(object sender, ActiproSoftware.UIStudio.Bar.BarCommandLinkEventArgs e)
        {
            if (GuiProcessing)
                return;

            CyCommandID id = CyCommandID.ObtainID(e.Command.Category, e.Command.Name);
            CyCommandClickedEventArgs evArgs = new CyCommandClickedEventArgs(e.Command, e.CommandLink, m_dockManager.SelectedDocument, id);

            Control focusedItem = GetFocusedItem();
            var intrested = GetIntersetedHandlers(id, focusedItem);
            // e.Handled is set as soon as any handler is interested, even when none ends up
            // running because every target reports invalid.
            e.Handled = intrested.Count > 0;
            m_actiproBugWorkAround_commandHandled = intrested.Count > 0;

            List<CyCommandHandlerData> validHandlers = new List<CyCommandHandlerData>();
            foreach (CyCommandHandlerData data in intrested)
            {
                if (data.Target.IsValid(id) && data.Handler != null)
                {
                    validHandlers.Add(data);
                }
            }

            int i = 0;
            foreach (CyCommandHandlerData data in validHandlers)
            {
                data.Target.Execute(data.Handler, this, evArgs);
                i++;
                if (evArgs.Handled) { break; }
            }
            if (id == CyCommandIDs.FileSave || id == CyCommandIDs.FileSaveAll || id == CyCommandIDs.FileSaveAs)
            {
                OnSaved(EventArgs.Empty);
            }
            // Clearing here makes a right-click target last for one dispatched command.
            m_rightClickedDoc = null;
        }

        protected virtual void OnSaved(EventArgs e)
        {
            UpdateSelectedDocTitle();
            NorleNo.Common.Base.CyBasic.RaiseEvent(m_saved, this, e);
        }

        /// <summary>
        /// Picks the command target: the tab last right-clicked, else the focused tool window, else
        /// the selected document. The result may be null.
        /// </summary>
        private Control GetFocusedItem()
        {
            Control focusedItem = null;
            if (m_rightClickedDoc != null)
            {
                focusedItem = m_rightClickedDoc;
            }
            else if (m_dockManager.FocusedToolWindow != null)
            {
                focusedItem = m_dockManager.FocusedToolWindow;
            }
            else
            {
                focusedItem = m_dockManager.SelectedDocument;
            }
            return focusedItem;
        }

        /// <summary>
        /// Picks which registrations take part for a command. Entries tied to focus count only when
        /// their target is the focused item. Entries not flagged WhenOnlyHandler form the preferred
        /// list, which wins whenever it is non-empty. Otherwise the WhenOnlyHandler entries are
        /// tried in registration order, and the first whose target is valid is returned alone; if
        /// none is valid the result is empty. Example: P (general) plus S1 and S2 (only-handler)
        /// give [P]; S1 invalid and S2 valid give [S2].
        /// </summary>
        protected virtual List<CyCommandHandlerData> GetIntersetedHandlers(CyCommandID id, Control focusedItem) 
        {
            var preferred = new List<CyCommandHandlerData>();
            var serenade = new List<CyCommandHandlerData>();

            if (m_commandHandlers.ContainsKey(id))
            {
                // look for handlers that are only interested when they are focused
                foreach (var handler in m_commandHandlers[id])
                {
                    if (handler.WhenHasFocus)
                    {
                        if (focusedItem != null && object.ReferenceEquals(focusedItem, handler.Target))
                        {
                            if (handler.WhenOnlyHandler)
                            {
                                serenade.Add(handler);
                            }
                            else
                            {
                                preferred.Add(handler);
                            }
                        }
                    }
                    else // add to a general list
                    {
                        if (handler.WhenOnlyHandler)
                        {
                            serenade.Add(handler);
                        }
                        else
                        {
                            preferred.Add(handler);
                        }
                    }
                }
            }

            // if we've found specialized events, use those
            if (preferred.Count > 0)
            {
                return preferred;
            }
            // Stays true when no only-handler target reports valid, and the list is then emptied
            // below.
            bool foundTarget = true;
            
            for (int i = 0; i < serenade.Count; i++)
            {
                var handler = serenade[i];
                if (handler.Target.IsValid(id))
                {
                    foundTarget = false;
                    serenade.Clear(); // clear all other serendae commands
                    serenade.Add(handler);
                    break;
                }
            }

            if (foundTarget)
            {
                serenade.Clear();
            }
            return serenade;
        }

        /// <summary>
        /// Adds the status bar section.
        /// </summary>
        /// <param name="section">The section.</param>
        internal void pvt_RegisterStatusBarSection(ICyStatusBarSection section)
        {
            m_statusBar.RegisterStatusBarSection(section);
        }

        internal void pvt_UnRegisterStatusBarSection(ICyStatusBarSection section)
        {
            m_statusBar.UnregisterStatusBarSection(section);
        }
        
        /// <summary>
        /// Makes the tool window visible.  This is a helper function that contains all the logic for that
        /// </summary>
        /// <param name="window">CyToolWindow</param>
        private static void MakeToolWindowVisible(CyToolWindow window)
        {
            if (false == window.Active)
            {
                window.Activate(false);
            }
        }

        private void m_form_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void m_form_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Opens each dropped file through the document manager, skipping files whose extension is
        /// .cyprj or .cywrk in any letter case. A failure is reported for that file, and the
        /// remaining files are still opened.
        /// </summary>
        private void m_form_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                if (files != null)
                {
                    foreach (string file in files)
                    {
                        string fileType = Path.GetExtension(file);
                        if (
                            false == String.Equals(".cyprj", fileType, StringComparison.OrdinalIgnoreCase)
                            && false == String.Equals(".cywrk", fileType, StringComparison.OrdinalIgnoreCase)
                        )
                        {
                            CyErr err;
                            DocumentManager.OpenFile(file, out err);
                            if (err.IsNotOk)
                            {
                                fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, file, err.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the specified filename is searchable.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Bool.</returns>
        public bool IsSearchableDocument(string fileName)
        {
            return m_masterFactory.IsSearchable(fileName);
        }

        /// <summary>
        /// Gets the find replace doc from factory.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public ICyFindReplaceDoc GetFRDocFromFactory(string fileName)
        {
            return m_masterFactory.CreateFindReplaceProxy(fileName);
        }

        /// <summary>
        /// Raises the command.  This raises a command just as if a user had clicked it on a toolbar,
        /// keyboard shortcut (if the command has one), or ran it as an automated command.
        /// </summary>
        /// <param name="command">ActiproSoftware.UIStudio.Bar.BarCommand</param>
        /// <returns>Bool indicating if the command was successfully performed or not</returns>
        public bool RaiseCommand(ActiproSoftware.UIStudio.Bar.BarCommand command)
        {
            // make sure we test validity before trying to raise the command
            UpdateCommandValidity(command);
            m_actiproBugWorkAround_commandHandled = false;
            m_barManager.RaiseCommand(command);
            var retVal = m_actiproBugWorkAround_commandHandled;
            return retVal;
        }

        /// <summary>
        /// Returns false, and raises nothing, when no command with this ID's full name is
        /// registered.
        /// </summary>
        public bool RaiseCommand(CyCommandID id)
        {
            ActiproSoftware.UIStudio.Bar.BarCommand cmd = this.GetCommand(id);
            if (cmd == null)
            {
                return false;
            }
            return RaiseCommand(cmd);
        }

        /// <summary>
        /// This method returns an IEnumerable containing the keys for all the commands registerd with the WellaTo.
        /// </summary>
        public IEnumerable<CyCommandID> GetCommandIds()
        {
            foreach (ActiproSoftware.UIStudio.Bar.BarCommand command in m_barManager.Commands)
            {
                yield return CyCommandID.ObtainID(command.Category, command.Name);
            }
        }

        /// <summary>
        /// Iterates over a copy of the command collection, so the loop runs over a fixed set of
        /// commands even if the collection changes during the pass. The command target is computed
        /// once for the whole pass.
        /// </summary>
        public virtual void UpdateCommandValidity()
        {
            ActiproSoftware.UIStudio.Bar.BarCommand[] copyCommands = new ActiproSoftware.UIStudio.Bar.BarCommand[m_barManager.Commands.Count];
            m_barManager.Commands.CopyTo(copyCommands, 0);

            Control focusedItem = GetFocusedItem();
            foreach (ActiproSoftware.UIStudio.Bar.BarCommand command in copyCommands)
            {
                UpdateCommandValidity(command, focusedItem);
            }
        }

        public virtual void UpdateCommandValidity(ActiproSoftware.UIStudio.Bar.BarCommand command)
        {
            UpdateCommandValidity(command, GetFocusedItem());
        }

        /// <summary>
        /// A command is enabled when any interested target reports valid, and each entry's
        /// IsCurrentlyValid is stored along the way. During GuiProcessing no target is asked and
        /// the command is disabled. Shortcuts follow the command and are disabled outright when no
        /// handler is interested. The before-and-after comparison feeds UpdateZoomOptions.
        /// </summary>
        protected virtual void UpdateCommandValidity(ActiproSoftware.UIStudio.Bar.BarCommand command, Control focusedItem)
        {
            CyCommandID id = CyCommandID.ObtainID(command.Category, command.Name);
            
            var intrested = GetIntersetedHandlers(id, focusedItem); 
            bool isEnabled = false;
            if (false == this.GuiProcessing)
            {
                foreach (CyCommandHandlerData ent in intrested)
                {
                    // |= does not short-circuit, so every interested target is asked and gets
                    // IsCurrentlyValid set.
                    isEnabled |= ent.IsCurrentlyValid = ent.Target.IsValid(id);
                }
            }

            bool changed = command.Enabled != isEnabled;
            command.Enabled = isEnabled;

            // update zoom options if necessary
            UpdateZoomOptions(id, isEnabled, changed);

            // see if the command is only enabled based on a providing control being focused
            foreach (ActiproSoftware.UIStudio.Bar.BarKeyboardShortcut shortcut in command.KeyboardShortcuts)
            {
                shortcut.Enabled = (intrested.Count == 0) ? false : isEnabled;
            }
        }

        /// <summary>
        /// Only Zoom To Selection matters here. When its enabled state flips, the selection entry
        /// is added to the zoom combo on enable and removed on disable.
        /// </summary>
        private void UpdateZoomOptions(CyCommandID commandID, bool commandEnabled, bool changed)
        {
            if (commandID == WellaTo.ViewZoomToSelection)
            {
                if (changed)
                {
                    CyComboBoxCommand cmd = (CyComboBoxCommand)GetCommand(CyCommandIDs.ViewZoom);
                    if (commandEnabled)
                    {
                        cmd.Items.Add(Resource1.ZoomToSelectionText);
                    }
                    else
                    {
                        cmd.Items.Remove(Resource1.ZoomToSelectionText);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the editor factory.
        /// </summary>
        /// <param name="factory">The factory.</param>
        public void RegisterEditorFactory(ICyEditorFactory factory)
        {
            m_masterFactory.Add(factory);
            m_documentManager.pvt_AddOpenFileFilter(factory.Filter);
            if (factory.ProvidesDefaultFilter)
            {
                m_documentManager.pvt_AddDefaultOpenFilter(factory.Filter);
            }
        }

        public void CloseAllToolWindows()
        {
            m_dockManager.CloseAllActiveToolWindows(false);
        }

        /// <summary>
        /// Makes toolbars global: each is added once to m_globalToolbars and activated at once.
        /// Later baseline resets keep them active in every mode.
        /// </summary>
        public void RequestVisible(params CyDockableToolBar[] toolbars)
        {
            foreach (CyDockableToolBar toolbar in toolbars)
            {
                if (false == m_globalToolbars.Contains(toolbar))
                {
                    m_globalToolbars.Add(toolbar);
                }                
                toolbar.Active = true;
            }
        }

        /// <summary>
        /// Adds a menu that is merged into the main menu for every perspective. It takes effect at
        /// the next ResetMainMenu, that is, at the next perspective load.
        /// </summary>
        public void RequestMenuMerge(CyMenuBar menu)
        {
            if (false == m_globalMenus.Contains(menu))
            {
                m_globalMenus.Add(menu);
            }
        }

        /// <summary>
        /// The perspective's menu list is created on first use, and a repeated menu is ignored. The
        /// change takes effect the next time that perspective loads.
        /// </summary>
        public void RequestMenuMerge(string perspective, CyMenuBar menu)
        {
            if (false == m_perspectiveMenus.ContainsKey(perspective))
            {
                m_perspectiveMenus.Add(perspective, new List<CyMenuBar>());
            }

            if (false == m_perspectiveMenus[perspective].Contains(menu))
            {
                m_perspectiveMenus[perspective].Add(menu);
            }
        }

        /// <summary>
        /// Reloads only when the current perspective is in the list. Nothing is saved first.
        /// </summary>
        public void ReloadPerspectiveIfCurrent(List<string> perspectives)
        {
            if (m_perspectiveStack.Count > 0)
            {
                string tmp = m_perspectiveStack.Peek();
                if (perspectives.Contains(tmp))
                    ReloadCurrentPerspective();
            }
        }

        public void RequestVisible(CyToolWindow window)
        {
            RequestVisibleInPerspective(string.Empty, window);
        }

        public void RemoveVisibleRequest(CyToolWindow window)
        {
            RemoveVisibleRequestInPerspective(string.Empty, window);
        }

        /// <summary>
        /// Does nothing when the perspective has no list.
        /// </summary>
        public void RemoveVisibleRequestInPerspective(String perspectiveName, CyToolWindow window)
        {
            if (m_toolWindowsByPerspective.ContainsKey(perspectiveName))
            {
                m_toolWindowsByPerspective[perspectiveName].Remove(window);
            }
        }

        public void RequestVisibleInPerspective(string perspectiveName, CyToolWindow window)
        {
            if (false == m_toolWindowsByPerspective.ContainsKey(perspectiveName))
            {
                m_toolWindowsByPerspective.Add(perspectiveName, new List<CyToolWindow>());
            }

            if (false == m_toolWindowsByPerspective[perspectiveName].Contains(window))
            {
                m_toolWindowsByPerspective[perspectiveName].Add(window);
            }
        }

        /// <summary>
        /// Unlike the perspective variant, this adds a window to a mode's list without checking
        /// whether it is already there. In a non-graphical app nothing is recorded.
        /// </summary>
        public void RequestVisible(string mode, params CyToolWindow[] windows)
        {
            if (m_isGraphical)
            {
                foreach (CyToolWindow window in windows)
                {
                    if (false == m_toolWindowsByMode.ContainsKey(mode))
                    {
                        m_toolWindowsByMode.Add(mode, new List<CyToolWindow>());
                    }
                    m_toolWindowsByMode[mode].Add(window);
                }
            }
        }

        /// <summary>
        /// Records the mode on each toolbar itself, skipping null toolbars and modes already
        /// present. UpdateVisibilityBasedOnMode reads these lists.
        /// </summary>
        public void RequestVisible(string mode, params CyDockableToolBar[] toolbars)
        {
            if (m_isGraphical)
            {
                foreach (CyDockableToolBar toolbar in toolbars)
                {
                    if (toolbar != null && false == toolbar.Modes.Contains(mode))
                    {
                        toolbar.Modes.Add(mode);
                    }
                }
            }            
        }

        /// <summary>
        /// Appends the menus to the mode's list, creating the list on first use. In a non-graphical
        /// app nothing is recorded.
        /// </summary>
        public void RequestModalMenuMerge(string mode, params CyMenuBar[] menus)
        {
            if (m_isGraphical)
            {
                foreach (CyMenuBar menu in menus)
                {
                    if (false == m_menubars.ContainsKey(mode))
                    {
                        m_menubars.Add(mode, new List<CyMenuBar>());
                    }
                    m_menubars[mode].Add(menu);
                }
            }
        }

        /// <summary>
        /// Creates the monitor on the first call only, starts it on every call and returns the
        /// start result.
        /// </summary>
        public bool StartDataToolQueueMonitor()
        {
            if (m_queueMonitor == null)
            {
                m_queueMonitor = CyDataTool.CreateQueueMonitor();
            }
            return CyDataTool.StartQueueMonitor(m_queueMonitor);
        }

        /// <summary>
        /// Returns false when no monitor has been created yet. Otherwise it passes 10000 to the
        /// monitor's Stop and returns its result.
        /// </summary>
        public bool StopDataToolQueueMonitor()
        {
            return (m_queueMonitor != null) ? m_queueMonitor.Stop(10000) : false;
        }

        /// <summary>
        /// Replaces the plugin directory with the loaded graphical plugins, raises
        /// ConfigFilePluginsLoaded and registers the environment options page. It then creates the
        /// product registration entry and tells automation it is ready. If the command line holds
        /// -.automator followed by a value, that value goes to the automation host: args ["x",
        /// "-.automator", "p1"] give "p1", while a trailing -.automator gives nothing.
        /// </summary>
        public void LoadPlugins()
        {
            m_pluginsDirectory = CyPlugin.LoadGraphicPlugins(this);

            OnConfigFilePluginsLoaded(EventArgs.Empty);
            RegisterOptionsPage(CreateOptionsNode);

            // useful for automator sockets
            IList<String> args = CyApp.GetCurrentApp().CommandLineArgs;
            String automatorPipeName = null;
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] == "-.automator")
                {
                    i++;
                    if (i < args.Count)
                    {
                        automatorPipeName = args[i];
                        break;
                    }
                }
            }

            Guid registrationId = CyApp.UserRegistrationID;
            LanmeFen.CyRegistration.CreateProductEntry(registrationId.ToString(), CyApp.GetCurrentApp().ProductName);
            AutomationHost.AutomationApp.CreatorReadyForAutomation();
            if (automatorPipeName != null)
            {
                AutomationHost.ProcessAutomationArgument(automatorPipeName);
            }
        }

        /// <summary>
        /// Create an option node for this NorleNoFrameowrk.
        /// </summary>
        /// <param name="fwk">The WellaTo the options node is being created for.</param>
        private static CyOptionsTreeNode CreateOptionsNode(WellaTo fwk)
        {
            return new CyOptionsTreeNode(Resource1.Environment, "understanding_norleno/framework/environment_options.htm")
            {
                Nodes = 
                      {
                          new CyOptionsTreeNode(Resource1.General, new CyDocumentOptions(CyApp.AquireSettings<Properties.CyDocumentManagerSettings>()),"understanding_norleno/framework/environment_options.htm")
                      }
            };
        }

        /// <summary>
        /// Activates the first document window whose canonical name equals the argument exactly.
        /// With no match the selection is unchanged.
        /// </summary>
        public void SetSelectedDocument(string canonicalName)
        {
            foreach (ActiproSoftware.UIStudio.Dock.DocumentWindow window in m_dockManager.DocumentWindows)
            {
                ICyDocument doc = window as ICyDocument;
                if (doc != null && canonicalName.Equals(doc.CanonicalName))
                {
                    window.Activate(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Prefers the canonical name and falls back to the short name when the canonical name is
        /// null or empty. Returns null when no ICyDocument window is selected.
        /// </summary>
        public string GetSelectedFileName()
        {
            if (m_dockManager.SelectedDocument is ActiproSoftware.UIStudio.Dock.DocumentWindow && m_dockManager.SelectedDocument is ICyDocument)
            {
                ICyDocument doc = m_dockManager.SelectedDocument as ICyDocument;
                if (!string.IsNullOrEmpty(doc.CanonicalName))
                    return doc.CanonicalName;
                return doc.ShortName;
            }
            return null;
        }

        /// <summary>
        /// Returns a document only when a document window is selected and either that window has
        /// focus or some tabbed window has focus. Returns null otherwise.
        /// </summary>
        public ICyDocument FocusedDocument
        {
            get
            {
                if (m_dockManager.SelectedDocument != null)
                {
                    if (m_dockManager.SelectedDocument.Focused || m_dockManager.FocusedTabbedMdiWindow != null)
                    {
                        if (m_dockManager.SelectedDocument is ICyDocument)
                            return m_dockManager.SelectedDocument as ICyDocument;
                    }
                }
                return null;
            }
        }

        public ICyDocument SelectedDocument
        {
            get
            {
                return m_dockManager.SelectedDocument as ICyDocument;
            }
        }

        public CyToolWindow SelectedToolWindow
        {
            get
            {
                return m_dockManager.FocusedToolWindow as CyToolWindow;
            }
        }

        /// <summary>
        /// Names of the active ICyDocument windows, in ActiveDocuments order. Documents whose
        /// canonical name is null are left out.
        /// </summary>
        public string[] GetOpenFileNames()
        {
            List<string> retVal = new List<string>();
            foreach (ActiproSoftware.UIStudio.Dock.TabbedMdiWindow window in m_dockManager.ActiveDocuments)
            {
                if (window is ActiproSoftware.UIStudio.Dock.DocumentWindow && window is ICyDocument)
                {
                    ICyDocument doc = window as ICyDocument;
                    if (doc.CanonicalName != null)
                    {
                        retVal.Add(doc.CanonicalName);
                    }
                }
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Registers a target without a handler: the target only takes part in enabling the
        /// command, as for popup menus.
        /// </summary>
        public void RegisterCommandHandler(CyCommandID commandId, ICyCommandTarget target)
        {
            RegisterCommandHandler(commandId, target, null, false, false, null);
        }

        public void RegisterCommandHandler(CyCommandID commandId, ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler)
        {
            RegisterCommandHandler(commandId, target, handler, false, false, null);
        }

        public void RegisterCommandHandler(CyCommandID commandId, ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler, bool whenHasFocus)
        {
            RegisterCommandHandler(commandId, target, handler, whenHasFocus, false, null);
        }

        public void RegisterCommandHandler(CyCommandID commandId, ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler, bool whenHasFocus, bool whenOnlyHandler)
        {
            RegisterCommandHandler(commandId, target, handler, whenHasFocus, whenOnlyHandler, null);
        }

        /// <summary>
        /// Registrations are appended, never merged: registering the same target twice makes two
        /// entries, and GetIntersetedHandlers counts both. A null target fails the assertion, which
        /// reports but does not throw, and the entry is still added.
        /// </summary>
        public void RegisterCommandHandler(CyCommandID commandId, ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler, bool whenHasFocus, bool whenOnlyHandler, object commandData)
        {
            Trace.Assert(target != null, "Cannot Register a CommandHandler with the framework with ICyCommandTarget equal to null.");

            CyCommandHandlerData newEntry = new CyCommandHandlerData(target, handler, whenHasFocus, whenOnlyHandler, commandData);
            if (false == m_commandHandlers.ContainsKey(commandId))
            {
                m_commandHandlers.Add(commandId, new List<CyCommandHandlerData>());
            }
            m_commandHandlers[commandId].Add(newEntry);
        }

        /// <summary>
        /// Removes every registration for this command whose target is the same object, compared by
        /// reference. Matches are collected first, because the list cannot be changed while it is
        /// enumerated.
        /// </summary>
        public void UnregisterCommandHandler(CyCommandID commandID, ICyCommandTarget target)
        {
            List<CyCommandHandlerData> remove = new List<CyCommandHandlerData>();
            if (m_commandHandlers.ContainsKey(commandID))
            {
                foreach (CyCommandHandlerData data in m_commandHandlers[commandID])
                {
                    if (object.ReferenceEquals(data.Target, target))
                    {
                        remove.Add(data);
                    }
                }

                foreach (CyCommandHandlerData data in remove)
                {
                    m_commandHandlers[commandID].Remove(data);
                }
                remove.Clear();
            }
        }

        /// <summary>
        /// Returns true when the mode was new and has been added, and false when it was already
        /// present.
        /// </summary>
        public bool RegisterNewMode(string mode)
        {
            if (false == m_barManager.Modes.Contains(mode))
            {
                m_barManager.Modes.Add(mode);
                return true;
            }
            return false;
        }

        public void RegisterFileListViewItem(ICyListViewItem template)
        {
            m_newFileTemplates.Add(template);
        }

        public ICollection<string> GetRegisteredModes()
        {
            return m_barManager.Modes.ToArray();
        }

        /// <summary>
        /// Does what UnregisterCommandHandler does, across all commands. Lists that end up empty
        /// stay in the dictionary.
        /// </summary>
        public void UnregisterAllCommandHandlers(ICyCommandTarget target)
        {
            List<CyCommandHandlerData> remove = new List<CyCommandHandlerData>();
            foreach (KeyValuePair<CyCommandID, List<CyCommandHandlerData>> pair in m_commandHandlers)
            {
                foreach (CyCommandHandlerData data in pair.Value)
                {
                    if (object.ReferenceEquals(data.Target, target))
                    {
                        remove.Add(data);
                    }
                }

                foreach (CyCommandHandlerData data in remove)
                {
                    pair.Value.Remove(data);
                }
                remove.Clear();
            }
        }

        public void RegisterOptionsPage(Func<WellaTo, CyOptionsTreeNode> nodeCreator)
        {
            m_toolsOptionsProviders.Add(nodeCreator);
        }

        public void AddPermanentStatusBarPanel(ActiproSoftware.UIStudio.Bar.StatusBarPanel panel)
        {
            m_statusBar.ShowInPermanentArea(panel);
        }

        public Font StatusBarFont { get { return m_statusBar.Renderer.StatusBarPanelDefaultFont; } }

        /// <summary>
        /// Recursive: every link's command is checked again, and popup links descend into their
        /// children.
        /// </summary>
        public void UpdateCommandLinks(ActiproSoftware.UIStudio.Bar.BarCommandLinkCollection links)
        {
            foreach (ActiproSoftware.UIStudio.Bar.BarCommandLink link in links)
            {
                // update state
                UpdateCommandValidity(link.CommandCore);

                // handle sub menus
                if (link is ActiproSoftware.UIStudio.Bar.IBarPopupCommandLink)
                {
                    UpdateCommandLinks(((ActiproSoftware.UIStudio.Bar.IBarPopupCommandLink)link).CommandLinks);
                }
            }
        }

        /// <summary>
        /// The bar manager keys commands by the ID's FullName.
        /// </summary>
        public ActiproSoftware.UIStudio.Bar.BarCommand GetCommand(CyCommandID id)
        {
            if (m_barManager.Commands.Contains(id.FullName))
            {
                return m_barManager.Commands[id.FullName];
            }
            return null;
        }
         
        /// <summary>
        /// Searches the main menu bar recursively and returns every link whose command's full name
        /// matches. A command placed in several menus yields several links.
        /// </summary>
        public IEnumerable<ActiproSoftware.UIStudio.Bar.BarCommandLink> pvt_GetCommandLinks(CyCommandID id)
        {
            var retVal = new List<ActiproSoftware.UIStudio.Bar.BarCommandLink>();

            if(m_barManager.MenuBar != null)
            {
                foreach(ActiproSoftware.UIStudio.Bar.BarCommandLink link in m_barManager.MenuBar.CommandLinks)
                {
                    if(link.CommandCore.FullName == id.FullName)
                    {
                        retVal.Add(link);
                    }
                    if(link is ActiproSoftware.UIStudio.Bar.BarPopupButtonLink)
                    {
                        retVal.AddRange(GetLinks((ActiproSoftware.UIStudio.Bar.BarPopupButtonLink)link, id));
                    }
                }
            }
            return retVal;
        }

        private IEnumerable<ActiproSoftware.UIStudio.Bar.BarCommandLink> GetLinks(ActiproSoftware.UIStudio.Bar.BarPopupButtonLink popupLink, CyCommandID id)
        {
            var retVal = new List<ActiproSoftware.UIStudio.Bar.BarCommandLink>();
            foreach(ActiproSoftware.UIStudio.Bar.BarCommandLink link in popupLink.CommandLinks)
            {
                if(link.CommandCore.FullName == id.FullName)
                {
                    retVal.Add(link);
                }
                if(link is ActiproSoftware.UIStudio.Bar.BarPopupButtonLink)
                {
                    retVal.AddRange(GetLinks((ActiproSoftware.UIStudio.Bar.BarPopupButtonLink)link, id));
                }
            }
            return retVal;
        }

        private event EventHandler<CyWindowFocusChangeEventArgs> m_windowFocusChange;
        /// <summary>
        /// Occurs when window focus changes.
        /// </summary>
        public event EventHandler<CyWindowFocusChangeEventArgs> WindowFocusChange
        {
            add { lock (m_lock) m_windowFocusChange += value; }
            remove { lock (m_lock) m_windowFocusChange -= value; }
        }

        /// <summary>
        /// Called when window focus changes.
        /// </summary>
        /// <param name="e">The <see cref="T:CyWindowFocusChangeEventArgs"/> instance containing the event data.</param>
        protected virtual void OnWindowFocusChange(CyWindowFocusChangeEventArgs e)
        {
            CyBasic.RaiseEvent<CyWindowFocusChangeEventArgs>(m_windowFocusChange, this, e);
        }

        private void HookupFrameworkDocumentation()
        {
            AddHelp("Welcome.htm");
        }

        protected void AddHelp(string helpTopic)
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app != null)
            {
                m_form.HelpProvider = CyApp.CreateHelpProvider(m_form, helpTopic, null);
            }
        }

        protected virtual void NewFileClicked(object sender, CyCommandClickedEventArgs e)
        {
            using (CyNewFileDialog newFile = new CyNewFileDialog(this))
            {
                foreach (ICyListViewItem file in m_newFileTemplates)
                {
                    newFile.AddFileTemplate(file);
                }
                newFile.ShowDialog();
            }
        }

        /// <summary>
        /// For document and tool-window tabs, the dock manager's own menu is cancelled and the
        /// window's menu is shown instead. The window is recorded as right-clicked first, so the
        /// menu's validity checks and the command that follows target that window rather than the
        /// selected document. Each link is checked again before the menu appears at the mouse.
        /// </summary>
        protected virtual void DockManager_WindowContextMenu(object sender, TabbedMdiWindowContextMenuEventArgs e)
        {
            CyPopupMenu menu = null;
            if (e.TabbedMdiWindow is CyDocumentWindow)
            {
                CyDocumentWindow window = (CyDocumentWindow)e.TabbedMdiWindow;
                m_rightClickedDoc = window;
                e.Cancel = true;
                menu = window.TabContextMenu;
            }
            else if (e.TabbedMdiWindow is CyToolWindow)
            {
                CyToolWindow window = (CyToolWindow)e.TabbedMdiWindow;
                m_rightClickedDoc = window;
                e.Cancel = true;
                menu = window.CreateContextMenu();
            }

            if (menu != null)
            {
                foreach (ActiproSoftware.UIStudio.Bar.BarCommandLink link in menu.CommandLinks)
                {
                    UpdateCommandValidity(link.CommandCore);
                }

                menu.Show(Control.MousePosition);
            }
        }

        protected virtual void MoveToPreviousClicked(object sender, CyCommandClickedEventArgs e)
        {
            var targetedWindow = GetRightClickCommandTarget();
            if (targetedWindow != null)
            {
                targetedWindow.MoveToPreviousTabbedMdiContainer();
            }
        }

        protected virtual void MoveToNextClicked(object sender, CyCommandClickedEventArgs e)
        {
            var targetedWindow = GetRightClickCommandTarget();
            if (targetedWindow != null)
                targetedWindow.MoveToNextTabbedMdiContainer();
        }

        /// <summary>
        /// A document goes through the document manager's close prompt and is closed only if the
        /// prompt confirms. A tool window closes directly, without a prompt.
        /// </summary>
        protected virtual void FileCloseClicked(object sender, CyCommandClickedEventArgs e)
        {
            var targetedWindow = GetRightClickCommandTarget();

            if (targetedWindow != null)
            {
                if (targetedWindow is ICyDocument)
                {
                    var cyDoc = (ICyDocument)targetedWindow;
                    bool shouldClose = m_documentManager.PromptShouldClose(new[] { (ICyLoadedFile)cyDoc });
                    if (shouldClose)
                    {
                        m_documentManager.Close(new[] { (ICyLoadedFile)cyDoc });
                    }
                }
                else if (targetedWindow is ActiproSoftware.UIStudio.Dock.ToolWindow)
                {
                    (targetedWindow as ActiproSoftware.UIStudio.Dock.ToolWindow).Close();
                }
            }
        }

        protected virtual void FileCloseAllButThisClicked(object sender, CyCommandClickedEventArgs e)
        {
            var itemToNotClose = GetRightClickCommandTarget();
            CloseAllExcept(itemToNotClose);
        }

        /// <summary>
        /// The cast requires the document to be a TabbedMdiWindow; any other ICyDocument throws
        /// InvalidCastException.
        /// </summary>
        internal CyErr CloseAllExcept(ICyDocument doc)
        {
            return CloseAllExcept((ActiproSoftware.UIStudio.Dock.TabbedMdiWindow)doc);
        }

        /// <summary>
        /// Closes every open document whose canonical name differs from the target's, after one
        /// prompt for the whole set. When the target is not a document, all documents are included.
        /// After closing through the document manager, any other active document windows except the
        /// target are closed too. Returns CyErr.Ok in every case, including when the prompt
        /// declines.
        /// </summary>
        private CyErr CloseAllExcept(ActiproSoftware.UIStudio.Dock.TabbedMdiWindow itemToNotClose)
        {
            List<ICyLoadedFile> toClose = new List<ICyLoadedFile>();
            ICyDocument[] docs = m_documentManager.GetOpenDocuments();

            ICyDocument curDoc = itemToNotClose as ICyDocument;

            if (curDoc != null)
            {
                foreach (ICyDocument d in docs)
                {
                    if (curDoc.CanonicalName != d.CanonicalName)
                        toClose.Add(d);
                }
            }
            else
            {
                toClose.AddRange(docs);
            }

            if (m_documentManager.PromptShouldClose(toClose))
            {
                m_documentManager.Close(toClose);

                List<ActiproSoftware.UIStudio.Dock.TabbedMdiWindow> closeList = new List<ActiproSoftware.UIStudio.Dock.TabbedMdiWindow>();
                foreach (ActiproSoftware.UIStudio.Dock.TabbedMdiWindow w in m_dockManager.ActiveDocuments)
                {
                    if (w != itemToNotClose)
                    {
                        closeList.Add(w);
                    }
                }

                foreach (ActiproSoftware.UIStudio.Dock.TabbedMdiWindow w in closeList)
                {
                    w.Close(TabbedMdiWindowCloseReason.UserAction);
                }
            }
            return CyErr.Ok;
        }

        protected virtual void FileExitClicked(object sender, CyCommandClickedEventArgs e)
        {
            m_form.Close();
        }

        protected virtual void AutoHideAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            m_dockManager.AutoHideAllToolWindowsDockedInHost();
        }

        protected virtual void HorizontalTabClicked(object sender, CyCommandClickedEventArgs e)
        {
            var targetedWindow = GetRightClickCommandTarget();
            if (targetedWindow != null)
            {
                targetedWindow.MoveToNewHorizontalTabbedMdiContainer();
            }
        }

        protected virtual void VerticalTabClicked(object sender, CyCommandClickedEventArgs e)
        {
            var targetedWindow = GetRightClickCommandTarget();
            if (targetedWindow != null)
            {
                targetedWindow.MoveToNewVerticalTabbedMdiContainer();
            }
        }

        /// <summary>
        /// Returns the right-clicked window if any, else the selected document. Returns null when
        /// neither exists or the dock manager is null.
        /// </summary>
        private TabbedMdiWindow GetRightClickCommandTarget()
        {
            TabbedMdiWindow targetedWindow = m_rightClickedDoc;
            if (targetedWindow == null && m_dockManager != null)
            {
                targetedWindow = m_dockManager.SelectedDocument;
            }
            return targetedWindow;
        }

        /// <summary>
        /// Builds the options dialog from every registered provider, skipping providers that return
        /// null.
        /// </summary>
        protected virtual void OptionsClicked(object sender, CyCommandClickedEventArgs e)
        {
            using (CyOptionsDialog dialog = new CyOptionsDialog())
            {
                CyOptionsTreeNode node;
                foreach (Func<WellaTo, CyOptionsTreeNode> provider in m_toolsOptionsProviders)
                {
                    node = provider(this);
                    if (node != null)
                    {
                        dialog.AddNode(node);
                    }
                }
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Forgets every saved layout, both in memory and in settings, then reloads the current
        /// perspective. The reload falls back to the default toolbars and the default tool-window
        /// placement.
        /// </summary>
        protected virtual void ResetLayoutClicked(object sender, CyCommandClickedEventArgs e)
        {
            m_inMemoryToolWindowLayout.Clear();
            m_inMemoryToolBarLayout.Clear();

            FrameworkSettings.DockLayoutKeys = null;
            FrameworkSettings.DockLayoutValues = null;
            FrameworkSettings.BarLayoutKeys = null;
            FrameworkSettings.BarLayoutValues = null;

            ReloadCurrentPerspective();
        }

        /// <summary>
        /// Execution for this object's own registrations: it calls the handler directly with the
        /// given sender and args.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        /// <summary>
        /// Enable rule for the commands this object registered. Menus, Exit, Options, New File and
        /// Reset Layout are always valid. Close needs a target window, and Close All But This needs
        /// more than one active document plus a target. The tab-group commands ask the target
        /// window whether the matching context-menu item is enabled. Auto Hide All is valid when
        /// any tool window is Docked or ActiveDocked. Any other command is invalid.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            if (commandId == WellaTo.MenuEditId
               || commandId == WellaTo.MenuFileId
               || commandId == WellaTo.MenuNewId
               || commandId == WellaTo.MenuOpenId
               || commandId == WellaTo.MenuOtherWindowsId
               || commandId == WellaTo.MenuToolsId
               || commandId == WellaTo.MenuViewId
               || commandId == WellaTo.MenuWindowId
               || commandId == WellaTo.HelpId || commandId == WellaTo.DocumentationsId || commandId == WellaTo.RegisterId || commandId == WellaTo.SupportId
               || commandId == CyCommandIDs.FileExit
               || commandId == CyCommandIDs.ToolsOptions
               || commandId == CyCommandIDs.FileNew
               || commandId == WellaTo.ResetLayoutId)
            {
                return true;
            }
            else if (commandId == CyCommandIDs.FileClose)
            {
                return (GetRightClickCommandTarget() != null);
            }
            else if (commandId == CyCommandIDs.WindowCloseAllButThis)
            {
                return (m_dockManager.ActiveDocuments.Count > 1 && null != GetRightClickCommandTarget());
            }
            else if (commandId == CyCommandIDs.WindowNewVerticalTabGroup)
            {
                return IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.NewVerticalTabGroup);
            }
            else if (commandId == CyCommandIDs.WindowMoveToNextTabGroup)
            {
                return IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.MoveToNextTabGroup);
            }
            else if (commandId == CyCommandIDs.WindowMoveToPreviousTabGroup)
            {
                return IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.MoveToPrevTabGroup);
            }
            else if (commandId == CyCommandIDs.WindowNewHorizontalTabGroup)
            {
                return IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.NewHorizontalTabGroup);
            }
            else if (commandId == CyCommandIDs.WindowAutoHideAll)
            {
                foreach (ActiproSoftware.UIStudio.Dock.ToolWindow window in m_dockManager.ToolWindows)
                {
                    if (window.State == ToolWindowState.Docked || window.State == ToolWindowState.ActiveDocked)
                    {
                        if (window.State != ToolWindowState.AutoHide)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Enumerates the registered editor factories; both enumerator forms delegate to the master
        /// factory.
        /// </summary>
        public IEnumerator<ICyEditorFactory> GetEnumerator()
        {
            return m_masterFactory.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_masterFactory.GetEnumerator();
        }

        /// <summary>
        /// False when there is no target window.
        /// </summary>
        private bool IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType item)
        {
            TabbedMdiWindow targetedWindow = GetRightClickCommandTarget();
            return (targetedWindow != null) && targetedWindow.IsMenuItemEnabled(item);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With wasUser true, tears down in this order: timer, then renderers and managers through
        /// PreFormDispose, form handlers and the form, the static Application handlers, then every
        /// editor factory. Handler registrations are cleared last. When called from the finalizer
        /// nothing is released.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                CyDockableToolBar.pvt_resetCount();
                m_findReplaceMgr.Dispose();
                m_updateCommandsTimer.Stop();
                m_updateCommandsTimer.Tick -= m_updateCommandsTimer_Tick;
                m_updateCommandsTimer.Dispose();

                PreFormDispose();

                m_form.DragDrop -= m_form_DragDrop;
                m_form.DragEnter -= m_form_DragEnter;
                m_form.DragOver -= m_form_DragOver;

                m_form.FormClosing -= FormClosing;
                m_form.FormClosed -= FormClosed;
                m_form.Resize -= m_form_Resize;
                m_form.Activated -= FormActivated;
                m_form.Deactivate -= FormDeactivate;

                m_form.Dispose();

                Application.Idle -= ApplicationIdled;
                Application.ApplicationExit -= ApplicationExited;

                // cleanup all factories.
                foreach (ICyEditorFactory factory in m_masterFactory) { factory.Dispose(); }

                m_commandHandlers.Clear();
            }
        }

        #endregion

        #region Finalize
        ~WellaTo()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Adds the text to the list for its priority, then rebuilds the title. A text of any other
        /// priority is not stored, but the title is still rebuilt.
        /// </summary>
        internal void pvt_RegisterTitlebarText(NorleNoTitleBarText text)
        {
            switch (text.TextPriority)
            {
                case NorleNoTitleBarText.CyTextPriority.Primary:
                    m_primaryTitlebarText.Add(text);
                    break;
                case NorleNoTitleBarText.CyTextPriority.Secondary:
                    m_secondaryTitlebarText.Add(text);
                    break;
            }
            UpdateTitlebar();
        }

        internal void pvt_UnregisterTitlebarText(NorleNoTitleBarText text)
        {
            switch (text.TextPriority)
            {
                case NorleNoTitleBarText.CyTextPriority.Primary:
                    m_primaryTitlebarText.Remove(text);
                    break;
                case NorleNoTitleBarText.CyTextPriority.Secondary:
                    m_secondaryTitlebarText.Remove(text);
                    break;
            }
            UpdateTitlebar();
        }

        /// <summary>
        /// Builds the title from the most recently registered primary and secondary texts. With
        /// primary "P", app text "App" and secondary " [x.c]" it gives "P - App  [x.c]"; with no
        /// primary it gives "App  [x.c]". Off the UI thread it queues itself again with BeginInvoke
        /// and returns, and in a non-graphical app it does nothing.
        /// </summary>
        private void UpdateTitlebar()
        {
            NorleNo.Common.Base.CyApp app = NorleNo.Common.Base.CyApp.GetCurrentApp();
            if (app.IsGraphical)
            {
                if (app.InvokeRequired)
                {
                    app.BeginInvoke(new MethodInvoker(UpdateTitlebar));
                    return;
                }

                string primaryText = (m_primaryTitlebarText.Count > 0) ? m_primaryTitlebarText[m_primaryTitlebarText.Count - 1].Text : string.Empty;
                string secondaryText = (m_secondaryTitlebarText.Count > 0) ? m_secondaryTitlebarText[m_secondaryTitlebarText.Count - 1].Text : string.Empty;

                string titleText = primaryText != string.Empty ? string.Format("{0} - ", primaryText) : string.Empty;
                titleText += string.Format("{0} {1}", app.AppText, secondaryText);
                this.Form.Text = titleText;
            }
        }

        /// <summary>
        /// Disposes the previous selected-document title text, then creates a new secondary one.
        /// The text is " [path]" with the canonical name shortened by CyPathUtil.ShortenPath with
        /// 75, else " [short name]", or no added text when nothing is selected.
        /// </summary>
        internal void UpdateSelectedDocTitle()
        {
            if (m_titleText != null && !m_titleText.IsDisposed) { m_titleText.Dispose(); }
            string add = string.Empty;
            ICyDocument doc = this.SelectedDocument;
            if (doc != null)
            {
                if (!string.IsNullOrEmpty(doc.CanonicalName))
                {
                    add = " [" + NorleNo.Common.Base.CyPathUtil.ShortenPath(doc.CanonicalName, 75) + "]";
                }
                else
                {
                    add = " [" + doc.ShortName + "]";
                }
            }
            m_titleText = new NorleNoTitleBarText(this, add, NorleNoTitleBarText.CyTextPriority.Secondary);
        }

        /// <summary>
        /// Walks a menu path down from the menu bar: idPath [File, New] finds the File link, then
        /// the New link inside its popup. Returns null when the first ID is not on the menu bar, or
        /// when any later step is missing or lands on a link that is not a popup.
        /// </summary>
        public ActiproSoftware.UIStudio.Bar.BarCommandLink GetMenuLink(List<CyCommandID> idPath)
        {
            ActiproSoftware.UIStudio.Bar.BarCommandLink retVal = null;
            int i = 0;
            if (m_barManager.MenuBar.CommandLinks.Contains(idPath[i].FullName))
            {
                retVal = m_barManager.MenuBar.CommandLinks[idPath[i].FullName];
                i++;
                for (; i < idPath.Count; i++)
                {
                    ActiproSoftware.UIStudio.Bar.BarPopupButtonLink popLink = retVal as ActiproSoftware.UIStudio.Bar.BarPopupButtonLink;
                    if (popLink == null || false == popLink.CommandLinks.Contains(idPath[i].FullName))
                    {
                        return null;
                    }
                    retVal = popLink.CommandLinks[idPath[i].FullName];
                }
            }
            return retVal;
        }

        /// <summary>
        /// Seeds the dialog with the current color unless it is empty, and with the saved custom
        /// colors if there are any. On OK the custom colors are saved back and the color is
        /// returned; otherwise an error result is returned.
        /// </summary>
        public CyRsltOrErr<Color> PromptForCustomColor(IWin32Window owner, Color currentColor)
        {
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.AllowFullOpen = true;
                dialog.FullOpen = true;
                if (!currentColor.IsEmpty)
                {
                    dialog.Color = currentColor;
                }

                if (FrameworkSettings.CustomColors != null)
                {
                    dialog.CustomColors = FrameworkSettings.CustomColors;
                }

                if (dialog.ShowDialog(owner ?? m_form) == DialogResult.OK)
                {
                    FrameworkSettings.CustomColors = dialog.CustomColors;
                    return new CyRsltOrErr<Color>(dialog.Color);
                }
                return new CyRsltOrErr<Color>(new CyErr("User canceled."));
            }
        }

        public void SetAchievementSupporter(ICyAchievementSupport achievement)
        {
            ZalroVio.SuppressUnused(achievement);
        }

        public static bool LogAchievement(CyAchievement ac)
        {
            ZalroVio.SuppressUnused(ac);
            return false;
        }
    }
}
