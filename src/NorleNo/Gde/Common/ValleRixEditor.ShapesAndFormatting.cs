/*
 * Handles the interaction side of the generic editor. Canvas events (selection, key presses,
 * shapes added or removed) drive the edit handles, the arrow-key move and the formatting toolbar.
 * Toolbar and dialog handlers write a format either to the selected shapes or, with nothing to act
 * on, to the defaults in GdeSettings. The edit handle shape in m_globalHandles is shared state:
 * selection changes rebuild it, arrow moves shift it along with the shapes, and its IsEditing flag
 * stops a rebuild during a move. Delete and format changes run inside one undo session with
 * rendering suspended, and copy puts both serialized shapes and a bitmap on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using GarreTec = NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// The parts of the editor that the older, non-generic editor held and the generic editor
    /// calls: canvas event handlers, the formatting toolbar handlers, edit handles, copy and
    /// delete of the selection, cursors and the interaction mode reset.
    /// </summary>
    public partial class ValleRixEditor<Tdoc, Tmodel>
    {
        #region Small helpers
        /// <summary>Places one new item like a paste (it follows the mouse until dropped).</summary>
        public void BeginPasteOperation(ICyPastable pasteItem)
        {
            // Wraps the single item in a one-element array so that the array overload does all the
            // work.
            BeginPasteOperation(new[] { pasteItem });
        }


        /// <summary>Gets the mouse position in screen coordinates.</summary>
        protected static Point MousePosition { get { return Control.MousePosition; } }

        /// <summary>
        /// Sets the cursor shown over the canvas, and the current one (which Mono does not take
        /// from the control under the pointer), as the rubber banding reads it back.
        /// </summary>
        protected void ChangeCursor(Cursor cursor)
        {
            // Canvas is checked for null here, as elsewhere in this file; Cursor.Current is set
            // either way.
            if (Canvas != null) Canvas.Cursor = cursor;
            Cursor.Current = cursor;
        }

        /// <summary>
        /// Ends the operation under way and goes back to Ready. Unless
        /// <paramref name="cancelCurrentOp"/>, an edited annotation is committed first. A drawing
        /// tool in sticky mode stays on: only the selection is cleared.
        /// </summary>
        protected void ResetInteractionModeToReady(bool cancelCurrentOp)
        {
            // Only an annotation with changes goes through AttemptCommitTextEdit; an unedited one,
            // or any text edit when cancelling, falls through to the checks below.
            if (!cancelCurrentOp && InteractionMode == CyInteractionMode.EditingTextShape
                && CyAnnotationEditingTool.Instance.HasBeenEdited())
            {
                AttemptCommitTextEdit();
                InteractionMode = CyInteractionMode.Ready;
                // Returning gives the same end as falling through, because EditingTextShape is not
                // a creation mode and would reach the last line anyway.
                return;
            }

            // In sticky mode a drawing tool stays active, and cancelCurrentOp does not change
            // this. For example, with CreatingRect and Sticky the mode stays CreatingRect and only
            // the selection is cleared.
            if (DepAddMode == CyAddElementsMode.Sticky && IsCreationMode(InteractionMode))
            {
                // Sheet connectors and terminals keep their selection; the other creation modes
                // clear it.
                if (Canvas != null && InteractionMode != CyInteractionMode.AddingSheetConn
                    && InteractionMode != CyInteractionMode.AddingTerminal)
                {
                    // Rendering is suspended around the clear so the canvas is not drawn part way
                    // through.
                    Canvas.SuspendRendering();
                    Canvas.ClearSelectedItems();
                    Canvas.ResumeRendering();
                }
                return;
            }

            // Every other case ends in Ready, including a cancelled text edit and a creation mode
            // outside sticky mode.
            InteractionMode = CyInteractionMode.Ready;
        }

        /// <summary>
        /// ResetInteractionModeToReady uses this to keep a creation mode alive in sticky add mode.
        /// Any mode not listed, such as Move or EditingTextShape, gives false.
        /// </summary>
        static bool IsCreationMode(CyInteractionMode mode)
        {
            switch (mode)
            {
                case CyInteractionMode.AddingSheetConn:
                case CyInteractionMode.AddingTerminal:
                case CyInteractionMode.CreatingAnnotation:
                case CyInteractionMode.CreatingArc:
                case CyInteractionMode.CreatingAttachedAnnotation:
                case CyInteractionMode.CreatingLine:
                case CyInteractionMode.CreatingRect:
                case CyInteractionMode.CreatingEllipse:
                case CyInteractionMode.DrawWire:
                case CyInteractionMode.InsertPicture:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks the toolbar button of the current interaction mode and sets the cursor and the
        /// status bar text to match.
        /// </summary>
        protected virtual void SetCommandIconAndCursor()
        {
            // Modes not listed leave the tool, cursor and status bar as they are. For example,
            // CreatingRect shows the rectangle tool, its status message and a cross cursor, while
            // Move and ZoomSelect both check the selection tool but differ in cursor.
            switch (InteractionMode)
            {
                case CyInteractionMode.CreatingAnnotation:
                    ShowTool(m_annotationToolId, ValleRixResource.CreatingAnnotationStatusMsg, Cursors.Cross);
                    break;
                case CyInteractionMode.CreatingArc:
                    ShowTool(m_arcToolId, ValleRixResource.CreatingArcStatusMsg, Cursors.Cross);
                    break;
                case CyInteractionMode.CreatingRect:
                    ShowTool(m_rectangleToolId, ValleRixResource.CreatingRectangleStatusMsg, Cursors.Cross);
                    break;
                case CyInteractionMode.CreatingEllipse:
                    ShowTool(m_ellipseToolId, ValleRixResource.CreatingEllipseStatusMsg, Cursors.Cross);
                    break;
                case CyInteractionMode.CreatingLine:
                    ShowTool(m_lineToolId, ValleRixResource.CreatingLineStatusMsg, Cursors.Cross);
                    break;
                case CyInteractionMode.InsertPicture:
                    ShowTool(m_pictureToolId, ValleRixResource.CreatingPictureStatusMsg, Cursors.Cross);
                    break;
                case CyInteractionMode.Move:
                    ShowTool(m_selectionToolId, null, Cursors.SizeAll);
                    break;
                case CyInteractionMode.ZoomSelect:
                    ShowTool(m_selectionToolId, null, Cursors.Cross);
                    break;
                case CyInteractionMode.EditingTextShape:
                    // Text editing changes only the cursor: no tool is checked and no status
                    // message is shown.
                    if (Canvas != null && !Canvas.IsPanning) ChangeCursor(Cursors.Default);
                    break;
                case CyInteractionMode.Ready:
                case CyInteractionMode.Select:
                case CyInteractionMode.PasteMove:
                    ShowTool(m_selectionToolId, null, Cursors.Default);
                    break;
            }
        }

        /// <summary>
        /// A null statusText leaves the status bar as it is. The command is raised only when it is
        /// not already checked, so a tool that is already on is not raised again. The cursor is
        /// left alone while the canvas is panning, so panning keeps its own cursor.
        /// </summary>
        void ShowTool(CyCommandID toolId, string statusText, Cursor cursor)
        {
            if (statusText != null) CreateStatusMsg(statusText);
            CyButtonCommand cmd = Framework.GetCommand(toolId) as CyButtonCommand;
            if (cmd != null && !cmd.Checked) Framework.RaiseCommand(cmd);
            if (Canvas != null && !Canvas.IsPanning) ChangeCursor(cursor);
        }

        /// <summary>Gets the tooltip of a shape on the canvas: wires show their net name.</summary>
        private string UpdateShapeTooltip(CyShape shape)
        {
            // Wires are tested first because their tooltip comes from EffectiveName rather than
            // ToolTipText; a null shape gives null. For example, a wire whose EffectiveName is N1
            // gives the WireName text, a space, then N1.
            CyWireShape wire = shape as CyWireShape;
            if (wire != null) return ValleRixResource.WireName + " " + wire.EffectiveName;
            return shape == null ? null : shape.ToolTipText;
        }

        #endregion

        #region Shapes on the canvas

        /// <summary>Connects every shape already on the canvas to this editor.</summary>
        private void InitAllShapes()
        {
            // Covers the shapes already on the canvas; shapes added later reach FinishShapeInit
            // through canvas_ShapeAdded. Shapes that do not implement IValleRixShape are skipped.
            foreach (CyShape shape in Canvas.Shapes)
            {
                IValleRixShape gdeShape = shape as IValleRixShape;
                if (gdeShape != null) FinishShapeInit(gdeShape);
            }
        }

        private void FinishShapeInit(IValleRixShape gdeShape)
        {
            // Parent and Framework are set before UpdateFromPreferences, so the refresh runs with
            // both in place; CleanupShape clears the same two.
            gdeShape.EditorSupporter = Parent;
            gdeShape.Framework = Framework;
            gdeShape.Shape.UpdateFromPreferences();
        }

        /// <summary>Disconnects a shape from this editor.</summary>
        private void CleanupShape(IValleRixShape gdeShape)
        {
            gdeShape.EditorSupporter = null;
            gdeShape.Framework = null;
        }

        /// <summary>
        /// Builds the right-click menu of the empty canvas: system-reference entries, Paste,
        /// Select All, Zoom, the editor's own entries, then Properties.
        /// </summary>
        protected CyPopupMenu GetEditorPopupMenu(WellaTo framework)
        {
            CyPopupMenu popupMenu = new CyPopupMenu(framework, new CyUniqueID(typeof(ValleRixPlugin).FullName,
                typeof(ValleRixPlugin).GUID, "Base Editor Popup Menu"));
            // System-reference entries go in first, ahead of Paste; passing by ref lets the method
            // add to the menu or replace it.
            GetSystemReferencePopupMenu(ref popupMenu);

            CyButtonCommand pasteCommand = CyButtonCommand.Obtain(framework, CyCommandIDs.EditPaste, "Paste");
            BarCommand selectAllCommand = framework.GetCommand(CyCommandIDs.EditSelectAll);
            CyPopupButtonCommand zoomCommand = CyPopupButtonCommand.Obtain(framework, ValleRixDocumentFactory<Tmodel>.ZoomMenuId, ValleRixResource.Zoom);
            zoomCommand.CanCustomizeCreate = false;
            CyButtonCommand zoomPage = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomToPage);
            CyButtonCommand zoomOneOne = (CyButtonCommand)framework.GetCommand(WellaTo.ViewZoomTo100);
            BarPopupButtonLink zoomMenu = new BarPopupButtonLink(zoomCommand);
            zoomMenu.BeginAGroup = true;
            // The zoom submenu holds 100% and then zoom-to-page, and BeginAGroup sets it apart
            // from Paste and Select All.
            zoomMenu.CommandLinks.AddRange(new BarCommandLink[] { zoomOneOne.CreateCommandLink(), zoomPage.CreateCommandLink() });

            CyButtonCommand propertiesCommand = CyButtonCommand.Obtain(framework, ValleRixSheetEditor.PropertiesId, ValleRixResource.Properties);
            propertiesCommand.CanCustomizeCreate = false;
            popupMenu.CommandLinks.AddRange(new BarCommandLink[] { pasteCommand.CreateCommandLink(true), selectAllCommand.CreateCommandLink(), zoomMenu });

            // Editor-specific entries land after Zoom and before Properties, which is added last.
            GetEditorSpecifiedPopupMenu(ref popupMenu);

            popupMenu.CommandLinks.AddRange(new BarCommandLink[] { propertiesCommand.CreateCommandLink(true) });
            // Each link's command has its validity updated before the menu is returned.
            foreach (BarCommandLink bcl in popupMenu.CommandLinks)
            {
                framework.UpdateCommandValidity(bcl.CommandCore);
            }
            return popupMenu;
        }

        /// <summary>Puts edit handles around the selection of <paramref name="canvas"/>, replacing any there were.</summary>
        protected void AddEditHandles(CyCanvas canvas)
        {
            AddEditHandles(canvas, canvas.SelectedShapes);
        }

        /// <summary>Puts edit handles around <paramref name="shapes"/>, replacing any there were.</summary>
        protected void AddEditHandles(CyCanvas canvas, CyShape[] shapes)
        {
            // An edit under way is ended before the old handles leave the canvas.
            if (m_globalHandles != null && m_globalHandles.IsEditing)
            {
                m_globalHandles.EndEdit();
            }
            if (m_globalHandles != null)
            {
                CyEditHandleShape old = m_globalHandles;
                // The field is cleared before Remove, so code reached while the handle leaves the
                // canvas already sees no handles; canvas_ShapeRemoved also returns early for
                // handle shapes.
                m_globalHandles = null;
                canvas.Remove(old);
            }
            // A null or empty selection leaves no handles. After this call m_globalHandles is null
            // exactly when there are no shapes, which the arrow-key handler checks.
            if (shapes != null && shapes.Length > 0)
            {
                // AdjustForGrid is given for both adjust callbacks. Changes made through the
                // handles are committed by CommitMoveOnSelectedShapes.
                m_globalHandles = new CyEditHandleShape(shapes, S3DbSettings.CanvasBackColor, AdjustForGrid, AdjustForGrid);
                m_globalHandles.ChangeCommitter = CommitMoveOnSelectedShapes;
                canvas.Add(canvas.ForegroundLayer, m_globalHandles);
            }
        }

        /// <summary>Deletes the selected shapes that may be deleted, as one undo step.</summary>
        private void DeleteSelectedShapes()
        {
            // The session scope groups every undo push below into one step, closed when the using
            // block ends.
            using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
            {
                Canvas.SuspendRendering();
                foreach (CyShape shape in Canvas.SelectedShapes)
                {
                    // Shapes that cannot be deleted are skipped, except attached annotations
                    // flagged WireAnnotationDeleteSpecial, which are deleted anyway.
                    if (!shape.CanCutCopyDelete)
                    {
                        var annotation = shape as CyAttachedAnnotation;
                        if (annotation == null || !annotation.WireAnnotationDeleteSpecial) continue;
                    }
                    CyCarton carton = shape.Tag as CyCarton;
                    // A shape without a CyCarton tag has no undo object and stays on the canvas.
                    if (carton == null) continue;
                    ICyUndoObj undoObj = carton.UndoObj;
                    // Each undo record is pushed before its change so it holds the state from
                    // before. Shapes that treat deletion as a modify get a modify record and
                    // DoDeleteAsModify; the rest get a RemoveFromHost record, with the model's
                    // modified flag, and are removed from the model.
                    if (shape.IsDeleteTreatedAsModify)
                    {
                        Parent.UndoStack.PushModify(undoObj, UndoHelper);
                        shape.DoDeleteAsModify();
                    }
                    else
                    {
                        Parent.UndoStack.Push(CyUndoAction.RemoveFromHost, undoObj, Model.IsModified, UndoHelper);
                        undoObj.RemoveFromHost(Model);
                    }
                }
                Canvas.ResumeRendering();
            }
        }

        /// <summary>Copies the selected shapes that may be copied to the clipboard.</summary>
        private void CopySelectedShapes()
        {
            CyLogMgr logMgr = CyApp.GetCurrentApp().LogMgr;
            // Starting and Finished bracket the copy in the application's log manager.
            logMgr.Starting(CyLogAction.Copy);

            List<CyShape> shapes = new List<CyShape>();
            foreach (CyShape shape in Canvas.SelectedShapes)
            {
                // Unlike delete, this makes no exception for wire annotations.
                if (shape.CanCutCopyDelete) shapes.Add(shape);
            }
            CopyShapesToClipBoard(shapes.ToArray());

            logMgr.Finished(CyLogAction.Copy);
        }

        /// <summary>
        /// Puts <paramref name="shapes"/> on the clipboard twice: in the editor's own format, for
        /// pasting into a design, and as a picture, for other programs.
        /// </summary>
        private void CopyShapesToClipBoard(CyShape[] shapes)
        {
            // With nothing to copy the clipboard keeps what it had.
            if (shapes == null || shapes.Length == 0) return;

            MemoryStream shapeData;
            string format;
            GetShapeDataForClipboard(shapes, out shapeData, out format);

            DataObject data = new DataObject();
            // autoConvert is false, so the shape data is offered only in its own format.
            data.SetData(format, false, shapeData);

            // The picture spans the union of every shape's MaxDisplayBounds. The first shape
            // starts the union because a union with the empty rectangle would also take in the
            // origin.
            RectangleF bounds = RectangleF.Empty;
            foreach (CyShape shape in shapes)
            {
                bounds = bounds.IsEmpty ? shape.MaxDisplayBounds : RectangleF.Union(bounds, shape.MaxDisplayBounds);
            }
            // Sizes are rounded up and kept at least 1 pixel; for example, bounds of 10.2 by 0
            // give an 11 by 1 bitmap.
            int width = Math.Max(1, (int)Math.Ceiling(bounds.Width));
            int height = Math.Max(1, (int)Math.Ceiling(bounds.Height));
            try
            {
                // new Bitmap throws ArgumentException for a size GDI+ cannot allocate, which is
                // caught below.
                Bitmap picture = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(picture))
                {
                    g.Clear(Color.White);
                    // Shifting by the negated union origin puts its top-left corner at the
                    // bitmap's (0,0). For example, a shape whose bounds start at (100,50) is drawn
                    // at the corner.
                    g.TranslateTransform(-bounds.X, -bounds.Y);
                    foreach (CyShape shape in shapes)
                    {
                        shape.DrawTo(g, Rectangle.Ceiling(shape.MaxDisplayBounds));
                    }
                }
                // autoConvert is true here, so the bitmap may also be offered in related image
                // formats.
                data.SetData(DataFormats.Bitmap, true, picture);
            }
            catch (ArgumentException)
            {
                // Too large for a bitmap: a stand-in picture says so.
                data.SetData(DataFormats.Bitmap, true, ValleRixResource.ClipboardErrorImage);
            }
            // Passing true keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// Writes <paramref name="shapes"/> in the editor's clipboard format: the upper-left
        /// point, the offset of their edit bounds, the number of pastable items, then each item.
        /// </summary>
        protected virtual void GetShapeDataForClipboard(CyShape[] shapes, out MemoryStream ms, out string format)
        {
            // The first entry of SupportedClipboardFormats, if there is one, replaces the built-in
            // name; with an empty list the built-in name stays.
            format = "NorleNo GDE Graphics";
            foreach (string supported in SupportedClipboardFormats)
            {
                format = supported;
                break;
            }
            ms = new MemoryStream();
            CyArchiver archiver = new CyArchiver(ms);
            archiver.BeginSession();
            // NaN means no value yet, so the first shape sets both minimums. For example,
            // locations (5,8) and (3,12) give (3,8). X and Y are taken separately, so the point
            // need not be any one shape's location.
            float minX = float.NaN;
            float minY = float.NaN;
            foreach (CyShape shape in shapes)
            {
                if (float.IsNaN(minX) || minX > shape.Location.X) minX = shape.Location.X;
                if (float.IsNaN(minY) || minY > shape.Location.Y) minY = shape.Location.Y;
            }
            // The upper-left point, the edit bounds offset and the count are written in this
            // order, so a reader must read them in the same order.
            archiver.Serialize(new CyPointF(minX, minY));
            archiver.Serialize(new CyPointF(CyShape.UnionEditBounds(shapes).Location));

            List<GarreTec.ICyPastable> pastables = new List<GarreTec.ICyPastable>();
            foreach (CyShape shape in shapes)
            {
                CyCarton carton = shape.Tag as CyCarton;
                // Only shapes with a carton and a Pastable are written, so the count can be
                // smaller than the number of shapes given.
                if (carton != null && carton.Pastable != null) pastables.Add(carton.Pastable);
            }
            // The count goes first so that a reader knows how many items follow.
            archiver.Serialize(pastables.Count);
            foreach (GarreTec.ICyPastable pastable in pastables)
            {
                pastable.SerializeForPaste(archiver);
            }
            archiver.EndSession();
        }

        #endregion

        #region Preferences

        private void PreferencesChanged(object sender, EventArgs e)
        {
            PerformUpdateFromPerferences();
        }

        /// <summary>Redraws every shape and page after the preferences changed.</summary>
        protected virtual void PerformUpdateFromPerferences()
        {
            // Shapes are refreshed first, then each sheet's page shape, then the toolbar, so the
            // toolbar reads the updated settings.
            Model.UpdateAllShapesFromPreferences();
            foreach (CySheet sheet in Model.SheetMgr.Sheets)
            {
                sheet.PageShape.UpdateFromPreferences();
            }
            UpdateToolbarFormatSettingsBasedOnSelection();
        }

        #endregion

        #region Canvas handlers

        void canvas_KeyDown(object sender, KeyEventArgs e)
        {
            OnCanvasKeyDownHandler(Canvas, e);
        }

        void canvas_ShapeAdded(object sender, CyShapeEventArgs e)
        {
            // A newly added shape is connected to the editor in the same way as those found by
            // InitAllShapes.
            IValleRixShape gdeShape = e.Shape as IValleRixShape;
            if (gdeShape != null) FinishShapeInit(gdeShape);
        }

        void canvas_ShapeInSelectionChanged(object sender, CyShapeEventArgs e)
        {
            // During a move the handles are left alone: the moved shapes are not yet where they
            // end up when this is raised.
            if (m_globalHandles == null || !m_globalHandles.IsEditing)
            {
                AddEditHandles(Canvas);
            }
        }

        void canvas_ShapeRemoved(object sender, CyShapeEventArgs e)
        {
            // Handle shapes are skipped because they are not editor shapes to disconnect;
            // AddEditHandles removes them itself.
            if (e.Shape is CyEditHandleShape) return;
            IValleRixShape gdeShape = e.Shape as IValleRixShape;
            if (gdeShape != null) CleanupShape(gdeShape);
        }

        void canvas_SelectedShapesChanged(object sender, EventArgs e)
        {
            // With nothing selected the flag is always set. Otherwise it is set only when the
            // selected shapes export at least one meta property.
            if (Canvas.SelectedShapesCount == 0)
            {
                m_propertiesToDisplay = true;
            }
            else
            {
                CyMetaPropBag metaBag = new CyMetaPropBag();
                foreach (CyShape shape in Canvas.SelectedShapes)
                {
                    IValleRixShape gdeShape = shape as IValleRixShape;
                    if (gdeShape != null) metaBag.Add(gdeShape.Export());
                }
                m_propertiesToDisplay = metaBag.MetaPropCount > 0;
            }
            // The toolbar is updated first, then the handles are rebuilt, then the hook for
            // derived editors runs.
            UpdateToolbarFormatSettingsBasedOnSelection();
            AddEditHandles(Canvas);
            OnSelectedShapesChanged();
        }

        /// <summary>Called after the selection of the canvas changed (UDB editor: datapath properties).</summary>
        protected virtual void OnSelectedShapesChanged()
        {
        }

        void canvas_KeyUp(object sender, KeyEventArgs e)
        {
            // Releasing the routing key never touches m_arrowKeysDown.
            if (e.KeyCode == m_rbrToggleKeyCode)
            {
                // Releasing the routing key puts routing back to its default during a move.
                m_rbrToggleKeyPressed = false;
                if (InteractionMode == CyInteractionMode.Move)
                {
                    if (m_rbrUseRbrByDefault) RbrEngage();
                    else RbrDisengage();
                }
            }
            else
            {
                // The released key's code is taken out of m_arrowKeysDown, which the preview
                // handler fills on each arrow press; any other key release runs this too.
                m_arrowKeysDown &= ~e.KeyCode;
                // The arrow move is committed once no arrow key is held.
                if (InteractionMode == CyInteractionMode.Move && m_arrowKeysDown == 0)
                {
                    // The move is settled before the mode reset. With true,
                    // ResetInteractionModeToReady simply returns to Ready, because Move is neither
                    // a text edit nor a creation mode.
                    CancelOrCommitMoveOnSelectedShapes(Canvas);
                    ResetInteractionModeToReady(true);
                }
            }
            // Command validity is updated after every key release, whichever key it was.
            Framework.UpdateCommandValidity();
        }

        /// <summary>One arrow step: a grid unit in gridded mode, one unit otherwise.</summary>
        private PointF GetMove(Keys key)
        {
            // For example, in gridded mode Left gives (-UserBaseUnit, 0); otherwise Down gives (0,
            // 1). Up is negative because screen y grows downward.
            float step = InGriddedMode ? CySsModel.UserBaseUnit : 1f;
            switch (key)
            {
                case Keys.Left: return new PointF(-step, 0);
                case Keys.Right: return new PointF(step, 0);
                case Keys.Up: return new PointF(0, -step);
                case Keys.Down: return new PointF(0, step);
                default: return PointF.Empty;
            }
        }

        void canvas_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == m_rbrToggleKeyCode)
            {
                // Holding the routing key turns routing the other way during a move.
                if (InteractionMode == CyInteractionMode.Move && !m_rbrToggleKeyPressed)
                {
                    if (m_rbrUseRbrByDefault) RbrDisengage();
                    else RbrEngage();
                }
                m_rbrToggleKeyPressed = true;
                return;
            }

            // Only the four arrow keys move shapes, and only when there is a selection with
            // handles.
            if (e.KeyCode != Keys.Left && e.KeyCode != Keys.Right && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down) return;
            if (Canvas.SelectedShapesCount == 0 || m_globalHandles == null) return;

            m_arrowKeysDown |= e.KeyCode;
            PointF move = GetMove(e.KeyCode);
            // Routing is on when the default and the held toggle key differ: default on with the
            // key up, or default off with the key held.
            bool useRbr = m_rbrUseRbrByDefault != m_rbrToggleKeyPressed;

            // The first arrow press starts the move: it sets the mode, calls EditStart on each
            // shape, engages routing if needed and stores the handle location in its Tag. Later
            // presses skip this and only move.
            if (InteractionMode != CyInteractionMode.Move)
            {
                InteractionMode = CyInteractionMode.Move;
                foreach (CyShape shape in Canvas.SelectedShapes)
                {
                    shape.EditStart(false);
                }
                if (useRbr)
                {
                    RbrEngage();
                    // m_rbrManager is checked for null before the idle time is set for an arrow
                    // move.
                    if (m_rbrManager != null) m_rbrManager.AdjustIdleTime(RoutingManager.MoveType.ARROW_MOVE);
                }
                m_globalHandles.Tag = m_globalHandles.Location;
            }

            // Shapes, routing and handles are all moved by the same step, so they stay lined up.
            foreach (CyShape shape in Canvas.SelectedShapes)
            {
                shape.EditMoveBy(move.X, move.Y);
            }
            if (useRbr)
            {
                RbrUpdateCanvas(Canvas, move);
            }
            m_globalHandles.MoveBy(move.X, move.Y);
        }

        #endregion

        #region Selection queries for the formatting commands

        private IValleRixTextShape GetFirstSelectedTextShape()
        {
            // This and the three queries below each return the first selected shape whose flag
            // says the editor controls that format, or null; selection order decides which shape
            // wins.
            foreach (CyShape shape in Canvas.SelectedShapes)
            {
                IValleRixTextShape text = shape as IValleRixTextShape;
                if (text != null && text.EditorControlsFontStyle) return text;
            }
            return null;
        }

        private IValleRixTextShape GetFirstSelectedTextAlignmentShape()
        {
            foreach (CyShape shape in Canvas.SelectedShapes)
            {
                IValleRixTextShape text = shape as IValleRixTextShape;
                if (text != null && text.EditorControlsFontAlignment) return text;
            }
            return null;
        }

        private IValleRixShape GetFirstSelectedFillShape()
        {
            foreach (CyShape shape in Canvas.SelectedShapes)
            {
                IValleRixShape gdeShape = shape as IValleRixShape;
                if (gdeShape != null && gdeShape.EditorControlsFillStyle) return gdeShape;
            }
            return null;
        }

        private IValleRixShape GetFirstSelectedLineShape()
        {
            foreach (CyShape shape in Canvas.SelectedShapes)
            {
                IValleRixShape gdeShape = shape as IValleRixShape;
                if (gdeShape != null && gdeShape.EditorControlsLineStyle) return gdeShape;
            }
            return null;
        }

        /// <summary>
        /// Shows on the formatting toolbar the font of the first selected text, or the default
        /// font when no text is selected.
        /// </summary>
        internal void UpdateToolbarFormatSettingsBasedOnSelection()
        {
            // Font and alignment both come from the same first text shape, or both from the
            // defaults.
            IValleRixTextShape text = GetFirstSelectedTextShape();
            Font font = (text != null) ? text.FontSettings : GdeSettings.Font;
            StringAlignment alignment = (text != null) ? text.TextShape.Alignment : GdeSettings.FontAlignment;
            // A null font leaves the whole toolbar untouched, including the alignment buttons.
            if (font == null) return;

            CyComboBoxCommand family = Framework.GetCommand(ValleRixPlugin.FontFamiliesId) as CyComboBoxCommand;
            if (family != null)
            {
                // A family that is not in the combo list keeps the previous selection.
                int index = family.Items.IndexOf(font.FontFamily.Name);
                if (index >= 0) family.SelectedIndex = index;
            }
            CyComboBoxCommand size = Framework.GetCommand(ValleRixPlugin.FontSizeId) as CyComboBoxCommand;
            if (size != null) size.ControlValue = font.Size.ToString();
            SetChecked(ValleRixPlugin.FontBoldId, font.Bold);
            SetChecked(ValleRixPlugin.FontItalicId, font.Italic);
            SetChecked(ValleRixPlugin.FontUnderlineId, font.Underline);
            // The three comparisons are exclusive, so at most one alignment button ends checked.
            SetChecked(ValleRixPlugin.FontLeftId, alignment == StringAlignment.Near);
            SetChecked(ValleRixPlugin.FontCenterId, alignment == StringAlignment.Center);
            SetChecked(ValleRixPlugin.FontRightId, alignment == StringAlignment.Far);
        }

        void SetChecked(CyCommandID id, bool value)
        {
            CyButtonCommand cmd = Framework.GetCommand(id) as CyButtonCommand;
            // A command that is not a CyButtonCommand is left unchanged.
            if (cmd != null) cmd.Checked = value;
        }

        /// <summary>Gets whether the formatting commands act on shapes (a selection or a text being edited).</summary>
        bool FormatActsOnShapes
        {
            // A text edit counts even with no shape selected, so formatting goes to that text
            // instead of to the defaults.
            get { return InteractionMode == CyInteractionMode.EditingTextShape || Canvas.SelectedShapesCount > 0; }
        }

        #endregion

        #region Formatting toolbar handlers

        private void FontFamilyClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyComboBoxCommand cmd = (CyComboBoxCommand)Framework.GetCommand(ValleRixPlugin.FontFamiliesId);
            // A picked list item wins over typed text; an empty name changes nothing.
            string name = (cmd.SelectedIndex >= 0) ? cmd.Items[cmd.SelectedIndex].ToString() : cmd.ControlValue;
            if (string.IsNullOrEmpty(name)) return;
            FontFamily family = new FontFamily(name);
            if (FormatActsOnShapes)
            {
                CyFontUpdater.UpdateFamily(this, family);
                return;
            }
            // The default font keeps its style if the new family has it, otherwise it takes the
            // family's first available style. If neither is available the default font is left as
            // it was.
            FontStyle style = GdeSettings.Font.Style;
            if (!family.IsStyleAvailable(style)) style = CyBasic.GetFirstAvailableStyle(family);
            if (family.IsStyleAvailable(style)) GdeSettings.Font = new Font(family, GdeSettings.Font.Size, style);
        }

        private void FontEmSizeClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyComboBoxCommand cmd = (CyComboBoxCommand)Framework.GetCommand(ValleRixPlugin.FontSizeId);
            float size;
            // The size must parse and lie in 1 to 300 inclusive. For example, 0.5 or 400 shows the
            // message and puts back the default font's size, even when shapes are selected.
            if (!CyBasic.TryParseResonableFloat(cmd.ControlValue, out size) || size < 1 || size > 300)
            {
                gde.InvalidFontSize(CyApp.GetCurrentApp().MessageManager, 1, 300);
                cmd.ControlValue = GdeSettings.Font.Size.ToString();
                return;
            }
            if (FormatActsOnShapes) CyFontUpdater.UpdateSize(this, size);
            else GdeSettings.Font = new Font(GdeSettings.Font.FontFamily, size, GdeSettings.Font.Style);
        }

        private void FontColorClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyColorSplitButtonCommand cmd = (CyColorSplitButtonCommand)Framework.GetCommand(ValleRixPlugin.FontColorCommandId);
            // The default colour is stored as an ARGB integer.
            if (FormatActsOnShapes) CyFontUpdater.UpdateColor(this, cmd.SelectedColor);
            else GdeSettings.FontColorArgb = cmd.SelectedColor.ToArgb();
        }

        private void FontOpenCustomColorsClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The colour is applied only when the dialog was confirmed, by running the ordinary
            // colour handler with the new SelectedColor.
            if (PickColor(ValleRixPlugin.FontColorCommandId)) FontColorClicked(sender, e);
        }

        private void FontBoldCmdClicked(object sender, CyCommandClickedEventArgs e)
        {
            FontStyleClicked(ValleRixPlugin.FontBoldId, FontStyle.Bold);
        }

        private void FontItalicCmdClicked(object sender, CyCommandClickedEventArgs e)
        {
            FontStyleClicked(ValleRixPlugin.FontItalicId, FontStyle.Italic);
        }

        private void FontUnderlineCmdClicked(object sender, CyCommandClickedEventArgs e)
        {
            FontStyleClicked(ValleRixPlugin.FontUnderlineId, FontStyle.Underline);
        }

        void FontStyleClicked(CyCommandID id, FontStyle style)
        {
            // The button's checked state is taken as the wanted state: with Bold checked, bold is
            // turned on for the shapes or ORed into the default style.
            bool set = ((CyButtonCommand)Framework.GetCommand(id)).Checked;
            if (FormatActsOnShapes)
            {
                CyFontUpdater.UpdateStyle(this, style, set);
                return;
            }
            Font font = GdeSettings.Font;
            // For example, Bold|Italic with Italic unchecked gives Bold. A style the family lacks
            // leaves the default font unchanged.
            FontStyle newStyle = set ? (font.Style | style) : (font.Style & ~style);
            if (font.FontFamily.IsStyleAvailable(newStyle)) GdeSettings.Font = new Font(font.FontFamily, font.Size, newStyle);
        }

        private void FontLeftClicked(object sender, CyCommandClickedEventArgs e)
        {
            FontAlignmentClicked(StringAlignment.Near);
        }

        private void FontCenterClicked(object sender, CyCommandClickedEventArgs e)
        {
            FontAlignmentClicked(StringAlignment.Center);
        }

        private void FontRightClicked(object sender, CyCommandClickedEventArgs e)
        {
            FontAlignmentClicked(StringAlignment.Far);
        }

        void FontAlignmentClicked(StringAlignment alignment)
        {
            // Alignment follows the same shapes-or-defaults choice as the other font commands.
            if (FormatActsOnShapes) CyFontUpdater.UpdateAlignment(this, alignment);
            else GdeSettings.FontAlignment = alignment;
        }

        private void FillColorClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyColorSplitButtonCommand cmd = (CyColorSplitButtonCommand)Framework.GetCommand(ValleRixPlugin.FillColorId);
            // Fill and line commands look only at the selection, not at a text being edited,
            // unlike the font commands.
            if (Canvas.SelectedShapesCount > 0)
            {
                CyLineFillUpdater.UpdateFillColor(this, cmd.SelectedColor);
                return;
            }
            GdeSettings.FillColorArgb = cmd.SelectedColor.ToArgb();
            // Choosing a default fill colour also turns default fill back on, which NoFillClicked
            // turns off.
            GdeSettings.NoFill = false;
        }

        private void FillOpenCustomColorsClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (PickColor(ValleRixPlugin.FillColorId)) FillColorClicked(sender, e);
        }

        private void NoFillClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (Canvas.SelectedShapesCount > 0) CyLineFillUpdater.UpdateShapeToNoFill(this);
            else GdeSettings.NoFill = true;
        }

        private void LineColorClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyColorSplitButtonCommand cmd = (CyColorSplitButtonCommand)Framework.GetCommand(ValleRixPlugin.LineColorId);
            if (Canvas.SelectedShapesCount > 0)
            {
                CyLineFillUpdater.UpdateLineColor(this, cmd.SelectedColor);
                return;
            }
            GdeSettings.LineColorArgb = cmd.SelectedColor.ToArgb();
            // Choosing a default line colour also turns the default line back on, which
            // NoLineClicked turns off.
            GdeSettings.NoLine = false;
        }

        private void LineOpenCustomColorsClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (PickColor(ValleRixPlugin.LineColorId)) LineColorClicked(sender, e);
        }

        private void NoLineClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (Canvas.SelectedShapesCount > 0) CyLineFillUpdater.UpdateShapeToNoLine(this);
            else GdeSettings.NoLine = true;
        }

        /// <summary>Lets the user pick a colour for the colour button <paramref name="id"/>; true when one was picked.</summary>
        bool PickColor(CyCommandID id)
        {
            CyColorSplitButtonCommand cmd = (CyColorSplitButtonCommand)Framework.GetCommand(id);
            using (ColorDialog dlg = new ColorDialog())
            {
                // The dialog starts at the button's colour and opens with its custom colour part
                // shown; on OK the button takes the picked colour before true is returned.
                dlg.Color = cmd.SelectedColor;
                dlg.FullOpen = true;
                if (dlg.ShowDialog() != DialogResult.OK) return false;
                cmd.SelectedColor = dlg.Color;
                return true;
            }
        }

        /// <summary>Opens the shape formatting dialog on the selected shapes.</summary>
        private void FormatShapeClicked(object sender, CyCommandClickedEventArgs e)
        {
            // ApplyFormatChangesToSelectedShapes is passed to the dialog, and it is also called
            // directly after OK.
            using (CyShapeFormattingDialog dlg = new CyShapeFormattingDialog(ApplyFormatChangesToSelectedShapes))
            {
                foreach (CyShape shape in Canvas.SelectedShapes)
                {
                    IValleRixShape gdeShape = shape as IValleRixShape;
                    // Shapes that are not IValleRixShape add no entry to the dialog.
                    if (gdeShape == null) continue;
                    IValleRixTextShape textShape = gdeShape as IValleRixTextShape;
                    CyStyle style = shape.StyleNormal;
                    // Pens and brushes are cloned so that edits in the dialog do not change the
                    // shapes' styles. A text shape's fill goes in as its font colour only when it
                    // is a SolidBrush.
                    dlg.AddFormat(
                        gdeShape.EditorControlsLineStyle,
                        style.Outline == null ? null : (Pen)style.Outline.Clone(),
                        gdeShape.EditorControlsFillStyle,
                        style.Fill == null ? null : (Brush)style.Fill.Clone(),
                        textShape != null && textShape.EditorControlsFontStyle,
                        textShape == null ? null : textShape.FontSettings,
                        textShape == null ? null : style.Fill as SolidBrush,
                        AdditionalFormatDesc(shape));
                }
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    ApplyFormatChangesToSelectedShapes(dlg.ShapeFormatInfo, dlg.AdditionalDescriptors);
                }
            }
        }

        /// <summary>Gets the extra format properties a shape shows in the formatting dialog.</summary>
        protected virtual IEnumerable<CyPropDescriptor> AdditionalFormatDesc(CyShape shape)
        {
            IValleRixFormatShape formatShape = shape as IValleRixFormatShape;
            // Shapes without format descriptors give an empty array rather than null.
            return formatShape == null ? new CyPropDescriptor[0] : formatShape.FormatDescriptors;
        }

        private void ApplyFormatChangesToSelectedShapes(CyShapeFormattingDialog.CyShapeFormatInfo info, PropertyDescriptorCollection descriptors)
        {
            // All selected shapes share one undo step; a shape with no change pushes no record, as
            // ApplyFormat returns early for it.
            using (ValleRixSessionScope.Create(Parent.UndoStack, UndoHelper))
            {
                Canvas.SuspendRendering();
                foreach (CyShape shape in Canvas.SelectedShapes)
                {
                    ApplyFormat(shape, info, descriptors);
                }
                Canvas.ResumeRendering();
            }
            // The toolbar is refreshed after the undo session closes so it shows the new font of
            // the first text shape.
            UpdateToolbarFormatSettingsBasedOnSelection();
        }

        void ApplyFormat(CyShape shape, CyShapeFormattingDialog.CyShapeFormatInfo info, PropertyDescriptorCollection descriptors)
        {
            // style stays null when neither line nor fill was used in the dialog, and the shape's
            // style is then left alone.
            CyStyle style = null;
            if (info.UseLineInfo || info.UseFillInfo)
            {
                // The pen starts as the shape's own outline, so a fill-only change keeps it.
                Pen newPen = shape.StyleNormal.Outline;
                if (info.UseLineInfo)
                {
                    newPen = info.LinePenInfo == null ? null : info.LinePenInfo.CreatePen(shape.StyleNormal.Outline);
                    // ShowLine false removes the line. With ShowLine unset, a shape that had no
                    // outline keeps none even when a pen was chosen.
                    if ((info.ShowLine != null && !(bool)info.ShowLine) || (info.ShowLine == null && shape.StyleNormal.Outline == null))
                    {
                        newPen = null;
                    }
                }
                // The same show rule is applied to the fill whenever line or fill was used, even
                // if only the line was, so an explicit ShowFill false still removes the fill.
                Brush newBrush = info.UseFillInfo ? info.FillBrush : shape.StyleNormal.Fill;
                if ((info.ShowFill != null && !(bool)info.ShowFill) || (info.ShowFill == null && shape.StyleNormal.Fill == null))
                {
                    newBrush = null;
                }
                style = new CyStyle(newPen, newBrush);
            }
            Font font = info.UseFontInfo ? info.CurrentFont : null;
            Brush fontBrush = info.UseFontInfo ? info.FontBrush : null;
            IValleRixTextShape textShape = shape as IValleRixTextShape;

            // Each part counts only when it differs from the shape. For example, choosing the same
            // font and style gives no change, so there is no undo record and no setter call.
            bool changed = style != null && !style.Equals(shape.StyleNormal);
            changed |= font != null && textShape != null && !Equals(font, textShape.FontSettings);
            changed |= fontBrush != null && !CyBrush.CyBrushEqualityComparer.AreEquivalent(fontBrush, shape.StyleNormal.Fill);
            // AdditionalFormatDescChanged checks the whole selection, so one changed shape makes
            // this return true for every selected shape.
            changed |= AdditionalFormatDescChanged(descriptors);
            if (!changed) return;

            CyCarton carton = shape.Tag as CyCarton;
            // The modify record is pushed before any setter so that undo holds the earlier format;
            // a shape without a carton changes with no record.
            if (carton != null) Parent.UndoStack.PushModify(carton.UndoObj, UndoHelper);
            if (style != null) SetupShape(shape, style.Outline, style.Fill, false);
            if (font != null && textShape != null) textShape.FontSettings = font;
            // The font brush is applied after the style, with a null pen and true, so it is the
            // last fill set on the shape.
            if (fontBrush != null) SetupShape(shape, null, fontBrush, true);
            ApplyAdditionalFormatDescChanges(shape, descriptors);
        }

        /// <summary>
        /// Whether the extra format properties were changed in the dialog (for one of the selected
        /// shapes); editors with properties of their own extend it.
        /// </summary>
        protected virtual bool AdditionalFormatDescChanged(PropertyDescriptorCollection descriptors)
        {
            // Returns at the first selected shape that reports changed descriptors; shapes without
            // IValleRixFormatShape are ignored.
            foreach (CyShape shape in Canvas.SelectedShapes)
            {
                IValleRixFormatShape formatShape = shape as IValleRixFormatShape;
                if (formatShape != null && formatShape.FormatDescriptorsChanged(descriptors)) return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the extra format properties to one shape.
        /// </summary>
        protected virtual void ApplyAdditionalFormatDescChanges(CyShape shape, PropertyDescriptorCollection descriptors)
        {
            IValleRixFormatShape formatShape = shape as IValleRixFormatShape;
            // Shapes without IValleRixFormatShape get no extra changes.
            if (formatShape != null) formatShape.ApplyFormatDescriptorsChanges(descriptors);
        }

        #endregion
    }
}
