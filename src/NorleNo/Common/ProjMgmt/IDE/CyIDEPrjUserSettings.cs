/*
 * Keeps per-project IDE export settings: the path most recently exported to, plus a list of the
 * paths exported so far. Assigning LastExportedPath also appends that path to the list unless the
 * list already holds it. The settings are saved as XML under version 1, with the last path as an
 * attribute and the list as child content, and loading reads the same layout back. Clone goes
 * through the private copy constructor, so the copy gets its own list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.Xml;

using System.Xml.XPath;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.IDE
{
    [Guid("8B7054C8-EE0E-4f1f-82FC-855E0B008A8F")]
    [CyTypeMapper]
    class CyIDEPrjUserSettings : CyCustomUserData
    {
        #region Constructors
        public CyIDEPrjUserSettings()
        {
            m_lastExportedPath = string.Empty;
            m_exportedPaths = new List<string>();
        }

        /// <summary>
        /// Used only by Clone. The list is copied into a new List, so adding a path to the clone
        /// leaves the original's list unchanged.
        /// </summary>
        private CyIDEPrjUserSettings (CyIDEPrjUserSettings other)
        {
            m_lastExportedPath = other.m_lastExportedPath;
            m_exportedPaths = new List<string>(other.m_exportedPaths);
        }
        #endregion

        #region Serializable Methods
        /// <summary>
        /// The version stored with the data picks the reader; only 1 is handled, matching Version
        /// below, and any other number throws with the type name and reader depth.
        /// </summary>
        protected override void Deserialize(int version, XmlReader reader, string expectedTag)
        {
            switch(version)
            {
            case 1:
                Deserialize_v1(reader);
                break;
            default:
                throw new CyXmlUnknownVersion(GetType().ToString(), version, reader.Depth);
            }
        }

        /// <summary>
        /// Nothing needs resolving against the anchor after loading, so the result is always Ok.
        /// </summary>
        public override CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            CyErr err = CyErr.Ok;

            return err;
        }
        
        /// <summary>
        /// Reads the LastExported attribute and the path list. A missing attribute leaves
        /// LastExportedPath empty after loading.
        /// </summary>
        private void Deserialize_v1(XmlReader reader)
        {
            // Read while the reader is still on the start element, because XmlReader.GetAttribute
            // only sees attributes of the element it is positioned on.
            string lastPath = reader.GetAttribute(LAST_PATH_KEY);
            CyXmlSerializableTools.ReadToContent(reader);
            // The list is replaced, not merged, and the last path is stored straight into the
            // field below, so after loading it need not appear in the list.
            m_exportedPaths = new List<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, PATHS_KEY));
            m_lastExportedPath = lastPath ?? string.Empty;
            CyXmlSerializableTools.ReadToContent(reader);
        }

        protected override void WriteXmlContents(XmlWriter writer)
        {
            writer.WriteAttributeString(LAST_PATH_KEY, LastExportedPath);
            CyXmlSerializableTools.WriteStringListNoCount(writer, PATHS_KEY, ExportedPaths);
        }
        
        protected override int Version { get { return 1; } }


        public override ICyCustomData Clone()
        {
            return new CyIDEPrjUserSettings(this);
        }
        #endregion

        #region properties
        public string LastExportedPath
        {
            get
            {
                return m_lastExportedPath;
            }

            // Duplicates are found with List.Contains, which compares strings case-sensitively:
            // setting "C:\out" twice leaves one entry, while "C:\OUT" then adds a second.
            set
            {
                m_lastExportedPath = value;
                if(!m_exportedPaths.Contains(m_lastExportedPath))
                {
                    m_exportedPaths.Add(m_lastExportedPath);
                }
            }
        }

        public IEnumerable<string> ExportedPaths
        {
            // Returns the live list, not a snapshot, so later setter calls show up in an
            // enumeration already handed out.
            get { return m_exportedPaths; }
        }

        public int Count
        {
            get { return m_exportedPaths.Count; }
        }
        #endregion

        #region members
        private const string PATHS_KEY = "ExportedPaths";

        private const string LAST_PATH_KEY = "LastExported";

        private string m_lastExportedPath;
        private List<string> m_exportedPaths;
        #endregion
    }
}
