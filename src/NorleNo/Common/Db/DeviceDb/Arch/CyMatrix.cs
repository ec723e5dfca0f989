/*
 * Holds a two-dimensional grid of T values whose size is set through Initialize, with accessors
 * that copy out a whole row or read and write one cell.
 */
using System.Diagnostics;

namespace NorleNo.Common.Db.DeviceDb.Arch {
    internal class CyMatrix<T> {
        private int m_rows;
        private int m_cols;
        private T[,] m_data;

        public CyMatrix(int row, int col) {
            m_data = null;
            Initialize(row, col);
        }

        /// <summary>
        /// Replaces the storage with a new default-filled array, so calling it again resizes the
        /// matrix and discards every earlier value.
        /// </summary>
        public void Initialize(int row, int col) {
            m_rows = row;
            m_cols = col;
            m_data = new T[row, col];
        }

        /// <summary>
        /// Both assert methods have empty bodies, and because they are marked Conditional("DEBUG"),
        /// calls to them are left out of builds without DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        public void AssertValidRow(int row) {
        }

        [Conditional("DEBUG")]
        public void AssertValidCol(int col) {
        }

        public int RowCount {
            get { return m_rows; }
        }

        public int ColCount {
            get { return m_cols; }
        }

        /// <summary>
        /// Returns a new array holding a copy of the row, so writing into the result leaves the
        /// matrix unchanged; for example, a 2x3 matrix returns a 3-element array for row 1.
        /// </summary>
        public T[] this[int row] {
            get {
                T[] rowData = new T[m_cols];
                for (int col = 0; col < m_cols; col++) {
                    rowData[col] = m_data[row, col];
                }
                return rowData;
            }
        }

        public T this[int row, int col] {
            get { return ((T)m_data.GetValue(row, col)); }
            set { m_data.SetValue(value, row, col); }
        }

        public T GetAt(int row, int col) { return this[row, col]; }

        public void SetAt(int row, int col, T value) { this[row, col] = value; }
    }
}
