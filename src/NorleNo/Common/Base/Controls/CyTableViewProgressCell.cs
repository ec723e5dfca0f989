using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A 'Progress Cell' CyTableViewCell is a cell which can display varying amount of progress (filled) up to a value set by a Max value.(the 'Max' property of the CyTableViewProgresCell)
    /// </summary>
    public class CyTableViewProgressCell : CyTableViewTextCell
    {
        /// <summary>
        /// Max is used as a divisor when drawing, and CurrentValue is not limited to the range 0 to
        /// Max.
        /// </summary>
        private int m_max;
        private int m_value;
        private Color m_progressColor = Color.DarkSeaGreen;
        private Padding m_progressPadding;

        /// <summary>
        /// Constructor to create a progress cell with its 'Max' property and the current value of the progress bar.
        /// </summary>
        /// <param name="spansAllColumns">A boolean value to tell the base class if the value of the progress bar spans all cells or not</param>
        /// <param name="max">The maximum value that the progress bar will fill to.</param>
        /// <param name="value">The current value of the progress bar.</param>
        public CyTableViewProgressCell(bool spansAllColumns, int max, int value)
            : base(spansAllColumns)
        {
            m_max = max;
            m_value = value;
            m_progressPadding = new Padding(0);
            // Each cell gets its own style so centring the text does not change a style shared
            // with other cells.
            this.CellStyle = new CyTableViewStyle();
            CellStyle.Alignment = StringAlignment.Center;
            UpdateText();            
        }

        private void UpdateText()
        {
            // The text shows, for example, "3 of 10" for a value of 3 and a max of 10.
            this.Text = m_value + " of " + m_max;
        }

        /// <summary>
        /// The color of progress bar as it shows the progress.
        /// </summary>
        public Color ProgressBarColor 
        {
            get { return m_progressColor; }
            // Repainting is only possible once the cell belongs to a table; before that the new
            // color appears on the next paint.
            set { m_progressColor = value; if (OwningTable != null) OwningTable.Invalidate(this); } 
        }

        /// <summary>
        /// The max value is the pre determined max value that this progress bar will fill up to. As the current 
        /// value gets higher in comparison to the max value, the cell will appear more filled up with progress.
        /// </summary>
        public int Max
        {
            get { return m_max; }
            // Changing Max or CurrentValue updates only the text; the bar is recomputed at the
            // next paint.
            set { m_max = value; UpdateText(); }
        }

        /// <summary>
        /// The current value in comparison to the Max value set of this property determines how much progress is
        /// filled in this cell.
        /// </summary>
        public int CurrentValue 
        {
            get { return m_value; }
            set
            {
                m_value = value;
                UpdateText();
            }
        }

        /// <summary>
        /// The ProgressBarPadding is the space between the outside border of the cell (which includes the border
        /// between other cells) and the cell itself.
        /// </summary>
        public Padding ProgressBarPadding
        {
            get { return m_progressPadding; }
            set { m_progressPadding = value; if (OwningTable != null) OwningTable.Invalidate(this); }
        }
        
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            
            //calculate padding values to find the bounds for text and place text on top of progress bar according to how user changes the text padding. Default padding value is 0.
            Rectangle textBounds  = new Rectangle(contentBounds.X + style.Padding.Left, contentBounds.Y + style.Padding.Top, contentBounds.Width - (style.Padding.Left + style.Padding.Right), contentBounds.Height - (style.Padding.Top + style.Padding.Bottom));

            //calculate bounds to draw just the progress bar depending if user changes it padding values or not
            Rectangle progressBounds = new Rectangle(contentBounds.X + ProgressBarPadding.Left, contentBounds.Y + ProgressBarPadding.Top, contentBounds.Width - (ProgressBarPadding.Left + ProgressBarPadding.Right), contentBounds.Height - (ProgressBarPadding.Top + ProgressBarPadding.Bottom));
            
            //calculate bounds to draw just the progress bar based on padding for just the progress bar. This includes both text padding and progress bar padding. Progress bar padding will be added to text padding when calculating bounds for the progress bar.
            Rectangle xBounds = new Rectangle(textBounds.X + ProgressBarPadding.Left, textBounds.Y + ProgressBarPadding.Top, textBounds.Width - (ProgressBarPadding.Left + ProgressBarPadding.Right), textBounds.Height - (ProgressBarPadding.Top + ProgressBarPadding.Bottom));

            //calculate width of progress bar based on a scale of Max (maximum value allowed by user)
            double widthScale = xBounds.Width / (double)Max;

            // The fill is capped at the full bar width, so values above Max draw a full bar; for
            // example a 100 px bar, max 10 and value 3 fills 30 px.
            Rectangle progressRectangle = new Rectangle(xBounds.X, xBounds.Y, Max == 0 ? xBounds.Width : System.Math.Min((int)System.Math.Round(widthScale * CurrentValue), xBounds.Width), xBounds.Height);
            using (SolidBrush progressIndicator = new SolidBrush(ProgressBarColor))
            {
                g.FillRectangle(progressIndicator, progressRectangle);
            }
            
            // The text is drawn after the fill so it sits on top of the bar.
            base.DrawContents(g, clipBounds, progressBounds, style);
        }
    }
}
