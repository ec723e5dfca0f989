using System;
using System.Windows.Forms;

namespace NorleNo.Gde.Schematic.Symbolcatalog
{
    /// <summary>
    /// Orders the nodes of a catalog tree: folders before components, each by name ignoring case.
    /// </summary>
    public class CyNodeSorter : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            TreeNode a = x as TreeNode;
            TreeNode b = y as TreeNode;
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            bool aFolder = a.Nodes.Count > 0;
            bool bFolder = b.Nodes.Count > 0;
            if (aFolder != bFolder)
            {
                return aFolder ? -1 : 1;
            }
            return String.Compare(a.Text, b.Text, StringComparison.OrdinalIgnoreCase);
        }
    }
}
