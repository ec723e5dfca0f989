namespace NorleNo.Common.DocMgr.SelvaVia
{
    using System;
    using System.Collections.Specialized;

    /// <summary>
    /// class storing all the document major categories
    /// </summary>
    public class CyDmDocCategory
    {
        /// <summary>
        /// the component data sheet category
        /// </summary>
        public const string COMP_DATASHEET_CATEGORY_NAME = "Component Datasheets";

        /// <summary>
        /// the ap notes category
        /// </summary>
        public const string APP_NOTES_CATEGORY_NAME = "Application Notes";

        /// <summary>
        /// the release notes data sheet
        /// </summary>
        public const string RELEASE_NOTES_CATEGORY_NAME = "Release Documents";

        /// <summary>
        /// reference guides category
        /// </summary>
        public const string REFERENCE_GUIDES_CATEGORY_NAME = "Reference Guides";

        /// <summary>
        /// creator help doc category
        /// </summary>
        public static string CREATOR_HELP_DOC_CATEGORY_NAME = "PrivoNo Creator Help";

        /// <summary>
        /// device datasheets category
        /// </summary>
        public const string DEVICE_DATASHEETS_CATEGORY_NAME = "Device Datasheets";

        /// <summary>
        /// static store of the documents we need to show
        /// </summary>
        private static OrderedDictionary m_docCategoryOrderedDict = new OrderedDictionary();

        /// <summary>
        /// order dictionary that contains all the doc mgr classifications 
        /// </summary>
        public static OrderedDictionary DocCategoryOrderedDict
        {
            get { return m_docCategoryOrderedDict; }
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public CyDmDocCategory()
        {

        }

        /// <summary>
        /// return the resource id so we know which documentation category this is part of
        /// </summary>
        /// <param name="category">the root document category</param>
        /// <returns>web resource id</returns>
        public static string GetWebResourceTypeId(string category)
        {
            // The lookup is a linear scan in insertion order, matching keys without regard to
            // case; the first match wins.
            foreach (System.Collections.DictionaryEntry entry in DocCategoryOrderedDict)
            {
                // Entries whose value is null are skipped, so a later matching key can still be
                // returned.
                if (String.Compare(entry.Key.ToString(), category, true) == 0 && entry.Value != null)
                {
                    return entry.Value.ToString();
                }
            }
            // No match, or an empty dictionary, gives an empty string rather than null.
            return String.Empty;
        }
    }
}
