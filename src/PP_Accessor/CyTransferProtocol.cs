/*
 * Bit flags for transfer protocols. FIRMWARE_DOWNLOAD sets all seven protocol bits (0x7F), and
 * three aliases are equal to NOT_SET.
 */
using System;

namespace PP_Accessor
{
    [Flags]
    public enum CyTransferProtocol
    {
        NOT_SET = 0,
        JTAG = 0x01,
        I2C = 0x02,
        SWD = 0x04,
        SWV = 0x08,
        ISSP = 0x10,
        SPI = 0x20,
        USBI2C = 0x40,
        FIRMWARE_DOWNLOAD = JTAG | I2C | SWD | SWV | ISSP | SPI | USBI2C,

        // Names the port-channel code uses for "no protocol".
        NO_TRANSFER = NOT_SET,
        None = NOT_SET,
        CY_PROTOCOL_UNKNOWN = NOT_SET,
    }
}
