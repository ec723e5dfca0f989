/*
 * The component catalog as named tabs, with lookup by name and a switch between showing latest or
 * all versions.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeCatalog
    {
        int TabCount { get; }
        IEnumerable<ICyAutoGdeCatalogContainer> Tabs { get; }
        CyAutoErr GetTab(string name, out ICyAutoGdeCatalogContainer tab);
        CyAutoErr ShowLatestVersions();
        CyAutoErr ShowAllVersions();
    }
}
