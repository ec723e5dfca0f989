/*
 * Keeps the four floats of a RectangleF so the archiver can save them, and converts back to a
 * RectangleF through the RectangleF property. Center, equality, hashing and ToString all work from
 * those same four fields.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A RectangleF the archiver can save (RectangleF itself is not [CySerializable]). A value
    /// type like RectangleF: copies never share state.
    /// </summary>
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("d4ce1fbc-8188-4deb-bbda-f30cf5c4a288")]
    public struct CyRectangleF : IEquatable<CyRectangleF>
    {
        private float m_x;
        private float m_y;
        private float m_width;
        private float m_height;

        /// <summary>Deserialization constructor; the archiver fills the fields.</summary>
        public CyRectangleF(CyArchiver ar) : this()
        {
            // ar is not read here. The chained this() sets all four fields to zero before the
            // archiver fills them.
            ZalroVio.SuppressUnused(ar);
        }

        public CyRectangleF(RectangleF rect)
        {
            m_x = rect.X;
            m_y = rect.Y;
            m_width = rect.Width;
            m_height = rect.Height;
        }

        /// <summary>A rectangle of the given size centred on center.</summary>
        public CyRectangleF(PointF center, float width, float height)
            : this(new RectangleF(center.X - width / 2f, center.Y - height / 2f, width, height))
        {
        }

        /// <summary>
        /// All four fields are zero, so Empty equals default(CyRectangleF).
        /// </summary>
        public static CyRectangleF Empty { get { return new CyRectangleF(); } }

        public RectangleF RectangleF
        {
            // A new RectangleF is built on each read, so changing the returned value leaves this
            // struct unchanged.
            get { return new RectangleF(m_x, m_y, m_width, m_height); }
            set
            {
                m_x = value.X;
                m_y = value.Y;
                m_width = value.Width;
                m_height = value.Height;
            }
        }

        public float Left { get { return m_x; } }
        public float Top { get { return m_y; } }
        public float Width { get { return m_width; } }
        public float Height { get { return m_height; } }
        public PointF Center { get { return GetCenterCenter(RectangleF); } }

        /// <summary>The middle point of rect.</summary>
        public static PointF GetCenterCenter(RectangleF rect)
        {
            // Example: rect (2,3) with size 4x6 gives the centre (4,6).
            return new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
        }

        /// <summary>The smallest rectangle holding rect and point.</summary>
        public static RectangleF Union(RectangleF rect, PointF point)
        {
            float left = Math.Min(rect.Left, point.X);
            float top = Math.Min(rect.Top, point.Y);
            float right = Math.Max(rect.Right, point.X);
            float bottom = Math.Max(rect.Bottom, point.Y);
            // Example: rect (0,0) with size 10x10 and point (15,-5) give left 0, top -5, right 15
            // and bottom 10, which is the rectangle (0,-5) with size 15x15.
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        public bool Equals(CyRectangleF other)
        {
            // Two rectangles are equal only when all four floats match exactly, with no tolerance.
            return m_x == other.m_x && m_y == other.m_y && m_width == other.m_width && m_height == other.m_height;
        }

        public override bool Equals(object obj)
        {
            return obj is CyRectangleF && Equals((CyRectangleF)obj);
        }

        public override int GetHashCode()
        {
            // The hash is built from the same four values that Equals compares.
            return RectangleF.GetHashCode();
        }

        public static bool operator ==(CyRectangleF a, CyRectangleF b) { return a.Equals(b); }
        public static bool operator !=(CyRectangleF a, CyRectangleF b) { return !a.Equals(b); }

        public override string ToString()
        {
            // InvariantCulture keeps a dot as the decimal point, whatever the current culture. The
            // doubled braces print literal braces, for example {X=1.5,Y=2,Width=3,Height=4}.
            return string.Format(CultureInfo.InvariantCulture, "{{X={0},Y={1},Width={2},Height={3}}}", m_x, m_y, m_width, m_height);
        }
    }
}
