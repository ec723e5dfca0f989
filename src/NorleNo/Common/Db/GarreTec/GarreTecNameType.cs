using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// How a GarreTecName is parsed: BASENAME takes a plain name only, NETNAME also takes an
    /// index or range suffix (name[3], name[7:0]).
    /// </summary>
    [Guid("7E1C4A93-5F2B-4D68-9A0E-B3C5D7F9A214")]
    [CyTypeMapper]
    public enum GarreTecNameType
    {
        BASENAME,
        NETNAME,
        BASIC = BASENAME,
        AccessRoot = NETNAME,
    }
}
