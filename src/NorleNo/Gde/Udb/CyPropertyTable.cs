/*
 * Shows properties as rows of three cells (name, value, check), each row tagged with a CyItemData,
 * and reports a user's edit of a row through OnPropertyChangedImpl. Subclasses fill the table with
 * AddText and AddList, empty it with Clear, and call RefreshDynamicData to read source-backed rows
 * again. The m_updating flag is set around each change the code itself makes, so
 * Table_CellValueChanged reports only edits made by the user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// A table of named properties grouped by category: each row has the property's name, its
    /// value (text or a choice from a list) and, for some, a check box. Editing a value calls
    /// OnPropertyChangedImpl with the row's key.
    /// </summary>
    public class CyPropertyTable : UserControl
    {
        /// <summary>
        /// These names are also the keys that RefreshDynamicData and Table_CellValueChanged use to
        /// look up a row's cells.
        /// </summary>
        private const string COL_NAME = "Property";
        private const string COL_VALUE = "Value";
        private const string COL_CHECK = "On";

        protected readonly CyTableView<CyTableViewCellSelector> m_table;
        /// <summary>
        /// True while the code itself changes cells; Table_CellValueChanged returns early then, so
        /// those changes never raise PropertyChanged.
        /// </summary>
        private bool m_updating;

        public event EventHandler<CyPropertyArgs> PropertyChanged;

        public CyPropertyTable()
        {
            m_table = new CyTableView<CyTableViewCellSelector>();
            m_table.Dock = DockStyle.Fill;
            m_table.Indent = 0;
            m_table.ColumnHeadersVisible = true;
            m_table.RowHeadersVisible = false;
            m_table.CurrentCellRequired = false;
            m_table.BackColor = SystemColors.Window;
            AddColumn(COL_NAME, CyTableViewSizeMode.AutoSize);
            AddColumn(COL_VALUE, CyTableViewSizeMode.Fill);
            AddColumn(COL_CHECK, CyTableViewSizeMode.AutoSize);
            m_table.CellValueChanged += Table_CellValueChanged;
            Controls.Add(m_table);
        }

        private void AddColumn(string name, CyTableViewSizeMode sizeMode)
        {
            var column = new CyTableViewColumn();
            column.Name = name;
            column.SizeMode = sizeMode;
            column.HeaderCell = new CyTableViewColumnHeaderCell();
            column.HeaderCell.Text = name;
            column.SortAutomatically = false;
            m_table.Columns.Add(column);
        }

        protected void SuspendBoundsUpdates()
        {
            m_table.SuspendBoundsUpdates();
        }

        protected void ResumeBoundsUpdates()
        {
            m_table.ResumeBoundsUpdates();
        }

        protected void Clear()
        {
            m_updating = true;
            // Both steps run under m_updating, so any value change raised while the current cell
            // and the rows go away is not reported.
            m_table.CurrentCell = null;
            m_table.Rows.Clear();
            m_updating = false;
        }

        /// <summary>
        /// A text property; value is its text, or a source it is read from (which may also give
        /// the tooltip). A check box is shown when hasCheckBox.
        /// </summary>
        protected void AddText(string key, string displayName, string description, string category, string defaultValue,
            object valueOrSource, bool hasCheckBox = false, bool isChecked = false)
        {
            ICyPropertyDataSource source = valueOrSource as ICyPropertyDataSource;
            // The source is kept in the row's CyItemData so that RefreshDynamicData can read it
            // again; a plain value has no source and is never refreshed. A null value shows as
            // empty text.
            object value = source != null ? source.GetValueForProperty() : valueOrSource;
            var valueCell = new CyTableViewTextCell(false, value == null ? string.Empty : value.ToString());
            AddRow(new CyItemData(key, defaultValue, source), displayName, description, category, valueCell, hasCheckBox, isChecked, false);
        }

        /// <summary>
        /// A property chosen from a list of options; value is matched against them by its text. A
        /// source, when given, is asked again for the value (and the options) by RefreshDynamicData.
        /// </summary>
        protected void AddList(string key, string displayName, string description, string category, object defaultValue,
            object value, IEnumerable<object> options, bool readOnly = false, ICyPropertyDataSource source = null)
        {
            // The options are copied into a list of the row's own; RefreshDynamicData may later
            // replace it with the list from an ICyComboBoxSource.
            var data = new CyItemData(key, defaultValue, source) { Options = new List<object>(options) };
            var valueCell = new CyTableViewComboBoxCell<object>(false);
            valueCell.DropDownStyle = ComboBoxStyle.DropDownList;
            FillList(valueCell, data.Options, value);
            AddRow(data, displayName, description, category, valueCell, false, false, readOnly);
        }

        private static void FillList(CyTableViewComboBoxCell<object> cell, List<object> options, object value)
        {
            cell.Items.Clear();
            cell.Items.AddRange(options);
            string text = value == null ? null : value.ToString();
            // Matching is by text, so the cell holds the first option whose ToString equals the
            // value's: a value of 3 selects an option "3". With no match, or a null value, the
            // cell gets null.
            cell.Value = options.Find(o => o != null && o.ToString() == text);
        }

        private void AddRow(CyItemData data, string displayName, string description, string category,
            CyTableViewCell valueCell, bool hasCheckBox, bool isChecked, bool readOnly)
        {
            var nameCell = new CyTableViewTextCell(false, displayName);
            nameCell.Readonly = true;
            nameCell.ToolTipText = string.Format("{0}: {1}", category, description);
            valueCell.Readonly = readOnly;
            ICyPropertyToolTipSource tips = data.Source as ICyPropertyToolTipSource;
            // A source that also gives tooltips overrides the description on the value cell only.
            valueCell.ToolTipText = tips != null ? tips.GetToolTipForProperty() : description;
            // A row without a check box still gets a read-only empty third cell, so the cast in
            // Table_CellValueChanged yields null and the row is reported as unchecked.
            CyTableViewCell checkCell = hasCheckBox ? new CyTableViewCheckBoxCell(false, isChecked)
                                                    : new CyTableViewTextCell(false, string.Empty) { Readonly = true };
            var row = new CyTableViewRow(nameCell, valueCell, checkCell);
            row.Tag = data;
            m_updating = true;
            m_table.Rows.Add(row);
            m_updating = false;
        }

        /// <summary>Reads again the value (and options) of every property that has a source.</summary>
        protected void RefreshDynamicData()
        {
            m_updating = true;
            foreach (CyTableViewRow row in m_table.Rows)
            {
                CyItemData data = row.Tag as CyItemData;
                // Rows added without a source keep whatever they show.
                if (data == null || data.Source == null) continue;
                object value = data.Source.GetValueForProperty();
                var list = row.Cells[COL_VALUE] as CyTableViewComboBoxCell<object>;
                if (list != null)
                {
                    ICyComboBoxSource options = data.Source as ICyComboBoxSource;
                    // When the source gives no options, the row keeps its earlier options and only
                    // the selection is matched again.
                    if (options != null) data.Options = options.GetOptionsForProperty();
                    FillList(list, data.Options, value);
                }
                else
                {
                    row.Cells[COL_VALUE].Value = value == null ? string.Empty : value.ToString();
                }
            }
            m_updating = false;
        }

        private void Table_CellValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            if (m_updating) return;
            CyTableViewRow row = e.Cell.OwningRow;
            CyItemData data = row.Tag as CyItemData;
            if (data == null) return;
            var check = row.Cells[COL_CHECK] as CyTableViewCheckBoxCell;
            // Whichever cell was edited, listeners get both the current value and the check state.
            OnPropertyChangedImpl(new CyPropertyArgs(data.Key, row.Cells[COL_VALUE].Value, check != null && check.Checked));
        }

        /// <summary>
        /// An override that calls the base keeps PropertyChanged raised.
        /// </summary>
        protected virtual void OnPropertyChangedImpl(CyPropertyArgs e)
        {
            EventHandler<CyPropertyArgs> handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }
    }
}
