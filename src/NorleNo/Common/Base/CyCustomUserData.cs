/*
 * Abstract base for custom data entries held by CyCustomData. DataType is always USER, so
 * CyCustomData.WriteXml writes these entries only while its save mode is USER. The base class
 * writes and reads the outer element, which is named from the concrete type's GUID and carries a
 * version attribute. Subclasses supply Version, Clone and the content between those tags through
 * WriteXmlContents and Deserialize.
 */
#region

using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

#endregion

namespace NorleNo.Common.Base
{
    [System.Runtime.InteropServices.Guid("573A69A4-1C37-4fbb-8A0B-6311336E4384")]
    [CyTypeMapper]
    public abstract class CyCustomUserData : ICyCustomData
    {
        
        protected abstract int Version { get; }

        #region ICyCustomData Members

        public abstract CyErr DeserializationCleanup(CyAbsPath canonicalAnchor);

        public CySerializationMode DataType
        {
            get { return CySerializationMode.USER; }
        }

        public string CanonicalAnchor
        {
            // The getter always returns an empty string; a set value reaches subclasses only
            // through SetCanonicalAnchor, which does nothing unless overridden.
            get { return String.Empty; }
            set
            {
                SetCanonicalAnchor(value);
            }
        }
        protected virtual void SetCanonicalAnchor(string anchor)
        {
            
        }

        #endregion

        #region ICyCloneable Members

        public abstract ICyCustomData Clone();

        #endregion

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            throw new NotImplementedException();
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            string expectedEndTag;
            int version;
            // GetType() is the concrete subclass, so each subclass needs its own GUID known to the
            // type mapper, or this throws.
            bool ret = CyXmlSerializableTools.ReadTypeStartElement(reader, GetType(), out expectedEndTag, out version);
            if (ret)
            {
                Deserialize(version, reader, expectedEndTag);
                // Deserialize must leave the reader on this element's end tag, or CheckEndElement
                // throws.
                CyXmlSerializableTools.CheckEndElement(reader, expectedEndTag);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // WriteTypeStartElement throws unless the concrete type itself declares exactly one
            // Guid attribute; inherited attributes are not counted.
            CyXmlSerializableTools.WriteTypeStartElement(writer, GetType(), Version);
            WriteXmlContents(writer);
            writer.WriteEndElement();
        }
        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        protected CyCustomUserData()
        {
        }

        protected abstract void Deserialize(int version, XmlReader reader, string expectedTag);

        protected abstract void WriteXmlContents(XmlWriter writer);
    }
}
