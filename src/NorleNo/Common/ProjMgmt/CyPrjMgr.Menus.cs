/*
 * Builds the project manager's menus (View, Project, Tools, File and a recent-projects submenu)
 * and its build output pane. Each menu method gets commands from DesignerFramework by ID and wraps
 * them in a popup link. It then copies the link list into the popup command's DefaultCommandLinks
 * and appends the popup link to the shared m_menu. MergeKey and MergeAction values place the new
 * entries before or after existing framework commands such as Tools Options, File Close and File
 * Exit. InitOutputWindows registers the build log pane and the line patterns used to classify
 * compiler output, then hands off to InitBuildMgrDisplays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        #region Framework Menus

        /// <summary>
        /// Adds the workspace explorer command, supplied by the caller, to the View menu and merges
        /// it before the Other Windows entry.
        /// </summary>
        private void InitMenuView(CyButtonCommand viewWkspExplorerCmd)
        {
            CyPopupButtonCommand viewMenu = CyPopupButtonCommand.Obtain(DesignerFramework, WellaTo.MenuViewId, CyPrjMgmtResource.CmdTextView);
            BarPopupButtonLink viewMenuLink = new BarPopupButtonLink(viewMenu);

            viewMenuLink.CommandLinks.Add(viewWkspExplorerCmd.CreateCommandLink(false, WellaTo.MenuOtherWindowsId, BarMergeAction.Before));

            // The defaults are filled from the link list as it stands at this point. Any link
            // added to viewMenuLink after this line would appear in the menu but not in its
            // defaults.
            viewMenu.DefaultCommandLinks.AddRange(viewMenuLink.CommandLinks.CloneToArray());
            m_menu.CommandLinks.Add(viewMenuLink);
        }

        /// <summary>
        /// Creates every project-level command, then builds the Project popup from a fixed, ordered
        /// list of links. Commands that share a label but have separate project-menu and
        /// context-menu IDs are obtained twice, so each ID has its own command object.
        /// </summary>
        private void InitMenuProject(CyUniqueID prjMgmtImageId, CyUniqueID cmdImageId)
        {
            CyButtonCommand addComponentItemCmd = CyButtonCommand.Obtain(DesignerFramework, m_addComponentItemCommandId, CyPrjMgmtResource.CmdTextAddBlockItem, 1, prjMgmtImageId);
            CyButtonCommand importComponentCmd = CyButtonCommand.Obtain(DesignerFramework, ImportComponentId, CyPrjMgmtResource.CmdTextImportBlock, 2, prjMgmtImageId);
            CyButtonCommand deviceSelectorCmd = CyButtonCommand.Obtain(DesignerFramework, DeviceSelectorPrjMenuCommandId, CyPrjMgmtResource.CmdTextDeviceSelector);
            CyButtonCommand addNewItemCmd = CyButtonCommand.Obtain(DesignerFramework, AddNewItemId, CyPrjMgmtResource.CmdTextAddNewItem, 4, cmdImageId);
            CyButtonCommand addExistingItemCmd = CyButtonCommand.Obtain(DesignerFramework, AddExistingItemId, CyPrjMgmtResource.CmdTextAddExistingItem, 5, cmdImageId);
            CyButtonCommand newFolderCmd = CyButtonCommand.Obtain(DesignerFramework, NewFolderId, CyPrjMgmtResource.CmdTextNewFolder, 5, prjMgmtImageId);
            CyButtonCommand newPhyFolderCmd = CyButtonCommand.Obtain(DesignerFramework, NewPhyFolderId, CyPrjMgmtResource.CmdTextNewPhyFolder, 5, prjMgmtImageId);
            newPhyFolderCmd.CanCustomizeCreate = false;
            CyButtonCommand showAllFilesCmd = CyButtonCommand.Obtain(DesignerFramework, m_showAllFilesId, CyPrjMgmtResource.CmdTextShowAllFiles, 3, prjMgmtImageId);
            CyButtonCommand unReLoadPrjCmd = CyButtonCommand.Obtain(DesignerFramework, UnReLoadPrjId, CyPrjMgmtResource.CmdTextUnloadReloadPrj);
            CyButtonCommand.Obtain(DesignerFramework, UnLoadPrjId, CyPrjMgmtResource.CmdTextUnloadPrj);
            CyButtonCommand setAsActivePrjCmd = CyButtonCommand.Obtain(DesignerFramework, SetAsActivePrjId, CyPrjMgmtResource.CmdTextSetAsActivePrj);
            CyButtonCommand setAsTopComponentCmd = CyButtonCommand.Obtain(DesignerFramework, SetAsTopComponentId, CyPrjMgmtResource.CmdTextSetAsTopBlock);
            CyButtonCommand archiveCmd = CyButtonCommand.Obtain(DesignerFramework, ArchiveProjectId, CyPrjMgmtResource.CmdTextArchive);
            CyButtonCommand projectDependeciesProjectMenuCmd = CyButtonCommand.Obtain(DesignerFramework, ProjectDependenciesProjectMenuId, CyPrjMgmtResource.CmdTextPrjDependecies);
            CyButtonCommand projectDependeciesContextMenuCmd = CyButtonCommand.Obtain(DesignerFramework, ProjectDependenciesContextMenuId, CyPrjMgmtResource.CmdTextPrjDependecies);
            // The context-menu variants of dependencies, build settings and properties are kept
            // out of customization by setting CanCustomizeCreate to false. Their project-menu
            // twins keep the default.
            projectDependeciesContextMenuCmd.CanCustomizeCreate = false;
            CyButtonCommand buildOrderCmd = CyButtonCommand.Obtain(DesignerFramework, BuildOrderId, CyPrjMgmtResource.CmdTextBuildOrder);
            CyButtonCommand buildSettingsProjectMenuCmd = CyButtonCommand.Obtain(DesignerFramework, BuildSettingsProjectMenuId, CyPrjMgmtResource.CmdTextBuildSettings);
            CyButtonCommand buildSettingsContextMenuCmd = CyButtonCommand.Obtain(DesignerFramework, BuildSettingsContextMenuId, CyPrjMgmtResource.CmdTextBuildSettings);
            buildSettingsContextMenuCmd.CanCustomizeCreate = false;
            CyButtonCommand propertiesProjectMenuCmd = CyButtonCommand.Obtain(DesignerFramework, PropertiesProjectMenuId, CyPrjMgmtResource.CmdTextProperties, 4, prjMgmtImageId);
            CyButtonCommand propertiesContextMenuCmd = CyButtonCommand.Obtain(DesignerFramework, PropertiesContextMenuId, CyPrjMgmtResource.CmdTextProperties, 4, prjMgmtImageId);
            propertiesContextMenuCmd.CanCustomizeCreate = false;

            // Project menu
            m_updateComponentCmd = CyPrjButtonCommand.Obtain(DesignerFramework, LaunchCutCmdId, string.Format(CyPrjMgmtResource.CmdTextUpdateComponent, CyPrjMgmtResource.Project), -1, CyUniqueID.Empty);
            m_updateComponentCmd.BaseFormatText = CyPrjMgmtResource.CmdTextUpdateComponent;

            // The image key is scoped to this plugin's name and GUID, so it is distinct from
            // images registered under other plugins. Registering it in ImageStrips before the next
            // two commands lets them refer to it, both with image index 0.
            CyUniqueID exportFileImage = new CyUniqueID(PluginInfo.Name, PluginInfo.Guid, "Export Image");
            DesignerFramework.ImageStrips.Add(exportFileImage, CyPrjMgmtResource.export_file_red);

            CyPrjButtonCommand ideExportProjectMenu = CyPrjButtonCommand.Obtain(DesignerFramework, IdeExportProjectMenuCommandId, string.Format(CyPrjMgmtResource.CmdTextIdeExport, CyPrjMgmtResource.Project), 0, exportFileImage);
            ideExportProjectMenu.BaseFormatText = CyPrjMgmtResource.CmdTextIdeExport;
            // The context-menu export command shares text and image with the project-menu one, but
            // it is a plain CyButtonCommand with no BaseFormatText. It is kept in a field instead
            // of a local.
            m_ideExportContextMenuCmd = CyButtonCommand.Obtain(DesignerFramework, IdeExportContextMenuCommandId, string.Format(CyPrjMgmtResource.CmdTextIdeExport, CyPrjMgmtResource.Project), 0, exportFileImage);
            m_ideExportContextMenuCmd.CanCustomizeCreate = false;

            CyButtonCommand.Obtain(DesignerFramework, CopyToMyTemplatesContextMenuCommandId, string.Format(CyPrjMgmtResource.CmdTextCopyToMyTemplates, CyPrjMgmtResource.Project), -1, CyUniqueID.Empty);
            CyPrjButtonCommand copyToMyTemplatesProjectMenu = CyPrjButtonCommand.Obtain(DesignerFramework, CopyToMyTemplatesProjectMenuCommandId, string.Format(CyPrjMgmtResource.CmdTextCopyToMyTemplates, CyPrjMgmtResource.Project), -1, CyUniqueID.Empty);
            copyToMyTemplatesProjectMenu.BaseFormatText = CyPrjMgmtResource.CmdTextCopyToMyTemplates;

            // Unlike the other formatted labels, the remove command's initial text is built with
            // WorkspaceName instead of Project.
            CyExcludeButtonCommand excludeCmd = CyExcludeButtonCommand.Obtain(DesignerFramework, ExcludeId, string.Format(CyPrjMgmtResource.CmdTextRemove, CyPrjMgmtResource.WorkspaceName), -1, CyUniqueID.Empty);
            excludeCmd.BaseFormatText = CyPrjMgmtResource.CmdTextRemove;

            CyPopupButtonCommand menuProject = CyPopupButtonCommand.Obtain(DesignerFramework, m_menuProjectId, CyPrjMgmtResource.CmdTextPrj);
            menuProject.CanCustomizeCreate = false;
            // Merging on the Tools menu ID with Before puts the Project menu immediately ahead of
            // Tools in the merged menu bar.
            BarPopupButtonLink projectMenu = new BarPopupButtonLink(menuProject)
            {
                MergeKey = WellaTo.MenuToolsId.FullName,
                MergeAction = BarMergeAction.Before
            };
            
            // The array order is the on-screen order of the Project menu. m_openDWRCmd is not
            // created in this method and must already be assigned when it runs, or
            // CreateCommandLink is called on null.
            projectMenu.CommandLinks.AddRange(new BarCommandLink[] {
                addNewItemCmd.CreateCommandLink(true),
                addComponentItemCmd.CreateCommandLink(),
                addExistingItemCmd.CreateCommandLink(true),
                importComponentCmd.CreateCommandLink(),
                m_updateComponentCmd.CreateCommandLink(true),
                excludeCmd.CreateCommandLink(true),
                unReLoadPrjCmd.CreateCommandLink(),
                newFolderCmd.CreateCommandLink(true),
                showAllFilesCmd.CreateCommandLink(true),
                setAsActivePrjCmd.CreateCommandLink(),
                setAsTopComponentCmd.CreateCommandLink(true),
                projectDependeciesProjectMenuCmd.CreateCommandLink(true),
                buildOrderCmd.CreateCommandLink(),
                deviceSelectorCmd.CreateCommandLink(),
                archiveCmd.CreateCommandLink(true),
                ideExportProjectMenu.CreateCommandLink(),
                copyToMyTemplatesProjectMenu.CreateCommandLink(),
                m_openDWRCmd.CreateCommandLink(true),
                buildSettingsProjectMenuCmd.CreateCommandLink(),
                propertiesProjectMenuCmd.CreateCommandLink()
            });
            // Defaults are copied only after the whole array has been added, so they match the
            // full Project menu.
            menuProject.DefaultCommandLinks.AddRange(projectMenu.CommandLinks.CloneToArray());
            m_menu.CommandLinks.Add(projectMenu);
        }

        /// <summary>
        /// Adds two tool commands to the existing Tools menu instead of creating a new one. The
        /// Tools popup must already be registered under WellaTo.MenuToolsId as a
        /// CyPopupButtonCommand. A null result makes the next line throw NullReferenceException,
        /// and a different command type makes the cast throw InvalidCastException.
        /// </summary>
        private void InitMenuTools()
        {
            // The product name is inserted into the label at runtime. The ampersand marks the
            // following letter as the menu access key, as in the other labels here.
            CyButtonCommand installDriver = CyButtonCommand.Obtain(DesignerFramework, m_toolsUvInstaller, string.Format("&Install drivers for {0}", CyIDEExportManager.UVisionProductName));
            // string.Format is called with no arguments, and the text contains no placeholders, so
            // it comes through unchanged.
            CyButtonCommand datapathConfigTool = CyButtonCommand.Obtain(DesignerFramework, ToolsDatapath, string.Format("Datapath Confi&g Tool..."));
            
            BarCommandLink installDriverLink = installDriver.CreateCommandLink(true);
            // Both links use the Tools Options key with Before, so they land just above Options,
            // in the order they are added to toolMenu.
            installDriverLink.MergeKey = CyCommandIDs.ToolsOptions.FullName;
            installDriverLink.MergeAction = BarMergeAction.Before;
            BarCommandLink datapathConfigToolLink = datapathConfigTool.CreateCommandLink();
            datapathConfigToolLink.MergeKey = CyCommandIDs.ToolsOptions.FullName;
            datapathConfigToolLink.MergeAction = BarMergeAction.Before;

            CyPopupButtonCommand menu = (CyPopupButtonCommand)DesignerFramework.GetCommand(WellaTo.MenuToolsId);
            menu.CanCustomizeCreate = false;
            BarPopupButtonLink toolMenu = new BarPopupButtonLink(menu);
            toolMenu.CommandLinks.AddRange(new BarCommandLink[] { installDriverLink, datapathConfigToolLink });
            menu.DefaultCommandLinks.AddRange(toolMenu.CommandLinks.CloneToArray());
            m_menu.CommandLinks.Add(toolMenu);
        }

        /// <summary>
        /// Builds the File menu from nested New, Open and Add popups plus single commands. Each
        /// piece carries its own merge position relative to the framework's standard File commands.
        /// </summary>
        private void InitMenuFile(CyUniqueID prjMgmtImageId, CyButtonCommand newProjectCmd, CyButtonCommand openWkspCmd)
        {
            //Recent Projects
            BarPopupButtonLink recentPrjMenu = InitMenuRecentProjects();

            CyButtonCommand exampleDesignCmd = CyButtonCommand.Obtain(DesignerFramework, ExampleDesignId, CyPrjMgmtResource.CmdTextExampleProject);
            CyButtonCommand addNewPrjCmd = CyButtonCommand.Obtain(DesignerFramework, AddNewPrjId, CyPrjMgmtResource.CmdTextAddNewPrj);
            CyButtonCommand addExistingPrjCmd = CyButtonCommand.Obtain(DesignerFramework, AddExistingPrjId, CyPrjMgmtResource.CmdTextAddExistingPrj);
            CyButtonCommand closeWkspCmd = CyButtonCommand.Obtain(DesignerFramework, m_closeWkspId, CyPrjMgmtResource.CmdTextCloseWksp, 0, prjMgmtImageId);

            CyPopupButtonCommand newPopup = CyPopupButtonCommand.Obtain(DesignerFramework, WellaTo.MenuNewId, CyPrjMgmtResource.CmdTextNew);
            BarPopupButtonLink newMenu = new BarPopupButtonLink(newPopup) { BeginAGroup = true };
            // The new-project link is merged before the framework's File New command inside the
            // New popup.
            newMenu.CommandLinks.AddRange(new BarCommandLink[] { newProjectCmd.CreateCommandLink(true, CyCommandIDs.FileNew, BarMergeAction.Before) });
            newPopup.DefaultCommandLinks.AddRange(newMenu.CommandLinks.CloneToArray());

            CyPopupButtonCommand openPopup = CyPopupButtonCommand.Obtain(DesignerFramework, WellaTo.MenuOpenId, CyPrjMgmtResource.CmdTextOpen);
            BarPopupButtonLink openMenu = new BarPopupButtonLink(openPopup);
            // The open-workspace link uses the same File New merge key as the New popup, so within
            // the Open popup it also sits before that command.
            openMenu.CommandLinks.AddRange(new BarCommandLink[] { openWkspCmd.CreateCommandLink(false, CyCommandIDs.FileNew, BarMergeAction.Before) });
            openPopup.DefaultCommandLinks.AddRange(openMenu.CommandLinks.CloneToArray());

            CyPopupButtonCommand addMenuCmd = CyPopupButtonCommand.Obtain(DesignerFramework, MenuAddId, CyPrjMgmtResource.CmdTextAdd);
            addMenuCmd.CanCustomizeCreate = false;
            // The Add popup is merged before File Close and begins a new group.
            BarPopupButtonLink addMenu = new BarPopupButtonLink(addMenuCmd) { BeginAGroup = true, MergeKey = CyCommandIDs.FileClose.FullName, MergeAction = BarMergeAction.Before };
            addMenu.CommandLinks.AddRange(new BarCommandLink[] { addNewPrjCmd.CreateCommandLink(), addExistingPrjCmd.CreateCommandLink(true) });
            addMenuCmd.DefaultCommandLinks.AddRange(addMenu.CommandLinks.CloneToArray());

            CyButtonCommand createWkspBundleCmd = CyButtonCommand.Obtain(DesignerFramework, CreateWkspBundleCmdID, CyPrjMgmtResource.CmdTextCreateWkspBundle);

            CyPopupButtonCommand fileMenu = CyPopupButtonCommand.Obtain(DesignerFramework, WellaTo.MenuFileId, CyPrjMgmtResource.CmdTextFile);
            fileMenu.CanCustomizeCreate = false;
            BarPopupButtonLink newFileMenu = new BarPopupButtonLink(fileMenu);
            // The merge keys on each item set the final placement rather than this array order.
            // Example design goes after the Open popup, close workspace before File Save, and the
            // workspace bundle after File Save All.
            newFileMenu.CommandLinks.AddRange(new BarCommandLink[] {
                newMenu,
                openMenu,
                exampleDesignCmd.CreateCommandLink(false, WellaTo.MenuOpenId, BarMergeAction.After),
                addMenu,
                closeWkspCmd.CreateCommandLink(false, CyCommandIDs.FileSave, BarMergeAction.Before),
                recentPrjMenu,
                createWkspBundleCmd.CreateCommandLink(false, CyCommandIDs.FileSaveAll, BarMergeAction.After)
            });
            fileMenu.DefaultCommandLinks.AddRange(newFileMenu.CommandLinks.CloneToArray());
            m_menu.CommandLinks.Add(newFileMenu);
        }

        /// <summary>
        /// Builds the recent-projects popup and registers the handlers for opening an entry and
        /// clearing the list. Only the expander list command is linked into the popup here. The
        /// caller is responsible for adding the returned link to a menu.
        /// </summary>
        private BarPopupButtonLink InitMenuRecentProjects()
        {
            CyButtonCommand recentProjectHandler = CyButtonCommand.Obtain(DesignerFramework, m_openRecentProjectsCmdId, string.Empty);
            recentProjectHandler.CanCustomizeCreate = false;

            CyButtonCommand recentProjectClearHandler = CyButtonCommand.Obtain(DesignerFramework, m_clearRecentProjectsId, "&Clear List");
            recentProjectClearHandler.CanCustomizeCreate = false;

            CyExpanderButtonCommand recentProjectListHandler = CyExpanderButtonCommand.Obtain(DesignerFramework, m_recentProjectsListCmdId, string.Empty);
            recentProjectListHandler.CanCustomizeCreate = false;

            CyPopupButtonCommand recentProjectsSubMenu = CyPopupButtonCommand.Obtain(DesignerFramework, m_recentProjectsCmdId, CyPrjMgmtResource.RecentProjectsCmd);
            recentProjectsSubMenu.CanCustomizeCreate = false;

            // The popup is merged before the framework's File Exit command.
            var exitMenu = new BarPopupButtonLink(recentProjectsSubMenu)
            {
                MergeAction = BarMergeAction.Before,
                MergeKey = CyCommandIDs.FileExit.FullName
            };
            exitMenu.CommandLinks.Add(recentProjectListHandler.CreateCommandLink());

            // The handlers are registered with this instance as the command target. The submenu ID
            // is registered with a null handler.
            DesignerFramework.RegisterCommandHandler(m_openRecentProjectsCmdId, this, RecentProjectHandler);
            DesignerFramework.RegisterCommandHandler(m_clearRecentProjectsId, this, ClearRecentProjectHandler);
            DesignerFramework.RegisterCommandHandler(m_recentProjectsCmdId, this, null);

            return exitMenu;
        }

        #endregion

        /// <summary>
        /// Creates the build log pane whether or not an output plugin exists. Patterns are
        /// registered and the pane is attached only when the app has an output plugin.
        /// </summary>
        private void InitOutputWindows()
        {
            CyApp cm = CyApp.GetCurrentApp();
            m_buildLogWindow = new CyOutputWindowPane(CyPrjMgmtResource.BuildWindowName);

            CyOutputPlugin outputWindowPlugin = CyOutputPlugin.GetAppPlugin();
            // Reset explicitly so OutputWindow stays null when no plugin is found. Any later user
            // of OutputWindow must check for null.
            OutputWindow = null;
            if (outputWindowPlugin != null)
            {
                OutputWindow = outputWindowPlugin.OutputWindow;
                // The build pane is registered under the Information display category.
                OutputWindow.AddOutputLog(CyAutoFwkOutputDisplay.Information, m_buildLogWindow, false);

                // Expression for C compiler output.  Get what the compiler is set to first so we don't 
                // consider other notes as warnings.
                OutputWindow.AddLanguageExpression(new System.Text.RegularExpressions.Regex("^\\S+ used:.+", System.Text.RegularExpressions.RegexOptions.Compiled), CyStsMsgType.Note);
                // The toolchain-defined error, warning and exit-code patterns are registered after
                // the note pattern. Error and exit-code matches are tagged as errors, and warning
                // matches as warnings.
                OutputWindow.AddLanguageExpression(CyToolchainBase.WARP_ERROR, CyStsMsgType.Error);
                OutputWindow.AddLanguageExpression(CyToolchainBase.WARP_WARNING, CyStsMsgType.Warning);
                OutputWindow.AddLanguageExpression(CyToolchainBase.EXIT_CODE_ERROR, CyStsMsgType.Error);
            }

            // Runs even when no output plugin was found, so the build manager displays are set up
            // in both cases.
            InitBuildMgrDisplays();
        }
    }
}
