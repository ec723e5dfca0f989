using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Asks for the name of a wire (its label): the name with an optional bit or range, checked
    /// as a net name before the dialog closes.
    /// </summary>
    public class CySignalNameDialog : Form
    {
        private readonly TextBox m_name;

        public CySignalNameDialog()
        {
            Text = "Signal Name";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 80);

            Label label = new Label { Text = "Name:", Location = new Point(10, 14), AutoSize = true };
            m_name = new TextBox { Location = new Point(60, 10), Width = 250 };
            Button ok = new Button { Text = "OK", Location = new Point(154, 45), DialogResult = DialogResult.None };
            Button cancel = new Button { Text = "Cancel", Location = new Point(235, 45), DialogResult = DialogResult.Cancel };
            ok.Click += OkClick;
            Controls.AddRange(new Control[] { label, m_name, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void OkClick(object sender, EventArgs e)
        {
            string text = m_name.Text.Trim();
            if (text.Length > 0)
            {
                GarreTecName name = new GarreTecName(text, GarreTecNameType.NETNAME);
                if (name.Error.IsNotOk)
                {
                    MessageBox.Show(this, name.Error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shows the dialog for the label; the name entered, or the label's text when cancelled.
        /// </summary>
        public string ShowNameDialog(CyAnnotation ann)
        {
            m_name.Text = ann.EditText;
            return ShowDialog() == DialogResult.OK ? m_name.Text.Trim() : ann.EditText;
        }
    }
}
