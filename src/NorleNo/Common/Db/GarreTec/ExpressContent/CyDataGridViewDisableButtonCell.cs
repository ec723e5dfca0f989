/*
 * Draws a grid button cell either as a normal button or, when disabled, as a greyed button with
 * grey text, and drops content clicks while disabled. The Enabled flag is the only state. Clone
 * carries that flag over, so cells the grid copies from a column's template keep it.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace NorleNo.Common.Db.GarreTec.ExpressContent
{
    /// <summary>
    /// A button cell that can be disabled: it is then drawn greyed and its clicks are ignored.
    /// </summary>
    public class CyDataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        /// <summary>
        /// Defaults to true, so a new cell acts as an ordinary button until it is disabled.
        /// </summary>
        private bool m_enabled = true;

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public override object Clone()
        {
            // The base clone creates a fresh instance, where the field starts at true. The flag
            // must be copied here, or every clone would come back enabled.
            CyDataGridViewDisableButtonCell cell = (CyDataGridViewDisableButtonCell)base.Clone();
            cell.Enabled = m_enabled;
            return cell;
        }

        protected override void OnContentClick(DataGridViewCellEventArgs e)
        {
            // While disabled, the base click handling is skipped entirely.
            if (m_enabled)
            {
                base.OnContentClick(e);
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (m_enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            // When disabled, every part is painted here in order: background, border, then a
            // button inset by 2 pixels on each side. For example, a 100x24 cell at (10,5) gets a
            // 96x20 button at (12,7).
            using (SolidBrush back = new SolidBrush(cellStyle.BackColor))
            {
                graphics.FillRectangle(back, cellBounds);
            }
            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            Rectangle button = new Rectangle(cellBounds.X + 2, cellBounds.Y + 2, cellBounds.Width - 4, cellBounds.Height - 4);
            ButtonRenderer.DrawButton(graphics, button, PushButtonState.Disabled);
            TextRenderer.DrawText(graphics, formattedValue as string, DataGridView.Font, button, SystemColors.GrayText);
        }
    }
}
