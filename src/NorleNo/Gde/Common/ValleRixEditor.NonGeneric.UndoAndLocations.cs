/*
 * Records undo entries, drives zooming of the active sheet, and turns document locations into
 * selected, zoomed or highlighted shapes for the editor. Every undo entry is pushed onto UndoStack
 * together with a fresh ValleRixUndoHelper, which remembers the sheet that was active at push
 * time. The zoom members act on the active sheet's canvas and copy the resulting scale into the
 * sheet's ZoomScale text, which holds ZoomToPageText instead of a number after ZoomToPage. For
 * navigation, HDLPathTranslator is registered for schematic, symbol and DEV extensions and
 * rewrites "hdlpath" locations as "shape" locations by walking the path through models. FindLocs
 * then resolves "shape" locations to shapes, which GoToLocs selects and zooms to, and which
 * ShowLocs and HideLocs highlight or unhighlight.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;
using NorleNo.Gde.Schematic;

namespace NorleNo.Gde.Common
{
    public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController, ICyZoomTarget, ICyLocDocument, ICyDocument, ICyLoadedFile
    {
        #region ICyLoadedFile Members
        /// <summary>
        /// Asks the framework's document manager for the restrictions on this editor, passing false
        /// as the second argument; the editor adds no restrictions of its own.
        /// </summary>
        public CyDocRestrictions GetRestrictions()
        {
            return Framework.DocumentManager.GetRestrictions(this, false);
        }
        #endregion //ICyLoadedFile Members

        #region Constants
        /// <summary>
        /// Taken from the system drag threshold and converted from Size to SizeF, so the minimum
        /// shape size follows the user's drag settings.
        /// </summary>
        private static readonly SizeF m_minShapeSize = SystemInformation.DragSize;
        protected static readonly CyStyle EditingStlye = new CyStyle(new Pen(Color.Black, 0.0f), null);
        public static readonly CyCommandID PropertiesId = CyCommandID.ObtainID(ValleRixResource.ShapeCategory, ValleRixResource.Properties);
        public static readonly CyCommandID ShapeId = CyCommandID.ObtainID(ValleRixResource.ShapeCategory, ValleRixResource.Shape);
        /// <summary>
        /// Combines the schematic editor factory's type name, the app plugin's guid and a fixed
        /// label; as a static initializer it runs when the class is first used, so the app plugin
        /// must already be available then.
        /// </summary>
        public static readonly CyUniqueID dataSheetImageId = new CyUniqueID(typeof(CySchematicEditorFactory).Name, ValleRixPlugin.GetAppPlugin().PluginInfo.Guid, "data sheet images");
        #endregion //Constants

        #region Static Members
        private static int m_editorIDCount = 0;
        #endregion //Static Members

        #region Properties
        /// <summary>
        /// Reads the undo stack's own session flag; the editor keeps no copy of this state.
        /// </summary>
        public bool IsInSession
        {
            get
            {
                return UndoStack.IsInSession;
            }
        }
        #endregion //Properties

        #region Signal/Net Colorize Helper Classes
        private enum FlipType
        {
            HORIZONTAL,
            VERTICAL,
        };
        #endregion //Signal/Net Colorize Helper Classes

        public delegate void RbrRouterCallback(RubberBandRouter.CyRbrRoute route);

        /// <summary>
        /// A new helper is built for each pushed undo entry and captures the sheet that was active
        /// at push time. Whenever the undo stack calls any of its three callbacks, the helper makes
        /// that sheet active again on the editor. If the captured sheet is null, the active sheet
        /// is left unchanged.
        /// </summary>
        public class ValleRixUndoHelper : ICyUndoHelper
        {
            public ValleRixUndoHelper(ValleRixEditor editor, CySheet activeSheet)
            {
                m_editor = editor;
                m_activeSheet = activeSheet;
            }

            private ValleRixEditor m_editor;
            private CySheet m_activeSheet;

            #region ICyUndoHelper Members

            public void DoingUndoInsert()
            {
                if (m_activeSheet != null)
                {
                    m_editor.ActiveSheet = m_activeSheet;
                }
            }

            public void DoingUndoRemove()
            {
                if (m_activeSheet != null)
                {
                    m_editor.ActiveSheet = m_activeSheet;
                }
            }

            public void DoingUndoModify()
            {
                if (m_activeSheet != null)
                {
                    m_editor.ActiveSheet = m_activeSheet;
                }
            }

            #endregion //ICyUndoHelper Members
        }

        #region Undo methods
        /// <summary>
        /// Wraps UndoStack in a ValleRixSessionScope; callers dispose the returned object to close
        /// the scope, for example with a using block.
        /// </summary>
        public IDisposable CreateUndoSessionScope()
        {
            return new ValleRixSessionScope(UndoStack);
        }

        /// <summary>
        /// The shape's Tag must be a CyCarton. Any other Tag, or a null Tag, makes carton null, and
        /// reading UndoObj then throws NullReferenceException. The carton's undo object is passed
        /// to the overload below.
        /// </summary>
        public void StartingUndoableModify(CyShape shape)
        {
            CyCarton carton = shape.Tag as CyCarton;
            ICyUndoObj undoObj = carton.UndoObj;
            StartingUndoableModify(undoObj);
        }

        /// <summary>
        /// Records a modify entry for the object, paired with a helper that holds the current
        /// active sheet. FinishedUndoableModify does nothing, so the entry is complete once this
        /// call returns.
        /// </summary>
        public void StartingUndoableModify(ICyUndoObj undoObj)
        {
            UndoStack.PushModify(undoObj, new ValleRixUndoHelper(this, ActiveSheet));
        }

        public void FinishedUndoableModify()
        {
            // do nothing.
        }

        /// <summary>
        /// Pushes the object onto the UndoStack.  PushRemove automatically tells the destination document that we're doing an "Undo Remove"
        /// So we shouldn't have to tell the destination document that it's being removed.
        /// </summary>
        /// <param name="obj">Object to remove.</param>
        /// <seealso cref="PushInsert(ICyUndoObj)"/>
        public virtual void PushRemove(ICyUndoObj obj)
        {
            // The current IsModified value is stored with the entry, alongside a helper that
            // captures the active sheet.
            UndoStack.Push(CyUndoAction.uaRemove, obj, this.IsModified, new ValleRixUndoHelper(this, ActiveSheet));
        }

        /// <summary>
        /// Pushes the object onto the UndoStack.  PushInsert automatically tells the destination document that we're doing an "Undo Insert"
        /// So we shouldn't have to tell the destination document that it's being inserted.
        /// </summary>
        /// <param name="obj">Object to insert.</param>
        /// <seealso cref="PushRemove(ICyUndoObj)"/>
        public virtual void PushInsert(ICyUndoObj obj)
        {
            // Identical to PushRemove except that the entry is recorded as uaInsert.
            UndoStack.Push(CyUndoAction.uaInsert, obj, this.IsModified, new ValleRixUndoHelper(this, ActiveSheet));
        }
        #endregion //Undo methods

        #region Editing
        public void PutAnnotationInEditMode(CyAnnotation annotation)
        {
            // The interaction mode is set first. The annotation is then handed to the shared
            // annotation editing tool, with AttemptAndCommitTextEditForAnnTool as its callback.
            InteractionMode = CyInteractionMode.EditingTextShape;
            // perform the edit
            CyAnnotationEditingTool.Instance.StartEdit(annotation, AttemptAndCommitTextEditForAnnTool);
        }
        #endregion //Editing

        #region IDrateZaupporter Members
        /// <summary>
        /// A shape command is valid only when the shape's Tag is a carton, this editor is the
        /// framework's selected document, and the carton lives on the active sheet. The shape must
        /// also be selected and must be the only selected shape on that sheet's canvas. For
        /// example, with two shapes selected SelectedShapesCount is 2, so the result is false even
        /// for one of them.
        /// </summary>
        public bool IsCommandValid(IValleRixShape shape)
        {
            CyCarton carton = shape.Shape.Tag as CyCarton;
            return carton != null 
                && Framework.SelectedDocument == this 
                && ActiveSheet == carton.Sheet
                && shape.Shape.Selected
                && ActiveSheet.Canvas.SelectedShapesCount == 1
                && (!(shape.Shape is CyWireShape) && !(shape.Shape is CyTermShape)
                    || (true));
        }
        #endregion //IDrateZaupporter Members
        #region ICyDocEditor Members
        public WellaTo DesignerFramework
        {
            get { return Framework; }
        }
        #endregion //ICyDocEditor Members

        #region ICyZoomTarget Members
        #region Zoom & Pan helpers
        /// <summary>
        /// True when the active sheet's stored ZoomScale text equals ZoomToPageText, the marker
        /// that ZoomToPage writes instead of a number. After any numeric zoom the text holds a
        /// number, so this returns false.
        /// </summary>
        protected bool ActiveSheetZoomedToPage
        {
            get
            {
                CySheet sheet = ActiveSheet;
                return sheet.ZoomScale == CyZoomCommandProxy.ZoomToPageText;
            }
        }
        /// <summary>
        /// Get/Set zoom scale
        /// </summary>
        public float ZoomScale
        {
            get
            {
                CySheet sheet = Model.ActiveSheet;
                CyCanvas canvas = sheet.Canvas;
                return canvas.ZoomScale;
            }
            // Updates the canvas scale and also stores the value as text on the sheet, keeping the
            // sheet's saved zoom in step with the canvas.
            set
            {
                CySheet sheet = Model.ActiveSheet;
                CyCanvas canvas = sheet.Canvas;
                canvas.ZoomScale = value;
                sheet.ZoomScale = value.ToString();
            }
        }
        /// <summary>
        /// Takes the union of the selected shapes' maximum display bounds and converts it from
        /// world to client coordinates before calling ZoomTo. The proxy's minimum and maximum
        /// percentages limit the zoom. IsZoomCommandValid enables the zoom-to-selection command
        /// only when at least one shape is selected.
        /// </summary>
        public void ZoomToSelection()
        {
            CySheet sheet = Model.ActiveSheet;
            CyCanvas canvas = sheet.Canvas;
            RectangleF selectionBounds = CyShape.UnionMaxDisplayBounds(canvas.SelectedShapes);
            RectangleF zoomRect = canvas.WorldToClient(selectionBounds);
            canvas.ZoomTo(zoomRect, m_zoomProxy.MinZoomPercent, m_zoomProxy.MaxZoomPercent);
            sheet.ZoomScale = canvas.ZoomScale.ToString();
        }
        /// <summary>
        /// Fits the page within the proxy's percentage limits and stores ZoomToPageText on the
        /// sheet rather than a number; ActiveSheetZoomedToPage tests for that marker.
        /// </summary>
        public void ZoomToPage()
        {
            CySheet sheet = Model.ActiveSheet;
            CyCanvas canvas = sheet.Canvas;
            canvas.ZoomToFit(m_zoomProxy.MinZoomPercent, m_zoomProxy.MaxZoomPercent);
            sheet.ZoomScale = CyZoomCommandProxy.ZoomToPageText;
        }
        public void ZoomInToPoint(PointF clientPoint)
        {
            CySheet sheet = Model.ActiveSheet;
            CyCanvas canvas = sheet.Canvas;
            // Multiplies the current scale by the proxy's step factor, then clamps it to the
            // proxy's scale range. For example, with a factor of 2 and a maximum of 4, a scale of
            // 3 becomes 6 and is then clamped to 4.
            float newZoomScale = canvas.ZoomScale * m_zoomProxy.ZoomInOutFactor;

            if(newZoomScale < m_zoomProxy.MinZoomScale)
            {
                newZoomScale = m_zoomProxy.MinZoomScale;
            }
            if(newZoomScale > m_zoomProxy.MaxZoomScale)
            {
                newZoomScale = m_zoomProxy.MaxZoomScale;
            }

            canvas.ZoomScale = newZoomScale;
            // Builds a client-sized rectangle at the given point. The scale times 100 is passed as
            // both the minimum and the maximum percent, which pins ZoomTo to the already clamped
            // scale so it cannot choose a different one.
            RectangleF rect = new CyRectangleF(clientPoint, this.ClientSize.Width, this.ClientSize.Height).RectangleF;

            canvas.ZoomTo(rect, canvas.ZoomScale * 100, canvas.ZoomScale * 100);
            // The new scale is copied both to the sheet's stored text and to the proxy's displayed
            // zoom, so each shows the clamped value.
            sheet.ZoomScale = canvas.ZoomScale.ToString();
            m_zoomProxy.SetDisplayedZoom(canvas.ZoomScale);
        }
        public void ZoomOutToPoint(PointF clientPoint)
        {
            CySheet sheet = Model.ActiveSheet;
            CyCanvas canvas = sheet.Canvas;
            // Divides by the same factor that ZoomInToPoint multiplies by, so one step in and one
            // step out return to the start unless a clamp intervened. For example, a scale of 0.5
            // with a factor of 2 becomes 0.25, and is raised to MinZoomScale if 0.25 is below it.
            float newZoomScale = canvas.ZoomScale / m_zoomProxy.ZoomInOutFactor;

            if(newZoomScale < m_zoomProxy.MinZoomScale)
            {
                newZoomScale = m_zoomProxy.MinZoomScale;
            }
            if(newZoomScale > m_zoomProxy.MaxZoomScale)
            {
                newZoomScale = m_zoomProxy.MaxZoomScale;
            }

            canvas.ZoomScale = newZoomScale;
            RectangleF rect = new CyRectangleF(clientPoint, this.ClientSize.Width, this.ClientSize.Height).RectangleF;

            canvas.ZoomTo(rect, canvas.ZoomScale * 100, canvas.ZoomScale * 100);
            sheet.ZoomScale = canvas.ZoomScale.ToString();
            m_zoomProxy.SetDisplayedZoom(canvas.ZoomScale);
        }
        public bool IsZoomCommandValid(CyCommandID id)
        {
            // Zoom commands apply only when this editor is, by reference, the framework's selected
            // document. Zoom to selection additionally needs at least one selected shape on the
            // active sheet's canvas.
            bool valid = ReferenceEquals(Framework.SelectedDocument, this);
            if (valid && id == WellaTo.ViewZoomToSelection) {
                return ActiveSheet.Canvas.SelectedShapesCount > 0;
            }
            return valid;
        }
        #endregion //Zoom & Pan helpers
        #endregion //ICyZoomTarget Members

        #region IDrateZaupporter Members

        public virtual ICyShapePreferences ShapePreference
        {
            get
            {
                return GarreTecShapePreferences.ShapePreference;
            }
        }

        #endregion //IDrateZaupporter Members

        #region HDLPath See Source
        /// <summary>
        /// Models listed in the translator registry take precedence. Otherwise a ".cysch" ending
        /// selects the schematic factory and a ".cysym" ending selects the symbol factory, and any
        /// other name yields null. The ending test is case sensitive, so ".CYSCH" returns null
        /// unless the name is in the registry.
        /// </summary>
        private static CySsModel HDLPathFindModel(string canonicalName)
        {
            CySsModel model;
            if (GarreTecFactory.GetAppPlugin().LookupTranslatorRegistry(canonicalName, out model))
            {
                return model;
            }
            if (canonicalName.EndsWith(".cysch"))
            {
                return GarreTecFactory.GetAppPlugin().SchematicFactory.Acquire(canonicalName);
            }
            if (canonicalName.EndsWith(".cysym"))
            {
                return GarreTecFactory.GetAppPlugin().SymbolFactory.Acquire(canonicalName);
            }
            return null;
        }
        /// <summary>
        /// Looks up the block master for the instance's block name under the model's block
        /// selector. Only when that master has a schematic representation is its file loaded
        /// through HDLPathFindModel. A missing master, a missing representation, or a loaded model
        /// that is not a CySchematic all give null.
        /// </summary>
        private static CySchematic HDLPathFindChildSchematic(CySsModel mod, CyInst inst)
        {
            CyLibrary lib = mod.Library;
            CyBlockMaster bm = lib.GetBlockMaster(inst.BlockName, mod.BlockSelector);
            if (bm != null && bm.HasRepresentation(CyBlockRepTypeEnum.SCH))
            {
                // now we can get the schematic file, and return it in a new location.
                string filename = bm.GetFileName(CyBlockRepTypeEnum.SCH);
                return HDLPathFindModel(filename) as CySchematic;
            }
            return null;
        }

        /// <summary>
        /// Passes every location that is not "hdlpath" through unchanged. An "hdlpath" FileLoc is
        /// read as a slash-separated path, walked from the model named by FileName. Each segment is
        /// matched against the current model's signals, terminals and instances, and an instance
        /// with a child schematic moves the walk into that schematic. One location can yield
        /// several results or none.
        /// </summary>
        public static List<CyDocLoc> HDLPathTranslator(List<CyDocLoc> locs)
        {
            List<CyDocLoc> result = new List<CyDocLoc>();
            foreach (CyDocLoc loc in locs)
            {
                if (loc.NameSpace != "hdlpath")
                {
                    result.Add(loc);
                    continue;
                }
                CySsModel mod = HDLPathFindModel(loc.FileName);
                // For example, FileLoc "u1/u2/clk" splits into three segments. If u1 and u2 are
                // instances whose blocks have schematics, the walk descends twice and matches clk
                // in the innermost schematic.
                string[] names = loc.FileLoc.Split('/');
                int idx = 0;
                foreach (string name in names)
                {
                    if (mod == null)
                    {
                        break;
                    }
                    
                    ++idx;
                    // notLast is false only for the final segment; it decides whether a matched
                    // instance is descended into or reported.
                    bool notLast = idx < names.Length;
                    
                    // if we're in a symbol, we have to be a Term, thus it HAS to be a base name.
                    if (mod is CySymbol)
                    {
                        CySymbol sym = mod as CySymbol;

                        CySignal sig = null;
                        // Only a normal base name is looked up as a signal; any other name goes
                        // straight to the net-name terminal lookup below.
                        if (GarreTecName.IsNormalBaseName(name))
                        {
                            sig = mod.FindSignal(name);
                        }

                        // A signal match means the segment names a symbol terminal, and the walk
                        // ends there. If the symbol has no terminal with that base name, the walk
                        // still ends, with nothing added.
                        if (sig != null)
                        {
                            CySymbolTerminal symterm = sym.GetTerminalByBaseName(name);
                            if (symterm == null)
                            {
                                break;
                            }
                            result.Add(new CyDocLoc(mod.FileName, "shape", symterm.TermShape.ShapeName, "SymTerm: " + name));
                            break;
                        }
                        else
                        {
                            // A name that is not a normal net name is skipped, and the walk moves
                            // to the next segment with the same model.
                            if (GarreTecName.IsNormalNetName(name) == false)
                            {
                                continue;
                            }
                            CySymbolTerminal symterm;
                            if (sym.TryGetTerminal(name, out symterm))
                            {
                                result.Add(new CyDocLoc(mod.FileName, "shape", symterm.TermShape.ShapeName, "SymTerm: " + name));
                                break;
                            }
                        }

                    }

                    if (mod is CySchematic)
                    {
                        CySchematic sch = mod as CySchematic;

                        // if we're in a schematic, then we could be non-normal.
                        CySignal sig = null;
                        if (GarreTecName.IsNormalBaseName(name))
                        {
                            sig = mod.FindSignal(name);
                        }

                        // A signal match adds one location for every connectable in every segment
                        // of the signal. Each is labelled with its user base name, or with its
                        // shape name in angle brackets when there is none. A schematic terminal
                        // with the same base name is added last if present, and the walk stops
                        // either way.
                        if (sig != null)
                        {
                            // if we're jumping to a bus base name, display all its shapes.
                            foreach (CySigSeg sigseg in sig.SigSegs)
                            {
                                foreach (ICyConnectable connectable in sigseg.Connectables)
                                {
                                    result.Add(new CyDocLoc(mod.FileName, "shape", connectable.ShapeName, (connectable.UserName != null && connectable.UserName.BaseName != null) ? connectable.UserName.BaseName : String.Format("<{0}>", connectable.ShapeName)));
                                }
                            }

                            CySchematicTerminal schterm = sch.GetTerminalByBaseName(name);
                            if (schterm == null)
                            {
                                break;
                            }
                            result.Add(new CyDocLoc(mod.FileName, "shape", schterm.TermShape.ShapeName, "SchTerm: " + name));
                            break;
                        }                      
                        else
                        {
                            // Without a signal match, the segment is tried first as a terminal net
                            // name and then as an instance name. A segment matching neither leaves
                            // the model unchanged, and the walk continues with the next segment.
                            CySchematicTerminal schterm = null;
                            if (GarreTecName.IsNormalNetName(name))
                            {
                                schterm = sch.GetTerminal(name);
                            }
                            if (schterm != null)
                            {
                                result.Add(new CyDocLoc(mod.FileName, "shape", schterm.TermShape.ShapeName, "SchTerm: " + name));
                                break;
                            }

                            CyInst newInst = sch.GetInstByName(name);
                            if (newInst != null)
                            {
                                // A non-final instance whose block has a child schematic moves the
                                // walk into that schematic. An instance without one, or an
                                // instance in the final segment, is reported as its carton's shape
                                // and ends the walk.
                                if (notLast)
                                {
                                    // this could be a component
                                    CySchematic newMod = HDLPathFindChildSchematic(mod, newInst);
                                    if (newMod != null)
                                    {
                                        mod = newMod;
                                        continue;
                                    }
                                    else
                                    {
                                        // we'll just stop here, we're at a component and we're done.
                                        result.Add(new CyDocLoc(mod.FileName, "shape", newInst.Carton.ShapeName, "Inst: " + name));
                                        break;
                                    }
                                }
                                else
                                {
                                    result.Add(new CyDocLoc(mod.FileName, "shape", newInst.Carton.ShapeName, "Inst: " + name));
                                    break;
                                }

                            }

                        }
                    }
                }
            }
            return result;
        }
        #endregion HDLPath See Source

        #region ICyDocLocEditor Members

        /// <summary>
        /// Registers the same HDLPathTranslator for the schematic, symbol and DEV representation
        /// extensions.
        /// </summary>
        public static void RegisterTranslators()
        {
            CyDocLocTranslator.GetInstance().RegisterTranslator(CyBlockRepTypeInfo.GetExtn(CyBlockRepTypeEnum.SCH), new CyDocLocTranslator.Translator(HDLPathTranslator));
            CyDocLocTranslator.GetInstance().RegisterTranslator(CyBlockRepTypeInfo.GetExtn(CyBlockRepTypeEnum.SYM), new CyDocLocTranslator.Translator(HDLPathTranslator));
            CyDocLocTranslator.GetInstance().RegisterTranslator(CyBlockRepTypeInfo.GetExtn(CyBlockRepTypeEnum.DEV), new CyDocLocTranslator.Translator(HDLPathTranslator));
        }


        /// <summary>
        /// Resolves only "shape" locations, looking each one up by shape name in the model.
        /// Locations in other namespaces and names with no matching shape are dropped; duplicate
        /// locations give duplicate shapes.
        /// </summary>
        private List<CyShape> FindLocs(List<CyDocLoc> locations)
        {
            List<CyShape> shapes = new List<CyShape>();
            foreach (CyDocLoc loc in locations)
            {
                switch (loc.NameSpace)
                {
                    case "shape":
                        CyShape shape = Model.GetShape(loc.FileLoc);
                        if (shape != null)
                        {
                            shapes.Add(shape);
                        }
                        break;
                }
            }
            return shapes;
        }

        /// <summary>
        /// Make these shapes selected and zoom to them, switching to their sheet if none is on the active sheet.
        /// </summary>
        /// <param name="locations"></param>
        public void GoToLocs(List<CyDocLoc> locations)
        {
            // this clears the selection for all sheets,
            // we want to go to this location,
            // clear out any selections first (only matters for the cross-sheet case,
            // but it's just cleaner to clear all in this and the editor jump).
            foreach (CySheet sheet in Model.SheetMgr.Sheets)
            {
                if (sheet.Canvas != null)
                {
                    sheet.Canvas.ClearSelectedItems();
                }
            }
            


            // onCurrentSheet is cleared as soon as any found shape lies on the active sheet, and
            // the editor then stays where it is. destSheet keeps the first other sheet seen, and
            // it becomes active only when no found shape lies on the active sheet.
            bool onCurrentSheet = true;
            CySheet destSheet = null;
            List<CyShape> shapes = FindLocs(locations);
            CyDictionary<CyCanvas, List<CyShape>> shapesByCanvas = new CyDictionary<CyCanvas, List<CyShape>>();
            foreach (CyShape shape in shapes)
            {
                CyShape disp = shape;
                // Nested shapes are replaced by their topmost parent, so selection and zoom act on
                // top-level shapes. Several found shapes under one parent add that parent more
                // than once.
                while (disp.Parent != null)
                {
                    disp = disp.Parent;
                }
                if (disp.Canvas != null)
                {
                    // Each top-level shape is passed to its own canvas's SetSelectedItems with
                    // CySelectionTypes.NONE.
                    disp.Canvas.SetSelectedItems(CySelectionTypes.NONE, disp);

                    CyCarton carton = disp.Tag as CyCarton;
                    if (carton != null)
                    {
                        if (carton.Sheet == Model.SheetMgr.ActiveSheet)
                        {
                            onCurrentSheet = false;
                        }
                        else if (destSheet == null)
                        {
                            destSheet = carton.Sheet;
                        }
                    }
                    // Shapes are grouped per canvas so that each canvas is zoomed once to all of
                    // its shapes.
                    if (!shapesByCanvas.ContainsKey(disp.Canvas))
                    {
                        shapesByCanvas[disp.Canvas] = new List<CyShape>();
                    }
                    shapesByCanvas[disp.Canvas].Add(disp);
                }
            }
            if (destSheet != null)
            {
                if (onCurrentSheet)
                {
                    ActiveSheet = destSheet;
                }
            }
            foreach (CyCanvas canvas in shapesByCanvas.Keys)
            {
                // Zooms using the proxy's minimum scale and the canvas's current scale as the two
                // limits passed, then reports the resulting scale to the proxy.
                canvas.ZoomToShapes(shapesByCanvas[canvas].ToArray(), true, m_zoomProxy.MinZoomScale, canvas.ZoomScale);

                // Inform zoom state info about new minimum zoom scale
                m_zoomProxy.SetDisplayedZoom(canvas.ZoomScale);
            }
        }

        /// <summary>
        /// Sets HasHighlight to the given status on each found shape that implements
        /// ICyModelHighlightShape; other shapes and unresolved locations are ignored. ShowLocs
        /// passes true and HideLocs passes false.
        /// </summary>
        private void SetShowStatus(List<CyDocLoc> locations, bool status)
        {
            List<CyShape> shapes = FindLocs(locations);
            foreach (CyShape shape in shapes)
            {
                if (shape is ICyModelHighlightShape)
                {
                    (shape as ICyModelHighlightShape).HasHighlight = status;
                }
            }
        }

        public void ShowLocs(List<CyDocLoc> locations)
        {
            // find the shape.
            SetShowStatus(locations, true);
        }

        public void HideLocs(List<CyDocLoc> locations)
        {
            SetShowStatus(locations, false);
        }
        public void GoToLocRange(CyDocLoc begin,CyDocLoc end)
        {
            // what would this mean?
        }


        /// <summary>
        /// Runs the same loop as the start of GoToLocs; sheets without a canvas are skipped.
        /// </summary>
        public void ClearSelections()
        {
            // this clears the selection for all sheets,
            // we want to go to this location,
            // clear out any selections first (only matters for the cross-sheet case,
            // but it's just cleaner to clear all in this and the editor jump).
            foreach (CySheet sheet in Model.SheetMgr.Sheets)
            {
                if (sheet.Canvas != null)
                {
                    sheet.Canvas.ClearSelectedItems();
                }
            }
        }
        #endregion


        #region ICyPasteHelperController Members

        /// <summary>
        /// Explicit interface implementation that exposes the control's own ClientRectangle to the
        /// paste helper.
        /// </summary>
        Rectangle ICyPasteHelperController.ClientRectangle
        {
            get { return ClientRectangle; }
        }

        #endregion
    }
}
