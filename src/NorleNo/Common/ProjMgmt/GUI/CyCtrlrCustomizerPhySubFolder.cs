/*
 * Builds the right-click menu for a customizer physical sub-folder in the project tree, and keeps
 * one controller per application in the application's data repository under a fixed key. The menu
 * puts "add new item" and "new physical folder" under an Add popup, followed by cut, copy, paste,
 * delete and rename.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;
using ActiproSoftware.UIStudio.Bar;
using System.Windows.Forms;

#endregion

namespace NorleNo.Common.ProjMgmt.GUI
{
    class CyCtrlrCustomizerPhySubFolder : CyCtrlrPhyFolder
    {				
		private const string CONTROLLER = "2003ec6c-25f4-4923-b278-58dca6f69684";
		
		/// <summary>
		/// Asks the current application's data repository for the entry stored under CONTROLLER,
		/// and passes a factory that builds a new controller.
		/// </summary>
		public static CyCtrlrCustomizerPhySubFolder Instance
		{
			get
			{
				return CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrCustomizerPhySubFolder>(
					CONTROLLER, () => { return new CyCtrlrCustomizerPhySubFolder(); });
			}
        }

        /// <summary>
        /// Builds a new menu on every call with a fixed menu Guid. Item and mode are not read, so
        /// every customizer sub-folder gets the same menu.
        /// </summary>
        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            Guid menuId = new Guid("{7B9B30E3-F249-4dbf-9BD1-E98B7A07D03B}");
            CyUniqueID uniq = new CyUniqueID("Customizer physical sub-folder", menuId, "Customizer physical sub-folder popup menu");
            CyPopupMenu menu = new CyPopupMenu(framework, uniq);            

            CyButtonCommand editCut = (CyButtonCommand)framework.GetCommand(CyCommandIDs.EditCut);
            CyButtonCommand editCopy = (CyButtonCommand)framework.GetCommand(CyCommandIDs.EditCopy);
            CyButtonCommand editPaste = (CyButtonCommand)framework.GetCommand(CyCommandIDs.EditPaste);
            CyButtonCommand editDelete = (CyButtonCommand)framework.GetCommand(CyCommandIDs.EditDelete);
            CyButtonCommand addExistingItem = (CyButtonCommand)framework.GetCommand(CyPrjMgr.AddExistingItemId);
            CyButtonCommand newPhyFolder = CyButtonCommand.Obtain(framework, CyPrjMgr.NewPhyFolderId, CyPrjMgmtResource.CmdTextNewPhyFolder);
            CyButtonCommand rename = CyButtonCommand.Obtain(framework, CyPrjMgr.RenameId, CyPrjMgmtResource.CmdTextRename);
            CyButtonCommand addNewItem = (CyButtonCommand)framework.GetCommand(CyPrjMgr.AddNewItemId);

            BarPopupButtonLink menuAdd = new BarPopupButtonLink((BarPopupButtonCommand)framework.GetCommand(CyPrjMgr.MenuAddId));
            // The Add popup holds exactly two entries, in this order: new item, then new physical
            // folder.
            menuAdd.CommandLinks.AddRange(new BarCommandLink[] { addNewItem.CreateCommandLink(), newPhyFolder.CreateCommandLink() });

            // The links appear in this array order, with the Add popup first and Rename last.
            menu.CommandLinks.AddRange(
                new BarCommandLink[] { 
                menuAdd, 
                editCut.CreateCommandLink(true), 
                editCopy.CreateCommandLink(), 
                editPaste.CreateCommandLink(), 
                editDelete.CreateCommandLink(true),
                rename.CreateCommandLink(true)
            });

            return menu;
        }
    }
}
