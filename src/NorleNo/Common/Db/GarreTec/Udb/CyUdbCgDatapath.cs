using System.Collections.Generic;
using System.Globalization;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Internal representation of a UDB datapath configured for code generation.
    /// </summary>
    /// <remarks>
    /// This wraps a CyUdbDatapath instance, exposing its configuration and
    /// declaring the wires that drive the datapath's inputs and carry its
    /// named outputs.
    /// </remarks>
    public class CyUdbCgDatapath : CyUdbCodeGenItem<CyUdbDatapath>, ICyUdbSignalDecl
    {
        /// <summary>
        /// Access the wire representing a named input port of the datapath.
        /// </summary>
        internal Dictionary<CyUdbDatapath.CyDatapathInput, GarreTecName> InputWireNames
        {
            get;
            private set;
        }

        /// <summary>
        /// Access the wires representing an output bit. 
        /// </summary>
        /// <remarks>
        /// This dictionary stores a mapping of conditional bits going <em>out</em>
        /// of the datapath to a list of wires, one per tub, in tub order.
        /// </remarks>
        internal Dictionary<CyUdbDpOutputItem, List<GarreTecName>> OutputWireNames
        {
            get;
            private set;
        }

        /// <summary>
        /// Wrap a CyUdbDatapath.
        /// </summary>
        /// <param name="src">a UDB that has been opened with <see cref="CyUdbProject.OpenUdb" />. Must not be null.</param>
        public CyUdbCgDatapath(CyUdbDatapath src, CyUdbModel model)
            : base(src, model)
        {
            m_src = src;
            InputWireNames = new Dictionary<CyUdbDatapath.CyDatapathInput, GarreTecName>();
            OutputWireNames = new Dictionary<CyUdbDpOutputItem,List<GarreTecName>>();
        }
        #region ICyUdbSignalDecl Members

        /// <summary>
        /// Implements ICyUdbSignalDecl.WireDecls
        /// </summary>
        IEnumerable<CyUdbDeclaredSignal> ICyUdbSignalDecl.WireDecls
        {
            get
            {
                // Named outputs come first, then the D0/D1/F0/F1 load triggers, shift-in and
                // carry-in, and the three instruction-select bits; each group reads the wire
                // dictionaries, so those must be filled before this is enumerated.
                foreach (var declSig in GatherNamedConditions())
                { yield return declSig; }
                foreach (var declSig in GatherWriteTriggers())
                { yield return declSig; }
                foreach (var declSig in GatherCarryInShiftInExprs())
                { yield return declSig; }
                foreach (var declSig in GatherInstrSelBits())
                { yield return declSig; }
            }
        }
        #endregion

        /// <summary>
        /// Datapath width.
        /// </summary>
        public uint Width
        {
            get { return m_src.Width;  }
        }


        /// <summary>
        /// Gather named conditions.
        /// </summary>
        /// <returns>
        /// A declaration for every datapath output that has a known condition and a signal name.
        /// </returns>
        IEnumerable<CyUdbDeclaredSignal> GatherNamedConditions()
        {
            foreach (var cndItem in m_src.DpOutputs)
            {
                var output = cndItem.DpOutput;
                var name = cndItem.OutputName;
                if (output != CyUdbDpOutputItem.UNKNOWN && !string.IsNullOrEmpty(name.CanonicalName))
                {
                    // The indexer throws KeyNotFoundException if no wire list was registered for
                    // this output, so every known named output needs an entry before declarations
                    // are gathered.
                    var wireNames = OutputWireNames[output];

                    // Assign from the selected wire when its name differs
                    // from the output's name.
                    string assign = null;
                    // The chosen index must lie within the wire list; a list shorter than Width /
                    // 8 entries would make the lookup below throw.
                    var idxToCheck = GetIndexForOutput(output);
                    // When the selected wire already carries the output's own name, assign stays
                    // null and the signal is declared without a driving expression, which avoids a
                    // self-assignment.
                    if (wireNames[idxToCheck].CanonicalName != cndItem.OutputName.CanonicalName)
                    {
                        assign = wireNames[idxToCheck].CanonicalName;
                    }
                    yield return new CyUdbDeclaredSignal(cndItem.OutputName, assign);
                }
            }
            yield break;
        }

        /// <summary>
        /// Returns the tub index that drives the given output, with tubs numbered from 0 upward.
        /// </summary>
        internal int GetIndexForOutput(CyUdbDpOutputItem output)
        {
            // Determine the index of the tub that provides the named output.
            // CMSB comes from the first tub, SO depends on the shift direction,
            // and all other outputs come from the MSB tub.
            var msbTubIdx = Width / 8 - 1;

            switch (output)
            {
                case CyUdbDpOutputItem.CMSB:
                    {
                        return 0;
                    }
                case CyUdbDpOutputItem.SO:
                    {
                        // A left shift takes shift-out from the MSB tub and a right shift from tub
                        // 0.
                        return ShiftOutIsLeft ? (int)msbTubIdx : 0;
                    }
                default:
                    {
                        return (int)msbTubIdx;
                    }
            }
        }

        /// <summary>
        /// Gather write triggers.
        /// </summary>
        /// <returns>
        /// The D0, D1, F0 and F1 write triggers; an unset trigger is driven with 1'b0.
        /// </returns>
        private IEnumerable<CyUdbDeclaredSignal> GatherWriteTriggers()
        {

            // With no load expression the trigger is tied low, so the wire is always driven and a
            // null interpolation never reaches the output.
            string expr = m_src.D0Load.Expression == null ?
                "1'b0" : CyUdbExpr.Interpolate(m_src.D0Load.Expression, m_model).Value;
            yield return new CyUdbDeclaredSignal(InputWireNames[CyUdbDatapath.CyDatapathInput.D0_LOAD], expr);

            expr = m_src.D1Load.Expression == null ?
                "1'b0" : CyUdbExpr.Interpolate(m_src.D1Load.Expression, m_model).Value;
            yield return new CyUdbDeclaredSignal(InputWireNames[CyUdbDatapath.CyDatapathInput.D1_LOAD], expr);

            expr = m_src.F0Load.Expression == null ?
                "1'b0" : CyUdbExpr.Interpolate(m_src.F0Load.Expression, m_model).Value;
            yield return new CyUdbDeclaredSignal(InputWireNames[CyUdbDatapath.CyDatapathInput.F0_LOAD], expr);

            expr = m_src.F1Load.Expression == null ?
                "1'b0" : CyUdbExpr.Interpolate(m_src.F1Load.Expression, m_model).Value;
            yield return new CyUdbDeclaredSignal(InputWireNames[CyUdbDatapath.CyDatapathInput.F1_LOAD], expr);

            yield break;
        }

        /// <summary>
        /// Gather the shift-in and carry-in expressions.
        /// </summary>
        /// <returns>
        /// A CyUdbDeclaredSignal
        /// </returns>
        IEnumerable<CyUdbDeclaredSignal> GatherCarryInShiftInExprs()
        {
            string expr;
            // The presence of text is tested on ShiftInExpr, but the interpolated value comes from
            // ShiftIn; the two properties are expected to describe the same expression.
            if (!string.IsNullOrEmpty(m_src.ShiftInExpr))
            {
                expr = CyUdbExpr.Interpolate(m_src.ShiftIn, m_model).Value;
            }
            else
            {
                // With no shift-in expression, the route is driven from the configured default
                // level.
                expr = DefaultShiftInIs0 ?
                    "1'b0" : "1'b1";
            }
            yield return new CyUdbDeclaredSignal(InputWireNames[CyUdbDatapath.CyDatapathInput.ROUTE_SI], expr);
            // Carry-in is always tied low here, whatever the configuration says.
            yield return new CyUdbDeclaredSignal(InputWireNames[CyUdbDatapath.CyDatapathInput.ROUTE_CI], "1'b0");
            yield break;
        }


        /// <summary>
        /// Gather instruction bits.
        /// </summary>
        /// <returns>
        /// A CyUdbDeclaredSignal
        /// </returns>
        IEnumerable<CyUdbDeclaredSignal> GatherInstrSelBits()
        {
            var instrSelName = InputWireNames[CyUdbDatapath.CyDatapathInput.CS_ADDR];

            // Three entries, one for each of CS_ADDR bits 0 to 2; inputs that are not CS_ADDR are
            // skipped by the switch.
            var bits = new CyUdbDeclaredSignal[3];
            foreach (var diItem in m_src.DpInputs)
            {
                int ix;
                switch (diItem.DpInput)
                {
                    case CyUdbDpInputItem.CS_ADDR_0:
                        ix = 0;
                        break;
                    case CyUdbDpInputItem.CS_ADDR_1:
                        ix = 1;
                        break;
                    case CyUdbDpInputItem.CS_ADDR_2:
                        ix = 2;
                        break;
                    default:
                        continue;
                }
                // If two inputs name the same CS_ADDR bit, the later one overwrites the earlier
                // one in bits.
                var expr = CyUdbExpr.Interpolate(diItem.Expression.Expression, m_model).Value;
                string itemName = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", instrSelName, ix);
                // An empty interpolation is tied to 1'b0 so that every bit has a driver.
                bits[ix] = new CyUdbDeclaredSignal(new GarreTecName(itemName, GarreTecNameType.NETNAME), string.IsNullOrEmpty(expr) ? "1'b0" : expr);
            }

            // fill in unused bits
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i] == null)
                {
                    string itemName = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", instrSelName, i);
                    bits[i] = new CyUdbDeclaredSignal(new GarreTecName(itemName, GarreTecNameType.NETNAME), "1'b0");
                }
            }

            // The array is returned as a whole rather than yielded, so these signals are built
            // eagerly once this method is called.
            return bits;
        }

        /// <summary>
        /// Access the A0 init-value. 
        /// </summary>
        public ICyWidthRestrictedVerilogInt A0InitValue
        {
            get { return m_src.A0InitValue;  }
        }

        /// <summary>
        /// Access the A1 init-value.
        /// </summary>
        public ICyWidthRestrictedVerilogInt A1InitValue
        {
            get { return m_src.A1InitValue; }
        }

        /// <summary>
        /// Access the D0 init-value.
        /// </summary>
        public ICyWidthRestrictedVerilogInt D0InitValue
        {
            get { return m_src.D0InitValue;  }
        }

        /// <summary>
        /// Access the D1 init-value.
        /// </summary>
        public ICyWidthRestrictedVerilogInt D1InitValue
        {
            get { return m_src.D1InitValue; }
        }

        /// <summary>
        /// Access the source of F0's write trigger.
        /// </summary>
        public CyUdbFifoWriteSource F0WriteTriggerSrc
        {
            get
            {
                return MapFifoSrc(m_src.F0Load.DpInput);
            }
        }

        /// <summary>
        /// Access the source of F1's write trigger.
        /// </summary>
        public CyUdbFifoWriteSource F1WriteTriggerSrc
        {
            get
            {
                return MapFifoSrc( m_src.F1Load.DpInput);
            }
        }

        /// <summary>
        /// Access whether F0 is used as an implicit or explicit output.
        /// </summary>
        public bool F0UsedAsOutput
        {
            get { return m_src.F0UsedAsOutput; }
        }

        /// <summary>
        /// Access whether F1 is used as an implicit or explicit output.
        /// </summary>
        public bool F1UsedAsOutput
        {
            get { return m_src.F1UsedAsOutput; }
        }

        /// <summary>
        /// Access whether the level used for F0's status bits is FULL/EMPTY or
        /// partial.
        /// <value>
        /// True if the level is partial (that is, F0_NOT_EMPTY, F0_NOT_FULL).
        /// False if the level is full (that is, F0_EMPTY, F0_FULL).
        /// </value>
        /// </summary>
        public bool F0LevelIsNotFullOrEmpty
        {
            get { return m_src.F0LevelIsNotFullOrEmpty; }
        }

        /// <summary>
        /// Access whether the level used for F1's status bits is FULL/EMPTY or
        /// partial. 
        /// </summary>
        /// <value>
        /// True if the level is partial (that is, F1_NOT_EMPTY, F1_NOT_FULL).
        /// False if the level is full (that is, F1_EMPTY, F1_FULL).
        /// </value>
        public bool F1LevelIsNotFullOrEmpty
        {
            get { return m_src.F1LevelIsNotFullOrEmpty; }
        }

        /// <summary>
        /// Access whether F0's clock needs to be inverted. 
        /// </summary>
        public bool F0InvertClock
        {
            get { return m_src.F0InvertClock;  }
        }

        /// <summary>
        /// Access whether F1's clock needs to be inverted. 
        /// </summary>
        public bool F1InvertClock
        {
            get { return m_src.F1InvertClock;  }
        }

        /// <summary>
        /// Access the instance name
        /// </summary>
        public GarreTecName InstName
        {
            get
            {
                return m_src.InstName;
            }
        }

        /// <summary>
        /// Access the raw shift-in expression text.
        /// </summary>
        /// <remarks>
        /// Access to the underlying CyUdbExpr is provided
        /// through the <see cref="ShiftIn" /> property.
        /// </remarks>
        public string ShiftInExpr
        {
            get { return m_src.ShiftInExpr; }
        }

        /// <summary>
        /// Access the shift-in expression.
        /// </summary>
        public CyUdbExpr ShiftIn
        {
            get { return m_src.ShiftIn; }
        }

        /// <summary>
        /// Enumerate over instrsel inputs to datapath in index order.
        /// </summary>
        public IEnumerable<CyUdbExpr> InstrSelExprs
        {
            // Entries are yielded in DpInputs order, and only inputs that are actually present
            // appear, so the sequence may hold fewer than three entries.
            get
            {
                foreach (var input in m_src.DpInputs)
                {
                    if (input.DpInput == CyUdbDpInputItem.CS_ADDR_0 ||
                        input.DpInput == CyUdbDpInputItem.CS_ADDR_1 ||
                        input.DpInput == CyUdbDpInputItem.CS_ADDR_2)
                    {
                        yield return input.Expression;
                    }
                }
            }
        }

        /// <summary>
        /// Access the shift configuration associated with
        /// shift tub A.
        /// </summary>
        public CyUdbShiftCfg ShiftCfgA
        {
            get { return m_src.ShiftCfgA; }
        }

        /// <summary>
        /// Access the shift configuration associated with
        /// shift tub B.
        /// </summary>
        public CyUdbShiftCfg ShiftCfgB
        {
            get { return m_src.ShiftCfgB; }
        }

        /// <summary>
        /// Access whether the right shift is arithmetic rather than logical.
        /// </summary>
        public bool RightShiftIsArithmetic
        {
            get { return m_src.RightShiftIsArithmetic; }
        }

        /// <summary>
        /// Access whether the default route value is 0 (as opposed to 1).
        /// </summary>
        public bool DefaultShiftInIs0
        {
            get { return m_src.DefaultShiftInIs0; }
        }

        /// <summary>
        /// Access an iterable of all listed conditions.
        /// </summary>
        /// <remarks>
        /// Outputs with an unknown condition are skipped.
        /// </remarks>
        public IEnumerable<CyUdbDpOutput> Conditions
        {
            get
            {
                // Unlike GatherNamedConditions, this does not require a signal name.
                foreach (var output in m_src.DpOutputs)
                {
                    if (output.DpOutput != CyUdbDpOutputItem.UNKNOWN)
                    {
                        yield return output;
                    }
                }
                yield break;
            }
        }

        /// <summary>
        /// Access an expression for the timing of F0's write trigger.
        /// </summary>
        /// <remarks>
        /// Values returned must be interpolated against the containing
        /// CyUdbModel.
        /// </remarks>
        public CyUdbExpr F0WriteTriggerExpr
        {
            get
            {
                return m_src.F0Load.Expression;
            }

        }


        /// <summary>
        /// Access an expression for the timing of F1's write trigger.
        /// </summary>
        /// <remarks>
        /// Values returned must be interpolated against the containing
        /// CyUdbModel.
        /// </remarks>
        public CyUdbExpr F1WriteTriggerExpr
        {
            get
            {
                return m_src.F1Load.Expression;
            }
        }

        /// <summary>
        /// Access an expression for the timing of D0's write trigger.
        /// </summary>
        /// <remarks>
        /// Values returned must be interpolated against the containing
        /// CyUdbModel.
        /// </remarks>
        public CyUdbExpr D0WriteTriggerExpr { get { return m_src.D0Load.Expression; } }


        /// <summary>
        /// Access an expression for the timing of D1's write trigger.
        /// </summary>
        /// <remarks>
        /// Values returned must be interpolated against the containing
        /// CyUdbModel.
        /// </remarks>
        public CyUdbExpr D1WriteTriggerExpr { get { return m_src.D1Load.Expression; } }


        /// <summary>
        /// Access the accumulator mask.
        /// </summary>
        public ICyWidthRestrictedVerilogInt Amask
        {
            get { return m_src.Amask; }
        }


        /// <summary>
        /// Access whether the accumulator mask is enabled.
        /// </summary>
        public bool AmaskEnabled
        {
            get { return m_src.AmaskEnabled; }
        }


        /// <summary>
        /// Access the first compare mask.
        /// </summary>
        public ICyWidthRestrictedVerilogInt Cmask0
        {
            get { return m_src.Cmask0; }
        }


        /// <summary>
        /// Access whether the first compare mask is enabled.
        /// </summary>
        public bool Cmask0Enabled
        {
            get { return m_src.Cmask0Enabled; }
        }


        /// <summary>
        /// Access the second compare mask.
        /// </summary>
        public ICyWidthRestrictedVerilogInt Cmask1
        {
            get { return m_src.Cmask1; }
        }


        /// <summary>
        /// Access whether the second compare mask is enabled.
        /// </summary>
        public bool Cmask1Enabled
        {
            get { return m_src.Cmask1Enabled; }
        }


        /// <summary>
        /// Access the FIFO fast clock setting.
        /// </summary>
        public bool FifoFast
        {
            get { return m_src.FifoFast; }
        }


        /// <summary>
        /// Access the FIFO capture setting.
        /// </summary>
        public bool FifoCap
        {
            get { return m_src.FifoCap; }
        }


        /// <summary>
        /// Access the FIFO edge setting.
        /// </summary>
        public bool FifoEdge
        {
            get { return m_src.FifoEdge; }
        }

        /// <summary>
        /// Access the mode of operation for the FIFO_SYNC block.
        /// </summary>
        public CyUdbDpFifoSyncMode FifoSyncMode
        {
            get { return m_src.FifoSyncMode; }
        }

        /// <summary>
        /// Access whether the shift out is on lsb or msb
        /// </summary>
        public bool ShiftOutIsLeft
        {
            get { return m_src.ShiftOutIsLeft; }
        }

        /// <summary>
        /// Access the MSB offset. 
        /// </summary>
        public uint MsbOffset
        {
            get { return m_src.MsbOffset; }
        }


        /// <summary>
        /// Access the configuration bits for comparison input A.
        /// </summary>
        public CyUdbCmp1Input CompSelConfigA
        {
            get { return m_src.CompSelConfigA; }
        }


        /// <summary>
        /// Access the configuration bits for comparison input B.
        /// </summary>
        public CyUdbCmp1Input CompSelConfigB
        {
            get { return m_src.CompSelConfigB; }
        }

        /// <summary>
        /// Access the instruction count.
        /// </summary>
        public int InstructionCount { get { return m_src.InstructionCount; } }

        /// <summary>
        /// Access the i'th instruction, for integer i in [0, InstructionCount)
        /// </summary>
        /// <param name="i">Instruction index; must be in range [0, InstructionCount)</param>
        public CyUdbInstruction GetInstruction(int i)
        {
            return m_src.GetInstruction(i);
        }



        /// <summary>
        /// Maps a dp input value signal type.
        /// </summary>
        /// <param name="item">dp input item</param>
        /// <returns>signal type</returns>
        static CyUdbFifoWriteSource MapFifoSrc(CyUdbDpInputItem item)
        {
            // Both FIFOs map onto the same write-source set, so F0_x and F1_x give the same
            // result.
            switch (item)
            {
                case CyUdbDpInputItem.F0_A0:
                case CyUdbDpInputItem.F1_A0:
                    return CyUdbFifoWriteSource.A0;
                case CyUdbDpInputItem.F0_A1:
                case CyUdbDpInputItem.F1_A1:
                    return CyUdbFifoWriteSource.A1;
                case CyUdbDpInputItem.F0_ALUout:
                case CyUdbDpInputItem.F1_ALUout:
                    return CyUdbFifoWriteSource.ALU;
                // Any unrecognised input falls back to A0 rather than throwing.
                default:
                    // SHOULDN'T HAPPEN
                    return CyUdbFifoWriteSource.A0;
            }
        }
    }
}
