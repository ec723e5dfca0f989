/*
 * Builds and refreshes a fixed table of six datapath registers, A0, A1, D0, D1, F0 and F1, one per
 * row below a header. Each row has three columns: the register label, its load setting, and its
 * initial value. The constructor stacks the table 9 units below an input table and writes the
 * register labels. IsReadonly marks which cells are locked, and both cell creation and
 * UpdateRegisters consult it. UpdateRegisters copies initial values and load settings from a
 * CyUdbDatapath into the cells. GetDatapathRegister maps a row back to its register, so the row
 * constants must stay in step across all of these methods.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    [Guid("5C8DE092-0F1B-44ad-9D80-68EF319C740B")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyUdbDpRegisterTableShape : ValleRixTableShape, ICyUdbDatapathSubShape
    {
        /// <summary>
        /// Row numbers start at 1 because row 0 is the header; NUM_REGS must equal the number of
        /// register rows, here A0 through F1.
        /// </summary>
        private const int NUM_REGS = 6;
        private const int REG_ROW_A0 = 1;
        private const int REG_ROW_A1 = 2;
        private const int REG_ROW_D0 = 3;
        private const int REG_ROW_D1 = 4;
        private const int REG_ROW_F0 = 5;
        private const int REG_ROW_F1 = 6;

        private const int COL_IDX = 0;
        private const int COL_LOAD = 1;
        private const int COL_NAME = 2;

        protected CyUdbDpRegisterTableShape(CyArchiver ar)
            : base(ar)
        { }

        /// <summary>
        /// The left edge lines up with the input table, and the top sits 9 units below its bottom
        /// edge. The label cells are created with empty text and are named here, with empty
        /// tooltips.
        /// </summary>
        public CyUdbDpRegisterTableShape(CyUdbDpInputTableShape regTableShape) :
            base(regTableShape.EditBounds.X, regTableShape.EditBounds.Bottom + 9, CreateColumns(), CreateRows(), CreateCells())
        {
            SetText(COL_IDX, REG_ROW_D0, "D0", string.Empty);
            SetText(COL_IDX, REG_ROW_D1, "D1", string.Empty);
            SetText(COL_IDX, REG_ROW_F0, "F0", string.Empty);
            SetText(COL_IDX, REG_ROW_F1, "F1", string.Empty);
            SetText(COL_IDX, REG_ROW_A0, "A0", string.Empty);
            SetText(COL_IDX, REG_ROW_A1, "A1", string.Empty);
        }

        /// <summary>
        /// Locked cells are the initial-value cells of F0 and F1 and the load cells of A0 and A1;
        /// every other cell, including the header row, returns false. UpdateRegisters uses the same
        /// test to decide whether to write load text.
        /// </summary>
        private static bool IsReadonly(int col, int row)
        {
            // Always read-only
            if (col == COL_NAME)
            {
                return row == REG_ROW_F0 || row == REG_ROW_F1;
            }

            // A0 and A1 are not-enabled in the Load column
            return col == COL_LOAD && (row == REG_ROW_A0 || row == REG_ROW_A1);
        }

        /// <summary>
        /// Column widths are 24, 84 and 78, in COL_IDX, COL_LOAD and COL_NAME order.
        /// </summary>
        private static IEnumerable<CyTableShape.CyTableShapeColumnInfo> CreateColumns()
        {
            yield return new CyTableShape.CyTableShapeColumnInfo(24, 0);
            yield return new CyTableShape.CyTableShapeColumnInfo(84, 0); // "expr when dp" -> "D0=F0 when .."
            yield return new CyTableShape.CyTableShapeColumnInfo(78, 0);
        }

        /// <summary>
        /// The header row and all six register rows are 12 high, giving 7 rows in total.
        /// </summary>
        private static IEnumerable<CyTableShape.CyTableShapeRowInfo> CreateRows() 
        {
            yield return new CyTableShape.CyTableShapeRowInfo(12, 0);

            for (int i = 1; i <= NUM_REGS; i++)
            {
                yield return new CyTableShape.CyTableShapeRowInfo(12, 0);
            }
        }

        private static Dictionary<int, Dictionary<int, CyTableShape.CyTableShapeCell>> CreateCells()
        {
            // These three styles are created once per table and shared by every cell that uses
            // them.
            var regLoadStyle = new CyStyle(CyUdbShapes.REG_PEN, CyUdbShapes.DISABLED_BRUSH);
            var disabledStyle = new CyStyle(null, Brushes.Gray);
            var defaultStyle = new CyStyle(null, Brushes.Black);

            var cells = new Dictionary<int, Dictionary<int, CyTableShape.CyTableShapeCell>>();
            cells[COL_IDX] = new Dictionary<int, CyTableShape.CyTableShapeCell>();
            cells[COL_LOAD] = new Dictionary<int, CyTableShape.CyTableShapeCell>();
            cells[COL_NAME] = new Dictionary<int, CyTableShape.CyTableShapeCell>();

            // Headers
            cells[COL_IDX].Add(0, new CyTableShape.CyTableShapeCell("Reg.", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_CENTER_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            cells[COL_LOAD].Add(0, new CyTableShape.CyTableShapeCell("Load", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_CENTER_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            cells[COL_NAME].Add(0, new CyTableShape.CyTableShapeCell("Initial Value", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_CENTER_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));

            for (int i = 1; i <= NUM_REGS; i++)
            {
                // Default text
                cells[COL_IDX].Add(i, new CyTableShape.CyTableShapeCell(string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT, CyUdbShapes.STYLES_DP_REG_NAME, CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));

                // Read-only text cells
                if (IsReadonly(COL_NAME, i))
                {
                    // Locked initial-value cells get the five-entry background and text style
                    // arrays. Entries two, four and five use gray text, so the F0 and F1 values
                    // look disabled.
                    cells[COL_NAME].Add(i, new CyTableShape.CyTableShapeCell(string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT,
                                                                           new[] { CyUdbShapes.STYLE_REG_ACTIVE_DATA, regLoadStyle, CyUdbModel.EditingStlye, regLoadStyle, regLoadStyle },
                                                                           new[] { CyUdbShapes.STYLE_TEXT_BLACK, disabledStyle, CyUdbShapes.STYLE_TEXT_BLACK, disabledStyle, disabledStyle }));
                }
                else
                {
                    cells[COL_NAME].Add(i, new CyTableShape.CyTableShapeCell(string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT, 
                                                                           CyUdbShapes.STYLES_DP_REG_DATA, CyUdbShapes.STYLES_TEXT_WHITE_WITH_HIGHLIGHT));
                }

                // Load cells
                if (IsReadonly(COL_LOAD, i))
                {
                    // Locked load cells use the same five-entry arrays as the locked initial-value
                    // cells, with gray text.
                    cells[COL_LOAD].Add(i, new CyTableShape.CyTableShapeCell(string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_CENTER_FORMAT, 
                                                                           new[] { CyUdbShapes.STYLE_REG_ACTIVE_DATA, regLoadStyle, CyUdbModel.EditingStlye, regLoadStyle, regLoadStyle }, 
                                                                           new[] { CyUdbShapes.STYLE_TEXT_BLACK, disabledStyle, CyUdbShapes.STYLE_TEXT_BLACK, disabledStyle, disabledStyle }));
                }
                else
                {
                    // Editable load cells keep the same backgrounds and differ only in black text
                    // for entries two, four and five.
                    cells[COL_LOAD].Add(i, new CyTableShape.CyTableShapeCell(string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_CENTER_FORMAT,
                                                                           new[] { CyUdbShapes.STYLE_REG_ACTIVE_DATA, regLoadStyle, CyUdbModel.EditingStlye, regLoadStyle, regLoadStyle },
                                                                           new[] { CyUdbShapes.STYLE_TEXT_BLACK, defaultStyle, CyUdbShapes.STYLE_TEXT_BLACK, defaultStyle, defaultStyle }));
                }
            }

            return cells;
        }

        /// <summary>
        /// Walks every data row from 1 to RowCount - 1 and fills it from the datapath. The two load
        /// strings are reset to null for each row, so a register without a load expression falls
        /// through to "Unused".
        /// </summary>
        public void UpdateRegisters(CyUdbDatapath src)
        {
            for (int row = 1; row < RowCount; row++)
            {
                string loadDisplayText = null;
                string loadExpression = null;
                CyUdbExpr expr;

                switch (row)
                {
                    case REG_ROW_D0:
                        // The initial-value cell shows the expression text, and the evaluated
                        // value's ToString is passed as the second text argument.
                        SetText(COL_NAME, row, src.D0InitValueExpr, src.D0InitValue.ToString());
                        expr = src.D0Load.Expression;
                        if (expr != null)
                        {
                            // A load appears only when D0Load has an expression. For an expression
                            // "en", the cell shows "D0=F0" and the tooltip reads "assign D0=F0
                            // when en".
                            loadDisplayText = "D0=F0";
                            loadExpression = expr.Expression;
                        }
                        break;
                    case REG_ROW_D1:
                        SetText(COL_NAME, row, src.D1InitValueExpr, src.D1InitValue.ToString());
                        expr = src.D1Load.Expression;
                        if (expr != null)
                        {
                            loadDisplayText = "D1=F1";
                            loadExpression = expr.Expression;
                        }
                        break;
                    case REG_ROW_F0:
                        SetText(COL_NAME, row, "Not supported", "Not supported by the datapath.");
                        // F0 shows a load only when it is used as an output. The load text is the
                        // display name of the selected input. If no expression exists,
                        // loadExpression stays null and the tooltip ends after "when".
                        if (src.F0UsedAsOutput)
                        {
                            loadDisplayText = CyBasic.GetEnumDisplayName<CyUdbDpInputItem>(src.F0Load.DpInput);
                            expr = src.F0Load.Expression;
                            if (expr != null)
                            {
                                loadExpression = expr.Expression;
                            }
                        }
                        break;
                    case REG_ROW_F1:
                        SetText(COL_NAME, row, "Not supported", "Not supported by the datapath.");
                        if (src.F1UsedAsOutput)
                        {
                            loadDisplayText = CyBasic.GetEnumDisplayName<CyUdbDpInputItem>(src.F1Load.DpInput);
                            expr = src.F1Load.Expression;
                            if (expr != null)
                            {
                                loadExpression = expr.Expression;
                            }
                        }
                        break;
                    case REG_ROW_A0:
                        // A0 and A1 write their load cell directly, because IsReadonly is true for
                        // them and the common load step below skips them; without this line the
                        // cell would stay empty.
                        SetText(COL_LOAD, row, "Not supported", "Not supported by the datapath.");
                        SetText(COL_NAME, row, src.A0InitValueExpr, src.A0InitValue.ToString());
                        break;
                    case REG_ROW_A1:
                        SetText(COL_LOAD, row, "Not supported", "Not supported by the datapath.");
                        SetText(COL_NAME, row, src.A1InitValueExpr, src.A1InitValue.ToString());
                        break;
                }

                // Only editable load cells reach this step, so it covers D0, D1, F0 and F1 and
                // never overwrites the "Not supported" text of A0 and A1.
                if (!IsReadonly(COL_LOAD, row))
                {
                    if (loadDisplayText != null)
                    {
                        var tooltip = string.Format("assign {0} when {1}", loadDisplayText, loadExpression);
                        SetText(COL_LOAD, row, loadDisplayText, tooltip);
                    }
                    else
                    {
                        SetText(COL_LOAD, row, "Unused", "This register does not use the 'load' feature. This feature requires the use of a datapath input.");
                    }
                }
            }
        }

        /// <summary>
        /// Maps a table row to its register using the same row constants as the layout. The header
        /// row 0 and any row outside 1 to 6 give None.
        /// </summary>
        public CyUdbDatapathRegister GetDatapathRegister(int row)
        {
            switch (row)
            {
                case REG_ROW_D0:
                    return CyUdbDatapathRegister.D0;
                case REG_ROW_D1:
                    return CyUdbDatapathRegister.D1;
                case REG_ROW_F0:
                    return CyUdbDatapathRegister.F0;
                case REG_ROW_F1:
                    return CyUdbDatapathRegister.F1;
                case REG_ROW_A0:
                    return CyUdbDatapathRegister.A0;
                case REG_ROW_A1:
                    return CyUdbDatapathRegister.A1;
                default:
                    return CyUdbDatapathRegister.None;
            }
        }

        string ICyUdbDatapathSubShape.GetConfigureCommandText(int row)
        {
            return "Configure Datapath Registers...";
        }
    }
}
