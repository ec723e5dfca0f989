/*
 * Shows the project tree in component mode. IrrelevantNodeForMode prunes every item that is not a
 * project, workspace, workspace folder or component, or a descendant of a component.
 * UpdateTreeView bolds the node of an executable project's top component before handing off to the
 * base refresh.
 */
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using System.Drawing;

namespace NorleNo.Common.ProjMgmt.GUI
{
    [Guid("F3090924-1335-4b81-81D3-530FEEA97965")]
    public class CyTreeViewComponent : CyPrjMgmtTreeView
    {
        public CyTreeViewComponent(WellaTo framework, CyExplorerWindow parent) :
            base(framework, parent)
        {
            m_mode = CyWrkspcViewMode.Components;
        }

        protected override bool IrrelevantNodeForMode(CyPrjMgmtItem item)
        {
            CyPrjMgmtProjectPrivoNoExe privonoExe = item as CyPrjMgmtProjectPrivoNoExe;

            if (privonoExe != null)
            {
                // An executable whose selected device's series disallows user customization is
                // hidden, unless the AddHdlPackages feature is set. With no selected device, the
                // type checks below decide.
                if (privonoExe.SelectedDevice != null && !privonoExe.SelectedDevice.MarketingSeries.AllowUserCustomization && !CyApp.Current.IsFeatureCfgSet(CyAppFeatureCfg.AddHdlPackages))
                {
                    return true;
                }
            }

            return !((item is CyPrjMgmtProject) || (item is CyPrjMgmtWrkspc) || (item is CyPrjMgmtWrkspcFolder) || (item is CyPrjMgmtComponent)
                || item.IsDescendantOfType(typeof(CyPrjMgmtComponent))) || base.IrrelevantNodeForMode(item);
        }

        protected override void UpdateTreeView(CyPrjMgmtItem currentItem, CyTreeNode currentItemsNode,
            bool collapseChildren = false)
        {
            if ((currentItem.Project is CyPrjMgmtProjectPrivoNoExe) && (currentItem is CyPrjMgmtComponent))
            {
                CyPrjMgmtProjectPrivoNoExe exe = (CyPrjMgmtProjectPrivoNoExe) currentItem.Project;
                Font oldFont = currentItemsNode.NodeFont;
                // A new Font is made from the control font on each refresh, bold only for the
                // project's top component.
                currentItemsNode.NodeFont = new Font(Font, exe.TopComponent == currentItem ? FontStyle.Bold : FontStyle.Regular);
                // The previous node font is disposed unless it is the control's own Font, which
                // the tree still uses.
                if (oldFont != null && oldFont != Font)
                {
                    oldFont.Dispose();
                }
            }
            // collapseChildren is always passed as false, whatever the caller asked.
            base.UpdateTreeView(currentItem, currentItemsNode, false);
        }
    }
}
