/*
 * Folder node for the project tree that adds no state or behavior, handing its project management
 * item unchanged to the CyTreeFolderNode constructor.
 */
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;


namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyTreePhyFolderNode : CyTreeFolderNode
    {
        public CyTreePhyFolderNode(CyPrjMgmtItem item)
            :
            base(item)
        {
        }
    }
}
