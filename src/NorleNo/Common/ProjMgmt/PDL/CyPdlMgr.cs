/*
 * Finds a PDL pack's pdsc and manifest files in a directory and parses them through ObnoVik and
 * CyPdscProcessor. It uses them to pick the files to build for a device, list approved middleware
 * groups, check a schematic component's version against the pack, and tell PDL 2 from PDL 3. Most
 * paths resolve both files with FindPdlFilePath, ask the device for defaults keyed by the
 * manifest, build CyPdscApprovedItems from those defaults, then let a CyPdscProcessor evaluate
 * conditions and select files. Errors are returned inside CyRsltOrErr. CySchematicComponentData
 * carries either a bundle name or a group/sub/variant triple plus a version, and is turned into an
 * approval record before matching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;


namespace NorleNo.Common.ProjMgmt.PDL
{
    public static class CyPdlMgr
    {
        public const string PdlDriversCclassName = "PDL";
        public const string ATTRIBUTE_VALUE_STARTUP = "Startup";
        public const string ATTRIBUTE_KEY_CGROUP = "Cgroup";
        private const string GALDENIA_PDL_PDSC = "Galdenia.PDL.pdsc";
        private const string MANIFEST_XML = "manifest.xml";
        public const string DEFINE_CREATOR_GENERATED = "CY_PRIVONO_CREATOR_USED=1";
        public const string TOOLS_CCLASS = "Tools";
        /// <summary>
        /// Vendor value given to every ComponentData built from schematic data in
        /// ConvertSchematicDataToComponentData.
        /// </summary>
        private const string PDL_VENDOR = "Galdenia:19";

        #region MiddlewareHelpers
        /// <summary>
        /// Pairs the component groups approved as middleware with the condition map produced by
        /// EvaluateConditions(true) in GetMiddlewareSet.
        /// </summary>
        public class MiddlewareSet
        {
            public readonly IList<ObnoVik.ComponentGroup> Components;
            public readonly Dictionary<string, IList<CyPdscProcessor.ComponentDependency>> ValidConditions;

            public MiddlewareSet(IList<ObnoVik.ComponentGroup> middlewares, Dictionary<string, IList<CyPdscProcessor.ComponentDependency>> validConditions)
            {
                Components = middlewares;
                ValidConditions = validConditions;
            }
        }
        #endregion

        public static string GetPdlPdscFile(string pdlPath)
        {
            return FindPdlFilePath(pdlPath, GALDENIA_PDL_PDSC);
        }

        public static string GetPdlManifestFile(string pdlPath)
        {
            return FindPdlFilePath(pdlPath, MANIFEST_XML);
        }

        /// <summary>
        /// Searches only the top level of pdlPath and returns a path only when exactly one file
        /// matches; an empty or null pdlPath, a missing directory, or zero or several matches all
        /// give null.
        /// </summary>
        private static string FindPdlFilePath(string pdlPath, string fileName)
        {
            string path = null;
            if (string.IsNullOrEmpty(pdlPath) == false && Directory.Exists(pdlPath))
            {
                string[] filenames = Directory.GetFiles(pdlPath, fileName, SearchOption.TopDirectoryOnly);
                if (filenames.Length == 1)
                {
                    path = filenames[0];
                }
            }

            return path;
        }

        /// <summary>
        /// Takes the version of the first release entry in the parsed pdsc. Any exception on the
        /// way, such as an empty release list, is caught and returned as a CyErr instead of being
        /// thrown.
        /// </summary>
        public static CyRsltOrErr<string> GetPackReleaseVersion(string pdscPath)
        {
            try
            {
                string version = ObnoVik.Parse(CyPdlMgr.GetPdlPdscFile(pdscPath)).Value.Releases.Releases[0].Version.ToString();
                return new CyRsltOrErr<string>(version);
            }
            catch (Exception ex)
            {
                return new CyRsltOrErr<string>(new CyErr(ex, "Error getting release version"));
            }
        }

        public static CyRsltOrErr<CyPdscAcceptedFiles> GetPdlFiles(string pdlPath, ICyDcDevice device, IEnumerable<CySchematicComponentData> schematicDrivers, IEnumerable<CyPdlSwPackage> packages)
        {
            string file = GetPdlPdscFile(pdlPath);
            string manifestFile = GetPdlManifestFile(pdlPath);
            // Defaults are looked up by the device from the manifest path, which may be null if
            // the manifest was not found uniquely; a failed lookup is passed back unchanged.
            CyRsltOrErr<CyPdscDefaults> defaults_result = device.DeviceParams.GetPdscDefaults(manifestFile);
            if (defaults_result.IsOk == false)
            {
                return new CyRsltOrErr<CyPdscAcceptedFiles>(defaults_result.Error);
            }
            // Schematic drivers and packages go straight into CyPdscApprovedItems along with the
            // defaults, so they widen or narrow what the processor approves.
            return GetPdlFilesAndDirectories(file, defaults_result.Value, device, schematicDrivers, packages);
        }

        /// <summary>
        /// This is used to get the files list to write to config files for COMP definitions. This will get the files for the currently selected device,
        /// with the default components filtered by the given attribute.
        /// </summary>
        public static CyRsltOrErr<CyPdscAcceptedFiles> GetPdlFilesForFilter(string pdlPath, ICyDcDevice device, KeyValuePair<string, string> attribute)
        {
            string file = GetPdlPdscFile(pdlPath);
            string manifestFile = GetPdlManifestFile(pdlPath);
            CyRsltOrErr<CyPdscDefaults> defaults_result = device.DeviceParams.GetPdscDefaults(manifestFile);
            if (defaults_result.IsOk)
            {
                CyPdscDefaults filtered_defaults = defaults_result.Value.GetDefaultWithFilteredComp(attribute);
                // Drivers and packages are passed as null here, so approval rests on the filtered
                // defaults and the device alone.
                return GetPdlFilesAndDirectories(file, filtered_defaults, device, null, null);
            }
            else
            {
                return new CyRsltOrErr<CyPdscAcceptedFiles>(defaults_result.Error);
            }
        }

        //Returns the root of the component groups in the .pdsc document
        private static CyRsltOrErr<IList<ObnoVik.ComponentGroup>> GetCompGroups(string psdcFile)
        {
            var result = ObnoVik.Parse(psdcFile);
            if (result.IsOk == false)
            {
                return new CyRsltOrErr<IList<ObnoVik.ComponentGroup>>(result.Error);
            }
            // Only the top-level list of component groups is returned; bundles inside groups are
            // walked by the caller.
            return new CyRsltOrErr<IList<ObnoVik.ComponentGroup>>(result.Value.Components.Components);
        }

        private static CyPdscApprovedItems.ComponentData ConvertSchematicDataToComponentData(CySchematicComponentData schematicComp)
        {
            // A non-empty Bundle selects the bundle form of ComponentData; otherwise the group,
            // sub and variant triple is used. Both forms carry PDL_VENDOR and the "PDL" class
            // name.
            if (string.IsNullOrEmpty(schematicComp.Bundle))
            {
                return new CyPdscApprovedItems.ComponentData(
                                PDL_VENDOR,
                                CyPdlMgr.PdlDriversCclassName,
                                schematicComp.Group,
                                schematicComp.Sub,
                                schematicComp.Variant,
                                null,
                                null);
            }
            else
            {
                return new CyPdscApprovedItems.ComponentData(
                                PDL_VENDOR,
                                CyPdlMgr.PdlDriversCclassName,
                                schematicComp.Bundle,
                                null);
            }
        }

        /// <summary>
        /// Matches the incoming schematic component to its corresponding component in the pdl.
        /// </summary>
        public static CyRsltOrErr<CyPdlDRCErroLevel> MatchPdlComponentVersion(CySchematicComponentData schematicComp, string pdlPath)
        {
            // Collects the version of every pack entry that approves this component, so one
            // schematic component can be compared against several pack versions.
            List<CyVersion> pdlVers = new List<CyVersion>();
            var comp = ConvertSchematicDataToComponentData(schematicComp);

            var comp_groups = GetCompGroups(GetPdlPdscFile(pdlPath));
            if (comp_groups.IsOk)
            {
                foreach (var groupdef in comp_groups.Value)
                {
                    // A group is either a bundle, whose approved member components each contribute
                    // a version once the bundle itself is approved, or a single component checked
                    // directly.
                    if (groupdef.Bundle != null)
                    {
                        if (comp.IsBundleApproved(groupdef.Bundle, false))
                        {
                            foreach(var bundleComp in groupdef.Bundle.Components)
                            {
                                if ( comp.IsBundledComponentApproved(bundleComp, false))
                                {
                                    pdlVers.Add( CyVersion.Create(bundleComp.CVersion.Value) );
                                }
                            }
                        }
                    }
                    else if ( groupdef.Component != null && comp.IsComponentApproved(groupdef.Component, false))
                    {
                        pdlVers.Add(CyVersion.Create(groupdef.Component.CVersion.Value));
                    }
                }
            }
            else
            {
                // A parse failure is returned as an error rather than reported as NOTFOUND.
                return new CyRsltOrErr<CyPdlDRCErroLevel>(comp_groups.Error);
            }

            CyPdlDRCErroLevel erroLevel = CyPdlDRCErroLevel.NONE;
            if (pdlVers.Count == 0)
            {
                // No approving entry in the pack at all, so no version comparison is done.
                erroLevel = CyPdlDRCErroLevel.NOTFOUND;
            }
            else
            {
                CyVersion schemVer = schematicComp.Version;
                // The loop stops at the first pack version with the same major and an equal or
                // higher minor, giving NONE. Otherwise each entry overwrites erroLevel, so the
                // last entry decides. Patch parts are never compared.
                foreach (var pdlVer in pdlVers)
                {
                    // Example: schematic 2.3 against pack 2.5 gives NONE and stops the loop.
                    if (schemVer.Major == pdlVer.Major && schemVer.Minor <= pdlVer.Minor)
                    {
                        erroLevel = CyPdlDRCErroLevel.NONE;
                        break;
                    }
                    else if (schemVer.Major == pdlVer.Major && schemVer.Minor > pdlVer.Minor)
                    {
                        // Example: schematic 2.3 against pack 2.1 needs a newer minor than the
                        // pack offers, so INCOMPATIBLE.
                        erroLevel = CyPdlDRCErroLevel.INCOMPATIBLE;
                    }
                    else if (schemVer.Major > pdlVer.Major)
                    {
                        erroLevel = CyPdlDRCErroLevel.INCOMPATIBLE;
                    }
                    else if( schemVer.Major < pdlVer.Major)
                    {
                        // Example: schematic 2.3 against pack versions 1.0 then 3.0 gives
                        // INCOMPATIBLE for 1.0, then MAYBEINCOMPATIBLE for 3.0, which is the
                        // result returned.
                        erroLevel = CyPdlDRCErroLevel.MAYBEINCOMPATIBLE;
                    }
                }
            }
            
            return new CyRsltOrErr<CyPdlDRCErroLevel>(erroLevel);
        }

        /// <summary>
        /// Builds the approval set, creates the processor from the pdsc file, evaluates which
        /// conditions hold, and asks the processor for the device's files under those conditions.
        /// </summary>
        public static  CyRsltOrErr<CyPdscAcceptedFiles> GetPdlFilesAndDirectories(string file, CyPdscDefaults defaults, ICyDcDevice device, IEnumerable<CySchematicComponentData> schematicDrivers, IEnumerable<CyPdlSwPackage> packages)
        {
            CyPdscApprovedItems approvedItems = new CyPdscApprovedItems(defaults, device, schematicDrivers, packages);
            CyRsltOrErr<CyPdscProcessor> pdlRslt = CyPdscProcessor.Create(file, approvedItems);
            if (pdlRslt.IsOk)
            {
                CyPdscProcessor pdl = pdlRslt.Value;
                // Conditions must be evaluated before GetFiles, because file selection is filtered
                // by this set.
                HashSet<string> conditions = pdl.EvaluateConditions();

                CyPdscAcceptedFiles acceptedFiles = pdl.GetFiles(device, conditions, false);

                return new CyRsltOrErr<CyPdscAcceptedFiles>(acceptedFiles);
            }
            else
            {
                return new CyRsltOrErr<CyPdscAcceptedFiles>(pdlRslt.Error);
            }
        
        }

        public static CyRsltOrErr<CyPdlMgr.MiddlewareSet> GetMiddlewareSet(ICyDcDevice device, string pdlPath)
        {
            string manifestFile = CyPdlMgr.GetPdlManifestFile(pdlPath);
            // Unlike GetPdlFilesAndDirectories, the pdsc is parsed here first and the parsed value
            // is handed to the processor, since the component groups are also needed below.
            string pdscFile = GetPdlPdscFile(pdlPath);
            var privonoDefaults = device.DeviceParams.GetPdscDefaults(manifestFile);
            var pdlRslt = ObnoVik.Parse(pdscFile);

            if (pdlRslt.IsNotOk || privonoDefaults.IsNotOk)
            {
                // When both steps fail, the pdsc parse error is the one reported.
                return new CyRsltOrErr<CyPdlMgr.MiddlewareSet>(
                   pdlRslt.IsNotOk ? pdlRslt.Error : privonoDefaults.Error);
            }

            // Approval for condition evaluation uses only the default filters and default
            // components; no schematic drivers or packages are involved.
            var approvedItemsObj = new CyPdscApprovedItems(privonoDefaults.Value.DefaultFilters,
                                                            privonoDefaults.Value.DefaultComponents,
                                                            device,
                                                            null,
                                                            null);
            var pdlObj = CyPdscProcessor.Create(pdlRslt.Value, approvedItemsObj);
            var validCond = pdlObj.EvaluateConditions(true);

            // Each middleware component named in the defaults becomes an approval record used to
            // pick groups below.
            var approvedMiddlewareCompList = new List<CyPdscApprovedItems.ComponentData>(
                from c in privonoDefaults.Value.MiddlewareComponents
                select new CyPdscApprovedItems.ComponentData(c));

            var emiddlewareList = new List<ObnoVik.ComponentGroup>();
            foreach (var compGroup in pdlRslt.Value.Components.Components)
            {
                // A group is kept when any middleware record approves its single component or its
                // bundle. These checks pass true as the second argument, while
                // MatchPdlComponentVersion passes false.
                if ((compGroup.Component != null && approvedMiddlewareCompList.Any(d => d.IsComponentApproved(compGroup.Component, true))) ||
                    (compGroup.Bundle != null && approvedMiddlewareCompList.Any((d) => { return d.IsBundleApproved(compGroup.Bundle, true); })))
                {
                    emiddlewareList.Add(compGroup);
                }
            }

            return new CyRsltOrErr<CyPdlMgr.MiddlewareSet>(new CyPdlMgr.MiddlewareSet(emiddlewareList,
                                                                                        validCond)
                    );
        }

        /// <summary>
        /// Reads the raw pdsc text and reads the pack type from the first digit after the first
        /// `release version="` match, without parsing XML.
        /// </summary>
        public static CyRsltOrErr<CyPdlType> GetPdscVersion(string pdscPath)
        {
            try
            {
                string pdsc = File.ReadAllText(pdscPath);

                // Only one digit is captured, so a text like release version="2.1.0" yields "2"
                // and a two-digit major such as "10" yields "1".
                Regex r = new Regex("release\\s*version\\s*=\\s*\"(\\d)");
                Match m = r.Match(pdsc);

                if (m.Success)
                {
                    if (m.Groups[1].Value == "2")
                    {
                        return new CyRsltOrErr<CyPdlType>(CyPdlType.PDL_2);
                    }
                    else if (m.Groups[1].Value == "3")
                    {
                        return new CyRsltOrErr<CyPdlType>(CyPdlType.PDL_3);
                    }
                    else
                    {
                        // A found release whose first digit is neither 2 nor 3 is an error, kept
                        // separate from the case where no release version is found at all.
                        return new CyRsltOrErr<CyPdlType>(new CyErr("Unable to identify pdl version 2 or 3: " + pdscPath));                        
                    }
                }
                else
                {
                    return new CyRsltOrErr<CyPdlType>(new CyErr("Unable to find version for file " + pdscPath));
                   }
            }
            catch (Exception e)
            {
                // Read failures such as a missing file or a bad path are caught here and reported
                // with the path and the exception message.
                return new CyRsltOrErr<CyPdlType>(new CyErr("Unable to find or open file " + pdscPath + ": " + e.Message));
            }
        }
    }

    /// <summary>
    /// Describes a schematic component as either a bundle name or a group/sub/variant triple, plus
    /// the version checked against the pack. The private constructor forces creation through the
    /// two factories, which leave the unused form null.
    /// </summary>
    public class CySchematicComponentData
    {
        public readonly string Bundle;
        public readonly string Group;
        public readonly string Sub;
        public readonly string Variant;
        public readonly CyVersion Version;

        private CySchematicComponentData(string bundle, string group, string sub, string variant, CyVersion version)
        {
            Bundle = bundle;
            Group = group;
            Sub = sub;
            Variant = variant;
            Version = version;
        }

        /// <summary>
        /// Group, Sub and Variant stay null, so ConvertSchematicDataToComponentData takes the
        /// bundle branch.
        /// </summary>
        public static CySchematicComponentData CreateBundle(string bundle, CyVersion version)
        {
            return new CySchematicComponentData(bundle, null, null, null, version);
        }

        public static CySchematicComponentData CreateComponent(string group, string sub, string variant, CyVersion version)
        {
            // Bundle stays null, so ConvertSchematicDataToComponentData takes the component
            // branch.
            return new CySchematicComponentData(null, group, sub, variant, version);
        }
    }
}
