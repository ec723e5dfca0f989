using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Defines the data for a cancelable multiselection event.
    /// </summary>
    public class CyTableViewMultiSelectionCancelEventArgs<T> : System.ComponentModel.CancelEventArgs
        where T : CyTableViewElement
    {
        /// <summary>
        /// The items that were clicked on
        /// </summary>
        protected IEnumerable<T> SelectedItems { get; private set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">the items clicked</param>
        public CyTableViewMultiSelectionCancelEventArgs(IEnumerable<T> item)
        {
            SelectedItems = item;
        }
    }
    /// <summary>
    /// Defines the data for a multiselection change event.
    /// </summary>
    public class CyTableViewMultiSelectionEventArgs<T> : EventArgs where T : CyTableViewElement
    {
        /// <summary>
        /// The items that were selected before
        /// </summary>
        public IEnumerable<T> PreviousSelectedItems { get; private set; }
        /// <summary>
        /// The items that are currently selected
        /// </summary>
        public IEnumerable<T> CurrentSelectedItems { get; private set; }
        /// <summary>
        /// The subset of the items that are changing their state from their current state
        /// </summary>
        public IEnumerable<T> ItemsChanged { get; private set; }
        /// <summary>
        /// If true, the items passed in ItemsChanged are being selected,
        /// if false the items in ItemsChanged are being deselected.
        /// </summary>
        public bool ItemsSelected { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="prevItems">the items previously selected</param>
        /// <param name="currentItems">the items currently selected</param>
        /// <param name="itemsChanged">the items that changed their state from before</param>
        /// <param name="selectedStateChangedTo">whether the changed items state changed to selected or not</param>
        public CyTableViewMultiSelectionEventArgs(
            IEnumerable<T> prevItems,
            IEnumerable<T> currentItems,
            IEnumerable<T> itemsChanged,
            bool selectedStateChangedTo)
        {
            PreviousSelectedItems = prevItems;
            CurrentSelectedItems = currentItems;
            ItemsChanged = itemsChanged;
            ItemsSelected = selectedStateChangedTo;
        }
    }
}
