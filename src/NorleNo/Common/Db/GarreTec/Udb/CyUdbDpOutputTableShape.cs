/*
 * Builds and refreshes a table that lists each datapath output condition by zero-based number,
 * with its selection text and its name. The constructor places the table 6 units below a register
 * table and builds a header row plus one data row per condition. UpdateRow fills one data row from
 * a CyUdbDpOutput, and GetTableDisplayText derives that row's text. The selection text is split on
 * commas into one command per line. Display strings come from the CyUdbDatapath held in the
 * shape's Tag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    [Guid("8C163760-B218-46c8-9527-FA3E1DDBD39D")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class CyUdbDpOutputTableShape : ValleRixTableShape, ICyUdbDatapathSubShape
    {
        private const int COL_NUM = 0;
        private const int COL_SELECT = 1;
        private const int COL_NAME = 2;

        protected CyUdbDpOutputTableShape(CyArchiver ar)
            : base(ar)
        { } 

        /// <summary>
        /// The left edge lines up with the register table, and the top sits 6 units below that
        /// table's bottom edge, so this table is stacked beneath it.
        /// </summary>
        public CyUdbDpOutputTableShape(int numConditions, CyUdbDpRegisterTableShape regTableShape) :
            base(regTableShape.EditBounds.X, regTableShape.EditBounds.Bottom + 6, CreateColumns(), CreateRows(numConditions), CreateCells(numConditions))
        { } 

        /// <summary>
        /// Reads the owning datapath from the shape's Tag; the cast yields null if the Tag holds
        /// anything else.
        /// </summary>
        private CyUdbDatapath Datapath
        {
            get { return Tag as CyUdbDatapath; }
        }

        /// <summary>
        /// Three columns, 24, 84 and 78 wide, in the same order as COL_NUM, COL_SELECT and
        /// COL_NAME.
        /// </summary>
        private static IEnumerable<CyTableShape.CyTableShapeColumnInfo> CreateColumns() 
        {
            yield return new CyTableShape.CyTableShapeColumnInfo(24, 0);
            yield return new CyTableShape.CyTableShapeColumnInfo(84, 0);
            yield return new CyTableShape.CyTableShapeColumnInfo(78, 0);
        }

        /// <summary>
        /// One header row 12 high, then numConditions data rows 18 high; for 4 conditions that is 5
        /// rows, with data in rows 1 to 4.
        /// </summary>
        private static IEnumerable<CyTableShape.CyTableShapeRowInfo> CreateRows(int numConditions) 
        {
            yield return new CyTableShape.CyTableShapeRowInfo(12, 0);

            for (int i = 1; i < numConditions + 1; i++)
            {
                yield return new CyTableShape.CyTableShapeRowInfo(18, 0);
            }
        }

        private static Dictionary<int, Dictionary<int, CyTableShape.CyTableShapeCell>> CreateCells(int numConditions)
        {
            var cells = new Dictionary<int, Dictionary<int, CyTableShape.CyTableShapeCell>>();
            cells[COL_NUM] = new Dictionary<int, CyTableShape.CyTableShapeCell>();
            cells[COL_SELECT] = new Dictionary<int, CyTableShape.CyTableShapeCell>();
            cells[COL_NAME] = new Dictionary<int, CyTableShape.CyTableShapeCell>();

            // Headers
            cells[COL_NUM].Add(0, new CyTableShape.CyTableShapeCell("Out.", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_CENTER_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            cells[COL_SELECT].Add(0, new CyTableShape.CyTableShapeCell("Selection", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_CENTER_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            cells[COL_NAME].Add(0, new CyTableShape.CyTableShapeCell("Name", Control.DefaultFont, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));

            // Data row i shows number i-1, so the printed output numbers start at 0 while row 0
            // stays the header.
            for (int i = 1; i < numConditions + 1; i++)
            {
                cells[COL_NUM].Add(i, new CyTableShape.CyTableShapeCell((i - 1).ToString(CultureInfo.InvariantCulture), Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT, CyUdbShapes.STYLES_DP_IO_NAME, CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));
                cells[COL_SELECT].Add(i, new CyTableShape.CyTableShapeCell(string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT, CyUdbShapes.STYLES_DP_IO_DATA, CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));
                cells[COL_NAME].Add(i, new CyTableShape.CyTableShapeCell(string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_PADDING,CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_DP_IO_DATA, CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));
            }

            return cells;
        }

        /// <summary>
        /// For an output whose DpOutput is None, both texts are empty, which blanks the row.
        /// Otherwise the name is the canonical name or empty.
        /// </summary>
        private void GetTableDisplayText(CyUdbDpOutput output, out string name, out string value)
        {
            if (output.DpOutput != CyUdbDpOutputItem.None)
            {
                name = !string.IsNullOrEmpty(output.OutputName.CanonicalName) ? output.OutputName.CanonicalName : string.Empty;

                // Get text
                value = Datapath.GetDisplayString(output.DpOutput);

                // Put each command on a new line, trim whitespace
                var values = value.Split(',');
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = values[i].Trim();
                }

                // Join with newline
                value = string.Join(Environment.NewLine, values);
            }
            else
            {
                name = value = string.Empty;
            }
        }

        /// <summary>
        /// idx is the zero-based output index; adding 1 skips the header row, so idx 0 writes row
        /// 1. The same string is passed as both text and tooltip.
        /// </summary>
        public void UpdateRow(CyUdbDpOutput src, int idx)
        {
            string name, value;
            GetTableDisplayText(src, out name, out value);
            SetText(COL_SELECT, idx + 1, value, value);
            SetText(COL_NAME, idx + 1, name, name);
        }

        string ICyUdbDatapathSubShape.GetConfigureCommandText(int row)
        {
            return "Configure Datapath Outputs...";
        }
    }
}
