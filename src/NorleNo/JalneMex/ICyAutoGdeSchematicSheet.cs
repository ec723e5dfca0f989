using System.Collections.Generic;
using System.Drawing;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// If the document containing this schematic sheet is not a schematic doc or if
    /// some other error occurs, these functions will return an error.
    /// </summary>
    public interface ICyAutoGdeSchematicSheet : ICyAutoGdeGdeSheet, ICyAutoGdeTermSheet, ICyAutoGdeWireSheet
    {
        /// <summary>
        /// Places the catalog entry on the sheet at the given location.
        /// </summary>
        CyAutoErr AddCatalogEntry(PointF location, ICyAutoGdeCatalogEntry entry);
        /// <summary>
        /// This overload also returns the instances that placing the entry produced.
        /// </summary>
        CyAutoErr AddCatalogEntry(PointF location, ICyAutoGdeCatalogEntry entry, out IEnumerable<ICyAutoGdeInst> addedInsts);
    }
}
