/*
 * Builds, from default filter templates, default component dictionaries, a device and optional
 * schematic drivers and software packages, a map from filter key to accepted values and a
 * read-only list of approved components. Filter values written as bracketed templates are resolved
 * against the device's parameters, names, processors and catalog resources. Each default component
 * also feeds its key/value pairs into the same filter map. Drivers and packages become further
 * ComponentData entries. ComponentData then tests a candidate bundle or component against one
 * approved entry: string fields must match exactly, and versions must share the major number and
 * not be lower. All work happens in the constructor, and the two public fields are not recomputed
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.PDL
{
    public class CyPdscApprovedItems
    {
        /// <summary>
        /// Serves both as the filter key that collects driver groups and as the dictionary key that
        /// ComponentData(dict) maps to Group.
        /// </summary>
        private const string GROUP_KEY = "Cgroup";

        /// <summary>
        /// Filter values equal to one of these templates are replaced by a value taken from the
        /// device.
        /// </summary>
        private const string TEMPLATE_FPU         = "[FPU]";
        private const string TEMPLATE_MPU         = "[MPU]";
        private const string TEMPLATE_PROCESSORS  = "[ProcessorTypes]";
        private const string TEMPLATE_CORES       = "[CoreNames]";
        /// <summary>
        /// Prefix only: a full template reads "[DevCatRsc." followed by a CyDevCatRsc name and one
        /// closing character, which the default branch strips.
        /// </summary>
        private const string TEMPLATE_DEVCATRSC   = "[DevCatRsc.";
        private const string TEMPLATE_NAME_DEVICE = "[DeviceName]";
        private const string TEMPLATE_NAME_SERIES = "[SeriesName]";
        private const string TEMPLATE_NAME_FAMILY = "[FamilyName]";
        private const string TEMPLATE_NAME_DIE    = "[DieName]";
        private const string TEMPLATE_NAME_ARCH   = "[ArchitectureName]";

        /// <summary>
        /// Class and vendor stamped on every component built from a schematic driver.
        /// </summary>
        internal const string CLASS = "PDL";
        internal const string VENDOR = "Galdenia:19";

        /// <summary>
        /// The dictionary itself stays mutable; values are HashSets, except that the group entry is
        /// a List when no default filter or component supplied "Cgroup".
        /// </summary>
        public IDictionary<string, ICollection<string>> ApprovedFilters;
        /// <summary>
        /// Exposed through a ReadOnlyCollection wrapper, so callers cannot add or remove entries.
        /// </summary>
        public IList<ComponentData> ApprovedComponents;
        
        public CyPdscApprovedItems(CyPdscDefaults defaults, ICyDcDevice device, IEnumerable<CySchematicComponentData> schematicDrivers, IEnumerable<CyPdlSwPackage> packages)
            :this(defaults.DefaultFilters, defaults.DefaultComponents, device, schematicDrivers, packages)
        {
        }

        /// <summary>
        /// Default filters may repeat a key; their resolved values are merged into one set per key.
        /// </summary>
        public CyPdscApprovedItems(List<KeyValuePair<string, string>> defaultFilters, List<Dictionary<string, string>> defaultComponents, ICyDcDevice device, IEnumerable<CySchematicComponentData> schematicDrivers, IEnumerable<CyPdlSwPackage> packages)
        {
            var filters = new Dictionary<string, ICollection<string>>();
            var comps = new List<ComponentData>();

            foreach (var filter in defaultFilters)
            {
                ICollection<string> col;
                var val = filter.Value;
                // Only the text "none", in any letter case, means no FPU; any other value,
                // including null, gives the FPU string.
                var noFpu = string.Equals(device.DeviceParams.FloatingPoint, "none", StringComparison.InvariantCultureIgnoreCase);
                switch (val)
                {
                    case TEMPLATE_FPU:
                        col = new[] { noFpu ? ObnoVik.ConvertDfpuEnumToString(ObnoVik.DfpuEnum.NO_FPU) : ObnoVik.ConvertDfpuEnumToString(ObnoVik.DfpuEnum.FPU) };
                        break;
                    case TEMPLATE_MPU:
                        col = new[] { device.DeviceParams.MemoryProtection ? ObnoVik.ConvertDmpuEnumToString(ObnoVik.DmpuEnum.MPU) : ObnoVik.ConvertDmpuEnumToString(ObnoVik.DmpuEnum.NO_MPU) };
                        break;
                    case TEMPLATE_PROCESSORS:
                        // A HashSet, so processors of the same type yield one core-type string.
                        col = new HashSet<string>();
                        foreach (var procDevice in device.UsableProcessors)
                        {
                            string dcore = ObnoVik.ConvertDcoreEnumToString(CyPdscProcessor.GetDcore(procDevice.Type));
                            col.Add(dcore);
                        }
                        break;
                    case TEMPLATE_CORES:
                        col = new HashSet<string>();
                        foreach (var procDevice in device.UsableProcessors)
                        {
                            string corname = procDevice.ToString();
                            col.Add(corname);
                        }
                        break;
                    case TEMPLATE_NAME_DEVICE:
                        col = new[] { device.PartNumber };
                        break;
                    case TEMPLATE_NAME_SERIES:
                        col = new[] { device.MarketingSeries.Name };
                        break;
                    case TEMPLATE_NAME_FAMILY:
                        col = new[] { device.MarketingSeries.MarketingFamily.Name };
                        break;
                    case TEMPLATE_NAME_DIE:
                        col = new[] { device.HardwareDie.Name };
                        break;
                    case TEMPLATE_NAME_ARCH:
                        col = new[] { device.HardwareDie.HardwareArchitecture.Name };
                        break;
                    default:
                        // The length check requires at least one character between the prefix and
                        // the last character. Example: "[DevCatRsc.Foo]" becomes "Foo]" after
                        // Replace and "Foo" after Substring. If "Foo" does not parse as
                        // CyDevCatRsc or the device has no such resource, the stripped "Foo" is
                        // kept, not the original template.
                        if (val.StartsWith(TEMPLATE_DEVCATRSC) && val.Length > (TEMPLATE_DEVCATRSC.Length + 1))
                        {
                            val = val.Replace(TEMPLATE_DEVCATRSC, "");
                            val = val.Substring(0, val.Length - 1);
                            CyDevCatRsc devCatRsc;
                            if (Enum.TryParse(val, out devCatRsc))
                            {
                                var devcatResource = device.GetResource(devCatRsc);
                                if (devcatResource != null)
                                    val = devcatResource.StringValue;
                            }
                        }
                        // A value that matches no template, or a too-short DevCatRsc prefix,
                        // passes through unchanged.
                        col = new[] { val };
                        break;
                }

                ICollection<string> existing;
                // The first occurrence of a key creates its set; later occurrences add to it, so
                // duplicate values collapse.
                if (!filters.TryGetValue(filter.Key, out existing))
                {
                    filters.Add(filter.Key, existing = new HashSet<string>());
                }

                foreach (var s in col)
                {
                    existing.Add(s);
                }
            }

            foreach (var comp in defaultComponents)
            {
                comps.Add(new ComponentData(comp));

                // Every key/value pair of a default component also becomes a filter value, so
                // component fields such as "Cgroup" or "Cvendor" are searchable as filters.
                foreach (var kvp in comp)
                {
                    ICollection<string> existing;
                    if (!filters.TryGetValue(kvp.Key, out existing))
                    {
                        filters.Add(kvp.Key, existing = new HashSet<string>());
                    }

                    existing.Add(kvp.Value);
                }
            }

            ICollection<string> groups;
            // Ensures a group collection exists before drivers add to it. When it is created here
            // it is a List, so repeated driver groups are kept as duplicates.
            if (!filters.TryGetValue(GROUP_KEY, out groups))
            {
                filters.Add(GROUP_KEY, groups = new List<string>());
            }

            if (null != schematicDrivers)
            {
                foreach (var driver in schematicDrivers)
                {
                    // A driver without a version gives a null Version, which the version check
                    // treats as no constraint.
                    string cversion = null != driver.Version ? driver.Version.AsNumber : null;
                    ComponentData comp;
                    // Drivers with a bundle give a bundle-shaped entry, and their group is not
                    // added to the group filter.
                    if (!string.IsNullOrEmpty(driver.Bundle))
                    {
                        comp = new ComponentData(VENDOR, CLASS, driver.Bundle, cversion);
                    }
                    else
                    {
                        comp = new ComponentData(VENDOR, CLASS, driver.Group, driver.Sub, driver.Variant, cversion, null);
                        groups.Add(driver.Group);
                    }
                    comps.Add(comp);
                }
            }

            if (null != packages)
            {
                // Removes only consecutive repeats of the same bundle. Example: packages with
                // bundles B1, B1, B2, B1 add B1, B2, B1, each followed by that package's own
                // component entry.
                ComponentData lastBundle = null;
                foreach (var pkg in packages)
                {
                    if (null != pkg.CBundle)
                    {
                        var comp = new ComponentData(pkg.CVendor, pkg.CClass, pkg.CBundle, pkg.CVersion);
                        if (null == lastBundle || !lastBundle.BundleEqual(comp))
                        {
                            comps.Add(comp);
                            lastBundle = comp;
                        }
                    }
                    // Every package adds a component entry, whether or not it belongs to a bundle.
                    var comp2 = new ComponentData(pkg.CVendor, pkg.CClass, pkg.CGroup, pkg.CSub, pkg.CVariant, pkg.CVersion, pkg.CApiVersion);
                    comps.Add(comp2);
                }
            }

            ApprovedFilters = filters;
            ApprovedComponents = new ReadOnlyCollection<ComponentData>(comps);
        }

        [DebuggerDisplay("{DebuggerDisplay,nq}")]
        public class ComponentData
        {
            private readonly string Vendor;
            private readonly string Bundle;
            private readonly string Class;
            private readonly string Group;
            private readonly string Sub;
            private readonly string Variant;
            private readonly string Version;
            private readonly string ApiVersion;

            public ComponentData(string vendor, string clas, string bundle, string version)
            {
                Vendor = vendor;
                Class = clas;
                Bundle = bundle;
                Version = version;
            }

            public ComponentData(string vendor, string clas, string group, string sub, string variant, string version, string apiVersion)
            {
                Vendor = vendor;
                Class = clas;
                Group = group;
                Sub = sub;
                Variant = variant;
                Version = version;
                ApiVersion = apiVersion;
            }

            /// <summary>
            /// Keys not listed are ignored, and keys that are absent leave their field null.
            /// </summary>
            public ComponentData(IDictionary<string, string> dict)
            {
                foreach (var kvp in dict)
                {
                    switch (kvp.Key)
                    {
                        case "Cvendor":
                            Vendor = kvp.Value;
                            break;
                        case "Cbundle":
                            Bundle = kvp.Value;
                            break;
                        case "Cclass":
                            Class = kvp.Value;
                            break;
                        case GROUP_KEY:
                            Group = kvp.Value;
                            break;
                        case "Csub":
                            Sub = kvp.Value;
                            break;
                        case "Cvariant":
                            Variant = kvp.Value;
                            break;
                        case "Cversion":
                            Version = kvp.Value;
                            break;
                        case "Capiversion":
                            ApiVersion = kvp.Value;
                            break;
                    }
                }
            }

            /// <summary>
            /// The &amp;= form runs every check even after one fails. The version check does not
            /// use missingIsWildcard, so an approved entry without a version accepts any bundle
            /// version.
            /// </summary>
            public bool IsBundleApproved(ObnoVik.BundleType bundle, bool missingIsWildcard = false)
            {
                bool isApproved = true;
                isApproved &= Check(bundle.CBundle, Bundle, missingIsWildcard);
                isApproved &= Check(bundle.CClass.Value, Class, missingIsWildcard);
                isApproved &= Check(bundle.CVendor, Vendor, missingIsWildcard);
                isApproved &= Check(bundle.CVersion, Version);
                return isApproved;
            }

            public bool IsComponentApproved(ObnoVik.ComponentType component, bool missingIsWildcard = false)
            {
                bool isApproved = true;
                isApproved &= Check(component.CVendor, Vendor, missingIsWildcard);
                isApproved &= Check(component.CClass.Value, Class, missingIsWildcard);
                isApproved &= Check(component.CVersion, Version);
                // Group, sub, variant and API version are checked through
                // IsBundledComponentApproved, using the same wildcard setting.
                isApproved &= IsBundledComponentApproved(component, missingIsWildcard);
                return isApproved;
            }

            /// <summary>
            /// Here this instance is the approved side and compData is the candidate. Bundle is not
            /// compared. Candidate version strings are wrapped so that the same major/minimum
            /// version rule applies to them.
            /// </summary>
            public bool IsComponentApproved(ComponentData compData, bool missingIsWildcard = false)
            {
                bool isApproved = true;
                isApproved &= Check(compData.Vendor, Vendor, missingIsWildcard);
                isApproved &= Check(compData.Class, Class, missingIsWildcard);
                var cVersion = compData.Version != null ? new ObnoVik.ComponentVersionType(compData.Version) : null;
                isApproved &= Check(cVersion, Version);
                isApproved &= Check(compData.Group, Group, missingIsWildcard);
                isApproved &= Check(compData.Sub, Sub, missingIsWildcard);
                isApproved &= Check(compData.Variant, Variant, missingIsWildcard);
                cVersion = compData.ApiVersion != null ? new ObnoVik.ComponentVersionType(compData.ApiVersion) : null;
                isApproved &= Check(cVersion, ApiVersion);
                return isApproved;
            }

            public bool IsBundledComponentApproved(ObnoVik.BundleType.ComponentType component, bool missingIsWildcard = false)
            {
                bool isApproved = true;
                isApproved &= Check(component.CGroup.Value, Group, missingIsWildcard);
                // A missing CSub or CVariant is passed as null, which counts as a match whatever
                // the approved value is.
                isApproved &= Check(component.CSub != null ? component.CSub.Value : null, Sub, missingIsWildcard);
                isApproved &= Check(component.CVariant != null ? component.CVariant.Value: null, Variant, missingIsWildcard);
                isApproved &= Check(component.CApiVersion, ApiVersion);
                return isApproved;
            }

            /// <summary>
            /// A null candidate value always matches. A null approved value matches only when
            /// missingIsWildcard is true. Otherwise the match is an exact, case-sensitive string
            /// comparison. Example: "Driver" against "driver" is false.
            /// </summary>
            private static bool Check(string pdscValue, string approvedValue, bool missingIsWildcard)
            {
                if (pdscValue == null)
                    return true;
                if (approvedValue == null)
                    return missingIsWildcard;
                return pdscValue == approvedValue;
            }

            /// <summary>
            /// Either side null means no constraint. Only the text before the first '-' or '+' is
            /// compared. Example: candidate "2.1.0-beta" against approved "2.0.0" is accepted,
            /// because the major is the same and 2.1.0 is higher. "3.0.0" against "2.5.0" fails on
            /// the major number. System.Version treats "2.1" as lower than "2.1.0", and it throws
            /// on a version with one part only, such as "2", or on one that cannot be parsed.
            /// </summary>
            private static bool Check(ObnoVik.ComponentVersionType pdscValue, string approvedValue)
            {
                if (pdscValue == null)
                    return true;
                if (approvedValue == null)
                    return true;
                var splitChars = new[] { '-', '+' };
                var pdscValueParts = pdscValue.Value.Split(splitChars);
                var approvedValueParts = approvedValue.Split(splitChars);
                var pdscVerion = System.Version.Parse(pdscValueParts[0]);
                var approvedVersion = System.Version.Parse(approvedValueParts[0]);
                if (pdscVerion.Major != approvedVersion.Major)
                    return false;
                else
                    return pdscVerion >= approvedVersion;
            }

            /// <summary>
            /// Compares only the four bundle-identity fields, using exact string equality; Group,
            /// Sub, Variant and ApiVersion are ignored.
            /// </summary>
            public bool BundleEqual(ComponentData other)
            {
                return Vendor == other.Vendor && Class == other.Class && Bundle == other.Bundle && Version == other.Version;
            }
            
            /// <summary>
            /// Joins the non-null fields with ':' in the order Class, Bundle, Group, ApiVersion,
            /// Sub, Variant, Version, Vendor. Example: class "PDL", group "G" and version "1.0.0"
            /// show as "PDL:G:1.0.0". The text starts with ':' when Class is null and another field
            /// is set.
            /// </summary>
            public string DebuggerDisplay
            {
                get
                {
                    StringBuilder sb = new StringBuilder();
                    if (Class != null)
                        sb.AppendFormat("{0}", Class);
                    if (Bundle != null)
                        sb.AppendFormat(":{0}", Bundle);
                    if (Group != null)
                        sb.AppendFormat(":{0}", Group);
                    if (ApiVersion != null)
                        sb.AppendFormat(":{0}", ApiVersion);
                    if (Sub != null)
                        sb.AppendFormat(":{0}", Sub);
                    if (Variant != null)
                        sb.AppendFormat(":{0}", Variant);
                    if (Version != null)
                        sb.AppendFormat(":{0}", Version);
                    if (Vendor != null)
                        sb.AppendFormat(":{0}", Vendor);
                    return sb.ToString();
                }
            }
        }
    }
}
