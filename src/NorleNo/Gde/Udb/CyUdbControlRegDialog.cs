/*
 * Implements a dialog for editing a control register: a name field and a table in which each row
 * is one bit, with its name, its init value of 0 or 1 and its mode (Direct, Sync or Pulse). The
 * caller fills the dialog with SetInstName and SetAllBits, then calls PushComplete, which records
 * the loaded names and only then attaches the validators. Name checks go through CyUdbVldDlg,
 * which asks back through IsInUseHdlName and IsNameFiltered. Those checks use CurrentNames, so
 * they see the text still being typed in a cell. The Bits property turns the rows back into
 * CyUdbControlBit objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.Udb
{
    public class CyUdbControlRegDialog : CyDialog, ICyUdbControlReg, ICyUdbCtrlStatReg<CyUdbControlBit>,
        ICyUdbTableDialog, ICyUdbValidatingDialog, ICyHdlNameExtraProvider, ICyHdlNameProvider
    {
        #region Variables

        /// <summary>
        /// Column keys are used both when the columns are built and when Bits and IsCellInColumn
        /// look cells up by column.
        /// </summary>
        private const string COL_NAME = "name";
        private const string COL_INIT = "init";
        private const string COL_MODE = "mode";

        private readonly CyTableView<CyTableViewCellSelector> m_table;
        private readonly Dictionary<CyUdbControlMode, CyComboItem<CyUdbControlMode>> m_modeOptions;
        /// <summary>
        /// Canonical names that were present when PushComplete ran. OrdinalIgnoreCase makes
        /// "Ctrl_0" and "ctrl_0" the same entry.
        /// </summary>
        private readonly ISet<string> m_originalNames;
        #endregion

        #region Constructors

        public CyUdbControlRegDialog(CyUdbModel model)
        {
            InitializeComponent();
            AddHelp("GDE/UDB_Control_Register.htm");
            UdbModel = model;
            ErrorProvider = new ErrorProvider(this);
            WarningProvider = CyUdbVldDlg.CreateWarningProvider(this);
            ToolTip = new ToolTip();
            m_originalNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            m_table = new CyTableView<CyTableViewCellSelector>();
            m_table.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;

            // Setup columns
            CyTableViewColumn colName = new CyTableViewColumn();
            colName.Name = COL_NAME;
            colName.SizeMode = CyTableViewSizeMode.Fill;
            colName.SortAutomatically = false;
            colName.HeaderCell = new CyTableViewColumnHeaderCell();
            colName.HeaderCell.Text = "Name";
            m_table.Columns.Add(colName);

            CyTableViewColumn colInit = new CyTableViewColumn();
            colInit.Name = COL_INIT;
            colInit.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            colInit.SortAutomatically = false;
            colInit.HeaderCell = new CyTableViewColumnHeaderCell();
            colInit.HeaderCell.Text = "Init";
            colInit.MinWidth = 40;
            m_table.Columns.Add(colInit);

            CyTableViewColumn colMode = new CyTableViewColumn();
            colMode.Name = COL_MODE;
            colMode.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            colMode.SortAutomatically = false;
            colMode.HeaderCell = new CyTableViewColumnHeaderCell();
            colMode.HeaderCell.Text = "Mode";
            colMode.MinWidth = 80;
            m_table.Columns.Add(colMode);

            // Maps each mode to a single combo item. Every row's mode cell holds these same
            // instances, CreateRow selects one by bit.Mode, and Bits reads the mode back through
            // the item's Item property.
            m_modeOptions = new Dictionary<CyUdbControlMode, CyComboItem<CyUdbControlMode>>
                            {
                                { CyUdbControlMode.Direct, new CyComboItem<CyUdbControlMode>(CyUdbControlMode.Direct, "Direct") },
                                { CyUdbControlMode.Sync, new CyComboItem<CyUdbControlMode>(CyUdbControlMode.Sync, "Sync") },
                                { CyUdbControlMode.Pulse, new CyComboItem<CyUdbControlMode>(CyUdbControlMode.Pulse, "Pulse") }
                            };

            // Setup general table items
            CyUdbTblDlg.SetupTableAndButtons(this);
            CyUdbVldDlg.SetupValidatingDialog(this);
            m_tablePlaceholder.Controls.Add(m_table);
        }

        #endregion

        #region CyUdbValidatingDialog Implementation

        /// <summary>
        /// Yields the register name first, then one name per row. Index 0 is the name column
        /// because it is added first and CreateRow puts the text cell first.
        /// </summary>
        private IEnumerable<string> CurrentNames
        {
            get
            {
                yield return m_txtRegName.Text;
                foreach (CyTableViewRow row in Table.Rows)
                {
                    CyTableViewCell cell = row.Cells[0];
                    // While a name cell has an uncommitted edit, the editor's text is yielded
                    // instead of the stored value, so a duplicate is found against what the user
                    // is typing.
                    if (Table.IsCurrentCellDirty && Table.CurrentCell == cell)
                    {
                        yield return Table.EditingControl.EditingControl.Text;
                    }
                    else
                    {
                        yield return cell.Value.ToString();
                    }
                }
            }
        }

        #endregion

        #region CyTableView Implementation
        
        /// <summary>
        /// A new row gets a free name built from the "ctrl_" prefix and 0, an init value of 0 (the
        /// true argument means init is 0) and Sync mode.
        /// </summary>
        public CyTableViewRow CreateRow(CyFilteredNameProvider provider)
        {
            return CreateRow(new CyUdbControlBit(UdbModel.GetAvailableHdlName(provider, "ctrl_", 0), true, CyUdbControlMode.Sync));
        }

        private CyTableViewRow CreateRow(CyUdbControlBit bit)
        {
            // Items are the ints 0 and 1 because Bits casts the cell value to int. Any other item
            // type would make that cast throw.
            var initCell = new CyTableViewComboBoxCell(false);
            initCell.Items.Add(0);
            initCell.Items.Add(1);
            initCell.DisplayStyle = CyTableViewComboBoxDisplayStyle.Text;
            initCell.DropDownStyle = ComboBoxStyle.DropDownList;
            initCell.Value = bit.InitValueIs0 ? 0 : 1;

            var modeCell = new CyTableViewComboBoxCell(false);
            foreach (CyComboItem<CyUdbControlMode> item in m_modeOptions.Values)
            {
                modeCell.Items.Add(item);
            }
            modeCell.DropDownStyle = ComboBoxStyle.DropDownList;
            modeCell.DisplayStyle = CyTableViewComboBoxDisplayStyle.Text;
            // A mode missing from m_modeOptions would throw KeyNotFoundException here.
            modeCell.SelectedItem = m_modeOptions[bit.Mode];
            
            // Cell order must match the order in which the columns were added: name, init, mode.
            CyTableViewRow row = new CyTableViewRow(
                new CyTableViewCell[] { new CyTableViewTextCell(false, bit.Alias.CanonicalName), initCell, modeCell }
            );
            return row;
        }

        public CyButton ButtonRowAdd { get { return m_btnRowAdd; } }
        public CyButton ButtonRowDel { get { return m_btnRowDel; } }
        public CyButton ButtonRowUp { get { return m_btnRowRowUp; } }
        public CyButton ButtonRowDown { get { return m_btnRowDown; } }
        public ToolTip ToolTip { get; private set; }
        /// <summary>
        /// Row limit reported to the shared table helpers.
        /// </summary>
        public int MaxRows { get { return 8; }}

        public CyTableView<CyTableViewCellSelector> Table { get { return m_table; } }

        /// <summary>
        /// Only cells in the name column are checked. The editor's text is used because, while the
        /// cell is validating, the new text has not yet been written to the cell's value.
        /// </summary>
        private void ValidateTableCells(object sender, CyTableViewCellValidatingEventArgs e)
        {
            CyTableViewCell cell = Table.Selection.SelectedItem;
            string name = Table.EditingControl.EditingControl.Text;

            if (CyUdbTblDlg.IsCellInColumn(cell, COL_NAME))
            {
                CyUdbVldDlg.ValidateName(this, cell, name);
                return;
            }
        }

        #endregion

        #region ICyUdbControlReg

        public GarreTecName InstName
        {
            get { return new GarreTecName(m_txtRegName.Text); }
        }

        public void SetInstName(string name)
        {
            m_txtRegName.Text = name;
        }

        /// <summary>
        /// One bit per row, so the bit count is the row count.
        /// </summary>
        public int BitCount { get { return m_table.Rows.Count; } }

        /// <summary>
        /// Evaluated lazily, so it reads the table as it is at enumeration time. An init value of 0
        /// becomes true for the init-is-0 flag. For example, a row reading "ctrl_1, 1, Pulse"
        /// yields a bit with that name, the flag false, and Pulse mode.
        /// </summary>
        public IEnumerable<CyUdbControlBit> Bits
        {
            get
            {
                foreach (CyTableViewRow row in Table.GetAllRows())
                {
                    yield return new CyUdbControlBit(row.Cells[COL_NAME].Value.ToString(),
                        (int)row.Cells[COL_INIT].Value == 0,
                        ((CyComboItem<CyUdbControlMode>)row.Cells[COL_MODE].Value).Item);
                }
            }
        }

        /// <summary>
        /// Replaces all rows with bounds updates suspended, then refreshes the table layout and the
        /// enabled state of the row buttons.
        /// </summary>
        public void SetAllBits(IEnumerable<CyUdbControlBit> bits, int count)
        {
            m_table.SuspendBoundsUpdates();
            m_table.Rows.Clear();
            foreach (CyUdbControlBit bit in bits)
            {
                CyTableViewRow row = CreateRow(bit);
                m_table.Rows.Add(row);
            }
            m_table.ResumeBoundsUpdates();
            CyUdbTblDlg.UpdateTable(this);
            CyUdbTblDlg.UpdateButtonStates(this);
        }

        /// <summary>
        /// The loaded register name and every bit name are recorded, so IsNameFiltered treats them
        /// as this dialog's own names. Validators are attached only after this step.
        /// </summary>
        public void PushComplete()
        {
            CyUdbVldDlg.PushComplete(this);
            m_originalNames.Add(InstName.CanonicalName);
            foreach (CyUdbControlBit item in Bits)
            {
                m_originalNames.Add(item.Alias.CanonicalName);
            }
            AddValidators();
        }
        #endregion

        #region Validation

        /// <summary>
        /// The register name is checked when its editor validates. For table cells, only
        /// name-column cells are checked.
        /// </summary>
        private void AddValidators()
        {
            // Fill rest of validation
            m_txtRegName.Validating += (sender, eventArgs) =>
                                       CyUdbVldDlg.ValidateName(this, m_txtRegName);
            Table.CellValidating += (sender, eventArgs) =>
                                    {
                                        CyTableViewCell cell = Table.Selection.SelectedItem;
                    string name = Table.EditingControl.EditingControl.Text;

                    if (CyUdbTblDlg.IsCellInColumn(cell, COL_NAME))
                    {
                        CyUdbVldDlg.ValidateName(this, cell, name);
                    }
                                    };
            Table.CellValidating += ValidateTableCells;
        }
        #endregion

        #region ICyUdbDialog Implementation

        public ErrorProvider ErrorProvider { get; private set; }
        public ErrorProvider WarningProvider { get; private set; }
        public CyOkButton OkButton { get { return m_btnOk; } }

        public CyUdbModel UdbModel { get; private set; }

        /// <summary>
        /// Stored only for the ICyUdbValidatingDialog interface; nothing in this class reads it.
        /// </summary>
        int ICyUdbValidatingDialog.PushCompleteCount { get; set; }

        /// <summary>
        /// Exposes the form's own members through the interface, so the shared validation helpers
        /// can work with the dialog.
        /// </summary>
        Control.ControlCollection ICyUdbValidatingDialog.Controls
        {
            get { return Controls; }
        }

        DialogResult ICyUdbValidatingDialog.DialogResult
        {
            get { return DialogResult; }
        }

        event FormClosingEventHandler ICyUdbValidatingDialog.FormClosing
        {
            add { FormClosing += value; }
            remove { FormClosing -= value; }
        }
        #endregion

        #region CyUdbValidatingModel Implementation

        #region ICyHdlNameExtraProvider Implementation

        /// <summary>
        /// True only for names recorded by PushComplete, compared without regard to case.
        /// </summary>
        public bool IsNameFiltered(string canonicalName)
        {
            return m_originalNames.Contains(canonicalName);
        }

        #endregion

        /// <summary>
        /// Checks the name against CurrentNames, which includes the register name and any pending
        /// cell edit.
        /// </summary>
        public CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName)
        {
            return CyUdbVldDlg.IsInUseHdlName(canonicalBaseName, CurrentNames, lookingForNewName);
        }

        public string FileName
        {
            get { return UdbModel.FileName; }
        }

        /// <summary>
        /// Passes false for lookingForNewName.
        /// </summary>
        public CyErr IsInUseHdlName(string canonicalBaseName)
        {
            return IsInUseHdlName(canonicalBaseName, false);
        }

        public ICyComponentManager Project
        {
            get { return UdbModel.Project; }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the designer's component container before the base form disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion        

        #region Windows Form Designer generated code

        private IContainer components;
        private Label m_lblRegName;
        private CyCancelButton m_btnCancel;
        private CyOkButton m_btnOk;
        private GroupBox groupBox1;
        private Panel m_tablePlaceholder;
        private CyButton m_btnRowDel;
        private CyButton m_btnRowAdd;
        private CyButton m_btnRowRowUp;
        private CyButton m_btnRowDown;
        private CyIntelliPromptEditor m_txtRegName;

        /// <summary>
        /// Designer layout. The Cancel button has CausesValidation set to false, so moving focus to
        /// it does not raise Validating on the name field. The name editor is given a single-line
        /// document, so a register name cannot contain line breaks.
        /// </summary>
        private void InitializeComponent()
        {
            Document regNameDocument = new Document();
            this.m_lblRegName = new Label();
            this.m_btnCancel = new CyCancelButton();
            this.m_btnOk = new CyOkButton();
            this.groupBox1 = new GroupBox();
            this.m_tablePlaceholder = new Panel();
            this.m_btnRowDel = new CyButton();
            this.m_btnRowAdd = new CyButton();
            this.m_btnRowRowUp = new CyButton();
            this.m_btnRowDown = new CyButton();
            this.m_txtRegName = new CyIntelliPromptEditor();
            this.SuspendLayout();
            // 
            // m_lblRegName
            // 
            this.m_lblRegName.AutoSize = true;
            this.m_lblRegName.Location = new Point(12, 12);
            this.m_lblRegName.Name = "m_lblRegName";
            this.m_lblRegName.Size = new Size(49, 17);
            this.m_lblRegName.TabIndex = 0;
            this.m_lblRegName.Text = "Name:";
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = FlatStyle.System;
            this.m_btnCancel.Location = new Point(220, 315);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new Size(100, 28);
            this.m_btnCancel.TabIndex = 9;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnOk
            // 
            this.m_btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.DialogResult = DialogResult.OK;
            this.m_btnOk.FlatStyle = FlatStyle.System;
            this.m_btnOk.Location = new Point(114, 315);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new Size(100, 28);
            this.m_btnOk.TabIndex = 8;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Location = new Point(12, 307);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(308, 2);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            // 
            // m_tablePlaceholder
            // 
            this.m_tablePlaceholder.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_tablePlaceholder.Location = new Point(12, 39);
            this.m_tablePlaceholder.Name = "m_tablePlaceholder";
            this.m_tablePlaceholder.Size = new Size(308, 231);
            this.m_tablePlaceholder.TabIndex = 2;
            // 
            // m_btnRowDel
            // 
            this.m_btnRowDel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_btnRowDel.AutoSize = true;
            this.m_btnRowDel.FlatStyle = FlatStyle.System;
            this.m_btnRowDel.Image = ValleRixResource.DeleteRow;
            this.m_btnRowDel.Location = new Point(48, 276);
            this.m_btnRowDel.Name = "m_btnRowDel";
            this.m_btnRowDel.Size = new Size(28, 28);
            this.m_btnRowDel.TabIndex = 4;
            this.m_btnRowDel.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnRowDel.UseVisualStyleBackColor = true;
            // 
            // m_btnRowAdd
            // 
            this.m_btnRowAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_btnRowAdd.AutoSize = true;
            this.m_btnRowAdd.FlatStyle = FlatStyle.System;
            this.m_btnRowAdd.Location = new Point(12, 276);
            this.m_btnRowAdd.Name = "m_btnRowAdd";
            this.m_btnRowAdd.Size = new Size(28, 28);
            this.m_btnRowAdd.TabIndex = 3;
            this.m_btnRowAdd.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnRowAdd.UseVisualStyleBackColor = true;
            // 
            // m_btnRowRowUp
            // 
            this.m_btnRowRowUp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_btnRowRowUp.AutoSize = true;
            this.m_btnRowRowUp.FlatStyle = FlatStyle.System;
            this.m_btnRowRowUp.Image = ValleRixResource.MoveUpImage;
            this.m_btnRowRowUp.Location = new Point(84, 276);
            this.m_btnRowRowUp.Name = "m_btnRowRowUp";
            this.m_btnRowRowUp.Size = new Size(28, 28);
            this.m_btnRowRowUp.TabIndex = 5;
            this.m_btnRowRowUp.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnRowRowUp.UseVisualStyleBackColor = true;
            // 
            // m_btnRowDown
            // 
            this.m_btnRowDown.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_btnRowDown.AutoSize = true;
            this.m_btnRowDown.FlatStyle = FlatStyle.System;
            this.m_btnRowDown.Image = ValleRixResource.MoveDownImage;
            this.m_btnRowDown.Location = new Point(120, 276);
            this.m_btnRowDown.Name = "m_btnRowDown";
            this.m_btnRowDown.Size = new Size(28, 28);
            this.m_btnRowDown.TabIndex = 6;
            this.m_btnRowDown.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnRowDown.UseVisualStyleBackColor = true;
            // 
            // m_txtRegName
            // 
            this.m_txtRegName.AcceptsTab = false;
            this.m_txtRegName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            regNameDocument.Multiline = false;
            this.m_txtRegName.Document = regNameDocument;
            this.m_txtRegName.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.m_txtRegName.HideSelection = true;
            this.m_txtRegName.IndicatorMarginVisible = false;
            this.m_txtRegName.Location = new Point(84, 12);
            this.m_txtRegName.Name = "m_txtRegName";
            this.m_txtRegName.SelectionMarginWidth = 6;
            this.m_txtRegName.Size = new Size(236, 21);
            this.m_txtRegName.TabIndex = 10;
            // 
            // CyUdbControlRegDialog
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(332, 355);
            this.Controls.Add(this.m_txtRegName);
            this.Controls.Add(this.m_btnRowDown);
            this.Controls.Add(this.m_btnRowRowUp);
            this.Controls.Add(this.m_btnRowAdd);
            this.Controls.Add(this.m_btnRowDel);
            this.Controls.Add(this.m_tablePlaceholder);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_lblRegName);
            this.MinimumSize = new Size(280, 295);
            this.Name = "CyUdbControlRegDialog";
            this.Text = "Configure Control Register";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
