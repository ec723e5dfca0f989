using System;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// CyInstanceDesc encapsulates all state for a single instance of a serializable object,
    /// including all references to other instances, and references to its CyClassDesc.
    /// It can also create an actual live instance of its object type, given information
    /// from the CyClassDesc, and migration support provided by its owning archiver's factory.
    /// </summary>
    [Serializable]
    [CyTypeMapperAttribute]
    [Guid("8697712C-0635-4a84-A4A6-20EC2B3C5310")]
    public class CyInstanceDesc
    {
        /// <summary>
        /// These tag names are the on-disk element names in the XML format. Renaming one makes
        /// existing archives unreadable. Float and double entries give only their tags, and their
        /// values are written as hex.
        /// </summary>
        private static readonly CyDictionary<Type, string> TypeToXmlName 
            = new CyDictionary<Type, string>()
            {{ typeof(string),STRING_XMLNAME},
            { typeof(uint), UINT_XMLNAME},
            { typeof(int), INT_XMLNAME},
            { typeof(sbyte), SBYTE_XMLNAME},
            { typeof(byte), BYTE_XMLNAME},
            { typeof(char), CHAR_XMLNAME},
            { typeof(short), SHORT_XMLNAME},
            { typeof(ushort), USHORT_XMLNAME},
            { typeof(long), LONG_XMLNAME},
            { typeof(ulong), ULONG_XMLNAME},
            { typeof(decimal), DECIMAL_XMLNAME},
            { typeof(bool), BOOL_XMLNAME},
            { typeof(float), FLOAT_XMLNAME},
            { typeof(double), DOUBLE_XMLNAME}};

        private const string STRING_XMLNAME = "str";
        private const string UINT_XMLNAME = "uint";
        private const string INT_XMLNAME = "int";
        private const string SBYTE_XMLNAME = "sby";
        private const string BYTE_XMLNAME = "by";
        private const string CHAR_XMLNAME = "ch";
        private const string SHORT_XMLNAME = "sh";
        private const string USHORT_XMLNAME = "ush";
        private const string LONG_XMLNAME = "ln";
        private const string ULONG_XMLNAME = "uln";
        private const string DECIMAL_XMLNAME = "dec";
        private const string BOOL_XMLNAME = "bool";
        private const string FLOAT_XMLNAME = "fl";
        private const string DOUBLE_XMLNAME = "dbl";

        // type markers of the binary format
        private const byte ENUM_BYTE = 15;
        private const byte INSTDESC_BYTE = 16;
        private const byte INSTARCH_BYTE = 18;
        private const byte NULL_BYTE = 19;
        
        /// <summary>
        /// This is a process-wide counter. It never resets, so ids keep growing across archives.
        /// </summary>
        internal static int NextId = 0;
        // have to track this just to ensure correct sequence of deserialization fixups
        // And that needs to only happen at top level
        [NonSerialized] private const string IMPLEMENTATION_VERSION = "2";
        /// <summary>
        /// The instance that this descriptor represents
        /// </summary>
        [NonSerialized]
        internal object m_instance;
        /// <summary>
        /// The instance has values unless it is a value type
        /// </summary>
        internal System.Collections.ArrayList m_pvt_values;
        /// <summary>
        /// If this instance describes an array, the dimensions of the array are saved
        /// </summary>
        internal int[] m_pvt_dimensions;
        /// <summary>
        /// This is a secondary map of the fields that have been added to the instance
        /// </summary>
        internal Dictionary<CyClassDesc, Dictionary<string, object>> m_pvt_customMap;
        private CyClassDesc m_classDesc;
        /// <summary>
        /// true if this object was serialized with V2 of serialization regime.
        /// </summary>
        [NonSerialized]
        private bool m_serV2;
        /// <summary>
        /// if this member is not null, it indicates a replacement class descriptor, to be
        /// used to deserialize this object rather than the one defined by m_classDesc.
        /// This is used to replace types during format migrations of saved data.
        /// </summary>
        [NonSerialized]
        internal CyClassDesc m_newClassDesc;

        /// <summary>
        /// Indicates that post-deserialization callback method has been called
        /// </summary>
        [NonSerialized]
        private bool m_isFixedUp;
        /// <summary>
        /// back pointer to the archiver that owns this CyInstanceDesc. This allows every object
        /// in the graph to access the state of the archiver over the course of serializing/deserializing.
        /// </summary>
        [NonSerialized]
        private CyArchiver m_owner;

        /// <summary>
        /// The ctor to use for constructing an archived instance
        /// </summary>
        public CyInstanceDesc(CyClassDesc cd, System.Collections.ArrayList values)
            : this(cd, values, false, null)
        {

        }

        /// <summary>
        /// The ctor to use for constructing an archived instance
        /// </summary>
        /// <param name="cd">The class type</param>
        /// <param name="values">The field values for the archived instance</param>
        /// <param name="isSerV2">The serialization record format version used</param>
        /// <param name="ar">The owning archiver</param>
        public CyInstanceDesc(CyClassDesc cd, System.Collections.ArrayList values,
                              bool isSerV2, CyArchiver ar)
        {
            m_serV2 = isSerV2;
            m_classDesc = cd;
            m_pvt_values = values;
            m_instance = null;
            m_isFixedUp = false;
            // NextId is a static counter shared by all descriptors, and the increment is not
            // synchronized. Ids serve only as labels in ToString output.
            m_instId = NextId++;
            m_owner = ar;
        }

        [System.NonSerialized] private int m_instId = -1;
        /// <summary>
        /// The ctor to use for deferred instantiation
        /// </summary>
        public CyInstanceDesc()
        {
            m_instId = NextId++;
        }

        public override string ToString()
        {
            // m_classDesc is only set by the full constructor or after a read. A descriptor made
            // with the parameterless constructor throws here until it is deserialized.
            return m_classDesc.ClassType.Name + ":Instance:<" + m_instId.ToString() + ">";
        }

        /// <summary>
        /// This does a lookup of data fields in a class desc and returns the value
        /// of the correct type from the data. This method will perform and bubble
        /// up any intermediate lookups necessary to de-reference the proper state.
        /// </summary>
        /// <param name="name">The field to look up</param>
        /// <param name="cd">The class of this CyInstanceDesc</param>
        /// <returns>The value of the field</returns>
        public object GetFieldValue(string name, CyClassDesc cd)
        {
            CyInstanceDesc dummy = null;
            return GetFieldValue(name, cd, ref dummy);
        }
        public object GetFieldValue(string name, CyClassDesc cd, ref CyInstanceDesc fieldId)
        {
            // Field values cannot be read while cloning. The call below always throws, so the rest
            // of the method does not run.
            if ((IsCloning))
            {
                FieldAccesNotSupportedException(cd.ClassType);
            }

            // check for possible name substitution
            cd.LookupType(name);

            // lookup index
            int idx = cd.pvt_GetNameIdx(name);
            // The index refers to this descriptor's name map. If cd is not the class desc the
            // values were archived with, the slot read below belongs to a different field.
            Trace.Assert(idx >= 0, "Member name must be found in class description's name map.");

            object val = m_pvt_values[idx];
            // v2 values are returned exactly as stored. Only v1 unwraps a nested descriptor into
            // its live instance and reports that descriptor through fieldId. fieldId is left
            // unchanged on the v2 path.
            if (IsSerVersion2)
            {
                return val;
            }
            // v1 serialization regime: descend descriptor and instance chains
            // and return field value of v1 serialization regime is reference
            // (fieldId) and not value type.
            CyInstanceDesc childId = val as CyInstanceDesc;
            // fieldId is set to null when the stored value is not a descriptor. Callers can tell a
            // primitive from a referenced instance this way.
            fieldId = childId;
            if (childId != null)
                return childId.m_instance;
            return val;
        }

        /// <summary>
        /// Returns true if an instance has a custom field set on it.
        /// </summary>
        /// <param name="cd">The containing class of the instance being retrieved</param>
        /// <param name="name">The name of the field value being retrieved</param>
        public bool HasCustomField(CyClassDesc cd, string name)
        {
            // Custom fields exist only in v1 data. For v2 every custom-field method throws here
            // before touching the map.
            if (IsSerVersion2)
            {
                CustomFieldNotSupportedException(cd.ClassType);
            }
            bool result = true;
            if (m_pvt_customMap == null ||
                !m_pvt_customMap.ContainsKey(cd) ||
                !m_pvt_customMap[cd].ContainsKey(name))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns true if the CyInstanceDesc has the field defined by descriptor cd,
        /// and name.
        /// </summary>
        public bool HasField(CyClassDesc cd, string name)
        {
            if (IsCloning)
            {
                FieldAccesNotSupportedException(cd.ClassType);
            }
            return cd.pvt_HasField(name);
        }

        /// <summary>
        /// Returns the value of a custom field added to an instance.
        /// </summary>
        /// <param name="cd">The encapsulating class of the instance being retrieved</param>
        /// <param name="name">The name of the field being looked up</param>
        /// <returns>The value the field has in the custom table</returns>
        public object GetCustomField(CyClassDesc cd, string name)
        {
            if (IsSerVersion2)
            {
                CustomFieldNotSupportedException(cd.ClassType);
            }
            if (HasCustomField(cd, name) == false)
            {
                String msg = String.Format(
                    "Custom field {0} does not exist in custom field map.",
                    name);
                throw new CySerializationException(msg);
            }
            object val = m_pvt_customMap[cd][name];
            // A custom value that is a descriptor is unwrapped to its live instance. That instance
            // is null until pvt_MakeInstance has run.
            CyInstanceDesc dependent = val as CyInstanceDesc;
            if (dependent == null)
                return val;
            return dependent.m_instance;
        }

        /// <summary>
        /// Assigns a value to a custom field in an instance
        /// </summary>
        /// <param name="cd">The encapsulating class of the field to assign</param>
        /// <param name="name">The name of the field to assign a value to</param>
        /// <param name="val">The value to assign to the field</param>
        public void SetCustomField(CyClassDesc cd, string name, object val)
        {
            if (IsSerVersion2)
            {
                CustomFieldNotSupportedException(cd.ClassType);
            }
            if (m_pvt_customMap == null)
            {
                m_pvt_customMap = new Dictionary<CyClassDesc,Dictionary<string,object>>();
            }
            if (m_pvt_customMap.ContainsKey(cd) == false)
            {
                m_pvt_customMap[cd] = new Dictionary<string, object>();
            }
            else if (m_pvt_customMap[cd].ContainsKey(name))
            {
                String msg = String.Format(
                    "Duplicate key {0} encountered in custom field map.",
                    name);
                throw new CySerializationException(msg);
            }
            m_pvt_customMap[cd].Add(name, val);
        }

        /// <summary>
        /// True if the instance was serialized with V2 serialization regime.
        /// Returns false if this is a deserialized v1 instance.
        /// </summary>
        public bool IsSerVersion2
        {
            get
            {
                return m_serV2;
            }
        }

        /// <summary>
        /// The class description the values were stored with.
        /// </summary>
        internal CyClassDesc ClassDesc
        {
            get { return m_classDesc; }
        }

        /// <summary>
        /// Gives access to the current archiver instance.
        /// </summary>
        public CyArchiver Archiver
        {
            get
            {
                return m_owner;
            }
        }

        /// <summary>
        /// Returns true when the archive instance is in a cloning operation.
        /// </summary>
        public bool IsCloning
        {
            get
            {
                return (m_owner != null) && m_owner.IsCloning;
            }
        }

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void WriteXml(XmlWriter writer, CyIdMap<object> objIdMap,
                             System.Collections.Generic.List<Type> knownTypes,
                             CyArchiver ar)
        {
            writer.WriteStartElement("Inst");
            writer.WriteAttributeString("version", IMPLEMENTATION_VERSION);

            // values
            writer.WriteStartElement("pvt_values");
            // list contents can be null only if this instance is for a System.String type
            if (m_pvt_values != null)
            {
                // A null value list is written with count 0. Because of this, a read always gives
                // back a non-null, possibly empty list.
                writer.WriteAttributeString("count", m_pvt_values.Count.ToString());
                for (int idx = 0; idx < m_pvt_values.Count; ++idx)
                {
                    WriteXmlObject(writer, m_pvt_values[idx], objIdMap, knownTypes, ar);
                }
            }
            else
            {
                writer.WriteAttributeString("count", "0");
            }
            writer.WriteEndElement();
            // dimensions
            writer.WriteStartElement("pvt_dim");
            // can be null if none set
            if (m_pvt_dimensions != null)
            {
                writer.WriteAttributeString("length", m_pvt_dimensions.Length.ToString());
                for (int idx = 0; idx < m_pvt_dimensions.Length; ++idx)
                {
                    writer.WriteStartElement("element");
                    writer.WriteAttributeString("v", m_pvt_dimensions[idx].ToString());
                    writer.WriteEndElement();
                }
            }
            else
            {
                writer.WriteAttributeString("length", "0");
            }
            writer.WriteEndElement();
            // custom dict
            writer.WriteStartElement("pvt_customMap");
            // can be null if none set (which is typical)
            if (m_pvt_customMap != null)
            {
                writer.WriteAttributeString("count", m_pvt_customMap.Count.ToString());
                foreach (KeyValuePair<CyClassDesc, Dictionary<string, object>> kvp
                         in m_pvt_customMap)
                {
                    CyClassDesc cd = kvp.Key;
                    Dictionary<string, object> dict = kvp.Value;

                    writer.WriteStartElement("map_entry");
                    writer.WriteAttributeString("count", dict.Count.ToString());
                    // In v2 each custom map is written per class desc, with the entry count ahead
                    // of the descriptor. DeserializeVersion2 reads them in this same order.
                    WriteClassDesc(writer, objIdMap, knownTypes, cd, ar);
                    foreach (KeyValuePair<string, object> nValPair in dict)
                    {
                        writer.WriteStartElement("key");
                        writer.WriteAttributeString("v", nValPair.Key);
                        writer.WriteEndElement();
                        writer.WriteStartElement("v");
                        WriteXmlObject(writer, nValPair.Value, objIdMap, knownTypes, ar);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            else
            {
                writer.WriteAttributeString("count", "0");
            }
            writer.WriteEndElement();
            // class desc (wrapped in <classDesc> tag)
            WriteClassDesc(writer, objIdMap, knownTypes, m_classDesc, ar);
            writer.WriteEndElement();
            writer.Flush();
        }

        private static void WriteClassDesc(XmlWriter writer, CyIdMap<object> objIdMap,
                                           List<Type> knownTypes, CyClassDesc cd,
                                           CyArchiver ar)
        {
            writer.WriteStartElement("classDesc");
            // A negative id means the descriptor has not been written yet. It gets an id and its
            // full body once. Later references write only the id, which keeps shared descriptors
            // and cycles to a single copy.
            int id = objIdMap[cd];
            if (id >= 0)
            {
                writer.WriteAttributeString("cd", id.ToString());
            }
            else
            {
                objIdMap.Add(cd, out id);
                writer.WriteAttributeString("cd", id.ToString());
                cd.WriteXml(writer, objIdMap, knownTypes, ar);
            }
            writer.WriteEndElement();
        }

        private static string GetXmlName(Type t)
        {
            string xmlName;
            if (TypeToXmlName.TryGetValue(t, out xmlName))
            {
                return xmlName;
            }
            return null;
        }
        /// <summary>
        /// Put values to the stream that are serialized from types stored into CyClassDesc
        /// m_pvt_values list.
        /// </summary>
        private static void WriteXmlObject(XmlWriter writer, object o, CyIdMap<object> objIdMap,
                                           List<Type> knownTypes, CyArchiver ar)
        {
            if (null == o)
            {
                writer.WriteStartElement("null");
                writer.WriteEndElement();
                return;
            }

            Type oType = o.GetType();
            if (typeof(CyInstanceDesc) == oType)
            {
                writer.WriteStartElement("instDesc");
                CyInstanceDesc i = (CyInstanceDesc)o;
                // The id is registered before the body is written, so a reference back to this
                // descriptor from inside its own body writes just the id.
                int id = objIdMap[i];
                if (id >= 0)
                {
                    writer.WriteAttributeString("id", id.ToString());
                }
                else
                {
                    // Adding the id before calling WriteXml is what stops infinite recursion on
                    // cyclic graphs.
                    objIdMap.Add(i, out id);
                    writer.WriteAttributeString("id", id.ToString());
                    i.WriteXml(writer, objIdMap, knownTypes, ar);
                }
            }
            else if (oType == typeof(float))
            {
                writer.WriteStartElement(GetXmlName(oType));
                byte[] bytes = BitConverter.GetBytes((float)o);
                WriteHexValue(writer, bytes);
            }
            else if (oType == typeof(double))
            {
                writer.WriteStartElement(GetXmlName(oType));
                byte[] bytes = BitConverter.GetBytes((double)o);
                WriteHexValue(writer, bytes);
            }
            else
            {
                string errMsg;
                string xmlTagName;
                if (oType.IsEnum)
                {
                    writer.WriteStartElement("enum");
                    // Enums are identified by their type GUID rather than their name, so an enum
                    // must carry a GuidAttribute or serialization fails. The value is written by
                    // its name, and Enum.Parse reads it back.
                    if (oType.IsDefined(typeof(GuidAttribute), false))
                    {
                        writer.WriteAttributeString("guid", oType.GUID.ToString());
                    }
                    else
                    {
                        errMsg = String.Format("Enum Type {0} does not have Guid Attribute", oType.Name);
                        throw new CySerializationException(errMsg);
                    }
                    // A flags combination is written as its comma-separated names, which
                    // Enum.Parse accepts on read.
                    writer.WriteAttributeString("v", o.ToString());
                }
                else if (null != (xmlTagName = GetXmlName(oType)))
                {
                    writer.WriteStartElement(xmlTagName);
                    // Primitives are written with the invariant culture, and decimal text is
                    // parsed with it, so the value reads back the same under any culture.
                    writer.WriteAttributeString("v",
                        Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    errMsg = "Unknown object type found on m_pvt_values list";
                    throw new CySerializationException(errMsg);
                }
            }
            writer.WriteEndElement();
        }

        private static void WriteHexValue(XmlWriter writer, byte[] bytes)
        {
            ulong value = 0;
            // Bytes are folded in array order into one ulong, with the first byte most
            // significant. On little-endian hardware the 1.0f bytes 00 00 80 3F become 803F.
            // GetFromHex reverses this.
            for (int idx = 0; idx < bytes.Length; ++idx)
            {
                value <<= 8;
                value |= bytes[idx];
            }
            writer.WriteAttributeString("v", value.ToString("X"));
        }

        public void ReadXml(XmlReader reader, CyIdMap<object> objIdMap,
                            Dictionary<int, Type> knownTypes)
        {
            XmlNodeType nType = ReadToNextContent(reader);
            string errMsg;
            if (XmlNodeType.Element == nType)
            {
                // The version attribute chooses the layout. Version "1" archives have a single
                // flat custom map with no per-class descriptors.
                string version = reader["version"];
                switch (version)
                {
                    case "1":
                        DeserializeVersion1(reader, objIdMap, knownTypes);
                        break;
                    case "2":
                        DeserializeVersion2(reader, objIdMap, knownTypes);
                        break;
                    default:
                        errMsg = String.Format(
                            "Unknown version {0} of CyInstanceDesc, can't parse this item.",
                            version);
                        throw new CySerializationException(errMsg);
                }
            }
            else
            {
                errMsg = "Invalid file format.";
                throw new CySerializationException(errMsg);
            }
        }

        /// <summary>
        /// This moves the reader to the next XML element that enclosed content. Element
        /// termination readings are treated as a no-op since the element creation readings 
        /// already return this content.
        /// </summary>
        internal static XmlNodeType ReadToNextContent(XmlReader reader)
        {
            XmlNodeType nodeType;
            do
            {
                // End-element nodes are skipped, so each call lands on the next start element,
                // whose attributes are then read.
                nodeType = CyXmlSerializableTools.ReadToContent(reader);
            } while (XmlNodeType.EndElement == nodeType);
            return nodeType;
        }

        private void DeserializeVersion1(XmlReader reader, CyIdMap<object> objIdMap,
                                         Dictionary<int, Type> knownTypes)
        {
            // value list
            ReadToNextContent(reader);

            // The fields must be read in the same order WriteXml writes them: values, dimensions,
            // custom map, then class desc.
            int count = Int32.Parse(reader["count"]);
            m_pvt_values = new System.Collections.ArrayList();
            for (int idx = 0; idx < count; ++idx)
            {
                object o = ReadXmlObject(reader, objIdMap, knownTypes);
                m_pvt_values.Add(o);
            }

            // dimensions list
            ReadToNextContent(reader);
            int length = Int32.Parse(reader["length"]);
            CheckLength(length);
            List<int> dimensions = new List<int>();
            for (int idx = 0; idx < length; ++idx)
            {
                ReadToNextContent(reader);
                dimensions.Add(Int32.Parse(reader["v"]));
            }
            m_pvt_dimensions = dimensions.ToArray();

            // custom map dictionary
            ReadToNextContent(reader);
            count = Int32.Parse(reader["count"]);
            Dictionary<string, object> elementMap = null;
            // elementMap is created only when count > 0. With count 0 the loop below never runs,
            // so the null map is never used.
            if (count > 0)
            {
                m_pvt_customMap = new Dictionary<CyClassDesc, Dictionary<string, object>>();
                elementMap = new Dictionary<string, object>();
            }
            for (int idx = 0; idx < count; ++idx)
            {
                ReadToNextContent(reader);
                string key = reader["v"];
                ReadToNextContent(reader);
                object o = ReadXmlObject(reader, objIdMap, knownTypes);
                elementMap.Add(key, o);
            }

            // class desc
            ReadToNextContent(reader);
            m_classDesc = ReadClassDesc(reader, objIdMap, knownTypes);
            // v1 only because v1 customMap is valid for any class on hierarchy but
            // since it lacks per-class dictionaries (so a class can't supress base classes'
            // custom fields), 
            // v1 archived objects will have _all_ custom fields, including those not
            // necessarily required by the object type. v2 doesn't have this flaw
            if (m_pvt_customMap != null)
            {
                // v1 archives store one flat custom-field map. The same dictionary object is
                // shared by every class level up to, but not including, System.Object. A write
                // through one level is therefore seen by all of them.
                CyClassDesc walker = m_classDesc;
                do
                {
                    m_pvt_customMap[walker] = elementMap;
                    walker = walker.BaseDesc;
                } while (walker != null && walker.ClassType != typeof(object));
            }
        }

        private void DeserializeVersion2(XmlReader reader, CyIdMap<object> objIdMap,
                                        Dictionary<int,Type> knownTypes)
        {
            // value list
            ReadToNextContent(reader);

            int count = Int32.Parse(reader["count"]);
            m_pvt_values = new System.Collections.ArrayList();
            for (int idx = 0; idx < count; ++idx)
            {
                object o = ReadXmlObject(reader, objIdMap, knownTypes);
                m_pvt_values.Add(o);
            }

            // dimensions list
            ReadToNextContent(reader);
            int length = Int32.Parse(reader["length"]);
            CheckLength(length);
            List<int> dimensions = new List<int>();
            for (int idx = 0; idx < length; ++idx)
            {
                ReadToNextContent(reader);
                dimensions.Add(Int32.Parse(reader["v"]));
            }
            m_pvt_dimensions = dimensions.ToArray();

            // custom map dictionary
            ReadToNextContent(reader);
            count = Int32.Parse(reader["count"]);
            if (count > 0)
            {
                m_pvt_customMap = new Dictionary<CyClassDesc, Dictionary<string, object>>();
            }
            for (int idx = 0; idx < count; ++idx)
            {
                ReadToNextContent(reader);
                int elementCount = Int32.Parse(reader["count"]);
                // class desc
                ReadToNextContent(reader);
                CyClassDesc cd = ReadClassDesc(reader, objIdMap, knownTypes);
                for (int entry = 0; entry < elementCount; ++entry)
                {
                    ReadToNextContent(reader);
                    string key = reader["v"];
                    ReadToNextContent(reader);
                    object o = ReadXmlObject(reader, objIdMap, knownTypes);
                    if (!m_pvt_customMap.ContainsKey(cd))
                    {
                        m_pvt_customMap[cd] = new Dictionary<string, object>();
                    }
                    m_pvt_customMap[cd].Add(key, o);
                }
            }
            // class desc
            ReadToNextContent(reader);
            m_classDesc = ReadClassDesc(reader, objIdMap, knownTypes);
        }

        private static CyClassDesc ReadClassDesc(XmlReader reader, CyIdMap<object> objIdMap,
                                                 Dictionary<int,Type> knownTypes)
        {
            // class desc
            CyClassDesc cd;
            int id = Int32.Parse(reader["cd"]);
            // An id already in the map returns the descriptor read earlier. Otherwise a new one is
            // registered before its body is read, so nested references to the same id resolve to
            // it.
            cd = (CyClassDesc)objIdMap.GetKeyById(id);
            if (cd == null)
            {
                cd = new CyClassDesc();
                objIdMap.Add(cd);
                cd.ReadXml(reader, objIdMap, knownTypes);
            }
            return cd;
        }
        
        private static object ReadXmlObject(XmlReader reader, CyIdMap<object> objIdMap,
                                            Dictionary<int, Type> knownTypes)
        {
            ReadToNextContent(reader);
            if ("null" == reader.LocalName)
            {
                return null;
            }
            else if ("instDesc" == reader.LocalName)
            {
                int id = Int32.Parse(reader["id"]);
                CyInstanceDesc i = (CyInstanceDesc)objIdMap.GetKeyById(id);
                if (i == null)
                {
                    // Registering the empty descriptor before ReadXml lets cycles inside its body
                    // resolve to this object instead of recursing forever.
                    i = new CyInstanceDesc();
                    objIdMap.Add(i);
                    i.ReadXml(reader, objIdMap, knownTypes);
                }
                return i;
            }
            else if (FLOAT_XMLNAME == reader.LocalName)
            {
                // The byte array's size sets how many hex bytes are taken back, 4 for a float and
                // 8 for a double.
                byte[] bytes = new byte[sizeof(float)];
                GetFromHex(reader, bytes);
                float val = BitConverter.ToSingle(bytes, 0);
                return val; 
            }
            else if (DOUBLE_XMLNAME == reader.LocalName)
            {
                byte[] bytes = new byte[sizeof(double)];
                GetFromHex(reader, bytes);
                double val = BitConverter.ToDouble(bytes, 0);
                return val;
            }
            else if ("enum" == reader.LocalName)
            {
                CyTypeMapper tm = CyTypeMapper.GetInstance();
                string enumGuid = reader["guid"];
                // The GUID is mapped back to a type through CyTypeMapper. An enum type that is no
                // longer registered fails here with an exception naming the GUID.
                Type enumType = tm.MapType(new Guid(enumGuid));
                if (null == enumType)
                {
                    string errMsg = String.Format(
                        "Unable to find type for enum using saved GUID {0}.",
                        enumGuid);
                    throw new CySerializationException(errMsg);
                }
                return Enum.Parse(enumType, reader["v"]);
            }

            // Any other tag is read as a primitive from its "v" attribute. A string tag returns
            // the text as is, and an unknown tag throws.
            string v = reader["v"];
            switch (reader.LocalName)
            {
                case STRING_XMLNAME:
                    return v;
                case UINT_XMLNAME:
                    return UInt32.Parse(v);
                case INT_XMLNAME:
                    return Int32.Parse(v);
                case SBYTE_XMLNAME:
                    return SByte.Parse(v);
                case BYTE_XMLNAME:
                    return Byte.Parse(v);
                case CHAR_XMLNAME:
                    return Char.Parse(v);
                case SHORT_XMLNAME:
                    return Int16.Parse(v);
                case USHORT_XMLNAME:
                    return UInt16.Parse(v);
                case LONG_XMLNAME:
                    return Int64.Parse(v);
                case ULONG_XMLNAME:
                    return UInt64.Parse(v);
                case DECIMAL_XMLNAME:
                    return Decimal.Parse(v, System.Globalization.NumberStyles.Number,
                                         System.Globalization.CultureInfo.InvariantCulture);
                case BOOL_XMLNAME:
                    return Boolean.Parse(v);
                default:
                    string errMsg = String.Format("Unexpected type tag {0} while reading XML object", reader.LocalName);
                    throw new CySerializationException(errMsg);
            }
        }

        static private void GetFromHex(XmlReader reader, byte[] bytes)
        {
            ulong value = UInt64.Parse(reader["v"], System.Globalization.NumberStyles.HexNumber);
            // must reverse bytes on little-endian hardware when converting from hex strings.
            for (int idx = 0; idx < bytes.Length; ++idx)
            {
                // The lowest hex byte goes to the last array slot, the reverse of WriteHexValue's
                // folding. Leading zeros dropped by "X" formatting come back as zero high bytes.
                // For a float, "803F" gives 00 00 80 3F, which is 1.0f.
                bytes[bytes.Length - (idx + 1)] = (byte)(value & 0xFF);
                value >>= 8;
            }
        }
        #endregion

        /// <summary>
        /// Put values to the stream that are serialized from types stored into CyClassDesc
        /// m_pvt_values list.
        /// </summary>
        private static void WriteBinObject(Stream stream, object o, CyIdMap<object> objIdMap,
                                           List<Type> knownTypes)
        {
            if (null == o)
            {
                stream.WriteByte(NULL_BYTE);
                return;
            }

            Type oType = o.GetType();
            if (typeof(CyInstanceDesc) == oType)
            {
                stream.WriteByte(INSTDESC_BYTE);
                CyInstanceDesc i = (CyInstanceDesc)o;
                int id = objIdMap[i];
                if (id >= 0)
                {
                    CyBinaryTools.WriteInt(stream, id);
                }
                else
                {
                    objIdMap.Add(i, out id);
                    CyBinaryTools.WriteInt(stream, id);
                    i.WriteBin(stream, objIdMap, knownTypes);
                }
            }
            else if (oType.IsEnum)
            {
                stream.WriteByte(ENUM_BYTE);
                if (oType.IsDefined(typeof(GuidAttribute), false))
                {
                    // The binary form writes the 16 raw GUID bytes, and ReadBinObject reads the
                    // same 16 bytes back through new Guid(byte[]).
                    byte[] rawGuidBytes = oType.GUID.ToByteArray();
                    stream.Write(rawGuidBytes, 0, 16);
                }
                else
                {
                    string errMsg = String.Format("Enum Type {0} does not have Guid Attribute", oType.Name);
                    throw new CySerializationException(errMsg);
                }
                CyBinaryTools.WriteString(stream, o.ToString());
            }
            else
            {
                // All other values go to CyBinaryTools. It returns false for types it cannot
                // encode, and those are rejected rather than skipped.
                bool canSerialize = CyBinaryTools.WritePrimitive(stream, o);
                if (!canSerialize)
                {
                    string errMsg = "Unknown object type found on m_pvt_values list";
                    throw new CySerializationException(errMsg);
                }
            }
        }

        #region IBinSerializable Members

        public void WriteBin(Stream stream, CyIdMap<object> objIdMap,
                             List<Type> knownTypes)
        {
            // The marker byte is written before the version string. ReadBin reads it first and
            // otherwise ignores it.
            stream.WriteByte(INSTARCH_BYTE);
            CyBinaryTools.WriteString(stream, IMPLEMENTATION_VERSION);
            // values
            // list contents can be null only if this instance is for a System.String type
            if (m_pvt_values != null)
            {
                CyBinaryTools.WriteInt(stream, m_pvt_values.Count);
                for (int idx = 0; idx < m_pvt_values.Count; ++idx)
                {
                    WriteBinObject(stream, m_pvt_values[idx], objIdMap, knownTypes);
                }
            }
            else
            {
                CyBinaryTools.WriteInt(stream, 0); // values count
            }
            // dimensions
            // can be null if none set
            if (m_pvt_dimensions != null)
            {
                CyBinaryTools.WriteInt(stream, m_pvt_dimensions.Length);
                for (int idx = 0; idx < m_pvt_dimensions.Length; ++idx)
                {
                    CyBinaryTools.WriteInt(stream, m_pvt_dimensions[idx]);
                }
            }
            else
            {
                CyBinaryTools.WriteInt(stream, 0); // dimensions count
            }
            // custom dict
            // can be null if none set (which is typical)
            if (m_pvt_customMap != null)
            {
                CyBinaryTools.WriteInt(stream, m_pvt_customMap.Count);
                foreach (KeyValuePair<CyClassDesc, Dictionary<string, object>> kvp
                         in m_pvt_customMap)
                {
                    CyClassDesc cd = kvp.Key;
                    Dictionary<string, object> dict = kvp.Value;

                    CyBinaryTools.WriteInt(stream, dict.Count);
                    WriteBinClassDesc(stream, objIdMap, knownTypes, cd);
                    foreach (KeyValuePair<string, object> nValPair in dict)
                    {
                        CyBinaryTools.WriteString(stream, nValPair.Key);
                        WriteBinObject(stream, nValPair.Value, objIdMap, knownTypes);
                    }
                }
            }
            else
            {
                CyBinaryTools.WriteInt(stream, 0);
            }
            // class desc
            WriteBinClassDesc(stream, objIdMap, knownTypes, m_classDesc);
            stream.Flush();
        }

        private static void WriteBinClassDesc(Stream stream, CyIdMap<object> objIdMap,
                                              List<Type> knownTypes, CyClassDesc cd)
        {
            int id = objIdMap[cd];
            if (id >= 0)
            {
                CyBinaryTools.WriteInt(stream, id);
            }
            else
            {
                objIdMap.Add(cd, out id);
                CyBinaryTools.WriteInt(stream, id);
                cd.WriteBin(stream, objIdMap, knownTypes);
            }
        }

        private static object ReadBinObject(Stream stream, CyIdMap<object> objIdMap,
                                             Dictionary<int, Type> knownTypes)
        {
            int aByte = stream.ReadByte();
            // ReadByte gives -1 at end of stream, and the cast turns it into 255. That value falls
            // through to the primitive decoder and is then reported as an unexpected type.
            byte typeByte = (byte)aByte;
            if (typeByte == NULL_BYTE)
            {
                return null;
            }
            else if (typeByte == INSTDESC_BYTE)
            {
                int id = CyBinaryTools.ReadInt(stream);
                CyInstanceDesc i = (CyInstanceDesc)objIdMap.GetKeyById(id);
                if (i == null)
                {
                    i = new CyInstanceDesc();
                    objIdMap.Add(i);
                    i.ReadBin(stream, objIdMap, knownTypes);
                }
                return i;
            }
            else if (typeByte == ENUM_BYTE)
            {
                CyTypeMapper tm = CyTypeMapper.GetInstance();
                byte[] rawGuid = new byte[16];
                // Only one Read call is made for the 16 GUID bytes, and the count it returns is
                // not checked.
                stream.Read(rawGuid, 0, 16);
                Guid enumGuid = new Guid(rawGuid);
                Type enumType = tm.MapType(enumGuid);
                if (null == enumType)
                {
                    string errMsg = String.Format(
                        "Unable to find type for enum using saved GUID {0}.",
                        enumGuid.ToString());
                    throw new CySerializationException(errMsg);
                }
                string value = CyBinaryTools.ReadString(stream); 
                return Enum.Parse(enumType, value);
            }

            object primitive;
            bool ok = CyBinaryTools.GetPrimitiveFromStream(stream, typeByte, out primitive);
            if (ok)
            {
                return primitive;
            }
            else
            {
                string errMsg = String.Format(
                    "Unexpected type found while reading binary object, {0}.",
                    typeByte);
                throw new CySerializationException(errMsg);
            }
        }

        public void ReadBin(Stream stream, CyIdMap<object> objIdMap,
                            Dictionary<int, Type> knownTypes)
        {
            int aByte = stream.ReadByte(); // kinda discard really
            string version = CyBinaryTools.ReadString(stream);
            string errMsg;
            switch (version)
            {
                // Binary archives accept only the current version, "2". Version "1" exists only in
                // the XML format.
                case IMPLEMENTATION_VERSION:
                    DeserializeBinVersion2(stream, objIdMap, knownTypes);
                    break;
                default:
                    errMsg = String.Format(
                        "Unknown version {0} of CyInstanceDesc, can't parse this item.",
                        version);
                    throw new CySerializationException(errMsg);
            }
        }

        private void DeserializeBinVersion2(Stream stream, CyIdMap<object> objIdMap,
                                            Dictionary<int, Type> knownTypes)
        {
            // value list
            int count = CyBinaryTools.ReadInt(stream);
            m_pvt_values = new System.Collections.ArrayList();
            for (int idx = 0; idx < count; ++idx)
            {
                object o = ReadBinObject(stream, objIdMap, knownTypes);
                m_pvt_values.Add(o);
            }

            // dimensions list
            int length = CyBinaryTools.ReadInt(stream);
            // A negative count is rejected here. A count of zero gives an empty dimensions array,
            // never null.
            CheckLength(length);
            List<int> dimensions = new List<int>();
            for (int idx = 0; idx < length; ++idx)
            {
                dimensions.Add(CyBinaryTools.ReadInt(stream));
            }
            m_pvt_dimensions = dimensions.ToArray();

            // custom map dictionary
            count = CyBinaryTools.ReadInt(stream);
            if (count > 0)
            {
                m_pvt_customMap = new Dictionary<CyClassDesc, Dictionary<string, object>>();
            }
            for (int idx = 0; idx < count; ++idx)
            {
                int elementCount = CyBinaryTools.ReadInt(stream);
                CyClassDesc cd = ReadBinClassDesc(stream, objIdMap, knownTypes);
                for (int entry = 0; entry < elementCount; ++entry)
                {
                    string key = CyBinaryTools.ReadString(stream);
                    object o = ReadBinObject(stream, objIdMap, knownTypes);
                    if (!m_pvt_customMap.ContainsKey(cd))
                    {
                        m_pvt_customMap[cd] = new Dictionary<string, object>();
                    }
                    m_pvt_customMap[cd].Add(key, o);
                }
            }
            // class desc
            m_classDesc = ReadBinClassDesc(stream, objIdMap, knownTypes);
        }

        private static void CheckLength(int length)
        {
            // Only a negative length is rejected. The upper bound is checked when the array is
            // built.
            if (length < 0)
            {
                string errMsg = String.Format("Invalid length {0} of dimensions list.", length);
                throw new CySerializationException(errMsg);
            }
        }

        private static CyClassDesc ReadBinClassDesc(Stream stream, CyIdMap<object> objIdMap,
                                                    Dictionary<int, Type> knownTypes)
        {
            CyClassDesc cd;
            int id = CyBinaryTools.ReadInt(stream);
            cd = (CyClassDesc)objIdMap.GetKeyById(id);
            if (cd == null)
            {
                cd = new CyClassDesc();
                objIdMap.Add(cd);
                cd.ReadBin(stream, objIdMap, knownTypes);
            }
            return cd;
        }
        #endregion

        /// <summary>
        /// The exposed member that triggers lazy instantiation of an object from the
        /// its serialized descriptor. Also triggers the topmost object's deserialization
        /// fixup.
        /// </summary>
        internal object pvt_GetFixupInstance(CyArchiver ar)
        {
            pvt_MakeInstance(ar);
            // Instances are created for the whole reachable graph before any fixup runs. Fixup
            // only assigns fields and queues handlers on objects that already exist.
            return FixupInstanceHelper(ar);
        }

        /// <summary>
        /// Exception allocator-thrower that non-allocating method to throw an exception from within a constructor.
        /// </summary>
        private static void CustomFieldNotSupportedException(Type t)
        {
            string errMsg = "Custom fields not supported in Version 2 of serialization regime. Type: " +
                t.FullName;
            throw new CySerializationException(errMsg);
        }

        /// <summary>
        /// Exception allocator-thrower that non-allocating method to throw an exception
        /// from within a constructor.
        /// </summary>
        private static void FieldAccesNotSupportedException(Type t)
        {
            string errMsg = "Access to fields during cloning not allowed. Type: " +
                t.FullName;
            throw new CySerializationException(errMsg);
        }
            
        /// <summary>
        /// This guy will instantiate a class for this instance, and all dependents as set
        /// in the v1 or v2 serialization regimes.
        /// </summary>
        private void pvt_MakeInstance(CyArchiver ar)
        {
            // Returns early on a second call. This keeps shared references resolving to a single
            // live object and stops cycles from recursing forever.
            if (m_instance != null)
                return;

            // have yet to support so speak of converters type conversion. For now, we'll only
            // allow type conversions for known intrinsic types, required for unboxing types.

            // default case: use the decl type m_classDesc
            Type declType = m_classDesc.ClassType;
            // If the processing pipeline substituted the class desc, use that first for
            // dissection.
            if (m_classDesc.ReplacementType != null)
            {
                declType = m_classDesc.ReplacementType;
            }
            // m_newClassDesc is now defined indicating the (version migrated)
            // most recent class desc for this type.
            m_newClassDesc = ar.pvt_GetClassDesc(declType);

            // A string instance expects its text as the first and only entry in m_pvt_values. An
            // empty or null value list throws here.
            if (declType == typeof(String))
            {
                // strings are immutable, just use instance in value list
                m_instance = (m_pvt_values[0] as string).Clone();
            }
            else if (declType.IsArray)
            {
                // create instance for the declared type, the values in that array are
                // values m_pvt_values list must have a CyInstanceDesc for each value
                // expected.

                // note, the declType is used, since m_newClassDesc reports the
                // element type for arrays i.e. m_newClassDesc.ClassType is not an array.
                long elementCount = 1;
                // Running the product in a long stops a large shape such as 65536 x 65536 from
                // overflowing. The check runs after each dimension. For dimensions {2, 3}, the
                // product reaches 6, which needs at least 6 stored values. Fewer values, or any
                // negative dimension, throws before the array is allocated.
                foreach (int dim in m_pvt_dimensions)
                {
                    elementCount *= dim;
                    if (dim < 0 || elementCount > m_pvt_values.Count)
                    {
                        throw new CySerializationException(
                            "Array dimensions do not match the number of stored values.");
                    }
                }
                // The array is built from declType, not m_newClassDesc, because for arrays the new
                // class desc's ClassType is the element type.
                m_instance = Array.CreateInstance(declType.GetElementType(), m_pvt_dimensions);
                Array array = m_instance as System.Array;
                CyTupleEnumerator tupleEnumerator = new CyTupleEnumerator(m_pvt_dimensions);
                int idx = 0;
                // The tuple enumerator visits coordinates in the same order the values were
                // stored. idx walks m_pvt_values in step, so for {2, 3}, (0,0)..(0,2) take values
                // 0..2 and (1,0) takes value 3.
                while (tupleEnumerator.MoveNext())
                {
                    int[] coord = (int[]) tupleEnumerator.Current;
                    object curVal = m_pvt_values[idx++];
                    CyInstanceDesc iDesc = curVal as CyInstanceDesc;
                    if (iDesc != null)
                    {
                        iDesc.pvt_MakeInstance(ar);
                        curVal = iDesc.m_instance;
                    }
                    array.SetValue(curVal, coord);
                }
            }
            else
            {
                // A deserialization constructor takes the archiver as its only argument. Without
                // one, the type must have a public parameterless constructor, or Activator throws.
                if (m_newClassDesc.DeserCtor != null)
                {
                    m_instance = m_newClassDesc.DeserCtor.Invoke(new object[] {ar});
                }
                else
                {
                    m_instance = Activator.CreateInstance(declType);
                }
                // Dependents are instantiated here but not assigned. Field values are set later in
                // ResolveValues, after every instance in the graph exists.
                foreach (object o in m_pvt_values)
                {
                    CyInstanceDesc dependent = o as CyInstanceDesc;
                    if (dependent != null)
                    {
                        dependent.pvt_MakeInstance(ar);
                    }
                }
                if (m_pvt_customMap != null)
                {
                    foreach (KeyValuePair<CyClassDesc, Dictionary<string,object>> kvp
                             in m_pvt_customMap)
                    {
                        foreach(KeyValuePair<string, object> pair
                                in kvp.Value)
                        {
                            CyInstanceDesc dependent = pair.Value as CyInstanceDesc;
                            if (dependent != null)
                            {
                                dependent.pvt_MakeInstance(ar);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For v2 version of serialization.
        /// This method tracks the state of this CyInstanceDesc's fixup callback and walks
        /// downward through the object graph making sure all dependent instances are
        /// properly fixed up, and finally, it sets the values used to replace CyInstanceDesc
        /// field values with their actual .NET instances.
        /// </summary>
        /// <param name="ar">Access to the utilities provided by the archiver</param>
        private object FixupInstanceHelper(CyArchiver ar)
        {
            if (m_isFixedUp)
            {
                // already fixed
                ar.pct_DeserDebug(this, CyArchiver.DeserEventType.FIXUP_SKIP, null);
                return m_instance;
            }
            // The flag is set before recursing into children, so a cycle in the object graph stops
            // at an instance already in progress instead of recursing without end.
            m_isFixedUp = true;

            // track entry/exit from fixup callback, for debugging
            ar.pct_DeserDebug(this, CyArchiver.DeserEventType.FIXUP_START, null);

            // depth-first search the object graph, starting from the last objects first
            foreach (object o in m_pvt_values)
            {
                CyInstanceDesc walker = o as CyInstanceDesc;
                if (walker != null)
                {
                    walker.FixupInstanceHelper(ar);
                }
            }
            if (m_pvt_customMap != null)
            {
                foreach (KeyValuePair<CyClassDesc, Dictionary<string, object>> kvp
                         in m_pvt_customMap)
                {
                    foreach(KeyValuePair<string, object> nValPair in kvp.Value)
                    {
                        CyInstanceDesc walker = nValPair.Value as CyInstanceDesc;
                        if (walker != null)
                        {
                            walker.FixupInstanceHelper(ar);
                        }
                    }
                }
            }

            ar.pct_DeserDebug(this, CyArchiver.DeserEventType.FIXUP_RESOLVE, null);
            ResolveValues(ar, m_classDesc, m_newClassDesc);
            ar.pct_DeserDebug(this, CyArchiver.DeserEventType.FIXUP_END, null);

            return m_instance;
        }

        /// <summary>
        /// This returns the class desc value if the argument type is a type that
        /// has a fixup callback handler must be assigned post-block, else returns null.
        /// This requires the data to be deep-copied before the original ClassDesc is overwritten. 
        /// 
        /// </summary>
        /// <param name="t">The type to examine, or null if the argument is not a type
        /// that is a structure with a fixup callback handler</param>
        /// <param name="ar">The archiver (access to its ClassDesc's map allows us to
        /// retrieve the class desc to be used</param>
        /// <returns>The class desc value if the argument is struct type with fixup
        /// handler defined, else returns null</returns>
        static private CyClassDesc IsStructTypeWithFixup(Type t, CyArchiver ar)
        {
            CyClassDesc structCd = null;
            // A struct type without a fixup handler gives null and falls back to plain assignment.
            // Non-struct types also give null.
            if (CyClassDesc.IsStructType(t))
            {
                structCd = ar.pvt_GetClassDesc(t);
                if (structCd.OnDeserializationFixupHandler == null)
                {
                    // we don't need a pass, treat this to default processing
                    return null;
                }
            }
            return structCd;
        }
        /// <summary>
        /// This method is used to resolve the deserialized values into the new instance.
        /// </summary>
        /// <param name="ar">Access to some CyClassDesc deserialization services</param>
        /// <param name="oldCD">The CyClassDesc used to deserialize the source data</param>
        /// <param name="newCD">The CyClassDesc used to deserialize the new instance</param>
        private void ResolveValues(CyArchiver ar, CyClassDesc oldCD, CyClassDesc newCD)
        {
            // recursively resolve the base class descriptors
            CyClassDesc oldBaseCD = oldCD.BaseDesc;
            CyClassDesc newBaseCD = newCD.BaseDesc;
            // Base descriptors are resolved first, so base fields are assigned before derived ones
            // and base fixup handlers are queued ahead of derived handlers. Both chains must have
            // the same depth. If only one side has a base, the hierarchy is treated as mismatched
            // and an exception is thrown.
            if ((oldBaseCD != null) && (newBaseCD != null))
            {
                ResolveValues(ar, oldBaseCD, newBaseCD);
            }
            else if ((null == oldBaseCD && null != newBaseCD) ||
                     (null != oldBaseCD && null == newBaseCD))
            {
                throw new CySerializationException(
                    "Type hierarchy mismatch during value resolve.");
            }
 
            // iterate over new CyClassDesc and copy over any valid values from old
            foreach (KeyValuePair<string, Type> nameTypePair in newCD)
            {
                string name = nameTypePair.Key;
                Type newType = nameTypePair.Value;
                Type oldType = oldCD.LookupType(name);
                // Fields missing from the old layout keep whatever the constructor set. Fields
                // whose type changed are skipped, not converted, because the only matching rule is
                // exact type equality.
                if (oldType != null)
                {
                    if (newType.Equals(oldType))
                    {
                        FieldInfo fi = newCD.ClassType.GetField(name,
                                                                BindingFlags.NonPublic |
                                                                BindingFlags.Public |
                                                                BindingFlags.Instance |
                                                                BindingFlags.DeclaredOnly);
                        CyInstanceDesc id = null;
                        object val = GetFieldValue(name, oldCD, ref id);
                        CyClassDesc structDesc;
                        if (null != (structDesc = IsStructTypeWithFixup(newType, ar)))
                        {
                            // assignment of structures with fixup handling occurs after
                            // block exit, looks up ClassDesc assignable to the field
                            // type, which might not be the a class desc in the value stream.

                            // this is easy so long as we look up the unified ClassDesc
                            // up the class hierarchy (base classes) with the field assigned.
                            CyClassDesc unifiedCd = id.m_classDesc;
                            // Walks up from the stored value's descriptor to the one whose type
                            // equals the declared field type, so the deferred assignment targets
                            // the field's declared type. If no base matches, unifiedCd ends up
                            // null and is passed on as null.
                            while (unifiedCd != null && fi.FieldType != unifiedCd.ClassType)
                            {
                                unifiedCd = unifiedCd.BaseDesc;
                            }
                            ar.GetDeserFixupMgr().DeferStructAssignment(id, unifiedCd, this, fi);
                        }
                        // standard assignment, or string (string treated as value type)
                        fi.SetValue(m_instance, val);
                    }
                }
            }
            // handle this afterwards so that derived values will override base
            if (newCD.OnDeserializationFixupHandler != null)
            {
                ar.GetDeserFixupMgr().Add(newCD.OnDeserializationFixupHandler, this, oldCD);
            }
        }

        /// <summary>
        /// Examines the class desc (this) to see if the class contains an
        /// OnDeserializedFixup handler.
        /// </summary>
        /// <param name="id">The class desc object containing the type to scan</param>
        /// <returns>True if the class has a handler, else false.</returns>
        static private bool HasFixup(CyInstanceDesc id)
        {
            // The check walks the whole base chain, so a handler declared only on a base class
            // still counts.
            for (CyClassDesc cd = id.m_classDesc; cd != null; cd = cd.BaseDesc)
            {
                if (cd.OnDeserializationFixupHandler != null)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Finds all members with fixup handler and inserts them into a container
        /// </summary>
        /// <param name="dependents">The dependencies container</param>
        internal void FindFixupDependents(CyVector<CyInstanceDesc> dependents)
        {
            // Only direct children are collected, one level deep. A child reached through several
            // fields is added once for each.
            foreach (object o in m_pvt_values)
            {
                CyInstanceDesc walker = o as CyInstanceDesc;
                if (walker != null && HasFixup(walker))
                {
                    dependents.Add(walker);
                }
            }
            if (m_pvt_customMap != null)
            {
                foreach (KeyValuePair<CyClassDesc, Dictionary<string, object>> kvp
                         in m_pvt_customMap)
                {
                    foreach(KeyValuePair<string, object> nValPair in kvp.Value)
                    {
                        CyInstanceDesc walker = nValPair.Value as CyInstanceDesc;
                        if (walker != null && HasFixup(walker))
                        {
                            dependents.Add(walker);
                        }
                    }
                }
            }
        }

        #region Debug Features

        internal void pvt_Dump()
        {
            // depth-first search the graph assigning graph-local ids
            Dictionary<CyInstanceDesc, int> dict = new Dictionary<CyInstanceDesc, int>();
            const int START = 0;
            int counter = START;
            LinkedList<CyInstanceDesc> fifoStack = new LinkedList<CyInstanceDesc>();

            Console.WriteLine("\nStarting object graph dump...");

            fifoStack.AddFirst(this);
            while (fifoStack.Count != 0)
            {
                // The list is used as a LIFO stack through AddFirst and RemoveFirst, so the walk
                // is depth-first even though the variable is named fifoStack.
                CyInstanceDesc iDesc = fifoStack.First.Value;
                fifoStack.RemoveFirst();
                if (dict.ContainsKey(iDesc) == false)
                {
                    // first visit
                    dict[iDesc] = counter++;
                    // put the child on the stack
                    for (CyClassDesc desc = iDesc.m_classDesc; desc != null; desc = desc.BaseDesc)
                    {
                        // The dump looks up each name through pvt_GetNameIdx on every class level.
                        // Values are shown per declaring class rather than in the order of
                        // m_pvt_values.
                        foreach(KeyValuePair<string, Type> kvp in desc)
                        {
                            object objVal = iDesc.m_pvt_values[desc.pvt_GetNameIdx(kvp.Key)];
                            CyInstanceDesc child = objVal as CyInstanceDesc;
                            if (child != null)
                            {
                                fifoStack.AddFirst(child);
                            }
                        }
                    }
                }
            }

            // Do the dump, using the dictionary map to identify connections
            Dictionary<CyInstanceDesc, bool> visitedSet = new Dictionary<CyInstanceDesc, bool>();
            fifoStack.AddFirst(this);
            while (fifoStack.Count != 0)
            {
                CyInstanceDesc iDesc = fifoStack.First.Value;
                fifoStack.RemoveFirst();
                visitedSet[iDesc] = true;

                // visit time
                const string INDENT4 = "    ";
                const string INDENT8 = INDENT4 + INDENT4;

                Console.WriteLine("=== CyInstanceDesc #{0} (Type {1}) === ",
                                  dict[iDesc],
                                  iDesc.m_classDesc.ClassType.Name);

                if (iDesc.m_classDesc.ClassType == typeof(string))
                {
                    // strings printed with value as retreived from the field
                    string stringVal = INDENT4 + "string value = \"" + iDesc.m_pvt_values[0] + "\"";
                    Console.WriteLine(stringVal);
                }
                else if (iDesc.m_classDesc.ClassType.IsArray)
                {
                    Console.WriteLine(INDENT4 + "array of " + iDesc.m_pvt_values.Count + " elements:");
                    for (int idx = 0; idx < iDesc.m_pvt_values.Count; ++idx)
                    {
                        object objVal = iDesc.m_pvt_values[idx];
                        Console.WriteLine(INDENT8 + "[{0}]: " +
                            ((objVal == null) ? "null" : objVal.ToString()), idx);
                    }
                }
                else
                {
                    for (CyClassDesc dest = iDesc.m_classDesc; dest != null; dest = dest.BaseDesc)
                    {
                        foreach(KeyValuePair<string, Type> kvp in dest)
                        {
                            string valStr = "    [" + kvp.Value.Name + " " + kvp.Key + " = ";
                            object objVal = iDesc.m_pvt_values[dest.pvt_GetNameIdx(kvp.Key)];
                            if (objVal == null)
                            {
                                valStr += "null]";
                            }
                            else
                            {
                                CyInstanceDesc child = objVal as CyInstanceDesc;
                                if (child != null)
                                {
                                    // Children already printed are not pushed again, so each
                                    // descriptor is dumped once even when references are shared or
                                    // cyclic.
                                    if (visitedSet.ContainsKey(child) == false)
                                    {
                                        fifoStack.AddFirst(child);
                                    }
                                    // The graph-local number from the first pass names each link,
                                    // so references to the same descriptor show the same number.
                                    valStr += "{CyInstanceDesc #" + dict[child] + "} ]";
                                }
                                else
                                {
                                    // e.g. struct value type, string is reference type, but has no children
                                    valStr += objVal.ToString() + "]";
                                }
                            }
                            Console.WriteLine(valStr);
                        }
                    }
                }
            }

            Console.WriteLine("... object dump complete.");
        }

        #endregion
    }
}
