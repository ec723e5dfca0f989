/*
 * Two block change actions: UPDATE as 0 and REMOVE as 1.
 */
namespace NorleNo.Common.ProjMgmt.Library
{
    public enum CyBlockChangeAction
    {
        UPDATE = 0,
        REMOVE = 1
    }
}
