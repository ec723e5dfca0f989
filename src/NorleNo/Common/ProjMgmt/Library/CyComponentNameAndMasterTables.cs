/*
 * Keeps two case-insensitive tables for component masters: component name to a list of masters,
 * and base name to a list of component names. AddCm appends a master to a known name, or registers
 * a new name in both tables through AddCmList. RemoveCm drops the first master, and once the list
 * is empty RemoveCompName takes the name out of both tables, deleting the base-name entry with its
 * last name. TryGetMaster and RelevantCmListForBaseName look only at the first master in each
 * list.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Library
{
    internal class CyComponentNameAndMasterTables
    {
        /// <summary>
        /// Both tables compare keys with OrdinalIgnoreCase, so names differing only in case share
        /// one entry.
        /// </summary>
        private readonly CyDictionary<string ,List<CyCompName>> m_baseNameToComponentNameList;
        private readonly CyDictionary<string ,List<CyComponentMaster>> m_componentNameToMasterList;

        public CyComponentNameAndMasterTables()
        {
            m_baseNameToComponentNameList = new CyDictionary<string, List<CyCompName>>(CyStringComparer.OrdinalIgnoreCase);
            m_componentNameToMasterList = new CyDictionary<string, List<CyComponentMaster>>(CyStringComparer.OrdinalIgnoreCase);
        }

        #region Access methods

        /// <summary>
        /// Enumerates only the component-name table and gives callers the live master lists.
        /// </summary>
        public IEnumerator<KeyValuePair<string, List<CyComponentMaster>>> GetEnumerator()
        {
            return m_componentNameToMasterList.GetEnumerator();
        }

        /// <summary>
        /// Sorts the stored list in place in descending CompareTo order (y against x) and returns
        /// that same list, so the table keeps the new order and callers see later changes. An
        /// unknown base name gives a new empty list.
        /// </summary>
        public void GetMatchingCompNames(string baseName, out IEnumerable<CyCompName> matches)
        {
            List<CyCompName> matched;

            bool found = m_baseNameToComponentNameList.TryGetValue(baseName, out matched);
            if(found)
            {
                matched.Sort(delegate(CyCompName x, CyCompName y)
                {
                    return y.CompareTo(x);
                });
            }
            else
            {
                matched = new List<CyCompName>();
            }

            matches = matched;
        }

        public void Clear()
        {
            m_componentNameToMasterList.Clear();
            m_baseNameToComponentNameList.Clear();
        }

        /// <summary>
        /// Matches on ComponentName alone, case-insensitively.
        /// </summary>
        public bool ContainsComponentName(CyCompName compName)
        {
            return m_componentNameToMasterList.ContainsKey(compName.ComponentName);
        }


        #endregion

        #region Modification methods

        // precondition: Table contains this component name & master 
        public void RemoveCm(CyCompName compName)
        {
            // Always removes the first master of the list, whichever master the caller means; an
            // unknown name or empty list is ignored.
            List<CyComponentMaster> masterList;
            if(m_componentNameToMasterList.TryGetValue(compName.ComponentName, out masterList))
            {
                if (masterList != null && masterList.Count > 0)
                {
                    masterList.RemoveAt(0);
                    // Once the last master is gone, the name is removed from both tables.
                    if (masterList.Count == 0)
                    {
                        RemoveCompName(compName);
                    }
                }
            }
        }

        /// <summary>
        /// A null master is ignored and nothing is registered.
        /// </summary>
        public void AddCm(CyCompName compName, CyComponentMaster cm)
        {
            if (cm == null)
            {
                return;
            }

            List<CyComponentMaster> masterList;
            if (m_componentNameToMasterList.TryGetValue(compName.ComponentName, out masterList))
            {
                // Extra masters are appended after the first, so lookups see a new master only
                // after the earlier ones are removed.
                masterList.Add(cm);
            }
            else
            {
                AddCmList(compName, new List<CyComponentMaster>{cm});
            }
        }

        private void AddCmList(CyCompName componentName, List<CyComponentMaster> masterList)
        {
            // AddCmList is reached only when the component name is not yet in the table.
            m_componentNameToMasterList.Add(componentName.ComponentName, masterList);

            if (!m_baseNameToComponentNameList.ContainsKey(componentName.BaseName))
            {
                m_baseNameToComponentNameList.Add(componentName.BaseName, new List<CyCompName>());
            }

            List<CyCompName> componentNames = m_baseNameToComponentNameList[componentName.BaseName];
            // Adds the name to the base-name list only if no entry there compares equal (CompareTo
            // == 0), which keeps that list free of duplicates.
            if (-1 == componentNames.FindIndex(delegate
                                                   (CyCompName name)
                                               {
                                                   return name.CompareTo(componentName) == 0;
                                               }))
            {
                componentNames.Add(componentName);
            }
        }

        private void RemoveCompName(CyCompName compName)
        {
            if (m_componentNameToMasterList.ContainsKey(compName.ComponentName))
            {
                m_componentNameToMasterList.Remove(compName.ComponentName);

                // Remove component CompName & CM from repository.
                List<CyCompName> componentNames = m_baseNameToComponentNameList[compName.BaseName];
                // Removes every entry that compares equal to the name, then drops the base-name
                // key when nothing is left.
                componentNames.RemoveAll(delegate(CyCompName n) { return n.CompareTo(compName) == 0; });
                if (componentNames.Count == 0)
                {
                    m_baseNameToComponentNameList.Remove(compName.BaseName);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns true with the first master; an unknown name or an empty list gives false and
        /// null.
        /// </summary>
        public bool TryGetMaster(CyCompName compName, out CyComponentMaster master)
        {
            bool success = false;
            master = null;

            List<CyComponentMaster> masterList;
            if(m_componentNameToMasterList.TryGetValue(compName.ComponentName, out masterList))
            {
                if (masterList != null && masterList.Count > 0)
                {
                    master = masterList[0];
                    success = true;
                }
            }
            return success;
        }

        /// <param name="baseName">The name of the component without version, CY_REV_#, or instance name.</param>
        /// <param name="selector">The selector to use when sorting CMs.</param>
        public List<CyComponentMaster> RelevantCmListForBaseName(string baseName, DralaZaelector selector)
        {
            // For each component name under the base name, the first master is passed to
            // CyLibrary.GetBestFitRepresentation with the selector. Null results are skipped, and
            // the results keep the order of the stored name list, which GetMatchingCompNames may
            // have sorted.
            List<CyComponentMaster> cmList = new List<CyComponentMaster>();

            List<CyCompName> compNameList;
            if (m_baseNameToComponentNameList.TryGetValue(baseName, out compNameList))
            {
                foreach (CyCompName cmpName in compNameList)
                {
                    List<CyComponentMaster> masterList;
                    if(m_componentNameToMasterList.TryGetValue(cmpName.ComponentName, out masterList))
                    {
                        if (masterList.Count > 0)
                        {
                            // Reads the same list as masterList, so this is masterList[0].
                            CyComponentMaster cm = m_componentNameToMasterList[cmpName.ComponentName][0];
                            CyComponentMaster cm2 = CyLibrary.GetBestFitRepresentation(cm, selector);
                            if (cm2 != null)
                            {
                                cmList.Add(cm2);
                            }
                        }
                    }
                }
            }
            return cmList;
        }
    }
}
