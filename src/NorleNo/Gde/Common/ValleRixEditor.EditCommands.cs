/*
 * Runs the editor's edit commands: property editing, clipboard cut, copy and paste, delete,
 * text-edit undo and redo, z-order changes, rotation, flipping, select-all, picture insertion and
 * building a polygon from connected shapes. Most commands that change shapes open a
 * ValleRixSessionScope on the parent document's undo stack, push each affected shape's undo object
 * (reached through the CyCarton in its Tag) before changing it, and suspend canvas rendering
 * around the change. Paste reads an archive from the clipboard and hands the items to
 * BeginPasteOperation, which adds preview shapes, records them in the pending-paste lists and
 * moves them so their centroid sits under the mouse. While a text shape is being edited, cut,
 * copy, paste and delete go to the annotation editing tool instead of the canvas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// This is a base class that brings in ValleRixSheetEditor's functionality plus GDE
    /// specific functionality.
    /// </summary>
    public partial class ValleRixEditor<Tdoc, Tmodel> : ValleRixSheetEditor<Tdoc, Tmodel>,  ICyPasteHelperController, ICyZoomTarget
        where Tdoc : ValleRixDocument<Tmodel>
        where Tmodel : CySsModel
    {
        /// <summary>
        /// Picks what to edit from the selection count: no selection edits the design's document
        /// properties, one shape edits that shape's exported bag, and several shapes are combined
        /// in a CyMetaPropBag so one grid edits them together. Nothing is applied unless the dialog
        /// returns OK.
        /// </summary>
        private void PropertiesClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Set only by the one-shape and many-shape branches when an edited value differs; it
            // gates both the undo push and the Import.
            bool changed = false;

            if (Canvas.SelectedShapesCount == 0)
            {
                // with no selection we are dealing with settings for the whole design
                Tmodel model = Model;
                // The dialog edits this exported bag; the design is updated only when OK is
                // pressed and the bag is passed to UpdateDocPropsAndUndoStack, which records the
                // change on the document's undo stack.
                CyPropBag pb = model.DocProps.Export();

                CyPropertyGridDialog dialog = new CyPropertyGridDialog(pb,
                    "understanding_norleno/framework/Properties_window.htm");
                DialogResult result = dialog.ShowDialog();
                // Disposed right after ShowDialog because the result is already captured, and a
                // form shown modally is not disposed when it closes.
                dialog.Dispose();
                if (result == DialogResult.OK)
                {
                    Tdoc parent = Parent;
                    parent.UpdateDocPropsAndUndoStack(pb);
                }
            }
            else if (Canvas.SelectedShapesCount == 1)
            {
                // Precondition: the selected shape implements ICyPropEdit, since its exported bag
                // is what the dialog edits and what Import later takes back.
                CyPropBag pb = (Canvas.SelectedShapes[0] as ICyPropEdit).Export();
                CyPropertyGridDialog dialog = new CyPropertyGridDialog(pb,
                    "understanding_norleno/framework/Properties_window.htm");
                DialogResult result = dialog.ShowDialog();
                dialog.Dispose();
                if (result == DialogResult.OK)
                {
                    // see if any of the properties that are not marked as ReadOnly
                    // have been set.
                    foreach (CyPropDescriptor pd in pb)
                    {
                        // Read-only descriptors are skipped, so a value the grid only displays
                        // does not count as a change; one changed writable value is enough, hence
                        // the break.
                        if (pd.IsReadOnly == false && pd.IsValueChanged())
                        {
                            changed = true;
                            break;
                        }
                    }

                    if (changed)
                    {
                        // get the undoable version into the undo stack
                        Tdoc parent = Parent;
                        // The modify entry is pushed inside the session and ahead of Import, the
                        // same order every command here keeps: record the shape's undo object
                        // first, then change the shape.
                        using (ValleRixSessionScope session = ValleRixSessionScope.Create(
                            parent.UndoStack, UndoHelper))
                        {
                            CyCarton carton =
                                Canvas.SelectedShapes[0].Tag as CyCarton;
                            ICyUndoObj undo = carton.UndoObj;
                            Tdoc parent2 = Parent;
                            parent2.UndoStack.PushModify(undo, UndoHelper);
                        }

                        (Canvas.SelectedShapes[0] as ICyPropEdit).Import(pb);
                    }                    
                }
            }
            else
            {
                // Each shape's editor is mapped to its own exported bag so its changes can be
                // checked and imported separately after the dialog, while metapb is the single
                // combined view the grid shows.
                CyDictionary<ICyPropEdit, CyPropBag> properties = new CyDictionary<ICyPropEdit, CyPropBag>();
                CyMetaPropBag metapb = new CyMetaPropBag();
                foreach (CyShape shape in Canvas.SelectedShapes)
                {
                    ICyPropEdit i = shape as ICyPropEdit;
                    CyPropBag pb = i.Export();
                    properties.Add(i, pb);
                    
                    // add to the metapropbag collection
                    metapb.Add(pb);
                }

                CyPropertyGridDialog dialog = new CyPropertyGridDialog(metapb,
                    "understanding_norleno/framework/Properties_window.htm");
                DialogResult result = dialog.ShowDialog();
                dialog.Dispose();
                if (result == DialogResult.OK)
                {
                    // any changed?
                    foreach (CyPropBag pb in properties.Values)
                    {
                        // Unlike the single-shape branch, whole bags are asked through
                        // HaveAnyValuesChanged and read-only descriptors are not filtered here.
                        if (pb.HaveAnyValuesChanged())
                        {
                            changed = true;
                            break;
                        }
                    }

                    if (changed)
                    {
                        // get the undoable version into the undo stack
                        Tdoc parent = Parent;
                        using (ValleRixSessionScope session = ValleRixSessionScope.Create(
                            parent.UndoStack, UndoHelper))
                        {
                            // Every selected shape gets a modify entry, even one whose bag did not
                            // change, while only changed bags are imported below.
                            foreach (CyShape shape in Canvas.SelectedShapes)
                            {
                                CyCarton carton =
                                    shape.Tag as CyCarton;
                                ICyUndoObj undo = carton.UndoObj;
                                Tdoc parent2 = Parent;
                                parent2.UndoStack.PushModify(undo, UndoHelper);
                            }
                        }

                        // apply the properties
                        foreach (ICyPropEdit i in properties.Keys)
                        {
                            // Example: with shapes A and B selected, where only A's bag reports
                            // changes, both get undo entries but only A's Import runs.
                            if (properties[i].HaveAnyValuesChanged())
                            {
                                i.Import(properties[i]);
                            }
                        }
                    }
                }                

            }
        }

        /// <summary>
        /// In text-editing mode the paste goes to the annotation tool; otherwise the shape paste is
        /// bracketed by Starting and Finished log calls for PasteItem.
        /// </summary>
        private void PasteClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (this.InteractionMode == CyInteractionMode.EditingTextShape)
                CyAnnotationEditingTool.Instance.PasteEditText();
            else
            {
				CyLogMgr lm = CyApp.GetCurrentApp().LogMgr;

				lm.Starting(CyLogAction.PasteItem);
				
                // find a compatible clipboard format
                MemoryStream ms = null;
                // Formats are tried in the order SupportedClipboardFormats lists them and the
                // first one present wins, so earlier formats take precedence when the clipboard
                // holds several.
                foreach (string format in SupportedClipboardFormats)
                {
                    if (CyClipboard.ContainsData(format))
                    {
                        ms = CyClipboard.GetClipboardData(format,
                            Canvas.Handle);
                        break;
                    }
                }

                // Rewound so the archiver reads the clipboard data from its first byte.
                ms.Seek(0, SeekOrigin.Begin);
                CyArchiver archiver = new CyArchiver(ms);
                archiver.BeginSession();

                List<ICyPastable> items = new List<ICyPastable>();

                // The archive holds two points, then an int count, then that many objects, and
                // must be read in exactly that order between BeginSession and EndSession; the
                // points are not passed on, since placement comes from the mouse in
                // BeginPasteOperation.
                CyPointF emptyPt = (CyPointF)archiver.Deserialize();
                CyPointF emptyPt2 = (CyPointF)archiver.Deserialize();

                //Deserialize the list of objects
                int count = (int)archiver.Deserialize();
                for (int i = 0; i < count; i++)
                {
                    // Objects that are not ICyPastable are still read, keeping the stream in step,
                    // and then dropped; a count of 3 with one such object yields two items.
                    object o = archiver.Deserialize();
                    ICyPastable pastable = o as ICyPastable;
                    if (pastable != null)
                        items.Add(pastable);
                }
                archiver.EndSession();

                this.BeginPasteOperation(items);

                lm.Finished(CyLogAction.PasteItem);
            }
        }

        /// <summary>
        /// Pastes with no completion callback; passing null also clears any callback stored by an
        /// earlier paste.
        /// </summary>
        public override void BeginPasteOperation(IEnumerable<ICyPastable> pasteItems)
        {
            BeginPasteOperation(pasteItems, null);
        }

        /// <summary>
        /// Starts an interactive paste: switches to PasteMove, clears the selection, adds each
        /// item's temporary shape to the canvas, records items and shapes in the pending lists,
        /// then offsets all previews so their centroid lands under the mouse. The callback is only
        /// stored here, not invoked.
        /// </summary>
        public void BeginPasteOperation(IEnumerable<ICyPastable> pasteItems, Action<bool> callback)
        {
            m_pasteCallback = callback;

            // stop the mouse
            this.InteractionMode = CyInteractionMode.PasteMove;

            // Rendering stays suspended while previews are added and moved, so the canvas draws
            // them once at ResumeRendering.
            Canvas.SuspendRendering();
            Canvas.ClearSelectedItems();

            foreach (ICyPastable item in pasteItems)
            {
                CyShape shape = item.GetTemporaryShape(Model);
                // Only the preview is drawn: the copy's own place is the copied part's, where a
                // second drawing doubled that part's name.
                shape.EditStart(false);
                Canvas.Add(2, new CyShape[] { shape });

                // The two lists grow in step, so the same index in each refers to the same paste
                // item and its preview shape.
                this.m_pendingPaste.Add(item);
                this.m_pendingPasteShapes.Add(shape);
            }
            // The centroid is taken over everything in m_pendingPasteShapes after the new shapes
            // are appended.
            m_pasteCentroid = CyGfxMethods.GetCentroid(m_pendingPasteShapes);

            // Control.MousePosition is in screen coordinates; PointToClient and ClientToWorld
            // bring it into canvas world coordinates so it can be compared with the centroid.
            PointF mousePos = Canvas.ClientToWorld(Canvas.PointToClient(Control.MousePosition));
            // Example: centroid (100, 50) and mouse at world (130, 80) give a delta of (30, 30),
            // which AdjustForGrid may change before it is passed to EditMoveTo for every preview.
            PointF delta = new PointF(mousePos.X - m_pasteCentroid.X, 
                mousePos.Y - m_pasteCentroid.Y);

            PointF adjustedDelta = AdjustForGrid(delta);

            foreach (CyShape shape in m_pendingPasteShapes)
            {
                shape.EditMoveTo(adjustedDelta.X, adjustedDelta.Y);
            }

			Canvas.ResumeRendering();
        }

        /// <summary>
        /// Cut copies before deleting, so the shapes are still there when copied; the interaction
        /// mode is reset even when nothing was selected.
        /// </summary>
        private void CutClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (this.InteractionMode == CyInteractionMode.EditingTextShape)
                CyAnnotationEditingTool.Instance.CutEditText();
            else
            {
                if (Canvas.SelectedShapesCount > 0)
                {
                    CopySelectedShapes();
                    DeleteSelectedShapes();
                }
                ResetInteractionModeToReady(true);
            }
        }

        private void CopyClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (this.InteractionMode == CyInteractionMode.EditingTextShape)
                CyAnnotationEditingTool.Instance.CopyEditText();
            else
            {
                if (Canvas.SelectedShapesCount > 0)
                {
                    CopySelectedShapes();
                }
                ResetInteractionModeToReady(true);
            }
        }

        /// <summary>
        /// Delete resets the interaction mode before deleting, whereas cut and copy reset it
        /// afterwards.
        /// </summary>
        private void DeleteClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (this.InteractionMode == CyInteractionMode.EditingTextShape)
                CyAnnotationEditingTool.Instance.DeleteEditText();
            else
            {
                ResetInteractionModeToReady(true);

                if (Canvas.SelectedShapesCount > 0)
                {
                    DeleteSelectedShapes();
                }
            }
        }


        /// <summary>
        /// These handlers reach only the annotation editing tool's text undo and redo.
        /// </summary>
        private void UndoClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyAnnotationEditingTool.Instance.UndoTextEdit();
        }

        private void RedoClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyAnnotationEditingTool.Instance.RedoTextEdit();
        }

        /// <summary>
        /// Any resize of the display control recomputes the zoom.
        /// </summary>
        private void DisplayControl_Resize(Object sender, EventArgs e)
        {
            UpdateZoom();
        }

        /// <summary>
        /// Each selected shape's modify entry is pushed within one session before the z-order
        /// changes, so the reorder is recorded on the undo stack as one group.
        /// </summary>
        private void BringToFrontClicked(object sender, CyCommandClickedEventArgs e)
        {
            Tdoc parent = Parent;
            using (ValleRixSessionScope session = ValleRixSessionScope.Create(
                parent.UndoStack, UndoHelper))
            {
                Canvas.SuspendRendering();

                foreach (CyShape shape in Canvas.SelectedShapes)
                {
                    CyCarton c = shape.Tag as CyCarton;
                    ICyUndoObj undo = c.UndoObj;
                    Tdoc parent2 = Parent;
                    parent2.UndoStack.PushModify(undo, UndoHelper);
                }
                Canvas.BringItemsToFront(Canvas.SelectedShapes);

                Canvas.ResumeRendering();
            }
        }

        private void SendToBackClicked(object sender, CyCommandClickedEventArgs e)
        {
            Tdoc parent = Parent;
            using (ValleRixSessionScope session = ValleRixSessionScope.Create(
                parent.UndoStack, UndoHelper))
            {
                Canvas.SuspendRendering();

                foreach (CyShape shape in Canvas.SelectedShapes)
                {
                    CyCarton c = shape.Tag as CyCarton;
                    ICyUndoObj undo = c.UndoObj;
                    Tdoc parent2 = Parent;
                    parent2.UndoStack.PushModify(undo, UndoHelper);
                }
                Canvas.SendItemsToBack(Canvas.SelectedShapes);

                Canvas.ResumeRendering();
            }
        }

        private void RotateLeftClicked(object sender, CyCommandClickedEventArgs e)
        {
            Rotate(-90);
        }

        private void RotateRightClicked(object sender, CyCommandClickedEventArgs e)
        {
            Rotate(90);
        }

        /// <summary>
        /// Rotates the selection as a group by the given degrees, called with -90 or 90. The pivot
        /// is the centre of the selection's union edit bounds after defuzzing and snapping with
        /// 12f; every shape's undo entry is pushed before it is rotated about that same pivot, then
        /// AdjustCenterPoint moves the group so its snapped centre returns to the pivot and the
        /// edit handles are rebuilt.
        /// </summary>
        private void Rotate(int degrees)
        {
            Tdoc parent = Parent;
            using (ValleRixSessionScope session = ValleRixSessionScope.Create(
                parent.UndoStack, UndoHelper))
            {
                // snap the points to the current grid
                RectangleF bounds = CyShape.UnionEditBounds(Canvas.SelectedShapes);
                // Defuzzing and snapping happen before the centre is taken, so the pivot comes
                // from the snapped rectangle rather than the raw bounds.
                RectangleF deFuzzed = CyGfxMethods.DeFuzzRectangle(bounds);
                RectangleF snapped = CyGfxMethods.SnapToGrid(deFuzzed, 12f);
                CyRectangleF snappedC = new CyRectangleF(snapped);

                PointF pt = snappedC.Center;

                Canvas.SuspendRendering();

                // All shapes turn about the same point pt, so their positions relative to each
                // other are kept.
                foreach (CyShape shape in Canvas.SelectedShapes)
                {
                    CyCarton carton =
                        shape.Tag as CyCarton;
                    ICyUndoObj undo = carton.UndoObj;
                    Tdoc parent2 = Parent;
                    parent2.UndoStack.PushModify(undo, UndoHelper);

                    // snaps to 90 so it is safe to do this,
                    // otherwise would have to check for 90.0
                    shape.RotateAt(degrees, pt);
                }


                // adjust so center snaps to grid
                AdjustCenterPoint(pt, Canvas, CySnapMode.CenterPoint);

                // update the handles to match the new location
                AddEditHandles(Canvas, Canvas.SelectedShapes);

                Canvas.ResumeRendering();
            }
        }

        /// <summary>
        /// Takes the snapped centre of the current selection bounds (GetSnappedCenterPoint with 6
        /// and the given mode) and moves every selected shape by its difference from desiredCenter.
        /// Example: desired (60, 60) and snapped centre (54, 66) give a move of (6, -6). No undo is
        /// pushed here; the callers have already pushed entries for these shapes.
        /// </summary>
        private void AdjustCenterPoint(PointF desiredCenter, CyCanvas canvas, CySnapMode mode)
        {
            // adjust so center snaps to grid
            RectangleF bounds = CyShape.UnionEditBounds(canvas.SelectedShapes);

            PointF newCenter =
                CyGfxMethods.GetSnappedCenterPoint(bounds,
                    6, mode);

            float deltaX = desiredCenter.X - newCenter.X;
            float deltaY = desiredCenter.Y - newCenter.Y;

            // Shapes move only when at least one delta differs from zero under FloatEquals, so a
            // difference FloatEquals treats as zero moves nothing.
            if (!(CyBasic.FloatEquals(deltaX, 0) && CyBasic.FloatEquals(deltaY, 0)))
            {
                foreach (CyShape s in canvas.SelectedShapes)
                {
                    s.MoveBy(deltaX, deltaY);
                }
            }
        }

        private void FlipVerticalClicked(object sender, CyCommandClickedEventArgs e)
        {
            Flip(FlipType.VERTICAL);
        }

        private void FlipHorizontalClicked(object sender, CyCommandClickedEventArgs e)
        {
            Flip(FlipType.HORIZONTAL);
        }

        /// <summary>
        /// Flips the selection about a shared point, following the same steps as Rotate but
        /// snapping the bounds with 6f, taking the centre with CyGfxMethods.Center and realigning
        /// with CySnapMode.EdgesPoint.
        /// </summary>
        void Flip(FlipType type)
        {
            Tdoc parent = Parent;
            using (ValleRixSessionScope session = ValleRixSessionScope.Create(
                parent.UndoStack, UndoHelper))
            {
                // snap the points to the current grid
                RectangleF bounds =
                    CyShape.UnionEditBounds(Canvas.SelectedShapes);
                RectangleF deFuzzed =
                    CyGfxMethods.DeFuzzRectangle(bounds);
                RectangleF snapped =
                    CyGfxMethods.SnapToGrid(deFuzzed, 6f);

                PointF pt = CyGfxMethods.Center(snapped);

                Canvas.SuspendRendering();

                foreach (CyShape s in Canvas.SelectedShapes)
                {
                    // Each shape is checked with AssertValid before its undo entry is pushed and
                    // it is flipped.
                    s.AssertValid();

                    CyCarton carton =
                        s.Tag as CyCarton;
                    ICyUndoObj undo = carton.UndoObj;
                    Tdoc parent2 = Parent;
                    parent2.UndoStack.PushModify(undo, UndoHelper);

                    switch (type)
                    {
                        case FlipType.HORIZONTAL:
                            s.FlipHorizontalAt(pt);
                            break;
                        case FlipType.VERTICAL:
                            s.FlipVerticalAt(pt);
                            break;
                        // An unknown FlipType fails a trace assertion, but that shape's undo entry
                        // has already been pushed.
                        default:
                            Trace.Fail("unknown flip type");
                            break;
                    }
                }

                AdjustCenterPoint(pt, Canvas, CySnapMode.EdgesPoint);

                // update the handles
                AddEditHandles(Canvas, Canvas.SelectedShapes);

                Canvas.ResumeRendering();
            }
        }

        /// <summary>
        /// Selects every visible shape, replacing the current selection.
        /// </summary>
        private void SelectAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            List<CyShape> itemsToSelect = new List<CyShape>();
            foreach (CyShape shape in Canvas.Shapes)
            {
                //Should not select hidden shapes (e.g. DSAnnotateShape of Peripherals).
                if (shape.Visible == true)
                    itemsToSelect.Add(shape);
            }

            // The selected-shapes-changed event is suspended while the selection is replaced and
            // resumed straight after.
            Canvas.SuspendSelectedShapesChangedEvent();
            Canvas.SetSelectedItems(CySelectionType.Replace, itemsToSelect);
            Canvas.ResumeSelectedShapesChangedEvent();
        }

        /// <summary>
        /// Asks for an image file and inserts it as a ValleRixBitmapShape at pictureInsertLoc.
        /// Inside one session the image is loaded, the shape is set up, inserted into the model and
        /// an Insert entry is pushed; the shape and its crate stay in m_selectedpic and m_crate. A
        /// failure before insertion leaves no undo entry and is reported through
        /// CannotInsertPicture.
        /// </summary>
        private void AddPicture(PointF pictureInsertLoc)
        {
            // Find out which picture to insert into the GR.
            // get the user to select a picture file.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = ValleRixResource.InsertPicture;

            // Filter entries alternate description and pattern separated by '|', with patterns
            // inside an entry separated by ';'; the first entry gathers every listed extension.
            StringBuilder supportedExtensions = new StringBuilder();
            supportedExtensions.Append("Image Files|*.bmp;*.dib;*.gif;*.exif;*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.tif;*.tiff|");
            supportedExtensions.Append("Bitmap Files (*.bmp;*.dib)|*.bmp;*.dib|");
            supportedExtensions.Append("GIF (*.gif)|*.gif|");
            supportedExtensions.Append("JPEG (*.jpg;*.jpeg;*.jpe;*.jfif)|*.jpg;*.jpeg;*.jpe;*.jfif|");
            supportedExtensions.Append("PNG (*.png)|*.png|");
            supportedExtensions.Append("TIFF (*.tif;*.tiff)|*.tif;*.tiff");

            openFileDialog.Filter = supportedExtensions.ToString();

            // RestoreDirectory makes the dialog restore the current directory when it closes.
            openFileDialog.RestoreDirectory = true;

            // user selected a picture
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                Tdoc parent = Parent;
                using (ValleRixSessionScope gap =
                    ValleRixSessionScope.Create(parent.UndoStack, UndoHelper))
                {
                    Canvas.ClearSelectedItems();
                    try
                    {
                        // Image.FromFile throws OutOfMemoryException when the file is not an image
                        // format GDI+ can read, which the first catch reports as an unsupported
                        // format.
                        Image image = Image.FromFile(openFileDialog.FileName);

                        m_selectedpic =
                            new ValleRixBitmapShape(image, pictureInsertLoc);

                        this.SetupShape(m_selectedpic, null, null, false);

                        m_crate = Model.InsertShape(m_selectedpic);

                        Tdoc parent2 = Parent;
                        // Model.IsModified is read as the entry is pushed, so the entry carries
                        // the modified flag as it stands at that point.
                        parent2.UndoStack.Push(CyUndoAction.Insert, m_crate, Model.IsModified, UndoHelper);
                    }
                    catch (OutOfMemoryException)
                    {
                        //This exception is thrown when the bitmap picture is not able to be inserted.
                        gde.CannotInsertPicture(CyApp.GetCurrentApp().MessageManager, "unsupported image format");
                    }
                    catch (Exception err)
                    {
                        gde.CannotInsertPicture(CyApp.GetCurrentApp().MessageManager, err.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the selected shapes with one polygon built from them. The AllConnected check
        /// runs before any session opens, so a refusal leaves the undo stack untouched. The polygon
        /// is built while the source shapes are still present, each source shape is then removed or
        /// marked, and the polygon is inserted with its own Insert entry, all in one session.
        /// </summary>
        private void CreatePolygonToolClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (!ValleRixPolygonShape.AllConnected(Canvas.SelectedShapes))
            {
                gde.CannotCreateClosedShape(
                    CyApp.CurrentMsgMgr);
                return;
            }

            Tdoc parent = Parent;
            using (ValleRixSessionScope gap =
                ValleRixSessionScope.Create(parent.UndoStack, UndoHelper))
            {
                Canvas.SuspendRendering();

                ValleRixPolygonShape vallerixPolygonShape =
                    new ValleRixPolygonShape();

                vallerixPolygonShape.CreatePolygonFrom(Canvas.SelectedShapes);
                
                SetupFilledShape(vallerixPolygonShape);

                // push the old shapes onto the undo stack
                foreach (CyShape c in Canvas.SelectedShapes)
                {
                    CyCarton cySsCarton =
                        c.Tag as CyCarton;

                    ICyUndoObj undo = cySsCarton.UndoObj;

                    // Shapes whose delete is treated as a modify stay in the model: they get a
                    // modify entry and DoDeleteAsModify; the rest get a Delete entry recorded
                    // before RemoveFromHost takes them out of the model.
                    if (c.IsDeleteTreatedAsModify)
                    {
                        Tdoc parent2 = Parent;
                        parent2.UndoStack.PushModify(undo, UndoHelper);
                        c.DoDeleteAsModify();
                    }
                    else
                    {
                        Tdoc parent3 = Parent;
                        parent3.UndoStack.Push(
                            CyUndoAction.Delete, undo, Model.IsModified, UndoHelper);
                        undo.RemoveFromHost(Model);
                    }
                }

                // The polygon is inserted only after the source shapes are handled, so its Insert
                // entry follows their entries on the undo stack.
                CyCrate crate =
                    Model.InsertShape(vallerixPolygonShape);

                Tdoc parent4 = Parent;
                parent4.UndoStack.Push(CyUndoAction.Insert, crate, Model.IsModified,
                    UndoHelper);

                Canvas.ResumeRendering();
            }
        }
    }
}
