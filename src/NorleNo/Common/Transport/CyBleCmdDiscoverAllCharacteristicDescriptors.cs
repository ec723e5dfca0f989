/*
 * Builds a GATT command packet that asks for every characteristic descriptor in a handle range on
 * one connection, with the very-very-long timeout. The connection, start and end handles go to the
 * base as three words in that order, and are also kept in readonly fields for callers.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdDiscoverAllCharacteristicDescriptors : CyBleCommandPacket
    {
        public const ushort OPCODE = 65029;
        public readonly ushort ConnectionHandle;
        public readonly ushort StartHandle;
        public readonly ushort EndHandle;
        public CyBleCmdDiscoverAllCharacteristicDescriptors(ushort connectionHandle, ushort startHandle, ushort endHandle)
            : base(CyBleCommandCategory.GATT, TIMEOUT_VERY_VERY_LONG, OPCODE, new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(startHandle), new CyBlePacketParamWord(endHandle))
        {
            this.ConnectionHandle = connectionHandle;
            this.StartHandle = startHandle;
            this.EndHandle = endHandle;
        }
    }
}
