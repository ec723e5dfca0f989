/*
 * Specialises the project context menu for this project kind. The controller is taken from the
 * current app's data repository under a fixed key. GetCtrlContextMenu starts from the base menu,
 * drops the set-as-active link, puts component commands on top in component mode, and returns no
 * menu for output mode.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyCtrlrProjectPrivoNoLib : CyCtrlrProject
    {
        #region Singleton code

        private const string CONTROLLER = "43942AE8-4EB5-49fe-995A-E7A035E53CF8";

        public static CyCtrlrProjectPrivoNoLib Instance
        {
            get
            {
                // The lambda is handed to the repository to create a controller for this key. The
                // key string ties every caller to the same stored entry.
                return CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrProjectPrivoNoLib>(CONTROLLER,
                    () => { return new CyCtrlrProjectPrivoNoLib(); });
            }
        }

        #endregion

        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item, 
            CyWrkspcViewMode mode)
        {
            CyPopupMenu menu = base.GetCtrlContextMenu(framework, item, mode);

            // Output is skipped because its menu is discarded below anyway.
            if (mode != CyWrkspcViewMode.Output)
            {
                CyButtonCommand activePrjCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.SetAsActivePrjId, CyPrjMgmtResource.CmdTextSetAsActivePrj);
                // The link is found by the command's full ID name, and a missing link leaves the
                // menu as it is.
                int index = menu.CommandLinks.IndexOf(activePrjCmd.CommandID.FullName, true);
                if (index >= 0)
                {
                    menu.CommandLinks.RemoveAt(index);
                }
            }

            // Source and Datasheet keep the trimmed menu. Output yields null, so callers get no
            // menu for that mode.
            switch (mode)
            {
                case CyWrkspcViewMode.Source:
                    break;
                case CyWrkspcViewMode.Components:
                    menu = ComponentMenu(framework, menu);
                    break;
                case CyWrkspcViewMode.Output:
                    menu = null;
                    break;
            }

            return menu;
        }

        private static CyPopupMenu ComponentMenu(WellaTo framework, CyPopupMenu menu)
        {
            CyButtonCommand addComponentCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.AddNewComponentItemId, CyPrjMgmtResource.CmdTextAddBlockItem);
            // Inserting at 0 and then at 1 puts add-component first and import second, above every
            // base link.
            menu.CommandLinks.Insert(0, addComponentCmd.CreateCommandLink());

            CyButtonCommand importComponentCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.ImportComponentId, CyPrjMgmtResource.CmdTextImportBlock);
            menu.CommandLinks.Insert(1, importComponentCmd.CreateCommandLink());

            return menu;
        }
    }
}
