/*
 * Keeps values of type T in a red-black search tree and hands back the CyRBNode objects that hold
 * them, so a caller can keep a node and later remove or re-sort it. Lookups walk down from m_root,
 * comparing each node against a T or a K. Insertions place the node with TreeInsert and then
 * recolour and rotate. Removals splice out the node or its successor, then call RemoveInternal
 * when a black node has left the tree. Every empty link points to the one sentinel m_nil, and the
 * code treats any node with a null left link as that sentinel. Serialization flattens the nodes
 * into an array, and deserialization rebuilds a balanced tree from that array.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// Summary description for CyRBTree.
	/// </summary>
	[CyTypeMapperAttribute]
	[DebuggerDisplay("Count = {Count}")]
	[DebuggerTypeProxy(typeof(CyRBTreeDebugProxy<,>))]
	[CySerializable(Version=1)]	// notranslate
	[Guid("06A2EBAD-E297-42b6-89A7-F89C5F769631")]
	public class CyRBTree<T, K> : ICollection<CyRBNode<T, K>>, IEnumerable<CyRBNode<T, K>>, IEnumerable<T>
		where T : IComparable<K>, IComparable<T>
	{
		// Private members
		[CyNonSerializable]
		private CyRBNode<T, K> m_root;
		/// <summary>
		/// The single shared leaf for every empty link and for the root's parent. It is black and
		/// carries this tree, which pvt_GetTree reaches through the leftmost node's left link.
		/// </summary>
		[CyNonSerializable]
		private CyRBSentinel<T, K> m_nil;
		[CyNonSerializable]
		private int m_itemCount;
		[CyNonSerializable]
		private int m_bh;

		/// <summary>
		/// Holds the nodes only between the V2 serialization hooks and while the tree is rebuilt,
		/// and is null otherwise; it is the one node field not marked CyNonSerializable.
		/// </summary>
		private CyRBNode<T, K>[] m_serData;

		/// <summary>
		/// When set, Insert and Remove call AssertValid before and after each change; the
		/// constructor leaves it off and pvt_Adjust suspends it.
		/// </summary>
		private bool m_paranoia;

		// Construction

		public CyRBTree()
		{
			m_nil = new CyRBSentinel<T,K>(this, default(T));
			// The sentinel must be black so that nil children count as black in the insert and
			// remove fix-ups and in the black-height check.
			m_nil.pvt_NodeColor = CyRBNodeColor.BLACK;
			// An empty tree has the sentinel as its root, so IsValid(m_root) is false and
			// LocateFirst returns null.
			m_root = Nil();
			m_paranoia = false;
		}//End ctor 

		/// <summary>
		/// Chaining to the default constructor creates the sentinel before a deserialization fixup
		/// rebuilds the links.
		/// </summary>
		protected CyRBTree(CyArchiver ar)
			: this()
		{
			ZalroVio.SuppressUnused(ar);
		}

		// ICollection
		public int Count {
			get { return m_itemCount; }
		}

		public bool IsReadOnly { get { return false; } }

		/// <summary>
		/// A node that Insert refuses is ignored silently and the count does not change.
		/// </summary>
		public void Add(CyRBNode<T, K> item)
		{
			Insert(item);
		}

		/// <summary>
		/// Returning the new node lets the caller pass it to Remove or pvt_Adjust later without a
		/// search.
		/// </summary>
		public CyRBNode<T, K> Add(T x)
		{
			CyRBNode<T, K> node = new CyRBNode<T, K>(x);
			Insert(node);
			return node;
		}

		public void Clear()
		{
			RemoveAll();
		}

		public bool Contains(CyRBNode<T, K> item)
		{
			// Finds some node with equal data and then requires it to be this very instance, so
			// when several values are equal the search may stop at another node and give false.
			CyRBNode<T, K> nodeByData = LocateByData(m_root, item.Data);
			if (nodeByData == null || !IsValid(nodeByData) || item != nodeByData)
			{
				//By definition, we can't tell if its in the tree - you can only find a node by key, 
				// but different nodes/tree may contain equal key values
				return false;
			}		
			else
			{
				return true;
			}
		}

		public bool Contains(K key)
		{
			CyRBNode<T, K> nodeByKey = LocateByKey(key);
			return nodeByKey != null && IsValid(nodeByKey);
		}

		public void CopyTo(CyRBNode<T, K>[] array, int arrayIndex)
		{
			// Walks the node enumerator, so the array needs room for Count entries from
			// arrayIndex; a shorter array throws IndexOutOfRangeException.
			int index = arrayIndex;
			foreach (CyRBNode<T, K> v in (IEnumerable<CyRBNode<T, K>>)this)
			{
				array[index] = v;
				++index;
			}
		}

		public CyRBNode<T, K> LocateByData(CyRBNode<T, K> node, T data)
		{
            // A negative comparison means the node sorts before the data, so the search goes
            // right. Zero stops at the first equal node met on the way down, and reaching the
            // sentinel gives null.
            for (int cmp; IsValid(node); node = cmp < 0 ? node.pvt_Right : node.pvt_Left)
                if ((cmp = node.CompareTo(data)) == 0)
					break;

			if (!IsValid(node))
				return null;
			return node;
		}


		public CyRBNode<T, K> LocateByKey(CyRBNode<T, K> node, K key)
		{
            for (int cmp; IsValid(node); node = cmp < 0 ? node.pvt_Right : node.pvt_Left)
                if ((cmp = node.CompareTo(key)) == 0)
                    break;

			if (!IsValid(node))
				return null;
			return node;
		}

		public T LocateDataByKey(K key)
		{
			CyRBNode<T,K> node = LocateByKey(key);
			if (node != null)
				return node.Data;
			return default(T);
		}

		public CyRBNode<T, K> LocateByData(T data)
		{
			return LocateByData(m_root, data);
		}

		public CyRBNode<T, K> LocateByKey(K key)
		{
			return LocateByKey(m_root, key);
		}

		private CyRBNode<T, K> LocateHeadByKey(CyRBNode<T, K> node, K key)
		{
			// Returns the first node not less than key. For example, with 10, 20 and 30 and root
			// 20, key 25 goes right to 30, then left to nil, and 30 is returned. Key 35 ends at
			// 30, whose successor is the sentinel, so the result is null.
			int cmp = 1;
			CyRBNode<T, K> lastsub = null;

            for (; IsValid(node); node = cmp < 0 ? node.pvt_Right : node.pvt_Left)
            {
	            lastsub = node;
                if ((cmp = node.CompareTo(key)) == 0)
                    break;
            }

		    if (IsValid(node))
		        return node;
		    else if (lastsub == null)
		        return null;
		    else
		    {
		        // The last node visited is either the nearest larger node or the nearest smaller
		        // one; in the second case its in-order successor is the answer.
		        if (lastsub.CompareTo(key) >= 0)
		            return lastsub;
		        lastsub = pvt_GetNext(lastsub);
		        if (IsValid(lastsub) && lastsub.CompareTo(key) >= 0)
		            return lastsub;
		    }

		    return null;
		}

		/// <summary>
		/// The same lower-bound search as the key version, but it compares against a T.
		/// </summary>
		private CyRBNode<T, K> LocateHeadByData(CyRBNode<T, K> node, T data)
		{
			int cmp = 1;
			CyRBNode<T, K> lastsub = null;

            for (; IsValid(node); node = cmp < 0 ? node.pvt_Right : node.pvt_Left)
            {
	            lastsub = node;
                if ((cmp = node.CompareTo(data)) == 0)
                    break;
            }

		    if (IsValid(node))
		        return node;
		    else if (lastsub == null)
		        return null;
		    else
		    {
		        if (lastsub.CompareTo(data) >= 0)
		            return lastsub;
		        lastsub = pvt_GetNext(lastsub);
		        if (IsValid(lastsub) && lastsub.CompareTo(data) >= 0)
		            return lastsub;
		    }

		    return null;
		}

		public CyRBNode<T, K> LocateHeadByKey(K key)
		{
			// A null key sets no lower bound, so the smallest node comes back.
			if (key != null)
				return LocateHeadByKey(m_root, key);
			return LocateFirst();
		}

		public CyRBNode<T, K> LocateHeadByData(T data)
		{
			if (data != null)
				return LocateHeadByData(m_root, data);
			return LocateFirst();
		}

		public CyRBNode<T, K> LocateFirst()
		{
		    if (!IsValid(m_root))
				return null;
			return GetMin(m_root);
		}

		// Remove a node;
		public bool Remove(CyRBNode<T, K> item)
		{
			bool ret = false;
			if (item != null && IsValid(item))
			{
				if (Paranoia)
					AssertValid();
				--m_itemCount;
			    // A node with at most one real child is spliced out itself. Otherwise its
			    // successor, which has no left child, is spliced out and then moved into the
			    // removed node's place, so nodes held by callers keep their own data.
			    CyRBNode<T, K> actual = pvt_IsNull(item.pvt_Left) || pvt_IsNull(item.pvt_Right) ? item : pvt_GetNext(item);
			    // x is the spliced node's only child or the sentinel, and its parent link is set
			    // below so the fix-up can climb from it.
			    CyRBNode<T, K> x = IsValid(actual.pvt_Left) ? actual.pvt_Left : actual.pvt_Right;
			    CyRBNode<T, K> y = actual.pvt_Parent;

				if (pvt_IsNull(y))
				{
					m_root = x;
				}
				else if (actual == y.pvt_Left)
				{
					y.pvt_Left = x;
				}
				else
				{
					y.pvt_Right = x;
				}

				// The colour that leaves the tree is that of the spliced node; losing a black one
				// shortens some paths' black height and needs RemoveInternal.
				CyRBNodeColor color = actual.pvt_NodeColor;
				if (actual != item)
				{
					// The successor takes over the removed node's colour and all three links, so
					// the shape and colours around that position stay as they were.
					actual.pvt_NodeColor = item.pvt_NodeColor;
					actual.pvt_Parent	= item.pvt_Parent;
					actual.pvt_Left	= item.pvt_Left;
					actual.pvt_Right	= item.pvt_Right;

					CyRBNode<T, K> ip = item.pvt_Parent;		
					if (pvt_IsNull(ip))
					{
						m_root = actual;
					}
					else if (item == ip.pvt_Left)
					{
						ip.pvt_Left = actual;
		 			}
					else
					{
						ip.pvt_Right = actual;
					}

					actual.pvt_Left.pvt_Parent = actual;
					actual.pvt_Right.pvt_Parent = actual;

					// damn...wish it didn't have to be like this
					if (y == item)
						y = actual;
				}

				// When the successor was the removed node's right child, y has already been
				// replaced by the successor. Even a sentinel x gets this parent so RemoveInternal
				// has a path upward.
				x.pvt_Parent = y;
				if(color == CyRBNodeColor.BLACK)
					RemoveInternal(x);

				if (Paranoia)
					AssertValid();

				item.pvt_Disowned();
				ret = true;
			}
			return ret;
		}

		public bool RemoveByData(T data)
		{
			// A failed search gives null, and Remove turns that into false.
			CyRBNode<T,K> node = LocateByData(data);
			return Remove(node);
		}

		public bool RemoveByKey(K key)
		{
			CyRBNode<T,K> node = LocateByKey(key);
			return Remove(node);
		}

		// Insert a node 
		private void Insert(CyRBNode<T, K> node)
		{
			// A node that is null, already has a parent, or is this tree's sentinel is refused, so
			// a node that is in the tree cannot be added again.
			if (node == null || node.pvt_Parent != null || !IsNotOurNil(node))
				return;

			if (Paranoia)
				AssertValid();

			CyRBNode<T, K> nodex = null;
			++m_itemCount;
			/* insert node into tree starting at root */
			TreeInsert(node);

			/* color node red */
			node.pvt_NodeColor = CyRBNodeColor.RED;

			/* Follow the rules to maintain the Red/Black property */
			while ((node != m_root) && (node.pvt_Parent.pvt_IsRed()))
			{
				// A red parent is never the root, so the grandparent exists. A red uncle means
				// recolouring and moving up two levels; otherwise at most two rotations finish the
				// loop.
				if (node.pvt_Parent == node.pvt_Parent.pvt_Parent.pvt_Left)
				{
					nodex = node.pvt_Parent.pvt_Parent.pvt_Right;
					if (nodex.pvt_IsRed())
					{
						node.pvt_Parent.pvt_NodeColor = CyRBNodeColor.BLACK;
						nodex.pvt_NodeColor = CyRBNodeColor.BLACK;
						node.pvt_Parent.pvt_Parent.pvt_NodeColor = CyRBNodeColor.RED;
						node = node.pvt_Parent.pvt_Parent;
					}
					else
					{
						// An inner grandchild is first rotated to the outside, so a single
						// rotation at the grandparent then balances both sides.
						if (node == node.pvt_Parent.pvt_Right)
						{
							node = node.pvt_Parent;
							LeftRotate(node);
						}

						node.pvt_Parent.pvt_NodeColor = CyRBNodeColor.BLACK;
						node.pvt_Parent.pvt_Parent.pvt_NodeColor = CyRBNodeColor.RED;
						RightRotate(node.pvt_Parent.pvt_Parent);
					}
				}
				else
				{
					// The mirror of the branch above, with left and right swapped.
					nodex = node.pvt_Parent.pvt_Parent.pvt_Left;
					if (nodex.pvt_IsRed())
					{
						node.pvt_Parent.pvt_NodeColor = CyRBNodeColor.BLACK;
						nodex.pvt_NodeColor = CyRBNodeColor.BLACK;
						node.pvt_Parent.pvt_Parent.pvt_NodeColor = CyRBNodeColor.RED;
						node = node.pvt_Parent.pvt_Parent;
					}
					else
					{
						if (node == node.pvt_Parent.pvt_Left)
						{
							node = node.pvt_Parent;
							RightRotate(node);
						}

						node.pvt_Parent.pvt_NodeColor = CyRBNodeColor.BLACK;
						node.pvt_Parent.pvt_Parent.pvt_NodeColor = CyRBNodeColor.RED;
						LeftRotate(node.pvt_Parent.pvt_Parent);
					}
				}
			}

			/* Set the root to black */
			m_root.pvt_NodeColor = CyRBNodeColor.BLACK;
			if (Paranoia)
				AssertValid();
		}

		private void TreeInsert(CyRBNode<T, K> node)
		{
			CyRBNode<T, K> x, y;	// notranslate 
			y = Nil();
			x = m_root;

			while (IsValid(x))
			{
				// Equal values go right, so a duplicate is placed after every existing equal value
				// in in-order sequence.
				int cmp = node.CompareTo(x);
				y = x;
				if (cmp < 0)
				{
					x = x.pvt_Left;
				}
				else
				{
					x = x.pvt_Right;
				}
			}
			node.pvt_Parent = y;

			if (pvt_IsNull(y))
			{
				m_root = node;
			}
			else
			{
				if (node.CompareTo(y) < 0)
				{
					y.pvt_Left = node;
				}
				else
				{
					y.pvt_Right = node;
				}
			}
			// New nodes always start as leaves with both links on the sentinel, which makes
			// IsValid true for them.
			node.pvt_Left = node.pvt_Right = Nil();
		}

		/// <summary>
		/// x carries an extra black. Each pass either pushes it up one level by turning the sibling
		/// red, or ends with rotations and sets x to the root to leave the loop. A red x, or the
		/// root, is then just made black.
		/// </summary>
		private void RemoveInternal(CyRBNode<T, K> x)
		{
			while (x != m_root && x.pvt_IsBlack())
			{
			    CyRBNode<T, K> node;
			    if (x == x.pvt_Parent.pvt_Left)
				{
					node = x.pvt_Parent.pvt_Right;
					// A red sibling is rotated above the parent, which gives x a black sibling and
					// leads to the cases below.
					if (node.pvt_IsRed())
					{
						node.pvt_NodeColor = CyRBNodeColor.BLACK;
						x.pvt_Parent.pvt_NodeColor = CyRBNodeColor.RED;
						LeftRotate(x.pvt_Parent);
						node = x.pvt_Parent.pvt_Right;
					}

					if (node.pvt_Left.pvt_IsBlack() && node.pvt_Right.pvt_IsBlack())
					{
						node.pvt_NodeColor = CyRBNodeColor.RED;
						x = x.pvt_Parent;
					}
					else
					{
						// The final rotation needs the sibling's far child to be red; if only the
						// near child is red, it is rotated outward first.
						if (node.pvt_Right.pvt_IsBlack())
						{
							node.pvt_Left.pvt_NodeColor = CyRBNodeColor.BLACK;
							node.pvt_NodeColor = CyRBNodeColor.RED;
							RightRotate(node);
							node = x.pvt_Parent.pvt_Right;
						}

						node.pvt_NodeColor = x.pvt_Parent.pvt_NodeColor;
						x.pvt_Parent.pvt_NodeColor = CyRBNodeColor.BLACK;
						node.pvt_Right.pvt_NodeColor = CyRBNodeColor.BLACK;
						LeftRotate(x.pvt_Parent);
						x = m_root; // break out of the loop
					}
				}
				else
				{
					// The mirror of the branch above, for x as a right child.
					node = x.pvt_Parent.pvt_Left;
					if (node.pvt_IsRed())
					{
						node.pvt_NodeColor = CyRBNodeColor.BLACK;
						x.pvt_Parent.pvt_NodeColor = CyRBNodeColor.RED;
						RightRotate(x.pvt_Parent);
						node = x.pvt_Parent.pvt_Left;
					}

					if (node.pvt_Right.pvt_IsBlack() && node.pvt_Left.pvt_IsBlack())
					{
						node.pvt_NodeColor = CyRBNodeColor.RED;
						x = x.pvt_Parent;
					}
					else
					{
						if (node.pvt_Left.pvt_IsBlack())
						{
							node.pvt_Right.pvt_NodeColor = CyRBNodeColor.BLACK;
							node.pvt_NodeColor = CyRBNodeColor.RED;
							LeftRotate(node);
							node = x.pvt_Parent.pvt_Left;
						}

						node.pvt_NodeColor = x.pvt_Parent.pvt_NodeColor;
						x.pvt_Parent.pvt_NodeColor = CyRBNodeColor.BLACK;
						node.pvt_Left.pvt_NodeColor = CyRBNodeColor.BLACK;
						RightRotate(x.pvt_Parent);
						x = m_root; //break out of the loop
					}
				}
			}

			x.pvt_NodeColor = CyRBNodeColor.BLACK;
		}

		public void RemoveAll()
		{
			// A post-order walk disowns each node, and its recursion depth equals the tree height.
			RemoveAll(m_root);
			m_root = Nil();
			m_itemCount = 0;
		}

		private void RemoveAll(CyRBNode<T, K> x)
		{
			if (IsValid(x))
			{
				RemoveAll(x.pvt_Left);
				RemoveAll(x.pvt_Right);
				x.pvt_Disowned();
			}
		}

		public void pvt_Adjust(CyRBNode<T, K> node)
		{
			// Re-sorts a node whose ordering value changed by removing and inserting it again. The
			// Paranoia checks inside both calls are switched off meanwhile and then restored.
			bool stashParanoia = Paranoia;
			Paranoia = false;
			Remove(node);
			Insert(node);
			Paranoia = stashParanoia;
		}

		internal static CyRBTree<T, K> pvt_GetTree(CyRBNode<T, K> node)
		{
			// The leftmost node under any tree node has the sentinel as its left link, and the
			// sentinel knows its tree.
			return ((CyRBSentinel<T, K>)GetMin(node).pvt_Left).Tree;
		}

		/// <summary>
		/// With a right subtree, the successor is that subtree's minimum; otherwise the walk climbs
		/// while it comes from a right child. For the largest node the climb ends on the sentinel
		/// above the root, which is returned; null comes back only for an invalid x.
		/// </summary>
		internal static CyRBNode<T, K> pvt_GetNext(CyRBNode<T, K> x)
		{
			CyRBNode<T, K> node = null;

			if (IsValid(x))
			{
				if (IsValid(x.pvt_Right))
					return GetMin(x.pvt_Right);

				node = x.pvt_Parent;
				for (; IsValid(node) && x == node.pvt_Right; x = node, node = node.pvt_Parent)
				{
				}
			}

			return node;
		}

		private static CyRBNode<T, K> GetMin(CyRBNode<T, K> x)
		{
		    if (IsValid(x))
		        for (; IsValid(x.pvt_Left); x = x.pvt_Left) {}
			return x;
		}

		private static CyRBNode<T, K> GetMax(CyRBNode<T, K> x)
		{
		    if (IsValid(x))
		        for (; IsValid(x.pvt_Right); x = x.pvt_Right) {}
			return x;
		}

		internal static bool pvt_IsNull(CyRBNode<T, K> node)
		{
			return node.pvt_Left == null;
		}

		private static bool IsValid(CyRBNode<T, K> node)
		{
			return node.pvt_Left != null;
		}

		private CyRBNode<T, K> Nil()
		{
			return m_nil;
		}

		private bool IsNotOurNil(CyRBNode<T, K> x)
		{
			return x != Nil();
		}

		/// <summary>
		/// x's right child y takes x's place, x becomes y's left child, and y's old left subtree
		/// becomes x's right. In-order sequence is unchanged, and the sentinel's parent is left
		/// alone.
		/// </summary>
		private void LeftRotate(CyRBNode<T, K> x)
		{
			CyRBNode<T, K> y = x.pvt_Right;
			/* establish x->right link */
			x.pvt_Right = y.pvt_Left;

			if (IsValid(y.pvt_Left))
				y.pvt_Left.pvt_Parent = x;

			/* establish y->parent link */
			CyRBNode<T, K> newparent = x.pvt_Parent;
			y.pvt_Parent	= newparent;
			if(pvt_IsNull(newparent))
			{
				m_root = y;
			}			
			else if (x == newparent.pvt_Left)
			{
				newparent.pvt_Left	= y;
			}
			else
			{
				newparent.pvt_Right = y;
			}
			y.pvt_Left = x;
			x.pvt_Parent = y;
		}

		/// <summary>
		/// The mirror of LeftRotate.
		/// </summary>
		private void RightRotate(CyRBNode<T, K> y)
		{
			CyRBNode<T, K> x = y.pvt_Left;

			/* establish y->left link */
			y.pvt_Left = x.pvt_Right;

			if (IsValid(y.pvt_Left))
				y.pvt_Left.pvt_Parent = y;

			/* establish x->parent link */
			CyRBNode<T, K> newparent = y.pvt_Parent;
			x.pvt_Parent	= newparent;
			if(pvt_IsNull(newparent))
			{
				m_root = x;
			}
			
			else if (y == newparent.pvt_Left)
			{
				newparent.pvt_Left	= x;
			}
			else
			{
				newparent.pvt_Right = x;
			}

			x.pvt_Right = y;
			y.pvt_Parent = x;
		}

		/// <summary>
		/// Print
		/// Small utility function to print the contents of the RedBlack
		/// tree for debugging issues.	Not particularly elegant in that
		/// it uses recursion...
		/// </summary>

		public void Print(TextWriter dst)
		{
			dst.WriteLine();
			dst.WriteLine(">>> ---CyRBTree::PrintTree starting--- <<<");

			PrintNode(m_root, dst, 0);
			dst.WriteLine("<<< ---CyRBTree::PrintTree finished--- >>>");

		}

		/// <summary>
		/// Prints in order with four spaces of indent per level, so the tree reads sideways with
		/// the root at the left margin.
		/// </summary>
		public void PrintNode(CyRBNode<T,K> node, TextWriter dst, int indent)
		{
			if (pvt_IsNull(node))
				return;

			PrintNode(node.pvt_Left, dst, indent + 4);

			for (int i = 0 ; i < indent ; i++)
				dst.Write(" ");

			node.Print(dst);
			PrintNode(node.pvt_Right, dst, indent + 4);
		}

		// Debug.Action for not having a valid tree when debug is on and paranoia is on
		[Conditional("DEBUG")]
		public void AssertValid()
		{
			// Because of the Conditional attribute, calls are dropped from builds without DEBUG,
			// so Paranoia checks run only in DEBUG builds.
			m_bh = -1;
			VerifyNode(m_root, 0, default(T));
		}

		/// <summary>
		/// Returns the largest data in the subtree, or the incoming prior if the subtree is empty,
		/// so the caller can check that in-order values never decrease. bh counts the black nodes
		/// on the path.
		/// </summary>
		private T VerifyNode(CyRBNode<T,K> x, int bh, T prior)
		{
			Trace.Assert(x != null);
			if (pvt_IsNull(x))
			{
				Trace.Assert(x == Nil());
				Trace.Assert(x.pvt_IsBlack());
				VerifyHeight(bh);
				return prior;
			}
			Trace.Assert(pvt_GetTree(x) == this);

			CyRBNode<T,K> nodeLeft = x.pvt_Left;
			if (!pvt_IsNull(nodeLeft))
				Debug.Assert(nodeLeft.pvt_Parent != null);
	
			CyRBNode<T,K> nodeRight = x.pvt_Right;
			Trace.Assert(pvt_IsNull(nodeRight) || nodeRight.pvt_Parent == x);

		    if (!x.pvt_IsRed())
				bh++;

			prior = VerifyNode(x.pvt_Left, bh, prior);
			// prior starts as default(T), so for reference types the first check is skipped while
			// prior is null.
			if (prior != null)
				Trace.Assert(prior.CompareTo(x.Data) < 0 || prior.CompareTo(x.Data) == 0);

			prior = VerifyNode(x.pvt_Right, bh, x.Data);
			return prior;
		}

		private void VerifyHeight(int bh)
		{
			if (m_bh == -1)
			{
				m_bh = bh;
				return;
			}
			Debug.Assert(m_bh == bh);
		}

		// yucky distancing technique for C#
		private bool Paranoia
		{
			get { return m_paranoia; }
			set { m_paranoia = value; }
		}

		#region serialization support
		[CyOnBeforeSerialization]
		private void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd)
		{
			// The V1 format stores the nodes as a custom field, and DeserializationFixUp reads
			// that field back.
			CyRBNode<T, K>[] arr = CpyToArray();
			id.SetCustomField(cd, "array", arr);	// notranslate
		}

		[CyOnBeforeSerializationV2]
		private void BeforeSerializeV2(CyArchiver ar)
		{
			ZalroVio.SuppressUnused(ar);
			m_serData = CpyToArray();

		}

		[CyOnAfterSerializationV2]
		private void AfterSerializeV2(CyArchiver ar)
		{
			ZalroVio.SuppressUnused(ar);
			m_serData = null;
		}

		private CyRBNode<T, K>[] CpyToArray()
		{
			CyRBNode<T, K>[] arr = new CyRBNode<T, K>[Count];
			CopyTo(arr, 0);
			return arr;
		}

		[CyOnDeserializationFixup]
		private void DeserializationFixUp(CyInstanceDesc id, CyClassDesc cd)
		{ // create the tree:
			CyRBNode<T, K>[] arr = (CyRBNode<T, K>[])id.GetCustomField(cd, "array");	// notranslate
			m_serData = arr;
			// An empty array gives end -1, so the root becomes the sentinel and the count becomes
			// zero.
			m_root = ReconstuctTree(0, m_serData.Length - 1, 0);
			m_itemCount = m_serData.Length;
			m_serData = null;
		}

		[CyOnDeserializationFixupV2]
		private void DeserializationFixUpV2(CyInstanceDesc id, CyClassDesc cd)
		{ // create the tree:
			ZalroVio.SuppressUnused(id);
			ZalroVio.SuppressUnused(cd);
			// Relies on m_serData having been restored from the archive before this hook runs.
			m_root = ReconstuctTree(0, m_serData.Length - 1, 0);
			m_itemCount = m_serData.Length;
			m_serData = null;
		}

		private CyRBNode<T, K> ReconstuctTree(int start, int end, int depth)
		{
			if (start > end)
				return Nil();

			// Using the middle element as each subtree root keeps the array order as the in-order
			// order and keeps the height near log2 n. For example, 7 nodes take index 3 as root,
			// then 1 and 5, then the four leaves.
			int mid = (start + end) >> 1;
			CyRBNode<T, K> node = m_serData[mid];
			// Only the nodes of the last, partly filled level are red (any lone child is one of
			// them), so every path has the same black height, e.g. for 2 items the root is black
			// and its single right child red, and for 6 items the three leaves are red.
			node.pvt_NodeColor = (m_serData.Length + 1 < (2 << depth)) ? CyRBNodeColor.RED : CyRBNodeColor.BLACK;
			// Each child is built with the sentinel as its parent and gets its real parent from
			// the caller below; the root keeps the sentinel.
			node.pvt_Parent = Nil();
			node.pvt_Left = ReconstuctTree(start, mid - 1, depth + 1);
			node.pvt_Right = ReconstuctTree(mid + 1, end, depth + 1);

			// Both links are equal only when both are the sentinel, and then no parent link needs
			// fixing.
			if (node.pvt_Left != node.pvt_Right)
			{
				if (node.pvt_Left == Nil())
				{
					node.pvt_Right.pvt_NodeColor = CyRBNodeColor.RED;
					node.pvt_Right.pvt_Parent = node;
				}
				else if (node.pvt_Right == Nil())
				{
					node.pvt_Left.pvt_NodeColor = CyRBNodeColor.RED;
					node.pvt_Left.pvt_Parent = node;
				}
				else
				{
					node.pvt_Right.pvt_Parent = node;
					node.pvt_Left.pvt_Parent = node;
				}
			}

			return node;
		}

		private void CpyFromArray(CyRBNode<T,K>[] arr)
		{
			for (int i = 0 ; i < arr.Length ; ++i)
			{
				// Each Add goes through Insert, so a node that already has a parent is skipped.
				Add(arr[i]);
			}
		}

		#endregion


		#region IEnumerable implementation
		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		/// <summary>
		/// A plain foreach yields data values; the nodes themselves come through the IEnumerable of
		/// CyRBNode interface, which is why CopyTo casts.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			return new CyRBDataItor<T,K>(this);
		}

		IEnumerator<CyRBNode<T,K>> IEnumerable<CyRBNode<T, K>>.GetEnumerator()
		{
			return new CyRBNodeItor<T,K>(this);
		}
		#endregion
	}

	// Debugger support class
	public class CyRBTreeDebugProxy<T,K> 
		where T : IComparable<K>, IComparable<T>
	{
		private CyRBTree<T, K> m_tree;

		public CyRBTreeDebugProxy(CyRBTree<T,K> tree)
		{
			m_tree = tree;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public CyRBNode<T,K>[] Items
		{
			get
			{
				// Built anew on each read, so the debugger shows a snapshot in enumeration order.
				CyRBNode<T, K>[] arr = new CyRBNode<T, K>[m_tree.Count];
				m_tree.CopyTo(arr, 0);
				return arr;
			}
		}
	};

}
