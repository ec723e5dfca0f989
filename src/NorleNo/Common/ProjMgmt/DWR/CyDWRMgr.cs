/*
 * Manages one project's design-wide resource data. It holds one CyDWRData object, which is
 * registered with the undo host through the Data setter, and one resource model per resource type,
 * built by the fitter's factory for the selected device. ProjectFullyLoaded drives start-up: it
 * sets the owner, loads the project's .cydwr file, then rebuilds models for the device. Models
 * write data through SetAssociatedData, either at once or batched between BeginGroupingDataSets
 * and EndGroupingDataSets. Each batch raises DataChanging and DataChanged, updates the instance
 * guid mapping and runs per-type callbacks. Saving, reloading and the modified flag only take
 * effect when the file belongs to the owning project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
namespace NorleNo.Common.ProjMgmt.DWR
{
    /// <summary>
    /// Fields marked CyNonSerializable are left out of archiving; the selected device is kept only
    /// as its part-number string and looked up again in DeserializationFixupV2.
    /// </summary>
    [Guid("5AF445AF-FDF5-4cbd-B277-908DBF7AFB5C")]
    [DebuggerDisplay("m_data={m_data}")]
    [CyTypeMapper]
    [CySerializable(Version=1)]
    public class CyDWRMgr : CyUndoHostImpl,
                          ICyUndoHost<CyDWRData>,
                          ICyLoadedFile,
                          ICyResourceModelMgr,
                          ICyResourceEditorMgr,
                          ICyResourceMgr,
                          ICySelectedDeviceQuery,
                          ICyArchiverHooksV2,
                          ICyDWRDataFixup,
                          ICyComponentUpdateDocument,
                          IDisposable
    {
        #region construction
        /// <summary>
        /// Assigning Data runs the full setter: change events fire and the data is registered for
        /// undo. m_resourceModels is still null at that moment, which is why OnDataChanged checks
        /// it for null. The owner is also null, so no refresh is raised and the modified flag ends
        /// up false.
        /// </summary>
        public CyDWRMgr()
        {
            Data = new CyDWRData();
            m_selectedDeviceName = null;
            m_selectedDevice = null;
            m_resourceModels = new CyDictionary<CyResourceType, ICyResourceModel>();
            m_owningPrj = null;
        }

        /// <summary>
        /// The owner is set only after this() has run, so the initial Data assignment raised no
        /// project refresh for it.
        /// </summary>
        public CyDWRMgr(CyPrjMgmtProjectPrivoNoExe prj)
            : this()
        {
            m_owningPrj = prj;
        }

        /// <summary>
        /// Used by the archiver; m_resourceModels is not created here and stays null until
        /// pvt_SetModel creates it, so code reached before that must tolerate null.
        /// </summary>
        protected CyDWRMgr(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);

            m_lock = new object();
        }

        /// <summary>
        /// Only the explicit Dispose path disposes models and drops the owner; the finalizer path
        /// (wasUser false) touches no other managed objects, since they may already be finalized.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                foreach (ICyResourceModel model in m_resourceModels.Values)
                {
                    model.Dispose();
                }

                m_resourceModels.Clear();

                m_owningPrj = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CyDWRMgr()
        {
            Dispose(false);
        }
        #endregion

        #region events and event handling
        /// <summary>
        /// Every event in this class uses the same pattern: the add and remove accessors lock
        /// m_lock, so concurrent subscriptions cannot lose a handler from the backing delegate.
        /// </summary>
        public event EventHandler<CyDeviceEventArgs> SelectedDeviceChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_selectedDeviceChanged += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_selectedDeviceChanged -= value;
                }
            }
        }

        /// <summary>
        /// Project-wide refresh events are raised before this manager's own subscribers run, and
        /// only when an owning project is set.
        /// </summary>
        protected virtual void OnSelectedDeviceChanged(CyDeviceEventArgs e)
        {
            if (m_owningPrj != null)
            {
                CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.PROJECT,
                         m_owningPrj,
                         CySsModelRefreshReasons.DWR_UPDATE);
                // The models are generated for the device: the explorer's node lists its editors.
                CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.DWR_Generate_Completed, m_owningPrj);
            }

            CyBasic.RaiseEvent(m_selectedDeviceChanged, this, e);
        }

        public event EventHandler<CyDataChangeEventArgs> DataChanging
        {
            add
            {
                lock (m_lock)
                {
                    m_dataChanging += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_dataChanging -= value;
                }
            }
        }

        protected virtual void OnDataChanging(CyDataChangeEventArgs e)
        {
            CyBasic.RaiseEvent(m_dataChanging, this, e);
        }

        public event EventHandler<CyDataChangeEventArgs> DataChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_dataChanged += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_dataChanged -= value;
                }
            }
        }

        /// <summary>
        /// Models learn of the changed resource types first, so they are up to date when the
        /// project refresh and the external subscribers run; the null check covers calls made
        /// during construction.
        /// </summary>
        protected virtual void OnDataChanged(CyDataChangeEventArgs e)
        {
            if (m_resourceModels != null)
            {
                foreach (ICyResourceModel model in m_resourceModels.Values)
                {
                    model.DataChanged(e.ResourceTypes, e.DataChangeType);
                }
            }

            if (m_owningPrj != null)
            {
                CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.PROJECT,
                         m_owningPrj,
                         CySsModelRefreshReasons.DWR_UPDATE);
            }

            CyBasic.RaiseEvent(m_dataChanged, this, e);
        }

        public event EventHandler ModelLoaded
        {
            add
            {
                lock (m_lock)
                {
                    m_modelLoaded += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_modelLoaded -= value;
                }
            }
        }

        protected virtual void OnModelLoaded(EventArgs e)
        {
            CyBasic.RaiseEvent(m_modelLoaded, this, e);
        }

        public event EventHandler DataSaving
        {
            add
            {
                lock (m_lock)
                {
                    m_dataSaving += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_dataSaving -= value;
                }
            }
        }

        protected virtual void OnDataSaving(EventArgs e)
        {
            CyBasic.RaiseEvent(m_dataSaving, this, e);
        }

        /// <summary>
        /// The device argument is not read; the factory is found from m_selectedDevice, so that
        /// field must already hold the new device, as UpdateSelectedDevice ensures. The dictionary
        /// is cleared first, so only models registered while CreateModels runs remain.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "device")]
        void CreateResourceModels(ICyDcDevice device)
        {
            m_resourceModels.Clear();

            ICyResourceFactory factory = TryGetResourceFactory();

            if (factory != null)
            {
                factory.CreateModels(this);
            }
        }

        /// <summary>
        /// Replaces any existing model for the type, unlike AddResourceModel, which keeps the first
        /// one; a replaced model is not disposed here.
        /// </summary>
        public void pvt_SetModel(CyResourceType type, ICyResourceModel model)
        {
            if (m_resourceModels == null)
            {
                m_resourceModels = new CyDictionary<CyResourceType, ICyResourceModel>();
            }

            m_resourceModels.Remove(type);
            m_resourceModels.Add(type, model);
        }

        /// <summary>
        /// Returns null when the project plugin is absent or has no fitter for the selected device,
        /// which may itself be null.
        /// </summary>
        ICyResourceFactory TryGetResourceFactory()
        {
            CyPrjMgr prjMgmt = CyPrjMgr.GetAppPlugin();
            IEvreRen fitter = null;

            if (prjMgmt != null)
            {
                fitter = prjMgmt.GetFitter(m_selectedDevice);
            }

            if (fitter == null)
            {
                return null;
            }

            return fitter.DesignWideResourceFactory;
        }
        #endregion

        #region ICyResourceModelMgr implementation
        /// <summary>
        /// Null when the plugin or designer framework is absent; GoToDocLoc and GoToDocLocs then do
        /// nothing.
        /// </summary>
        public CyDocLocMgr DocLocMgr
        {
            get
            {
                CyPrjMgr prjMgmt = CyPrjMgr.GetAppPlugin();
                if (prjMgmt != null && prjMgmt.DesignerFramework != null)
                {
                    return prjMgmt.DesignerFramework.DocLocMgr;
                }
                return null;
            }
        }

        /// <summary>
        /// Without a current app, a new message manager is returned on each call, so callers always
        /// receive a non-null object.
        /// </summary>
        public CyStsMsgMgr MsgMgr
        {
            get 
            {
                CyApp app = CyApp.GetCurrentApp();
                if (app != null)
                {
                    return app.MessageManager;
                }
                return new CyStsMsgMgr(CyStsMsgLevel.ALL, CyStsMsgType.INFORMATIONAL);
            }
        }

        public void GoToDocLoc(CyDocLoc loc)
        {
            if (DocLocMgr != null)
            {
                DocLocMgr.GoTo(loc);
            }
        }

        public void GoToDocLocs(IEnumerable<CyDocLoc> locs)
        {
            if (DocLocMgr != null)
            {
                DocLocMgr.GoTo(locs);
            }
        }

        /// <summary>
        /// CanonicalName falls back to a name derived from the owning project, so null is returned
        /// only when that is empty too.
        /// </summary>
        public CyDocLoc CreateDocLoc(string resName, string resInfo, string readableFileLoc)
        {
            return string.IsNullOrEmpty(CanonicalName) ? null
                : new CyDocLoc(CanonicalName, resName, resInfo, readableFileLoc);

        }

        public CyErr SaveModel(string canonicalName, bool overwrite)
        {
            bool userCanceled;
            return SaveModel(canonicalName, overwrite, out userCanceled);
        }

        /// <summary>
        /// DataSaving is raised before the data is written. The modified flag is cleared only on
        /// success, so a failed or cancelled save leaves it set.
        /// </summary>
        public CyErr SaveModel(string canonicalName, bool overwrite, out bool userCanceled)
        {
            OnDataSaving(EventArgs.Empty);
            CyErr err = Data.Save(canonicalName, overwrite, out userCanceled);

            if (err.IsOk)
            {
                SetIsModifiedState(false);
            }

            return err;
        }

        public CyErr SaveModel(Stream stream)
        {
            OnDataSaving(EventArgs.Empty);
            CyErr err = Data.Save(stream);

            if (err.IsOk)
            {
                SetIsModifiedState(false);
            }

            return err;
        }

        /// <summary>
        /// Loads into a temporary object so the current data survives a failed load; on success the
        /// Data setter raises change events, then ModelLoaded follows.
        /// </summary>
        public void ReloadModel(string canonicalName, out bool isReadonly, out CyErr err)
        {
            CyDWRData tmp = CyDWRData.Load(canonicalName, out isReadonly, out err);

            if (err.IsOk)
            {
                Data = tmp;
                OnModelLoaded(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unlike the file overload, the loaded object is assigned whatever the error result is,
        /// and ModelLoaded is not raised.
        /// </summary>
        public CyErr ReloadModel(Stream src)
        {
            CyErr err;
            CyDWRData tmp = CyDWRData.LoadFromStream(src, out err);
            Data = tmp;
            return err;
        }

        /// <summary>
        /// Data that has never been saved has no path; it reports DateTime.MinValue and success.
        /// </summary>
        public CyErr GetModelLastWriteTime(out DateTime timeStamp)
        {
            string fileName = Data.CanonicalPath;
            if (string.IsNullOrEmpty(fileName))
            {
                timeStamp = DateTime.MinValue;
                return CyErr.Ok;
            }

            return CyFile.GetLastWriteTimeUtc(fileName, out timeStamp);
        }

        /// <summary>
        /// Data without a path is not read-only. If the attributes cannot be read, the data is
        /// reported as read-only and the error is returned.
        /// </summary>
        public CyErr IsModelReadonly(out bool isReadonly)
        {
            string fileName = Data.CanonicalPath;
            if (string.IsNullOrEmpty(fileName))
            {
                isReadonly = false;
                return CyErr.Ok;
            }

            CyErr err;
            FileAttributes attributes = CyFile.GetAttributes(fileName, out err);

            if (err.IsNotOk)
            {
                isReadonly = true;
                return err;
            }

            isReadonly = (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
            return CyErr.Ok;
        }

        /// <summary>
        /// Order in the setter: DataChanging, unregister the old object from undo, register the new
        /// one, DataChanged, then the modified state. Value must not be null, because CanonicalPath
        /// is read afterwards. Example: a new CyDWRData has no path, so SetIsModifiedState(true)
        /// runs. The override passes true &amp;&amp; InOwningProject, and InOwningProject is false
        /// without a path, so the flag stays false.
        /// </summary>
        CyDWRData Data
        {
            get
            {
                return m_data;
            }

            set
            {
                OnDataChanging(new CyDataChangeEventArgs(CyDWRChangeType.TYPE_MODIFICATION));

                if (m_data != null)
                {
                    UnsetUndoObj(m_data);
                }

                m_data = value;

                if (m_data != null)
                {
                    SetUndoObj(m_data);
                }

                OnDataChanged(new CyDataChangeEventArgs(CyDWRChangeType.TYPE_MODIFICATION));

                if (String.IsNullOrEmpty(Data.CanonicalPath))
                {
                    SetIsModifiedState(true);
                }
                else
                {
                    SetIsModifiedState(false);
                }
            }
        }

        /// <summary>
        /// Only valid in unit tests; Trace.Assert fails when the app is not running as a unit test.
        /// </summary>
        internal CyDWRData pvt_Data 
        { 
            get 
            {
                Trace.Assert(CyApp.GetCurrentApp().IsUnitTest);
                return this.Data;  
            }
        }

        /// <summary>
        /// Unsaved data is replaced with an empty object. Saved data is reloaded from disk only if
        /// it is in the owning project; otherwise nothing changes.
        /// </summary>
        public void ResetInMemoryData()
        {
            if (string.IsNullOrEmpty(Data.CanonicalPath))
            {
                Data = new CyDWRData();
            }
            else if (IsReloadable)
            {
                this.ReloadFile();
            }            
        }

        /// <summary>
        /// The first model registered for a resource type wins; later ones for the same type are
        /// ignored without error.
        /// </summary>
        public void AddResourceModel(ICyResourceModel model)
        {
            bool addIt = !m_resourceModels.ContainsKey(model.ResourceType);

            if (addIt)
            {
                m_resourceModels.Add(model.ResourceType, model);
            }
        }

        /// <summary>
        /// While grouping, the change is queued and applied with the rest of the batch in
        /// EndGroupingDataSets.
        /// </summary>
        public void SetAssociatedData(CyDWRDataChangeInfo infos)
        {
            if (IsGroupingDataSets)
            {
                m_groupedDataSets.Add(infos);
            }
            else
            {
                _setAssociatedData(new CyDWRDataChangeInfo[] { infos });
            }
        }

        /// <summary>
        /// Runs in phases: collect one type per info, with duplicates kept; raise DataChanging
        /// once; write each data set and update the guid mapping; raise DataChanged once; then run
        /// callbacks. Only the first info of each resource type has its callback invoked. Example:
        /// infos A(AnalogDevice), B(AnalogDevice), C(Component) invoke A's and C's callbacks, not
        /// B's.
        /// </summary>
        void _setAssociatedData(IEnumerable<CyDWRDataChangeInfo> data)
        {
            List<CyResourceType> types = new List<CyResourceType>();

            foreach (CyDWRDataChangeInfo info in data)
            {
                types.Add(info.ResourceType);
            }

            OnDataChanging(new CyDataChangeEventArgs(types));

            foreach (CyDWRDataChangeInfo info in data)
            {
                Data.SetAssocaitedData(info.ResourceKey.ToString(), info.Data);
                UpdateInstKeys(info.InstGuidToHierName, info.ResourceType);
            }

            OnDataChanged(new CyDataChangeEventArgs(types));

            {
                // The dictionary is used only as a set of handled types; its values are never
                // read.
                Dictionary<CyResourceType, string> markedComponentsHandled = new Dictionary<CyResourceType, string>();

                //invoke delegates in a second pass
                foreach (CyDWRDataChangeInfo info in data)
                {
                    if (!markedComponentsHandled.ContainsKey(info.ResourceType))
                    {
                        info.DataChangedCallback.Invoke();
                        markedComponentsHandled.Add(info.ResourceType, null);
                    }                    
                }                
            }
        }

        /// <summary>
        /// Grouping is on exactly while the queue list exists.
        /// </summary>
        public bool IsGroupingDataSets { get { return m_groupedDataSets != null; } }

        /// <summary>
        /// Grouping does not nest: calling Begin while already grouping first applies the pending
        /// batch, then starts a new empty one.
        /// </summary>
        public void BeginGroupingDataSets()
        {
            if (m_groupedDataSets != null)
            {
                EndGroupingDataSets();
            }

            m_groupedDataSets = new List<CyDWRDataChangeInfo>();
        }

        /// <summary>
        /// Does nothing when not grouping; otherwise applies the whole batch with one pair of
        /// change events and turns grouping off.
        /// </summary>
        public void EndGroupingDataSets()
        {
            if (m_groupedDataSets != null)
            {
                _setAssociatedData(m_groupedDataSets);                
                m_groupedDataSets = null;
            }
        }

        /// <summary>
        /// Builds the lookup path from the key's string form followed by the given path elements,
        /// in that order.
        /// </summary>
        public bool TryGetValue(CyResourceDWRKey key, IEnumerable<string> path, out string value)
        {
            List<string> keys = new List<string>();

            keys.Add(key.ToString());
            keys.AddRange(path);

            return Data.TryGetValue(keys, out value);
        }

        public bool TryGetAssociatedData(CyResourceDWRKey key, out CyResourceEntry data)
        {
             return Data.TryGetAssociatedData(key.ToString(), out data);
        }

        public bool TryGetAssociatedData<T>(CyResourceDWRKey key, out T data)
        {
            return Data.TryGetAssociatedData<T>(key.ToString(), out data);
        }

        /// <summary>
        /// Fixups write straight to the data, without change events, grouping or guid-mapping
        /// updates; the resource type is not used.
        /// </summary>
        void ICyDWRDataFixup.FixupAssociatedData(CyResourceType resourceType, CyResourceDWRKey key, CyDictionary<string, CyResourceEntry> data)
        {
            Data.SetAssocaitedData(key.ToString(), data);
        }

        void ICyDWRDataFixup.FixupAssociatedData(CyResourceType resourceType, CyResourceDWRKey key, string data)
        {
            Data.SetAssocaitedData(key.ToString(), data);
        }

        void ICyDWRDataFixup.RemoveAssociatedData(CyResourceType resourceType, CyResourceDWRKey key)
        {
            Data.RemoveAssociatedData(key.ToString());
        }

        public int DataVersion { get { return Data.GetVersion(); } }
        #endregion

        #region ownership
        /// <summary>
        /// Null when there is no owner or the owner is not of type T.
        /// </summary>
        public T GetOwningProject<T>() where T : class
        {
            return m_owningPrj as T;
        }

        /// <summary>
        /// The owner is set first so loading and refresh events can see it. The data is loaded
        /// before the device update, so the models rebuilt for the device start from the loaded
        /// data; the models are told last.
        /// </summary>
        public void ProjectFullyLoaded(CyPrjMgmtProjectPrivoNoExe proj)
        {
            m_owningPrj = proj;

            LoadDWRForProject(proj);
            UpdateSelectedDevice(proj.SelectedDevice);

            if (m_resourceModels != null)
            {
                foreach (ICyResourceModel resModel in m_resourceModels.Values)
                {
                    resModel.HandleProjectFullyLoaded();
                }
            }
        }

        /// <summary>
        /// Registers this manager with the document manager as a loaded file, when the framework is
        /// available.
        /// </summary>
        public void OwningPrjOpenedInDocMgr()
        {
            m_openedInDocMgr = true;
            CyPrjMgr prjMgmt = CyPrjMgr.GetAppPlugin();
            if (prjMgmt != null && prjMgmt.DesignerFramework != null)
            {
                prjMgmt.DesignerFramework.DocumentManager.RegisterLoadedFile(this);
            }
        }

        /// <summary>
        /// Unregisters the file and purges each model's notices, then displays the notice manager
        /// for DWR_UPDATE. The models themselves stay alive.
        /// </summary>
        public void OwningPrjClosedInDocMgr()
        {
            m_openedInDocMgr = false;
            CyPrjMgr prjMgmt = CyPrjMgr.GetAppPlugin();
            if (prjMgmt != null && prjMgmt.DesignerFramework != null)
            {
                prjMgmt.DesignerFramework.DocumentManager.UnRegisterLoadedFile(this);
            }

            foreach (ICyResourceModel model in m_resourceModels.Values)
            {
                if (model.NoticeSet != null)
                {
                    model.NoticeSet.Purge(null, model);
                    model.NoticeSet.NoticeMgr.Display(CyStsMsgNoticeReasons.DWR_UPDATE, false);
                }
            }
        }
        #endregion

        /// <summary>
        /// Data without a path loads the project's .cydwr file if the project contains one;
        /// otherwise the current data stays. Data whose path the project no longer contains is
        /// replaced with an empty object.
        /// </summary>
        public void LoadDWRForProject(CyPrjMgmtProjectPrivoNoExe exePrj)
        {
            if (string.IsNullOrEmpty(Data.CanonicalPath))
            {
                string fileName = CyPrjMgmtNameRestrictedFile.CreateName(exePrj, ".cydwr");

                if (exePrj.Contains(fileName))
                {
                    bool isReadonly;
                    CyErr err;
                    ReloadModel(fileName, out isReadonly, out err);
                    if (err.IsNotOk)
                    {
                        //report error
                        prj.DesignWideResourceFileHasErrors(CyApp.CurrentMsgMgr, fileName, err.Message);
                    }
                }
            }
            else if(!exePrj.Contains(Data.CanonicalPath))
            {
                Data = new CyDWRData();
            }
        }

        /// <summary>
        /// Rebuilds models when no device was set, the device object differs, or its revision
        /// changed. Revision is read only when device equals the current non-null device. A
        /// null-to-null call still clears the models and raises SelectedDeviceChanged.
        /// </summary>
        public void UpdateSelectedDevice(ICyDcDevice device)
        {
            if (m_selectedDevice == null ||
                device != m_selectedDevice ||
                device.Revision != m_selectedDevice.Revision)
            {
                m_selectedDevice = device;
                m_selectedDeviceName = device != null ? device.PartNumber : null;

                // Notices are retracted and displayed, and the dictionary is cleared, before new
                // models are created. Old models are disposed only after subscribers have heard of
                // the change.
                foreach (ICyResourceModel model in m_resourceModels.Values)
                {
                    model.NoticeSet.Retract(CyStsMsgNoticeReasons.DWR_UPDATE);
                }
                MsgMgr.NoticeMgr.Display(CyStsMsgNoticeReasons.DWR_UPDATE, false);

                List<ICyResourceModel> oldModels = new List<ICyResourceModel>(m_resourceModels.Values);
                m_resourceModels.Clear();

                if (device != null)
                {
                    CreateResourceModels(device);
                }

                OnSelectedDeviceChanged(new CyDeviceEventArgs(device));

                foreach (ICyResourceModel disposeModel in oldModels)
                {
                    disposeModel.Dispose();
                }
            }

            // Runs on every call, even when the device did not change.
            FitterDataChanged();
        }

        public void UpdateCanonicalName()
        {
            Data.UpdateCanonicalName(CreateCanonicalName());
        }

        private string CreateCanonicalName()
        {
            return CyPrjMgmtNameRestrictedFile.CreateName(GetOwningProject<CyPrjMgmtProject>(), ".cydwr");
        }

        public ICyDcDevice SelectedDevice { get { return m_selectedDevice; } }

        /// <summary>
        /// Off the UI thread, it posts itself to the main thread with BeginInvoke and returns at
        /// once, so the work happens later and asynchronously. The fitter DB name is fetched once
        /// and passed to every model, followed by a single project refresh.
        /// </summary>
        public void FitterDataChanged()
        {
            CyApp currApp = CyApp.GetCurrentApp();
            if (currApp.InvokeRequired)
            {
                //marshal over to main thread
                currApp.BeginInvoke(new MethodInvoker(FitterDataChanged));
                return;
            }

            if (m_owningPrj != null)
            {
                string fitterDbCanonicalName = m_owningPrj.GetFitterDBCanonicalName();

                foreach (ICyResourceModel model in m_resourceModels.Values)
                {
                    model.FitterDataChanged(fitterDbCanonicalName);
                }

                if (m_owningPrj != null)
                {
                    CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.PROJECT,
                             m_owningPrj,
                             CySsModelRefreshReasons.DWR_UPDATE);
                }
            }
        }
        #region ICyResourceMgr members
        /// <summary>
        /// Null when no model is registered for the type or it is not a T.
        /// </summary>
        public T GetResourceModel<T>(CyResourceType type) where T : class, ICyResourceModel
        {
            return GetResourceModel(type) as T;
        }

        public ICyResourceModel GetResourceModel(CyResourceType type)
        {
            if (m_resourceModels.ContainsKey(type))
            {
                return m_resourceModels[type];
            }
            return null;
        }

        public IEnumerable<ICyResourceModel> AllModels
        {
            get
            {
                return m_resourceModels.Values;
            }
        }
        #endregion

        #region ICyResourceEditorMgr members
        /// <summary>
        /// Returns an empty list when no factory is available for the selected device.
        /// </summary>
        public IList<Tuple<string, Image>> GetAvailableEditors()
        {
            ICyResourceFactory factory = TryGetResourceFactory();

            if (factory == null)
            {
                return new List<Tuple<string, Image>>();
            }
            
            return factory.GetAvailableEditors(m_selectedDevice);
        }

        /// <summary>
        /// prjPath is not used; editors are created against this manager through the factory.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "prjPath")]
        public IEnumerable<ICyResourceEditor> CreateResourceEditors(string prjPath)
        {
            ICyResourceFactory factory = TryGetResourceFactory();

            if (factory != null)
            {
                return factory.CreateEditors(this);
            }

            return new List<ICyResourceEditor>();
        }
        #endregion

        #region ICyUndoHost implementation
        /// <summary>
        /// Inserting or removing the single data object is not supported by undo; these return
        /// null.
        /// </summary>
        public CyDWRData UndoInsert(CyDWRData obj)
        {
            return null;
        }

        public CyDWRData UndoRemove(CyDWRData obj)
        {
            return null;
        }

        /// <summary>
        /// Swaps m_data directly instead of using the Data setter, so undo registration is not
        /// redone and the modified flag is not set here. The undone object takes the current
        /// canonical path so the file location survives. The replaced object is returned.
        /// </summary>
        public CyDWRData UndoModify(CyDWRData obj)
        {
            CyDWRData oldData = UndoModifyPrep(obj);

            OnDataChanging(new CyDataChangeEventArgs(CyDWRChangeType.TYPE_UNDO));
            
            //keep the canonical name the same
            obj.UpdateCanonicalName(m_data.CanonicalPath);

            m_data = obj;

            OnDataChanged(new CyDataChangeEventArgs(CyDWRChangeType.TYPE_UNDO));

            UndoModifyPost(oldData, obj);
            return oldData;
        }
        #endregion

        public ICyUndoObj UndoObj { get { return Data; } }

        #region ICyLoadedFile members
        /// <summary>
        /// True only when an owner exists, the data has a path, and the owner has a project item
        /// with that path.
        /// </summary>
        public bool InOwningProject
        {
            get
            {
                return m_owningPrj != null
                    && !string.IsNullOrEmpty(Data.CanonicalPath)
                    && null != m_owningPrj.FindItemByCanonicalName<CyPrjMgmtItem>(CyAbsPath.Convert(Data.CanonicalPath).Value, true);
            }
        }

        /// <summary>
        /// Uses the saved path when there is one, otherwise the name derived from the owning
        /// project with the .cydwr extension.
        /// </summary>
        public string CanonicalName
        {
            get 
            {
                if (!string.IsNullOrEmpty(Data.CanonicalPath))
                {
                    return Data.CanonicalPath;
                }
                return CreateCanonicalName();
            }
        }

        /// <summary>
        /// Reloads only data that belongs to the owning project; load errors are reported, and the
        /// current data is kept.
        /// </summary>
        public void ReloadFile()
        {
            if (InOwningProject)
            {
                CyErr err;
                bool isReadonly;
                String path = Data.CanonicalPath;
                ReloadModel(path, out isReadonly, out err);

                if (err.IsNotOk)
                {
                    prj.DesignWideResourceFileHasErrors(CyApp.CurrentMsgMgr, path, err.Message);
                }
            }
        }

        public DateTime TimeStamp { get { return Data.TimeStamp; } }

        public bool IsReloadable
        {
            get { return InOwningProject; }
        }

        /// <summary>
        /// The modified flag can only become true for data in the owning project; unsaved or
        /// foreign data is never marked modified.
        /// </summary>
        public override void SetIsModifiedState(bool state)
        {
            base.SetIsModifiedState(state && InOwningProject);
        }

        /// <summary>
        /// Does nothing unless the data is in the owning project; the save result is discarded.
        /// </summary>
        public void Save()
        {
            if (InOwningProject)
            {
                SaveModel(CanonicalName, true);
            }
        }

        string ICyLoadedFile.ShortName
        {
            get { return CanonicalName; }
        }

        public bool ValidAsRecentFile()
        {
            return true;
        }
        #endregion

        #region ICyArchiverHooksV2 Members
        [CyOnBeforeSerializationV2]
        void ICyArchiverHooksV2.BeforeSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        [CyOnAfterSerializationV2]
        void ICyArchiverHooksV2.AfterSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// m_selectedDevice is not archived, so it is looked up again from the stored part number
        /// after loading.
        /// </summary>
        [CyOnDeserializationFixupV2]
        void ICyArchiverHooksV2.DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            CyDcPlugin dcPlugin = CyDcPlugin.GetAppPlugin();
            m_selectedDevice = dcPlugin.DeviceCatalog.GetDevice(m_selectedDeviceName);
        }
        #endregion

        /// <summary>
        /// Returns the stored guid mapping, or a new empty one that is stored only when the caller
        /// writes it back.
        /// </summary>
        CyDictionary<string, CyResourceEntry> GetStoredData(CyResourceDWRKey key)
        {
            CyDictionary<string, CyResourceEntry> instMappings;

            if (!this.TryGetAssociatedData(key, out instMappings))
            {
                instMappings = new CyDictionary<string, CyResourceEntry>();
            }

            return instMappings;
        }

        /// <summary>
        /// For each old guid, every model that reports managing it gets its resource type's mapping
        /// updated. The whole mapping is written back once at the end.
        /// </summary>
        public void UpdateInstKeys(Dictionary<string, CyInstIDInfo> oldGuidToNewInfo)
        {
            CyDictionary<string, CyResourceEntry> instMappings = GetStoredData(CyResourceDWRKey.DWRInstGuidMapping);

            foreach (KeyValuePair<string, CyInstIDInfo> kvp in oldGuidToNewInfo)
            {
                string oldGuid = kvp.Key;

                CyInstIDInfo newInfo = kvp.Value;

                //update the model for each resource                           
                foreach (ICyResourceModel model in m_resourceModels.Values)
                {
                    //see if this guid is managed by the resource
                    bool isManaged = model.UpdateInstGuidKey(oldGuid, newInfo.GUID);

                    if (isManaged)
                    {
                        _updateInstKey(instMappings, oldGuid, newInfo, model.ResourceType);
                    }
                }
            }

            Data.SetAssocaitedData(CyResourceDWRKey.DWRInstGuidMapping.ToString(), instMappings);
        }

        /// <summary>
        /// Each guid from the dictionary keys is paired with its hierarchical name and recorded
        /// under the single given resource type.
        /// </summary>
        void UpdateInstKeys(Dictionary<string, string> instGuidToHierName, CyResourceType type)
        {
            CyDictionary<string, CyResourceEntry> instMappings = GetStoredData(CyResourceDWRKey.DWRInstGuidMapping);

            foreach (KeyValuePair<string, string> kvp in instGuidToHierName)
            {
                string oldGuid = kvp.Key;
                CyInstIDInfo info = new CyInstIDInfo(oldGuid, kvp.Value);

                _updateInstKey(instMappings, oldGuid, info, type);
            }

            Data.SetAssocaitedData(CyResourceDWRKey.DWRInstGuidMapping.ToString(), instMappings);
        }

        /// <summary>
        /// Mapping shape: type name, then guid, then entry holding the instance name. A missing or
        /// non-dictionary type entry is replaced with an empty dictionary first. Example:
        /// AnalogDevice {g1:"A"}, old g1, new g2 named "B" gives {g2:"B"}. When the old and new
        /// guids match, only the name is overwritten.
        /// </summary>
        static void _updateInstKey(CyDictionary<string, CyResourceEntry> data, string oldGuid, CyInstIDInfo newInfo, CyResourceType type)
        {
            string resType = type.ToString();

            if (!data.ContainsKey(resType) || !data[resType].IsType<CyDictionary<string, CyResourceEntry>>())
            {
                data[resType] = new CyResourceEntry(new CyDictionary<string, CyResourceEntry>());
            }

            CyDictionary<string, CyResourceEntry> resMapping = data[resType].GetValueAs<CyDictionary<string, CyResourceEntry>>();

            resMapping.Remove(oldGuid);

            resMapping[newInfo.GUID] = new CyResourceEntry(newInfo.Name);
        }

        /// <summary>
        /// Reverse lookup by linear scan; returns the first guid whose string entry equals the
        /// name, or null when the type or the name is absent.
        /// </summary>
        public string GetAlternateGuid(CyResourceType type, string instHierName)
        {
            CyDictionary<string, CyResourceEntry> instMappings = GetStoredData(CyResourceDWRKey.DWRInstGuidMapping);

            string resType = type.ToString();

            if (instMappings.ContainsKey(resType) && instMappings[resType].IsType<CyDictionary<string, CyResourceEntry>>())
            {
                CyDictionary<string, CyResourceEntry> guidToName = instMappings[resType].GetValueAs<CyDictionary<string, CyResourceEntry>>();
                
                foreach (KeyValuePair<string, CyResourceEntry> kvp in guidToName)
                {
                    if (kvp.Value.IsType<string>() && kvp.Value.GetValueAs<string>() == instHierName)
                    {
                        return kvp.Key;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Null when no analog-device model exists or it does not generate doc locations.
        /// </summary>
        public List<CyDocLoc> CreateAnalogEditorDocLocs(string instGuid, string schematicComponentName)
        {
            ICyResourceModel model = GetResourceModel(CyResourceType.AnalogDevice);

            if (model is ICyResourceDocLocGenerator)
            {
                return (model as ICyResourceDocLocGenerator).CreateDocLocs(instGuid, schematicComponentName);
            }

            return null;
        }

        /// <summary>
        /// Presents a selected design-wide component as a cut instance; IsDesignWideComp is always
        /// true.
        /// </summary>
        class CyCutInst : ICyCutInst
        {
            readonly string m_compName;
            readonly string m_instName;

            public CyCutInst(CyCompName dwComp, string instName)
            {
                m_compName = dwComp.ComponentName;
                m_instName = instName;
            }

            public string ComponentName
            {
                get { return m_compName; }
            }

            public string GetUserGivenName()
            {
                return m_instName;
            }
            public bool IsDesignWideComp
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Lazy iterator: the component model is looked up on each enumeration, and the sequence is
        /// empty when no component model exists.
        /// </summary>
        public IEnumerable<ICyCutInst> DwInsts
        {
            get
            {
                IDralaZaModel compMdl = GetResourceModel<IDralaZaModel>(CyResourceType.Component);

                if (compMdl != null)
                {
                    foreach (CyCompName dwComp in compMdl.GetSelectedSupportedComponents().Values)
                    {
                        yield return new CyCutInst(dwComp, compMdl.GetDwCompInstName(dwComp));
                    }
                }
            }
        }

        /// <summary>
        /// Only the new component names are used; the instance keys are ignored. With no updates
        /// nothing is saved and Ok is returned. Otherwise versions are updated and saved
        /// immediately, and the save result is returned even when a reload follows.
        /// </summary>
        public CyErr UpdateComponentVersions(IEnumerable<KeyValuePair<ICyCutInst, CyCompName>> updates, WellaTo fwk)
        {
            List<CyCompName> comps = new List<CyCompName>();

            foreach (KeyValuePair<ICyCutInst, CyCompName> kvp in updates)
            {
                comps.Add(kvp.Value);
            }

            CyErr err = CyErr.Ok;

            if (comps.Count > 0)
            {
                IDralaZaModel compMdl = GetResourceModel<IDralaZaModel>(CyResourceType.Component);
                compMdl.UpdateComponentVersions(comps);
                err = SaveModel(CanonicalName, true);

                if (fwk != null)
                {
                    //if were in the doclist, we need to reload it so the undos match what is on disk
                    ICyDocument doc;
                    if (fwk.DocumentManager.TryGetDocument(CanonicalName, out doc))
                    {
                        ReloadFile();
                    }
                }
            }

            return err;
        }

        /// <summary>
        /// m_reloadQueryTime is passed by reference so the document manager can track this
        /// instance's last query time.
        /// </summary>
        public bool ShouldBeReloaded()
        {
            return CyDocumentManager.IsFirstReloadQuery(CanonicalName, ref m_reloadQueryTime);
        }

        #region data
        /// <summary>
        /// Initialized at field level, so every constructor, including the archiver one, has a lock
        /// for the event accessors.
        /// </summary>
        [CyNonSerializable]
        private readonly object m_lock = new object();

        CyDWRData m_data;

        /// <summary>
        /// Persisted part number from which the device object is restored after deserialization.
        /// </summary>
        string m_selectedDeviceName;
        [CyNonSerializable]
        ICyDcDevice m_selectedDevice;
        [CyNonSerializable]
        CyPrjMgmtProjectPrivoNoExe m_owningPrj;

        [CyNonSerializable]
        bool m_openedInDocMgr;

        /// <summary>
        /// Holds at most one model per resource type.
        /// </summary>
        CyDictionary<CyResourceType, ICyResourceModel> m_resourceModels;

        event EventHandler<CyDataChangeEventArgs> m_dataChanging;
        event EventHandler<CyDataChangeEventArgs> m_dataChanged;
        event EventHandler m_modelLoaded;
        event EventHandler<CyDeviceEventArgs> m_selectedDeviceChanged;
        event EventHandler m_dataSaving;

        [CyNonSerializable]
        DateTime m_reloadQueryTime = DateTime.MinValue;
        #endregion

        /// <summary>
        /// Null when not grouping; otherwise the change sets queued until EndGroupingDataSets.
        /// </summary>
        [CyNonSerializable]
        List<CyDWRDataChangeInfo> m_groupedDataSets;
    }
}
