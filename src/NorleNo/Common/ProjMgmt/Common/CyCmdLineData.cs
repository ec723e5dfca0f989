/*
 * Stores one command-line string per file for each build context, plus a separate code-gen command
 * line, and saves and loads them as XML. GetCmdLine and SetCmdLine use a two-level map, keyed
 * first by build context and then by file name, and Clone copies both levels. ReadXml checks the
 * type start element and version, then Deserialize walks the subtree: the generic-data and
 * code-gen elements go to their readers, and any other element goes to the misc serializer, which
 * WriteXml writes back after the known elements. DeserializationCleanup then replaces each context
 * whose processor is NoTarget with one context for each processor type its toolchain supports.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Common
{
    /// <summary>
    /// Exposed as ICyCustomData with a fixed Guid; the command-line table and the code-gen line are
    /// its only data besides the preserved unknown XML.
    /// </summary>
    [CyTypeMapper]
    [Guid("B0374E30-CE3A-47f2-AD85-821643292C68")]
    public class CyCmdLineData : ICyCustomData
    {
        #region Constructors

        public CyCmdLineData()
        {
            // The outer map starts empty; SetCmdLine adds an inner file map for a context the
            // first time that context is used.
            m_internalDict = new CyDictionary<CyBuildContext, CyDictionary<string, string>>();
            // Collects XML elements that Deserialize does not recognise, so that WriteXml can emit
            // them again unchanged.
            m_miscSerializer = new CyXmlMiscSerializer();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the commandline for the given file
        /// </summary>
        /// <param name="buildContext">Build context</param>
        /// <param name="file">file for whom cmdLine needs to returned</param>
        /// <returns>Return command line</returns>
        public string GetCmdLine(CyBuildContext buildContext, string file)
        {
            // A missing context and a missing file both give string.Empty, so callers can't tell
            // an unset entry from one set to an empty string.
            CyDictionary<string, string> cfgDict;
            if (!m_internalDict.TryGetValue(buildContext, out cfgDict))
                return string.Empty;

            string cmdLine;
            if(cfgDict.TryGetValue(file, out cmdLine))
                return cmdLine;
            return string.Empty;
        }

        /// <summary>
        /// Sets a command line for the given file.
        /// </summary>
        /// <param name="buildContext">build context</param>
        /// <param name="file">file to set the commandline for</param>
        /// <param name="cmdLine">commandline for the file</param>
        public void SetCmdLine(CyBuildContext buildContext, string file, string cmdLine)
        {
            CyDictionary<string, string> cfgDict;
            // Creates and registers the context's file map on first use; GetCmdLine never creates
            // entries.
            if (!m_internalDict.TryGetValue(buildContext, out cfgDict))
            {
                cfgDict = new CyDictionary<string, string>();
                m_internalDict.Add(buildContext, cfgDict);
            }

            cfgDict[file] = cmdLine;
        }


        #endregion Public methods

        #region Public properties
    
        /// <summary>
        /// Returns the code gen command line
        /// </summary>
        public string CodeGenCmdLine { get; set; }

        #endregion

        #region ICySerializableCustomData members

        /// <summary>
        /// Always reports External mode; CanonicalAnchor is always empty, and a value assigned to
        /// it is discarded.
        /// </summary>
        public CySerializationMode DataType { get { return CySerializationMode.External; } }
        public string CanonicalAnchor { get { return string.Empty; } set { } }

        public ICyCustomData Clone()
        {
            // Each inner dictionary is copied, so changing the clone does not touch this instance.
            // The misc serializer is shared with the clone, so unknown elements are kept.
            var clone = new CyCmdLineData();
            clone.m_miscSerializer = m_miscSerializer;
            // Only the inner string maps are rebuilt; the build-context keys are added to the
            // clone as they are.
            foreach (var pair in m_internalDict)
            {
                var copy = new CyDictionary<string,string>();
                foreach (var pair1 in pair.Value)
                {
                    copy.Add(pair1.Key, pair1.Value);
                }
                clone.m_internalDict.Add(pair.Key, copy);
            }

            // The code-gen line is copied too, so the clone writes the same XML as the original.
            clone.CodeGenCmdLine = CodeGenCmdLine;

            return clone;
        }

        /// <summary>
        /// The non-generic ICloneable.Clone forwards to the typed Clone, so both return the same
        /// kind of copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Version written by WriteXml; ReadXml reads versions 1 and 2 with the same code and
        /// throws for any other.
        /// </summary>
        private int XmlVersion = 2;

        /// <summary>
        /// Element names shared by WriteXml and the Deserialize switch; changing either breaks
        /// reading of files written with the other.
        /// </summary>
        private const string CodeGenCmdLineTag = "codeGenCmdLineTag";
        private const string GenericCmdLineDataTag = "genericCmdLineData";

        /// <summary>
        /// Reads consecutive "name" elements. Each one's "v" attribute encodes a build context and
        /// is followed by a file-to-command-line list. The loop stops at the first node that is not
        /// a "name" element.
        /// </summary>
        private void DeserializeGenericCmdLineData(XmlReader reader)
        {
            XmlNodeType nt = CyXmlSerializableTools.ReadToContent(reader);

            // Support for loading older file formats
            while (nt == XmlNodeType.Element && CyBasic.StringEqual(reader.LocalName, "name"))
            {
                string context = reader["v"];
                CyBuildContext buildContext;
                // The '@' form is GUID@config@processorName, so "guid@Debug@P" gives parts[1] =
                // "Debug" and parts[2] = "P".
                if (context.Contains('@'.ToString()))
                {
                    string[] parts = context.Split('@');
                    Guid id = new Guid(parts[0]);
                    string configName = parts[1];
                    // Starts from the generic NoTarget processor; if CreateFromName throws, the
                    // exception is swallowed and this default is kept, and DeserializationCleanup
                    // later expands it.
                    CyDcProcessor processor = CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.NoTarget);
                    try
                    {
                        processor = CyDcProcessor.CreateFromName(parts[2]).Value;
                    }
                    catch (Exception )
                    {
                    }
                    buildContext = new CyBuildContext(id, processor, configName);
                }
                else
                {
                    // The older form is a dash-separated GUID of five groups followed by the
                    // configuration name. The split stops after six parts, so parts[5] holds the
                    // whole config name, including any '-' it contains.
                    string[] parts = context.Split(new[] { '-' }, 6);
                    // For "11111111-2222-3333-4444-555555555555-Debug-A", the first five parts
                    // rebuild the GUID and parts[5] is "Debug-A".
                    Guid id = new Guid(string.Format("{0}-{1}-{2}-{3}-{4}", parts[0], parts[1], parts[2], parts[3], parts[4]));
                    string configName = parts[5];
                    buildContext = new CyBuildContext(id, CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.NoTarget), configName);
                }

                // The name/value list read from the XML is copied into a new file map for this
                // context.
                var readNameVals = CyXmlSerializableTools.ReadNameValList(reader);
                CyDictionary<string, string> cfgDict = new CyDictionary<string, string>(readNameVals);
                m_internalDict.Add(buildContext, cfgDict);

                // Moves to the next content node so the loop test sees the following sibling.
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            ZalroVio.SuppressUnused(expectedEndTag);

            // Each pass handles the element under the reader and ends when the marker reports the
            // subtree finished.
            var marker = new CyXmlSubtreeMarker(reader);
            while(marker.IsDone() == false)
            {
                switch (reader.LocalName)
                {
                    case CodeGenCmdLineTag:
                        DeserializeCodeGenCmdLine(reader);
                        // Each known element is read in place, then the reader is advanced so the
                        // next pass switches on the following element.
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    case GenericCmdLineDataTag:
                        DeserializeGenericCmdLineData(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    default:
                        // Unrecognised elements are kept by the misc serializer and written back
                        // by WriteXml.
                        m_miscSerializer.AddData(reader);
                        break;
                }
            }
        }

        private void DeserializeCodeGenCmdLine(XmlReader reader)
        {
            // XmlReader's attribute indexer gives null when "v" is absent, so CodeGenCmdLine can
            // become null here.
            CodeGenCmdLine = reader["v"];
        }

        /// <summary>
        /// Builds a new map. Contexts with a real processor are copied across. A NoTarget context
        /// becomes one context per processor type of its toolchain, each with the same toolchain ID
        /// and configuration. For example, with supported types A and B, (T, NoTarget, Debug)
        /// becomes (T, A, Debug) holding the original file map and (T, B, Debug) holding a copy. If
        /// the toolchain supports no types, that context's entries are dropped. The shown code
        /// always returns CyErr.Ok.
        /// </summary>
        public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            CyErr err = CyErr.Ok;

            var newBuildContextMap = new CyDictionary<CyBuildContext, CyDictionary<string, string>>();
            CyToolchainMgr toolChainMgr = CyToolchainMgr.GetAppPlugin();
            foreach (CyBuildContext buildContext in m_internalDict.Keys)
            {
                if (buildContext.Processor.Type == CyDcProcessorType.NoTarget)
                {
                    // The first new context takes the existing file map; the rest get ShallowClone
                    // copies, so the expanded contexts do not share one map object.
                    bool isFirst = true;
                    foreach (var type in toolChainMgr.GetToolchain(buildContext.ToolchainID).SupportedProcessorTypes)
                    {
                        CyDictionary<string, string> cmdLine;
                        if (isFirst)
                        {
                            cmdLine = m_internalDict[buildContext];
                            isFirst = false;
                        }
                        else
                        {
                            cmdLine = m_internalDict[buildContext].ShallowClone();
                        }

                        CyBuildContext newBuildContext = new CyBuildContext(buildContext.ToolchainID, CyDcProcessor.GetGenericProcessorForType(type),
                                                                            buildContext.Configuration);
                        newBuildContextMap[newBuildContext] = cmdLine;
                    }
                }
                else
                {
                    newBuildContextMap[buildContext] = m_internalDict[buildContext];
                }
            }

            // The map is replaced only after the loop, so the loop never changes the keys it is
            // enumerating.
            m_internalDict = newBuildContextMap;
            return err;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// When ReadTypeStartElement returns true, the content is read for the version it reports.
        /// The end-element check and the final advance run in both cases, which leaves the reader
        /// past this element.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string endTag;
            int actualVersion;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyCmdLineData),
                                                            out endTag,
                                                            out actualVersion))
            {
                CyXmlSerializableTools.ReadToContent(reader);
                switch (actualVersion)
                {
                    case 1:
                    case 2:
                        Deserialize(reader, endTag);
                        break;
                    default:
                        // Any version other than 1 or 2 stops loading, and the reader's depth is
                        // recorded in the error.
                        throw new CyXmlUnknownVersion(typeof(CyCmdLineData).ToString(), actualVersion, reader.Depth);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, endTag);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        /// <summary>
        /// Writes the version-2 type element containing the genericCmdLineData block, with one
        /// "name" element per context (v = the serialized context, then its file/command pairs),
        /// then the code-gen element, then the preserved unknown elements. Deserialize dispatches
        /// by element name, so it does not depend on this order.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {   
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyCmdLineData), XmlVersion);

            //Write generic cmd line data
            writer.WriteStartElement(GenericCmdLineDataTag);
            foreach (var pair in m_internalDict)
            {
                writer.WriteStartElement("name");
                writer.WriteAttributeString("v", pair.Key.Serialize());
                CyXmlSerializableTools.WriteNameValPairList(writer, pair.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // Write code gen option
            writer.WriteStartElement(CodeGenCmdLineTag);
            writer.WriteAttributeString("v", CodeGenCmdLine);
            writer.WriteEndElement();

            m_miscSerializer.WriteData(writer);
            // Closes the element opened by WriteTypeStartElement.
            writer.WriteEndElement();
        }

        #endregion
        #endregion

        #region Private members

        /// <summary>
        /// Build context to (file name to command line).
        /// </summary>
        private CyDictionary<CyBuildContext, CyDictionary<string, string>> m_internalDict;
        /// <summary>
        /// Passed by reference to clones, so a clone and its source write the same preserved
        /// elements.
        /// </summary>
        private CyXmlMiscSerializer m_miscSerializer;

        #endregion Private members
    }
}
