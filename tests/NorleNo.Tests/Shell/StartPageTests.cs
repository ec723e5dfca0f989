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
    // J9: the start page, shown at start, lists the recent projects as the settings change, and a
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
    }
}
