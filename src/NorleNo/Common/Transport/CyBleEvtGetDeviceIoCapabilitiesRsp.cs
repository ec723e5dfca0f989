/*
 * Represents a GAP event carrying a command opcode word and one IO capability byte, and can both
 * build that event and read it from a CyByteStream. Parse leaves header, length and event-opcode
 * checks to CyBleEventPacket.Parse and reads the two fields only after those have matched.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetDeviceIoCapabilitiesRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0680;

        public readonly ushort CommandOpCode;
        public readonly CyDeviceIoCapability IoCapabilities;

        public CyBleEvtGetDeviceIoCapabilitiesRsp(ushort commandOpCode, CyDeviceIoCapability ioCapabilities)
            : base(CyBleCommandCategory.GAP, OPCODE,
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamByte((byte)ioCapabilities))
        {
            CommandOpCode = commandOpCode;
            IoCapabilities = ioCapabilities;
        }

        public static CyBleEvtGetDeviceIoCapabilitiesRsp Parse(CyByteStream bytes)
        {
            // minSize 9 is header 2 + length 2 + event opcode 2 + command opcode 2 + capability 1.
            // The base therefore needs a length field of at least 5 (9 - 4), a count that includes
            // the opcode.
            return Parse(bytes, 9, OPCODE,
                (stream, paramBytes) =>
                    {
                        var cmdOpCode = bytes.ExtractUInt16();
                        var ioCapabilities = (CyDeviceIoCapability) bytes.ExtractUInt8();

                        return new CyBleEvtGetDeviceIoCapabilitiesRsp(cmdOpCode, ioCapabilities);
                    }
            );
        }
    }
}
