/*
 * Builds a GATT command packet that reads several characteristic values at once. The connection
 * handle word is followed by the handle array after ConvertArray, and both pass through GetParams.
 * AttributeHandles refers to the caller's array, so later edits by the caller show in the field.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdReadMultipleCharacteristicValues : CyBleCommandPacket
    {
        public const ushort OPCODE = 65033;
        public readonly ushort ConnectionHandle;
        public readonly ushort[] AttributeHandles;
        public CyBleCmdReadMultipleCharacteristicValues(ushort connectionHandle, ushort[] attributeHandles)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, GetParams(new CyBlePacketParamWord(connectionHandle), ConvertArray(attributeHandles)))
        {
            this.ConnectionHandle = connectionHandle;
            this.AttributeHandles = attributeHandles;
        }
    }
}
