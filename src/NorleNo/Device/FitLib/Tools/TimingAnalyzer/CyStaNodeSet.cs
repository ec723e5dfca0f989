using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Can be used for a set of possible start nodes to a group of possible end nodes.  When analyzing a timing path between
    /// two sets of nodes, only the node set that exist on any path between any starting node and any ending node is computed.
    ///
    /// Note: The node set is cached, and invalidated when additional nodes are added to the graph.
    /// </summary>
    public class CyStaNodeSet
    {
        private readonly CyStaGraph m_graph;
        private readonly CyGraphNode<CyStaNode, CyStaEdge> m_source;
        private readonly CyGraphNode<CyStaNode, CyStaEdge> m_sink;
        private readonly bool m_throughClocks;

        private CyBitSet m_nodeSet;
        private int m_nodeCount;

        /// <summary>
        /// The set covers only nodes that are both reachable from the source and able to reach the
        /// sink, plus the two endpoints themselves.
        /// </summary>
        public CyStaNodeSet(CyStaGraph graph, CyGraphNode<CyStaNode, CyStaEdge> source, CyGraphNode<CyStaNode, CyStaEdge> sink, bool throughClocks)
            : this(throughClocks)
        {
            m_graph = graph;
            m_source = source;
            m_sink = sink;
        }

        public CyStaNodeSet(CyStaGraph graph, CyStaNodeKind sourceKind, CyStaNodeKind sinkKind, bool throughClocks)
            : this(throughClocks)
        {
            m_graph = graph;
            m_source = graph.CreateKindSource(sourceKind);
            m_sink = graph.CreateKindSink(sinkKind);
        }

        protected CyStaNodeSet(bool throughClocks)
        {
            m_throughClocks = throughClocks;
        }

        public CyGraphNode<CyStaNode, CyStaEdge> Source
        {
            get { return m_source; }
        }

        public CyGraphNode<CyStaNode, CyStaEdge> Sink
        {
            get { return m_sink; }
        }

        public CyBitSet NodeSet
        {
            get
            {
                // The cache is keyed on node count alone, so it is rebuilt when nodes are added,
                // but not when only edges change while the count stays the same.
                if (m_nodeSet == null || m_nodeCount != m_graph.Nodes.Count)
                    BuildNodeSet();
                return m_nodeSet;
            }
        }

        public bool IsThroughClocks
        {
            get { return m_throughClocks; }
        }

        protected void BuildNodeSet()
        {
            CyBitSet fanin = m_graph.ComputeFanin(m_sink, m_throughClocks);
            CyBitSet fanout = m_graph.ComputeFanout(m_source, m_throughClocks);
            // The intersection leaves just the nodes lying on some source-to-sink path.
            fanin.And(fanout);
            // The endpoints are set explicitly so they always count as members, even when fanin or
            // fanout omits them.
            fanin[m_source.Id] = true;
            fanin[m_sink.Id] = true;
            m_nodeSet = fanin;
            m_nodeCount = m_graph.Nodes.Count;
        }
    }
}
