/*
 * Displays and edits a protection level for each device flash row, as a grid of drop-down cells
 * holding sixteen flash rows per grid row, plus a From/to range tool that applies one level to a
 * span of rows. The constructor builds the level items from the model, writes the description text
 * and configures the table. It then creates every cell in CreateTable and loads values and error
 * text with Update and UpdateErrors. Flash row n always maps to grid row n / 16 and column n % 16.
 * The control changes no model itself: cell edits and Set-button ranges leave it only as
 * ProtectionLevelChanged events carrying a first and last flash row.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

using NorleNo.Common.Db.DeviceDb.Catalog;


#endregion

namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
{
    internal class CyFlashSecurityControl : UserControl
    {
        /// <summary>
        /// Number of flash rows shown in one grid row; the grid has this many drop-down columns
        /// plus one read-only range-label column.
        /// </summary>
        private const Int32 m_numFlashRowsPerTableRow = 16;

        public CyFlashSecurityControl(CyFlashSecurityModel model)
        {
            InitializeComponent();
            m_descTextBox.ScrollBars = ScrollBars.Vertical;
            m_levelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            // Builds one combo item per model level, in model order, and collects a
            // comma-separated list of level names for the description; a level outside the four
            // cases still gets an item but adds no text.
            int index = 0;
            string protectionLevelDescriptions = String.Empty;
            CyProtectionLevelComboItem[] items = new CyProtectionLevelComboItem[model.NumProtectionLevels];
            foreach (CyFlashProtectionLevel level in model.ProtectionLevels)
            {
                items[index++] = new CyProtectionLevelComboItem(level);
                switch (level)
                {
                    case CyFlashProtectionLevel.Unprotected :
                        protectionLevelDescriptions += ralrilor.FS_UnprotectedName + ", ";
                        break;
                    case CyFlashProtectionLevel.DisableExternalWrite :
                        protectionLevelDescriptions += ralrilor.FS_FactoryUpgradeDesc + ", ";
                        break;
                    case CyFlashProtectionLevel.DisableInternalWrite :
                        protectionLevelDescriptions += ralrilor.FS_FieldUpgradeDesc + ", ";
                        break;
                    case CyFlashProtectionLevel.ReadProtected :
                        protectionLevelDescriptions += ralrilor.FS_FullProtectionName + ", ";
                        break;
                }
            }
            // Removes the trailing ", " left by the last appended name; an empty list is left as
            // is.
            if (protectionLevelDescriptions.Length > 0)
            {
                protectionLevelDescriptions = protectionLevelDescriptions.Substring(0, protectionLevelDescriptions.Length-2);
            }
            
            m_levelComboBox.Items.AddRange(items);

            UInt32 rowSize = model.DWRMgr.SelectedDevice.DeviceParams.FlashRowSizeBytes;
            // The description is filled with the row size in bytes, the number of levels and the
            // joined level names.
            m_descTextBox.Text = String.Format(ralrilor.FS_Description, rowSize, items.Length, protectionLevelDescriptions);

            m_tv = new CyTableView<CyTableViewCellSelector>();
            m_tv.Dock = DockStyle.Fill;
            m_tv.RowHeadersVisible = true;
            m_tv.RowHeadersWidth = 150;
            m_tv.DefaultRowHeadersStyle.Alignment = StringAlignment.Far;
            m_tv.DefaultRowHeadersStyle.Padding = new Padding(0,0,7,0);
            m_tv.AllowUserToDeleteRows = false;
            m_tv.CurrentCellRequired = false;
            m_tv.DefaultCellStyle.Alignment = StringAlignment.Center;
            m_tv.DefaultCellStyle.ShowDisabledOnReadonly = true;
            m_tv.HideSelection = true;

            m_tv.ShowCellErrors = true;
            m_tv.ShowRowErrors = false;

            // corner header
            m_tv.TopLeftHeaderCell.Text = "OFFSET:";
            m_tv.TopLeftHeaderCell.CellStyle.Alignment = StringAlignment.Far;

            m_tv.CellValueChanged += new EventHandler<CyTableViewCellEventArgs>(m_tv_CellValueChanged);
            m_tv.Selection.SelectionChanged += new EventHandler<CyTableViewSelectionEventArgs<CyTableViewCell>>(Selection_SelectionChanged);

            m_splitContainer.Panel1.Controls.Add(m_tv);
            // Order matters: the chained assignment sets MaxNumRows first, which raises both
            // up-down maxima, and only then sets MaxRowValue, so the value is never above the
            // current Maximum.
            MinRowValue = 0;
            MaxRowValue = MaxNumRows = model.NumRows - 1;
            // Selects the Unprotected item in the range combo, or clears the selection if the
            // model does not offer that level.
            FlashProtectionLevel = CyFlashProtectionLevel.Unprotected;
            CreateTable(model, items);
            m_setButton.Click += new EventHandler(m_setButton_Click);

            // Cells are created with the first item as a placeholder; Update then replaces it with
            // the model's real level for every row.
            Update(model);
            UpdateErrors(model);
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor; it runs only on the disposing path.
        /// </summary>
        private void PerformDispose()
        {
            m_tv.CellValueChanged -= m_tv_CellValueChanged;
            m_tv.Selection.SelectionChanged -= Selection_SelectionChanged;
            m_setButton.Click -= m_setButton_Click;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void m_tv_CellValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            // Only drop-down cells carry a level; changes to padding or range-label text cells are
            // ignored.
            CyFlashSecurityComboBoxCell cell = e.Cell as CyFlashSecurityComboBoxCell;
            if (cell != null)
            {
                UInt32 index = GetFlashRowNumber(cell);
                CyFlashProtectionLevel protectionLevel = cell.SelectedItem.FlashProtectionLevel;
                // A single-cell edit is raised as a range whose first and last row are the same
                // flash row number.
                OnProtectionLevelChanged(new CyFlashSecurityEventArgs(protectionLevel, index, index));
                UpdateCellColor(cell);
            }
        }
        
        private void m_setButton_Click(object sender, EventArgs e)
        {
            // Min and max are swapped if needed, so "From 9 to 3" and "From 3 to 9" both raise the
            // range 3 to 9.
            UInt32 min = (UInt32)Math.Min(m_minNumericUpDown.Value, m_maxNumericUpDown.Value);
            UInt32 max = (UInt32)Math.Max(m_minNumericUpDown.Value, m_maxNumericUpDown.Value);
            CyProtectionLevelComboItem item = m_levelComboBox.SelectedItem as CyProtectionLevelComboItem;
            // With no level selected in the range combo, the click raises nothing.
            if (item == null)
            {
                return;
            }
            
            OnProtectionLevelChanged(new CyFlashSecurityEventArgs(item.FlashProtectionLevel, min, max));
        }

        /// <summary>
        /// Add and remove are serialised on m_lock so concurrent subscribers cannot lose each
        /// other's delegate updates.
        /// </summary>
        public event EventHandler<CyFlashSecurityEventArgs> ProtectionLevelChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_protectionLevelChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_protectionLevelChanged -= value;
                }
            }
        }

        protected virtual void OnProtectionLevelChanged(CyFlashSecurityEventArgs e)
        {
            CyBasic.RaiseEvent(m_protectionLevelChanged, this, e);
        }

        public event EventHandler SelectedRowChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_selectedRowChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_selectedRowChanged -= value;
                }
            }
        }

        protected virtual void OnSelectedRowChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_selectedRowChanged, this, e);
        }

        /// <summary>
        /// Any selection change in the grid is forwarded as SelectedRowChanged; listeners read
        /// SelectedRowNum to find the row.
        /// </summary>
        private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewCell> e)
        {
            OnSelectedRowChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Returns the flash row number of the selected drop-down cell, or -1 when nothing is
        /// selected or the selection is a padding or range-label cell.
        /// </summary>
        public Int64 SelectedRowNum
        {
            get
            {
                CyFlashSecurityComboBoxCell cell = m_tv.Selection.SelectedItem as CyFlashSecurityComboBoxCell;
                if (cell != null)
                {
                    return GetFlashRowNumber(cell);
                }
                return -1;
            }
        }

        /// <summary>
        /// Bounds updates are suspended while hundreds of cells are added and resumed at the end.
        /// </summary>
        private void CreateTable(CyFlashSecurityModel model, CyProtectionLevelComboItem[] items)
        {
            m_tv.SuspendBoundsUpdates();

            UInt32 rowSize  = model.DWRMgr.SelectedDevice.DeviceParams.FlashRowSizeBytes;
            
            // Column headers are byte offsets within a grid row, in hex: with a row size of 64
            // they read 000, 040, 080 … 3C0.
            for (UInt32 colIndex = 0; colIndex < m_numFlashRowsPerTableRow; colIndex++)
            {
                UInt32 val = rowSize * colIndex;
                String colHeaderText = val.ToString("X3");
                _createColumn(colHeaderText, false);
            }

            _createColumn(ralrilor.FS_RowHeaderText, true);

            // rowCount counts drop-down cells created so far, so the loop stops after exactly
            // model.NumRows flash rows.
            Int32 rowCount = 0;
            // Grid rows are rounded up: 20 flash rows give two grid rows, the second holding flash
            // rows 16 to 19.
            Int32 numRows = (Int32)Math.Ceiling((Double)model.NumRows / m_numFlashRowsPerTableRow);
            for (UInt32 rowIndex = 0; rowIndex < numRows; rowIndex++)
            {
                CyTableViewRow row = new CyTableViewRow();

                UInt32 val = rowIndex * m_numFlashRowsPerTableRow * rowSize;
                String valString = val.ToString("X4");
                // The row header is the start address of the grid row in hex; only the first row
                // is prefixed with "BASE ADDR: ".
                row.HeaderCell.Text = (val == 0) ? "BASE ADDR: " + valString : valString;

                for (Int32 i = 0; i < m_numFlashRowsPerTableRow; i++)
                {
                    CyFlashSecurityComboBoxCell cell = new CyFlashSecurityComboBoxCell();
                    cell.DisplayStyle = CyTableViewComboBoxDisplayStyle.Text;
                    cell.DropDownStyle = ComboBoxStyle.DropDownList;
                    cell.DropDownWidth = 200;
                    cell.DisplayMember = "ShortName";
                    cell.Items.AddRange(items);
                    cell.Value = items[0];
                    row.Cells.Add(cell);

                    ++rowCount;
                    // Once the last flash row is placed, the remaining columns of this grid row
                    // are filled with read-only text cells so every row has the same column count;
                    // with 20 rows the second grid row gets 4 drop-downs and 12 padding cells.
                    if (rowCount == model.NumRows)
                    {
                        ++i;
                        for (; i < m_numFlashRowsPerTableRow; i++)
                        {
                            CyTableViewTextCell emptyCell = new CyTableViewTextCell(false);
                            emptyCell.Readonly = true;
                            row.Cells.Add(emptyCell);
                        }
                    }
                }

                UInt32 pos = rowIndex * m_numFlashRowsPerTableRow;
                UInt32 end = pos + m_numFlashRowsPerTableRow - 1;
                // The range label always spans sixteen numbers (for example "16-31"), even on a
                // padded last row.
                String str = String.Format("{0}-{1}", pos, end);
                CyTableViewTextCell rowHeaderCell = new CyTableViewTextCell(false, str);
                row.Cells.Add(rowHeaderCell);
                
                m_tv.Rows.Add(row);

                // Stops before building grid rows that would hold no flash rows.
                if (rowCount == model.NumRows)
                {
                    break;
                }
            }

            m_tv.ResumeBoundsUpdates();
        }

        /// <summary>
        /// Every column shares width equally through FillWeight 1 in fill mode, and automatic
        /// sorting is off so cell positions, and with them flash row numbers, never change.
        /// </summary>
        private void _createColumn(String text, Boolean readOnly)
        {
            CyTableViewColumn colHeader = new CyTableViewColumn();
            colHeader.HeaderCell.Text = text;
            colHeader.FillWeight = 1;
            colHeader.SizeMode = CyTableViewSizeMode.Fill;
            colHeader.Readonly = readOnly;
            colHeader.SortAutomatically = false;
            m_tv.Columns.Add(colHeader);
        }

        /// <summary>
        /// Flash row number is grid row index times sixteen plus column position: the cell at grid
        /// row 2, column 5 is flash row 37.
        /// </summary>
        private UInt32 GetFlashRowNumber(CyTableViewCell cell)
        {
            return (UInt32)((cell.OwningRow.Index * m_numFlashRowsPerTableRow) + cell.OwningRow.Cells.IndexOf(cell));
        }

        /// <summary>
        /// Inverse of GetFlashRowNumber: row 37 gives grid row 2, column 5. Returns null past the
        /// last grid row; a number in the padded part of the last row returns a padding text cell.
        /// </summary>
        private CyTableViewCell GetAssociatedCell(Int32 rowNumber)
        {
            Int32 rowWithinTable = rowNumber / m_numFlashRowsPerTableRow;
            Int32 columnWithinTable = rowNumber - (rowWithinTable * m_numFlashRowsPerTableRow);

            if (m_tv.Rows.Count > rowWithinTable && m_tv.Rows[rowWithinTable].Cells.Count > columnWithinTable)
            {
                return m_tv.Rows[rowWithinTable].Cells[columnWithinTable];
            }
            return null;
        }

        /// <summary>
        /// Selects the item matching the level; if no item matches, the cell keeps its current
        /// value.
        /// </summary>
        private void SetValue(CyFlashSecurityComboBoxCell cell, CyFlashProtectionLevel level)
        {
            foreach (CyProtectionLevelComboItem item in cell.Items)
            {
                if (item.FlashProtectionLevel == level)
                {
                    cell.Value = item;
                    break;
                }
            }
        }

        public void CommitChanges()
        {
            m_tv.EndEdit();
        }

        /// <summary>
        /// True while the current cell holds an edit not yet pushed through CommitChanges
        /// (EndEdit).
        /// </summary>
        public Boolean ContainsUncommitedChanges
        {
            get
            {
                return m_tv.IsCurrentCellDirty;
            }
        }

        public void Update(CyFlashSecurityModel model)
        {
            // The change handler is detached while values are loaded so that programmatic updates
            // are not raised back as user ProtectionLevelChanged events.
            m_tv.CellValueChanged -= new EventHandler<CyTableViewCellEventArgs>(m_tv_CellValueChanged);
            m_tv.SuspendBoundsUpdates();
            Dictionary<UInt32, CyFlashProtectionLevel> levels = model.GetProtectionLevels();

            // get flash cells
            foreach (CyTableViewCell cell in m_tv.GetAllCells())
            {
                CyFlashSecurityComboBoxCell flashCell = cell as CyFlashSecurityComboBoxCell;
                if (flashCell != null)
                {
                    UInt32 rowNumber = GetFlashRowNumber(flashCell);
                    // The dictionary indexer throws KeyNotFoundException if the model has no entry
                    // for a flash row shown in the grid.
                    CyFlashProtectionLevel protectionLevel = levels[rowNumber];

                    SetValue(flashCell, protectionLevel);
                    UpdateCellColor(flashCell);
                }
            }

            m_tv.ResumeBoundsUpdates();
            m_tv.CellValueChanged += new EventHandler<CyTableViewCellEventArgs>(m_tv_CellValueChanged);
        }

        /// <summary>
        /// Shows the reason label and hides the range tool when not editable; the label sits at the
        /// same position as label1, so only one of them is visible.
        /// </summary>
        internal void SetEditable(Boolean editable, String reason)
        {
            m_lblReadOnlyReason.Text = reason;
            m_lblReadOnlyReason.Visible = !editable;

            label1.Visible                              = editable;
            label2.Visible                              = editable;
            m_maxNumericUpDown.Visible                  = editable;
            m_minNumericUpDown.Visible                  = editable;
            m_levelComboBox.Visible                     = editable;
            m_setButton.Visible                         = editable;

            // The last column (range labels) is skipped; it stays read-only as created.
            for (Int32 i = 0; i < m_tv.Columns.Count - 1; i++)
            {
                m_tv.Columns[i].Readonly = !editable;
            }

            m_splitContainer.Panel2.Enabled = editable;
        }

        private static void UpdateCellColor(CyFlashSecurityComboBoxCell cell)
        {
            // Unprotected clears the style back to the table default; each other level gets a
            // fresh style with its own background colour.
            CyFlashProtectionLevel protectionLevel = cell.SelectedItem.FlashProtectionLevel;
            switch (protectionLevel)
            {
                case CyFlashProtectionLevel.Unprotected:
                    cell.CellStyle = null;
                    break;
                case CyFlashProtectionLevel.DisableExternalWrite:
                    cell.CellStyle = new CyTableViewStyle();
                    cell.CellStyle.BackColor = Color.LemonChiffon;
                    break;
                case CyFlashProtectionLevel.DisableInternalWrite:
                    cell.CellStyle = new CyTableViewStyle();
                    cell.CellStyle.BackColor = Color.FromArgb(179, 193, 214); //lightblue
                    break;
                case CyFlashProtectionLevel.ReadProtected:
                    cell.CellStyle = new CyTableViewStyle();
                    cell.CellStyle.BackColor = Color.Pink;
                    break;
            }
        }

 
        public void UpdateErrors(CyFlashSecurityModel model)
        {
            m_tv.SuspendBoundsUpdates();

            // Error text is looked up by the flash row number as a string and placed with the same
            // row / 16, row % 16 mapping used elsewhere.
            for (int i = 0; i < model.NumRows; i++)
            {
                string error = model.GetErrorMsg(i.ToString());
                int row = i / 16;
                int col = i % 16;
                m_tv.Rows[row].Cells[col].ErrorText = error;
            }
            m_tv.ResumeBoundsUpdates();
        }

        /// <summary>
        /// Highest selectable row index (NumRows - 1); setting it also caps both range up-downs.
        /// </summary>
        public UInt32 MaxNumRows
        {
            get { return m_numRows; }
            set
            {
                m_numRows                   = value;
                m_minNumericUpDown.Maximum  = value;
                m_maxNumericUpDown.Maximum  = value;
            }
        }

        public UInt32 MinRowValue
        {
            get
            {
                // NumericUpDown holds a decimal; it is rounded before conversion to an unsigned
                // row number.
                return (UInt32)Math.Round(m_minNumericUpDown.Value);
            }
            set
            {
                m_minNumericUpDown.Value = value;
            }
        }

        public UInt32 MaxRowValue
        {
            get
            {
                return (UInt32)Math.Round(m_maxNumericUpDown.Value);
            }
            set
            {
                m_maxNumericUpDown.Value = value;
            }
        }

        public CyFlashProtectionLevel FlashProtectionLevel
        {
            get
            {
                CyProtectionLevelComboItem item = m_levelComboBox.SelectedItem as CyProtectionLevelComboItem;
                return item.FlashProtectionLevel;
            }
            // Selects the first combo item with the given level, or clears the selection if none
            // exists.
            set
            {
                foreach (CyProtectionLevelComboItem item in m_levelComboBox.Items)
                {
                    if (item.FlashProtectionLevel == value)
                    {
                        m_levelComboBox.SelectedItem = item;
                        return;
                    }
                }
                m_levelComboBox.SelectedItem = null;
            }
        }

        /// <summary>
        /// Focuses the grid, makes the cell for the flash row current and scrolls it to the top if
        /// it is off screen; unknown rows leave the current cell unchanged.
        /// </summary>
        internal void GoTo(Int32 rowNum)
        {
            m_tv.Focus();
            CyTableViewCell cell = GetAssociatedCell(rowNum);
            if (cell != null)
            {
                m_tv.CurrentCell = cell;
                if (!m_tv.CurrentCell.Displayed)
                {
                    // A failure while scrolling is ignored, leaving the cell current but possibly
                    // not scrolled into view.
                    try
                    {
                        m_tv.EnsureCurrentCellVisible(CyScrollPosition.Top);
                    }
                    catch(Exception)
                    {
                        // no-op
                    }
                }
            }
        }

        /// <summary>
        /// Builds the child controls: the range row across the top and a split container whose
        /// fixed lower panel holds the description text; the table is added to the upper panel
        /// later by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CyFlashSecurityControl));
            this.label1 = new Label();
            this.label2 = new Label();
            this.m_lblReadOnlyReason = new Label();
            this.m_levelComboBox = new ComboBox();
            this.m_setButton = new CyButton();
            this.m_splitContainer = new SplitContainer();
            this.m_descTextBox = new TextBox();
            this.m_minNumericUpDown = new NumericUpDown();
            this.m_maxNumericUpDown = new NumericUpDown();
            this.m_splitContainer.Panel2.SuspendLayout();
            this.m_splitContainer.SuspendLayout();
            ((ISupportInitialize)(this.m_minNumericUpDown)).BeginInit();
            ((ISupportInitialize)(this.m_maxNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(2, 7);
            this.label1.Margin = new Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(53, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "From row:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(106, 7);
            this.label2.Margin = new Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(16, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "to";
            // 
            // m_levelComboBox
            // 
            this.m_levelComboBox.FormattingEnabled = true;
            this.m_levelComboBox.Location = new Point(188, 5);
            this.m_levelComboBox.Margin = new Padding(2, 2, 2, 2);
            this.m_levelComboBox.Name = "m_levelComboBox";
            this.m_levelComboBox.Size = new Size(162, 21);
            this.m_levelComboBox.TabIndex = 2;
            // 
            // m_setButton
            // 
            this.m_setButton.AutoSize = true;
            this.m_setButton.FlatStyle = FlatStyle.System;
            this.m_setButton.Location = new Point(354, 4);
            this.m_setButton.Margin = new Padding(2, 2, 2, 2);
            this.m_setButton.Name = "m_setButton";
            this.m_setButton.Size = new Size(75, 23);
            this.m_setButton.TabIndex = 3;
            this.m_setButton.Text = "Set";
            this.m_setButton.UseVisualStyleBackColor = true;
            // 
            // m_lblReadOnlyReason
            // 
            this.m_lblReadOnlyReason.AutoSize = true;
            this.m_lblReadOnlyReason.Location = new Point(2, 7);
            this.m_lblReadOnlyReason.Margin = new Padding(2, 0, 2, 0);
            this.m_lblReadOnlyReason.Name = "m_lblReadOnlyReason";
            this.m_lblReadOnlyReason.Size = new Size(53, 13);
            this.m_lblReadOnlyReason.TabIndex = 0;
            this.m_lblReadOnlyReason.Text = "";
            // 
            // m_descTextBox
            // 
            this.m_descTextBox.Dock = DockStyle.Fill;
            this.m_descTextBox.Location = new Point(0, 0);
            this.m_descTextBox.Margin = new Padding(2, 2, 2, 2);
            this.m_descTextBox.Multiline = true;
            this.m_descTextBox.Name = "m_descTextBox";
            this.m_descTextBox.ReadOnly = true;
            this.m_descTextBox.Size = new Size(423, 41);
            this.m_descTextBox.TabIndex = 0;
            this.m_descTextBox.Text = resources.GetString("m_descTextBox.Text");
            // 
            // m_splitContainer
            // 
            this.m_splitContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_splitContainer.BorderStyle = BorderStyle.FixedSingle;
            this.m_splitContainer.FixedPanel = FixedPanel.Panel2;
            this.m_splitContainer.Location = new Point(4, 28);
            this.m_splitContainer.Margin = new Padding(2, 2, 2, 2);
            this.m_splitContainer.Name = "m_splitContainer";
            this.m_splitContainer.Orientation = Orientation.Horizontal;
            this.m_splitContainer.Panel2.Controls.Add(this.m_descTextBox);
            this.m_splitContainer.Panel2MinSize = this.m_descTextBox.Height;
            this.m_splitContainer.Size = new Size(425, 249);
            this.m_splitContainer.SplitterDistance = this.m_splitContainer.Height - this.m_descTextBox.Height;
            this.m_splitContainer.SplitterWidth = 3;
            this.m_splitContainer.TabIndex = 4;
            // 
            // m_minNumericUpDown
            // 
            this.m_minNumericUpDown.Location = new Point(58, 6);
            this.m_minNumericUpDown.Margin = new Padding(2, 2, 2, 2);
            this.m_minNumericUpDown.Name = "m_minNumericUpDown";
            this.m_minNumericUpDown.Size = new Size(43, 20);
            this.m_minNumericUpDown.TabIndex = 0;
            // 
            // m_maxNumericUpDown
            // 
            this.m_maxNumericUpDown.Location = new Point(125, 6);
            this.m_maxNumericUpDown.Margin = new Padding(2, 2, 2, 2);
            this.m_maxNumericUpDown.Name = "m_maxNumericUpDown";
            this.m_maxNumericUpDown.Size = new Size(43, 20);
            this.m_maxNumericUpDown.TabIndex = 1;
            // 
            // CyFlashSecurityControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.m_maxNumericUpDown);
            this.Controls.Add(this.m_minNumericUpDown);
            this.Controls.Add(this.m_splitContainer);
            this.Controls.Add(this.m_setButton);
            this.Controls.Add(this.m_lblReadOnlyReason);
            this.Controls.Add(this.m_levelComboBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Margin = new Padding(2, 2, 2, 2);
            this.MinimumSize = new Size(305, 92);
            this.Name = "CyFlashSecurityControl";
            this.Size = new Size(432, 280);
            this.m_splitContainer.Panel2.ResumeLayout(false);
            this.m_splitContainer.Panel2.PerformLayout();
            this.m_splitContainer.ResumeLayout(false);
            ((ISupportInitialize)(this.m_minNumericUpDown)).EndInit();
            ((ISupportInitialize)(this.m_maxNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Guards the two event delegate fields below during add and remove.
        /// </summary>
        private readonly Object m_lock = new Object();
        private CyTableView<CyTableViewCellSelector> m_tv;
        /// <summary>
        /// Backing value of MaxNumRows.
        /// </summary>
        private UInt32 m_numRows;
        private EventHandler<CyFlashSecurityEventArgs> m_protectionLevelChanged;
        private EventHandler m_selectedRowChanged;

        private IContainer components = null;
        private Label label1;
        private Label label2;
        private Label m_lblReadOnlyReason;
        private ComboBox m_levelComboBox;
        private CyButton m_setButton;
        private SplitContainer m_splitContainer;
        private TextBox m_descTextBox;
        private NumericUpDown m_minNumericUpDown;
        private NumericUpDown m_maxNumericUpDown;
    }
}
