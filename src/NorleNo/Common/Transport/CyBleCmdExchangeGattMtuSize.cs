/*
 * Builds a GATT command packet that carries a connection handle and an MTU size as two words, in
 * that order. Unlike the discovery and read commands, it uses TIMEOUT_LONG rather than the
 * very-very-long timeout.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdExchangeGattMtuSize : CyBleCommandPacket
    {
        public const ushort OPCODE = 65042;
        public readonly ushort ConnectionHandle;
        public readonly ushort MtuSize;
        public CyBleCmdExchangeGattMtuSize(ushort connectionHandle, ushort mtuSize)
            : base(CyBleCommandCategory.GATT, TIMEOUT_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(mtuSize))
        {
            this.ConnectionHandle = connectionHandle;
            this.MtuSize = mtuSize;
        }
    }
}
