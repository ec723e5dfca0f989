/*
 * Holds carriers in a list that can be searched by their Key: linearly in general, or by binary
 * search once Sort has run. m_isSorted records whether the list is known to be in key order. Add,
 * Insert and the indexer setter clear it; Sort and Clear set it; removals leave it unchanged,
 * because deleting an element keeps the rest in order. Locate picks the search method from that
 * flag, and IndexOf, Contains, Remove and LocateByKey all go through it, so they match carriers by
 * key rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("7F6FBDBA-E9D2-43db-8DF7-4ADC2067AB0A")]
    [CyTypeMapper]
    [CySerializable]
    public class CyCarrierVec : IList<CyCarrier>
    {
        [CyNonSerializable]
        private bool m_isSorted;
        private CyVector<CyCarrier> m_vec;

        public CyCarrierVec()
        {
            m_isSorted = false;
            m_vec = new CyVector<CyCarrier>();
        }

        protected CyCarrierVec(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyCarrier this[int index]
        {
            get
            {
                // An index of NOT_FOUND yields null instead of indexing the vector, so LocateByKey
                // returns null for an absent key.
                if (index != NOT_FOUND)
                {
                    return m_vec[index];
                }
                return null;
            }
            set
            {
                m_vec[index] = value;
                m_isSorted = false;
            }
        }
        /// <summary>
        /// Asserts that each key is found at its own index. This also requires keys to be unique,
        /// since a linear search would return the earlier duplicate's index. When the list is
        /// sorted, it further asserts that keys strictly increase.
        /// </summary>
        public void AssertValid()
        {
            if (Count > 0)
            {
                long key, prevKey;

                prevKey = this[0].Key;
                Trace.Assert(Locate(prevKey) == 0);
                for (int i = 1; i < Count; ++i)
                {
                    key = this[i].Key;

                    if (IsSorted)
                        Trace.Assert(prevKey < key);

                    Trace.Assert(Locate(key) == i);
                }
            }
        }
        public bool IsSorted
        {
            get { return m_isSorted; }
        }

        public void Sort()
        {
            // Does nothing when the list is already flagged as sorted, so repeated calls with no
            // change in between cost nothing.
            if (!m_isSorted)
            {
                m_isSorted = true;

                // Sort should be presorted, i.e. pre-sorted lists should be fairly
                // fast to sort.
                m_vec.Sort(delegate(CyCarrier a, CyCarrier b)
                {
                    return Comparer<long>.Default.Compare(a.Key, b.Key);
                });
            }
        }

        public CyCarrier LocateByKey(long key)
        {
            int index = Locate(key);
            return this[index];
        }

        // there are two ways to search for stuff on this list
        // if it has ordered or not
        protected int Locate(long key)
        {
            Int32 locPos = NOT_FOUND;
            if (m_isSorted)
                locPos = BinSearch(key);        // use binary search to find what we are looking for
            else
                locPos = SeqSearch(key);        // use good old linear search
            return locPos;
        }

        // binary search through this list to find the carrier
        protected int BinSearch(long key)
        {
            if (Count > 0)
            {
                int left = 0;
                int right = Count - 1;
                while (right - left > 1)
                {
                    int mid = (left + right) / 2;
                    if (key < this[mid].Key)
                        right = mid;
                    else
                        left = mid;
                }

                if (this[left].Key == key)
                    return left;
                else if (this[right].Key == key)
                    return right;
            }
            return NOT_FOUND;
        }

        // linear search through this list to find the carrier
        protected int SeqSearch(long key)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (this[i].Key == key)
                    return i;
            }
            return NOT_FOUND;
        }

        #region IList<CyCarrier> Members

        public IEnumerator<CyCarrier> GetEnumerator()
        {
            return m_vec.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_vec.GetEnumerator();
        }

        public int IndexOf(CyCarrier item)
        {
            // Matches by key, so any carrier with the same Key counts as this item.
            return Locate(item.Key);
        }

        public void Insert(int index, CyCarrier item)
        {
            m_isSorted = false;
            m_vec.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            m_vec.RemoveAt(index);
        }

        #endregion

        #region ICollection<CyCarrier> Members

        public void Add(CyCarrier item)
        {
            m_isSorted = false;
            m_vec.Add(item);
        }

        public void Clear()
        {
            // An empty list is trivially in order, so binary search can be used straight away.
            m_isSorted = true;
            m_vec.Clear();
        }

        public bool Contains(CyCarrier item)
        {
            if (IndexOf(item) == NOT_FOUND)
                return false;
            else
                return true;
        }

        public void CopyTo(CyCarrier[] array, int arrayIndex)
        {
            m_vec.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return m_vec.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(CyCarrier item)
        {
            int index = Locate(item.Key);
            if (index != NOT_FOUND)
            {
                // this doesn't touch the order of the list
                RemoveAt(index);
                return true;
            }
            return false;
        }

        #endregion

        private const int NOT_FOUND = -1;
    }
}
