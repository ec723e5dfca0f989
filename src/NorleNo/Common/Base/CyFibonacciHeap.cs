/*
 * Keeps items ordered by a double key as a min-priority queue, built from circular doubly linked
 * lists of nodes. The root list holds tree roots, and each node's m_child points into that node's
 * own circular list of children. AddNode and Insert drop a node straight into the root list
 * without restructuring, and m_min tracks the smallest root under Less. ExtractMin moves the
 * minimum's children into the root list, unlinks the minimum and calls Consolidate, which merges
 * roots of equal degree until each degree appears once. DecreaseKey cuts a node from its parent
 * when it now sorts before it, and CascadingCut uses the marked flag to cut any parent that loses
 * a second child.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// An entry of a CyFibonacciHeap: the item and its key. The node returned by AddNode is the
    /// handle for DecreaseKey.
    /// </summary>
    public class CyFibHeapNode<T>
    {
        public T Data { get; set; }
        public double Key { get; set; }

        internal CyFibHeapNode<T> m_parent;
        internal CyFibHeapNode<T> m_child;
        /// <summary>
        /// These two fields link the node into a circular sibling list; a lone node points to
        /// itself on both sides.
        /// </summary>
        internal CyFibHeapNode<T> m_left;
        internal CyFibHeapNode<T> m_right;
        /// <summary>
        /// The degree counts direct children and is the value Consolidate uses to pick which roots
        /// to merge.
        /// </summary>
        internal int m_degree;
        /// <summary>
        /// This flag is set when a child node loses one of its own children; a second loss makes
        /// CascadingCut cut it too.
        /// </summary>
        internal bool m_marked;
    }

    /// <summary>
    /// A min-heap with constant time insert and decrease-key (Fibonacci heap). Among equal keys
    /// the direction function, when given, decides: LEFT puts the first item before the second.
    /// </summary>
    public class CyFibonacciHeap<T>
    {
        public enum FibHeapDir
        {
            LEFT,
            RIGHT,
        }

        private readonly Func<T, T, FibHeapDir> m_dir;
        private CyFibHeapNode<T> m_min;
        private int m_count;

        public CyFibonacciHeap()
            : this(null)
        {
        }

        public CyFibonacciHeap(Func<T, T, FibHeapDir> dir)
        {
            m_dir = dir;
        }

        public int Count { get { return m_count; } }

        /// <summary>
        /// Ties on key go to the direction function: with keys 3 and 3 and m_dir returning LEFT, a
        /// sorts before b. With no function, equal keys are never less, so the current minimum
        /// stays.
        /// </summary>
        private bool Less(CyFibHeapNode<T> a, CyFibHeapNode<T> b)
        {
            return a.Key < b.Key || (a.Key == b.Key && m_dir != null && m_dir(a.Data, b.Data) == FibHeapDir.LEFT);
        }

        public CyFibHeapNode<T> AddNode(double key, T data)
        {
            CyFibHeapNode<T> node = new CyFibHeapNode<T>();
            node.Key = key;
            node.Data = data;
            Insert(node);
            return node;
        }

        public void Insert(CyFibHeapNode<T> node)
        {
            // Every link field is reset, so the node enters the root list as a fresh single-node
            // tree.
            node.m_parent = null;
            node.m_child = null;
            node.m_degree = 0;
            node.m_marked = false;
            node.m_left = node.m_right = node;
            AddToRoots(node);
            m_count++;
        }

        /// <summary>
        /// Removes and returns the node with the smallest key (null when empty).
        /// </summary>
        public CyFibHeapNode<T> ExtractMin()
        {
            CyFibHeapNode<T> z = m_min;
            if (z == null)
            {
                return null;
            }
            // the children of the minimum become roots
            while (z.m_child != null)
            {
                CyFibHeapNode<T> c = z.m_child;
                // Each pass takes the current head child, and RemoveFromList advances or clears
                // z.m_child, so the loop ends once no child is left.
                RemoveFromList(c, ref z.m_child);
                c.m_parent = null;
                c.m_left = c.m_right = c;
                Splice(z, c);
            }
            // This is read after the children are spliced in, so next is some other root whenever
            // one remains; Consolidate only needs a starting point on the ring.
            CyFibHeapNode<T> next = z.m_right == z ? null : z.m_right;
            Unlink(z);
            m_min = next;
            m_count--;
            if (m_min != null)
            {
                Consolidate();
            }
            // The returned node is left self-linked, so it can be passed to Insert again.
            z.m_left = z.m_right = z;
            return z;
        }

        /// <summary>
        /// Lowers the key of a node in the heap.
        /// </summary>
        public void DecreaseKey(CyFibHeapNode<T> node, double key)
        {
            // A larger key would need the node to move down the tree, which this heap does not do,
            // so such a call is refused.
            if (key > node.Key)
            {
                throw new ArgumentException("The new key is larger than the current one.");
            }
            node.Key = key;
            CyFibHeapNode<T> parent = node.m_parent;
            if (parent != null && Less(node, parent))
            {
                Cut(node, parent);
                CascadingCut(parent);
            }
            // This check runs whether or not a cut happened, because a root whose key drops needs
            // no cut but can still become the minimum.
            if (Less(node, m_min))
            {
                m_min = node;
            }
        }

        private void AddToRoots(CyFibHeapNode<T> node)
        {
            if (m_min == null)
            {
                m_min = node;
                node.m_left = node.m_right = node;
            }
            else
            {
                Splice(m_min, node);
                if (Less(node, m_min))
                {
                    m_min = node;
                }
            }
        }

        // puts the single node b to the right of a
        private static void Splice(CyFibHeapNode<T> a, CyFibHeapNode<T> b)
        {
            b.m_right = a.m_right;
            b.m_left = a;
            a.m_right.m_left = b;
            a.m_right = b;
        }

        private static void Unlink(CyFibHeapNode<T> node)
        {
            node.m_left.m_right = node.m_right;
            node.m_right.m_left = node.m_left;
        }

        private static void RemoveFromList(CyFibHeapNode<T> node, ref CyFibHeapNode<T> head)
        {
            if (node.m_right == node)
            {
                head = null;
            }
            else
            {
                if (head == node)
                {
                    head = node.m_right;
                }
                Unlink(node);
            }
            node.m_left = node.m_right = node;
        }

        private void Consolidate()
        {
            // The roots are copied first because Link unlinks them from the ring that is being
            // walked.
            List<CyFibHeapNode<T>> roots = new List<CyFibHeapNode<T>>();
            CyFibHeapNode<T> w = m_min;
            do
            {
                roots.Add(w);
                w = w.m_right;
            }
            while (w != m_min);

            Dictionary<int, CyFibHeapNode<T>> byDegree = new Dictionary<int, CyFibHeapNode<T>>();
            foreach (CyFibHeapNode<T> root in roots)
            {
                CyFibHeapNode<T> x = root;
                int d = x.m_degree;
                CyFibHeapNode<T> y;
                // Two roots of equal degree are merged, with the larger one placed under the
                // smaller, and the result has degree d + 1. For example, roots of degree 1, 1 and
                // 2 end as one root of degree 3.
                while (byDegree.TryGetValue(d, out y))
                {
                    if (Less(y, x))
                    {
                        CyFibHeapNode<T> t = x;
                        x = y;
                        y = t;
                    }
                    Link(y, x);
                    byDegree.Remove(d);
                    d++;
                }
                byDegree[d] = x;
            }

            // The root list is rebuilt from the surviving roots, and AddToRoots recomputes m_min
            // along the way.
            m_min = null;
            foreach (CyFibHeapNode<T> root in byDegree.Values)
            {
                root.m_left = root.m_right = root;
                AddToRoots(root);
            }
        }

        // makes y a child of x
        private static void Link(CyFibHeapNode<T> y, CyFibHeapNode<T> x)
        {
            Unlink(y);
            y.m_left = y.m_right = y;
            y.m_parent = x;
            if (x.m_child == null)
            {
                x.m_child = y;
            }
            else
            {
                Splice(x.m_child, y);
            }
            x.m_degree++;
            // A node that has just become a child starts unmarked.
            y.m_marked = false;
        }

        private void Cut(CyFibHeapNode<T> node, CyFibHeapNode<T> parent)
        {
            RemoveFromList(node, ref parent.m_child);
            parent.m_degree--;
            node.m_parent = null;
            node.m_marked = false;
            // The cut node joins the root list beside m_min, and m_min is not updated here.
            Splice(m_min, node);
        }

        private void CascadingCut(CyFibHeapNode<T> node)
        {
            CyFibHeapNode<T> parent = node.m_parent;
            if (parent != null)
            {
                // The first lost child only marks the node; a second loss cuts it and continues up
                // the parent chain.
                if (!node.m_marked)
                {
                    node.m_marked = true;
                }
                else
                {
                    Cut(node, parent);
                    CascadingCut(parent);
                }
            }
        }
    }
}
