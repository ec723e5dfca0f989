/*
 * Builds a GATT command packet that looks for primary services with a given UUID on one
 * connection. The connection handle goes first as a word, then the UUID parameter object as
 * passed. Both are kept in readonly fields.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdDiscoverPrimaryServicesByUUID : CyBleCommandPacket
    {
        public const ushort OPCODE = 65025;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamUuid PrimaryServiceUUID;
        public CyBleCmdDiscoverPrimaryServicesByUUID(ushort connectionHandle, CyBlePacketParamUuid primaryServiceUuid)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle), primaryServiceUuid)
        {
            this.ConnectionHandle = connectionHandle;
            this.PrimaryServiceUUID = primaryServiceUuid;
        }
    }
}
