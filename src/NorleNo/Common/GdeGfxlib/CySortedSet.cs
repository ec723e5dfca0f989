using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// The items of a layer in drawing order: index 0 is drawn first (bottom), the last is on
    /// top. Positions are set by the caller through Insert.
    /// </summary>
    public class CySortedSet<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> m_items = new List<T>();

        public int Count { get { return m_items.Count; } }

        public T this[int index] { get { return m_items[index]; } }

        public void Insert(int index, T item)
        {
            m_items.Insert(index, item);
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0) return false;
            m_items.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Index of the item itself (by reference), or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            for (int i = 0; i < m_items.Count; i++)
            {
                if (ReferenceEquals(m_items[i], item)) return i;
            }
            return -1;
        }

        public bool ContainsRef(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public T[] ToArray()
        {
            return m_items.ToArray();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
