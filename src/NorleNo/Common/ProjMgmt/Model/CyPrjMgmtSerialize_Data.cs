/*
 * Converts project-management model data to and from XML through custom IXmlSerializable wrappers.
 * Writing goes through the constructors that take live model objects, then WriteXml. Reading goes
 * through the static Deserialize factories, which create an empty instance and then call ReadXml
 * on a reader placed at the wrapper's element. The global-settings wrapper stores one list of
 * name/value pairs per tool, under GlobalTools and GlobalPages elements. Tool-chain settings are
 * flattened into single '@'-joined keys that carry the toolchain, configuration, processor, tool,
 * optional category and setting ID. After reading, the readers advance the XmlReader to the next
 * content with ReadToContent so that callers can continue with sibling elements.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Model
{
    #region CyComponentManifestSerialize

    /// <summary>
    /// Custom serialization. Versioned.
    /// </summary>
    [Guid("B902E263-07FD-4066-B134-4A56DA1DBCCE")]
    [CyTypeMapper]
    public class CyComponentManifestSerialize : IXmlSerializable
    {
        /// <summary>
        /// WriteXml stamps this version. ReadXml accepts only this value and throws
        /// CyXmlUnknownVersion for any other.
        /// </summary>
        private const Int32 VERSION = 1;

        public CyPrjMgmtComponentSerialize Component { get; private set; }
        /// <summary>
        /// CanonicalFile is not written to the XML. When reading, it comes from the Deserialize
        /// caller; when writing, it is taken from the component's VirtualName.
        /// </summary>
        public String CanonicalFile { get; private set; }


        public CyComponentManifestSerialize(CyPrjMgmtComponent component)
        {
            Component = new CyPrjMgmtComponentSerialize(component);
            CanonicalFile = component.VirtualName;
        }

        /// <summary>
        /// Used only by Deserialize; Component stays null until ReadXml fills it.
        /// </summary>
        protected CyComponentManifestSerialize()
        {
        }

        internal static CyComponentManifestSerialize Deserialize(String canonicalFile, XmlReader reader)
        {
            CyComponentManifestSerialize ret = new CyComponentManifestSerialize();
            ret.CanonicalFile = canonicalFile;
            ret.ReadXml(reader);
            return ret;
        }

        #region IXmlSerializable Members

        public virtual XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            int ver;
            string endEltName;
            // endEltName is checked at the end whether or not the typed start element was
            // recognised.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyComponentManifestSerialize), out endEltName, out ver))
            {
                CyXmlSerializableTools.ReadToContent(reader);

                switch (ver)
                {
                    case VERSION:
                        // An element with no content skips the child loop entirely, leaving
                        // Component unset.
                        if (reader.NodeType != XmlNodeType.EndElement)
                        {
                            CyXmlSubtreeMarker subtree = new CyXmlSubtreeMarker(reader);
                            // Only "component" children are read. If several are present, each one
                            // replaces the previous, so the last one wins.
                            while (!subtree.IsDone())
                            {
                                switch (reader.LocalName)
                                {
                                    case "component":
                                        CyXmlSerializableTools.ReadToContent(reader);
                                        Component = new CyPrjMgmtComponentSerialize();
                                        Component.ReadXml(reader);
                                        CyXmlSerializableTools.ReadToContent(reader);
                                        break;
                                }
                            }
                        }
                        break;
                    default:
                        throw new CyXmlUnknownVersion(typeof(CyComponentManifestSerialize).ToString(), ver, reader.Depth);
                }
            }
            CyXmlSerializableTools.CheckEndElement(reader, endEltName);
            CyXmlSerializableTools.ReadToContent(reader);
        }
        

        public void WriteXml(XmlWriter writer)
        {
            // The versioned start element opened here matches what ReadTypeStartElement expects,
            // and the second WriteEndElement below closes it.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyComponentManifestSerialize), VERSION);
            writer.WriteStartElement("component");
                Component.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        #endregion

    }
    #endregion

    #region CyProjectExprTypeMgrSerialize

    /// <summary>
    /// Custom serialization.
    /// </summary>
    public class CyPrjMgmtExprTypeMgrSerialize : IXmlSerializable
    {
        private const Int32 VERSION = 1;
        private CyExprTypeMgr TypeManager;

        public CyPrjMgmtExprTypeMgrSerialize(CyExprTypeMgr typeMgr)
        {
            TypeManager = typeMgr;
        }

        protected CyPrjMgmtExprTypeMgrSerialize()
        {
        }

        internal static CyPrjMgmtExprTypeMgrSerialize Deserialize(XmlReader reader)
        {
            CyPrjMgmtExprTypeMgrSerialize ret = new CyPrjMgmtExprTypeMgrSerialize();
            ret.ReadXml(reader);
            return ret;
        }

        #region IXmlSerializable Members

        public virtual XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public virtual void ReadXml(XmlReader reader)
        {
            // Every read starts from a new manager named "PrjMgmtTypeMgr", so nothing from an
            // earlier state survives.
            TypeManager = new CyExprTypeMgr("PrjMgmtTypeMgr");
            TypeManager.ReadXml(reader);

            // Remove all user types - for backward compatibility
            TypeManager.ClearNonBuiltinTypes();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            // Every type in the manager is written, but ReadXml clears the non-builtin ones again
            // after loading.
            TypeManager.WriteXml(writer);
        }

        #endregion
    }
    #endregion

    #region CyGlobalProjectSettingsSerialize

    /// <summary>
    /// Custom serialization.
    /// </summary>
    public class CyPrjMgmtGlobalProjectSettingsSerialize : IXmlSerializable
    {
        private const Int32 VERSION = 1;
        internal const string GlobalXmlMarker = "GlobalSettings";
        private const String PagesXmlMarker = "GlobalPages";
        private const String ToolsXmlMarker = "GlobalTools";
        /// <summary>
        /// These tool names are the persisted form of the tool IDs, and GetToolName and GetToolID
        /// map between them in both directions. Renaming a name would stop existing files from
        /// mapping back to their tool.
        /// </summary>
        private const string TOOL_KEY_CODEGEN = "Code Generation";
        private const string TOOL_KEY_CUSTOMIZER = "Customizer";
        private const string TOOL_KEY_DEBUG = "Debug Page";
        private const string TOOL_KEY_PDL = "Peripheral Driver Library";
        private const string TOOL_KEY_TARGETIDES = "Target IDEs";
        /// <summary>
        /// Holds one entry per tool ID, each a list of (setting ID, persisted value) pairs kept in
        /// insertion order.
        /// </summary>
        public readonly Dictionary<CyPropertyPagesEnums, IList<KeyValuePair<String, String>>> Settings;

        public CyPrjMgmtGlobalProjectSettingsSerialize(CyGlobalProjectSettings settings)
        {
            Settings = new Dictionary<CyPropertyPagesEnums, IList<KeyValuePair<String, String>>>();

            // Each registered tool's settings are copied in order. Dictionary.Add throws if two
            // registered tools share an ID.
            IEnumerable<JalvaLorettings> registeredTools = settings.RegisteredTools;
            foreach (JalvaLorettings toolSetting in registeredTools)
            {
                List<KeyValuePair<String, String>> toolPropertyPages = new List<KeyValuePair<String, String>>();

                foreach (CyToolChainSetting setting in toolSetting.Settings)
                {
                    toolPropertyPages.Add(new KeyValuePair<String, String>(setting.ID, setting.GetPersistedValue()));
                }
                Settings.Add(toolSetting.ID, toolPropertyPages);
            }
        }
        
        /// <summary>
        /// Parameterless constructor that Deserialize uses before ReadXml fills Settings.
        /// </summary>
        public CyPrjMgmtGlobalProjectSettingsSerialize()
        {
            Settings = new Dictionary<CyPropertyPagesEnums, IList<KeyValuePair<String, String>>>();
        }

        internal static CyPrjMgmtGlobalProjectSettingsSerialize Deserialize(XmlReader reader)
        {
            CyPrjMgmtGlobalProjectSettingsSerialize ret = new CyPrjMgmtGlobalProjectSettingsSerialize();
            ret.ReadXml(reader);
            return ret;
        }

        #region IXmlSerializable Members

        public virtual XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public virtual void ReadXml(XmlReader reader)
        {
            // Reading expects an empty GlobalPages marker first, which mirrors the empty marker
            // that WriteXml emits before the tool entries.
            CyXmlSerializableTools.ReadToContent(reader);

            if (XmlNodeType.Element != reader.MoveToContent() || !reader.LocalName.Equals(PagesXmlMarker))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, PagesXmlMarker, reader.Depth);
            }
            CyXmlSerializableTools.ReadToContent(reader);
            // If the reader is already at the end of an enclosing "name" element, no tool entries
            // follow and Settings stays empty.
            if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("name"))
            {
                //if there were no completed properties, that is fine.  If we stop here, that's even better
                return;
            }
            // Reads tool entries for as long as the reader sits on a GlobalTools element; each
            // call to ReadTools moves the reader past at least one entry.
            while (reader.LocalName.Equals(ToolsXmlMarker))
            {
                ReadTools(reader);
            }
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            // This empty marker carries no data, but ReadXml rejects input that lacks it.
            writer.WriteStartElement(PagesXmlMarker);
            writer.WriteEndElement();

            foreach (KeyValuePair<CyPropertyPagesEnums, IList<KeyValuePair<String, String>>> item in Settings)
            {
                String toolName = GetToolName(item.Key);
                IList<KeyValuePair<String, String>> settings = item.Value;
                writer.WriteStartElement(ToolsXmlMarker);
                // An ID that GetToolName does not map is written with an empty name, and on
                // reading that name maps back to None.
                writer.WriteAttributeString("name", toolName);
                writer.WriteStartElement(PagesXmlMarker);
                foreach (KeyValuePair<String, String> setting in settings)
                {
                    // Each key is prefixed with "General@". ReadPages splits on '@' and keeps the
                    // second piece, so "Opt" is written as "General@Opt" and read back as "Opt". A
                    // key that itself contains '@' splits into more pieces and is dropped when
                    // read.
                    CyXmlSerializableTools.WriteNameValueItem(writer, ("General@" + setting.Key), setting.Value);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        internal static string GetToolName(CyPropertyPagesEnums id)
        {
            switch (id)
            {
                case CyPropertyPagesEnums.Customizer:
                    return TOOL_KEY_CUSTOMIZER;
                case CyPropertyPagesEnums.CodeGen:
                    return TOOL_KEY_CODEGEN;
                case CyPropertyPagesEnums.Debug:
                    return TOOL_KEY_DEBUG;
                case CyPropertyPagesEnums.PDL:
                    return TOOL_KEY_PDL;
                case CyPropertyPagesEnums.TargetIdes:
                    return TOOL_KEY_TARGETIDES;
                default:
                    return string.Empty;
            }
        }

        private static CyPropertyPagesEnums GetToolID(string name)
        {
            switch (name)
            {
                case TOOL_KEY_CUSTOMIZER:
                    return CyPropertyPagesEnums.Customizer;
                case TOOL_KEY_CODEGEN:
                    return CyPropertyPagesEnums.CodeGen;
                case TOOL_KEY_DEBUG:
                    return CyPropertyPagesEnums.Debug;
                case TOOL_KEY_PDL:
                    return CyPropertyPagesEnums.PDL;
                case TOOL_KEY_TARGETIDES:
                    return CyPropertyPagesEnums.TargetIdes;
                default:
                    // Unrecognised names map to None, and their settings are still stored under
                    // that key.
                    return CyPropertyPagesEnums.None;
            }
        }

        private void ReadTools(XmlReader reader)
        {
            // The reader must be positioned on a GlobalTools element; anything else throws
            // CyXmlUnexpectedElement.
            if (XmlNodeType.Element != reader.MoveToContent() || !reader.LocalName.Equals(ToolsXmlMarker))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, ToolsXmlMarker, reader.Depth);
            }
            if (!reader.IsEmptyElement)
            {
                do
                {
                    // The name attribute must be read before ReadToContent moves the reader into
                    // the element's GlobalPages child.
                    String toolName = reader["name"];
                    CyXmlSerializableTools.ReadToContent(reader);
                    ReadPages(reader, GetToolID(toolName));
                }
                while (reader.NodeType == XmlNodeType.Element && reader.LocalName.Equals(ToolsXmlMarker));
                // After the pages are read, the reader must be on the closing GlobalTools tag, and
                // the final ReadToContent steps past it so that ReadXml can look for the next
                // sibling.
                CyXmlSerializableTools.CheckEndElement(reader, ToolsXmlMarker);
            }
            CyXmlSerializableTools.ReadToContent(reader);
        }

        private void ReadPages(XmlReader reader, CyPropertyPagesEnums tool)
        {
            if (XmlNodeType.Element != reader.MoveToContent() || !reader.LocalName.Equals(PagesXmlMarker))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, PagesXmlMarker, reader.Depth);
            }
            // An empty GlobalPages element means the tool had no settings, and no entry is added
            // to Settings for it.
            if (reader.IsEmptyElement)
            {
                CyXmlSerializableTools.ReadToContent(reader);
                return;
            }
            Dictionary<String, String> allPropertyPages = CyXmlSerializableTools.ReadNameValList(reader);
            foreach (KeyValuePair<String, String> propertyPageData in allPropertyPages)
            {
                // RemoveEmptyEntries makes "General@@Opt" also yield two pieces. Only keys with
                // exactly two pieces are kept, and the first piece is discarded.
                String[] pieces = propertyPageData.Key.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                if (pieces.Length == 2)
                {
                    //ignore the first one.

                    String name = pieces[1];
                    IList<KeyValuePair<String, String>> propertyPageItems;
                    // Entries for the same tool that appear more than once are merged into one
                    // list.
                    if (!Settings.TryGetValue(tool, out propertyPageItems))
                    {
                        propertyPageItems = Settings[tool] = new List<KeyValuePair<string, string>>();
                    }
                    propertyPageItems.Add(new KeyValuePair<string, string>(name, propertyPageData.Value));
                }
            }
            CyXmlSerializableTools.ReadToContent(reader);
        }
        #endregion
    }
    #endregion

    #region CyPrjMgmtToolSettingSerialize

    /// <summary>
    /// One tool-chain setting together with its build context, stored as an '@'-joined key and its
    /// persisted value inside a name/value item.
    /// </summary>
    public class CyPrjMgmtToolSettingSerialize
    {
        public readonly CyBuildContext Context;
        public readonly string Tool;
        public readonly string Category;
        public readonly string ID;
        public readonly string Value;

        public CyPrjMgmtToolSettingSerialize(CyBuildContext context, string tool, string category, string settingId, string value)
        {
            Context = context;
            Tool = tool;
            Category = category;
            ID = settingId;
            Value = value;
        }

        #region Serialization

        //Serialize
        internal static void Serialize(IList<CyPrjMgmtToolSettingSerialize> settings, XmlWriter writer)
        {
            foreach (CyPrjMgmtToolSettingSerialize s in settings)
            {
                Serialize(s, writer);
            }
        }

        internal static void Serialize(CyPrjMgmtToolSettingSerialize setting, XmlWriter writer)
        {
            string key;
            // General settings omit the category and give 5 parts, such as
            // "tc@Debug@proc@General@Opt". Settings of other tools carry it and give 6 parts, such
            // as "tc@Debug@proc@Linker@Cat@Opt". ParseSetting relies on these two part counts.
            if ("General" == setting.Tool)
            {
                //toolchain@configuration@processor@General@[ID]
                key = string.Format("{0}@{1}@{2}@{3}@{4}"
                    , setting.Context.ToolchainID
                    , setting.Context.Configuration
                    , setting.Context.Processor.GetSerializationName()
                    , setting.Tool
                    , setting.ID);
            }
            else
            {
                //toolchain@configuration@processor@[ToolName]@[Category]@[ID]
                key = string.Format("{0}@{1}@{2}@{3}@{4}@{5}"
                    , setting.Context.ToolchainID
                    , setting.Context.Configuration
                    , setting.Context.Processor.GetSerializationName()
                    , setting.Tool
                    , setting.Category
                    , setting.ID);
            }

            CyXmlSerializableTools.WriteNameValueItem(writer, key, setting.Value);
        }

        internal static IList<CyPrjMgmtToolSettingSerialize> CreateSerializeObjects(CyBuildContext context, CyToolChainSettings toolchain)
        {
            List<CyPrjMgmtToolSettingSerialize> ret = new List<CyPrjMgmtToolSettingSerialize>();

            // The tool names passed here become the tool segment of each key. Settings are
            // gathered in this fixed order: general, assembly, C/C++, library, linker and user
            // commands.
            foreach (CyToolChainSetting setting in toolchain.GeneralSettings.Settings)
                ret.Add(SerializeSetting(context, "General", setting));

            foreach (CyToolChainSetting setting in toolchain.AsmSettings.Settings)
                ret.Add(SerializeSetting(context, "Assembly", setting));

            foreach (CyToolChainSetting setting in toolchain.CompileSettings.Settings)
                ret.Add(SerializeSetting(context, "C/C++", setting));

            foreach (CyToolChainSetting setting in toolchain.LibrarySettings.Settings)
                ret.Add(SerializeSetting(context, "Library Generation", setting));

            foreach (CyToolChainSetting setting in toolchain.LinkSettings.Settings)
                ret.Add(SerializeSetting(context, "Linker", setting));

            foreach (CyToolChainSetting setting in toolchain.UserCommandsSettings.Settings)
                ret.Add(SerializeSetting(context, "User Commands", setting));

            return ret;
        }

        internal static CyPrjMgmtToolSettingSerialize SerializeSetting(CyBuildContext context, string tool, CyToolChainSetting setting)
        {
            // The category is normalised through ConvertCategory. For General settings it is kept
            // on the object but not written into the key.
            CyPrjMgmtToolSettingSerialize ret = new CyPrjMgmtToolSettingSerialize(context, tool, CyToolChainSettings.ConvertCategory(setting.Category),
                setting.ID, setting.GetPersistedValue());
            return ret;
        }

        internal static List<CyPrjMgmtToolSettingSerialize> Deserialize(XmlReader reader)
        {
            string version = reader["v"];
            List<CyPrjMgmtToolSettingSerialize> settings = new List<CyPrjMgmtToolSettingSerialize>();

            Dictionary<string, string> nameValList = CyXmlSerializableTools.ReadNameValList(reader);

            foreach (var pair in nameValList)
            {
                var setting = ParseSetting(pair);
                // Keys that ParseSetting rejects, or that belong to skipped tools, are silently
                // left out of the result.
                if (setting != null)
                    settings.Add(setting);
            }

            //consume the closing '</name>'
            if (reader.NodeType != XmlNodeType.EndElement || reader.LocalName != "name")
            {
                throw new CyXmlUnexpectedElement(reader.NodeType.ToString(), "name", reader.Depth);
            }
            CyXmlSerializableTools.ReadToContent(reader);
            return settings;
        }

        /// <summary>
        /// Parses "toolchain@configuration@processor@tool[@category]@setting".
        /// </summary>
        internal static CyPrjMgmtToolSettingSerialize ParseSetting(KeyValuePair<string,string> pair)
        {
            // A 5-part key is the General form without a category, and a 6-part key includes the
            // category.
            const int ONE_LESS_THAN_ORIGINAL_LEN = 5;
            string key = pair.Key;
            string value = pair.Value;
            string[] split = key.Split(new char[] { '@' });
            // Keys with any other number of parts, including those where a segment contains '@',
            // yield null.
            if (ONE_LESS_THAN_ORIGINAL_LEN == split.Length || (1+ONE_LESS_THAN_ORIGINAL_LEN) == split.Length)
            {
                string guid = split[0];
                string configuration = split[1];
                CyRsltOrErr<CyDcProcessor> proc = CyDcProcessor.CreateFromName(split[2]);
                // A processor name that cannot be parsed falls back to the generic NoTarget
                // processor instead of failing.
                CyDcProcessor processorType = proc.IsOk ? proc.Value : CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.NoTarget);

                {
                    // When the processor fails to parse, segment 2 is taken as the tool name. For
                    // example, "g@Debug@X@Linker@Cat@Opt" with an unknown X gives tool "X",
                    // category "Cat" and setting "Opt". In the 5-part form
                    // "g@Debug@proc@General@Opt", both tool and category read as "General".
                    string toolName = proc.IsNotOk ? split[2]: split[3];
                    string category = ONE_LESS_THAN_ORIGINAL_LEN == split.Length ? split[3] : split[4];
                    string settingName = ONE_LESS_THAN_ORIGINAL_LEN == split.Length ? split[4] : split[5];

                    // Customizer and Code Generation entries are skipped here, so Deserialize
                    // never returns them.
                    if (toolName == "Customizer" || toolName == "Code Generation")
                    {
                        return null;
                    }

                    // new Guid throws a FormatException when the first segment is not a GUID, and
                    // that exception propagates out of Deserialize.
                    var context = new CyBuildContext(new Guid(guid), processorType, configuration);
                    return new CyPrjMgmtToolSettingSerialize(context, toolName, category, settingName, value);
                }
            }
            return null;
        }
        #endregion //Serialization
    }
    #endregion
}
