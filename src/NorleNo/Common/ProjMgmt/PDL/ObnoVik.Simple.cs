/*
 * Defines immutable model classes for a project-description XML format, nested in the partial
 * class ObnoVik. Each class pairs a static Parse, which reads an XmlElement, with a GenerateXml,
 * which writes the same shape back through an XmlWriter. Parsing runs top-down: a container such
 * as ExamplesType or RequirementsType walks its child elements, skips non-element nodes and hands
 * each child to the matching type's Parse, so one call on an outer element builds the whole
 * subtree. Every GenerateXml shown writes the attributes first and then delegates to the children
 * before closing the element. Required attributes are read directly; optional ones become null
 * when absent and are left out again on output. Lists are exposed as read-only wrappers, and enum
 * and version values go through the ObnoVik converter helpers and version types.
 */
namespace NorleNo.Common.ProjMgmt.PDL
{
    public partial class ObnoVik
    {
        /// <summary>
        /// Describes one example entry. It has required name, folder and doc attributes, optional
        /// archive and version attributes, and child elements for the description text, any number
        /// of board references, a project and an attributes block. All fields are readonly and set
        /// only in the constructor, so an instance never changes after it is built.
        /// </summary>
        public class ExampleType
        {
            public readonly string Description;
            /// <summary>
            /// Wraps the list given to the constructor rather than copying it. Callers cannot add
            /// or remove through this field, but changes made to the original list still show
            /// through. A null list makes the ReadOnlyCollection constructor throw
            /// ArgumentNullException.
            /// </summary>
            public readonly System.Collections.Generic.IList<BoardReferenceType> Boards;
            public readonly ExampleProjectType Project;
            public readonly ExampleAttributesType Attributes;

            /// <summary>
            /// These five strings map one-to-one to attributes of the element. Archive and Version
            /// are null when their attribute was absent, and GenerateXml then leaves them out.
            /// </summary>
            public readonly string Name;
            public readonly string Folder;
            public readonly string Archive;
            public readonly string Doc;
            public readonly string Version;

            public ExampleType(string description, System.Collections.Generic.IList<BoardReferenceType> boards, ExampleProjectType project, ExampleAttributesType attributes, string name, string folder, string archive, string doc, string version)
            {
                this.Description = description;
                this.Boards = new System.Collections.ObjectModel.ReadOnlyCollection<BoardReferenceType>(boards);
                this.Project = project;
                this.Attributes = attributes;

                this.Name = name;
                this.Folder = folder;
                this.Archive = archive;
                this.Doc = doc;
                this.Version = version;
            }

            /// <summary>
            /// The switch in Parse matches these names case-sensitively, and GenerateXml reuses
            /// them, so renaming one changes both reading and writing.
            /// </summary>
            private const string ELEMENT_NAME_description = "description";
            private const string ELEMENT_NAME_board = "board";
            private const string ELEMENT_NAME_project = "project";
            private const string ELEMENT_NAME_attributes = "attributes";

            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_folder = "folder";
            private const string ATTRIBUTE_archive = "archive";
            private const string ATTRIBUTE_doc = "doc";
            private const string ATTRIBUTE_version = "version";

            /// <summary>
            /// Builds an ExampleType in one pass over the element's children. Text, comment and
            /// whitespace nodes fail the XmlElement cast and are skipped, and child names outside
            /// the four known ones are ignored. A repeated description, project or attributes child
            /// overwrites the earlier one, so the last wins. Every board child is appended in
            /// document order. A missing description, project or attributes child leaves that field
            /// null.
            /// </summary>
            internal static ExampleType Parse(System.Xml.XmlElement element)
            {
                string description = null;
                System.Collections.Generic.List<BoardReferenceType> boards = new System.Collections.Generic.List<BoardReferenceType>();
                ExampleProjectType project = null;
                ExampleAttributesType attributes = null;
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement childElement = node as System.Xml.XmlElement;
                    if (childElement != null)
                    {
                        switch (childElement.Name)
                        {
                            case ELEMENT_NAME_description:
                                description = childElement.InnerText;
                                break;
                            case ELEMENT_NAME_board:
                                boards.Add(BoardReferenceType.Parse(childElement));
                                break;
                            case ELEMENT_NAME_project:
                                project = ExampleProjectType.Parse(childElement);
                                break;
                            case ELEMENT_NAME_attributes:
                                attributes = ExampleAttributesType.Parse(childElement);
                                break;
                        }
                    }
                }
                // Name, folder and doc are required. If one is missing, the attribute indexer
                // returns null, reading Value throws NullReferenceException, and the exception
                // leaves Parse.
                string name = element.Attributes[ATTRIBUTE_name].Value;
                string folder = element.Attributes[ATTRIBUTE_folder].Value;
                // HasAttribute guards the optional attributes, so an absent archive yields null.
                // An archive attribute with an empty value yields an empty string, and GenerateXml
                // writes that back.
                string archive = element.HasAttribute(ATTRIBUTE_archive) ? (element.Attributes[ATTRIBUTE_archive].Value) : (null);
                string doc = element.Attributes[ATTRIBUTE_doc].Value;
                string version = element.HasAttribute(ATTRIBUTE_version) ? (element.Attributes[ATTRIBUTE_version].Value) : (null);
                return new ExampleType(description, boards, project, attributes, name, folder, archive, doc, version);
            }

            /// <summary>
            /// Writes the element under the name the caller passes, while the children are always
            /// named description, board, project and attributes. All attributes go out before any
            /// child element, because XmlWriter rejects an attribute once element content has
            /// started. Project and Attributes are written without a null check, so this method
            /// expects both to be set.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_name, this.Name);
                writer.WriteAttributeString(ATTRIBUTE_folder, this.Folder);
                if (this.Archive != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_archive, this.Archive);
                }
                writer.WriteAttributeString(ATTRIBUTE_doc, this.Doc);
                if (this.Version != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_version, this.Version);
                }
                // On output the children always come in the order description, boards, project,
                // attributes, whatever order the parsed input used.
                writer.WriteElementString(ELEMENT_NAME_description, this.Description);
                foreach (BoardReferenceType item in this.Boards)
                {
                    item.GenerateXml(ELEMENT_NAME_board, writer);
                }
                this.Project.GenerateXml(ELEMENT_NAME_project, writer);
                this.Attributes.GenerateXml(ELEMENT_NAME_attributes, writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Holds the list of ExampleType entries in document order, behind a read-only wrapper.
        /// </summary>
        public class ExamplesType
        {
            public readonly System.Collections.Generic.IList<ExampleType> Examples;

            public ExamplesType(System.Collections.Generic.IList<ExampleType> examples)
            {
                this.Examples = new System.Collections.ObjectModel.ReadOnlyCollection<ExampleType>(examples);
            }

            private const string ELEMENT_NAME_example = "example";

            /// <summary>
            /// Parses every child element as an example whatever its name, and skips non-element
            /// nodes. An element with no child elements yields an empty list, not null.
            /// </summary>
            internal static ExamplesType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<ExampleType> examples = new System.Collections.Generic.List<ExampleType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement childElement = node as System.Xml.XmlElement;
                    if (childElement != null)
                    {
                        examples.Add(ExampleType.Parse(childElement));
                    }
                }
                return new ExamplesType(examples);
            }

            /// <summary>
            /// Writes each entry under the name example, so a parsed child that had another name
            /// comes back renamed. An empty list produces the container element with no children.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (ExampleType item in this.Examples)
                {
                    item.GenerateXml(ELEMENT_NAME_example, writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Keeps each keyword as a plain string rather than in a wrapper type.
        /// </summary>
        public class KeywordsType
        {
            public readonly System.Collections.Generic.IList<string> Keywords;

            public KeywordsType(System.Collections.Generic.IList<string> keywords)
            {
                this.Keywords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(keywords);
            }

            private const string ELEMENT_NAME_keyword = "keyword";

            /// <summary>
            /// Takes the InnerText of every child element whatever its name, so any markup nested
            /// inside a keyword collapses to its concatenated text. Non-element nodes directly
            /// under the container are ignored.
            /// </summary>
            internal static KeywordsType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<string> keywords = new System.Collections.Generic.List<string>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement childElement = node as System.Xml.XmlElement;
                    if (childElement != null)
                    {
                        keywords.Add(childElement.InnerText);
                    }
                }
                return new KeywordsType(keywords);
            }

            /// <summary>
            /// Writes each string as a keyword element. XmlWriter escapes characters such as &lt;
            /// and &amp; in the text.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (string item in this.Keywords)
                {
                    writer.WriteElementString(ELEMENT_NAME_keyword, item);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// DebuggerDisplay makes the debugger show only the Name field when an instance is
        /// inspected.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("{Name}")]
        public class FileType
        {
            /// <summary>
            /// Every field except Category and Name is optional and null when its attribute was
            /// absent. Attr is a nullable enum, so an absent attribute can be told apart from every
            /// enum value.
            /// </summary>
            public readonly string Condition;
            public readonly FileCategoryType Category;
            public readonly FileAttributeType? Attr;
            public readonly string Select;
            public readonly string Name;
            public readonly string Copy;
            public readonly ComponentVersionType Version;
            public readonly string Source;

            public FileType(string condition, FileCategoryType category, FileAttributeType? attr, string select, string name, string copy, ComponentVersionType version, string source)
            {
                this.Condition = condition;
                this.Category = category;
                this.Attr = attr;
                this.Select = select;
                this.Name = name;
                this.Copy = copy;
                this.Version = version;
                this.Source = source;
            }

            private const string ATTRIBUTE_condition = "condition";
            private const string ATTRIBUTE_category = "category";
            private const string ATTRIBUTE_attr = "attr";
            private const string ATTRIBUTE_select = "select";
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_copy = "copy";
            private const string ATTRIBUTE_version = "version";
            private const string ATTRIBUTE_src = "src";

            /// <summary>
            /// Reads only attributes; the element's child nodes are never examined. Category and
            /// name are required and throw NullReferenceException when missing. The XML attribute
            /// src maps to the Source field. The category and attr strings go through the ObnoVik
            /// converter helpers, so how odd values are handled depends on those helpers.
            /// </summary>
            internal static FileType Parse(System.Xml.XmlElement element)
            {
                string condition = element.HasAttribute(ATTRIBUTE_condition) ? (element.Attributes[ATTRIBUTE_condition].Value) : (null);
                FileCategoryType category = ConvertStringToFileCategoryType(element.Attributes[ATTRIBUTE_category].Value);
                FileAttributeType? attr = element.HasAttribute(ATTRIBUTE_attr) ? (ConvertStringToFileAttributeType(element.Attributes[ATTRIBUTE_attr].Value)) : null;
                string select = element.HasAttribute(ATTRIBUTE_select) ? (element.Attributes[ATTRIBUTE_select].Value) : (null);
                string name = element.Attributes[ATTRIBUTE_name].Value;
                string copy = element.HasAttribute(ATTRIBUTE_copy) ? (element.Attributes[ATTRIBUTE_copy].Value) : (null);
                // A version attribute that is present, even with an empty value, creates a
                // ComponentVersionType; only its absence gives null.
                ComponentVersionType version = element.HasAttribute(ATTRIBUTE_version) ? (new ComponentVersionType(element.Attributes[ATTRIBUTE_version].Value)) : (null);
                string source = element.HasAttribute(ATTRIBUTE_src) ? (element.Attributes[ATTRIBUTE_src].Value) : (null);
                return new FileType(condition, category, attr, select, name, copy, version, source);
            }

            /// <summary>
            /// Writes the optional attributes only when they are non-null, in the same order as the
            /// constants, and writes no child content, so XmlWriter closes the result as an empty
            /// element. Enum fields are turned back into text with ConvertFileCategoryTypeToString
            /// and ConvertFileAttributeTypeToString.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (this.Condition != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_condition, this.Condition);
                }
                writer.WriteAttributeString(ATTRIBUTE_category, ConvertFileCategoryTypeToString(this.Category));
                // Attr is checked against null before its Value is read, because reading Value on
                // an empty nullable throws InvalidOperationException.
                if (this.Attr != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_attr, ConvertFileAttributeTypeToString(this.Attr.Value));
                }
                if (this.Select != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_select, this.Select);
                }
                writer.WriteAttributeString(ATTRIBUTE_name, this.Name);
                if (this.Copy != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_copy, this.Copy);
                }
                if (this.Version != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_version, this.Version.Value);
                }
                if (this.Source != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_src, this.Source);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// A package reference made of vendor, name and a version condition, all three taken from
        /// required attributes.
        /// </summary>
        public class PackageType
        {
            public readonly string Vendor;
            public readonly string Name;
            public readonly ConditionVersionType Version;

            public PackageType(string vendor, string name, ConditionVersionType version)
            {
                this.Vendor = vendor;
                this.Name = name;
                this.Version = version;
            }

            private const string ATTRIBUTE_vendor = "vendor";
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_version = "version";

            /// <summary>
            /// Reads all three attributes without HasAttribute checks, so a missing one throws
            /// NullReferenceException. The version string is wrapped in a ConditionVersionType
            /// rather than kept as text.
            /// </summary>
            internal static PackageType Parse(System.Xml.XmlElement element)
            {
                string vendor = element.Attributes[ATTRIBUTE_vendor].Value;
                string name = element.Attributes[ATTRIBUTE_name].Value;
                ConditionVersionType version = new ConditionVersionType(element.Attributes[ATTRIBUTE_version].Value);
                return new PackageType(vendor, name, version);
            }

            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_vendor, this.Vendor);
                writer.WriteAttributeString(ATTRIBUTE_name, this.Name);
                writer.WriteAttributeString(ATTRIBUTE_version, this.Version.Value);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Holds PackageType entries in document order behind a read-only wrapper.
        /// </summary>
        public class PackagesType
        {
            public readonly System.Collections.Generic.IList<PackageType> Packs;

            public PackagesType(System.Collections.Generic.IList<PackageType> packs)
            {
                this.Packs = new System.Collections.ObjectModel.ReadOnlyCollection<PackageType>(packs);
            }

            private const string ELEMENT_NAME_pack = "pack";

            /// <summary>
            /// Parses any child element as a package whatever its name. An empty packages element
            /// gives an empty list.
            /// </summary>
            internal static PackagesType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<PackageType> packs = new System.Collections.Generic.List<PackageType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement childElement = node as System.Xml.XmlElement;
                    if (childElement != null)
                    {
                        packs.Add(PackageType.Parse(childElement));
                    }
                }
                return new PackagesType(packs);
            }

            /// <summary>
            /// Writes each entry as a pack element, so child names from the input are not
            /// preserved.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (PackageType item in this.Packs)
                {
                    item.GenerateXml(ELEMENT_NAME_pack, writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Name and version of a language, both kept as plain strings and both required on input.
        /// </summary>
        public class LanguageType
        {
            public readonly string Name;
            public readonly string Version;

            public LanguageType(string name, string version)
            {
                this.Name = name;
                this.Version = version;
            }

            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_version = "version";

            /// <summary>
            /// Both attributes are read directly, so a missing name or version throws
            /// NullReferenceException.
            /// </summary>
            internal static LanguageType Parse(System.Xml.XmlElement element)
            {
                string name = element.Attributes[ATTRIBUTE_name].Value;
                string version = element.Attributes[ATTRIBUTE_version].Value;
                return new LanguageType(name, version);
            }

            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_name, this.Name);
                writer.WriteAttributeString(ATTRIBUTE_version, this.Version);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Holds LanguageType entries in document order; Parse takes every child element and
        /// GenerateXml names each one language.
        /// </summary>
        public class LanguagesType
        {
            public readonly System.Collections.Generic.IList<LanguageType> Languages;

            public LanguagesType(System.Collections.Generic.IList<LanguageType> languages)
            {
                this.Languages = new System.Collections.ObjectModel.ReadOnlyCollection<LanguageType>(languages);
            }

            private const string ELEMENT_NAME_language = "language";

            internal static LanguagesType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<LanguageType> languages = new System.Collections.Generic.List<LanguageType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement childElement = node as System.Xml.XmlElement;
                    if (childElement != null)
                    {
                        languages.Add(LanguageType.Parse(childElement));
                    }
                }
                return new LanguagesType(languages);
            }

            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (LanguageType item in this.Languages)
                {
                    item.GenerateXml(ELEMENT_NAME_language, writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The compiler name is an enum read through ConvertStringToCompilerEnumType and written
        /// through ConvertCompilerEnumTypeToString. The version is a ConditionVersionType, like the
        /// one in PackageType.
        /// </summary>
        public class CompilerType
        {
            public readonly CompilerEnumType Name;
            public readonly ConditionVersionType Version;

            public CompilerType(CompilerEnumType name, ConditionVersionType version)
            {
                this.Name = name;
                this.Version = version;
            }

            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_version = "version";

            internal static CompilerType Parse(System.Xml.XmlElement element)
            {
                CompilerEnumType name = ConvertStringToCompilerEnumType(element.Attributes[ATTRIBUTE_name].Value);
                ConditionVersionType version = new ConditionVersionType(element.Attributes[ATTRIBUTE_version].Value);
                return new CompilerType(name, version);
            }

            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_name, ConvertCompilerEnumTypeToString(this.Name));
                writer.WriteAttributeString(ATTRIBUTE_version, this.Version.Value);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Holds CompilerType entries in document order; Parse takes every child element and
        /// GenerateXml names each one compiler.
        /// </summary>
        public class CompilersType
        {
            public readonly System.Collections.Generic.IList<CompilerType> Compilers;

            public CompilersType(System.Collections.Generic.IList<CompilerType> compilers)
            {
                this.Compilers = new System.Collections.ObjectModel.ReadOnlyCollection<CompilerType>(compilers);
            }

            private const string ELEMENT_NAME_compiler = "compiler";

            internal static CompilersType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<CompilerType> compilers = new System.Collections.Generic.List<CompilerType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement childElement = node as System.Xml.XmlElement;
                    if (childElement != null)
                    {
                        compilers.Add(CompilerType.Parse(childElement));
                    }
                }
                return new CompilersType(compilers);
            }

            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (CompilerType item in this.Compilers)
                {
                    item.GenerateXml(ELEMENT_NAME_compiler, writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Groups three optional sections, so any of Packages, Languages or Compilers may be null.
        /// </summary>
        public class RequirementsType
        {
            public readonly PackagesType Packages;
            public readonly LanguagesType Languages;
            public readonly CompilersType Compilers;

            public RequirementsType(PackagesType packages, LanguagesType languages, CompilersType compilers)
            {
                this.Packages = packages;
                this.Languages = languages;
                this.Compilers = compilers;
            }

            private const string ELEMENT_NAME_packages = "packages";
            private const string ELEMENT_NAME_languages = "languages";
            private const string ELEMENT_NAME_compilers = "compilers";

            /// <summary>
            /// Finds sections by element name, so their order in the input does not matter. A
            /// repeated section replaces the earlier one, and unknown names are ignored. A missing
            /// section stays null rather than becoming an empty container.
            /// </summary>
            internal static RequirementsType Parse(System.Xml.XmlElement element)
            {
                PackagesType packages = null;
                LanguagesType languages = null;
                CompilersType compilers = null;
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement childElement = node as System.Xml.XmlElement;
                    if (childElement != null)
                    {
                        switch (childElement.Name)
                        {
                            case ELEMENT_NAME_packages:
                                packages = PackagesType.Parse(childElement);
                                break;
                            case ELEMENT_NAME_languages:
                                languages = LanguagesType.Parse(childElement);
                                break;
                            case ELEMENT_NAME_compilers:
                                compilers = CompilersType.Parse(childElement);
                                break;
                        }
                    }
                }
                return new RequirementsType(packages, languages, compilers);
            }

            /// <summary>
            /// Writes the sections in the fixed order packages, languages, compilers and leaves out
            /// null ones, so absent sections stay absent after a round trip. For example, input
            /// with only a compilers child writes back an element that holds just compilers.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (this.Packages != null)
                {
                    this.Packages.GenerateXml(ELEMENT_NAME_packages, writer);
                }
                if (this.Languages != null)
                {
                    this.Languages.GenerateXml(ELEMENT_NAME_languages, writer);
                }
                if (this.Compilers != null)
                {
                    this.Compilers.GenerateXml(ELEMENT_NAME_compilers, writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Target settings: optional string attributes Bvendor, Bname, Bversion, Dvendor, Dname and
        /// Pname, three optional enum attributes, and at most one OptionsType child held in Output.
        /// </summary>
        public class TargetType
        {
            public readonly OptionsType Output;
            public readonly string Bvendor;
            public readonly string Bname;
            public readonly string Bversion;
            public readonly string Dvendor;
            public readonly string Dname;
            public readonly string Pname;
            public readonly DfpuEnum? Dfpu;
            public readonly DendianEnum? Dendian;
            public readonly DmpuEnum? Dmpu;

            public TargetType(OptionsType output, string bvendor, string bname, string bversion, string dvendor, string dname, string pname, DfpuEnum? dfpu, DendianEnum? dendian, DmpuEnum? dmpu)
            {
                this.Output = output;
                this.Bvendor = bvendor;
                this.Bname = bname;
                this.Bversion = bversion;
                this.Dvendor = dvendor;
                this.Dname = dname;
                this.Pname = pname;
                this.Dfpu = dfpu;
                this.Dendian = dendian;
                this.Dmpu = dmpu;
            }

            private const string ATTRIBUTE_Bvendor = "Bvendor";
            private const string ATTRIBUTE_Bname = "Bname";
            private const string ATTRIBUTE_Bversion = "Bversion";
            private const string ATTRIBUTE_Dvendor = "Dvendor";
            private const string ATTRIBUTE_Dname = "Dname";
            private const string ATTRIBUTE_Pname = "Pname";
            private const string ATTRIBUTE_Dfpu = "Dfpu";
            private const string ATTRIBUTE_Dendian = "Dendian";
            private const string ATTRIBUTE_Dmpu = "Dmpu";

            /// <summary>
            /// Every child element goes through OptionsType.Parse and overwrites output, so only
            /// the last child element is kept. OptionsType.Parse returns null for names it does not
            /// know, so a last child with an unknown name leaves Output null even when an earlier
            /// child was recognised. For example, children memory then stack give an Output with
            /// only Stack set.
            /// </summary>
            internal static TargetType Parse(System.Xml.XmlElement element)
            {
                OptionsType output = null;
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement childElement = node as System.Xml.XmlElement;
                    if (childElement != null)
                    {
                        output = OptionsType.Parse(childElement);
                    }
                }
                // All nine attributes are optional and each absent one gives null. The three enum
                // attributes go through their converters only when present.
                string bvendor = element.HasAttribute(ATTRIBUTE_Bvendor) ? (element.Attributes[ATTRIBUTE_Bvendor].Value) : (null);
                string bname = element.HasAttribute(ATTRIBUTE_Bname) ? (element.Attributes[ATTRIBUTE_Bname].Value) : (null);
                string bversion = element.HasAttribute(ATTRIBUTE_Bversion) ? (element.Attributes[ATTRIBUTE_Bversion].Value) : (null);
                string dvendor = element.HasAttribute(ATTRIBUTE_Dvendor) ? (element.Attributes[ATTRIBUTE_Dvendor].Value) : (null);
                string dname = element.HasAttribute(ATTRIBUTE_Dname) ? (element.Attributes[ATTRIBUTE_Dname].Value) : (null);
                string pname = element.HasAttribute(ATTRIBUTE_Pname) ? (element.Attributes[ATTRIBUTE_Pname].Value) : (null);
                DfpuEnum? dfpu = element.HasAttribute(ATTRIBUTE_Dfpu) ? (ConvertStringToDfpuEnum(element.Attributes[ATTRIBUTE_Dfpu].Value)) : null;
                DendianEnum? dendian = element.HasAttribute(ATTRIBUTE_Dendian) ? (ConvertStringToDendianEnum(element.Attributes[ATTRIBUTE_Dendian].Value)) : null;
                DmpuEnum? dmpu = element.HasAttribute(ATTRIBUTE_Dmpu) ? (ConvertStringToDmpuEnum(element.Attributes[ATTRIBUTE_Dmpu].Value)) : null;
                return new TargetType(output, bvendor, bname, bversion, dvendor, dname, pname, dfpu, dendian, dmpu);
            }

            /// <summary>
            /// Writes the attributes before Output, because XmlWriter accepts no attribute after
            /// element content. Each attribute is skipped when null, so Parse and GenerateXml
            /// handle the same set of attributes.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (this.Bvendor != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Bvendor, this.Bvendor);
                }
                if (this.Bname != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Bname, this.Bname);
                }
                if (this.Bversion != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Bversion, this.Bversion);
                }
                if (this.Dvendor != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dvendor, this.Dvendor);
                }
                if (this.Dname != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dname, this.Dname);
                }
                if (this.Pname != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Pname, this.Pname);
                }
                if (this.Dfpu != null)
                {
                    // The cast unwraps the nullable enum. The null check above ensures a value is
                    // present, because casting an empty nullable throws InvalidOperationException.
                    writer.WriteAttributeString(ATTRIBUTE_Dfpu, ConvertDfpuEnumToString((DfpuEnum)this.Dfpu));
                }
                if (this.Dendian != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dendian, ConvertDendianEnumToString((DendianEnum)this.Dendian));
                }
                if (this.Dmpu != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dmpu, ConvertDmpuEnumToString((DmpuEnum)this.Dmpu));
                }
                // Output writes its own element name, chosen by which alternative it holds, so no
                // name is passed here.
                if (this.Output != null)
                {
                    this.Output.GenerateXml(writer);
                }
                writer.WriteEndElement();
            }
            
            /// <summary>
            /// Holds at most one of six alternatives: output, memory, algorithm, stack size, heap
            /// size or debug probe. The constructor that builds an instance decides which one is
            /// set, and the other fields stay null.
            /// </summary>
            public class OptionsType
            {
                private const string ELEMENT_NAME_output = "output";
                private const string ELEMENT_NAME_memory = "memory";
                private const string ELEMENT_NAME_stack = "stack";
                private const string ELEMENT_NAME_heap = "heap";
                private const string ELEMENT_NAME_algorithm = "algorithm";
                private const string ELEMENT_NAME_debugProbe = "debugProbe";

                public readonly OutputType Output;
                public readonly MemoryType Memory;
                /// <summary>
                /// Stack and Heap are nullable so that a field the chosen constructor did not set
                /// reads as absent rather than as zero.
                /// </summary>
                public readonly uint? Stack = null;
                public readonly uint? Heap = null;
                public readonly AlgorithmType Algorithm;
                public readonly DebugProbeType DebugProbe;

                public OptionsType(OutputType output)
                {
                    this.Output = output;
                }

                public OptionsType(MemoryType memory)
                {
                    this.Memory = memory;
                }

                public OptionsType(AlgorithmType algorithm)
                {
                    this.Algorithm = algorithm;
                }

                /// <summary>
                /// The flag picks the field that receives the value: true sets Stack and false sets
                /// Heap. For example, (512, false) gives Heap = 512 and leaves Stack null.
                /// </summary>
                public OptionsType(uint stackOrHeap, bool isStack)
                {
                    if (isStack)
                    {
                        this.Stack = stackOrHeap;
                    }
                    else
                    {
                        this.Heap = stackOrHeap;
                    }
                }

                public OptionsType(DebugProbeType debugProbe)
                {
                    this.DebugProbe = debugProbe;
                }

                /// <summary>
                /// Dispatches on the element's own name, not on its children. The stack and heap
                /// elements carry their number as inner text, which goes through ParseUInt; the
                /// other names delegate to the matching type's Parse. Any other name returns null
                /// instead of throwing, and callers must handle that.
                /// </summary>
                internal static OptionsType Parse(System.Xml.XmlElement element)
                {
                    switch (element.Name)
                    {
                        case ELEMENT_NAME_output:
                            return new OptionsType(OutputType.Parse(element));
                        case ELEMENT_NAME_memory:
                            return new OptionsType(MemoryType.Parse(element));
                        case ELEMENT_NAME_algorithm:
                            return new OptionsType(AlgorithmType.Parse(element));
                        case ELEMENT_NAME_stack:
                            return new OptionsType(ParseUInt(element.InnerText), true);
                        case ELEMENT_NAME_heap:
                            return new OptionsType(ParseUInt(element.InnerText), false);
                        case ELEMENT_NAME_debugProbe:
                            return new OptionsType(DebugProbeType.Parse(element));
                        default:
                            return null;
                    }
                }

                /// <summary>
                /// Writes only the first non-null alternative, in the order output, memory,
                /// algorithm, stack, heap, debugProbe. The constructors set at most one field, so
                /// that is the value held, and if none is set nothing is written. For example, an
                /// instance built as (1024, true) writes a stack element with the text 1024.
                /// </summary>
                public void GenerateXml(System.Xml.XmlWriter writer)
                {
                    if (this.Output != null)
                    {
                        this.Output.GenerateXml(ELEMENT_NAME_output, writer);
                    }
                    else if (this.Memory != null)
                    {
                        this.Memory.GenerateXml(ELEMENT_NAME_memory, writer);
                    }
                    else if (this.Algorithm != null)
                    {
                        this.Algorithm.GenerateXml(ELEMENT_NAME_algorithm, writer);
                    }
                    else if (this.Stack != null)
                    {
                        // The number is written as decimal text through ToString.
                        writer.WriteElementString(ELEMENT_NAME_stack, this.Stack.Value.ToString());
                    }
                    else if (this.Heap != null)
                    {
                        writer.WriteElementString(ELEMENT_NAME_heap, this.Heap.Value.ToString());
                    }
                    else if (this.DebugProbe != null)
                    {
                        this.DebugProbe.GenerateXml(ELEMENT_NAME_debugProbe, writer);
                    }
                }
            }
        }

        /// <summary>
        /// Debug probe settings: name, protocol and CoreClock are required, and TpiuClock is
        /// optional and nullable.
        /// </summary>
        public class DebugProbeType
        {
            public readonly string Name;
            public readonly string Protocol;
            public readonly uint CoreClock;
            public readonly uint? TpiuClock;

            public DebugProbeType(string name, string protocol, uint coreClock, uint? tpiuClock)
            {
                this.Name = name;
                this.Protocol = protocol;
                this.CoreClock = coreClock;
                this.TpiuClock = tpiuClock;
            }

            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_protocol = "protocol";
            private const string ATTRIBUTE_coreClock = "coreClock";
            private const string ATTRIBUTE_tpiuClock = "tpiuClock";

            /// <summary>
            /// CoreClock is a plain uint, so a missing coreClock attribute throws instead of
            /// becoming null. The tpiuClock attribute is parsed only when present.
            /// </summary>
            internal static DebugProbeType Parse(System.Xml.XmlElement element)
            {
                string name = element.Attributes[ATTRIBUTE_name].Value;
                string protocol = element.Attributes[ATTRIBUTE_protocol].Value;
                uint coreClock = ParseUInt(element.Attributes[ATTRIBUTE_coreClock].Value);
                uint? tpiuClock = element.HasAttribute(ATTRIBUTE_tpiuClock) ? (ParseUInt(element.Attributes[ATTRIBUTE_tpiuClock].Value)) : null;
                return new DebugProbeType(name, protocol, coreClock, tpiuClock);
            }

            /// <summary>
            /// Always writes coreClock, and writes tpiuClock only when it has a value; both numbers
            /// go out as decimal text through ToString.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_name, this.Name);
                writer.WriteAttributeString(ATTRIBUTE_protocol, this.Protocol);
                writer.WriteAttributeString(ATTRIBUTE_coreClock, this.CoreClock.ToString());
                if (this.TpiuClock != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_tpiuClock, this.TpiuClock.Value.ToString());
                }
                writer.WriteEndElement();
            }
        }

        public partial class OutputType
        {
            /// <summary>
            /// Name, output kind and debug flag, all three read from required attributes.
            /// </summary>
            public readonly string Name;
            public readonly CompilerOutputType Type;
            public readonly bool Debug;

            public OutputType(string name, CompilerOutputType type, bool debug)
            {
                this.Name = name;
                this.Type = type;
                this.Debug = debug;
            }

            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_type = "type";
            private const string ATTRIBUTE_debug = "debug";

            /// <summary>
            /// The type string goes through ConvertStringToCompilerOutputType. The debug attribute
            /// goes through bool.Parse, which accepts true or false in any letter case with
            /// surrounding whitespace but throws FormatException for values such as 1 or yes.
            /// </summary>
            internal static OutputType Parse(System.Xml.XmlElement element)
            {
                string name = element.Attributes[ATTRIBUTE_name].Value;
                CompilerOutputType type = ConvertStringToCompilerOutputType(element.Attributes[ATTRIBUTE_type].Value);
                bool debug = bool.Parse(element.Attributes[ATTRIBUTE_debug].Value);
                return new OutputType(name, type, debug);
            }
        }
    }
}
