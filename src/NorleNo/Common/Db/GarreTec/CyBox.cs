using System;
using System.Drawing;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Axis-aligned box given by its left, top, right and bottom edges, as used for the
    /// connection tests between wires and terminals. The corners may be given in any order.
    /// </summary>
    public struct CyBox
    {
        public static readonly CyBox Empty = new CyBox(0.0f, 0.0f, 0.0f, 0.0f);

        public readonly float L;
        public readonly float T;
        public readonly float R;
        public readonly float B;

        public CyBox(float x1, float y1, float x2, float y2)
        {
            L = Math.Min(x1, x2);
            R = Math.Max(x1, x2);
            T = Math.Min(y1, y2);
            B = Math.Max(y1, y2);
        }

        public CyBox(PointF p1, PointF p2) : this(p1.X, p1.Y, p2.X, p2.Y)
        {
        }

        public bool Contains(PointF pt)
        {
            return L <= pt.X && pt.X <= R && T <= pt.Y && pt.Y <= B;
        }
    }
}
