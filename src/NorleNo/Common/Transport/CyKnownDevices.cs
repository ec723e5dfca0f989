using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// CyKnownDevices houses data that is currently hard coded for known devices.
    /// </summary>
    public static class CyKnownDevices
    {
        /// <summary>ARM CoreSight-compliant debug access port ID</summary>
        public const uint ARM_DAP_ID = 0x0BA00477;
        /// <summary>Mask for ARM debug access port ID that does not require<br/>a specific version number</summary>
        public const uint ARM_DAP_MASK = 0x0FFFCFFF;
        /// <summary>PrivoNo 5LP device ID</summary>
        public const uint PRIVONO5LP_DEVICE = 0x2E100069;
        /// <summary>ARM Cortex-M0 core ID</summary>
        public const uint ARM_CM0_ID = 0x0BB11477;
        /// <summary>ARM Cortex-M0P core ID</summary>
        public const uint ARM_CM0P_ID = 0x0BC11477;
        /// <summary>PrivoNo 6 PTM device ID</summary>
        public const uint PRIVONO6_PTM = 0x2E200069;
        /// <summary>PrivoNo6 PTM device IR size</summary>
        private const int PRIVONO6_PTM_IR_SIZE = 18;
        /// <summary>Mask for the PSC Core ID that does not require the<br/>revision number.</summary>
        public const uint PRIVONO_DEVICE_MASK = 0x0FF00FFF;
        /// <summary>Mask for the PSC Core ID.</summary>
        public const uint PSOCLP_DEVICE_MASK = 0xFFF00FFF;
        /// <summary>PrivoNo 3 device ID</summary>
        public const uint PRIVONO3_DEVICE = 0x0E000069;
        /// <summary>PrivoNo 5 device ID</summary>
        public const uint PRIVONO5_DEVICE = 0x0E100069;
        /// <summary>Mask for the PrivoNo 4AS12 JTAG ID - all rev codes.</summary>
        public const uint PRIVONO4AS12_MASK = 0xFF00FFFF;
        /// <summary>Original PrivoNo 4AS1 ID.</summary>
        public const uint PRIVONO4AS1_ORIGINAL = 0x190011A9;
        /// <summary>Original PrivoNo 4AS2 ID.</summary>
        public const uint PRIVONO4AS2_ORIGINAL = 0x1B0011AB;
        /// <summary> IR(Instruction Register) size </summary>
        private const int IR_SIZE = 4;

        /// <summary>
        /// Is this a known device.<br/>
        /// </summary>
        /// <param name="siliconID">JTAG ID to check if it is a known device</param>
        /// <returns>true if host knows the device</returns>
        public static bool IsKnownDevice(uint siliconID)
        {
            // PrivoNo 3 and 5 are matched on the masked ID, so the top nibble and the bits between 12
            // and 19 are ignored. For example, 0x1E000069 & 0x0FF00FFF = 0x0E000069, which is PrivoNo
            // 3.
            switch (siliconID & PRIVONO_DEVICE_MASK)
            {
                case PRIVONO3_DEVICE:
                    return true;

                case PRIVONO5_DEVICE:
                    return true;
            }
            // The DAP mask clears the top nibble and bits 12 and 13, so any version of the debug
            // port passes. For example, 0x4BA01477 & 0x0FFFCFFF = 0x0BA00477.
            if ((siliconID & ARM_DAP_MASK) == ARM_DAP_ID)
                return true;
            // The Cortex-M0/M0P cores and the PrivoNo 6 PTM must match exactly; any other revision
            // bits make the ID unknown.
            if (siliconID == ARM_CM0_ID)
                return true;
            if (siliconID == ARM_CM0P_ID)
                return true;
            if (siliconID == PRIVONO6_PTM)
                return true;
            return false;
        }

        /// <summary>
        /// Returns null when the ID matches none of the JTAG-capable known devices. The M0/M0P core
        /// IDs never get a JTAG target here.
        /// </summary>
        public static ICyJtagTarget GetJtagTargetInstance(ICyJtagChannel channel, uint jtagID, int jtagIdx)
        {
            ICyJtagTarget tar = null;
            if (!channel.IsTransportActive<ICyJtagChannel>())
            {
                return null;
            }

            // The masked PrivoNo 3/5 checks run before the exact-ID checks, so an ID passing the mask
            // is always named PrivoNo 3/5.
            switch (jtagID & PRIVONO_DEVICE_MASK)
            {
                case PRIVONO3_DEVICE:
                    tar = new CyUnsupportedJtagTarget(channel, jtagIdx, resource.PrivoNo3DeviceName, jtagID, IR_SIZE);
                    break;

                case PRIVONO5_DEVICE:
                    tar = new CyUnsupportedJtagTarget(channel, jtagIdx, resource.PrivoNo5DeviceName, jtagID, IR_SIZE);
                    break;

                default:
                    if ((jtagID & ARM_DAP_MASK) == ARM_DAP_ID)
                    {
                        tar = new CyUnsupportedJtagTarget(channel, jtagIdx, resource.ARMDAPName, jtagID, IR_SIZE);
                    }
                    else if (jtagID == PRIVONO6_PTM)
                    {
                        // The PTM uses an 18-bit instruction register, unlike the 4-bit IR_SIZE of
                        // the other JTAG targets.
                        tar = new CyUnsupportedJtagTarget(channel, jtagIdx, resource.PrivoNo6PtmName, jtagID, PRIVONO6_PTM_IR_SIZE);
                    }
                    break;
            }

            return tar;
        }

        /// <summary>
        /// Returns null for unmatched IDs. The PrivoNo 6 PTM is only given a target on the JTAG path,
        /// never on SWD.
        /// </summary>
        public static ICySwdTarget GetSwdTargetInstance(ICySwdChannel channel, uint swdID)
        {
            ICySwdTarget tar = null;
            if (!channel.IsTransportActive<ICySwdChannel>())
            {
                return null;
            }

            switch (swdID & PRIVONO_DEVICE_MASK)
            {
                case PRIVONO3_DEVICE:
                    tar = new CyUnsupportedSwdTarget(channel, resource.PrivoNo3DeviceName, swdID);
                    break;

                case PRIVONO5_DEVICE:
                    tar = new CyUnsupportedSwdTarget(channel, resource.PrivoNo5DeviceName, swdID);
                    break;

                default:
                    if ((swdID & ARM_DAP_MASK) == ARM_DAP_ID)
                    {
                        tar = new CyUnsupportedSwdTarget(channel, resource.ARMDAPName, swdID);
                    }
                    else if (swdID == ARM_CM0_ID)
                    {
                        tar = new CyUnsupportedSwdTarget(channel, resource.CM0DeviceName, swdID);
                    }
                    else if (swdID == ARM_CM0P_ID)
                    {
                        tar = new CyUnsupportedSwdTarget(channel, resource.CM0PDeviceName, swdID);
                    }
                    break;
            }

            return tar;
        }
    }
}
