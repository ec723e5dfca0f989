using System;
using System.Linq;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewRowSelectState : CyTableViewNoSelectionState
    {
        #region Private Constructor

        /// <summary>
        /// A private constructor.  Called when creating a selection state.
        /// </summary>
        private CyTableViewRowSelectState(CyTableView<CyTableViewRowSelector> table)
            : base(table)
        {
            SelectedRowId = GetSelectedRowId(table);
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Gets or sets the Id of the row that was selected.
        /// </summary>
        private string SelectedRowId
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
        public static CyTableViewRowSelectState Save(CyTableView<CyTableViewRowSelector> table)
        {
            CyTableViewRowSelectState state = new CyTableViewRowSelectState(table);

            return state;
        }

        /// <summary>
        /// Restore the state of the model.
        /// </summary>
        /// <param name="table">Table to restore.</param>
        /// <remarks>Suspends bounds updates of table and resumes at the end of the method.</remarks>
        public void Restore(CyTableView<CyTableViewRowSelector> table)
        {
            if (!table.BoundsUpdatesSuspended)
            {
                table.SuspendBoundsUpdates();
            }

            // The selection is set before RestoreBase, so it is applied while bounds updates are
            // still suspended and before expansion and scrolling are restored.
            SetSelectedRow(table);

            this.RestoreBase(table);
        }

        #endregion

        #region Private State Save Methods

        /// <summary>
        /// Get the id of the currently selected row.
        /// </summary>
        /// <param name="table">Table to get current selection from.</param>
        /// <returns>Id of selected row.</returns>
        private String GetSelectedRowId(CyTableView<CyTableViewRowSelector> table)
        {
            // Captures one id from the current SelectedItem. Whatever MakeId returns for an empty
            // selection is what gets compared on restore.
            string id = table.MakeId(table.Selection.SelectedItem);
            return id;
        }

        #endregion

        #region Private State Restore Methods

        /// <summary>
        /// Find the row that was saved and make it selected.
        /// </summary>
        /// <param name="table">Table to find corresponding row and make it selected.</param>
        private void SetSelectedRow(CyTableView<CyTableViewRowSelector> table)
        {
            // If no row matches the saved id, row stays null and that null is assigned to the
            // selection.
            CyTableViewRow row = null;

            foreach (CyTableViewRow testRow in table.GetAllRows())
            {
                if (table.MakeId(testRow) == SelectedRowId)
                {
                    row = testRow;
                    break;
                }
            }

            // The first row whose id matches wins, so when ids repeat, later rows with the same id
            // are never selected.
            table.Selection.SelectedItem = row;
        }

        #endregion
    }
}
