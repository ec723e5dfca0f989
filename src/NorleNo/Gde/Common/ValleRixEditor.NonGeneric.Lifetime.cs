/*
 * Hosts a multi-sheet drawing editor inside a document window, and this part covers the editor's
 * creation, loading, event wiring and teardown. The constructor builds a bottom tab strip whose
 * page tags hold sheets, and a vertical tool palette. It records the file's last write time,
 * registers the editor's command handlers with the framework, and subscribes to framework and
 * settings events. It also prepares cursors, paste lists and rubber-banding state. Load builds an
 * editor and passes it through PerformLoad, which returns null and closes the document if loading
 * fails. Dispose destroys the cursor icon handles and, for a user call, removes the framework and
 * settings subscriptions and disposes the owned controls.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.TabStrip;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base.Controls.CyCommonPropertyControl;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Ds.CyClipboard;
using NorleNo.Common.DsSchematic;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Transport;
using NorleNo.Framework;
using NorleNo.Gde.Schematic;
#endregion

namespace NorleNo.Gde.Common
{
    public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController, ICyZoomTarget, ICyLocDocument, ICyDocument, ICyLoadedFile
    {
        /// <summary>
        /// Protected, so outside callers go through the static Load below. The mode argument is
        /// only stored. shortName and canonicalName set the document's names, and canonicalName
        /// also supplies the file timestamp.
        /// </summary>
        protected ValleRixEditor(WellaTo framework, string mode, string shortName, string canonicalName)
            : base(framework)
        {
            m_depDeadZoneRect = CyRectangleF.Empty;
            m_designPaletteLinks = new List<BarCommandLink>();

            m_rbrLatestMoveDataConsumed = true;

            m_dispatchMap = new CyDictionary<CyCommandID,CyIsValidDispatch>();
            // Post-increment: this editor takes the counter's current value and the counter moves
            // on by one, so the next editor gets a value one higher. The tool command names below
            // append EditorID, which gives each open editor its own set of tool IDs.
            m_editorID          = m_editorIDCount++;

            m_moveEventCount = 0;

            m_mode = mode;

            // Model stays null after construction. The clipboard handler checks for that, but
            // several other handlers below dereference Model or ActiveSheet directly and assume a
            // model has been set by then.
            m_model                         = null;
            m_undoStack                     = null;

            m_leftButtonDownHappenedInEditor= false;
            m_arrowKeysDown                 = Keys.None;
            m_propertiesToDisplay           = true;

            DateTime timeStamp;
            // Uses the file's last write time when the lookup succeeds, and otherwise the current
            // time, for example when the file cannot be read.
            CyErr err = CyFile.GetLastWriteTime(canonicalName, out timeStamp);
            if (err.IsOk)
            {
                m_timeStamp = timeStamp;
            }
            else
            {
                m_timeStamp = DateTime.Now;
            }

            // One page per sheet: the handlers below read each page's Tag as a CySheet. Tabs sit
            // at the bottom and the strip fills the window.
            m_pages                                         = new CyTabStrip();
            m_pages.TabAlignment                            = TabStripTabAlignment.Bottom;
            m_pages.Dock                                    = DockStyle.Fill;

            m_pages.AutoSelectTabOnDragOver                 = true;
            m_pages.SingleTabVisible                        = false;
            // With internal drag-drop on, the user can reorder tabs, and each move raises
            // TabStripPageTabMoved. That handler mirrors the new order into the model's sheet
            // list.
            m_pages.AutoInternalDragDrop                    = true;

            Controls.Add(m_pages);

            m_pages.SelectionChanged                        += new TabStripPageEventHandler(m_pages_SelectionChanged);
            m_pages.TabStripPageTabMoved                    += new TabStripPageEventHandler(m_pages_TabStripPageTabMoved);

			GdeSettings.PreferencesChangedEvent             += new EventHandler(PreferencesChanged);
            S3DbSettings.PreferencesChangedEvent            += new EventHandler(PreferencesChanged);

            // The image strip key combines the factory type name, the plugin's GUID and a fixed
            // label. The drawing images are added to the framework's image strips under that key.
            m_shapeDrawingID = new CyUniqueID(typeof(ValleRixEditorFactory).Name, ValleRixPlugin.GetAppPlugin().PluginInfo.Guid, "Shape Drawing images");
            framework.ImageStrips.Add(m_shapeDrawingID, ValleRixResource.DrawingImages);

            m_designPalette                                 = new CyToolBar(framework);
            m_designPalette.Dock                            = DockStyle.Left;
            m_designPalette.Orientation                     = Orientation.Vertical;
            m_designPalette.BringToFront();
            m_designPalette.Enabled                         = true;
            m_designPalette.Visible                         = true;
            Controls.Add(m_designPalette);

            // The tool IDs must exist before FillDesignPalette runs and before the registrations
            // further down, because both use these fields.
            m_rectangleToolId       = CyCommandID.ObtainID("GDE", "rectangle tool" + EditorID);
            m_ellipseToolId         = CyCommandID.ObtainID("GDE", "ellipse tool" + EditorID);
            m_lineToolId            = CyCommandID.ObtainID("GDE", "line tool" + EditorID);
            m_annotationToolId      = CyCommandID.ObtainID("GDE", "text tool" + EditorID);
            m_arcToolId             = CyCommandID.ObtainID("GDE", "arc tool" + EditorID);
            m_pictureToolId         = CyCommandID.ObtainID("GDE", "picture tool" + EditorID);
            m_selectionToolId       = CyCommandID.ObtainID("GDE", "selection tool" + EditorID);

            FillDesignPalette(framework, m_designPalette);

            ShortName                                       = shortName;
            CanonicalName                                   = canonicalName;

            // A new editor starts in the Ready interaction mode with normal element adding.
            m_interactionMode                               = CyInteractionMode.Ready;
            DepAddMode                                      = CyAddElementsMode.Normal;

            AllowDrop                                       = true;
            // The proxy is given this editor as its zoom target. The tab and document selection
            // handlers push the displayed zoom to it, and Dispose disposes it.
            m_zoomProxy                                     = new CyZoomCommandProxy(Framework, this);

            Framework.SelectedDocumentChanged               += new EventHandler<CyDocumentChangedEventArgs>(m_framework_SelectedDocumentChanged);

            // Each registration names this editor as owner. Several IDs share one handler: the
            // three fill commands all go to FillColorsOrNoFillClicked, and the three line commands
            // all go to LineColorsOrNoLineClicked.
            Framework.RegisterCommandHandler(ValleRixPlugin.BringToFrontId, this, new EventHandler<CyCommandClickedEventArgs>(BringToFrontClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.SendToBackId, this, new EventHandler<CyCommandClickedEventArgs>(SendToBackClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.RotateLeftId, this, new EventHandler<CyCommandClickedEventArgs>(RotateLeftClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.RotateRightId, this, new EventHandler<CyCommandClickedEventArgs>(RotateRightClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FlipVerticalId, this, new EventHandler<CyCommandClickedEventArgs>(FlipVerticalClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FlipHorizontalId, this, new EventHandler<CyCommandClickedEventArgs>(FlipHorizontalClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FillColorsId, this, new EventHandler<CyCommandClickedEventArgs>(FillColorsOrNoFillClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FillColorId, this, new EventHandler<CyCommandClickedEventArgs>(FillColorsOrNoFillClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.NoFillId, this, new EventHandler<CyCommandClickedEventArgs>(FillColorsOrNoFillClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.LineColorsId, this, new EventHandler<CyCommandClickedEventArgs>(LineColorsOrNoLineClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.LineColorId, this, new EventHandler<CyCommandClickedEventArgs>(LineColorsOrNoLineClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.NoLineId, this, new EventHandler<CyCommandClickedEventArgs>(LineColorsOrNoLineClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.CreateClosedShapeToolId, this, new EventHandler<CyCommandClickedEventArgs>(CreatePolygonToolClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.GroupShapesToolId, this, new EventHandler<CyCommandClickedEventArgs>(GroupShapesToolClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.UngroupShapesToolId, this, new EventHandler<CyCommandClickedEventArgs>(UngroupShapesToolClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignMenuId, this, new EventHandler<CyCommandClickedEventArgs>(AlignMenuClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesLeftId, this, new EventHandler<CyCommandClickedEventArgs>(AlignShapesLeftClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesCenterId, this, new EventHandler<CyCommandClickedEventArgs>(AlignShapesCenterClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesRightId, this, new EventHandler<CyCommandClickedEventArgs>(AlignShapesRightClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesTopId, this, new EventHandler<CyCommandClickedEventArgs>(AlignShapesTopClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesMiddleId, this, new EventHandler<CyCommandClickedEventArgs>(AlignShapesMiddleClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesBottomId, this, new EventHandler<CyCommandClickedEventArgs>(AlignShapesBottomClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.SelectMenuId, this, new EventHandler<CyCommandClickedEventArgs>(SelectMenuClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.SelectShapeId, this, new EventHandler<CyCommandClickedEventArgs>(SelectShapeClicked), true);

            // Standard print and edit commands from the shared command set are routed to this
            // editor's own handlers.
            Framework.RegisterCommandHandler(CyCommandIDs.FilePrint, this, new EventHandler<CyCommandClickedEventArgs>(PrintFileClicked), true);
            Framework.RegisterCommandHandler(CyCommandIDs.FilePrintPreview, this, new EventHandler<CyCommandClickedEventArgs>(PrintPreviewClicked), true);
            Framework.RegisterCommandHandler(CyCommandIDs.PrintPageSetup, this, new EventHandler<CyCommandClickedEventArgs>(PrintPageSetupClicked), true);

            Framework.RegisterCommandHandler(CyCommandIDs.EditCopy, this, new EventHandler<CyCommandClickedEventArgs>(CopyClicked), true);
            Framework.RegisterCommandHandler(CyCommandIDs.EditPaste, this, new EventHandler<CyCommandClickedEventArgs>(PasteClicked), true);
            Framework.RegisterCommandHandler(CyCommandIDs.EditCut, this, new EventHandler<CyCommandClickedEventArgs>(CutClicked), true);
            Framework.RegisterCommandHandler(CyCommandIDs.EditDelete, this, new EventHandler<CyCommandClickedEventArgs>(DeleteClicked), true);
            Framework.RegisterCommandHandler(CyCommandIDs.EditSelectAll, this, new EventHandler<CyCommandClickedEventArgs>(SelectAllClicked), true);
            Framework.RegisterCommandHandler(CyCommandIDs.EditUndo, this, new EventHandler<CyCommandClickedEventArgs>(UndoClicked), true);
            Framework.RegisterCommandHandler(CyCommandIDs.EditRedo, this, new EventHandler<CyCommandClickedEventArgs>(RedoClicked), true);

            // The per-editor palette tool IDs are registered for this editor without any click
            // delegate.
            Framework.RegisterCommandHandler(m_selectionToolId, this, (EventHandler<CyCommandClickedEventArgs>)null, true);
            Framework.RegisterCommandHandler(m_rectangleToolId, this, (EventHandler<CyCommandClickedEventArgs>)null, true);
            Framework.RegisterCommandHandler(m_ellipseToolId, this, (EventHandler<CyCommandClickedEventArgs>)null, true);
            Framework.RegisterCommandHandler(m_lineToolId, this, (EventHandler<CyCommandClickedEventArgs>)null, true);
            Framework.RegisterCommandHandler(m_annotationToolId, this, (EventHandler<CyCommandClickedEventArgs>)null, true);
            Framework.RegisterCommandHandler(m_arcToolId, this, (EventHandler<CyCommandClickedEventArgs>)null, true);
            Framework.RegisterCommandHandler(m_pictureToolId, this, (EventHandler<CyCommandClickedEventArgs>)null, true);

            // Font name and size share FontNameSizeClicked, and bold, italic and underline share
            // FontStyleCmdClicked. The three text alignment commands share AlignmentClicked.
            Framework.RegisterCommandHandler(ValleRixPlugin.FontId, this, new EventHandler<CyCommandClickedEventArgs>(FontNameSizeClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontSizeId, this, new EventHandler<CyCommandClickedEventArgs>(FontNameSizeClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontColorCommandId, this, new EventHandler<CyCommandClickedEventArgs>(FontClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontColorsCommandId, this, new EventHandler<CyCommandClickedEventArgs>(FontColorClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontBoldId, this, new EventHandler<CyCommandClickedEventArgs>(FontStyleCmdClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontItalicId, this, new EventHandler<CyCommandClickedEventArgs>(FontStyleCmdClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontUnderlineId, this, new EventHandler<CyCommandClickedEventArgs>(FontStyleCmdClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontLeftId, this, new EventHandler<CyCommandClickedEventArgs>(AlignmentClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontCenterId, this, new EventHandler<CyCommandClickedEventArgs>(AlignmentClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontRightId, this, new EventHandler<CyCommandClickedEventArgs>(AlignmentClicked), true);
            Framework.RegisterCommandHandler(ValleRixPlugin.FormatShapeId, this, new EventHandler<CyCommandClickedEventArgs>(FormatShapeClicked), true);
            Framework.RegisterCommandHandler(this.PropertiesId, this, new EventHandler<CyCommandClickedEventArgs>(PropertiesClicked), true);
           
            Framework.RegisterCommandHandler(ValleRixEditorFactory.CancelOperationId, this, new EventHandler<CyCommandClickedEventArgs>(CancelOperationClicked), true);

            // Unlike every registration above, these two calls omit the trailing true argument,
            // and they pass no click delegate.
            Framework.RegisterCommandHandler(ShapeId, this, (EventHandler<CyCommandClickedEventArgs>)null);
            Framework.RegisterCommandHandler(ValleRixEditorFactory.zoomMenuId, this, (EventHandler<CyCommandClickedEventArgs>)null);

            // Dispose removes these three framework subscriptions, together with
            // SelectedDocumentChanged and ClipboardContentsChanged.
            Framework.WindowFocusChange += new EventHandler<CyWindowFocusChangeEventArgs>(m_framework_windowFocusChange);
            Framework.Idle += new EventHandler(m_framework_Idle);
            Framework.DocumentManager.DocumentsSaved += new EventHandler(DocumentManager_DocumentsSaved);

            S3DbSettings.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);

            framework.ClipboardContentsChanged += new EventHandler(m_framework_ClipboardContentsChanged);

            // The helper wraps this editor's PrintDocument and is disposed only on the user path
            // of Dispose.
            m_printHelper   = new CyPrintDocumentHelper(PrintDocument);

            m_pendingPaste  = new List<NorleNo.Common.Db.GarreTec.ICyPastable>();

            m_pendingPasteShapes = new List<CyShape>();

            // Seeds the font colour dialog's custom colour slots from the saved settings.
            m_fontColorDialog = new ColorDialog();
            m_fontColorDialog.CustomColors = GdeSettings.CustomFontColors;

            // The raw icon handle is kept in a field so that Dispose can free it with DestroyIcon.
            // The Cursor built on the handle is disposed separately.
            m_xCursorPtr = ValleRixResource.CursorX.GetHicon();
            m_overConnectionPointCursor = new Cursor(m_xCursorPtr);
            // Both hover cursors are the same object, so disposing m_overConnectionPointCursor in
            // Dispose covers both.
            m_overTerminalCursor = m_overConnectionPointCursor;

            m_zoomIncursorPtr = ValleRixResource.ZoomIncursor.GetHicon();
            m_zoomInCursor = new Cursor(m_zoomIncursorPtr);

            m_zoomOutcursorPtr = ValleRixResource.ZoomOutCursor.GetHicon();
            m_zoomOutCursor = new Cursor(m_zoomOutcursorPtr);

            // Working lists for rubber-banding start empty and the manager starts null.
            // RbrIdleTimeout is a callback to RbrNoteNewRouteNeeded.
            m_rbrConnections        = new List<CyRbrAnchorPointPair>();
            m_rbrWiresToDrop        = new List<CyWireShape>();
            m_rbrInstObstacles      = new List<CyInstObstacle>();
            m_rbrWireObstacles      = new List<CyWireObstacle>();
            m_rbrRoutingResults     = new List<List<CyEdge>>();
            m_rbrManager            = null;
            RbrIdleTimeout          = new TimerCallback(this.RbrNoteNewRouteNeeded);

            // A non-balloon warning tooltip whose title is the rubber-banding error text. Dispose
            // disposes it.
            m_rbrToolTip            = new ToolTip();
            m_rbrToolTip.IsBalloon  = false;
            m_rbrToolTip.ShowAlways = true;
            m_rbrToolTip.ToolTipIcon = ToolTipIcon.Warning;
            m_rbrToolTip.ToolTipTitle = ValleRixResource.RubberBandingError;
            m_rbrToolTip.UseAnimation = true;
            m_rbrToolTip.UseFading = true;

            m_rbrManhattanPreview = new List<CyShape>();
            m_rbrRatsNestPreview = new List<CyShape>();
            m_rbrObstacleTable = new CyDictionary<CyShape, uint>();

            // Rubber-banding defaults are read from the settings once, here. These lines do not
            // re-read them when preferences change later.
            m_rbrUseRbrByDefault = (S3DbSettings.SchematicRubberBanding == CyRubberBandingOffOn.On);
            m_rbrPreviewManhattanColor = S3DbSettings.SchematicRubberBandingManhattanColor;
            m_rbrPreviewRatsNestColor = S3DbSettings.SchematicRubberBandingRatsNestColor;
            m_rbrSavedCursor = Cursors.Default;
            m_rbrErrorString = String.Empty;

            m_selectedShapes = new List<CyShape>();

            // The Control key is stored as the rubber-banding toggle key.
            m_rbrToggleKeyCode = Keys.ControlKey;
        }

        /// <summary>
        /// Moves the tab's sheet in the model from its old SheetIndex to the tab's new position, so
        /// the model's sheet order matches the tab order. For example, dragging the third tab to
        /// the front calls MoveSheetTo(2, 0).
        /// </summary>
        private void m_pages_TabStripPageTabMoved(object sender, TabStripPageEventArgs e)
        {
            CySheet sheet = (CySheet)e.TabStripPage.Tag;
            int i = sheet.SheetIndex;
            m_model.SheetMgr.MoveSheetTo(i, m_pages.Pages.IndexOf(e.TabStripPage));
        }

        private void m_framework_windowFocusChange(object sender, CyWindowFocusChangeEventArgs e)
        {
            // Acts only when this editor is the window that lost focus. Any in-progress text edit
            // is committed before the mode drops back to Ready.
            if (object.ReferenceEquals(e.LastFocusedWindow, this))
            {
                // When we aren't editing we always go back to the ready state
                if (InteractionMode == CyInteractionMode.EditingTextShape)
                {
                    AttemptCommitTextEdit();
                }
                InteractionMode = CyInteractionMode.Ready;
            }
        }

        /// <summary>
        /// Any clipboard change invalidates paste state on every sheet. The sheet recorded as the
        /// copy source also loses its original-location flag, and the source reference is cleared.
        /// Nothing happens while no model is set.
        /// </summary>
        void m_framework_ClipboardContentsChanged(object sender, EventArgs e)
        {
            if (Model != null)
            {
                foreach (CySheet sheet in Model.SheetMgr.Sheets)
                {
                    sheet.PasteHelper.Reset();

                    if (object.ReferenceEquals(sheet, m_copySource))
                    {
                        sheet.PasteHelper.OriginalLocationValid = false;
                        m_copySource = null;
                    }
                }
            }
        }

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Dispatches on the settings property name, and names not listed are ignored. Unlike
            // the clipboard handler, this one does not check Model for null.
            switch (e.PropertyName)
            {
                case "ShowGrid":
                case "ShowGridAsLines":
                    {
                        // Each sheet's page shape re-reads the grid preferences, not just the
                        // active sheet's.
                        foreach (CySheet s in Model.SheetMgr.Sheets)
                        {
                            s.PageShape.UpdateFromPreferences();
                        }
                    }
                    break;

                case "DisplayUnevaluatedExpression":
                    {

                        UpdateAllEditableAnnsDisplayText();
                    }
                    break;
                case "ShowHiddenComponents":
                    {
                        // The toolbox is refreshed only if the shared symbol toolbox control
                        // exists.
                        if (CySchematicEditorFactory.SymbolToolboxControl != null)
                        {
                            CySchematicEditorFactory.SymbolToolboxControl.RefreshToolWindow(false);
                        }
                    }
                    break;
                case "OwnerLineColor":
                    {
                        ((Control)this.ActiveSheet.Canvas).Refresh();
                    }
                    break;
            }
        }

        /// <summary>
        /// Rendering on the active canvas is suspended while every crate's annotation is updated,
        /// then resumed, so the canvas redraws once rather than once per annotation. Annotations on
        /// the Canvas layer keep their current setting.
        /// </summary>
        void UpdateAllEditableAnnsDisplayText()
        {
            ActiveSheet.Canvas.SuspendRendering();
            foreach (CyCrate crate in Model.Crates)
            {
                CyAnnotation ann = crate.GdeShape as CyAnnotation;
                if (ann != null && ann.Layer.LayerKey != (int)CyLayerKeys.Canvas)
                {
                    ann.DisplayUnevaluatedExpression = S3DbSettings.DisplayUnevaluatedExpression;
                }
            }
            ActiveSheet.Canvas.ResumeRendering();
        }

        private void DocumentManager_DocumentsSaved(object sender, EventArgs e)
        {
            // Runs after any documents are saved. For a schematic model it raises a
            // schematic-change notice carrying the project's marker.
            CySchematic sch = Model as CySchematic;
            if (sch != null)
            {
                CyRfrMgr susNote = NorleNo.Common.Base.CyApp.GetCurrentApp().RfrMgr;
                susNote.RaiseEvent(CyRfrMgrAction.SchematicChange, ((ICyPrjMgmtItem)Model.Project).Project.GetAsMarker());
            }

            // Checked on its own, not as an else of the schematic test. When the model is a symbol
            // or macro, the shared symbol toolbox is refreshed so it can show the saved changes.
            if (Model is CySymbol || Model is CySchMacro)
            {
                if (CySchematicEditorFactory.SymbolToolboxControl != null)
                {
                    CySchematicEditorFactory.SymbolToolboxControl.RefreshToolWindow(false);
                }
            }
        }

        /// <summary>
        /// Runs the editor's Load and returns the same editor, typed as T, on success. If Load
        /// reports an error or throws, the editor is closed, null is returned and err carries the
        /// error. An exception is wrapped in a new CyErr. err is assigned on every path, as the out
        /// parameter requires.
        /// </summary>
        protected static T PerformLoad<T>(T editor, string canonicalName, out CyErr err) where T : ValleRixEditor
        {
            try
            {
                editor.Load(canonicalName, out err);
                if (err.IsNotOK)
                {
                    if (editor != null)
                    {
                        editor.CloseDoc();
                    }
                    return null;
                }
            }
            catch (Exception exc)
            {
                if (editor != null)
                {
                    editor.CloseDoc();
                }
                err = new CyErr(exc);
                return null;
            }

            // Reached only when Load returned without error, so err is reset to Ok here.
            err = CyErr.Ok;
            return editor;
        }

        /// <summary>
        /// The short name is the file-name part of the path, e.g. "designs\top.sch" gives
        /// "top.sch". A null return means loading failed, and err says why.
        /// </summary>
        public static ValleRixEditor Load(WellaTo framework, string mode, string canonicalName, out CyErr err)
        {
            ValleRixEditor g = new ValleRixEditor(framework, mode, Path.GetFileName(canonicalName), canonicalName);
            g = PerformLoad<ValleRixEditor>(g, canonicalName, out err);
            return g;
        }

        void m_framework_Idle(object sender, EventArgs e)
        {
            // Runs on every idle tick but only for the selected document with an active sheet. The
            // mouse's screen position is mapped to client and then world coordinates and rounded,
            // so a world point of (10.6, 3.2) becomes (11, 3).
            if (object.ReferenceEquals(this, Framework.SelectedDocument))
            {
                if (!(ActiveSheet == null))
                {
                    CyCanvas canvas = ActiveSheet.Canvas;
                    Point hitPt = Point.Round(canvas.ClientToWorld(canvas.PointToClient(Control.MousePosition)));
                    // Coordinates are shown only while the pointer lies inside the canvas's
                    // visible world area; otherwise the shared display is cleared.
                    if (canvas.ClientToWorld(canvas.ClientRectangle).Contains(hitPt))
                    {
                        ValleRixEditorFactory.Coordinates = hitPt;
                    }
                    else
                    {
                        ValleRixEditorFactory.ClearCoordinates();
                    }
                }
            }
        }

        void m_pages_SelectionChanged(object sender, TabStripPageEventArgs e)
        {
            // Any operation in progress is cancelled before the active sheet changes, so it cannot
            // carry over to the new sheet.
            CancelOperationClicked(null, null);

            Model.ActiveSheet = (CySheet)m_pages.SelectedPage.Tag;
            // A sheet whose stored zoom is the zoom-to-page text is fitted to the page again on
            // activation. After that the proxy shows the resulting zoom and the new canvas gets
            // its edit handles.
            if ( ActiveSheet.ZoomScale == CyZoomCommandProxy.ZoomToPageText )
            {
                ZoomToPage();
            }
            m_zoomProxy.SetDisplayedZoom(ZoomScale);
            AddEditHandles(ActiveSheet.Canvas);
        }

        void m_framework_SelectedDocumentChanged(object sender, CyDocumentChangedEventArgs e)
        {
            // Repeats the zoom-to-page and displayed-zoom refresh when this editor becomes the
            // framework's selected document.
            if (this.Equals(e.Document))
            {
                if (ActiveSheet.ZoomScale == CyZoomCommandProxy.ZoomToPageText)
                {   ZoomToPage();}
                m_zoomProxy.SetDisplayedZoom(ZoomScale);
            }
        }

        protected override void Dispose(bool wasUser)
        {
            // The icon handles are freed on both Dispose paths, because they are raw handles
            // rather than managed objects.
            CyPInvoke.DestroyIcon(m_xCursorPtr);
            
	        CyPInvoke.DestroyIcon(m_zoomIncursorPtr);
	        
	        CyPInvoke.DestroyIcon(m_zoomOutcursorPtr);

            // Managed teardown runs only for a user call. Removing with new delegate instances
            // works because delegates compare equal when they have the same target and method.
            if (wasUser)
            {
                m_printHelper.Dispose();

                Framework.WindowFocusChange -= new EventHandler<CyWindowFocusChangeEventArgs>(m_framework_windowFocusChange);
                Framework.Idle -= new EventHandler(m_framework_Idle);
                Framework.ClipboardContentsChanged -= new EventHandler(m_framework_ClipboardContentsChanged);
                Framework.SelectedDocumentChanged -= new EventHandler<CyDocumentChangedEventArgs>(m_framework_SelectedDocumentChanged);
                Framework.DocumentManager.DocumentsSaved -= new EventHandler(DocumentManager_DocumentsSaved);

                S3DbSettings.PropertyChanged -= new PropertyChangedEventHandler(Default_PropertyChanged);

				GdeSettings.PreferencesChangedEvent             -= new EventHandler(PreferencesChanged);
                S3DbSettings.PreferencesChangedEvent            -= new EventHandler(PreferencesChanged);
                m_pages.TabStripPageTabMoved                    -= new TabStripPageEventHandler(m_pages_TabStripPageTabMoved);
                m_pages.Dispose();

                // Each palette link is unhooked before the list is cleared and dropped.
                foreach (BarCommandLink bc in m_designPaletteLinks)
                {
                    UnHookDesignPaletteEvents(bc);
                }
                m_designPaletteLinks.Clear();
                m_designPaletteLinks = null;

                m_zoomProxy.Dispose();

                m_overConnectionPointCursor.Dispose();

                m_zoomInCursor.Dispose();

                m_zoomOutCursor.Dispose();

                m_rbrToolTip.Dispose();
            }

            // The base window is disposed last, after this editor's own resources.
            base.Dispose(wasUser);
        }

        #region Public methods

        /// <summary>
        /// Let the notice system publish notices at the right time
        /// </summary>
        public void PublishNotices()
        {
            // Publishes the general-event notices before asking the notice manager to display
            // them.
            Model.NoticeSet.Publish(CyStsMsgNoticeReason.GeneralEvent);
            Model.NoticeSet.NoticeMgr.Display(CyStsMsgNoticeReason.GeneralEvent, false);
        }

        #endregion
    }
}
