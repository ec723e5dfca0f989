/*
 * Three shapes for a UDB editing canvas: a finite-state-machine transition drawn as an editable
 * Bézier arc with a text label, and a title bar and body rectangle for an item. The transition's
 * label follows the arc's middle point through an offset that is captured at the start of a drag
 * and cleared when the drag ends. A suspend guard makes the arc's edit handlers ignore point
 * changes the shape makes itself. Moves, flips, rotations and edit steps go to the label first,
 * then to the base shape, and the arc is rebuilt afterwards. Text is stored by the Transition
 * setter and SetExpressions, but the label and tooltips show it only after PushComplete. The body
 * is created directly under a title and is later stretched by AdjustSize, while the title is
 * widened by AdjustWidth.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;
using System.Runtime.InteropServices;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base;
using NorleNo.Framework;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Db.GarreTec.Udb;
using System.Drawing.Drawing2D;

namespace NorleNo.Common.Db.GarreTec.Udb
{
	/// <summary>
	/// An FSM transition made of an arrowed arc and a label. The label is not a child of the
	/// composite: pvt_SetLayer puts it on the canvas separately, one above the arc's Zorder.
	/// </summary>
	[Guid("C2E19CCB-4564-406f-9B70-66AC4E053709")]
	[CyTypeMapper]
	[CySerializable(Version = 1)]
	public class CyUdbFsmTransitionShape : ValleRixCompositeShape, IValleRixConfigableShape<ICyUdbShapeEditor>, ICyBossShape, ICyBossForwardToPeon, ICyUdbTransition
	{
		/// <summary>
		/// The composite's only child; the transition's StartPoint, MiddlePoint and EndPoint read
		/// and write its points.
		/// </summary>
		readonly ValleRixBezierCurveShape m_arc;
		/// <summary>
		/// The label, or peon. DetachPeon sets this to null.
		/// </summary>
		CyAttachedAnnotation m_expr;
		[CyNonSerializable]
		readonly CySuspendDisableMethod m_suspendArcTracking = new CySuspendDisableMethod();
		[CyNonSerializable]
		PointF m_exprMidDelta;
		[CyNonSerializable]
		string m_transition;
		[CyNonSerializable]
		string m_expressions;

		/// <summary>
		/// The archive constructor does not subscribe to arc events; DeserializeFixup does that
		/// after loading.
		/// </summary>
		protected CyUdbFsmTransitionShape(CyArchiver ar)
			: base(ar)
		{
			m_exprMidDelta.X = float.NaN;
			m_exprMidDelta.Y = float.NaN;
		}

		public CyUdbFsmTransitionShape(PointF start, PointF mid, PointF end)
		{
			m_exprMidDelta.X = float.NaN;
			m_exprMidDelta.Y = float.NaN;

			// The label starts with the text "1'b1" and sits 6 units up and to the left of the
			// middle point.
			m_expr = new CyAttachedAnnotation("1'b1", mid, Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT);
			m_expr.Boss = this;
			m_expr.Editable = true;
			m_expr.MoveTo(mid.X - 6, mid.Y - 6);
			m_expr.SetAllStyles(CyUdbShapes.STYLES_TEXT_BLACK);

			Editable = true;
			m_arc = new ValleRixBezierCurveShape(start, mid, end, false);
			m_arc.Editable = true;
			// These four subscriptions are repeated in DeserializeFixup and removed in Dispose, so
			// the three lists must stay in step.
			m_arc.CurveEdited += m_arc_CurveEdited;
			m_arc.CurveEditing += m_arc_CurveEditing;
			m_arc.CurveLiveEditing += m_arc_CurveLiveEditing;
			m_arc.CurveEditingCanceled += m_arc_CurveEditingCanceled;

			// Runs before the shape is on a canvas, so IsValidPt finds no canvas and the arc
			// starts red.
			UpdateArcStyles();
			Add(m_arc);
		}

		public override bool CanEditGlobally
		{
			get { return false; }
		}

		public override bool CanEditLocally
		{
			get { return true; }
		}

		public override IEnumerable<ICyEditHandle> GetEditHandles()
		{
			// The arc supplies the handles, so dragging them raises the arc events handled below.
			return m_arc.GetEditHandles();
		}

		public CyCarton Carton { get { return (CyCarton)this.Tag; } }

		public CyUdbFsmTransition Owner { get { return (CyUdbFsmTransition)this.Carton; } }

		public PointF StartPoint
		{
			get { return m_arc.StartPoint; }
			set { m_arc.StartPoint = value; }
		}

		public PointF MiddlePoint
		{
			get { return m_arc.MiddlePoint; }
			set { m_arc.MiddlePoint = value; }
		}

		public PointF EndPoint
		{
			get { return m_arc.EndPoint; }
			set { m_arc.EndPoint = value; }
		}

		/// <summary>
		/// Order matters. The label is moved first so its offset is taken from the old middle
		/// point. The points are then set under suspension so the handlers ignore them. Finally the
		/// offset is cleared so the next drag captures a fresh one.
		/// </summary>
		public void RubberBandMoveEndPoints(PointF start, PointF middle, PointF end)
		{
			using (m_suspendArcTracking.Suspend())
			{
				UpdateExprLocation(middle);
				StartPoint = start;
				MiddlePoint = middle;
				EndPoint = end;
				ReleaseExprDelta();
			}
		}

		/// <summary>
		/// The arc is half-transparent black when both ends lie on a state shape and
		/// half-transparent red otherwise, with an arrowhead cap at the end. The editing style
		/// fills the first and last style slots.
		/// </summary>
		public void UpdateArcStyles(PointF start, PointF end)
		{
			Color col;
			if (IsValidPt(start) && IsValidPt(end))
				col = Color.FromArgb(128, Color.Black);
			else
				col = Color.FromArgb(128, Color.Red);

			Pen pen = new Pen(col, 1);
			pen.CustomEndCap = new AdjustableArrowCap(4, 4);

			CyStyle editing = new CyStyle(pen, null);
			CyStyle st = new CyStyle(pen, null);
			m_arc.SetAllStyles(editing, st, st, st, editing);
		}

		public void UpdateArcStyles()
		{
			UpdateArcStyles(StartPoint, EndPoint);
		}

		public void ReleaseExprDelta()
		{
			m_exprMidDelta = new PointF(float.NaN, float.NaN);
		}

		/// <summary>
		/// The first call of a drag captures the offset from the current MiddlePoint. Later calls
		/// reuse it, so the label keeps the same offset from the moving middle point.
		/// </summary>
		internal void UpdateExprLocation(PointF editingMiddle)
		{
			if (float.IsNaN(m_exprMidDelta.X))
			{
				m_exprMidDelta.X = m_expr.Location.X - this.MiddlePoint.X;
				m_exprMidDelta.Y = m_expr.Location.Y - this.MiddlePoint.Y;
			}

			PointF newPos = new PointF(editingMiddle.X + m_exprMidDelta.X, editingMiddle.Y + m_exprMidDelta.Y);
			CyUdbShapes.MoveSingleShapeTo(m_expr, newPos);
		}

		/// <summary>
		/// True only if some canvas item at this world point is a CyUdbFsmStateShape; false when
		/// the shape has no canvas.
		/// </summary>
		private bool IsValidPt(PointF pt)
		{
			CyCanvas canvas = GetAncestralCanvas();

			if (null != canvas)
			{
				List<CyShape> items = canvas.GetItemsAtWorld(pt);
				foreach (CyShape item in items)
				{
					if (item is CyUdbFsmStateShape)
						return true;
				}
			}
			return false;
		}

		#region CyShape Members

		public override float HitTestError
		{
			get
			{
				// A click within 6 units of the shape counts as a hit.
				return 6.0f;
			}
		}

		protected override CyStyle GetHitTestStyle()
		{
			return new CyStyle(new CyPen(Color.Black, 50), null);
		}

		/// <summary>
		/// Unsubscribes the same handlers the constructor and DeserializeFixup add, then disposes
		/// the label.
		/// </summary>
		protected override void Dispose(bool wasUser)
		{
			if (wasUser)
			{
				m_arc.CurveEdited -= m_arc_CurveEdited;
				m_arc.CurveEditing -= m_arc_CurveEditing;
				m_arc.CurveLiveEditing -= m_arc_CurveLiveEditing;
				m_arc.CurveEditingCanceled -= m_arc_CurveEditingCanceled;
				m_expr.Dispose();
			}
			base.Dispose(wasUser);
		}

		/// <summary>
		/// Edit bounds with a 6-unit margin. While the shape is selected or active, the bounds also
		/// include the label's center so the line to the label is repainted.
		/// </summary>
		public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
		{
			RectangleF rect = pvt_CalcEditBounds();
			rect.Inflate(6, 6);
			if ((Selected || Active) && Peon != null)
				rect = CyRectangleF.Union(rect, Peon.Center);
			return rect;
		}

		/// <summary>
		/// Fires repeatedly during a drag. The end points are adjusted by AdjustWorldPt and written
		/// back into e, the label follows the middle point, and the color shows whether the ends
		/// are valid.
		/// </summary>
		void m_arc_CurveLiveEditing(object sender, CyBezierCurveArg e)
		{
			if (!m_suspendArcTracking.IsSuspended)
			{
				Editing = true;
				e.End = CyUdbFsmStateEditHandles.AdjustWorldPt(this.Canvas, e.End);
				e.Start = CyUdbFsmStateEditHandles.AdjustWorldPt(this.Canvas, e.Start);
				UpdateExprLocation(e.Middle);
				UpdateArcStyles(e.Start, e.End);
			}
		}

		/// <summary>
		/// At the start of an edit, records an undo snapshot of Owner inside one undo session. This
		/// is skipped if the edit was cancelled or no owner carton is set.
		/// </summary>
		void m_arc_CurveEditing(object sender, CyBezierCurveArg e)
		{
			if (!m_suspendArcTracking.IsSuspended)
			{
				Editing = true;
				UpdateExprLocation(e.Middle);

				if (!e.Cancel && this.Owner != null)
				{
					using (this.EditorSupporter.CreateUndoSessionScope())
					{
						this.EditorSupporter.StartingUndoableModify(this.Owner);
						this.EditorSupporter.FinishedUndoableModify();
					}
				}
			}
		}

		/// <summary>
		/// The edit is finished: the offset is cleared and the color is checked against the final
		/// points.
		/// </summary>
		void m_arc_CurveEdited(object sender, EventArgs e)
		{
			if (!m_suspendArcTracking.IsSuspended)
			{
				Editing = false;
				ReleaseExprDelta();
				UpdateArcStyles(m_arc.StartPoint, m_arc.EndPoint);
			}
		}

		/// <summary>
		/// The label goes back to its offset from the restored middle point before the offset is
		/// cleared.
		/// </summary>
		void m_arc_CurveEditingCanceled(object sender, EventArgs e)
		{
			if (!m_suspendArcTracking.IsSuspended)
			{
				Editing = false;
				UpdateExprLocation(this.MiddlePoint);
				ReleaseExprDelta();
				m_exprMidDelta = new PointF(float.NaN, float.NaN);
			}
		}
		#endregion

		#region CyIDeserializationFixup Members

		[CyOnDeserializationFixupV2]
		public void DeserializeFixup(CyInstanceDesc id, CyClassDesc cd)
		{
			ZalroVio.SuppressUnused(id);
			ZalroVio.SuppressUnused(cd);

			m_arc.Editable = true;
			m_arc.CurveEdited += m_arc_CurveEdited;
			m_arc.CurveEditing += m_arc_CurveEditing;
			m_arc.CurveLiveEditing += m_arc_CurveLiveEditing;
			m_arc.CurveEditingCanceled += m_arc_CurveEditingCanceled;
		}
		#endregion

		#region IValleRixConfigableShape<ICyUdbShapeEditor> Members

		public override BarCommandLink[] CommandLinks
		{
			// The command links are built once and cached in m_links.
			get
			{
				if (m_links == null)
				{
					var configureCommand
						= CyButtonCommand.Obtain(Framework, CyInstShape.ConfigureId,
						                         GarreTecResource.ConfigureCmdText);
					m_links = new[]
					          {
					          	configureCommand.CreateCommandLink(true),
					          };
				}
				return m_links;
			}
		}

        CyErr IValleRixConfigableShape<ICyUdbShapeEditor>.Configure(ICyUdbShapeEditor shapeEditor)
		{
			// Opens the transition editor for the owning carton.
			shapeEditor.EditFsmTransition(Owner);
			return CyErr.Ok;
		}

		#endregion

		#region ICyPeonShape Members

		public CyErr Validate(string text)
		{
			return CyErr.Ok;
		}

		public void SetText(string text)
		{
		}

		public string DisplayKind
		{
			get { return "fsm arc"; }
		}

		public CyShape Peon { get { return m_expr; } }

		public void DetachPeon()
		{
			// The field is cleared before the boss link is detached. Bounds are then recomputed
			// without the label.
			CyAttachedAnnotation expr = m_expr;
			m_expr = null;
			if (expr.Boss != null)
				expr.DetachBoss();
			this.pvt_SetBoundsAndRefresh();
			this.pvt_OnShapeChanged();
		}

		public void ShowHidePeon(bool show)
		{
		}
		#endregion

		#region ICyBossShape Members

		public PointF OwnerLineCentroid { get { return m_arc.MiddlePoint; } }

		public bool HandlesEdits { get { return true; } }

		public CyErr PeonEdit(IDrateZaupporter editorSupporter)
		{
			// Opens the editor only if the supporter is an ICyUdbShapeEditor; returns Ok in every
			// case.
			ICyUdbShapeEditor shapeEditor = editorSupporter as ICyUdbShapeEditor;
			if (shapeEditor != null)
				shapeEditor.EditFsmTransition(Owner);
			return CyErr.Ok;
		}

		#endregion

		#region CyShape Members

		public override RectangleF pvt_CalcMaxDisplayBounds()
		{
			RectangleF rect = pvt_CalcEditBounds();
			rect.Inflate(6, 6);
			// The label is only included while it is still attached; after DetachPeon it is null.
			if ((Selected || Active) && m_expr != null && m_expr.Visible)
				rect = CyRectangleF.Union(rect, m_expr.Center);
			return rect;
		}

		#region CyGfxObject Members

		public override void pvt_OnStatusChanged(CyStatusChangedEventArgs e)
		{
			// When the canvas changes while both the arc and its label are selected, the selection
			// is replaced by the label alone.
			if (e.ChangedStatus == CyShape.CyStatus.Canvas || e.ChangedStatus == CyShape.CyStatus.Selectable)
				this.pvt_SetBoundsAndRefresh();

			if (Canvas != null && (e.ChangedStatus == CyShape.CyStatus.Canvas && Selected && m_expr.Selected))
				Canvas.SetSelectedItems(CySelectionType.Replace, m_expr);

			base.pvt_OnStatusChanged(e);
		}

		public override void UpdateFromPreferences()
		{
			base.UpdateFromPreferences();
			m_expr.UpdateFromPreferences();
		}
		#endregion

		#region CyShape Transform
		protected override void TrackTransform(System.Drawing.Drawing2D.Matrix m)
		{
			// Runs under suspension so the moved points do not start an edit, record undo or move
			// the label.
			using (m_suspendArcTracking.Suspend())
			{
				m_arc.StartPoint = CyGfxMethods.ApplyTransform(m, m_arc.StartPoint);
				m_arc.MiddlePoint = CyGfxMethods.ApplyTransform(m, m_arc.MiddlePoint);
				m_arc.EndPoint = CyGfxMethods.ApplyTransform(m, m_arc.EndPoint);
			}
		}

		public override void pvt_SingleMoveBy(float deltaX, float deltaY)
		{
			// The label and the base move first, then the arc curve is rebuilt from its moved
			// points; the flips and rotation below follow the same order.
			m_expr.pvt_SingleMoveBy(deltaX, deltaY);
			base.pvt_SingleMoveBy(deltaX, deltaY);
			m_arc.RecreateCurve();
		}

		public override void pvt_SingleFlipHorizontalAt(PointF pt)
		{
			m_expr.pvt_SingleFlipHorizontalAt(pt);
			base.pvt_SingleFlipHorizontalAt(pt);
			m_arc.RecreateCurve();
		}

		public override void pvt_SingleFlipVerticalAt(PointF pt)
		{
			m_expr.pvt_SingleFlipVerticalAt(pt);
			base.pvt_SingleFlipVerticalAt(pt);
			m_arc.RecreateCurve();
		}

		public override void pvt_SingleRotateAt(float degrees, PointF pt)
		{
			m_expr.pvt_SingleRotateAt(degrees, pt);
			base.pvt_SingleRotateAt(degrees, pt);
			m_arc.RecreateCurve();
		}
		#endregion

		#region CyShape Edit Interface
		public override void EditStart(bool drawOriginalAndEdited)
		{
			// Each edit step is passed to the label before the base, so the two move together.
			m_expr.EditStart(drawOriginalAndEdited);
			base.EditStart(drawOriginalAndEdited);
		}

		public override void EditCancel()
		{
			m_expr.EditCancel();
			base.EditCancel();
			this.pvt_SetBoundsAndRefresh();
		}

		public override void EditCommit()
		{
			m_expr.EditCancel();
			base.EditCommit();
			this.pvt_SetBoundsAndRefresh();
		}

		public override void EditDraw(PaintEventArgs e)
		{
			m_expr.EditDraw(e);
			base.EditDraw(e);
		}

		public override void EditScaleAt(float deltaX, float deltaY, PointF location)
		{
			m_expr.EditScaleAt(deltaX, deltaY, location);
			base.EditScaleAt(deltaX, deltaY, location);
		}

		public override void EditScaleTo(float deltaX, float deltaY, PointF location)
		{
			m_expr.EditScaleTo(deltaX, deltaY, location);
			// The base shape is scaled to the absolute size, the same as the label.
			base.EditScaleTo(deltaX, deltaY, location);
		}

		public override void EditMoveBy(float deltaX, float deltaY)
		{
			m_expr.EditMoveBy(deltaX, deltaY);
			base.EditMoveBy(deltaX, deltaY);
			m_expr.pvt_RefreshForMoveEdit();
		}

		public override void EditMoveTo(float deltaX, float deltaY)
		{
			m_expr.EditMoveTo(deltaX, deltaY);
			base.EditMoveTo(deltaX, deltaY);
			m_expr.pvt_RefreshForMoveEdit();
		}

		public override void EditRotateAt(float degrees, PointF center)
		{
			m_expr.EditRotateAt(degrees, center);
			base.EditRotateAt(degrees, center);
		}
		#endregion

		#region CyShape Meta Events
		public override void pvt_SetLayer(CyLayer layer, bool propogateToPeon)
		{
			// With a null layer, the label leaves its canvas only when propogateToPeon is set.
			// Otherwise the label is added one above this shape's Zorder unless it is already on a
			// canvas.
			if (layer == null)
			{
				if (m_expr.Canvas != null)
				{
					if (propogateToPeon)
						m_expr.Canvas.Remove(m_expr);
				}
			}
			else
			{
				if (!m_expr.IsOnCanvas)
				{
					layer.Canvas.AddAt(m_expr, Zorder + 1, layer);
				}
			}
			base.pvt_SetLayer(layer, propogateToPeon);
		}

		public override void pvt_InformClearZorder()
		{
			m_expr.ClearZorder();
		}

		protected override void pvt_InformEditable(bool value)
		{
			m_expr.Editable = value;
		}

		protected override void pvt_InformSelectable(bool value)
		{
			m_expr.Selectable = value;
		}

		protected override void pvt_InformTag(object newTag)
		{
			m_expr.Tag = newTag;
		}
		#endregion

		#region CyShape Draw
		public override void pvt_Draw(PaintEventArgs e, CyStyle style)
		{
			// The label's style is chosen in the order Active, Selected, Editing, Disabled,
			// Normal. The line to the label is drawn only while selected or active and not
			// editing.
			base.pvt_Draw(e, style);
			CyStyle st;
			if (Active)
				st = m_expr.StyleActive;
			else if (Selected)
				st = m_expr.StyleSelected;
			else if (Editing)
				st = m_expr.StyleEditing;
			else if (!Enabled)
				st = m_expr.StyleDisabled;
			else
				st = m_expr.StyleNormal;
			if ((Selected || Active) && !Editing)
				m_expr.pvt_DrawOwnerLine(e);
			m_expr.pvt_Draw(e, st);
		}
		#endregion

		#endregion

		[CyNonSerializable]
		BarCommandLink[] m_links;

		#region ICyUdbTransition Members

		/// <summary>
		/// The setter stores the expression text, or an empty string for null.
		/// </summary>
		public CyUdbExpr Transition { get { return null; } set { m_transition = value == null ? string.Empty : value.Expression; } }

		public int ExpressionCount { get { return 0; } }

		public IEnumerable<CyUdbNamedExpr> Expressions { get { yield return null; } }

		/// <summary>
		/// Builds one "name=expression" line per item, and Trim drops the last newline. Example:
		/// a=x and b=y give "a=x", a newline, "b=y". No items give "".
		/// </summary>
		public void SetExpressions(IEnumerable<CyUdbNamedExpr> exprs)
		{
			m_expressions = "";
			foreach (CyUdbNamedExpr expr in exprs)
			{
				m_expressions += expr.Name + "=" + expr.Expression + Environment.NewLine;
			}
			m_expressions = m_expressions.Trim();
		}

		/// <summary>
		/// Pushes the stored texts into the label. The composite, the arc and the label all get the
		/// same tooltip text.
		/// </summary>
		public void PushComplete()
		{
			// Just stuff the annotation with the last recorded text, but no refresh.
			m_expr.JamEditText(m_transition);
			m_expr.JamDisplayText(m_transition);
			ToolTipText = m_arc.ToolTipText = m_expr.ToolTipText = m_expressions;

			UpdateArcStyles();
		}

		#endregion

		#region ICyBossShape Members

		bool ICyBossShape.Selected { get { return Selected; } }

		CyCanvas ICyBossShape.Canvas { get { return Canvas; } }

		CyShape ICyBossShape.Parent { get { return Parent; } }

		bool ICyBossShape.Editing { get { return Editing; } }

		RectangleF ICyBossShape.EditPreviewEditBounds()
		{
			return EditPreviewEditBounds();
		}
		#endregion
	}

	/// <summary>
	/// A grey bar 12 units high with white, left-aligned text over it.
	/// </summary>
	[Guid("b0521644-92ca-4957-b3ff-fa6eb5f34672")]
	[CySerializable(Version = 1)]
	[CyTypeMapper]
	public class CyUdbTitleShape : ValleRixCompositeShape
	{
		public const float BORDER_WIDTH = 2;
		private const float TITLE_HEIGHT = 12;
		public static readonly CyPen TITLE_PEN = new CyPen(Color.FromArgb(126, 127, 126), BORDER_WIDTH);
		static readonly CyBrush TITLE_BRUSH = new CySolidBrush(Color.FromArgb(126, 127, 126));

		readonly ValleRixRectangleShape m_titleBar;
		readonly CyAnnotation m_titleText;

		public CyUdbTitleShape(CyArchiver ar)
			: base(ar)
		{
		}

		public CyUdbTitleShape(string text)
		{
			List<CyShape> items = new List<CyShape>();

			CyStyle st = new CyStyle(TITLE_PEN, TITLE_BRUSH);
			SetAllStyles(st, st, CyUdbModel.EditingStlye, st, st);

			// The bar starts 100 wide at the origin; the text is laid out inside its bounds.
			m_titleBar = new ValleRixRectangleShape(0, 0, 100, TITLE_HEIGHT);
			m_titleBar.SetAllStyles(st, st, CyUdbModel.EditingStlye, st, st);
			items.Add(m_titleBar);

			m_titleText = new CyAnnotation(text, m_titleBar.EditBounds, Control.DefaultFont, CyUdbShapes.TEXT_HEADER_LEFT_FORMAT);
			CyStyle stText = new CyStyle();
			stText.Brush = Brushes.White;
			m_titleText.SetAllStyles(stText);
			m_titleText.SetStyle(CyStyleType.Editing, CyUdbModel.EditingStlye);
			items.Add(m_titleText);

			Add(items.ToArray());
		}

		/// <summary>
		/// Width runs from this shape's left edge to the given shape's right edge, plus 6; the
		/// height stays 12. Example: left 10 and right 150 give a width of 146. Editable is turned
		/// on only for the scale and is off afterwards.
		/// </summary>
		public void AdjustWidth(CyShape rightMostShape)
		{
			float delta;
			RectangleF er = rightMostShape.EditBounds;
			delta = er.Right - EditBounds.Left + 6;
			Editable = true;
			CyUdbShapes.ScaleSingleShapeTo(this, new SizeF(delta, TITLE_HEIGHT));
			Editable = false;
		}

		public string GetText()
		{
			return m_titleText.DisplayText;
		}

		public void SetText(string text)
		{
			m_titleText.JamEditText(text);
			m_titleText.JamDisplayText(text);
		}
	}

	/// <summary>
	/// The grey background rectangle of a UDB item; it starts only BORDER_WIDTH high.
	/// </summary>
	[CyTypeMapper]
	[CySerializable(Version = 1)]
	[Guid("23e97726-7180-4e71-8020-f3e2cde34837")]
	public class CyUdbBodyShape : ValleRixRectangleShape
	{
		static readonly CyBrush BACKGROUND_BRUSH = new CySolidBrush(Color.FromArgb(191, 192, 191));

		public CyUdbBodyShape(CyArchiver ar)
			: base(ar)
		{
		}

		/// <summary>
		/// The body of a UDB item, below its title and as wide; AdjustSize later stretches it
		/// over the item's contents.
		/// </summary>
		public CyUdbBodyShape(CyUdbTitleShape title)
			: base(title.EditBounds.Left, title.EditBounds.Bottom, title.EditBounds.Width, CyUdbTitleShape.BORDER_WIDTH)
		{
			CyStyle st = new CyStyle(CyUdbTitleShape.TITLE_PEN, BACKGROUND_BRUSH);
			SetAllStyles(st, st, CyUdbModel.EditingStlye, st, st);
		}

		/// <summary>
		/// Width matches the title's width. Height runs from this shape's top to the given shape's
		/// bottom, plus 6. Example: top 12 and bottom 80 give a height of 74. Editable is on only
		/// while scaling.
		/// </summary>
		public void AdjustSize(CyUdbTitleShape title, CyShape shapeOnBottom)
		{
			float delta;
			RectangleF er = shapeOnBottom.EditBounds;
			delta = er.Bottom - EditBounds.Top + 6;
			Editable = true;
			CyUdbShapes.ScaleSingleShapeTo(this, new SizeF(title.EditBounds.Width, delta));
			Editable = false;
		}
	}
}
