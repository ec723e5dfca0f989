using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Branding;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt;
using NorleNo.Framework;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // The start page, shown at start, lists the recent projects as the settings change, and a
    // kit project that is no longer on disk is reported instead of opened.
    [Collection("Shell")]
    public class StartPageTests
    {
        private readonly ShellFixture m_shell;
        public StartPageTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void RecentProjectsAreListedAndAMissingKitProjectIsReported()
        {
            WellaTo fwk = m_shell.Framework;
            CyStartPagePlugin plugin = CyStartPagePlugin.GetAppPlugin();
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            CyRecentlyUsedList before = settings.RecentPrjs;
            string workspace = ShellFixture.TempFile("Recent.cywrk", string.Empty);
            try
            {
                m_shell.Run(() =>
                {
                    Assert.NotNull(plugin.StartPage);
                    settings.RecentPrjs = new CyRecentlyUsedList(before).Add(workspace);
                    Assert.Contains(ShellFixture.Descendants(plugin.StartPage).OfType<CyTopicBox>(), b => b.ContainsNodeWithData(workspace));
                });

                // The report is a message the user closes.
                string missing = Path.Combine(Path.GetDirectoryName(workspace), "Kit", "Kit.cywrk");
                m_shell.WithDialog<CyMessageBox>(() =>
                {
                    BarCommand open = fwk.GetCommand(CyStartPagePlugin.OpenPrjId);
                    open.Tag = missing;
                    fwk.RaiseCommand(open);
                }, box =>
                {
                    Assert.Contains(ShellFixture.Descendants(box).OfType<Label>(), l => l.Text.Contains("The sample project cannot be opened."));
                    box.AcceptButton.PerformClick();
                });
                Assert.False(m_shell.Run(() => fwk.DocumentManager.IsOpen(missing)));
            }
            finally
            {
                m_shell.Run(() => settings.RecentPrjs = before);
            }
        }

        // A Start Page closed (File > Close) opens again at the next start while Tools > Options
        // asks for it (it did not: the layout saved at exit, applied after the plugins' last step had shown the
        // page, listed it among the closed tool windows). The start's steps are run again after that save.
        [Fact]
        public void AClosedStartPageOpensAgainAtTheNextStart()
        {
            WellaTo fwk = m_shell.Framework;
            CyStartPagePlugin plugin = CyStartPagePlugin.GetAppPlugin();
            Assert.True(m_shell.Run(() => CyApp.AquireSettings<NorleNo.Framework.Properties.CyDocumentManagerSettings>().ShowStartPageAtStartup));
            m_shell.Run(() =>
            {
                plugin.Show();
                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileClose));
                Assert.False(((ActiproSoftware.UIStudio.Dock.ToolWindow)plugin.StartPage.Parent).Active);
                fwk.UnitTestForceSaveOfLayoutInfo();
            });
            m_shell.Run(() =>
            {
                plugin.PostPluginsLoadedInit();
                fwk.ReloadPerspectiveIfCurrent(new System.Collections.Generic.List<string> { WellaTo.DefaultPerspectiveName });
            });
            m_shell.Pump();
            Assert.True(m_shell.Run(() => ((ActiproSoftware.UIStudio.Dock.ToolWindow)plugin.StartPage.Parent).IsInDocumentArea));
        }

        // A Recent Projects entry shows its path in a tooltip while the pointer
        // rests on it; clicking it opens the workspace and leaves no tooltip over the documents.
        [Fact]
        public void OpeningARecentProjectLeavesNoTooltip()
        {
            var ui = new Design.DesignUi(m_shell);
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            CyRecentlyUsedList before = m_shell.Run(() => settings.RecentPrjs);
            string dir = Design.DesignUi.NewFolder();
            string name = Path.GetFileName(dir);
            try
            {
                Design.DesignUi.NewDesign(m_shell, dir);
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
                m_shell.Run(() => CyStartPagePlugin.GetAppPlugin().Show());
                ui.Settle();
                TreeNode node = m_shell.Run(() => ShellFixture.Descendants(CyStartPagePlugin.GetAppPlugin().StartPage).OfType<TreeView>()
                    .SelectMany(CyBasic.GetAllNodesInTree).First(n => (n.ToolTipText ?? string.Empty).Contains(name)));
                System.Drawing.Point at = m_shell.Run(() => node.TreeView.PointToScreen(new System.Drawing.Point(node.Bounds.Left + 10, node.Bounds.Top + node.Bounds.Height / 2)));
                ui.MoveTo(new System.Drawing.Point(at.X - 3, at.Y));
                ui.MoveTo(at);
                // The tooltip is a window of its own, named by its text, the workspace's path (the
                // main window's title names it too).
                string tooltip = "^" + m_shell.Run(() => node.ToolTipText) + "$";
                Assert.NotEqual(string.Empty, ShellFixture.Xdo("search", "--onlyvisible", "--name", tooltip));
                ui.Click(at);
                Assert.True(m_shell.Run(() => CyPrjMgr.GetAppPlugin().CurrentWrkspc != null));
                ui.Settle();
                Assert.Equal(string.Empty, ShellFixture.Xdo("search", "--onlyvisible", "--name", tooltip));
            }
            finally
            {
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
                m_shell.Run(() => settings.RecentPrjs = before);
                Design.DesignUi.Park();
            }
        }
    }
}
