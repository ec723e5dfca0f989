/*
 * Builds a Liberty-style timing model of a block from its timing graph. The constructor adds a PI
 * or PO node, joined by a zero-delay edge, for every given input and output, and creates a
 * matching pin under one cell. It then runs the timing report to collect combinational,
 * setup/hold, clock-to-output and recovery/removal paths. ConsolidatePathValues reduces each path
 * list to one worst value per (start node, end node, clock inversion) key. AddArc turns each value
 * into a timing group on a pin. The nested Lib classes form a tree that GetLibModel writes out
 * recursively through ICyLibertyGenerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Device.FitLib;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Each instance is bound to one graph and one cell; all arcs are computed once in the
    /// constructor, and afterwards only AddPortDelay can add timing groups.
    /// </summary>
    public class CyStaGraphModel
    {
        /// <summary>
        /// Base of the small output tree: a construct is either a single attribute or a named group
        /// holding attributes and child groups.
        /// </summary>
        private abstract class CyStaLibConstruct
        {
            public abstract void WriteLib(ICyLibertyGenerator lib);
        }

        /// <summary>
        /// One name/value pair emitted verbatim; any quoting must already be part of Value.
        /// </summary>
        private class CyStaLibAttribute : CyStaLibConstruct
        {
            public string Name { get; private set; }
            public string Value { get; private set; }

            public CyStaLibAttribute(string name, string value)
            {
                Name = name;
                Value = value;
            }

            /// <summary>
            /// Integers are written through ToString with no added quotes.
            /// </summary>
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public CyStaLibAttribute(string name, int value)
                : this(name, value.ToString()) { }

            /// <summary>
            /// Writes lowercase true or false rather than the capitalised text bool.ToString would
            /// give.
            /// </summary>
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public CyStaLibAttribute(string name, bool value)
                : this(name, value ? "true" : "false") { }

            public CyStaLibAttribute(string name, CyDirection value)
                : this(name, GetDirection(value)) { }

            /// <summary>
            /// Only this factory adds surrounding double quotes, so name "x" with value abc is
            /// stored as "abc" including the quote characters.
            /// </summary>
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public static CyStaLibAttribute StringAttribute(string name, string value)
            {
                return new CyStaLibAttribute(name, "\"" + value + "\"");
            }

            /// <summary>
            /// Any value other than IN or OUT falls through to "inout".
            /// </summary>
            private static string GetDirection(CyDirection dir)
            {
                switch (dir)
                {
                    case CyDirection.IN: return "input";
                    case CyDirection.OUT: return "output";
                    default: return "inout";
                }
            }

            public override void WriteLib(ICyLibertyGenerator lib)
            {
                lib.AttrRaw(Name, Value);
            }
        }

        /// <summary>
        /// Named group whose attributes are always written before its child groups, each list in
        /// insertion order.
        /// </summary>
        private class CyStaLibBlock : CyStaLibConstruct
        {
            private IList<CyStaLibAttribute> m_attributes;
            private IList<CyStaLibBlock> m_children;

            public string Type { get; private set; }
            public string Name { get; private set; }
            public IEnumerable<CyStaLibAttribute> Attributes { get { return m_attributes; } }
            public IEnumerable<CyStaLibBlock> Children { get { return m_children; } }

            public CyStaLibBlock(string type, string name)
                : this(type, name, null, null) { }

            /// <summary>
            /// Leading dots are stripped before the name is made a valid identifier, so a name such
            /// as ".a.b" becomes whatever MakeValidIdentifier returns for "a.b". AddPortDelay and
            /// AddArc compare against this stored form, not the raw name. The given sequences are
            /// copied into new lists, and null gives an empty list.
            /// </summary>
            public CyStaLibBlock(string type, string name,
                IEnumerable<CyStaLibAttribute> attrs,
                IEnumerable<CyStaLibBlock> children)
            {
                Type = type;
                name = name.TrimStart('.');
                Name = CyLibertyGenerator.MakeValidIdentifier(name);
                m_attributes = attrs != null ? new List<CyStaLibAttribute>(attrs) : new List<CyStaLibAttribute>();
                m_children = children != null ? new List<CyStaLibBlock>(children) : new List<CyStaLibBlock>();
            }

            public void AddAttr(CyStaLibAttribute attribute)
            {
                m_attributes.Add(attribute);
            }

            public void AddChild(CyStaLibBlock child)
            {
                m_children.Add(child);
            }

            /// <summary>
            /// Each group is written as a begin/contents/end bracket, so nested children end up
            /// inside their parent's group.
            /// </summary>
            public override void WriteLib(ICyLibertyGenerator lib)
            {
                lib.BeginGroup(Type, Name);
                WriteContents(lib);
                lib.EndGroup();
            }

            protected virtual void WriteContents(ICyLibertyGenerator lib)
            {
                foreach (CyStaLibAttribute attr in Attributes)
                {
                    attr.WriteLib(lib);
                }
                foreach (CyStaLibBlock child in Children)
                {
                    child.WriteLib(lib);
                }
            }
        }

        /// <summary>
        /// Group of type "cell"; in this model it is the root, and all pins are added to it as
        /// children.
        /// </summary>
        private class CyStaLibCell : CyStaLibBlock
        {
            public CyStaLibCell(string name)
                : this(name, null, null) { }

            public CyStaLibCell(string name,
                IEnumerable<CyStaLibAttribute> attrs,
                IEnumerable<CyStaLibBlock> children)
                : base("cell", name, attrs, children)
            {
            }
        }

        /// <summary>
        /// Group of type "pin"; the direction attribute is added after any attributes passed in, so
        /// it follows them in the output.
        /// </summary>
        private class CyStaLibPin : CyStaLibBlock
        {
            public CyStaLibPin(string name, CyDirection dir)
                : this(name, dir, null, null) { }
            public CyStaLibPin(string name, CyDirection dir,
                IEnumerable<CyStaLibAttribute> attrs,
                IEnumerable<CyStaLibBlock> children)
                : base("pin", name, attrs, children)
            {
                AddAttr(new CyStaLibAttribute("direction", dir));
            }
        }

        /// <summary>
        /// Group of type "timing" with an empty name, attached as a child of the pin the arc
        /// constrains.
        /// </summary>
        private class CyStaLibTiming : CyStaLibBlock
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public CyStaLibTiming(string timing_type,
                double delay,
                CyStaLibPin related_pin)
                : this(timing_type, null, delay, delay, related_pin) { }
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public CyStaLibTiming(string timing_type,
                double intrinsic_rise,
                double intrinsic_fall,
                CyStaLibPin related_pin)
                : this(timing_type, null, intrinsic_rise, intrinsic_fall, related_pin) { }

            /// <summary>
            /// Wraps the single related pin in a one-element array so the general constructor can
            /// build the related_pin list.
            /// </summary>
            public CyStaLibTiming(string timing_type,
                string timing_sense,
                double intrinsic_rise,
                double intrinsic_fall,
                CyStaLibPin related_pin)
                : this(timing_type, timing_sense, intrinsic_rise, intrinsic_fall, new CyStaLibPin[] { related_pin }) { }
            /// <summary>
            /// Attributes are added in a fixed order: timing_type, optional timing_sense,
            /// related_pin, intrinsic_rise, intrinsic_fall. A null timing_sense leaves that
            /// attribute out entirely.
            /// </summary>
            public CyStaLibTiming(string timing_type,
                string timing_sense,
                double intrinsic_rise,
                double intrinsic_fall,
                IEnumerable<CyStaLibPin> related_pin)
                : base("timing", String.Empty)
            {
                AddAttr(new CyStaLibAttribute("timing_type", timing_type));
                if (timing_sense != null)
                {
                    AddAttr(new CyStaLibAttribute("timing_sense", timing_sense));
                }

                // Builds one quoted, space-separated list of pin names, e.g. pins a and b give "a
                // b" with the quotes included; an empty sequence gives a pair of quotes with
                // nothing between.
                StringBuilder sb = new StringBuilder("\"");
                bool first = true;
                foreach (CyStaLibPin pin in related_pin)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sb.Append(' ');
                    }
                    sb.Append(pin.Name);
                }
                sb.Append("\"");
                AddAttr(new CyStaLibAttribute("related_pin", sb.ToString()));
                // The invariant culture keeps '.' as the decimal separator, and the format rounds
                // to two places, e.g. 1.234 becomes 1.23 and 0.5 becomes 0.50.
                AddAttr(new CyStaLibAttribute("intrinsic_rise", String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00}", intrinsic_rise)));
                AddAttr(new CyStaLibAttribute("intrinsic_fall", String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00}", intrinsic_fall)));
            }
        }

        /// <summary>
        /// Dictionary key grouping paths by start node, end node and clock inversion, so
        /// rising-edge and falling-edge paths between the same nodes are kept apart.
        /// </summary>
        public class CyConsolidationKey
        {
            public readonly CyGraphNode<CyStaNode, CyStaEdge> Source;
            public readonly CyGraphNode<CyStaNode, CyStaEdge> Sink;
            public readonly bool ClockInverted;

            public CyConsolidationKey(CyGraphNode<CyStaNode, CyStaEdge> source, CyGraphNode<CyStaNode, CyStaEdge> sink, bool clockInverted)
            {
                Source = source;
                Sink = sink;
                ClockInverted = clockInverted;
            }

            /// <summary>
            /// XOR makes the hash symmetric in Source and Sink; Equals still tells the swapped pair
            /// apart, so the only cost is a shared bucket.
            /// </summary>
            public override int GetHashCode()
            {
                return Source.GetHashCode() ^ Sink.GetHashCode() ^ ClockInverted.GetHashCode();
            }

            /// <summary>
            /// Nodes are compared with ==, so two keys match only when the same node objects and
            /// the same inversion flag are used.
            /// </summary>
            public override bool Equals(object obj)
            {
                CyConsolidationKey key = obj as CyConsolidationKey;
                return key != null
                    && key.Source == Source
                    && key.Sink == Sink
                    && key.ClockInverted == ClockInverted;
            }
        }

        /// <summary>
        /// Cell name; also used as the name of the root cell group.
        /// </summary>
        private string m_name;
        private CyStaGraph m_graph;
        /// <summary>
        /// Report built over the graph after the PI/PO nodes exist; it supplies the node sets, path
        /// fetches and clock list used by every arc pass.
        /// </summary>
        private CyStaReport m_report;
        private CyStaLibCell m_libCell;
        /// <summary>
        /// Both dictionaries are keyed by the Id of the PI or PO node created here, not the
        /// original node. AddArc can only place an arc whose two ends are among these ids.
        /// </summary>
        private IDictionary<int, CyStaLibPin> m_inputs, m_outputs;
        /// <summary>
        /// Holds the created PI nodes of inputs that appear in the clocks collection.
        /// </summary>
        private HashSet<CyGraphNode<CyStaNode, CyStaEdge>> m_clockPIs;

        public enum CyConsolidationType
        {
            MAX, MIN
        }

        /// <summary>
        /// Order matters. PI and PO nodes and their edges are added to the graph first, then the
        /// report is created over the extended graph, then GenerateLibModel computes every arc.
        /// Membership in clocks is tested on the original input node, while the created PI node is
        /// what gets recorded.
        /// </summary>
        public CyStaGraphModel(string name, CyStaGraph graph,
            IEnumerable<CyGraphNode<CyStaNode, CyStaEdge>> inputs,
            IEnumerable<CyGraphNode<CyStaNode, CyStaEdge>> outputs,
            ICollection<CyGraphNode<CyStaNode, CyStaEdge>> clocks)
        {
            m_name = name;
            m_graph = graph;
            m_libCell = new CyStaLibCell(m_name);
            m_inputs = new Dictionary<int, CyStaLibPin>();
            m_outputs = new Dictionary<int, CyStaLibPin>();
            m_clockPIs = new HashSet<CyGraphNode<CyStaNode, CyStaEdge>>();
            foreach (CyGraphNode<CyStaNode, CyStaEdge> input in inputs)
            {
                CyGraphNode<CyStaNode, CyStaEdge> node;
                KeyValuePair<int, CyStaLibPin> pair = CreateInputNode(input, out node);
                if (clocks.Contains(input))
                {
                    m_clockPIs.Add(node);
                    // The clock attribute is appended after the pin's direction attribute.
                    pair.Value.AddAttr(new CyStaLibAttribute("clock", "true"));
                }
                m_inputs.Add(pair);
            }
            foreach (CyGraphNode<CyStaNode, CyStaEdge> output in outputs)
            {
                m_outputs.Add(CreateOutputNode(output));
            }
            m_report = new CyStaReport(graph, null);
            GenerateLibModel();
        }

        /// <summary>
        /// Writes the whole cell tree, including any delays added later through AddPortDelay.
        /// </summary>
        public void GetLibModel(ICyLibertyGenerator lib)
        {
            m_libCell.WriteLib(lib);
        }

        /// <summary>
        /// Both names are matched against the sanitised pin names among the cell's children, and
        /// the first match wins. The delay is used for both rise and fall. A missing name returns
        /// an error and adds nothing.
        /// </summary>
        public CyErr AddPortDelay(string portName, string timingType, string timingSense, double delay, string relatedPinName)
        {
            CyStaLibPin port = m_libCell.Children.FirstOrDefault((p) => p.Name == portName) as CyStaLibPin;
            if (port == null)
                return new CyErr("Could not find port " + portName);
            CyStaLibPin relatedPin = m_libCell.Children.FirstOrDefault((p) => p.Name == relatedPinName) as CyStaLibPin;
            if (relatedPin == null)
                return new CyErr("Could not find port " + relatedPinName);
            port.AddChild(new CyStaLibTiming(timingType, timingSense, delay, delay, relatedPin));
            return CyErr.Ok;
        }

        /// <summary>
        /// The clock arrival map is created before any path is fetched. The four passes then append
        /// timing groups in this order, which is the order they appear under each pin.
        /// </summary>
        private void GenerateLibModel()
        {
            m_report.CreateClockArrivalMap(false);
            PropagationDelays();
            SetupAndHold();
            ClockToOutput();
            RecoveryAndRemoval();
        }

        /// <summary>
        /// Both fetches use the node set from the PI sources to the PO sinks, intersected with
        /// SetAllExceptOe. They differ only in the last flag: the first list is reduced to maximum
        /// delays, the second to minimum. Both produce "combinational" arcs, so a pin pair can
        /// receive two timing groups.
        /// </summary>
        private void PropagationDelays()
        {
            CyStaNodeSet ns = new CyStaNodeSet(m_graph, m_report.SourcePi, m_report.SinkPo, false);
            ns.NodeSet.And(m_report.SetAllExceptOe);
            List<CyStaPath> pathList = new List<CyStaPath>();
            m_report.FetchSimple(ns.NodeSet, ns.Source, ns.Sink, false, false, pathList);
            AddCombinationalArcs(pathList, CyConsolidationType.MAX);

            pathList.Clear();
            m_report.FetchSimple(ns.NodeSet, ns.Source, ns.Sink, false, true, pathList);
            AddCombinationalArcs(pathList, CyConsolidationType.MIN);
        }

        /// <summary>
        /// Paths are keyed by first and last node, and inversion is always false here. The arc is
        /// placed on the sink pin with the source as related pin.
        /// </summary>
        private void AddCombinationalArcs(IEnumerable<CyStaPath> pathList, CyConsolidationType consolidationType)
        {
            Dictionary<CyConsolidationKey, double> paths = ConsolidatePathValues<CyStaPath>(pathList, consolidationType,
                GetLastNode, (p) => p.ArrivalTime, (p) => false);
            foreach (var pair in paths)
            {
                CyGraphNode<CyStaNode, CyStaEdge> source = pair.Key.Source;
                CyGraphNode<CyStaNode, CyStaEdge> sink = pair.Key.Sink;
                double delay = pair.Value;
                AddArc("combinational", null, sink.Id, source.Id, delay);
            }
        }

        /// <summary>
        /// Reduces paths to one value per key. MIN starts from Int32.MaxValue and MAX from 0. Each
        /// value is clamped to at least 0 before combining. Example, MAX over arrivals 3.1, 2.5 and
        /// -0.4 gives 3.1; MIN over the same gives 0, because -0.4 is clamped first. Each path is
        /// cast to TPath, so a list holding another path type throws InvalidCastException.
        /// </summary>
        public static Dictionary<CyConsolidationKey, double> ConsolidatePathValues<TPath>(IEnumerable<CyStaPath> pathList, CyConsolidationType consolidationType,
            Func<TPath, CyGraphNode<CyStaNode, CyStaEdge>> getSink, Func<TPath, double> getPathVal, Func<TPath, bool> getInverted)
            where TPath : CyStaPath
        {
            Dictionary<CyConsolidationKey, double> ret = new Dictionary<CyConsolidationKey, double>();
            foreach (CyStaPath p in pathList)
            {
                TPath path = (TPath)p;
                CyGraphNode<CyStaNode, CyStaEdge> n1 = path.NodeList[0].StaNode;
                CyGraphNode<CyStaNode, CyStaEdge> n2 = getSink(path);
                bool inverted = getInverted(path);
                // Paths that start and end at the same node produce no key and no arc.
                if (n1 == n2) // Special case clock and data don't share the same node
                    continue;
                CyConsolidationKey ce = new CyConsolidationKey(n1, n2, inverted);
                if (!ret.ContainsKey(ce))
                {
                    ret[ce] = consolidationType == CyConsolidationType.MIN ? Int32.MaxValue : 0;
                }
                double pathVal = Math.Max(0, getPathVal(path));
                double nval = consolidationType == CyConsolidationType.MIN ?
                    Math.Min(ret[ce], pathVal) : Math.Max(ret[ce], pathVal);
                ret[ce] = nval;
            }
            return ret;
        }

        /// <summary>
        /// The end node of the path, used as the key's sink for combinational and clock-to-output
        /// arcs.
        /// </summary>
        public static CyGraphNode<CyStaNode, CyStaEdge> GetLastNode(CyStaPath path)
        {
            return path.NodeList[path.NodeList.Count - 1].StaNode;
        }

        /// <summary>
        /// Clock-to-output paths run from PI sources to the TCO sinks. Key.Source is the path's
        /// first node (the clock) and Key.Sink its last. The arc type is chosen by the source
        /// clock's inversion flag, e.g. inverted gives "falling_edge".
        /// </summary>
        private void ClockToOutput()
        {
            CyStaNodeSet ns = new CyStaNodeSet(m_graph, m_report.SourcePi, m_report.SinkTco, true);
            ns.NodeSet.And(m_report.SetAllExceptOe);
            List<CyStaPath> pathList = new List<CyStaPath>();
            // This fetch is given SetAllExceptOe directly rather than the intersected ns.NodeSet.
            m_report.FetchTCO(m_report.SetAllExceptOe, ns.Source, ns.Sink, false, pathList);
            Dictionary<CyConsolidationKey, double> risingPath = ConsolidatePathValues<CyStaPathTco>(pathList, CyConsolidationType.MAX,
                GetLastNode, (p) => p.ArrivalTime, (p) => p.IsSourceClockInverted);
            foreach (var pair in risingPath)
            {
                CyGraphNode<CyStaNode, CyStaEdge> clock = pair.Key.Source;
                CyGraphNode<CyStaNode, CyStaEdge> sink = pair.Key.Sink;
                bool clockInverted = pair.Key.ClockInverted;
                double delay = pair.Value;
                AddArc(clockInverted ? "falling_edge" : "rising_edge", null, sink.Id, clock.Id, delay);
            }

            // The second fetch, with its flag set to true, is reduced to minimum values but
            // produces the same arc types, so a clock/output pair can get both a maximum and a
            // minimum group.
            pathList.Clear();
            m_report.FetchTCO(m_report.SetAllExceptOe, ns.Source, ns.Sink, true, pathList);
            Dictionary<CyConsolidationKey, double> fallingPath = ConsolidatePathValues<CyStaPathTco>(pathList, CyConsolidationType.MIN,
                GetLastNode, (p) => p.ArrivalTime, (p) => p.IsSourceClockInverted);
            foreach (var pair in fallingPath)
            {
                CyGraphNode<CyStaNode, CyStaEdge> clock = pair.Key.Source;
                CyGraphNode<CyStaNode, CyStaEdge> sink = pair.Key.Sink;
                bool clockInverted = pair.Key.ClockInverted;
                double delay = pair.Value;
                AddArc(clockInverted ? "falling_edge" : "rising_edge", null, sink.Id, clock.Id, delay);
            }
        }

        /// <summary>
        /// Setup and hold paths end at register data inputs. The key's sink is the path's
        /// SinkClock, so Key.Source is the starting pin and Key.Sink the sink clock. AddArc then
        /// attaches the group to the starting pin, with the clock as related pin.
        /// </summary>
        private void SetupAndHold()
        {
            CyStaNodeSet ns = new CyStaNodeSet(m_graph, m_report.SourcePi, m_report.SinkRegD, false);
            ns.NodeSet.And(m_report.SetAllExceptOe);
            IEnumerable<CyStaPath> pathList = m_report.FetchTSU(ns.NodeSet, ns.Source, ns.Sink, false);
            Dictionary<CyConsolidationKey, double> risingPath = ConsolidatePathValues<CyStaPathTsu>(pathList, CyConsolidationType.MAX,
                (p) => p.SinkClock, (p) => p.ArrivalTime, (p) => p.IsSinkClockInverted);
            foreach (var pair in risingPath)
            {
                CyGraphNode<CyStaNode, CyStaEdge> clock = pair.Key.Source;
                CyGraphNode<CyStaNode, CyStaEdge> pin = pair.Key.Sink;
                bool clockInverted = pair.Key.ClockInverted;
                double setup = pair.Value;
                // An arc is skipped only when both ends are in AllClocks; a clock-to-clock pair
                // gives no setup or hold group.
                if (!m_report.AllClocks.Contains(clock) || !m_report.AllClocks.Contains(pin))
                {
                    AddArc(clockInverted ? "setup_falling" : "setup_rising", null, clock.Id, pin.Id, setup);
                }
            }

            // Hold uses the negated arrival time, then the clamp and MIN. Example, arrivals 0.8
            // and -1.2 give -0.8 and 1.2, clamped to 0 and 1.2, so the hold value is 0.
            pathList = m_report.FetchTSU(ns.NodeSet, ns.Source, ns.Sink, true);
            {
                Dictionary<CyConsolidationKey, double> fallingPath = ConsolidatePathValues<CyStaPathTsu>(pathList, CyConsolidationType.MIN,
                    (p) => p.SinkClock, (p) => -p.ArrivalTime, (p) => p.IsSinkClockInverted);
                foreach (var pair in fallingPath)
                {
                    CyGraphNode<CyStaNode, CyStaEdge> clock = pair.Key.Source;
                    CyGraphNode<CyStaNode, CyStaEdge> pin = pair.Key.Sink;
                    bool clockInverted = pair.Key.ClockInverted;
                    double hold = pair.Value;
                    if (!m_report.AllClocks.Contains(clock) || !m_report.AllClocks.Contains(pin))
                    {
                        AddArc(clockInverted ? "hold_falling" : "hold_rising", null, clock.Id, pin.Id, hold);
                    }
                }
            }
        }

        /// <summary>
        /// Same structure as setup and hold, but the paths end at register reset sinks and use
        /// FetchRecoveryOrRemoval. Unlike setup and hold, no AllClocks filter is applied.
        /// </summary>
        private void RecoveryAndRemoval()
        {
            CyStaNodeSet ns = new CyStaNodeSet(m_graph, m_report.SourcePi, m_report.SinkRst, false);
            ns.NodeSet.And(m_report.SetAllExceptOe);
            List<CyStaPath> pathList = new List<CyStaPath>();
            m_report.FetchRecoveryOrRemoval(ns.NodeSet, ns.Source, ns.Sink, false, pathList);
            Dictionary<CyConsolidationKey, double> risingPath = ConsolidatePathValues<CyStaPathTsu>(pathList, CyConsolidationType.MAX,
                (p) => p.SinkClock, (p) => p.ArrivalTime, (p) => p.IsSinkClockInverted);
            foreach (var pair in risingPath)
            {
                CyGraphNode<CyStaNode, CyStaEdge> clock = pair.Key.Source;
                CyGraphNode<CyStaNode, CyStaEdge> pin = pair.Key.Sink;
                bool clockInverted = pair.Key.ClockInverted;
                double recovery = pair.Value;
                AddArc(clockInverted ? "recovery_falling" : "recovery_rising", null, clock.Id, pin.Id, recovery);
            }

            pathList.Clear();
            m_report.FetchRecoveryOrRemoval(ns.NodeSet, ns.Source, ns.Sink, true, pathList);
            {
                // Removal, like hold, negates arrival times before the clamp and MIN, so only
                // arrivals at or below zero give a nonzero value.
                Dictionary<CyConsolidationKey, double> fallingPath = ConsolidatePathValues<CyStaPathTsu>(pathList, CyConsolidationType.MIN,
                    (p) => p.SinkClock, (p) => -p.ArrivalTime, (p) => p.IsSinkClockInverted);
                foreach (var pair in fallingPath)
                {
                    CyGraphNode<CyStaNode, CyStaEdge> clock = pair.Key.Source;
                    CyGraphNode<CyStaNode, CyStaEdge> pin = pair.Key.Sink;
                    bool clockInverted = pair.Key.ClockInverted;
                    double removal = pair.Value;
                    AddArc(clockInverted ? "removal_falling" : "removal_rising", null, clock.Id, pin.Id, removal);
                }
            }
        }

        /// <summary>
        /// The new PI node takes the input's Extension, which also becomes the pin name. It feeds
        /// the original input over a zero-delay edge, so path timings are unchanged while every
        /// input path starts at a node this model owns. The returned pair is keyed by the new
        /// node's Id.
        /// </summary>
        private KeyValuePair<int, CyStaLibPin> CreateInputNode(CyGraphNode<CyStaNode, CyStaEdge> input, out CyGraphNode<CyStaNode, CyStaEdge> piNode)
        {
            piNode = m_graph.CreateNode();
            piNode.Data.Extension = input.Data.Extension;
            piNode.Data.Kind = CyStaNodeKind.PI;
            m_graph.CreateEdge(piNode, input, 0);
            CyStaLibPin libPin = new CyStaLibPin(piNode.Data.Extension, CyDirection.IN);
            m_libCell.AddChild(libPin);
            return new KeyValuePair<int, CyStaLibPin>(piNode.Id, libPin);
        }

        /// <summary>
        /// Mirror of CreateInputNode. The zero-delay edge runs from the original output into the
        /// new PO node, so output paths end at a node this model owns.
        /// </summary>
        private KeyValuePair<int, CyStaLibPin> CreateOutputNode(CyGraphNode<CyStaNode, CyStaEdge> output)
        {
            CyGraphNode<CyStaNode, CyStaEdge> poNode = m_graph.CreateNode();
            poNode.Data.Extension = output.Data.Extension;
            poNode.Data.Kind = CyStaNodeKind.PO;
            m_graph.CreateEdge(output, poNode, 0);
            CyStaLibPin libPin = new CyStaLibPin(poNode.Data.Extension, CyDirection.OUT);
            m_libCell.AddChild(libPin);
            return new KeyValuePair<int, CyStaLibPin>(poNode.Id, libPin);
        }

        /// <summary>
        /// Both ids must belong to created PI/PO nodes. Otherwise no timing group is added and an
        /// internal warning reports both ids, the pin names found (or "null") and the graph nodes'
        /// full names. The single value is used for both rise and fall.
        /// </summary>
        private void AddArc(string type, string sense, int pinId, int relatedPinId, double value)
        {
            CyStaLibPin pin = null;
            CyStaLibPin relatedPin = null;
            // Each id is tried in inputs first and then outputs, so an arc may sit on an input
            // pin, as setup arcs do.
            if ((m_inputs.TryGetValue(pinId, out pin) || m_outputs.TryGetValue(pinId, out pin))
                && (m_inputs.TryGetValue(relatedPinId, out relatedPin) || m_outputs.TryGetValue(relatedPinId, out relatedPin)))
            {
                pin.AddChild(new CyStaLibTiming(type, sense, value, value, relatedPin));
            }
            else
            {
                CyApp theApp = CyApp.GetCurrentApp();
                sta.InternalWarning(EvreRen.DsFitMsgMgr, theApp.ExecutableName,
                    String.Format(cystares.ErrorAddingArc, relatedPinId, relatedPin != null ? relatedPin.Name : "null",
                        m_graph.Nodes[relatedPinId].Data.FullName, pinId, pin != null ? pin.Name : "null", m_graph.Nodes[pinId].Data.FullName, type));
            }
        }
    }
}
