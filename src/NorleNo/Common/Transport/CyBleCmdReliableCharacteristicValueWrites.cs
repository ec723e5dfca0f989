/*
 * Builds a GATT command packet for reliable writes on one connection. The connection handle word
 * and the array of offset-carrying value parameters are passed through GetParams in that order,
 * and no count word is added here. Values refers to the caller's array.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdReliableCharacteristicValueWrites : CyBleCommandPacket
    {
        public const ushort OPCODE = 65037;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamCharacteristicValueWithOffset[] Values;
        public CyBleCmdReliableCharacteristicValueWrites(ushort connectionHandle, CyBlePacketParamCharacteristicValueWithOffset[] values)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, GetParams(new CyBlePacketParamWord(connectionHandle), values))
        {
            this.ConnectionHandle = connectionHandle;
            this.Values = values;
        }
    }
}
