/*
 * Models a Cortex-M debug halting control register and a set of ADIv5 debug-port and access-port
 * registers, each as a four-byte array whose index 0 holds bits 7..0 and index 3 holds bits
 * 31..24. Each class keeps its bits in a private m_value array. Its bool and small-integer
 * properties read or rewrite single bit fields in place. Value hands out a fresh four-byte copy
 * for writing to the target. ParseValue loads a four-byte read back into the object after checking
 * its length and, for most classes, that reserved bits are zero. Address and APnDP report where
 * each register lives, and APnDP is true only for the Apacc control/status word.
 */
using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.ARM
{
	// ADIv5 Debug Control Register Bits
	// X: Unused
	public class CyArmDebugControlRegister : IZalroVioControlRegister
	{
		/// <summary>
		/// A full 32-bit memory address, unlike the one-byte Address values of the port registers
		/// below.
		/// </summary>
		const uint ADDRESS          = 0xE000EDF0;
		const int REGISTER_SIZE    = 4;
		/// <summary>
		/// Bytes run least significant first, so INITIAL_VALUE_0 is bits 7..0 and INITIAL_VALUE_3
		/// is bits 31..24, as the ranges on the constants show.
		/// </summary>
		const byte INITIAL_VALUE_0  = 0x00;
		const byte INITIAL_VALUE_1  = 0x00;
		const byte INITIAL_VALUE_2  = 0x5F; // DHCSR [23:16] : DBGKEY_2: Load = 0x5F. Not Reset by System Reset, however can be reset by Cortex-M3 power-up reset
		const byte INITIAL_VALUE_3  = 0xA0; // DHCSR [31:24] : DBGKEY_1: Load = 0xA0. Not Reset by System Reset or Cortex-M3 power-up reset
		const byte RESET_ST_ENABLE  = 0x02; // DHCSR [17] : S_RESET_ST: Read Only
		const byte RETIRE_ST_ENABLE = 0x01; // DHCSR [16] : S_RETIRE_ST: Read Only
		const byte LOCKUP_ST_ENABLE = 0x08; // DHCSR [11] : S_LOCKUP: Read Only
		const byte SLEEP_ST_ENABLE  = 0x04; // DHCSR [10] : S_SLEEP: Read Only
		const byte HALT_ST_ENABLE   = 0x02; // DHCSR [9] : S_HALT: Read Only
		const byte REGRDYG_ST_ENABLE = 0x01; // DHCSR [8] : S_REGRDY: Read Only
		const byte SNAP_STAL_ENABLE  = 0x20; // DHCSR [5] : C_SNAPSTALL: Read Write ** - not used in ARM initiallly, but is implemented in known applications
		/// <summary>
		/// Each *_MASK is the complement of its *_ENABLE bit (0xDF is ~0x20), so ANDing with it
		/// clears only that bit while ORing the enable sets it.
		/// </summary>
		const byte SNAP_STAL_MASK    = 0xDF;
		const byte MASK_INT_ENABLE   = 0x08; // DHCSR [3] : C_MASKINTS: Read Write
		const byte MASK_INT_MASK     = 0xF7;
		const byte STEP_ENABLE       = 0x04; // DHCSR [2] : C_STEP: Read Write
		const byte STEP_MASK         = 0xFB;
		const byte HALT_ENABLE       = 0x02; // DHCSR [1] : C_HALT Read Write
		const byte HALT_MASK         = 0xFD;
		const byte DBG_ENABLE_ENABLE = 0x01; // DHCSR [0] : C_DEBUGEN Read Write
		const byte DBG_ENABLE_MASK   = 0xFE;

		/// <summary>
		/// Working copy of the register; the setters change only byte 0, and bytes 2 and 3 change
		/// only through ParseValue.
		/// </summary>
		byte[] m_value;

		public CyArmDebugControlRegister()
			:base()
		{
			// Starts with the key bytes in place and every control bit cleared.
			m_value = new byte[REGISTER_SIZE] {INITIAL_VALUE_0, INITIAL_VALUE_1, INITIAL_VALUE_2, INITIAL_VALUE_3};
		}

		public uint Address
		{
			get { return ADDRESS; }
		}

		public byte[] Value
		{
			// Builds a new array each call, so bytes 2 and 3 are always sent as 0x5F and 0xA0
			// whatever ParseValue stored there, and callers cannot alter m_value through the
			// result.
			get { return new byte[REGISTER_SIZE] {m_value[0], m_value[1], INITIAL_VALUE_2, INITIAL_VALUE_3}; } // force INITIAL_VALUE_2 & 3 to be 0x5f & 0xA0
		}

		public bool ResetStatus
		{
			get { return (m_value[3] & RESET_ST_ENABLE) > 0; }
		}

		public bool RetireStatus
		{
			get { return (m_value[3] & RETIRE_ST_ENABLE) > 0; }
		}

		public bool LockupStatus
		{
			get { return (m_value[2] & LOCKUP_ST_ENABLE) > 0; }
		}

		public bool SleepStatus
		{
			get { return (m_value[2] & SLEEP_ST_ENABLE) > 0; }
		}

		public bool HaltStatus
		{
			get { return (m_value[2] & HALT_ST_ENABLE) > 0; }
		}

		public bool RegisterReadyStatus
		{
			get { return (m_value[2] & REGRDYG_ST_ENABLE) > 0; }
		}

		public bool SnapStall
		{
			get { return (m_value[0] & SNAP_STAL_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? (m_value[0] | SNAP_STAL_ENABLE) : (m_value[0] & SNAP_STAL_MASK)); }
		}

		public bool MaskInterrupt
		{
			get { return (m_value[0] & MASK_INT_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? (m_value[0] | MASK_INT_ENABLE) : (m_value[0] & MASK_INT_MASK)); }
		}

		public bool Step
		{
			get { return (m_value[0] & STEP_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? (m_value[0] | STEP_ENABLE) : (m_value[0] & STEP_MASK)); }
		}

		public bool Halt
		{
			get { return (m_value[0] & HALT_ENABLE) > 0; }
			// Example: with byte 0 at 0x03, setting Halt to false gives 0x03 & 0xFD = 0x01,
			// leaving the debug-enable bit set.
			set { m_value[0] = (byte)(value ? (m_value[0] | HALT_ENABLE) : (m_value[0] & HALT_MASK)); }
		}

		public bool Enable
		{
			get { return (m_value[0] & DBG_ENABLE_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? (m_value[0] | DBG_ENABLE_ENABLE) : (m_value[0] & DBG_ENABLE_MASK)); }
		}

		/// <summary>
		/// Parse the given buffer data into this register representation
		/// </summary>
		/// <param name="data">raw buffer data</param>
		/// <returns>true if success, false otherwise</returns>
		public bool ParseValue(byte[] data)
		{
			// A null data throws NullReferenceException here; any length other than four leaves
			// the old contents untouched.
			if (data.Length != REGISTER_SIZE)
				return false;
			// Keeps the caller's array itself, not a copy, so later setter calls write into that
			// same array.
			m_value = data;
			return true;
		}
	}

	// ADIv5 Apacc Ctrl/Stat / Word Register Bits
	// X: Unused
	public class CyArmApaccCtrlStatWrdRegister : IZalroVioInterfaceRegister, IZalroVioXferSizeRegister
	{
		const byte MASTER_TYPE_ENABLE      = 0x20;
		const byte MASTER_TYPE_MASK        = 0xDF;
		                                   
		const byte USER_PRIV_ENABLE        = 0x02;
		const byte USER_PRIV_MASK          = 0xFD;

		const byte OPERATION_MODE_ENABLE   = 0x0F;
		const byte OPERATION_MODE_MASK     = 0xF0;
		                                   
		const byte XFER_IN_PROG_ENABLE     = 0x80;
		const byte XFER_IN_PROG_MASK       = 0x7F;
		                                   
		const byte DEBUG_ST_ENABLE         = 0x40;
		const byte DEBUG_ST_MASK           = 0xBF;

		const byte ADDR_INC_MASK           = 0xCF;
		const byte XFER_SIZE_MASK          = 0xFC;

		/// <summary>
		/// Register offset 0x00 on the access-port side, as APnDP below reports.
		/// </summary>
		const byte ADDRESS = 0x00;

		byte[] m_value;

		public CyArmApaccCtrlStatWrdRegister()
		{
			// Reset supplies the zeroed array every accessor indexes, so it must run before any
			// property is read.
			Reset();
		}

		public bool MasterType
		{
			get { return (m_value[3] & MASTER_TYPE_ENABLE) > 0; }
			set { m_value[3] = (byte)(value ? m_value[3] | MASTER_TYPE_ENABLE : m_value[3] & MASTER_TYPE_MASK); }
		}

		public bool UserPrivilege
		{
			get { return (m_value[3] & USER_PRIV_ENABLE) > 0; }
			set { m_value[3] = (byte)(value ? m_value[3] | USER_PRIV_ENABLE : m_value[3] & USER_PRIV_MASK); }
		}

		public byte OperationMode
		{
			get { return (byte)(m_value[1] & OPERATION_MODE_ENABLE); }
			// The value is ORed in unmasked, so callers must keep it in 0..0x0F or its upper bits
			// land in the upper nibble of byte 1.
			set { m_value[1] = (byte)((m_value[1] & OPERATION_MODE_MASK) | value); }
		}

		public bool TransferInProgress
		{
			get { return (m_value[0] & XFER_IN_PROG_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? m_value[0] | XFER_IN_PROG_ENABLE : m_value[0] & XFER_IN_PROG_MASK); }
		}

		public bool DebugStatus
		{
			get { return (m_value[0] & DEBUG_ST_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? (m_value[0] | DEBUG_ST_ENABLE) : (m_value[0] & DEBUG_ST_MASK)); }
		}
		
		public AddrIncrement AddressIncrement
		{
			// Reads through the Value copy; for byte 0 = 0x12, (0x12 >> 4) & 3 = 1 gives
			// INCREMENT_SINGLE.
			get { return (AddrIncrement)((Value[0] >> 4) & 0x03); }
			// ADDR_INC_MASK 0xCF clears bits 4 and 5 before the new value is shifted into them.
			set { m_value[0] = (byte)((m_value[0] & ADDR_INC_MASK) | ((byte)value << 4)); }
		}

		public CyDataTransferSize TransferSize
		{
			get { return (CyDataTransferSize)(Value[0] & 0x03); }
			// Bits 1..0 of byte 0; for 0x12 the getter gives 0x12 & 3 = 2. Values above 3 would
			// spill into bits 2 and up, since value is not masked.
			set { m_value[0] = (byte)((m_value[0] & XFER_SIZE_MASK) | (byte)value); }
		}

		public enum AddrIncrement
		{
			INCREMENT_OFF = 0,
			INCREMENT_SINGLE = 0x01,
			INCREMENT_PACKED = 0x02
		}

		/// <summary>
		/// Constant true marks this as the only access-port register here; the other classes return
		/// false.
		/// </summary>
		public bool APnDP { get { return true; } }

        public byte Address { get { return ADDRESS; } }

		/// <summary>
		/// Returns a new copy so the caller's changes never reach m_value.
		/// </summary>
		public byte[] Value { get { return new byte[4] { m_value[0], m_value[1], m_value[2], m_value[3] }; } }

		public void Reset()
		{
			m_value = new byte[4];
		}
		
		/// <summary>
		/// Parse the given buffer data into this register representation
		/// </summary>
		/// <param name="value">raw buffer data</param>
		/// <returns>true if success, false otherwise</returns>
		public bool ParseValue(byte[] value)
		{
			if (value.Length != 4)
				return false;
			// MASTER_TYPE_MASK & USER_PRIV_MASK is 0xDD, so byte 3 may have only bits 0x20 and
			// 0x02 set: 0x22 passes, 0x23 is rejected.
			if ((value[3] & (MASTER_TYPE_MASK & USER_PRIV_MASK)) != 0)
				return false;
			// The upper nibble of byte 1 must be zero. Bytes 0 and 2 are not checked.
			if ((value[1] & OPERATION_MODE_MASK) != 0)
				return false;
			m_value = value;
			return true;
		}
	}

	// ADIv5 Dpace Ctrl/Stat  Register Bits
	// XX: Unused (Timing tag bits are not supported)
	public class CyArmDpaccCtrlStatRegister : IZalroVioInterfaceRegister
	{
		const byte SYSPWR_ENABLE        = 0x80;

		const byte SYSPWR_REQ_ENABLE    = 0x40;
		const byte SYSPWR_REQ_MASK      = 0xBF;

		const byte DBGPWR_ENABLE        = 0x20;

		const byte DBGPWR_REQ_ENABLE    = 0x10;
		const byte DBGPWR_REQ_MASK      = 0xEF;

		const byte DBGRSTACK_ENABLE     = 0x08;

		const byte DBGRSTACK_REQ_ENABLE = 0x04;
		const byte DBGRSTACK_REQ_MASK   = 0xFB;

		/// <summary>
		/// Used by the TransactionCount setter to keep the low nibble of byte 1, which holds
		/// MaskLane.
		/// </summary>
		const byte TRNS_CNT_MASK        = 0x0F;

		const byte MASK_LANE_ENABLE     = 0x0F;
		const byte MASK_LANE_MASK       = 0xF0;

		const byte WRDATAERR_ENABLE     = 0x80;

		const byte READOK_ENABLE        = 0x40;

		const byte STICKERR_ENABLE      = 0x20;

		const byte STICKCMP_ENABLE      = 0x10;

		const byte XFERMODE_MASK        = 0xF3;
		const byte STICKOVRRUN_ENABLE   = 0x02;
		const byte OVRRUN_DET_ENABLE    = 0x01;
		const byte OVRRUN_DET_MASK      = 0xFE;

		const byte ADDRESS              = 0x01;

		byte[] m_value;

		public CyArmDpaccCtrlStatRegister()
		{
			Reset();
		}

		public bool SysPowerAck
		{
			get { return (m_value[3] & SYSPWR_ENABLE) > 0; }
		}

		public bool SysPowerReq
		{
			get { return (m_value[3] & SYSPWR_REQ_ENABLE) > 0; }
			set { m_value[3] = (byte) (value ? m_value[3] | SYSPWR_REQ_ENABLE : m_value[3] & SYSPWR_REQ_MASK); }
		}

		public bool DbgPowerAck
		{
			// Reads through the Value copy rather than m_value, which yields the same bit.
			get { return ((Value[3] & DBGPWR_ENABLE) > 0); }
		}

		public bool DbgPowerReq
		{
			get { return ((m_value[3] & DBGPWR_REQ_ENABLE) > 0); }
			set { m_value[3] = (byte) (value ? m_value[3] | DBGPWR_REQ_ENABLE : m_value[3] & DBGPWR_REQ_MASK); }
		}

		public bool DbgResetAck
		{
			get { return (m_value[3] & DBGRSTACK_ENABLE) > 0; }
		}

		public bool DbgResetReq
		{
			get { return (m_value[3] & DBGRSTACK_REQ_ENABLE) > 0; }
			set { m_value[3] = (byte)(value ? m_value[3] | DBGRSTACK_REQ_ENABLE : m_value[3] & DBGRSTACK_REQ_MASK); }
		}

		public ushort TransactionCount
		{
			// A 12-bit count split over byte 2 and the upper nibble of byte 1: byte 2 = 0x12 and
			// byte 1 = 0x3F give 0x120 | 0x3 = 0x123.
			get { return (ushort)((m_value[2] << 4) | (m_value[1] >> 4)); }
			// Writing 0x123 puts 3 into the upper nibble of byte 1 and 0x12 into byte 2. Bits
			// above 0xFFF are lost in the byte cast.
			set { m_value[1] = (byte)((m_value[1] & TRNS_CNT_MASK) | (value << 4)); m_value[2] = (byte)(value >> 4); }
		}
			
		public byte MaskLane
		{
			get { return (byte)(m_value[1] & MASK_LANE_ENABLE); }
			// Like OperationMode, value is not masked, so it must stay in 0..0x0F to leave the
			// count nibble intact.
			set { m_value[1] = (byte)((m_value[1] & MASK_LANE_MASK) | value); }
		}

		public bool WriteDataError
		{
			get { return (m_value[0] & WRDATAERR_ENABLE) > 0; }
		}

		public bool ReadOk
		{
			get { return (m_value[0] & READOK_ENABLE) > 0; }
		}

		public bool StickyError
		{
			get { return (m_value[0] & STICKERR_ENABLE) > 0; }
			// -(x + 1) equals ~x in two's complement, so -(0x21) clears only bit 0x20 once cast to
			// byte: 0x30 becomes 0x10.
			set { m_value[0] = (byte) (value ? m_value[0] | STICKERR_ENABLE : m_value[0] & -(STICKERR_ENABLE + 1)); }
		}

		public bool StickyCompare
		{
			get { return (m_value[0] & STICKCMP_ENABLE) > 0; }
			set { m_value[0] = (byte) (value ? m_value[0] | STICKCMP_ENABLE : m_value[0] & -(STICKCMP_ENABLE + 1)); }
		}

		public enum TransferType
		{
			NORMAL = 0,
			PUSHED_VERIFY = 0x01,
			PUSHED_COMARE = 0x02
		}

		public TransferType TransferMode
		{
			get { return (TransferType) ((m_value[0] >> 2) & 3); }
			// Occupies bits 3..2 of byte 0; XFERMODE_MASK 0xF3 clears them before the shifted
			// value is ORed in.
			set { m_value[0] = (byte)((m_value[0] & XFERMODE_MASK) | ((byte)value << 2)); }
		}

		public bool StickyOverRun
		{
			get { return (m_value[0] & STICKOVRRUN_ENABLE) > 0; }
			// -(0x02 + 1) is ~0x02, so this clears only bit 1 and leaves OverRunDetect in bit 0.
			set { m_value[0] = (byte) (value ? m_value[0] | STICKOVRRUN_ENABLE : m_value[0] & -(STICKOVRRUN_ENABLE + 1)); }
		}

		public bool OverRunDetect
		{
			get { return (m_value[0] & OVRRUN_DET_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? m_value[0] | OVRRUN_DET_ENABLE : m_value[0] & OVRRUN_DET_MASK); }
		}

		public bool APnDP { get { return false; } }

        public byte Address { get { return ADDRESS; } }

		public byte[] Value { get { return new byte[4] { m_value[0], m_value[1], m_value[2], m_value[3] }; } }

		public void Reset()
		{
			m_value = new byte[4];
		}
		
		/// <summary>
		/// Parse the given buffer data into this register representation
		/// </summary>
		/// <param name="value">raw buffer data</param>
		/// <returns>true if success, false otherwise</returns>
		public bool ParseValue(byte[] value)
		{
			if (value.Length != 4)
				return false;
			// Only the two lowest bits of byte 3 are required to be zero; bytes 0 to 2 are
			// accepted as given.
			if ((value[3] & 0x03) != 0)
				return false;
			m_value = value;
			return true;
		}
	}

	// ADIv5 Dpace Select Register Bits
	// X: Unused (Dp Bank Select Bits are for ADIv4 only)
	public class CyArmDpaccApaccSelectRegister : IZalroVioInterfaceRegister
	{
		/// <summary>
		/// Shares offset 0x02 with CyArmDpaccResendRegister, which also reports APnDP false.
		/// </summary>
		private const byte ADDRESS = 0x02;

		byte[] m_value;

		public CyArmDpaccApaccSelectRegister()
		{
			Reset();
		}

		public byte ApSelect
		{
			get { return m_value[3]; }
			// The whole of byte 3, bits 31..24, with no range check.
			set { m_value[3] = value; }
		}

		public byte ApBankSelect
		{
			get { return (byte)(m_value[0] >> 4); }
			// Upper nibble of byte 0. value << 4 is cast to byte, so only the low four bits of
			// value survive: 0x1A stores 0xA.
			set { m_value[0] = (byte)((m_value[0] & 0x0F) | (value << 4)); }
		}

		public bool ContrlSelect
		{
			get { return (m_value[0] & 0x01) > 0; }
			set { m_value[0] = (byte)(value ? m_value[0] | 0x01 : m_value[0] & 0xFE); }
		}

		public bool APnDP { get { return false; } }

        public byte Address { get { return ADDRESS; } }

		public byte[] Value { get { return new byte[4] { m_value[0], m_value[1], m_value[2], m_value[3] }; } }

		public void Reset()
		{
			m_value = new byte[4];
		}

		/// <summary>
		/// Parse the given buffer data into this register representation
		/// </summary>
		/// <param name="value">raw buffer data</param>
		/// <returns>true if success, false otherwise</returns>
		public bool ParseValue(byte[] value)
		{
			if (value.Length != 4)
				return false;
			// Bytes 1 and 2 must be zero and bits 3..1 of byte 0 clear. Byte 3 and the upper
			// nibble of byte 0 may hold any value.
			if (value[2] != 0 || value[1] != 0 || (value[0] & 0x0E) != 0)
				return false;
			m_value = value;
			return true;
		}
	}

	// ADIv5 Dpace Write Control Register Bits
	// XXX: Unused
	public class CyArmDpaccWireCtrlRegister : IZalroVioInterfaceRegister
	{
		private const byte TURN_CYCLE_ENABLE = 0x03;
		private const byte TURN_CYCLE_MASK = 0xFC;
		private const byte WIRE_MODE_ENABLE = 0xC0;
		private const byte WIRE_MODE_MASK = 0x3F;

		/// <summary>
		/// Same Address and APnDP as CyArmDpaccCtrlStatRegister, so these two properties alone do
		/// not tell the registers apart.
		/// </summary>
		private const byte ADDRESS = 0x01;

		byte[] m_value;

		public CyArmDpaccWireCtrlRegister()
		{
			Reset();
		}

		public CyTurnAroundTime TurnCycles
		{
			get { return (CyTurnAroundTime)(m_value[1] & TURN_CYCLE_ENABLE); }
			// Bits 1..0 of byte 1; TURN_CYCLE_MASK keeps the other six bits.
			set { m_value[1] = (byte)((m_value[1] & TURN_CYCLE_MASK) | (byte)value); }
		}

		public byte WireMode
		{
			get { return (byte)((m_value[0] & WIRE_MODE_ENABLE) >> 6); }
			// Bits 7..6 of byte 0. Shifting left by six and casting to byte keeps only the low two
			// bits of value: 3 stores 0xC0.
			set { m_value[0] = (byte)((m_value[0] & WIRE_MODE_MASK) | ((byte)(value << 6))); }
		}

		public bool APnDP { get { return false; } }

        public byte Address { get { return ADDRESS; } }

		public byte[] Value { get { return new byte[4] { m_value[0], m_value[1], m_value[2], m_value[3] }; } }

		public void Reset()
		{
			m_value = new byte[4];
		}
		
		/// <summary>
		/// Parse the given buffer data into this register representation
		/// </summary>
		/// <param name="value">raw buffer data</param>
		/// <returns>true if success, false otherwise</returns>
		public bool ParseValue(byte[] value)
		{
			if (value.Length != 4)
				return false;
			// Byte 2 must be zero, byte 1 may set only its two turnaround bits, and bits 3..1 of
			// byte 0 must be clear. Byte 3 is not checked.
			if (value[2] != 0 || (value[1] & TURN_CYCLE_MASK) != 0 || (value[0] & 0x0E) != 0)
				return false;
			m_value = value;
			return true;
		}
	}

	// ADIv5 Dpace Abort Register Bits
	// X: Unused
	public class CyArmDpaccAbortRegister : IZalroVioInterfaceRegister
	{
		const byte CLROVRERR_ENABLE = 0x10;
		const byte CLROVRERR_MASK = 0xEF;

		const byte CLRWDERR_ENABLE = 0x08;
		const byte CLRWDERR_MASK = 0xF7;

		const byte CLRSTKERR_ENABLE = 0x04;
		const byte CLRSTKERR_MASK = 0xFB;

		const byte CLRSTKCMP_ENABLE = 0x02;
		const byte CLRSTKCMP_MASK = 0xFD;

		const byte DAPABORT_ENABLE = 0x01;
		const byte DAPABORT_MASK = 0xFE;

		const byte ADDRESS = 0;

		byte[] m_value;

		public CyArmDpaccAbortRegister()
		{
			Reset();
		}

		public bool ClearOverrunErr
		{
			get { return (m_value[0] & CLROVRERR_ENABLE) > 0; }
			// All five flags of this register sit in bits 4..0 of byte 0, each set by ORing its
			// enable and cleared by ANDing its complement mask.
			set { m_value[0] = (byte)(value ? (m_value[0] | CLROVRERR_ENABLE) : (m_value[0] & CLROVRERR_MASK)); }
		}

		public bool ClearWriteDataErr
		{
			get { return (m_value[0] & CLRWDERR_ENABLE) > 0; }
            set { m_value[0] = (byte)(value ? (m_value[0] | CLRWDERR_ENABLE) : (m_value[0] & CLRWDERR_MASK)); }
		}

		public bool ClearStickyErr
		{
			get { return (m_value[0] & CLRSTKERR_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? (m_value[0] | CLRSTKERR_ENABLE) : (m_value[0] & CLRSTKERR_MASK)); }
		}

		public bool ClearStickyCompare
		{
			get { return (m_value[0] & CLRSTKCMP_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? (m_value[0] | CLRSTKCMP_ENABLE) : (m_value[0] & CLRSTKCMP_MASK)); }
		}

		public bool DapAbort
		{
			get { return (m_value[0] & DAPABORT_ENABLE) > 0; }
			set { m_value[0] = (byte)(value ? (m_value[0] | DAPABORT_ENABLE) : (m_value[0] & DAPABORT_MASK)); }
		}

		public bool APnDP { get { return false; } }

        public byte Address { get { return ADDRESS; } }

		public byte[] Value { get { return new byte[4] { m_value[0], m_value[1], m_value[2], m_value[3] }; } }

		public void Reset()
		{
			m_value = new byte[4];
		}
		
		/// <summary>
		/// Parse the given buffer data into this register representation
		/// </summary>
		/// <param name="value">raw buffer data</param>
		/// <returns>true if success, false otherwise</returns>
		public bool ParseValue(byte[] value)
		{
			if (value.Length != 4)
				return false;
			// Rejects any bit set in bytes 1 and 2 or in bits 7..5 of byte 0. Byte 3 is not
			// checked.
			if (value[2] != 0 || value[1] != 0 || (value[0] & 0xE0) != 0)
				return false;
			m_value = value;
			return true;
		}
	}

	// ADIv5 Dap RdResend Register
	// X: Unused
	public class CyArmDpaccResendRegister : IZalroVioInterfaceRegister
	{
		/// <summary>
		/// Has no field accessors; its contents are reachable only through Value after ParseValue.
		/// </summary>
		private const byte ADDRESS = 2;

		byte[] m_value;

		public CyArmDpaccResendRegister()
		{
			Reset();
		}

		public bool APnDP { get { return false; } }

        public byte Address { get { return ADDRESS; } }

		public byte[] Value { get { return new byte[4] { m_value[0], m_value[1], m_value[2], m_value[3] }; } }

		public void Reset()
		{
			m_value = new byte[4];
		}
		
		/// <summary>
		/// Parse the given buffer data into this register representation
		/// </summary>
		/// <param name="value">raw buffer data</param>
		/// <returns>true if success, false otherwise</returns>
		public bool ParseValue(byte[] value)
		{
			// Only the length is checked, so any four bytes are accepted and the caller's array is
			// kept as m_value.
			if (value.Length != 4)
				return false;
			m_value = value;
			return true;
		}
	}

	// ADIv5 Dp ReadBuff Register
	// X: Unused
	public class CyArmDpaccReadBuffRegister : IZalroVioInterfaceRegister
	{
		/// <summary>
		/// Offset 0x03 on the debug-port side; like the resend register, it exposes data only
		/// through Value.
		/// </summary>
		private const byte ADDRESS = 3;

		byte[] m_value;

		public CyArmDpaccReadBuffRegister()
		{
			Reset();
		}

		public bool APnDP { get { return false; } }

        public byte Address { get { return ADDRESS; } }

		public byte[] Value { get { return new byte[4] { m_value[0], m_value[1], m_value[2], m_value[3] }; } }

		public void Reset()
		{
			m_value = new byte[4];
		}
		
		/// <summary>
		/// Parse the given buffer data into this register representation
		/// </summary>
		/// <param name="value">raw buffer data</param>
		/// <returns>true if success, false otherwise</returns>
		public bool ParseValue(byte[] value)
		{
			if (value.Length != 4)
				return false;
			// Accepts any four-byte buffer and keeps that array itself, so later changes to it by
			// the caller show up in Value.
			m_value = value;
			return true;
		}
	}
}
