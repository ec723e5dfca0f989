/*
 * Shows a dialog with four single-line editors, prefilled from the datapath's A0, A1, D0 and D1
 * initial-value expressions. Each field's tooltip is computed once when the field is built and
 * again each time the field validates. To compute it, the text is interpolated against the
 * datapath's UDB model and parsed as a Verilog literal. The tooltip then shows the value in hex,
 * or the parse error. The dialog does not write the values back to the datapath: callers read the
 * edited text through the four InitVal properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// Edits the initial values of a datapath's A0, A1, D0 and D1 registers (Verilog literals,
    /// which may name the UDB's parameters). The tooltip of each field shows its value.
    /// </summary>
    public class CyUdbDpRegisterDialog : CyDialog
    {
        private readonly CyUdbDatapath m_datapath;
        private readonly CyIntelliPromptEditor m_txtA0;
        private readonly CyIntelliPromptEditor m_txtA1;
        private readonly CyIntelliPromptEditor m_txtD0;
        private readonly CyIntelliPromptEditor m_txtD1;
        private readonly ToolTip m_toolTip = new ToolTip();

        public CyUdbDpRegisterDialog(CyUdbDatapath datapath)
        {
            m_datapath = datapath;
            AddHelp("GDE/UDB_Datapath_Registers.htm");
            Text = "Datapath Registers";
            ClientSize = new Size(330, 190);

            var layout = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, Height = 140, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            m_txtA0 = AddField(layout, "A0 initial value:", datapath.A0InitValueExpr);
            m_txtA1 = AddField(layout, "A1 initial value:", datapath.A1InitValueExpr);
            m_txtD0 = AddField(layout, "D0 initial value:", datapath.D0InitValueExpr);
            m_txtD1 = AddField(layout, "D1 initial value:", datapath.D1InitValueExpr);

            var ok = new CyOkButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(112, 152), Size = new Size(100, 28) };
            // Cancel does not raise Validating on the focused field, so the dialog can be
            // dismissed while a field holds an unparsable value.
            var cancel = new CyCancelButton { Text = "Cancel", DialogResult = DialogResult.Cancel, CausesValidation = false, Location = new Point(218, 152), Size = new Size(100, 28) };
            Controls.Add(layout);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Builds a field, adds its label and editor as the next table row, and shows its starting
        /// value. A null expression starts the field empty.
        /// </summary>
        private CyIntelliPromptEditor AddField(TableLayoutPanel layout, string label, string value)
        {
            var editor = new CyIntelliPromptEditor { Document = new Document { Multiline = false }, Dock = DockStyle.Fill, IndicatorMarginVisible = false, AcceptsTab = false };
            editor.Text = value ?? string.Empty;
            // The handler only refreshes the tooltip and never sets e.Cancel, so an invalid
            // literal does not stop focus from leaving the field or stop OK from closing the
            // dialog.
            editor.Validating += (sender, e) => ShowValue(editor);
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(editor);
            // Called here so a loaded value already shows its tooltip before the user edits
            // anything.
            ShowValue(editor);
            return editor;
        }

        private void ShowValue(CyIntelliPromptEditor editor)
        {
            // Parameter names in the text are resolved against the datapath's UDB model before the
            // text is parsed as a literal.
            var value = CyVerilogInt.CreateFromVlogLiteral(CyUdbExpr.Interpolate(editor.Text, m_datapath.UdbModel));
            m_toolTip.SetToolTip(editor, value.IsNotOk ? value.Error.Message : value.Value.ToString(CyVerilogInt.CyFormat.Hex));
        }

        /// <summary>
        /// These return the raw text as typed, not the parsed value shown in the tooltip.
        /// </summary>
        public string A0InitVal { get { return m_txtA0.Text; } }
        public string A1InitVal { get { return m_txtA1.Text; } }
        public string D0InitVal { get { return m_txtD0.Text; } }
        public string D1InitVal { get { return m_txtD1.Text; } }
    }
}
