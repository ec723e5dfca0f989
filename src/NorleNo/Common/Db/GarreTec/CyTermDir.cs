using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Direction of a terminal. NEVER marks things that have no direction (wires, sheet
    /// connectors). The other names are the same four directions under the names their callers use.
    /// </summary>
    [Guid("9C3E1F52-4B7A-4D2E-8F16-3A5B7C9D1E20")]
    [CyTypeMapper]
    public enum CyTermDir
    {
        INPUT,
        OUTPUT,
        INOUT,
        NEVER,

        CY_TERM_DIR_INPUT = INPUT,
        Input = INPUT,
        In = INPUT,
        CY_TERM_DIR_OUTPUT = OUTPUT,
        Output = OUTPUT,
        Out = OUTPUT,
        CY_TERM_DIR_INOUT = INOUT,
        InOut = INOUT,
        Inout = INOUT,
        INOUTPUT = INOUT,
        Both = INOUT,
        Invalid = NEVER,
        Unknown = NEVER,
        HIZA = NEVER,
    }
}
