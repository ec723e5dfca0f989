using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// Class that wraps the result of my the Reference Finding service.
    /// </summary>
    public class CyReferecncesResult
    {
        /// <summary>
        /// Constructs an instance of CyReferenceResult to wrap the results of the Reference Service
        /// </summary>
        /// <param name="searchInfo">Information for the token that was searched for</param>
        /// <param name="locationResult">List of CyFileLocations where the token was referenced.</param>
        public CyReferecncesResult(CyFileLocationResult searchInfo, IList<CyFileLocation1> locationResult)
        {
            // Both values are stored as given, so a null or an empty location list passes through
            // unchanged.
            SearchInfo = searchInfo;
            // The caller's list is kept as is, so anyone holding it can still add to or edit these
            // results.
            Locations = locationResult;
        }

        /// <summary>
        /// Information about the token being searched for
        /// </summary>
        public readonly CyFileLocationResult SearchInfo;

        /// <summary>
        /// List of file locations of where the token is referenced
        /// </summary>
        public readonly IList<CyFileLocation1> Locations;
    }

    /// <summary>
    /// A class that wraps a location and the word found at that location
    /// </summary>
    public class CyFileLocationResult
    {
        // What was at the desired file location
        /// <summary>
        /// The text at the specified location
        /// </summary>
        public readonly string Text;

        // The desired file location
        /// <summary>
        /// A code project queriable file location
        /// </summary>
        public readonly CyFileLocation1 Location;

        /// <summary>
        /// Constructs a FLR which maps a file location with the text that was found at that location
        /// </summary>
        /// <param name="location">File position of the text</param>
        /// <param name="text">the text that was found at the given file position</param>
        public CyFileLocationResult(CyFileLocation1 location, string text)
        {
            // Text is whatever was found at Location when searched, and is not checked against the
            // file again.
            Location = location;
            Text = text;
        }
    }
}
