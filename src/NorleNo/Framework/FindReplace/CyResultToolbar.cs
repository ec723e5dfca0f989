/*
 * Wraps a tool strip of five image-only buttons for stepping through find results: go to the
 * current line, go to the previous or next line, clear all, and stop a background search. The
 * caller supplies every click handler to the constructor and later switches buttons on or off
 * through write-only properties. The toolbar itself keeps no state.
 */
using System;
using System.Windows.Forms;
using NorleNo.Framework;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// Has the same signature as EventHandler, so the constructor can wrap each listener in an
    /// EventHandler.
    /// </summary>
    public delegate void EventListener (object sender, EventArgs e);
    public partial class CyResultToolbar : UserControl
    {
        #region Constructor/Destructor

        /// <summary>
        /// Leaves the buttons with no click handlers and no tooltips.
        /// </summary>
        public CyResultToolbar()
        {
            InitializeComponent();
        }

        public CyResultToolbar(EventListener currentLine,
                               EventListener previousLine,
                               EventListener nextLine,
                               EventListener clearAll,
                               EventListener stopSearch)
        {
            InitializeComponent();

            m_currentLineButton.Click += new EventHandler (currentLine);
            m_previousLineButton.Click += new EventHandler(previousLine);
            m_nextLineButton.Click += new EventHandler(nextLine);
            m_clearAllButton.Click += new EventHandler(clearAll);
            m_stopBackgroundOpButton.Click += new EventHandler(stopSearch);
            // The buttons show only images, so these resource tooltips are the only text a user
            // sees.
            m_currentLineButton.ToolTipText = NorleNo.Framework.Resource1.FRCurrentLine;
            m_previousLineButton.ToolTipText = NorleNo.Framework.Resource1.FRPreviousLine;
            m_nextLineButton.ToolTipText = NorleNo.Framework.Resource1.FRNextLine;
            m_clearAllButton.ToolTipText = NorleNo.Framework.Resource1.FRCLearAll;
            m_stopBackgroundOpButton.ToolTipText = NorleNo.Framework.Resource1.FRStopBackground;
        } // end of constructor


        #endregion // Constructor/Destructor

        #region Properties

        /// <summary>
        /// These properties are write-only, so callers must track button state themselves.
        /// </summary>
        public bool CurrentLineEnabled
        {
            set { m_currentLineButton.Enabled = value; }
        }

        public bool PreviousLineEnabled
        {
            set { m_previousLineButton.Enabled = value; }
        }

        public bool NextLineEnabled
        {
            set { m_nextLineButton.Enabled = value; }
        }

        public bool ClearAllEnabled
        {
            set { m_clearAllButton.Enabled = value; }
        }

        public bool StopSearchOpEnabled
        {
            set { m_stopBackgroundOpButton.Enabled = value; }
        }
        #endregion // Properties
    }
} // end of namespace NorleNo.Framework.FindReplace
