using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using NorleNo.Common.Base;
using CyTableViewContextMenuStripEventArgs = NorleNo.Common.Base.Controls.CyTableViewContextMenuStripEventArgs;
using CyTableViewEditingControlShowingEventArgs = NorleNo.Common.Base.Controls.CyTableViewEditingControlShowingEventArgs;


namespace NorleNo.Toolkit.TableView_v1
{
    public abstract partial class CyTableViewBase : Control
    {
        #region Events

        /// <summary>
        /// This is the backing delegate for ContextMenuRequested. The accessor below swaps it only
        /// while holding m_lock, so concurrent add and remove calls do not lose each other's
        /// handlers.
        /// </summary>
        private event EventHandler<CyTableViewMouseEventArgs> m_contextMenuRequested;

        /// <summary>
        /// Subscribing and unsubscribing are serialised on m_lock. Raising ContextMenuRequested
        /// does not pass the lock, so the delegate is read without it.
        /// </summary>
        public event EventHandler<CyTableViewMouseEventArgs> ContextMenuRequested
        {
            add
            {
                lock (m_lock)
                {
                    m_contextMenuRequested += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_contextMenuRequested -= value;
                }
            }
        }

        public event EventHandler SuspendBoundsUpdatesStateChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_suspendBoundsUpdatesStateChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_suspendBoundsUpdatesStateChanged -= value;
                }
            }
        }

        public event EventHandler SuspendBoundsUpdatesStateChanging
        {
            add
            {
                lock (m_lock)
                {
                    m_suspendBoundsUpdatesStateChanging += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_suspendBoundsUpdatesStateChanging -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when a row is dragged
        /// </summary>
        public event EventHandler<CyTableViewItemDragEventArgs> ItemDrag
        {
            add
            {
                lock (m_lock)
                {
                    m_itemDrag += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_itemDrag -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the flyout form is about to be shown.  The table returns the ContextMenuStrip that will be shown
        /// before it is actually displayed, so the caller can change items (like enabled or check status) right before display.
        /// </summary>
        public event EventHandler<CyTableViewContextMenuStripEventArgs> DisplayContextMenuStrip
        {
            add
            {
                lock (m_lock)
                {
                    m_displayContextMenuStrip += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_displayContextMenuStrip -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the user is about to delete one or more rows
        /// </summary>
        public event EventHandler<CyTableViewCancelableRowsEventArgs> UserDeletingRows
        {
            add
            {
                lock (m_lock)
                {
                    m_userDeletingRows += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_userDeletingRows -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the user deletes a row
        /// </summary>
        public event EventHandler<CyTableViewRowEventArgs> UserDeletedRow
        {
            add
            {
                lock (m_lock)
                {
                    m_userDeletedRow += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_userDeletedRow -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the user adds a row.  A "row" is similar
        /// to an entire row of a table, where each "cell" in the
        /// row is a column.
        /// </summary>
        public event EventHandler<CyTableViewRowEventArgs> UserAddedRow
        {
            add
            {
                lock (m_lock)
                {
                    m_userAddedRow += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_userAddedRow -= value;
                }
            }
        }

        /// <summary>
        /// Occurs before one or more rows are removed from the Rows collection.
        /// A "row" is similar to an entire row of a table, where each "cell" in the
        /// row is a column.
        /// </summary>
        public event EventHandler<CyTableViewRowCollectionEventArgs> RowPreRemoved
        {
            add
            {
                lock (m_lock)
                {
                    m_rowPreRemoved += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_rowPreRemoved -= value;
                }
            }
        }

        /// <summary>
        /// Occurs after one or more rows are removed from the Rows collection.
        /// A "row" is similar to an entire row of a table, where each "cell" in the
        /// row is a column.
        /// </summary>
        public event EventHandler<CyTableViewRowCollectionEventArgs> RowRemoved
        {
            add
            {
                lock (m_lock)
                {
                    m_rowRemoved += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_rowRemoved -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when a row is added to the Rows collection.
        /// A "row" is similar to an entire row of a table, where each "cell" in the
        /// row is a column.
        /// </summary>
        public event EventHandler<CyTableViewRowCollectionEventArgs> RowAdded
        {
            add
            {
                lock (m_lock)
                {
                    m_rowAdded += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_rowAdded -= value;
                }
            }
        }

        /// <summary>
        /// Occurs before an editing control is shown
        /// </summary>
        public event EventHandler<CyTableViewEditingControlShowingEventArgs> EditingControlShowing
        {
            add
            {
                lock (m_lock)
                {
                    m_editingControlShowing += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_editingControlShowing -= value;
                }
            }
        }

        /// <summary>
        /// Occurs after the cell is considered dirty so the corresponding CurentCellDirtyStateChanged can possibly be raised
        /// </summary>
        public event EventHandler CurrentCellDirtyStateChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_currentCellDirtyStateChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_currentCellDirtyStateChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the current cell is about to change, but before it actually changes.  This event is cancelable.
        /// </summary>
        public event EventHandler<CyTableViewCancelableEventArgs> CurrentCellChanging
        {
            add
            {
                lock (m_lock)
                {
                    m_currentCellChanging += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_currentCellChanging -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the current cell has changed
        /// </summary>
        public event EventHandler<CyTableViewCellEventArgs> CurrentCellChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_currentCellChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_currentCellChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when a column is added 
        /// </summary>
        public event EventHandler<CyTableViewColumnEventArgs> ColumnAdded
        {
            add
            {
                lock (m_lock)
                {
                    m_columnAdded += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_columnAdded -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the value of a cell has changed
        /// </summary>
        public event EventHandler<CyTableViewCellEventArgs> CellValueChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_cellValueChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_cellValueChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the mouse moves on a cell 
        /// </summary>
        public event EventHandler<CyTableViewCellEventArgs> CellMouseMove
        {
            add
            {
                lock (m_lock)
                {
                    m_cellMouseMove += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_cellMouseMove -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the mouse leaves a cell 
        /// </summary>
        public event EventHandler<CyTableViewCellEventArgs> CellMouseLeave
        {
            add
            {
                lock (m_lock)
                {
                    m_cellMouseLeave += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_cellMouseLeave -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the ErrorText of a cell has changed
        /// </summary>
        public event EventHandler<CyTableViewCellEventArgs> CellErrorTextChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_cellErrorTextChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_cellErrorTextChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the mouse has moves on to a cell
        /// </summary>
        public event EventHandler<CyTableViewCellEventArgs> CellMouseEnter
        {
            add
            {
                lock (m_lock)
                {
                    m_cellMouseEnter += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_cellMouseEnter -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the alternating row style has changed
        /// </summary>
        public event EventHandler AlternatingRowsDefaultCellStyleChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_alternatingRowsDefaultCellStyleChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_alternatingRowsDefaultCellStyleChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the value of AllowUserToDeleteRows has changed
        /// </summary>
        public event EventHandler AllowUserToDeleteRowsChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_allowUserToDeleteRowsChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_allowUserToDeleteRowsChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the value of AllowUserToAddRows has changed
        /// </summary>
        public event EventHandler AllowUserToAddRowsChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_allowUserToAddRowsChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_allowUserToAddRowsChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the width of a column has changed
        /// </summary>
        public event EventHandler<CyTableViewColumnEventArgs> ColumnWidthChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_columnWidthChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_columnWidthChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the user double clicks on the table area 
        /// </summary>
        public event EventHandler<CyTableViewMouseEventArgs> MouseDoubleClickedTable
        {
            add
            {
                lock (m_lock)
                {
                    m_mouseDoubleClickedTable += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_mouseDoubleClickedTable -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the user clicks on the table area 
        /// </summary>
        public event EventHandler<CyTableViewMouseEventArgs> MouseClickedTable
        {
            add
            {
                lock (m_lock)
                {
                    m_mouseClickedTable += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_mouseClickedTable -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when a row is about to be expanded or have the expansion state changed.  This even is cancelable.
        /// </summary>
        public event EventHandler<CyTableViewCancelableRowEventArgs> RowExpandedChanging
        {
            add
            {
                lock (m_lock)
                {
                    m_rowExpandedChanging += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_rowExpandedChanging -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when a row has completed expanded or when the expanded state change.
        /// </summary>
        public event EventHandler<CyTableViewRowEventArgs> RowExpandedChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_rowExpandedChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_rowExpandedChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when all rows are about to start expanding or collapsing
        /// </summary>
        public event EventHandler AllExpandingCollapsing
        {
            add
            {
                lock (m_lock)
                {
                    m_allExpandingCollapsing += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_allExpandingCollapsing -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when all rows are finished expanding or collapsing
        /// </summary>
        public event EventHandler AllExpandedCollapsed
        {
            add
            {
                lock (m_lock)
                {
                    m_allExpandedCollapsed += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_allExpandedCollapsed -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the mouse goes up anywhere on the table area 
        /// </summary>
        public event EventHandler<CyTableViewMouseEventArgs> MouseUpTable
        {
            add
            {
                lock (m_lock)
                {
                    m_mouseUpTable += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_mouseUpTable -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the mouse goes down anywhere on the table area
        /// </summary>
        public event EventHandler<CyTableViewMouseEventArgs> MouseDownTable
        {
            add
            {
                lock (m_lock)
                {
                    m_mouseDownTable += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_mouseDownTable -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when a row is about to be checked or have the check state changed.  This even is cancelable.
        /// </summary>
        public event EventHandler<CyTableViewCancelableRowEventArgs> RowCheckedChanging
        {
            add
            {
                lock (m_lock)
                {
                    m_rowCheckedChanging += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_rowCheckedChanging -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when a row has completed checking or when the checked state change.
        /// </summary>
        public event EventHandler<CyTableViewRowEventArgs> RowCheckedChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_rowCheckedChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_rowCheckedChanged -= value;
                }
            }
        }

        #endregion

        #region Event Handlers

        #region Base Behavioral Event Handlers

        protected virtual void OnSuspendBoundsUpdatesStateChanged(EventArgs e)
        {
            // These raise calls pass m_lock, unlike most others in this file, so they read the
            // delegate under the same lock the add and remove accessors take.
            CyBasic.RaiseEvent(m_suspendBoundsUpdatesStateChanged, this, e, m_lock);
        }

        protected virtual void OnSuspendBoundsUpdatesStateChanging(EventArgs e)
        {
            // Raised before the suspend state changes, while the Changed event is raised after, so
            // subscribers can see both sides of the change.
            CyBasic.RaiseEvent(m_suspendBoundsUpdatesStateChanging, this, e, m_lock);
        }

        #endregion

        #region Events triggered outside of the CyTableViewBase (Requests made)

        protected virtual void OnItemDrag(CyTableViewItemDragEventArgs e)
        {
            CyBasic.RaiseEvent(m_itemDrag, this, e);
        }

        /// <summary>
        /// Developer Notes : This event was added here as each derived type
        /// will fire it and also handle the event as the TPageManagerExtensions
        /// class does.
        /// Flyout behavior has been added here as all table derived object will
        /// function with the flyout in the same manner.
        /// </summary>
        /// <param name="e">args</param>
        protected internal void OnDisplayContextMenuStrip(CyTableViewContextMenuStripEventArgs e)
        {
            CyBasic.RaiseEvent(m_displayContextMenuStrip, this, e);
            // Subscribers are raised first and the strip is shown only afterwards, so any handler
            // edits to items (enabled, checked) are visible when it opens. The strip is always
            // shown here, and a null ContextMenuStrip in the args fails at this call.
            e.ContextMenuStrip.Show(e.ScreenLocation, e.DropDownDirection);
        }

        /// <summary>
        /// Developer Notes : This event was added here as each derived type
        /// will fire it and also handle the event as the TPageManagerExtensions
        /// class does.
        /// </summary>
        /// <param name="e">args</param>
        protected internal virtual void OnContextMenuRequested(CyTableViewMouseEventArgs e)
        {
            CyBasic.RaiseEvent(m_contextMenuRequested, this, e);
        }

        /// <summary>
        /// The cancelable args are passed to subscribers, and the caller is expected to read the
        /// cancel flag after this returns.
        /// </summary>
        protected internal virtual void OnUserDeletingRows(CyTableViewCancelableRowsEventArgs e)
        {
            CyBasic.RaiseEvent(m_userDeletingRows, this, e);
        }

        protected internal virtual void OnUserDeletedRow(CyTableViewRowEventArgs e)
        {
            CyBasic.RaiseEvent(m_userDeletedRow, this, e);
        }

        protected virtual void OnUserAddedRow(CyTableViewRowEventArgs e)
        {
            // Bounds are recomputed before UserAddedRow is raised, so handlers see layout that
            // already includes the new row.
            UpdateAllBounds();
            CyBasic.RaiseEvent(m_userAddedRow, this, e);
        }

        protected internal virtual void OnRowPreRemoved(CyTableViewRowCollectionEventArgs e)
        {
            CyBasic.RaiseEvent(m_rowPreRemoved, this, e);
        }

        protected internal virtual void OnRowRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // Bounds are recomputed before RowRemoved is raised, so handlers see layout without
            // the removed rows. RowPreRemoved does no layout work, because the rows are still
            // present at that point.
            UpdateAllBounds();
            CyBasic.RaiseEvent(m_rowRemoved, this, e);
        }

        protected internal virtual void OnColumnRemoved(CyTableViewColumnCollectionEventArgs e)
        {
            // Column removal only relayouts. It raises no public event, since there is no
            // ColumnRemoved event in this class.
            UpdateAllBounds();
        }

        protected internal virtual void OnRowAdded(CyTableViewRowCollectionEventArgs e)
        {
            // Layout is updated before RowAdded is raised, so subscribers get current row bounds.
            UpdateAllBounds();
            CyBasic.RaiseEvent(m_rowAdded, this, e);
        }

        protected virtual void OnEditingControlShowing(CyTableViewEditingControlShowingEventArgs e)
        {
            CyBasic.RaiseEvent(m_editingControlShowing, this, e);
        }

        protected internal virtual void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            // Look to see if the CurrentCellDirtyStateChanged should trigger AddUserDefinedRow.
            CurrentCellDirtyStateChangedUserAddRowHandler();

            // Check to see if the row headers were showing and RepaintRowHeaders (fill in the cell)
            if (RowHeadersVisible)
            {
                // This repaints the full-height strip of row headers so the marker for the current
                // or dirty row is redrawn. The true argument also invalidates child controls, such
                // as an editing control, that overlap the strip.
                base.Invalidate(new Rectangle(0, 0, RowHeadersWidth, Height), true);
            }

            // The lock is passed here because this event's subscribers are added and removed under
            // m_lock.
            CyBasic.RaiseEvent(m_currentCellDirtyStateChanged, this, e, m_lock);
        }

        /// <summary>
        /// Subscribers may cancel through the args, and the caller decides whether the change goes
        /// ahead after this returns.
        /// </summary>
        protected virtual void OnCurrentCellChanging(CyTableViewCancelableEventArgs e)
        {
            CyBasic.RaiseEvent(m_currentCellChanging, this, e);
        }

        protected virtual void OnCurrentCellChanged(CyTableViewCellEventArgs e)
        {
            // Check to see if the row headers were showing and 
            // RepaintRowHeaders (fill in the cell)
            if (RowHeadersVisible)
            {
                // This is the same header-strip repaint as for dirty state, so the old and new
                // current-row markers are redrawn.
                base.Invalidate(new Rectangle(0, 0, RowHeadersWidth, Height), true);
            }

            CyBasic.RaiseEvent(m_currentCellChanged, this, e);
        }

        protected internal virtual void OnColumnAdded(CyTableViewColumnEventArgs e)
        {
            // Layout is updated before ColumnAdded is raised, so subscribers get current column
            // bounds.
            UpdateAllBounds();
            CyBasic.RaiseEvent(m_columnAdded, this, e);
        }

        protected internal virtual void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            // Look to see if the CellValueChanged should trigger AddUserDefinedRow.
            CellValueChangedUserAddRowHandler();

            CyBasic.RaiseEvent(m_cellValueChanged, this, e);
        }

        protected virtual void OnCellMouseMove(CyTableViewCellEventArgs e)
        {
            // Hover state is updated before the move event, so handlers see the current hover
            // target.
            UpdateHoverInfo();
            CyBasic.RaiseEvent(m_cellMouseMove, this, e);
        }

        protected virtual void OnCellMouseLeave(CyTableViewCellEventArgs e)
        {
            // Hover state is reset before the leave event is raised.
            ResetHoverInfo();
            CyBasic.RaiseEvent(m_cellMouseLeave, this, e);
        }

        protected virtual void OnCellErrorTextChanged(CyTableViewCellEventArgs e)
        {
            // The cell's bounds are recomputed with its current location and size plus its row's
            // level, since new error text can change how the cell lays out. This requires e.Cell
            // and its OwningRow to be non-null, and the cell is then invalidated so it is redrawn.
            UpdateCellBounds(e.Cell, e.Cell.OwningRow.Level, e.Cell.Bounds.Location.X, e.Cell.Bounds.Location.Y, e.Cell.Bounds.Width, e.Cell.Bounds.Height);
            Invalidate(e.Cell);
            CyBasic.RaiseEvent(m_cellErrorTextChanged, this, e);
        }

        protected virtual void OnCellMouseEnter(CyTableViewCellEventArgs e)
        {
            // Hover tracking starts before the enter event is raised.
            StartHoverInfo();
            CyBasic.RaiseEvent(m_cellMouseEnter, this, e);
        }

        protected virtual void OnAlternatingRowsDefaultCellStyleChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_alternatingRowsDefaultCellStyleChanged, this, e);
        }

        protected virtual void OnAllowUserToDeleteRowsChanged(EventArgs e)
        {
            // Raised with m_lock, matching the lock taken in the accessors for this event.
            CyBasic.RaiseEvent(m_allowUserToDeleteRowsChanged, this, e, m_lock);
        }

        protected virtual void OnAllowUserToAddRowsChanged(EventArgs e)
        {
            // Raised with m_lock, matching the lock taken in the accessors for this event.
            CyBasic.RaiseEvent(m_allowUserToAddRowsChanged, this, e, m_lock);
        }

        protected internal virtual void OnColumnWidthChanged(CyTableViewColumnEventArgs e)
        {
            CyBasic.RaiseEvent(m_columnWidthChanged, this, e);
        }

        protected virtual void OnMouseDoubleClickedTable(CyTableViewMouseEventArgs e)
        {
            // Check to see if the event was triggered on the Plus / Minus Box
            TogglePlusMinus(e);

            CyBasic.RaiseEvent(m_mouseDoubleClickedTable, this, e);
        }

        protected virtual void OnMouseClickedTable(CyTableViewMouseEventArgs e)
        {
            // The click is forwarded to the base MouseClick and to the cell only when the mouse-up
            // hit info matches what was recorded at mouse-down. A press on one cell and a release
            // on another therefore raises neither of them.
            if (Equivalent(e.Info, m_mouseDownInfo))
            {
                // Developer Note : TableView does not fire the base MouseClick method.
                // TableView must fire this as it eats the event to handle row selection
                // and editing.
                OnMouseClick(e, ModifierKeys);

                // Allow cell only events to trigger the MouseClick event for the cell.
                if (e.Info.Cell != null)
                {
                    // This runs only for hits on a cell, so clicks on headers or empty table area
                    // reach no element.
                    e.Info.Cell.RaiseEvent(CyTableViewElement.CyElementMouseEvent.MouseClick, e);
                }
            }

            // MouseClickedTable is raised for every click, matched or not, and after the base and
            // cell click events.
            CyBasic.RaiseEvent(m_mouseClickedTable, this, e);
        }

        /// <summary>
        /// This is cancelable through the args. Expansion is applied by the caller only if no
        /// handler cancels it.
        /// </summary>
        protected virtual void OnRowExpandedChanging(CyTableViewCancelableRowEventArgs e)
        {
            CyBasic.RaiseEvent(m_rowExpandedChanging, this, e);
        }

        protected virtual void OnRowExpandedChanged(CyTableViewRowEventArgs e)
        {
            CyBasic.RaiseEvent(m_rowExpandedChanged, this, e);
        }

        protected virtual void OnAllExpandingCollapsing(EventArgs e)
        {
            CyBasic.RaiseEvent(m_allExpandingCollapsing, this, e);
        }

        protected virtual void OnAllExpandedCollapsed(EventArgs e)
        {
            CyBasic.RaiseEvent(m_allExpandedCollapsed, this, e);
        }

        /// <summary>
        /// This is cancelable through the args. The check state is applied by the caller only if no
        /// handler cancels it.
        /// </summary>
        protected virtual void OnRowCheckedChanging(CyTableViewCancelableRowEventArgs e)
        {
            CyBasic.RaiseEvent(m_rowCheckedChanging, this, e);
        }

        protected virtual void OnRowCheckedChanged(CyTableViewRowEventArgs e)
        {
            CyBasic.RaiseEvent(m_rowCheckedChanged, this, e);
        }

        #endregion

        protected internal virtual void OnVisibleChanged()
        {
            // Inherited styles are marked dirty only when an alternating row style exists. After a
            // visibility change the row parity can shift, which would leave alternation stale.
            if (AlternatingRowStyle != null)
            {
                MarkAllInheritedStylesDirty();
            }
            // Layout is always recomputed on a visibility change, whether or not an alternating
            // style is set.
            UpdateAllBounds();
        }

        #region Helper Methods that Trigger Events

        internal void RaiseCellErrorTextChanged(CyTableViewCellEventArgs args)
        {
            // This lets code outside the class trigger the error-text path, including its bounds
            // update and invalidation, without widening the access of the protected virtual
            // method.
            OnCellErrorTextChanged(args);
        }

        #endregion

        #endregion
    }
}
