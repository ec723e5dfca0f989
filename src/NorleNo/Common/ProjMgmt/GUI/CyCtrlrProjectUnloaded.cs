/*
 * Provides the controller for a project in the unloaded state, which allows almost no editing. It
 * refuses drag-and-drop adoption and renaming, and IsValid returns false for every command id. The
 * property bag gets only a read-only full-path entry on top of the base contents. Instance returns
 * one controller from the application data repository under CONTROLLER. The context menu is built
 * anew on each call instead of starting from the base menu, and CreateNode gives the item an
 * unloaded-project tree node.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using System.Windows.Forms;
using NorleNo.Framework;
using System.Drawing;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    class CyCtrlrProjectUnloaded : CyCtrlr
    {
        #region Data
        const string CONTROLLER = "8D69575F-2704-4953-AD4F-AD51E5134065";
        #endregion

        #region Properties
        public static CyCtrlrProjectUnloaded Instance
        {
            get
            {
                // The repository is asked for the entry under CONTROLLER, with a factory that
                // builds a new controller, so every caller shares whatever instance the repository
                // holds.
                return CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrProjectUnloaded>(CONTROLLER, () => { return new CyCtrlrProjectUnloaded(); });
            }
        }
        #endregion

        #region CyCtrlr Implementation
        public override CyPropBag GetPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            CyPropBag bag = base.GetPropBag(item, mode);
            // The item must be a CyPrjMgmtProjectUnloaded. Any other type gives null, and
            // PopulatePropBag then throws when it reads VirtualName.
            PopulatePropBag(bag, item as CyPrjMgmtProjectUnloaded);
            return bag;
        }
        
        public override CyPropBag ExportPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            CyPropBag bag = base.ExportPropBag(item, mode);
            PopulatePropBag(bag, item as CyPrjMgmtProjectUnloaded);
            return bag;
        }
        
        private static void PopulatePropBag(CyPropBag bag, CyPrjMgmtProjectUnloaded project)
        {
            // The read-only Full Path entry shows the project's VirtualName.
            CyPropDescriptor prop = new CyPropDescriptor(CyPrjMgmtResource.FullPath, project.VirtualName, CyPrjMgmtResource.FullPathDesc, CyPrjMgmtResource.GeneralPageName, CyPrjMgmtResource.FullPath, true);
            bag.AddProp(prop);
        }
        #endregion

        #region Dragg/Drop
        /// <summary>
        /// Nothing can be dropped onto an unloaded project, whether a project item or a file by
        /// name.
        /// </summary>
        public override bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            return false;
        }
        
        public override bool CanAdopt(CyPrjMgmtItem parentItem, string filename)
        {
            return false;
        }
        #endregion

        #region Rename

        public override bool CanBeRenamedTo(CyPrjMgmtItem item, string newName, out string msg)
        {
            // The out message gives the reason for the refusal, so callers can show it when the
            // rename is rejected.
            msg = "Unloaded projects cannot be renamed.";
            return false;
        }
        #endregion

        #region Item Notes and Filters

        public override string Filter
        {
            // An empty filter string is returned, and AddExistingFilter reuses it.
            get { return string.Empty; }
        }

        public override string AddExistingFilter
        {
            get { return Filter; }
        }
        #endregion

        #region Node
        
        public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, Font baseFont)
        {
            CyPrjMgmtTreeNode node = new CyTreeUnloadedProjectNode(item);
            return node;
        }
        #endregion
        
        #region Context Menu
        
        public override NorleNo.Framework.CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            // The menu id is rebuilt from fixed values on every call, so each menu built here
            // carries the same identity.
            Guid ControlGuid = new Guid("{B749B325-8D11-4343-93AB-80D9C9B7CC57}");

            CyUniqueID ID = new CyUniqueID("CyCtrlrProjectUnloaded", ControlGuid, "Unloaded Project Context Menu");


            CyPopupMenu menu = new CyPopupMenu(framework, ID);

            CyButtonCommand _cutCmd = CyButtonCommand.Obtain(framework, NorleNo.Framework.CyCommandIDs.EditCut, "Cut");
            CyButtonCommand _pasteCmd = CyButtonCommand.Obtain(framework, NorleNo.Framework.CyCommandIDs.EditPaste, "Paste");
            CyButtonCommand _reloadProCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.UnReLoadPrjId, "Reload Project");
            CyExcludeButtonCommand _excludeProCmd = CyExcludeButtonCommand.Obtain(framework, CyPrjMgr.ExcludeId, "Exclude", -1, CyUniqueID.Empty);
            // Links appear in the order given: Reload Project, then Cut, Paste, and the exclude
            // command labelled with the remove text. The true argument on Cut differs from the
            // Paste call and applies only to that link.
            menu.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {   _reloadProCmd.CreateCommandLink("Reload Project"), 
                                                                                            _cutCmd.CreateCommandLink(true),
                                                                                            _pasteCmd.CreateCommandLink(),                                                                                            
                                                                                           _excludeProCmd.CreateCommandLink(CyPrjMgmtResource.CmdTextRemove)});

            return menu;
        }
        #endregion

        #region Commands

        public override bool IsValid(CyCommandID commandId)
        {
            // Every command id is reported as not valid for this controller.
            return false;
        }

        public override CyStsMsgDisp.CyDialogResult DeleteItem(CyPrjMgmtItem item)
        {
            // Deletion passes the current message manager and the item's display name, and the
            // resulting dialog result is returned to the caller.
            return prj.DeleteProject(CyApp.CurrentMsgMgr, item.DisplayName);
        }
        #endregion
    }
}
