/*
 * Declares the table's public events and the protected On... methods that raise them, each through
 * CyBasic.RaiseEvent with the table as sender, so a derived table can override a method to act
 * before or instead of its subscribers. Several raisers do table work first. Removing a row
 * cancels an edit tied to it, forgets the hovered element and lets the navigator react. Adding or
 * removing rows or columns, a cell value change and an error-text change lay the table out again.
 * Internal Raise... wrappers let the table's cells, rows and controller parts reach the protected
 * raisers.
 */
using System;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    public abstract partial class CyTableViewBase
    {
        #region Events

        /// <summary>
        /// Raised by OnContextMenuRequested, which OnMouseUp calls when the right button is
        /// released; subscribers run before the context menu displayer, if one is set, shows its
        /// menu.
        /// </summary>
        public event EventHandler<CyTableViewMouseEventArgs> ContextMenuRequested;
        /// <summary>
        /// Changing is raised just before the suspension count moves off zero or back to it, and
        /// Changed just after; nested SuspendBoundsUpdates and ResumeBoundsUpdates calls that leave
        /// the count above zero raise neither.
        /// </summary>
        public event EventHandler SuspendBoundsUpdatesStateChanging;
        public event EventHandler SuspendBoundsUpdatesStateChanged;
        /// <summary>
        /// Raised at most once per mouse press, from OnMouseMove, when the left button is held
        /// after a press on a row and the pointer has moved more than half the system drag size
        /// from the press point.
        /// </summary>
        public event EventHandler<CyTableViewItemDragEventArgs> ItemDrag;
        public event EventHandler<CyTableViewContextMenuStripEventArgs> DisplayContextMenuStrip;
        /// <summary>
        /// Cancelable, so a subscriber can refuse a deletion the user asked for.
        /// </summary>
        public event EventHandler<CyTableViewCancelableRowsEventArgs> UserDeletingRows;
        public event EventHandler<CyTableViewRowEventArgs> UserDeletedRow;
        public event EventHandler<CyTableViewRowsEventArgs> UserDeletedRows;
        public event EventHandler<CyTableViewRowEventArgs> UserAddedRow;
        /// <summary>
        /// For one removal, RowPreRemoved comes before RowRemoved; its raiser runs while an edit
        /// tied to the row can still be canceled.
        /// </summary>
        public event EventHandler<CyTableViewRowCollectionEventArgs> RowPreRemoved;
        public event EventHandler<CyTableViewRowCollectionEventArgs> RowRemoved;
        public event EventHandler<CyTableViewRowCollectionEventArgs> RowAdded;
        public event EventHandler<CyTableViewEditingControlShowingEventArgs> EditingControlShowing;
        public event EventHandler CurrentCellDirtyStateChanged;
        /// <summary>
        /// Cancelable, so a subscriber can keep the current cell where it is.
        /// </summary>
        public event EventHandler<CyTableViewCancelableEventArgs> CurrentCellChanging;
        public event EventHandler<CyTableViewCellEventArgs> CurrentCellChanged;
        public event EventHandler<CyTableViewColumnEventArgs> ColumnAdded;
        public event EventHandler<CyTableViewColumnEventArgs> ColumnWidthChanged;
        public event EventHandler<CyTableViewCellEventArgs> CellValueChanged;
        public event EventHandler<CyTableViewCellEventArgs> CellMouseMove;
        public event EventHandler<CyTableViewCellEventArgs> CellMouseLeave;
        public event EventHandler<CyTableViewCellEventArgs> CellMouseEnter;
        public event EventHandler<CyTableViewCellEventArgs> CellErrorTextChanged;
        public event EventHandler<CyTableViewCellEventArgs> CellToolTipTextChanged;
        public event EventHandler<CyTableViewCancelableCellEventArgs> CellBeginEdit;
        public event EventHandler<CyTableViewCellEventArgs> CellEndEdit;
        public event EventHandler<CyTableViewCellValidatingEventArgs> CellValidating;
        public event EventHandler<CyTableViewEventArgs> CellValidated;
        public event EventHandler<CyTableViewMouseEventArgs> MouseDoubleClickedTable;
        public event EventHandler<CyTableViewMouseEventArgs> MouseClickedTable;
        public event EventHandler<CyTableViewMouseEventArgs> MouseUpTable;
        public event EventHandler<CyTableViewMouseEventArgs> MouseDownTable;
        /// <summary>
        /// Cancelable, so a subscriber can refuse to expand or collapse a row; RowCheckedChanging
        /// below works the same way for the check box.
        /// </summary>
        public event EventHandler<CyTableViewCancelableRowEventArgs> RowExpandedChanging;
        public event EventHandler<CyTableViewRowEventArgs> RowExpandedChanged;
        /// <summary>
        /// ExpandAll and CollapseAll raise AllExpandingCollapsing before touching any row and
        /// AllExpandedCollapsed after layout has resumed, so subscribers can treat the row events
        /// between them as one operation.
        /// </summary>
        public event EventHandler AllExpandingCollapsing;
        public event EventHandler AllExpandedCollapsed;
        public event EventHandler<CyTableViewCancelableRowEventArgs> RowCheckedChanging;
        public event EventHandler<CyTableViewRowEventArgs> RowCheckedChanged;
        /// <summary>Raised when the scrolled area moves.</summary>
        public event EventHandler WorldAutoScrollPositionChanged;

        #endregion

        #region Raising events

        protected internal virtual void OnContextMenuRequested(CyTableViewMouseEventArgs e)
        {
            // Subscribers run first; the displayer then gets the same args. ContextMenuDisplayer
            // accepts null, hence the check.
            CyBasic.RaiseEvent(ContextMenuRequested, this, e);
            if (m_contextMenuDisplayer != null)
            {
                m_contextMenuDisplayer.Display(e);
            }
        }

        protected virtual void OnSuspendBoundsUpdatesStateChanging(EventArgs e)
        {
            CyBasic.RaiseEvent(SuspendBoundsUpdatesStateChanging, this, e);
        }

        protected virtual void OnSuspendBoundsUpdatesStateChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(SuspendBoundsUpdatesStateChanged, this, e);
        }

        protected virtual void OnItemDrag(CyTableViewItemDragEventArgs e)
        {
            CyBasic.RaiseEvent(ItemDrag, this, e);
        }

        protected internal void OnDisplayContextMenuStrip(CyTableViewContextMenuStripEventArgs e)
        {
            CyBasic.RaiseEvent(DisplayContextMenuStrip, this, e);
        }

        protected internal virtual void OnUserDeletingRows(CyTableViewCancelableRowsEventArgs e)
        {
            CyBasic.RaiseEvent(UserDeletingRows, this, e);
        }

        // The parts derived from the table override these five as protected; the table's own
        // cells and controller reach them through the internal Raise methods.
        internal void RaiseUserDeletedRow(CyTableViewRowEventArgs e) { OnUserDeletedRow(e); }
        internal void RaiseCellValueChange(CyTableViewCellEventArgs e) { OnCellValueChange(e); }
        internal void RaiseCellBeginEdit(CyTableViewCancelableCellEventArgs e) { OnCellBeginEdit(e); }
        internal void RaiseCellEndEdit(CyTableViewCellEventArgs e) { OnCellEndEdit(e); }
        internal void RaiseCellValidating(CyTableViewCellValidatingEventArgs e) { OnCellValidating(e); }

        protected virtual void OnUserDeletedRow(CyTableViewRowEventArgs e)
        {
            CyBasic.RaiseEvent(UserDeletedRow, this, e);
        }

        protected internal virtual void OnUserDeletedRows(CyTableViewRowsEventArgs e)
        {
            CyBasic.RaiseEvent(UserDeletedRows, this, e);
        }

        protected internal virtual void OnUserAddedRow(CyTableViewRowEventArgs e)
        {
            CyBasic.RaiseEvent(UserAddedRow, this, e);
        }

        protected internal virtual void OnRowPreRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // Covers the removed row being the edited cell's row, an ancestor of it or a
            // descendant of it. In any of those cases the edit is canceled, not committed, so no
            // editing control stays over rows that are leaving the table.
            if (IsCurrentCellInEditMode && (CurrentCell.OwningRow == e.Row || e.Row.IsAncestorOf(CurrentCell.OwningRow) || CurrentCell.OwningRow.IsAncestorOf(e.Row)))
            {
                CancelEdit();
            }
            // The navigator is told of the removal before subscribers.
            m_navigator.OnRowPreRemoved(e);
            CyBasic.RaiseEvent(RowPreRemoved, this, e);
        }

        protected internal virtual void OnRowRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // The hovered element is forgotten when it is the removed row or one of its cells, so
            // the next mouse move does not send MouseLeave to an element that has left the table.
            if (m_mouseElement != null && (m_mouseElement == e.Row || (m_mouseElement is CyTableViewCell && ((CyTableViewCell)m_mouseElement).OwningRow == e.Row)))
            {
                m_mouseElement = null;
            }
            // Read before the navigator reacts, because its move of the current cell can itself
            // begin an edit; the check below needs the state from before that move.
            bool editing = IsCurrentCellInEditMode;
            m_navigator.OnRowRemoved(e);
            // The cell the current cell moved to from a removed row is selected, not in edit: OnEnter
            // begins the edit of a cell the user enters.
            if (!editing && IsCurrentCellInEditMode) CancelEdit();
            // Alternating colors depend on each row's place among the displayed rows, so removing
            // one row can swap the colors of every row below it; all inherited styles are marked
            // dirty.
            if (AlternatingRowStyle != null) MarkAllInheritedStylesDirty();
            UpdateAllBounds();
            CyBasic.RaiseEvent(RowRemoved, this, e);
        }

        protected internal virtual void OnRowAdded(CyTableViewRowCollectionEventArgs e)
        {
            // As in OnRowRemoved: an added row shifts the alternation of the rows after it, and
            // the layout gives it bounds before subscribers hear of it.
            if (AlternatingRowStyle != null) MarkAllInheritedStylesDirty();
            UpdateAllBounds();
            CyBasic.RaiseEvent(RowAdded, this, e);
        }

        protected internal virtual void OnColumnAdded(CyTableViewColumnEventArgs e)
        {
            UpdateAllBounds();
            CyBasic.RaiseEvent(ColumnAdded, this, e);
        }

        protected internal virtual void OnColumnRemoved(CyTableViewColumnCollectionEventArgs e)
        {
            // Lays the table out again like OnColumnAdded, but raises no event.
            UpdateAllBounds();
        }

        protected internal virtual void OnColumnWidthChanged(CyTableViewColumnEventArgs e)
        {
            CyBasic.RaiseEvent(ColumnWidthChanged, this, e);
        }

        protected internal virtual void OnEditingControlShowing(CyTableViewEditingControlShowingEventArgs e)
        {
            CyBasic.RaiseEvent(EditingControlShowing, this, e);
        }

        protected internal virtual void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(CurrentCellDirtyStateChanged, this, e);
        }

        protected virtual void OnCurrentCellChanging(CyTableViewCancelableEventArgs e)
        {
            CyBasic.RaiseEvent(CurrentCellChanging, this, e);
        }

        protected virtual void OnCurrentCellChanged(CyTableViewCellEventArgs e)
        {
            CyBasic.RaiseEvent(CurrentCellChanged, this, e);
        }

        /// <summary>A cell's value changed: relayout, and a filled-in placeholder row becomes a real row.</summary>
        protected virtual void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            // The row deleter acts on the changed cell before the layout and before subscribers
            // hear of the change.
            m_rowDeleter.OnCellValueChanged(e.Cell);
            UpdateAllBounds();
            CyBasic.RaiseEvent(CellValueChanged, this, e);
        }

        protected virtual void OnCellMouseMove(CyTableViewCellEventArgs e)
        {
            CyBasic.RaiseEvent(CellMouseMove, this, e);
        }

        protected virtual void OnCellMouseLeave(CyTableViewCellEventArgs e)
        {
            CyBasic.RaiseEvent(CellMouseLeave, this, e);
        }

        protected virtual void OnCellMouseEnter(CyTableViewCellEventArgs e)
        {
            CyBasic.RaiseEvent(CellMouseEnter, this, e);
        }

        protected virtual void OnCellErrorTextChanged(CyTableViewCellEventArgs e)
        {
            // Error text gives or takes away room for the error icon in LayoutContents, so the
            // content bounds of the cell have to be recomputed.
            UpdateAllBounds();
            CyBasic.RaiseEvent(CellErrorTextChanged, this, e);
        }

        protected virtual void OnCellToolTipTextChanged(CyTableViewCellEventArgs e)
        {
            CyBasic.RaiseEvent(CellToolTipTextChanged, this, e);
        }

        protected virtual void OnCellBeginEdit(CyTableViewCancelableCellEventArgs e)
        {
            CyBasic.RaiseEvent(CellBeginEdit, this, e);
        }

        protected virtual void OnCellEndEdit(CyTableViewCellEventArgs e)
        {
            CyBasic.RaiseEvent(CellEndEdit, this, e);
        }

        protected virtual void OnCellValidating(CyTableViewCellValidatingEventArgs e)
        {
            CyBasic.RaiseEvent(CellValidating, this, e);
        }

        protected internal virtual void OnCellValidated(CyTableViewEventArgs e)
        {
            CyBasic.RaiseEvent(CellValidated, this, e);
        }

        protected virtual void OnMouseDoubleClickedTable(CyTableViewMouseEventArgs e)
        {
            CyBasic.RaiseEvent(MouseDoubleClickedTable, this, e);
        }

        protected virtual void OnMouseClickedTable(CyTableViewMouseEventArgs e)
        {
            CyBasic.RaiseEvent(MouseClickedTable, this, e);
        }

        protected virtual void OnMouseUpTable(CyTableViewMouseEventArgs e)
        {
            CyBasic.RaiseEvent(MouseUpTable, this, e);
        }

        protected virtual void OnMouseDownTable(CyTableViewMouseEventArgs e)
        {
            CyBasic.RaiseEvent(MouseDownTable, this, e);
        }

        protected virtual void OnRowExpandedChanging(CyTableViewCancelableRowEventArgs e)
        {
            CyBasic.RaiseEvent(RowExpandedChanging, this, e);
        }

        protected virtual void OnRowExpandedChanged(CyTableViewRowEventArgs e)
        {
            // Expanding or collapsing changes which rows are displayed and so which rows
            // alternate; no layout is started here.
            if (AlternatingRowStyle != null) MarkAllInheritedStylesDirty();
            CyBasic.RaiseEvent(RowExpandedChanged, this, e);
        }

        protected virtual void OnAllExpandingCollapsing(EventArgs e)
        {
            CyBasic.RaiseEvent(AllExpandingCollapsing, this, e);
        }

        protected virtual void OnAllExpandedCollapsed(EventArgs e)
        {
            CyBasic.RaiseEvent(AllExpandedCollapsed, this, e);
        }

        protected virtual void OnRowCheckedChanging(CyTableViewCancelableRowEventArgs e)
        {
            CyBasic.RaiseEvent(RowCheckedChanging, this, e);
        }

        protected virtual void OnRowCheckedChanged(CyTableViewRowEventArgs e)
        {
            // A checked change alters only how the row's check box is drawn, so just the row's
            // area is repainted.
            Invalidate(e.Row);
            CyBasic.RaiseEvent(RowCheckedChanged, this, e);
        }

        protected virtual void OnWorldAutoScrollPositionChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(WorldAutoScrollPositionChanged, this, e);
        }

        /// <summary>
        /// Internal wrappers for the rows and cells that report these changes; each forwards to the
        /// protected virtual raiser, so overrides in derived tables still run.
        /// </summary>
        internal void RaiseCellErrorTextChanged(CyTableViewCellEventArgs e) { OnCellErrorTextChanged(e); }
        internal void RaiseCellToolTipTextChanged(CyTableViewCellEventArgs e) { OnCellToolTipTextChanged(e); }
        internal void RaiseRowExpandedChanging(CyTableViewCancelableRowEventArgs e) { OnRowExpandedChanging(e); }
        internal void RaiseRowExpandedChanged(CyTableViewRowEventArgs e) { OnRowExpandedChanged(e); }
        internal void RaiseRowCheckedChanging(CyTableViewCancelableRowEventArgs e) { OnRowCheckedChanging(e); }
        internal void RaiseRowCheckedChanged(CyTableViewRowEventArgs e) { OnRowCheckedChanged(e); }

        #endregion
    }

    /// <summary>Raised before an edited value is stored; Cancel keeps the editor open.</summary>
    public class CyTableViewCellValidatingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The hit-test info names the cell being validated; Cancel starts false, as in any
        /// CancelEventArgs.
        /// </summary>
        public CyTableViewCellValidatingEventArgs(CyTableViewBase.CyHitTestInfo info, object formattedValue)
        {
            Info = info;
            FormattedValue = formattedValue;
        }

        public CyTableViewBase.CyHitTestInfo Info { get; private set; }

        /// <summary>The value in the editing control.</summary>
        public object FormattedValue { get; private set; }
    }
}
