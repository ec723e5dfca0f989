/*
 * Represents the GATT event with opcode 0x0610, whose only parameter is the 16-bit opcode of the
 * command it refers to. The constructor lists that single word, and Parse reads it back through
 * the base Parse and rebuilds the object with the constructor.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGattStopNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0610;
        public readonly ushort CommandOpCode;

        public CyBleEvtGattStopNotification(ushort commandOpCode)
            : base(CyBleCommandCategory.GATT, OPCODE, new ICyBlePacketParam[]
                {
                    new CyBlePacketParamWord(commandOpCode)
                })
        {
            CommandOpCode = commandOpCode;
        }

        public static CyBleEvtGattStopNotification Parse(CyByteStream bytes)
        {
            return Parse(bytes, 8, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    return new CyBleEvtGattStopNotification(commandOpCode);
                });
        }
    }
}
