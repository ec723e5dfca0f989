using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// The line settings chosen in the shape formatting dialog. A null part means "leave as it
    /// is" (the selected shapes disagreed and the user did not change it).
    /// </summary>
    public class CyPenInfo
    {
        readonly Color? m_color;
        readonly float? m_width;
        readonly DashStyle? m_dashStyle;

        public CyPenInfo(Color? color, float? width, DashStyle? dashStyle)
        {
            m_color = color;
            m_width = width;
            m_dashStyle = dashStyle;
        }

        public Color? Color { get { return m_color; } }
        public float? Width { get { return m_width; } }
        public DashStyle? DashStyle { get { return m_dashStyle; } }

        /// <summary>
        /// Makes a pen from <paramref name="basePen"/> with the settings given here applied over
        /// it. Without a base pen, unset parts take black, width 1 and a solid line.
        /// </summary>
        public Pen CreatePen(Pen basePen)
        {
            Pen pen = (basePen != null) ? (Pen)basePen.Clone() : new Pen(System.Drawing.Color.Black, 1f);
            if (m_color.HasValue) pen.Color = m_color.Value;
            if (m_width.HasValue) pen.Width = m_width.Value;
            if (m_dashStyle.HasValue) pen.DashStyle = m_dashStyle.Value;
            return pen;
        }
    }
}
