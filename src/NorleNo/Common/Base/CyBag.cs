using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A multiset: an item added twice is held twice. Items come back grouped by value, in the
    /// order each value was first added.
    /// </summary>
    public class CyBag<T> : IEnumerable<T>
    {
        private readonly List<T> m_order = new List<T>();
        private readonly Dictionary<T, int> m_counts = new Dictionary<T, int>();
        private int m_count;

        public int Count { get { return m_count; } }

        public void Add(T item)
        {
            int n;
            if (!m_counts.TryGetValue(item, out n))
            {
                m_order.Add(item);
            }
            m_counts[item] = n + 1;
            m_count++;
        }

        /// <summary>How often item was added.</summary>
        public int CountOf(T item)
        {
            int n;
            return m_counts.TryGetValue(item, out n) ? n : 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (T item in m_order)
            {
                for (int i = m_counts[item]; i > 0; i--)
                {
                    yield return item;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
