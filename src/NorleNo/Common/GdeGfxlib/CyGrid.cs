/*
 * Draws a snap grid, either as lines or as 2-pixel dots, and snaps points to the nearest grid
 * position. Spacing is kept in world units. Draw maps one grid cell through the graphics transform
 * to get its on-screen size, then works out which column and row indices fall inside the clip
 * rectangle. It draws major marks on every MajorSpacing-th index and minor marks on the rest.
 * Minor marks are dropped once a cell is smaller than MIN at the given scale, and the whole grid
 * is dropped once a major cell is.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
	[CySerializable(Version=1), CyTypeMapper]
    [Guid("BD2659BA-1871-40e7-A118-02E8123E9D69")]
    public class CyGrid 
    {
        /// <summary>
        /// Smallest spacing times scale at which marks are drawn. Draw tests both the minor cell
        /// and the major cell (spacing times MajorSpacing) against it.
        /// </summary>
        protected const float MIN = 3;
        /// <summary>
        /// Side of each square dot in dot mode. The half size centres the square on the grid point.
        /// </summary>
        const float m_dotSize = 2;
        const float m_halfDotSize = 1;

        protected float m_horizontalSpacing;
        protected float m_verticalSpacing;
        protected bool m_visible;
        protected bool m_lines;
        protected CyPen m_majorPen, m_minorPen;
        private SolidBrush m_majorBrush, m_minorBrush;
        GraphicsUnit m_unit;
        int m_majorSpacing;

        /// <summary>
        /// Spacing converted to points by UpdateSpacingInPoints. Only the inch and point units are
        /// converted.
        /// </summary>
        float m_hSpacingInPoints;
        float m_vSpaceingInPoints;

        public Color MajorPenColor
        {
            get { return m_majorPen.Pen.Color; }
            // A new color creates a new pen and a matching solid brush, so line mode and dot mode
            // use the same color.
            set
            {
                Trace.Assert(true, "MajorPen cannot equal null");
                m_majorPen = new CyPen(value);
                m_majorBrush = new SolidBrush(m_majorPen.Pen.Color);
            }
        }

        public Color MinorPenColor
        {
            get { return m_minorPen.Pen.Color; }
            set
            {
                Trace.Assert(true, "MinorPen cannot equal null");
                m_minorPen = new CyPen(value);
                m_minorBrush = new SolidBrush(m_minorPen.Pen.Color);
            }
        }

        public GraphicsUnit Unit
        {
            get { return m_unit; }
            // A new unit reconverts both spacings. Units other than inch or point leave the
            // previous converted values in place.
            set
            {
                m_unit = value;
                UpdateSpacingInPoints();
            }
        }

        public float HorizontalSpacing
        {
            get { return m_horizontalSpacing; }
            set
            {
                m_horizontalSpacing = value;
                UpdateSpacingInPoints();
            }
        }

        public float VerticalSpacing
        {
            get { return m_verticalSpacing; }
            set
            {
                m_verticalSpacing = value;
                UpdateSpacingInPoints();
            }
        }

        /// <summary>
        /// Every MajorSpacing-th row and column index is major. A value of zero or less makes the
        /// major-visibility test in Draw fail, so nothing is drawn at all.
        /// </summary>
        public int MajorSpacing
        {
            get { return m_majorSpacing; }
            set { m_majorSpacing = value; }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }
        /// <summary>
        /// True draws grid lines. False draws dots where the lines would cross.
        /// </summary>
        public bool Lines
        {
            get { return m_lines; }
            set { m_lines = value; }
        }

        /// <summary>
        /// This constructor sets no field, so every field keeps its default value until it is
        /// assigned afterwards.
        /// </summary>
        protected CyGrid(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// Default grid is 20 by 20 units.
        /// </summary>
        public CyGrid()
            : this(20, 20)
        {
        }

        /// <summary>
        /// Spacing starts in points, so the converted values equal the raw ones. The grid starts
        /// hidden, with every fifth index major. The pens use width 0, which GDI+ draws one pixel
        /// wide at any zoom. The dot brushes use the same base colors, fully opaque.
        /// </summary>
        public CyGrid(int hSpacing, int vSpacing)
        {
            m_unit = GraphicsUnit.Point;

            m_hSpacingInPoints = m_horizontalSpacing = hSpacing;
            m_vSpaceingInPoints = m_verticalSpacing = vSpacing;

            m_visible = false;
            m_majorSpacing = 5;

            m_majorPen = new CyPen(Color.FromArgb(65, Color.DarkGray), 0);
            m_majorBrush = new SolidBrush(Color.DarkGray);
            m_minorPen = new CyPen(Color.FromArgb(50, Color.LightGray), 0);
            m_minorBrush = new SolidBrush(Color.LightGray);
            m_lines = true;
        }

        /// <summary>
        /// Does nothing unless Visible. clipRectangle is in world units, and scale is used only for
        /// the visibility thresholds; the on-screen cell size comes from the graphics transform.
        /// All drawing happens in device pixels after the transform is reset.
        /// </summary>
        public void Draw(Graphics g, RectangleF clipRectangle, float scale)
        {
            if (m_visible)
            {
                // Save captures the transform, smoothing and pixel offset, so Restore brings back
                // the caller's settings.
                GraphicsState gs = g.Save();
                Matrix orgmatrix = g.Transform;

                // So as we can draw pixel by pixel ...
                g.SmoothingMode = SmoothingMode.None;
                g.PixelOffsetMode = PixelOffsetMode.None;
                g.ResetTransform();

                // first no grid on bounds
                PointF ptnull = GetClosestGridPoint(clipRectangle.Location);
                // ptnull is the grid point nearest the clip's top-left corner. firstgrid's size is
                // the offset from the clip edge to that point, so rr and rb below land on it in
                // device units.
                RectangleF firstgrid = CyGfxMethods.ApplyTransform(orgmatrix, new RectangleF(clipRectangle.X, clipRectangle.Y,
                    ptnull.X - clipRectangle.Left,
                    ptnull.Y - clipRectangle.Top));

                //the normal layer: region currently visible
                RectangleF drawclip = CyGfxMethods.ApplyTransform(orgmatrix, clipRectangle);

                //grid wh==1
                RectangleF tstgrid = CyGfxMethods.ApplyTransform(orgmatrix, new RectangleF(0, 0, m_horizontalSpacing, m_verticalSpacing));

                // tstgrid is one cell anchored at the world origin. Its position is where index 0
                // falls on screen, and its size gives the device spacing w by h.
                float w = tstgrid.Width;
                float h = tstgrid.Height;
                float particalw = m_horizontalSpacing * scale;
                // Example: spacing 20 at scale 0.1 gives 2, which is under MIN, so minor marks are
                // hidden. The major cell is 2 × 5 = 10, so majors still draw. At scale 0.02 even
                // the major cell is 2, and the grid is skipped.
                bool visible = particalw >= MIN && m_verticalSpacing * scale >= MIN;

                bool majorvisible = particalw * MajorSpacing >= MIN && m_verticalSpacing * scale * MajorSpacing >= MIN;


                if (majorvisible)
                {
                    // Truncating division turns device positions into indices. With the cell
                    // origin at 0, w = 20, rr = 40 and a right edge at 135, columns 2 through 6
                    // are drawn.
                    float rr = drawclip.X + firstgrid.Width;
                    float rb = drawclip.Y + firstgrid.Height;

                    //index of grid n that intersect region
                    int lm = (int)((rr - tstgrid.X) / w);
                    int tm = (int)((rb - tstgrid.Y) / h);

                    int rm = (int)((drawclip.Right - tstgrid.X) / w);
                    int bm = (int)((drawclip.Bottom - tstgrid.Y) / h);
                    float xx, yy;
                    if (m_lines)
                    {
                        using (GraphicsPath majorlines = new GraphicsPath())
                        {
                            using (GraphicsPath minorlines = new GraphicsPath())
                            {
                                for (int i = lm; i <= rm; i++)
                                {
                                    xx = i * w + tstgrid.X;
                                    // The modulus is taken on the index, so lines at multiples of
                                    // MajorSpacing counted from the world origin are major
                                    // wherever the clip starts. Negative multiples also give a
                                    // remainder of 0.
                                    if (i % m_majorSpacing == 0)
                                    {
                                        majorlines.AddLine(xx, drawclip.Top, xx, drawclip.Bottom);
                                        // StartFigure keeps each segment separate, so one line's
                                        // end is not joined to the next line's start.
                                        majorlines.StartFigure();
                                    }
                                    else if (visible)
                                    {
                                        minorlines.AddLine(xx, drawclip.Top, xx, drawclip.Bottom);
                                        minorlines.StartFigure();
                                    }
                                }

                                for (int j = tm; j <= bm; j++)
                                {
                                    yy = j * h + tstgrid.Y;
                                    if (j % m_majorSpacing == 0)
                                    {
                                        majorlines.AddLine(drawclip.Left, yy, drawclip.Right, yy);
                                        majorlines.StartFigure();
                                    }
                                    else if (visible)
                                    {
                                        minorlines.AddLine(drawclip.Left, yy, drawclip.Right, yy);
                                        minorlines.StartFigure();
                                    }
                                }

                                // Each path is drawn with a single call per pen.
                                g.DrawPath(m_majorPen.Pen, majorlines);
                                g.DrawPath(m_minorPen.Pen, minorlines);
                            }
                        }
                    }
                    else
                    {
                        float dotSz = m_dotSize;
                        float halfDotSz = m_halfDotSize;

                        // Rather than just drawing a dot, we use fill rectangle.
                        // This way, the dot is drawn once at the top-left corner.
                        // Otherwise, the dot has an appearance of the line.

                        int nCnt = 0;
                        // One minor dot for every column/row crossing, major crossings included.
                        // Columns 2 to 6 and rows 1 to 3 give 5 × 3 = 15.
                        if (visible)
                        {
                            //count the minor and major dots
                            nCnt = (rm - lm + 1) * (bm - tm + 1);
                        }

                        // Approximation to the max number of rectangles.
                        var aryMajorDots = new List<RectangleF>((int)(drawclip.Width * drawclip.Height * 2 / (w * w * m_majorSpacing)));
                        // The list capacity is only an initial size; the list grows if more major
                        // dots are found.
                        var aryMinorDots = new RectangleF[nCnt];
                        int nMinorDot = 0;

                        bool bMajor = false;
                        for (int i = lm; i <= rm; i++)
                        {
                            xx = i * w + tstgrid.X;
                            // A crossing is major only when both its column index and its row
                            // index are multiples of MajorSpacing.
                            bMajor = 0 == (i % m_majorSpacing);
                            for (int j = tm; j <= bm; j++)
                            {
                                yy = j * h + tstgrid.Y;
                                if (bMajor && 0 == (j % m_majorSpacing))
                                {
                                    aryMajorDots.Add(new RectangleF(xx - halfDotSz, yy - halfDotSz, dotSz, dotSz));
                                }
                                // Minor dots go on every crossing, major ones included. The major
                                // brush fills afterwards, so major dots cover them.
                                if (visible)
                                {
                                    aryMinorDots[nMinorDot] = new RectangleF(xx - halfDotSz, yy - halfDotSz, dotSz, dotSz);
                                    ++nMinorDot;
                                }
                            }
                        }
                        // Skips the fill when minor marks are hidden, because nCnt is then zero.
                        if (0 < nCnt)
                            g.FillRectangles(m_minorBrush, aryMinorDots);

                        if (0 < aryMajorDots.Count)
                            g.FillRectangles(m_majorBrush, aryMajorDots.ToArray());
                    }
                }
                // Graphics.Transform returns a copy of the matrix, so it is disposed here. Restore
                // then brings back the caller's transform.
                orgmatrix.Dispose();
                g.Restore(gs);
            }
        }

        /// <summary>
        /// Rounds each coordinate to the nearest multiple of its spacing, counted from the world
        /// origin. With spacing 20, (35, 9) gives (40, 0). Math.Round rounds halves to even, so 30
        /// becomes 40 but 10 becomes 0.
        /// </summary>
        public PointF GetClosestGridPoint(PointF point)
        {
            float x = (float)Math.Round(point.X / m_horizontalSpacing);
            float y = (float)Math.Round(point.Y / m_verticalSpacing);

            return new PointF(x * m_horizontalSpacing, y * m_verticalSpacing);
        }

        /// <summary>
        /// Inch spacing is multiplied by 72 points per inch, so 0.25 becomes 18. Point spacing is
        /// copied. Any other unit leaves the converted values unchanged.
        /// </summary>
        private void UpdateSpacingInPoints()
        {
            switch (m_unit)
            {
                case GraphicsUnit.Inch:
                    m_hSpacingInPoints = m_horizontalSpacing * 72.0f;
                    m_vSpaceingInPoints = m_verticalSpacing * 72.0f;
                    break;
                case GraphicsUnit.Point:
                    m_hSpacingInPoints = m_horizontalSpacing;
                    m_vSpaceingInPoints = m_verticalSpacing;
                    break;
                default:
                    break;
            }
        }
    }
}
