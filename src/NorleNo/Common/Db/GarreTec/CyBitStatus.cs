using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// How one bit of a signal is driven or used.
    /// </summary>
    public enum CyBitStatus
    {
        NONE,
        SCHEMATIC_INPUT,
        SCHEMATIC_OUTPUT,
        SCHEMATIC_INOUT,
        INSTANCE_INPUT,
        INSTANCE_OUTPUT,
        INSTANCE_INOUT,
        CONN_POINT,
    }
}
