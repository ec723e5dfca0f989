/*
 * Turns a two-port subtree into a one-port node with one child. It keeps Ct and Tp and moves the
 * output entries up with each R2i set to zero.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public class CyRCTreeNodeWTO : CyRCTreeNode1Port
    {
        public override int NumChildren { get { return 1; } }

        public CyRCTreeNodeWTO(CyRCTreeNode2Port a)
        {
            A   =   a;
            Ct  =   a.Ct;
            Tp  =   a.Tp;
            foreach (CyRCTreeOutput     aOutput in a.Outputs.Values)
            {
                CyRCTreeOutput    output      =   aOutput;
                // A leaf keeps its own entries because new objects are made here; a non-leaf's
                // entries are zeroed in place and then cleared from it.
                if  (a.IsLeaf)
                {
                    output  =   new CyRCTreeOutput(output);
                }
                output.R2i  =   0;
                Outputs.Add(output.Id, output);
            }
            if  (!  a.IsLeaf)
            {
                a.Outputs.Clear();
            }
        }

        public override string Print()
        {
            return  string.Format(System.Globalization.CultureInfo.InvariantCulture,"(WTO {0})", A.Print());
        }
    }
}
