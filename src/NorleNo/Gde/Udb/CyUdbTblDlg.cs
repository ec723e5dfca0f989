/*
 * Static helpers shared by UDB dialogs that edit a table with Add, Delete, Up and Down buttons.
 * SetupTableAndButtons attaches the click and selection-changed handlers. Each button action ends
 * with UpdateButtonStates, so the buttons keep matching the selected row and its position. The
 * table's placeholder row, the empty line for adding, is never treated as a real row: it cannot be
 * selected for a move or become a move target. ValidateExprTableRow checks a row cell by cell
 * through CyUdbVldDlg and picks the check by column name.
 */
using System;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// Helpers of the UDB dialogs that hold a table with Add, Delete, Up and Down buttons, and of
    /// their tables of named expressions (columns "Name" and "Expr").
    /// </summary>
    internal static class CyUdbTblDlg
    {
        private const string COL_NAME = "Name";
        private const string COL_EXPR = "Expr";

        public static CyTableViewRow CreateExprRow(string name, string expression)
        {
            var nameCell = new CyTableViewTextCell(false, name);
            nameCell.CueText = "Name";
            var exprCell = new CyTableViewSyntaxEditorCell(false, expression);
            exprCell.CueText = "Expression";
            return new CyTableViewRow(nameCell, exprCell);
        }

        public static bool IsCellInColumn(CyTableViewCell cell, string columnName)
        {
            // A detached cell, with no row or no table, gives false instead of throwing. A column
            // name the table does not have also gives false.
            if (cell == null || cell.OwningRow == null || cell.OwningRow.OwningTable == null) return false;
            CyTableViewColumn column = cell.OwningRow.OwningTable.Columns[columnName];
            // The match is by position, so a cell counts as in the column only when its index
            // equals that column's index.
            return column != null && column.Index == cell.ColumnIndex;
        }

        /// <summary>Checks the name and the expression of a row of an expression table.</summary>
        public static void ValidateExprTableRow(CyTableViewRow row, ICyUdbValidatingDialog dialog, CyUdbModel model)
        {
            // Null rows and the placeholder row are skipped, so the empty add line raises no
            // errors.
            if (row == null || row.IsPlaceholder) return;
            foreach (CyTableViewCell cell in row.Cells)
            {
                // A null cell value is validated as an empty string. Cells in columns other than
                // Name and Expr are not checked.
                string text = cell.Value == null ? string.Empty : cell.Value.ToString();
                if (IsCellInColumn(cell, COL_NAME))
                {
                    CyUdbVldDlg.ValidateName(dialog, cell, text);
                }
                else if (IsCellInColumn(cell, COL_EXPR))
                {
                    CyUdbVldDlg.ValidateVlogExpr(dialog, cell, text, model);
                }
            }
        }

        /// <summary>
        /// Connects the buttons to the table: add, delete and move the selected row. The table
        /// fills the place the dialog puts it in.
        /// </summary>
        public static void SetupTableAndButtons(ICyUdbTableDialog dialog)
        {
            CyTableView<CyTableViewCellSelector> table = dialog.Table;
            table.Dock = System.Windows.Forms.DockStyle.Fill;
            dialog.ButtonRowAdd.Click += (s, e) =>
            {
                // Add does nothing when the table has no placeholder creator. Otherwise the new
                // row is appended and the cursor moves to its first cell.
                if (table.UserAddRowPlaceHolderCreator == null) return;
                CyTableViewRow row = table.UserAddRowPlaceHolderCreator();
                table.Rows.Add(row);
                table.CurrentCell = row.Cells[0];
                UpdateButtonStates(dialog);
            };
            dialog.ButtonRowDel.Click += (s, e) =>
            {
                table.DeleteSelectedRows(true);
                UpdateButtonStates(dialog);
            };
            dialog.ButtonRowUp.Click += (s, e) => MoveSelectedRow(dialog, -1);
            dialog.ButtonRowDown.Click += (s, e) => MoveSelectedRow(dialog, 1);
            // Every selection change refreshes the buttons, and the call after it sets their
            // starting state.
            table.Selection.SelectionChanged += (s, e) => UpdateButtonStates(dialog);
            UpdateButtonStates(dialog);
        }

        private static CyTableViewRow SelectedRow(CyTableView<CyTableViewCellSelector> table)
        {
            CyTableViewCell cell = table.Selection.SelectedItem;
            // A selected placeholder cell counts as no selection, which disables Delete, Up and
            // Down.
            return cell == null || cell.OwningRow.IsPlaceholder ? null : cell.OwningRow;
        }

        private static void MoveSelectedRow(ICyUdbTableDialog dialog, int step)
        {
            CyTableView<CyTableViewCellSelector> table = dialog.Table;
            CyTableViewRow row = SelectedRow(table);
            if (row == null) return;
            // For example, a row at index 2 moved with step -1 targets index 1. A row at index 0
            // would target -1, which the next check rejects.
            int index = table.Rows.IndexOf(row) + step;
            // A move onto the placeholder row is refused, so real rows never swap places with it.
            if (index < 0 || index >= table.Rows.Count || table.Rows[index].IsPlaceholder) return;
            // The column is kept so that, after reinsertion, the selection returns to the same
            // column of the moved row.
            int column = table.Selection.SelectedItem.ColumnIndex;
            // Bounds updates are suspended so that the table is not laid out between the remove
            // and the insert.
            table.SuspendBoundsUpdates();
            table.Rows.Remove(row);
            table.Rows.Insert(index, row);
            table.ResumeBoundsUpdates();
            table.Selection.SelectedItem = row.Cells[column];
            UpdateTable(dialog);
            UpdateButtonStates(dialog);
        }

        /// <summary>Lays the table out again after its rows changed.</summary>
        public static void UpdateTable(ICyUdbTableDialog dialog)
        {
            // Invalidate only asks for a repaint; the rows themselves are not touched.
            dialog.Table.Invalidate();
        }

        /// <summary>Delete, Up and Down apply to a selected row; Add is always available.</summary>
        public static void UpdateButtonStates(ICyUdbTableDialog dialog)
        {
            CyTableView<CyTableViewCellSelector> table = dialog.Table;
            CyTableViewRow row = SelectedRow(table);
            // An index of -1 stands for no selection, and both move buttons are then disabled.
            int index = row == null ? -1 : table.Rows.IndexOf(row);
            dialog.ButtonRowAdd.Enabled = true;
            dialog.ButtonRowDel.Enabled = row != null;
            dialog.ButtonRowUp.Enabled = row != null && index > 0;
            // With three real rows and the placeholder at index 3, the row at index 2 is followed
            // by the placeholder, so Down is disabled.
            dialog.ButtonRowDown.Enabled = row != null && index + 1 < table.Rows.Count && !table.Rows[index + 1].IsPlaceholder;
        }
    }
}
