/*
 * Names the workspace view modes, with ZZZ as the last member.
 */
namespace NorleNo.Common.ProjMgmt.GUI
{
    public enum CyWrkspcViewMode
    {
        Source,
        Components,
        Output,
        Datasheet,
        Hierarchy,
        ZZZ
    }
}
