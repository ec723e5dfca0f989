/*
 * Models one SWD transfer as a header byte, a data payload and the payload's parity. When no
 * header applies, it holds raw data flagged Malformed instead. ICySwdChannel.SendPacket takes a
 * sequence of these; Ack and Data stay settable after construction.
 */
using System.Diagnostics;

namespace NorleNo.Common.Debugger.Transport
{
    public class CySwdPacket
    {
        public CySwdPacket(bool apndp, bool read, byte addr, byte[] data, uint firstValidByte, uint validBytes)
        {
            Header = new CySwdHeader(apndp, read, addr);
            Data = data;

            Parity = false;
            FirstValidByte = firstValidByte;
            ValidBytes = validBytes;
            Malformed = false;

            // Parity of every data bit: XOR folds the bytes into one, whose set-bit count decides
            // it. For example {0x03, 0x01} gives 0x02, one bit, so Parity is true, and empty data
            // gives false.
            byte value = 0;
            foreach(var b in data)
            {
                value ^= b;
            }

            // Calculate the parity - Note: Kernighan's bit-count algorithm, but instead of storing the count we are just toggling parity
            for(; value > 0; value &= (byte)(value - 1))
            {
                Parity = !Parity;
            }
        }

        /// <summary>
        /// Raw-data form: no header, with Parity false and the valid-byte range zero by default.
        /// </summary>
        public CySwdPacket(byte[] data)
        {
            Header = null;
            Data = data;
            Malformed = true;
        }

        [DebuggerDisplay("Data={Data}")]
        public class CySwdHeader
        {
            /// <summary>
            /// Bits 7 and 0 set (0x81); the fields fill bits 1 to 5.
            /// </summary>
            private const byte BASE_HEADER = (1 << 7) | 1;
            private const int APNDP = 1;
            private const int RNW = 2;
            private const int ADDR = 3;
            private const int PARITY = 5;

            public CySwdHeader(bool apndp, bool read, byte addr)
            {
                // addr 1 or 2 has one set bit out of two, so this is the parity of apndp, read and
                // addr for addr 0 to 3. For example true, true, 3 gives parity false and Data
                // 0x9F.
                bool parity = (apndp ^ read ^ (addr > 0 && addr < 3));

                Data = BASE_HEADER;
                Data |= (byte)(apndp ? (1 << APNDP) : 0);
                Data |= (byte)(read ? (1 << RNW) : 0);
                Data |= (byte)(addr << ADDR);
                Data |= (byte)(parity ? (1 << PARITY) : 0);

                Apndp = apndp;
                Read = read;
                Addr = addr;
            }

            public readonly bool Apndp;
            public readonly bool Read;
            public readonly byte Addr;
            public byte Data { get; private set;}
        }

        public CySwdHeader Header;
        public readonly bool Malformed;
        public readonly bool Parity;
        public readonly uint FirstValidByte;
        public readonly uint ValidBytes;

        public const byte ACK_OK = 0x1;
        public const byte ACK_WAIT = 0x2;
        public const byte ACK_MASK = 0x7;
        public const byte ACK_NONE = 0x0;

        public const byte APACC_DATA_REG = 3;
        public const byte APACC_ADDR_REG = 1;
        public const byte DPACC_SWDID_REG = 0;

        public const int SWD_DATA_SIZE = 4;

        public byte Ack { get; set; }
        public byte[] Data { get; set; }
    }
}
