/*
 * Defines the packet and event types used to carry data over several debug and trace links, plus a
 * USB handler that sends raw buffers through a channel. The SWV factory does the most work. It
 * buffers incoming trace bytes and hunts for the sync pattern. Once synced, it tries each packet
 * parser in a fixed order and removes each matched packet's bytes from the front of the buffer.
 * I2C and SWD packets build their wire bytes, including address framing and parity, once in their
 * constructors. The USB handler must connect first so it holds a target before ReadData or
 * WriteData send interrupt packets.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Transport
{
    using NorleNo.Common.Base;

    /// <summary>
    /// Pairs a target with the SWV packets decoded for it; the packet sequence is kept as the
    /// reference passed in, so it is enumerated only when a reader walks it.
    /// </summary>
    public class CySwvEventArgs : EventArgs
    {
        public readonly ICySwvTarget Target;
        public readonly IEnumerable<CySwvPacket> Packets;

        public CySwvEventArgs(ICySwvTarget target, IEnumerable<CySwvPacket> packets)
        {
            Target = target;
            Packets = packets;
        }
    }

    /// <summary>
    /// Progress report carried to listeners; none of the values are range checked, so Progress and
    /// DeltaProgress are whatever the sender supplies.
    /// </summary>
    public class CyProgramStatusEventArgs : EventArgs
    {
        public readonly string Status;
        public readonly int Progress;
        public readonly int DeltaProgress;
        public readonly bool ShowInLog;

        public CyProgramStatusEventArgs(
            string status,
            int progress,
            int deltaProgress,
            bool showInLog
        )
        {
            Status = status;
            Progress = progress;
            DeltaProgress = deltaProgress;
            ShowInLog = showInLog;
        }
    }

}

namespace NorleNo.Common.Transport.DataTransfer
{
    using NorleNo.Common.Transport.GUI;
    using CyErr = NorleNo.Common.Base.CyErr;

    /// <summary>
    /// ChannelConnect picks a target from the channel and acquires it. ReadData and WriteData then
    /// each send exactly one interrupt packet to that target, so both rely on m_target having been
    /// set by a successful connect. The property and parameter members are fixed no-ops that always
    /// report success or empty values.
    /// </summary>
    public class CyUsbTransportHandler : IBrinoVexHandler
    {
        /// <summary>
        /// Reported through MaxTransferSize; this handler does not split buffers itself, so each
        /// read or write becomes a single packet whatever its size.
        /// </summary>
        private const int MAX_TRANSFER_SIZE = 64;

        private ICyUsbChannel m_channel;
        /// <summary>
        /// Set only in ChannelConnect and stays null until a target is found; ChannelDisconnect
        /// skips the unacquire while it is null.
        /// </summary>
        private ICyUsbTarget m_target;

        public CyUsbTransportHandler(ICyUsbChannel channel)
        {
            m_channel = channel;
        }

        public BrinoVexOptions Options
        {
            get { return null; }
        }

        public int MaxTransferSize
        {
            get { return MAX_TRANSFER_SIZE; }
        }

        public int MemoryOffsetSize
        {
            get { return 0; }
        }

        public string SummaryInfo
        {
            get { return string.Empty; }
        }

        public CyErr ApplyProperties()
        {
            return CyErr.Ok;
        }

        public CyErr ChannelConnect()
        {
            // Only the first enumerated target is used. An empty target list returns an error and
            // leaves m_target as it was.
            IEnumerator<IBrinoVexTarget> targets = m_channel.Targets.GetEnumerator();
            if (!targets.MoveNext())
            {
                return new CyErr("No USB target");
            }
            // A direct cast, so a target that is not an ICyUsbTarget throws InvalidCastException
            // here instead of returning a CyErr; the acquire result becomes this method's result.
            m_target = (ICyUsbTarget)targets.Current;
            return m_channel.Acquire((ICyUsableTarget)m_target);
        }

        public CyErr ChannelDisconnect()
        {
            CyErr err = CyErr.Ok;
            if (m_target != null)
            {
                // m_target keeps its value after this call, so a later connect replaces it and a
                // repeated disconnect passes the same target again.
                err = m_channel.Unacquire((ICyUsableTarget)m_target);
            }
            return err;
        }

        public CyErr ReadData(int addr, int size, ref byte[] result)
        {
            // A read packet allocates a zero-filled buffer of size bytes for the channel to fill;
            // addr does not go into the packet.
            CyUsbPacket packet = new CyUsbPacket(CyUsbPipe.INTERRUPT, size);
            CyErr err = m_channel.SendPacket(m_target, new CyUsbPacket[] { packet });
            // The copy runs even when err is not Ok, so result then receives whatever packet.Data
            // holds; result must have room for size bytes or Array.Copy throws.
            Array.Copy(packet.Data, 0, result, 0, size);
            return err;
        }

        public CyErr SetParameter(string protocol, string setting, string value)
        {
            return CyErr.Ok;
        }

        public CyErr WriteData(int addr, byte[] data)
        {
            // The write packet keeps a reference to the caller's array, so data should not be
            // changed until SendPacket returns.
            CyUsbPacket packet = new CyUsbPacket(CyUsbPipe.INTERRUPT, data);
            CyErr err = m_channel.SendPacket(m_target, new CyUsbPacket[] { packet });
            return err;
        }
    }
}

namespace NorleNo.Common.Transport
{
    using NorleNo.Common.Base;

    /// <summary>
    /// Frames an I2C transfer. A 7-bit address becomes one byte, the address shifted left with the
    /// R/W bit at bit 0; for example read from 0x50 gives 0xA1. Addresses above 127 use two bytes:
    /// 0xF0 with address bits 9-8 in bits 2-1 and R/W, then the low 8 bits. For example 0x2A5 gives
    /// 0xF4, 0xA5. A non-empty PostRestartData adds a second phase after a repeated start.
    /// </summary>
    public class CyI2cPacket
    {
        public const int MAX_7BIT_ADDR = 127;
        public const int MAX_10BIT_ADDR = 1023;

        public readonly bool Read;
        public readonly int Address;
        /// <summary>
        /// When non-empty, the first phase is always framed as a write, even if Read is true, and
        /// the read bit moves to the second phase's header.
        /// </summary>
        public readonly byte[] PostRestartData;

        /// <summary>
        /// Passes an empty post-restart array rather than null, because CreatePacketData reads its
        /// Length.
        /// </summary>
        public CyI2cPacket(int address, bool read, byte[] data)
            : this(address, read, data, new byte[0])
        {
        }

        public CyI2cPacket(int address, bool read, byte[] data, byte[] postRestartData)
        {
            Read = read;
            Address = address;
            Data = data;
            PostRestartData = postRestartData;
            // Packet bytes are built once here; Data has a public setter, but assigning it later
            // does not rebuild PacketData.
            CreatePacketData();
        }

        public byte[] Data { get; set; }
        public bool Ack { get; set; }
        public byte[] Result { get; set; }
        public byte[] PacketData { get; private set; }
        public byte[] PostRestartPacketData { get; private set; }

        private void CreatePacketData()
        {
            int offset;
            if (Address > MAX_7BIT_ADDR)
            {
                PacketData = new byte[Data.Length + 2];
                // The read bit is set only for a plain read; a read with a second phase first
                // writes Data and reads in the second phase.
                PacketData[0] = CreateUpper10BitAddr(Read && PostRestartData.Length == 0);
                PacketData[1] = (byte)(Address & 0xFF);
                offset = 2;
            }
            else
            {
                PacketData = new byte[Data.Length + 1];
                PacketData[0] = (byte)((Address << 1) | (Read && PostRestartData.Length == 0 ? 1 : 0));
                offset = 1;
            }
            Array.Copy(Data, 0, PacketData, offset, Data.Length);

            // Second phase after the repeated start. Its header depends on direction and address
            // width, and it is followed by the PostRestartData bytes.
            if (PostRestartData.Length > 0)
            {
                if (Read)
                {
                    PostRestartPacketData = new byte[PostRestartData.Length + 1];
                    // For a read, a 10-bit address resends only the first header byte with the
                    // read bit set, without the low address byte. A 7-bit address resends the full
                    // address byte, for example 0xA1 for 0x50.
                    PostRestartPacketData[0] = Address > MAX_7BIT_ADDR
                        ? CreateUpper10BitAddr(true)
                        : (byte)((Address << 1) | 1);
                    offset = 1;
                }
                else if (Address > MAX_7BIT_ADDR)
                {
                    // A 10-bit write in the second phase repeats both address bytes with the R/W
                    // bit clear.
                    PostRestartPacketData = new byte[PostRestartData.Length + 2];
                    PostRestartPacketData[0] = CreateUpper10BitAddr(false);
                    PostRestartPacketData[1] = (byte)(Address & 0xFF);
                    offset = 2;
                }
                else
                {
                    PostRestartPacketData = new byte[PostRestartData.Length + 1];
                    PostRestartPacketData[0] = (byte)(Address << 1);
                    offset = 1;
                }
                Array.Copy(PostRestartData, 0, PostRestartPacketData, offset, PostRestartData.Length);
                return;
            }
            // Set to an empty array rather than null when there is no second phase, so callers can
            // always check Length.
            PostRestartPacketData = new byte[0];
        }

        private byte CreateUpper10BitAddr(bool read)
        {
            // (Address >> 7) & 0x06 moves address bits 9 and 8 into bits 2 and 1; higher address
            // bits are masked off. For example 0x3FF gives 0xF6 for a write.
            return (byte)(0xF0 | ((Address >> 7) & 0x06) | (read ? 1 : 0));
        }
    }
    
    public class CyIsspPacket
    {
        public CyIsspPacket()
        {
        }
    }
    
    /// <summary>
    /// A JTAG shift. Data holds the bits to clock in for State. FirstValidResultBit and
    /// ValidResultBits select which captured bits of Result count.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Data.Length={Data.Length} {FirstValidResultBit} {ValidResultBits}")]
    public class CyJtagPacket
    {
        private const int BITS_PER_BYTE = 8;

        public readonly CyJtagState State;
        public readonly uint FirstValidResultBit;
        public readonly uint ValidResultBits;
        public readonly bool PerformRead;

        public CyJtagPacket(CyJtagState state, uint firstValid, uint validCount, bool[] data)
        {
            State = state;
            Data = data;
            FirstValidResultBit = firstValid;
            ValidResultBits = validCount;
            // A count of zero marks a write-only shift, so no result needs to be read back.
            PerformRead = validCount != 0;
        }

        public bool[] Data { get; protected set; }
        public bool[] Result { get; set; }
    }
    
    public class CySpiPacket
    {
        public const int SS_SELECT = 10;

        /// <summary>
        /// Both buffers start zero-filled and the same length; the setters allow either to be
        /// replaced later with arrays of any size.
        /// </summary>
        public CySpiPacket(int Size)
        {
            DataIn = new byte[Size];
            DataOut = new byte[Size];
        }

        public byte[] DataIn { get; set; }
        public byte[] DataOut { get; set; }
    }
    
    /// <summary>
    /// Holds one SWD transfer. The constructor builds the request header and computes the data
    /// parity. Ack is filled in after the transfer and decoded by Error. The byte[]-only
    /// constructor marks a packet as malformed, with no header.
    /// </summary>
    public class CySwdPacket
    {
        public const byte APACC_DATA_REG = 3;
        public const byte APACC_ADDR_REG = 1;
        public const byte DPACC_SWDID_REG = 0;
        public const int SWD_DATA_SIZE = 4;
        public const byte ACK_OK = 1;
        public const byte ACK_WAIT = 2;
        public const byte ACK_FAULT = 4;
        public const byte ACK_PERR = 8;
        public const byte ACK_MASK = 7;
        public const byte ACK_NONE = 0;

        /// <summary>
        /// A public mutable field; it is null for malformed packets, which ToString allows for.
        /// </summary>
        public CySwdHeader Header;
        public readonly bool Malformed;
        public readonly bool Parity;
        /// <summary>
        /// For reads, which part of Data holds valid result bytes; CreateWrite sets both to zero.
        /// </summary>
        public readonly uint FirstValidByte;
        public readonly uint ValidBytes;

        public CySwdPacket(bool apndp, bool read, byte addr, byte[] data, uint firstValidByte, uint validBytes)
        {
            Header = new CySwdHeader(apndp, read, addr);
            Data = data;
            Parity = false;
            FirstValidByte = firstValidByte;
            ValidBytes = validBytes;
            Malformed = false;

            // XOR of all bytes keeps the parity of every bit position. The loop then clears the
            // lowest set bit each pass and toggles Parity, so Parity ends true when the total
            // count of set bits is odd. For example {0x01, 0x03} XORs to 0x02, one pass, Parity
            // true.
            byte parityBits = 0;
            foreach (byte value in data)
            {
                parityBits ^= value;
            }
            for (; parityBits > 0; parityBits &= (byte)(parityBits - 1))
            {
                Parity = !Parity;
            }
        }

        /// <summary>
        /// Parity, FirstValidByte and ValidBytes keep their defaults of false and zero here.
        /// </summary>
        public CySwdPacket(byte[] data)
        {
            Header = null;
            Data = data;
            Malformed = true;
        }

        public static CySwdPacket CreateRead(bool apndp, byte regAddr, byte[] data, uint offsetInPkt, uint lengthInPkt)
        {
            return new CySwdPacket(apndp, true, regAddr, data, offsetInPkt, lengthInPkt);
        }

        public static CySwdPacket CreateWrite(bool apndp, byte regAddr, byte[] data)
        {
            return new CySwdPacket(apndp, false, regAddr, data, 0, 0);
        }

        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // When Header is null, both placeholders format as empty text, giving "Header=0x ()".
            builder.AppendFormat("Header=0x{0:X2} ({1}) Data={{", Header != null ? Header.Data : null, Header);
            if (Data != null)
            {
                for (int index = 0; index < Data.Length; index++)
                {
                    if (index != 0)
                    {
                        builder.Append(", ");
                    }
                    builder.AppendFormat("0x{0:X2}", Data[index]);
                }
            }
            builder.Append('}');
            return builder.ToString();
        }

        public byte[] Data { get; set; }
        public byte Ack { get; set; }

        /// <summary>
        /// Decodes the low nibble of Ack. Only the value 1 on its own is success, and any
        /// upper-nibble bits are ignored, so 0x11 is Ok. Zero reports NACK. Any other value lists
        /// its set flags: 0x06 gives "SWD error WAIT|FAULT", and 0x03 gives "OK|WAIT", which is
        /// still an error.
        /// </summary>
        public CyErr Error
        {
            get
            {
                if ((Ack & 0x0F) == ACK_OK)
                {
                    return CyErr.Ok;
                }

                string ackText = "";
                if ((Ack & 0x0F) == ACK_NONE)
                {
                    ackText = "NACK";
                }
                else
                {
                    if ((Ack & ACK_OK) != 0)
                    {
                        ackText += "OK|";
                    }
                    if ((Ack & ACK_WAIT) != 0)
                    {
                        ackText += "WAIT|";
                    }
                    if ((Ack & ACK_FAULT) != 0)
                    {
                        ackText += "FAULT|";
                    }
                    if ((Ack & ACK_PERR) != 0)
                    {
                        ackText += "PERR|";
                    }
                }
                // TrimEnd drops the separator left after the last flag name.
                return new CyErr("SWD error {0}", new object[] { ackText.TrimEnd('|') });
            }
        }

        /// <summary>
        /// Returns the error of the first failing packet in sequence order and stops there; an
        /// empty sequence yields Ok.
        /// </summary>
        public static CyErr CheckError(IEnumerable<CySwdPacket> packets)
        {
            foreach (CySwdPacket packet in packets)
            {
                CyErr err = packet.Error;
                if (err.IsNotOk)
                {
                    return err;
                }
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Builds the SWD request byte. BASE_HEADER sets bits 0 and 7, APnDP goes to bit 1, RnW to
        /// bit 2, the address to bits 3-4 and parity to bit 5. For example an AP read of register 3
        /// gives 0x81|0x02|0x04|0x18 = 0x9F, with parity 0.
        /// </summary>
        public sealed class CySwdHeader
        {
            private const int APNDP = 1;
            private const int RNW = 2;
            private const int ADDR = 3;
            private const int PARITY = 5;
            private const byte BASE_HEADER = 129;

            public CySwdHeader(bool apndp, bool read, byte addr)
            {
                // addr 1 or 2 has one set bit and addr 3 has two, so this term is the parity of
                // the address bits; it holds only for addr values 0 to 3.
                bool parity = apndp ^ read ^ (addr > 0 && addr < 3);
                Data = BASE_HEADER;
                Data |= (byte)(apndp ? 1 << APNDP : 0);
                Data |= (byte)(read ? 1 << RNW : 0);
                // No masking: an addr above 3 would spill into the parity bit and bit 7.
                Data |= (byte)(addr << ADDR);
                Data |= (byte)(parity ? 1 << PARITY : 0);
            }

            public byte Data { get; private set; }

            public bool Apndp
            {
                get { return ((Data >> APNDP) & 1) != 0; }
            }

            public bool Read
            {
                get { return ((Data >> RNW) & 1) != 0; }
            }

            public byte Addr
            {
                get { return (byte)((Data >> ADDR) & 3); }
            }

            public override string ToString()
            {
                return string.Format("{0} {1} {2}", Apndp ? "AP" : "DP", Read ? "r" : "w", Addr);
            }
        }
    }
    
    /// <summary>
    /// Parses a byte stream into SWV packets. Bytes and the sync state carry over between AddData
    /// calls, so a packet split across calls completes on a later call.
    /// </summary>
    public class CySwvPacketFactory
    {
        private CyVector<byte> m_data;
        private bool m_hasSynced;

        public CySwvPacketFactory()
        {
            m_data = new CyVector<byte>();
        }

        public IEnumerable<CySwvPacket> AddData(IEnumerable<byte> data)
        {
            m_data.AddRange(data);
            CyLinkedList<CySwvPacket> packets = new CyLinkedList<CySwvPacket>();
            CySwvPacket packet = null;
            do
            {
                packet = null;
                // Hunts for sync by testing the pattern at the front and discarding one byte per
                // miss. A match leaves packet set, so the parsers below are skipped and the sync
                // packet itself is emitted.
                while (!m_hasSynced && m_data.Count >= CySwvSynchronizationPacket.Instance.Data.Length)
                {
                    CySwvSynchronizationPacket.TryParse(m_data, out packet);
                    if (packet != null)
                    {
                        m_hasSynced = true;
                    }
                    else
                    {
                        m_data.RemoveAt(0);
                    }
                }
                // Too few bytes to confirm sync: the buffer is kept and the packets found so far
                // are returned.
                if (!m_hasSynced)
                {
                    break;
                }

                // Order matters. Sync bytes and the overflow byte 0x70 both have a zero low nibble
                // and would also match the time stamp header, and the data parser only checks the
                // size bits, so it catches what is left.
                if (packet == null)
                {
                    CySwvSynchronizationPacket.TryParse(m_data, out packet);
                }
                if (packet == null)
                {
                    CySwvOverflowPacket.TryParse(m_data, out packet);
                }
                if (packet == null)
                {
                    CySwvReservedPacket.TryParse(m_data, out packet);
                }
                if (packet == null)
                {
                    CySwvTimeStampPacket.TryParse(m_data, out packet);
                }
                if (packet == null)
                {
                    CySwvDataPacket.TryParse(m_data, out packet);
                }

                if (packet != null)
                {
                    m_data.RemoveRange(0, packet.Data.Length);
                    packets.AddLast(packet);
                }
                else if (m_data.Count > CySwvSynchronizationPacket.Instance.Data.Length)
                {
                    m_hasSynced = false;
                    m_data.RemoveAt(0);
                }
            } while (packet != null && m_data.Count >= 0);
            return packets;
        }

        /// <summary>
        /// Forces a new hunt on the next AddData; buffered bytes are kept and searched from the
        /// front.
        /// </summary>
        public void ReSync()
        {
            m_hasSynced = false;
        }
    }
    
    [System.Diagnostics.DebuggerDisplay("{Type}")]
    public abstract class CySwvPacket
    {
        /// <summary>
        /// Bit 7 of each byte of a variable-length packet; when set, another byte follows.
        /// </summary>
        protected const byte CONTINUATION_MASK = 128;
        protected const byte CONTINUATION = 128;
        protected const int NIBBLE_SIZE = 4;

        /// <summary>
        /// The raw packet bytes, header included; the factory removes this many bytes from its
        /// buffer after a match.
        /// </summary>
        public readonly byte[] Data;
        public readonly CySwvPacketType Type;

        internal CySwvPacket(byte[] data, CySwvPacketType type)
        {
            Data = data;
            Type = type;
        }

        public enum CySwvPacketType : int
        {
            SYNCHRONIZATION = 0,
            OVERFLOW = 1,
            TIME_STAMP = 2,
            ERROR_UNDEFINED = 3,
            SWIT = 4,
        }
    }

    /// <summary>
    /// A shared single instance whose pattern is five zero bytes followed by 0x80. TryParse matches
    /// only when the buffer starts with that exact sequence.
    /// </summary>
    public class CySwvSynchronizationPacket : CySwvPacket
    {
        private CySwvSynchronizationPacket()
            : base(new byte[] { 0, 0, 0, 0, 0, 128 }, CySwvPacketType.SYNCHRONIZATION)
        {
        }

        public static bool TryParse(CyVector<byte> data, out CySwvPacket packet)
        {
            bool match = data.Count >= Instance.Data.Length;
            for (int index = 0; match && index < Instance.Data.Length; index++)
            {
                match = data[index] == Instance.Data[index];
            }
            packet = match ? Instance : null;
            return match;
        }

        public override string ToString()
        {
            return "Sync";
        }

        public static readonly CySwvSynchronizationPacket Instance = new CySwvSynchronizationPacket();
    }
    
    /// <summary>
    /// A one-byte packet, 0x70, shared as a single instance.
    /// </summary>
    public class CySwvOverflowPacket : CySwvPacket
    {
        private CySwvOverflowPacket()
            : base(new byte[] { 112 }, CySwvPacketType.OVERFLOW)
        {
        }

        public static bool TryParse(CyVector<byte> data, out CySwvPacket packet)
        {
            bool match = data.Count >= Instance.Data.Length && data[0] == Instance.Data[0];
            packet = match ? Instance : null;
            return match;
        }

        public override string ToString()
        {
            return "Overflow";
        }

        public static readonly CySwvOverflowPacket Instance = new CySwvOverflowPacket();
    }
    
    public class CySwvTimeStampPacket : CySwvPacket
    {
        private const byte CONTROL_MASK = 112;
        private const byte HEADER_MASK = 15;
        private const byte HEADER = 0;

        public readonly byte[] Value;
        public readonly CyTCControl Control;
        public readonly uint TimeStamp;

        public static bool TryParse(CyVector<byte> data, out CySwvPacket packet)
        {
            byte[] packetData = null;
            // The header needs a zero low nibble. The packet ends at the first byte with its
            // continuation bit clear, within the first five bytes. If five bytes all continue, or
            // the buffer runs out first, it returns null and the factory waits or resyncs.
            if (data.Count > 0 && (data[0] & HEADER_MASK) == HEADER)
            {
                for (int index = 0; packetData == null && index < 5 && index < data.Count; index++)
                {
                    if ((data[index] & CONTINUATION_MASK) == 0)
                    {
                        packetData = data.GetRange(0, index + 1).ToArray();
                    }
                }
            }
            packet = packetData == null ? null : new CySwvTimeStampPacket(packetData);
            return packet != null;
        }

        public CySwvTimeStampPacket(byte[] data)
            : base(data, CySwvPacketType.TIME_STAMP)
        {
            Value = new byte[data.Length - 1];
            Array.Copy(data, 1, Value, 0, Value.Length);

            // Bits 6-4 of the header select the control kind; the same bits also form the low
            // three bits of TimeStamp.
            byte control = (byte)((data[0] & CONTROL_MASK) >> NIBBLE_SIZE);
            // With the continuation bit set, control values 4 to 7 map to the four delayed and
            // synchronous kinds and any other value is undefined. A single-byte header maps 0 to
            // undefined, 7 to overflow and the rest to synchronous.
            if ((data[0] & CONTINUATION_MASK) == CONTINUATION)
            {
                switch (control)
                {
                    case 4:
                        Control = CyTCControl.ITM_SYNCHRONOUS;
                        break;
                    case 5:
                        Control = CyTCControl.ITM_DELAYED;
                        break;
                    case 6:
                        Control = CyTCControl.PACKET_DELAYED;
                        break;
                    case 7:
                        Control = CyTCControl.PACKET_TC_DELAYED;
                        break;
                    default:
                        Control = CyTCControl.ERROR_UNDEFINED;
                        break;
                }
            }
            else
            {
                switch (control)
                {
                    case 0:
                        Control = CyTCControl.ERROR_UNDEFINED;
                        break;
                    case 7:
                        Control = CyTCControl.ITM_OVERFLOW;
                        break;
                    default:
                        Control = CyTCControl.ITM_SYNCHRONOUS;
                        break;
                }
            }

            // Each following byte adds its 7 low bits above those already placed, starting at bit
            // 3. For example {0xC0, 0x05} gives control 4, ITM_SYNCHRONOUS, and TimeStamp 4 | (5
            // << 3) = 44. Five bytes fill at most 31 bits.
            int shift = 3;
            TimeStamp = (uint)((data[0] >> NIBBLE_SIZE) & 7);
            for (int index = 1; index < data.Length; index++)
            {
                TimeStamp |= (data[index] & 0x7Fu) << shift;
                shift += 7;
            }
        }

        public override string ToString()
        {
            return string.Format("Time Stamp: {0} {1}", Control.ToString(), TimeStamp.ToString());
        }

        public enum CyTCControl : int
        {
            ERROR_UNDEFINED = 0,
            ITM_SYNCHRONOUS = 1,
            ITM_OVERFLOW = 2,
            ITM_DELAYED = 3,
            PACKET_DELAYED = 4,
            PACKET_TC_DELAYED = 5,
        }
    }
    
    public class CySwvReservedPacket : CySwvPacket
    {
        private const byte HEADER_MASK = 7;
        private const byte HEADER = 4;

        public readonly byte[] Value;

        public static bool TryParse(CyVector<byte> data, out CySwvPacket packet)
        {
            byte[] packetData = null;
            // Matches a header whose low three bits are 100. Length follows the same continuation
            // rule as time stamps, at most five bytes.
            if (data.Count > 0 && (data[0] & HEADER_MASK) == HEADER)
            {
                for (int index = 0; packetData == null && index < 5 && index < data.Count; index++)
                {
                    if ((data[index] & CONTINUATION_MASK) == 0)
                    {
                        packetData = data.GetRange(0, index + 1).ToArray();
                    }
                }
            }
            packet = packetData == null ? null : new CySwvReservedPacket(packetData);
            return packet != null;
        }

        public CySwvReservedPacket(byte[] data)
            : base(data, CySwvPacketType.ERROR_UNDEFINED)
        {
            Value = new byte[data.Length - 1];
            Array.Copy(data, 1, Value, 0, Value.Length);
        }

        public override string ToString()
        {
            return "Reserved";
        }
    }

    public class CySwvDataPacket : CySwvPacket
    {
        private const byte HEADER_MASK = 4;
        private const byte HEADER = 4;
        private const byte ADDRESS_MASK = 248;
        private const byte SIZE_MASK = 3;

        public readonly byte[] Value;
        public readonly byte Address;

        /// <summary>
        /// The low two header bits give the payload size: 1, 2 or 3 mean 1, 2 or 4 bytes, so 2, 3
        /// or 5 in total. A zero size never matches, and a packet not yet fully buffered returns
        /// null.
        /// </summary>
        public static bool TryParse(CyVector<byte> data, out CySwvPacket packet)
        {
            byte[] packetData = null;
            if (data.Count > 0 && (data[0] & SIZE_MASK) > 0)
            {
                int length = 0;
                switch (data[0] & SIZE_MASK)
                {
                    case 1:
                        length = 2;
                        break;
                    case 2:
                        length = 3;
                        break;
                    case 3:
                        length = 5;
                        break;
                }
                if (length > 0 && data.Count >= length)
                {
                    packetData = data.GetRange(0, length).ToArray();
                }
            }
            packet = packetData == null ? null : new CySwvDataPacket(packetData);
            return packet != null;
        }

        public CySwvDataPacket(byte[] data)
            : base(data, CySwvPacketType.SWIT)
        {
            // The upper five header bits are kept in place, not shifted down, so Address is a
            // multiple of 8; header 0x09 gives a 2-byte packet with Address 0x08.
            Address = (byte)(data[0] & ADDRESS_MASK);
            Value = new byte[data.Length - 1];
            Array.Copy(data, 1, Value, 0, Value.Length);
        }

        public override string ToString()
        {
            // Payload bytes are decoded as ASCII text, so a numeric payload shows as characters.
            return "Data: " + System.Text.Encoding.ASCII.GetString(Value);
        }
    }
    
    /// <summary>
    /// The length constructor makes a read with a zero-filled buffer for the channel to fill. The
    /// array constructor makes a write that uses the caller's array itself.
    /// </summary>
    public class CyUsbPacket
    {
        public readonly bool Read;
        public readonly CyUsbPipe Pipe;

        public CyUsbPacket(CyUsbPipe pipe, int length)
        {
            Pipe = pipe;
            Read = true;
            Data = new byte[length];
        }

        public CyUsbPacket(CyUsbPipe pipe, byte[] data)
        {
            Pipe = pipe;
            Data = data;
            Read = false;
        }

        public byte[] Data { get; set; }
    }
    
    public abstract class CyPropertyGroup
    {
        protected string m_name;

        protected CyPropertyGroup(string name)
        {
            m_name = name;
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// The set of string choices a property in this group may take.
        /// </summary>
        public abstract string[] Values { get; }
    }

    public class CyBooleanPropertyGroup : CyPropertyGroup
    {
        /// <summary>
        /// One static array returned to every boolean group, so changing an element affects all of
        /// them.
        /// </summary>
        private static readonly string[] m_values = new string[] { "False", "True" };

        public CyBooleanPropertyGroup(string name)
            : base(name)
        {
        }

        public override string[] Values
        {
            get { return m_values; }
        }
    }

    public class CyListPropertyGroup : CyPropertyGroup
    {
        private string[] m_values;

        public CyListPropertyGroup(string name, string[] values)
            : base(name)
        {
            // Keeps the caller's array reference; later changes to that array show through Values.
            m_values = values;
        }

        public override string[] Values
        {
            get { return m_values; }
        }
    }
    
    /// <summary>
    /// Key and mode-address settings used to acquire a port. Each named instance is a shared static
    /// object, and its public readonly fields still expose mutable arrays.
    /// </summary>
    public class CyPortAcquireData
    {
        public readonly byte[] AcquireKey;
        public readonly uint ModeAddr;
        public readonly byte[] ModeKey;

        private CyPortAcquireData(byte[] acquireKey, uint modeAddr, byte[] modeKey)
        {
            AcquireKey = acquireKey;
            ModeAddr = modeAddr;
            ModeKey = modeKey;
        }

        public static readonly CyPortAcquireData PRIVONO3_DEBUG = new CyPortAcquireData(
            new byte[] { 0x00, 0x00, 0x00, 0x00 }, 0x50210u, new byte[] { 0x00, 0x00, 0x00, 0x00 });
        public static readonly CyPortAcquireData PRIVONO5_ES2 = new CyPortAcquireData(
            new byte[] { 0x00, 0x00, 0x00, 0x00 }, 0x50210u, new byte[] { 0x00, 0x00, 0x00, 0x00 });
        public static readonly CyPortAcquireData PRIVONO3_TEST = new CyPortAcquireData(
            new byte[] { 0x00, 0x00, 0x00, 0x00 }, 0x50210u, new byte[] { 0x00, 0x00, 0x00, 0x00 });
        
        // No port acquiring
        public static readonly CyPortAcquireData NONE = new CyPortAcquireData(new byte[0], 0u, new byte[0]);
    }

    // Misc bluetooth
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Design",
        "CA1028:EnumStorageShouldBeInt32"
    )]
    [Flags]
    public enum CyBleGapRolls : byte
    {
        /// <summary>
        /// A Flags enum, so roles combine with bitwise OR; for example central plus observer is
        /// 0x05, and no roles at all equals NONE.
        /// </summary>
        NONE = 0x00,
        GAP_CENTRAL = 0x01,
        GAP_PERIPHERAL = 0x02,
        GAP_OBSERVER = 0x04,
        GAP_BROADCASTER = 0x08,
    }

    public enum CyBleCommandCategory : int
    {
        GAP = 0x00,
        GATT = 0x01,
        GENERAL = 0x02,
        L2CAP = 0x03,
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Design",
        "CA1028:EnumStorageShouldBeInt32"
    )]
    public enum CyBleDeviceId : uint
    {
        UNKNOWN = 0x0000,
        BLE_DONGLE_V1 = 0x0001,
        BLE_DONGLE_V2 = 0x0002,
    }
}
