/*
 * Keeps one selected element of type T and raises a cancellable SelectionChanging before each
 * change and SelectionChanged after it. When the table reports a new current cell, UpdateSelection
 * turns the hit test into an element through the abstract GetHitItem and assigns it to
 * SelectedItem. That setter clears the old element's Selected flag, sets the new one's, and
 * invalidates both so they repaint with selection colours. The row variant selects the hit row and
 * reports at most one selected row, leaving out placeholders. On a row header click it moves the
 * current cell to that row's first cell before the base click handling runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Toolkit.TableView_v1
{
    public abstract class CyTableViewElementSelector<T> : CyTableViewSelector
        where T : CyTableViewElement 
    {
        public event EventHandler<CyTableViewSelectionEventArgs< T>> SelectionChanged;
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

        private T m_selectedItem = null;
        public T SelectedItem
        {
            get
            {
                return m_selectedItem;
            }
            set
            {
                // SelectionChanging is raised even when the value equals the current selection or
                // is not selectable. If a handler sets Cancel, nothing changes and
                // SelectionChanged is not raised.
                CyTableViewSelectionCancelEventArgs<T> et = new CyTableViewSelectionCancelEventArgs<T>(value);
                OnSelectionChanging(et);
                if (et.Cancel)
                {
                    return;
                }
                T oldSelection = this.SelectedItem;
                // Null always clears the selection. A non-null element whose Selectable is false
                // is ignored without notice, so the old selection stays and no SelectionChanged
                // follows.
                if(value == null || value.Selectable)
                {
                    if (m_selectedItem != null)
                    {
                        m_selectedItem.Selected = false;
                        // Repainting matters because the element's colour methods read Selected,
                        // so the old element would otherwise keep its selection colours.
                        this.TableView.Invalidate(m_selectedItem);
                    }
                    m_selectedItem = value;
                    if (m_selectedItem != null)
                    {
                        m_selectedItem.Selected = true;
                        this.TableView.Invalidate(m_selectedItem);
                    }
                    // oldSelection was read before the assignment, so the event arguments carry
                    // both the previous and the new element.
                    OnSelectionChanged(new CyTableViewSelectionEventArgs<T>(oldSelection, this.SelectedItem));
                }
            }
        }

        protected internal override void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo)
        {
            this.UpdateSelection(hitTestInfo);
        }

        protected virtual void UpdateSelection(CyTableViewBase.CyHitTestInfo info)
        {
            // A hit on nothing clears the selection. Hit types outside the listed cell and
            // row-image kinds, such as headers, leave it unchanged.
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

        protected internal override void InvalidateSelection()
        {
            if (SelectedItem != null)
            {
                this.TableView.Invalidate(this.SelectedItem);
            }
        }

        protected abstract T GetHitItem(CyTableViewBase.CyHitTestInfo info);
    }

    public class CyTableViewRowSelector : CyTableViewElementSelector<CyTableViewRow>
    {
        protected override CyTableViewRow GetHitItem(CyTableViewBase.CyHitTestInfo info)
        {
            return info.Row;
        }

        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            // A placeholder row can still be SelectedItem, but it is left out of the rows reported
            // here and of the count below.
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
            // This runs only when the clicked header's row differs from the current selection.
            // Cells[0] expects the row to have at least one cell.
            if(e.Info.Type == CyTableViewBase.CyHitTestType.RowHeader && SelectedItem != e.Info.Row)
            {
                TableView.CurrentCell = e.Info.Row.Cells[0];
            }
            base.OnMouseClick(e, modifierKeys);
        }
    }

}
