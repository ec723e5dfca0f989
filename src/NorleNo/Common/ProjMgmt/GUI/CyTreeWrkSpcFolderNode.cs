/*
 * Folder node type that adds nothing to CyTreeFolderNode; its constructor forwards the given
 * project management item to the base constructor.
 */
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;


namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyTreeWrkSpcFolderNode : CyTreeFolderNode
    {
        public CyTreeWrkSpcFolderNode(CyPrjMgmtItem item)
            :
            base(item)
        {
        }
    }
}
