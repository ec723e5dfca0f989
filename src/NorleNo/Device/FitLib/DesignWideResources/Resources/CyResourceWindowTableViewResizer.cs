using System;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Device.FitLib.DesignWideResources.Resources
{
    public class CyResourceWindowTableViewResizer : CyTableViewResizer
    {
        protected override void UpdateRowHeightsAndColumnWidths(System.Drawing.Graphics g)
        {
            // The widths below assume exactly a name column and a value column; any other layout
            // is left unsized.
            if (TableView.Columns.Count == 2) // Should only have two columns, a heading column and a value column
            {
                // First need to adjust the value column so it is the appropriate size for the values
                int newValColWidth = 0;

                foreach (CyTableViewRow row in TableView.GetAllRows())
                {
                    // The value cell; a header row holds only its one spanning cell.
                    CyTableViewCell cell = row.Cells[row.Cells.Count - 1];

                    if (!cell.SpansAllColumns)
                    {                        
                        // Cells that span all columns are skipped so long header text does not
                        // widen the value column.
                        newValColWidth = Math.Max(newValColWidth, cell.GetPrefferedContentSize(g, -1, -1).Width);
                    }
                }
                // With values 80 and 120 pixels wide the column becomes 130.
                newValColWidth += 10; // Add some padding
                TableView.Columns[1].Width = newValColWidth;
                // Name column takes the rest of the client width, but never less than 10 pixels
                // even when the values fill the view.
                TableView.Columns[0].Width = Math.Max (10, TableView.ScrollControlClientSize.Width - TableView.Columns[1].Width);

                foreach (CyTableViewRow row in TableView.GetAllRows())
                {
                    CyTableViewCell cell = row.Cells[0];

                    int reservedWidth = TableView.GetReservedWidth(cell);

                    // Spanning cells may wrap across both columns; the reserved width covers space
                    // that is not content, such as indentation.
                    int availWidth = (!cell.SpansAllColumns ? (TableView.Columns[0].Width - reservedWidth) : (
                                            TableView.Columns[0].Width + TableView.Columns[1].Width - reservedWidth));

                    cell.GetPrefferedContentSize(g, availWidth, -1, cell.InheritedStyle);

                    System.Drawing.Size prefSize = TableView.GetPrefferedSize(cell, g, availWidth, -1);

                    // Row height follows the wrapped text height, so narrowing the window makes
                    // name rows taller.
                    row.Height = prefSize.Height;
                }
            }
        }
    }
}
