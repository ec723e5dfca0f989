/*
 * Base type for decoded SWV packets. Each keeps its raw bytes and a packet type. Subclasses in the
 * same assembly provide the protocol-specific decoding.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Debugger.Transport
{
    [DebuggerDisplay("{Type}")]
    public abstract class CySwvPacket
    {
        public enum CySwvPacketType
        {
            SYNCHRONIZATION,
            OVERFLOW,
            TIME_STAMP,
            RESERVED,
            SWIT,
        }

        /// <summary>
        /// Masking a byte with CONTINUATION_MASK and comparing the result to CONTINUATION tests its
        /// top bit.
        /// </summary>
        protected const byte CONTINUATION_MASK = 0x80;
        protected const byte CONTINUATION = 0x80;
        protected const int NIBBLE_SIZE = 4;

        public readonly byte[] Data;
        public readonly CySwvPacketType Type;

        internal CySwvPacket(byte[] data, CySwvPacketType type)
        {
            Data = data;
            Type = type;
        }
    }
}
