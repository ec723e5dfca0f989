/*
 * Represents the GATT event with opcode 0x0611, which carries just one 16-bit command opcode. The
 * constructor wraps that word as the sole parameter, and Parse, through the base Parse and a
 * lambda, reads it back and builds a new instance from it.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGattTimeoutNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0611;
        public readonly ushort CommandOpCode;

        public CyBleEvtGattTimeoutNotification(ushort commandOpCode)
            : base(CyBleCommandCategory.GATT, OPCODE, new ICyBlePacketParam[]
                {
                    new CyBlePacketParamWord(commandOpCode)
                })
        {
            CommandOpCode = commandOpCode;
        }

        public static CyBleEvtGattTimeoutNotification Parse(CyByteStream bytes)
        {
            return Parse(bytes, 8, OPCODE, (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();

                    return new CyBleEvtGattTimeoutNotification(commandOpCode);
                });
        }
    }
}
