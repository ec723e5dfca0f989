/*
 * Draws one finite-state-machine state on a diagram canvas as a rounded box with a name band, a
 * details area and a separate, movable text block listing the state's output assignments. The box,
 * divider and two labels are children of the composite, but the assignment block is held only as a
 * field, so nearly every move, flip, rotate, edit, layer, tag, draw and dispose override forwards
 * to it by hand before or after calling the base. Data comes from the model object stored in Tag;
 * setter methods push names, encoding text and expressions into the labels and tooltips. Before
 * saving, the encoding text is turned into a numeric value, and loading older data rebuilds the
 * text from that value.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Extensions.Common;

using ActiproSoftware.UIStudio.Bar;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// The serialization version of 2 is the threshold checked in DeserializationFixup, where data
    /// saved by version 1 get their encoding text rebuilt.
    /// </summary>
    [CyTypeMapper]
    [Guid("B691C893-1AB6-41ae-A0FF-98A37BE3C654")]
    [CySerializable(Version=2)]
    public class CyUdbFsmStateShape : ValleRixCompositeShape,
                                      IValleRixConfigableShape<ICyUdbShapeEditor>,
                                      ICyUdbFsmState,
                                      ICyBossShape,
                                      ICyBossForwardToPeon
    {
        #region Constants

        /// <summary>
        /// Fixed size of the rounded box; CreateInitialShape centres it on the given point and lays
        /// out the divider and labels from these two values.
        /// </summary>
        public const float SIZE_HEIGHT = 60F;
        public const float SIZE_WIDTH = 84F;

        #endregion

        #region Fields

        private static readonly CyStyle START_STYLE = new CyStyle(Pens.Black, Brushes.LightGreen);
        private static readonly CyStyle NOT_START_STYLE = new CyStyle(Pens.Black, Brushes.White);

        /// <summary>
        /// Per-status styles for a start state; every slot uses the green fill except the third,
        /// which takes the model's shared editing style. NOT_START_STYLES has the same layout with
        /// a white fill, so IsStartState can switch between the two arrays.
        /// </summary>
        private static readonly CyStyle[] START_STYLES = new[]
        {
            START_STYLE,
            START_STYLE,
            CyUdbModel.EditingStlye,
            START_STYLE,
            START_STYLE
        };

        private static readonly CyStyle[] NOT_START_STYLES = new[]
        {
            NOT_START_STYLE,
            NOT_START_STYLE,
            CyUdbModel.EditingStlye,
            NOT_START_STYLE,
            NOT_START_STYLE
        };
        /// <summary>
        /// Set to a new object before saving when there is no model or the encoding text does not
        /// interpolate cleanly, and cleared when it does.
        /// </summary>
        private object m_breakCreator30;

        /// <summary>
        /// Holds the derived machine name shown on the first line of the details label; the markers
        /// "&lt;unknown&gt;" and "&lt;multiple&gt;" also switch on error tooltips.
        /// </summary>
        private string m_startStateName;
        /// <summary>
        /// Numeric form of the encoding; only filled in before saving, and the source for
        /// m_encodingExpr when loading version 1 data.
        /// </summary>
        private readonly CyVerilogInt m_encoding;
        private string m_encodingExpr;

        private CyAnnotation m_stateName;
        private CyAnnotation m_details;
        private ValleRixRoundRectShape m_roundRect;
        /// <summary>
        /// The assignments text block, outside the composite's children; null after DetachPeon,
        /// which is why every forwarding override checks it first.
        /// </summary>
        private CyAttachedAnnotation m_assignments;

        /// <summary>
        /// Not saved, so the command links are rebuilt lazily after loading.
        /// </summary>
        [CyNonSerializable]
        private BarCommandLink[] m_links;

        #endregion
      
        #region Construction

        protected CyUdbFsmStateShape(CyArchiver ar)
            : base(ar) //-V3068
        {
        }

        /// <summary>
        /// Starts with the "&lt;unknown&gt;" marker and a zero encoding; the assignment block is
        /// built after the box because its position is taken from EditBounds.
        /// </summary>
        public CyUdbFsmStateShape(PointF center)
        {
            ZalroVio.SuppressUnused(m_assignments);
            Editable = true;

            m_startStateName = "<unknown>";
            m_encoding = new CyVerilogInt(0, 0);

            CreateInitialShape(center);
            CreateAssignmentShape();
        }

        private void CreateAssignmentShape()
        {
            var sf = new StringFormat();
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Near;

            // Placed 6 units right of the box's left edge and 6 below its bottom, with top-left
            // text alignment, and linked back to this shape as its boss.
            m_assignments = new CyAttachedAnnotation(
                string.Empty, new PointF(EditBounds.Left + 6, EditBounds.Bottom + 6),
                Control.DefaultFont, sf)
            {
                Boss = this,
                Editable = true
            };

            m_assignments.SetAllStyles(CyUdbShapes.STYLES_TEXT_BLACK);
        }

        private void CreateInitialShape(PointF center)
        {
            // Worked example: a center of (100, 100) gives left 58 and top 70, so the box spans
            // 58..142 by 70..130 and the divider sits at y 82.
            var left = center.X - (SIZE_WIDTH / 2f);
            var top = center.Y - (SIZE_HEIGHT / 2f);

            m_roundRect = new ValleRixRoundRectShape(left, top, SIZE_WIDTH, SIZE_HEIGHT, 6);
            m_roundRect.SetAllStyles(NOT_START_STYLES);

            var line = new ValleRixPolylineShape(new[] 
            { 
                new PointF(left, top + 12), 
                new PointF(left + SIZE_WIDTH, top + 12) 
            });

            line.SetAllStyles(NOT_START_STYLES);

            // The name label fills the 12-unit band above the divider, inset 6 on each side (72 =
            // 84 - 2 * 6); the details label starts 6 below the divider and is 24 high, room for
            // two lines.
            var bounds = new RectangleF(left + 6, top, 72, 12);
            m_stateName = new CyAnnotation(string.Empty, bounds,
                                           Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT);
            m_stateName.SetAllStyles(CyUdbShapes.STYLES_TEXT_BLACK);

            bounds = new RectangleF(left + 6, line.EditBounds.Bottom + 6, 72, 24);
            m_details = new CyAnnotation(string.Empty, bounds
                , Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT);
            m_details.SetAllStyles(CyUdbShapes.STYLES_TEXT_BLACK);

            // The assignment block is deliberately not passed here, so composite operations do not
            // reach it and the overrides below forward to it instead.
            Add(m_roundRect, line, m_stateName, m_details);
        }

        #endregion

        #region State Shape Overrides

        protected override float SelectionMarginSize
        {
            get { return 6F; }
        }

        public override bool CanEditOnHover
        {
            get { return true; }
        }

        public override bool CanEditLocally
        {
            get { return true; }
        }

        public override bool CanEditGlobally
        {
            get { return false; }
        }

        public override IEnumerable<ICyEditHandle> GetEditHandles()
        {
            return new ICyEditHandle[] { new CyUdbFsmStateEditHandles(this, EditorSupporter) };
        }

        /// <summary>
        /// The leader line from the assignment block to the state is drawn only when the block
        /// exists, the state is selected or active, it is not being edited, and the block has
        /// display text.
        /// </summary>
        private bool DisplayOwnerDrawLine()
        {
            if (Peon != null)
            {
                if (Selected || Active)
                {
                    if (!Editing)
                    {
                        return !string.IsNullOrEmpty(m_assignments.TextShape.DisplayText);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Starts from the edit bounds grown by 6 on every side, matching the selection margin, and
        /// stretches to the block's center when the leader line shows so repaints cover the line.
        /// </summary>
        public override RectangleF pvt_CalcMaxDisplayBounds()
        {
            var maxBounds = pvt_CalcEditBounds();
            maxBounds.Inflate(6, 6);

            if (DisplayOwnerDrawLine())
            {
                maxBounds = CyRectangleF.Union(maxBounds, Peon.Center);
            }

            return maxBounds;
        }
        #endregion

        #region Accessors

        /// <summary>
        /// Casts Tag directly, so a Tag of another type throws; State casts the same object again
        /// to the FSM state model.
        /// </summary>
        public CyCarton Carton
        {
            get { return (CyCarton)Tag; }
        }

        public CyUdbFsmState State
        {
            get { return (CyUdbFsmState)Carton; }
        }

        #endregion

        #region Helpers
    
        /// <summary>
        /// Example: a machine name "Main" with no encoding text gives "Main" on the first line and
        /// "1'b?" on the second; display and edit text are set together so editing starts from what
        /// is shown.
        /// </summary>
        private void UpdateDetails()
        {
            var encodingText = string.IsNullOrEmpty(m_encodingExpr) ? "1'b?" : m_encodingExpr;
            var infoText = string.Format("{0}\n{1}", m_startStateName, encodingText);

            m_details.JamDisplayText(infoText);
            m_details.JamEditText(infoText);
        }

        #endregion

        /// <summary>
        /// Built on first access and cached; the single link runs the shared configure command.
        /// </summary>
        public override BarCommandLink[] CommandLinks
        {
            get
            {
                if (m_links == null)
                {
                    var cmd = CyButtonCommand.Obtain(Framework, CyInstShape.ConfigureId, GarreTecResource.ConfigureCmdText);
                    m_links = new[] { cmd.CreateCommandLink(true) };
                }

                return m_links;
            }
        }

        #region IValleRixConfigableShape<ICyUdbShapeEditor> Members

        /// <summary>
        /// Opens the state editor for the model; it returns Ok whether or not the editor made
        /// changes.
        /// </summary>
        CyErr IValleRixConfigableShape<ICyUdbShapeEditor>.Configure(ICyUdbShapeEditor shapeEditor)
        {
            shapeEditor.EditFsmState(State);
            return CyErr.Ok;
        }

        #endregion

        #region ICyUdbFsmState Members

        public GarreTecName StateName
        {
            get { return State.StateName; }
        }

        /// <summary>
        /// Sets edit and display text together so the label does not show one value and edit
        /// another.
        /// </summary>
        public void SetStateName(string name)
        {
            m_stateName.JamEditText(name);
            m_stateName.JamDisplayText(name);
        }

        /// <summary>
        /// The getter reads the model while the setter only swaps the box fill between the green
        /// and white style sets; the model value itself is not changed here.
        /// </summary>
        public bool IsStartState
        {
            get { return State.IsStartState; }
            set { m_roundRect.SetAllStyles(value ? START_STYLES : NOT_START_STYLES); }
        }

        /// <summary>
        /// Gets or sets the reset condition.
        /// </summary>
        public CyUdbExpr ResetCondition
        {
            get { return null; }
            set {
            }
        }

        public GarreTecName UserMachineName
        {
            get { return State.UserMachineName; }
        }

        public GarreTecName DerivedMachineName
        {
            get { return State.DerivedMachineName; }
        }

        public void SetUserMachineName(string name)
        {
            ZalroVio.SuppressUnused(name);
        }

        /// <summary>
        /// Tooltips change only for the two markers; other names leave any tooltip set earlier, for
        /// example by SetExpressions, in place. The details label is rebuilt in every case.
        /// </summary>
        public void SetDerivedMachineName(string name)
        {
            m_startStateName = name;

            if (m_startStateName == "<unknown>")
            {
                ToolTipText = "Error: This state is not reachable from any start states.";
                m_details.ToolTipText = ToolTipText;
                m_stateName.ToolTipText = ToolTipText;
            }
            else if (m_startStateName == "<multiple>")
            {
                ToolTipText = "Error: This state is reachable from multiple start states.";
                m_details.ToolTipText = ToolTipText;
                m_stateName.ToolTipText = ToolTipText;
            }

            UpdateDetails();
        }

        public IEnumerable<CyUdbNamedExpr> Expressions
        {
            get { return State.Expressions; }
        }

        public int ExpressionCount
        {
            get { return State.ExpressionCount; }
        }

        /// <summary>
        /// Builds one "name=expression" line per entry; TrimEnd drops the final newline, so [a = 1,
        /// b = x] gives two lines without a trailing break, and an empty sequence gives an empty
        /// string. The same text becomes the tooltip of this shape and each child, replacing any
        /// error tooltip from SetDerivedMachineName.
        /// </summary>
        public void SetExpressions(IEnumerable<CyUdbNamedExpr> exprs)
        {
            var sb = new StringBuilder();

            foreach (CyUdbNamedExpr expr in exprs)
            {
                sb.Append(expr.Name);
                sb.Append("=");
                sb.AppendLine(expr.Expression);
            }

            var allExprs = sb.ToString().TrimEnd();

            foreach (CyShape shape in Shapes)
            {
                shape.ToolTipText = allExprs;
            }

            ToolTipText = allExprs;

            // The block can be null after DetachPeon, so only tooltips are updated then.
            if (m_assignments != null)
            {
                m_assignments.JamDisplayText(allExprs);
                m_assignments.JamEditText(allExprs);
            }
        }

        /// <summary>
        /// Setting the text rebuilds the details label; null or empty text shows as "1'b?".
        /// </summary>
        public string EncodingExpr
        {
            get { return m_encodingExpr; }
            set 
            {
                m_encodingExpr = value;
                UpdateDetails();
            }
        }

        public IEnumerable<string> OutboundTransitionIdsInOrder
        {
            get { yield return null; }
        }

        public void SetOutboundTransitionOrder(IEnumerable<string> outboundTransitionsInOrder)
        {
        }

        /// <summary>
        /// Recreates the assignment block if it was detached, so showing or hiding always has a
        /// block to act on.
        /// </summary>
        public bool ShowAssignments
        {
            get { return true; }
            set
            {
                if (m_assignments == null)
                {
                    CreateAssignmentShape();
                }

                m_assignments.Visible = value;
            }
        }

        public string UniqueId
        {
            get { return null; }
            set {  }
        }

        public void PushComplete()
        {
        }

        public CyErr Validate(string text)
        {
            return CyErr.Ok;
        }

        public void SetText(string text)
        {
        }

        #endregion

        #region ICyBossForwardToPeon Member

        public string DisplayKind
        {
            get { return "fsm state outputs"; }
        }

        public CyShape Peon
        {
            get { return m_assignments; }
        }

        /// <summary>
        /// Clears the field before detaching so the forwarding overrides stop touching the block,
        /// then recomputes bounds and reports the change so the canvas drops the leader line area.
        /// </summary>
        public void DetachPeon()
        {
            var temp = m_assignments;
            m_assignments = null;

            if (temp.Boss != null)
            {
                temp.DetachBoss();
            }

            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        public void ShowHidePeon(bool show)
        {

        }

        public PointF OwnerLineCentroid
        {
            get { return Center; }
        }

        public bool HandlesEdits
        {
            get { return true; }
        }

        /// <summary>
        /// Unlike Configure, this accepts any editor supporter and does nothing when it is not a
        /// UDB shape editor.
        /// </summary>
        public CyErr PeonEdit(IDrateZaupporter editorSupporter)
        {
            var udbEditor = editorSupporter as ICyUdbShapeEditor;
            if (udbEditor != null)
            {
                udbEditor.EditFsmState(State);
            }

            return CyErr.Ok;
        }

        #endregion

        #region ICyShape, ICyBossShape Members

        /// <summary>
        /// Bounds are refreshed on selection and move because the leader line area depends on both.
        /// If the state and its block are selected together, the selection is replaced by the block
        /// alone.
        /// </summary>
        public override void pvt_OnStatusChanged(CyStatusChangedEventArgs e)
        {
            if (e.ChangedStatus == CyStatus.Selected
                || e.ChangedStatus == CyStatus.Moved)
            {
                pvt_SetBoundsAndRefresh();
            }
            if (Canvas != null)
            {
                if (m_assignments != null)
                {
                    if (e.ChangedStatus == CyStatus.Selected)
                    {
                        if (Selected)
                        {
                            if (m_assignments.Selected)
                            {
                                Canvas.SetSelectedItems(CySelectionType.Replace, m_assignments);
                            }
                        }
                    }
                }
            }

            base.pvt_OnStatusChanged(e);
        }

        public override void UpdateFromPreferences()
        {
            base.UpdateFromPreferences();
            if (m_assignments != null)
            {
                m_assignments.UpdateFromPreferences();
            }
        }

        /// <summary>
        /// The block is moved first with the same delta so it keeps its offset from the state; the
        /// same pattern holds for the flip and rotate overrides below.
        /// </summary>
        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            if (m_assignments != null)
            {
                m_assignments.pvt_SingleMoveBy(deltaX, deltaY);
            }
            base.pvt_SingleMoveBy(deltaX, deltaY);
        }
        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            if (m_assignments != null)
            {
                m_assignments.pvt_SingleFlipHorizontalAt(pt);
            }
            base.pvt_SingleFlipHorizontalAt(pt);
        }

        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            if (m_assignments != null)
            {
                m_assignments.pvt_SingleFlipVerticalAt(pt);
            }
            base.pvt_SingleFlipVerticalAt(pt);
        }

        public override void pvt_SingleRotateAt(float degrees, PointF pt)
        {
            if (m_assignments != null)
            {
                m_assignments.pvt_SingleRotateAt(degrees, pt);
            }
            base.pvt_SingleRotateAt(degrees, pt);
        }

        /// <summary>
        /// Puts the block into edit mode alongside the state so both preview the same edit.
        /// </summary>
        public override void EditStart(bool drawOriginalAndEdited)
        {
            if (m_assignments != null)
            {
                m_assignments.EditStart(drawOriginalAndEdited);
            }
            base.EditStart(drawOriginalAndEdited);
        }

        /// <summary>
        /// Bounds are refreshed after the base call because the edit may have changed size or
        /// position.
        /// </summary>
        public override void EditCancel()
        {
            if (m_assignments != null)
            {
                m_assignments.EditCancel();
            }
            base.EditCancel();
            pvt_SetBoundsAndRefresh();
        }

        public override void EditCommit()
        {
            if (m_assignments != null)
            {
                m_assignments.EditCancel();
            }
            base.EditCommit();
            pvt_SetBoundsAndRefresh();
        }

        public override void EditDraw(PaintEventArgs e)
        {
            if (m_assignments != null)
            {
                m_assignments.EditDraw(e);
            }
            base.EditDraw(e);
        }

        public override void EditScaleAt(float deltaX, float deltaY, PointF location)
        {
            if (m_assignments != null)
            {
                m_assignments.EditScaleAt(deltaX, deltaY, location);
            }

            base.EditScaleAt(deltaX, deltaY, location);
        }
        public override void EditScaleTo(float deltaX, float deltaY, PointF location)
        {
            if (m_assignments != null)
            {
                m_assignments.EditScaleTo(deltaX, deltaY, location);
            }

            base.EditScaleTo(deltaX, deltaY, location);
        }

        /// <summary>
        /// The block is refreshed after both have moved so its leader line follows the new
        /// position; EditMoveTo does the same.
        /// </summary>
        public override void EditMoveBy(float deltaX, float deltaY)
        {
            if (m_assignments != null)
            {
                m_assignments.EditMoveBy(deltaX, deltaY);
            }
            base.EditMoveBy(deltaX, deltaY);
            if (m_assignments != null)
            {
                m_assignments.pvt_RefreshForMoveEdit();
            }
        }

        public override void EditMoveTo(float deltaX, float deltaY)
        {
            if (m_assignments != null)
            {
                m_assignments.EditMoveTo(deltaX, deltaY);
            }
            base.EditMoveTo(deltaX, deltaY);
            if (m_assignments != null)
            {
                m_assignments.pvt_RefreshForMoveEdit();
            }
        }

        public override void EditRotateAt(float degrees, PointF center)
        {
            if (m_assignments != null)
            {
                m_assignments.EditRotateAt(degrees, center);
            }
            base.EditRotateAt(degrees, center);
        }

        /// <summary>
        /// A null layer means the state is leaving the canvas, and the block is removed only when
        /// propagation is requested. Otherwise the block is added one place above the state's
        /// z-order so it draws on top.
        /// </summary>
        public override void pvt_SetLayer(CyLayer layer, bool propogateToPeon)
        {
            if (m_assignments != null)
            {
                if (layer == null)
                {
                    if (m_assignments.Canvas != null)
                    {
                        if (propogateToPeon)
                        {
                            m_assignments.Canvas.Remove(m_assignments);
                        }
                    }
                }
                else
                {
                    if (m_assignments != null)
                    {
                        if (!m_assignments.IsOnCanvas)
                        {
                            layer.Canvas.AddAt(m_assignments, Zorder + 1, layer);
                        }
                    }
                }
            }
            base.pvt_SetLayer(layer, propogateToPeon);
        }

        public override void pvt_InformClearZorder()
        {
            if (m_assignments != null)
            {
                m_assignments.ClearZorder();
            }
        }

        /// <summary>
        /// Gives the block the same Tag so both shapes map to the same model object.
        /// </summary>
        protected override void pvt_InformTag(object newTag)
        {
            if (m_assignments != null)
            {
                m_assignments.Tag = newTag;
            }
        }
        
        /// <summary>
        /// The state is drawn first, then the leader line, then the block, so the block sits on
        /// top. The block's style follows the state's status in order disabled, editing, active,
        /// selected, normal; a state both selected and editing uses the editing style.
        /// </summary>
        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            base.pvt_Draw(e, style);
            
            if (m_assignments != null)
            {
                if (DisplayOwnerDrawLine())
                {
                    m_assignments.pvt_DrawOwnerLine(e);
                }

                CyStyle assignStyle;
                if (!Enabled)
                {
                    assignStyle = m_assignments.StyleDisabled;
                }
                else if (Editing)
                {
                    assignStyle = m_assignments.StyleEditing;
                }
                else if (Active)
                {
                    assignStyle = m_assignments.StyleActive;
                }
                else if (Selected)
                {
                    assignStyle = m_assignments.StyleSelected;
                }
                else
                {
                    assignStyle = m_assignments.StyleNormal;
                }
                
                m_assignments.pvt_Draw(e, assignStyle);
            }
        }
        #endregion

        #region ICyShape, ICyBossShape Members
        /// <summary>
        /// Explicit members that expose the state's own status and geometry to the assignment block
        /// through the boss interface.
        /// </summary>
        bool ICyBossShape.Selected
        {
            get { return Selected; }
        }
        CyCanvas ICyBossShape.Canvas
        {
            get { return Canvas; }
        }
        CyShape ICyBossShape.Parent
        {
            get { return Parent; }
        }
        bool ICyBossShape.Editing
        {
            get { return Editing; }
        }
        RectangleF ICyBossShape.EditPreviewEditBounds()
        {
            return EditPreviewEditBounds();
        }
        #endregion

        #region ICyShape, ICyBossShape Members

        /// <summary>
        /// Disposed here because the block is not a child and the base disposal does not reach it.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser && m_assignments != null)
            {
                m_assignments.Dispose();
            }

            base.Dispose(wasUser);
        }
        #endregion

        #region Serialization

        [CyOnBeforeSerializationV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void OnBeforeSerialize(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            if (State.UdbModel == null)
            {
                m_breakCreator30 = new CyBreakCreator30();
            }

            else
            {
                var interpRes = CyUdbExpr.Interpolate(m_encodingExpr, State.UdbModel);
                var verilogRes = CyVerilogInt.CreateFromVlogLiteral(interpRes);

                if (verilogRes.IsOk)
                {
                    m_encoding.Width = verilogRes.Value.Width;
                    m_encoding.Value = verilogRes.Value.RawValue;
                }

                // The field is cleared only when interpolation succeeds and leaves the text
                // unchanged.
                if (interpRes.IsNotOk || interpRes.Value != m_encodingExpr)
                {
                    m_breakCreator30 = new CyBreakCreator30();
                    ZalroVio.SuppressUnused(m_breakCreator30);
                }

                else
                {
                    m_breakCreator30 = null;
                }
            }
        }

        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);

            if (oldCD.Version < 2)
            {
                m_encodingExpr = m_encoding.ToString(CyVerilogInt.CyFormat.Bin);           
            }
        }

        #endregion
    }
}
