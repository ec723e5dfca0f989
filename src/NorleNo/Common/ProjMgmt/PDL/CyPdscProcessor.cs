/*
 * Checks a parsed pack description against a set of approved items and turns the approved parts
 * into a file list with build targets for one device. EvaluateConditions resolves the pack's
 * conditions recursively. It shares an "unknown" map and a "satisfied" map across that recursion,
 * and it can also record which components each satisfied condition depends on. GetFiles takes a
 * set of condition IDs, such as the one EvaluateConditions() returns, and keeps the approved
 * components whose conditions are in that set. AddFiles then gives each kept file a CyBuildType,
 * which UpdateBuildTypeFilters narrows to processors, cores and toolchains by walking condition
 * filters and their nested conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.PDL
{
    /// <summary>
    /// Every evaluation reads the two fields below, which are assigned only in the constructor, so
    /// one processor answers for one pack and one approval set.
    /// </summary>
    public class CyPdscProcessor
    {
        /// <summary>
        /// Source of the Conditions, Components and Devices sections read by every method here.
        /// </summary>
        private readonly ObnoVik m_packFile;
        /// <summary>
        /// Supplies ApprovedComponents for component and bundle matching, and ApprovedFilters,
        /// which maps attribute keys to allowed string values.
        /// </summary>
        private readonly CyPdscApprovedItems m_approved;

        /// <summary>
        /// Private, so instances come only from the Create overloads.
        /// </summary>
        private CyPdscProcessor(ObnoVik file, CyPdscApprovedItems approved)
        {
            m_packFile = file;
            m_approved = approved;
        }

        /// <summary>
        /// Parses the string with ObnoVik.Parse; on failure the parse error is passed on in the
        /// result and no processor is built.
        /// </summary>
        public static CyRsltOrErr<CyPdscProcessor> Create(string packFile, CyPdscApprovedItems approved)
        {
            var res = ObnoVik.Parse(packFile);
            return res.IsOk ? new CyRsltOrErr<CyPdscProcessor>(new CyPdscProcessor(res.Value, approved)) : new CyRsltOrErr<CyPdscProcessor>(res.Error);
        }
        /// <summary>
        /// Overload for an already parsed file; it does no further checks.
        /// </summary>
        public static CyPdscProcessor Create(ObnoVik file, CyPdscApprovedItems approved)
        {
            return new CyPdscProcessor(file, approved);
        }

        /// <returns>Condition expression with satisfying component dependency list</returns>
        public Dictionary<string, IList<ComponentDependency>> EvaluateConditions(bool getComponentDependencies)
        {
            //Init only
            var satisfiedConditions = new Dictionary<string, IList<ComponentDependency>>();

            // A pack without a Conditions section yields an empty map.
            if (m_packFile.Conditions != null)
            {
                //Init only
                var unknownConditions = new Dictionary<string, ObnoVik.ConditionType>();

                // Every condition is registered by ID before any is checked, so a condition can
                // resolve references to conditions declared after it. Dictionary.Add throws on a
                // duplicate ID.
                foreach (var condition in m_packFile.Conditions.Conditions)
                {
                    unknownConditions.Add(condition.ID, condition);
                }

                // Conditions already resolved by an earlier recursion return at once. One that
                // failed is evaluated again here, because failures are not cached.
                foreach (var condition in m_packFile.Conditions.Conditions)
                {
                    CheckIfConditionSatisfied(condition, unknownConditions, satisfiedConditions, getComponentDependencies);
                }
            }

            // Values are null unless dependencies were collected, and even then a satisfied
            // condition with nothing to record maps to null.
            return satisfiedConditions;
        }

        /// <summary>
        /// Uses non-collecting mode, so a condition stops at its first failed require filter.
        /// </summary>
        public HashSet<string> EvaluateConditions()
        {
            return new HashSet<string>(EvaluateConditions(false).Keys);
        }

        /// <summary>
        /// A condition holds when it has at least one filter, every require filter passes, at least
        /// one accept filter passes if there are any, and no deny filter passes. On success it is
        /// stored in satisfiedConditions with its dependency list.
        /// </summary>
        private bool CheckIfConditionSatisfied(ObnoVik.ConditionType cond, Dictionary<string, ObnoVik.ConditionType> unknownConditions,
                                                Dictionary<string, IList<ComponentDependency>> satisfiedConditions, bool getComponentDependencies)
        {
            // Removing the ID before looking at the filters stops cycles. A condition that refers
            // back to itself, directly or through others, no longer finds itself in
            // unknownConditions, so that reference counts as false.
            unknownConditions.Remove(cond.ID);

            // Memoised result from an earlier visit.
            if (satisfiedConditions.Keys.Contains(cond.ID))
                return true;

            // required starts true and is AND-ed; accepted and denied start false and are OR-ed;
            // acceptCount tells whether any accept filter exists.
            int acceptCount = 0;
            bool accepted = false;
            bool required = true;
            bool denied = false;

            // Stays null unless dependency collection adds an entry.
            List<ComponentDependency> componentDependency = null;

            foreach (var pair in cond.Filters)
            {
                var criteria = pair.Item1;
                var filter = pair.Item2;
                bool res = true;

                // The filter refers to another condition by ID.
                if (filter.Condition != null)
                {
                    string conditionName = filter.Condition;
                    if (!satisfiedConditions.Keys.Contains(conditionName))
                    {
                        // An ID that is not yet satisfied and is no longer (or never was) in
                        // unknownConditions evaluates false. This covers undefined IDs, conditions
                        // that already failed, and ones still being evaluated up the call stack.
                        res = unknownConditions.ContainsKey(conditionName) &&
                              CheckIfConditionSatisfied(unknownConditions[conditionName], unknownConditions, satisfiedConditions, getComponentDependencies);
                    }
                    else
                    {
                        res = true;
                    }

                    // After the recursion above, a satisfied referenced condition may have a
                    // dependency list, which is attached here as a nested node. TryGetValue leaves
                    // null when the reference failed or recorded nothing.
                    if (getComponentDependencies)
                    {
                        IList<ComponentDependency> dependencies;
                        satisfiedConditions.TryGetValue(conditionName, out dependencies);

                        if (dependencies != null)
                        {
                            if (componentDependency == null)
                                componentDependency = new List<ComponentDependency>();

                            componentDependency.Add(new ComponentDependency(criteria, dependencies));
                        }
                    }
                }

                // The filter's own attributes must also pass; the short-circuit skips them when
                // the condition reference already failed.
                res = res && CheckIfFilterSatisfied(filter, criteria);

                if (!res) //Check for component which is not approved before we can further filter it
                {
                    // Only filters naming both Cclass and Cgroup can match a pack component;
                    // otherwise this is null and the filter stays failed.
                    var compDependency = GetDependingComponent(m_packFile.Components.Components, filter);
                    if (compDependency != null)
                    {
                        // In collecting mode, a failed filter that names a pack component counts
                        // as passed unless it is a deny, and the filter is recorded as a
                        // dependency. Example: a failing require filter for a component in the
                        // pack yields res true plus a ComponentDependency for that filter.
                        if (getComponentDependencies)
                        {
                            res = criteria != ObnoVik.ConditionType.Criteria.deny;

                            if (componentDependency == null)
                                componentDependency = new List<ComponentDependency>();

                            componentDependency.Add(new ComponentDependency(criteria, filter));
                        }
                        else
                        {
                            // Outside collecting mode, the filter becomes a bundle descriptor
                            // (when Cbundle is set) and a component descriptor, and approval is
                            // checked with the true flag. Either descriptor matching any approved
                            // entry is enough.
                            CyPdscApprovedItems.ComponentData approvedBundle, approvedComponent;
                            GetComponentDataForFilter(filter, out approvedBundle, out approvedComponent);
                            
                            bool isApproved = false;
                            foreach (var componentData in m_approved.ApprovedComponents)
                            {
                                isApproved |= approvedBundle != null && componentData.IsComponentApproved(approvedBundle, true);
                                isApproved |= approvedComponent != null && componentData.IsComponentApproved(approvedComponent, true);

                                if (isApproved)
                                    break;
                            }

                            if (isApproved)
                            {
                                // An approved component passes when it has no condition or its
                                // condition is already satisfied.
                                if (compDependency.Condition == null ||
                                    satisfiedConditions.ContainsKey(compDependency.Condition))
                                {
                                    res = true;
                                }
                                else
                                {
                                    //Hardcoded for supporting autofix
                                    ObnoVik.ConditionType subCondition;
                                    // Otherwise its condition is evaluated now if it is still
                                    // unknown. A condition that failed or is still being evaluated
                                    // makes the filter fail.
                                    if (unknownConditions.TryGetValue(compDependency.Condition, out subCondition))
                                        res = CheckIfConditionSatisfied(subCondition, unknownConditions, satisfiedConditions, getComponentDependencies);
                                    else
                                        res = false;
                                }
                            }
                        }
                    }
                }

                // Folds this filter's result into the accumulator for its criterion. Example:
                // require true, accept false, accept true, deny false gives required true,
                // accepted true, acceptCount 2, denied false.
                switch (criteria)
                {
                    case ObnoVik.ConditionType.Criteria.require:
                        required &= res;

                        break;
                    case ObnoVik.ConditionType.Criteria.accept:
                        accepted |= res;
                        acceptCount++;

                        break;
                    case ObnoVik.ConditionType.Criteria.deny:
                        denied |= res;

                        break;
                }

                // Outside collecting mode a failed require cannot be undone, so the rest of the
                // filters are skipped. In collecting mode every filter is visited so that all
                // dependencies are gathered.
                if (!required && !getComponentDependencies)
                    break;
            }

            // A condition with an empty filter list is never satisfied.
            bool isSatisfied = cond.Filters.Count > 0 &&
                   required &&
                   (((acceptCount == 0) | accepted)) &&
                   !denied;

            // The stored list may be null; only the key is needed for the satisfied check.
            if (isSatisfied)
                satisfiedConditions[cond.ID] = componentDependency;

            return isSatisfied;
        }

        /// <summary>
        /// ANDs one check per attribute. A missing attribute passes, and &amp;= still runs every
        /// check. Attributes passed false compare exactly with no wildcard matching, and both
        /// version attributes use the criterion-aware comparison.
        /// </summary>
        private bool CheckIfFilterSatisfied(ObnoVik.FilterType filter, ObnoVik.ConditionType.Criteria criteria)
        {
            bool res = true;
            
            res &= CheckFilterItem(filter.CApiVersion, criteria, "Capiversion");
            res &= CheckFilterItem(filter.CBundle, "Cbundle");
            res &= CheckFilterItem(filter.CClass, "Cclass");
            res &= CheckFilterItem(filter.CGroup, "Cgroup");
            res &= CheckFilterItem(filter.CSub, "Csub");
            res &= CheckFilterItem(filter.CVariant, "Cvariant");
            res &= CheckFilterItem(filter.CVendor, "Cvendor");
            res &= CheckFilterItem(filter.CVersion, criteria, "Cversion");
            res &= CheckFilterItem(filter.DCore, "Dcore", false);
            res &= CheckFilterItem(filter.DEndian, "Dendian", false);
            res &= CheckFilterItem(filter.DFamily, "Dfamily");
            res &= CheckFilterItem(filter.DFpu, "Dfpu", false);
            res &= CheckFilterItem(filter.DMpu, "Dmpu", false);
            res &= CheckFilterItem(filter.DName, "Dname");
            res &= CheckFilterItem(filter.DSubFamily, "DsubFamily");
            res &= CheckFilterItem(filter.DVariant, "Dvariant");
            res &= CheckFilterItem(filter.DVendor, "Dvendor", false);
            res &= CheckFilterItem(filter.PName, "Pname", false);
            res &= CheckFilterItem(filter.TCompiler, "Tcompiler", false);
            res &= CheckFilterItem(filter.TOutput, "Toutput", false);

            return res;
        }

        /// <summary>
        /// Finds the first pack component described by the filter, or null when the filter lacks
        /// Cclass or Cgroup or nothing matches. A bundle group is considered only when the filter
        /// names a bundle and that bundle matches; then its first matching component is taken. A
        /// standalone component is matched against the component descriptor alone.
        /// </summary>
        public static ObnoVik.BundleType.ComponentType GetDependingComponent(IEnumerable<ObnoVik.ComponentGroup> groups, ObnoVik.FilterType filter)
        {
            ObnoVik.BundleType.ComponentType result = null;
            if (filter.CClass != null && filter.CGroup != null)
            {
                CyPdscApprovedItems.ComponentData bundleFilter, compFilter;
                GetComponentDataForFilter(filter, out bundleFilter, out compFilter);

                foreach (var componentGroup in groups)
                {
                    if (componentGroup.Bundle != null) //Bundle case
                    {
                        if (bundleFilter != null && bundleFilter.IsBundleApproved(componentGroup.Bundle, false))
                        {
                            foreach (var component in componentGroup.Bundle.Components)
                            {
                                if (compFilter.IsBundledComponentApproved(component, false))
                                {
                                    result = component;
                                    break;
                                }
                            }
                        }
                    }
                    else if (componentGroup.Component != null) //Individual component case
                    {
                        if (compFilter.IsComponentApproved(componentGroup.Component, false))
                        {
                            result = componentGroup.Component;
                        }
                    }

                    // The first match ends the search, so declaration order decides between
                    // several matches.
                    if (result != null)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same matching over flat (bundle, component) pairs, returning the matching pair itself. A
        /// pair with no bundle matches only when the filter names no bundle and the component is an
        /// ObnoVik.ComponentType.
        /// </summary>
        public static Tuple<ObnoVik.BundleType, ObnoVik.BundleType.ComponentType> GetDependingComponent(IEnumerable<Tuple<ObnoVik.BundleType, ObnoVik.BundleType.ComponentType>> components, ObnoVik.FilterType filter)
        {
            Tuple<ObnoVik.BundleType, ObnoVik.BundleType.ComponentType> result = null;
            if (filter.CClass != null && filter.CGroup != null)
            {
                CyPdscApprovedItems.ComponentData bundleFilter, compFilter;
                GetComponentDataForFilter(filter, out bundleFilter, out compFilter);

                foreach (var componentGroup in components)
                {
                    var bundle = componentGroup.Item1;
                    var comp = componentGroup.Item2;
                    if (bundle != null) //Bundle case
                    {
                        // Both the bundle descriptor and the component descriptor must match.
                        if (bundleFilter != null && bundleFilter.IsBundleApproved(bundle, false) &&
                            compFilter.IsBundledComponentApproved(comp, false))
                            {
                                result = componentGroup;
                            }
                    }
                    else if (bundleFilter == null && comp is ObnoVik.ComponentType && //Individual component case
                            compFilter.IsComponentApproved((ObnoVik.ComponentType)comp, false))
                        {
                            result = componentGroup;
                        }

                    if (result != null)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Unset attributes become null in the descriptors. The bundle descriptor exists only when
        /// Cbundle is set and uses vendor, class, bundle and version. The component descriptor is
        /// always built from vendor, class, group, sub, variant, version and API version.
        /// </summary>
        private static void GetComponentDataForFilter(ObnoVik.FilterType filter, out CyPdscApprovedItems.ComponentData filterBundle, out CyPdscApprovedItems.ComponentData filterComp)
        {
            filterBundle = null;
            string cBundle = filter.CBundle;
            string cClass = filter.CClass != null ? filter.CClass.Value : null;
            string cGroup = filter.CGroup != null ? filter.CGroup.Value : null;
            string cCApiVersion = filter.CApiVersion != null ? filter.CApiVersion.Value : null;
            string cSub = filter.CSub != null ? filter.CSub.Value : null;
            string cVariant = filter.CVariant != null ? filter.CVariant.Value : null;
            string cVendor = filter.CVendor;
            string cVersion = filter.CVersion != null ? filter.CVersion.Value : null;
            if (filter.CBundle != null)
            {
                filterBundle = new CyPdscApprovedItems.ComponentData(cVendor, cClass, cBundle, cVersion);
            }
            filterComp = new CyPdscApprovedItems.ComponentData(cVendor, cClass, cGroup, cSub, cVariant, cVersion, cCApiVersion);
        }

        /// <summary>
        /// An absent value passes; otherwise the value is turned into text with
        /// CyBasic.GetEnumDescription and checked like any other value.
        /// </summary>
        private bool CheckFilterItem<T>(T? pdscValue, string key, bool canBeRegex) where T : struct, IComparable
        {
            return !pdscValue.HasValue || CheckFilterItem(CyBasic.GetEnumDescription(pdscValue.Value), key, canBeRegex);
        }

        /// <summary>
        /// A null value passes, and a key missing from ApprovedFilters fails. An exact match among
        /// the approved strings passes. With canBeRegex, a pack value containing '*', '?' or '[' is
        /// compiled as a .NET regular expression as written and passes when it matches anywhere
        /// inside any approved value.
        /// </summary>
        private bool CheckFilterItem(object pdscValue, string key, bool canBeRegex = true)
        {
            if (pdscValue == null)
                return true;

            ICollection<string> vals;
            if (!m_approved.ApprovedFilters.TryGetValue(key, out vals))
                return false;

            var val = pdscValue.ToString();
            if (vals.Contains(val))
                return true;

            if (canBeRegex && (val.Contains('*') || val.Contains('?') || val.Contains('[')))
            {
                var valRegex = new Regex(val);

                return vals.Any(valCompare => valRegex.IsMatch(valCompare));
            }

            return false;
        }

        /// <summary>
        /// Both versions are cut at the first '-' or '+' and parsed with Version.Parse, which
        /// throws on text it cannot parse. Accept passes only on an exact match, and "1.2" and
        /// "1.2.0" differ because the build component is -1 versus 0. Require and deny fail when
        /// the pack version is greater than any approved one; an empty approved list fails for
        /// every criterion.
        /// </summary>
        private bool CheckFilterItem(ObnoVik.ConditionVersionType pdscValue, ObnoVik.ConditionType.Criteria criteria, string key)
        {
            if (pdscValue == null)
                return true;

            ICollection<string> vals;
            if (!m_approved.ApprovedFilters.TryGetValue(key, out vals))
                return false;

            char[] cuttingChars = { '-', '+' };
            var pdscVer = pdscValue.Value.Split(cuttingChars);

            var pdscVersion = Version.Parse(pdscVer[0]);
            bool incompatible = false, accepted = false;

            foreach (var val in vals)
            {
                var valVersions = val.Split(cuttingChars);

                var valVersion = Version.Parse(valVersions[0]);
                switch (criteria)
                {
                    // Example: pack "1.2.0-rc" becomes 1.2.0 and matches an approved "1.2.0", so
                    // it passes at once. With no match, incompatible makes the final result false.
                    case ObnoVik.ConditionType.Criteria.accept:
                        if (pdscVersion == valVersion) 
                            return true;

                        incompatible = true;
                        break;
                    case ObnoVik.ConditionType.Criteria.require:
                        // Example: with approved {"1.3.0", "1.1.0"}, pack 1.2.0 passes against
                        // 1.3.0 and then fails against 1.1.0.
                        if (pdscVersion > valVersion) 
                            return false;

                        accepted = true;
                        break;
                    case ObnoVik.ConditionType.Criteria.deny:
                        if (pdscVersion > valVersion) 
                            return false;

                        accepted = true;
                        break;
                }
            }

            return accepted && !incompatible;
        }

        /// <summary>
        /// Conditions are indexed by ID for AddFiles. Each approved component whose condition is in
        /// approvedConditions then adds its files, and bundled components count only inside an
        /// approved bundle. Finally the device's default header and define from the pack are
        /// attached.
        /// </summary>
        public CyPdscAcceptedFiles GetFiles(ICyDcDevice device, HashSet<string> approvedConditions, bool includeTemplates = false)
        {
            //Init only
            var addedFiles = new List<Tuple<string, CyBuildType, bool>>();
            var includeDirs = new HashSet<Tuple<string, CyBuildType>>();
            var conditions = new Dictionary<string, ObnoVik.ConditionType>();

            if (m_packFile.Conditions != null)
            {
                foreach (var condition in m_packFile.Conditions.Conditions)
                {
                    // Dictionary.Add throws here on a duplicate condition ID.
                    conditions.Add(condition.ID, condition);
                }
            }
            foreach (var compGroup in m_packFile.Components.Components)
            {
                if (compGroup.Bundle != null)
                {
                    // Bundle approval ignores conditions; each component in the bundle is then
                    // checked against approvedConditions.
                    if (IsBundleApproved(compGroup.Bundle))
                    {
                        foreach (var compType in compGroup.Bundle.Components)
                        {
                            if (IsBundledComponentApproved(compType, approvedConditions)) 
                                AddFiles(compType.Files, addedFiles, includeDirs, device, approvedConditions, conditions, includeTemplates);
                        }
                    }
                }
                else if (compGroup.Component != null && IsComponentApproved(compGroup.Component, approvedConditions))
                {
                    AddFiles(compGroup.Component.Files, addedFiles, includeDirs, device, approvedConditions, conditions, includeTemplates);
                }
            }
            // Null when no device family in the pack matches this device.
            var deviceInfo = GetDeviceProperties(device);
            ObnoVik.CompileType defaultCompilerOpts = null;
            if (deviceInfo != null)
            {
                // If several property groups carry a Compile entry, the last one wins.
                foreach (var devPropGroup in deviceInfo.DeviceProperties)
                {
                    if (devPropGroup.Compile != null)
                        defaultCompilerOpts = devPropGroup.Compile;
                }
            }

            #region Automatically add Default Header, Define

            // Paths are compared after CySysPath.Convert, so spelling differences it removes do
            // not cause a duplicate. If converting the header fails, found stays false and the
            // header is added anyway.
            if (defaultCompilerOpts != null && !string.IsNullOrEmpty(defaultCompilerOpts.Header))
            {
                bool found = false;
                var res1 = CySysPath.Convert(defaultCompilerOpts.Header);

                if (res1.IsOk)
                {
                    var path1 = res1.Value;
                    // Listed files whose path cannot be converted are skipped in the comparison.
                    for (int i = 0; !found && i < addedFiles.Count; i++)
                    {
                        var res2 = CySysPath.Convert(addedFiles[i].Item1);
                        if (res2.IsOk)
                            found = res2.Value.Equals(path1);
                    }
                }
                if (!found)
                    addedFiles.Add(Tuple.Create(defaultCompilerOpts.Header, CyBuildType.HEADER, false));
            }
            // Null when the device has no compile options; passed on unchanged.
            string def = defaultCompilerOpts != null ? defaultCompilerOpts.Define : null;
            #endregion
            return new CyPdscAcceptedFiles(addedFiles, includeDirs, def);
        }

        /// <summary>
        /// A family matches on either the marketing family name or the series name. Its properties
        /// are taken first and may be replaced by entries found under a subfamily whose DSubFamily
        /// equals the series name. They are then replaced by a direct device whose name equals the
        /// part number and has properties. A later matching family overrides an earlier one.
        /// </summary>
        private ObnoVik.DevicePropertiesGroup GetDeviceProperties(ICyDcDevice device)
        {
            ObnoVik.DevicePropertiesGroup deviceInfo = null;

            foreach (var familyType in m_packFile.Devices)
            {
                if (familyType.DFamily == device.MarketingSeries.MarketingFamily.Name ||
                    familyType.DFamily == device.MarketingSeries.Name) //Device Family and Variant Group are handeled as Marketing Family
                {
                    deviceInfo = familyType.Properties;

                    foreach (var subFamilyType in familyType.SubFamilies)
                    {
                        if (subFamilyType.DSubFamily == device.MarketingSeries.Name)
                        {
                            if (familyType.Properties != null)
                                deviceInfo = familyType.Properties;
                            
                            foreach (var devTypeSubFam in subFamilyType.Devices)
                            {
                                if (familyType.Properties != null)
                                    deviceInfo = devTypeSubFam.DeviceProperties;
                            }
                        }
                    }

                    foreach (var devType in familyType.Devices)
                    {
                        if (devType.Name.Value == device.PartNumber && devType.DeviceProperties != null)
                        {
                            deviceInfo = devType.DeviceProperties;
                        }
                    }
                }
            }
            return deviceInfo;
        }

        private bool IsBundleApproved(ObnoVik.BundleType bundle)
        {
            // Ignores conditions; matching any approved entry is enough.
            return m_approved.ApprovedComponents.Any(componentData => componentData.IsBundleApproved(bundle, false));
        }

        private bool IsComponentApproved(ObnoVik.ComponentType component, HashSet<string> approvedConditions)
        {
            // A component with a condition outside the approved set is rejected before the
            // approval list is consulted.
            if (component.Condition != null && !approvedConditions.Contains(component.Condition))
                return false;

            return m_approved.ApprovedComponents.Any(componentData => componentData.IsComponentApproved(component, false));
        }

        private bool IsBundledComponentApproved(ObnoVik.BundleType.ComponentType component, HashSet<string> approvedConditions)
        {
            if (component.Condition != null && !approvedConditions.Contains(component.Condition))
                return false;

            return m_approved.ApprovedComponents.Any(componentData => componentData.IsBundledComponentApproved(component, false));
        }

        /// <summary>
        /// Templates are skipped unless includeTemplates is set. Template and config files are
        /// flagged for overwrite. A file with no condition, or whose (possibly remapped) condition
        /// is approved, is kept: include-category entries go to includeDirs with trimmed names, and
        /// all others go to addedFiles.
        /// </summary>
        private void AddFiles(IList<ObnoVik.FileType> pdscFiles, IList<Tuple<string, CyBuildType, bool>> addedFiles, 
                               ISet<Tuple<string, CyBuildType>> includeDirs, ICyDcDevice device, 
                               HashSet<string> approvedConditions, Dictionary<string, ObnoVik.ConditionType> conditions,
                               bool includeTemplates)
        {
            // Maps a file condition ID to a replacement ID. It is applied only under the rule at
            // the cond assignment below.
            var hardcodedConditionsForSeres = new Dictionary<string, string>
            {
                {"S6E1A11B ARMCC", "S6E1A11C ARMCC"},
                {"S6E1A12B ARMCC", "S6E1A12C ARMCC"},
                {"S6E1B34E ARMCC", "S6E1B34F ARMCC"},
                {"S6E1B36E ARMCC", "S6E1B36F ARMCC"}
            };
            // Empty when the device lacks the FLASH_BOOTLOADER resource, and an empty value turns
            // off the remapping below.
            string deviceType = device.HasResource(CyDevCatRsc.FLASH_BOOTLOADER) ? device.GetResource(CyDevCatRsc.FLASH_BOOTLOADER).StringValue : string.Empty;
            
            foreach (var pdscFile in pdscFiles)
            {
                bool overwrite = false;
                if (pdscFile.Attr != ObnoVik.FileAttributeType.template ||
                    includeTemplates)
                {
                    if (pdscFile.Attr == ObnoVik.FileAttributeType.template || pdscFile.Attr == ObnoVik.FileAttributeType.config)
                        overwrite = true;

                    // Remaps only when the device value is non-empty, the file's condition does
                    // not start with it, and the condition is a key in the table; otherwise the
                    // file's own condition is used.
                    string cond = pdscFile.Condition != null && !string.IsNullOrEmpty(deviceType) && 
                                !pdscFile.Condition.StartsWith(deviceType) && hardcodedConditionsForSeres.ContainsKey(pdscFile.Condition) ? 
                                hardcodedConditionsForSeres[pdscFile.Condition] : pdscFile.Condition;

                    if (cond == null || approvedConditions.Contains(cond))
                    {
                        // The lookup uses the remapped ID, which must be declared in the pack
                        // because the indexer throws on a missing key.
                        var flags = pdscFile.Condition != null ? conditions[cond] : null;
                        // Only an upper-case ".S" extension is treated as C source for the build
                        // type; the include check below still uses the file's declared category.
                        var category = System.IO.Path.GetExtension(pdscFile.Name) == ".S" ? ObnoVik.FileCategoryType.sourceC : pdscFile.Category;
                        var buildType = GetBuildType(category, device, flags, conditions);
                        if (ObnoVik.FileCategoryType.include == pdscFile.Category)
                            includeDirs.Add(Tuple.Create(pdscFile.Name.Trim(), buildType));
                        else
                            addedFiles.Add(Tuple.Create(pdscFile.Name, buildType, overwrite));
                    }
                }
            }
        }

        /// <summary>
        /// The build type's three sets come from the file's condition and stay null when that
        /// condition, including its nested references, sets no restriction of that kind. The final
        /// argument is always null here.
        /// </summary>
        private CyBuildType GetBuildType(ObnoVik.FileCategoryType categoryType, ICyDcDevice device,
                            ObnoVik.ConditionType conditions,
                            Dictionary<string, ObnoVik.ConditionType> allConditions)
        {
            var fileType = GetFileType(categoryType);

            CySet<CyDcProcessorType> processors;
            CySet<CyDcProcessor> cores;
            CySet<string> toolchains;
            UpdateBuildTypeFilters(conditions, allConditions, device, out processors, out cores, out toolchains);

            return new CyBuildType(fileType, processors, cores, toolchains, null);
        }

        /// <summary>
        /// Direct filters build the sets first, then referenced conditions are evaluated
        /// recursively and merged in. Accept filters whose attributes fail CheckIfFilterSatisfied
        /// are ignored.
        /// </summary>
        private void UpdateBuildTypeFilters(ObnoVik.ConditionType conditions,
                                            Dictionary<string, ObnoVik.ConditionType> allConditions,
                                            ICyDcDevice device,
                                            out CySet<CyDcProcessorType> processors,
                                            out CySet<CyDcProcessor> cores,
                                            out CySet<string> toolchains)
        {
            processors = null;
            cores = null;
            toolchains = null;

            // Each tracker starts at accept and switches to require after the first non-accept
            // filter of its kind, even a deny. Accept filters are applied only while the tracker
            // is still accept. Dcore and Dname share one tracker because both feed the processors
            // set.
            var dCoreCriteria    = ObnoVik.ConditionType.Criteria.accept;   
            var pNameCriteria    = ObnoVik.ConditionType.Criteria.accept;
            var toolchainsCriteria = ObnoVik.ConditionType.Criteria.accept;

            if (conditions != null)
            {
                IList<Tuple<ObnoVik.ConditionType.Criteria, ObnoVik.FilterType>> conditionalConditions = 
                    new List<Tuple<ObnoVik.ConditionType.Criteria, ObnoVik.FilterType>>();

                foreach (var pair in conditions.Filters)
                {
                    var criteria = pair.Item1;
                    var cond = pair.Item2;
                
                    if (criteria == ObnoVik.ConditionType.Criteria.accept && !CheckIfFilterSatisfied(cond, criteria)) // Just for accept check preconditions
                        continue;

                    if (cond.DCore != null)
                    {
                        if (dCoreCriteria == ObnoVik.ConditionType.Criteria.accept || criteria != ObnoVik.ConditionType.Criteria.accept)
                        {
                            UpdateDCoreFilter(ref processors, pair);
                            if (criteria != ObnoVik.ConditionType.Criteria.accept)
                                dCoreCriteria = ObnoVik.ConditionType.Criteria.require;
                        }
                    }
                    if (cond.DName != null)
                    {
                        if (dCoreCriteria == ObnoVik.ConditionType.Criteria.accept || criteria != ObnoVik.ConditionType.Criteria.accept)
                        {
                            UpdateDNameFilter(ref processors, device, pair);
                            if (criteria != ObnoVik.ConditionType.Criteria.accept)
                                dCoreCriteria = ObnoVik.ConditionType.Criteria.require;
                        }
                    }
                    if (cond.PName != null)
                    {
                        if (pNameCriteria == ObnoVik.ConditionType.Criteria.accept || criteria != ObnoVik.ConditionType.Criteria.accept)
                        {
                            UpdatePNameFilter(ref cores, pair);
                            if (criteria != ObnoVik.ConditionType.Criteria.accept)
                                pNameCriteria = ObnoVik.ConditionType.Criteria.require;
                        }
                    }

                    if (cond.TCompiler != null)
                    {
                        if (toolchainsCriteria == ObnoVik.ConditionType.Criteria.accept || criteria != ObnoVik.ConditionType.Criteria.accept)
                        {
                            UpdateTCompilerName(ref toolchains, pair);
                            if (criteria != ObnoVik.ConditionType.Criteria.accept)
                                toolchainsCriteria = ObnoVik.ConditionType.Criteria.require;
                        }
                    }

                    // Referenced conditions are held back until the direct filters have built the
                    // base sets that the merge needs.
                    if (cond.Condition != null)
                    {
                        conditionalConditions.Add(pair);
                    }
                }

                foreach (var pair in conditionalConditions)
                {
                    var criteria = pair.Item1;
                    var nextCondition = pair.Item2;

                    CySet<CyDcProcessorType> cond1;
                    CySet<CyDcProcessor> cond2;
                    CySet<string> cond3;
                    // The referenced ID must exist in allConditions, because the indexer throws
                    // otherwise.
                    UpdateBuildTypeFilters(allConditions[nextCondition.Condition], allConditions, device, out cond1, out cond2, out cond3);

                    InterectFilterLists(ref processors, ref dCoreCriteria, cond1, criteria);
                    InterectFilterLists(ref cores, ref pNameCriteria, cond2, criteria);
                    InterectFilterLists(ref toolchains, ref toolchainsCriteria, cond3, criteria);
                }
            }
        }

        /// <summary>
        /// A null subItems changes nothing, and a null mainItems takes subItems together with their
        /// criterion. With equal criteria, accept uses the union and the others use the
        /// intersection; a main accept set is replaced by non-accept subItems; a main non-accept
        /// set ignores accept subItems. Example: require {M0, M4} with require {M4, M7} gives {M4}.
        /// </summary>
        private static void InterectFilterLists<T>(ref CySet<T> mainItems,
                                    ref ObnoVik.ConditionType.Criteria mainCriteria,
                                    CySet<T> subItems,
                                    ObnoVik.ConditionType.Criteria subCriteria)
        {
            if (subItems != null)
            {
                if (mainItems != null)
                {
                    if (mainCriteria == subCriteria)
                    {
                        var facts = mainCriteria == ObnoVik.ConditionType.Criteria.accept ? mainItems.Union(subItems) : mainItems.Intersect(subItems);
                        var newMainItems = new CySet<T>();
                        newMainItems.AddRange(facts);
                        mainItems = newMainItems;
                    }
                    else if (mainCriteria == ObnoVik.ConditionType.Criteria.accept)
                    {
                        mainItems = subItems;
                    }
                }
                else
                {
                    mainItems = subItems;
                    mainCriteria = subCriteria;
                }
            }
        }

        /// <summary>
        /// Applies this filter's criterion to every usable processor type of the device; the Dname
        /// value itself is not read here.
        /// </summary>
        private static void UpdateDNameFilter(ref CySet<CyDcProcessorType> processors, ICyDcDevice device, Tuple<ObnoVik.ConditionType.Criteria, ObnoVik.FilterType> condition)
        {
            foreach (var devProc in device.UsableProcessors)
            {
                UpdateDCoreFilter(devProc.Type, ref processors, condition);
            }
        }

        private static void UpdateDCoreFilter(ref CySet<CyDcProcessorType> processors, Tuple<ObnoVik.ConditionType.Criteria, ObnoVik.FilterType> condition)
        {
            // Cores that GetProcessor does not map become NoTarget.
            CyDcProcessorType proc = GetProcessor(condition.Item2.DCore.Value);
            UpdateDCoreFilter(proc, ref processors, condition);
        }

        /// <summary>
        /// Accept and require add the processor. Deny on a null set first fills it with every
        /// CyDcProcessorType except NoTarget and then removes the processor. Example: deny CortexM0
        /// on null gives every type except NoTarget and CortexM0.
        /// </summary>
        private static void UpdateDCoreFilter(CyDcProcessorType processor, ref CySet<CyDcProcessorType> processors, Tuple<ObnoVik.ConditionType.Criteria, ObnoVik.FilterType> condition)
        {
            switch (condition.Item1)
            {
                case ObnoVik.ConditionType.Criteria.accept:
                case ObnoVik.ConditionType.Criteria.require:
                    if (processors == null)
                        processors = new CySet<CyDcProcessorType>();
                    processors.Add(processor);
                    break;
                case ObnoVik.ConditionType.Criteria.deny:
                    if (processors == null)
                    {
                        processors = new CySet<CyDcProcessorType>();
                        foreach (CyDcProcessorType proc in Enum.GetValues(typeof(CyDcProcessorType)))
                        {
                            if (proc != CyDcProcessorType.NoTarget)
                                processors.Add(proc);
                        }
                    }
                    processors.Remove(processor);
                    break;
            }
        }

        private static void UpdatePNameFilter(ref CySet<CyDcProcessor> cores, Tuple<ObnoVik.ConditionType.Criteria, ObnoVik.FilterType> condition)
        {
            // A name that CreateFromName cannot parse gives a null processor.
            var res = CyDcProcessor.CreateFromName(condition.Item2.PName.Value);
            CyDcProcessor customDcProcessor = res.IsOk ? res.Value : null;

            switch (condition.Item1)
            {
                // Accept adds only a parsed processor but still creates the set.
                case ObnoVik.ConditionType.Criteria.accept:
                    if (cores == null)
                        cores = new CySet<CyDcProcessor>();

                    if (null != customDcProcessor)
                        cores.Add(customDcProcessor);

                    break;
                // Require on a null set starts it with this processor, even when it is null. On an
                // existing set it removes every entry that compares != to it.
                case ObnoVik.ConditionType.Criteria.require:
                    if (cores == null)
                    {
                        cores = new CySet<CyDcProcessor>();
                        cores.Add(customDcProcessor);
                    }
                    else
                    {
                        for (int i = cores.Count - 1; i >= 0; i--)
                        {
                            if (cores[i] != customDcProcessor)
                                cores.RemoveAt(i);
                        }
                    }
                    break;
                // Deny on a null set first fills it with four entries (core indices 0 to 3) for
                // every processor type except NoTarget, then removes this processor.
                case ObnoVik.ConditionType.Criteria.deny:
                    if (cores == null)
                    {
                        cores = new CySet<CyDcProcessor>();
                        foreach (CyDcProcessorType proc in Enum.GetValues(typeof(CyDcProcessorType)))
                        {
                            if (proc != CyDcProcessorType.NoTarget)
                                for (int core = 0; core < 4; core++)
                                    cores.Add(new CyDcProcessor(proc, core, true));
                        }
                    }
                    cores.Remove(customDcProcessor);
                    break;
            }
        }

        private static void UpdateTCompilerName(ref CySet<string> toolchains, Tuple<ObnoVik.ConditionType.Criteria, ObnoVik.FilterType> condition)
        {
            // Null for ANY and for every compiler without a generic toolchain name.
            var toolchainName = GetToolchainName(condition.Item2.TCompiler.Value);

            switch (condition.Item1)
            {
                // Accept adds every generic toolchain name from CyToolchainMgr for ANY, the mapped
                // name otherwise, and nothing for unmapped compilers.
                case ObnoVik.ConditionType.Criteria.accept:                    
                    if (toolchains == null)
                        toolchains = new CySet<string>();

                    if ((int)ObnoVik.CompilerEnumType.ANY == (int)condition.Item2.TCompiler.Value)
                    {
                        foreach (Tuple<Guid, string> genericToolchains in CyToolchainMgr.ALL_GENERIC_TOOLCHAINS)
                        {
                            toolchains.Add(genericToolchains.Item2);
                        }
                    }
                    else if (toolchainName != null)
                    {
                        toolchains.Add(toolchainName);
                    }
                    break;
                // Require on a null set builds it as accept would. On an existing set it keeps
                // only entries equal to the mapped name.
                case ObnoVik.ConditionType.Criteria.require:
                    if (toolchains == null)
                    {
                        toolchains = new CySet<string>();
                        if ((int)ObnoVik.CompilerEnumType.ANY == (int)condition.Item2.TCompiler.Value)
                        {
                            foreach (Tuple<Guid, string> genericToolchains in CyToolchainMgr.ALL_GENERIC_TOOLCHAINS)
                            {
                                toolchains.Add(genericToolchains.Item2);
                            }
                        }
                        else if (toolchainName != null)
                        {
                            toolchains.Add(toolchainName);
                        }
                    }
                    else
                    {
                        for (int i = toolchains.Count - 1; i >= 0; i--)
                        {
                            if (toolchains[i] != toolchainName)
                                toolchains.RemoveAt(i);
                        }
                    }
                    break;
                // Deny on a null set starts from every generic toolchain name, except for ANY,
                // which starts empty; then the mapped name is removed. Example: deny GCC on null
                // leaves every generic name except "ARM GCC Generic".
                case ObnoVik.ConditionType.Criteria.deny:
                    if (toolchains == null)
                    {
                        toolchains = new CySet<string>();
                        if (!((int)ObnoVik.CompilerEnumType.ANY == (int)condition.Item2.TCompiler.Value))
                        {
                            foreach (Tuple<Guid, string> genericToolchains in CyToolchainMgr.ALL_GENERIC_TOOLCHAINS)
                            {
                                toolchains.Add(genericToolchains.Item2);
                            }
                        }
                    }

                    if (toolchainName != null)
                        toolchains.Remove(toolchainName);
                    break;
            }
        }

        /// <summary>
        /// Every C and C++ source category maps to SOURCE_C. include, utility, image, other and any
        /// unlisted category fall back to OTHER.
        /// </summary>
        private static CyFileType GetFileType(ObnoVik.FileCategoryType categoryType)
        {
            switch (categoryType)
            {
                case ObnoVik.FileCategoryType.doc:
                    return CyFileType.DOC;
                case ObnoVik.FileCategoryType.header:
                    return CyFileType.HEADER;
                case ObnoVik.FileCategoryType.library:
                    return CyFileType.LIBRARY;
                case ObnoVik.FileCategoryType.Object:
                    return CyFileType.OBJECT;
                case ObnoVik.FileCategoryType.source:
                case ObnoVik.FileCategoryType.sourceC:
                case ObnoVik.FileCategoryType.sourceCpp:
                    return CyFileType.SOURCE_C;
                case ObnoVik.FileCategoryType.sourceAsm:
                    return CyFileType.SOURCE_ASM;
                case ObnoVik.FileCategoryType.linkerScript:
                    return CyFileType.LINKER_SCRIPT;
                case ObnoVik.FileCategoryType.include:
                case ObnoVik.FileCategoryType.utility:
                case ObnoVik.FileCategoryType.image:
                case ObnoVik.FileCategoryType.other:
                default:
                    return CyFileType.OTHER;
            }
        }

        /// <summary>
        /// Maps the five supported Cortex-M types to their pack core values, and anything else to
        /// other.
        /// </summary>
        internal static ObnoVik.DcoreEnum GetDcore(CyDcProcessorType processor)
        {
            switch (processor)
            {
                case CyDcProcessorType.CortexM0: return ObnoVik.DcoreEnum.CortexM0;
                case CyDcProcessorType.CortexM0p: return ObnoVik.DcoreEnum.CortexM0P;
                case CyDcProcessorType.CortexM3: return ObnoVik.DcoreEnum.CortexM3;
                case CyDcProcessorType.CortexM4: return ObnoVik.DcoreEnum.CortexM4;
                case CyDcProcessorType.CortexM7: return ObnoVik.DcoreEnum.CortexM7;
                default: return ObnoVik.DcoreEnum.other;
            }
        }

        /// <summary>
        /// Reverse of GetDcore; any other core becomes NoTarget, so GetProcessor(GetDcore(x))
        /// returns x for the five mapped types.
        /// </summary>
        internal static CyDcProcessorType GetProcessor(ObnoVik.DcoreEnum core)
        {
            switch (core)
            {
                case ObnoVik.DcoreEnum.CortexM0: return CyDcProcessorType.CortexM0;
                case ObnoVik.DcoreEnum.CortexM0P: return CyDcProcessorType.CortexM0p;
                case ObnoVik.DcoreEnum.CortexM3: return CyDcProcessorType.CortexM3;
                case ObnoVik.DcoreEnum.CortexM4: return CyDcProcessorType.CortexM4;
                case ObnoVik.DcoreEnum.CortexM7: return CyDcProcessorType.CortexM7;
                default: return CyDcProcessorType.NoTarget;
            }
        }

        /// <summary>
        /// Only GCC, ARMCC and IAR have generic toolchain names; the rest, including ANY, return
        /// null.
        /// </summary>
        internal static string GetToolchainName(ObnoVik.CompilerEnumType compiler)
        {
            switch (compiler)
            {
                case ObnoVik.CompilerEnumType.GCC:
                    return "ARM GCC Generic";
                case ObnoVik.CompilerEnumType.ARMCC:
                    return "ARM MDK Generic";
                case ObnoVik.CompilerEnumType.IAR:
                    return "ARM IAR Generic";
                case ObnoVik.CompilerEnumType.Tasking:
                case ObnoVik.CompilerEnumType.Cosmic:
                case ObnoVik.CompilerEnumType.Gpp:
                case ObnoVik.CompilerEnumType.ANY:
                default:
                    return null;
            }
        }
        
        #region Accessory classes
        /// <summary>
        /// One entry in a condition's dependency tree. It holds either a filter that named a pack
        /// component or the nested dependency list of a referenced condition; the other field stays
        /// null.
        /// </summary>
        public class ComponentDependency
        {
            public readonly ObnoVik.ConditionType.Criteria Criteria;
            public readonly ObnoVik.FilterType FilterType;
            /// <summary>
            /// Holds the same list instance that was stored for the referenced condition in the
            /// satisfied map.
            /// </summary>
            public readonly IList<ComponentDependency> NestedDependencies;

            public ComponentDependency(ObnoVik.ConditionType.Criteria criteria, ObnoVik.FilterType filterType)
            {
                Criteria = criteria;
                FilterType = filterType;
            }

            public ComponentDependency(ObnoVik.ConditionType.Criteria criteria, IList<ComponentDependency> nestedDependencies)
            {
                Criteria = criteria;
                NestedDependencies = nestedDependencies;
            }

            /// <summary>
            /// Shows the criterion, then the filter's condition ID or its component text, then the
            /// nested count when there is one. Example: a nested node with three children prints
            /// "require, , Count = 3".
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}, {1}{2}", 
                    Criteria, 
                    FilterType == null ? string.Empty : FilterType.Condition != null ? FilterType.Condition : FilterType.ToStringForComponent(), 
                    NestedDependencies != null ? string.Format(", Count = {0}", NestedDependencies.Count) : string.Empty);
            }
        }
        #endregion
    }
}
