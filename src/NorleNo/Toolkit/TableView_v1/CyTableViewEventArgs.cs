/*
 * Event-argument types that carry table-view objects (hit-test info, columns, rows, row
 * collections, cells) from the code raising an event to its handlers. Each constructor stores its
 * arguments in properties with no public setter, so handlers can read them but not replace them.
 * The cancelable types derive from CancelEventArgs, whose Cancel flag starts false and is the only
 * member here a handler can change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace NorleNo.Toolkit.TableView_v1
{

    public class CyTableViewMouseEventArgs : MouseEventArgs
    {
        private CyTableViewBase.CyHitTestInfo m_info;

        /// <summary>
        /// The row selector and the navigator read Info.Type on every click they handle, so Info
        /// must be non-null for the mouse events they receive.
        /// </summary>
        public CyTableViewBase.CyHitTestInfo Info
        {
            get { return m_info; }
        }

        /// <summary>
        /// Mouse data goes to MouseEventArgs unchanged; the hit-test info travels alongside it.
        /// </summary>
        public CyTableViewMouseEventArgs(CyTableViewBase.CyHitTestInfo info, MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta)
        {
            m_info = info;
        }
    }

    public class CyTableViewColumnEventArgs : EventArgs
    {
        private CyTableViewColumn m_column;

        public CyTableViewColumn Column
        {
            get { return m_column; }
        }

        /// <summary>
        /// The column is stored without a null check, so Column returns whatever was passed, null
        /// included.
        /// </summary>
        public CyTableViewColumnEventArgs(CyTableViewColumn column)
        {
            m_column = column;
        }
    }

    public class CyTableViewRowEventArgs : EventArgs
    {
        private CyTableViewRow m_row;

        public CyTableViewRow Row
        {
            get { return m_row;  }
        }

        public CyTableViewRowEventArgs(CyTableViewRow row)
        {
            m_row = row;
        }
    }

    public class CyTableViewCancelableRowEventArgs : CancelEventArgs
    {
        public CyTableViewRow Row { get; private set; }

        public CyTableViewCancelableRowEventArgs(CyTableViewRow row)
        {
            this.Row = row;
        }
    }

    public class CyTableViewCancelableRowsEventArgs : CancelEventArgs
    {
        public IEnumerable<CyTableViewRow> Rows { get; private set; }

        /// <summary>
        /// Stored as given, so handlers can read a size without enumerating Rows, which the
        /// constructor never enumerates either.
        /// </summary>
        public Int32 Count { get; private set; }

        /// <summary>
        /// The sequence is kept as given rather than copied, and Count is never checked against
        /// Rows.
        /// </summary>
        public CyTableViewCancelableRowsEventArgs(IEnumerable<CyTableViewRow> rows, Int32 count)
        {
            this.Rows = rows;
            this.Count = count;
        }
    }

    public class CyTableViewRowCollectionEventArgs : EventArgs
    {
        public CyTableViewRowCollection Collection { get; private set; }

        public CyTableViewRow Row { get; private set; }

        /// <summary>
        /// The navigator's OnRowPreRemoved and OnRowRemoved read only Row, comparing it with the
        /// current cell's row and that row's ancestors.
        /// </summary>
        public CyTableViewRowCollectionEventArgs(CyTableViewRowCollection collection, CyTableViewRow row)
        {
            this.Collection = collection;
            this.Row = row;
        }
    }

    public class CyTableViewColumnCollectionEventArgs : EventArgs
    {
        public CyTableViewColumnCollection Collection { get; private set; }

        public CyTableViewColumn Column { get; private set; }

        public CyTableViewColumnCollectionEventArgs(CyTableViewColumnCollection collection, CyTableViewColumn column)
        {
            this.Collection = collection;
            this.Column = column;
        }
    }

    public class CyTableViewCellEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly, unlike the fields of the other classes, so even code inside this class cannot
        /// reassign the cell after construction.
        /// </summary>
        private readonly CyTableViewCell m_cell;

        public CyTableViewCell Cell
        {
            get { return m_cell; }
        }

        public CyTableViewCellEventArgs(CyTableViewCell cell)
        {
            m_cell = cell;
        }
    }

    // cancelable

    public class CyTableViewCancelableEventArgs : CancelEventArgs
    {
        /// <summary>
        /// In the navigator's SetCurrentCell, the same Info goes to the changing event and, unless
        /// a handler sets Cancel, on to the changed event; when the current cell is being cleared,
        /// it has type None with null column, row and cell.
        /// </summary>
        private CyTableViewBase.CyHitTestInfo m_info;

        public CyTableViewBase.CyHitTestInfo Info
        {
            get { return m_info; }
        }

        /// <summary>
        /// Cancellable counterpart of CyTableViewEventArgs; Cancel starts false.
        /// </summary>
        public CyTableViewCancelableEventArgs(CyTableViewBase.CyHitTestInfo info)
        {
            m_info = info;
        }
    }

    public class CyTableViewItemDragEventArgs : EventArgs
    {
        public MouseButtons Button { get; private set; }

        public CyTableViewBase.CyHitTestInfo Info { get; private set; }

        /// <summary>
        /// Button and Info have private setters, so handlers can read them but not change them.
        /// </summary>
        public CyTableViewItemDragEventArgs(MouseButtons button, CyTableViewBase.CyHitTestInfo info)
        {
            this.Button = button;
            this.Info = info;
        }
    }

}
