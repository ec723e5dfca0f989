/*
 * Base for writers that emit tables to Output. It keeps the ordered column list, exposes it
 * read-only and computes the total table width. Row output, separators, table begin and end, and
 * sub-table handling are left to subclasses. Derived classes can use the sub-table fields to hold
 * a nested writer and the column span it occupies.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public abstract class CyTableWriter
    {
        /// <summary>
        /// The columns that this writer is using.
        /// </summary>
        private List<CyTableColumn> m_columns;
        /// <summary>
        /// The read-only view wraps the same list, so columns added later appear in Columns.
        /// </summary>
        private ReadOnlyCollection<CyTableColumn> m_columnsRo;

        protected CyTableWriter m_subTable;
        protected int m_subTableStartCol;
        protected int m_subTableEndCol;


        public abstract void WriteRowData(IList<string> data, bool isHeader);

        public abstract void WriteRowSeparator();

        public virtual int Indent { get; set; }

        public TextWriter Output { get; set; }

        public virtual string TableType { get; set; }

        public ReadOnlyCollection<CyTableColumn> Columns {
            get {
                return m_columnsRo;
            }
        }

        public int Width {
            get {
                // One position at the start plus one after each column. For example, columns 10
                // and 5 wide give 1 + 11 + 6 = 18.
                int width = 1;
                foreach (CyTableColumn col in Columns) {
                    width += col.Width + 1;
                }
                return width;
            }
        }

        protected CyTableWriter()
        {
            m_columns = new List<CyTableColumn>();
            m_columnsRo = new ReadOnlyCollection<CyTableColumn>(m_columns);
        }

        public virtual void AddColumn(CyTableColumn col) 
        {
            m_columns.Add(col);
        }

        public abstract void BeginTable();

        public abstract void EndTable();

        public abstract CyTableWriter CreateSubTable(TextWriter writer, string type);

        public abstract void InsertSubTable(CyTableWriter subTable, TextReader stream, int startCol, int endCol);
    }
}
