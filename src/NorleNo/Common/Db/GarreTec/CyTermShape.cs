/*
 * Draws a terminal as a pin stub with a direction mark and a name label, and lets wires connect at
 * one point. The pin path is built in local coordinates and mapped through m_transform, whose
 * translation is the contact point. The single move, rotate and flip overrides call the base and
 * then mark the connection node dirty. The label is a separate shape tied back to this one as its
 * Boss after construction, deserialization, paste and undo, and it follows this shape's tag and
 * layer. Connection state lives in a node taken from the schematic in AcceptConnectable and handed
 * back in RejectConnectable, and enumeration walks that node. Subclasses choose the contact side
 * and the styles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Db.GarreTec.Properties;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The drawing of a terminal: a pin stub from the contact point, with a mark for its
    /// direction, and the terminal's name as an attached label (the peon). Wires connect at the
    /// contact point. The shape is built in local coordinates (contact point at the origin, pin
    /// along +X) and placed by its transform.
    /// </summary>
    [Guid("C4E87B2D-5A19-4F63-8D0E-2B7F9A3C6E51")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract class CyTermShape : CyShape, ICyConnectable, IEnumerable<ICyConnectable>, ICyBossShape,
        ICyTextFashionConsultant, IValleRixShape
    {
        /// <summary>
        /// With u as UserBaseUnit, the pin runs from 0 to 2u and MarkSize is u/2, so each direction
        /// mark spans u across.
        /// </summary>
        protected const float PinLength = 2.0f * CySsModel.UserBaseUnit;
        private const float MarkSize = CySsModel.UserBaseUnit / 2.0f;

        private CyTermDir m_direction;
        private CyTermType m_type;
        private CyMatrix m_transform;
        private CyAttachedAnnotation m_annotation;
        /// <summary>
        /// The terminal is shared, not owned. A clone keeps the source's terminal until
        /// pvt_SetTerminal replaces it.
        /// </summary>
        private CyTerminal m_terminal;

        /// <summary>
        /// The fields marked CyNonSerializable below hold their defaults after reading until
        /// something sets them again.
        /// </summary>
        [CyNonSerializable]
        private CyConnNode m_connNode;
        [CyNonSerializable]
        private string m_effectiveName;
        [CyNonSerializable]
        private string m_stickyAutoName;
        [CyNonSerializable]
        private bool m_isDot1;
        [CyNonSerializable]
        private bool m_isConnected;
        /// <summary>
        /// The framework and editor supporter are only stored for the IValleRixShape members and
        /// not used by the drawing.
        /// </summary>
        [CyNonSerializable]
        private NorleNo.Framework.WellaTo m_framework;
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter;

        #region Construction
        /// <summary>
        /// ContactOnRight is virtual and read during construction, so an override may rely only on
        /// fields this constructor sets before calling it, such as m_direction.
        /// </summary>
        protected CyTermShape(CyTermDir direction, CyTermType type, CyAttachedAnnotation annotation, float x, float y, bool putTermNameNearTerminal)
        {
            m_direction = direction;
            m_type = type;
            // The transform starts as a pure translation, so the contact point is exactly (x, y).
            m_transform = new CyMatrix(GetMatrixMoveBy(x, y));
            // BuildPath reads the direction and the transform, so both must be set before it runs.
            BuildPath();
            pvt_SetBoundsAndRefresh();
            m_annotation = annotation;
            if (m_annotation != null)
            {
                m_annotation.Boss = this;
                // Example with x = 10, pin length 2u and a label 30 wide, contact on the right:
                // the label goes to x - 2u - 32, ending 2 units short of the pin's far end.
                // Otherwise it starts 2 units past the far end. When not placed near the terminal,
                // it sits 2u above the contact.
                PointF labelPos = !putTermNameNearTerminal ? new PointF(x, y - 2.0f * CySsModel.UserBaseUnit)
                    : ContactOnRight ? new PointF(x - PinLength - 2.0f - m_annotation.EditBounds.Width, y - CySsModel.UserBaseUnit)
                    : new PointF(x + PinLength + 2.0f, y - CySsModel.UserBaseUnit);
                m_annotation.MoveTo(labelPos);
            }
        }

        /// <summary>
        /// Fields come back through the archiver. The path, the bounds and the label's link are set
        /// afterwards in TermShapeDeserializationFixup.
        /// </summary>
        protected CyTermShape(CyArchiver ar)
            : base(ar)
        {
        }

        protected CyTermShape(CyTermShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
            m_direction = src.m_direction;
            m_type = src.m_type;
            m_transform = new CyMatrix(src.m_transform);
            m_annotation = (CyAttachedAnnotation)helper.GetClonedItem(src.m_annotation);
            // The terminal is not cloned with its shape (that would clone its whole document):
            // the terminal that takes the copy sets itself (CyTerminal's copy).
            m_terminal = src.m_terminal;
        }

        [CyOnDeserializationFixupV2]
        [CyOnDeserializationFixup]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void TermShapeDeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            // The path and bounds are rebuilt from the restored direction and transform, then the
            // label is relinked to this shape.
            BuildPath();
            pvt_SetBoundsAndRefresh();
            if (m_annotation != null) m_annotation.Boss = this;
        }

        /// <summary>
        /// The label of a new terminal, in the terminal font, with its default style.
        /// </summary>
        public static CyAttachedAnnotation CreateAnnotation(string termName, out CyStyle style)
        {
            // The label is made at the origin and placed by the constructor. The returned style
            // carries only a brush in the terminal font color, for the caller to apply.
            GarreTecSettings settings = CyApp.AquireSettings<GarreTecSettings>();
            style = new CyStyle(null, new SolidBrush(settings.TerminalFontColor));
            return new CyAttachedAnnotation(termName, PointF.Empty, settings.TerminalFont, new StringFormat());
        }
        #endregion

        #region Geometry
        private Matrix Transform
        {
            get { return m_transform.Matrix; }
        }

        /// <summary>
        /// Draws the pin from the origin to (PinLength, 0), then starts a separate figure for the
        /// mark. INPUT gets a triangle at (1.5u, -0.5u), (2u, 0), (1.5u, 0.5u), pointing at the far
        /// end. OUTPUT gets one at the origin, pointing at the contact. INOUT gets a diamond
        /// centred at (u, 0). NEVER gets no mark.
        /// </summary>
        private void BuildPath()
        {
            // The path object is reused across rebuilds, and Reset drops its old figures.
            if (m_gpath == null) m_gpath = new GraphicsPath();
            m_gpath.Reset();
            m_gpath.AddLine(0.0f, 0.0f, PinLength, 0.0f);
            m_gpath.StartFigure();
            switch (m_direction)
            {
                case CyTermDir.INPUT:
                    m_gpath.AddPolygon(new[] { new PointF(PinLength - MarkSize, -MarkSize), new PointF(PinLength, 0.0f), new PointF(PinLength - MarkSize, MarkSize) });
                    break;
                case CyTermDir.OUTPUT:
                    m_gpath.AddPolygon(new[] { new PointF(MarkSize, -MarkSize), new PointF(0.0f, 0.0f), new PointF(MarkSize, MarkSize) });
                    break;
                case CyTermDir.INOUT:
                    m_gpath.AddPolygon(new[] { new PointF(PinLength / 2.0f - MarkSize, 0.0f), new PointF(PinLength / 2.0f, -MarkSize),
                        new PointF(PinLength / 2.0f + MarkSize, 0.0f), new PointF(PinLength / 2.0f, MarkSize) });
                    break;
            }
            // A pin whose contact is on its right is the mirror image.
            if (ContactOnRight) m_gpath.Transform(new Matrix(-1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f));
            // The placement is applied last, so the mirror happens about the local origin, which
            // stays at the contact point.
            m_gpath.Transform(Transform);
        }

        /// <summary>
        /// Whether the pin reaches left from its contact (a symbol's output, on the right of the
        /// body, its name inside).
        /// </summary>
        protected virtual bool ContactOnRight
        {
            get { return false; }
        }

        /// <summary>
        /// Where wires connect to the terminal.
        /// </summary>
        public PointF ContactPoint
        {
            // The contact is the image of the local origin, which is the transform's translation:
            // a shape created at (10, 4) reports (10, 4) until it is moved.
            get { return new PointF(Transform.OffsetX, Transform.OffsetY); }
        }

        public override PointF Location
        {
            get { return ContactPoint; }
        }

        protected override void TrackTransform(Matrix m)
        {
            // Append applies m after the existing placement, in world coordinates.
            Transform.Multiply(m, MatrixOrder.Append);
            // A label in the same group as the terminal (an instance's shape) moves with the group.
            if (m_annotation != null && (m_annotation.Parent == null || m_annotation.Parent != Parent))
            {
                // Only the label's location point is mapped by m, so a rotation moves the label
                // around the pin rather than rotating its text.
                PointF[] pts = { m_annotation.Location };
                m.TransformPoints(pts);
                m_annotation.MoveTo(pts[0]);
            }
        }

        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            // After the base moves the shape, the connection node is marked dirty. With no node,
            // nothing further happens.
            base.pvt_SingleMoveBy(deltaX, deltaY);
            ChangedConnectable();
        }

        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            base.pvt_SingleRotateAt(degrees, fixedPt);
            ChangedConnectable();
        }

        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            base.pvt_SingleFlipHorizontalAt(pt);
            ChangedConnectable();
        }

        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            base.pvt_SingleFlipVerticalAt(pt);
            ChangedConnectable();
        }

        public override string UserFriendlyIdentification
        {
            get { return string.Format("Terminal [{0}]", DisplayKind); }
        }

        public override bool CanEditGlobally { get { return false; } }

        public override string ToolTipText
        {
            get
            {
                // Prefers the terminal's name, then the label's displayed text, then the empty
                // string.
                string name = m_terminal != null ? m_terminal.UserGivenName : (m_annotation == null ? string.Empty : m_annotation.DisplayText);
                return string.Format("{0}: {1} ({2}, {3})", DisplayKind, name, m_direction, CyTerminal.GetTermTypeDisplayName(m_type));
            }
            // Assignments are ignored, because the tip is always derived.
            set { }
        }
        #endregion

        #region Terminal
        public CyTerminal Terminal
        {
            get { return m_terminal; }
        }

        /// <summary>
        /// Sets only this side of the link. The terminal's own reference to its shape is left as it
        /// is.
        /// </summary>
        public void pvt_SetTerminal(CyTerminal terminal)
        {
            m_terminal = terminal;
        }

        public CyTermDir Direction
        {
            get { return m_direction; }
        }

        public CyTermType Type
        {
            get { return m_type; }
        }

        public CyAttachedAnnotation Annotation
        {
            get { return m_annotation; }
        }

        public CyAttachedAnnotation Peon
        {
            get { return m_annotation; }
        }

        /// <summary>
        /// The name label belongs to the terminal's carton too, as a wire's label does.
        /// </summary>
        protected override void pvt_InformTag(object newTag)
        {
            // Keeps the label's Tag equal to this shape's, so ShapeName and Sheet lookups through
            // the label reach the same carton.
            if (m_annotation != null) m_annotation.Tag = newTag;
        }

        /// <summary>
        /// The name label goes on and off the canvas with the terminal, as a wire's label does.
        /// </summary>
        public override void pvt_SetLayer(CyLayer layer, bool propogateToPeon)
        {
            if (m_annotation != null)
            {
                // A null layer means leaving the canvas. The label is removed only when
                // propogateToPeon is set.
                if (layer == null)
                {
                    if (m_annotation.Canvas != null && propogateToPeon)
                        m_annotation.Canvas.Remove(m_annotation);
                }
                else if (!m_annotation.IsOnCanvas)
                {
                    // The label goes just above this shape in z-order. Zorder is read before the
                    // base call changes the layer.
                    layer.Canvas.AddAt(m_annotation, Zorder + 1, layer);
                }
            }
            base.pvt_SetLayer(layer, propogateToPeon);
        }

        public string ShapeName
        {
            get
            {
                // Null when the Tag is not a carton.
                CyCarton carton = Tag as CyCarton;
                return carton == null ? null : carton.ShapeName;
            }
        }

        /// <summary>
        /// Sets the styles of the pin and its label from the preferences for its kind.
        /// </summary>
        public virtual void SetupStyles()
        {
            CyCanvas canvas = GetAncestralCanvas();
            // Without a canvas, fresh art supplies are used, so styles can be set before the shape
            // is placed.
            CyArtSupplies supplies = canvas == null ? new CyArtSupplies() : canvas.ArtSupplies;
            CyStyle[] styles = GetTerminalStyles(GarreTecShapePreferences.ShapePreference, supplies);
            // A null style array from the subclass leaves the current styles as they are.
            if (styles != null) SetAllStyles(styles);
            if (m_annotation != null) m_annotation.UpdateFromPreferences();
        }

        protected abstract CyStyle[] GetTerminalStyles(ICyShapePreferences prefs, CyArtSupplies supplies);

        public override void UpdateFromPreferences()
        {
            SetupStyles();
        }

        /// <summary>
        /// Ties the label back to this shape after a paste or an undo put copies in place.
        /// </summary>
        public void FixupAfterPasteOrUndo()
        {
            if (m_annotation != null) m_annotation.Boss = this;
        }
        #endregion

        #region Drawing
        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            base.pvt_Draw(e, style);
            // The label is drawn here only while it is off the canvas and visible. A label on a
            // canvas is left to that canvas.
            if (m_annotation != null && !m_annotation.IsOnCanvas && m_annotation.Visible)
            {
                m_annotation.pvt_Draw(e, m_annotation.StyleNormal);
            }
        }
        #endregion

        #region ICyConnectable
        private CySchematic Schematic
        {
            // With no terminal, or a terminal whose model is not a CySchematic, this is null and
            // AcceptConnectable does nothing.
            get { return m_terminal == null ? null : m_terminal.Model as CySchematic; }
        }

        CyConnType ICyConnectable.ConnType { get { return CyConnType.POINT; } }
        bool ICyConnectable.IsConnectable { get { return true; } }
        CyTermDir ICyConnectable.TermDir { get { return m_direction; } }
        CyTermType ICyConnectable.TermType { get { return m_type; } }
        bool ICyConnectable.IsTerminal { get { return true; } }
        bool ICyConnectable.IsWire { get { return false; } }
        bool ICyConnectable.IsSheetConn { get { return false; } }
        /// <summary>
        /// The instance and schematic roles come from the attached terminal. With none attached,
        /// both are false.
        /// </summary>
        bool ICyConnectable.IsInstTerm { get { return m_terminal != null && m_terminal.IsInstTerminal; } }
        bool ICyConnectable.IsSchematicTerm { get { return m_terminal != null && m_terminal.IsSchematicTerminal; } }
        CyTerminal ICyConnectable.AsTerminal { get { return m_terminal; } }

        public CySheet Sheet
        {
            get
            {
                CyCarton carton = Tag as CyCarton;
                // Falls back to the parent's carton, which covers a terminal shape inside a group.
                if (carton == null && Parent != null) carton = Parent.Tag as CyCarton;
                return carton == null ? null : carton.Sheet;
            }
        }

        /// <summary>
        /// A terminal connects at a single point, so both ends and the box collapse to the contact
        /// point.
        /// </summary>
        PointF ICyConnectable.Point1 { get { return ContactPoint; } }
        PointF ICyConnectable.Point2 { get { return ContactPoint; } }
        CyBox ICyConnectable.Box { get { return new CyBox(ContactPoint, ContactPoint); } }

        public bool IsDot1
        {
            get { return m_isDot1; }
            set { m_isDot1 = value; }
        }

        bool ICyConnectable.IsDot2
        {
            get { return false; }
            set { }
        }

        public bool IsConnected
        {
            get { return m_isConnected; }
            set { m_isConnected = value; }
        }

        public string EffectiveName
        {
            get { return m_effectiveName; }
        }

        void ICyConnectable.pvt_SetEffectiveName(string value)
        {
            m_effectiveName = value;
        }

        string ICyConnectable.StickyAutoName
        {
            get { return m_stickyAutoName; }
            set { m_stickyAutoName = value; }
        }

        /// <summary>
        /// A schematic terminal names the net it is on; an instance terminal does not.
        /// </summary>
        public GarreTecName UserName
        {
            get { return m_terminal != null && m_terminal.IsSchematicTerminal ? m_terminal.FullName : null; }
        }

        public void AcceptConnectable()
        {
            CySchematic sch = Schematic;
            // A second call while a node is held does nothing, so a node is never fetched twice.
            if (sch != null && m_connNode == null)
            {
                m_connNode = sch.GetConnNode(this);
                // A new node starts dirty, so its connections count as not yet worked out.
                m_connNode.State = CyConnState.DIRTY;
            }
        }

        public void RejectConnectable()
        {
            if (m_connNode != null)
            {
                // The node goes back through the static PutConnNode, and the field is cleared so a
                // later AcceptConnectable fetches a new one.
                CySchematic.PutConnNode(m_connNode);
                m_connNode = null;
            }
        }

        public void ChangedConnectable()
        {
            // No-op until AcceptConnectable has run.
            if (m_connNode != null) m_connNode.State = CyConnState.DIRTY;
        }

        public void pvt_CleanConnectInfo()
        {
            if (m_connNode != null) m_connNode.State = CyConnState.CLEAN;
        }

        public void pvt_CleanNeighbors()
        {
            if (m_connNode != null) m_connNode.pvt_CleanNeighbors();
        }

        object ICyConnectable.pvt_ConnNode
        {
            get { return m_connNode; }
        }

        public IEnumerator<ICyConnectable> GetScrumEnumerator()
        {
            // Without a node, both enumerations are empty rather than null.
            if (m_connNode == null) return new List<ICyConnectable>().GetEnumerator();
            return m_connNode.GetScrumEnumerator();
        }

        public IEnumerator<ICyConnectable> GetEnumerator()
        {
            if (m_connNode == null) return new List<ICyConnectable>().GetEnumerator();
            return m_connNode.pvt_GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region ICyBossShape
        public CyErr Validate(string text)
        {
            // Only the validity result matters. The normalized name is discarded.
            string name;
            return CyTerminal.IsValidUserName(text, out name);
        }

        /// <summary>
        /// The label's new text renames the terminal (which writes its name back into the label:
        /// the name it has already is left as it is).
        /// </summary>
        public void SetText(string text)
        {
            if (m_terminal != null)
            {
                if (m_terminal.UserGivenName != text) m_terminal.SetUserGivenName(text);
            }
            else if (m_annotation != null) m_annotation.JamEditText(text);
        }

        public string DisplayKind
        {
            get { return "Terminal"; }
        }

        CyShape ICyBossShape.Peon
        {
            get { return m_annotation; }
        }

        public void DetachPeon()
        {
            // The label's Boss is cleared before the label is dropped, so it no longer points back
            // at this shape.
            if (m_annotation != null) m_annotation.Boss = null;
            m_annotation = null;
        }

        public void ShowHidePeon(bool show)
        {
            if (m_annotation != null) m_annotation.Visible = show;
        }

        public PointF OwnerLineCentroid
        {
            get { return ContactPoint; }
        }

        public bool HandlesEdits
        {
            // Label edits go through Validate and SetText, and PeonEdit does nothing and reports
            // success.
            get { return false; }
        }

        public CyErr PeonEdit(IDrateZaupporter editorSupporter)
        {
            ZalroVio.SuppressUnused(editorSupporter);
            return CyErr.Ok;
        }
        #endregion

        #region ICyTextFashionConsultant
        public Font GetFont()
        {
            // Font and color are read from the shape preferences on each call, whereas
            // CreateAnnotation uses GarreTecSettings.
            return GarreTecShapePreferences.ShapePreference.TerminalFont;
        }

        public Color GetFontColor()
        {
            return GarreTecShapePreferences.ShapePreference.TerminalFontColor;
        }
        #endregion

        #region IValleRixShape
        public ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
        {
            get { return null; }
        }

        public NorleNo.Framework.WellaTo Framework
        {
            get { return m_framework; }
            set { m_framework = value; }
        }

        public IDrateZaupporter EditorSupporter
        {
            get { return m_editorSupporter; }
            set { m_editorSupporter = value; }
        }

        public bool EditorControlsFillStyle { get { return false; } }
        public bool EditorControlsLineStyle { get { return false; } }
        public bool IsBasicShape { get { return false; } }

        public void Evaluate(CySsModel model)
        {
            // Only the label takes part in evaluation.
            if (m_annotation != null) m_annotation.Evaluate(model);
        }

        public CyShape Shape
        {
            get { return this; }
        }

        public GarreTecClipboardFormats RequiredFormat
        {
            get { return GarreTecClipboardFormats.GDE; }
        }

        public IEnumerable<string> GetSearchableText(bool includeHiddenText)
        {
            // Yields the terminal's name only when a terminal is attached and the shape is visible
            // or hidden text is wanted. Otherwise it yields nothing.
            if (m_terminal != null && (includeHiddenText || Visible)) yield return m_terminal.UserGivenName;
        }

        public string GetHumanReadableDocLocName(string shapeName)
        {
            // Falls back to the shape name when no terminal is attached.
            return m_terminal == null ? shapeName : DisplayKind + ": " + m_terminal.UserGivenName;
        }

        public void WriteDescription(XmlWriter writer)
        {
            // The callback writes the name (skipped without a terminal, empty when null), the
            // direction's enum name, the type's display name and the contact point.
            CyDescriptionFileWriter.WriteDescription(writer, this, "Terminal", () =>
            {
                if (m_terminal != null) writer.WriteAttributeString("name", m_terminal.UserGivenName ?? string.Empty);
                writer.WriteAttributeString("direction", m_direction.ToString());
                writer.WriteAttributeString("type", CyTerminal.GetTermTypeDisplayName(m_type));
                CyDescriptionFileWriter.WriteLocationElement(writer, ContactPoint);
            });
        }

        public CyPropBag Export()
        {
            // Export returns an empty bag and Import reads nothing, so no settings travel this
            // way.
            return new CyPropBag();
        }

        public void Import(CyPropBag propBag)
        {
        }
        #endregion
    }
}
