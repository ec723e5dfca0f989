/*
 * Provides the dialog for a status register with interrupt. It edits a register name, an interrupt
 * name and a table of status bits, where each bit has a Verilog expression, a Sticky or
 * Transparent mode and a mask of 0 or 1. Values are loaded through SetInstName, SetInterruptAlias
 * and SetAllBits, and are read back through InstName, InterruptAlias and Bits, which all read the
 * live controls. Table buttons and validation are set up by CyUdbTblDlg and CyUdbVldDlg, which are
 * handed the dialog itself. PushComplete runs after loading: it records the starting names that
 * IsNameFiltered excludes from the in-use check, and it attaches the validation handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// One class fills several roles: register editor, table host for CyUdbTblDlg, validating
    /// dialog for CyUdbVldDlg, and name provider for the in-use check.
    /// </summary>
    public class CyUdbStatusIntRegDialog : CyDialog, ICyUdbStatusIntReg, ICyUdbCtrlStatReg<CyUdbStatusIntBit>,
        ICyUdbTableDialog, ICyUdbValidatingDialog, ICyHdlNameExtraProvider, ICyHdlNameProvider
    {
        /// <summary>
        /// These column names are also the keys used to fetch cells from a row in
        /// SetMemberListItems, SetMemberListImages, Bits and ValidateTableCells.
        /// </summary>
        private const string COL_EXPR = "expr";
        private const string COL_MODE = "mode";
        private const string COL_MASK = "mask";

        private readonly CyTableView<CyTableViewCellSelector> m_table;
        /// <summary>
        /// The key is the bit's IsSticky value: true shows Sticky and false shows Transparent, and
        /// Bits reads the bool back through the combo item's Item.
        /// </summary>
        private readonly Dictionary<bool, CyComboItem<bool>> m_modes;
        /// <summary>
        /// The key is the bit's IsMasked value, shown as "1" for true and "0" for false.
        /// </summary>
        private readonly Dictionary<bool, CyComboItem<bool>> m_masks;
        /// <summary>
        /// Stays null until SetMemberListItems is called, so rows built before that start with a
        /// null member list until the setter updates them.
        /// </summary>
        private IntelliPromptMemberListItem[] m_items;
        private ImageList m_imageList;
        /// <summary>
        /// Filled only by PushComplete, with the register and interrupt names in effect at that
        /// push.
        /// </summary>
        private readonly ISet<string> m_originalNames;

        private IContainer components;
        private CyCancelButton m_btnCancel;
        private CyOkButton m_btnOk;
        private GroupBox groupBox1;
        private Panel m_tablePlaceholder;
        private CyIntelliPromptEditor m_txtName;
        private Label m_lblName;
        private CyButton m_btnRowDown;
        private CyButton m_btnRowUp;
        private CyButton m_btnRowAdd;
        private CyButton m_btnRowDel;
        private CyIntelliPromptEditor m_txtIntAlias;
        private Label m_lblIntAlias;

        public CyUdbStatusIntRegDialog(CyUdbModel model)
        {
            // The designer controls must exist first, because the constructor adds the table to
            // m_tablePlaceholder at the end.
            InitializeComponent();

            AddHelp("GDE/UDB_Status_Register_Interrupt.htm");

            UdbModel = model;
            // Both providers are created before the shared setup calls below, which receive this
            // dialog.
            ErrorProvider = new ErrorProvider(this);
            WarningProvider = CyUdbVldDlg.CreateWarningProvider(this);
            ToolTip = new ToolTip();
            m_originalNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Both entries exist, so looking up a row's mode by IsSticky never misses.
            m_modes = new Dictionary<bool, CyComboItem<bool>>
            {
                {true, new CyComboItem<bool>(true, "Sticky")},
                {false, new CyComboItem<bool>(false, "Transparent")}
            };

            m_masks = new Dictionary<bool, CyComboItem<bool>>
            {
                {false, new CyComboItem<bool>(false, "0")},
                {true, new CyComboItem<bool>(true, "1")}
            };

            // The table is built in code rather than by the designer, and the placeholder panel
            // hosts it.
            m_table = new CyTableView<CyTableViewCellSelector>();
            m_table.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;
            var exprCol = new CyTableViewColumn
            {
                Name = COL_EXPR,
                SizeMode = CyTableViewSizeMode.Fill,
                SortAutomatically = false,
                HeaderCell = new CyTableViewColumnHeaderCell { Text = "Expression" }
            };
            m_table.Columns.Add(exprCol);
            var modeCol = new CyTableViewColumn
            {
                Name = COL_MODE,
                SizeMode = CyTableViewSizeMode.AutoSize,
                SortAutomatically = false,
                HeaderCell = new CyTableViewColumnHeaderCell { Text = "Mode" },
                MinWidth = 110
            };
            m_table.Columns.Add(modeCol);
            var maskCol = new CyTableViewColumn
            {
                Name = COL_MASK,
                SizeMode = CyTableViewSizeMode.AutoSize,
                SortAutomatically = false,
                HeaderCell = new CyTableViewColumnHeaderCell { Text = "Mask" },
                MinWidth = 50
            };
            m_table.Columns.Add(maskCol);

            // The shared table and validation setup runs after all three columns exist, since
            // later cell access goes by column name.
            CyUdbTblDlg.SetupTableAndButtons(this);
            CyUdbVldDlg.SetupValidatingDialog(this);

            // The table is placed only after its columns and shared setup are complete.
            m_tablePlaceholder.Controls.Add(m_table);
        }

        /// <summary>
        /// Builds the cells in the order the columns were added (expression, mode, mask) and
        /// selects the combo items that match the bit's flags.
        /// </summary>
        private CyTableViewRow CreateRow(CyUdbStatusIntBit bit)
        {
            var modeCell = new CyTableViewComboBoxCell(false);
            foreach (var item in m_modes.Values)
            {
                modeCell.Items.Add(item);
            }
            // DropDownList blocks typed text, so a cell's Value is always one of the prepared
            // combo items, which Bits casts back.
            modeCell.DropDownStyle = ComboBoxStyle.DropDownList;
            modeCell.DisplayStyle = CyTableViewComboBoxDisplayStyle.DropDown;
            // The bool key maps straight to its combo item, so both values of IsSticky and
            // IsMasked always resolve.
            modeCell.SelectedItem = m_modes[bit.IsSticky];
            var maskCell = new CyTableViewComboBoxCell(false);
            foreach (var item in m_masks.Values)
            {
                maskCell.Items.Add(item);
            }
            maskCell.DropDownStyle = ComboBoxStyle.DropDownList;
            maskCell.DisplayStyle = CyTableViewComboBoxDisplayStyle.DropDown;
            maskCell.SelectedItem = m_masks[bit.IsMasked];
            // A bit with no output gets an empty expression instead of a null value.
            var exprCell = new CyTableViewSyntaxEditorCell(bit.Output != null ? bit.Output.Expression : string.Empty)
            {
                MemberListItems = m_items,
                MemberImageList = m_imageList
            };
            // The row is not added here; callers such as SetAllBits set its header and add it.
            return new CyTableViewRow(new CyTableViewCell[] { exprCell, modeCell, maskCell });
        }

        public void SetMemberListItems(IntelliPromptMemberListItem[] items)
        {
            // Rows that already exist are updated as well, so the member list reaches both old
            // rows and rows built later by CreateRow.
            m_items = items;
            // The cast holds for rows built by CreateRow, whose expression cell is always a syntax
            // editor cell.
            foreach (CyTableViewRow row in m_table.GetAllRows())
            {
                ((CyTableViewSyntaxEditorCell)row.Cells[COL_EXPR]).MemberListItems = m_items;
            }
        }

        /// <summary>
        /// Works like SetMemberListItems, but for the images shown beside the member list entries.
        /// </summary>
        public void SetMemberListImages(ImageList imageList)
        {
            m_imageList = imageList;
            foreach (CyTableViewRow row in m_table.GetAllRows())
            {
                ((CyTableViewSyntaxEditorCell)row.Cells[COL_EXPR]).MemberImageList = m_imageList;
            }
        }

        /// <summary>
        /// These are the two names this dialog owns, the register and the interrupt, and they are
        /// passed to the in-use check.
        /// </summary>
        private IEnumerable<string> CurrentNames
        {
            get
            {
                yield return m_txtName.Text;
                yield return m_txtIntAlias.Text;
            }
        }

        #region ICyUdbStatusIntReg Members
        /// <summary>
        /// A new GarreTecName is built from the current text on each read.
        /// </summary>
        public GarreTecName InstName { get { return new GarreTecName(m_txtName.Text); } }
        public void SetInstName(string name) { m_txtName.Text = name; }
        /// <summary>
        /// Counts the table rows directly and does not enumerate Bits.
        /// </summary>
        public int BitCount { get { return m_table.Rows.Count; } }
        /// <summary>
        /// For example, a row showing expression a &amp; b, mode Transparent and mask 1 yields a
        /// bit with expression "a &amp; b", third argument false and fourth argument true.
        /// </summary>
        public IEnumerable<CyUdbStatusIntBit> Bits
        {
            get
            {
                foreach (CyTableViewRow row in m_table.GetAllRows())
                {
                    // Each bit is rebuilt from the current cells on every enumeration, so callers
                    // see live edits rather than a snapshot; the first argument is always null
                    // here.
                    yield return new CyUdbStatusIntBit(
                        null,
                        row.Cells[COL_EXPR].Value.ToString(),
                        ((CyComboItem<bool>)row.Cells[COL_MODE].Value).Item,
                        ((CyComboItem<bool>)row.Cells[COL_MASK].Value).Item);
                }
            }
        }
        public void SetAllBits(IEnumerable<CyUdbStatusIntBit> bits, int count)
        {
            // Bounds updates are held while the rows are rebuilt, and the finally block resumes
            // them even when a row fails to build.
            m_table.SuspendBoundsUpdates();
            try
            {
                m_table.Rows.Clear();
                // Each row header shows its bit index from 0, so the rows read 0, 1, 2 and so on
                // in table order. The count argument is not used; the number of rows follows the
                // enumeration.
                var col = 0;
                foreach (var bit in bits)
                {
                    var row = CreateRow(bit);
                    row.HeaderCell.Text = col.ToString(CultureInfo.InvariantCulture);
                    m_table.Rows.Add(row);
                    col++;
                }
            }
            finally
            {
                m_table.ResumeBoundsUpdates();
            }
            // The table and the add, delete and move buttons are refreshed only after updates
            // resume, so they see the final row count, capped by MaxRows at seven.
            CyUdbTblDlg.UpdateTable(this);
            CyUdbTblDlg.UpdateButtonStates(this);
        }
        public GarreTecName InterruptAlias { get { return new GarreTecName(m_txtIntAlias.Text); } }
        public void SetInterruptAlias(string name) { m_txtIntAlias.Text = name; }
        #endregion

        #region ICyUdbValidatingDialog Members  (mostly delegation to CyUdbVldDlg)
        /// <summary>
        /// The names held at push time are recorded case-insensitively so that IsNameFiltered lets
        /// the register keep its own names without reporting them as in use.
        /// </summary>
        public void PushComplete()
        {
            CyUdbVldDlg.PushComplete(this);
            // Clearing drops the names from any earlier push, so only the names present at this
            // push are filtered.
            m_originalNames.Clear();
            m_originalNames.Add(m_txtName.Text);
            m_originalNames.Add(m_txtIntAlias.Text);
            // Validation handlers are attached only after the first push, so values loaded by
            // SetInstName, SetInterruptAlias and SetAllBits are not checked. Each further call
            // adds another handler, so a name is then validated more than once.
            m_txtName.Validating += (sender, eventArgs) => CyUdbVldDlg.ValidateName(this, m_txtName);
            m_txtIntAlias.Validating += (sender, eventArgs) => CyUdbVldDlg.ValidateName(this, m_txtIntAlias);
            m_table.CellValidating += ValidateTableCells;
        }

        public CyTableViewRow CreateRow(CyFilteredNameProvider provider)
        {
            // New rows start as the constant expression 1'b0, sticky and masked. The name provider
            // is not used.
            return CreateRow(new CyUdbStatusIntBit(null, "1'b0", true, true));
        }

        /// <summary>
        /// These four buttons are exposed so CyUdbTblDlg can wire them to the table and enable or
        /// disable them.
        /// </summary>
        public CyButton ButtonRowAdd { get { return m_btnRowAdd; } }
        public CyButton ButtonRowDel { get { return m_btnRowDel; } }
        public CyButton ButtonRowUp { get { return m_btnRowUp; } }
        public CyButton ButtonRowDown { get { return m_btnRowDown; } }
        public ToolTip ToolTip { get; private set; }
        /// <summary>
        /// This is the upper limit on status bits, which are the rows of the table.
        /// </summary>
        public int MaxRows { get { return 7; } }
        public CyTableView<CyTableViewCellSelector> Table { get { return m_table; } }
        public CyUdbModel UdbModel { get; set; }
        private void ValidateTableCells(object sender, CyTableViewCellValidatingEventArgs e)
        {
            // The cell comes from the table's current selection, not from the event arguments, and
            // the text from the live editing control, so the value is checked before it is
            // committed to the cell.
            var cell = m_table.Selection.SelectedItem;
            var text = m_table.EditingControl.EditingControl.Text;

            // Only the expression column is validated; mode and mask cells are drop-down lists and
            // can only hold one of the prepared items.
            if (CyUdbTblDlg.IsCellInColumn(cell, COL_EXPR))
            {
                CyUdbVldDlg.ValidateVlogExpr(this, cell, text, UdbModel);
            }
        }

        /// <summary>
        /// FileName and Project are read through UdbModel, which the constructor sets and the
        /// public setter can replace.
        /// </summary>
        public string FileName { get { return UdbModel.FileName; } }

        /// <summary>
        /// This overload fixes lookingForNewName to false.
        /// </summary>
        public CyErr IsInUseHdlName(string canonicalBaseName)
        {
            return IsInUseHdlName(canonicalBaseName, false);
        }
        public ICyComponentManager Project
        {
            get { return UdbModel.Project; }
        }
        public ErrorProvider ErrorProvider { get; set; }
        public ErrorProvider WarningProvider { get; set; }
        public CyOkButton OkButton { get { return m_btnOk; } }
        /// <summary>
        /// This value is kept only for use through the interface; nothing in this class reads or
        /// writes it.
        /// </summary>
        int ICyUdbValidatingDialog.PushCompleteCount { get; set; }

        /// <summary>
        /// These explicit members forward to the form's own Controls, DialogResult and FormClosing,
        /// so the helper can reach them through ICyUdbValidatingDialog.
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

        #region ICyHdlNameExtraProvider Members

        /// <summary>
        /// Matches ignore case, because the set is built with StringComparer.OrdinalIgnoreCase.
        /// </summary>
        public bool IsNameFiltered(string canonicalName)
        {
            return m_originalNames.Contains(canonicalName);
        }
        /// <summary>
        /// CurrentNames is enumerated lazily, so the check sees the text in both name editors at
        /// the moment it runs.
        /// </summary>
        public CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName)
        {
            return CyUdbVldDlg.IsInUseHdlName(canonicalBaseName, CurrentNames, lookingForNewName);
        }
        #endregion

        /// <summary>
        /// This is the standard disposal of designer components, followed by the base dialog's
        /// disposal.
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
        /// Creates and places the designer controls; the bit table is created in the constructor
        /// instead. Cancel has CausesValidation set to false, so clicking it closes the dialog
        /// without raising Validating on a focused name editor. The name editors use single-line
        /// documents, and tab order goes from the register name through the interrupt name, the
        /// table and the row buttons to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            var nameDocument = new Document();
            var intAliasDocument = new Document();
            m_btnCancel = new CyCancelButton();
            m_btnOk = new CyOkButton();
            groupBox1 = new GroupBox();
            m_tablePlaceholder = new Panel();
            m_txtName = new CyIntelliPromptEditor();
            m_lblName = new Label();
            m_btnRowDown = new CyButton();
            m_btnRowUp = new CyButton();
            m_btnRowAdd = new CyButton();
            m_btnRowDel = new CyButton();
            m_txtIntAlias = new CyIntelliPromptEditor();
            m_lblIntAlias = new Label();
            SuspendLayout();
            //
            // m_btnCancel
            //
            m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnCancel.AutoSize = true;
            m_btnCancel.CausesValidation = false;
            m_btnCancel.DialogResult = DialogResult.Cancel;
            m_btnCancel.FlatStyle = FlatStyle.System;
            m_btnCancel.Location = new Point(285, 320);
            m_btnCancel.Name = "m_btnCancel";
            m_btnCancel.Size = new Size(100, 28);
            m_btnCancel.TabIndex = 11;
            m_btnCancel.Text = "Cancel";
            m_btnCancel.UseVisualStyleBackColor = true;
            //
            // m_btnOk
            //
            m_btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnOk.AutoSize = true;
            m_btnOk.DialogResult = DialogResult.OK;
            m_btnOk.FlatStyle = FlatStyle.System;
            m_btnOk.Location = new Point(179, 320);
            m_btnOk.Name = "m_btnOk";
            m_btnOk.Size = new Size(100, 28);
            m_btnOk.TabIndex = 10;
            m_btnOk.Text = "OK";
            m_btnOk.UseVisualStyleBackColor = true;
            //
            // groupBox1
            //
            groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox1.Location = new Point(12, 312);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(373, 2);
            groupBox1.TabIndex = 9;
            groupBox1.TabStop = false;
            //
            // m_tablePlaceholder
            //
            m_tablePlaceholder.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_tablePlaceholder.Location = new Point(12, 66);
            m_tablePlaceholder.Name = "m_tablePlaceholder";
            m_tablePlaceholder.Size = new Size(373, 206);
            m_tablePlaceholder.TabIndex = 4;
            //
            // m_txtName
            //
            m_txtName.AcceptsTab = false;
            m_txtName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            nameDocument.Multiline = false;
            m_txtName.Document = nameDocument;
            m_txtName.Font = new Font("Microsoft Sans Serif", 7.8f);
            m_txtName.HideSelection = true;
            m_txtName.IndicatorMarginVisible = false;
            m_txtName.Location = new Point(144, 12);
            m_txtName.Name = "m_txtName";
            m_txtName.SelectionMarginWidth = 6;
            m_txtName.Size = new Size(241, 21);
            m_txtName.TabIndex = 1;
            //
            // m_lblName
            //
            m_lblName.AutoSize = true;
            m_lblName.Location = new Point(12, 12);
            m_lblName.Name = "m_lblName";
            m_lblName.Size = new Size(104, 17);
            m_lblName.TabIndex = 0;
            m_lblName.Text = "Register name:";
            //
            // m_btnRowDown
            //
            m_btnRowDown.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_btnRowDown.AutoSize = true;
            m_btnRowDown.FlatStyle = FlatStyle.System;
            m_btnRowDown.Image = ValleRixResource.MoveDownImage;
            m_btnRowDown.Location = new Point(120, 278);
            m_btnRowDown.Name = "m_btnRowDown";
            m_btnRowDown.Size = new Size(28, 28);
            m_btnRowDown.TabIndex = 8;
            m_btnRowDown.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_btnRowDown.UseVisualStyleBackColor = true;
            //
            // m_btnRowUp
            //
            m_btnRowUp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_btnRowUp.AutoSize = true;
            m_btnRowUp.FlatStyle = FlatStyle.System;
            m_btnRowUp.Image = ValleRixResource.MoveUpImage;
            m_btnRowUp.Location = new Point(84, 278);
            m_btnRowUp.Name = "m_btnRowUp";
            m_btnRowUp.Size = new Size(28, 28);
            m_btnRowUp.TabIndex = 7;
            m_btnRowUp.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_btnRowUp.UseVisualStyleBackColor = true;
            //
            // m_btnRowAdd
            //
            m_btnRowAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_btnRowAdd.AutoSize = true;
            m_btnRowAdd.FlatStyle = FlatStyle.System;
            m_btnRowAdd.Location = new Point(12, 278);
            m_btnRowAdd.Name = "m_btnRowAdd";
            m_btnRowAdd.Size = new Size(28, 28);
            m_btnRowAdd.TabIndex = 5;
            m_btnRowAdd.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_btnRowAdd.UseVisualStyleBackColor = true;
            //
            // m_btnRowDel
            //
            m_btnRowDel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_btnRowDel.AutoSize = true;
            m_btnRowDel.FlatStyle = FlatStyle.System;
            m_btnRowDel.Image = ValleRixResource.DeleteImage;
            m_btnRowDel.Location = new Point(48, 278);
            m_btnRowDel.Name = "m_btnRowDel";
            m_btnRowDel.Size = new Size(28, 28);
            m_btnRowDel.TabIndex = 6;
            m_btnRowDel.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_btnRowDel.UseVisualStyleBackColor = true;
            //
            // m_txtIntAlias
            //
            m_txtIntAlias.AcceptsTab = false;
            m_txtIntAlias.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            intAliasDocument.Multiline = false;
            m_txtIntAlias.Document = intAliasDocument;
            m_txtIntAlias.Font = new Font("Microsoft Sans Serif", 7.8f);
            m_txtIntAlias.HideSelection = true;
            m_txtIntAlias.IndicatorMarginVisible = false;
            m_txtIntAlias.Location = new Point(144, 39);
            m_txtIntAlias.Name = "m_txtIntAlias";
            m_txtIntAlias.SelectionMarginWidth = 6;
            m_txtIntAlias.Size = new Size(241, 21);
            m_txtIntAlias.TabIndex = 3;
            //
            // m_lblIntAlias
            //
            m_lblIntAlias.AutoSize = true;
            m_lblIntAlias.Location = new Point(12, 40);
            m_lblIntAlias.Name = "m_lblIntAlias";
            m_lblIntAlias.Size = new Size(104, 17);
            m_lblIntAlias.TabIndex = 2;
            m_lblIntAlias.Text = "Interrupt name:";
            //
            // CyUdbStatusIntRegDialog
            //
            AutoScaleDimensions = new SizeF(8f, 16f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(397, 360);
            Controls.Add(m_txtIntAlias);
            Controls.Add(m_lblIntAlias);
            Controls.Add(m_btnRowDown);
            Controls.Add(m_btnRowUp);
            Controls.Add(m_btnRowAdd);
            Controls.Add(m_btnRowDel);
            Controls.Add(m_tablePlaceholder);
            Controls.Add(m_txtName);
            Controls.Add(groupBox1);
            Controls.Add(m_lblName);
            Controls.Add(m_btnOk);
            Controls.Add(m_btnCancel);
            MinimumSize = new Size(325, 300);
            Name = "CyUdbStatusIntRegDialog";
            Text = "Configure Status Reg. with Interrupt";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
