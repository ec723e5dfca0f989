/*
 * Models one parsed Verilog user-defined primitive (its ports, wires, regs and truth table) and
 * answers timing questions about how its inputs drive its single output. Truth-table rows hold
 * either level inputs or edge pairs. On first use, any '?' entries are lazily expanded into
 * separate 0 and 1 rows. FindMatchingRows filters those expanded rows by inputs constrained to
 * constants, and both GetImpactMap and PropagateConstraints build their results from those
 * matching rows. OrderPorts must run before GetImpactMap or GetEdgeType, because it fills the
 * cached output and input names they index by. The remaining types render rows, signal
 * declarations and module instances as Verilog-like text.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Globalization;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    #region Verilog UDP
    /// <summary>
    /// Ports, Wires, Registers and TruthTable start empty and are filled by the caller or by Merge.
    /// The truth-table columns are matched to input ports purely by position.
    /// </summary>
    public class CyVerilogUDP
    {
        public string Name { get; set; }

        public List<CyVerilogPort> Ports { get; private set; }
        public List<CyVerilogWire> Wires { get; private set; }
        public List<CyVerilogReg> Registers { get; private set; }

        /// <summary>
        /// Rows as written, which may still contain '?' entries. GetEdgeType reads these unexpanded
        /// rows, while the impact and constraint queries read the expanded copy.
        /// </summary>
        public List<CyVerilogTableRow> TruthTable { get; private set; }

        public CyVerilogUDP()
        {
            Ports = new List<CyVerilogPort>();
            Wires = new List<CyVerilogWire>();
            Registers = new List<CyVerilogReg>();
            TruthTable = new List<CyVerilogTableRow>();
            // The expansion runs once, on the first FindMatchingRows call. Rows added to
            // TruthTable after that point are not seen by GetImpactMap or PropagateConstraints.
            m_expandedTruthTable = new Lazy<List<CyVerilogTableRow>>(ExpandTruthTable);
        }

        /// <summary>
        /// Appends the other primitive's collections after this one's without removing duplicates.
        /// Ports with the same name will later make ToDictionary throw in OrderPorts or GetPort.
        /// </summary>
        internal void Merge(CyVerilogUDP other)
        {
            Ports.AddRange(other.Ports);
            Wires.AddRange(other.Wires);
            Registers.AddRange(other.Registers);
            TruthTable.AddRange(other.TruthTable);
        }

        /// <summary>
        /// Rebuilds Ports in the given order. Any port missing from the order list is dropped, and
        /// a name with no matching port throws. It then caches the first output port and every
        /// input name in that order, and GetImpactMap and GetEdgeType rely on that cache.
        /// </summary>
        internal void OrderPorts(IList<string> order)
        {
            var portDict = Ports.ToDictionary(p => p.Name);
            Ports = order.Select(name => portDict[name]).ToList();
            // First throws if the reordered ports contain no output.
            m_outputName = Ports.First(p => p.Direction == CyDirection.OUT).Name;
            // The index of a name in this array is taken as its truth-table column, so the order
            // passed in must follow the table's columns.
            m_inputName = Ports.Where(p => p.Direction == CyDirection.IN).Select(p => p.Name).ToArray();
        }

        /// <summary>
        /// Looks up a port either by its position or by its name, and returns null when neither
        /// matches.
        /// </summary>
        public CyVerilogPort GetPort(string name)
        {
            if (m_portsByName == null)
            {
                // The name map is built once from the ports present at the first call. Since
                // OrderPorts only reorders or drops ports, lookups by name of the remaining ports
                // still resolve.
                m_portsByName = Ports.ToDictionary(p => p.Name);
            }

            CyVerilogPort port;
            int id;

            // A purely numeric name is treated as a position; for example "2" returns Ports[2]. An
            // out-of-range number such as "9" on a three-port primitive falls through to a lookup
            // by name.
            if (int.TryParse(name, out id) && id >= 0 && id < Ports.Count)
            {
                port = Ports[id];
            }
            else
            {
                m_portsByName.TryGetValue(name, out port);
            }

            return port;
        }
        #region Truth Table Processing

        /// <summary>
        /// Built lazily by GetPort.
        /// </summary>
        Dictionary<string, CyVerilogPort> m_portsByName;
        readonly Lazy<List<CyVerilogTableRow>> m_expandedTruthTable;
        /// <summary>
        /// Set by OrderPorts; these stay null until it runs.
        /// </summary>
        string m_outputName;
        string[] m_inputName;

        /// <summary>
        /// Produces one row for each combination of expanded inputs. Sequential rows keep their
        /// current-state entry unexpanded.
        /// </summary>
        private List<CyVerilogTableRow> ExpandTruthTable()
        {
            var result = new List<CyVerilogTableRow>();

            foreach (var row in TruthTable)
            {
                var sequentialRow = row as CyVerilogTableRowSequential;

                if (sequentialRow != null)
                {
                    result.AddRange(ExpandRow(row.Inputs, row.Output, sequentialRow.CurrentState));
                }
                else
                {
                    result.AddRange(ExpandRow(row.Inputs, row.Output));
                }
            }

            return result;
        }

        /// <summary>
        /// Recurses over column positions starting at curInputId. When a column expands, each
        /// alternative is written into a fresh copy of the inputs and the recursion continues on
        /// the next column. For example, "? 1 ?" becomes the four rows 0 1 0, 0 1 1, 1 1 0 and 1 1
        /// 1. A row with nothing to expand comes back as a single row that reuses the original
        /// inputs list.
        /// </summary>
        private IEnumerable<CyVerilogTableRow> ExpandRow(IList<ICyVerilogTableInput> inputs, CyVerilogTableOutputValue output, ICyVerilogTableInput currentState = null, int curInputId = 0)
        {
            var inputVal = inputs[curInputId];
            var expInputs = ExpandTableInput(inputVal);

            if (expInputs != null)
            {
                var results = new List<CyVerilogTableRow>();

                foreach (var inp in expInputs)
                {
                    // Each alternative gets its own array, so rows produced by the same expansion
                    // never share input storage.
                    var mod = new ICyVerilogTableInput[inputs.Count];
                    inputs.CopyTo(mod, 0);

                    mod[curInputId] = inp;

                    if (curInputId + 1 == inputs.Count)
                    {
                        if (currentState != null)
                        {
                            results.Add(new CyVerilogTableRowSequential(mod, currentState, output));
                        }
                        else
                        {
                            results.Add(new CyVerilogTableRow(mod, output));
                        }
                    }
                    else
                    {
                        results.AddRange(ExpandRow(mod, output, currentState, curInputId + 1));
                    }
                }

                return results;
            }
            else if (curInputId + 1 == inputs.Count)
            {
                if (currentState != null)
                {
                    return new[] { new CyVerilogTableRowSequential(inputs, currentState, output) };
                }
                else
                {
                    return new[] { new CyVerilogTableRow(inputs, output) };
                }
            }
            else
            {
                return ExpandRow(inputs, output, currentState, curInputId + 1);
            }
        }

        /// <summary>
        /// Returns the alternatives for one table entry, or null when the entry needs no expansion.
        /// For an edge, each side is expanded separately and the results are combined as a cross
        /// product: "(?1)" gives (01) and (11), and "(??)" gives four edges.
        /// </summary>
        private IEnumerable<ICyVerilogTableInput> ExpandTableInput(ICyVerilogTableInput input)
        {
            var pain = input as CyVerilogTableInput;
            var sainput = input as CyVerilogTableSequentialInput;

            if (pain != null)
            {
                var list = ExpandInputValue(pain.Value);

                return list == null
                    ? (IEnumerable<ICyVerilogTableInput>)null
                    : list.Select(inp => new CyVerilogTableInput(inp));
            }
            else if (sainput != null)
            {
                var edge1 = ExpandInputValue(sainput.Edge.Item1);
                var edge2 = ExpandInputValue(sainput.Edge.Item2);

                if (edge1 == null && edge2 == null)
                {
                    return null;
                }
                else
                {
                    // A side that did not expand is kept as its single original value, so the
                    // cross product still covers it.
                    edge1 = edge1 ?? new[] { sainput.Edge.Item1 };
                    edge2 = edge2 ?? new[] { sainput.Edge.Item2 };

                    var results = new List<ICyVerilogTableInput>();

                    foreach (var e1 in edge1)
                    {
                        foreach (var e2 in edge2)
                        {
                            var si = new CyVerilogTableSequentialInput(e1, e2);
                            results.Add(si);
                        }
                    }

                    return results;
                }
            }

            return null;
        }

        /// <summary>
        /// Only ANY ('?') expands, to ZERO and ONE. DONTCARE ('x') and every other value stay as
        /// written.
        /// </summary>
        private IEnumerable<CyVerilogTableInputValues> ExpandInputValue(CyVerilogTableInputValues val)
        {
            switch (val)
            {
                case CyVerilogTableInputValues.ANY:
                    return new[] { CyVerilogTableInputValues.ZERO, CyVerilogTableInputValues.ONE};
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a map from output name to a map from each influencing input to its relation. If
        /// any matching row is sequential, every input gets its edge type from GetEdgeType instead.
        /// For level logic, an input counts as influencing when, for some fixed output and fixed
        /// values of the other inputs, it appears with only one value. Inputs fixed to a constant
        /// never count. The result is empty when no input is influencing.
        /// </summary>
        public Dictionary<string, Dictionary<string, CyVerilogIORelation>> GetImpactMap(IDictionary<string, ICyVerilogExpr> constrainedInputs)
        {
            var inputPortNames = Ports.Where(p => p.Direction == CyDirection.IN)
                .Select(p => p.Name).ToList();
            var matchingRows = FindMatchingRows(inputPortNames, constrainedInputs);

            var truthTableValues = new Dictionary<string, Dictionary<CyVerilogTruthTableValueSet, HashSet<CyVerilogTableInputValues>>>();
            var result = new Dictionary<string, Dictionary<string, CyVerilogIORelation>>();

            foreach (CyVerilogTableRow row in matchingRows)
            {
                if (row is CyVerilogTableRowSequential)
                {
                    // Any results built so far are discarded, because a sequential primitive is
                    // described by edge types alone.
                    result.Clear();
                    result[m_outputName] = m_inputName.ToDictionary(inPort => inPort, inPort => GetEdgeType(inPort));
                    return result;
                }
                else
                {
                    for (int inp = 0; inp < row.Inputs.Count; inp++)
                    {
                        var vt = (CyVerilogTableInput)row.Inputs[inp];
                        var restOfVals = new CyVerilogTableInputValues[row.Inputs.Count - 1];

                        int idx = 0;

                        for (int k = 0; k < row.Inputs.Count; k++)
                        {
                            if (k != inp)
                            {
                                var restVt = (CyVerilogTableInput)row.Inputs[k];
                                restOfVals[idx] = restVt.Value;
                                idx++;
                            }
                        }

                        // The key groups rows by their output together with every other input's
                        // value. The set stored under the key collects the values this input takes
                        // within that group.
                        var key = new CyVerilogTruthTableValueSet(row.Output, restOfVals);

                        truthTableValues
                            .GetOrCreateEntry(m_inputName[inp])
                            .AddToList(key, vt.Value);
                    }
                }
            }

            var ambiguousInputs = new List<string>();

            foreach (var kv in truthTableValues)
            {
                var portName = kv.Key;

                ICyVerilogExpr constr;
                // A constraint counts only when it unpacks to a constant; for any other expression
                // the input is judged from the table.
                bool constrained = constrainedInputs.TryGetValue(portName, out constr) && CyVerilogExprConcat.TryUnpackSingleConcat(constr) is CyVerilogExprConst;

                if (!constrained)
                {
                    constrained = true;
                    foreach (var kv1 in kv.Value)
                    {
                        var tableVals = kv1.Value;

                        // In some group, this input appears with just one value, so its value
                        // decides the output there. Take AND with b fixed to 1: the groups for a
                        // are (out 0, b=1)→{0} and (out 1, b=1)→{1}, so a is influencing.
                        if (tableVals.Count < 2)
                        {
                            constrained = false;
                            break;
                        }
                    }
                }

                if (!constrained)
                {
                    ambiguousInputs.Add(portName);
                }
            }

            CyVerilogIORelation edges = CyVerilogIORelation.UNKNOWN;

            // The sense of the input can be read from a single row only when exactly one input is
            // influencing. With two or more influencing inputs, each of them stays UNKNOWN.
            if (ambiguousInputs.Count == 1)
            {
                int idx = Array.IndexOf(m_inputName, ambiguousInputs[0]);
                var inVal = ((CyVerilogTableInput)matchingRows[0].Inputs[idx]).Value;
                var outVal = matchingRows[0].Output;
                // The sense comes from the first matching row alone. In the AND example, the first
                // row is a=0→0, which gives POSITIVE_UNATE; the same check on an inverter gives
                // NEGATIVE_UNATE.
                bool negUnate = ((inVal == CyVerilogTableInputValues.ZERO && outVal == CyVerilogTableOutputValue.ONE)
                    || (inVal == CyVerilogTableInputValues.ONE && outVal == CyVerilogTableOutputValue.ZERO));

                edges = negUnate ? CyVerilogIORelation.NEGATIVE_UNATE : CyVerilogIORelation.POSITIVE_UNATE;
            }

            foreach (var id in ambiguousInputs)
            {
                result.GetOrCreateEntry(m_outputName)[id] = edges;
            }

            return result;
        }

        /// <summary>
        /// Scans the unexpanded table for literal (01) and (10) edges on this input, ignoring rows
        /// whose output is 'x' or '-'. Rising edges alone give RISING_EDGE, falling edges alone
        /// give FALLING_EDGE, and both give NONUNATE. A name that is not an input, or that has no
        /// such edges, gives UNKNOWN. Edges written with '?' are not expanded here, so they never
        /// count.
        /// </summary>
        public CyVerilogIORelation GetEdgeType(string inPort)
        {
            int i = Array.IndexOf(m_inputName, inPort);
            CyVerilogIORelation ret = CyVerilogIORelation.UNKNOWN;

            if (i < 0)
            {
                return ret;
            }

            foreach (var row in TruthTable)
            {
                // A level entry in this column, such as in a row of a sequential table, yields
                // null and the row is skipped.
                var input = row.Inputs[i] as CyVerilogTableSequentialInput;
                
                if (input != null && row.Output != CyVerilogTableOutputValue.UNKNOWN &&
                    row.Output != CyVerilogTableOutputValue.UNCHANGED)
                {
                    if (input.Edge.Item1 == CyVerilogTableInputValues.ZERO && input.Edge.Item2 == CyVerilogTableInputValues.ONE)
                    {
                        // Once the result is NONUNATE, it stays NONUNATE whatever rows follow.
                        ret = (ret == CyVerilogIORelation.FALLING_EDGE || ret == CyVerilogIORelation.NONUNATE)
                            ? CyVerilogIORelation.NONUNATE
                            : CyVerilogIORelation.RISING_EDGE;
                        
                    }
                    else if (input.Edge.Item1 == CyVerilogTableInputValues.ONE && input.Edge.Item2 == CyVerilogTableInputValues.ZERO)
                    {
                        ret = (ret == CyVerilogIORelation.RISING_EDGE || ret == CyVerilogIORelation.NONUNATE)
                            ? CyVerilogIORelation.NONUNATE
                            : CyVerilogIORelation.FALLING_EDGE;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the output port mapped to a constant when every row matching the constant inputs
        /// has the same output. For example, AND with a fixed to 0 leaves rows 0 0→0 and 0 1→0, so
        /// the output becomes false. In every other case the dictionary is empty.
        /// </summary>
        public Dictionary<string, ICyVerilogExpr> PropagateConstraints(IDictionary<string, ICyVerilogExpr> constrainedInputs)
        {
            var result = new Dictionary<string, ICyVerilogExpr>();

            var inputPortNames = Ports.Where(p => p.Direction == CyDirection.IN)
                .Select(p => p.Name).ToList();
            var matchingRows = FindMatchingRows(inputPortNames, constrainedInputs);
            var outputPort = Ports.Find(p => p.Direction == CyDirection.OUT);

            if (matchingRows.Count > 0)
            {
                bool allMatch = true;
                var firstOutput = matchingRows[0].Output;

                // A constant comes out only when the first output is ONE or the enum member whose
                // value is 0, and every other matching row agrees with it. Rows with 'x' or '-' as
                // their first output give no result.
                if (firstOutput == CyVerilogTableOutputValue.ONE || firstOutput == 0)
                {
                    for (int i = 1; i < matchingRows.Count && allMatch != false; i++)
                    {
                        if (matchingRows[i].Output != firstOutput)
                        {
                            allMatch = false;
                        }
                    }

                    if (allMatch)
                    {
                        // The constant is true only for ONE, and false for the zero-valued output.
                        bool newVal = (firstOutput == CyVerilogTableOutputValue.ONE);
                        result[outputPort.Name] = CyVerilogExprConst.Create(newVal);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Serves as a dictionary key by value: two sets are equal when their outputs match and
        /// their input values match element by element in order. Equal sets give the same hash
        /// because both methods read the same fields.
        /// </summary>
        class CyVerilogTruthTableValueSet
        {
            readonly IList<CyVerilogTableInputValues> m_inputs;
            readonly CyVerilogTableOutputValue m_output;

            public CyVerilogTruthTableValueSet(CyVerilogTableOutputValue outputVal, IList<CyVerilogTableInputValues> inputs)
            {
                m_output = outputVal;
                // The list is kept by reference; GetImpactMap passes a new array for each key.
                m_inputs = inputs;
            }

            public override bool Equals(object obj)
            {
                var other = obj as CyVerilogTruthTableValueSet;

                if (other == null || m_output != other.m_output ||
                    m_inputs.Count != other.m_inputs.Count)
                {
                    return false;
                }

                for (int i = 0; i < m_inputs.Count; i++)
                {
                    if (m_inputs[i] != other.m_inputs[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            public override int GetHashCode()
            {
                int ret = m_output.GetHashCode();

                for (int i = 0; i < m_inputs.Count; i++)
                {
                    ret ^= (i * m_inputs[i].GetHashCode());
                }

                return ret;
            }

            public override string ToString()
            {
                string inPart = string.Join(" :", m_inputs.Select(i => CyVerilogTableInput.ToSymbol(i)));

                return string.Format("{0} : {1}", inPart, m_output);
            }
        }

        /// <summary>
        /// Keeps each expanded row in which every level input tied to a constant-constrained port
        /// equals that constant. Edge entries and inputs without a constant constraint always
        /// match. For example, with a constrained to 1, row 0 1 is dropped and row 1 0 is kept. A
        /// constrained 'x' entry never equals the constant, so that row is dropped.
        /// </summary>
        private List<CyVerilogTableRow> FindMatchingRows(List<string> inputPorts, IDictionary<string, ICyVerilogExpr> constrainedInputs)
        {
            var result = new List<CyVerilogTableRow>();

            foreach (var row in m_expandedTruthTable.Value)
            {
                bool rowMatches = true;

                for (int i = 0; i < row.Inputs.Count; i++)
                {
                    var truthTableInput = row.Inputs[i] as CyVerilogTableInput;

                    if (truthTableInput != null)
                    {
                        // Port names are matched to columns by position, which assumes one column
                        // per input port, in the same order.
                        string portName = inputPorts[i];
                        ICyVerilogExpr constraint;

                        if (constrainedInputs.TryGetValue(portName, out constraint))
                        {
                            var concat = CyVerilogExprConcat.TryUnpackSingleConcat(constraint) as CyVerilogExprConst;

                            if (concat != null)
                            {
                                // Any constant value other than 1 is treated as ZERO.
                                var constrainedVal = concat.IntValue == 1
                                    ? CyVerilogTableInputValues.ONE
                                    : CyVerilogTableInputValues.ZERO;

                                if (constrainedVal != truthTableInput.Value)
                                {
                                    rowMatches = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (rowMatches)
                {
                    result.Add(row);
                }
            }

            return result;
        }

        #endregion

        public override string ToString()
        {
            return "primitive " + Name + ";";
        }
    }
    #endregion

    #region Verilog UDP Input

    /// <summary>
    /// A level entry in a truth table; it compares equal to another entry with the same value.
    /// </summary>
    public class CyVerilogTableInput : ICyVerilogTableInput
    {
        public readonly CyVerilogTableInputValues Value;

        public CyVerilogTableInput(CyVerilogTableInputValues val)
        {
            Value = val;
        }

        public override bool Equals(object obj)
        {
            var other = obj as CyVerilogTableInput;
            return other != null && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return ToSymbol(Value);
        }

        /// <summary>
        /// Gives the Verilog table symbol for a value, and falls back to the enum name for values
        /// with no symbol.
        /// </summary>
        internal static string ToSymbol(CyVerilogTableInputValues val)
        {
            switch (val)
            {
                case CyVerilogTableInputValues.ZERO:
                    return "0";
                case CyVerilogTableInputValues.ONE:
                    return "1";
                case CyVerilogTableInputValues.DONTCARE:
                    return "x";
                case CyVerilogTableInputValues.ANY:
                    return "?";
                default:
                    return val.ToString();
            }
        }
    }

    /// <summary>
    /// An edge entry, stored as (from, to). ToString prints the two symbols with no parentheses, so
    /// a rising edge prints as "01".
    /// </summary>
    public class CyVerilogTableSequentialInput : ICyVerilogTableInput
    {
        public readonly Tuple<CyVerilogTableInputValues, CyVerilogTableInputValues> Edge;

        public CyVerilogTableSequentialInput(CyVerilogTableInputValues val0, CyVerilogTableInputValues val1)
        {
            Edge = Tuple.Create(val0, val1);
        }

        public override bool Equals(object obj)
        {
            var other = obj as CyVerilogTableSequentialInput;
            return other != null && Edge.Item1 == other.Edge.Item1 && Edge.Item2 == other.Edge.Item2;
        }

        public override int GetHashCode()
        {
            // XOR gives the same hash to (01) and (10). Equals still tells them apart.
            return Edge.Item1.GetHashCode() ^ Edge.Item2.GetHashCode();
        }

        public override string ToString()
        {
            return CyVerilogTableInput.ToSymbol(Edge.Item1) + CyVerilogTableInput.ToSymbol(Edge.Item2);
        }
    }

    /// <summary>
    /// Inputs holds the list reference it was given, and Output is the value the row drives.
    /// </summary>
    public class CyVerilogTableRow
    {
        public readonly IList<ICyVerilogTableInput> Inputs;
        public readonly CyVerilogTableOutputValue Output;

        public CyVerilogTableRow(IList<ICyVerilogTableInput> inputs,
            CyVerilogTableOutputValue output)
        {
            Inputs = inputs;
            Output = output;
        }

        public override string ToString()
        {
            var outString = OutputToString(Output);
            return String.Join(" ", Inputs) + " : " + outString;
        }

        /// <summary>
        /// Renders 'x' for an unknown output and '-' for an unchanged one, the symbol Verilog uses
        /// for "no change" in sequential tables.
        /// </summary>
        internal static string OutputToString(CyVerilogTableOutputValue output)
        {
            switch (output)
            {
                case CyVerilogTableOutputValue.ZERO:
                    return "0";
                case CyVerilogTableOutputValue.ONE:
                    return "1";
                case CyVerilogTableOutputValue.UNKNOWN:
                    return "x";
                case CyVerilogTableOutputValue.UNCHANGED:
                    return "-";
                default:
                    return output.ToString();
            }
        }
    }

    /// <summary>
    /// A sequential row carries the current-state entry between the inputs and the next-state
    /// output, printed as "inputs : state : output".
    /// </summary>
    public class CyVerilogTableRowSequential : CyVerilogTableRow
    {
        public readonly ICyVerilogTableInput CurrentState;

        public CyVerilogTableRowSequential(IList<ICyVerilogTableInput> inputs, ICyVerilogTableInput currentState,
            CyVerilogTableOutputValue output)
            : base(inputs, output)
        {
            CurrentState = currentState;
        }

        public override string ToString()
        {
            return string.Format("{0} : {1} : {2}", string.Join(" ", Inputs), CurrentState, OutputToString(Output));
        }
    }
    #endregion

    #region Verilog Signals
    /// <summary>
    /// Name plus an optional (first, second) bit range, kept exactly as given.
    /// </summary>
    public abstract class CyVerilogSignal
    {
        public readonly string Name;
        public readonly Tuple<UInt32, UInt32> Range;

        protected CyVerilogSignal(string name, Tuple<UInt32, UInt32> range)
        {
            Name = name;
            Range = range;
        }

        /// <summary>
        /// A null range yields the bare name. An equal pair such as (3,3) gives "bus[3]", and (7,0)
        /// gives "bus[7:0]".
        /// </summary>
        public static string GenerateNameRange(string name, Tuple<UInt32, UInt32> range)
        {
            if (range == null)
            {
                return name;
            }

            if (range.Item1 == range.Item2)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", name, range.Item1);
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}[{1}:{2}]", name, range.Item1, range.Item2);
        }
    }

    [DebuggerDisplay("{Name}, {Direction}")]
    public class CyVerilogPort : CyVerilogSignal
    {
        public readonly CyDirection Direction;

        /// <summary>
        /// A null range is replaced by (0,0), which ToString then prints as a plain scalar
        /// declaration.
        /// </summary>
        public CyVerilogPort(string name, CyDirection dir, Tuple<UInt32, UInt32> range)
            : base(name, range ?? Tuple.Create(0u, 0u))
        {
            if (Range == null)
            {
                throw new ArgumentNullException("range");
            }

            Direction = dir;
        }

        public override string ToString()
        {
            string dir;

            switch (Direction)
            {
                case CyDirection.IN:
                    dir = "input";
                    break;
                case CyDirection.OUT:
                    dir = "output";
                    break;
                case CyDirection.INOUT:
                    dir = "inout";
                    break;
                default:
                    dir = "INVALID_DIRECTION";
                    break;
            }

            // Only the (0,0) range is left out, as in "input a;". Every other range is printed, as
            // in "output [3:0] y;".
            if (Range.Item1 == 0 && Range.Item2 == 0)
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "{0} {1};",
                    dir, Name);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "{0} [{1}:{2}] {3};",
                    dir, Range.Item1, Range.Item2, Name);
            }
        }
    }

    public class CyVerilogWire : CyVerilogSignal
    {
        /// <summary>
        /// A null range prints as a plain "wire name".
        /// </summary>
        public CyVerilogWire(string name, Tuple<UInt32, UInt32> range = null)
            : base(name, range)
        {

        }

        public override string ToString()
        {
            return "wire " + CyVerilogSignal.GenerateNameRange(Name, Range);
        }
    }

    public class CyVerilogReg : CyVerilogSignal
    {
        /// <summary>
        /// A null range prints as a plain "reg name".
        /// </summary>
        public CyVerilogReg(string name, Tuple<UInt32, UInt32> range = null)
            : base(name, range)
        {

        }

        public override string ToString()
        {
            return "reg " + CyVerilogSignal.GenerateNameRange(Name, Range);
        }
    }
    #endregion

    #region Module Instances

    /// <summary>
    /// Refers to an instance of another module by its name and keeps its port connections.
    /// </summary>
    public class CyVerilogModuleInst
    {
        public readonly string Module;

        public IList<CyVerilogPortConnection> Connections { get; private set; }

        public CyVerilogModuleInst(IList<CyVerilogPortConnection> connections, string module)
        {
            // The connections are copied, so later changes to the caller's list do not affect this
            // instance.
            Connections = connections.ToList();
            Module = module;
        }

        /// <summary>
        /// Returns a new instance with the same connections that points to another module. The
        /// original instance is left unchanged.
        /// </summary>
        public virtual CyVerilogModuleInst UpdateModule(string newModule)
        {
            return new CyVerilogModuleInst(Connections, newModule);
        }

        public override string ToString()
        {
            return "<anonymous>:" + Module;
        }
    }

    public class CyVerilogNamedModuleInst : CyVerilogModuleInst
    {
        public readonly String Name;

        public CyVerilogNamedModuleInst(String name, IList<CyVerilogPortConnection> connections, String module = null)
            : base(connections, module)
        {
            Name = name;
        }

        /// <summary>
        /// Overridden so that retargeting the module keeps the instance name.
        /// </summary>
        public override CyVerilogModuleInst UpdateModule(string newModule)
        {
            return new CyVerilogNamedModuleInst(Name, Connections, newModule);
        }

        public override string ToString()
        {
            // The base text is included, so an instance u1 of module AND2 prints as
            // "u1:<anonymous>:AND2".
            return string.Format("{0}:{1}", Name, base.ToString());
        }
    }
    #endregion
}
