using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Serializable brush. GetBrush turns a GDI+ brush into one; a hatch brush keeps its
    /// foreground color.
    /// </summary>
    [Guid("B3C6D1E2-7A4F-4E0B-8F2D-5C9A1E3B7D20")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract class CyBrush : IDisposable
    {
        protected CyBrush()
        {
        }

        protected CyBrush(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public abstract Brush Brush { get; }

        public abstract object Clone();

        /// <summary>
        /// Frees the GDI+ brush made from this one.
        /// </summary>
        public virtual void Dispose()
        {
        }

        public static CyBrush GetBrush(Brush brush)
        {
            if (brush == null) return null;
            SolidBrush solid = brush as SolidBrush;
            if (solid != null) return new CySolidBrush(solid.Color);
            HatchBrush hatch = brush as HatchBrush;
            if (hatch != null) return new CySolidBrush(hatch.ForegroundColor);
            return new CySolidBrush(Color.Black);
        }

        public class CyBrushEqualityComparer : IEqualityComparer<Brush>
        {
            public bool Equals(Brush x, Brush y)
            {
                return AreEquivalent(x, y);
            }

            public int GetHashCode(Brush obj)
            {
                SolidBrush solid = obj as SolidBrush;
                return solid != null ? solid.Color.ToArgb() : obj.GetHashCode();
            }

            /// <summary>
            /// Two null brushes are equivalent; two solid brushes are when their colors are.
            /// </summary>
            public static bool AreEquivalent(Brush b1, Brush b2)
            {
                if (b1 == null || b2 == null) return b1 == null && b2 == null;
                if (ReferenceEquals(b1, b2)) return true;
                SolidBrush s1 = b1 as SolidBrush;
                SolidBrush s2 = b2 as SolidBrush;
                if (s1 != null && s2 != null) return s1.Color.ToArgb() == s2.Color.ToArgb();
                return false;
            }
        }
    }
}
