#region

using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

#endregion

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Object that will contain key value pairs to serialize and deserialize specific to the running UI. This class
    /// will be used for UI specific data that needs to be retained when the project is loaded automatically by PrivoNo Designer(UI).
    /// </summary>
    [CyTypeMapper]
    [System.Runtime.InteropServices.Guid("FDBA8DFD-B15B-4469-9BBB-9E40C3E70997")]
    public class CyCustomData : IXmlSerializable
    {
        private const string m_userDataTag = "userData";
        private CyDictionary<Guid, ICyCustomData> m_data; //dictionary that would contain key-value objects

        public string CanonicalAnchor
        {
            get
            {
                return string.Empty;
            }
            set
            {
                foreach (var data in m_data.Values)
                {
                    data.CanonicalAnchor = value;
                }
            }
        }

        #region Members

        private readonly int m_version = 2;                  //the version id of this class
        private readonly string m_dataName = "dataGuid";     //the type of info that this class handles(guid of the data being serialized)

        private CySerializationMode m_serialMode = CySerializationMode.ZZZ;

        #endregion

        public CyCustomData()
        {
            m_data = new CyDictionary<Guid, ICyCustomData>();
        }

        protected virtual CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            var err = CyErr.Ok;
            foreach (var data in m_data.Values)
            {
                err = data.DeserializationCleanup(canonicalAnchor);
                if (err.IsNotOk)
                {
                    break;
                }
            }
            return err;
        }

        /// <summary>
        /// This function tells the class to manipulate the serializationMode variable to determine what to serialize
        /// for example, if mode is USER, serialize only data whose mode is marked Serialize for UI. This function is called
        /// from other classes before calling "writeXML" function
        /// </summary>
        /// <param name="mode">Type of data to be serialized </param>
        public void StartSaveMode(CySerializationMode mode)
        {
            m_serialMode = mode;
        }

        /// <summary>
        /// This function is called from outside this class to reset the serialization mode variable to default(ZZZ)
        /// Called from outside this class, after call to writeXML fn.
        /// </summary>
        public void EndSaveMode()
        {
            m_serialMode = CySerializationMode.ZZZ;
        }

        /// <summary>
        /// This function registers a object that contains a key-Value pair for serialization and deserialization.
        /// If the class does not already contain this data it is added else it is updated with this new object.
        /// </summary>
        /// <param name="dataGuid">Guid of data being registered</param>
        /// <param name="data">Object containing the key value pair object, that contains data to be serialized, and the type of data.</param>
        public void RegisterCustomData(Guid dataGuid, ICyCustomData data)
        {
            m_data.AddOrReplace(dataGuid, data.Clone());
        }

        /// <summary>
        /// This function removes a GUID type and the respective object from the dictionary data collection.
        /// </summary>
        /// <param name="dataGuid">The GUID which identifies the object to remove</param>
        public void RemoveUserData(Guid dataGuid)
        {
            m_data.Remove(dataGuid);
        }

        /// <summary>
        /// This function returns an object of a given GUID type.
        /// </summary>
        /// <param name="dataGuid">Type of data needed</param>
        /// <returns>Dictionary containing key-value pair of the required data</returns>
        public ICyCustomData GetCustomData(Guid dataGuid)
        {
            ICyCustomData retData = null;
            m_data.TryGetValue(dataGuid, out retData);
            return retData;
        }

        public static CyCustomData Load(string file, CyAbsPath canonicalAnchor, out CyErr errors)
        {
            CyCustomData data;
            errors = CyXmlSerializer.Deserialize(file, out data);
            if (errors.IsNotOk && errors.WrappedException is System.IO.FileNotFoundException)
            {
                errors = CyErr.Ok;
                return new CyCustomData();
            }
            if (errors.IsOk && data != null)
            {
                errors = data.DeserializationCleanup(canonicalAnchor);
            }

            return data;
        }

        public virtual void MergeData(CyCustomData other)
        {
            foreach (var pair in other.m_data)
            {
                RegisterCustomData(pair.Key, pair.Value);
            }
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        // This method reads the dictionary from an xml file
        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            // move to content
            CyXmlSerializableTools.ReadToContent(reader);

            // while the end element of the current unserialized tag is not present
            // example <string> blah </string> , <userdata> </userdata>, etc.
            while (reader.LocalName != expectedEndTag)
            {
                // read the subtree for each of the tags above
                XmlReader subreader = reader.ReadSubtree();
                string caseLabel = reader.LocalName;
                switch (caseLabel)
                {
                    case m_userDataTag:
                        DeserializeUserData(subreader);
                        break;
                    default:
                        break;
                }
                subreader.Close();

                // move to the next node after closing the current subtree
                // some text will be ignored
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        // This method reads the user data key-value pairs from an xml file
        private void DeserializeUserData(XmlReader reader)
        {
            CyXmlSerializableTools.ReadToContent(reader);

            // if the current element is an empty element
            if (reader.IsEmptyElement)
            {
                CyXmlSerializableTools.ReadToContent(reader);
                return;
            }

            // otherwise read to the start of the first dataGuid and check the type of the tag read
            CyXmlSerializableTools.ReadToContent(reader);
            while (reader.LocalName == m_dataName)
            {
                var guid = new Guid(reader[CyXmlSerializableTools.Value]);

                // now read the actual data
                CyXmlSerializableTools.ReadToContent(reader);

                var subreader = reader.ReadSubtree();

                //read the data type associated with the guid
                try
                {
                    var dataType = CyXmlSerializableTools.ReadType(reader);
                    var data = (ICyCustomData)Activator.CreateInstance(dataType, true);
                    data.ReadXml(subreader);
                    RegisterCustomData(guid, data);
                }
                catch (Exception) { }
                subreader.Close();

                CyXmlSerializableTools.ReadToContent(reader);
                if (reader.LocalName == m_dataName && XmlNodeType.EndElement == reader.NodeType)
                {
                    CyXmlSerializableTools.ReadToContent(reader);
                }
            }
        }

        public virtual void ReadXml(XmlReader reader)
        {
            string expectedEndTag;
            int version;
            bool ret = CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyCustomData), out expectedEndTag, out version);
            if (ret)
            {
                switch (version)
                {
                    case 1:
                        throw new Exception("Version 1 of this class is no longer supported");

                    case 2: //current version
                        Deserialize(reader, expectedEndTag);
                        break;

                    default:
                        throw new CyXmlUnknownVersion(typeof(CyCustomData).ToString(), version, reader.Depth);
                }
            }

            CyXmlSerializableTools.CheckEndElement(reader, expectedEndTag);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        // This method writes the user data key-value pairs to an xml file
        public virtual void WriteXml(XmlWriter writer)
        {
            if (m_serialMode == CySerializationMode.ZZZ)
            {
                throw new Exception("Unknown serialization mode detected.");
            }

            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyCustomData), m_version);

            writer.WriteStartElement(m_userDataTag);

            //iterate through the available dictionary and write elements of this.m_data which.
            foreach (var kvp in m_data)
            {
                CySerializationMode mode = kvp.Value.DataType;

                // if the class objects serialization mode matches this class's serialization mode level then serialize that info.
                if (mode == m_serialMode)
                {
                    writer.WriteStartElement(m_dataName);
                    writer.WriteAttributeString("v", kvp.Key.ToString());
                    kvp.Value.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion
    }
}
