using System.Globalization;

namespace NorleNo.Device.FitLib.Models
{
    /// <summary>
    /// Settings shared by the component customizer pages: data they store is written and read in
    /// one culture, so that it moves between machines unchanged.
    /// </summary>
    internal static class CyCustomizer
    {
        public static readonly CultureInfo DefaultCulture = CultureInfo.InvariantCulture;
    }
}
