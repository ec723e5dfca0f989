/*
 * Puts a browse button on DataGridView text cells. The base cell paints a "..." button over the
 * right edge of the normal text cell. On a left click inside that button, it asks the subclass for
 * a path and commits it as the cell value through the grid's edit cycle. Subclasses supply only
 * the browsing: one opens a folder dialog, the other an open-file dialog with an optional filter.
 * Painting and clicking use the same bounds helper, so the drawn button and the clickable area
 * match.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A DataGridView text cell holding a path, with a "..." button at its right that lets the
    /// user browse for the path.
    /// </summary>
    public abstract class CyPathCell : DataGridViewTextBoxCell
    {
        private const int ButtonWidth = 20;

        /// <summary>Asks the user for a path, starting at current; null when cancelled.</summary>
        protected abstract string Browse(IWin32Window owner, string current);

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, paintParts);
            Rectangle button = ButtonBounds(cellBounds);
            // Drawn after the base painting, so the button lies over any text beneath it.
            ButtonRenderer.DrawButton(graphics, button, "...", cellStyle.Font, false,
                System.Windows.Forms.VisualStyles.PushButtonState.Normal);
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Only left clicks on a cell that belongs to a grid can open the browser.
            if (DataGridView == null || e.Button != MouseButtons.Left)
            {
                return;
            }
            Rectangle cell = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            // e.Location is relative to the cell, so the button bounds are taken from a rectangle
            // at the origin with the cell's displayed size.
            Rectangle button = ButtonBounds(new Rectangle(0, 0, cell.Width, cell.Height));
            if (button.Contains(e.Location))
            {
                // A non-string value starts the browser with no current path.
                string path = Browse(DataGridView.FindForm(), Value as string);
                // A cancelled browse leaves the value untouched.
                if (path != null)
                {
                    // Making the cell current, then begin edit, set, mark dirty and end edit,
                    // commits the path as if it had been typed into the cell.
                    DataGridView.CurrentCell = this;
                    DataGridView.BeginEdit(false);
                    Value = path;
                    DataGridView.NotifyCurrentCellDirty(true);
                    DataGridView.EndEdit();
                }
            }
        }

        private static Rectangle ButtonBounds(Rectangle cellBounds)
        {
            // The button is 20 wide, 1 pixel in from the right and top, and 3 pixels shorter than
            // the cell: a cell at (10,5) of size 150x22 gives (139,6) of size 20x19.
            return new Rectangle(cellBounds.Right - ButtonWidth - 1, cellBounds.Top + 1, ButtonWidth, cellBounds.Height - 3);
        }
    }

    /// <summary>A path cell that browses for a folder.</summary>
    public class CyDirPathCell : CyPathCell
    {
        protected override string Browse(IWin32Window owner, string current)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // Only an existing folder is preselected.
                if (!string.IsNullOrEmpty(current) && System.IO.Directory.Exists(current))
                {
                    dialog.SelectedPath = current;
                }
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }

    /// <summary>A path cell that browses for a file with the given open-file filter.</summary>
    public class CyFilePathCell : CyPathCell
    {
        /// <summary>
        /// An open-file dialog filter string; null or empty leaves the dialog's default.
        /// </summary>
        private string m_filter;

        public CyFilePathCell()
            : this(null)
        {
        }

        public CyFilePathCell(string filter)
        {
            m_filter = filter;
        }

        public override object Clone()
        {
            // The base copy carries only the base cell's state, so the filter is copied here;
            // cells cloned for new rows keep the column's filter.
            CyFilePathCell copy = (CyFilePathCell)base.Clone();
            copy.m_filter = m_filter;
            return copy;
        }

        protected override string Browse(IWin32Window owner, string current)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                if (!string.IsNullOrEmpty(m_filter))
                {
                    dialog.Filter = m_filter;
                }
                if (!string.IsNullOrEmpty(current))
                {
                    // The current path is preset as the file name even if that file does not
                    // exist.
                    dialog.FileName = current;
                }
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : null;
            }
        }
    }
}
