using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// State of a connection node while the connection manager rebuilds nets.
    /// </summary>
    [Guid("2D7A9E14-6C3B-4F58-A1D2-8E4F6B0C3A71")]
    [CyTypeMapper]
    public enum CyConnState
    {
        CLEAN,
        DIRTY,
        ANCHOR,
        WHOLE,
        READY,
        SCRUM,
        CREEL,
        TOAST,
    }
}
