/*
 * Asks for a page name, trims it, and closes with OK only when the name is not empty and matches
 * none of the given names, ignoring case. The OK button has no dialog result of its own, so
 * Ok_Click decides. A rejected name keeps the dialog open and puts an error mark beside the text
 * box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Asks for a new name of a page. OK is refused for an empty name or for the name of another
    /// page of the document.
    /// </summary>
    public class CyRenamePageDialog : Form
    {
        private readonly List<string> m_otherNames;
        private readonly TextBox m_nameBox;
        private readonly ErrorProvider m_error;

        public CyRenamePageDialog(IEnumerable<string> otherPageNames)
        {
            // A null list of names is treated as empty, so only the empty-name check applies.
            m_otherNames = new List<string>(otherPageNames ?? new string[0]);

            Text = "Rename Page";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 90);

            var label = new Label { Text = "Page name:", Location = new Point(10, 12), AutoSize = true };
            m_nameBox = new TextBox { Location = new Point(10, 32), Width = 270 };
            // With DialogResult None, neither Enter nor a click closes the form before Ok_Click
            // has checked the name.
            var ok = new Button { Text = "OK", Location = new Point(124, 60), DialogResult = DialogResult.None };
            var cancel = new Button { Text = "Cancel", Location = new Point(205, 60), DialogResult = DialogResult.Cancel };
            ok.Click += Ok_Click;
            m_error = new ErrorProvider();

            Controls.AddRange(new Control[] { label, m_nameBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string PageName
        {
            // Surrounding spaces are dropped, so "  Page 2 " is both checked and returned as "Page
            // 2".
            get { return m_nameBox.Text.Trim(); }
            set { m_nameBox.Text = value; }
        }

        public void SelectPageName()
        {
            m_nameBox.SelectAll();
            m_nameBox.Focus();
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            string name = PageName;
            string problem = null;
            // The duplicate test ignores case, so "page 1" clashes with an existing "Page 1".
            if (name.Length == 0)
                problem = "A page name cannot be empty.";
            else if (m_otherNames.Exists(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                problem = string.Format("A page named '{0}' already exists.", name);

            // An empty string clears an earlier mark, so a corrected name shows no stale message.
            m_error.SetError(m_nameBox, problem ?? string.Empty);
            if (problem == null)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The error provider is never added to Controls, so the form's own disposal does not
            // reach it.
            if (disposing) m_error.Dispose();
            base.Dispose(disposing);
        }
    }
}
