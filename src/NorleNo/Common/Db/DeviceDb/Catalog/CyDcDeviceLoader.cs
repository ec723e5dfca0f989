/*
 * Builds the device catalog from an XML description plus directories of .cydata record files read
 * with CyCsvFile. LoadCatalog reads the Hardware section into architectures that hold base dies,
 * and the Marketing section into families that hold series. It then indexes the dies and series by
 * name. LoadDevices scans each .cydata directory, maps the header row onto CyDevCatRsc columns and
 * passes each permitted row to LoadDevice, which finds the row's die and series through those
 * indexes, so the XML must be read before any device table. Devices from an optional -.devices
 * directory are read before the catalog's own directory, and failures in either are reported
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal static class CyDcDeviceLoader
    {
        #region Constants

        // Xml - structure
        private const string XML_NODE_CATALOG = "DeviceCatalog";
        private const string XML_NODE_HARDWARE = "Hardware";
        private const string XML_NODE_ARCHITECTURE = "Architecture";
        private const string XML_NODE_BASEDIE = "BaseDie";
        private const string XML_NODE_MARKETING = "Marketing";
        private const string XML_NODE_FAMILY = "Family";
        private const string XML_NODE_SERIES = "Series";

        // Xml - attributes
        private const string XML_ATTRIBUTE_NAME = "Name";
        private const string XML_ATTRIBUTE_LEGACY_NAME = "LegacyName";
        private const string XML_ATTRIBUTE_MEMBER_NAME = "MemberName";
        private const string XML_ATTRIBUTE_ARCH_MEMBER_NAME = "ArchMemberName";
        /// <summary>
        /// DeviceFilePath names the directory of .cydata tables; it and the other path attributes
        /// are resolved against the plugin's DeviceDataPath.
        /// </summary>
        private const string XML_ATTRIBUTE_DEVICE_PATH = "DeviceFilePath";
        private const string XML_ATTRIBUTE_ARCH_DEF_PATH = "ArchDefFilePath";
        private const string XML_ATTRIBUTE_BLOCK_DIGRAM_PATH = "BlockDiagramPath";
        private const string XML_ATTRIBUTE_PROCESSOR = "Processor";
        private const string XML_ATTRIBUTE_ALLOW_USER_CUST = "AllowUserCustomization";
        private const string XML_ATTRIBUTE_DEFAULT_DEVICE = "DefaultDevice";
        private const string XML_ATTRIBUTE_COMP_WHITELIST = "ComponentWhiteList";
        private const string XML_ATTRIBUTE_SHY_AWAY = "ShyAwayFromShowingChildren";
        #endregion

        #region Var

        /// <summary>
        /// Columns that never become generic resources: LoadDevice reads the first five into
        /// dedicated device arguments, and ZZZ_INVALID marks unrecognized headers, which may appear
        /// several times and would otherwise collide as dictionary keys.
        /// </summary>
        static readonly ISet<CyDevCatRsc> m_excludedResources = new HashSet<CyDevCatRsc>
                                                                                {
                                                                                    CyDevCatRsc.PARTAVAILABILITY,
                                                                                    CyDevCatRsc.PARTNUMBER,
                                                                                    CyDevCatRsc.CORES_REMOVED,
                                                                                    CyDevCatRsc.DEVICEDIE, 
                                                                                    CyDevCatRsc.DEVICESERIES, 
                                                                                    CyDevCatRsc.ZZZ_INVALID 
                                                                                };

        /// <summary>
        /// Case-insensitive map from status name to status, built on first use by GetDeviceStatus.
        /// </summary>
        private static IDictionary<string, CyDcDeviceStatus> DeviceStatusLookup;
        #endregion

        #region Catalog member factories

        /// <summary>
        /// Builds catalog catalog hierarchy representation
        /// </summary>
        public static CyDcCatalog LoadCatalog(CyAbsPath devDataPath, string xmlRelativePath, string xmlSchemaRelativePath)
        {
            CyErr err;
            // Maps a part name to the value that replaces its SILICONID and JTAGID cells in
            // LoadDevice; filled from -.device arguments.
            var idOverrides = new Dictionary<string, string>();
            var app = CyApp.GetCurrentApp();

            var args = app.CommandLineArgs;

            string devicesPath = string.Empty;

            // check for -.device DEVICE_NAME=ID and -.devices PATH args
            for (int i = 0; i < args.Count - 1; ++i)
            {
                // The loop stops one short of the last argument, so a flag always has a following
                // value; a trailing -.device or -.devices is ignored.
                if (args[i] == "-.device")
                {
                    // Overrides are honored only in nightly, developer or unit-test builds;
                    // otherwise i is not advanced and the value token is examined as an ordinary
                    // argument on the next pass.
                    if (app.IsNightlyBuild || CyApp.IsDeveloperBuild || app.IsUnitTest)
                    {
                        i++;
                        var tmpArgs = args[i].Split(new[] { '=' });
                        // Only NAME=ID with exactly one '=' is taken; a repeated NAME makes
                        // Dictionary.Add throw.
                        if (tmpArgs.Length == 2)
                        {
                            idOverrides.Add(tmpArgs[0], tmpArgs[1]);
                        }
                    }
                }
                else if (args[i] == "-.devices")
                {
                    // If -.devices appears more than once, the last path wins.
                    devicesPath = args[++i];
                }
            }

            // Read structure levels from xml
            XmlDocument xmlDoc = ReadXml(devDataPath, xmlRelativePath, xmlSchemaRelativePath);
            XmlNodeList nodelist = xmlDoc.GetElementsByTagName(XML_NODE_CATALOG);
            // Assumes the document has a DeviceCatalog element. If the read failed, ReadXml
            // throws an IOException carrying the error message.
            var elementRoot = (XmlElement)nodelist[0];
            // SelectSingleNode takes the first Hardware and the first Marketing child of the root.
            var hardwareRepresentation = LoadHardwareRepresentation(elementRoot.SelectSingleNode(XML_NODE_HARDWARE));
            var marketingRepresentation = LoadMarketingRepresentation(elementRoot.SelectSingleNode(XML_NODE_MARKETING));

            // Prepare lookup tables
            var dies = new Dictionary<string, CyDcHardwareDie>();
            foreach (var arch in hardwareRepresentation)
            {
                foreach (var hardwareDie in arch.HardwareDies)
                {
                    // Die names must be unique across all architectures, and series names across
                    // all families; Dictionary.Add throws on a repeat.
                    dies.Add(hardwareDie.Name, (CyDcHardwareDie)hardwareDie);
                }
            }
            var series = new Dictionary<string, CyDcMarketingSeries>();
            foreach (var family in marketingRepresentation)
            {
                foreach (var marketingSeries in family.MarketingSeries)
                {
                    series.Add(marketingSeries.Name, (CyDcMarketingSeries)marketingSeries);
                }
            }

            //Load from alternate directory if relevant
            if (!string.IsNullOrEmpty(devicesPath))
            {
                // Alternate-directory devices go into the same die and series lookups ahead of the
                // catalog's own directory; a failure is passed to the message manager and loading
                // continues.
                err = LoadDevices(devicesPath, idOverrides, dies, series);
                if (err.IsNotOk)
                {
                    ddb.DataFileParseError(app.MessageManager, err.Message);
                }    
            }

            // Load devices catalog
            var path = GetAttribute(elementRoot, XML_ATTRIBUTE_DEVICE_PATH);
            // The relative DeviceFilePath is joined to the plugin's DeviceDataPath, not to the
            // devDataPath argument used for the XML itself.
            path = System.IO.Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), path);
            err = LoadDevices(path, idOverrides, dies, series);
            if (err.IsNotOk)
            {
                ddb.DataFileParseError(app.MessageManager, err.Message);
            }
            
            return new CyDcCatalog(hardwareRepresentation, marketingRepresentation);
        }

        private static ICollection<CyDcArchitecture> LoadHardwareRepresentation(XmlNode hardwareNode)
        {
            var architectures = new LinkedList<CyDcArchitecture>();

            // Each child of Hardware is an architecture element and each of its children is a base
            // die; ReadXml drops comments and whitespace, so these nodes carry attributes.
            foreach (XmlNode child in hardwareNode.ChildNodes)
            {
                var name = GetAttribute(child, XML_ATTRIBUTE_NAME);

                var arch = new CyDcArchitecture(name);

                foreach (XmlNode die in child.ChildNodes)
                {
                    // The returned die is not kept here; LoadCatalog later reaches the dies
                    // through arch.HardwareDies.
                    BuildBaseDie(die, arch);
                }

                architectures.AddLast(arch);
            }

            return architectures;
        }

        private static ICollection<CyDcMarketingFamily> LoadMarketingRepresentation(XmlNode marketingNode)
        {
            var families = new LinkedList<CyDcMarketingFamily>();

            foreach (XmlNode child in marketingNode.ChildNodes)
            {
                var name = GetAttribute(child, XML_ATTRIBUTE_NAME);
                // When absent, LegacyName falls back to Name, DefaultDevice to null and
                // ShyAwayFromShowingChildren to false.
                var legacyName = (child.Attributes[XML_ATTRIBUTE_LEGACY_NAME] != null) ? GetAttribute(child, XML_ATTRIBUTE_LEGACY_NAME) : name;
                var defaultDevice = GetAttribute(child, XML_ATTRIBUTE_DEFAULT_DEVICE, null);
                var shyAway = (child.Attributes[XML_ATTRIBUTE_SHY_AWAY] != null) ? GetBoolFromAttribute(child, XML_ATTRIBUTE_SHY_AWAY) : false;

                var family = new CyDcMarketingFamily(name, legacyName, defaultDevice, shyAway);

                foreach (XmlNode series in child.ChildNodes)
                {
                    // The series returned is not stored here; LoadCatalog reads series back
                    // through family.MarketingSeries.
                    BuildSeries(series, family);
                }

                families.AddLast(family);
            }

            return families;
        }

        public static CyDcHardwareDie BuildBaseDie(XmlNode node, CyDcArchitecture architecture)
        {
            var name = GetAttribute(node, XML_ATTRIBUTE_NAME);
            var memberName = GetAttribute(node, XML_ATTRIBUTE_MEMBER_NAME);
            var archMemberName = GetAttribute(node, XML_ATTRIBUTE_ARCH_MEMBER_NAME);

            // Processor is required; for example "X, Y" yields the results for "X" and "Y", and a
            // name that CreateFromName rejects is dropped without error.
            var processors = GetListFromAttribute<CyDcProcessor>(node, XML_ATTRIBUTE_PROCESSOR, CyDcProcessor.CreateFromName);

            var archDefPath = GetAttribute(node, XML_ATTRIBUTE_ARCH_DEF_PATH);
            // ArchDefFilePath must be present but may be empty; an empty value selects
            // CyDcMiscArch.EMPTY instead of parsing a file under DeviceDataPath.
            var miscArch = string.IsNullOrEmpty(archDefPath)
                               ? CyDcMiscArch.EMPTY
                               : CyDcMiscArch.Parse(System.IO.Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), archDefPath));

            return new CyDcHardwareDie(name, memberName, archMemberName, processors, architecture, miscArch);
        }

        internal static CyDcMarketingSeries BuildSeries(XmlNode node, CyDcMarketingFamily family)
        {
            var name = GetAttribute(node, XML_ATTRIBUTE_NAME);
            
            var blockDiagramPath = GetAttribute(node, XML_ATTRIBUTE_BLOCK_DIGRAM_PATH);
            // BlockDiagramPath is required; an empty value stays empty instead of becoming the
            // bare DeviceDataPath.
            if (!String.IsNullOrEmpty(blockDiagramPath))
            {
                blockDiagramPath = System.IO.Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), blockDiagramPath);
            }

            var allowUserCustomization = true;
            // TryGetBoolFromAttribute writes false to the out value when the attribute is missing,
            // so the default of true has to be restored here.
            if (!TryGetBoolFromAttribute(node, XML_ATTRIBUTE_ALLOW_USER_CUST, out allowUserCustomization))
            {
                allowUserCustomization = true;
            }
            
            var defaultDevice = GetAttribute(node, XML_ATTRIBUTE_DEFAULT_DEVICE, null);
            // A missing DefaultDevice gives null, while a missing ComponentWhiteList gives an
            // empty string.
            var compWhiteList = GetAttribute(node, XML_ATTRIBUTE_COMP_WHITELIST, string.Empty);

            return new CyDcMarketingSeries(name, family, blockDiagramPath, defaultDevice, allowUserCustomization, compWhiteList);
        }

        /// <summary>
        /// Reads a parametrized xml-kind-of-file
        /// </summary>
        private static XmlDocument ReadXml(CyAbsPath devDataPath, string xmlRelativePath, string schemaRelativePath)
        {
            CyErr err;
            var xmlDoc = new XmlDocument();
            var app = CyApp.GetCurrentApp();
            // The path is canonicalized relative to devDataPath; err carries each step's result,
            // so a failure skips every later step.
            var xmlPath = app.PathUtil.CreateCanonical(xmlRelativePath, devDataPath.ToString(), out err);
            if (err.IsOk)
            {
                using (Stream stream = CyDataFile.ReadFile(xmlPath, out err))
                {
                    if (err.IsOk)
                    {
                        var isValidationEnabled = false; // T1251248 workaround
                        // Comments and whitespace are dropped so that the loaders' ChildNodes
                        // loops see only elements; a comment or whitespace node has null
                        // Attributes, and GetAttribute would fail on it.
                        var readerSettings = new XmlReaderSettings
                                                 {
                                                     IgnoreComments = true,
                                                     IgnoreWhitespace = true,
                                                     ValidationType = (isValidationEnabled) ? ValidationType.Schema : ValidationType.None
                                                 };
                        if (isValidationEnabled)
                        {
                            var schemaPath = app.PathUtil.CreateCanonical(schemaRelativePath, CyApp.Current.InstallLocation, out err);
                            readerSettings.Schemas.Add("", schemaPath);
                        }

                        var reader = XmlReader.Create(stream, readerSettings);
                        xmlDoc.Load(reader);
                    }
                }
            }
            // On any path or read error this throws an IOException carrying the error message.
            if (err.IsNotOk)
            {
                throw new IOException(err.Message);
            }
            return xmlDoc;
        }
        #endregion 

        #region Xml parse coniveniences
        /// <summary>
        /// Requires the attribute: the collection indexer returns null for a missing name, so this
        /// throws NullReferenceException.
        /// </summary>
        internal static string GetAttribute(XmlNode node, string attributeName)
        {
            return node.Attributes[attributeName].InnerText;
        }

        /// <summary>
        /// Optional form: returns defaultValue, which may be null, when the attribute is absent; an
        /// attribute that is present but empty returns an empty string.
        /// </summary>
        internal static string GetAttribute(XmlNode node, string attributeName, string defaultValue)
        {
            return (node.Attributes[attributeName] != null)
                       ? node.Attributes[attributeName].InnerText
                       : defaultValue;
        }

        /// <summary>
        /// Converts fied of xml node to a boolean value
        /// </summary>
        internal static bool GetBoolFromAttribute(XmlNode node, string attributeName)
        {
            var att = GetAttribute(node, attributeName);
            att = att.ToLower();
            // True only for "true" in any case, so "True" gives true and "yes", "1" or "" give
            // false. The attribute must exist.
            return att == bool.TrueString.ToLower();
        }

        internal static bool TryGetBoolFromAttribute(XmlNode node, string attributeName, out bool value)
        {
            // Returns false with value false when the node, its attribute collection or the
            // attribute is missing; otherwise value follows GetBoolFromAttribute.
            if(node == null || node.Attributes == null || node.Attributes[attributeName] == null)
            {
                value = false;
                return false;
            }
            value = GetBoolFromAttribute(node, attributeName);
            return true;
        }

        /// <summary>
        /// Converts fied of xml node to an enum value - matching enum name excluding member name prefixes
        /// </summary>
        internal static T GetEnumFromAttribute<T>(XmlNode node, string attributeName)
        {
            var att = GetAttribute(node, attributeName);

            // Compares the attribute with each member name exactly and case-sensitively; with no
            // match it returns default(T), the enum's zero value.
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                var str = value.ToString();
                if (str == att)
                {
                    return value;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Converts fied of xml node to list of enum values - matching enum name excluding member name prefixes
        /// </summary>
        internal static IList<T> GetEnumListFromAttribute<T>(XmlNode node, string attributeName)
        {
            var att = GetAttribute(node, attributeName);
            // Splits on commas, semicolons and spaces, so "A, b;C" gives three entries; Enum.Parse
            // ignores case and throws ArgumentException for a name that is not a member.
            var parts = att.Split(new[] { ',', ';', ' '}, StringSplitOptions.RemoveEmptyEntries);
            var lst = new List<T>();

            foreach (var part in parts)
            {
                lst.Add((T)Enum.Parse(typeof(T), part, true));
            }

            return lst;
        }

        /// <summary>
        /// Converts fied of xml node to list of enum values - matching enum name excluding member name prefixes
        /// </summary>
        internal static IList<T> GetListFromAttribute<T>(XmlNode node, string attributeName, Func<string, CyRsltOrErr<T>> parseFromAttribute)
        {
            var att = GetAttribute(node, attributeName);
            // Splits on commas only and trims each part; parts that the callback reports as failed
            // are skipped, so the list can be shorter than the attribute or empty.
            var parts = att.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var lst = new List<T>();

            foreach (var part in parts)
            {
                var result = parseFromAttribute(part.Trim());
                if (result.IsOk)
                {
                    lst.Add(result.Value);
                }  
            }

            return lst;
        }

        #endregion

        #region Member override loaders

        static CyErr LoadDevices(string path, IDictionary<string, string> idOverrides, IDictionary<string, CyDcHardwareDie> dies, IDictionary<string, CyDcMarketingSeries> series)
        {
            // Look in directory, open each file and load its device records
            try
            {
                CyErr err = CyErr.Ok;
                // Only *.cydata files directly in path are read, because GetFiles searches the top
                // directory only; a missing directory raises DirectoryNotFoundException, an
                // IOException, and so returns an error below.
                string[] files = Directory.GetFiles(path, @"*.cydata");
                for (int fileNdx = 0; fileNdx < files.Length && err.IsOk; fileNdx++)
                {
                    var file = files[fileNdx];
                    using (Stream stream = CyDataFile.ReadFile(file, out err))
                    {
                        // The first file that cannot be opened or has no header ends the scan;
                        // rows already processed from earlier files are not undone.
                        if (err.IsNotOk) { return err; }

                        using (var reader = new StreamReader(stream))
                        {
                            // read header
                            var headerRecord = CyCsvFile.GetNextRecord(reader);
                            if (headerRecord == null)
                            {
                                return new CyErr("\"{0}\": Header record missing", file);
                            }

                            var headerRscs = new List<CyDevCatRsc>(headerRecord.Count);
                            var headerLocalNames = new List<string>(headerRecord.Count);

                            for (int i = 0; i < headerRecord.Count; ++i)
                            {
                                // Each column starts as ZZZ_INVALID with its raw header text as
                                // its display name, and keeps both if parsing fails.
                                headerRscs.Add(CyDevCatRsc.ZZZ_INVALID);
                                headerLocalNames.Add(headerRecord[i]);

                                try
                                {
                                    var upperName = headerRecord[i].ToUpperInvariant();
                                    // Enum.Parse is case-sensitive, hence the upper-casing; a
                                    // header that is not a CyDevCatRsc member throws the
                                    // ArgumentException caught below.
                                    headerRscs[i] = GetRscEnumVal(upperName);
                                    // The display name comes from Resource1 under the same
                                    // upper-case key.
                                    headerLocalNames[i] = Resource1.ResourceManager.GetString(upperName);
                                }
                                catch (ArgumentException)
                                {
                                    // OK. Some resource names are not in this resource map. E.g. private ones.
                                }
                            }

                            // Column holding device tags; -1 when the file has no REQUIRED_KITS
                            // column.
                            int deviceTagCol = headerRscs.IndexOf(CyDevCatRsc.REQUIRED_KITS);

                            // read device records & construct res
                            IList<string> record;
                            while ((record = CyCsvFile.GetNextRecord(reader)) != null)
                            {
                                // A row is loaded when there is no tag column, its cell is empty
                                // or "none" in any case, or CyDcPlugin reports any of its parsed
                                // tags as unlocked; any other row is skipped without error.
                                bool legitFlag = ((deviceTagCol == -1) || (record[deviceTagCol].Length == 0) || (string.Equals(record[deviceTagCol], "none", StringComparison.OrdinalIgnoreCase)) || (CyDcPlugin.AreAnyDeviceTagsUnlocked(CyDcPlugin.ParseDeviceTagResourceString(record[deviceTagCol]))));

                                if (legitFlag)
                                {
                                    LoadDevice(headerRscs, headerLocalNames, record, idOverrides, dies, series);
                                }
                            }
                        }
                    }
                }

                return err;
            }
            // Gracefully catch parser errors when finding a malformed file
            catch (System.FormatException ex)
            {
                // FormatException, IOException and UnauthorizedAccessException become a CyErr that
                // names the directory; other exceptions, such as KeyNotFoundException from
                // LoadDevice's lookups, pass to the caller.
                return new CyErr(ex, "\"{0}\": {1}", path, ex.Message);
            }
            catch (System.IO.IOException ex)
            {
                return new CyErr(ex, "\"{0}\": {1}", path, ex.Message);
            }
            // If the user unchecks read access on a folder we need to catch the exception
            catch (UnauthorizedAccessException ex)
            {
                return new CyErr(ex, "\"{0}\": {1}", path, ex.Message);
            }

        }

        private static CyDevCatRsc GetRscEnumVal(string upperName)
        {
            return (CyDevCatRsc)Enum.Parse(typeof(CyDevCatRsc), upperName);
        }

        private static CyDcDevice LoadDevice(IList<CyDevCatRsc> headerRscs, IList<string> headerLocalNames, IList<string> record, 
                                             IDictionary<string, string> idOverrides, 
                                             IDictionary<string, CyDcHardwareDie> dies,
                                             IDictionary<string, CyDcMarketingSeries> series)
        {
            // PARTNUMBER, PARTAVAILABILITY, DEVICEDIE and DEVICESERIES columns are required, since
            // a missing one gives -1 and record[-1] throws; CORES_REMOVED is optional.
            var posOfPartName = headerRscs.IndexOf(CyDevCatRsc.PARTNUMBER);
            var posOfAvailability = headerRscs.IndexOf(CyDevCatRsc.PARTAVAILABILITY);
            var posOfCoresRemoved = headerRscs.IndexOf(CyDevCatRsc.CORES_REMOVED);
            var posOfDie = headerRscs.IndexOf(CyDevCatRsc.DEVICEDIE);
            var posOfSeries = headerRscs.IndexOf(CyDevCatRsc.DEVICESERIES);

            var partName = record[posOfPartName];
            var dieName = record[posOfDie];
            var seriesName = record[posOfSeries];
            var availability = GetDeviceStatus(record[posOfAvailability]);

            var resources = new Dictionary<CyDevCatRsc, CyDcResource>();

            int headerCount = headerRscs.Count;
            for (int rscIndex = 0; rscIndex < headerCount; rscIndex++)
            {
                // Override resource 
                if (headerRscs[rscIndex] == CyDevCatRsc.SILICONID || headerRscs[rscIndex] == CyDevCatRsc.JTAGID)
                {
                    // The override replaces the cell in record itself before the cell is copied
                    // into a resource; for example -.device ABC=0x10 sets both the SILICONID and
                    // JTAGID values of part ABC to "0x10".
                    if (idOverrides.ContainsKey(partName))
                    {
                        string val = idOverrides[partName];
                        record[rscIndex] = val;
                    }
                }

                // Every column not in the excluded set becomes a resource keyed by its
                // CyDevCatRsc, so two columns naming the same resource make Add throw.
                if (!m_excludedResources.Contains(headerRscs[rscIndex]))
                {
                    resources.Add(headerRscs[rscIndex], new CyDcResource(headerLocalNames[rscIndex], record[rscIndex]));
                }  
            }

            // An unknown die or series name throws KeyNotFoundException, which LoadDevices does
            // not catch.
            var die = dies[dieName];

            IList<CyDcProcessor> processors;
            // The test is >= 0, so a CORES_REMOVED column in any position, including 0, is used.
            if (posOfCoresRemoved >= 0)
            {
                // Semicolon-separated names are compared with each processor's ToString; a die
                // with processors X and Y and a cell "Y" leaves only X. An empty cell splits to
                // one empty string and removes nothing.
                IList<string> tmpCores = record[posOfCoresRemoved].Split(new[] { ';' });
                processors = new List<CyDcProcessor>();

                foreach (var availableCore in die.AllProcessors)
                {
                    if (!tmpCores.Contains(availableCore.ToString()))
                    {
                        processors.Add(availableCore);
                    }
                }
            }
            else
            {
                // Without the column, the device shares the die's own processor list.
                processors = die.AllProcessors;
            }
            
            return new CyDcDevice(partName, availability, processors, resources, die, series[seriesName]);
        }

        private static CyDcDeviceStatus GetDeviceStatus(string name)
        {
            // The map is built on the first call from every CyDcDeviceStatus member; an unknown
            // availability name throws KeyNotFoundException.
            if (DeviceStatusLookup == null)
            {
                DeviceStatusLookup = new Dictionary<string, CyDcDeviceStatus>(StringComparer.OrdinalIgnoreCase);
                foreach (CyDcDeviceStatus status in Enum.GetValues(typeof(CyDcDeviceStatus)))
                {
                    DeviceStatusLookup.Add(status.ToString(), status);
                }
            }
            return DeviceStatusLookup[name];
        }

        #endregion

    }
}
