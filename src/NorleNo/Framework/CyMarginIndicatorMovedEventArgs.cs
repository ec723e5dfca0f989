using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// Event args used for Moved and Moving events on margin indicators
    /// </summary>
    public class CyMarginIndicatorMovedEventArgs : CyMarginIndicatorEventArgs
    {
        #region Members
        /// <summary>
        /// Line numbers are passed through unchecked; the same value may appear in both.
        /// </summary>
        int m_prevLine;
        int m_currentLine;
        #endregion

        #region Properties
        #region Public
        /// <summary>
        /// Gets the previous line this margin indicator was located at.
        /// </summary>
        public int PreviousLine
        {
            get
            {
                return m_prevLine;
            }
        }

        /// <summary>
        /// Gets the current line this margin indicator is located at
        /// </summary>
        public int CurrentLine
        {
            get
            {
                return m_currentLine;
            }
        }
        #endregion
        #region Private
        #endregion
        #endregion

        #region Public
        /// <summary>
        /// Create this EventArgs
        /// </summary>
        /// <param name="indicator">ICyMarginIndicator the indicator that is moving</param>
        /// <param name="prevLine">the previous line this margin indicator is located at.</param>
        /// <param name="currentLine">The current line the margin indicator is located at</param>
        public CyMarginIndicatorMovedEventArgs(ICyMarginIndicator indicator, int prevLine, int currentLine)
            : base(indicator)
        {
            m_prevLine = prevLine;
            m_currentLine = currentLine;
        }
        #endregion
    }

    /// <summary>
    /// MarginIndicatorEventArgs associated with MarginIndicatorMoving
    /// 
    /// This is needed in order to give user's the ability to abort the move...
    /// </summary>
    public class CyMarginIndicatorMovingEventArgs : CyMarginIndicatorMovedEventArgs
    {
        #region Members
        bool m_cancel;
        #endregion
        #region Properties
        #region Public
        /// <summary>
        /// Whether or not to cancel the event
        /// </summary>
        public bool Cancel
        {
            get
            {
                return m_cancel;
            }
            set
            {
                m_cancel = value;
            }
        }
        #endregion
        #endregion
        #region Public
        /// <summary>
        /// Create the event args
        /// </summary>
        /// <param name="indicator">the margin indicator</param>
        /// <param name="prevLine">the previous line it was on</param>
        /// <param name="currentLine">the current line it is moving to</param>
        public CyMarginIndicatorMovingEventArgs(ICyMarginIndicator indicator, int prevLine, int currentLine)
            : base(indicator, prevLine, currentLine)
        {
            // Moves proceed unless a handler sets Cancel.
            m_cancel = false;
        }
        #endregion
    }
}
