/*
 * Holds the margin indicators of a document as global custom data and carries them to and from
 * XML. WriteXml stamps the stored canonical anchor onto each serializable indicator and writes
 * them under an "indicators" element. After them it writes any unrecognised elements kept from an
 * earlier read. ReadXml checks the type version, rebuilds the list from that element and hands
 * every other child element to the same misc serializer, so that element is written out again on
 * the next save.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Summary description for CyBookmarkData.
    /// </summary>
    [System.Runtime.InteropServices.Guid("5F2BE1A5-0687-4501-BB8C-CF21CB8211BF")]
    [CyTypeMapper]
    public class CyBookmarkData : List<ICyMarginIndicator>, ICyCustomData
    {
        /// <summary>
        /// Type.GUID returns the value given in the Guid attribute above, which TypeGuid reports as
        /// the identity of this data type.
        /// </summary>
        private static readonly Guid m_guid = typeof(CyBookmarkData).GUID;
        public Guid TypeGuid { get { return m_guid; } }

        /// <summary>
        /// Version number written by WriteXml; ReadXml accepts only version 1, so raising this
        /// needs a matching case there.
        /// </summary>
        private readonly int m_version = 1;
        private const string m_indicatorTag = "indicators";
        
        /// <summary>
        /// Keeps child elements that Deserialize does not recognise, so WriteXml can write them
        /// back out after the indicators.
        /// </summary>
        CyXmlMiscSerializer m_miscSerializer;

        public CyBookmarkData()
        {
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        /// <summary>
        /// Copies the document manager's bookmark indicators into the list. The anchor goes into
        /// the field directly, so the items' own anchors are not changed here; WriteXml sets them
        /// when saving.
        /// </summary>
        public CyBookmarkData(CyDocumentManager docMgr, string canonicalAnchor) : this()
        {
            AddRange(docMgr.GetIndicators<CyBookmark>());
            m_canonicalAnchor = canonicalAnchor;
        }

        #region ICloneable Members
        /// <summary>
        /// The new list holds the same indicator objects rather than copies, so a change made to an
        /// indicator is seen through both lists.
        /// </summary>
        public ICyCustomData Clone()
        {
            CyBookmarkData retVal = new CyBookmarkData();
            foreach (var item in this)
            {
                retVal.Add(item);
            }
            return retVal;
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion
        #region ICyCustomData Members
        public CySerializationMode DataType
        {
            get { return CySerializationMode.Global; }
        }

        private string m_canonicalAnchor;
        public string CanonicalAnchor
        {
            get { return m_canonicalAnchor; }
            // Setting the anchor pushes it to every indicator already in the list; indicators
            // added later keep their own anchor until this is set again or WriteXml runs.
            set
            {
                foreach (var item in this)
                {
                    item.CanonicalAnchor = value;
                }
                m_canonicalAnchor = value;
            }
        }
        #endregion
        #region IXmlSerializable Members
        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Reads children of the current element until the subtree marker reports the end: an
        /// indicators element is read by DeserializeIndicators followed by ReadToContent, and
        /// anything else goes to the misc serializer.
        /// </summary>
        private void Deserialize(XmlReader reader)
        {
            CyXmlSerializableTools.ReadToContent(reader);

            CyXmlSubtreeMarker subtreeMarker = new CyXmlSubtreeMarker(reader);
            while (!subtreeMarker.IsDone())
            {
                switch (reader.LocalName)
                {
                    case m_indicatorTag:
                        DeserializeIndicators(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    default:
                        m_miscSerializer.AddData(reader);
                        break;
                }
            }
        }

        private void DeserializeIndicators(XmlReader reader)
        {
            // An empty indicators element has no children, so nothing is read and the list stays
            // as it is.
            if (reader.IsEmptyElement)
            {
                return;
            }

            List<IXmlSerializable> indicators = CyXmlSerializableTools.ReadXmlListNoCount(reader, m_indicatorTag);
            foreach (IXmlSerializable item in indicators)
            {
                ICyMarginIndicator indicator = item as ICyMarginIndicator;
                // An element that deserializes into a type not implementing ICyMarginIndicator
                // stops the read, reporting the type found and the type expected.
                if (indicator == null)
                {
                    throw new CyBookmarkDataWrongType(item.GetType().ToString(), typeof(ICyMarginIndicator).ToString());
                }
                Add(indicator);
            }
        }

        [Serializable]
        public class CyBookmarkDataWrongType : Exception
        {
            public CyBookmarkDataWrongType():base(){}
            public CyBookmarkDataWrongType(string msg):base(msg){}
            public CyBookmarkDataWrongType(string msg, Exception innerException):base(msg, innerException){}
            protected CyBookmarkDataWrongType(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context){}

            internal CyBookmarkDataWrongType(string got, string expected) : base(String.Format(CyPrjMgmtResource.XmlBookmarkWrongDataType, got, expected)){}
        }

        public void ReadXml(XmlReader reader)
        {
            string endTag;
            int version;
            // Only version 1 is understood; any other version throws with the type, version and
            // reader depth. If the start element call returns false no body is read, but the end
            // tag is still checked and the reader advanced.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, GetType(), out endTag, out version))
            {
                switch (version)
                {
                    case 1:    // Latest
                        Deserialize(reader);
                        break;
                    default:
                        throw new CyXmlUnknownVersion(GetType().ToString(), version, reader.Depth);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, endTag);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyBookmarkData), m_version);

            List<IXmlSerializable> indicators = new List<IXmlSerializable>();
            foreach (var item in this)
            {
                // Indicators that do not implement ICySerializableMarginIndicator are left out of
                // the output, so reading it back yields only those.
                ICySerializableMarginIndicator tempIndicator = item as ICySerializableMarginIndicator; 
                if (tempIndicator != null)
                {
                    // Each written indicator receives this object's anchor before it is
                    // serialized, which also changes the live item.
                    item.CanonicalAnchor = m_canonicalAnchor;
                    indicators.Add(tempIndicator);
                }
            }            
            CyXmlSerializableTools.WriteSerializableListNoCount(writer, m_indicatorTag, indicators);

            m_miscSerializer.WriteData(writer);
            writer.WriteEndElement();
        }
        #endregion

        #region ICyCustomData Members

        /// <summary>
        /// The anchor argument is not used and Ok is returned.
        /// </summary>
        public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            CyErr err = CyErr.Ok;
            return err;
        }

        #endregion
    }
}
