/*
 * Builds a GATT command packet that writes a long characteristic value. It sends the connection
 * handle, attribute handle, offset and a byte count as words, followed by the converted bytes. The
 * count is values.Length cast to ushort, so lengths over 65535 wrap. Reading Length in the base
 * arguments makes a null array throw before construction.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdWriteLongCharacteristicValue : CyBleCommandPacket
    {
        public const ushort OPCODE = 65036;
        public readonly ushort ConnectionHandle;
        public readonly ushort AttributeHandle;
        public readonly ushort Offset;
        public readonly byte[] Values;
        public CyBleCmdWriteLongCharacteristicValue(ushort connectionHandle, ushort attributeHandle, ushort offset, byte[] values)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, GetParams(new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(attributeHandle), new CyBlePacketParamWord(offset), new CyBlePacketParamWord((ushort)values.Length), ConvertArray(values)))
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandle = attributeHandle;
            this.Offset = offset;
            this.Values = values;
        }
    }
}
