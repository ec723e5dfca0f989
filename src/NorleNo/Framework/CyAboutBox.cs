/*
 * Builds a fixed-size About dialog with a bold two-line heading for the product and its version, a
 * read-only list with one row per plugin (name, version, description), and an OK button that
 * closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Help > About: the product, its version and the loaded plugins with their versions.
    /// </summary>
    public class CyAboutBox : Form
    {
        public CyAboutBox(CyPluginDirectory plugins)
        {
            CyApp app = CyApp.GetCurrentApp();
            Text = "About " + app.ProductName;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Size = new Size(560, 420);

            Label title = new Label();
            title.Dock = DockStyle.Top;
            title.Height = 56;
            title.Padding = new Padding(10, 8, 10, 0);
            title.Font = new Font(Font.FontFamily, 11f, FontStyle.Bold);
            // The first line is the marketing name with its version; the second joins AppVersion
            // and AppVersionText with a space.
            title.Text = app.AppMarketingProductNameWithVersion + Environment.NewLine + app.AppVersion + " " + app.AppVersionText;

            ListView list = new ListView();
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            list.Columns.Add("Plugin", 180);
            list.Columns.Add("Version", 90);
            list.Columns.Add("Description", 260);
            // A null directory leaves the list showing only its column headers.
            if (plugins != null)
            {
                foreach (ICyPlugin plugin in plugins)
                {
                    CyPluginInfo info = plugin.PluginInfo;
                    list.Items.Add(new ListViewItem(new[] { info.Name, Convert.ToString(info.Version), info.Description }));
                }
            }

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // Docking is laid out from the last-added control backwards, so OK and the title take
            // the bottom and top edges before the list fills the space left between them.
            Controls.Add(list);
            Controls.Add(title);
            Controls.Add(ok);
            // Enter and Esc both press OK, so the dialog always ends with DialogResult.OK.
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
