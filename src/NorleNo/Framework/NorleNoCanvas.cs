/*
 * Turns a CyCanvas into a canvas that can be panned, zoomed and selected with the mouse and
 * scrolled with the keyboard. The left button starts a zoom rubber band with Ctrl, a selection
 * rubber band with no modifier, or a pan with Alt. The mouse handlers, the framework Idle handler
 * and CheckForCancels share the drag fields, and each mode ends as soon as its modifier no longer
 * matches exactly. Which mode is active is partly held in the Cursor property itself. An optional
 * timer keeps scrolling while the pointer sits in a 10-pixel margin of the client area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Framework
{
  /// <summary>
  /// Enhanced drawing canvas with auto scroll capability.
  /// </summary>
  public class NorleNoCanvas : CyCanvas
  {
    #region Members

    /// <summary>
    /// May be null; when it is, no Idle handler is hooked and Ctrl+wheel falls through to the base
    /// class.
    /// </summary>
    private WellaTo m_framework = null;

    /// <summary>
    /// Icon handles from GetHicon; Dispose passes each one to DestroyIcon.
    /// </summary>
    private IntPtr m_cursorImagePtr = IntPtr.Zero;
    private IntPtr m_beginCursorImagePtr = IntPtr.Zero;

    //pan cursor
    private Cursor m_panCursor;
    // begin pan cursor
    private Cursor m_beginPanCursor;
    
    //zoom cursor
    private IntPtr m_zoomInCursorPtr = IntPtr.Zero;
    private Cursor m_zoomInCursor = null;

    /// <summary>
    /// Called on mouse up with the finished zoom rectangle; a null value means zoom-to-rect is
    /// disabled.
    /// </summary>
    private Action<RectangleF> m_zoomToRectHandler = null;
    private CySelectionRectangle m_zoomRect = null;
    /// <summary>
    /// Client point of the Ctrl+left press; the rubber band is anchored here, not at the point
    /// where the drag is detected.
    /// </summary>
    private Point m_zoomClientMouseDownPos = Point.Empty;
    /// <summary>
    /// Drag-size box built on mouse down; it becomes empty once the pointer leaves it or the
    /// gesture ends.
    /// </summary>
    private CyRectangleF m_zoomDragRect;

    private Action<RectangleF> m_selectToRectHandler = null;
    private CySelectionRectangle m_selectRect = null;
    private Point m_selectClientMouseDownPos = Point.Empty;
    private CyRectangleF m_selectDragRect;

    /// <summary>
    /// Last pointer position during an Alt pan, used to compute the per-move delta.
    /// </summary>
    private Point m_clientMousePos = Point.Empty;

    /// <summary>
    /// Exists only while ScrollWhenMouseInCanvasMargin is true.
    /// </summary>
    private Timer m_scrollTimer = null;

    #endregion Members

    #region Properties

    private WellaTo Framework
    {
      get { return m_framework; }
    }

    // begin pan cursor
    private Cursor BeginPanCursor
    {
      get { return m_beginPanCursor; }
    }

    // pan cursor
    private Cursor PanCursor
    {
      get { return m_panCursor; }
    }

    /// <summary>
    /// Determines if canvas is currently in panning
    /// </summary>
    public bool IsPanning
    {
      get
      {
        // Panning is inferred from cursor identity, so code that changes Cursor also changes what
        // this reports.
        return (this.Cursor == this.BeginPanCursor || this.Cursor == this.PanCursor);
      }
    }
    #endregion Properties

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the NorleNoCanvas class.
    /// </summary>
    public NorleNoCanvas(WellaTo framework,
      int splitThreshold, 
      RectangleF pageBounds,
      int border)
      : base(splitThreshold, pageBounds, border)
    {
      m_framework = framework;

      InitCursor();

      // Only hooked when a framework is given; Dispose unhooks it under the same condition.
      if (m_framework != null)
      {
        m_framework.Idle += new EventHandler(m_framework_Idle);
      }
    }

    public NorleNoCanvas()
      : this(null)
    {
    }

    /// <summary>
    /// Chains to the parameterless base constructor, not the one taking split threshold, page
    /// bounds and border.
    /// </summary>
    public NorleNoCanvas(WellaTo framework)
    {
      m_framework = framework;

      InitCursor();

      if (m_framework != null)
      {
        m_framework.Idle += new EventHandler(m_framework_Idle);
      }
    }

    /// <summary>
    /// Builds the three custom cursors from resource bitmaps, keeping the icon handles so Dispose
    /// can destroy them.
    /// </summary>
    private void InitCursor() 
    {
      // pan cursor
      m_cursorImagePtr = Resource1.PanCursorImage.GetHicon();
      m_panCursor = new Cursor(m_cursorImagePtr);

      // begin pan cursor
      m_beginCursorImagePtr = Resource1.BeginPanCursorImage.GetHicon();
      m_beginPanCursor = new Cursor(m_beginCursorImagePtr);
      
      //zoom cursor
      m_zoomInCursorPtr = Resource1.ZoomInCursorImage.GetHicon();
      m_zoomInCursor = new Cursor(m_zoomInCursorPtr);
    }

    /// <summary>
    /// Release allocated resources.
    /// </summary>
    /// <param name="disposing">Clean up mode.</param>
    protected override void Dispose(bool disposing)
    {
      // The icon handles are destroyed before the disposing check, so this also runs on the
      // finalizer path.
      NativeMethods.DestroyIcon(m_cursorImagePtr);
      NativeMethods.DestroyIcon(m_beginCursorImagePtr);
      NativeMethods.DestroyIcon(m_zoomInCursorPtr);

      if (disposing)
      {
        if (m_framework != null)
        {
          m_framework.Idle -= m_framework_Idle;
        }

        m_panCursor.Dispose();
        m_beginPanCursor.Dispose();
        m_zoomInCursor.Dispose();

        if (m_scrollTimer != null)
        {
          m_scrollTimer.Dispose();
          m_scrollTimer= null;
        }
      }
      base.Dispose(disposing);
    }
    #endregion Constructor

    #region Zoom to Rect Support

    /// <summary>
    /// Enables zoom-to-rect; passing null has the same effect as DisableZoomToRect.
    /// </summary>
    public void EnableZoomToRect(Action<RectangleF> handler)
    {
      m_zoomToRectHandler = handler;
    }

    public void DisableZoomToRect()
    {
      m_zoomToRectHandler = null;
    }

    public bool ZoomToRectEnabled
    {
      get { return (m_zoomToRectHandler != null); }
    }

    public bool IsZooming
    {
      get { return m_zoomRect != null; }
    }

    /// <summary>
    /// The first call creates the rubber band at the stored press point and switches to the zoom
    /// cursor; later calls only move its free corner. If zooming was disabled mid-drag, an existing
    /// band is cancelled instead.
    /// </summary>
    private void StartOrUpdateZoomRect(Point clientLocation)
    {
      if (this.ZoomToRectEnabled)
      {
        if (m_zoomRect == null)
        {
          m_zoomRect = new CySelectionRectangle(this);
          m_zoomRect.StartAtClientPt(m_zoomClientMouseDownPos);

          this.Cursor = m_zoomInCursor;
        }
        else
        {
          m_zoomRect.UpdateCurrentStopClientPt(clientLocation);
        }
      }
      else if (m_zoomRect != null)
      {
        this.CancelZoomToRect();
      }
    }

    /// <summary>
    /// Reports whether a drag counts as started: true while a band exists, false while the pointer
    /// stays inside the drag box. Callers pass a zero delta, so the box stays where it was made.
    /// Example: press at (100,100), then moves within the system drag size return false and the
    /// first move outside returns true.
    /// </summary>
    protected bool ZoomDragStarted(System.Drawing.Point currentLoction, System.Drawing.Point delta)
    {
      if (m_zoomRect != null) return true;

      RectangleF rf = m_zoomDragRect.RectangleF;

      // Empty means no press is pending, or the threshold was already crossed without creating a
      // band.
      if (rf.IsEmpty) return false;

      m_zoomDragRect.RectangleF
        = new RectangleF(
          m_zoomDragRect.RectangleF.X + delta.X,
          m_zoomDragRect.RectangleF.Y + delta.Y,
          m_zoomDragRect.RectangleF.Width,
          m_zoomDragRect.RectangleF.Height);

      if (m_zoomDragRect.RectangleF.Contains(currentLoction)) return false;

      // Cleared so the threshold is crossed only once; later calls depend on whether a band was
      // created.
      m_zoomDragRect = CyRectangleF.Empty;
      return true;
    }

    protected override void OnStealMouseWheel(CyEventArgsWrapper<MouseEventArgs> e)
    {
      // Ctrl plus wheel zooms through framework commands instead of scrolling; a zero delta falls
      // through to the base handler.
      if ((m_framework != null) && (Control.ModifierKeys == Keys.Control))
      {
        this.CancelZoomToRect();

        // Any rubber band in progress is dropped first, so a wheel zoom and a rectangle zoom never
        // run together.
        if (e.Args.Delta > 0)
        {
          this.Framework.RaiseCommand(CyCommandIDs.ViewZoomIn);
          e.Handled = true;
          return;
        }
        else if (e.Args.Delta < 0)
        {
          this.Framework.RaiseCommand(CyCommandIDs.ViewZoomOut);
          e.Handled = true;
          return;
        }
      }

      base.OnStealMouseWheel(e);
    }

    /// <summary>
    /// Resets all zoom drag state; it can be called at any time, even when no zoom is in progress.
    /// </summary>
    private void CancelZoomToRect()
    {
      m_zoomClientMouseDownPos = Point.Empty;
      m_zoomDragRect = CyRectangleF.Empty;

      if (m_zoomRect != null)
      {
        // Closes the band at the current pointer position, converted from screen to client
        // coordinates.
        PointF p = this.PointToClient(Control.MousePosition);
        m_zoomRect.StopAtClientPt(p);
        m_zoomRect = null;
      }

      // Only resets the cursor if it is still the zoom cursor, so a pan cursor set meanwhile is
      // kept.
      if (Cursor == m_zoomInCursor)
      {
        this.Cursor = Cursors.Default;
      }
    }
    #endregion Zoom to Rect Support

    #region Select to Rect Support

    /// <summary>
    /// Select-to-rect mirrors zoom-to-rect, but leaves the cursor unchanged.
    /// </summary>
    public void EnableSelectToRect(Action<RectangleF> handler)
    {
      m_selectToRectHandler = handler;
    }

    public void DisableSelectToRect()
    {
      m_selectToRectHandler = null;
    }

    public bool SelectToRectEnabled
    {
      get { return (m_selectToRectHandler != null); }
    }

    public bool IsSelecting
    {
      get { return m_selectRect != null; }
    }

    /// <summary>
    /// Same flow as StartOrUpdateZoomRect, without the cursor change.
    /// </summary>
    private void StartOrUpdateSelectRect(Point clientLocation)
    {
      if (this.SelectToRectEnabled)
      {
        if (m_selectRect == null)
        {
          m_selectRect = new CySelectionRectangle(this);
          m_selectRect.StartAtClientPt(m_selectClientMouseDownPos);
        }
        else
        {
          m_selectRect.UpdateCurrentStopClientPt(clientLocation);
        }
      }
      else if (m_selectRect != null)
      {
        this.CancelSelectToRect();
      }
    }

    /// <summary>
    /// Same threshold test as ZoomDragStarted, applied to the selection drag box.
    /// </summary>
    protected bool SelectDragStarted(System.Drawing.Point currentLoction, System.Drawing.Point delta)
    {
      if (m_selectRect != null) return true;

      RectangleF rf = m_selectDragRect.RectangleF;

      if (rf.IsEmpty) return false;

      m_selectDragRect.RectangleF
        = new RectangleF(
          m_selectDragRect.RectangleF.X + delta.X,
          m_selectDragRect.RectangleF.Y + delta.Y,
          m_selectDragRect.RectangleF.Width,
          m_selectDragRect.RectangleF.Height);

      if (m_selectDragRect.RectangleF.Contains(currentLoction)) return false;

      m_selectDragRect = CyRectangleF.Empty;
      return true;
    }


    /// <summary>
    /// Resets selection drag state and closes any live band at the current pointer.
    /// </summary>
    private void CancelSelectToRect()
    {
      m_selectClientMouseDownPos = Point.Empty;
      m_selectDragRect = CyRectangleF.Empty;

      if (m_selectRect != null)
      {
        PointF p = this.PointToClient(Control.MousePosition);
        m_selectRect.StopAtClientPt(p);
        m_selectRect = null;
      }
    }
    #endregion Select to Rect Support

    #region OnKeyDown...
    protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
    {
      // Arrow and page keys scroll the view only when no shapes are selected; in every case the
      // key is then passed to the base class.
      if (this.SelectedShapesCount == 0)
      {
        Point p = AutoScrollPosition;
        // The AutoScrollPosition getter returns negative offsets while the setter takes positive
        // ones, hence the negation. Example: scrolled 120 down gives (0,-120), so Up with
        // SmallChange 10 sets (0,110).
        p = new Point(-1 * p.X, -1 * p.Y);

        switch (e.KeyCode)
        {
          case Keys.Up:
            AutoScrollPosition = new Point(p.X, p.Y - VerticalScroll.SmallChange);
            break;
          case Keys.Down:
            AutoScrollPosition = new Point(p.X, p.Y + VerticalScroll.SmallChange);
            break;
          case Keys.Right:
            AutoScrollPosition = new Point(p.X + HorizontalScroll.SmallChange, p.Y);
            break;
          case Keys.Left:
            AutoScrollPosition = new Point(p.X - HorizontalScroll.SmallChange, p.Y);
            break;
          // Shift with PageUp or PageDown scrolls horizontally by LargeChange instead of
          // vertically.
          case Keys.PageUp:
            if (Control.ModifierKeys == Keys.Shift)
              AutoScrollPosition = new Point(p.X - HorizontalScroll.LargeChange, p.Y);
            else
              AutoScrollPosition = new Point(p.X, p.Y - VerticalScroll.LargeChange);
            break;
          case Keys.PageDown:
            if (Control.ModifierKeys == Keys.Shift)
              AutoScrollPosition = new Point(p.X + HorizontalScroll.LargeChange, p.Y);
            else
              AutoScrollPosition = new Point(p.X, p.Y + VerticalScroll.LargeChange);
            break;
        }
      }

      base.OnPreviewKeyDown(e);
    }
    #endregion OnKeyDown

    #region OnMouseMove
    /// <summary>
    /// Cancels any mode whose modifier no longer holds, advances the active mode, then lets the
    /// base class run before checking the scroll margin.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      this.CheckForCancels(e);

      if (e.Button == MouseButtons.Left)
      {
        // Exact equality, so combinations such as Ctrl+Shift match no case and nothing happens.
        switch (Control.ModifierKeys)
        {
          case Keys.Control:

            // The band starts only after the pointer leaves the drag-size box, so a simple
            // Ctrl+click never zooms.
            if (ZoomDragStarted(e.Location, new Point(0, 0)))
            {
              StartOrUpdateZoomRect(e.Location);
            }

            break;
          case Keys.None:

            if (SelectDragStarted(e.Location, new Point(0, 0)))
            {
              StartOrUpdateSelectRect(e.Location);
            }

            break;
          case Keys.Alt:
            // Movement since the last event; subtracting it from the scroll offset makes the
            // content follow the pointer. Example: moving 5 pixels right lowers the horizontal
            // offset by 5.
            Point delta = new Point(e.X - m_clientMousePos.X, e.Y - m_clientMousePos.Y);

            Point autoScollPos = this.AutoScrollPosition;
            autoScollPos = new Point(-1 * autoScollPos.X, -1 * autoScollPos.Y);

            this.AutoScrollPosition = new Point(autoScollPos.X - delta.X, autoScollPos.Y - delta.Y);
            m_clientMousePos = e.Location;
            break;
        }
      }

      base.OnMouseMove(e);
      this.CheckAutoScrollWhileDragging();
    }

    /// <summary>
    /// With no left button, both rubber bands are dropped; with it held, each mode survives only
    /// while its own modifier is held exactly.
    /// </summary>
    private void CheckForCancels(MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
      {
        this.CancelZoomToRect();
        this.CancelSelectToRect();
      }
      else
      {
        // With mouse button down, check for cancel...
        if (Control.ModifierKeys != Keys.Control)
          this.CancelZoomToRect();

        if (Control.ModifierKeys != Keys.None)
          this.CancelSelectToRect();

        if (Control.ModifierKeys != Keys.Alt)
        {
          this.EndPanning();
        }
      }
    }
    #endregion OnMouseMove

    #region OnMouseDown/OnMouseUp

    /// <summary>
    /// Both drag boxes are set on every left press, but only the press point for the mode matching
    /// the modifiers is stored.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        m_zoomDragRect
          = new CyRectangleF(e.Location, SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);

        m_selectDragRect
          = new CyRectangleF(e.Location, SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);

        // Alt starts panning at once, with no drag threshold, and switches to the pan cursor.
        switch (Control.ModifierKeys)
        {
          case Keys.Control:
            m_zoomClientMouseDownPos = e.Location;
            break;

          case Keys.None:
            m_selectClientMouseDownPos = e.Location;
            break;

          case Keys.Alt:
            this.Cursor = this.PanCursor;
            m_clientMousePos = e.Location;
            break;
        }
      }
        
      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      // The base handler runs before the bands are closed and their handlers called.
      base.OnMouseUp(e);

      m_zoomDragRect = CyRectangleF.Empty;

      // The rectangle is taken before cancelling, because CancelZoomToRect clears the band.
      if (m_zoomRect != null)
      {
        RectangleF zoomRect = m_zoomRect.StopAtClientPt(e.Location);
        this.CancelZoomToRect();

        // A click without movement gives a zero-sized rectangle, which is not passed to the
        // handler.
        if (zoomRect.Width > 0 && zoomRect.Height > 0)
        {
          m_zoomToRectHandler(zoomRect);
        }
      }

      m_selectDragRect = CyRectangleF.Empty;

      if (m_selectRect != null)
      {
        RectangleF selectRect = m_selectRect.StopAtClientPt(e.Location);
        this.CancelSelectToRect();

        if (selectRect.Width > 0 && selectRect.Height > 0)
        {
          m_selectToRectHandler(selectRect);
        }
      }

      // Always ends panning on button release, whatever the modifiers.
      this.EndPanning();
    }

    /// <summary>
    /// Restores the default cursor only if a pan cursor is showing; other cursors are left as they
    /// are.
    /// </summary>
    private void EndPanning()
    {
      if ((this.Cursor == this.BeginPanCursor) || (this.Cursor == this.PanCursor))
      {
        this.Cursor = Cursors.Default;
      }
    }
    #endregion OnMouseDown/OnMouseUp

    #region Idle
    /// <summary>
    /// Runs on each framework idle pass, so releasing or pressing modifier keys updates the cursor
    /// and cancels modes even when the mouse does not move.
    /// </summary>
    void m_framework_Idle(object sender, EventArgs e)
    {
      if ((this.ContainsFocus)
        && (Control.ModifierKeys == Keys.Alt))
      {
        // With other button combinations the cursor is left unchanged.
        if (Control.MouseButtons == MouseButtons.None)
        {
          this.Cursor = this.BeginPanCursor;
        }

        if (Control.MouseButtons == MouseButtons.Left)
        {
          this.Cursor = this.PanCursor;
        }
      }
      else
      {
        this.EndPanning();
      }

      // A zoom band is cancelled as soon as Ctrl is no longer the only modifier held.
      if ((this.IsZooming) && (Control.ModifierKeys != Keys.Control))
      {
        this.CancelZoomToRect();
      }

      // A selection band is cancelled as soon as any modifier is pressed.
      if ((this.IsSelecting) && (Control.ModifierKeys != Keys.None))
      {
        this.CancelSelectToRect();
      }
    }
    #endregion Idle

    #region Drag and Drop Support
    /// <summary>
    /// Setting this creates or disposes the timer; setting it to its current value does nothing.
    /// </summary>
    public bool ScrollWhenMouseInCanvasMargin
    {
      get { return (m_scrollTimer != null); }
      set 
      {
        if (value != (m_scrollTimer != null))
        {
          if (m_scrollTimer!= null)
          {
            m_scrollTimer.Stop();
            m_scrollTimer.Dispose();
            m_scrollTimer = null;
          }

          if (value)
          {
            m_scrollTimer = new Timer();
            // The timer fires every 250 ms, so margin scrolling continues while the pointer is
            // still.
            m_scrollTimer.Interval = 250;
            m_scrollTimer.Tick += new EventHandler(m_scrollTimer_Tick);
            m_scrollTimer.Start();
          }
        }
      }
    }

    /// <summary>
    /// Repeats the margin check on each tick, whether or not the mouse moved.
    /// </summary>
    void m_scrollTimer_Tick(object sender, EventArgs e)
    {
      this.CheckAutoScrollWhileDragging();
    }

    protected override void OnDragOver(DragEventArgs drgevent)
    {
      base.OnDragOver(drgevent);
      this.CheckAutoScrollWhileDragging();
    }

    /// <summary>
    /// Scrolls toward whichever edge margin holds the pointer, also used by mouse move and drag
    /// over.
    /// </summary>
    private void CheckAutoScrollWhileDragging()
    {
      if (this.ScrollWhenMouseInCanvasMargin)
      {
        // Works in screen coordinates, since Control.MousePosition is in screen space.
        Rectangle r = this.RectangleToScreen(this.ClientRectangle);
        Rectangle outer = r;
        // The inner rectangle leaves a 10-pixel margin on each side; the pointer being outside it
        // triggers scrolling.
        r.Inflate(-10, -10);

        Point p = Control.MousePosition;

        // Scrolls when the pointer is in the margin, or beyond the control while a button is held,
        // such as during a drag leaving the canvas.
        if (!r.Contains(p) && (outer.Contains(p) || Control.MouseButtons != MouseButtons.None))
        {
          Point delta = Point.Empty;

          Point autoScollPos = this.AutoScrollPosition;
          autoScollPos = new Point(-1 * autoScollPos.X, -1 * autoScollPos.Y);

          // Each axis moves by twice its SmallChange. Example: a pointer above the top margin with
          // SmallChange 10 gives delta.Y of -20.
          if (p.Y < r.Top)
          {
            delta.Y -= (2 * this.VerticalScroll.SmallChange);
          }
          else if (p.Y > r.Bottom)
          {
            delta.Y += (2 * this.VerticalScroll.SmallChange);
          }

          if (p.X > r.Right)
          {
            delta.X += (2 * this.HorizontalScroll.SmallChange);
          }
          else if (p.X < r.Left)
          {
            delta.X -= (2 * this.HorizontalScroll.SmallChange);
          }

          // Negated back to positive offsets before assigning, as the setter expects.
          this.AutoScrollPosition = new Point(autoScollPos.X + delta.X, autoScollPos.Y + delta.Y);
        }
      }
    }
    #endregion Drag and Drop Support
  }
}
