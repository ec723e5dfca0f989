using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.Design
{
    // J30: a component schematic of a new library project; two pins (an input and an output
    // terminal) placed with the keys I and O, a wire drawn between them with W, undone and redone,
    // the wire selected with the selection tool, saved, closed and found again on reopening.
    [Collection("Shell")]
    public class SchematicTests
    {
        private readonly Shell.ShellFixture m_shell;
        public SchematicTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void WireBetweenTwoPinsUndoRedoSelectSaveReopen()
        {
            string dir = DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            string file = Path.Combine(dir, "Wks", "Lib.cylib", "Comp", "Comp.cysch");
            DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmPrjMgr pm = fwk.AutomationApp.ProjectManager;
                ICyAutoPmLibPrj prj;
                CyAutoErr err = pm.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", dir), out prj);
                Assert.True(err.IsOk, err.Message);
                ICyAutoPmItem item;
                err = ((ICyAutoPmPrj)prj).CreateNewCompItem(new CyAutoPmNewSchInfo("Comp"), out item);
                Assert.True(err.IsOk, err.Message);
            }, f =>
            {
                if (!(f is CySheetTemplatePicker)) return false;
                f.AcceptButton.PerformClick();
                return true;
            });
            try
            {
                var ui = new DesignUi(m_shell);
                var doc = m_shell.Run(() => (CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file));
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                CySchematic model = doc.Model;

                // Two pins: I (input terminal) and O (output terminal), each placed with a click;
                // the name offered for each is kept with Enter.
                foreach (var place in new[] { new { Key = "i", At = new Point(150, 150) }, new { Key = "o", At = new Point(450, 150) } })
                {
                    ui.Click(ui.ScreenOfClient(canvas, place.At));
                    ui.Key(place.Key);
                    ui.Click(ui.ScreenOfClient(canvas, place.At));
                    ui.Key("Return");
                }
                CySchematicTerminal[] pins = m_shell.Run(() => model.Terminals.ToArray());
                Assert.Equal(2, pins.Length);

                // W, a click on the first pin's end, a double click on the second's.
                PointF[] ends = m_shell.Run(() => pins.Select(p => p.TermShape.ContactPoint).ToArray());
                ui.Click(ui.ScreenOfClient(canvas, new Point(300, 300)));
                ui.Key("w");
                ui.Click(ui.ScreenOf(canvas, ends[0]));
                ui.Click(ui.ScreenOf(canvas, ends[1]), 2);
                ui.Key("Escape");
                Assert.Equal(1, m_shell.Run(() => model.WireCount));
                CyWire wire = m_shell.Run(() => model.Wires.Single());
                // The wire connects the two pins.
                Assert.Equal(pins.Select(p => p.CanonicalName).OrderBy(n => n),
                    m_shell.Run(() => wire.WireShape.OfType<CyTermShape>().Select(t => t.Terminal.CanonicalName).OrderBy(n => n).ToArray()));

                ui.Key("ctrl+z");
                Assert.Equal(0, m_shell.Run(() => model.WireCount));
                ui.Key("ctrl+y");
                Assert.Equal(1, m_shell.Run(() => model.WireCount));

                // The selection tool: a click on the wire selects it.
                wire = m_shell.Run(() => model.Wires.Single());
                ui.Click(ui.ScreenOf(canvas, m_shell.Run(() => wire.WireShape.GetWireMidPoint())));
                Assert.True(m_shell.Run(() => wire.WireShape.Selected));

                ui.Key("ctrl+s");
                Assert.True(File.Exists(file));
                Assert.False(m_shell.Run(() => doc.IsModified));
                m_shell.Run(() => fwk.DocumentManager.Close(doc));
                Assert.False(m_shell.Run(() => fwk.DocumentManager.IsOpen(file)));

                CySchematicDocument reopened = m_shell.Run(() =>
                {
                    CyErr openErr;
                    Assert.True(fwk.DocumentManager.OpenFile(file, out openErr), openErr.Message);
                    return (CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file);
                });
                Assert.Equal(2, m_shell.Run(() => reopened.Model.TerminalCount));
                Assert.Equal(1, m_shell.Run(() => reopened.Model.WireCount));
            }
            finally
            {
                DesignUi.Park();
                DesignUi.RunApproving(m_shell, () =>
                {
                    fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
                    NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace();
                }, f =>
                {
                    // Leave unsaved work unsaved.
                    Button no = f.Controls.Find("m_noButton", true).OfType<Button>().FirstOrDefault();
                    if (no == null) return false;
                    no.PerformClick();
                    return true;
                });
            }
        }
    }
}
