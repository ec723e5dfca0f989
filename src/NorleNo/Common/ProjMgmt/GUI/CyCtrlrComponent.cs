using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using ActiproSoftware.UIStudio.Bar;
using ICSharpCode.SharpZipLib.Zip;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /////////////////////////////////////////////////////////////////
    // CyCtrlrComponent
    //////////////////////////////////////////////////////////////////

    class CyCtrlrComponent : CyCtrlr
    {
        ////////////////////////////////////////////////////////////////
        // Instance
        //
        // Returns the single instance of this class
        ////////////////////////////////////////////////////////////////
        private const string CONTROLER_INSTANCE = "dd5f62b4-7dd5-415f-be27-d4d9aaa51bf5";
        /// <summary>
        /// One instance per application, kept in the app data repository under this key. The lambda
        /// creates it only on first access.
        /// </summary>
        public static CyCtrlrComponent Instance
        {
            get { return CyApp.GetCurrentApp().GetFromDataRepository(CONTROLER_INSTANCE, () => { return new CyCtrlrComponent(); }); }
        }

        #region Methods

        //////////////////////////////////////////////////////////////////
        // CanAdopt()
        //
        // Returns true if the given parent item accepts a file with the
        // given filename
        //
        // Paramters:
        //   parentItem - the parent PrivoNo Creator project item we are attempting to nest into
        //   filename - the full path to the file
        //
        // Return:
        //   True if the file can be nested into the given item, False otherwise
        //
        //////////////////////////////////////////////////////////////////
        public override bool CanAdopt(CyPrjMgmtItem parentItem, string filename)
        {
            // Any file path is accepted into a component. Type limits are left to the dialog
            // filters.
            return true;
        }

        //////////////////////////////////////////////////////////////////
        // CanAdopt()
        //
        // Returns true if the given destination item accepts the given moving item.
        // The moving item must be a file.
        //
        // Paramters:
        //   destinationItem - the item being moved into
        //   movingItem - the item being moved into the destination item
        //
        // Return:
        //   True if the moving item can be nested into the destination item, False otherwise
        //
        // *ASSUMES* the nesting item is a file within the hierarchy
        // 
        //////////////////////////////////////////////////////////////////
        public override bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            // check api folders don't nest other components
            if (movingItem.Parent is CyPrjMgmtPhyFolder && CyBasic.StringEqual(movingItem.Parent.DisplayName, CyPrjMgmtResource.Api))
            {
                return false;
            }

            // Files under the customizer folder are pinned the same way.
            if (movingItem.Parent is CyPrjMgmtPhyFolder && CyBasic.StringEqual(movingItem.Parent.DisplayName, CyPrjMgmtResource.CustomizerFolderName))
            {
                return false;
            }

            // All other moves defer to the base rules.
            return base.CanAdopt(destinationItem, movingItem);
        }

        //////////////////////////////////////////////////////////////////
        // Filter
        //
        // Returns a string containing the filter for the system open dialog
        //
        // Returns:
        //   filter used for components
        //
        //////////////////////////////////////////////////////////////////
        public override string Filter
        {
            get
            {
                // Builds the open-dialog filter, for example "Component Item Files
                // (*.cysch;*.cysym;*.txt)|*.cysch;*.cysym;*.txt|" followed by the code and
                // all-files pairs. The pipes must stay paired as text|pattern.
                return string.Format("Component Item Files (*{0};*{1};*{2})|*{0};*{1};*{2}|{3}",
                    ".cysch", ".cysym", ".txt", AddExistingFilter);
            }
        }

        //////////////////////////////////////////////////////////////////
        // AddExistingFilter
        //
        // Returns a string containing the filter for the Add Existing dialog
        //
        // Returns:
        //   filter used for adding files to components
        //
        //////////////////////////////////////////////////////////////////

        public override string AddExistingFilter
        {
            get { return "Code Files (*.c;*.h)|*.c;*.h|All Files (*.*)|*.*"; }
        }

        //////////////////////////////////////////////////////////////////
        // CreateNode()
        //
        // Returns the treeNode that will store this item's info
        //
        // Parameters:
        //   item - the item to create the treeNode for
        //   mode - the view mode to create the node within
        //   baseFont - the base font that this node's will derive from
        //
        // Return:
        //   The treeNode that information will be stored in for this mode
        //
        //////////////////////////////////////////////////////////////////
        public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, Font baseFont)
        {
            var node = new CyTreeComponentNode(item);

            var project = item.Parent as CyPrjMgmtProjectPrivoNoExe;

            // Only the project's top component is drawn bold. Other components, and components not
            // directly under an executable project, keep the base font.
            if (null != project && project.TopComponent == item)
            {
                node.NodeFont = new Font(baseFont, FontStyle.Bold);
            }

            return node;
        }

        //////////////////////////////////////////////////////////////////
        // GetCtrlContextMenu()
        //
        // Gets the context menu for the components item
        //
        // Parameters:
        //   framework - the current framework
        //   item - the item to return the
        //          context menu for
        //   mode - the current view mode of the
        //          project manager to return the menu for
        //
        // Return:
        //   The context menu to show the user
        //
        //////////////////////////////////////////////////////////////////
        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            var popupID = new Guid("{0BC1E136-411C-4222-8EE0-E1C3F0D8349B}");
            var uniqueID = new CyUniqueID("CyCtrlrComponent", popupID, "Component Context Menu");
            var menu = new CyPopupMenu(framework, uniqueID);

            // Source and Datasheet views show no component menu. An unknown mode traces a failure
            // but still returns the empty menu.
            switch (mode)
            {
                case CyWrkspcViewMode.Source:
                case CyWrkspcViewMode.Datasheet:
                    menu = null;
                    break;

                case CyWrkspcViewMode.Components:
                    menu = ComponentsMenu(framework, menu);
                    break;

                default:
                    Trace.Fail("Unhandled mode");
                    break;
            }

            return menu;
        }

        private CyPopupMenu ComponentsMenu(WellaTo framework, CyPopupMenu menu)
        {
            CyButtonCommand setTopComponent = framework.GetCommand(CyPrjMgr.SetAsTopComponentId) as CyButtonCommand;
            CyButtonCommand cut = framework.GetCommand(CyCommandIDs.EditCut) as CyButtonCommand;
            CyButtonCommand copy = framework.GetCommand(CyCommandIDs.EditCopy) as CyButtonCommand;
            CyButtonCommand paste = framework.GetCommand(CyCommandIDs.EditPaste) as CyButtonCommand;
            CyButtonCommand del = framework.GetCommand(CyCommandIDs.EditDelete) as CyButtonCommand;
            CyButtonCommand rename = framework.GetCommand(CyPrjMgr.RenameId) as CyButtonCommand;
            CyButtonCommand add = CyButtonCommand.Obtain(framework, CyPrjMgr.AddNewComponentItemId, CyPrjMgmtResource.CmdTextAddBlockItem);
            CyPopupButtonCommand export = CyPopupButtonCommand.Obtain(framework, CyPrjMgr.ExportComponentCmdId, CyPrjMgmtResource.CmdComponentExport);

            // The order here is the display order. A true argument starts a new group before that
            // entry.
            menu.CommandLinks.AddRange(new BarCommandLink[]
                                           {                                               
                                               setTopComponent.CreateCommandLink(true),
                                               add.CreateCommandLink(),
                                               export.CreateCommandLink(),
                                               cut.CreateCommandLink(true),   
                                               copy.CreateCommandLink(),
                                               paste.CreateCommandLink(), 
                                               del.CreateCommandLink(true),   
                                               rename.CreateCommandLink()
                                           });

            return menu;
        }
        #endregion

        #region Command Methods

        //////////////////////////////////////////////////////////////////
        // IsValid(CyCommandID commandId)
        //
        // Returns true if the given command is valid in the current state
        //
        // Parameters:
        //   commandId - the command to check valid against
        //
        // Return:
        //   True if the given command is valid, False otherwise
        //
        //////////////////////////////////////////////////////////////////
        public override bool IsValid(CyCommandID commandId)
        {
            // No command is handled here, so every command falls to other handlers.
            return false;
        }

        //////////////////////////////////////////////////////////////////
        // DeleteItem(CyPrjMgmtItem item)
        //
        // Closes and then deletes the selected item on disk.
        //
        // DO NOT CALL DIRECTLY use RemoveItem instead to avoid bugs
        // 
        // Parameters:
        //   item - the item to delete up to and including the
        //          parent PrivoNo Creator project to delete
        //
        // Return:
        //   The status of the delete - OK if deleted, Cancel if
        //   menu option was cancelled, Error if an error occurred
        //   
        //////////////////////////////////////////////////////////////////
        public override CyStsMsgDisp.CyDialogResult DeleteItem(CyPrjMgmtItem item)
        {
            return prj.RemoveFolderFromDisk(CyApp.CurrentMsgMgr, item.DisplayName, item.Parent.DisplayName);
        }

        #endregion
    }
}
