/*
 * Provides the datasheet controller, one instance per app, stored in the app's data repository
 * under a fixed key. Constructing it registers OpenFileClicked as the handler for the OpenFile
 * command. GetCtrlContextMenu builds a popup menu that links that same command, and IsValid
 * enables the command only while the explorer window is in datasheet view mode. When the command
 * is clicked, the handler opens the datasheet of the selected explorer node if that node is a
 * datasheet node.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    internal class CyCtrlrDatasheet : ICyCommandTarget
    {
        private const string CONTROLLER = "EC2710AA-ACDD-46fa-AAD1-CB498CCF2E3C";

        public static CyCtrlrDatasheet Instance
        {
            get
            {
                // The lambda supplies a new instance, whose constructor registers the command
                // handler, when the repository has none under this key.
                return CyApp.GetCurrentApp().GetFromDataRepository(CONTROLLER,
                        () => new CyCtrlrDatasheet());
            }
        }

        #region Constructor(s)

        public CyCtrlrDatasheet()
        {
            // register commands
            WellaTo.MainFramework.RegisterCommandHandler(CyPrjMgr.OpenFile, this, OpenFileClicked);
        }

        #endregion

        #region Context Menus
        
        public CyPopupMenu GetCtrlContextMenu(WellaTo framework)
        {
            var guid = new Guid("{EAD70023-0338-47e7-BBCC-F0CE2EECAF1E}");
            var uid = new CyUniqueID("CyCtrlrDataSheet", guid, "Datasheet Context Menu");
            var cm = new CyPopupMenu(framework, uid);

            cm = ComponentMenu(framework, cm);

            return cm;
        }

        private CyPopupMenu ComponentMenu(WellaTo framework, CyPopupMenu menu)
        {
            var command = framework.GetCommand(CyPrjMgr.OpenFile) as CyButtonCommand;
            menu.CommandLinks.Add(command.CreateCommandLink());

            return menu;
        }

        #endregion

        #region Interface ICyCommandTarget

        private void OpenFileClicked(object sender, CyCommandClickedEventArgs e)
        {
            var node = CyPrjMgr.GetAppPlugin().ExplorerWindow.SelectedNode;
            var dsNode = node as CyTreeDataSheetNode;

            // Any other node type, or no selection, is ignored.
            if (dsNode != null)
            {
                dsNode.OpenDataSheet(WellaTo.MainFramework);
            }
        }

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // Runs the handler directly with the original sender and arguments. It adds no checks
            // of its own.
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            if (CyPrjMgr.GetAppPlugin().ExplorerWindow.SelectedWrkspcViewMode == CyWrkspcViewMode.Datasheet
                && commandId == CyPrjMgr.OpenFile)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
