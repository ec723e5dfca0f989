/*
 * Routes the editor's canvas mouse events to the base sheet editor's handlers and builds the
 * provisional shapes drawn while creating rectangles, lines, ellipses, arcs and text annotations.
 * Finished text edits and new shapes are recorded as undo entries inside sessions on the parent's
 * undo stack. Committing a move of the selected shapes pushes each shape's pre-move state in one
 * session, and when rubber-banding is engaged it waits on a background router through wait handles
 * and undoes the move if routing fails. CancelCurrentOperation is the shared exit path, tearing
 * down whatever state the current interaction mode built.
 */
#region Using directives

using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Media;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Gde.Common.Properties;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Framework;

#endregion

namespace NorleNo.Gde.Common
{
	public partial class ValleRixEditor<Tdoc, Tmodel> : ValleRixSheetEditor<Tdoc, Tmodel>, ICyPasteHelperController, ICyZoomTarget
		where Tdoc : ValleRixDocument<Tmodel>
		where Tmodel : CySsModel
	{
		/// <summary>
		/// Dispatches on the current interaction mode but never changes InteractionMode itself. It
		/// is reached from a right click in canvas_MouseDown and from
		/// CancelOrCommitMoveOnSelectedShapes when the first selected shape is not editing; derived
		/// editors may override it.
		/// </summary>
		protected virtual void CancelCurrentOperation()
		{
			// The status bar message goes first so that no cancel path leaves it showing.
			if (StatusBarMessage != null)
			{
				StatusBarMessage.Dispose();
				StatusBarMessage = null;
			}

			switch (InteractionMode)
			{
				case CyInteractionMode.CreatingAnnotation:
					CyAnnotationTool.Instance.CancelCreation(Sheet.Canvas);
					break;

				case CyInteractionMode.CreatingRect:
				case CyInteractionMode.CreatingEllipse:
				case CyInteractionMode.CreatingArc:
					CyShapeCreationTool.Instance.CancelCreation(Sheet.Canvas);
					break;

				case CyInteractionMode.CreatingLine:
					CyShapeCreationTool.Instance.CancelCreation(Sheet.Canvas);
					break;
                
				// The router thread is stopped and its connection list cleared before the shapes'
				// pending edits are discarded, so no routing runs against positions that are being
				// reverted.
				case CyInteractionMode.Move:
					RbrRemoveManager();
					RbrDisengage();
					this.Sheet.Canvas.ScrollWhenMouseInCanvasMargin = false;
					foreach (CyShape 
						shape in this.Sheet.Canvas.SelectedShapes)
					{
						if (shape.Editing)
						{
							shape.EditCancel();
						}
					}

					// With handles present but idle, the handles are rebuilt around the current
					// selection; with handles mid-edit, that edit is ended instead; with no
					// handles, neither happens.
					if (m_globalHandles != null && !m_globalHandles.IsEditing)
					{
						AddEditHandles(this.Canvas, this.Canvas.SelectedShapes);
					}
					else if (m_globalHandles != null && m_globalHandles.IsEditing)
					{
						m_globalHandles.EndEdit();
					}
					break;


				case CyInteractionMode.EditingTextShape:
					CyAnnotationEditingTool.Instance.CancelEdit();

					// Closing an open session here keeps the undo stack from being left in a
					// session after an abandoned text edit.
					if (Parent.UndoStack.IsInSession)
					{
						ValleRixSessionScope.StopSession(Parent.UndoStack, UndoHelper);
					}

					this.UpdateToolbarFormatSettingsBasedOnSelection();

					break;

				case CyInteractionMode.Select:
				case CyInteractionMode.ZoomSelect:
					// A rubber-band selection is ended only when the canvas is not panning, and it
					// is stopped at the current mouse position converted to client coordinates.
					if (!Canvas.IsPanning)
					{
						if (m_selectionRect != null)
						{
							PointF mouseLoc = this.Canvas.PointToClient(MousePosition);
							m_selectionRect.StopAtClientPt(mouseLoc);
							m_selectionRect = null;
							this.Canvas.ScrollWhenMouseInCanvasMargin = false;
						}
					}
					break;

				case CyInteractionMode.Ready:
					if (m_globalHandles != null && m_globalHandles.IsEditing)
					{
						m_globalHandles.EndEdit();
					}
					break;

				case CyInteractionMode.PasteMove:
					this.Canvas.ScrollWhenMouseInCanvasMargin = false;
					// Only pending paste shapes that already reached the canvas are edit-cancelled
					// and removed; both pending lists are then emptied and the paste callback is
					// told the paste was cancelled.
					foreach (CyShape shape in m_pendingPasteShapes)
					{
						if (shape.IsOnCanvas)
						{
							shape.EditCancel();
							Canvas.Remove(new CyShape[] {shape});
						}
					}
					m_pendingPaste.Clear();
					m_pendingPasteShapes.Clear();

					CallPasteCallback(true);
					break;
			}
		}


		/// <summary>
		/// Invokes the registered paste callback at most once per registration; with no callback it
		/// does nothing. Clearing the field before the call matters because a callback that
		/// registers a new callback would otherwise have it wiped on return.
		/// </summary>
		private void CallPasteCallback(bool canceled)
		{
			if (m_pasteCallback != null)
			{
				var pasteStartedCallback = m_pasteCallback;

				// Cleanup in case the callback launches something else that might also need this to run
				m_pasteCallback = null;

				// Report what we found
				pasteStartedCallback(canceled);
			}
		}

		private void canvas_Paint(object sender, PaintEventArgs e)
		{
			Point scrollpos = this.Canvas.AutoScrollPosition;	// capture for adjustment during OnCanvasPaintHandler

   			OnCanvasPaintHandler(Canvas, e);

			// Stored only after the handler returns, so during OnCanvasPaintHandler
			// m_scrollLocation still holds the scroll position from the previous paint.
			m_scrollLocation = scrollpos;
		}


        private void canvas_MouseMove(object sender, MouseEventArgs e)
		{
			// do the base class activities
			if ( (e.Button & MouseButtons.Left) != MouseButtons.Left )
			{
				// Any move without the left button clears the drag-threshold rectangle and the
				// press flag set in canvas_MouseDown.
				m_dragRect = CyRectangleF.Empty;
				m_leftButtonDownHappenedInEditor = false;

			}
			// won't move a shape before mousedown
			if (InteractionMode != CyInteractionMode.Move || m_globalHandles == null || !m_globalHandles.IsEditing)
			{
				// The base move handler is skipped only in Move mode while the global edit handles
				// are editing, since the handles then drive the drag.
				OnCanvasMouseMoveHandler(Canvas, e);
			}

			// Cursor feedback in Move mode: the hit test is first made at the raw pointer, then
			// retried at the grid-snapped world point, so a shape under the snapped position still
			// shows the hand. Edit-handle shapes are excluded both times, and the cursor is left
			// alone while panning.
			CyShape shape = Canvas.GetItemAt(e.Location);

			if (!(shape is CyEditHandleShape) && InteractionMode == CyInteractionMode.Move &&( m_globalHandles == null || !m_globalHandles.IsEditing))
			{
				if (shape != null && !Canvas.IsPanning)
				{
					ChangeCursor(Cursors.Hand);
				}
				else
				{
					shape = Canvas.GetItemAtWorld(ForceAdjustForGrid(Canvas.ClientToWorld(e.Location)));
					if (!(shape is CyEditHandleShape))
					{
						if (shape != null && !Canvas.IsPanning)
						{
							ChangeCursor(Cursors.Hand);
						}
						else if (!Canvas.IsPanning)
						{
							ChangeCursor(Cursors.Default);
						}
					}
				}
			}

			// do drag mouse and editing
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && MovedEnough(e.Location, new Point(0, 0)))
            {
				// won't move a shape before mousedown (reason: have to have drag base reference)
				if (InteractionMode != CyInteractionMode.Move || m_globalHandles == null || !m_globalHandles.IsEditing)
				{
					// The dragging handler runs before m_mouseWorldLocation is updated below, so
					// during the handler that field still holds the previous drag position.
					OnCanvasMouseDraggingHandler(Canvas, e);
				}
                // Updated on every qualifying drag step even when the handler is skipped;
                // GetShapeScaleUpdate measures its cursor delta from this value.
                m_mouseWorldLocation = Canvas.ClientToWorld(e.Location);
			}
		}

		private void canvas_MouseUp(object sender, MouseEventArgs e)
		{
			// do the base class activities
			if (e.Button != MouseButtons.Left)
			{
				m_dragRect = CyRectangleF.Empty;
				m_leftButtonDownHappenedInEditor = false;
			}

			CyShape shape = Canvas.GetItemAt(e.Location);

			// This test matches the one in canvas_MouseDown, so a press and its release on a
			// foreground-layer shape in Move mode both bypass the base handlers.
			if (InteractionMode != CyInteractionMode.Move || shape == null || shape.Layer != Canvas.ForegroundLayer)
			{
				OnCanvasMouseUpHandler(Canvas, e);
			}
			else if (m_globalHandles != null && m_globalHandles.IsEditing)
			{
				// The edit handles end their own drag (their release handler runs after this one); the
				// Move their press began ends here, without the cancel the mode setter makes of it.
				m_interactionMode = CyInteractionMode.Ready;
				SetCommandIconAndCursor();
			}

			// Runs after every release, whichever branch was taken.
			this.Framework.UpdateCommandValidity();
		}

		private void canvas_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// The drag-threshold rectangle is sized by the system drag size and taken at the
				// press point.
				m_dragRect = new CyRectangleF(e.Location, SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);
				m_leftButtonDownHappenedInEditor = true; // set for double-click detection

				m_mouseDownLoc = e.Location;
			}

			// A right press cancels the current operation only when global edit handles exist, and
			// it does so before the base press handler runs.
			if (e.Button == MouseButtons.Right && m_globalHandles != null)
			{
				this.CancelCurrentOperation();
			}

			CyShape shape = Canvas.GetItemAt(e.Location);

			if (InteractionMode != CyInteractionMode.Move || shape == null || shape.Layer != Canvas.ForegroundLayer)
			{
				OnCanvasMouseDownHandler(Canvas, e);
			}
		}

		private void canvas_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			OnCanvasMouseDoubleClickHandler(Canvas, e);
		}

		
		private ValleRixRectangleShape GetCreationRectangleShape(PointF location)
		{
			// The shape starts at one world unit square at the press point so it has a non-zero
			// size before dragging grows it.
			ValleRixRectangleShape shape = new ValleRixRectangleShape(location.X, location.Y, 1, 1);

			SetupFilledShape(shape);

			return shape;
		}
		private ValleRixPolylineShape GetCreationLineShape(PointF location)
		{
			// The second point is offset by CreationEpsilon on both axes so that the new line's
			// two points are distinct.
			ValleRixPolylineShape shape = new ValleRixPolylineShape(new PointF[] { location, new PointF(location.X + CreationEpsilon, location.Y + CreationEpsilon) });

			SetupOutlineShape(shape);

			return shape;
		}
		private ValleRixEllipseShape GetCreationEllipseShape(PointF location)
		{
			ValleRixEllipseShape shape = new ValleRixEllipseShape(new RectangleF(location.X, location.Y, 1, 1));

			SetupFilledShape(shape);

			return shape;
		}
		private ValleRixArcShape GetCreationArcShape(PointF location)
		{
			ValleRixArcShape shape = new ValleRixArcShape(new PointF(location.X, location.Y + 1), 1f, 1f, 270f, 90f);

			SetupOutlineShape(shape);

			return shape;
		}
		private IValleRixShape GetCreationPointTextShape(CyInteractionMode mode, PointF location)
		{
			return GetCreationTextShape(mode, location, RectangleF.Empty, Canvas);
		}
		private IValleRixShape GetCreationBoxTextShape(CyInteractionMode mode, RectangleF bounds)
		{
			return GetCreationTextShape(mode, PointF.Empty, bounds, Canvas);
		}

		/// <summary>
		/// Font, alignment and colour are read from the application settings on each call. Whether
		/// the location is empty selects point or box placement. Modes other than the two
		/// annotation modes yield null, so callers must handle a null result.
		/// </summary>
		static private IValleRixShape GetCreationTextShape(CyInteractionMode mode, PointF location, RectangleF bounds, CyCanvas canvas)
		{
			Font font = CyApp.AquireSettings<ValleRixSettings>().Font;

			StringFormat format = new StringFormat();
			format.Alignment = CyApp.AquireSettings<ValleRixSettings>().FontAlignment;

			CyAnnotation ann = null;

			switch (mode)
			{
				case CyInteractionMode.CreatingAnnotation:
					if ( !location.IsEmpty )
					{
						ann = new CyAnnotation("Enter Text", location, font, format);
					}
					else
					{
						ann = new CyAnnotation("Enter Text", bounds, font, format);
					}
					break;
				case CyInteractionMode.CreatingAttachedAnnotation:
					if ( !location.IsEmpty )
					{
						ann = new CyAttachedAnnotation("Enter Text", location, font, format);
					}
					else
					{
						ann = new CyAttachedAnnotation("Enter Text", bounds, font, format);
					}
					break;
			}
			
			if (ann != null)
			{
				SetupShape(ann, null, new SolidBrush(CyApp.AquireSettings<ValleRixSettings>().FontColor), true, canvas.ArtSupplies);
			}

			return ann;
		}
		/// <summary>
		/// When the text has changed, the undo copy is taken before the new text is applied, so
		/// undo restores the previous text. A session is opened only if none is running, and the
		/// display text is set with rendering suspended before the edit is committed. Unchanged
		/// text just cancels the edit. Every path returns to Ready and closes any open session.
		/// </summary>
		private void AttemptAndCommitTextEditForAnnTool()
		{
			if (CyAnnotationEditingTool.Instance.HasBeenEdited())
			{
				CyAnnotation top = CyAnnotationEditingTool.Instance.Annotation;
				ICyUndoObj undoObj = ((CyCarton)(top.Tag)).UndoObj;
				ICyUndoObj undoCopy = undoObj.CopyForUndo();
				
				if (!Parent.UndoStack.IsInSession)
				{
					ValleRixSessionScope.StartSession(Parent.UndoStack, UndoHelper);
				}
				Parent.UndoStack.Push(CyUndoAction.ChangeAll, undoCopy, UndoHelper);
				
				string newText = CyAnnotationEditingTool.Instance.NewAnnotationText;

				Canvas.SuspendRendering();
				top.JamDisplayText(newText);
				Canvas.ResumeRendering();

				top.CommitTextEdit(newText);
			}
			else
			{
				CyAnnotationEditingTool.Instance.CancelEdit();
			}

			ResetInteractionModeToReady(true);

			if (Parent.UndoStack.IsInSession)
			{
				ValleRixSessionScope.StopSession(Parent.UndoStack, UndoHelper);
			}
		}
		/// <summary>
		/// Unlike AttemptAndCommitTextEditForAnnTool, this reads the text from the edit control and
		/// deletes the annotation when that text is empty. If EndEdit returns false, nothing is
		/// pushed and the mode is not reset, though the session is still closed at the end.
		/// </summary>
		protected void AttemptCommitTextEdit()
		{
			if (CyAnnotationEditingTool.Instance.HasBeenEdited())
			{
				string newText;
				CyAnnotationEditingTool.Instance.Annotation.TextShape.GetTextEditControlText(out newText);
				if (!string.IsNullOrEmpty(newText))
				{
					CyAnnotation top = CyAnnotationEditingTool.Instance.Annotation;

					ICyUndoObj undoObj = ((CyCarton)(top.Tag)).UndoObj;
					ICyUndoObj undoCopy = undoObj.CopyForUndo();
					Color color;
					if (CyAnnotationEditingTool.Instance.EndEdit(out color))
					{
						// An empty colour from EndEdit falls back to the annotation's current
						// colour, so the new brush keeps its look.
						if (color == Color.Empty)
						{
							color = top.Color;
						}
						
						if (!Parent.UndoStack.IsInSession)
						{
							ValleRixSessionScope.StartSession(Parent.UndoStack, UndoHelper);
						}
						
						Parent.UndoStack.Push(CyUndoAction.ChangeAll, undoCopy, UndoHelper);
						
						Canvas.SuspendRendering();
						
						Model.Evaluate(top);
						SetupShape(top, null, new SolidBrush(color), true);

						Canvas.ResumeRendering();

						ResetInteractionModeToReady(true);
					}
				}
				else
				{
					CyAnnotation annotation = CyAnnotationEditingTool.Instance.Annotation;
					// Set the interaction mode first so we don't get called recursively from
					// IEditSheet.DeleteSelectedShapes().
					ResetInteractionModeToReady(true);
					// Replacing the selection with just this text shape makes DeleteSelectedShapes
					// remove only the emptied annotation.
					Canvas.SetSelectedItems(CySelectionType.Replace, annotation.TextShape);
					DeleteSelectedShapes();
				}
			}
			else
			{
				CyAnnotationEditingTool.Instance.CancelEdit();
				ResetInteractionModeToReady(true);
			}

			// Reached on every path, so no session outlives the edit.
			if (Parent.UndoStack.IsInSession)
			{
				ValleRixSessionScope.StopSession(Parent.UndoStack, UndoHelper);
			}
		}

		/// <summary>
		/// This adds items to the end of an undo session, and closes it.
		/// For creation only
		/// </summary>
		private void AddShapeStopSession(IValleRixShape shape)
		{
			_AddNewShapeHelper(shape, true);
		}
		/// <summary>
		/// Same as AddShapeStopSession but doesn't close the session
		/// </summary>
		private void AddShapeKeepSession(IValleRixShape shape)
		{
			_AddNewShapeHelper(shape, false);
		}
		/// <summary>
		/// The selection is always cleared, but the shape is inserted only if the absolute width or
		/// height of its edit bounds exceeds the system drag size, which also covers negative sizes
		/// from dragging up or left. With a 4×4 drag size, a 3×10 shape is inserted and a 3×3 shape
		/// is not. The session opens after insertion, and it stays open when stopSessionWhenDone is
		/// false.
		/// </summary>
		private void _AddNewShapeHelper(IValleRixShape shape, bool stopSessionWhenDone)
		{
			this.Canvas.ClearSelectedItems();

			if (Math.Abs(shape.Shape.EditBounds.Width) > SystemInformation.DragSize.Width || Math.Abs(shape.Shape.EditBounds.Height) > SystemInformation.DragSize.Height)
			{

				CyCrate crate = Model.InsertShape(shape.Shape);

				ValleRixSessionScope.StartSession(Parent.UndoStack, UndoHelper);

				Parent.UndoStack.Push(CyUndoAction.ChangeFormat, crate, Model.IsModified, UndoHelper); 

				if (stopSessionWhenDone)
				{
					ValleRixSessionScope.StopSession(Parent.UndoStack, UndoHelper);
				}
			}
		}
		#region Move Support
		/// <summary>
		/// Requires at least one selected shape because it indexes the first one. If that shape is
		/// editing, the total move delta is the preview rectangle's offset from the current edit
		/// bounds: bounds at X=10 and preview at X=25 give a delta of 15. The move is then
		/// committed; otherwise the operation is cancelled.
		/// </summary>
		private void CancelOrCommitMoveOnSelectedShapes(CyCanvas canvas)
		{
			CyShape shape = canvas.SelectedShapes[0];

			if (shape.Editing)
			{
				RectangleF pEditBounds = shape.PreviewEditRectangle(shape.EditBounds);

				m_moveTotalDelta.X = pEditBounds.X - shape.EditBounds.X;
				m_moveTotalDelta.Y = pEditBounds.Y - shape.EditBounds.Y;

				this.CommitMoveOnSelectedShapes(canvas);
			}
			else
			{
				this.CancelCurrentOperation();
			}
		}

		/// <summary>
		/// Acts only when the selection is non-empty and its first shape is editing. Each shape's
		/// undo object is pushed as a modification before EditCommit, so undo restores the old
		/// position, and OnShapeMoved receives the location from before and after the commit.
		/// Rendering stays suspended across the whole loop.
		/// </summary>
		private void CommitMoveOnSelectedShapes(CyCanvas canvas)
		{
			this.OnBeforeShapesMoved();

			CyLogMgr logMgr = CyApp.GetCurrentApp().LogMgr;
			logMgr.Starting(CyLogAction.Move);

			var selectedShapes = canvas.SelectedShapes;
			if (canvas.SelectedShapesCount > 0 && selectedShapes[0].Editing)
			{
				bool successfulMove = true;

				using (ValleRixSessionScope scope = ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
				{
					logMgr.Latching(CyLogAction.Move, "StartSession");

					canvas.SuspendRendering();
					foreach (CyShape shape in selectedShapes)
					{
						CyCarton carton = shape.Tag as CyCarton;
						
						ICyUndoObj preMove = carton.UndoObj;

						Parent.UndoStack.PushModify(preMove, UndoHelper);
						PointF origLocation = shape.Location;

						shape.EditCommit();

						this.OnShapeMoved(shape, origLocation, shape.Location);

						canvas.Invalidate();
					}
					canvas.ResumeRendering();

					if (m_rbrEngaged)
					{
						successfulMove = RbrDragAndDropDone(canvas);
					}

					RbrRemoveManager();

					logMgr.Latching(CyLogAction.Move, "CommitAllShapes");
				}

				if (!successfulMove)
				{
					// This undo runs after the using block has closed the session, so it reverts
					// the move as one unit.
					Parent.UndoStack.Undo();
				}

				{
					// Schematic connections are brought up to date after the move whether it
					// succeeded or was undone.
					CySchematic sch = Model as CySchematic;
					if (sch != null)
					{
						canvas.SuspendRendering();
						sch.MakeConnUpToDate();
						canvas.ResumeRendering();
					}
				}

				logMgr.Latching(CyLogAction.Move, "StopSession");
			}

			logMgr.Finished(CyLogAction.Move);
		}

		protected virtual void OnBeforeShapesMoved()
		{
		}

		protected virtual void OnShapeMoved(CyShape shape, PointF originalLoc, PointF newLoc)
		{
		}
		#endregion

		/// <summary>
		/// Returns false at once when there is no router manager. If the latest move data is
		/// unconsumed, it waits up to MaxExpectedRoutingtime for the router to go idle, then marks
		/// the drop and nudges the thread for one more route; a timeout shows the dialog and
		/// returns false. A second bounded wait covers the final route. Wires are dropped only when
		/// that route succeeded and the grid-adjusted delta is non-zero; a zero delta still returns
		/// true. The captured selection is restored on every path after the first return.
		/// </summary>
		private bool RbrDragAndDropDone(CyCanvas canvas)
		{
			RbrDisengage();
			if (m_rbrManager == null)
			{
				return false;
			}
			m_rbrWeNeedToRoute = false;

            if (!m_rbrLatestMoveDataConsumed)
            {
                // Force one set of route calculations because if wires only moved all the way then
                // the engine hasn't yet processed the ShapesMoved event.

                m_rbrManager.NeverMind = true;

                if (m_rbrManager.RouterBusy.WaitOne(m_rbrManager.MaxExpectedRoutingtime, false))
                {
                    // set the engine on a middle-man route while we wait
                    m_rbrManager.NeverMind = false;
                    m_rbrManager.Dropped = true;
                    RbrNudgeTheRouterThread();
                }
                else
                {
                    RbrShowMoveFailDialog();
                    return false;
                }
            }

			// wait for it to finish AFTER a route that has all the shapes in the right place.
			bool returnValue = m_rbrManager.RouterBusy.WaitOne(m_rbrManager.MaxExpectedRoutingtime, false);

			if (!returnValue)
			{
				RbrShowMoveFailDialog();
			}
			else if (!m_rbrManager.LatestRouteSucceeded)
			{
				RbrShowMoveFailDialog();
			}
			// We have the shapes positions, nudge them:

			canvas.SuspendRendering();

			this.ChangeCursor(Cursors.Default);

			returnValue &= m_rbrManager.LatestRouteSucceeded;

			if (returnValue)
			{
				// If the moves were really small, they didn't happen.
				// Make sure this test and the one that truly does the moves agrees!
				PointF adjusted = AdjustForGrid(m_moveTotalDelta);

				if (adjusted.X != 0.0f || AdjustForGrid(m_moveTotalDelta).Y != 0.0f)
				{
					// First drop the wires
					RbrDropWires(m_rbrWiresToDrop);

					// go back and forth to create final results
					returnValue = RbrRenderFinalResults();
				}
			}


			// regardless of errors above,  Turn everything back on:
			canvas.ClearSelectedItems();
			canvas.SetSelectedItems(CySelectionType.Add, SelectionCapture);
			canvas.ResumeRendering();

			return returnValue;
		}
		private void RbrShowMoveFailDialog()
		{
			// The failure dialog appears only when that notice setting is checked.
			if (this.S3DbSettings.SchematicRubberBandingNoticeChecked)
			{
				using (CyRbrFailDialog rbrFlow = new CyRbrFailDialog("GDE/Rubber-Banding.htm"))
				{
					rbrFlow.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Resets the cannot-drop flag and error state even when no manager exists. With a manager,
		/// it sets the abandon flags, resets RouterBusy and signals CalculateRoute so a waiting
		/// router thread wakes and exits, then waits a bounded time before dropping the reference.
		/// The connections are cleared only after that wait.
		/// </summary>
		private void RbrRemoveManager()
		{
			m_rbrCannotDrop = false;
			RbrUpdateErrorCondition();

			if (m_rbrManager != null)
			{
				// Just to be sure:
				m_rbrManager.NeverMind = true;
				m_rbrManager.Dropped = true;
				m_rbrManager.RouterBusy.Reset();
				m_rbrManager.CalculateRoute.Set();

				m_rbrManager.WaitForThreadExit.WaitOne(m_rbrManager.MaxExpectedRoutingtime, false);
				m_rbrManager = null;	// This should "disable" the engine on the canvas.
			}

			m_rbrConnections.Clear();	// Really important.  Don't clear it until you're truly done with them.
		}

		private void CommitMoveOnSelectedShapes()
		{
			CommitMoveOnSelectedShapes(Canvas);
		}

		/// <summary>
		/// Adds the world-space cursor movement since m_mouseWorldLocation to the previous scale,
		/// then snaps the result to the grid. Starting at (10,10), with the cursor now at (13,8)
		/// and an old scale of (2,0), the total is (5,-2). Because canvas_MouseMove refreshes
		/// m_mouseWorldLocation after each drag step, passing the previous total back in
		/// accumulates the movement.
		/// </summary>
		private void GetShapeScaleUpdate(Point locationInClient, PointF oldOverallScale, out PointF totalScale, out PointF adjustedScale)
		{
			PointF cursorStartPos = m_mouseWorldLocation;
			PointF cursorEndPos = Canvas.ClientToWorld(locationInClient);

			// calculate the difference between the drag start and now in world space
			PointF cursorWorldDelta = new PointF(cursorEndPos.X - cursorStartPos.X, cursorEndPos.Y - cursorStartPos.Y);
			
			// total scale is the total amount that should be added to the shapes, before grid adjustment
			totalScale = new PointF(oldOverallScale.X + cursorWorldDelta.X,
									oldOverallScale.Y + cursorWorldDelta.Y);

			// adjusted scale is total scale adjusting for grid
			adjustedScale = AdjustForGrid(totalScale);
		}	
	}
}
