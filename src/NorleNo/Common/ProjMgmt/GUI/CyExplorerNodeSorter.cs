/*
 * Orders explorer tree nodes by the project items stored in their Tag, leaving each comparison to
 * the items' own CompareTo.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    class CyExplorerNodeSorter : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            TreeNode tx = x as TreeNode;
            TreeNode ty = y as TreeNode;
            // Both nodes must carry a CyPrjMgmtItem Tag, or the cast throws.
            CyPrjMgmtItem px = (CyPrjMgmtItem)tx.Tag;
            CyPrjMgmtItem py = (CyPrjMgmtItem)ty.Tag;
            return px.CompareTo(py);
        }

        #endregion
    }
}
