using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Editor
{
    // Source files opened as File > Open does (through the document manager) get the editor
    // of their language, and the Edit menu's commands work on the open C file.
    [Collection("Shell")]
    public class EditorDocumentTests
    {
        private readonly ShellFixture m_shell;
        public EditorDocumentTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>Closes the documents a test opened, dropping unsaved changes.</summary>
        internal static void CloseAll(ShellFixture shell)
        {
            shell.Run(() =>
            {
                foreach (CyFileEditor ed in shell.Framework.DocumentManager.GetOpenDocuments().OfType<CyFileEditor>())
                    ed.SyntaxEditor.Document.Modified = false;
                shell.Framework.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
            });
        }

        /// <summary>Waits, with the UI thread free to take asynchronous answers, until the check holds.</summary>
        internal static bool WaitFor(ShellFixture shell, Func<bool> check)
        {
            for (int i = 0; i < 600; i++)
            {
                if (shell.Run(check))
                    return true;
                System.Threading.Thread.Sleep(50);
            }
            return false;
        }

        internal static string MakeDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-editor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static CyFileEditor Open(WellaTo fwk, string path)
        {
            CyErr err;
            Assert.True(fwk.DocumentManager.OpenFile(path, out err), err == null ? path : err.Message);
            return Assert.IsType<CyFileEditor>(fwk.DocumentManager.GetSelectedDocument());
        }

        /// <summary>
        /// Clicks a menu item of the main menu by its path (texts with their mnemonics), once the
        /// program's idle pass has enabled every level of it: a greyed item fails.
        /// </summary>
        internal static void Menu(ShellFixture shell, params string[] path)
        {
            ToolStripMenuItem item = MenuItem(shell, path);
            shell.Run(() => item.PerformClick());
        }

        /// <summary>The menu item of the path, once every level of it is enabled.</summary>
        internal static ToolStripMenuItem MenuItem(ShellFixture shell, params string[] path)
        {
            ToolStripMenuItem item = null;
            Assert.True(WaitFor(shell, () =>
            {
                ToolStripItemCollection items = shell.Framework.Form.MainMenuStrip.Items;
                foreach (string text in path)
                {
                    item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                    if (!item.Enabled) return false;
                    items = item.DropDownItems;
                }
                return true;
            }), string.Join(" > ", path) + " stays greyed");
            return item;
        }

        private static string KeyAt(CyFileEditor ed, string word)
        {
            Document doc = ed.SyntaxEditor.Document;
            int at = doc.Text.IndexOf(word);
            return doc.Tokens.Cast<IToken>().First(t => t.StartOffset <= at && at < t.StartOffset + Math.Max(1, t.Length)).Key;
        }

        [Fact]
        public void SourceFilesOpenInTheirLanguageAndTheEditCommandsWork()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "main.c");
            File.WriteAllText(c, "int add(int a)\n{\n    return a + 1;\n}\n");
            var others = new[]
            {
                Tuple.Create("main.h", "#define LIMIT 4\n", "C", "#define"),
                Tuple.Create("startup.s", "    .syntax unified\n    b loop\n", "Thumb2", ".syntax"),
                Tuple.Create("top.v", "module top;\nendmodule\n", "Verilog", "module"),
                Tuple.Create("data.xml", "<a x=\"1\"/>\n", "XML", "a"),
                Tuple.Create("custom.cs", "class A { }\n", "C#", "class"),
            };
            WellaTo fwk = m_shell.Framework;
            try
            {
                m_shell.Run(() =>
                {
                    foreach (var f in others)
                    {
                        string path = Path.Combine(dir, f.Item1);
                        File.WriteAllText(path, f.Item2);
                        CyFileEditor other = Open(fwk, path);
                        Assert.Equal(f.Item3, other.SyntaxEditor.Document.Language.Key);
                        Assert.NotEqual("DefaultToken", KeyAt(other, f.Item4));
                    }
                    ((CyFileEditor)fwk.DocumentManager.GetSelectedDocument()).SyntaxEditor.Focus();
                });
                // The C# file (last opened) offers the snippets too.
                MenuItem(m_shell, "&Edit", "&Snippets", "&Insert Snippet...");
                CyFileEditor ed = m_shell.Run(() => Open(fwk, c));
                Document doc = ed.SyntaxEditor.Document;

                // Go To line 3 (Edit > Go To), then comment, indent, undo and redo it.
                m_shell.WithDialog<CyGoToBox>(() => fwk.RaiseCommand(CyCommandIDs.EditGoTo), box =>
                {
                    box.Controls[0].Controls.OfType<NumericUpDown>().Single().Value = 3;
                    ((Button)box.AcceptButton).PerformClick();
                });
                // Edit > Advanced, Outlining and Snippets act on the file that holds the focus.
                m_shell.Run(() =>
                {
                    Assert.Equal("C", doc.Language.Key);
                    Assert.Equal("ReservedWordToken", KeyAt(ed, "return"));
                    Assert.Equal(2, ed.SyntaxEditor.Caret.DocumentPosition.Line);
                    ed.SyntaxEditor.Focus();
                });
                Menu(m_shell, "&Edit", "Ad&vanced", "&Comment Selection");
                m_shell.Run(() =>
                {
                    Assert.Equal("//    return a + 1;", doc.Lines[2].Text);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditUndo));
                    Assert.Equal("    return a + 1;", doc.Lines[2].Text);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditRedo));
                });
                Menu(m_shell, "&Edit", "Ad&vanced", "Unc&omment Selection");
                Menu(m_shell, "&Edit", "Ad&vanced", "Inc&rease Line Indent");
                m_shell.Run(() => Assert.Matches("^(\t|    )    return a", doc.Lines[2].Text));
                Menu(m_shell, "&Edit", "Ad&vanced", "D&ecrease Line Indent");
                m_shell.Run(() =>
                {
                    Assert.Equal("    return a + 1;", doc.Lines[2].Text);
                    Assert.Equal(2, ed.SyntaxEditor.Caret.DocumentPosition.Line);
                });

                // Surround the line, selected with the keys, with the "if" snippet of
                // install/conf/snippets. The idle pass asks whether Paste can be (the program owns the
                // clipboard) between Shift and End, once the keys are sent: End still selects (Mono,
                // waiting for the clipboard, read the keys ahead and took Shift as let go).
                m_shell.Run(() => Assert.True(fwk.RaiseCommand(CyCommandIDs.EditCopy)));
                KeyEventHandler idle = (sender, e) => { if (e.KeyCode == Keys.ShiftKey) { System.Threading.Thread.Sleep(500); fwk.UpdateCommandValidity(); } };
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "Home");
                m_shell.Run(() => ed.SyntaxEditor.KeyDown += idle);
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "shift+End");
                m_shell.Run(() => ed.SyntaxEditor.KeyDown -= idle);
                Assert.Equal("    return a + 1;", m_shell.Run(() => ed.SyntaxEditor.SelectedView.Selection.Text));
                Menu(m_shell, "&Edit", "&Snippets", "&Surround With...");
                IntelliPromptMemberList snippets = ed.SyntaxEditor.IntelliPrompt.MemberList;
                Assert.True(m_shell.Run(() => snippets.Visible));
                var titles = m_shell.Run(() => snippets.Cast<IntelliPromptMemberListItem>().Select(i => i.Text).ToList());
                Assert.Equal(new[] { "for", "if" }, titles.OrderBy(t => t));
                for (int i = 0; i < titles.IndexOf("if"); i++)
                    CodeIntelligenceTests.Keys(m_shell, ed, "key", "Down");
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "Return");
                m_shell.Run(() =>
                {
                    Assert.Equal("int add(int a)\n{\nif ()\n{\n        return a + 1;\n}\n}\n", doc.Text);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditUndo));
                    Assert.Equal("    return a + 1;", doc.Lines[2].Text);

                    // Copy the first line and paste it at the end.
                    ed.SyntaxEditor.SelectedView.Selection.SelectRange(0, "int add(int a)".Length);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditCopy));
                    ed.SyntaxEditor.Caret.Offset = doc.Length;
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditPaste));
                    Assert.EndsWith("}\nint add(int a)", doc.Text);

                    // A bookmark on line 3, then off again.
                    ed.GoTo(0, 3);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditToggleBookmarkId));
                    Assert.Single(ed.GetIndicatorsAt<CyBookmark>(ed.CurrentLine));
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditToggleBookmarkId));
                    Assert.Empty(ed.GetIndicatorsAt<CyBookmark>(ed.CurrentLine));

                    // The function body folds and unfolds.
                    ed.GoTo(0, 2);
                });
                OutliningNode body = m_shell.Run(() => doc.Outlining.RootNode.FindNodeRecursive(ed.SyntaxEditor.Caret.Offset));
                Assert.NotNull(body);
                bool expanded = body.Expanded;
                Menu(m_shell, "&Edit", "&Outlining", "T&oggle Outlining Expansion");
                Assert.NotEqual(expanded, body.Expanded);
                m_shell.Run(() =>
                {
                    // File > Save acts on the document that holds the focus.
                    ed.SyntaxEditor.Focus();
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.FileSave));
                    Assert.False(ed.IsModified);
                    Assert.Equal(doc.Text, File.ReadAllText(c));
                });
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The folder cups-pdf writes to (the Out line of its configuration, ${HOME} being the
        /// printing user's home in the password file).
        /// </summary>
        private static string PdfFolder()
        {
            string user = Environment.UserName;
            string home = File.ReadLines("/etc/passwd").Select(l => l.Split(':')).First(f => f[0] == user)[5];
            string line = File.ReadLines("/etc/cups/cups-pdf.conf").First(l => l.StartsWith("Out "));
            return line.Substring(4).Trim().Replace("${HOME}", home).Replace("${USER}", user);
        }

        [Fact]
        public void FilePrintWritesTheSourceFileToThePdfPrinter()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "printed.c");
            File.WriteAllText(c, "int printed_value;\n");
            string pdfs = PdfFolder();
            DateTime start = DateTime.Now.AddSeconds(-1);
            Func<string> written = () => Directory.Exists(pdfs)
                ? Directory.GetFiles(pdfs, "*.pdf").FirstOrDefault(f => File.GetLastWriteTime(f) >= start && new FileInfo(f).Length > 0)
                : null;
            WellaTo fwk = m_shell.Framework;
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(fwk, c));
                m_shell.Run(() => ed.SyntaxEditor.Focus());

                // File > Print, OK in the print dialog (the host's default printer is cups-pdf).
                ToolStripMenuItem print = MenuItem(m_shell, "&File", "&Print");
                m_shell.WithDialog(() => print.PerformClick(), f => true, f => AllButtons(f).First(b => b.Text == "OK").PerformClick());
                Assert.True(WaitFor(m_shell, () => written() != null), "no PDF in " + pdfs);
                string pdf = written();
                Assert.True(WaitFor(m_shell, () => File.ReadAllText(pdf).TrimEnd().EndsWith("%%EOF")));
                Assert.StartsWith("%PDF", File.ReadAllText(pdf));
                File.Delete(pdf);
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // File > Print of a file longer than a page prints every line once and in order, each page going
        // on where the last stopped (Mono's printer drew the page a third larger than measured: the lines
        // at each page's foot fell off the paper), and every page is drawn at the size of the first, with
        // its margin and line pitch (Mono's printer graphics kept each page's transform for the next: page 2
        // was drawn at 72 %).
        [Fact]
        public void FilePrintPrintsEveryLineOfALongFileOnceAndInOrder()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "lines.c");
            File.WriteAllText(c, string.Concat(Enumerable.Range(1, 120).Select(i => "int line_" + i + " = " + i + "; /* line " + i + " */\n")));
            string pdfs = PdfFolder();
            DateTime start = DateTime.Now.AddSeconds(-1);
            Func<string> written = () => Directory.Exists(pdfs)
                ? Directory.GetFiles(pdfs, "*.pdf").FirstOrDefault(f => File.GetLastWriteTime(f) >= start && File.ReadAllText(f).TrimEnd().EndsWith("%%EOF"))
                : null;
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                m_shell.Run(() => ed.SyntaxEditor.Focus());
                ToolStripMenuItem print = MenuItem(m_shell, "&File", "&Print");
                m_shell.WithDialog(() => print.PerformClick(), f => true, f => AllButtons(f).First(b => b.Text == "OK").PerformClick());
                Assert.True(WaitFor(m_shell, () => written() != null), "no PDF in " + pdfs);
                string pdf = written();
                var text = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
                var printed = System.Text.RegularExpressions.Regex.Matches(text.StandardOutput.ReadToEnd(), @"/\* line (\d+) \*/").Cast<System.Text.RegularExpressions.Match>().Select(m => int.Parse(m.Groups[1].Value));
                Assert.Equal(Enumerable.Range(1, 120), printed);
                var bbox = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "-bbox \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
                // Each page's left margin and the pitch of its first two lines of text (after the title).
                var pages = bbox.StandardOutput.ReadToEnd().Split(new[] { "<page" }, StringSplitOptions.None).Skip(1).Select(page =>
                {
                    var words = System.Text.RegularExpressions.Regex.Matches(page, "xMin=\"([\\d.]+)\" yMin=\"([\\d.]+)\"").Cast<System.Text.RegularExpressions.Match>()
                        .Select(m => new { X = double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), Y = double.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture) }).ToList();
                    var ys = words.Select(w => w.Y).Distinct().OrderBy(y => y).ToList();
                    return new { Margin = Math.Round(words.Min(w => w.X)), Pitch = Math.Round(ys[2] - ys[1]) };
                }).ToList();
                Assert.True(pages.Count > 1, pages.Count + " page(s)");
                Assert.All(pages, p => Assert.Equal(pages[0], p));
                File.Delete(pdf);
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // A tab-indented line (or 2 spaces and a tab) stands where one indented by TabSize (4) spaces
        // does: the text after the tab and a change of colour is not drawn a tab further (a tab after
        // text came first).
        [Fact]
        public void TextAfterATabStandsWhereSpacesPutIt()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "tabs.c");
            File.WriteAllText(c, "int a;\t/* a */\n\tint x;\n    int x;\n  \tint x;\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                m_shell.Pump();
                m_shell.Run(() =>
                {
                    RichTextBox box = ShellFixture.Descendants(ed).OfType<RichTextBox>().Single();
                    int tabbed = box.Text.IndexOf("\tint x") + 5, spaced = box.Text.IndexOf("    int x") + 8;
                    Assert.InRange(box.GetPositionFromCharIndex(tabbed).X - box.GetPositionFromCharIndex(spaced).X, -2, 2);
                    Assert.InRange(box.GetPositionFromCharIndex(box.Text.IndexOf("  \tint x") + 7).X - box.GetPositionFromCharIndex(spaced).X, -2, 2);
                });
                // A letter typed before a tab: the text after the tab still stands at the tab stop.
                m_shell.Run(() => ed.SyntaxEditor.Caret.Offset = ed.SyntaxEditor.Document.Text.IndexOf("a;") + 1);
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "b");
                Assert.True(WaitFor(m_shell, () => ed.SyntaxEditor.Document.Text.StartsWith("int ab;\t")));
                m_shell.Pump();
                m_shell.Run(() =>
                {
                    RichTextBox box = ShellFixture.Descendants(ed).OfType<RichTextBox>().Single();
                    Assert.InRange(box.GetPositionFromCharIndex(box.Text.IndexOf("/*")).X - box.GetPositionFromCharIndex(box.Text.IndexOf("    int x") + 8).X, -2, 2);
                });
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Return after an indented statement of a C file keeps the statement's indent, each time,
        // as it is drawn too (the new lines' indent is a tab).
        [Fact]
        public void ReturnKeepsTheIndentOfAnIndentedStatement()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "indent.c");
            File.WriteAllText(c, "int f(void)\n{\n    int a;\n}\n");
            var settings = CyApp.AquireSettings<NorleNo.Common.Editors.Properties.CyFileEditorSettings>();
            m_shell.Run(() => settings.SoftTabs_v1 = false);
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                m_shell.Run(() => ed.SyntaxEditor.Caret.Offset = doc.Text.IndexOf(";") + 1);
                int lines = m_shell.Run(() => doc.Lines.Count);
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "Return b semicolon Return c semicolon Return");
                // A loaded display may hand on the last keys after the first pump.
                WaitFor(m_shell, () => doc.Lines.Count >= lines + 3);
                m_shell.Run(() =>
                {
                    Assert.Equal(new[] { 4, 4, 4, 4 }, Enumerable.Range(2, 4).Select(i => doc.Lines[i].IndentAmount));
                    // and each new line's indent is drawn as wide as the 4 spaces before `int a;`
                    RichTextBox box = ShellFixture.Descendants(ed).OfType<RichTextBox>().Single();
                    var xs = Enumerable.Range(2, 4).Select(i => box.GetPositionFromCharIndex(doc.Lines[i].StartOffset + doc.Lines[i].Text.Length - doc.Lines[i].Text.TrimStart().Length).X).ToList();
                    Assert.All(xs, x => Assert.InRange(x - xs[0], -2, 2));
                });
            }
            finally
            {
                m_shell.Run(() => settings.SoftTabs_v1 = true);
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Return at the very start of an indented line leaves an empty line and moves the line down with its
        // own indent (the new line got the indent too, ahead of the line's own spaces).
        [Fact]
        public void ReturnAtTheStartOfAnIndentedLineKeepsItsIndent()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "start.c");
            File.WriteAllText(c, "int f(void)\n{\n    int a = 1;\n}\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                m_shell.Run(() => ed.SyntaxEditor.Caret.Offset = doc.Text.IndexOf("    int"));
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "Return");
                Assert.True(WaitFor(m_shell, () => doc.Text.Contains("{\n\n")), m_shell.Run(() => doc.Text));
                Assert.Equal("int f(void)\n{\n\n    int a = 1;\n}\n", m_shell.Run(() => doc.Text));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // A click exactly on the right edge of the last character of a line other than the last put Mono's
        // caret on the next line: Backspace joined the lines or threw (UndoManager.Duplicate) and the program closed.
        [Fact]
        public void BackspaceAfterAClickAtTheEndOfALineDeletesItsLastCharacter()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "edge.c");
            File.WriteAllText(c, "int f(void)\n{\n    return;\n}\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                var ui = new Design.DesignUi(m_shell);
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => (long)ed.FindForm().Handle).ToString());
                ui.Click(m_shell.Run(() =>
                {
                    RichTextBox box = ShellFixture.Descendants(ed).OfType<RichTextBox>().Single();
                    return box.PointToScreen(box.GetPositionFromCharIndex(box.Text.IndexOf('\n')) + new System.Drawing.Size(0, box.Font.Height / 2));
                }));
                ui.Key("BackSpace");
                Assert.True(WaitFor(m_shell, () => doc.Text == "int f(void\n{\n    return;\n}\n"), m_shell.Run(() => doc.Text));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Ctrl+Left at the start of a line put Mono's caret past the line break before it: drawn at the end of the line
        // before, it stood at the line's start; a letter typed went there, and Undo threw (StringBuilder.Insert): the program closed.
        [Fact]
        public void CtrlLeftAtTheStartOfALineGoesToTheEndOfTheLineBefore()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "word.c");
            File.WriteAllText(c, "int f(void)\n{\n}\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "ctrl+End ctrl+Left x");
                Assert.True(WaitFor(m_shell, () => doc.Text == "int f(void)\n{\n}x\n"), m_shell.Run(() => doc.Text));
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "ctrl+z");
                Assert.True(WaitFor(m_shell, () => doc.Text == "int f(void)\n{\n}\n"), m_shell.Run(() => doc.Text));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Return after a `{` typed at the very end of the text indents the new line one level, as in the
        // middle of a file (at the end the `{` itself was read as the token at the caret).
        [Fact]
        public void ReturnAfterABraceAtTheEndOfTheTextIndentsTheNextLine()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "end.c");
            File.WriteAllText(c, "int f(int a)\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "ctrl+End shift+bracketleft Return x semicolon");
                Assert.True(WaitFor(m_shell, () => doc.Text.EndsWith("x;")), m_shell.Run(() => doc.Text));
                Assert.Equal("    x;", m_shell.Run(() => doc.Lines[2].Text));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Return typed just after a `{` while the program asks the clipboard it owns (as its idle pass does
        // for Edit > Paste): Mono reads the queued key events while it waits for the answer, and the Return
        // took its line before the `{` came.
        [Fact]
        public void ReturnTypedWhileTheClipboardIsAskedComesAfterTheBrace()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "clip.c");
            File.WriteAllText(c, "int f(int a)\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                TypeWhileTheClipboardIsAsked(ed, "braceleft Return x semicolon");
                Assert.True(WaitFor(m_shell, () => doc.Text.EndsWith("x;")), m_shell.Run(() => doc.Text));
                Assert.Equal("int f(int a)\n{\n    x;", m_shell.Run(() => doc.Text));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // The same for Tab typed just after an x: the tab came before the x.
        [Fact]
        public void TabTypedWhileTheClipboardIsAskedComesAfterTheCharacter()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "clip.c");
            File.WriteAllText(c, "int a;\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                TypeWhileTheClipboardIsAsked(ed, "x Tab y");
                Assert.True(WaitFor(m_shell, () => doc.Text.EndsWith("y")), m_shell.Run(() => doc.Text));
                Assert.Equal("int a;\nx   y", m_shell.Run(() => doc.Text));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>Types the keys at the end of the text while the program asks the clipboard it owns, as
        /// its idle pass does for Edit > Paste: Mono reads the queued key events while it waits for the answer.</summary>
        private void TypeWhileTheClipboardIsAsked(CyFileEditor ed, string keys)
        {
            // The caret put at the end, and End (no Ctrl+End: Mono takes a key's release into its modifier state as it
            // reads it, so under load the Ctrl could be gone by the End's key-down, which went to the first line's end).
            m_shell.Run(() => ed.SyntaxEditor.Caret.Offset = ed.SyntaxEditor.Document.Length);
            CodeIntelligenceTests.Keys(m_shell, ed, "key", "End");
            m_shell.Run(() => Clipboard.SetText("int"));
            // The UI thread waits while the keys are sent, then asks the clipboard as the idle pass does.
            var sent = new System.Threading.ManualResetEvent(false);
            IAsyncResult asked = ed.BeginInvoke(new Func<bool>(() => sent.WaitOne(10000) && ed.SyntaxEditor.SelectedView.CanPaste));
            using (var p = System.Diagnostics.Process.Start("xdotool", "key --delay 60 " + keys))
                p.WaitForExit();
            System.Threading.Thread.Sleep(300);
            sent.Set();
            ed.EndInvoke(asked);
        }

        // Edit > Snippets > Insert Snippet on an indented line: the snippet's later lines take the
        // line's indent, and the caret stands where the snippet's $end$ was.
        [Fact]
        public void InsertedSnippetTakesTheLineIndentAndPutsTheCaretAtItsEnd()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "snippet.c");
            File.WriteAllText(c, "void f(void)\n{\n    \n}\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                m_shell.Run(() => { ed.SyntaxEditor.Caret.Offset = doc.Text.IndexOf("    \n") + 4; ed.SyntaxEditor.Focus(); });
                Menu(m_shell, "&Edit", "&Snippets", "&Insert Snippet...");
                IntelliPromptMemberList snippets = ed.SyntaxEditor.IntelliPrompt.MemberList;
                Assert.True(m_shell.Run(() => snippets.Visible));
                var titles = m_shell.Run(() => snippets.Cast<IntelliPromptMemberListItem>().Select(i => i.Text).ToList());
                for (int i = 0; i < titles.IndexOf("for"); i++)
                    CodeIntelligenceTests.Keys(m_shell, ed, "key", "Down");
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "Return");
                m_shell.Run(() =>
                {
                    Assert.Equal("void f(void)\n{\n    for (i = 0; i < ; i++)\n    {\n        \n    }\n}\n", doc.Text);
                    Assert.Equal(doc.Text.IndexOf("< ") + 2, ed.SyntaxEditor.Caret.Offset);
                });
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Typing in a scrolled file leaves the view where it was, the caret's line in sight: mid-file
        // after the wheel, and near the end (the box scrolled to each range that it coloured).
        [Fact]
        public void TypingKeepsTheViewOfAScrolledFile()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "long.c");
            File.WriteAllText(c, string.Concat(Enumerable.Range(1, 72).Select(i => "int v" + i + " = " + i + "; /* line */\n")));
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                RichTextBox box = m_shell.Run(() => ShellFixture.Descendants(ed).OfType<RichTextBox>().Single());
                var at = m_shell.Run(() => new { Window = (long)ed.FindForm().Handle, Middle = box.PointToScreen(new System.Drawing.Point(box.Width / 2, box.Height / 2)) });
                ShellFixture.Xdo("windowfocus", "--sync", at.Window.ToString());
                ShellFixture.Xdo("mousemove", at.Middle.X.ToString(), at.Middle.Y.ToString(), "click", "--repeat", "4", "--delay", "60", "5", "click", "1");
                Assert.True(WaitFor(m_shell, () => box.GetPositionFromCharIndex(0).Y < 0 && ed.SyntaxEditor.Caret.Offset != 0));
                Action<string> typeKeepsTheView = text =>
                {
                    int top = m_shell.Run(() => box.GetPositionFromCharIndex(0).Y), length = m_shell.Run(() => doc.Length);
                    ShellFixture.Xdo("type", "--delay", "60", text);
                    Assert.True(WaitFor(m_shell, () => doc.Length == length + text.Length));
                    m_shell.Pump();
                    m_shell.Run(() =>
                    {
                        int h = box.Font.Height;
                        Assert.InRange(box.GetPositionFromCharIndex(0).Y - top, -h / 2, h / 2);
                        Assert.InRange(box.GetPositionFromCharIndex(ed.SyntaxEditor.Caret.Offset).Y, 0, box.ClientSize.Height - h);
                    });
                };
                typeKeepsTheView("ef");
                ShellFixture.Key("ctrl+End", "Up", "Up", "Up");
                Assert.True(WaitFor(m_shell, () => doc.Lines.IndexOf(ed.SyntaxEditor.Caret.Offset) == 69));
                typeKeepsTheView("gh");
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Typing at the end of a line wider than the editor only ever scrolls the view on: colouring
        // scrolls it nowhere (Mono's box scrolled back to each token it selected to colour, and to a
        // short line's width, moving the drawn text there and back at each key: the editor fell behind).
        [Fact]
        public void TypingAtTheEndOfALongLineNeverScrollsTheViewBack()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "wide.c");
            File.WriteAllText(c, string.Concat(Enumerable.Range(1, 20).Select(i => "int v" + i + " = " + i + ";\n"))
                + "int longname" + string.Concat(Enumerable.Range(0, 60).Select(i => "_w" + i.ToString("00"))));
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                RichTextBox box = m_shell.Run(() => ShellFixture.Descendants(ed).OfType<RichTextBox>().Single());
                int start = m_shell.Run(() => doc.Lines[20].StartOffset), length = m_shell.Run(() => doc.Length), back = 0;
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => (long)ed.FindForm().Handle).ToString());
                m_shell.Run(() => { ed.SyntaxEditor.Focus(); ed.SyntaxEditor.Caret.Offset = length; });
                Assert.True(WaitFor(m_shell, () => box.GetPositionFromCharIndex(start).X < 0));
                m_shell.Pump();
                int x = m_shell.Run(() => box.GetPositionFromCharIndex(start).X);
                EventHandler scrolled = (sender, e) => { int now = box.GetPositionFromCharIndex(start).X; if (now > x) back++; x = now; };
                m_shell.Run(() => box.HScroll += scrolled);
                ShellFixture.Type("_w60=1;");
                Assert.True(WaitFor(m_shell, () => doc.Length == length + 7));
                m_shell.Pump();
                m_shell.Run(() => box.HScroll -= scrolled);
                Assert.Equal(0, back);
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Keys typed at the end of a line of many tokens cost no more than the first: Mono's box, formatting
        // from where a piece of its format starts, left an empty piece there, so that the pieces of the line
        // (coloured again at each key) grew by hundreds a key, and each format walked them all.
        [Fact]
        public void TypingAtTheEndOfALineOfManyTokensLeavesItsFormatPiecesAsMany()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "sum.c");
            File.WriteAllText(c, "int v = " + string.Join(" + ", Enumerable.Range(1, 33).Select(i => "a" + i)) + ";\n");
            var settings = CyApp.AquireSettings<NorleNo.Common.Editors.Properties.CyFileEditorSettings>();
            m_shell.Run(() => settings.EnableInlineDiagnostics = false);
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                RichTextBox box = m_shell.Run(() => ShellFixture.Descendants(ed).OfType<RichTextBox>().Single());
                // The pieces of the line's format in Mono's box (its document's line 1).
                const System.Reflection.BindingFlags mono = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                Func<int> pieces = () =>
                {
                    object boxDocument = typeof(TextBoxBase).GetField("document", mono).GetValue(box), line = boxDocument.GetType().GetMethod("GetLine", mono).Invoke(boxDocument, new object[] { 1 });
                    int n = 0;
                    for (object tag = line.GetType().GetField("tags", mono).GetValue(line); tag != null; tag = tag.GetType().GetField("next", mono).GetValue(tag)) n++;
                    return n;
                };
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => (long)ed.FindForm().Handle).ToString());
                m_shell.Run(() => { ed.SyntaxEditor.Focus(); ed.SyntaxEditor.Caret.Offset = doc.Lines[0].EndOffset; });
                ShellFixture.Xdo("type", "b");
                Assert.True(WaitFor(m_shell, () => doc.Lines[0].Text.EndsWith(";b")));
                m_shell.Pump();
                int first = m_shell.Run(pieces);
                ShellFixture.Xdo("type", "--delay", "60", "bbbbbbbbbb");
                Assert.True(WaitFor(m_shell, () => doc.Lines[0].Text.EndsWith(";bbbbbbbbbbb")));
                m_shell.Pump();
                Assert.Equal(first, m_shell.Run(pieces));
            }
            finally
            {
                m_shell.Run(() => settings.EnableInlineDiagnostics = true);
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Insert toggles overwriting (the status bar says OVR): typed characters take the places of those after
        // the caret, and Ctrl+Z puts them back (the editor had no overwrite mode: Insert did nothing).
        [Fact]
        public void InsertTogglesOverwritingTypedCharactersAndCtrlZPutsThemBack()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "ovr.c");
            File.WriteAllText(c, "int main(void);\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                m_shell.Run(() => ed.SyntaxEditor.Caret.Offset = 4);
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "Insert");
                Assert.True(WaitFor(m_shell, () => NorleNo.Common.Editors.CyFileEditorFactory.OverwriteMode));
                CodeIntelligenceTests.Keys(m_shell, ed, "type", "xy");
                Assert.True(WaitFor(m_shell, () => doc.Text == "int xyin(void);\n"));
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "ctrl+z ctrl+z");
                Assert.True(WaitFor(m_shell, () => doc.Text == "int main(void);\n"));
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "Insert");
                Assert.True(WaitFor(m_shell, () => !NorleNo.Common.Editors.CyFileEditorFactory.OverwriteMode));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // A click in the editor's margin (where a breakpoint is set) leaves the keyboard in the text:
        // the keys typed next reach the file (the margin kept them, and they went nowhere).
        [Fact]
        public void KeysTypedAfterAClickInTheMarginReachTheText()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "m.c");
            File.WriteAllText(c, "int a;\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                var ui = new Design.DesignUi(m_shell);
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => (long)ed.FindForm().Handle).ToString());
                ui.Click(m_shell.Run(() => ed.SyntaxEditor.PointToScreen(new System.Drawing.Point(3, ed.SyntaxEditor.Font.Height / 2))));
                ShellFixture.Type("QQ");
                Assert.True(WaitFor(m_shell, () => doc.Text.Contains("QQ")));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Delete after a double-click on a word deletes what the box shows selected, the word and the space after
        // it (the editor kept the caret at the click point, and Delete took the one character after it).
        [Fact]
        public void DeleteAfterADoubleClickOnAWordDeletesTheWord()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "w.c");
            File.WriteAllText(c, "int abc = 1;\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                var ui = new Design.DesignUi(m_shell);
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => (long)ed.FindForm().Handle).ToString());
                ui.Click(m_shell.Run(() =>
                {
                    RichTextBox box = ShellFixture.Descendants(ed).OfType<RichTextBox>().Single();
                    return box.PointToScreen(box.GetPositionFromCharIndex(5) + new System.Drawing.Size(2, box.Font.Height / 2));
                }), 2);
                ui.Key("Delete");
                Assert.True(WaitFor(m_shell, () => doc.Text == "int = 1;\n"), m_shell.Run(() => doc.Text));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // A line typed at the foot of the view of a file with a line wider than the view shows whole above
        // the horizontal scroll bar (Mono's box, measuring only the changed line, took the bar away for a
        // moment and scrolled as if it were not there).
        [Fact]
        public void ALineTypedAtTheFootOfTheViewShowsAboveTheHorizontalScrollBar()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "wide.c");
            File.WriteAllText(c, string.Concat(Enumerable.Range(1, 100).Select(i => i == 25
                ? "int v = " + string.Join(" + ", Enumerable.Range(1, 60).Select(n => "a" + n)) + ";\n" : "int x" + i + " = " + i + ";\n")));
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                RichTextBox box = m_shell.Run(() => ShellFixture.Descendants(ed).OfType<RichTextBox>().Single());
                var bar = (Control)typeof(TextBoxBase).GetField("hscroll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
                new Design.DesignUi(m_shell);
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "ctrl+End Return");
                ShellFixture.Type("int w = 7;");
                Assert.True(WaitFor(m_shell, () => doc.Text.EndsWith("\nint w = 7;")));
                m_shell.Pump();
                m_shell.Run(() =>
                {
                    Assert.True(bar.Visible);
                    Assert.InRange(box.GetPositionFromCharIndex(ed.SyntaxEditor.Caret.Offset).Y + box.Font.Height, 0, bar.Top);
                });
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // A click on a fold box in the margin folds the function, as Edit > Outlining > Toggle Outlining
        // Expansion does, and is no click for a breakpoint.
        [Fact]
        public void AClickOnAFoldBoxFoldsTheFunctionAndSetsNoBreakpoint()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "fold.c");
            File.WriteAllText(c, "int counter;\n\nint add(int a)\n{\n    return a + 1;\n}\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                OutliningNode body = null;
                Assert.True(WaitFor(m_shell, () => (body = doc.Outlining.RootNode.FindNodeRecursive(doc.Text.IndexOf("return"))) != doc.Outlining.RootNode));
                var ui = new Design.DesignUi(m_shell);
                int clicks = 0;
                EventHandler<CyMarginClickedEventArgs> clicked = (sender, e) => clicks++;
                m_shell.Run(() => ed.MarginClicked += clicked);
                // The box at the margin's right edge, on the line where the fold starts.
                var box = m_shell.Run(() =>
                {
                    SyntaxEditor editor = ed.SyntaxEditor;
                    Control margin = editor.Controls.Cast<Control>().Single(k => !(k is RichTextBox));
                    RichTextBox text = editor.Controls.OfType<RichTextBox>().Single();
                    int y = text.GetPositionFromCharIndex(doc.Lines[doc.Lines.IndexOf(body.StartOffset)].StartOffset).Y + text.Top + editor.Font.Height / 2;
                    return editor.PointToScreen(new System.Drawing.Point(margin.Right - 9, y));
                });
                ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => (long)ed.FindForm().Handle).ToString());
                ui.Click(box);
                m_shell.Run(() => ed.MarginClicked -= clicked);
                Assert.False(m_shell.Run(() => body.Expanded));
                Assert.Equal(0, clicks);
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Keys typed mid-way in a long file recolour only the text they changed and what its colour
        // reaches (an opened comment, up to the next */): no other line is selected, nor drawn.
        // Inline diagnostics are off: their marks come from a background parse, some time after the
        // keys (the "/" alone marked an error until the parse of "/*" answers), each recolouring a range.
        [Fact]
        public void TypingInALongFileRecoloursOnlyWhatTheKeysChanged()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "big.c");
            File.WriteAllText(c, string.Concat(Enumerable.Range(1, 2000).Select(i => "int v" + i + " = " + i + "; /* line */\n")));
            var settings = CyApp.AquireSettings<NorleNo.Common.Editors.Properties.CyFileEditorSettings>();
            m_shell.Run(() => settings.EnableInlineDiagnostics = false);
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                RichTextBox box = m_shell.Run(() => ShellFixture.Descendants(ed).OfType<RichTextBox>().Single());
                m_shell.Run(() => ed.GoTo(0, 1001));
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "End");
                // The line in the middle of the view: the next line, which the comment reaches, is in
                // sight (text out of sight is coloured once it shows).
                m_shell.Run(() => ed.SyntaxEditor.SelectedView.EnsureVisible(doc.Lines[1000].StartOffset, true));
                m_shell.Pump();
                int first = int.MaxValue, last = 0, length = m_shell.Run(() => doc.Length);
                // Where the box is made to select (and to scroll to): the start of each selection.
                EventHandler selected = (sender, e) => { first = Math.Min(first, box.SelectionStart); last = Math.Max(last, box.SelectionStart); };
                m_shell.Run(() => box.SelectionChanged += selected);
                ShellFixture.Type("/*");
                Assert.True(WaitFor(m_shell, () => doc.Length == length + 2));
                m_shell.Pump();
                m_shell.Run(() =>
                {
                    box.SelectionChanged -= selected;
                    Assert.InRange(first, doc.Lines[1000].StartOffset, doc.Lines[1000].EndOffset);
                    Assert.InRange(last, first, doc.Lines[1001].EndOffset);
                    // The next line, up to its */, is drawn as the comment it now is.
                    box.Select(doc.Lines[1000].EndOffset - 2, 2);
                    System.Drawing.Color comment = box.SelectionColor;
                    box.Select(doc.Lines[1001].StartOffset, 3);
                    Assert.Equal(comment, box.SelectionColor);
                });
            }
            finally
            {
                m_shell.Run(() => settings.EnableInlineDiagnostics = true);
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Letters typed mid-way in a 2,000-line file are coloured without the box building its whole
        // text again for each token: Mono builds it on each selection, then raises SelectionChanged,
        // where each new string read is a build (a few a key, not one per selection).
        [Fact]
        public void TypingInALongFileBuildsItsTextAFewTimesAKey()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "long.c");
            File.WriteAllText(c, string.Concat(Enumerable.Range(1, 2000).Select(i => "int v" + i + " = " + i + "; /* line */\n")));
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                RichTextBox box = m_shell.Run(() => ShellFixture.Descendants(ed).OfType<RichTextBox>().Single());
                m_shell.Run(() => ed.GoTo(0, 1000));
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "End Return");
                m_shell.Pump();
                int length = m_shell.Run(() => doc.Length), builds = 0;
                string last = null;
                EventHandler selected = (sender, e) => { string text = box.Text; if (!ReferenceEquals(text, last)) builds++; last = text; };
                m_shell.Run(() => box.SelectionChanged += selected);
                ShellFixture.Xdo("type", "--delay", "100", "abcde");
                Assert.True(WaitFor(m_shell, () => doc.Length == length + 5));
                m_shell.Pump();
                m_shell.Run(() => box.SelectionChanged -= selected);
                Assert.InRange(builds, 1, 3 * 5);
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // Tools > Options > Text Editor > General: "Show line numbers" unticked and OK hides the
        // open editor's line numbers (Mono's binding does not follow the settings' changes).
        [Fact]
        public void UntickedShowLineNumbersHidesTheOpenEditorsLineNumbers()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "lines.c");
            File.WriteAllText(c, "int a;\n");
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Assert.True(m_shell.Run(() => ed.SyntaxEditor.LineNumberMarginVisible));
                m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
                {
                    TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Text Editor").Nodes[0];
                    ShellFixture.Descendants(dialog).OfType<CheckBox>().Single(b => b.Text == "Show line numbers").Checked = false;
                    ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                Assert.False(m_shell.Run(() => ed.SyntaxEditor.LineNumberMarginVisible));
            }
            finally
            {
                CloseAll(m_shell);
                var settings = CyApp.AquireSettings<NorleNo.Common.Editors.Properties.CyFileEditorSettings>();
                settings.ShowLineNumbers = true;
                settings.Save();
                Directory.Delete(dir, true);
            }
        }

        // Lines selected with Shift+Down are what the box highlights (it counts each line break of its
        // selection twice): commented and cut without the next line's first characters.
        [Fact]
        public void LinesSelectedWithShiftDownAreCommentedAndCutExactly()
        {
            string dir = MakeDir();
            string c = Path.Combine(dir, "six.c");
            File.WriteAllText(c, string.Concat(Enumerable.Range(1, 6).Select(i => "int a" + i + " = " + i + ";\n")));
            try
            {
                CyFileEditor ed = m_shell.Run(() => Open(m_shell.Framework, c));
                Document doc = ed.SyntaxEditor.Document;
                m_shell.Run(() => ed.GoTo(0, 2));
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "shift+Down shift+Down");
                Assert.Equal("int a2 = 2;\nint a3 = 3;\n", m_shell.Run(() => ed.SyntaxEditor.SelectedView.Selection.Text));
                Menu(m_shell, "&Edit", "Ad&vanced", "&Comment Selection");
                Assert.Equal("int a1 = 1;\n//int a2 = 2;\n//int a3 = 3;\nint a4 = 4;\n", m_shell.Run(() => doc.GetSubstring(0, doc.Lines[4].StartOffset)));
                m_shell.Run(() => ed.GoTo(0, 2));
                CodeIntelligenceTests.Keys(m_shell, ed, "key", "shift+Down shift+Down ctrl+x");
                Assert.Equal("int a1 = 1;\nint a4 = 4;\n", m_shell.Run(() => doc.GetSubstring(0, doc.Lines[2].StartOffset)));
            }
            finally
            {
                CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        private static System.Collections.Generic.IEnumerable<Button> AllButtons(Control root)
        {
            foreach (Control c in root.Controls)
            {
                if (c is Button b) yield return b;
                foreach (var d in AllButtons(c)) yield return d;
            }
        }
    }
}
