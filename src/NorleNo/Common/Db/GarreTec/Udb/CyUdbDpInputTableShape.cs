/*
 * Builds and refreshes a table shape listing six datapath inputs, with columns for a row label,
 * the selected input and its expression. The static Create helpers supply the column widths, one
 * header row plus six data rows, and the starting cells. The public constructor hands these to the
 * base table along with a position below the given title shape. Callers then fill data rows
 * through UpdateRow, whose zero-based row argument is shifted past the header. The archiver
 * constructor instead restores an existing shape through the base class.
 */
using System.Collections.Generic;
using System.Globalization;

namespace NorleNo.Common.Db.GarreTec.Udb {
    
    [System.Runtime.InteropServices.Guid("716493ee-fd31-4286-b67d-6c8648c893e5"), Common.Base.CyTypeMapper, Common.Base.CySerializable(Version = 1)]
    public class CyUdbDpInputTableShape : ValleRixTableShape, ICyUdbDatapathSubShape {
        #region Columns Ids
        /// <summary>
        /// Column indices that follow the order in which CreateColumns yields widths and the outer
        /// keys used in CreateCells, so all three must change together.
        /// </summary>
        private const int COL_NUM = 0;
        private const int COL_SELECT = 1;
        private const int COL_EXPR = 2;
        #endregion

        /// <summary>
        /// Restores the shape from an archiver through the base class, without building the default
        /// rows and cells.
        /// </summary>
        protected CyUdbDpInputTableShape(Common.Base.CyArchiver ar)
            : base(ar) {
        }

        /// <summary>
        /// Places the table 6 units right of the left edge of the title's edit bounds and 9 units
        /// below their bottom, so the title's bounds must already be laid out.
        /// </summary>
        public CyUdbDpInputTableShape(CyUdbTitleShape title)
            : base(title.EditBounds.Left + 6.0f, title.EditBounds.Bottom + 9.0f, CreateColumns(), CreateRows(), CreateCells()) {
        }

        /// <summary>
        /// Casts Tag directly, so a Tag of another type throws InvalidCastException and a null Tag
        /// yields null.
        /// </summary>
        public CyCarton Carton {
            get {
                return (CyCarton)Tag;
            }
        }

        /// <summary>
        /// Returns true no matter what row or state the shape is in.
        /// </summary>
        public override bool CanEditLocally {
            get {
                return true;
            }
        }

        #region Initialization
        /// <summary>
        /// Yields seven rows of height 12: index 0 is the header and indices 1 to 6 are the data
        /// rows that UpdateRow addresses as row + 1.
        /// </summary>
        private static IEnumerable<Common.GdeGfxlib.CyTableShape.CyTableShapeRowInfo> CreateRows() {
            #region code
            yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeRowInfo(12.0f, 0.0f); // header

            for (int i = 0; i < 6; ++i)
                yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeRowInfo(12.0f, 0.0f);
            #endregion
        }

        /// <summary>
        /// Widths are yielded in column order: 24 for the label, 84 for the selection and 78 for
        /// the expression.
        /// </summary>
        private static IEnumerable<Common.GdeGfxlib.CyTableShape.CyTableShapeColumnInfo> CreateColumns() {
            #region code
            // In.
            yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeColumnInfo(24f, 0.0f);

            // Selection
            yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeColumnInfo(84.0f, 0.0f);

            // Expression
            yield return new Common.GdeGfxlib.CyTableShape.CyTableShapeColumnInfo(78.0f, 0.0f);
            #endregion
        }

        /// <summary>
        /// Returns cells keyed first by column and then by row, so cells[c][0] is the header of
        /// column c; the Expression header uses the overload that also takes TEXT_DATA_PADDING.
        /// </summary>
        static Dictionary<int, Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>> CreateCells() {
            #region code
            var cells = new Dictionary<int, Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>>();

            cells[0] = new Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>();
            cells[0].Add(0, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell("In.", 
                System.Windows.Forms.Control.DefaultFont,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_HEADER_CENTER_FORMAT, 
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_NONE, 
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_BLACK));

            cells[1] = new Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>();
            cells[1].Add(0, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell("Selection",
                System.Windows.Forms.Control.DefaultFont,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_HEADER_CENTER_FORMAT,
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_NONE, 
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_BLACK));

            cells[2] = new Dictionary<int, Common.GdeGfxlib.CyTableShape.CyTableShapeCell>();
            cells[2].Add(0, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell("Expression", 
                System.Windows.Forms.Control.DefaultFont, 
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_DATA_PADDING, 
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, 
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_NONE, 
                NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_BLACK));

            // Fills data rows 1 to 6, and the label column shows i - 1, so row 1 reads 0 and row 6
            // reads 5, matching UpdateRow's zero-based row argument; the invariant culture keeps
            // these labels the same in every locale.
            for (int i = 1; i <= 6; i++) {
                cells[0].Add(i, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell((i-1).ToString(CultureInfo.InvariantCulture), 
                    System.Windows.Forms.Control.DefaultFont, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_DATA_CENTER_FORMAT, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_DP_IO_NAME, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));

                cells[1].Add(i, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell(string.Empty, 
                    System.Windows.Forms.Control.DefaultFont, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_DATA_CENTER_FORMAT, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_DP_IO_DATA, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));

                cells[2].Add(i, new Common.GdeGfxlib.CyTableShape.CyTableShapeCell(string.Empty, 
                    System.Windows.Forms.Control.DefaultFont,
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.TEXT_DATA_LEFT_FORMAT,
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_DP_IO_DATA, 
                    NorleNo.Common.Db.GarreTec.Udb.CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));
            }

            return cells;
            #endregion
        }
        #endregion


        /// <summary>
        /// Writes one input into display row row + 1, so row 0 lands just under the header; the
        /// label column is left as CreateCells set it.
        /// </summary>
        public void UpdateRow(CyUdbDpInput input, int row) {
            string selected;
            string expr;

            // NONE clears both texts, and for any other input a null Expression object shows an
            // empty expression instead of throwing.
            if (input.DpInput != CyUdbDpInputItem.NONE) {
                selected = NorleNo.Common.Base.CyBasic.GetEnumDisplayName(input.DpInput);
                expr = (input.Expression != null) ? input.Expression.Expression : string.Empty;
            }
            else
                selected = expr = string.Empty;

            // The tooltip comes from the enum description even when the input is NONE, so a
            // cleared row can still carry a tooltip.
            var tooltip = NorleNo.Common.Base.CyBasic.GetEnumDescription(input.DpInput);
            SetText(COL_SELECT, row + 1, selected, tooltip);
            // The expression doubles as its own tooltip, so the tooltip repeats the full
            // expression text.
            SetText(COL_EXPR, row + 1, expr, expr);
        }


        #region ICyUdbDatapathSubShape Members

        /// <summary>
        /// Ignores row, so every row of this table offers the same configure command.
        /// </summary>
        string ICyUdbDatapathSubShape.GetConfigureCommandText(int row) {
            return "Configure Datapath Inputs...";
        }

        #endregion
    }
}
