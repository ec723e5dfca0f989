using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// What gave a signal its name: a wire with a user name or an automatic one, a schematic
    /// terminal of a given direction, or nothing valid. The other names are the same values under the
    /// names their callers use.
    /// </summary>
    [Guid("8A2F5C16-3E7D-4B90-A4C1-E6D8F0B2C457")]
    [CyTypeMapper]
    public enum CySignalCreator
    {
        INVALID,
        WIRE_BY_USER_NAME,
        WIRE_BY_AUTO_NAME,
        INPUT_TERMINAL,
        OUTPUT_TERMINAL,
        INOUT_TERMINAL,
        Unknown = INVALID,
        Net = WIRE_BY_USER_NAME,
        OrphanWire = WIRE_BY_AUTO_NAME,
        SchTerm = INPUT_TERMINAL,
        SchAssert = OUTPUT_TERMINAL,
    }
}
