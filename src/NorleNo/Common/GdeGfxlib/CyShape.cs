using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Base of every drawable item of a CyCanvas. The outline is kept in m_gpath in world
    /// coordinates; derived classes build the path and compute their bounds from it. A shape
    /// lives in one layer of a canvas (or inside a composite shape), keeps five styles
    /// (CyStyleType), and can be edited with a preview: EditStart, then EditMoveTo / EditRotateAt /
    /// EditScaleAt..., then EditCommit or EditCancel.
    /// </summary>
    [Guid("5C1E7B0A-93D4-4F2E-8A61-D27F0B3C9E45")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract partial class CyShape : ICyBoundable, IComparable, IDisposable
    {
        #region Nested types
        /// <summary>
        /// Which state of the shape changed (see pvt_OnStatusChanged).
        /// </summary>
        public enum CyStatus
        {
            Selected,
            Active,
            Canvas,
            Location,
            Selectable,
            Editable,
            Moved,
            Visible,
            Enabled,
            SELECTED = Selected,
            ACTIVE = Active
        }

        /// <summary>
        /// The kind of edit in progress between EditStart and EditCommit/EditCancel.
        /// </summary>
        public enum EditMode
        {
            None,
            Edit,
            Move,
            MoveCopy,
            Rotate,
            Scale,
            ScaleTo,
            Resize,
            Custom
        }

        public delegate void CyApplyToDelegate(CyShape shape);
        #endregion

        #region Constants
        public static readonly SizeF m_editHandleSize = new SizeF(6.0f, 6.0f);
        private const float DefaultHitTestError = 2.0f;
        #endregion

        #region Serialized state
        private CyStyle[] m_styles = new CyStyle[5];
        private bool m_visible = true;
        private bool m_enabled = true;
        private bool m_selectable = true;
        private bool m_editable = true;
        private string m_toolTipText;
        private CyVector<string> m_keywords;
        #endregion

        #region Non-serialized state
        [CyNonSerializable]
        protected GraphicsPath m_gpath;
        [CyNonSerializable]
        protected CyLayer m_layer;
        [CyNonSerializable]
        protected EditMode m_editMode;
        [CyNonSerializable]
        protected PointF m_editTranslation;
        [CyNonSerializable]
        internal CyQuadTreeStatus m_quadTreeStatus;
        [CyNonSerializable]
        private CyShape m_parent;
        [CyNonSerializable]
        private object m_tag;
        [CyNonSerializable]
        private int m_zorder = -1;
        [CyNonSerializable]
        private bool m_selected;
        [CyNonSerializable]
        private bool m_active;
        [CyNonSerializable]
        private bool m_drawOriginalAndEdited;
        [CyNonSerializable]
        private float m_editRotation;
        [CyNonSerializable]
        private PointF m_editRotationPt;
        [CyNonSerializable]
        private SizeF m_editScale = new SizeF(1.0f, 1.0f);
        [CyNonSerializable]
        private PointF m_editScalePt;
        [CyNonSerializable]
        private RectangleF m_editBounds;
        [CyNonSerializable]
        private RectangleF m_displayBounds;
        [CyNonSerializable]
        private RectangleF m_maxDisplayBounds;
        [CyNonSerializable]
        private RectangleF m_maxHitTestBounds;
        [CyNonSerializable]
        private bool m_suspendSetBoundsAndRefresh;
        [CyNonSerializable]
        private bool m_disposed;
        #endregion

        #region Events
        public event EventHandler ShapeChanged;
        public event EventHandler<CyStatusChangedEventArgs> StatusChanged;
        public event EventHandler EnabledChanged;
        public event EventHandler MouseEnter;
        public event EventHandler MouseLeave;
        public event EventHandler MouseHover;
        public event EventHandler Click;
        public event MouseEventHandler DoubleClick;
        public event MouseEventHandler MouseClick;
        public event MouseEventHandler MouseDoubleClick;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseUp;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event KeyPressEventHandler KeyPress;
        public event PreviewKeyDownEventHandler PreviewKeyDown;
        public event EventHandler<BeforeShowContextMenuStripEventArgs> BeforeShowContextMenuStrip;
        #endregion

        #region Construction
        /// <summary>
        /// A shape drawn with the default (empty) style until its owner sets its styles.
        /// </summary>
        protected CyShape()
        {
            m_styles[(int)CyStyleType.Normal] = new CyStyle();
        }

        protected CyShape(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_zorder = -1;
            m_editScale = new SizeF(1.0f, 1.0f);
        }

        /// <summary>
        /// A clone of src; the clone is mapped first, so parts that point back at the shape (its
        /// label) clone to it.
        /// </summary>
        protected CyShape(CyShape src, ICyCloneHelper helper)
        {
            helper.AddToMap(src, this);
            m_styles = (CyStyle[])src.m_styles.Clone();
            m_visible = src.m_visible;
            m_enabled = src.m_enabled;
            m_selectable = src.m_selectable;
            m_editable = src.m_editable;
            m_toolTipText = src.m_toolTipText;
            m_keywords = src.m_keywords == null ? null : new CyVector<string>(src.m_keywords);
            m_gpath = src.m_gpath == null ? null : (GraphicsPath)src.m_gpath.Clone();
            m_editBounds = src.m_editBounds;
            m_displayBounds = src.m_displayBounds;
            m_maxDisplayBounds = src.m_maxDisplayBounds;
            m_maxHitTestBounds = src.m_maxHitTestBounds;
        }

        /// <summary>
        /// A deep copy of the shape, made by the archiver's cloner.
        /// </summary>
        public object Clone()
        {
            return CyArchiver.DeepClone(this);
        }
        #endregion

        #region Static helpers
        public static Matrix GetMatrixMoveBy(float deltaX, float deltaY)
        {
            Matrix m = new Matrix();
            m.Translate(deltaX, deltaY, MatrixOrder.Append);
            return m;
        }

        public static Matrix GetMatrixMoveBy(PointF delta)
        {
            return GetMatrixMoveBy(delta.X, delta.Y);
        }

        public static Matrix GetMatrixRotateAt(float degrees, PointF fixedPt)
        {
            Matrix m = new Matrix();
            m.RotateAt(degrees, fixedPt, MatrixOrder.Append);
            return m;
        }

        public static Matrix GetMatrixFlipHorizontalAt(PointF pt)
        {
            // x' = 2*pt.X - x
            return new Matrix(-1.0f, 0.0f, 0.0f, 1.0f, 2.0f * pt.X, 0.0f);
        }

        public static Matrix GetMatrixFlipVerticalAt(PointF pt)
        {
            // y' = 2*pt.Y - y
            return new Matrix(1.0f, 0.0f, 0.0f, -1.0f, 0.0f, 2.0f * pt.Y);
        }

        public static Matrix GetMatrixScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            // x' = fixed.X + (x - fixed.X) * scaleX
            return new Matrix(scaleX, 0.0f, 0.0f, scaleY,
                fixedPt.X - fixedPt.X * scaleX, fixedPt.Y - fixedPt.Y * scaleY);
        }

        public static PointF PointSubtract(PointF pt1, PointF pt2)
        {
            return new PointF(pt1.X - pt2.X, pt1.Y - pt2.Y);
        }

        /// <summary>
        /// Union of the edit bounds of the visible shapes (of all shapes when none is visible).
        /// </summary>
        public static RectangleF UnionEditBounds(IEnumerable<CyShape> shapes)
        {
            return Union(shapes, s => s.EditBounds);
        }

        public static RectangleF UnionMaxDisplayBounds(IEnumerable<CyShape> shapes)
        {
            return Union(shapes, s => s.MaxDisplayBounds);
        }

        private static RectangleF Union(IEnumerable<CyShape> shapes, Func<CyShape, RectangleF> bounds)
        {
            RectangleF result = RectangleF.Empty;
            bool first = true;
            bool anyVisible = false;
            foreach (CyShape s in shapes)
            {
                if (s != null && s.Visible) { anyVisible = true; break; }
            }
            foreach (CyShape s in shapes)
            {
                if (s == null || (anyVisible && !s.Visible)) continue;
                RectangleF r = bounds(s);
                result = first ? r : RectangleF.Union(result, r);
                first = false;
            }
            return result;
        }

        public static RectangleF CalcEditBoundsFromGPath(GraphicsPath gpath)
        {
            if (gpath == null || gpath.PointCount == 0) return RectangleF.Empty;
            return gpath.GetBounds();
        }

        /// <summary>
        /// Path bounds grown by the part of the style's outline that lies outside the path.
        /// </summary>
        public static RectangleF CalcMaxDisplayBoundsFromGPath(GraphicsPath gpath, CyStyle style)
        {
            RectangleF bounds = CalcEditBoundsFromGPath(gpath);
            CyStyle work = (style == null || style.Outline == null) ? CyGfxMethods.DefaultStyle : style;
            float w = Math.Max(work.EffectiveOutlineWidth, 0.5f);
            bounds.Inflate(w, w);
            return bounds;
        }

        public static CyStyle[] MakeStyleArray(CyStyle active, CyStyle disabled, CyStyle editing, CyStyle normal, CyStyle selected)
        {
            return new CyStyle[] { active, disabled, editing, normal, selected };
        }

        public static CyStyle[] MakeStyleArrayActiveNormal(CyStyle active, CyStyle normal)
        {
            return MakeStyleArray(active, normal, normal, normal, normal);
        }

        /// <summary>
        /// Moves, rotates, flips or scales the shape by the given matrix, as if the matrix were
        /// applied to its outline.
        /// </summary>
        public static void ApplyTransform(CyShape shape, Matrix m)
        {
            float[] e = m.Elements;
            // Translation only: a plain move.
            if (e[0] == 1.0f && e[1] == 0.0f && e[2] == 0.0f && e[3] == 1.0f)
            {
                if (e[4] != 0.0f || e[5] != 0.0f) shape.pvt_SingleMoveBy(e[4], e[5]);
                return;
            }
            PointF origin = new PointF(0.0f, 0.0f);
            // Scale / flip about the origin, then the translation.
            if (e[1] == 0.0f && e[2] == 0.0f)
            {
                if (e[0] < 0) shape.pvt_SingleFlipHorizontalAt(origin);
                if (e[3] < 0) shape.pvt_SingleFlipVerticalAt(origin);
                float sx = Math.Abs(e[0]), sy = Math.Abs(e[3]);
                if (sx != 1.0f || sy != 1.0f) shape.pvt_SingleScaleAt(sx, sy, origin);
            }
            else
            {
                // Rotation (with a possible mirror) about the origin.
                float det = e[0] * e[3] - e[1] * e[2];
                if (det < 0)
                {
                    shape.pvt_SingleFlipHorizontalAt(origin);
                    e[0] = -e[0]; e[1] = -e[1];
                }
                float degrees = (float)(Math.Atan2(e[1], e[0]) * 180.0 / Math.PI);
                shape.pvt_SingleRotateAt(degrees, origin);
            }
            if (e[4] != 0.0f || e[5] != 0.0f) shape.pvt_SingleMoveBy(e[4], e[5]);
        }
        #endregion

        #region Geometry and bounds
        public GraphicsPath GPath
        {
            get { return m_gpath; }
        }

        public RectangleF EditBounds
        {
            get { return m_editBounds; }
        }

        public RectangleF DisplayBounds
        {
            get { return m_displayBounds; }
        }

        public RectangleF MaxDisplayBounds
        {
            get { return m_maxDisplayBounds; }
        }

        public RectangleF MaxHitTestBounds
        {
            get { return m_maxHitTestBounds; }
        }

        public virtual PointF Location
        {
            get { return EditBounds.Location; }
        }

        public virtual PointF Center
        {
            get { return CyGfxMethods.Center(EditBounds); }
        }

        /// <summary>
        /// The rectangle used when shapes are aligned to each other.
        /// </summary>
        public virtual RectangleF AlignBounds
        {
            get { return EditBounds; }
        }

        public virtual float HitTestError
        {
            get { return DefaultHitTestError; }
        }

        /// <summary>
        /// Margin around the edit bounds drawn as the selection frame.
        /// </summary>
        protected virtual float SelectionMarginSize
        {
            get { return 0.0f; }
        }

        protected bool SuspendSetBoundsAndRefresh
        {
            get { return m_suspendSetBoundsAndRefresh; }
            set { m_suspendSetBoundsAndRefresh = value; }
        }

        public virtual RectangleF pvt_CalcEditBounds()
        {
            return CalcEditBoundsFromGPath(m_gpath);
        }

        public virtual RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            return CalcMaxDisplayBoundsFromGPath(m_gpath, style);
        }

        /// <summary>
        /// Union of the display bounds for every style the shape may be drawn with.
        /// </summary>
        public virtual RectangleF pvt_CalcMaxDisplayBounds()
        {
            RectangleF result = pvt_CalcDisplayBounds(StyleNormal);
            foreach (CyStyle style in m_styles)
            {
                if (style != null && !ReferenceEquals(style, StyleNormal))
                {
                    result = RectangleF.Union(result, pvt_CalcDisplayBounds(style));
                }
            }
            float margin = SelectionMarginSize;
            if (margin > 0) result.Inflate(margin, margin);
            return result;
        }

        public virtual RectangleF pvt_CalcMaxHitTestBounds()
        {
            RectangleF r = m_maxDisplayBounds;
            r.Inflate(HitTestError, HitTestError);
            return r;
        }

        /// <summary>
        /// Recomputes every bound from the path, moves the shape in its layer's quad tree and
        /// repaints the old and the new area. Does nothing while SuspendSetBoundsAndRefresh is set.
        /// </summary>
        public void pvt_SetBoundsAndRefresh()
        {
            if (m_suspendSetBoundsAndRefresh) return;
            RectangleF oldDisplay = m_maxDisplayBounds;
            RectangleF oldHitTest = m_maxHitTestBounds;
            m_editBounds = pvt_CalcEditBounds();
            m_displayBounds = pvt_CalcDisplayBounds(CurrentStyle);
            m_maxDisplayBounds = pvt_CalcMaxDisplayBounds();
            m_maxHitTestBounds = pvt_CalcMaxHitTestBounds();
            if (m_layer != null && m_zorder >= 0 && m_quadTreeStatus == CyQuadTreeStatus.OK &&
                oldHitTest != m_maxHitTestBounds)
            {
                m_layer.pvt_UpdateInTree(this, oldHitTest);
            }
            InvalidateWorld(oldDisplay);
            InvalidateWorld(m_maxDisplayBounds);
        }

        public void pvt_UpdateEditBounds()
        {
            m_editBounds = pvt_CalcEditBounds();
        }

        public void pvt_UpdateMaxDisplayBounds()
        {
            RectangleF old = m_maxDisplayBounds;
            m_displayBounds = pvt_CalcDisplayBounds(CurrentStyle);
            m_maxDisplayBounds = pvt_CalcMaxDisplayBounds();
            InvalidateWorld(old);
            InvalidateWorld(m_maxDisplayBounds);
        }

        /// <summary>
        /// Returns the canvas to repaint on when the shape is on one and visible.
        /// </summary>
        protected bool GetReadyToRefresh(out CyCanvas canvas)
        {
            canvas = GetAncestralCanvas();
            return canvas != null && Visible;
        }

        /// <summary>
        /// Whether the shape is on a canvas that is showing it now.
        /// </summary>
        protected bool GetReadyToRefresh()
        {
            CyCanvas canvas;
            return GetReadyToRefresh(out canvas) && canvas.IsRenderingEnabled;
        }

        /// <summary>
        /// The client rectangle of the canvas that the shape covers.
        /// </summary>
        protected Rectangle GetBoundsToRefresh()
        {
            CyCanvas canvas = GetAncestralCanvas();
            return canvas == null ? Rectangle.Empty : CyGfxMethods.ExpandForRefresh(canvas.WorldToClient(m_maxDisplayBounds));
        }

        /// <summary>
        /// Repaints a client-coordinate rectangle of the canvas.
        /// </summary>
        public void pvt_Refresh(Rectangle clientRect)
        {
            CyCanvas canvas;
            if (GetReadyToRefresh(out canvas) && canvas.IsRenderingEnabled)
            {
                canvas.Invalidate(clientRect);
            }
        }

        /// <summary>
        /// Repaints the area the shape covers once transformed by the matrix.
        /// </summary>
        public void pvt_Refresh(Matrix transform)
        {
            RectangleF r = CyGfxMethods.ApplyTransform(transform, m_maxDisplayBounds);
            InvalidateWorld(CyGfxMethods.MakeWidthHeightPositive(r));
        }

        private void InvalidateWorld(RectangleF worldRect)
        {
            if (worldRect.IsEmpty && worldRect.Location.IsEmpty) return;
            CyCanvas canvas = GetAncestralCanvas();
            if (canvas != null && canvas.IsRenderingEnabled)
            {
                canvas.Invalidate(CyGfxMethods.ExpandForRefresh(canvas.WorldToClient(worldRect)));
            }
        }
        #endregion

        #region Hit testing
        /// <summary>
        /// The style whose outline and fill are the area that counts as a hit: the normal style
        /// with the outline at least HitTestError wide.
        /// </summary>
        protected virtual CyStyle GetHitTestStyle()
        {
            CyStyle normal = StyleNormal;
            float width = Math.Max(normal == null ? 0.0f : normal.OutlineWidth, HitTestError);
            return new CyStyle(new CyPen(Color.Black, width), normal == null ? null : CyBrush.GetBrush(normal.Fill));
        }

        public virtual bool IsHitting(PointF pt_world)
        {
            if (m_gpath == null || m_gpath.PointCount == 0)
            {
                return MaxHitTestBounds.Contains(pt_world);
            }
            CyStyle style = GetHitTestStyle();
            if (style.Fill != null && m_gpath.IsVisible(pt_world)) return true;
            return style.Outline != null && m_gpath.IsOutlineVisible(pt_world, style.Outline);
        }

        public virtual bool ContainedIn(RectangleF rect)
        {
            return rect.Contains(EditBounds);
        }

        public virtual bool IntersectsWith(RectangleF rect)
        {
            if (!rect.IntersectsWith(MaxHitTestBounds)) return false;
            if (m_gpath == null || m_gpath.PointCount == 0) return true;
            using (Region region = new Region(m_gpath))
            {
                region.Intersect(rect);
                using (Bitmap bmp = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    if (!region.IsEmpty(g)) return true;
                }
            }
            // An open line has no area: look for a path point inside the rectangle.
            foreach (PointF pt in m_gpath.PathPoints)
            {
                if (rect.Contains(pt)) return true;
            }
            return rect.Contains(EditBounds);
        }
        #endregion

        #region Canvas, layer, parent and order
        public CyLayer Layer
        {
            get { return m_layer; }
        }

        public CyCanvas Canvas
        {
            get { return m_layer == null ? null : m_layer.Canvas; }
        }

        public bool IsOnCanvas
        {
            get { return Canvas != null; }
        }

        public CyShape Parent
        {
            get { return m_parent; }
        }

        public object Domain
        {
            get { return m_layer; }
        }

        public int Zorder
        {
            get { return m_zorder; }
        }

        /// <summary>
        /// The canvas of this shape or of the nearest enclosing shape that is on a canvas.
        /// </summary>
        public CyCanvas GetAncestralCanvas()
        {
            for (CyShape s = this; s != null; s = s.m_parent)
            {
                if (s.Canvas != null) return s.Canvas;
            }
            return null;
        }

        public void pvt_SetParent(CyShape parent)
        {
            m_parent = parent;
        }

        public virtual void pvt_SetLayer(CyLayer layer, bool propogateToPeon)
        {
            ZalroVio.SuppressUnused(propogateToPeon);
            bool changed = !ReferenceEquals(m_layer, layer);
            m_layer = layer;
            if (changed)
            {
                pvt_OnStatusChanged(new CyStatusChangedEventArgs(CyStatus.Canvas));
            }
        }

        public void pvt_SetZorder(int zorder)
        {
            m_zorder = zorder;
        }

        public void ClearZorder()
        {
            m_zorder = -1;
            pvt_InformClearZorder();
        }

        public virtual void pvt_InformClearZorder()
        {
        }

        public int CompareTo(object obj)
        {
            CyShape other = obj as CyShape;
            if (other == null) return 1;
            return m_zorder.CompareTo(other.m_zorder);
        }
        #endregion

        #region Status
        public object Tag
        {
            get { return m_tag; }
            set
            {
                m_tag = value;
                pvt_InformTag(value);
            }
        }

        protected virtual void pvt_InformTag(object value)
        {
        }

        public bool Visible
        {
            get { return m_visible; }
            set
            {
                if (m_visible != value)
                {
                    // Repaint the area the shape covered before it is hidden.
                    if (!value) InvalidateWorld(m_maxDisplayBounds);
                    m_visible = value;
                    if (value) InvalidateWorld(m_maxDisplayBounds);
                    pvt_OnStatusChanged(new CyStatusChangedEventArgs(CyStatus.Visible));
                }
            }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    OnEnabledChanged(EventArgs.Empty);
                    InvalidateWorld(m_maxDisplayBounds);
                }
            }
        }

        protected virtual void OnEnabledChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(EnabledChanged, this, e);
            pvt_OnStatusChanged(new CyStatusChangedEventArgs(CyStatus.Enabled));
        }

        public bool Selectable
        {
            get { return m_selectable; }
            set
            {
                m_selectable = value;
                pvt_InformSelectable(value);
            }
        }

        protected virtual void pvt_InformSelectable(bool value)
        {
        }

        public bool Editable
        {
            get { return m_editable; }
            set
            {
                m_editable = value;
                pvt_InformEditable(value);
            }
        }

        protected virtual void pvt_InformEditable(bool value)
        {
        }

        public bool Selected
        {
            get { return m_selected; }
        }

        /// <summary>
        /// Sets the selected flag; the canvas keeps its selection list and calls this.
        /// </summary>
        public bool pvt_Selected
        {
            get { return m_selected; }
            set
            {
                if (m_selected != value)
                {
                    m_selected = value;
                    InvalidateWorld(m_maxDisplayBounds);
                    pvt_OnStatusChanged(new CyStatusChangedEventArgs(CyStatus.Selected));
                }
            }
        }

        public bool Active
        {
            get { return m_active; }
        }

        /// <summary>
        /// Sets the active (mouse over) flag.
        /// </summary>
        public bool pvt_Active
        {
            get { return m_active; }
            set
            {
                if (m_active != value)
                {
                    m_active = value;
                    InvalidateWorld(m_maxDisplayBounds);
                    pvt_OnStatusChanged(new CyStatusChangedEventArgs(CyStatus.Active));
                }
            }
        }

        public virtual string ToolTipText
        {
            get { return m_toolTipText ?? string.Empty; }
            set { m_toolTipText = value; }
        }

        public virtual string UserFriendlyIdentification
        {
            get { return string.Format("{0} [{1}]", GetType().Name, CyBasic.ToString(EditBounds, 1)); }
        }

        public virtual bool CanEditLocally { get { return false; } }
        public virtual bool CanEditGlobally { get { return true; } }
        public virtual bool CanEditOnHover { get { return false; } }
        public virtual bool CanCutCopyDelete { get { return true; } }

        /// <summary>
        /// True for shapes that a delete only changes (for example a label that is hidden
        /// instead of removed); DoDeleteAsModify does that change.
        /// </summary>
        public virtual bool IsDeleteTreatedAsModify { get { return false; } }

        public virtual void DoDeleteAsModify()
        {
        }

        public virtual void pvt_OnStatusChanged(CyStatusChangedEventArgs e)
        {
            EventHandler<CyStatusChangedEventArgs> handler = StatusChanged;
            if (handler != null) handler(this, e);
        }

        public void pvt_OnShapeChanged()
        {
            pvt_OnShapeChanged(EventArgs.Empty);
        }

        public virtual void pvt_OnShapeChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(ShapeChanged, this, e);
        }
        #endregion

        #region Fonts
        /// <summary>
        /// The font family asked for that is not installed, when the text had to fall back to
        /// another one (ReplaceFont).
        /// </summary>
        public string SubstitutedFonts
        {
            get { return m_substitutedFonts; }
            set { m_substitutedFonts = value; }
        }

        public string ReplaceFont
        {
            get { return m_replaceFont; }
            set { m_replaceFont = value; }
        }

        [CyNonSerializable]
        private string m_substitutedFonts;
        [CyNonSerializable]
        private string m_replaceFont;
        #endregion

        #region Keywords
        public IEnumerable<string> Keywords
        {
            get { return m_keywords ?? (IEnumerable<string>)new string[0]; }
        }

        public void AddKeywords(IEnumerable<string> keywords)
        {
            if (m_keywords == null) m_keywords = new CyVector<string>();
            foreach (string k in keywords)
            {
                if (!m_keywords.Contains(k)) m_keywords.Add(k);
            }
        }

        public void ClearKeywords()
        {
            m_keywords = null;
        }
        #endregion

        #region Styles
        public CyStyle StyleActive
        {
            get { return m_styles[(int)CyStyleType.Active]; }
            set { SetStyle(CyStyleType.Active, value); }
        }

        public CyStyle StyleDisabled
        {
            get { return m_styles[(int)CyStyleType.Disabled]; }
            set { SetStyle(CyStyleType.Disabled, value); }
        }

        public CyStyle StyleEditing
        {
            get { return m_styles[(int)CyStyleType.Editing]; }
            set { SetStyle(CyStyleType.Editing, value); }
        }

        public CyStyle StyleNormal
        {
            get { return m_styles[(int)CyStyleType.Normal]; }
            set { SetStyle(CyStyleType.Normal, value); }
        }

        public CyStyle StyleSelected
        {
            get { return m_styles[(int)CyStyleType.Selected]; }
            set { SetStyle(CyStyleType.Selected, value); }
        }

        /// <summary>
        /// The style the shape is drawn with in its present state; a missing style falls back to
        /// the normal one.
        /// </summary>
        protected CyStyle CurrentStyle
        {
            get { return GetCurrentStyle(); }
        }

        /// <summary>
        /// The style for the present state; a shape drawn muted (RenderInGreyscaleAndMuted) takes
        /// its disabled style.
        /// </summary>
        protected virtual CyStyle GetCurrentStyle()
        {
            CyStyle style = null;
            if (!m_enabled || RenderInGreyscaleAndMuted) style = StyleDisabled;
            else if (m_selected) style = StyleSelected;
            else if (m_active) style = StyleActive;
            return style ?? StyleNormal;
        }

        /// <summary>
        /// A shape on the background layer that still answers the mouse (a link).
        /// </summary>
        public bool BackgroundInteractive { get; set; }

        /// <summary>
        /// Draws the shape muted, as a disabled one.
        /// </summary>
        public bool RenderInGreyscaleAndMuted { get; set; }

        /// <summary>
        /// Whether the shape's selection may be shown in other views of its document.
        /// </summary>
        public virtual bool CanShowSelectedGlobally
        {
            get { return false; }
        }

        /// <summary>
        /// Of the shape's styles, the one with the widest outline (null when it has none).
        /// </summary>
        protected CyStyle GetWidestStyle()
        {
            CyStyle widest = null;
            foreach (CyStyle style in m_styles)
            {
                if (style != null && (widest == null || style.OutlineWidth > widest.OutlineWidth))
                {
                    widest = style;
                }
            }
            return widest;
        }

        public virtual void SetStyle(CyStyleType type, CyStyle style)
        {
            m_styles[(int)type] = style;
            pvt_InformSubShapesStyleSet(type, style);
            pvt_SetBoundsAndRefresh();
        }

        /// <summary>
        /// Sets the five styles from an array in CyStyleType order.
        /// </summary>
        public void SetAllStyles(params CyStyle[] styles)
        {
            for (int i = 0; i < m_styles.Length && i < styles.Length; i++)
            {
                m_styles[i] = styles[i];
            }
            pvt_InformSubShapesAllStylesSet(styles);
            pvt_SetBoundsAndRefresh();
        }

        /// <summary>
        /// Gives one style for every state.
        /// </summary>
        public void SetAllStyles(CyStyle style)
        {
            SetAllStyles(new CyStyle[] { style, style, style, style, style });
        }

        /// <summary>
        /// Gives the styles to the sub-shapes only, leaving this shape's own styles.
        /// </summary>
        public void SetSubShapesAllStyles(CyStyle[] styles)
        {
            pvt_InformSubShapesAllStylesSet(styles);
            pvt_SetBoundsAndRefresh();
        }

        protected virtual void pvt_InformSubShapesStyleSet(CyStyleType type, CyStyle style)
        {
        }

        protected virtual void pvt_InformSubShapesAllStylesSet(CyStyle[] styles)
        {
        }

        public virtual void UpdateFromPreferences()
        {
        }

        public virtual void SetPreferenceDrivenStyles()
        {
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Draws the shape in its present state; while an edit is in progress the preview is
        /// drawn instead (with the original too when EditStart asked for it).
        /// </summary>
        public void OnPaint(PaintEventArgs e)
        {
            if (!Visible) return;
            if (Editing)
            {
                if (m_drawOriginalAndEdited) pvt_Draw(e, CurrentStyle);
                EditDraw(e);
            }
            else
            {
                pvt_Draw(e, CurrentStyle);
            }
        }

        /// <summary>
        /// Fills and outlines the path with the style.
        /// </summary>
        public virtual void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            if (!Visible || m_gpath == null) return;
            if (style == null) style = CyGfxMethods.DefaultStyle;
            if (style.Fill != null) e.Graphics.FillPath(style.Fill, m_gpath);
            if (style.Outline != null) e.Graphics.DrawPath(style.Outline, m_gpath);
        }

        public virtual void pvt_DrawWithEditingStyle(PaintEventArgs e)
        {
            pvt_Draw(e, StyleEditing ?? StyleNormal);
        }

        public virtual bool pvt_DrawOverlayNeeded
        {
            get { return false; }
        }

        public virtual void pvt_DrawOverlay(bool showShadowSelection, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Draws the shape on another surface (clipboard metafile, print page).
        /// </summary>
        public void DrawTo(Graphics g, Rectangle clip)
        {
            using (PaintEventArgs e = new PaintEventArgs(g, clip))
            {
                pvt_Draw(e, StyleNormal);
            }
        }
        #endregion

        #region Transformations
        public void MoveBy(float deltaX, float deltaY)
        {
            pvt_SingleMoveBy(deltaX, deltaY);
        }

        public void MoveTo(PointF location)
        {
            MoveTo(location.X, location.Y);
        }

        public void MoveTo(float x, float y)
        {
            PointF loc = Location;
            pvt_SingleMoveBy(x - loc.X, y - loc.Y);
        }

        public void RotateAt(float degrees, PointF fixedPt)
        {
            pvt_SingleRotateAt(degrees, fixedPt);
        }

        public void FlipHorizontalAt(PointF pt)
        {
            pvt_SingleFlipHorizontalAt(pt);
        }

        public void FlipVerticalAt(PointF pt)
        {
            pvt_SingleFlipVerticalAt(pt);
        }

        public void ScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            pvt_SingleScaleAt(scaleX, scaleY, fixedPt);
        }

        public virtual void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            using (Matrix m = GetMatrixMoveBy(deltaX, deltaY)) ApplyMatrix(m);
        }

        public virtual void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            using (Matrix m = GetMatrixRotateAt(degrees, fixedPt)) ApplyMatrix(m);
        }

        public virtual void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            using (Matrix m = GetMatrixFlipHorizontalAt(pt)) ApplyMatrix(m);
        }

        public virtual void pvt_SingleFlipVerticalAt(PointF pt)
        {
            using (Matrix m = GetMatrixFlipVerticalAt(pt)) ApplyMatrix(m);
        }

        public virtual void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            using (Matrix m = GetMatrixScaleAt(scaleX, scaleY, fixedPt)) ApplyMatrix(m);
        }

        /// <summary>
        /// Transforms the path (derived classes that keep their own matrix or points learn of it
        /// through TrackTransform), then refreshes the bounds.
        /// </summary>
        private void ApplyMatrix(Matrix m)
        {
            TrackTransform(m);
            if (m_gpath != null) m_gpath.Transform(m);
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        protected virtual void TrackTransform(Matrix m)
        {
        }

        public virtual void Apply(CyApplyToDelegate del)
        {
            del(this);
        }

        /// <summary>
        /// Splits a group into its members; a plain shape has none.
        /// </summary>
        public virtual CyShape[] Ungroup()
        {
            return null;
        }

        public virtual void AssertValid()
        {
            ZalroVio.Assert(m_zorder < 0 || m_layer == null || CyLayer.IsConsistentZorder(this));
        }
        #endregion

        #region Stretch (resize through handles)
        public virtual void pvt_PrepareStretchPreview(CyDirection direction, RectangleF rect)
        {
        }

        public virtual void pvt_PrepareStretchTransform(float deltaWidth, float deltaHeight)
        {
        }

        public virtual void pvt_StretchPreviewRefresh(float deltaWidth, float deltaHeight)
        {
        }

        public virtual void pvt_StretchPreviewRender(float deltaWidth, float deltaHeight, Graphics g)
        {
        }

        public virtual void pvt_StretchCommit()
        {
        }

        public virtual void pvt_StretchRefresh(Matrix transform)
        {
            pvt_Refresh(transform);
        }
        #endregion

        #region Editing with preview
        /// <summary>
        /// Whether an edit is under way. Shapes edited by their own handles (a curve dragged by its
        /// ends) set it while dragging; clearing it drops any pending edit.
        /// </summary>
        public bool Editing
        {
            get { return m_editMode != EditMode.None; }
            set
            {
                if (!value)
                {
                    EndEdit();
                }
                else if (m_editMode == EditMode.None)
                {
                    m_editMode = EditMode.Edit;
                }
            }
        }

        public bool DrawOriginalAndEdited
        {
            get { return m_drawOriginalAndEdited; }
        }

        /// <summary>
        /// The transform the pending edit would apply: scale, then rotation, then translation.
        /// </summary>
        protected Matrix GetEditMatrix()
        {
            Matrix m = new Matrix();
            if (m_editScale.Width != 1.0f || m_editScale.Height != 1.0f)
            {
                using (Matrix s = GetMatrixScaleAt(m_editScale.Width, m_editScale.Height, m_editScalePt))
                    m.Multiply(s, MatrixOrder.Append);
            }
            if (m_editRotation != 0.0f)
            {
                m.RotateAt(m_editRotation, m_editRotationPt, MatrixOrder.Append);
            }
            m.Translate(m_editTranslation.X, m_editTranslation.Y, MatrixOrder.Append);
            return m;
        }

        public virtual void EditStart(bool drawOriginalAndEdited)
        {
            m_editMode = EditMode.Edit;
            m_drawOriginalAndEdited = drawOriginalAndEdited;
            m_editTranslation = PointF.Empty;
            m_editRotation = 0.0f;
            m_editScale = new SizeF(1.0f, 1.0f);
        }

        /// <summary>
        /// Sets the preview to the shape moved by (deltaX, deltaY) from where it stood at
        /// EditStart.
        /// </summary>
        public virtual void EditMoveTo(float deltaX, float deltaY)
        {
            RectangleF old = EditPreviewDisplayBounds();
            if (m_editMode == EditMode.None || m_editMode == EditMode.Edit) m_editMode = EditMode.Move;
            m_editTranslation = new PointF(deltaX, deltaY);
            RefreshPreview(old);
        }

        public virtual void EditMoveBy(float deltaX, float deltaY)
        {
            EditMoveTo(m_editTranslation.X + deltaX, m_editTranslation.Y + deltaY);
        }

        public virtual void EditRotateAt(float degrees, PointF fixedPt)
        {
            RectangleF old = EditPreviewDisplayBounds();
            m_editMode = EditMode.Rotate;
            m_editRotation = degrees;
            m_editRotationPt = fixedPt;
            RefreshPreview(old);
        }

        /// <summary>
        /// Multiplies the preview scale by (scaleX, scaleY) about fixedPt.
        /// </summary>
        public virtual void EditScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            RectangleF old = EditPreviewDisplayBounds();
            m_editMode = EditMode.Scale;
            m_editScale = new SizeF(m_editScale.Width * scaleX, m_editScale.Height * scaleY);
            m_editScalePt = fixedPt;
            RefreshPreview(old);
        }

        /// <summary>
        /// Sets the preview scale to (scaleX, scaleY) about fixedPt.
        /// </summary>
        public virtual void EditScaleTo(float scaleX, float scaleY, PointF fixedPt)
        {
            RectangleF old = EditPreviewDisplayBounds();
            m_editMode = EditMode.ScaleTo;
            m_editScale = new SizeF(scaleX, scaleY);
            m_editScalePt = fixedPt;
            RefreshPreview(old);
        }

        /// <summary>
        /// Applies the pending edit to the shape and ends editing.
        /// </summary>
        public virtual void EditCommit()
        {
            RectangleF old = EditPreviewDisplayBounds();
            SizeF scale = m_editScale;
            PointF scalePt = m_editScalePt;
            float rotation = m_editRotation;
            PointF rotationPt = m_editRotationPt;
            PointF translation = m_editTranslation;
            EndEdit();
            if (scale.Width != 1.0f || scale.Height != 1.0f) pvt_SingleScaleAt(scale.Width, scale.Height, scalePt);
            if (rotation != 0.0f) pvt_SingleRotateAt(rotation, rotationPt);
            if (translation.X != 0.0f || translation.Y != 0.0f) pvt_SingleMoveBy(translation.X, translation.Y);
            InvalidateWorld(old);
        }

        public virtual void EditCancel()
        {
            RectangleF old = EditPreviewDisplayBounds();
            EndEdit();
            InvalidateWorld(old);
            InvalidateWorld(m_maxDisplayBounds);
        }

        private void EndEdit()
        {
            m_editMode = EditMode.None;
            m_drawOriginalAndEdited = false;
            m_editTranslation = PointF.Empty;
            m_editRotation = 0.0f;
            m_editScale = new SizeF(1.0f, 1.0f);
        }

        /// <summary>
        /// Draws the edit preview: the shape through the pending transform, in the editing style.
        /// </summary>
        public virtual void EditDraw(PaintEventArgs e)
        {
            GraphicsState state = e.Graphics.Save();
            using (Matrix m = new Matrix())
            {
                if (m_editRotation != 0.0f) m.RotateAt(m_editRotation, m_editRotationPt, MatrixOrder.Append);
                m.Translate(m_editTranslation.X, m_editTranslation.Y, MatrixOrder.Append);
                // The transform is set whole: Mono's MultiplyTransform also moves the clip on the
                // screen when the view is zoomed, and a moved preview was drawn only in part.
                using (Matrix g = e.Graphics.Transform)
                {
                    g.Multiply(m, MatrixOrder.Prepend);
                    e.Graphics.Transform = g;
                }
            }
            ApplyScaleEditMode(e.Graphics);
            // The clip is handed on where the shape stands before the edit: a group draws only
            // the parts that meet it (a preview away from its shape was not drawn).
            using (Matrix back = GetEditMatrix())
            {
                back.Invert();
                using (PaintEventArgs moved = new PaintEventArgs(e.Graphics,
                    CyGfxMethods.ExpandForRefresh(CyGfxMethods.MakeWidthHeightPositive(CyGfxMethods.ApplyTransform(back, e.ClipRectangle)))))
                {
                    pvt_Draw(moved, StyleEditing ?? CurrentStyle);
                }
            }
            e.Graphics.Restore(state);
        }

        /// <summary>
        /// Adds the pending scale to the graphics transform while the preview is drawn. Shapes
        /// whose preview must not be scaled (text) override it with nothing.
        /// </summary>
        protected virtual void ApplyScaleEditMode(Graphics g)
        {
            if (m_editScale.Width != 1.0f || m_editScale.Height != 1.0f)
            {
                using (Matrix s = GetMatrixScaleAt(m_editScale.Width, m_editScale.Height, m_editScalePt))
                    g.MultiplyTransform(s, MatrixOrder.Prepend);
            }
        }

        /// <summary>
        /// The edit bounds the shape would have after the pending edit.
        /// </summary>
        public virtual RectangleF EditPreviewEditBounds()
        {
            return PreviewEditRectangle(EditBounds);
        }

        /// <summary>
        /// A world rectangle moved through the pending edit.
        /// </summary>
        public RectangleF PreviewEditRectangle(RectangleF rect)
        {
            if (!Editing) return rect;
            using (Matrix m = GetEditMatrix())
            {
                return CyGfxMethods.MakeWidthHeightPositive(CyGfxMethods.ApplyTransform(m, rect));
            }
        }

        private RectangleF EditPreviewDisplayBounds()
        {
            return PreviewEditRectangle(m_maxDisplayBounds);
        }

        private void RefreshPreview(RectangleF oldPreview)
        {
            InvalidateWorld(oldPreview);
            InvalidateWorld(EditPreviewDisplayBounds());
            if (!m_drawOriginalAndEdited) InvalidateWorld(m_maxDisplayBounds);
        }
        #endregion

        #region Mouse and key events (forwarded by the canvas)
        public virtual void pvt_OnMouseEnter(EventArgs e) { CyBasic.RaiseEvent(MouseEnter, this, e); }
        public virtual void pvt_OnMouseLeave(EventArgs e) { CyBasic.RaiseEvent(MouseLeave, this, e); }
        public virtual void pvt_OnMouseHover(EventArgs e) { CyBasic.RaiseEvent(MouseHover, this, e); }
        public virtual void pvt_OnClick(EventArgs e) { CyBasic.RaiseEvent(Click, this, e); }

        public virtual void pvt_OnDoubleClick(EventArgs e)
        {
            MouseEventHandler handler = DoubleClick;
            if (handler != null)
            {
                handler(this, e as MouseEventArgs ?? new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            }
        }

        public virtual void pvt_OnMouseClick(MouseEventArgs e) { MouseEventHandler h = MouseClick; if (h != null) h(this, e); }
        public virtual void pvt_OnMouseDoubleClick(MouseEventArgs e) { MouseEventHandler h = MouseDoubleClick; if (h != null) h(this, e); }
        public virtual void pvt_OnMouseDown(MouseEventArgs e) { MouseEventHandler h = MouseDown; if (h != null) h(this, e); }
        public virtual void pvt_OnMouseMove(MouseEventArgs e) { MouseEventHandler h = MouseMove; if (h != null) h(this, e); }
        public virtual void pvt_OnMouseUp(MouseEventArgs e) { MouseEventHandler h = MouseUp; if (h != null) h(this, e); }
        public virtual void pvt_OnKeyDown(KeyEventArgs e) { KeyEventHandler h = KeyDown; if (h != null) h(this, e); }
        public virtual void pvt_OnKeyUp(KeyEventArgs e) { KeyEventHandler h = KeyUp; if (h != null) h(this, e); }
        public virtual void pvt_OnKeyPress(KeyPressEventArgs e) { KeyPressEventHandler h = KeyPress; if (h != null) h(this, e); }
        public virtual void pvt_OnPreviewKeyDown(PreviewKeyDownEventArgs e) { PreviewKeyDownEventHandler h = PreviewKeyDown; if (h != null) h(this, e); }

        public virtual void pvt_OnBeforeShowContextmenuStrip(BeforeShowContextMenuStripEventArgs e)
        {
            EventHandler<BeforeShowContextMenuStripEventArgs> h = BeforeShowContextMenuStrip;
            if (h != null) h(this, e);
        }
        #endregion

        #region Edit handles
        public virtual IEnumerable<ICyEditHandle> GetEditHandles()
        {
            return new ICyEditHandle[0];
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            if (m_disposed) return;
            m_disposed = true;
            if (wasUser && m_gpath != null)
            {
                m_gpath.Dispose();
                m_gpath = null;
            }
        }
        #endregion
    }
}
