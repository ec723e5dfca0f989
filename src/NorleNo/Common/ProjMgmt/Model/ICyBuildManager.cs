/*
 * A busy flag that callers can set, plus a read-only aborting state.
 */
namespace NorleNo.Common.ProjMgmt.Model
{
    internal interface ICyBuildManager
    {
        bool IsBusy { get; set; }
        bool Aborting { get; }
    }
}
