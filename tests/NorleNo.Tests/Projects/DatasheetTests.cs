using System;
using System.IO;
using System.Linq;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Device.FitLib.Models;
using NorleNo.Device.FitLib.Tools;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Projects
{
    // The datasheet of a created project, from the fitter data the build writes behind its
    // expiry check: the elaborated design and the datasheet info in the project's .cyfit, then
    // the datasheet command's generation as PDF, and the generator's RTF and TXT.
    [Collection("Shell")]
    public class DatasheetTests : ProjectSteps
    {
        public DatasheetTests(ShellFixture shell) : base(shell) { }

        [Fact]
        public void DatasheetIsGeneratedAsPdfRtfAndTxt()
        {
            string dir = NewFolder("datasheet");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Sheet");
                string prjDir = Shell.Run(() => project.VirtualDirectoryName);
                string cyfit = Path.Combine(prjDir, "Sheet.cyfit");
                Shell.Run(() =>
                {
                    // The fitter's options of the project, its elaboration (which starts the
                    // .cyfit) and the datasheet info it adds.
                    EvreRenOptions args;
                    EvreRenOptions.Create(TextWriter.Null, new[] { "-p", project.CanonicalName.ToString() }, out args, false);
                    EvreRenOptions options = args.CreateFromProject(project, prjDir);
                    Assert.Equal(cyfit, options.FitterDataFile);
                    string schematic = Directory.GetFiles(prjDir, "TopDesign.cysch", SearchOption.AllDirectories).Single();
                    // The fitter's messages, counted from none as in its own process.
                    var messages = new CyStsMsgMgr(CyStsMsgLevel.Max, CyStsMsgType.Default);
                    var hdl = new CyHdlOptions(project.SelectedDevice, project, messages, prjDir, schematic, options.FitterDataFile,
                        options.ControlFile, options.VerilogFile, options.SdcFile);
                    CyRsltOrErr<NorleNo.Common.Db.GarreTec.CyFullDesign> design = CyHdlGenerator.ElaborateDesign(hdl);
                    Assert.True(design.IsOk);
                    CyErr info = CyDatasheetGen.GenerateDatasheetInfo(design.Value, options);
                    Assert.True(info.IsOk, info.Message);
                });

                // PDF: the program's generation of the current project's datasheet, read as text.
                Assert.True(Shell.Run(() => PrjMgr.GenerateProjectDatasheet(project)).IsOk);
                WaitUntil(() => !PrjMgr.IsGeneratingDatasheet);
                string pdf = PdfText(Path.Combine(prjDir, "Sheet_datasheet.pdf"));
                Assert.Contains("Sheet", pdf);
                Assert.Contains("NRL4014SXI-28", pdf);
                Assert.Contains("Industrial", pdf);
                Assert.False(Directory.Exists(NordaVexGenGenerator.GetDSGenTempFolderPath(prjDir)));

                string rtf = Generate(project, cyfit, NordaVexDocRendererFactory.RenderType.RTF, Path.Combine(prjDir, "Sheet_datasheet.rtf"));
                Assert.StartsWith("{\\rtf", rtf);
                Assert.Contains("Sheet", rtf);
                Assert.Contains("NRL4014SXI-28", rtf);

                string txt = Generate(project, cyfit, NordaVexDocRendererFactory.RenderType.TXT, Path.Combine(prjDir, "Sheet_datasheet.txt"));
                Assert.Contains("Sheet", txt);
                Assert.Contains("NRL4014SXI-28", txt);
            }
            finally
            {
                // The finished datasheet showed the explorer's Datasheet view.
                Shell.Run(() => PrjMgr.ExplorerWindow.SelectedWrkspcViewMode = NorleNo.Common.ProjMgmt.GUI.CyWrkspcViewMode.Source);
                CloseWorkspace();
            }
        }

        // The TXT renderer writes a paragraph's formatted run; a table of long words
        // is scaled to the page width.
        [Fact]
        public void TxtKeepsFormattedTextAndTablesFitThePage()
        {
            var doc = new MigraDocCore.DocumentObjectModel.Document();
            var para = doc.AddSection().AddParagraph("plain ");
            para.AddFormattedText("bold", MigraDocCore.DocumentObjectModel.TextFormat.Bold);
            var renderer = new NordaVexDocTxtRenderer();
            renderer.SetDocument(doc);
            Assert.True(renderer.RenderDocument(null, 0, 100));
            string txt = Path.Combine(NewFolder("txtrender"), "out.txt");
            Assert.True(renderer.SaveFile(txt));
            renderer.Close();
            Assert.Contains("plain bold", File.ReadAllText(txt));

            string word = new string('w', 30);
            var table = NordaVexTableGenerator.GenerateTable(doc, new[] { "A", "B", "C" }.Select(t => new ColumnHeaderData(t)).ToList(),
                Enumerable.Repeat(word, 6).ToList());
            double page = doc.DefaultPageSetup.PageWidth.Point - doc.DefaultPageSetup.LeftMargin.Point - doc.DefaultPageSetup.RightMargin.Point;
            Assert.True(table.Columns.Cast<MigraDocCore.DocumentObjectModel.Tables.Column>().Sum(c => c.Width.Point) <= page);
        }

        /// <summary>The generator's run in the format, to its completion, and the file it wrote.</summary>
        private string Generate(CyPrjMgmtProjectPrivoNoExe project, string cyfit, NordaVexDocRendererFactory.RenderType type, string expected)
        {
            var done = new ManualResetEventSlim();
            CyErr status = null;
            string output = null;
            Shell.Run(() =>
            {
                // The image providers as the datasheet command hands them on.
                var gen = new NordaVexGenGenerator(project, PrjMgr.BuildProgressMonitor, type);
                gen.SchematicImageProvider = PrjMgr.pvt_GetSchematicImageProvider();
                gen.PinLayoutImageProvider = PrjMgr.pvt_GetPinImageProvider();
                CyErr err = gen.BeginGenerate((s, path) => { status = s; output = path; done.Set(); }, () => done.Set(), type, cyfit);
                Assert.True(err.IsOk, err.Message);
            });
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            Assert.True(status != null && status.IsOk, status == null ? "cancelled" : status.Message);
            Assert.Equal(expected, output);
            return File.ReadAllText(output);
        }

        private static string PdfText(string pdf)
        {
            using (var text = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "\"" + pdf + "\" -")
                { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = text.StandardOutput.ReadToEnd();
                Assert.True(text.WaitForExit(10000));
                Assert.Equal(0, text.ExitCode);
                return output;
            }
        }
    }
}
