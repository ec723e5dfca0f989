/*
 * Paints a preview from the last format info given to UpdatePreview, repainting on each update and
 * on resize: a framed rectangle in the top half and a sample string in the bottom half.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Shows in the shape formatting dialog how the chosen line, fill and font look: a framed
    /// rectangle and a line of sample text.
    /// </summary>
    public class CyFormatPreviewPanel : Panel
    {
        private CyShapeFormattingDialog.CyShapeFormatInfo m_info;

        public CyFormatPreviewPanel()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public void UpdatePreview(CyShapeFormattingDialog.CyShapeFormatInfo info)
        {
            m_info = info;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_info == null)
            {
                return;
            }
            // For a 200×100 client area the box is at (10,10), sized 180×30, and the text area
            // starts at y = 50.
            Rectangle box = new Rectangle(10, 10, ClientSize.Width - 20, ClientSize.Height / 2 - 20);
            // ShowFill and ShowLine are objects: anything other than a bool, null included, counts
            // as shown, and only a bool false hides the part.
            bool showFill = !(m_info.ShowFill is bool) || (bool)m_info.ShowFill;
            bool showLine = !(m_info.ShowLine is bool) || (bool)m_info.ShowLine;
            if (showFill && m_info.UseFillInfo && m_info.FillBrush != null)
            {
                e.Graphics.FillRectangle(m_info.FillBrush, box);
            }
            if (showLine)
            {
                // Without line info a black pen of width 1 is drawn; either pen is a new one, so
                // the using block disposes it.
                using (Pen pen = m_info.UseLineInfo && m_info.LinePenInfo != null ? m_info.LinePenInfo.CreatePen(null) : new Pen(Color.Black))
                {
                    e.Graphics.DrawRectangle(pen, box);
                }
            }
            if (m_info.UseFontInfo)
            {
                // The panel's own font and black are used when the info gives none.
                Font font = m_info.CurrentFont ?? Font;
                Brush brush = m_info.FontBrush ?? Brushes.Black;
                e.Graphics.DrawString("AaBbYyZz", font, brush, new RectangleF(10, ClientSize.Height / 2, ClientSize.Width - 20, ClientSize.Height / 2 - 10));
            }
        }
    }
}
