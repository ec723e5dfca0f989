using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// This class is used to parse and change byte array to CyBleEventPacket for unknown event
    /// </summary>
    public static class CyUnknownBleEventPacket
    {
        /// <summary>
        /// Generate a CyUnknownBleEventPacket object
        /// </summary>
        /// <param name="opCode"> The command's opcode </param>
        /// <param name="data"> data extracted from byte stream </param>
        /// <returns>
        /// The ble event packet object generated
        /// </returns>
        private static CyBleEventPacket CreateCyUnknownBleEventPacket(UInt16 opCode, byte[] data)
        {
            // Unknown events are always tagged GAP whatever their real category, and the raw bytes
            // are kept as one opaque parameter.
            return new CyBleEventPacket(CyBleCommandCategory.GAP, opCode, new CyUnknownParameters(data));
        }

        /// <summary>
        /// Parse CyUnknownBleEventPacket
        /// </summary>
        /// <param name="buffer"> The cy byte datastream to be parsed </param>
        /// <returns>
        /// CyBleEventPacket if parsed successfully, Null otherwise
        /// </returns>
        public static CyBleEventPacket ParseUnknownPacket(CyByteStream buffer)
        {
            CyBleEventPacket cyBleEventPacket = null;
            // Six bytes are the minimum header: sync word, length and opcode, two bytes each.
            if (buffer.Count >= 6)
            {
                // The transaction lets a failed or partial parse roll the stream back, so the
                // bytes stay available to other parsers.
                buffer.TransactionStart();

                try
                {
                    UInt16 syncWord = buffer.ExtractUInt16();
                    if(syncWord == 0xA7BD)
                    {
                        UInt16 packetLength = buffer.ExtractUInt16();
                        UInt16 opCode = buffer.ExtractUInt16();

                        // The length field includes the two opcode bytes, so the payload is two
                        // shorter; a length of 5 gives 3 data bytes.
                        int dataLength = packetLength - 2;
                        byte[] data = new byte[dataLength];
                        for (int i = 0; i < dataLength; i++)
                        {
                            data[i] = buffer.ExtractUInt8();
                        }
                        cyBleEventPacket = CreateCyUnknownBleEventPacket(opCode, data);
                    }
                }
                catch (Exception)
                {                    
                }
                
                // Bytes are consumed only when a packet was built; a wrong sync word or a short
                // stream leaves the buffer unchanged.
                if(cyBleEventPacket != null)
                {
                    buffer.TransactionCommit();
                }
                else
                {
                    buffer.TransactionAbort();
                }
            }
            return cyBleEventPacket;
        }
    }
}
