/*
 * Keeps one shared, loaded object per file name, together with the file's last-write time when it
 * was loaded. GetItem rebuilds an entry when that time has changed or no entry exists. The rebuild
 * reads the file's bytes under the shared file-system lock, builds the item through Create and the
 * subclass's _create, and stores it under m_cacheLock. Callers get either the shared instance or a
 * copy made through Clone and _clone. The flush methods dispose and remove entries under
 * m_cacheLock. The two subclasses load full models or only headers.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Read-only record pairing a loaded item with its file name and the last-write time seen when
    /// it was loaded; GetItem compares that time to decide whether the item is still current.
    /// </summary>
    internal class CyFileSystemEntry<T>
    {
        public readonly DateTime LastModifiedTimeUtc;
        public readonly string CanonicalFileName;
        public readonly T SharedItem;

        public CyFileSystemEntry(DateTime lastModifiedTimeUtc, string canonicalFileName, T sharedItem)
        {
            LastModifiedTimeUtc = lastModifiedTimeUtc;
            CanonicalFileName = canonicalFileName;
            SharedItem = sharedItem;
        }
    }

    internal abstract class CyFileSystemEntryCache<T> where T : class, ICyCachedItem
    {
        /// <summary>
        /// Supplied by the creator and held only while UpdateEntry reads file bytes, so reads are
        /// serialized with any other code given the same object.
        /// </summary>
        private readonly object m_fileSystemLock;
        /// <summary>
        /// Guards m_cache; protected so subclasses can flush under the same lock.
        /// </summary>
        protected readonly object m_cacheLock;
        private readonly Dictionary<string, CyFileSystemEntry<T>> m_cache;

        protected abstract CyErr _create(ICySsModelLoader fixer, MemoryStream ms, string canonicalFileName, out T item);
        protected abstract CyErr _clone(ICySsModelLoader fixer, T source, string canonicalFileName, out T clone);
        protected abstract ICySsModelLoader CreateSharedEntryLoader(string canonicalFileName);

        protected CyFileSystemEntryCache(object fileSystemLock)
        {
            m_fileSystemLock = fileSystemLock;
            m_cacheLock = new object();
            m_cache = new Dictionary<string, CyFileSystemEntry<T>>(CyStringComparer.OrdinalIgnoreCase);
        }

        public void FlushEntries()
        {
            // let's do this quickly so we don't delay our file system thread
            lock (m_cacheLock)
            {
                // Keys are copied first because _LockedFlushEntry removes entries, and removing
                // while enumerating the dictionary's own key collection would throw.
                var entryKeys = new List<string>(m_cache.Keys);
                foreach (string entryKey in entryKeys)
                {
                    _LockedFlushEntry(entryKey);
                }
            }
        }

        public void FlushEntries(ICyComponentManager prj)
        {
            // let's do this quickly so we don't delay our file system thread
            var flushedEntries = new List<string>();
            lock (m_cacheLock)
            {
                // First pass only collects names; removal waits for the second loop, since the
                // dictionary cannot change during this enumeration.
                foreach (CyFileSystemEntry<T> entry in m_cache.Values)
                {
                    T entryValue = entry.SharedItem;
                    if (entryValue.IsUsingProject(prj))
                    {
                        flushedEntries.Add(entry.CanonicalFileName);
                    }
                }

                foreach (string flushedEntry in flushedEntries)
                {
                    _LockedFlushEntry(flushedEntry);
                }
            }
        }

        /// <summary>
        /// Caller must hold m_cacheLock. The shared item is disposed before removal, so anyone
        /// still holding it from GetItem with returnClone false now has a disposed object; an
        /// unknown name is ignored.
        /// </summary>
        protected void _LockedFlushEntry(string canonicalFileName)
        {
            CyFileSystemEntry<T> cacheEntry;
            if (m_cache.TryGetValue(canonicalFileName, out cacheEntry))
            {
                T item = cacheEntry.SharedItem;
                item.Dispose();
                m_cache.Remove(canonicalFileName);
            }
        }

        protected IEnumerable<CyFileSystemEntry<T>> CachedEntries
        {
            // Returns the live value collection, not a copy, so enumerate it only while holding
            // m_cacheLock.
            get { return m_cache.Values; }
        }

        /// <summary>
        /// CyUdbModel's for schematic macros will get their types IN the schematic file
        /// </summary>
        internal CyRsltOrErr<T> CustomLoadItem(ICySsModelLoader loader, string canonicalFileName)
        {
            // Bypasses the cache: the bytes are read without m_fileSystemLock, the caller's loader
            // builds a disentangled item, and nothing is stored in m_cache.
            byte[] bytes;
            CyErr err = GetBytes(canonicalFileName, out bytes);
            if (err.IsOk)
            {
                T item;
                err = Create(loader, bytes, canonicalFileName, true, out item);
                if (err.IsOk)
                {
                    return new CyRsltOrErr<T>(item);
                }
                return new CyRsltOrErr<T>(err);
            }
            return new CyRsltOrErr<T>(err);
        }

        /// <summary>
        /// Returns a cached model of filename.  If the given file isn't readable, 
        /// an error is returned.  You should NOT make any changes to any of the objects in the model.
        /// If you need to make changes, you should use a clone instead.
        /// </summary>
        public CyRsltOrErr<T> GetItem(string canonicalFileName, bool returnClone)
        {
            var isFresh = false;
            if (string.IsNullOrEmpty(canonicalFileName))
                return new CyRsltOrErr<T>(new CyErr("null file name"));

            CyFileSystemEntry<T> cacheEntry; ;
            // Only the lookup is locked; the freshness check and reload run outside it, so two
            // threads can reload the same file and the later store wins.
            lock (m_cacheLock)
            {
                m_cache.TryGetValue(canonicalFileName, out cacheEntry);
            }

            //check to see if the cache entry is up to date
            DateTime lastModifiedUtc = GetLastModifiedTimeUtc(canonicalFileName);
            // Freshness is plain equality, so any change of the write time, earlier or later,
            // forces a reload.
            if (cacheEntry != null && lastModifiedUtc == cacheEntry.LastModifiedTimeUtc)
            {
                // entry is up to date
                isFresh = true;
            }

            // in case we have to update it
            //use this instead of schematic fixer since we don't want to much around with the palette coordinate stuff
            ICySsModelLoader fixer = CreateSharedEntryLoader(canonicalFileName);

            // if it isn't fresh, we need to get the lock and create a new cache entry
            if (!isFresh)
            {
                // Reached both for a missing entry and for a stale one.
                var rslt = UpdateEntry(fixer, lastModifiedUtc, canonicalFileName);
                if (rslt.IsNotOk) return new CyRsltOrErr<T>(rslt.Error);
                cacheEntry = rslt.Value;
                // UpdateEntry returns Ok with a null entry when lastModifiedUtc is
                // DateTime.MinValue, which is turned into this error here.
                if (cacheEntry == null) return new CyRsltOrErr<T>(new CyErr("unable to read file"));
            }

            CyRsltOrErr<T> rsltOrErr;
            // cacheEntry should be up to date here
            if (returnClone)
            {
                T clone;
                // A failed clone returns its error.
                CyErr cloneErr = Clone(fixer, cacheEntry.SharedItem, canonicalFileName, false, out clone);
                if (!cloneErr.IsOk) return new CyRsltOrErr<T>(cloneErr);
                rsltOrErr = new CyRsltOrErr<T>(clone);
            }
            else
            {
                // The shared instance itself is returned; changes to it would be seen by every
                // later caller.
                rsltOrErr = new CyRsltOrErr<T>(cacheEntry.SharedItem);
            }

            return rsltOrErr;
        }

        private CyRsltOrErr<CyFileSystemEntry<T>> UpdateEntry(ICySsModelLoader fixer, DateTime lastModifiedUtc, string canonicalFileName)
        {
            CyFileSystemEntry<T> cacheEntry = null;
            CyErr err = CyErr.Ok;

            // With DateTime.MinValue nothing is read, err stays Ok and cacheEntry stays null.
            if (lastModifiedUtc != DateTime.MinValue)
            {
                // cache entry didn't exist, we need to create it
                byte[] bytes = null;
                try
                {
                    // Only the file read is serialized on the file-system lock; building the item
                    // below runs outside it.
                    lock (m_fileSystemLock)
                    {
                        err = GetBytes(canonicalFileName, out bytes);
                    }
                }
                catch (Exception ex)
                {
                    err = new CyErr(ex);
                }

                if (err.IsOk)
                {
                    T item;
                    err = Create(fixer, bytes, canonicalFileName, true, out item);
                    if (err.IsOk)
                    {
                        cacheEntry = new CyFileSystemEntry<T>(lastModifiedUtc, canonicalFileName, item);
                        lock (m_cacheLock)
                        {
                            // Assignment replaces any existing entry for this name; the replaced
                            // item is not passed to _LockedFlushEntry.
                            m_cache[canonicalFileName] = cacheEntry;
                        }
                    }
                }
            }

            if (err.IsOk) return new CyRsltOrErr<CyFileSystemEntry<T>>(cacheEntry);

            return new CyRsltOrErr<CyFileSystemEntry<T>>(err);
        }

        /// <summary>
        /// Creates the model based on the provided bytes.  If disentangle is true, 
        /// the created item is disentangled.
        /// </summary>
        public CyErr Create(ICySsModelLoader fixer, byte[] bytes, string canonicalFileName, bool disentangle, out T item)
        {
            CyErr err = CyErr.Ok;
            item = null;
            // The schematic can force devices to get reloaded with a tick.
            // Make sure this doesn't happen during Create
            var refMgr = CyApp.GetCurrentApp().RfrMgr;
            // Ticket distribution stays suspended until the finally block disposes this handle,
            // even when _create or Disentangle throws.
            IDisposable disp = refMgr.SuspendDistributeTkts("CyFileSystemEntryCache.Create");
            try
            {
                try
                {
                    // The stream wraps the byte array and is disposed right after _create, so
                    // _create must finish reading it before returning.
                    MemoryStream ms = new MemoryStream(bytes);
                    try
                    {
                        err = _create(fixer, ms, canonicalFileName, out item);
                    }
                    finally
                    {
                        if (ms != null) ms.Dispose();
                    }

                    if (err.IsOk)
                    {
                        // Disentangle runs only after a successful create; an exception from it is
                        // caught below like one from _create.
                        if (disentangle)
                            item.Disentangle();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is turned into a CyErr, so callers see errors only through the
                    // return value.
                    err = new CyErr(ex);
                }
            }
            finally
            {
                if (disp != null) disp.Dispose();
            }
            return err;
        }

        /// <summary>
        /// Returns a cloned copy of the model
        /// </summary>
        public CyErr Clone(ICySsModelLoader fixer, T source, string canonicalFileName, bool disentangle, out T item)
        {
            CyErr err = CyErr.Ok;
            item = null;
            // The schematic can force devices to get reloaded with a tick.
            // Make sure this doesn't happen during Clone
            var refMgr = CyApp.GetCurrentApp().RfrMgr;
            IDisposable disp = refMgr.SuspendDistributeTkts("CyFileSystemEntryCache.Clone");
            try
            {
                try
                {
                    // Same suspend, disentangle and exception handling as Create, but the copy
                    // comes from an existing item instead of bytes.
                    err = _clone(fixer, source, canonicalFileName, out item);

                    if (err.IsOk)
                    {
                        if (disentangle)
                            item.Disentangle();
                    }
                }
                catch (Exception ex)
                {
                    err = new CyErr(ex);
                }
            }
            finally
            {
                if (disp != null) disp.Dispose();
            }
            return err;
        }

        protected virtual DateTime GetLastModifiedTimeUtc(string canonicalFileName)
        {
            DateTime lastModifiedUtc;
            // The error from the lookup is discarded; the method returns whatever the out
            // parameter holds, and UpdateEntry treats DateTime.MinValue as nothing to load.
            CyErr err = CyFile.GetLastWriteTimeUtc(canonicalFileName, out lastModifiedUtc);
            ZalroVio.SuppressUnused(err);
            return lastModifiedUtc;
        }

        /// <summary>
        /// Virtual so a subclass can supply bytes from another source; any read exception yields
        /// null bytes and an error.
        /// </summary>
        protected virtual CyErr GetBytes(string canonicalFileName, out byte[] bytes)
        {
            CyErr err = CyErr.Ok;
            try
            {
                bytes = File.ReadAllBytes(canonicalFileName);
            }
            catch (Exception ex)
            {
                bytes = null;
                err = new CyErr(ex);
            }
            return err;
        }
    }

    /// <summary>
    /// Caches whole models; each lookup gets a CyNormalSsModelLoader for that file name.
    /// </summary>
    internal class CySsModelCache<TModel> : CyFileSystemEntryCache<TModel>
        where TModel : CySsModel
    {
        public CySsModelCache(object fileSystemLock)
            : base(fileSystemLock)
        {
        }

        /// <summary>
        /// Flushes every model that reports use of compName, using the same collect-then-remove
        /// passes as the base flush.
        /// </summary>
        public void FlushEntries(string compName)
        {
            // let's do this quickly so we don't delay our file system thread
            List<string> flushedEntries = new List<string>();
            lock (m_cacheLock)
            {
                foreach (CyFileSystemEntry<TModel> entry in CachedEntries)
                {
                    TModel entryValue = entry.SharedItem;
                    if (entryValue.IsUsingComponent(compName))
                    {
                        flushedEntries.Add(entry.CanonicalFileName);
                    }
                }

                foreach (string flushedEntry in flushedEntries)
                {
                    _LockedFlushEntry(flushedEntry);
                }
            }
        }

        protected override CyErr _create(ICySsModelLoader fixer, MemoryStream ms, string canonicalFileName, out TModel item)
        {
            CyErr err;
            // The cast with as gives null when the loaded object is not a TModel; the error comes
            // from the loader's out parameter.
            item = CySsModel.LoadFromStream(fixer, ms, out err) as TModel;
            return err;
        }

        protected override CyErr _clone(ICySsModelLoader fixer, TModel source, string canonicalFileName, out TModel item)
        {
            CyErr err;
            item = CySsModel.LoadUsingCloning(fixer, source, out err) as TModel;
            return err;
        }

        protected override ICySsModelLoader CreateSharedEntryLoader(string canonicalFileName)
        {
            var loader = new CyNormalSsModelLoader(canonicalFileName);
            return loader;
        }
    }

    /// <summary>
    /// Caches only headers: loading ignores the loader, and cloning is an archiver deep copy that
    /// always reports Ok.
    /// </summary>
    internal class CySsModelHeaderCache<THeader> : CyFileSystemEntryCache<THeader>
        where THeader : CySsModelHeader
    {
        public CySsModelHeaderCache(object fileSystemLock)
            : base(fileSystemLock)
        {
        }

        protected override CyErr _create(ICySsModelLoader fixer, MemoryStream ms, string canonicalFileName, out THeader item)
        {
            CyErr err;
            item = CySsModel.LoadHeaderFromStream(ms, canonicalFileName, out err) as THeader;
            return err;
        }

        protected override CyErr _clone(ICySsModelLoader fixer, THeader source, string canonicalFileName, out THeader clone)
        {
            clone = (THeader)CyArchiver.DeepClone(source);
            return CyErr.Ok;
        }

        protected override ICySsModelLoader CreateSharedEntryLoader(string canonicalFileName)
        {
            // No loader is created, because _create and _clone here never use one.
            return null;
        }
    }
}
