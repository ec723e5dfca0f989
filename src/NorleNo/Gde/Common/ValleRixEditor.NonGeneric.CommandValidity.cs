/*
 * Decides whether each editor command is enabled right now by mapping a command identifier to a
 * cached enable rule and then evaluating that rule. On the first query for an identifier, IsValid
 * picks a rule by testing the identifier against a chain of known identifiers. The rule is either
 * a fixed always-enable or a delegate that reads live editor state: the active sheet, its canvas
 * selection, the interaction mode, the undo stack and the clipboard. The chosen rule is stored in
 * m_dispatchMap so later queries skip the chain, while delegate rules still read current state on
 * every call. The zoom menu identifier is answered directly and never cached, and any identifier
 * that none of the checks match is always enabled.
 */
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Schema;
using NorleNo.Common.Base;
using NorleNo.Common.Base.PropertyDispatcher;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Design;
using NorleNo.Common.DesignEditor;
using NorleNo.Common.EditCommands;
using NorleNo.Common.Gde;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    [Guid("44EA71AE-E559-4bef-A079-753FA0790510")]
    public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController, ICyZoomTarget,
        ICyLocDocument, ICyDocument, ICyLoadedFile
    {
        /// <summary>
        /// Resolution has two stages: find or build a CyIsValidDispatch for commandId, then turn
        /// its option into a boolean in the switch at the end. Each identifier goes through the
        /// chain once per m_dispatchMap, except the zoom menu, which returns before anything is
        /// cached.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            // A cache hit skips the whole identifier chain. Only a miss builds a dispatcher, which
            // is stored before it is evaluated.
            if (!m_dispatchMap.TryGetValue(commandId, out CyIsValidDispatch dispatcher))
            {
                for (var i = 0; i < 1; i++) // we just want to break - no need for a loop
                {
                    // Checks run in order and the first match wins, leaving through break with
                    // dispatcher set. FormatShape and ShapeId come before the default assignment
                    // further down, so each of them must set dispatcher itself.
                    if (commandId == ValleRixPlugin.FormatShapeId)
                    {
                        // The delegate is stored, not its result, so each IsValid call re-reads
                        // InteractionMode and the current selection and the answer follows the
                        // editor as it changes.
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            // Formatting is offered only in pointer or select mode. Any other mode
                            // disables it before the sheet or selection is examined.
                            if (InteractionMode != CyInteractionMode.PointerTool && InteractionMode != CyInteractionMode.Select)
                            {
                                return false;
                            }

                            if (ActiveSheet == null)
                            {
                                return false;
                            }

                            // A lone shape that implements IValleRixFormatShape is formattable
                            // outright. This check runs before the per-style checks, so such a
                            // shape skips them.
                            if (ActiveSheet.Canvas.SelectedShapesCount == 1
                                && ActiveSheet.Canvas.SelectedShapes[0] is IValleRixFormatShape)
                            {
                                return true;
                            }

                            // Each flag starts true and is ANDed across the selection, so it ends
                            // true only if every selected shape allows that style. Example: shape
                            // A is not a text shape and allows line and fill; shape B is a text
                            // shape that allows fill and font but not line. B makes line false, A
                            // makes font false, fill stays true, so the command is enabled.
                            var lineStyleControlsAreValid = true;
                            var fillStyleControlsAreValid = true;
                            var fontStyleControlsAreValid = true;

                            // An empty selection is rejected here. Without this check the loop
                            // would not run, all three flags would stay true, and the command
                            // would be enabled with nothing to format.
                            if (ActiveSheet.Canvas.SelectedShapesCount == 0)
                            {
                                return false;
                            }

                            foreach (CyShape shape in ActiveSheet.Canvas.SelectedShapes)
                            {
                                // This hard cast assumes every selected shape implements
                                // IValleRixShape. A shape that does not would throw
                                // InvalidCastException.
                                var gdeShape = (IValleRixShape) shape;
                                lineStyleControlsAreValid &= gdeShape.EditorControlsLineStyle;
                                fillStyleControlsAreValid &= gdeShape.EditorControlsFillStyle;

                                // A shape that is not a text shape has no font style to control,
                                // so it forces the font flag false for the whole selection, even
                                // when every other selected shape is text.
                                if (gdeShape is IValleRixTextShape)
                                {
                                    fontStyleControlsAreValid &= ((IValleRixTextShape)gdeShape).EditorControlsFontStyle;
                                }
                                else
                                {
                                    fontStyleControlsAreValid = false;
                                }
                            }

                            // if one of line, fill, or text is valid, show the FormatShape button
                            if (lineStyleControlsAreValid || fontStyleControlsAreValid || fillStyleControlsAreValid)
                            {
                                return true;
                            }

                            return false;
                        });
                        break;
                    }
                    // ShapeId breaks before the default assignment, so it gets its own
                    // always-enable dispatcher and is cached like the rest.
                    if (commandId == ShapeId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    // The zoom menu returns true at once, before dispatcher is set and before the
                    // Add below. It is therefore never stored in m_dispatchMap, and every query
                    // for it runs this lookup again.
                    if (commandId == ValleRixEditorFactory.zoomMenuId)
                    {
                        return true;
                    }
                    // This is the default for every identifier tested after this point. If none of
                    // the later checks match, the loop ends holding this always-enable dispatcher,
                    // which is then cached. Example: an unknown identifier falls through every
                    // test, and IsValid returns true for it from then on.
                    dispatcher =
                        new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                    // All seven font commands share one rule, based on whether the selection
                    // allows font styling.
                    if (commandId == ValleRixPlugin.FontBoldId ||
                        commandId == ValleRixPlugin.FontId ||
                        commandId == ValleRixPlugin.FontItalicId ||
                        commandId == ValleRixPlugin.FontSizeId ||
                        commandId == ValleRixPlugin.FontUnderlineId ||
                        commandId == ValleRixPlugin.FontColorCommandId ||
                        commandId == ValleRixPlugin.FontColorsCommandId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet == null)
                            {
                                return false;
                            }
                            // Every selected shape must be a text shape that lets the editor
                            // control its font style, and the first shape that fails either test
                            // disables the command. An empty selection skips the loop and returns
                            // true.
                            foreach (var input in ActiveSheet.Canvas.SelectedShapes)
                            {
                                if (input is IValleRixTextShape)
                                {
                                    if (!((IValleRixTextShape)input).EditorControlsFontStyle)
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            return true;
                        });
                        break;
                    }
                    if (commandId == ValleRixPlugin.FontCenterId ||
                        commandId == ValleRixPlugin.FontLeftId ||
                        commandId == ValleRixPlugin.FontRightId)
                    {
                        // This follows the font rule but tests EditorControlsFontAlignment
                        // instead. A text shape can therefore allow font styling while refusing
                        // alignment, or the other way round. An empty selection also gives true
                        // here.
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet == null)
                            {
                                return false;
                            }
                            foreach (CyShape input in ActiveSheet.Canvas.SelectedShapes)
                            {
                                if (input is IValleRixTextShape)
                                {
                                    if (!((IValleRixTextShape)input).EditorControlsFontAlignment)
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }

                            return true;
                        });
                        break;
                    }
                    // The four move commands use identical rules: a sheet must exist, its canvas
                    // must have input focus, and at least one shape must be selected. The focus
                    // test keeps these commands disabled while focus is anywhere other than the
                    // canvas.
                    if (commandId == ValleRixEditorFactory.MoveUpId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () => ActiveSheet != null && ActiveSheet.Canvas.Focused && ActiveSheet.Canvas.SelectedShapesCount > 0);
                        break;
                    }
                    if (commandId == ValleRixEditorFactory.MoveDownId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () => ActiveSheet != null && ActiveSheet.Canvas.Focused && ActiveSheet.Canvas.SelectedShapesCount > 0);
                        break;
                    }
                    if (commandId == ValleRixEditorFactory.MoveLeftId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () => ActiveSheet != null && ActiveSheet.Canvas.Focused && ActiveSheet.Canvas.SelectedShapesCount > 0);
                        break;
                    }
                    if (commandId == ValleRixEditorFactory.MoveRightId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () => ActiveSheet != null && ActiveSheet.Canvas.Focused && ActiveSheet.Canvas.SelectedShapesCount > 0);
                        break;
                    }
                    // Cancel, the data sheet menu and each drawing tool identifier below are
                    // always enabled, whatever the sheet or selection.
                    if (commandId == ValleRixEditorFactory.CancelOperationId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    if (commandId == ValleRixEditorFactory.DataSheetMenuId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    if (commandId == m_rectangleToolId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    if (commandId == m_ellipseToolId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    if (commandId == m_selectionToolId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    if (commandId == m_lineToolId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    if (commandId == m_annotationToolId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    if (commandId == m_arcToolId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    if (commandId == m_pictureToolId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    // Enabled only when two or more shapes are selected and all of them are
                    // polylines or arcs.
                    if (commandId == ValleRixPlugin.CreateClosedShapeToolId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            // A single selected shape or an empty selection falls through to
                            // false.
                            if (ActiveSheet != null && ActiveSheet.Canvas.SelectedShapesCount > 1)
                            {
                                foreach (var shape in ActiveSheet.Canvas.SelectedShapes)
                                {
                                    var shapeType = shape.GetType();
                                    // GetType is compared for exact equality, so an instance of a
                                    // type derived from ValleRixPolylineShape or ValleRixArcShape
                                    // fails here, unlike with an is test. Example: two polylines
                                    // and an arc pass; adding one shape of any other type returns
                                    // false.
                                    if (shapeType != typeof (ValleRixPolylineShape) && shapeType != typeof (ValleRixArcShape))
                                    {
                                        return false;
                                    }
                                }

                                return true;
                            }

                            return false;
                        });
                        break;
                    }
                    // The select menu and select-shape commands stay enabled without any state
                    // check.
                    if (commandId == ValleRixPlugin.SelectMenuId ||
                        commandId == ValleRixPlugin.SelectShapeId)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    // Grouping needs at least two selected shapes, and every one must report
                    // IsBasicShape. One non-basic shape disables the command.
                    if (commandId == ValleRixPlugin.GroupShapesToolId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet != null)
                            {
                                // The selection is read once into a local array, so the count test
                                // and the loop see the same shapes.
                                CyShape[] shapes = ActiveSheet.Canvas.SelectedShapes;

                                if (shapes.Length > 1)
                                {
                                    foreach (CyShape s in shapes)
                                    {
                                        // This is another hard cast to IValleRixShape and carries the
                                        // same exception risk if a selected shape lacks the
                                        // interface.
                                        var gdeShape = (IValleRixShape) s;
                                        if (!gdeShape.IsBasicShape)
                                        {
                                            return false;
                                        }
                                    }

                                    return true;
                                }
                            }
                            return false;
                        });
                        break;
                    }

                    // The align menu and all six align directions share one rule: more than one
                    // shape must be selected. With a single shape the rule returns false.
                    if (commandId == ValleRixPlugin.AlignMenuId ||
                        commandId == ValleRixPlugin.AlignShapesLeftId ||
                        commandId == ValleRixPlugin.AlignShapesCenterId ||
                        commandId == ValleRixPlugin.AlignShapesRightId ||
                        commandId == ValleRixPlugin.AlignShapesTopId ||
                        commandId == ValleRixPlugin.AlignShapesMiddleId ||
                        commandId == ValleRixPlugin.AlignShapesBottomId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet != null && ActiveSheet.Canvas.SelectedShapesCount > 1)
                                return true;
                            return false;
                        });
                        break;
                    }

                    // Ungroup needs exactly one selected shape, and it must be a
                    // ValleRixCompositeShape. The is test also accepts derived types. Two selected
                    // composites still disable it.
                    if (commandId == ValleRixPlugin.UngroupShapesToolId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet != null)
                            {
                                CyShape[] shapes = ActiveSheet.Canvas.SelectedShapes;

                                return (shapes.Length == 1) && (shapes[0] is ValleRixCompositeShape);
                            }
                            return false;
                        });
                        break;
                    }
                    // Undo and redo are limited to pointer and select modes and need a non-empty
                    // stack in the matching direction. UndoStack is read each time the delegate
                    // runs.
                    if (commandId == NorleNo.Framework.CyCommandIDs.EditUndo)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            return ((InteractionMode == CyInteractionMode.PointerTool
                                     || InteractionMode == CyInteractionMode.Select)
                                    && UndoStack.UndoCount > 0);
                        });
                        break;
                    }
                    if (commandId == NorleNo.Framework.CyCommandIDs.EditRedo)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            return ((InteractionMode == CyInteractionMode.PointerTool 
                                     ||InteractionMode== CyInteractionMode.Select)
                                    && UndoStack.RedoCount > 0);
                        });
                        break;
                    }
                    // Bring to front, send to back, both rotations and both flips below all use
                    // the same test: pointer or select mode, an active sheet, and at least one
                    // selected shape. A null sheet, even in the right mode, falls through to
                    // false.
                    if (commandId == ValleRixPlugin.BringToFrontId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (InteractionMode == CyInteractionMode.PointerTool || InteractionMode == CyInteractionMode.Select)
                            {
                                if (ActiveSheet != null)
                                {
                                    return ActiveSheet.Canvas.SelectedShapesCount > 0;
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    if (commandId == ValleRixPlugin.SendToBackId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (InteractionMode == CyInteractionMode.PointerTool || InteractionMode == CyInteractionMode.Select)
                            {
                                if (ActiveSheet != null)
                                {
                                    return ActiveSheet.Canvas.SelectedShapesCount > 0;
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    if (commandId == ValleRixPlugin.RotateLeftId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (InteractionMode == CyInteractionMode.PointerTool || InteractionMode == CyInteractionMode.Select)
                            {
                                if (ActiveSheet != null)
                                {
                                    return ActiveSheet.Canvas.SelectedShapesCount > 0;
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    if (commandId == ValleRixPlugin.RotateRightId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (InteractionMode == CyInteractionMode.PointerTool || InteractionMode == CyInteractionMode.Select)
                            {
                                if (ActiveSheet != null)
                                {
                                    return ActiveSheet.Canvas.SelectedShapesCount > 0;
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    if (commandId == ValleRixPlugin.FlipVerticalId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (InteractionMode == CyInteractionMode.PointerTool || InteractionMode == CyInteractionMode.Select)
                            {
                                if (ActiveSheet != null)
                                {
                                    return ActiveSheet.Canvas.SelectedShapesCount > 0;
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    if (commandId == ValleRixPlugin.FlipHorizontalId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (InteractionMode == CyInteractionMode.PointerTool || InteractionMode == CyInteractionMode.Select)
                            {
                                if (ActiveSheet != null)
                                {
                                    return ActiveSheet.Canvas.SelectedShapesCount > 0;
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    // Fill commands require every selected shape to let the editor control fill
                    // style. An empty selection skips the loop and returns true, so these commands
                    // stay enabled with nothing selected as long as a sheet exists.
                    if (commandId == ValleRixPlugin.FillColorsId ||
                        commandId == ValleRixPlugin.FillColorId ||
                        commandId == ValleRixPlugin.NoFillId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet == null)
                            {
                                return false;
                            }

                            foreach (CyShape shape in ActiveSheet.Canvas.SelectedShapes)
                            {
                                // This is a hard cast to IValleRixShape. It throws for any selected
                                // shape that does not implement it.
                                var input = (IValleRixShape) shape;
                                if (!input.EditorControlsFillStyle)
                                {
                                    return false;
                                }
                            }

                            return true;
                        });
                        break;
                    }
                    // Line commands mirror the fill rule, using EditorControlsLineStyle instead.
                    if (commandId == ValleRixPlugin.LineColorsId ||
                        commandId == ValleRixPlugin.LineColorId ||
                        commandId == ValleRixPlugin.NoLineId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet == null)
                            {
                                return false;
                            }

                            // With nothing selected the line commands are enabled, the same result
                            // an empty loop gives in the fill rule.
                            if (ActiveSheet.Canvas.SelectedShapesCount == 0)
                            {
                                return true;
                            }

                            foreach (CyShape shape in ActiveSheet.Canvas.SelectedShapes)
                            {
                                var input = (IValleRixShape) shape;
                                if (!input.EditorControlsLineStyle)
                                {
                                    return false;
                                }
                            }

                            return true;
                        });
                        break;
                    }
                    // Print, print preview and page setup are always enabled.
                    if (commandId == NorleNo.Framework.CyCommandIDs.FilePrint ||
                        commandId == NorleNo.Framework.CyCommandIDs.FilePrintPreview
                        || commandId == NorleNo.Framework.CyCommandIDs.PrintPageSetup)
                    {
                        dispatcher =
                            new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysEnable, null);
                        break;
                    }
                    // Copy depends on the mode. While a text shape is being edited, the annotation
                    // editing tool decides. In pointer or select mode at least one shape must be
                    // selected. Any other mode disables copy, and so does a missing sheet in every
                    // mode.
                    if (commandId == NorleNo.Framework.CyCommandIDs.EditCopy)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet != null)
                            {
                                switch (InteractionMode)
                                {
                                    case CyInteractionMode.EditingTextShape:
                                        // The text-edit answer comes from the shared
                                        // CyAnnotationEditingTool.Instance, not from the canvas
                                        // selection.
                                        return CyAnnotationEditingTool.Instance.CanCopyTextEdit;

                                    default:
                                        // The default branch tests the mode again, so any mode
                                        // other than pointer or select falls through to false.
                                        if (InteractionMode == CyInteractionMode.PointerTool
                                            || InteractionMode == CyInteractionMode.Select)
                                        {
                                            return ActiveSheet.Canvas.SelectedShapesCount > 0;
                                        }
                                        return false;
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    // Paste depends on the mode and on which formats the clipboard holds, not on
                    // the selection.
                    if (commandId == NorleNo.Framework.CyCommandIDs.EditPaste)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet == null)
                            {
                                return false;
                            }

                            if (InteractionMode == CyInteractionMode.EditingTextShape)
                            {
                                // While text is being edited only text data counts, so a clipboard
                                // that holds only other formats leaves paste disabled.
                                return CyClipboard.ContainsData(DataFormats.Text);
                            }

                            if (InteractionMode == CyInteractionMode.PointerTool
                                || InteractionMode == CyInteractionMode.Select)
                            {
                                // In pointer or select mode, paste is enabled if the clipboard
                                // holds any one of SupportedClipboardFormats. The loop stops at
                                // the first match.
                                foreach (var format in SupportedClipboardFormats)
                                {
                                    if (CyClipboard.ContainsData(format))
                                    {
                                        return true;
                                    }
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    // Cut follows the copy rule exactly, with CanCutTextEdit as the text-editing
                    // test.
                    if (commandId == NorleNo.Framework.CyCommandIDs.EditCut)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet != null)
                            {
                                switch (InteractionMode)
                                {
                                    case CyInteractionMode.EditingTextShape:
                                        return CyAnnotationEditingTool.Instance.CanCutTextEdit;

                                    default:
                                        if (InteractionMode == CyInteractionMode.PointerTool
                                            || InteractionMode == CyInteractionMode.Select)
                                        {
                                            return ActiveSheet.Canvas.SelectedShapesCount > 0;
                                        }
                                        return false;
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    // Delete is enabled by a selection in pointer or select mode, or by the
                    // annotation tool's CanDeleteTextEdit while text is being edited.
                    if (commandId == NorleNo.Framework.CyCommandIDs.EditDelete)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet == null)
                            {
                                return false;
                            }

                            if (InteractionMode == CyInteractionMode.PointerTool
                                || InteractionMode == CyInteractionMode.Select)
                            {
                                if (ActiveSheet.Canvas.SelectedShapesCount > 0)
                                {
                                    return true;
                                }
                            }

                            // This line is reached in pointer or select mode with nothing
                            // selected, and in every other mode. Only text editing can still
                            // enable delete here.
                            return InteractionMode == CyInteractionMode.EditingTextShape 
                                && CyAnnotationEditingTool.Instance.CanDeleteTextEdit;
                        });
                        break;
                    }
                    // Select all is enabled when at least one shape on the canvas is selectable,
                    // whether or not it is already selected. Unlike the other rules, this one also
                    // handles a null Canvas.
                    if (commandId == NorleNo.Framework.CyCommandIDs.EditSelectAll)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () =>
                        {
                            if (ActiveSheet == null || ActiveSheet.Canvas == null)
                            {
                                return false;
                            }

                            if (InteractionMode == CyInteractionMode.PointerTool
                                || InteractionMode == CyInteractionMode.Select)
                            {
                                // Walks all canvas shapes and returns on the first selectable one.
                                // An empty canvas, or one holding only non-selectable shapes,
                                // gives false.
                                var shapeEnumerator = ActiveSheet.Canvas.Shapes.GetEnumerator();

                                while (shapeEnumerator.MoveNext())
                                {
                                    if (shapeEnumerator.Current.Selectable)
                                    {
                                        return true;
                                    }
                                }
                            }
                            return false;
                        });
                        break;
                    }
                    if (commandId == PropertiesId)
                    {
                        // The delegate reads m_propertiesToDisplay when it is called, not when it
                        // is built, so later changes to that value affect the cached rule.
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CheckDelegate, () => m_propertiesToDisplay);
                            //disable button if not supposed to display properties
                        break;
                    }
                }
                // Stores the resolved rule so later queries for this identifier skip the chain.
                // Add is reached only after a failed TryGetValue, so within this call the key is
                // new.
                m_dispatchMap.Add(commandId, dispatcher);
            }

            // Turns the dispatcher's option into the answer. The delegate option runs the stored
            // rule now, against the current state.
            switch (dispatcher.Option)
            {
                case CyIsValidDispatch.CyDispatchOption.DefaultImplementation:
                    // Defers to the base class's IsValid for this identifier.
                    return base.IsValid(commandId);

                case CyIsValidDispatch.CyDispatchOption.AlwaysDisable:
                    return false;

                case CyIsValidDispatch.CyDispatchOption.AlwaysEnable:
                    return true;

                case CyIsValidDispatch.CyDispatchOption.CheckDelegate:
                    return dispatcher.Delegate();

                // Any option not listed above disables the command.
                default:
                    return false;
            }
        }
    }
}
