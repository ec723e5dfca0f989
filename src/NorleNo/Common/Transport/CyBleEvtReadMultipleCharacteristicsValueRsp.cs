/*
 * Represents the GATT response with opcode 0x0609 for a read of several characteristic values at
 * once. All the values arrive as one flat byte array behind a single length word, and the packet
 * holds no boundaries between them. The constructor lists command opcode, connection handle,
 * length and bytes, and Parse reads them back in that order.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtReadMultipleCharacteristicsValueRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0609;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly byte[] Value;

        /// <summary>
        /// A null value throws NullReferenceException when value.Length is read for the length
        /// word.
        /// </summary>
        public CyBleEvtReadMultipleCharacteristicsValueRsp(ushort commandOpCode, ushort connectionHandle, byte[] value)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(
                    new CyBlePacketParamWord(commandOpCode),
                    new CyBlePacketParamWord(connectionHandle),
                    new CyBlePacketParamWord((ushort)value.Length),
                    ConvertArray(value)))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Value = value;
        }

        public static CyBleEvtReadMultipleCharacteristicsValueRsp Parse(CyByteStream bytes)
        {
            return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    ushort connectionHandle = bytes.ExtractUInt16();

                    ushort valueLength = bytes.ExtractUInt16();

                    // The array holds exactly valueLength bytes; splitting it into individual
                    // values is left to the caller.
                    byte[] value = new byte[valueLength];
                    for (int i = 0; i < value.Length; i++)
                    {
                        value[i] = bytes.ExtractUInt8();
                    }

                    return new CyBleEvtReadMultipleCharacteristicsValueRsp(commandOpCode, connectionHandle,
                           value);
                }
                );
        }
    }
}
