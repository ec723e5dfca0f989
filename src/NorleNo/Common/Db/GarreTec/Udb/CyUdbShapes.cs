/*
 * Holds the drawing resources and two geometry helpers for the table shapes of the UDB model. The
 * float constants give the table's border, row and column sizes. Three colour groups (register,
 * IO, instruction) each get one pen and a name and data brush, with normal and active variants.
 * These are combined into styles and then into five-slot style arrays. Static readonly fields
 * initialize in textual order, so every style sees its pen and brush already built. The arrays
 * take whatever CyUdbModel.EditingStlye holds at the moment this class initializes.
 */
#region Using
using System;
using System.Windows.Forms;

using NorleNo.Common.GdeGfxlib;
using System.Drawing;
using NorleNo.Common.Base;
#endregion

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// The logic for the shapes in
    /// the UDB model.
    /// </summary>
    internal static class CyUdbShapes
    {
        #region Constants
        /// <summary>
        /// Border width shared by the REG, IO and INSTR pens below.
        /// </summary>
        public const float TABLE_BORDER_WIDTH = 1;
        /// <summary>
        /// Table sizes are kept on a grid of 6: the row height, every column width below and the
        /// selection margin are all multiples of 6.
        /// </summary>
        public const float TABLE_ROW_HEIGHT = 12;

        public const float TABLE_ROW_HEADER_PAD = 9;
        /// <summary>
        /// Column widths are grouped by their prefix (DP, CR, SR, SI, C7); the widths are 24, 36,
        /// 42, 60, 66, 78, 84 or 102.
        /// </summary>
        public const float TABLE_COL_IDX_WIDTH = 24;
        public const float TABLE_COL_DP_REG_NAME_WIDTH = 84;
        public const float TABLE_COL_DP_INP_SELECT_WIDTH = 84;
        public const float TABLE_COL_DP_INP_EXPR_WIDTH = 78;
        public const float TABLE_COL_DP_REG_LOAD_WIDTH = 84;
        public const float TABLE_COL_DP_REG_INIT_WIDTH = 78;
        public const float TABLE_COL_DP_OUT_SELECT_WIDTH = 84;
        public const float TABLE_COL_DP_OUT_NAME_WIDTH = 78;
        public const float TABLE_COL_DP_INSTR_ADDR_WIDTH = 36;
        public const float TABLE_COL_DP_HELP_NAME_WIDTH = 36;
        public const float TABLE_COL_CR_NAME_WIDTH = 66;
        public const float TABLE_COL_CR_IV_WIDTH = 36;
        public const float TABLE_COL_CR_MODE_WIDTH = 42;
        public const float TABLE_COL_SR_EXPR_WIDTH = 84;
        public const float TABLE_COL_SR_MODE_WIDTH = 60;
        public const float TABLE_COL_SI_EXPR_WIDTH = 78;
        public const float TABLE_COL_SI_MODE_WIDTH = 60;
        public const float TABLE_COL_SI_MASK_WIDTH = 24;
        public const float TABLE_COL_SI_OUT_WIDTH = 84;
        public const float TABLE_COL_SI_NAME_WIDTH = 102;
        public const float TABLE_COL_C7_NAME_WIDTH = 84;
        public const float TABLE_COL_C7_EXPR_WIDTH = 84;
        #endregion Constants

        /// <summary>
        /// Declared outside the Constants region but is a const like the sizes above.
        /// </summary>
        public const float TABLE_SELECTION_MARGIN = 6;

        #region Shared Methods
        /// <summary>
        /// Apply some geometric transform to scale a shape.
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="size"></param>
        public static void ScaleSingleShapeTo(CyShape shape, SizeF size)
        {
            // Turns the absolute target size into relative factors; a shape 50 wide resized to 100
            // gets scaleWidth 2. A zero width makes this float division give infinity or NaN
            // instead of throwing, which the checks below replace.
            float scaleWidth = size.Width / shape.EditBounds.Width;
            float scaleHeight = size.Height / shape.EditBounds.Height;

            // A zero-sized axis cannot be scaled by a factor, so that axis is left unchanged with
            // a factor of 1.
            if (CyBasic.FloatEquals(shape.EditBounds.Width, 0))
                scaleWidth = 1;

            if (CyBasic.FloatEquals(shape.EditBounds.Height, 0))
                scaleHeight = 1;

            // The current location is passed as the point the scaling is applied at.
            shape.pvt_SingleScaleAt(scaleWidth, scaleHeight, shape.Location);
        }

        /// <summary>
        /// Apply some geometric transform to move a shape.
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="pt"></param>
        public static void MoveSingleShapeTo(CyShape shape, PointF pt)
        {

            // Converts the absolute target point into an offset from the current location, because
            // the shape only offers a relative move.
            PointF delta = CyShape.PointSubtract(pt, shape.Location);
            shape.pvt_SingleMoveBy(delta.X, delta.Y);
        }

        #endregion Shared Methods

        #region Constant Members
        /// <summary>
        /// The pens used to draw the shapes.
        /// </summary>
        public static readonly CyPen REG_PEN = new CyPen(Color.FromArgb(0x43, 0x32, 0x55),
                TABLE_BORDER_WIDTH);
        /// <summary>
        /// The brushes used to draw the shapes.
        /// </summary>
        public static readonly CyBrush REG_NORMAL_NAME_BRUSH = new CySolidBrush(Color.FromArgb(0x80, 0x64, 0xA1));
        /// <summary>
        /// The brush used if shape is highlighted(Active)
        /// </summary>
        public static readonly CyBrush REG_ACTIVE_NAME_BRUSH = new CySolidBrush(Color.FromArgb(0x80, 0x80, 0x64, 0xA1));


        /// <summary>
        /// Each channel is higher than in the name brush (0xB3 vs 0x80, 0xA2 vs 0x64, 0xC7 vs
        /// 0xA1), so data cells draw lighter than name cells. The active brushes use the
        /// four-argument FromArgb with alpha 0x80, giving the same colour at 128 of 255 opacity.
        /// </summary>
        public static readonly CyBrush REG_NORMAL_DATA_BRUSH = new CySolidBrush(Color.FromArgb(0xB3, 0xA2, 0xC7));
        /// <summary>
        /// The brush used if shape is highlighted(Active)
        /// </summary>
        public static readonly CyBrush REG_ACTIVE_DATA_BRUSH = new CySolidBrush(Color.FromArgb(0x80, 0xB3, 0xA2, 0xC7));

        /// <summary>
        /// Fully opaque (alpha 0xFF) with all channels at 0xDC; no style in this class uses it.
        /// </summary>
        public static readonly CyBrush DISABLED_BRUSH = new CySolidBrush(Color.FromArgb(0xFF, 0xDC, 0xDC, 0xDC));

        #endregion Constant Members

        /// <summary>
        /// The pens used to draw the shapes.
        /// </summary>
        public static readonly CyPen IO_PEN = new CyPen(Color.FromArgb(0x38, 0x5D, 0x80),
                TABLE_BORDER_WIDTH);
        /// <summary>
        /// The brushes used to draw the shapes.
        /// </summary>
        public static readonly CyBrush IO_NORMAL_NAME_BRUSH = new CySolidBrush(Color.FromArgb(0x4F, 0x81, 0xBD));
        /// <summary>
        /// The brush used if shape is highlighted(Active)
        /// </summary>
        public static readonly CyBrush IO_ACTIVE_NAME_BRUSH = new CySolidBrush(Color.FromArgb(0x80, 0x4F, 0x81, 0xBD));

        /// <summary>
        /// Same scheme as the register brushes: a lighter data colour, and active variants that
        /// reuse these RGB values at alpha 0x80.
        /// </summary>
        public static readonly CyBrush IO_NORMAL_DATA_BRUSH = new CySolidBrush(Color.FromArgb(0x95, 0xB2, 0xD7));
        /// <summary>
        /// The brush used if shape is highlighted(Active)
        /// </summary>
        public static readonly CyBrush IO_ACTIVE_DATA_BRUSH = new CySolidBrush(Color.FromArgb(0x80, 0x95, 0xB2, 0xD7));
        /// <summary>
        /// The pens used to draw the shapes.
        /// </summary>
        public static readonly CyPen INSTR_PEN = new CyPen(Color.FromArgb(0x4F, 0x62, 0x28),
                TABLE_BORDER_WIDTH);
        /// <summary>
        /// The brushes used to draw the shapes.
        /// </summary>
        public static readonly CyBrush INSTR_NORMAL_NAME_BRUSH = new CySolidBrush(Color.FromArgb(0x77, 0x93, 0x3C));
        /// <summary>
        /// The brush used if shape is highlighted(Active)
        /// </summary>
        public static readonly CyBrush INSTR_ACTIVE_NAME_BRUSH = new CySolidBrush(Color.FromArgb(0x80, 0x77, 0x93, 0x3C));


        /// <summary>
        /// Same scheme again for instruction shapes: a lighter data colour, with active variants at
        /// alpha 0x80.
        /// </summary>
        public static readonly CyBrush INSTR_NORMAL_DATA_BRUSH = new CySolidBrush(Color.FromArgb(0x9B, 0xBB, 0x5A));
        /// <summary>
        /// The brush used if shape is highlighted(Active)
        /// </summary>
        public static readonly CyBrush INSTR_ACTIVE_DATA_BRUSH = new CySolidBrush(Color.FromArgb(0x80, 0x9B, 0xBB, 0x5A));


        #region Styles
        /// <summary>
        /// The cast to CyBrush picks the CyStyle constructor that takes a CyBrush. The text styles
        /// below pass a System.Drawing Brush instead.
        /// </summary>
        public static readonly CyStyle STYLE_NONE = new CyStyle(null, (CyBrush)null);
        /// <summary>
        /// Text styles have no pen, so only the text colour comes from them.
        /// </summary>
        public static readonly CyStyle STYLE_TEXT_BLACK = new CyStyle(null, Brushes.Black);
        /// <summary>
        /// Black at alpha 0xAF (175 of 255), giving a dimmed text colour.
        /// </summary>
        public static readonly CyStyle STYLE_TEXT_GREY = new CyStyle(null, new SolidBrush(Color.FromArgb(0xAF, Color.Black)));
        public static readonly CyStyle STYLE_TEXT_WHITE = new CyStyle(null, Brushes.White);

        /// <summary>
        /// A name style and a data style of the same group share one pen and differ only in fill.
        /// </summary>
        public static readonly CyStyle STYLE_REG_NORMAL_NAME = new CyStyle(REG_PEN, REG_NORMAL_NAME_BRUSH);
        public static readonly CyStyle STYLE_REG_ACTIVE_NAME = new CyStyle(REG_PEN, REG_ACTIVE_NAME_BRUSH);
        public static readonly CyStyle STYLE_REG_NORMAL_DATA = new CyStyle(REG_PEN, REG_NORMAL_DATA_BRUSH);
        public static readonly CyStyle STYLE_REG_ACTIVE_DATA = new CyStyle(REG_PEN, REG_ACTIVE_DATA_BRUSH);
      
        public static readonly CyStyle STYLE_INSTR_NORMAL_NAME = new CyStyle(INSTR_PEN, INSTR_NORMAL_NAME_BRUSH);
        public static readonly CyStyle STYLE_INSTR_ACTIVE_NAME = new CyStyle(INSTR_PEN, INSTR_ACTIVE_NAME_BRUSH);
        public static readonly CyStyle STYLE_INSTR_NORMAL_DATA = new CyStyle(INSTR_PEN, INSTR_NORMAL_DATA_BRUSH);
        public static readonly CyStyle STYLE_INSTR_ACTIVE_DATA = new CyStyle(INSTR_PEN, INSTR_ACTIVE_DATA_BRUSH);

        public static readonly CyStyle STYLE_IO_NORMAL_NAME = new CyStyle(IO_PEN, IO_NORMAL_NAME_BRUSH);
        public static readonly CyStyle STYLE_IO_ACTIVE_NAME = new CyStyle(IO_PEN, IO_ACTIVE_NAME_BRUSH);
        public static readonly CyStyle STYLE_IO_NORMAL_DATA = new CyStyle(IO_PEN, IO_NORMAL_DATA_BRUSH);
        public static readonly CyStyle STYLE_IO_ACTIVE_DATA = new CyStyle(IO_PEN, IO_ACTIVE_DATA_BRUSH);

        /// <summary>
        /// The styles used to draw the shapes.
        /// </summary>
        public static readonly CyStyle[] STYLES_NONE = new CyStyle[] { STYLE_NONE, STYLE_NONE, STYLE_NONE, STYLE_NONE, STYLE_NONE };
        /// <summary>
        /// Each array has exactly five slots, indexed by the same state in every array. Slot 2 is
        /// STYLE_TEXT_BLACK in every text array and CyUdbModel.EditingStlye in every shape array.
        /// Slots 1, 3 and 4 hold the normal look.
        /// </summary>
        public static readonly CyStyle[] STYLES_TEXT_BLACK = new CyStyle[] { STYLE_TEXT_BLACK, STYLE_TEXT_BLACK, STYLE_TEXT_BLACK, STYLE_TEXT_BLACK, STYLE_TEXT_BLACK };
        /// <summary>
        /// Grey in every slot except slot 2, which is black.
        /// </summary>
        public static readonly CyStyle[] STYLES_TEXT_GREY = new CyStyle[] { STYLE_TEXT_GREY, STYLE_TEXT_GREY, STYLE_TEXT_BLACK, STYLE_TEXT_GREY, STYLE_TEXT_GREY };
        // White text with black highlight
        public static readonly CyStyle[] STYLES_TEXT_WHITE_WITH_HIGHLIGHT = new CyStyle[] { STYLE_TEXT_BLACK, STYLE_TEXT_WHITE, STYLE_TEXT_BLACK, STYLE_TEXT_WHITE, STYLE_TEXT_WHITE };
        /// <summary>
        /// Differs from STYLES_TEXT_WHITE_WITH_HIGHLIGHT only in slot 0, which is white here and
        /// black there.
        /// </summary>
        public static readonly CyStyle[] STYLES_TEXT_WHITE = new CyStyle[] { STYLE_TEXT_WHITE, STYLE_TEXT_WHITE, STYLE_TEXT_BLACK, STYLE_TEXT_WHITE, STYLE_TEXT_WHITE };
        /// <summary>
        /// The DP_ and INSTR arrays put the semi-transparent active style in slot 0. The other
        /// shape arrays put the normal style there.
        /// </summary>
        public static readonly CyStyle[] STYLES_DP_REG_DATA = new CyStyle[] { STYLE_REG_ACTIVE_DATA, STYLE_REG_NORMAL_DATA, CyUdbModel.EditingStlye, STYLE_REG_NORMAL_DATA, STYLE_REG_NORMAL_DATA };
        public static readonly CyStyle[] STYLES_DP_REG_NAME = new CyStyle[] { STYLE_REG_ACTIVE_NAME, STYLE_REG_NORMAL_NAME, CyUdbModel.EditingStlye, STYLE_REG_NORMAL_NAME, STYLE_REG_NORMAL_NAME };
        /// <summary>
        /// Identical to STYLES_DP_REG_NAME except that slot 0 holds the normal style. Shapes drawn
        /// with it therefore never show the active fill.
        /// </summary>
        public static readonly CyStyle[] STYLES_REG_NAME = new CyStyle[] { STYLE_REG_NORMAL_NAME, STYLE_REG_NORMAL_NAME, CyUdbModel.EditingStlye, STYLE_REG_NORMAL_NAME, STYLE_REG_NORMAL_NAME };
        public static readonly CyStyle[] STYLES_REG_DATA = new CyStyle[] { STYLE_REG_NORMAL_DATA, STYLE_REG_NORMAL_DATA, CyUdbModel.EditingStlye, STYLE_REG_NORMAL_DATA, STYLE_REG_NORMAL_DATA };
        /// <summary>
        /// Like the DP_ arrays, instruction styles put the active variant in slot 0.
        /// </summary>
        public static readonly CyStyle[] STYLES_INSTR_NAME = new CyStyle[] { STYLE_INSTR_ACTIVE_NAME, STYLE_INSTR_NORMAL_NAME, CyUdbModel.EditingStlye, STYLE_INSTR_NORMAL_NAME, STYLE_INSTR_NORMAL_NAME };
        public static readonly CyStyle[] STYLES_INSTR_DATA = new CyStyle[] { STYLE_INSTR_ACTIVE_DATA, STYLE_INSTR_NORMAL_DATA, CyUdbModel.EditingStlye, STYLE_INSTR_NORMAL_DATA, STYLE_INSTR_NORMAL_DATA };
        public static readonly CyStyle[] STYLES_DP_IO_NAME = new CyStyle[] { STYLE_IO_ACTIVE_NAME, STYLE_IO_NORMAL_NAME, CyUdbModel.EditingStlye, STYLE_IO_NORMAL_NAME, STYLE_IO_NORMAL_NAME };
        public static readonly CyStyle[] STYLES_DP_IO_DATA = new CyStyle[] { STYLE_IO_ACTIVE_DATA, STYLE_IO_NORMAL_DATA, CyUdbModel.EditingStlye, STYLE_IO_NORMAL_DATA, STYLE_IO_NORMAL_DATA };
        /// <summary>
        /// Uses the normal IO style in slot 0, unlike STYLES_DP_IO_NAME.
        /// </summary>
        public static readonly CyStyle[] STYLES_IO_NAME = new CyStyle[] { STYLE_IO_NORMAL_NAME, STYLE_IO_NORMAL_NAME, CyUdbModel.EditingStlye, STYLE_IO_NORMAL_NAME, STYLE_IO_NORMAL_NAME };
        public static readonly CyStyle[] STYLES_IO_DATA = new CyStyle[] { STYLE_IO_NORMAL_DATA, STYLE_IO_NORMAL_DATA, CyUdbModel.EditingStlye, STYLE_IO_NORMAL_DATA, STYLE_IO_NORMAL_DATA };
        #endregion

        #region String Formats
        /// <summary>
        /// Padding takes left, top, right, bottom: 2 units on each side horizontally and none
        /// vertically.
        /// </summary>
        public static readonly Padding TEXT_DATA_PADDING = new Padding(2, 0, 2, 0); 

        /// <summary>
        /// LineAlignment Far places header text against the bottom edge of its cell, while Near
        /// keeps it at the leading edge. These StringFormat objects are single shared instances, so
        /// changing a property alters all text drawn with them.
        /// </summary>
        public static readonly StringFormat TEXT_HEADER_LEFT_FORMAT = new StringFormat()
                {
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Far
                };

        public static readonly StringFormat TEXT_HEADER_CENTER_FORMAT = new StringFormat()
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Far
                };

        /// <summary>
        /// Data text is centred vertically. EllipsisWord cuts overlong text at a word boundary and
        /// adds an ellipsis. LineLimit draws only lines that fit completely, so a partly visible
        /// line is dropped.
        /// </summary>
        public static readonly StringFormat TEXT_DATA_LEFT_FORMAT = new StringFormat()
                {
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Center,
                    Trimming = StringTrimming.EllipsisWord,
                    FormatFlags = StringFormatFlags.LineLimit
                };

        /// <summary>
        /// Same trimming and line rules as TEXT_DATA_LEFT_FORMAT, but with the text centred
        /// horizontally.
        /// </summary>
        public static readonly StringFormat TEXT_DATA_CENTER_FORMAT = new StringFormat()
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center,
                    Trimming = StringTrimming.EllipsisWord,
                    FormatFlags = StringFormatFlags.LineLimit
                };
        #endregion
    }

}
