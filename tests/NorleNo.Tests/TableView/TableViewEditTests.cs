using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Framework;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Tests.Design;
using NorleNo.Tests.Projects;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.TableView
{
    // The rules the table views of the program rest on (symbol wizard, project dependencies,
    // device selector, design-wide resources): how an edit begins and ends, and how rows sort.
    [Collection("Shell")]
    public class TableViewEditTests
    {
        private readonly ShellFixture m_shell;
        public TableViewEditTests(ShellFixture shell) { m_shell = shell; }

        private void InForm(CyTableViewBase table, Action test)
        {
            m_shell.Run(() =>
            {
                using (var form = new Form { ShowInTaskbar = false })
                {
                    table.Dock = DockStyle.Fill;
                    form.Controls.Add(table);
                    form.Show();
                    table.Focus();
                    test();
                }
            });
        }

        private static CyTableView<CyTableViewRowSelector> Table(int columns)
        {
            var table = new CyTableView<CyTableViewRowSelector>();
            for (int i = 0; i < columns; i++) table.Columns.Add(new CyTableViewColumn());
            return table;
        }

        [Fact]
        public void EnteringAnEmptyTextCellBeginsItsEditWithEmptyText()
        {
            var table = Table(3);
            table.CellEditMode = CyTableViewEditModes.OnEnter;
            var row = new CyTableViewRow();
            row.Cells.Add(new CyTableViewTextCell(false, "a"));
            row.Cells.Add(new CyTableViewTextCell(false));
            row.Cells.Add(new CyTableViewTextCell(false) { Value = 42 });
            table.Rows.Add(row);
            InForm(table, () =>
            {
                table.CurrentCell = row.Cells[1];
                Assert.True(table.IsCurrentCellInEditMode);
                Assert.Equal(string.Empty, table.EditingControl.EditingControlFormattedValue);

                table.EditingControl.EditingControlFormattedValue = "clk";
                table.CurrentCell = row.Cells[0];
                Assert.Equal("clk", row.Cells[1].Value);
                Assert.True(row.Cells[0].IsInEditMode);
                Assert.False(row.Cells[1].IsInEditMode);

                // Entered and left unchanged, a cell keeps its value (not its text).
                table.CurrentCell = row.Cells[2];
                table.CurrentCell = row.Cells[0];
                Assert.Equal(42, row.Cells[2].Value);
            });
        }

        [Fact]
        public void ACheckCellEditsWithoutAnEditingControlAndItsEditIsStored()
        {
            var table = Table(1);
            var row = new CyTableViewRow();
            var check = new CyTableViewCheckBoxCell(false);
            row.Cells.Add(check);
            table.Rows.Add(row);
            InForm(table, () =>
            {
                table.CurrentCell = check;
                Assert.True(check.IsInEditMode);
                Assert.Null(table.EditingControl);

                ((ICyTableViewEditingCell)check).CellEditValue = true;
                Assert.True(table.EndEdit());
                Assert.True(check.Checked);
                Assert.False(check.IsInEditMode);
            });
        }

        [Fact]
        public void SortingKeepsAFrozenRowOnTopAndOutOfTheComparison()
        {
            var table = Table(1);
            table.Columns[0].Comparer = (x, y) => ((int)x.Value).CompareTo((int)y.Value);
            var filter = new CyTableViewRow();
            filter.Cells.Add(new CyTableViewTextCell(false, "filter"));
            table.Rows.Add(filter);
            filter.Frozen = true;
            foreach (int n in new[] { 3, 1, 2 })
            {
                var row = new CyTableViewRow();
                row.Cells.Add(new CyTableViewTextCell(false) { Value = n });
                table.Rows.Add(row);
            }
            InForm(table, () =>
            {
                table.Sort(table.Columns[0], CyTableViewSortDirection.Descending);
                Assert.Equal(new object[] { "filter", 3, 2, 1 }, table.Rows.Cast<CyTableViewRow>().Select(r => r.Cells[0].Value).ToArray());
            });
        }

        // Removing the parent of the current row moves the current cell past the removed rows (it
        // stayed on the removed child, whose index differs from the parent's).
        [Fact]
        public void RemovingTheParentOfTheCurrentRowMovesTheCurrentCellOn()
        {
            var table = Table(1);
            var rows = new[] { "x", "a", "b" }.Select(s => { var r = new CyTableViewRow(); r.Cells.Add(new CyTableViewTextCell(false, s)); return r; }).ToArray();
            foreach (var r in rows) table.Rows.Add(r);
            var child = new CyTableViewRow();
            child.Cells.Add(new CyTableViewTextCell(false, "a0"));
            rows[1].Rows.Add(child);
            InForm(table, () =>
            {
                table.CurrentCell = child.Cells[0];
                table.Rows.Remove(rows[1]);
                Assert.Same(rows[2].Cells[0], table.CurrentCell);
            });
        }

        /// <summary>The screen point of a cell of the table, found as the mouse finds it.</summary>
        internal static Point At(ShellFixture shell, CyTableViewBase table, CyTableViewCell cell)
        {
            return shell.Run(() =>
            {
                for (int y = 2; y < table.ClientSize.Height; y += 3)
                    for (int x = 8; x < table.ClientSize.Width; x += 8)
                        if (table.HitTest(new Point(x, y), CyTableViewBase.CyHitTestSource.Mouse).Cell == cell)
                            return table.PointToScreen(new Point(x, y));
                throw new Xunit.Sdk.XunitException("the cell is not shown");
            });
        }

        // zz typed in the blank row of Tools > Options > Gde > Sheet templates, then
        // Escape, leave the rows as they were (an empty path row stayed above a new blank row:
        // the blank row's cell holds no value, its text box an empty string).
        [Fact]
        public void EscapeInATablesBlankRowAddsNoRow()
        {
            var ui = new DesignUi(m_shell);
            m_shell.Framework.Form.BeginInvoke(new Action(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions)));
            Form dialog = null;
            Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => (dialog = Application.OpenForms.OfType<CyOptionsDialog>().FirstOrDefault(f => f.Visible)) != null));
            try
            {
                CyTableViewBase table = m_shell.Run(() =>
                {
                    TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Gde").Nodes.Cast<TreeNode>().Single(n => n.Text == "Sheet templates");
                    return ShellFixture.Descendants(dialog).OfType<CyTableViewBase>().Single(t => t.Visible);
                });
                Func<CyTableViewRow[]> rows = () => m_shell.Run(() => table.Rows.Cast<CyTableViewRow>().ToArray());
                CyTableViewRow[] before = rows();
                ui.Click(At(m_shell, table, before.Last().Cells[0]));
                ShellFixture.Xdo("type", "zz");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => table.IsCurrentCellInEditMode && table.EditingControl.EditingControlFormattedValue.Equals("zz")));
                ui.Key("Escape");
                Assert.False(m_shell.Run(() => table.IsCurrentCellInEditMode));
                Assert.Equal(before, rows());
                Assert.True(m_shell.Run(() => before.Last().IsPlaceholder));
            }
            finally
            {
                m_shell.Run(() => dialog.Close());
            }
        }

        // In Watch 1 of a debug session, End from a watch's value cell, and Delete on the
        // watch just above the blank "(enter an expression)" row, move onto the blank row, whose
        // one cell spans the columns (both ended the program: that row has no value cell).
        [Fact]
        public void EndAndDeleteNextToTheWatchWindowsBlankRowMoveOntoIt()
        {
            using (var session = new NorleNo.Tests.Debugger.Session(m_shell))
            {
                var ui = new DesignUi(m_shell);
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("WatchMenu", "1"))));
                CyTableViewBase table = m_shell.Run(() => session.Find<CyWatchView>().Controls.OfType<CyTableViewBase>().First());
                Func<CyTableViewRow[]> rows = () => m_shell.Run(() => table.Rows.Cast<CyTableViewRow>().ToArray());
                foreach (string watch in new[] { "counter", "total" })
                {
                    ui.Click(At(m_shell, table, rows().Last().Cells[0]));
                    ShellFixture.Xdo("type", watch);
                    ui.Key("Return");
                }
                // Watches kept from earlier sessions come first; the blank row is last.
                CyTableViewRow[] all = rows();
                CyTableViewRow blank = all.Last(), total = all[all.Length - 2];
                // A click on a value begins its edit; Escape leaves it, the cell stays current.
                ui.Click(At(m_shell, table, all[0].Cells[1]));
                ui.Key("Escape", "End");
                Assert.Same(blank, m_shell.Run(() => table.CurrentCell.OwningRow));
                ui.Click(At(m_shell, table, total.Cells[1]));
                ui.Key("Escape", "Delete");
                Assert.Equal(all.Where(r => r != total), rows());
                Assert.Same(blank, m_shell.Run(() => table.CurrentCell.OwningRow));
            }
        }
    }

    // In Add Component Item, Down from a template's description onto the next group's
    // header row (one cell spanning the columns) moves onto it, and on to the group's first
    // template (it ended the program).
    [Collection("Shell")]
    public class TemplateTableKeyTests : ProjectSteps
    {
        public TemplateTableKeyTests(ShellFixture shell) : base(shell) { }

        [Fact]
        public void DownOntoAGroupRowInAddComponentItemMovesOntoIt()
        {
            string dir = NewFolder("groups");
            try
            {
                var project = NewDesignProject(dir, "Groups");
                Shell.Run(() => PrjMgr.ExplorerWindow.SelectedWrkspcViewMode = CyWrkspcViewMode.Components);
                Select(project);
                Post(() => MenuItem("Project", CyPrjMgmtResource.CmdTextAddBlockItem).PerformClick());
                Form add = WaitForForm(f => f is CyNewComponentItemDialog);
                var ui = new DesignUi(Shell);
                CyTableViewBase table = Shell.Run(() => AllControls(add).OfType<CyTableViewBase>().First());
                CyTableViewRow wizard = Shell.Run(() => table.GetAllRows(CyTableViewStates.None, CyTableViewStates.None)
                    .First(r => (r.Cells[0].Value as string) == "Symbol Wizard"));
                CyTableViewRow group = Shell.Run(() => (CyTableViewRow)wizard.GetNextItem());
                Assert.Equal(1, Shell.Run(() => group.Cells.Count));
                ui.Click(TableViewEditTests.At(Shell, table, wizard.Cells[1]));
                ui.Key("Down");
                Assert.Same(group, Shell.Run(() => table.CurrentCell.OwningRow));
                ui.Key("Down");
                Assert.Same(Shell.Run(() => group.GetNextItem()), Shell.Run(() => table.CurrentCell.OwningRow));
                Shell.Run(() => add.Close());
                WaitClosed(add);
            }
            finally
            {
                CloseWorkspace();
                Shell.Run(() => PrjMgr.ExplorerWindow.SelectedWrkspcViewMode = CyWrkspcViewMode.Source);
            }
        }
    }
}
