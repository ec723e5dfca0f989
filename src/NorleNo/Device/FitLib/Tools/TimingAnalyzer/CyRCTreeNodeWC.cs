/*
 * Joins two two-port subtrees into one two-port node by summing their terms, with cross terms that
 * scale a.R22 by b's Ct, Td2 or an entry's Tdi. Output entries from both children move up into
 * this node: a's are adjusted by b.Ct, and b's are shifted by a's totals.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public class CyRCTreeNodeWC : CyRCTreeNode2Port
    {
        public override int NumChildren { get { return 2; } }

        public CyRCTreeNodeWC(CyRCTreeNode2Port a, CyRCTreeNode2Port b)
        {
            A   =   a;
            B   =   b;
            Ct  =   a.Ct + b.Ct;
            Tp  =   a.Tp + b.Tp + a.R22 * b.Ct;
            R22 =   a.R22 + b.R22;
            Td2 =   a.Td2 + b.Td2 + a.R22 * b.Ct;
            // Example: a.R22=2, b.Td2=1, b.Ct=3 and both Tr2R22=0 give 0+0+2*2*1+2*2*3=16.
            Tr2R22  =   a.Tr2R22 + b.Tr2R22 + 2 * a.R22 * b.Td2 + a.R22 * a.R22 * b.Ct;
            foreach (CyRCTreeOutput  aOutput in a.Outputs.Values)
            {
                CyRCTreeOutput    output      =   aOutput;
                // A leaf's entries are replaced by new objects, so the leaf itself is not altered.
                // A non-leaf's entries are changed in place and then cleared from it, so each
                // entry is held by one node.
                if  (a.IsLeaf)
                {
                    output  =   new CyRCTreeOutput(output);
                }
                output.Tdi      +=   (output.R2i*b.Ct);
                output.TriRii   +=   (output.R2i*output.R2i*b.Ct);
                Outputs.Add(output.Id, output);
            }
            if  (!  a.IsLeaf)
            {
                a.Outputs.Clear();
            }
            foreach (CyRCTreeOutput     bOutput in b.Outputs.Values)
            {
                CyRCTreeOutput    output      =   bOutput;
                if  (b.IsLeaf)
                {
                    output  =   new CyRCTreeOutput(output);
                }
                output.Rii      +=   a.R22;
                // Uses the output's own delay within b, so this line must stay above the update
                // to output.Tdi below it.
                output.TriRii   +=   (a.Tr2R22 + 2 * a.R22 * output.Tdi + a.R22 * a.R22 * b.Ct);
                output.Tdi      +=   (a.R22*b.Ct + a.Td2);
                output.R2i      +=   a.R22;
                Outputs.Add(output.Id, output);
            }
            if  (!  b.IsLeaf)
            {
                b.Outputs.Clear();
            }
        }

        /// <summary>
        /// Builds a nested text form of the subtree, such as (WC x y).
        /// </summary>
        public override string Print()
        {
            return  string.Format(System.Globalization.CultureInfo.InvariantCulture, "(WC {0} {1})", A.Print(), B.Print());
        }
    }
}
