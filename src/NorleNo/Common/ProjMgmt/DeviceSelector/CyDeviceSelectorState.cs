/*
 * Holds device selector state as a string-to-string dictionary that can be cloned and saved to and
 * read from XML. WriteXml writes a typed start element carrying version 1, then the name/value
 * list, then any extra elements kept by the misc serializer. ReadXml accepts only version 1, reads
 * the list back, and passes any remaining child elements to the misc serializer, which WriteXml
 * writes out again.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;

namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
    [CyTypeMapperAttribute]
    [Guid("597C5B74-0C46-4204-8B7F-96F3570671DC")]
    public class CyDeviceSelectorState: ICyCustomData, IXmlSerializable
    {
        #region Constants

        /// <summary>
        /// Written into the start element; ReadXml throws CyXmlUnknownVersion for any other
        /// version.
        /// </summary>
        private const int m_serializationVersion = 1;

        #endregion

        public CyDeviceSelectorState()
        {
            m_miscSerializer = new CyXmlMiscSerializer();
            m_state = new Dictionary<string, string>();
        }

        public CyDeviceSelectorState(Dictionary<string, string> state) : this()
        {
            // Copies the given dictionary, so later changes to the caller's map do not reach this
            // state.
            m_state = new Dictionary<string, string>(state);
        }

        public Dictionary<string, string> State
        {
            get { return m_state; }
        }

        #region ICyCustomData Members

        /// <summary>
        /// Tells the custom-data host to save this object as XML.
        /// </summary>
        public CySerializationMode DataType
        {
            get { return CySerializationMode.Xml; }
        }

        public string CanonicalAnchor
        {
            get { return String.Empty; }
            set { }
        }

        public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            return CyErr.Ok;
        }

        public ICyCustomData Clone()
        {
            // Entries are copied one by one; the clone gets a new misc serializer, so extra
            // elements kept from reading are not carried over.
            CyDeviceSelectorState ret = new CyDeviceSelectorState(new Dictionary<string, string>());
            foreach (KeyValuePair<string, string> pair in m_state)
            {
                ret.State.Add(pair.Key, pair.Value);
            }
            
            return ret;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        
        public void ReadXml(XmlReader reader)
        {
            string actualTag;
            int inVersion;
            // If the start element is not matched, nothing is read and the state is left
            // unchanged.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, GetType(), out actualTag, out inVersion))
            {
                switch (inVersion)
                {
                    case m_serializationVersion:
                        Deserialize(reader, actualTag);
                        break;
                    default:
                        throw new CyXmlUnknownVersion(GetType().ToString(), inVersion, reader.Depth);
                }
                // Once the content is read, the closing tag is checked and the reader moves on to
                // the next content node.
                CyXmlSerializableTools.CheckEndElement(reader, actualTag);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        /// <summary>
        /// Deserializes this object's key fields from the passed
        /// in reader.
        /// </summary>
        /// <param name="reader">the reader to read to</param>
        /// <param name="expectedEndTag">the expected end tag</param>
        private void Deserialize(XmlReader reader, String expectedEndTag)
        {
            ZalroVio.SuppressUnused(expectedEndTag);

            Dictionary<String, String> nameValList = CyXmlSerializableTools.ReadNameValList(reader);
            
            foreach (KeyValuePair<string, string> pair in nameValList)
            {
                // Add throws on a key that is already present, so reading into a state that
                // already holds one of the same keys fails.
                m_state.Add(pair.Key, pair.Value);
            }

            // If the end tag follows the name/value list directly, there is no extra data to keep.
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                return;
            }
            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);

            // Each remaining child element up to the end of this subtree is passed to the misc
            // serializer.
            while (!marker.IsDone())
            {

                String field = reader.LocalName;
                m_miscSerializer.AddData(reader);

            } //while
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(
                writer, typeof(CyDeviceSelectorState), m_serializationVersion);
            CyXmlSerializableTools.WriteNameValPairList(writer, m_state);
            // Writes back the extra elements kept during reading, after the name/value list.
            m_miscSerializer.WriteData(writer);
            writer.WriteEndElement();

        }
        #endregion

        private CyXmlMiscSerializer m_miscSerializer;

        Dictionary<string, string> m_state;
    }
}
