/*
 * Builds and refreshes a table of datapath instructions with one data row per instruction and
 * columns for the instruction address, a two-line summary and a comment. The constructor sizes
 * rows and cells from numInstructions and places the table beside an input table, level with its
 * top edge. UpdateRow turns an instruction into display text through GetDisplayText and writes it,
 * with the comment, into the row after the header. ADDR ties the pieces together: it labels data
 * rows in CreateCells and names the row in the configure command text.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {

    [System.Runtime.InteropServices.Guid("4F9E0B81-8704-424b-8AC7-9E740AA11D8F"), Common.Base.CyTypeMapper, Common.Base.CySerializable(Version=1)]
    public class CyUdbDpInstrTableShape : ValleRixTableShape, ICyUdbDatapathSubShape {
        /// <summary>
        /// Index 0 matches the header row and indices 1 to 8 label data rows 1 to 8, so a row index
        /// and its ADDR index line up and at most eight instructions can be labelled.
        /// </summary>
        public static readonly string[] ADDR = new string[] { "N/A", "3\'b000", "3\'b001", "3\'b010", "3\'b011", "3\'b100", "3\'b101", "3\'b110", "3\'b111" };
        /// <summary>
        /// Widths of the instruction and comment columns, consumed by CreateColumns.
        /// </summary>
        public const float INSTR_DATA_WIDTH = 120.0f;
        public const float INSTR_DESC_WIDTH = 60.0f;

        const int COLUMN_NAME = 0;
        const int COLUMN_DATA = 1;
        const int COLUMN_DESC = 2;

        /// <summary>
        /// Restores the shape from an archiver through the base class; numInstructions plays no
        /// part on this path.
        /// </summary>
        protected CyUdbDpInstrTableShape(Common.Base.CyArchiver ar)
            : base(ar) {
        }

        /// <summary>
        /// Positions the table 6 units right of instrSel's edit bounds and level with their top.
        /// numInstructions must be from 0 to 8, because CreateCells reads ADDR[numInstructions];
        /// for example, 9 throws IndexOutOfRangeException.
        /// </summary>
        public CyUdbDpInstrTableShape(int numInstructions, CyUdbDpInputTableShape instrSel)
            : base(
                instrSel.EditBounds.Right + 6.0f,
                instrSel.EditBounds.Top,
                CreateColumns(),
                CreateRows(numInstructions),
                CreateCells(numInstructions)) {
        }

        static System.Collections.Generic.IEnumerable<Common.GdeGfxlib.CyTableShape.CyTableShapeColumnInfo> CreateColumns() {
            #region code
            // Inst.Addr.
            yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeColumnInfo(36.0f, 0.0f);

            // Instruction
            yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeColumnInfo(INSTR_DATA_WIDTH, 0.0f);

            // Comment
            yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeColumnInfo(INSTR_DESC_WIDTH, 0.0f);
            #endregion
        }

        /// <summary>
        /// Yields a header row of height 12, then numInstructions rows of 27.24, taller than the
        /// header because each holds the two-line text from GetDisplayText.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Common.GdeGfxlib.CyTableShape.CyTableShapeRowInfo> CreateRows(int numInstructions) {
            #region code
            yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeRowInfo(12.0f, 0.0f);

            for (int i = 1; i < numInstructions + 1; ++i)
                yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeRowInfo(27.24f, 0.0f);
            #endregion
        }

        /// <summary>
        /// Cells are keyed by column and then by row, and row 0 of each column holds that column's
        /// header text.
        /// </summary>
        static System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>> CreateCells(int numInstructions) {
            #region code
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>> cells =
                new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>>();

            cells[0] = new System.Collections.Generic.Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>();
            cells[0].Add(0, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell("Inst.\nAddr.", 
                System.Windows.Forms.Control.DefaultFont,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_HEADER_CENTER_FORMAT,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_NONE,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_BLACK
                ));

            cells[1] = new System.Collections.Generic.Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>();
            cells[1].Add(0, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell("Instruction", 
                System.Windows.Forms.Control.DefaultFont,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_HEADER_LEFT_FORMAT,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_NONE,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_BLACK));

            cells[2] = new System.Collections.Generic.Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>();
            cells[2].Add(0, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell("Comment",
                System.Windows.Forms.Control.DefaultFont,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_HEADER_LEFT_FORMAT,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_NONE, 
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_BLACK));

            // Data rows start at 1, so ADDR[i] gives row 1 the label 3'b000, row 2 the label
            // 3'b001, and so on.
            for (int i = 1; i <= numInstructions; i++) {
                cells[0].Add(i, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell(CyUdbDpInstrTableShape.ADDR[i],
                    System.Windows.Forms.Control.DefaultFont,
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_DATA_CENTER_FORMAT, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_INSTR_NAME, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));

                // Instruction cells use a font at 90% of the default size, and each row constructs
                // its own Font instance.
                cells[1].Add(i, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell(string.Empty,
                    new System.Drawing.Font(System.Windows.Forms.Control.DefaultFont.FontFamily, System.Windows.Forms.Control.DefaultFont.Size * 0.9f),
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_DATA_LEFT_FORMAT, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_INSTR_DATA, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));

                // Comment cells use the overload that also takes TEXT_DATA_PADDING, unlike the
                // other data cells.
                cells[2].Add(i, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell(string.Empty,
                    System.Windows.Forms.Control.DefaultFont,
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_DATA_PADDING,
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_DATA_LEFT_FORMAT,
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_INSTR_DATA,
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));
            }

            return cells;
            #endregion
        }

        public override bool CanEditLocally {
            get {
                return true;
            }
        }

        /// <summary>
        /// Builds "ALUout=" plus the ALU output text, a newline, then the A0 and A1 assignments.
        /// For example, with A0 written from SRC__ALU and A1 from SRC___F1, the second line reads
        /// "A0=x, A1=y", where x and y are CyUdbModel display strings; with neither written, the
        /// second line is empty.
        /// </summary>
        static string GetDisplayText(ICyUdbInstruction instr) {
            string aluoutText = Db.GarreTec.Udb.CyUdbInstruction.GetAluOut(instr);
            string a0Text = string.Empty;
            // SRC_NONE, and any value not listed, leaves a0Text empty, which drops it from the
            // second line; the A1 switch below follows the same rule.
            switch (instr.A0WriteSource) {
                case CyUdbA0WriteSource.SRC__ALU:
                case CyUdbA0WriteSource.SRC___D0:
                case CyUdbA0WriteSource.SRC___F0:
                    a0Text = "A0=" + CyUdbModel.GetDisplayString(instr.A0WriteSource);
                    break;
                case CyUdbA0WriteSource.SRC_NONE:
                    break;
            }

            string a1Text = string.Empty;
            switch (instr.A1WriteSource) {
                case CyUdbA1WriteSource.SRC__ALU:
                case CyUdbA1WriteSource.SRC___D1:
                case CyUdbA1WriteSource.SRC___F1:
                    a1Text = "A1=" + CyUdbModel.GetDisplayString(instr.A1WriteSource);
                    break;
                case CyUdbA1WriteSource.SRC_NONE:
                    break;
            }

            string assignText = string.Empty;
            // Joins with ", " only when both parts are present, so no stray separator appears when
            // just one is written.
            if (!string.IsNullOrEmpty(a0Text)) {
                if (!string.IsNullOrEmpty(a1Text))
                    assignText = a0Text + ", " + a1Text;
                else
                    assignText = a0Text;
            }
            else if (!string.IsNullOrEmpty(a1Text))
                assignText = a1Text;

            // Environment.NewLine makes the break the platform's line ending.
            return "ALUout=" + aluoutText + System.Environment.NewLine + assignText;
        }

        /// <summary>
        /// idx is zero-based and idx + 1 skips the header; the summary and the comment each serve
        /// as their own tooltip.
        /// </summary>
        public void UpdateRow(ICyUdbInstruction src, int idx) {
            string dispText = GetDisplayText(src);
            SetText(COLUMN_DATA, idx + 1, dispText, dispText);
            SetText(COLUMN_DESC, idx + 1, src.Comment, src.Comment);
        }

        string ICyUdbDatapathSubShape.GetConfigureCommandText(int row) {
            // Rows past the end are clamped to the last row: with RowCount 5 (header plus four
            // instructions), row 7 becomes 4 and names 3'b011, while row 0 gives N/A.
            if (row >= RowCount)
                row = RowCount - 1;

            return string.Format("Configure Instruction ({0})...", ADDR[row]);
        }
    }

}
