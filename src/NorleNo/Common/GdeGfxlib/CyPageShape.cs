/*
 * Draws a page: a rectangle with a gray drop shadow offset 5 units right and down, a grid clipped
 * to the page, and a margin frame. Display bounds are widened by the shadow offset so that
 * repaints cover the shadow. The exact page rectangle is captured at the same time for Draw to
 * use.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NorleNo.Common.GdeGfxlib
{
    public class CyPageShape : CyRectangleShape
    {
        const float m_vShadowOffset = 5;
        const float m_hShadowOffset = 5;

        /// <summary>
        /// Page rectangle without the shadow, set when display bounds are computed.
        /// </summary>
        RectangleF m_exactBounds;

        CyGrid m_grid;
        RectangleF m_margin;
        Color m_marginColor;


        public CyGrid Grid
        {
            get { return m_grid; }
            set
            {
                m_grid = value;
                pvt_Refresh(CyGfxMethods.IdentityMatrix); // redraw exact bounds rectangle shape between grid visibillity changes 2nd issue
            }
        }

        public bool GridVisible
        {
            get { return m_grid.Visible; }
            set
            {
                m_grid.Visible = value;
                pvt_Refresh(CyGfxMethods.IdentityMatrix); // redraw exact bounds rectangle shape between grid visibillity changes 2nd issue
            }
        }

        public void SetGrid(CyGrid grid)
        {
            Grid = grid;
        }

        public Color MarginColor
        {
            get { return m_marginColor; }
            set { m_marginColor = value; }
        }
        public RectangleF Margin { get { return m_margin; } }

        #region Factory members
        public CyPageShape(RectangleF rect, RectangleF margin)
            : base(rect)
        {
            // The page gets its own hidden grid until one is shown or replaced.
            m_grid = new CyGrid();
            m_grid.Visible = false;

            m_margin = margin;

            m_marginColor = Color.DarkBlue;

            pvt_SetBoundsAndRefresh();

        }


        #endregion

        #region ICyShape members
        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            RectangleF rcMax = base.pvt_CalcDisplayBounds(style);

            // A rectangle's path holds four corners, and points 0 and 2 are opposite corners.
            // Paths with any other point count leave the previous exact bounds.
            if (4 == m_gpath.PointCount)
                m_exactBounds = RectangleF.FromLTRB(m_gpath.PathPoints[0].X, m_gpath.PathPoints[0].Y, m_gpath.PathPoints[2].X, m_gpath.PathPoints[2].Y);


            // Base bounds of 600 by 800 become 605 by 805, which covers the shadow.
            rcMax = new RectangleF(rcMax.X, rcMax.Y, rcMax.Width + m_hShadowOffset, rcMax.Height + m_vShadowOffset);

            return rcMax;
        }

        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            // The shadow is drawn first so the page covers it; then come the page, the grid and
            // the margin on top.
            if (Visible)
            {
                {
                    using (Brush gray = new SolidBrush(Color.FromArgb(0xff, 0x69, 0x69, 0x69)))
                        e.Graphics.FillRectangle(gray,
                            m_exactBounds.X + m_hShadowOffset, m_exactBounds.Y + m_vShadowOffset,
                            m_exactBounds.Width, m_exactBounds.Height);
                }

                base.pvt_Draw(e, style);
                // The grid is limited to the part of the repaint area inside the page.
                m_grid.Draw(e.Graphics, RectangleF.Intersect(e.ClipRectangle, m_exactBounds), this.Canvas.ZoomScale);

                DrawMargin(e);
            }
        }




        public void DrawMargin(PaintEventArgs e)
        {
            // An empty margin rectangle means no frame is drawn.
            if (m_margin != RectangleF.Empty)
            {
                using (Pen ppen = new Pen(m_marginColor, 0))
                    e.Graphics.DrawRectangle(ppen, m_margin.X, m_margin.Y, m_margin.Width, m_margin.Height);
            }
        }

        #endregion
    }
}
