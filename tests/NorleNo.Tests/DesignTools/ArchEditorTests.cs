using System;
using System.IO;
using System.Linq;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.DesignTools
{
    /// <summary>What the client saw in the program started with -.archedit.</summary>
    public class ArchEditResult : Shell.AutomationResult
    {
        public string Folder { get; set; }
        public string Document { get; set; }
        public bool IsDiagram { get; set; }
        public string Sheets { get; set; }
    }

    /// <summary>
    /// A user of the program started with -.archedit: a library project, and in it a component's
    /// misc file named m0s8.cyarch, which the architecture editor makes and opens.
    /// </summary>
    public class ArchEditClient : Shell.AutomationClient
    {
        protected override void Drive(ICyAutoApp app, Shell.AutomationResult shared)
        {
            var result = (ArchEditResult)shared;
            ICyAutoPmLibPrj prj;
            CyAutoErr err = app.ProjectManager.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", result.Folder), out prj);
            if (err.IsNotOk) throw new InvalidOperationException(err.Message);
            ICyAutoPmItem item;
            err = ((ICyAutoPmPrj)prj).CreateNewCompItem(new CyAutoPmNewMiscInfo("m0s8", "m0s8.cyarch"), out item);
            if (err.IsNotOk) throw new InvalidOperationException(err.Message);
            ICyAutoFwkDoc doc = app.DocumentManager.OpenedDocuments.FirstOrDefault(d => d.FileName.EndsWith("m0s8.cyarch"));
            result.Document = doc == null ? null : doc.FileName;
            result.IsDiagram = doc != null && doc.IsSchematicDocument;
            if (result.IsDiagram)
                result.Sheets = string.Join(",", ((ICyAutoGdeDoc)doc).Sheets.Select(s => s.SheetName));
            // Exit asks whether to save what is modified: a question nobody answers keeps the program running.
            foreach (ICyAutoFwkDoc open in app.DocumentManager.OpenedDocuments) open.Save();
        }
    }

    // The architecture editor is the program's only with -.archedit on its command line; a
    // .cyarch file made in a component then opens as an architecture diagram (one sheet,
    // "Architecture") and is saved as a design file.
    [Collection("Automation")]
    public class ArchEditorTests
    {
        [Fact]
        public void ArchEditSwitchMakesAndOpensADiagram()
        {
            var result = new ArchEditResult { Folder = Design.DesignUi.NewFolder() };
            Shell.AutomationTests.Launch(typeof(ArchEditClient), result, "-.archedit");
            Assert.True(result.IsDiagram, result.Document ?? "no m0s8.cyarch open");
            Assert.Equal("Architecture", result.Sheets);
            Assert.StartsWith("CyAr", File.ReadAllText(result.Document).Substring(0, 4));
        }
    }
}
