/*
 * Reads and writes the XML form of API declarations, conditions, component categories, example
 * projects, board references, device entries, board books, debug interfaces and boards, each as a
 * nested type with readonly fields. Every type pairs an internal static Parse, which turns an
 * XmlElement into an instance, with a GenerateXml that writes the same shape through an XmlWriter
 * under an element name the caller chooses. List types such as ApisType, ConditionsType and
 * BoardsType pass each child element to the item type's Parse. On output they call each item's
 * GenerateXml with a fixed child tag. Optional attributes become null on input and are left out on
 * output.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;
using NorleNo.Common.Base;
using System.ComponentModel;

namespace NorleNo.Common.ProjMgmt.PDL
{
    public partial class
    ObnoVik
    {
        public partial class ApiType
        {
            #region XML Parsing
            /// <summary>
            /// Builds an ApiType from its element. Child elements are scanned first for the file
            /// list and the description. Then the required Cclass and Cgroup attributes and the
            /// optional exclusive and Capiversion attributes are read. Text, comment and whitespace
            /// nodes fail the XmlElement cast and are skipped, and child elements with any other
            /// name are ignored.
            /// </summary>
            internal static ApiType Parse(XmlElement element)
            {
                // Stays null when there is no description child, which lets GenerateXml leave the
                // description element out again.
                string description = null;
                // Filled in document order, so the files are written back in the order they were
                // read.
                var files = new List<FileType>();

                foreach (var node in element.ChildNodes)
                {
                    var childElement = node as XmlElement;
                    if (childElement != null)
                    {
                        // Every element child of the files container goes to FileType.Parse,
                        // whatever its tag; non-element nodes inside it are skipped.
                        if (ELEMENT_NAME_FILES == childElement.Name)
                        {
                            foreach (var childNode in childElement.ChildNodes)
                            {
                                var childChildElement = childNode as XmlElement;
                                if (childChildElement != null)
                                {
                                    files.Add(FileType.Parse(childChildElement));
                                }
                            }
                        }
                        else if ("description" == childElement.Name)
                        {
                            // If more than one description element is present, the last one read
                            // wins, because each one overwrites this variable. InnerText joins the
                            // text of all nested nodes, so any markup inside the description is
                            // flattened to plain text.
                            description = childElement.InnerText;
                        }
                    }
                }
                // Cclass and Cgroup are required. The attribute indexer yields null for a missing
                // attribute, so reading Value throws NullReferenceException instead of producing a
                // partial object.
                var cclass = new CclassType(element.Attributes[ATTRIBUTE_Cclass].Value);
                var cgroup = new CgroupType(element.Attributes[ATTRIBUTE_Cgroup].Value);
                // Has three states: an absent attribute gives a null bool?, and a present one
                // gives the result of ParseBool. The null case is what lets GenerateXml omit the
                // attribute on output.
                var exclusive = !element.HasAttribute(ATTRIBUTE_exclusive) ? new bool?() : element.Attributes[ATTRIBUTE_exclusive].Value.ParseBool();
                var capiVersion = element.HasAttribute(ATTRIBUTE_Capiversion) ? new ComponentVersionType(element.Attributes[ATTRIBUTE_Capiversion].Value) : null;

                return new ApiType(description, files, cclass, cgroup, exclusive, capiVersion);
            }
            #endregion
            #region XML Generation
            /// <summary>
            /// Writes the element under the caller's name. All attributes come before any child
            /// element because XmlWriter only accepts attributes directly after WriteStartElement.
            /// Moving the description or files block above them makes the writer throw
            /// InvalidOperationException.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_Cclass, CClass.Value);
                writer.WriteAttributeString(ATTRIBUTE_Cgroup, CGroup.Value);
                if (_Exclusive != null)
                {
                    // Only written when a value was set. The text is the bool's ToString form,
                    // True or False.
                    writer.WriteAttributeString(ATTRIBUTE_exclusive, _Exclusive.ToString());
                }
                if (CApiVersion != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Capiversion, CApiVersion.Value);
                }
                if (Description != null)
                {
                    writer.WriteElementString("description", Description);
                }
                // The files container is written even when Files is empty, giving an empty
                // element. Output therefore always has a files element, whether or not the input
                // had one.
                writer.WriteStartElement(ELEMENT_NAME_FILES);
                foreach (var file in Files)
                {
                    file.GenerateXml(ELEMENT_NAME_FILE, writer);
                }
                // The first WriteEndElement closes the files container and the second closes the
                // api element; their order must mirror the two WriteStartElement calls.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// Holds the api children of one container element as a read-only list.
        /// </summary>
        public class ApisType
        {
            private const string ELEMENT_TYPE_api = "api";
            /// <summary>
            /// A ReadOnlyCollection wrapper: callers cannot add or remove items through it, but the
            /// wrapped list is not copied.
            /// </summary>
            public readonly IList<ApiType> Apis;
            public ApisType(IList<ApiType> apis)
            {
                // The wrapper throws ArgumentNullException for a null list, so an element with no
                // apis needs an empty list here.
                Apis = new ReadOnlyCollection<ApiType>(apis);
            }
            #region XML Parsing
            /// <summary>
            /// Every element child is parsed as an ApiType without checking its tag. A foreign
            /// element in the container is therefore treated as an api and fails only if it lacks
            /// Cclass or Cgroup.
            /// </summary>
            internal static ApisType Parse(XmlElement element)
            {
                var apis = new List<ApiType>();

                foreach (var node in element.ChildNodes)
                {
                    var childElement = node as XmlElement;
                    if (childElement != null)
                    {
                        apis.Add(ApiType.Parse(childElement));
                    }
                }
                return new ApisType(apis);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                foreach (var api in this.Apis)
                {
                    // Each item is written under the fixed tag api, whatever tag it had when it
                    // was parsed.
                    api.GenerateXml(ELEMENT_TYPE_api, writer);
                }

                writer.WriteEndElement();
            }
            #endregion
        }

        /// <summary>
        /// A named condition made of description texts and an ordered list of accept, require and
        /// deny filters; the debugger displays it by its ID.
        /// </summary>
        [DebuggerDisplay("{ID}")]
        public class ConditionType
        {
            private const string ELEMENT_NAME_description = "description";
            #region ATTRIBUTEs
            private const string ATTRIBUTE_id = "id";
            private const string ATTRIBUTE_Dvariant = "Dvariant";
            /// <summary>
            /// The member names serve as element names in both directions: Enum.Parse turns a tag
            /// into a value and ToString turns it back. Renaming a member therefore changes the XML
            /// tag it reads and writes.
            /// </summary>
            public enum Criteria // maps directly to element names
            {
                accept,
                require,
                deny
            }
            #endregion
            public readonly IList<string> Descriptions;
            /// <summary>
            /// Each entry pairs the criterion taken from an element's tag with the filter parsed
            /// from that same element, kept in document order.
            /// </summary>
            public readonly IList<Tuple<Criteria,FilterType>> Filters;
            public readonly string ID;
            public ConditionType(IList<string> descriptions, IList<Tuple<Criteria,FilterType>> filters, string id)
            {
                Descriptions = new ReadOnlyCollection<string>(descriptions);
                Filters = new ReadOnlyCollection<Tuple<Criteria,FilterType>>(filters);
                ID = id;
            }
            #region XML Parsing
            /// <summary>
            /// Splits the children into description texts and filters. Every element child other
            /// than description must be named accept, require or deny.
            /// </summary>
            internal static ConditionType Parse(XmlElement element)
            {
                var descriptions = new List<string>();
                var filters = new List<Tuple<Criteria,FilterType>>();

                foreach (var node in element.ChildNodes)
                {
                    var childElement = node as XmlElement;
                    if (childElement != null)
                    {
                        if (childElement.Name == ELEMENT_NAME_description)
                        {
                            descriptions.Add(childElement.InnerText);
                        }
                        else
                        {
                            // Enum.Parse is case-sensitive here and throws ArgumentException for
                            // any other tag, so one unknown child element aborts the whole parse.
                            // For example, a child named require gives Criteria.require, while
                            // Require throws.
                            var c = (Criteria)Enum.Parse(typeof(Criteria), childElement.Name);
                            // The filter's own attributes and children are read from the same
                            // element whose tag chose the criterion.
                            FilterType filter = FilterType.Parse(childElement);
                            filters.Add(Tuple.Create(c, filter));
                        }
                    }
                }
                // The id attribute is required and is read after the children. A missing id throws
                // NullReferenceException from the null attribute lookup.
                string id = element.Attributes[ATTRIBUTE_id].Value;

                return new ConditionType(descriptions, filters, id);
            }
            #endregion
            #region XML Generation
            /// <summary>
            /// Writes the id, then every description, then every filter. Descriptions that were
            /// interleaved with filters in the input therefore come out grouped ahead of them, but
            /// order within each group is kept.
            /// </summary>
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_id, ID);
                foreach (var description in Descriptions)
                {
                    writer.WriteElementString(ELEMENT_NAME_description, description);
                }
                foreach (var criteriaAndFilter in Filters)
                {
                    // The criterion's name becomes the element name, so a filter parsed from deny
                    // is written back under deny.
                    criteriaAndFilter.Item2.GenerateXml(criteriaAndFilter.Item1.ToString(), writer);
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// Container for condition elements; like ApisType, it wraps the parsed list as read-only.
        /// </summary>
        public class ConditionsType
        {
            private const string ELEMENT_TYPE_condition = "condition";
            public readonly IList<ConditionType> Conditions;
            public ConditionsType(IList<ConditionType> conditions)
            {
                Conditions = new ReadOnlyCollection<ConditionType>(conditions);
            }
            #region XML Parsing
            /// <summary>
            /// Each element child is parsed as a condition without checking its tag. Duplicate ids
            /// stay as separate entries, since nothing here looks conditions up by id.
            /// </summary>
            internal static ConditionsType Parse(XmlElement element)
            {
                var conditions = new List<ConditionType>();

                foreach (var node in element.ChildNodes)
                {
                    var childElement = node as XmlElement;
                    if (childElement != null)
                    {
                        conditions.Add(ConditionType.Parse(childElement));
                    }
                }
                return new ConditionsType(conditions);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (var condition in this.Conditions)
                {
                    // Every item is emitted under the tag condition, whatever tag it had in the
                    // input.
                    condition.GenerateXml(ELEMENT_TYPE_condition, writer);
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// Identifies a component by class and group, plus an optional vendor, bundle, sub,
        /// variant, version, API version and instance count.
        /// </summary>
        public class ComponentCategoryType
        {
            #region ATTRIBUTEs
            private const string ATTRIBUTE_Cvendor = "Cvendor";
            private const string ATTRIBUTE_Cbundle = "Cbundle";
            private const string ATTRIBUTE_Cclass = "Cclass";
            private const string ATTRIBUTE_Cgroup = "Cgroup";
            private const string ATTRIBUTE_Csub = "Csub";
            private const string ATTRIBUTE_Cvariant = "Cvariant";
            private const string ATTRIBUTE_Cversion = "Cversion";
            private const string ATTRIBUTE_Capiversion = "Capiversion";
            private const string ATTRIBUTE_instances = "instances";
            #endregion
            public readonly string CVendor;
            public readonly string CBundle;
            public readonly CclassType CClass;
            public readonly CgroupType CGroup;
            public readonly CsubType CSub;
            public readonly CvariantType CVariant;
            public readonly ComponentVersionType CVersion;
            public readonly ComponentVersionType CApiVersion;
            /// <summary>
            /// Null means the instances attribute was absent, which is distinct from an explicit 0.
            /// </summary>
            public readonly uint? Instances;
            public ComponentCategoryType(string cVendor, string cBundle, CclassType cClass, CgroupType cGroup, CsubType cSub, CvariantType cVariant, ComponentVersionType cVersion, ComponentVersionType cApiVersion, uint? instances)
            {
                CVendor = cVendor;
                CBundle = cBundle;
                CClass = cClass;
                CGroup = cGroup;
                CSub = cSub;
                CVariant = cVariant;
                CVersion = cVersion;
                CApiVersion = cApiVersion;
                Instances = instances;
            }
            #region XML Parsing
            /// <summary>
            /// Only Cclass and Cgroup are required. Each optional attribute is checked with
            /// HasAttribute first and becomes null when it is missing, which GenerateXml relies on
            /// to leave it out.
            /// </summary>
            internal static ComponentCategoryType Parse(XmlElement element)
            {
                var cvendor = element.HasAttribute(ATTRIBUTE_Cvendor) ? element.Attributes[ATTRIBUTE_Cvendor].Value : null;
                var cbundle = element.HasAttribute(ATTRIBUTE_Cbundle) ? element.Attributes[ATTRIBUTE_Cbundle].Value : null;
                // A missing Cclass or Cgroup makes the indexer return null, so this line or the
                // next throws NullReferenceException.
                var cclass = new CclassType(element.Attributes[ATTRIBUTE_Cclass].Value);
                var cgroup = new CgroupType(element.Attributes[ATTRIBUTE_Cgroup].Value);
                var csub = element.HasAttribute(ATTRIBUTE_Csub) ? new CsubType(element.Attributes[ATTRIBUTE_Csub].Value) : null;
                var cvariant = element.HasAttribute(ATTRIBUTE_Cvariant) ? new CvariantType(element.Attributes[ATTRIBUTE_Cvariant].Value) : null;
                var cversion = element.HasAttribute(ATTRIBUTE_Cversion) ? new ComponentVersionType(element.Attributes[ATTRIBUTE_Cversion].Value) : null;
                var capiversion = element.HasAttribute(ATTRIBUTE_Capiversion) ? new ComponentVersionType(element.Attributes[ATTRIBUTE_Capiversion].Value) : null;
                // Built as uint? so that the absent case stays null; only present text is handed
                // to ParseUInt.
                var instances = !element.HasAttribute(ATTRIBUTE_instances) ? new uint?() : ParseUInt(element.Attributes[ATTRIBUTE_instances].Value);

                return new ComponentCategoryType(cvendor, cbundle, cclass, cgroup, csub, cvariant, cversion, capiversion, instances);
            }
            #endregion
            #region XML Generation
            /// <summary>
            /// Attributes come out in a fixed order: vendor, bundle, class, group, sub, variant,
            /// version, API version, instances. The order they had in the input is not kept.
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
                if (Instances != null)
                {
                    // Writes the number as decimal text; for example, 4 becomes "4".
                    writer.WriteAttributeString(ATTRIBUTE_instances, Instances.Value.ToString());
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// Lists the environments of an example project as name and load pairs.
        /// </summary>
        public class ExampleProjectType
        {
            private const string ELEMENT_NAME_environment = "environment";
            #region ATTRIBUTEs
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_load = "load";
            #endregion
            /// <summary>
            /// Item1 holds the environment's name attribute and Item2 its load attribute.
            /// </summary>
            public readonly IList<Tuple<string, string>> Environments;
            public ExampleProjectType(IList<Tuple<string, string>> environments)
            {
                Environments = new ReadOnlyCollection<Tuple<string, string>>(environments);
            }
            #region XML Parsing
            /// <summary>
            /// Every element child is treated as an environment whatever its tag. Both name and
            /// load are required, so a child missing either one throws NullReferenceException.
            /// </summary>
            internal static ExampleProjectType Parse(XmlElement element)
            {
                var environments = new List<Tuple<string, string>>();

                foreach (var node in element.ChildNodes)
                {
                    var childElement = node as XmlElement;
                    if (childElement != null)
                    {
                        var name = childElement.Attributes[ATTRIBUTE_name].Value;
                        var load = childElement.Attributes[ATTRIBUTE_load].Value;
                        environments.Add(Tuple.Create(name, load));
                    }
                }
                return new ExampleProjectType(environments);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                foreach (var environment in this.Environments)
                {
                    // The literal attribute names below equal the values of ATTRIBUTE_name and
                    // ATTRIBUTE_load used by Parse, so each pair is written in the same shape it
                    // was read from.
                    writer.WriteStartElement(ELEMENT_NAME_environment);
                    writer.WriteAttributeString("name", environment.Item1);
                    writer.WriteAttributeString("load", environment.Item2);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// References a board by name and vendor, optionally narrowed to a device by vendor,
        /// family, sub family and device name.
        /// </summary>
        public class BoardReferenceType
        {
            #region ATTRIBUTEs
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_vendor = "vendor";
            private const string ATTRIBUTE_Dvendor = "Dvendor";
            private const string ATTRIBUTE_Dfamily = "Dfamily";
            private const string ATTRIBUTE_DsubFamily = "DsubFamily";
            private const string ATTRIBUTE_Dname = "Dname";
            #endregion
            public readonly string Name;
            public readonly string Vendor;
            /// <summary>
            /// Null when the Dvendor attribute is absent; otherwise it holds the value from
            /// ConvertStringToDeviceVendorEnum.
            /// </summary>
            public readonly DeviceVendorEnum? DVendor;
            public readonly string DFamily;
            public readonly string DSubFamily;
            public readonly string DName;
            public BoardReferenceType(string name, string vendor, DeviceVendorEnum? dVendor, string dFamily, string dSubFamily, string dName)
            {
                Name = name;
                Vendor = vendor;
                DVendor = dVendor;
                DFamily = dFamily;
                DSubFamily = dSubFamily;
                DName = dName;
            }
            #region XML Parsing
            /// <summary>
            /// name and vendor are required and are read without a HasAttribute check, while the
            /// four device attributes are optional.
            /// </summary>
            internal static BoardReferenceType Parse(XmlElement element)
            {
                var name = element.Attributes[ATTRIBUTE_name].Value;
                var vendor = element.Attributes[ATTRIBUTE_vendor].Value;
                var dVendor = !element.HasAttribute(ATTRIBUTE_Dvendor) ? new DeviceVendorEnum?() : ConvertStringToDeviceVendorEnum(element.Attributes[ATTRIBUTE_Dvendor].Value);
                var dFamily = element.HasAttribute(ATTRIBUTE_Dfamily) ? element.Attributes[ATTRIBUTE_Dfamily].Value : null;
                var dSubFamily = element.HasAttribute(ATTRIBUTE_DsubFamily) ? element.Attributes[ATTRIBUTE_DsubFamily].Value : null;
                var dName = element.HasAttribute(ATTRIBUTE_Dname) ? element.Attributes[ATTRIBUTE_Dname].Value : null;
                return new BoardReferenceType(name, vendor, dVendor, dFamily, dSubFamily, dName);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_name, Name);
                writer.WriteAttributeString(ATTRIBUTE_vendor, Vendor);
                if (DVendor != null)
                {
                    // The stored enum is turned back into attribute text here; an absent vendor
                    // was stored as null and is skipped.
                    writer.WriteAttributeString(ATTRIBUTE_Dvendor, ConvertDeviceVendorEnumToString(DVendor.Value));
                }
                if (DFamily != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dfamily, DFamily);
                }
                if (DSubFamily != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_DsubFamily, DSubFamily);
                }
                if (DName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dname, DName);
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// Describes a device that something is compatible with. Unlike BoardReferenceType, every
        /// attribute here is optional, so an element with no attributes parses to an instance whose
        /// fields are all null.
        /// </summary>
        public class CompatibleDeviceType
        {
            #region ATTRIBUTEs
            private const string ATTRIBUTE_deviceIndex = "deviceIndex";
            private const string ATTRIBUTE_Dvendor = "Dvendor";
            private const string ATTRIBUTE_Dfamily = "Dfamily";
            private const string ATTRIBUTE_DsubFamily = "DsubFamily";
            private const string ATTRIBUTE_Dname = "Dname";
            #endregion
            public readonly string DeviceIndex;
            public readonly DeviceVendorEnum? DVendor;
            public readonly string DFamily;
            public readonly string DSubFamily;
            public readonly string DName;
            public CompatibleDeviceType(string deviceIndex, DeviceVendorEnum? dVendor, string dFamily, string dSubFamily, string dName)
            {
                DeviceIndex = deviceIndex;
                DVendor = dVendor;
                DFamily = dFamily;
                DSubFamily = dSubFamily;
                DName = dName;
            }
            #region XML Parsing
            /// <summary>
            /// Each attribute is checked before it is read, so no attribute is required and no
            /// lookup here can hit a null attribute.
            /// </summary>
            internal static CompatibleDeviceType Parse(XmlElement element)
            {
                // deviceIndex is kept as raw text, not parsed as a number, so it is written back
                // exactly as read.
                var deviceIndex = element.HasAttribute(ATTRIBUTE_deviceIndex) ? element.Attributes[ATTRIBUTE_deviceIndex].Value : null;
                var dVendor = !element.HasAttribute(ATTRIBUTE_Dvendor) ? new DeviceVendorEnum?() : ConvertStringToDeviceVendorEnum(element.Attributes[ATTRIBUTE_Dvendor].Value);
                var dFamily = element.HasAttribute(ATTRIBUTE_Dfamily) ? element.Attributes[ATTRIBUTE_Dfamily].Value : null;
                var dSubFamily = element.HasAttribute(ATTRIBUTE_DsubFamily) ? element.Attributes[ATTRIBUTE_DsubFamily].Value : null;
                var dName = element.HasAttribute(ATTRIBUTE_Dname) ? element.Attributes[ATTRIBUTE_Dname].Value : null;
                return new CompatibleDeviceType(deviceIndex, dVendor, dFamily, dSubFamily, dName);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (DeviceIndex != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_deviceIndex, DeviceIndex);
                }
                if (DVendor != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dvendor, ConvertDeviceVendorEnumToString(DVendor.Value));
                }
                if (DFamily != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dfamily, DFamily);
                }
                if (DSubFamily != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_DsubFamily, DSubFamily);
                }
                if (DName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dname, DName);
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// Has the same attributes as CompatibleDeviceType, but Dvendor is required and stored as a
        /// non-nullable enum.
        /// </summary>
        public class BoardsDeviceType
        {
            #region ATTRIBUTEs
            private const string ATTRIBUTE_deviceIndex = "deviceIndex";
            private const string ATTRIBUTE_Dvendor = "Dvendor";
            private const string ATTRIBUTE_Dfamily = "Dfamily";
            private const string ATTRIBUTE_DsubFamily = "DsubFamily";
            private const string ATTRIBUTE_Dname = "Dname";
            #endregion
            public readonly string DeviceIndex;
            /// <summary>
            /// Not nullable, so GenerateXml always writes Dvendor.
            /// </summary>
            public readonly DeviceVendorEnum DVendor;
            public readonly string DFamily;
            public readonly string DSubFamily;
            public readonly string DName;
            public BoardsDeviceType(string deviceIndex, DeviceVendorEnum dVendor, string dFamily, string dSubFamily, string dName)
            {
                DeviceIndex = deviceIndex;
                DVendor = dVendor;
                DFamily = dFamily;
                DSubFamily = dSubFamily;
                DName = dName;
            }
            #region XML Parsing
            internal static BoardsDeviceType Parse(XmlElement element)
            {
                var deviceIndex = element.HasAttribute(ATTRIBUTE_deviceIndex) ? element.Attributes[ATTRIBUTE_deviceIndex].Value : null;
                // There is no HasAttribute check here: an element without Dvendor throws
                // NullReferenceException on this line.
                var dVendor = ConvertStringToDeviceVendorEnum(element.Attributes[ATTRIBUTE_Dvendor].Value);
                var dFamily = element.HasAttribute(ATTRIBUTE_Dfamily) ? element.Attributes[ATTRIBUTE_Dfamily].Value : null;
                var dSubFamily = element.HasAttribute(ATTRIBUTE_DsubFamily) ? element.Attributes[ATTRIBUTE_DsubFamily].Value : null;
                var dName = element.HasAttribute(ATTRIBUTE_Dname) ? element.Attributes[ATTRIBUTE_Dname].Value : null;
                return new BoardsDeviceType(deviceIndex, dVendor, dFamily, dSubFamily, dName);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (DeviceIndex != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_deviceIndex, DeviceIndex);
                }
                // Written unconditionally, after the optional deviceIndex and before the optional
                // family and name attributes.
                writer.WriteAttributeString(ATTRIBUTE_Dvendor, ConvertDeviceVendorEnumToString(DVendor));
                if (DFamily != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dfamily, DFamily);
                }
                if (DSubFamily != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_DsubFamily, DSubFamily);
                }
                if (DName != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_Dname, DName);
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// A book reference for a board with an optional category, name and title.
        /// </summary>
        public class BoardsBookType
        {
            #region ATTRIBUTEs
            private const string ATTRIBUTE_category = "category";
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_title = "title";
            #endregion
            /// <summary>
            /// After Parse this is never null: a missing category attribute is stored as enum value
            /// 0 rather than as null.
            /// </summary>
            public readonly BoardBookCategoryEnum? Category;
            public readonly string Name;
            public readonly string Title;
            public BoardsBookType(BoardBookCategoryEnum? category, string name, string title)
            {
                Category = category;
                Name = name;
                Title = title;
            }
            #region XML Parsing
            internal static BoardsBookType Parse(XmlElement element)
            {
                // For example, with no category attribute the conditional yields 0, which is
                // wrapped into the nullable. Category then holds the enum member with value 0
                // instead of null.
                var category = new BoardBookCategoryEnum?((element.HasAttribute(ATTRIBUTE_category) ? ConvertStringToBoardBookCategoryEnum(element.Attributes[ATTRIBUTE_category].Value) : 0));
                var name = element.HasAttribute(ATTRIBUTE_name) ? element.Attributes[ATTRIBUTE_name].Value : null;
                var title = element.HasAttribute(ATTRIBUTE_title) ? element.Attributes[ATTRIBUTE_title].Value : null;
                return new BoardsBookType(category, name, title);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                var category = Category;
                // Both null and value 0 leave the attribute out, so an input without a category is
                // written back without one. Category text that converts to value 0 is also left
                // out on output.
                if (category != null && category != (BoardBookCategoryEnum?)0)
                {
                    writer.WriteAttributeString(ATTRIBUTE_category, ConvertBoardBookCategoryEnumToString(Category.Value));
                }
                if (Name != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_name, Name);
                }
                if (Title != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_title, Title);
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// The optional adapter and connector of a debug interface; either may be null.
        /// </summary>
        public class DebugInterfaceType
        {
            #region ATTRIBUTEs
            private const string ATTRIBUTE_adapter = "adapter";
            private const string ATTRIBUTE_connector = "connector";
            #endregion
            public readonly string Adapter;
            public readonly string Connector;
            public DebugInterfaceType(string adapter, string connector)
            {
                Adapter = adapter;
                Connector = connector;
            }
            #region XML Parsing
            /// <summary>
            /// Neither attribute is required. An empty element gives an instance with both fields
            /// null, which GenerateXml writes back as an empty element.
            /// </summary>
            internal static DebugInterfaceType Parse(XmlElement element)
            {
                var adapter = element.HasAttribute(ATTRIBUTE_adapter) ? element.Attributes[ATTRIBUTE_adapter].Value : null;
                var connector = element.HasAttribute(ATTRIBUTE_connector) ? element.Attributes[ATTRIBUTE_connector].Value : null;
                return new DebugInterfaceType(adapter, connector);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                if (Adapter != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_adapter, Adapter);
                }
                if (Connector != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_connector, Connector);
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// A board with a required vendor and name, an optional revision, sales contact and order
        /// form, and a list of grouped child elements.
        /// </summary>
        public class BoardType
        {
            #region ATTRIBUTEs
            private const string ATTRIBUTE_vendor = "vendor";
            private const string ATTRIBUTE_name = "name";
            private const string ATTRIBUTE_revision = "revision";
            private const string ATTRIBUTE_salesContact = "salesContact";
            private const string ATTRIBUTE_orderForm = "orderForm";
            #endregion
            /// <summary>
            /// Holds one group per element child of the board, in document order.
            /// </summary>
            public readonly IList<BoardElementsGroup> BoardElements;
            public readonly string Vendor;
            public readonly string Name;
            public readonly string Revision;
            public readonly string SalesContact;
            public readonly Uri OrderForm;
            public BoardType(IList<BoardElementsGroup> boardElements, string vendor, string name, string revision, string salesContact, Uri orderForm)
            {
                BoardElements = new ReadOnlyCollection<BoardElementsGroup>(boardElements);
                Vendor = vendor;
                Name = name;
                Revision = revision;
                SalesContact = salesContact;
                OrderForm = orderForm;
            }
            #region XML Parsing
            /// <summary>
            /// Children are parsed before attributes. Every element child goes to
            /// BoardElementsGroup.Parse, whatever its tag.
            /// </summary>
            internal static BoardType Parse(XmlElement element)
            {
                var boardElements = new List<BoardElementsGroup>();

                foreach (var node in element.ChildNodes)
                {
                    var childElement = node as XmlElement;
                    if (childElement != null)
                    {
                        boardElements.Add(BoardElementsGroup.Parse(childElement));
                    }
                }
                // vendor and name are required; a missing one throws NullReferenceException from
                // the null attribute lookup.
                var vendor = element.Attributes[ATTRIBUTE_vendor].Value;
                var name = element.Attributes[ATTRIBUTE_name].Value;
                var revision = element.HasAttribute(ATTRIBUTE_revision) ? element.Attributes[ATTRIBUTE_revision].Value : null;
                var salesContact = element.HasAttribute(ATTRIBUTE_salesContact) ? element.Attributes[ATTRIBUTE_salesContact].Value : null;
                // new Uri throws UriFormatException for text that is not a valid absolute URI,
                // such as a relative path, which aborts parsing of the whole board.
                var orderForm = element.HasAttribute(ATTRIBUTE_orderForm) ? new Uri(element.Attributes[ATTRIBUTE_orderForm].Value) : null;
                return new BoardType(boardElements, vendor, name, revision, salesContact, orderForm);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);
                writer.WriteAttributeString(ATTRIBUTE_vendor, Vendor);
                writer.WriteAttributeString(ATTRIBUTE_name, Name);
                if (Revision != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_revision, Revision);
                }
                if (SalesContact != null)
                {
                    writer.WriteAttributeString(ATTRIBUTE_salesContact, SalesContact);
                }
                if (OrderForm != null)
                {
                    // Uri.ToString returns the unescaped canonical form, so the written text can
                    // differ from the input, for example in the letter case of the scheme or host.
                    writer.WriteAttributeString(ATTRIBUTE_orderForm, OrderForm.ToString());
                }
                foreach (var boardElement in BoardElements)
                {
                    // No element name is passed, so each group writes its own tag. All attributes
                    // are written above this loop because child content must follow them.
                    boardElement.GenerateXml(writer);
                }
                writer.WriteEndElement();
            }
            #endregion
        }
        /// <summary>
        /// Container for board elements; each item is written back under the tag board.
        /// </summary>
        public class BoardsType
        {
            private const string ELEMENT_NAME_board = "board";
            public readonly IList<BoardType> Boards;
            public BoardsType(IList<BoardType> boards)
            {
                Boards = new ReadOnlyCollection<BoardType>(boards);
            }
            #region XML Parsing
            /// <summary>
            /// Each element child is parsed as a board regardless of its tag, and document order is
            /// kept.
            /// </summary>
            internal static BoardsType Parse(XmlElement element)
            {
                var boards = new List<BoardType>();

                foreach (var node in element.ChildNodes)
                {
                    var childElement = node as XmlElement;
                    if (childElement != null)
                    {
                        boards.Add(BoardType.Parse(childElement));
                    }
                }
                return new BoardsType(boards);
            }
            #endregion
            #region XML Generation
            public void GenerateXml(string elementName, XmlWriter writer)
            {
                writer.WriteStartElement(elementName);

                foreach (var board in Boards)
                {
                    board.GenerateXml(ELEMENT_NAME_board, writer);
                }

                writer.WriteEndElement();
            }
            #endregion
        }
    }
}
