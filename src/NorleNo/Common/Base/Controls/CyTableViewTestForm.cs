/*
 * Builds a demo form around a CyTableView that has six typed columns, one single-cell top row,
 * nested child and grandchild rows, menus at the table, column, row and cell levels, and two
 * buttons that hide rows or toggle the add-row placeholder. CreateRow builds every data row.
 * AddRow fills a row with sample values and error text and appends it to any row collection, so
 * rows at all three nesting levels share one layout. A second static class uses CyProfTimer to
 * time bulk adding and removing of rows in a CyTableView and in a DataGridView, suspending bounds
 * updates or layout around each bulk loop.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewTestForm : Form
    {
        /// <summary>
        /// Shared by the constructor and both button handlers.
        /// </summary>
        CyTableView<CyTableViewMultiRowSelector> table;

        public CyTableViewTestForm()
        {
            this.MinimumSize = new System.Drawing.Size(5, 5);

            // Passed to every AddRow call, so this one flag decides whether all sample rows are
            // read-only.
            bool isReadOnly = false;
            table = new CyTableView<CyTableViewMultiRowSelector>();
            table.RowSizeMode = CyTableViewSizeMode.Fixed;

            // The rows below set ImageIndex = 0, which relies on this being the first image added
            // to the table's image list.
            table.Images.AddImage(MiroVikResources.ErrorXImage);

            table.DefaultCellStyle.ShowDisabledOnReadonly = true;

            table.ShowCellErrors = true;
            table.ShowRowErrors = true;

            table.AllowUserToDeleteRows = true;
            table.CellEditMode = CyTableViewEditModes.OnEnter;

            ContextMenuStrip tableMenu = new ContextMenuStrip();
            tableMenu.Items.Add(new ToolStripButton("Table"));
            table.ContextMenuStrip = tableMenu;

            // One menu instance is shared by all six columns, unlike rows and cells, which each
            // get their own menu in CreateRow.
            ContextMenuStrip columnMenu = new ContextMenuStrip();
            columnMenu.Items.Add(new ToolStripButton("Column"));

            // Headers are set in the same order in which CreateRow adds cells: combo, text, combo,
            // check box, button, image.
            CyTableViewColumn c = new CyTableViewColumn(100);
            c.Resizable = true;
            c.HeaderCell.Text = "Combo Column";
            c.SizeMode = CyTableViewSizeMode.Fixed;
            c.ContextMenuStrip = columnMenu;
            table.Columns.Add(c);

            CyTableViewColumn c2 = new CyTableViewColumn(100);
            c2.Resizable = true;
            c2.HeaderCell.Text = "Text Column";
            c2.SizeMode = CyTableViewSizeMode.Fixed;
            c2.FillWeight = 25;
            c2.ContextMenuStrip = columnMenu;
            table.Columns.Add(c2);

            CyTableViewColumn c3 = new CyTableViewColumn(100);
            c3.Resizable = true;
            c3.HeaderCell.Text = "Combo Column";
            c3.SizeMode = CyTableViewSizeMode.Fixed;
            c3.FillWeight = 75;
            c3.ContextMenuStrip = columnMenu;
            table.Columns.Add(c3);

            CyTableViewColumn c4 = new CyTableViewColumn(100);
            c4.Resizable = true;
            c4.HeaderCell.Text = "Check Column";
            c4.SizeMode = CyTableViewSizeMode.Fixed;
            c4.ContextMenuStrip = columnMenu;
            table.Columns.Add(c4);

            CyTableViewColumn c5 = new CyTableViewColumn(100);
            c5.Resizable = true;
            c5.HeaderCell.Text = "Button Column";
            c5.SizeMode = CyTableViewSizeMode.Fixed;
            c5.ContextMenuStrip = columnMenu;
            table.Columns.Add(c5);

            CyTableViewColumn c6 = new CyTableViewColumn(100);
            c6.Resizable = true;
            c6.HeaderCell.Text = "Image Column";
            c6.SizeMode = CyTableViewSizeMode.Fixed;
            c6.ContextMenuStrip = columnMenu;
            table.Columns.Add(c6);

            table.ColumnHeadersVisible = true;
            table.RowHeadersVisible = true;
            // Binds the parameterless CreateRow overload, so placeholder rows start with empty
            // contents; toggleAllowUserAddRowsButton_Click switches this between that overload and
            // null.
            table.UserAddRowPlaceHolderCreator = CreateRow;

            // This row is added first, so it becomes Rows[0], and the child and grandchild loops
            // below attach to it.
            CyTableViewRow spanningRow = new CyTableViewRow();
            spanningRow.ShowCheckBox = true;
            spanningRow.ImageIndex = 0;

            // create a cell that is supposed to be spanned
            CyTableViewTextCell tc = new CyTableViewTextCell(true);
            tc.CellStyle = new CyTableViewStyle();
            tc.CellStyle.BackColor = System.Drawing.Color.LightBlue;
            tc.Text = "Spanning Row";

            spanningRow.Cells.Add(tc);       
            
            table.Rows.Add(spanningRow);

            // Adds 20 top-level rows after the single-cell row, for 21 top-level rows in total.
            for (int x = 0; x < 20; x++)
            {
                AddRow(table.Rows, isReadOnly);
            }

            for (int x = 0; x < 5; x++)
            {
                AddRow(table.Rows[0].Rows, isReadOnly);
            }

            // Rows[0].Rows[0] is the first child of the single-cell row; its first cell is a combo
            // cell, and this replaces the "error" text that CreateRow gave it.
            table.Rows[0].Rows[0].Cells[0].ErrorText = "This is where the error text will be displayed.";
            for (int x = 0; x < 5; x++)
            {
                AddRow(table.Rows[0].Rows[0].Rows, isReadOnly);
            }

            table.Dock = DockStyle.Fill;
            table.ShowRootLine = false;

            this.Controls.Add(table);

            Button toggleReadOnlyButton = new Button();
            toggleReadOnlyButton.Text = "Toggle Allow User to Add Rows";
            toggleReadOnlyButton.Dock = DockStyle.Bottom;
            toggleReadOnlyButton.Click += new EventHandler(toggleAllowUserAddRowsButton_Click);
            this.Controls.Add(toggleReadOnlyButton);

            Button hideColumnButton = new Button();
            hideColumnButton.Text = "Hide Column";
            hideColumnButton.Dock = DockStyle.Bottom;
            hideColumnButton.Click += new EventHandler(hideColumnButton_Click);
            this.Controls.Add(hideColumnButton);
        }

        /// <summary>
        /// Each click hides one row, the first one that GetAllRows yields for these state
        /// arguments; once it yields none, the click makes top-level row 0 visible again instead.
        /// </summary>
        void hideColumnButton_Click(object sender, EventArgs e)
        {
            bool colHidden = false;

            // The break stops after the first match, and colHidden records whether any match was
            // found.
            foreach (CyTableViewRow row in table.GetAllRows(CyTableViewStates.Visible, CyTableViewStates.None))
            {
                row.Visible = false;
                colHidden = true;
                break;
            }

            if (!colHidden)
            {
                table.Rows[0].Visible = true;
            }
        }

        /// <summary>
        /// A null creator turns the placeholder off; assigning CreateRow turns it back on.
        /// </summary>
        void toggleAllowUserAddRowsButton_Click(object sender, EventArgs e)
        {
            if (table.UserAddRowPlaceHolderCreator == null)
            {
                table.UserAddRowPlaceHolderCreator = CreateRow;
            }
            else
            {
                table.UserAddRowPlaceHolderCreator = null;
            }
        }

        /// <summary>
        /// Works on the top-level collection and on any row's child collection alike, which is how
        /// the constructor builds three nesting levels.
        /// </summary>
        private void AddRow(CyTableViewRowCollection parent, bool isReadonly)
        {
            CyTableViewRow row = CreateRow("Cell Contents", "It's a damn poor mind indeed that can't think of at least two ways to spell every word.", true, "button", MiroVikResources.RowEditImage);
            row.Readonly = isReadonly;
            row.ErrorText = "This is where the error text will be displayed.";
            parent.Add(row);
        }

        /// <summary>
        /// Used as the placeholder creator: empty strings, unchecked, no button text and no image.
        /// </summary>
        private CyTableViewRow CreateRow()
        {
            return CreateRow(string.Empty, string.Empty, false, string.Empty, null);
        }

        /// <summary>
        /// Cells are added in column order. comboValue goes to both combo cells, but "Cell
        /// Contents", the value AddRow passes, appears only in the first combo's item list; the
        /// second list has "Timmy" in its place.
        /// </summary>
        private CyTableViewRow CreateRow(string comboValue, string textValue, bool checkBoxValue, string buttonText, System.Drawing.Image imageValue)
        {
            CyTableViewRow row = new CyTableViewRow();
            row.ShowCheckBox = true;
            row.Checked = false;
            row.ImageIndex = 0;

            // Each row gets its own menu instance rather than sharing one.
            ContextMenuStrip rowMenu = new ContextMenuStrip();
            rowMenu.Items.Add(new ToolStripButton("Row"));
            row.ContextMenuStrip = rowMenu;

            // combo cell
            CyTableViewComboBoxCell<string> combo = new CyTableViewComboBoxCell<string>(false);
            combo.Items.AddRange(new string[] { "goat", "apple", "Cell Contents", "cat" });
            combo.SelectedItem = comboValue;
            combo.DisplayStyle = CyTableViewComboBoxDisplayStyle.ComboBox;
            // With the standard ComboBoxStyle, DropDown allows typed text, while combo2 uses
            // DropDownList, which limits the value to list items.
            combo.DropDownStyle = ComboBoxStyle.DropDown;
            combo.ErrorText = "error";
            row.Cells.Add(combo);

            // Only this first combo cell gets a cell-level menu.
            ContextMenuStrip cellMenu = new ContextMenuStrip();
            cellMenu.Items.Add(new ToolStripButton("Cell"));
            combo.ContextMenuStrip = cellMenu;

            // string cell
            CyTableViewTextCell str = new CyTableViewTextCell(false);
            str.Text = textValue;
            row.Cells.Add(str);

            // combo cell
            CyTableViewComboBoxCell<string> combo2 = new CyTableViewComboBoxCell<string>(false);
            combo2.Items.AddRange(new string[] { "goat", "apple", "Timmy", "cat" });
            combo2.SelectedItem = comboValue;
            combo2.DisplayStyle = CyTableViewComboBoxDisplayStyle.Nothing;
            combo2.DropDownStyle = ComboBoxStyle.DropDownList;

            row.Cells.Add(combo2);

            // check cell
            CyTableViewCheckBoxCell chk = new CyTableViewCheckBoxCell(false);
            chk.Checked= checkBoxValue;
            row.Cells.Add(chk);

            // button cell
            CyTableViewButtonCell btn = new CyTableViewButtonCell(false);
            btn.Text = buttonText;
            row.Cells.Add(btn);

            // image cell
            CyTableViewImageCell img = new CyTableViewImageCell(false);
            // Null for placeholder rows created through the parameterless overload.
            img.Image = imageValue;
            img.DrawMode = CyTableViewImageCell.CyDrawMode.Zoom;
            row.Cells.Add(img);

            return row;
        }
    }

    /// <summary>
    /// Two timing routines. Each uses a 20-column table and compares the same bulk operation on
    /// CyTableView and on DataGridView.
    /// </summary>
    public static class CyTablePerformanceTests
    {
        /// <summary>
        /// Times 10,000 rows of 20 text cells in CyTableView against 10,000 empty DataGridView
        /// rows. ResumeBoundsUpdates and ResumeLayout run inside the timed span, so any deferred
        /// work is counted.
        /// </summary>
        public static void AddingRowsTimeTest()
        {
            CyProfTimer t = new CyProfTimer();

            CyTableView<CyTableViewCellSelector> tableView = new CyTableView<CyTableViewCellSelector>();
            for (int col = 0; col < 20; col++)
            {
                tableView.Columns.Add(new CyTableViewColumn());
            }

            t.Start("TableView " + (10000).ToString() + " rows");
            tableView.SuspendBoundsUpdates();
            for (int x = 0; x < 10000; x++)
            {
                CyTableViewRow row = new CyTableViewRow();
                for (int z = 0; z < 20; z++)
                {
                    row.Cells.Add(new CyTableViewTextCell(false));
                }

                tableView.Rows.Add(row);
            }
            tableView.ResumeBoundsUpdates();
            t.Stop(true);

            DataGridView realTable = new DataGridView();
            for (int col = 0; col < 20; col++)
            {
                string name = "column" + col.ToString();
                realTable.Columns.Add(name, name);
            }

            t.Start("DataGridView " + (10000).ToString() + " rows");
            realTable.SuspendLayout();
            for (int x = 0; x < 10000; x++)
            {
                realTable.Rows.Add(new DataGridViewRow());
            }
            realTable.ResumeLayout();
            t.Stop(true);
        }

        /// <summary>
        /// Fills 100,000 rows before the timer starts, so only the removal loops are measured.
        /// </summary>
        public static void RemovingRowsTimeTest()
        {
            CyProfTimer t = new CyProfTimer();

            CyTableView<CyTableViewCellSelector> tableView = new CyTableView<CyTableViewCellSelector>();
            for (int col = 0; col < 20; col++)
            {
                tableView.Columns.Add(new CyTableViewColumn());
            }

            tableView.SuspendBoundsUpdates();
            for (int x = 0; x < 100000; x++)
            {
                CyTableViewRow row = new CyTableViewRow();
                for (int z = 0; z < 20; z++)
                {
                    row.Cells.Add(new CyTableViewTextCell(false));
                }

                tableView.Rows.Add(row);
            }

            tableView.ResumeBoundsUpdates();

            t.Start("TableView " + (100000).ToString() + " rows");
            tableView.SuspendBoundsUpdates();
            // Removing index 0 repeatedly until the count reaches 0 empties the collection one row
            // at a time.
            while (tableView.Rows.Count > 0)
            {
                tableView.Rows.RemoveAt(0);
            }

            tableView.ResumeBoundsUpdates();
            t.Stop(true);

            DataGridView realTable = new DataGridView();
            // A DataGridView that allows user-added rows keeps an uncommitted new row that counts
            // in RowCount and cannot be removed, so the RemoveAt(0) loop below could not reach
            // zero.
            realTable.AllowUserToAddRows = false;
            for (int col = 0; col < 20; col++)
            {
                string name = "column" + col.ToString();
                realTable.Columns.Add(name, name);
            }

            realTable.SuspendLayout();
            for (int x = 0; x < 100000; x++)
            {
                realTable.Rows.Add(new DataGridViewRow());
            }
            realTable.ResumeLayout();

            t.Start("DataGridView " + (100000).ToString() + " rows");
            realTable.SuspendLayout();
            while (realTable.RowCount > 0)
            {
                realTable.Rows.RemoveAt(0);
            }

            realTable.ResumeLayout();
            t.Stop(true);
        }
    }
}
