/*
 * Three wizard pages share one CyIDEData object through the ICyIDEWizardPage callbacks, each
 * writing its choices into it when Next is pressed. The selection page rebuilds one radio button
 * per CyIDE value every time it is entered and disables the IDEs the project cannot be exported
 * to. On Next it stores the chosen IDE and the derived application project path, then sends
 * uVision choices to the Keil prerequisite page and all others to the API files page. The legacy
 * uVision page fills in the merge flag and the location, and the app files page fills in the
 * checked files. Pages move on through fields of the parent CyIDEWizard, and when they are not
 * hosted in one they simply return Ok.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.Wizard;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// First page of the IDE export: which IDE to export to (those the project can go to).
    /// </summary>
    internal class CyIDESelectionPage : WizardPage, ICyIDEWizardPage
    {
        private readonly FlowLayoutPanel m_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12) };
        /// <summary>
        /// The map is keyed by IDE so that OnNext can turn the checked button back into its enum
        /// value, and it is rebuilt on each entry to the page.
        /// </summary>
        private readonly Dictionary<CyIDE, RadioButton> m_buttons = new Dictionary<CyIDE, RadioButton>();
        /// <summary>
        /// The project is kept from OnPageEntering so that OnNext can derive the application
        /// project path. While it is null, OnNext leaves AppPrjPath as it was.
        /// </summary>
        private CyPrjMgmtProjectPrivoNoExe m_proj;

        public CyIDESelectionPage()
        {
            PageCaption = "Select the IDE";
            PageDescription = "Choose the development environment to export the project to.";
            Controls.Add(m_panel);
        }

        /// <summary>
        /// Gives the display text for each IDE in the list, and any value without a product name
        /// falls back to its enum member name.
        /// </summary>
        private static string IdeName(CyIDE ide)
        {
            switch (ide)
            {
                case CyIDE.uVision: return CyIDEExportManager.UVisionProductName;
                case CyIDE.uVisionSoftwarePack: return CyPrjMgmtResource.SoftwarePackProductName;
                case CyIDE.Eclipse: return CyPrjMgmtResource.EclipseProductName;
                case CyIDE.EWA: return CyPrjMgmtResource.IARProductName;
                case CyIDE.Makefile: return CyPrjMgmtResource.MakefileProductName;
                default: return ide.ToString();
            }
        }

        void ICyIDEWizardPage.OnPageEntering(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            m_proj = proj;
            // Both the controls and the map are cleared before rebuilding, so entering the page
            // again adds no duplicate buttons and leaves no stale entries.
            m_panel.Controls.Clear();
            m_buttons.Clear();
            foreach (CyIDE ide in Enum.GetValues(typeof(CyIDE)))
            {
                CyErr valid = CyIDEExportManager.IsValidToExportTo(ide, proj);
                // An IDE that fails the export check gets a disabled button with the error text
                // appended, shown as "Name (message)".
                var button = new RadioButton { Text = IdeName(ide), AutoSize = true, Enabled = valid.IsOk };
                if (valid.IsNotOk)
                    button.Text += " (" + valid.Message + ")";
                m_buttons[ide] = button;
                m_panel.Controls.Add(button);
            }
            RadioButton selected;
            // The IDE already held in the data stays selected while its button is enabled.
            // Otherwise the first enabled button the map yields is checked, and if every button is
            // disabled none is checked, so OnNext returns an error.
            if (!m_buttons.TryGetValue(data.IDE, out selected) || !selected.Enabled)
                selected = m_buttons.Values.FirstOrDefault(b => b.Enabled);
            if (selected != null)
                selected.Checked = true;
        }

        void ICyIDEWizardPage.OnPageEnter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
        }

        /// <summary>
        /// uVision exports first check the programmer's driver; the others go to their own page.
        /// </summary>
        CyErr ICyIDEWizardPage.OnNext(CyIDEData data, WizardPageCancelEventArgs e)
        {
            // When nothing is checked, FirstOrDefault on the dictionary returns a default pair
            // whose Value is null, and the next test catches that.
            var checkedButton = m_buttons.FirstOrDefault(p => p.Value.Checked);
            if (checkedButton.Value == null)
                return new CyErr("No IDE has been selected.");
            data.IDE = checkedButton.Key;
            // The application project (the .gpdsc of a pack, for one) goes beside the design, named after it.
            if (m_proj != null)
                data.AppPrjPath = CyIdeUtils.CreateAppPrjPath(data.IDE, m_proj.VirtualDirectoryName, m_proj.DisplayName);

            // Calling SelectPage with the same event args chooses the next page, so the uVision
            // branch is decided here and not by the wizard's default order.
            var wizard = ParentForm as CyIDEWizard;
            if (wizard == null)
                return CyErr.Ok;
            if (data.IDE == CyIDE.uVision || data.IDE == CyIDE.uVisionSoftwarePack)
                wizard.SelectPage(wizard.m_keilPrereqPage, e);
            else
                wizard.SelectPage(wizard.m_apiFilesPage, e);
            return CyErr.Ok;
        }

        void ICyIDEWizardPage.OnBack(CyIDEData data)
        {
        }

        void ICyIDEWizardPage.OnFinish(CyIDEData data)
        {
        }
    }

    /// <summary>
    /// For a legacy uVision export: make a new uVision project, or merge into the one already
    /// there.
    /// </summary>
    internal class CyIDELegacyKeilNewVsExistingPage : WizardPage, ICyIDEWizardPage
    {
        private readonly RadioButton m_newButton = new RadioButton { Text = "Create a &new application project", AutoSize = true, Checked = true };
        private readonly RadioButton m_mergeButton = new RadioButton { Text = "&Merge into the existing application project", AutoSize = true };
        private readonly TextBox m_path = new TextBox { Width = 360 };
        private readonly Button m_browse = new Button { Text = "...", Width = 30 };

        public CyIDELegacyKeilNewVsExistingPage(CyPrjMgmtProjectPrivoNoExe proj)
        {
            PageCaption = "Application project";
            PageDescription = "Choose where the application project goes.";
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12) };
            var pathRow = new FlowLayoutPanel { AutoSize = true };
            pathRow.Controls.Add(m_path);
            pathRow.Controls.Add(m_browse);
            panel.Controls.Add(m_newButton);
            panel.Controls.Add(m_mergeButton);
            panel.Controls.Add(new Label { Text = "&Location:", AutoSize = true });
            panel.Controls.Add(pathRow);
            Controls.Add(panel);

            // The default location is a uVision folder under the project directory. Without a
            // project the box starts empty, and OnNext will not continue until a location is
            // entered.
            m_path.Text = proj != null ? Path.Combine(proj.VirtualDirectoryName, "uVision") : string.Empty;
            m_browse.Click += (s, e) =>
            {
                using (var dlg = new FolderBrowserDialog { SelectedPath = m_path.Text })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        m_path.Text = dlg.SelectedPath;
                }
            };
        }

        void ICyIDEWizardPage.OnPageEntering(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            // A path already held in the shared data takes priority over the default, so going
            // back and returning keeps the user's earlier entry.
            if (!string.IsNullOrEmpty(data.AppPrjPath))
                m_path.Text = data.AppPrjPath;
            m_mergeButton.Checked = data.IsMerge;
            m_newButton.Checked = !data.IsMerge;
        }

        void ICyIDEWizardPage.OnPageEnter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
        }

        CyErr ICyIDEWizardPage.OnNext(CyIDEData data, WizardPageCancelEventArgs e)
        {
            // Only an empty location is rejected here, and the path is not checked for existence.
            if (string.IsNullOrEmpty(m_path.Text))
                return new CyErr("No location has been given.");
            data.IsMerge = m_mergeButton.Checked;
            data.AppPrjPath = m_path.Text;

            var wizard = ParentForm as CyIDEWizard;
            if (wizard != null)
                wizard.SelectPage(wizard.m_apiFilesPage, e);
            return CyErr.Ok;
        }

        void ICyIDEWizardPage.OnBack(CyIDEData data)
        {
        }

        void ICyIDEWizardPage.OnFinish(CyIDEData data)
        {
        }
    }

    /// <summary>
    /// The application files (the project's own sources) that go with the export.
    /// </summary>
    internal class CyIDEAppFilesPage : WizardPage, ICyIDEWizardPage
    {
        private readonly CheckedListBox m_files = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public CyIDEAppFilesPage(IEnumerable<string> appFiles)
        {
            PageCaption = "Application files";
            PageDescription = "Choose the application files to export with the project.";
            Controls.Add(m_files);
            // Every file starts out checked, and a null list gives an empty page.
            foreach (string file in appFiles ?? Enumerable.Empty<string>())
                m_files.Items.Add(file, true);
        }

        void ICyIDEWizardPage.OnPageEntering(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
        }

        void ICyIDEWizardPage.OnPageEnter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
        }

        CyErr ICyIDEWizardPage.OnNext(CyIDEData data, WizardPageCancelEventArgs e)
        {
            // The list is built fresh from the checked items on each Next, so it replaces any
            // earlier selection rather than adding to it.
            var files = new CyVector<string>();
            foreach (object item in m_files.CheckedItems)
                files.Add((string)item);
            data.AppFiles = files;
            return CyErr.Ok;
        }

        void ICyIDEWizardPage.OnBack(CyIDEData data)
        {
        }

        void ICyIDEWizardPage.OnFinish(CyIDEData data)
        {
        }
    }
}
