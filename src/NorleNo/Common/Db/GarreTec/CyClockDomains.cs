using System;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The clock domains a clock can drive (flags): digital, analog, fixed-function blocks, the
    /// peripheral hub and the SIO pins. All is every one of them.
    /// </summary>
    [Flags]
    public enum CyClockDomains
    {
        None = 0,
        Digital = 1,
        Analog = 2,
        FF = 4,
        PHub = 8,
        SIO = 16,
        All = Digital | Analog | FF | PHub | SIO,
    }
}
