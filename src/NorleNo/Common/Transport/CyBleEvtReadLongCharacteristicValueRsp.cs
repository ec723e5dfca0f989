/*
 * Represents the GATT response with opcode 0x0608 for a long characteristic value read. It shares
 * its layout (command opcode, connection handle, length word, value bytes) with the 0x0606
 * response, and only the opcode differs. Parse reads the fields in constructor order and rebuilds
 * the object through the constructor.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtReadLongCharacteristicValueRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0608;
        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly byte[] Value;

        /// <summary>
        /// A null value throws NullReferenceException at value.Length while the parameters are
        /// built.
        /// </summary>
        public CyBleEvtReadLongCharacteristicValueRsp(ushort commandOpCode, ushort connectionHandle, byte[] value)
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

        public static CyBleEvtReadLongCharacteristicValueRsp Parse(CyByteStream bytes)
        {
            return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    ushort connectionHandle = bytes.ExtractUInt16();

                    ushort valueLength = bytes.ExtractUInt16();

                    // The length word decides how many single bytes are read. For example, 4 gives
                    // a four-byte value and 0 an empty one.
                    byte[] value = new byte[valueLength];
                    for (int i = 0; i < value.Length; i++)
                    {
                        value[i] = bytes.ExtractUInt8();
                    }

                    return new CyBleEvtReadLongCharacteristicValueRsp(commandOpCode, connectionHandle,
                           value);
                }
                );
        }
    }
}
