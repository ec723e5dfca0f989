/*
 * Keeps one file-dependency record per build context (toolchain GUID, processor, configuration)
 * and round-trips the set through XML. ReadXml checks the type version header and hands the
 * children to Deserialize, which sends each run of dependency_info elements to DeserializeDeps and
 * every other element to the misc serializer. DeserializeDeps rebuilds each context from the
 * entry's "name" attribute, and WriteXml writes each pair back under that attribute, followed by
 * the preserved unknown elements. DeserializationCleanup passes the anchor to every entry and then
 * rebuilds the dictionary, while GetDependencies adds an empty record for any context it does not
 * find.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;
using System.Linq;

namespace NorleNo.Common.ProjMgmt.Model
{
    //**************************************************************************
    [CyTypeMapper()]
    [GuidAttribute("F44455C5-3770-4452-B988-0A7A7FF46256")]
    public class CyConfigDependencies : IXmlSerializable, IEnumerable<CyFileDeps>
    {
        /// <summary>
        /// One record per build context; enumerating this class yields these values in dictionary
        /// order.
        /// </summary>
        private Dictionary<CyBuildContext, CyFileDeps> m_deps;
        /// <summary>
        /// Holds the child elements that Deserialize does not recognize, so that WriteXml can write
        /// them back out.
        /// </summary>
        private CyXmlMiscSerializer m_miscSerializer;

        /// <summary>
        /// Written in the type header by WriteXml; ReadXml accepts 1 or 2 and throws on any other
        /// version.
        /// </summary>
        private const int SERIALIZATION_VERSION = 1;
        /// <summary>
        /// Per-entry format version. Version 2 names use '@' as the separator; version 1 names may
        /// use '.'.
        /// </summary>
        private const int XML_CONTENTS_VERSION = 2;

        /// <summary>
        /// Element name used for each entry, both when writing and when Deserialize picks a branch.
        /// </summary>
        private const string DEP_MARKER = "dependency_info";

        //**********************************************************************
        //**********************************************************************
        internal string CanonicalAnchor
        {
            // Setter only: it pushes the value to the records stored now, so any record added
            // afterwards does not get it until the anchor is set again.
            set
            {
                foreach (var deps in this)
                {
                    deps.CanonicalAnchor = value;
                }
            }
        }

        //**********************************************************************
        //**********************************************************************
        public CyConfigDependencies()
        {
            m_deps = new Dictionary<CyBuildContext, CyFileDeps>();
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        //**********************************************************************
        //**********************************************************************
        internal void AddDependencies(CyBuildContext buildContext, CyFileDeps deps)
        {
            // Replaces any existing dependencies for this context.
            m_deps[buildContext] = deps;
        }
        //**********************************************************************
        //**********************************************************************
        internal CyFileDeps GetDependencies(CyBuildContext buildContext)
        {
            CyFileDeps result;
            if (m_deps.TryGetValue(buildContext, out result) == false)
            {
                // Missing contexts get an empty entry that is stored right away, so later changes
                // to it persist.
                result = new CyFileDeps(string.Empty);
                m_deps[buildContext] = result;
            }

            return result;
        }
        //**********************************************************************
        //**********************************************************************
        internal CyErr DeserializationCleanup(string canonicalAnchor)
        {
            // An exception from any entry's cleanup is returned wrapped in a CyErr instead of
            // being thrown.
            try
            {
                foreach (var deps in this)
                {
                    CyErr err;
                    deps.DeserializationCleanup(canonicalAnchor, out err);
                    // Returns on the first failing entry, so the entries after it are not cleaned
                    // and m_deps is not rebuilt.
                    if (err.IsNotOk)
                    {
                        return err;
                    }
                }
            }
            catch (Exception ex)
            {
				return new CyErr(ex);
            }

            // The result is discarded; the call is only made to obtain the toolchain plugin.
            CyToolchainMgr.GetAppPlugin();
            // Rebuilds the dictionary from the same pairs, so lookups after cleanup use the keys'
            // current hash codes.
            Dictionary<CyBuildContext, CyFileDeps> newDeps = new Dictionary<CyBuildContext, CyFileDeps>();
            foreach (KeyValuePair<CyBuildContext, CyFileDeps> deps in m_deps)
            {
                newDeps[deps.Key] = deps.Value;
            }
            m_deps = newDeps;
            return CyErr.Ok;
        }

        #region Xml Serializing

        //**********************************************************************
        //**********************************************************************
        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            // The end tag is checked by ReadXml after this returns, so it is not needed here.
            ZalroVio.SuppressUnused(expectedEndTag);

            // An empty element has no entries; ReadXml still runs its end-tag check.
            if (reader.IsEmptyElement)
            {
                return;
            }

            CyXmlSerializableTools.ReadToContent(reader);
            CyXmlSubtreeMarker xmlSubtreeMarker = new CyXmlSubtreeMarker(reader);
            // The subtree marker bounds reading to this element's children.
            while (!xmlSubtreeMarker.IsDone())
            {
                // Dispatch is on the local name only, so namespaces are ignored.
                switch (reader.LocalName)
                {
                    case DEP_MARKER:
                    {
                        // Reads every consecutive dependency_info sibling in one call, not just
                        // the current one.
                        DeserializeDeps(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    }

                    default:
                    {
                        m_miscSerializer.AddData(reader);
                        break;
                    }
                }
            }
        }

        //**********************************************************************
        //**********************************************************************
        private void DeserializeDeps(XmlReader reader)
        {
            // The loop stops at the first node that is not a dependency_info element, which hands
            // control back to Deserialize.
            while (XmlNodeType.Element == reader.MoveToContent() && CyBasic.StringEqual(reader.LocalName, DEP_MARKER))
            {
                int XMLVersion;
                try
                {
                    // TryParse sets 0 when the attribute is missing, and 0 is treated like version
                    // 1 below.
                    int.TryParse(reader["xml_contents_version"], out XMLVersion);
                }
                catch (Exception)
                {
                    XMLVersion = 1;
                }
                
                // The attributes are read while the reader is still on the start tag, before
                // ReadToContent moves past it.
                string name = reader["name"];
                CyFileDeps deps = new CyFileDeps(string.Empty);
                CyXmlSerializableTools.ReadToContent(reader);
                // The entry's contents are consumed before its name is parsed, so a name that
                // throws does so after the reader has moved on.
                deps.ReadXml(reader);
                // Old names split on '.', newer ones on '@'. Example: "guid@Debug@proc" gives
                // toolchain, configuration and processor.
                string[] splitResults = (XMLVersion <= 1 && name.Contains(".")) ? name.Split('.') : name.Split('@');
                // Defaults for parts the name lacks: the generic NoTarget processor, an empty GUID
                // and an empty configuration.
                CyDcProcessor processor = CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.NoTarget);
                Guid toolchainID = Guid.Empty;
                string configuration = string.Empty;
                // The processor is parsed only when there are exactly three parts. Example:
                // "guid@Debug" gives a toolchain and a configuration but keeps the generic
                // processor.
                if (splitResults.Length == 3)
                {
                    try
                    {
                        // An unknown processor name leaves the generic unknown processor in place.
                        processor = CyDcProcessor.CreateFromName(splitResults[2]).Value;
                    }
                    catch (Exception)
                    {
                    }
                }

                // With fewer than two parts the context uses an empty GUID and an empty
                // configuration. A malformed GUID part throws.
                if (splitResults.Length >= 2)
                {
                    toolchainID = new Guid (splitResults[0]);
                    configuration = splitResults[1];
                }

                // A repeated context overwrites the earlier entry, so the last one read wins.
                m_deps[new CyBuildContext(toolchainID, processor, configuration)] = deps;
            }
        }

        //**********************************************************************
        //**********************************************************************
        #region Implement System.Xml.Serialization.IXmlSerializable 
        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        //**********************************************************************
        //**********************************************************************
        public void ReadXml(XmlReader reader)
        {
            string endTag;
            int fileVersion;

            // If the type start element is not read, the body is skipped, but the end-tag check
            // below still runs.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, this.GetType(), out endTag, out fileVersion))
            {
                switch (fileVersion)
                {
                    case 1:
                    // Versions 1 and 2 share one reader; the format difference is handled per
                    // entry through the name separator.
                    case 2:
                    {
                        Deserialize(reader, endTag);
                        break;
                    }

                    default:
                    {
                        // The exception carries the type name, the version found and the reader
                        // depth.
                        throw new CyXmlUnknownVersion(this.GetType().ToString(), fileVersion, reader.Depth);
                    }
                }
            }
            // Runs for every accepted version and leaves the reader on the next content node for
            // the caller.
            CyXmlSerializableTools.CheckEndElement(reader, endTag);
            CyXmlSerializableTools.ReadToContent(reader);
        }
        //**********************************************************************
        //**********************************************************************
        public void WriteXml(XmlWriter writer)
        {
            // The type header carries SERIALIZATION_VERSION, while each entry carries its own
            // contents version.
            CyXmlSerializableTools.WriteTypeStartElement(writer, this.GetType(), SERIALIZATION_VERSION);

            // Writes one element per context, in dictionary order.
            foreach (KeyValuePair<CyBuildContext,CyFileDeps> pair in m_deps)
            {
                writer.WriteStartElement(DEP_MARKER);
                // Each entry carries its own contents version so the separator can be chosen per
                // entry on load.
                writer.WriteAttributeString("name", pair.Key.Serialize());
                writer.WriteAttributeString("xml_contents_version", XML_CONTENTS_VERSION.ToString());
                // The entry's contents are nested inside its dependency_info element, which
                // matches how DeserializeDeps reads them.
                pair.Value.WriteXml(writer);
                writer.WriteEndElement();
            }
            // The preserved unknown elements are written after all entries, so their original
            // position among the entries is not kept.
            m_miscSerializer.WriteData(writer);

            // Closes the type element opened by WriteTypeStartElement.
            writer.WriteEndElement();
        }
        #endregion
        #endregion 

        #region Implement IEnumerable<CyFileDeps>

        public IEnumerator<CyFileDeps> GetEnumerator()
        {
            // Exposes only the records, not their contexts. Adding to m_deps during enumeration,
            // for example through GetDependencies on a new context, makes the enumerator throw.
            return m_deps.Values.GetEnumerator();
        }

        /// <summary>
        /// The non-generic form forwards to the generic enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
