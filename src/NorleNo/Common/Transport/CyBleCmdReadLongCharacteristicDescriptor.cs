/*
 * Builds a GATT command packet that reads a long characteristic descriptor starting at an offset,
 * with the very-very-long timeout. It sends three words in the order connection handle, attribute
 * handle, offset. Each value is also kept in a readonly field.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdReadLongCharacteristicDescriptor : CyBleCommandPacket
    {
        public const ushort OPCODE = 65039;
        public readonly ushort ConnectionHandle;
        public readonly ushort AttributeHandle;
        public readonly ushort Offset;
        public CyBleCmdReadLongCharacteristicDescriptor(ushort connectionHandle, ushort attributeHandle, ushort offset)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(attributeHandle), new CyBlePacketParamWord(offset))
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandle = attributeHandle;
            this.Offset = offset;
        }
    }
}
