/*
 * Supplies design-rule checks with lookups into an elaborated design and the project's device. The
 * device query is built once, from the project's selected device, when the object is constructed.
 * Every instance lookup scans all elaborated instances of the design linearly. Most lookups return
 * an empty result or null when the design is null.
 */
using System;
using System.Collections.Generic;
using NorleNo.Extensions.Gde;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyDWComponentDRCArgs_v1 : ICyDWComponentDRCArgs_v1
    {
        private readonly CyFullDesign m_fullDesign;
        private readonly ICyDeviceQuery_v1 m_devQuery;

        /// <summary>
        /// Takes the design and project from elabInfo, so a null elabInfo throws before the main
        /// constructor runs.
        /// </summary>
        public CyDWComponentDRCArgs_v1(CyElabInfo elabInfo) : this(elabInfo.Design, elabInfo.Project)
        { 
            
        }

        public CyDWComponentDRCArgs_v1(CyFullDesign fullDesign, CyPrjMgmtProjectPrivoNoExe proj)
        {
            m_fullDesign = fullDesign;
            // proj must not be null; the device is read once here, so a later change of the
            // selected device does not reach DeviceQueryV1.
            m_devQuery = new CyDeviceQuery(proj.SelectedDevice);
        }

        #region ICyDWComponentDRCArgs_v1 Members
        public ICyDeviceQuery_v1 DeviceQueryV1
        {
            get { return m_devQuery; }
        }

        /// <summary>
        /// Compares each instance's component base name with string ==, which is ordinal and
        /// case-sensitive; returns an empty list when the design is null or nothing matches.
        /// </summary>
        public IList<string> GetInstNamesFor(string compNameBaseName)
        {
            var instHierNames = new List<string>();
            if (m_fullDesign != null)
            {
                foreach (CyInst inst in m_fullDesign.FindAllElabInsts())
                {
                    CyCompName compName = new CyCompName(inst.ComponentName);
                    if (compName.BaseName == compNameBaseName)
                    {
                        instHierNames.Add(inst.HierName);
                    }
                }
            }
            return instHierNames;
        }

        public Version GetVersion(string compName)
        {
            var parsed = new CyCompName(compName);
            // Only major and minor are kept; Version(int, int) leaves Build and Revision at -1, so
            // results compare equal whenever the major and minor parts match.
            return new Version(parsed.Version.Major, parsed.Version.Minor);
        }

        public string GetCompNameWithVersion(string instName)
        {
            if (m_fullDesign != null)
            {
                // The first instance whose hierarchical name matches wins; null means no match or
                // no design.
                foreach (CyInst inst in m_fullDesign.FindAllElabInsts())
                {
                    if (inst.HierName == instName)
                    {
                        return inst.ComponentName;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Like the lookups above, this one returns null when the design is null.
        /// </summary>
        public string GetOrigin(string instName)
        {
            if (m_fullDesign == null)
            {
                return null;
            }
            // Same scan as GetCompNameWithVersion, but returns the first match's GUID path.
            foreach (CyInst inst in m_fullDesign.FindAllElabInsts())
            {
                if (inst.HierName == instName)
                {
                    return inst.InstGuidPath;
                }
            }
            return null;
        }
        #endregion

        public IList<CyPropertyBundle> GetPropertyBundlesFor(string bundleID)
        {
            // Calls the design directly without the null check the lookups use, so it expects a
            // design to be present.
            return m_fullDesign.GetPropertyBundlesFor(bundleID);
        }
    }
}
