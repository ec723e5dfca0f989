/*
 * Draws the wiring of a clock diagram on a double-buffered WinForms control, and derived controls
 * call these helpers from their own painting code. Lines, buses, arrowheads, junction dots and
 * labels are placed from the bounds of child controls and from two overridable reference
 * coordinates, FatLineX and FatLineY. Most line helpers follow one pattern: fill the arrowhead
 * with its tip on the end point, then pull the line's end back by the arrow width so the wide pen
 * does not cover the tip. Every pen, brush and temporary format is created and disposed within a
 * single call, so no drawing state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
	public class CySysClksControlBase: UserControl
	{
        protected const int LINE_WIDTH = 2;
        protected const int LINE_HALF_WIDTH = 1;
        protected const int LINE_ARROW_WIDTH = 10;
        protected const int BUS_WIDTH = 5;
        protected const int BUS_HALF_WIDTH = 2;
        protected const int BUS_ARROW_WIDTH = 14;
        protected const int BUS_EDGE_LEN = 15;
		protected const int DOT_RADIUS = 4;
		protected const int VERT_SPACING = 15;
        protected const int HORIZ_SPACING = 10;
        protected const int CLK_LINE_SPACING = 8;
		protected const int FATLINEY_TO_TEXT_OFFSET = 5;
        protected const int TEXT_Y_OFFSET_TO_HORIZ_LINE = -7;
        protected const int TEXT_ROW_GAP = 12;
        /// <summary>
        /// Equals 13, one more than the gap between text rows; DrawLineLeftToRightWith2RowText
        /// starts its first row this far above the line.
        /// </summary>
        protected const int Y_OFFSET_TO_2ND_STR_ROW = (TEXT_ROW_GAP + 1);
        protected const int TEXT_TO_HORIZLINE_OFFSET = 18;
        protected const int MIN_GAP_BETWEEN_CLOCKS = 6;     // in Y
        protected const int Y_GAP_BETWEEN_SOURCES = 40;
        protected static readonly Color TEXT_COLOR = Color.Black;
        protected static readonly Color BUS_COLOR = Color.FromArgb(0xd9, 0xd9, 0xd9);
        protected static readonly Font FONT = new Font(FontFamily.GenericSerif, 8F, FontStyle.Regular);
        /// <summary>
        /// Centered horizontally and Near vertically, so the point passed with this format is the
        /// top-center of the drawn text.
        /// </summary>
        protected static readonly StringFormat FORMAT = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near };
        protected static readonly StringFormat FORMAT_LEFTCENTERALIGN = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        protected static readonly StringFormat FORMAT_RIGHTCENTERALIGN = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };

        protected enum CyDirection
        {
            Up,
            Down,
            Left,
            Right
        }

        public CySysClksControlBase()
        {
            // Painting goes to an off-screen buffer first, which avoids flicker when the many
            // shapes are redrawn.
            DoubleBuffered = true;
        }

        #region Size Constants

        protected virtual int PaddingForDrawing
        {
            get { return 3; }
        }

        /// <summary>
        /// By default the vertical reference line sits 3 pixels inside the right edge of the
        /// minimum size, so an arrowhead ending there stays inside the control. DrawToFatLineX
        /// reads this value.
        /// </summary>
        protected virtual int FatLineX
        {
            get { return MinimumSize.Width - PaddingForDrawing; }
        }

        /// <summary>
        /// The horizontal reference line that the DrawToFatLine and DrawFromLineToFatLine helpers
        /// end on. It is 0 unless overridden.
        /// </summary>
        protected virtual int FatLineY
        {
            get { return 0; }
        }
        #endregion

        #region Drawing Methods
        protected static void DrawTextHoriz(Graphics g, Point pt, string text)
        {
            DrawTextHoriz(g, pt, text, FONT, TEXT_COLOR, FORMAT);
        }
        /// <summary>
        /// pt is a struct passed by value, so adding yOffset does not move the caller's point.
        /// </summary>
        protected static void DrawTextHoriz(Graphics g, Point pt, string text, Font font, Color textColor, StringFormat fmt, int yOffset = 0)
        {
            using (Brush textBrush = new SolidBrush(textColor))
            {
                pt.Y += yOffset;
                g.DrawString(text, font, textBrush, pt, fmt);
            }
        }

        protected static void DrawTextHorizLeftCenterAlign(Graphics g, Point pt, string text)
        {
            DrawTextHoriz(g, pt, text, FONT, TEXT_COLOR, FORMAT_LEFTCENTERALIGN);
        }
	
		protected static void DrawFromLineToTopCenter(Graphics g, Color penColor, Rectangle boundsToDrawTo, int lineY, int offsetFromCenter)
		{
			DrawFromLineToTopCenter(g, penColor, boundsToDrawTo, lineY, offsetFromCenter, true);
		}

		/// <summary>
		/// Only the X of GetBottomCenter is used. The vertical line runs from lineY to the top of
		/// boundsToDrawTo, at the target's center plus offsetFromCenter. The optional dot marks
		/// where the line leaves the horizontal line at lineY.
		/// </summary>
		protected static void DrawFromLineToTopCenter(Graphics g, Color penColor, Rectangle boundsToDrawTo, int lineY, int offsetFromCenter, bool drawDot)
		{
			Point center = GetBottomCenter(boundsToDrawTo);

            using (var pen = new Pen(penColor, LINE_WIDTH))
            {
                Point start = new Point(center.X + offsetFromCenter, lineY);
                Point stop = new Point(start.X, boundsToDrawTo.Top);
                DrawArrow(g, stop, pen.Color, CyDirection.Down, LINE_ARROW_WIDTH);
                stop.Y -= LINE_ARROW_WIDTH;
                g.DrawLine(pen, start, stop);

                if (drawDot)
                    DrawDot(start, g, pen.Color);
            }
		}

		/// <summary>
		/// No arrow is drawn here. The line runs from the clock's bottom edge to lineY, and a dot
		/// marks the junction on that line, with X truncated to int for the dot.
		/// </summary>
		protected static void DrawFromClockToLine(Graphics g, Color penColor, Rectangle clkBounds, int lineY, int offsetFromLeft)
		{
            using (var pen = new Pen(penColor, LINE_WIDTH))
            {
                float x = clkBounds.Left + offsetFromLeft;
                PointF start = new PointF(x, clkBounds.Bottom);
                PointF stop = new PointF(x, lineY);
                g.DrawLine(pen, start, stop);
                DrawDot(new Point((int)x, lineY), g, pen.Color);
            }
		}

        /// <summary>
        /// Fills a triangle with its tip at pt, a base arrowWidth long, and that base set
        /// arrowWidth behind the tip. For example, Down at (50,100) with width 10 gives (45,90),
        /// (55,90) and (50,100). A direction outside the four cases draws nothing.
        /// </summary>
        protected static void DrawArrow(Graphics g, Point pt, Color color, CyDirection direction, int arrowWidth = 10)
		{
            using (Brush fillBrush = new SolidBrush(color))
            {

                float halfWidth = arrowWidth / 2.0F;

                switch (direction)
                {
                    case CyDirection.Up:
                        g.FillPolygon(fillBrush, new PointF[] { new PointF(pt.X - halfWidth, pt.Y + arrowWidth), new PointF(pt.X + halfWidth, pt.Y + arrowWidth), pt });
                        break;
                    case CyDirection.Down:
                        g.FillPolygon(fillBrush, new PointF[] { new PointF(pt.X - halfWidth, pt.Y - arrowWidth), new PointF(pt.X + halfWidth, pt.Y - arrowWidth), pt });
                        break;
                    case CyDirection.Left:
                        g.FillPolygon(fillBrush, new PointF[] { new PointF(pt.X + arrowWidth, pt.Y - halfWidth), new PointF(pt.X + arrowWidth, pt.Y + halfWidth), pt });
                        break;
                    case CyDirection.Right:
                        g.FillPolygon(fillBrush, new PointF[] { new PointF(pt.X - arrowWidth, pt.Y - halfWidth), new PointF(pt.X - arrowWidth, pt.Y + halfWidth), pt });
                        break;
                }
            }
		}

        protected static void DrawDot(Point center, Graphics g, Color color)
		{
            using (Brush fillBrush = new SolidBrush(color))
            {
                // FillEllipse takes the bounding box, so the box is shifted by the radius to
                // center an 8-pixel circle on center.
                g.FillEllipse(fillBrush, center.X - DOT_RADIUS, center.Y - DOT_RADIUS, DOT_RADIUS * 2, DOT_RADIUS * 2);
            }
		}

		protected static Point GetBottomCenter(Rectangle bounds)
		{
			// Integer division rounds toward the left: a width of 7 at X=10 gives X=13.
			return new Point(bounds.X + bounds.Width / 2, bounds.Bottom);
		}
		protected static Point GetTopCenter(Rectangle bounds)
		{
			return new Point(bounds.X + bounds.Width / 2, bounds.Top);
		}
		protected static Point GetLeftCenter(Rectangle bounds)
		{
			return new Point(bounds.X, bounds.Top + bounds.Height / 2);
		}
		protected static Point GetRightCenter(Rectangle bounds)
		{
			return new Point(bounds.Right, bounds.Top + bounds.Height / 2);
		}

		protected static Point GetTitleRight(Rectangle bounds)
		{
			// VERT_SPACING (15) below the top edge, where a title row is placed.
			return new Point(bounds.Right, bounds.Top + VERT_SPACING);
		}

		protected static Point GetTitleLeft(Rectangle bounds)
		{
			return new Point(bounds.Left, bounds.Top + VERT_SPACING);
		}

		private Point GetLineCenter(Rectangle bounds)
		{
			// Takes X from the bounds but Y from FatLineY, so the point lies on the reference line
			// rather than on the rectangle.
			return new Point(bounds.X + bounds.Width / 2, FatLineY);
		}
		
		protected static void DrawLineLeftToRight(UserControl leftCtrl, UserControl rightCtrl, Color color, int y, Graphics g)
		{
			Rectangle leftBounds = leftCtrl.Bounds;
			// Runs from the left control's right edge to the right control's left edge, with the
			// arrow tip touching the right control.
			DrawLineLeftToRight(leftBounds.Right, rightCtrl.Bounds.Left, color, y, g);
		}

        /// <summary>
        /// busOrLine=true selects the 5-pixel bus pen and 14-pixel arrow. Otherwise the 2-pixel
        /// line and 10-pixel arrow are used. The shaft stops arrowWidth short of rightX: rightX=100
        /// with a line gives a shaft ending at 90.
        /// </summary>
        protected static void DrawLineLeftToRight(int leftX, int rightX, Color color, int y, Graphics g, bool busOrLine = false)
		{
            using (Pen pen = new Pen(color, busOrLine ? BUS_WIDTH : LINE_WIDTH))
            {
                Point startPt = new Point(leftX, y);
                Point stopPt = new Point(rightX, y);
                int arrowWidth = busOrLine ? BUS_ARROW_WIDTH : LINE_ARROW_WIDTH;
                DrawArrow(g, stopPt, color, CyDirection.Right, arrowWidth);
                stopPt.X -= arrowWidth;
                g.DrawLine(pen, startPt, stopPt);
            }
        }
		
		protected static void DrawLineRightToLeft(UserControl rightCtrl, UserControl leftCtrl, Color color, int y, Graphics g)
		{
			Rectangle rightBounds = rightCtrl.Bounds;
			DrawLineRightToLeft(rightBounds.Left, leftCtrl.Bounds.Right, color, y, g);
		}
		protected static void DrawLineRightToLeft(int rightX, int leftX, Color color, int y, Graphics g)
		{
            using (Pen pen = new Pen(color, LINE_WIDTH))
            {
                Point startPt = new Point(rightX, y);
                Point stopPt = new Point(leftX, y);
                DrawArrow(g, stopPt, color, CyDirection.Left, LINE_ARROW_WIDTH);
                // The arrow points left, so the shaft ends on the right of the tip, at leftX plus
                // the arrow width.
                stopPt.X += LINE_ARROW_WIDTH;
                g.DrawLine(pen, startPt, stopPt);
            }
        }
		
		protected static void DrawLineTopToBottom(UserControl topCtrl, UserControl bottomCtrl, Color color, int x, Graphics g)
		{
			Rectangle topBounds = topCtrl.Bounds;
			DrawLineTopToBottom(topBounds.Bottom, bottomCtrl.Bounds.Top, color, x, g);
		}
		protected static void DrawLineTopToBottom(int topY, int bottomY, Color color, int x, Graphics g, bool busOrLine = false)
		{
            using (Pen pen = new Pen(color, busOrLine ? BUS_WIDTH : LINE_WIDTH))
            {
                Point startPt = new Point(x, topY);
                Point stopPt = new Point(x, bottomY);
                int arrowWidth = busOrLine ? BUS_ARROW_WIDTH : LINE_ARROW_WIDTH;
                DrawArrow(g, stopPt, color, CyDirection.Down, arrowWidth);
                stopPt.Y -= arrowWidth;
                g.DrawLine(pen, startPt, stopPt);
            }
        }

		protected static void DrawFromBottomClockToTopClock(Graphics g, Color penColor, UserControl fromClk, UserControl toClk, int offsetFromCenter)
		{
			DrawFromBottomClockToTopClock(g, penColor, fromClk, toClk, offsetFromCenter, String.Empty);
		}
		/// <summary>
		/// The X comes from the target clock's bottom center plus the offset. The line runs from
		/// the source's bottom edge to the target's top edge, with the arrow pointing down.
		/// </summary>
		protected static void DrawFromBottomClockToTopClock(Graphics g, Color penColor, UserControl fromClk, UserControl toClk, int offsetFromCenter, string label)
		{
			Point toClkButtomCenter = GetBottomCenter(toClk.Bounds);
			int x = toClkButtomCenter.X + offsetFromCenter;

            using (var pen = new Pen(penColor, LINE_WIDTH))
            {
                Point start = new Point(x, fromClk.Bottom);
                Point stop = new Point(start.X, toClk.Top);
                DrawArrow(g, stop, pen.Color, CyDirection.Down, LINE_ARROW_WIDTH);

                stop.Y -= LINE_ARROW_WIDTH;
                g.DrawLine(pen, start, stop);

                // draw label in vertical direction
                StringFormat fmt = new StringFormat();
                // Vertical text direction combined with a 180° turn about the arrow's base gives a
                // label that reads along the line.
                fmt.FormatFlags = StringFormatFlags.DirectionVertical;
                // The state is saved before the transform changes and restored after drawing, so
                // later drawing on g is not rotated.
                GraphicsState oldState = g.Save();
                // Graphics.Transform returns a copy, so the matrix is modified and assigned back,
                // then disposed here.
                Matrix mtx = g.Transform;
                Point txtPt = new Point(stop.X, stop.Y);
                using (Matrix rot = CyMath.GetMatrixRotateAt(180.0F, txtPt))
                {
                    // Prepending applies the rotation before any transform that g already had.
                    mtx.Multiply(rot, MatrixOrder.Prepend);
                }
                g.Transform = mtx;
                using (Brush brush = new SolidBrush(penColor))
                {
                    g.DrawString(label, FONT, brush, txtPt, fmt);
                }
                g.Restore(oldState);
                mtx.Dispose();
                fmt.Dispose();
            }
		}
		
		/// <summary>
		/// Same as DrawToFatLine but starts from an explicit X on lineY and adds a junction dot at
		/// the start.
		/// </summary>
		protected void DrawFromLineToFatLine(Graphics g, Color penColor, Color textColor, int startX, int lineY, string signalName)
		{
            using (var pen = new Pen(penColor, LINE_WIDTH))
            {
                Point start = new Point(startX, lineY);
                Point stop = new Point(start.X, FatLineY);
                DrawArrow(g, stop, pen.Color, CyDirection.Down, LINE_ARROW_WIDTH);

                // draw the text
                DrawTextHoriz(g, stop, signalName, FONT, textColor, FORMAT, FATLINEY_TO_TEXT_OFFSET);

                stop.Y -= LINE_ARROW_WIDTH;
                g.DrawLine(pen, start, stop);
                DrawDot(start, g, pen.Color);
            }
		}
		
		/// <summary>
		/// Runs from the bottom center of bounds straight down to FatLineY, with the label centered
		/// just below the tip.
		/// </summary>
		protected void DrawToFatLine(Rectangle bounds, Graphics g, Font font, Color lineColor, Color textColor, string text)
		{
            using (var pen = new Pen(lineColor, LINE_WIDTH))
            {
                Point start = GetBottomCenter(bounds);
                Point stop = GetLineCenter(bounds);
                DrawArrow(g, stop, lineColor, CyDirection.Down, LINE_ARROW_WIDTH);

                // draw the text
                DrawTextHoriz(g, stop, text, font, textColor, FORMAT, FATLINEY_TO_TEXT_OFFSET);

                stop.Y -= LINE_ARROW_WIDTH;
                g.DrawLine(pen, start, stop);
            }
		}
		
        protected void DrawToFatLine(Point start, Graphics g, Color lineColor, string text, bool busOrLine = false)
		{
			DrawToFatLine(start, g, FONT, lineColor, TEXT_COLOR, text, busOrLine);
		}

        /// <summary>
        /// The X of start is kept and only Y is moved to FatLineY, so the line is vertical whatever
        /// the start height.
        /// </summary>
        protected void DrawToFatLine(Point start, Graphics g, Font font, Color lineColor, Color textColor, string text, bool busOrLine = false)
		{
            using (var pen = new Pen(lineColor, busOrLine ? BUS_WIDTH : LINE_WIDTH))
            {
                Point stop = new Point(start.X, FatLineY);
                int arrowWidth = busOrLine ? BUS_ARROW_WIDTH : LINE_ARROW_WIDTH;
                DrawArrow(g, stop, lineColor, CyDirection.Down, arrowWidth);

                // draw the text
                DrawTextHoriz(g, stop, text, font, textColor, FORMAT, FATLINEY_TO_TEXT_OFFSET);

                stop.Y -= arrowWidth;
                g.DrawLine(pen, start, stop);
            }
        }

        /// <summary>
        /// Horizontal version ending at FatLineX. The label is left-aligned and vertically centered
        /// at the tip, so it starts to the right of the arrow.
        /// </summary>
        protected void DrawToFatLineX(Point start, Graphics g, Color lineColor, string text, bool busOrLine = false)
		{
            using (var pen = new Pen(lineColor, busOrLine ? BUS_WIDTH : LINE_WIDTH))
            {
                Point stop = new Point(FatLineX, start.Y);
                int arrowWidth = busOrLine ? BUS_ARROW_WIDTH : LINE_ARROW_WIDTH;
                DrawArrow(g, stop, lineColor, CyDirection.Right, arrowWidth);

                // draw the text
                DrawTextHorizLeftCenterAlign(g, new Point(stop.X, stop.Y), text);

                stop.X -= arrowWidth;
                g.DrawLine(pen, start, stop);
            }
        }

        /// <summary>
        /// Spans the whole width of this control. The color depends on whether the clock is enabled
        /// and is returned so the caller can draw the attached parts in the same color.
        /// </summary>
        protected Color DrawFullHorizontalLine(Graphics g, CyClkSourceControlBase clkCtrl, int y)
        {
            Color color = clkCtrl.ClockEnabled ? clkCtrl.EnabledColor : clkCtrl.DisabledColor;
            using (var pen = new Pen(color, LINE_WIDTH))
            {
                g.DrawLine(pen, 0, y, Width, y);
            }
            return color;
        }
		
		protected static void DrawLineSegment(Point start, Point stop, Graphics g, Color lineColor, bool busOrLine = false)
		{
            using (var pen = new Pen(lineColor, busOrLine ? BUS_WIDTH : LINE_WIDTH))
            {
                g.DrawLine(pen, start, stop);
            }
        }
		
		protected static void DrawTextHorizRows(Graphics g, Point pt, IEnumerable<string> strings)
		{
			DrawTextHorizRows(g, pt, strings, TEXT_COLOR);
		}
		/// <summary>
		/// Row i is drawn with its top-center at pt.Y + 12·i. An empty sequence draws nothing.
		/// </summary>
		protected static void DrawTextHorizRows(Graphics g, Point pt, IEnumerable<string> strings, Color txtColor)
		{
			int row = 0;
			foreach (string str in strings)
			{
                var topPt = new Point(pt.X, pt.Y + row * TEXT_ROW_GAP);
                DrawTextHoriz(g, topPt, str, FONT, txtColor, FORMAT, 0);
				row++;
			}
		}
		
		protected static void DrawLineLeftToRightWithText(int leftX, int rightX, Color color, int y, string text, CyDirection textPosition, Graphics g, bool busOrLine = false)
		{
			DrawLineLeftToRight(leftX, rightX, color, y, g, busOrLine);
			
			if (textPosition == CyDirection.Up)
			{
                // With y=100 the centered text starts at 85, or at 83 for a bus because the wider
                // pen reaches 2 pixels further up.
                int txtBaseY = y - VERT_SPACING - (busOrLine ? 2 : 0); // + 2 for bus
        		Point txtLoc = new Point((leftX + rightX) / 2, txtBaseY);
                DrawTextHoriz(g, txtLoc, text);
			}
			else if (textPosition == CyDirection.Left)
			{
        		// The right-center format makes the text end at leftX, just before the line
        		// starts.
        		var txtLoc = new Point(leftX, y);
                DrawTextHoriz(g, txtLoc, text, FONT, TEXT_COLOR, FORMAT_RIGHTCENTERALIGN);
			}
		}
		
		protected static void DrawLineLeftToRightWith2RowText(string[] texts, int textX, int leftX, int rightX, 
																	Color color, int y, Graphics g)
		{
            // The rows start 13 pixels above the line, so the first row sits above it and the
            // second begins 1 pixel above y.
            DrawTextHorizRows(g, new Point(textX, y - Y_OFFSET_TO_2ND_STR_ROW), texts);
			DrawLineLeftToRight(leftX, rightX, color, y, g);
		}

        /// <summary>
        /// Source arrows are drawn 40 pixels apart, starting at arrowStartY. Bus stubs then go to
        /// the vertical middle of each control on the right, and the vertical bus at busX joins
        /// them. If strColorPairs is empty, controlsOnTheRight must have at least one control,
        /// because its first entry sets where the bus starts.
        /// </summary>
        protected static void DrawFromPreviousTab(Graphics g, IList<Tuple<string[],Color>> strColorPairs, int textX, int arrowStartX, int busX, int arrowStartY, Color colorOfBus, IList<UserControl> controlsOnTheRight)
        {
            // draw the arrows
            int arrowY = arrowStartY;
            int busApproachY = 0;
            foreach (var strColorPair in strColorPairs)
            {
                // The arrow ends at busX minus the bus half width, so its tip touches the left
                // edge of the 5-pixel bus.
                DrawLineLeftToRightWith2RowText(strColorPair.Item1, textX, arrowStartX, busX - BUS_HALF_WIDTH, strColorPair.Item2, arrowY, g);
                arrowY += Y_GAP_BETWEEN_SOURCES;
            }

            // draw bus lines
            foreach (UserControl ctrl in controlsOnTheRight)
            {
                // After the loop this holds only the middle of the last control in the list, or 0
                // if the list is empty.
                busApproachY = ctrl.Top + ctrl.Height / 2;
                DrawLineLeftToRight(busX, ctrl.Left, BUS_COLOR, busApproachY, g, true);
            }

            // Undoes the final increment, giving the Y of the last source arrow.
            arrowY -= Y_GAP_BETWEEN_SOURCES;
            // For example, arrowStartY=50 with two sources gives arrows at 50 and 90. With a last
            // control middle of 70, the bus ends at max(90,70)+15=105.
            int busSegEndY = Math.Max(arrowY, busApproachY) + BUS_EDGE_LEN;
            int busSegStartY = strColorPairs.Count > 0 ? arrowStartY : GetLeftCenter(controlsOnTheRight[0].Bounds).Y;
            // The bus extends 15 pixels above the first arrow or control, in the example from 35
            // to 105.
            DrawLineSegment(new Point(busX, busSegStartY - BUS_EDGE_LEN), new Point(busX, busSegEndY), g, colorOfBus, true);
        }
		#endregion
		
		/// <summary>
		/// By default this reports MinimumSize, and it can be overridden.
		/// </summary>
		public virtual Size RequiredMinimumSize
		{
			get { return MinimumSize; }
		}
	}
}
