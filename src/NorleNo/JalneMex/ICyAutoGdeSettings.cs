/*
 * Toggles whether hidden components appear in the catalog.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeSettings
    {
        bool ShowHiddenCatalogComponents { get; set; }
    }
}
