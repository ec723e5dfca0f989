/*
 * Holds a layer's shapes twice: in a sorted set that keeps their stacking order, and in a quadtree
 * used for point hit tests. AddAt and Remove update both. A moved shape goes through
 * pvt_UpdateInTree, which removes it under its old bounds and adds it again. Tree edits raise
 * ShapesChanged, and a suspension counter makes nested edits raise it only once, after the
 * outermost edit finishes. All constructors are private, so layers are built only through the
 * internal pvt_CreateInstance factories.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    public class CyLayer
    {
        #region Fields
        ///<summary>
        /// Stores all shapes of this layer sorted by Zorder
        ///</summary>
        protected CySortedSet<CyShape> m_pvt_items;
        /// <summary>
        /// Spatial index over the same shapes as m_pvt_items. Its contents are kept in step through
        /// the pvt_ tree methods.
        /// </summary>
        protected CyQuadTree<CyShape> m_tree;
        protected CyCanvas m_canvas;
        protected bool m_visible;
        protected bool m_enabled;
        int m_layerKey;
        /// <summary>
        /// Depth of tree edits in progress. Events are raised only when it is back at zero.
        /// </summary>
        int m_suspendChangedEvent;
        #endregion

        #region Properties
        internal CyQuadTree<CyShape> pvt_QuadTree
        {
            get { return m_tree; }
        }

        public CyQuadTree<CyShape> pvt_Quadtree
        {
            get { return m_tree; }
        }

        public CyCanvas Canvas
        {
            get { return m_canvas; }
        }

        public int Rebuild_count
        {
            get { return m_tree.Rebuild_count; }
        }

        public int Count
        {
            get { return m_pvt_items.Count; }
        }

        public IEnumerable<CyShape> Items
        {
            get { return m_pvt_items; }
        }

        public int ItemsCount {
            get { return m_pvt_items.Count; }
        }

        public RectangleF TreeBounds
        {
            get { return m_tree.Bounds; }
        }

        public int SplitThreshold
        {
            get { return m_tree.SplitThreshold; }
            set { m_tree.SplitThreshold = value; }
        }

        public bool Visible
        {
            get { return m_visible; }
            // Only visibility repaints the canvas. Enabled affects hit testing and triggers no
            // repaint.
            set
            {
                m_visible = value;
                m_canvas.Invalidate();
            }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// Starts at -2 and can only be changed internally.
        /// </summary>
        public int LayerKey
        {
            get { return m_layerKey; }
            internal set { m_layerKey = value; }
        }
        #endregion
        
        #region Events
        /// <summary>
        /// Backing delegate for ShapesChanged. Handlers are added and removed under m_lock.
        /// </summary>
        public event EventHandler m_shapesChanged;
        readonly object m_lock = new object();
        public event EventHandler ShapesChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_shapesChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_shapesChanged -= value;
                }
            }
        }

        #endregion

        #region Methods

        public CyShape[] ItemsToArray()
        {
            return m_pvt_items.ToArray();
        }

        public bool ItemsContainsRef(CyShape item)
        {
            return m_pvt_items.ContainsRef(item);
        }

        public int ItemsIndexOf(CyShape item)
        {
            return m_pvt_items.IndexOf(item);
        }

        /// <summary>
        /// The index is a stacking position; IsValidZorder expects shape i to have Zorder i.
        /// </summary>
        public CyShape ItemAt(int index)
        {
            return m_pvt_items[index];
        }

        /// <summary>
        /// Inserts at a stacking position, then adds the shape to the tree, which raises
        /// ShapesChanged once.
        /// </summary>
        public void AddAt(int index, CyShape item)
        {
            m_pvt_items.Insert(index, item);
            pvt_AddToTree(item);
        }

        /// <summary>
        /// Removes the shape from the tree using its MaxHitTestBounds as the old location.
        /// ShapesChanged is raised even when the shape was not in the set. The result reports only
        /// the set removal.
        /// </summary>
        public bool Remove(CyShape item)
        {
            bool b = m_pvt_items.Remove(item);
            pvt_RemoveFromTree(item, item.MaxHitTestBounds);
            return b;
        }

        #region Layer Factory Methods
        CyLayer(int splitThreshold, CyCanvas canvas, string name)
            : this(splitThreshold, canvas, canvas.Bounds, true, name)
        {
        }

        CyLayer(int splitThreshold, CyCanvas canvas, bool splitable, string name)
            : this(splitThreshold, canvas, canvas.Bounds, splitable, name)
        {
        }

        /// <summary>
        /// Rectangle.Truncate drops fractions, so bounds (0.5, 0.5, 100.9, 50.2) give a tree over
        /// (0, 0, 100, 50).
        /// </summary>
        CyLayer(int splitThreshold, CyCanvas canvas, RectangleF bounds, bool splitable, string name)
        {
            m_pvt_items = new CySortedSet<CyShape>();
            m_tree = new CyQuadTree<CyShape>(splitThreshold, Rectangle.Truncate(bounds), canvas, splitable);
            m_canvas = canvas;
            m_visible = true;
            m_enabled = true;
            m_layerKey = -2;
            m_suspendChangedEvent = 0;
            LayerName = name;
        }
        #endregion

        private void TryRaiseShapesChangedEvent()
        {
            if (m_suspendChangedEvent == 0)
                OnShapesChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Empties both collections without raising ShapesChanged.
        /// </summary>
        internal void pvt_Clear()
        {
            m_tree.Clear();
            m_pvt_items.Clear();
        }


        /// <summary>
        /// A disabled layer finds nothing, even when it is visible.
        /// </summary>
        public CyShape GetItemAt(PointF point_world, CyQuadTree<CyShape>.Find find)
        {
            if (m_enabled)
                return m_tree.GetItemAt(point_world, find);
            return null;
        }

        bool pvt_RemoveFromTree(CyShape item, RectangleF oldBounds)
        {
            m_suspendChangedEvent++;
            bool result = m_tree.RemoveItem(item, oldBounds);
            m_suspendChangedEvent--;

            TryRaiseShapesChangedEvent();
            return result;
        }

        internal void pvt_AddToTree(CyShape item)
        {
            m_suspendChangedEvent++;
            // The status reads ADDING_TO_TREE only while the tree insert runs, and OK afterwards.
            item.m_quadTreeStatus = CyQuadTreeStatus.ADDING_TO_TREE;
            m_tree.Add(item);
            item.m_quadTreeStatus = CyQuadTreeStatus.OK;
            m_suspendChangedEvent--;

            TryRaiseShapesChangedEvent();
        }

        internal void pvt_UpdateInTree(CyShape item, RectangleF oldBounds)
        {
            // Counter trace: it goes from 0 to 1 here. The nested remove and add each take it to 2
            // and back to 1, so their TryRaise calls do nothing. The final decrement returns it to
            // 0, and one event is raised. The nested add leaves the status at OK.
            m_suspendChangedEvent++;
            item.m_quadTreeStatus = CyQuadTreeStatus.MOVING_IN_TREE;
            pvt_RemoveFromTree(item, oldBounds);
            pvt_AddToTree(item);
            m_suspendChangedEvent--;

            TryRaiseShapesChangedEvent();
        }

        internal bool pvt_FoundInTree(CyShape item)
        {
            return m_tree.Contains(item);
        }

        #region CyLayerManager friend methods
        internal static CyLayer pvt_CreateInstance(int splitThreshold, CyCanvas canvas, RectangleF bounds, bool splitable, string name)
        {
            return new CyLayer(splitThreshold, canvas, bounds, splitable, name);
        }

        internal static CyLayer pvt_CreateInstance(int splitThreshold, CyCanvas canvas, RectangleF bounds, string name)
        {
            return pvt_CreateInstance(splitThreshold, canvas, bounds, true, name);
        }

        internal static CyLayer pvt_CreateInstance(int splitThreshold, CyCanvas canvas, string name)
        {
            return new CyLayer(splitThreshold, canvas, name);
        }

        internal static CyLayer pvt_CreateInstance(int splitThreshold, CyCanvas canvas, bool splitable, string name)
        {
            return new CyLayer(splitThreshold, canvas, splitable, name);
        }
        #endregion

        #endregion

        #region diagnostic aid
        /// <summary>
        /// True when every shape's Zorder equals its index; an empty layer is valid. Every item is
        /// checked, with no early exit.
        /// </summary>
        internal bool IsValidZorder()
        {
            bool valid = true;
            for (int i = 0; i < Count; i++)
            {
                if (i != ItemAt(i).Zorder)
                {
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Looks the shape up in its own layer at its Zorder and checks that the same instance is
        /// found there.
        /// </summary>
        internal static bool IsConsistentZorder(CyShape item)
        {
            return object.ReferenceEquals(item.Layer.ItemAt(item.Zorder), item);
        }

        public override string ToString()
        {
            return String.Format ("Name={0}, Count={1}, Splittable={2}", LayerName, Count, m_tree.Splitable.ToString()); 
        }

        public string LayerName{get; private set;}
        #endregion

        protected virtual void OnShapesChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_shapesChanged, this, e);
        }
    }
}
