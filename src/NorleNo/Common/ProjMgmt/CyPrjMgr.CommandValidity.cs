/*
 * Decides which project-management commands are enabled for the current workspace, explorer
 * selection, build state and debugger state, and holds small handlers tied to those commands.
 * IsValid takes a command id and runs an ordered chain of checks. A few commands are decided
 * first. After that, everything is refused while a build runs or the explorer is closing. Most
 * remaining commands are only considered when a debugger provider exists and is not debugging.
 * RaiseRecentPrjCmd stores a path in a command's Tag, and RecentProjectHandler reads it back from
 * there.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.IO;

using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;

using NorleNo.Framework;
using NorleNo.Common;
using NorleNo.Common.Base;

using NorleNo.Common.Db.DeviceDb.Catalog;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Library;


#endregion

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        /// <summary>
        /// Completes a pre-build step by creating the project's pre-build customizer, but only when
        /// the build succeeded. If creating the customizer fails, the error is reported against the
        /// project and the status becomes Failed, so the callback sees the failure. Statuses other
        /// than Succeeded reach the callback unchanged. The callback runs only when both the
        /// wrapper and its delegate are non-null.
        /// </summary>
        private void PreBuildCustomizerDone<T>(CyPrjMgmtProject proj, CyBuildStatus status, BuildDoneCallbackWrapper<T> buildDone)
        {
            if (status == CyBuildStatus.Succeeded)
            {
                CyErr err;

                // Runs only after a successful build, so a failed build never tries to create a
                // customizer.
                err = CyPrjMgmtComponentMgr.CreatePreBuildCustomizer(proj);
                if (err.IsNotOk)
                {
                    prj.CustomizerCompilerError(NoticeSet, CyPrjMgmtProject.GetProjectId(proj), BuildErrorAgent, new List<CyDocLoc>(), err.Message);
                    // Downgrading the local status is what makes the failure visible to the
                    // caller's callback below.
                    status = CyBuildStatus.Failed;
                }
            }

            if (buildDone != null && buildDone.BuildDoneCb != null)
            {
                // The caller's Tag is passed back untouched, so the caller can match this
                // completion to its own request.
                buildDone.BuildDoneCb(status, buildDone.Tag);
            }
        }

        /// <summary>
        /// Opens a recent project by name through the normal command path rather than calling
        /// OpenItem directly. The handler bound to this command then finds the path in the
        /// command's Tag.
        /// </summary>
        public void RaiseRecentPrjCmd(string prjCanonicalName)
        {
            BarCommand cmd;

            cmd = DesignerFramework.GetCommand(m_openRecentProjectsCmdId);
            // The Tag is set before RaiseCommand because RecentProjectHandler reads e.Command.Tag
            // when no command link is involved.
            cmd.Tag = prjCanonicalName; // Tag can be used to set the recent project path
            DesignerFramework.RaiseCommand(cmd);
        }

        private void RecentProjectHandler(object sender, CyCommandClickedEventArgs e)
        {
            string recentPrjPath;

            // If the user selects the "RecentProjects" link, then use its Tag as the path.
            // Otherwise, the user has selected the "RecentProjectsCmd" and we should use the Command's Tag
            recentPrjPath = (null == e.CommandLink ? e.Command.Tag : e.CommandLink.Tag) as string;
            // A Tag that is not a string becomes null through the 'as' cast, and null is what
            // OpenItem receives.
            OpenItem(recentPrjPath);
        }

        private void ClearRecentProjectHandler(object sender, CyCommandClickedEventArgs e)
        {
            // The list is cleared without any check here. IsValid disables this command when the
            // recent list is empty.
            ClearRecentPrjList();
        }

        /* Execute */
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // Calls the handler synchronously with the same sender and arguments; there is no
            // extra gating at this point.
            handler(sender, e);
        }

        /* IsValid */
        public bool IsValid(CyCommandID commandId)
        {
            // Checking validity of a workspace build, clean or rebuild command also refreshes the
            // visibility of the build-all links. This side effect runs on every poll for those
            // three ids, before the result is decided.
            if (commandId == BuildWrkspcCmdId || commandId == CleanWrkspcCmdId || commandId == RebuildWrkspcCmdId)
            {
                UpdateBuildAllCmdLinksVisibility();
            }

            if (commandId == CyWcdSettings.UpdateDeviceSupportCmdId)
            {
                // Device-support updates are allowed only when no install parcels are pending. An
                // empty pending collection makes this return true.
                return !CyWcdMgr.PendingDeviceInstallParcels.Any();
            }
            else if (commandId == CyWcdSettings.FindNewComponentCmdId)
            {
                return true;
            }
            else if (commandId == CreateWkspBundleCmdID)
            {
                return (this.CurrentWrkspc != null);
            }
            else if (commandId == OpenFile)
            {
                return (ExplorerWindow.SelectedItem != null && ExplorerWindow.SelectedItem is CyPrjMgmtFile);
            }
            else if (commandId == m_menuBuildId || commandId == m_menuProjectId)
            {
                return true;
            }
            else if (m_cancelBuildId == commandId)
            {
                // Cancel is tested before the busy gate below, so it is the one build command that
                // is enabled precisely while a build runs.
                return BuildMgr.IsBusy;
            }
            else if (BuildMgr.IsBusy || ExplorerWindow.CloseInProgress)
            {
                // From here on, every command is refused while a build is running or the explorer
                // is closing. Only the ids handled above stay reachable in those states.
                return false;
            }

            //below no command are available if build in progress
            else if (commandId == OpenFileWith)
            {
                return false;
            }
            else if (commandId == m_viewWkspExplorerCommandId)
            {
                return true;
            }
            else if (commandId == ProjectDependenciesProjectMenuId || commandId == ProjectDependenciesContextMenuId || commandId == BuildOrderId)
            {
                // Enabled when either the workspace has a loaded current project or the explorer
                // selection belongs to a loaded project. Unloaded projects never count, whichever
                // path is used.
                return (CurrentWrkspc != null && CurrentWrkspc.ProjectCount != 0 && CurrentWrkspc.CurrentProject != null && !(CurrentWrkspc.CurrentProject is CyPrjMgmtProjectUnloaded) ||
                         ExplorerWindow.SelectedItem != null && ExplorerWindow.SelectedItem.Project != null && !(ExplorerWindow.SelectedItem.Project is CyPrjMgmtProjectUnloaded));
            }
            else if (commandId == BuildSettingsProjectMenuId)
            {
                // Unlike the dependency check above, this needs a workspace on both paths and does
                // not look at the project count.
                return (CurrentWrkspc != null && (CurrentWrkspc.CurrentProject != null && !(CurrentWrkspc.CurrentProject is CyPrjMgmtProjectUnloaded) ||
                         ExplorerWindow.SelectedItem != null && ExplorerWindow.SelectedItem.Project != null && !(ExplorerWindow.SelectedItem.Project is CyPrjMgmtProjectUnloaded)));
            }
            else if (commandId == BuildSettingsContextMenuId)
            {
                // This tests the selected item itself, not its owning project, for the unloaded
                // type.
                return (CurrentWrkspc != null && ExplorerWindow.SelectedItem != null && !(ExplorerWindow.SelectedItem is CyPrjMgmtProjectUnloaded));
            }
            else if (commandId == PropertiesProjectMenuId || commandId == PropertiesContextMenuId)
            {
                CyPrjMgmtItem item;
                CyCtrlr ctrlr;
                CyPrjMgmtTreeView ptv;
                CyPropBag pBag;

                item = ExplorerWindow.SelectedItem;
                if (null != item)
                {
                    // Finds the controller by the selected item's runtime type. The property bag
                    // it exports depends on the mode of the tree that owns the selected node.
                    ctrlr = CyCtrlr.Controllers[item.GetType()];
                    ptv = (CyPrjMgmtTreeView)ExplorerWindow.SelectedNode.TreeView;
                    pBag = ctrlr.ExportPropBag(item, ptv.Mode);

                    // Properties are offered only if there is at least one property to show. A
                    // null or empty bag disables the command.
                    if (null != pBag && pBag.Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
            else if (commandId == m_showAllFilesId)
            {
                // Show-all-files applies only to container items; files and an empty selection
                // return false.
                return (ExplorerWindow.SelectedItem != null && ExplorerWindow.SelectedItem is CyPrjMgmtBaseContainer);
            }
            else if (commandId == m_clearRecentProjectsId)
            {
                return (PrjMgmtSettings.RecentPrjs.Count > 0);
            }
            else if (DebuggerProvider != null && DebuggerProvider.Debugging == false)
            {
                //below commands are available if no Debugging is occuring
                if (commandId == m_buildSplitID)
                {
                    return (CurrentWrkspc != null && !BuildMgr.IsBusy);
                }
                else if (commandId == CompileFileCmdId)
                {
                    CyPrjMgmtFile file;
                    CyPrjMgmtWrkspc wrkspace;
                    bool from_explorer, isfile, isCurrentlyCompilable;
                    ICyDocument doc;
                    CyRsltOrErr<CyAbsPath> canon_res;

                    // Compiling is never offered from the Output view or without a workspace.
                    if (CurrentWrkspc == null || ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Output)
                    {
                        return false;
                    }

                    // The file to compile depends on focus. If the explorer has focus, the
                    // selected file is used. Otherwise the active editor document is matched to a
                    // workspace file by its canonical path.
                    from_explorer = ExplorerWindow.ContainsFocus;
                    if (from_explorer)
                    {
                        isfile = (ExplorerWindow.SelectedItem != null && ExplorerWindow.SelectedItem is CyPrjMgmtFile);
                        if (!isfile)
                        {
                            return false;
                        }

                        file = (CyPrjMgmtFile)ExplorerWindow.SelectedItem;
                        wrkspace = file.GetAncestorOfType<CyPrjMgmtWrkspc>();
                        // Asks the file's owning workspace, not CurrentWrkspc, whether the file
                        // can be compiled now.
                        isCurrentlyCompilable = wrkspace.IsFileCurrentlyCompilable(file);
                        if (!isCurrentlyCompilable)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        doc = DesignerFramework.SelectedDocument;
                        if (doc == null)
                        {
                            return false;
                        }
                        canon_res = CyAbsPath.Convert(doc.CanonicalName);
                        // If the canonical name cannot be converted to an absolute path, or no
                        // file in the workspace matches it, file is null and compile is disabled.
                        // An open document from outside the workspace is one example.
                        file = canon_res.IsOk ? CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtFile>(canon_res.Value, false) : null;
                        if (file == null)
                        {
                            return false;
                        }
                        wrkspace = file.GetAncestorOfType<CyPrjMgmtWrkspc>();
                        isCurrentlyCompilable = wrkspace.IsFileCurrentlyCompilable(file);
                        if (!isCurrentlyCompilable)
                        {
                            return false;
                        }
                    }

                    return (!BuildMgr.IsBusy);
                }
                else if (commandId == GenerateAppCmdId)
                {
                    /* We have to Export App data on a per-PrivoNo project level, and Verilog doesn't have any real-time mode (i.e. we ignore Active-ness) */
                    if (CurrentWrkspc != null && CurrentWrkspc.CurrentProject != null && !BuildMgr.IsBusy && !IsGeneratingDatasheet)
                    {
                        return (CurrentWrkspc.CurrentProject is CyPrjMgmtProjectPrivoNoExe);
                    }
                }
                else if (commandId == GenerateProjectDatasheetMenuCommandId)
                {
                    // Needs the same conditions as GenerateAppCmdId, except for the
                    // datasheet-generation flag.
                    return (CurrentWrkspc != null && CurrentWrkspc.CurrentProject != null && !BuildMgr.IsBusy && (CurrentWrkspc.CurrentProject is CyPrjMgmtProjectPrivoNoExe));
                }
                else if (commandId == m_recentProjectsCmdId)
                {
                    return (PrjMgmtSettings.RecentPrjs.Count > 0);
                }
                else if (commandId == ImportComponentId)
                {
                    bool hasManager;
                    bool anyWrkspc;
                    bool hasProjects;

                    hasManager = ExplorerWindow.SelectedItem is ICyComponentManager;
                    anyWrkspc = (CurrentWrkspc != null);
                    hasProjects = anyWrkspc && CurrentWrkspc.AllProjects.Count != 0;
                    // All three conditions are needed: a workspace, at least one project in it,
                    // and a selected component manager, while the explorer shows the Components
                    // view.
                    return (anyWrkspc && hasProjects && hasManager && ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Components);
                }
                else if (commandId == ImportComponentItemId)
                {
                    return (ExplorerWindow.SelectedItem is CyPrjMgmtComponent);
                }
                else if (commandId == ExportExistingComponentCmdId || commandId == ExportNewComponentCmdId)
                {
                    return true;
                }
                else if (commandId == ExportComponentCmdId)
                {
                    return (ExplorerWindow.SelectedItem is CyPrjMgmtComponent && ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Components);
                }
                else if (commandId == AddNewComponentItemId)
                {
                    // A null selection is rejected first, because IsDescendantOfType is called on
                    // the selected item below.
                    if (ExplorerWindow.SelectedItem == null) return false;
                    bool isComponentManager = ExplorerWindow.SelectedItem is ICyComponentManager;
                    bool isComponent = ExplorerWindow.SelectedItem is CyPrjMgmtComponent;
                    bool isInComponent = ExplorerWindow.SelectedItem.IsDescendantOfType(typeof(CyPrjMgmtComponent));

                    // Enabled on a component manager, on a component itself, or on anything nested
                    // inside a component.
                    return (isComponentManager || isInComponent || isComponent) ? true : false;
                }
                else if (commandId == NewProjectId || commandId == ExampleDesignId || commandId == OpenWkspId)
                {
                    return true;
                }
                else if (commandId == MenuAddId || commandId == AddNewPrjId || commandId == AddExistingPrjId || commandId == m_closeWkspId)
                {
                    return (CurrentWrkspc != null);
                }
                else if (commandId == m_addComponentItemCommandId)
                {
                    // The whole workspace is searched for a component-manager project, so the
                    // explorer selection does not matter here beyond the view mode.
                    return (ContainsComponentManagerProj() && ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Components);
                }
                else if (commandId == SetAsActivePrjId)
                {
                    // Only executable projects can become the active project; other project types
                    // and non-project selections are refused.
                    return (CurrentWrkspc != null && (ExplorerWindow.SelectedItem is CyPrjMgmtProjectExe));
                }
                else if (commandId == ArchiveProjectId)
                {
                    return (CurrentWrkspc != null && CurrentWrkspc.AllProjects.Count > 0);
                }
                else if (commandId == ProjectDebugId)
                {
                    return (CurrentWrkspc != null && ExplorerWindow.SelectedItem is CyPrjMgmtProjectPrivoNoExe);
                }
                else if (commandId == SetAsTopComponentId)
                {
                    return (CurrentWrkspc != null && ExplorerWindow.SelectedItem is CyPrjMgmtComponent && ExplorerWindow.SelectedItem.Project is CyPrjMgmtProjectPrivoNoExe);
                }
                else if (commandId == UnReLoadPrjId || commandId == UnLoadPrjId)
                {
                    // Unload and reload act on the selected project node; any other selected item
                    // disables both commands.
                    return (CurrentWrkspc != null && ExplorerWindow.SelectedItem is CyPrjMgmtProject && !BuildMgr.IsBusy);
                }
                else if (commandId == AddExistingItemId)
                {
                    CyPrjMgmtItem item = ExplorerWindow.SelectedItem;
                    // Components, and anything under a component, are handled through dependency
                    // commands, so plain add-existing is blocked there before the other checks.
                    if (item is CyPrjMgmtComponent || (item != null && item.GetAncestorOfType<CyPrjMgmtComponent>() != null))
                    {
                        return false; // The component manager requires use of dependency commands.
                    }
  
                    // Needs a loaded file container selected in the Source view; the Components
                    // view is not accepted for this command.
                    return (CurrentWrkspc != null && item is ICyFileContainer && !(item is CyPrjMgmtProjectUnloaded) && ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Source);
                }
                else if (commandId == AddNewItemId)
                {
                    // Unlike add-existing, adding a new item is also allowed in the Components
                    // view.
                    return (CurrentWrkspc != null && ExplorerWindow.SelectedItem is ICyFileContainer && !(ExplorerWindow.SelectedItem is CyPrjMgmtProjectUnloaded) &&
                        (ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Source || ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Components));
                }
                else if (commandId == NewFolderId)
                {
                    // Logical folders are created only in the Source view, under a loaded base
                    // container.
                    return (CurrentWrkspc != null && ExplorerWindow.SelectedItem is CyPrjMgmtBaseContainer && !(ExplorerWindow.SelectedItem is CyPrjMgmtProjectUnloaded)
                        && ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Source);
                }
                else if (commandId == NewPhyFolderId)
                {
                    // Physical folders are allowed only in the Components view, and only in the
                    // customizer folder (matched by display name) or in one of its subfolders,
                    // checked by exact type.
                    return (CurrentWrkspc != null && ExplorerWindow.SelectedItem is ICyPhyFolderContainer && !(ExplorerWindow.SelectedItem is CyPrjMgmtProjectUnloaded) &&
                        ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Components &&
                        (CyBasic.StringEqual(ExplorerWindow.SelectedItem.DisplayName, CyPrjMgmtResource.CustomizerFolderName) || ExplorerWindow.SelectedItem.GetType() == typeof(CyPrjMgmtCustomizerPhySubFolder)));
                }
                else if (commandId == ExcludeId)
                {
                    // An item without a parent, such as the workspace root, can never be excluded.
                    if (!BuildMgr.IsBusy && CurrentWrkspc != null && ExplorerWindow.SelectedItem != null && ExplorerWindow.SelectedItem.Parent != null)
                    {
                        if (ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Source ||
                            ExplorerWindow.SelectedTree.Mode == CyWrkspcViewMode.Components)
                        {
                            CyPrjMgmtItem item = ExplorerWindow.SelectedItem;
                            // Components are refused here even in the Components view, because
                            // removing them needs the dependency commands.
                            if (item is CyPrjMgmtComponent) return false; // Dependency commands are required to remove italicized components.
                            return true;
                        }
                    }
                    return false;
                }
                else if (commandId == RenameId)
                {
                    CyPrjMgmtFile file;
                    CyPrjMgmtFolder lookup;
                    CyPrjMgmtItem item;
                    CyPrjMgmtNameRestrictedFile nameRestricted;

                    // The checks below run in a fixed order. Output view refuses first. Then a
                    // top-design node or a customizer subfolder is accepted even when a build is
                    // busy or the explorer lacks focus. Every other case needs the explorer to
                    // have focus.
                    if (ExplorerWindow.SelectedWrkspcViewMode == CyWrkspcViewMode.Output)
                    {
                        return false;
                    }

                    if (ExplorerWindow.SelectedNode is CyTreeTopDesignNode)
                    {
                        return true;
                    }

                    if (ExplorerWindow.SelectedItem != null && ExplorerWindow.SelectedItem.GetType() == typeof(CyPrjMgmtCustomizerPhySubFolder))
                    {
                        return true;
                    }

                    if (ExplorerWindow.SelectedItem != null && ExplorerWindow.ContainsFocus)
                    {
                        item = ExplorerWindow.SelectedItem;
                        if (item.IsDescendantOfType(typeof(CyPrjMgmtComponent)))
                        {
                            string ext = Path.GetExtension(ExplorerWindow.SelectedItem.VirtualName);
                            // Inside a component, the file extension gives the representation
                            // type. Single-file representations cannot be renamed. For example, an
                            // extension that maps to a single-file type returns false here.
                            CyComponentRepTypeEnums rep = CyComponentRepTypeInfo.GetRepType(ext);
                            if (CyComponentRepTypeInfo.IsSingleFile(rep))
                            {
                                return false;
                            }

                            // Physical folders inside a component are not renamable, but the
                            // component itself, which is also a physical folder, is let through.
                            if (ExplorerWindow.SelectedItem is CyPrjMgmtPhyFolder && !(ExplorerWindow.SelectedItem is CyPrjMgmtComponent))
                            {
                                return false;
                            }
                        }

                        file = ExplorerWindow.SelectedItem as CyPrjMgmtFile;
                        lookup = ExplorerWindow.SelectedItem as CyPrjMgmtFolder;
                        nameRestricted = ExplorerWindow.SelectedItem as CyPrjMgmtNameRestrictedFile;

                        // Generated files and folders, name-restricted files, unloaded projects,
                        // and any folder that directly holds the generated-files folder (found by
                        // lookup) keep their names.
                        if (nameRestricted != null || 
                            file is CyPrjMgmtFileGenerated ||
                            item is CyPrjMgmtProjectUnloaded || 
                            item is CyPrjMgmtFolderGenerated ||
                            (lookup != null && lookup.LookUp<CyPrjMgmtFolder>(CyPrjMgmtResource.GeneratedFilesDirName) != null))
                        {
                            return false;
                        }
                        // Everything that passes the checks above is renamable only while no build
                        // is running.
                        return !BuildMgr.IsBusy;
                    }

                    return false;
                }
                else if (commandId == BuildWrkspcCmdId || commandId == CleanWrkspcCmdId || commandId == RebuildWrkspcCmdId || commandId == BuildWrkspcCustomizerCmdId)
                {
                    // Workspace builds are also blocked while a datasheet is being generated.
                    if (IsGeneratingDatasheet)
                    {
                        return false;
                    }
                    return (CurrentWrkspc != null && CurrentWrkspc.ProjectCount > 0 && !BuildMgr.IsBusy && (DebuggerProvider == null || DebuggerProvider.Debugging == false));
                }
                else if (commandId == BuildPrjCmdId || commandId == CleanPrjCmdId || commandId == RebuildPrjCmdId)
                {
                    if (IsGeneratingDatasheet)
                    {
                        return false;
                    }

                    if ((CurrentWrkspc == null) || BuildMgr.IsBusy || CurrentWrkspc.ProjectCount == 0)
                    {
                        // When a project build is unavailable, the build, clean and rebuild menu
                        // texts are reset to their generic project wording.
                        ResetBldPrjMenu();
                        return false;
                    }

                    return true;
                }
                else if (commandId == m_toolsUvInstaller)
                {
                    return true;
                }
                else if (commandId == ToolsDatapath)
                {
                    // Reports a flag held on this object; nothing here checks the file system when
                    // the command is polled.
                    return m_datapathExecutableExists;
                }
                else if (commandId == IdeExportProjectMenuCommandId)
                {
                    if (CurrentWrkspc == null)
                    {
                        return false;
                    }

                    // GetActiveProject dereferences CurrentWrkspc, so the null check just above
                    // must come first.
                    CyPrjMgmtProject proj = GetActiveProject();
                    CyPrjMgmtProjectPrivoNoExe projExe = proj as CyPrjMgmtProjectPrivoNoExe;

                    // The active project must be an executable of the PrivoNo type, and the export
                    // manager must accept it for at least one target.
                    return (projExe != null && CyIDEExportManager.IsValidToExportToAny(projExe));
                }
                else if (commandId == IdeExportContextMenuCommandId)
                {
                    if (CurrentWrkspc == null)
                    {
                        return false;
                    }

                    CyPrjMgmtProjectPrivoNoExe projExe = ExplorerWindow.SelectedItem as CyPrjMgmtProjectPrivoNoExe;
                    return (projExe != null && CyIDEExportManager.IsValidToExportToAny(projExe));
                }
                else if (commandId == CopyToMyTemplatesProjectMenuCommandId)
                {
                    // The && short-circuits, so GetActiveProject is never called without a
                    // workspace.
                    return (CurrentWrkspc != null && (this.GetActiveProject() is CyPrjMgmtProjectPrivoNoExe));
                }
                else if (commandId == CopyToMyTemplatesContextMenuCommandId)
                {
                    return (CurrentWrkspc != null && (ExplorerWindow.SelectedItem is CyPrjMgmtProjectPrivoNoExe));
                }
                else if (commandId == m_openDWRCmdId)
                {
                    if ((CurrentWrkspc == null) || (this.CurrentWrkspc.ProjectCount == 0))
                    {
                        return (false);
                    }

                    CyPrjMgmtProjectPrivoNoExe prj = this.GetActiveProject() as CyPrjMgmtProjectPrivoNoExe;
                    // Requires an active PrivoNo executable project whose DWR manager has a non-empty
                    // canonical name.
                    return (prj != null && prj.DWRMgr != null && !string.IsNullOrEmpty(prj.DWRMgr.CanonicalName));
                }
                else if (commandId == BuildPrjContextCmdId || commandId == CleanPrjContextCmdId || commandId == RebuildPrjContextCmdId)
                {
                    if ((CurrentWrkspc == null) || BuildMgr.IsBusy || CurrentWrkspc.ProjectCount == 0)
                    {
                        return false;
                    }

                    CyPrjMgmtItem item = ExplorerWindow.SelectedItem;
                    CyPrjMgmtProject prj = item as CyPrjMgmtProject;

                    // Unlike the project-menu variant, this only needs a project node to be
                    // selected. The menu text is not reset when the command is refused.
                    return (null != prj);
                }
                else if (commandId == OpenDWRContextCmdId)
                {
                    if ((CurrentWrkspc == null) || (CurrentWrkspc.ProjectCount == 0))
                    {
                        return (false);
                    }

                    CyPrjMgmtProjectPrivoNoExe prj = ExplorerWindow.SelectedItem as CyPrjMgmtProjectPrivoNoExe;
                    return (prj != null && prj.DWRMgr != null && !string.IsNullOrEmpty(prj.DWRMgr.CanonicalName));
                }
                else if (commandId == BuildPrjCustomizerCmdId || commandId == BuildAttachCustomizerCmdId)
                {
                    CyPrjMgmtItem selectedItem;
                    bool selectedItemExists;
                    bool wrkspcExists;
                    bool hasManagerProject;
                    bool isNotBusy;
                    bool notUnloadedPrj;
                    string name;

                    selectedItem = this.ExplorerWindow.SelectedItem;
                    selectedItemExists = (selectedItem != null);
                    // Returns early on an empty selection, because every later check reads
                    // selectedItem.Project.
                    if (!selectedItemExists) return false;

                    wrkspcExists = (CurrentWrkspc != null);
                    hasManagerProject = (selectedItem.Project != null);
                    isNotBusy = !BuildMgr.IsBusy;
                    notUnloadedPrj = !(selectedItem.Project is CyPrjMgmtProjectUnloaded);
                    if (wrkspcExists && isNotBusy && hasManagerProject && notUnloadedPrj)
                    {
                        // Builds the project's restricted-name .dll file name and allows the
                        // command only when the project does not already contain it. Once that
                        // file exists in the project, both customizer-build commands are disabled.
                        name = CyPrjMgmtNameRestrictedFile.CreateName(selectedItem.Project, ".dll");
                        return (!selectedItem.Project.Contains(name));
                    }
                    return false;
                }
                else if (commandId == DeviceSelectorPrjMenuCommandId || commandId == DeviceSelectorContextMenuCommandId)
                {
                    bool result = false;

                    if (m_devSelAvailable && this.CurrentWrkspc != null && !BuildMgr.IsBusy)
                    {
                        // Uses the project focused in the workspace explorer if there is one, and
                        // falls back to the workspace's current project.
                        CyPrjMgmtProject proj = (this.FocusedProjectInWkspExp != null) ? this.FocusedProjectInWkspExp : this.CurrentWrkspc.CurrentProject;
                        result = (proj as CyPrjMgmtProjectPrivoNoExe) != null;
                    }

                    return (result);
                }
                else if (commandId == m_openRecentProjectsCmdId)
                {
                    return true;
                }
            }

            // Any command id not matched above, including matched branches that fall through
            // without returning, is reported as invalid.
            return false;
        }

        /// <summary>
        /// Returns the workspace's current project, which may be null. CurrentWrkspc must be
        /// non-null when this is called, because it is dereferenced without a check.
        /// </summary>
        internal CyPrjMgmtProject GetActiveProject()
        {
            CyPrjMgmtProject prj;

            prj = this.CurrentWrkspc.CurrentProject;

            return (prj);
        }

        /// <summary>
        /// Fills each project command's format string with the generic project resource text,
        /// dropping any project-specific wording set elsewhere.
        /// </summary>
        private void ResetBldPrjMenu()
        {
            m_cleanPrjCmd.Text = String.Format(CyPrjMgmtResource.CmdTextCleanPrj, CyPrjMgmtResource.Project);
            m_buildPrjCmd.Text = String.Format(CyPrjMgmtResource.CmdTextBuildPrj, CyPrjMgmtResource.Project);
            m_rebuildPrjCmd.Text = String.Format(CyPrjMgmtResource.CmdTextRebuildPrj, CyPrjMgmtResource.Project);
        }

        /// <summary>
        /// Returns true as soon as any project in the workspace implements the component-manager
        /// interface. It returns false when there is no workspace or no project qualifies.
        /// </summary>
        private bool ContainsComponentManagerProj()
        {
            if (CurrentWrkspc != null)
            {
                foreach (CyPrjMgmtProject p in CurrentWrkspc.AllProjects)
                {
                    if (p is ICyComponentManager)
                    {
                        return (true);
                    }
                }
            }

            return (false);
        }

        /// <summary>
        /// Rewrites oldName to newName as a whole identifier throughout the file. It reads the full
        /// text, replaces, and writes it back. Any exception is caught and returned as a CyErr
        /// instead of being thrown, and this includes I/O failures and a null name.
        /// </summary>
        private CyErr UpdateComponentNameInFile(string fileName, string oldName, string newName)
        {
            CyErr err = CyErr.Ok;

            try
            {
                string contents = File.ReadAllText(fileName);
                // oldName is escaped, so it is matched as literal text. The lookarounds reject an
                // identifier character on either side, so occurrences at the very start or very
                // end of the file are replaced too. For example, with oldName "Foo", " Foo;"
                // becomes " Bar;" but "FooX" and "_Foo" stay unchanged.
                contents = System.Text.RegularExpressions.Regex.Replace(contents, @"(?<![a-zA-Z0-9_])" + System.Text.RegularExpressions.Regex.Escape(oldName) + @"(?![a-zA-Z0-9_])", newName.Replace("$", "$$"));
                // The file is written back even when no occurrence was found.
                File.WriteAllText(fileName, contents);
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }

            return (err);
        }

        /// <summary>
        /// Returns true when err reports a failure, and in that case first deletes each listed
        /// temporary folder that still exists. On success nothing is deleted and false is returned.
        /// An empty path list simply deletes nothing.
        /// </summary>
        private static bool PasteProjectErrorChecker(CyErr err, params string[] tempPaths)
        {
            if (err.IsNotOk)
            {
                foreach (string tempPath in tempPaths)
                {
                    if (Directory.Exists(tempPath))
                    {
                        // The true argument makes the delete recursive, so a partly filled
                        // temporary folder is removed along with its contents.
                        CyDirectory.Delete(tempPath, true);
                    }
                }
            }
            return err.IsNotOk;
        }
    }
}
