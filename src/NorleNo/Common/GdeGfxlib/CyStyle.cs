/*
 * Pairs an optional outline pen with an optional fill brush, each held in the library's CyPen and
 * CyBrush wrappers, and gives the pair value equality. Constructors, Cloner and Clone build new
 * wrappers. A lazily cached effective outline width gives how much of the pen width lies to one
 * side of a path, depending on alignment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// combine different styles together
    /// </summary>
    [Guid("178D7013-62A3-489a-BE91-6C86B870ADEA")]
    [CyTypeMapper]
    [CySerializable(Version=1)]
    public class CyStyle : IEquatable<CyStyle>
    {
        public float EffectiveOutlineWidth
        {
            get
            {
                // -1 marks the cache as empty; the first read computes and stores the value.
                if (m_outlineWidthCache == -1)
                {
                    m_outlineWidthCache = EffectiveOutlineWidthCalc();
                }
                return m_outlineWidthCache;
            }
        }

        [CyNonSerializable]
        private float m_outlineWidthCache = -1;

        /// <summary>
        /// Standard serialization constructor
        /// </summary>
        /// <param name="ar"></param>
        protected CyStyle(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// basic constructor for a style
        /// </summary>
        /// <param name="outline"></param>
        /// <param name="fill"></param>
        public CyStyle(CyPen outline, CyBrush fill)
        {
            m_pen = outline;
            m_brush = fill;
        }

        /// <summary>
        /// using system drawing pen and brushes to construct style
        /// </summary>
        /// <param name="pen"></param>
        /// <param name="brush"></param>
        public CyStyle(Pen pen, Brush brush)
        {
            // Null inputs stay null, so a style may lack an outline or a fill; the brush is
            // wrapped through CyBrush.GetBrush.
            m_pen = pen != null ? new CyPen(pen) : null;
            m_brush = brush != null ? CyBrush.GetBrush(brush) : null;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="src"></param>
        public CyStyle(CyStyle src)
        {
            // Builds new wrappers from src's pen and brush, so the copy does not hold src's
            // wrapper objects.
            m_brush = (src.m_brush != null ? (CyBrush)src.m_brush.Clone() : null);
            m_pen = (src.m_pen != null ? new CyPen(src.m_pen) : null);
        }

        /// <summary>
        /// default style constructor
        /// </summary>
        public CyStyle()
        {
            m_brush = null;
            m_pen = null;
        }

        /// <summary>
        /// clone helper
        /// </summary>
        /// <param name="helper"></param>
        [CyClonerV2]
        public CyStyle Cloner(ICyCloneHelper helper)
        {
            CyStyle clone = new CyStyle(this);
            // Records the original and copy pair in the helper's map before returning.
            helper.AddToMap(this, clone);
            return clone;
        }

        public Object Clone()
        {
            // Unlike the copy constructor, this clones the underlying GDI+ Pen and wraps the
            // clone.
            CyPen pen = m_pen == null ? null : new CyPen((Pen)m_pen.Pen.Clone());
            CyBrush brush = m_brush == null ? null : (CyBrush)m_brush.Clone();
            return new CyStyle(pen, brush);
        }

        /// <summary>
        /// get the outline width of the style
        /// </summary>
        public float OutlineWidth
        {
            // Zero when the style has no outline.
            get { return m_pen == null ? 0 : m_pen.Width; }
        }

        /// <summary>
        /// get the outline of this style
        /// </summary>
        public Pen Outline
        {
            get { return (m_pen != null) ? m_pen.Pen : null; }
        }

        /// <summary>
        /// get the fill of this style
        /// </summary>
        public Brush Fill
        {
            get { return (m_brush != null) ? m_brush.Brush : null; }
        }

        /// <summary>
        /// The fill, settable from a GDI+ brush.
        /// </summary>
        public Brush Brush
        {
            get { return Fill; }
            set { m_brush = value != null ? CyBrush.GetBrush(value) : null; }
        }

        internal CyArtSupplies pvt_Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        [CyNonSerializable]
        private CyArtSupplies m_parent;

        private float EffectiveOutlineWidthCalc()
        {
            if (m_pen == null
                || m_pen.Pen == null)
            {
                return 0;
            }

            // Center alignment splits the stroke across the path, so a 4-wide pen reaches 2 to
            // each side; every other alignment counts the full width. No pen, or a wrapper with no
            // GDI+ Pen, gives 0.
            switch (m_pen.Alignment)
            {
                case PenAlignment.Center:
                    {
                        return m_pen.Width / 2;
                    }
                case PenAlignment.Inset:
                case PenAlignment.Outset:
                case PenAlignment.Left:
                case PenAlignment.Right:
                default:
                    {
                        return m_pen.Width;
                    }
            }
        }

        public override int GetHashCode()
        {
            // XOR of the two parts, with a missing pen or brush adding 0, so a style with neither
            // hashes to 0; it uses the same two fields Equals compares.
            int hashCode = 0;
            if (m_pen != null)
            {
                hashCode ^= m_pen.GetHashCode();
            }

            if (m_brush != null)
            {
                hashCode ^= m_brush.GetHashCode();
            }

            return hashCode;
        }

        public override bool Equals(Object obj)
        {
            var other = obj as CyStyle;
            if (other == null)
            {
                return false;
            }
            return Equals(other);
        }

        public bool Equals(CyStyle other)
        {
            if (other == null)
            {
                return false;
            }
            // The static object.Equals treats two nulls as equal and one null as unequal, and
            // otherwise defers to the wrappers' own Equals.
            return Equals(m_brush, other.m_brush) && Equals(m_pen, other.m_pen);
        }

        public class CyStyleEqualityComparer : IEqualityComparer<CyStyle>
        {
            public bool Equals(CyStyle x, CyStyle y)
            {
                return AreEquivalent(x, y);
            }

            public int GetHashCode(CyStyle obj)
            {
                return obj.GetHashCode();
            }

            public static bool AreEquivalent(CyStyle s1, CyStyle s2)
            {
                // Null-safe: two nulls are equivalent, a null and a non-null are not, and
                // otherwise CyStyle.Equals decides.
                if (s1 != null)
                {
                    return s1.Equals(s2);
                }
                else if (s1 == null && s2 == null)
                {
                    return true;
                }
                return false;
            }
        }

        //
        // brush and pen objects

        private CyPen m_pen;
        private CyBrush m_brush;
    }
}
