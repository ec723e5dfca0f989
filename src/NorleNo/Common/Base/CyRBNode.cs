using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A node of a CyRBTree: the item and its links. A node that is not in a tree has no links
    /// (the tree tells linked nodes from empty children by their left link).
    /// </summary>
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    [Guid("84EFCC25-EBD8-4C4E-8CF8-6D3D3D6FCA50")]
    [DebuggerDisplay("Data = {Data}")]
    public class CyRBNode<T, K> : IComparable<CyRBNode<T, K>>
        where T : IComparable<K>, IComparable<T>
    {
        private T m_data;
        [CyNonSerializable] internal CyRBNode<T, K> pvt_Parent;
        [CyNonSerializable] internal CyRBNode<T, K> pvt_Left;
        [CyNonSerializable] internal CyRBNode<T, K> pvt_Right;
        [CyNonSerializable] internal CyRBNodeColor pvt_NodeColor;

        public CyRBNode(T data)
        {
            m_data = data;
        }

        protected CyRBNode(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public T Data
        {
            get { return m_data; }
        }

        public int CompareTo(T data)
        {
            return m_data.CompareTo(data);
        }

        public int CompareTo(K key)
        {
            return m_data.CompareTo(key);
        }

        public int CompareTo(CyRBNode<T, K> other)
        {
            return m_data.CompareTo(other.m_data);
        }

        internal bool pvt_IsRed()
        {
            return pvt_NodeColor == CyRBNodeColor.RED;
        }

        internal bool pvt_IsBlack()
        {
            return pvt_NodeColor == CyRBNodeColor.BLACK;
        }

        /// <summary>
        /// Drops the links once the node has left its tree.
        /// </summary>
        internal void pvt_Disowned()
        {
            pvt_Parent = null;
            pvt_Left = null;
            pvt_Right = null;
        }

        public void Print(TextWriter dst)
        {
            dst.WriteLine("{0} ({1})", m_data, pvt_NodeColor);
        }
    }

    /// <summary>
    /// The black leaf that stands for every empty child of one tree and knows that tree.
    /// </summary>
    internal class CyRBSentinel<T, K> : CyRBNode<T, K>
        where T : IComparable<K>, IComparable<T>
    {
        public CyRBSentinel(CyRBTree<T, K> tree, T data)
            : base(data)
        {
            Tree = tree;
        }

        public CyRBTree<T, K> Tree { get; private set; }
    }

    /// <summary>
    /// Walks the nodes of a tree in order. Current can be set to any node of the tree to walk on
    /// from there; Next moves on and returns the node (null past the last).
    /// </summary>
    public class CyRBNodeItor<T, K> : IEnumerator<CyRBNode<T, K>>
        where T : IComparable<K>, IComparable<T>
    {
        private readonly CyRBTree<T, K> m_tree;
        private bool m_started;
        private CyRBNode<T, K> m_current;

        public CyRBNodeItor(CyRBTree<T, K> tree)
        {
            m_tree = tree;
        }

        public CyRBNode<T, K> Current
        {
            get { return m_current; }
            set
            {
                m_current = value;
                m_started = true;
            }
        }

        object IEnumerator.Current
        {
            get { return m_current; }
        }

        public CyRBNode<T, K> Next()
        {
            MoveNext();
            return m_current;
        }

        public bool MoveNext()
        {
            if (!m_started)
            {
                m_started = true;
                m_current = m_tree.LocateFirst();
            }
            else if (m_current != null)
            {
                m_current = CyRBTree<T, K>.pvt_GetNext(m_current);
                if (m_current != null && CyRBTree<T, K>.pvt_IsNull(m_current))
                {
                    m_current = null;
                }
            }
            return m_current != null;
        }

        public void Reset()
        {
            m_started = false;
            m_current = null;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Walks the items of a tree in order.
    /// </summary>
    public class CyRBDataItor<T, K> : IEnumerator<T>
        where T : IComparable<K>, IComparable<T>
    {
        private readonly CyRBNodeItor<T, K> m_nodes;

        public CyRBDataItor(CyRBTree<T, K> tree)
        {
            m_nodes = new CyRBNodeItor<T, K>(tree);
        }

        public T Current
        {
            get { return m_nodes.Current == null ? default(T) : m_nodes.Current.Data; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return m_nodes.MoveNext();
        }

        public void Reset()
        {
            m_nodes.Reset();
        }

        public void Dispose()
        {
        }
    }
}
