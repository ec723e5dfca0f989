/*
 * A grid that lists state variables one per row, keeping each CyStateVariable object in the row's
 * Tag and rendering its fields into read-only text columns. Cells cannot be typed into, so the
 * only way to edit is the "..." button column. Clicking it opens a CyStateVarEditor dialog, and on
 * OK the edited variable is written back into the row, first committing a real row when the click
 * was on the new-row placeholder. Rows whose variable is not user-editable get a disabled button
 * and refuse user deletion. The StateVariables property replaces all rows when set and, when read,
 * yields the Tag objects of rows that have one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Db.GarreTec.ExpressContent
{
    public class CyStateVarDataGridView : CyDataGridView
    {
        #region member vars
        /// <summary>
        /// Column indexes returned by Columns.Add in the constructor; SetRowValue and the click
        /// handler address cells only through these, so the column order is set by the order of the
        /// Add calls.
        /// </summary>
        int m_sizeColNum;
        int m_signColNum;
        int m_nameColNum;
        int m_elemVsArrayColNum;
        int m_elemCountColNum;
        int m_visibilityColNum;
        int m_discreteVsContColNum;
        int m_contMinColNum;
        int m_contMaxColNum;
        int m_editButtonColNum;
        string m_componentName;
        #endregion

        #region properties
        public string ComponentName
        {
            get { return m_componentName; }
            set { m_componentName = value; }
        }
        #endregion

        #region construction and initialization
        public CyStateVarDataGridView()
            : this(string.Empty)
        { }

        public CyStateVarDataGridView(string componentName)
        {
            m_componentName = componentName;
            // With EditProgrammatically, users cannot type into cells; displayed values change
            // only when SetRowValue runs.
            EditMode = DataGridViewEditMode.EditProgrammatically;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RowHeadersVisible = false;

            m_sizeColNum = Columns.Add(new DataGridViewTextBoxColumn());
            Columns[m_sizeColNum].HeaderText = "Size";
            Columns[m_sizeColNum].ReadOnly = true;
            Columns[m_sizeColNum].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            m_signColNum = Columns.Add(new DataGridViewTextBoxColumn());
            Columns[m_signColNum].HeaderText = "Sign";
            Columns[m_signColNum].ReadOnly = true;
            Columns[m_signColNum].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            m_nameColNum = Columns.Add(new DataGridViewTextBoxColumn());
            Columns[m_nameColNum].HeaderText = "Name";
            Columns[m_nameColNum].ReadOnly = true;
            Columns[m_nameColNum].MinimumWidth = 50;
            // Name is the only column that fills the leftover width, with a 50-pixel floor; the
            // other text columns size to their contents.
            Columns[m_nameColNum].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            m_elemVsArrayColNum = Columns.Add(new DataGridViewTextBoxColumn());
            Columns[m_elemVsArrayColNum].HeaderText = "Type";
            Columns[m_elemVsArrayColNum].ReadOnly = true;
            // The light-yellow background is set on the column's cell template, so rows added
            // later inherit it.
            Columns[m_elemVsArrayColNum].CellTemplate.Style.BackColor = Color.LightYellow;
            Columns[m_elemVsArrayColNum].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            m_elemCountColNum = Columns.Add(new DataGridViewTextBoxColumn());
            Columns[m_elemCountColNum].HeaderText = "Count";
            Columns[m_elemCountColNum].ReadOnly = true;
            Columns[m_elemCountColNum].CellTemplate.Style.BackColor = Color.LightYellow;
            Columns[m_elemCountColNum].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            m_visibilityColNum = Columns.Add(new DataGridViewTextBoxColumn());
            Columns[m_visibilityColNum].HeaderText = "Scope";
            Columns[m_visibilityColNum].ReadOnly = true;
            Columns[m_visibilityColNum].CellTemplate.Style.BackColor = Color.LightYellow;
            Columns[m_visibilityColNum].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            m_discreteVsContColNum = Columns.Add(new DataGridViewTextBoxColumn());
            Columns[m_discreteVsContColNum].HeaderText = "Style";
            Columns[m_discreteVsContColNum].ReadOnly = true;
            Columns[m_discreteVsContColNum].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            m_contMinColNum = Columns.Add(new DataGridViewTextBoxColumn());
            Columns[m_contMinColNum].HeaderText = "Min";
            Columns[m_contMinColNum].ReadOnly = true;
            Columns[m_contMinColNum].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            m_contMaxColNum = Columns.Add(new DataGridViewTextBoxColumn());
            Columns[m_contMaxColNum].HeaderText = "Max";
            Columns[m_contMaxColNum].ReadOnly = true;
            Columns[m_contMaxColNum].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            // The button shows the fixed text "..." on every row; SetRowValue casts its cells to
            // CyDataGridViewDisableButtonCell to enable or disable them per row.
            CyDataGridViewDisableButtonColumn buttonColumn = new CyDataGridViewDisableButtonColumn();
            buttonColumn.UseColumnTextForButtonValue = true;
            buttonColumn.Text = "...";
            buttonColumn.Width = 40;
            m_editButtonColNum = Columns.Add(buttonColumn);
        }
        #endregion

        protected override void OnCellContentClick(DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == m_editButtonColNum)
            {
                // A row with no Tag yields null and still opens the editor, so a new variable can
                // be created; a row holding a variable opens it only when UserEditable is true.
                CyStateVariable var = GetStateVar(e.RowIndex);
                if (var == null || var.UserEditable)
                {
                    using (CyStateVarEditor editor = new CyStateVarEditor())
                    {
                        editor.SetStateVariable(var, m_componentName);
                        if (editor.ShowDialog() == DialogResult.OK)
                        {
                            // Rows.Add inserts a row above the new-row placeholder, at the
                            // placeholder's old index, so e.RowIndex then points at the committed
                            // row that SetRowValue fills.
                            if (Rows[e.RowIndex].IsNewRow)
                                Rows.Add();
                            SetRowValue(e.RowIndex, editor.GetStateVariable());
                        }
                    }
                }
            }
            // The base call runs for every click, so CellContentClick subscribers are still
            // notified, after any dialog has closed.
            base.OnCellContentClick(e);
        }

        protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
        {
            // if the var is not user editable then don't delete it
            CyStateVariable var = GetStateVar(e.Row.Index);
            // Rows with no variable attached are left to the default delete behaviour.
            if(var != null && !var.UserEditable)
                e.Cancel = true;
            base.OnUserDeletingRow(e);
        }

        #region public methods
        public void AddStateVariable(CyStateVariable var)
        {
            // Rows.Add returns the index of the appended row, which SetRowValue then fills.
            int rowIndex = Rows.Add();
            SetRowValue(rowIndex, var);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Stores var in the row Tag and writes one display value per column. var must not be null,
        /// because every field is read without a check. Min and Max are blank unless DataType is
        /// CONTINUOUS. For example, a StorageSize of 8 is shown as "8 bit".
        /// </summary>
        void SetRowValue(int rowIndex, CyStateVariable var)
        {
            Rows[rowIndex].Tag = var;
            this[m_sizeColNum, rowIndex].Value = string.Format("{0} bit", var.StorageSize.ToString());
            this[m_signColNum, rowIndex].Value = var.IsSigned ? GarreTecResource.SignedText : GarreTecResource.UnsignedText;
            this[m_nameColNum, rowIndex].Value = var.FullName;
            this[m_elemVsArrayColNum, rowIndex].Value = var.IsArray ? GarreTecResource.ArrayText : GarreTecResource.ElementText;
            this[m_elemCountColNum, rowIndex].Value = var.NumElements;
            this[m_visibilityColNum, rowIndex].Value = var.Visibility;
            this[m_discreteVsContColNum, rowIndex].Value = var.DataType;
            this[m_contMinColNum, rowIndex].Value = var.DataType == DataType.CONTINUOUS ? 
                var.ContinuousMin.ToString() : string.Empty;
            this[m_contMaxColNum, rowIndex].Value = var.DataType == DataType.CONTINUOUS ?
                var.ContinuousMax.ToString() : string.Empty;
            CyDataGridViewDisableButtonCell buttonCell = (CyDataGridViewDisableButtonCell)this[m_editButtonColNum, rowIndex];
            // The button state mirrors UserEditable, the same flag the click and delete handlers
            // check.
            buttonCell.Enabled = var.UserEditable;
        }

        CyStateVariable GetStateVar(int rowIndex)
        {
            return (CyStateVariable)Rows[rowIndex].Tag;
        }
        #endregion

        #region internal api's
        public IEnumerable<CyStateVariable> StateVariables
        {
            get
            {
                // The iterator is lazy: rows are read only while the caller enumerates, and rows
                // without a Tag are skipped.
                for (int i = 0; i < RowCount; i++)
                {
                    CyStateVariable var = GetStateVar(i);
                    if (var != null)
                        yield return var;
                }
            }
            set
            {
                // Existing rows are cleared first, and a null value leaves the grid empty.
                Rows.Clear();
                if (value != null)
                {
                    foreach (CyStateVariable var in value)
                        AddStateVariable(var);
                }
            }
        }
        #endregion
    }
}
