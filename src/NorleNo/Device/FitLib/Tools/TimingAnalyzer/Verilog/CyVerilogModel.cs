/*
 * Loads a gate-level Verilog netlist, its Verilog libraries and an SDF file through a shared file
 * cache, flattens the top module, and turns it into an STA design of components joined by
 * single-bit signals. Each bit of a wire or port becomes its own signal named like name[i], and a
 * scalar becomes name[0]. Load must run before GenerateGraph or Write, because it fills Design,
 * TopInputs, TopOutputs and the module dictionaries they read. Each GenerateGraph call pushes
 * boolean input constraints through the Verilog to learn which paths are active, then adds
 * SDF-timed nodes and edges for every component that has an SDF cell, then interconnect and
 * top-port edges.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer.Sdf;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    /// <summary>
    /// Represents the set of verilog files, SDFs and other data structures
    /// needed to construct a <see cref="CyStaDesign"/> and generate a timing graph.
    /// </summary>
    public class CyVerilogModel
    {
        /// <summary>
        /// Shared constant signals: every constant connection in HookupSignals is tied to one of
        /// these two, and GenerateSubGraph tests ports against them by reference to treat them as
        /// fixed at 0 or 1.
        /// </summary>
        private readonly CyStaSignal m_zero;
        private readonly CyStaSignal m_one;
        private readonly string m_topModuleName;

        /// <param name="netlistPath">The relative path of the netlist, from the install directory.</param>
        /// <param name="sdfPath">The relative path of the SDF, from the install directory.</param>
        public CyVerilogModel(string netlistPath, string sdfPath, string topModuleName, string sdfPrefix, params string[] vlogLibs)
        {
            // Path.Combine returns the second argument unchanged when it is rooted, so an absolute
            // netlist, SDF or library path overrides the install directory.
            var installDir = CyApp.Current.InstallLocation;

            NetlistPath = Path.Combine(installDir, netlistPath);
            VerilogLibs = vlogLibs.Select(p => Path.Combine(installDir, p)).ToList();
            SdfPath = Path.Combine(installDir, sdfPath);

            SdfPrefix = sdfPrefix;
            m_topModuleName = topModuleName;
            m_staCompToVerilogInst = new Dictionary<CyStaComp, CyVerilogModuleInst>();
            m_zero = new CyStaSignal("__ZERO__");
            m_one = new CyStaSignal("__ONE__");
        }

        /// <summary>
        /// Lists the per-bit names of a ranged wire, in the order the range is written. A range
        /// such as (0,0) yields a single name[0], which is how scalars get their bit suffix.
        /// </summary>
        internal static IEnumerable<string> ExpandWire(string name, Tuple<uint,uint> range)
        {
            if (range == null) throw new ArgumentNullException("range");
            // An ascending or equal range counts up. For example, (0,2) gives x[0], x[1], x[2].
            if (range.Item2 >= range.Item1)
            {
                for (uint i = range.Item1; i <= range.Item2; i++) yield return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", name, i);
            }
            else
            {
                // Counts down and stops once i is one below Item2, so (7,2) gives x[7] to x[2].
                // For (7,0), i wraps from 0 to uint.MaxValue in the default unchecked context, and
                // MaxValue + 1 wraps to 0, which ends the loop after x[0].
                for (uint i = range.Item1; i + 1 != range.Item2; i--) yield return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", name, i);
            }
        }

        /// <summary>
        /// Never reset, so anonymous component names stay unique for the life of this model, across
        /// all loads.
        /// </summary>
        private int m_nextAnoynmousComponentId;

        private string GetNextAnonymousComponentName()
        {
            return "Anonymous_Instance_" + m_nextAnoynmousComponentId++;
        }

        public readonly string NetlistPath;
        public readonly ICollection<string> VerilogLibs;
        public readonly string SdfPath;
        public readonly string SdfPrefix;

        public CyStaDesign Design { get; private set; }
        /// <summary>
        /// Records which flattened Verilog instance each STA component was created from. It is
        /// filled in HookupSignals.
        /// </summary>
        private readonly Dictionary<CyStaComp, CyVerilogModuleInst> m_staCompToVerilogInst; 

        public CyStaCompDef Top { get; private set; }
        public Dictionary<string, CyStaSignal> TopInputs { get; private set; }
        public Dictionary<string, CyStaSignal> TopOutputs { get; private set; }

        /// <summary>
        /// Flattened copy of the top module, used for signal creation and component hookup.
        /// Constraint propagation instead uses the unflattened modules.
        /// </summary>
        private CyVerilogModule m_flatModule;

        private Dictionary<string, CyVerilogUDP> m_verilogPrimitives;
        private Dictionary<string, CyVerilogModule> m_verilogModules;
        /// <summary>
        /// Filled lazily on first use by PopulateInterconnectsIfNecessary and then kept for every
        /// later GenerateGraph call.
        /// </summary>
        private List<CySdfDelayDefInterconnect> m_applicableInterconnects;

        private CySdfFile m_sdf;

        /// <summary>
        /// Build order matters. Comp defs for built-ins and UDPs must exist before HookupSignals
        /// looks each instance's module up, and signals must exist before ports are tied to them.
        /// The first error from file loading or hookup is returned as is.
        /// </summary>
        public CyErr Load(CyStaFileCache fileCache)
        {
            var maybeTopModule = LoadFiles(fileCache);
            if (maybeTopModule.IsNotOk) return maybeTopModule.Error;
            var topModule = maybeTopModule.Value;

            // Design is assigned only after the files load, so after a failed load it keeps its
            // previous value.
            var design = Design = new CyStaDesign(null);
            var compDefMgr = design.CompDefMgr;
            var sigMgr = design.SigMgr;

            m_flatModule = topModule.Flatten(m_verilogModules, null);

            //Add builtin components
            CyS40CompDefs.AddCompDefs(compDefMgr);

            //Convert UDPs
            foreach (var udp in m_verilogPrimitives.Values)
            {
                // Each UDP becomes a comp def whose ports all use the "std_ulogic" type, in
                // declared order. HookupSignals relies on that order for positional connections.
                var compDef = compDefMgr.AddCompDef(udp.Name);
                foreach (var port in udp.Ports)
                {
                    compDef.AddPortDef(port.Name, port.Direction, "std_ulogic");
                }
            }

            //Find the top module
            Top = compDefMgr.GetCompDef(topModule.Name);

            //Create signals
            var signalRange = PopulateSignalMgr(sigMgr, flatModule: m_flatModule);

            //Join ports to signals
            return HookupSignals(m_flatModule, design, signalRange);
        }

        /// <summary>
        /// Loads the SDF first, then the netlist, then each library. The first failure is returned
        /// and later files are not loaded.
        /// </summary>
        private CyRsltOrErr<CyVerilogModule> LoadFiles(CyStaFileCache fileCache)
        {
            //Get/Load SDF
            var maybeSdf = fileCache.GetOrLoadSdf(SdfPath);
            if (maybeSdf.IsNotOk) return new CyRsltOrErr<CyVerilogModule>(maybeSdf.Error);
            m_sdf = maybeSdf.Value;

            //Get/Load the netlist
            var maybeTopFile = fileCache.GetOrLoadVerilog(NetlistPath);
            if (maybeTopFile.IsNotOk) return new CyRsltOrErr<CyVerilogModule>(maybeTopFile.Error);

            var topFile = maybeTopFile.Value;
            m_sdf = maybeSdf.Value;
            var topModule = topFile.Modules[m_topModuleName];

            // The module and primitive dictionaries are copied, so merging library entries below
            // does not change the cached netlist's own dictionaries.
            m_verilogModules = new Dictionary<string, CyVerilogModule>(topFile.Modules);
            m_verilogPrimitives = new Dictionary<string, CyVerilogUDP>(topFile.Primitives);

            //Get/Load verilog libs
            foreach (var vlogLib in VerilogLibs)
            {
                var maybeLibFile = fileCache.GetOrLoadVerilog(vlogLib);
                if (maybeLibFile.IsNotOk) return new CyRsltOrErr<CyVerilogModule>(maybeLibFile.Error);

                var libFile = maybeLibFile.Value;
                // Dictionary.Add throws ArgumentException when a library defines a module or
                // primitive name that is already present.
                foreach (var kvp in libFile.Modules) m_verilogModules.Add(kvp.Key, kvp.Value);
                foreach (var kvp in libFile.Primitives) m_verilogPrimitives.Add(kvp.Key, kvp.Value);
            }

            return new CyRsltOrErr<CyVerilogModule>(topModule);
        }
        
        /// <summary>
        /// Registers the two constant signals, then one signal per bit of every top port, wire and
        /// register. It returns each declared name's range, so HookupSignals can expand bare
        /// identifiers to their full width.
        /// </summary>
        private Dictionary<string, Tuple<uint, uint>> PopulateSignalMgr(CyStaSigMgr sigMgr, CyVerilogModule flatModule)
        {
            //Add __ONE__ and __ZERO__
            sigMgr.Add(m_one);
            sigMgr.Add(m_zero);

            var signalRange = new Dictionary<string, Tuple<uint, uint>>();
            TopInputs = new Dictionary<string, CyStaSignal>();
            TopOutputs = new Dictionary<string, CyStaSignal>();

            foreach (var port in flatModule.Ports)
            {
                // A port with no range is treated as one bit [0:0], giving a signal named like
                // clk[0].
                var range = port.Range ?? Tuple.Create(0u, 0u);
                // Indexer assignment, so a wire or register with the same name as a port replaces
                // the port's recorded range.
                signalRange[port.Name] = range;

                foreach (var expandedName in ExpandWire(port.Name, range))
                {
                    //Expand each port
                    var signal = new CyStaSignal(expandedName);
                    sigMgr.Add(signal);

                    // Only IN and OUT bits are recorded as top ports. Inout bits become signals
                    // but appear in neither dictionary. A repeated expanded name makes Add throw.
                    if (port.Direction == CyDirection.IN) TopInputs.Add(expandedName, signal);
                    else if (port.Direction == CyDirection.OUT) TopOutputs.Add(expandedName, signal);
                }
            }

            var wires = new List<CyVerilogSignal>(flatModule.Wires);
            wires.AddRange(flatModule.Registers);

            foreach (var wire in wires)
            {
                var range = wire.Range ?? Tuple.Create(0u, 0u);
                signalRange[wire.Name] = range;

                //Expand each signal
                foreach (var expandedName in ExpandWire(wire.Name, range))
                {
                    sigMgr.Add(new CyStaSignal(expandedName));
                }
            }
            return signalRange;
        }

        /// <summary>
        /// Creates one STA component per flattened instance and connects each of its ports to a
        /// signal. It stops with an error at the first instance whose module has no comp def, and
        /// components created before that point remain in the design.
        /// </summary>
        private CyErr HookupSignals(CyVerilogModule flatModule, CyStaDesign design, Dictionary<string, Tuple<uint, uint>> signalRange)
        {
            var signalMgr = design.SigMgr;
            var compDefMgr = design.CompDefMgr;
            var compMgr = design.CompMgr;

            for (var i = 0; i < flatModule.Instances.Count; i++)
            {
                var inst = flatModule.Instances[i];

                var defName = inst.Module;
                CyStaCompDef compDef;

                compDef = compDefMgr.GetCompDef(defName);
                if (compDef == null) return new CyErr("Unknown module: {0}", defName);

                //Create
                var compName = (inst is CyVerilogNamedModuleInst)
                    ? ((CyVerilogNamedModuleInst)inst).Name
                    : GetNextAnonymousComponentName();

                // The component is created under its comp def's name, and every later port lookup
                // goes through that comp def.
                var comp = compMgr.Create(compName, defName);
                m_staCompToVerilogInst[comp] = inst;

                //Hookup signals
                for (var j = 0; j < inst.Connections.Count; j++)
                {
                    var conn = inst.Connections[j];
                    var portDef = compDef.GetPortDef(conn.Port);
                    // When the connection's port name is not found on the comp def, the port
                    // definition at the same position is used. This covers connections made by
                    // position.
                    if (portDef == null) portDef = compDef.PortDefs[j];

                    var port = comp.GetOrCreatePort(conn.Port, portDef.Direction);

                    CyVerilogExprConst exprConst;
                    CyVerilogExprSlice exprSlice = null;

                    CyStaSignal sig = null;
                    // Any nonzero constant ties the port to __ONE__ and zero ties it to __ZERO__.
                    // Only the constant's IntValue is checked, so a multi-bit constant collapses
                    // to one of the two signals.
                    if ((exprConst = (conn.Expression as CyVerilogExprConst)) != null)
                    {
                        //constant expression

                        sig = (exprConst.IntValue != 0) ? m_one : m_zero;
                    }

                    if ( (exprSlice = conn.Expression as CyVerilogExprSlice) != null)
                    {
                        //slice expression (including signal)
                        Tuple<uint,uint> sigRange;

                        //If the range is null, then the expression must be referring to the entire signal (like a top port)
                        // so we look up the range.
                        if (exprSlice.Range == null && signalRange.TryGetValue(exprSlice.Identifier, out sigRange))
                        {
                            // Example: a bare identifier bus with recorded range (3,0) becomes a
                            // slice over [3:0] before its text form is used as the signal name.
                            exprSlice = new CyVerilogExprSlice(exprSlice.Identifier, sigRange);
                        }

                        // The slice's text form must equal a name created in PopulateSignalMgr. A
                        // null lookup leaves the port without a signal, and so does any expression
                        // that is neither a constant nor a slice.
                        sig = signalMgr.GetSignal(exprSlice.ToString());
                    }

                    // Only IN and OUT ports are linked to signals. An inout port gets no link, and
                    // a later OUT port on the same signal replaces the earlier source.
                    if (sig != null)
                    {
                        //Hookup signal

                        //If input then add target, otherwise (inout and output) assume other component is the source.
                        if (portDef.Direction == CyDirection.IN)
                        {
                            sig.AddTarget(port);
                        }
                        else if (portDef.Direction == CyDirection.OUT)
                        {
                            sig.Source = port;
                        }
                    }
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Writes the loaded design as Verilog-like text, using Design and TopInputs/TopOutputs, so
        /// it needs a successful Load. Every signal is declared as a wire, including __ONE__ and
        /// __ZERO__. Every list entry is written with a trailing comma.
        /// </summary>
        public void Write(TextWriter writer)
        {
            writer.WriteLine("module {0} (", m_topModuleName);
            foreach (var signame in TopInputs.Keys) writer.WriteLine("  input {0},", signame);
            foreach (var signame in TopOutputs.Keys) writer.WriteLine("  output {0},", signame);
            writer.WriteLine(");");
            foreach (var insig in Design.SigMgr)
            {
                writer.WriteLine("wire {0};", insig.Name);
            }
            writer.WriteLine();
            foreach (var inst in Design.CompMgr)
            {
                writer.WriteLine("{0} {1}(", inst.CompDefName, inst.Name);
                // The port's signal is written through its string conversion.
                foreach (var p in inst.Ports.Values) writer.WriteLine("  .{0}({1}),", p.Name, p.Signal);
                writer.WriteLine(");");
                writer.WriteLine();
            }
            writer.WriteLine("endmodule");
        }

        /// <summary>
        /// Creates one MISC node per top-port name mapped to each signal. A signal with no entry in
        /// topPortMap gets a single node named after itself. All nodes are filed under the signal
        /// name, so one signal may own several top-port nodes.
        /// </summary>
        private void AddTopPortNodes(IEnumerable<CyStaSignal> sigList, IDictionary<string, List<string>> topPortMap, CyVerilogStaGraph graph)
        {
            foreach (var sig in sigList)
            {
                List<string> topPortGrp;
                if (!topPortMap.TryGetValue(sig.Name, out topPortGrp))
                {
                    topPortGrp = new List<string> {sig.Name};
                }

                foreach (var topPort in topPortGrp)
                {
                    var topPortNode = graph.Graph.CreateNode();
                    topPortNode.Data.Extension = topPort;
                    topPortNode.Data.Kind = CyStaNodeKind.MISC;
                    topPortNode.Data.Signal = sig;

                    //map the port name to the verilog signal name.
                    //This is one for easy lookup for backwards and forwards
                    //propagation.
                    graph.TopPorts.AddToList(sig.Name, topPortNode);
                }
            }
        }

        /// <summary>
        /// Converts a CyVerilogExpr so that it's usuable as an sta constraint.
        /// CyVerilogExprs are always concatenations, slices or constants. However
        /// sta constraints are scalars (so, Boolean values here). So we have to
        /// break apart concat's with constants into their scalars.
        /// </summary>
        internal static IDictionary<string, bool> ConvertExprToBoolean(IDictionary<string, ICyVerilogExpr> portValues)
        {
            // A constant gives a single entry. A concat gives one entry for each constant element,
            // named name[i] by element index i. Any other expression kind adds nothing.
            var ret = new Dictionary<string, bool>();

            foreach (var kvp in portValues)
            {
                var name = kvp.Key;
                var constExpr = kvp.Value as CyVerilogExprConst;
                var concatExpr = kvp.Value as CyVerilogExprConcat;

                if (constExpr != null)
                {
                    // Example: port "en" bound to constant 1 becomes "en[0]" = true, matching the
                    // per-bit names from ExpandWire.
                    if (!name.EndsWith("]")) name += "[0]";
                    ret[name] = constExpr.IntValue != 0;
                }

                if (concatExpr != null)
                {
                    for (var i = 0; i < concatExpr.Expression.Length; i++)
                    {
                        //Only handle consts. The slices would be basically be an identity
                        // relation, which we don't need to bother adding. This will happen
                        // with mixed Concats like input[5:0] = { var, var, var, var, 1, var }
                        constExpr = concatExpr.Expression[i] as CyVerilogExprConst;
                        var varName = string.Format("{0}[{1}]", name, i);
                        if (constExpr != null) ret[varName] = constExpr.IntValue != 0;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Converts an sta constraint map into a CyVerilogExpr in the normal way. This
        /// will collapse any scalar constraints down into concats.
        /// </summary>
        internal static IDictionary<string, ICyVerilogExpr> ConvertBooleanToExpr(IDictionary<string, bool> portValues, IEnumerable<CyVerilogPort> ports)
        {
            var ret = new Dictionary<string, ICyVerilogExpr>();

            foreach (var port in ports)
            {
                if (port.Direction != CyDirection.IN) continue;

                bool val;
                if (portValues.TryGetValue(port.Name, out val))
                {
                    //Simple case. The port is constrained
                    ret[port.Name] = CyVerilogExprConst.Create(val);
                }
                else
                {
                    //Hard case. We have to combine values back together.

                    var range = port.Range ?? Tuple.Create(0u, 0u);
                    bool anyDefined = false;

                    // The width is taken from the absolute difference, so [7:0] and [0:7] both
                    // give 8 bits. The loop below names bits upward from the lower declared
                    // bound.
                    var size = Math.Abs((int)(range.Item2 - range.Item1)) + 1;
                    // Element i stands for bit min + i. For a range starting at 0 this matches the
                    // index naming ConvertExprToBoolean uses when splitting a concat.
                    var exprs = new ICyVerilogExpr[size];

                    for (uint i = 0; i < exprs.Length; i++)
                    {
                        var bit = Math.Min(range.Item1, range.Item2) + i;
                        var varName = string.Format("{0}[{1}]", port.Name, bit);
                        if (portValues.TryGetValue(varName, out val))
                        {
                            //The "bit" has a constraint, so we can represent it as a constant
                            exprs[i] = CyVerilogExprConst.Create(val);
                            anyDefined = true;
                        }
                        else
                        {
                            //The "bit" has no constraint, so we have to create a no-op slice
                            exprs[i] = new CyVerilogExprSlice(port.Name, Tuple.Create(bit, bit));
                        }
                    }

                    if (anyDefined)
                    {
                        //we only add the new expr if at least one
                        //of the bits actually has a value
                        ret[port.Name] = new CyVerilogExprConcat(exprs);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Calls are compiled in only when DEBUG is defined. It builds a message for each
        /// constraint key that is not an expanded top input name.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidateConstrainedInputs(IDictionary<string, bool> constrainedInputs)
        {
            var err = new StringBuilder();
            foreach (var name in constrainedInputs.Keys)
            {
                if (!TopInputs.ContainsKey(name)) err.AppendFormat("Constraint for '{0}' does not match any input port", name).AppendLine();
            }
        }

        /// <summary>
        /// Compiled in only under DEBUG. A key is accepted if it names a top input bit or any
        /// signal in the design.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidateConstrainedSignals(IDictionary<string, bool> constrainedSignals)
        {
            var err = new StringBuilder();
            foreach (var name in constrainedSignals.Keys)
            {
                //constraints can also flow to top input signals that
                //aren't routed yet.
                if (!TopInputs.ContainsKey(name) && Design.SigMgr.GetSignal(name) == null)
                {
                    err.AppendFormat("Constraint for '{0}' does not match any signal", name).AppendLine();
                }
            }
        }

        /// <summary>
        /// Generates a timing graph based on a set of constraints.
        /// </summary>
        /// <param name="constrainedInputs">
        /// The constraint map of signal name to boolean value.
        /// </param>
        /// <param name="topPortMap">Optional param. For each (key, value), key is the signal that the value is defined on
        ///  in <see cref="CyStaDesign"/>. The list of strings are the names of the top ports the signal maps to (For the
        ///  key of "_open_", there is only one top port.</param>
        public CyRsltOrErr<CyVerilogStaGraph> GenerateGraph(IDictionary<string, bool> constrainedInputs, IDictionary<string, List<string>> topPortMap = null)
        {
            // The clock-node cache is rebuilt on each call, so clock nodes from an earlier graph
            // are never reused. Inside one call, all checks and clock-to-output paths on the same
            // clock port share one node.
            m_clkNodes = new Dictionary<string, CyGraphNode<CyStaNode, CyStaEdge>>();
            if (topPortMap == null) topPortMap = new Dictionary<string, List<string>>();
            //Reset sta data structures
            foreach (var comp in Design.CompMgr)
            {
                // Port nodes and per-target data from a previous call are cleared here. The
                // graph-building steps below fill them again, and later steps read them back.
                foreach (var port in comp.Ports.Values) port.Node = null;
            }

            foreach (var sig in Design.SigMgr)
            {
                foreach (var targ in sig.Targets) targ.Value.Clear();
            }

            //Create a shallow copy of the design that we populate with fresh data
            var ret = new CyVerilogStaGraph(Design);

            //Add top port nodes
            AddTopPortNodes(TopInputs.Values, topPortMap, ret);
            AddTopPortNodes(TopOutputs.Values, topPortMap, ret);

            // Propagation runs on the unflattened top module from the merged dictionary, not on
            // the flattened copy used for hookup.
            var topVerilogModule = m_verilogModules[m_topModuleName];

            // Per-bit input constraints are packed back into per-port expressions, propagated
            // through the module hierarchy, and split back into per-bit booleans.
            var portValues = ConvertBooleanToExpr(constrainedInputs, topVerilogModule.Ports);
            var constraints =
                topVerilogModule.PropagateConstraints(portValues,
                                                      m_verilogModules, m_verilogPrimitives);

            //Map back to simple light-weight constraint map
            var constrainedSignals2 = ConvertExprToBoolean(constraints);
            //add back on the top level default port contraints
            foreach (var kvp in constrainedInputs) constrainedSignals2[kvp.Key] = kvp.Value;

            // Only components whose name, prefixed by SdfPrefix and "/", has an SDF cell get port
            // nodes and edges. Ports of other components keep a null Node, and the steps below
            // skip those.
            foreach (var inst in Design.CompMgr)
            {
                //Look up SDF rules
                CySdfCell sdfCell;

                if (m_sdf.Cells.TryGetValue(SdfPrefix + "/" + inst.Name, out sdfCell))
                {
                    //Generate sub graph
                    GenerateSubGraph(ret.Graph, inst, constrainedSignals2, sdfCell);
                }
            }

            //add in iterconnect delays.
            PopulateInterconnectsIfNecessary();
            foreach (var inter in m_applicableInterconnects)
            {
                // Interconnect port names keep the SDF prefix and its "/" separator, so both are
                // cut off to get graph node names. Example: with prefix "top", "top/u1.Q" becomes
                // "u1.Q".
                var name1 = inter.Port1.Substring(SdfPrefix.Length + 1);
                var name2 = inter.Port2.Substring(SdfPrefix.Length + 1);

                var port1 = ret.GetNode(name1);
                var port2 = ret.GetNode(name2);
                var delay = GetMinMax(inter.DelValList);

                // An interconnect is skipped when either end has no node, for example when its
                // component had no SDF cell.
                if(port1 != null && port2 != null)
                    ret.Graph.CreateEdge(port1, port2, delay);
            }

            //Post-process special edge cases
            foreach (var outSig in TopOutputs.Values)
            {
                // Zero-delay edges join each top output's driving port to every top-port node of
                // that signal. Outputs with no driver, or whose driver has no node, get no edge.
                if (outSig.Source != null)
                {
                    var srcNode = outSig.Source.Node;
                    var topPortNodes = ret.TopPorts[outSig.Name];

                    foreach (var topPortNode in topPortNodes)
                    {
                        if (srcNode != null)
                            ret.Graph.CreateEdge(srcNode, topPortNode, 0.0);
                    }
                }
            }

            foreach (var inSig in TopInputs.Values)
            {
                // Each top input's nodes fan out with zero delay to every target port that has a
                // node.
                var topPortNodes = ret.TopPorts[inSig.Name];
                foreach (var inTarg in inSig.Targets.Keys)
                {
                    var targNode = inTarg.Node;
                    foreach (var topPortNode in topPortNodes)
                    {
                        if (targNode != null)
                            ret.Graph.CreateEdge(topPortNode, targNode, 0.0);
                    }
                }
            }
            
            return new CyRsltOrErr<CyVerilogStaGraph>(ret);
        }

        /// <summary>
        /// Compiled in only when DEBUG_MXS40_STA is defined. It appends to a log file named after
        /// the top module, in the current working directory.
        /// </summary>
        [Conditional("DEBUG_MXS40_STA")]
        private void DumpPropagatedConstraints(IDictionary<string, bool> constraints)
        {
            using (var writer = new StreamWriter("constraints_" + m_topModuleName + ".log", true))
            {
                writer.WriteLine();
                writer.WriteLine();
                writer.WriteLine("============ Begin constraint dump =================");
                foreach(var kvp in constraints)
                {
                    writer.WriteLine("{0} = {1}", kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Keeps only interconnects whose two ends both begin with the SDF prefix and "/". The
        /// choice is made once per model.
        /// </summary>
        private void PopulateInterconnectsIfNecessary()
        {
            if (m_applicableInterconnects == null)
            {
                m_applicableInterconnects = new List<CySdfDelayDefInterconnect>();
                var prefix = SdfPrefix + "/";

                // Reads the first delay type of the first timing spec of the SDF cell with the
                // empty name. The foreach casts each entry, so every definition in that list must
                // be an interconnect, or an InvalidCastException is thrown.
                foreach(CySdfDelayDefInterconnect inter in ((CySdfDelayTypeList)m_sdf.Cells[""].TimingSpecs[0]).DelayTypes[0].DelayDefs)
                {
                    if(inter.Port1.StartsWith(prefix, StringComparison.Ordinal)
                       && inter.Port2.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        m_applicableInterconnects.Add(inter);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a node for each port of the component, works out which ports are fixed at 0 or
        /// 1, and asks the Verilog module which output depends on which input under those values.
        /// It then applies the cell's ABSOLUTE delay entries and its timing checks.
        /// </summary>
        private void GenerateSubGraph(CyStaGraph g, CyStaComp inst, IDictionary<string,bool> constrainedInputs, CySdfCell sdfCell)
        {
            var instanceConstraints = new Dictionary<string, bool>();

            foreach (var p in inst.Ports)
            {
                // Port nodes must exist before the ApplyIoPath and ApplyTimingCheck calls, since
                // those read port.Node.
                g.CreateNode(inst, p.Value, "." + p.Value.Name);

                bool val;
                // Ports tied to the constant signals are fixed first. Other ports take a
                // propagated constraint looked up by their signal's per-bit name, and the result
                // is keyed by port name.
                if (p.Value.Signal == m_zero) instanceConstraints[p.Value.Name] = false;
                else if (p.Value.Signal == m_one) instanceConstraints[p.Value.Name] = true;
                else if (p.Value.Signal != null && constrainedInputs.TryGetValue(p.Value.Signal.Name, out val))
                {
                    //Constraint has been imposed on this port
                    instanceConstraints[p.Value.Name] = val;
                }
            }
            
            // The indexer throws KeyNotFoundException unless a Verilog module exists with the
            // component's definition name.
            var verilogInst = m_verilogModules[inst.CompDefName];

            //Convert constraints to expression model
            var portValues = ConvertBooleanToExpr(instanceConstraints, verilogInst.Ports);

            //If there is O->I path, create a shortcut edge.
            //Else, create O->T and I->T, forming V shape
            var impactMap = verilogInst.GetImpactMap(portValues, m_verilogModules, m_verilogPrimitives);

            foreach (var spec in sdfCell.TimingSpecs)
            {
                var delTypeList = spec as CySdfDelayTypeList;
                if (delTypeList != null)
                {
                    //Timing path delay spec
                    foreach (var dtype in delTypeList.DelayTypes)
                    {
                        // Only ABSOLUTE delay types are used, and other types are skipped.
                        if (dtype.Type != "ABSOLUTE") continue;

                        foreach (var ddef in dtype.DelayDefs)
                        {
                            var ioDelDef = ddef as CySdfDelayDefIoPath;

                            if (ioDelDef != null && ioDelDef.Type == CySdfDelayDefType.IOPATH)
                            {
                                ApplyIoPath(g, inst, ioDelDef, impactMap);
                            }
                            else if (ioDelDef != null && ioDelDef.Type == CySdfDelayDefType.COND)
                            {
                                //Verify COND is high
                                var cond = EvaluateSdfExpr(ioDelDef.Condition, instanceConstraints);
                                // A condition that evaluates to X counts as active, so a
                                // conditional path is dropped only when the constraints prove it
                                // false.
                                if (cond != CySdfExprValue.ZERO)
                                {
                                    ApplyIoPath(g, inst, ioDelDef, impactMap);
                                }
                            }

                            //else, port or interconnect...ignored

                        }
                    }
                }
                else
                {
                    var checkList = spec as CySdfDelayTchkList;

                    if (checkList != null)
                    {
                        //loop over each timing check
                        foreach (var cy in checkList.TimingChecks)
                        {
                            ApplyTimingCheck(g, inst, cy, instanceConstraints);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SKEW, WIDTH, PERIOD and NOCHANGE checks add nothing. For the others, Port1 is the data
        /// or control pin and Port2 the clock pin, and both must exist on the component. A NEGEDGE
        /// on the clock pin marks the check as triggered on the inverted clock.
        /// </summary>
        private void ApplyTimingCheck(CyStaGraph g, CyStaComp inst, CySdfTimingCheck tchk, IDictionary<string, bool> constrainedPorts)
        {
            if (tchk.Type == CySdfTimingCheckType.SKEW || tchk.Type == CySdfTimingCheckType.WIDTH ||
                tchk.Type == CySdfTimingCheckType.PERIOD || tchk.Type == CySdfTimingCheckType.NOCHANGE)
                return;

            var datPort = inst.GetPort(tchk.Port1.Port.Port);
            var clkPort = inst.GetPort(tchk.Port2.Port.Port);
            
            if (datPort != null && clkPort != null)
            {
                //check conditions
                var cond1 = EvaluateSdfExpr(tchk.Port1.Condition, constrainedPorts);
                var cond2 = EvaluateSdfExpr(tchk.Port2.Condition, constrainedPorts);

                // X conditions count as active, the same rule used for COND delay paths.
                if (cond1 != CySdfExprValue.ZERO && cond2 != CySdfExprValue.ZERO)
                {
                    var clkInv = tchk.Port2.Port.Edge == CySdfEdge.NEGEDGE;
                    switch (tchk.Type)
                    {
                        case CySdfTimingCheckType.SETUP:
                            // Single-value checks use the maximum of Value1 and pass 0 for the
                            // missing half. Paired checks take both maxima.
                            ApplySetupHold(g, inst, datPort, clkPort, clkInv, tchk.Value1.GetMaximum(), 0);
                            break;
                        case CySdfTimingCheckType.HOLD:
                            ApplySetupHold(g, inst, datPort, clkPort, clkInv, 0, tchk.Value1.GetMaximum());
                            break;
                        case CySdfTimingCheckType.SETUPHOLD:
                            ApplySetupHold(g, inst, datPort, clkPort, clkInv, tchk.Value1.GetMaximum(), tchk.Value2.GetMaximum());
                            break;
                        case CySdfTimingCheckType.RECOVERY:
                            ApplyRecoveryRemoval(g, inst, datPort, clkPort, clkInv, tchk.Value1.GetMaximum(), 0);
                            break;
                        case CySdfTimingCheckType.REMOVAL:
                            ApplyRecoveryRemoval(g, inst, datPort, clkPort, clkInv, 0, tchk.Value1.GetMaximum());
                            break;
                        case CySdfTimingCheckType.RECREM:
                            ApplyRecoveryRemoval(g, inst, datPort, clkPort, clkInv, tchk.Value1.GetMaximum(), tchk.Value2.GetMaximum());
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Cache of clock nodes keyed by full node name. It is reset by GenerateGraph.
        /// </summary>
        private Dictionary<string, CyGraphNode<CyStaNode, CyStaEdge>> m_clkNodes;

        private CyGraphNode<CyStaNode, CyStaEdge> GetOrCreateClockNode(CyStaGraph g, CyStaPort clkPort)
        {
            const string CLK_POSTFIX = "._";
            // The "._" prefix keeps the clock node name apart from the port's own node, which
            // GenerateSubGraph names "." followed by the port name.
            var clkPortFullName = CyStaNode.CreateNodeName(clkPort.Comp, CLK_POSTFIX + clkPort.Name);
            CyGraphNode<CyStaNode, CyStaEdge> clkNode;
            if (!m_clkNodes.TryGetValue(clkPortFullName, out clkNode))
            {
                clkNode = g.CreateRegNode(clkPort.Comp, null, CLK_POSTFIX + clkPort.Name, null, false, 0.0, 0.0);
                clkNode.Data.Kind = CyStaNodeKind.CLK;
                // The clock node is fed from the clock port's node with zero delay, so that port's
                // node must already exist.
                g.CreateEdge(clkPort.Node, clkNode, CyStaDelay.Zero);
                m_clkNodes[clkPortFullName] = clkNode;
            }
            return clkNode;
        }

        /// <summary>
        /// Each call adds a new REGQ node, so a RISING_AND_FALLING_EDGE path gets two: one plain
        /// and one with the clock inverted. The path delay goes to the register node, passing late
        /// then early, and both edges around it have zero delay.
        /// </summary>
        private void ApplyClockToOutput(CyStaGraph g, CyStaComp inst, CyStaPort clkPort, CyStaPort dstPort, bool clkInv, CyStaDelay delay)
        {
            var clkNode = GetOrCreateClockNode(g, clkPort);

            var dstNode = g.CreateRegNode(inst, null, ".clockoutput", clkNode, clkInv, delay.Late, delay.Early);
            dstNode.Data.Kind = CyStaNodeKind.REGQ;
            g.CreateEdge(clkNode, dstNode, CyStaDelay.Zero);
            g.CreateEdge(dstNode, dstPort.Node, CyStaDelay.Zero);
        }

        /// <summary>
        /// Adds a REGD end point clocked by the shared clock node, carrying setup and hold, and fed
        /// from the data port with zero delay.
        /// </summary>
        private void ApplySetupHold(CyStaGraph g, CyStaComp inst, CyStaPort srcPort, CyStaPort clkPort, bool clkInv, double setup, double hold)
        {
            var clkNode = GetOrCreateClockNode(g, clkPort);
            var dstNode = g.CreateRegNode(inst, null, ".setuphold", clkNode, clkInv, setup, hold);
            dstNode.Data.Kind = CyStaNodeKind.REGD;
            g.CreateEdge(srcPort.Node, dstNode, CyStaDelay.Zero);
        }

        /// <summary>
        /// The CTL check node takes its input from the control port. A zero-delay REGQ node is then
        /// chained after it, clocked by the same clock.
        /// </summary>
        private void ApplyRecoveryRemoval(CyStaGraph g, CyStaComp inst, CyStaPort srcPort, CyStaPort clkPort, bool clkInv, double recovery, double removal)
        {
            var clkNode = GetOrCreateClockNode(g, clkPort);
            var dstNode = g.CreateRegNode(inst, null, ".recoveryremoval", clkNode, clkInv, recovery, removal);
            dstNode.Data.Kind = CyStaNodeKind.CTL;
            g.CreateEdge(srcPort.Node, dstNode, CyStaDelay.Zero);
            
            //Create a regQ for the endpoint.
            var regQ = g.CreateRegNode(inst, null, ".recoveryremovalregq", clkNode, clkInv, 0.0, 0.0);
            regQ.Data.Kind = CyStaNodeKind.REGQ;
            g.CreateEdge(dstNode, regQ, CyStaDelay.Zero);
        }

        /// <summary>
        /// PortSpec is taken as the source pin and PortInst as the destination. A path is added
        /// only when the impact map lists a relation from that source to that destination. A
        /// repeated source and destination pair widens the existing edge instead of adding another.
        /// </summary>
        private void ApplyIoPath(CyStaGraph g, CyStaComp inst, CySdfDelayDefIoPath ioPath, IDictionary<string, Dictionary<string, CyVerilogIORelation>> impactMap)
        {
            var srcPort = inst.GetPort(ioPath.IoPath.PortSpec);
            var dstPort = inst.GetPort(ioPath.IoPath.PortInst);
            
            if (srcPort != null && dstPort != null)
            {
                var delay = GetMinMax(ioPath.IoPath.DelValList);
                
                //check if there is already an edge from source to dest
                var inedges = dstPort.Node.InEdges;
                var edge = inedges.Find(e => e.Source == srcPort.Node);
                if (edge != null)
                {
                    //Pessimistic union of delays
                    edge.Data.MinDelay = Math.Min(delay.Early, edge.Data.MinDelay);
                    // Example: an existing edge with min 1.0 and max 2.0, merged with early 0.8
                    // and late 1.5, becomes min 0.8 and max 2.0.
                    edge.Data.MaxDelay = Math.Max(delay.Late, edge.Data.MaxDelay);
                }
                else
                {
                    Dictionary<string, CyVerilogIORelation> map;
                    if (impactMap.TryGetValue(dstPort.Name, out map))
                    {
                        CyVerilogIORelation rel;

                        if (map.TryGetValue(srcPort.Name, out rel))
                        {
                            //dstPort has direct combinational dependence, so we create an edge
                            if (rel == CyVerilogIORelation.POSITIVE_UNATE ||
                                rel == CyVerilogIORelation.NEGATIVE_UNATE ||
                                rel == CyVerilogIORelation.NONUNATE)
                            {
                                //NOTE: The NoTimingPaths MUST be present in mxs40 or else 
                                //      we get combinational loops, where there really isn't any.
                                g.CreateEdge(srcPort.Node, dstPort.Node, delay);
                            }

                            //other wise, we create an end-point on the edge and a clock source on the rising and/or falling edge
                            else if (rel == CyVerilogIORelation.RISING_EDGE || rel == CyVerilogIORelation.RISING_AND_FALLING_EDGE)
                            {
                                ApplyClockToOutput(g, inst, srcPort, dstPort, false, delay);
                            }

                            // This is a separate if, not part of the chain above, so
                            // RISING_AND_FALLING_EDGE reaches both clock-to-output calls.
                            if (rel == CyVerilogIORelation.FALLING_EDGE || rel == CyVerilogIORelation.RISING_AND_FALLING_EDGE)
                            {
                                ApplyClockToOutput(g, inst, srcPort, dstPort, true, delay);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses at most the first two triples and ignores any beyond them, so the list needs at
        /// least one. Example: minimum 1 and maximum 3 in the first, minimum 0.5 and maximum 4 in
        /// the second, give a delay of (0.5, 4).
        /// </summary>
        private static CyStaDelay GetMinMax(IList<CySdfTriple> delValList)
        {
            var dmin = delValList[0].GetMinimum();
            var dmax = delValList[0].GetMaximum();
            if (delValList.Count > 1)
            {
                dmin = Math.Min(dmin, delValList[1].GetMinimum());
                dmax = Math.Max(dmax, delValList[1].GetMaximum());
            }
            return new CyStaDelay(dmin, dmax);
        }

        /// <summary>
        /// Three-valued logic result, where X means the value is not known from the constraints.
        /// </summary>
        internal enum CySdfExprValue
        {
            ZERO = 0,
            ONE = 1,
            X = 2
        }

        /// <summary>
        /// Evaluates an SDF condition against per-name boolean constraints. A null expression, an
        /// unconstrained identifier, an unhandled operator or an unhandled expression type gives X.
        /// </summary>
        internal static CySdfExprValue EvaluateSdfExpr(ICySdfExpr expr, IDictionary<string,bool> constrainedSignals)
        {
            var val = CySdfExprValue.X;
            if(expr == null)
            {
                return val;
            }

            switch(expr.Type)
            {
                case CySdfExprType.BINARY:
                    var bin = (CySdfBinaryExpr)expr;
                    var lhs = EvaluateSdfExpr(bin.Lhs, constrainedSignals);
                    var rhs = EvaluateSdfExpr(bin.Rhs, constrainedSignals);
                    switch(bin.Operator)
                    {
                        case CySdfBinaryOp.AND:
                            // A known ZERO on either side decides AND even when the other side is
                            // X. For example, ZERO AND X gives ZERO, while ONE AND X stays X.
                            if(lhs == CySdfExprValue.ONE && rhs == CySdfExprValue.ONE)
                                val = CySdfExprValue.ONE;
                            else if(lhs == CySdfExprValue.ZERO || rhs == CySdfExprValue.ZERO)
                                val = CySdfExprValue.ZERO;
                            break;
                        case CySdfBinaryOp.OR:
                            // A known ONE on either side decides OR. For example, X OR ONE gives
                            // ONE, while X OR ZERO stays X.
                            if(lhs == CySdfExprValue.ZERO && rhs == CySdfExprValue.ZERO)
                                val = CySdfExprValue.ZERO;
                            else if(lhs == CySdfExprValue.ONE || rhs == CySdfExprValue.ONE)
                                val = CySdfExprValue.ONE;
                            break;
                        case CySdfBinaryOp.XOR:
                            // XOR and NXOR need both sides known, so any X operand gives X.
                            if(lhs != CySdfExprValue.X && rhs != CySdfExprValue.X)
                                val = lhs == rhs ? CySdfExprValue.ZERO : CySdfExprValue.ONE;
                            break;
                        case CySdfBinaryOp.NXOR:
                            if(lhs != CySdfExprValue.X && rhs != CySdfExprValue.X)
                                val = lhs == rhs ? CySdfExprValue.ONE : CySdfExprValue.ZERO;
                            break;
                    }
                    break;
                case CySdfExprType.UNARY:
                    var un = (CySdfUnaryExpr)expr;
                    switch(un.Operator)
                    {
                        case CySdfUnaryOp.NOT:
                            var subval = EvaluateSdfExpr(un.SubExpr, constrainedSignals);
                            if(subval == CySdfExprValue.ZERO)
                                val = CySdfExprValue.ONE;
                            else if(subval == CySdfExprValue.ONE)
                                val = CySdfExprValue.ZERO;
                            break;
                    }
                    break;
                case CySdfExprType.LITERAL:
                    // Any nonzero literal counts as ONE.
                    val =  ((CySdfLiteral)expr).Value == 0 ? CySdfExprValue.ZERO : CySdfExprValue.ONE;
                    break;
                case CySdfExprType.IDENTIFIER:
                    bool b;
                    if (constrainedSignals.TryGetValue(((CySdfIdentifier)expr).Name, out b))
                    {
                        val = b ? CySdfExprValue.ONE : CySdfExprValue.ZERO;
                    }
                    break;
            }

            return val;
        }

        /// <summary>
        /// Internal accessors that expose the merged module and primitive dictionaries built by
        /// LoadFiles. Both are null until Load has run.
        /// </summary>
        internal Dictionary<string, CyVerilogModule> Test_VerilogModules { get { return m_verilogModules; } }
        internal Dictionary<string, CyVerilogUDP> Test_VerilogPrimitives { get { return m_verilogPrimitives; } }
    }
}
