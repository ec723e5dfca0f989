/*
 * Lets the user pick which of a table's columns are shown. The constructor builds a check list
 * with one item per column, in the table's column order. Each item's text is the header cell's
 * value, or the column name when there is none, and it starts checked if the column is visible.
 * Clicking the accept button writes each item's checked state back to the column at the same
 * position.
 */
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Dialogs;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Lets the user choose which columns of a table are shown: one check box per column,
    /// applied on OK.
    /// </summary>
    public class CyVisibleColumnsDialog : CyPropertyGridDialog
    {
        private readonly CyTableViewBase m_table;
        private readonly CheckedListBox m_columns;

        public CyVisibleColumnsDialog(CyTableViewBase table)
            : this(table, new CheckedListBox())
        {
        }

        /// <summary>
        /// The list box is taken as a parameter so that the same instance can be handed to the base
        /// constructor and also kept in m_columns.
        /// </summary>
        private CyVisibleColumnsDialog(CyTableViewBase table, CheckedListBox columns)
            : base(columns)
        {
            m_table = table;
            m_columns = columns;
            Text = "Visible Columns";
            ClientSize = new Size(260, 320);

            m_columns.CheckOnClick = true;
            foreach (CyTableViewColumn column in table.Columns)
            {
                string text = column.HeaderCell != null && column.HeaderCell.Value != null
                    ? column.HeaderCell.Value.ToString() : column.Name;
                m_columns.Items.Add(text ?? string.Empty, column.Visible);
            }
            ((Button)AcceptButton).Click += delegate { Apply(); };
        }

        private void Apply()
        {
            int i = 0;
            foreach (CyTableViewColumn column in m_table.Columns)
            {
                // The counter pairs list items with columns by position, so the table must still
                // have the same columns, in the same order, as when the dialog was built.
                column.Visible = m_columns.GetItemChecked(i++);
            }
        }
    }
}
