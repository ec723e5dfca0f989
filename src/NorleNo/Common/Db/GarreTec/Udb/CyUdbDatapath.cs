/*
 * Models one UDB datapath and its editor shape: width, two shift configurations, mask and compare
 * settings, eight instructions, six inputs, six outputs, register initial values and FIFO options.
 * Most setters push the change to the matching part of `CyUdbDatapathShape` right away, through
 * `PushAllInstructions` or `Shape.Registers.UpdateRegisters`, so what is shown tracks the model.
 * Register and mask values are kept as expression strings, and the `CyVerilogInt` properties
 * evaluate those strings on each read at the current `Width`. Before serialization the stored
 * `CyVerilogInt` fields are refreshed from those evaluations. After loading an older archive,
 * `DeserializationFixup` rewrites the MSB offset and rebuilds the expression strings. The class
 * also gives HDL names for itself and its defined outputs, and builds the display text for
 * outputs, shifts and compares.
 */
#region Using directives

using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using System.Drawing.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

#endregion

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Archived at version 3; `DeserializationFixup` upgrades data written by versions 1 and 2, so
    /// a change to stored fields needs a new version and a matching branch there.
    /// </summary>
    [CyTypeMapper]
    [Guid("91886D00-84EB-49e6-BF7E-1D45C10CF503"),CySerializable(Version = 3)]
    public class CyUdbDatapath : CyUdbItem<CyUdbDatapath>, ICyUdbDpRegisters, ICyUdbNamedEntity, ICyDocLocCreator
    {
        /// <summary>
        /// Used by `CreateLegalHdlNames` when the instance has no canonical name, before that name
        /// is checked for clashes.
        /// </summary>
        public const string DEFAULT_NAME_PREFIX = "Datapath_";

        /// <summary>
        /// The main constructor sizes the input and output vectors from these two constants. The
        /// copy constructor uses the source's counts instead.
        /// </summary>
        public const int NUM_DP_INPUTS = 6;
        public const int NUM_DP_OUTPUTS = 6;
        /// <summary>
        /// Three select bits address 2^3 = 8 instructions, which is why these two constants go
        /// together.
        /// </summary>
        public const int NUM_INSTRUCTIONS = 8;
        public const int NUM_INSTR_SEL_BITS = 3;

        /// <summary>
        /// Restore path: this constructor sets no fields itself, and `DeserializationFixup` later
        /// adjusts what was loaded.
        /// </summary>
        protected CyUdbDatapath(CyArchiver ar) : base(ar)
        {
        }

        /// <summary>
        /// Builds a fresh 8-bit datapath. Its masks start all ones but disabled, registers start at
        /// zero, and shift A goes left while shift B goes right. Every instruction is bound to its
        /// row in the given shape's instruction table.
        /// </summary>
        public CyUdbDatapath(CyUdbModel model, string name, CyUdbDatapathShape shape) : base(shape, model)
		{
            // Asks the model for an unused shape name so that two new datapaths never share one.
            ShapeName = model.GetAvailableShapeName();
            m_name = new GarreTecName(name);
            m_width = 8;
            // Config A shifts left and config B shifts right, both using the default shift-in
            // selection; `GetDisplayString(CyUdbShiftCfg, string)` renders these as "<< 1" and ">>
            // 1".
            m_shiftCfgA = new CyUdbShiftCfg(this, CyUdbShiftDir.OP___SL, CyUdbShiftInSel.DEFSI);
            m_shiftCfgB = new CyUdbShiftCfg(this, CyUdbShiftDir.OP___SR, CyUdbShiftInSel.DEFSI);
            m_shiftOutIsLeft = true;
            m_carryIn = new CyUdbNamedExpr(this, "CI", string.Empty, CyUdbNameSrc.Datapath);
            m_defaultShiftInIs0 = true;
            m_rightShiftIsArithmetic = false;
            m_amask = new CyVerilogInt(m_width, UInt32.MaxValue);
            m_cmask0 = new CyVerilogInt(m_width, UInt32.MaxValue);
            m_cmask1 = new CyVerilogInt(m_width, UInt32.MaxValue);
            // The getters read the expression strings, not the `CyVerilogInt` fields, so the
            // strings are seeded from the ints here to keep the two in step from the start.
            m_amaskExpr = m_amask.ToString();
            m_cmask0Expr = m_cmask0.ToString();
            m_cmask1Expr = m_cmask1.ToString();
            m_amaskEnabled = false;
            m_cmask0Enabled = false;
            m_cmask1Enabled = false;
            m_compSelConfigA = CyUdbCmp1Input.A0_D1;
            m_compSelConfigB = CyUdbCmp1Input.A1_D1;
            // `MsbSel` is `Width - 8 + m_msbOffset`, so an offset of 7 at width 8 selects bit 7,
            // the top bit.
            m_msbOffset = 7;
            
            // Create instructions.
            m_instructions = new CyVector<CyUdbInstruction>(NUM_INSTRUCTIONS);
            for (int i = 0; i < NUM_INSTRUCTIONS; i++ )
            {
                // Instruction i is tied to row i of `shape.Instructions`; `PushAllInstructions`
                // relies on that same index order.
                m_instructions.Add(new CyUdbInstruction(this, i, shape.Instructions, i));
            }
           
            // Create dp inputs.
			m_dpInputs = new CyVector<CyUdbDpInput>();
            // All six inputs are created, but only the first three get a role here:
            // `CS_ADDR_0..2`, each driven by the constant `1'b0`. The other three keep their
            // default.
            for (int i=0; i<NUM_DP_INPUTS; i++)
            {
                m_dpInputs.Add(new CyUdbDpInput(this));
            }
            m_dpInputs[0].DpInput = CyUdbDpInputItem.CS_ADDR_0;
            m_dpInputs[0].Expression = new CyUdbExpr(this, "1'b0", CyUdbNameSrc.Datapath);
            m_dpInputs[1].DpInput = CyUdbDpInputItem.CS_ADDR_1;
            m_dpInputs[1].Expression = new CyUdbExpr(this, "1'b0", CyUdbNameSrc.Datapath);
            m_dpInputs[2].DpInput = CyUdbDpInputItem.CS_ADDR_2;
            m_dpInputs[2].Expression = new CyUdbExpr(this, "1'b0", CyUdbNameSrc.Datapath);

            // Create dp outputs.
            m_dpOutputs = new CyVector<CyUdbDpOutput>();
            for (int i = 0; i < NUM_DP_OUTPUTS; i++) 
            { 
                // Outputs start as `UNDEFINED`, which `CreateLegalHdlNames` and `GetHdlNames`
                // skip, so a new datapath adds no output names.
                m_dpOutputs.Add(new CyUdbDpOutput(null, CyUdbDpOutputItem.UNDEFINED)); 
            }

            // Register initial values.
            m_a0InitValue = new CyVerilogInt(m_width, 0);
            m_a1InitValue = new CyVerilogInt(m_width, 0);
            m_d0InitValue = new CyVerilogInt(m_width, 0);
            m_d1InitValue = new CyVerilogInt(m_width, 0);
            m_a0InitValueExpr = m_a0InitValue.ToString();
            m_a1InitValueExpr = m_a1InitValue.ToString();
            m_d0InitValueExpr = m_d0InitValue.ToString();
            m_d1InitValueExpr = m_d1InitValue.ToString();

            // Control and stats registers.
            m_f0LevelIsNotFullOrEmpty = true;
            m_f1LevelIsNotFullOrEmpty = true;
            m_f0InvertClock = false;
            m_f1InvertClock = false;
            m_fifoSyncMode = CyUdbDpFifoSyncMode.SINGLE_SYNC;
            m_fifoCap = false;
            m_fifoEdge = false;
            m_fifoFast = false;
		}

		/// <summary>
		/// Copy used by `CopyForUndo`. Shift configs, masks, register ints, instructions, inputs
		/// and outputs are rebuilt as new objects, and the rest are copied as they stand.
		/// </summary>
		public CyUdbDatapath(CyUdbDatapath src) : base(src)
		{
            m_name = new GarreTecName(src.m_name);
            m_width = src.m_width;
            m_shiftCfgA = new CyUdbShiftCfg(src.m_shiftCfgA, this);
            m_shiftCfgB = new CyUdbShiftCfg(src.m_shiftCfgB, this);
            m_shiftOutIsLeft = src.m_shiftOutIsLeft;
            m_carryIn = src.m_carryIn;
            m_defaultShiftInIs0 = src.m_defaultShiftInIs0;
            m_rightShiftIsArithmetic = src.m_rightShiftIsArithmetic;
            m_msbOffset = src.m_msbOffset;
            m_amask = new CyVerilogInt(src.m_amask);
            m_cmask0 = new CyVerilogInt(src.m_cmask0);
            m_cmask1 = new CyVerilogInt(src.m_cmask1);
            m_amaskExpr = src.m_amaskExpr;
            m_cmask0Expr = src.m_cmask0Expr;
            m_cmask1Expr = src.m_cmask1Expr;
            m_amaskEnabled = src.m_amaskEnabled;
            m_cmask0Enabled = src.m_cmask0Enabled;
            m_cmask1Enabled = src.m_cmask1Enabled;
            m_compSelConfigA = src.m_compSelConfigA;
            m_compSelConfigB = src.m_compSelConfigB;

            m_instructions = new CyVector<CyUdbInstruction>(src.m_instructions.Count);
            foreach (CyUdbInstruction itemSrc in src.m_instructions)
            {
                CyUdbInstruction item = new CyUdbInstruction(itemSrc);
                m_instructions.Add(item);
                // Each copied instruction must point back at the new datapath, not at `src`, or
                // later edits would reach the undo snapshot's source.
                item.Datapath = this;
            }

			m_dpInputs = new CyVector<CyUdbDpInput>();
			for (int i = 0; i < src.m_dpInputs.Count; i++)
			{
				// Each copied input is handed `this` as its owner, as instructions are above.
				m_dpInputs.Add(new CyUdbDpInput(src.m_dpInputs[i], this));
			}

			m_dpOutputs = new CyVector<CyUdbDpOutput>();
			for (int i = 0; i < src.m_dpOutputs.Count; i++)
            {
				m_dpOutputs.Add(new CyUdbDpOutput(src.m_dpOutputs[i]));
            }
            m_a0InitValue = new CyVerilogInt(src.m_a0InitValue);
            m_a1InitValue = new CyVerilogInt(src.m_a1InitValue);
            m_d0InitValue = new CyVerilogInt(src.m_d0InitValue);
            m_d1InitValue = new CyVerilogInt(src.m_d1InitValue);
            m_a0InitValueExpr = src.m_a0InitValueExpr;
            m_a1InitValueExpr = src.m_a1InitValueExpr;
            m_d0InitValueExpr = src.m_d0InitValueExpr;
            m_d1InitValueExpr = src.m_d1InitValueExpr;
            m_f0InvertClock = src.m_f0InvertClock;
            m_f1InvertClock = src.m_f1InvertClock;
            m_f0LevelIsNotFullOrEmpty = src.m_f0LevelIsNotFullOrEmpty;
            m_f1LevelIsNotFullOrEmpty = src.m_f1LevelIsNotFullOrEmpty;
            m_fifoSyncMode = src.m_fifoSyncMode;
            m_fifoCap = src.m_fifoCap;
            m_fifoEdge = src.m_fifoEdge;
            m_fifoFast = src.m_fifoFast;
		}

        /// <summary>
        /// Uses `as`, so the result is null when the shape is not a `CyUdbDatapathShape`. Every
        /// `Push*` method and most setters dereference it without checking.
        /// </summary>
        public CyUdbDatapathShape Shape
        {
            get { return GdeShape.Shape as CyUdbDatapathShape; }
        }

        /// <summary>
        /// Copies the four normalized register expressions into another register holder, then calls
        /// its `PushComplete` so it can act on the whole set at once.
        /// </summary>
        public void PushAllRegisters(ICyUdbDpRegisters dst)
        {
            dst.A0InitValueExpr = this.A0InitValueExpr;
            dst.A1InitValueExpr = this.A1InitValueExpr;
            dst.D0InitValueExpr = this.D0InitValueExpr;
            dst.D1InitValueExpr = this.D1InitValueExpr;
            
            dst.PushComplete();
        }

        /// <summary>
        /// Rewrites every instruction row in vector order. Setters whose values change how
        /// instructions are shown (shift-out side, shift-in default, arithmetic shift, amask,
        /// compare selection) call this.
        /// </summary>
        public void PushAllInstructions()
        {
            int i = 0;
            foreach (CyUdbInstruction ins in m_instructions)
            {
                this.Shape.Instructions.UpdateRow(ins, i++);
            }
        }

        /// <summary>
        /// Writes each input into the shape row at the same position it has in `m_dpInputs`.
        /// </summary>
        public void PushAllInputs()
        {
            int i = 0;
            foreach (CyUdbDpInput dpInput in DpInputs)
            {
                this.Shape.Inputs.UpdateRow(dpInput, i++);
            }
        }

        /// <summary>
        /// Lets the registers panel read its values back from this datapath.
        /// </summary>
        public void PushAllRegisters()
        {
            this.Shape.Registers.UpdateRegisters(this);
        }

        /// <summary>
        /// Writes each output into the shape row at the same position it has in `m_dpOutputs`.
        /// </summary>
        public void PushAllOutputs()
        {
            int i = 0;
            foreach (CyUdbDpOutput dpOutput in DpOutputs)
            {
                this.Shape.Outputs.UpdateRow(dpOutput, i++);
            }
        }

        /// <summary>
        /// Full refresh of all four shape sections: inputs, registers, outputs, then instructions.
        /// </summary>
        public void PushEverythingToShapes()
        {
            PushAllInputs();
            PushAllRegisters();
            PushAllOutputs();
            PushAllInstructions();
        }

        public enum CyDatapathInput
        {
            CLK,
            CS_ADDR,
            ROUTE_SI,
            ROUTE_CI,
            F0_LOAD,
            F1_LOAD,
            D0_LOAD,
            D1_LOAD
        }

        public CyUdbDpFifoSyncMode FifoSyncMode
        {
            get { return m_fifoSyncMode; }
            set { m_fifoSyncMode = value; }
        }

        public bool FifoCap
        {
            get { return m_fifoCap; }
            set { m_fifoCap = value; }
        }

        public bool FifoEdge
        {
            get { return m_fifoEdge; }
            set { m_fifoEdge = value; }
        }

        public bool FifoFast
        {
            get { return m_fifoFast; }
            set { m_fifoFast = value; }
        }

        public GarreTecName InstName
        {
            get
            {
                return m_name;
            }
        }

        /// <summary>
        /// Replaces the base part of the name through `GarreTecName.CreateWithNewBaseName`, then
        /// refreshes the shape's label. `CreateLegalHdlNames` uses this for renames it makes
        /// itself.
        /// </summary>
        public void SetInstName(string name)
        {
            m_name = GarreTecName.CreateWithNewBaseName(m_name, name);
            Shape.RefreshName(this);
        }

        /// <summary>
        /// A width change refreshes registers and name, because register expressions are normalized
        /// to `Width` and the masks and init values are sized to it. `MsbSel` also moves, since it
        /// is counted from `Width - 8`.
        /// </summary>
        public uint Width 
        {
            get { return m_width; } 
            set 
            {
                m_width = value;
                Shape.Registers.UpdateRegisters(this);
                Shape.RefreshName(this);
            }
        }

        /// <summary>
        /// `ShiftIn` may be null, so this returns null in that case instead of reading
        /// `.Expression`.
        /// </summary>
        public string ShiftInExpr
        {
            get
            {
                CyUdbExpr expr = ShiftIn;

                return expr == null ? null : ShiftIn.Expression;
            }
        }

        /// <summary>
        /// Changing the shift-out side refreshes every instruction row; it also changes the text of
        /// the SO output.
        /// </summary>
        public bool ShiftOutIsLeft
        {
            get { return m_shiftOutIsLeft; }
            set
            {
                m_shiftOutIsLeft = value;
                PushAllInstructions();
            }
        }

        /// <summary>
        /// Takes the expression of the first input whose role is `SI`. With no such input,
        /// `FindLoadExpr` returns a new, unattached input and this returns that input's expression.
        /// </summary>
        public CyUdbExpr ShiftIn
        {
            get
            {
                // Find first non-null expression.
                CyUdbDpInput dpLoadExpr = FindLoadExpr(CyUdbDpInputItem.SI);

                // Return first non-null expression.
                return dpLoadExpr == null ? null : dpLoadExpr.Expression;
            }
        }

        /// <summary>
        /// Assigning a new config does not refresh the shape, unlike the shift-flag setters below.
        /// </summary>
        public CyUdbShiftCfg ShiftCfgA
        {
            get { return m_shiftCfgA; }
            set { m_shiftCfgA = value; }
        }

        public CyUdbShiftCfg ShiftCfgB
        {
            get { return m_shiftCfgB; }
            set { m_shiftCfgB = value; }
        }

        /// <summary>
        /// The default shift-in bit shows as "0" or "1" in shift display text unless an arithmetic
        /// right shift turns it into "MSB".
        /// </summary>
        public bool DefaultShiftInIs0
        {
            get { return m_defaultShiftInIs0; }
            set
            {
                m_defaultShiftInIs0 = value;
                PushAllInstructions();
            }
        }

        public bool RightShiftIsArithmetic
        {
            get { return m_rightShiftIsArithmetic; }
            set
            {
                m_rightShiftIsArithmetic = value;
                PushAllInstructions();
            }
        }

        /// <summary>
        /// Stored as an offset from `Width - 8`. At width 16 with offset 7 the getter returns 15.
        /// Setting 12 at width 16 stores 12 - 8 = 4, so a later width of 24 gives 20.
        /// </summary>
        public uint MsbSel
        {
            get { return Width - 8 + m_msbOffset; }
            set
            {
                m_msbOffset = value - (Width - 8);
            }
        }

        /// <summary>
        /// Raw offset, kept relative to `Width - 8` so the selection keeps its place below the top
        /// bit when `Width` changes.
        /// </summary>
        internal uint MsbOffset
        {
            get { return m_msbOffset; }
        }

        /// <summary>
        /// Evaluated from `m_amaskExpr` on each read, not taken from `m_amask`, and forced to the
        /// current `Width`.
        /// </summary>
        public CyVerilogInt Amask
        {
            get
            {
                CyVerilogInt val = InterpolateAndCreateInt(m_amaskExpr);
                val.Width = Width;
                return val;
            }
        }

        /// <summary>
        /// Get returns the expression normalized to `Width`; set stores the string as given. Only
        /// the amask setter refreshes instructions, while the cmask setters refresh nothing.
        /// </summary>
        public string AmaskValue
        {
            get { return CyVerilogInt.NormalizeVerilogInt(m_amaskExpr, Width); }
            set
            {
                m_amaskExpr = value;
                PushAllInstructions();
            }
        }

        /// <summary>
        /// Same evaluation as `Amask`, from `m_cmask0Expr`.
        /// </summary>
        public CyVerilogInt Cmask0
        {
            get
            {
                CyVerilogInt val = InterpolateAndCreateInt(m_cmask0Expr);
                val.Width = Width;
                return val;
            }
        }

        public string Cmask0Value
        {
            get { return CyVerilogInt.NormalizeVerilogInt(m_cmask0Expr, Width); }
            set { m_cmask0Expr = value; }
        }

        /// <summary>
        /// Same evaluation as `Amask`, from `m_cmask1Expr`.
        /// </summary>
        public CyVerilogInt Cmask1
        {
            get
            {
                CyVerilogInt val = InterpolateAndCreateInt(m_cmask1Expr);
                val.Width = Width;
                return val;
            }
        }

        public string Cmask1Value
        {
            get { return CyVerilogInt.NormalizeVerilogInt(m_cmask1Expr, Width); }
            set { m_cmask1Expr = value; }
        }

        /// <summary>
        /// Refreshes instructions; the cmask enable flags below only change the compare texts built
        /// in `GetDisplayString`.
        /// </summary>
        public bool AmaskEnabled
        {
            get { return m_amaskEnabled; }
            set
            {
                m_amaskEnabled = value;
                PushAllInstructions();
            }
        }

        public bool Cmask0Enabled
        {
            get { return m_cmask0Enabled; }
            set { m_cmask0Enabled = value; }
        }

        public bool Cmask1Enabled
        {
            get { return m_cmask1Enabled; }
            set { m_cmask1Enabled = value; }
        }

        /// <summary>
        /// Picks the source pair for Config A of the CE1 and CL1 compares; `GetDisplayStrings`
        /// turns it into text.
        /// </summary>
        public CyUdbCmp1Input CompSelConfigA
        {
            get { return m_compSelConfigA; }
            set
            {
                m_compSelConfigA = value;
                PushAllInstructions();
            }
        }

        public CyUdbCmp1Input CompSelConfigB
        {
            get { return m_compSelConfigB; }
            set
            {
                m_compSelConfigB = value;
                PushAllInstructions();
            }
        }

        public int InstructionCount
        {
            get { return m_instructions.Count; }
        }

        /// <summary>
        /// Index must be below `InstructionCount`, which is 8 when built by the main constructor.
        /// </summary>
        public CyUdbInstruction GetInstruction(int index)
        {
            return m_instructions[index];
        }

        public int DpInputCount
        {
            get { return m_dpInputs.Count; }
        }

        public IEnumerable<CyUdbDpInput> DpInputs
        {
            get { return m_dpInputs; }
        }

        /// <summary>
        /// Index must be below `DpInputCount`.
        /// </summary>
        public CyUdbDpInput GetDpInput(int idx)
        {
            return m_dpInputs[idx];
        }
        
        public int DpOutputCount
        {
            get { return m_dpOutputs.Count; }
        }

        /// <summary>
        /// Yields the outputs one at a time rather than returning the vector itself.
        /// </summary>
        public IEnumerable<CyUdbDpOutput> DpOutputs
        {
            get
            {
                foreach (CyUdbDpOutput output in m_dpOutputs)
                {
                    yield return output;
                }
            }
        }

        public CyUdbDpOutput GetDpOutput(int index)
        {
            return m_dpOutputs[index];
        }

        /// <summary>
        /// Text for one output choice. Compare texts show the mask when its enable flag is set, and
        /// FIFO texts change with how the FIFO is used and with its level flag.
        /// </summary>
        public string GetDisplayString(CyUdbDpOutputItem dpOoutput)
        {
            switch (dpOoutput)
            {
                case CyUdbDpOutputItem.UNDEFINED: return "None";
                case CyUdbDpOutputItem.CE0:
                    return Cmask0Enabled ? "(A0 & cmask0) == D0" : "A0 == D0";
                case CyUdbDpOutputItem.CL0:
                    return Cmask0Enabled ? "(A0 & cmask0) < D0" : "A0 < D0";
                case CyUdbDpOutputItem.Z0: return "A0 == 0";
                // Appends one "F" per 4 bits using integer division: width 8 gives "A0 == 0xFF",
                // width 16 gives "A0 == 0xFFFF", and width 10 gives only "0xFF".
                case CyUdbDpOutputItem.FF0:
                    {
                        string str = "0x";
                        for (int i = 0; i < Width / 4; i++)
                        {
                            str += "F";
                        }
                        return "A0 == " + str;
                    }
                // Shows both compare configurations. With A set to A0_D1, B set to A1_D1 and
                // cmask1 off, this yields "Config A: A0 == D1, Config B: A1 == D1".
                case CyUdbDpOutputItem.CE1:
                {
                    string srcA1, srcB1;
                    GetDisplayStrings(CompSelConfigA, out srcA1, out srcB1);
                    string srcA2, srcB2;
                    GetDisplayStrings(CompSelConfigB, out srcA2, out srcB2);
                    return Cmask1Enabled ? ("Config A: (" + srcA1 + " & cmask1) == " + srcB1 + ", Config B: (" + srcA2 + " & cmask1) == "+ srcB2)
                                         : ("Config A: " + srcA1 + " == " + srcB1 + ", Config B: "+ srcA2 + " == "+ srcB2);
                }
                case CyUdbDpOutputItem.CL1:
                {
                    string srcA1, srcB1;
                    GetDisplayStrings(CompSelConfigA, out srcA1, out srcB1);
                    string srcA2, srcB2;
                    GetDisplayStrings(CompSelConfigB, out srcA2, out srcB2);
                    return Cmask1Enabled ? ("Config A: (" + srcA1 + " & cmask1) < " + srcB1 + ", Config B: (" + srcA2 + " & cmask1) < "+ srcB2)
                                            : ("Config A: " + srcA1 + " < " + srcB1 + ", Config B: "+ srcA2 + " < "+ srcB2);
                }
	            case CyUdbDpOutputItem.Z1: return "A1 == 0";
	            case CyUdbDpOutputItem.FF1:
                    {
                        string str = "0x";
                        for (int i = 0; i < Width / 4; i++)
                        {
                            str += "F";
                        }
                        return "A1 == " + str;
                    }
                case CyUdbDpOutputItem.OV_MSB: return "Overflow";
	            case CyUdbDpOutputItem.CO_MSB: return "Carry out";
	            case CyUdbDpOutputItem.CMSB: return "CRC MSB";
	            case CyUdbDpOutputItem.SO: return "Shift out (" + (ShiftOutIsLeft ? "left" : "right") + ")";
                // A FIFO with no load expression is described as an input. With
                // `F0LevelIsNotFullOrEmpty` true, that gives "F0 bus status (not full)".
                case CyUdbDpOutputItem.F0_BUS_STAT: return "F0 bus status " + GetExtraBusStatText(!F0UsedAsOutput, F0LevelIsNotFullOrEmpty);
                case CyUdbDpOutputItem.F0_BLK_STAT: return "F0 block status " + (!F0UsedAsOutput ? "(empty)" : "(full)");
                case CyUdbDpOutputItem.F1_BUS_STAT: return "F1 bus status " + GetExtraBusStatText(!F1UsedAsOutput, F1LevelIsNotFullOrEmpty);
                case CyUdbDpOutputItem.F1_BLK_STAT: return "F1 block status " + (!F1UsedAsOutput ? "(empty)" : "(full)");
                // Any other choice is shown by its enum name.
                default :
                    return dpOoutput.ToString();
            }
        }

        /// <summary>
        /// Lists the eight highest bit indices, high to low, boxed as objects: width 16 gives 15
        /// down to 8, and width 8 gives 7 down to 0.
        /// </summary>
        public List<object> GetMsbList()
        {
            List<object> itemList = new List<object>();
            
            uint count = 8;
            for (int i = (int)Width - 1; i >= Width - count; i--)
            {
                itemList.Add(i);
            }

            return itemList;
        }

        /// <summary>
        /// Input FIFOs are described by free space ("not full" or "at least half empty"), and
        /// output FIFOs by fill ("not empty" or "at least half full").
        /// </summary>
        private static string GetExtraBusStatText(bool isInput, bool notFullEmptyLevel)
        {
            string s;
            if (isInput)
            {
                s = (notFullEmptyLevel) ? "(not full)" : "(at least half empty)";
            }
            else
            {
                s = (notFullEmptyLevel) ? "(not empty)" : "(at least half full)";
            }
            return s;
        }

        /// <summary>
        /// Splits a compare selection into its two operand names. Values outside the four known
        /// ones yield "ERROR" for both.
        /// </summary>
        private static void GetDisplayStrings(CyUdbCmp1Input config, out string srca, out string srcb)
        {
            switch (config)
            {
                case CyUdbCmp1Input.A1_D1: srca = "A1"; srcb = "D1"; break;
                case CyUdbCmp1Input.A1_A0: srca = "A1"; srcb = "A0"; break;
                case CyUdbCmp1Input.A0_D1: srca = "A0"; srcb = "D1"; break;
                case CyUdbCmp1Input.A0_A0: srca = "A0"; srcb = "A0"; break;
                default: srca = "ERROR"; srcb = "ERROR"; break;
            }
        }


        /// <summary>
        /// Pass-through uses the resource string, and the two config selections are rendered from
        /// `ShiftCfgA` or `ShiftCfgB` with their label.
        /// </summary>
        public string GetDisplayString(CyUdbShift shift)
        {
            switch (shift)
            {
                case CyUdbShift.OP_PASS: return GarreTecResource.UdbShift_Pass;
                case CyUdbShift.SEL_CFGA: return GetDisplayString(ShiftCfgA, "A");
                case CyUdbShift.SEL_CFGB: return GetDisplayString(ShiftCfgB, "B");
                default: return shift.ToString();
            }
        }

        /// <summary>
        /// A left shift with the default shift-in of 0 gives "Shift Config A: (&lt;&lt; 1 | 0)". A
        /// right shift with arithmetic on gives "MSB" instead. A routed shift-in shows "SI" in
        /// either case.
        /// </summary>
        private string GetDisplayString(CyUdbShiftCfg shiftCfg, string cfg)
        {
            string opNotation = shiftCfg.Direction == CyUdbShiftDir.OP___SL ? "<< 1" : ">> 1";
            string defaultVal = DefaultShiftInIs0 ? "0" : "1";
            if (shiftCfg.Direction == CyUdbShiftDir.OP___SR && RightShiftIsArithmetic)
                defaultVal = "MSB";
            string siVal = (shiftCfg.SISel == CyUdbShiftInSel.ROUTE) ? "SI" : defaultVal;
            
            return String.Format("Shift Config {0}: ({1} | {2})", cfg, opNotation, siVal);
        }

        /// <summary>
        /// The undo snapshot is a full copy made by the copy constructor.
        /// </summary>
        public override ICyUndoObj CopyForUndo()
        {
            return new CyUdbDatapath (this);
        }

        /// <summary>
        /// The host must be the `CyUdbModel` that holds this datapath.
        /// </summary>
        public override void RemoveFromHost(ICyUndoHost host)
        {
            CyUdbModel model = host as CyUdbModel;
            model.RemoveDatapath(this);
        }

        /// <summary>
        /// Only after a successful base paste are instruction links and shape data restored, and
        /// only then is the datapath added to the model.
        /// </summary>
        protected override CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            CyErr err = base._pasteIntoTarget(tgt, nameMap, type);

            if (err.IsOk)
            {
                PostDeserializeFixup();
                UdbModel.AddDatapath(this);
            }
            return err;
        }

        /// <summary>
        /// Points every instruction back at this datapath, then has the shape reload its data. Both
        /// are needed after restore or paste.
        /// </summary>
        internal void PostDeserializeFixup()
        {
            foreach (CyUdbInstruction ins in m_instructions)
            {
                ins.Datapath = this;
            }
            Shape.RefreshData();
        }


        /// <summary>
        /// Refreshes the stored `CyVerilogInt` fields from the current expression evaluations, so
        /// the archive holds concrete values next to the strings.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnBeforeSerializationV2]
        // ReSharper disable UnusedMethodReturnValue.Local
        private void OnBeforeSerialize(CyArchiver ar)
        // ReSharper restore UnusedMethodReturnValue.Local
        {
            // The archiver is not used here.
            ZalroVio.SuppressUnused(ar);
            // Evaluating the register and mask properties relies on the model, so the refresh
            // happens only when one is present.
            if (UdbModel != null)
            {
                bool usesInterpolation = false;

                // Create an unbound copy of all register fields
                m_a0InitValue.Width = A0InitValue.Width;
                m_a0InitValue.Value = A0InitValue.Value;
                usesInterpolation |= InterpolationUsed(m_a0InitValueExpr);
                m_a1InitValue.Width = A1InitValue.Width;
                m_a1InitValue.Value = A1InitValue.Value;
                usesInterpolation |= InterpolationUsed(m_a1InitValueExpr);
                m_d0InitValue.Width = D0InitValue.Width;
                m_d0InitValue.Value = D0InitValue.Value;
                usesInterpolation |= InterpolationUsed(m_d0InitValueExpr);
                m_d1InitValue.Width = D1InitValue.Width;
                m_d1InitValue.Value = D1InitValue.Value;
                usesInterpolation |= InterpolationUsed(m_d1InitValueExpr);
                m_amask.Width = Amask.Width;
                m_amask.Value = Amask.Value;
                usesInterpolation |= InterpolationUsed(m_amaskExpr);
                m_cmask0.Width = Cmask0.Width;
                m_cmask0.Value = Cmask0.Value;
                usesInterpolation |= InterpolationUsed(m_cmask0Expr);
                m_cmask1.Width = Cmask1.Width;
                m_cmask1.Value = Cmask1.Value;
                usesInterpolation |= InterpolationUsed(m_cmask1Expr);

                // `m_breakCreator30` is set when any of the seven expressions uses interpolation,
                // and cleared otherwise.
                if (usesInterpolation)
                {
                    m_breakCreator30 = new CyBreakCreator30();
                    ZalroVio.SuppressUnused(m_breakCreator30);
                }
                else
                {
                    m_breakCreator30 = null;
                }
            }
            else
            {
                // Datapath was constructed without a UdbModel
                m_breakCreator30 = new CyBreakCreator30();
            }
        }

        /// <summary>
        /// Upgrades state loaded from older archive versions. Version 1 data goes through both
        /// branches.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        // ReSharper disable UnusedMethodReturnValue.Local
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        // ReSharper restore UnusedMethodReturnValue.Local
        {
            ZalroVio.SuppressUnused(inst);
            // Before version 3 the offset was counted the other way: a stored 0 becomes 7, which
            // at width 8 gives `MsbSel` 7.
            if (oldCD.Version < 3)
            {
                m_msbOffset = 7 - m_msbOffset;
            }
            // Before version 2 only the integer values were stored, so the expression strings are
            // rebuilt from them.
            if (oldCD.Version < 2)
            {
                m_a0InitValueExpr = m_a0InitValue.ToString();
                m_a1InitValueExpr = m_a1InitValue.ToString();
                m_d0InitValueExpr = m_d0InitValue.ToString();
                m_d1InitValueExpr = m_d1InitValue.ToString();
                m_amaskExpr = m_amask.ToString();
                m_cmask0Expr = m_cmask0.ToString();
                m_cmask1Expr = m_cmask1.ToString();
            }
        }

        /// <summary>
        /// Makes the instance name and each defined output name legal HDL names and unique. Every
        /// name handed out goes into `extraNames` so later names in the same pass avoid it.
        /// </summary>
        void ICyUdbNamedEntity.CreateLegalHdlNames(CyUdbModel model)
        {
            CyExtraNameProvider extraNames = new CyExtraNameProvider(model);
            // An empty name first becomes the default prefix so the availability check below has a
            // base to work from.
            if (string.IsNullOrEmpty(InstName.CanonicalName))
            {
                SetInstName(DEFAULT_NAME_PREFIX);
            }
            if (!model.IsAvailableHdlName(InstName.BaseName))
            {
                SetInstName(model.GetAvailableHdlName(extraNames, CySsModel.GetPrefix(InstName.CanonicalName)));
                extraNames.Add(InstName.BaseName);
            }
            // `i` counts every output, undefined ones too, so it stays equal to the shape row
            // index passed to `UpdateRow`.
            int i = 0;
            foreach (CyUdbDpOutput dpOutput in m_dpOutputs)
            {
                if (dpOutput.DpOutput != CyUdbDpOutputItem.UNDEFINED)
                {
                    if (!model.IsAvailableHdlName(dpOutput.OutputName.CanonicalName))
                    {
                        dpOutput.SetCondName(model.GetAvailableHdlName(extraNames,
                                                                   CySsModel.GetPrefix(dpOutput.OutputName.CanonicalName)));
                        extraNames.Add(dpOutput.OutputName.CanonicalName);
                        Shape.Outputs.UpdateRow(dpOutput, i);
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Yields the instance name first, then a Conditional name for each output that is not
        /// `UNDEFINED`.
        /// </summary>
        IEnumerable<CyUdbHdlName> ICyUdbNamedEntity.GetHdlNames()
        {
            yield return new CyUdbHdlName(InstName, CyUdbNameSrc.Datapath, false);

            foreach (CyUdbDpOutput dpOutput in m_dpOutputs)
            {
                if (dpOutput.DpOutput != CyUdbDpOutputItem.UNDEFINED)
                {
                    yield return new CyUdbHdlName(dpOutput.OutputName, CyUdbNameSrc.Conditional, true);
                }
            }
        }

        bool ICyUdbNamedEntity.IsSelected
        {
            get { return Shape.Selected; }
        }


        /// <summary>
        /// Evaluated from `m_a0InitValueExpr` on each read and sized to `Width`;
        /// `OnBeforeSerialize` reads this to refresh the stored field.
        /// </summary>
        public CyVerilogInt A0InitValue
        {
            get
            {
                CyVerilogInt val = InterpolateAndCreateInt(m_a0InitValueExpr);
                val.Width = Width;
                return val;
            }
        }

        /// <summary>
        /// Get returns the normalized form; set stores the raw string and refreshes the registers
        /// panel. The A1, D0 and D1 pairs below work the same way.
        /// </summary>
        public string A0InitValueExpr
        {
            get { return CyVerilogInt.NormalizeVerilogInt(m_a0InitValueExpr, Width); }
            set 
            { 
               m_a0InitValueExpr = value;
               Shape.Registers.UpdateRegisters(this);
            }
        }

        public CyVerilogInt A1InitValue
        {
            get
            {
                CyVerilogInt val = InterpolateAndCreateInt(m_a1InitValueExpr);
                val.Width = Width;
                return val;
            }
        }

        public string A1InitValueExpr
        {
            get { return CyVerilogInt.NormalizeVerilogInt(m_a1InitValueExpr, Width); }
            set 
            {
                m_a1InitValueExpr = value;
                Shape.Registers.UpdateRegisters(this);
            }
        }

        public CyVerilogInt D0InitValue
        {
            get
            {
                CyVerilogInt val = InterpolateAndCreateInt(m_d0InitValueExpr);
                val.Width = Width;
                return val;
            }
        }

        public string D0InitValueExpr
        {
            get { return CyVerilogInt.NormalizeVerilogInt(m_d0InitValueExpr, Width); }
            set 
            { 
               m_d0InitValueExpr = value;
               Shape.Registers.UpdateRegisters(this);
            }
        }

        public CyVerilogInt D1InitValue
        {
            get
            {
                CyVerilogInt val = InterpolateAndCreateInt(m_d1InitValueExpr);
                val.Width = Width;
                return val;
            }
        }

        public string D1InitValueExpr
        {
            get { return CyVerilogInt.NormalizeVerilogInt(m_d1InitValueExpr, Width); }
            set 
            {
                m_d1InitValueExpr = value;
                Shape.Registers.UpdateRegisters(this);
            }
        }

        /// <summary>
        /// Tries the item kinds in the order given, scanning all inputs for each, so the order of
        /// the kinds beats input position. With no match it returns a new input that is not added
        /// to `m_dpInputs`.
        /// </summary>
        private CyUdbDpInput FindLoadExpr(params CyUdbDpInputItem[] items)
        {
            foreach (CyUdbDpInputItem item in items)
            {
                foreach (CyUdbDpInput input in DpInputs)
                {
                    if (input.DpInput == item)
                        return input;
                }
            }
            return new CyUdbDpInput(this);
        }

        public CyUdbDpInput D0Load
        {
            get { return FindLoadExpr(CyUdbDpInputItem.D0_F0); }
        }

        public CyUdbDpInput D1Load
        {
            get { return FindLoadExpr(CyUdbDpInputItem.D1_F1); }
        }

        public CyUdbDpInput F0Load
        {
            // F0_A0 is preferred over F0_A1, and both over F0_ALUout, whatever their input
            // positions.
            get { return FindLoadExpr(CyUdbDpInputItem.F0_A0, CyUdbDpInputItem.F0_A1, CyUdbDpInputItem.F0_ALUout); }
        }

        public CyUdbDpInput F1Load
        {
            get { return FindLoadExpr(CyUdbDpInputItem.F1_A0, CyUdbDpInputItem.F1_A1, CyUdbDpInputItem.F1_ALUout); }
        }

        /// <summary>
        /// Depends on the expression of whichever input `F0Load` returns, including the unattached
        /// fallback. `GetDisplayString` treats false as "used as input".
        /// </summary>
        public bool F0UsedAsOutput
        {
            get { return F0Load.Expression != null; }
        }

        public bool F1UsedAsOutput
        {
            get { return F1Load.Expression != null; }
        }

        // FIFO0 is marked as an Input with at least one instruction where A0 is taking F0 as its input.
        public bool F0UsedAsInput
        {
            get
            {
                foreach (CyUdbInstruction inst in m_instructions)
                {
                    if (inst.A0WriteSource == CyUdbA0WriteSource.SRC___F0)
                        return true;
                }
                return false;
            }
        }

        // FIFO1 is marked as an Input with at least one instruction where A1 is taking F1 as its input.
        public bool F1UsedAsInput
        {
            get
            {
                foreach (CyUdbInstruction inst in m_instructions)
                {
                    if (inst.A1WriteSource == CyUdbA1WriteSource.SRC___F1)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only changes status text and the registers panel.
        /// </summary>
        public bool F0LevelIsNotFullOrEmpty
        {
            get { return m_f0LevelIsNotFullOrEmpty; }
            set
            {
                m_f0LevelIsNotFullOrEmpty = value;
                Shape.Registers.UpdateRegisters(this);
            }
        }

        public bool F1LevelIsNotFullOrEmpty
        {
            get { return m_f1LevelIsNotFullOrEmpty; }
            set
            {
                m_f1LevelIsNotFullOrEmpty = value;
                Shape.Registers.UpdateRegisters(this);
            }
        }

        public bool F0InvertClock
        {
            get { return m_f0InvertClock; }
            set
            {
                m_f0InvertClock = value;
                Shape.Registers.UpdateRegisters(this);
            }
        }

        public bool F1InvertClock
        {
            get { return m_f1InvertClock; }
            set
            {
                m_f1InvertClock = value;
                Shape.Registers.UpdateRegisters(this);
            }
        }

        /// <summary>
        /// Intentionally empty; here `PushComplete` only satisfies `ICyUdbDpRegisters` when this
        /// datapath is the target of `PushAllRegisters`.
        /// </summary>
        public void PushComplete()
        {
        }

        /// <summary>
        /// Same operand pairs as `GetDisplayStrings`, phrased as "compare to", with the cmask1
        /// prefix when enabled.
        /// </summary>
        public static string GetDisplayString(CyUdbCmp1Input cmp, bool cmask1Enabled)
        {
            switch (cmp)
            {
                case CyUdbCmp1Input.A1_D1: return cmask1Enabled ? "(A1 & cmask1) compare to D1" : "A1 compare to D1";
                case CyUdbCmp1Input.A1_A0: return cmask1Enabled ? "(A1 & cmask1) compare to A0" : "A1 compare to A0";
                case CyUdbCmp1Input.A0_D1: return cmask1Enabled ? "(A0 & cmask1) compare to D1" : "A0 compare to D1";
                case CyUdbCmp1Input.A0_A0: return cmask1Enabled ? "(A0 & cmask1) compare to A0" : "A0 compare to A0";
                default: return "ERROR";
            }
        }

        /// <summary>
        /// Built once per instance, and its order matches the shape's instruction rows.
        /// </summary>
        private readonly CyVector<CyUdbInstruction> m_instructions;        
        private GarreTecName m_name;
		private uint m_width;
        private CyUdbShiftCfg m_shiftCfgA;
        private CyUdbShiftCfg m_shiftCfgB;
        private bool m_shiftOutIsLeft;
        private bool m_defaultShiftInIs0;
        private bool m_rightShiftIsArithmetic;
        private readonly CyUdbNamedExpr m_carryIn;
        /// <summary>
        /// Offset added to `Width - 8` to give `MsbSel`.
        /// </summary>
        private uint m_msbOffset;
        /// <summary>
        /// Snapshot field, refreshed only by `OnBeforeSerialize` and used as the source in the
        /// version 1 upgrade. Reads go through `m_amaskExpr`.
        /// </summary>
        private readonly CyVerilogInt m_amask;
        private string m_amaskExpr;
        private readonly CyVerilogInt m_cmask0;
        private string m_cmask0Expr;
        private readonly CyVerilogInt m_cmask1;
        private string m_cmask1Expr;
        private bool m_amaskEnabled;
        private bool m_cmask0Enabled;
        private bool m_cmask1Enabled;
        private CyUdbCmp1Input m_compSelConfigA;
        private CyUdbCmp1Input m_compSelConfigB; 

		/// <summary>
		/// Order matches the shape's input rows, and `FindLoadExpr` searches it in this order.
		/// </summary>
		private readonly CyVector<CyUdbDpInput> m_dpInputs;
        private readonly CyVector<CyUdbDpOutput> m_dpOutputs;

        #region Register values
        /// <summary>
        /// Like the masks, the register ints are snapshots and the paired strings are what the
        /// getters evaluate.
        /// </summary>
        private readonly CyVerilogInt m_a0InitValue;
        private string m_a0InitValueExpr;
        private readonly CyVerilogInt m_a1InitValue;
        private string m_a1InitValueExpr;
        private readonly CyVerilogInt m_d0InitValue;
        private string m_d0InitValueExpr;
        private readonly CyVerilogInt m_d1InitValue;
        private string m_d1InitValueExpr;
        private bool m_f0LevelIsNotFullOrEmpty;
        private bool m_f1LevelIsNotFullOrEmpty;
        private bool m_f0InvertClock;
        private bool m_f1InvertClock;
        #endregion

        #region Control and stats registers
        private CyUdbDpFifoSyncMode m_fifoSyncMode;
        private bool m_fifoEdge;
        private bool m_fifoCap;
        private bool m_fifoFast;
        #endregion

        /// <summary>
        /// Written only by `OnBeforeSerialize`.
        /// </summary>
        private object m_breakCreator30;
   }
}
