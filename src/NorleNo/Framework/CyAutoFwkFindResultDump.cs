using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// This class is used to add a result window for search and replace results.
    /// </summary>
    public class CyAutoFwkFindResultDump : ICyFindResultWindow
    {
        /// <summary>
        /// This is the window id that is always used.
        /// </summary>
        private const int DUMMY_WINDOW_ID = 500;
        /// <summary>
        /// Plain text lines in the order the engine reports them; locations are not kept.
        /// </summary>
        private List<String> m_results;
        private bool m_done = false;

        /// <summary>
        /// This creates the find result automation object.  This is an internal
        /// so that only the framework can create it.
        /// </summary>
        internal CyAutoFwkFindResultDump()             
        {
            m_results = new List<string>();
        }

        public List<String> Results
        {
            get { return m_results; }
        }

        /// <summary>
        /// This function is used to initialize the found items.  It is call when
        /// the search is first started on this object.
        /// </summary>
        public void Init() 
        {
            // Clearing here lets one collector be reused for a new search without mixing in the
            // old lines.
            m_results.Clear();
            m_done = false;
        }

        /// <summary>
        /// This function returns the ID that is used when setting BuildResults
        /// </summary>
        public int WindowId
        {
            // Every collector reports the same id, so nothing can tell two collectors apart by
            // WindowId.
            get { return DUMMY_WINDOW_ID; }
        }

        /// <summary>
        /// This tells the module to parse the data before adding it.
        /// </summary>
        /// <param name="text">The text of the entry to add</param>
        public void NonDocLocWrite(string text) 
        {
            // Stored as given; no parsing happens in this collector.
            m_results.Add(text);            
        }

        /// <summary>
        /// This is set by the output window when everything is written.
        /// </summary>
        public bool Done
        {
            get { return m_done;  }
            set { m_done = value; }
        }

        /// <summary>
        /// This method is called from the engine to add a result to the find results.
        /// the search is first started on this object.
        /// </summary>
        /// <param name="text">The text of the entry to add</param>
        /// <param name="locs">The locations of the text</param>
        public void AddSearchResult(string text, CyDocLoc locs) 
        {
            // Only the text is kept; the location argument is ignored.
            m_results.Add(text);            
        }
        
        /// <summary>
        /// This method is called from the engine to update the search results
        /// </summary>
        /// <param name="state">Is not used.</param>
        public void UpdateResults(Object state) 
        {
        }

    };//CyAutoFwkFindResultDump
}//namespace NorleNo.Framework
