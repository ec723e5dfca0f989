using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Analog routing category; the two location sets cover FFB blocks and access points
    /// separately.
    /// </summary>
    public interface ICyAutoDwrCategoryPrivoNo3Analog : ICyAutoDwrCategoryAnalog
    {
        ICyAutoPrivoNo3FfbLocations PrivoNo3FfbLocations { get; }

        ICyAutoPrivoNo3AccessPoints PrivoNo3AccessPoints { get; }

        /* Only FFB objects are placed directly into the routing device style database. Access points are just
         * locations used for some calculations and user input.
         */
        CyAutoErr GetValidLpfLocations(out List<object> locations);
        /// <summary>
        /// Each Get...Locations call returns opaque location objects for one block kind.
        /// </summary>
        CyAutoErr GetValidCompLocations(out List<object> locations);
        CyAutoErr GetValidCapsLocations(out List<object> locations);
        CyAutoErr GetValidScLocations(out List<object> locations);
        CyAutoErr GetValidDacLocations(out List<object> locations);
        CyAutoErr GetValidDsmLocations(out List<object> locations);
        CyAutoErr GetValidOpampLocations(out List<object> locations);
    }
}
