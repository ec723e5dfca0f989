/*
 * Controls the workspace node of the project tree: it builds and applies the workspace's property
 * bag, decides what may be dragged out of it, and supplies its file filters, tree node and context
 * menus. One instance per application comes from the data repository, so the three fields hold the
 * workspace and descriptors from the most recent GetPropBag or ExportPropBag call, whichever item
 * that was for. GetPropBag attaches ValueChanged handlers, so edits to the active project or
 * configuration change the workspace at once. ExportPropBag builds the same bag without handlers,
 * and its values reach the workspace only through a later ImportPropBag.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.ProjMgmt.GUI
{
    class CyCtrlrWorkSpace: CyCtrlr
    {
        #region Statics

        /// <summary>
        /// Key under which the single controller is stored in the application's data repository.
        /// </summary>
        private const string CONTROLLER = "A2A097AD-BD8E-45c2-A49A-71F82BD569DD";

		/// <summary>
		/// Fetches the controller stored under CONTROLLER from the current application's
		/// repository, and passes a factory that constructs a new one.
		/// </summary>
		public static CyCtrlrWorkSpace Instance
		{
			get
			{
				return CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrWorkSpace>(
					CONTROLLER, () => { return new CyCtrlrWorkSpace(); });
			}
		}

        #endregion

        #region Member variables

        /// <summary>
        /// Created anew by each PopulatePropBag. The handlers are attached only by GetPropBag and
        /// are removed again by the next GetPropBag or ExportPropBag.
        /// </summary>
        private CyPropDescriptor m_activeConfig;
        private CyPropDescriptor m_activeProj;

        /// <summary>
        /// The workspace from the last populated bag; it is null until then. ImportPropBag and both
        /// ValueChanged handlers act on this field, not on the item they receive.
        /// </summary>
        private CyPrjMgmtWrkspc m_wrkspc;

        #endregion

        #region CyCtrlr overrides

        /// <summary>
        /// Item must be a CyPrjMgmtWrkspc; otherwise the cast yields null and PopulatePropBag fails
        /// at its first member access.
        /// </summary>
        public override CyPropBag GetPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            // A non-null m_wrkspc means an earlier bag created descriptors. Their handlers are
            // detached first, because they write through m_wrkspc and would otherwise let an old
            // bag change the workspace after the field moves on.
            if (m_wrkspc != null)
            {
                // A new delegate for the same target and method compares equal to the one added
                // earlier, so this removes that handler.
                m_activeProj.ValueChanged -= new EventHandler<CyPropChangedEventArgs>(m_activeProj_ValueChanged);
                m_activeConfig.ValueChanged -= new EventHandler<CyPropChangedEventArgs>(m_activeConfig_ValueChanged);
            }

            CyPropBag bag = base.GetPropBag(item, mode);
            PopulatePropBag(bag, item as CyPrjMgmtWrkspc);
            // Attached only after PopulatePropBag has replaced the descriptors, so the handlers
            // sit on the descriptors in the returned bag.
            m_activeProj.ValueChanged += new EventHandler<CyPropChangedEventArgs>(m_activeProj_ValueChanged);
            m_activeConfig.ValueChanged += new EventHandler<CyPropChangedEventArgs>(m_activeConfig_ValueChanged);

            return bag;
        }

        /// <summary>
        /// Must call before the owner item changes the workspace or configuration.
        /// </summary>
        public override CyPropBag ExportPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            // Detaches the old handlers the same way as GetPropBag but never attaches new ones, so
            // edits in an exported bag do nothing until ImportPropBag is called.
            if (m_wrkspc != null)
            {
                m_activeProj.ValueChanged -= new EventHandler<CyPropChangedEventArgs>(m_activeProj_ValueChanged);
                m_activeConfig.ValueChanged -= new EventHandler<CyPropChangedEventArgs>(m_activeConfig_ValueChanged);
            }

            CyPropBag bag = base.ExportPropBag(item, mode);
            PopulatePropBag(bag, item as CyPrjMgmtWrkspc);
            return bag;
		}
        
        /// <summary>
        /// Stores the workspace for later calls, then adds three properties to the bag: full path,
        /// active project and active configuration.
        /// </summary>
        private void PopulatePropBag(CyPropBag bag, CyPrjMgmtWrkspc wrkspc)
		{
            m_wrkspc = wrkspc;

            CyPropDescriptor fullPath = new CyPropDescriptor(CyPrjMgmtResource.FullPath,
                wrkspc.VirtualName, CyPrjMgmtResource.FullPathDesc,
                CyPrjMgmtResource.GeneralPageName, CyPrjMgmtResource.FullPath, true);
            bag.AddProp(fullPath);

            // Only executable projects are offered as choices for the active project. Other
            // project types still count when a name is matched later.
            List<string> projNames = new List<string>();
            foreach (CyPrjMgmtProject p in wrkspc.AllProjects)
            {
                if (p is CyPrjMgmtProjectExe)
                {
                    projNames.Add(p.DisplayName);
                }
            }

            // With no current project the value is an empty string, which is not one of the
            // choices.
            string activeProj = wrkspc.CurrentProject != null ? wrkspc.CurrentProject.DisplayName : 
                string.Empty;
            m_activeProj = new CyPropDescriptor(CyPrjMgmtResource.ActiveProject,
                activeProj, CyPrjMgmtResource.ActiveProjectDesc,
                CyPrjMgmtResource.GeneralPageName, true, projNames, CyPrjMgmtResource.ActiveProject);
            bag.AddProp(m_activeProj);            

            // Copies the workspace's configuration names into a new list that serves as the
            // choices for the active configuration.
            List<string> configs = new List<string>(wrkspc.WorkspaceConfigurations);
            m_activeConfig = new CyPropDescriptor(CyPrjMgmtResource.ActiveConfig,
                wrkspc.CurrentConfig, CyPrjMgmtResource.ActiveConfigDesc,
                CyPrjMgmtResource.GeneralPageName, true, configs, CyPrjMgmtResource.ActiveConfig);
            bag.AddProp(m_activeConfig);            
        }

        /// <summary>
        /// Applies the bag to m_wrkspc, so a Get or Export call must have run first; the item is
        /// passed only to the base class.
        /// </summary>
        public override void ImportPropBag(CyPrjMgmtItem item, CyPropBag bag)
        {
            object obj = bag[CyPrjMgmtResource.ActiveProject].GetValue(null);
            string strProj = (string)obj;
            // Matches by display name, and the first match wins. If no project matches, the
            // current project stays as it was; for example, an empty string leaves it unchanged
            // unless some project has an empty display name.
            foreach (CyPrjMgmtProject p in m_wrkspc.AllProjects)
            {
                if (CyBasic.StringEqual(p.DisplayName, strProj))
                {
                    m_wrkspc.CurrentProject = p;
                    break;
                }
            }

            obj = bag[CyPrjMgmtResource.ActiveConfig].GetValue(null);
            string strConfig = (string)obj;
            // Assigned with no check against the workspace's configuration list.
            m_wrkspc.CurrentConfig = strConfig;

            // The base import runs only after the active project and configuration are set.
            base.ImportPropBag(item, bag);
        }

        /// <summary>
        /// Refusal rules apply only to files and components. Folders and every other kind of item
        /// go straight to the base rule.
        /// </summary>
        public override bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            if (movingItem is CyPrjMgmtFile)
            {
                string ext = Path.GetExtension(movingItem.VirtualName);
                // Prevent component files from being moved out
                CyComponentRepTypeEnums componentRepType = CyComponentRepTypeInfo.GetRepType(ext);
                // Any extension that maps to a component representation type other than NONE
                // blocks the move.
                if (componentRepType != CyComponentRepTypeEnums.NONE)
                    return false;

                // Checks the direct parent only, so a file in a sub-folder below the API folder is
                // not caught by this rule.
                if (movingItem.Parent is CyPrjMgmtPhyFolder &&
                    CyBasic.StringEqual(movingItem.Parent.DisplayName, CyPrjMgmtResource.Api))
                {
                    // Prevent files under the api folder from being moved out
                    return false;
                }
				
				if (movingItem.Parent is CyPrjMgmtPhyFolder &&
					CyBasic.StringEqual(movingItem.Parent.DisplayName, CyPrjMgmtResource.CustomizerFolderName))
                {
                    // Prevent files under the customizer folder from being moved out
                    return false;
                }
            }
            else if (movingItem is CyPrjMgmtComponent)
            {
                // Components can never be adopted by the workspace.
                return false;
            }

            return base.CanAdopt(destinationItem, movingItem);
        }

        #endregion

        /// <summary>
        /// Runs only for descriptors made by GetPropBag, and writes the new string to the workspace
        /// as is.
        /// </summary>
        void m_activeConfig_ValueChanged(object sender, CyPropChangedEventArgs e)
        {
            //  Update the underlying project
            string config = (string)e.NewValue;

            m_wrkspc.CurrentConfig = config;
        }

        /// <summary>
        /// Same name lookup as ImportPropBag: the first project with that display name becomes
        /// current, and an unmatched name changes nothing.
        /// </summary>
        void m_activeProj_ValueChanged(object sender, CyPropChangedEventArgs e)
        {
            //  Update the underlying project
            string projName = (string)e.NewValue;
            foreach (CyPrjMgmtProject proj in m_wrkspc.AllProjects)
            {
                if (CyBasic.StringEqual(proj.DisplayName, projName))
                {
                    m_wrkspc.CurrentProject = proj;
                    break;
                }
            }
        }

        #region CyCtrlr Overrides

        /// <summary>
        /// Accepts every file name for every parent.
        /// </summary>
        public override bool CanAdopt(CyPrjMgmtItem parentItem, string filename)
		{
			return true;
        }

        /// <summary>
        /// Rebuilt on every read. It has two entries: the extensions registered with the project
        /// plug-in under "project files", and ".*" under "all files".
        /// </summary>
        public override string Filter
		{
			get
			{
                Dictionary<string, IEnumerable<string>> desc = new Dictionary<string, IEnumerable<string>>();

                // Get all extensions registered with the project provider
                IEnumerable<string> prgKnownTypes = CyPrjMgr.GetAppPlugin().RegisteredExtensions;
                desc.Add(CyPrjMgmtResource.ProjectFiles, prgKnownTypes);

                List<string> allFiles = new List<string>();
                allFiles.Add(".*");
                desc.Add(CyPrjMgmtResource.AllFiles, allFiles);

                return CyBasic.CreateFilter(desc);
			}
		}

		/// <summary>
		/// Adding an existing item uses exactly the same filter as Filter.
		/// </summary>
		public override string AddExistingFilter 
		{
			get
			{
				return Filter;
			}
		}

		/// <summary>
		/// Mode and base font are not used; every workspace item gets a CyTreeWorkSpaceNode.
		/// </summary>
		public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, Font baseFont)
        {
            CyPrjMgmtTreeNode node = new CyTreeWorkSpaceNode(item);
            return node;
		}

		/// <summary>
		/// The empty menu is created before the switch. Source and Components fill it, Output and
		/// Datasheet return null so there is no menu, and Hierarchy or any other mode reports
		/// through Trace.Fail and then returns the menu with no links.
		/// </summary>
		public override CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
		{
            Guid menuId = new Guid("{A232E72F-A98D-4b90-AAFB-FBB910D4E449}");
            CyUniqueID uniq = new CyUniqueID("CyCtrlrWorkSpace", menuId, "Workspace Context Menu");
            CyPopupMenu menu = new CyPopupMenu(framework, uniq);

            switch (mode)
            {
                case CyWrkspcViewMode.Source:
                    menu = SourceMenu(framework, menu);
                    break;
                case CyWrkspcViewMode.Components:
                    menu = ComponentMenu(framework, menu);
                    break;
                case CyWrkspcViewMode.Output:
                case CyWrkspcViewMode.Datasheet:
                    menu = null;
                    break;
                case CyWrkspcViewMode.Hierarchy:
                default:
                    Trace.Fail("Mode not handled");
                    break;
            }
			
			return menu;
		}
		
		/// <summary>
		/// The Components-view menu. Its Add popup offers new project, existing project and a new
		/// workspace folder, with no file items because this view shows components.
		/// </summary>
		private CyPopupMenu ComponentMenu(WellaTo framework, CyPopupMenu menu)
		{
            CyButtonCommand build = (CyButtonCommand)framework.GetCommand(CyPrjMgr.BuildWrkspcCmdId);
            CyButtonCommand rebuild = (CyButtonCommand)framework.GetCommand(CyPrjMgr.RebuildWrkspcCmdId);
            CyButtonCommand clean = (CyButtonCommand)framework.GetCommand(CyPrjMgr.CleanWrkspcCmdId);            
            CyButtonCommand editPaste = (CyButtonCommand)framework.GetCommand(CyCommandIDs.EditPaste);
            CyButtonCommand rename = (CyButtonCommand)framework.GetCommand(CyPrjMgr.RenameId);
            // Obtained with the launch command ID and the component-update text instead of looked
            // up by ID like the other commands.
            CyButtonCommand componentUpdate = CyButtonCommand.Obtain(framework, 
                CyPrjMgr.LaunchCtxCutCmdId, CyPrjMgmtResource.CmdTextComponentUpdateTool);
            CyButtonCommand archiveProject = (CyButtonCommand)framework.GetCommand(CyPrjMgr.ArchiveProjectId);
            CyButtonCommand buildSettingsContextMenu = (CyButtonCommand)framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId);
            CyButtonCommand debugContextMenu = (CyButtonCommand)framework.GetCommand(CyPrjMgr.PropertiesContextMenuId);
            CyButtonCommand prjDependsCtxMenu = (CyButtonCommand)framework.GetCommand(CyPrjMgr.ProjectDependenciesContextMenuId);
            CyButtonCommand buildOrder = (CyButtonCommand)framework.GetCommand(CyPrjMgr.BuildOrderId);
            CyButtonCommand addNewProject = (CyButtonCommand)framework.GetCommand(CyPrjMgr.AddNewPrjId);
            CyButtonCommand addExistingProject = (CyButtonCommand)framework.GetCommand(CyPrjMgr.AddExistingPrjId);
            CyButtonCommand newFolder = (CyButtonCommand)framework.GetCommand(CyPrjMgr.NewFolderId);

            BarPopupButtonLink menuAdd = new BarPopupButtonLink((BarPopupButtonCommand)framework.GetCommand(CyPrjMgr.MenuAddId));
            menuAdd.CommandLinks.AddRange(new BarCommandLink[] { 
                addNewProject.CreateCommandLink(), 
                addExistingProject.CreateCommandLink(),
                newFolder.CreateCommandLink(true, CyPrjMgmtResource.CmdTextNewWrkspcFolder)                
            });

			// The order of this top-level list is the order of the menu, and it is identical to
			// the one in SourceMenu.
			menu.CommandLinks.AddRange(
				new BarCommandLink[]
				{     
                    menuAdd,             
					build.CreateCommandLink(true),					
					clean.CreateCommandLink(),		                    			   
                    rebuild.CreateCommandLink(),
                    componentUpdate.CreateCommandLink(true),
                    prjDependsCtxMenu.CreateCommandLink(true),
                    buildOrder.CreateCommandLink(),
					editPaste.CreateCommandLink(true),
                    rename.CreateCommandLink(),
                    archiveProject.CreateCommandLink(true),
                    buildSettingsContextMenu.CreateCommandLink(true),
					debugContextMenu.CreateCommandLink()
				});

			return menu;
		}

        /// <summary>
        /// Same as ComponentMenu, except that the Add popup also offers new item and existing item
        /// between the project entries and the new folder.
        /// </summary>
        private CyPopupMenu SourceMenu(WellaTo framework, CyPopupMenu menu)
        {
            CyButtonCommand build = (CyButtonCommand)framework.GetCommand(CyPrjMgr.BuildWrkspcCmdId);
            CyButtonCommand rebuild = (CyButtonCommand)framework.GetCommand(CyPrjMgr.RebuildWrkspcCmdId);
            CyButtonCommand clean = (CyButtonCommand)framework.GetCommand(CyPrjMgr.CleanWrkspcCmdId);
            CyButtonCommand editPaste = (CyButtonCommand)framework.GetCommand(CyCommandIDs.EditPaste);
            CyButtonCommand rename = (CyButtonCommand)framework.GetCommand(CyPrjMgr.RenameId);
            CyButtonCommand componentUpdate = CyButtonCommand.Obtain(framework,
                CyPrjMgr.LaunchCtxCutCmdId, CyPrjMgmtResource.CmdTextComponentUpdateTool);
            CyButtonCommand archiveProject = (CyButtonCommand)framework.GetCommand(CyPrjMgr.ArchiveProjectId);
            CyButtonCommand buildSettingsContextMenu = (CyButtonCommand)framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId);
            CyButtonCommand debugContextMenu = (CyButtonCommand)framework.GetCommand(CyPrjMgr.PropertiesContextMenuId);
            CyButtonCommand prjDependsCtxMenu = (CyButtonCommand)framework.GetCommand(CyPrjMgr.ProjectDependenciesContextMenuId);
            CyButtonCommand buildOrder = (CyButtonCommand)framework.GetCommand(CyPrjMgr.BuildOrderId);
            CyButtonCommand addNewProject = (CyButtonCommand)framework.GetCommand(CyPrjMgr.AddNewPrjId);
            CyButtonCommand addExistingProject = (CyButtonCommand)framework.GetCommand(CyPrjMgr.AddExistingPrjId);
            CyButtonCommand addNewItem = (CyButtonCommand)framework.GetCommand(CyPrjMgr.AddNewItemId);
            CyButtonCommand addExistingItem = (CyButtonCommand)framework.GetCommand(CyPrjMgr.AddExistingItemId);
            CyButtonCommand newFolder = (CyButtonCommand)framework.GetCommand(CyPrjMgr.NewFolderId);

            BarPopupButtonLink menuAdd = new BarPopupButtonLink((BarPopupButtonCommand)framework.GetCommand(CyPrjMgr.MenuAddId));
            menuAdd.CommandLinks.AddRange(new BarCommandLink[] { 
                addNewProject.CreateCommandLink(), 
                addExistingProject.CreateCommandLink(),
                addNewItem.CreateCommandLink(true),
                addExistingItem.CreateCommandLink(), 
                newFolder.CreateCommandLink(true, CyPrjMgmtResource.CmdTextNewWrkspcFolder)                
            });

            menu.CommandLinks.AddRange(
                new BarCommandLink[]
				{  
                    
                    menuAdd,         
					build.CreateCommandLink(true),					
					clean.CreateCommandLink(),		                    			   
                    rebuild.CreateCommandLink(),
                    componentUpdate.CreateCommandLink(true),
                    prjDependsCtxMenu.CreateCommandLink(true),
                    buildOrder.CreateCommandLink(),
					editPaste.CreateCommandLink(true),
                    rename.CreateCommandLink(),
                    archiveProject.CreateCommandLink(true),
                    buildSettingsContextMenu.CreateCommandLink(true),
					debugContextMenu.CreateCommandLink()
				});

            return menu;
        }

        /// <summary>
        /// Reports false for every command ID.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            return false;
        }

        /// <summary>
        /// Returns NONE without touching the item or asking the user.
        /// </summary>
        public override CyStsMsgDisp.CyDialogResult DeleteItem(CyPrjMgmtItem item)
        {            
            return CyStsMsgDisp.CyDialogResult.NONE;
        }

        #endregion
    }
}
