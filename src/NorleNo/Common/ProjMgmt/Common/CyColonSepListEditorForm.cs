/*
 * A modal dialog that edits a list of strings in a one-column grid, with New, Remove, Up and Down
 * buttons to add, delete and reorder rows. The constructor uses the dialog name to pick a help
 * page and uses the browse type to pick the cell kind: a directory path cell, a file path cell
 * with a filter, or plain text. The Items setter loads the rows and the Items getter reads them
 * back in row order, dropping empty entries. The anchor directory and the relative-paths checkbox
 * are exposed through ICyRelativePathInfoProvider.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NorleNo.Common.Base.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace NorleNo.Common.ProjMgmt.Common
{
    public class CyColonSepListEditorForm : CyDialog, ICyRelativePathInfoProvider
    {
        /// <summary>
        /// The single grid column. The constructor creates it from the browse type, so its cell
        /// template decides how each entry is edited.
        /// </summary>
        DataGridViewColumn m_dataGridViewCol;
        CyColBrowseDialogType m_browseType;
        string m_fileBrowseFilter = string.Empty;
        /// <summary>
        /// When this is null or empty, the constructor hides and unchecks the checkbox, so
        /// CreateRelativeData then reports false.
        /// </summary>
        string m_anchorDir = null;

        private IContainer components;
        private CyButton m_upButton;
        private CyButton m_downButton;
        private CyButton m_removeButton;
        private CyButton m_newButton;
        private CyCancelButton m_cancelButton;
        private CyOkButton m_okButton;
        private ImageList imageList1;
        private DataGridView m_dataGridView;
        private CheckBox m_createRelativeDirsCheckBox;

        public IEnumerable<string> Items
        {
            // The iterator runs lazily, so it reads the grid when it is enumerated, not when the
            // property is read. For example, rows "a", null and "b" yield "a" and then "b".
            get
            {
                foreach (DataGridViewRow row in m_dataGridView.Rows)
                {
                    string theString = (string)row.Cells[0].Value;
                    if (!string.IsNullOrEmpty(theString))
                    {
                        yield return theString;
                    }
                }
            }

            // The setter replaces the grid contents. Null and empty items are skipped, so the
            // getter can never return them.
            set
            {
                // Remove all rows
                m_dataGridView.Rows.Clear();

                foreach (string item in value)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        // Growing RowCount appends one row. Because AllowUserToAddRows is false
                        // there is no trailing new-row placeholder, so index RowCount - 1 is the
                        // row just added.
                        m_dataGridView.RowCount = m_dataGridView.RowCount + 1;
                        DataGridViewRow row = m_dataGridView.Rows[m_dataGridView.RowCount - 1];
                        row.Cells[0].Value = item;
                    }
                }
            }
        }

        /// <summary>
        /// Used for editors without a browse dialog
        /// </summary>
        /// <param name="name"></param>
        public CyColonSepListEditorForm(string name)
            : this(name, CyColBrowseDialogType.NONE, string.Empty)
        { }

        public CyColonSepListEditorForm(string name, CyColBrowseDialogType browseType, string anchorDir)
            : this(name, browseType, string.Empty, anchorDir)
        { }

        /// <summary>
        /// InitializeComponent must run first because the code below uses the grid and the checkbox
        /// it creates. The name is matched against the resource names case-insensitively through
        /// ToLower, and it also becomes the window title.
        /// </summary>
        public CyColonSepListEditorForm(string name, CyColBrowseDialogType browseType, string fileBrowseFilter, string anchorDir)
        {
            InitializeComponent();

            this.m_browseType = browseType;
            this.m_fileBrowseFilter = fileBrowseFilter;
            this.m_anchorDir = anchorDir;

            string helpName = string.Empty;
            string nameToLower = name.ToLower();
            if (nameToLower == CyPrjMgmtResource.AddIncDirsName.ToLower())
            {
                helpName = "build/Additional_Include_Directories.htm";
            }
            else if (nameToLower == CyPrjMgmtResource.AddLibraryName.ToLower())
            {
                helpName = "build/Additional_Libraries.htm";
            }
            else if (nameToLower == CyPrjMgmtResource.AddLibDirNam.ToLower())
            {
                helpName = "build/Additional_Library_Directories.htm";
            }
            else if (nameToLower == CyPrjMgmtResource.AddLinkFilesName.ToLower())
            {
                helpName = "build/Additional_Link_Files.htm";
            }
            else if (nameToLower == CyPrjMgmtResource.PreprocessorDefsName.ToLower())
            {
                helpName = "build/Preprocessor_Definitions.htm";
            }
            else if (nameToLower == CyPrjMgmtResource.CustomizerAssemblyReferences.ToLower())
            {
                helpName = "build/Assembly_References.htm";
            }
            else if (nameToLower == CyPrjMgmtResource.CustomizerCmdLine.ToLower())
            {
                helpName = "build/Command_Line_Options.htm";
            }
            else
            {
                // On an unmatched name, Trace.Fail reports through the trace listeners and the
                // constructor then continues, passing an empty help name to AddHelp.
                Trace.Fail("The property has not been marked as one that should be edited with this editor");
            }
            AddHelp(helpName);

            Text = name;

            // Add the correct column type
            switch (browseType)
            {
                case CyColBrowseDialogType.DIRECTORY:
                    {
                        m_dataGridViewCol = new DataGridViewColumn(new CyDirPathCell());
                        break;
                    }
                case CyColBrowseDialogType.FILE:
                    {
                        m_dataGridViewCol = new DataGridViewColumn(new CyFilePathCell(fileBrowseFilter));
                        break;
                    }
                case CyColBrowseDialogType.NONE:
                    {
                        m_dataGridViewCol = new DataGridViewColumn(new DataGridViewTextBoxCell());
                        break;
                    }
            }

            // The checkbox starts checked from InitializeComponent. It stays visible only when an
            // anchor directory was given.
            if (string.IsNullOrEmpty(this.m_anchorDir))
            {
                m_createRelativeDirsCheckBox.Checked = false;
                m_createRelativeDirsCheckBox.Visible = false;
            }

            // Fill sizing makes this one column span the full grid width.
            m_dataGridViewCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            m_dataGridView.Columns.Add(m_dataGridViewCol);
        }

        /// <summary>
        /// Adds an empty row, makes its cell current and opens it for editing with the text
        /// selected. If the row is left empty, the Items getter drops it.
        /// </summary>
        void newButton_Click(object sender, EventArgs e)
        {
            int rowIdx = m_dataGridView.Rows.Add();
            DataGridViewRow row = m_dataGridView.Rows[rowIdx];
            m_dataGridView.CurrentCell = row.Cells[0];
            m_dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Removes the row of the current cell. It does nothing when no cell is current, for
        /// example when the grid is empty.
        /// </summary>
        void removeButton_Click(object sender, EventArgs e)
        {
            DataGridViewCell cell = m_dataGridView.CurrentCell;
            if (cell == null)
            {
                return;
            }

            m_dataGridView.Rows.RemoveAt(cell.RowIndex);
        }

        /// <summary>
        /// Moves the current row one place down by removing it and reinserting it after its
        /// neighbour. With rows A,B,C and A selected, removing A puts B at index 0, and inserting
        /// at B.Index + 1 = 1 gives B,A,C. Setting CurrentCell afterwards keeps the same entry
        /// selected for repeated clicks.
        /// </summary>
        void downButton_Click(object sender, EventArgs e)
        {
            if (m_dataGridView.CurrentCell == null)
            {
                return;
            }
            DataGridViewRow selectedRow = m_dataGridView.CurrentCell.OwningRow;
            int selectedRowIndex = selectedRow.Index;

            // If this is the last row, then just exit
            if (selectedRowIndex + 1 >= m_dataGridView.Rows.Count)
            {
                return;
            }

            DataGridViewRow rowBelowSelectedRow = m_dataGridView.Rows[selectedRowIndex + 1];

            m_dataGridView.Rows.RemoveAt(selectedRow.Index);
            m_dataGridView.Rows.Insert(rowBelowSelectedRow.Index + 1, selectedRow);

            // Fix to reacquire the repositioned row
            if (!ReferenceEquals(m_dataGridView.Rows[rowBelowSelectedRow.Index + 1], selectedRow))
            {
                // The row at the target index is used when the grid holds a different row object
                // than the one that was inserted.
                selectedRow = m_dataGridView.Rows[rowBelowSelectedRow.Index + 1];
            }

            m_dataGridView.CurrentCell = selectedRow.Cells[0];
        }

        /// <summary>
        /// Moves the current row one place up. With rows A,B,C and C selected, removing C and
        /// inserting at B.Index = 1 gives A,C,B. B is now at index 2, so the moved row sits at
        /// B.Index - 1.
        /// </summary>
        void upButton_Click(object sender, EventArgs e)
        {
            if (m_dataGridView.CurrentCell == null)
            {
                return;
            }

            DataGridViewRow selectedRow = m_dataGridView.CurrentCell.OwningRow;
            int selectedRowIndex = selectedRow.Index;

            // If it's the first row, then just exit
            if (selectedRowIndex < 1)
            {
                return;
            }

            DataGridViewRow rowAboveSelectedRow = m_dataGridView.Rows[selectedRowIndex - 1];

            m_dataGridView.Rows.RemoveAt(selectedRow.Index);
            m_dataGridView.Rows.Insert(rowAboveSelectedRow.Index, selectedRow);

            // Fix to reacquire the repositioned row
            if (!ReferenceEquals(m_dataGridView.Rows[rowAboveSelectedRow.Index - 1], selectedRow))
            {
                selectedRow = m_dataGridView.Rows[rowAboveSelectedRow.Index - 1];
            }

            m_dataGridView.CurrentCell = selectedRow.Cells[0];
        }

        #region ICyRelativePathInfoProvider Members

        /// <summary>
        /// Reads the checkbox at call time, so its value is meaningful after the dialog closes.
        /// </summary>
        public bool CreateRelativeData
        {
            get
            {
                return m_createRelativeDirsCheckBox.Checked;
            }
        }

        public string AnchorDir
        {
            get
            {
                return m_anchorDir;
            }
        }

        #endregion

        /// <summary>
        /// The components container owns imageList1, so disposing it releases that list before the
        /// base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and layout. BeginInit and SuspendLayout are paired with EndInit and
        /// ResumeLayout at the end, so the grid settings are applied together. Because
        /// AllowUserToAddRows and AllowUserToDeleteRows are false, rows change only through the
        /// buttons and the Items setter. The OK and Cancel buttons set DialogResult, and
        /// AcceptButton and CancelButton bind them to Enter and Escape.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersStyle = new DataGridViewCellStyle();
            this.m_upButton = new CyButton();
            this.m_downButton = new CyButton();
            this.m_removeButton = new CyButton();
            this.m_newButton = new CyButton();
            this.m_cancelButton = new CyCancelButton();
            this.m_okButton = new CyOkButton();
            this.imageList1 = new ImageList(this.components);
            this.m_dataGridView = new DataGridView();
            this.m_createRelativeDirsCheckBox = new CheckBox();
            ((ISupportInitialize)this.m_dataGridView).BeginInit();
            this.SuspendLayout();
            //
            // m_upButton
            //
            this.m_upButton.AutoSize = true;
            this.m_upButton.FlatStyle = FlatStyle.System;
            this.m_upButton.Location = new Point(328, 12);
            this.m_upButton.Name = "m_upButton";
            this.m_upButton.Size = new Size(100, 28);
            this.m_upButton.TabIndex = 2;
            this.m_upButton.Text = "Up";
            this.m_upButton.UseVisualStyleBackColor = true;
            this.m_upButton.Click += new EventHandler(this.upButton_Click);
            //
            // m_downButton
            //
            this.m_downButton.AutoSize = true;
            this.m_downButton.FlatStyle = FlatStyle.System;
            this.m_downButton.Location = new Point(222, 12);
            this.m_downButton.Name = "m_downButton";
            this.m_downButton.Size = new Size(100, 28);
            this.m_downButton.TabIndex = 3;
            this.m_downButton.Text = "Down";
            this.m_downButton.UseVisualStyleBackColor = true;
            this.m_downButton.Click += new EventHandler(this.downButton_Click);
            //
            // m_removeButton
            //
            this.m_removeButton.AutoSize = true;
            this.m_removeButton.FlatStyle = FlatStyle.System;
            this.m_removeButton.Location = new Point(116, 12);
            this.m_removeButton.Name = "m_removeButton";
            this.m_removeButton.Size = new Size(100, 28);
            this.m_removeButton.TabIndex = 4;
            this.m_removeButton.Text = "Remove";
            this.m_removeButton.UseVisualStyleBackColor = true;
            this.m_removeButton.Click += new EventHandler(this.removeButton_Click);
            //
            // m_newButton
            //
            this.m_newButton.AutoSize = true;
            this.m_newButton.FlatStyle = FlatStyle.System;
            this.m_newButton.Location = new Point(10, 12);
            this.m_newButton.Name = "m_newButton";
            this.m_newButton.Size = new Size(100, 28);
            this.m_newButton.TabIndex = 5;
            this.m_newButton.Text = "New";
            this.m_newButton.UseVisualStyleBackColor = true;
            this.m_newButton.Click += new EventHandler(this.newButton_Click);
            //
            // m_cancelButton
            //
            this.m_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = FlatStyle.System;
            this.m_cancelButton.Location = new Point(332, 318);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new Size(100, 28);
            this.m_cancelButton.TabIndex = 7;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            //
            // m_okButton
            //
            this.m_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_okButton.AutoSize = true;
            this.m_okButton.DialogResult = DialogResult.OK;
            this.m_okButton.FlatStyle = FlatStyle.System;
            this.m_okButton.Location = new Point(226, 318);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new Size(100, 28);
            this.m_okButton.TabIndex = 8;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;
            //
            // imageList1
            //
            this.imageList1.ColorDepth = ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new Size(16, 16);
            this.imageList1.TransparentColor = Color.Transparent;
            //
            // m_dataGridView
            //
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToDeleteRows = false;
            this.m_dataGridView.AllowUserToResizeColumns = false;
            this.m_dataGridView.AllowUserToResizeRows = false;
            this.m_dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.m_dataGridView.BackgroundColor = SystemColors.Window;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = SystemColors.Control;
            columnHeadersStyle.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            columnHeadersStyle.ForeColor = SystemColors.WindowText;
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.m_dataGridView.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.m_dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.m_dataGridView.DefaultCellStyle = defaultCellStyle;
            this.m_dataGridView.EditMode = DataGridViewEditMode.EditOnKeystroke;
            this.m_dataGridView.Location = new Point(13, 46);
            this.m_dataGridView.MultiSelect = false;
            this.m_dataGridView.Name = "m_dataGridView";
            rowHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = SystemColors.Control;
            rowHeadersStyle.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rowHeadersStyle.ForeColor = SystemColors.WindowText;
            rowHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.m_dataGridView.RowHeadersDefaultCellStyle = rowHeadersStyle;
            this.m_dataGridView.RowHeadersVisible = false;
            this.m_dataGridView.RowTemplate.Height = 24;
            this.m_dataGridView.Size = new Size(415, 266);
            this.m_dataGridView.TabIndex = 10;
            //
            // m_createRelativeDirsCheckBox
            //
            this.m_createRelativeDirsCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_createRelativeDirsCheckBox.AutoSize = true;
            this.m_createRelativeDirsCheckBox.Checked = true;
            this.m_createRelativeDirsCheckBox.CheckState = CheckState.Checked;
            this.m_createRelativeDirsCheckBox.Location = new Point(13, 324);
            this.m_createRelativeDirsCheckBox.Name = "m_createRelativeDirsCheckBox";
            this.m_createRelativeDirsCheckBox.Size = new Size(167, 21);
            this.m_createRelativeDirsCheckBox.TabIndex = 11;
            this.m_createRelativeDirsCheckBox.Text = "Create Relative Paths";
            this.m_createRelativeDirsCheckBox.UseVisualStyleBackColor = true;
            //
            // CyColonSepListEditorForm
            //
            this.AcceptButton = this.m_okButton;
            this.AutoScaleDimensions = new SizeF(120F, 120F);
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new Size(444, 352);
            this.Controls.Add(this.m_createRelativeDirsCheckBox);
            this.Controls.Add(this.m_dataGridView);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_newButton);
            this.Controls.Add(this.m_removeButton);
            this.Controls.Add(this.m_downButton);
            this.Controls.Add(this.m_upButton);
            this.MinimumSize = new Size(452, 386);
            this.Name = "CyColonSepListEditorForm";
            ((ISupportInitialize)this.m_dataGridView).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
