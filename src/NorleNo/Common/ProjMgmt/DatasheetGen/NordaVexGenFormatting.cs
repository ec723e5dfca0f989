/*
 * Collects the constants that lay out the generated datasheet: font names and sizes, spacings,
 * indents and tab stops, the table header colour and border width, and a rounding digit count.
 * Length values are strings with a "cm" unit, while the font sizes and paragraph spacings are
 * plain numbers.
 */
using System;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    internal class NordaVexGenFormatting
    {
        #region Paragraph Spacers

        public const string PARAGRAPH_SPACER = "0.5cm";

        #endregion


        #region Double Rounding

        public const int DOUBLE_ROUNDING_DIGIT_LENGTH = 3;

        #endregion

        #region Text Formats and Colors

        /// <summary>
        /// A static field, not a const, because Color is a struct; assigning a new value here
        /// changes the colour everywhere it is read afterwards.
        /// </summary>
        public static Color TABLE_COLUMN_HEADER_BACKGROUND = Colors.LightGray;
        public const string NORMAL_TEXT_FONT_NAME = "Arial"; // To be usable either with MigraDoc Graphics or GDI+
        public const string TITLE_PAGE_FONT_NAME = "Arial"; // To be usable either with MigraDoc Graphics or GDI+

        public const Int32 TITLE_PAGE_LARGE_FONT_SIZE = 22;
        public const Int32 TITLE_PAGE_SMALL_FONT_SIZE = 10;
        public const Int32 TITLE_PAGE_ADDR_LINE_FONT_SIZE = 11;
        public const Int32 TITLE_PAGE_DOCINFO_LINE_FONT_SIZE = 12;
        public const Int32 CHAPTER_HEADING_FONT_SIZE = 14;
        public const Int32 SECTION_HEADING_FONT_SIZE = 12;
        public const Int32 SUBSECTION_HEADING_FONT_SIZE = 10;
        public const Int32 NORMAL_TEXT_FONT_SIZE = 10;
        public const Int32 COPYRIGHTS_PAGE_FONT_SIZE = 9;
        public const Int32 COPYRIGHTS_PAGE_PARA_SPACE_BEFORE = 5;
        public const Int32 COPYRIGHTS_PAGE_PARA_SPACE_AFTER = 5;
        public const Int32 TOC_HEADING_FONT_SIZE = 14;
        public const Int32 TOC_HEADING_SPACE_AFTER = 24;

        #endregion

        #region Margin Tab definitions

        /// <summary>
        /// Level 2 entries sit twice as deep as level 1, and the rightmost stop lines up with
        /// HEADER_FOOTER_RIGHTMOST_TAB_STOP.
        /// </summary>
        public const string TOC_LEVEL1_INDENT = "0.75cm";
        public const string TOC_LEVEL2_INDENT = "1.5cm";
        public const string TOC_RIGHTMOST_TAB_STOP = "16.0cm";

        /// <summary>
        /// The middle stop is half the rightmost one, 8.0cm of 16.0cm.
        /// </summary>
        public const string HEADER_FOOTER_MIDDLE_TAB_STOP = "8.0cm";
        public const string HEADER_FOOTER_RIGHTMOST_TAB_STOP = "16.0cm";

        // Since we're using left-aligned formatting of bullet lists first line of text follows the bullet directly, all other lines inset a little bit on the left
        public const string BULLET_LIST_LEVEL1_INDENT = "1.0cm";
        /// <summary>
        /// Each level adds 0.5cm of indent.
        /// </summary>
        public const string BULLET_LIST_LEVEL2_INDENT = "1.5cm";
        public const string BULLET_LIST_LEVEL3_INDENT = "2.0cm";
        /// <summary>
        /// Used with a level indent, this negative first-line value puts the bullet 0.5cm left of
        /// the wrapped lines: level 1 starts its first line at 0.5cm and later lines at 1.0cm, and
        /// level 2 at 1.0cm and 1.5cm.
        /// </summary>
        public const string BULLET_LIST_FIRST_LINE_INDENT = "-0.5cm";
 
        #endregion

        #region Element Spacing

        public const int PARAGRAPH_MEDIUM_SPACING = 6;
        public const int PARAGRAPH_SMALL_SPACING = 3;
        public const int PARAGRAPH_VERY_SMALL_SPACING = 2;
        public const int PARAGRAPH_UNDERSCORE_SPACING = 1;
        public const double TABLE_BORDER_WIDTH = 0.5;

        #endregion

    }
}
