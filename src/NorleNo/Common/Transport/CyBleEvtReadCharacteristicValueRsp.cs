/*
 * Represents the GATT response with opcode 0x0606, which carries a characteristic value read on a
 * connection. The command opcode, connection handle and a length word come first, then the value
 * bytes. The constructor and Parse use that same order, and Parse hands the decoded fields back to
 * the constructor.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtReadCharacteristicValueRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0606;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly byte[] Value;

        /// <summary>
        /// For value {0xAA, 0xBB} the length word is 2 and two value bytes follow; a null value
        /// throws NullReferenceException at value.Length.
        /// </summary>
        public CyBleEvtReadCharacteristicValueRsp(ushort commandOpCode, ushort connectionHandle, byte[] value)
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

        public static CyBleEvtReadCharacteristicValueRsp Parse(CyByteStream bytes)
        {
            return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    ushort connectionHandle = bytes.ExtractUInt16();

                    ushort valueLength = bytes.ExtractUInt16();

                    // Exactly valueLength single bytes are read, so a length of 0 produces an
                    // empty array.
                    byte[] value = new byte[valueLength];
                    for (int i = 0; i < value.Length; i++)
                    {
                        value[i] = bytes.ExtractUInt8();
                    }

                    return new CyBleEvtReadCharacteristicValueRsp(commandOpCode, connectionHandle,
                           value);
                }
                );
        }
    }
}
