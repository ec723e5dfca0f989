using System;
using NorleNo.Common.Base;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public class CyRCTreeOutput
    {
        public string Id { get; set; }

        public object Data { get; set; }

        public double Rii { get; set; }

        public double Tdi { get; set; }

        public double TriRii { get; set; }

        public double R2i { get; set; }

        public CyRCTreeOutput() { }

        public CyRCTreeOutput(CyRCTreeOutput other)
        {
            Id = other.Id;
            Data = other.Data;
            Rii = other.Rii;
            Tdi = other.Tdi;
            TriRii = other.TriRii;
            R2i = other.R2i;
        }
    }

    /// <summary>
    /// http://klabs.org/richcontent/MAPLDCon07_ms/session7_papers_pdf/3_zhao_modeling.pdf
    /// 
    /// This is an implementation of an RC Tree based on the paper above.
    /// </summary>
    public abstract class CyRCTreeNode
    {
        public abstract int NumPorts { get; }

        public double Ct { get; protected set; }

        /* Elmore Properties */
        public double Tp { get; protected set; }

        public double R22 { get; protected set; }

        /// <summary>
        /// Aka Elmore minimum delay, TDi.  If you don't want to compute this for all outputs,
        /// you could get it from the output node instead.
        /// </summary>
        public double Td2 { get; protected set; }

        /* Rubinstein Powell Properties */
        public double Tr2R22 { get; protected set; }

        public IDictionary<string, CyRCTreeOutput> Outputs { get; private set; }

        public virtual int NumChildren { get { return 0; } }

        public bool IsLeaf { get { return NumChildren == 0; } }

        public CyRCTreeNode A { get; protected set; }

        public CyRCTreeNode B { get; protected set; }

        protected CyRCTreeNode()
        {
            Outputs = new Dictionary<string, CyRCTreeOutput>();
        }

        public abstract string Print();

        /// <summary>
        /// Both results stay NaN when vt is outside 0 to 1 or the output id is unknown. Unlike
        /// GetMaxDelays and GetMinDelays, vt is not clamped here.
        /// </summary>
        public void GetDelay(string outputId, double vt, out double minDelay, out double maxDelay)
        {
            minDelay = double.NaN;
            maxDelay = double.NaN;

            if (vt < 0.0 || vt > 1.0)
                return;

            CyRCTreeOutput output;
            if (!Outputs.TryGetValue(outputId, out output))
                return;

            // Tri is the output's TriRii divided by Rii, so an output whose Rii is 0 produces a
            // NaN or infinite Tri.
            double Tri = output.TriRii / output.Rii;

            // The threshold decides between the logarithmic branch and the linear branch of the
            // bound. At vt of 1 the log argument divides by zero.
            if (vt >= 1f - Tri / Tp)
                minDelay = output.Tdi - Tri + Tri * Math.Log(Tri / (Tp * (1.0 - vt)));
            else
                minDelay = output.Tdi - (Tp * (1.0 - vt));

            if (vt >= 1f - output.Tdi / Tp)
                maxDelay = Tp - Tri + Tp * Math.Log(output.Tdi / (Tp * (1.0 - vt)));
            else
                maxDelay = output.Tdi / (1.0 - vt) - Tri;
        }

        public IEnumerable<KeyValuePair<CyRCTreeOutput, double>> GetMaxDelays(double vt)
        {
            // vt is clamped into 0 to 1 rather than rejected as in GetDelay.
            vt = Math.Max(vt, 0.0);
            vt = Math.Min(vt, 1.0);

            foreach (var o in Outputs.Values)
            {
                double Tri = o.TriRii / o.Rii;

                double maxDelay;
                if (vt >= 1f - (o.Tdi / Tp))
                    maxDelay = Tp - Tri + Tp * Math.Log(o.Tdi / (Tp * (1.0 - vt)));
                else
                    maxDelay = (o.Tdi / (1.0 - vt)) - Tri;

                yield return new KeyValuePair<CyRCTreeOutput, double>(o, maxDelay);
            }
        }

        public IEnumerable<KeyValuePair<CyRCTreeOutput, double>> GetMinDelays(double vt)
        {
            vt = Math.Max(vt, 0.0);
            vt = Math.Min(vt, 1.0);

            foreach (var o in Outputs.Values)
            {
                double Tri = o.TriRii / o.Rii;

                double minDelay;
                if (vt >= 1f - (Tri / Tp))
                    minDelay = o.Tdi - Tri + Tri * Math.Log(Tri / (Tp * (1.0 - vt)));
                else
                    minDelay = o.Tdi - (Tp * (1.0 - vt));

                yield return new KeyValuePair<CyRCTreeOutput, double>(o, minDelay);
            }
        }
    }

    public abstract class CyRCTreeNode1Port : CyRCTreeNode
    {
        public override int NumPorts { get { return 1; } }
    }

    public abstract class CyRCTreeNode2Port : CyRCTreeNode
    {
        public override int NumPorts { get { return 2; } }
    }

    /// <summary>
    /// A 1-port RC tree that represents a wire edge or pin that is only connected with capacitive load.
    /// </summary>
    public class CyRCTreeNodeC : CyRCTreeNode1Port
    {
        public CyRCTreeNodeC(double c)
        {
            Ct = c;
        }

        public override string Print()
        {
            return string.Format(CultureInfo.InvariantCulture, "(C {0})", Ct);
        }
    }

    /// <summary>
    /// A 2-port RC tree that represents a wire edge or pin that is only connected with resistive load.
    /// </summary>
    public class CyRCTreeNodeR : CyRCTreeNode2Port
    {
        public CyRCTreeNodeR(double r)
        {
            R22 = r;
        }

        public override string Print()
        {
            return string.Format(CultureInfo.InvariantCulture, "(R {0})", R22);
        }
    }

    /// <summary>
    /// A 1-port RC tree that marks a single output of the tree.
    /// </summary>
    public class CyRCTreeNodeOut : CyRCTreeNode1Port
    {
        public CyRCTreeNodeOut(string id)
        {
            Outputs.Add(id, new CyRCTreeOutput() { Id = id });
        }

        public CyRCTreeNodeOut(string id, object data)
        {
            Outputs.Add(id, new CyRCTreeOutput() { Id = id, Data = data });
        }

        public override string Print()
        {
            var e = Outputs.Values.GetEnumerator();
            e.MoveNext();
            // The single output id is printed with every character outside -_.+0-9A-Za-z replaced
            // by "_".
            return string.Format(CultureInfo.InvariantCulture, "(OUT {0})", m_invalidChars.Replace(e.Current.Id, "_"));
        }

        private static readonly Regex m_invalidChars = new Regex("[^-_.+0-9A-Za-z]", RegexOptions.Compiled);
    }

    /// <summary>
    /// A 2-port RC tree that represents a uniformly distributed RC line.
    /// </summary>
    public class CyRCTreeNodeURC : CyRCTreeNode2Port
    {
        public CyRCTreeNodeURC(double r, double c)
        {
            Ct = c;

            // For a uniform line, Tp and Td2 are both RC/2 and Tr2R22 is R²C/3. For example, R=2
            // and C=3 give Tp=3 and Tr2R22=4.
            Tp = r * c / 2.0;

            R22 = r;
            Td2 = r * c / 2.0;
            Tr2R22 = r * r * c / 3.0;
        }

        public override string Print()
        {
            return string.Format(CultureInfo.InvariantCulture, "(URC {0} {1})", R22, Ct);
        }
    }

    /// <summary>
    /// A 1-port RC tree resulting from the parallel combination of two 1-port trees.
    /// </summary>
    public class CyRCTreeNodeP : CyRCTreeNode1Port
    {
        public override int NumChildren { get { return 2; } }

        public CyRCTreeNodeP(CyRCTreeNode1Port a, CyRCTreeNode1Port b)
        {
            A = a;
            B = b;

            // Only Ct and Tp are summed; R22, Td2 and Tr2R22 stay at zero for a parallel node.
            Ct = a.Ct + b.Ct;
            Tp = a.Tp + b.Tp;

            foreach (var o in a.Outputs.Values)
            {
                // Recreating the RCTreeOutput may seem like a huge waste of time but
                // we don't want to accidentally polute the inner A node with state from
                // a parent tree.
                var output = o;
                // Outputs from leaves are copied so the leaf keeps its own entry. Outputs from
                // inner nodes are moved instead, and the child's dictionary is cleared, so each
                // output object belongs to only one tree level.
                if (a.IsLeaf)
                    output = new CyRCTreeOutput(output);
                // Add throws if both branches contain the same output id.
                Outputs.Add(output.Id, output);
            }
            if (!a.IsLeaf)
                a.Outputs.Clear();

            foreach (var o in b.Outputs.Values)
            {
                var output = o;
                if (b.IsLeaf)
                    output = new CyRCTreeOutput(output);
                Outputs.Add(output.Id, output);
            }
            if (!b.IsLeaf)
                b.Outputs.Clear();
        }

        /// <summary>
        /// The children are folded left into nested P nodes, so [a, b, c] becomes P(P(a, b), c). An
        /// empty list returns null and a single child is returned unchanged.
        /// </summary>
        public static CyRCTreeNode1Port CombineParallel(IList<CyRCTreeNode1Port> children)
        {
            if (children.Count == 0)
                return null;

            CyRCTreeNode1Port result = children[0];
            for (int i = 1; i < children.Count; i++)
            {
                result = new CyRCTreeNodeP(result, children[i]);
            }

            return result;
        }

        public override string Print()
        {
            return string.Format(CultureInfo.InvariantCulture, "(P {0} {1})", A.Print(), B.Print());
        }
    }
}
