/*
 * Bit flags that can be combined; SECTIONS | SYMBOLS gives 0x03.
 */
using System;

namespace NorleNo.Common.Debugger.GDB.Tools
{
    [Flags]
    public enum CyReadElfData
    {
        SECTIONS = 0x01,
        SYMBOLS = 0x02
    };
}
