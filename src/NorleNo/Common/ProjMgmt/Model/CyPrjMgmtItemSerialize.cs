/*
 * Captures a project management item's display name, a persistent name string and its hidden and
 * added-by-code-generation flags, and writes or reads them as one XML element. The public
 * constructor takes a snapshot of a live item. The protected constructor, used by Deserialize or
 * by derived types, builds an empty instance that ReadXml then fills from a reader. Name and
 * persistent name are stored as attributes, and each flag is a child element holding a v
 * attribute. The shared type start helpers stamp the element with the format version, and versions
 * 1 and 2 both read back.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Serialization class for CyPrjMgmtItem
    /// </summary>
    [Guid("31768F72-0253-412b-AF77-E7DBA74D1330"), CyTypeMapper]
    public class CyPrjMgmtItemSerialize : IXmlSerializable
    {
        /// <summary>
        /// Format version stamped by WriteXml. ReadXml accepts 1 and 2 and throws
        /// CyXmlUnknownVersion for any other value.
        /// </summary>
        const int VERSION = 2;

        #region constants
        const string TAG_HIDDEN = "Hidden";
        const string TAG_ADDED_BY_CODEGEN = "AddedByCodeGen";
        #endregion constants

        /// <summary>
        /// Name and PersistentName have protected setters so derived serialize types can fill them.
        /// Hidden and AddedByCodeGen can only be set inside this class.
        /// </summary>
        public string Name { get; protected set; }
        public string PersistentName { get; protected set; }
        public bool Hidden { get; private set; }
        public bool AddedByCodeGen { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public CyPrjMgmtItemSerialize(CyPrjMgmtItem item)
        {
            //generic stuff common to all items
            Name = item.DisplayName;
            const CyPersistentFlags PERSIST_OPTION = CyPersistentFlags.Canonical | CyPersistentFlags.Relative;
            const CyPersistentFlags DONT_PERSIST_OPTION = CyPersistentFlags.Canonical | CyPersistentFlags.Absolute;

            ICyPrjMgmtPersister persister = item.Persister;

            // A persister that asks for canonical paths yields a relative persistent name. No
            // persister, or one that does not ask, yields an absolute one. Both forms carry the
            // Canonical flag.
            CyPersistentFlags persistMethod = (persister != null && persister.SerializeAsCanonicalPaths) ? PERSIST_OPTION : DONT_PERSIST_OPTION;
            PersistentName = item.CalcPersistentNameString(persistMethod);

            Hidden = item.Hidden;
            AddedByCodeGen = item.AddedByCodeGen;
        }

        /// <summary>
        /// Creates an instance with default property values, to be filled by ReadXml.
        /// </summary>
        protected CyPrjMgmtItemSerialize()
        {
        }

        /// <summary>
        /// Expects the reader to be on this type's start element. After ReadXml the reader has
        /// moved past the element's end.
        /// </summary>
        internal static CyPrjMgmtItemSerialize Deserialize(XmlReader reader)
        {
            CyPrjMgmtItemSerialize item = new CyPrjMgmtItemSerialize();
            item.ReadXml(reader);

            return item;
        }


        #region "Xml Serialization"
        public virtual XmlSchema GetSchema() { return null; }

        /// <summary>
        /// Attributes are read first, while the reader still sits on the start element, and the
        /// child elements are walked after that. If ReadTypeStartElement returns false nothing is
        /// read and the properties keep their current values, but the end-element check and the
        /// advance at the end still run.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            int inVersion;
            string elementName;
            if(CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyPrjMgmtItemSerialize), out elementName, out inVersion))
            {
                switch(inVersion)
                {
                    // Versions 1 and 2 share one layout, so both fall through to the same reading
                    // code.
                    case 2:
                    case 1:
                        Name = reader["name"];
                        PersistentName = reader["persistent"];

                        // A self-closing element has no children, so the loop is skipped and both
                        // flags stay at their current values, which are false for a fresh
                        // instance.
                        if(!reader.IsEmptyElement)
                        {
                            CyXmlSerializableTools.ReadToContent(reader);

                            CyXmlSubtreeMarker marker = new CyXmlSubtreeMarker(reader);
                            // Child elements other than Hidden and AddedByCodeGen are skipped
                            // whole, along with their content.
                            while(marker.IsDone() == false)
                            {
                                if(TAG_HIDDEN == reader.LocalName ||
                                   TAG_ADDED_BY_CODEGEN == reader.LocalName)
                                {
                                    bool value;
                                    string stringValue = reader["v"];
                                    // The v attribute must match bool.FalseString or
                                    // bool.TrueString as compared by CyBasic.StringEqual. Any
                                    // other value throws CyXmlUnexpectedType with the expected
                                    // strings and the current depth.
                                    if(CyBasic.StringEqual(stringValue, bool.FalseString))
                                        value = false;
                                    else if(CyBasic.StringEqual(stringValue, bool.TrueString))
                                        value = true;
                                    else
                                        throw new CyXmlUnexpectedType(stringValue, bool.TrueString + " or " + bool.FalseString, reader.Depth);

                                    if(TAG_HIDDEN == reader.LocalName)
                                    {
                                        Hidden = value;
                                    }
                                    else if(TAG_ADDED_BY_CODEGEN == reader.LocalName)
                                    {
                                        AddedByCodeGen = value;
                                    }

                                    // Advances the reader so the next pass of the loop sees the
                                    // node after this flag element.
                                    CyXmlSerializableTools.ReadToContent(reader);
                                }
                                else
                                {
                                    // Skip leaves the reader on the node after the skipped
                                    // element, which may be whitespace. MoveToContent then steps
                                    // on to the next element or end tag, so the tag comparison
                                    // sees a real node.
                                    reader.Skip();
                                    reader.MoveToContent();
                                }
                            }
                        }
                        break;
                    default:
                        throw new CyXmlUnknownVersion(typeof(CyPrjMgmtItemSerialize).ToString(), inVersion, reader.Depth);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, elementName);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtItemSerialize), VERSION);

            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("persistent", PersistentName);
            // Hidden is always written, even when false. AddedByCodeGen is written only when true;
            // a missing element leaves it false when read into a fresh instance, so both values
            // round-trip.
            WriteElement(writer, TAG_HIDDEN, Hidden.ToString());

            if(AddedByCodeGen)
            {
                WriteElement(writer, TAG_ADDED_BY_CODEGEN, true.ToString());
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an empty element such as Hidden with v="False". bool.ToString gives "True" or
        /// "False", the same strings ReadXml accepts.
        /// </summary>
        protected internal static void WriteElement(XmlWriter writer, string tag, string value)
        {
            writer.WriteStartElement(tag);
            writer.WriteAttributeString("v", value);
            writer.WriteEndElement();
        }

        #endregion
    }
}
