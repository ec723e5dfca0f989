/*
 * Shows a dialog for configuring a counter, with six single-line IntelliPrompt editors laid out in
 * a two-column table: the counter name, the terminal count name, three Verilog expressions and a
 * period. The caller fills the fields through the ICyUdbCount7 setters and then calls
 * PushComplete. PushComplete records the loaded names and only then attaches the Validating
 * handlers, so checking starts with the user's own edits. The checks are done by CyUdbVldDlg,
 * which works through this dialog as an ICyUdbValidatingDialog to reach its providers, model,
 * controls, closing event and name lookups. Member-list completion is set up only on the reset,
 * enable and load editors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// Configures a 7-bit counter: its name, the name of its terminal count output, its reset,
    /// enable and load expressions and its period. Names and expressions are checked as they are
    /// edited, like the other UDB dialogs.
    /// </summary>
    public class CyUdbCount7Dialog : CyDialog, ICyUdbCount7, ICyUdbValidatingDialog
    {
        private readonly CyIntelliPromptEditor m_txtName;
        private readonly CyIntelliPromptEditor m_txtTcAlias;
        private readonly CyIntelliPromptEditor m_txtReset;
        private readonly CyIntelliPromptEditor m_txtEnable;
        private readonly CyIntelliPromptEditor m_txtLoad;
        private readonly CyIntelliPromptEditor m_txtPeriod;
        /// <summary>
        /// Names that were in the two name fields when PushComplete ran. The set ignores case, so
        /// "Cnt" and "CNT" count as the same entry, and IsNameFiltered reads it.
        /// </summary>
        private readonly ISet<string> m_originalNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Handed to the period's integer validation in PushComplete. No other field uses it.
        /// </summary>
        private readonly ToolTip m_toolTip = new ToolTip();

        public CyUdbCount7Dialog(CyUdbModel model)
        {
            AddHelp("GDE/UDB_Count7.htm");
            UdbModel = model;
            Text = "Configure Count7";
            ClientSize = new Size(397, 250);
            MinimumSize = new Size(325, 280);

            // The table is 190 px tall and docked to the top, which leaves room below it for the
            // buttons placed at y = 212.
            var layout = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, Height = 190, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            m_txtName = AddField(layout, "Counter name:");
            m_txtTcAlias = AddField(layout, "Terminal count name:");
            m_txtReset = AddField(layout, "Reset:");
            m_txtEnable = AddField(layout, "Enable:");
            m_txtLoad = AddField(layout, "Load:");
            m_txtPeriod = AddField(layout, "Period:");

            // The bottom and right anchors keep both buttons in the lower-right corner when the
            // dialog is resized above its minimum size.
            var ok = new CyOkButton { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(179, 212), Size = new Size(100, 28) };
            // With CausesValidation off, clicking Cancel does not raise Validating on the focused
            // field, so the dialog can be left while a field holds invalid text.
            var cancel = new CyCancelButton { Text = "Cancel", DialogResult = DialogResult.Cancel, CausesValidation = false, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(285, 212), Size = new Size(100, 28) };
            Controls.Add(layout);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            // Both providers are assigned before SetupValidatingDialog receives the dialog, so its
            // ErrorProvider and WarningProvider properties are already set when it runs.
            ErrorProvider = new ErrorProvider(this);
            WarningProvider = CyUdbVldDlg.CreateWarningProvider(this);
            CyUdbVldDlg.SetupValidatingDialog(this);
        }

        /// <summary>
        /// Each call appends a label and then an editor. In a two-column table these two fill the
        /// next row, so the order of the calls in the constructor sets the order of the rows.
        /// Single-line documents and AcceptsTab = false let Tab move focus to the next field
        /// instead of inserting text.
        /// </summary>
        private static CyIntelliPromptEditor AddField(TableLayoutPanel layout, string label)
        {
            var document = new Document { Multiline = false };
            var editor = new CyIntelliPromptEditor { Document = document, Dock = DockStyle.Fill, IndicatorMarginVisible = false, AcceptsTab = false };
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(editor);
            return editor;
        }

        /// <summary>
        /// A new array is built on every read. The name, terminal count and period editors are left
        /// out, so they get no member list and no member-list images.
        /// </summary>
        private IEnumerable<CyIntelliPromptEditor> ExpressionEditors
        {
            get { return new[] { m_txtReset, m_txtEnable, m_txtLoad }; }
        }

        /// <summary>
        /// The list is cleared before AddRange, so a repeated call replaces the completions instead
        /// of appending to them. All three editors receive the same item instances.
        /// </summary>
        public void SetMemberListItems(IntelliPromptMemberListItem[] items)
        {
            foreach (CyIntelliPromptEditor editor in ExpressionEditors)
            {
                editor.IntelliPrompt.MemberList.Clear();
                editor.IntelliPrompt.MemberList.AddRange(items);
            }
        }

        public void SetMemberListImages(ImageList imageList)
        {
            foreach (CyIntelliPromptEditor editor in ExpressionEditors)
            {
                editor.IntelliPrompt.MemberList.ImageList = imageList;
            }
        }

        #region ICyUdbCount7
        /// <summary>
        /// Each read wraps the current editor text in a new GarreTecName, so the value always
        /// reflects what is in the field now.
        /// </summary>
        public GarreTecName InstName { get { return new GarreTecName(m_txtName.Text); } }
        public void SetInstName(string name) { m_txtName.Text = name; }
        public string ResetExpression { get { return m_txtReset.Text; } set { m_txtReset.Text = value; } }
        public string EnableExpression { get { return m_txtEnable.Text; } set { m_txtEnable.Text = value; } }
        public string LoadExpression { get { return m_txtLoad.Text; } set { m_txtLoad.Text = value; } }
        public string PeriodValueExpr { get { return m_txtPeriod.Text; } set { m_txtPeriod.Text = value; } }
        public GarreTecName TcAlias { get { return new GarreTecName(m_txtTcAlias.Text); } }
        public void SetTcAlias(string tcAlias) { m_txtTcAlias.Text = tcAlias; }

        /// <summary>
        /// The names loaded are remembered (so they do not count as in use), and only then are the
        /// fields checked as they change, so the values loaded are not.
        /// </summary>
        public void PushComplete()
        {
            CyUdbVldDlg.PushComplete(this);
            m_originalNames.Clear();
            // Both the counter name and the terminal count name are recorded. An empty field adds
            // an empty string to the set.
            m_originalNames.Add(m_txtName.Text);
            m_originalNames.Add(m_txtTcAlias.Text);
            m_txtName.Validating += (sender, e) => CyUdbVldDlg.ValidateName(this, m_txtName);
            m_txtTcAlias.Validating += (sender, e) => CyUdbVldDlg.ValidateName(this, m_txtTcAlias);
            foreach (CyIntelliPromptEditor editor in ExpressionEditors)
            {
                // Copying to a local gives each lambda its own editor, whatever the language
                // version's scoping of the foreach variable.
                CyIntelliPromptEditor field = editor;
                field.Validating += (sender, e) => CyUdbVldDlg.ValidateVlogExpr(this, field, UdbModel);
            }
            // The period is checked as a Verilog integer, not as an expression, and is given the
            // dialog's tooltip.
            m_txtPeriod.Validating += (sender, e) => CyUdbVldDlg.ValidateVlogInt(this, m_txtPeriod, m_toolTip, UdbModel);
        }
        #endregion

        #region ICyUdbValidatingDialog
        public ErrorProvider ErrorProvider { get; private set; }
        public ErrorProvider WarningProvider { get; private set; }
        public CyUdbModel UdbModel { get; private set; }
        /// <summary>
        /// Implemented explicitly, so the counter is reachable only through the interface and is
        /// not part of the dialog's public members.
        /// </summary>
        int ICyUdbValidatingDialog.PushCompleteCount { get; set; }

        /// <summary>
        /// This and the next two explicit members expose the form's own Controls, DialogResult and
        /// FormClosing to the interface without adding public members.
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

        public bool IsNameFiltered(string canonicalName)
        {
            // Returns true only for a name that was loaded into one of the two name fields. The
            // comparison ignores case.
            return m_originalNames.Contains(canonicalName);
        }

        public CyErr IsInUseHdlName(string canonicalBaseName)
        {
            return IsInUseHdlName(canonicalBaseName, false);
        }

        public CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName)
        {
            // Both of the dialog's current name texts are passed as its own names, alongside the
            // name being looked up.
            return CyUdbVldDlg.IsInUseHdlName(canonicalBaseName, new[] { m_txtName.Text, m_txtTcAlias.Text }, lookingForNewName);
        }
        #endregion
    }
}
