using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A <code>CyTableViewSelector</code> manages the selection state of the table.
    /// </summary>
    public abstract class CyTableViewSelector
    {
        protected CyTableViewBase m_tableView;

        #region properties
        /// <summary>
        /// the table that this selection applies to.
        /// </summary>
        internal virtual CyTableViewBase TableView
        {
            get { return m_tableView; }
            set { m_tableView = value; }
        }
        #endregion

        #region event handling from TableView
        // these are basically dispatched to us from the table
        protected internal void OnEnter(EventArgs e)
        {
            ZalroVio.SuppressUnused(e);
            InvalidateSelection();
        }
        protected internal void OnLeave(EventArgs e)
        {
            ZalroVio.SuppressUnused(e);
            InvalidateSelection();
        }
        protected internal void OnLostFocus(EventArgs e)
        {
            ZalroVio.SuppressUnused(e);
            InvalidateSelection();
        }
        protected internal void OnGotFocus(EventArgs e)
        {
            ZalroVio.SuppressUnused(e);
            InvalidateSelection();
        }
        /// <summary>
        /// Does nothing by default; selectors that react to clicks override it.
        /// </summary>
        protected internal virtual void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
        }
        #endregion event handling from TableView

        // when the current row changes, let us know (for RowSelect selection mode)
        protected internal abstract void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo);

        /// <summary>
        /// Called when the table asks the selection to be repainted.
        /// </summary>
        protected internal abstract void InvalidateSelection();

        /// <summary>
        /// Must return a sequence, even an empty one, never null.
        /// </summary>
        protected internal abstract IEnumerable<CyTableViewRow> GetSelectedRows();

        protected internal abstract int SelectedNonPlaceholderRowCount { get; }
    }
}
