/*
 * Lets the user edit the list of folder paths held in the ComponentSecurePath setting. The list
 * box is filled from the setting at construction, and Add and Remove change only the list box and
 * raise Dirty. Nothing reaches the settings until OnApplyOk copies the list back and saves, while
 * ResetToDefaults resets the setting and refills the list from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Options page of the folders whose component customizers are trusted (run without asking):
    /// the ComponentSecurePath setting of the project manager.
    /// </summary>
    public class CyCustomizerSecurityOptions : UserControl, ICyOptionsControl
    {
        private readonly CyPrjMgmtSettings m_settings;
        private readonly WellaTo m_fwk;
        private readonly ListBox m_paths;

        public event EventHandler Dirty;

        public CyCustomizerSecurityOptions(CyPrjMgmtSettings settings, WellaTo fwk)
        {
            m_settings = settings;
            m_fwk = fwk;

            var label = new Label { Text = "Trusted customizer folders:", AutoSize = true, Location = new Point(8, 8) };
            m_paths = new ListBox
            {
                Location = new Point(8, 28),
                Size = new Size(320, 160),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom,
            };
            var add = new Button { Text = "Add...", Location = new Point(336, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            var remove = new Button { Text = "Remove", Location = new Point(336, 58), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            add.Click += Add_Click;
            remove.Click += Remove_Click;
            Controls.AddRange(new Control[] { label, m_paths, add, remove });
            Size = new Size(420, 200);
            LoadPaths();
        }

        public Control Control
        {
            get { return this; }
        }

        private void LoadPaths()
        {
            m_paths.Items.Clear();
            // A null setting is treated as an empty list instead of throwing.
            foreach (string path in m_settings.ComponentSecurePath ?? new string[0])
            {
                m_paths.Items.Add(path);
            }
        }

        private void Add_Click(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                // A cancelled dialog or a folder already listed changes nothing and raises no
                // Dirty. The dialog is owned by the framework's form when there is one.
                if (dlg.ShowDialog(m_fwk == null ? null : m_fwk.Form) == DialogResult.OK && !m_paths.Items.Contains(dlg.SelectedPath))
                {
                    m_paths.Items.Add(dlg.SelectedPath);
                    CyBasic.RaiseEvent(Dirty, this, EventArgs.Empty);
                }
            }
        }

        private void Remove_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so Remove then does nothing.
            if (m_paths.SelectedIndex >= 0)
            {
                m_paths.Items.RemoveAt(m_paths.SelectedIndex);
                CyBasic.RaiseEvent(Dirty, this, EventArgs.Empty);
            }
        }

        public void OnApplyOk()
        {
            var paths = new List<string>();
            foreach (object item in m_paths.Items) paths.Add((string)item);
            // The setting is replaced as a whole, in list-box order; an empty list stores an empty
            // array, not null.
            m_settings.ComponentSecurePath = paths.ToArray();
            m_settings.Save();
        }

        public void ResetToDefaults()
        {
            // There is no Save call here, unlike OnApplyOk; the list box is refilled so it shows
            // the reset value.
            m_settings.ResetSetting("ComponentSecurePath");
            LoadPaths();
        }
    }
}
