using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewMultiRowSelectState : CyTableViewNoSelectionState
    {
        #region Private Constructor

        /// <summary>
        /// A private constructor.  Called when creating a selection state.
        /// </summary>
        private CyTableViewMultiRowSelectState(CyTableView<CyTableViewMultiRowSelector> table)
            : base(table)
        {
            SelectedRowIds = GetSelectedRowIds(table);
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Gets or sets the Ids of the rows that were selected.
        /// </summary>
        private List<string> SelectedRowIds
        {
            get;
            set;
        }

        #endregion

        #region Public Restore Methods

        /// <summary>
        /// Static method to save the current state of the model.
        /// </summary>
        /// <param name="table">CyTableViewBase to save state of.</param>
        /// <returns>A variable containing the current state of the model.</returns>
        public static CyTableViewMultiRowSelectState Save(CyTableView<CyTableViewMultiRowSelector> table)
        {
            CyTableViewMultiRowSelectState state = new CyTableViewMultiRowSelectState(table);

            return state;
        }

        /// <summary>
        /// Restore the state of the model.
        /// </summary>
        /// <param name="table">Table to restore.</param>
        /// <remarks>Suspends bounds updates of table and resumes at the end of the method.</remarks>
        public void Restore(CyTableView<CyTableViewMultiRowSelector> table)
        {
            if (!table.BoundsUpdatesSuspended)
            {
                table.SuspendBoundsUpdates();
            }

            // Selection is replaced while updates are suspended, ahead of RestoreBase, which then
            // resumes bounds updates and scrolls.
            SetSelectedRows(table);

            this.RestoreBase(table);
        }

        #endregion

        #region Private State Save Methods

        /// <summary>
        /// Get the id of the currently selected rows.
        /// </summary>
        /// <param name="table">Table to get current selection from.</param>
        /// <returns>Id of selected rows.</returns>
        private List<string> GetSelectedRowIds(CyTableView<CyTableViewMultiRowSelector> table)
        {
            List<string> selectedIds = new List<string>();

            // Ids are stored in the order SelectedItems yields them, and that order is kept when
            // the selection is rebuilt.
            foreach (CyTableViewRow row in table.Selection.SelectedItems)
            {
                selectedIds.Add(table.MakeId(row));
            }

            return selectedIds;
        }

        #endregion

        #region Private State Restore Methods

        /// <summary>
        /// Find the row that was saved and make it selected.
        /// </summary>
        /// <param name="table">Table to find corresponding row and make it selected.</param>
        private void SetSelectedRows(CyTableView<CyTableViewMultiRowSelector> table)
        {
            // Saved ids with no matching row are dropped. Each id selects only the first matching
            // row in GetAllRows order, and one id saved twice adds that row twice.
            List<CyTableViewRow> selectedRows = new List<CyTableViewRow>();

            // The search runs over every row for each saved id, so the cost grows with the product
            // of selected ids and total rows.
            foreach (string id in SelectedRowIds)
            {
                foreach (CyTableViewRow row in table.GetAllRows())
                {
                    if (table.MakeId(row) == id)
                    {
                        selectedRows.Add(row);
                        break;
                    }
                }
            }

            // Replaces the whole selection in one call, so anything selected before the restore
            // and not in the saved list ends up unselected.
            table.Selection.ReplaceSelectedItems(selectedRows);
        }

        #endregion
    }
}
