using System;
using System.Collections.Generic;
using System.Text;

namespace NorleNo.Common.Debugger.GDB.Stub
{
    /// <summary>
    /// One packet of the GDB remote serial protocol: "$" payload "#" two hex digits of the
    /// checksum (sum of the sent payload bytes modulo 256). In the sent payload '$', '#', '}' and
    /// '*' are escaped as '}' followed by the byte XOR 0x20; Payload holds the bytes unescaped.
    /// </summary>
    internal class CyGdbRspPacket
    {
        private const byte START = (byte)'$';
        private const byte END = (byte)'#';
        private const byte ESCAPE = (byte)'}';
        private const byte ESCAPE_XOR = 0x20;

        public static readonly CyGdbRspPacket EMPTY_PACKET = CreateNewPacket(new byte[0]);
        public static readonly CyGdbRspPacket OK_PACKET = CreateNewPacket(Encoding.ASCII.GetBytes("OK"));
        public static readonly CyGdbRspPacket DEFAULT_ERROR_PACKET = CreateNewPacket(Encoding.ASCII.GetBytes("E01"));
        /// <summary>Stop reply for a halt with SIGTRAP.</summary>
        public static readonly CyGdbRspPacket DEFAULT_STOP_PACKET = CreateNewPacket(Encoding.ASCII.GetBytes("S05"));
        /// <summary>Stop reply for a halt caused by an interrupt from GDB (SIGINT).</summary>
        public static readonly CyGdbRspPacket BREAK_STOP_PACKET = CreateNewPacket(Encoding.ASCII.GetBytes("S02"));

        private CyGdbRspPacket(byte[] payload, byte[] fullContents, bool isValid)
        {
            Payload = payload;
            FullContents = fullContents;
            IsValid = isValid;
        }

        /// <summary>The payload, unescaped.</summary>
        public byte[] Payload { get; private set; }

        /// <summary>The packet as sent: "$", escaped payload, "#", checksum.</summary>
        public byte[] FullContents { get; private set; }

        /// <summary>False when the checksum of a received packet does not match.</summary>
        public bool IsValid { get; private set; }

        public static CyGdbRspPacket CreateNewPacket(byte[] payload)
        {
            List<byte> contents = new List<byte>(payload.Length + 4);
            contents.Add(START);
            foreach (byte b in payload)
            {
                if (b == START || b == END || b == ESCAPE || b == (byte)'*')
                {
                    contents.Add(ESCAPE);
                    contents.Add((byte)(b ^ ESCAPE_XOR));
                }
                else
                {
                    contents.Add(b);
                }
            }
            byte sum = Checksum(contents, 1, contents.Count - 1);
            contents.Add(END);
            contents.AddRange(Encoding.ASCII.GetBytes(sum.ToString("x2")));
            return new CyGdbRspPacket(payload, contents.ToArray(), true);
        }

        /// <summary>
        /// Reads a packet received whole (see ValidStructure).
        /// </summary>
        public static CyGdbRspPacket ParseExistingPacket(byte[] raw)
        {
            int end = Array.LastIndexOf(raw, END);
            bool valid = ValidStructure(raw);
            List<byte> payload = new List<byte>(raw.Length);
            int last = valid ? end : raw.Length;
            for (int i = 1; i < last; i++)
            {
                if (raw[i] == ESCAPE && i + 1 < last)
                {
                    payload.Add((byte)(raw[++i] ^ ESCAPE_XOR));
                }
                else
                {
                    payload.Add(raw[i]);
                }
            }
            if (valid)
            {
                byte sum = Checksum(raw, 1, end - 1);
                int given;
                valid = int.TryParse(Encoding.ASCII.GetString(raw, end + 1, 2), System.Globalization.NumberStyles.HexNumber,
                    System.Globalization.CultureInfo.InvariantCulture, out given) && given == sum;
            }
            return new CyGdbRspPacket(payload.ToArray(), (byte[])raw.Clone(), valid);
        }

        /// <summary>
        /// True when buffer holds a whole packet: '$', payload, '#' and two more bytes.
        /// </summary>
        public static bool ValidStructure(byte[] buffer)
        {
            int n = buffer.Length;
            return n >= 4 && buffer[0] == START && buffer[n - 3] == END;
        }

        private static byte Checksum(IList<byte> data, int start, int count)
        {
            int sum = 0;
            for (int i = start; i < start + count; i++)
            {
                sum += data[i];
            }
            return (byte)sum;
        }

        public override string ToString()
        {
            return Encoding.ASCII.GetString(FullContents);
        }
    }
}
