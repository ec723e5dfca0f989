using System;

namespace PP_Accessor
{
    /// <summary>
    /// This enumerated type defines the version status of the driver.
    /// </summary>
    [Flags]
    public enum CyVersionStatus
    {
        /// <summary>
        /// Driver can be used without problems that are known at this moment.
        /// </summary>
        CAN_USE = 0x01, // can use this driver

        /// <summary>
        /// Driver is broken and should not be used.
        /// </summary>
        BROKEN = 0x02, // this driver is broken

        /// <summary>
        /// Driver is obsolete and should not be used anymore.
        /// </summary>
        OBSOLETE = 0x04, // this driver should not be used

        /// <summary>
        /// Update for this driver is available.
        /// </summary>
        UPDATE_AVAILABLE = 0x08,

        // Names the port-channel code uses: Compatible marks a usable port, DisplayMask the states
        // worth a message.
        Unknown = 0,
        No_API = 0,
        Compatible = CAN_USE,
        Current = CAN_USE,
        OK = CAN_USE,
        DisplayMask = BROKEN | OBSOLETE | UPDATE_AVAILABLE
    }
}
