/*
 * Controller for generated folders in the project tree: it refuses moves, file drops, renames and
 * commands, shows each item as a folder node, and deletes by removing the folder from disk. One
 * instance is kept in the current app's data repository rather than in a static field. The context
 * menu is rebuilt on each call with Copy, Paste, Delete, Build Settings and Properties links, and
 * no menu is built in Output view mode.
 */
using System;
using System.Drawing;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    class CyCtrlrFolderGenerated : CyCtrlr
    {
        #region singleton manager
      
        /// <summary>
        /// Key under which Instance asks the current app's data repository for the controller, with
        /// a factory that builds a new one.
        /// </summary>
        const String CONTROLLER = "87821697-BAAD-44a6-B704-7801B6766EBC";

        public static CyCtrlrFolderGenerated Instance { get { return CyApp.GetCurrentApp().GetFromDataRepository (CONTROLLER,() => new CyCtrlrFolderGenerated()); } }
        #endregion

        #region Public Interface
        /// <summary>
        /// Both CanAdopt overloads return false, so nothing can be moved or dropped into a
        /// generated folder.
        /// </summary>
        public override bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            return false;
        }

        public override bool CanAdopt(CyPrjMgmtItem parentItem, String filename)
        {
            return false;
        }

        /// <summary>
        /// The rename is always refused, yet msg is left empty, so a caller gets no reason text.
        /// </summary>
        public override bool CanBeRenamedTo(CyPrjMgmtItem item, String newName, out String msg)
        {
            msg = String.Empty;
            return false;
        }

        /// <summary>
        /// create a folder treenode for the item
        /// </summary>
        public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, Font baseFont)
        {
            CyPrjMgmtTreeNode treeNode = new CyTreeFolderNode(item);
            return treeNode;
        }

        /// <summary>
        /// get a context menu
        /// </summary>
        /// <returns>Newly constructed ContextMenu that needs to be destroyed by the caller</returns>
        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            // A fixed GUID gives the popup menu the same identity on every call, even though a new
            // menu object is built each time.
            Guid guid = new Guid("{1046AA6E-5D9F-4aa1-A991-B2136E60FBA4}");
            CyUniqueID id = new CyUniqueID("physical folder", guid, "physical folder popup menu");

            // no context menu for folders in output mode
            if (mode == CyWrkspcViewMode.Output)
                return null;

            CyPopupMenu popupMenu = new CyPopupMenu(framework, id);
            CyButtonCommand cutCommand = CyButtonCommand.Obtain(framework, CyCommandIDs.EditCopy, "Copy");
            CyButtonCommand pasteCommand = CyButtonCommand.Obtain(framework, CyCommandIDs.EditPaste, "Paste");
            // Delete reuses the command registered with the framework, looked up with an as-cast,
            // while the other commands go through Obtain.
            CyButtonCommand deleteCommand = framework.GetCommand(CyCommandIDs.EditDelete) as CyButtonCommand;

            CyButtonCommand buildSettingsCommand = CyButtonCommand.Obtain(framework, CyPrjMgr.BuildSettingsContextMenuId, "Build Settings");

            CyButtonCommand propertiesCommand = CyButtonCommand.Obtain(framework, CyPrjMgr.PropertiesContextMenuId, "Properties");

            // The order of the array sets the menu order; the Build Settings link alone is created
            // with true.
            popupMenu.CommandLinks.AddRange(new BarCommandLink[] {cutCommand.CreateCommandLink(),pasteCommand.CreateCommandLink(),deleteCommand.CreateCommandLink(),
                                                                  buildSettingsCommand.CreateCommandLink(true),propertiesCommand.CreateCommandLink()});
            return popupMenu;
        }

        /// <summary>
        /// No command is valid for this controller, whatever its id.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            return false;
        }

        public override CyStsMsgDisp.CyDialogResult DeleteItem(CyPrjMgmtItem item)
        {
            // The folder is found by the item's display name and its parent's display name, and
            // the dialog result is passed back.
            return prj.RemoveFolderFromDisk(CyApp.CurrentMsgMgr, item.DisplayName, item.Parent.DisplayName);
        }

        #endregion
    }
}
