namespace NorleNo.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NorleNo.Common.GdeGfxlib;
    using System.Drawing;
    using System.Windows.Forms;
    using NorleNo.Common.Base;
    using NorleNo.Common.Base.Controls;

    /// <summary>
    /// This class enables GDE functionality on a <see cref="CyCanvas"/>.  Each <see cref="CyCanvas"/>
    /// should create its own <see cref="CyEditorCanvas"/>.
    /// </summary>
    /// <remarks>
    /// Instances of this class should have a live time no greater than the <see cref="CyCanvas"/> that owns the
    /// instance
    /// </remarks>
    public class CyEditorCanvas : ICyEditorCanvas, IDisposable
    {
        #region Constructor/Disposer/Members

        /// <summary>
        /// The idle state. It overrides only Start and End: entering it resets the cursor and
        /// enables tooltips, and leaving it disables them, so every other action runs with tooltips
        /// off.
        /// </summary>
        private class CyEditorReadyAction : CyEditorCanvasAction
        {
            #region Overrides
            public override void Start(WellaTo fmk, CyCanvas canvas)
            {
                // Force the cursor in case it was left somewhere else during the END call
                canvas.Cursor = Cursors.Default;
                // Turn on tooltips since we are now at READY state.
                canvas.EnableToolTips();
            }

            public override void End(WellaTo fmk, CyCanvas canvas)
            {
                // Turn off tooltips when we leave the READY state.
                canvas.DisableToolTips();
            }
            #endregion
        }

        /// <summary>
        /// A special action used to represent the state where the editor canvas is waiting for
        /// the user to do something or is doing nothing.  It's possible to determine if the editor
        /// is in the ready state by calling <see cref="IsInReadyState"/>
        /// </summary>
        private readonly CyEditorReadyAction m_readyAction = new CyEditorReadyAction();


        /// <summary>
        /// World position of the last left-button press. Every drag rect is anchored here, and it
        /// is reset to the origin on left release.
        /// </summary>
        private PointF m_worldMouseDownPos;
        private WellaTo m_framework;
        private CyCanvas m_canvas;
        private List<CyEditorCanvasAction> m_actionsByPriority;
        private CyEditorCanvasAction m_currentAction;
        /// <summary>
        /// The world rectangle which, when exited while left-click-dragging indicates to the state
        /// machine that a drag (of the specified type) should be initiated.
        /// </summary>
        private CyRectangleF m_dragStartRect = CyRectangleF.Empty;
        /// <summary>
        /// Current drag rect in world coordinates, anchored at the press point with signed width
        /// and height. For example, a press at (10,10) with the pointer now at (4,15) gives X=10,
        /// Y=10, W=-6, H=5. A rect with all four fields zero means no drag is in progress.
        /// </summary>
        private RectangleF m_currentDragRect = Rectangle.Empty;

        /// <summary>
        /// Construct a <see cref="CyEditorCanvas"/> instance for the specified canvas.  It
        /// is expected that each canvas will only have one <see cref="CyEditorCanvas"/>.
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="canvas"></param>
        /// <param name="actions"></param>
        public CyEditorCanvas(WellaTo framework, CyCanvas canvas,
            IEnumerable<CyEditorCanvasAction> actions)
        {
            m_framework = framework;
            // Needed for the Alt polling in m_framework_Idle. Dispose removes it again.
            m_framework.Idle += new EventHandler(m_framework_Idle);

            m_canvas = canvas;
            // Register mouse and key events
            m_canvas.MouseMove += new MouseEventHandler(m_canvas_MouseMove);
            m_canvas.MouseDown += new MouseEventHandler(m_canvas_MouseDown);
            m_canvas.MouseUp += new MouseEventHandler(m_canvas_MouseUp);
            m_canvas.MouseClick += new MouseEventHandler(m_canvas_MouseClick);
            m_canvas.MouseDoubleClick += new MouseEventHandler(m_canvas_MouseDoubleClick);
            m_canvas.MouseWheel += new MouseEventHandler(m_canvas_MouseWheel);
            m_canvas.StealMouseWheel += new EventHandler<CyEventArgsWrapper<MouseEventArgs>>(m_canvas_StealMouseWheel);
            m_canvas.AutoScrollPositionChanged += new EventHandler<CyCustomScrollingUserControl.CyScrollEventArgs>(m_canvas_AutoScrollPositionChanged);
            m_canvas.KeyDown += new KeyEventHandler(m_canvas_KeyDown);
            m_canvas.PreviewKeyDown += new PreviewKeyDownEventHandler(m_canvas_PreviewKeyDown);
            m_canvas.KeyUp += new KeyEventHandler(m_canvas_KeyUp);

            // The enumeration order of the actions is their priority: the first action whose
            // StartFromTrigger accepts a trigger is started.
            m_actionsByPriority = new List<CyEditorCanvasAction>();
            // Make a copy so that any additional actions registered by some owner will
            // not cause trouble
            foreach (var action in actions)
            {
                m_actionsByPriority.Add(action);
                // Each listed action gets a back reference to this editor canvas. The ready action
                // is not in the list, so it never gets one.
                action.OwningCanvas = this;
            }

            // Initial state is ready.
            SetCurrentAction(m_readyAction);
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the <see cref="CyEditorCanvas"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the 
        /// <see cref="CyEditorCanvas"/>.
        /// </summary>
        /// <param name="wasUser">
        /// <c>true</c> to release both managed and unmanaged resources; 
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                // A new delegate instance removes the earlier subscription because delegates
                // compare equal by target and method.
                m_framework.Idle -= new EventHandler(m_framework_Idle);

                // Unregister mouse and key events
                m_canvas.MouseMove -= new MouseEventHandler(m_canvas_MouseMove);
                m_canvas.MouseDown -= new MouseEventHandler(m_canvas_MouseDown);
                m_canvas.MouseUp -= new MouseEventHandler(m_canvas_MouseUp);
                m_canvas.MouseClick -= new MouseEventHandler(m_canvas_MouseClick);
                m_canvas.MouseDoubleClick -= new MouseEventHandler(m_canvas_MouseDoubleClick);
                m_canvas.MouseWheel -= new MouseEventHandler(m_canvas_MouseWheel);
                m_canvas.StealMouseWheel -= new EventHandler<CyEventArgsWrapper<MouseEventArgs>>(m_canvas_StealMouseWheel);
                m_canvas.AutoScrollPositionChanged -= new EventHandler<CyCustomScrollingUserControl.CyScrollEventArgs>(m_canvas_AutoScrollPositionChanged);
                m_canvas.KeyDown -= new KeyEventHandler(m_canvas_KeyDown);
                m_canvas.PreviewKeyDown -= new PreviewKeyDownEventHandler(m_canvas_PreviewKeyDown);
                m_canvas.KeyUp -= new KeyEventHandler(m_canvas_KeyUp);

                // Every listed action is disposed with this object. The canvas belongs to its owner
                // and the ready action is not in the list, so neither is disposed here.
                foreach (var a in m_actionsByPriority)
                {
                    a.Dispose();
                }
            }
        }

        /// <summary>
        /// Destroys the <see cref="CyEditorCanvas"/>.
        /// </summary>
        ~CyEditorCanvas()
        {
            // Only the wasUser branch releases anything, so finalization alone releases nothing.
            this.Dispose(false);
        }
        #endregion

        /// <summary>
        /// Returns if the currently active <see cref="CyEditorCanvasAction"/> instance is the special
        /// one where the editor canvas is waiting for the user instead of doing anything in particular
        /// </summary>
        public bool IsInReadyState
        {
            get { return m_currentAction == m_readyAction; }
        }

        /// <summary>
        /// The previous action is ended before the new one starts, so at most one action is started
        /// at a time. Passing the current action ends and restarts it; for example, Escape while
        /// ready runs the ready Start again. The first call, from the constructor, has no previous
        /// action to end.
        /// </summary>
        private void SetCurrentAction(CyEditorCanvasAction action)
        {
            if (m_currentAction != null)
            {
                m_currentAction.End(m_framework, m_canvas);
            }

            m_currentAction = action;
            m_currentAction.Start(m_framework, m_canvas);
        }

        #region ICyEditorCanvas Members

        void ICyEditorCanvas.RequestStart(CyEditorCanvasAction action)
        {
            SetCurrentAction(action);
        }

        void ICyEditorCanvas.RequestEnd(CyEditorCanvasAction action)
        {
            // Whichever action asks, control returns to the ready state. The argument is not
            // compared with the current action.
            SetCurrentAction(m_readyAction);
        }
        #endregion

        /// <summary>
        /// A rect counts as unset only when X, Y, width and height are all zero within FloatEquals
        /// tolerance, as Rectangle.Empty is.
        /// </summary>
        private bool IsUnset(RectangleF rect)
        {
            return CyBasic.FloatEquals(rect.X, 0) && CyBasic.FloatEquals(rect.Y, 0)
                && CyBasic.FloatEquals(rect.Width, 0) && CyBasic.FloatEquals(rect.Height, 0);
        }

        private CyMouseDragInfo CreateDragInfo()
        {
            // Create a drag info object if a drag is underway; 0-size rect indicates
            // no drag in progress
            Point clientMousePos = m_canvas.PointToClient(Cursor.Position);
            // Keyboard triggers carry no mouse position, so the current cursor position is taken
            // and mapped from client to world coordinates.
            PointF worldMousePos = m_canvas.ClientToWorld(clientMousePos);
            return CreateDragInfo(worldMousePos);
        }

        private CyMouseDragInfo CreateDragInfo(PointF worldPt)
        {
            // Drag info is null whenever no drag rect is set, including during the MouseDown and
            // MouseUp dispatches that clear it.
            if (!IsUnset(m_currentDragRect))
            {
                return new CyMouseDragInfo(m_worldMouseDownPos, worldPt, m_currentDragRect);
            }
            else
            {
                return null;
            }
        }

        #region Keyboard Events
        /// <summary>
        /// HandleTrigger for a keyboard event
        /// </summary>
        private void HandleTrigger(CyEditorCanvasTrigger trigger, KeyEventArgs e)
        {
            CyMouseDragInfo dragInfo = CreateDragInfo();

            // Ask current action to handle
            bool handled = m_currentAction.OnTrigger(m_framework, m_canvas, dragInfo, trigger, e);
            // The current action gets the first chance. Otherwise only the first action in
            // priority order that accepts the trigger is started and given it; if that action's
            // OnTrigger returns false, no further candidate is tried.
            if (!handled)
            {
                // Search the list of actions in order of priority to find another
                // action which can start from this trigger
                foreach (var a in m_actionsByPriority)
                {
                    if (a.StartFromTrigger(m_framework, m_canvas, dragInfo, trigger, e))
                    {
                        // Cause the action to end any current action
                        SetCurrentAction(a);

                        // Tell it to handle the action can handle this type of trigger
                        handled = m_currentAction.OnTrigger(m_framework, m_canvas, dragInfo, trigger, e);
                        break;
                    }
                }
            }
        }

        void m_canvas_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // PreviewKeyDown comes before KeyDown, so the KeyDown for Escape is dispatched with
            // the ready action already current.
            if (e.KeyCode == Keys.Escape)
            {
                // Cancel any action
                SetCurrentAction(m_readyAction);
            }

            // Let any actions participate as to whether the key should be treated as an input key
            if (!e.IsInputKey) //<allow other actions to interrupt the arrow key processing
            {
                // Every action is asked and none stops the loop. Any single true answer makes the
                // key an input key, so it reaches KeyDown instead of being used for dialog
                // navigation.
                foreach (CyEditorCanvasAction action in m_actionsByPriority)
                {
                    if (action.MakeInputKey(e.KeyData))
                    {
                        e.IsInputKey = true;
                    }
                }
            }
        }

        void m_canvas_KeyDown(object sender, KeyEventArgs e)
        {
            HandleTrigger(CyEditorCanvasTrigger.KeyDown, e);
        }

        void m_canvas_KeyUp(object sender, KeyEventArgs e)
        {
            HandleTrigger(CyEditorCanvasTrigger.KeyUp, e);
        }

        void m_framework_Idle(object sender, EventArgs e)
        {
            // Alt alone is polled on Idle and turned into one KeyDown or KeyUp trigger per change.
            // Alt combined with another modifier does not count, and losing focus while Alt is
            // held sends the KeyUp.
            if (m_canvas.ContainsFocus && (Control.ModifierKeys == Keys.Alt))
            {
                if (!m_altPressed)
                {
                    m_altPressed = true;
                    HandleTrigger(CyEditorCanvasTrigger.KeyDown, new KeyEventArgs(Keys.Alt));
                }
            }
            else if (m_altPressed)
            {
                m_altPressed = false;
                HandleTrigger(CyEditorCanvasTrigger.KeyUp, new KeyEventArgs(Keys.Alt));
            }
        }
        /// <summary>
        /// This is initialized from the live modifier state, so an Alt already held when the canvas
        /// is created raises no KeyDown.
        /// </summary>
        private bool m_altPressed = Control.ModifierKeys == Keys.Alt;

        #endregion

        #region Mouse Events
        /// <summary>
        /// HandleTrigger for a mouse event
        /// </summary>
        private bool HandleTrigger(CyEditorCanvasTrigger trigger, CyCanvas canvas, MouseEventArgs e)
        {
            // Mouse triggers use the event's own position, not the live cursor position.
            PointF worldPt = canvas.ClientToWorld(e.Location);
            CyMouseDragInfo dragInfo = CreateDragInfo(worldPt);
            // Ask current action to handle
            bool handled = m_currentAction.OnTrigger(m_framework, m_canvas, dragInfo, trigger, e);
            // Same dispatch rule as the keyboard overload. The result is returned so that callers
            // can skip further handling.
            if (!handled)
            {
                // Search the list of actions in order of priority to find another
                // action which can start from this trigger
                foreach (var a in m_actionsByPriority)
                {
                    if (a.StartFromTrigger(m_framework, m_canvas, dragInfo, trigger, e))
                    {
                        // Cause the action to end any current action
                        SetCurrentAction(a);

                        // Tell it to handle the action can handle this type of trigger
                        handled = m_currentAction.OnTrigger(m_framework, m_canvas, dragInfo, trigger, e);
                        break;
                    }
                }
            }

            return handled;
        }

        private bool HandleTrigger(CyMouseDragInfo dragInfo)
        {
            // Ask current action to handle
            bool handled = m_currentAction.OnTrigger(m_framework, m_canvas, dragInfo);
            // Drag dispatch uses the drag-only OnTrigger and StartFromTrigger overloads, with the
            // same rule that the first accepting action wins.
            if (!handled)
            {
                // Search the list of actions in order of priority to find another
                // action which can start from this trigger
                foreach (var a in m_actionsByPriority)
                {
                    if (a.StartFromTrigger(m_framework, m_canvas, dragInfo))
                    {
                        // Cause the action to end any current action
                        SetCurrentAction(a);

                        // Tell it to handle the action can handle this type of trigger
                        handled = m_currentAction.OnTrigger(m_framework, m_canvas, dragInfo);
                        break;
                    }
                }
            }

            return handled;
        }

        void m_canvas_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button arms a drag; a press of any other button leaves the drag state
            // as it is.
            if (e.Button == MouseButtons.Left)
            {
                // If the left button is pressed, then there may be a drag started
                m_worldMouseDownPos = m_canvas.ClientToWorld(e.Location);

                // The threshold box is built from the press point and SystemInformation.DragSize
                // in client pixels. It is then converted to world coordinates so it can be
                // compared with world mouse positions; with a 4x4 drag size, the pointer must
                // leave that 4x4 pixel box before a drag begins.
                RectangleF clientRect = new CyRectangleF(e.Location, SystemInformation.DragSize.Width, SystemInformation.DragSize.Height).RectangleF;
                m_dragStartRect = new CyRectangleF(m_canvas.ClientToWorld(clientRect));

                // Clearing the rect before dispatch means the MouseDown trigger carries null drag
                // info.
                m_currentDragRect = Rectangle.Empty;
            }

            HandleTrigger(CyEditorCanvasTrigger.MouseDown, m_canvas, e);
        }

        void m_canvas_MouseUp(object sender, MouseEventArgs e)
        {
            // A left release ends any drag before dispatch, so the MouseUp trigger carries null
            // drag info.
            if (e.Button == MouseButtons.Left)
            {
                m_worldMouseDownPos = Point.Empty;
                m_dragStartRect = CyRectangleF.Empty;
                m_currentDragRect = Rectangle.Empty;
            }

            HandleTrigger(CyEditorCanvasTrigger.MouseUp, m_canvas, e);
        }

        /// <summary>
        /// Returns true once the pointer has left the threshold box since the last left press, and
        /// false if no press armed a box.
        /// </summary>
        private bool DragStarted(PointF currentLoction)
        {
            // If we've already begun dragging, then don't worry about testing
            if (!IsUnset(m_currentDragRect))
            {
                return true;
            }

            if (IsUnset(m_dragStartRect.RectangleF))
            {
                return false;
            }

            if (m_dragStartRect.RectangleF.Contains(currentLoction))
            {
                // Haven't moved enough for it to be a drag yet.
                return false;
            }
            else
            {
                // We're dragging now
                m_dragStartRect = CyRectangleF.Empty;
                // The threshold box is now cleared. From here the drag rect that MouseMove sets
                // keeps this method returning true until the next left press or release.
                return true;
            }
        }

        void m_canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag move is dispatched first. The same move goes out as a plain MouseMove only
            // when no action handles the drag.
            bool handled = false;
            PointF worldPt = m_canvas.ClientToWorld(e.Location);
            // Only start drag from left mouse button.  This is possible to create from other button
            // states through drags out of window space which will trigger a mouse up that is then
            // interpreted as a drag.
            if (e.Button == MouseButtons.Left && this.DragStarted(worldPt))
            {
                // Compute current drag rect in world coords
                m_currentDragRect = new RectangleF(m_worldMouseDownPos.X, m_worldMouseDownPos.Y,
                    worldPt.X - m_worldMouseDownPos.X,
                    worldPt.Y - m_worldMouseDownPos.Y);

                CyMouseDragInfo dragInfo = CreateDragInfo(worldPt);
                handled = HandleTrigger(dragInfo);
            }

            // Handle the normal mouse move after drag since drags are probably interpreted as
            // movements
            if (!handled)
            {
                HandleTrigger(CyEditorCanvasTrigger.MouseMove, m_canvas, e);
            }
        }

        /// <summary>
        /// If the canvas scrolls while the mouse isn't moving, send a fake MouseMove event.
        /// </summary>
        void m_canvas_AutoScrollPositionChanged(object sender, CyCustomScrollingUserControl.CyScrollEventArgs e)
        {
            // Uses the live cursor and button state, with clicks and wheel delta set to zero. The
            // drag rect is not recomputed here, so any drag info pairs the new world point with
            // the rect from the last real move.
            Point mousePos = m_canvas.PointToClient(Control.MousePosition);
            var mouseMoveArgs = new MouseEventArgs(Control.MouseButtons, 0, mousePos.X, mousePos.Y, 0);
            HandleTrigger(CyEditorCanvasTrigger.MouseMove, m_canvas, mouseMoveArgs);
        }

        void m_canvas_MouseClick(object sender, MouseEventArgs e)
        {
            HandleTrigger(CyEditorCanvasTrigger.MouseClick, m_canvas, e);
        }

        void m_canvas_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            HandleTrigger(CyEditorCanvasTrigger.MouseDoubleClick, m_canvas, e);
        }

        /// <summary>
        /// This method is only called by the actions that have claimed the mouse wheel via <see cref="CyCanvas.StealMouseWheel"/>
        /// events.
        /// </summary>
        void m_canvas_MouseWheel(object sender, MouseEventArgs e)
        {
            HandleTrigger(CyEditorCanvasTrigger.MouseWheel, m_canvas, e);
        }

        /// <summary>
        /// This method is only called for controls that steal it.  An example is the Editor Canvas
        /// itself really intereseted in mouse wheel events and will steal them for the purposes of mouse wheel zooming.
        /// </summary>
        void m_canvas_StealMouseWheel(object sender, CyEventArgsWrapper<MouseEventArgs> e)
        {
            // Handled tells the raising canvas whether any action took the wheel event.
            e.Handled = HandleTrigger(CyEditorCanvasTrigger.SteelMouseWheel, m_canvas, e.Args);
        }

        #endregion
    }
}
