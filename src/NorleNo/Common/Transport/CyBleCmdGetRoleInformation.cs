/*
 * Declares four general-category commands, opcodes 0xFC03 to 0xFC06, that carry no parameters of
 * their own. Each passes only its category, the standard timeout and its opcode to the command
 * base class, so the opcode alone tells them apart.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdGetSupportedGapRoles : CyBleCommandPacket
    {
        /// <summary>
        /// The four opcodes in this file are consecutive and sit right after 0xFC01 and 0xFC02,
        /// which the version commands use; a new general command needs an opcode outside this run.
        /// </summary>
        public const ushort OPCODE = 0xFC03;

        public CyBleCmdGetSupportedGapRoles()
            : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE)
        {
        }
    }

    public class CyBleCmdGetCurrentGapRole : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC04;

        public CyBleCmdGetCurrentGapRole()
            : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE)
        {
        }
    }

    public class CyBleCmdGetSupportedGattRoles : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC05;

        public CyBleCmdGetSupportedGattRoles()
            : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE)
        {
        }
    }

    public class CyBleCmdGetCurrentGattRole : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC06;

        public CyBleCmdGetCurrentGattRole()
            : base(CyBleCommandCategory.GENERAL, TIMEOUT_STANDARD, OPCODE)
        {
        }
    }
}
