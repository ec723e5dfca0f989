using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Serializable pen: keeps color, width and line settings and builds the GDI+ Pen from them
    /// on first use (also after loading).
    /// </summary>
    [Guid("6F0E6C84-2D6B-4C1B-9A53-0B7B2B2E4C11")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyPen : IEquatable<CyPen>
    {
        private int m_argb;
        private float m_width;
        private int m_dashStyle;
        private int m_alignment;
        private int m_startCap;
        private int m_endCap;
        private int m_lineJoin;

        [CyNonSerializable]
        private Pen m_pen;

        protected CyPen(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyPen(Color color) : this(color, 1.0f)
        {
        }

        public CyPen(Color color, float width)
        {
            m_argb = color.ToArgb();
            m_width = width;
            m_dashStyle = (int)DashStyle.Solid;
            m_alignment = (int)PenAlignment.Center;
            m_startCap = (int)LineCap.Flat;
            m_endCap = (int)LineCap.Flat;
            m_lineJoin = (int)LineJoin.Miter;
        }

        public CyPen(Pen pen)
        {
            m_argb = pen.Color.ToArgb();
            m_width = pen.Width;
            m_dashStyle = (int)pen.DashStyle;
            m_alignment = (int)pen.Alignment;
            m_startCap = (int)pen.StartCap;
            m_endCap = (int)pen.EndCap;
            m_lineJoin = (int)pen.LineJoin;
        }

        public CyPen(CyPen src)
        {
            m_argb = src.m_argb;
            m_width = src.m_width;
            m_dashStyle = src.m_dashStyle;
            m_alignment = src.m_alignment;
            m_startCap = src.m_startCap;
            m_endCap = src.m_endCap;
            m_lineJoin = src.m_lineJoin;
        }

        public Pen Pen
        {
            get
            {
                if (m_pen == null)
                {
                    m_pen = new Pen(Color, m_width);
                    m_pen.DashStyle = (DashStyle)m_dashStyle;
                    m_pen.Alignment = (PenAlignment)m_alignment;
                    m_pen.StartCap = (LineCap)m_startCap;
                    m_pen.EndCap = (LineCap)m_endCap;
                    m_pen.LineJoin = (LineJoin)m_lineJoin;
                }
                return m_pen;
            }
        }

        public Color Color { get { return Color.FromArgb(m_argb); } }
        public float Width { get { return m_width; } }
        public PenAlignment Alignment { get { return (PenAlignment)m_alignment; } }
        public DashStyle DashStyle { get { return (DashStyle)m_dashStyle; } }

        public override bool Equals(object obj)
        {
            return Equals(obj as CyPen);
        }

        public bool Equals(CyPen other)
        {
            return other != null && m_argb == other.m_argb && m_width == other.m_width &&
                m_dashStyle == other.m_dashStyle && m_alignment == other.m_alignment &&
                m_startCap == other.m_startCap && m_endCap == other.m_endCap && m_lineJoin == other.m_lineJoin;
        }

        public override int GetHashCode()
        {
            return m_argb ^ m_width.GetHashCode() ^ (m_dashStyle << 8) ^ (m_alignment << 12);
        }
    }
}
