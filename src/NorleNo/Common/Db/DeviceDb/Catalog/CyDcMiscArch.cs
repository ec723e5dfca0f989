/*
 * Reads one architecture's XML device data file into a fixed set of lookup tables keyed by silicon
 * revision. Parse loads the devicetype root and reads the UDB counts and the silicon revisions
 * first. It then creates an empty per-revision table for parameters, data files and pin packages,
 * and only after that fills them through a local lambda. An element with a sirev attribute applies
 * to that revision only, while one without it is copied to every listed revision. Path values are
 * combined with DeviceDataPath of the CyDcPlugin instance returned by GetAppPlugin. Any exception
 * is reported to the app's message manager and Parse returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcMiscArch
    {
        /// <summary>
        /// Taken from the default attribute of the siliconrevs element and parsed by enum name.
        /// </summary>
        public readonly CyDcSiliconRev DefaultSilconRev;
        /// <summary>
        /// Maps a UDB count from the count attribute to its path combined with the device data
        /// folder; a repeated count makes Add throw, so Parse fails.
        /// </summary>
        public readonly Dictionary<uint, string> UdbOptions;

        /// <summary>
        /// Keyed by name and filled from both pinpackage and module elements, so the two kinds
        /// share one key space per revision.
        /// </summary>
        public readonly Dictionary<CyDcSiliconRev, IDictionary<string, string>> PinPackages = null;

        /// <summary>
        /// Values are stored exactly as written, because parameters are populated with isPath false
        /// and are not joined to the device data folder.
        /// </summary>
        public readonly Dictionary<CyDcSiliconRev, IDictionary<string, string>> Parameters = null;

        public readonly Dictionary<CyDcSiliconRev, IDictionary<string, string>>  DataFiles = null;

        /// <summary>
        /// Holds one register map path per revision; a second entry for the same revision makes Add
        /// throw.
        /// </summary>
        public readonly Dictionary<CyDcSiliconRev, string> RegisterMaps = null;

        public readonly Dictionary<CyDcSiliconRev, string> IpBlocks = null;
        /// <summary>
        /// Its keys are the complete revision list; every per-revision table is built only for
        /// these keys.
        /// </summary>
        public readonly Dictionary<CyDcSiliconRev, CyDcRevInfo> SiliconRevisions;
        /// <summary>
        /// Stays empty when the file has no fixeddevcatresources element.
        /// </summary>
        public readonly Dictionary<CyDevCatRsc, CyDcResource> AdditionalDevCatResources;

        /// <summary>
        /// Uses UNASSIGNED and empty dictionaries, so lookups on it find no revisions or entries.
        /// </summary>
        public static readonly CyDcMiscArch EMPTY = new CyDcMiscArch(CyDcSiliconRev.UNASSIGNED, new Dictionary<uint, string>(), 
            new Dictionary<CyDcSiliconRev, IDictionary<string, string>>(), 
            new Dictionary<CyDcSiliconRev, IDictionary<string, string>>(), 
            new Dictionary<CyDcSiliconRev, IDictionary<string, string>>(), 
            new Dictionary<CyDcSiliconRev, string>(), 
            new Dictionary<CyDcSiliconRev, string>(),
            new Dictionary<CyDcSiliconRev, CyDcRevInfo>(),
            new Dictionary<CyDevCatRsc, CyDcResource>());

        /// <summary>
        /// Returns a populated instance, or null after reporting any parse, file or format error.
        /// </summary>
        public static CyDcMiscArch Parse(string miscArchFile)
        {
            try
            {
                using (var stream = CyDcDeviceParams.OpenCyDataFileStream(miscArchFile))
                {
                    CyDcSiliconRev defaultSilconRev = CyDcSiliconRev.UNASSIGNED;
                    var udbOptions = new Dictionary<uint, string>();
                    
                    var datafiles = new Dictionary<CyDcSiliconRev, IDictionary<string, string>>();
                    var parameters = new Dictionary<CyDcSiliconRev, IDictionary<string, string>>();
                    var pinPackages = new Dictionary<CyDcSiliconRev, IDictionary<string, string>>();
                    var registerMaps = new Dictionary<CyDcSiliconRev, string>();
                    var ipBlocks = new Dictionary<CyDcSiliconRev, string>();
                    var siliconRevisions = new Dictionary<CyDcSiliconRev, CyDcRevInfo>();
                    var additionalDevCatResources = new Dictionary<CyDevCatRsc,CyDcResource>();
    
                    XmlDocument document = new XmlDocument();

                    document.Load(stream);
                    // All later XPath queries are relative to this root node.
                    var node = document.SelectSingleNode("/devicetype");
                    // The lambda reads revisions from siliconRevisions when it runs, so it must
                    // only be called after that table is filled and the target dict has an entry
                    // for each revision.
                    Action<Dictionary<CyDcSiliconRev, IDictionary<string, string>>, string, bool, string, string> populateDict = (dict, xpath, isPath, keyName, valueName) =>
                                                                                                                                                              {
                                                                                                                                                                  foreach (XmlNode parameter in node.SelectNodes(xpath))
                                                                                                                                                                  {
                                                                                                                                                                      var siRev = parameter.Attributes["sirev"];
                                                                                                                                                                      var param = parameter.Attributes[keyName].Value;
                                                                                                                                                                      var value = parameter.Attributes[valueName].Value;
                                                                                                                                                                      if (isPath && (! String.IsNullOrEmpty(value)) && value != "<none>")
                                                                                                                                                                      {
                                                                                                                                                                          value = Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), value);
                                                                                                                                                                      }
                                                                                                                                                                      if (siRev != null)
                                                                                                                                                                      {
                                                                                                                                                                          // A revision name that is not an enum member throws,
                                                                                                                                                                          // and so does one absent from siliconrevs, because
                                                                                                                                                                          // the indexer finds no such key.
                                                                                                                                                                          var siliconRevision = (CyDcSiliconRev)Enum.Parse(typeof(CyDcSiliconRev), siRev.Value);
                                                                                                                                                                          dict[siliconRevision].Add(param, value);
                                                                                                                                                                      }
                                                                                                                                                                      else
                                                                                                                                                                      {
                                                                                                                                                                          // With no sirev, the entry is added to every
                                                                                                                                                                          // revision; a later element with the same key for
                                                                                                                                                                          // any of them makes Add throw.
                                                                                                                                                                          foreach(var siliconRevision in siliconRevisions.Keys)
                                                                                                                                                                          {
                                                                                                                                                                              dict[siliconRevision].Add(param, value);
                                                                                                                                                                          }                                                                                                                                                                          
                                                                                                                                                                      }

                                                                                                                                                                  }
                                                                                                                                                              };
                    
                    // The udbcounts element is required; if it is missing, the loop dereferences
                    // null and Parse reports the error.
                    var udbOptionsNode = node.SelectSingleNode("udbcounts");
                    foreach (XmlNode option in udbOptionsNode.ChildNodes)
                    {
                        udbOptions.Add(UInt32.Parse(option.Attributes["count"].Value),
                            Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), option.Attributes["path"].Value));
                    }
                    
                    var siRevNode = node.SelectSingleNode("siliconrevs");
                    // The default revision is not checked against the listed revisions.
                    defaultSilconRev = (CyDcSiliconRev)Enum.Parse(typeof (CyDcSiliconRev), siRevNode.Attributes["default"].Value);
                    foreach (XmlNode sirev in siRevNode.ChildNodes)
                    {
                        // hwVersions is a comma-separated byte list, for example "0,1" becomes {0,
                        // 1}; a value above 255 or a non-number throws.
                        var hwVersionsStr = sirev.Attributes["hwVersions"].Value;
                        var hwVersionsStrArr = hwVersionsStr.Split(',');
                        var hwVersions = new byte[hwVersionsStrArr.Length];
                        for (int i = 0; i < hwVersions.Length; i++)
                        {
                            hwVersions[i] = Byte.Parse(hwVersionsStrArr[i]);
                        }
                        // jtagVersion must parse as a byte and supported as "true" or "false", in
                        // any letter case.
                        var info = new CyDcRevInfo(hwVersions, Byte.Parse(sirev.Attributes["jtagVersion"].Value), Boolean.Parse(sirev.Attributes["supported"].Value));
                        var rev = (CyDcSiliconRev)Enum.Parse(typeof (CyDcSiliconRev), sirev.Attributes["name"].Value);
                        
                        // A repeated revision name makes Add throw.
                        siliconRevisions.Add(rev, info);
                    }

                    // The empty inner dictionaries must exist before populateDict runs, because
                    // the lambda adds through the indexer and does not create them.
                    foreach (var rev in siliconRevisions.Keys)
                    {
                        datafiles.Add(rev, new Dictionary<string, string>());
                        parameters.Add(rev, new Dictionary<string, string>());
                        pinPackages.Add(rev, new Dictionary<string, string>());
                    }

                    populateDict(parameters, "parameters/param", false, "name", "value");
                    populateDict(datafiles, "datafiles/file", true, "type", "path");
                    populateDict(pinPackages, "pinpackages/pinpackage", true, "name", "path");
                    // Modules go into the same per-revision table as pin packages, so a module
                    // named like a pin package for the same revision throws.
                    populateDict(pinPackages, "pinpackages/module", true, "name", "path");

                    // Like udbcounts, registermaps must be present, or the loop below dereferences
                    // null.
                    var registermaps = node.SelectSingleNode("registermaps");

                    foreach (XmlNode registermap in registermaps.ChildNodes)
                    {
                        var siRev = registermap.Attributes["sirev"];
                        // One path is stored per revision, either for the named revision or for
                        // every revision when sirev is absent.
                        AddForSiliconRevs(siRev, siliconRevisions.Keys, registerMaps, Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), registermap.Attributes["path"].Value));
                    }

                    var ipblocks = node.SelectSingleNode("ipblocks");

                    foreach (XmlNode ipblock in ipblocks.ChildNodes)
                    {
                        var siRev = ipblock.Attributes["sirev"];
                        AddForSiliconRevs(siRev, siliconRevisions.Keys, ipBlocks, Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), ipblock.Attributes["path"].Value));
                    }

                    // This element is optional, unlike the other sections.
                    var fixedResources = node.SelectSingleNode("fixeddevcatresources");
                    if(fixedResources != null)
                    {
                        foreach(XmlNode resource in fixedResources.ChildNodes)
                        {
                            var resourceType = (CyDevCatRsc)Enum.Parse(typeof(CyDevCatRsc), resource.Attributes["name"].Value);
                            // The display text is found in resources by the enum member's name;
                            // the count is kept as the raw attribute string.
                            var description = NorleNo.Common.Db.DeviceDb.Resource1.ResourceManager.GetString(resourceType.ToString());
                            var devResource = new CyDcResource(description, resource.Attributes["count"].Value);
                            additionalDevCatResources.Add(resourceType, devResource);
                        }
                    }
                        
                    // The argument order must match the private constructor, which takes pin
                    // packages before parameters and data files.
                    return new CyDcMiscArch(defaultSilconRev, udbOptions, pinPackages, parameters, datafiles, registerMaps, ipBlocks, siliconRevisions, additionalDevCatResources);
                }
            }
            catch (Exception ex)
            {
                // The full exception text is passed to DataFileParseError together with the
                // current app's message manager.
                CyApp app = CyApp.GetCurrentApp();
                ddb.DataFileParseError(app.MessageManager, ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Private, so instances come only from Parse or EMPTY; the dictionaries are stored as
        /// given, not copied.
        /// </summary>
        private CyDcMiscArch(CyDcSiliconRev defaultSilconRev,
                             Dictionary<uint, string> udbOptions,
                             Dictionary<CyDcSiliconRev, IDictionary<string, string>> pinPackages,
                             Dictionary<CyDcSiliconRev, IDictionary<string, string>> parameters,
                             Dictionary<CyDcSiliconRev, IDictionary<string, string>> dataFiles,
                             Dictionary<CyDcSiliconRev, string> registerMaps,
                             Dictionary<CyDcSiliconRev, string> ipBlocks,
                             Dictionary<CyDcSiliconRev, CyDcRevInfo> siliconRevisions,
                             Dictionary<CyDevCatRsc, CyDcResource> additionalDevCatResources)
        {
            DefaultSilconRev = defaultSilconRev;
            UdbOptions = udbOptions;
            PinPackages = pinPackages;
            Parameters = parameters;
            DataFiles = dataFiles;
            RegisterMaps = registerMaps;
            IpBlocks = ipBlocks;
            SiliconRevisions = siliconRevisions;
            AdditionalDevCatResources = additionalDevCatResources;
        }

        /// <summary>
        /// Stores toAdd under one revision when revAttr is set, or under each revision in allRevs
        /// otherwise. For example, a sirev naming one revision adds a single key, while no sirev
        /// with three known revisions adds three keys sharing the same value.
        /// </summary>
        private static void AddForSiliconRevs<T>(XmlAttribute revAttr, IEnumerable<CyDcSiliconRev> allRevs, Dictionary<CyDcSiliconRev, T> dict, T toAdd)
        {
            IEnumerable<CyDcSiliconRev> revs;
            if (revAttr != null)
            {
                // Enum.Parse throws for a name that is not a member of CyDcSiliconRev.
                var rev = (CyDcSiliconRev)Enum.Parse(typeof (CyDcSiliconRev), revAttr.Value);
                revs = new CyDcSiliconRev[]{rev};
            }
            else
            {
                revs = allRevs;
            }
            foreach (var rev in revs)
            {
                // Add throws if the revision already has a value, which Parse turns into a
                // reported error.
                dict.Add(rev, toAdd);
            }
        }
    }
}
