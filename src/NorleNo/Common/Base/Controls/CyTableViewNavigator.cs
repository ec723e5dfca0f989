/*
 * Tracks the one current cell of a table view and moves it in response to keys, mouse clicks and
 * row removal. Every change goes through SetCurrentCell, which raises the table's cancelable
 * changing event, adopts only cells owned by this table (or null), repaints the old and new cells
 * and then raises the changed event. The arrow, Tab, Page, Home and End handlers pick a target
 * row, keep the current column index where they can and mostly ask the table to scroll the new
 * cell into view. Row removal takes two calls in order: OnRowPreRemoved picks a replacement while
 * the row is still linked, and OnRowRemoved applies it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The debugger shows the current cell through the ToString override at the end of the class.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class CyTableViewNavigator
    {
        /// <summary>
        /// Every handler reads TableView without a null check, so it must be set before any key,
        /// mouse or row event reaches this navigator.
        /// </summary>
        private CyTableViewBase m_tableView;

        private CyTableViewCell m_currentCell;
        /// <summary>
        /// Written by OnRowPreRemoved and read by OnRowRemoved; the flag is cleared at the start of
        /// every pre-remove call, so a choice from an earlier removal is never applied to a later
        /// one.
        /// </summary>
        private CyTableViewCell m_nextCurrentCellAfterDelete;
        private bool m_currentCellNeedsUpdatingAfterDelete = false;

        public CyTableViewBase TableView
        {
            get { return m_tableView; }
            set { m_tableView = value; }
        }
        /// <summary>
        /// Gives a table that requires a current cell one on focus: the loop takes just the first
        /// cell that GetAllCells yields for the Displayed state and stops. With no such cell, or if
        /// the changing event is canceled, CurrentCell stays null.
        /// </summary>
        public virtual void OnEnter(EventArgs e)
        {
            if (TableView.CurrentCellRequired && CurrentCell == null)
            {
                foreach (CyTableViewCell cell in TableView.GetAllCells(CyTableViewStates.Displayed,
                                                                        CyTableViewStates.None))
                {
                    SetCurrentCell(cell, CyTableViewBase.CyHitTestSource.Other);
                    break;
                }
            }
        }

        #region CurrentCell property and its events stuff

        /// <summary>
        /// The cell that the user is using to navigate around with.
        /// </summary>
        public virtual CyTableViewCell CurrentCell
        {
            get { return m_currentCell; }
        }

        /// <summary>
        /// Assigning the same cell again raises no events and repaints nothing. A cell from another
        /// table is not adopted, and then no changed event follows, although the changing event has
        /// already been raised.
        /// </summary>
        public void SetCurrentCell(CyTableViewCell value, CyTableViewBase.CyHitTestSource source)
        {
            if (!object.ReferenceEquals(m_currentCell, value))
            {
                CyTableViewCancelableEventArgs args;
                if (value == null)
                {
                    args = new CyTableViewCancelableEventArgs(new CyTableViewBase.CyHitTestInfo(CyTableViewBase.CyHitTestType.None, source, null, null, null));
                }
                else
                {
                    // The hit info carries the cell's column, row and the cell itself, so handlers
                    // of both events see what is about to become current.
                    args = new CyTableViewCancelableEventArgs(new CyTableViewBase.CyHitTestInfo(CyTableViewBase.CyHitTestType.Cell, source, value.OwningTable.Columns[value.ColumnIndex], value.OwningRow, value));
                }
                // Raised before any state changes, so a handler that sets Cancel leaves the old
                // current cell and its painting untouched.
                TableView.RaiseCurrentCellChangingEvent(args);
                if (!args.Cancel)
                {
                    if (value == null || object.ReferenceEquals(value.OwningTable, TableView))
                    {
                        CyTableViewCell oldCurrentCell = m_currentCell;
                        m_currentCell = value;
                        if (oldCurrentCell != null)
                        {
                            // Both cells are invalidated so the old cell loses its current-cell
                            // look and the new one gains it; a null side is skipped.
                            TableView.Invalidate(oldCurrentCell);
                        }
                        if (m_currentCell != null)
                        {
                            TableView.Invalidate(m_currentCell);
                        }
                        // The changed event reuses the same info object built for the changing
                        // event.
                        TableView.RaiseCurrentCellChangedEvent(args.Info);
                    }
                }
            }
        }
        #endregion CurrentCell property and its events stuff

        /// <summary>
        /// Returns false when there is no current cell; otherwise the result of _navigateUp, which
        /// is false at the top row.
        /// </summary>
        public virtual bool ProcessUpKey(Keys keyData)
        {
            CyTableViewCell currCell = CurrentCell;
            if (currCell == null)
                return false;

            return _navigateUp(currCell);
        }

        /// <summary>
        /// Walks forward like _navigateDown, skipping rows that are not visible or have a collapsed
        /// ancestor, but scrolls with ScrollToBottom only when the target cell is not displayed. It
        /// returns true once a row is found, even if the changing event canceled the move.
        /// </summary>
        public virtual bool ProcessDownKey(Keys keyData)
        {
            CyTableViewCell currCell = CurrentCell;
            if (currCell != null)
            {
                CyTableViewRow startRow = (CyTableViewRow)currCell.OwningRow.GetNextItem();
                while (startRow != null && (!startRow.Visible || startRow.AncestorCollapsed))
                {
                    startRow = (CyTableViewRow)startRow.GetNextItem();
                }
                if (startRow != null)
                {
                    CyTableViewCell cell = startRow.Cells[currCell.ColumnIndex];
                    SetCurrentCell(cell, CyTableViewBase.CyHitTestSource.Other);
                    if (!cell.Displayed)
                    {
                        TableView.ScrollToBottom(cell);
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// On a collapsed row with children the first press only expands the row; a later press
        /// moves right, wrapping to the next row as _navigateRight does.
        /// </summary>
        public virtual bool ProcessRightKey(Keys keyData)
        {
            CyTableViewCell startingCell = CurrentCell;
            if (CurrentCell != null)
            {
                if (!CurrentCell.OwningRow.IsLeaf && CurrentCell.OwningRow.Expanded == false)
                {
                    CurrentCell.OwningRow.Expanded = true;
                    return true;
                }
                return _navigateRight(startingCell);
            }
            return false;
        }
        /// <summary>
        /// Mirrors ProcessRightKey: an expanded row with children is collapsed first, and only
        /// otherwise does the cell move left.
        /// </summary>
        public virtual bool ProcessLeftKey(Keys keyData)
        {
            CyTableViewCell currCell = CurrentCell;
            if (currCell != null)
            {
                if (!currCell.OwningRow.IsLeaf && currCell.OwningRow.Expanded == true)
                {
                    currCell.OwningRow.Expanded = false;
                    return true;
                }
                return _navigateLeft(currCell);
            }
            return false;
        }
        /// <summary>
        /// Acts only when the table has TabStop set and a current cell exists. TabCellControl
        /// chooses between moving across columns, wrapping to the next row, or moving straight
        /// down; any other value returns false.
        /// </summary>
        internal bool ProcessTabKey(Keys keyData)
        {
            ZalroVio.SuppressUnused(keyData);

            CyTableViewCell currCell = CurrentCell;

            if (TableView.TabStop && currCell != null)
            {
                switch ( m_tableView.TabCellControl)
                {
                    case CyTableViewBase.TabCellContr.COLUMN_SELECT:
                        return _navigateRight(currCell);
                    case CyTableViewBase.TabCellContr.ROW_SELECT:
                        return _navigateDown(currCell);
                    default:
                        break;
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike Tab, this ignores TabStop and TabCellControl and always moves left, with the same
        /// wrapping and parent-row rules as _navigateLeft.
        /// </summary>
        internal bool ProcessShiftTabKey(Keys keyData)
        {
            ZalroVio.SuppressUnused(keyData);
            CyTableViewCell currCell = CurrentCell;
            return currCell != null && _navigateLeft(currCell);
        }
        /// <summary>
        /// Always reports the key as handled, even when nothing expands.
        /// </summary>
        public virtual bool ProcessControlRightKey(Keys keyData)
        {
            // expand whole thing
            TableView.ExpandAll();
            return true;
        }
        public virtual bool ProcessControlLeftKey(Keys keyData)
        {
            // collapse whole thing
            TableView.CollapseAll();
            return true;
        }

        /// <summary>
        /// Starts from the frozen height and walks rows upward from the current row, adding the
        /// height of each non-frozen row; the last non-frozen row that still fits becomes current.
        /// Example: frozen height 20, client height 100, rows 30 high: 50 and 80 fit, 110 breaks,
        /// so the second row walked is chosen.
        /// </summary>
        public virtual bool ProcessPageUpKey(Keys keyData)
        {
            int frozenHeight = TableView.GetFrozenHeight();
            CyTableViewRow newCurrentRow = null;
            IEnumerable<CyTableViewRow> rowsIterator = 
                (CurrentCell == null)
                ? TableView.GetAllRowsInReverse(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed)
                : TableView.GetAllRowsInReverse(CurrentCell.OwningRow, CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed);

            foreach (CyTableViewRow row in rowsIterator)
            {
                if (!row.Frozen)
                {
                    frozenHeight += row.Height;
                }

                // The check runs before the row is recorded, so the row that overflows the client
                // height is never chosen; frozen rows add no height and are never chosen.
                if (frozenHeight > TableView.ScrollControlClientSize.Height)
                {
                    break;
                }

                if (!row.Frozen)
                {
                    newCurrentRow = row;
                }
            }

            if (newCurrentRow != null)
            {
                // Keeps the current column, or uses column 0 when there is no current cell and the
                // walk started from the last row.
                int column = CurrentCell != null ? CurrentCell.ColumnIndex : 0;
                SetCurrentCell(newCurrentRow.Cells[column], CyTableViewBase.CyHitTestSource.Other);
                TableView.EnsureCurrentCellVisible(CyScrollPosition.Top);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same height walk as ProcessPageUpKey but going down from the current row (or from the
        /// first row when there is none), and the new cell is scrolled to the bottom of the view.
        /// </summary>
        public virtual bool ProcessPageDownKey(Keys keyData)
        {
            int frozenHeight = TableView.GetFrozenHeight();

            CyTableViewRow newCurrentRow = null;
            IEnumerable<CyTableViewRow> rowsIterator = (CurrentCell == null) ? 
                TableView.GetAllRows(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed) :
                TableView.GetAllRows(CurrentCell.OwningRow, CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed);

            foreach (CyTableViewRow row in rowsIterator)
            {
                if (!row.Frozen)
                {
                    frozenHeight += row.Height;
                }

                if (frozenHeight > TableView.ScrollControlClientSize.Height)
                {
                    break;
                }

                if (!row.Frozen)
                {
                    newCurrentRow = row;
                }
            }

            if (newCurrentRow != null)
            {
                int column = CurrentCell != null ? CurrentCell.ColumnIndex : 0;
                SetCurrentCell(newCurrentRow.Cells[column], CyTableViewBase.CyHitTestSource.Other);
                TableView.EnsureCurrentCellVisible(CyScrollPosition.Bottom);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the last row the reverse walk yields that is not frozen; returns false when every
        /// such row is frozen or there are none.
        /// </summary>
        public virtual bool ProcessEndKey(Keys keyData)
        {
            CyTableViewRow newCurrentRow = null;
            foreach (CyTableViewRow row in TableView.GetAllRowsInReverse(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed))
            {
                if (!row.Frozen)
                {
                    newCurrentRow = row;
                    break;
                }
            }

            if (newCurrentRow != null)
            {
                int column = CurrentCell != null ? CurrentCell.ColumnIndex : 0;
                SetCurrentCell(newCurrentRow.Cells[column], CyTableViewBase.CyHitTestSource.Other);
                TableView.EnsureCurrentCellVisible(CyScrollPosition.Bottom);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the first non-frozen row the forward walk yields and scrolls it to the top.
        /// </summary>
        public virtual bool ProcessHomeKey(Keys keyData)
        {
            CyTableViewRow newCurrentRow = null;
            foreach (CyTableViewRow row in TableView.GetAllRows(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed))
            {
                if (!row.Frozen)
                {
                    newCurrentRow = row;
                    break;
                }
            }
            if (newCurrentRow != null)
            {
                int column = CurrentCell != null ? CurrentCell.ColumnIndex : 0;
                SetCurrentCell(newCurrentRow.Cells[column], CyTableViewBase.CyHitTestSource.Other);
                TableView.EnsureCurrentCellVisible(CyScrollPosition.Top);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Steps back through previous items until one is visible and has no collapsed ancestor,
        /// then takes the cell in the same column index. Returns false when no such row exists
        /// above.
        /// </summary>
        private bool _navigateUp(CyTableViewCell startingCell)
        {
            bool success = false;

            if (startingCell != null)
            {
                CyTableViewRow startRow = (CyTableViewRow)startingCell.OwningRow.GetPrevItem();
                while (startRow != null && (!startRow.Visible || startRow.AncestorCollapsed))
                {
                    startRow = (CyTableViewRow)startRow.GetPrevItem();
                }
                if (startRow != null)
                {
                    CyTableViewCell cell = startRow.Cells[startingCell.ColumnIndex];
                    SetCurrentCell(cell, CyTableViewBase.CyHitTestSource.Other);
                    TableView.EnsureCurrentCellVisible(CyScrollPosition.Top);
                    success = true;
                }
            }

            return success;
        }
        /// <summary>
        /// Forward twin of _navigateUp; the new cell is scrolled toward the bottom of the view.
        /// </summary>
        private bool _navigateDown(CyTableViewCell startingCell)
        {
            bool success = false;

            if (startingCell != null)
            {
                CyTableViewRow startRow = (CyTableViewRow)startingCell.OwningRow.GetNextItem();
                while (startRow != null && (!startRow.Visible || startRow.AncestorCollapsed))
                {
                    startRow = (CyTableViewRow)startRow.GetNextItem();
                }
                if (startRow != null)
                {
                    CyTableViewCell cell = startRow.Cells[startingCell.ColumnIndex];
                    SetCurrentCell(cell, CyTableViewBase.CyHitTestSource.Other);
                    TableView.EnsureCurrentCellVisible(CyScrollPosition.Bottom);
                    success = true;
                }
            }

            return success;
        }
        private bool _navigateRight(CyTableViewCell startingCell)
        {
            bool success = false;

            if (startingCell != null)
            {
                // Wraps modulo the column count. Example: with 3 columns, column 2 gives (2 + 1) %
                // 3 = 0; with a single column the result is always 0, so Right always moves down.
                int nextColumn = (startingCell.ColumnIndex + 1) % (startingCell.OwningTable.Columns.Count);
                CyTableViewCell cell = startingCell.OwningRow.Cells[nextColumn];

                // On a wrap, or when the cell spans all columns, the column-0 cell of this row is
                // handed to _navigateDown, so the move lands on column 0 of the next shown row;
                // the scroll to the left follows that row move.
                if (nextColumn == 0 || startingCell.SpansAllColumns)
                {
                    success = _navigateDown(cell);
                    TableView.EnsureCurrentCellVisible(CyScrollPosition.Left);
                    return success;
                }

                // When the target is already current nothing changes and false is returned.
                if (!object.ReferenceEquals(CurrentCell, cell))
                {
                    SetCurrentCell(cell, CyTableViewBase.CyHitTestSource.Other);
                    TableView.EnsureCurrentCellVisible(CyScrollPosition.Right);
                    success = true;
                }
            }

            return success;
        }
        private bool _navigateLeft(CyTableViewCell startingCell)
        {
            bool success = false;

            if (startingCell != null)
            {
                // Before column 0 it wraps to the last column. Example: with 4 columns, column 0
                // gives -1 and then 3.
                int prevColumn = startingCell.ColumnIndex - 1;
                if (prevColumn < 0)
                {
                    prevColumn = startingCell.OwningTable.Columns.Count - 1;
                }
                CyTableViewCell cell = startingCell.OwningRow.Cells[prevColumn];

                // The last column can only be reached here by wrapping, since the start index is
                // at most the column count minus one. A child row then jumps to its parent's first
                // cell; a top-level row moves up keeping the last column.
                if (prevColumn == (startingCell.OwningTable.Columns.Count - 1))
                {
                    if (startingCell.OwningRow.ParentRow != null)
                    {
                        SetCurrentCell(startingCell.OwningRow.ParentRow.Cells[0], CyTableViewBase.CyHitTestSource.Other);
                        TableView.EnsureCurrentCellVisible(CyScrollPosition.Left);
                        success = true;
                    }
                    else
                    {
                        success = _navigateUp(cell);
                        TableView.EnsureCurrentCellVisible(CyScrollPosition.Left);
                    }
                }
                else if (!object.ReferenceEquals(CurrentCell, cell))
                {
                    SetCurrentCell(cell, CyTableViewBase.CyHitTestSource.Other);
                    TableView.EnsureCurrentCellVisible(CyScrollPosition.Left);
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Must run while the removed row is still linked, because the replacement search walks its
        /// neighbours with GetNextItem and GetPrevItem.
        /// </summary>
        public virtual void OnRowPreRemoved(CyTableViewRowCollectionEventArgs e)
        {
            m_currentCellNeedsUpdatingAfterDelete = false;
            if (CurrentCell != null)
            {
                // Only the current row or one of its ancestors triggers a new choice;
                // removing any other row leaves the current cell alone.
                bool rowInCurrentCellHierarchy = object.ReferenceEquals(e.Row, CurrentCell.OwningRow) || CurrentCell.OwningRow.IsAncestorOf(e.Row);

                if (rowInCurrentCellHierarchy)
                {
                    m_currentCellNeedsUpdatingAfterDelete = true;

                    CyTableViewColumn currColumn = TableView.Columns[CurrentCell.ColumnIndex];
                    CyTableViewRow nextCurrentRow = e.Row;
                    // Looks forward for the first visible row that is not an ancestor of the
                    // removed row, so the removed row's parent chain is passed over.
                    do
                    {
                        nextCurrentRow = (CyTableViewRow) nextCurrentRow.GetNextItem();
                    } while (nextCurrentRow != null && (!nextCurrentRow.Visible || nextCurrentRow.IsAncestorOf(e.Row)));

                    if (nextCurrentRow == null)
                    {
                        // make the cell above the current one be the current cell
                        nextCurrentRow = e.Row;
                        // Falls back to the nearest visible row above; this backward search checks
                        // only visibility. If neither search finds a row, the current cell becomes
                        // null after removal.
                        do
                        {
                            nextCurrentRow = (CyTableViewRow)nextCurrentRow.GetPrevItem();
                        } while (nextCurrentRow != null && !nextCurrentRow.Visible);
                    }

                    if (nextCurrentRow == null)
                    {
                        m_nextCurrentCellAfterDelete = null;
                    }
                    else
                    {
                        // The column is captured before the search, so the replacement keeps the
                        // current column index.
                        m_nextCurrentCellAfterDelete = nextCurrentRow.Cells[currColumn.Index];
                    }
                }
            }
        }

        /// <summary>
        /// Applies the choice made by OnRowPreRemoved; a null choice clears the current cell. The
        /// flag is left set until the next pre-remove call resets it.
        /// </summary>
        public virtual void OnRowRemoved(CyTableViewRowCollectionEventArgs e)
        {
            if (m_currentCellNeedsUpdatingAfterDelete)
            {
                if (m_nextCurrentCellAfterDelete == null)
                {
                    SetCurrentCell(null, CyTableViewBase.CyHitTestSource.Other);
                }
                else
                {
                    SetCurrentCell(m_nextCurrentCellAfterDelete, CyTableViewBase.CyHitTestSource.Other);
                }
            }
        }

        /// <summary>
        /// Left clicks always update the current cell; right clicks do so only when the table's
        /// ChangeSelectionOnRightClick is set. The modifier keys are not used here.
        /// </summary>
        public virtual void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            if (e.Button == MouseButtons.Left || (m_tableView.ChangeSelectionOnRightClick && e.Button == MouseButtons.Right))
            {
                UpdateCurrentCell(e.Info);
            }
        }

        /// <summary>
        /// Hits on a cell, its contents, its error icon or the row image make that cell current,
        /// keeping the hit's source. A click on empty space clears the current cell only when the
        /// table does not require one. Header, border, check box and plus/minus hits leave the
        /// current cell unchanged.
        /// </summary>
        private void UpdateCurrentCell(CyTableViewBase.CyHitTestInfo info)
        {
            switch (info.Type)
            {
                case CyTableViewBase.CyHitTestType.Cell:
                case CyTableViewBase.CyHitTestType.CellErrorIcon:
                case CyTableViewBase.CyHitTestType.CellContents:
                case CyTableViewBase.CyHitTestType.RowImage:
                    this.SetCurrentCell(info.Cell, info.Source);
                    break;
                case CyTableViewBase.CyHitTestType.None:
                    if (!m_tableView.CurrentCellRequired)
                    {
                        SetCurrentCell(null, CyTableViewBase.CyHitTestSource.Other);
                    }
                    break;
                case CyTableViewBase.CyHitTestType.RowCheckBox:
                case CyTableViewBase.CyHitTestType.PlusMinusSign:
                case CyTableViewBase.CyHitTestType.ColumnHeader:
                case CyTableViewBase.CyHitTestType.RowHeader:
                case CyTableViewBase.CyHitTestType.TopLeftHeader:
                case CyTableViewBase.CyHitTestType.ColumnHeaderRightBorder:
                case CyTableViewBase.CyHitTestType.ColumnHeaderBottomBorder:
                case CyTableViewBase.CyHitTestType.RowHeaderBottomBorder:
                case CyTableViewBase.CyHitTestType.RowHeaderRightBorder:
                    break;
            }
        }

        /// <summary>
        /// Used by the debugger display; it prints the current cell or the word null.
        /// </summary>
        public override string ToString()
        {
            if (this.CurrentCell == null)
            {
                return "CurrentCell: null";
            }
            else
            {
                return "CurrentCell: " + this.CurrentCell.ToString();
            }
        }
    }
}
