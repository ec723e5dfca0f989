/*
 * Models an integer point that carries obstacle data: an obstacle id (-1 when unset), corner,
 * start and end markers, a back link in Previous, and four nullable flags for whether each side is
 * clear. Equals and GetHashCode use only X and Y, so two vertices at one point match even when
 * their other properties differ. Translate and TransformedToGrid build copies through the copy
 * constructor, which moves only the coordinates. XML round trips go through WriteXml and the
 * XmlReader constructor, because ReadXml throws.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base
{
    //This object acts as interface between obstacles and routing entities
    [DebuggerDisplay("({X},{Y}), ObsId={ObsId}, IsStart={IsStart}, IsEnd={IsEnd}")]
    public class CyVertex : IEquatable<CyVertex>, IXmlSerializable
    {
        public readonly int X;
        public readonly int Y;
        public string SignalName { get; set; }
        public int ObsId { get; set; }

        #region Clear Obstacles

        /// <summary>
        /// A null value means the side's clearance has not been set; ClearInDirection returns it
        /// unchanged.
        /// </summary>
        public bool? ClearLeft { get; set; }
        public bool? ClearRight { get; set; }
        public bool? ClearUp { get; set; }
        public bool? ClearDown { get; set; }
        #endregion

        /// <summary>
        /// Applies to simple points, that represent obstacle corners or obstacle on both sides
        /// </summary>
        public bool Corner { get; set; }

        public bool IsStart { get; set; }
        public bool IsEnd { get; set; }
        public CyVertex Previous { get; set; }

        public CyVertex(int x, int y)
            : this(x, y, false)
        {
        }

        public CyVertex(int x, int y, bool isCorner)
        {
            X = x;
            Y = y;

            Corner = isCorner;
            IsStart = false;
            IsEnd = false;
            ContainedInObstacle = false;

            ObsId = -1;

            // new bool?() is null, so all four sides start out unset.
            ClearLeft = ClearRight = ClearUp = ClearDown = new bool?();
            Previous = null;
        }

        //Copy constructor
        public CyVertex(CyVertex v, int newX, int newY) :
            this(v)
        {
            // Readonly fields may be reassigned in a constructor body, so the chained copy's
            // coordinates are overwritten here. Previous is not copied and stays null from the
            // base constructor.
            X = newX;
            Y = newY;
        }

        //Copy constructor
        public CyVertex(CyVertex v) :
            this(v.X, v.Y, v.Corner)
        {
            IsStart = v.IsStart;
            IsEnd = v.IsEnd;
            ContainedInObstacle = v.ContainedInObstacle;
            ObsId = v.ObsId;
            SignalName = v.SignalName;
            ClearLeft = v.ClearLeft;
            ClearRight = v.ClearRight;
            ClearUp = v.ClearUp;
            ClearDown = v.ClearDown;
        }

        /// <summary>
        /// Math.Round defaults to round-half-to-even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public CyVertex(PointF p) :
            this((int)Math.Round(p.X), (int)Math.Round(p.Y))
        {
        }

        /// <summary>
        /// Corner, IsStart, IsEnd, ContainedInObstacle and Previous are not read, so they keep
        /// their type defaults (false or null) after loading.
        /// </summary>
        public CyVertex(XmlReader reader)
        {
            reader.MoveToContent();

            // int.Parse throws if the attribute is missing, so X, Y and ObsId are required.
            X = int.Parse(reader.GetAttribute("X"));
            Y = int.Parse(reader.GetAttribute("Y"));
            SignalName = reader.GetAttribute("SignalName");
            ObsId = int.Parse(reader.GetAttribute("ObsId"));

            ClearLeft = ParseClearDirection("ClearLeft", reader);
            ClearRight = ParseClearDirection("ClearRight", reader);
            ClearUp = ParseClearDirection("ClearUp", reader);
            ClearDown = ParseClearDirection("ClearDown", reader);

            // IsEmptyElement must be read before ReadStartElement moves the reader past the
            // element. A non-empty element must close right after it opens, or ReadEndElement
            // throws.
            var isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();

            if (!isEmpty)
            {
                reader.ReadEndElement();
            }
        }

        private bool? ParseClearDirection(string attributeName, XmlReader reader)
        {
            var value = reader.GetAttribute(attributeName);
            // Accepts the "True"/"False" text and the "Null" marker that WriteXml writes;
            // bool.Parse throws on anything else, including a missing attribute.
            return value == "Null" ? null : bool.Parse(value);
        }


        #region Type conversions

        public PointF ToPointF()
        {
            return new PointF(X, Y);
        }

        #endregion

        public int GetCoordinate(CyManhattanOrientation dir)
        {
            switch (dir)
            {
                case CyManhattanOrientation.HORIZONTAL:
                    return X;
                case CyManhattanOrientation.VERTICAL:
                    return Y;
                default:
                    // Any orientation other than the two handled yields -1.
                    return -1;
            }
        }

        public bool IsGridAligned()
        {
            // A point is aligned when both coordinates are multiples of 6, e.g. (12, 18) but not
            // (12, 20).
            return X % 6 == 0 && Y % 6 == 0;
        }

        public CyVertex TransformedToGrid()
        {
            // Integer division truncates toward zero: (13, 24) becomes (2, 4), and -7 becomes -1.
            int column = X / 6;
            int row = Y / 6;

            return new CyVertex(this, column, row);
        }

        public CyVertex Translate(int deltaX, int deltaY)
        {
            return new CyVertex(this, X + deltaX, Y + deltaY);
        }

        public bool? ClearInDirection(CyProjectionDirection direction)
        {
            switch (direction)
            {
                case CyProjectionDirection.LEFT:
                    return ClearLeft;
                case CyProjectionDirection.RIGHT:
                    return ClearRight;
                case CyProjectionDirection.UP:
                    return ClearUp;
                case CyProjectionDirection.DOWN:
                    return ClearDown;
                default:
                    // An unknown direction gives null, the same result as a side whose flag is
                    // unset.
                    return new bool?();
            }
        }

        public bool ContainedInObstacle { get; set; }

        #region IEquatable implementation
        public bool Equals(CyVertex other)
        {
            return other != null && (X == other.X) && (Y == other.Y);
        }
        #endregion

        public override int GetHashCode()
        {
            // Vertices equal by X and Y always share a hash, but different points can also share
            // one: (2, 3) and (3, 2) both give 1.
            return (X ^ Y);
        }


        /// <summary>
        /// Gets the half of the perimeter legth between vertex and the (0, 0) cordinat.
        /// </summary>
        public int HalfPerimeterLength
        {
            // This is the Manhattan distance from the origin; (3, -4) gives 7.
            get { return Math.Abs(X) + Math.Abs(Y); }
        }

        public override string ToString()
        {
            return String.Format("({0}, {1})", X, Y);
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Deserialization goes through the XmlReader constructor, because this interface
            // method needs an already built instance and X and Y are readonly.
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Only attributes are written; the caller writes the enclosing element. A nullable
            // bool with a value writes "True" or "False", and an unset one writes "Null".
            writer.WriteAttributeString("X", X.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Y", Y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("SignalName", SignalName);
            writer.WriteAttributeString("ObsId", ObsId.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("ClearLeft", ClearLeft.HasValue ? ClearLeft.ToString() : "Null");
            writer.WriteAttributeString("ClearRight", ClearRight.HasValue ? ClearRight.ToString() : "Null");
            writer.WriteAttributeString("ClearUp", ClearUp.HasValue ? ClearUp.ToString() : "Null");
            writer.WriteAttributeString("ClearDown", ClearDown.HasValue ? ClearDown.ToString() : "Null");
        }

        #endregion
    }
}
