using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Helpers for web addresses.
    /// </summary>
    public static class CyUri
    {
        /// <summary>
        /// The folder that holds what the address names: "http://h/a/b/list.xml" gives
        /// "http://h/a/b/"; an address that already ends in '/' is returned as it is.
        /// </summary>
        public static Uri GetParentUri(Uri uri)
        {
            return new Uri(uri, ".");
        }
    }
}
