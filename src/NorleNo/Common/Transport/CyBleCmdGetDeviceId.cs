/*
 * Defines the general-category command with opcode 0xFC00, which carries no parameters and, unlike
 * the other general commands here, is built with the short timeout.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdGetDeviceId : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC00;

        public CyBleCmdGetDeviceId() 
            : base(CyBleCommandCategory.GENERAL, TIMEOUT_SHORT, OPCODE)
        {
        }
    }
}
