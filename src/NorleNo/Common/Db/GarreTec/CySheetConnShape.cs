/*
 * Draws a diamond-shaped point connector on a schematic and keeps its connectivity up to date. Its
 * placement lives in one transform matrix, and the offset of that matrix is the contact point.
 * Each move, flip or rotate snaps its input to a 6-unit grid, appends a matrix, recomputes the
 * bounds and raises a shape-changed notification. When that notification sees the contact point
 * has moved, the connection node is marked dirty and the shape and its neighbours are queued as
 * merge candidates. The node exists only between AcceptConnectable and RejectConnectable. Styles
 * come from preferences chosen by terminal type, and the shape also supplies description XML,
 * tooltip text, search text and a read-only property bag.
 */
namespace NorleNo.Common.Db.GarreTec
{
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.GarreTec.Properties;
    using NorleNo.Common.GdeGfxlib;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    [CyTypeMapper]
    [CySerializable(Version=1), Guid("C5975F87-3D4D-411b-83C1-8F173CDF61BF")]
    public class CySheetConnShape : CyShape, ICyConnectable, IEnumerable<ICyConnectable>, IEnumerable, IValleRixShape, IDisposable, ICyPropEdit, ICyModelHighlightShape, IValleRixShapeWithToolTip
    {
        /// <summary>
        /// Holds the whole placement; ContactPoint, Location and Center all read its offset.
        /// </summary>
        private CyMatrix m_matrix;
        [CyNonSerializable]
        private bool m_isDot;
        [CyNonSerializable]
        private GarreTecName m_name;
        [CyNonSerializable]
        private string m_effectiveName;
        /// <summary>
        /// Serialized and copied by the clone constructor; this class only gets and sets it.
        /// </summary>
        private string m_stickyAutoName;
        /// <summary>
        /// Null until AcceptConnectable and again after RejectConnectable; enumerating neighbours
        /// needs it to be non-null.
        /// </summary>
        [CyNonSerializable]
        private CyConnNode m_connNode;
        [CyNonSerializable]
        private NorleNo.Framework.WellaTo m_framework;
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter;
        [CyNonSerializable]
        private float m_OutlineSize;
        [CyNonSerializable]
        private CyStyle m_XStyle;
        [CyNonSerializable]
        private CyStyle m_DotStyle;
        [CyNonSerializable]
        private float m_DotSize;
        /// <summary>
        /// Cache filled by pvt_CalcEditBounds and used for containment and hit tests.
        /// </summary>
        [CyNonSerializable]
        private RectangleF m_actualEditBounds;
        /// <summary>
        /// The contact point last seen by pvt_OnShapeChanged, used to detect moves.
        /// </summary>
        [CyNonSerializable]
        private PointF m_priorContactPoint;
        /// <summary>
        /// Serialized; chooses which dot and shape styles SetupStyles applies.
        /// </summary>
        private CyTermType m_type;
        [CyNonSerializable]
        private bool m_hasHighlight;
        /// <summary>
        /// The half-diagonals of the two diamonds in grid units; times the 6-unit grid they give 6
        /// and 3 world units.
        /// </summary>
        private static float outerRadius = 1f;
        private static float innerRadius = 0.5f;

        /// <summary>
        /// The move to (x, y) passes through CyGfxMethods.MoveToGridUnit with a 6-unit grid before
        /// it is appended. The type starts as digital, and the path is built here because no
        /// deserialization fixup runs.
        /// </summary>
        public CySheetConnShape(float x, float y)
        {
            this.m_name = new GarreTecName();
            this.m_matrix = new CyMatrix();
            Matrix newMatrix = CyShape.GetMatrixMoveBy(x, y);
            CyGfxMethods.MoveToGridUnit(6f, newMatrix);
            this.TransformMultiply(newMatrix, MatrixOrder.Append);
            this.m_type = CyTermType.DIGITAL;
            this.m_gpath = new GraphicsPath();
            this.PopulateGraphicsPath(this.m_gpath);
        }

        /// <summary>
        /// The path object is created here but only filled in DeserializationFixup, after the
        /// matrix has been restored.
        /// </summary>
        protected CySheetConnShape(CyArchiver ar) : base(ar)
        {
            this.m_name = new GarreTecName();
            this.InitNonSerializable();
        }

        private void InitNonSerializable()
        {
            this.m_gpath = new GraphicsPath();
        }

        /// <summary>
        /// Copies the matrix, sticky name and type; the connection node, effective name, styles and
        /// highlight start empty.
        /// </summary>
        protected CySheetConnShape(CySheetConnShape src, ICyCloneHelper helper) : base(src, helper)
        {
            this.m_name = new GarreTecName();
            this.InitNonSerializable();
            this.m_matrix = new CyMatrix(src.m_matrix);
            this.m_stickyAutoName = src.m_stickyAutoName;
            this.m_type = src.m_type;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyClonerV2]
        private CySheetConnShape Cloner(ICyCloneHelper helper)
        {
            return new CySheetConnShape(this, helper);
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the cached ActualEditBounds, so pvt_CalcEditBounds must have run first.
        /// </summary>
        public override bool ContainedIn(RectangleF rect)
        {
            return rect.Contains(this.ActualEditBounds);
        }

        /// <summary>
        /// Seeds the prior contact point so the first shape change after loading is not taken for a
        /// move, then builds the path and recomputes the bounds.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixup]
        private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
            this.m_priorContactPoint = this.ContactPoint;
            this.PopulateGraphicsPath(this.m_gpath);
            base.pvt_SetBoundsAndRefresh();
        }

        /// <summary>
        /// Neighbours come from the connection node; with no node this throws
        /// NullReferenceException.
        /// </summary>
        public IEnumerator<ICyConnectable> GetEnumerator()
        {
            return this.m_connNode.pvt_GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public IEnumerator<ICyConnectable> GetScrumEnumerator()
        {
            return this.m_connNode.GetScrumEnumerator();
        }

        /// <summary>
        /// The delegate adds the effective name, the type and the contact location to a
        /// SheetConnector element.
        /// </summary>
        public void WriteDescription(XmlWriter writer)
        {
            Action oElementWriterFunc = delegate {
                writer.WriteAttributeString("effectiveName", this.EffectiveName);
                writer.WriteAttributeString("type", this.m_type.ToString());
                CyDescriptionFileWriter.WriteLocationElement(writer, this.ContactPoint);
            };
            CyDescriptionFileWriter.WriteDescription(writer, this, "SheetConnector", oElementWriterFunc);
        }

        /// <summary>
        /// Local coordinates centred on the origin. The outer closed diamond has corners (0,6),
        /// (6,0), (0,-6) and (-6,0); the inner one has corners at ±3.
        /// </summary>
        private void PopulateGraphicsPath(GraphicsPath gp)
        {
            float unit = 6f;
            gp.AddLine(0f, outerRadius * unit, outerRadius * unit, 0f);
            gp.AddLine(outerRadius * unit, 0f, 0f, -outerRadius * unit);
            gp.AddLine(0f, -outerRadius * unit, -outerRadius * unit, 0f);
            gp.CloseFigure();
            gp.AddLine(0f, innerRadius * unit, innerRadius * unit, 0f);
            gp.AddLine(innerRadius * unit, 0f, 0f, -innerRadius * unit);
            gp.AddLine(0f, -innerRadius * unit, -innerRadius * unit, 0f);
            gp.CloseFigure();
        }

        /// <summary>
        /// Uses the axis-aligned cached bounds, not the diamond path itself.
        /// </summary>
        public override bool IntersectsWith(RectangleF rect)
        {
            return this.ActualEditBounds.IntersectsWith(rect);
        }

        public override bool IsHitting(PointF pt_world)
        {
            return this.ActualEditBounds.Contains(pt_world);
        }

        /// <summary>
        /// Multiply prepends MyTransform, so local coordinates are first placed by the shape and
        /// then mapped by the existing graphics transform. The diamond is drawn with the passed
        /// style, while the dot and the X use the shape's own styles, which are set up lazily if
        /// either is missing.
        /// </summary>
        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            GraphicsState state = e.Graphics.Save();
            Matrix matrix = e.Graphics.Transform;
            matrix.Multiply(this.MyTransform);
            e.Graphics.Transform = matrix;
            if (style.Fill != null)
            {
                e.Graphics.FillPath(style.Fill, this.m_gpath);
            }
            if (style.Outline != null)
            {
                e.Graphics.DrawPath(style.Outline, this.m_gpath);
            }
            if ((this.XStyle == null) || (this.DotStyle == null))
            {
                this.SetupStyles();
            }
            if (this.IsDot1)
            {
                // A circle of diameter DotSize centred on the origin; for example, DotSize 4 gives
                // a corner at (-2,-2).
                float dotCorner = -(this.DotSize / 2f);
                e.Graphics.FillEllipse(this.DotStyle.Fill, dotCorner, dotCorner, this.DotSize, this.DotSize);
            }
            if ((base.Active && base.Visible) && !base.DrawOriginalAndEdited)
            {
                // For example, XSize 4 draws crossing lines from (-2,-2) to (2,2) and from (-2,2)
                // to (2,-2), shown only when the shape is active, visible and not drawn as
                // original and edited.
                float halfX = this.XSize / 2f;
                e.Graphics.DrawLine(this.XStyle.Outline, -halfX, -halfX, halfX, halfX);
                e.Graphics.DrawLine(this.XStyle.Outline, -halfX, halfX, halfX, -halfX);
            }
            // Restoring the saved state undoes the transform change for later drawing.
            e.Graphics.Restore(state);
        }

        public override void pvt_DrawOverlay(bool showShadowSelection, PaintEventArgs e)
        {
            base.pvt_DrawOverlay(showShadowSelection, e);
            if (this.m_hasHighlight)
            {
                // Alpha 0x80 (128) gives a half-transparent red over the edit bounds.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(0x80, Color.Red)))
                {
                    e.Graphics.FillRectangle(brush, base.EditBounds);
                }
            }
        }

        /// <summary>
        /// Inflates the edit bounds on each side by the larger of OutlineSize and DotSize; for
        /// example, 12x12 bounds with outline 1 and dot 3 become 18x18.
        /// </summary>
        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            RectangleF ef = this.pvt_CalcEditBounds();
            if (this.OutlineSize > this.DotSize)
            {
                ef.Inflate(this.OutlineSize, this.OutlineSize);
                return ef;
            }
            ef.Inflate(this.DotSize, this.DotSize);
            return ef;
        }

        public override RectangleF pvt_CalcEditBounds()
        {
            // The side is max(XSize + 1, 12); XSize 4 gives 12 and XSize 15 gives 16.
            float side = Math.Max(this.XSize + 1f, outerRadius * 6f * 2f);
            float halfSide = side / 2f;
            RectangleF actualEditBounds = new RectangleF(-halfSide, -halfSide, side, side);
            // The square is mapped into world space, passed through MakeWidthHeightPositive and
            // cached for the hit tests.
            actualEditBounds = CyGfxMethods.ApplyTransform(this.MyTransform, actualEditBounds);
            actualEditBounds = CyGfxMethods.MakeWidthHeightPositive(actualEditBounds);
            this.ActualEditBounds = actualEditBounds;
            return actualEditBounds;
        }

        public void pvt_CleanConnectInfo()
        {
            // Does nothing when no connection node is held.
            if (this.m_connNode != null)
            {
                this.m_connNode.State = CyConnState.CLEAN;
            }
        }

        public void pvt_CleanNeighbors()
        {
            if (this.m_connNode != null)
            {
                this.m_connNode.pvt_CleanNeighbors();
            }
        }

        public override void pvt_OnShapeChanged(EventArgs e)
        {
            // Only a change of contact point dirties connectivity. A rotation about the contact
            // point itself leaves the offset unchanged, so it raises no ChangedConnectable, though
            // the base notification still fires.
            if (this.m_priorContactPoint != this.ContactPoint)
            {
                this.ChangedConnectable();
            }
            this.m_priorContactPoint = this.ContactPoint;
            base.pvt_OnShapeChanged(e);
        }

        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            // The flip point is snapped with MIDPOINT mode; the vertical flip below does the same.
            pt = CyGfxMethods.SnapToGrid(pt, 6f, CySnapMode.MIDPOINT);
            Matrix newMatrix = CyShape.GetMatrixFlipHorizontalAt(pt);
            this.TransformMultiply(newMatrix, MatrixOrder.Append);
            base.pvt_SetBoundsAndRefresh();
            base.pvt_OnShapeChanged();
        }

        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            pt = CyGfxMethods.SnapToGrid(pt, 6f, CySnapMode.MIDPOINT);
            Matrix newMatrix = CyShape.GetMatrixFlipVerticalAt(pt);
            this.TransformMultiply(newMatrix, MatrixOrder.Append);
            base.pvt_SetBoundsAndRefresh();
            base.pvt_OnShapeChanged();
        }

        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            PointF p = new PointF(deltaX, deltaY);
            // The delta itself is snapped with NONE mode, so every move stays in whole grid steps.
            p = CyGfxMethods.SnapToGrid(p, 6f, CySnapMode.NONE);
            Matrix newMatrix = CyShape.GetMatrixMoveBy(p);
            this.TransformMultiply(newMatrix, MatrixOrder.Append);
            base.pvt_SetBoundsAndRefresh();
            base.pvt_OnShapeChanged();
        }

        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            // The pivot is snapped with CORNERPOINT mode before the rotation matrix is built.
            fixedPt = CyGfxMethods.SnapToGrid(fixedPt, 6f, CySnapMode.CORNERPOINT);
            Matrix newMatrix = CyShape.GetMatrixRotateAt(degrees, fixedPt);
            this.TransformMultiply(newMatrix, MatrixOrder.Append);
            base.pvt_SetBoundsAndRefresh();
            base.pvt_OnShapeChanged();
        }

        /// <summary>
        /// Scaling has no effect; the shape keeps its fixed size.
        /// </summary>
        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
        }

        /// <summary>
        /// With performUpdate false, the value is stored without recomputing bounds or notifying,
        /// which SetupStyles relies on; the property setters pass true.
        /// </summary>
        protected void SetDotSize(float dotSize, bool performUpdate)
        {
            this.m_DotSize = dotSize;
            if (performUpdate)
            {
                base.pvt_SetBoundsAndRefresh();
                base.pvt_OnShapeChanged();
            }
        }

        protected void SetDotStyle(CyStyle dotStyle, bool performUpdate)
        {
            this.m_DotStyle = dotStyle;
            if (performUpdate)
            {
                base.pvt_SetBoundsAndRefresh();
                base.pvt_OnShapeChanged();
            }
        }

        public void SetupStyles()
        {
            // Preferences come from the editor supporter when one is set, else from the defaults.
            // Canvas supplies are null when the shape is not on a canvas.
            ICyShapePreferences wirePreference = (this.EditorSupporter == null) ? GarreTecShapePreferences.ShapePreference : this.EditorSupporter.ShapePreference;
            CyArtSupplies canvasSupplies = base.IsOnCanvas ? base.Canvas.ArtSupplies : null;
            this.OutlineSize = wirePreference.WireSize;
            this.SetDotSize(wirePreference.WireDotSize, false);
            this.SetXStyle(wirePreference.GetTerminalXStyle(canvasSupplies), false);
            // A type other than these three leaves the earlier dot style and shape styles in
            // place.
            switch (this.Type)
            {
                case CyTermType.DIGITAL:
                    this.SetDotStyle(wirePreference.GetDigitalDotStyle(canvasSupplies), false);
                    base.SetAllStyles(wirePreference.GetDigitalSheetConnStyles(canvasSupplies));
                    break;

                case CyTermType.ANALOG:
                    this.SetDotStyle(wirePreference.GetAnalogDotStyle(canvasSupplies), false);
                    base.SetAllStyles(wirePreference.GetAnalogSheetConnStyles(canvasSupplies));
                    break;

                case CyTermType.ANNOTATION:
                    this.SetDotStyle(wirePreference.GetAnnotationDotStyle(canvasSupplies), false);
                    base.SetAllStyles(wirePreference.GetAnnotationSheetConnStyles(canvasSupplies));
                    break;
            }
        }

        /// <summary>
        /// Changes the matrix held by m_matrix in place; callers then refresh the bounds and
        /// notify.
        /// </summary>
        public void TransformMultiply(Matrix m, MatrixOrder o)
        {
            this.MyTransform.Multiply(m, o);
        }

        protected void SetXStyle(CyStyle style, bool performUpdate)
        {
            this.m_XStyle = style;
            if (performUpdate)
            {
                base.pvt_SetBoundsAndRefresh();
                base.pvt_OnShapeChanged();
            }
        }

        object ICyConnectable.pvt_ConnNode
        {
            get
            {
                return this.m_connNode;
            }
        }

        void ICyConnectable.pvt_SetEffectiveName(string value)
        {
            this.m_effectiveName = value;
        }

        /// <summary>
        /// Needs a schematic reached through Carton; it takes a connection node and queues this
        /// shape as a merge candidate.
        /// </summary>
        public void AcceptConnectable()
        {
            this.m_connNode = this.Schematic.GetConnNode(this);
            this.Schematic.AddMergeCandidate(this);
        }

        public void RejectConnectable()
        {
            // The node is handed back through the static CySchematic.PutConnNode before the
            // reference is cleared.
            CySchematic.PutConnNode(this.m_connNode);
            this.Schematic.RemoveMergeCandidate(this);
            this.m_connNode = null;
        }

        /// <summary>
        /// Does nothing while unconnected. Otherwise it marks the node dirty and queues this shape
        /// and each current neighbour as merge candidates.
        /// </summary>
        public void ChangedConnectable()
        {
            if (this.m_connNode != null)
            {
                this.m_connNode.State = CyConnState.DIRTY;
                this.Schematic.AddMergeCandidate(this);
                this.AddNeighbors();
            }
        }

        private void AddNeighbors()
        {
            foreach (ICyConnectable neighbor in this)
            {
                this.Schematic.AddMergeCandidate(neighbor);
            }
        }

        public System.Drawing.PointF ContactPoint
        {
            get
            {
                // The translation of the transform, which is where the local origin, the diamond's
                // centre, ends up.
                return new PointF(this.MyTransform.OffsetX, this.MyTransform.OffsetY);
            }
        }

        public float DotSize
        {
            get
            {
                return this.m_DotSize;
            }
            set
            {
                this.SetDotSize(value, true);
            }
        }

        public CyStyle DotStyle
        {
            get
            {
                return this.m_DotStyle;
            }
            set
            {
                this.SetDotStyle(value, true);
            }
        }

        public string EffectiveName
        {
            get
            {
                return this.m_effectiveName;
            }
        }

        public bool IsDot1
        {
            get
            {
                return this.m_isDot;
            }
            set
            {
                this.m_isDot = value;
            }
        }

        /// <summary>
        /// Always reads false, and the setter discards its value.
        /// </summary>
        public bool IsDot2
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool IsOnGrid
        {
            get
            {
                // Checks the contact point against the 6-unit grid.
                return CyGfxMethods.IsOnGrid(this.MyTransform.OffsetX, this.MyTransform.OffsetY, 6f);
            }
        }

        public float OutlineSize
        {
            get
            {
                return this.m_OutlineSize;
            }
            set
            {
                this.m_OutlineSize = value;
            }
        }

        public string StickyAutoName
        {
            get
            {
                return this.m_stickyAutoName;
            }
            set
            {
                this.m_stickyAutoName = value;
            }
        }

        public CyTermType Type
        {
            get
            {
                return this.m_type;
            }
            // Restyles at once but does not recompute bounds.
            set
            {
                this.m_type = value;
                this.SetupStyles();
            }
        }

        public System.Drawing.PointF Point1
        {
            get
            {
                return this.ContactPoint;
            }
        }

        /// <summary>
        /// Always (0,0); only Point1 carries the position for this POINT connection.
        /// </summary>
        public System.Drawing.PointF Point2
        {
            get
            {
                return new PointF();
            }
        }

        /// <summary>
        /// A box of zero size at the contact point.
        /// </summary>
        public CyBox Box
        {
            get
            {
                PointF contactPoint = this.ContactPoint;
                return new CyBox(contactPoint.X, this.ContactPoint.Y, this.ContactPoint.X, this.ContactPoint.Y);
            }
        }

        public bool IsConnectable
        {
            get
            {
                // A hidden connector cannot be connected.
                return base.Visible;
            }
        }

        bool ICyConnectable.Visible
        {
            get
            {
                return base.Visible;
            }
        }

        public CyTermDir TermDir
        {
            get
            {
                // Fixed answers: never a direction, undefined type, and only IsSheetConn below
                // returns true.
                return CyTermDir.NEVER;
            }
        }

        public CyTermType TermType
        {
            get
            {
                return CyTermType.UNDEFINED;
            }
        }

        public bool IsTerminal
        {
            get
            {
                return false;
            }
        }

        public bool IsWire
        {
            get
            {
                return false;
            }
        }

        public bool IsSheetConn
        {
            get
            {
                return true;
            }
        }

        public bool IsInstTerm
        {
            get
            {
                return false;
            }
        }

        public bool IsSchematicTerm
        {
            get
            {
                return false;
            }
        }

        CyTerminal ICyConnectable.AsTerminal
        {
            get
            {
                return null;
            }
        }

        public GarreTecName UserName
        {
            get
            {
                return this.m_name;
            }
        }

        public CyConnType ConnType
        {
            get
            {
                return CyConnType.POINT;
            }
        }

        protected RectangleF ActualEditBounds
        {
            get
            {
                return this.m_actualEditBounds;
            }
            set
            {
                this.m_actualEditBounds = value;
            }
        }

        public CySheet Sheet
        {
            get
            {
                // Throws NullReferenceException when Tag is not a carton.
                return this.Carton.Sheet;
            }
        }

        public CyCarton Carton
        {
            get
            {
                // Null when Tag is not a CyCarton.
                return base.Tag as CyCarton;
            }
        }

        public override bool CanEditGlobally
        {
            get
            {
                return false;
            }
        }

        public override bool CanEditLocally
        {
            get
            {
                return false;
            }
        }

        public GarreTecClipboardFormats RequiredFormat
        {
            get
            {
                return GarreTecClipboardFormats.SCHEMATIC;
            }
        }

        public CyPropBag Export()
        {
            CyPropBag bag = new CyPropBag();
            // The only property is the read-only effective name; Import accepts nothing back.
            CyPropDescriptor descriptor = new CyPropDescriptor(typeof(string), "Effective Name", this.EffectiveName, "Computed name", "Sheet Connector", "Sheet Connector");
            descriptor.SetReadOnly(true);
            bag.AddProp(descriptor);
            return bag;
        }

        public void Import(CyPropBag propBag)
        {
        }

        public CySheetConn SheetConn
        {
            get
            {
                // Throws InvalidCastException if the carton is not a CySheetConn; a null carton
                // stays null.
                return (CySheetConn) this.Carton;
            }
        }

        public CySsModel SsModel
        {
            get
            {
                // Null when there is no carton, so Schematic can be null as well.
                if (this.Carton != null)
                {
                    return this.Carton.SsModel;
                }
                return null;
            }
        }

        public CySchematic Schematic
        {
            get
            {
                return (CySchematic) this.SsModel;
            }
        }

        public NorleNo.Framework.WellaTo Framework
        {
            get
            {
                return this.m_framework;
            }
            set
            {
                this.m_framework = value;
            }
        }

        public IDrateZaupporter EditorSupporter
        {
            get
            {
                return this.m_editorSupporter;
            }
            set
            {
                this.m_editorSupporter = value;
            }
        }

        public bool EditorControlsFillStyle
        {
            get
            {
                return false;
            }
        }

        public bool EditorControlsLineStyle
        {
            get
            {
                return false;
            }
        }

        public string ShapeName
        {
            get
            {
                return this.Carton.ShapeName;
            }
        }

        public override System.Drawing.PointF Location
        {
            get
            {
                return this.ContactPoint;
            }
        }

        public override System.Drawing.PointF Center
        {
            get
            {
                return this.ContactPoint;
            }
        }

        public float XSize
        {
            get
            {
                // Read from the application settings on each access, so a changed setting affects
                // both the X marker and the edit bounds.
                return NorleNo.Common.Base.CyApp.AquireSettings<GarreTecSettings>().TerminalContactSize;
            }
        }

        public CyStyle XStyle
        {
            get
            {
                return this.m_XStyle;
            }
            set
            {
                this.SetXStyle(value, true);
            }
        }

        public override string UserFriendlyIdentification
        {
            get
            {
                // Center is the contact point, so the text shows the connector's world position.
                return string.Format("Sheet Connector [{0}]", this.Center.ToString());
            }
        }

        public bool IsConnected
        {
            get
            {
                // Always reads false, and the setter discards its value.
                return false;
            }
            set
            {
            }
        }

        public CyShape Shape
        {
            get
            {
                return this;
            }
        }

        public bool IsBasicShape
        {
            get
            {
                return false;
            }
        }

        public void Evaluate(CySsModel model)
        {
        }

        public bool HasHighlight
        {
            get
            {
                return this.m_hasHighlight;
            }
            set
            {
                // The bounds are refreshed only when the value really changes; the red overlay
                // depends on pvt_DrawOverlayNeeded.
                bool flag = this.m_hasHighlight != value;
                this.m_hasHighlight = value;
                if (flag)
                {
                    base.pvt_SetBoundsAndRefresh();
                }
            }
        }

        public override bool pvt_DrawOverlayNeeded
        {
            get
            {
                return (this.m_hasHighlight || base.pvt_DrawOverlayNeeded);
            }
        }

        /// <summary>
        /// Lists the name and type, then the sorted, distinct names of sheets in the same schematic
        /// that hold a connector with the same effective name, this one's own sheet included. For
        /// example, matches on sheets B, A and B list A then B. The string == also matches two null
        /// names, and with no schematic only the headings remain.
        /// </summary>
        void IValleRixShapeWithToolTip.UpdateToolTipText()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(GarreTecResource.EffectiveName).Append(": ").AppendLine(this.EffectiveName);
            builder.Append(GarreTecResource.Type).Append(": ").AppendLine(CyTerminal.GetTermTypeDisplayName(this.Type));
            List<string> list = new List<string>();
            if (this.Schematic != null)
            {
                foreach (CySheetConn conn in this.Schematic.SheetConns)
                {
                    if ((((conn.SheetConnShape != null) && (conn.SheetConnShape.EffectiveName == this.EffectiveName)) && (conn.Sheet != null)) && !list.Contains(conn.Sheet.Name))
                    {
                        list.Add(conn.Sheet.Name);
                    }
                }
            }
            list.Sort();
            builder.Append(GarreTecResource.ConnectedSheets).AppendLine(": ");
            foreach (string str in list)
            {
                builder.Append("\t").AppendLine(str);
            }
            this.ToolTipText = builder.ToString();
        }

        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // Holds a single element, which is null while no effective name has been set.
            string[] arrayResult = new string[] { this.EffectiveName };
            return arrayResult;
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            return ("SheetConnector:" + this.EffectiveName);
        }

        /// <summary>
        /// The live matrix inside m_matrix, so changing it moves the shape directly.
        /// </summary>
        protected Matrix MyTransform
        {
            get
            {
                return this.m_matrix.Matrix;
            }
        }
    }
}
