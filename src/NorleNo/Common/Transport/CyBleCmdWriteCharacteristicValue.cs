/*
 * Builds a GATT command packet that writes a characteristic value. It sends the connection handle,
 * the attribute handle, a length word taken from values.Length, and then the converted bytes. A
 * null array throws while the base arguments are built, and any length above 65535 wraps when cast
 * to ushort.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdWriteCharacteristicValue : CyBleCommandPacket
    {
        public const ushort OPCODE = 65035;
        public readonly ushort ConnectionHandle;
        public readonly ushort AttributeHandle;
        public readonly byte[] Values;
        public CyBleCmdWriteCharacteristicValue(ushort connectionHandle, ushort attributeHandle, byte[] values)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, GetParams(new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(attributeHandle), new CyBlePacketParamWord((ushort)values.Length), ConvertArray(values)))
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandle = attributeHandle;
            this.Values = values;
        }
    }
}
