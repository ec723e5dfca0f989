using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt;
using NorleNo.Tests.Editor;
using Xunit;

namespace NorleNo.Tests.Design
{
    // File > Page Setup on a new design's TopDesign opens the page setup dialog; the
    // orientation chosen there (the other one than offered) is the one File > Print Preview then
    // shows, its pages drawn turned so.
    [Collection("Shell")]
    public class PageSetupTests
    {
        private readonly Shell.ShellFixture m_shell;
        public PageSetupTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void OrientationChosenInPageSetupIsUsedByPrintPreview()
        {
            try
            {
                var doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                // A click on the schematic makes it the document the File menu acts on.
                var ui = new DesignUi(m_shell);
                var canvas = ui.CanvasOf(doc);
                ui.Click(ui.ScreenOfClient(canvas, m_shell.Run(() => new System.Drawing.Point(canvas.Width / 2, canvas.Height / 2))));
                bool landscape = false;
                ToolStripMenuItem pageSetup = EditorDocumentTests.MenuItem(m_shell, "&File", "Pa&ge Setup...");
                m_shell.WithDialog(() => pageSetup.PerformClick(), f => f.Text == "Page Setup", f =>
                {
                    var controls = Shell.ShellFixture.Descendants(f).ToArray();
                    landscape = !controls.OfType<RadioButton>().Single(r => r.Text.Replace("&", "") == "Landscape").Checked;
                    controls.OfType<RadioButton>().Single(r => r.Text.Replace("&", "") == (landscape ? "Landscape" : "Portrait")).Checked = true;
                    controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                ToolStripMenuItem preview = EditorDocumentTests.MenuItem(m_shell, "&File", "Print Pre&view");
                System.Drawing.Printing.PrintDocument document = null;
                m_shell.WithDialog<PrintPreviewDialog>(() => preview.PerformClick(), f =>
                {
                    // The preview is made as the dialog is first drawn.
                    for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                    Assert.Equal(landscape, f.Document.DefaultPageSettings.Landscape);
                    // The page as the preview draws it (the document printed as it is shown) is
                    // turned as chosen.
                    var drawn = new System.Drawing.Printing.PreviewPrintController();
                    var shown = f.Document.PrintController;
                    f.Document.PrintController = drawn;
                    f.Document.Print();
                    f.Document.PrintController = shown;
                    System.Drawing.Image page = drawn.GetPreviewPageInfo()[0].Image;
                    Assert.Equal(landscape, page.Width > page.Height);
                    document = f.Document;
                    f.Close();
                });
                // The preview gives the document its own (standard) print controller back, so
                // that a later preview shows the pages and a print goes to the printer.
                Assert.IsType<System.Drawing.Printing.StandardPrintController>(m_shell.Run(() => document.PrintController));
            }
            finally
            {
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }
    }
}
