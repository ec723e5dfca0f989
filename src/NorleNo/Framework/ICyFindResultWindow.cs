using System;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// This interface is common for find and replace results.
    /// </summary>
    public interface ICyFindResultWindow
    {
        /// <summary>
        /// This function is used to initialize the found items.  It is call when
        /// the search is first started on this object.
        /// </summary>
        void Init();

        /// <summary>
        /// The id that BuildResults uses to pick this result window.
        /// </summary>
        int WindowId { get; }

        /// <summary>
        /// This tells the module to parse the data before adding it.
        /// </summary>
        /// <param name="text">The text of the entry to add</param>
        void NonDocLocWrite(string text);

        /// <summary>
        /// This is set by the output window when everything is written.
        /// </summary>
        bool Done { get; set; }

        /// <summary>
        /// This method is called from the engine to add a result to the find results.
        /// the search is first started on this object.
        /// </summary>
        /// <param name="text">The text of the entry to add</param>
        /// <param name="locs">The locations of the text</param>
        void AddSearchResult(string text, CyDocLoc locs);

        /// <summary>
        /// This method is called from the engine to update the search results.
        /// </summary>
        void UpdateResults(Object state);
    };
}
