using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Framework;
using NorleNo.Framework.Properties;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // Window > Auto Hide All and Reset Layout, a perspective of its own, the layout kept in the
    // settings for the next start; a tool window floated, docked, auto-hidden and reset.
    [Collection("Shell")]
    public class WindowLayoutTests : Projects.ProjectSteps
    {
        private readonly ShellFixture m_shell;
        public WindowLayoutTests(ShellFixture shell) : base(shell)
        {
            m_shell = shell;
        }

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

        // Workspace Explorer left floating shows at the next start, which loads the layout the
        // program saved before its main window is shown (it stayed hidden until View > Workspace Explorer),
        // above the main window: that start runs on a display of its own with a window manager (the tests'
        // display has none), which stacked the main window over it (it was shown before the main window).
        [Fact]
        public void AFloatingToolWindowShowsAgainAtTheNextStart()
        {
            WellaTo fwk = m_shell.Framework;
            try
            {
                m_shell.Run(() =>
                {
                    // Floating of the menu a right click on the window's tab opens.
                    CyToolWindow explorer = fwk.ToolWindows.OfType<CyExplorerWindow>().Single();
                    Assert.NotNull(explorer.CreateContextMenu());
                    explorer.Activate(true);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowFloating));
                    fwk.UnitTestForceSaveOfLayoutInfo();
                });
                string bin = Path.GetDirectoryName(typeof(ShellFixture).Assembly.Location);
                using (Process xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1400x900x24") { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    string display = ":" + xvfb.StandardOutput.ReadLine();
                    Func<string, string, bool, Process> start = (file, args, output) =>
                    {
                        var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = output };
                        info.EnvironmentVariables["DISPLAY"] = display;
                        return Process.Start(info);
                    };
                    Func<string, string> xprop = args => { using (Process p = start("xprop", args, true)) return p.StandardOutput.ReadToEnd(); };
                    using (Process wm = start("openbox", "", false))
                    {
                        while (!xprop("-root _NET_SUPPORTING_WM_CHECK").Contains("#") && !wm.HasExited)
                            System.Threading.Thread.Sleep(100);
                        Process program = start("mono", string.Format("\"{0}\" -f \"{1}\"",
                            Path.Combine(bin, "NorleNo.exe"), Path.Combine(m_shell.Root, "install", "conf", "NorleNo.exe.plugins")), false);
                        try
                        {
                            // Bottom first: the windows' names, until the main window and the floating window are both shown.
                            string[] names = { };
                            Func<string, int> index = name => Array.FindIndex(names, n => n.Contains(name));
                            DateTime end = DateTime.Now.AddSeconds(120);
                            while ((index("\"Workspace Explorer\"") < 0 || index("PrivoNo Creator") < 0) && DateTime.Now < end && !program.HasExited)
                            {
                                System.Threading.Thread.Sleep(500);
                                names = Regex.Matches(xprop("-root _NET_CLIENT_LIST_STACKING"), "0x[0-9a-f]+").Cast<Match>().Select(m => xprop("-id " + m.Value + " WM_NAME")).ToArray();
                            }
                            Assert.True(index("\"Workspace Explorer\"") > index("PrivoNo Creator"), string.Join(" ", names));
                        }
                        finally
                        {
                            foreach (Process p in new[] { program, wm, xvfb })
                            {
                                if (!p.HasExited) p.Kill();
                                p.WaitForExit();
                            }
                        }
                    }
                }
            }
            finally
            {
                m_shell.Run(() =>
                {
                    Assert.True(fwk.RaiseCommand(WellaTo.ResetLayoutId));
                    CyApp.AquireSettings<BrisaTorSettings>().Save();
                });
            }
        }

        // An auto-hidden window opened by a click on its strip tab closes on a click in a document
        // (it stayed open: it never had the focus it closes on losing), and keys then go into the
        // document (they were lost: the window left the flyout while the focus moved).
        [Fact]
        public void AFlyoutOpenedFromItsStripClosesOnAClickInADocumentThatThenTakesKeys()
        {
            string file = ShellFixture.TempFile("flyout.c", "int a;\n");
            WellaTo fwk = m_shell.Framework;
            CyToolWindow output = m_shell.Run(() => fwk.ToolWindows.OfType<CyOutputToolWindow>().Single());
            Func<bool> open = () => output.FindForm() != null && output.Visible;
            Action<Func<Point>> click = at =>
            {
                Point p = m_shell.Run(at);
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => fwk.Form.Handle).ToString());
                ShellFixture.Xdo("mousemove", p.X.ToString(), p.Y.ToString(), "click", "1");
            };
            try
            {
                m_shell.Run(() =>
                {
                    CyErr err;
                    Assert.True(fwk.DocumentManager.OpenFile(file, out err));
                    // Auto Hide of the menu a right click on the window's tab opens.
                    Assert.NotNull(output.CreateContextMenu());
                    output.Activate(true);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowAutoHide));
                    Assert.False(open());
                });
                click(() =>
                {
                    ToolStrip strip = ShellFixture.Descendants(fwk.Form).OfType<ToolStrip>().Single(s => s.Items.Cast<ToolStripItem>().Any(i => i.Tag == output));
                    Rectangle tab = strip.Items.Cast<ToolStripItem>().Single(i => i.Tag == output).Bounds;
                    return strip.PointToScreen(new Point(tab.X + tab.Width / 2, tab.Y + tab.Height / 2));
                });
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, open));
                click(() =>
                {
                    Control editor = fwk.DocumentManager.GetOpenDocuments().OfType<CyFileEditor>().Single(d => d.CanonicalName == file);
                    return editor.PointToScreen(new Point(editor.Width / 2, editor.Height / 4));
                });
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => !open()));
                ShellFixture.Xdo("type", "--delay", "60", "xyz");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => fwk.DocumentManager.GetOpenDocuments().OfType<CyFileEditor>().Single(d => d.CanonicalName == file).SyntaxEditor.Document.Text.Contains("xyz")));
            }
            finally
            {
                Editor.EditorDocumentTests.CloseAll(m_shell);
                m_shell.Run(() => Assert.True(fwk.RaiseCommand(WellaTo.ResetLayoutId)));
            }
        }

        // A click in the Workspace Explorer, Auto Hide of its tab's menu, a click in b.c's text: zz goes
        // into b.c (it went nowhere, Alt+F too: the explorer left the form with the focus).
        [Fact]
        public void AfterAutoHideOfTheFocusedToolWindowAClickInADocumentTakesKeys()
        {
            WellaTo fwk = m_shell.Framework;
            var ui = new Design.DesignUi(m_shell);
            try
            {
                CyFileEditor edB = m_shell.Run(() => Editor.EditorDocumentTests.Open(fwk, ShellFixture.TempFile("b.c", "int b;\n")));
                // Earlier tests may leave another window (the Resource Meter) in front of the explorer in its group, the
                // explorer's tab scrolled out of its strip: it is brought to the front first, as a click on its tab does.
                CyToolWindow explorer = m_shell.Run(() => { var w = fwk.ToolWindows.OfType<CyExplorerWindow>().Single(); w.Activate(false); return w; });
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => fwk.Form.Handle).ToString());
                ui.Click(m_shell.Run(() => explorer.PointToScreen(new Point(explorer.Width / 2, explorer.Height / 3))));
                ui.Click(m_shell.Run(() =>
                {
                    var tabs = (TabControl)explorer.Parent.Parent;
                    Rectangle tab = tabs.GetTabRect(tabs.TabPages.IndexOf((TabPage)explorer.Parent));
                    return tabs.PointToScreen(new Point(tab.X + tab.Width / 2, tab.Y + tab.Height / 2));
                }), 1, 3);
                ui.ClickMenuItem("Auto Hide");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => explorer.State == ToolWindowState.AutoHide));
                ui.Click(m_shell.Run(() => edB.PointToScreen(new Point(edB.Width / 2, edB.Height / 2))));
                ShellFixture.Xdo("type", "--delay", "60", "zz");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => edB.SyntaxEditor.Document.Text.Contains("zz")), m_shell.Run(() => edB.SyntaxEditor.Document.Text));
            }
            finally
            {
                Editor.EditorDocumentTests.CloseAll(m_shell);
                m_shell.Run(() => Assert.True(fwk.RaiseCommand(WellaTo.ResetLayoutId)));
            }
        }

        // Window > Auto Hide All with the focus in the Workspace Explorer, a click in b.c's text: zz goes into b.c (it went
        // nowhere: hiding the Notice List gave its tab strip the focus, which left the form with the Code Explorer).
        [Fact]
        public void AfterAutoHideAllAClickInADocumentTakesKeys()
        {
            WellaTo fwk = m_shell.Framework;
            var ui = new Design.DesignUi(m_shell);
            try
            {
                CyFileEditor edB = m_shell.Run(() => Editor.EditorDocumentTests.Open(fwk, ShellFixture.TempFile("b.c", "int b;\n")));
                // Earlier tests may leave another window (the Resource Meter) in front of the explorer in its group, the
                // explorer's tab scrolled out of its strip: it is brought to the front first, as a click on its tab does.
                CyToolWindow explorer = m_shell.Run(() => { var w = fwk.ToolWindows.OfType<CyExplorerWindow>().Single(); w.Activate(false); return w; });
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => fwk.Form.Handle).ToString());
                ui.Click(m_shell.Run(() => explorer.PointToScreen(new Point(explorer.Width / 2, explorer.Height / 3))));
                ui.Click(m_shell.Run(() =>
                {
                    Rectangle menu = fwk.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text.Replace("&", "") == "Window").Bounds;
                    return fwk.Form.MainMenuStrip.PointToScreen(new Point(menu.X + menu.Width / 2, menu.Y + menu.Height / 2));
                }));
                ui.ClickMenuItem("Auto Hide All");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => explorer.State == ToolWindowState.AutoHide));
                ui.Click(m_shell.Run(() => edB.PointToScreen(new Point(edB.Width / 2, edB.Height / 2))));
                ShellFixture.Xdo("type", "--delay", "60", "zz");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => edB.SyntaxEditor.Document.Text.Contains("zz")), m_shell.Run(() => edB.SyntaxEditor.Document.Text));
            }
            finally
            {
                Editor.EditorDocumentTests.CloseAll(m_shell);
                m_shell.Run(() => Assert.True(fwk.RaiseCommand(WellaTo.ResetLayoutId)));
            }
        }

        // Window > Reset Layout with a 2,000-line file open sizes the tool bars' panels of the form (each
        // size lays the form out, the editor too) a few times: it was once per tool bar change, for minutes.
        [Fact]
        public void ResetLayoutWithALongFileOpenSizesTheBarsFewTimes()
        {
            string file = ShellFixture.TempFile("long.c", string.Concat(Enumerable.Range(0, 2000).Select(i => "int v" + i + " = " + i + ";\n")));
            WellaTo fwk = m_shell.Framework;
            int sized = 0;
            try
            {
                m_shell.Run(() =>
                {
                    Editor.EditorDocumentTests.Open(fwk, file);
                    foreach (ToolStripPanel panel in fwk.Form.Controls.OfType<ToolStripPanel>())
                        panel.SizeChanged += (s, e) => sized++;
                });
                Editor.EditorDocumentTests.Menu(m_shell, "&Window", "&Reset Layout");
                m_shell.Pump();
                Assert.InRange(sized, 0, 2);
            }
            finally
            {
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        // Window > Reset Layout with a 2,000-line file open sizes the file's editor a
        // few times: each tool window closed and docked again showed or hid a side of the dock
        // layout, which laid the form out and measured every line of the file again, for ~19 s.
        [Fact]
        public void ResetLayoutWithALongFileOpenSizesItsEditorFewTimes()
        {
            string file = ShellFixture.TempFile("f2000.c", string.Concat(Enumerable.Range(0, 2000).Select(i => "int v" + i + " = " + i + "; /* n */\n")));
            WellaTo fwk = m_shell.Framework;
            int sized = 0;
            try
            {
                m_shell.Run(() => ShellFixture.Descendants(Editor.EditorDocumentTests.Open(fwk, file).SyntaxEditor).OfType<RichTextBox>().Single().SizeChanged += (s, e) => sized++);
                Editor.EditorDocumentTests.Menu(m_shell, "&Window", "&Reset Layout");
                m_shell.Pump();
                Assert.InRange(sized, 0, 2);
            }
            finally
            {
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        // Window > Reset Layout draws the finished layout once: the screen keeps what it showed
        // until the reset is done. Under Mono the tool windows closed and docked again one by one showed for about
        // a second (each window moved took its pixels along, each tab group repainted itself at once) stacked
        // copies of the Workspace Explorer at the left, the debug windows at the bottom, the menu bar twice. The
        // left side is looked at: the reset first disables every command, and Mono repaints a combo box disabled
        // at once (those of the Output and Notice List windows).
        [Fact]
        public void ResetLayoutShowsNoHalfBuiltLayout()
        {
            WellaTo fwk = m_shell.Framework;
            m_shell.Run(() => fwk.Form.Invalidate(true));
            System.Threading.Thread.Sleep(500);
            m_shell.Pump();
            m_shell.Run(() =>
            {
                // the side that holds the Workspace Explorer (its tab group's panel)
                Control side = fwk.ToolWindows.OfType<ToolWindow>().Single(w => w.TabText == "Workspace Explorer").Parent.Parent.Parent;
                Rectangle area = side.RectangleToScreen(side.ClientRectangle);
                byte[] before = Screen(area);
                Assert.True(fwk.RaiseCommand(WellaTo.ResetLayoutId));
                Assert.Equal(before, Screen(area));
            });
            m_shell.Pump();
        }

        /// <summary>The pixels of the screen in the area (cut from xwd's dump of the screen).</summary>
        internal static byte[] Screen(Rectangle area)
        {
            var info = new ProcessStartInfo("xwd", "-silent -root") { UseShellExecute = false, RedirectStandardOutput = true };
            byte[] d;
            using (var p = Process.Start(info))
            using (var dump = new MemoryStream())
            {
                p.StandardOutput.BaseStream.CopyTo(dump);
                Assert.True(p.WaitForExit(20000));
                d = dump.ToArray();
            }
            // the header's fields are 32-bit big-endian: its size, ..., bits per pixel, bytes per line, ..., colours
            Func<int, int> field = i => d[i * 4] << 24 | d[i * 4 + 1] << 16 | d[i * 4 + 2] << 8 | d[i * 4 + 3];
            int start = field(0) + field(19) * 12, line = field(12), bytes = field(11) / 8;
            var pixels = new MemoryStream();
            for (int y = area.Top; y < area.Bottom; y++) pixels.Write(d, start + y * line + area.Left * bytes, area.Width * bytes);
            return pixels.ToArray();
        }

        // A workspace folder copied elsewhere opens with its documents and the Start Page in
        // one group, its TopDesign selected; the saved layout names the documents by their old paths, and only the
        // Start Page, which it names too, went to a new group of its own.
        [Fact]
        public void AWorkspaceCopiedElsewhereOpensWithItsDocumentsInOneGroup()
        {
            string dir = NewFolder("layout"), copy = NewFolder("layout-copy");
            try
            {
                Shell.Run(() => NorleNo.Branding.CyStartPagePlugin.GetAppPlugin().Show());
                NewDesignProject(dir, "Layout");
                CloseWorkspace();
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(copy + file.Substring(dir.Length)));
                    File.Copy(file, copy + file.Substring(dir.Length));
                }
                Shell.Run(() =>
                {
                    Assert.True(PrjMgr.OpenItem(Path.Combine(copy, "Layout", "Layout.cywrk")));
                    Assert.Single(Fwk.DockManager.DockManager.ActiveDocuments.Cast<Control>().Select(w => w.Parent.Parent).Distinct());
                    Assert.EndsWith("TopDesign.cysch", Fwk.SelectedDocument.CanonicalName);
                });
            }
            finally
            {
                CloseWorkspace();
            }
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

        // Move to Next Tab Group of a tab's menu (a right click on b.c's tab, a.c selected)
        // moves b.c; it moved the selected a.c.
        [Fact]
        public void MoveToNextTabGroupOfATabsMenuMovesThatTabsFile()
        {
            WellaTo fwk = m_shell.Framework;
            CyFileEditor[] eds = new[] { "a.c", "b.c", "c.c" }.Select(n => m_shell.Run(() => Editor.EditorDocumentTests.Open(fwk, ShellFixture.TempFile(n, "int a;\n")))).ToArray();
            try
            {
                // c.c in a group of its own, a.c selected in the first.
                Control first = m_shell.Run(() =>
                {
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowNewVerticalTabGroup));
                    eds[0].Activate();
                    return eds[0].Parent.Parent;
                });
                Point p = m_shell.Run(() => first.PointToScreen(((TabControl)first).GetTabRect(((TabControl)first).TabPages.IndexOf((TabPage)eds[1].Parent)).Location + new Size(20, 10)));
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => fwk.Form.Handle).ToString());
                ShellFixture.Xdo("mousemove", p.X.ToString(), p.Y.ToString(), "click", "3");
                ToolStrip menu = null;
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => (menu = (ToolStrip)typeof(ActiproSoftware.UIStudio.Bar.PopupMenu).GetField("m_strip",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(eds[1].TabContextMenu)) != null && menu.Visible));
                ToolStripItem move = m_shell.Run(() => menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Move to Ne&xt Tab Group"));
                p = m_shell.Run(() => menu.PointToScreen(new Point(move.Bounds.X + move.Bounds.Width / 2, move.Bounds.Y + move.Bounds.Height / 2)));
                ShellFixture.Xdo("mousemove", p.X.ToString(), p.Y.ToString(), "click", "1");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => !menu.Visible));
                Assert.Same(first, m_shell.Run(() => eds[0].Parent.Parent));
                Assert.Same(m_shell.Run(() => eds[2].Parent.Parent), m_shell.Run(() => eds[1].Parent.Parent));
            }
            finally
            {
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        // The tree view of the explorers in a window of its own: a label edit that its listener
        // cancels completes, and the next edit ended without a name (Escape) still asks the
        // listener; the top node of a tree not scrolled is its first node.
        private void InTree(Action<CyTreeView, CyTableViewBase> test)
        {
            m_shell.Run(() =>
            {
                using (var form = new Form { ShowInTaskbar = false, Height = 120 })
                {
                    var tree = new CyTreeView { Dock = DockStyle.Fill };
                    for (int i = 0; i < 20; i++) tree.Nodes.Add("n" + i).LabelEdit = true;
                    form.Controls.Add(tree);
                    form.Show();
                    test(tree, tree.Controls.OfType<CyTableViewBase>().Single());
                }
            });
        }

        [Fact]
        public void ATreeLabelEditCanceledByItsListenerCompletesAndTheNextEditEndIsAsked()
        {
            InTree((tree, rows) =>
            {
                var labels = new System.Collections.Generic.List<string>();
                int completed = 0;
                tree.AfterLabelEdit += (s, e) => { labels.Add(e.Label); e.LabelEditResult = CyNodeLabelEditResult.Cancel; };
                tree.AfterLabelEditComplete += (s, e) => completed++;
                CyTreeNode node = tree.Nodes.First();
                node.BeginEdit();
                rows.EditingPanel.Controls.OfType<TextBox>().Single().Text = "b";
                rows.EndEdit();
                Assert.Equal(1, completed);
                node.BeginEdit();
                rows.CancelEdit();
                Assert.Equal(new[] { "b", null }, labels);
                Assert.Equal(2, completed);
            });
        }

        [Fact]
        public void TopNodeOfATreeIsItsFirstShownNode()
        {
            InTree((tree, rows) =>
            {
                Assert.Same(tree.Nodes.First(), tree.TopNode);
                tree.TopNode = tree.Nodes.ElementAt(5);
                Assert.Same(tree.Nodes.ElementAt(5), tree.TopNode);
            });
        }
    }
}
