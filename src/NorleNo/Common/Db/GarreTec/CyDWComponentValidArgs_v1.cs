/*
 * Prepares arguments for component validation. It groups the given component names into a
 * dictionary from base name to a list of full component names, and it wraps a fitter dictionary in
 * an API fitter query. GetVersion parses a component name and keeps only its major and minor
 * version.
 */
using System;
using System.Collections.Generic;
using NorleNo.Extensions.Gde;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyDWComponentValidArgs_v1 : ICyDWComponentValidArgs_v1
    {
        private readonly Dictionary<string, IList<string>> m_compNames;
        private readonly ICyAPIFitterQuery_v2 m_apiFitterQuery;

        public CyDWComponentValidArgs_v1(IEnumerable<CyCompName> compNames, ICyTryGet<string, string> fitDict)
        {
            m_compNames = new Dictionary<string, IList<string>>();
            IList<string> versionedComps;
            // Names that share a base name go into one list in the order they are enumerated;
            // duplicates are kept. For example, two names with base B give CompNames[B] holding
            // both full names.
            foreach (CyCompName name in compNames)
            {
                if (!m_compNames.TryGetValue(name.BaseName, out versionedComps))
                {
                    versionedComps = new List<string>();
                    m_compNames[name.BaseName] = versionedComps;
                }
                versionedComps.Add(name.ComponentName);
            }

            m_apiFitterQuery = new CyAPIFitterQuery(fitDict);
        }

        #region ICyDWComponentValidArgs_v1 Members

        /// <summary>
        /// Returns the internal dictionary itself, so callers can change the grouping this object
        /// holds.
        /// </summary>
        public IDictionary<string, IList<string>> CompNames { get { return m_compNames; } }

        public Version GetVersion(string compName)
        {
            var parsed = new CyCompName(compName);
            // Build and Revision of the result are -1 because only major and minor are passed.
            return new Version(parsed.Version.Major, parsed.Version.Minor);
        }

        public ICyAPIFitterQuery_v2 ApiFitterQueryV2
        {
            get { return m_apiFitterQuery; }
        }
        #endregion
    }

}
