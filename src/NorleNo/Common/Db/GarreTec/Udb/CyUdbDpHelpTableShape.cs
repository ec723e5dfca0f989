/*
 * Builds a fixed, non-editable help table that sits directly below a datapath instruction table
 * and shares its left edge and width. The public constructor gathers column widths, row heights
 * and a prebuilt cell grid from static helpers and hands them all to the base table constructor.
 * The grid holds four rows of short labels with grey descriptive text. The archiver constructor
 * only passes its argument to the base class, since this class keeps no fields of its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    [Guid("85754155-461d-4d12-bdce-f0faaee13792"), CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyUdbDpHelpTableShape : ValleRixTableShape
    {
        #region Constants

        // Colum Constants
        private const int COLUMN_NAME = 0;
        private const int COLUMN_DESC = 1;

        #endregion

        #region Constructors

        protected CyUdbDpHelpTableShape(CyArchiver ar) : base(ar)
        {
        }

        /// <summary>
        /// The table starts at the instruction shape's left edge, 6 units below its bottom edge.
        /// The helpers are static because their results must exist before the base constructor
        /// runs, and instance members cannot be used in that call.
        /// </summary>
        public CyUdbDpHelpTableShape(CyUdbDpInstrTableShape instrShape) : base(instrShape.EditBounds.Left, instrShape.EditBounds.Bottom + 6,CreateColumns(instrShape), CreateRows(), CreateCells())
        {
        }

        #endregion

        #region Misc Functions

        // creates the column headers
        private static IEnumerable<CyTableShapeColumnInfo> CreateColumns(CyUdbDpInstrTableShape instrShape)
        {
            // The name column is fixed at 36 wide and the description column takes the rest, so
            // together they match the instruction shape's width. For example, a width of 200 gives
            // columns of 36 and 164.
            yield return new CyTableShapeColumnInfo(36, 0);
            yield return new CyTableShapeColumnInfo(instrShape.EditBounds.Width - 36, 0);
        }

        // creates the rows for the table shape
        private static IEnumerable<CyTableShapeRowInfo> CreateRows()
        {
            // There is one row of height 18 for each of the four entries built in CreateCells, and
            // each row's position matches the inner dictionary key used there.
            yield return new CyTableShapeRowInfo(18, 0);
            yield return new CyTableShapeRowInfo(18, 0);
            yield return new CyTableShapeRowInfo(18, 0);
            yield return new CyTableShapeRowInfo(18, 0);
        }

        //creates the cells
        private static Dictionary<int, Dictionary<int, CyTableShapeCell>> CreateCells()
        {
            // The outer key is the column and the inner key is the row, so each label and its
            // description share a row key.
            Dictionary<int, Dictionary<int, CyTableShapeCell>> cells = new Dictionary<int, Dictionary<int, CyTableShapeCell>>();
            cells[COLUMN_NAME] = new Dictionary<int, CyTableShapeCell>();
            cells[COLUMN_DESC] = new Dictionary<int, CyTableShapeCell>();
            // The same font and format objects are passed to all eight cells.
            Font l_defFont =  new Font(Control.DefaultFont.FontFamily, 6f);
            StringFormat l_defSF = new StringFormat();
            l_defSF.Alignment = StringAlignment.Near;
            l_defSF.LineAlignment = StringAlignment.Near;
           
            cells[COLUMN_NAME].Add(0, new CyTableShapeCell("In.", l_defFont, l_defSF, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_GREY));
            cells[COLUMN_DESC].Add(0, new CyTableShapeCell("Datapath inputs: 6 signals that control datapath instruction selection, shift in, and register loads.", l_defFont, l_defSF, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_GREY));
            cells[COLUMN_NAME].Add(1, new CyTableShapeCell("Reg.", l_defFont, l_defSF, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_GREY));
            cells[COLUMN_DESC].Add(1, new CyTableShapeCell("Datapath registers: 2 accumulators, 2 data registers, and 2 FIFOs.", l_defFont, l_defSF, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_GREY));
            cells[COLUMN_NAME].Add(2, new CyTableShapeCell("Out.", l_defFont, l_defSF, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_GREY));
            cells[COLUMN_DESC].Add(2, new CyTableShapeCell("Datapath outputs: 6 signals that provide access to signals from the datapath to the rest of the component.", l_defFont, l_defSF, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_GREY));
            cells[COLUMN_NAME].Add(3, new CyTableShapeCell("Instructions", l_defFont, l_defSF, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_GREY));
            cells[COLUMN_DESC].Add(3, new CyTableShapeCell("Datapaths support up to 8 pre-configured instructions, like addition and subtraction.", l_defFont, l_defSF, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_GREY));

            return cells;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool CanEditLocally
        {
            get
            {
                return false;
            }
        }

        #endregion
    }

}
