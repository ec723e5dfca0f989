/*
 * Unit tests for several base utilities. They cover Windows-style command-line splitting checked
 * against the program's own argument escaping, persistent paths relative to an anchor folder,
 * reading INI files, calls deferred while a method is suspended, translation of document locations
 * chosen by file extension, and hypergraph lookup by id after reordering. Abs builds absolute
 * paths under a fixed folder in the temp directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class Base2RuleTests
    {
        private static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetTempPath(), "cyperpathtests"));

        private static CyAbsPath Abs(params string[] parts)
        {
            // Joins the parts under Root. Convert returns a result wrapper whose Value is the
            // absolute path.
            return CyAbsPath.Convert(Path.Combine(Root, Path.Combine(parts))).Value;
        }

        /// <summary>
        /// Each argument is escaped and put between "first" and "last". Splitting must give exactly
        /// three arguments with the middle one equal to the input. This includes the empty string
        /// and trailing backslashes, which would escape the closing quote if they were left
        /// undoubled.
        /// </summary>
        [Theory]
        [InlineData("plain")]
        [InlineData("with space")]
        [InlineData("quote\"inside")]
        [InlineData("trailing\\")]
        [InlineData("c:\\dir with space\\")]
        [InlineData("")]
        public void CommandLineSplitReadsBackEscapedArguments(string arg)
        {
            CyErr err;
            // The double space before "last" checks that a run of spaces separates arguments
            // without adding an empty one.
            string[] args = CyPInvoke.CommandLineToArgvW("first " + CyProcess.EscapeArgument(arg) + "  last", out err);
            Assert.True(err.IsOk);
            Assert.Equal(new[] { "first", arg, "last" }, args);
        }

        [Fact]
        public void CommandLineSplitKeepsBackslashesNotBeforeQuotes()
        {
            int argc;
            CyErr err;
            // Backslashes not before a quote stay as written, so a\\b is kept. The quoted part
            // joins "c d" with e into "c de". Three backslashes before a quote give one backslash
            // and a literal quote, so the third argument is \"x.
            string[] args = CyPInvoke.CommandLineToArgvW(@"a\\b ""c d""e \\\""x", out argc, out err);
            Assert.Equal(3, argc);
            Assert.Equal(new[] { @"a\\b", "c de", "\\\"x" }, args);
        }

        [Fact]
        public void PersistentPathIsRelativeToItsAnchorAndConvertsBack()
        {
            CyAbsPath anchor = Abs("wks", "prj");
            // main.c lies under the anchor and gives src/main.c. a.h is in a sibling folder and
            // gives ../lib/a.h, and converting that back with the same anchor must return the
            // original absolute path.
            CyPerPath inside = CyPerPath.Convert(Abs("wks", "prj", "src", "main.c"), anchor).Value;
            CyPerPath beside = CyPerPath.Convert(Abs("wks", "lib", "a.h"), anchor).Value;

            Assert.Equal(Path.Combine("src", "main.c"), inside.ToString());
            Assert.Equal(Path.Combine("..", "lib", "a.h"), beside.ToString());
            Assert.Equal(Abs("wks", "lib", "a.h"), CyAbsPath.Convert(beside, anchor).Value);
        }

        [Fact]
        public void WithinCorralPutsOutsidePathsIntoTheAnchor()
        {
            CyAbsPath anchor = Abs("wks", "prj");
            // With these flags, a path outside the anchor gives only its file name, as if it were
            // in the anchor, while a path inside keeps its subfolders.
            CyPersistentFlags flags = CyPersistentFlags.ForceRelativePath | CyPersistentFlags.DefaultWithinCorral;

            Assert.Equal("ds.pdf", CyPerPath.Convert(Abs("docs", "ds.pdf"), anchor, flags).Value.ToString());
            Assert.Equal(Path.Combine("doc", "ds.pdf"),
                CyPerPath.Convert(Abs("wks", "prj", "doc", "ds.pdf"), anchor, flags).Value.ToString());
        }

        [Fact]
        public void IniFileReadsSectionsWithoutRegardToCase()
        {
            string file = Path.GetTempFileName();
            try
            {
                // The content has a comment line, section names in different cases, a quoted value
                // with a space and a key given twice. The checks expect lookups to ignore case,
                // quotes to be dropped, the first duplicate to win and a missing key to give an
                // empty string.
                File.WriteAllText(file, "; tools\r\n[ARM]\r\nVERSION = 5.1\r\nPATH=\"c:\\arm tools\"\r\n[uv2]\r\nRTEPATH=x\r\nRTEPATH=y\r\n");
                CyINIFile ini = new CyINIFile(file);
                Assert.Equal("5.1", ini.GetValue("arm", "version"));
                Assert.Equal("c:\\arm tools", ini.GetValue("ARM", "PATH"));
                Assert.Equal("x", ini.GetValue("UV2", "RTEPATH"));
                Assert.Equal(string.Empty, ini.GetValue("ARM", "MISSING"));
            }
            finally
            {
                File.Delete(file);
            }
            // Reading after the file has been deleted must also give an empty string rather than
            // throw.
            Assert.Equal(string.Empty, new CyINIFile(file).GetValue("ARM", "VERSION"));
        }

        [Fact]
        public void DeferredCallWithArgumentRunsOnceOnResume()
        {
            CySuspendResumeMethod method = new CySuspendResumeMethod();
            List<int> calls = new List<int>();
            Action<int> record = calls.Add;
            // While the method is suspended, calls are queued, and a repeated call with the same
            // argument is kept once, so 1, 1, 2 gives 1, 2 on resume. After resume, a call runs at
            // once.
            using (method.Suspend())
            {
                method.CallOrDeferMethod(record, 1);
                method.CallOrDeferMethod(record, 1);
                method.CallOrDeferMethod(record, 2);
                Assert.Empty(calls);
            }
            Assert.Equal(new[] { 1, 2 }, calls);
            method.CallOrDeferMethod(record, 3);
            Assert.Equal(new[] { 1, 2, 3 }, calls);
        }

        [Fact]
        public void TranslatorIsChosenByExtensionAndKeepsOrder()
        {
            CyDocLocTranslator translator = CyDocLocTranslator.GetInstance();
            // The translator is a shared instance. Registering .b2test here makes it replace each
            // location with that extension by two locations, in x.c and y.c.
            translator.RegisterTranslator(".b2test", locs =>
            {
                List<CyDocLoc> result = new List<CyDocLoc>();
                foreach (CyDocLoc loc in locs)
                {
                    result.Add(new CyDocLoc("x.c", "linecol", loc.FileLoc, loc.FileLoc));
                    result.Add(new CyDocLoc("y.c", "linecol", loc.FileLoc, loc.FileLoc));
                }
                return result;
            });
            // The extension matches regardless of case (top.B2TEST). The two replacements take the
            // place of that one entry, between first.v and last.v.
            List<CyDocLoc> translated = translator.Translate(new List<CyDocLoc>
            {
                new CyDocLoc("first.v"), new CyDocLoc("top.B2TEST", "hdlpath", "u1", "u1"), new CyDocLoc("last.v"),
            });
            Assert.Equal(new[] { "first.v", "x.c", "y.c", "last.v" }, translated.ConvertAll(l => l.FileName).ToArray());
        }

        // After OrderNodesEdges has sorted the lists, ids still name their own node and edge.
        [Fact]
        public void HyperGraphFindsAndRemovesByIdAfterOrdering()
        {
            // Nodes are added as b, a, c and then sorted by their data. The test requires each
            // node and edge to keep its id after sorting.
            var graph = new CyHyperGraph<string, string>();
            CyHGraphNode<string, string> b = graph.AddNode("b"), a = graph.AddNode("a"), c = graph.AddNode("c");
            CyHGraphEdge<string, string> bc = graph.AddEdge("bc", b, c), ab = graph.AddEdge("ab", a, b);
            graph.OrderNodesEdges((x, y) => string.CompareOrdinal(x.Data, y.Data), (x, y) => string.CompareOrdinal(x.Data, y.Data));

            Assert.Same(b, graph.GetNodeById(b.Id));
            Assert.Same(bc, graph.GetEdgeById(bc.Id));
            // A bit set of size 3 with only b's bit set; adding an edge with it must give an edge
            // whose first node is b.
            CyBitSet ids = new CyBitSet(3);
            ids[b.Id] = true;
            Assert.Same(b, graph.AddEdge("b", ids).Nodes[0]);
            // Removing a must also remove its edge ab, from the graph and from b's edge list,
            // while c keeps its id.
            graph.RemoveNodeById(a.Id);
            Assert.Null(graph.GetNodeById(a.Id));
            Assert.Null(graph.GetEdgeById(ab.Id));
            Assert.Same(c, graph.GetNodeById(c.Id));
            Assert.DoesNotContain(ab, b.Edges);
        }
    }
}
