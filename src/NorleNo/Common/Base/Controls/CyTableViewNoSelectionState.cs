using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// State file for CyTableView control.  Does not cover selection state.
    /// Use this state when the control will have no selection.
    /// </summary>
    public class CyTableViewNoSelectionState
    {
        #region Private Properties

        private List<string> ExpandedRowIds
        {
            get;
            set;
        }

        private List<string> DisplayedRowIds
        {
            get;
            set;
        }

        #endregion

        #region Public Restore Methods

        /// <summary>
        /// A protected constructor.  Forces inheritance and
        /// a call to base within any inherited constructor.
        /// </summary>
        protected CyTableViewNoSelectionState(CyTableViewBase table)
        {
            // Ids are taken through table.MakeId, so restore can only match rows whose MakeId
            // result is unchanged since the save.
            ExpandedRowIds = GetExpandedRowIds(table);
            DisplayedRowIds = GetDisplayedRowIds(table);
        }

        /// <summary>
        /// Static method to save the current state of the model.
        /// </summary>
        /// <param name="table">CyTableViewBase to save state of.</param>
        /// <returns>A variable containing the current state of the model.</returns>
        public static CyTableViewNoSelectionState Save(CyTableViewBase table)
        {
            CyTableViewNoSelectionState state = new CyTableViewNoSelectionState(table);

            return state;
        }

        /// <summary>
        /// Restore the state of the model.
        /// </summary>
        /// <param name="table">Table to restore.</param>
        /// <remarks>Suspends bounds updates of table and resumes at the end of the method.</remarks>
        public void Restore(CyTableViewBase table)
        {
            // Restore only suspends when the table is not already suspended, but RestoreBase
            // always resumes. A caller that suspended beforehand therefore gets resumed here.
            if (!table.BoundsUpdatesSuspended)
            {
                table.SuspendBoundsUpdates();
            }

            RestoreBase(table);
        }

        #endregion

        #region Protected Restore Methods

        /// <summary>
        /// Restore the base state of the model.
        /// </summary>
        /// <param name="table">Table to restore.</param>
        protected void RestoreBase(CyTableViewBase table)
        {
            // Expansion is applied while bounds updates are suspended, and the viewport is set
            // only after resuming. Scrolling before resuming could use stale row bounds.
            SetExpandedRows(table);

            table.ResumeBoundsUpdates();
            SetViewport(table);
        }

        #endregion

        #region Private State Save Methods

        /// <summary>
        /// Find the Ids of all currently expanded rows in the table.
        /// </summary>
        /// <param name="table">Table containing rows.</param>
        /// <returns>List of ids.</returns>
        private static List<string> GetExpandedRowIds(CyTableViewBase table)
        {
            List<string> expandedIds = new List<string>();

            foreach (CyTableViewRow row in table.GetAllRows())
            {
                if (row.Expanded)
                {
                    expandedIds.Add(table.MakeId(row));
                }
            }

            return expandedIds;
        }

        #endregion

        #region Private State Restore Methods

        /// <summary>
        /// Set the expanded rows to match the ids stored in ExpandedIds.
        /// </summary>
        /// <param name="tableView">Table to set expanded rows of.</param>
        private void SetExpandedRows(CyTableViewBase tableView)
        {
            string id;

            // Every row is visited, so rows that are absent from the saved list are collapsed, not
            // left as they were. A row whose id appears more than once follows the list for each
            // copy.
            foreach (CyTableViewRow row in tableView.GetAllRows())
            {
                id = tableView.MakeId(row);

                if (ExpandedRowIds.Contains(id))
                {
                    row.Expanded = true;
                }
                else
                {
                    row.Expanded = false;
                }

            }
        }

        #endregion

        #region Private Viewport Methods

        /// <summary>
        /// Find all currently displayed rows in the given table.
        /// </summary>
        /// <param name="table">Table to displayed rows in.</param>
        /// <returns>List of ids of all displayed rows.</returns>
        private List<string> GetDisplayedRowIds(CyTableViewBase table)
        {
            List<string> displayedIds = new List<string>();

            foreach (CyTableViewRow row in table.GetAllRows())
            {
                if (row.Displayed)
                {
                    displayedIds.Add(table.MakeId(row));
                }
            }

            return displayedIds;
        }

        /// <summary>
        /// Set the viewport of the given table based on any 
        /// row in DisplayedRowIds.
        /// </summary>
        /// <param name="table">Table to set Viewport of.</param>
        private void SetViewport(CyTableViewBase table)
        {
            // Scrolls to the first row in GetAllRows order whose id was displayed at save time. If
            // none of those ids exist any more, the view is left unchanged.
            foreach (CyTableViewRow row in table.GetAllRows())
            {
                if (DisplayedRowIds.Contains(table.MakeId(row)))
                {
                    table.ScrollToLeft(row);
                    break;
                }
            }
        }

        #endregion
    }
}
