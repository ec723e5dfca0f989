/*
 * Caches arrays of elements keyed by a start position and serves any request that lies wholly
 * inside one stored array. SetData appends ranges without merging or dropping overlaps, TryGetData
 * scans them and copies out the slice, and Clear empties the list.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.Cache
{
    public class CyRangeCache<TData>
    {
        #region Cache

        public bool TryGetData(long start, uint length, out TData[] cachedData)
        {
            // Ranges are searched newest first, so the most recently stored covering range wins.
            for (int i = m_data.Count - 1; i >= 0; i--)
            {
                DataRange range = m_data[i];
                long relativeStart = start - range.Start;
                // A request cannot be assembled from two stored ranges. For example, with a range
                // at 100 holding 16 items, start 104 and length 8 gives relativeStart 4 and 8 <=
                // 12, a hit. Start 96 is a miss because it is negative.
                if (relativeStart >= 0 && length <= (range.Data.Length - relativeStart))
                {
                    // The result is a fresh array, so a caller who edits it leaves the stored
                    // range unchanged.
                    cachedData = new TData[length];
                    System.Array.Copy(range.Data, relativeStart, cachedData, 0, length);
                    return true;
                }
            }
            cachedData = null;
            return false;
        }

        public void SetData(long start, TData[] data)
        {
            DataRange range = new DataRange();
            range.Start = start;
            // The array reference itself is kept, so later changes to the caller's array show up
            // in cache hits.
            range.Data = data;
            m_data.Add(range);
        }

        public void Clear()
        {
            m_data.Clear();
        }

        private List<DataRange> m_data = new List<DataRange>();

        private class DataRange
        {
            public long Start;
            public TData[] Data;
        }

        #endregion
    }
}
