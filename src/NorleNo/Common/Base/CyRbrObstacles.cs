using System;
using System.Collections.Generic;
using System.Threading;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A rectangle the rubber-band router routes around. The corners may be given in drawing units
    /// or, after TransformedToGrid, in grid units. Each obstacle gets a process-wide unique id
    /// unless one is given.
    /// </summary>
    public class CyRectangularObstacle
    {
        static int s_nextId;

        public CyRectangularObstacle(bool isHard, CyVertex nw, CyVertex sw, CyVertex se, CyVertex ne)
            : this(Interlocked.Increment(ref s_nextId), isHard, nw, sw, se, ne)
        {
        }

        public CyRectangularObstacle(int id, bool isHard, CyVertex nw, CyVertex sw, CyVertex se, CyVertex ne)
        {
            Id = id;
            IsHard = isHard;
            NorthWest = nw;
            SouthWest = sw;
            SouthEast = se;
            NorthEast = ne;
        }

        public int Id { get; set; }

        /// <summary>A hard obstacle may not be crossed by a route.</summary>
        public bool IsHard { get; set; }

        /// <summary>The signal of the wire this obstacle stands for, if any.</summary>
        public string SignalName { get; set; }

        public CyVertex NorthWest { get; private set; }
        public CyVertex SouthWest { get; private set; }
        public CyVertex SouthEast { get; private set; }
        public CyVertex NorthEast { get; private set; }

        public IEnumerable<CyVertex> AllVertices
        {
            get { return new[] { NorthWest, SouthWest, SouthEast, NorthEast }; }
        }

        int Left { get { return Math.Min(Math.Min(NorthWest.X, SouthWest.X), Math.Min(SouthEast.X, NorthEast.X)); } }
        int Right { get { return Math.Max(Math.Max(NorthWest.X, SouthWest.X), Math.Max(SouthEast.X, NorthEast.X)); } }
        int Top { get { return Math.Min(Math.Min(NorthWest.Y, SouthWest.Y), Math.Min(SouthEast.Y, NorthEast.Y)); } }
        int Bottom { get { return Math.Max(Math.Max(NorthWest.Y, SouthWest.Y), Math.Max(SouthEast.Y, NorthEast.Y)); } }

        public int Width { get { return Right - Left; } }
        public int Height { get { return Bottom - Top; } }
        public int Area { get { return Width * Height; } }

        /// <summary>VERTICAL for an obstacle taller than it is wide, else HORIZONTAL.</summary>
        public CyManhattanOrientation Orientation
        {
            get { return Height > Width ? CyManhattanOrientation.VERTICAL : CyManhattanOrientation.HORIZONTAL; }
        }

        /// <summary>The coordinate of the edge facing dir: x for LEFT and RIGHT, y for UP and DOWN (y grows downward).</summary>
        public int GetEdge(CyProjectionDirection dir)
        {
            switch (dir) {
                case CyProjectionDirection.LEFT: return Left;
                case CyProjectionDirection.RIGHT: return Right;
                case CyProjectionDirection.UP: return Top;
                case CyProjectionDirection.DOWN: return Bottom;
                default: return -1;
            }
        }

        /// <summary>How far v is from the edge facing dir, measured inward.</summary>
        public int DistanceToEdge(CyVertex v, CyProjectionDirection dir)
        {
            switch (dir) {
                case CyProjectionDirection.LEFT: return v.X - Left;
                case CyProjectionDirection.RIGHT: return Right - v.X;
                case CyProjectionDirection.UP: return v.Y - Top;
                case CyProjectionDirection.DOWN: return Bottom - v.Y;
                default: return -1;
            }
        }

        /// <summary>
        /// The nearer of the two edges crossed when moving along orientation: LEFT or RIGHT for
        /// HORIZONTAL, UP or DOWN for VERTICAL (the first on a tie).
        /// </summary>
        public CyProjectionDirection ClosestEdge(CyVertex v, CyManhattanOrientation orientation)
        {
            int gap;
            return ClosestEdge(v, orientation, out gap);
        }

        /// <param name="gap">the distance from v to the edge returned</param>
        public CyProjectionDirection ClosestEdge(CyVertex v, CyManhattanOrientation orientation, out int gap)
        {
            CyProjectionDirection dir;
            switch (orientation) {
                case CyManhattanOrientation.HORIZONTAL:
                    dir = DistanceToEdge(v, CyProjectionDirection.LEFT) <= DistanceToEdge(v, CyProjectionDirection.RIGHT)
                        ? CyProjectionDirection.LEFT : CyProjectionDirection.RIGHT;
                    break;
                case CyManhattanOrientation.VERTICAL:
                    dir = DistanceToEdge(v, CyProjectionDirection.UP) <= DistanceToEdge(v, CyProjectionDirection.DOWN)
                        ? CyProjectionDirection.UP : CyProjectionDirection.DOWN;
                    break;
                default:
                    gap = -1;
                    return CyProjectionDirection.NONE;
            }
            gap = DistanceToEdge(v, dir);
            return dir;
        }

        /// <summary>
        /// True when v lies on the centre line of the obstacle along its orientation (the line of
        /// the wire an edge obstacle stands for).
        /// </summary>
        public bool IsColinear(CyVertex v)
        {
            return IsColinear(v.X, v.Y);
        }

        public bool IsColinear(int x, int y)
        {
            if (Orientation == CyManhattanOrientation.VERTICAL) {
                return 2 * x == Left + Right && Top <= y && y <= Bottom;
            }
            return 2 * y == Top + Bottom && Left <= x && x <= Right;
        }

        /// <summary>Inside or on the border.</summary>
        public bool ContainsPoint(CyVertex v)
        {
            return Left <= v.X && v.X <= Right && Top <= v.Y && v.Y <= Bottom;
        }

        /// <summary>Strictly inside, the border excluded.</summary>
        public bool FullyContainsPoint(CyVertex v)
        {
            return FullyContainsPoint(v.X, v.Y);
        }

        public bool FullyContainsPoint(int x, int y)
        {
            return Left < x && x < Right && Top < y && y < Bottom;
        }

        public bool ContainsObstacle(CyRectangularObstacle other)
        {
            foreach (CyVertex v in other.AllVertices) {
                if (false == ContainsPoint(v)) return false;
            }
            return true;
        }

        /// <summary>True when the insides of the two rectangles share some area.</summary>
        public bool OverlapsWith(CyRectangularObstacle other)
        {
            return other.Left < Right && Left < other.Right && other.Top < Bottom && Top < other.Bottom;
        }

        /// <summary>True when two or more corners of other lie in this obstacle.</summary>
        public bool OverlapsAtLeastTwoCorners(CyRectangularObstacle other)
        {
            int count = 0;
            foreach (CyVertex v in other.AllVertices) {
                if (ContainsPoint(v)) count++;
            }
            return count >= 2;
        }

        public bool IsGridAligned()
        {
            foreach (CyVertex v in AllVertices) {
                if (false == v.IsGridAligned()) return false;
            }
            return true;
        }

        /// <summary>The same obstacle (id, hardness, signal) with its corners in grid units.</summary>
        public CyRectangularObstacle TransformedToGrid()
        {
            return new CyRectangularObstacle(Id, IsHard, NorthWest.TransformedToGrid(), SouthWest.TransformedToGrid(),
                SouthEast.TransformedToGrid(), NorthEast.TransformedToGrid()) { SignalName = SignalName };
        }

        /// <summary>The same obstacle moved by (deltaX, deltaY).</summary>
        public CyRectangularObstacle Translate(int deltaX, int deltaY)
        {
            return new CyRectangularObstacle(Id, IsHard, NorthWest.Translate(deltaX, deltaY), SouthWest.Translate(deltaX, deltaY),
                SouthEast.Translate(deltaX, deltaY), NorthEast.Translate(deltaX, deltaY)) { SignalName = SignalName };
        }

        public override string ToString()
        {
            return string.Format("Obstacle {0} ({1},{2})-({3},{4}){5}", Id, Left, Top, Right, Bottom, IsHard ? " hard" : string.Empty);
        }
    }

    /// <summary>
    /// A wire segment the router routes around: a degenerate rectangle whose NorthWest corner is
    /// the start and whose SouthWest corner is the end of the segment.
    /// </summary>
    public class CyLineObstacle : CyRectangularObstacle
    {
        public CyLineObstacle(bool isHard, CyVertex start, CyVertex end)
            : base(isHard, start, end, end, start)
        {
        }

        public CyLineObstacle(int id, bool isHard, CyVertex start, CyVertex end)
            : base(id, isHard, start, end, end, start)
        {
        }

        public CyVertex Start { get { return NorthWest; } }
        public CyVertex End { get { return SouthWest; } }

        public new CyLineObstacle TransformedToGrid()
        {
            return new CyLineObstacle(Id, IsHard, Start.TransformedToGrid(), End.TransformedToGrid()) { SignalName = SignalName };
        }
    }

    /// <summary>The obstacles reaching into one interval [Start, End] of an axis.</summary>
    public class CyIntervalBin
    {
        readonly List<CyRectangularObstacle> m_elements = new List<CyRectangularObstacle>();

        public CyIntervalBin(int start, int end)
        {
            Start = start;
            End = end;
        }

        public int Start { get; private set; }
        public int End { get; private set; }

        public IEnumerable<CyRectangularObstacle> Elements
        {
            get { return m_elements; }
        }

        public void AddElement(CyRectangularObstacle obstacle)
        {
            m_elements.Add(obstacle);
        }
    }

    /// <summary>The router's direction helpers of CyRbrUtil, as extension methods.</summary>
    public static class CyRbrExtensions
    {
        public static CyManhattanOrientation Invert(this CyManhattanOrientation orientation)
        {
            return CyRbrUtil.InvertOrientation(orientation);
        }

        public static CyProjectionDirection GetDirectionForOrientation(this CyManhattanOrientation orientation, bool awayFromOrigin)
        {
            return CyRbrUtil.GetDirectionForOrientation(orientation, awayFromOrigin);
        }

        public static CyManhattanOrientation OrientationForDirection(this CyProjectionDirection dir)
        {
            return CyRbrUtil.OrientationForDirection(dir);
        }

        public static CyManhattanOrientation OrientationForDirection(this CyProjectionDirection dir, out bool awayFromOrigin)
        {
            return CyRbrUtil.OrientationForDirection(dir, out awayFromOrigin);
        }
    }
}
