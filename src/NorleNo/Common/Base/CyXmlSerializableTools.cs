#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;

#endregion

namespace NorleNo.Common.Base
{
    public static class CyXmlSerializableTools
    {
        public delegate void CyXmlListReadEntryDelegate(XmlReader reader);

        //list of tags used when writing diiferent parts of an object.  Public so that other items
        //5)PLEASE Don't refrence these tags outside of just reading in your top-level object.
        public const string BootComponent = "boot_component";
        public const string BuildAction = "build_action";
        public const string Config = "config";
        public const string CurrentConfig = "current_config";
        public const string CurrentPlatform = "current_platform";
        public const string CurrentProject = "current_project";
        public const string CustomData = "custom_data";
        public const string Dependency = "dependency";
        public const string Dependencies = "dependencies"; //<dependencies> id_guid sExcept plus 0...n <dependency> tags
        public const string EnumType = "enumeration_type";
        public const string EnumList = "enumerator_list";
        public const string Files = "files";
        public const string Filter = "filter";
        public const string Filters = "filters";
        public const string ItemCount = "item_count";
        public const string IgnoredDeps = "ignored_deps";
        public const string LibDeps = "library_deps";
        public const string LibDep = "library_dep";
        public const string MainFile = "main_file";
        public const string Name = "name";
        public const string Persistent = "persistent"; //static user preference
        public const string Pair = "name_val_pair";
        public const string PlatformName = "platform"; // svc
        public const string Platforms = "platforms"; // svc
        public const string Toolchain = "platform"; // design workspace file
        public const string Processor = "processor";
        public const string Processors = "processors";
        public const string Project = "project"; //generic project element
        public const string ProjectCurrentConfig = "project_current_config";
        public const string ProjectCurrentToolchain = "project_current_platform";
        public const string ProjectCurrentProcessorType = "project_current_processor";
        public const string ProjectID = "project_id";
        public const string FileProcessor = "file_processor";
        public const string FileProcessors = "file_processors";
        public const string ProjectProcessor = "project_processor";
        public const string ProjectProcessors = "project_processors";
        public const string GENERATE_DESCRIPTION_FILES_XML_KEY = "GenerateDescriptionFiles";
        public const string Projects = "projects"; //generic projects element
        public const string Properties = "properties"; //properties tag for ID'ing property container in idw file
        public const string PropertyPage = "property_page"; //PDL-defined tab
        public const string PropertyPages = "property_pages"; //container for PDL-defined property tabs
        public const string Property = "property"; //PDL-defined property
        public const string QualifiedName = "qualified_name"; //full component name
        public const string SelectedDevice = "selected_device"; //such as CY8CGH38
        public const string PdlPath = "pdl_path";
        public const string IncludePaths = "include_paths";
        public const string IncludePath = "include_path";
        public const string Defines = "defines";
        public const string Define = "define";
        public const string PdlPathForLastCodeGen = "pdl_path_for_last_code_gen";
        public const string PdlRelVersionForLastCodeGen = "pdl_rel_ver_for_last_code_gen";
        public const string SelectedDeviceRevision = "selected_device_revision";
        public const string SerializationMode = "serial_mode"; //how to save data to xml
        public const string Settings = "settings"; //properties tag for saving component settings
        public const string ToolChainName = "toolchain";
        public const string Toolchains = "toolchains";
        public const string TopComponent = "top_block";
        public const string SoftwarePackName = "software_pack_name";

        public const string TypeName = "type_name"; //data type
        public const string Value = "v";
        public const string Version = "version"; //version of class being saved
        public const string WorkspaceDependencies = "wrkspc_dependencies";
        public const string WorkspaceDependency = "wrkspc_dependency";
        public const string WorkspaceID = "workspace_id";
        public const string WrkspcFolders = "wrkspc_folders";
        public const string CompGeneration = "component_generation";
        public const string LastSelectedTab = "last_selected_tab";
        public const string AppVersionLastSavedWith = "WriteAppVersionLastSavedWith";
        public const string AppVersionLastSavedWithPretty = "WriteAppMarketingVersionLastSavedWith";
        public const string CompDependentProjsGeneration = "component_dependent_projects_generation";
        public const string XmlContentsVersion = "xml_contents_version";
        private const string GuidPrefix = "CyGuid_";
        public const string Component = "component";
        public const string TimeTag = "deps_time";
        public const string LinkTimeTag = "link_deps_times";

        public static XmlNodeType ReadToContent(this XmlReader reader)
        {
            reader.Read();
            return reader.MoveToContent();
        }

        #region TypeMapper serialization

        /// <summary>
        /// This function moves the given reader to the next element and checks whether or not it represents a element.
        /// In addition, with a got element, it will map this element to a type and verity that this type matches the given type.
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="expectedType">The type that is expected to be read</param>
        /// <param name="expectedTag">Upon return, the tag that was read.  This tag should be used when looking for the end element</param>
        /// <param name="version">Upon return, the version number of the class that was read</param>
        /// <returns>true if the function completes successfully</returns>
        public static bool ReadTypeStartElement(this XmlReader reader, Type expectedType, out string expectedTag, out int version)
        {
            CyTypeMapper typeMapper = CyTypeMapper.GetInstance();

            Guid expectedGuid;

            typeMapper.GetGuid(expectedType, out expectedGuid);

            Type actualType;
            try
            {
                actualType = typeMapper.MapType(expectedGuid);

                if (!expectedType.Equals(actualType))
                {
                    throw new CyXmlInvalidGuidAttr(expectedType.ToString(), reader.Depth);
                }
            }
            catch (Exception ex)
            {
                ZalroVio.SuppressUnused(ex);
                throw new CyXmlInvalidGuidAttr(expectedType.ToString(), reader.Depth);
            }

            expectedTag = CreateGuidString(expectedGuid);

            var thisNode = reader.MoveToContent();
            if (XmlNodeType.Element != thisNode || reader.LocalName != expectedTag)
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedTag, reader.Depth);
            }

            string versionString = reader[Version];
            try
            {
                version = int.Parse(versionString);
            }
            catch (FormatException)
            {
                throw new CyXmlIllFormedVersionException(expectedTag, versionString, reader.Depth);
            }

            return true;
        }

        public static void WriteTypeStartElement(this XmlWriter writer, Type theType, int version)
        {
            object[] customAttrs = theType.GetCustomAttributes(typeof (System.Runtime.InteropServices.GuidAttribute), false);
            if (1 != customAttrs.Length)
            {
                throw new CyXmlInvalidGuidAttr();
            }

            Guid dataGuid;
            CyTypeMapper.GetInstance().GetGuid(theType, out dataGuid);

            string guidString = CreateGuidString(dataGuid);

            writer.WriteStartElement(guidString);
            writer.WriteAttributeString(TypeName, theType.ToString());
            writer.WriteAttributeString(Version, version.ToString());
        }

        public static string CreateGuidString([NotNull] Guid theGuid)
        {
            return GuidPrefix + theGuid.ToString();
        }

        /// <summary>
        /// The reader mustn't be at the end element of the thing you were just reading.  This does not do a read.
        /// </summary>
        /// <param name="reader">The reader whose current element names a mapped type</param>
        /// <returns>The type mapped from the guid in the reader's current node name</returns>
        public static Type ReadType(this XmlReader reader)
        {
            if (XmlNodeType.Element != reader.NodeType)
            {
                throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
            }

            //strip off prefix
            string guidIndicator = reader.LocalName.Length < GuidPrefix.Length ? reader.LocalName : reader.LocalName.Substring(0, GuidPrefix.Length);
            if (GuidPrefix != guidIndicator)
            {
                throw new CyXmlUnexpectedNodeType(guidIndicator, GuidPrefix, reader.Depth);
            }

            string guidString = reader.LocalName.Replace(GuidPrefix, "");
            var readGuid = new Guid(guidString);
            CyTypeMapper typeMapper = CyTypeMapper.GetInstance();

            return typeMapper.MapType(readGuid);
        }

        /// <summary>
        /// This function assumes that the count attribute of the list element is already read as part of this reader.
        /// Example XML:
        /// <listTag item_count="2">
        ///   <itemTag>
        ///     other stuff...
        ///   </itemTag>
        ///   <itemTag>
        ///     other stuff...
        ///   </itemTag>
        /// </listTag>
        /// </summary>
        /// <param name="reader">The reader whose current position is the itemCount attribute of a <listTag> tag.</param>
        /// <param name="listTag">The expected tag of the element that had the itemCount attribute</param>
        /// <param name="itemTag">The expected tag of the element that saved each item</param>
        /// <param name="entryDel">Delegate to call after an item tag is read, used to read in items of the list.  No parameters specifying specific items/actions
        /// to do should be given to this delegate.  The delegate should read the entirety of the "entry" tag from the reader.  Any work to be done with an item
        /// should be done after all reads are complete.</param>
        /// <returns>The number of items read on success, -1 on failure</returns>
        public static int ReadXmlList(this XmlReader reader, [Nullable] string listTag, string itemTag, CyXmlListReadEntryDelegate entryDel)
        {
            if (reader.NodeType == XmlNodeType.Element && (string.IsNullOrEmpty(listTag) || reader.LocalName == listTag))
            {
                //got item count
                int itemCount = int.Parse(reader[ItemCount]);

                if (0 == itemCount)
                {
                    return itemCount;
                }

                for (int i = 0; i < itemCount; ++i)
                {
                    ReadToContent(reader);

                    if (reader.NodeType != XmlNodeType.Element || (itemTag != null && reader.LocalName != itemTag))
                    {
                        throw new CyXmlUnexpectedElement(reader.LocalName, itemTag, reader.Depth);
                    }
                    entryDel(reader);
                }

                //finish reading to item end tag
                var nt = ReadToContent(reader);
                if (nt != XmlNodeType.EndElement || (listTag != null && reader.LocalName != listTag))
                {
                    throw new CyXmlUnexpectedElement(reader.LocalName, listTag, reader.Depth);
                }

                return itemCount;
            }
            else
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, listTag, reader.Depth);
            }
        }

        /// <summary>
        /// This function serializes an enumeration of items to the given list where each item's serialization has version information.
        /// It honors the order of the list being enumerated (IEnumerable).
        /// Example xml: given item V0 of data type CyFoo which has a version of 3
        /// <tag>
        ///   <CyDataTypes_CyFoo version="3">
        ///     other data as described by CyFoo's ReadXml()...
        ///   </CyDataTypes_CyFoo>
        ///   ^^ repeat for each item in list
        /// </tag>
        /// </summary>
        /// <param name="reader">The reader whose position indicates the starting element to read.  I.e. the first item to be read.</param>
        /// <param name="expectedListTag">The tag that surounds the list of items</param>
        /// <param name="list">A list to be populated with each type of item read</param>
        /// <typeparam name="T">The type of item to read from the reader.  Usually this is the Interface type.</typeparam>
        public static void ReadXmlListNoCount<T>([Const] this XmlReader reader, [Const] string expectedListTag, ICollection<T> list) where T : IXmlSerializable
        {
            if (reader.NodeType == XmlNodeType.Element && reader.LocalName == expectedListTag)
            {
                if (reader.IsEmptyElement)
                {
                    ReadToContent(reader);
                    return;
                }

                ReadToContent(reader);
                var subtreeMarker = new CyXmlSubtreeMarker(reader);
                while (!subtreeMarker.IsDone())
                {
                    //node is element, get type
                    var itemType = ReadType(reader);

                    object serializableObjInstance = null;
                    try
                    {
                        serializableObjInstance = Activator.CreateInstance(itemType, true);
                    }
                    catch (MissingMethodException)
                    {
                    }

                    if (null == serializableObjInstance || !(serializableObjInstance is IXmlSerializable))
                    {
                        throw new CyXmlUnexpectedType(reader.LocalName, "IXmlSerializable", reader.Depth);
                    }

                    var ixSerializableObjInstance = (IXmlSerializable) serializableObjInstance;
                    ixSerializableObjInstance.ReadXml(reader);

                    list.Add((T) ixSerializableObjInstance);

                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName != expectedListTag)
                    {
                        ReadToContent(reader);
                    }
                }
            }
            else
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedListTag, reader.Depth);
            }
        }

        /// <summary>
        /// Overload for compatibility with our kernel.
        /// </summary>
        /// <param name="reader">The reader whose position indicates the starting element to read.  I.e. the first item to be read.</param>
        /// <param name="expectedListTag">The tag that surounds the list of items</param>
        /// <returns>a list of Xml objects that the list explicitly implemented</returns>
        public static List<IXmlSerializable> ReadXmlListNoCount([Const] this XmlReader reader,
                                                                [Const] string expectedListTag)
        {
            var serializables = new List<IXmlSerializable>();
            ReadXmlListNoCount(reader, expectedListTag, serializables);
            return serializables;
        }

        /// <summary>
        /// This function reads the string values of the list element tagged by expectedListTag.
        /// </summary>
        /// <param name="reader">The reader whose position indicates the starting element to read.  I.e. the first item to be read.</param>
        /// <param name="expectedListTag">The tag that surounds the list of items</param>
        /// <returns>the strings read</returns>
        /// <summary>The same, adding the strings read to list.</summary>
        public static void ReadStringListNoCount(this XmlReader reader, [Const] string expectedListTag, ICollection<string> list)
        {
            foreach (string item in ReadStringListNoCount(reader, expectedListTag))
            {
                list.Add(item);
            }
        }

        public static ICollection<string> ReadStringListNoCount(this XmlReader reader, [Const] string expectedListTag)
        {
            var list = new List<string>();
            if (XmlNodeType.Element == reader.NodeType && reader.LocalName == expectedListTag)
            {
                if (reader.IsEmptyElement)
                {
                    return list; //empty list
                }
                ReadToContent(reader);
                while (XmlNodeType.EndElement != reader.NodeType)
                {
                    list.Add(reader.ReadString());
                    ReadToContent(reader);
                }
            }
            else
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedListTag, reader.Depth);
            }

            return list;
        }

        /// <summary>
        /// This function will serialize a enumerable string list to the xml file tagged by parameter listTag
        /// Note: This method assumes that the closing tag is respective of the listTag parameter
        /// in simple string language, this function will write
        /// <listTag>
        ///	 <CyValue_String v = "item">
        /// </ listTag >
        /// for every item in the "items" collection 
        /// While de-serializing I will try reading the strings by first reading the outer xml node and then the inner xml node v to get the value
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="listTag"></param>
        /// <param name="items"></param>
        public static void WriteStringListNoCount(this XmlWriter writer, string listTag, IEnumerable<string> items)
        {
            writer.WriteStartElement(listTag);

            foreach (string item  in items)
            {
                writer.WriteStartElement(Value); //1.0
                writer.WriteString(item);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// This function serializes an enumeration of items to the given list where each item is the same type and there is no version info on individual items.
        /// It honors the order of the list being enumerated (IEnumerable).
        /// </summary>
        /// <param name="writer">The writer is positioned such that the next elment written will be the collection's entire serialization.</param>
        /// <param name="listTag">The tag that surounds the list of items</param>
        /// <param name="items">items to be serialized</param>
        public static void WriteSerializableListNoCount<T>([Const] this XmlWriter writer, [Const] string listTag,
                                                           [NotNull] [Const] IEnumerable<T> items)
            where T : IXmlSerializable
        {
            writer.WriteStartElement(listTag);
            foreach (T item in items)
            {
                var serializableObject = (IXmlSerializable) item;
                serializableObject.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        #endregion

        #region codeMapper serialization

        //@@CODEMAP_BEGIN
        internal static void WriteTypeInfo(XmlWriter writer, List<Type> knownTypes, string typeAttrName, Type t)
        {
            int typeID = knownTypes.IndexOf(t);
            if (typeID == -1)
            {
                typeID = knownTypes.Count;
                knownTypes.Add(t);
                writer.WriteAttributeString(typeAttrName, t.AssemblyQualifiedName);
            }

            writer.WriteAttributeString("typeID", typeID.ToString());
        }


        internal static void WriteCyTypeInfo(XmlWriter writer, List<Type> knownTypes, string guidAttrName, Type t)
        {
            int typeID = knownTypes.IndexOf(t);
            if (typeID == -1)
            {
                typeID = knownTypes.Count; //use the count before adding this type to the list
                knownTypes.Add(t);

                string guid;
                CyTypeMapper.GetInstance().GetGuid(t, out guid);

                writer.WriteAttributeString(guidAttrName, guid);
            }

            writer.WriteAttributeString("typeID", typeID.ToString());
        }

        /// <summary>
        /// Reads the current element as a norleno data type (guid), verifys type consistancy.  This function expects not what
        /// type is expected, since it can handle either data kind, but rather that the element provides all
        /// the info it needs for its specific type;
        /// </summary>
        /// <param name="reader">XmlReader currently pointing at a guid + version element</param>
        /// <param name="expectedTypeString">Type to compare against the deserialized type</param>
        /// <param name="actualType">Upon return, contains the read type</param>
        /// <returns>true if the types match and every read happens correctly</returns>
        internal static Type GetCyTypeInfo(XmlReader reader, Dictionary<int, Type> knownTypes, string expectedGuidString, string expectedTypeString, CyTypeMapper mapper)
        {
            var typeID = int.Parse(reader["typeID"]);
            Type actualType;
            if (!knownTypes.TryGetValue(typeID, out actualType))
            {
                string guidID = reader[expectedGuidString];
                if (guidID != null)
                {
                    actualType = mapper.MapType(new Guid(guidID));
                    if (null == actualType)
                    {
                        throw new Exception();
                    }
                    knownTypes.Add(typeID, actualType);
                }
                else
                {
                    actualType = GetTypeInfo(reader, knownTypes, expectedTypeString);
                }
            }
            else
            {
                //sanity check.  v6.4 and greater unambigously use cy-factory typeIDs
                if (reader[expectedTypeString] != null)
                {
                    throw new CyXmlUnexpectedElement(reader[expectedTypeString], String.Empty, reader.Depth);
                }
            }
            return actualType;
        }

        /// <summary>
        /// Reads the current element as a .net framework type, verifys type consistancy
        /// </summary>
        /// <param name="reader">XmlReader currently pointing at the typeID element</param>
        /// <param name="expectedTypeString">Type to compare against the deserialized type</param>
        /// <param name="actualType">Upon return, contains the read type</param>
        /// <returns>true if the types match and every read happens correctly</returns>
        internal static Type GetTypeInfo(XmlReader reader, Dictionary<int, Type> knownTypes, string expectedTypeString)
        {
            var typeID = int.Parse(reader["typeID"]);
            Type actualType;
            if (!knownTypes.TryGetValue(typeID, out actualType))
            {
// ReSharper disable once UnusedVariable
                var mapper = CyTypeMapper.GetInstance();
                string givenTypeName = reader[expectedTypeString];
                string mappedTypeName = MapNewTypeName(givenTypeName);
                actualType = Type.GetType(mappedTypeName);
                knownTypes.Add(typeID, actualType);
            }
            return actualType;
        }

        #endregion

        #region Name-val helpers

        public static void WriteNameValPairList<T, U>(this XmlWriter writer, IEnumerable<KeyValuePair<T, U>> nameValList)
        {
            WriteNameValPairList(writer, nameValList, t => t.ToString(), u => u.ToString());
        }

        public static void WriteNameValPairList<T, U>(this XmlWriter writer, IEnumerable<KeyValuePair<T, U>> nameValList, Func<T, string> nameToString, Func<U, string> valueToString)
        {
            foreach (KeyValuePair<T, U> pair in nameValList)
            {
                WriteNameValueItem(writer, nameToString(pair.Key), valueToString(pair.Value));
            }
        }

        public static void WriteNameValueItem(this XmlWriter writer, string name, string value)
        {
            writer.WriteStartElement(Pair); //v1.0
            writer.WriteAttributeString(Name, name);
            writer.WriteAttributeString(Value, value);
            writer.WriteEndElement();
        }

        public static Dictionary<string, string> ReadNameValList(this XmlReader reader)
        {
            var dict = new Dictionary<string, string>();

            XmlNodeType nt = ReadToContent(reader);
            if (XmlNodeType.Element != nt || reader.LocalName != Pair)
            {
                throw new CyXmlUnexpectedElement(nt.ToString(), Pair, reader.Depth);
            }

            while (reader.LocalName == Pair)
            {
                dict.Add(reader[Name], reader[Value]);
                nt = ReadToContent(reader);
            }
            return dict;
        }

        #endregion
        //@@CODEMAP_END

        #region TypeMap override functions

        /// <summary>
        /// This function maps an old type to a new one including generics.
        /// </summary>
        /// <param name="givenTypeName">The type to map</param>
        /// <returns>The mapped type</returns>
        private static string MapNewTypeName(string givenTypeName)
        {
            string retString = givenTypeName;

            //Find the Cydwr data type (a marker field that is no longer needded)
            //cut it out
            int markerIndex = givenTypeName.IndexOf("NorleNo.Common.ProjMgmt.DWR.CyDWRDataEntry, CyPrjMgmt");
            if (markerIndex >= 0)
            {
                //save the left
                retString = givenTypeName.Substring(0, markerIndex);
                retString += "NorleNo.Common.Db.DeviceDb.Catalog.CyResourceEntry, cydevicedb";

                //get the right
                markerIndex = givenTypeName.IndexOf(']', markerIndex);

                retString += givenTypeName.Substring(markerIndex);

                //reform the type
            }

            return retString;
        }

        #endregion

        public static void CheckEndElement(this XmlReader reader, string expectedTag)
        {
            if (reader.LocalName != expectedTag)
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedTag, reader.Depth);
            }

            if (!reader.IsEmptyElement && reader.NodeType != XmlNodeType.EndElement)
            {
                throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.EndElement.ToString(), reader.Depth);
            }
        }
    }
}
