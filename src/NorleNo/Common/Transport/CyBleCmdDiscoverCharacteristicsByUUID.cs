/*
 * Builds a GATT command packet that searches a handle range on one connection for characteristics
 * matching a UUID, with the very-very-long timeout. The UUID parameter object is passed to the
 * base as it is, between the connection handle word and the start and end handle words. Each
 * argument is also stored in a readonly field.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdDiscoverCharacteristicsByUUID : CyBleCommandPacket
    {
        public const ushort OPCODE = 65028;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamUuid CharacteristicUUID;
        public readonly ushort StartHandle;
        public readonly ushort EndHandle;
        public CyBleCmdDiscoverCharacteristicsByUUID(ushort connectionHandle, CyBlePacketParamUuid characteristicUUID, ushort startHandle, ushort endHandle)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle), characteristicUUID, new CyBlePacketParamWord(startHandle), new CyBlePacketParamWord(endHandle))
        {
            this.ConnectionHandle = connectionHandle;
            this.CharacteristicUUID = characteristicUUID;
            this.StartHandle = startHandle;
            this.EndHandle = endHandle;
        }
    }
}
