/*
 * Builds an undirected graph of named nodes (terminals and wire segment endpoints) joined by named
 * edges (resistors, switches and pass-throughs) from an XML description, and then simplifies it,
 * queries it or writes SPICE netlists from it. ReadXml walks the XML with a small state machine
 * and adds each element through the AddNode/AddEdge helpers, which keep the name lookups m_nodeMap
 * and m_edgeMap in step with the underlying hypergraph. Pruning and switch setup first mark nodes
 * or retype edges, then delete whatever was left unmarked or unset. MergeResistors collapses
 * series and parallel edges until nothing changes. GetPathResistance and SetSwitches do their work
 * on a Clone. The netlist builders rely on per-element flags (IsUsed, IsUsedForNet, NumOfVisits)
 * that earlier passes set and later passes clear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Xml.Schema;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Parasitics
{
    /// <summary>
    /// This class creates an undirected graph of XML data parsed from the .parrc file
    /// </summary>
    public class CyRCGraph : IXmlSerializable, ICyOhmMeterQuery
    {
        /// <summary>
        /// Joins a resistor's wire name to its hypergraph edge id when AddEdge is called with
        /// appendId. Several resistors on one wire then get distinct keys, e.g. wire "W1" and edge
        /// id 7 give "W1::7".
        /// </summary>
        internal const string EdgeIdSeparator = "::";

        internal const string MergedResistorSeparator = "+";

        /// <summary>
        /// Symbolic reference values set by AttachVrefVoltForSpice and resolved against the
        /// supplied supply voltage in GetPrintVrefVolt. The two must match the strings in that
        /// method's vrefVolt table exactly.
        /// </summary>
        private const string VDDA = "Vdda";

        private const string HALF_VDDA = "Half Vdda";
 
        /// <summary>
        /// Element and attribute names read by ReadXml, and partly reused by WriteXml.
        /// </summary>
        private const string NAME_KEY = "Name";
        private const string PUMP_ON_KEY = "rPumpOn";
        private const string PUMP_OFF_KEY = "rPumpOff";
        private const string NODE_1_KEY = "n1";
        private const string NODE_2_KEY = "n2";
        private const string WIRE_1_KEY = "w1";
        private const string WIRE_2_KEY = "w2";
        private const string WIRE_KEY = "Wire";
        private const string RESISTANCE_KEY = "r";
        /// <summary>
        /// Node name that stands for ground. Switches and pass-throughs touching it are dropped
        /// while parsing, and a capacitor to it puts its whole value on the other node.
        /// </summary>
        private const string GROUND_NODE = "NULL";
        private const string CAPACITANCE_KEY = "c";
        private const string NODE_KEY = "Node";

        /// <summary>
        /// Start applies before the root element, Graph inside the root, and Wire inside a
        /// non-empty Wire element.
        /// </summary>
        public enum ParseState
        {
            Graph, Wire, Start
        }
 
        /// <summary>
        /// m_hGraph owns the node and edge objects and their ids, while the two maps give
        /// name-based access. Every add and remove goes through the helpers below so that the maps
        /// and the hypergraph always describe the same elements.
        /// </summary>
        CyHyperGraph<NodeData, EdgeData> m_hGraph;
        Dictionary<String, CyHGraphNode<NodeData, EdgeData>> m_nodeMap;
        Dictionary<String, CyHGraphEdge<NodeData, EdgeData>> m_edgeMap;
        /// <summary>
        /// True only for a graph parsed by the public constructor; Clone sets it to false on
        /// copies.
        /// </summary>
        private bool m_isOrginalGraph;

        public bool IsOriginalGraph { get { return m_isOrginalGraph; } }
        public int NodeCount { get { return m_nodeMap.Count; } }
        public int EdgeCount { get { return m_edgeMap.Count; } }
        public IEnumerable<CyHGraphEdge<NodeData, EdgeData>> Edges { get { return m_edgeMap.Values; } }

        public IEnumerable<CyHGraphNode<NodeData, EdgeData>> Nodes { get { return m_nodeMap.Values; } }

        /// <summary>
        /// Creates the empty containers; both the parsing constructor and Clone start from here.
        /// </summary>
        CyRCGraph()
        {
            m_hGraph = new CyHyperGraph<NodeData, EdgeData>();
            m_nodeMap = new Dictionary<string,CyHGraphNode<NodeData,EdgeData>>();
            m_edgeMap = new Dictionary<string, CyHGraphEdge<NodeData, EdgeData>>();
        }

        /// <summary>
        /// err reports a failure from CyDataFile.ReadFile. Malformed XML or a missing required
        /// attribute surfaces as an exception from ReadXml (an XmlReader error or a
        /// KeyNotFoundException from an attribute lookup), not as err.
        /// </summary>
        public CyRCGraph(String canonicalPath, out CyErr err)
            : this()
        {
            m_isOrginalGraph = true;
            err = ParseXML(canonicalPath);
        }

        /// <summary>
        /// Clone() - This method creates a complete deep copy of the current instance of CyRCGraph
        /// class and all of its texts (nodes and edges).
        /// Method contract:
        /// Parameters: none
        /// Return value: returns a deep copy of the current instance of CyRCGraph class
        /// </summary>
        /// <returns></returns>
        public CyRCGraph Clone()
        {
            // Nodes are copied before edges because AddEdge rebinds each edge endpoint by node
            // name in the new graph's map. The copy gets fresh hypergraph ids, so ids must not be
            // compared across the two graphs.
            CyRCGraph newGraph = new CyRCGraph();
            newGraph.m_isOrginalGraph = false;

            foreach (String name in m_nodeMap.Keys)
            {
                // Node and edge data are cloned so that flags, capacitance and switch types
                // changed on the copy do not reach this instance.
                NodeData data = m_nodeMap[name].Data.Clone();
                newGraph.AddNode(name, data);
            }

            foreach (String name in m_edgeMap.Keys)
            {
                CyHGraphEdge<NodeData, EdgeData> oldEdge = m_edgeMap[name];
                EdgeData edgeData = oldEdge.Data.Clone();
                newGraph.AddEdge(edgeData, oldEdge.Nodes);
            }

            return newGraph;
        }

        public void UpdateNodeName(String oldName, String newName)
        {
            // oldName must be a key and newName must not be one. A missing oldName leaves node
            // null and fails on the Data access, and an existing newName makes Dictionary.Add
            // throw. The map key and Data.Name are changed together because Clone, AddEdge and the
            // removal helpers look nodes up by Data.Name.
            CyHGraphNode<NodeData, EdgeData> node;

            m_nodeMap.TryGetValue(oldName, out node);
            m_nodeMap.Remove(oldName);

            node.Data.Name = newName;
            m_nodeMap.Add(newName, node);
        }

        public void UpdateEdgeName(String oldName, String newName)
        {
            // Same preconditions as UpdateNodeName. Renaming the edge's own data is left to
            // EdgeData.UpdateEdgeName.
            CyHGraphEdge<NodeData, EdgeData> edge;

            m_edgeMap.TryGetValue(oldName, out edge);
            m_edgeMap.Remove(oldName);

            edge.Data.UpdateEdgeName(oldName, newName);
            m_edgeMap.Add(newName, edge);
        }

        /// <summary>
        /// Prune() - This method prunes the graph based on a preset list of interested nodes names
        /// Unused nodes can be defined as a node from which there is no path to any interested
        /// terminal. This is a destructive operation.
        /// Method contract:
        /// Parameters: List of strings representing interested terminal names
        /// Return value: CyErr object indicating any errors to caller
        /// </summary>
        /// <param name="interestedNodeNames">List of interested terminal names</param>
        public CyErr Prune(IEnumerable<string> interestedNodeNames)
        {
            // The depth-first search sets IsUsed on every node reachable from any of the given
            // terminals. If any terminal name is unknown, nothing is marked and nothing is
            // removed. RemoveUnusedNodes then deletes the unmarked nodes and their edges, and
            // resets IsUsed on the survivors so a later marking pass starts clean.
            CyErr err = MarkReachableNodesAsUsed(interestedNodeNames);

            if (err.IsNotOk)
            {
                return err;
            }

            RemoveUnusedNodes();
            Validate();

            return err;
        }

        /// <summary>
        /// SetSwitchesAndClean() - This method removes all of the static and asynchronous switches
        /// from the current instance of CyRCGraph class that are not in the lists. All of the 
        /// switches that are in the lists are marked as "closed_switch" and "amux_switch". 
        /// 
        /// Reason: RC simulations configures the simulation environment in a particular fashion. 
        /// Most physical parasitics simulations have unique configurations which changes the 
        /// behavior of the chip (eg. clock sources uses static switches to switch between different
        /// clock topologies), which may yield undesirable results. 
        /// 
        /// Solution: By removing and marking specific resistor switches as "closed switches", the
        /// user can configure the RC Extraction to match the physical chip with relative ease. 
        /// 
        /// Method contract:
        /// Parameters: 
        ///     List of static switches and asynchronous switches
        /// Return value: 
        ///     CyErr object indicating any errors to caller
        /// </summary>
        /// <param name="staticSwitches">List of closed switches</param>
        /// <param name="amuxSwitches">List of amux switches</param>
        /// <returns></returns>
        public CyErr SetSwitchesAndClean(IEnumerable<string> staticSwitches, IEnumerable<string> amuxSwitches)
        {
            // Listed static switches are retyped first and listed amux switches second, so a name
            // in both lists ends up as AMUX_SWITCH. A null list is skipped.
            CyErr err = CyErr.Ok;
            if (staticSwitches != null)
            {
                err = SetSwitches(EdgeData.EdgeType.CLOSED_SWITCH, staticSwitches);
                // SetSwitches has already retyped every listed name it found before it reports the
                // missing ones. An early return therefore leaves those changes in place, but no
                // unset switch has been removed yet.
                if (err.IsNotOk)
                    return err;
            }

            if (amuxSwitches != null)
            {
                err = SetSwitches(EdgeData.EdgeType.AMUX_SWITCH, amuxSwitches);
                if (err.IsNotOk)
                    return err;
            }

            // Any switch still UNSET_SWITCH was not named in either list and is deleted. Its end
            // nodes stay in the graph.
            RemoveUnsetSwitches();
            Validate();

            return err;
        }

        public void MergeResistors()
        {
            // Each merge lowers the edge count: a series merge replaces two edges with one, and a
            // parallel merge removes one. The loop therefore ends once a full series-plus-parallel
            // pass changes nothing. For example, edges A-B and B-C plus A-C become two A-C edges
            // in the first pass (B has two edges), those are combined in the parallel step, and
            // the next pass finds nothing more to merge.
            bool done = false;
            while (!done)
            {
                bool anyMergedSeries = MergeSeriesResistors();
                Validate();
                bool anyMergedParallel = MergeParallelResistors();
                Validate();
                done = !anyMergedSeries && !anyMergedParallel;
            }
        }

        public void AttachVrefVoltForSpice()
        {
            // The two arrays are parallel: a node whose name is at index i gets the value at index
            // i, e.g. node "VREF_1.2V" gets "1.2". The "Vdda" and "Half Vdda" entries stay
            // symbolic until GetPrintVrefVolt turns them into numbers. Nodes not listed keep their
            // current VrefVoltage.
            string[] vrefAdventName = {"VREF_Vdda", "VREF_half_Vdda", "VREF_1.024V", "VREF_0.256V", "VREF_1.2V", 
                                          "VREF_Vssa", "VREF_Vccd",  "VREF_1.024V_Auto", "VREF_0.256V_Auto"};
            string[] vrefVolt =
                                          {"Vdda", "Half Vdda", "1.024", "0.256", "1.2", "0", 
                                          "1.8", "1.024", "0.256"};
            foreach (CyHGraphNode<NodeData, EdgeData> node in Nodes)
            {
                int index = Array.IndexOf(vrefAdventName, node.Data.Name);
                if (index >= 0)
                {
                    String vref = vrefVolt[index];
                    node.Data.VrefVoltage = vref;
                }
            }            
        }

        public CyErr OutputSpice(bool pumpOn, double vddaVolt, string startTerm, string path, Dictionary<string, string> userChipNames)
        {
            // The file at path is created or overwritten before the graph is traced. If
            // GetSelectiveSpice fails, the error message is written to the file in place of the
            // netlist, and the same error is returned.
            TextWriter writer = new StreamWriter(path);
            
            List<CySelectiveSpiceData> allNetlist, allCyProbeCalls;

            // Tracing marks only the part of the graph connected to startTerm, so only those
            // resistors, capacitors and voltage sources are written.
            CyErr err = GetSelectiveSpice(pumpOn, vddaVolt, startTerm, userChipNames, out allCyProbeCalls, out allNetlist);
            if (err.IsOk)
            {
                var generator = new CyNetlistStatementGenerator();
                foreach (CySelectiveSpiceData netlist in allNetlist)
                {
                    writer.WriteLine(generator.GetStatement(netlist.GetAllData));
                }
            }
            else
            {
                writer.WriteLine(err.Message);
            }
            writer.Close();
            return err;
        }
  
        public void Validate()
        {
            int numEdges = 0;
            int numNodes = 0;
            foreach (CyHGraphEdge<NodeData, EdgeData> edge in m_hGraph.Edges.NonNull)
            {
                numEdges++;
                EdgeData eData = edge.Data;
                switch (eData.Type)
                {
                    case EdgeData.EdgeType.RESISTOR:
                        break;
                    case EdgeData.EdgeType.UNSET_SWITCH:
                        break;
                    case EdgeData.EdgeType.BLOCKSTUB:
                        break;
                }
            }

            foreach (CyHGraphNode<NodeData, EdgeData> node in m_hGraph.Nodes.NonNull)
            {
                numNodes++;
            }
        }

        private CyErr SetSwitches(EdgeData.EdgeType type, IEnumerable<string> switches)
        {
            // Every name is checked, not just up to the first missing one. Found edges are retyped
            // and missing names are collected. For example, ["S1","S9"] with no S9 retypes S1 and
            // returns "The following switches do not exist : S9".
            List<string> notFound = new List<string>();
            foreach (string name in switches)
            {
                if (m_edgeMap.ContainsKey(name) == false)
                {
                    notFound.Add(name);
                    continue;
                }
                EdgeData data = m_edgeMap[name].Data;
                data.Type = type;
            }
            if (notFound.Count > 0)
            {
                string error = string.Format("The following switches do not exist : {0}", MakeList(notFound));
                return new CyErr(error);
            }
            return CyErr.Ok;
        }

        private void RemoveUnsetSwitches()
        {
            // Names are gathered first and removed afterwards, because removing from m_edgeMap
            // while enumerating its Values would make the enumerator throw
            // InvalidOperationException. The removal uses Data.Name as the map key, which AddEdge
            // keeps equal to the key.
            List<string> removeableSwitches = new List<string>();
            foreach (CyHGraphEdge<NodeData, EdgeData> edge in m_edgeMap.Values)
            {
                if (edge.Data.Type == EdgeData.EdgeType.UNSET_SWITCH)
                {
                    removeableSwitches.Add(edge.Data.Name);
                }
            }
            foreach (string switchName in removeableSwitches)
            {
                RemoveEdge(switchName);
            }
        }

        /// <summary>
        /// Same collect-then-remove pattern as RemoveUnsetSwitches. IsUsed is cleared on kept nodes
        /// so that callers can mark again without stale flags.
        /// </summary>
        private void RemoveUnusedNodes()
        {
            List<string> unusedNodes = new List<string>();
            foreach (CyHGraphNode<NodeData, EdgeData> node in Nodes)
            {
                if (node.Data.IsUsed == false)
                {
                    unusedNodes.Add(node.Data.Name);
                }
                else
                {
                    node.Data.IsUsed = false;
                }
            }
            foreach (string nodeName in unusedNodes)
            {
                RemoveNode(nodeName);
            }
        }

        private bool TryGetNode(string name, out CyHGraphNode<NodeData, EdgeData> node)
        {
            node = null;
            if (m_nodeMap.ContainsKey(name))
            {
                node = m_nodeMap[name];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps only nodes that lie on some route from terminal1 to terminal2, so that merging can
        /// reduce the remainder to one equivalent edge. Mark is never cleared here, which is why
        /// GetPathResistance runs this on a Clone.
        /// </summary>
        private CyErr EliminateExtraneousPaths(string terminal1, string terminal2)
        {
            const string TERMINAL_DOES_NOT_EXIST = "Terminal {0} does not exist";
            CyErr err = CyErr.Ok;

            CyHGraphNode<NodeData, EdgeData> start;
            if (this.TryGetNode(terminal1, out start) == false)
            {
                return new CyErr(String.Format(TERMINAL_DOES_NOT_EXIST, terminal1));
            }
            CyHGraphNode<NodeData, EdgeData> end;
            if (this.TryGetNode(terminal2, out end) == false)
            {
                return new CyErr(String.Format(TERMINAL_DOES_NOT_EXIST, terminal2));
            }

            // First pass: an iterative depth-first search from start. When a node is first popped
            // it is marked and StorePotentialBackpointer is called, and PotentialBackPointer at
            // that moment was set by the node that pushed it last.
            Stack<CyHGraphNode<NodeData, EdgeData>> nodes = new Stack<CyHGraphNode<NodeData, EdgeData>>();
            nodes.Push(start);

            while (nodes.Count > 0)
            {
                CyHGraphNode<NodeData, EdgeData> node = nodes.Pop();
                if (node.Data.Mark == false)
                {
                    node.Data.Mark = true;
                    node.Data.StorePotentialBackpointer();
                    foreach (CyHGraphEdge<NodeData, EdgeData> edge in node.Edges)
                    {
                        // Edges are treated as two-ended; the neighbour is whichever endpoint is
                        // not the current node.
                        CyHGraphNode<NodeData, EdgeData> neighbor = edge.Nodes[0] == node ? edge.Nodes[1] : edge.Nodes[0];
                        if (node.Data.PointsTo(neighbor))
                        {
                            // Skip if we point to this node
                            continue;
                        }
                        // An already-marked neighbour reached by a different route gets the
                        // current node as an extra back pointer. Loops therefore keep both of
                        // their routes for the trace-back pass.
                        if (neighbor.Data.Mark)
                        {
                            // We've already visited this node so we're making a loop
                            neighbor.Data.AddBackPointer(node);
                        }
                        else
                        {
                            neighbor.Data.PotentialBackPointer = node;
                            nodes.Push(neighbor);
                        }
                    }
                }
            }

            // now trace back from end to start
            nodes.Push(end);

            // Second pass: starting at end, follow back pointers and set IsUsed on every node
            // reached. A node can be pushed twice before it is popped, which is harmless because
            // popping only sets the flag again.
            while (nodes.Count > 0)
            {
                CyHGraphNode<NodeData, EdgeData> node = nodes.Pop();
                node.Data.IsUsed = true;
                foreach (CyHGraphNode<NodeData, EdgeData> backPointer in node.Data.BackPointers)
                {
                    // Traverse any nodes that we haven't traversed
                    if (backPointer.Data.IsUsed == false)
                    {
                        nodes.Push(backPointer);
                    }
                }
            }

            // Nodes that the trace back from end did not reach are removed together with all their
            // edges.
            this.RemoveUnusedNodes();
            this.Validate();
            return err;
        }

        private bool MergeParallelResistors()
        {
            bool anyChanged = false;

            // Maps a packed pair of endpoint ids to the first edge seen between those two nodes.
            // Later edges between the same pair are folded into that first edge.
            Dictionary<UInt64, CyHGraphEdge<NodeData, EdgeData>> eMap = new Dictionary<UInt64, CyHGraphEdge<NodeData, EdgeData>>();
            List<string> edgesToRemove = new List<string>();

            // search for edges that connect the same nodes
            foreach (CyHGraphEdge<NodeData, EdgeData> edge in Edges)
            {
                if (edge.Data.Type == EdgeData.EdgeType.AMUX_SWITCH)
                {
                    // do not merge any amux switches with anything but leave them alone
                    // amux switches are usually "zero" value resistors and so must be "as is" since
                    // their control is the user's responsibility
                    continue;
                }
                // The smaller id goes into the high 32 bits, so A-B and B-A give the same key. For
                // ids 3 and 5 the key is (3<<32)|5 = 12884901893. Ids must fit in 32 bits for keys
                // of different pairs not to collide.
                UInt64 id1 = (UInt64)edge.Nodes[0].Id;
                UInt64 id2 = (UInt64)edge.Nodes[1].Id;

                UInt64 hashCode;
                if (id1 < id2)
                {
                    hashCode = (id1 << 32) | id2;
                }
                else
                {
                    hashCode = (id2 << 32) | id1;
                }

                if (eMap.ContainsKey(hashCode))
                {
                    // merge the data from the edges and remember to remove the second edge from graph
                    eMap[hashCode].Data.MergeDataFromParallelEdge(edge.Data);
                    edgesToRemove.Add(edge.Data.Name);
                    anyChanged = true;
                }
                else
                {
                    eMap[hashCode] = edge;
                }
            }

            // remove edges that are parallel and not needed anymore
            foreach (string name in edgesToRemove)
            {
                // Removal is deferred until after the loop because Edges enumerates m_edgeMap,
                // which RemoveEdge changes.
                RemoveEdge(name);
            }

            return anyChanged;
        }

        private bool MergeSeriesResistors()
        {
            bool anyChanged = false;
            List<string> nodesToRemove = new List<string>();
            // Any node with exactly two edges is bridged, whatever its type, so a terminal with
            // exactly two edges is removed too. The only exception is when either edge is an amux
            // switch.
            foreach (CyHGraphNode<NodeData, EdgeData> v in m_hGraph.Nodes.NonNull)
            {
                if (v.Edges.Count == 2)
                {
                    CyHGraphEdge<NodeData, EdgeData> r1 = v.Edges[0];
                    CyHGraphEdge<NodeData, EdgeData> r2 = v.Edges[1];
                    if (r1.Data.Type != EdgeData.EdgeType.AMUX_SWITCH && r2.Data.Type != EdgeData.EdgeType.AMUX_SWITCH)
                    {
                        anyChanged = true;

                        CyHGraphNode<NodeData, EdgeData> u = (r1.Nodes[0] == v) ? r1.Nodes[1] : r1.Nodes[0];
                        CyHGraphNode<NodeData, EdgeData> w = (r2.Nodes[0] == v) ? r2.Nodes[1] : r2.Nodes[0];

                        // The removed node's capacitance is split evenly between its neighbours,
                        // e.g. 2.0 on v adds 1.0 to u and 1.0 to w.
                        u.Data.IncreaseCapacitance(v.Data.Capacitance / 2);
                        w.Data.IncreaseCapacitance(v.Data.Capacitance / 2);
                        EdgeData newEdgeData = EdgeData.MergeSeriesData(r1.Data, r2.Data);
                        // bridge the nodes up and delete the middle node
                        List<CyHGraphNode<NodeData, EdgeData>> newNodes = new List<CyHGraphNode<NodeData, EdgeData>>();
                        newNodes.Add(u);
                        newNodes.Add(w);
                        // The merged edge is added before r1 and r2 are removed. A later node in
                        // the same loop that now has exactly two edges, one of them this new edge,
                        // can be bridged again in the same pass.
                        this.AddEdge(newEdgeData, newNodes);
                        nodesToRemove.Add(v.Data.Name);

                        RemoveEdge(r1.Data.Name);
                        RemoveEdge(r2.Data.Name);
                    }
                }
            }

            // The middle nodes are removed after the loop; by then their two edges are already
            // gone, so only the nodes themselves are deleted.
            foreach (string name in nodesToRemove)
            {
                RemoveNode(name);
            }

            return anyChanged;
        }
         
        private CyErr ParseXML(string filename)
        {
            CyErr err = CyErr.Ok;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            // A ".xml" extension (any case) is read straight from disk. Any other extension is
            // opened through CyDataFile.ReadFile, whose error is returned before any parsing. On
            // the .xml path err stays Ok.
            if (String.Equals(Path.GetExtension(filename), ".xml", StringComparison.OrdinalIgnoreCase))
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    using (XmlReader xmlReader = XmlReader.Create(sr, settings))
                    {
                        ReadXml(xmlReader);
                    }
                }
            }
            else
            {
                using (Stream reader = CyDataFile.ReadFile(filename, out err))
                {
                    if (err.IsNotOk)
                    {
                        return err;
                    }
                    using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                    {
                        ReadXml(xmlReader);
                    }
                }
            }
            Validate();
            return err;
        }

        private CyErr MarkReachableNodesAsUsed(IEnumerable<string> startTerminals)
        {
            // Each node the DFS visits gets IsUsed set; callers are expected to clear it again, as
            // RemoveUnusedNodes and GetReachableTerminals do.
            EventHandler<CyHGraphVisitEventArgs<NodeData, EdgeData>> handler = delegate(Object sender, CyHGraphVisitEventArgs<NodeData, EdgeData> e)
            {
                e.VisitedNode.Data.IsUsed = true;
            };
            return Traverse(handler, startTerminals);
        }

        private CyErr Traverse(EventHandler<CyHGraphVisitEventArgs<NodeData, EdgeData>> handler, IEnumerable<string> startTerminals)
        {
            CyErr err;
            List<CyHGraphNode<NodeData, EdgeData>> uprStartNodes = new List<CyHGraphNode<NodeData, EdgeData>>();
            List<string> nonExistingTerminals = new List<string>();

            CyHGraphNode<NodeData, EdgeData> node;
            // All names are resolved before any traversal starts. A single unknown name means
            // nothing is visited, and the error lists every unknown name, comma-separated. An
            // empty list of terminals gives Ok with nothing visited.
            foreach (string name in startTerminals)
            {
                if (TryGetNode(name, out node))
                {
                    uprStartNodes.Add(node);
                }
                else
                {
                    nonExistingTerminals.Add(name);
                }
            }
            if (nonExistingTerminals.Count > 0)
            {
                err = new CyErr(string.Format("Terminal(s) {0} do not exist", MakeList(nonExistingTerminals)));
            }
            else
            {
                CyHGraphDfsTraversal<NodeData, EdgeData> traversal = new CyHGraphDfsTraversal<NodeData, EdgeData>(m_hGraph);
                traversal.VisitNode += handler;
                traversal.Traverse(uprStartNodes);
                err = CyErr.Ok;
            }

            return err;
        }

		private void RemoveNode(string name)
        {
            // name must be a key, otherwise the indexer throws KeyNotFoundException. Every
            // incident edge is removed from m_edgeMap and the hypergraph before the node, so no
            // edge is left pointing at a deleted node.
            CyHGraphNode<NodeData, EdgeData> node = m_nodeMap[name];
            List<int> edgeIds = new List<int>();
            foreach (CyHGraphEdge<NodeData, EdgeData> edge in node.Edges)
            {
                edgeIds.Add(edge.Id);
                m_edgeMap.Remove(edge.Data.Name);
            }
            // Ids are collected in the first loop and removed in this one, so node.Edges is not
            // enumerated while edges are being removed from the graph.
            foreach (int id in edgeIds)
            {
                m_hGraph.RemoveEdgeById(id);
            }
            m_hGraph.RemoveNodeById(node.Id);
            m_nodeMap.Remove(name);
        }
		
		private void RemoveEdge(string name)
        {
            // name must be present in m_edgeMap. Only the edge is removed; its end nodes stay even
            // if they become isolated.
            CyHGraphEdge<NodeData, EdgeData> edge = m_edgeMap[name];
            m_hGraph.RemoveEdgeById(edge.Id);
            m_edgeMap.Remove(name);
        }

        private void AddNode(string nodeName, NodeData data)
        {
            // The hypergraph assigns the node id; the map key is the given name, which callers
            // keep equal to data.Name.
            CyHGraphNode<NodeData, EdgeData> node = m_hGraph.AddNode(data);
            m_nodeMap.Add(nodeName, node);
        }

		/// <summary>
		/// Each endpoint is looked up by name in this graph's map. This is how Clone rebinds edges
		/// from the source graph's nodes to the copy's nodes. For nodes already in this graph, the
		/// lookup returns the same node. A duplicate data.Name makes Dictionary.Add throw.
		/// </summary>
		private void AddEdge(EdgeData data, IEnumerable<CyHGraphNode<NodeData, EdgeData>> oldNodes)
        {
            List<CyHGraphNode<NodeData, EdgeData>> newNodes = new List<CyHGraphNode<NodeData, EdgeData>>();
            foreach (CyHGraphNode<NodeData, EdgeData> node in oldNodes)
            {
                newNodes.Add(m_nodeMap[node.Data.Name]);
            }
            CyHGraphEdge<NodeData, EdgeData> edge = m_hGraph.AddEdge(data, newNodes);
            m_edgeMap.Add(data.Name, edge);
        }

        private void AddNode(NodeData.NodeType type, string name)
        {
            // Capacitance starts at 0 and grows only through Capacitor elements and series merges.
            NodeData data = new NodeData(type, name, 0.0);
            CyHGraphNode<NodeData, EdgeData> node = m_hGraph.AddNode(data);
            m_nodeMap.Add(name, node);
        }
        
        private void AddEdge(EdgeData.EdgeType type, string name, bool appendId, string nodeName1, string nodeName2, double rPumpOn, double rPumpOff)
        {
            EdgeData eData = new EdgeData(type, rPumpOn, rPumpOff);

            // Both endpoint names must already be nodes, so a Resistor or Switch element has to
            // come after the elements that define its nodes. The edge is created before it is
            // named because the appended suffix is the new edge's id.
            CyHGraphEdge<NodeData, EdgeData> edge = m_hGraph.AddEdge(
                eData,
                m_nodeMap[nodeName1],
                m_nodeMap[nodeName2],
                new CyHGraphNode<NodeData, EdgeData>[] { });

            string eNameNewID = name;
            // Without appendId the given name is the key as-is. Two switches or pass-throughs with
            // the same name therefore make Dictionary.Add throw.
            if (appendId)
            {
                eNameNewID += EdgeIdSeparator + edge.Id.ToString();
            }
            eData.Name = eNameNewID;
            m_edgeMap.Add(eNameNewID, edge);
        }

        private void AddSegmentEndPoint(string name)
        {
            AddNode(NodeData.NodeType.SEGMENT_ENDPOINT, name);
        }

        private void AddSwitch(string switchName, string nodeName1, string nodeName2, double rPumpOn, double rPumpOff)
        {
            // Switches start as UNSET_SWITCH, so SetSwitchesAndClean deletes them unless they are
            // listed. AddEdge is called with appendId false, so the switch name itself is the
            // lookup key used on the next line.
            AddEdge(EdgeData.EdgeType.UNSET_SWITCH, switchName, false, nodeName1, nodeName2, rPumpOn, rPumpOff);

            EdgeData eData = m_edgeMap[switchName].Data;
            eData.AddFirstSwitch(switchName, rPumpOn, rPumpOff);
        }

        private void AddPassThru(string passThruName, string nodeName1, string nodeName2)
        {
            // A pass-through is a plain resistor edge of zero resistance in both pump states, kept
            // under its own name.
            AddEdge(EdgeData.EdgeType.RESISTOR, passThruName, false, nodeName1, nodeName2, 0, 0);
        }

        private void AddResistor(string name, string nodeName1, string nodeName2, double resistance)
        {
            // The same value is used for pump on and pump off. The id suffix lets one wire name
            // cover many resistor segments.
            AddEdge(EdgeData.EdgeType.RESISTOR, name, true, nodeName1, nodeName2, resistance, resistance);
        }
        
        private void AddTerminal(string name, string nodeName, string wireName)
        {
            // The terminal node is created here, but nodeName must already exist, so the wire that
            // defines it has to be parsed before the Terminal element.
            AddNode(NodeData.NodeType.TERMINAL, name);
            // A terminal has a resistor because that represents the wire coming off of the terminal, thus a capacitor
            AddResistor(wireName, name, nodeName, 0);
        }

        private static Dictionary<string, string> GetAttributes(XmlReader reader)
        {
            // Copies every attribute of the current element into a name-to-value map. This moves
            // the reader onto the attributes, which is why ReadXml takes the element name and
            // IsEmptyElement before calling it.
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            if (reader.HasAttributes)
            {
                while (reader.MoveToNextAttribute())
                {
                    attributes.Add(reader.Name, reader.Value);
                }
            }
            return attributes;
        }

        internal void IncreaseCapacitance(string nodeName, double capacitance)
        {
            m_nodeMap[nodeName].Data.IncreaseCapacitance(capacitance);
        }
        
        public IEnumerable<string> pvt_TerminalNames()
        {
            // Yielded lazily, so changing the graph while the result is being enumerated would
            // make the dictionary enumerator throw.
            foreach (CyHGraphNode<NodeData, EdgeData> node in Nodes)
            {
                if (node.Data.Type != NodeData.NodeType.SEGMENT_ENDPOINT)
                {
                    yield return node.Data.Name;
                }
            }
        }

        public void Print(TextWriter dst)
        {
			m_hGraph.Print(dst, null);
        }

        /// <summary>
        /// Returns the first edge in map order. GetPathResistance calls it only after checking that
        /// exactly one edge remains.
        /// </summary>
        CyHGraphEdge<NodeData, EdgeData> GetOnlyEdge()
        {
            IEnumerator<CyHGraphEdge<NodeData, EdgeData>> enumerator = this.Edges.GetEnumerator();
            enumerator.MoveNext();
            return enumerator.Current;
        }

        public static string MakeList(IEnumerable<string> list)
        {
            // Produces "a,b,c": every item is followed by a comma and the last comma is removed.
            // An empty input would make Remove(-1, 1) throw, so callers only pass non-empty lists.
            StringBuilder sb = new StringBuilder();
            foreach (string item in list)
            {
                sb.Append(item);
                sb.Append(",");
            }
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        public void pvt_WriteXML(string filename)
        {
            // Writes with ASCII encoding and two-space indentation; the layout is produced by
            // WriteXml.
            XmlTextWriter newOrigGraph = new XmlTextWriter(filename, Encoding.ASCII);
            newOrigGraph.Indentation = 2;
            newOrigGraph.Formatting = Formatting.Indented;
            WriteXml(newOrigGraph);
            newOrigGraph.Close();
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Elements are read as a flat stream, not as a tree. The first element (the root) only
            // moves Start to Graph; after that, the state decides which element names are
            // recognised, and unrecognised names are ignored.
            ParseState state = ParseState.Start;

            string wireName = null;

            // The loop runs while Read returns true, i.e. until the input is exhausted.
            bool done = reader.Read();
            while(done)
            {
                string attribute;
                bool isEmpty;
                Dictionary<string, string> atk;
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // The name and IsEmptyElement are captured before GetAttributes because
                        // afterwards the reader is positioned on an attribute.
                        attribute = reader.Name;
                        isEmpty = reader.IsEmptyElement;
                        atk = GetAttributes(reader);
                        
                        switch (state)
                        {
                            case ParseState.Start:
                                state = ParseState.Graph;
                                break;
                            case ParseState.Graph:
                                switch (attribute)
                                {
                                    case WIRE_KEY:
                                        // it doesn't make any sense to have an empty wire
                                        if (isEmpty)
                                        {
                                            break;
                                        }
                                        state = ParseState.Wire;
                                        wireName = atk[NAME_KEY];
                                        break;
                                    case "Switch":
                                        double rPumpOn, rPumpOff;
                                        // A value that fails to parse becomes 0, because TryParse
                                        // sets its out value to 0 on failure. Parsing uses the
                                        // current culture.
                                        double.TryParse(atk[PUMP_ON_KEY], out rPumpOn);
                                        double.TryParse(atk[PUMP_OFF_KEY], out rPumpOff);
                                        string nodeName1 = atk[NODE_1_KEY];
                                        string nodeName2 = atk[NODE_2_KEY];
                                        // skip switches that lead to ground
                                        if (nodeName1 == GROUND_NODE || nodeName2 == GROUND_NODE)
                                        {
                                            break;
                                        }
                                        AddSwitch(atk[NAME_KEY], nodeName1, nodeName2, rPumpOn, rPumpOff);
                                        break;
                                    case "PassThru":
                                        nodeName1 = atk[NODE_1_KEY];
                                        nodeName2 = atk[NODE_2_KEY];
                                         // skip switches that lead to ground
                                        if (nodeName1 == GROUND_NODE || nodeName2 == GROUND_NODE)
                                        {
                                            break;
                                        }
                                        AddPassThru(atk[NAME_KEY], nodeName1, nodeName2);
                                        break;
                                    case "Terminal":
                                        // A Terminal needs Name, Node and Wire attributes. Its
                                        // Node must already exist from an earlier Wire.
                                        AddTerminal(atk[NAME_KEY], atk[NODE_KEY], atk[WIRE_KEY]);
                                        break;
                                 }
                                 break;
                            case ParseState.Wire:
                                switch (attribute)
                                {
                                    case NODE_KEY:
                                        // Each Node inside a wire becomes a segment endpoint with
                                        // zero capacitance.
                                        AddSegmentEndPoint(atk[NAME_KEY]);
                                        break;
                                    case "Resistor":
                                        double resistance;
                                        double.TryParse(atk["r"], out resistance);
                                        // The resistor is keyed by the enclosing wire name plus
                                        // the new edge id.
                                        AddResistor(wireName, atk[NODE_1_KEY], atk[NODE_2_KEY], resistance);
                                        break;
                                    case "Capacitor":
                                        double capacitance;
                                        double.TryParse(atk[CAPACITANCE_KEY], out capacitance);
                                        string wireNode1 = atk[NODE_1_KEY];
                                        string wireNode2 = atk[NODE_2_KEY];
                                        // A capacitor to ground adds its whole value to the other
                                        // node. Between two real nodes it is split evenly, e.g.
                                        // c=4 between A and B adds 2 to each. Both named nodes
                                        // must already exist.
                                        if (wireNode1 == GROUND_NODE)
                                        {
                                            IncreaseCapacitance(wireNode2, capacitance);
                                        }
                                        else if (wireNode2 == GROUND_NODE)
                                        {
                                            IncreaseCapacitance(wireNode1, capacitance);
                                        }
                                        else
                                        {
                                            IncreaseCapacitance(wireNode1, capacitance / 2);
                                            IncreaseCapacitance(wireNode2, capacitance / 2);
                                        }
                                        break;
                                }
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Any end tag returns to Graph and forgets the wire name. Child elements
                        // inside a Wire therefore need to be self-closing; otherwise the first
                        // child's end tag would end the wire early.
                        state = ParseState.Graph;
                        wireName = null;
                        break;
                }
                done = reader.Read();
            }
        }
        
        public void WriteXml(XmlWriter writer)
        {
            // Writes every node with its type, capacitance and the names of its edges, then every
            // edge with its type, pump values and endpoint names. This node-list/edge-list layout
            // is not the Wire/Switch/Terminal layout that ReadXml parses. Numbers are formatted
            // with the current culture.
            writer.WriteStartDocument();
            writer.WriteStartElement("Graph");
            foreach (CyHGraphNode<NodeData, EdgeData> node in m_hGraph.Nodes.NonNull)
            {
                writer.WriteStartElement(NODE_KEY);
                writer.WriteAttributeString(NAME_KEY, node.Data.Name);
                writer.WriteAttributeString("Type", node.Data.Type.ToString());
                writer.WriteAttributeString(CAPACITANCE_KEY, node.Data.Capacitance.ToString());
                foreach (CyHGraphEdge<NodeData, EdgeData> edge in node.Edges)
                {
                    writer.WriteStartElement("Edge");
                    writer.WriteAttributeString(NAME_KEY, edge.Data.Name);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            foreach (CyHGraphEdge<NodeData, EdgeData> edge in m_hGraph.Edges.NonNull)
            {
                writer.WriteStartElement("Edge");
                writer.WriteAttributeString(NAME_KEY, edge.Data.Name);
                writer.WriteAttributeString("Type", edge.Data.Type.ToString());
                writer.WriteAttributeString(PUMP_ON_KEY, edge.Data.RpumpOn.ToString());
                writer.WriteAttributeString(PUMP_OFF_KEY, edge.Data.RpumpOff.ToString());
                foreach (CyHGraphNode<NodeData, EdgeData> node in edge.Nodes)
                {
                    writer.WriteStartElement(NODE_KEY);
                    writer.WriteAttributeString(NAME_KEY, node.Data.Name);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        #endregion

        #region ICyOhmMeterQuery Members

        public CyErr SetSwitches(Dictionary<string, string> closedSwitches, out CyRCGraph prunedGraph)
        {
            // prunedGraph is always assigned, even when the switch names are bad; this instance is
            // left unchanged. Only the dictionary keys are used as the switch names to close.
            prunedGraph = this.Clone();
            CyErr err = prunedGraph.SetSwitchesAndClean(closedSwitches.Keys, null);
            // Merging runs whether or not SetSwitchesAndClean failed. After a failure the unset
            // switches are still present and are merged along with everything else.
            prunedGraph.MergeResistors();

            return err;
        }

        public CyErr GetReachableTerminals(IEnumerable<string> startTerminals, out Dictionary<string, string> terminals)
        {
            terminals = new Dictionary<string, string>();
            // Runs on this instance, not a copy. Every marked node has IsUsed cleared in the loop
            // below, so the graph's flags end as they started.
            CyErr err = this.MarkReachableNodesAsUsed(startTerminals);
            if (err.IsNotOk)
            {
                return err;
            }

            foreach (CyHGraphNode<NodeData, EdgeData> node in this.Nodes)
            {
                NodeData data = node.Data;
                if (data.IsUsed)
                {
                    data.IsUsed = false;
                    if (data.Type != NodeData.NodeType.SEGMENT_ENDPOINT)
                    {
                        // The dictionary serves as a name set; each value is null. Segment
                        // endpoints are reached but not reported.
                        terminals.Add(data.Name, null);
                    }
                }
            }
            return err;
        }

        public CyErr GetSwitchResistance(string switchName, bool pumpOn, out double resistance)
        {
            const string SWITCH_DOES_NOT_EXIST = "Switch {0} does not exist";

            CyErr err = CyErr.Ok;
            // -1 is returned when the name is not in m_edgeMap. Any edge name is accepted, not
            // only switches.
            resistance = -1;

            if (this.m_edgeMap.ContainsKey(switchName))
            {
                EdgeData data = m_edgeMap[switchName].Data;
                resistance = pumpOn ? data.RpumpOn : data.RpumpOff;
            }
            else
            {
                err = new CyErr(String.Format(SWITCH_DOES_NOT_EXIST, switchName));
            }

            return err;
        }

        /// <summary>
        /// GetPathResistance() - This method returns the resistance between terminal 1 and terminal 2 lying
        /// in this graph along with a list of switch names that were traversed in the path 
        /// between terminal 1 and terminal 2 and their resistances. For simple RC graphs, the
        /// resistance value can be determined quickly and reported back to the user. 
        /// 
        /// However, if multiple paths, amux switches, or asynchronous switches are present between
        /// terminal 1 and terminal 2, an accurate resistance value cannot be obtained (i.e. series
        /// resistance for switched capacitors cannot be found due to non-linear phenomenon. Only 
        /// however, parrcs will the switch names and resistances.
        /// 
        /// When the merging array cannot be put into the simplest of form (i.e. there are still 
        /// muliple edges in the verteces), the method will return an error along with the list of
        /// switch names and resistances and a message asking to check the selective spice netlist.
        /// 
        /// Method contract:
        /// Parameters: 
        ///     Terminal 1: User Chip Name
        ///     Terminal 2: User Chip Name
        ///     pumpOn: set switch state to PumpOn or PumpOff before measurement
        ///     resistance: output of the resistance at selected pins
        ///     switchNames: output of the switch names and their resistances that were included in the
        ///     path between the selected pins. This can be used to verify the connection between
        ///     the selected pins and to determine any switch capacitance values.
        /// Return value: 
        ///     CyErr object containing error string and indicating any errors to caller
        /// </summary>
        public CyErr GetPathResistance(
            string terminal1,
            string terminal2,
            bool pumpOn,
            out double resistance,
            out List<CyPair<string, double>> switchNames)
        {
            resistance = -1;
            CyErr err = CyErr.Ok;
            switchNames = new List<CyPair<string, double>>();

            // Both the path elimination and the merging are destructive, so they run on a clone
            // and this graph stays intact.
            CyRCGraph copy = this.Clone();
            err = copy.EliminateExtraneousPaths(terminal1, terminal2);
            if (err.IsNotOk)
            {
                return err;
            }

            copy.MergeResistors();

            // You can only get a meaningful resistance if the graph is a single edge
            if (copy.EdgeCount != 1)
            {
                err = new CyErr(string.Format(
                    "The path between {0} and {1} could not be fully simplified. To determine the resistance of selected path, please refer to the selective SPICE netlist.",
                    terminal1, terminal2));
                
                foreach (var edge in copy.Edges )
                {
                    switchNames.AddRange(edge.Data.GetTraversedSwitches(pumpOn));
                }
            }
            else
            {
                EdgeData onlyData = copy.GetOnlyEdge().Data;
                // With one edge left, that edge carries the combined value from the series and
                // parallel merges for the chosen pump state.
                resistance = pumpOn ? onlyData.RpumpOn : onlyData.RpumpOff;
                switchNames = onlyData.GetTraversedSwitches(pumpOn);
            }
            
            return err;
        }

        #endregion

        public CyErr GetSelectiveSpice(
            bool pumpOn,
            double vddaVolt,
            String startTerm,
            Dictionary<string, string> userChipNames,
            out List<CySelectiveSpiceData> cyprobes,
            out List<CySelectiveSpiceData> netlists)
        {
            CyNetlistStatementGenerator generator = new CyNetlistStatementGenerator();
            netlists = new List<CySelectiveSpiceData>();
            // Probe calls are built from userChipNames before tracing, whatever the trace result.
            // netlists stays empty when the trace fails, e.g. for an unknown startTerm.
            cyprobes = this.GetCyProbeCalls(userChipNames, generator);

            CyErr err = Trace(new List<string>() { startTerm });
            if (err.IsOk)
            {
                netlists = BuildSelectiveSpice(pumpOn, vddaVolt, generator);
            }
            return err;
        }

        private List<CySelectiveSpiceData> GetCyProbeCalls(
            Dictionary<string, string> userChipNames,
            CyNetlistStatementGenerator generator)
        {
            List<CySelectiveSpiceData> cyProbeCalls = new List<CySelectiveSpiceData>();
            foreach (KeyValuePair<string, string> entry in userChipNames)
            {
                // The dictionary key is the graph node name and the value is the user name. The
                // value, made SPICE-legal, becomes the probe subcircuit name.
                string subcktName = GetLegalSpiceName(entry.Value);
                string nodeName = entry.Key;
                cyProbeCalls.Add(generator.GetCyProbeSubcktData(subcktName, nodeName));
            }
            return cyProbeCalls;
        }

        private List<CySelectiveSpiceData> BuildSelectiveSpice(bool pumpOn, double vdda, CyNetlistStatementGenerator generator)
        {
            List<CySelectiveSpiceData> allNetlist = new List<CySelectiveSpiceData>();
            // Edges come first, then nodes. Each flag is cleared as its element is written, so a
            // later trace starts from an unmarked graph.
            foreach (CyHGraphEdge<NodeData, EdgeData> edge in Edges)
            {
                if (edge.Data.IsUsedForNet)
                {
                    // Each marked edge becomes a resistor between the names of its first two
                    // endpoints, using the pump-on or pump-off value.
                    double resistance = pumpOn ? edge.Data.RpumpOn : edge.Data.RpumpOff;
                    allNetlist.Add(
                        generator.GetResisterData(
                        edge.Nodes[0].Data.Name,
                        edge.Nodes[1].Data.Name,
                        resistance));
                    edge.Data.IsUsedForNet = false;
                }
            }
            foreach (CyHGraphNode<NodeData, EdgeData> node in Nodes)
            {
                if (node.Data.IsUsedForNet)
                {
                    allNetlist.AddRange(BuildNetlistForNode(node, vdda, generator));
                    node.Data.IsUsedForNet = false;
                }
            }
            return allNetlist;
        }

        private CyErr Trace(IEnumerable<string> startTerms)
        {
            // Each visited node is marked, and so is every edge touching it. Edges leaving the
            // traced region cannot exist, because the DFS reaches their other ends too.
            EventHandler<CyHGraphVisitEventArgs<NodeData, EdgeData>> handler = delegate(Object sender, CyHGraphVisitEventArgs<NodeData, EdgeData> e)
            {
                e.VisitedNode.Data.IsUsedForNet = true;

                foreach (CyHGraphEdge<NodeData, EdgeData> edge in e.VisitedNode.Edges)
                {
                    edge.Data.IsUsedForNet = true;
                }
            };
            return Traverse(handler, startTerms);
        }

        /// <summary>
        /// GetPrintVrefVolt method returns the voltage given (origVrefVolt), only VDDA, and 
        /// Half VDDA need to have voltages calculated where origVrefVolt is a string indicating what the
        /// Vref value is set to
        /// </summary>
        /// <param name="origVrefVolt"></param>
        /// <param name="vddaVolt"></param>
        /// <returns></returns>
        private string GetPrintVrefVolt(string origVrefVolt, double vddaVolt)
        {
            // For example, vddaVolt 3.3 gives "3.3" for "Vdda" and Math.Round(1.65, 2) = "1.65"
            // for "Half Vdda". Other strings such as "1.024" pass through unchanged. The invariant
            // culture keeps '.' as the decimal separator.
            if (origVrefVolt == VDDA)
            {
                return vddaVolt.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (origVrefVolt == HALF_VDDA)
            {
                return Math.Round(vddaVolt/2,2).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                return origVrefVolt;
            }            
        }

        private IEnumerable<CySelectiveSpiceData> BuildNetlistForNode(
            CyHGraphNode<NodeData, EdgeData> node,
            double vddaVolt,
            CyNetlistStatementGenerator generator)
        {
            List<CySelectiveSpiceData> netlist = new List<CySelectiveSpiceData>();
            // A node yields at most two statements: a capacitor when its capacitance is non-zero,
            // and a voltage source when AttachVrefVoltForSpice gave it a reference value.
            if (node.Data.Capacitance != 0)
            {
                netlist.Add(generator.GetCapacitorData(
                    node.Data.Name,
                    node.Data.Capacitance));
            }
            string vrefName = node.Data.VrefVoltage;
            if (!string.IsNullOrEmpty(vrefName))
            {
                netlist.Add(generator.GetVoltageData(
                    node.Data.Name,
                    GetPrintVrefVolt(vrefName, vddaVolt)));
            }
            return netlist;
        }

        private string GetLegalSpiceName(string userName)
        {
            // Each of "(", ")" and ":" becomes "_", and then one trailing "_" is dropped. For
            // example, "P0(3)" becomes "P0_3_" and then "P0_3", while "A::" becomes "A__" and then
            // "A_".
            string[] illegalKeys = new String[] { "(", ")", ":" };

            String legalName = userName;
            for (int i = 0; i < illegalKeys.Length; i++)
            {
                string illegalKey = illegalKeys[i];
                if (userName.Contains(illegalKey))
                {
                    legalName = legalName.Replace(illegalKey, "_");
                }
            }
            if (legalName.EndsWith("_"))
            {
                legalName = legalName.Remove(legalName.Length - 1);
            }
            return legalName;
        }

        public CyErr GetBatchSpice(
            CySupportedSpiceTool tool,
            bool pumpOn,
            double VddaVolt,
            string netName,
            List<string> startTerms,
            CyNetlistStatementGenerator generator,
            out string netlist)
        {
            // The netlist is built even when the trace fails. Elements marked by earlier traces,
            // and not yet written, are still emitted, and err is returned alongside.
            CyErr err = Trace(startTerms);
            netlist = BuildBatchSpice(netName, tool, generator, pumpOn, VddaVolt);
            return err;
        }

        public List<string> GetBatchCyProbeCalls(
            Dictionary<string, string> userChipNames,
            CyNetlistStatementGenerator generator)
        {
            // Each probe entry is turned straight into its statement text for batch output.
            List<string> cyProbeCalls = new List<string>();
            List<CySelectiveSpiceData> cyProbes = GetCyProbeCalls(userChipNames, generator);
            foreach (CySelectiveSpiceData cyProbe in cyProbes)
            {
                cyProbeCalls.Add(generator.GetStatement(cyProbe.GetAllData));
            }
            return cyProbeCalls;
        }

        public List<string> GetSpiceNodesLessTwoConns()
        {
            List<string> nodesLessTwoConns = new List<string>();
            foreach (CyHGraphNode<NodeData, EdgeData> node in Nodes)
            {
                // Only elements already written by BuildBatchSpice have NumOfVisits above 0. A
                // written node counts as connected only through written edges; for example, a
                // written node with one written resistor is listed.
                if (node.Data.NumOfVisits > 0)
                {
                    int numOfParticipatingEdge = 0;
                    foreach (CyHGraphEdge<NodeData, EdgeData> edge in node.Edges)
                    {
                        if (edge.Data.NumOfVisits > 0)
                        {
                            numOfParticipatingEdge++;
                        }
                    }

                    // every subckt generated needs at least activated two nodes
                    // this code is to make sure the generated spice is correct
                    // so the cy_probe on a not-connected node would crash the simulation
                    if (numOfParticipatingEdge < 2)
                    {
                        nodesLessTwoConns.Add(node.Data.Name);
                    }
                }
            }

            // Counters are reset afterwards, so this call ends a batch; GetBatchSpice calls made
            // before it share one set of counters.
            this.VerifyAndClean();

            return nodesLessTwoConns;
        }

        /// <summary>
        /// VerifyAndClean - verify if the graph is actually calculatable, 
        /// also clean up the data used for verifying
        /// </summary>
        private void VerifyAndClean()
        {
            // Clears the visit counters on every node and edge so the next batch starts from zero.
            foreach (var node in this.Nodes)
            {
                node.Data.NumOfVisits = 0;
            }
            foreach (CyHGraphEdge<NodeData, EdgeData> edge in this.Edges)
            {
                edge.Data.NumOfVisits = 0;
            }
        }

        private string BuildBatchSpice(string netName, CySupportedSpiceTool tool, CyNetlistStatementGenerator generator, bool pumpOn, double vdda)
        {
            StringBuilder netList = new StringBuilder();
            netList.AppendLine(string.Format("* Net: {0}", netName));
            foreach (CyHGraphEdge<NodeData, EdgeData> edge in Edges)
            {
                // Elements already written by an earlier GetBatchSpice call in the same batch
                // (NumOfVisits > 0) are skipped. An element shared by several nets is therefore
                // written once, under the first net that reaches it.
                if (edge.Data.IsUsedForNet && edge.Data.NumOfVisits <= 0)
                {
                    double resistance = pumpOn ? edge.Data.RpumpOn : edge.Data.RpumpOff;
                    string node1 = edge.Nodes[0].Data.Name;
                    string node2 = edge.Nodes[1].Data.Name;

                    // Amux switches become a controlled subcircuit call instead of a plain
                    // resistor.
                    if(edge.Data.Type == EdgeData.EdgeType.AMUX_SWITCH)
                    {
                        BuildAmuxSpice(tool, edge, generator, netList, node1, node2, resistance);
                    }
                    else
                    {
                        netList.AppendLine(generator.GetStatement(
                        generator.GetResisterData(node1, node2, resistance).GetAllData));
                   }

                    edge.Data.NumOfVisits++;
                    edge.Data.IsUsedForNet = false;
                }
            }
            foreach (CyHGraphNode<NodeData, EdgeData> node in Nodes)
            {
                if (node.Data.IsUsedForNet && node.Data.NumOfVisits <= 0)
                {
                    IEnumerable<CySelectiveSpiceData> spices = BuildNetlistForNode(node, vdda, generator);
                    foreach (var spice in spices)
                    {
                        netList.AppendLine(generator.GetStatement(spice.GetAllData));
                    }

                    node.Data.NumOfVisits++;
                    node.Data.IsUsedForNet = false;
                }
            }
            return netList.ToString();
        }

        private void BuildAmuxSpice(CySupportedSpiceTool tool, CyHGraphEdge<NodeData, EdgeData> edge, 
            CyNetlistStatementGenerator generator, StringBuilder netList,
            string node1, string node2, double rValue)
        {
            // The first control name is used when the switch has a single control.
            string amuxCtrl = edge.Data.AMuxCtrls[0];
            // If this switch has multiple amux ctrls, we will map 
            // them all back to one 
            if (edge.Data.IsMultipleCtrls)
            {
                List<string> statements;
                // With several controls, the OR-logic statements are added to the netlist before
                // the switch call that uses their output node.
                amuxCtrl = GetCommonAmuxCtrl(generator, edge, out statements);
                foreach (var item in statements)
                {
                    netList.AppendLine(item);
                }
            }

            netList.AppendLine(generator.GetTalviFenSubcktCall(tool, node1, node2, amuxCtrl, rValue));
        }

        private string GetCommonAmuxCtrl(CyNetlistStatementGenerator generator,
            CyHGraphEdge<NodeData, EdgeData> amuxSwitch,
            out List<string> orLogicStatments)
        {
            orLogicStatments = new List<string>();

            // Two fresh node names are reserved from the generator. A voltage statement with the
            // value "5" drives the first node, and one CyOr subcircuit call per control joins the
            // first node to the second. The printable name of the second node is returned as the
            // switch's single control.
            string cyOrOut1Node = generator.GetNextCyOrNodeName();
            string cyOrOut2Node = generator.GetNextCyOrNodeName();
            orLogicStatments.Add(generator.GetStatement(generator.GetVoltageData(cyOrOut1Node, "5").GetAllData));

            foreach (var ctrl in amuxSwitch.Data.AMuxCtrls)
            {
                orLogicStatments.Add(generator.GetCyOrSubcktCall(cyOrOut1Node, cyOrOut2Node, ctrl));
            }

            return generator.GetNodePrintName(cyOrOut2Node);
        }
    }
}
