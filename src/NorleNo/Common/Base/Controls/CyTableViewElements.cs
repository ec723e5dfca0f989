/*
 * Holds two small drawing helpers: an accumulator that grows one rectangle to cover every
 * rectangle passed to it, and an immutable border description made of style, width and color. The
 * border type compares and hashes by all three fields, so two separately built borders with equal
 * values act as the same key in hashed collections.
 */
using System.Drawing;
using System.Windows.Forms;
using System;

namespace NorleNo.Common.Base.Controls
{
    public class CyBoundsTracker
    {
        private bool m_boundsSet;
        private Rectangle m_bounds = Rectangle.Empty;

        public void Union(Rectangle bounds)
        {
            // The flag keeps the first rectangle from being unioned with Rectangle.Empty;
            // otherwise adding (10,10,5,5) would give (0,0,15,15) by pulling in the origin.
            if (m_boundsSet)
            {
                m_bounds = Rectangle.Union(m_bounds, bounds);
            }
            else
            {
                m_bounds = bounds;
                m_boundsSet = true;
            }
        }

        /// <summary>
        /// Stays Rectangle.Empty until Union is called at least once.
        /// </summary>
        public Rectangle UnionedBounds { get { return m_bounds; } }
    }

    public class CyTableViewBorder : IEquatable<CyTableViewBorder>
    {
        // immutable
        public readonly ButtonBorderStyle Style;
        public readonly int Width;
        public readonly Color BorderColor;

        public CyTableViewBorder(ButtonBorderStyle style, int width, Color borderColor)
        {
            this.Style = style;
            this.Width = width;
            this.BorderColor = borderColor;
        }

        public bool Equals(CyTableViewBorder other)
        {
            // Color equality here compares the whole Color value, so a named color and an equal
            // ARGB color may not match.
            return other != null && Style == other.Style && Width == other.Width && BorderColor == other.BorderColor;
        }

        public override bool Equals(object obj)
        {
            return Equals( obj as CyTableViewBorder );
        }

        public override int GetHashCode()
        {
            // XOR of the three field hashes keeps equal borders hashing alike, as Equals requires.
            return Style.GetHashCode() ^ Width.GetHashCode() ^ BorderColor.GetHashCode();
        }
    }
}
