/*
 * Wraps a one-port subtree as a two-port node with a single child. It keeps the child's Ct and Tp
 * and passes its output entries up unchanged; R22, Td2 and Tr2R22 are not assigned here.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    internal class CyRCTreeNodeWP : CyRCTreeNode2Port
    {
        public override int NumChildren { get { return 1; } }

        public CyRCTreeNodeWP(CyRCTreeNode1Port a)
        {
            A   =   a;
            Ct  =   a.Ct;
            Tp  =   a.Tp;
            foreach (CyRCTreeOutput output in a.Outputs.Values)
            {
                CyRCTreeOutput    temp    =   output;
                // Leaf entries are copied into new objects, while a non-leaf's entries are moved
                // up and then cleared from it.
                if  (a.IsLeaf)
                {
                    temp    = new CyRCTreeOutput(temp);
                }
                Outputs.Add(temp.Id, temp);
            }
            if  (!  a.IsLeaf)
            {
                a.Outputs.Clear();
            }
        }

        public override string Print()
        {
            return  string.Format(System.Globalization.CultureInfo.InvariantCulture, "(WP {0})", A.Print());
        }
    }
}
