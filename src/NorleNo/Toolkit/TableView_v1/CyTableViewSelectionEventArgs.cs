using System;

namespace NorleNo.Toolkit.TableView_v1
{
    /// <summary>
    /// Defines the data for a cancelable selection event.
    /// </summary>
    public class CyTableViewSelectionCancelEventArgs<T> : System.ComponentModel.CancelEventArgs
        where T : CyTableViewElement
    {
        /// <summary>
        /// The item that was clicked on
        /// </summary>
        public T SelectedItem { get; private set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">the item clicked</param>
        public CyTableViewSelectionCancelEventArgs(T item)
            : base()
        {
            SelectedItem = item;
        }
    }
    /// <summary>
    /// Defines the data for a selection change event.
    /// </summary>
    public class CyTableViewSelectionEventArgs<T> : EventArgs where T : CyTableViewElement
    {
        /// <summary>
        /// The item that was selected before
        /// </summary>
        public T PreviousSelectedItem { get; private set; }
        /// <summary>
        /// The item that is currently selected
        /// </summary>
        public T CurrentSelectedItem { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="prevItem">the item previously selected</param>
        /// <param name="currentItem">the item currently selected</param>
        public CyTableViewSelectionEventArgs( T prevItem, T currentItem)
        {
            PreviousSelectedItem = prevItem;
            CurrentSelectedItem = currentItem;
        }
    }
}
