/*
 * Requests passed to ICyBuildable.SetupBuild: generate the API, build, rebuild or clean.
 */
namespace NorleNo.Common.ProjMgmt.Model
{
    public enum CyBuildAction
    {
        GENERATE_API,
        BUILD,
        REBUILD,
        CLEAN
    }
}
