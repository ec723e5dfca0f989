/*
 * Draws a table as monospaced text with box-drawing borders. It uses Unicode line glyphs when the
 * output encoding is UTF-7, UTF-8, UTF-16 or UTF-32, and plain ASCII '-', '|' and '+' otherwise.
 * BeginTable writes the top border and header row, WriteRowData and WriteRowSeparator write body
 * rows, and EndTable closes the frame and flushes. InsertSubTable splices a nested table's text
 * between rows and records the spanned columns in m_subTable, m_subTableStartCol and
 * m_subTableEndCol. The next WriteRowSeparator or EndTable reads that state to draw a boundary
 * matching the nested table's column junctions, and every line starts with IndentString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// The border glyphs are public, so a caller can switch sets after construction. CreateSubTable
    /// copies them so a nested table draws with the same set.
    /// </summary>
    public class CyTableWriterText : CyTableWriter
    {
        public char HorizontalLine { get; set; }
        public char VerticalLine { get; set; }
        public char TopLeftCorner { get; set; }
        public char TopRightCorner { get; set; }
        public char BottomLeftCorner { get; set; }
        public char BottomRightCorner { get; set; }
        public char TTop { get; set; }
        public char TBottom { get; set; }
        public char TLeft { get; set; }
        public char TRight { get; set; }
        public char FourWay { get; set; }
        /// <summary>
        /// Run of Indent spaces written at the start of every line. Only the Indent setter rebuilds
        /// it.
        /// </summary>
        private string IndentString { get; set; }
        /// <summary>
        /// When false, InsertSubTable returns at once, so the nested table's text never reaches the
        /// output.
        /// </summary>
        public bool AllowSubTable { get; set; }
        public override int Indent 
        {
            get
            {
                return base.Indent;
            }
            set
            {
                // The base is assigned first and Indent is then read back, so the padding length
                // follows whatever the base stores. Example: Indent = 4 puts four spaces before
                // each line.
                base.Indent = value;
                char[] ch = new char[Indent];
                for (int i=0; i<ch.Length; i++)
                {
                    ch[i] = ' ';
                }
                IndentString = new string (ch);
            } 
        }
        public CyTableWriterText(TextWriter output)
        {
            // Encoding.Unicode is little-endian UTF-16 (code page 1200), so big-endian UTF-16 and
            // all non-Unicode code pages take the ASCII glyphs.
            if (output.Encoding.CodePage == Encoding.UTF7.CodePage ||
                output.Encoding.CodePage == Encoding.UTF8.CodePage ||
                output.Encoding.CodePage == Encoding.Unicode.CodePage ||
                output.Encoding.CodePage == Encoding.UTF32.CodePage)
            {
                SetUtf();
            }
            else
            {
                SetAscii();
            }
            this.Output = output;
        }

        public void SetAscii()
        {
            HorizontalLine = '-';
            VerticalLine = '|';
            TopLeftCorner = '+';
            TopRightCorner = '+';
            BottomLeftCorner = '+';
            BottomRightCorner = '+';
            TTop = '+';
            TBottom = '+';
            TLeft = '+';
            TRight = '+';
            FourWay = '+';    
        }

        /// <summary>
        /// Light box-drawing characters that only a Unicode encoding can represent, which is why
        /// the constructor picks them only for those code pages.
        /// </summary>
        public void SetUtf()
        {
            HorizontalLine = '─';//9472
            VerticalLine = '│';//9474
            TopLeftCorner = '┌';//9484
            TopRightCorner = '┐';//9488
            BottomLeftCorner = '└';//9492
            BottomRightCorner = '┘';//9496
            TTop = '┬';//9516
            TBottom = '┴';//9524
            TLeft = '├';//9500
            TRight = '┤'; //9508
            FourWay = '┼';//9532
        }

        public override void BeginTable()
        {
            // Clears nested-table state left from earlier use, so EndTable draws a plain bottom
            // border unless InsertSubTable runs again.
            m_subTable = null;
            WriteTop();
            List<string> headers = new List<string>();
            foreach (CyTableColumn col in Columns)
            {
                headers.Add(col.Header);
            }
            // The header row goes through the same layout as data rows, but each column's
            // WrapHeader is used instead of Wrap.
            WriteRowData (headers, true);
        }

        public override void EndTable()
        {
            // If the last thing written was a nested table, its own bottom line closes the frame,
            // with junctions at both outer and nested column boundaries; otherwise a plain bottom
            // border is drawn.
            if (m_subTable != null)
            {
                WriteSubTableEnd(false);
            }
            else
            {
                WriteBottom();
            }
            Output.Flush();
        }

        public override void InsertSubTable(CyTableWriter subTable, TextReader stream, int startCol, int endCol)
        {
            if (!AllowSubTable)
            {
                // Returning here leaves the stream unread and the writer's state unchanged, so
                // later separators behave as if nothing was inserted.
                return;
            }
            // These fields drive WriteSubTableSeparatorBoundary, WriteSubTableData and
            // WriteSubTableEnd. m_subTable stays set until a separator, a data row or EndTable
            // clears it.
            m_subTable = subTable;
            m_subTableStartCol = startCol;
            m_subTableEndCol = endCol;
            // Closes the outer columns above with upward junctions, writes a blank spacer row,
            // then the nested table's top edge.
            WriteSubTableBoundary(true);
            int subWidth = 1;
            for (int i=startCol; i<endCol;i++)
            {
                subWidth += 1+Columns[i].Width;
            }

            
            string subData = stream.ReadLine();
            string nextSub = stream.ReadLine();
            int lineNum = 0;
            while (nextSub != null)
            {
                if (lineNum != 0)
                {
                    WriteSubTableData (subData);
                }
                lineNum++;
                subData = nextSub;
                nextSub = stream.ReadLine();
            }
        }

        public override void WriteRowData(IList<string> data, bool isHeader)
        {
            // A data row right after a nested table drops the nested-table state without drawing
            // any boundary, so the row's borders continue directly below the nested table's last
            // line.
            if (m_subTable != null)
            {
                m_subTable = null;
            }
            // Each cell is laid out into its own list of padded lines, and the row is as tall as
            // the tallest cell.
            List<string>[] columnLines = new List<string>[Columns.Count];
            int maxRows = 0;
            int maxWidth = 0;
            for (int i=0; i<Columns.Count; ++i)
            {
                CyTableColumn col = Columns[i];
                if (col.Width > maxWidth) maxWidth = col.Width;
                // Missing trailing cells render as empty, and entries beyond Columns.Count are
                // ignored.
                string cell = (i < data.Count) ? data[i] : string.Empty;
                columnLines[i] = LayoutText(cell, Columns[i].Width, isHeader? col.WrapHeader : col.Wrap , col.Align);
                maxRows = Math.Max (maxRows, columnLines[i].Count);
            }
            // One blank string as wide as the widest column, which Substring trims to each
            // column's width for cells with fewer lines. Example: widths 3 and 8 give an 8-space
            // string, cut to 3 for the first column.
            string blankString = string.Empty.PadRight(maxWidth);
            for (int j=0; j<maxRows; j++)
            {
                // Each output line is the indent, a bar before every column's text, then one
                // closing bar.
                Output.Write (IndentString);
                for (int i=0; i<Columns.Count; i++)
                {
                    Output.Write(VerticalLine);
                    List<string> column = columnLines[i];
                    string cellLine = (j < column.Count) ? column[j] : blankString.Substring(0, Columns[i].Width);
                    Output.Write(cellLine);
                }
                Output.WriteLine(VerticalLine);
            }
        }

        public override void WriteRowSeparator()
        {
            // After a nested table the separator becomes the closing boundary that reopens the
            // outer columns, instead of a plain left-tee, cross, right-tee line.
            if (m_subTable != null)
            {
                WriteSubTableEnd(true);
            }
            else
            {
                Output.Write(IndentString);
                for (int i=0; i<Columns.Count; i++)
                {
                    Output.Write ((i==0) ? TLeft : FourWay);
                    for (int j=0; j<Columns[i].Width; j++)
                    {
                        Output.Write(HorizontalLine);
                    }
                }
                Output.WriteLine(TRight);
            }
        }

        /// <summary>
        /// Each column adds one junction character plus Width horizontal lines, so this line is 1 +
        /// sum(1 + width) characters long, the same length as every data row.
        /// </summary>
        protected void WriteTop()
        {
            Output.Write (IndentString);
            for (int i=0; i<Columns.Count; i++)
            {
                Output.Write((i==0) ? TopLeftCorner : TTop );
                for (int j=0; j<Columns[i].Width; j++)
                {
                    Output.Write (HorizontalLine);
                }
            }
            Output.WriteLine (TopRightCorner);
        }

        protected void WriteBottom()
        {
            Output.Write(IndentString);
            for (int i=0; i<Columns.Count; i++)
            {
                Output.Write((i==0) ? BottomLeftCorner : TBottom );
                for (int j=0; j<Columns[i].Width; j++)
                {
                    Output.Write (HorizontalLine);
                }
            }
            Output.WriteLine(BottomRightCorner);
        }

        /// <summary>
        /// Start and end mirror each other. Going in, it writes the outer separator, a blank row,
        /// then the nested edge; coming out, the nested edge, a blank row, then the outer
        /// separator.
        /// </summary>
        protected void WriteSubTableBoundary(bool isStart)
        {
            if (isStart)
            {
                WriteTableSeparatorBoundary (isStart);
                WriteBlankRow();
                WriteSubTableSeparatorBoundary (isStart);
            }
            else
            {
                WriteSubTableSeparatorBoundary(isStart);
                WriteBlankRow();
                WriteTableSeparatorBoundary(isStart);
            }
        }

        /// <summary>
        /// Width from the base class is treated here as the full line length including both
        /// borders, so Width - 2 spaces fit between the two bars.
        /// </summary>
        private void WriteBlankRow()
        {
            Output.Write(IndentString);
            Output.Write(VerticalLine);
            for (int j=0; j<Width-2; j++)
            {
                Output.Write(' ');
            }
            Output.WriteLine(VerticalLine);
        }

        private void WriteTableSeparatorBoundary(bool isStartOfSubTable)
        {
            // When the nested table starts, the outer column lines stop here, so junctions point
            // up (TBottom); when it ends they resume below (TTop). The ends stay TLeft and TRight
            // because the outer frame continues.
            char ch = isStartOfSubTable? TBottom : TTop;

            Output.Write (IndentString);
            for (int i=0; i<Columns.Count; i++)
            {
                Output.Write((i==0) ? TLeft : ch );
                for (int j=0; j<Columns[i].Width; j++)
                {
                    Output.Write (HorizontalLine);
                }
            }
            Output.WriteLine(TRight);
        }

        /// <summary>
        /// Draws only the nested table's edge: blank space over outer columns before startCol, then
        /// horizontal lines with junctions across the nested columns, then blank space from endCol
        /// on.
        /// </summary>
        private void WriteSubTableSeparatorBoundary(bool isStart)
        {
            char ch = isStart? TTop : TBottom;

            Output.Write(IndentString);

            for (int i=0; i<m_subTableStartCol; i++)
            {
                Output.Write( (i==0)? VerticalLine : ' ');
                for (int j=0; j<Columns[i].Width; j++)
                {
                    Output.Write(' ');
                }
            }

            for (int j=0; j<m_subTable.Columns.Count; j++)
            {
                if (j==0)
                {
                    // At startCol 0 the nested edge joins the outer left border with a left tee;
                    // otherwise it opens with a corner.
                    Output.Write((m_subTableStartCol == 0)? TLeft : (isStart ? TopLeftCorner : BottomLeftCorner));
                }
                else
                {
                    Output.Write(ch);
                }
                for (int i=0; i<m_subTable.Columns[j].Width; i++)
                {
                    Output.Write(HorizontalLine);
                }
            }

            for (int i=m_subTableEndCol; i<Columns.Count; i++)
            {
                Output.Write((i == m_subTableEndCol)? (isStart ? TopRightCorner : BottomRightCorner) : ' ');
                for (int j=0; j<Columns[i].Width; j++)
                {
                    Output.Write(' ');
                }
            }
            // When the span reaches the last column, the nested edge meets the outer border with a
            // right tee. Otherwise a corner closes it at endCol and the line ends in the outer
            // bar.
            Output.WriteLine((m_subTableEndCol >= Columns.Count)? TRight : VerticalLine);

        }

        /// <summary>
        /// Pads a raw nested-table line out to the outer frame. Before the line goes the outer left
        /// bar plus blank columns before startCol, a width of sum(1 + width); after it goes blank
        /// space for columns from endCol on and the outer right bar after the last column. That
        /// left width must match the nested line's own offset for the borders to line up.
        /// </summary>
        protected void WriteSubTableData(string subData)
        {
            StringBuilder str = new StringBuilder (IndentString);
            for (int j=0; j<m_subTableStartCol; j++)
            {
                str.Append((j == 0)? VerticalLine : ' ');
                for (int i=0; i<Columns[j].Width; i++)
                {
                    str.Append(' ');
                }
            }
            str.Append(subData);

            for (int j=m_subTableEndCol; j<Columns.Count; j++)
            {
                for (int i=0; i<Columns[j].Width; i++)
                {
                    str.Append (' ');
                }
                str.Append ((j == Columns.Count - 1)? VerticalLine : ' ');
            }
            Output.WriteLine (str.ToString());
        }

        protected void WriteSubTableEnd(bool moreRows)
        {
            if (moreRows)
            {
                WriteSubTableBoundary(false);
            }
            else
            {
                // Builds the final bottom border as one Width-long array of horizontal lines,
                // placing an upward junction at every outer and nested column boundary. Example:
                // outer widths 3 and 5, startCol 1, endCol 2, nested widths 2 and 2, Width 11 put
                // junctions at 4, 7 and 10, and 10 then becomes the corner. The positions assume
                // these widths add up to Width; a larger total indexes past the array.
                char[] ch = new char[Width];
                for (int i=0; i<ch.Length; i++)
                {
                    ch[i] = HorizontalLine;
                }
                ch[0] = BottomLeftCorner;
                int index = 0;
                for (int i=0; i<m_subTableStartCol; i++)
                {
                    index += 1 + Columns[i].Width;
                    ch[index] = TBottom;
                }

                for (int i=0; i<m_subTable.Columns.Count; i++)
                {
                    index += 1 + m_subTable.Columns[i].Width;
                    ch[index] = TBottom;
                }

                for (int i=m_subTableEndCol; i<Columns.Count; i++)
                {
                    index += 1 + Columns[i].Width;
                    ch[index] = TBottom;
                }

                // Add the right corner
                ch[ch.Length - 1] = BottomRightCorner;
                Output.Write(IndentString);
                Output.WriteLine (new string (ch));
            }
            // With the state cleared, the next separator is a plain one.
            m_subTable = null;
        }

        /// <summary>
        /// Splits text into lines no wider than width and pads each to exactly width. A '\n' always
        /// starts a new line, and other control characters such as '\r' or '\t' are dropped.
        /// </summary>
        protected static List<string> LayoutText (string text, int width, CyTableTextWrapType wrapType, CyTableTextAlignType alignType)
        {
            List<string> lines = new List<string>();
            StringBuilder line = new StringBuilder();
            switch (wrapType)
            {
                case CyTableTextWrapType.CHARACTER:
                // WORD shares this path, so a line is cut as soon as it holds width characters,
                // even mid-word. Example: "abcdefg" at width 3 gives "abc", "def", "g"; empty text
                // still yields one empty line.
                case CyTableTextWrapType.WORD:
                    for (int i=0; i<text.Length; i++)
                    {
                        if (text[i] == '\n')
                        {
                            lines.Add(line.ToString());
                            line.Remove(0, line.Length);
                        }
                        else if (!Char.IsControl (text[i]))
                        {
                            if (line.Length >= width)
                            {
                                lines.Add(line.ToString());
                                line.Remove (0, line.Length);
                            }
                            line.Append (text[i]);
                        }
                    }
                    lines.Add (line.ToString());
                    break;
                case CyTableTextWrapType.TRUNCATE:
                        // Keeps the first width characters of each text line, then jumps to the
                        // next '\n'. Setting i one before that '\n' makes the loop's i++ land on
                        // it so the line is flushed. Example: "abcdef\nxy" at width 4 gives "abcd"
                        // and "xy".
                        for (int i=0; i<text.Length; i++)
                        {
                            if (text[i] == '\n')
                            {
                                lines.Add(line.ToString());
                                line.Remove(0, line.Length);
                            }
                            else if (!Char.IsControl (text[i]))
                            {
                                line.Append (text [i]);
                                if (line.Length >= width)
                                {
                                    i = text.IndexOf ('\n', i);
                                    if (i == -1)
                                        break;
                                    i--;
                                }
                            }
                        }
                   lines.Add (line.ToString());
                    break;
            }
            // A wrapType matching none of the cases above leaves lines empty, so WriteRowData
            // fills that cell with blanks. Only lines shorter than width get padded.
            for (int i=0; i<lines.Count; i++)
            {
                int remainder = width - lines[i].Length;
                if (remainder > 0)
                {
                    switch (alignType)
                    {
                        case CyTableTextAlignType.RIGHT:
                            lines[i] = lines[i].PadLeft(width);
                            break;
                        case CyTableTextAlignType.CENTER:
                            // An odd remainder puts the extra space on the right. Example: "abc"
                            // at width 8 leaves remainder 5, giving 2 spaces left and 3 right.
                            int padLeft = remainder / 2;
                            int padRight = remainder / 2 + remainder % 2;
                            lines[i] = string.Empty.PadRight (padLeft) + lines[i] + string.Empty.PadRight (padRight);
                            break;
                        default:
                            lines[i] = lines[i].PadRight(width);
                            break;
                    }
                }
            }
            return lines;
        }

        public override CyTableWriter CreateSubTable(TextWriter writer, string type)
        {
            // The glyph set is copied whatever the new writer's encoding chose in its constructor.
            // Indent and AllowSubTable are not copied.
            return new CyTableWriterText (writer) {
                HorizontalLine = this.HorizontalLine,
                VerticalLine = this.VerticalLine,
                TopLeftCorner = this.TopLeftCorner,
                TopRightCorner = this.TopRightCorner,
                BottomLeftCorner = this.BottomLeftCorner,
                BottomRightCorner = this.BottomRightCorner,
                TTop = this.TTop,
                TBottom = this.TBottom,
                TLeft = this.TLeft,
                TRight = this.TRight,
                FourWay = this.FourWay,
                TableType = type
            };
        }
    }
}
