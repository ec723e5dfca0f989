using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Globalization;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Represents a routing resource graph and its related components and nets
    /// </summary>
    public class CyRouteGraph
    {
        #region Helper Objects

        /// <summary>
        /// Represents a node in the datapath timing graph.
        /// </summary>
        /// <remarks>
        /// In the datapath timing graph, the nodes may represent component terminals, or routing resources.
        /// </remarks>
        public sealed class CyNode
        {
            /// <summary>
            /// The Id equals the node's index in the graph's node list, which is how edges and
            /// terminals refer to nodes.
            /// </summary>
            public readonly int Id;
            public readonly string Name;
            public CyTerminal Terminal;
            private List<int> m_inEdges = new List<int>();          // List of incoming edges
            private List<int> m_outEdges = new List<int>();         // List of outgoing edges

            /// <summary>
            /// Read-only views over the private lists, so only the graph loader can add edge
            /// indices.
            /// </summary>
            public readonly IList<int> InEdges;
            public readonly IList<int> OutEdges;

            internal CyNode(int id, string name)
            {
                Id = id;
                Name = name;
                InEdges = m_inEdges.AsReadOnly();
                OutEdges = m_outEdges.AsReadOnly();
            }

            internal void AddOutEdge(int edgeId)
            {
                m_outEdges.Add(edgeId);
            }

            internal void AddInEdge(int edgeId)
            {
                m_inEdges.Add(edgeId);
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Represents an edge in the timing graph
        /// </summary>
        public sealed class CyEdge
        {
            public readonly int SourceId;
            public readonly int DestId;
            public readonly string Name;
            /// <summary>
            /// Defaults to zero when the edge element has no delay attribute.
            /// </summary>
            public CyStaDelay RrgDelay = CyStaDelay.Zero;

            internal CyEdge(int src, int dest, string name)
            {
                SourceId = src;
                DestId = dest;
                Name = name;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Represents a component instance in the timing graph
        /// </summary>
        public sealed class CyInst
        {
            public readonly string Name;
            public readonly string Block;
            public readonly int Row;
            public readonly int Col;
            public readonly int[] CompId;
            public Dictionary<string, CyTerminal> Terminals;

            internal CyInst(string name, string block, int row, int col, int[] compId)
            {
                Name = name;
                Block = block;
                Row = row;
                Col = col;
                CompId = compId;
                Terminals = new Dictionary<string, CyTerminal>();
            }

            /// <summary>
            /// Equality and hashing use only Name, so two instances with the same name count as one
            /// in sets such as m_insts.
            /// </summary>
            public override bool Equals(object obj)
            {
                CyInst inst = obj as CyInst;
                return inst != null && inst.Name == Name;
            }

            public override int GetHashCode()
            {
                return Name.GetHashCode();
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Represents a component terminal in the timing graph
        /// </summary>
        public sealed class CyTerminal
        {
            /// <summary>
            /// This is an index into the graph's node list, not a node object.
            /// </summary>
            public readonly int Node;       // nodeID of the terminal in the timing graph
            public readonly CyInst Inst;    // parent instance
            public readonly string Name;    // terminal name on the instance

            internal CyTerminal(int nodeId, CyInst inst, string name)
            {
                Node = nodeId;
                Inst = inst;
                Name = name;
            }

            public override string ToString()
            {
                if (Inst == null)
                    return Name;
                return Inst.Name + '.' + Name;
            }
        }

        #endregion

        //private members
        private List<CyNode> m_nodes = new List<CyNode>();
        /// <summary>
        /// When two nodes share a name, the later one wins in this map, so GetNode returns the last
        /// node read with that name.
        /// </summary>
        private Dictionary<string, int> m_nameToNode = new Dictionary<string, int>();
        private List<CyEdge> m_edges = new List<CyEdge>();
        private Dictionary<string, int> m_nameToEdge = new Dictionary<string, int>();
        /// <summary>
        /// The loader never adds to this set, so it stays empty. Instances are reachable only
        /// through the terminals on the nodes.
        /// </summary>
        private HashSet<CyInst> m_insts = new HashSet<CyInst>();

        public IList<CyNode> Nodes;
        public IList<CyEdge> Edges;

        protected CyRouteGraph()
        {
            Nodes = m_nodes.AsReadOnly();
            Edges = m_edges.AsReadOnly();
        }

        /// <summary>
        /// Load the route graph from an XML stream
        /// </summary>
        /// <returns>CyErr.Ok for success, otherwise a error object</returns>
        public static CyErr LoadXml(System.IO.Stream stream, out CyRouteGraph graph)
        {
            // The graph is assigned even when loading fails, so the out value may be partly filled
            // and must not be used unless the result is Ok.
            graph = new CyRouteGraph();
            try
            {
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    // Advance to the root Rrg element
                    if (!reader.ReadToFollowing("Rrg"))
                        return new CyErr("Rrg element not found");

                    // Advance to the 'nodes' element and read the nodes
                    if (!reader.ReadToDescendant("nodes"))
                        return new CyErr("nodes element not found");
                    CyErr ret = graph.ReadNodes(reader);
                    if (ret.IsNotOk)
                        return ret;

                    // Advance to the 'edges' element and read the edges
                    if (!reader.ReadToNextSibling("edges"))
                        return new CyErr("edges element not found");
                    ret = graph.ReadEdges(reader);
                    if (ret.IsNotOk)
                        return ret;

                    // Advance to the 'instances' element and read the instances
                    if (!reader.ReadToNextSibling("instances"))
                        return new CyErr("instances element not found");
                    return graph.ReadInstances(reader);
                }
            }
            catch (System.IO.IOException ioe)
            {
                return new CyErr(ioe);
            }
            catch (XmlException xe)
            {
                return new CyErr(xe);
            }
        }

        private CyErr ReadNodes(XmlReader reader)
        {
            NumberFormatInfo numberFormat = NumberFormatInfo.InvariantInfo;

            if (reader.IsEmptyElement)
                return CyErr.Ok;

            // Advance to the first 'node' element
            if (!reader.ReadToDescendant("node"))
                return CyErr.Ok;    // empty, we are done

            do
            {
                // read the node attributes
                string name = reader.GetAttribute("name");
                int id = int.Parse(reader.GetAttribute("id"), numberFormat);
                // IDs are limited to 0 through 131071, which bounds how far the node list can be
                // padded.
                if (id < 0 || id >= (1 << 17))
                    return new CyErr("Node ID out of range");

                // create node, extend the nodes list if necessary to store it
                while (id >= m_nodes.Count)
                {
                    m_nodes.Add(null);
                }
                if (m_nodes[id] != null)
                    return new CyErr("Duplicate node ID " + id);

                m_nodes[id] = new CyNode(id, name);
                m_nameToNode[name] = id;

                // advance to next node
            } while (reader.ReadToNextSibling("node"));
            return CyErr.Ok;
        }

        private CyErr ReadEdges(XmlReader reader)
        {
            NumberFormatInfo numberFormat = NumberFormatInfo.InvariantInfo;

            if (reader.IsEmptyElement)
                return CyErr.Ok;

            // Advance to the first 'edge' element
            if (!reader.ReadToDescendant("edge"))
                return CyErr.Ok;    // empty, we are done

            do
            {
                // read the edge attributes
                string name = reader.GetAttribute("name");
                int src = int.Parse(reader.GetAttribute("from"), numberFormat);
                int dest = int.Parse(reader.GetAttribute("to"), numberFormat);
                string delay = reader.GetAttribute("delay");

                // add the edge
                m_nodes[src].AddOutEdge(m_edges.Count);
                m_nodes[dest].AddInEdge(m_edges.Count);
                m_nameToEdge[name] = m_edges.Count;
                CyEdge edge = new CyEdge(src, dest, name);
                m_edges.Add(edge);
                if (!string.IsNullOrEmpty(delay))
                {
                    edge.RrgDelay = new CyStaDelay(delay);
                }
            } while (reader.ReadToNextSibling("edge"));
            return CyErr.Ok;
        }

        private CyErr ReadInstances(XmlReader reader)
        {
            NumberFormatInfo numberFormat = NumberFormatInfo.InvariantInfo;

            if (reader.IsEmptyElement)
                return CyErr.Ok;

            // Advance to the first 'instance' element
            if (!reader.ReadToDescendant("instance"))
                return CyErr.Ok;    // empty, we are done

            do
            {
                // read the instance attributes
                string name = reader.GetAttribute("name");
                string block = reader.GetAttribute("block");
                // A missing row or col becomes -1.
                int row = int.Parse(reader.GetAttribute("row") ?? "-1", numberFormat);
                int col = int.Parse(reader.GetAttribute("col") ?? "-1", numberFormat);
                string compIdAttr = reader.GetAttribute("compId");
                if (compIdAttr == null) compIdAttr = "";
                // compId is a space-separated list of integers, e.g. "3 7" gives [3, 7]. A missing
                // attribute gives an empty array, and this parse uses the current culture.
                int[] compId = compIdAttr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                // create the instance and read its terminals
                CyInst inst = new CyInst(name, block, row, col, compId);
                // The returned error is ignored, and the reader is left positioned on the
                // instance's last term, so the sibling search that follows continues from inside
                // the instance.
                ReadTerminals(inst, reader);

                // advance to next instance
            } while (reader.ReadToNextSibling("instance"));
            return CyErr.Ok;
        }

        private CyErr ReadTerminals(CyInst inst, XmlReader reader)
        {
            NumberFormatInfo numberFormat = NumberFormatInfo.InvariantInfo;

            if (reader.IsEmptyElement)
                return CyErr.Ok;

            // Advance to the first 'term' element
            if (!reader.ReadToDescendant("term"))
                return CyErr.Ok;    // empty, we are done

            do
            {
                // read the terminal attributes
                string name = reader.GetAttribute("name");
                int nodeid = int.Parse(reader.GetAttribute("nodeid"), numberFormat);

                // add the terminal
                CyTerminal term = new CyTerminal(nodeid, inst, name);
                inst.Terminals[name] = term;
                // A node with terminals from several instances keeps only the last one read.
                this.Nodes[nodeid].Terminal = term;

                // advance to next terminal
            } while (reader.ReadToNextSibling("term"));
            return CyErr.Ok;
        }

        public CyNode GetNode(string name)
        {
            int id;
            if (m_nameToNode.TryGetValue(name, out id))
                return m_nodes[id];
            else
                return null;
        }

        public CyEdge GetEdge(string name)
        {
            int id;
            if (m_nameToEdge.TryGetValue(name, out id))
                return m_edges[id];
            else
                return null;
        }
    }
}
