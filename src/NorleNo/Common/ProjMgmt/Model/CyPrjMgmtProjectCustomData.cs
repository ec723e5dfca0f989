/*
 * Stores a project's custom data as versioned XML. Reading checks the type start element and its
 * version, reads the base data, skips the "properties" element and hands every other element to a
 * misc serializer. Writing follows the same order: base data, an empty properties element, then
 * the misc serializer's data.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    [Guid("7A7929F8-5E3B-4f86-A093-2D4EE6513111")]
    [CyTypeMapperAttribute]
    public class CyPrjMgmtProjectCustomData : CyCustomData
    {
        #region constants
        /// <summary>
        /// Written into every start element; ReadXml accepts only version 1.
        /// </summary>
        private static int XmlVersion = 1;
        #endregion

        private CyXmlMiscSerializer m_miscSerializer;

        public CyPrjMgmtProjectCustomData()
            : base()
        {
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            ZalroVio.SuppressUnused(expectedEndTag);

            CyXmlSubtreeMarker subtreeMarker = new CyXmlSubtreeMarker(reader);


            // Reads until the subtree marker reports the end of this element's content.
            while (!subtreeMarker.IsDone())
            {
                switch (reader.LocalName)
                {
                    case "properties":
                        // we don't have any properties now
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;

                    default:
                        // Elements other than "properties" go to the misc serializer, whose data
                        // WriteXml writes back after the properties element.
                        m_miscSerializer.AddData(reader);
                        break;
                }
            }
        }

        public override void ReadXml(XmlReader reader)
        {
            string startElement;
            int version;
            bool didRead = CyXmlSerializableTools.ReadTypeStartElement(reader, this.GetType(), out startElement, out version);
            
            // If no start element was read, the base data and body are skipped, but the end check
            // and the advance still run.
            if (didRead)
            {
                CyXmlSerializableTools.ReadToContent(reader);

                base.ReadXml(reader);

                switch (version)
                {
                    case 1:
                        this.Deserialize(reader, startElement);
                        break;
                    default:
                        // Any version other than 1 throws, reporting the type, the version found
                        // and the reader depth.
                        throw new CyXmlUnknownVersion(GetType().ToString(), version, reader.Depth);
                }
            }
            
            CyXmlSerializableTools.CheckEndElement(reader, startElement);

            CyXmlSerializableTools.ReadToContent(reader);
        }

        public override void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtProjectCustomData), XmlVersion);

            base.WriteXml(writer);            

            writer.WriteStartElement("properties");
            writer.WriteEndElement();

            m_miscSerializer.WriteData(writer);

            writer.WriteEndElement();
        }
    }
}
