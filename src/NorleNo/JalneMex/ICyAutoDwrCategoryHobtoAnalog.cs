using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Analog category for devices whose fixed-function blocks are queried by type name and
    /// instance index.
    /// </summary>
    public interface ICyAutoDwrCategoryHobtoAnalog : ICyAutoDwrCategoryAnalog
    {
        /// <summary>
        /// Lists the FFB type names that GetValidInstances and GetLocation accept.
        /// </summary>
        CyAutoErr GetValidFfbs(out IList<string> ffbTypes);

        // This is a 0 based index, and a list is returned because the hardware may support 
        // more than one instance of a specific FFB type.
        CyAutoErr GetValidInstances(string ffbType, out IList<int> indicies);

        // Returns a HobtoLocationInfo object from hobto_defs.cs (not JalneMex assembly.)
        CyAutoErr GetLocation(string ffbType, int index, out object location);
    }
}
