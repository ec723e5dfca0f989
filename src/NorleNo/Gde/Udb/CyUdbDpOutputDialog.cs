/*
 * Edits the outputs of a UDB datapath in a dialog of six rows, each pairing a drop-down of
 * CyUdbDpOutputItem values with a name editor. The constructor fills the rows from dp.DpOutputs,
 * records the names the datapath already had, and then hands the dialog to CyUdbVldDlg for
 * validation setup. Changing a drop-down turns its name editor and validator on or off, and a Nil
 * row is switched off. Names are checked by CyUdbVldDlg.ValidateName, which receives this dialog;
 * the dialog implements the name-provider interfaces through IsNameFiltered and IsInUseHdlName.
 * The chosen values and names are read back through OutputItems.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.ProjMgmt.Model;
#endregion

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// Serves CyUdbVldDlg in two roles: as the ICyUdbValidatingDialog it sets up, and as the HDL
    /// name provider that it receives during name checks.
    /// </summary>
    public class CyUdbDpOutputDialog : CyDialog, ICyUdbValidatingDialog, ICyHdlNameExtraProvider, ICyHdlNameProvider
    {
        #region Fields
        /// <summary>
        /// Filled only in SetOutputItems and not changed afterwards; IsNameFiltered is its only
        /// reader.
        /// </summary>
        private readonly ISet<string> m_originalNames;
        /// <summary>
        /// m_cmbs and m_txts are parallel lists, so index i of one belongs with index i of the
        /// other; every loop indexes both with the same i and relies on both holding six entries.
        /// </summary>
        private readonly List<ComboBox> m_cmbs;
        private readonly List<CyIntelliPromptEditor> m_txts;
        #endregion

        #region Construction
        public CyUdbDpOutputDialog(CyUdbModel model, CyUdbDatapath dp)
        {
            InitializeComponent();

            AddHelp("GDE/UDB_Datapath.htm");

            // Both providers must exist before SetOutputItems, which hands ErrorProvider to each
            // enabled field.
            ErrorProvider = new ErrorProvider(this);
            WarningProvider = CyUdbVldDlg.CreateWarningProvider(this);

            UdbModel = model;
            // Case-insensitive, so a name differing from an original only in letter case is still
            // filtered.
            m_originalNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // The list order matches the designer labels "Output 0" to "Output 5".
            m_cmbs = new List<ComboBox> { m_cmb0, m_cmb1, m_cmb2, m_cmb3, m_cmb4, m_cmb5 };
            m_txts = new List<CyIntelliPromptEditor>
                { m_txt0, m_txt1, m_txt2, m_txt3, m_txt4, m_txt5 };

            SetOutputItems(dp);

            // Runs after the combos are filled, so validation setup sees the final selections.
            CyUdbVldDlg.SetupValidatingDialog(this);
        }

        private void SetOutputItems(CyUdbDatapath dp)
        {
            // A null DpOutputs skips all population.
            var dpOutputs = dp.DpOutputs;

            if (dpOutputs != null)
            {
                // Populate names
                foreach (var item in CyBasic.GetEnumMembersInValueOrder<CyUdbDpOutputItem>())
                {
                    // sel restarts at 0 for each enum member, so every pass walks the slots from
                    // slot 0 again.
                    int sel = 0;
                    foreach (var o in dpOutputs)
                    {
                        // Slot order follows the order of dp.DpOutputs; the first six outputs map
                        // to combo and editor 0 to 5, and a seventh would overrun the six-entry
                        // lists.
                        m_txts[sel].Text = o.OutputName != null ? o.OutputName.CanonicalName : string.Empty;

                        if (o.OutputName != null && !string.IsNullOrEmpty(o.OutputName.CanonicalName))
                        {
                            // Names the datapath already holds are remembered so IsNameFiltered
                            // can exclude them, and an unchanged name is not flagged as clashing
                            // with itself.
                            m_originalNames.Add(o.OutputName.CanonicalName);
                        }

                        sel++;
                    }

                    // Populate combo items
                    sel = 0;
                    foreach (var o in dpOutputs)
                    {
                        // Each combo gets its own CyComboItem, so no two combos share an item
                        // object. With enum members A, B and C and two outputs, both combos end up
                        // listing A, B, C in value order, each with the text from
                        // dp.GetDisplayString.
                        var ci = new CyComboItem<CyUdbDpOutputItem>(item, dp.GetDisplayString(item));
                        m_cmbs[sel].Items.Add(ci);

                        // Each combo gets its change handler and validator state only once, when
                        // the enum member matching that output's current selection is added, so
                        // that selection is in place before any event can fire.
                        if (item == o.DpOutput)
                        {
                            m_cmbs[sel].SelectedItem = ci;

                            m_cmbs[sel].SelectedIndexChanged += SelectedIndexChanged;

                            // A Nil output is unused; its name field and validator are switched
                            // off so an empty or duplicate name there raises no error.
                            bool enable = o.DpOutput != CyUdbDpOutputItem.Nil;
                            CyUdbVldDlg.ToggleFieldAndValidator(enable, ValidateNames, m_txts[sel], ErrorProvider);
                        }
                        sel++;
                    }
                }
            }

            // Runs even when dp.DpOutputs is null, leaving every combo empty.
            CyUdbVldDlg.PushComplete(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// One pair per slot, in slot order 0 to 5. Each combo must have a selected CyComboItem, or
        /// reading Item fails.
        /// </summary>
        public IEnumerable<CyPair<CyUdbDpOutputItem, string>> OutputItems
        {
            get
            {
                // Because this is an iterator, the combos and editors are read when the sequence
                // is enumerated, not when the property is fetched.
                for (int i = 0; i < m_cmbs.Count; i++)
                {
                    var item = m_cmbs[i].SelectedItem as CyComboItem<CyUdbDpOutputItem>;
                    var output = item.Item;
                    yield return new CyPair<CyUdbDpOutputItem, string>(output, m_txts[i].Text);
                }
            }
        }

        /// <summary>
        /// Includes the text of disabled Nil slots, so those names still take part in the in-use
        /// check.
        /// </summary>
        private IEnumerable<string> CurrentNames
        {
            // Select is lazy, so the editor texts are read again on every enumeration and always
            // reflect the latest edits.
            get { return m_txts.Select(txt => txt.Text); }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Adapts the parameterless check to the CancelEventHandler signature that
        /// ToggleFieldAndValidator takes; it never sets e.Cancel.
        /// </summary>
        private void ValidateNames(object sender, CancelEventArgs e)
        {
            ValidateNames();
        }

        /// <summary>
        /// Every enabled slot is revalidated together, because changing one name can create or
        /// clear a clash in another.
        /// </summary>
        private void ValidateNames()
        {
            // Only need to validate if on - off has no meaning
            for (int i = 0; i < m_cmbs.Count; i++)
            {
                // The combo count drives the loop and the same index picks the editor, so both
                // lists must stay the same length.
                var item = m_cmbs[i].SelectedItem as CyComboItem<CyUdbDpOutputItem>;
                var output = item.Item;

                // Nil has no meaning as an output, so its name is not checked.
                if (output != CyUdbDpOutputItem.Nil)
                {
                    CyUdbVldDlg.ValidateName(this, m_txts[i]);
                }
            }
        }

        private void SelectedIndexChanged(object sender, EventArgs e)
        {
            var cmb = sender as ComboBox;
            if (cmb != null)
            {
                // IndexOf compares by reference and maps the sender back to its slot; a combo
                // outside m_cmbs gives -1 and is ignored.
                int i = m_cmbs.IndexOf(cmb);
                if (i >= 0)
                {
                    var txt = m_txts[i];

                    var item = cmb.SelectedItem as CyComboItem<CyUdbDpOutputItem>;
                    var output = item.Item;

                    // Turning an output on or off changes which names count, so the enabled set is
                    // rechecked at once.
                    bool enable = output != CyUdbDpOutputItem.Nil;
                    CyUdbVldDlg.ToggleFieldAndValidator(enable, ValidateNames, txt, ErrorProvider);

                    // Switching a row to Nil only disables its field here; no revalidation runs on
                    // that path.
                    if (enable)
                    {
                        ValidateNames();
                    }
                }
            }
        }

        /// <summary>
        /// Has no body; Dispose calls it only when disposing is true.
        /// </summary>
        private void PerformDispose()
        {
        }
        #endregion

        #region ICyUdbValidatingDialog Members

        public ErrorProvider ErrorProvider { get; set; }

        public ErrorProvider WarningProvider { get; set; }

        /// <summary>
        /// Exposes the designer's OK button to the validating-dialog helpers.
        /// </summary>
        public CyOkButton OkButton
        {
            get { return m_btnOk; }
        }

        public CyUdbModel UdbModel { get; set; }

        /// <summary>
        /// Implemented explicitly, so it can be reached only through an ICyUdbValidatingDialog
        /// reference, not through the dialog's own type.
        /// </summary>
        int ICyUdbValidatingDialog.PushCompleteCount { get; set; }

        #endregion

        #region ICyHdlNameExtraProvider Members

        /// <summary>
        /// True for any name the datapath had when the dialog opened, compared case-insensitively.
        /// </summary>
        public bool IsNameFiltered(string canonicalName)
        {
            return m_originalNames.Contains(canonicalName);
        }

        /// <summary>
        /// Checks against the six editor texts as they stand now, not the saved names.
        /// </summary>
        public CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName)
        {
            return CyUdbVldDlg.IsInUseHdlName(canonicalBaseName, CurrentNames, lookingForNewName);
        }

        #endregion

        #region ICyHdlNameProvider Members

        /// <summary>
        /// Like Project below, this reads through UdbModel, so UdbModel must be non-null when it is
        /// accessed.
        /// </summary>
        public string FileName
        {
            get { return UdbModel.FileName; }
        }

        /// <summary>
        /// Same as the two-argument form with lookingForNewName false.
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

        #region Components
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// PerformDispose runs first, then the designer container, then the base form.
        /// </summary>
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ActiproSoftware.SyntaxEditor.Document document1 = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document2 = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document3 = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document4 = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document5 = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document6 = new ActiproSoftware.SyntaxEditor.Document();
            this.m_lblName = new System.Windows.Forms.Label();
            this.m_lblSelection = new System.Windows.Forms.Label();
            this.m_txt0 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_cmb0 = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_lbl0 = new System.Windows.Forms.Label();
            this.m_lbl1 = new System.Windows.Forms.Label();
            this.m_cmb1 = new System.Windows.Forms.ComboBox();
            this.m_txt1 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_lbl2 = new System.Windows.Forms.Label();
            this.m_cmb2 = new System.Windows.Forms.ComboBox();
            this.m_txt2 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_lbl3 = new System.Windows.Forms.Label();
            this.m_cmb3 = new System.Windows.Forms.ComboBox();
            this.m_txt3 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_lbl4 = new System.Windows.Forms.Label();
            this.m_cmb4 = new System.Windows.Forms.ComboBox();
            this.m_txt4 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_lbl5 = new System.Windows.Forms.Label();
            this.m_cmb5 = new System.Windows.Forms.ComboBox();
            this.m_txt5 = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lblName
            // 
            this.m_lblName.AutoSize = true;
            this.m_lblName.Location = new System.Drawing.Point(361, 0);
            this.m_lblName.Name = "m_lblName";
            this.m_lblName.Size = new System.Drawing.Size(49, 17);
            this.m_lblName.TabIndex = 1;
            this.m_lblName.Text = "Name:";
            // 
            // m_lblSelection
            // 
            this.m_lblSelection.AutoSize = true;
            this.m_lblSelection.Location = new System.Drawing.Point(82, 0);
            this.m_lblSelection.Name = "m_lblSelection";
            this.m_lblSelection.Size = new System.Drawing.Size(70, 17);
            this.m_lblSelection.TabIndex = 0;
            this.m_lblSelection.Text = "Selection:";
            // 
            // m_txt0
            // 
            this.m_txt0.AcceptsTab = false;
            this.m_txt0.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            document1.Multiline = false;
            this.m_txt0.Document = document1;
            this.m_txt0.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt0.HideSelection = true;
            this.m_txt0.IndicatorMarginVisible = false;
            this.m_txt0.Location = new System.Drawing.Point(364, 21);
            this.m_txt0.MinimumDisplayLineHeight = 0;
            this.m_txt0.Name = "m_txt0";
            this.m_txt0.SelectionMarginWidth = 6;
            this.m_txt0.Size = new System.Drawing.Size(166, 21);
            this.m_txt0.TabIndex = 4;
            // 
            // m_cmb0
            // 
            this.m_cmb0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb0.FormattingEnabled = true;
            this.m_cmb0.Location = new System.Drawing.Point(85, 21);
            this.m_cmb0.Name = "m_cmb0";
            this.m_cmb0.Size = new System.Drawing.Size(248, 24);
            this.m_cmb0.TabIndex = 3;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(12, 216);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(530, 2);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(442, 224);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(100, 28);
            this.m_btnCancel.TabIndex = 3;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnOk
            // 
            this.m_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOk.Location = new System.Drawing.Point(336, 224);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(100, 28);
            this.m_btnOk.TabIndex = 2;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.UseVisualStyleBackColor = true;
            // 
            // m_lbl0
            // 
            this.m_lbl0.AutoSize = true;
            this.m_lbl0.Location = new System.Drawing.Point(0, 24);
            this.m_lbl0.Name = "m_lbl0";
            this.m_lbl0.Size = new System.Drawing.Size(67, 17);
            this.m_lbl0.TabIndex = 2;
            this.m_lbl0.Text = "Output 0:";
            // 
            // m_lbl1
            // 
            this.m_lbl1.AutoSize = true;
            this.m_lbl1.Location = new System.Drawing.Point(0, 54);
            this.m_lbl1.Name = "m_lbl1";
            this.m_lbl1.Size = new System.Drawing.Size(67, 17);
            this.m_lbl1.TabIndex = 5;
            this.m_lbl1.Text = "Output 1:";
            // 
            // m_cmb1
            // 
            this.m_cmb1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb1.FormattingEnabled = true;
            this.m_cmb1.Location = new System.Drawing.Point(85, 51);
            this.m_cmb1.Name = "m_cmb1";
            this.m_cmb1.Size = new System.Drawing.Size(248, 24);
            this.m_cmb1.TabIndex = 6;
            // 
            // m_txt1
            // 
            this.m_txt1.AcceptsTab = false;
            this.m_txt1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            document2.Multiline = false;
            this.m_txt1.Document = document2;
            this.m_txt1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt1.HideSelection = true;
            this.m_txt1.IndicatorMarginVisible = false;
            this.m_txt1.Location = new System.Drawing.Point(364, 51);
            this.m_txt1.MinimumDisplayLineHeight = 0;
            this.m_txt1.Name = "m_txt1";
            this.m_txt1.SelectionMarginWidth = 6;
            this.m_txt1.Size = new System.Drawing.Size(166, 21);
            this.m_txt1.TabIndex = 7;
            // 
            // m_lbl2
            // 
            this.m_lbl2.AutoSize = true;
            this.m_lbl2.Location = new System.Drawing.Point(0, 84);
            this.m_lbl2.Name = "m_lbl2";
            this.m_lbl2.Size = new System.Drawing.Size(67, 17);
            this.m_lbl2.TabIndex = 8;
            this.m_lbl2.Text = "Output 2:";
            // 
            // m_cmb2
            // 
            this.m_cmb2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb2.FormattingEnabled = true;
            this.m_cmb2.Location = new System.Drawing.Point(85, 81);
            this.m_cmb2.Name = "m_cmb2";
            this.m_cmb2.Size = new System.Drawing.Size(248, 24);
            this.m_cmb2.TabIndex = 9;
            // 
            // m_txt2
            // 
            this.m_txt2.AcceptsTab = false;
            this.m_txt2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            document3.Multiline = false;
            this.m_txt2.Document = document3;
            this.m_txt2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt2.HideSelection = true;
            this.m_txt2.IndicatorMarginVisible = false;
            this.m_txt2.Location = new System.Drawing.Point(364, 81);
            this.m_txt2.MinimumDisplayLineHeight = 0;
            this.m_txt2.Name = "m_txt2";
            this.m_txt2.SelectionMarginWidth = 6;
            this.m_txt2.Size = new System.Drawing.Size(166, 21);
            this.m_txt2.TabIndex = 10;
            // 
            // m_lbl3
            // 
            this.m_lbl3.AutoSize = true;
            this.m_lbl3.Location = new System.Drawing.Point(0, 114);
            this.m_lbl3.Name = "m_lbl3";
            this.m_lbl3.Size = new System.Drawing.Size(67, 17);
            this.m_lbl3.TabIndex = 11;
            this.m_lbl3.Text = "Output 3:";
            // 
            // m_cmb3
            // 
            this.m_cmb3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb3.FormattingEnabled = true;
            this.m_cmb3.Location = new System.Drawing.Point(85, 111);
            this.m_cmb3.Name = "m_cmb3";
            this.m_cmb3.Size = new System.Drawing.Size(248, 24);
            this.m_cmb3.TabIndex = 12;
            // 
            // m_txt3
            // 
            this.m_txt3.AcceptsTab = false;
            this.m_txt3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            document4.Multiline = false;
            this.m_txt3.Document = document4;
            this.m_txt3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt3.HideSelection = true;
            this.m_txt3.IndicatorMarginVisible = false;
            this.m_txt3.Location = new System.Drawing.Point(364, 111);
            this.m_txt3.MinimumDisplayLineHeight = 0;
            this.m_txt3.Name = "m_txt3";
            this.m_txt3.SelectionMarginWidth = 6;
            this.m_txt3.Size = new System.Drawing.Size(166, 21);
            this.m_txt3.TabIndex = 13;
            // 
            // m_lbl4
            // 
            this.m_lbl4.AutoSize = true;
            this.m_lbl4.Location = new System.Drawing.Point(0, 144);
            this.m_lbl4.Name = "m_lbl4";
            this.m_lbl4.Size = new System.Drawing.Size(67, 17);
            this.m_lbl4.TabIndex = 14;
            this.m_lbl4.Text = "Output 4:";
            // 
            // m_cmb4
            // 
            this.m_cmb4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb4.FormattingEnabled = true;
            this.m_cmb4.Location = new System.Drawing.Point(85, 141);
            this.m_cmb4.Name = "m_cmb4";
            this.m_cmb4.Size = new System.Drawing.Size(248, 24);
            this.m_cmb4.TabIndex = 15;
            // 
            // m_txt4
            // 
            this.m_txt4.AcceptsTab = false;
            this.m_txt4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            document5.Multiline = false;
            this.m_txt4.Document = document5;
            this.m_txt4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt4.HideSelection = true;
            this.m_txt4.IndicatorMarginVisible = false;
            this.m_txt4.Location = new System.Drawing.Point(364, 141);
            this.m_txt4.MinimumDisplayLineHeight = 0;
            this.m_txt4.Name = "m_txt4";
            this.m_txt4.SelectionMarginWidth = 6;
            this.m_txt4.Size = new System.Drawing.Size(166, 21);
            this.m_txt4.TabIndex = 16;
            // 
            // m_lbl5
            // 
            this.m_lbl5.AutoSize = true;
            this.m_lbl5.Location = new System.Drawing.Point(0, 174);
            this.m_lbl5.Name = "m_lbl5";
            this.m_lbl5.Size = new System.Drawing.Size(67, 17);
            this.m_lbl5.TabIndex = 17;
            this.m_lbl5.Text = "Output 5:";
            // 
            // m_cmb5
            // 
            this.m_cmb5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmb5.FormattingEnabled = true;
            this.m_cmb5.Location = new System.Drawing.Point(85, 171);
            this.m_cmb5.Name = "m_cmb5";
            this.m_cmb5.Size = new System.Drawing.Size(248, 24);
            this.m_cmb5.TabIndex = 18;
            // 
            // m_txt5
            // 
            this.m_txt5.AcceptsTab = false;
            this.m_txt5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            document6.Multiline = false;
            this.m_txt5.Document = document6;
            this.m_txt5.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txt5.HideSelection = true;
            this.m_txt5.IndicatorMarginVisible = false;
            this.m_txt5.Location = new System.Drawing.Point(364, 171);
            this.m_txt5.MinimumDisplayLineHeight = 0;
            this.m_txt5.Name = "m_txt5";
            this.m_txt5.SelectionMarginWidth = 6;
            this.m_txt5.Size = new System.Drawing.Size(166, 21);
            this.m_txt5.TabIndex = 19;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.m_lbl5);
            this.panel1.Controls.Add(this.m_lblSelection);
            this.panel1.Controls.Add(this.m_cmb5);
            this.panel1.Controls.Add(this.m_lblName);
            this.panel1.Controls.Add(this.m_txt5);
            this.panel1.Controls.Add(this.m_txt0);
            this.panel1.Controls.Add(this.m_lbl4);
            this.panel1.Controls.Add(this.m_cmb0);
            this.panel1.Controls.Add(this.m_cmb4);
            this.panel1.Controls.Add(this.m_lbl0);
            this.panel1.Controls.Add(this.m_txt4);
            this.panel1.Controls.Add(this.m_txt1);
            this.panel1.Controls.Add(this.m_lbl3);
            this.panel1.Controls.Add(this.m_cmb1);
            this.panel1.Controls.Add(this.m_cmb3);
            this.panel1.Controls.Add(this.m_lbl1);
            this.panel1.Controls.Add(this.m_txt3);
            this.panel1.Controls.Add(this.m_txt2);
            this.panel1.Controls.Add(this.m_lbl2);
            this.panel1.Controls.Add(this.m_cmb2);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(530, 198);
            this.panel1.TabIndex = 0;
            // 
            // CyUdbDpOutputDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(554, 271);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.MinimumSize = new System.Drawing.Size(252, 190);
            this.Name = "CyUdbDpOutputDialog";
            this.Text = "Configure Datapath Outputs";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// These designer controls are created in InitializeComponent; the constructor gathers the
        /// six combos and six editors into m_cmbs and m_txts right after that call.
        /// </summary>
        private System.Windows.Forms.Label m_lblName;
        private System.Windows.Forms.Label m_lblSelection;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt0;
        private System.Windows.Forms.ComboBox m_cmb0;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// The Cancel button has CausesValidation set to false, so clicking it does not raise the
        /// Validating events of the name editors.
        /// </summary>
        private NorleNo.Common.Base.Controls.CyCancelButton m_btnCancel;
        private NorleNo.Common.Base.Controls.CyOkButton m_btnOk;
        private System.Windows.Forms.Label m_lbl0;
        private System.Windows.Forms.Label m_lbl1;
        private System.Windows.Forms.ComboBox m_cmb1;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt1;
        private System.Windows.Forms.Label m_lbl2;
        private System.Windows.Forms.ComboBox m_cmb2;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt2;
        private System.Windows.Forms.Label m_lbl3;
        private System.Windows.Forms.ComboBox m_cmb3;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt3;
        private System.Windows.Forms.Label m_lbl4;
        private System.Windows.Forms.ComboBox m_cmb4;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt4;
        private System.Windows.Forms.Label m_lbl5;
        private System.Windows.Forms.ComboBox m_cmb5;
        private NorleNo.Common.Base.Controls.CyIntelliPromptEditor m_txt5;
        private System.Windows.Forms.Panel panel1;
        #endregion

        #region Events Members

        /// <summary>
        /// These explicit members forward the interface's FormClosing, Controls and DialogResult to
        /// the form's own members, so the helpers can reach them through ICyUdbValidatingDialog.
        /// </summary>
        event FormClosingEventHandler ICyUdbValidatingDialog.FormClosing
        {
            add { FormClosing += value; }
            remove { FormClosing -= value; }
        }

        System.Windows.Forms.Control.ControlCollection ICyUdbValidatingDialog.Controls
        {
            get { return Controls; }
        }

        System.Windows.Forms.DialogResult ICyUdbValidatingDialog.DialogResult
        {
            get { return DialogResult; }
        }
        #endregion
    }
}
