/*
 * Shows one row per signal segment of a pin model, with columns for an assignment-state image, the
 * signal name, port and pin combo boxes, and a locked check box. Callers push data through
 * UpdateOrAddRowInfo with an info dictionary keyed by the public constants. UpdateRowInfo uses it
 * to set row color, lock state, combo options and the state tooltip, and raises UpdatingInternally
 * while it runs. Typed port and pin text is checked against the model in OnCellValidating before
 * it is accepted. Mouse handlers switch between two pan cursors and track a drag rectangle, so
 * that leaving that rectangle with the left button held raises RowDragStarted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    /// <summary>
    /// Each row's Tag holds its CyContiguousLogicalSegment, and cells are looked up by column name,
    /// so rows should come from CreateRow, whose cells are in the same order as the columns that
    /// SetupColumns adds.
    /// </summary>
    internal class CyPinEditorDGV : CyDWRIDTV
    {
        #region Constructor

        /// <summary>
        /// GetHicon creates native icon handles. They are kept in fields beside the cursors built
        /// from them so that Dispose can destroy them with DestroyIcon.
        /// </summary>
        public CyPinEditorDGV(CyPinModel model, CyTableViewContextMenuDisplayer contextMenuDisplayer)
            : base(contextMenuDisplayer)
        {
            CancelEditOnUpdate = false;
            m_model = model;

            // Monospace font at the default cell size, shared by the signal, port and pin columns;
            // this control creates it and disposes it.
            CellFont = new Font(FontFamily.GenericMonospace, base.DefaultCellStyle.Font.Size);

            Dock = DockStyle.Fill;

            m_cursorImagePtr = ralrilor.PanImage.GetHicon();
            m_panCursor = new Cursor(m_cursorImagePtr);

            m_beginCursorImagePtr = ralrilor.BeginPanImage.GetHicon();
            m_beginPanCursor = new Cursor(m_beginCursorImagePtr);

            RowSizeMode = CyTableViewSizeMode.FixedSize;
            HideSelection = true;

            CurrentCellRequired = false;
        }
        #endregion

        #region Columns

        /// <summary>
        /// The Port and Pin names also serve as keys into the info dictionary read by
        /// UpdateRowInfo, besides naming the columns for cell lookup.
        /// </summary>
        public const string AssignmentStateColName = "State";
        public const string IONameColName = "Signal";
        public const string PortAssignmentColName = "Port";
        public const string PinAssignmentColName = "Pin";
        public const string LockedColName = "Locked";

        /// <summary>
        /// Adds the columns in the order state, signal, port, pin, locked, matching the cell array
        /// in CreateRow. The state column has no header text and sorts with SortByPinGuidance
        /// rather than by cell value.
        /// </summary>
        public override void SetupColumns()
        {
            ColumnHeadersHeight = 40;

            CyTableViewColumn col = new CyTableViewColumn
            {
                Readonly = true,
                DefaultCellStyle = new CyTableViewStyle
                {
                },
                Name = AssignmentStateColName,
                MinWidth = 26,
                SizeMode = CyTableViewSizeMode.FixedSize,
                SortAutomatically = true,
                Comparer = SortByPinGuidance
            };
            Columns.Add(col);

            col = new CyTableViewColumn
            {
                HeaderCell = {ToolTipText = ralrilor.PinEditor_NameTooltip, Text = ralrilor.PinEditor_HeaderText_TerminalName},
                Readonly = true,
                Name = IONameColName,
                SizeMode = CyTableViewSizeMode.FillWithMinSize,
                SortAutomatically = true,
                DefaultCellStyle = new CyTableViewStyle {Font = CellFont}
            };
            Columns.Add(col);

            col = new CyTableViewColumn
            {
                HeaderCell = {ToolTipText = ralrilor.PinEditor_PortTooltip, Text = ralrilor.PinEditor_HeaderText_Port},
                Readonly = false,                 
                Name = PortAssignmentColName,
                MinWidth = 75,
                SizeMode = CyTableViewSizeMode.FixedSize,
                SortAutomatically = true,
                DefaultCellStyle = new CyTableViewStyle {Font = CellFont},
            };
            Columns.Add(col);

            col = new CyTableViewColumn
            {
                HeaderCell = {ToolTipText = ralrilor.PinEditor_PinTooltip, Text = ralrilor.PinEditor_HeaderText_Pin},
                Readonly = false,
                Name = PinAssignmentColName,
                MinWidth = 75,
                SizeMode = CyTableViewSizeMode.FixedSize,
                SortAutomatically = true,
                Comparer = PinNumberComparer,
                DefaultCellStyle = new CyTableViewStyle {Font = CellFont}
            };
            Columns.Add(col);

            col = new CyTableViewColumn
            {
                HeaderCell = {ToolTipText = ralrilor.PinEditor_LockedTooltip, Text = ralrilor.PinEditor_HeaderText_Locked},
                Readonly = false,
                Name = LockedColName,
                SizeMode = CyTableViewSizeMode.FixedSize,
                SortAutomatically = true,
                DefaultCellStyle = new CyTableViewStyle
                                       {
                                           ShowDisabledOnReadonly = true                                               
                                       }
            };
            Columns.Add(col);
        }

        /// <summary>
        /// Ignores the cell values and compares the guidance each row's segment gives for its
        /// current assignment, so sorting the State column follows what its image shows. Both rows
        /// must carry a segment in Tag, because a null Tag fails on the dereference.
        /// </summary>
        private int SortByPinGuidance(CyTableViewCell x, CyTableViewCell y)
        {
            var xSegment = (CyContiguousLogicalSegment)x.OwningRow.Tag;
            var xguide = xSegment.GetGuidanceFor(xSegment.Assignment);

            var ySegment = (CyContiguousLogicalSegment)y.OwningRow.Tag;
            var yguide = ySegment.GetGuidanceFor(ySegment.Assignment);

            return CyGuidedPinData.CompareDisplayValues(xguide, yguide);
        }
        #endregion

        #region Rows

        /// <summary>
        /// Both combo cells share GetItemBackColor but format items with their own converter. Only
        /// the port cell gets an autocomplete source, which UpdateOptions refills whenever the
        /// options change.
        /// </summary>
        protected override CyTableViewRow CreateRow()
        {
            var assignStateCell = new CyTableViewImageCell(false) { DrawMode = CyTableViewImageCell.CyDrawMode.CenterImage };
            var ioNameCell = new CyTableViewTextCell(false);

            var portComboBoxCell = new CyPinComboBox(false, ConvertItemToPortText, GetItemBackColor)
            {
                ErrorIconAlignment = ContentAlignment.MiddleLeft,
                DropDownWidth = 120,
                DisplayStyle = CyTableViewComboBoxDisplayStyle.Text,
                DropDownStyle = ComboBoxStyle.DropDown,                
                AutoCompleteSource = AutoCompleteSource.CustomSource,
                AutoCompleteCustomSource = new AutoCompleteStringCollection(),
                AutoCompleteMode = AutoCompleteMode.Append,
                DisplayMember = "ToStringPort"
            };

            var pinComboBoxCell = new CyPinComboBox(false, ConvertItemToPinNumberText, GetItemBackColor)
            {
                ErrorIconAlignment = ContentAlignment.MiddleLeft,
                DropDownWidth = 120,
                DisplayStyle = CyTableViewComboBoxDisplayStyle.Text,
                DropDownStyle = ComboBoxStyle.DropDown,                                
                DisplayMember = "ToStringPin"
            };

            var lockedAssignmentCell = new CyTableViewCheckBoxCell(false);

            // Cell order here must match the column order from SetupColumns.
            var row = new CyTableViewRow(new CyTableViewCell[]
                                       {
                                           assignStateCell,
                                           ioNameCell,
                                           portComboBoxCell,
                                           pinComboBoxCell,
                                           lockedAssignmentCell,
                                       })
                        {
                            MinHeight = CyTableViewRow.DefaultHeight
                        };

            return row;
        }

        /// <summary>
        /// A null item means no pads are assigned, so it gets the unassigned color instead of the
        /// model's color for those pads.
        /// </summary>
        private Color GetItemBackColor(CyPadCollection item, CyGuidedPinData data)
        {
            if (item != null)
            {
                return CyPinEditor.GetBackColor(m_model, item.Pads);
            }

            return CyPinEditor.UnassignedPinColor;
        }

        /// <summary>
        /// Returns null for a null item rather than the auto-assign placeholder, which
        /// FormatItemText only gives for a non-null item with empty text.
        /// </summary>
        private string ConvertItemToPortText(CyPadCollection item, CyGuidedPinData data)
        {
            if (item != null)
            {
                return FormatItemText(item.VerboseToStringPort, data);
            }
            else
            {
                return null;
            }
        }             

        /// <summary>
        /// Same null rule as ConvertItemToPortText, but uses the verbose pin string.
        /// </summary>
        private string ConvertItemToPinNumberText(CyPadCollection item, CyGuidedPinData data)
        {
            if (item != null)
            {
                return FormatItemText(item.VerboseToStringPin, data);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The preferred check comes first, so a preferred item with empty text shows as "*" alone
        /// and not as the placeholder. For example, preferred "A" gives "*A", non-preferred ""
        /// gives the auto-assign text, and non-preferred "A" stays "A".
        /// </summary>
        private string FormatItemText(string text, CyGuidedPinData data )
        {
            if (data != null && data.IsPreferred)
            {
                return String.Format("*{0}", text);
            }

            if (string.IsNullOrEmpty(text))
            {
                return "<auto-assign during build>";
            }

            return text;
        }

        /// <summary>
        /// The icon handles are unmanaged, so they are destroyed on both the disposing and the
        /// finalizer path. The cursors and the font are managed, so they are disposed only when
        /// disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Common.Base.NativeMethods.DestroyIcon(m_cursorImagePtr);
            Common.Base.NativeMethods.DestroyIcon(m_beginCursorImagePtr);

            if (disposing)
            {
                m_panCursor.Dispose();
                m_beginPanCursor.Dispose();
                CellFont.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Row Information Access

        /// <summary>
        /// True only while UpdateRowInfo runs, so other code can tell cell changes made by these
        /// updates from edits made by the user.
        /// </summary>
        public bool UpdatingInternally
        {
            get { return m_updatingInternally; }
        }

        /// <summary>
        /// Keys this class reads from the info dictionary, along with the Port and Pin column
        /// names. Each must be present, because the dictionary indexer throws on a missing key.
        /// </summary>
        public const string COLOR_INFO = "Color";
        public const string OPTIONS_BY_PORT_INFO = "Legal Pins By Port";
        public const string OPTIONS_BY_PIN_INFO = "Legal Pins By Pin";
        public const string DETAILS_INFO = "Details";

        /// <summary>
        /// The change test compares only the port option list. Its result also decides whether the
        /// pin list is replaced or just refreshed.
        /// </summary>
        protected override void UpdateRowInfo(CyTableViewRow row, Dictionary<string, object> info)
        {
            m_updatingInternally = true;

            var color = (Color)info[COLOR_INFO];

            if (row.DefaultCellStyle == null)
            {
                row.DefaultCellStyle = new CyTableViewStyle();
            }
            row.DefaultCellStyle.BackColor = color;

            // The locked cell becomes read-only when both the Port and Pin entries are null, so a
            // segment with no assignment cannot be locked.
            row.Cells[LockedColName].Readonly = (info[PortAssignmentColName] == null && info[PinAssignmentColName] == null);

            var newPortItems = (IEnumerable<CyPadCollection>)info[OPTIONS_BY_PORT_INFO];
            var newPinItems = (IEnumerable<CyPadCollection>)info[OPTIONS_BY_PIN_INFO];

            // The cell is used without a null check, so the Port column must hold a combo box
            // cell, which CreateRow provides.
            var portAssignCombo = row.Cells[PortAssignmentColName] as CyTableViewComboBoxCell;
            var itemsChanged = ItemsChanged(portAssignCombo.Items, newPortItems);
            UpdateOptions(itemsChanged, portAssignCombo, newPortItems, true);
            
            var pinAssignCombo = row.Cells[PinAssignmentColName] as CyTableViewComboBoxCell;            
            UpdateOptions(itemsChanged, pinAssignCombo, newPinItems, false);

            var details = info[DETAILS_INFO];
            // A null details entry clears the tooltip instead of leaving the previous text.
            row.Cells[AssignmentStateColName].ToolTipText = (details != null) ? details.ToString() : string.Empty;
            
            base.UpdateRowInfo(row, info);

            m_updatingInternally = false;
        }

        /// <summary>
        /// When the options changed and this cell is the one being edited, the edit is cancelled
        /// before the items are swapped. The editor is then reopened with its list dropped down if
        /// it was open, so the user sees the new options in place.
        /// </summary>
        private void UpdateOptions(bool itemsChanged, CyTableViewComboBoxCell cell, IEnumerable<CyPadCollection> newOptions, bool usePortString)
        {
            if (itemsChanged)
            {
                bool dropped = false;
                if (IsCurrentCellInEditMode && CurrentCell == cell)
                {
                    var comboEditor = (ComboBox)EditingControl;
                    dropped = comboEditor.DroppedDown;

                    CancelEdit();
                }

                // Items are replaced in the new order; ItemsChanged depends on that order on the
                // next update.
                cell.Items.Clear();
                cell.Items.AddRange(newOptions);

                // The pin cell has no custom source set in CreateRow, and this null check skips
                // cells without one. Each option adds its port or pin string according to
                // usePortString.
                if (cell.AutoCompleteCustomSource != null)
                {
                    cell.AutoCompleteCustomSource.Clear();
                    foreach (CyPadCollection item in newOptions)
                    {
                        cell.AutoCompleteCustomSource.Add(usePortString ? item.ToStringPort : item.ToStringPin);
                    }                    
                }

                if (dropped)
                {
                    // BeginEdit creates a new editing control, so EditingControl is cast again
                    // here instead of reusing the cancelled one.
                    BeginEdit(true);
                    var comboEditor = (ComboBox)EditingControl;
                    comboEditor.DroppedDown = true;
                }
            }
            else
            {
                // Force a refresh
                cell.ForceItemsRefresh();
            }            
        }

        /// <summary>
        /// Compares in order with Equals. For example, current [a, b] against new [b, a] has equal
        /// counts but differs at index 0, so the result is true. Two empty lists give false.
        /// newItems is enumerated twice, once by Count and once by the loop.
        /// </summary>
        private bool ItemsChanged(List<object> currentItems, IEnumerable<CyPadCollection> newItems)
        {
            int count = newItems.Count();
            if (currentItems.Count != count) 
                return true;

            int i = 0;
            foreach ( var newItem in newItems)
            {
                if (i >= currentItems.Count || !(newItem.Equals(currentItems[i])) )
                    return true;
                i++;
            }

            return false;
        }
        #endregion

        #region Hover Tooltip Override

        /// <summary>
        /// Converts the screen mouse position to client coordinates and forwards the hover to the
        /// base only when the pointer is really inside the cell's client bounds.
        /// </summary>
        protected override void OnCellHover(CyTableViewCell cell)
        {
            Point p = PointToClient(Control.MousePosition);
            if (cell.ClientBounds().Contains(p))
                base.OnCellHover(cell);
        }
        #endregion

        #region Sorting

        /// <summary>
        /// With no sorted column, sorts ascending by signal name and makes the top-left cell
        /// current, in place of the base behavior.
        /// </summary>
        protected override void PerformSort()
        {
            if (SortedColumn == null)                      
            {
                Sort(Columns[IONameColName], CyTableViewSortDirection.Ascending);                
                CurrentCell = this[0, 0];
                return;
            }

            base.PerformSort();
        }
        #endregion

        #region Access

        /// <summary>
        /// Linear scan that matches on segment ID with object.Equals, so a different segment object
        /// with the same ID still finds the row. Rows with a null Tag are skipped, but id itself
        /// must not be null.
        /// </summary>
        protected CyTableViewRow GetAssociatedRow(CyContiguousLogicalSegment id)
        {
            foreach ( CyTableViewRow row in GetAllRows() )
            {
                var cellId = (CyContiguousLogicalSegment)row.Tag;
                if ((cellId != null) &&  object.Equals(id.ID, cellId.ID))
                    return row;
            }

            return null;
        }

        /// <summary>
        /// Returns the first row whose segment display name equals the given text, or null when
        /// none does.
        /// </summary>
        protected override CyTableViewRow GetAssociatedRow(string segmentDisplayName)
        {
            foreach (CyTableViewRow row in GetAllRows())
            {
                var cellId = (CyContiguousLogicalSegment)row.Tag;                
                if ((cellId != null) && cellId.DisplayName == segmentDisplayName)
                    return row;
            }

            return null;
        }
        #endregion

        #region Modifying

        /// <summary>
        /// Tag is set before the row is added, so lookups and comparers that read Tag see the
        /// segment as soon as the row exists.
        /// </summary>
        private void AddRowInfo(CyContiguousLogicalSegment id, Dictionary<String, Object> info)
        {
            var newRow = CreateRow();
            newRow.Tag  = id;

            Rows.Add(newRow);
            UpdateRowInfo(newRow, info);
        }

        /// <summary>
        /// Looks up the row by ID, so a new segment object with the same ID updates the existing
        /// row. Tag is then swapped to the newer object.
        /// </summary>
        public void UpdateOrAddRowInfo(CyContiguousLogicalSegment id, Dictionary<String, Object> info)
        {
            var row = GetAssociatedRow(id);

            if (row != null)
            {
                UpdateRowInfo(row, info);
                row.Tag = id;
            }
            else
            {
                AddRowInfo(id, info);
            }
        }

        /// <summary>
        /// Keeps only rows whose segment ID is found in infos. Every row's Tag must be a segment
        /// here, because the ID is read without a null check.
        /// </summary>
        public void RemoveSignalsNotSpecified(IEnumerable<CyContiguousLogicalSegment> infos)
        {            
            // Need to collect them first then remove
            // Otherwise we are getting invalid enumerations
            var rowsToRemove = new List<CyTableViewRow>();
            foreach ( var row in GetAllRows() )
            {
                var id = (CyContiguousLogicalSegment)row.Tag;

                if (CyContiguousLogicalSegment.Find(id.ID, infos) == null)
                {
                    rowsToRemove.Add(row);
                }
            }

            foreach (var row in rowsToRemove)
            {
                Rows.Remove(row);
            }
        }

        /// <summary>
        /// Matches on the instance GUID path and not on the full ID, so several rows that share the
        /// path are all removed. Rows with a null Tag are skipped.
        /// </summary>
        public override void RemoveRowInfo(string guidpath)
        {
            // Need to collect them first then remove
            // Otherwise we are getting invalid enumerations
            var rowsToRemove = new List<CyTableViewRow>();
            foreach (CyTableViewRow row in GetAllRows())
            {
                var id = (CyContiguousLogicalSegment)row.Tag;

                if (id != null && id.ID.InstGuidPath == guidpath)
                {
                    rowsToRemove.Add(row);
                }
            }

            foreach (var row in rowsToRemove)
            {
                Rows.Remove(row);
            }
        }

        /// <summary>
        /// Compares whole segments with Equals, unlike the ID match in GetAssociatedRow. It makes
        /// the port cell of the first match current and focuses the grid. With no match, the
        /// selection is left as it is.
        /// </summary>
        public void ReplaceSelectedItem(CyContiguousLogicalSegment rowToSelect)
        {            
            foreach (CyTableViewRow row in GetAllRows())
            {
                var id = (CyContiguousLogicalSegment) row.Tag;

                if (Equals(rowToSelect, id))
                {
                    CurrentCell = row.Cells[PortAssignmentColName];

                    Focus();
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the segment's instance GUID path as the row's ID, or null for a null row. A row
        /// with a null Tag fails here.
        /// </summary>
        protected override string GetAssociatedId(CyTableViewRow row)
        {
            if (row != null)
            {
                var id = (CyContiguousLogicalSegment)row.Tag;
                return id.ID.InstGuidPath;
            }
            return null;
        }
        
        #endregion

        #region Validating

        /// <summary>
        /// Text is trimmed before the checks, and empty or null text passes in both columns. Port
        /// text must parse against the model. Pin text is looked up as a pin ID and then expanded
        /// from that starting pin for the row's segment. On failure the message is reported and
        /// Cancel is set. The base validation runs in every case.
        /// </summary>
        protected override void OnCellValidating(CyTableViewCellValidatingEventArgs e)
        {
            var newValue = e.FormattedValue as string;
            if (newValue != null)
                newValue = newValue.Trim();

            if (e.Info.Column.Index == Columns[PortAssignmentColName].Index)            
            {
                if (!String.IsNullOrEmpty(newValue))
                {
                    CyErr err;
                    // Only the error from the parse is used; the collection it builds is
                    // discarded.
                    CyPadCollection.CreateFromPortPinString(m_model, newValue, out err);
                    if (err.IsNotOk)
                    {
                        fit.InvalidPinAssignment(CyApp.CurrentMsgMgr, err.Message);
                        e.Cancel = true;
                    }
                }                
            }
            else if (e.Info.Column.Index == Columns[PinAssignmentColName].Index)
            {                
                if (!String.IsNullOrEmpty(newValue))
                {
                    var pin = m_model.PinPackage.GetPinFromId(newValue);
                    var id = e.Info.Row.Tag as CyContiguousLogicalSegment;
                    var padCollection = CyPadCollection.CreateAssignmentFromStartingPin(id, m_model, pin);

                    if (padCollection == null)
                    {
                        var err = CyPinEditor.GenerateInvalidPinIdMsg(m_model.PinPackage, newValue);
                        fit.InvalidPinAssignment(CyApp.CurrentMsgMgr, err.Message);
                        e.Cancel = true;
                    }                    
                }                
            }

            base.OnCellValidating(e);
        }

        /// <summary>
        /// Null cells sort first, then cells whose value is not a CyPadCollection. Otherwise the
        /// verbose pin strings are compared with the alphanumeric comparer.
        /// </summary>
        private static int PinNumberComparer(CyTableViewCell cell1, CyTableViewCell cell2)
        {
            if (cell1 == null && cell2 == null)
                return 0;
            if (cell1 == null)
                return -1;
            if (cell2 == null)
                return 1;

            var pad1 = cell1.Value as CyPadCollection;
            var pad2 = cell2.Value as CyPadCollection;

            if (pad1 == null && pad2 == null)
                return 0;
            if (pad1 == null)
                return -1;
            if (pad2 == null)
                return 1;

            return CyBasic.CompareAlphaNumericStrings(pad1.VerboseToStringPin, pad2.VerboseToStringPin);                      
        }
        #endregion

        #region Drag Handling

        /// <summary>
        /// Does nothing while Locked, and the base handler is then skipped too. Over the state and
        /// signal cells it shows the begin-pan cursor, hinting that rows can be dragged from there,
        /// while header and editable cells keep the current cursor.
        /// </summary>
        protected override void OnCellMouseEnter(CyTableViewCellEventArgs e)
        {
            if (Locked)
                return;

            if (e.Cell is CyTableViewHeaderCell ||
                e.Cell.ColumnIndex == Columns[PortAssignmentColName].Index ||
                e.Cell.ColumnIndex == Columns[PinAssignmentColName].Index ||
                e.Cell.ColumnIndex == Columns[LockedColName].Index)
            {
                // Do nothing
            }
            else
            {                
                Cursor = m_beginPanCursor;
            }

            base.OnCellMouseEnter(e);
        }

        /// <summary>
        /// Resets to the default cursor even while Locked, so no pan cursor stays after the pointer
        /// leaves a cell.
        /// </summary>
        protected override void OnCellMouseLeave(CyTableViewCellEventArgs e)
        {
            Cursor = Cursors.Default;

            base.OnCellMouseLeave(e);
        }

        /// <summary>
        /// A left press on a state or signal cell switches to the pan cursor, while presses on
        /// headers and editable cells leave the cursor alone.
        /// </summary>
        private void UpdateCursorOnMouseDown(CyTableViewMouseEventArgs e)
        {
            if (Locked)
                return;

            if (e.Button == MouseButtons.Left && e.Info.Cell != null &&
                !(e.Info.Cell is CyTableViewHeaderCell))
            {
                if (e.Info.Cell.ColumnIndex == Columns[PortAssignmentColName].Index ||
                    e.Info.Cell.ColumnIndex == Columns[PinAssignmentColName].Index ||
                    e.Info.Cell.ColumnIndex == Columns[LockedColName].Index)
                {
                    // Do nothing
                }
                else
                {
                    Cursor = m_panCursor;
                }
            }
        }

        /// <summary>
        /// Returns to the begin-pan cursor only if the pan cursor from a press is showing.
        /// </summary>
        private void UpdateCursorOnMouseUp()
        {
            if (Locked)
                return;

            if (Cursor == m_panCursor)
            {
                Cursor = m_beginPanCursor;
            }
        }

        public delegate CyErr IsValidDelegate(CyContiguousLogicalSegment segment, Object value);

        /// <summary>
        /// Backing delegate for RowDragStarted; it is changed only under m_lock.
        /// </summary>
        event EventHandler<CyTableViewRowEventArgs> m_rowDragStarted;

        public event EventHandler<CyTableViewRowEventArgs> RowDragStarted
        {
            add
            {
                lock (m_lock)
                {
                    m_rowDragStarted += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_rowDragStarted -= value;
                }
            }
        }
        protected virtual void OnRowDragStarted(CyTableViewRowEventArgs e)
        {            
            CyBasic.RaiseEvent(m_rowDragStarted, this, e);
        }

        /// <summary>
        /// The empty drag rectangle and index -1 together mean no press is waiting to become a
        /// drag.
        /// </summary>
        readonly object m_lock = new object();        
        RectangleF m_rowDragRect = Rectangle.Empty;
        int m_draggingRowIndex = -1;

        /// <summary>
        /// The cursor is updated first. Then a press with any button on a body cell records its row
        /// index and a rectangle of the system drag size built around the press point by
        /// CyRectangleF.
        /// </summary>
        protected override void OnMouseDownTable(CyTableViewMouseEventArgs e)
        {
            UpdateCursorOnMouseDown(e);

            if (e.Info.Cell != null && !(e.Info.Cell is CyTableViewHeaderCell))
            {
                m_draggingRowIndex = e.Info.Row.Index;
                m_rowDragRect = new CyRectangleF(e.Location, SystemInformation.DragSize.Width, SystemInformation.DragSize.Height).RectangleF;
            }

            base.OnMouseDownTable(e);
        }

        /// <summary>
        /// Releasing the button ends any pending drag, so small moves that stayed inside the
        /// rectangle never raise RowDragStarted.
        /// </summary>
        protected override void OnMouseUpTable(CyTableViewMouseEventArgs e)
        {
            UpdateCursorOnMouseUp();

            m_rowDragRect = Rectangle.Empty;
            m_draggingRowIndex = -1;

            base.OnMouseUpTable(e);
        }

        /// <summary>
        /// Clears pending drag state on focus loss, so a press made before leaving cannot raise a
        /// drag later.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            m_rowDragRect = Rectangle.Empty;
            m_draggingRowIndex = -1;
            base.OnLeave(e);
        }
                
        /// <summary>
        /// Once the pointer leaves the drag rectangle with the left button held, RowDragStarted is
        /// raised for the row recorded at the press and the state is cleared, so one press raises
        /// it at most once. Moves made with another button keep the state pending.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_rowDragRect != Rectangle.Empty && !m_rowDragRect.Contains(e.Location))
            {
                if (e.Button == MouseButtons.Left)
                {
                    OnRowDragStarted(new CyTableViewRowEventArgs(Rows[m_draggingRowIndex]));
                    m_rowDragRect = Rectangle.Empty;
                    m_draggingRowIndex = -1;
                }
            }

            base.OnMouseMove(e);
        }     
        #endregion

        #region Member Variables

        readonly Font CellFont;

        /// <summary>
        /// Set and cleared by UpdateRowInfo and read through UpdatingInternally.
        /// </summary>
        private bool m_updatingInternally;
        private readonly IntPtr m_cursorImagePtr;
        private readonly IntPtr m_beginCursorImagePtr;
        private readonly Cursor m_panCursor;
        private readonly Cursor m_beginPanCursor;
        /// <summary>
        /// The model supplies row colors for combo items, port parsing and the pin package used in
        /// validation.
        /// </summary>
        readonly CyPinModel m_model;
        #endregion
    }
}
