/*
 * Builds a GATT command packet that asks for every primary service on one connection. Its only
 * parameter is the connection handle as one word, which is also stored in ConnectionHandle.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdDiscoverAllPrimaryServices : CyBleCommandPacket
    {
        public const ushort OPCODE = 65024;
        public readonly ushort ConnectionHandle;
        public CyBleCmdDiscoverAllPrimaryServices(ushort connectionHandle)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle))
        {
            this.ConnectionHandle = connectionHandle;
        }
    }
}
