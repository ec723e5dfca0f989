/*
 * Reads a pack description XML file into a tree of readonly objects and writes it back out. The
 * public Parse(string) loads the file and, when CyApp.Current is set, validates it against
 * pack.xsd from the install folder. It then hands the root element to the private
 * Parse(XmlElement), which walks the child elements and passes each known section to the matching
 * nested type's Parse. Any exception on that path becomes a CyErr inside a CyRsltOrErr instead of
 * propagating, and a pack without a components element is also reported as an error. GenerateXml
 * writes the same fields in a fixed order and asks each present section to write itself, while the
 * static helpers convert attribute text to and from the enumerations used by nested types such as
 * ProcessorType.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Xml.Schema;
using System.IO;

namespace NorleNo.Common.ProjMgmt.PDL
{
#pragma warning disable 1591 // Suppress missing documentation on types which should not appear in the external documentation
    public partial class ObnoVik
    {
        /// <summary>
        /// All fields are readonly and set only by the constructor, so an instance does not change
        /// after Parse builds it. Reference fields stay null when their element was absent, except
        /// Devices, which Parse always supplies as a list that may be empty.
        /// </summary>
        public readonly RestrictedString Name;
        public readonly RestrictedString Vendor;
        public readonly string Description;
        public readonly Uri Url;
        public readonly string SupportContact;
        public readonly string License;
        public readonly RequirementsType Requirements;
        public readonly CreateType Create;
        public readonly ReleasesType Releases;
        public readonly KeywordsType Keywords;
        public readonly GeneratorsType Generators;
        /// <summary>
        /// Holds one FamilyType per element child of the devices element; if several devices
        /// elements appear, their families are appended in document order.
        /// </summary>
        public readonly IList<FamilyType> Devices;
        public readonly BoardsType Boards;
        public readonly TaxonomyType Taxonomy;
        public readonly ApisType Apis;
        public readonly ConditionsType Conditions;
        public readonly ExamplesType Examples;
        public readonly ComponentsType Components;
        /// <summary>
        /// Taken from the root element's schemaVersion attribute, and written back by GenerateXml
        /// as the root's first attribute.
        /// </summary>
        public readonly SchemaVersionType SchemaVersion;

        /// <summary>
        /// Tag and attribute names shared by Parse and GenerateXml so that reading and writing use
        /// the same spelling; the switch in Parse compares them case-sensitively.
        /// </summary>
        private const string ROOT_NAME = "package";
        private const string ELEMENT_NAME_name = "name";
        private const string ELEMENT_NAME_vendor = "vendor";
        private const string ELEMENT_NAME_description = "description";
        private const string ELEMENT_NAME_url = "url";
        private const string ELEMENT_NAME_supportContact = "supportContact";
        private const string ELEMENT_NAME_license = "license";
        private const string ELEMENT_NAME_requirements = "requirements";
        private const string ELEMENT_NAME_create = "create";
        private const string ELEMENT_NAME_releases = "releases";
        private const string ELEMENT_NAME_keywords = "keywords";
        private const string ELEMENT_NAME_generators = "generators";
        private const string ELEMENT_NAME_devices = "devices";
        private const string ELEMENT_NAME_boards = "boards";
        private const string ELEMENT_NAME_taxonomy = "taxonomy";
        private const string ELEMENT_NAME_apis = "apis";
        private const string ELEMENT_NAME_conditions = "conditions";
        private const string ELEMENT_NAME_examples = "examples";
        private const string ELEMENT_NAME_components = "components";
        private const string ATTRIBUTE_schemaVersion = "schemaVersion";
        /// <summary>
        /// Only used when writing: each device family is emitted under this tag, while Parse
        /// accepts any element tag inside devices.
        /// </summary>
        private const string ELEMENT_NAME_family = "family";

        /// <summary>
        /// Shared by nested types for unsigned numeric attributes such as Punits and Dclock,
        /// reading the value through CyBasic.ParseUnsignedIntegerStrict.
        /// </summary>
        private static uint ParseUInt(string value)
        {
            uint result;
            CyBasic.ParseUnsignedIntegerStrict(value, out result);
            return result;
        }

        /// <summary>
        /// The converters come in pairs, one pair per enumeration used by the pack model. Each
        /// reader calls CyBasic.ConvertStringToEnum with a type-specific enum member as the second
        /// argument, for example ARM here and other for DcoreEnum, so changing that member affects
        /// only this one converter.
        /// </summary>
        public static DeviceVendorEnum ConvertStringToDeviceVendorEnum(String value)
        {
            DeviceVendorEnum result = CyBasic.ConvertStringToEnum<DeviceVendorEnum>(value, DeviceVendorEnum.ARM);
            return result;
        }

        /// <summary>
        /// Counterpart of ConvertStringToDeviceVendorEnum; the text comes from
        /// CyBasic.GetEnumDescription, the same call every writer in this block uses.
        /// </summary>
        public static string ConvertDeviceVendorEnumToString(DeviceVendorEnum value)
        {
            string result = CyBasic.GetEnumDescription<DeviceVendorEnum>(value);
            return result;
        }
        /// <summary>
        /// ProcessorType.Parse calls this for the Dcore attribute only when the attribute exists,
        /// so a missing attribute gives a null Core rather than anything derived from this method's
        /// second argument.
        /// </summary>
        public static DcoreEnum ConvertStringToDcoreEnum(String value)
        {
            DcoreEnum result = CyBasic.ConvertStringToEnum<DcoreEnum>(value, DcoreEnum.other);
            return result;
        }

        public static string ConvertDcoreEnumToString(DcoreEnum value)
        {
            string result = CyBasic.GetEnumDescription<DcoreEnum>(value);
            return result;
        }
        /// <summary>
        /// Pair for debug protocol values, built the same way as the other pairs with JTAG passed
        /// as the second argument.
        /// </summary>
        public static DebugProtocolEnum ConvertStringToDebugProtocolEnum(String value)
        {
            DebugProtocolEnum result = CyBasic.ConvertStringToEnum<DebugProtocolEnum>(value, DebugProtocolEnum.JTAG);
            return result;
        }

        public static string ConvertDebugProtocolEnumToString(DebugProtocolEnum value)
        {
            string result = CyBasic.GetEnumDescription<DebugProtocolEnum>(value);
            return result;
        }

        public static DataPatchAccessTypeEnum ConvertStringToDataPatchAccessTypeEnum(String value)
        {
            DataPatchAccessTypeEnum result = CyBasic.ConvertStringToEnum<DataPatchAccessTypeEnum>(value, DataPatchAccessTypeEnum.Mem);
            return result;
        }

        public static string ConvertDataPatchAccessTypeEnumToString(DataPatchAccessTypeEnum value)
        {
            string result = CyBasic.GetEnumDescription<DataPatchAccessTypeEnum>(value);
            return result;
        }
        public static DeviceFeatureTypeEnum ConvertStringToDeviceFeatureTypeEnum(String value)
        {
            DeviceFeatureTypeEnum result = CyBasic.ConvertStringToEnum<DeviceFeatureTypeEnum>(value, DeviceFeatureTypeEnum.Other);
            return result;
        }

        public static string ConvertDeviceFeatureTypeEnumToString(DeviceFeatureTypeEnum value)
        {
            string result = CyBasic.GetEnumDescription<DeviceFeatureTypeEnum>(value);
            return result;
        }

        public static BoardFeatureTypeEnum ConvertStringToBoardFeatureTypeEnum(String value)
        {
            BoardFeatureTypeEnum result = CyBasic.ConvertStringToEnum<BoardFeatureTypeEnum>(value, BoardFeatureTypeEnum.Other);
            return result;
        }

        public static string ConvertBoardFeatureTypeEnumToString(BoardFeatureTypeEnum value)
        {
            string result = CyBasic.GetEnumDescription<BoardFeatureTypeEnum>(value);
            return result;
        }

        /// <summary>
        /// Erase type reader; it passes NO as the second argument, and its writer below returns the
        /// description text for a value.
        /// </summary>
        public static EraseTypeEnum ConvertStringToEraseTypeEnum(String value)
        {
            EraseTypeEnum result = CyBasic.ConvertStringToEnum<EraseTypeEnum>(value, EraseTypeEnum.NO);
            return result;
        }

        public static string ConvertEraseTypeEnumToString(EraseTypeEnum value)
        {
            string result = CyBasic.GetEnumDescription<EraseTypeEnum>(value);
            return result;
        }

        public static MemoryIDTypeEnum ConvertStringToMemoryIDTypeEnum(String value)
        {
            MemoryIDTypeEnum result = CyBasic.ConvertStringToEnum<MemoryIDTypeEnum>(value, MemoryIDTypeEnum.IRAM1);
            return result;
        }

        public static string ConvertMemoryIDTypeEnumToString(MemoryIDTypeEnum value)
        {
            string result = CyBasic.GetEnumDescription<MemoryIDTypeEnum>(value);
            return result;
        }

        /// <summary>
        /// Reached from ProcessorType.Parse for Dendian; it passes UNKNOWN as the second argument,
        /// unlike the ZERO members used by the Dfpu, Dmpu, Dtz and Ddsp readers below.
        /// </summary>
        public static DendianEnum ConvertStringToDendianEnum(String value)
        {
            DendianEnum result = CyBasic.ConvertStringToEnum<DendianEnum>(value, DendianEnum.UNKNOWN);
            return result;
        }

        public static string ConvertDendianEnumToString(DendianEnum value)
        {
            string result = CyBasic.GetEnumDescription<DendianEnum>(value);
            return result;
        }
        /// <summary>
        /// The Dfpu, Dmpu, Dtz and Ddsp readers each pass their type's ZERO member as the second
        /// argument, and ProcessorType.Parse calls each one only when the matching attribute is
        /// present.
        /// </summary>
        public static DfpuEnum ConvertStringToDfpuEnum(String value)
        {
            DfpuEnum result = CyBasic.ConvertStringToEnum<DfpuEnum>(value, DfpuEnum.ZERO);
            return result;
        }

        public static string ConvertDfpuEnumToString(DfpuEnum value)
        {
            string result = CyBasic.GetEnumDescription<DfpuEnum>(value);
            return result;
        }
        public static DmpuEnum ConvertStringToDmpuEnum(String value)
        {
            DmpuEnum result = CyBasic.ConvertStringToEnum<DmpuEnum>(value, DmpuEnum.ZERO);
            return result;
        }

        public static string ConvertDmpuEnumToString(DmpuEnum value)
        {
            string result = CyBasic.GetEnumDescription<DmpuEnum>(value);
            return result;
        }
        public static DtzEnum ConvertStringToDtzEnum(String value)
        {
            DtzEnum result = CyBasic.ConvertStringToEnum<DtzEnum>(value, DtzEnum.ZERO);
            return result;
        }

        public static string ConvertDtzEnumToString(DtzEnum value)
        {
            string result = CyBasic.GetEnumDescription<DtzEnum>(value);
            return result;
        }
        public static DdspEnum ConvertStringToDdspEnum(String value)
        {
            DdspEnum result = CyBasic.ConvertStringToEnum<DdspEnum>(value, DdspEnum.ZERO);
            return result;
        }

        public static string ConvertDdspEnumToString(DdspEnum value)
        {
            string result = CyBasic.GetEnumDescription<DdspEnum>(value);
            return result;
        }

        /// <summary>
        /// ProcessorType does not use the converters from here on; they cover the file, compiler,
        /// board book, algorithm and host enumerations.
        /// </summary>
        public static FileCategoryType ConvertStringToFileCategoryType(String value)
        {
            FileCategoryType result = CyBasic.ConvertStringToEnum<FileCategoryType>(value, FileCategoryType.other);
            return result;
        }

        public static string ConvertFileCategoryTypeToString(FileCategoryType value)
        {
            string result = CyBasic.GetEnumDescription<FileCategoryType>(value);
            return result;
        }

        public static FileAttributeType ConvertStringToFileAttributeType(String value)
        {
            FileAttributeType result = CyBasic.ConvertStringToEnum<FileAttributeType>(value, FileAttributeType.Interface);
            return result;
        }

        public static string ConvertFileAttributeTypeToString(FileAttributeType value)
        {
            string result = CyBasic.GetEnumDescription<FileAttributeType>(value);
            return result;
        }

        /// <summary>
        /// Both compiler readers pass ANY as the second argument, unlike the other or first-member
        /// choices used elsewhere.
        /// </summary>
        public static CompilerEnumType ConvertStringToCompilerEnumType(String value)
        {
            CompilerEnumType result = CyBasic.ConvertStringToEnum<CompilerEnumType>(value, CompilerEnumType.ANY);
            return result;
        }

        public static string ConvertCompilerEnumTypeToString(CompilerEnumType value)
        {
            string result = CyBasic.GetEnumDescription<CompilerEnumType>(value);
            return result;
        }

        public static CompilerOutputType ConvertStringToCompilerOutputType(String value)
        {
            CompilerOutputType result = CyBasic.ConvertStringToEnum<CompilerOutputType>(value, CompilerOutputType.ANY);
            return result;
        }

        public static string ConvertCompilerOutputTypeToString(CompilerOutputType value)
        {
            string result = CyBasic.GetEnumDescription<CompilerOutputType>(value);
            return result;
        }

        public static BoardBookCategoryEnum ConvertStringToBoardBookCategoryEnum(String value)
        {
            BoardBookCategoryEnum result = CyBasic.ConvertStringToEnum<BoardBookCategoryEnum>(value, BoardBookCategoryEnum.other);
            return result;
        }

        public static string ConvertBoardBookCategoryEnumToString(BoardBookCategoryEnum value)
        {
            string result = CyBasic.GetEnumDescription<BoardBookCategoryEnum>(value);
            return result;
        }

        /// <summary>
        /// Reader for algorithm style values, with Keil passed as the second argument.
        /// </summary>
        public static AlgorithmStyleType ConvertStringToAlgorithmStyleType(String value)
        {
            AlgorithmStyleType result = CyBasic.ConvertStringToEnum<AlgorithmStyleType>(value, AlgorithmStyleType.Keil);
            return result;
        }

        public static string ConvertAlgorithmStyleTypeToString(AlgorithmStyleType value)
        {
            string result = CyBasic.GetEnumDescription<AlgorithmStyleType>(value);
            return result;
        }

        /// <summary>
        /// Last converter pair, for host values, passing other as the second argument.
        /// </summary>
        public static HostEnumType ConvertStringToHostEnumType(String value)
        {
            HostEnumType result = CyBasic.ConvertStringToEnum<HostEnumType>(value, HostEnumType.other);
            return result;
        }

        public static string ConvertHostEnumTypeToString(HostEnumType value)
        {
            string result = CyBasic.GetEnumDescription<HostEnumType>(value);
            return result;
        }

        /// <summary>
        /// Stores each argument as given, with no checks. Devices keeps the caller's list
        /// reference, so later changes to that list show through this instance.
        /// </summary>
        public ObnoVik(RestrictedString name, RestrictedString vendor, string description, Uri url, string supportContact, string license, RequirementsType requirements, CreateType create, ReleasesType releases, KeywordsType keywords, GeneratorsType generators, IList<FamilyType> devices, BoardsType boards, TaxonomyType taxonomy, ApisType apis, ConditionsType conditions, ExamplesType examples, ComponentsType components, SchemaVersionType schemaVersion)
        {
            Name = name;
            Vendor = vendor;
            Description = description;
            Url = url;
            SupportContact = supportContact;
            License = license;
            Requirements = requirements;
            Create = create;
            Releases = releases;
            Keywords = keywords;
            Generators = generators;
            Devices = devices;
            Boards = boards;
            Taxonomy = taxonomy;
            Apis = apis;
            Conditions = conditions;
            Examples = examples;
            Components = components;
            SchemaVersion = schemaVersion;
        }

        /// <summary>
        /// Loads and parses a pack file and returns either the built ObnoVik or a CyErr. Every
        /// failure inside the try block is caught and wrapped, including a missing file, malformed
        /// XML, a missing schema file, a bad url and a missing schemaVersion attribute. Callers
        /// therefore check the result rather than catching exceptions.
        /// </summary>
        public static CyRsltOrErr<ObnoVik> Parse(string file)
        {
            try
            {
                var document = new XmlDocument();
                // With no resolver set, Load does not fetch external resources such as a DTD that
                // the file refers to.
                document.XmlResolver = null;
                document.Load(file);

                // Validation needs the install location, so it runs only when an application
                // context exists; without one the file is parsed unvalidated.
                if (CyApp.Current != null)
                {
                    // The schema is read from dtd/pack.xsd under the install folder and registered
                    // for the namespace given on the next line. If that file cannot be loaded, the
                    // exception is caught below and returned as an error.
                    string packXsdPath = Path.Combine(CyApp.Current.InstallLocation, "dtd", "pack.xsd");
                    document.Schemas.Add("http://galdenia.com/xsd/Pack", packXsdPath);
                    // Because a handler is supplied, XmlDocument.Validate reports schema problems
                    // to it instead of throwing XmlSchemaException.
                    document.Validate(
                        delegate(object s, ValidationEventArgs e)
                        {
                            // no action during validation
                        });
                }
                 
                // Hands the root element to the private overload; anything it throws is returned
                // as an error by the catch below.
                ObnoVik instance = Parse(document.DocumentElement);

                // A pack is accepted only if it contains a components element; every other section
                // may be absent.
                if (instance.Components == null)
                {
                    return new CyRsltOrErr<ObnoVik>(new CyErr("There's no components in the pack file."));
                }
                else
                {
                    return new CyRsltOrErr<ObnoVik>(instance);
                }
            }
            catch (Exception e)
            {
                // Wraps the exception object itself, so the caller can inspect the original cause.
                return new CyRsltOrErr<ObnoVik>(new CyErr(e));
            }
        }

        /// <summary>
        /// Builds an ObnoVik from the root element in one pass over its direct children.
        /// Non-element nodes such as text, whitespace and comments are skipped, and unknown tags
        /// are ignored. When a tag repeats, the last occurrence wins for every section except
        /// devices, whose families accumulate; sections that are never found stay null.
        /// </summary>
        private static ObnoVik Parse(XmlElement element)
        {
            RestrictedString name = null;
            RestrictedString vendor = null;
            string description = null;
            Uri url = null;
            string supportContact = null;
            string license = null;
            RequirementsType requirements = null;
            CreateType create = null;
            ReleasesType releases = null;
            KeywordsType keywords = null;
            GeneratorsType generators = null;
            // Starts as an empty list rather than null, so GenerateXml can read Devices.Count
            // without a null check.
            List<FamilyType> devices = new List<FamilyType>();
            BoardsType boards = null;
            TaxonomyType taxonomy = null;
            ApisType apis = null;
            ConditionsType conditions = null;
            ExamplesType examples = null;
            ComponentsType components = null;
            SchemaVersionType schemaVersion = null;

            foreach (XmlNode child in element.ChildNodes)
            {
                XmlElement childElement = child as XmlElement;

                if (childElement != null)
                {

                    // XmlElement.Name is the qualified name, so an element written with a
                    // namespace prefix matches none of the cases.
                    string tag = childElement.Name;
                    switch (tag)
                    {
                        case ELEMENT_NAME_name:
                            name = new RestrictedString(childElement.InnerText);
                            break;
                        case ELEMENT_NAME_vendor:
                            vendor = new RestrictedString(childElement.InnerText);
                            break;
                        case ELEMENT_NAME_description:
                            description = childElement.InnerText;
                            break;
                        // Empty url text leaves Url null. Otherwise the text must be an absolute
                        // URI, because new Uri(string) throws UriFormatException on relative or
                        // malformed input, and Parse(string) turns that into an error.
                        case ELEMENT_NAME_url:
                            string urlString = childElement.InnerText;
                            if (!string.IsNullOrEmpty(urlString))
                            {
                                url = new Uri(urlString);
                            }
                            break;
                        case ELEMENT_NAME_supportContact:
                            supportContact = childElement.InnerText;
                            break;
                        case ELEMENT_NAME_license:
                            license = childElement.InnerText;
                            break;
                        case ELEMENT_NAME_requirements:
                            requirements = RequirementsType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_create:
                            create = CreateType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_releases:
                            releases = ReleasesType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_keywords:
                            keywords = KeywordsType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_generators:
                            generators = GeneratorsType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_devices:
                            // Every element child of devices is parsed as a family, whatever its
                            // tag; for example, two family children give two list entries.
                            foreach (XmlNode subchild in childElement.ChildNodes)
                            {
                                XmlElement subchildElement = subchild as XmlElement;
                                if (subchildElement != null)
                                {
                                    devices.Add(FamilyType.Parse(subchildElement));
                                }
                            }
                            break;
                        case ELEMENT_NAME_boards:
                            boards = BoardsType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_taxonomy:
                            taxonomy = TaxonomyType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_apis:
                            apis = ApisType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_conditions:
                            conditions = ConditionsType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_examples:
                            examples = ExamplesType.Parse(childElement);
                            break;
                        case ELEMENT_NAME_components:
                            components = ComponentsType.Parse(childElement);
                            break;
                    }
                }
            }
            // Read after the loop from the root's attributes. If the attribute is missing, the
            // indexer returns null and .Value throws NullReferenceException, which the public
            // Parse reports as an error.
            schemaVersion = new SchemaVersionType(element.Attributes[ATTRIBUTE_schemaVersion].Value);

            return new ObnoVik(name, vendor, description, url, supportContact, license, requirements, create, releases, keywords, generators, devices, boards, taxonomy, apis, conditions, examples, components, schemaVersion);
        }

        /// <summary>
        /// Writes the pack to fileName with indentation, replacing any existing file. Sections
        /// appear in a fixed order after the schemaVersion attribute, whatever their order in the
        /// source, and the root element is written with no namespace declaration.
        /// </summary>
        public void GenerateXml(string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings()
            { Indent = true };
            // The using block closes the file even if a section's GenerateXml throws; the
            // exception is not caught here and reaches the caller.
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement(ROOT_NAME);
                writer.WriteAttributeString(ATTRIBUTE_schemaVersion, SchemaVersion.Value);

                // Name, Vendor, Description and Releases are written without a null check, Url is
                // written empty when absent, while the optional parts below are written only when present.
                writer.WriteElementString(ELEMENT_NAME_name, Name.Value);
                writer.WriteElementString(ELEMENT_NAME_vendor, Vendor.Value);
                writer.WriteElementString(ELEMENT_NAME_description, Description);
                writer.WriteElementString(ELEMENT_NAME_url, Url == null ? string.Empty : Url.ToString());
                if (SupportContact != null)
                {
                    writer.WriteElementString(ELEMENT_NAME_supportContact, SupportContact);
                }
                if (License != null)
                {
                    writer.WriteElementString(ELEMENT_NAME_license, License);
                }
                if (Requirements != null)
                {
                    Requirements.GenerateXml(ELEMENT_NAME_requirements, writer);
                }
                if (Create != null)
                {
                    Create.GenerateXml(ELEMENT_NAME_create, writer);
                }
                Releases.GenerateXml(ELEMENT_NAME_releases, writer);
                if (Keywords != null)
                {
                    Keywords.GenerateXml(ELEMENT_NAME_keywords, writer);
                }
                if (Generators != null)
                {
                    Generators.GenerateXml(ELEMENT_NAME_generators, writer);
                }
                // Devices are wrapped in one devices element, with each family under the family
                // tag. An empty list writes nothing, which matches a source that had no devices
                // element or an empty one.
                if (Devices.Count > 0)
                {
                    writer.WriteStartElement(ELEMENT_NAME_devices);
                    foreach (FamilyType deviceFamily in Devices)
                    {
                        deviceFamily.GenerateXml(ELEMENT_NAME_family, writer);
                    }
                    writer.WriteEndElement();
                }
                if (Boards != null)
                {
                    Boards.GenerateXml(ELEMENT_NAME_boards, writer);
                }
                if (Taxonomy != null)
                {
                    Taxonomy.GenerateXml(ELEMENT_NAME_taxonomy, writer);
                }
                if (Apis != null)
                {
                    Apis.GenerateXml(ELEMENT_NAME_apis, writer);
                }
                if (Conditions != null)
                {
                    Conditions.GenerateXml(ELEMENT_NAME_conditions, writer);
                }
                if (Examples != null)
                {
                    Examples.GenerateXml(ELEMENT_NAME_examples, writer);
                }
                if (Components != null)
                {
                    Components.GenerateXml(ELEMENT_NAME_components, writer);
                }

                // Closes the root element; this ends the root only if each nested GenerateXml
                // closed every element it opened.
                writer.WriteEndElement();
            }
        }
        #region classtype
        /// <summary>
        /// Wrapper that keeps a string exactly as given; ToString returns the same text, so it
        /// formats like the raw value.
        /// </summary>
        public class CclassType
        {
            public readonly string Value;

            public CclassType(string value)
            {
                Value = value;
            }

            public override string ToString()
            {
                return Value;
            }

        }

        #endregion

        #region groupType

        /// <summary>
        /// Same string wrapper shape as CclassType.
        /// </summary>
        public class CgroupType
        {
            public readonly string Value;

            public CgroupType(string value)
            {
                Value = value;
            }

            public override string ToString()
            {
                return Value;
            }

        }

        #endregion

        #region subType
        /// <summary>
        /// Same string wrapper shape as CclassType.
        /// </summary>
        public class CsubType
        {
            public readonly string Value;

            public CsubType(string value)
            {
                Value = value;
            }

            public override string ToString()
            {
                return Value;
            }
        }

        #endregion

        #region accessType

        /// <summary>
        /// Wraps access text as given; Value and ToString both return it unchanged.
        /// </summary>
        public class AccessType
        {
            public readonly string Value;
            private Regex REGEX = new Regex("[rwxpsnc]+", RegexOptions.Compiled);

            public AccessType(string value)
            {
                Value = value;
            }

            public override string ToString()
            {
                return Value;
            }

        }

        #endregion

        #region variantType

        /// <summary>
        /// Same string wrapper shape as CclassType.
        /// </summary>
        public class CvariantType
        {
            public readonly string Value;

            public CvariantType(string value)
            {
                Value = value;
            }

            public override string ToString()
            {
                return Value;
            }
        }

        #endregion

        #region restrictedString

        /// <summary>
        /// Base for the string wrappers built with a pattern. Derived classes differ only in the
        /// pattern they pass, Value stores the text exactly as given, and ToString returns it.
        /// </summary>
        public abstract class RestrictedStringBase
        {
            public readonly string Value;

            [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "regex")]
            protected RestrictedStringBase(string value, string regex)
            {
                Value = value;
            }

            public override string ToString()
            {
                return Value;
            }
        }

        /// <summary>
        /// Used for the pack name and vendor and for the processor's Pname; it passes the same
        /// pattern as RestrictedStringDname.
        /// </summary>
        public class RestrictedString : RestrictedStringBase
        {
            public RestrictedString(string value)
                : base(value, "[\\-_A-Za-z0-9]+")
            {
                // Nothing to do, we just forward to base.
            }
        }


        public class RestrictedStringDname : RestrictedStringBase
        {
            public RestrictedStringDname(string value)
                : base(value, "[\\-_A-Za-z0-9]+")
            {
                // Nothing to do, we just forward to base.
            }
        }

        #endregion

        #region versionTypes

        /// <summary>
        /// Built from the root element's schemaVersion attribute; GenerateXml writes Value back
        /// unchanged.
        /// </summary>
        public class SchemaVersionType : RestrictedStringBase
        {
            public SchemaVersionType(string value)
                : base(value, "[0-9]+\\.[0-9]+((\\.[0-9]+)|())")
            {
                // Nothing to do, we just forward to base.
            }
        }

        /// <summary>
        /// Its pattern extends the two or three dotted numbers of SchemaVersionType with an
        /// optional suffix part and an optional part that starts with a plus sign.
        /// </summary>
        public class ComponentVersionType : RestrictedStringBase
        {
            public ComponentVersionType(string value)
                : base(value, "[0-9]+\\.[0-9]+((\\.[0-9]+)|())((\\-[0-9A-Za-z_\\-\\.]+)|([_A-Za-z][0-9A-Za-z_\\-\\.]*)|())((\\+[\\-\\._A-Za-z0-9]+)|())")
            {
                // Nothing to do, we just forward to base.
            }
        }

        /// <summary>
        /// Unlike ComponentVersionType, its pattern has three numeric parts with none of them
        /// optional, followed by the same optional suffix and plus parts.
        /// </summary>
        public class PackVersionType : RestrictedStringBase
        {
            public PackVersionType(string value)
                : base(value, "[0-9]+.[0-9]+.[0-9]+((\\-[0-9A-Za-z_\\-\\.]+)|([_A-Za-z][0-9A-Za-z_\\-\\.]*)|())((\\+[\\-\\._A-Za-z0-9]+)|())")
            {
                // Nothing to do, we just forward to base.
            }
        }

        public class ConditionVersionType : RestrictedStringBase
        {
            public ConditionVersionType(string value)
                : base(value, "[0-9]+.[0-9]+.[0-9]*((:[0-9]+.[0-9]+.[0-9]+)|())")
            {
                // Nothing to do, we just forward to base.
            }
        }

        /// <summary>
        /// Its pattern begins with an http or https scheme followed by one or more printable
        /// characters.
        /// </summary>
        public class WebGeneratorURLType : RestrictedStringBase
        {
            public WebGeneratorURLType(string value)
                : base(value, "http[s]{0,1}://[!-~]+")
            {
                // Nothing to do, we just forward to base.
            }
        }

        #endregion

        #region processorType
        public partial class ProcessorType
        {
            /// <summary>
            /// Attribute names read by Parse; each one feeds exactly one field below.
            /// </summary>
            private const string ATTRIBUTE_Pname = "Pname";
            private const string ATTRIBUTE_Punits = "Punits";
            private const string ATTRIBUTE_Dcore = "Dcore";
            private const string ATTRIBUTE_Dfpu = "Dfpu";
            private const string ATTRIBUTE_Dmpu = "Dmpu";
            private const string ATTRIBUTE_Dtz = "Dtz";
            private const string ATTRIBUTE_Ddsp = "Ddsp";
            private const string ATTRIBUTE_Dendian = "Dendian";
            private const string ATTRIBUTE_Dclock = "Dclock";
            private const string ATTRIBUTE_DcoreVersion = "DcoreVersion";

            /// <summary>
            /// Every field is optional: Parse leaves a field null when its attribute is absent, so
            /// callers must test HasValue or check for null before use.
            /// </summary>
            public readonly RestrictedString Name;
            /// <summary>
            /// Filled from Punits through the shared ParseUInt helper.
            /// </summary>
            public readonly Nullable<UInt32> Units;
            public readonly Nullable<DcoreEnum> Core;
            public readonly Nullable<DfpuEnum> FPU;
            public readonly Nullable<DmpuEnum> MPU;
            public readonly Nullable<DtzEnum> TZ;
            public readonly Nullable<DdspEnum> DSP;
            public readonly Nullable<DendianEnum> Endian;
            public readonly Nullable<UInt32> Clock;
            /// <summary>
            /// Kept as the raw attribute text, with no conversion.
            /// </summary>
            public readonly string CoreVersion;

            public ProcessorType(RestrictedString name, Nullable<UInt32> units, Nullable<DcoreEnum> core, Nullable<DfpuEnum> fpu, Nullable<DmpuEnum> mpu, Nullable<DtzEnum> tz, Nullable<DdspEnum> dsp, Nullable<DendianEnum> endian, Nullable<UInt32> clock, string coreVersion)
            {
                Name = name;
                Units = units;
                Core = core;
                FPU = fpu;
                MPU = mpu;
                TZ = tz;
                DSP = dsp;
                Endian = endian;
                Clock = clock;
                CoreVersion = coreVersion;
            }

                /// <summary>
                /// Reads one processor element from its attributes alone and ignores its child
                /// nodes. Each attribute is checked with HasAttribute first, so only present
                /// attributes go through ParseUInt or the enum converters. For example, an element
                /// with only Dcore and Dclock yields Core and Clock set and the other eight fields
                /// null.
                /// </summary>
                internal static ProcessorType Parse(XmlElement element)
            {
                RestrictedString name = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;
                Nullable<UInt32> units = element.HasAttribute(ATTRIBUTE_Punits) ? new Nullable<UInt32>(ParseUInt(element.Attributes[ATTRIBUTE_Punits].Value)) : null;
                Nullable<DcoreEnum> core = element.HasAttribute(ATTRIBUTE_Dcore) ? new Nullable<DcoreEnum>(ConvertStringToDcoreEnum(element.Attributes[ATTRIBUTE_Dcore].Value)) : null;
                Nullable<DfpuEnum> fpu = element.HasAttribute(ATTRIBUTE_Dfpu) ? new Nullable<DfpuEnum>(ConvertStringToDfpuEnum(element.Attributes[ATTRIBUTE_Dfpu].Value)) : null;
                Nullable<DmpuEnum> mpu = element.HasAttribute(ATTRIBUTE_Dmpu) ? new Nullable<DmpuEnum>(ConvertStringToDmpuEnum(element.Attributes[ATTRIBUTE_Dmpu].Value)) : null; 
                Nullable<DtzEnum> tz = element.HasAttribute(ATTRIBUTE_Dtz) ? new Nullable<DtzEnum>(ConvertStringToDtzEnum(element.Attributes[ATTRIBUTE_Dtz].Value)) : null; 
                Nullable<DdspEnum> dsp = element.HasAttribute(ATTRIBUTE_Ddsp) ? new Nullable<DdspEnum>(ConvertStringToDdspEnum(element.Attributes[ATTRIBUTE_Ddsp].Value)) : null;
                Nullable<DendianEnum> endian = element.HasAttribute(ATTRIBUTE_Dendian) ? new Nullable<DendianEnum>(ConvertStringToDendianEnum(element.Attributes[ATTRIBUTE_Dendian].Value)) : null;
                // Clock uses the same ParseUInt helper as Units, so both follow the same unsigned
                // parsing rules.
                Nullable<UInt32> clock = element.HasAttribute(ATTRIBUTE_Dclock) ? new Nullable<UInt32>(ParseUInt(element.Attributes[ATTRIBUTE_Dclock].Value)) : null;
                string coreVersion = element.HasAttribute(ATTRIBUTE_DcoreVersion) ? element.Attributes[ATTRIBUTE_DcoreVersion].Value : null;

                return new ProcessorType(name, units, core, fpu, mpu, tz, dsp, endian, clock, coreVersion);
            }
        }
        #endregion

    }
#pragma warning restore 1591
}
