/*
 * Adapts a Fibonacci heap into a min-priority queue keyed by double. Add wraps each value and key
 * in a heap node, and RemoveFirst extracts the minimum node and returns its data with its key. The
 * element count is kept here, apart from the heap.
 */
using System.Collections.Generic;
using System.Diagnostics;
namespace NorleNo.Common.Base
{
    public class CyFibMinQueue<T> : ICyMinQueue<double, T>
    {            
        CyFibonacciHeap<T> m_heap;
        int m_count;

        /// <summary>
        /// Direction callback for the heap; it answers RIGHT for every pair.
        /// </summary>
        internal CyFibonacciHeap<T>.FibHeapDir GetDir(T n1, T n2)
        {
            return CyFibonacciHeap<T>.FibHeapDir.RIGHT;
        }

        public CyFibMinQueue()
        {
            m_heap = new CyFibonacciHeap<T>(GetDir);
        }

        public bool IsEmpty()
        {
            return m_count == 0;
        }

        public void Add(double key, T value)
        {
            CyFibHeapNode<T> tmp = new CyFibHeapNode<T>();
            tmp.Data = value;
            tmp.Key = key;
            m_heap.Insert(tmp);
            ++m_count;
        }

        public KeyValuePair<T, double> RemoveFirst()
        {
            // Removing from an empty queue fails this assertion rather than returning a default.
            Trace.Assert(m_count > 0);
            CyFibHeapNode<T> tmp = m_heap.ExtractMin();
            --m_count;
            return new KeyValuePair<T, double>(tmp.Data, tmp.Key);
        }

        public void Clear()
        {
            // A fresh heap is swapped in so that the heap and the count start empty together.
            m_heap = new CyFibonacciHeap<T>(GetDir);
            m_count = 0;
        }
    }
}
