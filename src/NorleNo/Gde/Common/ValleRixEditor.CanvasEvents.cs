/*
 * Turns mouse, paint and key events on the sheet canvas into editor actions, commits a pending
 * paste, converts routed edge lists into named wire shapes, and fills the design palette with tool
 * links. The handlers share state through InteractionMode and the m_ fields. Mouse down picks the
 * mode and records m_mouseWorldLocation. While the left button is held, the paint handler reads
 * scroll-position changes and uses them to grow the selection rectangle, drive the creation tools,
 * or move the selection. While m_pendingPaste is non-empty, mouse moves only reposition the paste
 * preview, and a left click in PasteMove mode commits it. Every wire and pasted item is pushed
 * onto Parent.UndoStack as a ChildContextAdd entry.
 */
#pragma warning disable 1591
#pragma warning disable 1587

using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

using ActiproSoftware.Drawing;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.WinUICore;

using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Common.Properties;

namespace NorleNo.Gde.Common
{
    public partial class ValleRixEditor<Tdoc, Tmodel> : ValleRixSheetEditor<Tdoc, Tmodel>, ICyPasteHelperController, ICyZoomTarget
        where Tdoc : ValleRixDocument<Tmodel>
        where Tmodel : CySsModel
    {
        /// <summary>
        /// Entry i of m_rbrRoutingResults pairs with entry i of m_rbrConnections. Every edge in a
        /// result becomes its own DIGITAL wire and gets its own undo entry. For example, two
        /// connections whose first result holds 3 edges yield 3 wires that all carry the first
        /// connection's name.
        /// </summary>
        private bool RbrRenderFinalResults()
        {
            bool retVal = true;

            // If the two lists differ in length, the pairing by index is meaningless, so nothing
            // is added and false is returned.
            if (m_rbrRoutingResults.Count != m_rbrConnections.Count)
            {
                retVal = false;
            }
            else
            {
                for (int i = 0; i < m_rbrRoutingResults.Count; ++i)
                {
                    List<CyEdge> wires = m_rbrRoutingResults[i];

                    // All segments of one routed connection share the connection's wire name,
                    // which each segment's annotation displays.
                    string wireName = m_rbrConnections[i].WireName;
                    foreach (CyEdge wire in wires)
                    {
                        PointF start = new PointF(wire.From.X, wire.From.Y);
                        PointF end = new PointF(wire.To.X, wire.To.Y);
                        CyWire w = RbrAddWireToModel(start, end, wireName, CyTermType.DIGITAL);
                        // The wire shape's Tag is expected to be a CyCarton; its UndoObj is what
                        // makes the new wire undoable.
                        Debug.Assert(w.WireShape.Tag is CyCarton);
                        CyCarton carton = w.WireShape.Tag as CyCarton;
                        ICyUndoObj undo = carton.UndoObj;
                        // The current Model.IsModified value is pushed with the entry, one push
                        // per segment.
                        Parent.UndoStack.Push(
                            CyUndoAction.ChildContextAdd,
                            undo,
                            Model.IsModified,
                            UndoHelper
                            );
                    }
                }
            }

            return retVal;
        }
        /// <summary>
        /// Builds the shape, wraps it in a CyWire and inserts it through the model cast to
        /// CySchematic. The wire returned is whatever InsertWire returns, not necessarily the
        /// object created here. The new shape is then selected with the Silent selection type.
        /// </summary>
        private CyWire RbrAddWireToModel(
            PointF start,
            PointF end,
            string wireName,
            CyTermType type)
        {
            CyWireShape ws = RbrCreateWireShape(start, end, wireName, type);
            CyWire wire = new CyWire(ws);

            CyWire retVal = (Model as CySchematic).InsertWire(wire);

            Canvas.SetSelectedItems(CySelectionType.Silent, ws);

            return retVal;
        }
        /// <summary>
        /// Creates the wire's name annotation at the start point with scale 1.0, a sans-serif font
        /// and near alignment. The annotation is evaluated against the model and left editable but
        /// hidden. The wire shape is then built around it and styled with the pen and brush from
        /// GdeSettings.
        /// </summary>
        private CyWireShape RbrCreateWireShape(
            PointF start,
            PointF end,
            string wireName,
            CyTermType type)
        {
            #region annotation

            CyAttachedAnnotation ann = new CyAttachedAnnotation(
                wireName,
                start,
                (float)1.0,
                new FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif),
                FontStyle.Regular,
                StringFormat.GenericDefault);

            // Preferences are applied once here, before the annotation is tied to a shape, so that
            // alignment and text can be set on top of them.
            ann.UpdateFromPreferences();
            ann.StringFormat.Alignment = StringAlignment.Near;
            ann.JamEditText(wireName);
            Model.Evaluate(ann);
            ann.Editable = true;
            // The annotation starts hidden. A double click on the wire, or on an annotation whose
            // boss is a wire, calls ShowHidePeon(true) on the wire.
            ann.Visible = false;
            #endregion

            CyWireShape ws = new CyWireShape(start, end, ann);
            ws.Type = type;
            Pen pen = GdeSettings.CreateLinePen();
            Brush brush = GdeSettings.CreateFillBrush();
            SetupShape(ws, pen, brush, true);
            // Preferences are applied again after the wire becomes the annotation's
            // FashionConsultant, so settings that depend on the wire take effect.
            ann.FashionConsultant = ws;
            ann.UpdateFromPreferences();

            return ws;
        }

        /// <summary>
        /// A pending paste takes priority: the preview follows the pointer and nothing else runs.
        /// While dragging, the grid-snapped world point goes to the active creation tool; DrawWire
        /// does nothing here. In Ready mode the method rebuilds the set of shapes that get hover
        /// edit handles.
        /// </summary>
        protected virtual void OnCanvasMouseMoveHandler(NorleNoCanvas canvas, MouseEventArgs e)
        {
            if (m_pendingPaste.Count > 0)
            {
                SetPendingPasteLocation(canvas, e.Location);
                return;
            }

            PointF adjustedWorldLocation;
            if (m_depState == CyDEPState.Dragging)
            {
                adjustedWorldLocation = AdjustForGrid(canvas.ClientToWorld(e.Location));
                switch (InteractionMode)
                {
                    case CyInteractionMode.CreatingRect:
                    case CyInteractionMode.CreatingEllipse:
                    case CyInteractionMode.CreatingLine:
                    case CyInteractionMode.CreatingArc:
                        // All four shape modes share one creation tool; only the seed shape given
                        // at mouse down differs.
                        CyShapeCreationTool.Instance.UpdateLocation(adjustedWorldLocation);
                        break;
                    case CyInteractionMode.CreatingAnnotation:
                        CyAnnotationTool.Instance.UpdateLocation(adjustedWorldLocation);
                        break;
                    case CyInteractionMode.DrawWire:
                    {
                        break;
                    }
                }

            }
            else
            {
                if (InteractionMode == CyInteractionMode.Ready)
                {
                    // The candidates start as the current selection plus any hover-editable shape
                    // directly under the pointer, with no duplicates.
                    var underMouse = canvas.GetItemsAtWorld(canvas.ClientToWorld(e.Location));
                    List<CyShape> shapesToCheck = new List<CyShape>(canvas.SelectedShapes);

                    foreach (CyShape shape in underMouse)
                    {
                        if (shape.CanEditOnHover && !shapesToCheck.Contains(shape))
                        {
                            shapesToCheck.Add(shape);
                        }
                    }

                    // Shapes hovered last time stay in the set while the pointer is within their
                    // EditBounds grown by 6 on every side. For example, bounds (10,10,20,20)
                    // become (4,4,32,32), so a pointer at world (35,35) keeps the handles. Names
                    // that no longer resolve to a shape are skipped.
                    foreach (string name in m_previouslyHoveredShapes)
                    {
                        CyShape shape = Model.GetShape(name);
                        if ((shape != null) && !underMouse.Contains(shape) && !shapesToCheck.Contains(shape))
                        {
                            RectangleF bounds = shape.EditBounds;
                            bounds.Inflate(6, 6);

                            if (bounds.Contains(canvas.ClientToWorld(e.Location)))
                            {
                                shapesToCheck.Add(shape);
                            }
                        }
                    }

                    // The hover memory is stored by shape name, taken from each shape's CyCarton
                    // tag, and is rebuilt from the full candidate set, selected shapes included.
                    m_previouslyHoveredShapes.Clear();
                    foreach (CyShape shape in shapesToCheck)
                    {
                        CyCarton carton = shape.Tag as CyCarton;
                        m_previouslyHoveredShapes.Add(carton.ShapeName);
                    }

                    AddEditHandles(canvas, shapesToCheck.ToArray());
                }
            }
        }

        /// <summary>
        /// The pointer is mapped to world coordinates, rounded to whole units, offset by
        /// m_pasteCentroid and snapped to the grid. For example, world (103.6,50.2) rounds to
        /// (104,50); with a centroid of (4,10) that gives (100,40) before snapping. The same value
        /// goes to EditMoveTo on every preview shape, so they move as one group.
        /// </summary>
        internal virtual void SetPendingPasteLocation(CyCanvas canvas, Point clientLocation)
        {
            CyLogMgr logger = CyApp.GetCurrentApp().LogMgr;

            // Starting, Latching and Finished bracket one CanvasOnPaste log action, and the latch
            // records the computed delta.
            logger.Starting(CyLogAction.CanvasOnPaste);

            Point worldLocation = Point.Round(canvas.ClientToWorld(clientLocation));
            PointF worldCentroid = new PointF(worldLocation.X - m_pasteCentroid.X,
                                              worldLocation.Y - m_pasteCentroid.Y);
            PointF newLocation = AdjustForGrid(worldCentroid);

            logger.Latching(CyLogAction.CanvasOnPaste,
                            "TotalDelta=" + newLocation);

            foreach (CyShape shape in m_pendingPasteShapes)
            {
                shape.EditMoveTo(newLocation.X, newLocation.Y);
            }

            logger.Finished(CyLogAction.CanvasOnPaste);
        }

        /// <summary>
        /// This only acts when AutoScrollPosition has changed from m_scrollLocation. The world
        /// distance the view moved is world(0,0) minus world(offset). At zoom 1, a scroll change of
        /// (-20,0) maps client (-20,0) to 20 units left of client (0,0), so movedDist is (20,0).
        /// That distance is applied only while the left button is down and MovedEnough accepts the
        /// move.
        /// </summary>
        protected virtual void OnCanvasPaintHandler(CyCanvas canvas, PaintEventArgs e)
        {
            Point newScrollLocation = canvas.AutoScrollPosition;
            if (m_scrollLocation != newScrollLocation)
            {
                Point zeroCoord = new Point(0, 0);
                zeroCoord = Point.Round(canvas.ClientToWorld(new PointF(zeroCoord.X, zeroCoord.Y)));
                Point offset = new Point(newScrollLocation.X - m_scrollLocation.X, newScrollLocation.Y - m_scrollLocation.Y);
                Point newZeroCoord = Point.Round(canvas.ClientToWorld(new PointF(offset.X, offset.Y)));
                Point movedDist = new Point(zeroCoord.X - newZeroCoord.X, zeroCoord.Y - newZeroCoord.Y);

                if ((Control.MouseButtons == MouseButtons.Left) && MovedEnough(Control.MousePosition, offset))
                {
                    switch (InteractionMode)
                    {
                        case CyInteractionMode.CreatingAnnotation:
                        {
                            // The creation tools take the scroll distance on top of their current
                            // OverallScale, then receive both the raw and the grid-snapped totals.
                            PointF totalDelta = new PointF(
                                CyAnnotationTool.Instance.OverallScale.X + movedDist.X,
                                CyAnnotationTool.Instance.OverallScale.Y + movedDist.Y);
                            PointF newEnd = AdjustForGrid(totalDelta);
                            CyAnnotationTool.Instance.Update(totalDelta, newEnd);
                            break;
                        }
                        case CyInteractionMode.CreatingRect:
                        case CyInteractionMode.CreatingEllipse:
                        case CyInteractionMode.CreatingLine:
                        case CyInteractionMode.CreatingArc:
                        {
                            PointF totalDelta = new PointF(
                                CyShapeCreationTool.Instance.OverallScale.X + movedDist.X,
                                CyShapeCreationTool.Instance.OverallScale.Y + movedDist.Y);
                            PointF newEnd = AdjustForGrid(totalDelta);
                            CyShapeCreationTool.Instance.Update(totalDelta, newEnd);
                            break;
                        }
                        case CyInteractionMode.Ready:
                            break;

                        case CyInteractionMode.Select:
                        case CyInteractionMode.ZoomSelect:
                            // The selection rectangle is created on the first scroll, anchored at
                            // the world point saved on mouse down; later scrolls only move its
                            // stop to the cursor's current client position.
                            if (Canvas.IsPanning == false)
                            {
                                if (m_selectionRect == null)
                                {
                                    m_selectionRect = new CySelectionRectangle(canvas);
                                    m_selectionRect.StartAtWorldPt(m_mouseWorldLocation);
                                }
                                else
                                {
                                    PointF currentStop = (PointF)Canvas.PointToClient(Control.MousePosition);
                                    m_selectionRect.UpdateCurrentStopClientPt(currentStop);
                                }
                            }
                            break;
                        case CyInteractionMode.Move:
                            // The first scroll of a move starts editing on every selected shape,
                            // zeroes the running delta and saves the global handles' location in
                            // their Tag as the origin. Later scrolls skip this because the first
                            // shape is already editing.
                            if (!canvas.SelectedShapes[0].Editing)
                            {
                                foreach (CyShape itm in canvas.SelectedShapes)
                                {
                                    itm.EditStart(false);
                                }
                                m_moveTotalDelta = new PointF(0, 0);
                                m_globalHandles.Tag = m_globalHandles.Location;
                            }

                            // The running delta keeps full precision and only the copy passed to
                            // the shapes is snapped. Small steps therefore add up instead of being
                            // lost to rounding.
                            m_moveTotalDelta.X += movedDist.X;
                            m_moveTotalDelta.Y += movedDist.Y;
                            {
                                PointF adjustedDelta = AdjustForGrid(m_moveTotalDelta);

                                foreach (CyShape itm in canvas.SelectedShapes)
                                {
                                    itm.EditMoveTo(adjustedDelta.X, adjustedDelta.Y);
                                    // The handles are placed at their saved origin plus the
                                    // snapped delta. Because this runs inside the shape loop, they
                                    // are set once per shape, always to the same point.
                                    m_globalHandles.MoveTo(new PointF(adjustedDelta.X + ((PointF)m_globalHandles.Tag).X,
                                                                      adjustedDelta.Y + ((PointF)m_globalHandles.Tag).Y));
                                }
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only left double clicks act. An attached annotation is routed by its boss: a wire boss
        /// shows its peon, a boss that handles edits edits it with Parent, and any other boss,
        /// including none, falls back to in-place text editing. A free annotation is edited
        /// directly, a terminal edits its annotation only if it has one, and a wire shows its peon.
        /// </summary>
        protected virtual void OnCanvasMouseDoubleClickHandler(CyCanvas canvas, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                CyShape itm = canvas.GetItemAt(e.Location);
                if (itm is CyAnnotation)
                {
                    if (itm is CyAttachedAnnotation)
                    {
                        ICyBossShape boss = (itm as CyAttachedAnnotation).Boss;
                        if (boss is CyWireShape)
                        {
                            (boss as CyWireShape).ShowHidePeon(true);
                        }
                        else if ((boss != null) && boss.HandlesEdits)
                        {
                            boss.PeonEdit(Parent);
                        }
                        else
                        {
                            PutAnnotationInEditMode((CyAnnotation)itm);
                        }
                    }
                    else
                    {
                        PutAnnotationInEditMode((CyAnnotation)itm);
                    }
                }
                else if (itm is CyTermShape)
                {
                    CyTermShape ts = itm as CyTermShape;
                    if (ts.Annotation != null)
                    {
                        PutAnnotationInEditMode(ts.Annotation);
                    }
                }
                else if (itm is CyWireShape)
                {
                    CyWireShape ws = itm as CyWireShape;
                    ws.ShowHidePeon(true);
                }
            }
        }

        /// <summary>
        /// The item is looked up at the client point before anything else. The mode is chosen only
        /// when the canvas is not panning and the mode is Select or Ready. The second switch then
        /// acts on the mode as it stands after that choice.
        /// </summary>
        protected virtual void OnCanvasMouseDownHandler(CyCanvas canvas, MouseEventArgs e)
        {
            CyShape itm = canvas.GetItemAt(e.Location);

            if (Canvas.IsPanning == false)
            {
                if ((InteractionMode == CyInteractionMode.Select) || (InteractionMode == CyInteractionMode.Ready))
                {
                    // ModifierKeys is matched exactly, so a combination such as Alt+Shift falls to
                    // the default branch.
                    switch (Control.ModifierKeys)
                    {
                        case Keys.Alt:
                            break;

                        case Keys.Control | Keys.Shift:
                            // Control+Shift only swaps the cursor; the mode is left unchanged.
                            canvas.Cursor = m_zoomOutCursor;
                            break;

                        case Keys.Control:
                            // With Control, a selected editable item starts a move, any other item
                            // leaves the mode as it is, and empty space starts a zoom selection.
                            if ((itm != null) && (itm.Selected) && (itm.Editable))
                            {
                                InteractionMode = CyInteractionMode.Move;
                                break;
                            }
                            else if (itm != null)
                            {
                                break;
                            }
                            else
                            {
                                InteractionMode = CyInteractionMode.ZoomSelect;
                                canvas.Cursor = m_zoomInCursor;
                                break;
                            }

                        default:
                            {
                                // A click on an unselected item makes it the only selection. On
                                // empty space, the grid-forced world point is tried as a second
                                // hit test, which helps with thin shapes that lie on grid lines;
                                // whatever that finds, possibly nothing, becomes the new selection
                                // unless it is already selected.
                                if ((itm != null) && (itm.Selected == false))
                                {
                                    canvas.SetSelectedItems(CySelectionType.New, itm);
                                }
                                else if (itm == null)
                                {
                                    PointF pt = ValleRixSheetEditor.ForceAdjustForGrid(canvas.ClientToWorld(e.Location));
                                    itm = canvas.GetItemAtWorld(pt);
                                    if ((itm == null) || (itm.Selected == false))
                                    {
                                        canvas.SetSelectedItems(CySelectionType.New, itm);
                                    }
                                }

                                // Move is chosen only for a left-button press on a selected,
                                // editable item. Every other case, right clicks included, ends in
                                // Select.
                                InteractionMode = ((itm != null) &&
                                                   (itm.Selected) &&
                                                   (itm.Editable) &&
                                                   (e.Button == MouseButtons.Left)) ? CyInteractionMode.Move : CyInteractionMode.Select;
                                break;
                            }
                    }
                }
            }

            if (e.Button == MouseButtons.Left)
            {
                switch (InteractionMode)
                {
                    default:
                    case CyInteractionMode.Ready:
                        break;

                    case CyInteractionMode.Select:
                    case CyInteractionMode.ZoomSelect:
                    case CyInteractionMode.Move:
                        break;

                    // Each creation mode starts the shared tool at the grid-snapped press point
                    // with its own seed shape. The annotation tool reuses the rectangle seed.
                    case CyInteractionMode.CreatingRect:
                    {
                        PointF start = AdjustForGrid(canvas.ClientToWorld(e.Location));
                        CyShapeCreationTool.Instance.StartCreation(canvas, start, GetCreationRectangleShape(start));
                        break;
                    }
                    case CyInteractionMode.CreatingEllipse:
                    {
                        PointF start = AdjustForGrid(canvas.ClientToWorld(e.Location));
                        CyShapeCreationTool.Instance.StartCreation(canvas, start, GetCreationEllipseShape(start));
                        break;
                    }
                    case CyInteractionMode.CreatingLine:
                    {
                        PointF start = AdjustForGrid(canvas.ClientToWorld(e.Location));
                        CyShapeCreationTool.Instance.StartCreation(canvas, start, GetCreationLineShape(start));
                        break;
                    }
                    case CyInteractionMode.CreatingArc:
                    {
                        PointF start = AdjustForGrid(canvas.ClientToWorld(e.Location));
                        CyShapeCreationTool.Instance.StartCreation(canvas, start, GetCreationArcShape(start));
                        break;
                    }
                    case CyInteractionMode.InsertPicture:
                    {
                        // A picture is placed at the unsnapped world point, and only when the
                        // press hit no item. The mode returns to Ready either way.
                        PointF worldPt = canvas.ClientToWorld(e.Location);
                        if (itm == null)
                        {
                            AddPicture(worldPt);
                        }
                        ResetInteractionModeToReady(true);
                        break;
                    }
                    case CyInteractionMode.CreatingAnnotation:
                    {
                        PointF start = AdjustForGrid(canvas.ClientToWorld(e.Location));
                        CyAnnotationTool.Instance.StartCreation(canvas, start, GetCreationRectangleShape(start));
                        break;
                    }
                    case CyInteractionMode.DrawWire:
                    {
                        break;
                    }
                    case CyInteractionMode.EditingTextShape:
                    {
                        AttemptCommitTextEdit();
                        break;
                    }
                    case CyInteractionMode.PasteMove:
                        CommitPaste(canvas);
                        break;
                }
            }

            // Recorded for every button, since the paint handler anchors a new selection rectangle
            // at this point.
            m_mouseWorldLocation = Canvas.ClientToWorld(e.Location);
        }

        /// <summary>
        /// An undo session is opened only if none is active, so a paste made inside an outer
        /// session joins it. The session is disposed in the finally block. Rendering is suspended
        /// while the preview shapes are committed and removed, then each accepted pastable is
        /// inserted and its undo object pushed.
        /// </summary>
        internal virtual void CommitPaste(CyCanvas canvas)
        {
            ValleRixSessionScope retVal = null;

            //
            // Invoke the Undo/Redo infrastructure to create a session.
            //
            if (!Parent.UndoStack.IsInSession)
            {
                retVal = ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper);
            }

            CyLogMgr logger = CyApp.GetCurrentApp().LogMgr;

            logger.Starting(CyLogAction.CanvasOnClick);
            {
                canvas.SuspendRendering();

                logger.Latching(CyLogAction.CanvasOnClick,
                                "SuspendRendering()");

                canvas.ClearSelectedItems();

                logger.Latching(CyLogAction.CanvasOnClick,
                                "ClearSelectedItems()");

                try
                {
                    foreach (CyShape itm in m_pendingPasteShapes)
                    {
                        itm.EditCommit();
                        canvas.Remove(itm);
                    }

                    logger.Latching(CyLogAction.CanvasOnClick,
                                    "AcceptAndRemovePreviewShapes");

                    // All pastables share one CyNameChangeMap and all are pasted at PointF.Empty.
                    // The pending lists are cleared before the rename pass. PastedItemsRenamed
                    // runs only after every item is in, so each item sees renames caused by items
                    // pasted after it.
                    var toBeEvaluated = new List<ICyPastable>();
                    var pasteRetVal = new CyNameChangeMap();

                    // PasteItem and PasteItemPush are reset once, resumed and suspended around
                    // each item, and finished after the loop, so each log entry covers all items
                    // together.
                    logger.Reset(CyLogAction.PasteItem);
                    logger.Reset(CyLogAction.PasteItemPush);
                    foreach (ICyPastable p in m_pendingPaste)
                    {
                        // Items that refuse the target model are skipped. They get no undo entry
                        // and no rename call.
                        if (p.CanPasteIntoTarget(Model))
                        {
                            toBeEvaluated.Add(p);

                            logger.Resume(CyLogAction.PasteItem);

                            p.PasteIntoTarget(Model, PointF.Empty, pasteRetVal, CyPasteType.Normal);

                            logger.Suspend(CyLogAction.PasteItem);
                            logger.Resume(CyLogAction.PasteItemPush);

                            Parent.UndoStack.Push(
                                CyUndoAction.ChildContextAdd,
                                p.UndoObj,
                                Model.IsModified,
                                UndoHelper
                            );

                            logger.Suspend(CyLogAction.PasteItemPush);
                        }
                    }

                    logger.Finished(CyLogAction.PasteItem);
                    logger.Finished(CyLogAction.PasteItemPush);

                    logger.Latching(CyLogAction.CanvasOnClick,
                                    "PasteAndPushShapes");

                    m_pendingPaste.Clear();
                    m_pendingPasteShapes.Clear();

                    foreach (ICyPastable item in toBeEvaluated)
                    {
                        item.PastedItemsRenamed(pasteRetVal);
                    }

                    logger.Latching(CyLogAction.CanvasOnClick,
                                    "ResumeRendering()");

                    canvas.ResumeRendering();

                    logger.Latching(CyLogAction.CanvasOnClick,
                                    "PastedItemsRenamed");
                }
                finally
                {
                    if (retVal != null)
                    {
                        retVal.Dispose();
                    }
                }

                logger.Latching(CyLogAction.CanvasOnClick,
                                "StoppedSession");

                // After the session closes, the paste callback runs with false, margin auto-scroll
                // is turned off and the mode returns to Ready.
                CallPasteCallback(false);

                Canvas.ScrollWhenMouseInCanvasMargin = false;
                ResetInteractionModeToReady(true);

                logger.Finished(CyLogAction.CanvasOnClick);
            }
        }

        /// <summary>
        /// The handler detaches itself from the menu that raised it, so it runs once per
        /// subscription, then turns canvas tooltips back on.
        /// </summary>
        private void menu_Closed(object sender, EventArgs e)
        {
            CyPopupMenu menu = sender as CyPopupMenu;
            menu.Closed -= menu_Closed;
            Canvas.EnableToolTips();
        }

        protected virtual void OnCanvasKeyDownHandler(CyCanvas canvas, KeyEventArgs e)
        {
            // KeyData includes modifiers, so only the bare letter switches tools. For example,
            // Shift+R does nothing here.
            switch (e.KeyData)
            {
                case Keys.R:
                    SetInteractionModeIfCmdIdEnabled(m_rectangleToolId, CyInteractionMode.CreatingRect);
                    break;
                case Keys.E:
                    SetInteractionModeIfCmdIdEnabled(m_ellipseToolId, CyInteractionMode.CreatingEllipse);
                    break;
                case Keys.L:
                    SetInteractionModeIfCmdIdEnabled(m_lineToolId, CyInteractionMode.CreatingLine);
                    break;
                case Keys.T:
                    SetInteractionModeIfCmdIdEnabled(m_annotationToolId, CyInteractionMode.CreatingAnnotation);
                    break;
                case Keys.C:
                    SetInteractionModeIfCmdIdEnabled(m_arcToolId, CyInteractionMode.CreatingArc);
                    break;
                case Keys.M:
                    SetInteractionModeIfCmdIdEnabled(m_pictureToolId, CyInteractionMode.InsertPicture);
                    break;
            }
        }

        /// <summary>
        /// Validity is refreshed before Enabled is read, so the check uses the command's current
        /// state. The return value tells whether the mode was changed.
        /// </summary>
        protected bool SetInteractionModeIfCmdIdEnabled(CyCommandID id, CyInteractionMode mode)
        {
            BarCommand cmd = Framework.GetCommand(id);
            Framework.UpdateCommandValidity(cmd);
            if (cmd.Enabled)
            {
                InteractionMode = mode;
                return true;
            }

            return false;
        }

        protected void BeginGroupAtTop()
        {
            // Marks the second recorded link, at index 1, as the start of a group, which assumes
            // at least two links have been added.
            m_designPaletteLinks[1].BeginAGroup = true;
        }

        /// <summary>
        /// Same as the full overload with beginGroup set to false.
        /// </summary>
        protected void AddDesignPaletteLink(WellaTo framework, CyCommandID cmdId, string cmdText,
            int cmdIndex, CyUniqueID imageId, bool addToTop, bool showInPalette)
        {
            AddDesignPaletteLink(framework, cmdId, cmdText, cmdIndex, imageId, addToTop, showInPalette, false);
        }

        /// <summary>
        /// The link is always recorded in m_designPaletteLinks with its mouse handlers attached,
        /// even when showInPalette is false. This is how EnableHiddenDesignPaletteLinks can show it
        /// later. addToTop inserts at index 1, keeping whatever link is at index 0 first.
        /// </summary>
        protected void AddDesignPaletteLink(WellaTo framework, CyCommandID cmdId, string cmdText,
            int cmdIndex, CyUniqueID imageId, bool addToTop, bool showInPalette, bool beginGroup)
        {
            // The command joins ValleRixPlugin.InteractionModeGroup with all other palette tools,
            // and keyboard and creation customization are turned off for it.
            CyButtonCommand cmd = CyButtonCommand.Obtain(framework, cmdId, cmdText, cmdIndex, imageId, true, true, false, ValleRixPlugin.InteractionModeGroup);
            cmd.CanCustomizeCreate = false;
            cmd.CanCustomizeKeyboardShortcuts = false;

            BarCommandLink link = cmd.CreateCommandLink(beginGroup);

            m_designPaletteLinks.Add(link);
            link.MouseDown += Link_MouseDown;
            link.MouseUp += Link_MouseUp;
            link.MouseMove += Link_MouseMove;
            link.DoubleClick += Link_MouseDoubleClick;

            Framework.UpdateCommandValidity(link.CommandCore);

            if (showInPalette)
            {
                if (addToTop)
                {
                    m_designPalette.CommandLinks.Insert(1, link);
                }
                else
                {
                    m_designPalette.CommandLinks.Add(link);
                }
            }
        }

        /// <summary>
        /// A command counts as missing when its FullName is not in the palette. Every recorded link
        /// bound to that command is then appended. If any command was missing, the palette control
        /// is removed and added back to DisplayControl.
        /// </summary>
        protected void EnableHiddenDesignPaletteLinks(WellaTo framework, CyDictionary<CyCommandID, string> cmds)
        {
            bool linkAdded = false;
            foreach (KeyValuePair<CyCommandID, string> kvp in cmds)
            {
                var cmd = CyButtonCommand.Obtain(framework, kvp.Key, kvp.Value);
                if (!m_designPalette.CommandLinks.Contains(cmd.FullName))
                {
                    // The flag is set as soon as a command is missing, even if no recorded link
                    // matches it.
                    linkAdded = true;
                    foreach (BarCommandLink link in m_designPaletteLinks)
                    {
                        if (link.CommandCore == cmd)
                        {
                            m_designPalette.CommandLinks.Add(link);
                        }
                    }
                }
            }

            if (linkAdded)
            {
                // Re-adding puts the palette at the end of the Controls collection, which changes
                // its z-order within DisplayControl.
                DisplayControl.Controls.Remove(m_designPalette);
                DisplayControl.Controls.Add(m_designPalette);
            }
        }
    }
}
