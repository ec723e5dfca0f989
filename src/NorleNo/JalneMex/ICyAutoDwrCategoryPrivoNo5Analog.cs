/*
 * Extends the PrivoNo3 analog category with PrivoNo5 location and access-point views, plus a query
 * for valid Sar locations.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoDwrCategoryPrivoNo5Analog : ICyAutoDwrCategoryPrivoNo3Analog
    {
        ICyAutoPrivoNo5FfbLocations PrivoNo5FfbLocations { get; }

        ICyAutoPrivoNo5AccessPoints PrivoNo5AccessPoints { get; }

        CyAutoErr GetValidSarLocations(out List<object> locations);
    }
}
