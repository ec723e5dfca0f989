/*
 * Shows DMA instances in a grid with component name, priority and channel columns. The priority
 * column holds combo boxes when editable and text cells otherwise, and the combo items come from
 * the list last given to ReplacePriorities. Each column's comparer falls back to the channel text
 * on ties, and priority sorting puts unassigned rows first. When no column is sorted yet, the grid
 * sorts by priority ascending. A user's edit to a priority cell is converted to a CyPriority, the
 * grid is re-sorted, and PriorityChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Device.FitLib.DesignWideResources.Resources;

namespace NorleNo.Device.FitLib.DesignWideResources.DMA
{
    public class CyDMATV : CyDWRIDTV
    {
        public const string ComponentNameColName = "ComponentName";
        public const string ChannelNumColName = "ChannelNum";
        public const string PriorityColName = "Priority";
        /// <summary>
        /// Shared by PriorityComparer, so each comparison doesn't create its own converter.
        /// </summary>
        private readonly CyPriorityTypeConverter m_prioritytypeConverter = new CyPriorityTypeConverter();
        /// <summary>
        /// Starts empty, so rows created before ReplacePriorities get combo cells with no items.
        /// </summary>
        private IEnumerable<CyPriority> m_priorities = new List<CyPriority>();

        /// <summary>
        /// Wraps a column's own comparison and breaks its ties by channel.
        /// </summary>
        public class CyDMAColumnComparer
        {
            private readonly Comparison<CyTableViewCell> m_comparer;

            public int Compare(CyTableViewCell cell1, CyTableViewCell cell2)
            {
                var result = m_comparer(cell1, cell2);
                // A tie on any column other than the channel column is broken by the channel cell
                // text. A tie on the channel column itself stays 0.
                if (result == 0 && cell1.ColumnIndex != cell1.OwningTable.Columns[CyDMATV.ChannelNumColName].Index)
                {
                    result = CompareChannels(cell1.OwningRow, cell2.OwningRow);
                }
                return result;
            }

            private static int CompareChannels(CyTableViewRow row1, CyTableViewRow row2)
            {
                var columnInfoChannel = row1.OwningTable.Columns[CyDMATV.ChannelNumColName];
                var cell1 = row1.Cells[columnInfoChannel.Index];
                var cell2 = row2.Cells[columnInfoChannel.Index];
                // Both values are turned into strings, so unassigned text and channel numbers are
                // compared as text.
                var result = CyBasic.CompareAlphaNumericStrings(cell1.Value.ToString(), cell2.Value.ToString());
                return result;
            }
            public CyDMAColumnComparer(Comparison<CyTableViewCell> firstCompare)
            {
                m_comparer = firstCompare;
            }
        }

        readonly bool m_priorityEditable;

        public CyDMATV(bool priorityEditable)
        {
            m_priorityEditable = priorityEditable;
        }

        /// <summary>
        /// Guards adding and removing PriorityChanged handlers.
        /// </summary>
        readonly object m_lock = new object();

        public override void SetupColumns()
        {
            DefaultCellStyle.ShowDisabledOnReadonly = true;
            DefaultCellStyle.DisabledForeColor = System.Drawing.Color.Black;
            DefaultCellStyle.DisabledBackColor = System.Drawing.Color.FromArgb(232, 235, 241);
            DefaultColumnHeadersStyle.Alignment = System.Drawing.StringAlignment.Near;

            // One wrapper instance is shared by the name and channel columns, while the priority
            // column gets its own wrapper around PriorityComparer.
            CyDMAColumnComparer dmaComparer = new CyDMAColumnComparer(DefaultComparer);

            CyTableViewColumn componentColumn = new CyTableViewColumn();
            componentColumn.HeaderCell.Text = ralrilor.DMAHeaderText_CompName;
            componentColumn.Readonly = true;
            componentColumn.Name = ComponentNameColName;
            componentColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            componentColumn.SortAutomatically = true;
            componentColumn.Comparer = dmaComparer.Compare;
            Columns.Add(componentColumn);

            CyTableViewColumn priorityColumn = new CyTableViewColumn();
            priorityColumn.HeaderCell.Text = ralrilor.DMAHeaderText_Priority;
            // Only the priority column follows the editable flag; the other two columns are always
            // read-only.
            priorityColumn.Readonly = !m_priorityEditable;
            priorityColumn.Name = PriorityColName;
            priorityColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            priorityColumn.SortAutomatically = true;
            priorityColumn.Comparer = new CyDMAColumnComparer(PriorityComparer).Compare;
            Columns.Add(priorityColumn);

            CyTableViewColumn channelColumn = new CyTableViewColumn();
            channelColumn.HeaderCell.Text = ralrilor.DMAHeaderText_ChannelNum;
            channelColumn.Readonly = true;
            channelColumn.Name = ChannelNumColName;
            channelColumn.SizeMode = CyTableViewSizeMode.Fill;
            channelColumn.SortAutomatically = true;
            channelColumn.Comparer = dmaComparer.Compare;
            Columns.Add(channelColumn);
        }

        protected override CyTableViewRow CreateRow()
        {
            // The cell order must match the column order added in SetupColumns: component,
            // priority, channel.
            CyTableViewCell componentCell = new CyTableViewTextCell(false);

            CyTableViewCell priorityCell;
            if (m_priorityEditable)
            {
                CyTableViewComboBoxCell priorityComboBox = new CyTableViewComboBoxCell(false);
                priorityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                priorityComboBox.DisplayStyle = CyTableViewComboBoxDisplayStyle.ComboBox;
                // Items are copied from the current m_priorities when the row is created; later
                // lists reach existing rows only through ReplacePriorities.
                foreach (var priority in m_priorities)
                {
                    priorityComboBox.Items.Add(priority);
                }
                priorityCell = priorityComboBox;
            }
            else
            {
                priorityCell = new CyTableViewTextCell(false);
            }

            CyTableViewCell channelCeil = new CyTableViewTextCell(false);

            CyTableViewRow newRow = new CyTableViewRow(new CyTableViewCell[]
                                                           {
                                                               componentCell,
                                                               priorityCell,
                                                               channelCeil
                                                           });
            return newRow;
        }

        /// <summary>
        /// Performs priority comparison
        /// Unassinged should be at the beginning of the list in order to be easier to find
        /// </summary>
        /// <param name="cell1">(IN) Priority cell of the first row, which is compared</param>
        /// <param name="cell2">(IN) Priority cell of the second row, which is compared</param>
        /// <returns>The result of comparision of priorities cell1 and cell2</returns>
        private int PriorityComparer(CyTableViewCell cell1, CyTableViewCell cell2)
        {
            bool isCell1Unassisned = false;
            bool isCell2Unassisned = false;
            
            string tmpStr = cell1.Value as string;
            if (tmpStr != null && tmpStr == ralrilor.UnassignedBuildRequired)
                isCell1Unassisned = true;

            tmpStr = cell2.Value as string;
            if (tmpStr != null && tmpStr == ralrilor.UnassignedBuildRequired)
                isCell2Unassisned = true;

            // For example, unassigned compared with priority 3 returns -1, so unassigned rows lead
            // an ascending sort. Two unassigned cells return 0, and the wrapper then orders them
            // by channel.
            if (isCell1Unassisned || isCell2Unassisned)
            {
                if (isCell1Unassisned && isCell2Unassisned)
                    return 0;
                
                if (isCell1Unassisned)
                    return -1;
                
                return 1;
            }

            // Both cells are known not to be unassigned at this point, so both values go through
            // the converter before comparison.
            CyPriority priority1 = (CyPriority)m_prioritytypeConverter.ConvertFrom(cell1.Value);
            CyPriority priority2 = (CyPriority)m_prioritytypeConverter.ConvertFrom(cell2.Value);
            
            return CyPriority.ComparePriorities(priority1, priority2);
        }

        protected override void PerformSort()
        {
            if (SortedColumn == null)
            {
                // This is the default order when no column is sorted yet; the first cell then
                // becomes current.
                Sort(Columns[PriorityColName], CyTableViewSortDirection.Ascending);

                CurrentCell = this[0, 0];
                return;
            }
            base.PerformSort();
        }

        event EventHandler<CyInstPriorityEventArgs> m_priorityChanged;

        public event EventHandler<CyInstPriorityEventArgs> PriorityChanged
        {
            add
            {
                lock(m_lock)
                {
                    m_priorityChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_priorityChanged -= value;
                }
            }
        }

        protected virtual void OnPriorityChanged(CyInstPriorityEventArgs e)
        {
            // The grid is re-sorted before handlers run, so the edited row is already in its new
            // place when the model is told.
            UpdateSort();
            CyBasic.RaiseEvent(m_priorityChanged, this, e);
        }

        protected override void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            // Only user edits raise PriorityChanged; programmatic fills skip it, but the base
            // handler still runs in both cases.
            if (ProgramaticallyUpdatingValues == false)
            {
                CyTableViewColumn priorityColumn = Columns[PriorityColName];
                if (e.Cell.ColumnIndex == priorityColumn.Index)
                {
                    CyPriorityTypeConverter priorityConv = new CyPriorityTypeConverter();
                    // A value the converter can't take is ignored without raising the event.
                    if (priorityConv.CanConvertFrom(e.Cell.Value.GetType()))
                    {
                        CyPriority priorityValue = (CyPriority)priorityConv.ConvertFrom(e.Cell.Value);
                        // The row's associated id is the instance key the editor passes to
                        // SetPriority.
                        var guid = GetAssociatedId(e.Cell.OwningRow);
                        CyInstPriorityEventArgs args = new CyInstPriorityEventArgs(guid, priorityValue);
                        OnPriorityChanged(args);
                    }
                }
            }
            base.OnCellValueChange(e);
        }

        protected override void UpdateRowInfo(CyTableViewRow row, Dictionary<string, Object> info)
        {
            // When refreshed info differs from the shown priority, the cell already had a value
            // and it isn't selected, the cell is made current and scrolled into view, so a change
            // made elsewhere is brought to the user's notice before base.UpdateRowInfo writes the
            // new info.
            CyTableViewColumn priorityColumnTableInfo = Columns[PriorityColName];

            object cellValue = row.Cells[priorityColumnTableInfo.Index].Value;
            object infoValue = info[PriorityColName];
            if (!infoValue.Equals(cellValue))
            {
                var cell = row.Cells[priorityColumnTableInfo.Index];
                if (cellValue != null && !cell.Selected)
                {
                    CurrentCell = cell;
                    if (!CurrentCell.Displayed)
                    {
                        try
                        {
                            // A failure while scrolling is swallowed, so the row refresh still
                            // completes.
                            EnsureCurrentCellVisible(CyScrollPosition.None);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            base.UpdateRowInfo(row, info);
        }

        /// <summary>
        /// A read-only grid holds text cells in the priority column; they have no list to
        /// replace and are skipped.
        /// </summary>
        public void ReplacePriorities(IEnumerable<CyPriority> priorities)
        {
            // Stored so that rows created later also get this list.
            m_priorities = priorities;
            CyTableViewColumn priColumnInfo = Columns[PriorityColName];
            foreach (var row in GetAllRows())
            {
                CyTableViewCell cell = row.Cells[priColumnInfo.Index];
                CyTableViewComboBoxCell comBoxCell = cell as CyTableViewComboBoxCell;
                if (comBoxCell == null)
                    continue;
                comBoxCell.Items.Clear();
                foreach (var priority in priorities)
                {
                    comBoxCell.Items.Add(priority);
                }
            }
            // Re-sorts after the item lists change.
            UpdateSort();
        }
    }
}
