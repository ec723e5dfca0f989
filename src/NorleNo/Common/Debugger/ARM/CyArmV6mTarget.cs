/*
 * Builds ARMv6-M debug transactions as packet lists for JTAG and SWD and clears debug-port bus
 * errors. The memory methods forward to CyArmInstrBuilder with its fourth argument fixed to false.
 * The register methods use the selector and data addresses from CyArmV6mHardware: a read writes
 * the selector and then reads data, while a write sends the data first and then a selector with
 * byte 2 set to 1. Error resolution reads the debug-port CTRL/STAT register, turns its error bits
 * into CyArmBusErrorTypes, and then writes the ABORT register to clear all three conditions.
 * Nested enums give the DWT function and size codes and the forced access widths in bytes.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    public static class CyArmV6mTarget
    {
        #region Constants

        /// <summary>
        /// Marked as flags because several errors can be reported together; DecodeCtrlStatError ORs
        /// them, so a sticky error plus an overrun gives 0x06.
        /// </summary>
        [Flags]
        public enum CyArmBusErrorTypes
        {
            NONE = 0,
            WRITE_DATA_ERROR = 0x01, // Last write to memory failed
            STICKY_ERROR = 0x02,     // Bad Packet or fault during AP access
            STICKY_OVERRUN = 0x04,   // Sticky Overrun detection
        }

        public const int DWT_SIZE_OFFSET = 0x0A; // 10 bits
        public const uint DWT_MASK_OFFSET = 0x04;
        public const uint DWT_FUNCTION_OFFSET = 0x08;

        public const uint WORD_ALIGN = 4; // bytes per word

        #endregion
        #region ARM Data Bus Error Resolution
        /// <summary>
        /// Sends one SWD read of CTRL/STAT, sized by the register value's byte length, and lets
        /// GetData combine the send result with the reply. The ABORT write is sent only if parsing
        /// succeeds and the result is OK, and its result is what gets returned.
        /// </summary>
        public static CyErr ResolveDataError_Swd(ICySwdChannel channel, ICySwdTarget target,
            out CyArmBusErrorTypes errType)
        {
            errType = CyArmBusErrorTypes.NONE;

            byte[] buf;
            CyErr ret;

            CyArmDpaccCtrlStatRegister ctrlStatReg = new CyArmDpaccCtrlStatRegister();
            CySwdPacket[] packets = {new CySwdPacket(ctrlStatReg.APnDP, 
                true, ctrlStatReg.Address, new byte[0], 0, (uint)ctrlStatReg.Value.Length)};

            // This send result is not tested here; GetData receives it together with the packets.
            ret = channel.SendPacket(target, packets);

            ret = CyArmInstrBuilder.GetData(ret, packets, out buf);

            var valid = ctrlStatReg.ParseValue(buf);
            if (valid && ret.IsOk)
            {
                CyArmDpaccAbortRegister abortReg;
                errType = DecodeCtrlStatError(ctrlStatReg, out abortReg);

                // The same one-packet array is reused for the ABORT write, with data prepared by
                // DecodeCtrlStatError.
                packets[0] = new CySwdPacket(abortReg.APnDP, false, abortReg.Address, abortReg.Value, 0, (uint)abortReg.Value.Length);
                ret = channel.SendPacket(target, packets);
            }
            else
            {
                // errType stays NONE, and this message replaces any error that GetData returned.
                ret = new CyErr("Error parsing data for ARM DP Control Status Register");
            }

            return ret;
        }

        /// <summary>
        /// Same steps as the SWD variant, except that each transaction is two packets: the DPACC
        /// instruction packet, then the read or the write.
        /// </summary>
        public static CyErr ResolveDataError_Jtag(ICyJtagChannel channel, ICyJtagTarget target,
            out CyArmBusErrorTypes errType)
        {
            errType = CyArmBusErrorTypes.NONE;

            byte[] buf;
            CyErr ret;

            CyArmDpaccCtrlStatRegister ctrlStatReg = new CyArmDpaccCtrlStatRegister();
            var packets = new CyJtagPacket[2];

            packets[0] = CyArmInstrBuilder.IR_DPACC;
            packets[1] = CyArmInstrBuilder.CreateCustomJtagReadPacket(ctrlStatReg.Address);
            ret = channel.SendPacket(target, packets);

            ret = CyArmInstrBuilder.GetData(ret, packets, out buf);
            var valid = ctrlStatReg.ParseValue(buf);

            if (valid && ret.IsOk)
            {
                CyArmDpaccAbortRegister abortReg;
                errType = DecodeCtrlStatError(ctrlStatReg, out abortReg);

                // Both slots are rebuilt, so the DPACC instruction precedes the ABORT write just
                // as it preceded the read.
                packets[0] = CyArmInstrBuilder.IR_DPACC;
                packets[1] = CyArmInstrBuilder.CreateCustomJtagWritePacket(abortReg.Address, abortReg.Value);
                ret = channel.SendPacket(target, packets);
            }
            else
            {
                ret = new CyErr("Error parsing data for ARM DP Control Status Register");
            }

            return ret;
        }

        /// <summary>
        /// All three clear flags are always set, whatever CTRL/STAT reported, so one ABORT write
        /// clears every sticky condition. The return value shows only the bits that were set, and
        /// it is NONE when none were; the callers still send the ABORT write in that case.
        /// </summary>
        private static CyArmBusErrorTypes DecodeCtrlStatError(CyArmDpaccCtrlStatRegister ctrlStatReg, out CyArmDpaccAbortRegister abortReg)
        {
            var ret = CyArmBusErrorTypes.NONE;
            abortReg = new CyArmDpaccAbortRegister();

            abortReg.ClearStickyErr = true;
            abortReg.ClearWriteDataErr = true;
            abortReg.ClearOverrunErr = true;

            if (ctrlStatReg.StickyError)
                ret |= CyArmBusErrorTypes.STICKY_ERROR;

            if (ctrlStatReg.WriteDataError)
                ret |= CyArmBusErrorTypes.WRITE_DATA_ERROR;

            if (ctrlStatReg.OverRunDetect)
                ret |= CyArmBusErrorTypes.STICKY_OVERRUN;

            return ret;
        }

        #endregion

        #region Parallel Interface
        /// <summary>
        /// With the default NONE, no access width is forced; the other values give the width in
        /// bytes.
        /// </summary>
        public static CyRsltOrErr<IList<CyJtagPacket>> MemoryRead_Jtag(uint addr, uint len, IZalroVioXferSizeRegister xferReg, CyForcedAccess forceWriteSize = CyForcedAccess.NONE)
        {
            return CyArmInstrBuilder.JTAG_ReadMem(addr, len, xferReg, false, forceWriteSize);
        }

        public static CyRsltOrErr<IList<CySwdPacket>> MemoryRead_Swd(uint addr, uint len, IZalroVioXferSizeRegister xferReg, bool cmsisDap, CyForcedAccess forceReadSize = CyForcedAccess.NONE)
        {
            return CyArmInstrBuilder.SWD_ReadMem(addr, len, xferReg, false, cmsisDap, forceReadSize);
        }

        public static CyRsltOrErr<IList<CyJtagPacket>> MemoryWrite_Jtag(uint addr, byte[] buf, IZalroVioXferSizeRegister xferReg, CyForcedAccess forcedAccess = CyForcedAccess.NONE)
        {
            return CyArmInstrBuilder.JTAG_WriteMem(addr, buf, xferReg, false, forcedAccess);
        }

        public static CyRsltOrErr<IList<CySwdPacket>> MemoryWrite_Swd(uint addr, byte[] buf, IZalroVioXferSizeRegister xferReg, CyForcedAccess forceWriteSize = CyForcedAccess.NONE)
        {
            return CyArmInstrBuilder.SWD_WriteMem(addr, buf, xferReg, false, forceWriteSize);
        }
        #endregion
        #region Serial Interface
        /// <summary>
        /// Writes the selector word with reg in byte 0 and zeros elsewhere, then reads
        /// REGISTERS[reg].Size from the data address. For pc (15) the selector bytes are 0F 00 00
        /// 00. reg must index REGISTERS, so it must be 0 to 18.
        /// </summary>
        public static IEnumerable<CyJtagPacket> RegisterRead_Jtag(byte reg, IZalroVioXferSizeRegister xferReg)
        {
            var packs = new List<CyJtagPacket>();

            var addr = CyArmV6mHardware.DBG_CORE_SEL_ADDR;
            IList<CyJtagPacket> tmpPacks = CyArmInstrBuilder.JTAG_WriteMem(addr, new[] { reg, (byte)0, (byte)0, (byte)0 }, xferReg, false, CyArmV6mTarget.CyForcedAccess.NONE).Value;
            packs.AddRange(tmpPacks);

            tmpPacks = CyArmInstrBuilder.JTAG_ReadMem(CyArmV6mHardware.DBG_CORE_DATA_ADDR, CyArmV6mHardware.REGISTERS[reg].Size, xferReg, false, CyArmV6mTarget.CyForcedAccess.NONE).Value;
            packs.AddRange(tmpPacks);

            return packs;
        }

        public static IEnumerable<CySwdPacket> RegisterRead_Swd(byte reg, IZalroVioXferSizeRegister xferReg, bool cmsisDap)
        {
            var packs = new List<CySwdPacket>();

            var addr = CyArmV6mHardware.DBG_CORE_SEL_ADDR;
            IList<CySwdPacket> tmpPacks = CyArmInstrBuilder.SWD_WriteMem(addr, new[] { reg, (byte)0, (byte)0, (byte)0 }, xferReg, false, CyArmV6mTarget.CyForcedAccess.NONE).Value;
            packs.AddRange(tmpPacks);

            tmpPacks = CyArmInstrBuilder.SWD_ReadMem(CyArmV6mHardware.DBG_CORE_DATA_ADDR, CyArmV6mHardware.REGISTERS[reg].Size, xferReg, false, cmsisDap, CyArmV6mTarget.CyForcedAccess.NONE).Value;
            packs.AddRange(tmpPacks);

            return packs;
        }

        /// <summary>
        /// The data goes to the data address before the selector is written, so the value is
        /// already in place when the selector write is issued. The selector differs from the read
        /// selector only in byte 2, which is set to 1; for reg 13 the bytes are 0D 00 01 00.
        /// </summary>
        public static IEnumerable<CyJtagPacket> RegisterWrite_Jtag(byte reg, byte[] data, IZalroVioXferSizeRegister xferReg)
        {
            var packs = new List<CyJtagPacket>();

            var addr = CyArmV6mHardware.DBG_CORE_DATA_ADDR;
            IList<CyJtagPacket> tmpPacks = CyArmInstrBuilder.JTAG_WriteMem(addr, data, xferReg, false, CyArmV6mTarget.CyForcedAccess.NONE).Value;
            packs.AddRange(tmpPacks);

            addr = CyArmV6mHardware.DBG_CORE_SEL_ADDR;
            tmpPacks = CyArmInstrBuilder.JTAG_WriteMem(addr, new[] { reg, (byte)0, (byte)1, (byte)0 }, xferReg, false, CyArmV6mTarget.CyForcedAccess.NONE).Value;
            packs.AddRange(tmpPacks);

            return packs;
        }

        public static IEnumerable<CySwdPacket> RegisterWrite_Swd(byte reg, byte[] data, IZalroVioXferSizeRegister xferReg)
        {
            var packs = new List<CySwdPacket>();

            var addr = CyArmV6mHardware.DBG_CORE_DATA_ADDR;
            IList<CySwdPacket> tmpPacks = CyArmInstrBuilder.SWD_WriteMem(addr, data, xferReg, false, CyArmV6mTarget.CyForcedAccess.NONE).Value;
            packs.AddRange(tmpPacks);

            addr = CyArmV6mHardware.DBG_CORE_SEL_ADDR;
            tmpPacks = CyArmInstrBuilder.SWD_WriteMem(addr, new[] { reg, (byte)0, (byte)1, (byte)0 }, xferReg, false, CyArmV6mTarget.CyForcedAccess.NONE).Value;
            packs.AddRange(tmpPacks);

            return packs;
        }
        #endregion
        public enum CyDwtFunctionSetting
        {
            DISABLED = 0,
            EMIT_ITM = 1,
            EMIT_ITM_READ_WRITE = 2,
            EMIT_ITM_READ_WRITE2 = 3,
            WATCHPOINT_PC = 4,
            WATCHPOINT_READ = 5,
            WATCHPOINT_WRITE = 6,
            WATCHPOINT_ACCESS = 7,
            ETM_PC = 8,
            ETM_READ = 9,
            ETM_WRITE = 10,
            ETM_ACCESS = 11
        }

        /// <summary>
        /// The codes are 0, 1 and 2 for 1-, 2- and 4-byte sizes.
        /// </summary>
        public enum CyDwtSizeSetting
        {
            BYTE = 0,
            HALFWORD = 1,
            WORD = 2
        }

        /// <summary>
        /// The values equal the access width in bytes, so 1, 2 and 4 look like bit flags but are
        /// never combined. Each alias shares its value with the name above it, so Word and
        /// FOURBYTES are the same value.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
        public enum CyForcedAccess
        {
            NONE = 0,
            ONEBYTE = 1,
            TWOBYTES = 2,
            FOURBYTES = 4,

            // Names the ARM target uses for the same sizes.
            Default = NONE,
            Byte = ONEBYTE,
            HalfWord = TWOBYTES,
            Word = FOURBYTES
        }

    }
}
