using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Defines a table that has no selection.
    /// </summary>
    public class CyTableViewNoSelect : CyTableViewSelector
    {
        /// <summary>
        /// OnCurrentCellChanged - does nothing.
        /// </summary>
        /// <param name="hitTestInfo">hit information</param>
        protected internal override void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo)
        {
        }

        /// <summary>
        /// InvalidateSelection - does nothing.
        /// </summary>
        protected internal override void InvalidateSelection()
        {
        }

        /// <summary>
        /// GetSelectedRows - returns an empty array
        /// </summary>
        /// <returns>empy array</returns>
        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            // A fresh empty array, so callers can enumerate it without a null check.
            return new CyTableViewRow[0];
        }

        /// <summary>
        /// SelectedNonPlaceholderRowCount - always zero
        /// </summary>
        protected internal override int SelectedNonPlaceholderRowCount
        {
            get { return 0; }
        }
    }
}
