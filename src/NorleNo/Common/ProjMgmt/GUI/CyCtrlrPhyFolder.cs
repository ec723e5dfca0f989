using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// The controller for a physical folder object.
    /// </summary>
    class CyCtrlrPhyFolder : CyCtrlr
    {
        #region Members and Constants
        /// <summary>
        /// UID for identifing the class
        /// </summary>
        private const string CONTROLLER = "005e8e2d-18b2-4f5c-9698-8c365fcb2999";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton instance of the controller.
        /// </summary>
        public static CyCtrlrPhyFolder Instance
        {
            get
            {
                // One instance per application, keyed by CONTROLLER and created on first access.
                CyCtrlrPhyFolder singleton = CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrPhyFolder>(CONTROLLER, () => { return new CyCtrlrPhyFolder(); });
                return singleton;
            }
        }

        #endregion

        #region Instance Methods

        #region Business Rules
        /// <summary>
        /// Determines if a source moving item can be adopted by the destination
        /// </summary>
        /// <param name="destinationItem"></param>
        /// <param name="movingItem"></param>
        /// <returns></returns>
        public override bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            // Only files are checked here. Moving folders and other items is left to the base
            // rule.
            if (movingItem is CyPrjMgmtFile)
            {
                string ext = System.IO.Path.GetExtension(movingItem.VirtualName);
                CyComponentRepTypeEnums storage = CyComponentRepTypeInfo.GetRepType(ext);

                //We cannot move a normal source file into the Api container.
                if (storage != CyComponentRepTypeEnums.NONE && CyBasic.StringEqual(destinationItem.DisplayName, CyPrjMgmtResource.Api))
                {
                    return false;
                }

                //We can only move symbols to the root component folders.
                if (storage == CyComponentRepTypeEnums.SYMBOL && !(destinationItem is CyPrjMgmtComponent))
                {
                    return false;
                }
            }

            return base.CanAdopt(destinationItem, movingItem);       
        }

        /// <summary>
        /// Determines if <paramref name="filename"/> can be adopted by the <paramref name="parentItem"/>
        /// </summary>
        /// <param name="parentItem"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public override bool CanAdopt(CyPrjMgmtItem parentItem, string filename)
        {
            //Allow a parent of any type
            return true;
        }
        #endregion

        #region GUI

        /// <summary>
        /// Creates the tree node for this item.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="mode"></param>
        /// <param name="baseFont"></param>
        /// <returns></returns>
        public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, System.Drawing.Font baseFont)
        {
            CyTreeFolderNode node = new CyTreeFolderNode(item);
            return node;
        }

        /// <summary>
        /// Gets the context menu.
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="item"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework,
                                                        CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            if (mode == CyWrkspcViewMode.Output)
            {
                return null;
            }

            var guid = new System.Guid("{FE781DEB-74CE-4132-97F1-9FAA8FB6DA54}");
            var menuId = new CyUniqueID("physical folder", guid, "physical folder popup menu");
            CyPopupMenu menu = new CyPopupMenu(framework, menuId);

            CyButtonCommand cutcmd = framework.GetCommand(CyCommandIDs.EditCut) as CyButtonCommand;
            CyButtonCommand copycmd = framework.GetCommand(CyCommandIDs.EditCopy) as CyButtonCommand;
            CyButtonCommand pastecmd = framework.GetCommand(CyCommandIDs.EditPaste) as CyButtonCommand;
            CyButtonCommand deletecmd = framework.GetCommand(CyCommandIDs.EditDelete) as CyButtonCommand;
            
            CyButtonCommand buildcmd = framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId) as CyButtonCommand;
            CyButtonCommand propscmd = framework.GetCommand(CyPrjMgr.PropertiesContextMenuId) as CyButtonCommand;

            //Add Command
            CyButtonCommand addNewComponentItemCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.AddNewComponentItemId, CyPrjMgmtResource.CmdTextAddBlockItem);

            // The Api folder, matched case-insensitively, gets no "add component item" entry. This
            // mirrors the CanAdopt rule that keeps ordinary component files out of it.
            if (item.DisplayName.Equals(CyPrjMgmtResource.Api, System.StringComparison.OrdinalIgnoreCase) == true)
            {
                menu.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] 
				{ 
					cutcmd.CreateCommandLink(),
					copycmd.CreateCommandLink(),
					pastecmd.CreateCommandLink(),
					deletecmd.CreateCommandLink(),
					buildcmd.CreateCommandLink(true),
					propscmd.CreateCommandLink()
				});

            }
            else
            {
                menu.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] 
				{ 
					addNewComponentItemCmd.CreateCommandLink(),
					cutcmd.CreateCommandLink(true),
					copycmd.CreateCommandLink(),
					pastecmd.CreateCommandLink(),
					deletecmd.CreateCommandLink(),
					buildcmd.CreateCommandLink(true),
					propscmd.CreateCommandLink()
				});
            }

            return menu;
        }

        /// <summary>
        /// Gets whether a command id is valid for the item or not based
        /// upon absolute command ids
        /// </summary>
        /// <param name="commandId"></param>
        /// <returns>true if the id is valid</returns>
        public override bool IsValid(CyCommandID commandId)
        {
            // No command id is valid for physical folders.
            return false;
        }

        #endregion

        #region Add/Delete/Drag/Drop/Cut/Copy/Paste/Exclude/Remove/Rename/NewFolder/NewXXXX Item Logic
        /// <summary>
        /// Determines if the item to be deleted
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override CyStsMsgDisp.CyDialogResult DeleteItem(CyPrjMgmtItem item)
        {
            // Removes the folder from disk, identified by its display name and its parent's
            // display name. The item must therefore have a parent.
            return prj.RemoveFolderFromDisk(CyApp.CurrentMsgMgr, item.DisplayName, item.Parent.DisplayName);
             
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// The controller for a customizer/builder physical folder object.
    /// </summary>
    class CyCtrlrCustomizerPhyFolder : CyCtrlrPhyFolder
    {
        #region Members and Constants
        /// <summary>
        /// UID for identifing the class
        /// </summary>
        private const string CONTROLLER = "ed30112f-a78b-4373-8fb2-95e877582f54";
        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton instance of the controller.
        /// </summary>
        public static new CyCtrlrCustomizerPhyFolder Instance
        {
            get
            {
                // Uses its own key, so it is a separate instance from the CyCtrlrPhyFolder
                // singleton even though it derives from that class.
                CyCtrlrCustomizerPhyFolder singleton = CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrCustomizerPhyFolder>(CONTROLLER, () => { return new CyCtrlrCustomizerPhyFolder(); });                
                return singleton;
            }
        }
        #endregion

        #region GUI
        /// <summary>
        /// Gets the context menu.
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="item"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework,
                                                        CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            // This override does not check for Output mode, so a menu is built in every view mode.
            var guid = new System.Guid("{B54F4678-4F88-4e98-948D-E29B7ED483EA}");
            var menuId = new CyUniqueID("Customizer physical folder", guid,
                                        "Customizer physical folder popup menu");
            CyPopupMenu menu = new CyPopupMenu(framework, menuId);

            CyButtonCommand cutcmd = framework.GetCommand(CyCommandIDs.EditCut) as CyButtonCommand;
            CyButtonCommand copycmd = framework.GetCommand(CyCommandIDs.EditCopy) as CyButtonCommand;
            CyButtonCommand pastecmd = framework.GetCommand(CyCommandIDs.EditPaste) as CyButtonCommand;
            CyButtonCommand deletecmd = framework.GetCommand(CyCommandIDs.EditDelete) as CyButtonCommand;
            CyButtonCommand addcmd = framework.GetCommand(CyPrjMgr.AddNewItemId) as CyButtonCommand;
            CyButtonCommand existcmd = framework.GetCommand(CyPrjMgr.AddExistingItemId) as CyButtonCommand;
            CyButtonCommand newFolderCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.NewPhyFolderId, CyPrjMgmtResource.CmdTextNewPhyFolder);

            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink addCmdLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(framework.GetCommand(CyPrjMgr.MenuAddId) as ActiproSoftware.UIStudio.Bar.BarPopupButtonCommand);
            // The Add submenu offers a new item or a new physical folder. There is no
            // existing-item entry, even though existcmd is fetched.
            addCmdLink.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] { addcmd.CreateCommandLink(), newFolderCmd.CreateCommandLink()});

            // Customizer folders get no Build Settings or Properties entries. Delete starts a new
            // group.
            menu.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] 
				{ 
					addCmdLink,
					cutcmd.CreateCommandLink(true),
					copycmd.CreateCommandLink(),
					pastecmd.CreateCommandLink(),
					deletecmd.CreateCommandLink(true),
				});

            return menu;
        }

        #endregion
    }
}
