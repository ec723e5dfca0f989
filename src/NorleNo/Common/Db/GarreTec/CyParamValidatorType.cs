using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Severity of a parameter validator whose check fails. The other names are the same
    /// values under the names their callers use.
    /// </summary>
    [Guid("2A5C7E91-4B6D-4F83-9C1E-B4D6F8A0C2E5")]
    [CyTypeMapper]
    public enum CyParamValidatorType
    {
        ERROR,
        WARNING,
        INFO,
        /// <summary>An error reported by the component's design rule check, not by the parameter editor.</summary>
        DRC_ERROR,
        Error = ERROR,
        DrcError = DRC_ERROR,
        SyntaxException = ERROR,
        Warning = WARNING,
        Info = INFO,
    }
}
