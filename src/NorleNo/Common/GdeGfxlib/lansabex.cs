/*
 * Provides a style registry and several drawable shapes for a canvas-based graphics layer.
 * CyArtSupplies keeps one instance of each CyStyle by using the style itself as the dictionary
 * key, so registering an equal style hands back the instance already held. Its serialization hooks
 * flatten the dictionary into an array before writing and rebuild it by re-registering each
 * element on load. CyRoundRectShape and CyBitmapShape keep untransformed geometry plus a CyMatrix
 * of applied transforms, and rebuild their GraphicsPath from these at construction or after
 * deserialization before refreshing bounds. CyGroupedShape routes input events, tooltip text, edit
 * handles and local-edit permission to its active subshape. CyTableShape builds a grid of
 * CyCellShape children, each a rectangle plus inset text, and can light up a whole row, column or
 * table when one cell is active.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;

using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    ///////////////////////////////////////////////////////////////////////////
    // CyArtSupplies
    ///////////////////////////////////////////////////////////////////////////
    [Guid("3B86FA3C-8846-4bff-B3F9-1831F735B142"), CySerializable(Version = 1u), CyTypeMapper]
    public class CyArtSupplies : IDisposable
    {
        // list used for serialization, only valid during V2 serialization
        private CyStyle[] m_serData = null;

        /// <summary>
        /// Maps each registered style to itself so TryGetValue can return the stored instance for
        /// an equal key; it is excluded from serialization and travels through m_serData or a
        /// custom field instead.
        /// </summary>
        [CyNonSerializable]
        private Dictionary<CyStyle, CyStyle> m_styles = new Dictionary<CyStyle, CyStyle>();
        /// <summary>
        /// Field initializers still run here, so m_styles starts as an empty dictionary until one
        /// of the fixup hooks replaces it.
        /// </summary>
        protected CyArtSupplies(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
        public CyArtSupplies()
        {
        }
        public int Count { get { return m_styles.Count; } }
        /// <summary>
        /// Wraps the outline and fill in a new CyStyle and registers it, so the caller may receive
        /// an already registered equal style rather than the one just created.
        /// </summary>
        public CyStyle RegisterStyle(CyPen outline, CyBrush fill)
        {
            return RegisterStyle(new CyStyle(outline, fill));
        }
        /// <summary>
        /// Returns the instance callers should keep: null passes straight through, a style already
        /// owned by this registry is returned at once, an equal style already stored is returned in
        /// place of the argument, and only otherwise is the argument adopted and stored.
        /// </summary>
        public CyStyle RegisterStyle(CyStyle style)
        {
            if (style == null || ReferenceEquals(style.pvt_Parent, this)) return style;
            CyStyle oldval;
            // When an equal but different instance is already stored, the argument is not adopted
            // and its pvt_Parent is left as it was.
            if (m_styles.TryGetValue(style, out oldval)) return oldval;
            // Setting the parent before adding lets a later call with the same instance return at
            // the first check without a dictionary lookup.
            style.pvt_Parent = this;
            m_styles.Add(style, style);
            return style;
        }
        #region Serialization
        /// <summary>
        /// Before a V2 write, copies the dictionary values into m_serData, because m_styles itself
        /// is marked non-serializable; AfterSerializeV2 clears the array again.
        /// </summary>
        [CyOnBeforeSerializationV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void BeforeSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // move the dictionary list to a flat array
            CyStyle [] temp = new CyStyle[m_styles.Count];
            // The array is sized to m_styles.Count, so count fills every slot exactly once during
            // the loop.
            int count = 0;
            foreach (CyStyle val in m_styles.Values)
            {
                temp[count] = val;
                ++count;
            }
            m_serData = temp;
        }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnAfterSerializationV2]
        private void AfterSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // Drops the snapshot after the write so the array does not keep the styles referenced.
            m_serData = null;
        }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        private void FixUpV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            FixUp(m_serData);
            m_serData = null;
        }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnBeforeSerialization]
        private void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd)
        {
            // move the dictionary list to a flat array
            CyStyle[] temp = new CyStyle[m_styles.Count];
            int count = 0;
            foreach (CyStyle val in m_styles.Values)
            {
                temp[count] = val;
                ++count;
            }
            id.SetCustomField(cd, "cyartsupplies_list", temp);
        }
        [CyOnDeserializationFixup]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void FixUp(CyInstanceDesc id, CyClassDesc cd)
        {
            // Reads back the array stored under the same key by BeforeSerialize; the cast requires
            // that field to hold a CyStyle array.
            CyStyle[] temp = (CyStyle[]) id.GetCustomField(cd, "cyartsupplies_list");
            FixUp(temp);
        }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void FixUp(CyStyle[] styles)
        {
            // Replaces the dictionary with one sized for the array, then passes each element
            // through RegisterStyle, so equal entries collapse to the first one seen and null
            // elements are not added.
            m_styles = new Dictionary<CyStyle, CyStyle>(styles.Length);
            foreach (CyStyle style in styles) RegisterStyle(style);
        }

        #endregion // Serialization
        
        #region Destructor support
        /// <summary>
        /// Only a user Dispose drops the dictionary; the finalizer path touches no managed objects.
        /// After a user Dispose, m_styles is null, so Count and RegisterStyle can no longer be
        /// used.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser) m_styles = null;
        }
        public void Dispose()
        {
			Dispose(true);
			// The finalizer is skipped because Dispose(true) has already run.
			GC.SuppressFinalize(this);
        }
        ~CyArtSupplies() { Dispose(false); }
        #endregion // Destructor support
    }

    ///////////////////////////////////////////////////////////////////////////
    // CyRoundRectShape
    ///////////////////////////////////////////////////////////////////////////
    [Guid("2c32e7ae-a33d-40d9-bb52-8ae5c4e9f0f0"), CySerializable, CyTypeMapper]
    public class CyRoundRectShape : CyShape
    {
        /// <summary>
        /// m_location, m_size and m_radius describe the untransformed rounded rectangle, and
        /// m_transform holds the transforms applied through TrackTransform; the path is always
        /// rebuilt from all four.
        /// </summary>
        CyPointF m_location;
        CySizeF m_size;
        float m_radius;
        CyMatrix m_transform;

        #region Constructor support
        /// <summary>
        /// The archive constructor builds no path; FixUpV2 builds it once the fields are restored.
        /// </summary>
        protected CyRoundRectShape(CyArchiver ar) : base(ar) {}
        private CyRoundRectShape() { DrawRoundRect(); }
        /// <summary>
        /// The rectangle and radius are kept in local coordinates and the path is built at once;
        /// for example (0, 0, 100, 50, 10) gives a 100 by 50 outline whose corners are quarter
        /// circles of radius 10.
        /// </summary>
        public CyRoundRectShape(float x, float y, float width, float height, float radius)
        {
            m_location = new CyPointF(x, y);
            m_size = new CySizeF(new SizeF(width, height));
            m_radius = radius;
            m_transform = new CyMatrix();
            DrawRoundRect();
        }
        public CyRoundRectShape(PointF location, float width, float height, float radius) : this(location.X, location.Y, width, height, radius)
        {}
        public CyRoundRectShape(PointF location, SizeF size, float radius) : this(location.X, location.Y, size.Width, size.Height, radius)
        {}
        public CyRoundRectShape(RectangleF rect, float radius) : this(rect.X, rect.Y, rect.Width, rect.Height, radius)
        {}
        /// <summary>
        /// Builds new wrapper objects from the source's location, size and transform values, then
        /// rebuilds the path for the clone.
        /// </summary>
        protected CyRoundRectShape(CyRoundRectShape src, ICyCloneHelper helper) : base(src, helper)
        {
            m_location = new CyPointF(src.m_location.PointF);
            m_size = new CySizeF(src.m_size.SizeF);
            m_radius = src.m_radius;
            m_transform = new CyMatrix(src.m_transform);
            DrawRoundRect();
        }
        /// <summary>
        /// Builds one closed figure clockwise from the top-left corner: each corner is a 90-degree
        /// arc inside a 2r by 2r box, joined by straight edges. With x=0, y=0, width=100,
        /// height=50, radius=10, the top-left arc sits in box (0,0,20,20), the top edge runs from
        /// (10,0) to (90,0), and the top-right arc box is (80,0,20,20).
        /// </summary>
        private void DrawRoundRect()
        {
            // The old path is disposed first because GraphicsPath holds a GDI+ handle and this
            // method runs again from the fixup hook.
            if (m_gpath != null) m_gpath.Dispose();
            m_gpath = new GraphicsPath();
            float x = m_location.X;
            float y = m_location.Y;
            float width, height, radius;
            width = m_size.SizeF.Width;
            height = m_size.SizeF.Height;
            radius = m_radius;

            // top left
            m_gpath.StartFigure();
            // GDI+ angles are in degrees measured clockwise from the positive x axis, so starting
            // at 180 and sweeping 90 traces the top-left quarter circle.
            m_gpath.AddArc(x, y, 2 * radius, 2 * radius, (float) 180.0, (float)90.0);
            m_gpath.AddLine(x + radius, y, x + width - radius, y);

            // top right
            m_gpath.AddArc(x + width - 2 * radius, y, 2 * radius, 2 * radius, (float)270.0, (float)90.0);
            m_gpath.AddLine(x + width, y + radius, x + width, y + height - radius);

            // bottom right
            m_gpath.AddArc(x + width - 2 * radius, y + height - 2 * radius, 2 * radius, 2 * radius, (float)0.0, (float)90.0);
            m_gpath.AddLine(x + width - radius, y + height, x + radius, y + height);

            // bottom left
            m_gpath.AddArc(x, y + height - 2 * radius, 2 * radius, 2 * radius, (float)90.0, (float)90.0);
            m_gpath.AddLine(x, y + height - radius, x, y + radius);

            m_gpath.CloseFigure();
            // The transform is applied only after the figure is closed, so the stored rectangle
            // and radius stay untransformed and the matrix alone carries moves, scales or
            // rotations.
            m_gpath.Transform(m_transform.Matrix);
            pvt_SetBoundsAndRefresh();
        }
        #endregion // Constructor support

        #region Serialization
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyClonerV2]
        private CyRoundRectShape Cloner(ICyCloneHelper helper)
        {
            CyRoundRectShape clone = new CyRoundRectShape(this, helper);
            return clone;
        }
        #endregion // Serialization

        // properties
        public override PointF Location { get { return m_location.PointF; } }

        public override RectangleF pvt_CalcEditBounds() { return CalcEditBoundsFromGPath(m_gpath); }
        public override RectangleF pvt_CalcDisplayBounds(CyStyle style) { return CalcMaxDisplayBoundsFromGPath(m_gpath, style); }
        /// <summary>
        /// The shape exposes no edit handles, so it can only be changed as a whole.
        /// </summary>
        public override IEnumerable<ICyEditHandle> GetEditHandles() { return new ICyEditHandle[0]; }
        public override string UserFriendlyIdentification { get { return string.Format("Rounded Rectangle [{0}]", CyBasic.ToString(EditBounds, 1)); } }

        // overrides
        protected override void TrackTransform(Matrix m)
        {
            // Multiplies the Matrix obtained from m_transform by m with MatrixOrder.Append, so m
            // takes effect after the transforms already recorded.
            Matrix t = m_transform.Matrix;
            t.Multiply(m, MatrixOrder.Append);
        }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        private void FixUpV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            DrawRoundRect();
        }
    }

    ///////////////////////////////////////////////////////////////////////////
    // CyBitmapShape
    ///////////////////////////////////////////////////////////////////////////
    [CyTypeMapper, CySerializable(Version = 1u), Guid("D6346CAA-8972-4673-BE84-C18A32C7C943")]
    public class CyBitmapShape : CyShape
    {
        /// <summary>
        /// m_bitmap is the image, m_rect its untransformed placement, and m_transform the
        /// transforms applied through TrackTransform.
        /// </summary>
        CyBitmap m_bitmap;
        CyMatrix m_transform;
        CyRectangleF m_rect;

        #region Constructor support
        protected string ComputeImageChecksum() { return m_bitmap.ComputeMd5Checksum(); }
        protected CyBitmapShape(CyArchiver ar) : base(ar) {}
        /// <summary>
        /// Places the image at its natural pixel size: a 64 by 32 image at (10,20) gets bounds
        /// (10,20,64,32).
        /// </summary>
        public CyBitmapShape(Image imagefile, PointF loc) : this(imagefile, new RectangleF(loc.X, loc.Y, imagefile.Width, imagefile.Height))
        {
        }
        /// <summary>
        /// The path is just the bounds rectangle; no transform is applied here, unlike in
        /// DeserializationFixup.
        /// </summary>
        public CyBitmapShape(Image imagefile, RectangleF bounds)
        {
            m_bitmap = new CyBitmap(imagefile);
            m_transform = new CyMatrix();
            m_rect = new CyRectangleF(bounds);
            m_gpath = new GraphicsPath();
            m_gpath.AddRectangle(Rectangle);
            pvt_SetBoundsAndRefresh();
        }
        protected CyBitmapShape(CyBitmapShape src, ICyCloneHelper helper) : base(src, helper)
        {
            // The bitmap comes from the clone helper rather than being constructed here, while
            // m_rect is assigned straight from the source field.
            m_bitmap = (CyBitmap) helper.GetClonedItem(src.m_bitmap);
            m_transform = new CyMatrix(src.m_transform);
            m_rect = src.m_rect;
        }
        #endregion // Constructor support

        #region Serialization
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyClonerV2]
        private CyBitmapShape Cloner(ICyCloneHelper helper)
        {
            CyBitmapShape clone = new CyBitmapShape(this, helper);
            return clone;
        }
        #endregion // Serialization

        #region Protected properties
        // protected properties
        RectangleF Rectangle { get { return m_rect.RectangleF; } }
        Matrix Transform { get { return m_transform.Matrix; } }
        public override string UserFriendlyIdentification { get { return string.Format("Image [{0}]", CyBasic.ToString(EditBounds, 1)); } }

        #endregion
        #region Public methods
        // public methods
        public override PointF Location { get { return CyGfxMethods.ApplyTransform(Transform, Rectangle).Location; } }

        #endregion
        #region Overrides
		// overrides
        public override RectangleF pvt_CalcEditBounds() { return m_gpath.GetBounds(); }
        /// <summary>
        /// Widens the path bounds by the outline pen of the given style, or by the default style's
        /// outline when the style or its outline is null; the identity matrix means the path is
        /// measured as it already stands.
        /// </summary>
        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            if (style != null && style.Outline != null) return m_gpath.GetBounds(CyGfxMethods.IdentityMatrix, style.Outline);
            return m_gpath.GetBounds(CyGfxMethods.IdentityMatrix, CyGfxMethods.DefaultStyle.Outline);
        }
		/// <summary>
		/// Hit testing uses the rectangular MaxHitTestBounds rather than the image, so any point
		/// inside those bounds counts as a hit.
		/// </summary>
		public override bool IsHitting(PointF pt_world) { return MaxHitTestBounds.Contains(pt_world); }
        protected override void TrackTransform(Matrix m)
        {
            Transform.Multiply(m, MatrixOrder.Append);
        }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixup, CyOnDeserializationFixupV2]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            m_gpath = new GraphicsPath();
            m_gpath.AddRectangle(Rectangle);
            m_gpath.Transform(Transform);
            pvt_SetBoundsAndRefresh();
        }
        /// <summary>
        /// Draws only when Visible. Matrix.Multiply defaults to prepend order, so the shape's
        /// transform is applied to the image before the device's existing transform; the bitmap is
        /// then drawn into the untransformed rectangle.
        /// </summary>
        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            if (Visible)
            {
                GraphicsState graphicsstate = e.Graphics.Save();
                // Graphics.Transform returns a copy, so the copy is changed, assigned back, and
                // disposed once the assignment has taken it.
                Matrix tempmtx = e.Graphics.Transform;
                tempmtx.Multiply(Transform);
                e.Graphics.Transform = tempmtx;
                tempmtx.Dispose();
                e.Graphics.DrawImage(m_bitmap.Bitmap, Rectangle);
                // Restoring the saved state undoes the transform change for whatever the canvas
                // draws next.
                e.Graphics.Restore(graphicsstate);
            }
        }
        /// <summary>
        /// The bitmap is disposed only on a user Dispose; the base class then finishes the cleanup.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser && m_bitmap != null) m_bitmap.Dispose();
            base.Dispose(wasUser);
        }
        #endregion // Overrides
    }

    // A shape which groups one or more GdeShape together.
    [CyTypeMapper, CySerializable(Version = 1u), Guid("27504A81-0637-4b83-A4AD-50C27FD5E4FD")]
    public class CyGroupedShape : CyCompositeShape
    {
        /// <summary>
        /// Not serialized, so the field initializer makes a deserialized group start with local
        /// edits allowed.
        /// </summary>
        [CyNonSerializable]
        private bool m_supportLocalEdits = true;

        #region Constructors and cloning
		// constructors and cloning
        protected CyGroupedShape(CyArchiver ar) : base(ar) {}
        public CyGroupedShape()
        {}
        public CyGroupedShape(params CyShape[] shapes) : base(shapes)
        {
        }
        public CyGroupedShape(CyGroupedShape src, ICyCloneHelper helper) : base(src, helper)
        {
        }
        #endregion // Constructors and cloning

        #region Protected callbacks
		// protected callbacks
        protected override void OnActiveShapeChanged(CyShape oldLastShapeHit, CyShape newLastShapeHit)
        {
            // When the hit subshape changes, the old one loses the tooltip, gets a leave event and
            // loses its active flag before the new one gets the tooltip, an enter event and the
            // active flag; either argument may be null, and tooltips are touched only when a
            // canvas is attached.
            if (oldLastShapeHit != null)
            {
                if (Canvas != null)
                    Canvas.ForceToolTipStop();
                oldLastShapeHit.pvt_OnMouseLeave(EventArgs.Empty);
                oldLastShapeHit.pvt_Active = false;
            }
            if (newLastShapeHit != null)
            {
                if (Canvas != null)
                    Canvas.ForceToolTipStart();
                newLastShapeHit.pvt_OnMouseEnter(EventArgs.Empty);
                newLastShapeHit.pvt_Active = true;
            }
        }
        #endregion // Protected callbacks

        #region Protected methods
        // protected methods
        public override bool ForwardEvents { get { return true; } set { } }
        protected override void ForwardMouseEnter(EventArgs e)
        {
            // await an event by one of the subshapes
        }
        protected override void ForwardMouseLeave(EventArgs e)
        {
            // await an event by one of the subshapes
        }
        protected override void ForwardMouseHover(EventArgs e)
        {
            // Each Forward method from here on passes the event only to the current ActiveSubshape
            // and drops it when no subshape is active.
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnMouseHover(e);
        }
        protected override void ForwardBeforeShowContextmenuStrip(BeforeShowContextMenuStripEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnBeforeShowContextmenuStrip(e);
        }
        protected override void ForwardClick(EventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnClick(e);
        }
        protected override void ForwardDoubleClick(EventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnDoubleClick(e);
        }
        protected override void ForwardKeyDown(KeyEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnKeyDown(e);
        }
        protected override void ForwardKeyPress(KeyPressEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnKeyPress(e);
        }
        protected override void ForwardKeyUp(KeyEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnKeyUp(e);
        }
        protected override void ForwardMouseClick(MouseEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnMouseClick(e);
        }
        protected override void ForwardMouseDoubleClick(MouseEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnMouseDoubleClick(e);
        }
        protected override void ForwardMouseDown(MouseEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnMouseDown(e);
        }
        protected override void ForwardMouseMove(MouseEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnMouseMove(e);
        }
        protected override void ForwardMouseUp(MouseEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnMouseUp(e);
        }
        protected override void ForwardPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            CyShape activeSubshape = ActiveSubshape;
            if (activeSubshape != null) activeSubshape.pvt_OnPreviewKeyDown(e);
        }
        #endregion // Protected methods

        #region Public properties
		// public properties
        public override string ToolTipText
        {
            get
            {
                // Shows the active subshape's tooltip, or an empty string when none is active;
                // assigned values are discarded.
                CyShape subshape_hit = ActiveSubshape;
                if (subshape_hit != null) return subshape_hit.ToolTipText;
                return string.Empty;
            }
            set { }
        }
		#endregion

        #region Protected properties
		// internal/protected propeties
        protected override void UpdateActiveStateOfSubshapes()
        {
            // don't do anything. Let the subshapes have whatever active state they are in (done in OnMouseEnter/Leave when we notice something changes)
        }
		#endregion

        #region Public methods
		// public methods
        public bool SupportLocalEdits
        {
            get { return m_supportLocalEdits; }
            set { m_supportLocalEdits = value; }
        }
        public override bool CanEditLocally
        {
            get 
            {
                CyShape shape = ActiveSubshape;
                // All four conditions must hold: the group allows local edits, a subshape is
                // active, and that subshape can both edit locally and is editable.
                return SupportLocalEdits && shape != null && shape.CanEditLocally && shape.Editable;
            }
        }
		#endregion

        #region Overrides
		// overrides
        public override IEnumerable<ICyEditHandle> GetEditHandles()
        {
            // Returns a new list that stays empty unless the active subshape can edit locally and
            // is editable; unlike CanEditLocally, SupportLocalEdits is not checked here.
            List<ICyEditHandle> handles = new List<ICyEditHandle>();

            // only try if we are editing semi-locally (i.e. if we are here)
            CyShape shape = ActiveSubshape;
            if (shape != null && shape.CanEditLocally && shape.Editable) handles.AddRange(shape.GetEditHandles());
            
            return handles;
        }
        #endregion

    }

    #region CyTableShape
    ///////////////////////////////////////////////////////////////////////////
    // CyTableShape
    ///////////////////////////////////////////////////////////////////////////
    [Guid("DFB86318-0616-4fa6-B870-5808C2B16929"), CySerializable(Version = 1u), CyTypeMapper]
    public class CyTableShape : CyGroupedShape
    {
        /// <summary>
        /// The three flags choose table, column or row activation. The counts are set by the layout
        /// constructor, and m_lastActiveRow and m_lastActiveCol remember the cell last seen in
        /// OnActiveShapeChanged, with -1 meaning none.
        /// </summary>
        bool m_activateEntireRow = false;
        bool m_activateEntireColumn = false;
        bool m_activateEntireTable = false;
        int m_rowCount;
        int m_columnCount;
        int m_lastActiveRow = -1;
        int m_lastActiveCol = -1;
        protected CyTableShape(CyArchiver ar) : base(ar) {}


        #region TableShape specfic classes
        /// <summary>
        /// Describes one cell's text, font, padding, format and styles for the table constructor;
        /// the fields are read-only and hold the references as given.
        /// </summary>
        public class CyTableShapeCell
        {
            public readonly string Text;
            public readonly Font Font;
            public readonly Padding InnerPadding;
            public readonly StringFormat Format;
            public readonly CyStyle[] CellStyles;
            public readonly CyStyle[] TextStyles;
            /// <summary>
            /// Zero padding used by the constructor that takes no padding.
            /// </summary>
            private static readonly Padding DefaultPadding = new Padding(0);

            public CyTableShapeCell(string text, Font font, StringFormat format, CyStyle[] cellStyles, CyStyle[] textStyles)
                : this(text, font, DefaultPadding, format, cellStyles, textStyles) { }

            public CyTableShapeCell(string text, Font font, Padding innerPadding, StringFormat format, CyStyle[] cellStyles, CyStyle[] textStyles)
            {
                Text = text;
                Font = font;
                InnerPadding = innerPadding;
                Format = format;
                CellStyles = cellStyles;
                TextStyles = textStyles;
            }

            protected CyTableShapeCell(CyArchiver ar)
            {
                ZalroVio.SuppressUnused(ar);
            }
        }

        /// <summary>
        /// Width plus the gap to the next column; the row class below pairs height with the gap
        /// below the row.
        /// </summary>
        public class CyTableShapeColumnInfo
        {
            public readonly float Width;
            public readonly float RightMargin;
            public CyTableShapeColumnInfo(float width, float rightMargin) { Width = width; RightMargin = rightMargin; }
        }
        public class CyTableShapeRowInfo
        {
            public readonly float Height;
            public readonly float BottomMargin;
            public CyTableShapeRowInfo(float height, float bottomMargin) { Height = height; BottomMargin = bottomMargin; }
        }

        #endregion // TableShape specfic classes

        #region Constructors and cloning
        // constructors and cloning
        public CyTableShape(PointF location, IEnumerable<CyTableShapeColumnInfo> columns, IEnumerable<CyTableShapeRowInfo> rows, Dictionary<int, Dictionary<int, CyTableShapeCell>> cells)
        {
            // Lays out cells column by column, and cells is indexed first by column and then by
            // row, so every pair must be present or the dictionary indexer throws. With widths 40
            // and 60, right margins 5, row heights 20, bottom margins 2 and location (0,0), cell
            // (1,1) sits at (45,22) with size 60 by 20. rows is enumerated once per column.
            List<CyShape> subshapes = new List<CyShape>();
            int columnIndex = 0;
            float xcoord = location.X;
            foreach (CyTableShapeColumnInfo column in columns)
            {
                int rowIndex = 0;
                float ycoord = location.Y;
                foreach (CyTableShapeRowInfo row in rows)
                {
                    CyCellShape cell = new CyCellShape(cells[columnIndex][rowIndex], xcoord, ycoord, column.Width, row.Height, columnIndex, rowIndex);
                    subshapes.Add(cell);

                    ycoord += row.Height + row.BottomMargin;
                    ++rowIndex;
                }
                xcoord += column.Width + column.RightMargin;
                ++columnIndex;
                // Each column sets the same row count; with no columns it stays 0 even when rows
                // were given.
                m_rowCount = rowIndex;
            }
            m_columnCount = columnIndex;
            // All cells are added in one call after the layout finishes.
            Add(subshapes.ToArray());
        }
        public CyTableShape(CyTableShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
            // Only flags and counts are carried over; the last active row and column restart at -1
            // in the clone.
            m_activateEntireRow = src.m_activateEntireRow;
            m_activateEntireColumn = src.m_activateEntireColumn;
            m_activateEntireTable = src.m_activateEntireTable;
            m_rowCount = src.m_rowCount;
            m_columnCount = src.m_columnCount;
        }

        #endregion // Constructors and cloning

        #region Public properties
        // public properties
        public bool ActivateEntireRow
        {
            get { return m_activateEntireRow; }
            set { m_activateEntireRow = value; }
        }
        public bool ActivateEntireColumn
        {
            get { return m_activateEntireColumn; }
            set { m_activateEntireColumn = value; }
        }
        public bool ActivateEntireTable
        {
            get { return m_activateEntireTable; }
            set { m_activateEntireTable = value; }
        }
        public int ColumnCount
        {
            get { return m_columnCount; }
        }
        public int RowCount
        {
            get { return m_rowCount; }
        }
        #endregion

        #region Protected properties
        // internal/protected properties
        protected override void UpdateActiveStateOfSubshapes()
        {
            // draw all subshape outlines if the table wants full-table activation
            // and if the whole table is active, even if no subcell is directly hit
            if (ActivateEntireTable)
            {
                // Every cell mirrors the table's own Active flag before the grouped-shape base,
                // which does nothing, runs.
                foreach (CyShape shape in Shapes) shape.pvt_Active = Active;
            }
            base.UpdateActiveStateOfSubshapes();
        }
        #endregion

        #region Protected methods
        // protected methods

        /// <summary>
        /// when the active subshape changes, we have to see if the table wants to activate the entire subscolumn/subrow if one of these
        /// cells are active.
        /// </summary>
        /// <param name="oldLastShapeHit"></param>
        /// <param name="newLastShapeHit"></param>
        protected override void OnActiveShapeChanged(CyShape oldLastShapeHit, CyShape newLastShapeHit)
        {
            // The base call first moves leave/enter events, active flags and tooltips between the
            // old and new subshapes.
            base.OnActiveShapeChanged(oldLastShapeHit, newLastShapeHit);
            if (ActivateEntireTable || ActivateEntireColumn || ActivateEntireRow)
            {
                int column, row;
                // Column and row are -1 when no cell is active.
                GetActiveShapeCellInfo(out column, out row);

                CyCanvas canvas = GetAncestralCanvas();
                if (canvas != null)
                {
                    bool refreshTips = false;

                    // The last row and column are updated only while a canvas is found, so they do
                    // not change while the table is detached.
                    if (column != m_lastActiveCol)
                    {
                        m_lastActiveCol = column;
                        refreshTips = true;
                    }

                    if (row != m_lastActiveRow)
                    {
                        m_lastActiveRow = row;
                        refreshTips = true;
                    }

                    // Moving from cell (0,1) to (0,2) changes the row and restarts the tooltip; a
                    // change that keeps the same column and row stops it instead.
                    if (refreshTips)
                    {
                        canvas.ForceToolTipStart();
                    }
                    else
                    {
                        canvas.ForceToolTipStop();
                    }
                }

                // Every cell is reset to the table-wide flag first, so cells lit for a previous
                // row or column go dark unless ActivateEntireTable is set.
                foreach (CyShape shape in Shapes)
                {
                    shape.pvt_Active = ActivateEntireTable;
                }

                // With ActivateEntireRow on and active cell (2,1), cells (0,1) through
                // (ColumnCount-1,1) are switched on after the reset.
                if (column >= 0 && row >= 0)
                {
                    if (ActivateEntireColumn)
                    {
                        for (int i = 0; i < RowCount; ++i)
                        {
                            // The layout constructor creates a cell for every index below the
                            // counts, so this lookup is expected to find one.
                            CyCellShape cellShape = GetCell(column, i);
                            cellShape.pvt_Active = true;
                        }
                    }
                    if (ActivateEntireRow)
                    {
                        for (int i = 0; i < ColumnCount; ++i)
                        {
                            CyCellShape cellShape = GetCell(i, row);
                            cellShape.pvt_Active = true;
                        }
                    }
                }
            }
        }
        #endregion // Protected methods

        #region Public methods
		// public methods
        public void GetShapeCellInfoAt(PointF pt_world, out int column, out int row)
        {
            // Reports the cell under a world point, or -1 for both outputs when no CyCellShape is
            // hit.
            CyCellShape subshape_hit = this.GetSubShapeAt<CyCellShape>(pt_world);
            if (subshape_hit != null)
            {
                column = subshape_hit.Column;
                row = subshape_hit.Row;
            }
            else
            {
                column = -1;
                row = -1;
            }
        }
        public void GetActiveShapeCellInfo(out int column, out int row)
        {
            CyCellShape activeCell = ActiveSubshape as CyCellShape;
            if (activeCell != null)
            {
                column = activeCell.Column;
                row = activeCell.Row;
            }
            else
            {
                column = -1;
                row = -1;
            }
        }
        public string GetText(int column, int row)
        {
            CyCellShape cell = GetCell(column, row);
            // A missing cell yields an empty string; SetText and SetEnabled likewise do nothing
            // for indices with no cell.
            if (cell == null) return string.Empty;
            return cell.Text;
        }
        public void SetText(int column, int row, string text, string tooltip)
        {
            CyCellShape cell = GetCell(column, row);
            if (cell != null)
            {
                cell.Text = text;
                cell.ToolTipText = tooltip;
            }
        }
        public void SetEnabled(int column, int row, bool enabled)
        {
            CyCellShape cell = GetCell(column, row);
            if (cell != null)
            {
                cell.Enabled = enabled;
            }
        }
        protected CyCellShape GetCell(int column, int row)
        {
            // Linear scan over all subshapes, so each lookup costs up to rows times columns
            // comparisons; the foreach casts every subshape to CyCellShape.
            foreach (CyCellShape subshape in Shapes)
            {
                if (subshape.Column == column && subshape.Row == row) return subshape;
            }
            return null;
        }
        #endregion

        #region CyCellShape
        #region Cell Class, for a table shape
        [Guid("61E68775-CAA9-43a2-922A-CD56E683F159")]
        [CyTypeMapper, CySerializable(Version = 1u)]
        protected class CyCellShape : CyCompositeShape
        {
            readonly float m_paddingLeft, m_paddingRight, m_paddingTop, m_paddingBottom;
            readonly CyRectangleShape m_cellShape;
            readonly CyTextShape m_textShape;
            readonly int m_column;
            readonly int m_row;

            protected CyCellShape(CyArchiver ar) : base(ar) { }
            public CyCellShape(CyTableShapeCell info, float x, float y, float width, float height, int column, int row)
            {
                // Events reaching the cell are passed on to its rectangle and text parts.
                ForwardEvents = true;

                m_paddingLeft = info.InnerPadding.Left;
                m_paddingRight = info.InnerPadding.Right;
                m_paddingTop = info.InnerPadding.Top;
                m_paddingBottom = info.InnerPadding.Bottom;

                RectangleF outerrect;
                outerrect = new RectangleF(x, y, width, height);
                m_cellShape = new CyRectangleShape(outerrect);
                m_cellShape.SetAllStyles(info.CellStyles);

                RectangleF rect;
                // A cell at (10,20) of size 100 by 30 with padding 4 left and right and 2 top and
                // bottom gives a text rectangle of (14,22,92,26).
                rect = new RectangleF(x + m_paddingLeft, y + m_paddingTop, width - m_paddingLeft - m_paddingRight, height - m_paddingTop - m_paddingBottom);
                m_textShape = new CyTextShape(info.Text, rect, info.Font, info.Format);
                m_textShape.SetAllStyles(info.TextStyles);
                m_column = column;
                m_row = row;
                
                Add(m_cellShape, m_textShape);
            }
            public int Column { get { return m_column; } }
            public int Row { get { return m_row; } }
            public string Text
            {
                // Reads the text shape's DisplayText and writes through its JamDisplayText.
                get { return m_textShape.DisplayText; }
                set { m_textShape.JamDisplayText(value); }
            }
        }
        #endregion
        #endregion // CyCellShape
    }
    #endregion // CyTableShape
}
