using System;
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
    // A component schematic of a new library project; two pins (an input and an output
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

                ui.Undo();
                Assert.Equal(0, m_shell.Run(() => model.WireCount));
                ui.Redo();
                Assert.Equal(1, m_shell.Run(() => model.WireCount));

                // The selection tool: a click on the wire selects it.
                wire = m_shell.Run(() => model.Wires.Single());
                ui.Click(ui.ScreenOf(canvas, m_shell.Run(() => wire.WireShape.GetWireMidPoint())));
                Assert.True(m_shell.Run(() => wire.WireShape.Selected));

                ui.Save(doc);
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

        /// <summary>
        /// A new design with Xor2 and And2 from the catalog, Xor2's output wired (W) to And2's
        /// input a.
        /// </summary>
        private CySchematicDocument WiredXorAnd(DesignUi ui, out CyInst xor, out CyInst and)
        {
            CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
            CyCanvas canvas = ui.CanvasOf(doc);
            ui.DropFromCatalog("Xor2", ui.ScreenOfClient(canvas, new Point(200, 200)));
            ui.DropFromCatalog("And2", ui.ScreenOfClient(canvas, new Point(450, 200)));
            CyInst[] insts = m_shell.Run(() => doc.Model.Insts.ToArray());
            xor = insts.Single(i => i.ComponentName == "Xor2_v1_0");
            and = insts.Single(i => i.ComponentName == "And2_v1_0");
            PointF from = ContactOf(xor, "y"), to = ContactOf(and, "a");
            ui.Click(ui.ScreenOfClient(canvas, new Point(300, 400)));
            ui.Key("w");
            ui.Click(ui.ScreenOf(canvas, from));
            ui.Click(ui.ScreenOf(canvas, to), 2);
            ui.Key("Escape");
            Assert.Equal(1, m_shell.Run(() => doc.Model.WireCount));
            return doc;
        }

        private PointF ContactOf(CyInst inst, string terminal)
        {
            return m_shell.Run(() => inst.Terminals.Single(t => t.UserGivenName == terminal).TermShape.ContactPoint);
        }

        private string[] WiredTerminals(CySchematic model)
        {
            return m_shell.Run(() => model.Wires.SelectMany(w => w.WireShape.OfType<CyTermShape>()).Select(t => t.Terminal.CanonicalName).OrderBy(n => n).ToArray());
        }

        // An instance wired to another, dragged away, keeps its wire (routed anew to its
        // new place) and is saved there.
        [Fact]
        public void WiredInstanceMovedKeepsItsWireAndIsSaved()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CyInst xor, and;
                CySchematicDocument doc = WiredXorAnd(ui, out xor, out and);
                CyCanvas canvas = ui.CanvasOf(doc);
                string[] wired = WiredTerminals(doc.Model);
                PointF before = ContactOf(xor, "y");
                RectangleF body = m_shell.Run(() => xor.Shape.EditBounds);
                Point grab = ui.ScreenOf(canvas, new PointF(body.Left + body.Width / 3, body.Top + body.Height / 2));
                ui.Click(ui.ScreenOfClient(canvas, new Point(300, 400)));
                ui.Drag(grab, new Point(grab.X + 2, grab.Y + 122));
                ui.Settle();

                PointF after = ContactOf(xor, "y");
                Assert.True(after.Y > before.Y + 30, "Xor2 moved down: " + before + " -> " + after);
                Assert.Equal(before.X, after.X);
                Assert.Equal(wired, WiredTerminals(doc.Model));

                Assert.True(m_shell.Run(() => doc.IsModified));
                ui.Save(doc);
                Assert.False(m_shell.Run(() => doc.IsModified));
                string file = doc.CanonicalName;
                WellaTo fwk = m_shell.Framework;
                CySchematic reopened = m_shell.Run(() =>
                {
                    fwk.DocumentManager.Close(doc);
                    CyErr openErr;
                    Assert.True(fwk.DocumentManager.OpenFile(file, out openErr), openErr.Message);
                    return ((CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file)).Model;
                });
                Assert.Equal(after, ContactOf(m_shell.Run(() => reopened.Insts.Single(i => i.ComponentName == "Xor2_v1_0")), "y"));
                Assert.Equal(wired, WiredTerminals(reopened));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // The wires routed anew when a wired instance is dragged are digital wires (drawn
        // green), as the wire drawn before the move.
        [Fact]
        public void WiresOfAMovedInstanceKeepTheirType()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CyInst xor, and;
                CySchematicDocument doc = WiredXorAnd(ui, out xor, out and);
                CyCanvas canvas = ui.CanvasOf(doc);
                RectangleF body = m_shell.Run(() => xor.Shape.EditBounds);
                Point grab = ui.ScreenOf(canvas, new PointF(body.Left + body.Width / 3, body.Top + body.Height / 2));
                ui.Click(ui.ScreenOfClient(canvas, new Point(300, 400)));
                ui.Drag(grab, new Point(grab.X + 2, grab.Y + 122));
                Assert.True(m_shell.Run(() => doc.Model.WireCount) > 1);
                Assert.All(m_shell.Run(() => doc.Model.Wires.Select(w => w.WireShape.Type).ToArray()), t => Assert.Equal(CyTermType.DIGITAL, t));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // While a wired instance is dragged, each move sets NeverMind to throw away the route
        // under way, and the idle handler then asks for the route of the new place; at the drop the
        // editor asks for a last pass (Dropped), and the idle timer's callback, which can still run
        // after the drop disposed the timer, sets NeverMind again. Both passes were thrown away:
        // the drop found no routes and undid the whole move.
        [Fact]
        public void RoutesAskedForAfterANeverMindAreHandedOn()
        {
            var routes = new System.Collections.Generic.List<CyRbrRoute>();
            var manager = new RoutingManager(routes.Add);
            new System.Threading.Thread(manager.ThreadLoop).Start();
            manager.Data.SetMoveData(new[] { new System.Collections.Generic.KeyValuePair<CyVertex, CyVertex>(new CyVertex(0, 0), new CyVertex(60, 36)) },
                new CyLineObstacle[0], new CyRectangularObstacle[0]);
            manager.NeverMind = true;
            manager.RouterBusy.Reset();
            manager.CalculateRoute.Set();
            Assert.True(manager.RouterBusy.WaitOne(5000));
            manager.NeverMind = false;
            manager.Dropped = true;
            manager.NeverMind = true;
            manager.RouterBusy.Reset();
            manager.CalculateRoute.Set();
            Assert.True(manager.WaitForThreadExit.WaitOne(5000));
            Assert.Equal(new[] { false, true }, routes.Select(r => r.Final));
            Assert.All(routes, r => Assert.Single(r.Route));
        }

        // Xor2's y wired to And2's a with the double click a little off a's end (a short
        // wire is left selected at a), then And2 dragged down: the wire into a was dropped twice
        // (once from a, once from the short wire) and the program ended.
        [Fact]
        public void InstanceAtAWiresEndDraggedWithAShortWireOnItsPin()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("Xor2", ui.ScreenOfClient(canvas, new Point(200, 200)));
                ui.DropFromCatalog("And2", ui.ScreenOfClient(canvas, new Point(450, 200)));
                CyInst and = m_shell.Run(() => doc.Model.Insts.Single(i => i.ComponentName == "And2_v1_0"));
                CyInst xor = m_shell.Run(() => doc.Model.Insts.Single(i => i.ComponentName == "Xor2_v1_0"));
                PointF from = ContactOf(xor, "y"), to = ContactOf(and, "a");
                ui.Click(ui.ScreenOfClient(canvas, new Point(300, 400)));
                ui.Key("w");
                ui.Click(ui.ScreenOf(canvas, from));
                ui.Click(ui.ScreenOf(canvas, to) + new Size(4, -3), 2);
                ui.Key("Escape");

                Point grab = ui.ScreenOf(canvas, m_shell.Run(() => Centre(and.Shape.EditBounds)));
                ui.Drag(grab, new Point(grab.X, grab.Y + 60));
                Assert.True(ContactOf(and, "a").Y > to.Y + 20, "And2 moved down");
                Assert.Contains(m_shell.Run(() => xor.Terminals.Single(t => t.UserGivenName == "y").CanonicalName), WiredTerminals(doc.Model));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // A click on Xor2 and, within the double-click time, a press that drags it while
        // its wire is rubber-banded: the program stays idle while the button is held (it spun,
        // posting the routing state to the status bar on every idle pass) and the dropped
        // instance keeps its wire.
        [Fact]
        public void ClickDragOfAnInstanceDoesNotHang()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CyInst xor, and;
                CySchematicDocument doc = WiredXorAnd(ui, out xor, out and);
                CyCanvas canvas = ui.CanvasOf(doc);
                string[] wired = WiredTerminals(doc.Model);
                PointF before = ContactOf(xor, "y");
                Point from = ui.ScreenOf(canvas, m_shell.Run(() => Centre(xor.Shape.EditBounds)));
                Shell.ShellFixture.Xdo("mousemove", from.X.ToString(), from.Y.ToString(), "sleep", "0.2", "click", "1", "sleep", "0.1",
                    "mousedown", "1", "sleep", "0.1", "mousemove", from.X.ToString(), (from.Y + 60).ToString(), "sleep", "0.1",
                    "mousemove", from.X.ToString(), (from.Y + 120).ToString(), "sleep", "1");
                ui.Settle();
                int idles = 0;
                EventHandler count = (s, e) => idles++;
                m_shell.Run(() => Application.Idle += count);
                System.Threading.Thread.Sleep(1000);
                m_shell.Run(() => Application.Idle -= count);
                Shell.ShellFixture.Xdo("mouseup", "1");
                ui.Settle();
                Assert.True(idles < 100, idles + " idle passes in a second");
                Assert.True(ContactOf(xor, "y").Y > before.Y + 30, "Xor2 moved down");
                Assert.Equal(wired, WiredTerminals(doc.Model));
            }
            finally
            {
                DesignUi.Park();
                m_shell.Run(() =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        if (f != m_shell.Framework.Form && f.Visible) f.Close();
                });
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // Xor2 with a wire from its y to open space, dragged by its body, moves with the
        // wire's end on y (the wire took Xor2's place in the selection and moved alone); one
        // Ctrl+Z puts both back.
        [Fact]
        public void InstanceWithAWireToOpenSpaceDraggedMovesAndUndoes()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("Xor2", ui.ScreenOfClient(canvas, new Point(200, 200)));
                Func<CyInst> xor = () => m_shell.Run(() => doc.Model.Insts.Single());
                Func<PointF[]> ends = () => m_shell.Run(() => doc.Model.Wires.SelectMany(w => new[] { w.WireShape.Point1, w.WireShape.Point2 }).ToArray());
                PointF y = ContactOf(xor(), "y");
                ui.Click(ui.ScreenOfClient(canvas, new Point(300, 400)));
                ui.Key("w");
                ui.Click(ui.ScreenOf(canvas, y));
                ui.Click(ui.ScreenOf(canvas, new PointF(y.X + 80, y.Y)), 2);
                ui.Key("Escape");
                PointF[] before = ends();
                Assert.Contains(y, before);

                Point grab = ui.ScreenOf(canvas, m_shell.Run(() => Centre(xor().Shape.EditBounds)));
                ui.Click(ui.ScreenOfClient(canvas, new Point(300, 400)));
                ui.Drag(grab, new Point(grab.X, grab.Y + 120));
                PointF moved = ContactOf(xor(), "y");
                Assert.True(moved.Y > y.Y + 30, "Xor2 moved down: " + y + " -> " + moved);
                Assert.Contains(moved, ends());

                ui.Undo();
                Assert.Equal(y, ContactOf(xor(), "y"));
                Assert.Equal(before, ends());
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // An instance shape with a hidden child counts only its shown children as visible.
        [Fact]
        public void InstanceShapeCountsOnlyShownChildrenAsVisible()
        {
            var shape = new CyInstShape();
            shape.Add(new CyRectangleShape(0, 0, 10, 10), new CyRectangleShape(0, 0, 5, 5) { Visible = false });
            Assert.Equal(1, shape.VisibleShapeCount);
        }

        private static PointF Centre(RectangleF r)
        {
            return new PointF(r.Left + r.Width / 2, r.Top + r.Height / 2);
        }

        // The canvas's Change template on the TopDesign the new project brought: the picked
        // template is the sheet's, and one undo puts the earlier one back.
        [Fact]
        public void ChangeTemplateOnTopDesign()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CySheetTemplate before = m_shell.Run(() => doc.Model.SheetMgr.Template);
                Assert.NotNull(before);
                CySheetTemplate picked = null;
                m_shell.WithDialog<CySheetTemplatePicker>(() => m_shell.Framework.RaiseCommand(CySchematicEditorFactory.ChangeTemplateId), picker =>
                {
                    picked = picker.SheetTemplate;
                    picker.AcceptButton.PerformClick();
                });
                Assert.True(picked == m_shell.Run(() => doc.Model.SheetMgr.Template), "picked " + picked.ActiveSheet + ", before " + before.ActiveSheet);
                Assert.True(m_shell.Run(() => doc.IsModified));
                m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandIDs.EditUndo));
                Assert.True(before == m_shell.Run(() => doc.Model.SheetMgr.Template), "after undo");
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // View > Zoom to Page fits the page (the sheet keeps the page fit); a Ctrl+click on
        // the empty canvas zooms in there.
        [Fact]
        public void ZoomToPageAndCtrlClickZoomIn()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = ui.CanvasOf(doc);
                m_shell.Run(() => m_shell.Framework.RaiseCommand(WellaTo.ViewZoomTo400));
                Assert.Equal(4f, m_shell.Run(() => canvas.ZoomScale));
                m_shell.Run(() => m_shell.Framework.RaiseCommand(WellaTo.ViewZoomToPage));
                float page = m_shell.Run(() => canvas.ZoomScale);
                Assert.True(page < 1f, "page fit at " + page);
                Assert.Equal(CyZoomCommandProxy.ZoomToPageText, m_shell.Run(() => doc.Model.SheetMgr.ActiveSheet.ZoomScale));

                Point at = ui.ScreenOfClient(canvas, new Point(300, 300));
                Shell.ShellFixture.Xdo("mousemove", at.X.ToString(), at.Y.ToString(), "sleep", "0.2", "keydown", "ctrl", "click", "1", "keyup", "ctrl");
                ui.Settle();
                float zoomed = m_shell.Run(() => canvas.ZoomScale);
                Assert.True(zoomed > page * 1.05f, "zoomed in from " + page + " to " + zoomed);
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // In Configure of an And2 placed from the catalog beside another, a name that is
        // no name (9bad) and the other's name are refused with the fault named when the name box
        // is left, and a valid one (AndA) is taken and names the instance on OK; the other keeps
        // its name.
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
                ui.DropFromCatalog("And2", ui.ScreenOfClient(canvas, new Point(300, 400)));
                CyInst other = m_shell.Run(() => doc.Model.Insts.Single(i => i != inst));
                string ownName = m_shell.Run(() => inst.GetUserGivenName()), otherName = m_shell.Run(() => other.GetUserGivenName());
                CyParamEditor dialog = OpenConfigure(ui, canvas, inst);
                try
                {
                    // The name box has the focus; Tab leaves it. The refusal is a message box
                    // over the dialog, answered with its OK button.
                    Shell.ShellFixture.Key("ctrl+a");
                    Shell.ShellFixture.Xdo("type", "9bad");
                    Shell.ShellFixture.Xdo("key", "Tab");
                    Assert.Contains("Invalid Parameter: '9bad'", AnswerRefusal(dialog));
                    Rename(dialog, "9bad", otherName);
                    Assert.Contains("'" + otherName + "'", AnswerRefusal(dialog));
                    Assert.True(m_shell.Run(() => dialog.Visible));
                    Assert.Equal(new[] { ownName, otherName }, m_shell.Run(() => new[] { inst.GetUserGivenName(), other.GetUserGivenName() }));

                    Rename(dialog, otherName, "AndA");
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
                Assert.Equal("AndA", m_shell.Run(() => doc.Model.Insts.Single(i => i != other).GetUserGivenName()));
                Assert.Equal(otherName, m_shell.Run(() => other.GetUserGivenName()));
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

        // In Configure of an Inverter, a name emptied (Ctrl+A, BackSpace) is refused as
        // 9bad is when the name box is left, and the instance keeps its name.
        [Fact]
        public void ConfigureRefusesAnEmptyName()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("Inverter", ui.ScreenOfClient(canvas, new Point(300, 200)));
                CyInst inst = m_shell.Run(() => doc.Model.Insts.Single());
                string ownName = m_shell.Run(() => inst.GetUserGivenName());
                CyParamEditor dialog = OpenConfigure(ui, canvas, inst);
                try
                {
                    Shell.ShellFixture.Key("ctrl+a", "BackSpace");
                    Shell.ShellFixture.Xdo("key", "Tab");
                    Assert.Contains("Invalid Parameter", AnswerRefusal(dialog));
                    Assert.True(m_shell.Run(() => dialog.Visible));
                    Assert.Equal(ownName, m_shell.Run(() => inst.GetUserGivenName()));
                }
                finally
                {
                    Point cancel = m_shell.Run(() => { Button b = Shell.ShellFixture.Descendants(dialog).OfType<Button>().Single(c => c.Text == "Cancel"); return b.PointToScreen(new Point(b.Width / 2, b.Height / 2)); });
                    Shell.ShellFixture.Xdo("mousemove", cancel.X.ToString(), cancel.Y.ToString(), "sleep", "0.3", "click", "1");
                    for (int i = 0; i < 30 && m_shell.Run(() => dialog.Visible); i++) ui.Settle();
                }
            }
            finally
            {
                DesignUi.Park();
                DesignUi.RunApproving(m_shell, () => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace(), f =>
                {
                    Button no = f.Controls.Find("m_noButton", true).OfType<Button>().FirstOrDefault();
                    if (no == null) return false;
                    no.PerformClick();
                    return true;
                });
            }
        }

        // Configure of an And2 beside a Xor2, the Xor2's name refused, then Cancel: the And2
        // shows, keeps and saves the name it had (the refused name stayed in its INSTANCE_NAME),
        // and its next Configure has the first one's title.
        [Fact]
        public void ConfigureCancelledAfterARefusedNameKeepsTheName()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("And2", ui.ScreenOfClient(canvas, new Point(300, 200)));
                ui.DropFromCatalog("Xor2", ui.ScreenOfClient(canvas, new Point(300, 400)));
                Func<CySchematic, CyInst> and2 = model => model.Insts.Single(i => i.ComponentName == "And2_v1_0");
                CyInst inst = m_shell.Run(() => and2(doc.Model));
                string ownName = m_shell.Run(() => inst.GetUserGivenName()), ownExpr = m_shell.Run(() => inst.GetParamByName("INSTANCE_NAME").Expression);
                string otherName = m_shell.Run(() => doc.Model.Insts.Single(i => i != inst).GetUserGivenName());
                CyParamEditor dialog = OpenConfigure(ui, canvas, inst);
                string title = m_shell.Run(() => dialog.Text);
                Shell.ShellFixture.Key("ctrl+a");
                Shell.ShellFixture.Type(otherName);
                Shell.ShellFixture.Xdo("key", "Tab");
                Assert.Contains("'" + otherName + "'", AnswerRefusal(dialog));
                Point cancel = m_shell.Run(() => { Button b = Shell.ShellFixture.Descendants(dialog).OfType<Button>().Single(c => c.Text == "Cancel"); return b.PointToScreen(new Point(b.Width / 2, b.Height / 2)); });
                Shell.ShellFixture.Xdo("mousemove", cancel.X.ToString(), cancel.Y.ToString(), "sleep", "0.3", "click", "1");
                for (int i = 0; i < 30 && m_shell.Run(() => dialog.Visible); i++) ui.Settle();
                Assert.False(m_shell.Run(() => dialog.Visible));

                inst = m_shell.Run(() => and2(doc.Model));
                Assert.Equal(new[] { ownName, ownExpr }, m_shell.Run(() => new[] { inst.GetUserGivenName(), inst.GetParamByName("INSTANCE_NAME").Expression }));
                var shown = new System.Collections.Generic.List<string>();
                m_shell.Run(() => inst.Shape.Apply(s => { if (s is CyAnnotation) shown.Add(((CyAnnotation)s).DisplayText); }));
                Assert.Contains(ownName, shown);
                Assert.DoesNotContain(otherName, shown);
                // The next Configure is titled as the first (it named the component: the instance
                // put back had no evaluated parameters).
                dialog = OpenConfigure(ui, canvas, inst);
                Assert.Equal(title, m_shell.Run(() => { dialog.Close(); return dialog.Text; }));
                ui.Settle();
                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 300)));
                ui.Save(doc);
                Assert.False(m_shell.Run(() => doc.IsModified));
                string file = doc.CanonicalName;
                WellaTo fwk = m_shell.Framework;
                CyInst saved = m_shell.Run(() =>
                {
                    fwk.DocumentManager.Close(doc);
                    CyErr openErr;
                    Assert.True(fwk.DocumentManager.OpenFile(file, out openErr), openErr.Message);
                    return and2(((CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file)).Model);
                });
                Assert.Equal(new[] { ownName, ownExpr }, m_shell.Run(() => new[] { saved.GetUserGivenName(), saved.GetParamByName("INSTANCE_NAME").Expression }));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // In Configure of a Count7, Period changed to 100 enables Apply, which
        // gives the value to the part and leaves the dialog open with Apply greyed again (Cancel
        // then keeps it); Datasheet says the datasheet is not available, as the part's Open ds
        // does. Apply stayed greyed and Datasheet did nothing: nothing set their delegates.
        [Fact]
        public void ConfigureAppliesAChangeAndItsDatasheetButtonAnswers()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("Count7", ui.ScreenOfClient(canvas, new Point(300, 200)));
                CyParamEditor dialog = OpenConfigure(ui, canvas, m_shell.Run(() => doc.Model.Insts.Single()));
                Func<string, Button> button = text => Shell.ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == text);
                Func<string, Point> centre = text => m_shell.Run(() => { Button b = button(text); return b.PointToScreen(new Point(b.Width / 2, b.Height / 2)); });
                try
                {
                    ui.Click(m_shell.Run(() =>
                    {
                        CyParamTV tv = Shell.ShellFixture.Descendants(dialog).OfType<CyParamTV>().First(t => t.Visible);
                        Rectangle cell = tv.GetAllRows().Single(r => "Period".Equals(r.Tag)).Cells[1].ClientBounds();
                        return tv.PointToScreen(new Point(cell.Left + cell.Width / 2, cell.Top + cell.Height / 2));
                    }));
                    Assert.False(m_shell.Run(() => button("Apply").Enabled));
                    ui.Key("ctrl+a");
                    Shell.ShellFixture.Xdo("type", "100");
                    ui.Key("Return");
                    Assert.True(m_shell.Run(() => button("Apply").Enabled));
                    ui.Click(centre("Apply"));
                    Assert.True(m_shell.Run(() => dialog.Visible && !button("Apply").Enabled));
                    // The answer is a message box over the dialog.
                    Point datasheet = centre("Datasheet");
                    Shell.ShellFixture.Xdo("mousemove", datasheet.X.ToString(), datasheet.Y.ToString(), "sleep", "0.3", "click", "1");
                    Assert.Contains("Datasheet not available", AnswerRefusal(dialog));
                    ui.Click(centre("Cancel"));
                    for (int i = 0; i < 30 && m_shell.Run(() => dialog.Visible); i++) ui.Settle();
                }
                finally
                {
                    m_shell.Run(() =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f != m_shell.Framework.Form).Reverse().ToArray()) f.Close();
                    });
                    ui.Settle();
                }
                Assert.Equal("100", m_shell.Run(() => doc.Model.Insts.Single().GetParamByName("Period").Expression));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        /// <summary>
        /// Configure of the instance, opened by a double click on it: its dialog, once shown.
        /// </summary>
        private CyParamEditor OpenConfigure(DesignUi ui, CyCanvas canvas, CyInst inst)
        {
            ui.Click(ui.ScreenOf(canvas, m_shell.Run(() => Centre(inst.Shape.EditBounds))), 2);
            CyParamEditor dialog = null;
            for (int i = 0; i < 30 && dialog == null; i++)
            {
                ui.Settle();
                dialog = m_shell.Run(() => Application.OpenForms.OfType<CyParamEditor>().SingleOrDefault(f => f.Visible));
            }
            Assert.NotNull(dialog);
            return dialog;
        }

        /// <summary>
        /// The text of the message box refusing a name over the dialog, answered with OK.
        /// </summary>
        private string AnswerRefusal(Form dialog)
        {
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
            return refusal;
        }

        /// <summary>
        /// Clicks the dialog's name box showing the name and types another in it, then Tab.
        /// </summary>
        private void Rename(Form dialog, string shown, string typed)
        {
            Point name = m_shell.Run(() => { TextBox t = Shell.ShellFixture.Descendants(dialog).OfType<TextBox>().First(b => b.Text == shown); return t.PointToScreen(new Point(t.Width / 2, t.Height / 2)); });
            Shell.ShellFixture.Xdo("mousemove", name.X.ToString(), name.Y.ToString(), "sleep", "0.3", "click", "1");
            Shell.ShellFixture.Key("ctrl+a");
            Shell.ShellFixture.Type(typed);
            Shell.ShellFixture.Xdo("key", "Tab");
        }

        // A wire drawn with W from And2's y, bent in open space on y's line
        // (its first piece and the next join into one) to Xor2's a, then a wire from a point on
        // it, bent, to Xor2's b: each Ctrl+Z gives back the sheet as it was before, each Ctrl+Y
        // the wire again (an NRE ended the program).
        [Fact]
        public void BentAndJoinedWiresUndoAndRedo()
        {
            try
            {
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("And2", ui.ScreenOfClient(canvas, new Point(200, 200)));
                ui.DropFromCatalog("Xor2", ui.ScreenOfClient(canvas, new Point(500, 350)));
                CyInst[] insts = m_shell.Run(() => doc.Model.Insts.ToArray());
                PointF y = ContactOf(insts.Single(i => i.ComponentName == "And2_v1_0"), "y");
                CyInst xor = insts.Single(i => i.ComponentName == "Xor2_v1_0");
                Func<string[]> segments = () => m_shell.Run(() => doc.Model.Wires.Select(w => w.WireShape.Point1 + "-" + w.WireShape.Point2).OrderBy(n => n).ToArray());
                string[] before = segments();
                foreach (var wire in new[] { new { From = y, Bend = new PointF(y.X + 60, y.Y), To = ContactOf(xor, "a") },
                    new { From = new PointF(y.X + 30, y.Y), Bend = new PointF(y.X + 30, ContactOf(xor, "b").Y), To = ContactOf(xor, "b") } })
                {
                    ui.Click(ui.ScreenOfClient(canvas, new Point(300, 500)));
                    ui.Key("w");
                    ui.Click(ui.ScreenOf(canvas, wire.From));
                    Point bend = ui.ScreenOf(canvas, wire.Bend);
                    ui.Click(bend);
                    ui.MoveTo(new Point(bend.X + 4, bend.Y));
                    ui.Click(ui.ScreenOf(canvas, wire.To), 2);
                    ui.Key("Escape");
                    string[] drawn = segments();
                    Assert.NotEqual(before, drawn);
                    ui.Undo();
                    Assert.Equal(before, segments());
                    ui.Redo();
                    Assert.Equal(drawn, segments());
                    before = drawn;
                }
                Assert.True(m_shell.Run(() => m_shell.Framework.Form.Visible));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        /// <summary>A new design with the components dropped from the catalog at the canvas points.</summary>
        private CySchematicDocument DesignWith(DesignUi ui, params Tuple<string, Point>[] parts)
        {
            CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
            foreach (var part in parts) ui.DropFromCatalog(part.Item1, ui.ScreenOfClient(ui.CanvasOf(doc), part.Item2));
            return doc;
        }

        private CyInst InstOf(CySchematicDocument doc, string component)
        {
            return m_shell.Run(() => doc.Model.Insts.Single(i => i.ComponentName == component));
        }

        // And2 copied with Ctrl+C and pasted with Ctrl+V on empty canvas is drawn
        // at the pointer while it follows it (the pasted copy's shape had no parts to draw, and a
        // preview was drawn only where it met the shape's own place).
        [Fact]
        public void PastedCopyIsDrawnWhileItFollowsThePointer()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CySchematicDocument doc = DesignWith(ui, Tuple.Create("And2", new Point(200, 200)));
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.Click(ui.ScreenOf(canvas, m_shell.Run(() => Centre(InstOf(doc, "And2_v1_0").Shape.EditBounds))));
                ui.Shortcut(CyCommandIDs.EditCopy, "ctrl+c");
                Point to = ui.ScreenOfClient(canvas, new Point(520, 400));
                var area = new Rectangle(to.X - 40, to.Y - 25, 80, 50);
                ui.MoveTo(new Point(to.X - 60, to.Y - 40));
                byte[] empty = Shell.WindowLayoutTests.Screen(area);
                ui.Shortcut(CyCommandIDs.EditPaste, "ctrl+v");
                ui.MoveTo(new Point(to.X - 30, to.Y - 20));
                ui.MoveTo(to);
                Assert.NotEqual(empty, Shell.WindowLayoutTests.Screen(area));
                ui.Click(to);
                Assert.Equal(2, m_shell.Run(() => doc.Model.Insts.Count()));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // In a zoomed-out view a pasted And2 moved a few pixels at a time is drawn
        // whole at the pointer (Mono's MultiplyTransform moved the preview's clip), and the copied
        // And2 looks as before while the paste is pending (the copy was drawn at its place too).
        [Fact]
        public void PastedCopyIsDrawnWholeAfterMovesAndTheSourceAsBefore()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CySchematicDocument doc = DesignWith(ui, Tuple.Create("And2", new Point(150, 150)));
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.Shortcut(CyCommandIDs.ViewZoomOut, "ctrl+minus");
                Rectangle source = m_shell.Run(() => canvas.RectangleToScreen(Rectangle.Inflate(
                    Rectangle.Round(canvas.WorldToClient(InstOf(doc, "And2_v1_0").Shape.MaxDisplayBounds)), 4, 4)));
                ui.Click(new Point(source.X + source.Width / 2, source.Y + source.Height / 2));
                ui.Shortcut(CyCommandIDs.EditCopy, "ctrl+c");
                ui.Click(ui.ScreenOfClient(canvas, new Point(520, 100)));
                Point to = ui.ScreenOfClient(canvas, new Point(600, 400));
                ui.MoveTo(to);
                byte[] before = Shell.WindowLayoutTests.Screen(source);
                ui.Shortcut(CyCommandIDs.EditPaste, "ctrl+v");
                for (int i = 1; i <= 4; i++) ui.MoveTo(new Point(to.X + 3 * i, to.Y + 2 * i));
                var copy = new Rectangle(to.X - source.Width, to.Y - source.Height, 2 * source.Width + 12, 2 * source.Height + 8);
                byte[] moved = Shell.WindowLayoutTests.Screen(copy);
                m_shell.Run(() => canvas.Refresh());
                Assert.Equal(Shell.WindowLayoutTests.Screen(copy), moved);
                Assert.Equal(before, Shell.WindowLayoutTests.Screen(source));
                ui.Key("Escape");
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // Page 2, added with the page tab's Add Schematic Page and taken away
        // with its Delete Page while its canvas has the keyboard: Page 1 is shown and selected, the
        // editor goes on, and the saved design has one page (Mono's tab control broke, and no
        // sheet was made active). Undo and redo of the deletion bring the page back and take it away.
        [Fact]
        public void PageAddedAndDeletedFromItsTab()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var tabs = PageTabs(doc);
                Action<int, string> tabMenu = (page, item) => TabMenu(ui, tabs, page, item);
                tabMenu(0, "Add Schematic Page");
                Assert.Equal(2, m_shell.Run(() => doc.Model.SheetMgr.SheetCount));
                ui.DropFromCatalog("And2", ui.ScreenOfClient(ui.CanvasOf(doc), new Point(300, 300)));
                ui.Click(ui.ScreenOfClient(ui.CanvasOf(doc), new Point(500, 400)));
                tabMenu(1, "Delete Page");
                Assert.Equal(new[] { 1, 0 }, m_shell.Run(() => new[] { tabs.TabCount, tabs.SelectedIndex }));
                Assert.Equal(0, m_shell.Run(() => doc.Model.SheetMgr.ActiveSheet.SheetIndex));
                // Ctrl+Z shows Page 2 again, drawn with its part, and Ctrl+Y takes
                // it away again (the page's editor disposed the sheet's canvas, which undo gave back dead).
                ui.Undo();
                CyCanvas canvas = ui.CanvasOf(doc);
                Assert.Equal(new[] { 2, 1 }, m_shell.Run(() => new[] { tabs.TabCount, tabs.SelectedIndex }));
                Assert.True(m_shell.Run(() => !canvas.IsDisposed && canvas.Visible && InstOf(doc, "And2_v1_0").Shape.Canvas == canvas));
                ui.Redo();
                Assert.Equal(1, m_shell.Run(() => tabs.TabCount));
                ui.DropFromCatalog("And2", ui.ScreenOfClient(ui.CanvasOf(doc), new Point(300, 300)));
                Assert.Single(m_shell.Run(() => doc.Model.Insts.ToArray()));
                ui.Save(doc);
                string file = doc.CanonicalName;
                WellaTo fwk = m_shell.Framework;
                Assert.Equal(1, m_shell.Run(() =>
                {
                    fwk.DocumentManager.Close(doc);
                    CyErr openErr;
                    Assert.True(fwk.DocumentManager.OpenFile(file, out openErr), openErr.Message);
                    return ((CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file)).Model.SheetMgr.SheetCount;
                }));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        private ActiproSoftware.UIStudio.TabStrip.TabStrip PageTabs(CySchematicDocument doc)
        {
            return m_shell.Run(() => (ActiproSoftware.UIStudio.TabStrip.TabStrip)doc.ActiveEditor.DisplayControl.Parent.Parent);
        }

        /// <summary>The screen point in the middle of the page's tab.</summary>
        private Point TabPoint(ActiproSoftware.UIStudio.TabStrip.TabStrip tabs, int page)
        {
            return m_shell.Run(() => { Rectangle r = tabs.GetTabRect(page); return tabs.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2)); });
        }

        /// <summary>Right-clicks the page's tab and clicks the item of its menu.</summary>
        private void TabMenu(DesignUi ui, ActiproSoftware.UIStudio.TabStrip.TabStrip tabs, int page, string item)
        {
            ui.Click(TabPoint(tabs, page), 1, 3);
            ui.ClickMenuItem(item);
        }

        // With Page 1 in front, Delete Page from the Page 2 tab's menu deletes
        // Page 2 (the tab strip selected a tab on a left press only, and the menu acts on the page
        // in front: Page 1 was deleted).
        [Fact]
        public void DeletePageFromATabBehindDeletesThatPage()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var tabs = PageTabs(doc);
                TabMenu(ui, tabs, 0, "Add Schematic Page");
                ui.Click(TabPoint(tabs, 0));
                TabMenu(ui, tabs, 1, "Delete Page");
                Assert.Equal(new[] { "Page 1" }, m_shell.Run(() => tabs.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray()));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // Page 1, deleted from its tab and put back with Ctrl+Z before Page 2, is
        // the page in front and shown, and an Inverter dropped then is drawn on it (the page put
        // back counted as selected without being shown, and the Inverter went onto it unseen).
        [Fact]
        public void PagePutBackByUndoIsShownAndEdited()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                var tabs = PageTabs(doc);
                TabMenu(ui, tabs, 0, "Add Schematic Page");
                ui.Click(TabPoint(tabs, 0));
                TabMenu(ui, tabs, 0, "Delete Page");
                ui.Click(ui.ScreenOfClient(ui.CanvasOf(doc), new Point(500, 400)));
                ui.Undo();
                ui.DropFromCatalog("Inverter", ui.ScreenOfClient(ui.CanvasOf(doc), new Point(300, 300)));
                Assert.Equal(new object[] { "Page 1", true, true }, m_shell.Run(() =>
                {
                    CyCanvas canvas = InstOf(doc, "Inverter_v1_0").Shape.Canvas;
                    return new object[] { tabs.SelectedTab.Text, tabs.SelectedTab.Contains(canvas), canvas.Visible };
                }));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // Buffer turned with its menu's Shape > Rotate right has its pin names and
        // text where undo and redo (which build it again from its symbol) put them (the texts'
        // bounds stayed where they were before the turn, and they were drawn outside the body).
        [Fact]
        public void RotatedPartsTextsAreWhereUndoAndRedoPutThem()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CySchematicDocument doc = DesignWith(ui, Tuple.Create("Buffer", new Point(300, 200)));
                Point body = ui.ScreenOf(ui.CanvasOf(doc), m_shell.Run(() => Centre(InstOf(doc, "Buffer_v1_0").Shape.EditBounds)));
                ui.Click(body);
                ui.Click(body, 1, 3);
                ui.ClickMenuItem("Shape");
                ui.ClickMenuItem("Rotate right");
                Func<string[]> texts = () => m_shell.Run(() =>
                {
                    var shown = new System.Collections.Generic.List<string>();
                    InstOf(doc, "Buffer_v1_0").Shape.Apply(s => { var a = s as CyAnnotation; if (a != null) shown.Add(a.DisplayText + " " + Rectangle.Round(a.EditBounds)); });
                    return shown.OrderBy(t => t).ToArray();
                });
                string[] turned = texts();
                ui.Click(ui.ScreenOfClient(ui.CanvasOf(doc), new Point(600, 450)));
                ui.Undo();
                ui.Redo();
                Assert.Equal(texts(), turned);
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // A rectangle drawn (R) over And2 and sent behind it with its menu's
        // Shape > Send to back: Ctrl+Z puts it in front again, Ctrl+Y behind again; Bring to front,
        // then Ctrl+Z puts it behind (undo put the shape on top, redo left it there).
        [Fact]
        public void UndoAndRedoOfSendToBackAndBringToFront()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CySchematicDocument doc = DesignWith(ui, Tuple.Create("And2", new Point(300, 200)));
                CyCanvas canvas = ui.CanvasOf(doc);
                RectangleF and = m_shell.Run(() => InstOf(doc, "And2_v1_0").Shape.EditBounds);
                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 450)));
                ui.Key("r");
                Point corner = ui.ScreenOf(canvas, new PointF(and.Left - 40, and.Top - 40));
                ui.Drag(corner, ui.ScreenOf(canvas, Centre(and)));
                Func<bool> rectInFront = () => m_shell.Run(() =>
                {
                    var order = canvas.GetLayer((int)GarreTecLayer.Default).ItemsToArray().ToList();
                    return order.FindIndex(s => s is CyRectangleShape) > order.FindIndex(s => s is CyInstShape);
                });
                Assert.True(rectInFront());
                Action<string> reorder = command =>
                {
                    Point rect = new Point(corner.X + 10, corner.Y + 10);
                    ui.Click(rect);
                    ui.Click(rect, 1, 3);
                    ui.ClickMenuItem("Shape");
                    ui.ClickMenuItem(command);
                    ui.Click(ui.ScreenOfClient(canvas, new Point(600, 450)));
                };
                reorder("Send to back");
                Assert.False(rectInFront());
                ui.Undo();
                Assert.True(rectInFront());
                ui.Redo();
                Assert.False(rectInFront());
                reorder("Bring to front");
                Assert.True(rectInFront());
                ui.Undo();
                Assert.False(rectInFront());
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // Xor2's y wired to And2's a, then a Buffer's y (above) wired to And2's a
        // too: the two wires meet the pin at a, and a solder dot marks the joint (a wire's second
        // end counted no pin there, so neither wire had a dot at a).
        [Fact]
        public void TwoWiresEndingOnAPinMeetWithASolderDot()
        {
            try
            {
                var ui = new DesignUi(m_shell);
                CyInst xor, and;
                CySchematicDocument doc = WiredXorAnd(ui, out xor, out and);
                CyCanvas canvas = ui.CanvasOf(doc);
                ui.DropFromCatalog("Buffer", ui.ScreenOfClient(canvas, new Point(200, 80)));
                PointF a = ContactOf(and, "a");
                ui.Click(ui.ScreenOfClient(canvas, new Point(300, 450)));
                ui.Key("w");
                ui.Click(ui.ScreenOf(canvas, ContactOf(InstOf(doc, "Buffer_v1_0"), "y")));
                ui.Click(ui.ScreenOf(canvas, a), 2);
                ui.Key("Escape");
                bool[] dotsAtA = m_shell.Run(() => doc.Model.Wires.Select(w => w.WireShape)
                    .SelectMany(w => new[] { Tuple.Create(w.Point1, w.IsDot1), Tuple.Create(w.Point2, w.IsDot2) })
                    .Where(end => end.Item1 == a).Select(end => end.Item2).ToArray());
                Assert.Equal(new[] { true, true }, dotsAtA);
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() => NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace());
            }
        }

        // A wire preview read back from an archive keeps its points and takes another
        // (its point list was never made, and was then read from the path before it was loaded).
        [Fact]
        public void WirePreviewReadBackTakesAnotherPoint()
        {
            var preview = new CyWirePreviewShape(new System.Collections.Generic.List<PointF> { new PointF(0, 0), new PointF(20, 0) });
            var copy = (CyWirePreviewShape)CyArchiver.DeepClone(preview);
            copy.AddPoint(new PointF(20, 20));
            Assert.Equal(new[] { new PointF(0, 0), new PointF(20, 0), new PointF(20, 20) }, copy.Points);
        }

        // An editor canvas disposed by its owner leaves the owner's canvas alive (it disposed it too).
        [Fact]
        public void DisposedEditorCanvasLeavesItsCanvas()
        {
            m_shell.Run(() =>
            {
                using (CyCanvas canvas = new CyCanvas())
                {
                    new CyEditorCanvas(m_shell.Framework, canvas, new CyEditorCanvasAction[0]).Dispose();
                    Assert.False(canvas.IsDisposed);
                }
            });
        }
    }
}
