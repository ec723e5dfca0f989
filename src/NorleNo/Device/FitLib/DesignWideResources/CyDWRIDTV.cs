/*
 * Keeps a string id in each row's Tag so callers can select, add, update, remove, annotate and
 * jump to rows by id rather than by index. Writes go through UpdateOrAddRowInfo, which finds the
 * row by a linear scan and then either refreshes it or creates one through the subclass's
 * CreateRow. Both paths fill cells from a dictionary keyed by column name and then request a
 * re-sort from the base class. While values are written, a flag is raised and any edit open on
 * that row is cancelled and reopened. Double-clicks on row headers or cells become a
 * RowDoubleClicked event carrying the row's id.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    public abstract class CyDWRIDTV : CyDWRTV
    {
        #region Constructor
        protected CyDWRIDTV()
            : base() 
        {
        }
        
        protected CyDWRIDTV(CyTableViewContextMenuDisplayer contextMenuDisplayer)
            : base(contextMenuDisplayer)
        {
        }
        #endregion
        #region Public methods
        #region Generic selection methods
        /// <summary>
        /// Selects the row associated with the given id
        /// </summary>
        /// <param name="id">If no row is found with the given id, no selection is made</param>
        public void SetSelectedId(string id)
        {
            // An unknown id leaves the current selection untouched.
            CyTableViewRow row = GetAssociatedRow(id);
            if (null != row)
            {
                Selection.SelectedItem = row;
            }
        }
        public string GetSelectedId()
        {
            if (null != Selection.SelectedItem)
            {
                // The id is read back from the row's Tag; with no selected item the result is
                // null.
                return GetAssociatedId(Selection.SelectedItem);
            }
            return null;
        }
        /// <summary>
        /// Lazy iterator: the selection is read at each enumeration, not when the method is called.
        /// </summary>
        public IEnumerable<string> GetSelectedIds()
        {
            if (Selection.SelectedItems != null)
            {
                foreach (CyTableViewRow row in Selection.SelectedItems)
                {
                    yield return GetAssociatedId(row);
                }
            }
        }
        
        /// <summary>
        /// Follows the current Rows order, so the result reflects the latest sort.
        /// </summary>
        public IEnumerable<string> GetIdsInRowOrder()
        {
        	foreach (CyTableViewRow row in Rows)
        	{
        		yield return GetAssociatedId(row);
        	}
        }
        #endregion
        #endregion

        #region Add, Remove and Update row info methods
        /// <summary>
        /// True only while UpdateRowInfo is assigning cell values, which lets subclasses tell
        /// code-driven changes from user edits.
        /// </summary>
        protected bool ProgramaticallyUpdatingValues 
        {
        	get { return m_updating; }
        }
        
        protected virtual string GetAssociatedId(CyTableViewRow row)
        {
            if (null != row)
            {
                return (string) row.Tag;
            }
            return null;
        }
        
        /// <summary>
        /// The first row whose Tag equals id by string value wins, so with duplicate ids later rows
        /// are never found; a null id matches a row whose Tag is null.
        /// </summary>
        protected virtual CyTableViewRow GetAssociatedRow(string id)
        {
            foreach (CyTableViewRow row in GetAllRows())
            {
                if ((string)row.Tag == id)
                {
                    return row;
                }
            }
            return null;
        }
        
        private void AddRowInfo(string id, Dictionary<string, object> info)
        {
            CyTableViewRow row = CreateRow();
        	// The Tag is set before the row is filled so the row can already be found by id.
        	row.Tag = id;
            Rows.Add(row);
            UpdateRowInfo(row, info);
        }

        protected virtual void UpdateRowInfo(CyTableViewRow row, Dictionary<string, object> info)
        {
        	m_updating = true;
        	// An edit is cancelled only when the cell being edited belongs to the row being
        	// updated, and only if a subclass has not cleared CancelEditOnUpdate.
        	bool wasInEditMode = (CancelEditOnUpdate && IsCurrentCellInEditMode && (CurrentCell.OwningRow == row));
        	if (wasInEditMode)
        	{
        		CancelEdit();
        	}
        	foreach (CyTableViewColumn col in Columns)
            {
        		// Columns missing from info keep their values, and keys matching no column are
        		// ignored.
        		if (info.ContainsKey(col.Name))
        		{
        			row.Cells[col.Index].Value = info[col.Name];
        		}
            }
        	if (wasInEditMode)
        	{
        		// Reopens the editor on the same cell once the new values are in place.
        		BeginEdit(true);
        	}
        	m_updating = false;
        	// Called after the flag is cleared; if updates are suspended the sort is only recorded
        	// and runs on ResumeUpdates.
        	UpdateSort();
        }        

        public virtual void RemoveRowInfo(string id)
        {
            // An unknown id is a no-op.
            CyTableViewRow row = GetAssociatedRow(id);
            if (null != row)
            {
                Rows.Remove(row);
            }
        }
        
        public void UpdateOrAddRowInfo(string id, Dictionary<string, object> info)
        {
            CyTableViewRow row = GetAssociatedRow(id);
            if (null != row)
            {
                UpdateRowInfo(row, info);
            }
            else
            {
                AddRowInfo(id, info);
            }
        }

        public virtual void RemoveIdsNotSpecified(IEnumerable<string> ids)
        {
            // Copied once so the caller's sequence is enumerated only once; each Contains is then
            // a linear search.
            List<string> colIds = new List<string>(ids);
            // Ids are gathered first and removed in a second pass, so no row is removed while
            // GetAllRows is still being enumerated.
            List<string> idsToRemove = new List<string>();
            string adID;
            foreach (CyTableViewRow row in GetAllRows())
            {
                adID = GetAssociatedId(row);
                if (!colIds.Contains(adID))
                {
                    idsToRemove.Add(adID);
                }
            }
            foreach (string id in idsToRemove)
            {
                RemoveRowInfo(id);
            }
        }

        /// <summary>
        /// Subclasses build the row with its cells; the id is assigned by the caller afterwards.
        /// </summary>
        protected abstract CyTableViewRow CreateRow();
        #endregion

        #region Cell Error methods
        public void SetCellErrorText(string id, string colName, string errText)
        {
            SetCellCustomText(id, colName, errText, CyTableViewCell.CyErrType.Error);
        }

        public void SetCellWarningText(string id, string colName, string warningText)
        {
            SetCellCustomText(id, colName, warningText, CyTableViewCell.CyErrType.Warning);
        }

        public void SetCellInfoText(string id, string colName, string infoText)
        {
            SetCellCustomText(id, colName, infoText, CyTableViewCell.CyErrType.Info);
        }

        public void SetCellCustomText(string id, string colName, string customText, CyTableViewCell.CyErrType customType)
        {
            // An unknown id is ignored; colName is passed straight to the Columns indexer.
            CyTableViewRow row = GetAssociatedRow(id);
            if (null != row)
            {
                CyTableViewColumn col = Columns[colName];
                row.Cells[col.Index].ErrorType = customType;
                row.Cells[col.Index].ErrorText = customText;
            }
        }
        #endregion
        #region Cell Action Event
        private event EventHandler<CyDWRTVEventArgs> m_rowDoubleClicked;
        private readonly object m_lock = new object();
        /// <summary>
        /// Custom accessors serialize subscribing and unsubscribing on m_lock.
        /// </summary>
        public event EventHandler<CyDWRTVEventArgs> RowDoubleClicked
        {
            add
            {
                lock (m_lock)
                {
                    m_rowDoubleClicked += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_rowDoubleClicked -= value;
                }
            }
        }
        
        protected virtual void OnRowDoubleClicked(CyDWRTVEventArgs e)
        {
            CyBasic.RaiseEvent<CyDWRTVEventArgs>(m_rowDoubleClicked, this, e);
        }

        protected override void OnMouseDoubleClickedTable(CyTableViewMouseEventArgs e)
        {
            // Hits on a row header, its borders or any part of a cell raise RowDoubleClicked;
            // None, TopLeftHeader and any other hit type do not.
            switch (e.Info.Type)
            {
            	case CyTableViewBase.CyHitTestType.RowHeader:
            	case CyTableViewBase.CyHitTestType.RowHeaderRightBorder:
            	case CyTableViewBase.CyHitTestType.RowHeaderBottomBorder:
            	case CyTableViewBase.CyHitTestType.CellContents:
				case CyTableViewBase.CyHitTestType.CellErrorIcon:
				case CyTableViewBase.CyHitTestType.Cell:
            	{
					string id = GetAssociatedId(e.Info.Row);
					if (null != id)
					{
						// The flag is true only when a cell was hit and it is not read-only, so
						// row-header hits always pass false.
						OnRowDoubleClicked(new CyDWRTVEventArgs(id, (e.Info.Cell != null && !e.Info.Cell.Readonly)));
					}
            	}
            		break;
            	case CyTableViewBase.CyHitTestType.None:
            	case CyTableViewBase.CyHitTestType.TopLeftHeader:
            		break;
            }
            // The base handler runs for every hit type, whether or not the event was raised.
            base.OnMouseDoubleClickedTable(e);
        }
        #endregion

        #region GoTo Method
        /// <summary>
        /// Makes the cell the current cell and scrolls to it only if it is not already displayed.
        /// </summary>
        public virtual void GoTo(string id, string colName)
        {
            CyTableViewRow row = GetAssociatedRow(id);
            if (null != row)
            {
                CyTableViewColumn col = Columns[colName];
                CurrentCell = row.Cells[col.Index];
                if (!CurrentCell.Displayed)
                {
                    try
                    {
                        // Scrolling failures are swallowed, leaving the cell current but possibly
                        // off screen.
                        EnsureCurrentCellVisible(CyScrollPosition.None);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        #endregion
        #region Fields
        private bool m_updating = false;
        /// <summary>
        /// Subclasses may set this to false so an open edit stays open while its row is updated.
        /// </summary>
        protected bool CancelEditOnUpdate = true;
        #endregion
    }
}
