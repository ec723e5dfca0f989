/*
 * Declares byte-sized enumerations: one lists device input/output capability levels, the other
 * gives characteristic property bits that combine as flags.
 */
using System;

namespace NorleNo.Common.Transport
{
    public enum CyDeviceIoCapabilities : byte
    {
        /// <summary>
        /// Values are implicit, 0 through 4 in declaration order, so reordering changes them.
        /// </summary>
        DISPLAY_ONLY,
        DISPLAY_YES_NO,
        KEYBOARD_ONLY,
        NO_INPUT_NO_OUTPUT,
        KEYBOARD_DISPLAY,
    }

    [Flags]
    public enum CyCharacteristicPropertiesFlag : byte
    {
        /// <summary>
        /// Each other member is one distinct bit, so several combine with bitwise OR.
        /// </summary>
        NONE                      = 0x00,
        BROADCAST                 = 0x01,
        READ                      = 0x02,
        WRITE_WITHOUT_RESPONSE    = 0x04,
        WRITE                     = 0x08,
        NOTIFY                    = 0x10,
        INDICATE                  = 0x20,
        AUTHENTICATED_SIGNED_WRITES = 0x40,
        EXTENDED_PROPERTIES       = 0x80
    }
}
