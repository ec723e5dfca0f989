/*
 * Builds the JTAG and SWD packet sequences that read or write target memory through the access
 * port's TAR and DRW registers, and pulls the read results back out once the packets have run. The
 * public ReadMem and WriteMem entry points pass protocol-specific delegates to the generic ReadMem
 * and WriteMem. These split the range into 1, 2 or 4 byte transfers, let the transfer-size
 * delegate emit a size-register write whenever the width changes, and then append address and data
 * packets for each transfer. The caller's IZalroVioXferSizeRegister carries the last width across
 * calls, and the size write is skipped when it already records the wanted width. After execution,
 * GetData joins the kept bits or bytes of the packets into one array, or returns a zero-filled one
 * when an error is passed in.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    public static class CyArmInstrBuilder
    {
        /// <summary>
        /// Appends the packets that read lengthInPkt bytes starting at byte offsetInPkt of the
        /// 32-bit word addressed by addr.
        /// </summary>
        private delegate void CreateReadPacketsDel<TPacket>(List<TPacket> packets, uint addr, uint offsetInPkt, uint lengthInPkt);
        /// <summary>
        /// Appends the packets that write buf, already placed in its byte lanes, to the word at
        /// addr.
        /// </summary>
        private delegate void CreateWritePacketsDel<TPacket>(List<TPacket> packets, uint addr, byte[] buf);
        /// <summary>
        /// Appends a transfer-size register write only when size differs from the width reg
        /// records, and updates reg.
        /// </summary>
        private delegate void UpdateXferSizeDel<TPacket>(List<TPacket> packets, CyDataTransferSize size, IZalroVioXferSizeRegister reg);

        /// <summary>
        /// Short bit names for the bool arrays below: H for a set bit and L for a clear one.
        /// </summary>
        private const bool H = true;
        private const bool L = false;

        /// <summary>
        /// Transfer widths in bytes; GetXferSize maps 1 and 2 to 8 and 16 bit, and anything else to
        /// 32 bit.
        /// </summary>
        private const int XFER_4_BYTES = 4;
        private const int XFER_2_BYTES = 2;
        private const int XFER_1_BYTE = 1;

        public const int JTAG_IR_SIZE = 4;

        /// <summary>
        /// A DR shift carries JTAG_ADDRESS_OFFSET header bits followed by JTAG_DATA_SIZE data bits,
        /// so 3 + 32 = 35. Bit 0 is set for reads (CreateCustomJtagReadPacket), and bits 1 and 2
        /// hold the two low bits of the register address.
        /// </summary>
        public const int JTAG_DR_SIZE = 35;
        public const int JTAG_ADDRESS_OFFSET = 3;
        public const int JTAG_DATA_SIZE = 32;

        /// <summary>
        /// IsAckOk masks the first result byte with JTAG_ACK_MASK and accepts only JTAG_ACK_OK;
        /// JTAG_ACK_WAIT is not accepted there.
        /// </summary>
        public const byte JTAG_ACK_OK = 2;
        public const byte JTAG_ACK_WAIT = 1;
        public const byte JTAG_ACK_MASK = 7;

        // These are the addresses for the debug ports on the PrivoNo5 device (see TRM)
        public const byte DP_ABORT = 0x00;
        /// <summary>
        /// Several names share one index; in a JTAG packet only the two low bits are used, in bits
        /// 1 and 2.
        /// </summary>
        public const byte DP0_DPIDR = 0x00;
        public const byte DP0_CTRLSTAT = 0x01;
        public const byte DP1_DLCR = 0x01;
        public const byte DP2_TARGETID = 0x01;
        public const byte DP3_DLPIDR = 0x01;
        public const byte DP4_EVENTSTAT = 0x01;
        public const byte DP_SELECT = 0x02;
        public const byte DP_RESEND = 0x02;
        public const byte DP_RDBUFF = 0x03;
        public const byte DP_TARGETSEL = 0x03;

        // These are the addresses for the access ports on the PrivoNo5 device (see TRM)
        public const byte AP0_CSW = 0x00;
        public const byte AP0_TAR = 0x01;
        public const byte AP0_TAR2 = 0x02; /* 64 bit extension not supported */
        public const byte AP0_DRW = 0x03;

        public const byte AP1_BD0 = 0x00;
        public const byte AP1_BD1 = 0x01;
        public const byte AP1_BD2 = 0x02;
        public const byte AP1_BD3 = 0x03;

        public const byte AP2_MBT = 0x00;

        public const byte APF_BASE2 = 0x00;
        public const byte APF_CFG = 0x01;
        public const byte APF_BASE = 0x02;
        public const byte APF_IDR = 0x03;

        /// <summary>
        /// Four-bit instruction register values (JTAG_IR_SIZE); UpdateTransferSize_jtag picks
        /// IR_APACC or IR_DPACC to choose which port the following DR shift reaches.
        /// </summary>
        public static readonly CyJtagPacket IR_IDCODE =
            new CyJtagPacket(
                CyJtagState.SHIFT_IR, 0, 0, new[] { L, H, H, H }
                );

        public static readonly CyJtagPacket IR_DPACC =
            new CyJtagPacket(
                CyJtagState.SHIFT_IR, 0, 0, new[] { L, H, L, H }
                );

        public static readonly CyJtagPacket IR_APACC =
            new CyJtagPacket(
                CyJtagState.SHIFT_IR, 0, 0, new[] { H, H, L, H }
                );

        public static readonly CyJtagPacket IR_BYPASS =
            new CyJtagPacket(
                CyJtagState.SHIFT_IR, 0, 0, new[] { H, H, H, H }
                );

        public const int SWD_RESET_SIZE = 7;

        /// <summary>
        /// Header L,H,L is a write (bit 0 clear) to register index 1, AP0_TAR; CreateAddrPackets
        /// copies the address into bits 3 to 34.
        /// </summary>
        private static readonly bool[] ADDRESS_ARR = new bool[JTAG_DR_SIZE] { L, H, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L };
        private static bool[] DEBUG_PORT_DATA = new bool[JTAG_DR_SIZE] { L, H, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L };
        /// <summary>
        /// Header L,H,H is a write to register index 3, AP0_DRW; CreateWritePackets_jtag fills in
        /// the data bits.
        /// </summary>
        private static readonly bool[] WRITE_ARR = new bool[JTAG_DR_SIZE] { L, H, H, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L };
        /// <summary>
        /// Read of register index 3 (AP0_DRW) that keeps no result bits; READ_ARR has the same bits
        /// and is used for the shift whose result is kept.
        /// </summary>
        private static readonly CyJtagPacket READ_PACKET1 =
            new CyJtagPacket(
                CyJtagState.SHIFT_DR, 0, 0, new bool[JTAG_DR_SIZE] { H, H, H, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L }
                );
        private const byte PRIVONO3_DPACC_DBGPRT_CFG_REG = 0x1;
        private const byte PRIVONO5_APACC_DBGPRT_CFG_REG = 0x0;
        private const byte PRIVONO5_DPACC_PRT_SEL_REG = 0x2;
        private const byte PRIVONO5_DPACC_CTRL_STAT_REG = 0x1;

        /// <summary>
        /// Five clocks in RUN_TEST_IDLE between the two DRW read shifts in CreateReadPackets_jtag.
        /// </summary>
        private static readonly CyJtagPacket IDLE_WAIT_DATA = 
            new CyJtagPacket(
                CyJtagState.RUN_TEST_IDLE, 0, 0, new[] { L, L, L, L, L }
                );

        private static readonly bool[] READ_ARR = new bool[JTAG_DR_SIZE] { H, H, H, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L, L };
        
        private static readonly CySwdPacket SWD_RESET_PACKET =
            new CySwdPacket( // preamble
                new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }
                );

        private static readonly byte[] SWD_DATA = new byte[4];

        /// <summary>
        /// A DRW read that keeps no bytes; CreateReadPackets_swd sends it before the read whose
        /// bytes are kept.
        /// </summary>
        private static readonly CySwdPacket SWD_READ_PACKET1 = CySwdPacket.CreateRead(true, AP0_DRW, new byte[0], 0, 0);

        // ignore leading zero byte for readability in the code.
        private static readonly CySwdPacket SWD_JTAG_PACKET =
            new CySwdPacket(
                new byte[] { 0x3c, 0xE7 }
                );
        private static readonly CySwdPacket JTAG_SWD_PACKET =
            new CySwdPacket(
                new byte[] { 0x9e, 0xe7 }
                );

        /// <summary>
        /// On a forcedAccess alignment error, only the error is returned, and xferSizeReg is left
        /// untouched because ReadMem fails before emitting anything.
        /// </summary>
        public static CyRsltOrErr<IList<CyJtagPacket>> JTAG_ReadMem(uint addr, uint length, IZalroVioXferSizeRegister xferSizeReg, bool byteAlign, CyArmV6mTarget.CyForcedAccess forcedAccess = CyArmV6mTarget.CyForcedAccess.NONE)
        {
            var ret = new List<CyJtagPacket>();

            var err = ReadMem(ret, addr, length, xferSizeReg, byteAlign, forcedAccess, UpdateTransferSize_jtag, CreateReadPackets_jtag);

            if (err.IsNotOk)
            {
                return new CyRsltOrErr<IList<CyJtagPacket>>(err);
            }
            return new CyRsltOrErr<IList<CyJtagPacket>>(ret);
        }

        /// <summary>
        /// Like JTAG_ReadMem: the error comes back alone, and xferSizeReg is unchanged when the
        /// forcedAccess alignment check fails.
        /// </summary>
        public static CyRsltOrErr<IList<CyJtagPacket>> JTAG_WriteMem(uint addr, byte[] buf, IZalroVioXferSizeRegister xferSizeReg, bool byteAlign, CyArmV6mTarget.CyForcedAccess forcedAccess = CyArmV6mTarget.CyForcedAccess.NONE)
        {
            var ret = new List<CyJtagPacket>();

            var err = WriteMem(ret, addr, buf, xferSizeReg, byteAlign, forcedAccess, UpdateTransferSize_jtag, CreateWritePackets_jtag);

            if (err.IsNotOk)
            {
                return new CyRsltOrErr<IList<CyJtagPacket>>(err);
            }
            return new CyRsltOrErr<IList<CyJtagPacket>>(ret);
        }

        /// <summary>
        /// The second packet shifts 32 data bits and keeps all of them from bit 0, so GetData
        /// returns four bytes.
        /// </summary>
        public static CyJtagPacket[] JTAG_IdCode()
        {
            return new[] {
                CyJtagStateMachine.ResetPacket, // wake up and read IDCODE
                new CyJtagPacket(
                    CyJtagState.SHIFT_DR, 0, JTAG_DATA_SIZE, new bool[JTAG_DATA_SIZE]
                )
            };
        }

        /// <summary>
        /// Call this after the packets from JTAG_ReadMem or JTAG_IdCode have run, passing the run's
        /// error. On success, the kept bits of every PerformRead packet are joined in order.
        /// Otherwise a zero-filled array of the same byte length is returned, so callers always get
        /// a buffer.
        /// </summary>
        public static CyErr GetData(CyErr err, IEnumerable<CyJtagPacket> instrs, out byte[] data)
        {
            if (err.IsOk)
            {
                err = GetValidData(instrs, out data);
            }
            else
            {
                data = CreateEmptyArray(instrs);
            }
            return err;
        }

        private static CyErr GetValidData(IEnumerable<CyJtagPacket> instrs, out byte[] data)
        {
            var arr = new bool[0];
            uint validBitCount = 0;
            foreach (var instr in instrs)
            {
                if (instr.PerformRead)
                {
                    // Grows by each packet's valid bit count; for example, reads keeping 16 and 8
                    // bits give a 24-bit array, which is 3 bytes.
                    Array.Resize(ref arr, arr.Length + (int)instr.ValidResultBits);
                    Array.Copy(instr.Result, instr.FirstValidResultBit, arr, validBitCount, instr.ValidResultBits);
                    validBitCount += instr.ValidResultBits;
                }
            }
            data = ZalroVioUtil.GetBytes(arr);
            return CyErr.Ok;
        }

        private static byte[] CreateEmptyArray(IEnumerable<CyJtagPacket> instrs)
        {
            uint validCount = 0;
            foreach (var instr in instrs)
            {
                if (instr.PerformRead)
                {
                    validCount += instr.ValidResultBits;
                }
            }
            // Kept bits divided by 8 with truncation, so 12 kept bits give one byte.
            var ret = new byte[validCount / 8];
            Array.Clear(ret, 0, ret.Length);
            return ret;
        }

        /// <summary>
        /// Looks only at the first eight result bits; after packing, the low three bits of the
        /// first byte must equal JTAG_ACK_OK.
        /// </summary>
        public static bool IsAckOk(CyJtagPacket packet)
        {
            var ret = new bool[8];
            Array.Copy(packet.Result, 0, ret, 0, ret.Length);
            var byteRet = ZalroVioUtil.GetBytes(ret);
            byteRet[0] &= JTAG_ACK_MASK;
            return (byteRet[0] == JTAG_ACK_OK);
        }

        /// <summary>
        /// Builds a write to port register regAddr. Only its two low bits are used, bit 0 stays
        /// clear, and data bits start at bit 3. More converted bits than the 32 data positions
        /// would not fit, and Array.Copy would throw.
        /// </summary>
        public static CyJtagPacket CreateCustomJtagWritePacket(byte regAddr, byte[] data)
        {
            var dataBits = ZalroVioUtil.ConvertToBits(data);
            var arr = new bool[JTAG_DR_SIZE];
            arr[1] = (regAddr & 1) == 1;
            arr[2] = (regAddr & 2) == 2;
            Array.Copy(dataBits, 0, arr, 3, dataBits.Length);
            return new CyJtagPacket(CyJtagState.SHIFT_DR, 0, 0, arr);
        }

        /// <summary>
        /// Read of regAddr that keeps the 32 data bits after the 3 header bits; Array.Resize pads
        /// the data bits with false.
        /// </summary>
        public static CyJtagPacket CreateCustomJtagReadPacket(byte regAddr)
        {
            var arr = new[]{ 
                true, 
                (regAddr&1)==1,
                (regAddr&2)==2 };
            Array.Resize(ref arr, JTAG_ADDRESS_OFFSET + JTAG_DATA_SIZE);

            return new CyJtagPacket(CyJtagState.SHIFT_DR, JTAG_ADDRESS_OFFSET, JTAG_DATA_SIZE, arr);
        }

        /// <summary>
        /// Sets reg.TransferSize before reading reg.Value, so the written value reflects the new
        /// width. The IR packet chosen by reg.APnDP goes before the DR write so the write reaches
        /// the right port.
        /// </summary>
        private static void UpdateTransferSize_jtag(List<CyJtagPacket> packets, CyDataTransferSize xferSize, IZalroVioXferSizeRegister reg)
        {
            if (xferSize != reg.TransferSize)
            {
                reg.TransferSize = xferSize;
                var setSizePkt = CreateCustomJtagWritePacket(reg.Address, reg.Value);
                var targetPort = (reg.APnDP ? IR_APACC : IR_DPACC);

                packets.Add(targetPort);
                packets.Add(setSizePkt);
            }
        }

        internal static void CreateReadPackets_jtag(
            List<CyJtagPacket> packets,
            uint addr,
            uint offsetInPkt,
            uint lengthInPkt)
        {
            CreateAddrPackets(packets, addr);
            // The first DRW read shift keeps nothing; only the last packet, shifted after the idle
            // clocks, has its bits kept.
            packets.Add(READ_PACKET1);
            packets.Add(IDLE_WAIT_DATA);
            // Turns the byte offset and length into bit positions in the DR shift; for example,
            // offset 2 and length 2 give readOffset 19 and readBits 16, keeping bits 19 to 34.
            uint readOffset = JTAG_ADDRESS_OFFSET + (offsetInPkt) * 8;
            uint readBits = lengthInPkt * 8;
            packets.Add(
                new CyJtagPacket(CyJtagState.SHIFT_DR, readOffset, readBits, READ_ARR)
            );
        }

        internal static void CreateWritePackets_jtag(
            List<CyJtagPacket> packets,
            uint addr,
            byte[] buf)
        {
            CreateAddrPackets(packets, addr);
            var bufBits = ZalroVioUtil.ConvertToBits(buf);
            var arr = new bool[JTAG_DR_SIZE];
            // Works on a copy so the shared static template stays unchanged between calls.
            Array.Copy(WRITE_ARR, arr, JTAG_DR_SIZE);
            // buf is the four-byte buffer from GetSmallBuf, so all 32 data bits after the header
            // are filled.
            Array.Copy(bufBits, 0, arr, JTAG_ADDRESS_OFFSET, buf.Length * 8);
            packets.Add(
                new CyJtagPacket(CyJtagState.SHIFT_DR, 0, 0, arr)
            );
        }

        /// <summary>
        /// Selects the access port, then writes addr into TAR through a DR shift built on
        /// ADDRESS_ARR, which is copied so it is never modified.
        /// </summary>
        internal static void CreateAddrPackets(
            List<CyJtagPacket> packets,
            uint addr)
        {
            packets.Add(IR_APACC);
            var addrBits = ZalroVioUtil.ConvertToBits(addr, JTAG_DATA_SIZE);
            var arr = new bool[JTAG_DR_SIZE];
            Array.Copy(ADDRESS_ARR, arr, JTAG_DR_SIZE);
            Array.Copy(addrBits, 0, arr, JTAG_ADDRESS_OFFSET, JTAG_DATA_SIZE);
            packets.Add(
                new CyJtagPacket(CyJtagState.SHIFT_DR, 0, 0, arr)
            );
        }

        /// <summary>
        /// When cmsisDap is true, CreateReadPackets_cmsisdap is used, which sends one DRW read per
        /// transfer instead of two; the transfer-size handling is the same either way.
        /// </summary>
        public static CyRsltOrErr<IList<CySwdPacket>> SWD_ReadMem(uint addr, uint length, IZalroVioXferSizeRegister xferSizeReg, bool byteAlign, bool cmsisDap, CyArmV6mTarget.CyForcedAccess forcedAccess = CyArmV6mTarget.CyForcedAccess.NONE)
        {
            var createReadPackets = cmsisDap
                ? new CreateReadPacketsDel<CySwdPacket>(CreateReadPackets_cmsisdap)
                : new CreateReadPacketsDel<CySwdPacket>(CreateReadPackets_swd);
            var ret = new List<CySwdPacket>();

            var err = ReadMem(ret, addr, length, xferSizeReg, byteAlign, forcedAccess, UpdateTransferSize_swd, createReadPackets);
            
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<IList<CySwdPacket>>(err);
            }
            return new CyRsltOrErr<IList<CySwdPacket>>(ret);
        }

        public static CyRsltOrErr<IList<CySwdPacket>> SWD_WriteMem(uint addr, byte[] buf, IZalroVioXferSizeRegister xferSizeReg, bool byteAlign, CyArmV6mTarget.CyForcedAccess forcedAccess = CyArmV6mTarget.CyForcedAccess.NONE)
        {
            var ret = new List<CySwdPacket>();

            var err = WriteMem(ret, addr, buf, xferSizeReg, byteAlign, forcedAccess, UpdateTransferSize_swd, CreateWritePackets_swd);
            
            // applyPRIVONO5Hack if we do actually write something
            if (ret.Count != 0)
            {
                // Write to RDBUFF (3) which is a don't care operation
                ret.Add(new CySwdPacket(false, true, DP_RDBUFF, new byte[0], 0, 0));
            }

            // WriteMem fails before adding any packet, so ret is empty on the error path and no
            // RDBUFF write was appended; an empty buf likewise adds nothing.
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<IList<CySwdPacket>>(err);
            }
            return new CyRsltOrErr<IList<CySwdPacket>>(ret);
        }

        public static CySwdPacket[] SWD_IdCode()
        {
            // Reads DP register index 0 and keeps all four bytes.
            return new[] {
                CySwdPacket.CreateRead(false, DP0_DPIDR, new byte[0], 0, 4)
            };
        }

        /// <summary>
        /// Call this after the SWD packets have run. On success, the kept bytes are joined and any
        /// packet error is reported. On a passed-in error, a zero-filled array of the read byte
        /// count is returned.
        /// </summary>
        public static CyErr GetData(CyErr err, IEnumerable<CySwdPacket> instrs, out byte[] data)
        {
            if (err.IsOk)
            {
                err = GetValidData(instrs, out data);
            }
            else
            {
                data = CreateEmptyArray(instrs);
            }
            return err;
        }

        /// <summary>
        /// Joins the kept bytes of every packet in order. The data is still returned when a packet
        /// failed, and the returned error is that of the last failing packet.
        /// </summary>
        private static CyErr GetValidData(IEnumerable<CySwdPacket> instrs, out byte[] data)
        {
            data = new byte[0];
            var arr = new byte[0];
            int validByteCount = 0;
            var result = CyErr.Ok;
            foreach (var instr in instrs)
            {
                if (instr.ValidBytes > 0)
                {
                    Array.Resize(ref arr, arr.Length + (int)instr.ValidBytes);
                    Array.Copy(instr.Data, instr.FirstValidByte, arr, validByteCount, instr.ValidBytes);
                    validByteCount += (int)instr.ValidBytes;
                }
                if (instr.Error.IsNotOk)
                {
                    result = instr.Error;
                }
            }
            data = arr;
            return result;
        }

        /// <summary>
        /// Counts only packets whose header marks a read, unlike GetValidData, which takes any
        /// packet with ValidBytes.
        /// </summary>
        private static byte[] CreateEmptyArray(IEnumerable<CySwdPacket> instrs)
        {
            int validByteCount = 0;
            foreach (var instr in instrs)
            {
                if (instr.Header.Read)
                {
                    validByteCount += (int)instr.ValidBytes;
                }
            }
            var ret = new byte[validByteCount];
            Array.Clear(ret, 0, ret.Length);
            return ret;
        }

        public static CySwdPacket SwdReset
        {
            get { return SWD_RESET_PACKET; }
        }

        /// <summary>
        /// The reset sequence followed by the JTAG-to-SWD switch sequence; SwdToJtag sends the
        /// other switch sequence after the same reset.
        /// </summary>
        public static CySwdPacket[] JtagToSwd()
        {
            var pkts = new[] {SWD_RESET_PACKET, JTAG_SWD_PACKET};
            return pkts;
        }

        public static CySwdPacket[] SwdToJtag()
        {
            return new[] { SWD_RESET_PACKET, SWD_JTAG_PACKET };
        }

        private static void UpdateTransferSize_swd(List<CySwdPacket> packets, CyDataTransferSize xferSize, IZalroVioXferSizeRegister reg)
        {
            if (xferSize != reg.TransferSize)
            {
                reg.TransferSize = xferSize;
                var data = reg.Value;
                // SWD writes carry a full 32-bit word, so a shorter register value is zero-padded
                // to four bytes.
                if (data.Length < XFER_4_BYTES)
                {
                    Array.Resize(ref data, XFER_4_BYTES);
                }
                packets.Add(CySwdPacket.CreateWrite(reg.APnDP, reg.Address, data));
            }
        }

        /// <summary>
        /// Writes addr to TAR, then issues two DRW reads: the first keeps no bytes, and the second
        /// keeps lengthInPkt bytes starting at offsetInPkt.
        /// </summary>
        internal static void CreateReadPackets_swd(
            List<CySwdPacket> packets,
            uint addr,
            uint offsetInPkt,
            uint lengthInPkt)
        {
            var addrData = ZalroVioUtil.GetBytes(addr);
            packets.Add(CySwdPacket.CreateWrite(true, AP0_TAR, addrData));
            packets.Add(SWD_READ_PACKET1);
            packets.Add(CySwdPacket.CreateRead(true, AP0_DRW, new byte[0], offsetInPkt, lengthInPkt));
        }

        internal static void CreateReadPackets_cmsisdap(
            List<CySwdPacket> packets,
            uint addr,
            uint offsetInPkt,
            uint lengthInPkt)
        {
            var addrData = ZalroVioUtil.GetBytes(addr);
            packets.Add(CySwdPacket.CreateWrite(true, AP0_TAR, addrData));
            packets.Add(CySwdPacket.CreateRead(true, AP0_DRW, new byte[0], offsetInPkt, lengthInPkt));
        }

        /// <summary>
        /// buf is the four-byte, lane-placed buffer from GetSmallBuf, written whole with a single
        /// DRW write after TAR is set.
        /// </summary>
        internal static void CreateWritePackets_swd(
            List<CySwdPacket> packets,
            uint addr,
            byte[] buf)
        {
            var addrData = ZalroVioUtil.GetBytes(addr);
            packets.Add(CySwdPacket.CreateWrite(true, AP0_TAR, addrData));
            packets.Add(CySwdPacket.CreateWrite(true, AP0_DRW, buf));
        }

        /// <summary>
        /// Splits addr to addr+length into aligned transfers; for each one it may emit a size
        /// change, then the read packets. A zero length appends nothing and returns Ok.
        /// </summary>
        private static CyErr ReadMem<TPacket>(List<TPacket> packets, uint addr, uint length, IZalroVioXferSizeRegister xferSizeReg, bool byteAlign, CyArmV6mTarget.CyForcedAccess forcedAccess, UpdateXferSizeDel<TPacket> updateXferSize, CreateReadPacketsDel<TPacket> createReadPackets)
        {
            // With a forced width, addr and length must both be multiples of it; for example, a
            // forced width of 4 rejects addr 0x1002 or length 6.
            if (forcedAccess != CyArmV6mTarget.CyForcedAccess.NONE &&
                (addr % (uint) forcedAccess > 0 || length % (uint)forcedAccess > 0))
            {
                return new CyErr("Addr or Length is not aligned with forcedAccess");
            }
            
            var address = addr;
            var lengthLeft = length;

            while (lengthLeft > 0)
            {
                byte xferBytes;
                var offsetInPkt = address % 4;
                uint curData;
                uint xferSize;

                if (forcedAccess == CyArmV6mTarget.CyForcedAccess.NONE)
                {
                    // An unaligned address gets a 2-byte transfer at offset 2 and a 1-byte
                    // transfer at offsets 1 and 3, clipped to what is left. For example, addr
                    // 0x1001 with length 6 gives 1 byte at 0x1001, 2 at 0x1002, 2 at 0x1004
                    // (FourTwoOrOne(3)), then 1 at 0x1006 (2 clipped to 1).
                    if (offsetInPkt > 0)
                    {
                        xferBytes = (byte)(offsetInPkt == XFER_2_BYTES ? XFER_2_BYTES : XFER_1_BYTE);
                        xferBytes = (byte)Math.Min(xferBytes, lengthLeft);
                    }
                    else
                    {
                        xferBytes = FourTwoOrOne(lengthLeft);
                    }
                    // curData is the byte lane within the word, passed as the read offset unless
                    // byteAlign asks for offset 0.
                    curData = offsetInPkt;
                    xferSize = xferBytes;
                }
                else
                {
                    // The enum's numeric value is used as the access width in bytes.
                    xferBytes = (byte)forcedAccess;
                    curData = (address % 4);

                    address -= (address % xferBytes);

                    // Bytes kept from this transfer: no more than what remains in the word, in
                    // lengthLeft, and in the forced width.
                    xferSize = Math.Min(4 - offsetInPkt, lengthLeft);
                    if (xferSize > xferBytes)
                    {
                        xferSize = xferBytes;
                    }
                }

                updateXferSize(packets, GetXferSize(xferBytes), xferSizeReg);

                createReadPackets(packets, address, byteAlign ? 0 : curData, xferSize);
                // address advances by the access width and lengthLeft by the bytes kept; outside
                // forced mode the two are equal.
                address += xferBytes;
                lengthLeft -= xferSize;
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Uses the same splitting as ReadMem, but copies each chunk of buf into its own four-byte
        /// buffer and writes it with one address write and one data write.
        /// </summary>
        private static CyErr WriteMem<TPacket>(List<TPacket> packets, uint addr, byte[] buf, IZalroVioXferSizeRegister xferSizeReg, bool byteAlign, CyArmV6mTarget.CyForcedAccess forcedAccess, UpdateXferSizeDel<TPacket> updateTransferSize, CreateWritePacketsDel<TPacket> createWritePackets)
        {
            if (forcedAccess != CyArmV6mTarget.CyForcedAccess.NONE &&
                (addr % (uint)forcedAccess > 0 || buf.Length % (uint)forcedAccess > 0))
            {
                return new CyErr("Addr or Length is not aligned with forcedAccess");
            }

            var address = addr;
            uint offsetToSmallBuf = 0;
            var lengthLeft = (uint)buf.Length;
            while (lengthLeft > 0)
            {
                byte xferBytes;
                var offsetInPkt = address % 4;
                if (forcedAccess == CyArmV6mTarget.CyForcedAccess.NONE)
                {
                    if (offsetInPkt > 0)
                    {
                        xferBytes = (byte)(offsetInPkt == XFER_2_BYTES ? XFER_2_BYTES : XFER_1_BYTE);
                        xferBytes = (byte) Math.Min(xferBytes, lengthLeft);
                    }
                    else
                    {
                        xferBytes = FourTwoOrOne(lengthLeft);
                    }
                }
                else
                {
                    xferBytes = (byte) forcedAccess;
                }

                updateTransferSize(packets, GetXferSize(xferBytes), xferSizeReg);

                // Chunk bytes land in the address's byte lane unless byteAlign puts them at 0. For
                // example, addr 0x2002 with three bytes writes buf[0..1] into lanes 2 and 3 at
                // 0x2002, then buf[2] into lane 0 at 0x2004.
                byte[] smallBuf = GetSmallBuf(buf, offsetToSmallBuf, byteAlign ? 0 : offsetInPkt, xferBytes);
                createWritePackets(packets, address, smallBuf);
                address += xferBytes;
                lengthLeft -= xferBytes;
                offsetToSmallBuf += xferBytes;
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Returns a zero-filled four-byte buffer holding len bytes of source at offsetToDest;
        /// offsetToDest + len must not exceed 4.
        /// </summary>
        private static byte[] GetSmallBuf(byte[] source, uint offsetToSrc, uint offsetToDest, uint len)
        {
            var ret = new byte[XFER_4_BYTES];
            Array.Copy(source, offsetToSrc, ret, offsetToDest, len);
            return ret;
        }

        /// <summary>
        /// Picks the widest of 4, 2 or 1 bytes that is not above lengthLeft; for example, 3 gives
        /// 2. The callers' loops only call it with lengthLeft above 0.
        /// </summary>
        private static byte FourTwoOrOne(uint lengthLeft)
        {
            if (lengthLeft >= XFER_4_BYTES)
            {
                return XFER_4_BYTES;
            }
            return lengthLeft >= XFER_2_BYTES ? (byte)XFER_2_BYTES : (byte)XFER_1_BYTE;
        }

        /// <summary>
        /// Any width other than 1 or 2, including forced widths, maps to 32 bit.
        /// </summary>
        private static CyDataTransferSize GetXferSize(uint bytes)
        {
            switch (bytes)
            {
                case 1:
                    return CyDataTransferSize.TRANSFER_8_BIT;
                case 2:
                    return CyDataTransferSize.TRANSFER_16_BIT;
                default:
                    return CyDataTransferSize.TRANSFER_32_BIT;
            }
        }
    }
}
