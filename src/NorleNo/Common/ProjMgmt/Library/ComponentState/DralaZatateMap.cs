/*
 * Decides a component's state for a given device by loading the rules in the component's XML
 * state-map file and taking the first rule whose pattern matches. DralaZatateMap caches each
 * component's rules by name under a lock. On a cache miss it asks the library for the component
 * master and that master's state-map file, then has DralaZatateMapParser validate it against a
 * schema, check its version and build one DralaZatateRule per Rule element. A rule's pattern
 * either compares five device strings with wildcards or asks the device catalog about a named IP
 * block. DralaZatateSelector turns a device or component selector into those strings, and
 * DralaZatateUtils holds the XML tag names and builds user messages from a matched rule.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Library.ComponentState
{
    public class DralaZatateMap
    {
        /// <summary>
        /// The whole lookup, including parsing a file on a cache miss, runs under this lock, so
        /// concurrent callers wait for one another.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// A null value is stored when the component has no state-map file, so that case is not
        /// looked up again and callers read it as "no rules".
        /// </summary>
        private Dictionary<string, IEnumerable<DralaZatateRule>> m_componentToRulesCache;
        
        private DralaZatateMapParser m_parser;


        public DralaZatateMap()
        {
            m_componentToRulesCache = new Dictionary<string, IEnumerable<DralaZatateRule>>();
            m_parser = new DralaZatateMapParser();
        }

        /// <summary>
        /// Returns an error when the component is missing or its file fails to parse, and a null
        /// value when library is null or there is no file. The cache key is the component name
        /// alone, so a later call with another selector gets whatever the first cached lookup
        /// found.
        /// </summary>
        public CyRsltOrErr<IEnumerable<DralaZatateRule>> GetComponentRules(string componentName, CyLibrary library, DralaZaelector selector)
        {
            lock (m_lock)
            {
                IEnumerable<DralaZatateRule> rules;
                if (!m_componentToRulesCache.TryGetValue(componentName, out rules))
                {
                    rules = null;  // this represents an uncacheable result

                    // With a null library nothing is cached, so a later call that passes a library
                    // still does the real lookup.
                    if (library != null)
                    {
                        CyComponentMaster componentMaster = library.GetComponentMaster(componentName, selector);
                        if (componentMaster == null)
                        {
                            // Missing components are not cached; the next call asks the library
                            // again.
                            return new CyRsltOrErr<IEnumerable<DralaZatateRule>>(new CyErr(String.Format("Component {0} does not exist", componentName)));
                        }
                        string fileName = componentMaster.GetFileName(CyComponentRepTypeEnums.COMPONENT_STATE_MAP);
                        if (fileName != null)
                        {
                            CyErr err = m_parser.ParseRules(fileName, out rules);
                            if (err.IsOk)
                            {
                                // The parser returns a read-only wrapper; copying gives the cache
                                // its own list.
                                var copy = new List<DralaZatateRule>(rules);
                                rules = copy;
                            }
                            else
                            {
                                // Parse failures are returned without caching, so a corrected file
                                // is read on the next call.
                                return new CyRsltOrErr<IEnumerable<DralaZatateRule>>(err);
                            }
                        }
                        // Add cannot hit a duplicate key here, because TryGetValue failed and the
                        // lock is still held.
                        m_componentToRulesCache.Add(componentName, rules);
                    }
                }
                return new CyRsltOrErr<IEnumerable<DralaZatateRule>>(rules);
            }
        }

        /// <summary>
        /// state stays null, with an Ok result, when there are no rules or none match; only a
        /// failed rule lookup returns an error.
        /// </summary>
        public CyErr GetComponentState(string componentName, DralaZatateSelector stateSelector, CyLibrary library, out DralaZatateRule state, bool isWcdImage = false)
        {
            state = null;

            CyRsltOrErr<IEnumerable<DralaZatateRule>> result = GetComponentRules(componentName, library, stateSelector.ComponentSelector); 
            if (result.IsNotOk)
            {
                return result.Error;
            }
            IEnumerable<DralaZatateRule> rules = result.Value;
            if (rules != null)
            {
                bool matched = false;
                // The first match in file order wins; the flag stops later rules from replacing
                // it. With rules [any device, family X], a family X device gets the first rule.
                foreach (DralaZatateRule rule in rules)
                {
                    if (!matched && rule.Pattern.IsMatch(stateSelector, isWcdImage))
                    {
                        state = rule;
                        matched = true;
                    }
                }
            }

            return CyErr.Ok;
        }
    }

    internal class DralaZatateMapParser
    {
        /// <summary>
        /// Files whose version is at most this value are accepted; for example version 2 is
        /// rejected, while 0 and 1 load.
        /// </summary>
        private static int COMPONENT_STATE_FORMAT_VERSION = 1;

        /// <summary>
        /// rules stays null on every error path and becomes a read-only list only after all Rule
        /// elements are built.
        /// </summary>
        internal CyErr ParseRules(string fileName, out IEnumerable<DralaZatateRule> rules)
        {
            rules = null;
            List<DralaZatateRule> ruleList = new List<DralaZatateRule>();

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            try
            {
                var settings = new System.Xml.XmlReaderSettings();
                // Validation happens while loading, so a file that breaks the schema throws
                // XmlSchemaValidationException, caught below with its line number.
                string schemaFile = System.IO.Path.Combine(CyApp.GetCurrentApp().InstallLocation, @"dtd", @"dralazatate_v1.xsd");
                settings.Schemas.Add(null, schemaFile);
                settings.ValidationType = System.Xml.ValidationType.Schema;
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(fileName, settings))
                {
                    doc.Load(reader);
                }

                string xPath = "/ComponentStateRules/@Version";

                // The version is parsed with the invariant culture, so the result does not depend
                // on the user's locale settings.
                int version = Int32.Parse(doc.SelectSingleNode(xPath).InnerText, System.Globalization.CultureInfo.InvariantCulture);
                if (version > COMPONENT_STATE_FORMAT_VERSION)
                {
                    return new CyErr("dralazatate version {0} not supported", version);
                }

                // The "//" query finds Rule elements at any depth, in document order, and that
                // order decides which rule GetComponentState picks.
                System.Xml.XmlNodeList ruleNodes = SelectChildNodes(doc, DralaZatateUtils.XMLRuleElement);

                foreach (System.Xml.XmlNode ruleNode in ruleNodes)
                {
                    DralaZatateRule rule = GetComponentRule(ruleNode);
                    if (rule != null)
                    {
                        ruleList.Add(rule);
                    }
                }
                rules = ruleList.AsReadOnly();
            }
            catch (System.Xml.Schema.XmlSchemaValidationException ex)
            {
                // Schema errors report the full path and line, while the general catch below
                // reports only the file name and keeps the exception.
                string message = String.Format("Error parsing cystate file. File: {0}. Line {1}. Error {2}", fileName, ex.LineNumber, ex.Message);
                return new CyErr(message);
            }

            catch (Exception ex)
            {
                string message = String.Format("Error parsing {0}:  {1}", System.IO.Path.GetFileName(fileName), ex.Message);
                return new CyErr(ex, message);
            }
            return CyErr.Ok;
        }

        private DralaZatateRule GetComponentRule(System.Xml.XmlNode ruleNode)
        {
            DralaZatatePattern pattern = null;
            DralaZatateNameType stateName = DralaZatateNameType.None;
            DralaZatateMessageType severity = DralaZatateMessageType.None;
            string message = string.Empty;
            
            // A Pattern element is tried before IpPattern, so a rule holding both uses the device
            // pattern; a rule holding neither gets a null pattern.
            System.Xml.XmlNode xmlnode = ruleNode.SelectSingleNode(DralaZatateUtils.XMLPatternElement);
            if (xmlnode != null)
            {
                pattern = DralaZatateDevicePattern.FromXml(xmlnode).Value;
            } // chips
            else 
            {
                xmlnode = ruleNode.SelectSingleNode(DralaZatateUtils.XMLIpPatternElement);
                if (xmlnode != null)
                {
                    pattern = DralaZatateIpBlockPattern.FromXml(xmlnode).Value;
                }
            }

            xmlnode = ruleNode.SelectSingleNode(DralaZatateUtils.XMLStateElement);
            if (xmlnode != null)
            {
                // Enum.Parse is case-sensitive and throws on an unknown name, which fails the
                // whole file through ParseRules' catch. A missing State or Severity element keeps
                // None.
                stateName = (DralaZatateNameType)Enum.Parse(typeof(DralaZatateNameType), xmlnode.InnerText);
            }

            xmlnode = ruleNode.SelectSingleNode(DralaZatateUtils.XMLSeverityElement);
            if (xmlnode != null)
            {
                severity = (DralaZatateMessageType)Enum.Parse(typeof(DralaZatateMessageType), xmlnode.InnerText);
            }

            xmlnode = ruleNode.SelectSingleNode(DralaZatateUtils.XMLMessageElement);
            if (xmlnode != null)
            {
                message = xmlnode.InnerText;
            }

            DralaZatateRule state = new DralaZatateRule(pattern, stateName, severity, message);
            return state;
        }

        private System.Xml.XmlNodeList SelectChildNodes(System.Xml.XmlNode parentNode, string elementName)
        {
            // A "//" query searches the whole document, whatever node it starts from.
            return parentNode.SelectNodes(String.Format("//{0}", elementName));
        }
    }

    public class DralaZatateRule
    {
        private DralaZatatePattern m_pattern;
        private DralaZatateNameType m_type;
        private DralaZatateMessageType m_severity;
        private string m_message;

        public DralaZatateRule(DralaZatatePattern pattern, DralaZatateNameType type, DralaZatateMessageType severity, string message)
        {
            m_pattern = pattern;
            m_type = type;
            m_severity = severity;
            m_message = message;
        }

        public DralaZatatePattern Pattern { get { return m_pattern; } }

        public DralaZatateNameType Type { get { return m_type; } }

        public DralaZatateMessageType Severity { get { return m_severity; } }

        public string Message { get { return m_message; } }
    }

    public abstract class DralaZatatePattern
    {
        /// <summary>
        /// isWcd is passed through from GetComponentState; only the device pattern uses it.
        /// </summary>
        public abstract bool IsMatch(DralaZatateSelector stateSelector, bool isWcd = false);

        /// <summary>
        /// All fields start empty, which is what MatchAllParts needs to treat an unset field as
        /// matching only an empty or "*" pattern field.
        /// </summary>
        internal class DralaZatateTestDevice
        {
            public DralaZatateTestDevice()
            {
                Arch = string.Empty;
                Family = string.Empty;
                Revision = string.Empty;
                Device = string.Empty;
                ArchMemberName = string.Empty;
            }
            public string Arch
            {
                set;
                get;
            }
            public string Family
            {
                set;
                get;
            }
            public string Revision
            {
                set;
                get;
            }
            public string Device
            {
                set;
                get;
            }
            public string ArchMemberName
            {
                set;
                get;
            }
        };

    }

    internal class DralaZatateDevicePattern : DralaZatatePattern
    {
        /// <summary>
        /// In each field an empty value or "*" matches anything; any other value needs an exact
        /// match.
        /// </summary>
        private string m_arch;
        private string m_family;
        private string m_revision;
        private string m_device;
        private string m_archMemberName;

        internal DralaZatateDevicePattern(string arch, string family, string revision, string device, string archMemberName)
        {
            m_arch = arch;
            m_family = family;
            m_revision = revision;
            m_device = device;
            m_archMemberName = archMemberName;
        }

        internal static CyRsltOrErr<DralaZatatePattern> FromXml(System.Xml.XmlNode patternNode)
        {
            // Sub-elements that are absent become empty strings and so act as wildcards. This
            // method never returns an error.
            string arch = DralaZatateUtils.GetSubElementValue(patternNode, DralaZatateUtils.XMLArchitectureElement);
            string family = DralaZatateUtils.GetSubElementValue(patternNode, DralaZatateUtils.XMLFamilyElement);
            string revision = DralaZatateUtils.GetSubElementValue(patternNode, DralaZatateUtils.XMLRevisionElement);
            string device = DralaZatateUtils.GetSubElementValue(patternNode, DralaZatateUtils.XMLDeviceElement);
            string archMemberName = DralaZatateUtils.GetSubElementValue(patternNode, DralaZatateUtils.XMLArchMemberElement);

            return new CyRsltOrErr<DralaZatatePattern>(new DralaZatateDevicePattern(arch, family, revision, device, archMemberName));
        }

        public override bool IsMatch(DralaZatateSelector stateSelector, bool isWcd = false)
        {
            // In WCD mode a selector whose five values are all empty matches nothing, even a
            // pattern made only of wildcards.
            if (isWcd && string.IsNullOrEmpty(stateSelector.PseudoArchitecture) &&
                        string.IsNullOrEmpty(stateSelector.Series) &&
                        string.IsNullOrEmpty(stateSelector.Revision) &&
                        string.IsNullOrEmpty(stateSelector.Name) &&
                        string.IsNullOrEmpty(stateSelector.ArchMemberName))
            {
                return false;
            }
            // The pattern's Architecture is compared with the family's legacy name and its Family
            // with the series name, as supplied by the selector's properties.
            return MatchAllParts(stateSelector.PseudoArchitecture, stateSelector.Series, stateSelector.Revision, stateSelector.Name, stateSelector.ArchMemberName);
        }

        // For DralaZatateMapParserTest.cs
        public bool IsMatchForTest(DralaZatatePattern.DralaZatateTestDevice dev)
        {
            return MatchAllParts(dev.Arch, dev.Family, dev.Revision, dev.Device, dev.ArchMemberName);            
        }

        /// <summary>
        /// All five fields must pass. Pattern family "X" with the other fields empty matches a
        /// selector with series "X" and anything else, and fails one with series "Y".
        /// </summary>
        private bool MatchAllParts(string arch, string family, string revision, string device, string archMemberName)
        {
            bool match = false;

            if( checkOne(m_arch, arch) && checkOne(m_family, family) &&
                checkOne(m_revision, revision) && checkOne(m_device, device) && 
                checkOne(m_archMemberName, archMemberName) )
            {
                match = true;
            }
            return match;
        }

        private bool checkOne(string target, string teststring)
        {    
            bool matched = false;
            // The == test is ordinal and case-sensitive, and an empty selector value only passes
            // against an empty or "*" pattern field.
            if (String.IsNullOrEmpty(target) || target == "*" || target == teststring)
            {
                matched = true;
            }

            return matched;
        }
    }

    internal class DralaZatateIpBlockPattern : DralaZatatePattern
    {
        public string IpName { get; private set; }
        /// <summary>
        /// -1 means any version of the IP block.
        /// </summary>
        public int IpVersion { get; private set; }

        internal DralaZatateIpBlockPattern(string ipName, int ipVersion = -1)
        {
            IpName = ipName;
            IpVersion = ipVersion;
        }

        internal static CyRsltOrErr<DralaZatatePattern> FromXml(System.Xml.XmlNode patternNode)
        {
            string ipName = DralaZatateUtils.GetSubElementValue(patternNode, DralaZatateUtils.XMLIpNameElement);
            // Without an IpVersion element the default "-1" parses to -1, so the pattern accepts
            // any version. A value that ParseIntegerStrict rejects gives an error instead.
            string ipVersionString = DralaZatateUtils.GetSubElementValue(patternNode, DralaZatateUtils.XMLIpVersionElement, "-1");
            if (ipName.Length != 0)
            {
                int ipVersion;
                if (!CyBasic.ParseIntegerStrict(ipVersionString, out ipVersion))
                {
                    return new CyRsltOrErr<DralaZatatePattern>(new CyErr("IpVersion value is invalid"));
                }
                DralaZatatePattern pattern = new DralaZatateIpBlockPattern(ipName, ipVersion);
                return new CyRsltOrErr<DralaZatatePattern>(pattern);
            }
            else
            {
                return new CyRsltOrErr<DralaZatatePattern>(new CyErr("IpName attribute required for IP block pattern"));
            }
        }

        public override bool IsMatch(DralaZatateSelector stateSelector, bool isWcd = false)
        {
            // Only a concrete device part number can be looked up in the catalog, so selectors for
            // a family or series never match an IP pattern.
            string deviceName = stateSelector.Name;

            if (String.IsNullOrEmpty(deviceName))
            {
                return false;
            }
            NorleNo.Common.Db.DeviceDb.Catalog.ICyDcCatalog cat = NorleNo.Common.Db.DeviceDb.Catalog.CyDcPlugin.GetAppPlugin().DeviceCatalog;
            NorleNo.Common.Db.DeviceDb.Catalog.ICyDcDevice device = cat.GetDevice(deviceName);
            if (device == null)
            {
                return false;
            }
            NorleNo.Common.Db.DeviceDb.Catalog.ICyHardwareIPBlock blockInfo = device.IpBlocks.GetIPBlockInfo(IpName);
            // The device must report a nonzero count for the block, and the version must agree
            // unless it is -1. For example, IpVersion 2 against block version 3 gives false.
            return blockInfo.DeviceCount > 0 && (IpVersion == -1 || blockInfo.Version == IpVersion);
        }
    }

    /// <summary>
    /// Stores the components required to validate a device pattern for component states.
    /// </summary>
    public class DralaZatateSelector
    {
        public DralaZatateSelector(NorleNo.Common.Db.DeviceDb.Catalog.ICyDcDevice device)
        {
            // Revision and ArchMemberName come straight from the concrete device.
            m_cmpSelector = new DralaZaelector(device);
            m_revision = device.Revision.ToString();
            m_archMemberName = device.HardwareDie.ArchMemberName;
        }

        public DralaZatateSelector(DralaZaelector cmpSelector)
        {
            m_cmpSelector = cmpSelector;
            NorleNo.Common.Db.DeviceDb.Catalog.ICyDcDevice device = cmpSelector.Device;
            m_revision = string.Empty;
            m_archMemberName = string.Empty;
            // Without a device the revision stays empty, and ArchMemberName comes from the most
            // specific level that is set: the die, then the default device's die of the series,
            // family or architecture. If none is set it stays empty.
            if (device == null)
            {
                if (cmpSelector.DeviceDie != null)
                {
                    m_archMemberName = cmpSelector.DeviceDie.ArchMemberName;
                }
                else if (cmpSelector.DeviceSeries != null)
                {
                    m_archMemberName = cmpSelector.DeviceSeries.DefaultDevice.HardwareDie.ArchMemberName;
                }
                else if (cmpSelector.DeviceFamily != null)
                {
                    m_archMemberName = cmpSelector.DeviceFamily.DefaultDevice.HardwareDie.ArchMemberName;
                }
                else if (cmpSelector.DeviceArchitecture != null)
                {
                    m_archMemberName = cmpSelector.DeviceArchitecture.DefaultDevice.HardwareDie.ArchMemberName;
                }
            }
            else
            {
                m_revision = device.Revision.ToString();
                m_archMemberName = device.HardwareDie.ArchMemberName;
            }
        }

        public string PseudoArchitecture
        {
            get
            {
                // The family's LegacyName, not an architecture, is what device patterns compare
                // with their Architecture field.
                return m_cmpSelector.DeviceFamily != null ? m_cmpSelector.DeviceFamily.LegacyName : string.Empty;
            }
        }

        public string Series
        {
            get
            {
                return m_cmpSelector.DeviceSeries != null ? m_cmpSelector.DeviceSeries.Name : string.Empty;
            }
        }

        public string Revision
        {
            get
            {
                return m_revision;
            }
        }

        public string ArchMemberName
        {
            get
            {
                return m_archMemberName;
            }
        }

        public string Name
        {
            get 
            {
                return m_cmpSelector.Device != null ? m_cmpSelector.Device.PartNumber : string.Empty;
            }
        }

        public DralaZaelector ComponentSelector
        {
            get { return m_cmpSelector; }
        }

        private DralaZaelector m_cmpSelector;
        private string m_revision;
        private string m_archMemberName;
    }

    public static class DralaZatateUtils
    {
        // XML Tag Names
        internal const string XMLFamilyElement = "Family";
        internal const string XMLDeviceElement = "Device";
        internal const string XMLArchMemberElement = "ArchMember";
        internal const string XMLComponentStateElement = "ComponentStateRules";
        internal const string XMLVersionAttribute = "Version";
        internal const string XMLRuleElement = "Rule";
        internal const string XMLPatternElement = "Pattern";
        internal const string XMLStateElement = "State";
        internal const string XMLSeverityElement = "Severity";
        internal const string XMLMessageElement = "Message";
        internal const string XMLRevisionElement = "Revision";
        internal const string XMLArchitectureElement = "Architecture";
        internal const string XMLIpPatternElement = "IpPattern";
        internal const string XMLIpNameElement = "IpName";
        internal const string XMLIpVersionElement = "IpVersion";


        /// <summary>
        /// A rule with no message gets a default text chosen by its Type and filled through
        /// String.Format, with the component as {0} and the instance as {1}. A rule's own message
        /// instead has the backquoted tokens replaced, so braces in it are left as typed. For
        /// example, "`$INSTANCE_NAME` is obsolete" with instance UART_1 becomes "UART_1 is
        /// obsolete".
        /// </summary>
        public static string GetFormattedMessage(DralaZatateRule state, string componentName, string instanceName)
        {
            string message = state.Message;
            if (String.IsNullOrEmpty(message))
            {
                switch (state.Type)
                {
                    case DralaZatateNameType.Prototype:
                        message = CyPrjMgmtResource.DefaultPilotMessage;
                        break;
                    case DralaZatateNameType.Obsolete:
                        message = CyPrjMgmtResource.DefaultObsoleteMessage;
                        break;
                    case DralaZatateNameType.Production:
                    default:
                        // Currently, we don't have incompatibility messages defined
                        message = CyPrjMgmtResource.DefaultIncompatibleMessage;
                        break;
                }
                // used by default prototype message
                message = String.Format(message, componentName, instanceName);

            }
            else
            {                
                message = message.Replace("`$COMPONENT_NAME`", componentName);
                message = message.Replace("`$INSTANCE_NAME`", instanceName);
            }
            return message;
        }

        internal static string GetSubElementValue(System.Xml.XmlNode parent, string elemName, string defaultValue = "")
        {
            // A bare name selects the first child element with that name. When it is absent the
            // default is returned; when it is present but empty the result is an empty string.
            System.Xml.XmlNode elem = parent.SelectSingleNode(elemName);
            if (elem == null)
            {
                return defaultValue;
            }
            return elem.InnerText;
        }
    }
}
