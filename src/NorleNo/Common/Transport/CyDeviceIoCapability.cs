/*
 * Codes for the input and output a BLE device offers when pairing, stored as one byte from 0x00 to
 * 0x04.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyDeviceIoCapability : byte
    {
        DISPLAY_ONLY = 0x00,
        DISPLAY_YES_NO = 0x01,
        KEYBOARD_ONLY = 0x02,
        NO_INPUT_NO_OUTPUT = 0x03,
        KEYBOARD_DISPLAY = 0x04
    };
}
