/*
 * Ranks message severity from None, which is 0, up to Error, which is 3.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Library.ComponentState
{
    public enum DralaZatateMessageType
    {
        None,

        Note,

        Warning,

        Error
    }
}
