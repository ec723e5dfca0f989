/*
 * Lets the user drag either end of an arc to change its start and sweep angles. Two small square
 * handles sit on the first and last points of the arc's path. DragStarted records the angle of the
 * grabbed end about the center of the arc's creation rectangle. Each Dragging call turns the
 * change in mouse angle into new start and sweep values and previews them through EditArc;
 * DragCompleted commits them and DragCancel restores the cached endpoints. The file also defines
 * an event argument that carries three points and a cancel flag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.GdeGfxlib {
    #region CyArcShapeEditHandles

    // This provides the "edit handles" for CyArcShape objects.
    public class CyArcShapeEditHandles : CyCompositeShape, ICyEditHandle {
        /// <summary>
        /// A GDI+ pen of width 0 always draws one pixel wide, whatever the zoom.
        /// </summary>
        static private Pen m_pen = new Pen(Color.Black, 0.0f);
        /// <summary>
        /// Handle size in screen units; GetAdjustedEditHandleSize divides it by the zoom so handles
        /// keep their on-screen size.
        /// </summary>
        static private SizeF m_localEditHandleSize = new SizeF(4.0f, 4.0f);
        private SizeF m_AdjustedEditHandleSize;
        private CyArcShape m_arcShape;
        private CyEditHandleDragShape m_end1;
        private CyEditHandleDragShape m_end2;
        private PointF m_point1;
        private PointF m_point2;
        private float m_startAngle;
        private float m_sweepAngle;

        /// <summary>
        /// The handle that was under the mouse at mouse-down, so it can get the mouse-leave that
        /// was held back during the drag.
        /// </summary>
        private CyShape m_lastShapeClicked;
        /// <summary>
        /// Stays true while the left button is held, which stops enter and leave events from
        /// reaching the handles mid-drag.
        /// </summary>
        private bool m_mouseDown;
        private bool m_draggingPt1;
        private bool m_draggingPt2;
        /// <summary>
        /// Running angles that build up across Dragging calls; they become m_startAngle and
        /// m_sweepAngle only in DragCompleted.
        /// </summary>
        private float m_changedStartAngle;
        private float m_changedSweepAngle;

        /// <summary>
        /// Mouse angles in degrees within [0, 360), taken about the arc's center.
        /// </summary>
        private double m_previousMouseAngle;
        private double m_currentMouseAngle;

        /// <summary>
        /// GetHicon creates an unmanaged icon handle, which Dispose releases with DestroyIcon.
        /// </summary>
        private IntPtr m_cursorPtr;
        private Cursor m_cursor;
        #region Constructors and Destructors

        public CyArcShapeEditHandles(CyArcShape arcShape) {
            this.m_arcShape = arcShape;

            m_AdjustedEditHandleSize = GetAdjustedEditHandleSize();

            // The first and last path points are the two ends of the arc, where the handles are
            // centered.
            this.m_point1 = arcShape.GPath.PathPoints[0];
            this.m_point2 = arcShape.GPath.GetLastPoint();
            this.m_startAngle = arcShape.StartAngle;
            this.m_sweepAngle = arcShape.SweepAngle;

            Bitmap pConnectorCursor = gfx.ArcLocalHandleCursor;
            m_cursorPtr = pConnectorCursor.GetHicon();
            m_cursor = new Cursor(m_cursorPtr);

            // RectangleF takes a top-left corner, so CenterToCorner shifts the handle so that it
            // is centered on the endpoint.
            m_end1 = new CyEditHandleDragShape(new RectangleF(CenterToCorner(m_point1), m_AdjustedEditHandleSize), m_pen, CyGlobalEditHandles.CornerHandleFillColor, m_cursor, CyDirection.NONE, true);
            m_end2 = new CyEditHandleDragShape(new RectangleF(CenterToCorner(m_point2), m_AdjustedEditHandleSize), m_pen, CyGlobalEditHandles.CornerHandleFillColor, m_cursor, CyDirection.NONE, true);

            Add(new CyShape[] { m_end1, m_end2 });
        }
        #endregion

        #region Properties and Events

        private SizeF GetAdjustedEditHandleSize() {
            // Off the canvas the zoom counts as 1; at zoom 2 the 4x4 handle becomes 2x2 world
            // units, which is still 4 pixels on screen.
            float zoom = m_arcShape.IsOnCanvas ? m_arcShape.Canvas.ZoomScale : 1.0f;

            return new SizeF(m_localEditHandleSize.Width / zoom, m_localEditHandleSize.Height / zoom);
        }

        #endregion

        #region Methods

        private PointF CenterToCorner(PointF center) {
            SizeF size = GetAdjustedEditHandleSize();
            return new PointF(center.X - (size.Width / 2.0f), center.Y - (size.Height / 2.0f));
        }

        /// <summary>
        /// Angle of the point about the creation rectangle's center, moved into [0, 360): for
        /// example, -90 becomes 270.
        /// </summary>
        private double GetCurrectMouseAngle(PointF mousePreWorldLocation) {
            PointF point = new CyRectangleF(m_arcShape.CreationRect).Center;
            double angle = CyMath.GetPointAngleDegrees(mousePreWorldLocation, point);
            if (angle < 0) {
                return angle + 360;
            }

            return angle;
        }

        private void MoveEditHandles(PointF point1OnEllipse, PointF point2OnEllipse) {
            m_end1.SetLocation(CenterToCorner(point1OnEllipse));
            m_end2.SetLocation(CenterToCorner(point2OnEllipse));
            pvt_SetBoundsAndRefresh();
        }

        #endregion

        #region ICyEditHandle Members

        /// <summary>
        /// Half a grid unit, or 0 while the shape is not on a canvas.
        /// </summary>
        protected override float SelectionMarginSize {
            get {
                // Note that this has to be in the getter and not the constructor, because "base.Canvas" could be null there.
                return (Canvas == null) ? 0 : Canvas.GridUnit / 2.0f;
            }
        }

        public override void pvt_OnMouseEnter(System.EventArgs e) {
            base.pvt_OnMouseEnter(e);
            // Forward hover to the sub-shape only when no drag is in progress.
            if (!m_mouseDown && LastShapeHit != null) {
                LastShapeHit.pvt_OnMouseEnter(e);
            }
        }

        public override void pvt_OnMouseLeave(System.EventArgs e) {
            base.pvt_OnMouseLeave(e);
            // If the pointer leaves while the left button is still down, the handle gets no leave
            // event and keeps its hover state until the drag ends.
            if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left) {
                m_mouseDown = true;
            }
            else {
                m_mouseDown = false;
            }

            if (!m_mouseDown && LastShapeHit != null) {
                LastShapeHit.pvt_OnMouseLeave(e);
            }
        }

        public override void pvt_OnMouseDown(MouseEventArgs e) {
            base.pvt_OnMouseDown(e);
            m_mouseDown = true;
            m_lastShapeClicked = GetSubShapeAtClientPt(e.Location);
        }

        #endregion

        #region Overrides of CyShape

        public override RectangleF pvt_CalcEditBounds() {
            return m_arcShape.GPath.GetBounds();
        }

        public override RectangleF pvt_CalcDisplayBounds(CyStyle style) {
            // While dragging, bounds come from the previewed path widened by its outline, so the
            // area of the arc being changed gets repainted. The default outline is used when the
            // style has none.
            if (m_draggingPt1 || m_draggingPt2) {
                if (style.Outline != null) {
                    return m_arcShape.EditGraphicPath.GetBounds(CyGfxMethods.IdentityMatrix, style.Outline);
                }
                else {
                    return m_arcShape.EditGraphicPath.GetBounds(CyGfxMethods.IdentityMatrix, CyGfxMethods.DefaultStyle.Outline);
                }
            }
            else {
                return m_arcShape.pvt_CalcDisplayBounds(style);
            }
        }

        #endregion

        #region Overrides of CyCompositeShape

        protected override void Dispose(bool wasUser) {
            // The icon handle is unmanaged and is released on every path; the managed Cursor is
            // disposed only when wasUser is true.
            NativeMethods.DestroyIcon(m_cursorPtr);
            if (wasUser) {
                m_cursor.Dispose();
            }
            base.Dispose(wasUser);
        }

        #endregion

        #region ICyEditHandle Members

        public void DragStarted(MouseEventArgs e) {
            // Each drag starts from the committed angles.
            m_changedStartAngle = m_startAngle;
            m_changedSweepAngle = m_sweepAngle;

            if (LastShapeHit == m_end1) {
                m_draggingPt1 = true;
                // The first angle comes from the grabbed endpoint itself, with the transform
                // undone, so the first offset is measured from the arc's end.
                m_previousMouseAngle = GetCurrectMouseAngle(CyGfxMethods.UndoTransform(m_arcShape.Transform, m_point1));
            }
            else if (LastShapeHit == m_end2) {
                m_draggingPt2 = true;
                m_previousMouseAngle = GetCurrectMouseAngle(CyGfxMethods.UndoTransform(m_arcShape.Transform, m_point2));
            }

            m_arcShape.EditStart(true);
        }

        public void Dragging(MouseEventArgs e) {
            // The mouse is snapped to the grid, then moved back into the arc's untransformed
            // space, the same space as the center used by GetCurrectMouseAngle.
            PointF point = CyGfxMethods.GetNearestGridPoint(m_arcShape.Canvas.GridUnit, m_arcShape.Canvas.ClientToWorld(e.Location));
            point = CyGfxMethods.UndoTransform(m_arcShape.Transform, point);

            m_currentMouseAngle = GetCurrectMouseAngle(point);

            float startAngle = 0;
            float sweepAngle = 0;

            // Wraps the offset into [-180, 180] so that crossing 0° counts as a small step: from
            // 350 to 10 gives -340, then +360 = 20.
            double offset = m_currentMouseAngle - m_previousMouseAngle;

            if (offset > 180) {
                offset -= 360;
            }

            if (offset < -180) {
                offset += 360;
            }

            if (m_draggingPt1) {
                // Moving the start end shifts the start and shrinks the sweep by the same amount,
                // so the other end stays put: start 0 and sweep 90 with offset 10 give start 10
                // and sweep 80.
                startAngle = m_changedStartAngle + (float)offset;
                sweepAngle = m_changedSweepAngle - (float)offset;
            }
            else if (m_draggingPt2) {
                // Moving the far end changes only the sweep; the start stays at the committed
                // value.
                startAngle = m_startAngle;
                sweepAngle = m_changedSweepAngle + (float)offset;
            }

            // A sweep within ±0.1 is forced to 0.1 so the arc never collapses to zero length.
            if (sweepAngle > -0.1 && sweepAngle < 0.1) {
                sweepAngle = 0.1f;
            }

            // Past ±365 the sweep drops back one turn: 370 becomes 10.
            if (sweepAngle > 365) {
                sweepAngle -= 360;
            }

            if (sweepAngle < -365) {
                sweepAngle += 360;
            }


            m_changedStartAngle = startAngle;

            // Between 360 and 365 the sweep is clamped to a full circle: 362 becomes 360.
            if (360 < sweepAngle && sweepAngle < 365) {
                sweepAngle = 360f;
            }

            if (-365 < sweepAngle && sweepAngle < -360) {
                sweepAngle = -360f;
            }

            m_changedSweepAngle = sweepAngle;
            // The next offset is measured from this position.
            m_previousMouseAngle = m_currentMouseAngle;

            m_arcShape.EditArc(startAngle, sweepAngle);
            // The handles follow the ends of the previewed path.
            MoveEditHandles(m_arcShape.EditGraphicPath.PathPoints[0], m_arcShape.EditGraphicPath.GetLastPoint());
        }

        public void DragCancel() {
            m_draggingPt1 = m_draggingPt2 = false;
            m_mouseDown = false;
            if (m_lastShapeClicked != null) {
                m_lastShapeClicked.pvt_OnMouseLeave(new EventArgs());
            }
            // Throws away the preview, then puts the handles back on the committed endpoints.
            m_arcShape.EditCancel();
            MoveEditHandles(m_point1, m_point2);
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        public void DragCompleted(MouseEventArgs e) {
            m_draggingPt1 = m_draggingPt2 = false;
            m_mouseDown = false;
            // After the commit, the endpoints are read again from the committed path, and the
            // running angles become the committed ones.
            m_arcShape.EditCommit();
            m_point1 = m_arcShape.GPath.PathPoints[0];
            m_point2 = m_arcShape.GPath.GetLastPoint();
            this.m_startAngle = m_changedStartAngle;
            this.m_sweepAngle = m_changedSweepAngle;
            
            m_arcShape.CommitEditArc(m_startAngle, m_sweepAngle);

            PointF point = m_arcShape.Canvas.ClientToWorld(e.Location);
            // If the button is released outside this shape, or over a different handle than the
            // one pressed, the pressed handle gets the leave it missed during the drag.
            if (!IsHitting(point) || LastShapeHit != m_lastShapeClicked) {
                if (m_lastShapeClicked != null) {
                    m_lastShapeClicked.pvt_OnMouseLeave(e);
                }
            }
        }

        public void ZoomScaleChanged(EventArgs e) {
            pvt_UpdateEditBounds();
            // The handles are resized first because MoveEditHandles works out the corners from the
            // new size.
            m_end1.Size = GetAdjustedEditHandleSize();
            m_end2.Size = GetAdjustedEditHandleSize();
            MoveEditHandles(m_point1, m_point2);
        }

        #endregion

        #region ICyEditHandle Members


        public CyShape GetHandleShape() {
            return this;
        }

        public void HandleBoundsChanged() {
            // The arc was changed from outside, so the cached angles and endpoints are read again
            // before the handles move.
            m_startAngle = m_arcShape.StartAngle;
            m_sweepAngle = m_arcShape.SweepAngle;
            this.m_point1 = m_arcShape.GPath.PathPoints[0];
            this.m_point2 = m_arcShape.GPath.GetLastPoint();

            MoveEditHandles(this.m_point1, this.m_point2);
        }

        #endregion
    }
    #endregion

    #region CyBezierCurveArg class

    /// <summary>
    /// Event data with the start, middle and end points of a curve, plus a Cancel flag that starts
    /// out false.
    /// </summary>
    public class CyBezierCurveArg : EventArgs {
        public PointF Start;
        public PointF Middle;
        public PointF End;
        public bool Cancel;

        public CyBezierCurveArg(PointF start, PointF middle, PointF end) {
            Start = start;
            Middle = middle;
            End = end;
            Cancel = false;
        }
    }
    #endregion
}
