/*
 * Nested types of ObnoVik each mirror one XML element and convert it both ways: a static Parse
 * reads the element's attributes and children into readonly fields, and GenerateXml writes the
 * same data back under an element name the caller chooses. Optional attributes become nullable
 * fields or null references. GenerateXml writes an optional attribute only when its field is set,
 * so an absent attribute stays absent through a round trip. DebugType and TraceType keep child
 * elements in read-only lists: Parse calls the child type's Parse for each child element in
 * document order, and GenerateXml calls each child's GenerateXml. Properties such as Access,
 * Style, Endian and the boolean flags supply defaults for absent values when read, without
 * changing what is written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.PDL
{
    public partial class ObnoVik
    {
        /// <summary>
        /// Holds a list of data-patch children plus seven optional attributes. Every field is
        /// readonly and set once by the constructor.
        /// </summary>
        public class DebugType
        {
            /// <summary>
            /// Fixed output name for every child. Parse does not check child names, so this is the
            /// only place the name is enforced.
            /// </summary>
            private const string ELEMENT_NAME_DATAPATCH = "datapatch";

            /// <summary>
            /// The leading double underscores are part of the attribute names in the XML; the
            /// fields _DP and _AP carry these values.
            /// </summary>
            private const string ATTRIBUTE_dp = "__dp";
            private const string ATTRIBUTE_ap = "__ap";

            private const string ATTRIBUTE_address = "address";
            private const string ATTRIBUTE_svd = "svd";
            private const string ATTRIBUTE_Pname = "Pname";
            private const string ATTRIBUTE_Punit = "Punit";
            private const string ATTRIBUTE_defaultResetSequence = "defaultResetSequence";

            /// <summary>
            /// ReadOnlyCollection view: Add, Remove or index assignment through it throw
            /// NotSupportedException, so only the holder of the underlying list can change its
            /// contents.
            /// </summary>
            public readonly IList<DataPatchType> Elements;

            /// <summary>
            /// Each nullable field is null exactly when its attribute was missing from the parsed
            /// element, and GenerateXml tests that to decide whether to write it.
            /// </summary>
            public readonly uint? _DP;
            public readonly uint? _AP;
            public readonly uint? Address;
            /// <summary>
            /// Kept as the raw attribute text with no conversion. An attribute that is present but
            /// empty gives an empty string, not null, and is written back as an empty attribute.
            /// </summary>
            public readonly string  SVD;
            public readonly RestrictedString PName;
            public readonly uint? PUnit;
            public readonly string DefaultResetSequence;

            /// <summary>
            /// The element list is wrapped, not copied, so later changes to the caller's list show
            /// through Elements. A null list throws here.
            /// </summary>
            public DebugType(IList<DataPatchType> elements, uint?_dp, uint?_ap, uint? address, string svd, RestrictedString pname, uint? punit, string defaultResetSequence)
            {
                Elements = new ReadOnlyCollection<DataPatchType>(elements);
                _DP = _dp;
                _AP = _ap;
                Address = address;
                SVD = svd;                
                PName = pname;
                PUnit = punit;
                DefaultResetSequence = defaultResetSequence;
            }

            /// <summary>
            /// The name of the element itself is not checked, so any element can be parsed as a
            /// DebugType; the caller picks which element to pass.
            /// </summary>
            internal static DebugType Parse(XmlElement element)
            {
                List<DataPatchType> elements = new List<DataPatchType>();

                // Every child element is parsed as a data patch regardless of its name; text,
                // comments and whitespace nodes are skipped by the cast below.
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement childElement = node as XmlElement;

                    if (childElement != null)
                    {
                        elements.Add(DataPatchType.Parse(childElement));
                    }
                }

                // Numeric attributes go through ParseUInt, and a malformed value throws from there
                // rather than being skipped.
                uint? _dp = element.HasAttribute(ATTRIBUTE_dp) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_dp].Value)) : null;
                uint? _ap = element.HasAttribute(ATTRIBUTE_ap) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_ap].Value)) : null;

                uint? address = element.HasAttribute(ATTRIBUTE_address) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_address].Value)) : null;
                string svd = element.HasAttribute(ATTRIBUTE_svd) ? element.Attributes[ATTRIBUTE_svd].Value : null;
                // Any exception from the RestrictedString constructor surfaces from Parse rather
                // than later at output.
                RestrictedString pname = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;
                uint? punit = element.HasAttribute(ATTRIBUTE_Punit) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_Punit].Value)) : null;
                string defaultResetSequence = element.HasAttribute(ATTRIBUTE_defaultResetSequence) ? element.Attributes[ATTRIBUTE_defaultResetSequence].Value : null;

                // Parse keeps no other reference to the list it hands over, so the Elements of a
                // parsed instance cannot change afterward.
                return new DebugType(elements, _dp, _ap, address, svd, pname, punit, defaultResetSequence);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                // The element name comes from the caller, not from the type, so the same data can
                // be written under whatever name the enclosing element uses.
                writer.WriteStartElement(elementName);

                // Every attribute read by Parse is written back when it is set.
                if (_DP != null)
                {
                    // ToString on a set nullable uint gives its plain decimal digits, for example
                    // 4096 for a value of 0x1000.
                    writer.WriteAttributeString(ATTRIBUTE_dp, _DP.ToString());
                }

                if (_AP != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_ap, _AP.ToString());
                }

                if (Address != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_address, Address.ToString());
                }

                if (SVD != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_svd, SVD);
                }

                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }

                if (PUnit != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Punit, PUnit.ToString());
                }

                if (DefaultResetSequence != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_defaultResetSequence, DefaultResetSequence);
                }

                // Every child element is written back under the name "datapatch", whatever name it
                // had in the source.
                foreach (DataPatchType element in Elements)
                {
                    // Patches are written in list order, which for a parsed instance is the
                    // document order of the child elements.
                    element.GenerateXml(ELEMENT_NAME_DATAPATCH, writer);
                }

                // With no attributes and no patches, the writer closes this as a self-closing tag.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Empty marker type: it stores nothing and writes an empty element.
        /// </summary>
        public class SerialWireType
        {
            /// <summary>
            /// Returns a fresh instance on each call, so a trace with three serialwire children
            /// holds three separate objects.
            /// </summary>
            internal static SerialWireType Parse()
            {
                return new SerialWireType();
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                // Nothing is written between start and end, so the output is a self-closing
                // element under the caller's name.
                writer.WriteStartElement(elementName);

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Carries a single optional width attribute; Parse ignores any children of the element.
        /// </summary>
        public class TracePortType
        {
            private const string ATTRIBUTE_width = "width";

            public readonly uint? Width;

            /// <summary>
            /// A null width means absent and is left out of the output; zero is a set value and is
            /// written as 0.
            /// </summary>
            public TracePortType(uint? width)
            {
                Width = width;
            }

            internal static TracePortType Parse(XmlElement element)
            {
                uint? width = element.HasAttribute(ATTRIBUTE_width) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_width].Value)) : null;

                return new TracePortType(width);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                if (Width != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_width, Width.ToString());
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Start and size are independent optional values; nothing here checks that size is
        /// non-zero or that start plus size stays within the uint range.
        /// </summary>
        public class TraceBufferType
        {
            private const string ATTRIBUTE_start = "start";
            private const string ATTRIBUTE_size = "size";

            public readonly uint? Start;
            public readonly uint? Size;

            public TraceBufferType(uint? start, uint? size)
            {
                Start = start;
                Size = size;
            }

            internal static TraceBufferType Parse(XmlElement element)
            {
                // Each attribute is handled on its own, so a buffer with only size parses to Start
                // null and Size set.
                uint? start = element.HasAttribute(ATTRIBUTE_start) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_start].Value)) : null;
                uint? size = element.HasAttribute(ATTRIBUTE_size) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_size].Value)) : null;

                return new TraceBufferType(start, size);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                if (Start != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_start, Start.ToString());
                }

                if (Size != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_size, Size.ToString());
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Sorts child elements into three lists by tag name and carries one optional Pname
        /// attribute.
        /// </summary>
        public class TraceType
        {
            private const string ELEMENT_NAME_SERIALWIRE = "serialwire";
            private const string ELEMENT_NAME_TRACEPORT = "traceport";
            private const string ELEMENT_NAME_TRACEBUFFER = "tracebuffer";

            private const string ATTRIBUTE_Pname = "Pname";

            /// <summary>
            /// Each list is a read-only wrapper over the list the constructor receives; for a
            /// parsed instance these are the lists built in Parse.
            /// </summary>
            public readonly IList<SerialWireType> SerialWire;
            public readonly IList<TracePortType> TracePort;
            public readonly IList<TraceBufferType> TraceBuffer;
            public readonly RestrictedString PName;

            public TraceType(IList<SerialWireType> serialWire, IList<TracePortType> tracePort, IList<TraceBufferType> traceBuffer, RestrictedString pName)
            {
                // A null argument for any of the three lists makes the ReadOnlyCollection
                // constructor throw ArgumentNullException.
                SerialWire = new ReadOnlyCollection<SerialWireType>(serialWire);
                TracePort = new ReadOnlyCollection<TracePortType>(tracePort);
                TraceBuffer = new ReadOnlyCollection<TraceBufferType>(traceBuffer);
                PName = pName;
            }

            internal static TraceType Parse(XmlElement element)
            {
                List<SerialWireType> serialWire = new List<SerialWireType>();

                List<TracePortType> tracePort = new List<TracePortType>();

                List<TraceBufferType> traceBuffer = new List<TraceBufferType>();

                // Text, comment and whitespace nodes fail the cast and are skipped, so only child
                // elements are sorted.
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement childElement = node as XmlElement;

                    if (childElement != null)
                    {
                        // XmlElement.Name is the qualified name, and string equality is ordinal
                        // and case-sensitive, so Serialwire or a prefixed tag does not match here.
                        if (childElement.Name == ELEMENT_NAME_SERIALWIRE)
                        {
                            // A serial-wire element carries no attributes or children, so the XML
                            // element itself is not needed.
                            serialWire.Add(SerialWireType.Parse());
                        }
                        else if (childElement.Name == ELEMENT_NAME_TRACEPORT)
                        {
                            tracePort.Add(TracePortType.Parse(childElement));
                        }
                        else
                        {
                            // Every element that is neither serialwire nor traceport arrives here,
                            // whatever its tag, and GenerateXml later writes it as tracebuffer.
                            // For example, <foo/> comes back as <tracebuffer />.
                            traceBuffer.Add(TraceBufferType.Parse(childElement));
                       }
                    }
                }

                // Pname is read from the trace element itself, not from its children; neither
                // TracePortType nor TraceBufferType has a Pname of its own.
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;

                return new TraceType(serialWire, tracePort, traceBuffer, pName);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                // Pname is written before the children because XmlWriter accepts attributes on an
                // element only until its content begins.
                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }

                // Children are written grouped by kind, serial wire first, then trace ports, then
                // buffers; interleaved source order is not preserved.
                foreach (SerialWireType element in SerialWire)
                {
                    element.GenerateXml(ELEMENT_NAME_SERIALWIRE, writer);
                }

                foreach (TracePortType element in TracePort)
                {
                    element.GenerateXml(ELEMENT_NAME_TRACEPORT, writer);
                }

                foreach (TraceBufferType element in TraceBuffer)
                {
                    element.GenerateXml(ELEMENT_NAME_TRACEBUFFER, writer);
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// A memory region in one of two forms, chosen in Parse by the id attribute: an ID form
        /// that carries a MemoryIDTypeEnum value, or a definition form with its own name, access
        /// and alias.
        /// </summary>
        public class MemoryType
        {
            private const string ATTRIBUTE_Pname = "Pname";

            private const string ATTRIBUTE_id = "id";

            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_start = "start";
            private const string ATTRIBUTE_size = "size";
            private const string ATTRIBUTE_access = "access";
            private const string ATTRIBUTE_alias = "alias";

            private const string ATTRIBUTE_init = "init";
            private const string ATTRIBUTE_default = "default";
            private const string ATTRIBUTE_startup = "startup";


            public readonly RestrictedString PName;

            /// <summary>
            /// Null in the definition form. In the ID form it is set, and it is the identifier
            /// written in place of name.
            /// </summary>
            public readonly MemoryIDTypeEnum? ID;

            public readonly RestrictedString Name;
            /// <summary>
            /// Start and Size are plain uint, not nullable, because both forms require them; a
            /// value of 0 is still written.
            /// </summary>
            public readonly uint Start;
            public readonly uint Size;
            /// <summary>
            /// Raw access value, null when absent. Read it through the Access property to get the
            /// default.
            /// </summary>
            public readonly AccessType _Access;
            public readonly RestrictedString Alias;

            public readonly bool? _Init;
            public readonly bool? _Default;
            public readonly bool? _Startup;

            /// <summary>
            /// An absent access attribute reads as "r". A new AccessType is built on each call,
            /// while GenerateXml still omits the attribute, so the default never reaches the
            /// output.
            /// </summary>
            public AccessType Access
            {
                get
                {
                    if (_Access == null)
                    {
                        // Two reads of an absent access return two different objects, so comparing
                        // them by reference gives false.
                        return new AccessType("r");
                    }
                    else
                    {
                        return _Access;
                    }
                }
            }

            /// <summary>
            /// Init, Default and Startup report false when the attribute was absent; the nullable
            /// fields keep absent apart from an explicit false so output can skip them.
            /// </summary>
            public bool Init
            {
                get
                {
                    if (_Init == null)
                    {
                        // For example, a memory element with no init attribute gives Init false,
                        // and writing it back still produces no init attribute.
                        return false;
                    }

                    return _Init.Value;
                }
            }
            public bool Default
            {
                get
                {
                    if (_Default == null)
                    {
                        return false;
                    }

                    return _Default.Value;
                }
            }
            public bool Startup
            {
                get
                {
                    if (_Startup == null)
                    {
                        return false;
                    }

                    return _Startup.Value;
                }
            }

            /// <summary>
            /// ID form: Name, Access and Alias stay null, so the Access property falls back to "r".
            /// </summary>
            public MemoryType(RestrictedString pName, MemoryIDTypeEnum id, uint start, uint size, bool? init, bool? @default, bool? startup)
            {
                PName = pName;

                // Assigning the non-nullable id to the nullable field is what marks this instance
                // as the ID form.
                ID = id;

                Start = start;
                Size = size;
                _Init = init;
                _Default = @default;
                _Startup = startup;
            }

            /// <summary>
            /// Definition form: ID stays null, which GenerateXml uses to leave out the id
            /// attribute.
            /// </summary>
            public MemoryType(RestrictedString pName, RestrictedString name, uint start, uint size, AccessType access, RestrictedString alias, bool? init, bool? @default, bool? startup)
            {
                PName = pName;

                Name = name;
                Start = start;
                Size = size;
                _Access = access;
                Alias = alias;

                _Init = init;
                _Default = @default;
                _Startup = startup;
            }

            /// <summary>
            /// Shared attributes are read first, then the id attribute decides which constructor
            /// builds the result. The element's children are not read.
            /// </summary>
            internal static MemoryType Parse(XmlElement element)
            {
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;

                // start and size are required; a missing attribute makes the indexer return null
                // and this line throws NullReferenceException.
                uint start = ParseUInt(element.Attributes[ATTRIBUTE_start].Value);
                uint size = ParseUInt(element.Attributes[ATTRIBUTE_size].Value);

                // Each flag is converted by CyBasic.ParseBool only when present, so absent flags
                // stay null rather than false.
                bool? init = element.HasAttribute(ATTRIBUTE_init) ? new bool?(CyBasic.ParseBool(element.Attributes[ATTRIBUTE_init].Value)) : null;
                bool? @default = element.HasAttribute(ATTRIBUTE_default) ? new bool?(CyBasic.ParseBool(element.Attributes[ATTRIBUTE_default].Value)) : null;
                bool? startup = element.HasAttribute(ATTRIBUTE_startup) ? new bool?(CyBasic.ParseBool(element.Attributes[ATTRIBUTE_startup].Value)) : null;

                MemoryType element_memory;
                // The id attribute chooses the form. When it is present, name, access and alias in
                // the same element are ignored.
                if (element.HasAttribute(ATTRIBUTE_id))
                {
                    // ID form:
                    MemoryIDTypeEnum id = ConvertStringToMemoryIDTypeEnum(element.Attributes[ATTRIBUTE_id].Value);

                    element_memory = new MemoryType(pName, id, start, size, init, @default, startup);
                }
                else
                {
                    // definition form:
                    RestrictedString name = element.HasAttribute(ATTRIBUTE_name) ? new RestrictedString(element.Attributes[ATTRIBUTE_name].Value) : null;
                    // Once the attribute is present, its text is used as given; the Access
                    // property falls back to r only when the attribute is absent.
                    AccessType access = element.HasAttribute(ATTRIBUTE_access) ? new AccessType(element.Attributes[ATTRIBUTE_access].Value) : null;
                    RestrictedString alias = element.HasAttribute(ATTRIBUTE_alias) ? new RestrictedString(element.Attributes[ATTRIBUTE_alias].Value) : null;

                    element_memory = new MemoryType(pName, name, start, size, access, alias, init, @default, startup);
                }

                return element_memory;
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }

                // Only one of ID and Name is normally set, because each constructor fills just one
                // of them.
                if (ID != null)
                {
                    // id memory form:
                    writer.WriteAttributeString(ATTRIBUTE_id, ConvertMemoryIDTypeEnumToString(ID.Value));
                }

                if (Name != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_name, Name.Value);
                }

                // Start and Size are always written, in the format uint.ToString gives, so a value
                // read from a hex string comes back in decimal.
                writer.WriteAttributeString(ATTRIBUTE_start, Start.ToString());
                writer.WriteAttributeString(ATTRIBUTE_size, Size.ToString());

                if (_Access != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_access, _Access.Value);
                }

                if (Alias != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_alias, Alias.Value);
                }

                if (_Init != null)
                {
                    // bool.ToString writes "True" or "False", with a capital letter; Parse must
                    // accept that for a round trip.
                    writer.WriteAttributeString(ATTRIBUTE_init, _Init.ToString());
                }

                if (_Default != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_default, _Default.ToString());
                }

                if (_Startup != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_startup, _Startup.ToString());
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// One required name plus nine optional attributes. Enum-valued attributes are converted on
        /// read and get defaults through properties.
        /// </summary>
        public class AlgorithmType
        {
            private const string ATTRIBUTE_Pname = "Pname";

            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_start = "start";
            private const string ATTRIBUTE_size = "size";
            private const string ATTRIBUTE_RAMstart = "RAMstart";
            private const string ATTRIBUTE_RAMsize = "RAMsize";
            private const string ATTRIBUTE_default = "default";
            private const string ATTRIBUTE_style = "style";
            private const string ATTRIBUTE_parameter = "parameter";
            private const string ATTRIBUTE_endian = "endian";


            public readonly RestrictedString PName;

            /// <summary>
            /// Plain string, unlike PName, so RestrictedString is not applied to it.
            /// </summary>
            public readonly string Name;
            public readonly uint? Start;
            public readonly uint? Size;
            /// <summary>
            /// Stored from the RAMstart and RAMsize attributes, whose names differ in case from
            /// these fields.
            /// </summary>
            public readonly uint? RamStart;
            public readonly uint? RamSize;
            public readonly bool? _Default;
            /// <summary>
            /// Backing values for Style and Endian. Null means absent, and only a set value is
            /// written back.
            /// </summary>
            public readonly AlgorithmStyleType? _Style;
            public readonly string Parameter;
            public readonly DendianEnum? _Endian;

            /// <summary>
            /// A missing style reads as Keil and a missing endian as LITTLE, but neither default is
            /// written back.
            /// </summary>
            public AlgorithmStyleType Style
            {
                get
                {
                    if (_Style == null)
                    {
                        return AlgorithmStyleType.Keil;
                    }

                    return _Style.Value;
                }
            }
            public DendianEnum Endian
            {
                get
                {
                    if (_Endian == null)
                    {
                        return DendianEnum.LITTLE;
                    }

                    return _Endian.Value;
                }
            }

            public bool Default
            {
                get
                {
                    if (_Default == null)
                    {
                        return false;
                    }

                    return _Default.Value;
                }
            }

            /// <summary>
            /// Pass null for any optional value to leave its attribute out of the output; name is
            /// stored without a null check.
            /// </summary>
            public AlgorithmType(RestrictedString pName, string name, uint? start, uint? size, uint? ramStart, uint? ramSize, bool? @default, AlgorithmStyleType? style, string parameter, DendianEnum? endian)
            {
                PName = pName;

                Name = name;
                Start = start;
                Size = size;
                RamStart = ramStart;
                RamSize = ramSize;
                _Default = @default;
                _Style = style;
                Parameter = parameter;
                _Endian = endian;
            }

            internal static AlgorithmType Parse(XmlElement element)
            {
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;

                // name is required; a missing attribute throws NullReferenceException here and not
                // a parse error.
                string name = element.Attributes[ATTRIBUTE_name].Value;
                uint? start = element.HasAttribute(ATTRIBUTE_start) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_start].Value)) : null;
                uint? size = element.HasAttribute(ATTRIBUTE_size) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_size].Value)) : null;
                uint? ramStart = element.HasAttribute(ATTRIBUTE_RAMstart) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_RAMstart].Value)) : null;
                uint? ramSize = element.HasAttribute(ATTRIBUTE_RAMsize) ? new uint?(ParseUInt(element.Attributes[ATTRIBUTE_RAMsize].Value)) : null;

                bool? @default = element.HasAttribute(ATTRIBUTE_default) ? new bool?(CyBasic.ParseBool(element.Attributes[ATTRIBUTE_default].Value)) : null;

                // Once a style attribute is present, ConvertStringToAlgorithmStyleType decides its
                // value and the Keil default of the Style property no longer applies.
                AlgorithmStyleType? style = element.HasAttribute(ATTRIBUTE_style) ? new AlgorithmStyleType?(ConvertStringToAlgorithmStyleType(element.Attributes[ATTRIBUTE_style].Value)) : null;
                // parameter is kept as raw text and not parsed.
                string parameter = element.HasAttribute(ATTRIBUTE_parameter) ? element.Attributes[ATTRIBUTE_parameter].Value : null;
                DendianEnum? endian = element.HasAttribute(ATTRIBUTE_endian) ? new DendianEnum?(ConvertStringToDendianEnum(element.Attributes[ATTRIBUTE_endian].Value)) : null;

                return new AlgorithmType(pName, name, start, size, ramStart, ramSize, @default, style, parameter, endian);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }

                // Written unconditionally, unlike the optional attributes around it, because Parse
                // requires a name.
                writer.WriteAttributeString(ATTRIBUTE_name, Name);

                if (Start != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_start, Start.ToString());
                }

                if (Size != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_size, Size.ToString());
                }

                if (RamStart != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_RAMstart, RamStart.ToString());
                }

                if (RamSize != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_RAMsize, RamSize.ToString());
                }

                if (_Default != null)
                {
                    // Written with the same True/False capitalisation as the flags of MemoryType.
                    writer.WriteAttributeString(ATTRIBUTE_default, _Default.ToString());
                }

                if (_Style != null)
                {
                    // The enum's member name is written; the round trip holds only if
                    // ConvertStringToAlgorithmStyleType accepts that name.
                    writer.WriteAttributeString(ATTRIBUTE_style, _Style.ToString());
                }

                if (Parameter != null)
                {
                    // Parameter is already a string, so ToString returns it unchanged.
                    writer.WriteAttributeString(ATTRIBUTE_parameter, Parameter.ToString());
                }
                if (_Endian != null)
                {
                    // Same rule as style: the enum name must be accepted by
                    // ConvertStringToDendianEnum on the next read.
                    writer.WriteAttributeString(ATTRIBUTE_endian, _Endian.ToString());
                }


                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Pairs a required name and title with an optional Pname; no children are read.
        /// </summary>
        public class BookType
        {
            private const string ATTRIBUTE_Pname = "Pname";

            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_title = "title";


            public readonly RestrictedString PName;

            public readonly string Name;
            public readonly string Title;

            public BookType(RestrictedString pName, string name, string title)
            {
                PName = pName;

                Name = name;
                Title = title;
            }

            internal static BookType Parse(XmlElement element)
            {
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;

                // Both name and title are required; a missing one throws NullReferenceException.
                string name = element.Attributes[ATTRIBUTE_name].Value;
                string title = element.Attributes[ATTRIBUTE_title].Value;

                return new BookType(pName, name, title);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }

                // Both are written without a null check, matching Parse, which requires them.
                writer.WriteAttributeString(ATTRIBUTE_name, Name);
                writer.WriteAttributeString(ATTRIBUTE_title, Title);

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Holds the text content of an element plus an optional Pname.
        /// </summary>
        public class DescriptionType
        {
            private const string ATTRIBUTE_Pname = "Pname";


            public readonly string Value;
            public readonly RestrictedString PName;

            public DescriptionType(string value, RestrictedString pName)
            {
                Value = value;
                PName = pName;
            }

            internal static DescriptionType Parse(XmlElement element)
            {
                // InnerText joins the text of all descendants, so markup inside the description is
                // flattened to plain text.
                string value = element.InnerText;
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;

                return new DescriptionType(value, pName);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }

                // WriteString escapes special characters, so the text is written as character data
                // and never as markup.
                writer.WriteString(Value);

                writer.WriteEndElement();
            }
        }

        public partial class DeviceFeatureType
        {
            /// <summary>
            /// All six attributes are optional, and each absent one becomes null.
            /// </summary>
            private const string ATTRIBUTE_Pname = "Pname";

            private const string ATTRIBUTE_type = "type";

            private const string ATTRIBUTE_n = "n";
            private const string ATTRIBUTE_m = "m";
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_count = "count";


            public readonly RestrictedString PName;

            /// <summary>
            /// Kept as raw text; no set of allowed values is checked here.
            /// </summary>
            public readonly string Type;

            /// <summary>
            /// Decimal keeps values such as 0.1 exact, without the binary rounding a double would
            /// bring.
            /// </summary>
            public readonly decimal? N;
            public readonly decimal? M;
            public readonly string Name;
            /// <summary>
            /// An int, so a count may be negative; int.Parse accepts a leading minus sign.
            /// </summary>
            public readonly int? Count;

            /// <summary>
            /// Parameter order is m before n, the reverse of the field declarations; callers must
            /// pass them in this order.
            /// </summary>
            public DeviceFeatureType(RestrictedString pName, string type, decimal? m, decimal? n, string name, int? count)
            {
                PName = pName;

                Type = type;

                M = m;
                N = n;
                Name = name;
                Count = count;
            }

            internal static DeviceFeatureType Parse(XmlElement element)
            {
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;

                string type = element.HasAttribute(ATTRIBUTE_type) ? element.Attributes[ATTRIBUTE_type].Value : null;

                // decimal.Parse and int.Parse use the invariant culture, so a value like "1.5" reads
                // the same on every machine.
                decimal? m = element.HasAttribute(ATTRIBUTE_m) ? new decimal?(decimal.Parse(element.Attributes[ATTRIBUTE_m].Value, CultureInfo.InvariantCulture)) : null;
                // For example, n="0.75" gives 0.75m; a value outside the decimal range throws
                // OverflowException.
                decimal? n = element.HasAttribute(ATTRIBUTE_n) ? new decimal?(decimal.Parse(element.Attributes[ATTRIBUTE_n].Value, CultureInfo.InvariantCulture)) : null;
                string name = element.HasAttribute(ATTRIBUTE_name) ? element.Attributes[ATTRIBUTE_name].Value : null;
                // A count beyond the int range, such as 3000000000, throws OverflowException
                // rather than wrapping.
                int? count = element.HasAttribute(ATTRIBUTE_count) ? new int?(int.Parse(element.Attributes[ATTRIBUTE_count].Value, CultureInfo.InvariantCulture)) : null;

                // Arguments follow the constructor's m-then-n order, so M and N receive the values
                // of the right attributes.
                return new DeviceFeatureType(pName, type, m, n, name, count);
            }
        }
    }
}
