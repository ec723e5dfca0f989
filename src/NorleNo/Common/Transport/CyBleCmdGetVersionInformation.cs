/*
 * Defines two parameterless general commands, opcodes 0xFC01 and 0xFC02. Both use the standard
 * timeout, so only their opcodes set them apart.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdGetSupportedToolVersion : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC01;

        public CyBleCmdGetSupportedToolVersion () 
            : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE)
        {
        }
    }

    public class CyBleCmdGetFirmwareVersion : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC02;

        public CyBleCmdGetFirmwareVersion()
            : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE)
        {
        }
    }
}
