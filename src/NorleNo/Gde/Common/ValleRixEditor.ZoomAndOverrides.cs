/*
 * Zooms the canvas, reports which commands are enabled, maps the selection to and from shape
 * names, prints a sheet's visible carton shapes, and restyles selected annotations and shapes.
 * Each zoom method first settles a scale on Canvas, then writes it as text to Sheet.ZoomScale, and
 * most then refresh the shown value through UpdateDisplayedZoom. PreUndoRedo and PostUndoRedo
 * bracket an undo or redo: selection-changed events stay suspended between the two calls, so they
 * must be paired. The nested updater classes change only shapes that pass a filter, and outside
 * text editing they push a modify record for each shape's carton inside one session scope on the
 * parent undo stack.
 */
namespace NorleNo.Gde.Common
{
    using System;
    using System.Windows.Forms;
    using NorleNo.Common.GdeGfxlib;
    using NorleNo.Framework;
    using NorleNo.Common.Base;
    using System.Collections.Generic;
    using NorleNo.Common.Db.GarreTec;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq;

    /// <summary>
    /// The container for the Circuit editor - this holds the other user components together.
    /// </summary>
    public partial class ValleRixEditor<Tdoc, Tmodel> : ValleRixSheetEditor<Tdoc, Tmodel>, ICyPasteHelperController, ICyZoomTarget
        where Tdoc : ValleRixDocument<Tmodel> 
        where Tmodel : NorleNo.Common.Db.GarreTec.CySsModel

    {
        #region Zooming

        /// <summary>
        /// Do a zoom to the current selection.
        /// </summary>
        public void ZoomToSelection()
        {
            // The selected shapes' bounds are joined in world coordinates and mapped to client
            // coordinates, because ZoomTo fits a client rectangle within the proxy's percent
            // limits; IsZoomCommandValid disables this command when nothing is selected.
            RectangleF rect = CyShape.UnionMaxDisplayBounds(Canvas.SelectedShapes);
            RectangleF client = Canvas.WorldToClient(rect);
            Canvas.ZoomTo(client, m_zoomProxy.MinZoomPercent, m_zoomProxy.MaxZoomPercent);
            // The sheet keeps the resulting scale as text, while ZoomToPage stores the proxy's
            // page text there instead of a number.
            Sheet.ZoomScale = Canvas.ZoomScale.ToString();
        }

        /// <summary>
        /// Do a zoom to Page.
        /// </summary>
        public void ZoomToPage()
        {
            Canvas.ZoomToFit(m_zoomProxy.MinZoomPercent, m_zoomProxy.MaxZoomPercent);
            // The page-fit marker text is stored rather than the numeric scale that ZoomToFit
            // produced.
            Sheet.ZoomScale = CyZoomCommandProxy.ZoomToPageText;
        }

        /// <summary>
        /// Zoom-In to the given point
        /// </summary>
        /// <param name="clientPoint"></param>
        public void ZoomInToPoint(PointF clientPoint)
        {
            // The factor is multiplied in and then clamped: with scale 1.0 and factor 1.25 the
            // result is 1.25, but with scale 3.5 and a maximum of 4.0 the product 4.375 is cut to
            // 4.0.
            float zoomScale = Canvas.ZoomScale * m_zoomProxy.ZoomInOutFactor;
            if (zoomScale < m_zoomProxy.MinZoomScale) zoomScale = m_zoomProxy.MinZoomScale;
            if (zoomScale > m_zoomProxy.MaxZoomScale) zoomScale = m_zoomProxy.MaxZoomScale;

            // The clamped scale is set first because ZoomTo below takes its lower and upper limits
            // from Canvas.ZoomScale, both as percent (1.25 becomes 125), so only the view position
            // moves and the scale stays pinned.
            Canvas.ZoomScale = zoomScale;

            // A rectangle the size of the client area is built from the given point and used as
            // the target for ZoomTo.
            RectangleF clientRectangle = new CyRectangleF(clientPoint, Canvas.ClientSize.Width, Canvas.ClientSize.Height).RectangleF;
            Canvas.ZoomTo(clientRectangle, Canvas.ZoomScale * 100f, Canvas.ZoomScale * 100f);
            Sheet.ZoomScale = Canvas.ZoomScale.ToString();

            UpdateDisplayedZoom();
        }

        /// <summary>
        /// Zoom-Out to the given point
        /// </summary>
        /// <param name="clientPoint"></param>
        public void ZoomOutToPoint(PointF clientPoint)
        {
            // Dividing undoes one zoom-in step (1.25 / 1.25 = 1.0); the result is clamped the same
            // way, so at the minimum scale repeated zoom-outs leave the scale unchanged.
            float zoomScale = Canvas.ZoomScale / m_zoomProxy.ZoomInOutFactor;
            if (zoomScale < m_zoomProxy.MinZoomScale) zoomScale = m_zoomProxy.MinZoomScale;
            if (zoomScale > m_zoomProxy.MaxZoomScale) zoomScale = m_zoomProxy.MaxZoomScale;

            // Set before ZoomTo for the same reason as in ZoomInToPoint: ZoomTo's limits are read
            // back from this value.
            Canvas.ZoomScale = zoomScale;

            RectangleF clientRectangle = new CyRectangleF(clientPoint, Canvas.ClientSize.Width, Canvas.ClientSize.Height).RectangleF;
            Canvas.ZoomTo(clientRectangle, Canvas.ZoomScale * 100f, Canvas.ZoomScale * 100f);
            Sheet.ZoomScale = Canvas.ZoomScale.ToString();

            UpdateDisplayedZoom();
        }
        
        /// <summary>
        /// Check if zoom commands are valid
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsZoomCommandValid(CyCommandID id)
        {
            // Zoom commands apply only while this editor is the selected one; ZoomToSelection also
            // needs at least one selected shape to have something to fit.
            bool active = Parent.IsEditorSelected(this);

            if (active && id == WellaTo.ViewZoomToSelection)
            {
                return Canvas.SelectedShapesCount > 0;
            }

            return active;
        }
      
        #endregion

        /// <summary>
        /// This puts the annotation in edit mode by setting up the annotation editor
        /// </summary>
        /// <param name="annotation"></param>
        public override void PutAnnotationInEditMode(CyAnnotation annotation)
        {
            // The mode is set before editing starts, so WantsToHandleCmdInsteadOfParent and
            // CyFontUpdater already see EditingTextShape; AttemptAndCommitTextEditForAnnTool is
            // handed to the tool as the commit step.
            InteractionMode = CyInteractionMode.EditingTextShape;
            CyAnnotationEditingTool.Instance.StartEdit(annotation, AttemptAndCommitTextEditForAnnTool);
        }

        /// <summary>
        /// True only when the shape's tag is a carton on this sheet, this editor is selected, and
        /// the shape is selected and is the only selected shape; a shape without a carton tag is
        /// always invalid.
        /// </summary>
        public override bool IsCommandValid(IValleRixShape shape)
        {
            CyCarton tag = shape.Shape.Tag as CyCarton;

            if (tag != null)
            {
                if (Parent.IsEditorSelected(this) && tag.Sheet == this.Sheet &&
                    shape.Shape.Selected &&
                    Canvas.SelectedShapesCount == 1)
                {
                    return true;
                }
            }

            return false;

        }

        public override void Hidden()
        {
            // Leaving the editor drops any interaction in progress, such as a text edit.
            ResetInteractionModeToReady(false);
        }

        public override void Shown()
        {
            // Reapplies zoom, which refits only when zoomed to page and active, and puts edit
            // handles back on the current selection.
            UpdateZoom();
            AddEditHandles(Canvas, Canvas.SelectedShapes);
        }

        public override Rectangle SelectionScreenBounds
        {
            get
            {
                RectangleF bounds = CyShape.UnionMaxDisplayBounds(Canvas.SelectedShapes);
                // The float client rectangle is turned into an integer Rectangle by
                // ExpandForRefresh before it is mapped to screen coordinates.
                Rectangle client = CyGfxMethods.ExpandForRefresh(Canvas.WorldToClient(bounds));
                Rectangle screen = Canvas.RectangleToScreen(client);
                return screen;
            }
        }

        public override bool SelectionIsEmpty
        {
            get { return (Canvas.SelectedShapesCount == 0); }
        }

        /// <summary>
        /// Do before any undo/redo operation
        /// </summary>
        public override void PreUndoRedo()
        {
            // Any interaction in progress is reset first, then selection-changed events are held
            // until PostUndoRedo resumes them.
            ResetInteractionModeToReady(true);
            Canvas.SuspendSelectedShapesChangedEvent();
        }

        /// <summary>
        /// Do after an undo/redo operation
        /// </summary>
        public override void PostUndoRedo()
        {
            Canvas.ResumeSelectedShapesChangedEvent();
            // Zoom is reapplied after the undo or redo, since it may have changed the page
            // content.
            UpdateZoom();
        }

        /// <summary>
        /// Update zoom on the canvas
        /// </summary>
        public override void UpdateZoom()
        {
            // Inactive editors do nothing; an active editor in page-fit mode refits, otherwise its
            // scale is left alone and only the shown value is refreshed.
            if (Parent.IsEditorActive(this))
            {
                if (ZoomedToPage)
                {
                    ZoomToPage();
                }
                UpdateDisplayedZoom();
            }
        }

        /// <summary>
        /// Update sheet Graphics
        /// </summary>
        public override void InitializeSheetGraphics()
        {
            PerformUpdateFromPerferences();
        }

        /// <summary>
        /// Whether its one of those commands e.g. Edit Undo or Redo while in the middle of doing 
        /// a text edit on a label
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override bool WantsToHandleCmdInsteadOfParent(CyCommandID id)
        {
            // if editing text shape
            if (InteractionMode == CyInteractionMode.EditingTextShape)
            {
                // While an annotation's text is being edited, Undo and Redo are taken by this
                // editor rather than passed to the parent; all other commands, and all commands
                // outside text editing, return false.
                if (id == CyCommandIDs.EditUndo || id == CyCommandIDs.EditRedo)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clear all selected shapes.
        /// </summary>
        public override void ClearSelection()
        {
            Canvas.ClearSelectedItems();
        }

        /// <summary>
        /// Find the passed in shapes and go to them on this canvas
        /// </summary>
        /// <param name="shapes"></param>
        public override void GoTo(List<CyShape> shapes)
        {
            // The old selection is cleared, and each shape is then added with Select.
            ClearSelection();

            foreach (CyShape shape in shapes)
            {
                CyShape top = shape;

                // The walk climbs to the outermost parent, so a nested shape selects the top-level
                // shape that holds it.
                while (top.Parent != null)
                {
                    top = top.Parent;
                }

                // Selection happens on the top shape's own canvas, which need not be this Canvas;
                // shapes with no canvas are skipped.
                if (top.Canvas != null)
                {
                    top.Canvas.SetSelectedItems(CySelectionType.Select, new[] {top});
                }
            }

            // Only this Canvas's selection is zoomed to; the current scale is passed where other
            // calls pass an upper limit.
            Canvas.ZoomToShapes(Canvas.SelectedShapes, true, m_zoomProxy.MinZoomScale, Canvas.ZoomScale);
            UpdateDisplayedZoom();
        }


        /// <summary>
        /// get the help topic
        /// </summary>
        public override string HelpTopic
        {
            get { return m_helpTopic; }
        }

        /// <summary>
        /// Get currently selected shape's Ids
        /// </summary>
        /// <returns></returns>
        public override List<string> GetSelectedShapeIds()
        {
            // Ids are the carton ShapeNames; shapes without a carton tag are left out, and an
            // empty selection gives an empty list.
            List<string> shapeIds = new List<string>();
            foreach (CyShape cyShape in Canvas.SelectedShapes)
            {
                CyCarton carton = cyShape.Tag as CyCarton;
                if (carton != null)
                {
                    shapeIds.Add(carton.ShapeName);
                }
            }
            return shapeIds;
        }

        /// <summary>
        /// Set selection
        /// </summary>
        /// <param name="shapeNamesToSelect"></param>
        public override void SetSelection(IEnumerable<string> shapeNamesToSelect)
        {
            // Rendering is held while shapes are looked up and selected and resumed only after
            // SetSelectedItems.
            Canvas.SuspendRendering();
            List<CyShape> mShapes = new List<CyShape>();
            foreach (string shapeName in shapeNamesToSelect)
            {
                CySheet sheet;
                // Names that Model.GetShape cannot resolve are skipped, and the sheet it returns
                // is not used.
                CyShape shape = Model.GetShape(shapeName, out sheet);
                if (shape != null)
                {
                    mShapes.Add(shape);
                }
            }

            Canvas.SetSelectedItems(CySelectionType.SetSelect, mShapes);
            Canvas.ResumeRendering();
        }

        #region Print

        protected override bool SupportsPrinting
        {
            get
            {
                // The loop stops at the first shape yielded, so printing is supported exactly when
                // the sheet has at least one visible carton shape, and the lazy sequence is not
                // walked further.
                bool found = false;
                foreach (CyShape cartonShape in ShapesToPrint)
                {
                    found = true;
                    break;
                }
                return found;
            }
        }

        protected override void Print(PrintPageEventArgs e)
        {
            // Page size and origin come from the sheet's page shape, so the parent prints the
            // shapes relative to that page.
            Parent.PrintShapes(e, Sheet.PageShape.EditBounds.Size, Sheet.PageShape.Location, ShapesToPrint);
        }

        private IEnumerable<CyShape> ShapesToPrint
        {
            get
            {
                // Hidden shapes are filtered out of the sheet's carton shapes.
                foreach (CyShape shape in GetCartonShapesGivenSheet(Sheet))
                {
                    if (shape.Visible)
                    {
                        yield return shape;
                    }
                }
            }
        }

        private static IEnumerable<CyShape> GetCartonShapesGivenSheet(CySheet sheet)
        {
            // All cartons in the model are walked in the order GetAllSortedCartons(true) returns,
            // and only those on the given sheet are yielded, so print order follows that sorted
            // list.
            foreach (CyCarton carton in sheet.SheetMgr.Model.GetAllSortedCartons(true))
            {
                CyShape shape = carton.GdeShape.Shape;
                if (carton.Sheet == sheet)
                {
                    yield return shape;
                }
            }
        }

        #endregion

        /// <summary>
        /// The rectangle of the client in device coordinates
        /// </summary>
        public Rectangle ClientRectangle
        {
            get { return Canvas.ClientRectangle; }
        }

        private enum FlipType
        {
            HORIZONTAL,
            VERTICAL
        }

        /// <summary>
        /// Each public method builds a delegate that replaces one font attribute while copying the
        /// others from the annotation, and passes it to UpdateFont with a filter on the
        /// annotation's editor-control flag.
        /// </summary>
        private static class CyFontUpdater
        {
            public static void UpdateColor(ValleRixEditor<Tdoc, Tmodel> editor, Color value)
            {
                UpdateFont(editor, PerformFontUpdate, ann => CyAnnotationEditingTool.UpdateText(ann, editor.Canvas, ann.FontFamily, ann.EmSize, value, ann.FontStyle, ann.Alignment));
            }

            public static void UpdateFamily(ValleRixEditor<Tdoc, Tmodel> editor, FontFamily value)
            {
                UpdateFont(editor, PerformFontUpdate, delegate(CyAnnotation ann)
                 {
                     FontStyle adjustedStyle = ann.FontStyle;

                     // If the new family lacks the current style, the first style the family has
                     // is used instead, so the family change is still applied.
                     if (!value.IsStyleAvailable(adjustedStyle))
                     {
                         adjustedStyle = CyBasic.GetFirstAvailableStyle(value);
                     }
                     CyAnnotationEditingTool.UpdateText(ann, editor.Canvas, value, ann.EmSize, ann.Color, adjustedStyle, ann.Alignment);
                 });
            }

            public static void UpdateSize(ValleRixEditor<Tdoc, Tmodel> editor, float value)
            {
                UpdateFont(editor, PerformFontUpdate, ann => CyAnnotationEditingTool.UpdateText(ann, editor.Canvas, ann.FontFamily, value, ann.Color, ann.FontStyle, ann.Alignment));
            }

            public static void UpdateAlignment(ValleRixEditor<Tdoc, Tmodel> editor, StringAlignment value)
            {
                UpdateFont(editor, PerformAlignmentUpdate, ann => CyAnnotationEditingTool.UpdateText(ann, editor.Canvas, ann.FontFamily, ann.EmSize, ann.Color, ann.FontStyle, value));
            }

            public static void UpdateStyle(ValleRixEditor<Tdoc, Tmodel> editor, FontStyle value, bool set)
            {
                UpdateFont(editor, PerformFontUpdate, delegate(CyAnnotation ann)
                                                          {
                                                              FontStyle currentStyle = ann.FontStyle;
                                                              // Setting ORs the flag in and clearing masks it out:
                                                              // Bold|Italic with Italic cleared gives Bold.
                                                              if (set)
                                                              {
                                                                  currentStyle |= value;
                                                              }
                                                              else
                                                              {
                                                                  currentStyle &= ~value;
                                                              }

                                                              // When the family lacks the combined style the
                                                              // annotation is left unchanged, with no error.
                                                              if (ann.FontFamily.IsStyleAvailable(currentStyle))
                                                              {
                                                                  CyAnnotationEditingTool.UpdateText(ann, editor.Canvas, ann.FontFamily, ann.EmSize, ann.Color, currentStyle, ann.Alignment);
                                                              }
                                                          });
            }

            /// <summary>
            /// Filter for attribute changes other than alignment: only annotations whose editor
            /// controls font style are changed.
            /// </summary>
            private static bool PerformFontUpdate(CyAnnotation ann)
            {
                return ann.EditorControlsFontStyle;
            }

            /// <summary>
            /// Filter for alignment: only annotations whose editor controls alignment are changed.
            /// </summary>
            private static bool PerformAlignmentUpdate(CyAnnotation ann)
            {
                return ann.EditorControlsFontAlignment;
            }

            private static void UpdateFont(ValleRixEditor<Tdoc, Tmodel> editor, Func<CyAnnotation, bool> performUpdate, Action<CyAnnotation> update)
            {
                // During text editing only the annotation being edited is changed, and both the
                // filter and the undo record are skipped.
                if (editor.InteractionMode == CyInteractionMode.EditingTextShape)
                {
                    update(CyAnnotationEditingTool.Instance.Annotation);
                    return;
                }

                // Changes to the selected annotations happen inside one session scope on the
                // parent undo stack.
                using (ValleRixSessionScope scope = ValleRixSessionScope.Create(editor.Parent.UndoStack, editor.UndoHelper))
                {
                    foreach(CyShape shape in editor.Canvas.SelectedShapes)
                    {
                        CyAnnotation ann = shape as CyAnnotation;
                        // Non-annotation shapes and annotations the filter rejects are skipped.
                        if (ann != null && performUpdate(ann))
                        {
                            CyCarton carton = shape.Tag as CyCarton;
                            ICyUndoObj undoObj = carton.UndoObj;
                            // The carton's modify record is pushed before update changes the
                            // annotation, so the record always comes before the change.
                            editor.Parent.UndoStack.PushModify(undoObj, editor.UndoHelper);
                            update(ann);
                        }
                    }
                }
            }
        }

        private static class CyLineFillUpdater
        {
            /// <summary>
            /// Each method builds a delegate that rewrites the outline or fill through SetupShape
            /// while keeping the other style, and passes it to UpdateShape with a line or fill
            /// filter.
            /// </summary>
            public static void UpdateLineColor(ValleRixEditor<Tdoc, Tmodel> editor, Color color)
            {
                UpdateShape(editor, PerformLineUpdate, delegate(CyShape shape)
                {
                    Pen newOutlineStyle = null;

                    // A shape with no outline gets a new pen at the settings' line weight;
                    // otherwise the existing pen is cloned and recolored, so the old pen object is
                    // not changed.
                    if (shape.StyleNormal.Outline == null)
                    {
                        newOutlineStyle = new Pen(color, editor.GdeSettings.LineWeight);
                    }
                    else
                    {
                        newOutlineStyle = (Pen)shape.StyleNormal.Outline.Clone();
                        newOutlineStyle.Color = color;
                    }
                    editor.SetupShape(shape, newOutlineStyle, shape.StyleNormal.Fill, false);
                });
            }

            public static void UpdateShapeToNoLine(ValleRixEditor<Tdoc, Tmodel> editor)
            {
                UpdateShape(editor, PerformLineUpdate, delegate(CyShape shape)
                                                      {
                                                          // A null outline removes the line while keeping the
                                                          // fill.
                                                          editor.SetupShape(shape, null, shape.StyleNormal.Fill, false);
                                                      });
            }

            public static void UpdateFillColor(ValleRixEditor<Tdoc, Tmodel> editor, Color color)
            {
                UpdateShape(editor, PerformFillUpdate, delegate(CyShape shape)
                                                           {
                                                               // A new solid brush replaces the fill while the
                                                               // outline stays.
                                                               editor.SetupShape(shape, shape.StyleNormal.Outline,
                                                                                 new SolidBrush(color), false);
                                                           });
            }

            public static void UpdateShapeToNoFill(ValleRixEditor<Tdoc, Tmodel> editor)
            {
                UpdateShape(editor, PerformFillUpdate, delegate(CyShape shape)
                                                           {
                                                               // A null fill removes the fill while keeping the
                                                               // outline.
                                                               editor.SetupShape(shape, shape.StyleNormal.Outline, null, false);
                                                           });
            }

            private static bool PerformLineUpdate(IValleRixShape shape)
            {
                // Filter for outline changes: only shapes whose editor controls line style are
                // changed.
                return shape.EditorControlsLineStyle;
            }

            private static bool PerformFillUpdate(IValleRixShape shape)
            {
                // Filter for fill changes: only shapes whose editor controls fill style are
                // changed.
                return shape.EditorControlsFillStyle;
            }

            private static void UpdateShape(ValleRixEditor<Tdoc, Tmodel> editor, Func<IValleRixShape, bool> performUpdate, Action<CyShape> update)
            {
                using (ValleRixSessionScope scope = ValleRixSessionScope.Create(editor.Parent.UndoStack, editor.UndoHelper))
                {
                    // Rendering is held inside the session scope for the whole loop and resumed
                    // before the scope is disposed.
                    editor.Canvas.SuspendRendering();

                    foreach (CyShape shape in editor.Canvas.SelectedShapes)
                    {
                        IValleRixShape gdeShape = shape as IValleRixShape;
                        // Shapes that are not IValleRixShape, or that the filter rejects, are
                        // skipped.
                        if (gdeShape != null && performUpdate(gdeShape))
                        {
                            CyCarton carton = shape.Tag as CyCarton;
                            ICyUndoObj undoObj = carton.UndoObj;
                            // As in CyFontUpdater, the modify record is pushed before the shape is
                            // changed.
                            editor.Parent.UndoStack.PushModify(undoObj, editor.UndoHelper);
                            update(shape);
                        }
                    }
                    editor.Canvas.ResumeRendering();
                }
            }
        }
    }
}
