/*
 * Builds a bordered MigraDoc table from header descriptors and a flat, row-major list of cell
 * strings, sizing each column from its text. GenerateTable first calls CalculateMaxColumnWidths,
 * which estimates widths in character units, converts them to points with ReduceColumnWidths,
 * applies explicit widths and scales the result to the printable width from GetPagePointWidth. It
 * then adds a bold, shaded header row and passes each slice of NumCols strings to
 * GenerateTableRow, which breaks long words with soft hyphens and turns leading spaces into an
 * indent. The static font size feeds every width conversion, so SetDefaultFontSize should be
 * called before tables are generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Text.RegularExpressions;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    public static class NordaVexTableGenerator
    {
        const double POINTS_PER_INCH = 72.0;
        
        /// <summary>
        /// Shared by every call in the process; both the character-to-point factor and the space
        /// indent scale with it.
        /// </summary>
        static double s_fontSize = 10; // default document font size

        public static void SetDefaultFontSize(double size)
        {
            s_fontSize = size;
        }

        static char[] seps = new char[] { ' ' };

        /// <summary>
        /// Estimates display width in character units, counting uppercase letters as 1.4 and
        /// everything else as 1.0, then truncating; for example "AbC" sums to 3.8 and returns 3.
        /// </summary>
        static int CalcStringSize(string word)
        {
            double sz = 0;
            foreach (char c in word)
            {
                sz += (char.IsUpper(c) ? 1.4 : 1.0);
            }

            return (int)sz;
        }

        /// <summary>
        /// Returns the widest space-separated token as measured by CalcStringSize, which is the
        /// narrowest width that avoids breaking a word; an empty string yields 0.
        /// </summary>
        static int CalcMaxStringToken(string str)
        {
            string[] tokens = str.Split(seps);
            int max_size = 0;
            for (int i = 0; i < tokens.Length; i++)
            {
                int value = CalcStringSize(tokens[i]);
                if (value > max_size)
                {
                    max_size = value;
                }
            }
            return max_size;
        }

        /// <summary>
        /// calculate min/width width for each column.
        /// </summary>
        static int[] CalculateMaxColumnWidths(Document doc, List<ColumnHeaderData> colData, List<string> data)
        {
            int numCols = colData.Count;
            int[] maxColumnWidths = new int[numCols];
            int[] computedLengthTotals = new int[numCols];
            int[] maxWordLengths = new int[numCols];

            // data is row-major, so ndx cycles from 0 to numCols-1 and each string is counted
            // against its own column.
            int ndx = 0;
            foreach (string d in data)
            {
                int curColWidth = maxColumnWidths[ndx];
                int computedWidth = CalcStringSize(d);
                int maxWordLength = CalcMaxStringToken(d);
                if (computedWidth > curColWidth) maxColumnWidths[ndx] = computedWidth;
                computedLengthTotals[ndx] += computedWidth;
                if (maxWordLength > maxWordLengths[ndx])
                {
                    maxWordLengths[ndx] = maxWordLength;
                }
                ndx++;

                if (ndx >= numCols) ndx = 0;
            }

            // Integer division counts only complete rows, but a trailing partial row has still
            // added to the totals above.
            int maxItemsInColumn = numCols > 0 ? data.Count / numCols : 0;

            // figure out which is better: avg according to total count, or max
            //
            for (int i = 0; i < numCols; i++)
            {
                // Turns each running total into that column's average width.
                computedLengthTotals[i] = maxItemsInColumn > 0 ? computedLengthTotals[i] / maxItemsInColumn : 0;

                // pick the smaller between max and avg, but make sure that the data
                // equals at least as much as the header.
                if (maxColumnWidths[i] > 3 * computedLengthTotals[i])
                {
                    // An outlier far wider than the average would dominate the table; for example
                    // widths 30, 2, 2, 2 give an average of 9, and because 30 exceeds 27 the
                    // column drops to 9.
                    maxColumnWidths[i] = computedLengthTotals[i];
                }

                // Whether the column took its max or its average, it is never left narrower than
                // the longest word of its title or of its data.
                int maxTitleWordLength = CalcMaxStringToken(colData[i].ColumnTitle ?? "");
                if (maxTitleWordLength > maxColumnWidths[i]) maxColumnWidths[i] = maxTitleWordLength;
                if(maxWordLengths[i]> maxColumnWidths[i]){
                    maxColumnWidths[i] = maxWordLengths[i];
                }
            }

            double pageWidthInPoints = GetPagePointWidth(doc);

            // reduce column widths to fit the page
            int[] cWidthsOut = null;
            int totalColWidth = 0;
            ReduceColumnWidths(pageWidthInPoints, numCols, maxColumnWidths, out cWidthsOut, out totalColWidth);
            

            if (totalColWidth > pageWidthInPoints) // didn't work, first usage, use averages
            {
                // The fallback works from the raw averages, which lack the outlier check and the
                // longest-word floors applied to maxColumnWidths.
                cWidthsOut = null;
                totalColWidth = 0;
                ReduceColumnWidths(pageWidthInPoints, numCols, computedLengthTotals, out cWidthsOut, out totalColWidth);
                maxColumnWidths = cWidthsOut;               
            }
            else
            {
                maxColumnWidths = cWidthsOut;
            }
            
            // override computed column widths with those explicitly specified
            for (int i = 0; i < numCols; i++)
            {
                // Explicit widths are taken as points and skip the reduction step, but the scaling
                // below still applies to them.
                if (colData[i].ColumnWidth != ColumnHeaderData.NO_WIDTH_SPECIFIED)
                    maxColumnWidths[i] = colData[i].ColumnWidth;
            }

            // totalColWidth holds the summed widths from ReduceColumnWidths, so this step scales
            // an overflowing table to the page.
            if (totalColWidth > pageWidthInPoints && totalColWidth > 0)
            {
                // The extra .01 keeps the result slightly under the page width; for example a 600
                // point total on a 468 point page gives a factor of 0.77.
                double scaleFactor = pageWidthInPoints / totalColWidth - .01;
                for(int i=0; i < numCols; ++i)
                {
                    maxColumnWidths[i] = (int)(maxColumnWidths[i] * scaleFactor);
                }
            }

            return maxColumnWidths;
        }

        /// <summary>
        /// Converts character-unit widths to points and caps oversized columns, and returns the sum
        /// so the caller can tell whether the page width is exceeded.
        /// </summary>
        static void ReduceColumnWidths(double pagePointWidth, int numCols,
            int[] colWidthsIn, out int[] colWidthsOut, out int totalColWidth)
        {
            colWidthsOut = new int[colWidthsIn.Length];
            totalColWidth = 0;

            // This is the character-to-point factor: at the default 10 pt font each unit becomes
            // 7.2 points, so 10 units become 72 points.
            double maxColWidth = POINTS_PER_INCH / s_fontSize;
            int totalWidth = 0;
            for (int i = 0; i < numCols; i++)
            {
                colWidthsOut[i] = (int)(colWidthsIn[i] * maxColWidth);
            }

            // totalColWidth receives the sum of the reduced column widths.
            for (int j = 0; j < numCols; j++)
            {
                // don't allow any column's width to exceed half the page
                if (colWidthsOut[j] > pagePointWidth / 2.0)
                {
                    // A column wider than half the printable width is replaced by an equal share
                    // of the page, the page width divided by numCols.
                    colWidthsOut[j] = (int)(numCols > 0 ? pagePointWidth / numCols : 0);
                }
                totalWidth += colWidthsOut[j];
            }
            totalColWidth = totalWidth;
        }

        static double GetPagePointWidth(Document doc)
        {
            Unit pageLeftMarginUnit = doc.DefaultPageSetup.LeftMargin;
            Unit pageRightMarginUnit = doc.DefaultPageSetup.RightMargin;
            Unit pageWidthUnit = doc.DefaultPageSetup.PageWidth;

            // The printable width in points is the page width minus the left and right margins,
            // all read from the document's default page setup.
            double PointPageWidth = pageWidthUnit.Point - (pageLeftMarginUnit.Point + pageRightMarginUnit.Point);
            
            return PointPageWidth;
        }

        public static int CalculateTableLeftMargin(Document doc, Table tab)
        {
            int result = 0;

            Unit tabWidth = (Unit)0f;
            foreach (Column col in tab.Columns)
            {
                tabWidth = (Unit)((float)tabWidth + (float)col.Width);
            }

            double PointPageWidth = GetPagePointWidth(doc);

            // Centers the table by halving the unused width; a table wider than the page gets 0
            // instead of a negative margin.
            result = (int)(PointPageWidth - tabWidth) / 2;
            if (result < 0) result = 0;

            return result;
        }

        public static Table GenerateTable(Document doc, List<ColumnHeaderData> colData, List<string> data)
        {
            return GenerateTable(doc, colData, data, ParagraphAlignment.Center);
        }

        public static Table GenerateTable(Document doc, List<ColumnHeaderData> colData, List<string> data,
            ParagraphAlignment dataAlignment)
        {
            Color headerBgColor = NordaVexGenFormatting.TABLE_COLUMN_HEADER_BACKGROUND;
            
            int NumCols = colData.Count;
        
            Table table = new Table();
            table.Borders.Width = 0.5;

            // Widths must be computed before any rows are built, because building the rows removes
            // entries from data.
            int[] columnWidths = CalculateMaxColumnWidths(doc, colData, data);
            
            // create columns
            int ndx = 0;
            foreach (ColumnHeaderData unused in colData)
            {
                Column column = table.AddColumn();
                column.Format.Alignment = ParagraphAlignment.Center;
                column.Width = columnWidths[ndx++];
            }

            // create header row
            Row tableRowHeader = table.AddRow();
            tableRowHeader.HeadingFormat = true;
            int cellIndex = 0;
            int numRows = 1;

            foreach (ColumnHeaderData hdr in colData)
            {
                // Header cells match colData by position; a null or empty title is shown as "???".
                Cell cell = tableRowHeader.Cells[cellIndex++];
                Paragraph par;
                if (!String.IsNullOrEmpty(hdr.ColumnTitle))
                    par = cell.AddParagraph(hdr.ColumnTitle);
                else
                    par = cell.AddParagraph("???");

                par.Format.Font.Bold = true;
                
                cell.Shading.Color = headerBgColor;
            }

            // Only complete rows are rendered. When data.Count is not a multiple of NumCols, the
            // leftover strings stay in the list.
            int totalRows = data.Count/NumCols;

            // create rows
            for (int nRowNdx=0; nRowNdx < totalRows; nRowNdx++)
            {
                GenerateTableRow(table, dataAlignment, data.GetRange(0, NumCols), columnWidths);
                // Removes the rendered slice from the caller's list, so the next pass reads from
                // index 0 again and the list ends up holding only the leftover strings.
                data.RemoveRange(0, NumCols);
                numRows++;
            }

            // The box edge encloses the header row and all data rows.
            table.SetEdge(0, 0, NumCols, numRows, Edge.Box, BorderStyle.Single, 0.5, Colors.Black);
            
            table.Format.Alignment = ParagraphAlignment.Center;


            return table;
        }

        #region Table Util
        /// <summary>
        /// Adds one data row per call, taking that row's strings in column order and colWidths in
        /// points.
        /// </summary>
        static void GenerateTableRow(Table table, ParagraphAlignment dataAlignment, List<string> data, int[] colWidths)
        {
            Row tableRow = null;
            int chNdx = 0;
            // numCols is the slice length, so with one row of strings only the first entry creates
            // the row.
            int numCols = data.Count;

            foreach (string d in data)
            {
                string tableEntry = d;
                int colNdx = (chNdx++) % numCols;
                if (colNdx == 0)
                {
                    tableRow = table.AddRow();
                    tableRow.Format.Alignment = dataAlignment;
                    tableRow.Format.SpaceAfter = 1;
                    // The first cell is left aligned, while the other cells keep dataAlignment.
                    tableRow.Cells[colNdx].Format.Alignment = ParagraphAlignment.Left;
                }

                // if we have a word that is too large to fit in the col length,
                // break the column into multiple lines.

                int maxWordLength = CalcMaxStringToken(tableEntry);
                // Only entries whose longest token is over 15 units get break points, spaced
                // according to this column's width in points.
                if (maxWordLength > 15)
                {
                    tableEntry = SplitLongString(tableEntry, colWidths[colNdx]);
                }

                int beforeLength = tableEntry.Length;
                // An empty array makes TrimStart remove whitespace, and the number of characters
                // removed becomes the indent.
                tableEntry = tableEntry.TrimStart(new char[0]);
                int afterLength = tableEntry.Length;
                int numSpaces = beforeLength - afterLength;
                // Each removed space becomes fontSize/72 inch, which is one font size in points;
                // three leading spaces at 10 pt give a 30 point indent.
                double pointsPerSpace = s_fontSize / POINTS_PER_INCH;

                Cell cell = tableRow.Cells[colNdx];
                cell.Format.LeftIndent = new Unit(numSpaces * pointsPerSpace, UnitType.Inch);
                tableEntry = tableEntry.TrimEnd(new char[0]);
                cell.AddParagraph(tableEntry);
            }
        }

        static string SplitLongString(string str, int _interval)
        {
            // Soft hyphens mark optional break points that stay invisible unless the line actually
            // breaks there.
            string newLineChar = char.ConvertFromUtf32(0x00AD); // soft hyphen
            
            // Adds a break point after every underscore and a space after any comma directly
            // followed by a non-space, so identifiers and comma-separated lists can wrap.
            string tmp = str.Replace("_", "_" + newLineChar);
            tmp = Regex.Replace(tmp, ",(?<foo>\\S)", ", ${foo}");

            double pointsPerCharAtGivenSize = s_fontSize/ 72.0;

            // Converts the column's point width back to character units, the reverse of
            // ReduceColumnWidths; a 72 point column at 10 pt allows 10 characters.
            int interval = (int)(_interval *  pointsPerCharAtGivenSize);
 
            int length = tmp.Length;

            // The length checked here includes the soft hyphens and spaces added above.
            if (length < interval) return tmp; // no need splitting.

            StringBuilder sb = new StringBuilder();
            int lastInserted = 0;

            for(int i=0; i<length; ++i)
            {
                char c = tmp[i];

                // if the character is splittable, record the character index
                if (char.IsWhiteSpace(c) || c == 0x00AD)
                {
                    // Whitespace or an existing soft hyphen restarts the count, so a hyphen is
                    // forced only into runs that have no natural break.
                    lastInserted = i;
                }

                // if we have exceeded the interval, insert a soft hyphen
                if (i - lastInserted == interval)
                {
                    // With interval 10 and a 25 character run with no break from the start,
                    // hyphens go before characters 10 and 20, giving pieces of 10, 10 and 5.
                    sb.Append(newLineChar);
                    lastInserted = i;
                }

                sb.Append(c);
            }
            return sb.ToString();
        }
        #endregion
    }
}
