using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// The ARMv6-M/v7-M core of a Cortex-M device reached through SWD or JTAG: the shared address
    /// space with code from address 0. It needs no port acquire keys.
    /// </summary>
    public class CyArmCortexMHardware : CyArmV6mHardware
    {
        /// <summary>
        /// The word at this address holds the device's silicon ID (the catalog's SILICONID); the
        /// byte at SILICON_REV_ADDR its silicon revision.
        /// </summary>
        public const uint SILICON_ID_ADDR = 0x0FFFF000;
        public const uint SILICON_REV_ADDR = 0x0FFFF004;

        /// <summary>
        /// Code space up to the end of the breakpoint unit's reach.
        /// </summary>
        public CyArmCortexMHardware()
            : base(SILICON_REV_ADDR, BPT_MAX_ADDR_EXCL)
        {
        }

        public override CyPortAcquireData PortAcquireData
        {
            get { return CyPortAcquireData.NONE; }
        }
    }
}
