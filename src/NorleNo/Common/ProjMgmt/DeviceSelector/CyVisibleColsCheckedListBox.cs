/*
 * Lists the table's columns as check boxes that toggle their visibility. Hidden columns start
 * unchecked and visible ones checked; visible columns with a filter start indeterminate, with a
 * "Filtered" suffix and gray text. The part number column is never listed, and the design-fits
 * column is listed only when auto device selection is supported. A dictionary maps list rows to
 * column indices, because the skipped columns make the two differ.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
    public class CyVisibleColsCheckedListBox : CheckedListBox
    {
        private CyDevSelTV m_dgv;
        /// <summary>
        /// True while the constructor adds rows with initial states, so OnItemCheck does not change
        /// column visibility during setup.
        /// </summary>
        private bool m_initializing;
        /// <summary>
        /// Needed because skipped columns make row indices and column indices differ.
        /// </summary>
        private Dictionary<int/*Item index*/, int/*Column index*/> m_checkboxIndexToColIndex;

        public CyVisibleColsCheckedListBox(CyDevSelTV dgv)
        {
            CheckOnClick = true;
            IntegralHeight = false;
            m_dgv = dgv;
            m_checkboxIndexToColIndex = new Dictionary<int, int>();
            m_initializing = true;
            foreach (CyTableViewColumn col in m_dgv.Columns)
            {
                //hide AutoDeviceSelectionSupported or PartNumber column
                if (!col.Equals(dgv.DesignFitsColumn) || dgv.AutoDeviceSelectionSupported)
                {
                    if (!col.Equals(m_dgv.PartNumberColumn))
                    {
                        int itemIndex;
                        if (!col.Visible)
                        {
                            itemIndex = Items.Add(col.HeaderCell.Text, CheckState.Unchecked);
                        }
                        else
                        {
                            if (m_dgv.HasFilter(col.Index))
                            {
                                itemIndex = Items.Add(string.Format("{0} - {1}", col.HeaderCell.Text, CyPrjMgmtResource.Filtered), CheckState.Indeterminate);
                            }
                            else
                            {
                                itemIndex = Items.Add(col.HeaderCell.Text, CheckState.Checked);
                            }
                        }
                        m_checkboxIndexToColIndex.Add(itemIndex, col.Index);
                    }
                }
            }
            m_initializing = false;
        }

        private CyTableViewColumn GetColumn(int itemIndex)
        {
            return m_dgv.Columns[m_checkboxIndexToColIndex[itemIndex]];
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            if (!m_initializing)
            {
                CyTableViewColumn col = GetColumn(ice.Index);
                switch (ice.CurrentValue)
                {
                    case CheckState.Indeterminate:
                        //keep the Indeterminate state
                        if (ice.NewValue != CheckState.Indeterminate)
                        {
                            ice.NewValue = CheckState.Indeterminate;
                            OnItemCheck(ice);
                        }
                        break;
                    case CheckState.Unchecked:
                    case CheckState.Checked:
                        // Visibility follows the new state, and the header height is recomputed
                        // because the set of visible headers changed.
                        col.Visible = (ice.NewValue == CheckState.Checked);
                        m_dgv.AutoResizeColumnHeadersHeight();
                        break;
                }
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            CyTableViewColumn col = GetColumn(e.Index);
            DrawItemEventArgs ddba;
            // Filtered columns are drawn in gray text; the check is made on each draw, so the
            // filter state is read anew every time.
            if (m_dgv.HasFilter(col.Index))
            {
                ddba = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index,
                    e.State, SystemColors.GrayText, e.BackColor);
            }
            else
            {
                ddba = e;
            }
            base.OnDrawItem(ddba);
        }
    }
}
