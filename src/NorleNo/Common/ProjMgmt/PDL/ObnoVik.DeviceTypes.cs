/*
 * Maps device-description XML elements to read-only objects and writes them back out with an
 * XmlWriter. Most types pair an internal Parse, which reads attributes and sometimes child
 * elements from an XmlElement, with a GenerateXml that opens an element under a name the caller
 * picks, writes the attributes that are set and any children, then closes it. DeviceType.Parse
 * walks its children: each variant element fills its own DevicePropertiesGroup keyed by its
 * Dvariant attribute, and every other element goes into one shared group that dispatches by
 * element name. DevicePropertiesGroup.GenerateXml writes only children, into an element its caller
 * has already opened. An optional attribute that is absent becomes null and is left out on output,
 * while a missing required attribute makes Parse throw.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;

namespace NorleNo.Common.ProjMgmt.PDL
{
    #region Cypack Class

    public partial class ObnoVik // CS_CYPACK
    {
        public partial class DeviceFeatureType
        {
            #region XML Data Manipulation

            /// <summary>
            /// Writes one element with its attributes in a fixed order, whatever order they had
            /// when read. Type is always written, and each other attribute only when its value is
            /// non-null, so an attribute that was absent stays absent in the output.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                // PName is written from its Value, not from the wrapper object itself.
                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }
                writer.WriteAttributeString(ATTRIBUTE_type, Type);
                if (M != null)
                {
                    // ToString uses the invariant culture, as Parse does.
                    writer.WriteAttributeString("m", M.Value.ToString(CultureInfo.InvariantCulture));
                }
                // The m and n attribute names are written as literals here, while the other
                // attributes use the constants.
                if (N != null)
                {
                    writer.WriteAttributeString("n", N.Value.ToString(CultureInfo.InvariantCulture));
                }
                if (Name != null)
                {
                    writer.WriteAttributeString("name", Name.ToString());
                }
                if (Count != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_count, Count.ToString());
                }
                // Closes the element opened at the start. Every GenerateXml in this class pairs
                // its start and end calls like this, so the writer is back at the caller's depth
                // afterwards.
                writer.WriteEndElement();
            }
            #endregion
        }

        /// <summary>
        /// Holds one feature element with a required type, two optional decimal values and an
        /// optional name. Instances are immutable once built, and Parse and GenerateXml convert
        /// between the element and the object.
        /// </summary>
        public class BoardFeatureType
        {
            #region Member Variables
            public readonly string Type;
            /// <summary>
            /// Null means the n attribute was absent, which is not the same as a value of zero.
            /// GenerateXml writes nothing for null and writes n="0" for zero.
            /// </summary>
            public readonly decimal? N;
            public readonly decimal? M;
            public readonly string Name;
            #endregion

            #region Parsing Elements
            private const string ATTRIBUTE_type = "type";
            private const string ATTRIBUTE_n = "n";
            private const string ATTRIBUTE_m = "m";
            private const string ATTRIBUTE_name = "name";
            #endregion

            #region Constructor

            /// <summary>
            /// The parameters come in the order m then n, matching the order GenerateXml writes
            /// them. Callers that pass them in the other order will silently swap the two values.
            /// </summary>
            public BoardFeatureType(string type, decimal? m, decimal? n, string name)
            {
                Type = type;
                M = m;
                N = n;
                Name = name;
            }

            #endregion

            #region XML Data Manipulation
            /// <summary>
            /// Only the type attribute is required. XmlAttributeCollection's indexer returns null
            /// for a missing name, so an element without type throws NullReferenceException when
            /// .Value is read. The other three attributes are each guarded by HasAttribute.
            /// </summary>
            internal static BoardFeatureType Parse(XmlElement element)
            {
                string featureType = element.Attributes[ATTRIBUTE_type].Value;
                // decimal.Parse and the later ToString both use the invariant culture. A file
                // therefore reads back as written whatever the current culture. A malformed number
                // throws FormatException rather than being treated as absent.
                decimal? m = element.HasAttribute(ATTRIBUTE_m) ? decimal.Parse(element.Attributes[ATTRIBUTE_m].Value, CultureInfo.InvariantCulture) : null;
                decimal? n = element.HasAttribute(ATTRIBUTE_n) ? decimal.Parse(element.Attributes[ATTRIBUTE_n].Value, CultureInfo.InvariantCulture) : null;
                // The name is kept as the raw attribute text, and an empty attribute gives an
                // empty string, not null.
                string name = element.HasAttribute(ATTRIBUTE_name) ? element.Attributes[ATTRIBUTE_name].Value : null;
                return new BoardFeatureType(featureType, m, n, name);
            }

            /// <summary>
            /// Emits the same attributes that Parse reads, so a parsed element round-trips apart
            /// from attribute order and any attributes Parse ignores.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_type, Type);
                // Because decimal keeps its scale, a value read from m="1.50" is written back as
                // "1.50", not "1.5". An element with m="2" and no n yields M = 2, N = null, and
                // only m="2" on output.
                if (M != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_m, M.Value.ToString(CultureInfo.InvariantCulture));
                }
                if (N != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_n, N.Value.ToString(CultureInfo.InvariantCulture));
                }
                if (Name != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_name, Name.ToString());
                }
                writer.WriteEndElement();
            }
            #endregion
        }

        /// <summary>
        /// Describes an environment by a required name and an optional Pname, plus a read-only
        /// Elements list exposed to callers.
        /// </summary>
        public class EnvironmentType
        {
            #region Member Variables
            public readonly IList<dynamic> Elements;
            public readonly string Name;
            public readonly RestrictedString PName;
            #endregion

            #region Parsing Elements
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_Pname = "Pname";
            #endregion

            #region Constructor
            /// <summary>
            /// The list is wrapped, not copied, in a ReadOnlyCollection. Callers cannot change
            /// Elements through this object, but changes to the passed list stay visible through
            /// the wrapper. A null list makes the wrapper throw ArgumentNullException.
            /// </summary>
            public EnvironmentType(IList<dynamic> elements, string name, RestrictedString pName)
            {
                Elements = new ReadOnlyCollection<dynamic>(elements);
                Name = name;
                PName = pName;
            }
            #endregion

            #region XMl Data Manipulation
            internal static EnvironmentType Parse(XmlElement element)
            {
                List<dynamic> elements = new List<dynamic>();
                // name is required: a missing attribute throws NullReferenceException when .Value
                // is read from the null attribute.
                string name = element.Attributes[ATTRIBUTE_name].Value;
                // Pname is optional and is wrapped in RestrictedString only when present, so PName
                // is null when it is absent.
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;
                return new EnvironmentType(elements, name, pName);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                // The name is written unconditionally, before the optional Pname. XmlWriter needs
                // all attributes before any content, which is why both attributes come straight
                // after WriteStartElement.
                writer.WriteAttributeString(ATTRIBUTE_name, Name);
                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }
                writer.WriteEndElement();
            }
            #endregion
        }

        /// <summary>
        /// Collects the child elements of a device or of one device variant into three buckets:
        /// processors, a single debug configuration, and any other property elements. It is filled
        /// by repeated Parse calls, one per child element, so unlike the other types here it is
        /// built up step by step instead of in a constructor.
        /// </summary>
        public class DevicePropertiesGroup
        {
            #region Member Variables

            public readonly IList<ProcessorType> Processors;
            /// <summary>
            /// This field is not readonly because Parse sets it after construction. It stays null
            /// until a debugconfig element is seen.
            /// </summary>
            public DebugConfigType DebugConfig;
            public readonly IList<DefaultDevicePropertiesGroup> DeviceProperties;

            #endregion

            #region Parsing Elements
            private const string ELEMENT_NAME_PROCESSOR = "processor";
            private const string ELEMENT_NAME_DEVICECONFIG = "debugconfig";
            #endregion

            #region Constructor
            public DevicePropertiesGroup()
            {
                Processors = new List<ProcessorType>();
                DebugConfig = null;
                DeviceProperties = new List<DefaultDevicePropertiesGroup>();
            }
            #endregion

            #region XMl Data Manipulation
            /// <summary>
            /// Routes one child element by its name. A processor is appended, a debugconfig
            /// replaces any earlier one, so with two debugconfig elements only the last is kept,
            /// and every other name falls through to DefaultDevicePropertiesGroup.Parse. Element
            /// names are compared exactly, so the match is case-sensitive.
            /// </summary>
            internal void Parse(XmlElement element)
            {
                // parse fields
                if (element.Name == ELEMENT_NAME_PROCESSOR)
                {
                    Processors.Add(ProcessorType.Parse(element));
                    return;
                }

                if (element.Name == ELEMENT_NAME_DEVICECONFIG)
                {
                    DebugConfig = DebugConfigType.Parse(element);
                    return;
                }

                // default property
                DeviceProperties.Add(DefaultDevicePropertiesGroup.Parse(element));
                return;
            }

            /// <summary>
            /// Writes processors first, then the debug configuration, then the default properties,
            /// each group in list order. Input that interleaved these kinds, for example processor,
            /// feature, processor, is written back with both processors first.
            /// </summary>
            public void GenerateXml(XmlWriter writer)
            {
                foreach (ProcessorType processor in Processors)
                {
                    processor.GenerateXml(ELEMENT_NAME_PROCESSOR, writer);
                }

                if (DebugConfig != null)
                {
                    DebugConfig.GenerateXml(ELEMENT_NAME_DEVICECONFIG, writer);
                }

                foreach (DefaultDevicePropertiesGroup properties in DeviceProperties)
                {
                    // No element name is passed here, unlike the other two calls, so the name
                    // written for each default property comes from that object itself.
                    properties.GenerateXml(writer);
                }
            }
            #endregion
        }

        /// <summary>
        /// Represents one device: its own property group, a map of named variants each with their
        /// own property group, and the Dname that identifies the device.
        /// </summary>
        public class DeviceType
        {
            #region Member variables
            public readonly DevicePropertiesGroup DeviceProperties;
            /// <summary>
            /// Keyed by each variant's Dvariant value. The dictionary passed to the constructor is
            /// stored as given and not wrapped read-only.
            /// </summary>
            public readonly IDictionary<RestrictedStringDname, DevicePropertiesGroup> Variants;
            public readonly RestrictedStringDname Name;
            #endregion

            #region Parsing Elements
            private const string ELEMENT_NAME_VARIANT = "variant";
            private const string ATTRIBUTE_Dname = "Dname";
            private const string ATTRIBUTE_Dvariant = "Dvariant";
            #endregion

            #region Constructor
            public DeviceType(DevicePropertiesGroup deviceProperties, IDictionary<RestrictedStringDname, DevicePropertiesGroup> variants, RestrictedStringDname name)
            {
                DeviceProperties = deviceProperties;
                Variants = variants;
                Name = name;
            }
            #endregion
            #region XML Data Manipulation
            /// <summary>
            /// Walks direct children only and skips non-element nodes such as comments and
            /// whitespace. A variant child gets a fresh group filled from its own children with the
            /// same name dispatch. All other children feed the device-level group, so a processor
            /// inside a variant never reaches the device's Processors list.
            /// </summary>
            internal static DeviceType Parse(XmlElement element)
            {
                DevicePropertiesGroup properties = new DevicePropertiesGroup();
                IDictionary<RestrictedStringDname, DevicePropertiesGroup> variants = new Dictionary<RestrictedStringDname, DevicePropertiesGroup>();
                foreach (XmlNode xmlNode in element.ChildNodes)
                {
                    if (xmlNode is XmlElement)
                    {
                        XmlElement childElement = (XmlElement)xmlNode;
                        if (childElement.Name == ELEMENT_NAME_VARIANT)
                        {
                            // Variant
                            DevicePropertiesGroup devicePropertiesGroup = new DevicePropertiesGroup();
                            foreach (XmlNode xmlNode2 in childElement.ChildNodes)
                            {
                                if (xmlNode2 is XmlElement)
                                {
                                    devicePropertiesGroup.Parse((XmlElement)xmlNode2);
                                }
                            }
                            // The Dvariant attribute is read only after the variant's children are
                            // parsed. A variant without it throws NullReferenceException here,
                            // after that work is done.
                            RestrictedStringDname variant = new RestrictedStringDname(childElement.Attributes[ATTRIBUTE_Dvariant].Value);
                            // Dictionary.Add throws ArgumentException when a key equal to an
                            // existing one is added, so how duplicate variants behave depends on
                            // how RestrictedStringDname defines equality.
                            variants.Add(variant, devicePropertiesGroup);
                        }
                        else
                        {
                            // device properties
                            properties.Parse(childElement);
                        }
                    }
                }

                // Dname is required and is read after all children, so a missing Dname throws only
                // once the whole subtree has been parsed.
                RestrictedStringDname name = new RestrictedStringDname(element.Attributes[ATTRIBUTE_Dname].Value);
                return new DeviceType(properties, variants, name);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                // Dname must be written before any child, because XmlWriter rejects an attribute
                // once element content has started. That is why this line comes before
                // DeviceProperties.GenerateXml.
                writer.WriteAttributeString(ATTRIBUTE_Dname, Name.Value);
                DeviceProperties.GenerateXml(writer);
                // Variants are written in the dictionary's enumeration order, which is not
                // guaranteed to match the order they had in the source document. Each one gets its
                // own variant element with the Dvariant attribute, which the variant group then
                // fills with its children.
                foreach (KeyValuePair<RestrictedStringDname, DevicePropertiesGroup> entry in Variants)
                {
                    writer.WriteStartElement(ELEMENT_NAME_VARIANT);
                    writer.WriteAttributeString(ATTRIBUTE_Dvariant, entry.Key.Value);
                    entry.Value.GenerateXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            #endregion
        }

        /// <summary>
        /// Holds a filter made only of optional attributes covering device, processor, component,
        /// compiler and condition fields. Each absent attribute is stored as null.
        /// </summary>
        public class FilterType
        {
            #region Member Variables
            public readonly string DFamily;
            public readonly string DSubFamily;
            public readonly string DVariant;
            public readonly DeviceVendorEnum? DVendor;
            public readonly RestrictedString DName;
            public readonly DcoreEnum? DCore;
            public readonly DfpuEnum? DFpu;
            public readonly DmpuEnum? DMpu;
            public readonly DendianEnum? DEndian;
            public readonly RestrictedString PName;
            public readonly string CVendor;
            public readonly string CBundle;
            public readonly CclassType CClass;
            public readonly CgroupType CGroup;
            public readonly CsubType CSub;
            public readonly CvariantType CVariant;
            public readonly ConditionVersionType CVersion;
            public readonly ConditionVersionType CApiVersion;
            public readonly CompilerEnumType? TCompiler;
            public readonly CompilerOutputType? TOutput;
            public readonly string Condition;
            #endregion

            #region Parsing Elements
            /// <summary>
            /// These attribute names are public, unlike in the other types here, so code outside
            /// this class can refer to them.
            /// </summary>
            public const string ATTRIBUTE_Dfamily = "Dfamily";
            public const string ATTRIBUTE_DsubFamily = "DsubFamily";
            public const string ATTRIBUTE_Dvariant = "Dvariant";
            public const string ATTRIBUTE_Dvendor = "Dvendor";
            public const string ATTRIBUTE_Dname = "Dname";
            public const string ATTRIBUTE_Dcore = "Dcore";
            public const string ATTRIBUTE_Dfpu = "Dfpu";
            public const string ATTRIBUTE_Dmpu = "Dmpu";
            public const string ATTRIBUTE_Dendian = "Dendian";
            public const string ATTRIBUTE_Pname = "Pname";
            public const string ATTRIBUTE_Cvendor = "Cvendor";
            public const string ATTRIBUTE_Cbundle = "Cbundle";
            public const string ATTRIBUTE_Cclass = "Cclass";
            public const string ATTRIBUTE_Cgroup = "Cgroup";
            public const string ATTRIBUTE_Csub = "Csub";
            public const string ATTRIBUTE_Cvariant = "Cvariant";
            public const string ATTRIBUTE_Cversion = "Cversion";
            public const string ATTRIBUTE_Capiversion = "Capiversion";
            public const string ATTRIBUTE_Tcompiler = "Tcompiler";
            public const string ATTRIBUTE_Toutput = "Toutput";
            public const string ATTRIBUTE_condition = "condition";
            #endregion

            #region Constructor
            public FilterType(string dFamily, string dSubFamily, string dVariant, DeviceVendorEnum? dVendor, RestrictedString dName, DcoreEnum? dCore, DfpuEnum? dFpu, DmpuEnum? dMpu, DendianEnum? dEndian,
                RestrictedString pName, string cVendor, string cBundle, CclassType cClass, CgroupType cGroup, CsubType cSub, CvariantType cVariant, ConditionVersionType cVersion, ConditionVersionType cApiVersion,
                CompilerEnumType? tCompiler, CompilerOutputType? tOutput, string condition)
            {
                DFamily = dFamily;
                DSubFamily = dSubFamily;
                DVariant = dVariant;
                DVendor = dVendor;
                DName = dName;
                DCore = dCore;
                DFpu = dFpu;
                DMpu = dMpu;
                DEndian = dEndian;
                PName = pName;
                CVendor = cVendor;
                CBundle = cBundle;
                CClass = cClass;
                CGroup = cGroup;
                CSub = cSub;
                CVariant = cVariant;
                CVersion = cVersion;
                CApiVersion = cApiVersion;
                TCompiler = tCompiler;
                TOutput = tOutput;
                Condition = condition;
            }
            #endregion

            #region XML Data Manipulation
            /// <summary>
            /// Every attribute is guarded by HasAttribute, so an element with no attributes gives a
            /// filter with every field null, not an exception. Enum-typed attributes go through the
            /// outer class's ConvertStringTo helpers, and version and component fields are wrapped
            /// in their own types.
            /// </summary>
            internal static FilterType Parse(XmlElement element)
            {
                string dFamily = element.HasAttribute(ATTRIBUTE_Dfamily) ? element.Attributes[ATTRIBUTE_Dfamily].Value : null;
                string dSubFamily = element.HasAttribute(ATTRIBUTE_DsubFamily) ? element.Attributes[ATTRIBUTE_DsubFamily].Value : null;
                string dVariant = element.HasAttribute(ATTRIBUTE_Dvariant) ? element.Attributes[ATTRIBUTE_Dvariant].Value : null;
                DeviceVendorEnum? dVendor = element.HasAttribute(ATTRIBUTE_Dvendor) ? ConvertStringToDeviceVendorEnum(element.Attributes[ATTRIBUTE_Dvendor].Value) : null;
                RestrictedString dName = element.HasAttribute(ATTRIBUTE_Dname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Dname].Value) : null;
                // The local is named dClass but holds the Dcore value, and it is passed in the
                // dCore position of the constructor.
                DcoreEnum? dClass = element.HasAttribute(ATTRIBUTE_Dcore) ? ConvertStringToDcoreEnum(element.Attributes[ATTRIBUTE_Dcore].Value) : null;
                DfpuEnum? dFpu = element.HasAttribute(ATTRIBUTE_Dfpu) ? ConvertStringToDfpuEnum(element.Attributes[ATTRIBUTE_Dfpu].Value) : null;
                DmpuEnum? dMpu = element.HasAttribute(ATTRIBUTE_Dmpu) ? ConvertStringToDmpuEnum(element.Attributes[ATTRIBUTE_Dmpu].Value) : null;
                DendianEnum? dEndian = element.HasAttribute(ATTRIBUTE_Dendian) ? ConvertStringToDendianEnum(element.Attributes[ATTRIBUTE_Dendian].Value) : null;
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;
                string cVendor = element.HasAttribute(ATTRIBUTE_Cvendor) ? element.Attributes[ATTRIBUTE_Cvendor].Value : null;
                string cBundle = element.HasAttribute(ATTRIBUTE_Cbundle) ? element.Attributes[ATTRIBUTE_Cbundle].Value : null;
                CclassType cClass = element.HasAttribute(ATTRIBUTE_Cclass) ? new CclassType(element.Attributes[ATTRIBUTE_Cclass].Value) : null;
                CgroupType cGroup = element.HasAttribute(ATTRIBUTE_Cgroup) ? new CgroupType(element.Attributes[ATTRIBUTE_Cgroup].Value) : null;
                CsubType cSub = element.HasAttribute(ATTRIBUTE_Csub) ? new CsubType(element.Attributes[ATTRIBUTE_Csub].Value) : null;
                CvariantType cVariant = element.HasAttribute(ATTRIBUTE_Cvariant) ? new CvariantType(element.Attributes[ATTRIBUTE_Cvariant].Value) : null;
                ConditionVersionType cVersion = element.HasAttribute(ATTRIBUTE_Cversion) ? new ConditionVersionType(element.Attributes[ATTRIBUTE_Cversion].Value) : null;
                ConditionVersionType cApiVersion = element.HasAttribute(ATTRIBUTE_Capiversion) ? new ConditionVersionType(element.Attributes[ATTRIBUTE_Capiversion].Value) : null;
                CompilerEnumType? tCompiler = element.HasAttribute(ATTRIBUTE_Tcompiler) ? ConvertStringToCompilerEnumType(element.Attributes[ATTRIBUTE_Tcompiler].Value) : null;
                CompilerOutputType? tOutput = element.HasAttribute(ATTRIBUTE_Toutput) ? ConvertStringToCompilerOutputType(element.Attributes[ATTRIBUTE_Toutput].Value) : null;
                string condition = element.HasAttribute(ATTRIBUTE_condition) ? element.Attributes[ATTRIBUTE_condition].Value : null;
                // The constructor arguments must stay in this exact positional order. Several
                // neighbours share a type, such as string or ConditionVersionType, so a swap would
                // still compile and mix up fields.
                return new FilterType(dFamily, dSubFamily, dVariant, dVendor, dName, dClass, dFpu, dMpu, dEndian, pName, cVendor, cBundle, cClass, cGroup, cSub, cVariant, cVersion, cApiVersion, tCompiler,
                    tOutput, condition);
            }

            /// <summary>
            /// Writes only non-null fields, in declaration order. Nullable enums are cast to their
            /// underlying enum after the null check and converted back to text by the matching
            /// ConvertToString helper, so reading and then writing uses both helpers of each pair.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (DFamily != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dfamily, DFamily);
                }
                if (DSubFamily != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_DsubFamily, DSubFamily);
                }
                if (DVariant != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dvariant, DVariant);
                }
                if (DVendor != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dvendor, ConvertDeviceVendorEnumToString((DeviceVendorEnum)DVendor));
                }
                if (DName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dname, DName.Value);
                }
                if (DCore != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dcore, ConvertDcoreEnumToString((DcoreEnum)DCore));
                }
                if (DFpu != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dfpu, ConvertDfpuEnumToString((DfpuEnum)DFpu));
                }
                if (DMpu != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dmpu, ConvertDmpuEnumToString((DmpuEnum)DMpu));
                }
                if (DEndian != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dendian, ConvertDendianEnumToString((DendianEnum)DEndian));
                }
                if (PName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                }
                if (CVendor != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Cvendor, CVendor);
                }
                if (CBundle != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Cbundle, CBundle);
                }
                if (CClass != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Cclass, CClass.Value);
                }
                if (CGroup != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Cgroup, CGroup.Value);
                }
                if (CSub != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Csub, CSub.Value);
                }
                if (CVariant != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Cvariant, CVariant.Value);
                }
                if (CVersion != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Cversion, CVersion.Value);
                }
                if (CApiVersion != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Capiversion, CApiVersion.Value);
                }
                if (TCompiler != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Tcompiler, ConvertCompilerEnumTypeToString((CompilerEnumType)TCompiler));
                }
                if (TOutput != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Toutput, ConvertCompilerOutputTypeToString((CompilerOutputType)TOutput));
                }
                if (Condition != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_condition, Condition);
                }
                writer.WriteEndElement();
            }
            #endregion

        }

        /// <summary>
        /// Holds one taxonomy description: its text content, a required Cclass, and optional
        /// Cgroup, doc and generator attributes.
        /// </summary>
        public class TaxonomyDescriptionType
        {
            #region Member variables
            public readonly string Value;
            public readonly CclassType CClass;
            public readonly CgroupType CGroup;
            public readonly string Doc;
            public readonly string Generator;
            #endregion

            #region Parsing Elements
            private const string ATTRIBUTE_Cclass = "Cclass";
            private const string ATTRIBUTE_Cgroup = "Cgroup";
            private const string ATTRIBUTE_doc = "doc";
            private const string ATTRIBUTE_generator = "generator";
            #endregion

            #region Constructor
            public TaxonomyDescriptionType(string value, CclassType cClass, CgroupType cGroup, string doc, string generator)
            {
                Value = value;
                CClass = cClass;
                CGroup = cGroup;
                Doc = doc;
                Generator = generator;
            }
            #endregion

            #region XMl Data Manipulation
            internal static TaxonomyDescriptionType Parse(XmlElement element)
            {
                // InnerText joins the text of all descendant nodes, so markup nested inside the
                // element is flattened into plain text and is not written back.
                string value = element.InnerText;
                // Cclass is the only required attribute. Without it the indexer returns null and
                // reading .Value throws NullReferenceException.
                CclassType cClass = new CclassType(element.Attributes[ATTRIBUTE_Cclass].Value);
                CgroupType cGroup = element.HasAttribute(ATTRIBUTE_Cgroup) ? new CgroupType(element.Attributes[ATTRIBUTE_Cgroup].Value) : null;
                string doc = element.HasAttribute(ATTRIBUTE_doc) ? element.Attributes[ATTRIBUTE_doc].Value : null;
                string generator = element.HasAttribute(ATTRIBUTE_generator) ? element.Attributes[ATTRIBUTE_generator].Value : null;
                return new TaxonomyDescriptionType(value, cClass, cGroup, doc, generator);
            }

            /// <summary>
            /// All attributes come before WriteString, because XmlWriter does not accept attributes
            /// once text content has been written. WriteString escapes characters such as &lt; and
            /// &amp;, so the text written back matches what InnerText returned.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_Cclass, CClass.Value);
                if (CGroup != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Cgroup, CGroup.Value);
                }
                if (Doc != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_doc, Doc);
                }
                if (Generator != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_generator, Generator);
                }
                writer.WriteString(Value);
                writer.WriteEndElement();
            }
            #endregion
        }

        /// <summary>
        /// Holds an ordered, read-only list of taxonomy descriptions parsed from the child elements
        /// of one element.
        /// </summary>
        public class TaxonomyType
        {
            #region Member Variables

            public readonly IList<TaxonomyDescriptionType> Descriptions;
            #endregion

            #region Parsing Elements
            private const string ELEMENT_TYPE_description = "description";
            #endregion

            #region Constructor
            public TaxonomyType(IList<TaxonomyDescriptionType> descriptions)
            {
                Descriptions = new ReadOnlyCollection<TaxonomyDescriptionType>(descriptions);
            }
            #endregion

            #region XMl Data Manipulation
            /// <summary>
            /// Every child element is parsed as a description, whatever its name, and non-element
            /// nodes are skipped. One child without Cclass makes the whole parse throw.
            /// </summary>
            internal static TaxonomyType Parse(XmlElement element)
            {
                List<TaxonomyDescriptionType> descriptions = new List<TaxonomyDescriptionType>();
                foreach (XmlNode xmlNode in element.ChildNodes)
                {
                    if (xmlNode is XmlElement)
                    {
                        descriptions.Add(TaxonomyDescriptionType.Parse((XmlElement)xmlNode));
                    }
                }
                return new TaxonomyType(descriptions);
            }

            /// <summary>
            /// Each description is written under the fixed name description. A child that was read
            /// under some other name, say item, therefore comes back out as a description element.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (TaxonomyDescriptionType description in Descriptions)
                {
                    description.GenerateXml(ELEMENT_TYPE_description, writer);
                }
                writer.WriteEndElement();
            }
            #endregion
        }

        public partial class ApiType
        {
            #region Member Variables
            public readonly string Description;
            public readonly IList<FileType> Files;
            public readonly CclassType CClass;
            public readonly CgroupType CGroup;
            /// <summary>
            /// Keeps the raw optional value so that an absent exclusive attribute can be told apart
            /// from an explicit one. Exclusive below supplies the default.
            /// </summary>
            public readonly bool? _Exclusive;
            public readonly ComponentVersionType CApiVersion;
            #endregion

            #region Parsing Elements
            private const string ELEMENT_NAME_DESCRIPTION = "description";
            private const string ELEMENT_NAME_FILES = "files";
            private const string ELEMENT_NAME_FILE = "file";
            private const string ATTRIBUTE_Cclass = "Cclass";
            private const string ATTRIBUTE_Cgroup = "Cgroup";
            private const string ATTRIBUTE_exclusive = "exclusive";
            private const string ATTRIBUTE_Capiversion = "Capiversion";
            #endregion

            #region Properties
            /// <summary>
            /// Reads true when the attribute was absent. So null gives true, true gives true and
            /// false gives false, and only an explicit false turns exclusivity off.
            /// </summary>
            public bool Exclusive { get { return _Exclusive ?? true; } }
            #endregion

            #region Constructor
            /// <summary>
            /// files is wrapped in a ReadOnlyCollection, not copied, so a null list throws
            /// ArgumentNullException. Other arguments are stored as given, and exclusive keeps its
            /// null so the default is applied only when it is read.
            /// </summary>
            public ApiType(string description, IList<FileType> files, CclassType cClass, CgroupType cGroup, bool? exclusive, ComponentVersionType cApiVersion)
            {
                Description = description;
                Files = new ReadOnlyCollection<FileType>(files);
                CClass = cClass;
                CGroup = cGroup;
                _Exclusive = exclusive;
                CApiVersion = cApiVersion;
            }
            #endregion
        }
    }
    #endregion
}
