/*
 * Collects the outcome of a component update pass: instances to move to a new component name and
 * parcels, each tied to the component manager and document it came from. AddInstance and AddParcel
 * both feed a shared update index, while instances and parcels are also kept in their own stores
 * for the public ICyCutOutputData view. The nested info class holds a three-level map from manager
 * to document to instance and its new name, and the properties read results back from it.
 * ClearUpdateInfo empties all three stores together so they stay in step.
 */
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base;

namespace NorleNo.Gde.ComponentUpdateTool
{
    class CyCutOutputData : ICyCutOutputData
    {
        #region fields
        ICollection<ICyComponentManager> m_compMgrs;
        /// <summary>
        /// Union of instance and parcel entries; Projects is derived from this, not from the
        /// instance-only store.
        /// </summary>
        CyCutOutputDataInstanceInfo m_updateInfo;
        Dictionary<string, CyWcdParcel> m_parcels;
        /// <summary>
        /// Holds only entries added through AddInstance, so Instances and InstanceCount leave out
        /// parcel-driven updates.
        /// </summary>
        CyCutOutputDataInstanceInfo m_instances;
        #endregion

        #region Constructor

        internal CyCutOutputData(IEnumerable<ICyComponentManager> compMgrs)
        {
            m_compMgrs = new List<ICyComponentManager>(compMgrs);

            // Archiving defaults to on; only code inside the assembly can turn it off, through the
            // internal setter.
            ArchiveRequested = true;
            m_updateInfo = new CyCutOutputDataInstanceInfo();
            m_parcels = new Dictionary<string, CyWcdParcel>();
            m_instances = new CyCutOutputDataInstanceInfo();
        }
        #endregion

        #region Methods

        internal void AddInstance(ICyComponentManager mgr, CyCutDocument cutDoc, ICyCutInst inst, CyCompName newVersion)
        {
            m_instances.Add(mgr, cutDoc, inst, newVersion);
            // Recording the instance here too means Projects also covers managers that have
            // instance updates but no parcels.
            m_updateInfo.Add(mgr, cutDoc, inst, newVersion);
        }

        internal void AddParcel(ICyComponentManager mgr, CyCutDocument cutDoc, ICyCutInst inst, CyCompName update, CyWcdParcel parcel)
        {
            // Keyed by parcel name, so a later parcel with the same name replaces the earlier one
            // and ParcelCount counts distinct names.
            m_parcels[parcel.Name] = parcel;
            m_updateInfo.Add(mgr, cutDoc, inst, update);
        }

        internal void ClearUpdateInfo()
        {
            m_updateInfo.Clear();
            m_instances.Clear();
            m_parcels.Clear();
        }

        internal ICyCutOutputDataInstanceInfo UpdateInfo
        {
            get { return m_updateInfo;}
        }
        #endregion

        #region ICyCutOutputData Members

        public IEnumerable<CyPrjMgmtProject> Projects
        {
            get
            {
                // Lazily enumerated, so it reflects whatever managers are in the update index when
                // the caller iterates, yielding one project per manager with any entry.
                foreach (var mgr in m_updateInfo.CompMgrs)
                {
                    yield return mgr.Project;
                }
            }
        }

        public bool ArchiveRequested { get; internal set;}

        public IEnumerable<CyWcdParcel> Parcels
        {
            get 
            { 
                return m_parcels.Values;
            }
        }

        public int ParcelCount
        {
            get { return m_parcels.Count; }
        }

        public ICyCutOutputDataInstanceInfo Instances
        {
            get { return m_instances; }
        }

        public int InstanceCount
        {
            get 
            { 
                // Sums the instance map sizes across every manager and document; for example, one
                // manager with two documents holding 2 and 1 instances gives 3.
                int count = 0;
                foreach (var mgr in Instances.CompMgrs)
                {
                    foreach (var doc in Instances.GetDocumentsFor(mgr))
                    {
                        count += Instances.GetUpdateInfoFor(mgr, doc).Count;
                    }
                }
                return count;
            }
        }

        #endregion

        #region UpdateInfo class

        private class CyCutOutputDataInstanceInfo : ICyCutOutputDataInstanceInfo
        {
            /// <summary>
            /// Maps manager to document to instance to the new component name for that instance.
            /// </summary>
            CyDictionary<ICyComponentManager, CyDictionary<CyCutDocument, CyDictionary<ICyCutInst, CyCompName>>> m_info;

            public CyCutOutputDataInstanceInfo()
            {
                m_info = new CyDictionary<ICyComponentManager, CyDictionary<CyCutDocument, CyDictionary<ICyCutInst, CyCompName>>>();
            }

            public void Clear()
            {
                m_info.Clear();
            }

            internal void Add(ICyComponentManager mgr, CyCutDocument cutDoc, ICyCutInst inst, CyCompName newVersion)
            {
                  CyDictionary<CyCutDocument, CyDictionary<ICyCutInst, CyCompName>> docInfo;
                  // Missing levels are created on demand, so Add accepts a manager or document it
                  // has not seen before.
                  if (!m_info.TryGetValue(mgr, out docInfo))
                  {
                      docInfo = new CyDictionary<CyCutDocument, CyDictionary<ICyCutInst, CyCompName>>();
                      m_info[mgr] = docInfo;
                  }

                  CyDictionary<ICyCutInst, CyCompName> instInfo;
                  if (!docInfo.TryGetValue(cutDoc, out instInfo))
                  {
                      instInfo = new CyDictionary<ICyCutInst, CyCompName>();
                      docInfo[cutDoc] = instInfo;
                  }
                  // The indexer overwrites, so adding the same instance again keeps only the
                  // latest name and does not raise the count.
                  instInfo[inst] = newVersion;
            }
    
            #region ICyCutOutputDataInstanceInfo Members

            public IEnumerable<ICyComponentManager> CompMgrs
            {
                get { return m_info.Keys; }
            }

            public IEnumerable<CyCutDocument> GetDocumentsFor(ICyComponentManager mgr)
            {
                CyDictionary<CyCutDocument, CyDictionary<ICyCutInst, CyCompName>> docInfo;
                // An unknown manager yields an empty array rather than null, so callers can
                // iterate without checking.
                IEnumerable<CyCutDocument> result = m_info.TryGetValue(mgr, out docInfo)
                                                 ? docInfo.Keys
                                                 : new CyCutDocument[]{};

                return result;
            }

            public ICyEnumerable<KeyValuePair<ICyCutInst, CyCompName>> GetUpdateInfoFor(ICyComponentManager mgr, CyCutDocument doc)
            {
                // Starts as an empty vector and is kept when the manager or document is unknown,
                // so InstanceCount reads a zero count instead of failing.
                ICyEnumerable<KeyValuePair<ICyCutInst, CyCompName>> instInfo = new CyVector<KeyValuePair<ICyCutInst, CyCompName>>(0);
                CyDictionary<CyCutDocument, CyDictionary<ICyCutInst, CyCompName>> docInfo;
                CyDictionary<ICyCutInst, CyCompName> curInstInfo;
                if (m_info.TryGetValue(mgr, out docInfo) && docInfo.TryGetValue(doc, out curInstInfo))
                {
                    instInfo = curInstInfo;
                }
                return instInfo;
            }

            #endregion
        }
        #endregion
    }
}
