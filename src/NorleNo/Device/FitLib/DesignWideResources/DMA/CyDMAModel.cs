/*
 * Tracks the DMA instances of a design, the channel and priority the fitter placed each one at,
 * and the priority a user sets per instance, and exposes them to automation clients. CyDMAModel
 * reloads fitter results whenever the fitter database changes, keying each channel/priority pair
 * by hierarchical name. User-set priorities live in the stored DMA data, keyed by instance GUID
 * path. GetPriority and GetChannelValue bridge the two by resolving a GUID path to an instance and
 * then to its hierarchical name. CyAutoDwrCategoryDma wraps the model, finds instances by
 * hierarchical name, and either returns snapshots or forwards priority changes to SetPriority.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.JalneMex;
using NorleNo.Device.FitLib.Models;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.DMA
{
    /// <summary>
    /// DMA resource model: holds the channel and priority the fitter assigned to each DMA instance,
    /// keyed by hierarchical name, keeps the priority chosen for an instance (which comes first),
    /// and reports chosen priorities outside the device's range.
    /// </summary>
    public class CyDMAModel : CyNameGUIDXrefResourceModel, ICyDMAModel, IGarreTecDmaQuery
    {
        /// <summary>
        /// Fitter output keyed by hierarchical name, where First is the channel and Second the
        /// priority. FitterDataChanged refills it from scratch each time.
        /// </summary>
        protected CyDictionary<string, CyPair<int, int>> FitterResults
        {
            get { return m_fitterResults; }
        }
        private readonly CyDictionary<string, CyPair<int, int>> m_fitterResults = new CyDictionary<string, CyPair<int, int>>();

        /// <summary>
        /// Messages by ID for GetErrorMsg; the same map is handed to the priority range check in
        /// UpdateErrors.
        /// </summary>
        CyDictionary<string, string> m_errorMap;

        /// <summary>
        /// Parsed once in the constructor from the selected device's DMA priority parameters. Its
        /// Default is used for entries stored as "Default".
        /// </summary>
        private CyPriorityInfo m_info;
        
        public CyDMAModel(ICyResourceModelMgr dwrMgr, WellaTo framework) : base(dwrMgr, framework)
        {
            m_info = CyPriorityInfo.ParsePriorityInfo(dwrMgr.SelectedDevice.DeviceParams.DmaPriorities);
            m_errorMap = new CyDictionary<string, string>();
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
            // nothing to do
        }
        
        public override CyResourceType ResourceType
        {
            get { return CyResourceType.DMA; }
        }

        public override string ResourceLocalizedName
        {
            get { return ralrilor.DMA; }
        }
        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {
        }
        protected override bool DoRequireReload(List<CyResourceType> resources)
        {
            return false;
        }
        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
        }

        public override string GetErrorMsg(string id)
        {
            // IDs with no recorded message yield an empty string rather than null.
            return m_errorMap.ContainsKey(id) ? m_errorMap[id] : string.Empty;
        }

        protected override void UpdateErrors()
        {
            // Passes the stored DMA data of the instances in InstIDs, together with m_info and
            // m_errorMap, to the priority range check.
            CyResourceModel.ExtractPriorityOutOfRangeRangeErrors(NoticeSet, m_info, InstIDs, GetStoredData(CyResourceDWRKey.DMA), GetInstance, this, DWRMgr, m_errorMap);
        }

        protected override void ReloadDesignInfo(CyFullDesign design)
        {
            // Restricts the known instances to those IsDMA accepts, before the base reload runs.
            UpdateKnownInstances(design, IsDMA);
            base.ReloadDesignInfo(design);
        }

        /// <summary>
        /// Accepts all three DMA component sets, including the M0S8 and PDL channel components.
        /// </summary>
        public static bool IsDMA(CyInst inst)
        {
            return CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.DMA)
                    || CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.DMA_CHANNEL_M0S8)
                    || CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.DMA_CHANNEL_PDL);
        }

        /// <summary>
        /// Narrower than IsDMA because it accepts only the plain DMA set, so channel-component
        /// instances count as DMA elsewhere but return false here.
        /// </summary>
        public static bool IsDMAUnderstoodByDMAWizard(CyInst inst)
        {
            return CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.DMA);
        }

        public override void FitterDataChanged(string fitterDBPath)
        {
            // Cleared first so that a missing or unreadable file leaves no stale results; the
            // model still raises its change event below.
            m_fitterResults.Clear();
            CyErr err;
            if (CyFile.Exists(fitterDBPath, out err))
            {
                CyRsltOrErr<CyDictionary<string, CyPair<int, int>>> rslt = CyFitFile.ReadDma(fitterDBPath);
                if (rslt.IsOk)
                {
                    foreach (var item in rslt.Value)
                    {
                        // The fitter file names instances by RTL name. Converting to hierarchical
                        // names lets GetChannelAndPriorityData find them through inst.HierName.
                        m_fitterResults.Add(CyRTLUtils.ConvertRTLNameToHierName(item.Key), item.Value);
                    }
                }
            }
            OnModelChanged(EventArgs.Empty);
            base.FitterDataChanged(fitterDBPath);
        }

        public override bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath)
        {
            var data = GetStoredData(CyResourceDWRKey.DMA);
            // The fetched data is written back only when UpdateKey reports a change, and the
            // return value tells the caller whether it did.
            var changed = UpdateKey(data, oldInstGuidPath, newInstGuidPath);
            if (changed)
            {
                SetDataInDWRMgr(CyResourceDWRKey.DMA, data, new Dictionary<string, string>());
                return true;
            }
            return false;
        }

        public override void SaveAllDataInDWRMgr()
        {
            // nothing to do
        }

        /// <summary>
        /// Resolves the GUID path to an instance, then looks up its fitter result by hierarchical
        /// name. Returns null when the instance is unknown or the fitter has no entry for it.
        /// </summary>
        protected virtual CyPair<int, int> GetChannelAndPriorityData(string id)
        {
            CyInst inst = GetInstance(id);
            CyPair<int, int> rslt;
            if (inst != null && m_fitterResults.TryGetValue(inst.HierName, out rslt))
            {
                return rslt;
            }
            return null;
        }

        public string GetChannel(string id)
        {
            int ch = GetChannelValue(id);
            // GetChannelValue signals "no result" with -1, which is shown as ralrilor.Unknown;
            // channel 3 becomes "3".
            return ch == -1 ? ralrilor.Unknown : ch.ToString();
        } 
       
        public virtual int GetChannelValue(string guidPath) // lookup by guid_inst
        {
            CyPair<int, int> d = GetChannelAndPriorityData(guidPath);
            // Returns -1 when there is no fitter result, otherwise the pair's First element.
            return d == null ? -1 : d.First;
        }

        public virtual void SetPriority(string guidPath, CyPriority priority) // lookup by guid_inst
        {
            // Kept per instance as the interrupt model keeps an interrupt's priority: "Default" or
            // the number, written back (marking the document changed) only when it differs.
            var data = GetStoredData(CyResourceDWRKey.DMA);
            // Priority 3 is stored as "3", while a default priority is stored as the word alone,
            // so GetPriority reads the device default again later.
            string value = priority.IsDefault ? "Default" : priority.Priority.ToString();
            CyResourceEntry entry;
            if (!data.TryGetValue(guidPath, out entry) || entry.GetValueAs<string>() != value)
            {
                data[guidPath] = new CyResourceEntry(value);
                SetDataInDWRMgr(CyResourceDWRKey.DMA, data, GetAllInstGuidsToHierNames());
            }
        }
        public virtual CyPriority GetPriority(string id) // lookup by guid_inst
        {
            // A priority chosen for the instance comes before the fitter's.
            CyResourceEntry entry;
            if (GetStoredData(CyResourceDWRKey.DMA).TryGetValue(id, out entry))
            {
                string stored = entry.GetValueAs<string>();
                // A stored "Default" maps to the device's default with the default flag set; a
                // stored "5" maps to priority 5, not default.
                return stored == "Default" ? new CyPriority(m_info.Default, true) : new CyPriority(int.Parse(stored), false);
            }
            CyPair<int, int> d = GetChannelAndPriorityData(id);
            // With neither stored nor fitter data, the three-argument constructor with priority 0
            // is returned. Otherwise the result is the fitter's priority (Second), marked
            // non-default.
            return d == null ? new CyPriority(0, false, true) : new CyPriority(d.Second, false);
        }

        public override void PerformDataFixup(ICyDWRDataFixup dataFixup)
        {
            var dirty = false;
            var data = GetStoredData(CyResourceDWRKey.DMA);
            var dataNew = new CyDictionary<string, CyResourceEntry>();
            foreach (var item in data)
            {
                // Each key goes through the copy-paste fix-up and is copied into dataNew whether
                // or not it changed.
                var instPath = CyInst.GetCopyPasteFixedUpInstPath(item.Key);
                dirty = dirty || instPath != item.Key;
                dataNew[instPath] = item.Value;
            }

            // The new map is handed over only if at least one key changed; the base fix-up runs
            // either way.
            if (dirty)
            {
                dataFixup.FixupAssociatedData(ResourceType, CyResourceDWRKey.DMA, dataNew);
            }

            base.PerformDataFixup(dataFixup);
        }
        
        #region ICyDMAModel Members

        public CyPriorityInfo PriorityInfo { get { return m_info; } }
        /// <summary>
        /// Counts the instances in InstIDs, whether or not the fitter assigned them.
        /// </summary>
        public int NumDmaUsed { get { return InstIDsCount; } }

        public int GetPriorityByHierName(string hierName)
        {
            string guid = GetGUIDByHierName(hierName);
            // An unknown hierarchical name yields the device default rather than an error.
            return guid == null ? PriorityInfo.Default : GetPriority(guid).Priority;
        }

        #endregion

        protected override ICyAutoDwrCategory CreateAutoModel()
        {
            // The automation object receives this model but holds it only weakly.
            return new CyAutoDwrCategoryDma(WellaTo.MainFramework, this);
        }
    }

    /// <summary>
    /// This is the automation layer for DMA. It allows access to DMA properties through the ICyAutoDwrCategoryDma API.
    /// </summary>
    public class CyAutoDwrCategoryDma : CyAutoFwkBase, ICyAutoDwrCategoryDma
    {
        /// <summary>
        /// Snapshot of one DMA instance, taken at creation; later changes to the model are not
        /// reflected in it.
        /// </summary>
        private class CyAutoDwrDma : CyAutoMarshalByRefObject, ICyAutoDwrDma
        {
            public string Name { get; private set; }

            public int Priority { get; private set; }

            public bool IsPriorityDefault { get; private set; }

            public int Channel { get; private set; }

            public CyAutoDwrDma(string name, int priority, bool isPriorityDefault, int channel)
            {
                Name = name;
                Priority = priority;
                IsPriorityDefault = isPriorityDefault;
                Channel = channel;
            }
        }

        /// <summary>
        /// Held weakly so that this automation object does not by itself keep the model alive.
        /// </summary>
        private readonly WeakReference m_model;

        public CyAutoDwrCategoryDma(WellaTo fwk, ICyDMAModel model) : base(fwk)
        {
            m_model = new WeakReference(model);
        }

        protected ICyDMAModel GetModel()
        {
            // Resolves the weak reference on every call, giving Strong the message to use.
            return Strong<ICyDMAModel>(m_model, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        private CyAutoDwrDma CreateAutoDwrDma(string guidPath)
        {
            var model = GetModel();
            var instance = model.GetInstance(guidPath);
            var priority = model.GetPriority(guidPath);
            // Channel is -1 when the fitter has no result for the instance.
            return new CyAutoDwrDma(instance.HierName, priority.Priority, priority.IsDefault, model.GetChannelValue(guidPath));
        }

        /// <summary>
        /// Linear scan of InstIDs comparing hierarchical names. The first match wins, and null
        /// means no instance has that name.
        /// </summary>
        private string FindGuidPathByName(string name)
        {
            var model = GetModel();
            foreach (string guid in model.InstIDs)
            {
                CyInst inst = model.GetInstance(guid);
                if (inst.HierName == name)
                {
                    return guid;
                }
            }
            return null;
        }

        #region ICyAutoDwrCategoryDma Members

        IEnumerable<ICyAutoDwrDma> ICyAutoDwrCategoryDma.DmaEntries
        {
            get
            {
                // Builds a fresh list on every get, with one snapshot per instance in InstIDs.
                return SafeCallCustom(() =>
                {
                    var entries = new List<CyAutoDwrDma>();
                    var model = GetModel();
                    foreach (string guid in model.InstIDs)
                    {
                        entries.Add(CreateAutoDwrDma(guid));
                    }
                    return entries;
                });
            }
        }

        int ICyAutoDwrCategoryDma.DmaCount
        {
            get { return SafeCallCustom(() => GetModel().NumDmaUsed); }
        }

        int ICyAutoDwrCategoryDma.MinimumPriorityValue
        {
            get { return SafeCallCustom(() => GetModel().PriorityInfo.Minimum); }
        }

        int ICyAutoDwrCategoryDma.MaximumPriorityValue
        {
            get { return SafeCallCustom(() => GetModel().PriorityInfo.Maximum); }
        }

        int ICyAutoDwrCategoryDma.DefaultPriority
        {
            get { return SafeCallCustom(() => GetModel().PriorityInfo.Default); }
        }

        CyAutoErr ICyAutoDwrCategoryDma.GetDmaByName(string name, out ICyAutoDwrDma dma)
        {
            // The lambda cannot assign the out parameter directly, so it fills this local, which
            // is copied to dma after SafeCall. dma stays null for an unknown name.
            CyAutoDwrDma _dma = null;
            CyAutoErr err = SafeCall(() =>
            {
                var guid = FindGuidPathByName(name);
                if (string.IsNullOrEmpty(guid))
                {
                    return new CyAutoErr("Failure in 'GetDmaByName'. Unknown DMA: " + name);
                }
                _dma = CreateAutoDwrDma(guid);
                return CyAutoErr.OK;
            });
            dma = _dma;
            return err;
        }

        CyAutoErr ICyAutoDwrCategoryDma.SetPriority(string name, int priority)
        {
            CyAutoErr err = SafeCall(() =>
            {
                var guid = FindGuidPathByName(name);
                if (string.IsNullOrEmpty(guid))
                {
                    return new CyAutoErr("Failure in 'SetPriority'. Unknown DMA: " + name);
                }
                var model = GetModel();
                // The value is stored as given, as a non-default priority; it is not compared with
                // MinimumPriorityValue or MaximumPriorityValue here.
                model.SetPriority(guid, new CyPriority(priority, false));
                return CyAutoErr.OK;
            });
            return err;
        }

        CyAutoErr ICyAutoDwrCategoryDma.SetPriorityToDefault(string name)
        {
            CyAutoErr err = SafeCall(() =>
            {
                var guid = FindGuidPathByName(name);
                if (string.IsNullOrEmpty(guid))
                {
                    return new CyAutoErr("Failure in 'SetPriorityToDefault'. Unknown DMA: " + name);
                }
                var model = GetModel();
                // The default flag makes SetPriority store "Default", so the instance then follows
                // m_info.Default rather than a fixed number.
                model.SetPriority(guid, new CyPriority(model.PriorityInfo.Default, true));
                return CyAutoErr.OK;
            });
            return err;
        }

        #endregion
    }
}
