using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Editors;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Editor
{
    // An open C file gets its diagnostics, its Code Explorer outline, Go To Definition and
    // completion (after three letters of a name, and with Ctrl+Space) from libclang through the
    // clang wrapper, on the editor's unsaved text.
    [Collection("Shell")]
    public class CodeIntelligenceTests
    {
        private readonly ShellFixture m_shell;
        public CodeIntelligenceTests(ShellFixture shell) { m_shell = shell; }

        private bool WaitFor(Func<bool> check) { return EditorDocumentTests.WaitFor(m_shell, check); }

        /// <summary>Types text (type) or presses a key (key, xdotool's name) in the editor, as the
        /// keyboard does through the X server. With no list open, the editor is clicked first (and
        /// the caret put back), as a user does before typing: that also ends a menu left active.
        /// It returns once the editor has had every key's release: under load the last keys came
        /// after xdotool had ended, so the next call put the caret back before them (Ctrl+Space
        /// between "t" and "w").</summary>
        internal static void Keys(ShellFixture shell, CyFileEditor ed, string how, string keys)
        {
            var at = shell.Run(() =>
            {
                SyntaxEditor editor = ed.SyntaxEditor;
                Point p = editor.PointToScreen(new Point(editor.Width / 2, editor.Height - 4));
                return new { Window = (long)ed.FindForm().Handle, p.X, p.Y, Caret = editor.Caret.Offset, Open = editor.IntelliPrompt.MemberList.Visible };
            });
            Xdotool("windowfocus", "--sync", at.Window.ToString());
            if (!at.Open)
            {
                // The click (on the last line shown) moves the caret, maybe only after the display
                // has handed it on: the caret is put back once the editor has had the click's
                // release. (A click soon after the last one is a double click, which moves no caret.)
                int clicked = 0;
                MouseEventHandler click = (sender, e) => clicked++;
                shell.Run(() => ed.SyntaxEditor.MouseUp += click);
                Xdotool("mousemove", at.X.ToString(), at.Y.ToString(), "click", "1");
                EditorDocumentTests.WaitFor(shell, () => clicked > 0);
                shell.Run(() => { ed.SyntaxEditor.MouseUp -= click; ed.SyntaxEditor.Caret.Offset = at.Caret; ed.SyntaxEditor.Focus(); });
            }
            else
                shell.Run(() => ed.SyntaxEditor.Focus());
            int released = 0;
            KeyEventHandler up = (sender, e) => released++;
            shell.Run(() => ed.SyntaxEditor.KeyUp += up);
            // The keys once the editor has the keyboard: a Ctrl or Shift pressed while the focus still moves is lost.
            EditorDocumentTests.WaitFor(shell, () => ed.SyntaxEditor.ContainsFocus);
            if (how == "key")
                ShellFixture.Key(keys.Split(' '));
            else
                Xdotool(how, "--delay", "60", keys);
            EditorDocumentTests.WaitFor(shell, () => released >= (how == "type" ? keys.Length : keys.Split(' ', '+').Length));
            shell.Run(() => ed.SyntaxEditor.KeyUp -= up);
        }

        private static void Xdotool(params string[] args)
        {
            using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdotool", string.Join(" ", args)) { UseShellExecute = false }))
                Assert.True(p.WaitForExit(10000));
        }

        [Fact]
        public void OpenCFileGetsDiagnosticsOutlineGoToDefinitionAndCompletion()
        {
            string dir = EditorDocumentTests.MakeDir();
            string c = Path.Combine(dir, "main.c");
            File.WriteAllText(c, "int counter_value;\n\nint twice(int v)\n{\n    return v * 2;\n}\n\nint main(void)\n{\n    return twice(3);\n}\n");
            WellaTo fwk = m_shell.Framework;
            try
            {
                CyFileEditor ed = m_shell.Run(() => EditorDocumentTests.Open(fwk, c));
                Document doc = ed.SyntaxEditor.Document;
                var explorer = m_shell.Run(() => fwk.ToolWindows.OfType<CyCodeOutlineWindow>().Single());
                var tree = m_shell.Run(() => ShellFixture.Descendants(explorer).OfType<CyTreeView>().Single());

                // Code Explorer lists both functions of the file, and its tree is drawn (not left
                // in an update).
                Assert.True(WaitFor(() => tree.GetAllNodesInTree().Any(n => n.Text.Contains("twice"))
                                       && tree.GetAllNodesInTree().Any(n => n.Text.Contains("main"))));
                Assert.False(m_shell.Run(() => tree.Updating));

                // An edit not yet saved: an undeclared name is marked on its line.
                m_shell.Run(() => doc.InsertText(DocumentModificationType.Typing, doc.Text.IndexOf("return twice"), "q = 1;\n    "));
                SpanIndicatorLayer layer = m_shell.Run(() => doc.SpanIndicatorLayers.Cast<SpanIndicatorLayer>().Single(l => l.Key == "Diagnostics"));
                Assert.True(WaitFor(() => layer.Count > 0), "diagnostics");
                m_shell.Run(() =>
                {
                    SpanIndicator mark = layer[0];
                    Assert.Equal(9, doc.Lines.IndexOf(mark.TextRange.StartOffset));
                    Assert.StartsWith("use of undeclared identifier", (string)mark.Tag);

                    // Go To Definition on the call moves the caret to the function's line.
                    ed.SyntaxEditor.Caret.Offset = doc.Text.IndexOf("twice(3)") + 1;
                    ed.SyntaxEditor.Focus();
                    Assert.True(fwk.RaiseCommand(CyFileEditorFactoryPlugin.EditGotoDefinitionId));
                });
                Assert.True(WaitFor(() => ed.SyntaxEditor.Caret.DocumentPosition.Line == 2), "definition");

                // Three letters of a known name open the list with it; Enter puts it in.
                IntelliPromptMemberList list = ed.SyntaxEditor.IntelliPrompt.MemberList;
                m_shell.Run(() => ed.SyntaxEditor.Caret.Offset = doc.Text.IndexOf("q = 1;") + "q = 1;".Length);
                Keys(m_shell, ed, "key", "Return");
                Keys(m_shell, ed, "type", "cou");
                Assert.True(WaitFor(() => list.Visible), "completion list");
                Assert.Contains(m_shell.Run(() => list.Cast<IntelliPromptMemberListItem>().Select(i => i.Text).ToList()), t => t == "counter_value");
                Keys(m_shell, ed, "key", "Return");
                Assert.Matches("q = 1;\\n\\s*counter_value\\n", m_shell.Run(() => doc.Text));

                // Ctrl+Space after two letters asks for the list at once.
                Keys(m_shell, ed, "type", ";");
                Keys(m_shell, ed, "key", "Return");
                Keys(m_shell, ed, "type", "tw");
                Assert.False(m_shell.Run(() => list.Visible));
                Keys(m_shell, ed, "key", "ctrl+space");
                Assert.True(WaitFor(() => list.Visible && list.Cast<IntelliPromptMemberListItem>().Any(i => i.Text == "twice")), "Ctrl+Space");
                Keys(m_shell, ed, "key", "Escape");
            }
            finally
            {
                EditorDocumentTests.CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        // A completion list closes when a click on another file's tab takes the keyboard from its
        // editor (it stayed over the other file, and Escape there did not close it).
        [Fact]
        public void ACompletionListClosesOnAClickOnAnotherFilesTab()
        {
            string dir = EditorDocumentTests.MakeDir();
            string other = Path.Combine(dir, "other.c"), c = Path.Combine(dir, "main.c");
            File.WriteAllText(other, "int other;\n");
            File.WriteAllText(c, "int counter_value;\n\nint main(void)\n{\n    \n}\n");
            try
            {
                CyFileEditor edOther = m_shell.Run(() => EditorDocumentTests.Open(m_shell.Framework, other));
                CyFileEditor ed = m_shell.Run(() => EditorDocumentTests.Open(m_shell.Framework, c));
                IntelliPromptMemberList list = ed.SyntaxEditor.IntelliPrompt.MemberList;
                m_shell.Run(() => ed.SyntaxEditor.Caret.Offset = ed.SyntaxEditor.Document.Text.IndexOf("    \n") + 4);
                Keys(m_shell, ed, "type", "cou");
                Assert.True(WaitFor(() => list.Visible), "completion list");
                var tabs = m_shell.Run(() => (TabControl)edOther.Parent.Parent);
                Point p = m_shell.Run(() =>
                {
                    Rectangle tab = tabs.GetTabRect(tabs.TabPages.IndexOf((TabPage)edOther.Parent));
                    return tabs.PointToScreen(new Point(tab.X + tab.Width / 2, tab.Y + tab.Height / 2));
                });
                Xdotool("mousemove", p.X.ToString(), p.Y.ToString(), "click", "1");
                Assert.True(WaitFor(() => tabs.SelectedTab == edOther.Parent), "other file's tab");
                Assert.True(WaitFor(() => !list.Visible), "completion list closed");
            }
            finally
            {
                EditorDocumentTests.CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }
    }
}
