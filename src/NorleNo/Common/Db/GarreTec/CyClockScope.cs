using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Where a clock comes from: a system clock, a design-wide clock, a clock local to an
    /// instance, a clock taken from a source (pin, bus), an oscillator, or one shared by several
    /// devices. The other names are the same values under the names their callers use.
    /// </summary>
    [Guid("6D1B8F34-7C2A-4E95-B3D6-F8A0C2E4B679")]
    [CyTypeMapper]
    public enum CyClockScope
    {
        Undefined,
        System,
        DesignWide,
        Local,
        Source,
        Oscillator,
        MultipleDevices,
        UNKNOWN = Undefined,
        Sys = System,
        BUILTIN = System,
        CY_CLOCK_System = System,
        Design = DesignWide,
        Global = DesignWide,
        GLOBAL = DesignWide,
        CY_CLOCK_DwC = DesignWide,
        LOCAL = Local,
        Instance = Local,
        CY_CLOCK_Local = Local,
        SOURCE = Source,
        Internal = Source,
        CY_CLOCK_Bus = Source,
        CY_CLOCK_Oscillator = Oscillator,
    }
}
