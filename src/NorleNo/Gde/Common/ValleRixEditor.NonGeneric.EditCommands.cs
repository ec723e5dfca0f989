/*
 * Runs the editor's menu and toolbar commands: property editing, font and alignment, arrow-key
 * nudging, clipboard, undo and redo, stacking order, and rotate and flip. The toolbar commands
 * fetched through Framework.GetCommand hold the current font state, and the GetEditor* helpers
 * read it back whenever text is updated. Changes to shapes run inside a ValleRixSessionScope on
 * UndoStack, and each affected carton's UndoObj is pushed with PushModify before the shape is
 * altered. When nothing is selected, font and alignment choices are stored in GdeSettings as
 * defaults. While a text shape is being edited, most commands go to CyAnnotationEditingTool
 * instead of the canvas.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Drawing.Drawing2D;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.DeviceDb;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Common.BaseApp;
using NorleNo.Gde.Common.Properties;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;


namespace NorleNo.Gde.Common
{
    // This class contains only menu event handling functions

    public partial class ValleRixEditor : IDrateZaupporter, ICyPasteHelperController
    {
        /// <summary>
        /// Opens a property grid for whatever is selected: the document properties when nothing is
        /// selected, one shape's bag for a single selection, and a merged CyMetaPropBag for
        /// several. Each branch adds help only when both the app and the documentation plugin
        /// exist. An undo record is pushed only if a writable value actually changed, so clicking
        /// OK without edits leaves the undo stack untouched.
        /// </summary>
        void PropertiesClicked(object sender, CyCommandClickedEventArgs e)
        {
            CySheet sheet = this.ActiveSheet;
            CyCanvas canvas = sheet.Canvas;

            if (canvas.SelectedShapesCount == 0)
            {
                CyPropBag props = Model.DocProps.Export();
                CyPropertyGridDialog propDiag = new CyPropertyGridDialog(props);
                CyApp app = CyApp.GetCurrentApp();
                CyDocumentationPlugin plugin = CyDocumentationPlugin.GetAppPlugin();
                if (null != app && null != plugin)
                {
                    propDiag.HelpProvider = app.CreateHelpProvider(propDiag, plugin.Topics.Properties);
                }

                DialogResult result = propDiag.ShowDialog();
                // The dialog is disposed right after it closes, but the result and the exported
                // bag stay usable because they are held in separate objects.
                propDiag.Dispose();
                if (DialogResult.OK == result)
                {
                    bool changed = false;
                    foreach (CyPropDescriptor p in props)
                    {
                        // Read-only descriptors are ignored, so only a change the user could make
                        // counts as a change.
                        if (!p.IsReadOnly && p.ValueChanged())
                        {
                            changed = true;
                            break;
                        }
                    }

                    if (changed) // only record when there is a change.
                    {
                        // The modify record is pushed inside the session before Import applies the
                        // new values, so the undo entry is in place ahead of the change.
                        using (ValleRixSessionScope undoSession = new ValleRixSessionScope(UndoStack))
                        {
                            UndoStack.PushModify(Model.DocProps, new ValleRixUndoHelper(this, null));
                        }
                        Model.DocProps.Import(props);
                    }
                }
            }
            else if (canvas.SelectedShapesCount == 1)
            {
                // Exactly one shape is selected here; its exported bag is edited in the grid and
                // imported back into the same shape.
                CyPropBag props = (canvas.SelectedShapes[0] as ICyPropEdit).Export();
                CyPropertyGridDialog propDiag = new CyPropertyGridDialog(props);
                CyApp app = CyApp.GetCurrentApp();
                CyDocumentationPlugin plugin = CyDocumentationPlugin.GetAppPlugin();
                if (null != app && null != plugin)
                {
                    propDiag.HelpProvider = app.CreateHelpProvider(propDiag, plugin.Topics.Properties);
                }
                {
                    DialogResult result = propDiag.ShowDialog();
                    propDiag.Dispose();
                    if (DialogResult.OK == result)
                    {
                        bool changed = false;
                        foreach (CyPropDescriptor p in props)
                        {
                            if (!p.IsReadOnly && p.ValueChanged())
                            {
                                changed = true;
                                break;
                            }
                        }

                        if (changed) // only record when there is a change.
                        {
                            using (ValleRixSessionScope undoSession = new ValleRixSessionScope(UndoStack))
                            {
                                CyCarton carton = (canvas.SelectedShapes[0].Tag as CyCarton);
                                ICyUndoObj undoObj = carton.UndoObj;
                                UndoStack.PushModify(undoObj, new ValleRixUndoHelper(this, sheet));
                            }
                            (canvas.SelectedShapes[0] as ICyPropEdit).Import(props);
                        }
                    }
                }
            }
            else
            {
                // Each selected shape keeps its own bag so that changes can be imported shape by
                // shape, while metaProps combines those bags into one grid view.
                CyDictionary<ICyPropEdit, CyPropBag> propGroups = new CyDictionary<ICyPropEdit, CyPropBag>();

                CyMetaPropBag metaProps = new CyMetaPropBag();
                foreach (CyShape s in canvas.SelectedShapes)
                {
                    ICyPropEdit pi = s as ICyPropEdit;
                    CyPropBag props = pi.Export();
                    propGroups.Add(pi, props);
                    metaProps.Add(props);
                }
                
                CyPropertyGridDialog propDiag = new CyPropertyGridDialog(metaProps);
                CyApp app = CyApp.GetCurrentApp();
                CyDocumentationPlugin plugin = CyDocumentationPlugin.GetAppPlugin();
                if (null != app && null != plugin)
                {
                    propDiag.HelpProvider = app.CreateHelpProvider(propDiag, plugin.Topics.Properties);
                }
                {
                    DialogResult result = propDiag.ShowDialog();
                    propDiag.Dispose();
                    if (DialogResult.OK == result)
                    {
                        bool changed = false;
                        // Checks whole bags rather than single descriptors, because the grid edits
                        // all the grouped bags through metaProps.
                        foreach (CyPropBag bag in propGroups.Values)
                        {
                            if (bag.HaveAnyValuesChanged())
                            {
                                changed = true;
                                break;
                            }
                        }

                        if (changed) // only record when there is a change.
                        {
                            using (ValleRixSessionScope undoSession = new ValleRixSessionScope(UndoStack))
                            {                               
                                // Every selected shape gets an undo record, even the ones whose
                                // bag did not change; only changed bags are imported below.
                                foreach (CyShape shape in canvas.SelectedShapes)
                                {
                                    CyCarton carton = (shape.Tag as CyCarton);
                                    ICyUndoObj undoObj = carton.UndoObj;
                                    UndoStack.PushModify(undoObj, new ValleRixUndoHelper(this, sheet));
                                }
                            }
                            foreach (ICyPropEdit pi in propGroups.Keys)
                            {
                                if (propGroups[pi].HaveAnyValuesChanged())
                                {
                                    pi.Import(propGroups[pi]);
                                }
                            }
                        }
                    }
                }
            }
        }

        void FontColorClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The dialog opens on the stored default colour, not on the colour of a selected
            // shape.
            m_fontColorDialog.Color = Color.FromArgb(GdeSettings.FontColorArgb);

            if (m_fontColorDialog.ShowDialog() == DialogResult.OK)
            {
                // The chosen colour is written to the toolbar button first, because
                // GetEditorFontColor reads it from there when FontClicked applies it.
                CyColorSplitButtonCommand fontColorCommand = (CyColorSplitButtonCommand)Framework.GetCommand(ValleRixPlugin.FontColorCommandId);
                fontColorCommand.SelectedColor = m_fontColorDialog.Color;

                CyCanvas canvas = this.ActiveSheet.Canvas;
                // With a selection, the colour goes to the shapes and the stored defaults stay as
                // they were; with no selection, it becomes the new default, along with the
                // dialog's custom colours.
                if (canvas.SelectedShapes.Length > 0)
                {
                    FontClicked(sender, e);
                }
                else
                {
                    GdeSettings.CustomFontColors = m_fontColorDialog.CustomColors;
                    GdeSettings.FontColorArgb = m_fontColorDialog.Color.ToArgb();
                }
            }
        }
        void FontStyleCmdClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyCanvas canvas = this.ActiveSheet.Canvas;

            if (canvas.SelectedShapes.Length > 0)
            {
                FontClicked(sender, e);
            }
            else
            {
                //Note, pressed state on button is set by built-in auto-toggling cyCheckbox Behavior.
                CyButtonCommand boldCommand = (CyButtonCommand)Framework.GetCommand(ValleRixPlugin.FontBoldId);
                CyButtonCommand italicCommand = (CyButtonCommand)Framework.GetCommand(ValleRixPlugin.FontItalicId);
                CyButtonCommand underlineCommand = (CyButtonCommand)Framework.GetCommand(ValleRixPlugin.FontUnderlineId);

                // Each toggle sets or clears its own bit of the default style and keeps any other
                // bits. For example, Bold|Italic with bold unchecked becomes Italic.
                FontStyle style = GdeSettings.Font.Style;

                if (boldCommand.Checked) style |= FontStyle.Bold;
                else style &= ~FontStyle.Bold;

                if (italicCommand.Checked) style |= FontStyle.Italic;
                else style &= ~FontStyle.Italic;

                if (underlineCommand.Checked) style |= FontStyle.Underline;
                else style &= ~FontStyle.Underline;

                GdeSettings.Font = new Font(GdeSettings.Font.FontFamily, GdeSettings.Font.Size, style);
            }
        }
        void FontNameSizeClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyComboBoxCommand fontSizeCommand = (CyComboBoxCommand)Framework.GetCommand(ValleRixPlugin.FontSizeId);

            // Update Font Size
            Single size;
            // The size must parse and lie between 1 and 300 inclusive; text such as 0.5 or 301 is
            // rejected. On failure a message is shown, the combo text is reset to the current
            // default size, and nothing else changes.
            if (!CyBasic.TryParseResonableFloat(fontSizeCommand.ControlValue, out size) || size < 1 || size > 300)
            {
                CyApp app = CyApp.GetCurrentApp();
                
                gde.InvalidFontSize(app.MessageManager, 1, 300);
                fontSizeCommand.ControlValue = GdeSettings.Font.Size.ToString();
                return;
            }
            CyCanvas canvas = this.ActiveSheet.Canvas;
            if (canvas.SelectedShapes.Length > 0)
            {
                FontClicked(sender, e);
            }
            else
            {
                CyComboBoxCommand fontCommand = (CyComboBoxCommand)Framework.GetCommand(ValleRixPlugin.FontId);
                // The family is taken from the selected combo item. When the current style is not
                // available for it, the first style the family supports is used, and the font is
                // set only if that style is available.
                FontFamily family = new FontFamily(fontCommand.Items[fontCommand.SelectedIndex].ToString());
                FontStyle style = GdeSettings.Font.Style;
                if (!family.IsStyleAvailable(style))
                {
                    style = CyBasic.GetFirstAvailableStyle(family);
                }

                if (family.IsStyleAvailable(style))
                {
                    // The family and style are applied first with the old size, then the validated
                    // size is applied to the resulting font.
                    GdeSettings.Font = new Font(family, GdeSettings.Font.Size, style);
                    GdeSettings.Font = new Font(GdeSettings.Font.FontFamily, size, GdeSettings.Font.Style);
                }
            }
        }
        void FontClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Live text editing is updated only when the editing tool controls the font style;
            // otherwise every selected annotation is restyled as a whole.
            if (InteractionMode == CyInteractionMode.EditingTextShape
                && CyAnnotationEditingTool.Instance.EditorControlsFontStyle)
            {
                CyAnnotationEditingTool.Instance.UpdateEdit(ActiveSheet.Canvas, GetEditorFontFamily(), GetEditorFontSize(), GetEditorFontColor(), GetEditorFontStyle(), GetEditorFontAlignment());
            }
            else
            {
                UpdateSelectedShapes();
            }
        }
        /// <summary>
        /// Re-applies all five toolbar font attributes to each selected CyAnnotation under one undo
        /// session, so a single undo reverts the whole batch. Selected shapes that are not
        /// annotations are skipped and get no undo record.
        /// </summary>
        void UpdateSelectedShapes()
        {
            CyCanvas canvas = this.ActiveSheet.Canvas;

            {
                using (ValleRixSessionScope undoSession = new ValleRixSessionScope(UndoStack))
                {
                    ValleRixUndoHelper undoHelper = new ValleRixUndoHelper(this, ActiveSheet);

                    foreach (CyShape shape in canvas.SelectedShapes)
                    {
                        CyAnnotation annotation = shape as CyAnnotation;
                        if (null != annotation)
                        {
                            CyCarton carton = (shape.Tag as CyCarton);
                            ICyUndoObj undoObj = carton.UndoObj;
                            UndoStack.PushModify(undoObj, undoHelper);
                            CyAnnotationEditingTool.UpdateText(this, annotation, canvas, GetEditorFontFamily(), GetEditorFontSize(), GetEditorFontColor(), GetEditorFontStyle(), GetEditorFontAlignment());
                        }
                    }
                }
            }
        }
        void AlignmentClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyCanvas canvas = this.ActiveSheet.Canvas;

            // Unlike FontClicked, this sends the alignment to the text editor without checking
            // EditorControlsFontStyle.
            if (InteractionMode == CyInteractionMode.EditingTextShape)
            {
                CyAnnotationEditingTool.Instance.UpdateEdit(canvas, GetEditorFontFamily(), GetEditorFontSize(), GetEditorFontColor(), GetEditorFontStyle(), GetEditorFontAlignment());
            }
            else if (canvas.SelectedShapesCount == 0)
            {
                // With nothing selected, the alignment becomes the stored default.
                GdeSettings.FontAlignment = GetEditorFontAlignment();
            }
            else
            {
                UpdateSelectedShapes();
            }
        }
        FontFamily GetEditorFontFamily()
        {
            FontFamily family;
            CyComboBoxCommand fontCommand = (CyComboBoxCommand)Framework.GetCommand(ValleRixPlugin.FontId);
            // Uses the combo's ControlValue text, so a typed family name is also accepted here.
            family = new FontFamily(fontCommand.ControlValue.ToString());
            return family;
        }
        float GetEditorFontSize()
        {
            float size;
            CyComboBoxCommand fontSizeCommand = (CyComboBoxCommand)Framework.GetCommand(ValleRixPlugin.FontSizeId);
            // The return value of the parse is not checked; size keeps whatever the parse wrote to
            // it.
            CyBasic.TryParseResonableFloat(fontSizeCommand.ControlValue, out size);
            return size;
        }
        Color GetEditorFontColor()
        {
            Color color;
            CyColorSplitButtonCommand fontColorCommand = (CyColorSplitButtonCommand)Framework.GetCommand(ValleRixPlugin.FontColorCommandId);
            color = fontColorCommand.SelectedColor;
            return color;
        }
        FontStyle GetEditorFontStyle()
        {
            FontStyle style;
            CyButtonCommand boldCommand = (CyButtonCommand)Framework.GetCommand(ValleRixPlugin.FontBoldId);
            CyButtonCommand italicCommand = (CyButtonCommand)Framework.GetCommand(ValleRixPlugin.FontItalicId);
            CyButtonCommand underlineCommand = (CyButtonCommand)Framework.GetCommand(ValleRixPlugin.FontUnderlineId);
            // Starts from Regular and ORs in one bit for each checked toggle. For example, bold
            // and underline checked give Bold|Underline. An unchecked toggle ORs in a value
            // already contained in style, so it adds nothing.
            style = FontStyle.Regular;
            style |= boldCommand.Checked ? FontStyle.Bold : FontStyle.Regular;
            style |= italicCommand.Checked ? FontStyle.Italic : style;
            style |= underlineCommand.Checked ? FontStyle.Underline : style;
            return style;
        }
        StringAlignment GetEditorFontAlignment()
        {
            StringAlignment alignment;
            CyButtonCommand left = (CyButtonCommand)Framework.GetCommand(ValleRixPlugin.FontLeftId);
            CyButtonCommand center = (CyButtonCommand)Framework.GetCommand(ValleRixPlugin.FontCenterId);
            CyButtonCommand right = (CyButtonCommand)Framework.GetCommand(ValleRixPlugin.FontRightId);
            // Center wins over right when both are checked, and neither checked gives Near (left).
            // The left button's own state is never consulted.
            alignment = StringAlignment.Near;
            if (center.Checked)
                alignment = StringAlignment.Center;
            else if (right.Checked)
                alignment = StringAlignment.Far;
            else
                alignment = StringAlignment.Near;
            return alignment;
        }
        void MoveUpClicked(object sender, CyCommandClickedEventArgs e)
        {
            // In gridded mode a nudge moves by one UserBaseUnit; otherwise it moves by 1 world
            // unit. Negative y moves up.
            float dy = InGriddedMode ? -1.0F * CySsModel.UserBaseUnit : -1.0F;
            MoveSelectedShapes(0.0F, dy);
        }
        void MoveDownClicked(object sender, CyCommandClickedEventArgs e)
        {
            float dy = InGriddedMode ? 1.0F * CySsModel.UserBaseUnit : 1.0F;
            MoveSelectedShapes(0.0F, dy);
        }
        void MoveLeftClicked(object sender, CyCommandClickedEventArgs e)
        {
            float dx = InGriddedMode ? -1.0F * CySsModel.UserBaseUnit : -1.0F;
            MoveSelectedShapes(dx, 0.0F);
        }
        void MoveRightClicked(object sender, CyCommandClickedEventArgs e)
        {
            float dx = InGriddedMode ? 1.0F * CySsModel.UserBaseUnit : 1.0F;
            MoveSelectedShapes(dx, 0.0F);
        }
        void CycleClipboardClicked(object sender, CyCommandClickedEventArgs e)
        {
        }

        /// <summary>
        /// Returns a new outer array with the inner arrays in reverse order; the inner arrays are
        /// shared, not copied. GetUpperBound(0) is the last index, so with three entries total is 2
        /// and reversed[0] = a[2], reversed[2] = a[0]. An empty input gives total -1 and an empty
        /// result.
        /// </summary>
        private CyShape[][] ReverseJaggedArrays(CyShape[][] arrayToReverse)
        {
            int total = arrayToReverse.GetUpperBound(0);

            CyShape[][] reversedArray = new CyShape[total + 1][];

            for (int x = 0; x <= total; x++)
            {
                reversedArray[x] = arrayToReverse[total - x];
            }

            return reversedArray;
        }

        void PasteClicked(object sender, CyCommandClickedEventArgs e)
        {
            // While a text shape is being edited, paste goes into the text editor and no shapes
            // are created.
            if (InteractionMode == CyInteractionMode.EditingTextShape)
            {
                CyAnnotationEditingTool.Instance.PasteEditText();
                return;
            }

            // Above is unique to this command...

            CyLogMgr logMgr = CyApp.GetCurrentApp().LogMgr;
            logMgr.Starting(CyLogAction.eLA_Paste);

            InteractionMode = CyInteractionMode.PasteMove;
            CyCanvas idc = this.ActiveSheet.Canvas;

            MemoryStream mem = null;
            // The first format in SupportedClipboardFormats that the clipboard holds is used, so
            // the order of that list decides which format wins.
            foreach (String format in SupportedClipboardFormats)
            {
                if (CyClipboard.ContainsData(format))
                {
                    mem = CyClipboard.GetClipboardData(format, this.Handle);
                    break;
                }
            }

            // When no supported format is present, the log action is closed and the mode returns
            // to ready, so PasteMove is not left active.
            if (null == mem)
            {
                logMgr.Finished(CyLogAction.eLA_Paste);
                ResetInteractionModeToReady(true);
                return;
            }
            mem.Seek(0, SeekOrigin.Begin);
            CyArchiver archiver = new CyArchiver(mem);

            // The copy data is stored in an s3 compliant archive..

            archiver.BeginSession();

            // Rendering stays suspended until every temporary shape has been added and positioned,
            // and is resumed after the log entry is finished.
            idc.SuspendRendering();

            idc.ClearSelectedItems();

            // The archive holds, in order, a top-left point, a bottom-right point, an object
            // count, and that many objects. Both points must be read even though they are not used
            // here, so that the count is read from the right position.
            CyPointF topLeft = (CyPointF)archiver.Deserialize();
            CyPointF bottomRight = (CyPointF)archiver.Deserialize();


            int pobjs = (int)archiver.Deserialize();
            for (int i = 0; i < pobjs; ++i)
            {
                Object o = archiver.Deserialize();
                ICyPastable pastable = o as ICyPastable;

                // Get Temp shape.
                CyShape temp = pastable.GetTemporaryShape(Model);

                temp.EditStart(true);
                idc.Add(2, temp);
                
                this.m_pendingPaste.Add(pastable);
                this.m_pendingPasteShapes.Add(temp);
            }

            archiver.EndSession();

            // The centroid of all temporary shapes is taken, so the group moves as one unit
            // relative to the mouse.
            this.m_pasteCentroid = CyGfxMethods.GetCentroid(this.m_pendingPasteShapes);

            // Get the mouse coordinates.
            PointF mousePosition = idc.ClientToWorld(idc.PointToClient(MousePosition));

            // Find pasteCentroid adjusted to end up at the mouse position.
            PointF adjustedPasteCenter = new PointF(mousePosition.X - m_pasteCentroid.X, mousePosition.Y - m_pasteCentroid.Y);

            // Move pasteCentroid back to the previously calculated system/gridded clipboard center. (The motivation behind this logic is that the paste destination
            // of the temporary shapes will be closer to where they will be placed on a paste event.
            PointF snappedAdjustedPasteCentroid = AdjustForGrid(adjustedPasteCenter);

            // Create the calculated instances of the temporary moveable shapes...
            foreach (CyShape temp in this.m_pendingPasteShapes)
            {
                // Every temporary shape gets the same snapped value, so their positions relative
                // to each other are kept.
                temp.EditMoveTo(snappedAdjustedPasteCentroid.X, snappedAdjustedPasteCentroid.Y);
            }

            logMgr.Finished(CyLogAction.eLA_Paste);

            idc.ResumeRendering();
        }

        // Copy the selection and delete.        
        void CutClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.EditingTextShape)
            {
                CyAnnotationEditingTool.Instance.CutEditText();
                return;
            }

            // Shapes are copied before they are deleted; the true argument sets Cut's delete apart
            // from the plain delete in DeleteClicked.
            if (this.ActiveSheet.Canvas.SelectedShapesCount > 0)
            {
                CopySelectedShapes();
                DeleteSelectedShapes(true);
            }

            // cancel out out any odd behavior when ready for cmd expected by the delete motion
            ResetInteractionModeToReady(true); 
        }

        // Store the selection data into a clipboard compatible stream
        // For pattern info see: http://msdn.microsoft.com/en-us/library/ms649012(VS.85).aspx
        void CopyClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.EditingTextShape)
            {
                CyAnnotationEditingTool.Instance.CopyEditText();
                return;
            }
            //If there's a selection on this sheet, use it
            m_copySource = this.ActiveSheet;
            if (this.ActiveSheet.Canvas.SelectedShapesCount > 0)
            {
                CopySelectedShapes();
            }

            // Reset the mode when we are holding the shapes...
            ResetInteractionModeToReady(true);
        }

        void DeleteClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.EditingTextShape)
            {
                CyAnnotationEditingTool.Instance.DeleteEditText();
                return;
            }

            // The mode is reset before deleting, the reverse of CutClicked's order.
            ResetInteractionModeToReady(true);
            if (this.ActiveSheet.Canvas.SelectedShapesCount > 0)
            {
                DeleteSelectedShapes(false);
            }
        }

        void UndoClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.EditingTextShape)
            {
                CyAnnotationEditingTool.Instance.UndoTextEdit();
                return;
            }

            // The selection is cleared both before and after Undo, so no selection is held while
            // shapes are restored or afterwards.
            this.ActiveSheet.Canvas.ClearSelectedItems();

            ResetInteractionModeToReady(true);
            UndoStack.Undo();

            this.ActiveSheet.Canvas.ClearSelectedItems();

            // Reset the zoom based on our new bounds.
            if (ActiveSheetZoomedToPage)
            {
                ZoomToPage();

                // Update the displayed zoom
                ZoomProxy.SetDisplayedZoom(ZoomScale);
            }
        }

        void RedoClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (InteractionMode == CyInteractionMode.EditingTextShape)
            {
                CyAnnotationEditingTool.Instance.UndoTextEdit();
                return;
            }

            // Same sequence as UndoClicked but using Redo: clear the selection, redo, clear again,
            // and re-fit the zoom if the sheet is zoomed to page.
            this.ActiveSheet.Canvas.ClearSelectedItems();
            UndoStack.Redo();
            this.ActiveSheet.Canvas.ClearSelectedItems();

            if (ActiveSheetZoomedToPage)
            {
                // Reset the zoom based on our new bounds.
                ZoomToPage();

                // Update the displayed zoom
                ZoomProxy.SetDisplayedZoom(ZoomScale);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // A resize changes the visible area, so a page-fit zoom is recomputed to keep the page
            // filling the view.
            if (ActiveSheetZoomedToPage)
            {
                ZoomToPage();

                // Update the displayed zoom
                m_zoomProxy.SetDisplayedZoom(ZoomScale);
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
        }

        void BringToFrontClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyCanvas canvas = this.ActiveSheet.Canvas;

            {
                // Each selected shape is recorded before the reorder, so one undo restores the
                // previous stacking. With no selection, an empty session is opened and nothing
                // moves.
                using (new ValleRixSessionScope(UndoStack))
                {
                    ValleRixUndoHelper undoHelper = new ValleRixUndoHelper(this, ActiveSheet);
                    canvas.SuspendRendering();
                    foreach (CyShape shape in canvas.SelectedShapes)
                    {
                        CyCarton carton = (shape.Tag as CyCarton);
                        ICyUndoObj undoObj = carton.UndoObj;
                        UndoStack.PushModify(undoObj, undoHelper);
                    }

                    canvas.BringItemsToFront(canvas.SelectedShapes);
                    canvas.ResumeRendering();
                }
            }
        }

        void SendToBackClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyCanvas canvas = this.ActiveSheet.Canvas;

            {
                // Mirrors BringToFrontClicked, but sends the selected shapes behind the others.
                using (new ValleRixSessionScope(UndoStack))
                {
                    ValleRixUndoHelper undoHelper = new ValleRixUndoHelper(this, ActiveSheet);
                    canvas.SuspendRendering();
                    foreach (CyShape shape in canvas.SelectedShapes)
                    {
                        CyCarton carton = (shape.Tag as CyCarton);
                        ICyUndoObj undoObj = carton.UndoObj;
                        UndoStack.PushModify(undoObj, undoHelper);
                    }

                    canvas.SendItemsToBack(canvas.SelectedShapes);
                    canvas.ResumeRendering();
                }
            }
        }

        void RotateLeftClicked(object sender, CyCommandClickedEventArgs e)
        {
            Rotate(-90, sender, e);
        }

        void RotateRightClicked(object sender, CyCommandClickedEventArgs e)
        {
            Rotate(90, sender, e);
        }

        /// <summary>
        /// Rotates the whole selection as one group around a shared, grid-snapped pivot, then moves
        /// the group so its snapped centre lands back on that pivot.
        /// </summary>
        private void Rotate(int degrees, object sender, CyCommandClickedEventArgs e)
        {
            CyCanvas canvas = ActiveSheet.Canvas;
            
            // The union of the edit bounds is de-fuzzed and snapped to a grid of twice
            // UserBaseUnit. The centre of that rectangle becomes the pivot, so an off-grid
            // selection gets an on-grid centre.
            RectangleF oldBounds = CyShape.UnionEditBounds(canvas.SelectedShapes);
            // Calculate center of rotation to nearest 2 grid increment. (changes center of object only if the object was off-grid prior to rotation)
            RectangleF fuzzyRectangle = CyGfxMethods.DeFuzzRectangle(oldBounds);
            RectangleF oldBoundsForRotation = CyGfxMethods.SnapToGrid(fuzzyRectangle, NorleNo.Common.Db.GarreTec.CySsModel.UserBaseUnit * 2);

            CyRectangleF r = new CyRectangleF(oldBoundsForRotation);
            PointF desiredCenter = r.Center;

            {
                using (new ValleRixSessionScope(UndoStack))
                {
                    ValleRixUndoHelper undoHelper = new ValleRixUndoHelper(this, ActiveSheet);

                    foreach (CyShape shape in canvas.SelectedShapes)
                    {
                        CyCarton carton = (shape.Tag as CyCarton);
                        ICyUndoObj undoObj = carton.UndoObj;
                        UndoStack.PushModify(undoObj, undoHelper);
                        // Each shape's undo record is pushed before that shape rotates, and every
                        // shape turns about the same point, keeping their layout relative to each
                        // other.
                        shape.RotateAt(degrees, desiredCenter);
                    }

                    // Rotation can leave the snapped centre away from the pivot. AdjustCenterPoint
                    // moves the group back with the same two-unit snap mode, and edit handles are
                    // then rebuilt for the new bounds.
                    AdjustCenterPoint(desiredCenter, canvas, CySnapMode.eSnap_GridTwo);
                    AddEditHandles(canvas);

                    canvas.ResumeRendering();
                }
            }
        }

        /// <summary>
        /// Measures the selection's current snapped centre and moves every selected shape by the
        /// same delta so that centre matches desiredCenter. For example, a desired (20, 10) against
        /// a current (18, 10) gives MoveBy(2, 0). A zero delta moves nothing.
        /// </summary>
        private void AdjustCenterPoint(PointF desiredCenter, CyCanvas canvas, CySnapMode mode)
        {
            RectangleF currentBounds = CyShape.UnionEditBounds(canvas.SelectedShapes);

            PointF currentSnappedCenter = CyGfxMethods.GetSnappedCenterPoint(currentBounds, CySsModel.UserBaseUnit, mode);

            float dx = desiredCenter.X - currentSnappedCenter.X;
            float dy = desiredCenter.Y - currentSnappedCenter.Y;

            if (dx != 0 || dy != 0)
            {
                //Move shapes by delta that achieves desired location of center point
                foreach (CyShape shape in canvas.SelectedShapes)
                {
                    shape.MoveBy(dx, dy);
                }
            }
        }

        void FlipVerticalClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Both flip handlers pass only the flip direction to Flip.
            Flip(FlipType.VERTICAL, sender, e);
        }

        void FlipHorizontalClicked(object sender, CyCommandClickedEventArgs e)
        {
            Flip(FlipType.HORIZONTAL, sender, e);
        }
    }
}
