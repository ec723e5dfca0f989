using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Custom data for dependencies.
    /// 
    /// Originally dependencies were generated based on the file's location on the hard drive. This meant that
    /// if a project was checked into CVS or moved to a different directory then it would be unable to find
    /// the files. Dependencies are now from the project file, allowing it to be checked in and moved as a whole.
    /// 
    /// When a project is checked into CVS the first time, the dependencies inside the .cycdx file
    /// were relative to the path from where they were checked in. However, any index within the CYE
    /// could only be located within the project file. If that file is from someone else's computer and was
    /// cached in local CVS directory then you could open the project after the initial check in but then would
    /// not be able to make any changes to the project because there were not available dependencies.
    /// </summary>
    [CyTypeMapper]
    [System.Runtime.InteropServices.Guid("70084457-CD6A-4593-9ED0-7F6EEB432DC2")]
    public class CyDependenciesCustomData : ICyCustomData
    {
        public CyDependenciesCustomData()
        {
            // Keys are compared without regard to case, so two paths that differ only in case name
            // the same dependency entry.
            m_dict      = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            m_tempDict  = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        public CyDependenciesCustomData(CyDependenciesCustomData original)
            : this()
        {
            // The dictionaries and the path lists inside them are copied, so changing a list
            // through one object does not change the other.
            m_dict      = new Dictionary<string, List<string>>(original.m_dict, StringComparer.OrdinalIgnoreCase);
            m_tempDict  = new Dictionary<string, List<string>>(original.m_tempDict, StringComparer.OrdinalIgnoreCase);
            foreach (var key in new List<string>(m_dict.Keys))
            {
                m_dict[key] = new List<string>(m_dict[key]);
            }
            foreach (var key in new List<string>(m_tempDict.Keys))
            {
                m_tempDict[key] = new List<string>(m_tempDict[key]);
            }

            // The anchor is copied as a plain string and not through the property setter, so
            // nothing pending in the temp dictionary is turned into canonical paths here.
            m_canonicalAnchor = original.m_canonicalAnchor;
        }

        /// <summary>
        /// Get a list of all paths for a given identifier. 
        /// 
        /// If the identifier isn't found then an empty list is returned.
        /// </summary>
        /// <param name="identName"></param>
        /// <returns>List of relative paths. Not guaranteed to return an empty list if nothing is found for waling forwards compatability.</returns>
        public IEnumerable<string> GetPathsForIdentifier(string identName)
        {
            // Paths are stored in canonical form and turned back into persistent form on every
            // read. The result is always a new list, so callers cannot change the stored data
            // through it.
            List<string> pathList;
            if (!m_dict.TryGetValue(identName, out pathList))
            {
                pathList = new List<string>();
            }


            List<string> ret = new List<string>();
            foreach (var item in pathList)
            {
                string tempPath = util.CreatePersistent(item, m_canonicalAnchor);
                ret.Add(tempPath);
            }
            return ret;
        }

        /// <summary>
        /// This hands out the live dictionary and not a copy, and the setter replaces it, so any
        /// case-insensitive comparer depends on what the caller passes in.
        /// </summary>
        public Dictionary<string, List<string>> Dictionary { get { return m_dict; } set { m_dict = value; } }

        private const string m_dictNodeName = "dictName";
        private const string m_listNodeName = "listName";

        private Dictionary<string, List<string>> m_dict;
        private Dictionary<string, List<string>> m_tempDict;

        private string m_canonicalAnchor = String.Empty;
        CyXmlMiscSerializer m_miscSerializer;

        private CyPathUtil util = new CyPathUtil();

        #region ICyCustomData Members

        public CySerializationMode DataType
        {
            get { return CySerializationMode.Global; }
        }

        /// <summary>
        /// Setting the anchor also resolves everything ReadXml left in the temp dictionary. This is
        /// why DeserializationCleanup has to run after loading and before the paths are used.
        /// </summary>
        public string CanonicalAnchor
        {
            get
            {
                return m_canonicalAnchor;
            }

            set
            {
                string inStr = value;

                //mixing slashes might cause problems, so unify before we proceed.
                inStr = CyPathUtil.MakeSlashesUniform(inStr);

                // The anchor must be stored before the loop runs, because every CreateCanonical
                // call below resolves against it.
                m_canonicalAnchor = inStr;

                foreach (var item in m_tempDict.Keys)
                {
                    List<string> tempList = new List<string>();
                    CyErr errorStatus;

                    // The error status is overwritten by each call and never checked, so a path
                    // that cannot be resolved is still stored with whatever CreateCanonical
                    // returned.
                    string path = util.CreateCanonical(item, m_canonicalAnchor, out errorStatus);

                    foreach (var sublist in m_tempDict[item])
                    {
                        string subPath = util.CreateCanonical(sublist, m_canonicalAnchor, out errorStatus);
                        tempList.Add(subPath);
                    }
                    // Two loaded keys can reduce to the same canonical path. When that happens the
                    // later one replaces the earlier list rather than merging with it.
                    if (!m_dict.ContainsKey(path))
                    {
                        m_dict.Add(path, tempList);
                    }
                    else
                    {
                        m_dict[path] = tempList;
                    }
                }
                // The temp dictionary is cleared so that setting the anchor again does not add the
                // same loaded entries a second time.
                m_tempDict.Clear();
            }
        }

        public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            CyErr err = CyErr.Ok;
            CanonicalAnchor = canonicalAnchor.ToString();
            return err;
        }

        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            int version;
            string endTag;
            // If the type start element is not found, nothing is deserialized, but the end tag is
            // still checked below.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyDependenciesCustomData), out endTag, out version))
            {
                switch (version)
                {
                    case 1:    // Latest
                        Deserialize(reader, endTag);
                        break;
                    default:
                        throw new CyXmlUnknownVersion(typeof(CyDependenciesCustomData).ToString(), version, reader.Depth);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, endTag);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        private static readonly int XmlVersion = 1;

        public void Deserialize(XmlReader reader, string expectedEndTag)
        {
            // Ending the loop is left to the subtree marker, so the expected end tag is not needed
            // here.
            ZalroVio.SuppressUnused(expectedEndTag);
            CyXmlSerializableTools.ReadToContent(reader);

            CyXmlSubtreeMarker subtreeMarker = new CyXmlSubtreeMarker(reader);
            while (!subtreeMarker.IsDone())
            {
                switch (reader.LocalName)
                {
                    // An element that is not a dictionary goes to the misc serializer, which keeps
                    // it so that WriteXml can write it back out unchanged.
                    case m_dictNodeName:
                        DeserializeDictionary(reader);
                        break;
                    default:
                        // Try to capture the value just to save it. If there's a
                        // problem with the information then there's nothing to do about that.
                        m_miscSerializer.AddData(reader);
                        break;
                }
            }
        }

        private void DeserializeDictionary(XmlReader reader)
        {
            // This dictionary uses the default comparer, which is case-sensitive. A duplicate key
            // throws on Add, and it is replaced as a whole when the method finishes.
            Dictionary<string, List<string>> tempDict = new Dictionary<string, List<string>>();
            while (reader.LocalName.StringEqual(m_dictNodeName))
            {
                // Get the key/name
                string key = reader.GetAttribute(0);
                CyXmlSerializableTools.ReadToContent(reader);

                // Create the list using all of the string values in the list
                List<string> newList = new List<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, m_listNodeName));

                // Add to the dict
                tempDict.Add(key, newList);
                // There are two reads here: one moves past the list's end and one moves past the
                // end of the dictName element, which puts the reader on the next sibling.
                CyXmlSerializableTools.ReadToContent(reader);
                CyXmlSerializableTools.ReadToContent(reader);
            }
            // Loaded paths are still in persistent form at this point and only become canonical
            // when CanonicalAnchor is set.
            m_tempDict = tempDict;
            return;
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyDependenciesCustomData), XmlVersion);
            
            foreach (var item in m_dict.Keys)
            {
                
                writer.WriteStartElement(m_dictNodeName);

                // Both the key and its paths are written in persistent form relative to the
                // anchor, so the saved file stays valid when the project folder is moved.
                string key = util.CreatePersistent(item, m_canonicalAnchor);

                writer.WriteAttributeString("v", key);

                IEnumerable<string> bundledPaths = GetPathsForIdentifier(item);
                CyXmlSerializableTools.WriteStringListNoCount(writer, m_listNodeName, bundledPaths);

                writer.WriteEndElement();
            }
            // Unknown elements kept during reading are written back so that data this version does
            // not know about survives a save.
            m_miscSerializer.WriteData(writer);
            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable Members

        public ICyCustomData Clone()
        {
            return new CyDependenciesCustomData(this);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
