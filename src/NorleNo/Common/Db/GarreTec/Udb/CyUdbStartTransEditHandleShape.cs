using System;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// A small white square crossed by lines on one side of a state. It is editable but not
    /// selectable, and it switches the cursor to a crosshair while hovered.
    /// </summary>
    public sealed class CyUdbStartTransEditHandleShape : CyCompositeShape
    {
        public CyUdbStartTransEditHandleShape(CyUdbStartTransDirection direction)
        {
            Direction = direction;

            Editable = true;
            Selectable = false;

            CyStyle border = new CyStyle(new Pen(Color.Gray, 0), null);

            CyStyle fill = new CyStyle(new Pen(Color.Gray, 0), Brushes.White);

            ValleRixRectangleShape rect = new ValleRixRectangleShape(0, 0, 6, 6);
            rect.SetAllStyles(fill, fill, fill, fill, fill);

            // intentionally extend the line on both sides of the rectangle
            // so that the dragging of this handle's shape will be spread out
            // a little bit in case the user don't get the right position
            // when mouse is down to start the dragging
            ValleRixPolylineShape horLine = new ValleRixPolylineShape(
                new PointF(-Size / 4, Size / 2), new PointF(Size * 5 / 4, Size / 2));
            horLine.SetAllStyles(border, border, border, border, border);

            ValleRixPolylineShape vertLine = new ValleRixPolylineShape(
                new PointF(Size / 2, -Size / 4), new PointF(Size / 2, Size * 5 / 4));
            vertLine.SetAllStyles(border, border, border, border, border);

            Add(rect, horLine, vertLine);
        }

        /// <summary>
        /// Reports the centre of the edit bounds, which is what the parent uses both to place the
        /// handle and to measure distance to it.
        /// </summary>
        public override PointF Location
        {
            get
            {
                CyRectangleF bounds = new CyRectangleF(EditBounds);

                return bounds.Center;
            }
        }

        public bool BeingDragged
        {
            get { return m_beingDragged; }
            // The cursor saved on enter is restored here when a drag ends outside the handle,
            // because the leave event skipped restoring it during the drag.
            set
            {
                m_beingDragged = value;

                // when stop dragging and mouse is no longer inside the shape,
                // try to restore the cursor to the original one (if we change in the first place).
                if (!m_beingDragged && !m_mouseInside)
                {
                    CyCanvas canvas = GetAncestralCanvas();
                    if (canvas != null)
                    {
                        canvas.Cursor = m_prevCursor;
                    }
                }
            }
        }

        public const float Size = 6;

        public override void pvt_OnMouseEnter(EventArgs e)
        {
            m_mouseInside = true;

            // during dragging we will keep the cursor as it is (it should be the default now).
            if (!BeingDragged)
            {
                CyCanvas canvas = GetAncestralCanvas();
                m_prevCursor = canvas.Cursor;
                canvas.Cursor = Cursors.Cross;
            }
            base.pvt_OnMouseEnter(e);
        }

        public override void pvt_OnMouseLeave(EventArgs e)
        {
            m_mouseInside = false;
            // during dragging we will keep the cursor as it is (it should be the default now).
            if (!BeingDragged)
            {
                CyCanvas canvas = GetAncestralCanvas();
                if (canvas != null)
                { // the canvas can be null after the dialog holding the edited shape is closed
                    canvas.Cursor = m_prevCursor;
                }
            }
            

            base.pvt_OnMouseLeave(e);
        }

        private Cursor m_prevCursor;
        private bool m_beingDragged;
        private bool m_mouseInside;

        public readonly CyUdbStartTransDirection Direction;
    }
}
