using System;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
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
    }
}
