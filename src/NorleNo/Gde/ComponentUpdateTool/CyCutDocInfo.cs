/*
 * Groups a cut document's instances by the base name parsed from each component name, and caches
 * each base name's sorted list of available versions. Both maps are built once in the constructor.
 * Later queries read only these maps, except that version items also ask the document for each
 * version's state text. Callers can list base names, get their instances, build labelled version
 * combo items, and check whether any instance's version is exceeded by the first available version
 * for its base name.
 */
#region Using directives

using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

#endregion

namespace NorleNo.Gde.ComponentUpdateTool
{
    public class CyCutDocInfo
    {
        #region public members

        public readonly CyCutDocument CutDoc;

        public CyCutDocInfo(CyCutDocument cutDoc)
        {
            CutDoc = cutDoc;
            m_instancesByBasename = new Dictionary<string, List<ICyCutInst>>();
            m_availableVersions = new Dictionary<string, List<CyCompName>>();

            // Each instance is filed under its base name. The version lookup repeats for a base
            // name until it returns a non-empty list, because empty results are not stored.
            foreach (ICyCutInst cutInst in CutDoc.Insts)
            {
                var compName = new CyCompName(cutInst.ComponentName);
                List<ICyCutInst> instList;
                if (!m_instancesByBasename.TryGetValue(compName.BaseName, out instList))
                {
                    instList = new List<ICyCutInst>();
                    m_instancesByBasename[compName.BaseName] = instList;
                }
                m_instancesByBasename[compName.BaseName].Add(cutInst);

                if (!m_availableVersions.ContainsKey(compName.BaseName))
                {
                    List<CyCompName> versions = cutDoc.GetSortedAvailableVersion(compName);
                    if (versions.Count > 0)
                    {
                        m_availableVersions[compName.BaseName] = versions;
                    }
                }
            }
        }

        public IEnumerable<string> BaseNames
        {
            get { return m_instancesByBasename.Keys; }
        }

        public IEnumerable<ICyCutInst> GetInstsFor(string baseName)
        {
            List<ICyCutInst> instList;
            // An unknown base name yields a fresh empty list rather than null; a known one returns
            // the stored list itself.
            if (!m_instancesByBasename.TryGetValue(baseName, out instList))
            {
                instList = new List<ICyCutInst>();
            }
            return instList;
        }

        public List<CyComboItem<CyCompName>> GetVersionItemsFor(string basename)
        {
            List<CyCompName> versions;
            // A base name with no cached versions gives an empty item list.
            if (!m_availableVersions.TryGetValue(basename, out versions))
            {
                versions = new List<CyCompName>();
            }
            return GetVersionItemsFor(CutDoc, versions);
        }

        public static List<CyComboItem<CyCompName>> GetVersionItemsFor(CyCutDocument doc,
                                                                       List<CyCompName> versions)
        {
            // Items keep the order of the given versions, and each pairs the name with its display
            // text.
            var versionItems = new List<CyComboItem<CyCompName>>(versions.Count);
            foreach (CyCompName compName in versions)
            {
                string stateText = doc.GetStateText(compName);
                string itemText = CreateVersionString(compName, stateText);
                versionItems.Add(new CyComboItem<CyCompName>(compName, itemText));
            }
            return versionItems;
        }

        public static string CreateVersionString(CyCompName compName, string stateText)
        {
            string versionString = compName.Version.AsNumber;
            // With version number V and state text S the result is "V (S)"; null or empty state
            // text leaves just V.
            if (!string.IsNullOrEmpty(stateText))
            {
                versionString = string.Format("{0} ({1})", versionString, stateText);
            }
            return versionString;
        }

        public bool IsNewerAvailable()
        {
            foreach (ICyCutInst cutInst in CutInsts)
            {
                var compName = new CyCompName(cutInst.ComponentName);
                List<CyCompName> versions;
                // Only the first entry of each base name's sorted list is compared with the
                // instance's full name. Base names with no cached versions never return true.
                if (m_availableVersions.TryGetValue(compName.BaseName, out versions)
                    && versions.Count > 0
                    && versions[0].CompareTo(compName) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region private members

        private IEnumerable<ICyCutInst> CutInsts
        {
            get
            {
                // Instances come out grouped by base name, not in the document's own order.
                foreach (List<ICyCutInst> insts in m_instancesByBasename.Values)
                {
                    foreach (ICyCutInst inst in insts)
                    {
                        yield return inst;
                    }
                }
            }
        }

        private readonly Dictionary<string, List<ICyCutInst>> m_instancesByBasename;
        /// <summary>
        /// Holds only base names whose version list was non-empty.
        /// </summary>
        private readonly Dictionary<string, List<CyCompName>> m_availableVersions;

        #endregion
    }
}
