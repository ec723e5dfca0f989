/*
 * Stores a brush color as a packed ARGB integer and builds a GDI+ SolidBrush from it on the first
 * read of Brush, keeping that brush until Dispose releases it. Equality and the hash code depend
 * only on the ARGB value, so two instances with the same color are equal whether or not either has
 * built its brush yet.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Serializable solid brush; the GDI+ brush is built from the stored color on first use.
    /// </summary>
    [Guid("0D5E4A8B-3C2F-4B6A-9E71-2F8C6D4A1B93")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CySolidBrush : CyBrush, IEquatable<CySolidBrush>
    {
        private int m_argb;

        [CyNonSerializable]
        private SolidBrush m_brush;

        protected CySolidBrush(CyArchiver ar) : base(ar)
        {
        }

        public CySolidBrush(Color color)
        {
            m_argb = color.ToArgb();
        }

        public Color Color { get { return Color.FromArgb(m_argb); } }

        public override Brush Brush
        {
            // After Dispose sets the cached brush to null, the next read builds a new one from the
            // stored color.
            get { return m_brush ?? (m_brush = new SolidBrush(Color)); }
        }

        public override object Clone()
        {
            // The clone starts with no cached brush, so it builds its own GDI+ brush instead of
            // sharing this one.
            return new CySolidBrush(Color);
        }

        public override void Dispose()
        {
            if (m_brush != null)
            {
                m_brush.Dispose();
                m_brush = null;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CySolidBrush);
        }

        public bool Equals(CySolidBrush other)
        {
            return other != null && other.m_argb == m_argb;
        }

        public override int GetHashCode()
        {
            return m_argb;
        }
    }
}
