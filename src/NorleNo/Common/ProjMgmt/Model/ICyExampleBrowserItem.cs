/*
 * Filter tests that an example-browser item answers; PassesComponentFilter also returns the
 * matching component name through its out parameter.
 */
namespace NorleNo.Common.ProjMgmt.Model
{
    public interface ICyExampleBrowserItem
    {
        bool PassesDeviceFilter(string primaryContainerFilter);
        bool PassesKeywordFilter(string[] keywordFilters);
        bool PassesComponentFilter(string[] compNames, out string matchedCompName);
        bool SearchKeyword(bool matched, string filter);
    }
}
