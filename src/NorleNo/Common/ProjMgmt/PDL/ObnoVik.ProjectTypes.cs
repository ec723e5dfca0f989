/*
 * Nested types of ObnoVik turn elements of a project description XML document into immutable
 * objects, and write those objects back out as XML. Most types pair an internal static
 * Parse(XmlElement), which reads required attributes directly and turns missing optional ones into
 * null, with GenerateXml(elementName, writer), which opens an element under a name the caller
 * chooses and writes optional attributes only when they hold a value. The containers nest:
 * CreateType parses each child as a ProjectType, which dispatches its target, options and files
 * children to their own Parse methods. GroupType and ProjectFilesType recurse through FileOrGroup,
 * and generation walks the same tree, with each parent opening and closing its own element around
 * its children. Parsed lists are exposed through ReadOnlyCollection wrappers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using NorleNo.Common.ProjMgmt;

namespace NorleNo.Common.ProjMgmt.PDL
{
    public partial class ObnoVik
    {
        #region OutputType Definition
        public partial class OutputType
        {
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                // The element name comes from the caller, so one type can be written under
                // different element names depending on where it sits in the document.
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString("name", Name);
                // Type and Debug are written on every call with no null or presence check, unlike
                // the optional attributes of the other types below.
                writer.WriteAttributeString(ATTRIBUTE_type, ConvertCompilerOutputTypeToString(Type));
                writer.WriteAttributeString(ATTRIBUTE_debug, Debug.ToString());
                writer.WriteEndElement();
            }
        }

        #endregion

        #region TargetMemoryType Definition
        /// <summary>
        /// One memory entry of a target: an optional id, a required name, optional numeric start
        /// and size, optional access, and four optional flags. Instances are built once and never
        /// changed.
        /// </summary>
        public class TargetMemoryType
        {
            /// <summary>
            /// These names are used both when reading in Parse and when writing in GenerateXml, so
            /// renaming one changes the accepted input and the output together.
            /// </summary>
            private const string ATTRIBUTE_id      = "id";
            private const string ATTRIBUTE_name    = "name";
            private const string ATTRIBUTE_start   = "start";
            private const string ATTRIBUTE_size    = "size";
            private const string ATTRIBUTE_remove  = "remove";
            private const string ATTRIBUTE_startup = "startup";
            private const string ATTRIBUTE_init    = "init";
            private const string ATTRIBUTE_access  = "access";
            private const string ATTRIBUTE_default = "default";


            /// <summary>
            /// The nullable fields record whether each flag attribute was present at all.
            /// GenerateXml uses that to omit absent flags, while the bool properties below collapse
            /// "absent" and "false" into false.
            /// </summary>
            public readonly bool? _Remove;
            public readonly bool? _Startup;
            public readonly bool? _Init;
            public readonly bool? _Default;

            public readonly string ID;
            public readonly string Name;
            /// <summary>
            /// Start and Size stay null when the attribute is missing, so zero and "not given"
            /// remain distinguishable.
            /// </summary>
            public readonly uint? Start;
            public readonly uint? Size;
            public readonly AccessType Access;

            public bool Remove
            {
                // Returns false both for a missing attribute and for an explicit "false"; callers
                // that must tell these apart read _Remove instead.
                get { return _Remove.HasValue ? _Remove.Value : false; }
            }

            public bool Startup
            {
                get { return _Startup.HasValue ? _Startup.Value : false; }
            }

            public bool Init
            {
                get { return _Init.HasValue ? _Init.Value : false; }
            }

            public bool Default
            {
                get { return _Default.HasValue ? _Default.Value : false; }
            }

            /// <summary>
            /// Stores every argument as given, with no validation. A null name is accepted here and
            /// is only passed on when GenerateXml writes it.
            /// </summary>
            public TargetMemoryType(string id, string name, uint? start, uint? size, bool? remove, bool? startup,
                                    bool? init, AccessType access, bool? def)
            {
                ID = id;
                Name = name;
                Start = start;
                Size = size;
                _Remove = remove;
                _Startup = startup;
                _Init = init;
                Access = access;
                _Default = def;
            }

            /// <summary>
            /// The name attribute is required: when it is missing, Attributes["name"] yields null
            /// and reading .Value throws NullReferenceException. Every other attribute is optional
            /// and becomes null.
            /// </summary>
            internal static TargetMemoryType Parse(XmlElement element)
            {
                // A missing id stays null, and GenerateXml then leaves the id attribute out
                // instead of writing an empty one.
                string id	          = (element.HasAttribute(ATTRIBUTE_id) ? element.Attributes[ATTRIBUTE_id].Value
                                                                        : null);
                // Uses the literal "name", which is the same string as ATTRIBUTE_name.
                string name            = element.Attributes["name"].Value;
                uint? start            = (element.HasAttribute(ATTRIBUTE_start) ? ParseUInt(element.Attributes[ATTRIBUTE_start].Value)
                                                                        : null);
                uint? size             = (element.HasAttribute(ATTRIBUTE_size) ? ParseUInt(element.Attributes[ATTRIBUTE_size].Value) 
                                                                        : null);
                // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                // whitespace allowed. A value such as "1" or "yes" throws FormatException, so one
                // bad flag fails the whole parse.
                bool? remove           = (element.HasAttribute(ATTRIBUTE_remove) ? bool.Parse(element.Attributes[ATTRIBUTE_remove].Value) 
                                                                        : null);
                bool? startup          = (element.HasAttribute(ATTRIBUTE_startup) ? bool.Parse(element.Attributes[ATTRIBUTE_startup].Value) 
                                                                        : null);
                bool? init             = (element.HasAttribute(ATTRIBUTE_init) ? bool.Parse(element.Attributes[ATTRIBUTE_init].Value) 
                                                                        : null);
                // The raw attribute text is handed to AccessType unchanged, and GenerateXml later
                // writes back its Value.
                AccessType access      = (element.HasAttribute(ATTRIBUTE_access) ? new AccessType(element.Attributes[ATTRIBUTE_access].Value)
                                                                        : null);
                bool? def              = (element.HasAttribute(ATTRIBUTE_default) ? bool.Parse(element.Attributes[ATTRIBUTE_default].Value) 
                                                                        : null);

                // Arguments are passed in constructor order. Note that def goes last, after
                // access, so the order here differs from the order of the assignments in the
                // constructor.
                return new TargetMemoryType(id, name, start, size, remove, startup, init, access, def);
            }

            /// <summary>
            /// Writes attributes in a fixed order: id, name, start, size, remove, startup, init,
            /// access, default. Each optional one appears only when set, so an entry parsed with
            /// only a name is written back with only a name.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (ID != null) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_id, ID);
                }
                writer.WriteAttributeString("name", Name);
                if (Start.HasValue) 
				{
                    // uint.ToString writes plain decimal digits, so a start of 4096 is written as
                    // "4096", whatever spelling the source document used.
                    writer.WriteAttributeString(ATTRIBUTE_start, Start.Value.ToString());
                }
                if (Size.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_size, Size.Value.ToString());
                }
                if (_Remove.HasValue) 
				{
                    // bool.ToString yields "True" or "False" with a capital letter. bool.Parse
                    // accepts that, so a parse, write and parse sequence keeps the flag value.
                    writer.WriteAttributeString(ATTRIBUTE_remove, _Remove.Value.ToString());
                }
                if (_Startup.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_startup, _Startup.Value.ToString());
                }
                if (_Init.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_init, _Init.Value.ToString());
                }
                if (Access != null) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_access, Access.Value);
                }
                if (_Default.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_default, _Default.Value.ToString());
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        #region TargetAlgorithmType Definition
        /// <summary>
        /// Describes one algorithm entry of a target: a required name, optional start, size and
        /// remove flag, and an optional RAM start and size. It is read and written the same way as
        /// TargetMemoryType.
        /// </summary>
        public class TargetAlgorithmType
        {
            private const string ATTRIBUTE_name      = "name";
            private const string ATTRIBUTE_start     = "start";
            private const string ATTRIBUTE_size      = "size";
            private const string ATTRIBUTE_remove    = "remove";
            /// <summary>
            /// The capital letters in "RAMstart" and "RAMsize" matter, because attribute lookup in
            /// System.Xml is case-sensitive.
            /// </summary>
            private const string ATTRIBUTE_RAMstart  = "RAMstart";
            private const string ATTRIBUTE_RAMsize   = "RAMsize";

            public readonly bool? _Remove;

            public readonly string ID;
            public readonly string Name;
            public readonly uint? Start;
            public readonly uint? Size;
            public readonly uint? RAMStart;
            public readonly uint? RAMSize;

            public bool Remove
            {
                // Like TargetMemoryType.Remove, this reports false whether the attribute was
                // absent or explicitly false.
                get { return _Remove.HasValue ? _Remove.Value : false; }
            }
      
            public TargetAlgorithmType(string name, uint? start, uint? size, bool? remove, uint? ramStart, uint? ramSize)
            {
                Name = name;
                Start = start;
                Size = size;
                _Remove = remove;
                RAMStart = ramStart;
                RAMSize = ramSize;
            }

            /// <summary>
            /// Only name is required; a missing name throws NullReferenceException. The four
            /// numeric attributes go through ParseUInt and stay null when absent.
            /// </summary>
            internal static TargetAlgorithmType Parse(XmlElement element)
            {
                string name            = element.Attributes["name"].Value;
                uint? start            = (element.HasAttribute(ATTRIBUTE_start) ? ParseUInt(element.Attributes[ATTRIBUTE_start].Value) 
                                                                        : null);
                uint? size             = (element.HasAttribute(ATTRIBUTE_size) ? ParseUInt(element.Attributes[ATTRIBUTE_size].Value) 
                                                                        : null);
                bool? remove           = (element.HasAttribute(ATTRIBUTE_remove) ? bool.Parse(element.Attributes[ATTRIBUTE_remove].Value) 
                                                                        : null);
                uint? ramStart         = (element.HasAttribute(ATTRIBUTE_RAMstart) ? ParseUInt(element.Attributes[ATTRIBUTE_RAMstart].Value) 
                                                                        : null);
                uint? ramSize          = (element.HasAttribute(ATTRIBUTE_RAMsize) ? ParseUInt(element.Attributes[ATTRIBUTE_RAMsize].Value) 
                                                                        : null);

                return new TargetAlgorithmType(name, start, size, remove, ramStart, ramSize);
            }

            /// <summary>
            /// Output order is name, start, size, remove, RAMstart, RAMsize, with each optional
            /// attribute skipped while null.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString("name", Name);
                if (Start.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_start, Start.Value.ToString());
                }
                if (Size.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_size, Size.Value.ToString());
                }
                if (_Remove.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_remove, _Remove.Value.ToString());
                }
                if (RAMStart.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_RAMstart, RAMStart.Value.ToString());
                }
                if (RAMSize.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_RAMsize, RAMSize.Value.ToString());
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        #region ProjectFileType Definition
        /// <summary>
        /// One file entry of a project: a required name and category, and an optional src
        /// attribute.
        /// </summary>
        public class ProjectFileType
        {
            private const string ATTRIBUTE_name     = "name";
            private const string ATTRIBUTE_category = "category";
            private const string ATTRIBUTE_src      = "src";

            public readonly bool? _Remove;
            public readonly string Name;
            public readonly FileCategoryType Category;
            public readonly string Source;

            public ProjectFileType(string name, FileCategoryType category, string src)
            {
                Name = name;
                Category = category;
                Source = src;
            }

            /// <summary>
            /// Both name and category must be present. Category text is mapped to FileCategoryType
            /// by ConvertStringToFileCategoryType before the object is built.
            /// </summary>
            internal static ProjectFileType Parse(XmlElement element)
            {
                string name            = element.Attributes[ATTRIBUTE_name].Value;
                FileCategoryType category          = ConvertStringToFileCategoryType(element.Attributes[ATTRIBUTE_category].Value);
                // A missing src becomes null, which GenerateXml then omits.
                string src             = (element.HasAttribute(ATTRIBUTE_src) ? element.Attributes[ATTRIBUTE_src].Value : null);

                return new ProjectFileType(name, category, src);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_name, Name);
                // Category is written through ConvertFileCategoryTypeToString, the counterpart of
                // the conversion that Parse uses.
                writer.WriteAttributeString(ATTRIBUTE_category, ConvertFileCategoryTypeToString(Category));
                if (Source != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_src, Source);
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        #region GroupType Definition
        /// <summary>
        /// A named container whose entries are files or further groups, in document order. This
        /// allows groups nested to any depth.
        /// </summary>
        public class GroupType
        {
            private const string ATTRIBUTE_name = "name";

            /// <summary>
            /// Entries keep the order of the child elements they were parsed from, and GenerateXml
            /// writes them back in that order.
            /// </summary>
            public readonly IList<FileOrGroup> FilesAndGroups; // This is a heterogeneous list
            public readonly string Name;

            public GroupType(IList<FileOrGroup> filesAndGroups, string name)
            {
                // ReadOnlyCollection wraps the given list without copying it, so later changes to
                // the caller's list show through. Passing null throws ArgumentNullException.
                FilesAndGroups = new ReadOnlyCollection<FileOrGroup>(filesAndGroups);
                Name = name;
            }

            internal static GroupType Parse(XmlElement element)
            {
                List<FileOrGroup> filesOrGroups = new List<FileOrGroup>();
                
                // Every child element is handed to FileOrGroup.Parse regardless of its name. Text,
                // comment and whitespace nodes fail the "as XmlElement" cast and are skipped.
                foreach (XmlNode node1 in element.ChildNodes)
                {
                    XmlElement child1 = node1 as XmlElement;
                    if (child1 != null)
                    {
                        filesOrGroups.Add(FileOrGroup.Parse(child1));
                    }
                }
                // The name is read after the children and is required; a missing name throws
                // NullReferenceException only once the child entries have all been parsed.
                string name   = element.Attributes["name"].Value;
                return new GroupType(filesOrGroups, name);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_name, Name);
                // FileOrGroup.GenerateXml takes no element name, so each entry chooses its own.
                // That differs from the typed children elsewhere in this document, whose names are
                // passed in by the parent.
                foreach (FileOrGroup fileOrGroup in FilesAndGroups)
                {
                    fileOrGroup.GenerateXml(writer);
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        #region ProjectFilesType Definition
        /// <summary>
        /// The top-level list of project files and groups. It is parsed and written like GroupType,
        /// but has no name attribute.
        /// </summary>
        public class ProjectFilesType
        {
            public readonly IList<FileOrGroup> FilesAndGroups; // This is a heterogeneous list

            public ProjectFilesType(IList<FileOrGroup> filesAndGroups)
            {
                FilesAndGroups = new ReadOnlyCollection<FileOrGroup>(filesAndGroups);
            }

            internal static ProjectFilesType Parse(XmlElement element)
            {
                List<FileOrGroup> filesOrGroups = new List<FileOrGroup>();
                
                // As in GroupType.Parse, every child element goes to FileOrGroup.Parse and
                // non-element nodes are ignored.
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement child1 = node as XmlElement;
                    if (child1 != null)
                    {
                        filesOrGroups.Add(FileOrGroup.Parse(child1));
                    }
                }
                return new ProjectFilesType(filesOrGroups);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (FileOrGroup fileOrGroup in FilesAndGroups)
                {
                    fileOrGroup.GenerateXml(writer);
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        #region ComponentSelectType Definition
        /// <summary>
        /// A component selection, described by vendor, bundle, class, group, sub, variant, version,
        /// API version and instance count attributes, plus a list of "file" child elements.
        /// </summary>
        public class ComponentSelectType
        {
            /// <summary>
            /// One file of a component selection: an optional condition and attr, and a required
            /// category, name and version.
            /// </summary>
            public class FileType
            {
                private const string ATTRIBUTE_condition = "condition";
                private const string ATTRIBUTE_category  = "category";
                private const string ATTRIBUTE_attr      = "attr";
                private const string ATTRIBUTE_name      = "name";
                private const string ATTRIBUTE_version   = "version";

                public readonly string Condition;
                public readonly FileCategoryType Category;
                public readonly FileAttributeType? Attr;
                public readonly string Name;
                public readonly ComponentVersionType Version;

                public FileType(string condition, FileCategoryType category, FileAttributeType? attr, string name, ComponentVersionType version)
                {
                    Condition = condition;
                    Category = category;
                    Attr = attr;
                    Name = name;
                    Version = version;
                }

                /// <summary>
                /// Category, name and version are required; a missing one makes Attributes[...]
                /// null, and reading .Value throws NullReferenceException. Condition and attr
                /// become null when absent.
                /// </summary>
                internal static FileType Parse(XmlElement element)
                {
                    string condition      = (element.HasAttribute(ATTRIBUTE_condition) ? element.Attributes[ATTRIBUTE_condition].Value
                                                                        : null);
                    FileCategoryType category       = ConvertStringToFileCategoryType(element.Attributes[ATTRIBUTE_category].Value);
                    // Attr is a nullable enum-like value, so "not given" is kept separate from any
                    // converted value.
                    FileAttributeType? attr       = (element.HasAttribute(ATTRIBUTE_attr) ? ConvertStringToFileAttributeType(element.Attributes[ATTRIBUTE_attr].Value)
                                                                        : null);
                    string name           = element.Attributes["name"].Value;
                    ComponentVersionType version     = new ComponentVersionType(element.Attributes[ATTRIBUTE_version].Value);

                    return new FileType(condition, category, attr, name, version);
                }

                public void GenerateXml(string elementName, XmlWriter writer)
                {
                    writer.WriteStartElement(elementName);
                    if (Condition != null) 
					{
                        writer.WriteAttributeString(ATTRIBUTE_condition, Condition);
                    }
                    writer.WriteAttributeString(ATTRIBUTE_category, ConvertFileCategoryTypeToString(Category));
                    // Comparing a nullable value type with null is the same check as HasValue, so
                    // attr is written only when it was set.
                    if (Attr != null) {
                        writer.WriteAttributeString(ATTRIBUTE_attr, ConvertFileAttributeTypeToString(Attr.Value));
                    }
                    writer.WriteAttributeString("name", Name);
                    // Version is written unconditionally because Parse always creates it.
                    writer.WriteAttributeString(ATTRIBUTE_version, Version.Value);
                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// Only children with exactly this element name become FileType entries.
            /// </summary>
            private const string ELEMENT_NAME_file = "file";

            private const string ATTRIBUTE_Cvendor        = "Cvendor";
            private const string ATTRIBUTE_Cbundle        = "Cbundle";
            private const string ATTRIBUTE_Cclass         = "Cclass";
            private const string ATTRIBUTE_Cgroup         = "Cgroup";
            private const string ATTRIBUTE_Csub           = "Csub";
            private const string ATTRIBUTE_Cvariant       = "Cvariant";
            private const string ATTRIBUTE_Cversion       = "Cversion";
            private const string ATTRIBUTE_Capiversion    = "Capiversion";
            private const string ATTRIBUTE_instances      = "instances";

            public readonly string                     CVendor;      
            public readonly string                     CBundle;               
            public readonly CclassType                 CClass;            
            public readonly CgroupType                 CGroup;            
            public readonly CsubType                   CSub;            
            public readonly CvariantType               CVariant;          
            public readonly ComponentVersionType       CVersion;      
            public readonly ComponentVersionType       CApiVersion;   
            /// <summary>
            /// Instances stays null when the attribute is absent, so zero instances and "not given"
            /// are distinct.
            /// </summary>
            public readonly uint?                      Instances;   
            public readonly IList<FileType>            Files;  
      
            public ComponentSelectType(string cvendor, string cbundle, CclassType cclass, CgroupType cgroup,
                                       CsubType csub, CvariantType cvariant, ComponentVersionType cversion,
                                       ComponentVersionType capiversion, uint? instances,
                                       IList<FileType> files)
            {
                CVendor = cvendor;
                CBundle = cbundle;
                CClass = cclass;
                CGroup = cgroup;
                CSub = csub;
                CVariant = cvariant;
                CVersion = cversion;
                CApiVersion = capiversion;
                Instances = instances;
                // The list from Parse is wrapped without copying. A null files argument throws
                // ArgumentNullException.
                Files = new ReadOnlyCollection<FileType>(files);
            }

            /// <summary>
            /// Children are matched by exact, case-sensitive name. A child named anything other
            /// than "file" is dropped, so it does not come back in GenerateXml output.
            /// </summary>
            internal static ComponentSelectType Parse(XmlElement element)
            {
                List<FileType> files = new List<FileType>();
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement child = node as XmlElement;
                    if (child != null && ELEMENT_NAME_file == child.Name)
                    {
                        files.Add(FileType.Parse(child));
                    }
                }

                string cvendor          = (element.HasAttribute(ATTRIBUTE_Cvendor) ? element.Attributes[ATTRIBUTE_Cvendor].Value 
                                                                            : null);
                string cbundle          = (element.HasAttribute(ATTRIBUTE_Cbundle) ? element.Attributes[ATTRIBUTE_Cbundle].Value 
                                                                            : null);
                // Cclass and Cgroup are the required attributes; their absence throws
                // NullReferenceException. Every other attribute is optional.
                CclassType cclass       = new CclassType(element.Attributes[ATTRIBUTE_Cclass].Value);
                CgroupType cgroup       = new CgroupType(element.Attributes[ATTRIBUTE_Cgroup].Value);
                CsubType csub           = (element.HasAttribute(ATTRIBUTE_Csub) ? new CsubType(element.Attributes[ATTRIBUTE_Csub].Value)
                                                                            : null);
                CvariantType cvariant   = (element.HasAttribute(ATTRIBUTE_Cvariant) ? new CvariantType(element.Attributes[ATTRIBUTE_Cvariant].Value)
                                                                            : null);
                ComponentVersionType cversion   = (element.HasAttribute(ATTRIBUTE_Cversion) ? new ComponentVersionType(element.Attributes[ATTRIBUTE_Cversion].Value)
                                                                            : null);
                ComponentVersionType capiversion   = (element.HasAttribute(ATTRIBUTE_Capiversion) ? new ComponentVersionType(element.Attributes[ATTRIBUTE_Capiversion].Value)
                                                                            : null);
                // A missing instances attribute becomes null rather than zero.
                uint? instances         = (element.HasAttribute(ATTRIBUTE_instances) ? ParseUInt(element.Attributes[ATTRIBUTE_instances].Value) 
                                                                            : null);

                return new ComponentSelectType(cvendor, cbundle, cclass, cgroup, csub, cvariant, cversion, capiversion, instances, files);
            }

            /// <summary>
            /// All attributes are written before any file child. XmlWriter rejects an attribute
            /// written after element content with InvalidOperationException, so this order has to
            /// be kept.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                if (CVendor != null) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_Cvendor, CVendor);
                }
                if (CBundle != null) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_Cbundle, CBundle);
                }
                // CClass and CGroup are not null-checked; Parse always creates them, but an
                // instance built directly with null would throw here.
                writer.WriteAttributeString(ATTRIBUTE_Cclass, CClass.Value);
                writer.WriteAttributeString(ATTRIBUTE_Cgroup, CGroup.Value);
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
                if (Instances.HasValue) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_instances, Instances.Value.ToString());
                }

                foreach (FileType file in Files)
                {
                    // Files are always written under the "file" name, which matches the only name
                    // Parse accepts, so they survive a round trip.
                    file.GenerateXml(ELEMENT_NAME_file, writer);
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        #region ProjectType Definition
        /// <summary>
        /// One project: optional name and documentation attributes, plus optional target, options
        /// and files children.
        /// </summary>
        public class ProjectType
        {
            private const string ELEMENT_NAME_target = "target";
            private const string ELEMENT_NAME_options = "options";
            private const string ELEMENT_NAME_files = "files";
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_documentation = "documentation";

            public readonly TargetType Target;
            public readonly ComponentSelectType Options;
            public readonly ProjectFilesType Files;
            public readonly string Name;
            public readonly string Documentation;
     
            public ProjectType(TargetType target, ComponentSelectType options,
                                ProjectFilesType files, string name, string documentation)
            {
                Target = target;
                Options = options;
                Files = files;
                Name = name;
                Documentation = documentation;
            }

            /// <summary>
            /// Children are dispatched by exact name. Unknown names are ignored. A repeated child
            /// overwrites the earlier one, so the last "options" element wins. A child that is
            /// missing leaves its field null.
            /// </summary>
            internal static ProjectType Parse(XmlElement element)
            {
                TargetType target = null;
                ComponentSelectType options = null;
                ProjectFilesType files = null;

                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement child = node as XmlElement;
                    if (child != null)
                    {
                        switch (child.Name)
                        {
                            case ELEMENT_NAME_target:
                                target = TargetType.Parse(child);
                                break;
                            case ELEMENT_NAME_options:
                                options = ComponentSelectType.Parse(child);
                                break;
                            case ELEMENT_NAME_files:
                                files = ProjectFilesType.Parse(child);
                                break;
                        }
                    }
                }
                // Unlike the other types in this document, the project name is optional and
                // becomes null when absent.
                string name          = element.HasAttribute("name") ? element.Attributes["name"].Value : null;
                string documentation = (element.HasAttribute(ATTRIBUTE_documentation) ? 
                                            element.Attributes[ATTRIBUTE_documentation].Value : null);

                return new ProjectType(target, options, files, name, documentation);
            }

            /// <summary>
            /// Target, Options and Files are each written only when non-null, so a child element
            /// that was missing on parse is left out of the output.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                // Name and documentation are written before the child elements, because XmlWriter
                // accepts attributes only before any content.
                writer.WriteStartElement(elementName);

				if (Name != null) 
				{
					writer.WriteAttributeString(ATTRIBUTE_name, Name);
				}

                if (Documentation != null) 
				{
                    writer.WriteAttributeString(ATTRIBUTE_documentation, Documentation);
                }

                if (Target != null)
                {
                    Target.GenerateXml(ELEMENT_NAME_target, writer);
                }
                if (Options != null)
                {
                    Options.GenerateXml(ELEMENT_NAME_options, writer);
                }

                if (Files != null)
                {
                    Files.GenerateXml(ELEMENT_NAME_files, writer);
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        #region CreateType Definition
        /// <summary>
        /// A list of projects, parsed from the child elements and written back in the same order.
        /// </summary>
        public class CreateType
        {
            private const string ELEMENT_NAME_project = "project";
         
            public readonly IList<ProjectType> Projects;

            public CreateType(IList<ProjectType> projects)
            {
                // The wrapper does not copy the list. Parse always passes a new, non-null List.
                Projects = new ReadOnlyCollection<ProjectType>(projects);
            }

            internal static CreateType Parse(XmlElement element)
            {
                List<ProjectType> projects = new List<ProjectType>();

                // Every child element is parsed as a ProjectType whatever its name, so a child
                // named something other than "project" is read and then written back as "project".
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement child = node as XmlElement;
                    if (child != null)
                    {
                        projects.Add(ProjectType.Parse(child));
                    }
                }

                return new CreateType(projects);
            }

            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (ProjectType project in Projects)
                {
                    // Each project is written under the fixed "project" element name, regardless
                    // of the name it had in the input.
                    project.GenerateXml(ELEMENT_NAME_project, writer);
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region ReleaseType Definition
        public partial class ReleaseType
        {
            /// <summary>
            /// These attribute names are matched case-sensitively, so "depricated" must be spelled
            /// exactly this way in the input.
            /// </summary>
            private const string ATTRIBUTE_version      = "version";
            private const string ATTRIBUTE_date          = "date";
            private const string ATTRIBUTE_depricated    = "depricated";
            private const string ATTRIBUTE_replacement   = "replacement";

            /// <summary>
            /// Value holds the element's text content rather than an attribute.
            /// </summary>
            public readonly string Value;
            public readonly PackVersionType Version;
            /// <summary>
            /// Date and Depricated are plain DateTime values, and default(DateTime), which is
            /// DateTime.MinValue, stands for "attribute not given".
            /// </summary>
            public readonly DateTime Date;
            public readonly DateTime Depricated;
            public readonly string Replacement;
     
            public ReleaseType(string value, PackVersionType version, DateTime date, DateTime depricated, string replacement)
            {
                Value = value;
                Version = version;
                Date = date;
                Depricated = depricated;
                Replacement = replacement;
            }

            internal static ReleaseType Parse(XmlElement element)
            {
                // InnerText joins the text of all descendant nodes, so any markup inside the
                // element contributes its text but not its tags.
                string value           = element.InnerText;
                // The version attribute is required; a missing version throws
                // NullReferenceException.
                PackVersionType version           = new PackVersionType(element.Attributes[ATTRIBUTE_version].Value);
                // DateTime.Parse reads the text using the current culture, so the same ambiguous
                // date string can be understood differently on machines with different settings.
                // Text it cannot read throws FormatException.
                DateTime date                     = (element.HasAttribute(ATTRIBUTE_date) ? DateTime.Parse(element.Attributes[ATTRIBUTE_date].Value) 
                                                                                    : default(DateTime));
                DateTime depricated               = (element.HasAttribute(ATTRIBUTE_depricated) ? DateTime.Parse(element.Attributes[ATTRIBUTE_depricated].Value) 
                                                                                    : default(DateTime));
                // A missing replacement stays null.
                string replacement     = (element.HasAttribute(ATTRIBUTE_replacement) ? element.Attributes[ATTRIBUTE_replacement].Value 
                                                                                    : null);

                return new ReleaseType(value, version, date, depricated, replacement);
            }
        }
        #endregion
    }
}
