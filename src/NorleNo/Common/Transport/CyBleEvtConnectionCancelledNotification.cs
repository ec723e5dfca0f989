/*
 * Models a GAP event whose only field is a command opcode word. The constructor sends that word to
 * the base. Parse hands the stream, 8 and OPCODE to the shared CyBleEventPacket.Parse, whose
 * callback reads one UInt16 and builds the event from it.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleEvtConnectionCancelledNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 1684;
        public readonly ushort CommandOpCode;
        public CyBleEvtConnectionCancelledNotification(ushort commandOpCode)
            : base(CyBleCommandCategory.GAP, OPCODE, new CyBlePacketParamWord(commandOpCode))
        {
            this.CommandOpCode = commandOpCode;
        }
        /// <summary>
        /// The callback ignores its paramBytes argument and reads exactly one UInt16, whatever
        /// length was reported.
        /// </summary>
        public static CyBleEvtConnectionCancelledNotification Parse(Base.Containers.CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtConnectionCancelledNotification>(bytes, 8, OPCODE,
                (stream, paramBytes) =>
                    {
                        var commandOpCode = bytes.ExtractUInt16();
                        return new CyBleEvtConnectionCancelledNotification(commandOpCode);
                    });
        }
    }
}
