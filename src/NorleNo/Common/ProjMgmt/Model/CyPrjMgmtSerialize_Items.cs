/*
 * Converts project-management items (files, folders, component dependency sets, library and design
 * projects) to XML and back through IXmlSerializable classes. Each class writes a start element
 * for its own type with a version number, then its base class's data, then its own child elements.
 * ReadTyped reads them back in the same shape: it checks the version, lets the base class read
 * first, then offers each remaining child element to a callback that either claims it or lets it
 * be skipped. Subclasses that add nothing to a file or folder wrap the shared file or folder
 * element in an outer element of their own type. Simple values are "v" attributes, and lists are
 * elements holding one "v" child per entry. Unknown elements are skipped, so extra elements do not
 * block loading, but a version newer than the class's own throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Reading and writing of the simple values the item serialization classes hold: a value is
    /// an element with a "v" attribute, a list is an element holding one such element per entry.
    /// </summary>
    internal static class CyPrjMgmtSerializeValues
    {
        /// <summary>
        /// A null value writes the element with no "v" attribute, and ReadValue then returns null
        /// for it. Null therefore reads back as null, and an empty string reads back as an empty
        /// string.
        /// </summary>
        internal static void WriteValue(XmlWriter writer, string tag, string value)
        {
            writer.WriteStartElement(tag);
            if (value != null)
                writer.WriteAttributeString("v", value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// A null list writes an empty element, which ReadList reads back as an empty list rather
        /// than null. A null entry becomes a "v" element with no attribute and reads back as null.
        /// </summary>
        internal static void WriteList(XmlWriter writer, string tag, IEnumerable<string> values)
        {
            writer.WriteStartElement(tag);
            foreach (string value in values ?? Enumerable.Empty<string>())
                WriteValue(writer, "v", value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the "v" attribute of the current element and moves past it.
        /// </summary>
        internal static string ReadValue(XmlReader reader)
        {
            // The XmlReader indexer yields null when the attribute is absent, so a missing "v" is
            // returned as null rather than failing.
            string value = reader["v"];
            // Skip moves past the whole element, children included, and MoveToContent steps over
            // whitespace. The caller is left on the next element or on the parent's end element.
            reader.Skip();
            reader.MoveToContent();
            return value;
        }

        /// <summary>
        /// Reads the entries of the current list element and moves past it.
        /// </summary>
        internal static List<string> ReadList(XmlReader reader)
        {
            // For example, a list element with children v="*.c" and v="*.h" gives ["*.c", "*.h"],
            // and an empty list element gives an empty list.
            var list = new List<string>();
            // An empty element has no separate end tag, so a single Read moves past it. The loop
            // below would otherwise look for an end element that does not exist.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                reader.MoveToContent();
                return list;
            }
            // The depth is recorded so the loop stops at this list's own end element and not at
            // some deeper end tag.
            int depth = reader.Depth;
            reader.Read();
            reader.MoveToContent();
            // The EOF test ends the loop on truncated input, where the end element never arrives.
            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
                // Every child element counts as an entry, whatever its name. Text and other node
                // types are stepped over one at a time.
                if (reader.NodeType == XmlNodeType.Element)
                    list.Add(ReadValue(reader));
                else
                {
                    reader.Read();
                    reader.MoveToContent();
                }
            }
            // This consumes the list's own end element so the caller continues after the list.
            reader.Read();
            reader.MoveToContent();
            return list;
        }

        /// <summary>
        /// Moves past an element this reader does not know.
        /// </summary>
        internal static void SkipElement(XmlReader reader)
        {
            // Used for elements no reader claims and after reading attribute-only elements. The
            // reader always moves forward, which the reading loops rely on.
            reader.Skip();
            reader.MoveToContent();
        }

        /// <summary>
        /// Reads an element of one of the serialization types: its element name names the type.
        /// </summary>
        internal static IXmlSerializable ReadObject(XmlReader reader)
        {
            // The element name is resolved to a type. If no type is found, or the type is not
            // IXmlSerializable, the element is skipped and null returned, so an unknown item is
            // dropped and not treated as an error.
            Type type = CyXmlSerializableTools.ReadType(reader);
            // Passing true lets Activator use non-public constructors, which is how the protected
            // parameterless constructors of these classes are reached.
            var obj = type == null ? null : Activator.CreateInstance(type, true) as IXmlSerializable;
            if (obj == null)
            {
                SkipElement(reader);
                return null;
            }
            obj.ReadXml(reader);
            return obj;
        }

        /// <summary>
        /// Reads this type's start element and the base data, calls readTag for each own element
        /// and reads the end element; readTag returns false for an element it does not know.
        /// </summary>
        internal static void ReadTyped(XmlReader reader, Type type, int version, Action<XmlReader> baseReader,
            Func<XmlReader, int, bool> readTag)
        {
            // Filled from the start element. readTag receives this read version, not the class's
            // VERSION, so a reader can tell older data apart.
            int inVersion;
            string endName;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, type, out endName, out inVersion))
            {
                // Only a version above the class's own throws. An equal or lower version is read
                // normally.
                if (inVersion > version)
                    throw new CyXmlUnknownVersion(type.ToString(), inVersion, reader.Depth);
            }
            // An empty element (<CyGuid_... />) has no content: the reader stays on it for its end.
            if (!reader.IsEmptyElement)
            {
                // The base class's element is read first, so each WriteXml must write
                // base.WriteXml before its own elements or the base reader would meet the wrong
                // element.
                CyXmlSerializableTools.ReadToContent(reader);
                if (baseReader != null)
                    baseReader(reader);

                // The base data may have been all there is: then the reader is already on this
                // element's end.
                if (reader.NodeType != XmlNodeType.EndElement)
                {
                    // The loop runs until the marker reports this element's content done. Every
                    // pass must advance the reader, so a readTag that returns true has to consume
                    // its element itself, as ReadValue, ReadList and SkipElement do.
                    var marker = new CyXmlSubtreeMarker(reader);
                    while (!marker.IsDone())
                    {
                        // Non-element nodes, and elements readTag does not claim, are skipped.
                        // Elements are offered in document order, so readers match by name and do
                        // not depend on position.
                        if (reader.NodeType != XmlNodeType.Element || !readTag(reader, inVersion))
                            SkipElement(reader);
                    }
                }
            }
            // The end element must match endName from the start element. The following
            // ReadToContent moves past it so the caller's loop sees the next sibling.
            CyXmlSerializableTools.CheckEndElement(reader, endName);
            CyXmlSerializableTools.ReadToContent(reader);
        }
    }

    //=================================================
    // Item list
    //=================================================
    /// <summary>
    /// The children of a container, each written as its own serialization object.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A01"), CyTypeMapper]
    public class CyPrjMgmtItemListSerialize : IXmlSerializable
    {
        /// <summary>
        /// Compared in ReadTyped against the version found in the file; a file with a higher number
        /// is refused.
        /// </summary>
        private const int VERSION = 1;

        public IList<IXmlSerializable> Items { get; private set; }

        public CyPrjMgmtItemListSerialize(IEnumerable<CyPrjMgmtItem> items)
        {
            // Items whose CreateSerializationObject returns null are left out, so the written list
            // can be shorter than the container's children.
            Items = items.Select(i => i.CreateSerializationObject()).Where(o => o != null).ToList();
        }

        protected CyPrjMgmtItemListSerialize()
        {
            Items = new List<IXmlSerializable>();
        }

        public System.Xml.Schema.XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader)
        {
            var items = new List<IXmlSerializable>();
            // No base reader is used. Every child element is claimed, even when ReadObject returns
            // null, because ReadObject has already skipped an unknown element.
            CyPrjMgmtSerializeValues.ReadTyped(reader, typeof(CyPrjMgmtItemListSerialize), VERSION, null, (r, v) =>
            {
                var obj = CyPrjMgmtSerializeValues.ReadObject(r);
                if (obj != null)
                    items.Add(obj);
                return true;
            });
            // Items is replaced only after the whole list is read. If reading throws, the previous
            // list stays in place.
            Items = items;
        }

        public void WriteXml(XmlWriter writer)
        {
            // Each child writes its own typed element, which ReadObject later maps back to a type
            // by its name.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtItemListSerialize), VERSION);
            foreach (var item in Items)
                item.WriteXml(writer);
            writer.WriteEndElement();
        }
    }

    //=================================================
    // Files
    //=================================================
    /// <summary>
    /// A project file: its build type and its per-file setting changes.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A02"), CyTypeMapper]
    public class CyPrjMgmtFileSerialize : CyPrjMgmtItemSerialize, IXmlSerializable
    {
        /// <summary>
        /// The version written on the file element; a reader on a lower version refuses the file.
        /// </summary>
        private const int VERSION = 1;
        private const string TAG_BUILD_TYPE = "build_type";
        private const string TAG_DELTA = "prop_delta";

        public CyBuildType BuildType { get; private set; }
        public IList<CyPropDelta> PropDeltas { get; private set; }

        public CyPrjMgmtFileSerialize(CyPrjMgmtFile file)
            : base(file)
        {
            BuildType = file.BuildType;
            // The deltas are taken into a new list of this object's own.
            PropDeltas = new List<CyPropDelta>(file.PropDeltas);
        }

        protected CyPrjMgmtFileSerialize()
        {
            // These defaults remain when the file holds no build_type or prop_delta elements.
            BuildType = CyBuildType.NONE;
            PropDeltas = new List<CyPropDelta>();
        }

        public override void ReadXml(XmlReader reader)
        {
            ReadXml(reader, typeof(CyPrjMgmtFileSerialize));
        }

        /// <summary>
        /// For a subclass, the outer element carries the subclass type and holds the file element
        /// as its base data. The subclass has no elements of its own, so every other child is
        /// skipped.
        /// </summary>
        protected void ReadXml(XmlReader reader, Type type)
        {
            if (type == typeof(CyPrjMgmtFileSerialize))
                ReadFileXml(reader);
            else
                CyPrjMgmtSerializeValues.ReadTyped(reader, type, VERSION, ReadFileXml, (r, v) => false);
        }

        /// <summary>
        /// Reads the item data and the file's own elements (without a type element of its own).
        /// </summary>
        private void ReadFileXml(XmlReader reader)
        {
            // Reads the file's own typed element. The base class's ReadXml reads the item data
            // first, then build_type and each prop_delta are claimed by name.
            CyPrjMgmtSerializeValues.ReadTyped(reader, typeof(CyPrjMgmtFileSerialize), VERSION, base.ReadXml, (r, v) =>
            {
                if (r.LocalName == TAG_BUILD_TYPE)
                {
                    // The "v" attribute goes through ParseWithDefault, so an unparsable build type
                    // name does not abort the read.
                    BuildType = CyBuildType.ParseWithDefault(CyPrjMgmtSerializeValues.ReadValue(r));
                    return true;
                }
                if (r.LocalName == TAG_DELTA)
                {
                    // All attributes are read before SkipElement, because once the reader moves
                    // past the element they are no longer available.
                    var context = CyBuildContext.DeSerialize(r["context"]);
                    CyPropertyPagesEnums toolId;
                    CyToolChainSetting.Group group;
                    // A delta is kept only when its context deserializes and both the tool and
                    // category names parse as enum values; otherwise it is dropped quietly.
                    // Enum.TryParse returns false for a missing attribute.
                    if (context.IsOk && Enum.TryParse(r["tool"], out toolId) && Enum.TryParse(r["category"], out group))
                    {
                        var setting = new CyToolChainSetting(r["id"], group, r["id"], string.Empty, r["v"],
                            default(CyToolChainEditStyle), null);
                        PropDeltas.Add(new CyPropDelta(context.Value, toolId, setting));
                    }
                    // The element is skipped in both branches, because ReadTyped requires a
                    // claimed element to be consumed or it would not move on.
                    CyPrjMgmtSerializeValues.SkipElement(r);
                    return true;
                }
                return false;
            });
        }

        public override void WriteXml(XmlWriter writer)
        {
            WriteXml(writer, typeof(CyPrjMgmtFileSerialize));
        }

        /// <summary>
        /// Mirrors ReadXml(reader, type). For example, a generated file writes its own start
        /// element, then the complete file element, then closes the outer element.
        /// </summary>
        protected void WriteXml(XmlWriter writer, Type type)
        {
            if (type != typeof(CyPrjMgmtFileSerialize))
                CyXmlSerializableTools.WriteTypeStartElement(writer, type, VERSION);

            // The inner file element holds the item data from base.WriteXml, then build_type, then
            // one prop_delta per delta, matching the order ReadFileXml reads them.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtFileSerialize), VERSION);
            base.WriteXml(writer);
            CyPrjMgmtSerializeValues.WriteValue(writer, TAG_BUILD_TYPE, BuildType.ToString());
            foreach (CyPropDelta delta in PropDeltas)
            {
                writer.WriteStartElement(TAG_DELTA);
                writer.WriteAttributeString("context", delta.BuildContext.Serialize());
                writer.WriteAttributeString("tool", delta.ToolID.ToString());
                writer.WriteAttributeString("category", delta.Setting.Category.ToString());
                writer.WriteAttributeString("id", delta.Setting.ID);
                // A null current value is written as an empty string, so it reads back as "" and
                // not null.
                writer.WriteAttributeString("v", delta.Setting.CurrentValue ?? string.Empty);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // This closes the outer subclass element opened at the start; the inner file element
            // was closed just before.
            if (type != typeof(CyPrjMgmtFileSerialize))
                writer.WriteEndElement();
        }
    }

    /// <summary>
    /// A file the code generator adds to the project.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A03"), CyTypeMapper]
    public class CyPrjMgmtFileGeneratedSerialize : CyPrjMgmtFileSerialize, IXmlSerializable
    {
        /// <summary>
        /// Differs from a plain file only in the outer element type, which makes reading recreate
        /// this class.
        /// </summary>
        public CyPrjMgmtFileGeneratedSerialize(CyPrjMgmtFileGenerated file) : base(file) { }
        protected CyPrjMgmtFileGeneratedSerialize() { }

        public override void ReadXml(XmlReader reader) { ReadXml(reader, typeof(CyPrjMgmtFileGeneratedSerialize)); }
        public override void WriteXml(XmlWriter writer) { WriteXml(writer, typeof(CyPrjMgmtFileGeneratedSerialize)); }
    }

    /// <summary>
    /// A file whose name follows its project's name.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A04"), CyTypeMapper]
    public class CyPrjMgmtNameRestrictedFileSerialize : CyPrjMgmtFileSerialize, IXmlSerializable
    {
        /// <summary>
        /// As with generated files, only the outer element type differs from a plain file.
        /// </summary>
        public CyPrjMgmtNameRestrictedFileSerialize(CyPrjMgmtNameRestrictedFile file) : base(file) { }
        protected CyPrjMgmtNameRestrictedFileSerialize() { }

        public override void ReadXml(XmlReader reader) { ReadXml(reader, typeof(CyPrjMgmtNameRestrictedFileSerialize)); }
        public override void WriteXml(XmlWriter writer) { WriteXml(writer, typeof(CyPrjMgmtNameRestrictedFileSerialize)); }
    }

    //=================================================
    // Folders
    //=================================================
    /// <summary>
    /// A folder: its children and the file extensions it takes.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A05"), CyTypeMapper]
    public class CyPrjMgmtFolderSerialize : CyPrjMgmtBaseContainerSerialize, IXmlSerializable
    {
        /// <summary>
        /// Shared by every folder subclass for both the outer element and the folder element.
        /// </summary>
        private const int VERSION = 1;

        public IList<string> Filters { get; private set; }

        public CyPrjMgmtFolderSerialize(CyPrjMgmtFolder folder)
            : base(folder)
        {
            Filters = folder.Filters;
        }

        protected CyPrjMgmtFolderSerialize()
        {
            // The default when the folder element holds no filters list.
            Filters = new List<string>();
        }

        public override void ReadXml(XmlReader reader)
        {
            ReadXml(reader, typeof(CyPrjMgmtFolderSerialize));
        }

        /// <summary>
        /// Reads this type's element, then the folder data, then the elements readTag knows.
        /// </summary>
        protected void ReadXml(XmlReader reader, Type type, Func<XmlReader, int, bool> readTag = null)
        {
            if (type == typeof(CyPrjMgmtFolderSerialize))
                ReadFolderXml(reader);
            else
                CyPrjMgmtSerializeValues.ReadTyped(reader, type, VERSION, ReadFolderXml, readTag ?? ((r, v) => false));
        }

        private void ReadFolderXml(XmlReader reader)
        {
            // The base container's ReadXml reads its data first. Filters is then replaced by the
            // list read, and every other element is skipped.
            CyPrjMgmtSerializeValues.ReadTyped(reader, typeof(CyPrjMgmtFolderSerialize), VERSION, base.ReadXml, (r, v) =>
            {
                if (r.LocalName == CyXmlSerializableTools.Filters)
                {
                    Filters = CyPrjMgmtSerializeValues.ReadList(r);
                    return true;
                }
                return false;
            });
        }

        public override void WriteXml(XmlWriter writer)
        {
            WriteXml(writer, typeof(CyPrjMgmtFolderSerialize));
        }

        /// <summary>
        /// Writes this type's element around the folder data, then writeOwn's elements.
        /// </summary>
        protected void WriteXml(XmlWriter writer, Type type, Action<XmlWriter> writeOwn = null)
        {
            if (type != typeof(CyPrjMgmtFolderSerialize))
                CyXmlSerializableTools.WriteTypeStartElement(writer, type, VERSION);

            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtFolderSerialize), VERSION);
            base.WriteXml(writer);
            // Filters is written even when empty, so the element is always present.
            CyPrjMgmtSerializeValues.WriteList(writer, CyXmlSerializableTools.Filters, Filters);
            writer.WriteEndElement();

            if (writeOwn != null)
                writeOwn(writer);
            if (type != typeof(CyPrjMgmtFolderSerialize))
                writer.WriteEndElement();
        }
    }

    /// <summary>
    /// A folder holding the files of some of the device's processors.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A06"), CyTypeMapper]
    public class CyPrjMgmtMCUFolderSerialize : CyPrjMgmtFolderSerialize, IXmlSerializable
    {
        public IList<CyDcProcessor> Cores { get; private set; }

        public CyPrjMgmtMCUFolderSerialize(CyPrjMgmtMCUFolder folder)
            : base(folder)
        {
            Cores = new List<CyDcProcessor>(folder.Cores);
        }

        protected CyPrjMgmtMCUFolderSerialize()
        {
            Cores = new List<CyDcProcessor>();
        }

        public override void ReadXml(XmlReader reader)
        {
            // The processor list is read after the folder element. Names that CreateFromName
            // cannot resolve are dropped, and valid ones are appended to Cores.
            ReadXml(reader, typeof(CyPrjMgmtMCUFolderSerialize), (r, v) =>
            {
                if (r.LocalName != CyXmlSerializableTools.Processors)
                    return false;
                foreach (string name in CyPrjMgmtSerializeValues.ReadList(r))
                {
                    var core = CyDcProcessor.CreateFromName(name);
                    if (core.IsOk)
                        Cores.Add(core.Value);
                }
                return true;
            });
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Processors are written as their names, the same strings CreateFromName reads back.
            WriteXml(writer, typeof(CyPrjMgmtMCUFolderSerialize), w =>
                CyPrjMgmtSerializeValues.WriteList(w, CyXmlSerializableTools.Processors, Cores.Select(c => c.ToString())));
        }
    }

    /// <summary>
    /// A folder that is a directory on disk.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A07"), CyTypeMapper]
    public class CyPrjMgmtPhysicalFolderSerialize : CyPrjMgmtFolderSerialize, IXmlSerializable
    {
        public CyPrjMgmtPhysicalFolderSerialize(CyPrjMgmtPhyFolder folder) : base(folder) { }
        protected CyPrjMgmtPhysicalFolderSerialize() { }

        /// <summary>
        /// GetType() supplies the runtime type, so each subclass without overrides (generated,
        /// customizer, customizer sub folder and component folders) still writes and reads its own
        /// outer element around the folder element.
        /// </summary>
        public override void ReadXml(XmlReader reader) { ReadXml(reader, GetType()); }
        public override void WriteXml(XmlWriter writer) { WriteXml(writer, GetType()); }
    }

    /// <summary>
    /// The folder of the files the code generator writes.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A08"), CyTypeMapper]
    public class CyPrjMgmtFolderGeneratedSerialize : CyPrjMgmtPhysicalFolderSerialize, IXmlSerializable
    {
        /// <summary>
        /// Reading and writing come from the physical folder, which uses this runtime type for the
        /// outer element.
        /// </summary>
        public CyPrjMgmtFolderGeneratedSerialize(CyPrjMgmtFolderGenerated folder) : base(folder) { }
        protected CyPrjMgmtFolderGeneratedSerialize() { }
    }

    /// <summary>
    /// The folder of a component's customizer sources.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A09"), CyTypeMapper]
    public class CyPrjMgmtCustomizerPhysicalFolderSerialize : CyPrjMgmtPhysicalFolderSerialize, IXmlSerializable
    {
        public CyPrjMgmtCustomizerPhysicalFolderSerialize(CyPrjMgmtCustomizerPhyFolder folder) : base(folder) { }
        protected CyPrjMgmtCustomizerPhysicalFolderSerialize() { }
    }

    /// <summary>
    /// A sub folder of a component's customizer folder.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A0A"), CyTypeMapper]
    public class CyPrjMgmtCustomizerPhysicalSubFolderSerialize : CyPrjMgmtPhysicalFolderSerialize, IXmlSerializable
    {
        public CyPrjMgmtCustomizerPhysicalSubFolderSerialize(CyPrjMgmtCustomizerPhySubFolder folder) : base(folder) { }
        protected CyPrjMgmtCustomizerPhysicalSubFolderSerialize() { }
    }

    /// <summary>
    /// A component of a library or design project: a directory holding its representations.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A0B"), CyTypeMapper]
    public class CyPrjMgmtComponentSerialize : CyPrjMgmtPhysicalFolderSerialize, IXmlSerializable
    {
        public CyPrjMgmtComponentSerialize(CyPrjMgmtComponent component) : base(component) { }
        /// <summary>
        /// Also protected internal, so code in this assembly can construct an empty instance before
        /// reading.
        /// </summary>
        protected internal CyPrjMgmtComponentSerialize() { }
    }

    //=================================================
    // Component manager
    //=================================================
    /// <summary>
    /// The component dependencies of a project, as paths relative to the project directory.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A0C"), CyTypeMapper]
    public class CyPrjMgmtComponentMgrSerialize : IXmlSerializable
    {
        private const int VERSION = 1;
        private const string TAG_USER = "user_deps";
        private const string TAG_IGNORED = "ignored_system_deps";

        public IList<string> UserDependencies { get; private set; }
        public IList<string> IgnoredSystemDependencies { get; private set; }

        /// <summary>
        /// Dependencies are stored as paths made persistent relative to the project file's
        /// directory.
        /// </summary>
        public CyPrjMgmtComponentMgrSerialize(CyPrjMgmtComponentMgr mgr, string projectFile, ICyPrjMgmtPersister persister)
        {
            string dir = Path.GetDirectoryName(projectFile);
            var pathUtil = CyApp.GetCurrentApp().PathUtil;

            UserDependencies = mgr.GetComponentDependencies(CyPrjMgmtDependencySetFlags.User)
                .Select(d => pathUtil.CreatePersistent(d, dir)).ToList();

            // The ignored system dependencies are the default system ones that are absent from the
            // manager's current system set. For example, defaults {A, B} with current {A} give
            // ignored {B}.
            var current = mgr.GetComponentDependencies(CyPrjMgmtDependencySetFlags.System).ToList();
            IgnoredSystemDependencies = CyPrjMgr.GetDefaultDependencies(projectFile, CyPrjMgmtDependencySet.System,
                    CyPrjMgmtDependencyTypeFlags.Component)
                .Where(d => !current.Any(c => CyBasic.StringEqual(c, d)))
                .Select(d => pathUtil.CreatePersistent(d, dir)).ToList();
        }

        protected CyPrjMgmtComponentMgrSerialize()
        {
            UserDependencies = new List<string>();
            IgnoredSystemDependencies = new List<string>();
        }

        /// <summary>
        /// The saved dependencies of the project file as full paths, without the system ones.
        /// Null when a path cannot be made.
        /// </summary>
        public static IList<string> CreateCanonicalDeps(IList<string> deps, string projectFile, IList<string> systemDeps)
        {
            // Paths are resolved against the project file's directory; a null deps list is treated
            // as empty.
            string dir = Path.GetDirectoryName(projectFile);
            var pathUtil = CyApp.GetCurrentApp().PathUtil;
            var canonical = new List<string>();
            foreach (string dep in deps ?? new List<string>())
            {
                CyErr err;
                string path = pathUtil.CreateCanonical(dep, dir, out err);
                // A single entry that cannot be made canonical makes the whole result null, not
                // just that entry.
                if (err.IsNotOk)
                    return null;
                // An entry equal to a system dependency is left out. For example, deps {A, B} with
                // system {B} give {A} as a full path.
                if (!systemDeps.Any(s => CyBasic.StringEqual(s, path)))
                    canonical.Add(path);
            }
            return canonical;
        }

        public System.Xml.Schema.XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader)
        {
            // There is no base reader. Each list is matched by tag, so the order in the file does
            // not matter, and other elements are skipped.
            CyPrjMgmtSerializeValues.ReadTyped(reader, typeof(CyPrjMgmtComponentMgrSerialize), VERSION, null, (r, v) =>
            {
                if (r.LocalName == TAG_USER)
                    UserDependencies = CyPrjMgmtSerializeValues.ReadList(r);
                else if (r.LocalName == TAG_IGNORED)
                    IgnoredSystemDependencies = CyPrjMgmtSerializeValues.ReadList(r);
                else
                    return false;
                return true;
            });
        }

        public void WriteXml(XmlWriter writer)
        {
            // Both lists are always written, empty or not.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtComponentMgrSerialize), VERSION);
            CyPrjMgmtSerializeValues.WriteList(writer, TAG_USER, UserDependencies);
            CyPrjMgmtSerializeValues.WriteList(writer, TAG_IGNORED, IgnoredSystemDependencies);
            writer.WriteEndElement();
        }
    }

    //=================================================
    // Projects
    //=================================================
    /// <summary>
    /// A library project: the processors it is built for.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A0D"), CyTypeMapper]
    public class CyPrjMgmtProjectLibSerialize : CyPrjMgmtProjectSerialize, IXmlSerializable
    {
        private const int VERSION = 1;

        /// <summary>
        /// Null for an instance made by the protected constructor until ReadXml sets it; WriteXml
        /// treats null as empty.
        /// </summary>
        public CyDcProcessor[] Processors { get; private set; }

        public CyPrjMgmtProjectLibSerialize(CyPrjMgmtProjectLib project)
            : base(project)
        {
            Processors = project.SelectedProcessors.ToArray();
        }

        protected CyPrjMgmtProjectLibSerialize() { }

        public override void ReadXml(XmlReader reader)
        {
            // The base project data is read first, then the processor list. Names that do not
            // resolve are dropped.
            CyPrjMgmtSerializeValues.ReadTyped(reader, typeof(CyPrjMgmtProjectLibSerialize), VERSION, base.ReadXml, (r, v) =>
            {
                if (r.LocalName != CyXmlSerializableTools.Processors)
                    return false;
                Processors = CyPrjMgmtSerializeValues.ReadList(r).Select(n => CyDcProcessor.CreateFromName(n))
                    .Where(p => p.IsOk).Select(p => p.Value).ToArray();
                return true;
            });
        }

        public override void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtProjectLibSerialize), VERSION);
            base.WriteXml(writer);
            // Written after the base project data, the position the reader expects.
            CyPrjMgmtSerializeValues.WriteList(writer, CyXmlSerializableTools.Processors,
                (Processors ?? new CyDcProcessor[0]).Select(p => p.ToString()));
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// A component library project: its component dependencies too.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A0E"), CyTypeMapper]
    public class CyPrjMgmtProjectPrivoNoLibSerialize : CyPrjMgmtProjectLibSerialize, IXmlSerializable
    {
        private const int VERSION = 1;

        public CyPrjMgmtComponentMgrSerialize ComponentManager { get; private set; }

        public CyPrjMgmtProjectPrivoNoLibSerialize(CyPrjMgmtProjectPrivoNoLib project)
            : base(project)
        {
            // The cast requires the manager's CreateSerializationObject to return this exact
            // serialization type, otherwise it throws.
            ComponentManager = (CyPrjMgmtComponentMgrSerialize)project.ProjectComponentMgr.CreateSerializationObject();
        }

        protected CyPrjMgmtProjectPrivoNoLibSerialize()
        {
            // Activator with true reaches the protected constructor, giving empty lists ready for
            // ReadXml.
            ComponentManager = (CyPrjMgmtComponentMgrSerialize)Activator.CreateInstance(typeof(CyPrjMgmtComponentMgrSerialize), true);
        }

        public override void ReadXml(XmlReader reader)
        {
            CyPrjMgmtSerializeValues.ReadTyped(reader, typeof(CyPrjMgmtProjectPrivoNoLibSerialize), VERSION, base.ReadXml, (r, v) =>
            {
                // The component manager's element is recognised by the name built from its type's
                // Guid, the same name its own WriteXml writes.
                if (r.LocalName != CyXmlSerializableTools.CreateGuidString(typeof(CyPrjMgmtComponentMgrSerialize).GUID))
                    return false;
                ComponentManager.ReadXml(r);
                return true;
            });
        }

        public override void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtProjectPrivoNoLibSerialize), VERSION);
            base.WriteXml(writer);
            // Written after the library data and processors; ComponentManager.ReadXml reads and
            // closes this element itself.
            ComponentManager.WriteXml(writer);
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// A design project: its device, top component, component dependencies and the state of its
    /// last code generation.
    /// </summary>
    [Guid("B3C0E5A1-6F0D-4C52-9A51-1E6C2D8F4A0F"), CyTypeMapper]
    public class CyPrjMgmtProjectPrivoNoExeSerialize : CyPrjMgmtProjectExeSerialize, IXmlSerializable
    {
        private const int VERSION = 1;
        private const string TAG_DEVICE = CyXmlSerializableTools.SelectedDevice;
        private const string TAG_TOP = "top_component";
        private const string TAG_PDL = "pdl";
        private const string TAG_PDL_LAST = "pdl_last_codegen";
        private const string TAG_PDL_VERSION = "pdl_version_last_codegen";
        private const string TAG_INCLUDES = "pdl_include_paths";
        private const string TAG_DEFINES = "pdl_defines";
        private const string TAG_GENERATION = "component_generation";

        public string SelectedDevice { get; private set; }
        public string TopComponentName { get; private set; }
        public string PdlPath { get; private set; }
        public string PdlPathForLastCodeGen { get; private set; }
        public string PdlRelVersionForLastCodeGen { get; private set; }
        /// <summary>
        /// A sorted set drops duplicate pairs and keeps them ordered, so writes come out in a
        /// stable order.
        /// </summary>
        public SortedSet<Tuple<string, CyBuildType>> PdlIncludePaths { get; private set; }
        public SortedSet<string> PdlDefines { get; private set; }
        public string BootComponent { get; private set; }
        public int CurCompGeneration { get; private set; }
        public CyPrjMgmtComponentMgrSerialize ComponentManager { get; private set; }

        /// <summary>
        /// True when the saved data was changed while being read (a device replaced), so the
        /// project starts modified.
        /// </summary>
        public bool WasFixedUp { get; private set; }

        /// <summary>
        /// The project name, from its file name.
        /// </summary>
        public new string Name
        {
            // The file name without extension. For example, a path ending in Design01.prj gives
            // Design01. Falls back to base.Name when CanonicalFile is null.
            get { return Path.GetFileNameWithoutExtension(CanonicalFile ?? base.Name); }
        }

        public CyPrjMgmtProjectPrivoNoExeSerialize(CyPrjMgmtProjectPrivoNoExe project)
            : base(project)
        {
            // An empty string is stored when there is no device or top component, so WriteValue
            // still writes a "v" attribute.
            SelectedDevice = project.SelectedDevice != null ? project.SelectedDevice.PartNumber : string.Empty;
            TopComponentName = project.TopComponent != null ? project.TopComponent.DisplayName : string.Empty;
            PdlPath = project.CustomPdlPath;
            PdlPathForLastCodeGen = project.PdlPathForLastCodeGen;
            PdlRelVersionForLastCodeGen = project.PdlRelVersionForLastCodeGen;
            PdlIncludePaths = new SortedSet<Tuple<string, CyBuildType>>(project.PdlIncludePaths ?? new List<Tuple<string, CyBuildType>>());
            PdlDefines = new SortedSet<string>(project.PdlDefines ?? new List<string>());
            // The boot component's string is used only when the resource manager, its component
            // model and the boot component all exist. Otherwise DeserializedBootCompVersion is
            // written, so a value that was not resolved is saved unchanged.
            BootComponent = project.DWRMgr != null && project.DWRMgr.GetResourceModel(CyResourceType.Component) != null && project.BootComponent != null ? project.BootComponent.ToString() : project.DeserializedBootCompVersion;
            CurCompGeneration = project.CurCompGeneration;
            ComponentManager = (CyPrjMgmtComponentMgrSerialize)project.ProjectComponentMgr.CreateSerializationObject();
        }

        protected CyPrjMgmtProjectPrivoNoExeSerialize()
        {
            PdlIncludePaths = new SortedSet<Tuple<string, CyBuildType>>();
            PdlDefines = new SortedSet<string>();
            // Built the same way as in the library project, ready for ReadXml.
            ComponentManager = (CyPrjMgmtComponentMgrSerialize)Activator.CreateInstance(typeof(CyPrjMgmtComponentMgrSerialize), true);
        }

        /// <summary>
        /// Replaces the saved device (one no longer in the catalog) by another.
        /// </summary>
        public void OverrideSelectedDevice(ICyDcDevice device)
        {
            // The replacement is recorded through WasFixedUp so the project can start modified.
            SelectedDevice = device.PartNumber;
            WasFixedUp = true;
        }

        public override void ReadXml(XmlReader reader)
        {
            CyPrjMgmtSerializeValues.ReadTyped(reader, typeof(CyPrjMgmtProjectPrivoNoExeSerialize), VERSION, base.ReadXml, (r, v) =>
            {
                switch (r.LocalName)
                {
                    case TAG_DEVICE: SelectedDevice = CyPrjMgmtSerializeValues.ReadValue(r); return true;
                    case TAG_TOP: TopComponentName = CyPrjMgmtSerializeValues.ReadValue(r); return true;
                    case TAG_PDL: PdlPath = CyPrjMgmtSerializeValues.ReadValue(r); return true;
                    case TAG_PDL_LAST: PdlPathForLastCodeGen = CyPrjMgmtSerializeValues.ReadValue(r); return true;
                    case TAG_PDL_VERSION: PdlRelVersionForLastCodeGen = CyPrjMgmtSerializeValues.ReadValue(r); return true;
                    case CyXmlSerializableTools.BootComponent: BootComponent = CyPrjMgmtSerializeValues.ReadValue(r); return true;
                    case TAG_GENERATION:
                        int generation;
                        // A missing or unparsable value leaves generation at 0.
                        int.TryParse(CyPrjMgmtSerializeValues.ReadValue(r), out generation);
                        CurCompGeneration = generation;
                        return true;
                    case TAG_DEFINES:
                        PdlDefines = new SortedSet<string>(CyPrjMgmtSerializeValues.ReadList(r));
                        return true;
                    case TAG_INCLUDES:
                        // Each entry is "build type|path".
                        foreach (string entry in CyPrjMgmtSerializeValues.ReadList(r))
                        {
                            // The split is at the first bar, so the path may contain bars. An
                            // entry with no bar, or with the bar first, is dropped. For example,
                            // "Debug|inc/a" gives the path "inc/a" with Debug parsed as the build
                            // type.
                            int bar = entry.IndexOf('|');
                            if (bar > 0)
                                PdlIncludePaths.Add(Tuple.Create(entry.Substring(bar + 1),
                                    CyBuildType.ParseWithDefault(entry.Substring(0, bar))));
                        }
                        return true;
                }
                // Not a fixed tag: the component manager's element is matched by its Guid-based
                // name, as in the library project.
                if (r.LocalName == CyXmlSerializableTools.CreateGuidString(typeof(CyPrjMgmtComponentMgrSerialize).GUID))
                {
                    ComponentManager.ReadXml(r);
                    return true;
                }
                return false;
            });
        }

        public override void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtProjectPrivoNoExeSerialize), VERSION);
            base.WriteXml(writer);
            CyPrjMgmtSerializeValues.WriteValue(writer, TAG_DEVICE, SelectedDevice);
            CyPrjMgmtSerializeValues.WriteValue(writer, TAG_TOP, TopComponentName);
            CyPrjMgmtSerializeValues.WriteValue(writer, TAG_PDL, PdlPath);
            CyPrjMgmtSerializeValues.WriteValue(writer, TAG_PDL_LAST, PdlPathForLastCodeGen);
            CyPrjMgmtSerializeValues.WriteValue(writer, TAG_PDL_VERSION, PdlRelVersionForLastCodeGen);
            CyPrjMgmtSerializeValues.WriteValue(writer, CyXmlSerializableTools.BootComponent, BootComponent);
            // Read back with int.TryParse; an unreadable value becomes 0.
            CyPrjMgmtSerializeValues.WriteValue(writer, TAG_GENERATION, CurCompGeneration.ToString());
            CyPrjMgmtSerializeValues.WriteList(writer, TAG_DEFINES, PdlDefines);
            CyPrjMgmtSerializeValues.WriteList(writer, TAG_INCLUDES,
                (PdlIncludePaths ?? new SortedSet<Tuple<string, CyBuildType>>()).Select(p => p.Item2 + "|" + p.Item1));
            // Written last, inside this project's element and before its end tag.
            ComponentManager.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
