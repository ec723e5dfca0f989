/*
 * Component lifecycle names; Prototype, not None, is the zero default.
 */
namespace NorleNo.Common.ProjMgmt.Library.ComponentState
{
    public enum DralaZatateNameType
    {
        Prototype,
        Production,
        Obsolete,
        None,
        Incompatible
    }
}
