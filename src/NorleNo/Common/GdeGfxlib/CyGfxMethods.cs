using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// The purpose of this class is move graphics manipulation argorithms closer to the geometric elements instead of
    /// scattering everything around.
    /// </summary>
    public static class CyGfxMethods
    {
        /// <summary>
        /// Calculate the undo of transform for a point.
        /// </summary>
        public static PointF UndoTransform(Matrix trans, PointF pt)
        {
            // Inverts a clone, so the caller's matrix is left unchanged.
            Matrix undo_trans = trans.Clone();
            PointF[] pts = new PointF[] { pt };
            undo_trans.Invert();
            undo_trans.TransformPoints(pts);
            undo_trans.Dispose();
            return pts[0];
        }

        /// <summary>
        /// Calculate the undo of transform for a rectangle.
        /// </summary>
        public static RectangleF UndoTransform(Matrix trans, RectangleF rect)
        {
            Matrix undo_trans = trans.Clone();
            undo_trans.Invert();
            // Elements is [m11, m12, m21, m22, dx, dy]. Each corner maps as x' = x*m11 + y*m21 +
            // dx and y' = x*m12 + y*m22 + dy.
            float[] m = undo_trans.Elements;
            undo_trans.Dispose();
            float left = rect.X * m[0] + rect.Y * m[2] + m[4];
            float top = rect.X * m[1] + rect.Y * m[3] + m[5];
            float right = rect.Right * m[0] + rect.Bottom * m[2] + m[4];
            float bottom = rect.Right * m[1] + rect.Bottom * m[3] + m[5];
            // Only two corners are mapped, so a flip or rotation can give a negative width or
            // height here.
            RectangleF undone_rect = new RectangleF(new PointF(left, top), new SizeF(right - left, bottom - top));
            return undone_rect;
        }

        /// <summary>
        /// Calculate the transform of a Rectangle.
        /// </summary>
        public static RectangleF ApplyTransform(Matrix trans, RectangleF rect)
        {
            // Same two-corner mapping. A horizontal mirror (m11 = -1) turns (1,0,2,3) into left
            // -1, right -3, so the width is -2. Use MakeWidthHeightPositive if callers need a
            // normal rectangle.
            float[] m = trans.Elements;
            float left = rect.X * m[0] + rect.Y * m[2] + m[4];
            float top = rect.X * m[1] + rect.Y * m[3] + m[5];
            float right = rect.Right * m[0] + rect.Bottom * m[2] + m[4];
            float bottom = rect.Right * m[1] + rect.Bottom * m[3] + m[5];
            RectangleF undone_rect = new RectangleF(left, top, right - left, bottom - top);
            return undone_rect;
        }

        /// <summary>
        /// Calculate the transform of a PointF.
        /// </summary>
        public static PointF ApplyTransform(Matrix trans, PointF pt)
        {
            float[] m = trans.Elements;
            float x = pt.X * m[0] + pt.Y * m[2] + m[4];
            float y = pt.X * m[1] + pt.Y * m[3] + m[5];
            return new PointF(x, y);
        }

        /// <summary>
        /// Calculate the transform of a PointF, but ignore translation.
        /// </summary>
        public static PointF ApplyTransformVector(Matrix trans, PointF pt)
        {
            // TransformVectors skips dx and dy, so a pure translation returns the vector
            // unchanged.
            PointF[] pts = new PointF[] { pt };
            trans.TransformVectors(pts);
            return pts[0];
        }

        /// <summary>
        /// Calculate the transform of a RectangleF, but ignore translation.
        /// </summary>
        public static RectangleF ApplyTransformVector(Matrix trans, RectangleF worldBounds)
        {
            PointF[] pts = new PointF[] { worldBounds.Location, new PointF(worldBounds.Right, worldBounds.Bottom) };
            trans.TransformVectors(pts);
            RectangleF bounds = new RectangleF(pts[0], new SizeF(pts[1].X - pts[0].X, pts[1].Y - pts[0].Y));
            return bounds;
        }

        /// <summary>
        /// This function returns a Rectangle where the width and height are non-negative.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static RectangleF MakeWidthHeightPositive(RectangleF rect)
        {
            float x = rect.X;
            float y = rect.Y;
            float w = rect.Width;
            float h = rect.Height;

            // A negative width is mirrored onto the left, covering the same area. For example,
            // x=10, w=-4 becomes x=6, w=4.
            if (w < 0)
            {
                w = -w;
                x = x - w;
            }
            if (h < 0)
            {
                h = -h;
                y = y - h;
            }

            return new RectangleF(x, y, w, h);
        }
        /// <summary>
        /// Gets the locaiton of the nearest grid point.
        /// </summary>
        /// <param name="gridUnit"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static PointF GetNearestGridPoint(float gridUnit, float x, float y)
        {
            float newX = x / gridUnit;
            float newY = y / gridUnit;
            double resultX;
            double resultY;
            // AwayFromZero sends 2.5 to 3 and -2.5 to -3, where the default rounding would give 2.
            // With grid 10, x=25 snaps to 30. gridUnit must be non-zero: float division by zero
            // gives non-finite results, not an exception.
            resultX = Math.Round(newX, MidpointRounding.AwayFromZero);
            resultY = Math.Round(newY, MidpointRounding.AwayFromZero);
            newX = ((float)(resultX)) * gridUnit;
            newY = ((float)(resultY)) * gridUnit;
            return new PointF(newX, newY);
        }

        /// <summary>
        /// Gets the locaiton of the nearest grid point.
        /// </summary>
        /// <returns></returns>
        public static PointF GetNearestGridPoint(float gridUnit, PointF pt)
        {
            return CyGfxMethods.GetNearestGridPoint(gridUnit, pt.X, pt.Y);
        }

        /// <summary>
        /// Moves the location of a matrix to a grid point.
        /// </summary>
        /// <param name="gridUnit"></param>
        /// <param name="m"></param>
        public static void MoveToGridUnit(float gridUnit, Matrix m)
        {
            PointF offset = CyGfxMethods.GetNearestGridPoint(gridUnit, m.OffsetX, m.OffsetY);
            float deltaX = offset.X - m.OffsetX;
            float deltaY = offset.Y - m.OffsetY;
            // Nothing is multiplied when the offset is already on the grid. Append applies the
            // move after the existing transform, so only the final offset shifts. For example,
            // offset 13 on grid 5 moves by 2 to 15.
            if ((deltaX != 0.0F) || (deltaY != 0.0F))
            {
                m.Multiply(CyShape.GetMatrixMoveBy(deltaX, deltaY), MatrixOrder.Append);
            }
        }

        /// <summary>
        /// Expands the rectangle to the nearest grid points, expanding the rectangle in all directions but still containing
        /// any location in the initial rectangle.  The original rectangle should have its width and height set to a
        /// positive value.
        /// </summary>
        /// <param name="gridUnit"></param>
        /// <param name="rect">The audit rectangle.  The width and height of this rectangle should be positive or non-negative.</param>
        /// <returns></returns>
        public static RectangleF ExpandToGrid(float gridUnit, RectangleF rect)
        {
            float delta = 0.1F;
            float left = rect.X + delta;
            float top = rect.Y + delta;
            float right = rect.Right - delta;
            float bottom = rect.Bottom - delta;

            float newTopLeftX = left % gridUnit; 
            float newTopLeftY = top % gridUnit;
            left -= newTopLeftX;
            top -= newTopLeftY;

            float newWidth = right % gridUnit;
            float newHeight = bottom % gridUnit;
            right += gridUnit - newWidth;
            bottom += gridUnit - newHeight;

            return RectangleF.FromLTRB(left, top, right, bottom);
        }
        /// <summary>
        /// Gets the four sides of a rectangle in world space, given the line width of some pen.  These sides are being
        /// returned as void rectangles that have height or width of the pen width.  This way, we don't need to use hair-splitting
        /// lines to test for hitting.
        /// </summary>
        public static Rectangle[] GetSidesOfRect(RectangleF rect, float penWidth)
        {
            Rectangle[] sides = new System.Drawing.Rectangle[4];
            RectangleF side = new RectangleF(rect.X, rect.Y, rect.Width, penWidth);
            // Each side strip is inflated by 4 in every direction, so a click a few units off a
            // thin line still hits it. Ceiling then rounds each component up to whole numbers.
            side.Inflate(4.0F, 4.0F);
            sides[0] = Rectangle.Ceiling(side);

            side = new RectangleF(rect.Right, rect.Y, penWidth, rect.Height);
            side.Inflate(4.0F, 4.0F);
            sides[1] = Rectangle.Ceiling(side);

            side = new RectangleF(rect.X, rect.Bottom, rect.Width, penWidth);
            side.Inflate(4.0F, 4.0F);
            sides[2] = Rectangle.Ceiling(side);

            side = new RectangleF(rect.X, rect.Y, penWidth, rect.Height);
            side.Inflate(4.0F, 4.0F);
            sides[3] = Rectangle.Ceiling(side);

            return sides;
        }

        /// <summary>
        /// Gets a rectangle given two points.
        /// </summary>
        public static RectangleF GetRectangle(PointF pt1, PointF pt2)
        {
            // The order of the two points does not matter, so dragging up-left gives the same
            // rectangle as dragging down-right. Equal points give a zero-size rectangle.
            float x = Math.Min(pt1.X, pt2.X);
            float y = Math.Min(pt1.Y, pt2.Y);
            float w = Math.Abs(pt1.X - pt2.X);
            float h = Math.Abs(pt1.Y - pt2.Y);
            return new RectangleF(x, y, w, h);
        }

        /// <summary>
        /// Rounds a rectangle but keeps the edges.
        /// </summary>
        public static Rectangle RoundRectSides(RectangleF rect)
        {
            // Flooring the near edges and ceiling the far edges means the result always covers the
            // input. For example, (0.4, 0.6, 2.0, 1.0) becomes (0, 0, 3, 2).
            int left = (int)Math.Floor(rect.Left);
            int top = (int)Math.Floor(rect.Top);
            int right = (int)Math.Ceiling(rect.Right);
            int bottom = (int)Math.Ceiling(rect.Bottom);
            Rectangle rct = new Rectangle(left, top, right - left, bottom - top);
            return rct;
        }

        /// <summary>
        /// Rounds a rectangle such that it ecnloses the rectangle.
        /// </summary>
        public static Rectangle ExpandForRefresh(RectangleF rect)
        {
            // Flooring X and Y can pull the origin back by up to one unit, and the added 1 keeps
            // the far edge covered. For example, (1.5, 2.5, 3.2, 4.0) becomes (1, 2, 5, 5).
            Rectangle rct = new Rectangle(
                (int)Math.Floor(rect.X),
                (int)Math.Floor(rect.Y),
                (int)Math.Ceiling((double)(rect.Width + 1.0F)),
                (int)Math.Ceiling((double)(rect.Height + 1.0F)));
            return rct;
        }

        /// <summary>
        /// Fixes a rectangle so that its corners do not suffer from little floating point errors.
        /// </summary>
        public static RectangleF DeFuzzRectangle(RectangleF rect)
        {
            float left = rect.Left;
            float right = rect.Right;
            float top = rect.Top;
            float bottom = rect.Bottom;

            // The four edges are rounded rather than location and size, so both sides land on
            // whole units. Math.Round uses banker's rounding here (2.5 to 2, 3.5 to 4), unlike the
            // AwayFromZero used by the grid methods.
            left = (float)Math.Round(left);
            top = (float)Math.Round(top);
            right = (float)Math.Round(right);
            bottom = (float)Math.Round(bottom);

            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Fixes a point so that it does not suffer from floating point errors.
        /// </summary>
        public static PointF DeFuzzPoint(PointF p)
        {
            float x = (float)Math.Round(p.X);
            float y = (float)Math.Round(p.Y);
            return new PointF(x, y);
        }

        /// <summary>
        /// Returns true if the degrees are a multiple of 90.0 degrees.
        /// </summary>
        /// <param name="degrees"></param>
        /// <returns></returns>
        public static bool IsRotateAsTurn(float degrees)
        {
            // This is an exact float comparison: 90.0001 is not a turn. The % result keeps the
            // sign, and -0 equals 0, so -180 counts.
            return (0.0F == (degrees % 90.0F));
        }

        /// <summary>
        /// Determines whether or not a point is on the grid.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="gridUnit"></param>
        /// <returns></returns>
        public static bool IsOnGrid(float x, float y, float gridUnit)
        {
            double dX = x / gridUnit;
            double dY = y / gridUnit;
            bool isRoundedX = (dX == Math.Round(dX));
            bool isRoundedY = (dY == Math.Round(dY));
            // True only when both coordinates are exact whole multiples of gridUnit.
            if (true == isRoundedX)
            {
                return isRoundedY;
            }
            return false;
        }

        /// <summary>
        /// Snaps a point to the grid.
        /// </summary>
        /// <returns>The point that represents the snapped point.</returns>
        /// <summary>
        /// The nearest whole grid point.
        /// </summary>
        public static PointF SnapToGrid(PointF point, float gridUnit)
        {
            return SnapToGrid(point, gridUnit, CySnapMode.MOVE);
        }

        public static PointF SnapToGrid(PointF point, float gridUnit, CySnapMode mode)
        {
            double dX = point.X / gridUnit;
            double dY = point.Y / gridUnit;

            switch (mode)
            {
                // MOVE snaps to the nearest whole grid point.
                case CySnapMode.MOVE:
                    dX = Math.Round(dX, MidpointRounding.AwayFromZero);
                    dY = Math.Round(dY, MidpointRounding.AwayFromZero);
                    break;
                case CySnapMode.FLIP:
                    // FLIP allows half grid units. With grid 10, x=12 snaps to 10 and x=14 snaps
                    // to 15.
                    dX = Math.Round(dX*2, MidpointRounding.AwayFromZero)/2;
                    dY = Math.Round(dY*2, MidpointRounding.AwayFromZero)/2;
                    break;
                case CySnapMode.TURN:
                    dX = Math.Round(dX*2, MidpointRounding.AwayFromZero)/2;
                    dY = Math.Round(dY*2, MidpointRounding.AwayFromZero)/2;
                    bool intX = ((dX == Math.Round(dX)) ? true : false);
                    bool intY = ((dY == Math.Round(dY)) ? true : false);
                    // A quarter turn about (a,b) keeps grid points on the grid only when a and b
                    // are both whole or both half units. Mixed cases are rounded to whole; with
                    // grid 10, (15,20) becomes (20,20).
                    if (intX == true && intY == false || intX == false && intY == true)
                    {
                        dX = Math.Round(dX, MidpointRounding.AwayFromZero);
                        dY = Math.Round(dY, MidpointRounding.AwayFromZero);
                    }
                    break;
                // Any other mode fails the debug assert and returns the point unchanged apart from
                // float rounding.
                default:
                    System.Diagnostics.Debug.Assert(false);
                    break;
            }
            PointF newPt = new PointF((float)dX * gridUnit, (float)dY * gridUnit);
            return newPt;
        }

        /// <summary>
        /// Snaps a rectangle to the grid.
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="gridUnit"></param>
        /// <returns>The rectangle that represents the snapped rectangle.</returns>
        public static RectangleF SnapToGrid(RectangleF rect, float gridUnit)
        {
            float left = rect.Left / gridUnit;
            float right = rect.Right / gridUnit;
            float top = rect.Top / gridUnit;
            float bottom = rect.Bottom / gridUnit;

            // Left and top are floored and right and bottom ceiled, so the rectangle only grows
            // out to grid lines. With grid 10, (12,3)-(27,18) becomes (10,0)-(30,20).
            left = (float)Math.Floor((double)left);
            left *= gridUnit;
            top = (float)Math.Floor((double)top);
            top *= gridUnit;
            right = (float)Math.Ceiling((double)right);
            right *= gridUnit;
            bottom = (float)Math.Ceiling((double)bottom);
            bottom *= gridUnit;

            RectangleF newRect = RectangleF.FromLTRB(left, top, right, bottom);
            return newRect;
        }

        /// <summary>
        /// Gets the center point of the rectangle, snapped to the grid.
        /// </summary>
        public static PointF GetSnappedCenterPoint(RectangleF rect, float gridUnit, CySnapMode mode)
        {
            // Defuzzing first stops float noise from costing a whole cell. Without it, an edge at
            // 20.0001 on grid 10 would ceil to 30 instead of 20.
            RectangleF rect1 = CyGfxMethods.DeFuzzRectangle(rect);
            RectangleF rect2 = CyGfxMethods.SnapToGrid(rect1, gridUnit);
            PointF pt = CyGfxMethods.Center(rect2);
            return CyGfxMethods.SnapToGrid(pt, gridUnit, mode);
        }

        /// <summary>
        /// Calculates the center point of a rectangle.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static PointF Center(RectangleF rect)
        {
            return new PointF(rect.X + (rect.Width/2.0F), rect.Y + (rect.Height/2.0F));
        }

        public const float GRAPHICS_EPSILON = 0.0001F;

        /// <summary>
        /// ThreadStatic fields start null on every thread, so each thread lazily builds its own
        /// instance. All callers on a thread share it and must not modify it.
        /// </summary>
        [ThreadStatic] private static Matrix m_identityMatrix;
        /// <summary>
        /// Gets a static identity matrix.
        /// </summary>
        public static Matrix IdentityMatrix
        {
            get
            {
                if(CyGfxMethods.m_identityMatrix == null)
                {
                    CyGfxMethods.m_identityMatrix = new Matrix();
                }
                return CyGfxMethods.m_identityMatrix;
            }
        }

        [ThreadStatic] private static Pen m_zeroWidthBlackPen;
        /// <summary>
        /// Gets a zero width black pen.
        /// </summary>
        public static Pen ZeroWidthBlackPen
        {
            get
            {
                if(CyGfxMethods.m_zeroWidthBlackPen == null)
                {
                    // A width-0 GDI+ pen always draws one pixel wide, whatever the transform.
                    CyGfxMethods.m_zeroWidthBlackPen = new Pen(Color.Black, 0.0F);
                }
                return CyGfxMethods.m_zeroWidthBlackPen;
            }
        }

        [ThreadStatic] private static CyStyle m_defaultStyle;
        /// <summary>
        /// Gets a default style.
        /// </summary>
        public static CyStyle DefaultStyle
        {
            get
            {
                if (CyGfxMethods.m_defaultStyle == null)
                {
                    CyGfxMethods.m_defaultStyle = new CyStyle(CyGfxMethods.ZeroWidthBlackPen, Brushes.Transparent);
                }
                return CyGfxMethods.m_defaultStyle;
            }
        }

        /// <summary>
        /// Gets an error symbol shape with an error message.
        /// </summary>
        public static CyShape GetErrorSymbolShape(string tooltipErrMsg)
        {
            // Active and normal styles are the same, so the symbol looks the same when active. The
            // line runs from (-25,0) to (25,0) and is turned 45 degrees about the origin.
            CyStyle style = new CyStyle(new CyPen(Color.Red, 6.0F), null);
            CyStyle[] styleArr = CyShape.MakeStyleArrayActiveNormal(style, style);

            int d = 50;
            CyEllipseShape circle = new CyEllipseShape(new PointF(0, 0), d, d);
            circle.SetAllStyles(styleArr);

            CyPolylineShape line = new CyPolylineShape(new PointF[] { new PointF(-d / 2, 0), new PointF(d / 2, 0) });
            line.RotateAt(45.0F, new PointF(0, 0));
            line.SetAllStyles(styleArr);

            CyShape[] shapes = new CyShape[] { circle, line};
            CyCompositeShape compShape = new CyCompositeShape(shapes);
            compShape.ToolTipText = tooltipErrMsg;

            return compShape;
        }

        /// <summary>
        /// Calculates the centroid of a group of shapes.
        /// </summary>
        public static PointF GetCentroid(List<CyShape> shapes)
        {
            float x = 0.0F, y = 0.0F;
            PointF returnValue = new PointF(0.0F, 0.0F);
            // An empty list returns (0,0) instead of dividing by zero. This averages Location
            // values, so (0,0) and (10,4) give (5,2).
            if(shapes.Count > 0)
            {
                foreach (CyShape shape in shapes)
                {
                    x += shape.Location.X;
                    y += shape.Location.Y;
                }
                
                returnValue = new PointF(x / shapes.Count, y / shapes.Count);
            }
            return returnValue;
        }
    }
}
