/*
 * Drives Tools > Options in the shared program: tree pages are selected, controls are changed, and
 * OK, Cancel or Reset is clicked inside WithDialog. Afterwards the tests check the settings
 * objects against those actions. Some tests instead change the environment or the recent list and
 * read a setting at start, and one starts a second program and reads its window title. Each test
 * restores the settings it changed, in finally blocks or before its assertions, because the
 * program and its settings are shared with later tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Branding;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.Editors.Properties;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Framework;
using CyFindReplaceSettings = NorleNo.Framework.FindReplace.CyFindReplaceSettings;
using NorleNo.Framework.Properties;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // Tools > Options shows the pages the framework and the plugins registered; OK applies a
    // changed page, Cancel leaves the settings as they were.
    [Collection("Shell")]
    public class OptionsTests
    {
        private readonly ShellFixture m_shell;
        public OptionsTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>
        /// Opens Options, flips "Select editor tab on right-click" on Environment &gt; General, and
        /// closes with OK when ok is true, else with Cancel; the flip goes from whatever value the
        /// box shows, so the caller compares against the value read before.
        /// </summary>
        private void ChangeRightClickOption(bool ok)
        {
            m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
            {
                TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                // The framework's page comes last, after the plugins' pages.
                TreeNode[] nodes = tree.Nodes.Cast<TreeNode>().ToArray();
                // The framework's Environment page is the last top-level node; the Source Control
                // page is checked to be among the nodes.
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
            // The assertions read this object after each dialog closes, so OK has to reach the
            // values it holds and Cancel must leave them.
            CyDocumentManagerSettings settings = CyApp.AquireSettings<CyDocumentManagerSettings>();
            bool before = settings.RightClickSelectPage;
            ChangeRightClickOption(false);
            Assert.Equal(before, settings.RightClickSelectPage);
            ChangeRightClickOption(true);
            Assert.Equal(!before, settings.RightClickSelectPage);
            // Restores the value for the later tests; this line is not reached if an assertion
            // fails.
            settings.RightClickSelectPage = before;
        }

        // Reset on the Find and Replace page, then Cancel: the settings stay as they were, now and
        // at the next start.
        [Fact]
        public void ResetThenCancelOnTheFindReplacePageKeepsTheSettings()
        {
            CyFindReplaceSettings settings = CyApp.AquireSettings<CyFindReplaceSettings>();
            bool before = settings.ShowInfoMessages;
            // Saving false first makes both the live and the stored value known before the dialog.
            settings.ShowInfoMessages = false;
            settings.Save();
            m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
            {
                TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Text == "Find and Replace");
                ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "Reset").PerformClick();
                ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
            });
            // A newly constructed settings object reads what is stored, which stands for the next
            // start; both values are taken before restoring.
            bool after = settings.ShowInfoMessages, stored = new CyFindReplaceSettings().ShowInfoMessages;
            // The restore runs before the assertions, so a failure does not leave the setting
            // changed.
            settings.ShowInfoMessages = before;
            settings.Save();
            Assert.False(after);
            Assert.False(stored);
        }

        // Each Project Manager toolchain page lists its own family's toolchains, each with its
        // path box and browse button inside the page; Reset on the ARM page (whose IAR toolchain's
        // setting once went by another key) clears the paths and the program goes on.
        [Fact]
        public void ToolchainPagesShowTheirOwnToolchainsAndResetClearsThePaths()
        {
            m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
            {
                TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                TreeNode projects = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Project Manager");
                TextBox gcc = null;
                foreach (string family in new[] { "8051", "ARM" })
                {
                    tree.SelectedNode = projects.Nodes.Cast<TreeNode>().Single(n => n.Text == family);
                    // Only the selected family's toolchain page is visible, which tells it apart
                    // from the other pages in the dialog.
                    Control page = ShellFixture.Descendants(dialog).OfType<CyToolchainPropertyEditor>().Single(p => p.Visible);
                    // Each toolchain has a path box and a browse button, both tagged with the
                    // toolchain.
                    Control[] rows = ShellFixture.Descendants(page).Where(c => c is TextBox || c is CyBrowseButton).ToArray();
                    // Each name therefore appears twice in the sorted list: ARM has two toolchains
                    // and four rows, 8051 has one toolchain and two rows.
                    Assert.Equal(family == "ARM" ? "ARM GCC Generic,ARM GCC Generic,ARM MDK Generic,ARM MDK Generic" : "DP8051 Keil Generic,DP8051 Keil Generic",
                        string.Join(",", rows.Select(c => ((ICyToolChain)c.Tag).Name).OrderBy(n => n)));
                    // Each row's screen rectangle is mapped into the page's client coordinates and
                    // must lie inside it; the row's Bounds is the failure message.
                    Assert.All(rows, c => Assert.True(page.ClientRectangle.Contains(page.RectangleToClient(c.RectangleToScreen(c.ClientRectangle))), c.Bounds.ToString()));
                    // The ARM family runs last, so after the loop this holds the first text box of
                    // the ARM page.
                    gcc = rows.OfType<TextBox>().First();
                }
                gcc.Text = "/opt/arm-gcc/bin";
                ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "Reset").PerformClick();
                // Reset on the ARM page must empty the path that was just typed.
                Assert.Equal("", gcc.Text);
                // Cancel leaves the dialog without applying the reset.
                ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
            });
        }

        // At this version's first start the editor's soft tabs are on; soft tabs an
        // earlier version saved off (in its own version's settings folder) are carried over.
        [Fact]
        public void SoftTabsAreOnAtAFirstStartAndAnEarlierVersionsValueIsCarriedOver()
        {
            // A new, empty configuration folder for each run, so the first read sees no saved
            // settings.
            string config = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "norleno-config-" + Guid.NewGuid().ToString("N"))).FullName;
            // The editor's settings as the program makes them at its start, its settings under config.
            Func<bool> firstStart = () => m_shell.Run(() =>
            {
                string before = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                try { return new CyFileEditorSettings().SoftTabs_v1; }
                finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", before); }
            });
            try
            {
                Assert.True(firstStart());
                // The earlier version's settings live under NorleNo/0.9/settings, in a file named
                // after the settings type's full name.
                string earlier = Path.Combine(config, "NorleNo", "0.9", "settings");
                Directory.CreateDirectory(earlier);
                File.WriteAllText(Path.Combine(earlier, typeof(CyFileEditorSettings).FullName + ".xml"),
                    "<settings><setting name=\"SoftTabs\">False</setting></settings>");
                // The same read, now with the earlier file present, must carry its False over.
                Assert.False(firstStart());
            }
            finally
            {
                // Removes the temporary configuration folder and all its contents.
                Directory.Delete(config, true);
            }
        }

        // With Project Manager > General "Reload workspace" ticked, the next start
        // opens the workspace that was open last (here opened from the Start Page's Recent Projects
        // after another was created); nothing read the setting, and opening wrote no last workspace.
        [Fact]
        public void ANextStartWithReloadWorkspaceTickedOpensTheWorkspaceOpenedLast()
        {
            var ui = new Design.DesignUi(m_shell);
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            // The recent list is read on the UI thread so that it can be put back in finally.
            CyRecentlyUsedList before = m_shell.Run(() => settings.RecentPrjs);
            string dir = Design.DesignUi.NewFolder();
            string other = Path.Combine(dir, "Wks", "Other.cywrk");
            Process program = null;
            try
            {
                Design.DesignUi.NewDesign(m_shell, dir);
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
                // The second workspace is a copy of the one the new design made, so only its name
                // differs.
                File.Copy(Path.Combine(dir, "Wks", "Wks.cywrk"), other);
                // The recent list keeps its earlier entries with Other added, which gives the
                // Start Page a node to click.
                m_shell.Run(() => settings.RecentPrjs = new CyRecentlyUsedList(before).Add(other));
                m_shell.Run(() => CyStartPagePlugin.GetAppPlugin().Show());
                ui.Settle();
                // The node is found by its tooltip, which holds the full path; the click lands 10
                // pixels inside its left edge at half its height, in screen coordinates.
                ui.Click(m_shell.Run(() =>
                {
                    TreeNode node = ShellFixture.Descendants(CyStartPagePlugin.GetAppPlugin().StartPage).OfType<TreeView>()
                        .SelectMany(CyBasic.GetAllNodesInTree).First(n => n.ToolTipText == other);
                    return node.TreeView.PointToScreen(new System.Drawing.Point(node.Bounds.Left + 10, node.Bounds.Top + node.Bounds.Height / 2));
                }));
                // Opening from Recent Projects must make Other the current workspace.
                Assert.Equal("Other", m_shell.Run(() => CyPrjMgr.GetAppPlugin().CurrentWrkspc.DisplayName));
                m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
                {
                    TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Project Manager").Nodes.Cast<TreeNode>().Single(n => n.Text == "General");
                    ShellFixture.Descendants(dialog).OfType<CheckBox>().Single(c => c.Text == "Reload workspace").Checked = true;
                    ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                // The workspace closed here, the title that names it is the next start's.
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
                // A second program runs under mono from the test assembly's folder with the same
                // plugin list; the shell's X display is shared.
                program = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -f \"{1}\"",
                    Path.Combine(Path.GetDirectoryName(typeof(ShellFixture).Assembly.Location), "NorleNo.exe"),
                    Path.Combine(m_shell.Root, "install", "conf", "NorleNo.exe.plugins"))) { UseShellExecute = false });
                string title = string.Empty;
                // Polls xdotool every 500 ms for a window whose title matches the pattern, for up
                // to 120 s, stopping early if the program has exited.
                for (DateTime end = DateTime.Now.AddSeconds(120); title == string.Empty && DateTime.Now < end && !program.HasExited; System.Threading.Thread.Sleep(500))
                    title = ShellFixture.Xdo("search", "--name", "\"^[A-Za-z]+ - PrivoNo Creator\"", "getwindowname");
                // The next start must have opened Other, whose name begins the title.
                Assert.StartsWith("Other - ", title);
            }
            finally
            {
                // Kills the second program if it is still running and waits for it, so it does not
                // share the display with later tests.
                if (program != null && !program.HasExited) { program.Kill(); program.WaitForExit(); }
                // Unticks Reload workspace, restores the recent list and saves, so later starts do
                // not reload a workspace.
                m_shell.Run(() => { settings.ReloadWrkspc = false; settings.RecentPrjs = before; settings.Save(); });
                // Closes whatever workspace is still open, answering its questions with their
                // default buttons.
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
                Design.DesignUi.Park();
            }
        }
    }
}
