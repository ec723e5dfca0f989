/*
 * Wraps two floats so the archiver can save a point, converting to and from System.Drawing.PointF
 * through the PointF property. Equality compares both coordinates exactly, the hash is taken from
 * the equivalent PointF, and ToString writes invariant-culture text.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A PointF the archiver can save (PointF itself is not [CySerializable]). A value type like
    /// PointF: copies never share state.
    /// </summary>
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("9e3798b1-0a33-4756-bcef-69ede7a50a64")]
    public struct CyPointF : IEquatable<CyPointF>
    {
        private float m_x;
        private float m_y;

        /// <summary>Deserialization constructor; the archiver fills the fields.</summary>
        public CyPointF(CyArchiver ar) : this()
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyPointF(PointF point)
        {
            m_x = point.X;
            m_y = point.Y;
        }

        public CyPointF(float x, float y)
        {
            m_x = x;
            m_y = y;
        }

        public PointF PointF
        {
            get { return new PointF(m_x, m_y); }
            set
            {
                m_x = value.X;
                m_y = value.Y;
            }
        }

        public float X { get { return m_x; } }
        public float Y { get { return m_y; } }

        public bool Equals(CyPointF other)
        {
            // Exact float comparison: NaN never equals itself, so a point holding NaN is not equal
            // to its own copy.
            return m_x == other.m_x && m_y == other.m_y;
        }

        public override bool Equals(object obj)
        {
            return obj is CyPointF && Equals((CyPointF)obj);
        }

        public override int GetHashCode()
        {
            // Hashing the PointF made from the same two fields keeps equal points on equal hashes.
            return PointF.GetHashCode();
        }

        public static bool operator ==(CyPointF a, CyPointF b) { return a.Equals(b); }
        public static bool operator !=(CyPointF a, CyPointF b) { return !a.Equals(b); }

        public override string ToString()
        {
            // The doubled braces are written as literal braces: (1.5, 2) gives "{X=1.5,Y=2}", with
            // a dot in every culture.
            return string.Format(CultureInfo.InvariantCulture, "{{X={0},Y={1}}}", m_x, m_y);
        }
    }
}
