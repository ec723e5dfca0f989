/*
 * Integer-coordinate edges between two CyVertex points, plus orderings of vertices and edges, a
 * graph searched for paths, and helpers converting between orientations and projection directions.
 * An edge fixes at construction whether it is vertical, horizontal or neither. It equals another
 * edge with the same two endpoints in either order, and its hash code sums the endpoint hashes so
 * it agrees with that. Edges write themselves to XML through IXmlSerializable but are read back
 * only through the XmlReader constructor. The graph keys vertices with a CyVertexComparer, so
 * vertices the comparer ranks equal share one entry, and it finds paths by depth-first search.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;

namespace NorleNo.Common.Base
{
    public class CyEdge : IEquatable<CyEdge>, IComparable<CyEdge>, IXmlSerializable
    {
        public readonly CyVertex From;
        public readonly CyVertex To;
        public readonly CyManhattanOrientation ManhattanOrientation;
        /// <summary>
        /// Only the copy constructor carries this over; XML neither writes nor reads it, so it is
        /// false after a round trip.
        /// </summary>
        public bool IsHard { get; set; }

        /// <summary>
        /// ManhattanOrientation stays at its default, HORIZONTAL, although the start/end
        /// constructor would give VERTICAL for two equal points.
        /// </summary>
        public CyEdge()
        {
            From = new CyVertex(0, 0);
            To = new CyVertex(0, 0);
            IsHard = false;
        }

        public CyEdge(CyVertex start, CyVertex end)
        {
            From = start;
            To = end;
            IsHard = false;

            // X is tested first, so a zero-length edge is VERTICAL; e.g. (2,1)-(2,7) is VERTICAL,
            // (0,3)-(5,3) HORIZONTAL, (0,0)-(1,1) NONE.
            if (start.X == end.X)
                ManhattanOrientation = CyManhattanOrientation.VERTICAL;
            else if (start.Y == end.Y)
                ManhattanOrientation = CyManhattanOrientation.HORIZONTAL;
            else
                ManhattanOrientation = CyManhattanOrientation.NONE;
        }

        public CyEdge(System.Drawing.PointF start, System.Drawing.PointF end)
            : this(new CyVertex(start), new CyVertex(end))
        {
        }

        /// <summary>
        /// The endpoints pass through PointF and are rebuilt by the start/end constructor; then
        /// IsHard and the stored orientation overwrite the recomputed values.
        /// </summary>
        public CyEdge(CyEdge e)
            : this(e.From.ToPointF(), e.To.ToPointF())
        {
            IsHard = e.IsHard;
            ManhattanOrientation = e.ManhattanOrientation;
        }

        /// <summary>
        /// If the Orientation attribute is missing or unparsable, TryParse leaves HORIZONTAL; the
        /// orientation is taken from the attribute, not recomputed from the endpoints.
        /// </summary>
        public CyEdge(XmlReader reader)
        {
            reader.MoveToContent();
            Enum.TryParse(reader.GetAttribute("Orientation"), out ManhattanOrientation);

            reader.ReadStartElement();
            // Unknown nodes are skipped one at a time; the From and To cases expect
            // CyVertex(reader) to move past their element so the loop advances, and a missing
            // child leaves that field null.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                switch (reader.Name)
                {
                    case "From":
                        From = new CyVertex(reader);
                        break;
                    case "To":
                        To = new CyVertex(reader);
                        break;
                    default:
                        reader.Read();
                        break;
                }
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Integer arithmetic with no square root: (1,1)-(4,5) gives 9+16=25; CompareTo orders by
        /// this.
        /// </summary>
        public int SqrLength()
        {
            return (To.X - From.X) * (To.X - From.X) + (To.Y - From.Y) * (To.Y - From.Y);
        }
        public double Length
        {
            get
            {
                return CyMath.Distance(From.ToPointF(), To.ToPointF());
            }
        }

        /// <summary>
        /// Returns null when vertex is neither end; for a trivial edge the From test matches first
        /// and To, the same point, is returned.
        /// </summary>
        public CyVertex GetOtherEnd(CyVertex vertex)
        {
            if (vertex.Equals(From))
                return To;
            if (vertex.Equals(To))
                return From;
            return null;
        }

        /// <summary>
        /// Only a vertical/horizontal pair can cross, judged by IsVertical alone, so a NONE edge
        /// counts as horizontal. Tests are strict: vertical (5,0)-(5,10) with horizontal
        /// (0,3)-(10,3) gives (5,3), but with (0,10)-(10,10) gives null because 10 is not below
        /// maxY 10.
        /// </summary>
        public CyVertex IntersectionWith(CyEdge other)
        {
            if (IsVertical == other.IsVertical)
                return null;

            var vertical = IsVertical ? this : other;
            var horizontal = IsVertical ? other : this;

            int minX = Math.Min(horizontal.From.X, horizontal.To.X);
            int maxX = Math.Max(horizontal.From.X, horizontal.To.X);
            if (minX < vertical.From.X && vertical.From.X < maxX)
            {
                int minY = Math.Min(vertical.From.Y, vertical.To.Y);
                int maxY = Math.Max(vertical.From.Y, vertical.To.Y);
                if (minY < horizontal.From.Y && horizontal.From.Y < maxY)
                {
                    return new CyVertex(vertical.From.X, horizontal.From.Y);
                }
            }
            return null;
        }

        public bool ConnectedWith(CyEdge other)
        {
            return FindCommonEnd(other) != null;
        }

        /// <summary>
        /// other.From is tested first, so for two equal edges the result is other.From.
        /// </summary>
        public CyVertex FindCommonEnd(CyEdge other)
        {
            if (OneEndEquals(other.From))
                return other.From;

            if (OneEndEquals(other.To))
                return other.To;

            return null;
        }

        public bool OneEndEquals(CyVertex vertex)
        {
            return vertex.Equals(To) || vertex.Equals(From);
        }

        public bool IsTrivial
        {
            get { return From.Equals(To); }
        }

        public bool IsVertical
        {
            get { return From.X == To.X; }
        }

        public bool Equals(CyEdge other)
        {
            return (From.Equals(other.From) && To.Equals(other.To)) ||
                (To.Equals(other.From) && From.Equals(other.To));
        }

        public override int GetHashCode()
        {
            return To.GetHashCode() + From.GetHashCode();
        }

        // Compare by length, order is important in the priority queue.
        public int CompareTo(CyEdge other)
        {
            // Equal edges give 0; unequal edges of the same length give -1, so a sorted collection
            // keeps both instead of treating one as a duplicate.
            int compResult = SqrLength().CompareTo(other.SqrLength());
            if (compResult == 0 && !Equals(other))
                compResult = -1; // can't have different edges with same lenght, doesn't matter which direction
            return compResult;
        }

        // serialization
        #region IXmlSerializable Members

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reading goes through the XmlReader constructor because From, To and ManhattanOrientation
        /// are readonly and can be set only during construction.
        /// </summary>
        void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            // Writes only into the current element; the caller writes the enclosing element.
            writer.WriteAttributeString("Orientation", ManhattanOrientation.ToString());

            writer.WriteStartElement("From");
            ((IXmlSerializable)From).WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("To");
            ((IXmlSerializable)To).WriteXml(writer);
            writer.WriteEndElement();
        }

        #endregion
    }

    // The purpose of this comparer is to have a well-defined order of vertexes that is independent
    // of orientation.
    public class CyVertexComparerQuadDistance : System.Collections.Generic.IComparer<CyVertex>
    {
        /// <summary>
        /// E.g. (3,4) and (4,3) both have squared distance 25, so the horizontal CyVertexComparer
        /// decides.
        /// </summary>
        public int Compare(CyVertex x, CyVertex y)
        {
            int result = Distance(x).CompareTo(Distance(y));
            if (result == 0)
            {
                var compare = new CyVertexComparer(CyManhattanOrientation.HORIZONTAL);
                result = compare.Compare(x, y);
            }
            return result;
        }
        /// <summary>
        /// Squared distance from (0,0) in int arithmetic.
        /// </summary>
        public int Distance(CyVertex p)
        {
            return p.X * p.X + p.Y * p.Y;
        }
    }
    public class CyVertexComparerOASG : System.Collections.Generic.IComparer<CyVertex>
    {
        /// <summary>
        /// Orders by X+Y, then X: (1,2) and (2,1) both sum to 3, so (1,2) comes first.
        /// </summary>
        public int Compare(CyVertex x, CyVertex y)
        {
            int orientationX = x.X + x.Y;
            int orientationY = y.X + y.Y;

            int result = orientationX.CompareTo(orientationY);

            if (result == 0)   // points on the same "-" slope line
                result = x.X.CompareTo(y.X); // compare by smaller X, for given PAIR (arbitrary)

            return result;
        }
    }

    public class CyVertexComparer : System.Collections.Generic.IComparer<CyVertex>
    {
        private CyManhattanOrientation m_orientation;

        public CyVertexComparer(CyManhattanOrientation orientation)
        {
            m_orientation = orientation;
        }
        /// <summary>
        /// Compares the coordinate GetCoordinate gives for m_orientation and breaks ties on the
        /// inverted orientation; for NONE both comparisons use NONE.
        /// </summary>
        public int Compare(CyVertex x, CyVertex y)
        {
            CyManhattanOrientation rotatedOrientation = CyRbrUtil.InvertOrientation(m_orientation);

            return x.GetCoordinate(m_orientation).CompareTo(y.GetCoordinate(m_orientation)) ==  0 ? 
                x.GetCoordinate(rotatedOrientation).CompareTo(y.GetCoordinate(rotatedOrientation)) : 
                x.GetCoordinate(m_orientation).CompareTo(y.GetCoordinate(m_orientation));
        }
    }

    public class CyVertexComparerXRev : System.Collections.Generic.IComparer<CyVertex>
    {
        /// <summary>
        /// Descending X, then ascending Y: (5,0) precedes (2,0), and (2,1) precedes (2,3).
        /// </summary>
        public int Compare(CyVertex x, CyVertex y)
        {
            int xreverse = -1 * x.X.CompareTo(y.X);
            if (xreverse == 0)
                xreverse = x.Y.CompareTo(y.Y);
            return xreverse;
        }
    }

    public class CyEdgeComparerVertical : System.Collections.Generic.IComparer<CyEdge>
    {
        /// <summary>
        /// Orders by From.X, then From.Y, ignoring To; any unequal pair not ranked greater gives
        /// -1, including unequal edges with the same From.
        /// </summary>
        public int Compare(CyEdge x, CyEdge y)
        {
            if (x.Equals(y))
                return 0;

            if (x.From.X > y.From.X)
                return 1;

            if ((x.From.X == y.From.X) && (x.From.Y > y.From.Y))
                return 1;

            return -1;
        }
    }

    public class CyEdgeComparerHorizontal : System.Collections.Generic.IComparer<CyEdge>
    {
        /// <summary>
        /// Same scheme with From.Y as the primary key and From.X as the tie-break.
        /// </summary>
        public int Compare(CyEdge x, CyEdge y)
        {
            if (x.Equals(y))
                return 0;

            if (x.From.Y > y.From.Y)
                return 1;

            if ((x.From.Y == y.From.Y) && (x.From.X > y.From.X))
                return 1;

            return -1;
        }
    }

    public class CyObstacleAvoidanceGraph
    {
        /// <summary>
        /// Both maps share one comparer, so a lookup finds entries added under any vertex it ranks
        /// equal.
        /// </summary>
        private readonly SortedDictionary<CyVertex, bool> m_vertexSet;
        private readonly SortedDictionary<CyVertex, List<CyVertex>> m_adjList;

        public CyObstacleAvoidanceGraph()
        {
            m_vertexSet = new SortedDictionary<CyVertex, bool>(new CyVertexComparer(CyManhattanOrientation.HORIZONTAL));
            m_adjList = new SortedDictionary<CyVertex, List<CyVertex>>(new CyVertexComparer(CyManhattanOrientation.HORIZONTAL));
        }

        /// <summary>
        /// Each edge is stored in both directions, so paths can be walked either way.
        /// </summary>
        public void AddEdge(CyEdge e)
        {
            m_vertexSet[e.From] = true;
            m_vertexSet[e.To] = true;
            m_adjList.AddToList(e.From, e.To);
            m_adjList.AddToList(e.To, e.From);
        }

        /// <summary>
        /// Returns the first path found in adjacency order, not necessarily the shortest, as
        /// vertices from start to end inclusive, or null. visited is filled by the search and never
        /// cleared, so pass an empty collection per query. start equal to end returns just start,
        /// even if it is not in the graph.
        /// </summary>
        public List<CyVertex> ExtractPath(CyVertex start, CyVertex end, ICollection<CyVertex> visited)
        {
            if (start.Equals(end))
                return new List<CyVertex>() { start };

            List<CyVertex> edges;
            if (visited.Contains(start) || !m_adjList.TryGetValue(start, out edges))
                return null; // no path

            // Marked before recursing so cycles stop; a vertex reached once is not retried from
            // another route.
            visited.Add(start);

            foreach (CyVertex v in edges)
            {
                List<CyVertex> path = ExtractPath(v, end, visited);
                if (path != null)
                {
                    // The path is built back to front as the recursion unwinds.
                    path.Insert(0, start);
                    return path;
                }
            }

            return null; // dead end = no path
        }
    }

    public static class CyRbrUtil
    {

        /// <summary>
        /// Every direction except NONE, for iterating over real directions.
        /// </summary>
        public static readonly ReadOnlyCollection<CyProjectionDirection> NontrivialDirections =
            new ReadOnlyCollection<CyProjectionDirection>(
                new[] {CyProjectionDirection.LEFT, CyProjectionDirection.RIGHT, CyProjectionDirection.UP, CyProjectionDirection.DOWN} );
        public static readonly  ReadOnlyCollection<CyManhattanOrientation> NontrivialOrientations =
            new ReadOnlyCollection<CyManhattanOrientation>(
                new[] {CyManhattanOrientation.HORIZONTAL, CyManhattanOrientation.VERTICAL});

        // Rotate orientation
        internal static CyManhattanOrientation InvertOrientation(CyManhattanOrientation orientation)
        {
            switch (orientation)
            {
                case CyManhattanOrientation.HORIZONTAL:
                    return CyManhattanOrientation.VERTICAL;
                case CyManhattanOrientation.VERTICAL:
                    return CyManhattanOrientation.HORIZONTAL;
                default:
                    return CyManhattanOrientation.NONE;
            }
        }

        /// <summary>
        /// Away from the origin means increasing coordinate: DOWN for vertical, RIGHT for
        /// horizontal. Feeding OrientationForDirection's result and flag back here returns the
        /// original direction for all four real directions.
        /// </summary>
        internal static CyProjectionDirection GetDirectionForOrientation(CyManhattanOrientation orientation, bool awayFromOrigin)
        {
            if (orientation == CyManhattanOrientation.VERTICAL)
            {
                return awayFromOrigin ? CyProjectionDirection.DOWN : CyProjectionDirection.UP;
            }
            if (orientation == CyManhattanOrientation.HORIZONTAL)
            {
                return awayFromOrigin ? CyProjectionDirection.RIGHT : CyProjectionDirection.LEFT;
            }
            return CyProjectionDirection.NONE;
        }

        internal static CyManhattanOrientation OrientationForDirection(CyProjectionDirection dir)
        {
            // Discards the awayFromOrigin flag.
            bool dummy;
            return OrientationForDirection(dir, out dummy);
        }

        internal static CyManhattanOrientation OrientationForDirection(CyProjectionDirection dir, out bool awayFromOrigin)
        {
            switch (dir)
            {
                case CyProjectionDirection.LEFT:
                    awayFromOrigin = false;
                    return CyManhattanOrientation.HORIZONTAL;
                case CyProjectionDirection.RIGHT:
                    awayFromOrigin = true;
                    return CyManhattanOrientation.HORIZONTAL;
                case CyProjectionDirection.UP:
                    awayFromOrigin = false;
                    return CyManhattanOrientation.VERTICAL;
                case CyProjectionDirection.DOWN:
                    awayFromOrigin = true;
                    return CyManhattanOrientation.VERTICAL;
                default: 
                    awayFromOrigin = false;
                    return CyManhattanOrientation.NONE;
            }
        }

        internal static CyProjectionDirection ReverseDirection(CyProjectionDirection direction)
        {
            switch (direction)
            {
                case CyProjectionDirection.UP:
                    return CyProjectionDirection.DOWN;
                case CyProjectionDirection.DOWN:
                    return CyProjectionDirection.UP;
                case CyProjectionDirection.LEFT:
                    return CyProjectionDirection.RIGHT;
                case CyProjectionDirection.RIGHT:
                    return CyProjectionDirection.LEFT;
                default:
                    return CyProjectionDirection.NONE;
            }
        }
    }
}
