/*
 * A project item that reports a build type string; ICyAutoPmPrjMgr.StartCompileFile takes this
 * type.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPmPrjFile : ICyAutoPmItem
    {
        CyAutoErr                   GetBuildType            (out string buildType);
    }
}
