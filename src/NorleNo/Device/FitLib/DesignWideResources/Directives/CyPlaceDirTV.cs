/*
 * Provides an editable grid of placement directives with component, type and value columns, where
 * the user may delete rows. Update copies a directive sequence into the rows, reusing existing
 * rows, appending new ones and trimming extras, while a flag suppresses change notifications. A
 * user edit raises PlaceDirTableCellTextChanged with the row index, column name and new text.
 * SetPlaceDirCellErrorText and GoToErrorRow let a caller mark and select a faulty row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Device.FitLib.DesignWideResources.Resources;

namespace NorleNo.Device.FitLib.DesignWideResources.Directives
{
    internal class CyPlaceDirTV : CyDWRIDTV
    {
        /// <summary>
        /// These names are also used as cell keys when Update writes directive fields.
        /// </summary>
        public static String ComponentColName = "ComponentName";
        public static String TypeColName = "Type";
        public static String ValueColName = "Value";

        readonly object m_lock = new object();

        public event EventHandler<CyTableCellTextEventArgs> PlaceDirTableCellTextChanged
        {
            add
            {
                lock(m_lock)
                {
                    m_cellTextChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_cellTextChanged -= value;
                }
            }
        }

        /// <summary>
        /// True only while Update is writing rows, so those writes don't raise cell-text events.
        /// </summary>
        private bool m_updating;

        private event EventHandler<CyTableCellTextEventArgs> m_cellTextChanged;

        public CyPlaceDirTV()
        {
            // Columns exist as soon as the grid is constructed.
            SetupColumns();
        }

        public override void SetupColumns()
        {
            DefaultCellStyle.ShowDisabledOnReadonly = true;
            DefaultCellStyle.DisabledForeColor = System.Drawing.Color.Black;
            DefaultCellStyle.DisabledBackColor = System.Drawing.Color.FromArgb(232, 235, 241);
            DefaultColumnHeadersStyle.Alignment = System.Drawing.StringAlignment.Near;
            AllowUserToDeleteRows = true;

            CyTableViewColumn componentColumn = new CyTableViewColumn();
            componentColumn.HeaderCell.Text = ralrilor.PlaceDirSignalCompNameColumnHeader;
            componentColumn.Readonly = false;
            componentColumn.Name = ComponentColName;
            componentColumn.SizeMode = CyTableViewSizeMode.Fixed;
            componentColumn.Width = 300;
            // Sorting is off on every column, so rows stay in the order Update writes directives.
            // Change events and GoToErrorRow use row indexes in that order.
            componentColumn.SortAutomatically = false;
            Columns.Add(componentColumn);
            
            CyTableViewColumn typeColumn = new CyTableViewColumn();
            typeColumn.HeaderCell.Text = ralrilor.PlaceDirTypeColumnHeader;
            typeColumn.Readonly = false;
            typeColumn.Name = TypeColName;
            typeColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            typeColumn.Width = 300;
            typeColumn.SortAutomatically = false;
            Columns.Add(typeColumn);

            CyTableViewColumn valueColumn = new CyTableViewColumn();
            valueColumn.HeaderCell.Text = ralrilor.PlaceDirValueColumnHeader;
            valueColumn.Readonly = false;
            valueColumn.Name = ValueColName;
            valueColumn.SizeMode = CyTableViewSizeMode.Fill;
            valueColumn.SortAutomatically = false;
            Columns.Add(valueColumn);
        }

        protected override CyTableViewRow CreateRow()
        {
            CyTableViewCell componentCell = new CyTableViewTextCell(false);
            ((CyTableViewTextCell)componentCell).Text = string.Empty;

            CyTableViewComboBoxCell typeComboBoxCell = new CyTableViewComboBoxCell(false);
            typeComboBoxCell.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            typeComboBoxCell.DisplayStyle = CyTableViewComboBoxDisplayStyle.ComboBox;
            typeComboBoxCell.DropDownWidth = 170;

            foreach (String type in CyPlaceDirModel.ValidTypes)
            {
                typeComboBoxCell.Items.Add(type);
            }
            // A new row starts with its type set to INVALID.
            typeComboBoxCell.SelectedItem = CyPlaceDirectiveType.INVALID;

            CyTableViewCell valueCell = new CyTableViewTextCell(false);
            ((CyTableViewTextCell)valueCell).Text = string.Empty;

            CyTableViewRow newRow = new CyTableViewRow(new CyTableViewCell[]
            {
                componentCell,
                typeComboBoxCell,
                valueCell
            });
            return newRow;
        }

        protected virtual void OnPlaceDirTableCellTextChanged(CyTableCellTextEventArgs e)
        {
            CyBasic.RaiseEvent(m_cellTextChanged, this, e);
        }

        protected override void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            // Notifications are suppressed only during Update; the base handler still runs either
            // way.
            if (!m_updating)
            {
                int row = e.Cell.OwningRow.Index;
                string colName = e.Cell.OwningTable.Columns[e.Cell.ColumnIndex].Name;

                // The new value is sent as text, and the row index and column name identify the
                // cell.
                var args = new CyTableCellTextEventArgs(row, colName, e.Cell.Value.ToString());

                OnPlaceDirTableCellTextChanged(args);
            }

            base.OnCellValueChange(e);
        }

        public int AddRow()
        {
            CyTableViewRow row = CreateRow();
            // Returns the index that Rows.Add gives the appended row.
            int rowNum = Rows.Add(row);
            return rowNum;
        }

        public void Update(IEnumerable<CyPlaceDirective> directives)
        {
            // The flag is set before the null check and cleared at the end, so a null sequence
            // leaves the rows untouched and still resets the flag.
            m_updating = true;

            if (directives != null)
            {
                SuspendUpdates();

                int currRowIndex = 0;

                foreach (var directive in directives)
                {
                    // For example, with 3 rows and 5 directives, rows 0 to 2 are overwritten and
                    // two rows are appended. With 5 rows and 2 directives, rows 0 and 1 are
                    // overwritten, and the loop below removes rows 4, 3 and 2 from the end.
                    if (currRowIndex < Rows.Count)
                    {
                        Rows[currRowIndex].Cells[ComponentColName].Value = directive.Name;
                        Rows[currRowIndex].Cells[TypeColName].Value = directive.Type;
                        Rows[currRowIndex].Cells[ValueColName].Value = directive.Value;
                    }
                    else
                    {
                        CyTableViewRow row = CreateRow();
                        this.Rows.Add(row);

                        row.Cells[ComponentColName].Value = directive.Name;
                        row.Cells[TypeColName].Value = directive.Type;
                        row.Cells[ValueColName].Value = directive.Value;
                    }

                    ++currRowIndex;
                }

                // Remove unused rows
                while (Rows.Count > currRowIndex)
                {
                    Rows.RemoveAt(Rows.Count - 1);
                }

                ResumeUpdates();
            }

            m_updating = false;
        }

        public void SetPlaceDirCellErrorText(int rowIndex, int colIndex, string error)
        {
            CyTableViewRow row = Rows[rowIndex];

            // Only the named column keeps an error, and every other cell in the row is cleared.
            // Passing an empty error clears the whole row.
            for (int i = 0; i < row.Cells.Count; ++i)
            {
                row.Cells[i].ErrorText = (i == colIndex) ? error : String.Empty;
            }

            // For any column but the first, the error icon is moved to the middle-left of the
            // cell.
            if (colIndex != 0)
            {
                row.Cells[colIndex].ErrorIconAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            }
        }

        /// <summary>
        /// Left empty so the base double-click handling doesn't run.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // no doubleclicking on the rows since type is set to combo box which takes care of itself.
        }

        //this function is called to go to row with error
        public void GoToErrorRow(string index)
        {
            int rowIndex = 0;
            // The index arrives as text, and non-numeric or out-of-range values are ignored. For
            // example, "2" with 3 rows selects the third row, while "3" does nothing.
            if (Int32.TryParse(index, out rowIndex) && rowIndex >= 0 && rowIndex < Rows.Count)
            {
                var row = Rows[rowIndex];
                if (row != null)
                {
                    Selection.SelectedItem = row;
                }
            }
        }
    }

    /// <summary>
    /// Carries a changed cell's row index, column name and new text; the fields are set only in the
    /// constructor.
    /// </summary>
    class CyTableCellTextEventArgs : EventArgs
    {
        private int m_rowIndex;
        private string m_colName;
        private string m_changedValue;

        public int RowIndex
        {
            get
            {
                return m_rowIndex;
            }
        }

        public string ColName
        {
            get
            {
                return m_colName;
            }
        }

        public string ChangedValue
        {
            get
            {
                return m_changedValue;
            }
        }

        public CyTableCellTextEventArgs(int rowIndex, string colName, string changedValue)
        {
            m_rowIndex = rowIndex;
            m_colName = colName;
            m_changedValue = changedValue;
        }
    }
}
