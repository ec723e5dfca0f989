using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Gde.ComponentUpdateTool {
    /// <summary>
    /// Holds the relavent information for a CySchematic so the information
    /// does not have to be recalculated every time a new schematic is opened
    /// </summary>
    public class CySchematicUpdateInfo {
        #region Member Variables

        /// <summary>
        /// Built once in the constructor; later changes to the schematic are not reflected.
        /// </summary>
        private CySchematic                                  m_schematic;       
        /// <summary>
        /// Keyed by component base name; each list holds the instances of that component that have
        /// some other version available.
        /// </summary>
        private CyDictionary<string, List<CyInstanceUpgradeInfo>>  m_instancesDict;  
        private int                                          m_updateInstCount;
        private int                                          m_eligibleInstCount;
        private int                                          m_newerComponentCount;
        //In order to display the drop-down lists of the different versions,
        //we need to order the components according to version, keeping track
        //not of instance names but only of base name
        private CyDictionary<string, List<CyCompName>>             m_componentVersionList;

        /// <summary>
        /// A component can have both newer and older versions, so the two flags combine.
        /// </summary>
        [Flags]
        private enum UpdateType { NONE = 0, NEWER = 0x1, OLDER = 0x2 };
        #endregion

        #region Public/Internal Interface

        /// <summary>
        /// Creates a CySchematicUpdateInfo object for the CySchematic and prepares an updateable and upgradeable
        /// dictionary
        /// </summary>
        /// <param name="sch">The schematic to find the components and versions of</param>
        public CySchematicUpdateInfo(CySchematic sch) {
            m_schematic = sch;
            m_instancesDict = new CyDictionary<string,List<CyInstanceUpgradeInfo>>();
            m_componentVersionList = new CyDictionary<string,List<CyCompName>>();
            m_updateInstCount = 0;
            m_eligibleInstCount = 0;
            m_newerComponentCount = 0;
            // Must run after both dictionaries are created, since it fills them.
            PopulateEligibleList();
        }

        /// <summary>
        /// Fills m_instancesDict with the instances in the schematic that are eligible for an update.
        /// That way we can track selection/etc. of the components.
        /// </summary>
        private void PopulateEligibleList() {
            CyCompName inst;
            UpdateType update;

            // Each instance is counted once even when both newer and older versions exist.
            foreach (CyInst instance in m_schematic.Insts) {
                inst = new CyCompName(instance.BlockName);
                update = GetEligibleUpdateType(inst);
                if (update != UpdateType.NONE) { 

                    //generate the InstanceComponentDictionary for this component
                    if (!m_instancesDict.ContainsKey(inst.BaseName)) {
                        m_instancesDict.Add(inst.BaseName, new List<CyInstanceUpgradeInfo>());
                    }
                    m_instancesDict[inst.BaseName].Add(new CyInstanceUpgradeInfo(instance));
                    ++m_eligibleInstCount;
                    if ((update & UpdateType.NEWER) != 0) {
                        // Counts instances with a newer version, not distinct components, despite
                        // the name.
                        ++m_newerComponentCount;
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the instName is eligible to be updated
        /// </summary>
        /// <param name="instName">The name of the instance being tested as a <see cref="CyCompName"/></param>
        /// <returns>
        /// <code>UpdateType.NONE</code> if instName is not eligible
        /// <code>UpdateType.NEWER</code> if instName is updateable because of a newer component
        /// <code>UpdateType.OLDER</code> if instName is updateable because of an older component
        /// </returns>
        private UpdateType GetEligibleUpdateType(CyCompName instName) {
            string                              symbolBaseName = instName.BaseName;
            List<CyCompName>                    outVersions;                
            // Versions are looked up once per base name and cached, so later instances of the same
            // component skip the library scan.
            if (!m_componentVersionList.ContainsKey(symbolBaseName)) {
                CyBlockSelector blockSelector = m_schematic.BlockSelector;
                List<CyBlockMaster> symbolsList = m_schematic.Library.GetSymbolsAllVersions(blockSelector);
                // Added even if no match is found, so an empty list is cached and the instance
                // gets NONE.
                m_componentVersionList.Add(symbolBaseName, new List<CyCompName>());
                foreach (CyBlockMaster symbol in symbolsList) {
                    CyCompName version = new CyCompName(symbol.StorageName);
                    // Only symbols with the same base name and an implementation are update
                    // targets.
                    if (version.BaseName.Equals(symbolBaseName) && symbol.HasImplementationRep())
                    {
                        m_componentVersionList[symbolBaseName].Add(version);
                    }
                }
            }


            UpdateType updateType = UpdateType.NONE;
            if (m_componentVersionList.TryGetValue(symbolBaseName, out outVersions)) {

                foreach (CyCompName version in outVersions) {
                    // Same version gives 0 and sets no flag; e.g. instance version 2 against
                    // library versions 1, 2 and 3 yields OLDER | NEWER.
                    int result = instName.Version.CompareTo(version.Version);
                    if (result > 0) {
                        updateType |= UpdateType.OLDER;
                    } else if (result < 0) {
                        updateType |= UpdateType.NEWER;
                    }
                }
            }

            return updateType;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the instanceComponentDictionary that contains the eligible components
        /// </summary>
        public CyDictionary<string, List<CyInstanceUpgradeInfo>> InstanceDict {
            get {
                return m_instancesDict;
            }
        }

        /// <summary>
        /// Gets the schematic that this object refers to
        /// </summary>
        public CySchematic Schematic {
            get {
                return m_schematic;
            }
        }

        /// <summary>
        /// Gets/sets the <code>m_updateInstCount</code> member variable
        /// </summary>
        public int UpdateInstanceCount {
            get {
                return m_updateInstCount;
            }
            // Settable from outside, unlike the other counts; nothing here keeps it in range of
            // EligibleUpdateCount.
            set {
                m_updateInstCount = value;
            }
        }

        /// <summary>
        /// Gets the <code>m_eligibleInstCount</code> member variable
        /// </summary>
        public int EligibleUpdateCount {
            get {
                return m_eligibleInstCount;
            }
        }

        /// <summary>
        /// Gets the <code>m_newerComponentCount</code> member variable
        /// </summary>
        public int NewerComponentCount {
            get {
                return m_newerComponentCount;
            }
        }

        /// <summary>
        /// Gets the <code>m_componentVersionList</code> member variable
        /// </summary>
        public CyDictionary<string, List<CyCompName>> ComponentVersionList {
            get {
                return m_componentVersionList;
            }
        }
        #endregion
    }
}
