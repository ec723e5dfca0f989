namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Called when an asynchronous generate or build finishes.
    /// </summary>
    public delegate void BuildDone(bool successful);

    public interface ICyCheckBuild
    {
        /// <summary>
        /// TimeStampFromFuture means a file dated later than now made the check unreliable.
        /// </summary>
        CyPrjMgmtBuildStatus IsProjectUpToDate();
        CyPrjMgmtBuildStatus IsCodeGenUpToDate();
        bool DoesBuildFileExist();
        // if this function returns false, the build was not started and the callback will not be called.
        bool GenerateCode(BuildDone callback);
        // if this function returns false, the build was not started and the callback will not be called.
        bool BuildProject(BuildDone callback);
        bool BuildInProgress { get; }
    } 
}
