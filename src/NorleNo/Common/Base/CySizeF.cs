/*
 * Keeps a width and a height as two float fields and converts them to and from
 * System.Drawing.SizeF through a constructor and a read-write property. Equality compares both
 * fields exactly, and the hash and text form are built from the same two fields.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A SizeF the archiver can save (SizeF itself is not [CySerializable]). A value type like
    /// SizeF: copies never share state.
    /// </summary>
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("cdceb2f1-0ddc-4ab7-a5c8-190cad27ffb9")]
    public struct CySizeF : IEquatable<CySizeF>
    {
        private float m_width;
        private float m_height;

        /// <summary>Deserialization constructor; the archiver fills the fields.</summary>
        public CySizeF(CyArchiver ar) : this()
        {
            // The archiver argument goes only to ZalroVio.SuppressUnused; the call to this() has
            // already set both fields to zero.
            ZalroVio.SuppressUnused(ar);
        }

        public CySizeF(SizeF size)
        {
            m_width = size.Width;
            m_height = size.Height;
        }

        public SizeF SizeF
        {
            get { return new SizeF(m_width, m_height); }
            set
            {
                m_width = value.Width;
                m_height = value.Height;
            }
        }

        public float Width { get { return m_width; } }
        public float Height { get { return m_height; } }

        public bool Equals(CySizeF other)
        {
            // Plain float comparison: 1.0f and 1.0000001f differ, and a NaN width never equals
            // even its own copy.
            return m_width == other.m_width && m_height == other.m_height;
        }

        public override bool Equals(object obj)
        {
            return obj is CySizeF && Equals((CySizeF)obj);
        }

        public override int GetHashCode()
        {
            // Built from a new SizeF holding the same two fields, so two values that pass Equals
            // give the same hash.
            return SizeF.GetHashCode();
        }

        public static bool operator ==(CySizeF a, CySizeF b) { return a.Equals(b); }
        public static bool operator !=(CySizeF a, CySizeF b) { return !a.Equals(b); }

        public override string ToString()
        {
            // The invariant culture keeps the point: width 1.5 and height 2 print as
            // {Width=1.5,Height=2}, where the doubled braces give literal braces.
            return string.Format(CultureInfo.InvariantCulture, "{{Width={0},Height={1}}}", m_width, m_height);
        }
    }
}
