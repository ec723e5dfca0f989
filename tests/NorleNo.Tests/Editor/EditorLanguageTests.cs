/*
 * Checks that automatic outlining of a Verilog document folds its directive regions and comments.
 * The language definition is found by searching upward from the test assembly's folder. Load sets
 * the language and the outlining mode, then assigns the text. Each test reads nodes from the
 * outlining tree's RootNode and compares their CollapsedText and EndOffset with offsets worked out
 * from the test's own source string.
 */
using System.IO;
using System.Linq;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
using NorleNo.Common.Editors;
using Xunit;

namespace NorleNo.Tests.Editor
{
    // A Verilog file is outlined by the language its definition file
    // (install/conf/cylanguagedef.Verilog.xml) names, CyVlogDynamicOutliningLanguage: directive
    // regions and comments fold with their own collapsed text.
    public class EditorLanguageTests
    {
        /// <summary>
        /// Each pass checks install/conf/&lt;name&gt; under one more parent, starting from the
        /// assembly's own folder, and returns the first path that exists. For example, from
        /// repo/tests/bin it tries repo/tests/bin, then repo/tests, then repo. Past the drive root
        /// dir becomes null, and the loop ends in FileNotFoundException.
        /// </summary>
        internal static string ConfFile(string name)
        {
            for (var dir = new DirectoryInfo(System.IO.Path.GetDirectoryName(typeof(EditorLanguageTests).Assembly.Location)); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "install", "conf", name);
                if (File.Exists(path)) return path;
            }
            throw new FileNotFoundException(name);
        }

        static Document Load(string text)
        {
            var doc = new Document();
            doc.Language = DynamicSyntaxLanguage.LoadFromXml(ConfFile("cylanguagedef.Verilog.xml"), XmlLoadOptions.None);
            doc.Outlining.Mode = OutliningMode.Automatic;
            doc.Text = text;
            return doc;
        }

        [Fact]
        public void DirectiveRegionAndCommentFoldWithTheirOwnCollapsedText()
        {
            string text = "`ifdef SIM\n/* a\n   b */\n`endif\n";
            Document doc = Load(text);

            OutliningNode directive = doc.Outlining.RootNode[0];
            Assert.Equal("...", directive.CollapsedText);
            // With this text, `endif starts at offset 24 and is 6 long, so the directive region
            // must end at 30, just after `endif.
            Assert.Equal(text.IndexOf("`endif") + "`endif".Length, directive.EndOffset);
            OutliningNode comment = directive[0];
            Assert.Equal("/* ... */", comment.CollapsedText);
            Assert.Equal(text.IndexOf("*/") + 2, comment.EndOffset);
        }

        [Fact]
        public void DirectiveRegionWithElsifFoldsUpToItsEndif()
        {
            string text = "`ifdef SIM\nwire a;\n`elsif FPGA\nwire b;\n`endif\nwire c;\n";
            Document doc = Load(text);

            // `endif sits at 39, so the region ends at 45. It runs past the `elsif branch and
            // stops before "wire c;".
            Assert.Equal(text.IndexOf("`endif") + "`endif".Length, doc.Outlining.RootNode[0].EndOffset);
        }
    }
}
