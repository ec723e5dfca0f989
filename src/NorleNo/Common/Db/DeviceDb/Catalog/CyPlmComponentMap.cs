/*
 * Decides which components a device may use, based on an optional whitelist file named by the
 * device's marketing series in the application's device data folder. Each line of the file names a
 * component and the catalog resources it needs. LoadFile and ParseFile turn those lines into a
 * map, and PopulateAllowedComponents keeps each component whose listed resources the device all
 * supports. IsLegalComponentForPart answers from that set, or allows everything when no file
 * exists. Read and parse failures are logged, kept in ParseErrors and leave the allowed set empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyPlmComponentMap
    {
        /// <summary>
        /// Case-insensitive set, so a lookup for "adc" finds "ADC".
        /// </summary>
        private readonly ISet<string> m_compBaseNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<CyErr> m_parseErrors = new List<CyErr>();
        private readonly bool m_allowAllComponents;

        public CyPlmComponentMap(ICyDcDevice device)
        {
            Dictionary<string, IEnumerable<CyDevCatRsc>> compsPerResource = null;

            string componsPerResourcePath = Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), device.MarketingSeries.ComoponentWhitelist);
            if (File.Exists(componsPerResourcePath))
            {
                // A file that exists but fails to load returns an empty, non-null map. Allow-all
                // then stays off, nothing is added, and every component is rejected.
                compsPerResource = LoadFile(componsPerResourcePath, m_parseErrors);
            }

            // If there isn't a file defined for this family then assume all components
            // are allowed.
            m_allowAllComponents = compsPerResource == null;
            if (compsPerResource != null)
            {
                // When there is no file, the set stays empty and IsLegalComponentForPart returns
                // true for every name.
                PopulateAllowedComponents(device, compsPerResource);
            }                
        }

        public bool IsLegalComponentForPart(string compBaseName)
        {
            return m_allowAllComponents || m_compBaseNames.Contains(compBaseName);
        }

        public int ParseErrorCount
        {
            get { return m_parseErrors.Count; }
        }

        public IEnumerable<CyErr> ParseErrors
        {
            get { return m_parseErrors; } 
        } 

        private void PopulateAllowedComponents(ICyDcDevice device, Dictionary<string, IEnumerable<CyDevCatRsc>> compsPerResource)
        {
            foreach (var compBaseName in compsPerResource.Keys)
            {
                // A component is allowed only if every resource in its list is supported. A line
                // ending in "*" produces an empty list, so that component is always allowed.
                bool allowed = true;
                foreach (var rsc in compsPerResource[compBaseName])
                {
                    var deviceRes = device.GetResource(rsc);

                    if (!IsSupportedResource(deviceRes))
                    {
                        allowed = false;
                        break;
                    }
                }

                if (allowed)
                {
                    m_compBaseNames.Add(compBaseName);
                }
            }
        }

        private static bool IsSupportedResource(CyDcResource resource)
        {
            if (resource == null)
            {
                // If the catalog does not contain the resource that is required by the restrictions
                // file, we will assume that the resource is not supported.
                return false;
            }

            // Order matters: "0" is an integer and is rejected here before the yes/no test. "4"
            // passes, "0" and "-2" fail here, and "No" fails at the next test. "NA" and other
            // plain text pass, since they are neither integers nor yes/no values.
            if (resource.IsInt && resource.IntValue <= 0)
            {
                return false;
            }

            if (resource.IsBool && !resource.BoolValue)
            {
                return false;
            }

            return true; 
        }

        private static Dictionary<string, IEnumerable<CyDevCatRsc>> LoadFile(string path, List<CyErr> parseErrors)
        {
            CyErr err;
            Dictionary<string, IEnumerable<CyDevCatRsc>> compsPerResource = new Dictionary<string, IEnumerable<CyDevCatRsc>>();            

            try
            {
                // Any exception from opening or reading the file, or from ParseFile, is caught
                // below and turned into a CyErr.
                using (var s = new StreamReader(CyDataFile.ReadFile(path, out err)))
                {
                    if (err.IsOk)
                    {
                        err = ParseFile(path, s, compsPerResource);
                    }
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }

            if (err.IsNotOk)
            {
                CyApp.GetCurrentApp().MessageManager.WriteLine(err.Message);
                // Entries parsed before the failing line are discarded, so a partly valid file
                // contributes nothing.
                compsPerResource = new Dictionary<string, IEnumerable<CyDevCatRsc>>();
                parseErrors.Add(err);
            }

            return compsPerResource;
        }

        private static CyErr ParseFile(string path, StreamReader s, Dictionary<string, IEnumerable<CyDevCatRsc>> compsPerResource)
        {
            int lineNum = 0;
            while (!s.EndOfStream)
            {
                string line = s.ReadLine();
                // Counted before any lines are skipped, so reported numbers match the 1-based line
                // in the file, with comments and blank lines included.
                lineNum++;

                if (line == null)
                {
                    // Should only reach here if there are errors reading the file line
                    continue;
                }

                line = line.Trim();
                if (line.StartsWith("#") || line.Length <= 0)
                {
                    // Skip blank lines and comments
                    continue;
                }

                // The expected form is "Name = Rsc1, Rsc2" or "Name = *". A line with no '=' or
                // more than one is a parse error, and parsing stops at the first error.
                var lineTokens = line.Split(new[] { '=' });
                if (lineTokens.Length != 2)
                {
                    return ParseError(path, lineNum);
                }

                var compBaseName = lineTokens[0].Trim();
                // The duplicate check uses the dictionary's default case-sensitive comparer, so
                // "ADC" and "adc" on separate lines are both accepted.
                if (compsPerResource.ContainsKey(compBaseName))
                {
                    // Duplicate components not allowed
                    return ParseError(path, lineNum);
                }

                List<CyDevCatRsc> resources = new List<CyDevCatRsc>();
                string componentsTokens = lineTokens[1].Trim();
                if (componentsTokens != "*")
                {
                    // Empty entries are dropped, so "A,,B" or a trailing comma is accepted. Each
                    // token is matched to a CyDevCatRsc member name, ignoring case.
                    var components = lineTokens[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var component in components)
                    {
                        CyDevCatRsc rsc;
                        if (!Enum.TryParse(component.Trim(), true, out rsc) || resources.Contains(rsc))
                        {
                            // Invalid resource ID or duplicate resource ID
                            return ParseError(path, lineNum);
                        }

                        resources.Add(rsc);
                    }
                }

                compsPerResource.Add(compBaseName, resources);
            }

            return CyErr.Ok;
        }

        private static CyErr ParseError(string path, int lineNum)
        {
            return new CyErr("Parse error in '{0}' on line {1}", path, lineNum);
        }
    }
}
