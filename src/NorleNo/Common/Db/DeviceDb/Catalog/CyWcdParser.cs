/*
 * Reads a catalog manifest from XML into a parcel collection, validating against an XSD while
 * reading. The public entry points build a validating XmlReader, check the root element, its
 * namespace and (for a collection) its date, then hand off to ParseDispatch. ParseDispatch is a
 * recursive-descent loop: each element name is looked up in a per-context table, and the matching
 * handler reads attributes, advances the reader, dispatches its own children and attaches the
 * finished object to its parent. All handlers share the one reader's position. Any failure,
 * including Abort's XmlException, is caught in ParseParcels and returned as an error result.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    using NorleNo.Common.Base;
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;

    public static class CyWcdParser
    {
        /// <summary>
        /// Attribute names read by the handlers below.
        /// </summary>
        public const string ATTR_NAME = "name";
        public const string ATTR_VERSION = "version";
        public const string ATTR_MINVERSION = "minVersion";
        public const string ATTR_PATH = "path";
        public const string ATTR_VISIBLE = "visible";
        public const string ATTR_LOCATION = "location";
        public const string ATTR_TYPE = "type";
        public const string ATTR_DATE = "date";
        public const string ATTR_DATE_TIME = "datetime";

        /// <summary>
        /// Element local names used as dispatch-table keys and for root-element checks.
        /// </summary>
        public const string ELEM_PARCELS = "parcels";
        public const string ELEM_PARCEL = "parcel";
        public const string ELEM_COMPONENTS = "components";
        public const string ELEM_EXAMPLES = "examples";
        public const string ELEM_EXAMPLE = "example";
        public const string ELEM_DEVICES = "devices";
        public const string ELEM_COMPONENT = "component";
        public const string ELEM_REQUIREMENTS = "requirements";
        public const string ELEM_USESCOMPONENT = "usesComponent";
        public const string ELEM_TOOL = "tool";
        public const string ELEM_FAMILY = "family";
        public const string ELEM_SERIES = "series";
        public const string ELEM_BASEDIE = "baseDie";
        public const string ELEM_ANY = "any";
        public const string ELEM_ALL = "all";
        public const string ELEM_CATALOGPLACEMENT = "catalogPlacement";
        public const string ELEM_DOCUMENTATION = "documentation";
        public const string ELEM_DESCRIPTION = "description";
        /// <summary>
        /// Used as the schema's target namespace, as the reader's base URI and as the required
        /// xmlns value on the root element.
        /// </summary>
        public const string XMLNS = "http://galdenia.com/xsd/cywcd_v1";

        /// <summary>
        /// Each table maps the child element names allowed in one context to their handler; a name
        /// missing from a table ends that ParseDispatch loop.
        /// </summary>
        private static readonly ICyTryGet<string, Action<XmlReader, CyWcdParcelCollection>> ParcelsDispatch = new CyDictionary<string, Action<XmlReader, CyWcdParcelCollection>>() {
            { ELEM_PARCEL, ParseParcel },
        };
        private static readonly ICyTryGet<string, Action<XmlReader, CyWcdParcel>> ParcelDispatch = new CyDictionary<string, Action<XmlReader, CyWcdParcel>>() {
            { ELEM_COMPONENTS, ParseComponents },
            { ELEM_EXAMPLES, ParseExamples },
            { ELEM_DEVICES, ParseDevices },
        };
        private static readonly ICyTryGet<string, Action<XmlReader, CyWcdParcel>> ComponentsDispatch = new CyDictionary<string, Action<XmlReader, CyWcdParcel>>() {
            { ELEM_COMPONENT, ParseComponent },
        };
        private static readonly ICyTryGet<string, Action<XmlReader, ICyWcdRequirementHost>> RequirementsHostDispatch = new CyDictionary<string, Action<XmlReader, ICyWcdRequirementHost>>() {
            { ELEM_REQUIREMENTS, ParseRequirements },
        };
        /// <summary>
        /// Top-level requirement children; unlike AnyAllDispatch below, this table also accepts
        /// usesComponent.
        /// </summary>
        private static readonly ICyTryGet<string, Action<XmlReader, ICyWcdRequirementHost>> RequirementsDispatch = new CyDictionary<string, Action<XmlReader, ICyWcdRequirementHost>>() {
            { ELEM_TOOL, ParseTool },
            { ELEM_USESCOMPONENT, ParseUsesComponent },
            { ELEM_FAMILY, ParseFamily },
            { ELEM_SERIES, ParseSeries },
            { ELEM_BASEDIE, ParseBaseDie },
            { ELEM_ANY, ParseAny },
            { ELEM_ALL, ParseAll },
        };
        /// <summary>
        /// Children allowed inside any/all; usesComponent is absent, so meeting one inside any/all
        /// ends that loop rather than being parsed there.
        /// </summary>
        private static readonly ICyTryGet<string, Action<XmlReader, ICyWcdRequirementHost>> AnyAllDispatch = new CyDictionary<string, Action<XmlReader, ICyWcdRequirementHost>>() {
            { ELEM_TOOL, ParseTool },
            { ELEM_FAMILY, ParseFamily },
            { ELEM_SERIES, ParseSeries },
            { ELEM_BASEDIE, ParseBaseDie },
            { ELEM_ANY, ParseAny },
            { ELEM_ALL, ParseAll },
        };
        /// <summary>
        /// Children that may follow a component's requirements; ParseComponent runs this table only
        /// after the requirements table.
        /// </summary>
        private static readonly ICyTryGet<string, Action<XmlReader, CyWcdComponent>> ComponentDispatchOther = new CyDictionary<string, Action<XmlReader, CyWcdComponent>>() {
            { ELEM_CATALOGPLACEMENT, ParseCatalogPlacement },
            { ELEM_DESCRIPTION, ParseDescription },
        };
        private static readonly ICyTryGet<string, Action<XmlReader, ICyWcdDocumentationHost>> CatalogPlacementDispatch = new CyDictionary<string, Action<XmlReader, ICyWcdDocumentationHost>>() {
            { ELEM_DOCUMENTATION, ParseDocumentation },
        };
        private static readonly ICyTryGet<string, Action<XmlReader, CyWcdParcel>> ExamplesDispatch = new CyDictionary<string, Action<XmlReader, CyWcdParcel>>() {
            { ELEM_EXAMPLE, ParseExample },
        };
        private static readonly ICyTryGet<string, Action<XmlReader, ICyWcdDocumentationHost>> ExampleDispatchOther = new CyDictionary<string, Action<XmlReader, ICyWcdDocumentationHost>>() {
            { ELEM_DOCUMENTATION, ParseDocumentation },
        };
        private static readonly ICyTryGet<string, Action<XmlReader, ICyWcdDescriptionHost>> DescriptionDispatch = new CyDictionary<string, Action<XmlReader, ICyWcdDescriptionHost>>() {
            { ELEM_DESCRIPTION, ParseDescription },
        };


        //==========================//
        // Entry point: ParseParcel //
        //==========================//
        public static CyRsltOrErr<CyWcdParcel> ParseParcel(TextReader src, Uri topManifestUrl)
        {
            // The single-parcel form reuses the collection parser with the root element set to
            // parcel.
            var res = ParseParcels(src, topManifestUrl, ELEM_PARCEL);
            if (res.IsNotOk)
            {
                return new CyRsltOrErr<CyWcdParcel>(res.Error);
            }
            // A document that yields no parcel is reported as an error rather than returning a
            // null parcel.
            if (!res.Value.Parcels.Any())
            {
                return new CyRsltOrErr<CyWcdParcel>(new CyErr("No parcels in the manifest."));
            }
            return new CyRsltOrErr<CyWcdParcel>(res.Value.Parcels.First());
        }

        //===========================//
        // Entry point: ParseParcels //
        //===========================//
        public static CyRsltOrErr<CyWcdParcelCollection> ParseParcels(TextReader src, Uri topManifestUrl)
        {
            return ParseParcels(src, topManifestUrl, ELEM_PARCELS);
        }

        private static CyRsltOrErr<CyWcdParcelCollection> ParseParcels(TextReader src, Uri topManifestUrl, string topElem)
        {
            CyErr err = CyErr.Ok;
            try
            {
                var schemaSet = new XmlSchemaSet(); // Create an XmlSchemaSet class.
                // The schema file is loaded from the application's install location.
                schemaSet.Add(XMLNS, Path.Combine(CyApp.Current.InstallLocation, @"dtd/cywcd_v1.xsd"));
                var resolver = new CyXmlResolver();
                schemaSet.XmlResolver = resolver;
                // With schema validation and no validation event handler set, validation errors
                // are thrown while reading and end up in the catch below.
                var settings = new XmlReaderSettings()
                {
                    IgnoreComments = true,
                    IgnoreWhitespace = true,
                    XmlResolver = resolver,
                    Schemas = schemaSet,
                    ValidationType = ValidationType.Schema,
                    ConformanceLevel = ConformanceLevel.Document,
                };

                CyWcdParcelCollection parcels = null;

                using (var xml = XmlReader.Create(src, settings, XMLNS))
                {
                    // Skip leading whitespace and comments. They should be ignored and handled by the framework anyway (per docs).
                    while (xml.NodeType == XmlNodeType.None || xml.NodeType == XmlNodeType.XmlDeclaration || xml.NodeType == XmlNodeType.Whitespace || xml.NodeType == XmlNodeType.Comment)
                    {
                        xml.Read();
                    }

                    // After the skip loop the reader must be on the root element; anything else
                    // aborts.
                    if (xml.NodeType != XmlNodeType.Element)
                    {
                        CyWcdParser.Abort(xml, "Only whitespace and comments allowed before <parcel>");
                    }
                    if (xml.LocalName != topElem)
                    {
                        CyWcdParser.Abort(xml, string.Format("Incorrect manifest. Expected <{0}>", topElem));
                    }
                    // The root must carry this exact namespace declaration.
                    string xmlns = xml.GetAttribute("xmlns");
                    if (xmlns != CyWcdParser.XMLNS)
                    {
                        Abort(xml, string.Format("<{0}> element missing xmlns=\"{1}\".", topElem, CyWcdParser.XMLNS));
                    }
                    var date = DateTime.MinValue;
                    // Only a parcels root has a date, and it is required; a single parcel keeps
                    // DateTime.MinValue.
                    if (topElem == ELEM_PARCELS)
                    {
                        var dateStr = xml.GetAttribute(CyWcdParser.ATTR_DATE);
                        if (!DateTime.TryParse(dateStr, out date))
                        {
                            Abort(xml, string.Format("Unable to parse date '{0}'", dateStr));
                        }
                        // Moves past <parcels> to its first child; for a single parcel the reader
                        // stays on <parcel>, so ParcelsDispatch handles the root itself.
                        xml.Read();
                    }

                    // Parse the one or more <parcel> types (based on element) of the given source.
                    parcels = new CyWcdParcelCollection(date, topManifestUrl);
                    ParseDispatch(xml, CyWcdParser.ParcelsDispatch, parcels);
                    // Dispatch stops on an element no table knows, so still being on an element
                    // means part of the document was not parsed.
                    if (xml.NodeType == XmlNodeType.Element)
                    {
                        CyWcdParser.Abort(xml, "Failed to parse complete parcel.");
                    }
                }

                return new CyRsltOrErr<CyWcdParcelCollection>(parcels);
            }
            catch (Exception e)
            {
                // Schema, parse, format and Abort exceptions all become the error result here.
                err = new CyErr(e);
            }
            return new CyRsltOrErr<CyWcdParcelCollection>(err);
        }

        //==================//
        // XML Dispatchers. //
        //==================//
        private static void ParseDispatch<Tdata>(XmlReader xml, ICyTryGet<string, Action<XmlReader, Tdata>> dispatch, Tdata data)
        {
            // The loop keeps going after a handled element or a consumed end tag; it stops on an
            // unknown element (left for an outer loop), at end of input, or aborts on any other
            // node type.
            bool more;
            do
            {
            	more = false;
                switch (xml.NodeType)
                {
                case XmlNodeType.Element:
                {
					Action<XmlReader, Tdata> a;
                    // A handler must leave the reader past its own start tag so the next iteration
                    // sees new input.
                    if (dispatch.TryGetValue(xml.LocalName, out a))
                    {
                        more = true;
                        a(xml, data);
                    }
                    break;
                }
                case XmlNodeType.EndElement:
                    // End tags are consumed by whichever loop meets them, so a loop does not stop
                    // at its parent's end tag; it keeps reading outer siblings until it meets a
                    // name missing from its table.
                    xml.Read();
                    more = true;
                	break;
                case XmlNodeType.None:
                    break;
                default:
                    Abort(xml, "Unexpected XML Node Type: " + xml.NodeType);
                    break;
                }
            }
            while (more);
        }

        /// <summary>
        /// Parcels are added to the collection before their children are parsed; the reader is
        /// passed along with the parcel.
        /// </summary>
        private static void ParseParcel(XmlReader xml, CyWcdParcelCollection parcels)
        {
            var name = xml.GetAttribute(ATTR_NAME);
            var parcel = new CyWcdParcel(name, parcels.TopManifestUrl);
            parcels.Add(xml, parcel);
            xml.Read();
            ParseDispatch(xml, ParcelDispatch, parcel);
        }

        private static void ParseComponents(XmlReader xml, CyWcdParcel parcel)
        {
            xml.Read();
            ParseDispatch(xml, ComponentsDispatch, parcel);
        }

        private static void ParseComponent(XmlReader xml, CyWcdParcel parcel)
        {
            var compnameattr = xml.GetAttribute(ATTR_NAME);
            var versionattr = xml.GetAttribute(ATTR_VERSION);
            var pathattr = xml.GetAttribute(ATTR_PATH);
            // Parse errors in the visible flag or version are thrown and caught by ParseParcels.
            var visibleattr = XmlConvert.ToBoolean(xml.GetAttribute(ATTR_VISIBLE));

            var version = CyVersion.Create(versionattr);
            var compname = new CyCompName(compnameattr);
            var path = CySysPath.Convert(pathattr).Value;

            // Only major and minor are compared: a name whose version is 2.1 passes with a version
            // attribute of major 2, minor 1 and any later part, but fails with major 2, minor 2.
            if (compname.Version.Major != version.Major || compname.Version.Minor != version.Minor)
            {
                Abort(xml, string.Format("Inconsistent versions in component name and version field. {0} vs. {1}", compname.Version.AsNumber, versionattr));
            }

            var comp = new CyWcdComponent(parcel, compname, version, path, visibleattr);
            // The two dispatch calls fix the order: requirements first, then catalog placement and
            // description; an element out of that order ends the second loop and is left to outer
            // loops.
            xml.Read(); // Parse compnent children
            ParseDispatch(xml, RequirementsHostDispatch, comp);
            ParseDispatch(xml, ComponentDispatchOther, comp);
            parcel.AddComponent(comp);
        }

        private static void ParseCatalogPlacement(XmlReader xml, CyWcdComponent comp)
        {
            var locationattr = xml.GetAttribute(ATTR_LOCATION);
            var typeattr = xml.GetAttribute(ATTR_TYPE);
            // Matching is case-insensitive; an unknown type name throws ArgumentException.
            var arena = (CyWcdCatalogPlacementType) Enum.Parse(typeof(CyWcdCatalogPlacementType), typeattr, true);
            var place = new CyWcdCatalogPlacement(locationattr, arena);
            xml.Read();
            ParseDispatch(xml, CatalogPlacementDispatch, place);
            comp.AddPlacement(place);
        }

        private static void ParseDescription(XmlReader xml, ICyWcdDescriptionHost descHost)
        {
            // This reads the text and moves past the end tag, so no extra Read is needed here.
            var desc = xml.ReadElementContentAsString();
            // Entities are decoded a second time after XML decoding: the text &amp;lt;b&amp;gt;
            // arrives here as &lt;b&gt; and is stored as <b>.
            desc = System.Net.WebUtility.HtmlDecode(desc);
            descHost.SetDescription(desc);
        }

        private static void ParseExamples(XmlReader xml, CyWcdParcel parcel)
        {
            xml.Read();
            ParseDispatch(xml, ExamplesDispatch, parcel);
        }

        /// <summary>
        /// Children are parsed in this order: requirements, documentation, then description.
        /// </summary>
        private static void ParseExample(XmlReader xml, CyWcdParcel parcel)
        {
            var nameattr = xml.GetAttribute(ATTR_NAME);
            var versionattr = xml.GetAttribute(ATTR_VERSION);
            var pathattr = xml.GetAttribute(ATTR_PATH);
            var version = CyVersion.Create(versionattr);
            var path = CyRelPath.Convert(pathattr).Value;
            var example = new CyWcdExample(parcel, nameattr, version, path);
            xml.Read();
            ParseDispatch(xml, RequirementsHostDispatch, example);
            ParseDispatch(xml, ExampleDispatchOther, example);
            ParseDispatch(xml, DescriptionDispatch, example);
            parcel.AddExample(example);
        }

        private static void ParseDevices(XmlReader xml, CyWcdParcel parcel)
        {
            // DateTime.Parse uses the current culture; a missing or unreadable value throws and
            // becomes the error result.
            var dateattr = DateTime.Parse(xml.GetAttribute(ATTR_DATE_TIME));
            var pathattr = xml.GetAttribute(ATTR_PATH);
            var path = CyRelPath.Convert(pathattr).Value;
            var devices = new CyWcdDevices(parcel, dateattr, path);
            xml.Read();
            ParseDispatch(xml, RequirementsHostDispatch, devices);
            ParseDispatch(xml, DescriptionDispatch, devices);
            parcel.AddDevices(devices);
        }

        private static void ParseDocumentation(XmlReader xml, ICyWcdDocumentationHost host)
        {
            var typeattr = xml.GetAttribute(ATTR_TYPE);
            var pathattr = xml.GetAttribute(ATTR_PATH);
            var type = (CyWcdDocumentationType) Enum.Parse(typeof(CyWcdDocumentationType), typeattr, true);
            var path = CyRelPath.Convert(pathattr).Value;
            // The reader is handed to the host positioned just after the documentation start tag.
            xml.Read();
            host.AddDocumentation(xml, type, path);
        }

        private static void ParseRequirements(XmlReader xml, ICyWcdRequirementHost host)
        {
            xml.Read();
            ParseDispatch(xml, RequirementsDispatch, host);
        }

        private static void ParseTool(XmlReader xml, ICyWcdRequirementHost host)
        {
            var nameattr = xml.GetAttribute(ATTR_NAME);
            var minversionattr = xml.GetAttribute(ATTR_MINVERSION);
            var name = (CyWcdToolName) Enum.Parse(typeof(CyWcdToolName), nameattr, true);
            var minversion = CyVersion.Create(minversionattr);
            var tool = new CyWcdToolRequirement(name, minversion);
            // Tool, family, series and base-die elements have no dispatched children, so one Read
            // moves past the start tag (or the whole empty element).
            xml.Read();
            host.AddNestableRequirement(tool);
        }

        private static void ParseUsesComponent(XmlReader xml, ICyWcdRequirementHost host)
        {
            var nameattr = xml.GetAttribute(ATTR_NAME);
            var versionattr = xml.GetAttribute(ATTR_VERSION);
            var version = CyVersion.Create(versionattr);
            var component = new CyCompName(nameattr);
            // Same major/minor consistency rule as for component declarations.
            if (component.Version.Major != version.Major || component.Version.Minor != version.Minor)
            {
                Abort(xml, string.Format("Component version mismatch. Name attribute: {0}, Version attribute: {1}.", component.Version.AsNumber, versionattr));
            }
            var req = new CyWcdComponentRequirement(component, version);
            xml.Read();
            // Component requirements go through a separate host method from the nestable
            // requirements.
            host.AddComponentRequirement(req);
        }

        private static void ParseFamily(XmlReader xml, ICyWcdRequirementHost host)
        {
            var nameattr = xml.GetAttribute(ATTR_NAME);
            xml.Read();
            host.AddNestableRequirement(new CyWcdFamilyRequirement(nameattr));
        }

        private static void ParseSeries(XmlReader xml, ICyWcdRequirementHost host)
        {
            var nameattr = xml.GetAttribute(ATTR_NAME);
            xml.Read();
            host.AddNestableRequirement(new CyWcdSeriesRequirement(nameattr));
        }

        private static void ParseBaseDie(XmlReader xml, ICyWcdRequirementHost host)
        {
            var nameattr = xml.GetAttribute(ATTR_NAME);
            xml.Read();
            host.AddNestableRequirement(new CyWcdBaseDieRequirement(nameattr));
        }

        /// <summary>
        /// Any and all recurse through AnyAllDispatch, so they can nest to any depth, and each
        /// group is attached to its host only after its children are parsed.
        /// </summary>
        private static void ParseAny(XmlReader xml, ICyWcdRequirementHost host)
        {
            var any = new CyWcdAnyRequirement();
            xml.Read();
            ParseDispatch(xml, AnyAllDispatch, any);
            host.AddNestableRequirement(any);
        }

        private static void ParseAll(XmlReader xml, ICyWcdRequirementHost host)
        {
            var all = new CyWcdAllRequirement();
            xml.Read();
            ParseDispatch(xml, AnyAllDispatch, all);
            host.AddNestableRequirement(all);
        }

        /// <summary>
        /// Builds an XmlException carrying the reader's current line and position, falling back to
        /// the settings' offsets when the reader has no line information.
        /// </summary>
        internal static void Abort(XmlReader xml, string errMsg)
        {
            var lineInfo = xml as IXmlLineInfo;
            int line = (lineInfo != null && lineInfo.HasLineInfo()) ? lineInfo.LineNumber : xml.Settings.LineNumberOffset;
            int pos = (lineInfo != null && lineInfo.HasLineInfo()) ? lineInfo.LinePosition : xml.Settings.LinePositionOffset;
            throw new XmlException(errMsg + " (at line " + line + ").", null, line, pos);
        }
    }
}
