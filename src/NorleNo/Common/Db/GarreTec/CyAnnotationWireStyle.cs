using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Line style of wires that carry annotation (non-electrical) signals.
    /// </summary>
    public enum CyAnnotationWireStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
    }
}
