/*
 * Shows a dialog where the user lists symbol terminals in a three-column grid (name, type,
 * direction), keeps a symbol builder in step with each edit, and redraws a zoomed preview and
 * per-direction counts afterwards. Each grid row is tagged with an integer key handed out once
 * from a counter. That key links the row to the builder's terminal entry and to a local
 * key-to-name map. Adding a row fills in defaults and registers the terminal, editing a cell
 * updates builder and map and then revalidates, and deleting asks for confirmation first. Closing
 * with OK validates all rows and builds the symbol, while Cancel clears the preview state.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Gde.Common;
using NorleNo.Common.Db;
#endregion Using directives

namespace NorleNo.Gde.Symbol.Symbolwizard
{
    public class CySymbolCreator : CyDialog
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox m_symbolPreview;
        private System.Windows.Forms.GroupBox m_terminalProperties;
        private System.Windows.Forms.GroupBox m_termStats;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label m_labelInOuts;
        private System.Windows.Forms.Label m_labelOutputs;
        private System.Windows.Forms.Label m_LabelInputs;
        private NorleNo.Common.Base.Controls.CyOkButton m_okButton;
        private NorleNo.Common.Base.Controls.CyCancelButton m_cancelButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox m_helpGroupBox;
        private System.Windows.Forms.Label m_helpLabel;

        /// <summary>
        /// m_count is the next numeric suffix GetUniqueName tries; m_uniqueIndex is the next row
        /// key. Both only increase, so a deleted row's key is never handed out again.
        /// </summary>
        private int m_count, m_uniqueIndex;
        private CyCanvas m_previewCanvas;
        private CySymbol m_symbol;
        private CySymbolEditor m_editor;
        /// <summary>
        /// Maps each row key (kept in row.Tag) to the name last entered for that row; the stored
        /// name is what IsPresentSymTermInfo is asked about before the builder is modified.
        /// </summary>
        private CyDictionary<int, String> m_termNameMap;
        private CyTableView<CyTableViewRowSelector> m_tableView;
        private CySymbolBuilder m_builder;
        
        /// <summary>
        /// Set while CellValueChanged is running, so that cell writes made during its own
        /// validation (forcing the direction to InOut) do not re-enter the handler.
        /// </summary>
        private bool m_handlingValueChanged = false;
        /// <summary>
        /// Set while UserAddedRow writes default values, so CellValueChanged ignores them; that
        /// handler would otherwise read row.Tag before it is assigned.
        /// </summary>
        private bool m_valueChangedInternally = false;

        private const String m_termNamePrefix = "term_";
        /// <summary>
        /// Cell positions within a row; they must match the column order in MyInitializeComponent
        /// and the cell order in NewRowCreator.
        /// </summary>
        private const int IDX_NAME = 0;
        private const int IDX_TYPE = 1;
        private const int IDX_DIR = 2;

        /// <summary>
        /// Lays out a two-by-two table: terminal group and preview on top, help text and terminal
        /// counts below. The grid and canvas are placed into the empty group boxes later by
        /// MyInitializeComponent.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_symbolPreview = new System.Windows.Forms.GroupBox();
            this.m_terminalProperties = new System.Windows.Forms.GroupBox();
            this.m_termStats = new System.Windows.Forms.GroupBox();
            this.m_labelInOuts = new System.Windows.Forms.Label();
            this.m_labelOutputs = new System.Windows.Forms.Label();
            this.m_LabelInputs = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_okButton = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_cancelButton = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_helpGroupBox = new System.Windows.Forms.GroupBox();
            this.m_helpLabel = new System.Windows.Forms.Label();
            this.m_terminalProperties.SuspendLayout();
            this.m_termStats.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.m_helpGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_symbolPreview
            // 
            this.m_symbolPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_symbolPreview.Location = new System.Drawing.Point(357, 3);
            this.m_symbolPreview.Name = "m_symbolPreview";
            this.m_symbolPreview.Size = new System.Drawing.Size(245, 254);
            this.m_symbolPreview.TabIndex = 0;
            this.m_symbolPreview.TabStop = false;
            this.m_symbolPreview.Text = "Symbol Preview";
            // 
            // m_terminalProperties
            // 
            this.m_terminalProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_terminalProperties.Location = new System.Drawing.Point(3, 3);
            this.m_terminalProperties.Name = "m_terminalProperties";
            this.m_terminalProperties.Size = new System.Drawing.Size(348, 254);
            this.m_terminalProperties.TabIndex = 1;
            this.m_terminalProperties.TabStop = false;
            this.m_terminalProperties.Text = "Add New Terminals";
            // 
            // m_termStats
            // 
            this.m_termStats.Controls.Add(this.m_labelInOuts);
            this.m_termStats.Controls.Add(this.m_labelOutputs);
            this.m_termStats.Controls.Add(this.m_LabelInputs);
            this.m_termStats.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_termStats.Location = new System.Drawing.Point(357, 263);
            this.m_termStats.Name = "m_termStats";
            this.m_termStats.Size = new System.Drawing.Size(245, 110);
            this.m_termStats.TabIndex = 4;
            this.m_termStats.TabStop = false;
            this.m_termStats.Text = "Number of Terminals Added";
            // 
            // m_labelInOuts
            // 
            this.m_labelInOuts.AutoSize = true;
            this.m_labelInOuts.Location = new System.Drawing.Point(3, 71);
            this.m_labelInOuts.Name = "m_labelInOuts";
            this.m_labelInOuts.Size = new System.Drawing.Size(54, 17);
            this.m_labelInOuts.TabIndex = 2;
            this.m_labelInOuts.Text = "InOut  :";
            // 
            // m_labelOutputs
            // 
            this.m_labelOutputs.AutoSize = true;
            this.m_labelOutputs.Location = new System.Drawing.Point(3, 43);
            this.m_labelOutputs.Name = "m_labelOutputs";
            this.m_labelOutputs.Size = new System.Drawing.Size(59, 17);
            this.m_labelOutputs.TabIndex = 1;
            this.m_labelOutputs.Text = "Output :";
            // 
            // m_LabelInputs
            // 
            this.m_LabelInputs.AutoSize = true;
            this.m_LabelInputs.Location = new System.Drawing.Point(6, 18);
            this.m_LabelInputs.Name = "m_LabelInputs";
            this.m_LabelInputs.Size = new System.Drawing.Size(51, 17);
            this.m_LabelInputs.TabIndex = 0;
            this.m_LabelInputs.Text = "Input  :";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(9, 394);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(608, 2);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_okButton.AutoSize = true;
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_okButton.Location = new System.Drawing.Point(411, 402);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(100, 28);
            this.m_okButton.TabIndex = 8;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancelButton.Location = new System.Drawing.Point(517, 402);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cancelButton.TabIndex = 9;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 58.52156F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 41.47844F));
            this.tableLayoutPanel1.Controls.Add(this.m_termStats, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_symbolPreview, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_terminalProperties, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_helpGroupBox, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 69.41489F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30.58511F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(605, 376);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // m_helpGroupBox
            // 
            this.m_helpGroupBox.Controls.Add(this.m_helpLabel);
            this.m_helpGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_helpGroupBox.Location = new System.Drawing.Point(3, 263);
            this.m_helpGroupBox.Name = "m_helpGroupBox";
            this.m_helpGroupBox.Size = new System.Drawing.Size(348, 110);
            this.m_helpGroupBox.TabIndex = 5;
            this.m_helpGroupBox.TabStop = false;
            this.m_helpGroupBox.Text = "Help";
            // 
            // m_helpLabel
            // 
            this.m_helpLabel.AutoSize = true;
            this.m_helpLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_helpLabel.Location = new System.Drawing.Point(3, 18);
            this.m_helpLabel.Name = "m_helpLabel";
            this.m_helpLabel.Size = new System.Drawing.Size(267, 68);
            this.m_helpLabel.TabIndex = 0;
            this.m_helpLabel.Text = "Click in the row cell to add/edit terminals. \r\n\r\nDouble-Click on a row header to " +
                "delete a terminal.";
            // 
            // CySymbolCreator
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(632, 440);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.groupBox1);
            this.Name = "CySymbolCreator";
            this.Text = "Symbol Creation Wizard";
            this.m_terminalProperties.ResumeLayout(false);
            this.m_termStats.ResumeLayout(false);
            this.m_termStats.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.m_helpGroupBox.ResumeLayout(false);
            this.m_helpGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The builder that collects the terminals edited here and builds the symbol when the
        /// dialog closes with OK.
        /// </summary>
        public CySymbolBuilder Builder
        {
            get 
            { 
                return m_builder; 
            }
        }

        public CySymbolCreator(String blockName, ICyBlockManager project, CySymbolEditor e)
        {
            InitializeComponent();
            // Must run before the subscriptions below, because it is what creates m_tableView.
            MyInitializeComponent();

            m_tableView.UserAddedRow += m_tableView_UserAddedRow;
            m_tableView.CellValueChanged += m_tableView_CellValueChanged;

            m_tableView.MouseDoubleClickedTable += m_tableView_MouseDoubleClickedTable;
            m_tableView.UserDeletingRows += m_tableView_UserDeletingRows;
            m_tableView.MouseClickedTable += m_tableView_MouseClickedTable;

            m_helpProvider = CyApp.GetCurrentApp().CreateHelpProvider(this,
                Framework.CyDocumentationPlugin.GetAppPlugin().Topics.SymbolCreationWizard);

            m_editor = e;
            // m_symbol is taken from the builder and is used only for name availability checks in
            // validation and default naming.
            m_builder = new CySymbolBuilder(e);
            m_symbol = m_builder.Symbol;
            m_count = 0;
            m_uniqueIndex = 0;
            m_termNameMap = new CyDictionary<int, string>();
            
        }

        /// <summary>
        /// Creates the terminal grid with Name, Type and Direction columns in IDX order and the
        /// preview canvas, and adds them to their group boxes. Header selection colour is set equal
        /// to the normal back colour so selected headers look unchanged; new rows are built by
        /// NewRowCreator.
        /// </summary>
        private void MyInitializeComponent()
        {
            m_tableView = new global::NorleNo.Common.Base.Controls.CyTableView<CyTableViewRowSelector>();
            // 
            // m_tableView
            // 
            this.m_tableView.CellEditMode = CyTableViewEditMode.EditOnEnter;

            this.m_tableView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableView.Location = new System.Drawing.Point(3, 18);
            this.m_tableView.DefaultColumnHeadersStyle.SelectionBackColor = this.m_tableView.DefaultColumnHeadersStyle.BackColor;
            this.m_tableView.AllowUserToDeleteRows = true;

            CyTableViewColumn c1 = new CyTableViewColumn();
            c1.HeaderCell.Text = "Name";
            c1.SortAutomatically = false;
            c1.SizeMode = CyTableViewSizeMode.Fill;

            this.m_tableView.Columns.Add(c1);

            CyTableViewColumn c = new CyTableViewColumn();
            c.HeaderCell.Text = "Type";
            c.SortAutomatically = false;
            c.SizeMode = CyTableViewSizeMode.Fill;

            this.m_tableView.Columns.Add(c);

            CyTableViewColumn c2 = new CyTableViewColumn();
            c2.HeaderCell.Text = "Direction";
            c2.SortAutomatically = false;
            c2.SizeMode = CyTableViewSizeMode.Fill;

            this.m_tableView.Columns.Add(c2);

            this.m_terminalProperties.Controls.Add(this.m_tableView);

            this.m_tableView.UserAddRowPlaceHolderCreator = NewRowCreator;

            // 
            // m_previewCanvas
            // 
            this.m_previewCanvas = new CyCanvas(50);
            this.m_previewCanvas.AutoScroll = true;
            this.m_previewCanvas.GridUnit = CySsModel.UserBaseUnit;
            this.m_previewCanvas.PageUnits = GraphicsUnit.Point;
            this.m_previewCanvas.Grid.Visible = false;
            this.m_previewCanvas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_previewCanvas.Name = "Preview Canvas";
            this.m_previewCanvas.TabIndex = 2;
            this.m_previewCanvas.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_symbolPreview.Controls.Add(m_previewCanvas);

        }

        /// <summary>
        /// Validates every non-placeholder row, sets or clears each row's error text, and joins the
        /// failing messages, each prefixed by a newline. Two failing rows give "\nA\nB" wrapped in
        /// one CyErr; if none fail, CyErr.OK is returned.
        /// </summary>
        private CyErr ValidateTV()
        {
            String errMsg = String.Empty;
            CyErr err;

            foreach (CyTableViewRow row in m_tableView.Rows)
            {
                // The placeholder row has no tag yet, and ValidateSingleParam would need one.
                if (!row.IsPlaceholder)
                {
                    err = ValidateSingleParam(row);

                    if(err.IsNotOk)
                    {
                        // display error in GUI
                        row.ErrorText = err.Message;
                        errMsg += "\n" + err.Message;
                    }
                    else
                    {
                        row.ErrorText = String.Empty;
                    }
                }
            }

            if (String.IsNullOrEmpty(errMsg))
            {
                return CyErr.OK;
            }
            else
            {
                return new CyErr(errMsg);
            }
        }

        /// <summary>
        /// Name checks run in order and stop at the first hit: empty name, then a name the builder
        /// reports as duplicated for this tag, then whatever m_symbol.IsAvailableTermName returns.
        /// The type check then runs regardless of the name result.
        /// </summary>
        private CyErr ValidateSingleParam(CyTableViewRow row)
        {
            CyErr retVal = CyErr.OK;
            String name = row.Cells[IDX_NAME].Value as String;
            int tag = (int)row.Tag;

            // ValidateTerminalName
            if (String.IsNullOrEmpty(name))
            {
                retVal = new CyErr(cysymwizardstrings.err_no_port_name);
            }
            else if (m_builder.IsDuplicateSymTermName(name, tag) && (row.Cells[IDX_NAME].Value != null))
            {
                retVal = new CyErr(String.Format(cysymwizardstrings.DuplicateName, name));
            }
            else
            {
                retVal = m_symbol.IsAvailableTermName(name);
            }

            // Analog and Annotation terminals are forced to InOut; the direction cell is
            // overwritten and locked, and the builder entry is updated if the old name is
            // registered. Any other type unlocks the cell again.
            if (row.Cells[IDX_TYPE].Value as String == ValleRixResource.TermAnalog 
                || row.Cells[IDX_TYPE].Value as String == ValleRixResource.TermAnnotation)
            {
                row.Cells[IDX_DIR].Value = ValleRixResource.DirInout;
                if (m_builder.IsPresentSymTermInfo(GetTermNameFromMap(tag)))
                {
                    m_builder.ModifySymTermInfo(tag, CyTermDir.InOut);
                }
                row.Cells[IDX_DIR].Readonly = true;
            }
            else
            {
                row.Cells[IDX_DIR].Readonly = false;
            }

            return retVal;
        }

        /// <summary>
        /// A click on a row header moves the current cell to that row's Name cell.
        /// </summary>
        void m_tableView_MouseClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            if (e.Info.Type == CyTableViewBase.CyHitTestType.RowHeader)
            {
                m_tableView.CurrentCell = e.Info.Row.Cells[0];
            }
        }

        /// <summary>
        /// Handles the table's own row-delete gesture. Only the first row in the event is looked
        /// at. After confirmation, that row is removed from map, builder and table here, and the
        /// table's own deletion is always cancelled.
        /// </summary>
        void m_tableView_UserDeletingRows(object sender, CyTableViewCancelableRowsEventArgs e)
        {
            IEnumerator<CyTableViewRow> e1 = e.Rows.GetEnumerator();
            e1.MoveNext();
            CyTableViewRow row = e1.Current;
            // Negative index or the placeholder row means there is no registered terminal to
            // remove.
            if (row.Index >= 0 && !row.IsPlaceholder)
            {
                if (DisplayRemoveRowConfirmationDialog() == DialogResult.Yes)
                {
                    // The row key removes both the map entry and the builder entry before the row
                    // itself, and the preview then reflects the remaining terminals.
                    int index = (int)row.Tag;
                    m_termNameMap.Remove(index);
                    m_builder.RemoveSymTermInfo(index);
                    m_tableView.Rows.Remove(row);

                    UpdatePreview();
                }
            }

            //Cancel rather than letting the table view delete
            e.Cancel = true;
        }

        /// <summary>
        /// Double-clicking a row header deletes that terminal after confirmation, using the same
        /// removal steps as the delete gesture.
        /// </summary>
        void m_tableView_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            if (e.Info.Type == CyTableViewBase.CyHitTestType.RowHeader)
            {
                CyTableViewRow row = e.Info.Row;
                if (row.Index >= 0 && !row.IsPlaceholder)
                {
                    if (DisplayRemoveRowConfirmationDialog() == DialogResult.Yes)
                    {
                        int index = (int)row.Tag;
                        m_termNameMap.Remove(index);
                        m_builder.RemoveSymTermInfo(index);
                        m_tableView.Rows.Remove(row);

                        UpdatePreview();
                    }
                }
            }
        }

        /// <summary>
        /// On OK, the form stays open with an error box if any row fails validation. Otherwise the
        /// symbol is built inside a session scope on the editor's undo stack. On Cancel, preview
        /// shapes and preview terminal info are discarded.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                CyErr err = ValidateTV(); 
                if(err.IsOk)
                {
                    using (new ValleRixSessionScope(this.m_editor.UndoStack))
                    {
                        m_builder.BuildSymbol(); 
                    }
                    UpdatePreview();
                }
                else
                {
                    // Cancelling the close keeps the dialog open so the user can fix the rows
                    // marked with errors.
                    e.Cancel = true;
                    MessageBox.Show(cysymwizardstrings.err_errors_exist + "\n" + err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    
                }
            }
            else if (DialogResult == DialogResult.Cancel)
            {
                // Runs before ClearPreviewTermShapes because it walks the builder's preview shapes
                // to take them off the canvas.
                ClearPreviewCanvas();
                m_builder.ClearPreviewTermShapes(); 
                m_builder.ClearPreviewTermInfo(); 
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Registers a newly added row with defaults: a generated name, Digital type and InOut
        /// direction. A cell the user is already editing keeps its own text, but the builder and
        /// map still get the generated name.
        /// </summary>
        void m_tableView_UserAddedRow(object sender, CyTableViewRowEventArgs e) 
        {
            CyTableViewRow row = e.Row;
            String name = GetUniqueName();
            CyTermType type = CyTermType.Digital;
            CyTermDir dir = CyTermDir.InOut;

            m_valueChangedInternally = true; 
            if (!row.Cells[IDX_NAME].IsInEditMode)
            {
                row.Cells[IDX_NAME].Value = name;
            }
            if (!row.Cells[IDX_TYPE].IsInEditMode)
            {
                row.Cells[IDX_TYPE].Value = GetTermTypeFromEnum(type);
            }
            if (!row.Cells[IDX_DIR].IsInEditMode)
            {
                row.Cells[IDX_DIR].Value = GetTermDirFromEnum(dir);
            }
            m_valueChangedInternally = false; 

            // Keys are sequential: the first row gets 0 and the second 1. After deleting row 0,
            // the next row still gets 2.
            int uniqueIdx = GetNextUniqueIndex();
            m_builder.AddSymTermInfo(uniqueIdx, name, type, dir);
            m_termNameMap.Add(uniqueIdx, name);
            row.Tag = uniqueIdx;

            UpdatePreview();
        } 

        /// <summary>
        /// Pushes a user edit into the builder and map, then refreshes the preview and revalidates
        /// all rows. termName is read before the change, so the builder is checked against the old
        /// name.
        /// </summary>
        void m_tableView_CellValueChanged(object sender, CyTableViewCellEventArgs e) 
        {
            if (m_valueChangedInternally == false && m_handlingValueChanged == false)
            {
                m_handlingValueChanged = true;

                CyTableViewRow row = e.Cell.OwningRow;
                int index = (int)row.Tag;
                String termName = GetTermNameFromMap(index);

                switch (e.Cell.ColumnIndex)
                {
                    // The builder is updated only when the old name is registered, but the map
                    // always takes the new name, so later lookups use it.
                    case IDX_NAME:
                        // A name cell cleared to null is taken as empty.
                        String newTermName = e.Cell.Value != null ? e.Cell.Value.ToString() : String.Empty;
                        if (m_builder.IsPresentSymTermInfo(termName))
                        {
                            this.m_builder.ModifySymTermInfo(index, newTermName);
                        }
                        this.m_termNameMap.AddOrReplace(index, newTermName);
                        break;

                    // A null value is ignored. An empty value means Digital, and text that matches
                    // no known type parses to Invalid.
                    case IDX_TYPE:
                        if (e.Cell.Value != null)
                        {
                            CyTermType type;
                            if (e.Cell.Value.ToString() == String.Empty)
                            {
                                type = CyTermType.Digital;
                            }
                            else
                            {
                                type = GetTermTypeFromString(e.Cell.Value.ToString());
                            }
                            if (m_builder.IsPresentSymTermInfo(termName))
                            {
                                this.m_builder.ModifySymTermInfo(index, type);
                            }
                        }
                        break;

                    // Handled the same way as the type column: null is ignored, empty means InOut,
                    // and unknown text parses to Invalid.
                    case IDX_DIR:
                        if (e.Cell.Value != null)
                        {
                            CyTermDir dir;
                            if (e.Cell.Value.ToString() == String.Empty)
                            {
                                dir = CyTermDir.InOut;
                            }
                            else
                            {
                                dir = GetTermDirFromString(e.Cell.Value.ToString());
                            }
                            if (m_builder.IsPresentSymTermInfo(termName))
                            {
                                this.m_builder.ModifySymTermInfo(index, dir);
                            }
                        }
                        break;
                    default:
                        System.Diagnostics.Debug.Fail("Invalid case when setting the data for the wizard");
                        break;
                }
                UpdatePreview();
                // Validation may rewrite the direction cell; m_handlingValueChanged is still set
                // at that point, so that write does not re-enter here.
                ValidateTV();
                m_handlingValueChanged = false;
            }
        }

        /// <summary>
        /// Builds the grid's add-row placeholder with cells in IDX order. The combo box items are
        /// the same resource strings that GetTermTypeFromString and GetTermDirFromString recognise.
        /// </summary>
        private CyTableViewRow NewRowCreator()
        {
            CyTableViewRow newRow = new CyTableViewRow();

            //Name
            CyTableViewTextCell nameCell = new CyTableViewTextCell(false);
            newRow.Cells.Add(nameCell);

            //Type
            CyTableViewComboBoxCell<String> c1 = new CyTableViewComboBoxCell<string>(false);
            c1.Items.Add(ValleRixResource.TermAnalog);
            c1.Items.Add(ValleRixResource.TermDigital);
            c1.Items.Add(ValleRixResource.TermAnnotation);
            newRow.Cells.Add(c1);

            //Direction
            CyTableViewComboBoxCell<String> c2 = new CyTableViewComboBoxCell<string>(false);
            c2.Items.Add(ValleRixResource.DirInout);
            c2.Items.Add(ValleRixResource.DirInput);
            c2.Items.Add(ValleRixResource.DirOutput);
            newRow.Cells.Add(c2);

            return newRow;
        }

        /// <summary>
        /// Maps a displayed direction string to its enum by exact match; any other string gives
        /// CyTermDir.Invalid.
        /// </summary>
        private CyTermDir GetTermDirFromString(String dir)
        {
            CyTermDir type = CyTermDir.Invalid;
            if (dir.Equals(ValleRixResource.DirInput))
            {
                type = CyTermDir.Input;
            }
            else if (dir.Equals(ValleRixResource.DirOutput))
            {
                type = CyTermDir.Output;
            }
            else if (dir.Equals(ValleRixResource.DirInout))
            {
                type = CyTermDir.InOut;
            }

            return type;
        }

        /// <summary>
        /// Inverse of GetTermDirFromString; any value other than Input, Output or InOut gives an
        /// empty string.
        /// </summary>
        private String GetTermDirFromEnum(CyTermDir dir)
        {
            String type = String.Empty;

            if (dir == CyTermDir.Input)
            {
                type = ValleRixResource.DirInput;
            }
            else if (dir == CyTermDir.Output)
            {
                type = ValleRixResource.DirOutput;
            }
            else if (dir == CyTermDir.InOut)
            {
                type = ValleRixResource.DirInout;
            }

            return type;
        }


        /// <summary>
        /// Maps a displayed type string to its enum by exact match; any other string gives
        /// CyTermType.Invalid.
        /// </summary>
        private CyTermType GetTermTypeFromString(String type)
        {
            CyTermType termType = CyTermType.Invalid;
            if (type.Equals(ValleRixResource.TermDigital))
            {
                termType = CyTermType.Digital;
            }
            else if (type.Equals(ValleRixResource.TermAnalog))
            {
                termType = CyTermType.Analog;
            }
            else if (type.Equals(ValleRixResource.TermAnnotation))
            {
                termType = CyTermType.Annotation;
            }
            return termType;
        }

        /// <summary>
        /// Inverse of GetTermTypeFromString; values other than Analog, Annotation and Digital give
        /// an empty string.
        /// </summary>
        private String GetTermTypeFromEnum(CyTermType type)
        {
            String termType = String.Empty;

            switch (type)
            {
                case CyTermType.Analog:
                    termType = ValleRixResource.TermAnalog;
                    break;
                case CyTermType.Annotation:
                    termType = ValleRixResource.TermAnnotation;
                    break;
                case CyTermType.Digital:
                    termType = ValleRixResource.TermDigital;
                    break;
                default:
                    break;
            }

            return termType;
        }

        /// <summary>
        /// Converts the application's confirmation result to a DialogResult; anything other than OK
        /// counts as No.
        /// </summary>
        private DialogResult DisplayRemoveRowConfirmationDialog()
        {
            if (gde.ConfirmDeleteRow(CyApp.CurrentMsgMgr, "Deleting Terminal") == CyStsMsgDisp.CyDialogResult.OK)
                return DialogResult.Yes;
            else
                return DialogResult.No;
        }

        /// <summary>
        /// Returns the mapped name, or null when the key is not in the map.
        /// </summary>
        private String GetTermNameFromMap(int p)
        {
            String termName;
            if(m_termNameMap.TryGetValue(p, out termName))
            {
                return termName; 
            }
            return null;
        }

        /// <summary>
        /// Tries the prefix plus m_count, raising the counter after every attempt, until the symbol
        /// accepts the name. With m_count at 0 and the 0 suffix taken, it returns the 1 suffix and
        /// leaves m_count at 2.
        /// </summary>
        private String GetUniqueName()
        { 
            String termName;
            do
            {
                termName = m_termNamePrefix + m_count.ToString();
                m_count++;
            } 
            while (m_symbol.IsAvailableTermName(termName).IsNotOk); 

            return termName; 
        }

        /// <summary>
        /// Post-increment: returns the current value, then advances the counter for the next row.
        /// </summary>
        private int GetNextUniqueIndex()
        {
            return m_uniqueIndex++; 
        }

        /// <summary>
        /// Both parts run after every add, edit and delete, so the canvas and the counts always
        /// change together.
        /// </summary>
        private void UpdatePreview()
        {
            UpdatePreviewCanvas();
            UpdateStatistics();
        }

        private void UpdateStatistics()
        { 
            // Recounts the preview terminals; the three counts read below depend on this call.
            m_builder.SetPreviewTerminalCount();
            this.m_LabelInputs.Text = String.Format("Inputs   : {0}", m_builder.NInputPorts);
            this.m_labelOutputs.Text = String.Format("Outputs : {0}", m_builder.NOutputPorts);
            this.m_labelInOuts.Text = String.Format("InOuts   : {0}", m_builder.NInOutPorts);
        }

        /// <summary>
        /// Rebuilds the symbol preview on the canvas and zooms it to fit.
        /// </summary>
        private void UpdatePreviewCanvas()
        {
            // The old shapes come off first; BuildPreviewSymbol then produces fresh ones, and
            // without the clear the previous drawing would stay on the canvas.
            ClearPreviewCanvas();
            m_builder.BuildPreviewSymbol(); 

            if (m_builder.SymPreviewShape != null)
            {
                m_previewCanvas.Add(m_builder.SymPreviewShape);
                // The body and title frame go to the back, so the terminals and the title text
                // added afterwards draw on top of them.
                m_previewCanvas.SendItemsToBack(m_builder.SymPreviewShape);
            }
            if (m_builder.SymPreviewTitleRect != null)
            {
                m_previewCanvas.Add(m_builder.SymPreviewTitleRect);
                m_previewCanvas.SendItemsToBack(m_builder.SymPreviewTitleRect);
            }

            foreach (CySymbolTermShape s in m_builder.PreviewTermShapes)
            {
                m_previewCanvas.Add(s);
            }
            if (m_builder.SymPreviewTitle != null)
            {
                m_previewCanvas.Add(m_builder.SymPreviewTitle);
            }
            m_previewCanvas.ZoomToFit(1f, 100f);

        }

        /// <summary>
        /// Removes every builder preview shape currently on a canvas. Shapes with a null Canvas are
        /// skipped, so clearing twice in a row does no extra work.
        /// </summary>
        private void ClearPreviewCanvas()
        {
            foreach (CySymbolTermShape s in m_builder.PreviewTermShapes)
            {
                if (s.Canvas != null)
                {
                    m_previewCanvas.Remove(s);
                }
            }
            if (m_builder.SymPreviewShape != null && m_builder.SymPreviewShape.Canvas != null)
            {
                m_previewCanvas.Remove(m_builder.SymPreviewShape);
            }

            if (m_builder.SymPreviewTitle != null && m_builder.SymPreviewTitle.Canvas != null)
            {
                m_previewCanvas.Remove(m_builder.SymPreviewTitle);
            }

            if (m_builder.SymPreviewTitleRect != null && m_builder.SymPreviewTitleRect.Canvas != null)
            {
                m_previewCanvas.Remove(m_builder.SymPreviewTitleRect);
            }
        }

        /// <summary>
        /// When disposing, detaches the add, value-changed and double-click handlers from the grid
        /// and disposes the designer components before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_tableView.UserAddedRow -= m_tableView_UserAddedRow;
                m_tableView.CellValueChanged -= m_tableView_CellValueChanged;

                m_tableView.MouseDoubleClickedTable -= m_tableView_MouseDoubleClickedTable;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

    }
}
