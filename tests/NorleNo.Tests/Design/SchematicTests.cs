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
            int defaults = 0;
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
                defaults = f.Controls.OfType<ListBox>().Single().Items.Cast<CySheetTemplate>().Count(t => t.DisplayName == "Default");
                f.AcceptButton.PerformClick();
                return true;
            });
            // The picker lists the Default template (templates/sheets/Default.cysheet) once.
            Assert.Equal(1, defaults);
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

        // J31: in Configure of an And2 placed from the catalog, a name that is no name (9bad) is
        // refused with the fault named when the name box is left, and a valid one (AndA) is
        // taken and names the instance on OK.
        [Fact]
        public void ConfigureRefusesAnInvalidNameAndTakesAValidOne()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("And2", ui.ScreenOfClient(canvas, new Point(300, 200)));
                CyInst inst = m_shell.Run(() => doc.Model.Insts.Single());
                RectangleF bounds = m_shell.Run(() => inst.Shape.EditBounds);
                ui.Click(ui.ScreenOf(canvas, new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2)), 2);
                CyParamEditor dialog = null;
                for (int i = 0; i < 30 && dialog == null; i++)
                {
                    ui.Settle();
                    dialog = m_shell.Run(() => Application.OpenForms.OfType<CyParamEditor>().SingleOrDefault(f => f.Visible));
                }
                Assert.NotNull(dialog);
                try
                {
                    // The name box has the focus; Tab leaves it. The refusal is a message box
                    // over the dialog, answered with its OK button.
                    Shell.ShellFixture.Xdo("key", "ctrl+a", "type", "9bad");
                    Shell.ShellFixture.Xdo("key", "Tab");
                    Form box = null;
                    for (int i = 0; i < 30 && box == null; i++)
                    {
                        System.Threading.Thread.Sleep(200);
                        box = m_shell.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != dialog && f != m_shell.Framework.Form));
                    }
                    Assert.NotNull(box);
                    string refusal = m_shell.Run(() => string.Join(" ", Shell.ShellFixture.Descendants(box).Select(c => c.Text)));
                    // Without a window manager the name box loses the focus again as the box
                    // closes, and is refused again: each refusal is answered.
                    for (int i = 0; i < 5 && box != null; i++)
                    {
                        Form answered = box;
                        m_shell.Run(() => Shell.ShellFixture.Descendants(answered).OfType<Button>().First(b => b.Text.Replace("&", "") == "OK").PerformClick());
                        System.Threading.Thread.Sleep(700);
                        box = m_shell.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != dialog && f != m_shell.Framework.Form));
                    }
                    Assert.Null(box);
                    Assert.Contains("Invalid Parameter: '9bad'", refusal);

                    Point name = m_shell.Run(() => { TextBox t = Shell.ShellFixture.Descendants(dialog).OfType<TextBox>().First(b => b.Text == "9bad"); return t.PointToScreen(new Point(t.Width / 2, t.Height / 2)); });
                    Shell.ShellFixture.Xdo("mousemove", name.X.ToString(), name.Y.ToString(), "sleep", "0.3", "click", "1");
                    Shell.ShellFixture.Xdo("key", "ctrl+a", "type", "AndA");
                    Shell.ShellFixture.Xdo("key", "Tab");
                    System.Threading.Thread.Sleep(1500);
                    Assert.False(m_shell.Run(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f != dialog && f != m_shell.Framework.Form)));
                    Point dialogOk = m_shell.Run(() => { Button ok = Shell.ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text.Replace("&", "") == "OK"); return ok.PointToScreen(new Point(ok.Width / 2, ok.Height / 2)); });
                    Shell.ShellFixture.Xdo("mousemove", dialogOk.X.ToString(), dialogOk.Y.ToString(), "sleep", "0.3", "click", "1");
                    System.Threading.Thread.Sleep(1000);
                    ui.Settle();
                    Assert.False(m_shell.Run(() => dialog.Visible));
                }
                finally
                {
                    m_shell.Run(() =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f != m_shell.Framework.Form).Reverse().ToArray()) f.Close();
                    });
                    ui.Settle();
                }
                Assert.Equal("AndA", m_shell.Run(() => doc.Model.Insts.Single().GetUserGivenName()));
            }
            finally
            {
                DesignUi.Park();
                DesignUi.RunApproving(m_shell, () => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace(), f =>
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
