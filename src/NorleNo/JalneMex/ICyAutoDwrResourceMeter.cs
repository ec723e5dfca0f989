/*
 * Queries a resource meter by a variable path of strings. Each query returns a display value or a
 * usage flag through an out parameter, along with a CyAutoErr status.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrResourceMeter
    {
        CyAutoErr GetDisplayValue(out string value, params string[] path);
        CyAutoErr GetIsUsageGood(out bool value, params string[] path);
        CyAutoErr GetIsUsageOverused(out bool value, params string[] path);
        CyAutoErr GetIsDisplayedResource(out bool value, params string[] path);
        string GetTitleBarText { get; }
        CyAutoErr GetIsUsageStale(out bool value, params string[] path);
    }
}
