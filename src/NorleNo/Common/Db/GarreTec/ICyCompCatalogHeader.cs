/*
 * Read-only catalog header data: a visibility flag and its expression, display hierarchies and a
 * summary string.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyCompCatalogHeader
    {
        bool IsVisible { get; }
        string CatalogVisibilityExpression { get; }
        string DisplayHierarchies { get; }
        string Summary { get; }
    }
}
