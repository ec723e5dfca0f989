using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    /// <summary>
    /// Base of the design-wide resource models (pins, clocks, interrupts, DMA, system ...). A model
    /// keeps its settings in the design-wide resources manager under its resource type, follows the
    /// elaborated design of the owning project (the instances it manages are kept by GUID path), and
    /// publishes its notices into its own notice set.
    /// </summary>
    public abstract class CyResourceModel : ICyResourceModel, ICyBGElabClient
    {
        private readonly ICyResourceModelMgr m_dwrMgr;
        private readonly WellaTo m_framework;
        private readonly CyStsMsgNoticeSet m_noticeSet;
        /// <summary>Instances managed by this model, by GUID path, in design order.</summary>
        private readonly Dictionary<string, CyInst> m_instances = new Dictionary<string, CyInst>();
        private bool m_disposed;

        protected CyResourceModel(ICyResourceModelMgr dwrMgr)
            : this(dwrMgr, null)
        {
        }

        protected CyResourceModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
        {
            m_dwrMgr = dwrMgr;
            m_framework = framework;
            m_noticeSet = new CyStsMsgNoticeSet(CyApp.GetCurrentApp().MessageManager);
        }

        /// <summary>
        /// Copy for an editor's private clone: same manager and instances, its own notice set.
        /// </summary>
        protected CyResourceModel(CyResourceModel src)
            : this(src.m_dwrMgr, src.m_framework)
        {
            foreach (var kvp in src.m_instances)
            {
                m_instances.Add(kvp.Key, kvp.Value);
            }
        }

        #region Properties

        public ICyResourceModelMgr DWRMgr
        {
            get { return m_dwrMgr; }
        }

        protected WellaTo Framework
        {
            get { return m_framework; }
        }

        public abstract CyResourceType ResourceType { get; }

        public abstract string ResourceLocalizedName { get; }

        public CyStsMsgNoticeSet NoticeSet
        {
            get { return m_noticeSet; }
        }

        public event EventHandler ModelChanged;
        public event EventHandler ErrorsChanged;

        #endregion

        #region Life cycle

        /// <summary>
        /// Reads the device and the stored settings; called once by the factory before the model
        /// is registered with the manager.
        /// </summary>
        public virtual void Initialize()
        {
            var deviceQuery = m_dwrMgr as ICySelectedDeviceQuery;
            if (deviceQuery != null)
            {
                if (deviceQuery.SelectedDevice != null)
                {
                    InitializeDeviceInfo(deviceQuery.SelectedDevice);
                }
                deviceQuery.SelectedDeviceChanged += DwrMgr_SelectedDeviceChanged;
            }
            ReloadDWRInfo(CyDWRChangeType.Replace);
        }

        /// <summary>Called once every model of the manager is registered.</summary>
        public virtual void PostModelsLoadedInit()
        {
        }

        /// <summary>
        /// Starts following the elaborated design of the owning project; results that already
        /// exist are read at once.
        /// </summary>
        public virtual void HandleProjectFullyLoaded()
        {
            var elaborator = CyBGElaborator.GetAppPlugin();
            if (elaborator != null)
            {
                elaborator.AddClient(this);
                var eInfo = GetElabInfo();
                if (eInfo != null)
                {
                    ReloadElabInfo(eInfo);
                }
            }
        }

        private void DwrMgr_SelectedDeviceChanged(object sender, CyDeviceEventArgs e)
        {
            var device = m_dwrMgr.SelectedDevice;
            if (device != null)
            {
                InitializeDeviceInfo(device);
            }
            OnModelChanged(EventArgs.Empty);
            PublishErrors();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
            if (wasUser)
            {
                var deviceQuery = m_dwrMgr as ICySelectedDeviceQuery;
                if (deviceQuery != null)
                {
                    deviceQuery.SelectedDeviceChanged -= DwrMgr_SelectedDeviceChanged;
                }
                var elaborator = CyBGElaborator.GetAppPlugin();
                if (elaborator != null)
                {
                    elaborator.RemoveClient(this);
                }
                m_noticeSet.Dispose();
            }
        }

        #endregion

        #region What each model provides

        protected virtual void InitializeDeviceInfo(ICyDcDevice device)
        {
        }

        /// <summary>True when a change of the given resources requires this model to reload.</summary>
        protected virtual bool DoRequireReload(List<CyResourceType> resources)
        {
            return false;
        }

        /// <summary>Rereads the settings stored in the manager.</summary>
        protected virtual void ReloadDWRInfo(CyDWRChangeType changeType)
        {
        }

        /// <summary>Rebuilds the model's notices into NoticeSet.</summary>
        protected virtual void UpdateErrors()
        {
        }

        /// <summary>Follows a new elaboration of the design.</summary>
        protected virtual void ReloadDesignInfo(CyFullDesign design)
        {
        }

        protected virtual void ReloadElabInfo(CyElabInfo eInfo)
        {
            ReloadDesignInfo(eInfo.Design);
            OnModelChanged(EventArgs.Empty);
            PublishErrors();
        }

        public virtual void SaveAllDataInDWRMgr()
        {
        }

        public virtual string GetErrorMsg(string id)
        {
            return string.Empty;
        }

        public virtual bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath)
        {
            return false;
        }

        public virtual void FitterDataChanged(string fitterDBPath)
        {
        }

        public virtual void PerformDataFixup(ICyDWRDataFixup dataFixup)
        {
        }

        public virtual IList<KeyValuePair<string, string>> GetHeaders()
        {
            return new List<KeyValuePair<string, string>>();
        }

        protected virtual ICyAutoDwrCategory CreateAutoModel()
        {
            return null;
        }

        ICyAutoDwrCategory ICyResourceModel.CreateAutoModel()
        {
            return CreateAutoModel();
        }

        #endregion

        #region Changes and notices

        /// <summary>
        /// The manager's data changed: the model reloads when the change is its own or one it
        /// depends on, or when the whole data set was replaced (the file reloaded) or put back by
        /// Edit > Undo / Redo.
        /// </summary>
        public void DataChanged(IEnumerable<CyResourceType> resources, CyDWRChangeType changeType)
        {
            var list = new List<CyResourceType>(resources);
            if (changeType == CyDWRChangeType.Replace || changeType == CyDWRChangeType.Undo || list.Contains(ResourceType) || DoRequireReload(list))
            {
                ReloadDWRInfo(changeType);
                OnModelChanged(EventArgs.Empty);
                PublishErrors();
            }
        }

        protected virtual void OnModelChanged(EventArgs e)
        {
            var handler = ModelChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Clears the notices, rebuilds them and tells the listeners.</summary>
        protected void PublishErrors()
        {
            m_noticeSet.Clear();
            UpdateErrors();
            var handler = ErrorsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Stored data

        /// <summary>The data stored under the key, or an empty set.</summary>
        protected CyDictionary<string, CyResourceEntry> GetStoredData(CyResourceDWRKey key)
        {
            CyDictionary<string, CyResourceEntry> data;
            if (!m_dwrMgr.TryGetAssociatedData(key, out data) || data == null)
            {
                data = new CyDictionary<string, CyResourceEntry>();
            }
            return data;
        }

        /// <summary>
        /// Stores the data under the key for this model's resource type. instGuidToHierName names
        /// the instances the data refers to.
        /// </summary>
        protected void SetDataInDWRMgr(CyResourceDWRKey key, CyDictionary<string, CyResourceEntry> data, Dictionary<string, string> instGuidToHierName)
        {
            SetDataInDWRMgr(key, data, instGuidToHierName, false);
        }

        /// <summary>
        /// As above; with reloadModel the model rereads the stored settings once the manager has
        /// taken the data. Either way the manager calls back (it always does) and the model tells
        /// its editors that it changed.
        /// </summary>
        protected void SetDataInDWRMgr(CyResourceDWRKey key, CyDictionary<string, CyResourceEntry> data, Dictionary<string, string> instGuidToHierName, bool reloadModel)
        {
            System.Windows.Forms.MethodInvoker callback = () =>
            {
                if (reloadModel)
                {
                    ReloadDWRInfo(CyDWRChangeType.Replace);
                }
                OnModelChanged(EventArgs.Empty);
            };
            m_dwrMgr.SetAssociatedData(new CyDWRDataChangeInfo(ResourceType, key, data, instGuidToHierName, callback));
        }

        /// <summary>
        /// Renames a key (an instance GUID path) and the keys below it. Returns whether anything
        /// was renamed.
        /// </summary>
        protected static bool UpdateKey(CyDictionary<string, CyResourceEntry> dict, string oldKey, string newKey)
        {
            var renamed = dict.Keys.Where(k => k == oldKey || k.StartsWith(oldKey + "/", StringComparison.Ordinal)).ToList();
            foreach (var key in renamed)
            {
                var value = dict[key];
                dict.Remove(key);
                dict[newKey + key.Substring(oldKey.Length)] = value;
            }
            return renamed.Count > 0;
        }

        #endregion

        #region Instances

        /// <summary>GUID paths of the instances this model manages.</summary>
        public IEnumerable<string> InstIDs
        {
            get { return new List<string>(m_instances.Keys); }
        }

        protected int InstIDsCount
        {
            get { return m_instances.Count; }
        }

        /// <summary>The instance of the GUID path, or null when the model doesn't know it.</summary>
        public CyInst GetInstance(string instGuidPath)
        {
            CyInst inst;
            return instGuidPath != null && m_instances.TryGetValue(instGuidPath, out inst) ? inst : null;
        }

        /// <summary>Keeps the instances of the design that the predicate accepts.</summary>
        protected void UpdateKnownInstances(CyFullDesign design, Predicate<CyInst> isManaged)
        {
            m_instances.Clear();
            if (design == null)
            {
                return;
            }
            foreach (CyInst inst in design.FindAllElabInsts())
            {
                if (isManaged(inst) && !m_instances.ContainsKey(inst.InstGuidPath))
                {
                    m_instances.Add(inst.InstGuidPath, inst);
                }
            }
        }

        /// <summary>GUID path to hierarchical name of every managed instance.</summary>
        protected Dictionary<string, string> GetAllInstGuidsToHierNames()
        {
            var result = new Dictionary<string, string>();
            foreach (var kvp in m_instances)
            {
                result[kvp.Key] = kvp.Value.HierName;
            }
            return result;
        }

        public static bool IsInterrupt(CyInst inst)
        {
            return CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.ISR);
        }

        #endregion

        #region Design and project

        /// <summary>The last elaboration of the owning project, or null.</summary>
        protected CyElabInfo GetElabInfo()
        {
            var elaborator = CyBGElaborator.GetAppPlugin();
            if (elaborator == null)
            {
                return null;
            }
            return elaborator.GetElabResultsForProject(m_dwrMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>());
        }

        public static Guid? GetProjectId(ICyResourceModelMgr dwrMgr)
        {
            return dwrMgr == null ? null : CyPrjMgmtProject.GetProjectId(dwrMgr.GetOwningProject<CyPrjMgmtProject>());
        }

        public static Guid? GetProjectId(ICyResourceModel model)
        {
            return model == null ? null : GetProjectId(model.DWRMgr);
        }

        /// <summary>
        /// The location of this resource's page in the design-wide resources editor.
        /// </summary>
        public IEnumerable<CyDocLoc> CreateDocLoc()
        {
            return new[] { m_dwrMgr.CreateDocLoc(ResourceLocalizedName, string.Empty, string.Empty) };
        }

        #endregion

        #region ICyBGElabClient

        void ICyBGElabClient.Run(CyElabInfo eInfo)
        {
            if (!m_disposed && eInfo != null && ReferenceEquals(eInfo.Project, m_dwrMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>()))
            {
                ReloadElabInfo(eInfo);
            }
        }

        bool ICyBGElabClient.UnhookOnWkspClose
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Checks the priorities stored for the instances against the device's range: each one out
        /// of range gets a notice and an entry in errorMap (instance GUID path to message).
        /// </summary>
        public static void ExtractPriorityOutOfRangeRangeErrors(CyStsMsgNoticeSet noticeSet, CyPriorityInfo info, IEnumerable<string> instIDs,
            CyDictionary<string, CyResourceEntry> storedData, Func<string, CyInst> getInstance, ICyResourceModel model,
            ICyResourceModelMgr dwrMgr, CyDictionary<string, string> errorMap)
        {
            errorMap.Clear();
            foreach (string id in instIDs)
            {
                CyResourceEntry entry;
                int priority;
                if (!storedData.TryGetValue(id, out entry) || !entry.IsType<string>() ||
                    !int.TryParse(entry.GetValueAs<string>(), out priority))
                {
                    continue;
                }
                if (priority < info.Minimum || info.Maximum < priority)
                {
                    CyInst inst = getInstance(id);
                    string name = inst == null ? id : inst.HierName;
                    var locs = new List<CyDocLoc> { dwrMgr.CreateDocLoc(model.ResourceLocalizedName, id, name) };
                    CyStsMsg msg = fit.PriorityOutOfRange(noticeSet, GetProjectId(dwrMgr), model, locs, priority, info.Minimum, info.Maximum);
                    errorMap[id] = msg.MsgSummary;
                }
            }
        }
    }

    /// <summary>
    /// A resource model whose instances are also looked up by hierarchical name.
    /// </summary>
    public abstract class CyNameGUIDXrefResourceModel : CyResourceModel
    {
        protected CyNameGUIDXrefResourceModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
            : base(dwrMgr, framework)
        {
        }

        /// <summary>GUID path of the managed instance with that hierarchical name, or null.</summary>
        public string GetGUIDByHierName(string hierName)
        {
            foreach (string id in InstIDs)
            {
                CyInst inst = GetInstance(id);
                if (inst != null && inst.HierName == hierName)
                {
                    return id;
                }
            }
            return null;
        }
    }
}
