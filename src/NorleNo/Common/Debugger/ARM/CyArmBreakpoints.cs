/*
 * Drives the ARM debug comparator hardware through target memory accesses: the flash patch and
 * breakpoint unit for code breakpoints and the data watchpoint unit for watchpoints. Initialize
 * enables each unit, reads its control register to learn how many comparators it has, records each
 * comparator register's address in the public arrays, and then zeroes those registers. Each step
 * runs only if the one before it succeeded, and the first error is returned. SetBreakpoint,
 * SetWatchpoint and the Clear methods index those arrays, so Initialize or InitializeForUnitTest
 * must run first.
 */
namespace NorleNo.Common.Debugger.ARM
{
    public class CyArmBreakpoints
    {
        /// <summary>
        /// Address of each code comparator register, in comparator order. It is null from the start
        /// of Initialize until the FPB control register has been read.
        /// </summary>
        public uint[] Breakpoints { get; private set; }
        public uint[] LiteralComparers { get; private set; }
        /// <summary>
        /// Address of the first register of each watchpoint's 16-byte slot. ClearWatchpoints adds 8
        /// to reach the function register.
        /// </summary>
        public uint[] Watchpoints { get; private set; }
        private Extensions.Debugger.ICySupportedTarget m_target;

        public CyArmBreakpoints(Extensions.Debugger.ICySupportedTarget target)
        {
            m_target = target;
        }

        public Base.CyErr Initialize()
        {
            Breakpoints = null;
            LiteralComparers = null;
            Watchpoints = null;

            var err = EnableBreakpointUnit();
            if (err.IsOk)
            {
                err = InitBreakpoints();
            }
            if (err.IsOk)
            {
                err = ClearBreakpoints();
            }
            if (err.IsOk)
            {
                err = EnableWatchpointUnit();
            }
            if (err.IsOk)
            {
                err = InitWatchpoints();
            }
            if (err.IsOk)
            {
                err = ClearWatchpoints();
            }

            return err;
        }

        /// <summary>
        /// Builds the same address layout that InitBreakpoints and InitWatchpoints compute, but
        /// from the given counts and without touching the target. No literal comparers are created.
        /// For example, two breakpoints give 0xE0002008 and 0xE000200C.
        /// </summary>
        public void InitializeForUnitTest(int numBreakpoints, int numWatchpoints)
        {
            Breakpoints = new uint[numBreakpoints];
            for (uint i = 0; i < Breakpoints.Length; ++i)
            {
                Breakpoints[i] = DebugControl_FPB + FirstBreakpointOffset + (BreakpointOffsetSize * i);
            }

            LiteralComparers = new uint[0];

            Watchpoints = new uint[numWatchpoints];
            for (uint i = 0; i < Watchpoints.Length; ++i)
            {
                Watchpoints[i] = DebugControl_DWT + FirstWatchpointOffset +
                                 (WatchpointOffsetSize * i);
            }
        }

        private const uint DebugControl = 0xE0000000;
        private const uint DebugControl_FPB = (DebugControl + 0x2000);
        private const uint DebugControl_DWT = (DebugControl + 0x1000);
        
        /// <summary>
        /// Field masks in the FPB control register: bits 28-31 hold the revision, bits 8-11 the
        /// literal comparer count, bits 4-7 and 12-14 the low and high parts of the code comparator
        /// count, and bit 0 the enable.
        /// </summary>
        private const uint FlashPatchControl_Implementation = (0xFu << 28);
        private const uint FlashPatchControl_LiteralComparers = (0xF << 8);
        private const uint FlashPatchControl_BreakpointsBits0To3 = (0xF << 4);
        private const uint FlashPatchControl_BreakpointsBits4To6 = (0x7 << 12);
        private const uint FlashPatchControl_Enable = (0x1 << 0);
        private const uint Enable_Debug = (0x1 << 1);

        /// <summary>
        /// Writes 0x3 (the enable bit and bit 1) to the FPB control register. DisableBreakpointUnit
        /// writes 0x2, so only bit 0 differs between the two.
        /// </summary>
        public Base.CyErr EnableBreakpointUnit()
        {
            byte[] bytes = Debugger.ZalroVioUtil.GetBytes(FlashPatchControl_Enable |
                                                                       Enable_Debug);

            return m_target.WriteMem(DebugControl_FPB, bytes, 0);
        }

        public Base.CyErr DisableBreakpointUnit()
        {
            byte[] bytes = Debugger.ZalroVioUtil.GetBytes(Enable_Debug);

            return m_target.WriteMem(DebugControl_FPB, bytes, 0);
        }

        private Base.CyErr InitBreakpoints()
        {
            byte[] bytes;
            var err = m_target.ReadMem(DebugControl_FPB, sizeof(uint), out bytes, 0);
            if (err.IsNotOk)
            {
                return err;
            }
            uint data = Debugger.ZalroVioUtil.CreateNumber(bytes);
            // Only revision 0 is accepted. Revision 1 gets its own message and any other value a
            // generic failure, and in both cases no array is created.
            uint rev = ((data & FlashPatchControl_Implementation) >> 28) & 0xF;
            if (rev == 0x1)
            {
                return new Base.CyErr("FPB rev 1 not supported");
            }
            else if (rev != 0x0)
            {
                return new Base.CyErr("FPB initialization failed");
            }

            // The code comparator count is split across two fields: bits 12-14 become bits 4-6 of
            // the count, and bits 4-7 become bits 0-3. For example, a control value of 0x261 gives
            // 6 code comparators and 2 literal comparers, while 0x1261 gives 22 code comparators.
            uint numBreakpoints = ((data & FlashPatchControl_BreakpointsBits4To6) >> 8) | 
                                  ((data & FlashPatchControl_BreakpointsBits0To3) >> 4);
            uint numLiteralComparers = (data & FlashPatchControl_LiteralComparers) >> 8;
            Breakpoints = new uint[numBreakpoints];
            LiteralComparers = new uint[numLiteralComparers];

            // Code comparators start 8 bytes past the control register, and the literal comparers
            // follow with no gap. With 6 and 2 they occupy 0xE0002008-0xE000201C and
            // 0xE0002020-0xE0002024.
            uint offset = DebugControl_FPB + FirstBreakpointOffset;
            for (uint i = 0; i < numBreakpoints; ++i)
            {
                Breakpoints[i] = offset;
                offset += sizeof(uint);
            }

            for (uint i = 0; i < numLiteralComparers; ++i)
            {
                LiteralComparers[i] = offset;
                offset += sizeof(uint);
            }

            return err;
        }

        /// <summary>
        /// A single zero write covers every code comparator and literal comparer, relying on their
        /// contiguous layout; for example, 6 + 2 comparators give 32 zero bytes. Both arrays must
        /// be non-null. With no comparators nothing is written and Ok is returned.
        /// </summary>
        public Base.CyErr ClearBreakpoints()
        {
            Base.CyErr retErr = Base.CyErr.Ok;
            int size = Breakpoints.Length + LiteralComparers.Length;
            if (size != 0)
            {
                byte[] data = new byte[size*sizeof (uint)]; // zero out the data
                retErr = m_target.WriteMem(DebugControl_FPB + FirstBreakpointOffset, data, 0);
            }
            return retErr;
        }

        private const uint FirstBreakpointOffset = 8;
        private const uint BreakpointOffsetSize = sizeof(uint);
        /// <summary>
        /// Code breakpoints are accepted only for addresses below 0x20000000.
        /// </summary>
        private const uint HardwareBreakpointSpace = (1 << 29);
        private const uint SupportedBreakpointAddressMask = (3 << 0);

        /// <summary>
        /// Bits 30-31 of a comparator select the halfword that matches: bit 30 for the lower and
        /// bit 31 for the upper. The disabled value leaves both bits clear.
        /// </summary>
        private const uint BreakpointReplace_Word = 0;
        private const uint BreakpointReplace_LowerHalfword = (1u << 30);
        private const uint BreakpointReplace_UpperHalfword = (1u << 31);

        public Base.CyErr SetBreakpoint(uint index, uint address, bool enable)
        {
            if (index >= Breakpoints.Length)
            {
                return new Base.CyErr("{0} is not a valid breakpoint", index);
            }

            if (address < 0 || address >= HardwareBreakpointSpace)
            {
                return new Base.CyErr("Hardware breakpoint not supported at 0x{0:X8}", address);
            }

            // Disabling skips the alignment check, so any in-range address is written word-aligned
            // with bit 0 clear. Enabling needs bits 1-0 to be 0 or 2.
            uint replace;
            if (!enable) 
            {
                replace = BreakpointReplace_Word;
            }
            else if ((address & SupportedBreakpointAddressMask) == 0x2)
            {
                replace = BreakpointReplace_UpperHalfword;
            }
            else if ((address & SupportedBreakpointAddressMask) == 0x0)
            {
                replace = BreakpointReplace_LowerHalfword;
            }
            else
            {
                return new Base.CyErr("Breakpoint not supported at {0}", address);
            }

            // For example, enabling 0x00001236 gives bits 1-0 = 2, so the value is 0x80000000 |
            // 0x1234 | 1 = 0x80001235. Enabling 0x00001234 gives 0x40001235.
            uint value = replace | (address & ~3U) | (enable ? 1U : 0U);
            return m_target.WriteMem(Breakpoints[index], Debugger.ZalroVioUtil.GetBytes(value), 0);
        }

        /// <summary>
        /// Each watchpoint slot is 16 bytes and starts 0x20 past the DWT control register, with the
        /// comparator at +0, the mask at +4 and the function register at +8.
        /// </summary>
        private const uint FirstWatchpointOffset = 0x20;
        private const uint WatchpointOffsetSize = (4 * sizeof(uint));
        private const uint DebugExceptionMonitorControl = DebugControl + 0xEDFC;
        private const uint DebugData_WatchpointControl = (1 << 24);

        public Base.CyErr EnableWatchpointUnit()
        {
            byte[] bytes = Debugger.ZalroVioUtil.GetBytes(DebugData_WatchpointControl);
            // The value written has only bit 24 set and replaces the whole register.
            return m_target.WriteMem(DebugExceptionMonitorControl, bytes, 0);
        }

        private const uint DebugData_DWTControl = DebugControl_DWT + 0x0;
        private const uint DebugData_DWTControl_Watchpoints = (0xFu << 28);

        private Base.CyErr InitWatchpoints()
        {
            byte[] bytes;
            var err = m_target.ReadMem(DebugData_DWTControl, sizeof(uint), out bytes, 0);
            if (err.IsNotOk)
            {
                return err;
            }
            uint data = Debugger.ZalroVioUtil.CreateNumber(bytes);
            // The count is in bits 28-31. For example, 0x40000000 gives 4 slots at 0xE0001020,
            // 0xE0001030, 0xE0001040 and 0xE0001050.
            uint numWatchpoints = (data & DebugData_DWTControl_Watchpoints) >> 28;

            Watchpoints = new uint[numWatchpoints];
            uint offset = DebugData_DWTControl;
            offset += FirstWatchpointOffset;
            for (uint i = 0; i < numWatchpoints; ++i)
            {
                Watchpoints[i] = offset;
                offset += WatchpointOffsetSize;
            }

            return err;
        }

        /// <summary>
        /// Keeps writing after a failure and returns the first error. Requires a non-null array; an
        /// empty one returns Ok.
        /// </summary>
        public Base.CyErr ClearWatchpoints()
        {
            byte[] data = new byte[sizeof(uint)];
            Base.CyErr retErr = Base.CyErr.Ok;
            foreach (uint function in Watchpoints)
            {
                // Clearing function will disable
                var err = m_target.WriteMem(function + 8, data, 0);
                if (retErr.IsOk)
                {
                    retErr = err;
                }
            }
            return retErr;
        }

        /// <summary>
        /// A single 12-byte write from the slot start sets the comparator, mask and function
        /// registers together. The mask goes in the first byte of the middle word and its other
        /// three bytes are zero.
        /// </summary>
        public Base.CyErr SetWatchpoint(uint index, uint comp, byte mask, uint function)
        {
            if (index >= Watchpoints.Length)
            {
                return new Base.CyErr("{0} is not a valid watchpoint", index);
            }

            // mask <= 0xF
            if (mask >= 0x10)
            {
                return new Base.CyErr("Invalid mask");
            }

            byte[] b1 = Debugger.ZalroVioUtil.GetBytes(comp); // comparison register
            byte[] b2 = Debugger.ZalroVioUtil.GetBytes(function); // function register
            byte[] convert = 
            {
                b1[0], b1[1], b1[2], b1[3],
                mask, 0, 0, 0,
                b2[0], b2[1], b2[2], b2[3]
            };

            return m_target.WriteMem(Watchpoints[index], convert, 0);
        }
    }
}
