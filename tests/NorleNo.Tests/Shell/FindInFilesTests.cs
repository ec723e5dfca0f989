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
    // J4: Edit > Find and Replace > Find in Files over a folder lists the matches in Find Results 1;
    // Replace in Files changes the files on disk.
    [Collection("Shell")]
    public class FindInFilesTests
    {
        private readonly ShellFixture m_shell;
        public FindInFilesTests(ShellFixture shell) { m_shell = shell; }

        private string[] RunRequest(CyFindReplaceState state, CyFindReplaceOperation operation, string dir, string replacement)
        {
            WellaTo fwk = m_shell.Framework;
            m_shell.Run(() =>
            {
                CyFindResultsToolWindow results = fwk.FindReplaceManager.GetResultsWindow(CyFindReplaceMgr.RESULT_WINDOW_1_ID);
                results.Clear();
                CyFindReplaceRequest request = CyFindReplaceRequest.CreateRequest(state, CyFindReplaceSearchOptions.MATCH_CASE,
                    CyFindReplaceUseType.LITERAL, operation, "needle", replacement, "*.txt",
                    new CyDirectoryFindReplaceScope(fwk.DocumentManager, dir), CyFindReplaceResultOptions.RESULT_WINDOW_1);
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
    }
}
