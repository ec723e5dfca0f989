/*
 * Small filled square or circle drawn at a fixed rectangle, which shows an edit cursor while the
 * mouse is over it and restores the canvas cursor when the mouse leaves. Its whole geometry is
 * m_bounds: hit testing, containment, edit and display bounds all read it. Each flip, move, rotate
 * and scale builds a matrix and passes it with m_bounds to CyGfxMethods.ApplyTransform, which
 * replaces m_bounds. The cursor restore in pvt_OnMouseLeave relies on pvt_OnMouseEnter having run
 * first and saved the previous cursor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Diagramming shape that supports editing shapes.
    /// </summary>
    public class CyEditHandleDragShape : CyShape
    {
        /// <summary>
        /// The pen and cursor are kept as given; nothing in this class disposes them, and the brush
        /// for the fill is made fresh on every draw.
        /// </summary>
        public CyEditHandleDragShape(RectangleF bounds, Pen outlinePen, Color fillColor, Cursor editCursor, CyDirection direction, bool isCircle)
        {
            m_bounds = bounds;
            m_pen = outlinePen;
            m_fillColor = fillColor;
            m_editCursor = editCursor;
            m_dir = direction;
            m_isCircle = isCircle;

            this.pvt_SetBoundsAndRefresh();
        }

        /// <summary>
        /// Read-only: set only by the constructor, and no transform below changes it.
        /// </summary>
        public CyDirection Direction
        {
            get
            {
                return m_dir;
            }
        }
        /// <summary>
        /// The rectangle bounds of this shape.
        /// </summary>
        public RectangleF Bounds
        {
            get
            {
                return m_bounds;
            }
            // Assigns m_bounds directly, with none of the follow-up that the constructor and
            // SetLocation(PointF) perform.
            set
            {
                m_bounds = value;
            }
        }
        /// <summary>
        /// The Size of this shape.
        /// </summary>
        public SizeF Size
        {
            get
            {
                return m_bounds.Size;
            }
            set
            {
                m_bounds.Size = value;
            }
        }
        /// <summary>
        /// Moves only the top-left corner, so the size is kept; unlike the PointF overload it does
        /// not call pvt_UpdateMaxDisplayBounds.
        /// </summary>
        public void SetLocation(float x, float y)
        {
            this.m_bounds.X = x;
            this.m_bounds.Y = y;
        }
        public void SetLocation(PointF pt)
        {
            this.m_bounds.X = pt.X;
            this.m_bounds.Y = pt.Y;
            this.pvt_UpdateMaxDisplayBounds();
        }

        /// <summary>
        /// Gets or sets whether or not the mouse is overtop of this shape.
        /// </summary>
        public bool MouseEntered
        {
            get
            {
                return m_mouseEntered;
            }
            set
            {
                m_mouseEntered = value;
            }
        }

        /// <summary>
        /// Overrides CyCollectionItem.UserFriendlyIdentification.
        /// </summary>
        public override string UserFriendlyIdentification
        {
            get
            {
                return String.Format("Edit Handle [{0}]", NorleNo.Common.Base.CyBasic.ToString(this.EditBounds, 1));
            }
        }

        /// <summary>
        /// Overrides CyShape.Location.  Gets this shape's location.
        /// </summary>
        public override PointF Location
        {
            get
            {
                return m_bounds.Location;
            }
        }

        //members
        private RectangleF m_bounds;
        private Pen m_pen;
        private Color m_fillColor;
        private Cursor m_editCursor;
        private Cursor m_prevCursor;
        private CyDirection m_dir;
        //other variables
        private bool m_mouseEntered;
        private bool m_isCircle;

        /// <summary>
        /// CyCollection.CalcEditBounds.
        /// </summary>
        /// <returns>
        /// This shape's m_bounds.
        /// </returns>
        public override RectangleF pvt_CalcEditBounds()
        {
            return this.m_bounds;
        }

        /// <summary>
        /// CyDiagramItem.CalcDisplayBounds.
        /// </summary>
        /// <param name="style"></param>
        /// <returns>
        /// m_bounds with the outline width of the style accounted for.
        /// </returns>
        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            // Inflate grows every side by the outline width so the stroke is counted, e.g. bounds
            // (0,0,6,6) with width 2 give (-2,-2,10,10).
            RectangleF rect = m_bounds;
            rect.Inflate(style.EffectiveOutlineWidth, style.EffectiveOutlineWidth);
            return rect;
        }

        /// <summary>
        /// CyCollection.OnMouseEnter.
        /// </summary>
        public override void pvt_OnMouseEnter(EventArgs e)
        {
            CyCanvas canvas = this.GetAncestralCanvas();
            if (canvas != null)
            {
                // The canvas cursor is saved before it is replaced so that pvt_OnMouseLeave can
                // put it back.
                m_prevCursor = canvas.Cursor;
                canvas.Cursor = m_editCursor;
            }
            // Set even when no canvas is found, so the flag tracks the mouse and not the cursor
            // swap.
            m_mouseEntered = true;
            base.pvt_OnMouseEnter(e);
        }

        /// <summary>
        /// CyCollection.OnMouseLeave.
        /// </summary>
        public override void pvt_OnMouseLeave(EventArgs e)
        {
            CyCanvas canvas = this.GetAncestralCanvas();
            // Restores only after a matching enter, so a leave without an enter does not write
            // m_prevCursor onto the canvas.
            if (m_mouseEntered == true)
            {
                if (canvas != null)
                {
                    canvas.Cursor = m_prevCursor;
                }
            }
            m_mouseEntered = false;
            base.pvt_OnMouseLeave(e);
        }

        /// <summary>
        /// CyDiagramItem.DiagramDraw.
        /// </summary>
        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            if (this.Visible)
            {
                using (Brush solid_brush = new SolidBrush(m_fillColor))
                {
                    // Fill first, then outline, so the outline is drawn over the fill's edge.
                    if (m_isCircle == true)
                    {
                        e.Graphics.FillEllipse(solid_brush, m_bounds.X, m_bounds.Y, m_bounds.Width, m_bounds.Height);
                        e.Graphics.DrawEllipse(m_pen, m_bounds.X, m_bounds.Y, m_bounds.Width, m_bounds.Height);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(solid_brush, m_bounds.X, m_bounds.Y, m_bounds.Width, m_bounds.Height);
                        e.Graphics.DrawRectangle(m_pen, m_bounds.X, m_bounds.Y, m_bounds.Width, m_bounds.Height);
                    }
                }
            }
        }

        /// <summary>
        /// CyDiagramItem.IsHitting
        /// </summary>
        /// <returns>
        /// true if the location falls within the bounds.
        /// </returns>
        public override bool IsHitting(PointF pt_world)
        {
            // Tests the bounding rectangle even for circle handles, so points in the corners
            // outside the ellipse still hit; RectangleF.Contains counts the left and top edges but
            // not the right and bottom ones.
            return m_bounds.Contains(pt_world);
        }

        /// <summary>
        /// CyCollection.ContainedIn.
        /// </summary>
        public override bool ContainedIn(RectangleF rect)
        {
            // True only when the whole handle lies inside rect; partial overlap returns false.
            return rect.Contains(m_bounds);
        }

        /// <summary>
        /// CyCollection.SingleFlipHorizontalAt.
        /// </summary>
        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            System.Drawing.Drawing2D.Matrix m = CyShape.GetMatrixFlipHorizontalAt(pt);
            // ApplyTransform maps only the top-left and bottom-right corners and spans the new
            // rectangle between them, so a flip can leave a negative width or height in m_bounds.
            m_bounds = CyGfxMethods.ApplyTransform(m, m_bounds);
        }

        /// <summary>
        /// CyCollection.SingleFlipVerticalAt.
        /// </summary>
        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            System.Drawing.Drawing2D.Matrix m = CyShape.GetMatrixFlipVerticalAt(pt);
            m_bounds = CyGfxMethods.ApplyTransform(m, m_bounds);
        }

        /// <summary>
        /// CyCollection.SingleMoveBy.
        /// </summary>
        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            System.Drawing.Drawing2D.Matrix m = CyShape.GetMatrixMoveBy(deltaX, deltaY);
            // For example, bounds (10,10,4,4) moved by (5,-2) become (15,8,4,4).
            m_bounds = CyGfxMethods.ApplyTransform(m, m_bounds);
        }

        /// <summary>
        /// CyCollection.SingleRotateAt.
        /// </summary>
        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            System.Drawing.Drawing2D.Matrix m = CyShape.GetMatrixRotateAt(degrees, fixedPt);
            // Only the two opposite corners are rotated, so the result is the rectangle they span,
            // not the rotated square.
            m_bounds = CyGfxMethods.ApplyTransform(m, m_bounds);
        }

        /// <summary>
        /// CyCollection.SingleScaleAt.
        /// </summary>
        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            System.Drawing.Drawing2D.Matrix m = CyShape.GetMatrixScaleAt(scaleX, scaleY, fixedPt);
            // Scaling about fixedPt also moves the corner; e.g. (10,10,4,4) scaled by 2 about the
            // origin becomes (20,20,8,8).
            m_bounds = CyGfxMethods.ApplyTransform(m, m_bounds);
        }
    }
}
