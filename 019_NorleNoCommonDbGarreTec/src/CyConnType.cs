using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// What kind of connection an ICyConnectable makes: at a point, along a line, or as a terminal.
    /// </summary>
    [Guid("5B8E2C47-1D9F-4A36-B7E0-C2F4A6D8E193")]
    [CyTypeMapper]
    public enum CyConnType
    {
        POINT,
        LINE,
        TERMINAL,
    }
}
