/*
 * Keeps track of which cells or rows of a table view are selected. Single-element selectors hold
 * at most one element, multi-element selectors hold an ordered list, and a wrapper forwards to a
 * single-row selector until it is switched to multi-row mode. The table view reports a
 * current-cell change with a hit-test result, and GetHitItem turns that result into an element.
 * The multi selectors also apply the modifier keys. Each change raises a cancellable
 * SelectionChanging before any state is touched, keeps the element's Selected flag in step with
 * the selector's record, invalidates the affected elements so they are redrawn, and then raises
 * SelectionChanged. GetSelectedRows and SelectedNonPlaceholderRowCount reduce any selection to its
 * owning rows and skip placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Base class for selectors that hold at most one element. m_selectedItem and the element's
    /// Selected flag are changed together, only inside the SelectedItem setter.
    /// </summary>
    public abstract class CyTableViewElementSelector<T> : CyTableViewSelector
        where T : CyTableViewElement 
    {
        public event EventHandler<CyTableViewSelectionEventArgs< T>> SelectionChanged;
        /// <summary>
        /// Raised with the proposed item before anything changes. A handler that sets Cancel leaves
        /// the selection as it was.
        /// </summary>
        public event EventHandler<CyTableViewSelectionCancelEventArgs< T>> SelectionChanging;

        protected virtual void OnSelectionChanged(CyTableViewSelectionEventArgs<T> e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }
        protected virtual void OnSelectionChanging(CyTableViewSelectionCancelEventArgs<T> e)
        {
            if (SelectionChanging != null)
            {
                SelectionChanging(this, e);
            }
        }

        /// <summary>
        /// Null means nothing is selected.
        /// </summary>
        private T m_selectedItem = null;
        public T SelectedItem
        {
            get
            {
                return m_selectedItem;
            }
            set
            {
                // SelectionChanging fires for every assignment, even when the value equals the
                // current item or is not selectable.
                CyTableViewSelectionCancelEventArgs<T> et = new CyTableViewSelectionCancelEventArgs<T>(value);
                OnSelectionChanging(et);
                if (et.Cancel)
                {
                    return;
                }
                // Captured before the swap so that SelectionChanged can report both the old and
                // the new item.
                T oldSelection = this.SelectedItem;
                // Null clears the selection. A non-selectable value changes nothing and raises no
                // SelectionChanged, although SelectionChanging has already fired.
                if(value == null || value.Selectable)
                {
                    // The old element is deselected and invalidated so its highlight is erased.
                    // Assigning the same item again deselects it, reselects it and still raises
                    // SelectionChanged with old equal to new.
                    if (m_selectedItem != null)
                    {
                        m_selectedItem.Selected = false;
                        this.TableView.Invalidate(m_selectedItem);
                    }
                    m_selectedItem = value;
                    if (m_selectedItem != null)
                    {
                        m_selectedItem.Selected = true;
                        this.TableView.Invalidate(m_selectedItem);
                    }
                    OnSelectionChanged(new CyTableViewSelectionEventArgs<T>(oldSelection, this.SelectedItem));
                }
            }
        }

        protected internal override void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo)
        {
            this.UpdateSelection(hitTestInfo);
        }

        /// <summary>
        /// A hit on nothing clears the selection. Cell, error icon, contents and row image hits
        /// select the hit element if it is selectable. Any other hit type, such as a header, leaves
        /// the selection alone. GetHitItem must return an element for these hit types, because its
        /// Selectable is read at once.
        /// </summary>
        protected virtual void UpdateSelection(CyTableViewBase.CyHitTestInfo info)
        {
            if (info.Type == CyTableViewBase.CyHitTestType.None)
            {
                this.SelectedItem = null;
                return;
            }
            else if (info.Type == CyTableViewBase.CyHitTestType.Cell ||
                info.Type == CyTableViewBase.CyHitTestType.CellErrorIcon ||
                info.Type == CyTableViewBase.CyHitTestType.CellContents ||
                info.Type == CyTableViewBase.CyHitTestType.RowImage)
            {
                T hititem = GetHitItem(info);
                if (hititem.Selectable)
                {
                    this.SelectedItem = hititem;
                }
            } 
        }

        /// <summary>
        /// Only the single selected element is redrawn. Nothing is redrawn when the selection is
        /// empty.
        /// </summary>
        protected internal override void InvalidateSelection()
        {
            if (SelectedItem != null)
            {
                this.TableView.Invalidate(this.SelectedItem);
            }
        }

        /// <summary>
        /// Maps a hit-test result to the element this selector manages, which is a cell or a row in
        /// the subclasses below.
        /// </summary>
        protected abstract T GetHitItem(CyTableViewBase.CyHitTestInfo info);
    }

    /// <summary>
    /// Base class for selectors that hold many elements. m_selectedItems keeps the order in which
    /// elements were added, and shift-selection depends on that order.
    /// </summary>
    public abstract class CyTableViewMultiElementSelector<T> : CyTableViewSelector
        where T : CyTableViewElement
    {
        /// <summary>
        /// The Selected flag of each element decides whether SetSelected adds it to or removes it
        /// from this list, so the flag and the list must stay in agreement.
        /// </summary>
        private List<T> m_selectedItems = new List<T>();

        public event EventHandler<CyTableViewMultiSelectionEventArgs<T>> SelectionChanged;
        public event EventHandler<CyTableViewMultiSelectionCancelEventArgs<T>> SelectionChanging;
        protected virtual void OnSelectionChanged(CyTableViewMultiSelectionEventArgs<T> e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }
        protected virtual void OnSelectionChanging(CyTableViewMultiSelectionCancelEventArgs<T> e)
        {
            if (SelectionChanging != null)
            {
                SelectionChanging(this, e);
            }
        }

        public int Count {get { return m_selectedItems.Count; } }
	
        /// <summary>
        /// Returns a copy. Callers such as UnselectAll can pass the result straight to SetSelected,
        /// which removes entries from m_selectedItems while the copy is enumerated.
        /// </summary>
        public IEnumerable<T> SelectedItems
        {
            get
            {
                return new List<T>(m_selectedItems);
            }
        }
        public void UnselectAll()
        {
            this.SetSelected(this.SelectedItems, false);
        }

        /// <summary>
        /// Wraps the item in a one-element array so it goes through the same events and
        /// invalidation as a batch.
        /// </summary>
        public void SetSelected(T item, bool selected)
        {
            SetSelected(new T[] { item }, selected);
        }
        /// <summary>
        /// SelectionChanging receives the requested items, not the net change. Non-selectable items
        /// are skipped, but they still appear in the items passed to SelectionChanged.
        /// </summary>
        public void SetSelected(IEnumerable<T> items, bool selected)
        {
            CyTableViewMultiSelectionCancelEventArgs<T> et = new CyTableViewMultiSelectionCancelEventArgs<T>(items);
            OnSelectionChanging(et);
            if (et.Cancel)
            {
                return;
            }
            // A snapshot copy, so the event reports the state from before the loop.
            IEnumerable<T> oldSelection = this.SelectedItems;
            List<CyTableViewElement> toRefresh = new List<CyTableViewElement>();
            foreach (T t in items)
            {
                if (t.Selectable)
                {
                    // Duplicates are harmless. For example, with A unselected, SetSelected([A, A],
                    // true) adds A on the first pass, and the second pass finds A.Selected already
                    // true and skips the add.
                    if (selected && !t.Selected)
                    {
                        m_selectedItems.Add(t);
                    }
                    else if (!selected && t.Selected)
                    {
                        m_selectedItems.Remove(t);
                    }
                    t.Selected = selected;
                    toRefresh.Add(t);
                }
            }
            // All touched elements are invalidated in a single call after the loop.
            this.TableView.Invalidate(toRefresh);
            OnSelectionChanged(new CyTableViewMultiSelectionEventArgs<T>(oldSelection, this.SelectedItems, items, selected));
        }
        /// <summary>
        /// The cancel event gets the union of the new items and the current selection, so a handler
        /// sees every element whose state may change. For example, old {A, B} and new {B, C} give
        /// the handler [B, C, A]. A and B are then cleared, and B and C are added because their
        /// flags are now false, which leaves [B, C]. items is enumerated twice, so it must be
        /// re-enumerable.
        /// </summary>
        public void ReplaceSelectedItems(IEnumerable<T> items)
        {
            IEnumerable<T> oldSelection = this.SelectedItems;
            List<T> allItems = new List<T>(items);
            foreach (T t in oldSelection)
            {
                if (!allItems.Contains(t))
                {
                    allItems.Add(t);
                }
            }
            CyTableViewMultiSelectionCancelEventArgs<T> et = new CyTableViewMultiSelectionCancelEventArgs<T>(allItems);
            OnSelectionChanging(et);
            if (et.Cancel)
            {
                return;
            }
            List<CyTableViewElement> toRefresh = new List<CyTableViewElement>();
            // Only selectable elements are cleared. Any element that is no longer selectable stays
            // in the list.
            foreach (T t in oldSelection)
            {
                if (t.Selectable)
                {
                    m_selectedItems.Remove(t);
                    t.Selected = false;
                    toRefresh.Add(t);
                }
            }
            foreach (T t in items)
            {
                if (t.Selectable)
                {
                    if (!t.Selected)
                    {
                        m_selectedItems.Add(t);
                    }
                    t.Selected = true;
                    toRefresh.Add(t);
                }
            }
            this.TableView.Invalidate(toRefresh);
            OnSelectionChanged(new CyTableViewMultiSelectionEventArgs<T>(oldSelection, this.SelectedItems, items, true));
        }

        /// <summary>
        /// Matches the exact key value, so Shift combined with Control returns false.
        /// </summary>
        private bool IsMultiSelectKey(Keys key)
        {
            switch (key)
            {
                case Keys.Shift:
                case Keys.Control:
                    return true;
                default:
                    return false;
            }
        }

        protected internal override void InvalidateSelection()
        {
            if (this.Count > 0)
            {
                // Copied into a List of the base element type, the same type that SetSelected
                // hands to Invalidate, because a List<T> cannot be converted to it.
                List<CyTableViewElement> toRefresh = new List<CyTableViewElement>(Count);
                foreach (T t in this.SelectedItems)
                {
                    CyTableViewElement castElement = t;
                    toRefresh.Add(castElement);
                }
                this.TableView.Invalidate(toRefresh);
            }
        }

        protected internal override void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo)
        {
            // Reads the modifier keys held down at the moment the current cell changes.
            this.UpdateSelection(hitTestInfo, Control.ModifierKeys);
        }
        /// <summary>
        /// Anchor of a shift range. Control clicks, plain clicks, clicks on empty space and
        /// select-all reset it to null.
        /// </summary>
        T m_shiftSelectFixedItem;
        /// <summary>
        /// Only exact modifier values are handled. A combination such as Control plus Shift matches
        /// no case and leaves the selection unchanged.
        /// </summary>
        protected virtual void UpdateSelection(CyTableViewBase.CyHitTestInfo info, Keys modifierKeys)
        {
            if (info.Type == CyTableViewBase.CyHitTestType.None)
            {
                this.UnselectAll();
                this.m_shiftSelectFixedItem = null;
                return;
            }
            else if (info.Type == CyTableViewBase.CyHitTestType.Cell ||
                info.Type == CyTableViewBase.CyHitTestType.CellErrorIcon ||
                info.Type == CyTableViewBase.CyHitTestType.CellContents ||
                info.Type == CyTableViewBase.CyHitTestType.RowImage)
            {
                T hititem = GetHitItem(info);
                if (hititem.Selectable)
                {
                    // Keyboard navigation ignores modifiers and is treated as a plain move.
                    if (info.Source == CyTableViewBase.MouseOrigin.Keyboard)
                    {
                        modifierKeys = Keys.None;
                    }
                    switch (modifierKeys)
                    {
                        case Keys.Control:
                            // Control toggles the hit element and keeps the rest of the selection.
                            SetSelected(hititem, !hititem.Selected);
                            this.m_shiftSelectFixedItem = null;
                            break;
                        case Keys.Shift:
                            // On the first shift click with a selection, the anchor becomes the
                            // most recently added element. A range is built only on a later shift
                            // click.
                            if (this.m_shiftSelectFixedItem == null && Count > 0)
                            {
                                this.m_shiftSelectFixedItem = m_selectedItems[m_selectedItems.Count - 1];
                            }
                            else
                            {
                                List<T> toUnselect = new List<T>();
                                // Drops everything added after the anchor, which is the previous
                                // shift range. For example, with [X, A, r1, r2] and anchor A at
                                // index 1, r1 and r2 are unselected, while X and A stay. If the
                                // anchor is no longer in the list, IndexOf returns -1, so the loop
                                // starts at 0 and unselects everything.
                                for (int i = m_selectedItems.IndexOf(this.m_shiftSelectFixedItem) + 1; i < Count; i++)
                                {
                                    toUnselect.Add(m_selectedItems[i]);
                                }
                                this.SetSelected(toUnselect, false);
                            }
                            Rectangle selectRect;
                            if (this.m_shiftSelectFixedItem != null)
                            {
                                // Rectangle.Union gives the smallest rectangle that holds both
                                // bounds. For example, an anchor row at y 20–40 and a hit row at y
                                // 100–120 give y 20–120, which covers the rows in between. For
                                // cells, the result is a rectangular block.
                                selectRect = Rectangle.Union(this.m_shiftSelectFixedItem.ClientBounds(), hititem.ClientBounds());
                            }
                            else
                            {
                                selectRect = hititem.ClientBounds();
                            }
                            List<T> toSelect = new List<T>();
                            // Only visible, selectable elements that intersect the range rectangle
                            // are selected.
                            foreach (T elementInView in this.VisibleItemsToUser)
                            {
                                if (elementInView.Selectable && selectRect.IntersectsWith(elementInView.ClientBounds()))
                                {
                                    toSelect.Add(elementInView);
                                }
                            }
                            this.SetSelected(toSelect, true);
                            break;
                        case Keys.None:
                            // Moving with the keyboard onto an element that is already selected
                            // keeps the multi-selection as it is.
                            if (info.Source == CyTableViewBase.MouseOrigin.Keyboard)
                            {
                                if (m_selectedItems.Contains(hititem))
                                {
                                    break;
                                }
                            }
                            // A plain click or move replaces the whole selection with the hit
                            // element.
                            this.ReplaceSelectedItems(new T[] {hititem});
                            this.m_shiftSelectFixedItem = null;
                            break;
                    }
               }
            } else if (info.Type == CyTableViewBase.CyHitTestType.TopLeftHeader)
            {
                // A click on the top-left header selects everything through the subclass's
                // SelectAll.
                this.SelectAll();
                this.m_shiftSelectFixedItem = null;
            }
        }

        public abstract void SelectAll();

        protected abstract T GetHitItem(CyTableViewBase.CyHitTestInfo info);

        /// <summary>
        /// The candidate elements for a shift range.
        /// </summary>
        protected abstract IEnumerable<T> VisibleItemsToUser { get; }
    }

    public class CyTableViewCellSelector : CyTableViewElementSelector<CyTableViewCell>
    {
        protected override CyTableViewCell GetHitItem(CyTableViewBase.CyHitTestInfo info)
        {
            return info.Cell;
        }

        /// <summary>
        /// Returns the row that owns the selected cell, or an empty array when nothing is selected
        /// or the cell is a placeholder.
        /// </summary>
        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            if (this.SelectedItem != null && !this.SelectedItem.IsPlaceholder)
            {
                return new CyTableViewRow[] { this.SelectedItem.OwningRow };
            }
            return new CyTableViewRow[0];
        }

        /// <summary>
        /// Either 0 or 1, because this selector holds at most one cell.
        /// </summary>
        protected internal override int SelectedNonPlaceholderRowCount
        {
            get {
                if (this.SelectedItem == null || this.SelectedItem.IsPlaceholder)
                {
                    return 0;
                }
                return 1;
            
            }
        }
    }
    public class CyTableViewRowSelector : CyTableViewElementSelector<CyTableViewRow>
    {
        protected override CyTableViewRow GetHitItem(CyTableViewBase.CyHitTestInfo info)
        {
            return info.Row;
        }

        /// <summary>
        /// The selected row itself, unless it is a placeholder.
        /// </summary>
        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            if (this.SelectedItem != null && !this.SelectedItem.IsPlaceholder)
            {
                return new CyTableViewRow[] { this.SelectedItem };
            }
            return new CyTableViewRow[0];
        }

        protected internal override int SelectedNonPlaceholderRowCount
        {
            get
            {
                if (this.SelectedItem == null || this.SelectedItem.IsPlaceholder)
                {
                    return 0;
                }
                return 1;

            }
        }


        protected internal override void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            // A header click on a row that is not already selected makes the row's first cell the
            // current cell. The row must have at least one cell.
            if(e.Info.Type == CyTableViewBase.CyHitTestType.RowHeader && SelectedItem != e.Info.Row)
            {
                TableView.CurrentCell = e.Info.Row.Cells[0];
            }
            base.OnMouseClick(e, modifierKeys);
        }
    }

    public class CyTableViewMultiCellSelector : CyTableViewMultiElementSelector<CyTableViewCell>
    {
        protected override CyTableViewCell GetHitItem(CyTableViewBase.CyHitTestInfo info)
        {
            return info.Cell;
        }

        /// <summary>
        /// The set used for shift ranges and, when hidden rows cannot be selected, for SelectAll.
        /// </summary>
        protected override IEnumerable<CyTableViewCell> VisibleItemsToUser
        {
            get
            {
                return TableView.GetAllCells(CyTableViewStates.Visible , CyTableViewStates.AncestorCollapsed );
            }
        }

        public override void SelectAll()
        {
            // When hidden rows may be selected, every cell is selected. Otherwise only the cells
            // from VisibleItemsToUser are. Cells that are already selected are not added twice.
            if (TableView.AllowSelectionOfHiddenRows)
            {
                SetSelected(TableView.GetAllCells(), true);
            }
            else
            {
                this.SetSelected(VisibleItemsToUser, true);
            }
        }

        /// <summary>
        /// Distinct owning rows, in the order each is first seen. For example, cells (r1,c1),
        /// (r1,c2), (r2,c1) give [r1, r2]. Placeholder cells add no row.
        /// </summary>
        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            List<CyTableViewRow> ret = new List<CyTableViewRow>();
            foreach (CyTableViewCell cell in this.SelectedItems)
            {
                if (!cell.IsPlaceholder && !ret.Contains(cell.OwningRow))
                {
                    ret.Add(cell.OwningRow);
                }
            }
            return ret;
        }

        protected internal override int SelectedNonPlaceholderRowCount
        {
            get 
            {
                // Builds the distinct row list and counts it.
                List<CyTableViewRow> ret = new List<CyTableViewRow>(GetSelectedRows());
                return ret.Count;
            }
        }
    }
    public class CyTableViewMultiRowSelector : CyTableViewMultiElementSelector<CyTableViewRow>
    {
        protected override CyTableViewRow GetHitItem(CyTableViewBase.CyHitTestInfo info)
        {
            return info.Row;
        }

        protected override IEnumerable<CyTableViewRow> VisibleItemsToUser
        {
            get
            {
                return TableView.GetAllRows(CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed);
            }
        }
        public override void SelectAll()
        {
            if (TableView.AllowSelectionOfHiddenRows)
            {
                SetSelected(TableView.GetAllRows(), true);
            }
            else
            {
                this.SetSelected(VisibleItemsToUser, true);
            }
        }

        /// <summary>
        /// A lazy iterator. SelectedItems takes its copy when enumeration begins, so the result
        /// reflects the selection at that moment.
        /// </summary>
        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            foreach (CyTableViewRow row in this.SelectedItems)
            {
                if (!row.IsPlaceholder)
                {
                    yield return row;
                }
            }
        }

        protected internal override int SelectedNonPlaceholderRowCount
        {
            get 
            {
                // Runs the lazy sequence to completion in order to count the non-placeholder rows.
                List<CyTableViewRow> ret = new List<CyTableViewRow>(GetSelectedRows());
                return ret.Count;
            }
        }

        protected internal override void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            // The current cell moves unless the clicked row is the only selected row. For example,
            // with rows A and B selected, clicking A's header still moves it, because Count is 2.
            if (e.Info.Type == CyTableViewBase.CyHitTestType.RowHeader)
            {
                bool toUpdate = true;
                if(this.Count == 1)
                {
                    IEnumerator<CyTableViewRow> enumer = SelectedItems.GetEnumerator();
                    enumer.MoveNext();
                    if(enumer.Current == e.Info.Row)
                    {
                        toUpdate = false;
                    }
                }
                if(toUpdate)
                {
                    TableView.CurrentCell = e.Info.Row.Cells[0];
                }
            }
            base.OnMouseClick(e, modifierKeys);
        }
    }
    /// <summary>
    /// Forwards every selector call to m_realSelector. That is a single-row selector until
    /// SwitchToMultiLineMode replaces it with a multi-row one. Members tied to one mode return null
    /// or do nothing in the other mode.
    /// </summary>
    public class CyTableViewSingleAndMultiRowSelector : CyTableViewSelector
    {
        private CyTableViewSelector m_realSelector;

        /// <summary>
        /// The table view is also stored in m_tableView so that SwitchToMultiLineMode can attach it
        /// to the replacement selector.
        /// </summary>
        internal override CyTableViewBase TableView
        {
            get
            {
                return m_realSelector.TableView;
            }
            set
            {
                m_realSelector.TableView = value;
                this.m_tableView = value;
            }
        }

        public CyTableViewSingleAndMultiRowSelector()
        {
            m_realSelector = new CyTableViewRowSelector();
        }
        protected internal override void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo)
        {
            m_realSelector.OnCurrentCellChanged(hitTestInfo);
        }

        protected internal override void InvalidateSelection()
        {
            m_realSelector.InvalidateSelection();
        }

        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            return m_realSelector.GetSelectedRows();
        }

        protected internal override int SelectedNonPlaceholderRowCount
        {
            get { return m_realSelector.SelectedNonPlaceholderRowCount; }
        }


        protected internal override void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            m_realSelector.OnMouseClick(e, modifierKeys);
        }

        #region CyTableViewRowSelector methods
        /// <summary>
        /// Returns null and ignores assignments once the wrapper is in multi-row mode.
        /// </summary>
        public CyTableViewRow SelectedItem
        {
            get
            {
                if (m_realSelector is CyTableViewRowSelector)
                {
                    return ((CyTableViewRowSelector)m_realSelector).SelectedItem;
                }
                return null;
            }
            set
            {
                if (m_realSelector is CyTableViewRowSelector)
                {
                    ((CyTableViewRowSelector)m_realSelector).SelectedItem = value;
                }
            }
        }

        /// <summary>
        /// Handlers attach to the current single-row selector. Handlers added before a switch stay
        /// on the discarded selector, and handlers added after a switch are dropped.
        /// </summary>
        public event EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>> SelectionChanged
        {
            add
            {
                if (m_realSelector is CyTableViewRowSelector)
                {
                    ((CyTableViewRowSelector)m_realSelector).SelectionChanged += value;
                }
            }
            remove
            {
                if (m_realSelector is CyTableViewRowSelector)
                {
                    ((CyTableViewRowSelector)m_realSelector).SelectionChanged -= value;
                }
            }
        }
        #endregion

        #region CyTableViewMultiRowSelector methods
        /// <summary>
        /// Attaches only after the switch to multi-row mode. A subscription made before the switch
        /// is dropped.
        /// </summary>
        public event EventHandler<CyTableViewMultiSelectionEventArgs<CyTableViewRow>> SelectionChangedMultiRow
        {
            add
            {
                if (m_realSelector is CyTableViewMultiRowSelector)
                {
                    ((CyTableViewMultiRowSelector)m_realSelector).SelectionChanged += value;
                }
            }
            remove
            {
                if (m_realSelector is CyTableViewMultiRowSelector)
                {
                    ((CyTableViewMultiRowSelector)m_realSelector).SelectionChanged -= value;
                }
            }
        }

        /// <summary>
        /// Null in single-row mode, not an empty sequence.
        /// </summary>
        public IEnumerable<CyTableViewRow> SelectedItems
        {
            get 
            {
                if (m_realSelector is CyTableViewMultiRowSelector)
                {
                    return ((CyTableViewMultiRowSelector)m_realSelector).SelectedItems;
                }
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Clears the old row's flag and redraws it directly, with no selection events. The new
        /// multi-row selector starts empty, and the table view is attached to it before it is used.
        /// </summary>
        public void SwitchToMultiLineMode()
        {
            CyTableViewRow oldRow = this.SelectedItem;
            if (oldRow != null)
            {
                oldRow.Selected = false;
                this.TableView.Invalidate(oldRow);
            }
            this.m_realSelector = new CyTableViewMultiRowSelector();
            this.m_realSelector.TableView = this.m_tableView;
        }
    }
}
