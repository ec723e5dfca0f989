/*
 * Edits six datapath inputs, each a row that pairs a selection box with a single-line expression
 * editor. The constructor fills the rows from the datapath's inputs. It wires handlers on each box
 * whose input matched a selection, then has CyUdbVldDlg check every box against the others and the
 * datapath. Errors and warnings go to two separate providers. Changing a selection turns the row's
 * editor on or off (off for Ground), then checks all six boxes again. The caller reads the result
 * through InputItems, and the dialog also acts as a name provider that accepts every name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using System.Collections;

namespace NorleNo.Gde.Udb
{
    public class CyUdbDpInputDialog : CyDialog, ICyUdbValidatingDialog, ICyHdlNameExtraProvider, ICyHdlNameProvider
    {
        /// <summary>
        /// The datapath is kept for input validation; its inputs fill the six rows, and a null
        /// input list leaves every box empty but still runs the validation pass.
        /// </summary>
        public CyUdbDpInputDialog(CyUdbModel model, CyUdbDatapath dp)
        {
            // This must run first: it creates m_cmb0 to m_cmb5 and m_txt0 to m_txt5, and without
            // it the two lists built below would hold only nulls.
            InitializeComponent();
            AddHelp("GDE/UDB_Datapath.htm");
            // Set before SetInputItems because expression validation passes UdbModel, and FileName
            // and Project read through it.
            UdbModel = model;
            // Errors and warnings use separate providers so each shows with its own icon on the
            // same control.
            ErrorProvider = new ErrorProvider(this);
            WarningProvider = CyUdbVldDlg.CreateWarningProvider(this);

            // Position in this list is the row number, and it must match the editor at the same
            // position in m_txts.
            m_cmbs = new List<ComboBox>
            {
                m_cmb0,
                m_cmb1,
                m_cmb2,
                m_cmb3,
                m_cmb4,
                m_cmb5,
            };

            m_txts = new List<CyIntelliPromptEditor>
            {
                m_txt0, 
                m_txt1, 
                m_txt2,
                m_txt3,
                m_txt4,
                m_txt5
            };

            // Assigned before SetInputItems because its closing validation pass hands m_datapath
            // to ValidateDpInput; dp itself must be non-null, since its inputs are read on the
            // next line.
            m_datapath = dp;

            SetInputItems(dp.DpInputs);
            // Runs only after the rows are filled, selected and validated once.
            CyUdbVldDlg.SetupValidatingDialog(this);
        }

        /// <summary>
        /// Only the first editor gets the member list; the other five get no completion items from
        /// here.
        /// </summary>
        public void SetMemberListItems(ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem[] items)
        {
            // Clearing first makes a repeated call replace the list instead of adding to it.
            m_txt0.IntelliPrompt.MemberList.Clear();
            m_txt0.IntelliPrompt.MemberList.AddRange(items);
        }

        /// <summary>
        /// Holds the six boxes in row order; SelectedIndexChanged finds a row by a box's index
        /// here.
        /// </summary>
        private readonly List<ComboBox> m_cmbs;
        /// <summary>
        /// Holds the six editors in the same row order as m_cmbs, so index i names one row in both
        /// lists.
        /// </summary>
        private readonly List<CyIntelliPromptEditor> m_txts;
        /// <summary>
        /// The datapath passed to every input-selection check.
        /// </summary>
        private readonly CyUdbDatapath m_datapath;

        private ImageList m_imageList;

        /// <summary>
        /// The image list is kept and attached to the first editor's member list only.
        /// </summary>
        public void SetMemberListImages(ImageList imageList)
        {
            m_imageList = imageList;
            m_txt0.IntelliPrompt.MemberList.ImageList = m_imageList;
        }


        /// <summary>
        /// Shared with CyUdbVldDlg through the validating-dialog interface.
        /// </summary>
        public ErrorProvider ErrorProvider { get; private set; }
        public ErrorProvider WarningProvider { get; private set; }

        public CyOkButton OkButton { get { return m_btnOk; } }
        public CyUdbModel UdbModel { get; private set; }
        /// <summary>
        /// Explicit interface member, so only code holding the dialog as ICyUdbValidatingDialog can
        /// read or set it; nothing in this class touches it.
        /// </summary>
        int ICyUdbValidatingDialog.PushCompleteCount { get; set; }

        #region ICyHdlNameProvider

        /// <summary>
        /// No names are filtered, and both name-in-use checks below always report Ok, so no name
        /// the user types is rejected by this dialog for being taken.
        /// </summary>
        public bool IsNameFiltered(string canonicalName)
        {
            return false;
        }
        #endregion ICyHdlNameProvider

        #region ICyHdlNameUniqueProvider

        /// <summary>
        /// Read through UdbModel, so it works only after the constructor has set the model.
        /// </summary>
        public string FileName { get { return UdbModel.FileName; } }

        public CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName)
        {
            return CyErr.Ok;
        }

        public CyErr IsInUseHdlName(string canonicalBaseName)
        {
            return CyErr.Ok;
        }

        public NorleNo.Common.ProjMgmt.Model.ICyComponentManager Project
        {
            get { return UdbModel.Project; }
        }

        #endregion ICyHdlNameUniqueProvider


        /// <summary>
        /// Yields one source and expression pair per row, in row order 0 to 5. The sequence is
        /// lazy, so it reads the controls at the time it is enumerated.
        /// </summary>
        public IEnumerable<CyPair<CyUdbDpInputItem, string>> InputItems
        {

            get
            {
                // Always six passes, one per row, whatever the datapath held.
                for( int i = 0; i < m_cmbs.Count; i++ )
                {
                    // Assumes every combo has a selected item; a box left without a selection
                    // gives a null here and the cast item access throws.
                    CyUdbDpInputItem item = ( (CyComboItem<CyUdbDpInputItem>)m_cmbs[i].SelectedItem ).Item;
                    yield return new CyPair<CyUdbDpInputItem, string>( item, m_txts[i].Text );
                }
            }
        }

        private void SetInputItems(IEnumerable<CyUdbDpInput> newInputs)
        {
            // With null inputs no box gets items or handlers, but the completion mark and
            // validation below still run.
            if (newInputs != null)
            {
                // add items to ComboBox is specific order
                foreach (var item in CyBasic.GetEnumMembersInValueOrder<CyUdbDpInputItem>())
                {
                    // set expressions
                    int i = 0;
                    // Inner loop runs once per enum member, so each expression box is rewritten
                    // every pass; box i takes the i-th input, so more than six inputs would index
                    // past the six editors.
                    foreach (var newInput in newInputs)
                    {
                        // An input with no expression leaves its editor's current text as it is.
                        if (newInput.Expression != null)
                            m_txts[i].Text = newInput.Expression.Expression;
                        i++;
                    }

                    // add items
                    i = 0;
                    // Every combo gets every enum member, added in enum value order; the same
                    // outer loop step adds one item to each box, so all six lists end up
                    // identical.
                    foreach (var newInput in newInputs)
                    {
                        // Only boxes that have a matching input get items: with two inputs, boxes
                        // 0 and 1 get the full list and boxes 2 to 5 get none.
                        var comboItem = new CyComboItem<CyUdbDpInputItem>(item, CyBasic.GetEnumDisplayName(item));
                        m_cmbs[i].Items.Add(comboItem);

                        // set new input
                        if (item == newInput.DpInput)
                        {
                            m_cmbs[i].SelectedItem = comboItem;
                            // Subscribed after the selection is set, so the setup selection does
                            // not fire the handler and revalidate during construction.
                            m_cmbs[i].SelectedIndexChanged += SelectedIndexChanged;

                            // Ground takes no expression, so its editor and expression validator
                            // are switched off.
                            bool enable = newInput.DpInput != CyUdbDpInputItem.Ground;
                            CyUdbVldDlg.ToggleFieldAndValidator(enable, ValidateExpression, m_txts[i], ErrorProvider);
                            // Only a box whose input value matched an enum member gets this
                            // handler, and it gets it when that member comes up.
                            m_cmbs[i].Validating += ValidateComboBox;
                        }

                        i++;
                    }

                }
            }

            // Marks setup as complete only after all boxes are filled and selected; the validation
            // below runs with every selection already in place.
            CyUdbVldDlg.PushComplete(this);

            // validate all
            for (int i = 0; i < m_cmbs.Count; i++)
            {
                // Each box is checked with the full list, so results can depend on the other rows'
                // selections.
                CyUdbVldDlg.ValidateDpInput(this, m_cmbs[i], m_cmbs, m_datapath);
            }
        }

        private void ValidateComboBox(object sender, CancelEventArgs e)
        {
            // A sender that is not a ComboBox is ignored.
            var cmb = sender as ComboBox;
            if (cmb != null)
            {
                CyUdbVldDlg.ValidateDpInput(this, cmb, m_cmbs, m_datapath);
            }
        }

        private void ValidateExpression(object sender, CancelEventArgs e)
        {
            // A sender that is not an editor arrives here as null.
            ValidateTxtExpr(sender as CyIntelliPromptEditor);
        }

        private void ValidateTxtExpr(CyIntelliPromptEditor txt)
        {
            // Checks the editor's text as an expression against the model, marking any result on
            // the dialog's providers.
            CyUdbVldDlg.ValidateVlogExpr(this, txt, UdbModel);
        }

        private void SelectedIndexChanged(object sender, EventArgs e)
        {
            var cmb = sender as ComboBox;
            if (cmb != null)
            {
                // IndexOf gives -1 for a box not in m_cmbs, and that case does nothing.
                int i = m_cmbs.IndexOf(cmb);
                if (i >= 0)
                {
                    var txt = m_txts[i];
                    // Box i pairs with editor i; the two lists were built in the same order, which
                    // this index lookup depends on.
                    var item = ( (CyComboItem<CyUdbDpInputItem>)cmb.SelectedItem ).Item;

                    // Same rule as setup: only Ground disables the row's editor and its expression
                    // validator.
                    bool enable = item != CyUdbDpInputItem.Ground;
                    CyUdbVldDlg.ToggleFieldAndValidator(enable, ValidateExpression, txt, ErrorProvider);
                    // A newly enabled editor is checked at once, since its old text was not
                    // validated while the input was Ground.
                    if (enable)
                    {
                        ValidateTxtExpr(txt);
                    }

                    // A change in one box can alter the result for the others, so all six are
                    // checked again, not just the sender.
                    foreach (var box in m_cmbs)
                    {
                        // The handler is called directly with a fresh CancelEventArgs, and its
                        // Cancel flag is never read afterward.
                        ValidateComboBox(box, new CancelEventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// The base call disposes the child controls, including the six rows.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyOkButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_cmb0 = new System.Windows.Forms.ComboBox();
            this.m_lblInputSelect = new System.Windows.Forms.Label();
            this.m_lblInputExpr = new System.Windows.Forms.Label();
            this.m_txt0 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_lbl0 = new System.Windows.Forms.Label();
            this.m_lbl1 = new System.Windows.Forms.Label();
            this.m_txt1 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_cmb1 = new System.Windows.Forms.ComboBox();
            this.m_lbl2 = new System.Windows.Forms.Label();
            this.m_txt2 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_cmb2 = new System.Windows.Forms.ComboBox();
            this.m_lbl3 = new System.Windows.Forms.Label();
            this.m_txt3 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_cmb3 = new System.Windows.Forms.ComboBox();
            this.m_lbl4 = new System.Windows.Forms.Label();
            this.m_txt4 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_cmb4 = new System.Windows.Forms.ComboBox();
            this.m_lbl5 = new System.Windows.Forms.Label();
            this.m_txt5 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_cmb5 = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(425, 223);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(100, 28);
            this.m_btnCancel.TabIndex = 3;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnOk
            // 
            this.m_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOk.Location = new System.Drawing.Point(319, 223);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(100, 28);
            this.m_btnOk.TabIndex = 2;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(12, 215);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(513, 2);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // m_cmb0
            // 
            this.m_cmb0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb0.FormattingEnabled = true;
            this.m_cmb0.Location = new System.Drawing.Point(80, 20);
            this.m_cmb0.Name = "m_cmb0";
            this.m_cmb0.Size = new System.Drawing.Size(192, 24);
            this.m_cmb0.TabIndex = 3;
            // 
            // m_lblInputSelect
            // 
            this.m_lblInputSelect.AutoSize = true;
            this.m_lblInputSelect.Location = new System.Drawing.Point(77, 0);
            this.m_lblInputSelect.Name = "m_lblInputSelect";
            this.m_lblInputSelect.Size = new System.Drawing.Size(70, 17);
            this.m_lblInputSelect.TabIndex = 0;
            this.m_lblInputSelect.Text = "Selection:";
            // 
            // m_lblInputExpr
            // 
            this.m_lblInputExpr.AutoSize = true;
            this.m_lblInputExpr.Location = new System.Drawing.Point(301, 0);
            this.m_lblInputExpr.Name = "m_lblInputExpr";
            this.m_lblInputExpr.Size = new System.Drawing.Size(81, 17);
            this.m_lblInputExpr.TabIndex = 1;
            this.m_lblInputExpr.Text = "Expression:";
            // 
            // m_txt0
            // 
            this.m_txt0.AcceptsTab = false;
            this.m_txt0.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txt0.Document = new ActiproSoftware.SyntaxEditor.Document() {
                Multiline = false
            };
            this.m_txt0.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt0.HideSelection = true;
            this.m_txt0.IndicatorMarginVisible = false;
            this.m_txt0.Location = new System.Drawing.Point(304, 21);
            this.m_txt0.MinimumDisplayLineHeight = 0;
            this.m_txt0.Name = "m_txt0";
            this.m_txt0.SelectionMarginWidth = 6;
            this.m_txt0.Size = new System.Drawing.Size(209, 21);
            this.m_txt0.TabIndex = 4;
            // 
            // m_lbl0
            // 
            this.m_lbl0.AutoSize = true;
            this.m_lbl0.Location = new System.Drawing.Point(0, 23);
            this.m_lbl0.Name = "m_lbl0";
            this.m_lbl0.Size = new System.Drawing.Size(55, 17);
            this.m_lbl0.TabIndex = 2;
            this.m_lbl0.Text = "Input 0:";
            // 
            // m_lbl1
            // 
            this.m_lbl1.AutoSize = true;
            this.m_lbl1.Location = new System.Drawing.Point(0, 53);
            this.m_lbl1.Name = "m_lbl1";
            this.m_lbl1.Size = new System.Drawing.Size(55, 17);
            this.m_lbl1.TabIndex = 5;
            this.m_lbl1.Text = "Input 1:";
            // 
            // m_txt1
            // 
            this.m_txt1.AcceptsTab = false;
            this.m_txt1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txt1.Document = new ActiproSoftware.SyntaxEditor.Document() {
                Multiline = false
            };
            this.m_txt1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt1.HideSelection = true;
            this.m_txt1.IndicatorMarginVisible = false;
            this.m_txt1.Location = new System.Drawing.Point(304, 51);
            this.m_txt1.MinimumDisplayLineHeight = 0;
            this.m_txt1.Name = "m_txt1";
            this.m_txt1.SelectionMarginWidth = 6;
            this.m_txt1.Size = new System.Drawing.Size(209, 21);
            this.m_txt1.TabIndex = 7;
            // 
            // m_cmb1
            // 
            this.m_cmb1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb1.FormattingEnabled = true;
            this.m_cmb1.Location = new System.Drawing.Point(80, 50);
            this.m_cmb1.Name = "m_cmb1";
            this.m_cmb1.Size = new System.Drawing.Size(192, 24);
            this.m_cmb1.TabIndex = 6;
            // 
            // m_lbl2
            // 
            this.m_lbl2.AutoSize = true;
            this.m_lbl2.Location = new System.Drawing.Point(0, 83);
            this.m_lbl2.Name = "m_lbl2";
            this.m_lbl2.Size = new System.Drawing.Size(55, 17);
            this.m_lbl2.TabIndex = 8;
            this.m_lbl2.Text = "Input 2:";
            // 
            // m_txt2
            // 
            this.m_txt2.AcceptsTab = false;
            this.m_txt2.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txt2.Document = new ActiproSoftware.SyntaxEditor.Document() {
                Multiline = false
            };
            this.m_txt2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt2.HideSelection = true;
            this.m_txt2.IndicatorMarginVisible = false;
            this.m_txt2.Location = new System.Drawing.Point(304, 81);
            this.m_txt2.MinimumDisplayLineHeight = 0;
            this.m_txt2.Name = "m_txt2";
            this.m_txt2.SelectionMarginWidth = 6;
            this.m_txt2.Size = new System.Drawing.Size(209, 21);
            this.m_txt2.TabIndex = 10;
            // 
            // m_cmb2
            // 
            this.m_cmb2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb2.FormattingEnabled = true;
            this.m_cmb2.Location = new System.Drawing.Point(80, 80);
            this.m_cmb2.Name = "m_cmb2";
            this.m_cmb2.Size = new System.Drawing.Size(192, 24);
            this.m_cmb2.TabIndex = 9;
            // 
            // m_lbl3
            // 
            this.m_lbl3.AutoSize = true;
            this.m_lbl3.Location = new System.Drawing.Point(0, 113);
            this.m_lbl3.Name = "m_lbl3";
            this.m_lbl3.Size = new System.Drawing.Size(55, 17);
            this.m_lbl3.TabIndex = 11;
            this.m_lbl3.Text = "Input 3:";
            // 
            // m_txt3
            // 
            this.m_txt3.AcceptsTab = false;
            this.m_txt3.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txt3.Document = new ActiproSoftware.SyntaxEditor.Document() {
                Multiline = false
            };
            this.m_txt3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt3.HideSelection = true;
            this.m_txt3.IndicatorMarginVisible = false;
            this.m_txt3.Location = new System.Drawing.Point(304, 111);
            this.m_txt3.MinimumDisplayLineHeight = 0;
            this.m_txt3.Name = "m_txt3";
            this.m_txt3.SelectionMarginWidth = 6;
            this.m_txt3.Size = new System.Drawing.Size(209, 21);
            this.m_txt3.TabIndex = 13;
            // 
            // m_cmb3
            // 
            this.m_cmb3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb3.FormattingEnabled = true;
            this.m_cmb3.Location = new System.Drawing.Point(80, 110);
            this.m_cmb3.Name = "m_cmb3";
            this.m_cmb3.Size = new System.Drawing.Size(192, 24);
            this.m_cmb3.TabIndex = 12;
            // 
            // m_lbl4
            // 
            this.m_lbl4.AutoSize = true;
            this.m_lbl4.Location = new System.Drawing.Point(0, 143);
            this.m_lbl4.Name = "m_lbl4";
            this.m_lbl4.Size = new System.Drawing.Size(55, 17);
            this.m_lbl4.TabIndex = 14;
            this.m_lbl4.Text = "Input 4:";
            // 
            // m_txt4
            // 
            this.m_txt4.AcceptsTab = false;
            this.m_txt4.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txt4.Document = new ActiproSoftware.SyntaxEditor.Document() {
                Multiline = false
            };
            this.m_txt4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt4.HideSelection = true;
            this.m_txt4.IndicatorMarginVisible = false;
            this.m_txt4.Location = new System.Drawing.Point(304, 141);
            this.m_txt4.MinimumDisplayLineHeight = 0;
            this.m_txt4.Name = "m_txt4";
            this.m_txt4.SelectionMarginWidth = 6;
            this.m_txt4.Size = new System.Drawing.Size(209, 21);
            this.m_txt4.TabIndex = 16;
            // 
            // m_cmb4
            // 
            this.m_cmb4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb4.FormattingEnabled = true;
            this.m_cmb4.Location = new System.Drawing.Point(80, 140);
            this.m_cmb4.Name = "m_cmb4";
            this.m_cmb4.Size = new System.Drawing.Size(192, 24);
            this.m_cmb4.TabIndex = 15;
            // 
            // m_lbl5
            // 
            this.m_lbl5.AutoSize = true;
            this.m_lbl5.Location = new System.Drawing.Point(0, 173);
            this.m_lbl5.Name = "m_lbl5";
            this.m_lbl5.Size = new System.Drawing.Size(55, 17);
            this.m_lbl5.TabIndex = 17;
            this.m_lbl5.Text = "Input 5:";
            // 
            // m_txt5
            // 
            this.m_txt5.AcceptsTab = false;
            this.m_txt5.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txt5.Document = new ActiproSoftware.SyntaxEditor.Document() {
                Multiline = false
            };
            this.m_txt5.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt5.HideSelection = true;
            this.m_txt5.IndicatorMarginVisible = false;
            this.m_txt5.Location = new System.Drawing.Point(304, 171);
            this.m_txt5.MinimumDisplayLineHeight = 0;
            this.m_txt5.Name = "m_txt5";
            this.m_txt5.SelectionMarginWidth = 6;
            this.m_txt5.Size = new System.Drawing.Size(209, 21);
            this.m_txt5.TabIndex = 19;
            // 
            // m_cmb5
            // 
            this.m_cmb5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb5.FormattingEnabled = true;
            this.m_cmb5.Location = new System.Drawing.Point(80, 170);
            this.m_cmb5.Name = "m_cmb5";
            this.m_cmb5.Size = new System.Drawing.Size(192, 24);
            this.m_cmb5.TabIndex = 18;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.m_lbl5);
            this.panel1.Controls.Add(this.m_lblInputSelect);
            this.panel1.Controls.Add(this.m_txt5);
            this.panel1.Controls.Add(this.m_cmb0);
            this.panel1.Controls.Add(this.m_cmb5);
            this.panel1.Controls.Add(this.m_lblInputExpr);
            this.panel1.Controls.Add(this.m_lbl4);
            this.panel1.Controls.Add(this.m_txt0);
            this.panel1.Controls.Add(this.m_txt4);
            this.panel1.Controls.Add(this.m_lbl0);
            this.panel1.Controls.Add(this.m_cmb4);
            this.panel1.Controls.Add(this.m_cmb1);
            this.panel1.Controls.Add(this.m_lbl3);
            this.panel1.Controls.Add(this.m_txt1);
            this.panel1.Controls.Add(this.m_txt3);
            this.panel1.Controls.Add(this.m_lbl1);
            this.panel1.Controls.Add(this.m_cmb3);
            this.panel1.Controls.Add(this.m_cmb2);
            this.panel1.Controls.Add(this.m_lbl2);
            this.panel1.Controls.Add(this.m_txt2);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(513, 197);
            this.panel1.TabIndex = 0;
            // 
            // CyUdbDpInputDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(537, 270);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.panel1);
            this.MinimumSize = new System.Drawing.Size(248, 170);
            this.Name = "CyUdbDpInputDialog";
            this.Text = "Configure Datapath Inputs";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Stays null unless set elsewhere, in which case the dispose branch above is skipped.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private NorleNo.Common.Base.Controls.CyCancelButton m_btnCancel;
        private NorleNo.Common.Base.Controls.CyOkButton m_btnOk;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox m_cmb0;
        private System.Windows.Forms.Label m_lblInputSelect;
        private System.Windows.Forms.Label m_lblInputExpr;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt0;
        private System.Windows.Forms.Label m_lbl0;
        private System.Windows.Forms.Label m_lbl1;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt1;
        private System.Windows.Forms.ComboBox m_cmb1;
        private System.Windows.Forms.Label m_lbl2;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt2;
        private System.Windows.Forms.ComboBox m_cmb2;
        private System.Windows.Forms.Label m_lbl3;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt3;
        private System.Windows.Forms.ComboBox m_cmb3;
        private System.Windows.Forms.Label m_lbl4;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt4;
        private System.Windows.Forms.ComboBox m_cmb4;
        private System.Windows.Forms.Label m_lbl5;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt5;
        private System.Windows.Forms.ComboBox m_cmb5;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// The explicit interface members below hand the form's own members to code that sees the
        /// dialog only as ICyUdbValidatingDialog.
        /// </summary>
        System.Windows.Forms.Control.ControlCollection ICyUdbValidatingDialog.Controls { get { return Controls; } }
        DialogResult ICyUdbValidatingDialog.DialogResult
        {
            get { return DialogResult; }
        }
        /// <summary>
        /// Adding or removing a handler here adds it to or removes it from the form's real
        /// FormClosing event, so interface users get the same closing calls as the form.
        /// </summary>
        event FormClosingEventHandler ICyUdbValidatingDialog.FormClosing
        {
            add {FormClosing += value;}
            remove {FormClosing -= value;}
        }
    }
}
