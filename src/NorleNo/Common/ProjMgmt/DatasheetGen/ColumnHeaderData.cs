/*
 * Holds one column's header text and an optional width that the table generator uses in place of
 * the width it computes.
 */
namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    public class ColumnHeaderData
    {
        /// <summary>
        /// Marks a column with no explicit width, so the computed width is kept; the one-argument
        /// constructor sets it.
        /// </summary>
        public const int NO_WIDTH_SPECIFIED = -1;

        string m_colHeader;
        int m_colWidth;

        public ColumnHeaderData(string _colHeader)
        {
            m_colHeader = _colHeader;
            m_colWidth = NO_WIDTH_SPECIFIED;
        }

        public ColumnHeaderData(string _colHeader, int _width)
        {
            m_colHeader = _colHeader;
            m_colWidth = _width;
        }

        public int ColumnWidth
        {
            get { return m_colWidth; }
        }

        public string ColumnTitle
        {
            get { return m_colHeader; }
        }
    }
}
