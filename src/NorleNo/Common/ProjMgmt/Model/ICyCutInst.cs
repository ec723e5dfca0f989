/*
 * Component instance view: component name, user-given name, design-wide flag.
 */
namespace NorleNo.Common.ProjMgmt.Model
{
    public interface ICyCutInst
    {
        string ComponentName { get; }
        string GetUserGivenName();
        bool IsDesignWideComp { get; }
    }
}
