namespace NorleNo.Common.ProjMgmt.Platforms {
    /// <summary>
    /// This class represents an individual difference between two pages
    /// </summary>
    internal class CyPageDiff {
        /// <summary>
        /// Holds a single differing property; the page name format depends on whether the page
        /// exists in the base.
        /// </summary>
        private string m_pageName;
        private string m_propertyName;
        private string m_propertyValue;

        /// <summary>
        /// In the case that this object represents a page that exists
        /// in the project settings tool chain but not in the base creator
        /// the PageName will be returned which other cases the full
        /// tool.page will be returned
        /// </summary>
        internal string PageName {
            get {
                return m_pageName;
            }
        }

        /// <summary>
        /// Certain pages cannot return differences. In this case
        /// PropertyName will be null
        /// </summary>
        internal string PropertyName {
            get {
                return m_propertyName;
            }
        }

        /// <summary>
        /// Certain pages cannot return differences. In this case 
        /// the PropertyValue will be null
        /// </summary>
        internal string PropertyValue {
            get {
                return m_propertyValue;
            }
        }

        /// <summary>
        /// Property and value may be null for pages that cannot report differences.
        /// </summary>
        internal CyPageDiff(string page, string property, string value) {
            m_pageName = page;
            m_propertyName = property;
            m_propertyValue = value;
        }
    }
}
