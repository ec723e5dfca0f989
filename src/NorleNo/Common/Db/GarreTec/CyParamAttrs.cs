/*
 * Bit flags for a parameter definition; each member is a distinct power of two, so several combine
 * into one value, and None (zero) means no flag is set.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Attributes of a parameter definition (see CyParamDef.Create).
    /// </summary>
    [Flags]
    public enum CyParamAttrs
    {
        None = 0,
        Formal = 1,
        Visible = 2,
        ReadOnly = 4,
        Hardware = 8,
        Builtin = 16,
        FrozenDefinition = 32,
        EvalOnCopy = 64,
        RangeCheck = 128,
        DisplayOnHover = 256,
        DisplayEvaluated = 512,
    }
}
