/*
 * Builds a dialog that asks for a line number and exposes the choice through Result. The
 * constructor stacks a label, a range-limited number box and OK/Cancel buttons in a vertical flow
 * panel. The caller shows the dialog and reads Result after it closes.
 */
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Dialogs
{
    /// <summary>
    /// Asks for a line number between 1 and the number of lines, starting at the current line;
    /// Result is the line chosen.
    /// </summary>
    public class CyGoToBox : Form
    {
        private readonly NumericUpDown m_line;

        public CyGoToBox(int totalLines, int currentLine)
        {
            Text = "Go To Line";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // GrowAndShrink sizes the form to its panel, so no fixed size is needed.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(8);

            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.TopDown;
            panel.AutoSize = true;

            Label label = new Label();
            label.AutoSize = true;
            label.Text = string.Format("Line number (1 - {0}):", totalLines);

            m_line = new NumericUpDown();
            m_line.Minimum = 1;
            // Keeps Maximum at least 1, so a document with 0 lines still has a valid range.
            m_line.Maximum = System.Math.Max(1, totalLines);
            m_line.Value = System.Math.Min(m_line.Maximum, System.Math.Max(1, currentLine));
            m_line.Width = 220;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            Button ok = new CyOkButton();
            Button cancel = new CyCancelButton();
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            panel.Controls.Add(label);
            panel.Controls.Add(m_line);
            panel.Controls.Add(buttons);
            Controls.Add(panel);
            // Selects the whole number when shown, so typing replaces it.
            Shown += delegate { m_line.Select(0, m_line.Text.Length); m_line.Focus(); };
        }

        /// <summary>The line chosen, from 1.</summary>
        public int Result
        {
            // Value stays between Minimum and Maximum, so the cast gives 1 to max(1, totalLines).
            get { return (int)m_line.Value; }
        }
    }
}
