/*
 * Models one Verilog module as lists of ports, wires, registers, instances and specify entries,
 * and supports three jobs on it: writing it back as Verilog text, flattening its hierarchy by
 * inlining structural submodules under slash-joined names, and finding which outputs each input
 * can affect and with what IO relation. The impact path runs GetImpactMap, then
 * PropagateConstraints, which pushes constant input bits through instances with a worklist until
 * no net changes. ConstructImpactGraph then turns each gate's or UDP's own impact map into edges
 * between net nodes, and a BFS per input plus a backward trace folds the edge relations with
 * MergeIORelations. Port and wire lookups use name maps built on first use, so they reflect the
 * lists as they stood at that moment.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.DeviceDb.Arch;

    public class CyVerilogModule
    {
        /// <summary>
        /// Splits a net name into base name and optional bit index: "abc[2]" gives name abc and idx
        /// 2, while "abc" matches with no idx group.
        /// </summary>
        private static readonly Regex NET_PART_PATTERN = new Regex(@"^(?<name>[^\[]+)(?:\[(?<idx>\d+)\])?$", RegexOptions.Compiled);

        /// <summary>
        /// Lazy name maps for GetPort and GetWire, built from the lists on the first lookup. Only
        /// AddImplicitWireDeclarations adds to the wire map afterwards; other additions to the
        /// lists do not reach these maps.
        /// </summary>
        private Dictionary<string, CyVerilogPort> m_portsByName;
        private Dictionary<string, CyVerilogWire> m_wiresByName;

        public string Name { get; set; }

        /// <summary>
        /// Order matters: GetPort resolves numeric names as positions in this list, and positional
        /// instance connections are matched to formals by index.
        /// </summary>
        public List<CyVerilogPort> Ports { get; private set; }

        public List<CyVerilogWire> Wires { get; private set; }

        public List<CyVerilogReg> Registers { get; private set; }

        public List<CyVerilogModuleInst> Instances { get; private set; }

        public List<CyVerilogSpecify> Specifies { get; private set; }

        public CyVerilogModule()
        {
            Ports = new List<CyVerilogPort>();
            Wires = new List<CyVerilogWire>();
            Registers = new List<CyVerilogReg>();
            Instances = new List<CyVerilogModuleInst>();
            Specifies = new List<CyVerilogSpecify>();
        }



        /// <summary>
        /// Appends every list of the other module onto this one. It leaves Name and the lazy lookup
        /// maps unchanged.
        /// </summary>
        internal void Merge(CyVerilogModule other)
        {
            Ports.AddRange(other.Ports);
            Wires.AddRange(other.Wires);
            Registers.AddRange(other.Registers);
            Instances.AddRange(other.Instances);
            Specifies.AddRange(other.Specifies);
        }

        /// <summary>
        /// Reorders Ports to the header order given by name. ToDictionary throws on duplicate port
        /// names, the indexer throws for a name in portOrder that has no declared port, and ports
        /// missing from portOrder are dropped.
        /// </summary>
        internal void PostProcess(IList<string> portOrder)
        {
            var portDict = Ports.ToDictionary(p => p.Name);
            Ports = portOrder.Select(name => portDict[name]).ToList();            
            AddImplicitWireDeclarations();
        }

        /// <summary>
        /// Declares a wire for every instance connection that names an identifier which is neither
        /// a wire nor a port. The GetWire call in the condition builds m_wiresByName before the Add
        /// uses it. A second reference to the same name finds the new wire, so each name is added
        /// once.
        /// </summary>
        private void AddImplicitWireDeclarations()
        {
            foreach (var inst in Instances)
            {
                foreach (var conn in inst.Connections)
                {
                    var slice = conn.Expression as CyVerilogExprSlice;
                    if (slice != null && GetWire(slice.Identifier) == null && GetPort(slice.Identifier) == null)
                    {
                        // we've got an undeclared wire here
                        var wire = new CyVerilogWire(slice.Identifier, null);
                        // Added to both the map and the list so later lookups and Write see the
                        // new wire. Its range is null, so it is treated as scalar.
                        m_wiresByName.Add(wire.Name, wire);
                        Wires.Add(wire);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when neither a position nor a name matches.
        /// </summary>
        public CyVerilogPort GetPort(string name)
        {
            if (m_portsByName == null)
            {
                // make the map as late as possible so that all ports can be loaded in
                m_portsByName = Ports.ToDictionary(p => p.Name);
            }

            CyVerilogPort port;

            // some ports are referenced by index, so resolve by index first and only check by name if that fails
            int index;
            // With three ports, "1" returns Ports[1], while "7" is out of range and falls through
            // to a name lookup, which then finds nothing unless a port is literally named "7".
            if (int.TryParse(name, out index) && index >= 0 && index < Ports.Count)
            {
                port = Ports[index];
            }
            else
            {
                m_portsByName.TryGetValue(name, out port);
            }

            return port;
        }

        public CyVerilogWire GetWire(string name)
        {
            if (m_wiresByName == null)
            {
                // ToDictionary throws if two wires share a name.
                m_wiresByName = Wires.ToDictionary(w => w.Name);
            }

            CyVerilogWire wire;
            m_wiresByName.TryGetValue(name, out wire);
            return wire;
        }

        public override string ToString()
        {
            return string.Format("module {0};", Name);
        }

        /// <summary>
        /// Writes the port header, each wire and register on its own line, then each instance with
        /// its connections one per line, and closes with endmodule.
        /// </summary>
        public void Write(TextWriter writer)
        {
            // Separator between header ports: a comma, a newline and a two-space indent.
            var spacing = "," + Environment.NewLine + "  ";
            writer.Write("module {0}(", Name);
            for (var i = 0; i < Ports.Count; i++)
            {
                if (i != 0)
                {
                    writer.Write(spacing);
                }

                // Each port's declaration text is reused with its trailing semicolon removed so it
                // fits inside the header list.
                writer.Write(Ports[i].ToString().TrimEnd(';'));
            }
            writer.WriteLine(");");
            writer.WriteLine();


            foreach (var wire in Wires)
            {
                writer.WriteLine(wire);
            }
            foreach (var reg in Registers)
            {
                writer.WriteLine(reg);
            }

            writer.WriteLine();

            foreach (var inst in Instances)
            {
                // Primitive gates are written with their gate keyword and no instance name.
                var primInst = inst as CyVerilogPrimitiveGateInst;
                if (primInst != null)
                {
                    writer.WriteLine("{0} (", primInst.Gate);
                    for (var i = 0; i < inst.Connections.Count; i++)
                    {
                        if (i != 0)
                        {
                            writer.WriteLine(spacing);
                        }

                        writer.WriteLine(inst.Connections[i]);
                    }

                    writer.WriteLine(");");
                    continue;
                }

                var namedInst = inst as CyVerilogNamedModuleInst;
                // Anonymous module instances get an empty name, so only the module name and the
                // opening parenthesis appear.
                writer.WriteLine("{0} {1}(", inst.Module, namedInst != null ? namedInst.Name : "");
                for (var i = 0; i < inst.Connections.Count; i++)
                {
                    if (i != 0)
                    {
                        writer.WriteLine(spacing);
                    }

                    writer.WriteLine(inst.Connections[i]);
                }

                writer.WriteLine(");");
            }

            writer.WriteLine();
            writer.WriteLine("endmodule");
        }

        /// <summary>
        /// Returns a new module that shares this module's port, wire and register objects and
        /// inlines every named instance whose module is in moduleImpl and is not behavioral.
        /// Primitive gates, unnamed instances and instances of behavioral or unknown modules are
        /// kept as they are. flatImpls caches flattened implementations by module object across the
        /// recursion, so each implementation is flattened at most once per top-level call.
        /// </summary>
        public CyVerilogModule Flatten(Dictionary<string, CyVerilogModule> moduleImpl, Dictionary<CyVerilogModule, CyVerilogModule> flatImpls = null)
        {
            flatImpls = flatImpls ?? new Dictionary<CyVerilogModule, CyVerilogModule>();

            var ir = new CyVerilogModule();
            ir.Name = Name;
            ir.Ports.AddRange(Ports);
            ir.Wires.AddRange(Wires);
            ir.Registers.AddRange(Registers);

            foreach (var inst in Instances)
            {
                var named = inst as CyVerilogNamedModuleInst;
                var prim = inst as CyVerilogPrimitiveGateInst;
                if (prim != null)
                {
                    ir.Instances.Add(prim);
                    continue;
                }

                if (named != null)
                {
                    CyVerilogModule implModule;
                    if (moduleImpl.TryGetValue(named.Module, out implModule) && !IsBehavioralModel(implModule, moduleImpl))
                    {
                        CyVerilogModule flatImpl;
                        if (!flatImpls.TryGetValue(implModule, out flatImpl))
                        {
                            // Recursion flattens the child fully before it is merged, so the
                            // merged contents hold no further structural instances.
                            flatImpl = implModule.Flatten(moduleImpl, flatImpls);
                            flatImpls.Add(implModule, flatImpl);
                        }

                        // The merge renames the child's contents under named.Name and rewires its
                        // ports to this instance's connection expressions.
                        ir.MergeFlattenedSubmodule(named.Name, named.Connections, flatImpl);
                        continue;
                    }
                }

                ir.Instances.Add(inst);
            }

            return ir;
        }

        /// <summary>
        /// Resolves a port of the instantiated module by looking first in the parsed modules, then
        /// in the UDPs. Both lookups go through GetPort, so numeric positional port names also
        /// resolve.
        /// </summary>
        private static CyVerilogPort LookupPort(string module, string port, IDictionary<string, CyVerilogModule> modules, IDictionary<string, CyVerilogUDP> udps)
        {
            CyVerilogModule mod;
            if (modules.TryGetValue(module, out mod))
            {
                return mod.GetPort(port);
            }

            CyVerilogUDP udp;
            if (udps.TryGetValue(module, out udp))
            {
                return udp.GetPort(port);
            }

            // the module's missing from both modules and udps, so it's probably a built-in primitive.  Assume these all use
            // the port names specified in the language spec.
            return new CyVerilogPort(port, port == "0" ? CyDirection.OUT : CyDirection.IN, null);
        }

        /// <summary>
        /// Result maps output signal name to input signal name to relation. Each reachable pair is
        /// written once because each input node is searched once.
        /// </summary>
        public Dictionary<string, Dictionary<string, CyVerilogIORelation>> GetImpactMap(IDictionary<string, ICyVerilogExpr> constrainedInputs, IDictionary<string, CyVerilogModule> implDict, IDictionary<string, CyVerilogUDP> udpDict)
        {
            var map = new Dictionary<string, Dictionary<string, CyVerilogIORelation>>();

            // propagate constants throughout the module to assist in enriching IO relation data in the path analysis
            var netValues = PropagateConstraints(constrainedInputs, implDict, udpDict);

            // convert this to a graph and run BFS from each input signal to find all reachable output signals
            HashSet<CyGraphNode<ImpactNodeData, CyVerilogIORelation>> inputNodes, outputNodes;
            var impactGraph = ConstructImpactGraph(netValues, implDict, udpDict, out inputNodes, out outputNodes);
            foreach (var inputNode in inputNodes)
            {
                // The BFS overwrites Predecessor on the nodes it reaches, so every reachable
                // output must be traced right after its own BFS and before the next input's
                // search.
                var reachableOutputs = RunBfsForOutputs(inputNode, outputNodes);

                foreach (var outputNode in reachableOutputs)
                {
                    // since there's a path between these signals, trace it to figure out the IO relation
                    var ioRelation = TraceIORelation(outputNode);

                    // now put the output into the mapping table
                    map.GetOrCreateEntry(outputNode.Data.SignalName)[inputNode.Data.SignalName] = ioRelation;
                }
            }

            return map;
        }

        #region FPGA Model Path Analysis

        /// <summary>
        /// Breadth-first search from one input that records, on each newly reached node, the edge
        /// that first reached it. The recorded path therefore has the fewest edges among paths
        /// found. Output nodes are collected but not expanded, so a path never continues through
        /// another output port.
        /// </summary>
        private List<CyGraphNode<ImpactNodeData, CyVerilogIORelation>> RunBfsForOutputs(CyGraphNode<ImpactNodeData, CyVerilogIORelation> inputNode, ISet<CyGraphNode<ImpactNodeData, CyVerilogIORelation>> outputNodes)
        {
            var results = new List<CyGraphNode<ImpactNodeData, CyVerilogIORelation>>();
            var visit = new Queue<CyGraphNode<ImpactNodeData, CyVerilogIORelation>>();
            var visited = new HashSet<CyGraphNode<ImpactNodeData, CyVerilogIORelation>>();

            visit.Enqueue(inputNode);
            visited.Add(inputNode);
            while (visit.Count > 0)
            {
                var node = visit.Dequeue();
                foreach (var edge in node.OutEdges)
                {
                    var succ = edge.Sink;
                    if (!visited.Contains(succ))
                    {
                        visited.Add(succ);
                        succ.Data.Predecessor = edge;
                        if (outputNodes.Contains(succ))
                        {
                            results.Add(succ);
                        }
                        else
                        {
                            visit.Enqueue(succ);
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Walks predecessor edges back from the output until it reaches a node with no recorded
        /// predecessor, folding each earlier edge in front of the relation accumulated so far. For
        /// the path in to a by NEGATIVE_UNATE, then a to out by RISING_EDGE, it starts with
        /// RISING_EDGE and then merges NEGATIVE_UNATE in front. That gives FALLING_EDGE, and the
        /// walk stops at in.
        /// </summary>
        private CyVerilogIORelation TraceIORelation(CyGraphNode<ImpactNodeData, CyVerilogIORelation> destNode)
        {
            if (destNode.Data.Predecessor == null)
            {
                return CyVerilogIORelation.UNKNOWN;
            }

            var combinedRelation = destNode.Data.Predecessor.Data;
            // traverse the predecessors to determine the IO relationship
            for (var pred = destNode.Data.Predecessor.Source; pred.Data.Predecessor != null; pred = pred.Data.Predecessor.Source)
            {
                combinedRelation = MergeIORelations(pred.Data.Predecessor.Data, combinedRelation);
            }

            return combinedRelation;
        }

        /// <summary>
        /// Combines an upstream relation (first) with the downstream one (second). An inversion
        /// upstream flips a downstream edge: NEGATIVE_UNATE then RISING_EDGE yields FALLING_EDGE.
        /// Two inversions give POSITIVE_UNATE, while POSITIVE_UNATE downstream passes the upstream
        /// relation through unchanged. UNKNOWN or RISING_AND_FALLING_EDGE downstream wins outright.
        /// Any other downstream value becomes UNKNOWN.
        /// </summary>
        private CyVerilogIORelation MergeIORelations(CyVerilogIORelation first, CyVerilogIORelation second)
        {
            switch (second)
            {
                case CyVerilogIORelation.RISING_EDGE:
                case CyVerilogIORelation.FALLING_EDGE:
                    switch (first)
                    {
                        case CyVerilogIORelation.UNKNOWN:
                            // An unknown upstream relation feeding an edge-sensitive stage means
                            // either edge may trigger it.
                            return CyVerilogIORelation.RISING_AND_FALLING_EDGE;
                        case CyVerilogIORelation.RISING_EDGE:
                        case CyVerilogIORelation.FALLING_EDGE:
                            return first == second ? first : CyVerilogIORelation.RISING_AND_FALLING_EDGE;
                        case CyVerilogIORelation.NEGATIVE_UNATE:
                            return second == CyVerilogIORelation.RISING_EDGE
                                ? CyVerilogIORelation.FALLING_EDGE
                                : CyVerilogIORelation.RISING_EDGE;
                        default:
                            return second;
                    }
                case CyVerilogIORelation.POSITIVE_UNATE:
                    return first;
                case CyVerilogIORelation.NEGATIVE_UNATE:
                    switch (first)
                    {
                        case CyVerilogIORelation.UNKNOWN:
                            return CyVerilogIORelation.UNKNOWN;
                        case CyVerilogIORelation.NEGATIVE_UNATE:
                            return CyVerilogIORelation.POSITIVE_UNATE;
                        case CyVerilogIORelation.POSITIVE_UNATE:
                            return CyVerilogIORelation.NEGATIVE_UNATE;
                        case CyVerilogIORelation.RISING_EDGE:
                        case CyVerilogIORelation.FALLING_EDGE:
                        case CyVerilogIORelation.RISING_AND_FALLING_EDGE:
                            // An edge-type relation upstream is not changed by a later inversion.
                            return first; 
                        default:
                            return second;
                    }
                case CyVerilogIORelation.UNKNOWN:
                case CyVerilogIORelation.RISING_AND_FALLING_EDGE:
                    return second;
                default:
                    return CyVerilogIORelation.UNKNOWN;
            }
        }

        /// <summary>
        /// Builds a graph with one node per signal name. Port nodes come first, so instance edges
        /// that name a port join onto them. For each instance, its local port-to-port impact map is
        /// translated to parent signal names, and an edge carrying the IO relation is added from
        /// each fanin signal node to the output signal node.
        /// </summary>
        private CyGraph<ImpactNodeData, CyVerilogIORelation> ConstructImpactGraph(
            IDictionary<string, ICyVerilogExpr> constrainedInputs, 
            IDictionary<string, CyVerilogModule> implDict,
            IDictionary<string, CyVerilogUDP> udpDict,
            out HashSet<CyGraphNode<ImpactNodeData, CyVerilogIORelation>> inputNodes,
            out HashSet<CyGraphNode<ImpactNodeData, CyVerilogIORelation>> outputNodes)
        {
            var impactGraph = new CyGraph<ImpactNodeData, CyVerilogIORelation>(true);
            var nodeMap = new Dictionary<string, CyGraphNode<ImpactNodeData, CyVerilogIORelation>>();
            inputNodes = new HashSet<CyGraphNode<ImpactNodeData, CyVerilogIORelation>>();
            outputNodes = new HashSet<CyGraphNode<ImpactNodeData, CyVerilogIORelation>>();

            // create a node for each external input and output signal and slice
            foreach (var port in Ports)
            {
                var node = impactGraph.AddNode(new ImpactNodeData(port.Name));
                nodeMap[port.Name] = node;
                // Only IN ports start a search; every other direction is treated as an output
                // endpoint.
                if (port.Direction == CyDirection.IN)
                {
                    inputNodes.Add(node);
                }
                else
                {
                    outputNodes.Add(node);
                }
            }

            foreach (var inst in Instances)
            {
                var prim = inst as CyVerilogPrimitiveGateInst;
                var named = inst as CyVerilogNamedModuleInst;
                if (named != null)
                {
                    var name = named.Name;
                }

                var formals = GetFormalsForInst(inst, implDict, udpDict);
                // constrainedInputs here are the propagated net values, so gates and UDPs can use
                // known constant inputs when reporting their relations.
                var localInputs = MapSignalsToPorts(formals, inst.Connections, constrainedInputs);

                IDictionary<string, Dictionary<string, CyVerilogIORelation>> instImpact;
                CyVerilogUDP udp;
                CyVerilogModule module;
                if (prim != null)
                {
                    instImpact = prim.GetImpactMap(localInputs);
                }
                else if (udpDict.TryGetValue(inst.Module, out udp))
                {
                    instImpact = udp.GetImpactMap(localInputs);
                }
                else if (implDict.TryGetValue(inst.Module, out module))
                {
                    instImpact = new Dictionary<string, Dictionary<string, CyVerilogIORelation>>();
                }
                else
                {
                    instImpact = new Dictionary<string, Dictionary<string, CyVerilogIORelation>>();
                }

                // map the output and input bits so that they refer to signal names, to facilitate connecting gates in the graph
                var globalImpact = MapImpactPortsToSignals(instImpact, formals, inst.Connections);
                foreach (var entry in globalImpact)
                {
                    var outputSig = entry.Key;
                    // Internal nets get nodes on first mention, whether as driver or load, so
                    // later instances sharing the net attach to the same node.
                    var outputNode = nodeMap.GetOrCreateEntry(outputSig, () => impactGraph.AddNode(new ImpactNodeData(outputSig)));
                    foreach (var fanin in entry.Value)
                    {
                        var inputSig = fanin.Key;
                        var ioRelation = fanin.Value;

                        // look up or create the nodes corresponding to the shorthand signals
                        var inputNode = nodeMap.GetOrCreateEntry(inputSig, () => impactGraph.AddNode(new ImpactNodeData(inputSig)));

                        // add an edge representing the IO relation
                        impactGraph.AddEdge(ioRelation, inputNode, outputNode);
                    }
                }
            }

            return impactGraph;
        }

        /// <summary>
        /// Translates an instance's port-level impact map into parent signal names. A positional
        /// connection, whose port name starts with a digit, takes the name of the formal at the
        /// same index. Only connections to a plain slice are mapped, and only by identifier, so all
        /// bits of a vector share one signal name. Every port named in portImpact must have such a
        /// mapping, or the dictionary indexer throws.
        /// </summary>
        private IDictionary<string, Dictionary<string, CyVerilogIORelation>> MapImpactPortsToSignals(
            IDictionary<string, Dictionary<string, CyVerilogIORelation>> portImpact, 
            IList<CyVerilogPort> ports,
            IList<CyVerilogPortConnection> portConn)
        {
            // NOTE:  assumption here is that there's at most one IO relation between any pair of ports

            // build a map to translate the ports in the keys and values of impactPorts to native global signals
            var portNameMap = new Dictionary<string, string>();
            for (var i = 0; i < portConn.Count; i++)
            {
                var conn = portConn[i];
                var portName = conn.Port;
                if(char.IsDigit(portName[0]))
                {
                    portName = ports[i].Name;
                }
                var expr = conn.Expression as CyVerilogExprSlice;
                if (expr != null)
                {
                    portNameMap[portName] = expr.Identifier;                        
                }
            }

            var impactSignals = new Dictionary<string, Dictionary<string, CyVerilogIORelation>>();
            foreach (var entry in portImpact)
            {
                var outputPort = entry.Key;
                var outputSig = portNameMap[outputPort];
                var fanin = entry.Value;
                foreach (var faninEntry in fanin)
                {
                    var faninPort = faninEntry.Key;
                    var ioRelation = faninEntry.Value;

                    var faninSig = portNameMap[faninPort];

                    // update the mapping
                    impactSignals.GetOrCreateEntry(outputSig)[faninSig] = ioRelation;
                }
            }

            return impactSignals;
        }

        /// <summary>
        /// Returns known net values: the constrained input ports plus every net whose bits become
        /// constant through instances. Constraints on non-input or unknown ports are ignored. Every
        /// instance is evaluated at least once, and an instance is queued again whenever
        /// FindNewConstraints reports a changed bit on a net it reads. The queued set keeps each
        /// instance in the queue at most once at a time.
        /// </summary>
        public Dictionary<string, ICyVerilogExpr> PropagateConstraints(IDictionary<string, ICyVerilogExpr> constrainedInputs, IDictionary<string, CyVerilogModule> implDict, IDictionary<string, CyVerilogUDP> primDict)
        {
            // build the current known set of values for each net/wire
            var currentValues = new Dictionary<string, ICyVerilogExpr>();
            foreach (var entry in constrainedInputs)
            {
                // make sure this constraint is to an input port
                var port = GetPort(entry.Key);
                if (port != null && port.Direction == CyDirection.IN)
                {
                    var val = entry.Value;
                    // For a scalar port, with no range or [0:0], a one-element concat is unwrapped
                    // so the constraint is stored as a plain constant.
                    if (port.Range == null || (port.Range.Item1 == 0 && port.Range.Item2 == 0))
                    {
                        val = CyVerilogExprConcat.TryUnpackSingleConcat(val);
                    }

                    // only add constant integers or constant signal vectors
                    if (val is CyVerilogExprConcat || val is CyVerilogExprConst)
                    {
                        currentValues[entry.Key] = val;
                    }
                }
            }

            // precompute a mapping from each net to all instances whose inputs connect to it
            var netInstances = new Dictionary<string, HashSet<CyVerilogModuleInst>>();
            foreach (var inst in Instances)
            {
                foreach (var conn in inst.Connections)
                {
                    var slice = conn.Expression as CyVerilogExprSlice;
                    // Only connections into an input port of the instantiated module register the
                    // instance as a reader of that net. The key is the slice identifier without an
                    // index, matching the base names FindNewConstraints returns.
                    var port = LookupPort(inst.Module, conn.Port, implDict, primDict);
                    if (slice != null && port != null && port.Direction == CyDirection.IN)
                    {
                        HashSet<CyVerilogModuleInst> instancesForNet;
                        if (!netInstances.TryGetValue(slice.Identifier, out instancesForNet))
                        {
                            netInstances[slice.Identifier] = instancesForNet = new HashSet<CyVerilogModuleInst>();
                        }

                        instancesForNet.Add(inst);
                    }
                }
            }

            // BFS all subinstance inputs to figure out the implied values of the subinstance's outputs
            {
                // Initialize all instances into the BFS queue
                var queued = new HashSet<CyVerilogModuleInst>(Instances);
                var workQueue = new Queue<CyVerilogModuleInst>(Instances);
                while (workQueue.Count > 0)
                {   
                    var inst = workQueue.Dequeue();
                    // remove from "queued" now that it's in a local variable
                    queued.Remove(inst);

                    // convert the constrained inputs into the subinstance's local ports
                    var formals = GetFormalsForInst(inst, implDict, primDict);
                    var localInputs = MapSignalsToPorts(formals, inst.Connections, currentValues);
                    // convert the inputs into outputs
                    var localOutputs = PropagateThroughInst(inst, implDict, primDict, localInputs);
                    // translate the subinstance's outputs into the module-global signal names
                    var globalOutputs = MapPortsToOutputSignals(formals, inst.Connections, localOutputs);
                    var outSignals = FindNewConstraints(currentValues, globalOutputs);

                    // see if any instances get new data implied by this instance's calculation, and enqueue those instances
                    foreach (var outSignal in outSignals)
                    {
                        HashSet<CyVerilogModuleInst> outInstances;
                        if (netInstances.TryGetValue(outSignal, out outInstances))
                        {
                            foreach (var outInst in outInstances)
                            {
                                if (!queued.Contains(outInst))
                                {
                                    // enqueue this instance so its implications also get established
                                    queued.Add(outInst);
                                    workQueue.Enqueue(outInst);
                                }
                            }
                        }
                    }
                }
            }

            return currentValues;
        }

        /// <summary>
        /// Picks the formal port list for an instance: a parsed module's ports, then a UDP's ports,
        /// otherwise one synthesized port per connection, with "0" as output as in LookupPort.
        /// </summary>
        private static List<CyVerilogPort> GetFormalsForInst(CyVerilogModuleInst inst, IDictionary<string, CyVerilogModule> implDict, IDictionary<string, CyVerilogUDP> primDict)
        {
            CyVerilogModule mod = null;
            CyVerilogUDP udp = null;
            List<CyVerilogPort> formals;
            if (implDict.TryGetValue(inst.Module, out mod))
            {
                formals = mod.Ports;
            }
            else if (primDict.TryGetValue(inst.Module, out udp))
            {
                formals = udp.Ports;
            }
            else
            {
                formals = inst.Connections.Select(c => new CyVerilogPort(c.Port, c.Port == "0" ? CyDirection.OUT : CyDirection.IN, null)).ToList();
            }
            return formals;
        }

        /// <summary>
        /// Writes each new output bit into currentValues and returns the base names whose bit was
        /// missing or differed. Only those nets wake their readers, so the worklist drains once no
        /// bit changes.
        /// </summary>
        private ISet<string> FindNewConstraints(IDictionary<string, ICyVerilogExpr> currentValues, IDictionary<string, bool> newValues)
        {
            var newCons = new HashSet<string>();
            foreach (var entry in newValues)
            {
                var val = entry.Value;
                var signal = entry.Key;

                // break the verilog net name apart into a name and bit index, e.g. abc[2] --> (abc, 2)
                var bit = 0;
                if (signal.Length > 0 && signal[0] != '\\')
                {
                    // escaped names (those starting with '\') are an identifier composite (or maybe don't use brackets), so keep them together and assume they are only bit 0
                    var match = NET_PART_PATTERN.Match(entry.Key);
                    if (match.Success)
                    {
                        signal = match.Groups["name"].Value;
                        var matchBit = match.Groups["idx"];
                        // For "abc[2]" this yields signal abc and bit 2. A name without a bracket,
                        // or one the pattern rejects, keeps bit 0.
                        bit = matchBit.Success ? int.Parse(matchBit.Value) : 0;
                    }
                }

                var current = GetBit(currentValues, signal, bit);
                if (!current.HasValue || current.Value != val)
                {
                    SetBit(currentValues, signal, bit, val);
                    newCons.Add(signal);
                }
            }

            return newCons;
        }

        /// <summary>
        /// Reads one known bit of a net, or null when the net has no value or that bit is not a
        /// constant. A plain constant always answers with its lowest bit, whatever bit is asked
        /// for: value 2 reads as false. A concat is indexed directly by bit number.
        /// </summary>
        private static bool? GetBit(IDictionary<string, ICyVerilogExpr> currentValues, string net, int bit)
        {
            ICyVerilogExpr val;
            if (!currentValues.TryGetValue(net, out val))
            {
                return null;
            }

            CyVerilogExprConst cst;
            if ((cst = val as CyVerilogExprConst) != null)
            {
                return 0 != (cst.IntValue & 1);
            }
            CyVerilogExprConcat cnc;
            if ((cnc = val as CyVerilogExprConcat) != null && bit < cnc.Expression.Length && (cst = cnc.Expression[bit] as CyVerilogExprConst) != null)
            {
                return 0 != (cst.IntValue & 1);
            }
            
            return null;
        }

        /// <summary>
        /// Records one bit of a net. A net with no value yet is looked up as a wire, then as a
        /// port, and its value is created first; if it is neither, nothing is stored. An existing
        /// constant is replaced wholesale by the new bit.
        /// </summary>
        private void SetBit(IDictionary<string, ICyVerilogExpr> currentValues, string net, int bit, bool value)
        {
            ICyVerilogExpr val;
            Tuple<uint, uint> range = null;
            if (!currentValues.TryGetValue(net, out val))
            {
                CyVerilogWire wire;
                CyVerilogPort port;
                if ((wire = GetWire(net)) != null)
                {
                    range = wire.Range;
                }
                else if ((port = GetPort(net)) != null)
                {
                    range = port.Range;
                }
                else
                {
                    return; // give up
                }
                
                if(range != null && (range.Item1 != 0 || range.Item2 != 0))
                {
                    // if the range has any nontrivial indices, that means it's a vector, so include a filler of the appropriate size
                    var expr = new CyVerilogExprConcat(new ICyVerilogExpr[0]);
                    // A range of [7:0] gives |7 - 0| + 1 = 8 elements, each the same empty concat
                    // placeholder, which GetBit reports as unknown until a real bit replaces it.
                    var count = Math.Abs((int) range.Item1 - (int) range.Item2) + 1;
                    var ee = new ICyVerilogExpr[count];
                    for (var i = 0; i < count; i++)
                    {
                        ee[i] = expr;
                    }
                    val = new CyVerilogExprConcat(ee);
                }
                else
                {
                    // just use the default value
                    val = CyVerilogExprConst.Create(value);
                }
            }

            if (val is CyVerilogExprConst)
            {
                currentValues[net] = CyVerilogExprConst.Create(value);
            }
            else
            {
                CyVerilogExprConcat cnc;
                if ((cnc = val as CyVerilogExprConcat) != null)
                {
                    if (bit < cnc.Expression.Length)
                    {
                        // substitute the new bit
                        cnc.Expression[bit] = CyVerilogExprConst.Create(value);
                    }
                    // A bit index beyond the vector length is dropped, but the entry is still
                    // stored.
                    currentValues[net] = cnc;
                }
            }
        }                

        /// <summary>
        /// Maps an instance's local input values to local output values, checking parsed modules
        /// first, then UDPs, then built-in gates. Any other instance yields no outputs.
        /// </summary>
        private static IDictionary<string, ICyVerilogExpr> PropagateThroughInst(CyVerilogModuleInst inst, IDictionary<string, CyVerilogModule> implDict, IDictionary<string, CyVerilogUDP> primDict, IDictionary<string, ICyVerilogExpr> inputValues)
        {
            IDictionary<string, ICyVerilogExpr> result;

            CyVerilogModule implModule;
            CyVerilogUDP primModule;
            CyVerilogPrimitiveGateInst primInst;
            if (implDict.TryGetValue(inst.Module, out implModule))
            {
                // recurse
                result = implModule.PropagateConstraints(inputValues, implDict, primDict);
            }
            else if (primDict.TryGetValue(inst.Module, out primModule))
            {
                result = primModule.PropagateConstraints(inputValues);
            }
            else if ((primInst = inst as CyVerilogPrimitiveGateInst) != null)
            {
                result = PropagateThroughGate(primInst, inputValues);
            }
            else
            {
                result = new Dictionary<string, ICyVerilogExpr>();
            }

            return result;
        }

        /// <summary>
        /// Only a BUF passes a value: its first connection, the output, takes the constrained
        /// expression of its second. Other gate types yield no outputs here.
        /// </summary>
        private static IDictionary<string, ICyVerilogExpr> PropagateThroughGate(CyVerilogPrimitiveGateInst primInst, IDictionary<string, ICyVerilogExpr> inputValues)
        {
            var results = new Dictionary<string, ICyVerilogExpr>();
            var evaled = primInst.ConstrainInputs(inputValues);
            if (evaled.Gate == CyVerilogPrimitiveGateInst.GateType.BUF)
            {
                results[evaled.Connections[0].Port] = evaled.Connections[1].Expression;
            }

            return results;
        }

        /// <summary>
        /// Keys the instance's connection expressions by formal port name, with known net values
        /// substituted in. When the first connection is positional, all connections are treated as
        /// positional and formals must be at least as long as the connection list. An empty
        /// connection list gives an empty result.
        /// </summary>
        internal static Dictionary<string, ICyVerilogExpr> MapSignalsToPorts(IList<CyVerilogPort> formals, IList<CyVerilogPortConnection> portConn, IDictionary<string, ICyVerilogExpr> constrainedInputs)
        {
            var results = new Dictionary<string, ICyVerilogExpr>();
            if (portConn.Count != 0)
            {
                // determine if the port connections use names or indexes
                if (char.IsDigit(portConn[0].Port[0]) && formals != null)
                {
                    for (var i = 0; i < portConn.Count; i++)
                    {
                        // peel the ports apart as standard input values, replacing the local ports with their substitutions
                        // where needed
                        var ioval = portConn[i].Expression.Substitute(constrainedInputs);
                        results[formals[i].Name] = ioval;
                    }
                }
                else
                {
                    foreach (var entry in portConn)
                    {
                        var ioval = entry.Expression.Substitute(constrainedInputs);
                        results[entry.Port] = ioval;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Turns local output values into bit values keyed by parent net names, such as n[3].
        /// Positional connections keep only formals declared OUT. Named connections take any port
        /// present in constrainedOutputs.
        /// </summary>
        internal static Dictionary<string, bool> MapPortsToOutputSignals(IList<CyVerilogPort> formals, IList<CyVerilogPortConnection> portConn, IDictionary<string, ICyVerilogExpr> constrainedOutputs)
        {
            var results = new Dictionary<string, bool>();
            if (portConn.Count != 0)
            {
                if (char.IsDigit(portConn[0].Port[0]))
                {
                    for (var i = 0; i < portConn.Count; i++)
                    {
                        var formal = formals[i];
                        ICyVerilogExpr newOut;
                        if (formal.Direction == CyDirection.OUT && constrainedOutputs.TryGetValue(formal.Name, out newOut))
                        {
                            foreach (var expandedEntry in ExprToBits(portConn[i], newOut))
                            {
                                results[expandedEntry.Key] = expandedEntry.Value;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var portEntry in portConn)
                    {                        
                        ICyVerilogExpr newOut;
                        if (constrainedOutputs.TryGetValue(portEntry.Port, out newOut))
                        {
                            foreach (var expandedEntry in ExprToBits(portEntry, newOut))
                            {
                                results[expandedEntry.Key] = expandedEntry.Value;
                            }
                        }
                    }                    
                }                
            }

            return results;
        }

        /// <summary>
        /// A slice connection expands through the other overload. A concat connection is paired
        /// element by element with a concat value, up to the shorter length, keeping only pairs
        /// where the port piece is a slice and the value piece is a constant. Other connection
        /// kinds yield nothing.
        /// </summary>
        private static List<KeyValuePair<string, bool>> ExprToBits(CyVerilogPortConnection conn, ICyVerilogExpr value)
        {
            // convert the expression to bits for the graph
            var results = new List<KeyValuePair<string, bool>>();
            CyVerilogExprSlice slice;
            if ((slice = conn.Expression as CyVerilogExprSlice) != null)
            {
                results = ExprToBits(slice.Identifier, slice.Range, value);
            }
            else
            {
                CyVerilogExprConcat cnc;
                if ((cnc = conn.Expression as CyVerilogExprConcat) != null)
                {
                    // must unpack the initial expression from the supplied value here to match up the binaries of the 
                    // value and the ports
                    // assume that the two concats are exactly equivalent
                    var valCnc = value as CyVerilogExprConcat;

                    var count = valCnc == null ? 0 : Math.Min(valCnc.Expression.Length, cnc.Expression.Length);
                    for (var i = 0; i < count; i++)
                    {
                        // individually evaluate the ports to see if they're slices or something else, then add
                        // only those expressions that are simple single slices of a signal
                        var val = valCnc.Expression[i] as CyVerilogExprConst;
                        if ((slice = cnc.Expression[i] as CyVerilogExprSlice) != null && val != null)
                        {
                            if (slice.Range == null)
                            {
                                // Here any nonzero constant counts as 1, so 2 gives true, whereas
                                // the other overload and GetBit take only the low bit.
                                results.Add(new KeyValuePair<string, bool>(slice.Identifier, val.IntValue != uint.MinValue));
                            }
                            else
                            {
                                // The range contains the "from" and "to" pieces, which don't matter because we only evaluate one bit from the value,
                                // so we take the first one as the "from" piece.
                                var identifier = string.Format("{0}[{1}]", slice.Identifier, slice.Range.Item1);
                                results.Add(new KeyValuePair<string, bool>(identifier, val.IntValue != uint.MinValue));
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Expands a value driven onto identifier and range into per-bit pairs. A constant yields
        /// one pair named with the range's first index, for example x with [4:4] and value 3 gives
        /// x[4] = true. A concat is paired element-wise with the expanded wire names, up to the
        /// shorter length, skipping elements that are not constants.
        /// </summary>
        private static List<KeyValuePair<string, bool>> ExprToBits(string identifier, Tuple<uint, uint> range, ICyVerilogExpr value)
        {
            var results = new List<KeyValuePair<string, bool>>();
            CyVerilogExprConst cst;
            
            if ((cst = value as CyVerilogExprConst) != null)
            {
                if (range != null)
                {
                    identifier += string.Format("[{0}]", range.Item1);
                }
                results.Add(new KeyValuePair<string, bool>(identifier, 0 != (cst.IntValue & 1)));
            }
            else
            {
                // if the value is a concat, expand out the range into a list of individual indexes, remove
                // any constants that resulted from full range values, and map those to indexes
                CyVerilogExprConcat cnc;
                if ((cnc = value as CyVerilogExprConcat) != null)
                {
                    var identifiers = new List<string>();
                    if (range == null)
                    {
                        identifiers.Add(identifier);
                    }
                    else               
                    {
                        identifiers.AddRange(CyVerilogModel.ExpandWire(identifier, range));
                    }

                    // build a zip with the supplied value, using the minimum size of both as the
                    // upper bound
                    var count = Math.Min(cnc.Expression.Length, identifiers.Count);
                    for (var i = 0; i < count; i++)
                    {
                        cst = CyVerilogExprConcat.TryUnpackSingleConcat(cnc.Expression[i]) as CyVerilogExprConst;
                        if (cst != null)
                        {
                            results.Add(new KeyValuePair<string, bool>(identifiers[i], 0 != (cst.IntValue & 1)));
                        }
                    }
                }
            }

            return results;
        }

        #endregion

        #region Hierarchy resolution

        /// <summary>
        /// Determines whether the provided module is a behavioral model.
        /// </summary>
        internal static bool IsBehavioralModel(CyVerilogModule module, IDictionary<string, CyVerilogModule> implDict)
        {
            // most models are behavioral, so try to knock them out quickly by recognizing a primitive or submodule that
            // isn't defined in the module dictionary
            foreach (var inst in module.Instances)
            {
                // An empty module, or one whose instances all name parsed modules, counts as
                // structural, so Flatten inlines it.
                if (inst is CyVerilogPrimitiveGateInst || !implDict.ContainsKey(inst.Module))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Inlines a flattened submodule into this module. Its ports are replaced by this
        /// instance's connection expressions, and its wires, registers and instances are copied
        /// under names prefixed with the instance name. Mappings drives the substitution; Add
        /// throws if a child wire or register shares a name with a port or with each other.
        /// </summary>
        private void MergeFlattenedSubmodule(string instName, IList<CyVerilogPortConnection> portConn, CyVerilogModule module)
        {
            // make everything in this submodule unique by including the name of the instance it is flattened into
            var mappings = portConn.ToDictionary(p => char.IsDigit(p.Port[0]) && module.GetPort(p.Port) != null ? module.GetPort(p.Port).Name : p.Port, p => p.Expression);

            // map the wires
            foreach (var wire in module.Wires)
            {
                // For instance u1 and wire n3 this produces u1/n3.
                var name = MakeFlatName(instName, wire.Name);
                Wires.Add(new CyVerilogWire(name, wire.Range));
                mappings.Add(wire.Name, new CyVerilogExprSlice(name, null));
            }

            foreach (var reg in module.Registers)
            {
                var name = MakeFlatName(instName, reg.Name);
                Registers.Add(new CyVerilogReg(name, reg.Range));
                mappings.Add(reg.Name, new CyVerilogExprSlice(name, null));
            }

            // map the instances
            var implicitInstanceCounter = 0;
            {
                // Names already declared in the parent, including the renamed child wires and
                // registers just added. A substituted identifier outside this set is treated as
                // undeclared.
                var existingNames = new HashSet<string>();
                foreach (var wire in Wires)
                {
                    existingNames.Add(wire.Name);
                }

                foreach (var reg in Registers)
                {
                    existingNames.Add(reg.Name);
                }

                foreach (var port in Ports)
                {
                    existingNames.Add(port.Name);
                }

                foreach (var inst in module.Instances)
                {
                    var newConnections = new List<CyVerilogPortConnection>();
                    foreach (var conn in inst.Connections)
                    {
                        // substitute where needed
                        var expr = conn.Expression.Substitute(mappings);

                        // For pin instances some signals don't source a wire.  To correct for this, synthesize
                        // any undefined names.  Note that the ordering here is important--we probably shouldn't
                        // substitute the undefined wires, and if we do, we need to double check inst.Module to
                        // see if it is "pin" or "clock_virtual"
                        var slice = expr as CyVerilogExprSlice;
                        if (slice != null && !existingNames.Contains(slice.Identifier))
                        {
                            var newName = MakeFlatName(instName, slice.Identifier);
                            
                            // if the slice is not a built-in wire and we haven't yet mapped an undefined wire with the same
                            // name, synthesize one and map it accordingly
                            if (!existingNames.Contains(slice.Identifier) && !mappings.ContainsKey(slice.Identifier))
                            {
                                Wires.Add(new CyVerilogWire(newName, slice.Range));
                                mappings.Add(slice.Identifier, new CyVerilogExprSlice(newName, null));

                                // make sure we don't add the same name more than once
                                existingNames.Add(newName);
                            }

                            // The identifier now has a mapping, whether just synthesized or
                            // already present, so substituting again swaps in the mapped
                            // expression.
                            expr = slice.Substitute(mappings);
                        }

                        newConnections.Add(new CyVerilogPortConnection(conn.Port, expr));
                    }

                    // name this new instance appropriately for the submodule
                    var named = inst as CyVerilogNamedModuleInst;
                    // Anonymous child instances are numbered per merge, u1/_anon0, u1/_anon1 and
                    // so on. Each copy becomes a named module instance; Flatten only inlines
                    // modules without primitive gates, so no gate instance is converted here.
                    var flattenedName = MakeFlatName(instName, named != null ? named.Name : "_anon" + implicitInstanceCounter++);
                    var resolvedInst = new CyVerilogNamedModuleInst(flattenedName, newConnections, inst.Module);                    
                    Instances.Add(resolvedInst);
                }
            }
        }

        /// <summary>
        /// An empty or null instance name becomes "_", giving names like _/n3.
        /// </summary>
        private string MakeFlatName(string instName, string childName)
        {
            if (string.IsNullOrEmpty(instName))
            {
                instName = "_";
            }

            return instName + "/" + childName;
        }

        #endregion

        /// <summary>
        /// Per-node data for the impact graph: the signal the node stands for, plus the edge that
        /// first reached it during the latest BFS.
        /// </summary>
        internal class ImpactNodeData
        {
            public readonly string SignalName;

            #region FPGA Model Path Analysis

            /// <summary>
            /// Null means the latest BFS has not reached this node through an edge; TraceIORelation
            /// stops its backward walk there.
            /// </summary>
            internal CyGraphEdge<ImpactNodeData, CyVerilogIORelation> Predecessor { get; set; }

            #endregion
            
            public ImpactNodeData(string signalName)
            {
                SignalName = signalName;
            }
        }
    }
}
