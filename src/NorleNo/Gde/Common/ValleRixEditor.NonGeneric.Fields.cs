/*
 * Holds the state and wiring for a sheet-based graphics editor window. It declares constants for
 * shape creation and the clipboard, and fields for interaction, paste, routing, cursors and tool
 * commands. The Model setter is the hub: it detaches, retracts and disposes the old model, then
 * hooks the new model's doc-prop and sheet-manager events, builds a fresh undo stack, calls
 * ModelLoaded and publishes notices. Doc-prop events are forwarded to empty virtual hooks that
 * subclasses override. The InteractionMode setter cancels the running operation, prepares the
 * canvas for the new mode and refreshes icons and cursor. The grid helpers snap points and sizes
 * to CySsModel.UserBaseUnit unless Shift alone is held.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ActiproSoftware.UIStudio.TabStrip;
using ActiproSoftware.UIStudio.Bar;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Common.Properties;

namespace NorleNo.Gde.Common
{
    [System.Runtime.InteropServices.GuidAttribute("44EA71AE-E559-4bef-A079-753FA0790510")]
    public partial class ValleRixEditor : CyDocumentWindow, IDrateZaupporter, ICyPasteHelperController, ICyZoomTarget
    {
        #region Constructors

        /// <summary>
        /// Chains to the four-argument constructor first, so that constructor's setup is in place
        /// before the template becomes the model. The steps then run in order: set Model, which
        /// runs all of the setter's event and undo wiring; push an undo proxy for the template;
        /// enable the canvas on the sheet manager; and build a sheet, handing it Model.SheetMgr and
        /// clearing its sheet template.
        /// </summary>
        public ValleRixEditor(WellaTo framework, string mode, string shortName, string canonicalName, CySheetTemplate template, string sheetName)
            : this(framework, mode, shortName, canonicalName)
        {
            // Trace.Assert only reports through the trace listeners and does not throw, so the
            // lines after it still run and dereference Model.
            Trace.Assert(template != null, "Cannot pass in null for CySheetTemplate");
            
            // Assigning through the property rather than the field runs the full setter, including
            // disposal of any model already held.
            Model = template;
            Model.InsertSheetTemplate(new CySheetTemplateUndoProxy(template));
            Model.SheetMgr.IsUseCanvas = true;
            CySheet sheet = new CySheet(Model.SheetMgr, sheetName, GdeSettings.EditorBorder, CyZoomCommandProxy.ZoomToPageText);
            sheet.pvt_ClearSheetTemplate();
        }

        /// <summary>
        /// The value equals 1/64.
        /// </summary>
        private const float m_creationEpsilon = .015625f;   //  If either width or height of the creation rectangle falls below this value,
                                                            //      we want to by-pass the rubber banding logic and just create the shape with
                                                            //      the default size.
        private const float m_defaultCreationSize = 1.0f;

        /// <summary>
        /// SupportedClipboardFormats returns this as the only entry unless a subclass overrides it.
        /// </summary>
        public const string GdeClipboardFormat = "NorleNo GDE Graphics";

        private const int m_maxCycles = 5;

        /// <summary>
        /// Readonly, so it can only be assigned in a constructor or initializer; it is exposed to
        /// subclasses through EditorID.
        /// </summary>
        private readonly int m_editorID;
        #endregion


        private string m_mode;

        /// <summary>
        /// The fields below are the editor's mutable state; most are reached only through the
        /// members of this partial class, and a few are protected for subclasses.
        /// </summary>
        protected DateTime m_timeStamp;
        private CyTabStrip m_pages;
        private CyInteractionMode m_interactionMode;
        private CySelectionRectangle m_selectionRect;
        private Point m_mouseLocation;
        private Point m_scrollLocation;
        private CySsModel m_model;
        private CyUndoStack<ValleRixUndoHelper> m_undoStack;
        private CyRectangleF m_dragRect;
        private bool m_leftButtonDownHappenedInEditor;
        private Point m_mouseDownLoc;
        private PointF m_moveTotalDelta;
        private Keys m_arrowKeysDown;
        private CyEditHandleShape m_globalHandles;
        private CySheet m_copySource;
        private CyPrintDocumentHelper m_printHelper;
        private ColorDialog m_fontColorDialog;
        private List<ICyPastable> m_pendingPaste;
        private List<CyShape> m_pendingPasteShapes;
        private PointF m_pasteCentroid;
        private ValleRixBitmapShape m_selectedpic;
        private CyCrate m_crate;
        private bool m_propertiesToDisplay;
        private CyStatusBarMessageSection m_stausBarMessage;
        private CyRectangleF m_depDeadZoneRect;
        private CyDEPState m_depState;
        private CyAddElementsMode m_depAddMode;
        private CyToolBar m_designPalette;
        private List<BarCommandLink> m_designPaletteLinks;
        private CyCommandID m_rectangleToolId;
        private CyCommandID m_ellipseToolId;
        private CyCommandID m_lineToolId;
        private CyCommandID m_annotationToolId;
        private CyCommandID m_arcToolId;
        private CyCommandID m_pictureToolId;
        private CyCommandID m_selectionToolId;
        private CyUniqueID m_shapeDrawingID;
        private CyZoomCommandProxy m_zoomProxy;
        private IntPtr m_xCursorPtr;
        private IntPtr m_zoomIncursorPtr;
        private IntPtr m_zoomOutcursorPtr;
        private Cursor m_overTerminalCursor;
        private Cursor m_overConnectionPointCursor;
        private Cursor m_zoomInCursor;
        private Cursor m_zoomOutCursor;
        /// <summary>
        /// The routing manager and the m_rbr fields that follow share one group of state; the
        /// engaged, need-to-route and cannot-drop flags are read and written alongside it.
        /// </summary>
        protected RoutingManager m_rbrManager;
        private List<CyRbrAnchorPointPair> m_rbrConnections;
        private List<CyInstObstacle> m_rbrInstObstacles;
        private List<CyWireObstacle> m_rbrWireObstacles;
        private List<List<CyEdge>> m_rbrRoutingResults;
        private List<CyWireShape> m_rbrWiresToDrop;
        protected Cursor m_rbrSavedCursor;
        /// <summary>
        /// System.Threading.Timer invokes its callback on a thread-pool thread, not the UI thread,
        /// as does work run on m_rbrThread.
        /// </summary>
        protected System.Threading.Timer m_rbrIdleTimeout;
        private System.Threading.Thread m_rbrThread;
        protected bool m_rbrUseRbrByDefault;
        protected bool m_rbrEngaged;
        protected bool m_rbrWeNeedToRoute;
        protected bool m_rbrCannotDrop;
        protected string m_rbrErrorString;
        private bool m_rbrLatestMoveDataConsumed;
        private List<CyShape> m_rbrManhattanPreview;
        protected bool m_rbrMockUpManhattanRoute;
        private List<CyShape> m_rbrRatsNestPreview;
        private bool m_rbrToggleKeyPressed;
        private CyDictionary<CyShape, uint> m_rbrObstacleTable;
        private List<CyShape> m_selectedShapes;
        private Keys m_rbrToggleKeyCode;
        protected Color m_rbrPreviewManhattanColor;
        protected Color m_rbrPreviewRatsNestColor;
        /// <summary>
        /// Readonly, so the delegate instance is fixed once the constructor finishes and the same
        /// callback object can be reused for every timer.
        /// </summary>
        protected readonly System.Threading.TimerCallback RbrIdleTimeout;
        private ToolTip m_rbrToolTip;
        private int m_moveEventCount;
        private CyDictionary<CyCommandID, CyIsValidDispatch> m_dispatchMap;
        /// <summary>
        /// Static, so one popup menu is shared by every editor instance in the process.
        /// </summary>
        private static CyPopupMenu m_popupMenu;
        private bool m_printDocInitialized;


        /// <summary>
        /// Builds a new array on every call, so callers may keep or change the result without
        /// affecting later calls.
        /// </summary>
        protected virtual IEnumerable<string> SupportedClipboardFormats
        {
            get
            {
                return new string[] { GdeClipboardFormat };
            }
        }

        protected int EditorID
        {
            get
            {
                return m_editorID;
            }
        }

        protected CyToolBar DesignPalette
        {
            get
            {
                return m_designPalette;
            }
        }

        protected Cursor OverCursor
        {
            get
            {
                return m_overConnectionPointCursor;
            }
        }

        protected CyZoomCommandProxy ZoomProxy
        {
            get
            {
                return m_zoomProxy;
            }
        }

        #region Configuration Settings

        /// <summary>
        /// Nothing is cached here; each read calls CyApp.AquireSettings again.
        /// </summary>
        protected GarreTecSettings S3DbSettings
        {
            get
            {
                return CyApp.AquireSettings<GarreTecSettings>();
            }
        }

        /// <summary>
        /// The constructor reads EditorBorder through this property when it creates the first
        /// sheet.
        /// </summary>
        protected ValleRixSettings GdeSettings
        {
            get
            {
                return CyApp.AquireSettings<ValleRixSettings>();
            }
        }

        #endregion

        #region DocProps Interaction

        private void m_pvt_model_DocPropSetSwapped(object sender, EventArgs e)
        {
            // Every editor reacts, whether or not it is the framework's selected document. The code
            // also skips the swap when the new set is null, since it dereferences Model.DocProps
            // below.
            if (Model.DocProps != null)
            {
                //  Before this DocPropSet is detached and disposed, need to make sure the RO properties
                //  hold the same values as the dynamic DocPropSet
                if (Model.PreviousNonNullDocPropSet != null)
                {
                    // Carries read-only values across by name: each read-only property of the
                    // outgoing set writes its value into the same-named property of the new set,
                    // while writable properties keep the new set's values.
                    ICyDocProp dp;
                    foreach (ICyDocProp orig in Model.PreviousNonNullDocPropSet)
                    {
                        if (orig.ReadOnly)
                        {
                            dp = Model.DocProps.Lookup(orig.Name);
                            dp.Value = orig.Value;
                        }
                    }
                }

                // The hook runs after the read-only values are copied and before this editor
                // subscribes to the new set, so it sees final values without firing this editor's
                // change handlers.
                DocPropSetSwapped();

                Model.DocProps.PropertyChanging += new EventHandler<NorleNo.Common.Db.GarreTec.CyDocPropEventArgs>(DocProps_PropertyChanging);
                Model.DocProps.PropertyChanged += new EventHandler<NorleNo.Common.Db.GarreTec.CyDocPropEventArgs>(DocProps_PropertyChanged);
            }
        }

        /// <summary>
        /// Forwards only the changed property, dropping the sender, to the virtual
        /// DocumentPropertyChanged hook.
        /// </summary>
        void DocProps_PropertyChanged(object sender, NorleNo.Common.Db.GarreTec.CyDocPropEventArgs e)
        {
            DocumentPropertyChanged(e.Property);
        }

        /// <summary>
        /// The base does nothing; a subclass overrides this to react after a document property
        /// changes.
        /// </summary>
        protected virtual void DocumentPropertyChanged(NorleNo.Common.Db.GarreTec.ICyDocProp property)
        {
        }

        /// <summary>
        /// The base does nothing; it is called after the read-only values have been carried over
        /// into the newly swapped set.
        /// </summary>
        protected virtual void DocPropSetSwapped()
        {
        }

        /// <summary>
        /// Forwards only the property to DocumentPropertyChanging, which runs before the value
        /// changes.
        /// </summary>
        void DocProps_PropertyChanging(object sender, NorleNo.Common.Db.GarreTec.CyDocPropEventArgs e)
        {
            DocumentPropertyChanging(e.Property);
        }

        protected virtual void DocumentPropertyChanging(NorleNo.Common.Db.GarreTec.ICyDocProp property)
        {
        }

        #endregion

        #region Sheet Mgr Interaction

        /// <summary>
        /// Subscribed in the Model setter; the base ignores active-sheet changes.
        /// </summary>
        protected virtual void SheetMgr_ActiveSheetChanged(CySheet sheet)
        {

        }

        #endregion

        #region MainWindow

        protected CyTabStrip Pages
        {
            get
            {
                return m_pages;
            }
            set
            {
                m_pages = value;
            }
        }

        #endregion

        #region Status Bar

        /// <summary>
        /// Every editor instance returns the same panels, taken from the factory.
        /// </summary>
        public override IEnumerable<StatusBarPanel> StatusPanels
        {
            get
            {
                return ValleRixEditorFactory.StatusPanels;
            }
        }

        protected CyStatusBarMessageSection StatusBarMessage
        {
            get
            {
                return m_stausBarMessage;
            }
            set
            {
                m_stausBarMessage = value;
            }
        }

        #endregion

        #region GDE Data Model

        /// <summary>
        /// Once set, the setter owns the model. Replacing it disposes the old one, and assigning
        /// null leaves the editor with no model, no undo stack and no event hooks.
        /// </summary>
        public virtual CySsModel Model
        {
            get
            {
                return m_model;
            }
            protected set
            {
                if (m_model != null)
                {
                    //  FIRST make sure we update the translator cache so if something 
                    //  caused a routeing request, the ability to cancel it is not undone.
                    if (m_model.FileName != null)
                    {
                        GarreTecFactory.GetAppPlugin().RemoveTranslatorCache(m_model.FileName);
                    }

                    // The old model's undo history is dropped before its events are unhooked and
                    // it is disposed.
                    UndoStack = null;
                    // Unsubscribing with a fresh delegate works because delegates compare equal
                    // when they share target and method; this relies on m_model.DocProps being
                    // non-null at this point.
                    m_model.DocPropSetSwapped -= new EventHandler(m_pvt_model_DocPropSetSwapped);
                    m_model.DocProps.PropertyChanging -= new EventHandler<NorleNo.Common.Db.GarreTec.CyDocPropEventArgs>(DocProps_PropertyChanging);
                    m_model.DocProps.PropertyChanged -= new EventHandler<NorleNo.Common.Db.GarreTec.CyDocPropEventArgs>(DocProps_PropertyChanged);
                    m_model.SheetMgr.SheetAdded -= new CySheetEventHandler(SheetMgr_SheetAdded);
                    m_model.SheetMgr.SheetRemoved -= new CySheetEventHandler(SheetMgr_SheetRemoved);
                    m_model.SheetMgr.ActiveSheetChanged -= new CySheetEventHandler(SheetMgr_ActiveSheetChanged);

                    //  We are switching DocProp models.  In the LibraryEditor case,
                    //  this allows us to reintroduce the LDP default DocProps.  In
                    //  the case of GDE or Generic Symbol with a DocPropTemplate, we
                    //  are sending back the base, no frills, DocPropSet.
                    UndoStack = null;
                    // Notices are retracted while the model is still alive; purging is then turned
                    // off and only after that is the model disposed.
                    RetractNotices();
                    m_model.NoticeSet.GlobalPurge = false;      //  OK to purge all notifications now that we are retracted, if necessary.  VERY IMPORTANT.  MUST BE DISABLED AT SOME POINT.
                    m_model.Dispose();
                }
                m_model = value;
                // Runs for every assignment, including null, so print setup always follows the
                // current model.
                InitPrintDocFromModel(m_model);
                if (m_model != null)
                {
                    // Gives the model a back-reference to this editor before any of its events can
                    // fire into the handlers below.
                    m_model.EditorSupporter = this;
                    m_model.DocPropSetSwapped += new EventHandler(m_pvt_model_DocPropSetSwapped);
                    m_model.DocProps.PropertyChanging += new EventHandler<NorleNo.Common.Db.GarreTec.CyDocPropEventArgs>(DocProps_PropertyChanging);
                    m_model.DocProps.PropertyChanged += new EventHandler<NorleNo.Common.Db.GarreTec.CyDocPropEventArgs>(DocProps_PropertyChanged);
                    m_model.SheetMgr.SheetAdded += new CySheetEventHandler(SheetMgr_SheetAdded);
                    m_model.SheetMgr.SheetRemoved += new CySheetEventHandler(SheetMgr_SheetRemoved);
                    m_model.SheetMgr.ActiveSheetChanged += new CySheetEventHandler(SheetMgr_ActiveSheetChanged);
                    // Each new model gets its own undo stack, so no undo history carries over from
                    // the previous model.
                    UndoStack = new NorleNo.Common.Base.CyUndoStack<ValleRixUndoHelper>(m_model, true);
                    
                    //  Need to update the translator cache so that a project context menu choice of .cydwr will display a proper .cydwr
                    if (m_model.FileName != null)
                    {
                        GarreTecFactory.GetAppPlugin().UpdateTranslatorCache(m_model.FileName, m_model);
                    }

                    // Subclass setup runs after every hook and the undo stack exist, and before
                    // notices are published.
                    ModelLoaded();
                    // Purging is enabled only after ModelLoaded and just after publishing.
                    // Notices raised during ModelLoaded are published along with the rest.
                    PublishNotices();
                    Model.NoticeSet.GlobalPurge = true;     //  OK to purge all notifications now that we are "re-published".  VERY IMPORTANT.  MUST BE DISABLED AT SOME POINT.
                }
            }
        }

        protected CyAddElementsMode DepAddMode
        {
            get
            {
                return m_depAddMode;
            }
            private set
            {
                m_depAddMode = value;
            }
        }

        /// <summary>
        /// Every assignment, even of the current mode, cancels the running operation first.
        /// </summary>
        protected CyInteractionMode InteractionMode
        {
            get
            {
                return m_interactionMode;
            }
            set
            {
                //  CANCEL CURRENT OPERATION:
                CancelCurrentOperation();

                //  INITIALIZE INTERACTION BASED ON NEW INTERACTION MODE:
                switch (value)
                {
                    // Entering any creation, wiring, terminal, sheet-connection or picture mode
                    // clears the canvas selection, so the new tool starts with nothing selected.
                    case CyInteractionMode.CreatingRect:
                    case CyInteractionMode.CreatingEllipse:
                    case CyInteractionMode.CreatingLine:
                    case CyInteractionMode.CreatingAnnotation:
                    case CyInteractionMode.CreatingAttachedAnnotation:
                    case CyInteractionMode.CreatingArc:
                    case CyInteractionMode.DrawWire:
                    case CyInteractionMode.AddingTerminal:
                    case CyInteractionMode.AddingSheetConn:
                    case CyInteractionMode.InsertPicture:
                        ((CyCanvas)ActiveSheet.Canvas).ClearSelectedItems();
                        break;
                    // Lets the canvas scroll while a paste is dragged near its margin.
                    case CyInteractionMode.PasteMove:
                        ActiveSheet.Canvas.ScrollWhenMouseInCanvasMargin = true;
                        break;
                }

                if (ActiveSheet != null)
                {
                    // Tooltips stay on only in the ready and select modes and are turned off in
                    // every drawing or moving mode.
                    if (value == CyInteractionMode.ReadyToBeginOperation ||
                        value == CyInteractionMode.Select)
                    {
                        ((CyCanvas)ActiveSheet.Canvas).EnableToolTips();
                    }
                    else
                    {
                        ((CyCanvas)ActiveSheet.Canvas).DisableToolTips();
                    }
                }

                // The field is written before SetCommandIconAndCursor runs, so the icon and cursor
                // reflect the new mode.
                m_interactionMode = value;

                SetCommandIconAndCursor();

                // The ready hook fires last, after the cursor and icons are already updated.
                if (value == CyInteractionMode.ReadyToBeginOperation)
                {
                    OnReadyModeEntered();
                }
            }
        }

        #endregion

        #region Undo / Redo

        public CyUndoStack<ValleRixUndoHelper> UndoStack
        {
            get
            {
                return m_undoStack;
            }
            set
            {
                m_undoStack = value;
            }
        }

        #endregion

        #region ICyDocument Members

        /// <summary>
        /// Returns null when no model is loaded, rather than throwing.
        /// </summary>
        public CySheet ActiveSheet
        {
            get
            {
                CySheet result = null;
                if (Model != null)
                {
                    result = Model.ActiveSheet;
                }
                return result;
            }

            private set
            {
                // Does nothing when the sheet is already active; otherwise it also selects the
                // matching tab.
                if (Model.ActiveSheet != value)
                {
                    Model.ActiveSheet = value;
                    foreach (TabStripPage page in Pages.Pages)
                    {
                        // Tag is an object, so == compares references and the tab must hold this
                        // exact sheet instance; if no tab matches, the tab selection stays as it
                        // was.
                        if (page.Tag == value)
                        {
                            m_pages.SelectedPage = page;
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region Drag and drop handling

        /// <summary>
        /// Only an exact Shift match turns gridding off: Shift+Ctrl gives a ModifierKeys value
        /// other than Keys.Shift, so gridding stays on.
        /// </summary>
        public bool InGriddedMode
        {
            get
            {
                return !(ModifierKeys == Keys.Shift);
            }
        }

        /// <summary>
        /// Snaps in floating point, then Point.Round rounds each coordinate, so grid points that
        /// are not whole numbers land on the nearest integer pixel.
        /// </summary>
        private Point AdjustForGrid(Point pt)
        {
            return Point.Round(AdjustForGrid((PointF)pt));
        }

        public PointF AdjustForGrid(PointF pt)
        {
            if (!InGriddedMode)
            {
                return pt;
            }
            return ForceAdjustForGrid(pt);
        }
        
        /// <summary>
        /// Snaps regardless of the Shift key, for callers that must always land on the grid.
        /// </summary>
        public PointF ForceAdjustForGrid(PointF pt)
        {
            return CyGfxMethods.GetNearestGridPoint(CySsModel.UserBaseUnit, pt);        
        }
        /// <summary>
        /// Same Shift rule as the point overload; a size is snapped with GetGriddedSize, while a
        /// point is snapped with GetNearestGridPoint.
        /// </summary>
        private SizeF AdjustForGrid(SizeF size)
        {
            if (!InGriddedMode)
            {
                return size;
            }
            return GetGriddedSize(size, CySsModel.UserBaseUnit);
        }

        /// <summary>
        /// Returns the size rounded to the nearest grid unit boundary.
        /// </summary>
        /// <param name="size">Size to snap to grid</param>
        /// <param name="gridUnit">The size of 1 grid unit</param>
        /// <returns>The gridded size</returns>
        public static SizeF GetGriddedSize(SizeF size, float gridUnit)
        {
            // Math.Round rounds halves to even. With gridUnit 0.5, a width of 1.25 gives 2.5,
            // which rounds to 2, so the width becomes 1.0. A height of 0.2 gives 0.4, which rounds
            // to 0, so any side under half a unit collapses to 0.
            float widthUnitMultiplier = (float)Math.Round(size.Width / gridUnit);
            float heightUnitMultiplier = (float)Math.Round(size.Height / gridUnit);
            return new SizeF(widthUnitMultiplier * gridUnit,
                             heightUnitMultiplier * gridUnit);
        }

        #endregion
    }
}
