/*
 * Loads default settings for a component catalog from an XML file: a documentation path, key/value
 * filters, default components and components to list on a middleware tab. Load parses the file,
 * may schema-check it, and sorts the children of the top-level element by name. It builds an
 * instance through the private constructor, using ParseDefaultComponents to turn each component
 * section into one dictionary per group element. GetDefaultWithFilteredComp derives an instance
 * whose default components match one key/value pair, caching the last result, and Merge joins two
 * instances into a new one. Load and Merge return an error result instead of throwing.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using NorleNo.Common.Base;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyPdscDefaults
    {
        /// <summary>
        /// Cache for GetDefaultWithFilteredComp, valid only for the attribute held in
        /// m_compFilterAttr.
        /// </summary>
        private CyPdscDefaults m_defaultWithFilteredComp;
        private KeyValuePair<string, string> m_compFilterAttr;

        /// <summary>
        /// Stores the given lists without copying them. Instances built by filtering or merging
        /// therefore share list or dictionary objects with their sources.
        /// </summary>
        private CyPdscDefaults(List<KeyValuePair<string, string>> defaultFilters, List<Dictionary<string, string>> defaultComponents,
            List<Dictionary<string, string>> middlewareComponents, string defaultDocumentationPath)
        {
            DefaultFilters = defaultFilters;
            DefaultComponents = defaultComponents;
            DefaultDocumentationPath = defaultDocumentationPath;
            MiddlewareComponents = middlewareComponents;
        }

        /// <summary>
        /// Readonly covers only the references; the lists and dictionaries can still be modified,
        /// and such changes show in every instance sharing them.
        /// </summary>
        public readonly List<KeyValuePair<string, string>> DefaultFilters;
        public readonly List<Dictionary<string, string>> DefaultComponents;
        public readonly List<Dictionary<string, string>> MiddlewareComponents;
        public readonly string DefaultDocumentationPath;

        /// <summary>
        /// isCyData picks the data-file opener; false opens the path directly as a read-only file.
        /// </summary>
        public static CyRsltOrErr<CyPdscDefaults> Load(string file, bool isCyData=true)
        {
            try
            {
                using (Stream stream = isCyData
                    ? CyDcDeviceParams.OpenCyDataFileStream(file)
                    : new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(stream);

                    // Schema checking happens only when an application instance exists. Each
                    // validation message is appended with no separator, and any one of them makes
                    // Load return an error.
                    if (CyApp.Current != null)
                    {
                        StringBuilder errs = new StringBuilder();
                        string dtdLocation = Path.Combine(CyApp.Current.InstallLocation, "dtd", "cypdscdefaults.xsd");
                        doc.Schemas.Add("http://galdenia.com/xsd/PdscDefaults", dtdLocation);
                        doc.Validate((s, e) => { errs.Append("Validation error: " + e.Message); });
                        if (errs.Length > 0)
                        {
                            return new CyRsltOrErr<CyPdscDefaults>(new CyErr(errs.ToString()));
                        }
                    }

                    var defaultFilters = new List<KeyValuePair<string, string>>();
                    var defaultComponents = new List<Dictionary<string, string>>();
                    var middlewareComponents = new List<Dictionary<string, string>>();
                    string defaultDocumentationPath = string.Empty;
                    // Only element children of the document are walked, which skips the XML
                    // declaration and comments. For each, the direct children are matched by exact
                    // name, and any other child name is ignored.
                    foreach (XmlNode elm in doc.ChildNodes)
                    {
                        if (elm is XmlElement)
                        {
                            foreach (XmlNode child in elm.ChildNodes)
                            {
                                switch (child.Name)
                                {
                                    case "defaultDocumentation":
                                        {
                                            XmlAttribute path = child.Attributes["path"];
                                            if (path != null)
                                            {
                                                // A repeated defaultDocumentation element overwrites
                                                // the path, so the last one with a path attribute
                                                // wins.
                                                defaultDocumentationPath = path.Value;
                                            }
                                        }
                                        break;
                                    case "defaultFilters":
                                        {
                                            foreach (XmlNode group in child.ChildNodes)
                                            {
                                                // Each element child with both key and value
                                                // attributes becomes one filter. Pairs keep document
                                                // order, and repeated keys are all kept, unlike in
                                                // component dictionaries.
                                                if (group is XmlElement)
                                                {
                                                    XmlAttribute key = group.Attributes["key"];
                                                    XmlAttribute value = group.Attributes["value"];
                                                    if (key != null && value != null)
                                                    {
                                                        defaultFilters.Add(new KeyValuePair<string, string>(key.Value, value.Value));
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    case "defaultComponents":
                                        {
                                            // Both component sections use the same group parser,
                                            // and repeated sections append to the same list.
                                            defaultComponents.AddRange(ParseDefaultComponents(child));
                                        }
                                        break;
                                    case "showOnMiddlewareTab":
                                        {
                                            middlewareComponents.AddRange(ParseDefaultComponents(child));
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    return new CyRsltOrErr<CyPdscDefaults>(new CyPdscDefaults(defaultFilters, defaultComponents, middlewareComponents,
                        defaultDocumentationPath));
                }
            }
            catch (Exception e)
            {
                return new CyRsltOrErr<CyPdscDefaults>(new CyErr(e));
            }
        }

        /// <summary>
        /// Runs lazily as an iterator. Its work, and any exception, such as a repeated key within
        /// one group making Add throw, happen during the AddRange call in Load, inside its try.
        /// </summary>
        private static IEnumerable<Dictionary<string, string>> ParseDefaultComponents(XmlNode child)
        {
            foreach (XmlNode group in child.ChildNodes)
            {
                if (group is XmlElement)
                {
                    var dict = new Dictionary<string, string>();
                    foreach (XmlNode keyValuePair in group.ChildNodes)
                    {
                        if (keyValuePair is XmlElement)
                        {
                            XmlAttribute key = keyValuePair.Attributes["key"];
                            XmlAttribute value = keyValuePair.Attributes["value"];
                            if (key != null && value != null)
                            {
                                dict.Add(key.Value, value.Value);
                            }
                        }
                    }
                    // A group with no complete key/value pair yields nothing, so no empty
                    // dictionary is ever returned.
                    if (dict.Count > 0)
                    {
                        yield return dict;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds only when nothing is cached or the attribute differs from the cached one,
        /// compared by key and value. For example, calling twice with the same pair returns the
        /// same instance, while switching to a different pair replaces the cache. A component
        /// matches when it has the key and its value equals the attribute value by ordinal string
        /// comparison.
        /// </summary>
        public CyPdscDefaults GetDefaultWithFilteredComp(KeyValuePair<string, string> attribute)
        {
            if (m_defaultWithFilteredComp == null || !m_compFilterAttr.Equals(attribute))
            {
                List<Dictionary<string, string>> filtered = DefaultComponents.FindAll(item =>
                      item.ContainsKey(attribute.Key) && item[attribute.Key] == attribute.Value);

                m_defaultWithFilteredComp = new CyPdscDefaults(this.DefaultFilters, filtered, this.MiddlewareComponents,
                    DefaultDocumentationPath);
                m_compFilterAttr = attribute;
            }
            return m_defaultWithFilteredComp;
        }

        public CyRsltOrErr<CyPdscDefaults> Merge(CyPdscDefaults other)
        {
            // Two non-empty paths must be equal; an empty path on either side never conflicts.
            if (!string.IsNullOrEmpty(DefaultDocumentationPath) && !string.IsNullOrEmpty(other.DefaultDocumentationPath)
                && DefaultDocumentationPath != other.DefaultDocumentationPath)
            {
                return
                    new CyRsltOrErr<CyPdscDefaults>(
                        new CyErr("Cannot merge defaults with different default documentation paths " + DefaultDocumentationPath +
                        " and " + other.DefaultDocumentationPath));
            }

            // This instance's path wins when set, else the other's, so merging an empty path with
            // a set one keeps the set one.
            string defaultDocPath = string.IsNullOrEmpty(DefaultDocumentationPath)
                ? other.DefaultDocumentationPath
                : DefaultDocumentationPath;

            // Each new list holds this instance's entries first and then the other's. No
            // duplicates are removed, and the component dictionaries themselves are shared, not
            // copied.
            var mergedDefaultFilters = new List<KeyValuePair<string, string>>(DefaultFilters);
            mergedDefaultFilters.AddRange(other.DefaultFilters);

            var mergedDefaultComponents = new List<Dictionary<string, string>>(DefaultComponents);
            mergedDefaultComponents.AddRange(other.DefaultComponents);

            var mergedMiddlewareComponents = new List<Dictionary<string, string>>(MiddlewareComponents);
            mergedMiddlewareComponents.AddRange(other.MiddlewareComponents);

            return
                new CyRsltOrErr<CyPdscDefaults>(new CyPdscDefaults(mergedDefaultFilters, mergedDefaultComponents,
                    mergedMiddlewareComponents, defaultDocPath));
        }
    }
}
