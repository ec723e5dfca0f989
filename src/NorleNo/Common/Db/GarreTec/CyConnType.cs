using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// What kind of connection an ICyConnectable makes: at a point (a terminal, a sheet connector)
    /// or along a line (a wire). The connection graph keys its cases on POINT 0 and LINE 1.
    /// </summary>
    [Guid("5B8E2C47-1D9F-4A36-B7E0-C2F4A6D8E193")]
    [CyTypeMapper]
    public enum CyConnType
    {
        POINT,
        LINE,
        TERMINAL = POINT,
    }
}
