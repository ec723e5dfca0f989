/*
 * Declares private field-like events on the abstract table view base control for mouse, row-check,
 * cell, column, row-collection, user-edit, context menu, drag and bounds-suspension notifications.
 * Because each is private, only code inside this class can add, remove or raise their handlers.
 * Each one holds its own delegate list and is null until a handler is added.
 */
using System;
using System.Windows.Forms;
using NorleNo.Extensions.Gde;
using CyTableViewContextMenuStripEventArgs = NorleNo.Common.Base.Controls.CyTableViewContextMenuStripEventArgs;
using CyTableViewEditingControlShowingEventArgs = NorleNo.Common.Base.Controls.CyTableViewEditingControlShowingEventArgs;

namespace NorleNo.Toolkit.TableView_v1
{
    public abstract partial class CyTableViewBase : Control
    {
        private event EventHandler<CyTableViewMouseEventArgs> m_mouseUpTable;
        private event EventHandler<CyTableViewMouseEventArgs> m_mouseDownTable;

        /// <summary>
        /// Changing and changed form a pair: the changing event takes cancelable row arguments,
        /// while the changed event takes plain row arguments.
        /// </summary>
        private event EventHandler<CyTableViewCancelableRowEventArgs> m_rowCheckedChanging;
        private event EventHandler<CyTableViewRowEventArgs> m_rowCheckedChanged;
        private event EventHandler m_allowUserToAddRowsChanged;
        private event EventHandler m_allowUserToDeleteRowsChanged;
        private event EventHandler m_alternatingRowsDefaultCellStyleChanged;
        private event EventHandler<CyTableViewCellEventArgs> m_cellMouseEnter;
        private event EventHandler<CyTableViewCellEventArgs> m_cellErrorTextChanged;
        private event EventHandler<CyTableViewCellEventArgs> m_cellMouseLeave;
        private event EventHandler<CyTableViewCellEventArgs> m_cellMouseMove;
        private event EventHandler<CyTableViewCellEventArgs> m_cellValueChanged;
        private event EventHandler<CyTableViewColumnEventArgs> m_columnAdded;
        private event EventHandler<CyTableViewCellEventArgs> m_currentCellChanged;
        /// <summary>
        /// Takes cancelable arguments, unlike the current-cell changed event, which takes cell
        /// arguments.
        /// </summary>
        private event EventHandler<CyTableViewCancelableEventArgs> m_currentCellChanging;
        private event EventHandler m_currentCellDirtyStateChanged;
        private event EventHandler<CyTableViewEditingControlShowingEventArgs> m_editingControlShowing;
        /// <summary>
        /// Added, removed and pre-removed all share the row-collection argument type.
        /// </summary>
        private event EventHandler<CyTableViewRowCollectionEventArgs> m_rowAdded;
        private event EventHandler<CyTableViewRowCollectionEventArgs> m_rowRemoved;
        private event EventHandler<CyTableViewRowCollectionEventArgs> m_rowPreRemoved;


        private event EventHandler<CyTableViewRowEventArgs> m_userAddedRow;
        private event EventHandler<CyTableViewRowEventArgs> m_userDeletedRow;
        /// <summary>
        /// Takes cancelable arguments covering several rows, while the user-added and user-deleted
        /// events take single-row arguments.
        /// </summary>
        private event EventHandler<CyTableViewCancelableRowsEventArgs> m_userDeletingRows;
        private event EventHandler<CyTableViewContextMenuStripEventArgs> m_displayContextMenuStrip;
        private event EventHandler<CyTableViewItemDragEventArgs> m_itemDrag;
        /// <summary>
        /// Changed and changing carry no data beyond plain event arguments.
        /// </summary>
        private event EventHandler m_suspendBoundsUpdatesStateChanged;
        private event EventHandler m_suspendBoundsUpdatesStateChanging;
    }
}
