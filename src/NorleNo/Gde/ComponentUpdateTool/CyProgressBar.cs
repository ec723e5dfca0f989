/*
 * Draws the progress bar itself so that the whole-number percentage complete appears as centred
 * text over the bar. The percentage comes from where Value sits between Minimum and Maximum.
 */
using System.Windows.Forms;
using System.Drawing;

namespace NorleNo.Gde.ComponentUpdateTool
{
    public class CyProgressBar : ProgressBar
    {
        public CyProgressBar()
        {
            // UserPaint routes drawing through OnPaint instead of the native control.
            SetStyle(ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = new Rectangle(0, 0, Width, Height);
            if (ProgressBarRenderer.IsSupported)
            {
                ProgressBarRenderer.DrawHorizontalBar(e.Graphics, rect);
                // Chunk width follows the truncated percentage, e.g. a width of 200 at 25 percent
                // gives 50 pixels.
                Rectangle chunkRect = new Rectangle(rect.X, rect.Y, (int)(rect.Width * (PercentComplete / 100.0)), rect.Height);
                ProgressBarRenderer.DrawHorizontalChunks(e.Graphics, chunkRect);
            }
            else
            {
                // Without visual styles only a border is drawn, with no filled portion.
                ControlPaint.DrawBorder(e.Graphics, rect, SystemColors.ActiveBorder, ButtonBorderStyle.Solid);
            }
            using (StringFormat StrFormat = new StringFormat())
            {
                StrFormat.LineAlignment = StringAlignment.Center;
                StrFormat.Alignment = StringAlignment.Center;
                e.Graphics.DrawString(string.Format("{0} %", PercentComplete), SystemFonts.DefaultFont, SystemBrushes.WindowText, rect, StrFormat);
            }
            base.OnPaint(e);
        }
        private int PercentComplete
        {
            get
            {
                // E.g. Minimum 0, Maximum 200 and Value 50 give 25; fractions are truncated by the
                // int cast.
                return (int)(100.0 * ((Value - Minimum) / (double)(Maximum - Minimum)));
            }
        }
    }
}
