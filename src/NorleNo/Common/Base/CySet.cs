using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Cloning copies each item with its own Clone, so the new set shares no items with the old
    /// one.
    /// </summary>
    public static class CySet
    {
        public static CySet<Tval> Clone<Tval>(CySet<Tval> incoming)
            where Tval : ICyCloneable<Tval>
        {
            CySet<Tval> retVal = new CySet<Tval>();
            for (int i = 0; i < incoming.Count; i++)
                retVal.Add(incoming[i].Clone());


            return retVal;
        }

    }
    // List<T>-like collection that ignores duplicate adds; uses CyVector internally
    // for efficiency.
    [CySerializable(Version = 1)]
    public class CySet<T> : ICyEnumerable<T>, IList<T>
    {
        #region Private Member Variables

        CyVector<T> m_vec;

        #endregion Private Member Variables

        #region Constructor

        public CySet()
        {
            m_vec = new CyVector<T>();
        }

        protected CySet(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        #endregion Constructor

        #region Non-Serialized Methods

        public CyVector<T> GetInternalVectorRepresentation() { return m_vec; }

        #endregion Non-Serialized Methods

        #region IEnumerable<T> Implementation

        public IEnumerator<T> GetEnumerator()
        {
            return m_vec.GetEnumerator();
        }

        #endregion IEnumerable<T> Implementation

        #region IEnumerable Implementation

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_vec.GetEnumerator();
        }

        #endregion IEnumerable Implementation

        #region ICollection<T> Implementation

        public void Add(T item)
        {
            // Duplicate adds are silently dropped; each add scans the whole vector, so adding n
            // items costs about n squared comparisons.
            if (m_vec.Contains(item))
                return;
            m_vec.Add(item);
        }

        public void Clear()
        {
            m_vec.Clear();
        }

        public bool Contains(T item)
        {
            return m_vec.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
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

        public bool Remove(T item)
        {
            int i = m_vec.IndexOf(item);
            if (i != -1)
            {
                RemoveAt(i);
                return true;
            }

            return false;
        }

        #endregion ICollection<T> Implementation

        #region IList<T> Members

        public int IndexOf(T item)
        {
            return m_vec.IndexOf(item);
        }

        /// <summary>
        /// Insert and the indexer setter bypass the duplicate check, so a value placed through them
        /// can appear twice.
        /// </summary>
        public void Insert(int index, T item)
        {
            m_vec.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            m_vec.RemoveAt(index);
        }

        /// <summary>
        /// This function removes the item at index by first picking 
        /// the last item in the vector and placing it in the index
        /// to be removed -- then removing the last element. 
        /// i.e. -- copy is performed instead of shifting all the items 
        /// to the right of the item to be removed. It is faster but
        /// disrupts the order of the vector. If you care the order of the 
        /// elements... then use RemoveAt(int index) method.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAtFast(int index)
        {
            // For the last index the item is copied onto itself and then removed, which is still
            // correct; an empty set fails on index -1.
            m_vec[index] = m_vec[m_vec.Count - 1];
            m_vec.RemoveAt(m_vec.Count - 1);
        }

        #endregion

        public T this[int index]
        {
            get { return m_vec[index]; }
            set { m_vec[index] = value; }
        }

        /// <summary>
        /// Each item goes through Add, so duplicates within the input or already in the set are
        /// skipped.
        /// </summary>
        public void AddRange(IEnumerable<T> list)
        {
            foreach (var t in list)
            {
                Add(t);
            }
        }
    } // End class CySet
} // End namespace NorleNo
