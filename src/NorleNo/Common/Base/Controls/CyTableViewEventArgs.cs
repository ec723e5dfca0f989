/*
 * Defines the argument objects a table view hands to its event handlers, each carrying the row,
 * rows, column, cell, collection, editing control or hit-test result that the event concerns.
 * Apart from Cancel, values are fixed at construction, except in the context-menu arguments, whose
 * menu, screen location and drop-down direction a handler can overwrite. Types derived from
 * CancelEventArgs let a handler set Cancel, which starts false, to veto the pending action. The
 * mouse variant derives from MouseEventArgs, so button, click count, position and wheel delta
 * travel with the hit-test result.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{

    /// <summary>
    /// Carries a hit-test result for events that need no mouse data; the info is stored as given,
    /// with no null check.
    /// </summary>
    public class CyTableViewEventArgs : EventArgs
    {
        private CyTableViewBase.CyHitTestInfo m_info;

        public CyTableViewBase.CyHitTestInfo Info
        {
            get { return m_info;  }
        }

        public CyTableViewEventArgs( CyTableViewBase.CyHitTestInfo info )
        {
            m_info = info;
        }
    }

    public class CyTableViewMouseEventArgs : MouseEventArgs
    {
        private CyTableViewBase.CyHitTestInfo m_info;

        public CyTableViewBase.CyHitTestInfo Info
        {
            get { return m_info; }
        }

        /// <summary>
        /// Button, clicks, x, y and delta go unchanged to MouseEventArgs; no coordinate conversion
        /// happens here.
        /// </summary>
        public CyTableViewMouseEventArgs(CyTableViewBase.CyHitTestInfo info, MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta)
        {
            m_info = info;
        }
    }

    public class CyTableViewContextMenuStripEventArgs : EventArgs
    {

        public ContextMenuStrip ContextMenuStrip { get; set; }
        public Point ScreenLocation { get; set; }
        public ToolStripDropDownDirection DropDownDirection { get; set; }

        public CyTableViewContextMenuStripEventArgs( ContextMenuStrip contextMenuStrip, Point screenLoc )
        {
            this.ContextMenuStrip = contextMenuStrip;
            this.ScreenLocation = screenLoc;
            // Default leaves drop-down placement to the ToolStrip unless a handler sets another
            // direction.
            this.DropDownDirection = System.Windows.Forms.ToolStripDropDownDirection.Default; 
        }
    }

    public class CyTableViewColumnEventArgs : EventArgs
    {
        private CyTableViewColumn m_column;

        public CyTableViewColumn Column
        {
            get { return m_column; }
        }

        public CyTableViewColumnEventArgs(CyTableViewColumn column)
        {
            m_column = column;
        }
    }

    public class CyTableViewCancelableColumnEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The private setter means a handler can change only Cancel, not which column the event
        /// names.
        /// </summary>
        public CyTableViewColumn Column { get; private set; }

        public CyTableViewCancelableColumnEventArgs(CyTableViewColumn column)
        {
            this.Column = column;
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

    public class CyTableViewRowsEventArgs : EventArgs
    {
        private IEnumerable<CyTableViewRow> m_rows;

        public IEnumerable<CyTableViewRow> Rows
        {
            get { return m_rows;  }
        }

        public CyTableViewRowsEventArgs(IEnumerable<CyTableViewRow> rows)
        {
            // Copies the sequence into a new list, so later changes to the caller's collection do
            // not show in Rows and a lazy query is enumerated once, here; a null rows throws
            // ArgumentNullException.
            m_rows = new List<CyTableViewRow>(rows);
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

        public Int32 Count { get; private set; }

        /// <summary>
        /// Unlike the non-cancelable rows arguments, the sequence is kept by reference, not copied,
        /// and Count is not checked against it; the two agree only if the caller passes matching
        /// values.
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

    public class CyTableViewContextualCellEventArgs : CyTableViewCellEventArgs
    {
        private readonly CyTableViewBase.CyHitTestInfo m_hitTestInfo;

        public CyTableViewContextualCellEventArgs(CyTableViewBase.CyHitTestInfo hitTestInfo)
            : base(hitTestInfo.Cell)
        {
            m_hitTestInfo = hitTestInfo;
        }

        public CyTableViewBase.CyHitTestInfo HitInfo
        {
            get { return m_hitTestInfo; }
        }
    }

    public class CyTableViewEditingControlShowingEventArgs : EventArgs
    {
        /// <summary>
        /// The private setter lets a handler adjust the editing control's properties but not
        /// replace it with another control.
        /// </summary>
        public Control Control { get; private set; }

        public CyTableViewEditingControlShowingEventArgs(Control editingControl)
        {
            this.Control = editingControl;
        }
    }

    public class CyTableViewCancelableCellEventArgs : CancelEventArgs
    {
        public CyTableViewCell Cell { get; private set; }

        public CyTableViewCancelableCellEventArgs(CyTableViewCell cell)
        {
            this.Cell = cell;
        }
    }

    // cancelable

    public class CyTableViewCancelableEventArgs : CancelEventArgs
    {
        private CyTableViewBase.CyHitTestInfo m_info;

        public CyTableViewBase.CyHitTestInfo Info
        {
            get { return m_info; }
        }

        public CyTableViewCancelableEventArgs(CyTableViewBase.CyHitTestInfo info)
        {
            m_info = info;
        }
    }

    /// <summary>
    /// Reports the mouse button and hit-test result for an item drag; both are set only by the
    /// constructor.
    /// </summary>
    public class CyTableViewItemDragEventArgs : EventArgs
    {
        public MouseButtons Button { get; private set; }

        public CyTableViewBase.CyHitTestInfo Info { get; private set; }

        public CyTableViewItemDragEventArgs(MouseButtons button, CyTableViewBase.CyHitTestInfo info)
        {
            this.Button = button;
            this.Info = info;
        }
    }



}
