/*
 * Frames BLE packets as byte arrays: a two-byte header that tells commands from events, a two-byte
 * length and an opcode, then each parameter's bytes in array order. Commands put the opcode before
 * the length and count only parameter bytes; events put it after and count the opcode too.
 * CyBleCommandPacket adds a millisecond timeout and a settable Responses list. CyBleEventPacket
 * supplies a Parse helper that checks header, length and opcode inside a stream transaction before
 * passing the rest to a per-event reader.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacket : EventArgs
    {
        /// <summary>
        /// The header, opcode and length bytes of a command, i.e. a command with no parameters;
        /// GetBytes subtracts it to get a command's length field.
        /// </summary>
        protected internal const int MIN_PACKET_SIZE = 6;

        public const ushort GALDENIA_EVENT_HEADER = 0xA7BD;
        public const ushort GALDENIA_COMMAND_HEADER = 0x5943;

        public readonly ushort GaldeniaHeader;
        public readonly CyBleCommandCategory Category;
        public readonly ushort OpCode;
        public readonly ICyBlePacketParam[] Params;

        /// <summary>
        /// Calls with no trailing parameters receive an empty array through params; GetBytes
        /// iterates Params, so an explicit null array would fail there.
        /// </summary>
        public CyBlePacket(bool isCommand, CyBleCommandCategory category, ushort opCode, params ICyBlePacketParam[] parameters)
        {
            GaldeniaHeader = (isCommand) ? GALDENIA_COMMAND_HEADER : GALDENIA_EVENT_HEADER;
            Category = category;
            OpCode = opCode;
            Params = parameters;
        }

        public bool IsCommand { get { return (GaldeniaHeader == GALDENIA_COMMAND_HEADER); } }

        /// <summary>
        /// A command's layout is header, opcode, length, params; an event's is header, length,
        /// opcode, params. The two zero bytes reserve the length slot, which is patched once every
        /// parameter has been appended.
        /// </summary>
        public byte[] GetBytes()
        {
            var output = new List<byte>();
            output.AddRange(BitConverter.GetBytes(GaldeniaHeader));
            if (IsCommand)
            {
                output.AddRange(BitConverter.GetBytes(OpCode));
            }
            output.Add(0);
            output.Add(0);
            if (!IsCommand)
            {
                output.AddRange(BitConverter.GetBytes(OpCode));
            }

            foreach (var item in Params)
            {
                output.AddRange(item.GetBytes());
            }

            // Commands subtract 6 and events subtract 4, so an event's length includes its two
            // opcode bytes. A command with no parameters is 6 bytes with length 0; an event with
            // no parameters is also 6 bytes, with length 2.
            var size = (ushort)(output.Count - (IsCommand ? MIN_PACKET_SIZE : 4));
            // The length is written low byte first by shifting, whatever the machine byte order
            // BitConverter uses for the header and opcode. Any total above 65535 is truncated by
            // the ushort cast.
            output[IsCommand ? 4 : 2] = (byte)(size);
            output[IsCommand ? 5 : 3] = (byte)(size >> 8);
            return output.ToArray();
        }

        /// <summary>
        /// Wraps each raw value as its own parameter, keeping the order; an empty input yields an
        /// empty array.
        /// </summary>
        protected static ICyBlePacketParam[] ConvertArray(byte[] data)
        {
            var results = new ICyBlePacketParam[data.Length];
            for (var idx = 0; idx < data.Length; idx++)
            {
                results[idx] = new CyBlePacketParamByte(data[idx]);
            }
            return results;
        }

        protected static ICyBlePacketParam[] ConvertArray(ushort[] data)
        {
            var results = new ICyBlePacketParam[data.Length];
            for (var idx = 0; idx < data.Length; idx++)
            {
                results[idx] = new CyBlePacketParamWord(data[idx]);
            }
            return results;
        }

        /// <summary>
        /// Each overload puts fixed leading parameters in front of an array's contents, so a
        /// derived constructor can pass a mixed list to base in one expression.
        /// </summary>
        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam[] data)
        {
            var parms = new ICyBlePacketParam[1 + data.Length];
            parms[0] = one;
            for(var idx = 0; idx < data.Length; idx++)
            {
                parms[1+idx] = data[idx];
            }
            return parms;
        }

        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam two, ICyBlePacketParam[] data)
        {
            var parms = new ICyBlePacketParam[2 + data.Length];
            parms[0] = one;
            parms[1] = two;
            for (var idx = 0; idx < data.Length; idx++)
            {
                parms[2 + idx] = data[idx];
            }
            return parms;
        }

        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam two, ICyBlePacketParam three, ICyBlePacketParam[] data)
        {
            var parms = new ICyBlePacketParam[3 + data.Length];
            parms[0] = one;
            parms[1] = two;
            parms[2] = three;
            for (var idx = 0; idx < data.Length; idx++)
            {
                parms[3 + idx] = data[idx];
            }
            return parms;
        }

        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam two, ICyBlePacketParam three, ICyBlePacketParam four, ICyBlePacketParam[] data)
        {
            var parms = new ICyBlePacketParam[4 + data.Length];
            parms[0] = one;
            parms[1] = two;
            parms[2] = three;
            parms[3] = four;
            for (var idx = 0; idx < data.Length; idx++)
            {
                parms[4 + idx] = data[idx];
            }
            return parms;
        }

        /// <summary>
        /// Places data1 between two and three, and data2 after three. With a 2-element data1 and a
        /// 1-element data2 the result is [one, two, d1[0], d1[1], three, d2[0]].
        /// </summary>
        protected static ICyBlePacketParam[] GetParams(ICyBlePacketParam one, ICyBlePacketParam two, ICyBlePacketParam[] data1, ICyBlePacketParam three, ICyBlePacketParam[] data2)
        {
            var parms = new ICyBlePacketParam[3 + data1.Length + data2.Length];
            parms[0] = one;
            parms[1] = two;
            for (var idx = 0; idx < data1.Length; idx++)
            {
                parms[2 + idx] = data1[idx];
            }
            parms[2 + data1.Length] = three;
            for (var idx = 0; idx < data2.Length; idx++)
            {
                parms[3 + data1.Length + idx] = data2[idx];
            }
            return parms;
        }
    }

    public class CyBleCommandPacket : CyBlePacket
    {
        #region Constants/variables

        /// <summary>
        /// The values are milliseconds, matching the TimeOutMs field that the constructor stores
        /// them in.
        /// </summary>
        public const int TIMEOUT_NONE = 0;
        public const int TIMEOUT_SHORT = 500;
        public const int TIMEOUT_STANDARD = 1000;
        public const int TIMEOUT_LONG = 2000;
        public const int TIMEOUT_VERY_LONG = 3000;
        public const int TIMEOUT_VERY_VERY_LONG = 5000;

        public readonly uint TimeOutMs;

        /// <summary>
        /// This stays null until a caller assigns Responses; nothing in this class fills it.
        /// </summary>
        private IList<CyBleEventPacket> m_responses;

        #endregion Constants/variables

        public CyBleCommandPacket(CyBleCommandCategory category, uint timeoutMs, ushort opCode, params ICyBlePacketParam[] parameters) :
            base(true, category, opCode, parameters)
        {
            TimeOutMs = timeoutMs;
        }

        public IList<CyBleEventPacket> Responses { get { return m_responses; } set { m_responses = value; } }
    }

    public class CyBleEventPacket : CyBlePacket
    {
        public CyBleEventPacket(CyBleCommandCategory category, ushort opCode, params ICyBlePacketParam[] parameters) :
            base(false, category, opCode, parameters)
        {
        }

        /// <summary>
        /// Returns default(T) without touching the stream when fewer than minSize bytes are
        /// buffered. Otherwise it checks the event header and takes the length word. It requires
        /// the length to be at least minSize - 4 and the next word to equal expectedOpCode, then
        /// lets func read the parameters. func receives the length value, which counts the opcode
        /// too.
        /// </summary>
        protected static T Parse<T>(CyByteStream bytes, int minSize, ushort expectedOpCode, Func<CyByteStream, ushort, T> func)
        {
            var result = default(T);

            if (bytes.Count >= minSize)
            {
                bytes.TransactionStart();
                try
                {
                    if (bytes.Count >= minSize && bytes.PeekUInt16() == GALDENIA_EVENT_HEADER)    // header to look for (result, 2 bytes)
                    {
                        bytes.ExtractUInt16();
                        var packetParamBytes = bytes.ExtractUInt16();   // payload length (2 bytes)
                        if ((packetParamBytes >= (minSize - 4)) && (bytes.PeekUInt16() == expectedOpCode)) // opcode*, result bytes, payload
                        {
                            bytes.ExtractUInt16();

                            result = func.Invoke(bytes, packetParamBytes);
                        }
                    }
                }
                catch (Exception)
                {
                    // not critical
                }

                // The transaction is committed only when a packet object was produced; a header,
                // length or opcode mismatch, or a reader failure, ends in TransactionAbort.
                if (result != null)
                {
                    bytes.TransactionCommit();
                }
                else
                {
                    bytes.TransactionAbort();
                }
            }

            return result;
        }
    }
}
