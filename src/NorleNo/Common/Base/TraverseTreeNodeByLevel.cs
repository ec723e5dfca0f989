using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The nodes below a tree node level by level (breadth first): its children, then their
    /// children, and so on. The start node itself is not included.
    /// </summary>
    public class TraverseTreeNodeByLevel<T> : IEnumerable<T>
    {
        private readonly T m_start;
        private readonly Func<T, IEnumerable<T>> m_getChildren;

        public TraverseTreeNodeByLevel(T start, Func<T, IEnumerable<T>> getChildren)
        {
            m_start = start;
            m_getChildren = getChildren;
        }

        public IEnumerator<T> GetEnumerator()
        {
            Queue<T> pending = new Queue<T>();
            pending.Enqueue(m_start);
            while (pending.Count > 0)
            {
                T node = pending.Dequeue();
                IEnumerable<T> children = m_getChildren(node);
                if (children == null)
                {
                    continue;
                }
                foreach (T child in children)
                {
                    yield return child;
                    pending.Enqueue(child);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
