// ReSharper disable once CheckNamespace

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using GarreTec = NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Gde.Common 
{
    /// <summary>
    /// Base editor for GDE editors
    /// </summary>
    public partial class ValleRixEditor<Tdoc, Tmodel> : ValleRixSheetEditor<Tdoc, Tmodel>, 
        GarreTec.ICyPasteHelperController, ICyZoomTarget
        where Tdoc : ValleRixDocument<Tmodel>
        where Tmodel : GarreTec.CySsModel
    {
        private const float CreationEpsilon = 0.015625f;
        private const float DefaultCreationSize = 1f;

        #region Fields
        private readonly int m_editorID;
        private CyInteractionMode m_interactionMode;
        private CySelectionRectangle m_selectionRect;
        private PointF m_mouseWorldLocation;
        private Point m_scrollLocation;
        private CyRectangleF m_dragRect;
        private bool m_leftButtonDownHappenedInEditor;
        private Point m_mouseDownLoc;
        private PointF m_moveTotalDelta;
        private Keys m_arrowKeysDown;
        private CyEditHandleShape m_globalHandles;
        private List<GarreTec.ICyPastable> m_pendingPaste;
        private List<CyShape> m_pendingPasteShapes;
        private PointF m_pasteCentroid;
        private GarreTec.ValleRixBitmapShape m_selectedpic;
        private GarreTec.CyCrate m_crate;
        private bool m_propertiesToDisplay;
        private CyStatusBarMessageSection m_stausBarMessage;
        private CyDEPState m_depState;
        private CyAddElementsMode m_depAddMode;
        private CyToolBar m_designPalette;
        private CyCommandID m_rectangleToolId;
        private CyCommandID m_ellipseToolId;
        private CyCommandID m_lineToolId;
        private CyCommandID m_annotationToolId;
        private CyCommandID m_arcToolId;
        private CyCommandID m_pictureToolId;
        private CyCommandID m_selectionToolId;
        private CyUniqueID m_shapeDrawingID;
        private IntPtr m_xCursorPtr;
        private IntPtr m_zoomIncursorPtr;
        private IntPtr m_zoomOutcursorPtr;
        private Cursor m_overConnectionPointCursor;
        private Cursor m_zoomInCursor;
        private Cursor m_zoomOutCursor;
        protected RoutingManager m_rbrManager;
        private List<CyRbrAnchorPointPair> m_rbrConnections;
        private List<CyInstObstacle> m_rbrInstObstacles;
        private List<CyWireObstacle> m_rbrWireObstacles;
        private List<List<CyEdge>> m_rbrRoutingResults;
        private List<GarreTec.CyWireShape> m_rbrWiresToDrop;
        private Cursor m_rbrSavedCursor;
        protected System.Threading.Timer m_rbrIdleTimeout;
        private System.Threading.Thread m_rbrThread;
        protected bool m_rbrUseRbrByDefault;
        private bool m_rbrEngaged;
        private IDisposable m_rfrMgrSuspendDuringRbr;
        protected bool m_rbrWeNeedToRoute;
        protected bool m_rbrCannotDrop;
        private string m_rbrErrorString;
        private List<CyShape> m_rbrManhattanPreview;
        protected bool m_rbrMockUpManhattanRoute;
        private List<CyShape> m_rbrRatsNestPreview;
        private bool m_rbrToggleKeyPressed;
        private CyDictionary<CyShape, uint> m_rbrObstacleTable;
        private Keys m_rbrToggleKeyCode;
        protected Color m_rbrPreviewManhattanColor;
        protected Color m_rbrPreviewRatsNestColor;
        protected readonly System.Threading.TimerCallback RbrIdleTimeout;
        private ToolTip m_rbrToolTip;
        private CyZoomCommandProxy m_zoomProxy;
        private Action<bool> m_pasteCallback;
        private readonly string m_helpTopic;
        #endregion

        #region Basic Properties
        protected CyInteractionMode InteractionMode
        {
            get { return m_interactionMode; }
            // Runs CancelCurrentOperation before the new mode is stored, so during that call
            // m_interactionMode still holds the mode being left. The field is then assigned, and
            // only after that does SetCommandIconAndCursor run, so the icon and cursor are chosen
            // from the new mode. Setting the same mode again still cancels the current operation
            // and repeats all the steps below.
            set
            {
                CancelCurrentOperation();

                // The creation and insertion modes clear the canvas selection. PasteMove turns on
                // scrolling while the mouse is in the canvas margin. Any other value skips this
                // switch, and nothing in this setter turns margin scrolling back off.
                switch (value)
                {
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
                        Canvas.ClearSelectedItems();
                        break;
                    case CyInteractionMode.PasteMove:
                        Canvas.ScrollWhenMouseInCanvasMargin = true;
                        break;
                }

                // Tooltips are enabled only for DrawWire and Select and disabled for every other
                // mode. This runs on every assignment, so the tooltip state always matches the
                // mode most recently set.
                if (value == CyInteractionMode.DrawWire || value == CyInteractionMode.Select)
                {
                    Canvas.EnableToolTips();
                }
                else
                {
                    Canvas.DisableToolTips();
                }

                m_interactionMode = value;
                SetCommandIconAndCursor();
            }
        }
        /// <summary>
        /// Yields a single format name by default; a derived editor can override this to accept
        /// more or different clipboard formats.
        /// </summary>
        protected virtual IEnumerable<String> SupportedClipboardFormats
        {
            get
            {
                yield return "NorleNo GDE Graphics";
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Snaps the location through ValleRixSheetEditor.ForceAdjustForGrid unless Shift is held
        /// at the moment of the call, in which case the point comes back unchanged. For example, a
        /// point passed while Shift is down is returned exactly as given.
        /// </summary>
        public PointF AdjustForGrid(PointF loc)
        {
            return InGriddedMode ? 
                ValleRixSheetEditor.ForceAdjustForGrid(loc) : 
                loc;
        }
        #endregion

        #region Internal properties

        private List<CyShape> SelectionCapture { get; set; }

        /// <summary>
        /// Read-only view of m_rbrEngaged; only this class can change it.
        /// </summary>
        protected bool RbrEngaged { get { return m_rbrEngaged; } }

        /// <summary>
        /// Defaults to false, so rubber-band routing stays off unless a derived editor overrides
        /// this to return true.
        /// </summary>
        protected virtual bool RbrEditorSupportsRubberBanding { get { return false; } }

        protected CyStatusBarMessageSection StatusBarMessage 
        {
            get { return m_stausBarMessage; }
            set { m_stausBarMessage = value; }
        }

        /// <summary>
        /// Disposes any previous status bar section before creating the new one; when none exists
        /// the null-conditional call does nothing. Each call replaces the stored section with a new
        /// one built from the Framework and the given text.
        /// </summary>
        protected void CreateStatusMsg(String text)
        {
            StatusBarMessage?.Dispose();

            StatusBarMessage = new NorleNo.Framework.CyStatusBarMessageSection(this.Framework, text);
        }

        /// <summary>
        /// The setter is private, so derived editors can read the add mode but only this class can
        /// change it.
        /// </summary>
        protected CyAddElementsMode DepAddMode
        {
            get { return m_depAddMode; }
            private set { m_depAddMode = value; }
        }

        protected int EditorID { get { return m_editorID; } }
        protected CyToolBar DesignPalette { get { return m_designPalette; } }
        protected Cursor OverCursor { get { return m_overConnectionPointCursor; } }
        /// <summary>
        /// Each access calls CyApp.AquireSettings again instead of keeping a cached copy in a
        /// field.
        /// </summary>
        protected GarreTec.Properties.GarreTecSettings S3DbSettings { get { return NorleNo.Common.Base.CyApp.AquireSettings<GarreTec.Properties.GarreTecSettings>(); } }
        private Gde.Common.Properties.ValleRixSettings GdeSettings { get { return NorleNo.Common.Base.CyApp.AquireSettings<Gde.Common.Properties.ValleRixSettings>(); } }

        /// <summary>
        /// Return whether user asked for gridding (no shift key down) or not
        /// </summary>
        private bool InGriddedMode => (Control.ModifierKeys & Keys.Shift) != Keys.Shift;

        /// <summary>
        /// Size counterpart of the public point overload: snaps the size through
        /// ValleRixSheetEditor.GetGriddedSize with the fixed argument shown, or returns it
        /// unchanged while Shift is held. It is private, so only this class uses size snapping.
        /// </summary>
        private SizeF AdjustForGrid(SizeF size)
        {
            return InGriddedMode ?
                ValleRixSheetEditor.GetGriddedSize(size, 6f) :
                size;
        }

        #endregion// Internal Properties
    }    
}
