/*
 * Base table view that applies shared display defaults and lets callers batch changes to the
 * table. Init fills the parent, hides row headers, blocks user row deletion and pads cells and
 * headers, and column setup is left to subclasses. Between SuspendUpdates and ResumeUpdates,
 * layout and bounds updates are paused and UpdateSort only records that a sort was asked for.
 * ResumeUpdates then runs that sort once.
 */
using System;

using NorleNo.Common.Base.Controls;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    public abstract class CyDWRTV : CyTableView<CyTableViewSingleAndMultiRowSelector>
    {
        #region Constructors
        /// <summary>
        /// Both constructors run Init, so every instance gets the same defaults.
        /// </summary>
        protected CyDWRTV() 
        {
        	Init();
        }

        protected CyDWRTV(CyTableViewContextMenuDisplayer contextMenuDisplayer) : base(contextMenuDisplayer)
        {
        	Init();
        }

        private void Init()
        {
            Dock = System.Windows.Forms.DockStyle.Fill;
            RowHeadersVisible = false;
            AllowUserToDeleteRows = false;
            CurrentCellRequired = false;
            DefaultCellStyle.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            DefaultColumnHeadersStyle.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
        }
        #endregion

        #region Required methods
        public abstract void SetupColumns();
        #endregion

        #region Update/Suspension methods
        public void SuspendUpdates()
        {
            SuspendLayout();
            SuspendBoundsUpdates();
            m_updatesSuspended = true;
        }

        public void ResumeUpdates()
        {
            // Layout resumes before the pending sort, so the sort runs on a live layout.
            ResumeLayout();
            ResumeBoundsUpdates();
            m_updatesSuspended = false;
            
            if (m_callToSortPending)
            {
                UpdateSort();
                m_callToSortPending = false;
            }
        }

        public bool UpdatesCurrentlySuspended
        {
        	get { return m_updatesSuspended; }
        }

        /// <summary>
        /// Sort requests made while updates are suspended collapse into one deferred sort.
        /// </summary>
        protected void UpdateSort()
        {
        	if (m_updatesSuspended)
        	{
        		m_callToSortPending = true;
        		return;
        	}
        	
            // An empty table is never sorted.
            if (Rows.Count > 0)
            {
                PerformSort();
            }
        }

        protected virtual void PerformSort()
        {
            // Re-applies the column and order already chosen; with no sorted column nothing
            // happens.
            if (SortedColumn != null)
            {
                Sort(SortedColumn, SortOrder);
                if (CurrentCell != null && !CurrentCell.Displayed)
                {
                    try
                    {
                        // Keeps the current cell visible after the sort moves it; scrolling errors
                        // are ignored.
                        EnsureCurrentCellVisible(CyScrollPosition.None);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        #endregion
        #region Fields
        private bool m_updatesSuspended;
        private bool m_callToSortPending;
        #endregion
    }
}
