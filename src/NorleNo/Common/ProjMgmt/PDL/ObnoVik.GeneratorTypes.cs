/*
 * Reads and writes the XML for release lists, device families and code generator descriptions,
 * holding each part as an object tree that cannot be changed after construction. Most types here
 * pair an internal static Parse, which builds an instance from an XmlElement, with a GenerateXml
 * that writes the same shape back under an element name the caller chooses. Parent types call
 * their children's Parse and GenerateXml, so reading and writing walk the tree recursively, for
 * example GeneratorsType to GeneratorType to ExeGeneratorType to GeneratorCommandType. Required
 * attributes are read straight through Attributes[name].Value, while optional ones are guarded by
 * HasAttribute and left null, and GenerateXml skips exactly those null members. Every child loop
 * uses an as-cast to XmlElement, so text, whitespace and comment nodes are passed over.
 */
namespace NorleNo.Common.ProjMgmt.PDL
{
    #region Version
    public partial class ObnoVik
    {
        #region ReleaseType
        public partial class ReleaseType
        {
            /// <summary>
            /// Writes one release entry. The version attribute is written without a check, so
            /// Version must not be null. The other attributes are optional. The release text is
            /// written last because XmlWriter cannot add attributes to an element once its content
            /// has started.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_version, Version.Value);
                // DateTime.MinValue marks "no date", so an unset Date leaves the attribute out. A
                // set date is written as a four-digit year, two-digit month and two-digit day
                // joined by hyphens.
                if (System.DateTime.MinValue != Date)
                    writer.WriteAttributeString(ATTRIBUTE_date, Date.ToString("yyyy-MM-dd"));
                // Depricated uses the same MinValue marker and the same format as Date.
                if (System.DateTime.MinValue != Depricated)
                    writer.WriteAttributeString(ATTRIBUTE_depricated, Depricated.ToString("yyyy-MM-dd"));
                if (null != Replacement)
                    writer.WriteAttributeString(ATTRIBUTE_replacement, Replacement);
                // WriteString escapes markup characters such as < and &, so Value comes out as
                // text and never as nested elements.
                writer.WriteString(Value);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Holds an ordered list of releases read from one wrapper element and written back out as
        /// a sequence of release children.
        /// </summary>
        public class ReleasesType
        {
            private const string ELEMENT_NAME_release = "release";
            public readonly System.Collections.Generic.IList<ReleaseType> Releases;
            public ReleasesType(System.Collections.Generic.IList<ReleaseType> releases)
            {
                // ReadOnlyCollection wraps the list it is given instead of copying it, and it
                // throws ArgumentNullException when that list is null. Callers outside Parse who
                // keep the list and change it will see those changes here.
                Releases = new System.Collections.ObjectModel.ReadOnlyCollection<ReleaseType>(releases);
            }
            /// <summary>
            /// Each element child becomes a ReleaseType, whatever its tag name, and document order
            /// is kept. A wrapper with no element children gives an empty list, not null.
            /// </summary>
            internal static ReleasesType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<ReleaseType> pdefs = new System.Collections.Generic.List<ReleaseType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement xmlElement = node as System.Xml.XmlElement;
                    if (null != xmlElement)
                        pdefs.Add(ReleaseType.Parse(xmlElement));
                }
                return new ReleasesType(pdefs);
            }
            /// <summary>
            /// Each release is written under the fixed name "release", whatever tag it had when
            /// parsed, so a round trip can rename children while keeping their order.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (ReleaseType item in Releases)
                    item.GenerateXml(ELEMENT_NAME_release, writer);
                writer.WriteEndElement();
            }
        }
        #endregion
    }
    #endregion

    #region Family
    public partial class ObnoVik
    {
        public partial class FamilyType
        {
            private const string ELEMENT_NAME_device = "device";
            private const string ELEMENT_NAME_subFamily = "subFamily";
            private const string ATTRIBUTE_Dfamily = "Dfamily";
            private const string ATTRIBUTE_Dvendor = "Dvendor";
            public readonly DevicePropertiesGroup Properties;
            public readonly System.Collections.Generic.IList<DeviceType> Devices;
            public readonly System.Collections.Generic.IList<SubFamilyType> SubFamilies;
            public readonly string DFamily;
            public readonly DeviceVendorEnum DVendor;
            /// <summary>
            /// Stores Properties as given. Devices and SubFamilies are wrapped read-only, so both
            /// lists must be non-null or construction throws.
            /// </summary>
            public FamilyType(DevicePropertiesGroup properties, 
                System.Collections.Generic.IList<DeviceType> devices,
                System.Collections.Generic.IList<SubFamilyType> subFamilies,
                string dFamily,
                DeviceVendorEnum dVendor)
            {
                Properties = properties;
                Devices = new System.Collections.ObjectModel.ReadOnlyCollection<DeviceType>(devices);
                SubFamilies = new System.Collections.ObjectModel.ReadOnlyCollection<SubFamilyType>(subFamilies);
                DFamily = dFamily;
                DVendor = dVendor;
            }
        }
    }
    #endregion

    #region Generators
    public partial class ObnoVik
    {
        #region GeneratorFileType
        /// <summary>
        /// Describes one file entry inside a generator's files wrapper. Category and name are
        /// required, and condition and version are optional.
        /// </summary>
        public class GeneratorFileType
        {
            private const string ATTRIBUTE_condition = "condition";
            private const string ATTRIBUTE_category = "category";
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_version = "version";
            public readonly string Condition;
            public readonly FileCategoryType Category;
            public readonly string Name;
            public readonly ComponentVersionType Version;
            public GeneratorFileType(string condition, 
                FileCategoryType category,
                string name,
                ComponentVersionType version)
            {
                Condition = condition;
                Category = category;
                Name = name;
                Version = version;
            }
            /// <summary>
            /// A missing category or name attribute makes the Attributes indexer return null, so
            /// reading .Value throws NullReferenceException. The category text goes through
            /// ConvertStringToFileCategoryType, which decides how unknown values are handled.
            /// </summary>
            internal static GeneratorFileType Parse(System.Xml.XmlElement element)
            {
                string condition = element.HasAttribute(ATTRIBUTE_condition) 
                    ? element.Attributes[ATTRIBUTE_condition].Value : null;
                FileCategoryType category = ConvertStringToFileCategoryType(element.Attributes[ATTRIBUTE_category].Value);
                string name = element.Attributes[ATTRIBUTE_name].Value;
                // Version is wrapped in ComponentVersionType only when the attribute exists.
                // Otherwise it stays null, and GenerateXml then omits it.
                ComponentVersionType version = element.HasAttribute(ATTRIBUTE_version) 
                    ? new ComponentVersionType(element.Attributes[ATTRIBUTE_version].Value) : null;
                return new GeneratorFileType(condition, category, name, version);
            }
            /// <summary>
            /// Writes an empty element with the attributes in this order: condition, category,
            /// name, version. Category is turned back into text with the converter that mirrors the
            /// one Parse uses.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (null != Condition)
                    writer.WriteAttributeString(ATTRIBUTE_condition, Condition);
                writer.WriteAttributeString(ATTRIBUTE_category, ConvertFileCategoryTypeToString(Category));
                writer.WriteAttributeString(ATTRIBUTE_name, Name);
                if (null != Version)
                    writer.WriteAttributeString(ATTRIBUTE_version, Version.Value);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region GeneratorDeviceSelectType
        /// <summary>
        /// Selects devices by vendor, which is required, and by the optional name, variant and
        /// Pname attributes.
        /// </summary>
        public class GeneratorDeviceSelectType
        {
            private const string ATTRIBUTE_Dvendor = "Dvendor";
            private const string ATTRIBUTE_Dname = "Dname";
            private const string ATTRIBUTE_Dvariant = "Dvariant";
            private const string ATTRIBUTE_Pname = "Pname";
            public readonly DeviceVendorEnum DVendor;
            public readonly string DName;
            public readonly string DVariant;
            public readonly RestrictedString PName;
            public GeneratorDeviceSelectType(DeviceVendorEnum dVendor, string dName, string dVariant, RestrictedString pName)
            {
                DVendor = dVendor;
                DName = dName;
                DVariant = dVariant;
                PName = pName;
            }
            internal static GeneratorDeviceSelectType Parse(System.Xml.XmlElement element)
            {
                // Dvendor has no HasAttribute guard, so an element without it fails here with
                // NullReferenceException.
                DeviceVendorEnum dVendor = ConvertStringToDeviceVendorEnum(element.Attributes[ATTRIBUTE_Dvendor].Value);
                string dName = element.HasAttribute(ATTRIBUTE_Dname) ? element.Attributes[ATTRIBUTE_Dname].Value : null;
                string dVariant = element.HasAttribute(ATTRIBUTE_Dvariant) ? element.Attributes[ATTRIBUTE_Dvariant].Value : null;
                // Pname is wrapped in RestrictedString only when present. Otherwise PName is null
                // and no Pname attribute is written back.
                RestrictedString pName = element.HasAttribute(ATTRIBUTE_Pname) ? new RestrictedString(element.Attributes[ATTRIBUTE_Pname].Value) : null;
                return new GeneratorDeviceSelectType(dVendor, dName, dVariant, pName);
            }
            /// <summary>
            /// The vendor attribute is written every time through the enum-to-string converter, and
            /// the three optional attributes are written only when they are non-null.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_Dvendor, ConvertDeviceVendorEnumToString(DVendor));
                if (null != DName)
                    writer.WriteAttributeString(ATTRIBUTE_Dname, DName);
                if (null != DVariant)
                    writer.WriteAttributeString(ATTRIBUTE_Dvariant, DVariant);
                if (null != PName)
                    writer.WriteAttributeString(ATTRIBUTE_Pname, PName.Value);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region GeneratorCommandArgumentType
        /// <summary>
        /// An argument given as element text, with an optional switch attribute.
        /// </summary>
        public class GeneratorCommandArgumentType
        {
            private const string ATTRIBUTE_switch = "switch";
            public readonly string Value;
            public readonly string Switch;
            public GeneratorCommandArgumentType(string value, string argSwitch)
            {
                Value = value;
                Switch = argSwitch;
            }
            internal static GeneratorCommandArgumentType Parse(System.Xml.XmlElement element)
            {
                // InnerText joins the text of every descendant, so any nested markup is flattened.
                // An empty element gives an empty string, never null, so a parsed Value is never
                // null.
                string value = element.InnerText;
                string argSwitch = element.HasAttribute(ATTRIBUTE_switch) ? element.Attributes[ATTRIBUTE_switch].Value : null;
                return new GeneratorCommandArgumentType(value, argSwitch);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (null != Switch)
                    writer.WriteAttributeString(ATTRIBUTE_switch, Switch);
                // The text comes after the switch attribute because attributes must be written
                // before element content.
                writer.WriteString(Value);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region ExeGeneratorArgumentType
        /// <summary>
        /// Like GeneratorCommandArgumentType, but with an optional host. Host is a nullable enum,
        /// so "no host" is kept apart from every real enum value.
        /// </summary>
        public class ExeGeneratorArgumentType
        {
            private const string ATTRIBUTE_switch = "switch";
            private const string ATTRIBUTE_host = "host";
            public readonly string Value;
            public readonly string Switch;
            public readonly HostEnumType? Host;
            public ExeGeneratorArgumentType(string value, string argSwitch, HostEnumType? host)
            {
                Value = value;
                Switch = argSwitch;
                Host = host;
            }
            internal static ExeGeneratorArgumentType Parse(System.Xml.XmlElement element)
            {
                string value = element.InnerText;
                string argSwitch = element.HasAttribute(ATTRIBUTE_switch) ? element.Attributes[ATTRIBUTE_switch].Value : null;
                // The host text is converted only when the attribute exists. Otherwise Host stays
                // null.
                HostEnumType? host = element.HasAttribute(ATTRIBUTE_host) 
                    ? ConvertStringToHostEnumType(element.Attributes[ATTRIBUTE_host].Value) : null;
                return new ExeGeneratorArgumentType(value, argSwitch, host);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (null != Switch)
                    writer.WriteAttributeString(ATTRIBUTE_switch, Switch);
                if (null != Host)
                    writer.WriteAttributeString(ATTRIBUTE_host, ConvertHostEnumTypeToString((HostEnumType) Host));
                writer.WriteString(Value);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region WebGeneratorArgumentType
        /// <summary>
        /// An argument for a web generator. Unlike the other argument types here, its switch
        /// attribute is required.
        /// </summary>
        public class WebGeneratorArgumentType
        {
            private const string ATTRIBUTE_switch = "switch";
            public readonly string Value;
            public readonly string Switch;
            public WebGeneratorArgumentType(string value, string argSwitch)
            {
                Value = value;
                Switch = argSwitch;
            }
            internal static WebGeneratorArgumentType Parse(System.Xml.XmlElement element)
            {
                string value = element.InnerText;
                // There is no HasAttribute guard, so an argument element without a switch
                // attribute throws NullReferenceException during parsing.
                string argSwitch = element.Attributes[ATTRIBUTE_switch].Value;
                return new WebGeneratorArgumentType(value, argSwitch);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                // Switch is written without a null check. A parsed instance always has it, because
                // Parse demands the attribute.
                writer.WriteAttributeString(ATTRIBUTE_switch, Switch);
                writer.WriteString(Value);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region EclipseGeneratorArgumentType
        /// <summary>
        /// An argument made of element text only, with no attributes read or written.
        /// </summary>
        public class EclipseGeneratorArgumentType
        {
            public readonly string Value;
            public EclipseGeneratorArgumentType(string value)
            {
                Value = value;
            }
            internal static EclipseGeneratorArgumentType Parse(System.Xml.XmlElement element)
            {
                string value = element.InnerText;
                return new EclipseGeneratorArgumentType(value);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteString(Value);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region GeneratorCommandType
        /// <summary>
        /// A command given as element text. Its host attribute is kept as a plain string and is not
        /// converted to HostEnumType as the argument types do.
        /// </summary>
        public class GeneratorCommandType
        {
            private const string ATTRIBUTE_host = "host";
            public readonly string Value;
            public readonly string Host;
            /// <summary>
            /// The second parameter, argSwitch, is stored into Host.
            /// </summary>
            public GeneratorCommandType(string value, string argSwitch)
            {
                Value = value;
                Host = argSwitch;
            }
            internal static GeneratorCommandType Parse(System.Xml.XmlElement element)
            {
                string value = element.InnerText;
                // Parse requires the host attribute and throws NullReferenceException when it is
                // missing, so every parsed instance has a non-null Host.
                string argSwitch = element.Attributes[ATTRIBUTE_host].Value;
                return new GeneratorCommandType(value, argSwitch);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                // The null check matters only for instances built directly through the constructor
                // with a null host. In that case the host attribute is left out.
                if (null != Host)
                    writer.WriteAttributeString(ATTRIBUTE_host, Host);
                writer.WriteString(Value);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region GeneratorCommandArgumentsType
        /// <summary>
        /// A wrapper element whose children are GeneratorCommandArgumentType entries, written back
        /// as "argument" children.
        /// </summary>
        public class GeneratorCommandArgumentsType
        {
            private const string ELEMENT_NAME_argument = "argument";
            public readonly System.Collections.Generic.IList<GeneratorCommandArgumentType> Arguments;
            public GeneratorCommandArgumentsType(System.Collections.Generic.IList<GeneratorCommandArgumentType> arguments)
            {
                Arguments = new System.Collections.ObjectModel.ReadOnlyCollection<GeneratorCommandArgumentType>(arguments);
            }
            /// <summary>
            /// Every element child is parsed as an argument, whatever its tag, and document order
            /// is kept. An empty wrapper gives an empty list.
            /// </summary>
            internal static GeneratorCommandArgumentsType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<GeneratorCommandArgumentType> pdefs = new System.Collections.Generic.List<GeneratorCommandArgumentType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement xmlElement = node as System.Xml.XmlElement;
                    if (null != xmlElement)
                        pdefs.Add(GeneratorCommandArgumentType.Parse(xmlElement));
                }
                return new GeneratorCommandArgumentsType(pdefs);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (GeneratorCommandArgumentType item in Arguments)
                    item.GenerateXml(ELEMENT_NAME_argument, writer);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region GpdscFileType

        /// <summary>
        /// Names a file through a single required name attribute.
        /// </summary>
        public class GpdscFileType
        {
            private const string ATTRIBUTE_name = "name";
            public readonly string Name;
            public GpdscFileType(string name)
            {
                Name = name;
            }
            internal static GpdscFileType Parse(System.Xml.XmlElement element)
            {
                // A missing name attribute throws NullReferenceException here.
                string name = element.Attributes[ATTRIBUTE_name].Value;
                return new GpdscFileType(name);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_name, Name);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region ExeGeneratorType
        /// <summary>
        /// Runs an executable generator. It holds its commands and arguments in two separate lists,
        /// plus an optional host.
        /// </summary>
        public class ExeGeneratorType
        {
            private const string ELEMENT_NAME_command = "command";
            private const string ELEMENT_NAME_argument = "argument";
            private const string ATTRIBUTE_host = "host";
            public readonly System.Collections.Generic.IList<GeneratorCommandType> Commands;
            public readonly System.Collections.Generic.IList<ExeGeneratorArgumentType> Arguments;
            public readonly HostEnumType? Host;
            public ExeGeneratorType(System.Collections.Generic.IList<GeneratorCommandType> commands,
                System.Collections.Generic.IList<ExeGeneratorArgumentType> arguments,
                HostEnumType? host)
            {
                Commands = new System.Collections.ObjectModel.ReadOnlyCollection<GeneratorCommandType>(commands);
                Arguments = new System.Collections.ObjectModel.ReadOnlyCollection<ExeGeneratorArgumentType>(arguments);
                Host = host;
            }
            /// <summary>
            /// Reads the child elements first and the host attribute afterwards. The order of these
            /// two steps does not change the result.
            /// </summary>
            internal static ExeGeneratorType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<GeneratorCommandType> commands = new System.Collections.Generic.List<GeneratorCommandType>();
                System.Collections.Generic.List<ExeGeneratorArgumentType> arguments = new System.Collections.Generic.List<ExeGeneratorArgumentType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement xmlElement = node as System.Xml.XmlElement;
                    if (null != xmlElement)
                    {
                        // The dispatch uses the element's exact, case-sensitive qualified name,
                        // prefix included. Element children named neither "command" nor "argument"
                        // are dropped.
                        if (xmlElement.Name == ELEMENT_NAME_command)
                            commands.Add(GeneratorCommandType.Parse(xmlElement));
                        else if (xmlElement.Name == ELEMENT_NAME_argument)
                            arguments.Add(ExeGeneratorArgumentType.Parse(xmlElement));
                    }
                }
                HostEnumType? host = element.HasAttribute(ATTRIBUTE_host)
                    ? ConvertStringToHostEnumType(element.Attributes[ATTRIBUTE_host].Value) : null;
                return new ExeGeneratorType(commands, arguments, host);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                // The host attribute must be written before any child element, because XmlWriter
                // cannot add attributes once content has begun.
                if (null != Host)
                    writer.WriteAttributeString(ATTRIBUTE_host, ConvertHostEnumTypeToString((HostEnumType)Host));
                // All commands are written before all arguments. Input with command and argument
                // elements mixed together comes back grouped, though order within each kind is
                // kept.
                foreach (GeneratorCommandType item in Commands)
                    item.GenerateXml(ELEMENT_NAME_command, writer);
                foreach (ExeGeneratorArgumentType item in Arguments)
                    item.GenerateXml(ELEMENT_NAME_argument, writer);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region WebGeneratorType
        /// <summary>
        /// A web generator, made of a required url attribute and a list of switch arguments.
        /// </summary>
        public class WebGeneratorType
        {
            private const string ELEMENT_NAME_argument = "argument";
            private const string ATTRIBUTE_url = "url";
            public readonly System.Collections.Generic.IList<WebGeneratorArgumentType> Arguments;
            public readonly WebGeneratorURLType Url;
            public WebGeneratorType(System.Collections.Generic.IList<WebGeneratorArgumentType> arguments, WebGeneratorURLType url)
            {
                Arguments = new System.Collections.ObjectModel.ReadOnlyCollection<WebGeneratorArgumentType>(arguments);
                Url = url;
            }
            internal static WebGeneratorType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<WebGeneratorArgumentType> arguments = new System.Collections.Generic.List<WebGeneratorArgumentType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement xmlElement = node as System.Xml.XmlElement;
                    // Only children named "argument" are parsed. Other element children are
                    // ignored without error.
                    if (null != xmlElement && xmlElement.Name == ELEMENT_NAME_argument)
                            arguments.Add(WebGeneratorArgumentType.Parse(xmlElement));
                }
                // The url attribute is required and is wrapped in WebGeneratorURLType. A missing
                // url throws NullReferenceException after the arguments have already been parsed.
                WebGeneratorURLType url = new WebGeneratorURLType(element.Attributes[ATTRIBUTE_url].Value);
                return new WebGeneratorType(arguments, url);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                // Url.Value is read without a null check, so an instance built with a null Url
                // throws here.
                writer.WriteAttributeString(ATTRIBUTE_url, Url.Value);
                foreach (WebGeneratorArgumentType item in Arguments)
                    item.GenerateXml(ELEMENT_NAME_argument, writer);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region EclipseGeneratorType
        /// <summary>
        /// An Eclipse-based generator, named by three required attributes (plugin, class, method)
        /// plus a list of text arguments.
        /// </summary>
        public class EclipseGeneratorType
        {
            private const string ELEMENT_NAME_argument = "argument";
            private const string ATTRIBUTE_plugin = "plugin";
            private const string ATTRIBUTE_class = "class";
            private const string ATTRIBUTE_method = "method";
            public readonly System.Collections.Generic.IList<EclipseGeneratorArgumentType> Arguments;
            public readonly string Plugin;
            public readonly string Class;
            public readonly string Method;
            public EclipseGeneratorType(System.Collections.Generic.IList<EclipseGeneratorArgumentType> arguments, string plugin, string clas, string method)
            {
                Arguments = new System.Collections.ObjectModel.ReadOnlyCollection<EclipseGeneratorArgumentType>(arguments);
                Plugin = plugin;
                Class = clas;
                Method = method;
            }
            internal static EclipseGeneratorType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<EclipseGeneratorArgumentType> arguments = new System.Collections.Generic.List<EclipseGeneratorArgumentType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement xmlElement = node as System.Xml.XmlElement;
                    // As in WebGeneratorType, only "argument" children are collected and every
                    // other element is ignored.
                    if (null != xmlElement && xmlElement.Name == ELEMENT_NAME_argument)
                        arguments.Add(EclipseGeneratorArgumentType.Parse(xmlElement));
                }
                // All three attributes are read without guards, so a missing one throws
                // NullReferenceException.
                string plugin = element.Attributes[ATTRIBUTE_plugin].Value;
                string clas = element.Attributes[ATTRIBUTE_class].Value;
                string method = element.Attributes[ATTRIBUTE_method].Value;
                return new EclipseGeneratorType(arguments, plugin, clas, method);
            }
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                // The three attributes are written before the argument children, as XmlWriter
                // requires attributes ahead of content.
                writer.WriteAttributeString(ATTRIBUTE_plugin, Plugin);
                writer.WriteAttributeString(ATTRIBUTE_class, Class);
                writer.WriteAttributeString(ATTRIBUTE_method, Method);
                foreach (EclipseGeneratorArgumentType item in Arguments)
                    item.GenerateXml(ELEMENT_NAME_argument, writer);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region GeneratorType
        /// <summary>
        /// The full description of one generator: optional text fields, an optional device
        /// selection, optional exe, web and eclipse launch forms, a gpdsc reference, file lists and
        /// a required id.
        /// </summary>
        public class GeneratorType
        {
            private const string ELEMENT_NAME_command = "command";
            private const string ELEMENT_NAME_arguments = "arguments";
            private const string ELEMENT_NAME_description = "description";
            private const string ELEMENT_NAME_select = "select";
            private const string ELEMENT_NAME_workingDir = "workingDir";
            private const string ELEMENT_NAME_exe = "exe";
            private const string ELEMENT_NAME_web = "web";
            private const string ELEMENT_NAME_eclipse = "eclipse";
            private const string ELEMENT_NAME_gpdsc = "gpdsc";
            private const string ELEMENT_NAME_project_files = "project_files";
            private const string ELEMENT_NAME_files = "files";
            private const string ELEMENT_NAME_extensions = "extensions";
            private const string ATTRIBUTE_id = "id";
            private const string ATTRIBUTE_Gvendor = "Gvendor";
            private const string ATTRIBUTE_Gtool = "Gtool";
            private const string ATTRIBUTE_Gversion = "Gversion";
            private const string ELEMENT_NAME_file = "file";
            public readonly string Command;
            public readonly GeneratorCommandArgumentsType Arguments;
            public readonly string Description;
            public readonly GeneratorDeviceSelectType Select;
            public readonly string WorkingDir;
            public readonly ExeGeneratorType Exe;
            public readonly WebGeneratorType Web;
            public readonly EclipseGeneratorType Eclipse;
            public readonly GpdscFileType Gpdsc;
            public readonly System.Collections.Generic.IList<FileType> ProjectFiles;
            public readonly System.Collections.Generic.IList<GeneratorFileType> Files;
            public readonly System.Collections.Generic.IList<object> Extensions;
            public readonly string ID;
            public readonly string GVendor;
            public readonly string GTool;
            public readonly string GVersion;
            /// <summary>
            /// Single-valued members are stored as given and may be null. The three lists are
            /// wrapped read-only and must be non-null.
            /// </summary>
            public GeneratorType(string description, 
                GeneratorDeviceSelectType select, 
                string command,
                GeneratorCommandArgumentsType arguments,
                string workingDir,
                ExeGeneratorType exe,
                WebGeneratorType web,
                EclipseGeneratorType eclipse,
                GpdscFileType gpdsc,
                System.Collections.Generic.IList<FileType> projectFiles, 
                System.Collections.Generic.IList<GeneratorFileType> files,
                System.Collections.Generic.IList<object> extensions,
                string id, 
                string gVendor, 
                string gTool, 
                string gVersion)
            {
                Description = description;
                Select = select;
                Command = command;
                Arguments = arguments;
                WorkingDir = workingDir;
                Exe = exe;
                Web = web;
                Eclipse = eclipse;
                Gpdsc = gpdsc;
                ProjectFiles = new System.Collections.ObjectModel.ReadOnlyCollection<FileType>(projectFiles);
                Files = new System.Collections.ObjectModel.ReadOnlyCollection<GeneratorFileType>(files);
                Extensions = new System.Collections.ObjectModel.ReadOnlyCollection<object>(extensions);
                ID = id;
                GVendor = gVendor;
                GTool = gTool;
                GVersion = gVersion;
            }
            /// <summary>
            /// Single-valued children start as null and stay null when absent. When one appears
            /// more than once, the last occurrence wins, since each case simply overwrites.
            /// Children can come in any order because each is matched by name.
            /// </summary>
            internal static GeneratorType Parse(System.Xml.XmlElement element)
            {
                string description = null;
                GeneratorDeviceSelectType select = null;
                string command = null;
                GeneratorCommandArgumentsType arguments = null;
                string workingDir = null;
                ExeGeneratorType exe = null;
                WebGeneratorType web = null;
                EclipseGeneratorType eclipse = null;
                GpdscFileType gpdsc = null;
                System.Collections.Generic.List<FileType> projectFiles = new System.Collections.Generic.List<FileType>();
                System.Collections.Generic.List<GeneratorFileType> files = new System.Collections.Generic.List<GeneratorFileType>();
                System.Collections.Generic.List<object> extensions = new System.Collections.Generic.List<object>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement e = node as System.Xml.XmlElement;
                    if (null != e)
                        switch (e.Name)
                        {
                            case ELEMENT_NAME_description:
                                description = e.InnerText;
                                break;
                            case ELEMENT_NAME_select:
                                select = GeneratorDeviceSelectType.Parse(e);
                                break;
                            case ELEMENT_NAME_command:
                                command = e.InnerText;
                                break;
                            case ELEMENT_NAME_arguments:
                                arguments = GeneratorCommandArgumentsType.Parse(e);
                                break;
                            case ELEMENT_NAME_workingDir:
                                workingDir = e.InnerText;
                                break;
                            case ELEMENT_NAME_exe:
                                exe = ExeGeneratorType.Parse(e);
                                break;
                            case ELEMENT_NAME_web:
                                web = WebGeneratorType.Parse(e);
                                break;
                            case ELEMENT_NAME_eclipse:
                                eclipse = EclipseGeneratorType.Parse(e);
                                break;
                            case ELEMENT_NAME_gpdsc:
                                gpdsc = GpdscFileType.Parse(e);
                                break;
                            // Each element child of a project_files wrapper adds one entry to
                            // projectFiles; other nodes are skipped.
                            case ELEMENT_NAME_project_files:
                                foreach (System.Xml.XmlNode projectFileNode in e.ChildNodes)
                                {
                                    System.Xml.XmlElement projectFileElement = projectFileNode as System.Xml.XmlElement;
                                    if (null != projectFileElement)
                                        projectFiles.Add(FileType.Parse(projectFileElement));
                                }
                                break;
                            // Works like project_files, but each entry is a GeneratorFileType, so
                            // every child needs category and name attributes. Several files
                            // wrappers append to the same list.
                            case ELEMENT_NAME_files:
                                foreach (System.Xml.XmlNode fileNode in e.ChildNodes)
                                {
                                    System.Xml.XmlElement fileElement = fileNode as System.Xml.XmlElement;
                                    if (null != fileElement)
                                        files.Add(GeneratorFileType.Parse(fileElement));
                                }
                                break;
                            // Unrecognised children fall through here. This includes any
                            // extensions element, so extensions is always passed on as an empty
                            // list.
                            default:
                                break;
                        }
                }
                // The id attribute is required, and its absence throws NullReferenceException.
                // Gvendor, Gtool and Gversion are optional and stay null when missing.
                string id = element.Attributes[ATTRIBUTE_id].Value;
                string gVendor = element.HasAttribute(ATTRIBUTE_Gvendor) ? element.Attributes[ATTRIBUTE_Gvendor].Value : null;
                string gTool = element.HasAttribute(ATTRIBUTE_Gtool) ? element.Attributes[ATTRIBUTE_Gtool].Value : null;
                string gVersion = element.HasAttribute(ATTRIBUTE_Gversion) ? element.Attributes[ATTRIBUTE_Gversion].Value : null;
                return new GeneratorType(description, select, command, arguments, workingDir, exe, web,
                    eclipse, gpdsc, projectFiles, files, extensions, id, gVendor, gTool, gVersion);
            }
            /// <summary>
            /// Writes the id, Gvendor, Gtool and Gversion attributes first, then child elements in
            /// a fixed order that does not depend on the order they were read in. Command is
            /// written ahead of description even if the input had them the other way round.
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_id, ID);
                if (null != GVendor)
                    writer.WriteAttributeString(ATTRIBUTE_Gvendor, GVendor);
                if (null != GTool)
                    writer.WriteAttributeString(ATTRIBUTE_Gtool, GTool);
                if (null != GVersion)
                    writer.WriteAttributeString(ATTRIBUTE_Gversion, GVersion);
                // WriteElementString writes Command as escaped text inside a command element,
                // which matches the InnerText that Parse reads.
                if (null != Command)
                    writer.WriteElementString(ELEMENT_NAME_command, Command);
                if (null != Arguments)
                    Arguments.GenerateXml(ELEMENT_NAME_arguments, writer);
                if (null != Description)
                    writer.WriteElementString(ELEMENT_NAME_description, Description);
                if (null != Select)
                    Select.GenerateXml(ELEMENT_NAME_select, writer);
                if (null != WorkingDir)
                    writer.WriteElementString(ELEMENT_NAME_workingDir, WorkingDir);
                if (null != Exe)
                    Exe.GenerateXml(ELEMENT_NAME_exe, writer);
                if (null != Web)
                    Web.GenerateXml(ELEMENT_NAME_web, writer);
                if (null != Eclipse)
                    Eclipse.GenerateXml(ELEMENT_NAME_eclipse, writer);
                if (null != Gpdsc)
                    Gpdsc.GenerateXml(ELEMENT_NAME_gpdsc, writer);

                // The project_files wrapper is written even when ProjectFiles is empty. A
                // generator parsed without this wrapper therefore gains an empty one on output.
                writer.WriteStartElement(ELEMENT_NAME_project_files);
                foreach (FileType item in ProjectFiles)
                    item.GenerateXml(ELEMENT_NAME_file, writer);
                writer.WriteEndElement();

                // Like project_files, the files wrapper is written even when it has no entries.
                writer.WriteStartElement(ELEMENT_NAME_files);
                foreach (GeneratorFileType item in Files)
                    item.GenerateXml(ELEMENT_NAME_file, writer);
                writer.WriteEndElement();

                // An empty extensions wrapper is written, and the Extensions list is not read
                // here.
                writer.WriteStartElement(ELEMENT_NAME_extensions);
                writer.WriteEndElement();

                // Closes the generator element opened at the start. Every nested start above has
                // already been closed, so the writer's nesting stays balanced.
                writer.WriteEndElement();
            }
        }
        #endregion

        #region GeneratorsType
        /// <summary>
        /// The top-level list of generators, read from one wrapper and written back as "generator"
        /// children.
        /// </summary>
        public class GeneratorsType
        {
            private const string ELEMENT_NAME_generator = "generator";
            public readonly System.Collections.Generic.IList<GeneratorType> Generators;
            public GeneratorsType(System.Collections.Generic.IList<GeneratorType> generators)
            {
                Generators = new System.Collections.ObjectModel.ReadOnlyCollection<GeneratorType>(generators);
            }
            /// <summary>
            /// Every element child is parsed as a GeneratorType, whatever its tag. Because
            /// GeneratorType.Parse requires id, a single child without one makes the whole list
            /// fail.
            /// </summary>
            internal static GeneratorsType Parse(System.Xml.XmlElement element)
            {
                System.Collections.Generic.List<GeneratorType> pdefs = new System.Collections.Generic.List<GeneratorType>();
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    System.Xml.XmlElement xmlElement = node as System.Xml.XmlElement;
                    if (null != xmlElement)
                        pdefs.Add(GeneratorType.Parse(xmlElement));
                }
                return new GeneratorsType(pdefs);
            }
            /// <summary>
            /// Writes the wrapper, then each generator in list order under the fixed name
            /// "generator".
            /// </summary>
            public void GenerateXml(string elementName, System.Xml.XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (GeneratorType item in Generators)
                    item.GenerateXml(ELEMENT_NAME_generator, writer);
                writer.WriteEndElement();
            }
        }
        #endregion
    }
    #endregion
}
