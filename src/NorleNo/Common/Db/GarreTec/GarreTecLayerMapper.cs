using System;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Names of the sheet layers, as archived with shapes, so a file keeps its layers when the
    /// layer numbers change.
    /// </summary>
    public static class GarreTecLayerMapper
    {
        public static string LayerToName(GarreTecLayer layer)
        {
            return layer.ToString();
        }

        /// <summary>
        /// The name of a layer number written by the first file version (same numbering).
        /// </summary>
        public static string LegacyToName(GarreTecLayer layer)
        {
            return Enum.IsDefined(typeof(GarreTecLayer), layer) ? layer.ToString() : GarreTecLayer.Default.ToString();
        }

        /// <summary>
        /// The layer of a name; an unknown or missing name gives the default layer.
        /// </summary>
        public static GarreTecLayer NameToLayer(string name)
        {
            GarreTecLayer layer;
            return !String.IsNullOrEmpty(name) && Enum.TryParse(name, true, out layer) ? layer : GarreTecLayer.Default;
        }
    }
}
