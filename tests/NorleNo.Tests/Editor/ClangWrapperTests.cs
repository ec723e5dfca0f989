using System.IO;
using System.Linq;
using NorleNo.Common.Tools.ClangWrapper;
using Xunit;

namespace NorleNo.Tests.Editor
{
    // J14: C diagnostics come from libclang through the wrapper; the editor's unsaved text is
    // parsed in place of the file on disk.
    public class ClangWrapperTests
    {
        [Fact]
        public void UnsavedTextIsParsedInsteadOfTheFileAndItsErrorIsReportedWithAFixIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-clang-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "main.c");
            File.WriteAllText(file, "int main(void) { return 0; }\n");
            try
            {
                using (var index = new CyCxIndex())
                {
                    using (CyCxTranslationUnit clean = index.CreateTranslationUnit(file, new string[0], null))
                    {
                        Assert.Empty(clean.GetDiagnostics());
                    }

                    string edited = "int main(void)\n{\n    int a = b;\n    return a\n}\n";
                    using (CyCxTranslationUnit tu = index.CreateTranslationUnit(file, new string[0],
                        new[] { new CyCxUnsavedFile(edited, file) }))
                    {
                        var errors = tu.GetDiagnostics().Where(d => d.Severity >= 3).ToList();
                        Assert.Equal(2, errors.Count);

                        CyCxDiagnostic undeclared = errors[0];
                        Assert.Equal(3u, undeclared.Location.Line);
                        Assert.Equal(13u, undeclared.Location.Column);
                        Assert.True(undeclared.Location.IsFromMainFile);
                        Assert.Contains("'b'", undeclared.Spelling);

                        CyCxDiagnostic semicolon = errors[1];
                        Assert.Equal(4u, semicolon.Location.Line);
                        Assert.Equal(";", semicolon.FixIts.Single().Value);
                    }
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
