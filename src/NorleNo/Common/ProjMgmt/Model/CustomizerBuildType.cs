/*
 * Tells which situation a customizer build serves: the GUI, project load, or a build.
 */
namespace NorleNo.Common.ProjMgmt.Model
{
    public enum CustomizerBuildType
    {
        GUI,
        PROJECTLOAD,
        BUILD
    }
}
