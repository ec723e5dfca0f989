using System.Drawing;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Symbol;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.Design
{
    // A new empty symbol of a library component opens in the symbol editor; the key I (digital
    // input terminal) and a click place a pin, kept with its offered name, and the symbol saved
    // holds the pins; reopened, each pin's label is drawn above it.
    [Collection("Shell")]
    public class SymbolEditorTests
    {
        private readonly Shell.ShellFixture m_shell;
        public SymbolEditorTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void PinPlacedWithTheInputKeyIsSavedWithTheSymbol()
        {
            WellaTo fwk = m_shell.Framework;
            InANewSymbol((ui, doc, file) =>
            {
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());

                foreach (int y in new[] { 200, 250 })
                {
                    ui.Click(ui.ScreenOfClient(canvas, new Point(300, y)));
                    ui.Key("i");
                    ui.Click(ui.ScreenOfClient(canvas, new Point(300, y)));
                    ui.Key("Return");
                }
                CySymbolTerminal[] pins = m_shell.Run(() => doc.Model.Terminals.ToArray());
                Assert.Equal(2, pins.Length);
                Assert.All(pins, pin => Assert.Equal(CyTermDir.INPUT, m_shell.Run(() => pin.Direction)));

                ui.Click(ui.ScreenOfClient(canvas, new Point(500, 350)));
                ui.Save(doc);
                Assert.False(m_shell.Run(() => doc.IsModified));
                Assert.True(File.Exists(file));

                // Reopened, each pin's name label is drawn just above its pin (not under the
                // shapes read before it).
                m_shell.Run(() => fwk.DocumentManager.Close(doc));
                CyErr openErr = null;
                Assert.True(m_shell.Run(() => fwk.DocumentManager.OpenFile(file, out openErr)), openErr?.Message);
                var reopened = m_shell.Run(() => (CySymbolDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file));
                foreach (CyTermShape shape in m_shell.Run(() => reopened.Model.Terminals.Select(t => t.TermShape).ToArray()))
                {
                    Assert.Same(m_shell.Run(() => shape.Layer), m_shell.Run(() => shape.Annotation.Layer));
                    Assert.Equal(m_shell.Run(() => shape.Zorder) + 1, m_shell.Run(() => shape.Annotation.Zorder));
                }
            });
        }

        /// <summary>
        /// Makes a library project in a new workspace with a new empty symbol Comp, lets
        /// <paramref name="body"/> work on the symbol's open document (and its file's path),
        /// then closes all documents and the workspace.
        /// </summary>
        private void InANewSymbol(System.Action<DesignUi, CySymbolDocument, string> body)
        {
            string dir = DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            string file = Path.Combine(dir, "Wks", "Lib.cylib", "Comp", "Comp.cysym");
            DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmLibPrj prj;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", dir), out prj);
                Assert.True(err.IsOk, err.Message);
                ICyAutoPmItem item;
                err = ((ICyAutoPmPrj)prj).CreateNewCompItem(new CyAutoPmNewSymbolInfo("Comp"), out item);
                Assert.True(err.IsOk, err.Message);
            });
            try
            {
                var ui = new DesignUi(m_shell);
                var doc = m_shell.Run(() => (CySymbolDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file));
                body(ui, doc, file);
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
                    var no = f.Controls.Find("m_noButton", true).OfType<System.Windows.Forms.Button>().FirstOrDefault();
                    if (no == null) return false;
                    no.PerformClick();
                    return true;
                });
            }
        }

        // On the canvas of a symbol made with Project > Add Block Item, the letters E and
        // T open no menu (Mono's menu bar took them as the Edit and Tools menus' letters); Alt+E does.
        [Fact]
        public void LetterOnTheCanvasOpensNoMenu()
        {
            string dir = DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            var prjMgr = NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin();
            DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmLibPrj prj;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", dir), out prj);
                Assert.True(err.IsOk, err.Message);
            });
            try
            {
                var ui = new DesignUi(m_shell);
                m_shell.Run(() => prjMgr.ExplorerWindow.SelectedWrkspcViewMode = NorleNo.Common.ProjMgmt.GUI.CyWrkspcViewMode.Components);
                var addItem = Editor.EditorDocumentTests.MenuItem(m_shell, "Project", "Add Block Item");
                m_shell.WithDialog<NorleNo.Common.ProjMgmt.GUI.CyNewComponentItemDialog>(() => addItem.PerformClick(), add =>
                    Shell.ShellFixture.Descendants(add).OfType<System.Windows.Forms.Button>().First(b => b.Visible && b.Text == "Create new").PerformClick());
                var doc = m_shell.Run(() => fwk.DocumentManager.GetOpenDocuments().OfType<CySymbolDocument>().Single());
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                ui.Click(ui.ScreenOfClient(canvas, new Point(300, 200)));
                string[] opened = new[] { "e", "t", "alt+e" }.Select(key =>
                {
                    ui.Key(key);
                    string menus = m_shell.Run(() => string.Join(",", fwk.Form.MainMenuStrip.Items.OfType<System.Windows.Forms.ToolStripMenuItem>()
                        .Where(i => i.DropDown.Visible).Select(i => i.Text)));
                    ui.Key("Escape", "Escape");
                    return menus;
                }).ToArray();
                Assert.Equal(new[] { "", "", "&Edit" }, opened);
            }
            finally
            {
                DesignUi.Park();
                DesignUi.RunApproving(m_shell, () =>
                {
                    fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
                    prjMgr.CloseWorkspace();
                    prjMgr.ExplorerWindow.SelectedWrkspcViewMode = NorleNo.Common.ProjMgmt.GUI.CyWrkspcViewMode.Source;
                }, f =>
                {
                    var no = f.Controls.Find("m_noButton", true).OfType<System.Windows.Forms.Button>().FirstOrDefault();
                    if (no == null) return false;
                    no.PerformClick();
                    return true;
                });
            }
        }

        // Format shape on a rectangle of an empty symbol opens its dialog (the
        // rectangle's own line and fill properties were added again under other keys, and the
        // merged grid threw on the second "Show fill"). A value typed into a row and entered
        // leaves the grid on the shape's rows (the merged bag gave a row's descriptor as the row's
        // owner, and Mono's grid put that owner in place of the bag it shows, so its refresh
        // showed the descriptor's own properties); OK draws the value.
        [Fact]
        public void FormatShapeGridKeepsTheShapesRowsAfterAnEnteredValue()
        {
            string[] rows = null;
            FormatARectangle((ui, grid) =>
            {
                ui.Click(m_shell.Run(() =>
                {
                    grid.SelectedGridItem = grid.EnumerateAllItems().Single(g => g.Label == "Line width");
                    var box = Shell.ShellFixture.Descendants(grid).OfType<System.Windows.Forms.TextBox>().Single(t => t.Visible);
                    return box.PointToScreen(new Point(box.Width / 2, box.Height / 2));
                }));
                ui.Key("ctrl+a", "3", "Return");
                rows = m_shell.Run(() => grid.EnumerateAllItems().Select(g => g.Label).ToArray());
            }, rect => Assert.Equal(3f, m_shell.Run(() => rect.StyleNormal.Outline.Width)));
            Assert.Contains("Line width", rows);
        }

        /// <summary>
        /// Draws a rectangle in a new empty symbol, opens Format shape on it, lets
        /// <paramref name="edit"/> work on the dialog's grid, clicks OK and checks the rectangle.
        /// </summary>
        private void FormatARectangle(System.Action<DesignUi, System.Windows.Forms.PropertyGrid> edit, System.Action<ValleRixRectangleShape> check)
        {
            string dir = DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            string file = Path.Combine(dir, "Wks", "Lib.cylib", "Comp", "Comp.cysym");
            DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmLibPrj prj;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", dir), out prj);
                Assert.True(err.IsOk, err.Message);
                ICyAutoPmItem item;
                err = ((ICyAutoPmPrj)prj).CreateNewCompItem(new CyAutoPmNewSymbolInfo("Comp"), out item);
                Assert.True(err.IsOk, err.Message);
            });
            try
            {
                var ui = new DesignUi(m_shell);
                var doc = m_shell.Run(() => (CySymbolDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file));
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                // R, a drag draws a rectangle; a click in it selects it.
                ui.Click(ui.ScreenOfClient(canvas, new Point(500, 350)));
                ui.Key("r");
                ui.Drag(ui.ScreenOfClient(canvas, new Point(200, 150)), ui.ScreenOfClient(canvas, new Point(350, 250)));
                ui.Click(ui.ScreenOfClient(canvas, new Point(275, 200)));
                var rect = m_shell.Run(() => canvas.SelectedShapes.OfType<ValleRixRectangleShape>().Single());

                // Format shape from its menu; the dialog's own loop takes the keys edit sends.
                ui.Click(ui.ScreenOfClient(canvas, new Point(275, 200)), 1, 3);
                ui.ClickMenuItem("Format shape");
                var dialog = WaitForForm(f => f is CyShapeFormattingDialog);
                edit(ui, m_shell.Run(() => Shell.ShellFixture.Descendants(dialog).OfType<System.Windows.Forms.PropertyGrid>().Single()));
                m_shell.Run(() => Shell.ShellFixture.Descendants(dialog).OfType<System.Windows.Forms.Button>().Single(b => b.Text == "OK").PerformClick());
                ui.Settle();
                check(rect);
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
                    var no = Shell.ShellFixture.Descendants(f).OfType<System.Windows.Forms.Button>().FirstOrDefault(b => b.Name == "m_noButton" || b.Text.Replace("&", "") == "No");
                    if (no != null) no.PerformClick();
                    return false;
                });
            }
        }

        /// <summary>The first visible form besides the main one that matches, once it shows.</summary>
        private System.Windows.Forms.Form WaitForForm(System.Func<System.Windows.Forms.Form, bool> match)
        {
            System.Windows.Forms.Form form = null;
            for (int i = 0; i < 100 && form == null; i++)
            {
                System.Threading.Thread.Sleep(100);
                form = m_shell.Run(() => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Visible && f != m_shell.Framework.Form && match(f)));
            }
            Assert.NotNull(form);
            return form;
        }

        // The symbol's Properties (its canvas's menu) set its catalog placement in
        // the Doc.CatalogPlacement row's placement dialog; saved, the component catalog lists
        // the component (a symbol and its Verilog in a design project) under that category.
        [Fact]
        public void CatalogPlacementSetInPropertiesPlacesTheComponentInTheCatalog()
        {
            string dir = DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            string file = Path.Combine(dir, "Wks", "Design.cydsn", "Placed", "Placed.cysym");
            string top = Path.Combine(dir, "Wks", "Design.cydsn", "TopDesign", "TopDesign.cysch");
            DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmDsnPrj prj;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewDsnPrj(CyAutoPmNewDsnPrjInfo.CreateInNewWksWithPartNumber("Wks", "Design", dir,
                    CyAutoPmNewPrjProjectTemplate.EMPTY, "NRL4014SXI-28"), out prj);
                Assert.True(err.IsOk, err.Message);
                ICyAutoPmItem item;
                err = ((ICyAutoPmPrj)prj).CreateNewCompItem(new CyAutoPmNewVerilogInfo("Placed"), out item);
                Assert.True(err.IsOk, err.Message);
                err = ((ICyAutoPmPrj)prj).CreateNewCompItem(new CyAutoPmNewSymbolInfo("Placed"), out item);
                Assert.True(err.IsOk, err.Message);
            });
            try
            {
                var ui = new DesignUi(m_shell);
                var doc = m_shell.Run(() => (CySymbolDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file));
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                // The canvas's menu: Paste, Select All, Zoom, Symbol Parameters..., Properties.
                Point at = ui.ScreenOfClient(canvas, new Point(300, 200));
                ui.Click(at, 1, 3);
                ui.Click(new Point(at.X + 63, at.Y + 105));
                var properties = WaitForForm(f => f is NorleNo.Common.Base.Dialogs.CyPropertyGridDialog);
                // The Doc.CatalogPlacement row chosen, then its "..." button.
                Point button = m_shell.Run(() =>
                {
                    var grid = Shell.ShellFixture.Descendants(properties).OfType<System.Windows.Forms.PropertyGrid>().Single();
                    System.Windows.Forms.GridItem root = grid.SelectedGridItem;
                    while (root.Parent != null) root = root.Parent;
                    grid.SelectedGridItem = root.GridItems.Cast<System.Windows.Forms.GridItem>().SelectMany(g => g.GridItems.Cast<System.Windows.Forms.GridItem>())
                        .Single(g => g.Label == CySymbol.CatalogPlacementKey);
                    var dots = Shell.ShellFixture.Descendants(grid).OfType<System.Windows.Forms.Button>().Single(b => b.Visible);
                    return dots.PointToScreen(new Point(dots.Width / 2, dots.Height / 2));
                });
                ui.Click(button);
                var placement = WaitForForm(f => f is CySchMacroCatalogPlacementEditor);
                ui.Click(ui.ScreenOfClient(m_shell.Run(() => Shell.ShellFixture.Descendants(placement).OfType<System.Windows.Forms.TextBox>().Single()), new Point(20, 10)));
                Shell.ShellFixture.Type("Galdenia/Digital/Counters/");
                ui.Settle();
                m_shell.Run(() => Shell.ShellFixture.Descendants(placement).OfType<System.Windows.Forms.Button>().Single(b => b.Text == "OK").PerformClick());
                m_shell.Run(() => Shell.ShellFixture.Descendants(properties).OfType<System.Windows.Forms.Button>().First(b => b.Visible && b.Text.Replace("&", "") == "OK").PerformClick());
                ui.Settle();
                ui.Click(ui.ScreenOfClient(canvas, new Point(500, 350)));
                ui.Save(doc);
                Assert.False(m_shell.Run(() => doc.IsModified));
                CyErr openErr = null;
                Assert.True(m_shell.Run(() => fwk.DocumentManager.OpenFile(top, out openErr)), openErr?.Message);

                // The catalog's Galdenia tab: Digital > Counters > Placed.
                var tabs = m_shell.Run(() => Shell.ShellFixture.Descendants(ValleRixPlugin.GetAppPlugin().CompCatalog).OfType<ActiproSoftware.UIStudio.TabStrip.TabStrip>().Single());
                for (int i = 0; i < 20 && !m_shell.Run(() => tabs.Pages.Cast<ActiproSoftware.UIStudio.TabStrip.TabStripPage>().Any(p => p.Text == "Galdenia")); i++) ui.Settle();
                Assert.Equal("Galdenia Symbol toolbox/Digital/Counters/Placed", m_shell.Run(() =>
                {
                    var page = tabs.Pages.Cast<ActiproSoftware.UIStudio.TabStrip.TabStripPage>().Single(p => p.Text == "Galdenia");
                    CyTreeView tree = Shell.ShellFixture.Descendants(page).OfType<CyTreeView>().First();
                    CyTreeNode node = tree.GetAllNodesInTree().Single(n => n.Text.StartsWith("Placed"));
                    string path = node.Text;
                    for (CyTreeNode parent = node.Parent; parent != null; parent = parent.Parent)
                        path = parent.Text + "/" + path;
                    return path;
                }));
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
                    var no = Shell.ShellFixture.Descendants(f).OfType<System.Windows.Forms.Button>().FirstOrDefault(b => b.Name == "m_noButton" || b.Text.Replace("&", "") == "No");
                    // (Each question, for the documents and then for the project.)
                    if (no != null) no.PerformClick();
                    return false;
                });
            }
        }

        // A click in the Symbol Parameters table and then Cancel close the dialog alone: Mono
        // threw on disposing it (a postponed validation chain), which ran Application.Exit and
        // asked to save before closing the main window.
        [Fact]
        public void SymbolParametersCancelClosesOnlyTheDialog()
        {
            WellaTo fwk = m_shell.Framework;
            InANewSymbol((ui, doc, file) =>
            {
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                // The canvas's menu opens at the pointer: Paste, Select All, Zoom, Symbol Parameters...
                Point at = ui.ScreenOfClient(canvas, new Point(300, 200));
                ui.Click(at, 1, 3);
                ui.Click(new Point(at.X + 115, at.Y + 85));
                CySymParamDefEditUI dialog = null;
                for (int i = 0; i < 50 && dialog == null; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    dialog = m_shell.Run(() => System.Windows.Forms.Application.OpenForms.OfType<CySymParamDefEditUI>().FirstOrDefault(f => f.Visible));
                }
                Assert.NotNull(dialog);
                ui.Settle();
                var table = m_shell.Run(() => Shell.ShellFixture.Descendants(dialog).OfType<NorleNo.Common.Base.Controls.CyTableView<NorleNo.Common.Base.Controls.CyTableViewMultiRowSelector>>().First(t => t.Visible));
                // The INSTANCE_NAME row, then its type cell's drop-down button.
                int width = m_shell.Run(() => table.Width);
                ui.Click(ui.ScreenOfClient(table, new Point(width / 4, 90)));
                ui.Click(ui.ScreenOfClient(table, new Point(width - 74, 90)));
                var cancel = m_shell.Run(() => dialog.Controls.Find("m_cyCancelButton", true).Single());
                ui.Click(ui.ScreenOfClient(cancel, new Point(20, 10)));
                for (int i = 0; i < 20 && m_shell.Run(() => dialog.Visible); i++) ui.Settle();
                System.Windows.Forms.Form[] others = m_shell.Run(() => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>()
                    .Where(f => f.Visible && f != fwk.Form).ToArray());
                foreach (var f in others) m_shell.Run(() => f.Close());
                Assert.Empty(others.Select(f => f.Text));
                Assert.False(m_shell.Run(() => fwk.IsClosing || fwk.Form.IsDisposed || !fwk.Form.Visible));
            });
        }

        // A parameter that its validator or another parameter names keeps its own value. MyParam = 5 with the
        // validator `$MyParam < 10` and a local Other = `$MyParam + 1`: the line under the Symbol Parameters table read
        // "$MyParam = 2" (the lookup handed out MyParam's own value, which `<` and then `+` changed in place).
        [Fact]
        public void SymbolParametersKeepAValueThatAValidatorAndAnotherParameterName()
        {
            InSymbolParameters((defs, intType) =>
            {
                CyParamDef.Create(defs, "MyParam", intType, "5", true);
                defs["MyParam"].pvt_SetValidators(new CyVector<CyParamValidator>(new[] { new CyParamValidator("$MyParam < 10", "MyParam must be below 10", CyParamValidatorType.ERROR) }));
                CyParamDef.Create(defs, "Other", intType, "$MyParam + 1", false);
            }, (ui, dialog) =>
            {
                // A click on the parameter's row shows "$name = value" under the table.
                System.Func<string, string> shown = name =>
                {
                    ClickParameterRow(ui, dialog, name);
                    return m_shell.Run(() => dialog.Controls.Find("m_valueTextBox", true).Single().Text);
                };
                Assert.Equal("$MyParam = 5", shown("MyParam"));
                Assert.Equal("$Other = 6", shown("Other"));
                Assert.Equal("$MyParam = 5", shown("MyParam"));
            });
        }

        // A right-aligned text saved and read back still reports its alignment (the
        // edit alignment, which font and colour changes hand on, stayed Near after loading).
        [Fact]
        public void TextReadBackKeepsItsAlignment()
        {
            var format = new StringFormat { Alignment = StringAlignment.Far };
            var text = new CyTextShape("Label", new PointF(10, 10), 10f, FontFamily.GenericSansSerif, FontStyle.Regular, format);
            using (var stream = new MemoryStream())
            {
                CyArchiver.CreateAndSerialize(stream, text);
                stream.Position = 0;
                Assert.Equal(StringAlignment.Far, ((CyTextShape)CyArchiver.CreateAndDeserialize(stream)).Alignment);
            }
        }

        // A parameter copied in the Symbol Parameters dialog is pasted as a new one, twice
        // (the stream handed to the clipboard was closed when Copy returned, so Paste threw).
        [Fact]
        public void SymbolParameterCopiedIsPastedAsNewParameters()
        {
            InSymbolParameters((defs, intType) => CyParamDef.Create(defs, "MyParam", intType, "5", true), (ui, dialog) =>
            {
                System.Func<string[]> names = () => m_shell.Run(() => Shell.ShellFixture.Descendants(dialog).OfType<CyTableView<CyTableViewMultiRowSelector>>().First(t => t.Visible)
                    .GetAllRows().Where(r => r.Tag is CyParamDef).Select(r => ((CyParamDef)r.Tag).CanonicalName).ToArray());
                ClickParameterRow(ui, dialog, "MyParam");
                System.Action<string> press = text => m_shell.Run(() => Shell.ShellFixture.Descendants(dialog).OfType<System.Windows.Forms.ToolStrip>()
                    .SelectMany(t => t.Items.Cast<System.Windows.Forms.ToolStripItem>()).Single(i => i.Text == text).PerformClick());
                press("Copy param defs");
                press("Paste param defs");
                press("Paste param defs");
                Assert.Contains("MyParam_1", names());
                Assert.Contains("MyParam_2", names());
            });
        }

        // A symbol's custom context menu saved before items had Arguments reads back
        // every item (the scan for the missing Arguments ran on to the end, so one item was read).
        [Fact]
        public void ContextMenuItemsSavedWithoutArgumentsAreAllRead()
        {
            // Indented, as ConvertToXml writes it.
            string item = "\n  <Item>\n    <MenuText>{0}</MenuText>\n    <Open>a.pdf</Open>\n    <ImagePath />\n    <VisibleExpr>true</VisibleExpr>\n    <EnabledExpr>true</EnabledExpr>\n  </Item>";
            string data = "<MenuItems>" + string.Format(item, "One") + string.Format(item, "Two") + "\n</MenuItems>";
            Assert.Equal(new[] { "One", "Two" }, CySymContextMenuItems.Create(data).Items.Select(i => i.MenuText));
        }

        // Three lines joined end to end, the middle one first, make a closed shape of all
        // three (the walk forward started from the far end, so the last line was left out).
        [Fact]
        public void ThreeJoinedLinesWithTheMiddleOneFirstMakeAClosedShape()
        {
            PointF a = new PointF(0, 0), b = new PointF(60, 0), c = new PointF(60, 60), d = new PointF(0, 60);
            CyShape[] lines = { new ValleRixPolylineShape(b, c), new ValleRixPolylineShape(a, b), new ValleRixPolylineShape(c, d) };
            Assert.True(ValleRixPolygonShape.AllConnected(lines));
            var shape = new ValleRixPolygonShape();
            m_shell.Run(() => shape.CreatePolygonFrom(lines));
            Assert.Contains(d, shape.Points);
        }

        /// <summary>
        /// In a new symbol, the parameters that define makes (given the int type), then its Symbol Parameters dialog
        /// (from the canvas's menu) on its Basic tab for use; the dialog is cancelled afterwards.
        /// </summary>
        private void InSymbolParameters(System.Action<CyParamDefSet, CyExprType> define, System.Action<DesignUi, System.Windows.Forms.Form> use)
        {
            InANewSymbol((ui, doc, file) =>
            {
                System.Windows.Forms.Form dialog = null;
                try
                {
                    m_shell.Run(() => define(doc.Model.ParamDefSet, doc.Model.Project.AggTypeMgr.IntType));
                    CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                    ui.Click(ui.ScreenOfClient(canvas, new Point(300, 200)), 1, 3);
                    ui.ClickMenuItem("Symbol Parameters...");
                    dialog = WaitForForm(f => f is CySymParamDefEditUI);
                    var tabs = m_shell.Run(() => Shell.ShellFixture.Descendants(dialog).OfType<ActiproSoftware.UIStudio.TabStrip.TabStrip>().Single());
                    ui.Click(m_shell.Run(() =>
                    {
                        Rectangle r = tabs.GetTabRect(tabs.Pages.Cast<ActiproSoftware.UIStudio.TabStrip.TabStripPage>().ToList().FindIndex(p => p.Text == "Basic"));
                        return tabs.PointToScreen(new Point(r.Left + r.Width / 2, r.Top + r.Height / 2));
                    }));
                    use(ui, dialog);
                }
                finally
                {
                    if (dialog != null && m_shell.Run(() => dialog.Visible))
                    {
                        var cancel = m_shell.Run(() => dialog.Controls.Find("m_cyCancelButton", true).Single());
                        ui.Click(ui.ScreenOfClient(cancel, new Point(20, 10)));
                        for (int i = 0; i < 20 && m_shell.Run(() => dialog.Visible); i++) ui.Settle();
                    }
                }
            });
        }

        /// <summary>A click on the row of the parameter named name in the dialog's visible table.</summary>
        private void ClickParameterRow(DesignUi ui, System.Windows.Forms.Form dialog, string name)
        {
            ui.Click(m_shell.Run(() =>
            {
                var table = Shell.ShellFixture.Descendants(dialog).OfType<CyTableView<CyTableViewMultiRowSelector>>().First(t => t.Visible);
                Rectangle b = table.GetAllRows().Single(r => r.Tag is CyParamDef && ((CyParamDef)r.Tag).CanonicalName == name).Cells[0].ClientBounds();
                return table.PointToScreen(new Point(b.Left + b.Width / 2, b.Top + b.Height / 2));
            }));
        }
    }
}
