/*
 * Keeps loaded models and their headers in memory, keyed by path, and reloads an entry only when
 * the file's last-write time differs from the one recorded, or when a full model is wanted but
 * only a header is held. The public acquire calls all go through LoadCached. LoadCached first
 * returns any test overlay for the key. Otherwise, under the caller-supplied lock, it compares
 * write times and calls the abstract Load or LoadHeader hooks. Each stored header that names a
 * project adds one to that project's count in m_usage, and Remove, Clear and a reload each take
 * one away. The constructor registers for project-closing and project-event notifications, which
 * arrive in ProcessTkt and drop entries tied to that project; the pvt_ overloads accept fake write
 * times, models and bytes so the same path runs without reading files.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using System.IO;
using NorleNo.Common.GdeGfxlib;
using System.Security.Cryptography;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Wraps the model and its header in a common pair.
    /// </summary>
    /// <typeparam name="TModel">The type of the model.</typeparam>
    /// <typeparam name="THeader">The type of the header.</typeparam>
    public class CyModelHeaderPair<TModel, THeader> : CyPair<TModel, THeader> where TModel : CySsModel
        where THeader : CySsModelHeader
    {
        public CyModelHeaderPair(TModel model, THeader header)
            :
        base(model, header)
        {
        }

        /// <summary>
        /// Model reads and writes First of the underlying pair and Header reads and writes Second,
        /// so the pair and these two views always agree.
        /// </summary>
        public TModel Model
        {
            get
            {
                return this.First;
            }

            set
            {
                this.First = value;
            }
        }

        public THeader Header
        {
            get
            {
                return this.Second;
            }

            set
            {
                this.Second = value;
            }
        }
    }

    /// <summary>
    /// Holds a test entry that LoadCached returns before it checks the lock, the disk or the cache;
    /// NoCopy makes AcquirePrivateCopy hand out the overlay model itself instead of a clone.
    /// </summary>
    public class CyFactoryTestOverlay<TModel, THeader> where TModel : CySsModel
        where THeader : CySsModelHeader
    {
        CyModelHeaderPair<TModel, THeader> m_pair;
        byte[] m_bytes;
        bool m_noCopy;

        public CyFactoryTestOverlay(CyModelHeaderPair<TModel, THeader> pair, byte[] bytes, bool noCopy)
        {
            m_pair = pair;
            m_bytes = bytes;
            m_noCopy = noCopy;
        }

        public CyModelHeaderPair<TModel, THeader> Pair
        {
            get { return m_pair; }
        }

        public byte[] Bytes
        {
            get { return m_bytes; }
        }

        public bool NoCopy
        {
            get { return m_noCopy; }
        }
    }

    /// <summary>
    /// This class is the cache factory for loaded models.
    /// It stores loaded models and returns them, if the file was not updated since the last load.
    /// </summary>
    /// <typeparam name="TModel">The type of the model.</typeparam>
    /// <typeparam name="THeader">The type of the header.</typeparam>
    public abstract class CyCacheFactory<TModel, THeader> : ICyRfrReceivingClient
        where TModel : CySsModel
        where THeader : CySsModelHeader
    {
        /// <summary>
        /// m_cache, m_cacheBytes and m_lastWriteTime share keys and are written together by
        /// pvt_Insert, Remove, Clear and LoadCached; LoadCached counts a key as cached only when
        /// m_lastWriteTime holds it, and then indexes the other two directly.
        /// </summary>
        private Dictionary<string, CyModelHeaderPair<TModel, THeader>> m_cache;
        private Dictionary<string, byte[]> m_cacheBytes;
        private Dictionary<string, DateTime> m_lastWriteTime;
        /// <summary>
        /// Number of stored headers per project; ProcessTkt acts on a project only while its count
        /// here is above zero.
        /// </summary>
        private Dictionary<ICyBlockManager, int> m_usage;
        /// <summary>
        /// Supplied by the constructor's caller, so several factories can share one lock; only
        /// LoadCached takes it.
        /// </summary>
        private object m_lock;
        private Dictionary<string, CyFactoryTestOverlay<TModel,THeader>> m_overlay;
        /// <summary>
        /// ThreadStatic gives each thread its own value for each closed generic type, so a proxy
        /// set by InsertModelProxy is seen only by AcquirePrivateCopy calls on that same thread.
        /// </summary>
        [ThreadStatic]
        private static ICyRfrProxy m_modelProxy;

        /// <summary>
        /// Load returns the model together with its serialized bytes, LoadHeader reads only the
        /// header, and LoadUsingCloning builds the separate copy that AcquirePrivateCopy returns.
        /// </summary>
        public abstract TModel Load(string key, out byte[] bytes,  out CyErr err);
        public abstract THeader LoadHeader(string key, out CyErr err);
        public abstract TModel LoadFromBytes(byte[] bytes, string path, out CyErr err);
        public abstract TModel LoadUsingCloning(TModel src, string path, out CyErr err);

        /// <summary>
        /// Registers this instance for PrjClosing and PrjMgmtEvt notifications through the current
        /// application's refresh manager; these arrive later in ProcessTkt.
        /// </summary>
        protected CyCacheFactory(object lck)
        {
            this.m_cache = new Dictionary<string, CyModelHeaderPair<TModel, THeader>>();
            this.m_cacheBytes = new Dictionary<string, byte[]>();
            this.m_lastWriteTime = new Dictionary<string, DateTime>();
            this.m_usage = new Dictionary<ICyBlockManager, int>();
            this.m_lock = lck;
            this.m_overlay = new Dictionary<string, CyFactoryTestOverlay<TModel,THeader>>();
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.PrjClosing, this);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.PrjMgmtEvt, this);
        }

        /// <summary>
        /// Serializes any object with CyArchiver into a memory buffer and returns its contents;
        /// used for cached model bytes, overlay bytes and the fake bytes of test loads.
        /// </summary>
        private byte[] BytesFromUnitTestModel<T>(T model)
        {
            using (MemoryStream tempStream = new MemoryStream())
            {
                CyArchiver.CreateAndSerialize(tempStream, model);
                tempStream.Seek(0, SeekOrigin.Begin);
                return tempStream.ToArray();
            }
        }

        /// <summary>
        /// Replaces any overlay already stored under key and counts the model's project in m_usage.
        /// </summary>
        public void pvt_AddOverlay(string key, TModel model, bool noCopy)
        {
            THeader header = (THeader)model.CreateHeader();
            m_overlay[key] = new CyFactoryTestOverlay<TModel, THeader>(new CyModelHeaderPair<TModel, THeader>(model, header), BytesFromUnitTestModel(model), noCopy);
            UsingProject(header);
        }

        /// <summary>
        /// The key must have an overlay, because the indexer throws otherwise; the project count
        /// taken in pvt_AddOverlay is released before the entry is dropped.
        /// </summary>
        public void pvt_RemoveOverlay(string key)
        {
            THeader h = m_overlay[key].Pair.Header;
            NotUsingProject(h);
            m_overlay.Remove(key);
        }

        /// <summary>
        /// Insert into the cache.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Insert(string key, TModel value)
        {
            // The 'as' cast gives a null header when CreateHeader returns another type, and
            // UsingProject then counts nothing.
            CyModelHeaderPair<TModel, THeader> newPair = new CyModelHeaderPair<TModel, THeader>(default(TModel), default(THeader));
            newPair.Model = value;
            newPair.Header = value.CreateHeader() as THeader;
            pvt_Insert(key, newPair, false, default(DateTime));
        }

        public void pvt_Insert(string key, TModel model, bool isUnitTest, DateTime fakeLastWriteTime)
        {
            CyModelHeaderPair<TModel, THeader> newPair = new CyModelHeaderPair<TModel, THeader>(model, model.CreateHeader() as THeader);
            pvt_Insert(key, newPair, isUnitTest, fakeLastWriteTime);
        }

        /// <summary>
        /// Overwrites all three dictionaries for key. Outside test mode the fake time is ignored
        /// and the file's own write time is recorded, so the next LoadCached sees equal times and
        /// returns the inserted model instead of loading from disk.
        /// </summary>
        public void pvt_Insert(string key, CyModelHeaderPair<TModel, THeader> modelHeaderPair, bool isUnitTest, DateTime fakeLastWriteTime)
        {
            DateTime lastWriteTime = fakeLastWriteTime;

            if (!isUnitTest)
            {
                CyFile.GetLastWriteTime(key, out lastWriteTime);
            }

            byte[] bytes = null;

            // A header-only pair stores null bytes.
            if (modelHeaderPair.Model != null)
            {
                bytes = BytesFromUnitTestModel(modelHeaderPair.Model);
            }

            m_cache[key] = modelHeaderPair;
            m_cacheBytes[key] = bytes;
            m_lastWriteTime[key] = lastWriteTime;

            UsingProject(modelHeaderPair.Header);
        }

        /// <summary>
        /// The key must be cached, since m_cache[key] throws otherwise; the project count is
        /// released before the three dictionaries drop the entry.
        /// </summary>
        protected void Remove(string key)
        {
            THeader h = m_cache[key].Header;
            NotUsingProject(h);
            m_cache.Remove(key);
            m_cacheBytes.Remove(key);
            m_lastWriteTime.Remove(key);
        }

        /// <summary>
        /// Releases the project count of each cached header, then empties the cache dictionaries
        /// and also drops all overlays.
        /// </summary>
        public void Clear()
        {
            foreach (CyModelHeaderPair<TModel, THeader> pair in m_cache.Values)
            {
                THeader h = pair.Header;
                NotUsingProject(h);
            }
            m_cache.Clear();
            m_cacheBytes.Clear();
            m_lastWriteTime.Clear();
            m_overlay.Clear();
        }

        /// <summary>
        /// Models are disposed before Clear drops the references. An entry that holds only a
        /// header, whose model is null, is skipped.
        /// </summary>
        public void ClearAndDisposeCache()
        {
            foreach (CyModelHeaderPair<TModel, THeader> pair in m_cache.Values)
            {
                TModel curVal = pair.Model;
                if (curVal != null) curVal.Dispose();
            }
            Clear();
        }

        /// <summary>
        /// Keys are gathered first and removed afterwards, because changing a Dictionary while a
        /// foreach runs over it makes the enumerator throw. Entries with a null header are kept.
        /// </summary>
        public void ProjectClosing(ICyBlockManager project)
        {
            List<string> lesgo = new List<string>();
            foreach (KeyValuePair<string, CyModelHeaderPair<TModel, THeader>> pair in m_cache)
            {
                THeader h = pair.Value.Header;
                if (h != null && h.IsUsingProject(project))
                {
                    lesgo.Add(pair.Key);
                }
            }
            foreach (string hasebeenkilled in lesgo)
            {
                Remove(hasebeenkilled);
            }
        }

        /// <summary>
        /// Looks up the model in the cache without loading it.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        /// The model from the cache, if one was recorded and found.
        /// </returns>
        public TModel TryAcquire(string key)
        {
            // Takes no lock, ignores overlays and does not compare write times; an unknown key
            // returns default.
            CyModelHeaderPair<TModel, THeader> pair;
            m_cache.TryGetValue(key, out pair);
            return pair != null ? pair.Model : default(TModel);
        }            

        /// <summary>
        /// Non-test form of pvt_Acquire; requireRefresh reports that the file was newer than the
        /// cached copy.
        /// </summary>
        protected TModel Acquire(string key, out bool requireRefresh)
        {
            return pvt_Acquire(key, false, out requireRefresh, default(DateTime), default(TModel));
        }

        /// <summary>
        /// Non-test form of pvt_AcquireHeader, which loads only the header when the entry is
        /// missing or out of date.
        /// </summary>
        public THeader AcquireHeader(string key)
        {
            return pvt_AcquireHeader(key, false, default(DateTime), default(THeader));
        }

        /// <summary>
        /// Uses the full-model path of LoadCached, then returns a clone from LoadUsingCloning so
        /// the caller can change it without touching the cached model. Only an overlay with NoCopy
        /// set returns the shared model itself, and a load error returns default.
        /// </summary>
        public TModel AcquirePrivateCopy(string key)
        {
            byte[] bytes;
            CyErr err;
            bool noCopy;
            bool requireRefresh;
            CyModelHeaderPair<TModel, THeader> pair = LoadCached(key, true, out bytes, out err, out noCopy, out requireRefresh,
                false, default(DateTime), null, default(TModel), default(THeader));
            if (err.IsNotOK)
            {
                return default(TModel);
            }
            // The thread's proxy is attached to the shared cached schematic before any clone is
            // made, and to the clone again below.
            if (m_modelProxy != null && pair.Model is CySchematic)
            {
                CySchematic csch = pair.Model as CySchematic;
                RfrMgr.InsertProxy(m_modelProxy, csch);
            }

            if (noCopy)
            {
                return pair.Model;
            }

            TModel model = LoadUsingCloning(pair.First, key, out err);
            if (m_modelProxy != null && model is CySchematic)
            {
                CySchematic csch = model as CySchematic;
                RfrMgr.InsertProxy(m_modelProxy, csch);
            }
            return model;
        }

        /// <summary>
        /// Returns the cached pair, or reloads it first when needed. Trace: on the first call for a
        /// key nothing is recorded, so the model is loaded, stored and its project counted. A
        /// second call with the same file time and a model present returns that pair untouched.
        /// After the file is saved again the times differ, so the model is reloaded, the old
        /// header's project count is released and the new one is added.
        /// </summary>
        private CyModelHeaderPair<TModel, THeader> LoadCached(string key, bool fullModel, out byte[] bytes, out CyErr err, out bool noCopy, out bool requireRefresh,
            bool isUnitTest, DateTime fakeWriteTime, byte[] fakeBytes, TModel fakeLoadedModel, THeader fakeLoadedHeader)
        {
            err = CyErr.Ok;
            bytes = null;
            noCopy = false;
            requireRefresh = false;

            // An overlay is returned with err OK and requireRefresh false, whatever fullModel and
            // the file say.
            if (m_overlay.ContainsKey(key))
            {
                noCopy = m_overlay[key].NoCopy;
                bytes = m_overlay[key].Bytes;
                return m_overlay[key].Pair;
            }

            lock (m_lock)
            {
                DateTime lastWriteTime;
                CyModelHeaderPair<TModel, THeader> pair;
                bool success = true, pairSetBefore = true;

                if (!isUnitTest)
                {
                    err = CyFile.GetLastWriteTime(key, out lastWriteTime);
                    // A last-write time whose year is before 1602 is treated as a missing file.
                    if (err.IsOk && lastWriteTime.Year < (1602))
                    {
                        success = false;
                        err = new CyErr(GarreTecResource.FileNotFound);
                    }
                }
                else
                {
                    lastWriteTime = fakeWriteTime;
                }

                DateTime curLastWriteTime;

                if (!m_lastWriteTime.TryGetValue(key, out curLastWriteTime))
                {
                    pair = new CyModelHeaderPair<TModel, THeader>(default(TModel), default(THeader));
                    bytes = null;
                    pairSetBefore = false;
                }
                else
                {
                    pair = m_cache[key];
                    bytes = m_cacheBytes[key];
                }

                // On that failure any previously cached entry is removed, the failure is reported
                // through sdb.UnableToLoadDocument with the key and message, and null is returned.
                if (!success)
                {
                    if (pairSetBefore)
                    {
                        Remove(key);
                    }

                    sdb.UnableToLoadDocument(CyApp.CurrentMsgMgr, key, err.Message);
                    return null;
                }
                else
                    if (!pairSetBefore || curLastWriteTime.CompareTo(lastWriteTime) != 0 || (fullModel && pair.First == null))
                    {
                        // Reload happens when the key was never cached, when the recorded and
                        // current times differ in either direction, or when a full model is wanted
                        // but the entry holds only a header. A new pair is built so the cached
                        // pair object that earlier callers may hold is not changed.
                        pair = new CyModelHeaderPair<TModel, THeader>(pair.Model, pair.Header);
                        if (isUnitTest)
                        {
                            pair.Model = fakeLoadedModel;
                            pair.Header = fakeLoadedHeader;
                            bytes = fakeBytes;
                        }
                        else if (fullModel)
                        {
                            // Only a file newer than the recorded time sets requireRefresh: if the
                            // recorded time is T1 and the file's is T2 with T1 < T2, CompareTo
                            // returns a negative value. An older file time reloads without the
                            // flag.
                            if (pairSetBefore && curLastWriteTime.CompareTo(lastWriteTime) < 0)
                            {
                                requireRefresh = true;
                            }
                            // If the full load fails, the header is loaded instead, and the error
                            // from that header load decides whether the call fails.
                            pair.Model = Load(key, out bytes, out err);
                            if (err.IsOk)
                            {
                                pair.Header = (THeader)pair.Model.CreateHeader();
                            }
                            else
                            {
                                pair.Header = LoadHeader(key, out err);
                            }
                        }
                        else
                        {
                            // A header-only reload replaces any model the entry held with null.
                            pair.Model = null;
                            pair.Header = LoadHeader(key, out err);
                        }

                        // On an error nothing is stored, so an existing entry keeps its old pair,
                        // bytes and time.
                        if (err.IsNotOK)
                        {
                            sdb.UnableToLoadDocument(CyApp.CurrentMsgMgr, key, err.Message);
                            return null;
                        }

                        // The replaced header's project count is released before the new header's
                        // is added, so the counts per project stay balanced.
                        if (pairSetBefore) NotUsingProject(m_cache[key].Header);
                        m_lastWriteTime[key] = lastWriteTime;
                        m_cache[key] = pair;
                        m_cacheBytes[key] = bytes;
                        UsingProject(pair.Header);
                    }
                return pair;
            }
        }

        /// <summary>
        /// Acquires the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        /// The object from the cache that were recorded and found.
        /// </returns>
        public TModel pvt_Acquire(string key, bool isUnitTest, out bool requireRefresh, DateTime fakeWriteTime, TModel fakeLoadedItem)
        {
            byte[] bytes;
            bool noCopy;
            CyErr err;
            // In test mode the supplied model is serialized so LoadCached stores bytes for it,
            // just as for a real load.
            byte[] fakeBytes = null;
            if (isUnitTest && fakeLoadedItem != null)
            {
                fakeBytes = BytesFromUnitTestModel(fakeLoadedItem);
            }
            CyModelHeaderPair<TModel, THeader> pair = LoadCached(key, true, out bytes, out err, out noCopy, out requireRefresh,
                isUnitTest, fakeWriteTime, fakeBytes, fakeLoadedItem, default(THeader));

            // A null pair means the load failed and was already reported.
            if (pair != null)
            {
                return pair.Model;
            }
            return default(TModel);
        }      
  
        /// <summary>
        /// Calls LoadCached with fullModel false, so a missing or out-of-date entry gets only its
        /// header loaded; in test mode the fake header is serialized into the fake bytes.
        /// </summary>
        public THeader pvt_AcquireHeader(string key, bool isUnitTest, DateTime fakeWriteTime, THeader fakeLoadedItem)
        {
            byte[] bytes;
            bool noCopy;
            CyErr err;
            bool requireRefresh;
            byte[] fakeBytes = null;
            if (isUnitTest && fakeLoadedItem != null)
            {
                fakeBytes = BytesFromUnitTestModel(fakeLoadedItem);
            }
            CyModelHeaderPair<TModel, THeader> pair = LoadCached(key, false, out bytes, out err, out noCopy, out requireRefresh,
                isUnitTest, fakeWriteTime, fakeBytes, default(TModel), fakeLoadedItem);

            if (pair != null)
            {
                return pair.Header;
            }
            return default(THeader);
        }      

        /// <summary>
        /// Headers without a project are ignored. Example: caching two headers of project P sets
        /// P's count to 1, then 2.
        /// </summary>
        private void UsingProject(CySsModelHeader value)
        {
            if (value == null)
            {
                return;
            }

            if (value.Project == null)
            {
                return;
            }

            ICyBlockManager prj = value.Project;
            int curPrjUsage;

            if (m_usage.TryGetValue(prj, out curPrjUsage))
            {
                // Increment usage counter.
                m_usage[prj] = (curPrjUsage + 1);
            }
            else
            {
                // First usage.
                m_usage[prj] = 1;
            }
        }

        /// <summary>
        /// A project with no count is ignored. Continuing the example, releasing one header of P
        /// leaves 1, and releasing the other removes P from m_usage.
        /// </summary>
        private void NotUsingProject(CySsModelHeader value)
        {
            if (value == null)
            {
                return;
            }

            if (value.Project == null)
            {
                return;
            }

            ICyBlockManager prj = value.Project;
            if (!m_usage.ContainsKey(prj))
            {
                return;
            }

            // Decrement usage counter.
            int curPrjUsage = m_usage[prj];

            if (curPrjUsage > 1)
            {
                m_usage[prj] = (curPrjUsage - 1);
            }
            else
            {
                // Remove from usage.
                m_usage.Remove(prj);
            }
        }

        /// <summary>
        /// Looks up the current application's refresh manager on every access.
        /// </summary>
        CyRfrMgr RfrMgr
        {
            get
            {
                return CyApp.GetCurrentApp().RfrMgr;
            }
        }

        /// <summary>
        /// The list must hold at least one ticket, since the first ticket's action alone picks the
        /// branch for the whole list.
        /// </summary>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            ICyRfrTkt tkt = rfrInfos[0];

            if (tkt.RfrAction == CyRfrMgrAction.PrjClosing)
            {
                foreach (ICyRfrTkt rfrInfo in rfrInfos)
                {
                    ICyBlockManager prj = CyPrjMgmtProject.GetAsProject(rfrInfo.Project) as ICyBlockManager;
                    if (m_usage.ContainsKey(prj) && m_usage[prj] > 0)
                    {
                        // Entries are matched by the library of the model's project, so
                        // header-only entries are not removed by a project closing.
                        CyLibrary curMgrNordaVexLib = prj.Library;
                        List<string> toRemove = new List<string>();
                        foreach (KeyValuePair<string, CyModelHeaderPair<TModel, THeader>> pair in m_cache)
                        {
                            TModel curMod = pair.Value.Model;
                            if (curMod != null && curMod.Project.Library == curMgrNordaVexLib)
                            {
                                toRemove.Add(pair.Key);
                            }
                        }
                        // Keys are removed after the enumeration ends, because removing during the
                        // foreach would make the enumerator throw.
                        foreach (string key in toRemove)
                        {
                            Remove(key);
                        }
                    }
                }
            }
            if (tkt.RfrAction == CyRfrMgrAction.PrjMgmtEvt)
            {
                foreach (ICyRfrTkt rfrInfo in rfrInfos)
                {
                    ICyBlockManager prj = CyPrjMgmtProject.GetAsProject(rfrInfo.Project) as ICyBlockManager;
                    if (m_usage.ContainsKey(prj) && m_usage[prj] > 0)
                    {
                        CyRfrMgrSubTkt prjTkt = CyRfrMgrSubTkt.GetAsSubPrjTkt(rfrInfo);
                        // Drops only the entry keyed by the ticket's canonical file name, so the
                        // next acquire of that path loads again.
                        string validCanonicalPath = prjTkt.CanonicalFileName;
                        if (m_cache.ContainsKey(validCanonicalPath))
                        {
                            Remove(validCanonicalPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the proxy for the calling thread only, because the field is ThreadStatic.
        /// </summary>
        public void InsertModelProxy(CyBGElaborator elaborator)
        {
            m_modelProxy = elaborator;
        }
    }
}
