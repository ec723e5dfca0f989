/*
 * Handles mouse-up and drag on the schematic canvas. It covers right-click popups, Ctrl and
 * Ctrl+Shift clicks, drawing selection and zoom rectangles, finishing shape and annotation
 * creation, and grid-snapped moves of the selected shapes. A move can engage rubber banding: the
 * connections to re-route are gathered, straight previews are drawn, and obstacle and connection
 * data go to a RoutingManager running on its own thread, which reports back through
 * RbrRouterCompleted. State carried between the press, each drag step and the release lives in
 * fields such as m_mouseDownLoc, m_selectionRect, m_moveTotalDelta, m_globalHandles.Tag and the
 * m_rbr* flags. AutomatedMoveBy and AutomatedMoveTo drive the same drag-then-release path with a
 * synthetic event, and RbrDisengage undoes what RbrEngage sets up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Base.RubberBandRouter;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    public partial class ValleRixEditor<Tdoc, Tmodel> :
        ValleRixSheetEditor<Tdoc, Tmodel>,
        ICyPasteHelperController,
        ICyZoomTarget
        where Tdoc : ValleRixDocument<Tmodel>
        where Tmodel : CySsModel
    {
        #region Canvas Methods

        /// <summary>
        /// Works in three stages: right-button popups or modifier clicks, then completion of the
        /// gesture the current InteractionMode describes, then a return to Ready unless the mode is
        /// one that outlives a mouse-up.
        /// </summary>
        protected virtual void OnCanvasMouseUpHandler(NorleNoCanvas canvas, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Setting Ready first means the mode switch below falls through to its default for
                // a right click, so no pending creation, selection or move is finished. The final
                // reset is also skipped.
                InteractionMode = CyInteractionMode.Ready;

                // only show the popup when something is selected
                if (canvas.SelectedShapesCount > 0)
                {
                    // Tooltips are disabled before either popup appears. The menu's Closed handler
                    // is attached only after Show has been called.
                    canvas.DisableToolTips();
                    // With a selection, the shape menu receives the selected shapes and the click
                    // location. Otherwise the editor-level menu is used.
                    var aMenu = GetShapePopupMenu(Framework, canvas.SelectedShapes, e.Location);
                    aMenu.Show(canvas, e.Location, true);
                    aMenu.Closed += menu_Closed;
                }
                else
                {
                    canvas.DisableToolTips();
                    var aMenu = GetEditorPopupMenu(Framework);
                    aMenu.Show(canvas, e.Location, true);
                    aMenu.Closed += menu_Closed;
                }
            }
            else if (InteractionMode == CyInteractionMode.ZoomSelect
                || InteractionMode == CyInteractionMode.Ready
                || InteractionMode == CyInteractionMode.Select)
            {
                // m_selectionRect exists only after the drag handler created one, so a non-null
                // value means this was a drag, which the mode switch finishes. A plain click
                // reaches the else branch.
                if (m_selectionRect != null)
                {
                    // Do nothing; the switch below processes the selection.
                }
                else
                {
                    // Uses the shape under the press point, not the release point, so the shape
                    // the user clicked on decides the action.
                    CyShape shapeAtMouseDownLoc = canvas.GetItemAt(m_mouseDownLoc);
                    // ModifierKeys is compared exactly. Ctrl alone zooms in on empty space or
                    // toggles the clicked shape. Ctrl+Shift zooms out only on empty space. Any
                    // other combination, including Alt+Ctrl, just resets the cursor.
                    switch (Control.ModifierKeys)
                    {
                        case Keys.Control:
                            if (null == shapeAtMouseDownLoc)
                            {
                                ZoomInToPoint(e.Location);
                            }
                            else
                            {
                                canvas.SetSelectedItems(CySelectionType.Toggle, shapeAtMouseDownLoc);
                            }
                            ChangeCursor(Cursors.Default);
                            break;
                        case Keys.Shift|Keys.Control:
                            if (null == shapeAtMouseDownLoc)
                            {
                                ZoomOutToPoint(e.Location);
                            }
                            ChangeCursor(Cursors.Default);
                            break;
                        default:
                            ChangeCursor(Cursors.Default);
                            break;
                    }
                }
            }

            // Finishes the gesture named by the current mode. It runs after the click handling
            // above, so for example a Select drag is completed here.
            switch (InteractionMode)
            {
                case CyInteractionMode.CreatingLine:
                    {
                        // EndCreation can return null, and only a non-null shape is added and the
                        // creation session stopped.
                        var shape = CyShapeCreationTool.Instance.EndCreation(canvas);
                        if (shape != null)
                        {
                            AddShapeStopSession(shape);
                        }
                        break;
                    }

                case CyInteractionMode.CreatingRect:
                case CyInteractionMode.CreatingEllipse:
                case CyInteractionMode.CreatingArc:
                    {
                        var shape = CyShapeCreationTool.Instance.EndCreation(canvas);
                        if (shape != null)
                        {
                            AddShapeStopSession(shape);
                        }
                        break;
                    }

                // The annotation tool receives the two shape factories along with the canvas. In
                // Normal add mode the session is kept and the new annotation goes straight into
                // text editing; any other add mode stops the session.
                case CyInteractionMode.CreatingAnnotation:
                    {
                        var shape = CyAnnotationTool.Instance.EndCreation(
                            GetCreationBoxTextShape,
                            GetCreationPointTextShape,
                            canvas);

                        if (shape != null)
                        {
                            var annotation = shape as CyAnnotation;
                            if (DepAddMode == CyAddElementsMode.Normal)
                            {
                                AddShapeKeepSession(annotation);
                                PutAnnotationInEditMode(annotation);
                            }
                            else
                            {
                                AddShapeStopSession(annotation);
                            }
                        }
                        break;
                    }

                case CyInteractionMode.Select:
                    // Skipped while panning. A null rectangle means the press was released without
                    // any drag step.
                    if (!Canvas.IsPanning && m_selectionRect != null)
                    {
                        var selectionRectF = m_selectionRect.StopAtClientPt(e.Location);
                        // The New selection type replaces the current selection with the items
                        // found inside the rectangle. The selected-shapes-changed event is
                        // suspended for the duration of that replacement.
                        canvas.SuspendSelectedShapesChangedEvent();
                        canvas.SetSelectedItems(CySelectionType.New, canvas.GetItemsContained(selectionRectF, true, true));
                        canvas.ResumeSelectedShapesChangedEvent();
                        // Margin scrolling was switched on when the drag handler created the
                        // rectangle, and it ends with the rectangle.
                        canvas.ScrollWhenMouseInCanvasMargin = false;

                        // Clearing the rectangle makes the next drag create a fresh one anchored
                        // at its own press point.
                        m_selectionRect = null;
                    }
                    break;

                case CyInteractionMode.ZoomSelect:
                    if (!Canvas.IsPanning && m_selectionRect != null)
                    {
                        RectangleF selectionRectF = m_selectionRect.StopAtClientPt(e.Location);
                        canvas.ScrollWhenMouseInCanvasMargin = false;
                        // Zooms to fit the dragged rectangle, clamped between the zoom proxy's
                        // minimum and maximum percent. The resulting scale is stored on the sheet
                        // as a string and then shown.
                        canvas.ZoomTo(selectionRectF, m_zoomProxy.MinZoomPercent, m_zoomProxy.MaxZoomPercent);
                        Sheet.ZoomScale = canvas.ZoomScale.ToString();
                        UpdateDisplayedZoom();

                        m_selectionRect = null;

                        // Don't change cursor if still panning: ChangeCursor has a side effect of setting CanvasMouseMToolCursor to false.
                        if (!Canvas.IsPanning)
                        {
                            ChangeCursor(Cursors.Default);
                        }
                    }
                    break;

                case CyInteractionMode.Move:
                    OnCanvasMouseUpMove(canvas);
                    break;

                default:
                    break;
            }

            // Only DrawWire, Ready and EditingTextShape persist after a release. Creation, Select,
            // ZoomSelect and Move all drop back to Ready here.
            if (InteractionMode != CyInteractionMode.DrawWire
                && InteractionMode != CyInteractionMode.Ready
                && InteractionMode != CyInteractionMode.EditingTextShape)
            {
                ResetInteractionModeToReady(true);
            }
        }

        /// <summary>
        /// Finishes a mouse-driven move. The first selected shape's Editing flag stands for the
        /// whole selection: editing means a drag step ran EditStart, so the move is committed.
        /// </summary>
        private void OnCanvasMouseUpMove(NorleNoCanvas canvas)
        {
            // Stop scrolling when in margin.
            canvas.ScrollWhenMouseInCanvasMargin = false;

            // Only if we didn't have an arrow key down do we want to do stuff from the mouse.
            if (m_arrowKeysDown == Keys.None)
            {
                // Nothing is done while an arrow key is held, so keyboard nudging and the mouse do
                // not both complete a move.
                if (canvas.SelectedShapesCount > 0)
                {
                    // this may be the end of editing text. so bounds on shape
                    // may have changed. refresh the bounds and handles.
                    if (canvas.SelectedShapes[0].Editing)
                    {
                        // even if the operation is cancelled, do committed anyway
                        // so that when a move is undone, the original text bounds is
                        // updated together.
                        CommitMoveOnSelectedShapes(canvas);
                    }
                    else
                    {
                        // Editing is still false when no drag step ran, so this handles a Ctrl
                        // click without movement: the shape under the press point is toggled in or
                        // out of the selection.
                        if (Control.ModifierKeys == Keys.Control)
                        {
                            canvas.SetSelectedItems(
                                CySelectionType.Toggle,
                                canvas.GetItemAt(m_mouseDownLoc));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selection by a world offset by simulating a drag. A world rectangle is placed
        /// at the selection's top-left corner with the offset as its size. For example, a corner at
        /// (100,50) and an offset of (20,10) give world corners (100,50) and (120,60); the canvas
        /// maps these to client points for the fake press and drag. Failures are returned as a
        /// CyAutoErr, not thrown.
        /// </summary>
        internal CyAutoErr AutomatedMoveBy(PointF howMuch_world)
        {
            CyAutoErr ersru = CyAutoErr.OK;

            try
            {
                if (Canvas.SelectedShapesCount > 0)
                {
                    //
                    // Make location examination record of the selected shapes.
                    //
                    PointF selectionBoundsTopLeftCorner = CyShape.UnionEditBounds(Canvas.SelectedShapes).Location;
                    RectangleF selectionBoundsWorldCane = new RectangleF(
                        selectionBoundsTopLeftCorner.X, selectionBoundsTopLeftCorner.Y,
                        howMuch_world.X, howMuch_world.Y
                        );

                    //
                    // Derive from that data where this move might end up.
                    //
                    RectangleF selectionBoundsClientCane = Canvas.WorldToClient(selectionBoundsWorldCane);
                    // Both ends are rounded to whole client pixels. The drag handler converts them
                    // back to world coordinates and rounds again before grid snapping, so
                    // sub-pixel parts of the offset are lost.
                    Point moveBeginPoint = Point.Round(selectionBoundsClientCane.Location);
                    Point moveEndPoint = Point.Round(new PointF(selectionBoundsClientCane.Right, selectionBoundsClientCane.Bottom));

                    //
                    // Now get set up for move.
                    //
                    m_mouseDownLoc = moveBeginPoint;
                    InteractionMode = CyInteractionMode.Move;

                    //
                    // Now fake the MouseMove events that might originate from a mouse device.
                    //
                    MouseEventArgs mea = new MouseEventArgs(MouseButtons.Left, /*clicks*/ 0, moveEndPoint.X, moveEndPoint.Y, /*delta*/ 0);

                    //
                    // First, update
                    //
                    OnCanvasMouseDraggingMove(Canvas, mea);

                    //
                    // Now finish the move.
                    //
                    OnCanvasMouseUpMove(Canvas);
                }
                else
                {
                    ersru = new CyAutoErr(-1, "No shapes were selected for AutomatedMoveTo");
                }
            }
            catch (Exception ex)
            {
                ersru = new CyAutoErr(-1, true, ex, "AutomatedMoveTo failed for reason or reasons unknown.");
            }

            return ersru;
        }

        /// <summary>
        /// Converts an absolute target into the offset from the selection's top-left corner and
        /// delegates to AutomatedMoveBy. For example, a corner at (40,30) and a target of (100,100)
        /// give an offset of (60,70).
        /// </summary>
        internal CyAutoErr AutomatedMoveTo(PointF target_world)
        {
            try
            {
                if (Canvas.SelectedShapesCount > 0)
                {
                    PointF selectionBoundsTopLeftCorner = CyShape.UnionEditBounds(Canvas.SelectedShapes).Location;
                    PointF toGetToTarget = new PointF(
                        target_world.X - selectionBoundsTopLeftCorner.X,
                        target_world.Y - selectionBoundsTopLeftCorner.Y
                        );

                    return AutomatedMoveBy(toGetToTarget);
                }
                else
                {
                    return new CyAutoErr(-1, "No shapes were selected for AutomatedMoveTo");
                }
            }
            catch (Exception ex)
            {
                return new CyAutoErr(-1, true, ex, "AutomatedMoveTo failed for reason or reasons unknown.");
            }
        }

        /// <summary>
        /// Reacts to left-button drags only. In creation modes it updates the tool, in Select and
        /// ZoomSelect it grows a rubber-band rectangle, and in Move it moves the selection.
        /// </summary>
        protected virtual void OnCanvasMouseDraggingHandler(NorleNoCanvas canvas, MouseEventArgs e)
        {
            // only handles left mouse button click
            if (e.Button == MouseButtons.Left)
            {
                switch (InteractionMode)
                {
                    case CyInteractionMode.CreatingAnnotation:
                        {
                            PointF point1, point2;

                            // update scale, cause point 2 to track the mouse
                            GetShapeScaleUpdate(e.Location, CyAnnotationTool.Instance.OverallScale, out point1, out point2);
                            CyAnnotationTool.Instance.Update(point1, point2);
                        }
                        break;

                    case CyInteractionMode.CreatingLine:
                        {
                            PointF point1, point2;

                            // update scale, cause point 2 to track the mouse
                            GetShapeScaleUpdate(e.Location, CyShapeCreationTool.Instance.OverallScale, out point1, out point2);
                            CyShapeCreationTool.Instance.Update(point1, point2);
                        }
                        break;

                    case CyInteractionMode.CreatingRect:
                    case CyInteractionMode.CreatingEllipse:
                    case CyInteractionMode.CreatingArc:
                        {
                            PointF point1, point2;

                            GetShapeScaleUpdate(e.Location, CyShapeCreationTool.Instance.OverallScale, out point1, out point2);
                            // Rectangles, ellipses and arcs pull the second point back one unit on
                            // each axis before updating; lines and annotations use it unchanged.
                            point2.X -= 1;
                            point2.Y -= 1;
                            CyShapeCreationTool.Instance.Update(point1, point2);
                        }
                        break;

                    case CyInteractionMode.Select:
                    case CyInteractionMode.ZoomSelect:
                        // While the canvas is panning, no rectangle is created or updated.
                        if (Canvas.IsPanning)
                        {
                            //
                            // Do nothing; mouse is set up for panning.
                            //
                        }
                        else if (null == m_selectionRect)
                        {
                            // Create selection rect
                            canvas.ScrollWhenMouseInCanvasMargin = true;
                            // The first drag step creates the rectangle, anchored at the world
                            // location of the mouse. Later steps only move its client-space stop
                            // point.
                            m_selectionRect = new CySelectionRectangle(canvas);
                            m_selectionRect.StartAtWorldPt(m_mouseWorldLocation);
                        }
                        else
                        {
                            m_selectionRect.UpdateCurrentStopClientPt(e.Location);
                            // Returning here has the same effect as break, because nothing follows
                            // the switch.
                            return;
                        }
                        break;

                    case CyInteractionMode.Move:
                        OnCanvasMouseDraggingMove(canvas, e);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Requires at least one selected shape, since SelectedShapes[0] is read unguarded. Each
        /// step adds the world delta since the previous step to m_moveTotalDelta. Shapes and
        /// handles are moved only when the grid-snapped total changes. For example, if
        /// AdjustForGrid maps running totals 4 and 7 to the same value, the second step moves
        /// nothing.
        /// </summary>
        private void OnCanvasMouseDraggingMove(NorleNoCanvas canvas, MouseEventArgs e)
        {
            // Here we are starting to move things. If they are wires, we might rubber band
            // them. If so, note which wires we need to manipulate.
            // If we decide not to use rubber banding for this move, note that for use in
            // subsequent move calls.

            canvas.ScrollWhenMouseInCanvasMargin = true;

            CyLogMgr lMgr = CyApp.GetCurrentApp().LogMgr;
            lMgr.Starting(CyLogAction.OnCanvasMouseDraggingMove);

            // World location of the mouse before this drag step.
            Point previousMouseWorldLocation = new Point();

            // Editing on the first shape is false only on the first drag step of a move. This
            // block therefore runs once per move and sets up everything later steps rely on.
            if (!canvas.SelectedShapes[0].Editing)
            {
                // Before inventorying the selection, have it check which if any carton endpoints are
                // anchored.
                //
                if (m_rbrUseRbrByDefault ^ m_rbrToggleKeyPressed)
                {
                    // The sequence of CyRbrSchematicParser.CaptureCurrentSelection()
                    // followed by CyRbrSchematicParser.TouchUpSelection() is called out
                    // so that when a wire endpoint is dropped on the shadow of a selected
                    // instance, the wire can be included in the selection.
                    //
                    SelectionCapture = CyRbrSchematicParser.CaptureCurrentSelection(canvas);
                    CyRbrSchematicParser.TouchUpSelection(canvas);
                }

                // this is the start of the move. start editing all the shapes that are
                // partaking in this operation. only start once.
                foreach (CyShape shape in canvas.SelectedShapes)
                {
                    // After EditStart, the first shape reports Editing, which routes later drag
                    // steps to the else branch.
                    shape.EditStart(false);
                }
                lMgr.Latching(CyLogAction.OnCanvasMouseDraggingMove, "EditStartAll");

                // With nothing selected, this would do nothing which is OK.
                //
                if (m_rbrUseRbrByDefault ^ m_rbrToggleKeyPressed)
                {
                    // Engaged after EditStart, so the routing session starts from shapes already
                    // in edit mode. The manager's idle time is then set for a mouse move.
                    RbrEngage();
                    if (null != m_rbrManager)
                    {
                        m_rbrManager.AdjustIdleTime(RoutingManager.MoveType.MOUSE_MOVE);
                    }
                }

                // was not doing anything before. So at the beginning of the mouse press down,
                // start from the mouse down location.
                m_moveTotalDelta = new PointF(0, 0);

                // The first step measures from the press point converted to world coordinates, so
                // movement made before the first drag event still counts.
                previousMouseWorldLocation = Point.Round(canvas.ClientToWorld(m_mouseDownLoc));

                // Tag keeps the handles' starting location. Each step places the handles at that
                // origin plus the snapped total.
                m_globalHandles.Tag = m_globalHandles.Location;
            }
            else
            {
                // Later steps measure from m_mouseWorldLocation, so delta is only this step's
                // movement, not the total.
                previousMouseWorldLocation = Point.Round(m_mouseWorldLocation);
            }

            // The delta between prev and current.
            Point curMouseWorldLocation = Point.Round(canvas.ClientToWorld(new Point(e.X, e.Y)));

            PointF delta = new PointF(
                curMouseWorldLocation.X - previousMouseWorldLocation.X,
                curMouseWorldLocation.Y - previousMouseWorldLocation.Y);

            // The old total is snapped before accumulating, so the comparison below detects when
            // the running total crosses into a new grid position.
            PointF adjustedOldTotalDelta = AdjustForGrid(m_moveTotalDelta);

            m_moveTotalDelta.X += delta.X;
            m_moveTotalDelta.Y += delta.Y;

            // round off and then truncate at grid step
            PointF adjustedNewTotalDelta = AdjustForGrid(m_moveTotalDelta);

            lMgr.Latching(CyLogAction.OnCanvasMouseDraggingMove, "TotalDelta=" + adjustedNewTotalDelta);

            // EditMoveTo receives the snapped total offset from the start of the move, not this
            // step's delta, so rounding does not build up across steps.
            if (adjustedOldTotalDelta != adjustedNewTotalDelta)
            {
                foreach (CyShape shape in canvas.SelectedShapes)
                {
                    shape.EditMoveTo(
                        adjustedNewTotalDelta.X,
                        adjustedNewTotalDelta.Y);
                }
                lMgr.Latching(CyLogAction.OnCanvasMouseDraggingMove, "Shapes_EditMoveTo");

                // the bounding box of shapes move when in edit mode, so the handles
                // must also be moved.
                if (m_globalHandles.Tag != null)
                {
                    m_globalHandles.MoveTo(new PointF(
                        adjustedNewTotalDelta.X + ((PointF)m_globalHandles.Tag).X,
                        adjustedNewTotalDelta.Y + ((PointF)m_globalHandles.Tag).Y));
                }
                // Receives the raw, unsnapped step delta. It is only reached when the snapped
                // position has changed.
                RbrUpdateCanvas(canvas, delta);

                lMgr.Latching(CyLogAction.OnCanvasMouseDraggingMove, "Handles_MoveTo");
            }

            lMgr.Finished(CyLogAction.OnCanvasMouseDraggingMove);
        }

        /// <summary>
        /// For a nonzero step while engaged, it sets NeverMind and marks the move data unconsumed
        /// so routing results already in flight are ignored. It swaps any Manhattan preview for a
        /// fresh rat's nest, re-arms the idle timer as a one-shot, and clears a cannot-drop state.
        /// </summary>
        private void RbrUpdateCanvas(NorleNoCanvas canvas, PointF delta)
        {
            if (m_rbrEngaged)
            {
                if (!CyBasic.FloatEquals(delta.X, 0) || !CyBasic.FloatEquals(delta.Y, 0))
                {
                    m_rbrManager.NeverMind = true;
                    m_rbrLatestMoveDataConsumed = false;

                    // Rendering is suspended so that removing the old previews and drawing the new
                    // one show up together.
                    canvas.SuspendRendering();

                    RbrRemoveRatsNest();
                    RbrRemoveManhattanPreview();
                    RbrDrawRatsNest(canvas);

                    canvas.ResumeRendering();

                    if (null != m_rbrIdleTimeout)
                    {
                        // A period of Infinite makes the timer fire once, IdleTimeBeforeRoute
                        // after the latest step. Each new step pushes that firing back.
                        m_rbrIdleTimeout.Change(m_rbrManager.IdleTimeBeforeRoute, System.Threading.Timeout.Infinite);
                    }

                    if (m_rbrCannotDrop)
                    {
                        m_rbrCannotDrop = false;
                        RbrUpdateErrorCondition();
                    }
                }
            }
        }

        /// <summary>
        /// Adds a straight two-point preview from start to end for every banding connection, in
        /// edit mode on canvas layer 2. Each is recorded in m_rbrRatsNestPreview so
        /// RbrRemoveRatsNest can take it off again. The list is added to, not cleared.
        /// </summary>
        protected void RbrDrawRatsNest(NorleNoCanvas canvas)
        {
            CyRbrWirePreviewShape s;
            foreach (CyRbrAnchorPointPair c in m_rbrConnections)
            {
                s = new CyRbrWirePreviewShape(new PointF[] { c.StartEnd.Key.ToPointF(), c.StartEnd.Value.ToPointF() }, m_rbrPreviewRatsNestColor);
                s.EditStart(true);
                canvas.Add(2, s);

                m_rbrRatsNestPreview.Add(s);
            }
        }

        /// <summary>
        /// Manhattan previews get EditCancel before removal, unlike rat's nest previews. Shapes no
        /// longer on the canvas are skipped, and the list is cleared either way.
        /// </summary>
        protected void RbrRemoveManhattanPreview()
        {
            foreach (CyShape s in m_rbrManhattanPreview)
            {
                if (s.IsOnCanvas)
                {
                    s.EditCancel();
                    Canvas.Remove(s);
                }
            }
            m_rbrManhattanPreview.Clear();
        }

        void RbrRemoveRatsNest()
        {
            foreach (CyShape s in m_rbrRatsNestPreview)
            {
                if (s.IsOnCanvas)
                {
                    Canvas.Remove(s);
                }
            }
            m_rbrRatsNestPreview.Clear();
        }

        /// <summary>
        /// Any existing manager is removed first. A new RoutingManager, with RbrRouterCompleted as
        /// its completion callback, and its ThreadLoop thread are created only when there are
        /// connections to band. The result tells RbrEngage whether rubber banding can stay engaged.
        /// </summary>
        bool RbrStartNewRoutingSession(NorleNoCanvas canvas)
        {
            RbrRemoveManager();

            bool foundSomethingToDo = RbrGetInitialData(canvas);

            if (foundSomethingToDo)
            {
                m_rbrManager = new RoutingManager(RbrRouterCompleted);
                m_rbrThread = new Thread(m_rbrManager.ThreadLoop);
                m_rbrThread.Start();
            }

            return foundSomethingToDo;
        }

        /// <summary>
        /// Clears the obstacle collections and then collects the connections to band, along with
        /// the wires to drop. Obstacles are gathered only when at least one connection exists.
        /// </summary>
        bool RbrGetInitialData(NorleNoCanvas canvas)
        {
            m_rbrInstObstacles.Clear();
            m_rbrWireObstacles.Clear();
            m_rbrObstacleTable.Clear();

            // Before inventorying the selection, have it check which if any carton endpoints are
            // anchored.
            //
            CyRbrSchematicParser.TouchUpSelection(canvas);

            // FindBandingPoints fills m_rbrWiresToDrop through its out parameter as well as
            // returning the connections.
            m_rbrConnections = CyRbrSchematicParser.FindBandingPoints(canvas, out m_rbrWiresToDrop);

            bool foundSomethingToDo = ((long)0 != m_rbrConnections.Count);
            if (foundSomethingToDo)
            {
                // Extract obstacles from canvas.
                CyDictionary<CyShape, ISet<CyProjectionDirection>> instancesAndTheirNozzlesInShadows =
                    CyRbrSchematicParser.GetObstacleShapes(canvas,
                                                           m_rbrInstObstacles,
                                                           m_rbrWireObstacles,
                                                           m_rbrWiresToDrop,
                                                           m_rbrObstacleTable);

                // The instances-and-nozzles map returned by GetObstacleShapes, together with the
                // obstacle table, is used to elaborate each connection's start and end vertices.
                CyRbrSchematicParser.ElaborateStartEndVertices(m_rbrConnections, m_rbrObstacleTable, instancesAndTheirNozzlesInShadows);
            }

            return foundSomethingToDo;
        }

        /// <summary>
        /// Null wires and wires with no Schematic are skipped. For the rest, the undo record is
        /// pushed before the change: a modify record when deletion is treated as a modification,
        /// otherwise a Delete record carrying the model's modified state, followed by removal from
        /// the model.
        /// </summary>
        void RbrDropWires(IEnumerable<CyWireShape> wiresToDrop)
        {
            foreach (CyWireShape w in wiresToDrop)
            {
                if (null != w)
                {
                    if (null != w.Schematic)
                    {
                        // Modify, don't delete, the wire.
                        CyCarton c = w.Tag as CyCarton;
                        // Debug builds check that the wire's Tag is its owning carton; the
                        // carton's undo object is what gets recorded.
                        System.Diagnostics.Debug.Assert((c == w.Owner) && (null != c));
                        ICyUndoObj tagUndoObj = c.UndoObj;

                        if (w.IsDeleteTreatedAsModify)
                        {
                            Parent.UndoStack.PushModify(tagUndoObj, UndoHelper);
                            w.DoDeleteAsModify();
                        }
                        else
                        {
                            Parent.UndoStack.Push(CyUndoAction.Delete, tagUndoObj, Model.IsModified, UndoHelper);
                            tagUndoObj.RemoveFromHost(Model);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The object parameter fits the TimerCallback signature. It asks the router to abandon its
        /// work, waits up to MaxExpectedRoutingtime for RouterBusy, and then records the bool
        /// passed in. The wait result is ignored, so the flag is set even after a timeout.
        /// </summary>
        private void RbrNoteNewRouteNeeded(object obj)
        {
            try
            {
                m_rbrManager.NeverMind = true;
                m_rbrManager.RouterBusy.WaitOne(m_rbrManager.MaxExpectedRoutingtime, false);
                m_rbrManager.NeverMind = false;

                m_rbrWeNeedToRoute = (bool)obj;
            }

            // Ignore these exceptions as we simply mean to be sure the router is not still
            // working before requesting a new route.
            catch (NullReferenceException)
            { }
            catch
            { }
        }

        protected void RbrNudgeTheRouterThread()
        {
            // A single turnSpace dictionary is shared by all three conversions, so instance
            // obstacles, wire obstacles and endpoints are derived against the same turn-space
            // data.
            CyDictionary<uint, int> turnSpace = new CyDictionary<uint, int>();

            IEnumerable<CyRectangularObstacle>
                instObs = CyRbrSchematicParser.InstanceObstacleCoordinates(m_rbrInstObstacles, turnSpace);
            IEnumerable<CyLineObstacle>
                wireObs = CyRbrSchematicParser.WireObstacleCoordinates(m_rbrWireObstacles, turnSpace);
            IEnumerable<KeyValuePair<CyVertex, CyVertex>>
                connects = CyRbrSchematicParser.DeriveStartEnd(m_rbrConnections, turnSpace);

            // The coordinates are computed even without a manager, but they are only handed over
            // when one exists.
            if (null != m_rbrManager)
            {
                m_rbrManager.Data.SetMoveData(connects, wireObs, instObs);
                m_rbrLatestMoveDataConsumed = true;
                // Resetting RouterBusy before signalling CalculateRoute means a later WaitOne on
                // RouterBusy blocks until it is signalled again. Marking the data consumed lets
                // RbrRouterCompleted act on the result.
                m_rbrManager.RouterBusy.Reset();
                m_rbrManager.CalculateRoute.Set();
            }
        }

        /// <summary>
        /// Clears the engaged flag and disposes the idle timer. It removes both preview kinds,
        /// clears RubberBanding on the wires to drop, restores the cursor and status line through
        /// RbrUpdateErrorCondition, and releases the refresh-ticket suspension.
        /// </summary>
        void RbrDisengage()
        {
            m_rbrEngaged = false;

            if (m_rbrIdleTimeout != null)
            {
                m_rbrIdleTimeout.Dispose();
                m_rbrIdleTimeout = null;
            }

            RbrRemoveManhattanPreview();
            RbrRemoveRatsNest();

            foreach (CyWireShape w in m_rbrWiresToDrop)
            {
                w.RubberBanding = false;
            }

            m_rbrCannotDrop = false;
            RbrUpdateErrorCondition();

            if (m_rfrMgrSuspendDuringRbr != null)
            {
                m_rfrMgrSuspendDuringRbr.Dispose();
                m_rfrMgrSuspendDuringRbr = null;
            }
        }

        /// <summary>
        /// Does nothing unless the editor supports rubber banding. Any previous refresh suspension
        /// is disposed before a new one is taken, so only one is held. Engaged is set
        /// optimistically and then cleared if a new session finds no connections.
        /// </summary>
        void RbrEngage()
        {
            if (RbrEditorSupportsRubberBanding)
            {
                if (m_rfrMgrSuspendDuringRbr != null)
                {
                    m_rfrMgrSuspendDuringRbr.Dispose();
                }
                m_rfrMgrSuspendDuringRbr = CyApp.Current.RfrMgr.SuspendDistributeTkts("ValleRixEditor.RbrEngage");

                m_rbrEngaged = true;

                // An existing manager is reused; only its absence starts a new routing session.
                if (m_rbrManager == null)
                {
                    m_rbrEngaged = RbrStartNewRoutingSession(Canvas);
                }

                // The suspension taken above is still held even when engaging fails; RbrDisengage
                // releases it.
                if (m_rbrEngaged)
                {
                    foreach (CyWireShape w in m_rbrWiresToDrop)
                    {
                        w.RubberBanding = true;
                    }

                    RbrDrawRatsNest(Canvas);
                }
            }
        }

        /// <summary>
        /// The route is always stored, but for a final result nothing else happens. Otherwise the
        /// success or failure flags are set only if the data sent by the last nudge is still
        /// current. A drag step since then clears m_rbrLatestMoveDataConsumed, so a stale result is
        /// dropped.
        /// </summary>
        void RbrRouterCompleted(CyRbrRoute route)
        {
            m_rbrRoutingResults = route.Route;

            if (route.Final)
                return;

            if (m_rbrLatestMoveDataConsumed)
            {
                if (m_rbrManager.LatestRouteSucceeded)
                {
                    m_rbrMockUpManhattanRoute = true;
                }
                else
                {
                    m_rbrCannotDrop = true;
                    m_rbrErrorString = route.ErrorMessage;
                }
            }
        }

        /// <summary>
        /// The No cursor and the status message are set only when the cursor is not already No, so
        /// repeated calls do not overwrite the saved cursor with No. Clearing restores the saved
        /// cursor and disposes the status message.
        /// </summary>
        protected void RbrUpdateErrorCondition()
        {
            if (m_rbrCannotDrop)
            {
                if (Cursor.Current != Cursors.No)
                {
                    m_rbrSavedCursor = Cursor.Current;
                    ChangeCursor(Cursors.No);
                    // Publish the human-readable reason for failing to route on the status line.
                    CreateStatusMsg(m_rbrErrorString);
                }
            }
            else
            {
                if (Cursor.Current == Cursors.No)
                {
                    ChangeCursor(m_rbrSavedCursor);
                }
                if (StatusBarMessage != null)
                {
                    StatusBarMessage.Dispose();
                    StatusBarMessage = null;
                }
            }
        }

        /// <summary>
        /// Replaces both previews under suspended rendering. If the snapped total is nonzero on
        /// either axis, every edge of every routed path is drawn. For a snapped total of (0,0),
        /// each wire to drop is drawn at its current endpoints instead.
        /// </summary>
        protected void RbrMockUpManhattanRoute()
        {
            Canvas.SuspendRendering();

            RbrRemoveRatsNest();
            RbrRemoveManhattanPreview();

            CyRbrWirePreviewShape s;
            PointF adjustedOldTotalDelta = AdjustForGrid(m_moveTotalDelta);
            if (adjustedOldTotalDelta.X != 0 || AdjustForGrid(m_moveTotalDelta).Y != 0)
            {
                foreach (List<CyEdge> l in m_rbrRoutingResults)
                {
                    foreach (CyEdge e in l)
                    {
                        s = new CyRbrWirePreviewShape(
                                                        new List<PointF> { e.From.ToPointF(), e.To.ToPointF() },
                                                        m_rbrPreviewManhattanColor
                                                        );
                        s.EditStart(true);
                        Canvas.Add(2, s);

                        m_rbrManhattanPreview.Add(s);
                    }
                }
            }
            else
            {
                foreach (CyWireShape w in m_rbrWiresToDrop)
                {
                    s = new CyRbrWirePreviewShape(new List<PointF> { w.Point1,
                                                                     w.Point2 },
                                                    m_rbrPreviewManhattanColor);
                    s.EditStart(true);
                    Canvas.Add(2, s);

                    m_rbrManhattanPreview.Add(s);
                }
            }

            Canvas.ResumeRendering();
        }

        #endregion
    }
}
