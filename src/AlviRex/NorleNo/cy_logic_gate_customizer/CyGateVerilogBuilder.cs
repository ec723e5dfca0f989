/*
 * Produces a one-line Verilog continuous assignment for a logic gate. The gate type picks a binary
 * operator and whether the result is inverted. The input and output signal names come from the
 * terminal query. The inputs are joined with the operator, optionally wrapped in ~( ), and
 * assigned to the output signal. The text is returned through codeSnippet with a leading newline
 * and a four-space indent, and the status is the return value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace AlviRex.NorleNo.cy_logic_gate_customizer
{
    public static class CyGateVerilogBuilder
    {
        public static CyCustErr BuildVerilog(CyGateType gateType, ICyTerminalQuery_v1 termQuery, out String codeSnippet)
        {
            // The operator comes only from the gate type, and any type outside the OR, XOR and AND
            // families keeps the blank.
            Char operatorType = ' ';
            if (gateType == CyGateType.OR || gateType == CyGateType.NOR)
            {
                operatorType = '|';
            }
            else if (gateType == CyGateType.XOR || gateType == CyGateType.XNOR)
            {
                operatorType = '^';
            }
            else if (gateType == CyGateType.AND || gateType == CyGateType.NAND)
            {
                operatorType = '&';
            }
            // Inverting types wrap the whole joined expression in ~( ), so NAND becomes the
            // negation of the AND chain rather than of each input.
            Boolean useNOT = false;
            if (gateType == CyGateType.OR || gateType == CyGateType.XOR)
            {
                useNOT = false;
            }
            else if (gateType == CyGateType.NOR || gateType == CyGateType.XNOR ||
                     gateType == CyGateType.NAND || gateType == CyGateType.NOT)
            {
                useNOT = true;
            }

            if (termQuery == null)
            {
                // codeSnippet is an out parameter, so it must be assigned even on this error path.
                codeSnippet = String.Empty;
                return new CyCustErr("Invalid instance query parameter");
            }

            List<string> inputTermNames = new List<string>();
            String outputTermName = String.Empty;
            foreach (String termName in termQuery.GetTerminalNames())
            {
                CyCompDevTermDir dir = termQuery.GetTermDirection(termName);
                // The Verilog uses the terminal's signal segment name, not its terminal name.
                String name = termQuery.GetTermSigSegName(termName);
                if (dir == CyCompDevTermDir.INPUT)
                {
                    inputTermNames.Add(name);
                }
                if (dir == CyCompDevTermDir.OUTPUT)
                {
                    // If several output terminals exist, the last one enumerated wins.
                    outputTermName = name;
                }
            }
            StringBuilder codeSB = new StringBuilder();
            codeSB.Append(Environment.NewLine);
            codeSB.Append("    ");
            codeSB.Append(String.Format("assign {0} = ", outputTermName));
            if (useNOT)
            {
                codeSB.Append("~(");
            }

            // The 1-based index adds an operator only between names, so NAND with inputs a, b, c
            // and output y yields "assign y = ~(a & b & c);".
            for (int inputIdx = 1; inputIdx <= inputTermNames.Count; inputIdx++)
            {
                codeSB.Append(inputTermNames[inputIdx - 1]);
                if (inputIdx < inputTermNames.Count)
                {
                    codeSB.Append(String.Format(" {0} ", operatorType));
                }
            }
            if (useNOT)
            {
                codeSB.Append(")");
            }

            codeSB.Append(";");
            codeSB.Append(Environment.NewLine);

            codeSnippet = codeSB.ToString();
            return CyCustErr.OK;
        }
    }
}
