using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Represents a little rectangle that can be rubber-banded to select shapes.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1063:ImplementIDisposableCorrectly")]
    public class CySelectionRectangle : System.IDisposable
    {
        /// <summary>
        /// Gets if the selection rectangle has been started.
        /// </summary>
        public bool Started
        {
            get
            {
                return m_started;
            }
        }
        /// <summary>
        /// Gets the world pt that was used to start this selection rectangle.
        /// </summary>
        public PointF StartWorldPt
        {
            get
            {
                return m_startWorldPt;
            }
        }
        /// <summary>
        /// Gets the stop world point where this selection rectangle stopped at.
        /// </summary>
        public PointF StopWorldPt
        {
            get
            {
                return m_stopWorldPt;
            }
        }

        /// <summary>
        /// Constructs a selection rectangle.
        /// </summary>
        /// <param name="parent"></param>
        public CySelectionRectangle(CyCanvas parent)
        {
            m_parent = parent;
            // Every instance shares the static default pen, so Dispose must never dispose it.
            m_pen = m_defaultPen;
            m_started = false;
            m_startWorldPt = new PointF();
            m_stopWorldPt = new PointF();
        }
        /// <summary>
        /// Constructs a selection reactangle with the given pen.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="pen"></param>
        public CySelectionRectangle(CyCanvas parent, Pen pen)
        {
            m_parent = parent;
            m_pen = pen;
            m_started = false;
            m_startWorldPt = new PointF();
            m_stopWorldPt = new PointF();
        }

        /// <summary>
        /// Draws the selection rectangle.
        /// </summary>
        /// <param name="e"></param>
        protected void Draw(object sender, PaintEventArgs e)
        {
            // GetRectangle normalizes the corners, so the band draws correctly in any drag
            // direction.
            RectangleF r = CyGfxMethods.GetRectangle(m_startWorldPt, m_stopWorldPt);
            e.Graphics.DrawRectangle(m_pen, r.X, r.Y, r.Width, r.Height);
        }

        /// <summary>
        /// Starts the selection rectangle at the given client cursor point.
        /// </summary>
        public void StartAtClientPt(PointF clientPoint)
        {
            PointF p = m_parent.ClientToWorld(clientPoint);
            this.StartAtWorldPt(p);
        }

        /// <summary>
        /// Starts the selection rectangle at the given world point.
        /// </summary>
        public void StartAtWorldPt(PointF worldPoint)
        {
            m_started = true;
            m_startWorldPt = worldPoint;
            // Starts as a zero-size rectangle at the press point.
            m_stopWorldPt = worldPoint;
            // Each start adds one Paint handler and each stop removes one, so starts and stops
            // should be paired.
            m_parent.Paint += Draw;
        }
        /// <summary>
        /// Stops the selection rectangle at the given point in client space and returns the ending location.
        /// </summary>
        public RectangleF StopAtClientPt(PointF clientPoint)
        {
            PointF p = m_parent.ClientToWorld(clientPoint);
            return this.StopAtWorldPt(p);
        }
        /// <summary>
        /// Stops the selection rectangle at the given point in world space and returns the ending location.
        /// </summary>
        public RectangleF StopAtWorldPt(PointF worldPoint)
        {
            // Removed before the started check. Removing a handler that was never added does
            // nothing.
            m_parent.Paint -= Draw;
            if (m_started == true)
            {
                RectangleF prevWorldRect = CyGfxMethods.GetRectangle(m_startWorldPt, m_stopWorldPt);
                RectangleF newWorldRect = CyGfxMethods.GetRectangle(m_startWorldPt, worldPoint);
                m_stopWorldPt = worldPoint;
                m_started = false;
                // The handler is already gone, so repainting the union of the old and new
                // rectangles erases the last drawn band.
                this.Refresh(prevWorldRect, newWorldRect);
                RectangleF rect = m_parent.WorldToClient(CyGfxMethods.GetRectangle(m_startWorldPt, worldPoint));
                return rect;
            }
            // A stop without a start returns Empty.
            return RectangleF.Empty;
        }

        /// <summary>
        /// Refreshes the parent canvas from the previous world rectangle to the new world rectangle.  This will cause the
        /// needed refresh to work properly.
        /// </summary>
        /// <param name="oldWorldRect"></param>
        /// <param name="newWolrdRect"></param>
        private void Refresh(RectangleF oldWorldRect, RectangleF newWolrdRect)
        {
            // The union also covers area the band has just left, so a shrinking drag leaves no
            // trace.
            RectangleF updateWorldRect = RectangleF.Union(oldWorldRect, newWolrdRect);
            RectangleF updateClientRect = m_parent.WorldToClient(updateWorldRect);
            // Adds a 2-unit margin in client space so the stroke on the edges is repainted too.
            updateClientRect.Inflate(2.0F, 2.0F);
            m_parent.Invalidate(CyGfxMethods.ExpandForRefresh(updateClientRect));
        }

        /// <summary>
        /// Changes the current end point of the selection rectangle in client space.
        /// </summary>
        public void UpdateCurrentStopClientPt(PointF currentStopClientPt)
        {
            PointF p = m_parent.ClientToWorld(currentStopClientPt);
            this.UpdateCurrentStopWorldPt(p);
        }
        /// <summary>
        /// Changes the current end point of the selection rectangle in world space.
        /// </summary>
        public void UpdateCurrentStopWorldPt(PointF currentStopWorldPt)
        {
            RectangleF oldWorldRect = CyGfxMethods.GetRectangle(m_startWorldPt, m_stopWorldPt);
            RectangleF newWorldRect = CyGfxMethods.GetRectangle(m_startWorldPt, currentStopWorldPt);
            m_stopWorldPt = currentStopWorldPt;
            this.Refresh(oldWorldRect, newWorldRect);
        }

        /// <summary>
        /// Dispose the selection rectangle.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose this selection rectangle.
        /// </summary>
        /// <param name="disposing"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path passes false and touches no pen.
            if (disposing == true)
            {
                try
                {
                    // Only a pen supplied by the caller is disposed. The default pen is shared by
                    // all instances.
                    if (m_pen != null && m_pen != m_defaultPen)
                    {
                        m_pen.Dispose();
                    }
                }
                catch (ArgumentException)
                {
                }
            }
        }
        /// <summary>
        /// Finalize this selection rectangle.
        /// </summary>
        ~CySelectionRectangle()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Width 0 draws one pixel wide at any zoom.
        /// </summary>
        static Pen m_defaultPen = new Pen(Color.Red, 0.0F);

        //data members
        /// <summary>
        /// The parent CyCanvas.
        /// </summary>
        protected CyCanvas m_parent;
        /// <summary>
        /// The pen associated with this selection rectangle.
        /// </summary>
        protected Pen m_pen;
        /// <summary>
        /// Specifies whether this selection rectangle has been started.
        /// </summary>
        protected bool m_started;
        /// <summary>
        /// Contains the world start point for this rectangle.
        /// </summary>
        protected PointF m_startWorldPt;
        /// <summary>
        /// Specifies the end point for this reactangle.  This is not definitive until the rectangle is stopped.
        /// </summary>
        protected PointF m_stopWorldPt;
    }
}
