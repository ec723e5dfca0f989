/*
 * Builds a GATT command packet for writing a characteristic value without a response. Its layout
 * matches the plain value write: connection handle, attribute handle, a ushort length word, then
 * the bytes through ConvertArray. Only the opcode differs. A null array throws during the base
 * call, and Values keeps the caller's array.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdWriteCharacteristicValueWithoutResponse : CyBleCommandPacket
    {
        public const ushort OPCODE = 65034;
        public readonly ushort ConnectionHandle;
        public readonly ushort AttributeHandle;
        public readonly byte[] Values;
        public CyBleCmdWriteCharacteristicValueWithoutResponse(ushort connectionHandle, ushort attributeHandle, byte[] values)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, GetParams(new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(attributeHandle), new CyBlePacketParamWord((ushort)values.Length), ConvertArray(values)))
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandle = attributeHandle;
            this.Values = values;
        }
    }
}
