/*
 * Builds the project-management plugin's commands, menus, toolbars, windows and message pipelines,
 * and connects them to the shell's framework. Init runs with or without a framework: with a null
 * framework it only sets up the build-message displays, and otherwise it creates the menu bar,
 * then the Build menu commands, then the two toolbars, and merges the menu once all of them are
 * filled. InitBuildMenu must run before InitBuildToolbar, because the toolbar makes new links to
 * command objects the menu step stores in fields. PostPluginsLoadedInit runs as a second phase and
 * wires up settings pages, automation, system dependencies, examples and links to the
 * device-installer and documentation plugins.
 */
namespace NorleNo.Common.ProjMgmt
{
    using ActiproSoftware.UIStudio.Bar;
    using ActiproSoftware.UIStudio.Dock;
    using NorleNo.JalneMex;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using NorleNo.Common.ProjMgmt;
    using NorleNo.Common.ProjMgmt.DeviceSelector;
    using NorleNo.Common.ProjMgmt.GUI;
    using NorleNo.Common.ProjMgmt.IDE.CmsisPack;
    using NorleNo.Common.ProjMgmt.Model;
    using NorleNo.Framework;
    using NorleNo.Framework.FindReplace;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    // This class represents the project management plugin.  It receives calls from the shell of the
    // application and calls back the the shell to add project management functionality to the
    // NorleNo app.
    public partial class CyPrjMgr : ICyCommandTarget, ICyPlugin, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        /// <summary>
        /// Registers the build image strips, creates every build command, and puts them in a Build
        /// menu that is merged before the Tools menu. It also registers a handler for each command
        /// ID, including the three customizer IDs whose command objects are created later by
        /// InitCustomizerBuildToolbar. m_menu must already exist when this runs.
        /// </summary>
        private void InitBuildMenu()
        {
            // Each image ID is built from the plugin name, GUID and a label, and the command icon
            // indexes used below (0–8) point into the strip registered under that ID.
            m_buildImageId = new CyUniqueID(PluginInfo.Name, PluginInfo.Guid, "Build Images");
            DesignerFramework.ImageStrips.Add(m_buildImageId, CyPrjMgmtResource.build_strip);

            m_viewDatasheetImageId = new CyUniqueID(PluginInfo.Name, PluginInfo.Guid, "View Datasheet");
            DesignerFramework.ImageStrips.Add(m_viewDatasheetImageId, CyPrjMgmtResource.ViewDataSheetImage);

            m_cancelDatasheetImageId = new CyUniqueID(PluginInfo.Name, PluginInfo.Guid, "Cancel Datasheet");
            DesignerFramework.ImageStrips.Add(m_cancelDatasheetImageId, CyPrjMgmtResource.CancelDataSheetImage);

            m_buildWrkspcCmd  = CyButtonCommand.Obtain(DesignerFramework,
                BuildWrkspcCmdId, CyPrjMgmtResource.CmdTextBuildWksp, 0, m_buildImageId);
            
            // F6 runs Build Workspace. Build Project uses Shift+F6 and Compile File uses Ctrl+F6,
            // so the three shortcuts differ only by modifier.
            m_buildWrkspcCmd.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.None, Keys.F6));

            m_cleanWrkspcCmd = CyButtonCommand.Obtain(DesignerFramework,
                CleanWrkspcCmdId, CyPrjMgmtResource.CmdTextCleanWksp, 1, m_buildImageId);

            m_rebuildWrkspcCmd = CyButtonCommand.Obtain(DesignerFramework,
                RebuildWrkspcCmdId, CyPrjMgmtResource.CmdTextRebuildWksp, 2, m_buildImageId);

            m_buildPrjCmd = CyPrjButtonCommand.Obtain(DesignerFramework,
                BuildPrjCmdId, CyPrjMgmtResource.CmdTextBuildPrj, 3, m_buildImageId);

            m_buildPrjCmd.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.None, Keys.F6 | Keys.Shift));

            m_cleanPrjCmd = CyPrjButtonCommand.Obtain(DesignerFramework,
                CleanPrjCmdId, CyPrjMgmtResource.CmdTextCleanPrj, 4, m_buildImageId);

            m_rebuildPrjCmd = CyPrjButtonCommand.Obtain(DesignerFramework,
                RebuildPrjCmdId, CyPrjMgmtResource.CmdTextRebuildPrj, 5, m_buildImageId);

            // BaseFormatText is set on the three project commands before ResetBldPrjMenu is
            // called.
            m_buildPrjCmd.BaseFormatText = CyPrjMgmtResource.CmdTextBuildPrj;
            m_cleanPrjCmd.BaseFormatText = CyPrjMgmtResource.CmdTextCleanPrj;
            m_rebuildPrjCmd.BaseFormatText = CyPrjMgmtResource.CmdTextRebuildPrj;

            ResetBldPrjMenu();

            m_buildPrjCtxCmd = CyButtonCommand.Obtain(DesignerFramework,
                BuildPrjContextCmdId, CyPrjMgmtResource.CmdTextBuildPrj, 3, m_buildImageId);
            // The context-menu variants reuse the text and icon indexes 3–5 of the main project
            // commands, but have their own IDs and handlers, and they cannot be created through
            // customization.
            m_buildPrjCtxCmd.CanCustomizeCreate = false;

            m_cleanPrjCtxCmd = CyButtonCommand.Obtain(DesignerFramework,
                CleanPrjContextCmdId, CyPrjMgmtResource.CmdTextCleanPrj, 4, m_buildImageId);
            m_cleanPrjCtxCmd.CanCustomizeCreate = false;

            m_rebuildPrjCtxCmd = CyButtonCommand.Obtain(DesignerFramework,
                RebuildPrjContextCmdId, CyPrjMgmtResource.CmdTextRebuildPrj, 5, m_buildImageId);
            m_rebuildPrjCtxCmd.CanCustomizeCreate = false;

            m_cancelBuildCmd = CyButtonCommand.Obtain(DesignerFramework,
                m_cancelBuildId, CyPrjMgmtResource.CmdTextCancelBuild, 7, m_buildImageId);
            // Two key shortcuts are registered for Cancel Build.
            m_cancelBuildCmd.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.None,
                Keys.LButton | Keys.RButton | Keys.ShiftKey | Keys.Control));
            m_cancelBuildCmd.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.None,
                Keys.LButton | Keys.RButton | Keys.Control));

            m_compileFile = CyButtonCommand.Obtain(DesignerFramework,
                            CompileFileCmdId, CyPrjMgmtResource.CompileFileCmdTxt, 6, m_buildImageId);
            m_compileFile.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.None, 
                Keys.F6 | Keys.Control));

            m_genAppCmd = CyButtonCommand.Obtain(DesignerFramework,
                      GenerateAppCmdId, CyPrjMgmtResource.GenerateAppCmdTxt, 8, m_buildImageId);
            
            // The datasheet command takes icon 0 from its own datasheet strip, not from the build
            // strip.
            m_genDatasheetCmd = CyButtonCommand.Obtain(DesignerFramework,
                      GenerateProjectDatasheetMenuCommandId, CyPrjMgmtResource.CmdTextDatasheetGeneration, 0, m_viewDatasheetImageId);

            // Create Build menu
            CyPopupButtonCommand buildMenu = CyPopupButtonCommand.Obtain(DesignerFramework,
                m_menuBuildId, CyPrjMgmtResource.CmdTextBuild);
            // The Build popup cannot be created through customization, and its link merges just
            // before the shell's Tools menu entry.
            buildMenu.CanCustomizeCreate = false;
            m_buildLink = new BarPopupButtonLink(buildMenu);
            m_buildLink.MergeKey = WellaTo.MenuToolsId.FullName;
            m_buildLink.MergeAction = BarMergeAction.MergeBefore;

            // accessible through command dialog
            BarCommandLink link1 = m_buildWrkspcCmd.CreateCommandLink(true);
            link1.Visible = false;

            // accessible through command dialog
            BarCommandLink link2 = m_cleanWrkspcCmd.CreateCommandLink();
            link2.Visible = false;

            // accessible through command dialog
            BarCommandLink link3 = m_rebuildWrkspcCmd.CreateCommandLink();
            link3.Visible = false;

            m_buildLink.CommandLinks.AddRange(new BarCommandLink[]
            { 
                link1,
                link2,
                link3,
                m_buildPrjCmd.CreateCommandLink(true),
                m_cleanPrjCmd.CreateCommandLink(),
                m_rebuildPrjCmd.CreateCommandLink(),
                m_cancelBuildCmd.CreateCommandLink(true),
                m_compileFile.CreateCommandLink(true),
                m_genAppCmd.CreateCommandLink(),
                m_genDatasheetCmd.CreateCommandLink()
            });
            // The popup's default links are a cloned copy of the links shown in the menu, so the
            // menu and the default set each hold their own link objects.
            buildMenu.DefaultCommandLinks.AddRange(m_buildLink.CommandLinks.CloneToArray());
            // This adds to m_menu, so Init must create the menu bar before calling this method.
            m_menu.CommandLinks.Add(m_buildLink);

            // register the build menu
            DesignerFramework.RegisterCommandHandler(m_menuBuildId, this, null);

            // Each remaining registration ties a command ID to this plugin and a click handler.
            // The context variants get separate handlers from the main project commands, even
            // though they look the same.
            DesignerFramework.RegisterCommandHandler(m_cancelBuildId, this, CancelBuild);
            DesignerFramework.RegisterCommandHandler(BuildPrjCmdId, this, BuildCurrentProject);
            DesignerFramework.RegisterCommandHandler(BuildPrjContextCmdId, this, BuildContextProject);
            DesignerFramework.RegisterCommandHandler(CleanPrjCmdId, this, CleanCurrentProject);
            DesignerFramework.RegisterCommandHandler(CleanPrjContextCmdId, this, CleanContextProject);
            DesignerFramework.RegisterCommandHandler(BuildWrkspcCmdId, this, BuildWorkspace);
            DesignerFramework.RegisterCommandHandler(CleanWrkspcCmdId, this, CleanWorkspace);
            DesignerFramework.RegisterCommandHandler(RebuildWrkspcCmdId, this, RebuildWorkspace);
            DesignerFramework.RegisterCommandHandler(RebuildPrjCmdId, this, RebuildCurrentProject);
            DesignerFramework.RegisterCommandHandler(RebuildPrjContextCmdId, this, RebuildContextProject);
            DesignerFramework.RegisterCommandHandler(CompileFileCmdId, this, CompileFileClicked);
            DesignerFramework.RegisterCommandHandler(GenerateAppCmdId, this, GenerateApplication);
            DesignerFramework.RegisterCommandHandler(GenerateProjectDatasheetMenuCommandId, this, GenerateDatasheetProjectMenuClicked);
            
            // These three IDs are registered here, but their button commands are only obtained in
            // InitCustomizerBuildToolbar, which Init calls afterwards.
            DesignerFramework.RegisterCommandHandler(BuildPrjCustomizerCmdId, this, BuildPrjCustomizerHandler);
            DesignerFramework.RegisterCommandHandler(BuildWrkspcCustomizerCmdId, this, BuildWrkspcCustomizerHandler);
            DesignerFramework.RegisterCommandHandler(BuildAttachCustomizerCmdId, this, BuildAttachCustomizerHandler);
        }

        /// <summary>
        /// Builds the Build toolbar from new links to the commands created in InitBuildMenu, so it
        /// must run after that method. The project and workspace build, rebuild and clean actions
        /// go into one split button, followed by Cancel, Compile File and Generate Application.
        /// </summary>
        private void InitBuildToolbar()
        {
            CyDockableToolBar buildToolBar = new CyDockableToolBar(DesignerFramework, BuildToolbarID);

            // Create a split button command that we can customize with additional options while
            // maintaining support for update and live validate semantics
            m_buildSplitID = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, "Build Split Id");
            CyAutoUpdatingSplitCommand buildCommand = CyAutoUpdatingSplitCommand.Obtain(DesignerFramework,
                                                      m_buildSplitID, "BuildSplitCmd", true);
            // Do not allow user to customize and discard main button or we can't track update/live validate state
            buildCommand.CanCustomizeCreate = false;

            // Each command gets a fresh link here, because the links already created in
            // InitBuildMenu belong to the menu.
            BarCommandLink cancelLink = m_cancelBuildCmd.CreateCommandLink();
            BarCommandLink compileFileLink = m_compileFile.CreateCommandLink();
            BarCommandLink genAppLink = m_genAppCmd.CreateCommandLink();

            BarCommandLink buildPrjSLink = m_buildPrjCmd.CreateCommandLink(true);
            BarCommandLink rebuildPrj = m_rebuildPrjCmd.CreateCommandLink();
            BarCommandLink cleanPrj = m_cleanPrjCmd.CreateCommandLink();

            BarCommandLink buildWrkspcSLink = m_buildWrkspcCmd.CreateCommandLink(true);
            BarCommandLink rebuildWrkspc = m_rebuildWrkspcCmd.CreateCommandLink();
            BarCommandLink cleanWrkspc = m_cleanWrkspcCmd.CreateCommandLink();

           // The split button's drop-down holds the project group first and then the workspace
           // group.
           buildCommand.DefaultCommandLinks.AddRange(new BarCommandLink[]
            {
                buildPrjSLink,  rebuildPrj, cleanPrj,
                buildWrkspcSLink, rebuildWrkspc, cleanWrkspc
            });

            buildToolBar.DefaultCommandLinks.AddRange(new BarCommandLink[]
            {
                buildCommand.CreateCommandLink(),
                cancelLink, 
                compileFileLink, 
                genAppLink
            });

            // The toolbar is asked to be visible right away, unlike the customizer toolbar, which
            // is left inactive.
            DesignerFramework.RequestVisible(new CyDockableToolBar[] { buildToolBar });

            // The split command is registered with no click handler, like the Build popup menu ID.
            DesignerFramework.RegisterCommandHandler(buildCommand.CommandID, this, null);
        }

        /// <summary>
        /// Creates the customizer build commands with their own image strip and puts them on a
        /// separate toolbar that starts inactive.
        /// </summary>
        private void InitCustomizerBuildToolbar()
        {
            CyUniqueID buildCustomizerImageId = new CyUniqueID(PluginInfo.Name, PluginInfo.Guid, "Customizer Build Images");
            DesignerFramework.ImageStrips.Add(buildCustomizerImageId, CyPrjMgmtResource.build_customizer_options);

            m_buildPrjCustomizerCmd = CyPrjButtonCommand.Obtain(DesignerFramework,
                BuildPrjCustomizerCmdId, CyPrjMgmtResource.CmdTextBuildCustomizer, 0, buildCustomizerImageId);
            m_buildPrjCustomizerCmd.BaseFormatText = CyPrjMgmtResource.CmdTextBuildPrjCustomizer;
            // Only the project customizer command is a project-aware command set to use the
            // selected project. The workspace and attach variants are plain button commands.
            m_buildPrjCustomizerCmd.UseSelectedProject = true;
            m_buildWrkspcCustomizerCmd = CyButtonCommand.Obtain(DesignerFramework,
                BuildWrkspcCustomizerCmdId, CyPrjMgmtResource.CmdTextBuildAllCustomizers, 1, buildCustomizerImageId);
            m_buildAttachPrjCustomizerCmd = CyButtonCommand.Obtain(DesignerFramework,
                BuildAttachCustomizerCmdId, CyPrjMgmtResource.CmdTextBuildAttachCustomizer, 2, buildCustomizerImageId);


            BarCommandLink buildSLink = m_buildWrkspcCustomizerCmd.CreateCommandLink(true);
            BarCommandLink buildPrj = m_buildPrjCustomizerCmd.CreateCommandLink(false);
            BarCommandLink buildAttach = m_buildAttachPrjCustomizerCmd.CreateCommandLink();

            CyDockableToolBar buildToolBar = new CyDockableToolBar(DesignerFramework, CustomizerToolBarID);

            buildToolBar.DefaultCommandLinks.AddRange(new BarCommandLink[] 
                { 
                    buildSLink,
                    buildPrj,
                    buildAttach
                });

            // The toolbar is created but set inactive, and it is never passed to RequestVisible
            // here.
            buildToolBar.Active = false;
        }

        //This function is attached to an expand handler, which handles the changing of the Project list
        private void UpdateRecentPrjList(CyExpanderButtonCommand cmd)
        {
            // The list is rebuilt on each expansion, so old links are cleared first so they don't
            // pile up.
            cmd.CommandLinks.Clear();

            // Every entry is a link to the same open-recent command, so the Tag set below is what
            // tells the entries apart.
            BarCommand recentCmd = DesignerFramework.GetCommand(m_openRecentProjectsCmdId);

            int i = 0;
            CyRecentlyUsedList recentPrjs = PrjMgmtSettings.RecentPrjs;
            // The number of entries is capped by the document manager's recent-file count setting.
            foreach (string filename in recentPrjs.GetList(DocumentManagerSettings.NumRecentFiles))
            {
                BarCommandLink link = recentCmd.CreateCommandLink();
                // The counter is incremented before use, so numbering starts at 1. For example,
                // the path C:\A&B\p.prj becomes "&1 C:\A&&B\p.prj": the leading & marks the digit
                // as the access key, and the doubled & shows a literal ampersand.
                link.Text = string.Format("&{0} {1}", ++i, filename.Replace("&", "&&"));
                link.Tag = filename;

                cmd.CommandLinks.Add(link);
            }

            BarCommand clearCmd = DesignerFramework.GetCommand(m_clearRecentProjectsId);

            BarCommandLink compositeCommandLink = clearCmd.CreateCommandLink();
            // The clear-list entry is always added last in its own group, even when there are no
            // recent projects.
            compositeCommandLink.BeginAGroup = true;

            cmd.CommandLinks.Add(compositeCommandLink);
        }

        /// <summary>
        /// Called with the shell's framework. A null framework means the plugin is loaded without a
        /// UI, and then only the build message displays are set up. The message-manager lookups at
        /// the end are assigned in both cases.
        /// </summary>
        public void Init(WellaTo framework)
        {
            CyApp app = CyApp.GetCurrentApp();

            if (framework != null)
            {
                // The Dfp helper is only registered when a framework is present.
                CyDfpHelper.Register();
            }

            DesignerFramework = framework;

            //There are cases when the framework is null, but this plug in is still loaded
            if (DesignerFramework == null)//non-graphical top design build log
            {
                // Build messages still need somewhere to go when there is no framework, so the
                // display chain is set up here instead.
                InitBuildMgrDisplays();
            }
            else
            {
                // These handlers are registered for command IDs defined by CyWcdSettings, not by
                // this plugin.
                DesignerFramework.RegisterCommandHandler(CyWcdSettings.UpdateDeviceSupportCmdId, this, UpdateDeviceSupportCommandClicked);
                DesignerFramework.RegisterCommandHandler(CyWcdSettings.FindNewComponentCmdId, this, FindNewComponentsCommandClicked);

                // Create instances of menu and toolbar
                m_menu = new CyMenuBar("PrjMgr Menu");

                // Order matters here. The menu bar must exist before the menu step fills it, and
                // the Build menu commands must exist before the toolbar steps link to them.
                InitNewProjectMenu();

                InitOutputWindows();

                InitBuildMenu();
                InitBuildToolbar();
                InitCustomizerBuildToolbar();

                // A non-graphical app reports build progress through a log monitor writing to the
                // app's message manager. A graphical app uses a progress bar in the framework.
                BuildProgressMonitor = !app.IsGraphical ? new CyLogBuildMonitor(app.MessageManager)
                    : new CyBuildProgressBar(DesignerFramework);

                // Merge all the menus and toolbars into the application
                DesignerFramework.RequestMenuMerge(m_menu);

                // Set up the workspace explorer window to work with this plugin
                CyUniqueID windowId = new CyUniqueID("CyWorkSpaceExplorer", m_guid, "Workspace Explorer");
                ExplorerWindow = new CyExplorerWindow(DesignerFramework, this, windowId, CyPrjMgmtResource.WkspExpTitleText);
                // The explorer window floats to the left by default.
                ExplorerWindow.GlobalDefaultDockInfo = new CyDefaultDockInfo(DesignerFramework.DockManager, DockOperationType.FloatLeft);
                DesignerFramework.RequestVisible(ExplorerWindow);

                // register find/replace scope objects
                DesignerFramework.FindReplaceManager.RegisterScope(new CyProjectFindReplaceScope(DesignerFramework));
                DesignerFramework.FindReplaceManager.RegisterScope(new CyWorkspaceFindReplaceScope(DesignerFramework));

                // Register to listen for workspace loaded event so we can do
                // things like update the UI
                ExplorerWindow.WorkspaceLoaded += new EventHandler(m_window_WorkspaceLoaded);
                ExplorerWindow.WorkspaceUnloaded += new EventHandler(m_window_WorkspaceUnloaded);

                // Register a "how do we tell a document has changed save as candidate"
                // determination callback.  This is only used by documents that do
                // not implement their own.
                framework.DocumentManager.SerializableIndicatorChange += 
                    new EventHandler(DocumentManager_SerializableIndicatorChange);

                // Register for pop-up requests
                DesignerFramework.CommandPoppedUp += new EventHandler<WellaTo.CyCommandPoppedUpEventArgs>(m_framework_CommandPoppedUp);

                // The idle handler, file-opened handler and the two Rfr actions are only hooked up
                // when the app is graphical.
                if (app.IsGraphical)
                {
                    DesignerFramework.Idle += new EventHandler(m_framework_Idled);
                    DesignerFramework.DocumentManager.FileOpened += new EventHandler<CyDocumentEventArgs>(DocumentManager_FileOpened);
                    RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.RFRACTION_NoFlash0NoBootWarn, this);
                    RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.RFRACTION_DeleteProject, this);
                }
            }

            // Provide name lookup implementation for unified message manager
            CyApp.CurrentMsgMgr.GetProjectCanonicalNameForId = GetProjectCanonicalNameForId;

            // Provide active project determination for unified message manager
            CyApp.CurrentMsgMgr.GetIsActive = GetIsActive;
        }

        /// <summary>
        /// The dialog is disposed before its result is used. Parcels are installed only if the user
        /// answered Yes and at least one parcel is pending.
        /// </summary>
        private void UpdateDeviceSupportCommandClicked(object sender, CyCommandClickedEventArgs e)
        {
            DialogResult val;
            using (CyDeviceInstallerDialog Dlg = new CyDeviceInstallerDialog())
            {
                val = Dlg.ShowDialog(CyApp.Current.AppForm);
            }
            // if user clicked yes
            if (val == DialogResult.Yes && CyWcdMgr.PendingDeviceInstallParcels.Any())
            {
                var CySystemFile = new ProcessStartInfo();
                // The installer is run from the bin folder under the app's install location.
                CySystemFile.FileName = Path.Combine(CyApp.Current.InstallLocation, "bin", "cymkparcel.exe");
                StringBuilder args = new StringBuilder();
                foreach (var pendingParcel in CyWcdMgr.PendingDeviceInstallParcels)
                {
                    // Each pending parcel adds a quoted -install argument. For parcels a and b,
                    // the arguments are -install "a" -install "b", with a trailing space.
                    args.Append("-install " + String.Format("\"{0}\" ", pendingParcel));
                }
                CySystemFile.Arguments = args.ToString();
                CySystemFile.UseShellExecute = true;
                CySystemFile.WindowStyle = ProcessWindowStyle.Hidden;
                // The process runs hidden through the shell and is not waited on, so the handler
                // returns while installation may still be running.
                Process.Start(CySystemFile);
            }
        }

        /// <summary>
        /// Offers the components of the manifest that are not installed, and downloads and installs
        /// their parcels into the downloaded components library, as CyAutoPmWcdMgr.InstallComponents does.
        /// </summary>
        private void FindNewComponentsCommandClicked(object sender, CyCommandClickedEventArgs e)
        {
            var wcdMgr = CyWcdMgr.GetAppPlugin();
            // A null ParcelCollection gives an empty list, which leads to the "No new components"
            // message. Otherwise only components that are not yet installed are kept.
            var comps = wcdMgr.ParcelCollection == null ? new List<CyWcdComponent>()
                : wcdMgr.ParcelCollection.Components(false).Where(c => !wcdMgr.IsComponentInstalled(c, null)).ToList();
            // Each component is shown on its own line as "name: description".
            var text = string.Join(Environment.NewLine, comps.Select(c => c.Name.ComponentName + ": " + c.Description));
            if (comps.Count == 0)
            {
                MessageBox.Show(CyApp.Current.AppForm, "No new components are available.", CyWcdSettings.FIND_NEW_COMPONENTS);
            }
            else if (MessageBox.Show(CyApp.Current.AppForm, "New components are available:" + Environment.NewLine + text + Environment.NewLine + "Install them?",
                                     CyWcdSettings.FIND_NEW_COMPONENTS, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Several components can share one parcel, so parcels are de-duplicated and each
                // is downloaded once. The callback shows a download dialog, and any result other
                // than OK turns into a "Download canceled" error.
                var err = CyAutoPmWcdMgr.DownloadAndInstallParcels(null, comps.Select(c => c.Parcel).Distinct(), downloader =>
                {
                    using (var dialog = new CyWcdDownloader(downloader))
                        return dialog.ShowDialog(CyApp.Current.AppForm) == DialogResult.OK ? CyErr.Ok : new CyErr("Download canceled");
                });
                // On success, all offered component names are listed, separated by commas. On
                // failure, the error message is written at ERROR level.
                CyApp.CurrentMsgMgr.WriteLine(err.IsOk ? "Installed " + string.Join(", ", comps.Select(c => c.Name.ComponentName)) : "Error: " + err.Message,
                                              err.IsOk ? CyStsMsgType.INFORMATION : CyStsMsgType.ERROR);
            }
        }

        /// <summary>
        /// Builds a separate status-message manager for build output, at NOTICE level and for all
        /// message types. Its displays feed the build log window (graphical apps only), the app's
        /// main message manager, and a build notice logger. It then creates the notice sets and the
        /// writer that build steps use.
        /// </summary>
        private void InitBuildMgrDisplays() 
        {
            CyStsMsgMgr buildStsMsgDispMgr = new CyStsMsgMgr(CyStsMsgLevel.NOTICE, CyStsMsgType.ALL, true);
            var currApp = CyApp.GetCurrentApp();
            // Add new build log window as a display
            if (currApp.IsGraphical)
            {
                // m_buildLogWindow is only used when the app is graphical.
                buildStsMsgDispMgr.AddUnattenedDisplay(new CyStsMsgDispOutputLog(m_buildLogWindow));
            }

            // Add display line to redirect any build messages also to our MessageManager 
            // (to allow buttons etc update in response to any such messages)
            CyStsMsgDispMgrLink pipeDisplay = new CyStsMsgDispMgrLink(currApp.MessageManager);
            // Build messages are also copied to the app's main message manager.
            buildStsMsgDispMgr.AddUnattenedDisplay(pipeDisplay);
            
            // add build notice logger
            CyStsMsgNoticeLogger loggerDisplay = new CyBuildNoticeLogger(buildStsMsgDispMgr);
            buildStsMsgDispMgr.AddUnattenedDisplay(loggerDisplay);

            // Create notices containers
            NoticeSet = new CyStsMsgNoticeSet(CyApp.GetCurrentApp().MessageManager);
            // NoticeSet tracks the app's main message manager, and BuildNoticeSet tracks the build
            // manager. The writer sends to the build manager and decodes notices into NoticeSet.
            BuildNoticeSet = new CyStsMsgNoticeSet(buildStsMsgDispMgr);
            m_buildStsMsgWriter = new CyBuildStsMsgWriter(buildStsMsgDispMgr,
                                                          new CyStsMsgNoticeDeserializer(NoticeSet));
        }

        /// <summary>
        /// Second initialization phase, run after all plugins are loaded, so other plugins such as
        /// the device selector, addin manager and documentation plugin can be looked up.
        /// Registrations that need a UI are skipped when DesignerFramework is null.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            // The flag records whether a device selector plugin is loaded.
            m_devSelAvailable = (CyDeviceSelectorPlugin.GetAppPlugin() != null);

            // load up the dependency strings from file, keep from reading from disk multiple times
            CyPrjMgmtDependenciesPropEditor.InitializeProjectDependencies(PrjMgmtSettings);

            if (DesignerFramework != null)
            {
                // add to settings dialog
                DesignerFramework.RegisterOptionsPage(CreateOptionsNode);

                DesignerFramework.AutomationApp.RegisterProjectManager(new CyAutoPmPrjMgr(DesignerFramework));
            }

            // Examples and the idle handler are set up only if system dependencies load without
            // error. Otherwise the failure is reported to the current message manager with the
            // error text.
            CyErr clErr = InitializeSystemDependencies();

            if (clErr.IsOk)
            {
                //Initialize examples
                ExamplePrjMgr = new CyExamplePrjMgr();

                if (CyApp.Current.IsGraphical && DesignerFramework != null)
                {
                    // This subscribes DesignerFramework_Idle, which is a different handler from
                    // m_framework_Idled added in Init.
                    DesignerFramework.Idle += DesignerFramework_Idle;
                }
            }
            else
            {
                prj.FaildToInitializeSystemDependencies(CyApp.CurrentMsgMgr, clErr.Message);
            }

            // This is the link between the device installation,
            // and us using that
            CyAddinManager.GetAppPlugin().WebContentMgr.SetComponentInstallDelegates(
                IsComponentInstalled, ComponentInstall, BuildDownloadComponentCustomizer);

            // Request to be notified (by a call to PdlDocPathProvder once a docs are requested
            CyDocumentationPlugin pdlDocPlugin = CyDocumentationPlugin.GetAppPlugin();

            // The documentation plugin may not be loaded, so this plugin only becomes its path
            // provider when it is present.
            if (pdlDocPlugin != null)
            {
                pdlDocPlugin.PdlDocPathProvder = this;
            }
        }

    }// CyPrjMgmt
}// NorleNo.Common.ProjMgmt
