using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Where the fitter should place a clock; Auto leaves the choice to it.
    /// </summary>
    [Guid("9B4D6F28-1A3C-4E57-8D9F-A2C4E6B8D0F3")]
    [CyTypeMapper]
    public enum CyClockPlacement
    {
        Auto,
        Fixed,
    }
}
