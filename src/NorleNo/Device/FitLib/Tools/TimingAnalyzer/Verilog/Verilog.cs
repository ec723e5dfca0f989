using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog {

    /// <summary>
    /// CyVerilogStaGraph wraps a CyStaGraph and can search for a net by using
    /// its hierarchical name, such as "top_comp_inst/foo2/gio_3_pad" or "top_in".  This ability is
    /// also known as "aligning ports to ports", since the hierarchical names also provide connectivity
    /// information similar to ports and hierarchical instances in Verilog.
    /// </summary>
    public class CyVerilogStaGraph {

        /// <summary>
        /// The underyling CyStaGraph that stores the actual graph.
        /// </summary>
        public readonly CyStaGraph Graph;

        /// <summary>
        /// Dictinoary that maps top-level hierarchical names to nodes
        /// </summary>
        public readonly IDictionary<string, List<CyGraphNode<CyStaNode, CyStaEdge>>> TopPorts;

        /// <summary>
        /// Creates a CyVerilogStaGraph on top of a StaDesign that describes a Verilog netlist
        /// </summary>
        /// <param name="design">Input StaDesign</param>
        public CyVerilogStaGraph(CyStaDesign design)
        {
            Graph = new CyStaGraph(design);
            TopPorts = new Dictionary<string, List<CyGraphNode<CyStaNode, CyStaEdge>>>();
        }

        /// <summary>
        /// Return the CyStaNode associated with a top-level hierarchical name
        /// </summary>
        /// <param name="path">Path to node, e.g. "top_comp_foo/bar_baz/something" or "top_comp_in"</param>
        /// <returns>Graph node, or null if not present</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> GetNode(string path)
        {
            // A path without '/' is a top-level name looked up in TopPorts; otherwise the text
            // before the last '/' names the component. For example, "a/b/c" gives component "a/b"
            // and port "c".
            var i = path.LastIndexOf('/');

            if (i == -1)
            {
                List<CyGraphNode<CyStaNode, CyStaEdge>> nodes;
                if (TopPorts.TryGetValue(path, out nodes) && nodes.Count > 0)
                {
                    // A name can map to several nodes; only the first is returned.
                    return nodes[0];
                }
                return null;
            }
            else
            {
                var comp = path.Substring(0, i);
                var port = path.Substring(i + 1);
                var c = Graph.StaDesign.CompMgr.GetComp(comp);
                if (c != null)
                {
                    var p = c.GetPort(port);
                    if (p != null)
                    {
                        return p.Node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Given a top-level input port, compute arrival time of all top-level output ports.
        /// </summary>
        /// <param name="srcPort">Full hierarchical name of input port.  If error, no delays will
        /// be returned.</param>
        /// <returns>Dictionary mapping full hierarchical path of all nodes affected by the
        /// source port to their delay (in nanoseconds)
        /// </returns>
        public IDictionary<string, CyStaDelay> ComputeDelays(string srcPort)
        {
            // Holds arrival times keyed by node id, so the late pass below can pair each node's
            // late time with its early time.
            var ret = new Dictionary<string, CyStaDelay>();
            var early = new Dictionary<int, CyStaDelay>();
            var srcNode = GetNode(srcPort);
            if (srcNode != null)
            {
                // The same node set is passed to both arrival passes, so early and late times are
                // computed over identical nodes.
                var nodeSet = Graph.GetNodeSet(true);
                Graph.ComputeEarlyArrivals(nodeSet, srcNode, true);
                foreach (var node in Graph.Nodes)
                {
                    // An infinite arrival time marks a node the source does not reach, so it is
                    // left out of the result.
                    if (!double.IsInfinity(node.Data.ArrivalTime))
                    {
                        // Every reached node gets an early-only delay, keyed by both id and full
                        // name, before the late pass runs.
                        early[node.Id] =
                        ret[node.Data.FullName] =
                        new CyStaDelay(node.Data.ArrivalTime);
                    }
                }
                // This overwrites each node's ArrivalTime, so early values must be copied out in
                // the loop above first.
                Graph.ComputeLateArrivals(nodeSet, srcNode, true);
                foreach (var node in Graph.Nodes)
                {
                    // Only names registered in TopPorts get a late value, so internal nodes keep
                    // their early-only entry.
                    if (TopPorts.ContainsKey(node.Data.FullName) &&
                        !double.IsInfinity(node.Data.ArrivalTime))
                    {
                        CyStaDelay del;
                        if (early.TryGetValue(node.Id, out del))
                        {
                            ret[node.Data.FullName] =
                            new CyStaDelay(del.Early, node.Data.ArrivalTime);
                        }
                        else
                        {
                            // A top port reached only by the late pass still gets an entry,
                            // holding just the late time.
                            ret[node.Data.FullName] =
                            new CyStaDelay(node.Data.ArrivalTime);
                        }
                    }
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// Describes the contents of a Verilog file (including assembly netlist in Verilog format)
    /// </summary>
    public class CyVerilogFile
    {
        public IDictionary<string, CyVerilogModule> Modules;
        public IDictionary<string, CyVerilogUDP> Primitives;

        public CyVerilogFile(IEnumerable<CyVerilogModule> modules, IEnumerable<CyVerilogUDP> primitives)
        {
            // ToDictionary throws if two modules, or two primitives, share a name.
            Modules = modules.ToDictionary(m => m.Name);
            Primitives = primitives.ToDictionary(p => p.Name);
        }
    }
}
