/*
 * Describes an ARMv6-M core's debug-visible hardware to the base debugger class: fixed addresses
 * of the debug, breakpoint, watchpoint and reset registers, a 19-entry core register table, and
 * one default address space. The constructors pass the register table, the address spaces, the PC
 * index and a code range in the first address space up to the base class. They also create the
 * debug-port and access-port register objects exposed as properties. Limits are added to or
 * removed from that first address space through ApplyRdlLimits and UnApplyRdlLimits. The static
 * register table and default address space are shared by every instance that uses them.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    public abstract class CyArmV6mHardware : CyArmHardware
    {
        #region Constants

        /// <summary>
        /// Each index is both the slot in REGISTERS and the register number given to CyRegister;
        /// REG_PC_INDEX is also passed to the base class as the program counter index.
        /// </summary>
        public const int REG_SP_INDEX = 13;
        public const int REG_PC_INDEX = 15;

        /// <summary>
        /// CyArmV6mTarget reaches core registers through this pair: it writes a register selector
        /// word to DBG_CORE_SEL_ADDR and moves the value through DBG_CORE_DATA_ADDR.
        /// </summary>
        public const uint DBG_CORE_SEL_ADDR = 0xE000EDF4;
        public const uint DBG_CORE_DATA_ADDR = 0xE000EDF8;

        public const uint FPB_CONTROL_REG = 0xE0002000;
        public const uint FPB_COMP_BASE = 0xE0002008;

        public const uint DBG_EXCEPTION_MONITOR_CTRL_REG = 0xE000EDFC;

        public const uint SW_RESET_REG = 0x400046F6;

        public const uint AIRCR = 0xE000ED0C;
        #endregion

        #region Debug Register Addresses

        //register addresses
        public const uint DWT_CTRL      = 0xE0001000;
        public const uint DWT_COMP_BASE = 0xE0001020;

        public const uint DWT_ENABLE = 0x01000000;

        // Master bit fields
        public const uint BPT_COMPARE_FULL_WORD = 0xC0000000;
        public const uint BPT_COMPARE_LOW_WORD  = 0x40000000;
        public const uint BPT_COMPARE_HIGH_WORD = 0x80000000;
        /// <summary>
        /// The mask keeps address bits 2 through 28, so 0x00001236 becomes 0x00001234; this fits
        /// the exclusive upper bound of 0x20000000 below.
        /// </summary>
        public const uint BPT_COMPARE_MASK      = 0x1FFFFFFC;
        public const uint BPT_COMPARE_ENABLE    = 1;

        // ARM Architecture Reference manual
        public const uint BPT_MIN_ADDR = 0x00000000;
        /// <summary>
        /// The same 0x20000000 bound is the end of the FLASH limit in ADDRESS_SPACES.
        /// </summary>
        public const uint BPT_MAX_ADDR_EXCL = 0x20000000;

        public const int WPT_REGISTER_SIZE = 4; // 4 bytes per register

        /// <summary>
        /// Byte index 3 of the 4-byte watchpoint register value is tested against mask 0x01.
        /// </summary>
        public const int WPT_HIT_BYTE = 3;
        public const byte WPT_HIT_MASK = 0x01;

        #endregion

        #region Address Space

        /// <summary>
        /// The two-argument constructor uses this one array, so every such instance shares the same
        /// address space object, and its limits change for all of them.
        /// </summary>
        private static readonly CyAddressSpace[] ADDRESS_SPACES =
        {
            new CyAddressSpace
            (
                resource.HardwareMemoryTitle,
                resource.HardwareMemoryDesc,
                0xFFFFFFFF,
                0x0,
                0x0,
                new[] { new CyAddressSpaceLimit(0x0, 0x20000000, CyAddressSpaceLimit.CyLimitTypes.FLASH) }
            )
        };

        #endregion // Address Space

        #region Register Data
        /// <summary>
        /// Built once by CreateRegisters; CyArmV6mTarget also reads REGISTERS[reg].Size to size its
        /// register reads.
        /// </summary>
        internal static readonly CyRegister[] REGISTERS = CreateRegisters();

        /// <summary>
        /// Fills all 19 slots: r0 to r12 at indices 0 to 12, then sp 13, lr 14, pc 15, xpsr 16, msp
        /// 17 and psp 18. Each register is 32 bits wide with one read/write field named after it
        /// that spans bits 31 to 0.
        /// </summary>
        private static CyRegister[] CreateRegisters()
        {
            var regs = new CyRegister[19];
            CyRegField field;
            CyDictionary<string, CyRegField> fields;

            //general registers
            for (var i = 0; i <= 12; i++)
            {
                fields = new CyDictionary<string, CyRegField>();
                field = new CyRegField("r" + i, 31, 0, CyRegisterAccess.READ_WRITE);
                fields.Add(field.Name, field);

                // The register number equals the array index, so r5 sits in regs[5] with number 5.
                regs[i] = new CyRegister(String.Empty, "r" + i, (uint)i, 32, fields);
            }

            fields = new CyDictionary<string, CyRegField>();
            field = new CyRegField("sp", 31, 0, CyRegisterAccess.READ_WRITE);
            fields.Add(field.Name, field);
            regs[REG_SP_INDEX] = new CyRegister(String.Empty, "sp", REG_SP_INDEX, 32, fields);

            fields = new CyDictionary<string, CyRegField>();
            field = new CyRegField("lr", 31, 0, CyRegisterAccess.READ_WRITE);
            fields.Add(field.Name, field);
            regs[14] = new CyRegister(String.Empty, "lr", 14, 32, fields);

            fields = new CyDictionary<string, CyRegField>();
            field = new CyRegField("pc", 31, 0, CyRegisterAccess.READ_WRITE);
            fields.Add(field.Name, field);
            regs[REG_PC_INDEX] = new CyRegister(String.Empty, "pc", REG_PC_INDEX, 32, fields);

            //special registers
            fields = new CyDictionary<string, CyRegField>();
            field = new CyRegField("xpsr", 31, 0, CyRegisterAccess.READ_WRITE);
            fields.Add(field.Name, field);
            regs[16] = new CyRegister(String.Empty, "xpsr", 16, 32, fields);

            fields = new CyDictionary<string, CyRegField>();
            field = new CyRegField("msp", 31, 0, CyRegisterAccess.READ_WRITE);
            fields.Add(field.Name, field);
            regs[17] = new CyRegister(String.Empty, "msp", 17, 32, fields);

            fields = new CyDictionary<string, CyRegField>();
            field = new CyRegField("psp", 31, 0, CyRegisterAccess.READ_WRITE);
            fields.Add(field.Name, field);
            regs[18] = new CyRegister(String.Empty, "psp", 18, 32, fields);

            return regs;
        }
        #endregion
        #region Constructor

        /// <summary>
        /// Uses the shared ADDRESS_SPACES, with a code range that starts at 0x0 and takes codeSize
        /// as its second argument.
        /// </summary>
        protected CyArmV6mHardware(uint siRevAddr, uint codeSize)

            : this(ADDRESS_SPACES, siRevAddr, 0x0, codeSize)
        {
        }
        /// <summary>
        /// The code range is tied to addrSpace[0]; addrSpace must not be empty.
        /// </summary>
        protected CyArmV6mHardware(CyAddressSpace[] addrSpace, uint siRevAddr, uint codeStart, uint codeSize) :
            base(REGISTERS, addrSpace, addrSpace[0], "arm", REG_PC_INDEX, CyDataEncoding.ARRAY_BYTE, siRevAddr, new CyPair<CyAddressSpace, CyAddrRange>(addrSpace[0], new CyAddrRange(codeStart, codeSize)))
        {
            // Holds the same object that the base class receives as the first address space and as
            // the code space, so the RDL limits land in that space.
            m_limitSpace = addrSpace[0];
            ApaccSelectRegister = new CyArmDpaccApaccSelectRegister();
            CtrlStatRegister = new CyArmDpaccCtrlStatRegister();
            CtrlStatWordRegister = new CyArmApaccCtrlStatWrdRegister();
            m_debugControlRegister = new CyArmDebugControlRegister(); 
        }

        #endregion

        /// <summary>
        /// Changes this instance's first address space; when that is the shared static space, this
        /// affects every instance using it.
        /// </summary>
        protected override void ApplyRdlLimits(IEnumerable<CyAddressSpaceLimit> limits)
        {
            foreach (CyAddressSpaceLimit limit in limits)
            {
                m_limitSpace.AddLimit(limit);
            }
        }

        /// <summary>
        /// Reverses ApplyRdlLimits on the same first address space by removing each given limit in
        /// turn.
        /// </summary>
        protected override void UnApplyRdlLimits(IEnumerable<CyAddressSpaceLimit> limits)
        {
            foreach (CyAddressSpaceLimit limit in limits)
            {
                m_limitSpace.RemoveLimit(limit);
            }
        }

        #region Public Fields

        public CyArmDpaccApaccSelectRegister ApaccSelectRegister { get; private set; }
        public CyArmDpaccCtrlStatRegister CtrlStatRegister { get; private set; }

        public CyArmApaccCtrlStatWrdRegister CtrlStatWordRegister { get; private set; }

        private IZalroVioControlRegister m_debugControlRegister;
        private readonly CyAddressSpace m_limitSpace;
        public override IZalroVioControlRegister DebugControlRegister
        {
            get
            {
                return m_debugControlRegister;
            }
        }

        /// <summary>
        /// Debug transfer sizes come from the same access-port control/status word object that
        /// CtrlStatWordRegister exposes.
        /// </summary>
        public override IZalroVioXferSizeRegister DebugTransferSizeRegister
        {
            get
            {
                return CtrlStatWordRegister;
            }
        }
        #endregion
    }
}
