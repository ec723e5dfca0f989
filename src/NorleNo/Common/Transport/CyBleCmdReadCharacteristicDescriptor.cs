/*
 * Builds a GATT command packet that reads one characteristic descriptor, with the very-very-long
 * timeout. The connection handle and then the attribute handle go to the base as two words, and
 * both are kept in readonly fields.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdReadCharacteristicDescriptor : CyBleCommandPacket
    {
        public const ushort OPCODE = 65038;
        public readonly ushort ConnectionHandle;
        public readonly ushort AttributeHandle;
        public CyBleCmdReadCharacteristicDescriptor(ushort connectionHandle, ushort attributeHandle)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(attributeHandle))
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandle = attributeHandle;
        }
    }
}
