/*
 * Translates a System.Drawing StringAlignment into the WinForms HorizontalAlignment for the same
 * side: Near to Left, Center to Center, Far to Right.
 */
using System.Windows.Forms;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    public static class CyTabelViewEditingControl
    {
        public static HorizontalAlignment GetHorizontalAlignment(StringAlignment alignment)
        {
            switch (alignment)
            {
                case StringAlignment.Center: return HorizontalAlignment.Center;
                case StringAlignment.Far: return HorizontalAlignment.Right;
                case StringAlignment.Near: return HorizontalAlignment.Left;
            }

            // Reached only for values outside the three named members, such as a cast integer,
            // which fall back to Left.
            return HorizontalAlignment.Left;
        }
    }
}
