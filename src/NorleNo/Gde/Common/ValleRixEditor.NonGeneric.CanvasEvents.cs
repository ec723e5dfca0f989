/*
 * Handles mouse, key and paint events for the editor's drawing canvas, and for the design palette
 * whose tool buttons can be clicked or dragged onto the canvas. Mouse-down picks the selection and
 * interaction mode, then starts a creation tool or commits a pending paste; paint notices a scroll
 * that happened while the left button was held and feeds that offset into the current move,
 * creation or rubber-band drag. Palette buttons run a small state machine in m_depState (Ready,
 * MouseDown, Dragging) and forward translated mouse events to the canvas handlers.
 * InteractionMode, m_mouseLocation, m_selectionRect, m_moveTotalDelta and the pending-paste lists
 * are shared between these handlers, so mouse-down must run before the drag it sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using NorleNo.Common.Db.CyCmBase;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Application;
namespace NorleNo.Gde.Common {
    public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController, ICyZoomTarget, ICyLocDocument, ICyDocument, ICyLoadedFile {
        /// <summary>
        /// Only acts when the canvas scroll position differs from m_scrollLocation. The scroll
        /// offset is turned into a world-space step (temp) and applied to the current drag, so a
        /// drag that scrolls the canvas keeps the dragged item under the cursor. WinForms reports
        /// AutoScrollPosition as negative values, so a scroll from (-20,0) to (-40,0) gives delta
        /// (-20,0).
        /// </summary>
        protected virtual void OnCanvasPaintHandler(CyCanvas canvas, PaintEventArgs e) {
            Point ScrollLocation = canvas.AutoScrollPosition;
            
            if (m_scrollLocation != ScrollLocation) {
                Point UL = new Point(0, 0);
                UL = Point.Round(canvas.ClientToWorld(UL));

                Point delta = new Point(ScrollLocation.X - m_scrollLocation.X,
                    ScrollLocation.Y - m_scrollLocation.Y);
                // The client-space scroll delta goes through ClientToWorld before it is subtracted
                // from the world position of the client origin, giving a step in world units.
                Point pDelta = Point.Round(canvas.ClientToWorld(delta));
                Point temp = new Point(UL.X - pDelta.X, UL.Y - pDelta.Y);

                // Drag handling needs the left button held and MovedEnough to accept the movement,
                // so a small jitter during a click is not applied as a drag.
                if (Control.MouseButtons == MouseButtons.Left &&
                    MovedEnough(Control.MousePosition, delta)) {
                    switch(InteractionMode) {
                    default:
                        break;
                    case CyInteractionMode.Move:
                        // Reads the first selected shape, so Move mode needs at least one selected
                        // shape; mouse-down only enters Move when the clicked shape is selected.
                        // The first step starts editing on all selected shapes, resets the
                        // accumulated offset and stores the handles' starting location in their
                        // Tag.
                        if (!canvas.SelectedShapes[0].Editing) {
                            foreach (CyShape shape in canvas.SelectedShapes) {
                                shape.EditStart(false);
                            }
                            m_moveTotalDelta = new PointF(0, 0);
                            m_globalHandles.Tag = m_globalHandles.Location;
                        }

                        // Offsets are accumulated and then snapped as a whole, so many small
                        // scroll steps still land on grid points instead of being rounded one by
                        // one.
                        m_moveTotalDelta.X += temp.X;
                        m_moveTotalDelta.Y += temp.Y;

                        PointF snapPoint = AdjustForGrid(m_moveTotalDelta);
                        foreach (CyShape shape in canvas.SelectedShapes) {
                            shape.EditMoveTo(snapPoint.X, snapPoint.Y);
                            // The handles are placed at their stored start (Tag, which must hold a
                            // PointF or the cast throws) plus the same snapped offset as the
                            // shapes, so they stay aligned with the shapes.
                            PointF handlesLoc = new PointF(snapPoint.X + ((PointF)(m_globalHandles.Tag)).X,
                                snapPoint.Y + ((PointF)(m_globalHandles.Tag)).Y);
                            m_globalHandles.MoveTo(handlesLoc);
                        }
                        break;
                    case CyInteractionMode.CreatingAnnotation: {
                        // The tool's current point is moved by temp, truncated to whole units, and
                        // the tool receives both the raw point and its grid-adjusted form.
                        PointF cursorLoc = CyAnnotationTool.Instance.OverallScale;
                        cursorLoc = new PointF(cursorLoc.X + (int)temp.X, CyAnnotationTool.Instance.OverallScale.Y + (int)temp.Y);
                        PointF adjustedLoc = AdjustForGrid(cursorLoc);
                        CyAnnotationTool.Instance.Update(cursorLoc, adjustedLoc);
                        break;
                    }
                    case CyInteractionMode.CreatingRect:
                    case CyInteractionMode.CreatingEllipse:
                    case CyInteractionMode.CreatingLine:
                    case CyInteractionMode.CreatingArc: {
                        // Same update as the annotation case, applied to the shared creation tool
                        // for rectangles, ellipses, lines and arcs.
                        PointF cursorLoc = CyShapeCreationTool.Instance.OverallScale;
                        cursorLoc = new PointF(cursorLoc.X + (int)temp.X, CyShapeCreationTool.Instance.OverallScale.Y + (int)temp.Y);
                        PointF adjustedLoc = AdjustForGrid(cursorLoc);
                        CyShapeCreationTool.Instance.Update(cursorLoc, adjustedLoc);
                        break;
                    }

                    case CyInteractionMode.Select:
                    case CyInteractionMode.ZoomSelect:
                        // While panning, scrolling is the pan itself and must not grow a selection
                        // rectangle.
                        if (ActiveSheet.Canvas.IsPanning) {
                            break;
                        }
                        // The first scroll-driven step creates the rubber band at the last
                        // mouse-down point moved by the delta; later steps only extend the
                        // existing rectangle by each delta.
                        if (m_selectionRect == null) {
                            m_selectionRect = new CySelectionRectangle(canvas);
                            Point updatePoint = new Point(m_mouseLocation.X + delta.X,
                                m_mouseLocation.Y + delta.Y);
                            m_selectionRect.Start(updatePoint);
                        } else {
                            m_selectionRect.Update(delta.X, delta.Y);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a left double-click only. An annotation attached to a wire calls
        /// ShowHidePeon(true) on that wire instead of being edited. Other annotations enter text
        /// editing. A terminal edits its annotation if it has one, and a bare wire calls
        /// ShowHidePeon(true).
        /// </summary>
        protected virtual void OnCanvasMouseDoubleClickHandler(CyCanvas canvas, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                CyShape shape = canvas.GetItemAt(e.Location);
                if (shape is CyAnnotation)
                {
                    if (shape is CyAttachedAnnotation) {
                        ICyBossShape boss = (shape as CyAttachedAnnotation).Boss;
                        if (boss is CyWireShape) {
                            boss.ShowHidePeon(true);
                            return;
                        }
                    }
                    PutAnnotationInEditMode((CyAnnotation)shape);
                } else if (shape is CyTermShape) {
                    CyTermShape term = shape as CyTermShape;
                    if (term.Annotation != null) {
                        PutAnnotationInEditMode(term.Annotation);
                    }
                } else if (shape is CyWireShape) {
                    CyWireShape wire = shape as CyWireShape;
                    wire.ShowHidePeon(true);
                }
            }
        }

        /// <summary>
        /// Runs in two phases. First, when not panning and in Select or Ready mode, it updates the
        /// selection and picks the next mode from the modifier keys. Then, for the left button, it
        /// acts on the resulting mode. It always records the press point at the end for later
        /// rubber-band starts.
        /// </summary>
        protected virtual void OnCanvasMouseDownHandler(CyCanvas canvas, MouseEventArgs e) {
            CyShape shape = canvas.GetItemAt(e.Location);
            if (!ActiveSheet.Canvas.IsPanning) {
                if (this.InteractionMode == CyInteractionMode.Select ||
                    this.InteractionMode == CyInteractionMode.Ready) {
                    // Modifier combinations without their own case, including no modifiers, fall
                    // to default. Alt leaves selection and mode untouched.
                    switch (Control.ModifierKeys) {
                    default:
                        if (shape != null && !shape.Selected) {
                            canvas.SetSelectedItems(CySelectionTypes.Single, shape);
                        } else if (shape == null) {
                            PointF cursorLoc = ForceAdjustForGrid(canvas.ClientToWorld(e.Location));
                            shape = canvas.GetItemAtWorld(cursorLoc);
                            if (shape == null || !shape.Selected) {
                                canvas.SetSelectedItems(CySelectionTypes.Single, shape);
                            }
                        }
                        // Move needs a left click on a selected shape. A right click, or a click
                        // on empty space, leaves the editor in Select.
                        this.InteractionMode = (shape != null && shape.Selected && e.Button == MouseButtons.Left) ? CyInteractionMode.Move : CyInteractionMode.Select;
                        break;
                    case Keys.Alt:
                        break;
                    case Keys.Shift | Keys.Control:
                        ActiveSheet.Canvas.Cursor = m_zoomOutCursor;
                        break;
                    case Keys.Control:
                        // Ctrl changes the selection for the clicked shape in multiple mode. If
                        // the shape ends up selected, dragging moves it. A click on empty space
                        // starts a zoom rectangle. If the shape ended up unselected, the mode is
                        // left unchanged.
                        canvas.SetSelectedItems(CySelectionTypes.Multiple, shape);
                        if (shape != null && shape.Selected) {
                            this.InteractionMode = CyInteractionMode.Move;
                        } else if (shape == null) {
                            this.InteractionMode = CyInteractionMode.ZoomSelect;
                            ActiveSheet.Canvas.Cursor = m_zoomInCursor;
                        }
                        break;
                    }
                }
            }

            if (e.Button == MouseButtons.Left) {
                // Grid-adjusted world position of the press, used as the start point for every
                // creation tool below.
                PointF pntwkc = AdjustForGrid(
                    canvas.ClientToWorld(e.Location));
                switch (InteractionMode) {
                case CyInteractionMode.Ready:
                case CyInteractionMode.Select:
                case CyInteractionMode.ZoomSelect:
                case CyInteractionMode.Move:
                    // do nothing
                    break;
                case CyInteractionMode.CreatingRect:
                    CyShapeCreationTool.Instance.StartCreation(canvas, pntwkc, GetCreationRectangleShape(pntwkc));
                    break;
                case CyInteractionMode.CreatingEllipse:
                    CyShapeCreationTool.Instance.StartCreation(canvas, pntwkc, GetCreationEllipseShape(pntwkc));
                    break;
                case CyInteractionMode.CreatingLine:
                    CyShapeCreationTool.Instance.StartCreation(canvas, pntwkc, GetCreationLineShape(pntwkc));
                    break;
                case CyInteractionMode.CreatingArc:
                    CyShapeCreationTool.Instance.StartCreation(canvas, pntwkc, GetCreationArcShape(pntwkc));
                    break;
                case CyInteractionMode.InsertPicture:
                    // Pictures use the unsnapped world point and are added only on empty space.
                    // The mode returns to Ready in both cases, so each picture insert takes one
                    // click.
                    PointF wc = ((CyCanvas)Model.ActiveSheet.Canvas).ClientToWorld(e.Location);
                    if (shape == null) {
                        AddPicture(wc);
                    }
                    ResetInteractionModeToReady(true);
                    break;
                case CyInteractionMode.CreatingAnnotation:
                    CyAnnotationTool.Instance.StartCreation(canvas, pntwkc, GetCreationRectangleShape(pntwkc));
                    break;
                case CyInteractionMode.EditingTextShape:
                    AttemptCommitTextEdit();
                    break;
                // Commits a paste whose preview shapes were following the mouse. The previews are
                // accepted and removed from the canvas. Each pending item that accepts the model
                // is pasted with new names and pushed as an Insert undo entry, all inside one
                // session scope on UndoStack. The named log steps time each stage.
                case CyInteractionMode.PasteMove:
                    CyLogMgr loggerPasting = CyApp.GetCurrentApp().LogMgr;
                    loggerPasting.Starting(CyLogAction.LOG_GDE_EDITOR_PASTING);
                    canvas.SuspendRendering();
                    loggerPasting.Latching(CyLogAction.LOG_GDE_EDITOR_PASTING, "SuspendRendering()");
                    canvas.ClearSelectedItems();
                    loggerPasting.Latching(CyLogAction.LOG_GDE_EDITOR_PASTING, "ClearSelectedItems()");
                    
                    using (ValleRixSessionScope sessionScope = new ValleRixSessionScope(UndoStack)) {
                        ValleRixUndoHelper helper = new ValleRixUndoHelper(this, ActiveSheet);
                        // Preview shapes leave the canvas before the real items are pasted, so
                        // each pasted item appears only once on the canvas.
                        foreach (CyShape shape2 in m_pendingPasteShapes) {
                            shape2.EditCommit();
                            canvas.Remove(shape2);
                        }
                        loggerPasting.Latching(CyLogAction.LOG_GDE_EDITOR_PASTING, "AcceptAndRemovePreviewShapes");

                        {
                            // renameMap is shared by every item pasted here, so names given to one
                            // item are recorded where the others can see them.
                            List<ICyPastable> pastedItems = new List<ICyPastable>();
                            CyNameChangeMap renameMap = new CyNameChangeMap();
                            loggerPasting.Reset(CyLogAction.LOG_PASTABLE_PASTING);
                            loggerPasting.Reset(CyLogAction.LOG_PASTABLE_PASTED);
                            foreach (ICyPastable pastable in m_pendingPaste) {
                                // Items that refuse the target are skipped and never reach the
                                // undo stack. They are still dropped, because the pending lists
                                // are cleared below.
                                if (pastable.CanPasteIntoTarget(Model)) {
                                    pastedItems.Add(pastable);
                                    // Resume/Suspend brackets keep LOG_PASTABLE_PASTING timing
                                    // only the paste calls and LOG_PASTABLE_PASTED only the undo
                                    // pushes, across all items.
                                    loggerPasting.Resume(CyLogAction.LOG_PASTABLE_PASTING);
                                    pastable.PasteIntoTarget(
                                            Model,
                                            PointF.Empty,
                                            renameMap,
                                            CyPasteType.NewNames);
                                    loggerPasting.Suspend(CyLogAction.LOG_PASTABLE_PASTING);

                                    loggerPasting.Resume(CyLogAction.LOG_PASTABLE_PASTED);
                                    UndoStack.Push(CyUndoAction.Insert,
                                            pastable,
                                            Model.IsModified,
                                            helper);
                                    loggerPasting.Suspend(CyLogAction.LOG_PASTABLE_PASTED);

                                }
                            }

                            loggerPasting.Finished(CyLogAction.LOG_PASTABLE_PASTING);
                            loggerPasting.Finished(CyLogAction.LOG_PASTABLE_PASTED);

                            loggerPasting.Latching(CyLogAction.LOG_GDE_EDITOR_PASTING, "PasteAndPushShapes");
                            m_pendingPaste.Clear();
                            m_pendingPasteShapes.Clear();

                            // Rename notification runs only after every item is pasted, so each
                            // item sees the complete renameMap, including names given to items
                            // pasted after it.
                            foreach (ICyPastable pastedItem in pastedItems) {
                                pastedItem.PastedItemsRenamed(renameMap);
                            }

                            loggerPasting.Latching(CyLogAction.LOG_GDE_EDITOR_PASTING, "ResumeRendering()");
                            canvas.ResumeRendering();
                            loggerPasting.Latching(CyLogAction.LOG_GDE_EDITOR_PASTING, "PastedItemsRenamed");
                        }
                    }
                    loggerPasting.Latching(CyLogAction.LOG_GDE_EDITOR_PASTING, "StoppedSession");

                    // Stops edge auto-scroll, which was on while the paste preview followed the
                    // mouse.
                    ActiveSheet.Canvas.ScrollWhenMouseInCanvasMargin = false;
                    ResetInteractionModeToReady(true);
                    loggerPasting.Finished(CyLogAction.LOG_GDE_EDITOR_PASTING);
                    break;
                }
            }

            // Later used by the paint handler as the start point of a selection rectangle.
            m_mouseLocation = e.Location;
        }
        /// <summary>
        /// Detaches itself so the handler runs once per menu, then turns canvas tooltips back on.
        /// The cast assumes the active canvas is a NorleNoCanvas.
        /// </summary>
        private void menu_Closed(object sender, EventArgs e) {
            CyPopupMenu menu = sender as CyPopupMenu;
            menu.Closed -= new EventHandler(menu_Closed);
            (ActiveSheet.Canvas as NorleNoCanvas).EnableToolTips();
        }

        /// <summary>
        /// The toolbar shows a shape's own font only when exactly one shape is selected and it is a
        /// text shape. Any other selection, including none or several, shows the defaults.
        /// </summary>
        private void UpdateToolbarFontControls() {
            CyCanvas canvas = ActiveSheet.Canvas;
            if (canvas.SelectedShapesCount == 1 &&
                    canvas.SelectedShapes[0] is IValleRixTextShape) {
                IValleRixTextShape shape = (IValleRixTextShape)canvas.SelectedShapes[0];
                _setToolbarFontControls(shape.TextShape);
            } else {
                _setToolbarFontControls(null);
            }
        }

        /// <summary>
        /// A null shape means use the defaults: the plugin's current font, plus alignment and
        /// colour from GdeSettings. Otherwise the shape's font settings, alignment and colour are
        /// used.
        /// </summary>
        protected void _setToolbarFontControls(CyTextShape shape) {
            CyComboBoxCommand fontSize = (CyComboBoxCommand)
                base.Framework.GetCommand(ValleRixPlugin.FontSizeId);
            CyComboBoxCommand fontNames = (CyComboBoxCommand)
                base.Framework.GetCommand(ValleRixPlugin.FontId);

            CyButtonCommand fontBold = (CyButtonCommand)
                base.Framework.GetCommand(ValleRixPlugin.FontBoldId);
            CyButtonCommand fontItalic = (CyButtonCommand)
                base.Framework.GetCommand(ValleRixPlugin.FontItalicId);
            CyButtonCommand fontUnderline = (CyButtonCommand)
                base.Framework.GetCommand(ValleRixPlugin.FontUnderlineId);
            CyColorSplitButtonCommand fontColor = (CyColorSplitButtonCommand)
                base.Framework.GetCommand(ValleRixPlugin.FontColorCommandId);
            CyButtonCommand fontLeft = (CyButtonCommand)
                base.Framework.GetCommand(ValleRixPlugin.FontLeftId);
            CyButtonCommand fontCenter = (CyButtonCommand)
                base.Framework.GetCommand(ValleRixPlugin.FontCenterId);
            CyButtonCommand fontRight = (CyButtonCommand)
                base.Framework.GetCommand(ValleRixPlugin.FontRightId);

            FontStyle style;
            StringAlignment alignment;
            FontFamily family;
            float size;
            Color textColor;
            
            if (shape != null) {
                family = shape.FontSettings.FontFamily;
                size = shape.FontSettings.Size;
                style = shape.FontSettings.Style;
                alignment = shape.Alignment;
                textColor = shape.Color;
            } else {
                Font defFont = ValleRixPlugin.GetAppPlugin().GetCurrentFont();
                family = defFont.FontFamily;
                size = defFont.Size;
                style = defFont.Style;
                alignment = GdeSettings.FontAlignment;
                textColor = Color.FromArgb(GdeSettings.FontColorArgb);
            }
            
            // IndexOf returns -1 when the size is not a listed item, which leaves no list entry
            // chosen. The value text is still set, so an unlisted size such as 13.5 is still
            // shown.
            fontSize.SelectedIndex = 
                fontSize.Items.IndexOf(size);
            fontSize.ControlValue = size.ToString();

            fontNames.SelectedIndex =
                fontNames.Items.IndexOf(family.Name);
            fontNames.ControlValue = family.Name;

            // Each style button is checked from its own bit of the FontStyle flags. Bold|Italic
            // checks both bold and italic and leaves underline off.
            fontBold.Checked =
                    ((style & FontStyle.Bold) == FontStyle.Bold);
            fontItalic.Checked =
                    ((style & FontStyle.Italic) == FontStyle.Italic);
            fontUnderline.Checked =
                    ((style & FontStyle.Underline) == FontStyle.Underline);

            fontColor.SelectedColor = textColor;

            // Near, Center and Far map to left, center and right, so exactly one alignment button
            // ends up checked.
            fontLeft.Checked = (alignment == StringAlignment.Near);
            fontCenter.Checked = (alignment == StringAlignment.Center);
            fontRight.Checked = (alignment == StringAlignment.Far);
        }

        /// <summary>
        /// Single-key tool shortcuts apply only in Ready mode. KeyData includes modifiers, so
        /// Ctrl+R or Shift+R does not match Keys.R. D, S and unlisted keys change nothing.
        /// </summary>
        protected virtual void OnCanvasKeyDownHandler(CyCanvas canvas, KeyEventArgs e) {
            if (this.InteractionMode == CyInteractionMode.Ready) {
                switch (e.KeyData) {
                case Keys.D:
                case Keys.S:
                    break;
                case Keys.R:
                    InteractionMode = CyInteractionMode.CreatingRect;
                    break;
                case Keys.E:
                    InteractionMode = CyInteractionMode.CreatingEllipse;
                    break;
                case Keys.L:
                    InteractionMode = CyInteractionMode.CreatingLine;
                    break;
                case Keys.T:
                    InteractionMode = CyInteractionMode.CreatingAnnotation;
                    break;
                case Keys.C:
                    InteractionMode = CyInteractionMode.CreatingArc;
                    break;
                case Keys.M:
                    InteractionMode = CyInteractionMode.InsertPicture;
                    break;
                }
            }
        }


        /// <summary>
        /// Creates a palette button for a command in the interaction-mode group and keeps it in
        /// m_designPaletteLinks even when showInPalette is false. This lets the Enable/Disable
        /// methods show or hide it later, and wires the button to the drag state machine. addToTop
        /// inserts at index 1, just after the palette's first link.
        /// </summary>
        protected void AddDesignPaletteLink(WellaTo framework,
                             CyCommandID cmdId, string cmdText,
                             int cmdIndex, CyUniqueID imageId,
                             bool addToTop, bool showInPalette) {
            CyButtonCommand cmd =
                CyButtonCommand.Obtain(framework, cmdId, cmdText, cmdIndex, imageId, true, true, false, ValleRixPlugin.InteractionModeGroup);
            cmd.CanCustomizeCreate = false;

            BarCommandLink link = cmd.CreateCommandLink();
            m_designPaletteLinks.Add(link);

            link.MouseDown += Link_MouseDown;
            link.MouseUp += Link_MouseUp;
            link.MouseMove += Link_MouseMove;
            link.DoubleClick += Link_MouseDoubleClick;

            // Command validity is refreshed once at creation so the new button starts with the
            // right enabled state.
            this.Framework.UpdateCommandValidity(link.CommandCore);
            if (showInPalette) {
                if (addToTop) {
                    m_designPalette.CommandLinks.Insert(1, link);
                } else {
                    m_designPalette.CommandLinks.Add(link);
                }
            }
        }

        /// <summary>
        /// For each command not already on the palette (matched by FullName), appends every tracked
        /// link whose command is that command. The palette control is removed and re-added only if
        /// something changed, which places it last in Controls again.
        /// </summary>
        protected void EnableHiddenDesignPaletteLinks(WellaTo framework, CyDictionary<CyCommandID, string> cmds) {
            bool addedOne = false;
            foreach (KeyValuePair<CyCommandID, string> pair in cmds) {
                CyButtonCommand cmd = CyButtonCommand.Obtain(framework, pair.Key, pair.Value);
                if (!m_designPalette.CommandLinks.Contains(cmd.FullName)) {
                    addedOne = true;
                    foreach (BarCommandLink link in m_designPaletteLinks) {
                        if (link.CommandCore == cmd) {
                            m_designPalette.CommandLinks.Add(link);
                        }
                    }
                }
            }
            if (addedOne) {
                this.Controls.Remove(m_designPalette);
                this.Controls.Add(m_designPalette);
            }
        }

        /// <summary>
        /// Mirror of EnableHiddenDesignPaletteLinks: removes the tracked links of every listed
        /// command that is on the palette. The palette control is re-added only when at least one
        /// command was found there.
        /// </summary>
        protected void DisableHiddenDesignPaletteLinks(WellaTo framework, CyDictionary<CyCommandID, string> cmds) {
            bool removedOne = false;
            foreach (KeyValuePair<CyCommandID, string> pair in cmds) {
                CyButtonCommand cmd = CyButtonCommand.Obtain(framework, pair.Key, pair.Value);
                if (m_designPalette.CommandLinks.Contains(cmd.FullName)) {
                    removedOne = true;
                    foreach (BarCommandLink link in m_designPaletteLinks) {
                        if (link.CommandCore == cmd) {
                            m_designPalette.CommandLinks.Remove(link);
                        }
                    }
                }
            }
            if (removedOne) {
                this.Controls.Remove(m_designPalette);
                this.Controls.Add(m_designPalette);
            }
        }

        /// <summary>
        /// Links are appended in call order, so the selection tool comes first and addToTop links
        /// land right after it. The cmdIndex arguments are passed to the command, not used for
        /// ordering here.
        /// </summary>
        private void FillDesignPalette(WellaTo framework, CyToolBar dep) {
            AddDesignPaletteLink(framework, m_selectionToolId, ValleRixResource.SelectionTool, 0,
                m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_rectangleToolId, ValleRixResource.RectangleTool, 2,
                m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_ellipseToolId, ValleRixResource.EllipseTool, 3,
                m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_lineToolId, ValleRixResource.LineTool, 1,
                m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_arcToolId, ValleRixResource.ArcTool, 4,
                m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_annotationToolId, ValleRixResource.TextTool, 7,
                m_shapeDrawingID, false, true);
            AddDesignPaletteLink(framework, m_pictureToolId, ValleRixResource.PictureTool, 5,
                m_shapeDrawingID, false, true);
        }

        /// <summary>
        /// Detaches exactly the four handlers attached in AddDesignPaletteLink.
        /// </summary>
        protected void UnHookDesignPaletteEvents(BarCommandLink link) {
            link.MouseDown -= Link_MouseDown;
            link.MouseUp -= Link_MouseUp;
            link.MouseMove -= Link_MouseMove;
            link.DoubleClick -= Link_MouseDoubleClick;
        }

        /// <summary>
        /// Maps a palette command to an interaction mode. The selection tool resets to Ready, and
        /// unknown command ids leave the mode unchanged.
        /// </summary>
        protected virtual void HandleLinkMouseDown(BarCommand cmd, CyCommandID commandID) {
            if (commandID == m_rectangleToolId) {
                InteractionMode = CyInteractionMode.CreatingRect;
            } else if (commandID == m_ellipseToolId) {
                InteractionMode = CyInteractionMode.CreatingEllipse;
            } else if (commandID == m_pictureToolId) {
                InteractionMode = CyInteractionMode.InsertPicture;
            } else if (commandID == m_arcToolId) {
                InteractionMode = CyInteractionMode.CreatingArc;
            } else if (commandID == m_lineToolId) {
                InteractionMode = CyInteractionMode.CreatingLine;
            } else if (commandID == m_selectionToolId) {
                ResetInteractionModeToReady(true);
            } else if (commandID == m_annotationToolId) {
                InteractionMode = CyInteractionMode.CreatingAnnotation;
            }
        }

        /// <summary>
        /// A left double-click on an enabled tool sets the add mode to Sticky; Link_MouseDown sets
        /// it back to Normal on a later press.
        /// </summary>
        private void Link_MouseDoubleClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                BarCommandLink commandLink = sender as BarCommandLink;
                CyCommand command = commandLink.CommandCore;
                if (command.Enabled) {
                    DepAddMode = CyAddElementsMode.Sticky;
                }
            }
        }

        /// <summary>
        /// In MouseDown state, leaving the dead-zone rectangle set on press turns the press into a
        /// drag: the state becomes Dragging and a default shape for that command is added. In
        /// Dragging state, each move is translated to canvas coordinates and forwarded as a canvas
        /// mouse move. The canvas is null when there is no active sheet.
        /// </summary>
        private void Link_MouseMove(object sender, MouseEventArgs e) {
            NorleNoCanvas canvas = ActiveSheet != null ? ActiveSheet.Canvas : null;
            MouseEventArgs newEventArgs = TranslateDepToCanvas(e);
            switch (m_depState) {
            default:
                break;
            case CyDEPState.Dragging:
                OnCanvasMouseMoveHandler(canvas, newEventArgs);
                break;
            case CyDEPState.MouseDown:
                if (!m_depDeadZoneRect.RectangleF.Contains(e.Location)) {
                    BarCommandLink commandLink = sender as BarCommandLink;
                    CyCommand command = commandLink.CommandCore;
                    if (command.Enabled) {
                        m_depState = CyDEPState.Dragging;
                        CyCommandID commandId = CyCommandID.ObtainID(
                                                    command.Category,
                                                    command.Name
                                                );

                        AddDefaultShapeForDep(commandId);
                    }
                }
                break;
            }
        }
        /// <summary>
        /// Ending a drag replays a canvas mouse-down and mouse-up at the drop point, so the mode
        /// set on press does its normal click action there. Every release, dragged or not, returns
        /// the state machine to Ready.
        /// </summary>
        private void Link_MouseUp(object sender, MouseEventArgs e) {
            MouseEventArgs newEventArgs = TranslateDepToCanvas(e);
            switch (m_depState) {
            case CyDEPState.Dragging:
                NorleNoCanvas canvas = ActiveSheet != null ? ActiveSheet.Canvas : null;
                OnCanvasMouseDownHandler(canvas, newEventArgs);
                OnCanvasMouseUpHandler(canvas, newEventArgs);
                break;
            case CyDEPState.Ready:
                break;
            case CyDEPState.MouseDown:
                break;
            }
            m_depState = CyDEPState.Ready;
        }
        /// <summary>
        /// Any text edit is committed before the mode changes, so typed text is kept. Only enabled
        /// commands start the state machine. They reset the add mode to Normal, switch the
        /// interaction mode, and set a button-sized dead zone at the press point.
        /// </summary>
        private void Link_MouseDown(object sender, MouseEventArgs e) {
            if (this.InteractionMode == CyInteractionMode.EditingTextShape) {
                AttemptCommitTextEdit();
            }
            BarCommandLink commandLink = sender as BarCommandLink;
            CyCommand command = commandLink.CommandCore;
            if (command.Enabled) {
                m_depState = CyDEPState.MouseDown;
                m_depAddMode = CyAddElementsMode.Normal;
                CyCommandID commandId = CyCommandID.ObtainID(
                                            command.Category,
                                            command.Name
                                        );
                HandleLinkMouseDown(command, commandId);
                m_depDeadZoneRect = new CyRectangleF(e.Location,
                    commandLink.Bounds.Width, commandLink.Bounds.Height);
            }
        }
    }
}
