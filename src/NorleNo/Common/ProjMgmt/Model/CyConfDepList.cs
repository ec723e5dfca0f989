/*
 * Keeps build dependency information under string keys, each key mapping to a CyConfigDependencies
 * object that in turn holds data per build context. Callers read and store dependencies through
 * GetDependencyInfo and AddDependencyInfo, and both create a missing entry on first use, so a
 * lookup also grows the list. The list saves itself as versioned XML: each entry becomes a name
 * element carrying its key, and any other child element is kept by a misc serializer and written
 * back after the entries. DeserializationCleanup and the CanonicalAnchor setter both push an
 * anchor down to every entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using NorleNo.Common.Base;

// *****************************************************************************
namespace NorleNo.Common.ProjMgmt.Model
{
    // *************************************************************************
    // To support the need to handle the possibility of different dependency information for each build option, such as
    // CompilerAsmIncrementalBuildOption.CollectDependencies
    // OptimizerLevel
    // Endianness
    // and 
    // Processor
    // a keyword should be attached to each file indicating what the dependency method to use. 
    // ********************************************
    // note that all past clean builds and dependencies are invalidated by this, but the fall back to a clean 
    // build should handle the problem.
    // *************************************************************************
    [CyTypeMapper()]
    [GuidAttribute("47EC7058-2F43-4a2f-AE73-172624E235DF")]
    public class CyConfDepList : CyDictionary<string, CyConfigDependencies>, ICyCustomData 
    {
        /// <summary>
        /// Written by WriteXml as the file version; ReadXml accepts only version 1, so raising this
        /// needs a matching case there.
        /// </summary>
        private const int XmlVersion = 1;
        /// <summary>
        /// Holds child elements that Deserialize does not recognise, so that WriteXml can emit them
        /// again after the entries.
        /// </summary>
        private CyXmlMiscSerializer m_miscSerializer;

        // *********************************************************************
        // *********************************************************************
        public string CanonicalAnchor
        {
            // Assigning sends the anchor to each entry present at that moment; entries added later
            // do not receive it.
            set
            {
                foreach (CyConfigDependencies confDep in Values)
                {
                    confDep.CanonicalAnchor = value;
                }
            }

            // The getter does not report the value last set; it always returns an empty string.
            get { return string.Empty; }
        }

        #region PUBLIC FUNCTIONS

        // *********************************************************************
        // *********************************************************************
        private void InitDepList()
        {
            m_miscSerializer = new CyXmlMiscSerializer();
        }
        // *********************************************************************
        // *********************************************************************
        public CyConfDepList()
        {
            InitDepList();
        }
        // *********************************************************************
        // *********************************************************************
        public CyFileDeps GetDependencyInfo(string key, CyBuildContext buildContext)
        {
            CyConfigDependencies confDep;
            // TryGetValue leaves confDep null when the key is missing, which triggers creating and
            // storing an empty entry, so even a read adds the key.
            TryGetValue(key, out confDep);
            if (confDep == null)
            {
                confDep = new CyConfigDependencies();
                Add(key, confDep);
            }

            // The key only selects the entry; the entry then picks the dependency set for the
            // given build context.
            return confDep.GetDependencies(buildContext);
        }
        // *********************************************************************
        // *********************************************************************
        public void AddDependencyInfo(string key, CyBuildContext buildContext, CyFileDeps deps)
        {
            CyConfigDependencies confDep;
            TryGetValue(key, out confDep);
            if (confDep == null)
            {
                confDep = new CyConfigDependencies();
                Add(key, confDep);
            }

            // An entry created just above starts empty, so the first AddDependencyInfo for a key
            // fills it for this context only.
            confDep.AddDependencies(buildContext, deps);
        }

        public CySerializationMode DataType
        {
            get { return CySerializationMode.XML; }
        }

        public ICyCustomData Clone()
        {
            // The new list gets a fresh misc serializer from its constructor, not this one's, so
            // unrecognised XML held here is not carried over.
            CyConfDepList result = new CyConfDepList();
            foreach (KeyValuePair<string, CyConfigDependencies> kvp in this)
            {
                // Values are added by reference: the clone and the original share the same
                // CyConfigDependencies objects, so changing an entry through one shows in the
                // other.
                result.Add(kvp.Key, kvp.Value);
            }

            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region PRIVATE FUNCTIONS

        // *********************************************************************
        private void DeserializeDeps(XmlReader reader)
        {
            // The key must be taken from the v attribute before ReadToContent moves the reader off
            // the name element.
            string key = reader["v"];
            CyXmlSerializableTools.ReadToContent(reader);
            // The entry's concrete type is read from the XML and created by reflection, so a type
            // derived from CyConfigDependencies can be restored; any other type fails at the cast.
            Type confDepType = CyXmlSerializableTools.ReadType(reader);
            CyConfigDependencies confDep = (CyConfigDependencies)Activator.CreateInstance(confDepType);
            confDep.ReadXml(reader);
            Add(key, confDep);
        }
        // *********************************************************************
        // *********************************************************************
        private void Deserialize(XmlReader reader, string expectedTag)
        {
            // An empty element has no children and no separate end tag, so nothing more is read
            // here.
            if (reader.IsEmptyElement)
            {
                return;
            }
            XmlNodeType node = CyXmlSerializableTools.ReadToContent(reader);
            // Scans child elements until the closing tag named by expectedTag or a non-element
            // node is reached.
            while (node == XmlNodeType.Element && reader.LocalName != expectedTag)
            {
                switch (reader.LocalName)
                {
                    case "name":
                    {
                        // Each name element becomes one dictionary entry, after which the reader
                        // is moved to the next content node.
                        DeserializeDeps(reader);
                        node = CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    }

                    default:
                    {
                        // The loop does not re-read node here, so it relies on AddData moving the
                        // reader past the element it stores.
                        m_miscSerializer.AddData(reader);
                        break;
                    }
                }
            }
        }
        #endregion


        #region implement IXmlSerializable
        #region Implement System.Xml.Serialization.IXmlSerializable 
        public XmlSchema GetSchema()
        {
            // Schema lookup is not supported; calling this throws.
            throw new Exception("The method or operation is not implemented.");
        }
        // *********************************************************************
        // *********************************************************************
        public void ReadXml(XmlReader reader)
        {
            string endTag;
            int fileVersion;

            // Reads the typed start element and reports its end tag and file version; version 1 is
            // the only layout understood, and any other throws CyXmlUnknownVersion with the reader
            // depth.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyConfDepList), out endTag, out fileVersion))
            {
                switch (fileVersion)
                {
                    case 1:
                    {
                        Deserialize(reader, endTag);
                        break;
                    }

                    default:
                    {
                        throw new CyXmlUnknownVersion(typeof(CyConfDepList).ToString(), fileVersion, reader.Depth);
                    }
                }
            }
            // Runs whether or not a start element was read, checking the closing tag and then
            // moving to the next content for the caller.
            CyXmlSerializableTools.CheckEndElement(reader, endTag);
            CyXmlSerializableTools.ReadToContent(reader);

        }
        // *********************************************************************
        // *********************************************************************
        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyConfDepList), XmlVersion);

            foreach (KeyValuePair<string, CyConfigDependencies> pair in this)
            {
                // Each pair is written as a name element with the key in attribute v, the layout
                // DeserializeDeps reads back.
                writer.WriteStartElement("name");
                writer.WriteAttributeString("v", pair.Key);
                pair.Value.WriteXml(writer);
                writer.WriteEndElement();
            }
            // Unrecognised elements kept from the last read follow the entries, inside the same
            // outer element.
            m_miscSerializer.WriteData(writer);

            writer.WriteEndElement();
        }

        #endregion

        #endregion

        #region ICyDeserializationCleanup Members

        // *********************************************************************
        // *********************************************************************
        public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            CyErr err = CyErr.Ok;
            // Stops at the first entry whose cleanup fails and returns that error, leaving later
            // entries uncleaned; an empty list returns Ok.
            foreach (CyConfigDependencies confDep in Values)
            {
                err = confDep.DeserializationCleanup(canonicalAnchor.ToString());
                if (err.IsNotOk)
                {
                    break;
                }
            }
            return err;
        }

        #endregion
    }
}
