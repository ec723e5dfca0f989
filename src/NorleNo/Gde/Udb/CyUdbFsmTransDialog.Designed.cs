/*
 * Edits one state-machine transition through two inputs: a single-line expression box with
 * completion, and a two-column table of named expressions. A caller pushes completion items,
 * images, the transition and the expression list in through setters, then calls PushComplete,
 * which turns on per-cell validation. The Transition and Expressions properties read the edited
 * values back. Table setup, the row buttons and all checks are delegated to the shared CyUdbTblDlg
 * and CyUdbVldDlg helpers, which reach this dialog through the interfaces it implements. Names the
 * dialog was loaded with are remembered so that name-clash checks can skip them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.Udb
{
    public class CyUdbFsmTransDialog : CyDialog, ICyUdbTransition, ICyUdbTableDialog, ICyUdbValidatingDialog,
        ICyHdlNameExtraProvider, ICyHdlNameProvider
    {
        #region Data Members

        /// <summary>
        /// Built in the constructor rather than the designer, then placed inside m_tablePanel.
        /// </summary>
        private readonly CyTableView<CyTableViewCellSelector> m_exprTable;
        /// <summary>
        /// Completion items from SetMemberListItems; each syntax-editor table cell receives them
        /// when editing begins, and they stay null until that setter runs.
        /// </summary>
        private IntelliPromptMemberListItem[] m_items;
        private ImageList m_imageList;
        private readonly CyUdbModel m_model;
        /// <summary>
        /// Canonical names loaded by SetExpressions, compared case-insensitively; entries are only
        /// ever added, and IsNameFiltered reads them.
        /// </summary>
        private readonly ISet<string> m_originalNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private IContainer components;
        private CyOkButton m_btnOk;
        private CyCancelButton m_btnCancel;
        private GroupBox groupBox1;
        private Panel m_tablePanel;
        private Label m_lblExpression;
        private CySingleLineSyntaxEditorWithIntellisence m_txtExpression;
        private CyButton m_btnRowDown;
        private CyButton m_btnRowUp;
        private CyButton m_btnRowAdd;
        private CyButton m_btnRowDel;

        #endregion Data Members

        #region Life Cycle

        /// <summary>
        /// InitializeComponent has to run first, because the panel, the buttons and the expression
        /// box it creates are used further down. The two setup helpers run last, once the columns
        /// and row handlers are in place.
        /// </summary>
        public CyUdbFsmTransDialog(CyUdbModel model)
        {
            InitializeComponent();
            AddHelp(@"GDE/UDB_State_Machine.htm");
            m_model = model;
            ErrorProvider = new ErrorProvider(this);
            WarningProvider = CyUdbVldDlg.CreateWarningProvider(this);
            ToolTip = new ToolTip();

            m_exprTable = new CyTableView<CyTableViewCellSelector>();
            m_exprTable.Dock = DockStyle.Fill;

            m_exprTable.CellEditMode = CyTableViewEditModes.OnEnter;
            m_exprTable.ColumnHeadersVisible = true;
            m_exprTable.CurrentCellRequired = false;
            m_exprTable.RowHeadersVisible = true;
            m_exprTable.RowHeadersWidth = 25;
            m_exprTable.RowSizeMode = CyTableViewSizeMode.AutoSize;
            m_exprTable.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;
            m_exprTable.DefaultColumnHeadersStyle.BorderStyle = ButtonBorderStyle.None;
            m_exprTable.HideSelection = true;

            // The column names "Name" and "Expr" are the keys Expressions and ValidateTableCells
            // use to read cells. The name column keeps a fixed width of at least 100, and the
            // expression column fills the rest.
            CyTableViewColumn hdlNameColumn = new CyTableViewColumn();
            hdlNameColumn.Name = @"Name";
            hdlNameColumn.SizeMode = CyTableViewSizeMode.Fixed;
            hdlNameColumn.MinWidth = 100;
            hdlNameColumn.HeaderCell = new CyTableViewColumnHeaderCell();
            hdlNameColumn.HeaderCell.Text = @"Name";
            hdlNameColumn.SortAutomatically = false;
            m_exprTable.Columns.Add(hdlNameColumn);

            CyTableViewColumn exprColumn = new CyTableViewColumn();
            exprColumn.Name = @"Expr";
            exprColumn.SizeMode = CyTableViewSizeMode.Fill;
            exprColumn.HeaderCell = new CyTableViewColumnHeaderCell();
            exprColumn.HeaderCell.Text = @"Expression";
            exprColumn.SortAutomatically = false;
            m_exprTable.Columns.Add(exprColumn);

            m_exprTable.AllowUserToDeleteRows = true;
            // The placeholder is an empty row the user types into to add an entry; Expressions
            // leaves it out.
            m_exprTable.UserAddRowPlaceHolderCreator =
                delegate { return CyUdbTblDlg.CreateExprRow(String.Empty, String.Empty); };
            // Both rows added by code, as in SetExpressions, and rows the user adds are validated,
            // so loaded data shows its errors as soon as it is loaded.
            m_exprTable.RowAdded += delegate(object sender, CyTableViewRowCollectionEventArgs e)
            {
                CyUdbTblDlg.ValidateExprTableRow(e.Row, this, UdbModel);
            };
            m_exprTable.UserAddedRow += delegate(object sender, CyTableViewRowEventArgs e)
            {
                CyUdbTblDlg.ValidateExprTableRow(e.Row, this, UdbModel);
            };

            m_tablePanel.Controls.Add(m_exprTable);

            // Detached again in PerformDispose.
            m_exprTable.CellBeginEdit += m_exprTable_CellBeginEdit;

            CyUdbTblDlg.SetupTableAndButtons(this);
            CyUdbVldDlg.SetupValidatingDialog(this);
        }

        void PerformDispose()
        {
            m_exprTable.CellBeginEdit -= m_exprTable_CellBeginEdit;
        }

        #endregion Life Cycle

        #region Event Handlers

        /// <summary>
        /// Only syntax-editor cells get the list. Because the fields are read when each edit
        /// starts, a later SetMemberListItems call takes effect on the next edit.
        /// </summary>
        void m_exprTable_CellBeginEdit(object sender, CyTableViewCancelableCellEventArgs e)
        {
            CyTableViewSyntaxEditorCell syntaxEditorCell = e.Cell as CyTableViewSyntaxEditorCell;
            if (syntaxEditorCell != null)
            {
                syntaxEditorCell.MemberListItems = m_items;
                syntaxEditorCell.MemberImageList = m_imageList;
            }
        }

        #endregion Event Handlers

        #region ICyUdbTransition Members

        /// <summary>
        /// Clearing first makes this call replace the expression box's list rather than add to it.
        /// </summary>
        public void SetMemberListItems(IntelliPromptMemberListItem[] items)
        {
            m_items = items;
            m_txtExpression.IntelliPrompt.MemberList.Clear();
            m_txtExpression.IntelliPrompt.MemberList.AddRange(m_items);
        }

        public void SetMemberListImages(ImageList imageList)
        {
            m_imageList = imageList;
            m_txtExpression.IntelliPrompt.MemberList.ImageList = m_imageList;
        }

        /// <summary>
        /// Each get builds a new expression from the current text, with a null first argument and
        /// the Fsm source. Set copies only value.Expression.
        /// </summary>
        public CyUdbExpr Transition
        {
            get
            {
                return new CyUdbExpr(null, m_txtExpression.Text, CyUdbNameSrc.Fsm);
            }
            set
            {
                m_txtExpression.Text = value.Expression;
            }
        }

        /// <summary>
        /// Counts Rows directly, without the placeholder exclusion and blank-row filter used by
        /// Expressions, so the two can give different counts.
        /// </summary>
        public int ExpressionCount
        {
            get { return m_exprTable.Rows.Count; }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "row")]
        public IEnumerable<CyUdbNamedExpr> Expressions
        {
            get
            {
                // The placeholder state is passed as the second argument so that the add-row
                // placeholder is kept out.
                foreach (CyTableViewRow row in
                    m_exprTable.GetAllRows(CyTableViewStates.None, CyTableViewStates.IsPlaceholder))
                {
                    CyUdbNamedExpr expr = new CyUdbNamedExpr(null, row.Cells["Name"].Value.ToString(),
                        row.Cells["Expr"].Value.ToString(), CyUdbNameSrc.FsmExpr);
                    // A row is dropped only when both fields are empty. For example, name "a" with
                    // an empty expression is still yielded.
                    if (!String.IsNullOrEmpty(expr.Name.CanonicalName) || !String.IsNullOrEmpty(expr.Expression))
                        yield return expr;
                }
            }
        }

        /// <summary>
        /// Existing rows are cleared first. Bounds updates stay suspended while rows are added, and
        /// the finally block resumes them even if enumerating exprs throws. Each added row raises
        /// RowAdded and is validated there.
        /// </summary>
        public void SetExpressions(IEnumerable<CyUdbNamedExpr> exprs)
        {
            m_exprTable.SuspendBoundsUpdates();

            try
            {
                m_exprTable.Rows.Clear();

                foreach (CyUdbNamedExpr expr in exprs)
                {
                    m_originalNames.Add(expr.Name.CanonicalName);
                    CyTableViewRow row = CyUdbTblDlg.CreateExprRow(expr.Name.CanonicalName, expr.Expression);
                    m_exprTable.Rows.Add(row);
                }
            }
            finally
            {
                m_exprTable.ResumeBoundsUpdates();
            }
        }

        /// <summary>
        /// Cell validation is hooked only here, after loading, so the initial fill does not raise
        /// it. Calling this twice would subscribe the handler twice.
        /// </summary>
        public void PushComplete()
        {
            CyUdbVldDlg.PushComplete(this);
            m_exprTable.CellValidating += ValidateTableCells;
        }

        public CyTableView<CyTableViewCellSelector> Table
        {
            get { return m_exprTable; }
        }

        public CyButton ButtonRowAdd
        {
            get { return m_btnRowAdd; }
        }

        public CyButton ButtonRowDel
        {
            get { return m_btnRowDel; }
        }

        public CyButton ButtonRowUp
        {
            get { return m_btnRowUp; }
        }

        public CyButton ButtonRowDown
        {
            get { return m_btnRowDown; }
        }

        public ToolTip ToolTip { get; private set; }

        #endregion ICyUdbTransition Members

        #region Validation

        /// <summary>
        /// Takes the selected cell and the live text of the editing control, not the event
        /// arguments, so the uncommitted text is what gets checked. Cells in the Name column get a
        /// name-syntax check, and any other cell is checked as a Verilog expression against the
        /// model.
        /// </summary>
        private void ValidateTableCells(object sender, CyTableViewCellValidatingEventArgs e)
        {
            CyTableViewCell cell = m_exprTable.Selection.SelectedItem;
            string itemText = m_exprTable.EditingControl.EditingControl.Text;

            if (CyUdbTblDlg.IsCellInColumn(cell, @"Name"))
                CyUdbVldDlg.ValidateNameSyntax(this, cell, itemText);
            else
                CyUdbVldDlg.ValidateVlogExpr(this, cell, itemText, UdbModel);
        }

        #endregion Validation

        #region ICyUdbTableDialog Members

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public int MaxRows
        {
            get { return 0; }
        }

        /// <summary>
        /// Ignores provider and returns the same empty row the placeholder uses.
        /// </summary>
        public CyTableViewRow CreateRow(CyFilteredNameProvider provider)
        {
            return CyUdbTblDlg.CreateExprRow(String.Empty, String.Empty);
        }

        #endregion ICyUdbTableDialog Members

        #region ICyUdbValidatingDialog Members

        public CyUdbModel UdbModel
        {
            get { return m_model; }
        }

        public string FileName
        {
            get { return UdbModel.FileName; }
        }

        /// <summary>
        /// Shorthand for the two-argument overload with lookingForNewName set to false.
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

        int ICyUdbValidatingDialog.PushCompleteCount { get; set; }

        #endregion ICyUdbValidatingDialog Members

        #region CyUdbValidatingDialog Members

        /// <summary>
        /// Matches are case-insensitive because of the set's comparer.
        /// </summary>
        public bool IsNameFiltered(string canonicalName)
        {
            // The transition's own names (those it was opened with) are no clash with itself.
            return m_originalNames.Contains(canonicalName);
        }

        /// <summary>
        /// The helper decides; this overload passes null as its second argument.
        /// </summary>
        public CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName)
        {
            return CyUdbVldDlg.IsInUseHdlName(canonicalBaseName, null, lookingForNewName);
        }

        #endregion CyUdbValidatingDialog Members

        #region Cleanup on Exit

        /// <summary>
        /// The table event handler is detached before the designer components and the base form are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                PerformDispose();

            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion Cleanup on Exit

        #region Windows Form Designer generated code

        /// <summary>
        /// Cancel has CausesValidation off, so moving focus to it to close the dialog does not
        /// trigger validation of the field being edited.
        /// </summary>
        private void InitializeComponent()
        {
            Document document1 = new Document();
            this.m_btnOk = new CyOkButton();
            this.m_btnCancel = new CyCancelButton();
            this.groupBox1 = new GroupBox();
            this.m_tablePanel = new Panel();
            this.m_lblExpression = new Label();
            this.m_txtExpression = new CySingleLineSyntaxEditorWithIntellisence();
            this.m_btnRowDown = new CyButton();
            this.m_btnRowUp = new CyButton();
            this.m_btnRowAdd = new CyButton();
            this.m_btnRowDel = new CyButton();
            this.SuspendLayout();
            // 
            // m_btnOk
            // 
            this.m_btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.DialogResult = DialogResult.OK;
            this.m_btnOk.FlatStyle = FlatStyle.System;
            this.m_btnOk.Location = new Point(129, 396);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new Size(100, 28);
            this.m_btnOk.TabIndex = 8;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.UseVisualStyleBackColor = true;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = FlatStyle.System;
            this.m_btnCancel.Location = new Point(235, 396);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new Size(100, 28);
            this.m_btnCancel.TabIndex = 9;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Location = new Point(12, 388);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(323, 2);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            // 
            // m_tablePanel
            // 
            this.m_tablePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_tablePanel.Location = new Point(12, 43);
            this.m_tablePanel.Name = "m_tablePanel";
            this.m_tablePanel.Size = new Size(323, 305);
            this.m_tablePanel.TabIndex = 2;
            // 
            // m_lblExpression
            // 
            this.m_lblExpression.AutoSize = true;
            this.m_lblExpression.Location = new Point(12, 15);
            this.m_lblExpression.Name = "m_lblExpression";
            this.m_lblExpression.Size = new Size(81, 17);
            this.m_lblExpression.TabIndex = 0;
            this.m_lblExpression.Text = "Expression:";
            // 
            // m_txtExpression
            // 
            this.m_txtExpression.AcceptsTab = false;
            this.m_txtExpression.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            document1.Multiline = false;
            this.m_txtExpression.Document = document1;
            this.m_txtExpression.Font = new Font("Microsoft Sans Serif", 7.8F);
            this.m_txtExpression.HideSelection = true;
            this.m_txtExpression.IndicatorMarginVisible = false;
            this.m_txtExpression.LineNumberMarginFont = new Font("Microsoft Sans Serif", 7.8F);
            this.m_txtExpression.Location = new Point(99, 12);
            this.m_txtExpression.MemberListData = new IntelliPromptMemberListItem[0];
            this.m_txtExpression.Name = "m_txtExpression";
            this.m_txtExpression.SelectionMarginWidth = 6;
            this.m_txtExpression.Size = new Size(236, 21);
            this.m_txtExpression.TabIndex = 1;
            // 
            // m_btnRowDown
            // 
            this.m_btnRowDown.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_btnRowDown.AutoSize = true;
            this.m_btnRowDown.FlatStyle = FlatStyle.System;
            this.m_btnRowDown.Image = ValleRixResource.MoveDownImage;
            this.m_btnRowDown.Location = new Point(120, 354);
            this.m_btnRowDown.Name = "m_btnRowDown";
            this.m_btnRowDown.Size = new Size(28, 28);
            this.m_btnRowDown.TabIndex = 6;
            this.m_btnRowDown.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnRowDown.UseVisualStyleBackColor = true;
            // 
            // m_btnRowUp
            // 
            this.m_btnRowUp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_btnRowUp.AutoSize = true;
            this.m_btnRowUp.FlatStyle = FlatStyle.System;
            this.m_btnRowUp.Image = ValleRixResource.MoveUpImage;
            this.m_btnRowUp.Location = new Point(84, 354);
            this.m_btnRowUp.Name = "m_btnRowUp";
            this.m_btnRowUp.Size = new Size(28, 28);
            this.m_btnRowUp.TabIndex = 5;
            this.m_btnRowUp.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnRowUp.UseVisualStyleBackColor = true;
            // 
            // m_btnRowAdd
            // 
            this.m_btnRowAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_btnRowAdd.AutoSize = true;
            this.m_btnRowAdd.FlatStyle = FlatStyle.System;
            this.m_btnRowAdd.Image = ValleRixResource.Add;
            this.m_btnRowAdd.Location = new Point(12, 354);
            this.m_btnRowAdd.Name = "m_btnRowAdd";
            this.m_btnRowAdd.Size = new Size(28, 28);
            this.m_btnRowAdd.TabIndex = 3;
            this.m_btnRowAdd.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnRowAdd.UseVisualStyleBackColor = true;
            // 
            // m_btnRowDel
            // 
            this.m_btnRowDel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_btnRowDel.AutoSize = true;
            this.m_btnRowDel.FlatStyle = FlatStyle.System;
            this.m_btnRowDel.Image = ValleRixResource.DeleteImage;
            this.m_btnRowDel.Location = new Point(48, 354);
            this.m_btnRowDel.Name = "m_btnRowDel";
            this.m_btnRowDel.Size = new Size(28, 28);
            this.m_btnRowDel.TabIndex = 4;
            this.m_btnRowDel.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.m_btnRowDel.UseVisualStyleBackColor = true;
            // 
            // CyUdbFsmTransDialog
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(347, 435);
            this.Controls.Add(this.m_btnRowDown);
            this.Controls.Add(this.m_btnRowUp);
            this.Controls.Add(this.m_btnRowAdd);
            this.Controls.Add(this.m_btnRowDel);
            this.Controls.Add(this.m_txtExpression);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_tablePanel);
            this.Controls.Add(this.m_lblExpression);
            this.MinimumSize = new Size(300, 270);
            this.Name = "CyUdbFsmTransDialog";
            this.Text = "Configure Transition";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
