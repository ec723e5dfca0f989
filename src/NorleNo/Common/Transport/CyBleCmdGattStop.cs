/*
 * Builds a GATT command packet with TIMEOUT_LONG whose only parameter is the connection handle
 * word, which is also kept in ConnectionHandle.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdGattStop : CyBleCommandPacket
    {
        public const ushort OPCODE = 65043;
        public readonly ushort ConnectionHandle;
        public CyBleCmdGattStop(ushort connectionHandle)
            : base(CyBleCommandCategory.GATT, TIMEOUT_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle))
        {
            this.ConnectionHandle = connectionHandle;
        }
    }
}
