using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Udb;
using NorleNo.JalneMex;
using NorleNo.Tests.Design;
using Xunit;

namespace NorleNo.Tests.Udb
{
    // A UDB document of a new library project; two FSM states placed from the palette's
    // "Add FSM state" with a click each, a transition drawn from the first state's side handle
    // to the second (its dialog accepted), the first made the start state in its dialog, and the
    // Verilog sheet then shows the state machine's module.
    [Collection("Shell")]
    public class UdbEditorTests
    {
        private readonly Shell.ShellFixture m_shell;
        public UdbEditorTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void StatesTransitionAndVerilogFromTheMouse()
        {
            CyUdbDocument doc = NewUdb("Counter");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                CyUdbModel model = doc.Model;

                CyUdbFsmState[] states = TwoStates(ui, canvas, model);

                // From the first state's east handle to the middle of the second; the transition's
                // dialog is accepted.
                RectangleF from = m_shell.Run(() => states[0].Shape.EditBounds);
                RectangleF to = m_shell.Run(() => states[1].Shape.EditBounds);
                DrawTransition(ui, canvas, from, new PointF(from.Right, from.Top + from.Height / 2), to);
                m_shell.WithDialog<CyUdbFsmTransDialog>(() => Application.DoEvents(), d => Ok(d).PerformClick());
                // The transition is made once the dialog's caller has run on (not when it closes).
                Assert.True(Eventually(() => model.GetFsmTransitions().Count() == 1));
                CyUdbFsmTransition trans = m_shell.Run(() => model.GetFsmTransitions().Single());

                // A double click on the first state opens its dialog: it becomes the start state,
                // from which the second is reached.
                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
                Point first = ui.ScreenOf(canvas, new PointF(from.Left + from.Width / 2, from.Top + from.Height * 3 / 4));
                Xdo("mousemove", first.X, first.Y, "sleep", "0.3", "click", "--repeat", "2", "--delay", "80", "1", "sleep", "0.3");
                m_shell.WithDialog<CyUdbFsmStateDialog>(() => Application.DoEvents(), d =>
                {
                    d.IsStartState = true;
                    Ok(d).PerformClick();
                });
                // The dialog's result reaches the state when the code that opened it runs on after
                // the dialog's own loop has ended.
                Assert.True(Eventually(() => states[0].IsStartState));

                string verilog = VerilogOf(ui, doc);
                Assert.True(verilog.Contains("module Counter"), verilog);
                Assert.Contains(states[0].StateName.CanonicalName + " :", verilog);
                Assert.Contains(states[1].StateName.CanonicalName + " :", verilog);
                Assert.DoesNotContain("Errors were encountered", verilog);
                // The transition goes from the first state to the second.
                Assert.Equal(states[0].StateName.CanonicalName, m_shell.Run(() => trans.FirstStartState.StateName.CanonicalName));
                Assert.Equal(states[1].StateName.CanonicalName, m_shell.Run(() => trans.FirstEndState.StateName.CanonicalName));
            }
            finally
            {
                Close();
            }
        }

        // A control register placed from the palette; the Verilog sheet instantiates the
        // system library's control register under the register's name, its outputs on the bits'
        // wires (the generator failed while the library had no such component).
        [Fact]
        public void ControlRegisterVerilogFromThePalette()
        {
            CyUdbDocument doc = NewUdb("Regs");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                ui.Click(PaletteItem("Add control register"));
                ui.Click(ui.ScreenOfClient(canvas, new Point(200, 150)));
                Assert.True(Eventually(() => doc.Model.ControlRegisters.Count() == 1));
                CyUdbControlReg reg = m_shell.Run(() => doc.Model.ControlRegisters.Single());

                string verilog = VerilogOf(ui, doc);
                Assert.True(verilog.Contains("CyControlReg_v1_0 " + reg.InstName.CanonicalName + " ("), verilog);
                Assert.Contains(".control_0(" + m_shell.Run(() => reg.GetBit(0).Alias.CanonicalName) + ")", verilog);
                Assert.DoesNotContain("Errors were encountered", verilog);
            }
            finally
            {
                Close();
            }
        }

        // A control register whose component the library lacks: the Verilog sheet's notice names
        // the missing component (the generator read the terminals of no instance).
        [Fact]
        public void AMissingComponentIsNamedInTheVerilogNotice()
        {
            CyUdbDocument doc = NewUdb("Gone");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                ui.Click(PaletteItem("Add control register"));
                ui.Click(ui.ScreenOfClient(canvas, new Point(200, 150)));
                Assert.True(Eventually(() => doc.Model.ControlRegisters.Count() == 1));
                m_shell.Run(() => doc.Model.ControlRegisters.Single().ComponentName = "CyControlReg_v9_9");

                VerilogOf(ui, doc);
                string notices = m_shell.Run(() => string.Join("\n", doc.Model.NoticeSet.Msgs.Select(m => m.MsgSummary)));
                Assert.Contains("CyControlReg_v9_9", notices);
            }
            finally
            {
                Close();
            }
        }

        // A saved UDB document opened again shows its items on its page (the page was
        // placed where a new document's is only for new documents).
        // A control register saved while the library lacked its component (no component name):
        // the workspace opens again, and the component update tool's check of its projects (on
        // the workspace's opening) passes over the register instead of killing the program.
        [Fact]
        public void WorkspaceOpensWithARegisterWhoseComponentIsMissing()
        {
            CyUdbDocument doc = NewUdb("Bare");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                ui.Click(PaletteItem("Add control register"));
                ui.Click(ui.ScreenOfClient(canvas, new Point(200, 150)));
                Assert.True(Eventually(() => doc.Model.ControlRegisters.Count() == 1));
                m_shell.Run(() => doc.Model.ControlRegisters.Single().ComponentName = null);
                ui.Save(doc);
                Assert.False(m_shell.Run(() => doc.IsModified));
                var pm = NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin();
                string wks = m_shell.Run(() => pm.CurrentWrkspc.CanonicalName);
                Close();

                ICyAutoPmWks reopened = null;
                CyAutoErr err = m_shell.Run(() => m_shell.Framework.AutomationApp.ProjectManager.OpenWks(wks, out reopened));
                Assert.True(err.IsOk, err.Message);
                Assert.Equal(wks, m_shell.Run(() => pm.CurrentWrkspc.CanonicalName));
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void SavedItemsAreOnThePageWhenOpenedAgain()
        {
            CyUdbDocument doc = NewUdb("Kept");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                ui.Click(PaletteItem("Add control register"));
                ui.Click(ui.ScreenOfClient(canvas, new Point(200, 150)));
                Assert.True(Eventually(() => doc.Model.ControlRegisters.Count() == 1));
                ui.Save(doc);
                Assert.False(m_shell.Run(() => doc.IsModified));
                string file = doc.CanonicalName;
                m_shell.Run(() => m_shell.Framework.DocumentManager.Close(doc));

                CyErr err = null;
                Assert.True(m_shell.Run(() => m_shell.Framework.DocumentManager.OpenFile(file, out err)), err == null ? file : err.Message);
                doc = m_shell.Run(() => (CyUdbDocument)m_shell.Framework.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file));
                CyUdbDocument opened = doc;
                RectangleF page = m_shell.Run(() => opened.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First().PageBounds);
                RectangleF reg = m_shell.Run(() => opened.Model.ControlRegisters.Single().Shape.EditBounds);
                Assert.True(page.Contains(reg), page + " " + reg);
            }
            finally
            {
                Close();
            }
        }

        // After a transition from the first state's side handle to the second, a drag
        // from the second state's bottom handle to the first draws a transition too (the editor
        // moved a selection there was none of, and then scrolled on every move).
        [Fact]
        public void TransitionDrawnFromTheBottomHandle()
        {
            CyUdbDocument doc = NewUdb("Down");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                CyUdbFsmState[] states = TwoStates(ui, canvas, doc.Model);
                RectangleF first = m_shell.Run(() => states[0].Shape.EditBounds);
                RectangleF second = m_shell.Run(() => states[1].Shape.EditBounds);
                DrawTransition(ui, canvas, first, new PointF(first.Right, first.Top + first.Height / 2), second);
                m_shell.WithDialog<CyUdbFsmTransDialog>(() => Application.DoEvents(), d => Ok(d).PerformClick());
                Assert.True(Eventually(() => doc.Model.GetFsmTransitions().Count() == 1));

                DrawTransition(ui, canvas, second, new PointF(second.Left + second.Width / 2, second.Bottom), first);
                m_shell.WithDialog<CyUdbFsmTransDialog>(() => Application.DoEvents(), d => Ok(d).PerformClick());
                Assert.True(Eventually(() => doc.Model.GetFsmTransitions().Count() == 2));
                Assert.Contains(m_shell.Run(() => doc.Model.GetFsmTransitions().Select(t => t.FirstStartState.StateName.CanonicalName).ToArray()),
                    n => n == m_shell.Run(() => states[1].StateName.CanonicalName));
            }
            finally
            {
                Close();
            }
        }

        // A transition with an action opens again and is kept on OK (its own action's
        // name was taken for one in use).
        [Fact]
        public void TransitionWithAnActionIsKeptWhenOpenedAgain()
        {
            CyUdbDocument doc = NewUdb("Acts");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                CyUdbFsmState[] states = TwoStates(ui, canvas, doc.Model);
                RectangleF first = m_shell.Run(() => states[0].Shape.EditBounds);
                RectangleF second = m_shell.Run(() => states[1].Shape.EditBounds);
                DrawTransition(ui, canvas, first, new PointF(first.Right, first.Top + first.Height / 2), second);
                m_shell.WithDialog<CyUdbFsmTransDialog>(() => Application.DoEvents(), d =>
                {
                    d.SetExpressions(new[] { new CyUdbNamedExpr(null, "cnt", "1'b1", CyUdbNameSrc.FsmExpr) });
                    Ok(d).PerformClick();
                });
                Assert.True(Eventually(() => doc.Model.GetFsmTransitions().Count() == 1));
                CyUdbFsmTransition trans = m_shell.Run(() => doc.Model.GetFsmTransitions().Single());
                ui.Save(doc);

                // A double click on its expression opens it again; OK keeps it.
                Point label = ui.ScreenOf(canvas, m_shell.Run(() => trans.Shape.Peon.Center));
                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
                Xdo("mousemove", label.X, label.Y, "sleep", "0.3", "click", "--repeat", "2", "--delay", "80", "1", "sleep", "0.3");
                string errors = null;
                m_shell.WithDialog<CyUdbFsmTransDialog>(() => Application.DoEvents(), d =>
                {
                    errors = string.Join(" ", d.Table.GetAllCells().Select(c => c.ErrorText)).Trim();
                    // (OK with an error left shows it and keeps the dialog; Cancel closes it.)
                    Shell.ShellFixture.Descendants(d).OfType<Button>().Single(b => b.Text == (errors == "" ? "OK" : "Cancel")).PerformClick();
                });
                Assert.Equal("", errors);
                Assert.Equal(new[] { "cnt" }, m_shell.Run(() => trans.Expressions.Select(x => x.Name.CanonicalName).ToArray()));
            }
            finally
            {
                Close();
            }
        }

        // The properties panel's Inputs, Outputs and Variables tables each end with a
        // blank row (loading a document's rows cleared it away); a name typed there adds the entry.
        [Fact]
        public void EachTableEndsWithABlankRowThatAddsAnEntry()
        {
            CyUdbDocument doc = NewUdb("Vars");
            try
            {
                var ui = new DesignUi(m_shell);
                CyTableViewBase[] tables = m_shell.Run(() => Shell.ShellFixture.Descendants(m_shell.Framework.Form).OfType<CyTableViewBase>()
                    .Where(t => t is CyUdbInputTable || t is CyUdbOutputTable || t is CyUdbVariableTable).ToArray());
                Assert.Equal(3, tables.Length);
                Assert.All(tables, t => Assert.True(m_shell.Run(() => t.Rows.Count > 0 && t.Rows[t.Rows.Count - 1].IsPlaceholder), t.GetType().Name));
                CyTableViewBase vars = tables.Single(t => t is CyUdbVariableTable);
                Point blank = m_shell.Run(() =>
                {
                    Rectangle r = vars.RectangleToScreen(vars.Rows[vars.Rows.Count - 1].Cells[0].Bounds, CyTableViewBase.CyCoordinateSystem.World);
                    return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
                });
                ui.Click(blank);
                ui.Key("c", "n", "t", "Return");
                Assert.Equal(new[] { "cnt" }, m_shell.Run(() => doc.Model.Variables.Select(v => v.Name.CanonicalName).ToArray()));
                Assert.True(m_shell.Run(() => vars.Rows[vars.Rows.Count - 1].IsPlaceholder));
            }
            finally
            {
                Close();
            }
        }

        // The state dialog's Variable assignments table takes a name and an expression
        // typed into its blank row, and OK gives them to the state (the table began no edit).
        [Fact]
        public void AnAssignmentTypedIntoTheStateDialogIsKept()
        {
            CyUdbDocument doc = NewUdb("Assign");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                CyUdbFsmState state = TwoStates(ui, canvas, doc.Model)[0];
                RectangleF bounds = m_shell.Run(() => state.Shape.EditBounds);
                CyUdbFsmStateDialog dialog = DialogOf<CyUdbFsmStateDialog>(ui, canvas, new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height * 3 / 4));
                ui.Click(CellOnScreen(dialog.Table, 1, 0));
                ui.Key("s", "t", "1", "Return");
                Assert.True(m_shell.Run(() => dialog.Table.Rows.Count == 2), "the blank row took no name");
                ui.Click(CellOnScreen(dialog.Table, 2, 1));
                ui.Key("c", "l", "o", "c", "k", "Return");
                ui.Click(ui.ScreenOfClient(m_shell.Run(() => Ok(dialog)), new Point(20, 10)));
                Assert.True(Eventually(() => state.ExpressionCount == 1), "no assignment");
                Assert.Equal("st1 = clock", m_shell.Run(() => state.Expressions.Select(x => x.Name.CanonicalName + " = " + x.Expression).Single()));
            }
            finally
            {
                // A dialog left open (a failed step) would keep the documents from closing.
                m_shell.Run(() => Application.OpenForms.OfType<CyUdbFsmStateDialog>().ToList().ForEach(f => f.Close()));
                Close();
            }
        }

        // The Variables table, with a variable cnt typed into its blank Name cell.
        private CyTableViewBase VariablesWithCnt(DesignUi ui)
        {
            CyTableViewBase vars = m_shell.Run(() => Shell.ShellFixture.Descendants(m_shell.Framework.Form).OfType<CyUdbVariableTable>().Single());
            ui.Click(CellOnScreen(vars, 1, 0));
            ui.Key("c", "n", "t", "Return");
            return vars;
        }

        // A key typed into a selected Expression cell that is not being edited begins
        // the edit and is its first character (the SyntaxEditor lost it).
        [Fact]
        public void TheFirstKeyTypedIntoAnExpressionCellIsKept()
        {
            CyUdbDocument doc = NewUdb("Keys");
            try
            {
                var ui = new DesignUi(m_shell);
                CyTableViewBase vars = VariablesWithCnt(ui);
                // A click on its value begins the edit; Escape ends it, the cell stays selected.
                ui.Click(CellOnScreen(vars, 2, 1));
                ui.Key("Escape", "c", "l", "o", "c", "k", "Return");
                Assert.Equal("clock", m_shell.Run(() => doc.Model.Variables.Single().Expression));
            }
            finally
            {
                Close();
            }
        }

        // Tab in an Expression cell leaves it for the next cell, as in the other cells (the
        // SyntaxEditor typed it into the expression).
        [Fact]
        public void TabLeavesAnExpressionCell()
        {
            CyUdbDocument doc = NewUdb("TabKey");
            try
            {
                var ui = new DesignUi(m_shell);
                CyTableViewBase vars = VariablesWithCnt(ui);
                ui.Click(CellOnScreen(vars, 2, 1));
                ui.Key("Escape", "x", "1", "ampersand", "y", "Tab", "z", "Return");
                Assert.Equal("x1&y", m_shell.Run(() => doc.Model.Variables.Single().Expression));
                Assert.Equal(2, m_shell.Run(() => vars.CurrentCell.ColumnIndex));
            }
            finally
            {
                Close();
            }
        }

        // Ctrl+Z while a committed variable's name cell is typed in takes no document step: the
        // variable stays and its cell is still being edited (the Undo took the variable away).
        [Fact]
        public void CtrlZWhileANameIsTypedTakesNoDocumentStep()
        {
            CyUdbDocument doc = NewUdb("TypedUndo");
            try
            {
                var ui = new DesignUi(m_shell);
                CyTableViewBase vars = VariablesWithCnt(ui);
                ui.Click(CellOnScreen(vars, 2, 0));
                ui.Key("x", "ctrl+z");
                Assert.Equal(new[] { "cnt" }, m_shell.Run(() => doc.Model.Variables.Select(v => v.Name.CanonicalName).ToArray()));
                Assert.True(m_shell.Run(() => vars.IsCurrentCellInEditMode));
            }
            finally
            {
                Close();
            }
        }

        // A key typed over an expression longer than its narrow cell (its editor scrolled sideways to the end of the
        // selected text) ended the program: Mono's text box, its text replaced, drew the old selection on the new text
        // (IndexOutOfRangeException in Document.Draw).
        [Fact]
        public void AKeyTypedOverALongExpressionReplacesIt()
        {
            CyUdbDocument doc = NewUdb("Over");
            try
            {
                var ui = new DesignUi(m_shell);
                CyTableViewBase vars = VariablesWithCnt(ui);
                ui.Click(CellOnScreen(vars, 2, 1));
                ui.Key("Escape", "a", "b", "c", "d", "e", "f", "Return");
                ui.Click(CellOnScreen(vars, 2, 1));
                ui.Key("Escape", "g", "Return");
                Assert.Equal("g", m_shell.Run(() => doc.Model.Variables.Single().Expression));
            }
            finally
            {
                Close();
            }
        }

        // A click exactly on the right edge of an expression's last character (a one-character token) put Mono's caret
        // past the end of the text: Backspace then ended the program (ArgumentOutOfRangeException in UndoManager.Duplicate).
        [Fact]
        public void BackspaceAfterAClickAtTheEndOfAnExpressionDeletesItsLastCharacter()
        {
            CyUdbDocument doc = NewUdb("EndClick");
            try
            {
                var ui = new DesignUi(m_shell);
                CyTableViewBase vars = VariablesWithCnt(ui);
                ui.Click(CellOnScreen(vars, 1, 0));
                ui.Key("d", "Return");
                // A longer expression in the other row widens the column.
                ui.Click(CellOnScreen(vars, 3, 1));
                ui.Key("Escape", "a", "b", "c", "d", "e", "f", "Return");
                ui.Click(CellOnScreen(vars, 2, 1));
                ui.Key("Escape", "b", "Return");
                ui.Click(CellOnScreen(vars, 2, 1));
                Point end = m_shell.Run(() =>
                {
                    RichTextBox box = Shell.ShellFixture.Descendants(vars).OfType<RichTextBox>().Single(b => b.Visible);
                    return box.PointToScreen(new Point(box.GetPositionFromCharIndex(box.TextLength).X, box.Height / 2));
                });
                ui.Click(end);
                ui.Key("BackSpace", "g", "Return");
                Assert.Equal("g", m_shell.Run(() => doc.Model.Variables.Last().Expression));
            }
            finally
            {
                Close();
            }
        }

        // In the Inputs table the read-only clock is neither deleted by the Delete key
        // nor renamed by typing (the table took both; the toolbar's Delete refused it).
        [Fact]
        public void TheClockInputIsNeitherDeletedNorRenamed()
        {
            CyUdbDocument doc = NewUdb("Clk");
            try
            {
                var ui = new DesignUi(m_shell);
                CyTableViewBase inputs = m_shell.Run(() => Shell.ShellFixture.Descendants(m_shell.Framework.Form).OfType<CyUdbInputTable>().Single());
                // The splitter under the Inputs is drawn down to show its rows.
                SplitContainer split = m_shell.Run(() => (SplitContainer)inputs.Parent.Parent);
                Point bar = m_shell.Run(() => split.PointToScreen(new Point(split.Width / 2, split.SplitterRectangle.Y + split.SplitterRectangle.Height / 2)));
                ui.Drag(bar, new Point(bar.X, bar.Y + 100));
                ui.Click(CellOnScreen(inputs, 2, 0));
                ui.Key("Escape", "Delete");
                Assert.Equal(new[] { "clock" }, m_shell.Run(() => doc.Model.Inputs.Select(i => i.Name.CanonicalName).ToArray()));
                ui.Key("c", "l", "k", "Return");
                Assert.Equal(new[] { "clock" }, m_shell.Run(() => doc.Model.Inputs.Select(i => i.Name.CanonicalName).ToArray()));
                Assert.Contains("input wire clock", VerilogOf(ui, doc));
            }
            finally
            {
                Close();
            }
        }

        // A start state's edit undone puts back the state with its reset condition; the
        // Verilog sheet still shows its machine (the copy kept for the undo had none, and the Verilog
        // generator failed on it).
        [Fact]
        public void AnUndoneEditOfTheStartStateKeepsItsVerilog()
        {
            CyUdbDocument doc = NewUdb("UndoStart");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                CyUdbFsmState state = OneState(ui, canvas, doc.Model);
                EditState(ui, canvas, state, d => d.IsStartState = true);
                Assert.True(Eventually(() => state.IsStartState));
                EditState(ui, canvas, state, d => { });
                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
                ui.Undo();

                string verilog = VerilogOf(ui, doc);
                Assert.True(verilog.Contains(state.StateName.CanonicalName + " :"), verilog);
            }
            finally
            {
                Close();
            }
        }

        // A state's encoding given in its dialog stays when a later edit of the state is undone
        // (the state put back took the next free encoding).
        [Fact]
        public void AnUndoneEditKeepsTheStatesEncoding()
        {
            CyUdbDocument doc = NewUdb("UndoEncoding");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                CyUdbFsmState state = OneState(ui, canvas, doc.Model);
                EditState(ui, canvas, state, d => d.EncodingExpr = "2'b11");
                Assert.True(Eventually(() => state.EncodingExpr == "2'b11"));
                EditState(ui, canvas, state, d => { });
                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
                ui.Undo();

                Assert.Equal("2'b11", m_shell.Run(() => doc.Model.GetFsmStates().Single().EncodingExpr));
            }
            finally
            {
                Close();
            }
        }

        // A start state's reset condition takes its machine to it whatever the state's
        // assignments say: the case statement stands in the reset's else (after it, it overrode the
        // reset).
        [Fact]
        public void TheMachineIsInTheElseOfItsReset()
        {
            CyUdbDocument doc = NewUdb("Reset");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                CyUdbFsmState state = OneState(ui, canvas, doc.Model);
                EditState(ui, canvas, state, d =>
                {
                    d.IsStartState = true;
                    Shell.ShellFixture.Descendants(d).Single(c => c.Name == "m_txtResetCondition").Text = "1'b1";
                });
                Assert.True(Eventually(() => state.IsStartState && state.ResetCondition.Expression == "1'b1"));

                string verilog = VerilogOf(ui, doc);
                Assert.Matches(@"// Reset Condition\s+begin\s+\S+ <= \S+;\s+end\s+else\s+case\(", verilog);
            }
            finally
            {
                Close();
            }
        }

        // A count7 whose edit was undone is saved (the count7 put back had no period, and
        // saving it failed).
        [Fact]
        public void ACount7WhoseEditWasUndoneIsSaved()
        {
            CyUdbDocument doc = NewUdb("Count");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                ui.Click(PaletteItem("Add count7"));
                ui.Click(ui.ScreenOfClient(canvas, new Point(200, 150)));
                Assert.True(Eventually(() => doc.Model.Count7s.Count() == 1));
                RectangleF bounds = m_shell.Run(() => doc.Model.Count7s.Single().Shape.EditBounds);
                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
                Point middle = ui.ScreenOf(canvas, new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2));
                Xdo("mousemove", middle.X, middle.Y, "sleep", "0.3", "click", "--repeat", "2", "--delay", "80", "1", "sleep", "0.3");
                m_shell.WithDialog<CyUdbCount7Dialog>(() => Application.DoEvents(), d => Ok(d).PerformClick());
                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
                ui.Undo();

                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
                ui.Save(doc);
                Assert.False(m_shell.Run(() => doc.IsModified));
            }
            finally
            {
                Close();
            }
        }

        // A control register bit's name given in its dialog comes back with Redo after an
        // Undo (the register put back took default names for all its bits).
        [Fact]
        public void ABitNameComesBackWithRedo()
        {
            CyUdbDocument doc = NewUdb("Bits");
            try
            {
                var ui = new DesignUi(m_shell);
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                ui.Click(PaletteItem("Add control register"));
                ui.Click(ui.ScreenOfClient(canvas, new Point(200, 150)));
                Assert.True(Eventually(() => doc.Model.ControlRegisters.Count() == 1));
                CyUdbControlReg reg = m_shell.Run(() => doc.Model.ControlRegisters.Single());
                RectangleF bounds = m_shell.Run(() => reg.Shape.EditBounds);
                CyUdbControlRegDialog dialog = DialogOf<CyUdbControlRegDialog>(ui, canvas, new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2));
                // The first bit's name is selected as the dialog opens.
                ui.Key("g", "o", "Return");
                ui.Click(ui.ScreenOfClient(m_shell.Run(() => Ok(dialog)), new Point(20, 10)));
                Assert.True(Eventually(() => reg.GetBit(0).Alias.CanonicalName == "go"));

                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
                ui.Undo();
                ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
                ui.Redo();
                Assert.Equal("go", m_shell.Run(() => doc.Model.ControlRegisters.Single().GetBit(0).Alias.CanonicalName));
            }
            finally
            {
                m_shell.Run(() => Application.OpenForms.OfType<CyUdbControlRegDialog>().ToList().ForEach(f => f.Close()));
                Close();
            }
        }

        /// <summary>The dialog that a double-click at a point of the canvas opens.</summary>
        T DialogOf<T>(DesignUi ui, CyCanvas canvas, PointF at) where T : Form
        {
            ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
            ui.Click(ui.ScreenOf(canvas, at), 2);
            T dialog = null;
            for (int i = 0; i < 50 && dialog == null; i++)
            {
                System.Threading.Thread.Sleep(100);
                dialog = m_shell.Run(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible));
            }
            Assert.NotNull(dialog);
            return dialog;
        }

        /// <summary>An FSM state placed from the palette.</summary>
        CyUdbFsmState OneState(DesignUi ui, CyCanvas canvas, CyUdbModel model)
        {
            ui.Click(PaletteItem("Add FSM state"));
            ui.Click(ui.ScreenOfClient(canvas, new Point(200, 150)));
            Assert.True(Eventually(() => model.GetFsmStates().Count() == 1));
            return m_shell.Run(() => model.GetFsmStates().Single());
        }

        /// <summary>The state's dialog, opened with a double click on it, filled in and accepted.</summary>
        void EditState(DesignUi ui, CyCanvas canvas, CyUdbFsmState state, Action<CyUdbFsmStateDialog> fill)
        {
            RectangleF bounds = m_shell.Run(() => state.Shape.EditBounds);
            ui.Click(ui.ScreenOfClient(canvas, new Point(600, 100)));
            Point at = ui.ScreenOf(canvas, new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height * 3 / 4));
            Xdo("mousemove", at.X, at.Y, "sleep", "0.3", "click", "--repeat", "2", "--delay", "80", "1", "sleep", "0.3");
            m_shell.WithDialog<CyUdbFsmStateDialog>(() => Application.DoEvents(), d =>
            {
                fill(d);
                Ok(d).PerformClick();
            });
        }

        /// <summary>The screen point in the middle of the cell of the row counted from the table's end.</summary>
        Point CellOnScreen(CyTableViewBase table, int fromEnd, int column)
        {
            return m_shell.Run(() =>
            {
                Rectangle r = table.RectangleToScreen(table.Rows[table.Rows.Count - fromEnd].Cells[column].Bounds, CyTableViewBase.CyCoordinateSystem.World);
                return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
            });
        }

        /// <summary>Two FSM states placed from the palette, left to right.</summary>
        CyUdbFsmState[] TwoStates(DesignUi ui, CyCanvas canvas, CyUdbModel model)
        {
            foreach (Point at in new[] { new Point(200, 150), new Point(500, 350) })
            {
                ui.Click(PaletteItem("Add FSM state"));
                ui.Click(ui.ScreenOfClient(canvas, at));
            }
            Assert.True(Eventually(() => model.GetFsmStates().Count() == 2));
            return m_shell.Run(() => model.GetFsmStates().OrderBy(s => s.Shape.EditBounds.X).ToArray());
        }

        /// <summary>
        /// A drag from a handle of the state (shown while the pointer is over the state) to the
        /// middle of another state.
        /// </summary>
        void DrawTransition(DesignUi ui, CyCanvas canvas, RectangleF state, PointF handleWorld, RectangleF to)
        {
            Point handle = ui.ScreenOf(canvas, handleWorld);
            Point target = ui.ScreenOf(canvas, new PointF(to.Left + to.Width / 2, to.Top + to.Height / 2));
            ui.MoveTo(ui.ScreenOf(canvas, new PointF(state.Left + state.Width / 2, state.Top + state.Height / 2)));
            // The press waits until the program has seen the pointer on the handle (its cross): Mono
            // asks where the pointer is only when it handles a move, so a program busy as the drag
            // began saw the pointer leap past the handle, dropped the handles, and took no drag.
            ui.MoveTo(handle);
            Assert.True(Eventually(() => Control.MousePosition == handle && canvas.Cursor == Cursors.Cross), "no cross pointer on the handle");
            Xdo("mousedown", "1", "sleep", "0.2",
                "mousemove", (handle.X + target.X) / 2, (handle.Y + target.Y) / 2, "sleep", "0.2",
                "mousemove", target.X, target.Y, "sleep", "0.2", "mouseup", "1", "sleep", "0.5");
        }

        /// <summary>A UDB document made with Add Component Item in a new library project, open.</summary>
        CyUdbDocument NewUdb(string name)
        {
            string dir = DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            string file = Path.Combine(dir, "Wks", "Lib.cylib", name, name + ".cyudb");
            DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmLibPrj prj;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", dir), out prj);
                Assert.True(err.IsOk, err.Message);
                ICyAutoPmItem item;
                err = ((ICyAutoPmPrj)prj).CreateNewCompItem(new CyAutoPmNewUdbInfo(name), out item);
                Assert.True(err.IsOk, err.Message);
            });
            return m_shell.Run(() => (CyUdbDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file));
        }

        /// <summary>The screen point of the design palette's item with the tool tip.</summary>
        Point PaletteItem(string toolTip)
        {
            return m_shell.Run(() =>
            {
                ToolStripItem item = Shell.ShellFixture.Descendants(m_shell.Framework.Form).OfType<ToolStrip>()
                    .SelectMany(s => s.Items.Cast<ToolStripItem>()).First(i => i.Visible && i.ToolTipText == toolTip);
                return item.Owner.PointToScreen(new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2));
            });
        }

        /// <summary>The text of the document's Verilog sheet, shown by a click on its tab.</summary>
        string VerilogOf(DesignUi ui, CyUdbDocument doc)
        {
            TabControl pages = m_shell.Run(() => Shell.ShellFixture.Descendants(doc).OfType<TabControl>()
                .First(t => t.TabPages.Cast<TabPage>().Any(p => p.Text == "Verilog")));
            Point tab = m_shell.Run(() =>
            {
                int index = pages.TabPages.Cast<TabPage>().ToList().FindIndex(p => p.Text == "Verilog");
                Rectangle r = pages.GetTabRect(index);
                return pages.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
            });
            ui.Click(tab);
            return m_shell.Run(() => Shell.ShellFixture.Descendants(doc).OfType<CySyntaxEditor>()
                .Single(s => s.Visible).Document.Text);
        }

        /// <summary>Whether the condition (read on the UI thread) holds within 5 s.</summary>
        bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 50; i++)
            {
                if (m_shell.Run(condition)) return true;
                System.Threading.Thread.Sleep(100);
            }
            return false;
        }

        void Close()
        {
            DesignUi.Park();
            // The questions on closing (save, make writable) are answered as Enter does.
            m_shell.RunAcceptingQuestions(() =>
            {
                m_shell.Framework.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
                NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace();
            });
        }

        static Button Ok(Form dialog)
        {
            return Shell.ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "OK");
        }

        static void Xdo(params object[] args)
        {
            var info = new ProcessStartInfo("xdotool", string.Join(" ", args)) { UseShellExecute = false };
            using (Process p = Process.Start(info))
            {
                Assert.True(p.WaitForExit(20000));
                Assert.Equal(0, p.ExitCode);
            }
        }
    }
}
