using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Provides a lightweight container for information relating to each node in the timing path result.
    /// </summary>
    [DebuggerDisplay("{" + "StaNode" +  "}")]
    public class CyStaPathNode : ICloneable
    {
        /* Note
         * Representing a timing node with a string is being deprecated.  It doesn't support things such as port
         * inversion bubbles easily and creates "weirdly" named nodes for hierarchical or bit vector ports.  A more
         * structured data should someday be used, such as the _CyPortConnection or that data returned by project.GetPortDir().
         * 09/20/2012 timing.simpleDB messes up inverted bubble values for hierarchical s-expression types.  See CyStaLibertyCLM
         */

        /// <summary>
        /// For example for port P with inverted bubble Y, the BaseName is P, and the Extension is ".Y".
        /// Including inverted bubble nodes, pin bit-vector ranges, and hierarchical subcomponent instance names,
        /// this representation of a timing node seems to be how TA uses the path to map to liberty pin names.
        /// When you call _GetTestcaseNonPhaseArray(), you get a TestcasePath where the nodes names are formatted this way.
        /// </summary>
        public readonly string BaseName, Extension;
        public readonly double ArrivalTime;
        public readonly CyStaNodeKind Kind; // Describes the node type, mostly useful for checking for if node is REGD.
        public readonly CyGraphNode<CyStaNode, CyStaEdge> StaNode;
        public readonly CyGraphEdge<CyStaNode, CyStaEdge> IncomingEdge;

        public CyStaPathNode(string baseName, string extension, double arrivalTime, CyStaNodeKind kind)
        {
            BaseName = baseName;
            Extension = extension;
            ArrivalTime = arrivalTime;
            Kind = kind;
        }

        /// <summary>
        /// An overrideArrival of NaN means no override; any other value replaces the arrival time
        /// read from the node.
        /// </summary>
        public CyStaPathNode(CyGraphNode<CyStaNode, CyStaEdge> node, double overrideArrival = Double.NaN)
            : this(node, null)
        {
            // This a hack for PA to allow overriding the arrival time,
            // otherwise CyStaPathNode() is read-only.
            if (!Double.IsNaN(overrideArrival))
            {
                ArrivalTime = overrideArrival;
            }
        }

        public CyStaPathNode(CyGraphNode<CyStaNode, CyStaEdge> node, CyGraphEdge<CyStaNode, CyStaEdge> incomingEdge)
        {
            StaNode = node;
            var comp = node.Data.Comp;
            // Nodes without a component get an empty BaseName, so Name is the extension alone.
            BaseName = comp != null ? comp.Name + ":" + comp.CompDefName : string.Empty;
            Extension = node.Data.Extension ?? string.Empty;
            ArrivalTime = node.Data.ArrivalTime;
            Kind = node.Data.Kind;
            IncomingEdge = incomingEdge;
        }

        protected CyStaPathNode(CyStaPathNode node)
        {
            BaseName = node.BaseName;
            Extension = node.Extension;
            ArrivalTime = node.ArrivalTime;
            Kind = node.Kind;
            StaNode = node.StaNode;
            IncomingEdge = node.IncomingEdge;
        }

        /// <summary>
        /// Used to create a new child node with a modified arrival time.
        /// </summary>
        public CyStaPathNode(CyStaPathNode source, double newArrivalTime)
            : this(source)
        {
            ArrivalTime = newArrivalTime;
        }

        public string Name { get { return BaseName + Extension; } }

        #region ICloneable Members

        public virtual object Clone()
        {
            return new CyStaPathNode(this);
        }
        #endregion
    }

    public class CyStaPath : ICloneable
    {
        private readonly List<CyStaPathNode> m_nodes;

        protected bool m_isSourceClockInverted;
        protected bool m_isSinkClockInverted;

        public CyStaPath()
        {
            // The list is created as a CyVector but exposed through List, so it must derive from
            // List<CyStaPathNode>.
            m_nodes = new CyVector<CyStaPathNode>();
        }

        protected CyStaPath(CyStaPath path)
        {
            // This is a shallow copy: the new list holds the same node objects, which is fine only
            // because CyStaPathNode fields are readonly.
            m_nodes = new List<CyStaPathNode>(path.m_nodes);
            m_isSourceClockInverted = path.m_isSourceClockInverted;
            m_isSinkClockInverted = path.m_isSinkClockInverted;
        }

        public List<CyStaPathNode> NodeList { get { return m_nodes; } }

        public virtual double ArrivalTime
        {
            get
            {
                // An empty path reports zero arrival.
                if (m_nodes.Count <= 0)
                    return 0;
                return m_nodes[m_nodes.Count - 1].ArrivalTime;
            }
        }

        /// <summary>
        /// The base path has no clocks; the getters return null and the setters discard the value.
        /// Only the subclasses store them.
        /// </summary>
        public virtual CyGraphNode<CyStaNode, CyStaEdge> SourceClock
        {
            get { return null; }
            set { }
        }

        public virtual CyGraphNode<CyStaNode, CyStaEdge> SinkClock
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// The base setters ignore the value, so an inversion flag can only be set through a
        /// subclass that overrides the setter.
        /// </summary>
        public virtual bool IsSourceClockInverted
        {
            get { return m_isSourceClockInverted; }
            set { }
        }

        public virtual bool IsSinkClockInverted
        {
            get { return m_isSinkClockInverted; }
            set { }
        }
        
        public void Add(params CyStaPathNode[] nodeList)
        {
            foreach (CyStaPathNode node in nodeList)
                m_nodes.Add(node);
        }

        public void Add(IEnumerable<CyStaPathNode> nodeList)
        {
            foreach (CyStaPathNode node in nodeList)
                m_nodes.Add(node);
        }

        public void Add(CyGraphNode<CyStaNode, CyStaEdge> node, CyGraphEdge<CyStaNode, CyStaEdge> incomingEdge)
        {
            m_nodes.Add(new CyStaPathNode(node, incomingEdge));
        }

        /// <summary>
        /// Add a path to the current path, evaluating arrival times for nodes to be continuous.
        /// This should probably only be used by a path generator.
        /// </summary>
        /// <param name="other"></param>
        public void Concat(CyStaPath other)
        {
            // Arrival times in other are treated as relative to its own start. For example, if
            // this path ends at 2.0 and other has nodes at 0.5 and 1.5, they are appended at 2.5
            // and 3.5.
            double timeOffset = (m_nodes.Count > 0) ? m_nodes[m_nodes.Count - 1].ArrivalTime : 0;
            CyStaPathNode newNode;
            foreach (CyStaPathNode oldNode in other.NodeList)
            {
                newNode = new CyStaPathNode(oldNode, oldNode.ArrivalTime + timeOffset);
                m_nodes.Add(newNode);
            }
        }

        #region ICloneable Members

        public virtual object Clone()
        {
            return new CyStaPath(this);
        }
        #endregion
    }

    /// <summary>
    /// Provides additional information for timing paths that are Tsu or Tco.
    /// </summary>
    public class CyStaPathTsu : CyStaPath
    {
        private CyGraphNode<CyStaNode, CyStaEdge> m_sinkClock;

        public CyStaPathTsu() { }

        public CyStaPathTsu(CyStaPath path) : base(path)
        {
            m_sinkClock = path.SinkClock;
        }

        /// <summary>
        /// Tsu path arrival times of subpaths may not be monotonically increasing, (a path may use a negative setup time.)
        /// However, the total arrival time is always positive, because it is just the end-to-end data path arrival time,
        /// minus the useful clock period.  Since we don't store that, we can only derive the arrival time by subtracting
        /// the last two arrival times.
        /// </summary>
        public override double ArrivalTime
        {
            // This needs at least two nodes. For example, a data arrival of 7.0 on the
            // second-to-last node and 5.0 on the last gives 2.0.
            get { return NodeList[NodeList.Count - 2].ArrivalTime - NodeList[NodeList.Count - 1].ArrivalTime; }
        }

        public override CyGraphNode<CyStaNode, CyStaEdge> SinkClock
        {
            get { return m_sinkClock; }
            set { m_sinkClock = value; }
        }

        public override bool IsSinkClockInverted
        {
            get { return base.IsSinkClockInverted; }
            set { m_isSinkClockInverted = value; }
        }

        public bool IsSynchronized
        {
            get
            {
                // We mostly need this for an accurate output path timing report using only the nodes.
                // 1) The transparent path is always the 'fastpath'
                // 2) The 'slowpath' path is always something that changes in the nodes.
                bool result = false;
                // The search walks back from the end and stops at the first REGD, so only a SYNC
                // node after the last register marks the path as synchronized.
                for (int i = NodeList.Count - 1; i >= 0; --i)
                {
                    if (NodeList[i].Kind == CyStaNodeKind.SYNC)
                    {
                        result = true;
                        break;
                    }

                    // If we get too far back and REGD is a hierarchical description, we don't care
                    // since we are at the register before the output register - therefore asynchronous.
                    if (NodeList[i].Kind == CyStaNodeKind.REGD)
                    {
                        break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// A violation string describing the Tsu Path Timing Violation.  Normally the final path has no violation,
        /// and you must find an alternate path to query the violation.  This value is just cached for convenience.
        /// </summary>
        public CyStaViolationType Violation { get; set; }

        #region ICloneable Members

        public override object Clone()
        {
            return new CyStaPathTsu(this) { Violation = Violation };
        }
        #endregion
    }

    /// <summary>
    /// Provides additional information for timing paths that are Tsu or Tco.
    /// </summary>
    public class CyStaPathTco : CyStaPath
    {
        private CyGraphNode<CyStaNode, CyStaEdge> m_sourceClock;

        public CyStaPathTco() { }

        public CyStaPathTco(CyStaPath path) : base(path)
        {
            m_sourceClock = path.SourceClock;
        }

        public override CyGraphNode<CyStaNode, CyStaEdge> SourceClock
        {
            get { return m_sourceClock; }
            set { m_sourceClock = value; }
        }

        public override bool IsSourceClockInverted
        {
            get { return base.IsSourceClockInverted; }
            set { m_isSourceClockInverted = value; }
        }

        #region ICloneable Members

        public override object Clone()
        {
            return new CyStaPathTco(this);
        }
        #endregion
    }

    /// <summary>
    /// Provides additional information for timing paths that are Tscs, and also represents
    /// a path from EffectiveClock through SourceClock and SinkClock.
    /// </summary>
    public class CyStaPathTscs : CyStaPath
    {
        private double m_skew;
        private double m_clockToD;
        private CyGraphNode<CyStaNode, CyStaEdge> m_sourceClock;
        private CyGraphNode<CyStaNode, CyStaEdge> m_sinkClock;
        private CyGraphNode<CyStaNode, CyStaEdge> m_effClock;
        private CyStaViolationType m_violation;

        public CyStaPathTscs() { }

        public CyStaPathTscs(CyStaPath path)
            : base(path)
        {
            m_sourceClock = path.SourceClock;
            m_sinkClock = path.SinkClock;
        }

        /// <summary>
        /// Skew, ClockToD, EffectiveClock and Violation are copied beyond the base path.
        /// </summary>
        protected CyStaPathTscs(CyStaPathTscs pathTscs)
            : this((CyStaPath)pathTscs)
        {
            Skew = pathTscs.Skew;
            ClockToD = pathTscs.ClockToD;
            EffectiveClock = pathTscs.EffectiveClock;
            Violation = pathTscs.Violation;
        }

        public double Skew { get { return m_skew; } set { m_skew = value; } }

        public double ClockToD { get { return m_clockToD; } set { m_clockToD = value; } }

        public override double ArrivalTime
        {
            // The stored nodes are ignored here; for example, a clock-to-D of 3.0 with a skew of
            // -0.5 reports 2.5.
            get { return ClockToD + Skew; }
        }

        public override CyGraphNode<CyStaNode, CyStaEdge> SourceClock
        {
            get { return m_sourceClock; }
            set { m_sourceClock = value; }
        }

        public override bool IsSourceClockInverted
        {
            get { return base.IsSourceClockInverted; }
            set { m_isSourceClockInverted = value; }
        }

        public override CyGraphNode<CyStaNode, CyStaEdge> SinkClock
        {
            get { return m_sinkClock; }
            set { m_sinkClock = value; }
        }

        public override bool IsSinkClockInverted
        {
            get { return base.IsSinkClockInverted; }
            set { m_isSinkClockInverted = value; }
        }

        public CyGraphNode<CyStaNode, CyStaEdge> EffectiveClock
        {
            get { return m_effClock; }
            set { m_effClock = value; }
        }

        public CyStaViolationType Violation
        {
            get { return m_violation; }
            set { m_violation = value; }
        }

        public string ViolationString
        {
            get
            {
                // NONE is reported as an empty string rather than its enum name.
                if (m_violation != CyStaViolationType.NONE)
                    return m_violation.ToString();
                return String.Empty;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                bool result = false;
                for (int i = NodeList.Count - 1; i >= 0; --i)
                {
                    if (NodeList[i].Kind == CyStaNodeKind.SYNC)
                    {
                        result = true;
                        break;
                    }

                    if (NodeList[i].Kind == CyStaNodeKind.REGD)
                    {
                        break;
                    }
                }

                return result;
            }
        }

        #region ICloneable Members

        public override object Clone()
        {
            return new CyStaPathTscs(this);
        }
        #endregion
    }
}
