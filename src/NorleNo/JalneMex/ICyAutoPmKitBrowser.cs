using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Lists the installed kits.
    /// </summary>
    public interface ICyAutoPmKitBrowser
    {
        IEnumerable<ICyAutoPmKit>   Kits                    { get; }

        /// <summary>
        /// Create a new kit project at a specified path.
        /// </summary>
        CyAutoErr                   CreateKitProject        (string kitWorkspace, string createAtPath);
    }
}
