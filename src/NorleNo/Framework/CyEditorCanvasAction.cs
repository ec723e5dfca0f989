/*
 * Holds the pluggable canvas input actions of an editor: panning, arrow-key scrolling, Ctrl+wheel
 * zooming, rubber-band selection or zoom, and click selection. A canvas asks each action's
 * StartFromTrigger whether it wants an event, calls Start when one takes over, sends later events
 * to its OnTrigger overloads, and calls End after the action calls RequestEnd. OnTrigger returns
 * true when the action handled the event. Panning and region actions make cursors from resource
 * bitmaps through native icon handles, so they must be disposed. CyMouseDragInfo carries drag
 * positions in world coordinates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Framework
{
    /// <summary>
    /// Base for canvas actions: every hook is a no-op that returns false, so a subclass overrides
    /// only the triggers it reacts to. OwningCanvas must be set before RequestStart or RequestEnd
    /// is called, because both forward to it without a null check.
    /// </summary>
    public abstract class CyEditorCanvasAction : IDisposable
    {
        internal ICyEditorCanvas OwningCanvas { get; set; }

        protected CyEditorCanvasAction()
        {
        }

        /// <summary>
        /// Runs the managed cleanup path, then suppresses the finalizer so the native handles freed
        /// in Dispose(bool) are not released a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// wasUser is true from Dispose() and false from the finalizer; overrides should free
        /// native handles in both cases but touch managed objects only when it is true.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
        }

        ~CyEditorCanvasAction()
        {
            Dispose(false);
        }

        /// <summary>
        /// Asks the owning canvas to make this action the active one; the canvas decides what
        /// happens next.
        /// </summary>
        protected void RequestStart()
        {
            OwningCanvas.RequestStart(this);
        }

        protected void RequestEnd()
        {
            OwningCanvas.RequestEnd(this);
        }

        /// <summary>
        /// Start runs when the canvas activates the action and End when it deactivates it; the base
        /// does nothing.
        /// </summary>
        public virtual void Start(WellaTo fmk, CyCanvas canvas) { }
        public virtual void End(WellaTo fmk, CyCanvas canvas) { }

        /// <summary>
        /// The three StartFromTrigger overloads let an idle action claim a key event, a mouse event
        /// or a drag; returning false leaves the event to other actions.
        /// </summary>
        public virtual bool StartFromTrigger(WellaTo fmk, ICyCanvasQuery canvas,
                                             CyMouseDragInfo dragInfo, CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            return false;
        }

        public virtual bool StartFromTrigger(WellaTo fmk, ICyCanvasQuery canvas,
                                             CyMouseDragInfo dragInfo, CyEditorCanvasTrigger trigger, MouseEventArgs e)
        {
            return false;
        }

        public virtual bool StartFromTrigger(WellaTo fmk, ICyCanvasQuery canvas, CyMouseDragInfo dragInfo)
        {
            return false;
        }

        /// <summary>
        /// OnTrigger overloads receive events while the action is active; true means the event was
        /// handled.
        /// </summary>
        public virtual bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo info)
        {
            return false;
        }

        public virtual bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                      CyEditorCanvasTrigger trigger, MouseEventArgs e)
        {
            return false;
        }

        public virtual bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                      CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Returning true claims keyData as an input key for the canvas; the base claims none.
        /// </summary>
        public virtual bool MakeInputKey(Keys keyData)
        {
            return false;
        }
    }

    /// <summary>
    /// Pans the view with the left mouse button while Alt is held, or while a drag is in progress.
    /// It keeps the last client-space mouse position as the anchor for the next delta.
    /// </summary>
    public class CyEditorPanningAction : CyEditorCanvasAction
    {
        /// <summary>
        /// Native icon handles made by GetHicon; they back the Cursor objects and are destroyed in
        /// Dispose.
        /// </summary>
        private readonly IntPtr m_cursorImagePtr;
        private readonly IntPtr m_beginCursorImagePtr;
        private readonly Cursor m_panCursor;
        private readonly Cursor m_beginPanCursor;
        /// <summary>
        /// Client-space mouse position from the previous pan step; each move scrolls by the
        /// difference from it.
        /// </summary>
        private Point m_clientMousePos;

        public CyEditorPanningAction()
        {
            m_cursorImagePtr = Resource1.PanCursorImage.GetHicon();
            m_panCursor = new Cursor(m_cursorImagePtr);
            m_beginCursorImagePtr = Resource1.BeginPanCursorImage.GetHicon();
            m_beginPanCursor = new Cursor(m_beginCursorImagePtr);
        }

        /// <summary>
        /// Icon handles are destroyed on both paths because they are native; the Cursor wrappers
        /// are managed and are disposed only on the user path.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            NativeMethods.DestroyIcon(m_cursorImagePtr);
            NativeMethods.DestroyIcon(m_beginCursorImagePtr);
            if (wasUser)
            {
                m_panCursor.Dispose();
                m_beginPanCursor.Dispose();
            }
            base.Dispose(wasUser);
        }

        /// <summary>
        /// Chooses the cursor from the buttons held right now and takes the current mouse position
        /// as the first anchor, so the first move does not jump.
        /// </summary>
        public override void Start(WellaTo fmk, CyCanvas canvas)
        {
            SetPanCursor(canvas, Control.MouseButtons);
            m_clientMousePos = canvas.PointToClient(Control.MousePosition);
        }

        public override void End(WellaTo fmk, CyCanvas canvas)
        {
            canvas.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Starts only on a KeyDown whose KeyData equals Keys.Alt exactly, so Alt combined with
        /// another key does not pan.
        /// </summary>
        public override bool StartFromTrigger(WellaTo fmk, ICyCanvasQuery canvas, CyMouseDragInfo dragInfo,
                                              CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            return (trigger == CyEditorCanvasTrigger.KeyDown && Keys.Alt == e.KeyData);
        }

        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                       CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            // Repeated Alt KeyDown events are consumed to keep panning active; releasing Alt
            // requests the end but still reports the event as unhandled.
            if (trigger == CyEditorCanvasTrigger.KeyDown && e.KeyData == Keys.Alt)
            {
                return true;
            }
            if (trigger == CyEditorCanvasTrigger.KeyUp && e.KeyData == Keys.Alt)
            {
                RequestEnd();
            }

            return false;
        }

        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                       CyEditorCanvasTrigger trigger, MouseEventArgs e)
        {
            switch (trigger)
            {
                case CyEditorCanvasTrigger.MouseMove:
                    // Moving without the left button does nothing, so hovering with Alt held only
                    // shows the ready cursor.
                    if (e.Button == MouseButtons.Left)
                    {
                        Pan(canvas, e.Location);
                        return true;
                    }
                    return false;
                // A press or release switches between the ready and grabbing cursors and
                // re-anchors at the event location, so the next move starts from zero delta.
                case CyEditorCanvasTrigger.MouseDown:
                case CyEditorCanvasTrigger.MouseUp:
                    SetPanCursor(canvas, Control.MouseButtons);
                    m_clientMousePos = e.Location;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A drag reports world points, so the point is converted back to client space and rounded
        /// before the same Pan step runs.
        /// </summary>
        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo info)
        {
            var clientLoc = Point.Round(canvas.WorldToClient(info.CurrentWorldPoint));
            Pan(canvas, clientLoc);
            return true;
        }

        /// <summary>
        /// AutoScrollPosition reads back as negative offsets but is set with positive ones, so the
        /// value is negated first. Example: it reads (-100,-50), the anchor is (10,10) and the
        /// mouse is at (15,12); delta is (5,2), so it is set to (95,48) and the content follows the
        /// mouse.
        /// </summary>
        private void Pan(CyCanvas canvas, Point clientLoc)
        {
            var delta = new Point(clientLoc.X - m_clientMousePos.X, clientLoc.Y - m_clientMousePos.Y);
            var scrollPoint = canvas.AutoScrollPosition;
            scrollPoint = new Point(-1 * scrollPoint.X, -1 * scrollPoint.Y);
            canvas.AutoScrollPosition = new Point(scrollPoint.X - delta.X, scrollPoint.Y - delta.Y);
            m_clientMousePos = clientLoc;
        }

        private void SetPanCursor(CyCanvas canvas, MouseButtons buttons)
        {
            // The grabbing cursor is shown only when exactly the left button is down; any other
            // state shows the ready cursor.
            canvas.Cursor = buttons == MouseButtons.Left ? m_panCursor : m_beginPanCursor;
        }
    }

    /// <summary>
    /// Scrolls one step per key press when nothing is selected, then ends at once.
    /// </summary>
    public class DrateZacrollingAction : CyEditorCanvasAction
    {
        /// <summary>
        /// Claims the four arrow keys so they reach the canvas as input.
        /// </summary>
        public override bool MakeInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Down:
                case Keys.Up:
                    return true;
                default:
                    return false;
            }
        }

        public override bool StartFromTrigger(WellaTo fmk, ICyCanvasQuery canvas, CyMouseDragInfo dragInfo,
                                              CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            // Starts only with an empty selection, on arrows, PageUp or PageDown, with or without
            // Shift on the page keys.
            return (canvas.SelectedShapesCount == 0 && trigger == CyEditorCanvasTrigger.KeyDown
                    && (e.KeyData == Keys.Up || e.KeyData == Keys.Down
                        || e.KeyData == Keys.Right || e.KeyData == Keys.Left
                        || e.KeyData == Keys.PageUp || e.KeyData == Keys.PageDown
                        || e.KeyData == (Keys.PageUp | Keys.Shift) || e.KeyData == (Keys.PageDown | Keys.Shift)));
        }

        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                       CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            if (trigger == CyEditorCanvasTrigger.KeyDown)
            {
                // The same sign flip as in panning: the position is read negative and written
                // positive.
                var scroll = canvas.AutoScrollPosition;
                scroll = new Point(-1 * scroll.X, -1 * scroll.Y);
                switch (e.KeyData)
                {
                    // Example: the position reads (0,-200) and VerticalScroll.SmallChange is 10;
                    // Up sets it to (0,190). Arrows move by SmallChange, page keys by LargeChange,
                    // and Shift turns the page keys horizontal.
                    case Keys.Up:
                        canvas.AutoScrollPosition = new Point(scroll.X, scroll.Y - canvas.VerticalScroll.SmallChange);
                        break;
                    case Keys.Down:
                        canvas.AutoScrollPosition = new Point(scroll.X, scroll.Y + canvas.VerticalScroll.SmallChange);
                        break;
                    case Keys.Right:
                        canvas.AutoScrollPosition = new Point(scroll.X + canvas.HorizontalScroll.SmallChange, scroll.Y);
                        break;
                    case Keys.Left:
                        canvas.AutoScrollPosition = new Point(scroll.X - canvas.HorizontalScroll.SmallChange, scroll.Y);
                        break;
                    case Keys.PageUp:
                        canvas.AutoScrollPosition = new Point(scroll.X, scroll.Y - canvas.VerticalScroll.LargeChange);
                        break;
                    case Keys.PageUp | Keys.Shift:
                        canvas.AutoScrollPosition = new Point(scroll.X - canvas.HorizontalScroll.LargeChange, scroll.Y);
                        break;
                    case Keys.PageDown:
                        canvas.AutoScrollPosition = new Point(scroll.X, scroll.Y + canvas.VerticalScroll.LargeChange);
                        break;
                    case Keys.PageDown | Keys.Shift:
                        canvas.AutoScrollPosition = new Point(scroll.X + canvas.HorizontalScroll.LargeChange, scroll.Y);
                        break;
                    case Keys.End:
                        break;
                    case Keys.Home:
                        break;
                }

                // Each KeyDown ends the action after one step, so every key press goes through
                // StartFromTrigger again.
                RequestEnd();

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// While Ctrl is held, turns mouse wheel notches into zoom-in and zoom-out commands raised on
    /// the framework.
    /// </summary>
    public class CyEditorZoomingWithMouseWheelAction : CyEditorCanvasAction
    {
        public override bool StartFromTrigger(WellaTo fmk, ICyCanvasQuery canvas, CyMouseDragInfo dragInfo,
                                              CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            // Pressing Ctrl alone gives KeyCode ControlKey plus the Control modifier flag, which
            // is the exact value matched here.
            return (trigger == CyEditorCanvasTrigger.KeyDown
                    && (e.KeyData == (Keys.ControlKey | Keys.Control)));
        }

        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                       CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            if (trigger == CyEditorCanvasTrigger.KeyDown && e.KeyData == (Keys.ControlKey | Keys.Control))
            {
                return true;
            }
            // On release the modifier flag is already cleared, so KeyUp is matched on ControlKey
            // alone.
            if (trigger == CyEditorCanvasTrigger.KeyUp && e.KeyData == Keys.ControlKey)
            {
                RequestEnd();
            }

            return false;
        }


        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                       CyEditorCanvasTrigger trigger, MouseEventArgs e)
        {
            if (trigger == CyEditorCanvasTrigger.SteelMouseWheel)
            {
                // A positive wheel delta zooms in and a negative one zooms out; a zero delta is
                // left unhandled.
                if (e.Delta > 0)
                {
                    fmk.RaiseCommand(CyCommandIDs.ViewZoomIn);
                    return true;
                }
                if (e.Delta < 0)
                {
                    fmk.RaiseCommand(CyCommandIDs.ViewZoomOut);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Rubber-band action. It draws a selection rectangle during a drag; on release it zooms to the
    /// rectangle if Ctrl is held, otherwise it selects the shapes inside it.
    /// </summary>
    public class CyEditorRegionAction : CyEditorCanvasAction
    {
        private CySelectionRectangle m_regionRect;
        /// <summary>
        /// Zoom limits passed unchanged to ZoomTo when a Ctrl-drag ends.
        /// </summary>
        private float m_zoomMin;
        private float m_zoomMax;
        private IntPtr m_zoomInCursorPtr;
        private Cursor m_zoomInCursor;


        public CyEditorRegionAction(float zoomMin, float zoomMax)
        {
            m_zoomMin = zoomMin;
            m_zoomMax = zoomMax;
            m_zoomInCursorPtr = Resource1.ZoomInCursorImage.GetHicon();
            m_zoomInCursor = new Cursor(m_zoomInCursorPtr);
        }

        protected override void Dispose(bool wasUser)
        {
            NativeMethods.DestroyIcon(m_zoomInCursorPtr);
            if (wasUser)
            {
                m_zoomInCursor.Dispose();
            }

            base.Dispose(wasUser);
        }

        public override void Start(WellaTo fmk, CyCanvas canvas)
        {
            // The cursor shows the zoom mode only as a preview; the mode is decided again from the
            // modifier keys at mouse-up.
            canvas.Cursor = ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                                ? m_zoomInCursor
                                : Cursors.Default;
        }

        public override void End(WellaTo fmk, CyCanvas canvas)
        {
            // When the action is ended before mouse-up, the rectangle is finished at the current
            // mouse position and dropped, so none is left on the canvas.
            if (m_regionRect != null)
            {
                m_regionRect.StopAtClientPt(canvas.PointToClient(Control.MousePosition));
                m_regionRect = null;
            }
            canvas.Cursor = Cursors.Default;
        }

        public override bool StartFromTrigger(WellaTo fmk, ICyCanvasQuery canvas, CyMouseDragInfo dragInfo)
        {
            // did the drag start on a selectable shape (in that case we should not enter)?
            CyShape pointItem = canvas.GetItemAtWorld(dragInfo.StartWorldPoint);
            // Enters only when the drag started on empty space, or on a shape that is not
            // selectable or is disabled, so a drag on a selectable shape goes to other actions.
            return (pointItem == null || !pointItem.Selectable || !pointItem.Enabled);
        }

        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo info)
        {
            // The first drag event creates the rectangle at the drag start point; later events
            // only move its stop point.
            if (m_regionRect == null)
            {
                m_regionRect = new CySelectionRectangle(canvas);
                m_regionRect.StartAtWorldPt(info.StartWorldPoint);
            }
            else
            {
                m_regionRect.UpdateCurrentStopWorldPt(info.CurrentWorldPoint);
            }

            return true; // always stay active during a drag
        }

        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                       CyEditorCanvasTrigger trigger, MouseEventArgs e)
        {
            if (trigger == CyEditorCanvasTrigger.MouseUp)
            {
                // Finishes only once the left button is no longer held, so releasing another
                // button mid-drag keeps the rectangle alive.
                if ((Control.MouseButtons & MouseButtons.Left) != MouseButtons.Left)
                {
                    var regionBounds = m_regionRect.StopAtClientPt(e.Location);
                    m_regionRect = null;

                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                    {
                        // A rectangle with zero width or height does nothing in zoom mode, for
                        // example a Ctrl-click with no movement.
                        if (regionBounds.Width > 0 && regionBounds.Height > 0)
                        {
                            PerformZoom(canvas, regionBounds, m_zoomMin, m_zoomMax);
                        }
                    }
                    else
                    {
                        PerformSelection(canvas, regionBounds);
                    }

                    RequestEnd();
                }
            }
            else if (trigger == CyEditorCanvasTrigger.MouseMove)
            {
                if (m_regionRect != null)
                {
                    m_regionRect.UpdateCurrentStopWorldPt(dragInfo.CurrentWorldPoint);
                    return true; // we handled it (stay active during a drag)
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the selection with the shapes that GetItemsContained returns for the rectangle,
        /// inside a suspend/resume of the selection-changed event; subclasses may override it.
        /// </summary>
        protected virtual void PerformSelection(CyCanvas canvas, RectangleF regionBounds)
        {
            canvas.SuspendSelectedShapesChangedEvent();
            canvas.SetSelectedItems(CySelectionType.New, canvas.GetItemsContained(regionBounds, true, true));
            canvas.ResumeSelectedShapesChangedEvent();
        }

        protected virtual void PerformZoom(CyCanvas canvas, RectangleF regionBounds, float min, float max)
        {
            canvas.ZoomTo(regionBounds, min, max);
        }

        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                       CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            // Switches the cursor live as Ctrl is pressed or released during the drag, to match
            // the mode mouse-up will apply.
            if (trigger == CyEditorCanvasTrigger.KeyDown && e.KeyData == (Keys.ControlKey | Keys.Control))
            {
                canvas.Cursor = m_zoomInCursor;
                return true;
            }
            if (trigger == CyEditorCanvasTrigger.KeyUp && e.KeyData == Keys.ControlKey)
            {
                canvas.Cursor = Cursors.Default;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// One-shot click selection: Ctrl-click toggles the shape under the mouse, a plain click
    /// selects only that shape, and a plain click on empty space clears the selection.
    /// </summary>
    public class DrateZaelectionAction : CyEditorCanvasAction
    {
        public override bool StartFromTrigger(WellaTo fmk, ICyCanvasQuery canvas, CyMouseDragInfo dragInfo,
                                              CyEditorCanvasTrigger trigger, MouseEventArgs e)
        {
            if (trigger == CyEditorCanvasTrigger.MouseDown)
            {
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                {
                    CyShape pointItem = canvas.GetItemAt(e.Location);
                    var multipleSelect = (Control.ModifierKeys & Keys.Control) == Keys.Control;
                    // Starts on a left or right press unless Ctrl is held over empty space, so
                    // that case goes to other actions.
                    return (pointItem != null || !multipleSelect);
                }
            }
            return false;
        }

        public override bool OnTrigger(WellaTo fmk, CyCanvas canvas, CyMouseDragInfo dragInfo,
                                       CyEditorCanvasTrigger trigger, MouseEventArgs e)
        {
            if (trigger == CyEditorCanvasTrigger.MouseDown)
            {
                CyShape pointItem = canvas.GetItemAt(e.Location);
                var multipleSelect = (Control.ModifierKeys & Keys.Control) == Keys.Control;
                if (multipleSelect)
                {
                    if (pointItem != null)
                    {
                        canvas.SetSelectedItems(CySelectionType.Toggle, pointItem);
                        RequestEnd();
                        return true;
                    }
                }
                else
                {
                    if (pointItem == null)
                    {
                        // Clearing is wrapped in suspend/resume of the selection-changed event,
                        // like the region selection.
                        canvas.SuspendSelectedShapesChangedEvent();
                        canvas.ClearSelectedItems();
                        canvas.ResumeSelectedShapesChangedEvent();
                        RequestEnd();
                        return true;
                    }
                    canvas.SetSelectedItems(CySelectionType.New, pointItem);
                    RequestEnd();
                    return true;
                }
            }

            // Every path ends the action after one event; a Ctrl-press on empty space or any
            // trigger other than MouseDown ends it unhandled.
            RequestEnd();
            return false;
        }
    }

    /// <summary>
    /// Immutable snapshot of a drag: start and current points in world coordinates and a drag
    /// rectangle; the actions here read only the two points.
    /// </summary>
    public class CyMouseDragInfo
    {
        public readonly PointF StartWorldPoint;
        public readonly PointF CurrentWorldPoint;
        public readonly RectangleF DragRect;

        public CyMouseDragInfo(PointF dragStartWorldPoint, PointF dragCurrentWorldPoint, RectangleF dragRect)
        {
            StartWorldPoint = dragStartWorldPoint;
            CurrentWorldPoint = dragCurrentWorldPoint;
            DragRect = dragRect;
        }
    }
}
