using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Lets the user choose the sheet template of a document (and, for a new schematic, the name
    /// of its first page). The templates are the built-in default and the template files found in
    /// the folders of the Sheet Templates option.
    /// </summary>
    public class CySheetTemplatePicker : Form
    {
        private readonly ListBox m_templates;
        private readonly TextBox m_sheetName;

        public CySheetTemplatePicker(string sheetName)
        {
            Text = "Choose Sheet Template";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 300);

            m_templates = new ListBox { Location = new Point(10, 10), Size = new Size(340, 200), DisplayMember = "CompleteDisplayName" };
            m_templates.Items.Add(DefaultDefaultTemplate);
            foreach (CySheetTemplate template in GetSheetTemplatesFromDisk())
            {
                // A template like the built-in one (the folder's Default) is listed once.
                if (!IsMatchingTemplate(template, DefaultDefaultTemplate)) m_templates.Items.Add(template);
            }
            m_templates.SelectedIndex = 0;

            var nameLabel = new Label { Text = "Page name:", Location = new Point(10, 222), AutoSize = true };
            m_sheetName = new TextBox { Location = new Point(90, 219), Width = 260, Text = sheetName ?? string.Empty };
            bool askName = !string.IsNullOrEmpty(sheetName);
            nameLabel.Visible = m_sheetName.Visible = askName;

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(194, 262) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(275, 262) };
            m_templates.DoubleClick += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            Controls.AddRange(new Control[] { m_templates, nameLabel, m_sheetName, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The template selected first; one matching it in the list is selected.</summary>
        public CySheetTemplate DefaultTemplate
        {
            set
            {
                if (value == null) return;
                for (int i = 0; i < m_templates.Items.Count; i++)
                {
                    if (IsMatchingTemplate((CySheetTemplate)m_templates.Items[i], value))
                    {
                        m_templates.SelectedIndex = i;
                        return;
                    }
                }
                m_templates.Items.Add(value);
                m_templates.SelectedItem = value;
            }
        }

        public CySheetTemplate SheetTemplate
        {
            get { return m_templates.SelectedItem as CySheetTemplate; }
        }

        public string SheetName
        {
            get { return m_sheetName.Text; }
        }

        /// <summary>The template used when no other is chosen: a letter-size page in inches.</summary>
        public static CySheetTemplate DefaultDefaultTemplate
        {
            get
            {
                return CyApp.GetCurrentApp().GetFromDataRepository("NorleNo.Gde.Common.DefaultSheetTemplate",
                    () => new CySheetTemplate(new SizeF(11, 8.5f), new RectangleF(0.5f, 0.5f, 10f, 7.5f),
                        CySheetSize.Unit.Inch, "Default", new PointF(-5.5f, -4.25f)));
            }
        }

        /// <summary>Same page size and units and the same name.</summary>
        public static bool IsMatchingTemplate(CySheetTemplate t1, CySheetTemplate t2)
        {
            if (t1 == null || t2 == null) return ReferenceEquals(t1, t2);
            return t1.SheetSize == t2.SheetSize && t1.Units == t2.Units
                && string.Equals(t1.DisplayName, t2.DisplayName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A template folder of the options as a full path (a relative one is below the install).</summary>
        public static string ConvertToCanonicalPath(string path)
        {
            string install = CyApp.GetCurrentApp().InstallLocation;
            CyErr err;
            string canonical = new CyPathUtil(install).CreateCanonical(path, install, out err);
            return err.IsOk ? canonical : path;
        }

        /// <summary>The templates in the folders of the Sheet Templates option (files that fail to load are skipped).</summary>
        public static IEnumerable<CySheetTemplate> GetSheetTemplatesFromDisk()
        {
            var templates = new List<CySheetTemplate>();
            string[] paths = CyApp.AquireSettings<GarreTecSettings>().TemplatePaths1 ?? new string[0];
            foreach (string path in paths)
            {
                string dir = ConvertToCanonicalPath(path);
                if (!Directory.Exists(dir)) continue;
                foreach (string file in Directory.GetFiles(dir, "*" + CySheetTemplate.Extension))
                {
                    byte[] bytes;
                    bool fromCache;
                    CyErr err;
                    CySheetTemplate template = CySsModel.Load(file, out bytes, out fromCache, out err) as CySheetTemplate;
                    if (err.IsOk && template != null) templates.Add(template);
                }
            }
            return templates;
        }
    }
}
