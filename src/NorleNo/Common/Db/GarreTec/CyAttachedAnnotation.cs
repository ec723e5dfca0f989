/*
 * Implements a single-line text annotation that may be attached to an owning "boss" shape held in
 * m_boss. When selected and not being edited, it draws an owner line from the boss's
 * OwnerLineCentroid to the nearest side midpoint of its own bounds. While attached, it sends text
 * validation and edit text to the boss, merges the boss's format descriptors with its own, and
 * treats delete as a visibility toggle. An edit-label command is registered with the framework the
 * first time CommandLinks is read. The Framework setter and Dispose unregister that command, and
 * the setter clears m_links so the links are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    [CyTypeMapper]
    [Guid("26CD5820-D859-4ab5-B9D8-A3C675E6C71E")]
    [CySerializable(Version = 2)]
    public class CyAttachedAnnotation : CyAnnotation, IValleRixFormatShape, ICyBossPeonFormatShape, ICyCommandTarget
    {
        /// <summary>
        /// Shows StringAlignment values in the property grid as the localized Center, Right and
        /// Left resource strings. Far appears as Right and Near as Left, so the text reads as
        /// horizontal justification.
        /// </summary>
        private class CyJusticifactionTypeConverter : EnumConverter
        {
            public CyJusticifactionTypeConverter()
                : base(typeof(StringAlignment)) { }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
                                               object value)
            {
                // Matching is by exact string equality against the resource strings, so the
                // comparison depends on case and culture text.
                if (value is string)
                {
                    if ((string) value == GarreTecResource.Center)
                    {
                        return StringAlignment.Center;
                    }
                    if ((string) value == GarreTecResource.Right)
                    {
                        return StringAlignment.Far;
                    }
                    if ((string) value == GarreTecResource.Left)
                    {
                        return StringAlignment.Near;
                    }
                }
                // Non-string values, and strings that match none of the three resource texts, fall
                // through to the standard enum conversion.
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
                                             object value, Type destinationType)
            {
                // Only string destinations with a StringAlignment value are translated; all other
                // requests use the base converter.
                if (destinationType == typeof(string) && value is StringAlignment)
                {
                    switch ((StringAlignment) value)
                    {
                        case StringAlignment.Center:
                            return GarreTecResource.Center;
                        case StringAlignment.Far:
                            return GarreTecResource.Right;
                        case StringAlignment.Near:
                            return GarreTecResource.Left;
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        /// <summary>
        /// Used both as SETTING_ID when the descriptors are built and as the lookup key in
        /// HaveLocalFormatDescriptorsChanged and ApplyLocalFormatDescriptorsChanges, so each pair
        /// must stay identical.
        /// </summary>
        private const string m_nameInseName = "Name";
        private const string m_justificationInseName = "Justification";

        #region Fields

        /// <summary>
        /// The owning shape. It is null when the annotation is detached, and most members then fall
        /// back to plain base-annotation behaviour.
        /// </summary>
        private ICyBossShape m_boss;
        /// <summary>
        /// When set, UpdateFromPreferences takes the font and colour from it instead of from the
        /// shape preferences.
        /// </summary>
        private ICyTextFashionConsultant m_fashionConsultant;

        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Archive constructor. It applies the same single-line mode and character validator that
        /// the public constructors set.
        /// </summary>
        protected CyAttachedAnnotation(CyArchiver ar)
            : base(ar)
        {
            InitNonSerializable();
        }

        /// <summary>
        /// Shared by the archive and clone constructors so both match the public constructors: one
        /// line only, with typed characters filtered by ValidateChars.
        /// </summary>
        private void InitNonSerializable()
        {
            MultiLine = false;
            EditCharValidatorDelegate = ValidateChars;
        }

        public CyAttachedAnnotation(string text, PointF location, float size, FontFamily family, FontStyle style,
                                    StringFormat format) :
                                        base(text, location, size, family, style, format)
        {
            MultiLine = false;
            EditCharValidatorDelegate = ValidateChars;
        }

        /// <summary>
        /// Takes only size, family and style from the font and forwards them to the point-based
        /// constructor.
        /// </summary>
        public CyAttachedAnnotation(string text, PointF location, Font font, StringFormat format) :
            this(text, location, font.Size, font.FontFamily, font.Style, format)
        { }

        /// <summary>
        /// Only bounds.Location is passed on, so the width and height of bounds are dropped and the
        /// point-based constructor is used.
        /// </summary>
        public CyAttachedAnnotation(string text, RectangleF bounds, Font font, StringFormat format) :
            this(text, bounds.Location, font.Size, font.FontFamily, font.Style, format)
        { }

        public CyAttachedAnnotation(string text, RectangleF bounds, float size, FontFamily family, FontStyle style,
                                    StringFormat format) :
                                        base(text, bounds, size, family, style, format)
        {
            MultiLine = false;
            EditCharValidatorDelegate = ValidateChars;
        }

        /// <summary>
        /// Boss and consultant are resolved through the clone helper, so a clone refers to the
        /// helper's cloned counterparts rather than sharing the source's objects.
        /// </summary>
        protected CyAttachedAnnotation(CyAttachedAnnotation src, ICyCloneHelper helper)
            : base(src, helper)
        {
            InitNonSerializable();
            m_boss = (ICyBossShape) helper.GetClonedItem(src.m_boss);
            m_fashionConsultant = (ICyTextFashionConsultant) helper.GetClonedItem(src.m_fashionConsultant);
        }

        /// <summary>
        /// Located through the CyClonerV2 attribute rather than called directly.
        /// </summary>
        [CyClonerV2, SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyAttachedAnnotation Cloner(ICyCloneHelper helper)
        {
            CyAttachedAnnotation newItem = new CyAttachedAnnotation(this, helper);
            return newItem;
        }

        /// <summary>
        /// Archives older than version 2 get their DisplayText trimmed, so " R1 " becomes "R1".
        /// Version 2 matches the CySerializable attribute on the class.
        /// </summary>
        [CyOnDeserializationFixup, SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            if (cd.Version < 2)
            {
                DisplayText = DisplayText.Trim();
            }
        }

        public override void AssertValid()
        {
            ICyBossShape b = Boss;
        }

        #endregion Construction/Destruction
        #region Properties

        /// <summary>
        /// The owner line and display bounds depend on the boss, so changing it recomputes bounds,
        /// repaints and raises a shape change.
        /// </summary>
        public ICyBossShape Boss
        {
            get { return m_boss; }

            set
            {
                m_boss = value;
                pvt_SetBoundsAndRefresh();
                pvt_OnShapeChanged();
            }
        }

        #endregion Properties

        /// <summary>
        /// Expects m_boss to be non-null, because boss.Peon is read without a check. The field is
        /// cleared first, so during DetachPeon this annotation already reports no boss.
        /// </summary>
        internal void DetachBoss()
        {
            ICyBossShape boss = m_boss;
            m_boss = null;
            if (boss.Peon != null)
            {
                boss.DetachPeon();
            }
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        /// <summary>
        /// Callers decide when this runs. It also returns without drawing when the annotation is
        /// hidden, has no boss, or the boss is being edited.
        /// </summary>
        public void pvt_DrawOwnerLine(PaintEventArgs e)
        {
            ICyShapePreferences pref = (EditorSupporter != null) ?
                EditorSupporter.ShapePreference : GarreTecShapePreferences.ShapePreference;

            if (Visible && m_boss != null && !Boss.Editing)
            {
                // The 4-unit padding is divided by the zoom. At zoom 2 the box grows by 2 world
                // units on each side, which keeps the visible gap constant.
                float zoomFactor = IsOnCanvas ? Canvas.ZoomScale : 1F;
                RectangleF selectionBounds = RectangleF.Inflate(EditBounds, 4 / zoomFactor,
                                                                4 / zoomFactor);
                selectionBounds = CyGfxMethods.MakeWidthHeightPositive(selectionBounds);
                // m_editTranslation holds the pending move offset during a move edit, so the line
                // follows the dragged position.
                selectionBounds.Offset(m_editTranslation);

                PointF location = Location;
                PointF scaledLocation = new PointF(location.X + m_editTranslation.X, location.Y + m_editTranslation.Y);
                float top = selectionBounds.Top;
                // For point-based text centred vertically, the anchor's Y is the visual middle.
                // Otherwise the middle of the padded box is used.
                float midY = (!IsBoxBasedText &&
                              StringFormat.LineAlignment == StringAlignment.Center)
                                ? scaledLocation.Y : top + selectionBounds.Height / 2;
                float bottom = selectionBounds.Bottom;
                float left = selectionBounds.Left;
                float midX = left + selectionBounds.Width / 2;
                float right = selectionBounds.Right;
                // Candidate endpoints, in order: top, right, bottom and left side midpoints.
                List<PointF> midpoints = new List<PointF>(4);
                midpoints.Add(new PointF(midX, top));
                midpoints.Add(new PointF(right, midY));
                midpoints.Add(new PointF(midX, bottom));
                midpoints.Add(new PointF(left, midY));
                PointF centerPoint = m_boss.OwnerLineCentroid;
                PointF closest = midpoints[0];
                // Keeps the candidate nearest the boss centroid. Only a strictly smaller distance
                // replaces it, so ties keep the earlier candidate. A centroid straight above the
                // text selects the top midpoint.
                for (int i = 1; i < midpoints.Count; ++i)
                {
                    double distToClosest = CyMath.Distance(centerPoint, closest);
                    double distToOther = CyMath.Distance(centerPoint, midpoints[i]);
                    if (CyBasic.CompareDoubles(distToOther, distToClosest) < 0)
                    {
                        closest = midpoints[i];
                    }
                }
                // A GDI+ pen of width 0 always draws one pixel wide, whatever the zoom transform.
                using (Pen pen = new Pen(pref.OwnerLineColor, 0F))
                {
                    e.Graphics.DrawLine(pen, centerPoint, closest);
                }
            }
        }

        #region IValleRixShape Members

        /// <summary>
        /// The hit-test area is EditBounds grown by HitTestError on every side.
        /// </summary>
        public override RectangleF pvt_CalcMaxHitTestBounds()
        {
            RectangleF hitTestBounds;
            RectangleF bounds = EditBounds;
            hitTestBounds = new RectangleF(bounds.Location, EditBounds.Size);
            hitTestBounds.Inflate(HitTestError, HitTestError);

            return hitTestBounds;
        }

        /// <summary>
        /// This enlarges the area only in the same cases where pvt_Draw paints the owner line. It
        /// adds the 4/zoom padding and stretches to include the boss centroid so the whole line is
        /// repainted.
        /// </summary>
        public override RectangleF pvt_CalcMaxDisplayBounds()
        {
            if (m_boss != null)
            {
                if (Selected || Active)
                {
                    if (!Editing)
                    {
                        float zoomFactor = IsOnCanvas ? Canvas.ZoomScale : 1F;
                        RectangleF maxBounds =
                            CyRectangleF.Union(
                                RectangleF.Inflate(
                                    base.pvt_CalcMaxDisplayBounds(), 4 / zoomFactor, 4 / zoomFactor),
                                m_boss.OwnerLineCentroid);

                        return maxBounds;
                    }
                }
            }

            return base.pvt_CalcMaxDisplayBounds();
        }

        #endregion

        /// <summary>
        /// If the annotation moves while both it and its boss are selected, the selection is
        /// reduced to this annotation alone, excluding links.
        /// </summary>
        public override void pvt_OnStatusChanged(CyStatusChangedEventArgs e)
        {
            if (m_boss != null && Canvas != null &&
                e.ChangedStatus == CyShape.CyStatus.Location &&
                Selected && m_boss.Selected)
            {
                Canvas.SetSelectedItems(CySelectionType.ExcludeLinks, this);
            }
            // Location and canvas changes both affect bounds. Only a location change also raises a
            // shape change. The base handler runs last.
            if (e.ChangedStatus == CyShape.CyStatus.Location || e.ChangedStatus == CyShape.CyStatus.Canvas)
            {
                pvt_SetBoundsAndRefresh();
            }
            if (e.ChangedStatus == CyShape.CyStatus.Location)
            {
                pvt_OnShapeChanged();
            }
            base.pvt_OnStatusChanged(e);
        }

        /// <summary>
        /// The owner line is drawn before the base text, so the text paints over it.
        /// </summary>
        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            if (Selected || Active)
            {
                if (!Editing)
                {
                    if (Boss == null || !Boss.Editing)
                    {
                        pvt_DrawOwnerLine(e);
                    }
                }
            }

            base.pvt_Draw(e, style);
        }

        /// <summary>
        /// Bounds are recomputed before the base starts editing, so the edit begins from current
        /// geometry.
        /// </summary>
        public override void EditStart(bool drawOriginalAndEdited)
        {
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
            base.EditStart(drawOriginalAndEdited);
        }

        /// <summary>
        /// During editing, the line is drawn after the text. pvt_DrawOwnerLine still skips it if
        /// the boss itself is editing.
        /// </summary>
        public override void EditDraw(PaintEventArgs e)
        {
            base.EditDraw(e);
            pvt_DrawOwnerLine(e);
        }

        /// <summary>
        /// Refreshing before and after the move repaints both the old area and the new area.
        /// </summary>
        public override void EditMoveTo(float deltaX, float deltaY)
        {
            pvt_RefreshForMoveEdit();
            base.EditMoveTo(deltaX, deltaY);
            pvt_RefreshForMoveEdit();
        }

        public override void EditMoveBy(float deltaX, float deltaY)
        {
            pvt_RefreshForMoveEdit();
            base.EditMoveBy(deltaX, deltaY);
            pvt_RefreshForMoveEdit();
        }

        /// <summary>
        /// Only move and resize edits have a translated preview that needs repainting.
        /// </summary>
        public override void EditCancel()
        {
            if (m_editMode == EditMode.Move || m_editMode == EditMode.Resize)
            {
                pvt_RefreshForMoveEdit();
            }
            base.EditCancel();
        }

        /// <summary>
        /// Uses the exact EditBounds, not the HitTestError-inflated area from
        /// pvt_CalcMaxHitTestBounds.
        /// </summary>
        public override bool IsHitting(PointF pt_world)
        {
            bool overMouse = EditBounds.Contains(pt_world);
            return overMouse;
        }

        /// <summary>
        /// While attached, the boss decides whether the text is acceptable.
        /// </summary>
        public override CyErr ValidateContents(string text)
        {
            if (m_boss != null)
            {
                return m_boss.Validate(text);
            }

            return base.ValidateContents(text);
        }

        #region ICyCuttableShape Members

        public override bool CanCutCopyDelete
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// Only an explicit dispose with a framework removes the command handlers registered in
        /// CommandLinks.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser && Framework != null)
            {
                Framework.UnregisterAllCommandHandlers(this);
            }

            base.Dispose(wasUser);
        }

        /// <summary>
        /// False when Boss is null, because the type test fails on null.
        /// </summary>
        public bool WireAnnotationDeleteSpecial
        {
            get { return Boss is ICyConnectable && ((Boss as ICyConnectable).IsWire); }
        }

        public override string EditText
        {
            get { return base.EditText; }

            // The boss receives the new text before the base stores it.
            protected set
            {
                if (m_boss != null)
                {
                    m_boss.SetText(value);
                }
                base.EditText = value;
            }
        }

        /// <summary>
        /// A boss whose DisplayKind is "wire" yields "wire name".
        /// </summary>
        public string DisplayKind
        {
            get
            {
                if (m_boss != null)
                {
                    return string.Format("{0} name", m_boss.DisplayKind);
                }
                return "annotation";
            }
        }

        /// <summary>
        /// While attached, delete is routed to DoDeleteAsModify instead of removing the shape.
        /// </summary>
        public override bool IsDeleteTreatedAsModify
        {
            get
            {
                return (m_boss != null);
            }
        }

        public ICyTextFashionConsultant FashionConsultant
        {
            get { return m_fashionConsultant; }
            set { m_fashionConsultant = value; }
        }

        /// <summary>
        /// Dereferences m_boss, so it depends on IsDeleteTreatedAsModify having been true. It
        /// passes the inverse of the current visibility to the boss.
        /// </summary>
        public override void DoDeleteAsModify()
        {
            m_boss.ShowHidePeon(!Visible);
        }

        /// <summary>
        /// A consultant supplies one colour style, registered with the canvas art supplies when on
        /// a canvas and reused for all five style slots. Without a consultant, the wire font and
        /// attached-annotation styles come from preferences.
        /// </summary>
        public override void UpdateFromPreferences()
        {
            base.UpdateFromPreferences();
            CyArtSupplies artSupplies = IsOnCanvas ? Canvas.ArtSupplies : null;
            Font wireFont;
            CyStyle[] styles;
            if (FashionConsultant != null)
            {
                ICyTextFashionConsultant consultant = FashionConsultant;
                wireFont = consultant.GetFont();
                CyStyle style = new CyStyle(null, new CySolidBrush(consultant.GetFontColor()));
                if (artSupplies != null)
                {
                    style = artSupplies.RegisterStyle(style);
                }
                styles = new CyStyle[] {style, style, style, style, style};
            }
            else
            {
                ICyShapePreferences pref = (EditorSupporter != null) ?
                    (EditorSupporter).ShapePreference : GarreTecShapePreferences.ShapePreference;
                wireFont = pref.WireFont;
                styles = pref.GetAttachedAnnotationStyles(artSupplies);
            }
            // The font fields must be updated before _updatePointBasedTextBounds so the bounds
            // reflect the new size.
            m_family = wireFont.FontFamily;
            m_style = wireFont.Style;
            m_emSize = wireFont.Size;
            _updatePointBasedTextBounds();

            SetAllStyles(styles);
        }

        public override bool IsBasicShape
        {
            get
            {
                return false;
            }
        }

        public override bool EditorControlsFontStyle
        {
            get
            {
                return false;
            }
        }

        #region Inline editing size
        /// <summary>
        /// Cancelling an edit that leaves no text hides the annotation rather than showing an empty
        /// label.
        /// </summary>
        public override void CancelTextEdit()
        {
            base.CancelTextEdit();
            if (string.IsNullOrEmpty(EditText))
            {
                Visible = false;
            }
        }

        /// <summary>
        /// The repaint area is the display bounds shifted by the pending translation, joined with
        /// the boss's preview bounds. It is converted to client coordinates and grown by one pixel
        /// before being expanded for refresh.
        /// </summary>
        public void pvt_RefreshForMoveEdit()
        {
            CyCanvas myCanvas;
            if (GetReadyToRefresh(out myCanvas))
            {
                RectangleF myBounds = MaxDisplayBounds;
                myBounds.Offset(m_editTranslation);
                if (m_boss != null)
                {
                    myBounds = RectangleF.Union(myBounds, m_boss.EditPreviewEditBounds());
                }
                myBounds = myCanvas.WorldToClient(myBounds);
                myBounds.Inflate(1.0F, 1.0F);
                pvt_Refresh(CyGfxMethods.ExpandForRefresh(myBounds));
            }
        }
        #endregion

        /// <summary>
        /// Accepts letters, digits, '_', '[', ']' and ':'. "A[0]:1" passes; a space or '-' is
        /// rejected.
        /// </summary>
        private bool ValidateChars(char input)
        {
            bool valid = char.IsLetterOrDigit(input) || input == '_' || input == '[' ||
                     input == ']' || input == ':';
            return valid;
        }

        #region ICyCommandsVisible Members

        [CyNonSerializable]
        public static readonly CyCommandID EditLabelId = CyCommandID.ObtainID(GarreTecResource.ShapeCategory, GarreTecResource.EditWireLabelCmdName);
        [CyNonSerializable]
        private BarCommandLink[] m_links;

        /// <summary>
        /// Built on first read only when a framework exists and the attached boss does not handle
        /// edits itself; otherwise it returns the cached array or null. The handler is registered
        /// together with the links, so it is registered once until the Framework setter clears
        /// m_links.
        /// </summary>
        public override ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
        {
            get
            {
                if (m_links == null && Framework != null && m_boss != null && !m_boss.HandlesEdits)
                {
                    CyButtonCommand link = CyButtonCommand.Obtain(base.Framework, EditLabelId,
                                                                  GarreTecResource.EditNameAndWidthCmdText);
                    m_links = new BarCommandLink[] { link.CreateCommandLink(true) };

                    Framework.RegisterCommandHandler(EditLabelId, this, EditLabelClicked);
                }

                return m_links;
            }
        }

        public override WellaTo Framework
        {
            get
            {
                return base.Framework;
            }
            // Handlers are removed from the old framework and the links cleared before switching,
            // so CommandLinks rebuilds and registers with the new one.
            set
            {
                if (Framework != null)
                {
                    Framework.UnregisterAllCommandHandlers(this);
                    m_links = null;
                }
                base.Framework = value;
            }
        }

        /// <summary>
        /// Wire bosses are asked to show this annotation. Other bosses put it straight into inline
        /// edit mode through the editor supporter.
        /// </summary>
        private void EditLabelClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (Boss is CyWireShape)
            {
                Boss.ShowHidePeon(true);
            }
            else
            {
                EditorSupporter.PutAnnotationInEditMode(this);
            }
        }

        /// <summary>
        /// Runs the handler synchronously with the given arguments.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        /// <summary>
        /// Valid only for the edit-label command, and only while selected and approved by the
        /// editor supporter. Without a supporter it is always false.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            if (EditorSupporter == null)
            {
                return false;
            }

            if (commandId == EditLabelId && EditorSupporter.IsCommandValid(this) && Selected)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region IValleRixFormatShape, ICyBossPeonFormatShape Members

        /// <summary>
        /// Order: this annotation's own descriptors, then the boss's local descriptors, then the
        /// base annotation's.
        /// </summary>
        public override IEnumerable<CyPropDescriptor> FormatDescriptors
        {
            get
            {
                CyVector<CyPropDescriptor> descriptors = new CyVector<CyPropDescriptor>(LocalFormatDescriptors);
                if (Boss is ICyBossPeonFormatShape)
                {
                    descriptors.AddRange(((ICyBossPeonFormatShape)Boss).LocalFormatDescriptors);
                }
                descriptors.AddRange(base.FormatDescriptors);

                return descriptors;
            }
        }

        /// <summary>
        /// Uses the boss's validation, so this must only be used while a boss is attached.
        /// LocalFormatDescriptors adds it only in that case.
        /// </summary>
        private bool NamePropValidator(PropertyDescriptor pd, object value, out string msg)
        {
            CyErr err = Boss.Validate((string) value);
            msg = err.Message;
            return err.IsOk;
        }

        /// <summary>
        /// The base check runs only when neither the local nor the boss descriptors report a
        /// change.
        /// </summary>
        public override bool FormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
        {
            bool changed = HaveLocalFormatDescriptorsChanged(descriptors);
            if (Boss is ICyBossPeonFormatShape)
            {
                changed |= ((ICyBossPeonFormatShape)Boss).HaveLocalFormatDescriptorsChanged(descriptors);
            }

            if (changed)
            {
                return true;
            }

            return base.FormatDescriptorsChanged(descriptors);
        }

        /// <summary>
        /// Local changes are applied first, then the boss's, then the base annotation's.
        /// </summary>
        public override void ApplyFormatDescriptorsChanges(PropertyDescriptorCollection descriptors)
        {
            ApplyLocalFormatDescriptorsChanges(descriptors);
            if (Boss is ICyBossPeonFormatShape)
            {
                ((ICyBossPeonFormatShape)Boss).ApplyLocalFormatDescriptorsChanges(descriptors);
            }

            base.ApplyFormatDescriptorsChanges(descriptors);
        }

        #endregion

        #region IValleRixFormatShape Members

        /// <summary>
        /// The Name entry appears only when a boss is attached and does not handle edits;
        /// Justification is always offered.
        /// </summary>
        public IEnumerable<CyPropDescriptor> LocalFormatDescriptors
        {
            get
            {
                CyVector<CyPropDescriptor> descriptors = new CyVector<CyPropDescriptor>();
                if (m_boss != null && !m_boss.HandlesEdits)
                {
                    descriptors.Add(new CyPropDescriptor(typeof(string), GarreTecResource.Name, EditText, String.Empty,
                                       GarreTecResource.Label, Validator: NamePropValidator, SETTING_ID: m_nameInseName)
                                    );
                }
                descriptors.Add(new CyPropDescriptor(typeof(StringAlignment), GarreTecResource.Justification,
                                   StringFormat.Alignment, String.Empty, GarreTecResource.Label,
                                   null, new CyJusticifactionTypeConverter(), m_justificationInseName)
                                );

                return descriptors;
            }
        }

        /// <summary>
        /// ShouldSerializeValue on these descriptors acts as the "value was changed" flag. Missing
        /// entries count as unchanged.
        /// </summary>
        public bool HaveLocalFormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
        {
            bool changed = false;
            PropertyDescriptor pd = descriptors.Find(m_nameInseName, true);
            if (pd != null)
            {
                changed |= pd.ShouldSerializeValue(null);
            }
            pd = descriptors.Find(m_justificationInseName, true);
            if (pd != null)
            {
                changed |= pd.ShouldSerializeValue(null);
            }

            return changed;
        }

        public void ApplyLocalFormatDescriptorsChanges(PropertyDescriptorCollection descriptors)
        {
            PropertyDescriptor pd = descriptors.Find(m_nameInseName, true);
            if (pd != null && pd.ShouldSerializeValue(null))
            {
                // After the text changes, the model re-evaluates this shape.
                SetEditText((string)pd.GetValue(null));
                EditorSupporter.Model.Evaluate(this);
            }

            pd = descriptors.Find(m_justificationInseName, true);
            if (pd != null && pd.ShouldSerializeValue(null))
            {
                // Changing alignment would shift the text, so the old top-left is recorded and the
                // shape moved back. If the location moves from (10,5) to (4,5), MoveBy(6,0)
                // restores it.
                PointF oldLocation = EditBounds.Location;
                // A copied StringFormat is assigned back through the property so the setter runs,
                // rather than changing the existing format in place.
                StringFormat format = new StringFormat(StringFormat);
                format.Alignment = (StringAlignment)pd.GetValue(null);
                StringFormat = format;
                PointF newLocation = EditBounds.Location;
                MoveBy(oldLocation.X - newLocation.X, oldLocation.Y - newLocation.Y);
            }
        }

        #endregion
    }
}
