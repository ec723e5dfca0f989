/*
 * Event data for margin indicators; the cancelable subclass adds a Cancel flag that handlers can
 * set for the raiser to read.
 */
using System;


namespace NorleNo.Framework
{
    public class CyMarginIndicatorEventArgs : EventArgs
    {
        private ICyMarginIndicator m_indicator;

        public ICyMarginIndicator Indicator
        {
            get { return m_indicator; }
        }

        public CyMarginIndicatorEventArgs(ICyMarginIndicator indicator)
        {
            m_indicator = indicator;
        }
    }

    public class CyCancelableMarginIndicatorEventArgs : CyMarginIndicatorEventArgs
    {
        private bool m_cancel;

        public bool Cancel
        {
            get { return m_cancel;  }
            set {m_cancel = value;  }
        }

        public CyCancelableMarginIndicatorEventArgs(ICyMarginIndicator indicator) : 
            base(indicator)
        {
            // Starts false; handlers sharing one args instance can overwrite each other's value.
            m_cancel = false;
        }
    }
}
