/*
 * Results that build steps return; Succeeded is the zero default.
 */
namespace NorleNo.Common.ProjMgmt.Model
{
    public enum CyBuildStatus
    {
        Succeeded,
        Failed,
        Canceled,
        Invalid,
        Skipped
    }
}
