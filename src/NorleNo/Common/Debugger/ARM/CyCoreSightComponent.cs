using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
     /// <summary>
     /// Holds one CoreSight component as read from its ID registers at the top of its 4 KB block,
     /// plus the components listed beneath it when it is a ROM table.
     /// </summary>
     public class CyCoreSightComponent
    {
        //// <summary>
        //// <para>Component ID 3, 2, 1 and 0</para>
        //// <para>Component ID Register for all CoreSight components.  Identifies components by unique 32-bit values.</para>
        //// </summary>
        private const uint CID_ROM_TABLE = 0xB105100D; // peripherial

        //// <summary>
        //// This is the JEP106 continuation code representing Galdenia Semiconductor.
        //// </summary>
        public const byte JEP106_CONT_GALDENIA = 0x0;

        //// <summary>
        //// This is the JEP106 ID code (without the parity bit) representing Galdenia Semiconductor.
        //// </summary>
        public const byte JEP106_GALDENIA = 0x34;

        //// <summary>
        //// This is the JEP106 continuation code representing ARM.
        //// </summary>
        public const byte JEP106_CONT_ARM = 0x4;

        //// <summary>
        //// This is the JEP106 ID code (without the parity bit) representing ARM.
        //// </summary>
        public const byte JEP106_ARM = 0x0;

        //// <summary>
        //// This is the JEP106 continuation code representing Spansion.
        //// </summary>
        public const byte JEP106_CONT_SPANSION = 0x5;

        //// <summary>
        //// This is the JEP106 ID code (without the parity bit) representing Spansion.
        //// </summary>
        public const byte JEP106_SPANSION = 0x67;

        //// <summary>
        //// This is the JEP106 continuation code representing Fujitsu Limited.
        //// </summary>
        public const byte JEP106_CONT_FUJITSU = 0x0;

        //// <summary>
        //// This is the JEP106 ID code (without the parity bit) representing Fujitsu Limited.
        //// </summary>
        public const byte JEP106_FUJITSU = 0x04;

        public uint Base { get; private set; }

        /// <summary>
        /// The 64-bit peripheral ID, with one byte from each peripheral ID register; PID4 to PID7
        /// sit in bits 63:32 and PID0 to PID3 in bits 31:0.
        /// </summary>
        public ulong PID { get; private set; }

        public uint CID { get; private set; }

        private IList<CyCoreSightComponent> m_subComponents;
        /// <summary>
        /// The list set by Read is read-only, and it is empty for any component that was not walked
        /// as a ROM table.
        /// </summary>
        public IList<CyCoreSightComponent> SubComponents
        {
            get { return m_subComponents; }
        }

        private CyCoreSightComponent(uint baseAddress, ulong pid, uint cid, IList<CyCoreSightComponent> subComponents)
        {
            Base = baseAddress;
            PID = pid;
            CID = cid;
            m_subComponents = subComponents;
        }

        //// <summary>
        //// Component ID 3, 2, 1 and 0
        //// <para>Component ID Register for all CoreSight components. Identifies components by unique 32-bit values.</para>
        //// </summary>
        public byte CID0
        {
            get { return (byte)CID; }
        }

        //// <summary>
        //// Component ID 3, 2, 1 and 0
        //// <para>Component ID Register for all CoreSight components. Identifies components by unique 32-bit values.</para>
        //// </summary>
        public byte CID1
        {
            get { return (byte)(CID >> 8); }
        }

        //// <summary>
        //// Component ID 3, 2, 1 and 0
        //// <para>Component ID Register for all CoreSight components. Identifies components by unique 32-bit values.</para>
        //// </summary>
        public byte CID2
        {
            get { return (byte)(CID >> 16); }
        }

        //// <summary>
        //// Component ID 3, 2, 1 and 0
        //// <para>Component ID Register for all CoreSight components. Identifies components by unique 32-bit values.</para>
        //// </summary>
        public byte CID3
        {
            get { return (byte)(CID >> 24); }
        }

        //// <summary>
        //// CLASS bits in CIDR 15:12
        //// <para>Value for the CoreSight component class.</para>
        //// </summary>
        public CyCoreSightComponentClass Class
        {
            // For a ROM table CID of 0xB105100D, bits 15:12 are 1, which maps to RomTable.
            get { return (CyCoreSightComponentClass)((CID >> 12) & 0xF); }
        }

        //// <summary>
        //// Peripherial ID 1 and 0
        //// <para>Low bits in the 12-bit part number, identifies a unique customer-defined part number in combination with
        //// peripherial ID 2 bits 3:0.</para>
        //// </summary>
        public ushort PartNumber
        {
            get { return (ushort)(PID & 0xFFF); }
        }

        //// <summary>
        //// JEDEC code bits 6:0 identify the JEDEC JEP106 manufacturer code assigned.
        //// <para>The legal value for this field must be compatible with all bits 6:0 of the JEP106 code, except</para>
        //// <para> the odd parity bit.</para>
        //// <para>The bit 7 is the top bit of the ID code. Peripherial ID 2[2:0] are the bottom three bits of the ID
        //// code.</para>
        //// </summary>
        public byte IDCode
        {
            // Seven bits of the JEP106 code, taken from PID1 bits 7:4 and PID2 bits 2:0. The
            // continuation code is read separately through JEP106Cont.
            get { return (byte)((PID >> 12) & 0x7F); }
        }

        public bool IsJEP106
        {
            // PID2 bit 3. When it is set, IDCode and JEP106Cont hold a JEP106 identity and not a
            // legacy code.
            get { return 0 != ((PID >> 19) & 0x1); }
        }

        //// <summary>
        //// Peripherial ID 2 and 3
        //// <para>Identifies the component revision. ECOs, only if a major feature has been added or removed. Bugfix can be implemented
        //// as a minor update of the component, and therefore does not result in the component identifier being
        //// updated.</para>
        //// </summary>
        public byte Revision
        {
            get { return (byte)((PID >> 20) & 0xF); }
        }

        //// <summary>
        //// Peripherial ID 2 and 3
        //// <para>Customer modified.</para>
        //// </summary>
        public byte CMOD
        {
            get { return (byte)((PID >> 24) & 0xF); }
        }

        //// <summary>
        //// Peripherial ID 2 and 3
        //// <para>Identifies metal fixes or spins. A metal fix occurs when a new chip is manufactured for a particular
        //// process, but without any functional change.</para>
        //// </summary>
        public byte REVAND
        {
            get { return (byte)((PID >> 28) & 0xF); }
        }

        //// <summary>
        //// Peripherial ID 4
        //// <para>JEP106 continuation code for the ID code.</para>
        //// </summary>
        public byte JEP106Cont
        {
            get { return (byte)((PID >> 32) & 0xF); }
        }

        //// <summary>
        //// Peripherial ID 4
        //// <para>Counts the number of total consecutive 4KB blocks needed by the entire peripherial, includes the blocks required for the peripherial ID registers.</para>
        //// </summary>
        private int Log2Size
        {
            // Holds PID4 bits 7:4, the log2 of the block count. Bits 39:36 are the same bits as
            // the shift of 9 * 4.
            get { return (int)((PID >> (9 * 4)) & 0xF); }
        }

        public int NumBlocks
        {
            // A field value of 0 gives 1 block and a value of 2 gives 4 blocks, so the range is 1
            // to 32768.
            get { return 1 << Log2Size; }
        }

        /// <summary>
        /// The ID registers sit in the last 4 KB block, so the component starts NumBlocks - 1
        /// blocks below Base.
        /// </summary>
        public ulong StartAddress
        {
            // With Base = 0xE00FF000 and 4 blocks, this gives 0xE00FC000. It throws
            // OverflowException if the blocks would extend below address 0.
            get { return checked(Base + 0x1000ul - (0x1000ul * (ulong)NumBlocks)); }
        }

        //// <summary>
        //// Peripherial ID 3, 2, 1 and 0
        //// <para>Low bits in the 12-bit part number, identifies a unique customer-defined part number in combination with
        //// peripherial ID 2 bits 3:0.</para>
        //// </summary>
        public byte PID0
        {
            get { return (byte)(PID); }
        }

        //// <summary>
        //// Peripherial ID 3, 2, 1 and 0
        //// <para>Low bits in the 12-bit part number, identifies a unique customer-defined part number in combination with
        //// peripherial ID 2 bits 3:0.</para>
        //// </summary>
        public byte PID1
        {
            get { return (byte)(PID >> 8); }
        }

        //// <summary>
        //// Peripherial ID 3, 2, 1 and 0
        //// <para>Identifies a unique customer-defined part number in combination with peripherial ID 2 bits 3:0</para>
        //// </summary>
        public byte PID2
        {
            get { return (byte)(PID >> 16); }
        }

        //// <summary>
        //// Peripherial ID 3, 2, 1 and 0:  One of the bits stored here is used to indicate whether the PID registers
        //// hold a JEP106 code or a legacy ARM ASIC Agent code in bits 7:0.
        //// </summary>
        public byte PID3
        {
            get { return (byte)(PID >> 24); }
        }

        //// <summary>
        //// Peripherial ID 7, 6, 5 and 4
        //// </summary>
        public byte PID4
        {
            get { return (byte)(PID >> 32); }
        }

        //// <summary>
        //// ID[47:40] Peripherial ID 7, 6, 5 and 4
        //// </summary>
        public byte PID5
        {
            get { return (byte)(PID >> 40); }
        }

        //// <summary>
        //// ID[55:48] Peripherial ID 7, 6, 5 and 4
        //// </summary>
        public byte PID6
        {
            get { return (byte)(PID >> 48); }
        }

        //// <summary>
        //// ID[63:56] Peripherial ID 7, 6, 5 and 4
        //// </summary>
        public byte PID7
        {
            get { return (byte)(PID >> 56); }
        }

        //// <summary>
        //// This function finds the APB-AP base register.
        //// <para>This should only ever be called when the device is in a low-power state in order to read the correct AP
        //// base.</para>
        //// </summary>
        //// <param name="target"></param>
        //// <returns>The base address of the APB-AP.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "Method is deprecated.")]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", Justification = "Method is deprecated.")]
        public static CyRsltOrErr<uint> FindBase(ICySupportedTarget target)
        {
            // A zero-length buffer serves as the payload for read packets and as the starting
            // value of retVal before any data arrives.
            var emptyData = new byte[0];

            var transport = target.Channel;

            CyErr err;
            uint apBase = 0;

            // Request the AP Base Address
            if (transport.IsTransportActive<ICyJtagChannel>())
            {
                // The DP SELECT write of 0xF0 sets APBANKSEL to 0xF, so APACC address 2 then
                // reaches AP register 0xF8. The AP read is posted, so the second read returns the
                // value of the first. SELECT is written back to 0 afterwards so later AP accesses
                // go to bank 0.
                var tmsPackets = new CyJtagPacket[]
                {
                    // Set AP Access Mode
                    CyArmInstrBuilder.IR_DPACC,
                    CyArmInstrBuilder.CreateCustomJtagWritePacket(2, ZalroVioUtil.GetBytes(0x000000F0)),

                    // DP RDBUFF to get return data
                    CyArmInstrBuilder.IR_APACC,
                    CyArmInstrBuilder.CreateCustomJtagReadPacket(2),
                    CyArmInstrBuilder.CreateCustomJtagReadPacket(2),
                    
                    // Set DP back to 0x0
                    CyArmInstrBuilder.IR_DPACC,
                    CyArmInstrBuilder.CreateCustomJtagWritePacket(2, ZalroVioUtil.GetBytes(0x00000000)),
                };

                // Each branch casts the channel to the interface whose packet type it sends, so
                // SendPacket receives matching packets.
                var jtagChannel = (ICyJtagChannel)transport;

                err = jtagChannel.SendPacket((ICyJtagTarget)target, tmsPackets);

                byte[] retVal = emptyData;

                // Read the last return value
                if (err.IsOk)
                {
                    err = CyArmInstrBuilder.GetData(err, tmsPackets, out retVal);
                }

                if (err.IsOk)
                {
                    // The value is taken from bytes 4 to 7 of the returned data. This relies on
                    // GetData packing each read as 4 bytes, with the second, non-posted read
                    // second.
                    var retBytes = new byte[(sizeof(uint))];

                    //read the lower 32-bits
                    Array.Copy(retVal, sizeof(uint), retBytes, 0, 32 / 8);
                    apBase = ZalroVioUtil.CreateNumber(retBytes);
                }
            }
            else if (transport.IsTransportActive<ICySwdChannel>())
            {
                // The SWD sequence follows the same steps as JTAG: select bank 0xF, read twice
                // because AP reads are posted, then restore SELECT to 0.
                var packets = new[]
                {
                    // Write to the SELECT register to select the AP reg 0xF8
                    new CySwdPacket(false, false, 2, ZalroVioUtil.GetBytes(0x000000F0), 0, 0),

                    // Read the Data that we want from the AP
                    new CySwdPacket(true, true, 2, emptyData, 0, 0),
                    new CySwdPacket(true, true, 2, emptyData, 0, 4),

                    // Write to the SELECT register to select the previous mode from above
                    new CySwdPacket(false, false, 2, ZalroVioUtil.GetBytes(0x00000000), 0, 0),
                };

                var swdChannel = (ICySwdChannel)transport;

                err = swdChannel.SendPacket((ICySwdTarget)target, packets);

                // Check for errors
                if (err.IsOk)
                {
                    err = CySwdPacket.CheckError(packets);
                }

                byte[] retVal = emptyData;

                // Read the last return value
                if (err.IsOk)
                {
                    err = CyArmInstrBuilder.GetData(err, packets, out retVal);
                }

                if (err.IsOk)
                {
                    apBase = ZalroVioUtil.CreateNumber(retVal);
                }
            }
            else
            {
                err = new CyErr("Channel must be JTAG or SWD");
            }

            if (err.IsOk)
            {
                // If these bits are high, there's an error somewhere in acquisition
                if (((apBase & 0x1U) == 0) ||
                    (apBase == 0xFFFFFFFF))
                {
                    err = new CyErr("AP base address not present");
                }
            }
            // Any error, whether from transport, packet decoding or validation, comes back in
            // place of a value. apBase is returned only when every step succeeded.
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<uint>(err);
            }
            return new CyRsltOrErr<uint>(apBase);
        }
        //// <summary>
        //// This function reads the CoreSight debug component at the given address.  It is only capable of finding
        //// components with ROM tables (only secure access interfaces which is effectively unlimited since we don't do
        //// non-secure).
        //// </summary>
        //// <param name="baseAddress">The base memory address of the CoreSight debug component.  This should be at the
        //// start of the 4K-aligned block.</param>
        //// <param name="target">The target device being identified.</param>
        //// <param name="maxDepth">The maximum depth of nested ROM tables that this will descend for an absolute
        //// limit in the power of algorithmic recursion.  In reality a component with a nested ROM_TABLE is rare,
        //// but it's here for completeness and capability.  By default this can descend 3 levels.</param>
        //// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", NorleNo.Common.CyDevelopmentConstants.CR1P5, Justification = "The IOException thrown if the read fails is appropriate.")]
        public static CyRsltOrErr<CyCoreSightComponent> Read(uint baseAddress, ICySupportedTarget target, int maxDepth = 3)
        {
            // There can never be lower-order address bits in a debug component, and allowing them to exist at  ALL can
            // cause problems.  This is almost always just a 32-bit aligned address, but can still be 64-bit in upper 
            // words for a debug component base.  We'll always cause a component address to fall on a 4k boundary since
            // tha is the way the hardware works (and thus the only logical way to do it).

            // mask off the lowest address bits
            baseAddress &= 0xFFFFF000u;

            // Get the raw debug component ID registers
            var periphIdAddress = baseAddress + 0xFD0;
            // Twelve word reads cover 0xFD0 to 0xFFC: PID4 to PID7, PID0 to PID3, then CID0 to
            // CID3. Only the low byte of each word is kept.
            var rawDebugComponentId = new byte[0xC];
            for (var ii = 0; ii < 0xC; ii++)
            {
                byte[] tempVal;
                // Any failed read aborts the whole component, and the partial ID data is
                // discarded.
                var err = target.ReadMem(periphIdAddress, sizeof(uint), out tempVal);

                if (err.IsNotOk)
                {
                    return new CyRsltOrErr<CyCoreSightComponent>(err);
                }
                rawDebugComponentId[ii] = tempVal[0];
                periphIdAddress += sizeof(uint);
            }

            // Reverse when the host is big-endian
            if (!BitConverter.IsLittleEndian)
            {
                // Each 4-byte group is reversed so that BitConverter on a big-endian host still
                // puts register 0 of the group in the low byte.
                Array.Reverse(rawDebugComponentId, 0, sizeof(uint));
                Array.Reverse(rawDebugComponentId, 4, sizeof(uint));
                Array.Reverse(rawDebugComponentId, 8, sizeof(uint));
            }

            // We want the lower 32-bits on the upper 32-bits because that's how they are constructed
            var pid = (((ulong)BitConverter.ToUInt32(rawDebugComponentId, 0)) << 32) | (BitConverter.ToUInt32(rawDebugComponentId, 4));
            var cid = BitConverter.ToUInt32(rawDebugComponentId, 8);

            var subComponents = new List<CyCoreSightComponent>();

            // maxDepth bounds recursion through nested or cyclic ROM tables. At depth 0 a ROM
            // table is returned with no subcomponents.
            if (cid == CID_ROM_TABLE && maxDepth > 0)
            {
                // Run the debug component as a ROM table, reading offsets until null
                var componentOffsets = new List<uint>();
                // Entries are read from the start of the block up to 0xFF0, not into the CID
                // words. This goes further than the ID area at 0xFD0, so a table with no zero
                // terminator would read its own ID registers as entries.
                for (var ii = 0; ii < (0x1000 - 0x10); ii += 4)
                {
                    byte[] tempVal;

                    var err = target.ReadMem(baseAddress + (uint)ii, sizeof(uint), out tempVal);
                    if (err.IsNotOk)
                    {
                        return new CyRsltOrErr<CyCoreSightComponent>(err);
                    }

                    // Entries are decoded in host byte order, which differs from the ID bytes
                    // above, where the order is fixed for big-endian hosts.
                    var offsetVal = BitConverter.ToUInt32(tempVal, 0);

                    // 0 indicates that there are no more entries in the rom table
                    if (offsetVal == 0)
                    {
                        break;
                    }

                    // Bit 1 indicates the 32-bit ROM table format
                    if ((offsetVal & 0x2) != 0x2)
                    {
                        // One entry without bit 1 fails the whole read, including entries
                        // collected before it.
                        return new CyRsltOrErr<CyCoreSightComponent>(new CyErr("8-bit ROM table format not supported"));
                    }

                    // All offsets are collected before any recursion, so the table is read
                    // completely before its subcomponents.
                    // Bit 0 indicates that the component is present
                    if ((offsetVal & 0x1) == 0x1)
                    {
                        componentOffsets.Add(offsetVal);
                    }
                }

                foreach (var offsetVal in componentOffsets)
                {
                    // The upper bits of the entry hold the component's offset from the ROM table's base; the lower
                    // 12 bits are flags.
                    var romTableComponentAddress = baseAddress + (offsetVal & 0xFFFFF000u);

                    // The first failing subcomponent ends the walk, and its error is passed
                    // straight up.
                    var endResult = Read(romTableComponentAddress, target, (maxDepth - 1));

                    if (endResult.IsNotOk)
                    {
                        return endResult;
                    }

                    subComponents.Add(endResult.Value);
                }
            }

            return new CyRsltOrErr<CyCoreSightComponent>(new CyCoreSightComponent(baseAddress, pid, cid, subComponents.AsReadOnly()));
        }

        //// <summary>
        //// This dumps the state of the component that was in the CoreSight component to a string.
        //// </summary>
        //// <returns>A string representing the state in the CoreSight component.</returns>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            builder.AppendFormat("CoreSight component 0x{0:X8} (size={1}*4kB)", Base, NumBlocks).AppendLine();
            builder.AppendFormat("PID=0x{0:X16} CID=0x{1:X8} Class={2}", PID, CID, Class).AppendLine();
            builder.AppendFormat("JEP106={0:X2} CONT={1:X} PART={2:X3} REV={3:X} CMOD={4:X} REVAND={5:X}", IDCode, JEP106Cont, PartNumber, Revision, CMOD, REVAND).AppendLine();

            // Entries are printed only for the ROM table CID, so the Base values listed are the
            // addresses of the subcomponents.
            if ((CID == CID_ROM_TABLE))
            {
                foreach (var component in SubComponents)
                {
                    builder.AppendFormat("ROM table entry: 0x{0:X8}", component.Base).AppendLine();
                }
            }

            return builder.ToString();
        }
    }

    public class CyCoreSightSiliconID
    {
        /// <summary>
        /// This CID is stored as the four low bytes in reverse order, unlike CID_ROM_TABLE.
        /// </summary>
        public const uint COMPONENT_ID = 0x0D1005B1u;

        public readonly ulong ID;
        public readonly ushort PartNumber;
        public readonly ushort CustomerID;
        public readonly bool CustomerIDUsed;
        public readonly byte Revision;
        public readonly byte CustomerModified;
        public readonly byte RevAnd;
        public readonly byte Count;

        /// <summary>
        ///  Parse the Silicon ID register from the Peripherial ID of the Silicon ID debug component
        /// </summary>
        /// <param name="peripheralID"></param>
        public CyCoreSightSiliconID(ulong peripheralID)
        {

            ID = peripheralID;
            PartNumber = (ushort)(ID & 0xFFF);
            // This builds an 11-bit value: PID4[3:0] goes into bits 10:7, and PID1/PID2 bits 18:12
            // go into bits 6:0. It expects PID4 at bits 39:32, the layout GetPeriphrialID builds,
            // which differs from the one Read builds.
            CustomerID = (ushort)(((ID >> (32 - 7)) & 0x780) | ((ID >> 12) & 0x7F));
            CustomerIDUsed = ((ID >> 19) & 0x1) != 0;
            Revision = (byte)((ID >> 20) & 0xF);
            CustomerModified = (byte)((ID >> 24) & 0xF);
            RevAnd = (byte)((ID >> 28) & 0xF);
            // PID4 bits 7:4, the log2 of the 4 KB block count.
            Count = (byte)((ID >> 36) & 0xF);
        }

        ///<summary>Calculates the Peripherial ID for an array of this ID's debug component registers (0xFD0 ->
        ///0xFEC).</summary>
        ///<param name="periphData">The array of peripherial ID reads, each element a byte.</param>
        ///<param name="periphID">The generated peripherial ID.</param>
        ///<returns>An error if the wrong number of peripherial ID read elements exists (not 8).</returns>
        public static CyErr GetPeriphrialID(uint[] periphData, out ulong periphID)
        {
            var err = CyErr.Ok;
            periphID = 0;
            // Only an 8-element array is accepted. Otherwise the result stays 0 and an error is
            // returned.
            if (periphData.Length == 8)
            {
                // Combine the 8 bytes
                for (var i = Math.Min(periphData.Length - 1, 7); i >= 0; i--)
                {
                    // Element i is placed at byte i, so element 0 becomes bits 7:0. Values over
                    // 0xFF are not masked and would spill into higher bytes.
                    periphID |= (ulong)periphData[i] << (8 * i);
                }
            }
            else
            {
                err = new CyErr("Peripheral ID requires 8 32bit values, however {0} were supplied", periphData.Length);
            }

            return err;
        }
    }

    public static class CyCoreSightBreakpointUnit
    {
        public const uint COMPONENT_ID = 0x0DE005B1u;

        public const ulong ID = 0x408B00B00;
    }

    public static class CyCoreSightDataWatchpointUnit
    {
        public const uint COMPONENT_ID = 0x0DE005B1u;

        public const ulong ID = 0x40AB00B00;
    }

    public static class CyCoreSightSystemControlSpace
    {
        public const uint COMPONENT_ID = 0x0D1005B1u;
    }

    
    public enum CyCoreSightComponentClass
    {
        GenericVerificationComponent = 0x0,
        RomTable = 0x1,
        DebugComponent = 0x9,
        PeripheralTestBlock = 0xB,
        DataEngineSubSystem = 0xD,
        GenericIpComponent = 0xE,
        PrimeCellPeripheral = 0xF
    }
}
