/*
 * Shows shapes held in layers keyed by integer, mapping world coordinates to client pixels through
 * the zoom scale, the page origin, the border and the scroll position; the same arithmetic drives
 * the coordinate methods, the paint transform and the scroll size. Layers sit in a sorted
 * dictionary, so painting walks keys upward and hit testing walks them downward. Adding, removing
 * and reordering keep each shape's Zorder equal to its index in its layer. Selection events and
 * rendering can be suspended by nesting counters. Mouse and key input goes to the shape under the
 * pointer, which also drives the tool tip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// A scrolling, zooming view of shapes kept in layers. World coordinates map to client
    /// coordinates through the zoom scale and the scroll position: the page bounds plus a border
    /// make up the scrollable area. Layers are addressed by key and drawn in key order, the
    /// foreground layer last. The canvas keeps the selection, tells the shape under the mouse
    /// about mouse and key input, and shows the shapes' tool tips.
    /// </summary>
    public partial class CyCanvas : CyCustomScrollingUserControl, ICyCanvasQuery, ICyValidator
    {
        #region Types
        public delegate string CyToolTipTextDel(CyShape shape);

        /// <summary>
        /// Add puts shapes in key 1 when no layer is named; int.MaxValue sorts after every other
        /// key, so the foreground layer paints last and is hit-tested first.
        /// </summary>
        private const int DefaultLayerKey = 1;
        private const int ForegroundLayerKey = int.MaxValue;
        /// <summary>
        /// These bound ZoomScale, and in percent (1 to 10000) they are ZoomToFit's default limits.
        /// </summary>
        private const float MinZoomScale = 0.01f;
        private const float MaxZoomScale = 100.0f;
        #endregion

        #region Fields
        /// <summary>
        /// SortedDictionary yields values in ascending key order, which every paint and search loop
        /// here relies on.
        /// </summary>
        private readonly SortedDictionary<int, CyLayer> m_layers = new SortedDictionary<int, CyLayer>();
        /// <summary>
        /// Kept in selection order; Select and Deselect change this list and each shape's
        /// pvt_Selected together.
        /// </summary>
        private readonly List<CyShape> m_selected = new List<CyShape>();
        private readonly CyArtSupplies m_artSupplies = new CyArtSupplies();
        private readonly ToolTip m_toolTip = new ToolTip();
        private CyGrid m_grid = new CyGrid();
        private int m_splitThreshold = 25;
        /// <summary>
        /// Its X and Y are the world point placed at the top-left of the scroll area.
        /// </summary>
        private RectangleF m_pageBounds = new RectangleF(0.0f, 0.0f, 1000.0f, 1000.0f);
        private int m_border;
        private float m_zoomScale = 1.0f;
        private float m_gridUnit = 1.0f;
        private GraphicsUnit m_pageUnits = GraphicsUnit.Pixel;
        /// <summary>
        /// Rendering is off while this counter is above zero.
        /// </summary>
        private int m_suspendRendering;
        private bool m_suspendScrollUpdate;
        /// <summary>
        /// Nesting counter for SelectedShapesChanged; the flag below records that a change happened
        /// meanwhile.
        /// </summary>
        private int m_suspendSelectionEvent;
        private bool m_selectionChangedWhileSuspended;
        private bool m_toolTipsEnabled = true;
        /// <summary>
        /// The shape under the pointer that receives forwarded input, or null.
        /// </summary>
        private CyShape m_activeShape;
        #endregion

        #region Events
        public event EventHandler SelectedShapesChanged;
        public event EventHandler<CyShapeEventArgs> ShapeInSelectionChanged;
        public event EventHandler<CyShapeEventArgs> ShapeAdded;
        public event EventHandler<CyShapeEventArgs> ShapeRemoved;
        public event EventHandler ZoomScaleChanged;
        #endregion

        #region Construction
        public CyCanvas()
        {
            BackColor = Color.White;
            // The foreground layer is made at once so it exists before any shape is added.
            GetLayer(ForegroundLayerKey);
            UpdateScrollSize();
        }

        /// <summary>
        /// A canvas without page (previews) whose layers split their quad trees at the given
        /// number of shapes.
        /// </summary>
        public CyCanvas(int splitThreshold)
        {
            BackColor = Color.White;
            m_splitThreshold = splitThreshold;
            GetLayer(ForegroundLayerKey);
            UpdateScrollSize();
        }

        public CyCanvas(int splitThreshold, RectangleF pageBounds, int border)
        {
            BackColor = Color.White;
            m_splitThreshold = splitThreshold;
            m_pageBounds = pageBounds;
            m_border = border;
            // With a page given, ZoomToFit keeps these page bounds instead of replacing them by
            // the shapes' bounds.
            UsingPageBorderLayout = true;
            GetLayer(ForegroundLayerKey);
            UpdateScrollSize();
        }

        protected override void Dispose(bool disposing)
        {
            // The art supplies stay with the shapes that were drawn here: a document's model (its
            // shapes and their styles) can outlive the editor and its canvas.
            if (disposing)
            {
                m_toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Properties
        public CyArtSupplies ArtSupplies { get { return m_artSupplies; } }

        public CyGrid Grid
        {
            get { return m_grid; }
            set { m_grid = value; Invalidate(); }
        }

        public float GridUnit
        {
            get { return m_gridUnit; }
            set { m_gridUnit = value; }
        }

        public GraphicsUnit PageUnits
        {
            get { return m_pageUnits; }
            set { m_pageUnits = value; }
        }

        public int SplitThreshold
        {
            get { return m_splitThreshold; }
            set
            {
                m_splitThreshold = value;
                // Layers made later get the new value through GetLayer, which passes
                // m_splitThreshold.
                foreach (CyLayer layer in m_layers.Values) layer.SplitThreshold = value;
            }
        }

        /// <summary>
        /// The world area the scroll bars cover.
        /// </summary>
        public RectangleF PageBounds
        {
            get { return m_pageBounds; }
            set { m_pageBounds = value; UpdateScrollSize(); Invalidate(); }
        }

        public int Border
        {
            get { return m_border; }
            set { m_border = value; UpdateScrollSize(); }
        }

        public bool UsingPageBorderLayout { get; set; }
        public bool ShowAxis { get; set; }
        public bool ShowShadowSelection { get; set; }
        public bool ScrollWhenMouseInCanvasMargin { get; set; }
        public CyToolTipTextDel CalcToolTipOnTheFlyHandler { get; set; }

        /// <summary>
        /// World units per pixel at 100%: 1.0 shows a world unit as one pixel.
        /// </summary>
        public float ZoomScale
        {
            get { return m_zoomScale; }
            set
            {
                // Clamped to 0.01..100; world lengths are multiplied by it, so at 2 one world unit
                // covers two client pixels. An unchanged value raises no event and no repaint.
                float v = Math.Max(MinZoomScale, Math.Min(MaxZoomScale, value));
                if (v != m_zoomScale)
                {
                    m_zoomScale = v;
                    UpdateScrollSize();
                    CyBasic.RaiseEvent(ZoomScaleChanged, this, EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// While set, scroll size updates wait until it is cleared again.
        /// </summary>
        public bool SuspendScrollUpdate
        {
            get { return m_suspendScrollUpdate; }
            set
            {
                m_suspendScrollUpdate = value;
                if (!value) UpdateScrollSize();
            }
        }

        /// <summary>
        /// The world point shown at the top left corner of the view.
        /// </summary>
        public Point AutoScrollPositionInWorld
        {
            // The world point at client (0, 0), which includes the border offset.
            get { return Point.Round(ClientToWorld(PointF.Empty)); }
            set
            {
                // Example with border 0, zoom 2 and page origin (100, 50): world (150, 80) gives
                // scroll position (100, 60); negative results are clamped to 0.
                float x = (value.X - m_pageBounds.X) * m_zoomScale;
                float y = (value.Y - m_pageBounds.Y) * m_zoomScale;
                AutoScrollPosition = new Point(Math.Max(0, (int)x), Math.Max(0, (int)y));
            }
        }

        public bool IsRenderingEnabled
        {
            get { return m_suspendRendering == 0; }
        }

        public CyLayer ForegroundLayer
        {
            get { return GetLayer(ForegroundLayerKey); }
        }

        public CyLayer DefaultLayer
        {
            get { return GetLayer(DefaultLayerKey); }
        }

        /// <summary>
        /// Every shape of every layer, in drawing order.
        /// </summary>
        public IEnumerable<CyShape> Shapes
        {
            get
            {
                foreach (CyLayer layer in m_layers.Values)
                {
                    // Each layer is snapshotted by ItemsToArray as the loop reaches it, giving
                    // shapes bottom to top, layer by layer.
                    foreach (CyShape s in layer.ItemsToArray()) yield return s;
                }
            }
        }

        public int ShapeCount
        {
            get
            {
                int count = 0;
                foreach (CyLayer layer in m_layers.Values) count += layer.Count;
                return count;
            }
        }

        public CyShape[] SelectedShapes
        {
            // A copy; changing it leaves the selection alone.
            get { return m_selected.ToArray(); }
        }

        public int SelectedShapesCount
        {
            get { return m_selected.Count; }
        }
        #endregion

        #region Coordinates
        /// <summary>
        /// AutoScrollPosition is zero or negative once scrolled, so adding it shifts content left
        /// and up; the border adds a fixed margin.
        /// </summary>
        private float OffsetX { get { return AutoScrollPosition.X + m_border; } }
        private float OffsetY { get { return AutoScrollPosition.Y + m_border; } }

        public PointF ClientToWorld(PointF clientPoint)
        {
            // Example: zoom 2, scroll position (-100, -60), border 10, page origin (0, 0): client
            // (30, 40) gives ((30 + 90) / 2, (40 + 50) / 2) = (60, 45).
            return new PointF((clientPoint.X - OffsetX) / m_zoomScale + m_pageBounds.X,
                              (clientPoint.Y - OffsetY) / m_zoomScale + m_pageBounds.Y);
        }

        public RectangleF ClientToWorld(RectangleF clientRect)
        {
            PointF loc = ClientToWorld(clientRect.Location);
            // Only the location is offset; sizes are divided by the zoom, so 100 pixels at zoom 2
            // are 50 world units.
            return new RectangleF(loc, new SizeF(clientRect.Width / m_zoomScale, clientRect.Height / m_zoomScale));
        }

        public PointF WorldToClient(PointF worldPoint)
        {
            // Reverses ClientToWorld: subtract the page origin, scale, then add the scroll and
            // border offset.
            return new PointF((worldPoint.X - m_pageBounds.X) * m_zoomScale + OffsetX,
                              (worldPoint.Y - m_pageBounds.Y) * m_zoomScale + OffsetY);
        }

        public RectangleF WorldToClient(RectangleF worldRect)
        {
            PointF loc = WorldToClient(worldRect.Location);
            return new RectangleF(loc, new SizeF(worldRect.Width * m_zoomScale, worldRect.Height * m_zoomScale));
        }

        /// <summary>
        /// The world to client transform used when painting.
        /// </summary>
        private Matrix GetWorldTransform()
        {
            Matrix m = new Matrix();
            // Appended in the same order as WorldToClient, so drawing in world units lands where
            // the coordinate methods put points. The caller disposes the matrix.
            m.Translate(-m_pageBounds.X, -m_pageBounds.Y, MatrixOrder.Append);
            m.Scale(m_zoomScale, m_zoomScale, MatrixOrder.Append);
            m.Translate(OffsetX, OffsetY, MatrixOrder.Append);
            return m;
        }

        private void UpdateScrollSize()
        {
            // Skipped while SuspendScrollUpdate is set; clearing it calls this again.
            if (m_suspendScrollUpdate) return;
            // Example: page 1000 by 800 at zoom 0.5 with border 20 gives 540 by 440; the border
            // counts on both sides and is not scaled.
            AutoScrollMinSize = new Size((int)Math.Ceiling(m_pageBounds.Width * m_zoomScale) + 2 * m_border,
                                         (int)Math.Ceiling(m_pageBounds.Height * m_zoomScale) + 2 * m_border);
        }
        #endregion

        #region Layers
        /// <summary>
        /// The layer with the given key, made when first asked for.
        /// </summary>
        public CyLayer GetLayer(int key)
        {
            CyLayer layer;
            if (!m_layers.TryGetValue(key, out layer))
            {
                // New layers take the current split threshold and page bounds; key 3 is named
                // Layer3.
                layer = CyLayer.pvt_CreateInstance(m_splitThreshold, this, m_pageBounds,
                    key == ForegroundLayerKey ? "Foreground" : "Layer" + key);
                layer.LayerKey = key;
                m_layers.Add(key, layer);
            }
            return layer;
        }

        public void Add(params CyShape[] shapes)
        {
            Add(DefaultLayer, shapes);
        }

        public void Add(int layerKey, params CyShape[] shapes)
        {
            Add(GetLayer(layerKey), shapes);
        }

        public void Add(CyLayer layer, params CyShape[] shapes)
        {
            foreach (CyShape shape in shapes)
            {
                // Null entries are skipped; each shape goes on top of the layer.
                if (shape != null) AddAt(shape, layer.Count, layer);
            }
        }

        /// <summary>
        /// Puts the shape at a drawing position of a layer (0 is the bottom).
        /// </summary>
        public void AddAt(CyShape shape, int index, CyLayer layer)
        {
            // A shape is on one canvas at a time, so it is first removed from any canvas it is on,
            // this one included.
            if (shape.Canvas != null) shape.Canvas.Remove(shape);
            // Example: index 10 on a layer of 4 shapes becomes 4 (the top); -3 becomes 0.
            index = Math.Max(0, Math.Min(index, layer.Count));
            shape.pvt_SetZorder(index);
            layer.AddAt(index, shape);
            // Shapes from the insert point upward moved one place, so their Zorder is rewritten to
            // match their new index.
            Renumber(layer, index);
            // The shape has its place when it hears of its layer, so a label it brings along
            // (a wire's or terminal's) goes just above it (Zorder + 1).
            shape.pvt_SetLayer(layer, true);
            shape.pvt_SetBoundsAndRefresh();
            // Repaints the area the shape may draw in, when rendering is on.
            InvalidateWorld(shape.MaxDisplayBounds);
            CyBasic.RaiseEvent(ShapeAdded, this, new CyShapeEventArgs(shape));
        }

        public void Remove(params CyShape[] shapes)
        {
            foreach (CyShape shape in shapes)
            {
                if (shape == null) continue;
                CyLayer layer = shape.Layer;
                // Shapes without a layer, on another canvas, or missing from their layer are
                // skipped.
                if (layer == null || !ReferenceEquals(layer.Canvas, this)) continue;
                int index = layer.ItemsIndexOf(shape);
                if (index < 0) continue;
                // Listeners see the shape leave the selection before ShapeRemoved.
                if (m_selected.Remove(shape))
                {
                    shape.pvt_Selected = false;
                    RaiseShapeInSelectionChanged(shape);
                    RaiseSelectedShapesChanged();
                }
                // Stops input from being forwarded to a shape no longer on the canvas.
                if (ReferenceEquals(m_activeShape, shape)) m_activeShape = null;
                // Read before the shape is detached so the repaint covers where it was drawn.
                RectangleF bounds = shape.MaxDisplayBounds;
                layer.Remove(shape);
                // Shapes above the removed one moved down a place and are renumbered from its old
                // index.
                Renumber(layer, index);
                shape.pvt_SetLayer(null, true);
                shape.ClearZorder();
                InvalidateWorld(bounds);
                CyBasic.RaiseEvent(ShapeRemoved, this, new CyShapeEventArgs(shape));
            }
        }

        public void ClearLayer(CyLayer layer)
        {
            Remove(layer.ItemsToArray());
        }

        public void Clear()
        {
            // Layers are kept; only their shapes go, each through Remove with its events.
            foreach (CyLayer layer in new List<CyLayer>(m_layers.Values)) ClearLayer(layer);
        }

        private static void Renumber(CyLayer layer, int from)
        {
            // Example: inserting at 2 into a layer now holding 6 shapes renumbers indexes 2 to 5.
            for (int i = from; i < layer.Count; i++) layer.ItemAt(i).pvt_SetZorder(i);
        }

        /// <summary>
        /// Moves the shapes to the bottom of their layers, keeping their order among themselves.
        /// </summary>
        public void SendItemsToBack(params CyShape[] shapes)
        {
            // Walking backwards keeps relative order: for [A, B], B goes to 0, then A goes to 0,
            // leaving A at 0 and B at 1.
            for (int i = shapes.Length - 1; i >= 0; i--) MoveInLayer(shapes[i], 0);
        }

        public void BringItemsToFront(params CyShape[] shapes)
        {
            // Walking forwards, each shape is appended last, so [A, B] end with B on top.
            foreach (CyShape s in shapes) MoveInLayer(s, int.MaxValue);
        }

        private void MoveInLayer(CyShape shape, int index)
        {
            CyLayer layer = shape.Layer;
            if (layer == null || !ReferenceEquals(layer.Canvas, this)) return;
            int old = layer.ItemsIndexOf(shape);
            layer.Remove(shape);
            // int.MaxValue is clamped to the count after removal, which puts the shape on top.
            index = Math.Min(index, layer.Count);
            layer.AddAt(index, shape);
            // Everything between the old and new index shifted, so renumbering starts at the lower
            // one: moving index 3 to 0 renumbers from 0.
            Renumber(layer, Math.Min(old, index));
            InvalidateWorld(shape.MaxDisplayBounds);
        }
        #endregion

        #region Hit testing
        /// <summary>
        /// The shape under the client point; edit handles being pressed or dragged keep the
        /// pointer until the button is released, wherever the drag has taken it.
        /// </summary>
        public CyShape GetItemAt(Point clientPoint)
        {
            CyEditHandleShape handles = m_activeShape as CyEditHandleShape;
            if (handles != null && handles.IsEditing) return handles;
            return GetItemAtWorld(ClientToWorld(clientPoint));
        }

        /// <summary>
        /// The top-most visible shape under the world point, searching the foreground layer
        /// first.
        /// </summary>
        public CyShape GetItemAtWorld(PointF worldPoint)
        {
            // Copied to a list so layers can be walked from the highest key down.
            List<CyLayer> layers = new List<CyLayer>(m_layers.Values);
            for (int i = layers.Count - 1; i >= 0; i--)
            {
                CyLayer layer = layers[i];
                // Invisible, disabled and empty layers are not searched.
                if (!layer.Visible || !layer.Enabled || layer.Count == 0) continue;
                // FindTopmost is handed to the layer as the rule for choosing among the shapes it
                // offers for the point.
                CyShape hit = layer.GetItemAt(worldPoint, FindTopmost);
                if (hit != null) return hit;
            }
            return null;
        }

        private static CyShape FindTopmost(IList<CyShape> items, PointF pt)
        {
            CyShape best = null;
            foreach (CyShape s in items)
            {
                // A locked shape (neither selectable nor editable: the page, a template's
                // drawing) is only shown; a press on it is a press on the empty canvas.
                if (!s.Selectable && !s.Editable) continue;
                // The highest Zorder wins; with equal Zorder the first found stays, since the
                // comparison is strict. IsHitting runs only for shapes that could still win.
                if (s.Visible && (best == null || s.Zorder > best.Zorder) && s.IsHitting(pt)) best = s;
            }
            return best;
        }

        /// <summary>
        /// Every visible shape under the world point, top-most first.
        /// </summary>
        public List<CyShape> GetItemsAtWorld(PointF worldPoint)
        {
            List<CyShape> result = new List<CyShape>();
            List<CyLayer> layers = new List<CyLayer>(m_layers.Values);
            for (int i = layers.Count - 1; i >= 0; i--)
            {
                CyLayer layer = layers[i];
                if (!layer.Visible || !layer.Enabled) continue;
                // Indexes run top to bottom within a layer, so the list starts with the top-most
                // shape.
                for (int j = layer.Count - 1; j >= 0; j--)
                {
                    CyShape s = layer.ItemAt(j);
                    // MaxHitTestBounds is checked first, so IsHitting runs only for points inside
                    // it.
                    if (s.Visible && s.MaxHitTestBounds.Contains(worldPoint) && s.IsHitting(worldPoint)) result.Add(s);
                }
            }
            return result;
        }

        /// <summary>
        /// The shapes lying wholly inside a client rectangle.
        /// </summary>
        public List<CyShape> GetItemsContained(RectangleF clientRect, bool selectableOnly, bool visibleOnly)
        {
            RectangleF world = ClientToWorld(clientRect);
            List<CyShape> result = new List<CyShape>();
            foreach (CyLayer layer in m_layers.Values)
            {
                // Disabled layers are always skipped; hidden layers and hidden shapes only when
                // visibleOnly is set.
                if (!layer.Enabled || (visibleOnly && !layer.Visible)) continue;
                foreach (CyShape s in layer.ItemsToArray())
                {
                    if (selectableOnly && !s.Selectable) continue;
                    if (visibleOnly && !s.Visible) continue;
                    if (s.ContainedIn(world)) result.Add(s);
                }
            }
            return result;
        }

        bool ICyValidator.Validate()
        {
            foreach (CyLayer layer in m_layers.Values)
            {
                // Stops at the first layer whose quad tree fails its structure check.
                if (!layer.pvt_Quadtree.IsValidStructure(layer)) return false;
            }
            return true;
        }
        #endregion

        #region Selection
        public void SetSelectedItems(CySelectionType type, params CyShape[] shapes)
        {
            SetSelectedItems(type, (IEnumerable<CyShape>)shapes);
        }

        public void SetSelectedItems(CySelectionType type, IEnumerable<CyShape> shapes)
        {
            List<CyShape> given = new List<CyShape>();
            foreach (CyShape s in shapes)
            {
                // Nulls, shapes that are not Selectable and repeats are dropped before any change.
                if (s != null && s.Selectable && !given.Contains(s)) given.Add(s);
            }
            bool changed = false;
            switch (type)
            {
                case CySelectionType.REPLACE:
                    // Iterates a copy because Deselect removes from m_selected. Example: selection
                    // {A, B} replaced by {B, C} deselects A, selects C and leaves B alone, raising
                    // ShapeInSelectionChanged for A and C and SelectedShapesChanged once.
                    foreach (CyShape s in m_selected.ToArray())
                    {
                        if (!given.Contains(s)) changed |= Deselect(s);
                    }
                    foreach (CyShape s in given) changed |= Select(s);
                    break;
                case CySelectionType.ADD:
                    foreach (CyShape s in given) changed |= Select(s);
                    break;
                case CySelectionType.REMOVE:
                    foreach (CyShape s in given) changed |= Deselect(s);
                    break;
                case CySelectionType.TOGGLE:
                    // Each given shape flips: selected ones are deselected, the others selected.
                    foreach (CyShape s in given) changed |= m_selected.Contains(s) ? Deselect(s) : Select(s);
                    break;
            }
            // At most one SelectedShapesChanged per call, and none when nothing changed.
            if (changed) RaiseSelectedShapesChanged();
        }

        public void ClearSelectedItems()
        {
            bool changed = false;
            foreach (CyShape s in m_selected.ToArray()) changed |= Deselect(s);
            if (changed) RaiseSelectedShapesChanged();
        }

        private bool Select(CyShape shape)
        {
            // An already selected shape counts as no change.
            if (m_selected.Contains(shape)) return false;
            m_selected.Add(shape);
            shape.pvt_Selected = true;
            RaiseShapeInSelectionChanged(shape);
            return true;
        }

        private bool Deselect(CyShape shape)
        {
            if (!m_selected.Remove(shape)) return false;
            shape.pvt_Selected = false;
            RaiseShapeInSelectionChanged(shape);
            return true;
        }

        public void SuspendSelectedShapesChangedEvent()
        {
            m_suspendSelectionEvent++;
        }

        public void ResumeSelectedShapesChangedEvent()
        {
            // Extra resumes cannot drive the counter below zero. Example: two suspends, three
            // changes and two resumes raise SelectedShapesChanged once, on the second resume;
            // ShapeInSelectionChanged is never delayed.
            if (m_suspendSelectionEvent > 0) m_suspendSelectionEvent--;
            if (m_suspendSelectionEvent == 0 && m_selectionChangedWhileSuspended)
            {
                m_selectionChangedWhileSuspended = false;
                CyBasic.RaiseEvent(SelectedShapesChanged, this, EventArgs.Empty);
            }
        }

        private void RaiseSelectedShapesChanged()
        {
            if (m_suspendSelectionEvent > 0)
            {
                m_selectionChangedWhileSuspended = true;
                return;
            }
            CyBasic.RaiseEvent(SelectedShapesChanged, this, EventArgs.Empty);
        }

        private void RaiseShapeInSelectionChanged(CyShape shape)
        {
            EventHandler<CyShapeEventArgs> h = ShapeInSelectionChanged;
            if (h != null) h(this, new CyShapeEventArgs(shape));
        }
        #endregion

        #region Rendering
        public void SuspendRendering()
        {
            m_suspendRendering++;
        }

        public void ResumeRendering()
        {
            if (m_suspendRendering > 0) m_suspendRendering--;
            // Reaching zero repaints the whole control, covering every change made while
            // suspended.
            if (m_suspendRendering == 0) Invalidate();
        }

        private void InvalidateWorld(RectangleF worldRect)
        {
            // Nothing is invalidated while suspended, since ResumeRendering repaints everything.
            if (IsRenderingEnabled) Invalidate(CyGfxMethods.ExpandForRefresh(WorldToClient(worldRect)));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!IsRenderingEnabled) return;
            Graphics g = e.Graphics;
            // Restored at the end, so the transform set here does not carry over to later drawing
            // on this Graphics.
            GraphicsState state = g.Save();
            using (Matrix world = GetWorldTransform()) g.Transform = world;
            RectangleF worldClip = ClientToWorld((RectangleF)e.ClipRectangle);
            // Grown by one world unit on each side so shapes touching the clip edge are still
            // drawn.
            worldClip.Inflate(1.0f, 1.0f);
            using (PaintEventArgs we = new PaintEventArgs(g, CyGfxMethods.ExpandForRefresh(worldClip)))
            {
                m_grid.Draw(g, worldClip, m_zoomScale);
                if (ShowAxis)
                {
                    // A zero-width pen draws one pixel wide whatever the transform's scale.
                    using (Pen axis = new Pen(Color.LightGray, 0.0f))
                    {
                        g.DrawLine(axis, worldClip.Left, 0.0f, worldClip.Right, 0.0f);
                        g.DrawLine(axis, 0.0f, worldClip.Top, 0.0f, worldClip.Bottom);
                    }
                }
                List<CyShape> overlays = new List<CyShape>();
                foreach (CyLayer layer in m_layers.Values)
                {
                    if (!layer.Visible) continue;
                    foreach (CyShape s in layer.ItemsToArray())
                    {
                        if (!s.Visible) continue;
                        // A shape being edited is painted even when outside the clip.
                        if (s.MaxDisplayBounds.IntersectsWith(worldClip) || s.Editing) s.OnPaint(we);
                        if (s.pvt_DrawOverlayNeeded) overlays.Add(s);
                    }
                }
                // Overlays come after all layers, so they sit above every shape.
                foreach (CyShape s in overlays) s.pvt_DrawOverlay(ShowShadowSelection, we);
                // Paint handlers get world-space arguments and draw under the world transform.
                base.OnPaint(we);
            }
            g.Restore(state);
        }

        /// <summary>
        /// Draws shapes on a print page (the caller has set up the page transform and clip).
        /// </summary>
        public static void Print(Graphics g, IEnumerable<CyShape> shapes)
        {
            Rectangle clip = Rectangle.Ceiling(g.ClipBounds);
            using (PaintEventArgs e = new PaintEventArgs(g, clip))
            {
                foreach (CyShape s in shapes)
                {
                    // Each visible shape is drawn with its StyleNormal, in the order given.
                    if (s.Visible) s.pvt_Draw(e, s.StyleNormal);
                }
            }
        }

        /// <summary>
        /// A metafile of every visible shape, at 100%, on the given background.
        /// </summary>
        public Metafile GenerateMetafile(Color backColor, bool drawGrid)
        {
            RectangleF bounds = CyShape.UnionMaxDisplayBounds(Shapes);
            // With no shapes or a zero-sized union, a 1 by 1 frame at the origin is used.
            if (bounds.Width <= 0 || bounds.Height <= 0) bounds = new RectangleF(0, 0, 1, 1);
            Metafile mf;
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics refG = Graphics.FromImage(bmp))
            {
                // The Metafile constructor needs a reference device context, taken from a 1 by 1
                // bitmap's Graphics and released in finally even if construction throws.
                IntPtr hdc = refG.GetHdc();
                try
                {
                    // The frame is in pixels with no zoom applied; EmfPlusDual records both EMF+
                    // and plain EMF.
                    mf = new Metafile(hdc, bounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                }
                finally
                {
                    refG.ReleaseHdc(hdc);
                }
            }
            using (Graphics g = Graphics.FromImage(mf))
            {
                using (Brush bg = new SolidBrush(backColor)) g.FillRectangle(bg, bounds);
                if (drawGrid) m_grid.Draw(g, bounds, 1.0f);
                Print(g, Shapes);
            }
            // The caller owns and disposes the returned metafile.
            return mf;
        }
        #endregion

        #region Zoom and scroll
        /// <summary>
        /// Zooms so the client rectangle fills the view (within the percent limits) and centers
        /// the view on it.
        /// </summary>
        public void ZoomTo(RectangleF clientRect, float minZoomPercent, float maxZoomPercent)
        {
            RectangleF world = ClientToWorld(clientRect);
            // Percents become scales: 50 becomes 0.5.
            ZoomToWorld(world, minZoomPercent / 100.0f, maxZoomPercent / 100.0f);
        }

        public void ZoomToFit()
        {
            ZoomToFit(MinZoomScale * 100.0f, MaxZoomScale * 100.0f);
        }

        /// <summary>
        /// Zooms to show every shape (the page when there is none).
        /// </summary>
        public void ZoomToFit(float minZoomPercent, float maxZoomPercent)
        {
            RectangleF bounds = ShapeCount > 0 ? CyShape.UnionMaxDisplayBounds(Shapes) : m_pageBounds;
            if (!UsingPageBorderLayout)
            {
                // Without the page layout, the page bounds become the shapes' bounds, so the
                // scroll area starts at their top-left corner.
                m_pageBounds = bounds;
            }
            ZoomToWorld(bounds, minZoomPercent / 100.0f, maxZoomPercent / 100.0f);
        }

        public void ZoomToShapes(IEnumerable<CyShape> shapes, bool useDisplayBounds, float minZoomScale, float maxZoomScale)
        {
            RectangleF bounds = useDisplayBounds ? CyShape.UnionMaxDisplayBounds(shapes) : CyShape.UnionEditBounds(shapes);
            // Returns when the union is empty in both directions; these limits are scales, not
            // percents.
            if (bounds.Width <= 0 && bounds.Height <= 0) return;
            ZoomToWorld(bounds, minZoomScale, maxZoomScale);
        }

        public void ScrollToShapes(params CyShape[] shapes)
        {
            RectangleF bounds = CyShape.UnionMaxDisplayBounds(shapes);
            CenterOn(new PointF(bounds.X + bounds.Width / 2.0f, bounds.Y + bounds.Height / 2.0f));
        }

        private void ZoomToWorld(RectangleF world, float minScale, float maxScale)
        {
            Size view = ClientSize;
            float scale = m_zoomScale;
            if (world.Width > 0 && world.Height > 0 && view.Width > 0 && view.Height > 0)
            {
                // The smaller ratio fits both sides: a 400 by 600 world area in an 800 by 600 view
                // gives min(2, 1) = 1. With a zero-sized area or view the current scale is kept,
                // then clamped.
                scale = Math.Min(view.Width / world.Width, view.Height / world.Height);
            }
            scale = Math.Max(minScale, Math.Min(maxScale, scale));
            // The setter clamps again and updates the scroll size before CenterOn scrolls.
            ZoomScale = scale;
            CenterOn(new PointF(world.X + world.Width / 2.0f, world.Y + world.Height / 2.0f));
        }

        /// <summary>
        /// Scrolls so the world point is at the middle of the view, as far as the scroll range
        /// allows.
        /// </summary>
        private void CenterOn(PointF worldPoint)
        {
            // Example: world (500, 500), page origin (0, 0), zoom 1, border 0, view 800 by 600
            // gives scroll position (100, 200); negatives are clamped to 0.
            float x = (worldPoint.X - m_pageBounds.X) * m_zoomScale + m_border - ClientSize.Width / 2.0f;
            float y = (worldPoint.Y - m_pageBounds.Y) * m_zoomScale + m_border - ClientSize.Height / 2.0f;
            AutoScrollPosition = new Point(Math.Max(0, (int)x), Math.Max(0, (int)y));
            Invalidate();
        }
        #endregion

        #region Tool tips
        public void EnableToolTips()
        {
            m_toolTipsEnabled = true;
        }

        public void DisableToolTips()
        {
            m_toolTipsEnabled = false;
            // Hides any tool tip now showing; ForceToolTipStart shows nothing until
            // EnableToolTips.
            m_toolTip.Hide(this);
        }

        public void ForceToolTipStart()
        {
            if (!m_toolTipsEnabled || m_activeShape == null) return;
            // A handler, when set, replaces the shape's own ToolTipText.
            string text = CalcToolTipOnTheFlyHandler != null ? CalcToolTipOnTheFlyHandler(m_activeShape) : m_activeShape.ToolTipText;
            if (string.IsNullOrEmpty(text))
            {
                m_toolTip.Hide(this);
            }
            else
            {
                Point p = PointToClient(Control.MousePosition);
                // Shown 12 pixels right of and 16 below the pointer, in client coordinates.
                m_toolTip.Show(text, this, p.X + 12, p.Y + 16);
            }
        }

        public void ForceToolTipStop()
        {
            m_toolTip.Hide(this);
        }
        #endregion

        #region Input forwarded to the shape under the mouse
        private void UpdateActiveShape(Point clientPoint)
        {
            CyShape shape = GetItemAt(clientPoint);
            // Nothing happens while the pointer stays over the same shape.
            if (ReferenceEquals(shape, m_activeShape)) return;
            CyShape old = m_activeShape;
            m_activeShape = shape;
            // The old shape leaves before the new one enters, then the tool tip restarts for the
            // new one.
            if (old != null)
            {
                old.pvt_OnMouseLeave(EventArgs.Empty);
                old.pvt_Active = false;
            }
            if (shape != null)
            {
                shape.pvt_OnMouseEnter(EventArgs.Empty);
                shape.pvt_Active = true;
            }
            ForceToolTipStop();
            ForceToolTipStart();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            UpdateActiveShape(e.Location);
            if (m_activeShape != null) m_activeShape.pvt_OnMouseMove(e);
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus lets key events reach the canvas and so the active shape.
            Focus();
            UpdateActiveShape(e.Location);
            // The editor sees the press first (its mode, its selection), then the shape under it.
            base.OnMouseDown(e);
            if (m_activeShape != null) m_activeShape.pvt_OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Goes to the shape found at the last move or press; the release point is not
            // hit-tested.
            if (m_activeShape != null) m_activeShape.pvt_OnMouseUp(e);
            base.OnMouseUp(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (m_activeShape != null)
            {
                // The shape gets both the click and the mouse click, in that order.
                m_activeShape.pvt_OnClick(e);
                m_activeShape.pvt_OnMouseClick(e);
            }
            base.OnMouseClick(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (m_activeShape != null)
            {
                m_activeShape.pvt_OnDoubleClick(e);
                m_activeShape.pvt_OnMouseDoubleClick(e);
            }
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseHover(EventArgs e)
        {
            if (m_activeShape != null) m_activeShape.pvt_OnMouseHover(e);
            base.OnMouseHover(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (m_activeShape != null)
            {
                m_activeShape.pvt_OnMouseLeave(e);
                m_activeShape.pvt_Active = false;
                // Forgetting the shape makes the next move into the canvas enter it again.
                m_activeShape = null;
            }
            ForceToolTipStop();
            base.OnMouseLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (m_activeShape != null) m_activeShape.pvt_OnKeyDown(e);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (m_activeShape != null) m_activeShape.pvt_OnKeyUp(e);
            base.OnKeyUp(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (m_activeShape != null) m_activeShape.pvt_OnKeyPress(e);
            base.OnKeyPress(e);
        }

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (m_activeShape != null) m_activeShape.pvt_OnPreviewKeyDown(e);
            base.OnPreviewKeyDown(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Modifiers are masked off, so Shift+Left counts too; returning true keeps arrow keys
            // from moving focus and lets OnKeyDown pass them to the active shape.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }
        #endregion
    }
}
