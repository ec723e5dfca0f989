using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;

namespace NorleNo.Gde.Schematic.Symbolcatalog
{
    /// <summary>
    /// What the catalog panel needs of the window that hosts it: the framework, and the document
    /// the catalog serves (the selected schematic or macro), which gives the bind context.
    /// </summary>
    public interface ICyCompCatalogData
    {
        WellaTo Framework { get; }

        /// <summary>The selected document when it takes components from the catalog, else null.</summary>
        ICyComponentCatalogClient GetComponentCatalogClient();
    }
}
