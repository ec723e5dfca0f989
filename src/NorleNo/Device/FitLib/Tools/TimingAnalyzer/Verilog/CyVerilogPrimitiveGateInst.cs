/*
 * Models a primitive logic gate instance and simplifies it against known input values. Its first
 * connection is the output and the remaining connections are inputs. Callers pass a map from input
 * port name to expression, and any input whose expression unpacks to a constant is treated as
 * tied. GetImpactMap uses that map to report, for the output, how each still-free input affects
 * it: positive unate, negative unate or unknown. ConstrainInputs returns this instance, a smaller
 * gate of the same family, or a BUF driven by a constant. MUX, DFF and DFF_ERR get an empty impact
 * map and are returned unchanged.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog
{
    /// <summary>
    /// The debugger shows only the gate type for an instance.
    /// </summary>
    [DebuggerDisplay("{Gate}")]
    public class CyVerilogPrimitiveGateInst : CyVerilogModuleInst
    {
        /// <summary>
        /// The AND/OR family, the NOT/BUF/XOR family and the MUX/DFF kinds each take their own path
        /// through GetImpactMap and ConstrainInputs.
        /// </summary>
        public enum GateType 
        {
            AND,
            OR,
            NOT,
            XOR,
            NAND,
            NOR,
            XNOR,
            BUF,
            MUX,
            DFF,
            DFF_ERR
        }

        

        /// <summary>
        /// Fixed at construction; simplification builds a new instance rather than changing this
        /// one.
        /// </summary>
        public readonly GateType Gate;

        

        /// <summary>
        /// connections[0] must be the output and the rest the inputs, since every method here
        /// indexes them that way.
        /// </summary>
        public CyVerilogPrimitiveGateInst(
            GateType gateType,
            IList<CyVerilogPortConnection> connections)
            
            : base(connections, string.Empty)
        {
            Gate = gateType;
        }

        /// <summary>
        /// For example, 2 gives "gate_in_2".
        /// </summary>
        public static string MakeInputName(int inputNum)
        {
            return "gate_in_" + inputNum;
        }

        public static string MakeOutputName()
        {
            return "gate_output";
        }

        /// <summary>
        /// Returns output name, then input name, then relation. An empty map means no input is
        /// reported: the gate is a black box, or constants fix or absorb every input.
        /// </summary>
        public IDictionary<string, Dictionary<string, CyVerilogIORelation>> GetImpactMap(
            IDictionary<string, ICyVerilogExpr> constrainedExpr)
        {
            switch (Gate)
            {
                case GateType.AND:
                case GateType.OR:
                case GateType.NAND:
                case GateType.NOR:
                    return GetAndOrImpact(constrainedExpr);

                case GateType.NOT:
                case GateType.XOR:
                case GateType.XNOR:
                case GateType.BUF:
                    return GetNonConstantInputImpact(constrainedExpr);

                case GateType.MUX:
                case GateType.DFF:
                case GateType.DFF_ERR:
                    // Currently treated as black box
                    break;
            }

            return new Dictionary<string, Dictionary<string, CyVerilogIORelation>>();
        }

        /// <summary>
        /// The output is the first connection, so an instance with no connections fails here.
        /// </summary>
        private string GetOutputName()
        {
            return Connections[0].Port;
        }

        /// <summary>
        /// Walks the inputs once. A constant equal to forceValue (0 for AND/NAND, 1 for OR/NOR)
        /// fixes the output, so the list is cleared and no input is reported. A constant of the
        /// other value is skipped, and every other input is kept. Example: AND(a, 1, c) keeps a and
        /// c, while AND(a, 0, c) keeps none.
        /// </summary>
        private IDictionary<string, Dictionary<string, CyVerilogIORelation>> GetAndOrImpact(IDictionary<string, ICyVerilogExpr> constrainedExpr)
        {
            var impactMap = new Dictionary<string, Dictionary<string, CyVerilogIORelation>>();
            int forceValue;
            bool forcedOutput, allSameInverts;
            GetAndOrParams(out forceValue, out forcedOutput, out allSameInverts);

            string outputName = GetOutputName();
            List<string> nonClampedList = new List<string>();

            for (int i = 1; i < Connections.Count; i++)
            {
                ICyVerilogExpr expr;
                if (constrainedExpr.TryGetValue(Connections[i].Port, out expr))
                {
                    CyVerilogExprConst constExpr;
                    // TryUnpackSingleConcat strips one-bit concatenations such as {1'b0}, so they
                    // still count as constants.
                    if ((constExpr = CyVerilogExprConcat.TryUnpackSingleConcat(expr) as CyVerilogExprConst) != null)
                    {
                        if (constExpr.Value.Value == forceValue)
                        {
                            nonClampedList.Clear();
                            break;
                        }
                        continue;
                    }
                }

                nonClampedList.Add(Connections[i].Port);
            }

            // A relation is only set when exactly one input remains: AND/OR give POSITIVE_UNATE
            // and NAND/NOR give NEGATIVE_UNATE. With two or more free inputs each is marked
            // UNKNOWN, e.g. OR(a, 0, c) gives UNKNOWN for both a and c.
            CyVerilogIORelation impact = CyVerilogIORelation.UNKNOWN;
            if (nonClampedList.Count == 1)
            {
                switch (Gate)
                {
                    case GateType.AND:
                    case GateType.OR:
                        impact = CyVerilogIORelation.POSITIVE_UNATE;
                        break;

                    case GateType.NAND:
                    case GateType.NOR:
                        impact = CyVerilogIORelation.NEGATIVE_UNATE;
                        break;
                }
            }

            foreach (var input in nonClampedList)
            {
                // With no inputs in the list nothing is added, so the outer map stays empty.
                impactMap.GetOrCreateEntry(outputName)[input] = impact;
            }

            return impactMap;
        }

        /// <summary>
        /// Used for NOT, BUF, XOR and XNOR. Inputs that unpack to a constant are dropped, and each
        /// nonzero constant is counted in invCount as an extra inversion.
        /// </summary>
        private IDictionary<string, Dictionary<string, CyVerilogIORelation>> GetNonConstantInputImpact(IDictionary<string, ICyVerilogExpr> constrainedExpr)
        {
            var impactMap = new Dictionary<string, Dictionary<string, CyVerilogIORelation>>();
            
            string outputName = GetOutputName();
            List<string> nonConstantInputs = new List<string>();
            int invCount = 0;

            for (int i = 1; i < Connections.Count; i++)
            {
                ICyVerilogExpr expr;
                if (!constrainedExpr.TryGetValue(Connections[i].Port, out expr) ||
                    CyVerilogExprConcat.TryUnpackSingleConcat(expr) as CyVerilogExprConst == null)
                {
                    nonConstantInputs.Add(Connections[i].Port);
                }
                else if (((CyVerilogExprConst)CyVerilogExprConcat.TryUnpackSingleConcat(expr)).IntValue != 0)
                {
                    // The constant is read after unpacking; any nonzero value counts as a 1, as in
                    // ConstrainXor.
                    ++invCount;
                }
            }

            CyVerilogIORelation impact = CyVerilogIORelation.UNKNOWN;
            // Only a single remaining input gets a definite relation, and for XOR/XNOR the parity
            // of tied ones decides it. Example: XOR(a, 1, 1) has invCount 2, so a is
            // POSITIVE_UNATE; XOR(a, 1) gives NEGATIVE_UNATE and XNOR(a, 1) gives POSITIVE_UNATE.
            if (nonConstantInputs.Count == 1)
            {
                bool isEvenInv = (invCount % 2) == 0;
                switch (Gate)
                {
                    case GateType.BUF:
                        impact = CyVerilogIORelation.POSITIVE_UNATE;
                        break;

                    case GateType.NOT:
                        impact = CyVerilogIORelation.NEGATIVE_UNATE;
                        break;

                    case GateType.XOR:
                        impact = isEvenInv ?
                            CyVerilogIORelation.POSITIVE_UNATE : CyVerilogIORelation.NEGATIVE_UNATE;
                        break;

                    case GateType.XNOR:
                        impact = isEvenInv ?
                            CyVerilogIORelation.NEGATIVE_UNATE : CyVerilogIORelation.POSITIVE_UNATE;
                        break;
                }
            }

            foreach (var input in nonConstantInputs)
            {
                impactMap.GetOrCreateEntry(outputName)[input] = impact;
            }

            return impactMap;
        }

        /// <summary>
        /// Returns this same instance when the gate is a black box or no input is tied to a
        /// constant; otherwise it returns a new instance.
        /// </summary>
        public CyVerilogPrimitiveGateInst ConstrainInputs(
            IDictionary<string, ICyVerilogExpr> constrainedExpr)
        {
            switch (Gate)
            {
                case GateType.AND:
                case GateType.OR:
                case GateType.NAND:
                case GateType.NOR:
                    return ConstrainAndOr(constrainedExpr);

                case GateType.XOR:
                case GateType.XNOR:
                    return ConstrainXor(constrainedExpr);

                case GateType.NOT:
                    return ConstrainPassthrough(constrainedExpr, true);

                case GateType.BUF:
                    return ConstrainPassthrough(constrainedExpr, false);

                case GateType.MUX:
                case GateType.DFF:
                case GateType.DFF_ERR:
                    // Currently treated as black box
                    return this;
            }
            return this;
        }

        /// <summary>
        /// Reads only Connections[1], so at least one input is required. A constant input becomes a
        /// BUF of that value, inverted for NOT, and only an IntValue of exactly 1 reads as true.
        /// </summary>
        private CyVerilogPrimitiveGateInst ConstrainPassthrough(
            IDictionary<string, ICyVerilogExpr> constrainedExpr,
            bool invert)
        {
            ICyVerilogExpr expr;
            if (constrainedExpr.TryGetValue(Connections[1].Port, out expr))
            {
                CyVerilogExprConst constExpr;
                if ((constExpr = CyVerilogExprConcat.TryUnpackSingleConcat(expr) as CyVerilogExprConst) != null)
                {
                    // Leave everything as constants
                    bool value = (constExpr.IntValue == 1);
                    if (invert)
                    {
                        value = !value;
                    }

                    return CreateDefaultValueBuffer(value);
                }
            }
            return this;
        }

        /// <summary>
        /// Drops every constant input and folds their parity into the gate type, so an odd number
        /// of nonzero constants swaps XOR and XNOR. Example: XOR(a, b, 1) becomes XNOR(a, b), and
        /// XOR(a, 1, 1) becomes XOR(a). newInputs starts with the output connection, so a count of
        /// 1 means no input is left.
        /// </summary>
        private CyVerilogPrimitiveGateInst ConstrainXor(
            IDictionary<string, ICyVerilogExpr> constrainedExpr)
        {
            // Remove all constant inputs
            int oneCount = 0;
            var newInputs = new List<CyVerilogPortConnection>() {
                Connections[0]
            };
            bool constantsExist = false;
            for (int i = 1; i < Connections.Count; ++i)
            {
                ICyVerilogExpr expr;
                if (constrainedExpr.TryGetValue(Connections[i].Port, out expr))
                {
                    CyVerilogExprConst constExpr;
                    if ((constExpr = CyVerilogExprConcat.TryUnpackSingleConcat(expr) as CyVerilogExprConst) != null)
                    {
                        if (constExpr.IntValue != 0)
                        {
                            ++oneCount;
                        }
                        constantsExist = true;
                        continue;
                    }
                }

                newInputs.Add(new CyVerilogPortConnection(Connections[i].Port, expr));
            }

            if (constantsExist)
            {
                bool invert = (oneCount % 2) == 1;
                // No inputs left, take the existing inversions


                if (newInputs.Count == 1)
                {
                    // With only constants the output is their parity, inverted for XNOR. XOR(1, 1,
                    // 1) has oneCount 3 and invert true, giving 1; XNOR(1, 1, 1) gives 0.
                    return CreateDefaultValueBuffer(
                        invert == (Gate == GateType.XOR)); 
                }
                else
                {
                    var newGate = Gate;
                    if (invert)
                    {
                        newGate = (newGate == GateType.XOR) ? GateType.XNOR : GateType.XOR;
                    }
                    return new CyVerilogPrimitiveGateInst(
                        newGate,
                        newInputs);
                }
            }
            return this;
        }

        /// <summary>
        /// Removes inputs tied to the non-dominant value and collapses the gate to a constant BUF
        /// as soon as one input holds the dominant value. Example: OR(a, 0, b) becomes OR(a, b),
        /// OR(a, 1) becomes BUF 1, and NAND(1, 1) becomes BUF 0.
        /// </summary>
        private CyVerilogPrimitiveGateInst ConstrainAndOr(
            IDictionary<string, ICyVerilogExpr> constrainedExpr)
        {
            int forceValue;
            bool forcedOutput, allSameInverts;
            GetAndOrParams(out forceValue, out forcedOutput, out allSameInverts);

            // This gate will remove all known inputs from the list
            // Add the output port
            var newInputs = new List<CyVerilogPortConnection>() {
                Connections[0]
            };

            bool constantsExist = false;
            CyVerilogExprConst constVal = null;

            bool allConstantsSame = true;
            for (int i = 1; i < Connections.Count; ++i)
            {
                ICyVerilogExpr expr;
                if (constrainedExpr.TryGetValue(Connections[i].Port, out expr))
                {
                    CyVerilogExprConst constExpr;
                    if ((constExpr = CyVerilogExprConcat.TryUnpackSingleConcat(expr) as CyVerilogExprConst) != null)
                    {
                        // Track if all inputs were constant and the same value
                        if (i == 1)
                        {
                            constVal = constExpr;
                        }
                        else
                        {
                            allConstantsSame &= (constVal != null && constVal.IntValue == constExpr.IntValue);
                        }

                        // If we found a special value, 
                        // gate output becomes a constant
                        if (constExpr.Value.Value == forceValue)
                        {
                            // The dominant value sets the output whatever the other inputs are,
                            // later ones included, so the loop stops here.
                            return CreateDefaultValueBuffer(forcedOutput); 
                        }
                        else
                        {
                            // Otherwise, simply remove the input
                            // since the value is non-dominant
                            constantsExist = true;
                            continue;
                        }
                    }
                }

                // Track if not all values are the same as constVal
                // This also catches the case where constVal is null (nonconstant input exists)
                allConstantsSame = false; 
                newInputs.Add(new CyVerilogPortConnection(Connections[i].Port, expr));
            }

            // All inputs constant, and none are the forced inputs, so the output is the same as the inputs with inversions
            // resolved to the gate input
            if (allConstantsSame)
            {
                // Reached only when every input is a constant of the non-dominant value, e.g.
                // AND(1, 1) gives 1. This needs at least one input, since constVal comes from the
                // first one.
                bool newConstValue = (constVal.IntValue != 0);
                if (allSameInverts)
                    newConstValue = !newConstValue;
                return CreateDefaultValueBuffer(newConstValue); 
            }
            else if (!constantsExist)
            {
                return this;
            }
            else
            {
                // Some constants were removed but free inputs remain. The gate type is kept,
                // because non-dominant constants do not change the function.
                return new CyVerilogPrimitiveGateInst(Gate, newInputs);
            }
        }

        /// <summary>
        /// Sets the AND/OR family's parameters. forceValue is the input value that fixes the
        /// output, forcedOutput is the output it fixes, and allSameInverts tells whether the gate
        /// inverts when all inputs share the other value. Other gate types get forceValue -1, which
        /// no unsigned constant value equals.
        /// </summary>
        private void GetAndOrParams(out int forceValue, out bool forcedOutput, out bool allSameInverts)
        {
            switch (Gate)
            {
                case GateType.AND:
                    forceValue = 0;
                    forcedOutput = false;
                    allSameInverts = false;
                    break;

                case GateType.NAND:
                    forceValue = 0;
                    forcedOutput = true;
                    allSameInverts = true;
                    break;

                case GateType.OR:
                    forceValue = 1;
                    forcedOutput = true;
                    allSameInverts = false;
                    break;

                case GateType.NOR:
                    forceValue = 1;
                    forcedOutput = false;
                    allSameInverts = true;
                    break;

                default:
                    forceValue = -1;
                    forcedOutput = allSameInverts = false;
                    break;
            }
        }

        /// <summary>
        /// Builds a BUF that keeps this gate's output connection object and drives it from a
        /// constant input connection named "1". Create(bool) yields the shared one-bit Zero or One
        /// constant.
        /// </summary>
        private CyVerilogPrimitiveGateInst CreateDefaultValueBuffer(bool value)
        {
            var newConstValue = CyVerilogExprConst.Create(value);
            var dst = Connections[0];
            var src = new CyVerilogPortConnection("1", newConstValue);
            
            return new CyVerilogPrimitiveGateInst(
                GateType.BUF,
                new [] { dst, src });
        }
    }
}
