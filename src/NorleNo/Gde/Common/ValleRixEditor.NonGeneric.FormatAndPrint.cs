using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;

using NorleNo.Framework;

using ActiproSoftware.UIStudio.Bar;


namespace NorleNo.Gde.Common
{
    public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController, ICyZoomTarget
    {
        private void CopyShapesToClipBoard( CyShape[] shapes )
        {
            if ( shapes != null && shapes.Length > 0)
            {
                // The copied area starts as the union of every shape's maximum display bounds;
                // terminal and wire annotations are added below so that labels outside their
                // owner's bounds are not clipped.
                RectangleF metaFileArea = CyShape.UnionMaxDisplayBounds(shapes);

                //the way they are hooking up the clip board functionality is two fold.
                //a cast to the class type in which case the shape that is part of the clipboard has to set the new bounds that includes the annotation
                //OR
                //the class type was not casted in which case we will have to figure out the bounds using the same method that happens for the class casted early.
                foreach (CyShape shape in shapes)
                {
                    // Terminals and wires draw an annotation that may extend past the shape's own
                    // bounds, so its bounds are merged in explicitly.
                    if (shape is CyTermShape)
                    {
                        CyTermShape termShape = shape as CyTermShape;                        
                        metaFileArea = RectangleF.Union(metaFileArea, termShape.Annotation.MaxDisplayBounds);

                    }
                    if (shape is CyWireShape)
                    {
                        CyWireShape wireShape = shape as CyWireShape;                        
                        metaFileArea = RectangleF.Union(metaFileArea, wireShape.Annotation.MaxDisplayBounds);
                    }
                }


                // The screen Graphics supplies the reference device context for the metafile and
                // must stay alive until the clipboard is closed, because the bitmap is placed on
                // the clipboard with its HDC.
                using (Graphics graph = CreateGraphics())
                {
                    //make sure we have high quality metafile
                    CyBasic.MakeHighQuality(graph);

                    //get the device context for this drawing so we can make a high quality metafile to store the shapes
                    IntPtr hdc = graph.GetHdc();
                    // The metafile frame is the expanded copy area in pixels. The HDC is released
                    // right after, because GDI+ calls on this Graphics fail while the HDC is held.
                    Metafile metaFile = new Metafile(
                        hdc,
                        CyGfxMethods.ExpandForRefresh(metaFileArea),
                        MetafileFrameUnit.Pixel);
                    graph.ReleaseHdc();

                    using (Graphics metaFileG = Graphics.FromImage(metaFile))
                    {
                        CyBasic.MakeHighQuality(metaFileG);
                        // The metafile keeps page coordinates (no translation), so shapes are
                        // drawn at their canvas positions inside the frame.
                        metaFileG.FillRectangle(Brushes.Transparent, metaFileArea);

                        // Each shape draws with its own expanded bounds as the clip or refresh
                        // area, so anti-aliased edges on the boundary are kept.
                        for (int i = 0; i < shapes.Length; i++)
                        {
                            shapes[i].DrawTo(metaFileG, CyGfxMethods.ExpandForRefresh(shapes[i].MaxDisplayBounds));
                        }
                    }

                    // This flag is set when the bitmap cannot be created, for example for a zero
                    // or very large width or height, and the error image is then copied instead.
                    bool didUseImageBackup = false;
                    Bitmap copyTo = null;
                    try
                    {
                        // The size is rounded up so that fractional bounds are not cut off. For
                        // example, 100.2 x 50.7 gives a 101 x 51 bitmap.
                        copyTo = new Bitmap((int)Math.Ceiling(metaFileArea.Width), (int)Math.Ceiling(metaFileArea.Height));
                        using (Graphics copyToG = Graphics.FromImage(copyTo))
                        {
                            CyBasic.MakeHighQuality(copyToG);
                            // The bitmap is filled with the canvas colour, unlike the transparent
                            // metafile, so the pasted image matches what is on screen.
                            copyToG.Clear(ShapePreference.CanvasBackColor);
                            // The bitmap origin maps to the top-left of the copy area. For
                            // example, an area at (200, 150) is shifted by (-200, -150), so it
                            // starts at pixel (0, 0).
                            copyToG.TranslateTransform(-1 * metaFileArea.X, -1 * metaFileArea.Y);

                            for (int i = 0; i < shapes.Length; i++)
                            {
                                shapes[i].DrawTo(copyToG, CyGfxMethods.ExpandForRefresh(shapes[i].MaxDisplayBounds));
                            }
                        }

                    }
                    catch (ArgumentException)
                    {
                        didUseImageBackup = true;
                    }


                    MemoryStream shapeData;
                    string fmtDescr;
                    // The serialized shape data is placed first, so a paste inside the editor can
                    // rebuild real shapes. The metafile and bitmap serve other applications.
                    GetShapeDataForClipboard(shapes, out shapeData, out fmtDescr);

                    // A second HDC is taken for the bitmap clipboard formats; it is released only
                    // after the clipboard is closed.
                    IntPtr hdc0 = graph.GetHdc();
                    // The clipboard is owned by this window between Open and Close. Every
                    // SetClipboardData call must fall inside that span.
                    CyClipboard.Open(this.Handle);
                    CyClipboard.SetClipboardData(shapeData, fmtDescr);
                    CyClipboard.SetClipboardData(metaFile);
                    bool success = false;
                    if (!didUseImageBackup)
                    {
                        // The bitmap is offered only when it was built; its failure to reach the
                        // clipboard also triggers the error image below.
                        success = CyClipboard.SetClipboardData(copyTo, hdc0);
                    }

                    // A fixed error image takes the place of the rendered bitmap, so the clipboard
                    // still holds an image format.
                    if (didUseImageBackup || !success)
                    {
                        //placeholder for error message on trying to copy that an image shape exists
                        Bitmap b = ValleRixResource.ClipboardErrorImage;
                        // The resource is redrawn into a new 24bpp bitmap; only this copy is put
                        // on the clipboard and disposed afterwards.
                        Bitmap b2 = new Bitmap(b.Width, b.Height, PixelFormat.Format24bppRgb);
                        using (Graphics g = Graphics.FromImage(b2))
                        {
                            CyBasic.MakeHighQuality(g);
                            Rectangle dest = new Rectangle(0, 0, b.Width, b.Height);
                            g.DrawImage(b, dest);

                            CyClipboard.SetClipboardData(b2, hdc0);
                        }

                        b2.Dispose();
                    }
                    CyClipboard.Close();
                    graph.ReleaseHdc();
                    if (copyTo != null)
                        copyTo.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes the selection inside one undo session, so a single undo restores every removed
        /// shape.
        /// </summary>
        private void DeleteSelectedShapes( bool IsCut )
        {
            CyCanvas c = ActiveSheet.Canvas;

            using (new ValleRixSessionScope(UndoStack))
            {
                ValleRixUndoHelper helper = new ValleRixUndoHelper(this, ActiveSheet);
                // Rendering is suspended while many shapes change, so the canvas repaints once at
                // the end.
                c.SuspendRendering();
                foreach (CyShape shape in c.SelectedShapes)
                {
                    // Shapes that cannot be cut, copied or deleted are skipped. The exception is
                    // an attached annotation that is flagged for special wire deletion.
                    if (!shape.CanCutCopyDelete)
                    {
                        var annotation = shape as CyAttachedAnnotation;
                        if (annotation == null || !annotation.WireAnnotationDeleteSpecial)
                            continue;
                    }


                    // Every selected shape is expected to carry its carton in Tag; the undo object
                    // comes from that carton.
                    CyCarton selectedObject = shape.Tag as CyCarton;
                    ICyUndoObj undoObj = selectedObject.UndoObj;
                    // Some shapes are only cleared rather than removed, so their undo entry is a
                    // modify snapshot rather than a removal.
                    if ( shape.IsDeleteTreatedAsModify)
                    {
                        // The undo snapshot is pushed before the change, so it records the state
                        // before deletion.
                        UndoStack.PushModify(undoObj, helper);
                        shape.DoDeleteAsModify();
                    }
                    else
                    {
                        // The model's modified flag is recorded, so undo can restore it as well.
                        UndoStack.Push(CyUndoAction.RemoveFromHost, undoObj, Model.IsModified, helper);
                        undoObj.RemoveFromHost(Model);
                    }
                }

                c.ResumeRendering();
            }
        }

        /// <summary>
        /// Moves every selected shape by the same offset, in one undo session.
        /// </summary>
        private void MoveSelectedShapes(float deltaX, float deltaY)
        {
            CyCanvas c = ActiveSheet.Canvas;
            CyShape[] shapes = c.SelectedShapes;
            if ( c.SelectedShapesCount > 0 )
            {
                using (new ValleRixSessionScope(UndoStack))
                {
                    ValleRixUndoHelper helper = new ValleRixUndoHelper(this, ActiveSheet);
                    c.SuspendRendering();

                    foreach (CyShape s in shapes)
                    {
                        CyCarton selectedObject = s.Tag as CyCarton;
                        ICyUndoObj undoObj = selectedObject.UndoObj;
                        // The snapshot is taken before MoveBy, so undo returns each shape to its
                        // old position.
                        UndoStack.PushModify(undoObj, helper);
                        s.MoveBy(deltaX, deltaY);
                    }

                    c.ResumeRendering();
                }
            }
        }

        /// <summary>
        /// Called when the editor window goes back to Select mode. Derived classes
        /// should override this if necessary.
        /// </summary>
        protected virtual void OnReadyModeEntered() {}


        /// <summary>
        /// not use the framework cursor because the setting was conflicting with the selection tool
        /// </summary>
        /// <param name="cursor"></param>
        protected void ChangeCursor(Cursor cursor)
        {
            // The cursor is set only when a sheet and canvas exist; otherwise the call does
            // nothing.
            if (ActiveSheet != null && ActiveSheet.Canvas != null)
            {
                ActiveSheet.Canvas.Cursor = cursor;
            }
        }

        /// <summary>
        /// Set cursor, interaction mode, status bar message based on selected
        /// command.
        /// </summary>
        protected virtual void SetCommandIconAndCursor()
        {
            // Each mode checks its toolbar button only when it is not already checked, so raising
            // the command does not toggle it off or re-enter this method.
            BarCommand cmd;

            switch (InteractionMode)
            {
                case CyInteractionMode.CreatingAnnotation:
                    StatusBarMessage = new CyStatusBarMessageSection(Framework, ValleRixResource.CreatingAnnotationStatusMsg);
                    {
                        cmd = Framework.GetCommand(m_annotationToolId);
                        if (!((CyButtonCommand)cmd).Checked)
                        {
                            Framework.RaiseCommand(cmd);
                        }

                        // While the canvas is panning, the pan cursor is left as it is.
                        if (!ActiveSheet.Canvas.IsPanning)
                            ChangeCursor(Cursors.Cross);
                    }
                    break;

                case CyInteractionMode.CreatingArc:
                    StatusBarMessage = new CyStatusBarMessageSection(Framework, ValleRixResource.CreatingArcStatusMsg);
                    {
                        cmd = Framework.GetCommand(m_arcToolId);
                        if (!((CyButtonCommand)cmd).Checked)
                        {
                            Framework.RaiseCommand(cmd);
                        }

                        if (!ActiveSheet.Canvas.IsPanning)
                            ChangeCursor(Cursors.Cross);
                    }
                    break;

                case CyInteractionMode.CreatingRect:
                    StatusBarMessage = new CyStatusBarMessageSection(Framework, ValleRixResource.CreatingRectangleStatusMsg);
                    {
                        cmd = Framework.GetCommand(m_rectangleToolId);
                        if (!((CyButtonCommand)cmd).Checked)
                        {
                            Framework.RaiseCommand(cmd);
                        }

                        if (!ActiveSheet.Canvas.IsPanning)
                            ChangeCursor(Cursors.Cross);
                    }
                    break;

                case CyInteractionMode.InsertPicture:
                    StatusBarMessage = new CyStatusBarMessageSection(Framework, ValleRixResource.CreatingPictureStatusMsg);
                    {
                        cmd = Framework.GetCommand(m_pictureToolId);
                        if (!((CyButtonCommand)cmd).Checked)
                        {
                            Framework.RaiseCommand(cmd);
                        }

                        if (!ActiveSheet.Canvas.IsPanning)
                            ChangeCursor(Cursors.Cross);
                    }
                    break;
                case CyInteractionMode.CreatingLine:
                    StatusBarMessage = new CyStatusBarMessageSection(Framework, ValleRixResource.CreatingLineStatusMsg);
                    {
                        cmd = Framework.GetCommand(m_lineToolId);
                        if (!((CyButtonCommand)cmd).Checked)
                        {
                            Framework.RaiseCommand(cmd);
                        }

                        if (!ActiveSheet.Canvas.IsPanning)
                            ChangeCursor(Cursors.Cross);
                    }
                    break;

                case CyInteractionMode.CreatingEllipse:
                    StatusBarMessage = new CyStatusBarMessageSection(Framework, ValleRixResource.CreatingEllipseStatusMsg);
                    {
                        cmd = Framework.GetCommand(m_ellipseToolId);
                        if (!((CyButtonCommand)cmd).Checked)
                        {
                            Framework.RaiseCommand(cmd);
                        }

                        if (!ActiveSheet.Canvas.IsPanning)
                            ChangeCursor(Cursors.Cross);
                    }
                    break;
                case CyInteractionMode.Move:
                    cmd = Framework.GetCommand(m_selectionToolId);
                    if (!((CyButtonCommand)cmd).Checked)
                    {
                        Framework.RaiseCommand(cmd);
                    }

                    if (!ActiveSheet.Canvas.IsPanning)
                        ChangeCursor(Cursors.SizeAll);
                    break;

                case CyInteractionMode.EditingTextShape:
                    if (!ActiveSheet.Canvas.IsPanning)
                        ChangeCursor(Cursors.Default);
                    break;

                // Ready, Select and PasteMove share the selection tool. A missing command is
                // tolerated here, unlike in the other modes.
                case CyInteractionMode.Ready:
                case CyInteractionMode.Select:
                case CyInteractionMode.PasteMove:
                    cmd = Framework.GetCommand(m_selectionToolId);
                    if (cmd != null)
                    {
                        if (!((CyButtonCommand)cmd).Checked)
                        {
                            Framework.RaiseCommand(cmd);
                        }

                        // A wait cursor in progress is not overridden by the default cursor.
                        if (!UseWaitCursor && ActiveSheet != null && ActiveSheet.Canvas != null && !ActiveSheet.Canvas.IsPanning)
                            ChangeCursor(Cursors.Default);
                    }
                    break;

                // Zoom selection uses the selection tool button with a crosshair cursor.
                case CyInteractionMode.ZoomSelect:
                    {
                        cmd = Framework.GetCommand(m_selectionToolId);
                        if (!((CyButtonCommand)cmd).Checked)
                        {
                            Framework.RaiseCommand(cmd);
                        }

                        if (!ActiveSheet.Canvas.IsPanning)
                            ChangeCursor(Cursors.Cross);
                    }
                    break;
            }
        }


        /// <summary>
        /// Reset the working mode to READY.
        /// </summary>
        /// <param name="cancelCurrentOp"></param>
        protected void ResetInteractionModeToReady(bool cancelCurrentOp)
        {
            // When text was edited and the operation is not being cancelled, the edit is committed
            // instead of discarded.
            if (!cancelCurrentOp && InteractionMode == CyInteractionMode.EditingTextShape)
            {
                if (CyAnnotationEditingTool.Instance != null && CyAnnotationEditingTool.Instance.HasBeenEdited())
                {
                    // Commit the changes: this will reset the interaction mode to "ready".
                    AttemptCommitTextEdit();

                    // IMPORTANT: we need to make the interaction mode to "ready" here otherwise
                    // we will end up with an infinite recursion!
                    InteractionMode = CyInteractionMode.Ready;
                    // The mode is already Ready at this point, so the rest of the method is
                    // skipped.
                    return;
                }
            }

            // Should not clear selected items in DepGraph dependency view.
            if (DepAddMode == CyDepAddMode.None)
            {
                if (InteractionMode == CyInteractionMode.AddingSheetConn
                    || InteractionMode == CyInteractionMode.AddingTerminal
                    || InteractionMode == CyInteractionMode.CreatingAnnotation
                    || InteractionMode == CyInteractionMode.CreatingArc
                    || InteractionMode == CyInteractionMode.CreatingAttachedAnnotation
                    || InteractionMode == CyInteractionMode.CreatingLine
                    || InteractionMode == CyInteractionMode.CreatingRect
                    || InteractionMode == CyInteractionMode.CreatingEllipse
                    || InteractionMode == CyInteractionMode.DrawWire
                    || InteractionMode == CyInteractionMode.InsertPicture)
                {
                    CyCanvas c = ActiveSheet == null ? null : ActiveSheet.Canvas;
                    // Sheet connector and terminal placement keep the current selection.
                    if (c != null &&
                        InteractionMode != CyInteractionMode.AddingSheetConn &&
                        InteractionMode != CyInteractionMode.AddingTerminal)
                    {
                        c.SuspendRendering();
                        c.ClearSelectedItems();
                        c.ResumeRendering();
                    }
                    return;
                }
            }

            InteractionMode = CyInteractionMode.Ready;
        }

        /// <summary>
        /// Called when command to change the color of active shapes is activated.
        /// </summary>
        private void FormatShapeClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The dialog receives the apply method so it can apply changes itself, for example for
            // a preview or an Apply button, as well as returning them on OK.
            CyShapeFormattingDialog dlg = new CyShapeFormattingDialog(ApplyFormatChangesToSelectedShapes);

            foreach (CyShape shape in ActiveSheet.Canvas.SelectedShapes)
            {
                // Every selected shape must implement IValleRixShape, or this cast throws.
                IValleRixShape gdeShape = (IValleRixShape)shape;
                IValleRixTextShape textShape = gdeShape as IValleRixTextShape;
                // Pens and brushes are cloned so that edits in the dialog do not change the live
                // shape styles.
                dlg.AddFormat(
                    gdeShape.EditorControlsLineStyle,
                    gdeShape.Shape.StyleNormal.Outline == null ? null : (Pen)gdeShape.Shape.StyleNormal.Outline.Clone(),
                    gdeShape.EditorControlsFillStyle,
                    gdeShape.Shape.StyleNormal.Fill == null ? null : (Brush)gdeShape.Shape.StyleNormal.Fill.Clone(),
                    textShape != null && textShape.EditorControlsFontStyle,
                    textShape == null ? null : textShape.FontSettings,
                    textShape == null ? null : (SolidBrush)textShape.Shape.StyleNormal.Fill,
                    AdditionalFormatDesc(gdeShape.Shape));
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Perform change right away since we have captured the customed desc.
                ApplyFormatChangesToSelectedShapes(dlg.ShapeFormatInfo, dlg.AdditionalDescriptors);
            }
        }

        /// <summary>
        /// Function to apply format changes returned from Format Dialog
        /// </summary>
        /// <param name="info"></param>
        private void ApplyFormatChangesToSelectedShapes(
            CyShapeFormattingDialog.CyShapeFormatInfo info,
            PropertyDescriptorCollection descriptors)
        {
            ChangeShapeFormatAndUpdateUndoStack(ActiveSheet.Canvas.SelectedShapes,
                                                info, descriptors);
        }

        /// <summary>
        /// Get additional descriptors defined in child classes to be displayed in Format Dialog. Essentially
        /// a chain of responsibility pattern; default is to just return whatever the bare shape returns.
        /// </summary>
        /// <param name="shape">Shape to access additional props from.</param>
        /// <returns>A collection of additional descriptors from (grand-)child. Should not return null.</returns>
        protected virtual IEnumerable<CyPropDescriptor> AdditionalFormatDesc(CyShape shape)
        {
            IValleRixFormatShape gdeFormatShape = shape as IValleRixFormatShape;

            // This never returns null; shapes without format descriptors yield an empty
            // collection.
            return gdeFormatShape == null ?
                new CyVector<CyPropDescriptor>() : gdeFormatShape.FormatDescriptors;
        }

        /// <summary>
        /// Determine whether additional desc changed in child classes. Essentially
        /// a chain of responsibility pattern; default is to just return whatever the bare shape returns.
        /// </summary>
        /// <param name="descriptors">A collection of descs to be used.</param>
        /// <returns>True if any selected shape reports a change of its additional descriptors.</returns>
        protected virtual bool AdditionalFormatDescChanged(PropertyDescriptorCollection descriptors)
        {
            // This returns true as soon as any one selected shape reports a change.
            foreach (CyShape shape in ActiveSheet.Canvas.SelectedShapes)
            {
                IValleRixFormatShape gdeFormatShape = shape as IValleRixFormatShape;
                if (gdeFormatShape != null)
                {
                    if (gdeFormatShape.FormatDescriptorsChanged(descriptors))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Apply format desc changes for a single shape. Essentially
        /// a chain of responsibility pattern; default is to just return whatever the bare shape returns.
        /// </summary>
        /// <param name="shape">Shape to access additional props from.</param>
        /// <param name="descriptors">A collection of descs to be used.</param>
        protected virtual void ApplyAdditionalFormatDescChanges(CyShape shape, PropertyDescriptorCollection descriptors)
        {
            IValleRixFormatShape gdeFormatShape = shape as IValleRixFormatShape;
            if (gdeFormatShape != null)
                gdeFormatShape.ApplyFormatDescriptorsChanges(descriptors);
        }

        /// <summary>
        /// Change the text format for the currently selected shapes (if any)  and update the 
        /// UndoStack to represent the change.
        /// </summary>
        /// <param name="shapes">The shapes to change the text format of</param>
        /// <param name="info">The format information providing line, fill and font settings</param>
        /// <param name="descriptors">The additional descriptors from the format dialog</param>
        private void ChangeShapeFormatAndUpdateUndoStack(IEnumerable<CyShape> shapes, CyShapeFormattingDialog.CyShapeFormatInfo info, PropertyDescriptorCollection descriptors)
        {
            CyCanvas canvas = ActiveSheet.Canvas;

            using (new ValleRixSessionScope(UndoStack))
            {
                ValleRixUndoHelper helper = new ValleRixUndoHelper(this, ActiveSheet);
                canvas.SuspendRendering();

                foreach (CyShape shape in shapes)
                {
                    CyStyle style = null;
                    if (info.UseLineInfo || info.UseFillInfo)
                    {
                        // Each of outline and fill keeps the shape's current value unless the
                        // dialog supplies a new one.
                        Pen newPen = shape.StyleNormal.Outline;

                        if (info.UseLineInfo)
                        {
                            // The new pen is built from the shape's current outline, so settings
                            // the dialog leaves unset carry over.
                            newPen = info.LinePenInfo == null ? null : info.LinePenInfo.CreatePen(shape.StyleNormal.Outline);
                            // ShowLine false removes the outline. When ShowLine is null, a shape
                            // that had no outline stays without one.
                            if (info.ShowLine != null && !((bool)info.ShowLine))
                            {
                                newPen = null;
                            }
                            else if (info.ShowLine == null && shape.StyleNormal.Outline == null)
                            {
                                newPen = null;
                            }
                        }

                        Brush newBrush = shape.StyleNormal.Fill;

                        if (info.UseFillInfo)
                        {
                            newBrush = info.FillBrush;
                        }

                        // The show and hide rule for fill applies whether or not fill info was
                        // used, as long as line or fill info is in use.
                        if (info.ShowFill != null && !((bool)info.ShowFill))
                        {
                            newBrush = null;
                        }
                        else if (info.ShowFill == null && shape.StyleNormal.Fill == null)
                        {
                            newBrush = null;
                        }

                        // A style is built only when line or fill info is in use; otherwise style
                        // stays null and the outline and fill are left untouched.
                        style = new CyStyle(newPen, newBrush);
                    }

                    Font font = null;
                    Brush fontBrush = null;
                    if (info.UseFontInfo)
                    {
                        if (info.CurrentFont != null)
                        {
                            font = info.CurrentFont;
                        }

                        if (info.FontBrush != null)
                        {
                            fontBrush = info.FontBrush;
                        }
                    }

                    // Apply style change if necessary
                    bool changed = false;
                    if (style != null)
                        changed |= !style.Equals(shape.StyleNormal);

                    if (font != null && shape is IValleRixTextShape)
                        changed |= !object.Equals(font, ((IValleRixTextShape)shape).FontSettings);

                    if (fontBrush != null)
                        changed |= !CyBrush.CyBrushEqualityComparer.AreEquivalent(fontBrush, shape.StyleNormal.Fill);

                    // Additional descriptors are checked across the whole selection, so one
                    // changed shape marks every shape as changed.
                    changed |= this.AdditionalFormatDescChanged(descriptors);
                    if (changed)
                    {
                        CyCarton selectedObject = shape.Tag as CyCarton;
                        ICyUndoObj undoObj = selectedObject.UndoObj;
                        // The snapshot comes before any setter, so undo restores the formatting as
                        // it was before.
                        UndoStack.PushModify(undoObj, helper);

                        if (style != null)
                            SetupShape(shape, style.Outline, style.Fill, false);

                        if (font != null && shape is IValleRixTextShape)
                        {
                            ((IValleRixTextShape)shape).FontSettings = font;
                        }

                        if (fontBrush != null)
                        {
                            // The font brush goes through the text path of SetupShape (the last
                            // argument is true), separately from the outline and fill style.
                            SetupShape(shape, null, fontBrush, true);
                        }

                        this.ApplyAdditionalFormatDescChanges(shape, descriptors);
                        UpdateToolbarFontControls();
                    }

                }
                canvas.ResumeRendering();
            }
        }

        /// <summary>
        /// Prints the sheet with the given index onto the page.
        /// </summary>
        /// <param name="numPrintedPages">The index of the currently printed page</param>
        /// <param name="e">Event args from the PrintPage event</param>
        /// <returns>True if more pages follow</returns>
        private bool PrintDocument(int numPrintedPages, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // The page index doubles as the sheet index, so page N prints sheet N in SheetMgr
            // order.
            CySheet sheet = Model.SheetMgr[numPrintedPages];
            RectangleF pageRect = m_printHelper.GetPrintableArea(e);
            // The scale fits the sheet's edit bounds into the printable area.
            float scale = m_printHelper.GetScaleFactor(sheet.PageShape.EditBounds.Size, pageRect.Size);

            // Scale graphics object
            e.Graphics.ScaleTransform(scale, scale);

            // Translate graphics to origin
            PointF origin = m_printHelper.GetTranslation(sheet.PageShape.Location, pageRect.X, pageRect.Y, scale);
            // Scaling comes first, so this translation is in sheet units and is then scaled along
            // with the drawing.
            e.Graphics.TranslateTransform(origin.X, origin.Y);

            // Create clipping region
            Rectangle pageBounds = Rectangle.Ceiling(sheet.PageShape.EditBounds);
            // The clip is set in sheet coordinates, after the transform, so shapes past the page
            // edge are not printed.
            e.Graphics.Clip = new Region(pageBounds);

            // Draw to the shapes
            var cartonShapes = this.GetCartonShapesGivenSheet(sheet);
            // Shapes are drawn in the sorted carton order, which sets which shape is drawn over
            // another.
            foreach (CyShape shape in cartonShapes)
            {
                if (shape.Visible)
                {
                    shape.DrawTo(e.Graphics, pageBounds);
                }
            }

            //In case numPrintedPages >= Model.SheetMgr.SheetCount, the printing is actual terminated here.
            return numPrintedPages < (Model.SheetMgr.SheetCount - 1);
        }

        private IEnumerable<CyShape> GetCartonShapesGivenSheet(CySheet sheet)
        {
            // The enumeration is lazy: the cartons are filtered to this sheet while printing
            // iterates them.
            foreach (CyCarton carton in Model.GetAllSortedCartons(true))
            {
                var cartonShape = carton.GdeShape.Shape;
                if (carton.Sheet == sheet)
                    yield return cartonShape;
            }
        }

        private void InitPrintDocFromModel(CySsModel model)
        {
            // This runs only once, on the first model that has a sheet template; later calls keep
            // that orientation.
            if (m_printDocInitialized == false && model != null && model.SheetMgr.Template != null)
            {
                m_printDocInitialized = true;

                CySheetTemplate t = model.SheetMgr.Template;
                // Only a strictly wider sheet prints landscape; a square sheet prints portrait.
                m_printHelper.Landscape = t.SheetSize.Width > t.SheetSize.Height;
            }
        }
        
        /// <summary>
        /// Invoked when File->Print... is clicked; initiates print
        /// </summary>
        /// <param name="sender">Standard WinForm param</param>
        /// <param name="e">Standard WinForm param</param>
        private void PrintFileClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The print job is named by the canonical name, or by the short name when there is
            // none.
            string doc = String.IsNullOrEmpty(CanonicalName) ? ShortName : CanonicalName;
            m_printHelper.Print(doc);
        }

        /// <summary>
        /// Invoked when File->Print Preview is clicked; initiates print preview
        /// </summary>
        /// <param name="sender">Standard WinForm param</param>
        /// <param name="e">Standard WinForm param</param>
        private void PrintPreviewClicked(object sender, CyCommandClickedEventArgs e)
        {
            string doc = String.IsNullOrEmpty(CanonicalName) ? ShortName : CanonicalName;
            m_printHelper.PrintPreview(doc, CyDocumentationPlugin.GetAppPlugin().Topics.PrintPreview);
        }

        /// <summary>
        /// Invoked when File->Page setup is clicked; launches the WinForm page setup dialog.
        /// </summary>
        /// <param name="sender">Standard WinForm param</param>
        /// <param name="e">Standard WinForm param</param>
        private void PrintPageSetupClicked(object sender, CyCommandClickedEventArgs e)
        {
            string doc = String.IsNullOrEmpty(CanonicalName) ? ShortName : CanonicalName;
            m_printHelper.PageSetup(doc);
        }
    }
}
