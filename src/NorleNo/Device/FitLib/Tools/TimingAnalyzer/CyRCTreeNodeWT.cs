/*
 * Attaches a one-port subtree b after a two-port subtree a and produces a one-port node. Entries
 * from a gain terms scaled by b.Ct, and entries from b are shifted by a's totals. Every entry's
 * R2i is reset to zero in the result.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public class CyRCTreeNodeWT : CyRCTreeNode1Port
    {
        public override int NumChildren { get { return 2; } }

        public CyRCTreeNodeWT(CyRCTreeNode2Port a, CyRCTreeNode1Port b)
        {
            A   =   a;
            B   =   b;
            Ct  =   a.Ct + b.Ct;
            // Example: a.Tp=1, b.Tp=2, a.R22=3 and b.Ct=4 give Tp=1+2+12=15.
            Tp  =   a.Tp + b.Tp + (a.R22 * b.Ct);
            foreach (CyRCTreeOutput   aOutput in a.Outputs.Values)
            {
                CyRCTreeOutput    output      =   aOutput;
                if  (a.IsLeaf)
                {
                    output  =   new CyRCTreeOutput(output);
                }
                // These two updates read R2i before it is zeroed below; moving the reset earlier
                // would drop them.
                output.Tdi      +=   (output.R2i * b.Ct);
                output.TriRii   +=   (output.R2i * output.R2i * b.Ct);
                output.R2i      =   0;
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
                // Reads output.Tdi before the next line adds a's delay, so this line must stay
                // above that update.
                output.TriRii   +=   (a.Tr2R22 + 2 * a.R22 * output.Tdi + a.R22 * a.R22 * b.Ct);
                output.Tdi      +=   (a.Td2     + a.R22 * b.Ct);
                output.R2i      =   0;
                Outputs.Add(output.Id, output);
            }
            if  (!  b.IsLeaf)
            {
                b.Outputs.Clear();
            }
        }

        public override string Print()
        {
            return  string.Format(System.Globalization.CultureInfo.InvariantCulture, "(WT {0} {1})", A.Print(), B.Print());
        }
    }
}
