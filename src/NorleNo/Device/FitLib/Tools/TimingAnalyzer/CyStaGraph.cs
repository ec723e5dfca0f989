using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;


namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer {
    /// <summary>
    /// A graph of STA nodes and edges.
    /// </summary>
    public class CyStaGraph {
        #region Private Fields
        private CyGraph<CyStaNode, CyStaEdge> m_graph;
        private CyStaDesign m_staDesign;
        #endregion

        #region Public Properties
        /// <summary>
        /// The list of nodes.
        /// </summary>
        public IList<CyGraphNode<CyStaNode, CyStaEdge>> Nodes { get { return m_graph.Nodes; } }

        /// <summary>
        /// The list of edges.
        /// </summary>
        public IList<CyGraphEdge<CyStaNode, CyStaEdge>> Edges { get { return m_graph.Edges; } }

        /// <summary>
        /// The overall design database.
        /// </summary>
        public CyStaDesign StaDesign { get { return m_staDesign; } }

        /// <summary>
        /// Convenience property for StaDesign.CompMgr.
        /// </summary>
        public CyStaCompMgr CompMgr { get { return StaDesign.CompMgr; } }
        #endregion

        #region Construction

        /// <summary>
        /// Create an STA design graph for the design..
        /// </summary>
        /// <param name="design">The design under test.</param>
        public CyStaGraph(CyStaDesign design) { 
            m_graph = new CyGraph<CyStaNode, CyStaEdge>(true);
            m_staDesign = design;
        }
        #endregion

        #region Public Utilities
        /// <summary>
        /// Find the nearest Carrier for the connectivity object.  This may be
        /// the obj itself if the obj is of type Carrier.
        /// </summary>
        /// <param name="obj">The object to find the carrier for.</param>
        /// <returns></returns>
        public static CyCarrier FindCarrier(CyLogObject obj) {
            // Walks up the owner chain and returns the first carrier found. It returns null if the
            // chain runs out, or if obj is null.
            while (obj != null) {
                CyCarrier result = obj.Carrier;
                if (result != null) {
                    return result;
                }
                obj = obj.Owner;
            }
            return null;
        }
        #endregion

        #region Node and Edge Creation
        /// <summary>
        /// Get the STA node corresponding to a particular device port.
        /// Returns null if one is not found.
        /// </summary>
        /// <param name="port">The port to find the STA node for.</param>
        /// <returns>The corresponding STA node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> GetNodeByPort(CyPort port) {
            CyStaPort staPort = CompMgr.LookupPort(port);
            return staPort == null ? null : staPort.Node;
        }
        /// <summary>
        /// Create a node with no component or port.
        /// </summary>
        /// <returns>The new node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateNode() {
            CyStaNode staNode = CyStaNode.Create();
            return m_graph.AddNode(staNode);
        }


        /// <summary>
        /// Create a node comprised of a given component and a given extension.
        /// </summary>
        /// <param name="comp">The component, if any, represented by the node.</param>
        /// <param name="extension">The optional string to append to the port name.</param>
        /// <returns>The new node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateNode(CyStaComp comp, string extension) {
            CyStaNode staNode = CyStaNode.Create(comp, extension);
            return m_graph.AddNode(staNode);
        }

        /// <summary>
        /// Create a node comprised of a given component and a given port.
        /// The port may be null when comp is specified, in which case the
        /// remaining optional string is required to create a node name.
        /// </summary>
        /// <param name="comp">The component, if any, represented by the node.</param>
        /// <param name="port">The port, if any, represented by the node.</param>
        /// <param name="extension">The optional string to append to the port name.</param>
        /// <returns>The new node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateNode(CyStaComp comp, CyStaPort port, string extension) {
            CyStaNode staNode = CyStaNode.Create(comp, port, extension);
            CyGraphNode<CyStaNode, CyStaEdge> result = m_graph.AddNode(staNode);
            // Linking the port back to its node lets GetNodeByPort find this node later.
            // CreateNodeWithSignal does not make this link.
            if (port != null) {
                port.Node = result;
            }
            return result;
        }

        /// <summary>
        /// Create a node comprised of a given component and a given port, overriding
        /// the port's signal with the given one.
        /// The port may be null when comp is specified, in which case the
        /// remaining optional string is required to create a node name.
        /// </summary>
        /// <param name="comp">The component, if any, represented by the node.</param>
        /// <param name="port">The port, if any, represented by the node.</param>
        /// <param name="extension">The optional string to append to the port name.</param>
        /// <returns>The new node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateNodeWithSignal(CyStaComp comp, CyStaPort port, CyStaSignal signalOverride,
                                                                       string extension) {
            CyStaNode staNode = CyStaNode.Create(comp, port, signalOverride, extension);
            CyGraphNode<CyStaNode, CyStaEdge> result = m_graph.AddNode(staNode);
            return result;
        }

        /// <summary>
        /// Create a node comprised of a given component and a given register port,
        /// the optioanl additional string, an associated clock node, and a setup time 
        /// that constrains the ingoing edge to the node.
        /// The port may be null when comp is specified, in which case the
        /// remaining optional string is required to create a node name.
        /// </summary>
        /// <param name="comp">The component, if any, represented by the node.</param>
        /// <param name="port">The port, if any, represented by the node.</param>
        /// <param name="extension">The optional string to append to the port name.</param>
        /// <param name="clockNode">The clock node driving this register.</param>
        /// <param name="setup">The setup time if this node is a data input node with incoming edges.</param>
        /// <param name="hold">The hold time if this node is a data input node with incoming edges.</param>
        /// <returns>The new node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateRegNode(CyStaComp comp, CyStaPort port, string extension,
                                                               CyGraphNode<CyStaNode, CyStaEdge> clockNode,
                                                               bool isClockInverted, double setup, double hold) {
            CyStaNode staNode = CyStaNode.CreateRegNode(comp, port, extension, clockNode, isClockInverted, setup, hold);
            CyGraphNode<CyStaNode, CyStaEdge> result = m_graph.AddNode(staNode);
            if (port != null) {
                port.Node = result;
            }
            return result;
        }

        /// <summary>
        /// Create a clock source node comprised of a given component and a given port.
        /// The port may be null when comp is specified, in which case the
        /// remaining optional string is required to create a node name.
        /// </summary>
        /// <param name="comp">The component, if any, represented by the node.</param>
        /// <param name="port">The port, if any, represented by the node.</param>
        /// <param name="extension">The optional string to append to the port name.</param>
        /// <param name="clockInfo">The clock information for this node.</param>
        /// <returns>The new node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateClockSourceNode(CyStaComp comp, CyStaPort port, ICyClockInfoQuery clockInfo, string extension) {
            CyStaNode staNode = CyStaNode.CreateClockSourceNode(comp, port, clockInfo, extension);
            CyGraphNode<CyStaNode, CyStaEdge> result = m_graph.AddNode(staNode);
            if (port != null) {
                port.Node = result;
            }
            return result;
        }

        /// <summary>
        /// Create an unnamed edge, and attach it to source and sink nodes.
        /// This edge serves as intrinsic delay, backwards connectivity, or a timing constraint.
        /// </summary>
        /// <param name="source">The source node; the origin of the edge.</param>
        /// <param name="sink">The sink node; the destination of the edge.</param>
        /// <param name="intrinsicDelay">The delay value associated with the edge.</param>
        /// <returns>The new edge.</returns>
        public CyGraphEdge<CyStaNode, CyStaEdge> CreateEdge(CyGraphNode<CyStaNode, CyStaEdge> source, 
                                                            CyGraphNode<CyStaNode, CyStaEdge> sink,
                                                            double intrinsicDelay) {
            return CreateEdge(source, sink, intrinsicDelay, intrinsicDelay);
        }

        /// <summary>
        /// Create an unnamed edge, and attach it to source and sink nodes.
        /// This edge serves as intrinsic delay, backwards connectivity, or a timing constraint.
        /// </summary>
        /// <param name="source">The source node; the origin of the edge.</param>
        /// <param name="sink">The sink node; the destination of the edge.</param>
        /// <param name="intrinsicDelay">The delay value associated with the edge.</param>
        /// <returns>The new edge.</returns>
        public CyGraphEdge<CyStaNode, CyStaEdge> CreateEdge(CyGraphNode<CyStaNode, CyStaEdge> source,
                                                            CyGraphNode<CyStaNode, CyStaEdge> sink,
                                                            CyStaDelay intrinsicDelay) {
            return CreateEdge(source, sink, intrinsicDelay.Early, intrinsicDelay.Late);
        }

        /// <summary>
        /// Create an unnamed edge, and attach it to source and sink nodes.
        /// This edge serves as intrinsic delay, backwards connectivity, or a timing constraint.
        /// </summary>
        /// <param name="source">The source node; the origin of the edge.</param>
        /// <param name="sink">The sink node; the destination of the edge.</param>
        /// <param name="minDelay">The minimum delay value associated with the edge.</param>
        /// <param name="maxDelay">The maximum delay value associated with the edge.</param>
        /// <returns>The new edge.</returns>
        public CyGraphEdge<CyStaNode, CyStaEdge> CreateEdge(CyGraphNode<CyStaNode, CyStaEdge> source,
                                                            CyGraphNode<CyStaNode, CyStaEdge> sink, 
                                                            double minDelay, double maxDelay) {
            CyStaEdge staEdge = new CyStaEdge(minDelay, maxDelay);
            return m_graph.AddEdge(staEdge, source, sink);
        }

        /// <summary>
        /// Create a named edge, and attach it to source and sink nodes.
        /// This edge serves as intrinsic delay, backwards connectivity, or a timing constraint.
        /// </summary>
        /// <param name="source">The source node; the origin of the edge.</param>
        /// <param name="sink">The sink node; the destination of the edge.</param>
        /// <param name="intrinsicDelay">The delay value associated with the edge.</param>
        /// <param name="target">The target port to attach the source port.</param>
        /// <returns>The new edge.</returns>
        public CyGraphEdge<CyStaNode, CyStaEdge> CreateEdge(CyGraphNode<CyStaNode, CyStaEdge> source,
                                                            CyGraphNode<CyStaNode, CyStaEdge> sink,
                                                            double intrinsicDelay, CyStaPort target) {
            return CreateEdge(source, sink, intrinsicDelay, intrinsicDelay, target);
        }

        /// <summary>
        /// Create a named edge, and attach it to source and sink nodes.
        /// This edge serves as intrinsic delay, backwards connectivity, or a timing constraint.
        /// </summary>
        /// <param name="source">The source node; the origin of the edge.</param>
        /// <param name="sink">The sink node; the destination of the edge.</param>
        /// <param name="intrinsicDelay">The delay value associated with the edge.</param>
        /// <param name="target">The target port to attach the source port.</param>
        /// <returns>The new edge.</returns>
        public CyGraphEdge<CyStaNode, CyStaEdge> CreateEdge(CyGraphNode<CyStaNode, CyStaEdge> source,
                                                            CyGraphNode<CyStaNode, CyStaEdge> sink,
                                                            CyStaDelay intrinsicDelay, CyStaPort target) {
            return CreateEdge(source, sink, intrinsicDelay.Early, intrinsicDelay.Late, target);
        }

        /// <summary>
        /// Create a named edge, and attach it to source and sink nodes.
        /// This edge serves as an additional named property to another object such as a port quantity.
        /// </summary>
        /// <param name="source">The source node; the origin of the edge.</param>
        /// <param name="sink">The sink node; the destination of the edge.</param>
        /// <param name="minDelay">The minimum delay value associated with the edge.</param>
        /// <param name="maxDelay">The maximum delay value associated with the edge.</param>
        /// <param name="target">The target port to attach the source port.</param>
        /// <returns>The new edge.</returns>
        public CyGraphEdge<CyStaNode, CyStaEdge> CreateEdge(CyGraphNode<CyStaNode, CyStaEdge> source,
                                                            CyGraphNode<CyStaNode, CyStaEdge> sink,
                                                            double minDelay, double maxDelay, CyStaPort target) {
            if (target != null) {
                // A target port names the edge after its signal and also registers the edge on
                // that signal. target.Signal must not be null here.
                CyStaEdge staEdge = new CyStaEdge(minDelay, maxDelay, target.Signal.Name);
                CyGraphEdge<CyStaNode, CyStaEdge> result = m_graph.AddEdge(staEdge, source, sink);
                target.Signal.AddEdge(target, result);
                return result;
            } else {
                // Without a target, the edge is left unnamed and is not registered with any
                // signal.
                return CreateEdge(source, sink, minDelay, maxDelay);
            }
        }
        #endregion

        #region Convenience Constructs

        /// <summary>
        /// Create a node that is the virtual source of edges to all nodes of a given kind.
        /// </summary>
        /// <param name="kind">The node kind to use when evaluating inclusion.</param>
        /// <returns>The new source node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateKindSource(CyStaNodeKind kind) {
            // The new node is added before the loop, but its kind is VIRTUAL, so it never matches
            // the kind being searched and never gets an edge to itself. The same holds for
            // CreateKindSink.
            CyGraphNode<CyStaNode, CyStaEdge> result = CreateNode();
            result.Data.Extension = "SOURCE";
            result.Data.Kind = CyStaNodeKind.VIRTUAL;

            int idx;
            for (idx = 0; idx < Nodes.Count; ++idx) {
                if (Nodes[idx].Data.Kind == kind) {
                    // The edges have zero delay, so arrivals measured from this source equal those
                    // measured from each member node.
                    CreateEdge(result, Nodes[idx], 0.0);
                }
            }

            return result;
        }

        /// <summary>
        /// Create a node that is the virtual sink of edges from all nodes of a given kind.
        /// </summary>
        /// <param name="kind">The node kind to use when evaluating inclusion.</param>
        /// <returns>The new sink node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateKindSink(CyStaNodeKind kind) {
            CyGraphNode<CyStaNode, CyStaEdge> result = CreateNode();
            result.Data.Extension = "SINK";
            result.Data.Kind = CyStaNodeKind.VIRTUAL;

            int idx;
            for (idx = 0; idx < Nodes.Count; ++idx) {
                if (Nodes[idx].Data.Kind == kind) {
                    CreateEdge(Nodes[idx], result, 0.0);
                }
            }

            return result;
        }

        /// <summary>
        /// Create a node that is the virtual source of edges to all nodes of a given set.
        /// </summary>
        /// <param name="set">The node set to use.</param>
        /// <returns>The new source node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateSetSource(IEnumerable<int> set) {
            CyGraphNode<CyStaNode, CyStaEdge> result = CreateNode();
            result.Data.Extension = "SOURCE";
            result.Data.Kind = CyStaNodeKind.VIRTUAL;

            foreach (int nodeId in set) {
                // Ids outside the current node range are silently ignored. A duplicate id in the
                // set adds a second parallel edge.
                if (nodeId >= 0 && nodeId < Nodes.Count) {
                    CreateEdge(result, Nodes[nodeId], 0.0);
                }
            }

            return result;
        }

        /// <summary>
        /// Create a node that is the virtual sink of edges from all nodes of a given set.
        /// </summary>
        /// <param name="set">The node set to use.</param>
        /// <returns>The new sink node.</returns>
        public CyGraphNode<CyStaNode, CyStaEdge> CreateSetSink(IEnumerable<int> set) {
            CyGraphNode<CyStaNode, CyStaEdge> result = CreateNode();
            result.Data.Extension = "SINK";
            result.Data.Kind = CyStaNodeKind.VIRTUAL;


            foreach (int nodeId in set) {
                if (nodeId >= 0 && nodeId < Nodes.Count) {
                    CreateEdge(Nodes[nodeId], result, 0.0);
                }
            }

            return result;
        }

        /// <summary>
        /// Create all nodes and associated edges required to model
        /// a specific register term for a specific register component.
        /// </summary>
        /// <param name="comp">The component representing the register.</param>
        /// <param name="ext">The extension string for the component to specify the register term.</param>
        /// <param name="clkToOut">The clk-to-out delay between the intrinsic clock and register outputs.</param>
        /// <param name="clock">The node for the clock, which is an intrinsic delay to the param q output node.</param>
        /// <param name="setup">The setup time associated with the data input of param d.</param>
        /// <param name="hold">The hold time associated with the data input of param d.</param>
        /// <param name="d">The node for the data input.</param>
        /// <param name="q">The node for the output.</param>
        public void CreateRegister(CyStaComp comp, string ext, double clkToOut, CyGraphNode<CyStaNode, CyStaEdge> clock,
                                   double setup, double hold,
                                   out CyGraphNode<CyStaNode, CyStaEdge> d,
                                   out CyGraphNode<CyStaNode, CyStaEdge> q) {
            CreateRegister(comp, ext, new CyStaDelay(clkToOut), clock, setup, hold, out d, out q);
        }


        /// <summary>
        /// Create all nodes and associated edges required to model
        /// a specific register term for a specific register component.
        /// </summary>
        /// <param name="comp">The component representing the register.</param>
        /// <param name="ext">The extension string for the component to specify the register term.</param>
        /// <param name="clkToOut">The range clk-to-out delay between the intrinsic clock and register outputs.</param>
        /// <param name="clock">The node for the clock, which is an intrinsic delay to the param q output node.</param>
        /// <param name="setup">The setup time associated with the data input of param d.</param>
        /// <param name="hold">The hold time associated with the data input of param d.</param>
        /// <param name="d">The node for the data input.</param>
        /// <param name="q">The node for the output.</param>
        public void CreateRegister(CyStaComp comp, string ext, CyStaDelay clkToOut, CyGraphNode<CyStaNode, CyStaEdge> clock,
                                   double setup, double hold,
                                   out CyGraphNode<CyStaNode, CyStaEdge> d,
                                   out CyGraphNode<CyStaNode, CyStaEdge> q) {
            // The d and q nodes are told apart by their name extension ("." + ext + "d" and "." +
            // ext + "q"). Only d carries setup and hold. The kind is set after creation, which
            // overrides whatever CyStaNode.CreateRegNode chose.
            d = CreateRegNode(comp, null, "." + ext + "d", clock, false, setup, hold);
            d.Data.Kind = CyStaNodeKind.REGD;

            q = CreateRegNode(comp, null, "." + ext + "q", clock, false, 0.0, 0.0);
            q.Data.Kind = CyStaNodeKind.REGQ;

            // clk-to-out edge.
            CreateEdge(clock, q, clkToOut);
        }

        /// <summary>
        /// Create all nodes and associated edges required to model
        /// a specific sync term for a specific sync component.
        /// </summary>
        /// <param name="comp">The component representing the sync.</param>
        /// <param name="ext">The extension string for the component to specify the sync term.</param>
        /// <param name="clkToOut">The clk-to-out delay between the intrinsic clock and sync outputs.</param>
        /// <param name="clock">The node for the clock, which is an intrinsic delay to the param d input node.</param>
        /// <param name="d">The node for the data input.</param>
        /// <param name="q">The node for the output.</param>
        public void CreateSync(CyStaComp comp, string ext, double clkToOut, CyGraphNode<CyStaNode, CyStaEdge> clock,
                               out CyGraphNode<CyStaNode, CyStaEdge> d,
                               out CyGraphNode<CyStaNode, CyStaEdge> q) {
            CreateSync(comp, ext, new CyStaDelay(clkToOut), clock, out d, out q);
        }

        /// <summary>
        /// Create all nodes and associated edges required to model
        /// a specific sync term for a specific sync component.
        /// </summary>
        /// <param name="comp">The component representing the sync.</param>
        /// <param name="ext">The extension string for the component to specify the sync term.</param>
        /// <param name="clkToOut">The range clk-to-out delay between the intrinsic clock and sync outputs.</param>
        /// <param name="clock">The node for the clock, which is an intrinsic delay to the param d input node.</param>
        /// <param name="d">The node for the data input.</param>
        /// <param name="q">The node for the output.</param>
        public void CreateSync(CyStaComp comp, string ext, CyStaDelay clkToOut,CyGraphNode<CyStaNode, CyStaEdge> clock,
                               out CyGraphNode<CyStaNode, CyStaEdge> d,
                               out CyGraphNode<CyStaNode, CyStaEdge> q) {
            CreateRegister(comp, ext, clkToOut, clock, 0, 0, out d, out q);
            // A sync is built as a register with zero setup and hold. Only the d node is then
            // re-tagged SYNC, and q stays REGQ.
            d.Data.Kind = CyStaNodeKind.SYNC;
        }
        #endregion

        #region Graph Traversal

        /// <summary>
        /// Allocate and initialize a set of nodes for the graph.
        /// </summary>
        /// <param name="allOrNone">Whether the set should be on or off.</param>
        /// <returns>The allocated set.</returns>
        public CyBitSet GetNodeSet(bool allOrNone) {
            // The set is sized to the current node count. Nodes added later fall outside it.
            CyBitSet result = new CyBitSet(Nodes.Count);
            if (allOrNone) {
                for (int nodeIdx = 0; nodeIdx < Nodes.Count; ++nodeIdx) {
                    result[nodeIdx] = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Allocate and initialize a set of nodes for the graph,
        /// applying a given predicate to select which nodes should
        /// be in the set.
        /// </summary>
        /// <param name="predicate">The method to call for each node to determine inclusion.</param>
        /// <returns>The allocated set.</returns>
        public CyBitSet GetNodeSet(Predicate<CyGraphNode<CyStaNode, CyStaEdge>> predicate) {
            CyBitSet result = new CyBitSet(Nodes.Count);
            for (int nodeIdx = 0; nodeIdx < Nodes.Count; ++nodeIdx) {
                result[nodeIdx] = predicate(Nodes[nodeIdx]);
            }
            return result;
        }

        /// <summary>
        /// Compute the fan-in of a given node.
        /// </summary>
        /// <param name="sink">The node to compute the fan-in for.</param>
        /// <param name="throughClocks">Whether to consider clock inputs.</param>
        /// <returns>The set of STA nodes.</returns>
        public CyBitSet ComputeFanin(CyGraphNode<CyStaNode, CyStaEdge> sink, bool throughClocks) {
            IList<CyGraphNode<CyStaNode, CyStaEdge>> temp = new List<CyGraphNode<CyStaNode, CyStaEdge>>();
            temp.Add(sink);
            return ComputeFanin(temp, throughClocks);
        }

        /// <summary>
        /// Compute the fan-in of a given set of nodes.
        /// </summary>
        /// <param name="sinks">The nodes to compute the fan-in for.</param>
        /// <param name="throughClocks">Whether to consider clock inputs.</param>
        /// <returns>The set of STA nodes.</returns>
        public CyBitSet ComputeFanin(IEnumerable<CyGraphNode<CyStaNode, CyStaEdge>> sinks, bool throughClocks) {
            CyBitSet visited = new CyBitSet(Nodes.Count);

            Queue<int> queue = new Queue<int>();
            foreach (CyGraphNode<CyStaNode, CyStaEdge> node in sinks) {
                queue.Enqueue(node.Id);
            }

            while (queue.Count != 0) {
                int nodeIdx = queue.Dequeue();

                foreach (CyGraphEdge<CyStaNode, CyStaEdge> inEdge in Nodes[nodeIdx].InEdges) {
                    // Only the clock edge into a register output is skipped. A CLK node reached by
                    // any other route is still included in the fan-in.
                    if (Nodes[nodeIdx].Data.Kind == CyStaNodeKind.REGQ &&
                        inEdge.Source.Data.Kind == CyStaNodeKind.CLK &&
                        !throughClocks) {
                        continue;
                    }
                    int idx = inEdge.Source.Id;
                    // The start nodes are not marked visited at first. They appear in the result
                    // only if they can be reached from another start node, or from themselves
                    // through a loop.
                    if (visited[idx] == false) {
                        visited[idx] = true;
                        queue.Enqueue(idx);
                    }
                }
            }
            return visited;
        }

        /// <summary>
        /// Compute the fan-out of a given node.
        /// </summary>
        /// <param name="source">The node to compute the fan-out for.</param>
        /// <param name="throughClocks">Whether to consider clock inputs.</param>
        /// <returns>The set of STA nodes.</returns>
        public CyBitSet ComputeFanout(CyGraphNode<CyStaNode, CyStaEdge> source, bool throughClocks) {
            IList<CyGraphNode<CyStaNode, CyStaEdge>> temp = new List<CyGraphNode<CyStaNode, CyStaEdge>>();
            temp.Add(source);
            return ComputeFanout(temp, throughClocks);
        }

        /// <summary>
        /// Compute the fan-out of a given set of nodes.
        /// </summary>
        /// <param name="sources">The nodes to compute the fan-out for.</param>
        /// <param name="throughClocks">Whether to consider clock inputs.</param>
        /// <returns>The set of STA nodes.</returns>
        public CyBitSet ComputeFanout(IEnumerable<CyGraphNode<CyStaNode, CyStaEdge>> sources, bool throughClocks) {
            CyBitSet visited = new CyBitSet(Nodes.Count);

            Queue<int> queue = new Queue<int>();
            foreach (CyGraphNode<CyStaNode, CyStaEdge> node in sources) {
                queue.Enqueue(node.Id);
            }

            while (queue.Count != 0) {
                int nodeIdx = queue.Dequeue();

                // A clock node can still be added to the result, but when clocks are not followed,
                // nothing past it is walked. Start nodes are not in the result unless a path leads
                // back to them.
                if (Nodes[nodeIdx].Data.Kind == CyStaNodeKind.CLK && !throughClocks) {
                    continue;
                }

                foreach (CyGraphEdge<CyStaNode, CyStaEdge> outEdge in Nodes[nodeIdx].OutEdges) {
                    int idx = outEdge.Sink.Id;
                    if (visited[idx] == false) {
                        visited[idx] = true;
                        queue.Enqueue(idx);
                    }
                }
            }


            return visited;
        }

        /// <summary>
        /// Compute the late arrivals with respect to a given source node.
        /// </summary>
        /// <param name="nodeSet">The set of nodes which should be considered for activity.</param>
        /// <param name="source">The sink node to compute the arrivals from.</param>
        /// <param name="throughClocks">Whether to consider clock inputs.</param>
        public void ComputeLateArrivals(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> source, bool throughClocks) {
            // Only nodes in the set are reset. Nodes outside it keep whatever arrival they had
            // before, and the walk never changes them.
            foreach (int nodeIdx in nodeSet) {
                CyStaNode staNode = Nodes[nodeIdx].Data;
                staNode.ArrivalTime = double.NegativeInfinity;
                staNode.Predecessor = null;
            }

            ComputeLateArrivalsArgs args = new ComputeLateArrivalsArgs(nodeSet, throughClocks, Nodes.Count);
            // The source starts at 0.0 with no predecessor. Every other arrival is the sum of
            // MaxDelay along the longest path found. For example, edges of 1.5 and 2.0 give the
            // second sink 3.5.
            ComputeLateArrivalsDfs(source, null, 0.0, args);
        }

        /// <summary>
        /// Holds the values that stay fixed through the recursive late-arrival walk, plus the flags
        /// for the current path.
        /// </summary>
        private sealed class ComputeLateArrivalsArgs {
            public CyBitSet NodeSet {get; private set;}
            public CyBitSet Active { get; private set; }
            public bool ThroughClocks { get; private set; }

            public ComputeLateArrivalsArgs(CyBitSet nodeSet, bool throughClocks, int nodeCount) {
                NodeSet = nodeSet;
                // The set is sized one less than the node count. Indexing it by the highest node
                // id depends on how CyBitSet handles that size.
                Active = new CyBitSet(nodeCount - 1);
                ThroughClocks = throughClocks;
            }
        }

        /// <summary>
        /// Depth-first walk that keeps, for each node, the largest arrival seen so far. A node is
        /// re-entered whenever a longer path reaches it, so its arrival and predecessor can be
        /// overwritten several times before the walk ends.
        /// </summary>
        private static void ComputeLateArrivalsDfs(CyGraphNode<CyStaNode, CyStaEdge> node, CyGraphEdge<CyStaNode, CyStaEdge> predecessor, 
                                                   double arrival, ComputeLateArrivalsArgs args) {
            node.Data.ArrivalTime = arrival;
            node.Data.Predecessor = predecessor;

            // A clock node still records its arrival and predecessor, but when clocks are not
            // followed its out-edges are never walked. It is therefore never marked active.
            if (node.Data.Kind == CyStaNodeKind.CLK && !args.ThroughClocks) {
                return;
            }

            // Marks the node as on the current recursion path. This is cleared once the walk below
            // it is done.
            args.Active[node.Id] = true;

            foreach (CyGraphEdge<CyStaNode, CyStaEdge> outEdge in node.OutEdges) {
                CyGraphNode<CyStaNode, CyStaEdge> sink = outEdge.Sink;
                double sinkArr = arrival + outEdge.Data.MaxDelay;
                // A sink is followed only if it is in the node set, only if the new path is
                // strictly longer, and only if it is not on the current recursion path. The active
                // check stops the walk from looping forever on a combinational cycle. The strict
                // less-than means a path of equal length never replaces an earlier one.
                if (args.NodeSet[sink.Id] && sink.Data.ArrivalTime < sinkArr && !args.Active[sink.Id]) {
                    ComputeLateArrivalsDfs(sink, outEdge, sinkArr, args);
                }
            }

            // Clearing the flag on the way back out lets another path reach this node again later
            // with a larger arrival.
            args.Active[node.Id] = false;
        }
        
        /// <summary>
        /// Compute the early arrivals with respect to a given source node.
        /// </summary>
        /// <param name="nodeSet">The set of nodes which should be considered for activity.</param>
        /// <param name="source">The sink node to compute the arrivals from.</param>
        /// <param name="throughClocks">Whether to consider clock inputs.</param>
        public void ComputeEarlyArrivals(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> source, bool throughClocks) {
            // This is Dijkstra's shortest path using MinDelay. It gives correct earliest arrivals
            // only if no edge delay is negative.
            var heap = new CyFibonacciHeap<CyGraphNode<CyStaNode, CyStaEdge>>();
            CyFibHeapNode<CyGraphNode<CyStaNode, CyStaEdge>>[] handles = new CyFibHeapNode<CyGraphNode<CyStaNode, CyStaEdge>>[Nodes.Count];
	
	        // All nodes are reset, not just those in the set. Any node the source cannot reach
	        // keeps +infinity and a null predecessor.
	        for (int nodeIdx = 0; nodeIdx < Nodes.Count; ++nodeIdx) {
		        CyStaNode data = Nodes[nodeIdx].Data;
		        data.ArrivalTime = double.PositiveInfinity;
		        data.Predecessor = null;
	        }
	
	        handles[source.Id] = heap.AddNode(0.0, source);
	        source.Data.ArrivalTime = 0.0;
	
	        while (heap.Count != 0) {
                CyFibHeapNode<CyGraphNode<CyStaNode, CyStaEdge>> minNode = heap.ExtractMin();
                CyGraphNode<CyStaNode, CyStaEdge> node = minNode.Data;
                double arrival = minNode.Key;

                // The node's key is now final. Clearing its handle means a later improvement would
                // add it again instead of calling DecreaseKey on a node that has left the heap.
                handles[node.Id] = null;

                // A clock node keeps its arrival, but when clocks are not followed nothing is
                // relaxed beyond it.
                if (node.Data.Kind == CyStaNodeKind.CLK && !throughClocks) {
                    continue;
                }

                foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in node.OutEdges) {
                    double sinkArr = arrival + edge.Data.MinDelay;
                    CyGraphNode<CyStaNode, CyStaEdge> sink = edge.Sink;
                    // The source itself never has to be in the node set. Only sinks are checked
                    // against it.
                    if (nodeSet[sink.Id] && sinkArr < sink.Data.ArrivalTime) {
                        // A sink still in the heap gets its key lowered. Otherwise it is added,
                        // either because it was never reached or because it was already extracted.
                        if (handles[sink.Id] != null) {
                            heap.DecreaseKey(handles[sink.Id], sinkArr);
                        }
                        else {
                            handles[sink.Id] = heap.AddNode(sinkArr, sink);
                        }

                        // The stored arrival must match the heap key. The comparison above reads
                        // it to decide whether a path improves the sink.
                        sink.Data.ArrivalTime = sinkArr;
                        sink.Data.Predecessor = edge;
                    }
                }
	        }
        }

        /// <summary>
        /// Detect all combinational loops reachable from the indicated nodes.
        /// </summary>
        /// <param name="sources">The nodes to start from.</param>
        /// <param name="rptFile">The report file to write the results to.</param>
        public void DetectCycles(IEnumerable<CyGraphNode<CyStaNode, CyStaEdge>> sources, TextWriter rptFile = null) {
            // A null writer becomes TextWriter.Null, so the report calls and Flush never need a
            // null check.
            rptFile = rptFile ?? TextWriter.Null;
            // Initialize arrival times
            foreach (CyGraphNode<CyStaNode, CyStaEdge> node in Nodes) {
                node.Data.ArrivalTime = double.NegativeInfinity;
            }

            // The set is sized one less than the node count, the same as in the late-arrival walk.
            CyBitSet active = new CyBitSet(Nodes.Count-1);
            foreach (CyGraphNode<CyStaNode, CyStaEdge> node in sources) {
                DetectCycles(null, node, 0.0, active, rptFile ?? TextWriter.Null);
            }
            rptFile.Flush();
        }

        private void DetectCycles(CyGraphEdge<CyStaNode, CyStaEdge> prevEdge, CyGraphNode<CyStaNode, CyStaEdge> node, 
                                  double arrival, CyBitSet active, TextWriter rptFile) {
            // Reaching a node that is already on the current path closes a loop. Here prevEdge is
            // never null, because a start node is not active when the walk begins, so the first
            // call never takes this branch.
            if (active[node.Id]) {
                ReportCycle(prevEdge.Source, node, active, rptFile);
                return;
            }
            
            // Avoids exponential path cycles, because a node can only be visited once; 
            // a second time implies some node in the cycle has already been handled.
            if (double.IsNegativeInfinity(node.Data.ArrivalTime)) { 
                active[node.Id] = true;
                node.Data.ArrivalTime = arrival;
                
                foreach (CyGraphEdge<CyStaNode, CyStaEdge> outEdge in node.OutEdges) {
                    // The arrival just counts hops. Its only use is to make the node no longer
                    // NegativeInfinity, which marks it as visited.
                    DetectCycles(outEdge, outEdge.Sink, arrival + 1, active, rptFile);
                }
                // Clearing the flag once the walk below is done keeps "active" equal to the
                // current recursion stack. ReportCycle depends on that.
                active[node.Id] = false;
            }
        }

        /// <summary>
        /// Builds two descriptions of the loop. One lists node full names and goes to the report
        /// file. The other lists port names and goes to the message manager, and falls back to the
        /// node list when no node on the loop has a port.
        /// </summary>
        private void ReportCycle(CyGraphNode<CyStaNode, CyStaEdge> prev, CyGraphNode<CyStaNode, CyStaEdge> node, 
                                 CyBitSet active, TextWriter rptFile) {
            StringBuilder prevSB = new StringBuilder();

            // Special case handling of a From=To path
            if (prev == node) {
                prevSB.AppendFormat("{0}, {0}", node.Data.FullName);
            }

            StringBuilder nextSB = new StringBuilder();
            ReportCycleWalkDownActive(node, active, prev == node ? new StringBuilder() : prevSB, nextSB);
            // This happens when no node on the loop has a port, so the port list stays empty.
            if (nextSB.Length == 0) {
                nextSB = prevSB;
            }
            
            CyApp app = CyApp.GetCurrentApp();
            sta.CombinationalCycle(EvreRen.DsFitMsgMgr,
                                   app.ExecutableName, nextSB.ToString());

            rptFile.WriteLine(cystares.CombinationalCycle, prevSB);
        }

        /// <summary>
        /// Starting at the node that closed the loop, this follows, at each step, the first
        /// out-edge whose sink is active, until it returns to that node. "jacks" gets every node
        /// name and "ports" gets only the nodes that have ports.
        /// </summary>
        private static void ReportCycleWalkDownActive(CyGraphNode<CyStaNode, CyStaEdge> node, CyBitSet active, 
                                                      StringBuilder jacks,
                                                      StringBuilder ports) {
            CyGraphNode<CyStaNode, CyStaEdge> next = node;
            string firstPort = null;
            do {
                jacks.Append(next.Data.FullName).Append(", ");
                if (next.Data.Port != null) {
                    string port = next.Data.Port.QualifiedName;
                    ports.Append(port).Append(", ");
                    if (firstPort == null) {
                        firstPort = port;
                    }
                }

                List<CyGraphEdge<CyStaNode, CyStaEdge>> outEdges = next.OutEdges;
                // Find takes the first active sink. When several out-edges lead to active nodes,
                // the path it traces may not be the loop that was actually detected.
                CyGraphEdge<CyStaNode, CyStaEdge> activeEdge = outEdges.Find(
                    e => active[e.Sink.Id]);
                // If no out-edge leads to an active node, the trace stops here with a note instead
                // of looping forever.
                if (activeEdge == null) {
                    jacks.AppendLine(" (unable to trace cycle path) ");
                    ports.AppendLine(" (unable to trace cycle path) ");
                    break;
                }

                next = activeEdge.Sink;
            } while (next != node);

            // The start node is written again at the end, so the list reads as a closed loop, for
            // example "a, b, a".
            jacks.Append(node.Data.FullName);
            // The closing port is written only if some node on the loop had a port.
            if (firstPort != null) {
                ports.Append(firstPort);
            }

        }

        /// <summary>
        /// Print the entire graph to a given file in DOT format.
        /// </summary>
        /// <param name="writer">The file to write the graph to.</param>
        public void PrintDot(TextWriter writer) {
            writer.WriteLine("digraph G {");
            writer.WriteLine("\tgraph [ranksep=2];");
            writer.WriteLine();

            // Nodes are grouped by component name, so each component becomes one DOT cluster.
            // Nodes without a component are drawn at the top level.
            Dictionary<string, List<int>> compNodeMap = new Dictionary<string, List<int>>();
            List<int> generalNodes = new List<int>();
            {
                foreach (CyGraphNode<CyStaNode, CyStaEdge> node in Nodes) {
                    if (!IsPrintableNode(node)) {
                        continue;
                    }
                    if (node.Data.Comp != null) {
                        List<int> nodeSet;
                        if (!compNodeMap.TryGetValue(node.Data.Comp.Name, out nodeSet)) {
                            nodeSet = new List<int>();
                            compNodeMap.Add(node.Data.Comp.Name, nodeSet);
                        }
                        nodeSet.Add(node.Id);
                    } else {
                        generalNodes.Add(node.Id);
                    }
                }
            }

            foreach (KeyValuePair<string, List<int>> kvp in compNodeMap) {
                string compName = kvp.Key;
                List<int> nodeIds = kvp.Value;
                writer.WriteLine("\tsubgraph \"cluster_{0}\" {{", EscapeForDot(compName));
                writer.WriteLine("\t\tlabel=\"{0}\"; style=filled; color=lightgrey", EscapeForDot(compName));
                foreach (int nodeId in nodeIds) {
                    writer.Write("\t\t");
                    writer.WriteLine(FormatNode(Nodes[nodeId]));
                }
                writer.WriteLine("\t}");
            }

            foreach (int nodeId in generalNodes) {
                writer.Write("\t");
                writer.WriteLine(FormatNode(Nodes[nodeId]));
            }
            writer.WriteLine();

            // An edge is drawn only if both its ends are drawn. Otherwise DOT would create bare
            // nodes for the hidden virtual endpoints.
            foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in Edges) {
                if (IsPrintableNode(edge.Source) && IsPrintableNode(edge.Sink)) {
                    writer.Write("\t");
                    writer.WriteLine(FormatEdge(edge));
                }
            }

            writer.WriteLine("}");
            writer.Flush();
        }

        private static bool IsPrintableNode(CyGraphNode<CyStaNode, CyStaEdge> node) {
            if (node == null) {
                return false;
            }

            CyStaNodeKind kind = node.Data.Kind;
            // Virtual source and sink nodes are left out of the DOT output. They connect to many
            // nodes and would clutter the drawing.
            if (kind == CyStaNodeKind.VIRTUAL) {
                return false;
            }

            return true;
        }

        private static string FormatNode(CyGraphNode<CyStaNode,CyStaEdge> node) {
            string fillColor;
            CyStaNodeKind kind = node.Data.Kind;
            switch (kind) {
                case CyStaNodeKind.CLK:
                    fillColor = "#ff0000";
                    break;
                case CyStaNodeKind.CTL:
                    fillColor = "#ff00ff";
                    break;
                case CyStaNodeKind.REGD:
                    fillColor = "#0000ff";
                    break;
                case CyStaNodeKind.SYNC:
                    fillColor = "#ffff00";
                    break;
                case CyStaNodeKind.REGQ:
                    fillColor = "#9999ff";
                    break;
                case CyStaNodeKind.PI:
                    fillColor = "#009900";
                    break;
                case CyStaNodeKind.PO:
                    fillColor = "#990000";
                    break;
                case CyStaNodeKind.VIRTUAL:
                case CyStaNodeKind.SEPARATOR:
                    fillColor = "#666666";
                    break;
                default:
                    fillColor = "#000000";
                    break;
            }

            string name = node.Data.Extension;
            if (node.Data.IsClockInverted) {
                name += " [INV]";
            }

            return string.Format(CultureInfo.InvariantCulture,
                "{0} [label=\"{1}\",color=\"{2}\"];", NodeDotName(node),
                EscapeForDot(name), fillColor);
        }

        private static string FormatEdge(CyGraphEdge<CyStaNode,CyStaEdge> edge) {
            string edgeColor;
            if (edge.Data.SignalName != null) {
                edgeColor = "#0000ff";
            } else if (edge.Source != null && edge.Source.Data.Kind == CyStaNodeKind.CLK) {
                edgeColor = "#ff0000";
            } else {
                edgeColor = "#000000";
            }

            string labelText = string.Format(CultureInfo.InvariantCulture, 
                "{0:0.000},{1:0.000}", edge.Data.MinDelay, edge.Data.MaxDelay);

            return string.Format(CultureInfo.InvariantCulture,
                "{0} -> {1} [label=\"{2}\",color=\"{3}\"];",
                NodeDotName(edge.Source), NodeDotName(edge.Sink), labelText, edgeColor);
        }

        /// <summary>
        /// The node id is appended because extensions are not unique. For example, a node with
        /// extension "q" and id 7 becomes "q(7)".
        /// </summary>
        private static string NodeDotName(CyGraphNode<CyStaNode,CyStaEdge> node) {
            return string.Format(CultureInfo.InvariantCulture,
                "\"{0}({1})\"", EscapeForDot(node.Data.Extension), node.Id);
        }

        internal static string EscapeForDot(string input) {
            if (string.IsNullOrEmpty(input)) {
                return string.Empty;
            }

            // Backslashes are escaped first, so the backslashes added when escaping quotes are not
            // doubled again. For example, a\"b becomes a\\\"b.
            string result = input.Replace("\\", "\\\\").Replace("\"", "\\\"");
            // If the string ends in a backslash, a space is appended. Without it, that backslash
            // would escape the closing quote added by the callers.
            if (result[result.Length - 1] == '\\') {
                result += ' ';
            }

            return result;
        }


        /// <summary>
        /// Return a list of the nodes along a timing path.
        /// </summary>
        /// <param name="node">The nodesink node, from whom predecessors will be tracked.</param>
        /// <returns>A list of the path, from source to sink.</returns>
        public static string PrintPath(CyGraphNode<CyStaNode, CyStaEdge> node) {
            List<string> result = new List<string>();
            while (node != null) {
                result.Add(string.Format("{0}\t{1}", node.Data.ArrivalTime, node.Data.FullName));
                // The walk ends at a node with no predecessor. That is the source of the last
                // arrival computation, or any node the walk never reached.
                node = node.Data.Predecessor == null ? null : node.Data.Predecessor.Source;
            }
            result.Reverse();
            return string.Join(Environment.NewLine, result);
        }

        /// <summary>
        /// Print a tree of all nodes in the graph from a given source.
        /// </summary>
        /// <param name="src">The source node to start at.</param>
        /// <param name="writer">The writer stream to output the tree to.</param>
        public void PrintTree(CyGraphNode<CyStaNode, CyStaEdge> src, TextWriter writer) {
            PrintTreeRecursive(src, 0, new PrintTreeData() { Writer = writer, Visited = new BitArray(Nodes.Count) });
            writer.Flush();
        }

        private class PrintTreeData {
            public TextWriter Writer;
            public BitArray Visited;
        }

        /// <summary>
        /// Nodes with an infinite arrival were never reached by the last arrival computation, so
        /// they are skipped along with their subtrees.
        /// </summary>
        private static void PrintTreeRecursive(CyGraphNode<CyStaNode, CyStaEdge> node, int depth, PrintTreeData data) {
            if (double.IsInfinity(node.Data.ArrivalTime)) {
                return;
            }
            string indent = new string(' ', depth);
            data.Writer.Write(indent);
            data.Writer.Write(node.Data.FullName);
            // Chains where each node has exactly one out-edge are printed on one line joined by "
            // > ". Each node in the chain is marked visited, so a loop made only of single-edge
            // nodes still ends.
            while (node.OutEdges.Count == 1 && !data.Visited[node.Id]) {
                data.Visited[node.Id] = true;
                node = node.OutEdges[0].Sink;
                data.Writer.Write(" > ");
                data.Writer.Write(node.Data.FullName);
            }

            // The arrival shown is that of the last node in the chain, not the first.
            data.Writer.Write("\t{0:f3}", node.Data.ArrivalTime);

            // A node already printed is noted once and not expanded again. This also stops the
            // recursion on cycles.
            if (data.Visited[node.Id]) {
                data.Writer.WriteLine(" (duplicate subtree)");
                return;
            }
            data.Visited[node.Id] = true;
            data.Writer.WriteLine();

            foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in node.OutEdges) {
                PrintTreeRecursive(edge.Sink, depth + 1, data);
            }
        }
        #endregion
    }
}
