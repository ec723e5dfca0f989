using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// A tree folder node class specific to the "Generated" item.
    /// </summary>
    public class CyTreeFolderGeneratedNode : CyTreeFolderNode
    {
        /// <summary>
        /// Basic initialization.
        /// </summary>
        public CyTreeFolderGeneratedNode(CyPrjMgmtItem item)
            : base(item)
        {
            // Nothing more to do.
        }
    }
}
