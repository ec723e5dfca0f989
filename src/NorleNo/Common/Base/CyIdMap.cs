using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Gives each added object a number, counting up from the first id, and finds the object
    /// again by its number. Used by the archives to write a shared object once and refer to it
    /// by id afterwards. Objects are told apart by identity or by value.
    /// </summary>
    public class CyIdMap<T> where T : class
    {
        private readonly Dictionary<T, int> m_ids;
        private readonly List<T> m_objs = new List<T>();
        private readonly int m_firstId;

        public CyIdMap() : this(1, true) { }

        public CyIdMap(int firstId, bool byReference)
        {
            m_firstId = firstId;
            m_ids = byReference ? new Dictionary<T, int>(CyReferenceComparer.Instance)
                                : new Dictionary<T, int>();
        }

        /// <summary>
        /// The id of obj, or -1 when it has none.
        /// </summary>
        public int this[T obj]
        {
            get
            {
                int id;
                return obj != null && m_ids.TryGetValue(obj, out id) ? id : -1;
            }
        }

        public int Count { get { return m_objs.Count; } }

        public int Add(T obj)
        {
            int id = m_firstId + m_objs.Count;
            m_objs.Add(obj);
            if (obj != null)
            {
                m_ids[obj] = id;
            }
            return id;
        }

        public void Add(T obj, out int id)
        {
            id = Add(obj);
        }

        /// <summary>
        /// The object with the given id, or null when no object has it.
        /// </summary>
        public T GetKeyById(int id)
        {
            int idx = id - m_firstId;
            return idx >= 0 && idx < m_objs.Count ? m_objs[idx] : null;
        }

        private sealed class CyReferenceComparer : IEqualityComparer<T>
        {
            public static readonly CyReferenceComparer Instance = new CyReferenceComparer();
            public bool Equals(T x, T y) { return ReferenceEquals(x, y); }
            public int GetHashCode(T obj) { return RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
