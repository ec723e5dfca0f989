/*
 * Shows interrupt instances in an editable table. Each row is tied to an id and holds the instance
 * name and interrupt number, then, for every usable processor, an enable checkbox, a priority cell
 * and a vector cell, and finally an empty filler column. Init stores the model and builds the
 * columns once; SetupColumns does nothing until a model is set. User edits go through
 * OnCellValueChange to ChangeValue, which finds the processor from the column Tag and raises one
 * of three events. CreateArgs builds those events from the row's current cells. The header "Check
 * all" and "Uncheck all" items write to the model directly instead of going through the cells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Interrupts
{
    /// <summary>
    /// Column names, row cells and row-info keys must follow one layout: name, number, then an
    /// enable, priority and vector column per processor, then the filler. CreateRow, SetupColumns
    /// and UpdateRowInfo each depend on that order.
    /// </summary>
    public class CyInterruptTV : CyDWRIDTV
    {
        public const string COL_NAME_INST_NAME = "InstanceName";
        public const string COL_NAME_IRQ_NUMBER = "IrqNumber";
        public const string COL_NAME_EMPTY = "Empty";
        /// <summary>
        /// These base names are not used alone as column names; CreateColumnNameFromBase puts the
        /// processor string in front of them. For example, a processor whose ToString() is "P0"
        /// gets the columns "P0Enable", "P0Priority" and "P0Slot".
        /// </summary>
        public const string COL_BASENAME_ENABLE = "Enable";
        public const string COL_BASENAME_PRIORITY = "Priority";
        public const string COL_BASENAME_SLOT = "Slot";

        /// <summary>
        /// Stays null until Init. IsMultiCore, CreateRow, UpdateRowInfo and the error-style methods
        /// all dereference it, so Init has to run before any rows are added.
        /// </summary>
        private CyInterruptModel m_model = null;

        #region Events

        /// <summary>
        /// Raised only for edits the user makes. While ProgramaticallyUpdatingValues is set,
        /// OnCellValueChange does not call ChangeValue, so none of these fire.
        /// </summary>
        public event EventHandler<CyInterruptChangedEventArgs> IrqEnabledChanged;
        public event EventHandler<CyInterruptChangedEventArgs> IrqPriorityChanged;
        public event EventHandler<CyInterruptChangedEventArgs> IrqSlotChanged;

        protected virtual void OnIrqEnabledChanged(CyInterruptChangedEventArgs e)
        {
            CyBasic.RaiseEvent(IrqEnabledChanged, this, e);
        }

        protected virtual void OnIrqPriorityChanged(CyInterruptChangedEventArgs e)
        {
            CyBasic.RaiseEvent(IrqPriorityChanged, this, e);
        }

        protected virtual void OnIrqSlotChanged(CyInterruptChangedEventArgs e)
        {
            CyBasic.RaiseEvent(IrqSlotChanged, this, e);
        }

        #endregion // Events

        /// <summary>
        /// Every per-processor cell lookup in this class rebuilds its column name here. Row-info
        /// dictionaries passed to UpdateRowInfo need keys built the same way.
        /// </summary>
        public static string CreateColumnNameFromBase(CyDcProcessor processor, string colBasename)
        {
            return processor.ToString() + colBasename;
        }

        /// <summary>
        /// Readonly cells draw in the disabled style, but the disabled fore colour is set equal to
        /// the normal one. Header text wraps and sits at the bottom so that two-line and one-line
        /// headers line up.
        /// </summary>
        public CyInterruptTV()
        {
            IgnoreErrorIconDuringBoundsCalculations = true;
            ShowCellErrors = true;

            DefaultColumnHeadersStyle.LineWrap = true;
            DefaultColumnHeadersStyle.LineAlignment = StringAlignment.Far;
            DefaultColumnHeadersStyle.Alignment = StringAlignment.Center;

            DefaultCellStyle.Alignment = StringAlignment.Center;
            DefaultCellStyle.ShowDisabledOnReadonly = true;
            DefaultCellStyle.DisabledForeColor = DefaultCellStyle.ForeColor;
        }

        /// <summary>
        /// Columns are built only on the first call that finds the column list empty. A later call
        /// swaps the model but keeps the existing columns.
        /// </summary>
        public void Init(CyInterruptModel model)
        {
            m_model = model;

            // delay creation of columns until model is hooked up
            if (Columns.Count == 0)
            {
                SetupColumns();
            }
        }

        /// <summary>
        /// Bounds updates are suspended while columns are added and resumed at the end, so the
        /// layout is computed once. With no model the method returns before suspending, so the
        /// suspend/resume pair stays balanced.
        /// </summary>
        public override void SetupColumns()
        {
            if (m_model == null)
            {
                return;
            }

            CyTableViewBorder border = new CyTableViewBorder(ButtonBorderStyle.Solid, 2, DefaultCellStyle.BorderColor);

            SuspendBoundsUpdates();

            // On multi-core, the per-processor headers put the processor name on a separate line,
            // so the header row is made twice as tall.
            if (IsMultiCore)
            {
                ColumnHeadersHeight = 2 * ColumnHeadersHeight;
            }

            CyTableViewColumn instCol = new CyTableViewColumn();
            instCol.Name = COL_NAME_INST_NAME;
            instCol.HeaderCell.CellStyle = new CyTableViewStyle();
            instCol.HeaderCell.CellStyle.Alignment = StringAlignment.Near;
            instCol.DefaultCellStyle = new CyTableViewStyle();
            instCol.DefaultCellStyle.Alignment = StringAlignment.Near;
            instCol.HeaderCell.Text = ralrilor.InterruptHeaderInstanceName;
            instCol.Readonly = true;
            instCol.SizeMode = CyTableViewSizeMode.AutoFit;
            instCol.SortAutomatically = true;
            Columns.Add(instCol);

            CyTableViewColumn numberCol = new CyTableViewColumn();
            numberCol.Name = COL_NAME_IRQ_NUMBER;
            // Single-core gives "Interrupt Number" on one line; multi-core breaks it into two
            // lines to match the taller header row.
            numberCol.HeaderCell.Text = "Interrupt" + (IsMultiCore ? Environment.NewLine : " ") + "Number";
            numberCol.Readonly = true;
            numberCol.SizeMode = CyTableViewSizeMode.AutoFit;
            numberCol.SortAutomatically = true;
            // Adjust divider width for multicore
            if (IsMultiCore)
            {
                // The thick right border drawn here divides the fixed columns from the first
                // processor group.
                numberCol.DefaultCellStyle = new CyTableViewStyle();
                numberCol.HeaderCell.CellStyle = new CyTableViewStyle();
                numberCol.HeaderCell.CellStyle.CustomRightBorder = border;
                numberCol.DefaultCellStyle.CustomRightBorder = border;
            }
            Columns.Add(numberCol);

            // For each processor
            //      enabled (checkbox) - with click to check/uncheck all
            //      priority (update header col below with valid priorities)
            //      vector (update header col below with vector table)
            foreach (CyDcProcessor processor in m_model.UsableProcessors)
            {
                string processorStr = processor.DisplayName;

                CyTableViewColumn enableCol = new CyTableViewColumn();
                enableCol.Name = CreateColumnNameFromBase(processor, COL_BASENAME_ENABLE);
                CyTableViewSplitColumnHeaderCell headerCell = new CyTableViewSplitColumnHeaderCell();
                ToolStripItem item = headerCell.Items.Add("Check all", null, CheckAllClicked);
                item.Tag = processor;
                item = headerCell.Items.Add("Uncheck all", null, UncheckAllClicked);
                item.Tag = processor;
                enableCol.HeaderCell = headerCell;
                enableCol.HeaderCell.Text = processorStr + Environment.NewLine + COL_BASENAME_ENABLE;
                enableCol.Readonly = false;
                enableCol.SizeMode = CyTableViewSizeMode.AutoFit;
                enableCol.SortAutomatically = true;
                enableCol.Tag = processor;
                // On single-core the enable column is hidden, but its cell is still created in
                // every row. UpdateRowInfo still reads its value to decide whether priority and
                // vector can be edited.
                enableCol.Visible = IsMultiCore; // only show for multicore
                Columns.Add(enableCol);

                CyTableViewColumn priorityCol = new CyTableViewColumn();
                priorityCol.Name = CreateColumnNameFromBase(processor, COL_BASENAME_PRIORITY);
                // The header shows the model's priority bounds. For example, Minimum 0 and Maximum
                // 7 give "Priority (0 - 7)". On multi-core the processor name and a line break go
                // in front of it.
                CyPriorityInfo priorityInfo = m_model.GetPriorityInfo(processor);
                string range = string.Format("({0} - {1})", priorityInfo.Minimum, priorityInfo.Maximum);
                string priorityStr = "Priority " + range;
                if (IsMultiCore)
                {
                    priorityStr = processor.DisplayName + Environment.NewLine + priorityStr;
                }
                priorityCol.HeaderCell.Text = priorityStr;
                priorityCol.Readonly = false;
                priorityCol.SizeMode = CyTableViewSizeMode.AutoFit;
                priorityCol.SortAutomatically = true;
                priorityCol.Tag = processor;
                priorityCol.DefaultCellStyle = new CyTableViewStyle();
                priorityCol.DefaultCellStyle.ShowDisabledOnReadonly = false;
                Columns.Add(priorityCol);

                var slotRange = m_model.GetSlotRange(processor);
                range = string.Format("({0} - {1})", slotRange.Item1, slotRange.Item2);
                CyTableViewColumn vectorCol = new CyTableViewColumn();
                vectorCol.Name = CreateColumnNameFromBase(processor, COL_BASENAME_SLOT);
                string fixedStr = "Vector " + range;
                if (IsMultiCore)
                {
                    fixedStr = processorStr + Environment.NewLine + fixedStr;
                }
                vectorCol.HeaderCell.Text = fixedStr;
                vectorCol.Readonly = false;
                vectorCol.SizeMode = CyTableViewSizeMode.AutoFit;
                vectorCol.SortAutomatically = true;
                vectorCol.Tag = processor;
                vectorCol.DefaultCellStyle = new CyTableViewStyle();
                vectorCol.DefaultCellStyle.ShowDisabledOnReadonly = false;
                // When the model reports that the fitter places the vector for this processor, the
                // vector column is hidden. Its cells still exist in each row.
                vectorCol.Visible = !m_model.DoesFitterPlaceVector(processor);
                Columns.Add(vectorCol);

                if (IsMultiCore)
                {
                    // Set divider width on last visible column for multicore
                    var lastVisible = Columns.Last(col => col.Visible);
                    lastVisible.DefaultCellStyle.CustomRightBorder = border;
                    lastVisible.HeaderCell.CellStyle = new CyTableViewStyle();
                    lastVisible.HeaderCell.CellStyle.CustomRightBorder = border;
                }
            }

            // The filler column takes up whatever width is left, and with MinWidth 0 it can shrink
            // away completely. It is excluded from sorting.
            CyTableViewColumn emptyCol = new CyTableViewColumn();
            emptyCol.Name = COL_NAME_EMPTY;
            emptyCol.HeaderCell.Text = string.Empty;
            emptyCol.Readonly = true;
            emptyCol.SizeMode = CyTableViewSizeMode.Fill;
            emptyCol.MinWidth = 0;
            emptyCol.SortAutomatically = false;
            Columns.Add(emptyCol);

            // Initial sort is first column, by name
            Sort(instCol, CyTableViewSortDirection.Ascending);

            ResumeBoundsUpdates();
        }

        /// <summary>
        /// Counts only the model's usable processors, so a model with one usable processor gets the
        /// single-core layout.
        /// </summary>
        protected bool IsMultiCore
        {
            get
            {
                return m_model.UsableProcessors.Count > 1;
            }
        }

        private void UncheckAllClicked(object sender, EventArgs e)
        {
            SetAllEnabled(sender as ToolStripItem, false);
        }

        private void CheckAllClicked(object sender, EventArgs e)
        {
            SetAllEnabled(sender as ToolStripItem, true);
        }

        /// <summary>
        /// The processor comes from the Tag set on the menu item in SetupColumns. The new state is
        /// applied to every instance id in the model in one call. No IrqEnabledChanged event is
        /// raised on this path.
        /// </summary>
        private void SetAllEnabled(ToolStripItem item, bool enabled)
        {
            if (item != null)
            {
                CyDcProcessor processor = item.Tag as CyDcProcessor;
                if (processor != null)
                {
                    m_model.SetAssigned(processor, m_model.InstIDs, enabled);
                }
            }
        }

        /// <summary>
        /// Cells are added in the same order as the columns. For example, with two processors a row
        /// has 2 + 2×3 + 1 = 9 cells.
        /// </summary>
        protected override CyTableViewRow CreateRow()
        {
            List<CyTableViewCell> cells = new List<CyTableViewCell>();

            cells.Add(new CyTableViewTextCell(false)); // inst name
            cells.Add(new CyTableViewTextCell(false)); // IRQ id

            foreach (CyDcProcessor processor in m_model.UsableProcessors)
            {
                cells.Add(new CyTableViewCheckBoxCell(false)); // Enable
                cells.Add(new CyTableViewTextCell(false)); // priority
                cells.Add(new CyTableViewTextCell(false)); // vector
            }

            cells.Add(new CyTableViewTextCell(false)); // empty

            CyTableViewRow row = new CyTableViewRow(cells);
            return row;
        }

        /// <summary>
        /// The filler key is added before calling the base method, so the base has a value for the
        /// empty column too. Afterwards, each processor's enable value must be present as a bool,
        /// and its priority and vector cells become readonly when that value is false.
        /// </summary>
        protected override void UpdateRowInfo(CyTableViewRow row, Dictionary<string, object> info)
        {
            info[COL_NAME_EMPTY] = string.Empty;
            base.UpdateRowInfo(row, info);

            foreach (CyDcProcessor processor in m_model.UsableProcessors)
            {
                bool enabled = (bool)info[CreateColumnNameFromBase(processor, COL_BASENAME_ENABLE)];

                string colName = CreateColumnNameFromBase(processor, COL_BASENAME_PRIORITY);
                row.Cells[colName].Readonly = !enabled;
                
                colName = CreateColumnNameFromBase(processor, COL_BASENAME_SLOT);
                CyTableViewCell cell = row.Cells[colName];
                cell.Readonly = !enabled;
            }
        }

        /// <summary>
        /// Resets only the priority and vector cells, the only ones this class marks with
        /// SetErrorStyle. Setting the cell style to null removes the red style, and the tooltip is
        /// cleared. Bounds updates are suspended so the whole table is relaid once.
        /// </summary>
        public void ClearAllErrorStyles()
        {
            SuspendBoundsUpdates();

            foreach (CyTableViewRow row in GetAllRows())
            {
                foreach (CyDcProcessor processor in m_model.UsableProcessors)
                {
                    string priorityColName = CreateColumnNameFromBase(processor, COL_BASENAME_PRIORITY);
                    string vectorColName = CreateColumnNameFromBase(processor, COL_BASENAME_SLOT);

                    row.Cells[priorityColName].CellStyle = null;
                    row.Cells[priorityColName].ToolTipText = string.Empty;
                    row.Cells[vectorColName].CellStyle = null;
                    row.Cells[vectorColName].ToolTipText = string.Empty;
                }
            }

            ResumeBoundsUpdates();
        }

        /// <summary>
        /// Does nothing if no row is tied to the id. colName must be the full per-processor name
        /// from CreateColumnNameFromBase. Unlike ClearAllErrorStyles, this does not suspend bounds
        /// updates.
        /// </summary>
        public void SetErrorStyle(string id, string colName, string tooltip)
        {
            CyTableViewRow row = GetAssociatedRow(id);
            if (row != null)
            {
                CyTableViewCell badCell = row.Cells[colName];
                
                // Set error cell config
                badCell.CellStyle = new CyTableViewStyle();
                badCell.CellStyle.ForeColor = Color.White;
                badCell.CellStyle.BackColor = Color.Red;
                
                badCell.ToolTipText = tooltip;
            }
        }

        /// <summary>
        /// Reads all three cells for the processor, whichever one changed, so each event carries a
        /// full snapshot. Text that does not parse as an integer becomes -1. For priority, "" gives
        /// CyPriority(-1, false, true), while "3" gives CyPriority(3, false). For slot, "" gives
        /// -1.
        /// </summary>
        private CyInterruptChangedEventArgs CreateArgs(CyTableViewRow row, CyDcProcessor processor)
        {
            string enableColName = CreateColumnNameFromBase(processor, COL_BASENAME_ENABLE);
            string priorityColName = CreateColumnNameFromBase(processor, COL_BASENAME_PRIORITY);
            string slotColName = CreateColumnNameFromBase(processor, COL_BASENAME_SLOT);

            CyTableViewCheckBoxCell cell1 = row.Cells[enableColName] as CyTableViewCheckBoxCell;
            bool enabled = cell1.Checked;

            CyTableViewTextCell cell2 = row.Cells[priorityColName] as CyTableViewTextCell;
            int pri = -1;
            // pri is already set by int.TryParse; the -1 set before the call is overwritten either
            // way.
            CyPriority priority = int.TryParse(cell2.Text, out pri) ? new CyPriority(pri, false) : new CyPriority(-1, false, true);

            CyTableViewTextCell cell4 = row.Cells[slotColName] as CyTableViewTextCell;
            int slot;
            bool slotParsed = int.TryParse(cell4.Text, out slot);
            if (!slotParsed)
            {
                slot = -1;
            }

            string id = GetAssociatedId(row);
            return new CyInterruptChangedEventArgs(id, enabled, priority, slot, processor);
        }

        /// <summary>
        /// The guard keeps values the code writes into cells from being reported back as user
        /// edits. The base handler still runs in both cases.
        /// </summary>
        protected override void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            if (!ProgramaticallyUpdatingValues)
            {
                ChangeValue(e.Cell);
            }

            base.OnCellValueChange(e);
        }

        /// <summary>
        /// Works out which event to raise by comparing the edited column's name with the three
        /// names built from that column's processor Tag. A change in any other column raises
        /// nothing.
        /// </summary>
        protected virtual void ChangeValue(CyTableViewCell cell)
        { 
            CyTableViewColumn column = Columns[cell.ColumnIndex];

            CyDcProcessor processor = column.Tag as CyDcProcessor;

            string enableColName = CreateColumnNameFromBase(processor, COL_BASENAME_ENABLE);
            string priorityColName = CreateColumnNameFromBase(processor, COL_BASENAME_PRIORITY);
            string slotColName = CreateColumnNameFromBase(processor, COL_BASENAME_SLOT);
            if (column.Name == enableColName)
            {
                OnIrqEnabledChanged(CreateArgs(cell.OwningRow, processor));
            }
            else if (column.Name == priorityColName)
            {
                OnIrqPriorityChanged(CreateArgs(cell.OwningRow, processor));
            }
            else if (column.Name == slotColName)
            {
                OnIrqSlotChanged(CreateArgs(cell.OwningRow, processor));
            }
        }
    }

    /// <summary>
    /// The fields are readonly and set only in the constructor. A handler gets the enable, priority
    /// and slot values for the processor together. Priority or Slot can carry -1 when the cell text
    /// did not parse.
    /// </summary>
    public class CyInterruptChangedEventArgs : EventArgs
    {
        public readonly string Id;
        public readonly bool Enabled;
        public readonly CyPriority Priority;
        public readonly int Slot;
        public readonly CyDcProcessor Processor;
        public CyInterruptChangedEventArgs(string id, bool enabled, CyPriority priority, int slot, CyDcProcessor processor)
        {
            Id = id;
            Enabled = enabled;
            Priority = priority;
            Slot = slot;
            Processor = processor;
        }
    }
}
