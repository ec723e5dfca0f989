using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.Properties;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // J7: Tools > Options shows the pages the framework and the plugins registered; OK applies a
    // changed page, Cancel leaves the settings as they were.
    [Collection("Shell")]
    public class OptionsTests
    {
        private readonly ShellFixture m_shell;
        public OptionsTests(ShellFixture shell) { m_shell = shell; }

        private void ChangeRightClickOption(bool ok)
        {
            m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
            {
                TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                // The framework's page comes last, after the plugins' pages.
                TreeNode[] nodes = tree.Nodes.Cast<TreeNode>().ToArray();
                Assert.Equal("Environment", nodes.Last().Text);
                Assert.Contains(nodes, n => n.Text == "Source Control");
                TreeNode general = nodes.Last().Nodes.Cast<TreeNode>().Single(n => n.Text == "General");
                tree.SelectedNode = general;
                CheckBox rightClick = ShellFixture.Descendants(dialog).OfType<CheckBox>().Single(c => c.Text == "Select editor tab on right-click");
                rightClick.Checked = !rightClick.Checked;
                Button button = ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == (ok ? "OK" : "Cancel"));
                button.PerformClick();
            });
        }

        [Fact]
        public void OkAppliesAChangedPageAndCancelDoesNot()
        {
            CyDocumentManagerSettings settings = CyApp.AquireSettings<CyDocumentManagerSettings>();
            bool before = settings.RightClickSelectPage;
            ChangeRightClickOption(false);
            Assert.Equal(before, settings.RightClickSelectPage);
            ChangeRightClickOption(true);
            Assert.Equal(!before, settings.RightClickSelectPage);
            settings.RightClickSelectPage = before;
        }
    }
}
