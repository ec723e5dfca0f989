using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // Edit > Find and Replace > Find in Files over a folder lists the matches in Find Results 1;
    // Replace in Files changes the files on disk.
    [Collection("Shell")]
    public class FindInFilesTests
    {
        private readonly ShellFixture m_shell;
        public FindInFilesTests(ShellFixture shell) { m_shell = shell; }

        private string[] RunRequest(CyFindReplaceState state, CyFindReplaceOperation operation, string dir, string replacement,
            string search = "needle", CyFindReplaceUseType use = CyFindReplaceUseType.LITERAL,
            CyFindReplaceResultOptions options = CyFindReplaceResultOptions.RESULT_WINDOW_1)
        {
            WellaTo fwk = m_shell.Framework;
            m_shell.Run(() =>
            {
                CyFindResultsToolWindow results = fwk.FindReplaceManager.GetResultsWindow(CyFindReplaceMgr.RESULT_WINDOW_1_ID);
                results.Clear();
                CyFindReplaceRequest request = CyFindReplaceRequest.CreateRequest(state, CyFindReplaceSearchOptions.MATCH_CASE,
                    use, operation, search, replacement, "*.txt",
                    new CyDirectoryFindReplaceScope(fwk.DocumentManager, dir), options);
                Assert.NotNull(request);
                fwk.FindReplaceManager.ProcessRequest(request);
            });
            return Results();
        }

        private string[] Results()
        {
            WellaTo fwk = m_shell.Framework;
            string[] lines = null;
            for (int i = 0; i < 200; i++)
            {
                Thread.Sleep(50);
                lines = m_shell.Run(() => fwk.FindReplaceManager.GetResultsWindow(CyFindReplaceMgr.RESULT_WINDOW_1_ID).Lines.ToArray());
                if (lines.Any(l => l.StartsWith("Total files searched")))
                    break;
            }
            return lines;
        }

        [Fact]
        public void FindInFilesListsMatchesAndReplaceInFilesChangesThem()
        {
            string a = ShellFixture.TempFile("a.txt", "a needle\nno\nNeedle\n");
            string dir = Path.GetDirectoryName(a);
            File.WriteAllText(Path.Combine(dir, "b.txt"), "needle and needle\n");
            File.WriteAllText(Path.Combine(dir, "c.log"), "needle\n");

            Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandIDs.EditFindInFiles)));
            string[] found = RunRequest(CyFindReplaceState.FIND_IN_FILES, CyFindReplaceOperation.FIND_ALL, dir, null);
            // One result per match (case matters), only the .txt files are searched.
            Assert.Contains("Matches found: 3", found);
            Assert.Contains("Total files searched: 2", found);
            Assert.Contains(a + " - (Line 1): a needle", found);
            Assert.DoesNotContain(found, l => l.Contains("c.log"));

            RunRequest(CyFindReplaceState.REPLACE_IN_FILES, CyFindReplaceOperation.REPLACE_ALL, dir, "pin");
            // The box that tells how many were replaced is closed (left open, it holds the main window).
            m_shell.WithDialog(() => { }, f => f.Text == "Find and Replace", f => f.Close());
            Assert.Equal("a pin\nno\nNeedle\n", File.ReadAllText(a));
            Assert.Equal("pin and pin\n", File.ReadAllText(Path.Combine(dir, "b.txt")));
            Assert.Equal("needle\n", File.ReadAllText(Path.Combine(dir, "c.log")));
        }

        // Find All a:bb with regular expressions: :b is a space or a tab, so "a|b" is no match (it was).
        [Fact]
        public void FindAllSpaceOrTabDoesNotMatchAPipe()
        {
            string a = ShellFixture.TempFile("pipe.txt", "a|b\na b\na\tb\n");
            string[] found = RunRequest(CyFindReplaceState.FIND_IN_FILES, CyFindReplaceOperation.FIND_ALL, Path.GetDirectoryName(a), null, "a:bb", CyFindReplaceUseType.REGEX);
            Assert.Contains("Matches found: 2", found);
            Assert.DoesNotContain(found, l => l.Contains("a|b"));
        }

        // Find All f(#) with wildcards: the parentheses are plain characters, so f(1) is the match (f1 was:
        // they were taken as a regex group).
        [Fact]
        public void FindAllWildcardsMatchParenthesesLiterally()
        {
            string a = ShellFixture.TempFile("wild.txt", "int x = f(1);\nint y = f1;\n");
            string[] found = RunRequest(CyFindReplaceState.FIND_IN_FILES, CyFindReplaceOperation.FIND_ALL, Path.GetDirectoryName(a), null, "f(#)", CyFindReplaceUseType.WILDCARD);
            Assert.Contains("Matches found: 1", found);
            Assert.Contains(a + " - (Line 1): int x = f(1);", found);
        }

        // Find All needle with Display file names only, over two files that start with it: both are
        // listed (the second file's search began past the offset of the first file's match).
        [Fact]
        public void FindAllFileNamesOnlyListsEachFileWithAMatch()
        {
            string a = ShellFixture.TempFile("a.txt", "needle\n");
            string dir = Path.GetDirectoryName(a);
            File.WriteAllText(Path.Combine(dir, "b.txt"), "needle\n");
            string[] found = RunRequest(CyFindReplaceState.FIND_IN_FILES, CyFindReplaceOperation.FIND_ALL, dir, null,
                options: CyFindReplaceResultOptions.RESULT_WINDOW_1 | CyFindReplaceResultOptions.FILE_NAMES_ONLY);
            Assert.Contains("Matching files found: 2", found);
        }

        // Find All in an empty Look in path fails; Find All needle afterwards still lists its match
        // (the failure ended the search thread: no later search ran).
        [Fact]
        public void FindAllStillRunsAfterASearchThatFailed()
        {
            string a = ShellFixture.TempFile("after.txt", "a needle\n");
            RunRequest(CyFindReplaceState.FIND_IN_FILES, CyFindReplaceOperation.FIND_ALL, "", null);
            string[] found = RunRequest(CyFindReplaceState.FIND_IN_FILES, CyFindReplaceOperation.FIND_ALL, Path.GetDirectoryName(a), null);
            Assert.Contains("Matches found: 1", found);
        }

        // Find in Files > "..." > a folder picked in Browse For Folder > OK: Look in shows it
        // (the picker gave back an empty path) and Find All lists its hits.
        [Fact]
        public void FindInFilesSearchesAFolderChosenWithTheFolderPicker()
        {
            string name = "norleno-fif-" + Guid.NewGuid().ToString("N");
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.c"), "int needle;\n");
            try
            {
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandIDs.EditFindInFiles)));
                Control ui = m_shell.Run(() => Application.OpenForms.Cast<Form>().SelectMany(ShellFixture.Descendants).OfType<CyFindReplaceControl>().Single(c => c.Visible));
                Func<string, Control> named = n => ShellFixture.Descendants(ui).Single(c => c.Name == n);
                m_shell.Run(() => { named("m_findComboBox").Text = "needle"; m_shell.Framework.FindReplaceManager.GetResultsWindow(CyFindReplaceMgr.RESULT_WINDOW_1_ID).Clear(); });
                m_shell.WithDialog(() => ((Button)named("m_scopeFolderBrowseButton")).PerformClick(), f => f.Text == "Browse For Folder", f =>
                {
                    TreeView tree = ShellFixture.Descendants(f).OfType<TreeView>().Single();
                    TreeNode personal = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Personal");
                    personal.Expand();
                    tree.SelectedNode = personal.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
                    ShellFixture.Descendants(f).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                Assert.Equal(dir, m_shell.Run(() => named("m_scopeComboBox").Text));
                m_shell.Run(() => ShellFixture.Descendants(ui).OfType<Button>().Single(b => b.Visible && Equals(b.Tag, CyFindReplaceOperation.FIND_ALL)).PerformClick());
                string[] found = Results();
                Assert.Contains(Path.Combine(dir, "a.c") + " - (Line 1): int needle;", found);
                Assert.Contains("Matches found: 1", found);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>Edit > Find or Replace, with Find what, Replace with (unless null) and the Look in entry given.</summary>
        private CyFindReplaceToolwindow FindWindow(CyCommandID command, string text, string replacement, string lookIn)
        {
            WellaTo fwk = m_shell.Framework;
            // The program's idle pass (which tells the window of a changed selection) runs first.
            m_shell.Pump();
            System.Threading.Thread.Sleep(300);
            return m_shell.Run(() =>
            {
                Assert.True(fwk.RaiseCommand(command));
                var window = fwk.ToolWindows.OfType<CyFindReplaceToolwindow>().Single();
                Func<string, ComboBox> box = n => ShellFixture.Descendants(window).OfType<ComboBox>().Single(c => c.Name == n);
                box("m_findComboBox").Text = text;
                if (replacement != null)
                    box("m_replaceComboBox").Text = replacement;
                ComboBox scope = box("m_scopeComboBox");
                scope.SelectedItem = scope.Items.Cast<object>().Single(i => scope.GetItemText(i).StartsWith(lookIn));
                return window;
            });
        }

        /// <summary>The file in front, the line and the text selected in it.</summary>
        private string Shown()
        {
            var ed = (NorleNo.Common.CyFileEditor)m_shell.Framework.DocumentManager.GetSelectedDocument();
            var sel = ed.SyntaxEditor.SelectedView.Selection;
            return Path.GetFileName(ed.CanonicalName) + ":" + (sel.FirstEditPosition.Line + 1) + " " + sel.Text;
        }

        /// <summary>A click on a button of the window; then the match shown, and the program's idle passes, as between a user's clicks.</summary>
        private void Click(CyFindReplaceToolwindow window, CyFindReplaceOperation operation, string shown)
        {
            m_shell.Run(() => ShellFixture.Descendants(window).OfType<Button>().Single(b => b.Visible && Equals(b.Tag, operation)).PerformClick());
            Editor.EditorDocumentTests.WaitFor(m_shell, () => Shown() == shown);
            Assert.Equal(shown, m_shell.Run(() => Shown()));
            Thread.Sleep(500);
            m_shell.Pump();
        }

        // Ctrl+H, count by NUM: Replace replaces the match Find Next showed (line 3) and shows the next
        // (it replaced line 6 and showed line 8: the caret put on the match was taken, at the next
        // idle pass, for a move of the user's, and the search began again after it).
        [Fact]
        public void ReplaceReplacesTheMatchShown()
        {
            string rep = ShellFixture.TempFile("rep.c", "int a;\nint b;\nint count = 1;\nint c;\nint d;\nint count2 = 2;\nint e;\nint count3 = 3;\n");
            var ed = m_shell.Run(() => Editor.EditorDocumentTests.Open(m_shell.Framework, rep));
            var window = FindWindow(CyCommandIDs.EditReplace, "count", "NUM", "Current Document");
            try
            {
                Click(window, CyFindReplaceOperation.FIND_NEXT, "rep.c:3 count");
                Click(window, CyFindReplaceOperation.REPLACE, "rep.c:6 count");
                Click(window, CyFindReplaceOperation.REPLACE, "rep.c:8 count");
                Assert.Equal("int a;\nint b;\nint NUM = 1;\nint c;\nint d;\nint NUM2 = 2;\nint e;\nint count3 = 3;\n", m_shell.Run(() => ed.SyntaxEditor.Document.Text));
            }
            finally
            {
                m_shell.Run(() => window.Close());
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        // Lines 13-21 selected, Ctrl+F Result in Selection: Find Next goes 15, 16, 18, 20 (it stayed on
        // 15: the search began again in the match, selected as the new selection).
        [Fact]
        public void FindNextInTheSelectionGoesThroughItsMatches()
        {
            string text = string.Concat(Enumerable.Range(1, 25).Select(i => new[] { 4, 15, 16, 18, 20, 23 }.Contains(i) ? "int Result" + i + ";\n" : "int v" + i + ";\n"));
            var ed = m_shell.Run(() => Editor.EditorDocumentTests.Open(m_shell.Framework, ShellFixture.TempFile("sel.c", text)));
            m_shell.Run(() => ed.SyntaxEditor.SelectedView.Selection.SelectRange(new ActiproSoftware.SyntaxEditor.DocumentPosition(12, 0), new ActiproSoftware.SyntaxEditor.DocumentPosition(21, 0)));
            var window = FindWindow(CyCommandIDs.EditFind, "Result", null, "Selection");
            try
            {
                foreach (int line in new[] { 15, 16, 18, 20 })
                    Click(window, CyFindReplaceOperation.FIND_NEXT, "sel.c:" + line + " Result");
            }
            finally
            {
                m_shell.Run(() => window.Close());
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        // Keys in dir.c: Ctrl+Shift+F, needle, a click on Look in, /nonexistent/dir, a click on Find All (the folder does not exist:
        // the message), Return, a click on Look in, XYZ: the letters go into Look in (Mono gave the mouse to Find All once the
        // message was closed: it took the click, and the keys went to the document).
        [Fact]
        public void KeysTypedIntoLookInAfterTheMessageOfAFolderMissingReachIt()
        {
            var ed = m_shell.Run(() => Editor.EditorDocumentTests.Open(m_shell.Framework, ShellFixture.TempFile("dir.c", "a;\n")));
            Func<Func<bool>, bool> waitFor = check => Editor.EditorDocumentTests.WaitFor(m_shell, check);
            Func<CyFindReplaceToolwindow> window = () => m_shell.Framework.ToolWindows.OfType<CyFindReplaceToolwindow>().SingleOrDefault();
            Func<Control> lookIn = () => ShellFixture.Descendants(window()).Single(c => c.Name == "m_scopeComboBox");
            Action<Func<Control>> click = control =>
            {
                var at = m_shell.Run(() => control().PointToScreen(new System.Drawing.Point(control().Width / 2, control().Height / 2)));
                ShellFixture.Xdo("mousemove", at.X.ToString(), at.Y.ToString(), "click", "1");
            };
            try
            {
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => (long)ed.FindForm().Handle).ToString());
                m_shell.Run(() => ed.SyntaxEditor.Focus());
                Assert.True(waitFor(() => ed.SyntaxEditor.ContainsFocus));
                ShellFixture.Key("ctrl+shift+f");
                Assert.True(waitFor(() => window() != null && window().Active && window().ContainsFocus));
                ShellFixture.Xdo("type", "--delay", "60", "needle");
                click(lookIn);
                ShellFixture.Key("ctrl+a");
                ShellFixture.Xdo("type", "--delay", "60", "/nonexistent/dir");
                Assert.True(waitFor(() => lookIn().Text == "/nonexistent/dir"));
                click(() => ShellFixture.Descendants(window()).OfType<Button>().Single(b => b.Visible && Equals(b.Tag, CyFindReplaceOperation.FIND_ALL)));
                Assert.True(waitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.Modal)));
                ShellFixture.Xdo("key", "Return");
                Assert.True(waitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f.Modal)));
                click(lookIn);
                ShellFixture.Type("XYZ");
                Assert.True(waitFor(() => lookIn().Text.Contains("XYZ")), m_shell.Run(() => lookIn().Text));
                Assert.Equal("a;\n", m_shell.Run(() => ed.SyntaxEditor.Document.Text));
            }
            finally
            {
                m_shell.Run(() => window()?.Close());
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        // Keys in esc.c: Ctrl+F, int, Return (the match selected), Escape (the floating window closes), QQ: the letters
        // replace the match and the status bar shows the line (the keyboard stayed in the closed window: they went nowhere).
        [Fact]
        public void KeysTypedAfterEscapeClosesTheFindWindowReachTheDocument()
        {
            var ed = m_shell.Run(() => Editor.EditorDocumentTests.Open(m_shell.Framework, ShellFixture.TempFile("esc.c", "a;\nint b;\n")));
            Func<Func<bool>, bool> waitFor = check => Editor.EditorDocumentTests.WaitFor(m_shell, check);
            Func<CyFindReplaceToolwindow> window = () => m_shell.Framework.ToolWindows.OfType<CyFindReplaceToolwindow>().SingleOrDefault();
            try
            {
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => (long)ed.FindForm().Handle).ToString());
                m_shell.Run(() => ed.SyntaxEditor.Focus());
                Assert.True(waitFor(() => ed.SyntaxEditor.ContainsFocus));
                ShellFixture.Key("ctrl+f");
                Assert.True(waitFor(() => window() != null && window().Active && window().ContainsFocus));
                ShellFixture.Xdo("type", "--delay", "60", "int");
                ShellFixture.Xdo("key", "Return");
                Assert.True(waitFor(() => Shown() == "esc.c:2 int"));
                ShellFixture.Xdo("key", "Escape");
                Assert.True(waitFor(() => !window().Active));
                ShellFixture.Type("QQ");
                Assert.True(waitFor(() => ed.SyntaxEditor.Document.Text == "a;\nQQ b;\n"), m_shell.Run(() => ed.SyntaxEditor.Document.Text));
                Assert.Contains(m_shell.Run(() => m_shell.Framework.Form.Controls.OfType<CyStatusBar>().Single().Panels.Cast<ActiproSoftware.UIStudio.Bar.StatusBarPanel>().Select(p => p.Text).ToArray()), t => t.StartsWith("Ln 2"));
            }
            finally
            {
                m_shell.Run(() => window()?.Close());
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }

        // Find All needle: in Find Results the match is drawn in a colour that shows on the box (it was
        // white on white: written white for a highlight that Mono's rich text box never draws).
        [Fact]
        public void FindResultsShowTheMatchReadable()
        {
            string a = ShellFixture.TempFile("hl.txt", "a needle\n");
            RunRequest(CyFindReplaceState.FIND_IN_FILES, CyFindReplaceOperation.FIND_ALL, Path.GetDirectoryName(a), null);
            RichTextBox box = m_shell.Run(() => ShellFixture.Descendants(m_shell.Framework.FindReplaceManager.GetResultsWindow(CyFindReplaceMgr.RESULT_WINDOW_1_ID)).OfType<RichTextBox>().Single());
            m_shell.Run(() => box.Select(box.Text.IndexOf(a + " - (Line 1): a needle") + (a + " - (Line 1): a ").Length, 6));
            Assert.Equal("needle", m_shell.Run(() => box.SelectedText));
            Assert.NotEqual(m_shell.Run(() => box.BackColor.ToArgb()), m_shell.Run(() => box.SelectionColor.ToArgb()));
        }

        // util.c in front, Ctrl+F print_message in All Open Documents: each match found in another file
        // brings that file to the front (the window stayed on util.c).
        [Fact]
        public void FindNextInAllOpenDocumentsShowsTheFileOfTheMatch()
        {
            Func<string, int, string> file = (name, line) => ShellFixture.TempFile(name, string.Concat(Enumerable.Range(1, 40).Select(i => i == line ? "void print_message(void);\n" : "/* " + i + " */\n")));
            string util = file("util.c", 31);
            // Opened again, util.c comes to the front.
            foreach (string path in new[] { util, file("main.c", 35), file("util.h", 9), util })
                m_shell.Run(() => Editor.EditorDocumentTests.Open(m_shell.Framework, path));
            var window = FindWindow(CyCommandIDs.EditFind, "print_message", null, "All Open Documents");
            try
            {
                Click(window, CyFindReplaceOperation.FIND_NEXT, "util.c:31 print_message");
                Click(window, CyFindReplaceOperation.FIND_NEXT, "main.c:35 print_message");
                Click(window, CyFindReplaceOperation.FIND_NEXT, "util.h:9 print_message");
            }
            finally
            {
                m_shell.Run(() => window.Close());
                Editor.EditorDocumentTests.CloseAll(m_shell);
            }
        }
    }
}
