using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;
using System.Drawing;

namespace NorleNo.Common.GdeGfxlib {
	/// <summary>
	/// Spatial index of items keyed by MaxHitTestBounds. Only leaves hold items; an item whose
	/// bounds cross quadrant borders is stored in every leaf it overlaps, so one item can appear
	/// several times.
	/// </summary>
	[CyTypeMapper()]
	[Guid("83C3456E-82B4-4b9a-82E3-C839ABD536F3")]
	[CySerializable (Version =1)]
	public class CyQuadTree<T> where T : class, ICyBoundable, IComparable {
		#region Constructor

		protected CyQuadTree(CyArchiver ar) {
			ZalroVio.SuppressUnused (ar);
		}

		public CyQuadTree(int splitThreshold, ICyValidator validator) : this(splitThreshold, RectangleF.Empty, validator) { }

		public CyQuadTree(int splitThreshold, RectangleF bounds, ICyValidator validator) :
			this(splitThreshold, bounds, validator, true) { }

		public CyQuadTree(int splitThreshold, RectangleF bounds, ICyValidator validator, bool splitable) {
			// Split is undone when every child would still hold at least 80% of the threshold,
			// e.g. threshold 10 gives 8.0.
			m_goodSplitThreshold = 0.8f * splitThreshold;
			m_root = new CyQuadNode<T>(bounds);
			m_splitThreshold = splitThreshold;
			m_validator = validator;
			m_splitable = splitable;
		}
		#endregion

		#region Events
		[CyNonSerializable]
		private readonly Object m_lock = new Object();

		[CyNonSerializable]
		private event EventHandler m_boundsChanged;

		public event EventHandler BoundsChanged {
			add {
				lock (m_lock) {
					m_boundsChanged += value;
				}
			}
			remove {
				lock (m_lock) {
					m_boundsChanged -= value;
				}
			}
		}
		#endregion

		#region Properties
		public RectangleF Bounds {
			get {
				return m_root.Bounds;
			}
		}

		public bool Splitable {
			get {
				return m_splitable;
			}
		}

		public int SplitThreshold {
			get {
				return m_splitThreshold;
			}

			set {
				m_splitThreshold = value;
				m_goodSplitThreshold = 0.8f * m_splitThreshold;
			}
		}

		public int Rebuild_count {
			get {
				return m_rebuild_count;
			}

			set {
				m_rebuild_count = value;
			}
		}

		public CyQuadNode<T> pvt_Root {
			get {
				return m_root;
			}
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Top and Left are inclusive, Bottom and Right exclusive, so an item touching the right or
		/// bottom edge is not contained and forces the tree to expand.
		/// </summary>
		internal static bool BoundsFullyContained(RectangleF bounds, RectangleF rect) {
			return bounds.Top <= rect.Top && bounds.Bottom > rect.Bottom && bounds.Left <= rect.Left &&
				bounds.Right > rect.Right;
		}

		internal static bool BoundsIntersetWith(RectangleF bounds, RectangleF rect) {
            // Inclusive Top and Left border, exclusive Bottom and Right border (taken from RectangleF::Intersets function).
            return bounds.Left <= rect.Right && bounds.Right > rect.Left &&
                bounds.Top <= rect.Bottom && bounds.Bottom > rect.Top;
        }

        /// <summary>
        /// Tests only the two sides facing the quadrant's inner corner; the outer sides are assumed
        /// to hold already because the item lies within the parent.
        /// </summary>
        private static bool QuadrantContains(CyQuadNode<T> quadrent, RectangleF rect) {
			var b = quadrent.Bounds;
			switch (quadrent.Quadrant) {
				case CyQuadrant.NE:
					return b.Bottom > rect.Top && b.Left <= rect.Right;

				case CyQuadrant.NW:
					return b.Bottom > rect.Top && b.Right > rect.Left;

				case CyQuadrant.SW:
					return b.Top <= rect.Bottom && b.Right > rect.Left;

				case CyQuadrant.SE:
					return b.Top <= rect.Bottom && b.Left <= rect.Right;

				default:
					return false;
			}
        }
        #endregion

        #region Methods

        protected bool Validate() {
			return m_validator == null || m_validator.Validate();
		}

		/// <summary>
		/// An empty tree takes the item's bounds (joined with MinBounds if set) as its bounds. A
		/// tree with bounds instead doubles in size until the item fits.
		/// </summary>
		protected void ExpandBoundsBuildNewRoot(T item) {
			var oldBounds = m_root.Bounds;

			// Doubling an empty rectangle would stay empty, so the first bounds come straight from
			// the item.
			if (oldBounds.IsEmpty) {
				RectangleF newBounds;
				if (m_root.MinBounds.IsEmpty) {
					newBounds = item.MaxHitTestBounds;
				} else {
					newBounds = RectangleF.Union(item.MaxHitTestBounds, m_root.MinBounds);
				}
				newBounds = CyGfxMethods.RoundRectSides(newBounds);
				m_root.pvt_SetBounds(newBounds);
				return;
			}

			// the external limits of the item to add in contrast to the current boundaries of
			// the tree.
			var directions = pvt_GetExpandDirections(item);

			pvt_ExpandUntilItemIncluded(directions, item);
		}

		/// <summary>
		/// Recurses once per doubling; each pass doubles width and height, so the depth grows with
		/// the log of how far the item lies outside.
		/// </summary>
		internal void pvt_ExpandUntilItemIncluded(List<CyQuadrant> expandDirections, T item) {
			pvt_ExpandTreeBoundsOnce(expandDirections);
			if (!BoundsFullyContained(m_root.Bounds, item.MaxHitTestBounds)) {
				pvt_ExpandUntilItemIncluded(expandDirections, item);
			}
		}

		/// <summary>
		/// Tree gets expanded once in each of the given directions.
		/// The tree root will be replaced by the new root which contains the expanded tree.
		/// </summary>
		internal void pvt_ExpandTreeBoundsOnce(List<CyQuadrant> expandDirections) {
			var bounds = m_root.Bounds;

			foreach (CyQuadrant quad in expandDirections) {
				bounds = pvt_CalculateBoundsByDirection(bounds, quad);

				// Each step wraps the old root in a root of twice the size, placing the old root
				// in the quadrant opposite the growth direction.
				var newRootNode = pvt_BuildNewNode(bounds, 0);
				var quadOppos = GetOppositeQuadrant(quad);
				// A leaf root is moved in whole as a child and its depths pushed one level down.
				// For an inner root only its children are grafted onto the new child node.
				if (m_root.IsLeaf) {
					newRootNode.Children[(int)quadOppos] = m_root;
					newRootNode.Children[(int)quadOppos].Quadrant = quadOppos;
					m_root.IncrementDepths();
				} else {
					newRootNode.Children[(int)quadOppos].Children = m_root.Children;
					newRootNode.Children[(int)quadOppos].ItemCount = m_root.ItemCount;
					newRootNode.Children[(int)quadOppos].IncrementDepths();
				}
				// The new root reports the same item count, since expansion adds no items.
				newRootNode.ItemCount = m_root.ItemCount;

				m_root = newRootNode;
			}
		}

		internal CyQuadNode<T> pvt_BuildNewNode(RectangleF expandedBounds, int depth) {
			var newNode = new CyQuadNode<T>();
			newNode.pvt_SetBounds(expandedBounds);
			newNode.Children[0] = new CyQuadNode<T>(newNode, CyQuadrant.NE, depth);
			newNode.Children[1] = new CyQuadNode<T>(newNode, CyQuadrant.NW, depth);
			newNode.Children[2] = new CyQuadNode<T>(newNode, CyQuadrant.SW, depth);
			newNode.Children[3] = new CyQuadNode<T>(newNode, CyQuadrant.SE, depth);
			return newNode;
		}

		internal CyQuadrant GetOppositeQuadrant(CyQuadrant quadrant) {
			switch (quadrant) {
				case CyQuadrant.NE:
					return CyQuadrant.SW;

				case CyQuadrant.NW:
					return CyQuadrant.SE;

				case CyQuadrant.SW:
					return CyQuadrant.NE;

				case CyQuadrant.SE:
					return CyQuadrant.NW;

				default:
					return CyQuadrant.ROOT;
			}
		}

		/// Defining which quadrant need to be expanded.
		/// if the item to add was positioned near the left border, a new tree root will 
		/// beeing created in the opposite direction
		/// - extending to the west 
		internal List<CyQuadrant> pvt_GetExpandDirections(T item) {
			List<CyQuadrant> expandDirections = new List<CyQuadrant>();

			RectangleF bounds = m_root.Bounds;

			bool top = false, bottom = false, left = false, right = false;

			// Bottom and Right use >= to match the exclusive bottom and right edges in
			// BoundsFullyContained.
			if (item.MaxHitTestBounds.Top < bounds.Top) {
				top = true;
			}
			if (item.MaxHitTestBounds.Bottom >= bounds.Bottom) {
				bottom = true;
			}

			if (item.MaxHitTestBounds.Left < bounds.Left) {
				left = true;
			}
			if (item.MaxHitTestBounds.Right >= bounds.Right) {
				right = true;
			}
			// Each direction doubles the tree toward that side. Two directions are used when the
			// item sticks out on opposite sides, so both sides grow.
			if (top && bottom && right && left) {
				expandDirections.Add(CyQuadrant.NE);
				expandDirections.Add(CyQuadrant.SW);
			} else 
			 if (bottom && left && right) {
				// extends south west to east
				expandDirections.Add(CyQuadrant.SE);
				expandDirections.Add(CyQuadrant.SW);
			}
			 else if (top && bottom && left) {
				 expandDirections.Add(CyQuadrant.NW);
				 expandDirections.Add(CyQuadrant.SW);
			}
			 
			 else if (right && left && top) {
				// extends north part (west to east)
				expandDirections.Add(CyQuadrant.NE);
				expandDirections.Add(CyQuadrant.NW);
			}
			else if (top && bottom && right) {
				// extends north east to south east
				expandDirections.Add(CyQuadrant.NE);
				expandDirections.Add(CyQuadrant.SE);
			}
			else if (right && left) {
				// extends north part (west to east)
				expandDirections.Add(CyQuadrant.NE);
				expandDirections.Add(CyQuadrant.NW);
			}
			else if (top && bottom) {
				// extends east part (north to south)
				expandDirections.Add(CyQuadrant.NE);
				expandDirections.Add(CyQuadrant.SE);
			} else if (right && bottom) {
				// extends south east
				expandDirections.Add(CyQuadrant.SE);
			} else if (top && left) {
				// extends north west
				expandDirections.Add(CyQuadrant.NW);
			} else if (bottom && left) {
				// extends south west
				expandDirections.Add(CyQuadrant.SW);
			}  else if (top && right) {
				// extends north east
				expandDirections.Add(CyQuadrant.NE);
			} else if (top || right) {
				expandDirections.Add(CyQuadrant.NE);
			} else if (bottom || left) {
				expandDirections.Add(CyQuadrant.SW);
			}
			else {
				// ROOT leaves the bounds unchanged, and so does any direction other than the four
				// quadrants.
				expandDirections.Add(CyQuadrant.ROOT);
			}

			return expandDirections;
		}

		/// <summary>
		/// Doubles the size, anchoring the old rectangle at the corner opposite the direction.
		/// Example: old (0,0,10,10) toward NW gives (-10,-10,20,20).
		/// </summary>
		internal RectangleF pvt_CalculateBoundsByDirection(RectangleF oldBounds, CyQuadrant direction) {
			var bound = RectangleF.Empty;
			switch (direction) {
				case CyQuadrant.NW:
					bound.Location = new PointF(oldBounds.X - oldBounds.Width, oldBounds.Y - oldBounds.Height);
					break;
				case CyQuadrant.NE:
					bound.Location = new PointF(oldBounds.X, oldBounds.Y - oldBounds.Height);
					break;
				case CyQuadrant.SW:
					bound.Location = new PointF(oldBounds.X - oldBounds.Width, oldBounds.Y);
					break;
				case CyQuadrant.SE:
					bound.Location = new PointF(oldBounds.X, oldBounds.Y);
					break;
			}

			bound.Size = new SizeF(oldBounds.Width * 2, oldBounds.Height * 2);
			return bound;
		}

		public void Add(T item) {
			// Growing the bounds raises BoundsChanged before the item is inserted.
			if (!BoundsFullyContained(m_root.Bounds, item.MaxHitTestBounds)) {
				ExpandBoundsBuildNewRoot(item);
				OnBoundsChanged(EventArgs.Empty);
            }

			System.Diagnostics.Debug.Assert (BoundsFullyContained (m_root.Bounds, item.MaxHitTestBounds));
			Add (m_root, item);
		}

		/// <summary>
		/// Inner nodes pass the item to every child quadrant it overlaps, and every node on the
		/// path counts it. ItemCount therefore counts one insertion per leaf reached, not distinct
		/// items.
		/// </summary>
		protected void Add(CyQuadNode<T> node, T item) {
			if (node.IsLeaf) {
				node.Items.Add(item);

				// A node that gave up on splitting is not tried again until a removal sets
				// AttemptSplit again.
				if (m_splitable && node.Items.Count > m_splitThreshold && node.AttemptSplit) {
					Split(node);
				}
			} else {
				for (int i = 0; i < QUADRANTS; ++i) {
					if (QuadrantContains (node.Children [i], item.MaxHitTestBounds)) {
						Add (node.Children [i], item);
					}
				}
			}

			++node.ItemCount;
		}

		/// <summary>
		/// Removes item from the quad tree and checks for errors. 
		/// boundsToRemoveFrom is useful for removing an item
		/// whose bounds have changed since the item was added.  
		/// Pass item.MaxHitTestBounds if checking bounds not necessary, this
		/// will use boundsToRemoveFrom to snag tree in its tracks and only
		/// traverse the appropriate tree branches.
		/// </summary>
		public bool RemoveItem(T item) {
			return RemoveItem(item, item.MaxHitTestBounds);
		}

		/// <summary>
		/// boundsToRemoveFrom picks which branches are searched, so passing the item's old bounds
		/// finds an item that has moved since it was added.
		/// </summary>
		public bool RemoveItem(T item, RectangleF boundsToRemoveFrom) {
			return _remove(m_root, item, boundsToRemoveFrom);
		}

		protected RectangleF CalcTreeBounds(CyQuadNode<T> node) {
			if (node.IsLeaf) {
				var bounds = RectangleF.Empty;
				for (int i = 0; i < node.Items.Count; i++) {
					if (bounds.IsEmpty) {
						var item = node.Items[i];
						bounds = item.MaxHitTestBounds;
					}
					else {
						var item = node.Items[i];
						bounds = RectangleF.Union(bounds, item.MaxHitTestBounds);
					}
				}
				return bounds;
			}

			var result = RectangleF.Empty;
			for (int quad = 0; quad < QUADRANTS; ++quad) {
				if (result.IsEmpty) {
					result = CalcTreeBounds(node.Children[quad]);
				} else {
					result = RectangleF.Union (result, CalcTreeBounds(node.Children [quad]));
				}
			}
			return result;
		}

		public delegate T Find(IList<T> items, PointF pt);

		public T GetItemAt(PointF pt, Find find) {
			if (m_root.Bounds.Contains (pt))
				return GetItemAt (m_root, pt, find);
			return null;
		}

		public void CheckAllItemsPlacedCorrectly() {
			var items = new CyVector<T>();
			GetItemsBelow(m_root, ref items);
			foreach (var item in items) {
			}
		}

		protected void ClearAtAndBelow(CyQuadNode<T> node) {
			node.ItemCount = 0;
			node.Items.Clear();
			for (int i = 0; i < QUADRANTS; ++i)
				node.Children[i] = null;
		}

		public void Clear() {
			ClearAtAndBelow(m_root);		//only clears one level down but all nodes collapse on graph construction
		}

		public bool Contains(T item) {
			return Contains(m_root, item);
		}

		protected bool Contains(CyQuadNode<T> node, T item) {
			if (node.IsLeaf) {
				for (int i = 0; i < node.Items.Count; ++i) {
					if (Object.ReferenceEquals(node.Items[i], item)) {
						return true;
					}
				}
				return false;
			} else {
				for (int quad = 0; quad < QUADRANTS; ++quad) {
					var child = node.Children[quad];
					// Searches only the first child whose bounds meet the item, so a copy stored
					// in another quadrant is not found here.
					if (BoundsIntersetWith(child.Bounds, item.MaxHitTestBounds)) {
						return Contains(child, item);
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Checks whether item resides at node level, returns true if item is contained in tree at least once
		/// </summary>
		protected bool CheckAll_Contains(CyQuadNode<T> node, T item) {
			if (node.IsLeaf) {
				for (int i = 0; i < node.Items.Count; ++i) {
					if (Object.ReferenceEquals(node.Items[i], item)) {
						return true;
					}
				}
				return false;
			} else {
				bool contains = false;
				for (int i = 0; i < QUADRANTS; ++i) {
					contains |= CheckAll_Contains(node.Children[i], item);
				}
				return contains;
			}
		}

		public bool ProperlyPlacedInTree(T item) {
			return ProperlyPlacedInTree(m_root, item);
		}

		protected bool ProperlyPlacedInTree(CyQuadNode<T> node, T item) {
			if (node.IsLeaf) {
				bool intersects = BoundsIntersetWith(node.Bounds, item.MaxHitTestBounds);
				bool contains = Contains (node, item);

				// A leaf is correct when it holds the item exactly where the item overlaps it.
				var ret = (intersects && contains) || (!intersects && !contains);
				return ret;
			} else {
				var ret = true;
				for (int i = 0; i < QUADRANTS; i++) {
					ret &= ProperlyPlacedInTree(node.Children[i], item);
				}
				return ret;
			}
		}

		public bool IsValidStructure(object domain) {
			var ret = m_root.Quadrant == CyQuadrant.ROOT;
			return ret && IsValidStructure(m_root, domain);
		}

		protected bool IsValidStructure(CyQuadNode<T> node, object domain) {
			bool ret = true;
			if (node.IsLeaf) {
				for (int i = 0; i < QUADRANTS; ++i) {
					ret = ret && node.Children[i] == null;
				}

				for (int i = 0; i < node.Items.Count; ++i) {
					var item = node.Items[i];
					var itemRect = item.MaxHitTestBounds;
					ret = ret && m_root.Bounds.Contains(itemRect);
					ret = ret && item.Domain == domain;
				}
			} else {
				// every inner node must not hold any own items
				ret = ret && node.Items.Count == 0;
				for (int i = 0; i < QUADRANTS; ++i) {
					var child = node.Children[i];
					ret = ret && (int)child.Quadrant == i;
					ret = ret && child.Bounds == child.pvt_CalculateBoundsFromParent(node.Bounds);
					ret = ret && IsValidStructure(child, domain);
				}
			}
			return ret;
		}

		/// <summary>
		/// Find picks one item from a leaf list, then picks again among the winners of the children
		/// that contain the point.
		/// </summary>
		protected T GetItemAt(CyQuadNode<T> node, PointF pt, Find find) {
			if (node.IsLeaf) {
				if (node.Items.Count > 0) {
					return find(node.Items, pt);
				}
				return null;
			}

			var list = new CyVector<T>();
			for (int i = 0; i < QUADRANTS; ++i) {
				if (node.Children[i].Bounds.Contains (pt)) {
					var item = GetItemAt(node.Children[i], pt, find);
					if (item != null) {
						list.Add(item);
					}
				}
			}

			if (list.Count > 0) {
				return find(list, pt);
			}

			return null;
		}
		#endregion

		#region Serialization/Deserialization

		protected void GetItemsBelow(CyQuadNode<T> node, ref CyVector<T> items) {
			if (node.IsLeaf) {
				items.AddRange(node.Items);
			} else {
				for (int i = 0; i < QUADRANTS; ++i) {
					GetItemsBelow(node.Children[i], ref items);
				}
			}
		}


		/// <summary>
		/// A leaf recounts ItemCount from its list. A successful removal lets the leaf try
		/// splitting again.
		/// </summary>
		protected bool _remove(CyQuadNode<T> node, T item, RectangleF boundsToRemoveFrom) {
			if (node.IsLeaf) {
				var ret = node.Items.Remove(item);
				node.ItemCount = node.Items.Count;
				if (ret) {
					node.AttemptSplit = true;
				}
				return ret;
			}

			// Inner counts drop by one per removal no matter how many leaves held the item.
			--node.ItemCount; // temporarily decrement everywhere.  Increment where necessary upon false return

			bool anyIntersection = false;
			for (int i = 0; i < QUADRANTS && !node.IsLeaf; ++i) {
				if (BoundsIntersetWith (node.Children [i].Bounds, boundsToRemoveFrom)) {
					anyIntersection |= _remove (node.Children [i], item, boundsToRemoveFrom);
				}
			}

			if (!anyIntersection) {
				++node.ItemCount;	// remove never took place deep in the tree, since our ItemCount was wrong this is a side effect
			}
			return anyIntersection;
		}

		protected void Split(CyQuadNode<T> node) {
			// if node depth is too deep don't split
			if (node.Depth >= MAX_SPLIT_DEPTH) {
				node.AttemptSplit = false;		//want to try to split again after tree is modified
				return;
			}

			node.Children[0] = new CyQuadNode<T>(node, CyQuadrant.NE, node.Depth + 1);
			node.Children[1] = new CyQuadNode<T>(node, CyQuadrant.NW, node.Depth + 1);
			node.Children[2] = new CyQuadNode<T>(node, CyQuadrant.SW, node.Depth + 1);
			node.Children[3] = new CyQuadNode<T>(node, CyQuadrant.SE, node.Depth + 1);

			// Duplicate item may have been inserted into one or more children
		    foreach (T item in node.Items) {
				for (int i = 0; i < 4; i++) {
					CyQuadNode<T> child = node.Children[i];
					if (QuadrantContains(child, item.MaxHitTestBounds)) {
						child.Items.Add(item);
						++child.ItemCount;
					}
				}
			}

			// Check split viability by minimum threshold levels in each child
			if ((node.Children[0].Items.Count >= m_goodSplitThreshold) &&
				(node.Children[1].Items.Count >= m_goodSplitThreshold) &&
				(node.Children[2].Items.Count >= m_goodSplitThreshold) &&
				(node.Children[3].Items.Count >= m_goodSplitThreshold)) {
				// All children are over the good threshold, no need to test
				// further splits for the respective children as the tree won't
				// be modified until the items list is next changed.  Undo the split.
				for (int i = 0; i < QUADRANTS; ++i) {
					node.Children[i].Items.Clear();
					node.Children[i].ItemCount = 0;
					node.Children[i] = null;
				}
				node.AttemptSplit = false;
				return;
			} else {
				// Keep the split.  The items now reside in the children,
				// so remove them from this node and split crowded children further
				node.Items.Clear();
				// Children still over the threshold are split again right away.
				for (int i = 0; i < 4; ++i) {
					if (node.Children [i].Items.Count > m_splitThreshold) {
						Split (node.Children [i]);
					}
				}
			}
		}

		protected virtual void OnBoundsChanged(EventArgs e) {
			CyBasic.RaiseEvent(this.m_boundsChanged, this, e);
		}
		#endregion

		#region Variables
		protected float m_goodSplitThreshold;
		[CyNonSerializable()]
		private const int QUADRANTS = 4;
		[CyNonSerializable()]
		private const int MAX_SPLIT_DEPTH = 10;

		protected CyQuadNode<T> m_root;

		protected int m_splitThreshold;
		private int m_rebuild_count;
		private ICyValidator m_validator;
		private bool m_splitable;

#endregion
	}
}
