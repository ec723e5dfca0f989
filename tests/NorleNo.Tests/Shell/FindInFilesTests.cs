using System;
using System.IO;
using System.Linq;
using System.Threading;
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
            Assert.Equal("a pin\nno\nNeedle\n", File.ReadAllText(a));
            Assert.Equal("pin and pin\n", File.ReadAllText(Path.Combine(dir, "b.txt")));
            Assert.Equal("needle\n", File.ReadAllText(Path.Combine(dir, "c.log")));
        }
    }
}
