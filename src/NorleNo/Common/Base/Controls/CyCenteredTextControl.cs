using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Shows a message (Text) centred across the control, word-wrapped; in the middle of its
    /// height, or near the top when CenterVertically is off. Used where a view has nothing to
    /// show.
    /// </summary>
    public class CyCenteredTextControl : UserControl
    {
        private bool m_centerVertically = true;

        public CyCenteredTextControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.GrayText;
        }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        [DefaultValue(true)]
        public bool CenterVertically
        {
            get { return m_centerVertically; }
            set { m_centerVertically = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = ClientRectangle;
            area.Inflate(-Padding.Horizontal / 2 - 4, -Padding.Vertical / 2 - 4);
            TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak
                | (m_centerVertically ? TextFormatFlags.VerticalCenter : TextFormatFlags.Top);
            TextRenderer.DrawText(e.Graphics, Text, Font, area, ForeColor, flags);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Invalidate();
        }
    }
}
