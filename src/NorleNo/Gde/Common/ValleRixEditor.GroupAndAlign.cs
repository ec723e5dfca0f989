/*
 * Command handlers that group, ungroup, align and select shapes on the editor canvas. Each editing
 * handler opens a session scope over the parent undo stack, suspends canvas rendering, and pushes
 * an undo entry for each delete, add or modify it makes before resuming rendering. Grouping
 * replaces the selected shapes with one composite built from their clones in z-order. Ungrouping
 * removes a composite and inserts clones of its children. Alignment keeps the first selected shape
 * fixed and moves each other selected shape along one axis to match it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    public partial class ValleRixEditor<Tdoc, Tmodel> : ValleRixSheetEditor<Tdoc, Tmodel>, ICyPasteHelperController, ICyZoomTarget
        where Tdoc : ValleRixDocument<Tmodel>
		where Tmodel : CySsModel
	{
        #region Events

        /// <summary>
        /// Replaces the current selection with a single composite shape, recording a delete for
        /// each original and an add for the composite.
        /// </summary>
        private void GroupShapesToolClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            // The scope is created before the using block and disposed at its end, so every undo
            // push below happens while it is live.
            ValleRixSessionScope   scope = ValleRixSessionScope.Create(
                Parent.UndoStack,
                UndoHelper);
            using (scope)
            {
                List<CyShape>               selectedShapes;
                SortedList<int, CyShape>    deleteShapes;
                CyShape[]                   shapes;
                int                         i;

                // Snapshot of the selection; both loops below iterate this list rather than
                // reading Canvas.SelectedShapes again while shapes are being removed.
                selectedShapes = new List<CyShape>(Canvas.SelectedShapes);

                // Keyed by Zorder, so clones are kept in ascending z-order; SortedList.Add throws
                // ArgumentException if two selected shapes share the same Zorder.
                deleteShapes = new SortedList<int, CyShape>();
                foreach (CyShape shape in selectedShapes)
                {
                    // Clones are taken here, before the originals are removed from the model
                    // further down.
                    deleteShapes.Add(
                        shape.Zorder,
                        (CyShape)shape.Clone());
                }
                // Copies the clones in key order, e.g. selected z-orders 7, 2, 5 give the array
                // order 2, 5, 7, so the composite keeps the original stacking.
                shapes = new CyShape[deleteShapes.Count];
                for (i = 0; i < shapes.Length; i++)
                {
                    shapes[i] = deleteShapes.Values[i];
                }

                Canvas.SuspendRendering();

                foreach (CyShape shape in selectedShapes)
                {
                    CyCarton        carton;
                    ICyUndoObj      undoObj;

                    // Assumes every selected shape carries a CyCarton in its Tag; the carton's
                    // UndoObj is used both for the undo entry and for removal.
                    carton = shape.Tag as CyCarton;
                    undoObj = carton.UndoObj;
                    // The delete is pushed before RemoveFromHost, with Model.IsModified read while
                    // the shape is still in the model.
                    Parent.UndoStack.Push(
                        CyUndoAction.Delete,
                        undoObj,
                        Model.IsModified,
                        UndoHelper);
                    undoObj.RemoveFromHost(Model);
                }

                {
                    ValleRixCompositeShape     shape;
                    CyCrate                 crate;

                    shape = new ValleRixCompositeShape(shapes);
                    // The composite is set up before insertion so the model receives it fully
                    // configured.
                    ValleRixSheetEditor.SetupShapeOther(shape);
                    // InsertShape returns the crate that the Add entry records, pushed after the
                    // insertion.
                    crate = Model.InsertShape(shape);
                    Parent.UndoStack.Push(
                        CyUndoAction.Add,
                        crate,
                        Model.IsModified,
                        UndoHelper);
                }

                Canvas.ResumeRendering();
            }
        }

        /// <summary>
        /// Splits the composite in the selection back into separate shapes, recording its removal
        /// and an add for each child.
        /// </summary>
        private void UngroupShapesToolClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            ValleRixSessionScope   scope = ValleRixSessionScope.Create(
                Parent.UndoStack,
                UndoHelper);
            using (scope)
            {
                ValleRixCompositeShape     shape;
                CyCarton                carton;
                ICyUndoObj              undoObj;
                List<CyShape>           shapes;

                // Only the first selected shape is considered, and it is expected to be a
                // ValleRixCompositeShape.
                shape = Canvas.SelectedShapes[0] as ValleRixCompositeShape;

                Canvas.SuspendRendering();

                carton = shape.Tag as CyCarton;
                undoObj = carton.UndoObj;
                // A composite that treats delete as modify records a modify entry and runs
                // DoDeleteAsModify; any other composite gets a normal delete entry and is removed
                // from the model.
                if (shape.IsDeleteTreatedAsModify)
                {
                    Parent.UndoStack.PushModify(
                        undoObj,
                        UndoHelper);
                    shape.DoDeleteAsModify();
                }
                else
                {
                    Parent.UndoStack.Push(
                        CyUndoAction.Delete,
                        undoObj,
                        Model.IsModified,
                        UndoHelper);
                    undoObj.RemoveFromHost(Model);
                }

                // Children are cloned and the clones are inserted, so the inserted shapes are
                // copies of the composite's members.
                shapes = new List<CyShape>();
                foreach (CyShape shapeTemp in shape.Shapes)
                {
                    shapes.Add((CyShape)shapeTemp.Clone());
                }

                // The cast to IValleRixShape requires every cloned child to implement it; its
                // Shape is what gets inserted.
                foreach (IValleRixShape shapeTemp in shapes)
                {
                    CyCrate     crate;

                    crate = Model.InsertShape(shapeTemp.Shape);
                    Parent.UndoStack.Push(
                        CyUndoAction.Add,
                        crate,
                        Model.IsModified,
                        UndoHelper);
                }

                Canvas.ResumeRendering();
            }
        }

        private void AlignMenuClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
        }

        private void AlignShapesLeftClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            // Only the horizontal part of TopLeft is used, because AlignAlongXAxis moves shapes
            // along X alone.
            AlignAlongXAxis(ContentAlignment.TopLeft);
        }

        private void AlignShapesCenterClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            AlignAlongXAxis(ContentAlignment.TopCenter);
        }

        private void AlignShapesRightClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            AlignAlongXAxis(ContentAlignment.TopRight);
        }

        /// <summary>
        /// Moves every selected shape except the first so its AlignBounds lines up horizontally
        /// with the first shape's AlignBounds.
        /// </summary>
        private void AlignAlongXAxis(ContentAlignment alignment)
        {
            ValleRixSessionScope                scope = ValleRixSessionScope.Create(
                Parent.UndoStack,
                UndoHelper);
            using (scope)
            {
                CyShape[]       shapes;
                CyShape         anchorShape;
                RectangleF      bounds;

                // Requires at least one selected shape, as shapes[0] is read directly; with
                // exactly one, nothing moves.
                shapes          = Canvas.SelectedShapes;
                anchorShape     = shapes[0];
                bounds          = anchorShape.AlignBounds;
                Canvas.SuspendRendering();
                foreach (CyShape shape in shapes)
                {
                    if (shape != anchorShape)
                    {
                        CyCarton    carton;
                        ICyUndoObj  undoObj;

                        carton = shape.Tag as CyCarton;
                        undoObj = carton.UndoObj;
                        // The modify entry is pushed before MoveBy changes the shape.
                        Parent.UndoStack.PushModify(
                            undoObj,
                            UndoHelper);

                        RectangleF  boundsNew;

                        // Only the X of the aligned rectangle is used; e.g. if it comes back at X
                        // = 130 and the shape sits at X = 30, the shape moves by 100 horizontally
                        // and 0 vertically.
                        boundsNew = CyBasic.AlignRectOnRect(
                            shape.AlignBounds,
                            bounds,
                            alignment);

                        shape.MoveBy(
                            boundsNew.X - shape.AlignBounds.X,
                            0f);
                    }
                }
                Canvas.ResumeRendering();
            }
        }

        private void AlignShapesTopClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            // Only the vertical part of the alignment matters; AlignAlongYAxis ignores the Left
            // component.
            AlignAlongYAxis(ContentAlignment.TopLeft);
        }

        private void AlignShapesMiddleClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            AlignAlongYAxis(ContentAlignment.MiddleLeft);
        }

        private void AlignShapesBottomClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            AlignAlongYAxis(ContentAlignment.BottomLeft);
        }

        /// <summary>
        /// Same scheme as AlignAlongXAxis, but the move uses only the Y difference and the X offset
        /// is 0.
        /// </summary>
        private void AlignAlongYAxis(ContentAlignment alignment)
        {
            ValleRixSessionScope                scope = ValleRixSessionScope.Create(
                Parent.UndoStack,
                UndoHelper);
            using (scope)
            {
                CyShape[]       shapes;
                CyShape         anchorShape;
                RectangleF      bounds;

                shapes          = Canvas.SelectedShapes;
                anchorShape     = shapes[0];
                bounds          = anchorShape.AlignBounds;
                Canvas.SuspendRendering();
                foreach (CyShape shape in shapes)
                {
                    if (shape != anchorShape)
                    {
                        CyCarton    carton;
                        ICyUndoObj  undoObj;

                        carton = shape.Tag as CyCarton;
                        undoObj = carton.UndoObj;
                        Parent.UndoStack.PushModify(
                            undoObj,
                            UndoHelper);

                        RectangleF  boundsNew;

                        boundsNew = CyBasic.AlignRectOnRect(
                            shape.AlignBounds,
                            bounds,
                            alignment);

                        // E.g. aligned Y = 40 with the shape's current Y = 10 gives MoveBy(0, 30).
                        shape.MoveBy(
                            0f,
                            boundsNew.Y - shape.AlignBounds.Y);
                    }
                }
                Canvas.ResumeRendering();
            }
        }

        private void SelectMenuClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
        }

        /// <summary>
        /// Selects the shape stored in the clicked command link's Tag, passing CySelectionType.All.
        /// </summary>
        private void SelectShapeClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            CyShape         shape;

            shape = e.CommandLink.Tag as CyShape;
            Canvas.SetSelectedItems(CySelectionType.All, shape);
        }

        private void CancelOperationClicked(
            object sender,
            CyCommandClickedEventArgs e
            )
        {
            // The add mode is set back to Normal before the interaction mode is reset, so the
            // reset runs with Normal already in place.
            m_depAddMode = CyAddElementsMode.Normal;
            ResetInteractionModeToReady(true);
        }

        #endregion
	}
}
