using System;
using System.IO;
using System.Linq;
using System.Threading;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Editors;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Editor
{
    // J14: an open C file gets its diagnostics, its Code Explorer outline and Go To Definition from
    // libclang through the clang wrapper, on the editor's unsaved text.
    [Collection("Shell")]
    public class CodeIntelligenceTests
    {
        private readonly ShellFixture m_shell;
        public CodeIntelligenceTests(ShellFixture shell) { m_shell = shell; }

        private bool WaitFor(Func<bool> check) { return EditorDocumentTests.WaitFor(m_shell, check); }

        [Fact]
        public void OpenCFileGetsDiagnosticsOutlineAndGoToDefinition()
        {
            string dir = EditorDocumentTests.MakeDir();
            string c = Path.Combine(dir, "main.c");
            File.WriteAllText(c, "int twice(int v)\n{\n    return v * 2;\n}\n\nint main(void)\n{\n    return twice(3);\n}\n");
            WellaTo fwk = m_shell.Framework;
            try
            {
                CyFileEditor ed = m_shell.Run(() => EditorDocumentTests.Open(fwk, c));
                Document doc = ed.SyntaxEditor.Document;
                var explorer = m_shell.Run(() => fwk.ToolWindows.OfType<CyCodeOutlineWindow>().Single());
                var tree = m_shell.Run(() => AllControls(explorer).OfType<CyTreeView>().Single());

                // Code Explorer lists both functions of the file.
                Assert.True(WaitFor(() => tree.GetAllNodesInTree().Any(n => n.Text.Contains("twice"))
                                       && tree.GetAllNodesInTree().Any(n => n.Text.Contains("main"))));

                // An edit not yet saved: an undeclared name is marked on its line.
                m_shell.Run(() => doc.InsertText(DocumentModificationType.Typing, doc.Text.IndexOf("return twice"), "q = 1;\n    "));
                SpanIndicatorLayer layer = m_shell.Run(() => doc.SpanIndicatorLayers.Cast<SpanIndicatorLayer>().Single(l => l.Key == "Diagnostics"));
                Assert.True(WaitFor(() => layer.Count > 0));
                m_shell.Run(() =>
                {
                    SpanIndicator mark = layer[0];
                    Assert.Equal(7, doc.Lines.IndexOf(mark.TextRange.StartOffset));
                    Assert.StartsWith("use of undeclared identifier", (string)mark.Tag);

                    // Go To Definition on the call moves the caret to the function's line.
                    ed.SyntaxEditor.Caret.Offset = doc.Text.IndexOf("twice(3)") + 1;
                    ed.SyntaxEditor.Focus();
                    Assert.True(fwk.RaiseCommand(CyFileEditorFactoryPlugin.EditGotoDefinitionId));
                });
                Assert.True(WaitFor(() => ed.SyntaxEditor.Caret.DocumentPosition.Line == 0));

                // Completion at the start of the call, as the member list asks for it, offers the
                // function.
                CyRsltOrErr<CyCompletionResults> completions = null;
                m_shell.Run(() =>
                {
                    DocumentPosition at = doc.OffsetToPosition(doc.Text.IndexOf("twice(3)"));
                    CyFileEditorFactoryPlugin.GetAppPlugin().GetEnhancedEditorSupporter(".c").GetCompletions(
                        fwk.DocumentManager, new CyFileLocation1(c, (uint)at.Line + 1, (uint)at.Character + 1),
                        true, true, true, SynchronizationContext.Current, r => completions = r);
                });
                Assert.True(WaitFor(() => completions != null));
                Assert.True(completions.IsOk);
                Assert.Contains(completions.Value.Completions, k => k.Chunks.Any(ch => ch.Text == "twice"));
            }
            finally
            {
                EditorDocumentTests.CloseAll(m_shell);
                Directory.Delete(dir, true);
            }
        }

        private static System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> AllControls(System.Windows.Forms.Control root)
        {
            foreach (System.Windows.Forms.Control c in root.Controls)
            {
                yield return c;
                foreach (var d in AllControls(c))
                    yield return d;
            }
        }
    }
}
