using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Framework;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NativeMethods = NorleNo.Framework.NativeMethods;

namespace NorleNo.Gde.Common {
    /// <summary>
    /// The main tab of the Graphical Design Editor, which is used to create shapes like lines and rectangles.
    /// </summary>
    public partial class ValleRixEditor<Tdoc, Tmodel> : ValleRixSheetEditor<Tdoc, Tmodel>, NorleNo.Common.Db.GarreTec.ICyPasteHelperController, ICyZoomTarget
        where Tdoc : ValleRixDocument<Tmodel>
        where Tmodel : CySsModel {

        private CyRectangleF m_depDeadZoneRect = CyRectangleF.Empty;
        private List<BarCommandLink> m_designPaletteLinks = new List<BarCommandLink>();
        private bool m_rbrLatestMoveDataConsumed = true;
        private CyDictionary<CyCommandID, CyIsValidDispatch> m_dispatchMap = new CyDictionary<CyCommandID, CyIsValidDispatch>();
        private List<string> m_previouslyHoveredShapes = new List<string>();

        #region Constructor, Destructor etc.

        /// <summary>
        /// This constructor is used when adding a GDE tab to the framework.
        /// </summary>
        /// <param name="framework">The framework that this tab is being added to.</param>
        /// <param name="sheet">The sheet being edited.</param>
        /// <param name="parent">The ValleRixDocument that contains this tab.</param>
        /// <param name="showAxis">whether to show the x-y axis.</param>
        /// <param name="helpTopic">the help topic</param>
        public ValleRixEditor(WellaTo framework, CySheet sheet, Tdoc parent, bool showAxis, string helpTopic) : base(framework, sheet, parent) {
            SelectionCapture = new List<CyShape>();

            // assign an editor id from the plugin
            m_editorID = ValleRixPlugin.GetAppPlugin().GetNextEditorID();

            // assume one is not pressed
            m_leftButtonDownHappenedInEditor = false;

            // assume one is not pressed
            m_arrowKeysDown = Keys.None;
            m_propertiesToDisplay = true;
            m_helpTopic = helpTopic;

            // Both settings sources raise PreferencesChanged; Dispose unsubscribes both, or the
            // static events would keep this editor alive.
            GdeSettings.PreferencesChangedEvent += PreferencesChanged;
            S3DbSettings.PreferencesChangedEvent += PreferencesChanged;

            DisplayControl.Controls.Add(sheet.Canvas);

            // register the shape drawing with the framework
            m_shapeDrawingID = new CyUniqueID(typeof(ValleRixPlugin).Name, ValleRixPlugin.GetAppPlugin().PluginInfo.Guid, "Shape Drawing images");
            // Image strips are shared across the framework, so the strip is added only on first
            // use and later editors reuse it.
            if (!framework.ImageStrips.ContainsKey(m_shapeDrawingID)) {
                framework.ImageStrips.Add(m_shapeDrawingID, ValleRixResource.DrawingImages);
            }

            // create the design palette
            m_designPalette = new CyToolBar(framework);
            m_designPalette.Dock = DockStyle.Left;
            m_designPalette.Orientation = Orientation.Vertical;
            m_designPalette.BringToFront();
            m_designPalette.Enabled = true;
            m_designPalette.Visible = true;

            DisplayControl.Controls.Add(m_designPalette);

            // setup the shape creation tool commands
            m_rectangleToolId = CyCommandID.ObtainID("GDE", "rectangle tool" + EditorID);
            m_ellipseToolId = CyCommandID.ObtainID("GDE", "ellipse tool" + EditorID);
            m_lineToolId = CyCommandID.ObtainID("GDE", "line tool" + EditorID);
            m_annotationToolId = CyCommandID.ObtainID("GDE", "text tool" + EditorID);
            m_arcToolId = CyCommandID.ObtainID("GDE", "arc tool" + EditorID);
            m_pictureToolId = CyCommandID.ObtainID("GDE", "picture tool" + EditorID);
            m_selectionToolId = CyCommandID.ObtainID("GDE", "selection tool" + EditorID);

            // fill the palette
            FillDesignPalette(framework);

            // set the state to ready
            m_interactionMode = CyInteractionMode.Ready;
            DepAddMode = CyAddElementsMode.Normal;
            
            // create the zoom proxy
            m_zoomProxy = new CyZoomCommandProxy(Framework, this);

            // register the canvas menu item handlers
            Framework.RegisterCommandHandler(ValleRixPlugin.BringToFrontId, this, BringToFrontClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.SendToBackId, this, SendToBackClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.RotateLeftId, this, RotateLeftClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.RotateRightId, this, RotateRightClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FlipVerticalId, this, FlipVerticalClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FlipHorizontalId, this, FlipHorizontalClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FillOpenCustomColorsId, this, FillOpenCustomColorsClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FillColorId, this, FillColorClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.NoFillId, this, NoFillClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.LineOpenCustomColorsId, this, LineOpenCustomColorsClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.LineColorId, this, LineColorClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.NoLineId, this, NoLineClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.CreateClosedShapeToolId, this, CreatePolygonToolClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.GroupShapesToolId, this, GroupShapesToolClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.UngroupShapesToolId, this, UngroupShapesToolClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignMenuId, this, AlignMenuClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesLeftId, this, AlignShapesLeftClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesCenterId, this, AlignShapesCenterClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesRightId, this, AlignShapesRightClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesTopId, this, AlignShapesTopClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesMiddleId, this, AlignShapesMiddleClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.AlignShapesBottomId, this, AlignShapesBottomClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.SelectMenuId, this, SelectMenuClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.SelectShapeId, this, SelectShapeClicked);
            Framework.RegisterCommandHandler(CyCommandIDs.EditCopy, this, CopyClicked);
            Framework.RegisterCommandHandler(CyCommandIDs.EditPaste, this, PasteClicked);
            Framework.RegisterCommandHandler(CyCommandIDs.EditCut, this, CutClicked);
            Framework.RegisterCommandHandler(CyCommandIDs.EditDelete, this, DeleteClicked);
            Framework.RegisterCommandHandler(CyCommandIDs.EditSelectAll, this, SelectAllClicked);
            Framework.RegisterCommandHandler(CyCommandIDs.EditUndo, this, UndoClicked);
            Framework.RegisterCommandHandler(CyCommandIDs.EditRedo, this, RedoClicked);
            // register the selection and shape creation tools so that delay initialization doesn't take place when clicked
            Framework.RegisterCommandHandler(m_selectionToolId, this, null);
            Framework.RegisterCommandHandler(m_rectangleToolId, this, null);
            Framework.RegisterCommandHandler(m_ellipseToolId, this, null);
            Framework.RegisterCommandHandler(m_lineToolId, this, null);
            Framework.RegisterCommandHandler(m_annotationToolId, this, null);
            Framework.RegisterCommandHandler(m_arcToolId, this, null);
            Framework.RegisterCommandHandler(m_pictureToolId, this, null);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontFamiliesId, this, FontFamilyClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontSizeId, this, FontEmSizeClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontColorCommandId, this, FontColorClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontOpenCustomColorsCommandId, this, FontOpenCustomColorsClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontBoldId, this, FontBoldCmdClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontItalicId, this, FontItalicCmdClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontUnderlineId, this, FontUnderlineCmdClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontLeftId, this, FontLeftClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontCenterId, this, FontCenterClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FontRightId, this, FontRightClicked);
            Framework.RegisterCommandHandler(ValleRixPlugin.FormatShapeId, this, FormatShapeClicked);
            Framework.RegisterCommandHandler(ValleRixSheetEditor.PropertiesId, this, PropertiesClicked);
            Framework.RegisterCommandHandler(ValleRixDocumentFactory<Tmodel>.CancelOperationId, this, CancelOperationClicked);
            Framework.RegisterCommandHandler(ValleRixSheetEditor.ShapeId, this, null);
            Framework.RegisterCommandHandler(ValleRixDocumentFactory<Tmodel>.ZoomMenuId, this, null);

            Framework.Idle += m_framework_Idle;
            S3DbSettings.PropertyChanged += Default_PropertyChanged;

            m_pendingPaste = new List<ICyPastable>();
            m_pendingPasteShapes = new List<CyShape>();

            // GetHicon creates an unmanaged icon handle; each one is kept in a field so Dispose
            // can pass it to DestroyIcon.
            m_xCursorPtr = ValleRixResource.CursorX.GetHicon();
            m_overConnectionPointCursor = new Cursor(m_xCursorPtr);
            m_zoomIncursorPtr = ValleRixResource.ZoomIncursor.GetHicon();
            m_zoomInCursor = new Cursor(m_zoomIncursorPtr);
            m_zoomOutcursorPtr = ValleRixResource.ZoomOutCursor.GetHicon();
            m_zoomOutCursor = new Cursor(m_zoomOutcursorPtr);

            m_rbrConnections = new List<CyRbrAnchorPointPair>();
            m_rbrWiresToDrop = new List<CyWireShape>();
            m_rbrInstObstacles = new List<CyInstObstacle>();
            m_rbrWireObstacles = new List<CyWireObstacle>();
            m_rbrRoutingResults = new List<List<CyEdge>>();
            m_rbrManager = null;
            RbrIdleTimeout = new TimerCallback(RbrNoteNewRouteNeeded);
            m_rbrToolTip = new ToolTip();
            m_rbrToolTip.IsBalloon = false;
            m_rbrToolTip.ShowAlways = true;
            m_rbrToolTip.ToolTipIcon = ToolTipIcon.Warning;
            m_rbrToolTip.ToolTipTitle = ValleRixResource.RubberBandingError;
            m_rbrToolTip.UseAnimation = true;
            m_rbrToolTip.UseFading = true;
            m_rbrManhattanPreview = new List<CyShape>();
            m_rbrRatsNestPreview = new List<CyShape>();
            m_rbrObstacleTable = new CyDictionary<CyShape, uint>();
            // Rubber banding starts on or off according to the schematic preference at
            // construction time.
            m_rbrUseRbrByDefault = (S3DbSettings.SchematicRubberBanding == CyRubberBandingOffOn.On);
            m_rbrPreviewManhattanColor = S3DbSettings.SchematicRubberBandingManhattanColor;
            m_rbrPreviewRatsNestColor = S3DbSettings.SchematicRubberBandingRatsNestColor;
            // pick the default; no nets, yet, so can't blow up.
            m_rbrSavedCursor = Cursors.Default;
            m_rbrErrorString = string.Empty;
            // Holding Control toggles rubber banding while dragging.
            m_rbrToggleKeyCode = Keys.ControlKey;

            DisplayControl.Resize += DisplayControl_Resize;
            Canvas.MouseDown += canvas_MouseDown;
            Canvas.MouseUp += canvas_MouseUp;
            Canvas.MouseMove += canvas_MouseMove;
            Canvas.Paint += canvas_Paint;
            Canvas.MouseDoubleClick += canvas_MouseDoubleClick;
            Canvas.PreviewKeyDown += canvas_PreviewKeyDown;
            Canvas.KeyUp += canvas_KeyUp;
            Canvas.SelectedShapesChanged += canvas_SelectedShapesChanged;
            Canvas.ShapeInSelectionChanged += canvas_ShapeInSelectionChanged;
            Canvas.ShapeRemoved += canvas_ShapeRemoved;
            Canvas.ShapeAdded += canvas_ShapeAdded;
            Canvas.KeyDown += canvas_KeyDown;
            Canvas.CalcToolTipOnTheFlyHandler = UpdateShapeTooltip;
            Canvas.ShowAxis = showAxis;

            // Shapes are initialized last, after every canvas handler is attached, so events
            // raised during setup reach this editor.
            InitAllShapes();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Every subscription made in the constructor is removed here, in the same groups,
                // so the framework, settings and canvas hold no references to a disposed editor.
                Framework.Idle -= m_framework_Idle;
                S3DbSettings.PropertyChanged -= Default_PropertyChanged;
                GdeSettings.PreferencesChangedEvent -= PreferencesChanged;
                S3DbSettings.PreferencesChangedEvent -= PreferencesChanged;

                DisplayControl.Resize -= DisplayControl_Resize;
                // The palette link events must be unhooked before the list is cleared and set to
                // null below.
                foreach (BarCommandLink cmdLink in m_designPaletteLinks) {
                    UnHookDesignPaletteEvents(cmdLink);
                }

                Canvas.MouseDown -= canvas_MouseDown;
                Canvas.MouseUp -= canvas_MouseUp;
                Canvas.MouseMove -= canvas_MouseMove;
                Canvas.Paint -= canvas_Paint;
                Canvas.MouseDoubleClick -= canvas_MouseDoubleClick;
                Canvas.PreviewKeyDown -= canvas_PreviewKeyDown;
                Canvas.KeyUp -= canvas_KeyUp;
                Canvas.SelectedShapesChanged -= canvas_SelectedShapesChanged;
                Canvas.ShapeInSelectionChanged -= canvas_ShapeInSelectionChanged;
                Canvas.ShapeRemoved -= canvas_ShapeRemoved;
                Canvas.ShapeAdded -= canvas_ShapeAdded;
                Canvas.KeyDown -= canvas_KeyDown;
                Canvas.CalcToolTipOnTheFlyHandler = null;
                // The canvas is the sheet's (undo and redo show a removed page again): it leaves
                // the panel, which is disposed with this editor.
                DisplayControl.Controls.Remove(Canvas);

                // This removes every command handler registered in the constructor, including the
                // null tool registrations.
                Framework.UnregisterAllCommandHandlers(this);
                m_zoomProxy.Dispose();

                // cleanup all the cached data
                foreach (CyShape shape in Canvas.Shapes) {
                    IValleRixShape gdeShape = shape as IValleRixShape;
                    if (gdeShape != null) {
                        CleanupShape(gdeShape);
                    }
                }

                if (StatusBarMessage != null) {
                    StatusBarMessage.Dispose();
                    StatusBarMessage = null;
                }
                m_designPaletteLinks.Clear();
                m_designPaletteLinks = null;
                // These cursors wrap the HICONs created in the constructor; they are disposed here
                // and the handles themselves are destroyed after the disposing block.
                m_overConnectionPointCursor.Dispose();
                m_zoomInCursor.Dispose();
                m_zoomOutCursor.Dispose();

                m_rbrToolTip.Dispose();
                // This manager is not created in the constructor and may be null, so it is checked
                // before disposal.
                if (m_rfrMgrSuspendDuringRbr != null) {
                    m_rfrMgrSuspendDuringRbr.Dispose();
                    m_rfrMgrSuspendDuringRbr = null;
                }
            }
            // DestroyIcon runs even when disposing is false, because the icon handles from
            // GetHicon are unmanaged and are not released by disposing the Cursor objects built
            // from them.
            NativeMethods.DestroyIcon(m_xCursorPtr);
            NativeMethods.DestroyIcon(m_zoomIncursorPtr);
            NativeMethods.DestroyIcon(m_zoomOutcursorPtr);
            base.Dispose(disposing);
        }

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // if it's a grid change, then update the page shape which contains the grid
            switch (e.PropertyName) {
                case "ShowGrid":
                case "ShowGridAsLines":
                    Sheet.PageShape.UpdateFromPreferences();
                    break;

                // The owner line colour only affects drawing, so only the visible editor repaints;
                // hidden tabs pick it up on their next paint.
                case "OwnerLineColor":
                    // only interested in refreshing the canvas if we are the active tab
                    {
                        Tdoc parent = Parent;
                        if (parent.IsEditorSelected(this)) {
                            Canvas.Refresh();
                        }
                    }
                    break;
            }
        }
        #endregion

        #region Implementation

        /// <summary>
        /// The canvas belongs to the sheet, so this editor always draws on the sheet's current
        /// canvas.
        /// </summary>
        protected NorleNoCanvas Canvas => Sheet.Canvas;

        private void m_framework_Idle(object sender, EventArgs e) {
            Tdoc parent = Parent;
            // Only the selected editor updates the status bar, so inactive tabs sharing the Idle
            // event do not overwrite its coordinates.
            if (parent.IsEditorSelected(this)) {
                // The screen mouse position is mapped to client and then world coordinates and
                // rounded, so the status bar shows whole world units.
                Point pt = Point.Round(Canvas.ClientToWorld(Canvas.PointToClient(Control.MousePosition)));
                // Coordinates are shown only while the pointer is inside the visible world area;
                // otherwise they are cleared rather than left stale.
                if (Canvas.ClientToWorld(Canvas.ClientRectangle).Contains(pt)) {
                    parent.SetStatusBarCoordinates(pt);
                } else {
                    parent.ClearStatusBarCoordinates();
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns true once a left-button drag has left the dead zone in m_dragRect, and false
        /// while the cursor stays inside it or the press did not start in this editor.
        /// </summary>
        private bool MovedEnough(Point currentLoction, Point delta) {
            if (!m_leftButtonDownHappenedInEditor) {
                return false;
            }
            RectangleF dragRect = m_dragRect.RectangleF;
            // An empty dead zone with the left button held means there is nothing to stay inside,
            // so any movement counts as a drag.
            if (dragRect.IsEmpty && Control.MouseButtons == MouseButtons.Left) {
                return true;
            }
            // The dead zone is shifted by the same delta as the mouse before the containment test.
            // For example, a zone at (10,10) moved by (2,-1) is tested at (12,9).
            m_dragRect.RectangleF = new RectangleF(
                m_dragRect.RectangleF.X + delta.X, m_dragRect.RectangleF.Y + delta.Y,
                m_dragRect.RectangleF.Width, m_dragRect.RectangleF.Height);
            if (m_dragRect.RectangleF.Contains(currentLoction)) {
                return false;
            }
            // Once the cursor leaves the zone, the zone is cleared, so later moves in the same
            // drag return true at once through the empty-rectangle check.
            m_dragRect = CyRectangleF.Empty;
            return true;
        }

        /// <summary>
        /// Setup the colors of the given shape using the current global shape settings.
        /// </summary>
        /// <param name="shape">The shape whose colors should be set.</param>
        /// <remarks>Some colors may not be able to be changed if the shape is already loaded in the schematic.</remarks>
        private void SetupOutlineShape(CyShape shape) {
            // A null brush means outline shapes get no fill.
            SetupShape(shape, GdeSettings.CreateLinePen(), null, false);
        }

        /// <summary>
        /// Setup the colors of the given shape using the current global shape settings.
        /// </summary>
        /// <param name="shape">The shape whose colors should be set.</param>
        /// <remarks>Some colors may not be able to be changed if the shape is already loaded in the schematic.</remarks>
        private void SetupFilledShape(CyShape shape) {
            SetupShape(shape, GdeSettings.CreateLinePen(), GdeSettings.CreateFillBrush(), false);
        }

        /// <summary>
        /// Establish the Pen and Brush for this shape given the to-be-established background color, outline color, and outline width.
        /// </summary>
        /// <param name="shape">The shape who's colors you want to establish.</param> 
        /// <param name="currentPen">The pen used for the outline.</param> 
        /// <param name="currentBrush">The brush used for the fill, or null for none.</param> 
        /// <param name="useNormalStyleForEditing">Whether the normal style is used while editing.</param>
        /// <remarks>This method enforces WYSIWYG colors.  IE, if the shape is already on the canvas, and the colors are that of a model instance, then the user cannot change the colors.</remarks>
        internal void SetupShape(CyShape shape, Pen currentPen, Brush currentBrush, bool useNormalStyleForEditing) {
            // This passes the canvas art supplies so shapes already on the canvas keep their model
            // colours, as the remarks describe.
            ValleRixSheetEditor.SetupShape(shape, currentPen, currentBrush, useNormalStyleForEditing, Canvas.ArtSupplies);
        }
    }
}
