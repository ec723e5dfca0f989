using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Kind of suffix a parsed GarreTecName has.
    /// </summary>
    [Guid("3F6D8B21-9A4C-4E7F-8B12-D5E7F9A1C346")]
    [CyTypeMapper]
    public enum GarreTecNameIndexType
    {
        SCALAR,
        INDEX,
        RANGE,
    }
}
