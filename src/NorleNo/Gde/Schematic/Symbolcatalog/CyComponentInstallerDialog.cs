/*
 * A fixed-size modal form in which the user gives the path of a component archive, typed or picked
 * with a file browser, and installs it into the component manager passed in. Install hands the
 * trimmed path and the manager to CyImportComponentDialog.ImportFromArchive. On error the message
 * is shown and the form stays open; on success the installed count is reported and the form closes
 * with OK. Close cancels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.Schematic.Symbolcatalog
{
    /// <summary>
    /// Installs the components of a component archive (.cycomp) into a project, where the
    /// component catalog then shows them.
    /// </summary>
    public class CyComponentInstallerDialog : Form
    {
        private readonly ICyComponentManager m_project;
        private readonly TextBox m_path = new TextBox { Width = 300 };

        public CyComponentInstallerDialog(ICyComponentManager project)
        {
            m_project = project;
            Text = "Install Components";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 80);

            Label label = new Label { Text = "Archive:", Location = new Point(8, 14), AutoSize = true };
            m_path.Location = new Point(64, 10);
            Button browse = new Button { Text = "...", Location = new Point(370, 9), Width = 40 };
            // Install starts disabled when no component manager was given, and nothing here
            // enables it later.
            Button install = new Button { Text = "Install", Location = new Point(254, 45), Enabled = project != null };
            Button close = new Button { Text = "Close", Location = new Point(335, 45), DialogResult = DialogResult.Cancel };
            browse.Click += BrowseClick;
            install.Click += InstallClick;
            Controls.AddRange(new Control[] { label, m_path, browse, install, close });
            AcceptButton = install;
            CancelButton = close;
        }

        private void BrowseClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Component archives (*.cycomp)|*.cycomp|All files (*.*)|*.*";
                // Only an OK choice replaces the path, so cancelling the browser keeps whatever
                // was typed.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    m_path.Text = dlg.FileName;
                }
            }
        }

        private void InstallClick(object sender, EventArgs e)
        {
            List<CyPrjMgmtComponent> installed;
            CyErr err = CyImportComponentDialog.ImportFromArchive(m_path.Text.Trim(), m_project, out installed);
            // A null list is counted as 0 installed components, so the message below never
            // dereferences null.
            int count = installed == null ? 0 : installed.Count;
            if (err.IsNotOk)
            {
                // The form stays open after an error, so the user can correct the path and press
                // Install again.
                MessageBox.Show(this, err.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(this, string.Format("{0} component(s) installed.", count), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Setting DialogResult closes the modal form and returns OK to the caller.
                DialogResult = DialogResult.OK;
            }
        }
    }
}
