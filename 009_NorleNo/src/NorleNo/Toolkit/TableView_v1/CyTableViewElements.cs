using System.Drawing;
using System.Windows.Forms;
using System;

namespace NorleNo.Toolkit.TableView_v1
{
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
            return other != null && Style == other.Style && Width == other.Width && BorderColor == other.BorderColor;
        }

        public override bool Equals(object obj)
        {
            return Equals( obj as CyTableViewBorder );
        }

        public override int GetHashCode()
        {
            // Uses the same three fields as Equals, so equal borders always hash alike.
            return Style.GetHashCode() ^ Width.GetHashCode() ^ BorderColor.GetHashCode();
        }
    }
}
