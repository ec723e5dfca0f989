/*
 * Keeps the project manager's shared state: one registered fitter per hardware architecture, the
 * image and used-component providers, the current workspace, and the visibility of workspace-level
 * build commands. Assigning the current workspace moves its two event subscriptions from the old
 * workspace to the new one and then raises workspace-changed and project-changed notifications, in
 * that order. The focused projects come from the selected document when any project contains it,
 * and otherwise from the explorer selection. The constructor registers tree-item controllers, but
 * only in graphical or unit-test runs, and it registers a plain text file item template. A
 * component counts as installed when some project library holds a master whose version is at least
 * the requested one, where a one-line patch file's version outranks the version parsed from the
 * component name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Framework.Properties;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        #region Wizard Extensions
        internal const String InstalledComponentProjectPrefix = "Downloads ( ";
        private const String InstalledComponentProjectSuffix = ")";

        #endregion

        #region Constants and Fields
        /// <summary>
        /// Several indices repeat (0 serves new project, explorer view, close workspace and
        /// others), so each value only means something against the image list it is used with.
        /// </summary>
        private const int NewPrjImageIndex = 0;
        private const int OpenPrjImageIndex = 2;
        private const int AddNewItemImageIndex = 4;
        private const int AddExistingItemImageIndex = 5;
        private const int ViewWkspExpImageIndex = 0;
        private const int CloseWrkspcImg = 0;
        private const int AddCmpItemImg = 1;
        private const int ImportCmpItemImg = 2;
        private const int ShowAllFilesImg = 3;
        private const int PropertiesImg = 4;
        private const int NewFolderImg = 5;
        private const int BuildPrjImg = 3;
        private const int BuildWrkspcImg = 0;
        private const int CompileFileImg = 6;
        private const int GenerateAppImg = 8;
        private const int CancelBuildImg = 7;
        private const int CleanPrjImg = 4;
        private const int CleanWrkspcImg = 1;
        private const int RebuildPrjImg = 5;
        private const int m_rebuildWrkspcImg = 2;
        private const int m_generateDatasheetImg = 0;
        private const int m_buildPrjCustomizerImg = 0;
        private const int m_buildWrkspcCustomizerImg = 1;
        private const int m_buildAndAttachCustomizerImg = 2;
        public const String PreBeta5BuildVersionPretty = "1.0_Beta_4.0";
        public const String DatasheetFormatFlag = "-datasheetformat";
        /// <summary>
        /// The ENTRIES group is greedy and runs to the last closing brace, and PATH takes
        /// everything after it. For example "${REGISTRY:a}\bin" gives ENTRIES "a" and PATH "\bin".
        /// </summary>
        private const string RegistryMacroRegExString = @"\$\{REGISTRY:(?<ENTRIES>.*)\}(?<PATH>.*)";

        private CyUniqueID m_buildImageId;
        private CyUniqueID m_viewDatasheetImageId;
        private CyUniqueID m_cancelDatasheetImageId;
        private BarPopupButtonLink m_buildLink;
        private CyPrjButtonCommand m_buildPrjCmd;
        private CyPrjButtonCommand m_cleanPrjCmd;
        private CyPrjButtonCommand m_rebuildPrjCmd;
        private CyPrjButtonCommand m_openDWRCmd;
        private CyPrjButtonCommand m_updateComponentCmd;
        private CyButtonCommand m_buildPrjCtxCmd;
        private CyButtonCommand m_cleanPrjCtxCmd;
        private CyButtonCommand m_rebuildPrjCtxCmd;
        private CyButtonCommand m_openDWRCtxCmd;
        private CyButtonCommand m_buildWrkspcCmd;
        private CyButtonCommand m_cleanWrkspcCmd;
        private CyButtonCommand m_rebuildWrkspcCmd;
        private CyButtonCommand m_cancelBuildCmd;
        private CyButtonCommand m_compileFile;
        private CyButtonCommand m_genAppCmd;
        private CyButtonCommand m_genDatasheetCmd;
        private CyPrjButtonCommand m_buildPrjCustomizerCmd;
        private CyButtonCommand m_buildWrkspcCustomizerCmd;
        private CyButtonCommand m_buildAttachPrjCustomizerCmd;
        private CyButtonCommand m_ideExportContextMenuCmd;
        private readonly List<string> m_itemsToDeferredOpen;
        private bool m_loadingWorkspace;
        private ICySchematicImageProvider m_schematicImageProvider;
        private NorleNo.Common.ProjMgmt.Model.ICyGetUsedComponentNames m_usedComponentNamesProvider;
        private ICyPinImageProvider m_pinImageProvider;
        private CyComponentItemListViewItem m_textFile;
        private CyPrjMgmtWrkspc m_pvt_currentWrkspc;
        private CyBuildStsMsgWriter m_buildStsMsgWriter;
        private CyMenuBar m_menu;
        private CyCommandID m_buildSplitID;
        private bool m_devSelAvailable;
        private readonly List<ICyItemListViewItem> m_itemTemplates;
        private CyOutputWindowPane m_buildLogWindow;
        private CyPrjMgmtSettings m_settings;
        private List<string> m_systemDeps;
        private NorleNoTitleBarText m_titlebarText;
        private readonly string m_datapathExecutablePath;
        private readonly bool m_datapathExecutableExists;
        /// <summary>
        /// Public delegate field that the constructor never sets, so it stays null until code
        /// outside this class assigns it.
        /// </summary>
        public Func<CyPrjMgmtProjectPrivoNoExe, CyRsltOrErr<DralaLixProjectVariation>> GetElaboratedProjectVariation;
        /// <summary>
        /// Static, so one generator is shared by every instance of the manager.
        /// </summary>
        private static NordaVexGenGenerator m_dsGen;

        /// <summary>
        /// Guards the LoadingWorkspace setter. The getter reads the flag without taking this lock.
        /// </summary>
        private readonly object m_wrkspcLock = new object();
        private readonly object m_lock = new object();
        /// <summary>
        /// Holds at most one fitter per architecture. Register and unregister change it without any
        /// locking.
        /// </summary>
        private Dictionary<ICyDcHardwareArchitecture, NorleNo.Common.ProjMgmt.Model.IEvreRen> m_fitters =
            new Dictionary<ICyDcHardwareArchitecture, NorleNo.Common.ProjMgmt.Model.IEvreRen>();
        /// <summary>
        /// All three IDs share the recent-projects group and differ only in their second part: the
        /// group itself, its list, and its open command.
        /// </summary>
        private readonly CyCommandID m_recentProjectsCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.RecentProjects, CyPrjMgmtResource.RecentProjects);
        private readonly CyCommandID m_recentProjectsListCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.RecentProjects, "List");
        private readonly CyCommandID m_openRecentProjectsCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.RecentProjects, "Open");
        private readonly object BuildErrorAgent = new object();
        /// <summary>
        /// Creator keys are compared ordinally and ignoring case, so keys that differ only in
        /// letter case share one entry.
        /// </summary>
        private readonly CyDictionary<string, CreatePrjMgmtFileDelegate> m_prjMgmtFileCreators =
            new CyDictionary<string, CreatePrjMgmtFileDelegate>(CyStringComparer.OrdinalIgnoreCase);
        #endregion

        #region ProjMgr Methods
        public bool LoadingWorkspace
        {
            get
            {
                return m_loadingWorkspace;
            }
            set
            {
                lock (m_wrkspcLock)
                {
                    m_loadingWorkspace = value;
                }
            }
        }

        private bool ClosingWorkspace { get; set; }

        /// <summary>
        /// Looks the fitter up through the device's die architecture. If none is registered,
        /// TryGetValue leaves null, so callers get null rather than an exception. A null device
        /// throws before the lookup.
        /// </summary>
        internal NorleNo.Common.ProjMgmt.Model.IEvreRen GetFitter(ICyDcDevice device)
        {
            NorleNo.Common.ProjMgmt.Model.IEvreRen fitter;
            m_fitters.TryGetValue(device.HardwareDie.HardwareArchitecture, out fitter);
            return fitter;
        }

        /// <summary>
        /// Register a IEvreRen implementation for device
        /// </summary>
        public void RegisterFitter(ICyDcHardwareArchitecture arch, NorleNo.Common.ProjMgmt.Model.IEvreRen fitter)
        {
            // The indexer assignment replaces an earlier fitter for the same architecture instead
            // of throwing, as Add would.
            m_fitters[arch] = fitter;
        }


        public void UnRegisterFitter(ICyDcHardwareArchitecture container)
        {
            // Dictionary.Remove just returns false for an architecture that was never registered,
            // so unregistering twice is harmless.
            m_fitters.Remove(container);
        }


        /// <summary>
        /// Each Register call overwrites the previous provider, and the matching getter returns
        /// null until something registers one.
        /// </summary>
        public void RegisterSchematicImageProvider(ICySchematicImageProvider prov)
        {
            m_schematicImageProvider = prov;
        }

        public void RegisterUsedComponentProvider(NorleNo.Common.ProjMgmt.Model.ICyGetUsedComponentNames prov)
        {
            m_usedComponentNamesProvider = prov;
        }

        public ICySchematicImageProvider pvt_GetSchematicImageProvider()
        {
            return m_schematicImageProvider;
        }

        public void RegisterPinImageProvider(ICyPinImageProvider prov)
        {
            m_pinImageProvider = prov;
        }

        public ICyPinImageProvider pvt_GetPinImageProvider()
        {
            return m_pinImageProvider;
        }
        #endregion

        #region ICyPlugin Members
        public CyBuildManager BuildMgr { get; private set; }
        public static CyAutoPmTplType ItemTemplateType { get; private set; }
        /// <summary>
        /// Checks the command line on every access instead of caching the result.
        /// </summary>
        private static bool IgnoreUnloadableSystemDeps
        {
            get
            {
                return CyApp.GetCurrentApp().ContainsCommandLineArg("-ignoreDepsWarning");
            }
        }
        public bool IsArchiving { get; private set; }
        internal WellaTo DesignerFramework { get; private set; }
        private List<ICyComponentItemListViewItem> m_componentItemTemplates;

        /// <summary>
        /// Acquires the settings object on first access and returns that cached instance from then
        /// on. PrjMgmtSettings itself acquires again each time it is read.
        /// </summary>
        public CyPrjMgmtSettings Settings
        {
            get
            {
                return m_settings ?? (m_settings = PrjMgmtSettings);
            }
        }

        public ICySheetTemplateHelper SheetTemplateHelper
        {
            get;
            set;
        }

        public CyPrjMgmtWrkspc CurrentWrkspc
        {
            get
            {
                return m_pvt_currentWrkspc;
            }
            // Unsubscribing from the old workspace first keeps it from raising events into this
            // manager after it is replaced. Both notifications fire on every assignment, including
            // null or the same workspace, with the old and new current projects captured around
            // the swap.
            private set
            {
                CyPrjMgmtProject oldPrj = null;
                CyPrjMgmtProject newPrj = null;
                if (null != m_pvt_currentWrkspc)
                {
                    oldPrj = m_pvt_currentWrkspc.CurrentProject;
                    m_pvt_currentWrkspc.EventCurrentProjectChanged -= m_pvt_currentWrkspc_EventCurrentProjectChanged;
                    m_pvt_currentWrkspc.SubStructureModified -= m_pvt_currentWrkspc_SubStructureModified;
                }
                m_pvt_currentWrkspc = value;
                if (null != m_pvt_currentWrkspc)
                {
                    newPrj = m_pvt_currentWrkspc.CurrentProject;
                    m_pvt_currentWrkspc.EventCurrentProjectChanged += m_pvt_currentWrkspc_EventCurrentProjectChanged;
                    m_pvt_currentWrkspc.SubStructureModified += m_pvt_currentWrkspc_SubStructureModified;
                }
                OnCurrentWorkspaceChanged(EventArgs.Empty);
                OnCurrentProjectChanged(new CyPrjMgmtWrkspcCurPrjChangeEventArgs(oldPrj, newPrj));
            }
        }

        public CyExplorerWindow ExplorerWindow
        {
            get;
            private set;
        }

        /// <summary>
        /// A document shared by several projects yields all of them. The explorer selection is used
        /// only when no project contains the selected document. The list is empty when no workspace
        /// is open.
        /// </summary>
        public List<CyPrjMgmtProject> GetFocusedProjects()
        {
            List<CyPrjMgmtProject> prjs = new List<CyPrjMgmtProject>();
            if (null != CurrentWrkspc)
            {
                if (DesignerFramework.SelectedDocument != null
                    && false == string.IsNullOrEmpty(DesignerFramework.SelectedDocument.CanonicalName))
                {
                    string file = DesignerFramework.SelectedDocument.CanonicalName;
                    foreach (CyPrjMgmtProject prj in CurrentWrkspc.AllProjects)
                    {
                        if (prj.Contains(file))
                        {
                            prjs.Add(prj);
                        }
                    }
                }
                // Also covers a selected document with no canonical name, which skips the
                // containment search entirely.
                if (0 == prjs.Count && null != FocusedProjectInWkspExp)
                {
                    prjs.Add(FocusedProjectInWkspExp);
                }
            }
            return prjs;
        }
        /// <summary>
        /// Null when no workspace is open. Otherwise this is whatever the explorer reports as the
        /// selected project.
        /// </summary>
        public CyPrjMgmtProject FocusedProjectInWkspExp
        {
            get
            {
                CyPrjMgmtProject prj = null;
                if (null != CurrentWrkspc)
                {
                    prj = ExplorerWindow.GetSelected<CyPrjMgmtProject>();
                }
                return prj;               
            }
        }

        public CyStsMsgNoticeSet NoticeSet { get; private set; }
        public CyStsMsgNoticeSet BuildNoticeSet { get; private set; }

        public IGarneZaProvider DebuggerProvider { get; set; }
        internal CyOutputToolWindow OutputWindow { get; private set; }
        /// <summary>
        /// Fetched from the current app on every access, so it follows whichever app instance is
        /// current.
        /// </summary>
        static CyRfrMgr RfrMgr { get { return CyApp.GetCurrentApp().RfrMgr; } }

        public bool EnableCustomizerBuild { get; set; }
        public bool WarnedCustomizerBuildSlow { get; set; }
        #endregion

        private static CyPrjMgmtSettings PrjMgmtSettings
        {
            get
            {
                return CyApp.AquireSettings<CyPrjMgmtSettings>();
            }
        }

        private static CyDocumentManagerSettings DocumentManagerSettings
        {
            get
            {
                return CyApp.AquireSettings<CyDocumentManagerSettings>();
            }
        }

        internal CyExamplePrjMgr ExamplePrjMgr { get; private set; }

        public bool DisableCustomizerSecurityChecks { get; set; }

        /// <summary>
        /// Workspace commands show when there are two or more projects, or exactly one project with
        /// no active project. For example: 2 projects gives visible, 1 project with an active
        /// project gives hidden, and 0 projects or no workspace gives hidden.
        /// </summary>
        private void UpdateBuildAllCmdLinksVisibility()
        {
            bool visible = null != CurrentWrkspc && (1 < CurrentWrkspc.ProjectCount || (1 == CurrentWrkspc.ProjectCount && null == GetActiveProject()));
            _updateBuildCmdLinkVisibility(BuildWrkspcCmdId, visible);
            _updateBuildCmdLinkVisibility(CleanWrkspcCmdId, visible);
            _updateBuildCmdLinkVisibility(RebuildWrkspcCmdId, visible);
            // The build toolbar may be absent, and the split link is found by its full command
            // name, so either lookup can fail without harm.
            DockableToolBar bar = DesignerFramework.ToolBars[BuildToolbarID.Id];
            if (null != bar)
            {
                int buildIdx = bar.CommandLinks.IndexOf(m_buildSplitID.FullName, false);
                if (0 <= buildIdx)
                {
                    // Each workspace command inside the split is paired with its project-level
                    // counterpart, which is used as the fallback when the workspace command is
                    // hidden.
                    CyAutoUpdatingSplitLink buildLnk = (CyAutoUpdatingSplitLink)bar.CommandLinks[buildIdx];
                    _updateBuildToolbarCmdLinkVisibility(buildLnk, BuildWrkspcCmdId, BuildPrjCmdId, visible);
                    _updateBuildToolbarCmdLinkVisibility(buildLnk, CleanWrkspcCmdId, CleanPrjCmdId, visible);
                    _updateBuildToolbarCmdLinkVisibility(buildLnk, RebuildWrkspcCmdId, RebuildPrjCmdId, visible);
                }
            }
        }

        /// <summary>
        /// Sets one command's visibility inside the build split button. If that command was the
        /// split's current face and just became hidden, the face moves to the alternate command, or
        /// else to the first visible command. If nothing is visible, the face stays unchanged.
        /// </summary>
        private void _updateBuildToolbarCmdLinkVisibility(CyAutoUpdatingSplitLink buildSplitLink,
            CyCommandID id, CyCommandID alternateId, bool visible)
        {
            int idx = buildSplitLink.CommandLinks.IndexOf(id.FullName, false);
            if (0 <= idx)
            {
                BarCommandLink lnk = buildSplitLink.CommandLinks[idx];
                lnk.Visible = visible;
                if (null != CurrentWrkspc)
                {
                    CyCommandID cmdId = buildSplitLink.GetCurrentCmdId();
                    if (cmdId == id && false == visible)
                    {
                        // the currently defined top-level command for the "build" split link
                        // just happens to be the command who just went from visible -> invisible
                        // must force the split link toolbar to display something else
                        // must force it, because for some reason, toolbars do not repaint when a view reloads...
                        int prefIdx = buildSplitLink.CommandLinks.IndexOf(alternateId.FullName, true);
                        if (0 <= prefIdx)
                        {
                            // if we have a preferred command to show, set it
                            buildSplitLink.SetLink(buildSplitLink.CommandLinks[prefIdx]);
                        }
                        else
                        {
                            // otherwise, just choose from the first visible command
                            for (int i = 0; i < buildSplitLink.CommandLinks.Count; ++i)
                            {
                                if (buildSplitLink.CommandLinks[i].Visible)
                                {
                                    buildSplitLink.SetLink(buildSplitLink.CommandLinks[i]);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void _updateBuildCmdLinkVisibility(CyCommandID id, bool visible)
        {
            // The menu path is the build menu followed by the command, so GetMenuLink can resolve
            // the item under that menu. A missing item is simply skipped.
            List<CyCommandID> buildCmdIds = new List<CyCommandID>(new CyCommandID[]
                {
                    m_menuBuildId, id
                });
            BarCommandLink cmdLnk = DesignerFramework.GetMenuLink(buildCmdIds);
            if (null != cmdLnk)
            {
                cmdLnk.Visible = visible;
            }
        }

        /// <summary>
        /// Tree-item controllers are registered only for graphical or unit-test apps, so other runs
        /// get none. Unit tests also start with customizer security checks disabled.
        /// </summary>
        public CyPrjMgr()
        {
            pvt_AutoArchiveSupportedOverride = false;
            PluginInfo = new CyPluginInfo(GetType(), m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                CyPrjMgmtResource.PrjMgmtPluginName, "Galdenia Semiconductor", CyPrjMgmtResource.PrjMgmtPluginDesc);
            m_itemTemplates = new List<ICyItemListViewItem>();
            CyApp app = CyApp.GetCurrentApp();
            if (app.IsGraphical || app.IsUnitTest)
            {
                CyCtrlr.AddController(typeof(CyPrjMgmtComponent), CyCtrlrComponent.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtFile), CyCtrlrFile.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtNameRestrictedFile), CyCtrlrNameRestrictedFile.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtFileGenerated), CyCtrlrFileGenerated.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtFolder), CyCtrlrFolder.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtMCUFolder), CyCtrlrFolder.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtFolderGenerated), CyCtrlrFolderGenerated.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtPhyFolder), CyCtrlrPhyFolder.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtCustomizerPhyFolder), CyCtrlrCustomizerPhyFolder.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtCustomizerPhySubFolder), CyCtrlrCustomizerPhySubFolder.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtProjectPrivoNoExe), CyCtrlrProjectPrivoNoExe.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtProjectPrivoNoLib), CyCtrlrProjectPrivoNoLib.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtProjectUnloaded), CyCtrlrProjectUnloaded.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtWrkspc), CyCtrlrWorkSpace.Instance);
                CyCtrlr.AddController(typeof(CyPrjMgmtWrkspcFolder), CyCtrlrWrkSpcFolder.Instance);
            }
            DisableCustomizerSecurityChecks = app.IsUnitTest;
            IsArchiving = false;
            BuildMgr = new CyBuildManager();
            DebuggerProvider = null;
            EnableCustomizerBuild = true;
            WarnedCustomizerBuildSlow = false;
            m_itemsToDeferredOpen = new List<string>();
            // The tool's path is under the install location's bin folder. Its existence is checked
            // once here, so a tool installed later is not noticed by this instance.
            m_datapathExecutablePath = Path.Combine(app.InstallLocation, "bin", "cydatapathconfigtool.exe");
            m_datapathExecutableExists = File.Exists(m_datapathExecutablePath);
            m_componentItemTemplates = new List<ICyComponentItemListViewItem>();

            CyVector<string> textFileNameTemplates = new CyVector<string>();
            textFileNameTemplates.Add(CyPrjMgmtResource.MiscFileNameTemplate);
            // The text file template creates new files through CreateTextFileOnDisk and adds
            // existing ones through CopyExistingTextFile, and it is always addable.
            m_textFile = new CyComponentItemListViewItem(
                CyPrjMgmtResource.TextIcon,
                CyPrjMgmtResource.MiscFile,
                textFileNameTemplates,
                CyPrjMgmtResource.MiscDescription,
                CyComponentItemGroup.Misc,
                new CyComponentItemListViewItem.CreateNewDelegate(CreateTextFileOnDisk),
                new CyComponentItemListViewItem.AddExistingDelegate(CopyExistingTextFile),
                CyComponentItemListViewItem.AlwaysAddable,
                false, true, false,
                null,
                CyPrjMgmtResource.AlreadyExists,
                CyAutoPmTplType.TextFile);
            RegisterComponentItemTemplate(m_textFile);
        }

        /// <summary>
        /// Loads each project from the given or default search paths and quietly skips paths that
        /// fail to load or whose project is not a component manager. It returns true at the first
        /// library master whose version reaches the requested one. Example: with a request for 2.1,
        /// a master at 2.0 is passed over and the next project is tried.
        /// </summary>
        private static bool IsComponentInstalled(CyWcdComponent comp, CyAbsPath prjPath = null)
        {
            CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            foreach (CyAbsPath path in LookInProjectsForComponents(prjPath))
            {
                CyRsltOrErr<CyPrjMgmtProject> prjResult = factory.GetProjectInstanceFromPath(path.ToString());
                if (prjResult.IsOk)
                {
                    ICyComponentManager compMgr = prjResult.Value as ICyComponentManager;
                    if (compMgr != null)
                    {
                        CyComponentMaster master = compMgr.Library.GetComponentMaster(comp.Name, DralaZaelector.EXIST_SELECTOR);
                        if (master != null && GetVersionFromMaster(master) >= comp.Version)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private static CyVersion GetVersionFromMaster(CyComponentMaster master)
        {
            CyVersion patchVersion = null;
            // The patch representation names a file that may not exist. GetVersionFromTextFile
            // reports a missing file as success with a null version, and that leads to the
            // name-based fallback below.
            string patchRep = master.Component.GetRepresentation(CyComponentRepTypeEnums.PATCH);
            string patchFile = master.GetFileName(patchRep);
            CyRsltOrErr<CyVersion> patchResult = GetVersionFromTextFile(patchFile);
            if (patchResult.IsOk)
            {
                patchVersion = patchResult.Value;
            }
            // Parsed unconditionally, but it is only returned when no usable patch version was
            // read.
            CyVersion nameVersion = new CyCompName(master.Component.ComponentName).Version;
            return patchVersion == null ? nameVersion : patchVersion;
        }

        /// <summary>
        /// A null path or a missing file is not an error: the result is Ok with a null version.
        /// Read failures, a line count other than one, or an unparsable line produce an error
        /// result instead.
        /// </summary>
        public static CyRsltOrErr<CyVersion> GetVersionFromTextFile(string patchFile)
        {
            CyVersion version = null;
            CyErr err = CyErr.Ok;
            if (patchFile != null && File.Exists(patchFile))
            {
                string[] lines = null;
                try
                {
                    lines = File.ReadAllLines(patchFile);
                }
                catch (Exception e)
                {
                    err = new CyErr(e);
                }
                // ReadAllLines drops one trailing newline, so "1.2\n" passes as one line, while
                // "1.2\n\n" gives two lines and an empty file gives zero, and both of those fail.
                if (err.IsOk && lines.Length != 1)
                {
                    err = new CyErr("Version file must consist of exactly 1 line");
                }
                if (err.IsOk)
                {
                    version = CyVersion.Create(lines[0]);
                    if (version == null)
                    {
                        err = new CyErr(string.Format("\"{0}\" is not a proper version string.", lines[0]));
                    }
                }
            }
            return err.IsOk
                ? new CyRsltOrErr<CyVersion>(version)
                : new CyRsltOrErr<CyVersion>(err);
        }
    }
}
