/*
 * A Windows Forms dialog that shows a list of name/value pairs in a grid and lets the user add,
 * remove and edit rows. The constructor binds an empty list, and setting NameValueList replaces it
 * with a copy and rebinds the grid. Add and Remove change the bound list directly, and its
 * ListChanged event turns Remove on or off. CellValidating can refuse empty cells, and the OK
 * handler takes the grid's data source as the result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.Common
{
    /// <summary>
    /// Dialog that edits a copy of a name/value list. The caller reads the result from
    /// NameValueList after the dialog closes.
    /// </summary>
    public class CyNameValueListEditorForm : CyDialog
    {
        /// <summary>
        /// The list bound to the grid. Add, Remove and the getter all work on this field.
        /// </summary>
        private CyNameValueList m_nameValList;
        /// <summary>
        /// Fixed by the constructor and read only by CellValidating.
        /// </summary>
        private bool m_allowEmptyValues;

        private IContainer components;
        private CyCancelButton cyCancelButton1;
        private CyOkButton cyOkButton1;
        private DataGridView m_nameValPairsDataGridView;
        private CyButton m_removeEntryButton;
        private CyButton m_cyButtonOk;

        public CyNameValueList NameValueList
        {
            get
            {
                // The OK handler may have over written the m_nameValList with the grid's list.
                // Therefore, we'll just return our very own member variable.
                return m_nameValList;
            }

            set
            {
                // Each pair is copied into a new list, so grid edits never touch the caller's
                // objects and Cancel leaves them unchanged.
                m_nameValList = new CyNameValueList();
                foreach (CyNameValuePairProperty keyVal in value)
                {
                    m_nameValList.Add(new CyNameValuePairProperty(keyVal.Name, keyVal.Value));
                }
                m_nameValPairsDataGridView.DataSource = m_nameValList;
                // Keeps Remove enabled only while the list has at least one entry.
                m_nameValList.ListChanged += m_nameValList_ListChanged;
                // Binding a new list raises no ListChanged on it, so the Remove state is set here
                // from the copied count. An empty incoming list disables Remove.
                if (m_nameValList.Count == 0)
                {
                    m_removeEntryButton.Enabled = false;
                }
                else
                {
                    m_removeEntryButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Reads the count from the sender, the list that changed. For example, removing the only
        /// pair gives a count of 0 and disables Remove, and Add then gives 1 and enables it again.
        /// </summary>
        private void m_nameValList_ListChanged(object sender, ListChangedEventArgs e)
        {
            CyNameValueList tempNameValList = (CyNameValueList)sender;
            if (tempNameValList.Count == 0)
            {
                m_removeEntryButton.Enabled = false;
            }
            else
            {
                m_removeEntryButton.Enabled = true;
            }
        }

        /// <summary>
        /// When allowEmptyValues is false, an empty cell cannot be committed.
        /// </summary>
        public CyNameValueListEditorForm(bool allowEmptyValues)
        {
            InitializeComponent();

            AddHelp("build/Name_Value_List_Editor.htm");

            // Binds an empty list at once, so Add works even if the setter is never called. With a
            // count of 0, Remove starts disabled.
            m_nameValList = new CyNameValueList();
            m_nameValPairsDataGridView.DataSource = m_nameValList;
            m_nameValList.ListChanged += m_nameValList_ListChanged;
            if (m_nameValList.Count == 0)
            {
                m_removeEntryButton.Enabled = false;
            }
            else
            {
                m_removeEntryButton.Enabled = true;
            }
            
            m_allowEmptyValues = allowEmptyValues;
        }


        /// <summary>
        /// The OK button has DialogResult.OK, so the dialog closes after this handler returns.
        /// </summary>
        private void cyOkButton1_Click(object sender, EventArgs e)
        {
            // Takes the list bound to the grid as the result, which is the one set by the
            // constructor or the NameValueList setter.
            m_nameValList = (CyNameValueList)m_nameValPairsDataGridView.DataSource;
            return;
        }

        private void m_removeEntryButton_Click(object sender, EventArgs e)
        {
            // Because the grid is bound to the list, the current row's index is the position of
            // that pair in m_nameValList.
            int selectedRowIdx = m_nameValPairsDataGridView.CurrentRow.Index;
            m_nameValList.RemoveAt(selectedRowIdx);
        }

        private void m_cyButtonOk_Click(object sender, EventArgs e)
        {
            // This is the button labelled "Add". It appends a placeholder pair for the user to
            // overwrite.
            m_nameValList.Add(new CyNameValuePairProperty("name", "value"));
        }

        private void m_nameValPairsDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            DataGridViewRow gridRow = this.m_nameValPairsDataGridView.Rows[e.RowIndex];
            // Checks the text as typed, before it is committed to the bound pair.
            String formattedValue = (String)e.FormattedValue;

            // Cancelling validation keeps focus in the empty cell and reopens its editor. The
            // Cancel button does not cause validation, so the dialog can still be closed.
            if (!m_allowEmptyValues && String.IsNullOrEmpty(formattedValue))
            {
                e.Cancel = true;
                // The true argument selects the cell's whole contents, so the user can retype it
                // at once.
                this.m_nameValPairsDataGridView.BeginEdit(true);
            }        
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting CausesValidation to false on Cancel is what lets it close the dialog past a
        /// refused cell. AcceptButton and CancelButton connect Enter and Esc to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.cyCancelButton1 = new CyCancelButton();
            this.cyOkButton1 = new CyOkButton();
            this.m_nameValPairsDataGridView = new DataGridView();
            this.m_removeEntryButton = new CyButton();
            this.m_cyButtonOk = new CyButton();
            ((ISupportInitialize)this.m_nameValPairsDataGridView).BeginInit();
            this.SuspendLayout();
            //
            // cyCancelButton1
            //
            this.cyCancelButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = FlatStyle.System;
            this.cyCancelButton1.Location = new Point(510, 400);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new Size(100, 28);
            this.cyCancelButton1.TabIndex = 0;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            //
            // cyOkButton1
            //
            this.cyOkButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = DialogResult.OK;
            this.cyOkButton1.FlatStyle = FlatStyle.System;
            this.cyOkButton1.Location = new Point(404, 400);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new Size(100, 28);
            this.cyOkButton1.TabIndex = 1;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            this.cyOkButton1.Click += new EventHandler(this.cyOkButton1_Click);
            //
            // m_nameValPairsDataGridView
            //
            this.m_nameValPairsDataGridView.AllowUserToResizeColumns = false;
            this.m_nameValPairsDataGridView.AllowUserToResizeRows = false;
            this.m_nameValPairsDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_nameValPairsDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.m_nameValPairsDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_nameValPairsDataGridView.Location = new Point(13, 13);
            this.m_nameValPairsDataGridView.Name = "m_nameValPairsDataGridView";
            this.m_nameValPairsDataGridView.RowTemplate.Height = 24;
            this.m_nameValPairsDataGridView.Size = new Size(597, 381);
            this.m_nameValPairsDataGridView.TabIndex = 2;
            this.m_nameValPairsDataGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.m_nameValPairsDataGridView_CellValidating);
            //
            // m_removeEntryButton
            //
            this.m_removeEntryButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_removeEntryButton.AutoSize = true;
            this.m_removeEntryButton.FlatStyle = FlatStyle.System;
            this.m_removeEntryButton.Location = new Point(118, 400);
            this.m_removeEntryButton.Name = "m_removeEntryButton";
            this.m_removeEntryButton.Size = new Size(100, 28);
            this.m_removeEntryButton.TabIndex = 4;
            this.m_removeEntryButton.Text = "Remove";
            this.m_removeEntryButton.UseVisualStyleBackColor = true;
            this.m_removeEntryButton.Click += new EventHandler(this.m_removeEntryButton_Click);
            //
            // m_cyButtonOk
            //
            this.m_cyButtonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_cyButtonOk.AutoSize = true;
            this.m_cyButtonOk.FlatStyle = FlatStyle.System;
            this.m_cyButtonOk.Location = new Point(12, 400);
            this.m_cyButtonOk.Name = "m_cyButtonOk";
            this.m_cyButtonOk.Size = new Size(100, 28);
            this.m_cyButtonOk.TabIndex = 5;
            this.m_cyButtonOk.Text = "Add";
            this.m_cyButtonOk.UseVisualStyleBackColor = true;
            this.m_cyButtonOk.Click += new EventHandler(this.m_cyButtonOk_Click);
            //
            // CyNameValueListEditorForm
            //
            this.AcceptButton = this.cyOkButton1;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cyCancelButton1;
            this.ClientSize = new Size(622, 435);
            this.Controls.Add(this.m_cyButtonOk);
            this.Controls.Add(this.m_removeEntryButton);
            this.Controls.Add(this.m_nameValPairsDataGridView);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.cyCancelButton1);
            this.MinimumSize = new Size(459, 143);
            this.Name = "CyNameValueListEditorForm";
            this.Text = "CyNameValueListEditorForm";
            ((ISupportInitialize)this.m_nameValPairsDataGridView).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
