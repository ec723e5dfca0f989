/*
 * Gives the index of each new-project wizard page, so callers can move to a page without
 * hard-coding the page order.
 */
namespace NorleNo.Common.ProjMgmt.GUI
{
    public interface ICyNewPrjWizardPageNavigator
    {
        int PageIndexProjectType { get; }
        int PageIndexProjectTemplate { get; }
        int PageIndexCodeExample { get; }
        int PageIndexMyTemplateProject { get; }
        int PageIndexLibraryProjectProccessors { get; }
        int PageIndexTargetIDE { get; }
        int PageIndexCreateProject { get; }
    }
}
