/*
 * Event data with a Handled flag that starts false; the text edit box stops its default Enter key
 * handling when a subscriber sets it true.
 */
using System;

namespace NorleNo.Common.GdeGfxlib
{
    public class CyHandlableEventArgs : EventArgs
    {
        bool m_handled;
        public bool Handled
        {
            get
            {
                return m_handled;
            }
            set
            {
                m_handled = value;
            }
        }

        public CyHandlableEventArgs()
        {
            m_handled = false;
        }
    }
}
