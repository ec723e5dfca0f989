/*
 * Category that each GDB command reports through its CommandType property.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public enum CyGdbCommandType
    {
        BREAK,
        DATA_READ,
        DATA_WRITE,
        INTERRUPT,
        RUN,
        UNKNOWN
    }
}
