using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Framework;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // The start builds the main window with its menus, toolbars, status bar and the tool
    // windows of the plugins in the plugin list.
    [Collection("Shell")]
    public class ShellStartTests
    {
        private readonly ShellFixture m_shell;
        public ShellStartTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void StartShowsMenusToolbarsStatusBarAndThePluginsToolWindows()
        {
            m_shell.Run(() =>
            {
                WellaTo fwk = m_shell.Framework;
                MenuStrip menu = fwk.Form.MainMenuStrip;
                // The plugins' menus are merged in between View and Tools, in the order they were merged.
                string[] menus = menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                string[] shell = { "&File", "&Edit", "&View", "&Tools", "&Window", "&Help" };
                Assert.Equal(shell, menus.Where(shell.Contains).ToArray());
                int view = Array.IndexOf(menus, "&View"), tools = Array.IndexOf(menus, "&Tools");
                Assert.Equal(new[] { "Project", "Build", "Debug" }, menus.Skip(view + 1).Take(tools - view - 1).ToArray());
                ToolStripMenuItem file = (ToolStripMenuItem)menu.Items[0];
                Assert.Contains(file.DropDownItems.Cast<ToolStripItem>(), i => i.Text == "E&xit" && i.Enabled);

                Assert.True(fwk.StandardToolbar.Active);
                Assert.True(fwk.StandardToolbar.Strip.Visible);
                Assert.Contains(fwk.Form.Controls.Cast<Control>(), c => c is CyStatusBar);

                // Every plugin of the list loaded.
                var list = new XmlDocument();
                list.Load(Path.Combine(m_shell.Root, "install", "conf", "NorleNo.exe.plugins"));
                Assert.Equal(list.GetElementsByTagName("plugin").Count, fwk.Plugins.Count);
                ToolWindow[] open = fwk.ToolWindows.Cast<ToolWindow>().Where(w => w.Active).ToArray();
                Assert.Contains(open, w => w is CyOutputToolWindow);
                Assert.Contains(open, w => w is NorleNo.Framework.NoticeWindow.CyNoticeWindow);
            });
        }
    }
}
