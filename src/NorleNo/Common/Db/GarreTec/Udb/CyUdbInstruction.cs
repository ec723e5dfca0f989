/*
 * Stores one datapath instruction's settings: A and B sources, ALU function, shift, A0 and A1
 * write sources, compare config and comment. PushConfig copies them into another ICyUdbInstruction
 * and then calls its PushComplete. PullConfig copies them from another instruction and then
 * refreshes this instruction's row in the owning table shape. GetAluOut turns an instruction and
 * its datapath's shift settings into readable text. CyUdbShiftCfg holds a shift direction and a
 * shift-in selection, and it calls PushAllInstructions on its datapath each time either one is
 * set.
 */
using System;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;




namespace NorleNo.Common.Db.GarreTec.Udb
{
    [CySerializable(Version=1)]
    [Guid("B37E19AB-3E5B-48cc-8629-4131DC566F28")]	
	[CyTypeMapper()]
	public class CyUdbInstruction : ICyUdbInstruction
	{
		/// <summary>
		/// This field is not serialized, and the copy constructor sets it to null. GetAluOut reads
		/// Datapath for shift and amask settings, so it must be assigned before an instruction is
		/// passed there.
		/// </summary>
		[CyNonSerializable()]
		private CyUdbDatapath			m_datapath;
		/// <summary>
		/// This index selects the address text: Address returns ADDR[m_index + 1], so index 0 reads
		/// ADDR[1].
		/// </summary>
		private readonly int			m_index;
		private string					m_comment;
		private CyUdbSrcA				m_srcA;
		private CyUdbSrcB				m_srcB;
		private CyUdbFunction			m_function;
		private readonly bool			 m_useDefaultCarryIn;
		private CyUdbShift				m_shift;
		private CyUdbA0WriteSource		m_a0WriteSrc;
		private CyUdbA1WriteSource		m_a1WriteSrc;
		private CyUdbCompareConfig		m_compareConfig;

		/// <summary>
		/// PullConfig uses the table and row index to update the displayed row after settings
		/// change.
		/// </summary>
		private readonly CyUdbDpInstrTableShape m_table;
		private readonly int m_idx;
		
		protected CyUdbInstruction(CyArchiver ar)
		{			
			ZalroVio.SuppressUnused(ar);
		}		
        
		/// <summary>
		/// Defaults: source A is A0, source B is D0, the function and shift pass values through,
		/// neither accumulator is written, and compare config A is used.
		/// </summary>
		public CyUdbInstruction(CyUdbDatapath dp, int index, CyUdbDpInstrTableShape table, int idx)
		{
			m_datapath		= dp;
			m_index			= index;
			m_comment		= String.Empty;
			m_srcA			= CyUdbSrcA.A0;
			m_srcB			= CyUdbSrcB.D0;
			m_function		= CyUdbFunction.OP_PASS;
			m_shift			= CyUdbShift.OP_PASS;
			m_a0WriteSrc	= CyUdbA0WriteSource.SRC_NONE;
			m_a1WriteSrc	= CyUdbA1WriteSource.SRC_NONE;
			m_compareConfig = CyUdbCompareConfig.CFGA;
			m_table = table;
			m_idx = idx;
			m_useDefaultCarryIn = true;
		}

		public CyUdbInstruction(CyUdbInstruction src)
		{
			m_datapath		= null;
			m_index			= src.m_index;
			m_comment		= src.m_comment;
			m_srcA			= src.m_srcA;
			m_srcB			= src.m_srcB;
			m_function		= src.m_function;
			m_shift			= src.m_shift;
			m_a0WriteSrc	= src.m_a0WriteSrc;
			m_a1WriteSrc	= src.m_a1WriteSrc;
			m_compareConfig = src.m_compareConfig;
			m_useDefaultCarryIn = src.m_useDefaultCarryIn;
		}
	 

		#region ICyUdbInstruction IMPLEMENTATION

		/// <summary>
		/// Address is copied after the other settings, and PushComplete is called last, so the
		/// destination gets every value before it is told the push is done. Datapath is not copied.
		/// </summary>
		public void PushConfig(ICyUdbInstruction dst)
		{
			dst.A0WriteSource	= this.A0WriteSource;
			dst.A1WriteSource	= this.A1WriteSource;
			dst.Comment			= this.Comment;
			dst.CompareConfig	= this.CompareConfig;
			dst.Function		= this.Function;
			dst.Shift			= this.Shift;
			dst.SrcA			= this.SrcA;
			dst.SrcB			= this.SrcB;			
            dst.Address			= this.Address;

			dst.PushComplete();
		}

		/// <summary>
		/// Address is not pulled, because it follows from m_index alone. The table row is updated
		/// only after every setting has been assigned.
		/// </summary>
		public void PullConfig(ICyUdbInstruction src)
		{
			this.A0WriteSource	= src.A0WriteSource;
			this.A1WriteSource	= src.A1WriteSource;
			this.Comment		= src.Comment;
			this.CompareConfig	= src.CompareConfig;
			this.Function		= src.Function;
			this.Shift			= src.Shift;
			this.SrcA			= src.SrcA;
			this.SrcB			= src.SrcB;
			m_table.UpdateRow(this, m_idx);
		}		
		
		public CyUdbDatapath Datapath
		{
			get { return m_datapath; }
			// Each setter stores the value and then calls OnDataChanged, whose body is empty here.
			set { m_datapath = value; OnDataChanged(); }
		}

		public string Comment
		{
			get { return m_comment; }
			set { m_comment = value; OnDataChanged(); }
		}
		
		public CyUdbSrcA SrcA
		{
			get { return m_srcA; }
			set { m_srcA = value; OnDataChanged(); }
		}

		public CyUdbSrcB SrcB
		{
			get { return m_srcB; }
			set { m_srcB = value; OnDataChanged(); }
		}

		public CyUdbCompareConfig CompareConfig
		{
			get { return m_compareConfig; }
			set { m_compareConfig = value; OnDataChanged(); }
		}

		public CyUdbFunction Function
		{
			get { return m_function; }
			set { m_function = value; OnDataChanged(); }
		}

		public CyUdbShift Shift
		{
			get { return m_shift; }
			set { m_shift = value; OnDataChanged(); }
		}


		public CyUdbA0WriteSource A0WriteSource
		{
			get { return m_a0WriteSrc; }
			set { m_a0WriteSrc = value; OnDataChanged(); }
		}

		public CyUdbA1WriteSource A1WriteSource
		{
			get { return m_a1WriteSrc; }
			set { m_a1WriteSrc = value; OnDataChanged(); }
		}

		public string Address 
		{
			get { return CyUdbDpInstrTableShape.ADDR[m_index + 1]; }
			// The assigned value is discarded, so PushConfig's write of Address has no effect on
			// an instruction of this type.
			set { ZalroVio.SuppressUnused(value); }
		}       
       
		public void PushComplete()
		{
		}      

		#endregion

		protected void OnDataChanged()
		{
		}
        
		/// <summary>
		/// Example: if A and B display as a and b, with OP__ADD, OP_PASS shift and amask off, fn is
		/// "(a + b) " and the result after Trim is "(a + b)".
		/// </summary>
		public static string GetAluOut(ICyUdbInstruction instr)
		{
			var a = CyUdbModel.GetDisplayString(instr.SrcA);
			var b = CyUdbModel.GetDisplayString(instr.SrcB);

			//ALU part
			string alu;
			switch(instr.Function)
			{
				// Any function not listed below shows as "ERROR" instead of throwing.
				default:				alu = "ERROR";			break;
				case CyUdbFunction.OP_PASS:	alu = a; 				break;
				case CyUdbFunction.OP__INC: alu = String.Format("{0} + 1", a); 		break;
				case CyUdbFunction.OP__DEC: alu = String.Format("{0} - 1", a);		break;	
				case CyUdbFunction.OP__ADD: alu = String.Format("{0} + {1}", a, b);	break;
				case CyUdbFunction.OP__SUB: alu = String.Format("{0} - {1}", a, b);	break;
				case CyUdbFunction.OP__XOR: alu = String.Format("{0} ^ {1}", a, b);	break;
				case CyUdbFunction.OP__AND:	alu = String.Format("{0} & {1}", a, b);	break;
				case CyUdbFunction.OP___OR: alu = String.Format("{0} | {1}", a, b);	break;
			}

			//Shifter part
			string shifter = "";
            // Only the two config-selected shifts add a shifter. Their direction comes from the
            // datapath's config A or B, and any direction other than left shows as a right shift.
            switch (instr.Shift)
			{
			    case CyUdbShift.SEL_CFGA:
			        shifter = instr.Datapath.ShiftCfgA.Direction == CyUdbShiftDir.OP___SL ? "<< 1" : ">> 1";
			        break;
			    case CyUdbShift.SEL_CFGB:
			        shifter = instr.Datapath.ShiftCfgB.Direction == CyUdbShiftDir.OP___SL ? "<< 1" : ">> 1";
			        break;
			    case CyUdbShift.OP_PASS:
			        shifter = "";
			        break;
			}

			//Combine ALU and shifter output
			var fn = String.Format("({0}) {1}", alu, shifter);
			// With amask enabled, the example becomes "((a + b) ) & amask".
			var fn2 = instr.Datapath.AmaskEnabled ? String.Format("({0}) & amask", fn) : fn;
			// A second line naming the shift-in source is added only when a shift config is
			// selected.
			switch (instr.Shift)
			{
			    case CyUdbShift.SEL_CFGA:						
					fn2 += "\nShift in " + GetShiftInValue(instr.Datapath, instr.Datapath.ShiftCfgA);
			        break;
			    case CyUdbShift.SEL_CFGB:
					fn2 += "\nShift in " + GetShiftInValue(instr.Datapath, instr.Datapath.ShiftCfgB);
			        break;
			}
			// Trim removes the trailing space that fn leaves when the shifter text is empty.
			return fn2.Trim();
		}

		/// <summary>
		/// Zero-fill mode gives "MSB" for a right shift on a datapath whose right shift is
		/// arithmetic. Otherwise it gives "0" or "1" from DefaultShiftInIs0. Every other selection
		/// gives "SI".
		/// </summary>
		private static string GetShiftInValue(CyUdbDatapath dp, CyUdbShiftCfg cfg)
		{
		    if (cfg.SISel == CyUdbShiftInSel.SI_ZERO_FILL)
		    {
		        if (cfg.Direction != CyUdbShiftDir.OP___SL && dp.RightShiftIsArithmetic)
		        {
		            return "MSB";
		        }
		        return dp.DefaultShiftInIs0 ? "0" : "1";
		    }
		    return "SI";
		}
	}


	[CySerializable(Version=1)]
    [Guid("EF559C03-A647-4f86-9ABE-0D1A5D632C13")]	
	[CyTypeMapper()]
	public class CyUdbShiftCfg
	{
		private readonly CyUdbDatapath m_datapath;

		private CyUdbShiftDir m_direction;

        private CyUdbShiftInSel m_siSel;

		protected CyUdbShiftCfg(CyArchiver ar)
		{
			ZalroVio.SuppressUnused(ar);
		}		
    
		public CyUdbShiftCfg(CyUdbDatapath dp, CyUdbShiftDir dir, CyUdbShiftInSel siSel)
		{
			m_datapath = dp;
			m_direction = dir;
			m_siSel = siSel;
		}

		/// <summary>
		/// The copy takes the source's direction and shift-in selection but belongs to newDp, so
		/// its setters push that datapath's instructions.
		/// </summary>
		public CyUdbShiftCfg(CyUdbShiftCfg src, CyUdbDatapath newDp)
		{
			m_datapath = newDp;
			m_direction = src.m_direction;
			m_siSel = src.m_siSel;
		}

		public CyUdbShiftDir Direction
		{
			get { return m_direction; }
			// PushAllInstructions runs on every assignment, even when the value does not change.
			set
			{
				m_direction = value;
                m_datapath.PushAllInstructions();
			}
		}

        public CyUdbShiftInSel SISel
        {
            get { return m_siSel; }
            set
            {
                this.m_siSel = value;
                m_datapath.PushAllInstructions();	
            }
        }
	}	
}
