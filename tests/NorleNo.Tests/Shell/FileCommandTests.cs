using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.ProjMgmt;
using NorleNo.Framework;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // The File menu on C files in the source editor: new from the template dialog, save as,
    // close, open, save, close all but this (which asks about the changed file), recent files,
    // reload of a file changed on disk when the program is activated again, drop to open.
    [Collection("Shell")]
    public class FileCommandTests
    {
        private readonly ShellFixture m_shell;
        public FileCommandTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>Types the path into the file dialog that the step opens, and accepts it.</summary>
        private void ChooseFile(Action open, string path)
        {
            m_shell.WithDialog(open, f => f.GetType().DeclaringType == typeof(CommonDialog), f =>
            {
                ShellFixture.Descendants(f).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)f.AcceptButton).PerformClick();
            });
        }

        /// <summary>The window system's event on the main window (no window manager runs here).</summary>
        private void Raise(string onEvent, EventArgs e)
        {
            typeof(Form).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(m_shell.Framework.Form, new object[] { e });
        }

        [Fact]
        public void FileMenuOnCFiles()
        {
            string a = ShellFixture.TempFile("a.c", "int a;\n");
            string dir = Path.GetDirectoryName(a);
            string b = Path.Combine(dir, "b.c");
            File.WriteAllText(b, "int b;\n");
            string made = Path.Combine(dir, "made.c");
            WellaTo fwk = m_shell.Framework;
            CyDocumentManager docs = fwk.DocumentManager;
            try
            {
                // File > New > File...: the C file template makes an untitled C file; Save As names it.
                m_shell.WithDialog<CyNewFileDialog>(() => fwk.RaiseCommand(CyCommandIDs.FileNew), dialog =>
                {
                    var table = ShellFixture.Descendants(dialog).OfType<CyTableView<CyTableViewRowSelector>>().Single();
                    table.CurrentCell = table.Rows.SelectMany(g => g.Rows).Single(r => ((CyTableViewTextCell)r.Cells[0]).Text == "C File").Cells[0];
                    dialog.AcceptButton.PerformClick();
                });
                CyFileEditor untitled = m_shell.Run(() => Assert.IsType<CyFileEditor>(docs.GetSelectedDocument()));
                Assert.True(string.IsNullOrEmpty(m_shell.Run(() => untitled.CanonicalName)));
                ChooseFile(() => fwk.RaiseCommand(CyCommandIDs.FileSaveAs), made);
                m_shell.Run(() =>
                {
                    Assert.Equal(made, untitled.CanonicalName);
                    Assert.Equal(untitled.SyntaxEditor.Document.Text, File.ReadAllText(made).Replace("\r\n", "\n"));
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.FileClose));
                    Assert.False(docs.IsOpen(made));
                });

                // File > Open; a change to b is written by File > Save.
                ChooseFile(() => fwk.RaiseCommand(CyCommandIDs.FileOpen), a);
                ChooseFile(() => fwk.RaiseCommand(CyCommandIDs.FileOpen), b);
                CyFileEditor edA = m_shell.Run(() => docs.GetOpenDocuments().OfType<CyFileEditor>().Single(d => d.CanonicalName == a));
                CyFileEditor edB = m_shell.Run(() => Assert.IsType<CyFileEditor>(docs.GetSelectedDocument()));
                m_shell.Run(() =>
                {
                    Assert.Equal(b, edB.CanonicalName);
                    edB.SyntaxEditor.SelectedView.InsertText("int b2;\n");
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.FileSave));
                    Assert.Equal(edB.SyntaxEditor.Document.Text, File.ReadAllText(b).Replace("\r\n", "\n"));
                    Assert.Contains("int b2;", File.ReadAllText(b));
                    edA.SyntaxEditor.SelectedView.InsertText("int a2;\n");
                    Assert.True(edA.IsModified);
                    edB.Activate();
                });

                // Close All But This (on b's tab menu) asks about the changed a: No leaves it as
                // it is on disk.
                Assert.NotNull(m_shell.Run(() => edB.TabContextMenu));
                m_shell.WithDialog<CyFileListDialog>(() => fwk.RaiseCommand(CyCommandIDs.WindowCloseAllButThis),
                    dialog => ShellFixture.Descendants(dialog).OfType<Button>().Single(x => x.DialogResult == DialogResult.No).PerformClick());
                m_shell.Run(() =>
                {
                    Assert.Equal(new[] { b }, docs.GetOpenDocuments().Select(d => d.CanonicalName).Where(n => !string.IsNullOrEmpty(n)).ToArray());
                    Assert.Equal("int a;\n", File.ReadAllText(a));

                    // File > Recent Files lists the files opened, newest first, and opens them.
                    ToolStripMenuItem file = (ToolStripMenuItem)fwk.Form.MainMenuStrip.Items[0];
                    file.ShowDropDown();
                    ToolStripMenuItem recent = file.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Recent &Files");
                    recent.ShowDropDown();
                    ToolStripItem[] items = recent.DropDownItems.Cast<ToolStripItem>().Where(i => i.Text != null && i.Text.EndsWith(".c")).ToArray();
                    Assert.EndsWith("b.c", items[0].Text);
                    items.First(i => i.Text.EndsWith("a.c")).PerformClick();
                    file.HideDropDown();
                    Assert.True(docs.IsOpen(a));
                });
                edA = m_shell.Run(() => docs.GetOpenDocuments().OfType<CyFileEditor>().Single(d => d.CanonicalName == a));

                // Coming back to the program after a changed a on disk: it asks, and reloads it.
                File.WriteAllText(a, "int a3;\n");
                File.SetLastWriteTimeUtc(a, DateTime.UtcNow.AddMinutes(1));
                m_shell.WithDialog<CyReloadFilesDialog>(() => Raise("OnActivated", EventArgs.Empty), dialog => ((Button)dialog.AcceptButton).PerformClick());
                Assert.Equal("int a3;\n", m_shell.Run(() => edA.SyntaxEditor.Document.Text));

                // A file dropped on the main window opens.
                Assert.True(m_shell.Run(() => fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments)));
                m_shell.Pump();
                m_shell.Run(() =>
                {
                    Assert.True(fwk.Form.AllowDrop);
                    Raise("OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { a }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                    Assert.True(docs.IsOpen(a));
                });
            }
            finally
            {
                m_shell.Run(() =>
                {
                    foreach (CyFileEditor ed in docs.GetOpenDocuments().OfType<CyFileEditor>())
                        ed.SyntaxEditor.Document.Modified = false;
                    fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
                });
            }
        }

        // Save As of a sheet template to a path too long to be made canonical writes nothing: it
        // gives the error, and the document keeps its name (it gave Ok).
        [Fact]
        public void SaveAsToAPathThatCannotBeMadeCanonicalGivesTheError()
        {
            string sheet = ShellFixture.TempFile("s.cysheet", "");
            File.Copy(Path.Combine(m_shell.App.InstallLocation, "templates", "sheets", "Default.cysheet"), sheet, true);
            string target = Path.Combine(Path.GetDirectoryName(sheet), new string('d', 200), new string('n', 60) + ".cysheet");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            CyDocumentManager docs = m_shell.Framework.DocumentManager;
            try
            {
                m_shell.Run(() =>
                {
                    CyErr openErr;
                    Assert.True(docs.OpenFile(sheet, out openErr), openErr?.Message);
                    ICyDocument doc = docs.GetOpenDocuments().Single(d => d.CanonicalName == sheet);
                    Assert.True(doc.SaveAs(new NorleNo.JalneMex.CyAutoFwkSaveAsInfo { FileName = target }).IsNotOk);
                    Assert.Equal(sheet, doc.CanonicalName);
                    Assert.False(File.Exists(target));
                });
            }
            finally
            {
                m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments));
            }
        }

        /// <summary>Gives the main window the keyboard, then clicks the screen point the step gives.</summary>
        private void Click(Func<System.Drawing.Point> at)
        {
            // DesignUi places the main window first: the point is taken where the window then is.
            var ui = new Design.DesignUi(m_shell);
            System.Drawing.Point p = m_shell.Run(at);
            ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => m_shell.Framework.Form.Handle).ToString());
            ui.Click(p);
        }

        // With two C files open, a click on the first one's tab gives it the keyboard: QQ and Ctrl+S
        // reach the file (they went nowhere until a click into the text).
        [Fact]
        public void AClickOnADocumentTabGivesItTheKeyboard()
        {
            string a = ShellFixture.TempFile("a.c", "int a;\n");
            try
            {
                CyFileEditor edA = m_shell.Run(() => Editor.EditorDocumentTests.Open(m_shell.Framework, a));
                m_shell.Run(() => Editor.EditorDocumentTests.Open(m_shell.Framework, ShellFixture.TempFile("b.c", "int b;\n")));
                Click(() =>
                {
                    var tabs = (TabControl)edA.Parent.Parent;
                    var tab = tabs.GetTabRect(tabs.TabPages.IndexOf((TabPage)edA.Parent));
                    return tabs.PointToScreen(new System.Drawing.Point(tab.X + tab.Width / 2, tab.Y + tab.Height / 2));
                });
                // The keys once the text has the keyboard: a Shift pressed while the focus still moves is lost (qQ).
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => edA.SyntaxEditor.ContainsFocus));
                ShellFixture.Type("QQ");
                // Ctrl+S once the program's idle pass has enabled File > Save for the changed file.
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => edA.IsModified && m_shell.Framework.GetCommand(CyCommandIDs.FileSave).Enabled));
                ShellFixture.Key("ctrl+s");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => File.ReadAllText(a) == "QQint a;\n"), m_shell.Run(() => edA.SyntaxEditor.Document.Text));
            }
            finally
            {
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        // Three C files opened with File > Open, a click in c.c's text, Ctrl+F4: b.c comes to the
        // front with the keyboard, abc goes into it (it went nowhere: the focus was left on the tab strip).
        [Fact]
        public void AfterCtrlF4TheNextFileTakesTheKeys()
        {
            string a = ShellFixture.TempFile("a.c", "int a;\n"), b = Path.Combine(Path.GetDirectoryName(a), "b.c"), c = Path.Combine(Path.GetDirectoryName(a), "c.c");
            File.WriteAllText(b, "int b;\n");
            File.WriteAllText(c, "int c;\n");
            try
            {
                foreach (string file in new[] { a, b, c }) ChooseFile(() => m_shell.Framework.RaiseCommand(CyCommandIDs.FileOpen), file);
                var edB = m_shell.Run(() => m_shell.Framework.DocumentManager.GetOpenDocuments().OfType<CyFileEditor>().Single(d => d.CanonicalName == b));
                Click(() => { var edC = (CyFileEditor)m_shell.Framework.DocumentManager.GetSelectedDocument(); return edC.PointToScreen(new System.Drawing.Point(edC.Width / 2, edC.Height / 2)); });
                ShellFixture.Key("ctrl+F4");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => m_shell.Framework.DocumentManager.GetSelectedDocument() == edB));
                ShellFixture.Xdo("type", "--delay", "60", "abc");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => edB.SyntaxEditor.Document.Text.Contains("abc")), m_shell.Run(() => edB.SyntaxEditor.Document.Text));
            }
            finally
            {
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        // With more files open than their tab strip shows, a click on the first tab shown gives its
        // file the keyboard (it went to a file scrolled out, whose tab Mono leaves under the shown one).
        [Fact]
        public void AClickOnATabOfAScrolledStripActsOnThatTabsFile()
        {
            CyFileEditor[] eds = Enumerable.Range(0, 8).Select(i => m_shell.Run(() =>
                Editor.EditorDocumentTests.Open(m_shell.Framework, ShellFixture.TempFile(i + new string('x', 20) + ".c", "int a;\n")))).ToArray();
            try
            {
                var tabs = m_shell.Run(() => (TabControl)eds[0].Parent.Parent);
                // The first tab Mono draws.
                int shown = m_shell.Run(() => (int)typeof(TabControl).GetProperty("SliderPos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tabs));
                Assert.True(shown > 0);
                var clicked = m_shell.Run(() => (CyFileEditor)tabs.TabPages[shown].Controls[0]);
                System.Drawing.Point p = m_shell.Run(() => tabs.PointToScreen(tabs.GetTabRect(shown).Location + new System.Drawing.Size(20, 10)));
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => m_shell.Framework.Form.Handle).ToString());
                // Without Click's pause on the tab: after it the click did not reach the tab strip.
                ShellFixture.Xdo("mousemove", p.X.ToString(), p.Y.ToString(), "click", "1");
                // The keys once the text has the keyboard: a Shift pressed while the focus still moves is lost (qQ).
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => clicked.SyntaxEditor.ContainsFocus));
                ShellFixture.Type("QQ");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => clicked.SyntaxEditor.Document.Text.Contains("QQ")));
                // Scrolled to the end with the right arrow, the selected tab is scrolled out too (Mono leaves it at the
                // left edge): a middle click on the tab shown closes that tab's file, not the selected one.
                int last = m_shell.Run(() => { clicked.SyntaxEditor.Document.Modified = false; return tabs.TabCount - 1; });
                var next = m_shell.Run(() => tabs.TabPages[last].Controls[0]);
                p = m_shell.Run(() => tabs.PointToScreen(((System.Drawing.Rectangle)typeof(TabControl).GetProperty("RightScrollButtonArea", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tabs)).Location + new System.Drawing.Size(4, 4)));
                ShellFixture.Xdo("mousemove", p.X.ToString(), p.Y.ToString(), "click", "--repeat", last.ToString(), "--delay", "150", "1");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => tabs.GetTabRect(last).X < 20));
                p = m_shell.Run(() => tabs.PointToScreen(tabs.GetTabRect(last).Location + new System.Drawing.Size(20, 10)));
                ShellFixture.Xdo("mousemove", p.X.ToString(), p.Y.ToString(), "click", "2");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => tabs.TabCount == last));
                Assert.True(m_shell.Run(() => next.Parent == null && clicked.Parent != null));
                // A click of any button on the left arrow, over the last tabs shown, only scrolls the strip back to
                // its first tab (it closed, selected or opened the menu of the tab under it).
                p = m_shell.Run(() => tabs.PointToScreen(((System.Drawing.Rectangle)typeof(TabControl).GetProperty("LeftScrollButtonArea", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tabs)).Location + new System.Drawing.Size(4, 4)));
                ShellFixture.Xdo("mousemove", p.X.ToString(), p.Y.ToString(), "click", "--repeat", last.ToString(), "--delay", "150", "1");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => (int)typeof(TabControl).GetProperty("SliderPos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tabs) == 0));
                ShellFixture.Xdo("click", "2", "sleep", "0.5", "click", "3", "sleep", "1");
                Assert.True(m_shell.Run(() => tabs.TabCount == last && tabs.SelectedTab == clicked.Parent && !clicked.TabContextMenu.IsOpen));
            }
            finally
            {
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, IntPtr[] data, int count);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern int XDeleteProperty(IntPtr display, IntPtr window, IntPtr property);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// What a window manager does as a click goes into a window that is not the active one (the
        /// tests' display runs none): it names the window the active one on the root window, and the
        /// program activates its form. The name is then taken away again, as before.
        /// </summary>
        internal static void WindowManagerActivates(ShellFixture shell, Form form)
        {
            bool activated = false;
            EventHandler done = (sender, e) => activated = true;
            IntPtr window = shell.Run(() => { form.Activated += done; return form.Handle; });
            IntPtr display = XOpenDisplay(null), root = XDefaultRootWindow(display), active = XInternAtom(display, "_NET_ACTIVE_WINDOW", false);
            XChangeProperty(display, root, active, (IntPtr)33 /* WINDOW */, 32, 0, new[] { window }, 1);
            XFlush(display);
            Assert.True(Editor.EditorDocumentTests.WaitFor(shell, () => activated));
            shell.Run(() => form.Activated -= done);
            XDeleteProperty(display, root, active);
            XCloseDisplay(display);
        }

        // Edit > Replace, abc into Find what, a click into Replace with, XYZ: the first click into a box
        // of the floating tool window puts the caret there (XYZ went into Find what: the window, selected
        // again as its form was activated, selected its first box).
        [Fact]
        public void TheFirstClickIntoABoxOfAToolWindowFocusesIt()
        {
            WellaTo fwk = m_shell.Framework;
            var replace = m_shell.Run(() =>
            {
                Editor.EditorDocumentTests.Open(fwk, ShellFixture.TempFile("f.c", "int f;\n"));
                Assert.True(fwk.RaiseCommand(CyCommandIDs.EditReplace));
                return fwk.ToolWindows.OfType<NorleNo.Framework.FindReplace.CyFindReplaceToolwindow>().Single();
            });
            Func<string, ComboBox> box = name => ShellFixture.Descendants(replace).OfType<ComboBox>().Single(c => c.Name == name);
            try
            {
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => fwk.Form.Handle).ToString());
                ShellFixture.Xdo("type", "--delay", "60", "abc");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => box("m_findComboBox").Text == "abc"));
                Click(() => box("m_replaceComboBox").PointToScreen(new System.Drawing.Point(10, box("m_replaceComboBox").Height / 2)));
                WindowManagerActivates(m_shell, m_shell.Run(() => replace.FindForm()));
                ShellFixture.Type("XYZ");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => box("m_replaceComboBox").Text == "XYZ"));
                Assert.Equal("abc", m_shell.Run(() => box("m_findComboBox").Text));
            }
            finally
            {
                m_shell.Run(() => replace.Close());
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        /// <summary>File > Exit, each question answered by the button named; gives the number asked.</summary>
        private int Exit(string answer)
        {
            int asked = 0;
            Form last = null;
            IAsyncResult exit = m_shell.Framework.Form.BeginInvoke(new Action(() => m_shell.Framework.RaiseCommand(CyCommandIDs.FileExit)));
            while (!exit.AsyncWaitHandle.WaitOne(100))
                m_shell.Run(() =>
                {
                    Form question = Application.OpenForms.OfType<CyFileListDialog>().FirstOrDefault(f => f.Visible && f != last);
                    if (question == null)
                        return;
                    asked++;
                    last = question;
                    ShellFixture.Descendants(question).OfType<Button>().Single(b => b.Text.Replace("&", "") == answer).PerformClick();
                });
            m_shell.Framework.Form.EndInvoke(exit);
            return asked;
        }

        // File > Exit asks once about the changed files, a changed C file of the open workspace among
        // them: No closes the workspace leaving the file as it is on disk (its close asked again);
        // Cancel keeps the program.
        [Fact]
        public void ExitAsksOnceAboutChangedFiles()
        {
            string loose = ShellFixture.TempFile("loose.c", "int l;\n");
            string prj = Path.Combine(Path.GetDirectoryName(loose), "EmptyDesign.cydsn");
            string example = Path.Combine(m_shell.Run(() => CyApp.GetCurrentApp().InstallLocation), "examples", "sampleprojects", "EmptyDesign", "EmptyDesign.cydsn");
            foreach (string file in Directory.GetFiles(example, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(prj + file.Substring(example.Length)));
                File.Copy(file, prj + file.Substring(example.Length));
            }
            string main = Path.Combine(prj, "main.c");
            string text = File.ReadAllText(main);
            WellaTo fwk = m_shell.Framework;
            CyDocumentManager docs = fwk.DocumentManager;
            // The shared program must go on: after the program's own closing steps its window stays.
            FormClosingEventHandler stay = (sender, e) => e.Cancel = true;
            fwk.Form.FormClosing += stay;
            try
            {
                ChooseFile(() => fwk.RaiseCommand(CyPrjMgr.OpenWkspId), Path.Combine(prj, "EmptyDesign.cyprj"));
                ChooseFile(() => fwk.RaiseCommand(CyCommandIDs.FileOpen), main);
                ChooseFile(() => fwk.RaiseCommand(CyCommandIDs.FileOpen), loose);
                m_shell.Run(() =>
                {
                    Assert.NotNull(CyPrjMgr.GetAppPlugin().CurrentWrkspc);
                    foreach (CyFileEditor ed in docs.GetOpenDocuments().OfType<CyFileEditor>())
                        ed.SyntaxEditor.SelectedView.InsertText("int x;\n");
                });
                Assert.Equal(1, Exit("No"));
                Assert.Null(m_shell.Run(() => CyPrjMgr.GetAppPlugin().CurrentWrkspc));
                Assert.Equal(text, File.ReadAllText(main));
                Assert.Equal(1, Exit("Cancel"));
                Assert.False(m_shell.Run(() => fwk.IsClosing || !docs.IsOpen(loose)));
            }
            finally
            {
                fwk.Form.FormClosing -= stay;
                m_shell.Run(() =>
                {
                    foreach (CyFileEditor ed in docs.GetOpenDocuments().OfType<CyFileEditor>())
                        ed.SyntaxEditor.Document.Modified = false;
                    fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
                });
            }
        }
    }
}
