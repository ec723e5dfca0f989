/*
 * Three list-backed collections for a table's rows, columns and cells, each keeping its items'
 * ownership in step with where they are held. Inserting sets an item's owning table (and, for
 * rows, parent row; for cells, owning row and column index) and then notifies the table. Removing
 * a row raises a pre-removed notice while the row is still held, detaches it, then raises the
 * removed notice. Row collections nest through each row's own Rows collection, which RowTravseral
 * walks depth-first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Toolkit.TableView_v1
{
    /// <summary>
    /// The rows of a table, or the child rows of one row. Adding a row gives it the owning table and
    /// parent row; the table is told about every row added or removed.
    /// </summary>
    public class CyTableViewRowCollection : IEnumerable<CyTableViewRow>
    {
        /// <summary>
        /// The order of this list is the sibling order used by GetNextItem, GetPreviousItem and
        /// Sort.
        /// </summary>
        private readonly List<CyTableViewRow> m_rows = new List<CyTableViewRow>();
        private readonly CyTableViewRow m_owningRow;
        /// <summary>
        /// Not readonly because the OwningTable setter replaces it when the whole collection moves
        /// to another table.
        /// </summary>
        private CyTableViewBase m_owningTable;

        public CyTableViewRowCollection(CyTableViewBase owningTable, CyTableViewRow owningRow)
        {
            m_owningTable = owningTable;
            m_owningRow = owningRow;
        }

        public CyTableViewBase OwningTable
        {
            get { return m_owningTable; }
            set
            {
                m_owningTable = value;
                // Only the direct rows are reassigned here, and no added or removed notice is
                // raised for them.
                foreach (CyTableViewRow row in m_rows)
                {
                    row.OwningTable = value;
                }
            }
        }

        public CyTableViewRow OwningRow
        {
            get { return m_owningRow; }
        }

        public int Count
        {
            get { return m_rows.Count; }
        }

        public CyTableViewRow this[int index]
        {
            get { return m_rows[index]; }
        }

        public int IndexOf(CyTableViewRow row)
        {
            return m_rows.IndexOf(row);
        }

        public bool Contains(CyTableViewRow row)
        {
            return m_rows.Contains(row);
        }

        public void Add(CyTableViewRow row)
        {
            // Routed through Insert so ownership and the RowAdded notice are handled in one place.
            Insert(m_rows.Count, row);
        }

        public void AddRange(IEnumerable<CyTableViewRow> rows)
        {
            foreach (CyTableViewRow row in rows)
            {
                Add(row);
            }
        }

        public void Insert(int index, CyTableViewRow row)
        {
            // The row is in the list before ownership is set and the notice raised, so handlers
            // already find it at index.
            m_rows.Insert(index, row);
            row.ParentRow = m_owningRow;
            row.OwningTable = m_owningTable;
            if (m_owningTable != null)
            {
                m_owningTable.RaiseRowAdded(new CyTableViewRowCollectionEventArgs(this, row));
            }
        }

        public bool Remove(CyTableViewRow row)
        {
            int index = m_rows.IndexOf(row);
            // An absent row raises no notices and returns false.
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            CyTableViewRow row = m_rows[index];
            // The same event args object is passed to both the pre-removed and the removed notice.
            CyTableViewRowCollectionEventArgs e = new CyTableViewRowCollectionEventArgs(this, row);
            if (m_owningTable != null)
            {
                // Raised while the row is still in the list and still owned.
                m_owningTable.RaiseRowPreRemoved(e);
            }
            m_rows.RemoveAt(index);
            // The removed notice goes to the table held before the row's owning table and parent
            // row are cleared.
            CyTableViewBase table = m_owningTable;
            row.OwningTable = null;
            row.ParentRow = null;
            if (table != null)
            {
                table.RaiseRowRemoved(e);
            }
        }

        public void Clear()
        {
            if (m_owningTable != null)
            {
                // Bounds updates are held for the whole loop, so removing n rows does not cause n
                // bounds passes; the finally block resumes them even if a handler throws.
                m_owningTable.SuspendBoundsUpdates();
            }
            try
            {
                // Walks from the end so each RemoveAt takes the last item; with 3 rows it removes
                // index 2, then 1, then 0, and no index shifts under the loop.
                for (int i = m_rows.Count - 1; i >= 0; i--)
                {
                    RemoveAt(i);
                }
            }
            finally
            {
                if (m_owningTable != null)
                {
                    m_owningTable.ResumeBoundsUpdates();
                }
            }
        }

        public IEnumerable<CyTableViewRow> GetItems()
        {
            // Returns a copy, so callers may add or remove rows while iterating the result.
            return m_rows.ToArray();
        }

        /// <summary>The sibling after row, or null.</summary>
        public CyTableViewRow GetNextItem(CyTableViewRow row)
        {
            int index = m_rows.IndexOf(row);
            // With 3 rows, the row at index 2 gives 2 + 1 < 3 false, so null; a row not in the
            // list gives index -1, also null.
            return (index >= 0 && index + 1 < m_rows.Count) ? m_rows[index + 1] : null;
        }

        /// <summary>The sibling before row, or null.</summary>
        public CyTableViewRow GetPreviousItem(CyTableViewRow row)
        {
            int index = m_rows.IndexOf(row);
            // Index 0 (first row) and -1 (not found) both give null.
            return index > 0 ? m_rows[index - 1] : null;
        }

        /// <summary>Sorts the rows; rows that compare equal keep their order.</summary>
        public void Sort(Comparison<CyTableViewRow> comparison)
        {
            // Each row is paired with its current position, because List.Sort alone does not keep
            // equal items in order.
            List<KeyValuePair<int, CyTableViewRow>> keyed = new List<KeyValuePair<int, CyTableViewRow>>();
            for (int i = 0; i < m_rows.Count; i++)
            {
                keyed.Add(new KeyValuePair<int, CyTableViewRow>(i, m_rows[i]));
            }
            keyed.Sort((a, b) =>
            {
                int c = comparison(a.Value, b.Value);
                // When rows A at 0 and B at 1 compare equal, the tie is broken by 0 versus 1, so A
                // stays ahead of B.
                return c != 0 ? c : a.Key.CompareTo(b.Key);
            });
            for (int i = 0; i < keyed.Count; i++)
            {
                // Only the order changes; no notices are raised and ownership is untouched.
                m_rows[i] = keyed[i].Value;
            }
        }

        /// <summary>Every row of the collection and of their child rows, parents before children.</summary>
        public static IEnumerable<CyTableViewRow> RowTravseral(CyTableViewRowCollection rows)
        {
            // Iterates a snapshot of each level, and recursion depth equals the nesting depth of
            // the rows.
            foreach (CyTableViewRow row in rows.GetItems())
            {
                yield return row;
                foreach (CyTableViewRow child in RowTravseral(row.Rows))
                {
                    yield return child;
                }
            }
        }

        public IEnumerator<CyTableViewRow> GetEnumerator()
        {
            // A live enumerator over the list, so changing the collection while enumerating it
            // throws InvalidOperationException.
            return m_rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The columns of a table.</summary>
    public class CyTableViewColumnCollection : IEnumerable<CyTableViewColumn>
    {
        private readonly List<CyTableViewColumn> m_columns = new List<CyTableViewColumn>();
        private readonly CyTableViewBase m_owningTable;

        public CyTableViewColumnCollection(CyTableViewBase owningTable)
        {
            m_owningTable = owningTable;
        }

        public int Count
        {
            get { return m_columns.Count; }
        }

        public CyTableViewColumn this[int index]
        {
            get { return m_columns[index]; }
        }

        public CyTableViewColumn this[string name]
        {
            // Linear search returning the first column whose Name matches, or null when none does.
            get { return m_columns.Find(c => c.Name == name); }
        }

        public int IndexOf(CyTableViewColumn column)
        {
            return m_columns.IndexOf(column);
        }

        /// <summary>Adds the column at the end and returns its index.</summary>
        public int Add(CyTableViewColumn column)
        {
            Insert(m_columns.Count, column);
            // Valid because Insert appended at the end, so the new column is the last one.
            return m_columns.Count - 1;
        }

        public void AddRange(params CyTableViewColumn[] columns)
        {
            foreach (CyTableViewColumn column in columns)
            {
                Add(column);
            }
        }

        public void Insert(int index, CyTableViewColumn column)
        {
            m_columns.Insert(index, column);
            column.OwningTable = m_owningTable;
            // Called without a null check, so this collection needs a non-null owning table.
            m_owningTable.OnColumnAdded(new CyTableViewColumnEventArgs(column));
        }

        public void Remove(CyTableViewColumn column)
        {
            // Ownership is cleared and the table notified only when the column was actually in the
            // list.
            if (m_columns.Remove(column))
            {
                column.OwningTable = null;
                m_owningTable.OnColumnRemoved(new CyTableViewColumnCollectionEventArgs(this, column));
            }
        }

        public void RemoveAt(int index)
        {
            Remove(m_columns[index]);
        }

        public void Clear()
        {
            // Removes from the end so indexes stay valid while the list shrinks.
            for (int i = m_columns.Count - 1; i >= 0; i--)
            {
                RemoveAt(i);
            }
        }

        public IEnumerator<CyTableViewColumn> GetEnumerator()
        {
            return m_columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The cells of a row; a cell's column index is its place in the row.</summary>
    public class CyTableViewCellCollection : IEnumerable<CyTableViewCell>
    {
        private readonly List<CyTableViewCell> m_cells = new List<CyTableViewCell>();
        private readonly CyTableViewRow m_owningRow;
        private CyTableViewBase m_owningTable;

        public CyTableViewCellCollection(CyTableViewBase owningTable, CyTableViewRow owningRow)
        {
            m_owningTable = owningTable;
            m_owningRow = owningRow;
        }

        public CyTableViewBase OwningTable
        {
            get { return m_owningTable; }
            set
            {
                m_owningTable = value;
                foreach (CyTableViewCell cell in m_cells)
                {
                    cell.OwningTable = value;
                }
            }
        }

        public int Count
        {
            get { return m_cells.Count; }
        }

        public CyTableViewCell this[int index]
        {
            get { return m_cells[index]; }
        }

        public int IndexOf(CyTableViewCell cell)
        {
            return m_cells.IndexOf(cell);
        }

        public void Add(CyTableViewCell cell)
        {
            cell.OwningRow = m_owningRow;
            // Taken from the count before appending, so the first cell gets 0 and the second 1;
            // cells are only ever appended here, which keeps each index equal to the cell's
            // position.
            cell.ColumnIndex = m_cells.Count;
            cell.OwningTable = m_owningTable;
            m_cells.Add(cell);
            if (m_owningTable != null)
            {
                // All bounds are recomputed after every single add, so AddRange of n cells
                // recomputes them n times.
                m_owningTable.UpdateAllBounds();
            }
        }

        public void AddRange(params CyTableViewCell[] cells)
        {
            foreach (CyTableViewCell cell in cells)
            {
                Add(cell);
            }
        }

        public IEnumerator<CyTableViewCell> GetEnumerator()
        {
            return m_cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
