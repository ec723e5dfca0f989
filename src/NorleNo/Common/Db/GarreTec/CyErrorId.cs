using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Error codes GarreTecName sets when a name does not parse.
    /// </summary>
    public enum CyErrorId
    {
        INVALID_NAME = 1,
        NAME_NOT_SCALAR,
        INVALID_NETNAME_SUFFIX,
        INVALID_LEFT_INDEX,
        INVALID_RIGHT_INDEX,
        INVALID_INTEGER_INDEX,
    }
}
