/*
 * Supplies the project-management controller for one project type by customising the inherited
 * context menu, tree node and property bag for that project. GetCtrlContextMenu starts from the
 * base menu and passes it to SourceMenu or ComponentMenu according to the view mode. Each of those
 * finds existing commands by id and inserts new links next to them. GetPropBag and ExportPropBag
 * both let the base class fill the bag, then add a read-only selected-device entry through
 * PopulatePropBag, which also keeps the project in m_project.
 */
using System;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Diagnostics;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyCtrlrProjectPrivoNoExe : CyCtrlrProject
    {
        #region data

        /// <summary>
        /// Key under which the shared controller is kept in the application data repository;
        /// Instance always looks it up by this value.
        /// </summary>
        const string CONTROLLER = "A88718B9-B1D1-49d6-8CAF-B399814F6504";
        CyPrjMgmtProjectPrivoNoExe m_project=null;

        #endregion

        #region Properties

        public static CyCtrlrProjectPrivoNoExe Instance
        {
            get
            {
                // The factory lambda is handed to the repository together with the key, so callers
                // get the repository's stored controller rather than building their own.
                return CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrProjectPrivoNoExe>(CONTROLLER, () => { return new CyCtrlrProjectPrivoNoExe(); });
            }
        }

        #endregion
       
        #region Context Menues

        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            CyPopupMenu menu = base.GetCtrlContextMenu(framework, item, mode);
            // Source, Output and Datasheet share one layout. Hierarchy, like any other unlisted
            // mode, reports a failure through the Trace listeners and returns the base menu
            // unchanged.
            switch (mode)
            {
                case CyWrkspcViewMode.Source:
                case CyWrkspcViewMode.Output:
                case CyWrkspcViewMode.Datasheet:
                    menu = SourceMenu(framework, menu);
                    break;
                case CyWrkspcViewMode.Components:
                    menu = ComponentMenu(framework, menu);
                    break;
                case CyWrkspcViewMode.Hierarchy:
                default:
                    Trace.Fail("Mode not handled");
                    break;
            }
            return menu;
        }

        #region Component Menu

        CyPopupMenu ComponentMenu(WellaTo framework, CyPopupMenu menu)
        {
            // Every position is looked up again after the previous insert, so each lookup sees the
            // shifted list. For example, if Build Settings sits at 5, Open DWR goes in at 5 and
            // Build Settings moves to 6.
            int index = menu.CommandLinks.IndexOf(CyPrjMgr.BuildSettingsContextMenuId.FullName, false);
            // The group break comes off Build Settings because the Open DWR link inserted in front
            // of it now starts the group.
            menu.CommandLinks[index].BeginAGroup = false;

            CyButtonCommand cmd = framework.GetCommand(CyPrjMgr.OpenDWRContextCmdId) as CyButtonCommand;
            menu.CommandLinks.Insert(index, cmd.CreateCommandLink(true));

            int buildOrderIndex = menu.CommandLinks.IndexOf(CyPrjMgr.BuildOrderId.FullName, false);
            CyButtonCommand devSelCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.DeviceSelectorContextMenuCommandId, CyPrjMgmtResource.CmdTextDeviceSelector);
            // The device selector is placed directly after the build-order command.
            menu.CommandLinks.Insert(buildOrderIndex + 1, devSelCmd.CreateCommandLink());

            CyButtonCommand compAddCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.AddNewComponentItemId, CyPrjMgmtResource.CmdTextAddBlockItem);
            // Inserting at 0 puts Add Component first in the menu and shifts every later index by
            // one.
            menu.CommandLinks.Insert(0, compAddCmd.CreateCommandLink());

            CyButtonCommand compImportCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.ImportComponentId, CyPrjMgmtResource.CmdTextImportBlock);
            // This lookup happens after the insert at 0, so the import link still lands directly
            // after the Add menu.
            int buildIndex = menu.CommandLinks.IndexOf(CyPrjMgr.MenuAddId.FullName, false);
            menu.CommandLinks.Insert(buildIndex + 1, compImportCmd.CreateCommandLink());
            return menu;
        }
        #endregion

        #region Source Menu

        /// <summary>
        /// The first steps match ComponentMenu. After them, Debug is placed directly after the
        /// rebuild command instead of adding the component commands.
        /// </summary>
        CyPopupMenu SourceMenu(WellaTo framework, CyPopupMenu menu)
        {
            int index = menu.CommandLinks.IndexOf(CyPrjMgr.BuildSettingsContextMenuId.FullName, false);
            menu.CommandLinks[index].BeginAGroup = false;

            CyButtonCommand cmd = framework.GetCommand(CyPrjMgr.OpenDWRContextCmdId) as CyButtonCommand;
            menu.CommandLinks.Insert(index, cmd.CreateCommandLink(true));

            int buildOrderIndex = menu.CommandLinks.IndexOf(CyPrjMgr.BuildOrderId.FullName, false);
            CyButtonCommand devSelCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.DeviceSelectorContextMenuCommandId, CyPrjMgmtResource.CmdTextDeviceSelector);
            menu.CommandLinks.Insert(buildOrderIndex+1, devSelCmd.CreateCommandLink());

            // Debug (the debugger's start on this project) follows the build commands.
            int rebuildIndex = menu.CommandLinks.IndexOf(CyPrjMgr.RebuildPrjContextCmdId.FullName, false);
            menu.CommandLinks.Insert(rebuildIndex + 1, framework.GetCommand(CyPrjMgr.ProjectDebugId).CreateCommandLink());
            return menu;
        }        
        #endregion

        #endregion

        #region CyCtrlrProject Implementation

        public override bool CanBeRenamedTo(CyPrjMgmtItem item, string newName, out string msg)
        {
            return base.CanBeRenamedTo(item, newName, out msg);
        }

        protected override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item)
        {
            return new CyTreePrivonoExeProjectNode(item);
        }

        #endregion

        #region CyCtrlr Implementation

        public override CyPropBag GetPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            CyPropBag bag = base.GetPropBag(item, mode);
            // PopulatePropBag reads project.SelectedDevice, so the item must be a
            // CyPrjMgmtProjectPrivoNoExe. Any other type gives null here, and that access throws.
            PopulatePropBag(bag, item as CyPrjMgmtProjectPrivoNoExe);
            return bag;
        }
        
        public override CyPropBag ExportPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            CyPropBag bag = base.ExportPropBag(item, mode);
            PopulatePropBag(bag, item as CyPrjMgmtProjectPrivoNoExe);            
            return bag;
        }        
        #endregion

        #region Prop Bag

        private void PopulatePropBag(CyPropBag bag, CyPrjMgmtProjectPrivoNoExe project)
        {
            m_project = project;
            // The last argument, true, makes the selected-device entry read-only in the property
            // grid. General Page is its category.
            CyPropDescriptor prop = new CyDevicePropDesc(CyPrjMgmtResource.SelectedDevice, project.SelectedDevice, CyPrjMgmtResource.SelectedDeviceDesc, CyPrjMgmtResource.GeneralPageName, CyPrjMgmtResource.SelectedDevice, true);
            bag.AddProp(prop);
        }
        #endregion

        #region CyDevicePropDesc

        /// <summary>
        /// Property descriptor for the selected device.
        /// </summary>
        private class CyDevicePropDesc : CyPropDescriptor
        {
            public CyDevicePropDesc(string name, ICyDcDevice defVal, string descr, string category, string insenName, bool readOnly)
                :base(name, defVal,descr, category, insenName, readOnly)
            {            
            }
            
            public override object GetValue(object component)
            {
                // GetValue ignores the component it is given and returns the value held by the
                // descriptor, which is the device passed in at construction.
                return m_value;
            }
        }
        #endregion
    }
}
