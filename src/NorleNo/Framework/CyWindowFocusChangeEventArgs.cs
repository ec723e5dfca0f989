/*
 * Carries the two tabbed MDI windows in a focus change, the one that lost focus and the one that
 * gained it, as read-only values fixed at construction.
 */
using System;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;

namespace NorleNo.Framework
{
    public class CyWindowFocusChangeEventArgs : EventArgs
    {
        private TabbedMdiWindow m_prev;
        private TabbedMdiWindow m_current;

        public TabbedMdiWindow LastFocusedWindow
        {
            get { return m_prev; }
        }

        public TabbedMdiWindow WindowThatGotFocus
        {
            get { return m_current; }
        }

        /// <summary>
        /// Neither argument is checked, so either property returns null if null was passed in.
        /// </summary>
        public CyWindowFocusChangeEventArgs(TabbedMdiWindow previouslyFocused, TabbedMdiWindow currentlyFocused)
        {
            m_prev = previouslyFocused;
            m_current = currentlyFocused;
        }
    }
}
