/*
 * Decides whether each editor command is currently enabled, and keeps the canvas zoom and the
 * sheet's stored zoom in step. On the first query for a command ID, IsValid walks a chain of ID
 * comparisons and builds a CyIsValidDispatch rule for it. The rule is either a fixed answer, a
 * deferral to the base editor, or a delegate that inspects the current interaction mode,
 * selection, sheet state or clipboard. Each rule is stored in m_dispatchMap, so later queries skip
 * the chain. Delegates still run on every query, so their answers follow the editor's state as it
 * changes. The zoom members read the canvas scale, write it to both the canvas and the sheet, and
 * pass it to m_zoomProxy when Parent reports this editor as active.
 */
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using System;
using System.Windows.Forms;
using NorleNo.Extensions.Common;

namespace NorleNo.Gde.Common
{
    public partial class ValleRixEditor<Tdoc, Tmodel> : ValleRixSheetEditor<Tdoc, Tmodel>, ICyPasteHelperController, ICyZoomTarget
        where Tdoc : ValleRixDocument<Tmodel>
        where Tmodel : CySsModel
    {
        /// <summary>
        /// Gets its answer in two stages: it finds or builds the rule for commandId, then evaluates
        /// that rule through the switch at the end. Only the rule is cached, never a true or false
        /// result. For example, after the first query for MoveUpId, every later query reruns the
        /// same focus-and-selection delegate against the current canvas.
        /// </summary>
        protected override bool IsValid(CyCommandID commandId)
        {
            CyIsValidDispatch dispatch;
            // When the ID has no entry, TryGetValue leaves dispatch at its default of null, which
            // sends control into the building step below.
            m_dispatchMap.TryGetValue(commandId, out dispatch);
            if (dispatch == null)
            {
                // The loop makes one pass only. Each branch assigns dispatch, and the break at its
                // end leaves the loop so that the new rule always reaches the cache below.
                for(int i = 0; i < 1; ++i)
                {
                    if (commandId == ValleRixPlugin.FormatShapeId)
                    {
                        // The format-shape rule is built as a delegate, so it sees the selection
                        // as it is at each query rather than when the rule was cached.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                // Any interaction mode other than Normal or Select disables
                                // formatting, for example while a text shape is being edited.
                                if (InteractionMode != CyInteractionMode.Normal && InteractionMode != CyInteractionMode.Select)
                                {
                                    return false;
                                }

                                // A single selected shape that implements IValleRixFormatShape
                                // enables the command at once, without the per-shape style checks
                                // below.
                                if (Canvas.SelectedShapesCount == 1 && Canvas.SelectedShapes[0] is IValleRixFormatShape)
                                {
                                    return true;
                                }

                                // The three flags start true and are ANDed across the selection,
                                // so one shape lacking a capability clears that flag. isEnabled
                                // tracks line-style control.
                                bool isEnabled = true;
                                bool allShapesSupportFill = true;
                                bool allShapesSupportFontStyle = true;

                                // With nothing selected the loop would leave every flag true, so
                                // an empty selection has to be turned down explicitly here.
                                if (Canvas.SelectedShapesCount == 0)
                                {
                                    return false;
                                }

                                foreach (CyShape selectedShape in Canvas.SelectedShapes)
                                {
                                    // The cast throws if a selected shape does not implement
                                    // IValleRixShape. The rule expects every selected shape to be
                                    // one.
                                    IValleRixShape gdeShape = (IValleRixShape)selectedShape;
                                    isEnabled &= gdeShape.EditorControlsLineStyle;
                                    allShapesSupportFill &= gdeShape.EditorControlsFillStyle;
                                    // A shape that is not a text shape cannot take font styling,
                                    // so any such shape in the selection clears the font flag for
                                    // the whole selection.
                                    if (gdeShape is IValleRixTextShape)
                                    {
                                        allShapesSupportFontStyle &= ((IValleRixTextShape)gdeShape).EditorControlsFontStyle;
                                    }
                                    else
                                    {
                                        allShapesSupportFontStyle = false;
                                    }
                                }

                                // The command is enabled if every shape controls its line style,
                                // or if every shape is a text shape controlling its font style.
                                // Failing both, it falls back to fill support. Example: a
                                // selection with one shape lacking line-style control and one
                                // non-text shape yields whatever allShapesSupportFill holds.
                                if (isEnabled || allShapesSupportFontStyle)
                                {
                                    return true;
                                }
                                else
                                {
                                    return allShapesSupportFill;
                                }
                            }
                        );
                    }
                    else if (commandId == ValleRixSheetEditor.ShapeId)
                    {
                        // AlwaysValid rules carry no delegate, and the switch below answers true
                        // for them without consulting any state.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysValid);
                    }
                    else if (commandId == ValleRixDocumentFactory<Tmodel>.ZoomMenuId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysValid);
                    }
                    else if (commandId == ValleRixPlugin.FontBoldId ||
                             commandId == ValleRixPlugin.FontFamiliesId ||
                             commandId == ValleRixPlugin.FontItalicId ||
                             commandId == ValleRixPlugin.FontSizeId ||
                             commandId == ValleRixPlugin.FontUnderlineId ||
                             commandId == ValleRixPlugin.FontColorCommandId ||
                             commandId == ValleRixPlugin.FontOpenCustomColorsCommandId)
                    {
                        // The font commands are enabled when GetFirstSelectedTextShape finds a
                        // shape, or when nothing is selected at all. With one selected shape that
                        // the helper does not return, the answer is false.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                IValleRixTextShape firstTextShape = GetFirstSelectedTextShape();
                                if (firstTextShape != null || Canvas.SelectedShapesCount == 0)
                                {
                                    return true;
                                }
                                return false;
                            });
                    }
                    else if (commandId == ValleRixPlugin.FontCenterId ||
                             commandId == ValleRixPlugin.FontLeftId ||
                             commandId == ValleRixPlugin.FontRightId)
                    {
                        // The alignment buttons use the same pattern as the font rule, but look
                        // the shape up through GetFirstSelectedTextAlignmentShape.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                IValleRixTextShape gdeShape = GetFirstSelectedTextAlignmentShape();
                                if (gdeShape != null || Canvas.SelectedShapesCount == 0)
                                {
                                    return true;
                                }
                                return false;
                            });
                    }
                    else if (commandId == ValleRixDocumentFactory<Tmodel>.MoveUpId)
                    {
                        // Each of the four move commands needs the canvas to hold focus and at
                        // least one shape to be selected. Losing focus disables them even while a
                        // selection remains.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                if (Canvas.Focused && Canvas.SelectedShapesCount > 0)
                                {
                                    return true;
                                }
                                return false;
                            });
                    }
                    else if (commandId == ValleRixDocumentFactory<Tmodel>.MoveDownId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                if (Canvas.Focused && Canvas.SelectedShapesCount > 0)
                                {
                                    return true;
                                }
                                return false;
                            });
                    }
                    else if (commandId == ValleRixDocumentFactory<Tmodel>.MoveLeftId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                if (Canvas.Focused && Canvas.SelectedShapesCount > 0)
                                {
                                    return true;
                                }
                                return false;
                            });
                    }
                    else if (commandId == ValleRixDocumentFactory<Tmodel>.MoveRightId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                if (Canvas.Focused && Canvas.SelectedShapesCount > 0)
                                {
                                    return true;
                                }
                                return false;
                            });
                    }
                    else if (commandId == ValleRixDocumentFactory<Tmodel>.CancelOperationId)
                    {
                        // Cancel operation needs no state check and is answered true in every
                        // mode.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysValid);
                    }
                    else if (commandId == m_rectangleToolId)
                    {
                        // The drawing-tool rules depend only on whether the sheet is disabled.
                        // Selection and interaction mode are not consulted.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                return !this.Sheet.Disabled;
                            });
                    }
                    else if (commandId == m_ellipseToolId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                return !this.Sheet.Disabled;
                            });
                    }
                    else if (commandId == m_selectionToolId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                return !this.Sheet.Disabled;
                            });
                    }
                    else if (commandId == m_lineToolId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                return !this.Sheet.Disabled;
                            });
                    }
                    else if (commandId == m_annotationToolId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                return !this.Sheet.Disabled;
                            });
                    }
                    else if (commandId == m_arcToolId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                return !this.Sheet.Disabled;
                            });
                    }
                    else if (commandId == m_pictureToolId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                return !this.Sheet.Disabled;
                            });
                    }
                    else if (commandId == ValleRixPlugin.CreateClosedShapeToolId)
                    {
                        // This command needs more than one selected shape, and every one must be
                        // exactly a polyline or an arc shape. The GetType equality test rejects
                        // subclasses of either type. Example: two polylines and one arc give true;
                        // a single polyline gives false; two polylines plus a rectangle give false
                        // at the rectangle.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                // return true if more than one polyline/arc is selected
                                if (!this.Sheet.Disabled && Canvas.SelectedShapesCount > 1)
                                {
                                    CyShape[] selectedShapes = Canvas.SelectedShapes;
                                    Type polylineShapeType = typeof (ValleRixPolylineShape);
                                    Type arcShapType = typeof (ValleRixArcShape);
                                    foreach (CyShape selectedShape in selectedShapes)
                                    {
                                        Type shapeType = selectedShape.GetType();
                                        if (shapeType != polylineShapeType && shapeType != arcShapType)
                                        {
                                            return false;
                                        }
                                    }
                                    return true;
                                }
                                return false;
                            });
                    }
                    else if (ValleRixPlugin.SelectMenuId == commandId || ValleRixPlugin.SelectShapeId == commandId)
                    {
                        // Both the select menu and the select-shape command are enabled whatever
                        // the mode, selection or sheet state.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.AlwaysValid);
                    }
                    else if (commandId == ValleRixPlugin.GroupShapesToolId)
                    {
                        // Grouping needs an enabled sheet, at least two selected shapes, and every
                        // selected shape reporting IsBasicShape. The first non-basic shape ends
                        // the check with false.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                        () =>
                        {
                            // return true if more than one shape is selected
                            if (!Sheet.Disabled)
                            {
                                CyShape[] selectedShapes = Canvas.SelectedShapes;

                                // Both an empty selection and a single selected shape are turned
                                // down before the loop, so the loop runs only on groups of two or
                                // more.
                                if(selectedShapes.Length <= 1)
                                {
                                    return false;
                                }

                                foreach(CyShape selectedShape in selectedShapes)
                                {
                                    // The cast throws if a selected shape is not an IValleRixShape.
                                    IValleRixShape gdeShape = (IValleRixShape)selectedShape;
                                    if(!gdeShape.IsBasicShape)
                                    {
                                        return false;
                                    }
                                }
                                return true;
                            }
                            return false;
                        }
                        );
                    }
                    else if (ValleRixPlugin.AlignMenuId == commandId 
                            || ValleRixPlugin.AlignShapesLeftId == commandId
                            || ValleRixPlugin.AlignShapesCenterId == commandId
                            || ValleRixPlugin.AlignShapesRightId == commandId
                            || ValleRixPlugin.AlignShapesTopId == commandId
                            || ValleRixPlugin.AlignShapesMiddleId == commandId
                            || ValleRixPlugin.AlignShapesBottomId == commandId)
                    {
                        // The align menu and all six align commands need more than one selected
                        // shape. This rule checks neither the interaction mode nor whether the
                        // sheet is disabled.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                            () =>
                            {
                                if (Canvas.SelectedShapesCount > 1)
                                {
                                    return true;
                                }
                                return false;
                            });

                    }
                    else if (commandId == ValleRixPlugin.UngroupShapesToolId)
                    {
                        // Ungrouping needs exactly one selected shape, and it must be a
                        // ValleRixCompositeShape. The is test also accepts subclasses of that
                        // type.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways,
                        () =>
                        {
                            if (this.Canvas.SelectedShapesCount == 1 && Canvas.SelectedShapes[0] is ValleRixCompositeShape)
                            {
                                return true;
                            }
                            return false;
                        }
                        );                        
                    }
                    else if (commandId == CyCommandIDs.EditUndo)
                    {
                        // Undo is answered here and never by the base editor. It is true only
                        // while a text shape is being edited and the annotation editing tool
                        // reports something it can undo; in every other mode it is false.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            (InteractionMode == CyInteractionMode.EditingTextShape && CyAnnotationEditingTool.Instance.CanUndoEditText)
                        );
                    }
                    else if(commandId == CyCommandIDs.EditRedo)
                    {
                        // Redo mirrors the undo rule, using CanRedoEditText from the annotation
                        // editing tool.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            (InteractionMode == CyInteractionMode.EditingTextShape && CyAnnotationEditingTool.Instance.CanRedoEditText)
                        );
                    }
                    else if (commandId == ValleRixPlugin.BringToFrontId)
                    {
                        // The z-order, rotate and flip commands share one condition: Normal or
                        // Select mode plus at least one selected shape. The sheet's disabled state
                        // is not consulted.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            (InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select)
                            && 
                            Canvas.SelectedShapesCount > 0 
                        );
                    }
                    else if (commandId == ValleRixPlugin.SendToBackId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            (InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select) 
                            &&
                            Canvas.SelectedShapesCount > 0 
                        );
                    }
                    else if (commandId == ValleRixPlugin.RotateLeftId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            (InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select) 
                            &&
                             Canvas.SelectedShapesCount > 0 
                        );
                    }
                    else if (commandId == ValleRixPlugin.RotateRightId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            (InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select)
                            &&
                            Canvas.SelectedShapesCount > 0 
                        );
                    }
                    else if (commandId == ValleRixPlugin.FlipVerticalId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            (InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select)
                            &&
                            Canvas.SelectedShapesCount > 0 
                        );
                    }
                    else if (commandId == ValleRixPlugin.FlipHorizontalId)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            (InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select)
                            &&
                            Canvas.SelectedShapesCount > 0 
                        );
                    } 
                    else if (commandId == ValleRixPlugin.FillOpenCustomColorsId ||
                             commandId == ValleRixPlugin.FillColorId ||
                             commandId == ValleRixPlugin.NoFillId)
                    {
                        // The fill commands are enabled when GetFirstSelectedFillShape returns a
                        // shape, or when nothing is selected.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            {
                                IValleRixShape gdeShape = GetFirstSelectedFillShape();
                                if (gdeShape != null || Canvas.SelectedShapesCount == 0)
                                {
                                    return true;
                                }
                                return false;
                            }
                        );
                    }
                    else if (commandId == ValleRixPlugin.LineOpenCustomColorsId ||
                             commandId == ValleRixPlugin.LineColorId ||
                             commandId == ValleRixPlugin.NoLineId)
                    {
                        // The line-colour commands follow the fill pattern, looking the shape up
                        // through GetFirstSelectedLineShape.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                            {
                                IValleRixShape gdeShape = GetFirstSelectedLineShape();
                                if ((gdeShape != null) || Canvas.SelectedShapesCount == 0)
                                {
                                    return true;
                                }
                                return false;
                            }
                        );
                    }
                    else if(commandId == CyCommandIDs.EditCopy)
                    {
                        // While a text shape is being edited, copy depends only on the annotation
                        // tool. Otherwise it needs Normal or Select mode and a non-empty
                        // selection.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                        {
                            if(InteractionMode == CyInteractionMode.EditingTextShape)
                            {
                                return CyAnnotationEditingTool.Instance.CanCopyTextEdit;
                            }
                            return (
                                (InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select) 
                                &&
                                Canvas.SelectedShapesCount > 0
                            );
                        });
                    }
                    else if (commandId == CyCommandIDs.EditPaste)
                    {
                        // The disabled-sheet test comes first, so a disabled sheet turns paste
                        // down in every mode.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                        {
                            if (Sheet.Disabled)
                            {
                                return false;
                            }
                            if(InteractionMode == CyInteractionMode.EditingTextShape)
                            {
                                // In text editing only plain text counts. The shape clipboard
                                // formats are not consulted here.
                                return CyClipboard.ContainsData(DataFormats.Text);
                            }
                            if (InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select)
                            {
                                // The first supported format found on the clipboard enables paste.
                                // In any mode other than text editing, Normal or Select, paste
                                // falls through to false.
                                foreach (string clipboardFormat in SupportedClipboardFormats)
                                {
                                    if (CyClipboard.ContainsData(clipboardFormat))
                                    {
                                        return true;
                                    }
                                }
                            }
                            return false;
                        });
                    }
                    else if(commandId ==  CyCommandIDs.EditCut)
                    {
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                        {
                            if(InteractionMode == CyInteractionMode.EditingTextShape)
                            {
                                return CyAnnotationEditingTool.Instance.CanCutTextEdit;
                            }
                            return (
                                (InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select) 
                                &&
                                Canvas.SelectedShapesCount > 0
                            );
                        });
                    }
                    else if(commandId == CyCommandIDs.EditDelete)
                    {
                        // The shape-selection test runs before the text-editing test. The two
                        // cannot both match, because text editing is neither Normal nor Select
                        // mode.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                        {
                            if((InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select)
                                 && 
                                 Canvas.SelectedShapesCount > 0
                            )
                            {
                                return true;
                            }
                            if(InteractionMode == CyInteractionMode.EditingTextShape)
                            {
                                return CyAnnotationEditingTool.Instance.CanDeleteTextEdit;
                            }
                            return false;
                        });
                    }
                    else if (commandId == CyCommandIDs.EditSelectAll)
                    {
                        // Select all needs an enabled sheet, Normal or Select mode, and at least
                        // one selectable shape on the canvas. The scan stops at the first
                        // selectable shape it finds.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () =>
                        {
                            if (Sheet.Disabled)
                            {
                                return false;
                            }
                            if((InteractionMode == CyInteractionMode.Normal || InteractionMode == CyInteractionMode.Select))
                            {
                                foreach(CyShape shape in Canvas.Shapes)
                                {
                                    if(shape.Selectable)
                                    {
                                        return true;
                                    }
                                }
                            }                            
                            return false; // no selectable shapes
                        });
                    }
                    else if (commandId == ValleRixSheetEditor.PropertiesId)
                    {
                        // The lambda reads the m_propertiesToDisplay field each time it runs, so
                        // changes to the field after caching still show.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.DelegateAlways, () => m_propertiesToDisplay);
                    }
                    else if (dispatch == null)
                    {
                        // Reached for any ID that no branch above matched, since dispatch is still
                        // null here. Such commands are answered by base.IsValid, which is
                        // consulted on every query because the Base rule itself is what gets
                        // cached.
                        dispatch = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Base);
                    }

                    break;
                }

                // Stores the new rule so that later queries for this ID skip the comparison chain
                // and go straight to the switch.
                m_dispatchMap.Add(commandId, dispatch);
            }
            // Turns the rule into the answer. Fixed options return directly, Base defers to the
            // parent editor, and DelegateAlways runs the stored delegate against the current
            // state.
            switch (dispatch.Option)
            {
                case CyIsValidDispatch.CyDispatchOption.AlwaysValid:
                    return true;
                case CyIsValidDispatch.CyDispatchOption.AlwaysInvalid:
                    return false;
                case CyIsValidDispatch.CyDispatchOption.Base:
                    return base.IsValid(commandId);
                case CyIsValidDispatch.CyDispatchOption.DelegateAlways:
                    return dispatch.Delegate(); 
                // Any option value not handled above is treated as invalid.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Copies the current canvas zoom to m_zoomProxy, but only when Parent reports this editor
        /// as active. An inactive editor leaves the proxy's displayed zoom unchanged.
        /// </summary>
        private void UpdateDisplayedZoom()
        {
            Tdoc doc = Parent;
            if (doc.IsEditorActive(this))
            {
                // ZoomScale reads the value from Canvas, so the proxy shows the canvas's scale,
                // not the string kept on Sheet.
                m_zoomProxy.SetDisplayedZoom(ZoomScale);
            }
        }

        /// <summary>
        /// Sheet keeps its zoom as a string, which can hold either a number or the zoom-to-page
        /// text. This property tells the two apart by string equality against
        /// CyZoomCommandProxy.ZoomToPageText.
        /// </summary>
        private bool ZoomedToPage
        {
            get
            {
                return Sheet.ZoomScale == CyZoomCommandProxy.ZoomToPageText;
            }
        }

        /// <summary>
        /// Reads come from Canvas as a float. Writes update Canvas first and then store the value's
        /// string form on Sheet.
        /// </summary>
        public float ZoomScale
        {
            get
            {
                return Canvas.ZoomScale;
            }
            set
            {
                Canvas.ZoomScale = value;
                // float.ToString() uses the current culture, so 1.5f is stored as "1.5" or "1,5"
                // depending on it. The write replaces whatever Sheet held before, including the
                // zoom-to-page text.
                Sheet.ZoomScale = value.ToString();
            }
        }
    }

}
