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
    // J13: source files opened as File > Open does (through the document manager) get the editor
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

                });
                CyFileEditor ed = m_shell.Run(() => Open(fwk, c));
                Document doc = ed.SyntaxEditor.Document;

                // Go To line 3 (Edit > Go To), then comment, indent, undo and redo it.
                m_shell.WithDialog<CyGoToBox>(() => fwk.RaiseCommand(CyCommandIDs.EditGoTo), box =>
                {
                    box.Controls[0].Controls.OfType<NumericUpDown>().Single().Value = 3;
                    ((Button)box.AcceptButton).PerformClick();
                });
                m_shell.Run(() =>
                {
                    Assert.Equal("C", doc.Language.Key);
                    Assert.Equal("ReservedWordToken", KeyAt(ed, "return"));
                    Assert.Equal(2, ed.SyntaxEditor.Caret.DocumentPosition.Line);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditAdvCommentSelection));
                    Assert.Equal("//    return a + 1;", doc.Lines[2].Text);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditUndo));
                    Assert.Equal("    return a + 1;", doc.Lines[2].Text);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditRedo));
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditAdvUncommentSelection));
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditAdvIncreaseLineIndent));
                    Assert.Matches("^(\t|    )    return a", doc.Lines[2].Text);
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditAdvDecreaseLineIndent));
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
                    OutliningNode body = doc.Outlining.RootNode.FindNodeRecursive(ed.SyntaxEditor.Caret.Offset);
                    Assert.NotNull(body);
                    bool expanded = body.Expanded;
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditOutToggleOutlining));
                    Assert.NotEqual(expanded, body.Expanded);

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
    }
}
