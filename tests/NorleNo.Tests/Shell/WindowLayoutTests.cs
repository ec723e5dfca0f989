using System;
using System.Linq;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.Properties;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // J3: Window > Auto Hide All and Reset Layout, a perspective of its own, the layout kept in the
    // settings for the next start; a tool window floated, docked, auto-hidden and reset.
    [Collection("Shell")]
    public class WindowLayoutTests
    {
        private readonly ShellFixture m_shell;
        public WindowLayoutTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void AutoHiddenLayoutIsKeptPerPerspectiveAndInTheSettingsUntilReset()
        {
            m_shell.Run(() =>
            {
                WellaTo fwk = m_shell.Framework;
                BrisaTorSettings settings = CyApp.AquireSettings<BrisaTorSettings>();
                ToolWindow output = fwk.ToolWindows.OfType<CyOutputToolWindow>().Single();
                Assert.True(fwk.RaiseCommand(WellaTo.ResetLayoutId));
                Assert.Equal(ToolWindowState.Docked, output.State);

                Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowAutoHideAll));
                Assert.Equal(ToolWindowState.AutoHide, output.State);
                fwk.UpdateCommandValidity();
                Assert.False(fwk.GetCommand(CyCommandIDs.WindowAutoHideAll).Enabled);

                // A perspective that asks for no tool windows closes them; leaving it brings back
                // the layout of the one below.
                fwk.StartNewPerspective("Layout Test");
                Assert.False(output.Active);
                fwk.EndCurrentPerspective();
                Assert.Equal(ToolWindowState.AutoHide, output.State);

                fwk.UnitTestForceSaveOfLayoutInfo();
                int index = Array.IndexOf(settings.DockLayoutKeys, WellaTo.DefaultPerspectiveName);
                Assert.Contains(output.Key, settings.DockLayoutValues[index].SelectSingleNode("//AutoHide").InnerXml);

                Assert.True(fwk.RaiseCommand(WellaTo.ResetLayoutId));
                Assert.Equal(ToolWindowState.Docked, output.State);
                Assert.Null(settings.DockLayoutKeys);
                settings.Save();
            });
        }

        // A tool window's own menu (Floating, Dockable, Auto Hide, Tabbed Document) on the focused notice window;
        // Reset Layout docks it again.
        [Fact]
        public void AToolWindowFloatsDocksAndAutoHidesUntilReset()
        {
            WellaTo fwk = m_shell.Framework;
            CyToolWindow notices = m_shell.Run(() => fwk.ToolWindows.OfType<NorleNo.Framework.NoticeWindow.CyNoticeWindow>().Single());
            Action<CyCommandID, ToolWindowState> command = (id, state) => m_shell.Run(() =>
            {
                // The menu a right click on the window's tab opens.
                Assert.NotNull(notices.CreateContextMenu());
                notices.Activate(true);
                Assert.True(fwk.RaiseCommand(id));
                Assert.Equal(state, notices.State);
            });
            command(CyCommandIDs.WindowFloating, ToolWindowState.Floating);
            command(CyCommandIDs.WindowDockable, ToolWindowState.Docked);
            command(CyCommandIDs.WindowAutoHide, ToolWindowState.AutoHide);
            // Reset from a tabbed document (it threw, the document group having no side).
            command(CyCommandIDs.WindowTabbedDocument, ToolWindowState.TabbedDocument);
            m_shell.Run(() =>
            {
                Assert.True(fwk.RaiseCommand(WellaTo.ResetLayoutId));
                Assert.Equal(ToolWindowState.Docked, notices.State);
            });
        }

        // Window > New Vertical Tab Group on the first of two files, then Move to Previous Tab
        // Group: the file left behind stays shown in its group (under Mono it was left hidden).
        [Fact]
        public void TabGroupsKeepTheirSelectedFileShown()
        {
            string a = ShellFixture.TempFile("a.c", "int a;\n");
            string b = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(a), "b.c");
            System.IO.File.WriteAllText(b, "int b;\n");
            WellaTo fwk = m_shell.Framework;
            m_shell.Run(() =>
            {
                CyErr err;
                Assert.True(fwk.DocumentManager.OpenFile(a, out err));
                Assert.True(fwk.DocumentManager.OpenFile(b, out err));
                var edA = fwk.DocumentManager.GetOpenDocuments().OfType<CyFileEditor>().Single(d => d.CanonicalName == a);
                var edB = fwk.DocumentManager.GetOpenDocuments().OfType<CyFileEditor>().Single(d => d.CanonicalName == b);
                try
                {
                    edA.Activate();
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowNewVerticalTabGroup));
                    Assert.NotSame(edA.Parent.Parent, edB.Parent.Parent);
                    Assert.True(edA.Visible && edA.Parent.Visible);
                    Assert.True(edB.Visible && edB.Parent.Visible);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowMoveToPreviousTabGroup));
                    Assert.Same(edA.Parent.Parent, edB.Parent.Parent);
                    Assert.True(edA.Visible && edA.Parent.Visible);
                }
                finally
                {
                    fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
                }
            });
        }
    }
}
