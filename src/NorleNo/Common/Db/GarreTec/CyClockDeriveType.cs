using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// How a clock is derived from its source. The other names are the same values under the
    /// names their callers use.
    /// </summary>
    [Guid("1E7C3A95-8D4F-4B26-A9E1-C3F5B7D9E081")]
    [CyTypeMapper]
    public enum CyClockDeriveType
    {
        NONE,
        AUTO,
        BUILTIN,
        NAMED_DIVIDER,
        NAMED_FREQ,
        Direct,
        Divider,
        Pin,
        FrequencyOnly,
        Fixed,
        AdvancedOsc,
        Auto = AUTO,
        DIVIDE = Divider,
        CY_DERIVATION_DIVIDER = Divider,
        CY_DERIVATION_BUS = Direct,
        CY_DERIVATION_EXTERNAL = Pin,
        CY_DERIVATION_OSC = Fixed,
        CY_DERIVATION_ADV_OSC = AdvancedOsc,
    }
}
