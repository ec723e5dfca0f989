/*
 * Provides an abstract table view of clocks, built on CyDWRIDTV. Its protected Setup methods each
 * add one named column, and its Create methods make the matching cells. UpdateRowInfo styles each
 * row and decides whether its start-on-reset checkbox can be edited, using values from a per-row
 * info dictionary. Every column comparer except the one for actual frequency falls back to actual
 * frequency when its own comparison ties, and clock type is the default sort. Start-on-reset edits
 * raise StartOnResetChanged once per cell edit, or once for a whole Check All / Uncheck All pass.
 * A flag keeps the per-cell path quiet during that pass.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Controls;
using System.Windows.Forms;
using System.Drawing;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    public abstract class CyClockTV : CyDWRIDTV
    {
        /// <summary>
        /// Key into the info dictionary passed to UpdateRowInfo, not a column name.
        /// </summary>
        public const string ClockColorInfo = "Color";
        /// <summary>
        /// The column-name constants below are the keys used with Columns[...] throughout this
        /// class and its nested comparer, so each must match the Name given in its Setup method.
        /// </summary>
        public const string ClockTypeColName = "ClockType";
        public const string ClockNameColName = "ClockName";
        public const string DesiredFreqColName = "DesiredFreq";
        public const string ActualFreqColName = "ActualFreq";
        public const string StartOnResetColName = "StartOnResetColName";
        public const string DividerColName = "Divider";
        public const string InputClockColName = "InputClock";
        public const string AccuracyColName = "AccuracyColName";
        public const string ToleranceColName = "ToleranceColName";

        /// <summary>
        /// Guards only the add and remove accessors of StartOnResetChanged.
        /// </summary>
        private readonly object m_lock = new Object();
        /// <summary>
        /// Backing delegate for StartOnResetChanged, read by OnStartOnResetChanged.
        /// </summary>
        private event EventHandler<CyClockStartOnResetEventArgs> m_startOnResetChanged;

        protected CyClockTV()
        {
            // Starts false so that single checkbox edits raise their own event.
            IsGroupStartOnResetChange = false;
        }

        #region Columns

        /// <summary>
        /// Read-only input clock column; ties under the given comparer are broken by actual
        /// frequency.
        /// </summary>
        protected void SetupInputClkColumn(CyClockColumnComparer defaultComparer)
        {
            CyTableViewColumn col = new CyTableViewColumn();
            col.HeaderCell.Text = ralrilor.ClockHeaderText_InputClk;
            col.Readonly = true;
            col.Name = InputClockColName;
            col.SizeMode = CyTableViewSizeMode.AutoSizeAllCellsOrFill;
            col.SortAutomatically = true;
            col.Comparer = new Comparison<CyTableViewCell>(defaultComparer.Compare);
            this.Columns.Add(col);
        }

        protected void SetupStartOnResetColumn(CyClockColumnComparer defaultComparer)
        {
            CyTableViewColumn col = new CyTableViewColumn();
            CyTableViewSplitColumnHeaderCell cell = new CyTableViewSplitColumnHeaderCell();
            // Header split-button items run the bulk check and uncheck handlers below.
            cell.Items.Add(ralrilor.CheckAll, null, CheckAllStartOnReset);
            cell.Items.Add(ralrilor.UncheckAll, null, UncheckAllStartOnReset);
            col.HeaderCell = cell;
            // Any {0} in the resource text becomes a line break in the header.
            col.HeaderCell.Text = String.Format(ralrilor.ClockHeaderText_Start, Environment.NewLine);
            // The column is writable, but UpdateRowInfo sets each row's cell read-only or not.
            col.Readonly = false;
            col.Name = StartOnResetColName;
            col.SizeMode = CyTableViewSizeMode.AutoSize;
            col.SortAutomatically = true;
            col.Comparer = new Comparison<CyTableViewCell>(defaultComparer.Compare);
            this.Columns.Add(col);
        }

        /// <summary>
        /// Right-aligned, read-only divider column that uses the fixed-width font when one is
        /// given.
        /// </summary>
        protected void SetupDividerColumn(Font fixedWidthFont, CyClockColumnComparer defaultComparer)
        {
            CyTableViewColumn col = new CyTableViewColumn();
            col.HeaderCell.Text = ralrilor.ClockHeaderText_Divider;
            col.Readonly = true;
            col.Name = DividerColName;
            col.SizeMode = CyTableViewSizeMode.AutoSize;
            col.DefaultCellStyle = new CyTableViewStyle();
            // With a null font the column keeps its default cell font.
            if (fixedWidthFont != null)
            {
                col.DefaultCellStyle.Font = fixedWidthFont;
            }
            col.SortAutomatically = true;
            col.Comparer = new Comparison<CyTableViewCell>(defaultComparer.Compare);
            col.DefaultCellStyle.Alignment = StringAlignment.Far;

            this.Columns.Add(col);
        }

        protected void SetupToleranceColumn(Font fixedWidthFont, CyClockColumnComparer defaultComparer)
        {
            CyTableViewColumn col = new CyTableViewColumn();
            col.HeaderCell.Text = String.Format(ralrilor.ClockHeaderText_Tolerance, Environment.NewLine);
            col.Readonly = true;
            col.Name = ToleranceColName;
            col.SizeMode = CyTableViewSizeMode.AutoSize;
            // Unlike the other columns this one is not sorted automatically, although a comparer
            // is still set.
            col.SortAutomatically = false;
            col.Comparer = new Comparison<CyTableViewCell>(defaultComparer.Compare);
            col.DefaultCellStyle = new CyTableViewStyle();
            if (fixedWidthFont != null)
            {
                col.DefaultCellStyle.Font = fixedWidthFont;
            }
            col.DefaultCellStyle.Alignment = StringAlignment.Far;
            this.Columns.Add(col);
        }

        protected void SetupAccuracyColumn(Font fixedWidthFont, CyClockColumnComparer defaultComparer)
        {
            CyTableViewColumn col = new CyTableViewColumn();
            col.HeaderCell.Text = String.Format(ralrilor.ClockHeaderText_Accuracy, Environment.NewLine);
            col.Readonly = true;
            col.Name = AccuracyColName;
            col.SizeMode = CyTableViewSizeMode.AutoSize;
            col.SortAutomatically = true;
            col.Comparer = new Comparison<CyTableViewCell>(defaultComparer.Compare);
            col.DefaultCellStyle = new CyTableViewStyle();
            if (fixedWidthFont != null)
            {
                col.DefaultCellStyle.Font = fixedWidthFont;
            }
            col.DefaultCellStyle.Alignment = StringAlignment.Far;
            this.Columns.Add(col);
        }

        /// <summary>
        /// Sorts by frequency value rather than text; because this is the actual-frequency column,
        /// the comparer adds no tie-break.
        /// </summary>
        protected void SetupActualFreqColumn(Font fixedWidthFont)
        {
            CyTableViewColumn col = new CyTableViewColumn();
            col.HeaderCell.Text = String.Format(ralrilor.ClockHeaderText_ActFreq, Environment.NewLine);
            col.Readonly = true;
            col.Name = ActualFreqColName;
            col.SizeMode = CyTableViewSizeMode.AutoSize;
            col.DefaultCellStyle = new CyTableViewStyle();
            if (fixedWidthFont != null)
            {
                col.DefaultCellStyle.Font = fixedWidthFont;
            }
            col.SortAutomatically = true;
            // Wraps CompareFreq so that Compare sees this column's own index and skips the
            // actual-frequency fallback.
            CyClockColumnComparer comp = new CyClockColumnComparer(CompareFreq);
            col.Comparer = new Comparison<CyTableViewCell>(comp.Compare);
            col.DefaultCellStyle.Alignment = StringAlignment.Far;
            this.Columns.Add(col);
        }

        /// <summary>
        /// Desired-frequency column compared by frequency value, with ties broken by actual
        /// frequency.
        /// </summary>
        protected void SetupDesiredFreqColumn(Font fixedWidthFont)
        {
            CyTableViewColumn col = new CyTableViewColumn();
            col.HeaderCell.Text = String.Format(ralrilor.ClockHeaderText_DesFreq, Environment.NewLine);
            col.Readonly = true;
            col.Name = DesiredFreqColName;
            col.SizeMode = CyTableViewSizeMode.AutoSize;
            col.DefaultCellStyle = new CyTableViewStyle();
            if (fixedWidthFont != null)
            {
                col.DefaultCellStyle.Font = fixedWidthFont;
            }
            col.SortAutomatically = true;
            CyClockColumnComparer comp = new CyClockColumnComparer(CompareFreq);
            col.Comparer = new Comparison<CyTableViewCell>(comp.Compare);
            col.DefaultCellStyle.Alignment = StringAlignment.Far;

            this.Columns.Add(col);
        }

        protected void SetupNameColumn(CyClockColumnComparer defaultComparer)
        {
            CyTableViewColumn col = new CyTableViewColumn();
            col.HeaderCell.Text = ralrilor.ClockHeaderText_Name;
            col.Readonly = true;
            col.Name = ClockNameColName;
            col.SizeMode = CyTableViewSizeMode.AutoSize;
            col.SortAutomatically = true;
            col.Comparer = new Comparison<CyTableViewCell>(defaultComparer.Compare);
            this.Columns.Add(col);
        }

        /// <summary>
        /// Type column ordered by CompareClkType's fixed ranking, then by actual frequency.
        /// </summary>
        protected void SetupTypeColumn()
        {
            CyTableViewColumn col = new CyTableViewColumn();
            col.HeaderCell.Text = ralrilor.ClockHeaderText_Type;
            col.Readonly = true;
            col.Name = ClockTypeColName;
            col.SizeMode = CyTableViewSizeMode.AutoSize;
            col.SortAutomatically = true;
            CyClockColumnComparer comp = new CyClockColumnComparer(CompareClkType);
            col.Comparer = new Comparison<CyTableViewCell>(comp.Compare);
            this.Columns.Add(col);
        }

        #endregion

        #region Cell Creation

        /// <summary>
        /// Each Create method returns a fresh cell for its column; all are text cells except the
        /// start-on-reset checkbox.
        /// </summary>
        protected static CyTableViewTextCell CreateTypeCell()
        {
            return new CyTableViewTextCell(false);
        }

        protected static CyTableViewTextCell CreateNameCell()
        {
            return new CyTableViewTextCell(false);
        }

        protected static CyTableViewTextCell CreateDesiredFreqCell()
        {
            return new CyTableViewTextCell(false);
        }

        protected static CyTableViewTextCell CreateActualFreqCell()
        {
            return new CyTableViewTextCell(false);
        }

        protected static CyTableViewTextCell CreateAccuracyCell()
        {
            return new CyTableViewTextCell(false);
        }

        protected static CyTableViewTextCell CreateToleranceCell()
        {
            return new CyTableViewTextCell(false);
        }

        /// <summary>
        /// Checkbox cell whose Checked state drives the start-on-reset events.
        /// </summary>
        protected static CyTableViewCheckBoxCell CreateStartOnRestCell()
        {
            return new CyTableViewCheckBoxCell(false);
        }

        protected static CyTableViewTextCell CreateDividerCell()
        {
            return new CyTableViewTextCell(false);
        }

        protected static CyTableViewTextCell CreateInputClkCell()
        {
            return new CyTableViewTextCell(false);
        }

        #endregion

        /// <summary>
        /// Needs the keys "Color", "CanEditStartOnReset" and "StartOnResetToolTip" in info; a
        /// missing key or a wrong value type throws before the base update runs. Enabled rows are
        /// white, and disabled rows take the supplied colour with black text.
        /// </summary>
        protected override void UpdateRowInfo(CyTableViewRow row, Dictionary<string, object> info)
        {
            Color color = (Color)info[ClockColorInfo];
            if (row.DefaultCellStyle == null)
            {
                row.DefaultCellStyle = new CyTableViewStyle();
            }
            row.DefaultCellStyle.BackColor = Color.White;
            row.DefaultCellStyle.DisabledBackColor = color;
            row.DefaultCellStyle.DisabledForeColor = Color.Black;
            // Despite its name this is true when editing is not allowed, which is the readOnly
            // value SetCellReadonly expects.
            bool canCheckBoxBeCheck = !(bool)info["CanEditStartOnReset"];
            SetCellReadonly(StartOnResetColName, row, canCheckBoxBeCheck);
            // The tooltip value must be non-null because ToString is called on it.
            row.Cells[StartOnResetColName].ToolTipText = info["StartOnResetToolTip"].ToString();

            // Runs the base row update after this class's styling.
            base.UpdateRowInfo(row, info);
        }

        /// <summary>
        /// Orders clock types as system, then boost, then design-wide, then local, then anything
        /// else. Equal types return 0. Two unrecognised types are ordered by their text.
        /// </summary>
        private int CompareClkType(CyTableViewCell cell1, CyTableViewCell cell2)
        {
            // A cell with a null Value throws here.
            string clkType1 = cell1.Value.ToString();
            string clkType2 = cell2.Value.ToString();
            // Each branch mirrors the others, so swapping the cells negates the result: system
            // against local gives -1, and local against system gives 1.
            if (ralrilor.SystemClockName.Equals(clkType1))
            {
                if (ralrilor.SystemClockName.Equals(clkType2))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if (ralrilor.BoostClockName.Equals(clkType1))
            {
                if (ralrilor.SystemClockName.Equals(clkType2))
                {
                    return 1;
                }
                else if (ralrilor.BoostClockName.Equals(clkType2))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if (ralrilor.DesignWideClockName.Equals(clkType1))
            {
                if (ralrilor.SystemClockName.Equals(clkType2))
                {
                    return 1;
                }
                else if (ralrilor.BoostClockName.Equals(clkType2))
                {
                    return 1;
                }
                else if (ralrilor.DesignWideClockName.Equals(clkType2))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if (ralrilor.Local.Equals(clkType1))
            {
                if (ralrilor.SystemClockName.Equals(clkType2))
                {
                    return 1;
                }
                else if (ralrilor.BoostClockName.Equals(clkType2))
                {
                    return 1;
                }
                else if (ralrilor.DesignWideClockName.Equals(clkType2))
                {
                    return 1;
                }
                else if (ralrilor.Local.Equals(clkType2))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // Any type not in the known list sorts after every known type. Two unknown types
                // are ordered by their text.
                bool knownType2 = ralrilor.SystemClockName.Equals(clkType2) || ralrilor.BoostClockName.Equals(clkType2) ||
                    ralrilor.DesignWideClockName.Equals(clkType2) || ralrilor.Local.Equals(clkType2);
                return knownType2 ? 1 : String.CompareOrdinal(clkType1, clkType2);
            }
        }

        private int CompareFreq(CyTableViewCell cell1, CyTableViewCell cell2)
        {
            // Values that are not CyFrequency reach CompareFreqs as null.
            return CompareFreq(cell1.Value as NorleNo.Common.Base.CyFrequency, cell2.Value as NorleNo.Common.Base.CyFrequency);
        }

        /// <summary>
        /// Static so the nested CyClockColumnComparer can call it without a table instance.
        /// </summary>
        private static int CompareFreq(NorleNo.Common.Base.CyFrequency freq1, NorleNo.Common.Base.CyFrequency freq2)
        {
            return NorleNo.Common.Base.CyFrequency.CompareFreqs(freq1, freq2);
        }

        /// <summary>
        /// With no column chosen, sorts by clock type descending and makes the top-left cell
        /// current; otherwise the base class re-applies the chosen sort.
        /// </summary>
        protected override void PerformSort()
        {
            if (SortedColumn == null)
            {
                Sort(Columns[ClockTypeColName], CyTableViewSortDirection.Descending);
                this.CurrentCell = this[0,0];
            }
            else
            {
                base.PerformSort();
            }
        }

        #region Event Handling

        #region Check All / Uncheck All

        /// <summary>
        /// Handler for the Check All header item.
        /// </summary>
        private void CheckAllStartOnReset(object sender, EventArgs e)
        {
            SetAllWritableStartOnResetCells(true);
        }

        /// <summary>
        /// Handler for the Uncheck All header item.
        /// </summary>
        private void UncheckAllStartOnReset(object sender, EventArgs e)
        {
            SetAllWritableStartOnResetCells(false);
        }

        /// <summary>
        /// True only while SetAllWritableStartOnResetCells is changing cells, so
        /// HandleStartOnResetChanged raises nothing per cell.
        /// </summary>
        private bool IsGroupStartOnResetChange { get; set; }

        /// <summary>
        /// Changes only writable cells whose state differs. With three rows, one read-only, one
        /// already checked and one unchecked, checking all changes one cell and raises one event
        /// with one id. If nothing changes, no event is raised.
        /// </summary>
        private void SetAllWritableStartOnResetCells(bool check)
        {
            this.IsGroupStartOnResetChange = true;

            // Change the values
            List<string> clkIDs = new List<string>(); ;
            CyTableViewColumn col = Columns[StartOnResetColName];
            foreach (CyTableViewRow row in GetAllRows())
            {
                // Assumes every cell in this column is a checkbox cell, as CreateStartOnRestCell
                // makes.
                CyTableViewCheckBoxCell cell = row.Cells[col.Index] as CyTableViewCheckBoxCell;
                if (!cell.Readonly && cell.Checked != check)
                {
                    cell.Value = check;
                    clkIDs.Add(GetAssociatedId(row));
                }
            }
            // Cleared before the event is raised, so that cell edits made by handlers raise their
            // own events again.
            this.IsGroupStartOnResetChange = false;

            if (clkIDs.Count > 0)
            {
                // Raise one event for all the clocks
                OnStartOnResetChanged(new CyClockStartOnResetEventArgs(clkIDs, check));
            }
        }
        #endregion

        /// <summary>
        /// Custom accessors take m_lock so that subscriptions from different threads do not lose
        /// each other.
        /// </summary>
        public event EventHandler<CyClockStartOnResetEventArgs> StartOnResetChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_startOnResetChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_startOnResetChanged -= value;
                }
            }
        }

        /// <summary>
        /// Virtual hook that raises StartOnResetChanged through CyBasic.RaiseEvent with this table
        /// as sender.
        /// </summary>
        protected virtual void OnStartOnResetChanged(CyClockStartOnResetEventArgs e)
        {
            NorleNo.Common.Base.CyBasic.RaiseEvent<CyClockStartOnResetEventArgs>(m_startOnResetChanged, this, e);
        }

        /// <summary>
        /// Only user-driven changes in the start-on-reset column are handled here; when
        /// ProgramaticallyUpdatingValues is set, no event is raised. The base handler always runs.
        /// </summary>
        protected override void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            if (!ProgramaticallyUpdatingValues && e.Cell.ColumnIndex == Columns[CyClockTV.StartOnResetColName].Index)
            {
                HandleStartOnResetChanged(e);
            }
            base.OnCellValueChange(e);
        }

        /// <summary>
        /// Looks up the column by name and sets the read-only flag on that row's cell.
        /// </summary>
        protected void SetCellReadonly(string columnName, CyTableViewRow row, bool readOnly)
        {
            CyTableViewColumn col = Columns[columnName];
            row.Cells[col.Index].Readonly = readOnly;
        }

        /// <summary>
        /// Raises a one-clock event with the cell's new state; the cell value must be a bool.
        /// </summary>
        private void HandleStartOnResetChanged(CyTableViewCellEventArgs e)
        {
            if (!this.IsGroupStartOnResetChange)
            {
                if (e.Cell != null)
                {
                    bool clkCheckState = (bool)e.Cell.Value;
                    string clkID = GetAssociatedId(e.Cell.OwningRow);
                    CyClockStartOnResetEventArgs evArg = new CyClockStartOnResetEventArgs(new String[] { clkID }, clkCheckState);
                    OnStartOnResetChanged(evArg);
                }
            }
        }
        #endregion

        #region Private Classes
        /// <summary>
        /// The clock TV will sort the first column by default.
        /// It will specify another comparer function to override
        /// the Actual Frequency comparison used by the first column
        /// and, for all other columns, to include Actual Frequency 
        /// as a second comparison parameter.
        /// </summary>
        protected class CyClockColumnComparer
        {
            /// <summary>
            /// Primary comparison for the column this comparer is attached to.
            /// </summary>
            private Comparison<CyTableViewCell> m_comparer;

            /// <summary>
            /// If the primary comparison ties and the cell is not in the actual-frequency column,
            /// rows are ordered by actual frequency. Two equal names at 10 MHz and 5 MHz therefore
            /// compare by those frequencies.
            /// </summary>
            public int Compare(CyTableViewCell cell1, CyTableViewCell cell2)
            {
                int result = m_comparer(cell1, cell2);
                if (result == 0 && cell1.ColumnIndex != cell1.OwningTable.Columns[ActualFreqColName].Index)
                {
                    result = CompareActualFreq(cell1.OwningRow, cell2.OwningRow);
                }
                return result;
            }

            /// <summary>
            /// Reads both rows' actual-frequency cells by the column's index and compares them as
            /// frequencies.
            /// </summary>
            private int CompareActualFreq(CyTableViewRow row1, CyTableViewRow row2)
            {
                CyTableViewColumn column = row1.OwningTable.Columns[ActualFreqColName];
                CyTableViewCell cell1 = row1.Cells[column.Index];
                CyTableViewCell cell2 = row2.Cells[column.Index];
                return CompareFreq(cell1.Value as NorleNo.Common.Base.CyFrequency, cell2.Value as NorleNo.Common.Base.CyFrequency);
            }

            public CyClockColumnComparer(Comparison<CyTableViewCell> firstCompare)
            {
                m_comparer = firstCompare;
            }
        }
        #endregion
    }

    /// <summary>
    /// Immutable carrier of a clock id and its placement.
    /// </summary>
    public class CyClockPlacementEventArgs : EventArgs
    {
        private string m_clkID;
        private NorleNo.Common.Db.GarreTec.CyClockPlacement m_placement;

        public string ClockID { get { return m_clkID; } }
        public NorleNo.Common.Db.GarreTec.CyClockPlacement Placement { get { return m_placement; } }


        public CyClockPlacementEventArgs(string clkID, NorleNo.Common.Db.GarreTec.CyClockPlacement placement)
        {
            m_clkID = clkID;
            m_placement = placement;
        }
    }

    /// <summary>
    /// Holds the id sequence it is given without copying it, together with the new start-on-reset
    /// state.
    /// </summary>
    public class CyClockStartOnResetEventArgs : EventArgs
    {
        private IEnumerable<String> m_clkIDs;
        private bool m_startOnReset;

        public IEnumerable<String> ClkIDs { get { return m_clkIDs; } }
        public bool StartOnReset { get { return m_startOnReset; } }

        public CyClockStartOnResetEventArgs(IEnumerable<String> clkIDs, bool startOnReset)
        {
            m_clkIDs = clkIDs;
            m_startOnReset = startOnReset;
        }
    }

    /// <summary>
    /// Immutable carrier of a clock id and its clock domain; both setters are private.
    /// </summary>
    public class CyClockDomainEventArgs : EventArgs
    {
        public string ClockID { get; private set; }
        public NorleNo.Common.Db.GarreTec.CyClockDomains Domain { get; private set; }

        public CyClockDomainEventArgs(string clkID, NorleNo.Common.Db.GarreTec.CyClockDomains domain)
        {
            this.ClockID = clkID;
            this.Domain = domain;
        }      
    }
}
