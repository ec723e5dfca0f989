using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The parts a table hands its work to: keyboard navigation, selection, layout, editing,
    /// sorting, row deletion and context menus.
    /// </summary>
    public class CyTableViewController<T> where T : CyTableViewSelector, new()
    {
        public CyTableViewController(CyTableViewNavigator navigator, T selector, CyTableViewResizer resizer, CyTableViewEditor editor,
            CyTableViewColumnSorter sorter, CyTableViewUserRowDeleter rowDeleter, CyTableViewContextMenuDisplayer contextMenuDisplayer)
        {
            Navigator = navigator;
            Selector = selector;
            Resizer = resizer;
            Editor = editor;
            Sorter = sorter;
            RowDeleter = rowDeleter;
            ContextMenuDisplayer = contextMenuDisplayer;
        }

        public CyTableViewNavigator Navigator { get; private set; }
        public T Selector { get; private set; }
        public CyTableViewResizer Resizer { get; private set; }
        public CyTableViewEditor Editor { get; private set; }
        public CyTableViewColumnSorter Sorter { get; private set; }
        public CyTableViewUserRowDeleter RowDeleter { get; private set; }
        public CyTableViewContextMenuDisplayer ContextMenuDisplayer { get; private set; }
    }

    /// <summary>A table whose selection is kept by a T.</summary>
    public class CyTableView<T> : CyTableViewBase where T : CyTableViewSelector, new()
    {
        public CyTableView()
            : this(new CyTableViewContextMenuDisplayer())
        {
        }

        public CyTableView(CyTableViewContextMenuDisplayer contextMenuDisplayer)
            : base(contextMenuDisplayer)
        {
            Selector = new T();
        }

        public CyTableView(CyTableViewController<T> controller)
            : base(controller.Navigator, controller.Selector, controller.Resizer, controller.Editor, controller.Sorter,
                   controller.RowDeleter, controller.ContextMenuDisplayer)
        {
        }

        public T Selection
        {
            get { return (T)Selector; }
        }
    }

    /// <summary>
    /// Works out column widths and row heights from the columns' and the table's size modes.
    /// </summary>
    public class CyTableViewResizer
    {
        public CyTableViewBase TableView { get; internal set; }

        internal void UpdateRowHeightsAndColumnWidthsInternal(Graphics g)
        {
            UpdateRowHeightsAndColumnWidths(g);
        }

        protected virtual void UpdateRowHeightsAndColumnWidths(Graphics g)
        {
            UpdateColumnWidths(g);
            UpdateRowHeights(g);
        }

        private IEnumerable<CyTableViewRow> DisplayableRows()
        {
            return TableView.GetAllRows(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed);
        }

        protected virtual void UpdateColumnWidths(Graphics g)
        {
            int total = 0;
            int fillWeights = 0;
            Dictionary<CyTableViewColumn, int> widths = new Dictionary<CyTableViewColumn, int>();
            foreach (CyTableViewColumn column in TableView.Columns)
            {
                if (false == column.Visible) continue;
                int width = column.Width;
                switch (column.SizeMode)
                {
                    case CyTableViewSizeMode.AutoSizeAllCells:
                    case CyTableViewSizeMode.AutoSizeAllCellsOrFill:
                    // The debugger's hover pop-up sizes its columns so, and to the values it shows.
                    case CyTableViewSizeMode.AutoSizeBasedOnHeaders:
                        width = Math.Max(HeaderWidth(g, column), CellsWidth(g, column));
                        break;
                    case CyTableViewSizeMode.AutoSizeAllCellsExceptHeader:
                    case CyTableViewSizeMode.AutoSizeAllCellsExceptHeaderOrFill:
                        width = CellsWidth(g, column);
                        break;
                    case CyTableViewSizeMode.Fill:
                        width = column.MinWidth;
                        break;
                    case CyTableViewSizeMode.FixedSize:
                        width = HeaderWidth(g, column);
                        break;
                }
                width = Math.Max(width, column.MinWidth);
                widths[column] = width;
                total += width;
                if (IsFill(column.SizeMode)) fillWeights += Math.Max(1, column.FillWeight);
            }

            int room = TableView.ClientSize.Width - (TableView.RowHeadersVisible ? TableView.RowHeadersWidth : 0) - SystemInformation.VerticalScrollBarWidth;
            int extra = room - total;
            foreach (CyTableViewColumn column in TableView.Columns)
            {
                if (false == column.Visible) continue;
                int width = widths[column];
                if (extra > 0 && fillWeights > 0 && IsFill(column.SizeMode))
                {
                    width += extra * Math.Max(1, column.FillWeight) / fillWeights;
                }
                column.BoundsWidth = width;
            }
        }

        private static bool IsFill(CyTableViewSizeMode mode)
        {
            return mode == CyTableViewSizeMode.Fill || mode == CyTableViewSizeMode.AutoSizeAllCellsOrFill ||
                   mode == CyTableViewSizeMode.AutoSizeAllCellsExceptHeaderOrFill;
        }

        private int HeaderWidth(Graphics g, CyTableViewColumn column)
        {
            if (column.HeaderCell == null || false == TableView.ColumnHeadersVisible) return 0;
            CyTableViewStyle style = column.HeaderCell.InheritedStyle;
            return column.HeaderCell.GetPrefferedContentSize(g, -1, -1, style).Width + style.Padding.Horizontal + 2;
        }

        private int CellsWidth(Graphics g, CyTableViewColumn column)
        {
            int width = 0;
            int index = column.Index;
            foreach (CyTableViewRow row in DisplayableRows())
            {
                if (index < row.Cells.Count && false == row.Cells[index].SpansAllColumns)
                {
                    width = Math.Max(width, TableView.GetPrefferedSize(row.Cells[index], g, -1, -1).Width);
                }
            }
            return width;
        }

        protected virtual void UpdateRowHeights(Graphics g)
        {
            switch (TableView.RowSizeMode)
            {
                case CyTableViewSizeMode.AutoSizeAllCells:
                case CyTableViewSizeMode.AutoSizeAllCellsExceptHeader:
                case CyTableViewSizeMode.AutoSizeAllCellsOrFill:
                case CyTableViewSizeMode.AutoSizeAllCellsExceptHeaderOrFill:
                case CyTableViewSizeMode.Fill:
                    break;
                default:
                    return;
            }
            foreach (CyTableViewRow row in DisplayableRows())
            {
                int height = row.MinHeight;
                foreach (CyTableViewCell cell in row.Cells)
                {
                    if (cell.ColumnIndex < 0 || cell.ColumnIndex >= TableView.Columns.Count) continue;
                    CyTableViewColumn column = TableView.Columns[cell.ColumnIndex];
                    int width = cell.SpansAllColumns ? -1 : column.BoundsWidth;
                    height = Math.Max(height, TableView.GetPrefferedSize(cell, g, width, -1).Height);
                    if (cell.SpansAllColumns) break;
                }
                row.Height = Math.Max(height, CyTableViewRow.DefaultHeight);
            }
        }
    }

    /// <summary>
    /// Edits the current cell: puts the cell's editing control on the table's editing panel, then
    /// validates and stores the value when the edit ends.
    /// </summary>
    public class CyTableViewEditor
    {
        private CyTableViewCell m_cell;
        private bool m_editingPlaceholder;

        public CyTableViewBase TableView { get; internal set; }

        public ICyTabelViewEditingControl EditingControl { get; private set; }

        /// <summary>True when the editing control holds a value not yet stored in the cell.</summary>
        public bool IsDirty { get; set; }

        /// <summary>True when the last edit was begun on the placeholder row and then canceled.</summary>
        public bool PlaceholderEditCanceled { get; private set; }

        public virtual bool BeginEdit(bool selectAll)
        {
            CyTableViewBase table = TableView;
            CyTableViewCell cell = table.CurrentCell;
            ICyTableViewEditingCell editing = cell as ICyTableViewEditingCell;
            if (editing == null || cell.Readonly || table.Locked || cell.IsInEditMode)
            {
                return false;
            }
            CyTableViewCancelableCellEventArgs e = new CyTableViewCancelableCellEventArgs(cell);
            table.RaiseCellBeginEdit(e);
            if (e.Cancel)
            {
                return false;
            }
            cell.EnsureCellVisible(CyScrollPosition.None);

            EditingControl = editing.CreateEditingControl();
            m_cell = cell;
            m_editingPlaceholder = cell.IsPlaceholder;
            PlaceholderEditCanceled = false;
            IsDirty = false;
            if (EditingControl == null)
            {
                // A cell that edits itself (a check box) has no editing control.
                cell.IsInEditMode = true;
                table.Invalidate(cell);
                return true;
            }
            Control control = EditingControl.EditingControl;
            table.EditingPanel.Controls.Clear();
            table.EditingPanel.Controls.Add(control);
            cell.IsInEditMode = true;
            EditingControl.ApplyCellStyleToEditingControl(cell.InheritedStyle);
            editing.PositionEditingControl();
            // Shown first, so a combo box that drops its list down on showing drops it at the cell.
            table.EditingPanel.Visible = true;
            table.EditingPanel.BringToFront();
            editing.EditingControlShowing();
            table.OnEditingControlShowing(new CyTableViewEditingControlShowingEventArgs(control));
            EditingControl.PrepareEditingControlForEdit(selectAll);
            control.Focus();
            return true;
        }

        public virtual bool CommitEdit()
        {
            CyTableViewCell cell = m_cell;
            // An edit that changed nothing stores nothing: a text cell entered and left would
            // otherwise get its text in place of its value.
            if (cell == null || false == IsDirty)
            {
                return true;
            }
            object value = ((ICyTableViewEditingCell)cell).CellEditValue;
            CyTableViewCellValidatingEventArgs validating = new CyTableViewCellValidatingEventArgs(
                new CyTableViewBase.CyHitTestInfo(CyTableViewBase.CyHitTestType.Cell, CyTableViewBase.CyHitTestSource.Other,
                    TableView.Columns[cell.ColumnIndex], cell.OwningRow, cell), value);
            TableView.RaiseCellValidating(validating);
            if (validating.Cancel)
            {
                return false;
            }
            // A blank row's cell holds no value where its text box gives an empty string: the
            // same, so nothing is stored (Escape there would make the blank row a real row).
            if (false == Equals(cell.Value ?? string.Empty, value ?? string.Empty))
            {
                cell.Value = value;
            }
            IsDirty = false;
            TableView.OnCellValidated(new CyTableViewEventArgs(validating.Info));
            return true;
        }

        public virtual bool EndEdit()
        {
            if (m_cell == null)
            {
                return true;
            }
            if (false == CommitEdit())
            {
                if (TableView.CancelEditOnFailedValidation)
                {
                    CancelEdit();
                    return true;
                }
                return false;
            }
            // A handler of the stored value may have ended the edit already (the Pins table of
            // the design-wide resources cancels it while it assigns the pin).
            if (m_cell != null)
            {
                Close();
            }
            return true;
        }

        public virtual void CancelEdit()
        {
            if (m_cell != null)
            {
                IsDirty = false;
                PlaceholderEditCanceled = m_editingPlaceholder;
                Close();
            }
        }

        private void Close()
        {
            CyTableViewCell cell = m_cell;
            m_cell = null;
            cell.IsInEditMode = false;
            CyTableViewBase table = TableView;
            bool hadFocus = table.EditingPanel.ContainsFocus;
            table.EditingPanel.Visible = false;
            if (EditingControl != null)
            {
                Control control = EditingControl.EditingControl;
                EditingControl = null;
                table.EditingPanel.Controls.Clear();
                // The edit often ends inside the control's own handler (a combo box closes its
                // list after EndEdit), so it is disposed once that handler has returned.
                if (table.IsHandleCreated) table.BeginInvoke(new MethodInvoker(control.Dispose));
                else control.Dispose();
            }
            if (hadFocus)
            {
                table.Focus();
            }
            table.Invalidate(cell);
            table.RaiseCellEndEdit(new CyTableViewCellEventArgs(cell));
        }
    }

    /// <summary>Sorts the rows of a table, each level of the tree on its own.</summary>
    public class CyTableViewColumnSorter
    {
        public CyTableViewBase TableView { get; internal set; }

        public virtual void Sort(CyTableViewColumn column, CyTableViewSortDirection direction)
        {
            if (direction == CyTableViewSortDirection.None)
            {
                return;
            }
            Comparison<CyTableViewCell> comparer = column.Comparer ?? TableView.DefaultComparer;
            int index = column.Index;
            int sign = direction == CyTableViewSortDirection.Descending ? -1 : 1;
            Comparison<CyTableViewRow> compareRows = (a, b) =>
            {
                // The placeholder row for adding rows stays last.
                if (a.IsPlaceholder != b.IsPlaceholder) return a.IsPlaceholder ? 1 : -1;
                // Frozen rows (a filter row, say) stay at the top in their order, out of the sort.
                if (a.Frozen || b.Frozen) return a.Frozen == b.Frozen ? 0 : (a.Frozen ? -1 : 1);
                CyTableViewCell ca = index < a.Cells.Count ? a.Cells[index] : null;
                CyTableViewCell cb = index < b.Cells.Count ? b.Cells[index] : null;
                return sign * comparer(ca, cb);
            };
            TableView.SuspendBoundsUpdates();
            try
            {
                SortLevel(TableView.Rows, compareRows);
            }
            finally
            {
                TableView.ResumeBoundsUpdates();
            }
        }

        private static void SortLevel(CyTableViewRowCollection rows, Comparison<CyTableViewRow> compare)
        {
            rows.Sort(compare);
            foreach (CyTableViewRow row in rows)
            {
                SortLevel(row.Rows, compare);
            }
        }
    }

    /// <summary>
    /// Deletes the rows the user selected, and keeps the placeholder row the user adds rows
    /// through at the end of the table.
    /// </summary>
    public class CyTableViewUserRowDeleter
    {
        public CyTableViewBase TableView { get; internal set; }

        public CyTableViewBase.CyPlaceholderRowCreatorDelegate PlaceholderCreator { get; set; }

        private List<CyTableViewRow> SelectedRows()
        {
            List<CyTableViewRow> rows = new List<CyTableViewRow>();
            if (TableView.Selector != null)
            {
                foreach (CyTableViewRow row in TableView.Selector.GetSelectedRows())
                {
                    if (false == row.IsPlaceholder) rows.Add(row);
                }
            }
            return rows;
        }

        public virtual bool CanDeleteSelectedRows
        {
            get { return false == TableView.Locked && TableView.Selector != null && TableView.Selector.SelectedNonPlaceholderRowCount > 0; }
        }

        public virtual bool DeleteSelectedRows(bool fireEvents)
        {
            List<CyTableViewRow> rows = SelectedRows();
            if (rows.Count == 0)
            {
                return false;
            }
            if (fireEvents)
            {
                CyTableViewCancelableRowsEventArgs e = new CyTableViewCancelableRowsEventArgs(rows, rows.Count);
                TableView.OnUserDeletingRows(e);
                if (e.Cancel)
                {
                    return false;
                }
            }
            if (TableView.IsCurrentCellInEditMode)
            {
                TableView.CancelEdit();
            }
            TableView.SuspendBoundsUpdates();
            try
            {
                foreach (CyTableViewRow row in rows)
                {
                    CyTableViewRowCollection owner = row.OwningCollection;
                    if (owner != null && owner.Remove(row) && fireEvents)
                    {
                        TableView.RaiseUserDeletedRow(new CyTableViewRowEventArgs(row));
                    }
                }
            }
            finally
            {
                TableView.ResumeBoundsUpdates();
            }
            if (fireEvents)
            {
                TableView.OnUserDeletedRows(new CyTableViewRowsEventArgs(rows));
            }
            return true;
        }

        /// <summary>Adds a placeholder row at the end when the table has a creator and no placeholder.</summary>
        public virtual void EnsurePlaceholder()
        {
            if (PlaceholderCreator == null)
            {
                return;
            }
            CyTableViewRowCollection rows = TableView.Rows;
            if (rows.Count > 0 && rows[rows.Count - 1].IsPlaceholder)
            {
                return;
            }
            CyTableViewRow placeholder = PlaceholderCreator();
            if (placeholder != null)
            {
                placeholder.IsPlaceholder = true;
                rows.Add(placeholder);
            }
        }

        /// <summary>
        /// Called when the placeholder row got a value: it becomes a real row and a new
        /// placeholder follows it.
        /// </summary>
        internal virtual void OnCellValueChanged(CyTableViewCell cell)
        {
            CyTableViewRow row = cell.OwningRow;
            if (row != null && row.IsPlaceholder && row.ParentRow == null && PlaceholderCreator != null)
            {
                row.IsPlaceholder = false;
                EnsurePlaceholder();
                TableView.OnUserAddedRow(new CyTableViewRowEventArgs(row));
            }
        }
    }

    /// <summary>A row deleter for tables whose selection is kept by a T.</summary>
    public class CyTableViewUserRowDeleter<T> : CyTableViewUserRowDeleter where T : CyTableViewSelector, new()
    {
    }

    /// <summary>Shows the context menu of the element right-clicked.</summary>
    public class CyTableViewContextMenuDisplayer
    {
        public CyTableViewBase TableView { get; internal set; }

        internal void Display(CyTableViewMouseEventArgs e)
        {
            ContextMenuStrip menu = GetContextMenu(e);
            if (menu != null)
            {
                CyTableViewContextMenuStripEventArgs args = new CyTableViewContextMenuStripEventArgs(menu, TableView.PointToScreen(e.Location));
                TableView.OnDisplayContextMenuStrip(args);
                menu.Show(TableView, e.Location);
            }
        }

        /// <summary>The menu of the cell clicked, else that of its row (the table shows its own menu itself).</summary>
        protected virtual ContextMenuStrip GetContextMenu(CyTableViewMouseEventArgs e)
        {
            if (e.Info.Cell != null)
            {
                ContextMenuStrip menu = e.Info.Cell.GetInheritedContextMenuStrip();
                if (menu != null) return menu;
            }
            return e.Info.Row != null ? e.Info.Row.ContextMenuStrip : null;
        }
    }
}
