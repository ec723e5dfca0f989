using System;
using System.Collections.Generic;
using NorleNo.Common.Debugger;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Cache
{
    /// <summary>
    /// Provides arbitrow read/write caching.
    /// All actions are assumed to be atomic
    /// Optimized for small numbers of entries
    /// </summary>
    public class CyCache<Tdata, Tloc>
        where Tdata : ICyCacheData<Tdata, Tloc>
        where Tloc : ICyCacheLocation<Tloc>
    {
        #region Fields
        /// <summary>
        /// Async operation interface
        /// </summary>
        private ICyCacheDataReader<Tdata, Tloc> m_reader;
        /// <summary>
        /// Async write interface
        /// </summary>
        private ICyCacheDataWriter<Tdata, Tloc> m_writer;
        #endregion

        #region Cross thread fields
        // These fields can be modified from multiple threads
        // Their access MUST synchronized
        private class CyCrossThreadVariables 
        {
            /// <summary>
            /// The cached data
            /// </summary>
            public CyVector<Tdata> Cache;

            /// <summary>
            /// List of pending operations
            /// </summary>
            public List<CyReadTag> Pending;

            /// <summary>
            /// This serial number gets incremented each time clear is called
            /// Lets us throw out entries in the pending list that happenned before
            /// we actully cleared the cache
            /// </summary>
            public Int64 LastCacheClear;
        }
        /// <summary>
        /// An instance of the cross thread variables
        /// </summary>
        CyCrossThreadVariables m_shared;
        #endregion

        /// <summary>
        /// Unique lock for the cache 
        /// </summary>
        readonly object m_cacheLock;
        /// <summary>
        /// Unique lock for the backend (read and write calls)
        /// </summary>
        readonly object m_backendLock;

        /// <summary>
        /// Signals some change to the cache
        /// </summary>
        private event EventHandler<CyCacheChangedEventArgs<Tloc>> m_onCacheChanged;

        /// <summary>
        /// Notification of a change in teh cache
        /// </summary>
        public event EventHandler<CyCacheChangedEventArgs<Tloc>> OnCacheChanged
        {
            // The event is guarded by the cache lock, so handlers added while DoCacheChanged runs
            // stay consistent.
            add { lock (m_cacheLock) m_onCacheChanged += value; }
            remove { lock (m_cacheLock) m_onCacheChanged -= value; }
        }

        /// <summary>
        /// Constructs the cache with the given async read function
        /// </summary>
        /// <param name="reader">The async mem read call</param>
        /// <param name="cacheLock">The lock to use</param>
        public CyCache(ICyCacheDataReader<Tdata, Tloc> reader, object cacheLock, object backendLock) : this(reader, null, cacheLock, backendLock) { }
        /// <summary>
        /// The locks are supplied from outside, so several caches can share them. Lock order is
        /// always backend then cache, and reversing it elsewhere risks deadlock. The writer may be
        /// null, and then Write cannot be used.
        /// </summary>
        public CyCache(ICyCacheDataReader<Tdata, Tloc> reader, ICyCacheDataWriter<Tdata, Tloc> writer, object cacheLock, object backendLock)
        {
            m_reader = reader;
            m_writer = writer;
            m_backendLock = backendLock;

            m_cacheLock = cacheLock;

            m_shared = new CyCrossThreadVariables();
            m_shared.Cache = new CyVector<Tdata>();
            m_shared.Pending = new List<CyReadTag>();
        }

        /// <summary>
        /// Get the cached region list
        /// </summary>
        /// <returns>A list of cached locations</returns>
        internal List<Tloc> GetCachedLocations()
        {
            List<Tloc> ret = new List<Tloc>();
            lock (m_cacheLock)
            {
                foreach (Tdata data in m_shared.Cache)
                {
                    ret.Add(data.Location);
                }
            }
            return ret;
        }

        /// <summary>
        /// Check if this location is in cache. This location must be completly and continually within the region
        /// </summary>
        /// <param name="loc">The location to look for</param>
        /// <returns>True if the region is completly in the cache</returns>
        public bool ContainsAll(Tloc loc)
        {
            lock (m_cacheLock)
            {
                foreach (Tdata data in m_shared.Cache)
                {
                    // True only when a single block holds all of loc. Coverage split across
                    // adjacent blocks fails, though blocks that touch are merged on insert.
                    if (data.Location.Contains(loc))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if this location is in this cache, some portion of the location must be cached
        /// </summary>
        /// <param name="loc">The location to look for</param>
        /// <returns>True if the data is partialy in cache</returns>
        public bool ContainsPart(Tloc loc)
        {
            lock (m_cacheLock)
            {
                foreach (Tdata data in m_shared.Cache)
                {
                    if (data.Location.Overlaps(loc))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Empty the cache out
        /// </summary>
        public CyErr Clear()
        {
            // No backend lock since we are just clearing
            lock (m_cacheLock)
            {
                // clear the cache
                m_shared.Cache.Clear();

                // cancle all pending reads
                m_shared.LastCacheClear++;
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Check the status of the given location within the cache
        /// </summary>
        /// <param name="loc">The location to check the status of</param>
        /// <returns><see cref="CyCacheRegionStatus">Status</see> of the given location</returns>
        /// This call does not check the status of actual memory
        public CyCacheRegionStatus LocationStatus(Tloc loc)
        {
            // Start with the assumption that its now in cache
            CyCacheRegionStatus ret = CyCacheRegionStatus.Unavailable;

            if (ContainsAll(loc))
                ret = CyCacheRegionStatus.Available;
            else
            {
                // Look thru active read list to see if it is there
                lock (m_cacheLock)
                {
                    foreach (CyReadTag read in m_shared.Pending)
                    {
                        // Reads tagged before the last Clear are ignored, because their data will
                        // not enter the cache.
                        if(read.Time >= m_shared.LastCacheClear)
                            if( read.Loc.Contains(loc) )
                                ret = CyCacheRegionStatus.Pending;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Read the given location from the caching device. The data read will come back on the given callback
        /// </summary>
        /// <param name="loc">The location to read</param>
        /// <param name="cb">The callback for completion</param>
        public CyErr Read<Ttag>(Tloc loc, CyCommandComplete<Tdata, Ttag> cb, bool force, Ttag tag)
        {
            CyErr ret = CyErr.Ok;

            // force skips the cache hit, so the device is read even when the data is cached.
            if (!force && ContainsAll(loc))
            {
                Tdata data = ReadDirect(loc);
                cb(new CyCompletedCommandStatus<Tdata, Ttag>(tag, CyErr.Ok, data));
            }
            else
            {
                // Wrap callback for use in read list
                CacheInvokeDelegate invoke = delegate(Tdata data, CyErr err) { cb(new CyCompletedCommandStatus<Tdata, Ttag>(tag, err, data)); };

                // We have to lock, or the callback might come before we can add to the list
                CyReadTag read;
                // The tag is listed before the read starts, so ReadComplete can find it even if
                // the callback fires at once on another thread.
                lock (m_cacheLock)
                {
                    // The tag records the Clear counter now, so ReadComplete can tell whether a
                    // Clear happened in between.
                    read = new CyReadTag(loc, m_shared.LastCacheClear /*used by clear()*/, invoke);
                    m_shared.Pending.Add(read);
                }

                // start the async read
                ret = m_reader.Read<CyReadTag>(loc, ReadComplete, read);
                if (ret.IsNotOk)
                    lock (m_cacheLock)
                        m_shared.Pending.Remove(read);
            }

            return ret;
        }

        /// <summary>
        /// Read directly from the cache
        /// Use only if you KNOW the data is in cache. (<see cref="ContainsAll"> <see cref="ContainsPart"></see></see>) 
        /// </summary>
        /// <param name="loc">The location to check</param>
        /// <returns>The data at the requested location</returns>
        public Tdata ReadDirect(Tloc loc)
        {
            lock (m_cacheLock)
            {
                // This returns the first overlapping block. Callers are expected to have checked
                // ContainsAll first, or they may get only part of the range or default.
                int index = FindStartBlock(loc);
                if (index < 0)
                    return default(Tdata);
                Tdata data = m_shared.Cache[index].Region(loc);
                return data;
            }
        }

        /// <summary>
        /// Remove the given location from the cache
        /// </summary>
        /// <param name="loc">The location to remove</param>
        public CyErr Remove(Tloc loc)
        {
            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    // Iterate over clone as we may modify the original
                    Tdata[] iter = new Tdata[m_shared.Cache.Count];
                    m_shared.Cache.CopyTo(iter);
                    foreach (Tdata data in iter)
                    {
                        // Each block is replaced by whatever pieces remain outside loc. A block
                        // with no overlap comes back whole and is re-inserted unchanged.
                        Tloc[] excluded = data.Location.Exclude(loc);
                        Tdata[] jit = new Tdata[excluded.Length];
                        for (int i = 0; i < excluded.Length; i++)
                            jit[i] = data.Region(excluded[i]);
                        m_shared.Cache.RemoveValue(data);
                        for (int i = 0; i < excluded.Length; i++)
                            AddToCache(jit[i]);
                    }
                }
            }
            // Raised outside the locks, so handlers can call back into the cache.
            DoCacheChanged(new CyCacheChangedEventArgs<Tloc>(new Tloc[] { loc }));
            return CyErr.Ok;
        }

        /// <summary>
        /// Write some data to the device. The data is transparently added to the cache.
        /// </summary>
        /// <param name="data">The data to write to the device</param>
        /// <param name="cb">The callback to invoke when the write completes</param>
        public CyErr Write<Ttag>(Tdata data, CyCommandComplete<Tdata, Ttag> cb, Ttag tag )
        {
            // The user callback goes along as the tag, and WriteComplete calls it after the cache
            // has been updated.
            CyErr ret = m_writer.Write<CacheInvokeDelegate>(data, WriteComplete, delegate(Tdata d, CyErr e) { cb(new CyCompletedCommandStatus<Tdata, Ttag>(tag, e, d)); });
            return ret;
        }
        
        /// <summary>
        /// This is an adapter to translate the async read callback into the expected callback signature
        /// </summary>
        /// <param name="st">Return operation status as well as data</param>
        private void ReadComplete(CyCompletedCommandStatus<Tdata, CyReadTag> st)
        {
            bool valid;
            bool current;
            lock (m_backendLock)
            {
                lock(m_cacheLock)
                {
                    // Clean up the pending list
                    valid = m_shared.Pending.Remove(st.Tag);

                    // Is the returned operation valid (or has clear() been called since we queued it)
                    current = (st.Tag.Time >= m_shared.LastCacheClear);

                    // insert the new data into the cache
                    if (valid)
                        if (current)
                            if (st.Error.IsOk)
                                AddToCache(st.Data);
                }
            }

            // invoke the call back
            if (valid)
            {
                if (current)
                {
                    // call the callback with our new status
                    st.Tag.Callback(st.Data, st.Error);
                }
                else
                {
                    // We need to do the read again
                    CyReadTag read;
                    // A stale read is issued again for the same range with the current counter.
                    // The caller gets its callback only after the fresh data arrives.
                    lock (m_cacheLock)
                    {
                        Tdata data = st.Data;
                        read = new CyReadTag(st.Tag.Loc, m_shared.LastCacheClear, st.Tag.Callback);
                        m_shared.Pending.Add(read);
                    }
                    // start the async read
                    CyErr err = m_reader.Read<CyReadTag>(st.Tag.Loc, ReadComplete, read);
                    // If the new read cannot start, the caller gets the old data together with
                    // that error.
                    if (err.IsNotOk)
                    {
                        lock (m_cacheLock)
                            m_shared.Pending.Remove(read);
                        st.Tag.Callback(st.Data, err);
                    }
                }
            }
            // if the read is not valid, it was removed (clear most likely executed during the read)
            // no callback needed
        }

        /// <summary>
        /// This is an adapter for the async device write
        /// </summary>
        /// <param name="st"></param>
        private void WriteComplete(CyCompletedCommandStatus<Tdata, CacheInvokeDelegate> st)
        {
            // Cached bytes for the written range are dropped even when the write failed, so stale
            // data is not served.
            Remove(st.Data.Location);

            if (st.Error.IsOk)
                AddToCache(st.Data);

            // Invoke the user provided callback
            st.Tag(st.Data, st.Error);
        }

        /// <summary>
        /// Add a piece of data to the cache
        /// </summary>
        /// <param name="data">The data to add</param>
        private void AddToCache(Tdata data)
        {
            lock(m_cacheLock)
            {
                // Because CompareTo treats touching ranges as equal, index points at the first
                // block that loc overlaps or borders, or at the sorted insert point.
                int index = FindInsertLocation(data.Location);
                if (ContainsPart(data.Location) || Borders(data.Location))
                {
                    // We can merge the data
                    bool merged = false;
                    // The block before index is tried first. Index then moves to the block that
                    // took the data, so the loop below scans forward from it.
                    if (index > 0)
                    {
                        Tdata prev = m_shared.Cache[index - 1];
                        if (prev.ShouldMerge(data))
                        {
                            Tdata prev2 = m_shared.Cache[--index];
                            prev2.Merge(data);
                            merged = true;
                        }
                    }

                    if (!merged)
                    {
                        // Here index is the block found above. A block that merely borders
                        // compares equal, so it lies within the list.
                        Tdata cur = m_shared.Cache[index];
                        cur.Merge(data);
                    }

                    // See if we can merge any more
                    while (( index+1 < m_shared.Cache.Count ) && ( m_shared.Cache[index].ShouldMerge(m_shared.Cache[index+1]) ))
                    {
                        Tdata next2 = m_shared.Cache[index + 1];
                        next2.Merge(m_shared.Cache[index]);
                        m_shared.Cache.RemoveAt(index);
                    }
                }
                else
                {
                    // We have no overlaps and it is new data
                    m_shared.Cache.Insert(index, data);
                }
            }
            DoCacheChanged(new CyCacheChangedEventArgs<Tloc>(new Tloc[] { data.Location }));
        }

        /// <summary>
        /// Check if the the given region touches our cache
        /// </summary>
        /// <param name="loc">The region to check</param>
        /// <returns>True if the cache and the region overlap</returns>
        private bool Borders(Tloc loc)
        {
            lock(m_cacheLock)
            {
                foreach(Tdata data in m_shared.Cache)
                {
                    if( data.Location.Borders(loc))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Locate the index that this location should be inserted at
        /// </summary>
        /// <param name="loc">The location to find an index for</param>
        /// <returns>The index this location at</returns>
        private int FindInsertLocation(Tloc loc)
        {
            int index;
            lock (m_cacheLock)
            {
                // This is a linear scan, fine for the small entry counts the cache expects.
                for (index = 0; index < m_shared.Cache.Count; ++index)
                {
                    if (m_shared.Cache[index].Location.CompareTo(loc) >= 0)
                        break;
                }
            }
            return index;
        }

        /// <summary>
        /// Find the starting cache block for the given location
        /// </summary>
        /// <param name="loc">The location to look for</param>
        /// <returns>The index of the start block</returns>
        private int FindStartBlock(Tloc loc)
        {
            lock (m_cacheLock)
            {
                for (int index = 0; index < m_shared.Cache.Count; ++index)
                {
                    if (m_shared.Cache[index].Location.Overlaps(loc))
                        return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Raise the cache changed event
        /// </summary>
        /// <param name="args">The arguments of the change event</param>
        private void DoCacheChanged(CyCacheChangedEventArgs<Tloc> args)
        {
            CyBasic.RaiseEvent<CyCacheChangedEventArgs<Tloc>>(m_onCacheChanged, this, args);
        }

        /// <summary>
        /// Represents data on a pending read operation
        /// </summary>
        private class CyReadTag
        {
            public Tloc Loc;
            public Int64 Time;
            public CacheInvokeDelegate Callback;
            public CyReadTag(Tloc loc, Int64 time, CacheInvokeDelegate callback)
            {
                Loc = loc;
                Time = time;
                Callback = callback;
            } 
        }

        private delegate void CacheInvokeDelegate(Tdata data, CyErr err);
    }
}
