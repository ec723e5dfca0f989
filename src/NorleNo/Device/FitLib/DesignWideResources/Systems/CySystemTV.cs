/*
 * Shows a set of named system settings as an editable tree table, where each entry's DisplayInfo
 * path becomes a chain of read-only group rows that ends in one editable control row. The
 * constructor checks whether any entry has a file sub type, which decides whether a third "Misc"
 * column with a browse button exists, and then builds the columns. RebuildTV clears the table and
 * recreates it, while UpdateTV keeps existing rows, removes rows that no entry's path covers any
 * more, refreshes values and adds rows for new entries. Both set m_updating so their own changes
 * are neither validated nor reported to listeners. User edits go through the row's Validator and
 * are then raised as SystemCellValueChanged with the entry's key, and selecting a row raises
 * SelectedRowChanged with its description.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;


namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    #region System Tree View
    internal class CySystemTV : CyDWRTV
    {
        /// <summary>
        /// A grouping row for one non-final level of a DisplayInfo path; it holds a single
        /// read-only text cell and starts expanded.
        /// </summary>
        private class CySystemControlParentRow : CyTableViewRow
        {
            public CySystemControlParentRow(String displayname)
            {
                // The tag's Name is what RowExsits, IsRowForData and _findExistingRow match on, so
                // every row in this table must carry one.
                CySystemTVRowTag tag = new CySystemTVRowTag();
                tag.Name = displayname;
                this.Tag = tag;

                MinHeight = DefaultHeight;
                Readonly = true;

                Expanded = true;

                CyTableViewTextCell column0 = new CyTableViewTextCell(true, displayname);
                this.Cells.Add(column0);
            }
        }

        /// <summary>
        /// The leaf row for one settings entry. Its cells are added in column order (Option, Value,
        /// then Misc when that column exists), so name lookups like Cells[VALUE_COL_NAME] line up
        /// with the columns built in SetupColumns.
        /// </summary>
        private class CySystemControlChildRow : CyTableViewRow
        {
            /// <summary>
            /// Static, so the folder last picked in any row's file dialog is shared by every row
            /// and every table in the process.
            /// </summary>
            private static String m_lastUsedDirectory;

            private CySystemDataInfo m_data;
            /// <summary>
            /// The dictionary key of the entry, not its display name; it is what
            /// SystemCellValueChanged reports to listeners.
            /// </summary>
            private String m_officialName;

            public CySystemControlChildRow(String officialName, CySystemDataInfo data, String displayName, bool addMiscCell)
            {
                m_officialName = officialName;
                m_data = data;

                CySystemTVRowTag tag = new CySystemTVRowTag();
                tag.Name = displayName;
                this.Tag = tag;

                this.Style = new CyTableViewStyle();
                this.Style.BackColor = Color.FromArgb(255, 255, 192);// highlight color (yellow) for 2nd col

                CyTableViewTextCell option = new CyTableViewTextCell(false, displayName);
                option.ToolTipText = data.Description;
                Cells.Add(option);

                // The kind of value cell follows the data type: a check box for BOOL, a drop-down
                // list for ENUM and plain text for anything else. SetValueCellData and
                // CheckAndUpdateDataEntry rely on the same mapping when they cast the cell back.
                if (data.Type == CyExprKind.BOOL)
                {
                    CyTableViewCheckBoxCell value = new CyTableViewCheckBoxCell(false);
                    // Only the exact string "True" gives a checked box; any other value leaves it
                    // unchecked.
                    value.Checked = data.Value == "True" ? true : false;
                    value.ToolTipText = data.ReadOnlyDescription;
                    Cells.Add(value);
                }
                else if (data.Type == CyExprKind.ENUM)
                {
                    CySystemDataInfoEnum enumData = (CySystemDataInfoEnum)data;

                    CyTableViewComboBoxCell value = new CyTableViewComboBoxCell(false);
                    value.DropDownStyle = ComboBoxStyle.DropDownList;
                    value.DisplayStyle = CyTableViewComboBoxDisplayStyle.Text;
                    foreach (string validVals in enumData.ValidValues)
                    {
                        value.Items.Add(validVals);
                    }
                    value.SelectedItem = data.Value;
                    Cells.Add(value);
                }
                else
                {
                    CyTableViewTextCell value = new CyTableViewTextCell(false);
                    value.Text = data.Value;
                    Cells.Add(value);
                }

                // When the Misc column exists every leaf row needs a cell for it. File-typed
                // entries get a "..." button and all others get an empty read-only text cell.
                if (addMiscCell)
                {
                    CyTableViewCell misc = null;
                    CySystemDataInfo.StrSubTypeFile stringInfo = data.GetFileSubType();
                    if (stringInfo != null)
                    {
                        CyTableViewButtonCell cell = new CyTableViewButtonCell(false);
                        cell.Text = "...";
                        cell.CellStyle = new CyTableViewStyle();
                        cell.CellStyle.Alignment = StringAlignment.Center;

                        cell.ClickedHandler = new CyTableViewButtonClickedDelegate(OpenFileButtonClicked);
                        misc = cell;
                        misc.Readonly = false;
                    }
                    if (misc == null)
                    {
                        misc = new CyTableViewTextCell(false);
                        misc.Readonly = true;
                    }
                    Cells.Add(misc);
                }
            }

            public String Description
            {
                get { return m_data.Description; }
            }

            public CySystemDataValidator Validator
            {
                get { return m_data.Validator; }
            }

            public String OfficialName
            {
                get { return m_officialName; }
            }

            public CySystemDataInfo Data
            {
                get { return m_data; }
            }

            /// <summary>
            /// Writes a new value into the Value cell without rebuilding the row, casting the cell
            /// by the same data-type rule the constructor used to create it.
            /// </summary>
            public void SetValueCellData(String value)
            {
                if (Data.Type == CyExprKind.BOOL)
                {
                    CyTableViewCheckBoxCell cell = Cells[CySystemTV.VALUE_COL_NAME] as CyTableViewCheckBoxCell;
                    cell.Checked = value == "True" ? true : false;
                }
                else if (Data.Type == CyExprKind.ENUM)
                {
                    CyTableViewComboBoxCell cell = Cells[CySystemTV.VALUE_COL_NAME] as CyTableViewComboBoxCell;
                    cell.SelectedItem = value;
                }
                else
                {
                    CyTableViewTextCell cell = Cells[CySystemTV.VALUE_COL_NAME] as CyTableViewTextCell;
                    cell.Text = value;
                }
            }

            #region IOpen File Dialog

            /// <summary>
            /// Lets the user pick a file for a file-typed entry and stores it in the Value text
            /// cell. If the entry's sub type is not a file sub type, the method does nothing.
            /// </summary>
            public void OpenFileButtonClicked(CyTableViewButtonCell cellClicked)
            {
                CySystemDataInfo.StrSubTypeFile subTypeData = m_data.SubTypeData as CySystemDataInfo.StrSubTypeFile;

                if (subTypeData == null)
                {
                    return;
                }

                FileInfo customFile = null;

                using (OpenFileDialog fileDialog = new OpenFileDialog())
                {

                    // initialize default file type filter, title, directory
                    fileDialog.Filter = subTypeData.Filter;


                    //set directory to system's path to the file full path, set to the last used path, and if that doesn't exist set it to the component's directory
                    string fullPath = Data.GetFullPath();
                    // The starting folder is the entry's current full path if there is one, then
                    // the last folder used by any row, and finally the sub type's anchor
                    // directory.
                    fileDialog.InitialDirectory = !string.IsNullOrEmpty(fullPath) ? fullPath : (!string.IsNullOrEmpty(m_lastUsedDirectory) ? m_lastUsedDirectory : subTypeData.AnchorDir);
                    fileDialog.RestoreDirectory = true;

                    // launch common dailog to open file
                    if (fileDialog.ShowDialog(OwningTable) == DialogResult.OK)
                    {
                        customFile = new FileInfo(fileDialog.FileName);
                    }
                }

                // customFile stays null when the dialog is cancelled, so the value is left
                // unchanged.
                if (customFile != null)
                {
                    m_lastUsedDirectory = customFile.DirectoryName;
                    CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;

                    // The chosen absolute path is turned into a persistent form based on the
                    // anchor directory before it is shown, so the cell holds that form and not the
                    // raw dialog path.
                    String filePath = pathUtil.CreatePersistent(customFile.FullName, subTypeData.AnchorDir);

                    CyTableViewTextCell cell = Cells[CySystemTV.VALUE_COL_NAME] as CyTableViewTextCell;
                    cell.Text = filePath;
                }
            }

            #endregion
        }

        /// <summary>
        /// Holds the display name of a row. Every lookup casts Tag to this type with no null check.
        /// </summary>
        private class CySystemTVRowTag
        {
            public String Name { get; set; }
        }

        #region Public Variables

        /// <summary>
        /// These names are used both as column names and as cell indexers on rows.
        /// </summary>
        public const string OPTION_COL_NAME = "Option";
        public const string VALUE_COL_NAME = "Value";
        public const string MISC_COL_NAME = "Misc";
        #endregion

        #region Private Variables

        /// <summary>
        /// Guards the add and remove accessors of both public events.
        /// </summary>
        private readonly Object m_lock = new Object();     // Used to protect events

        private event EventHandler<CySystemTableViewSelectedRowChangedEventArgs> m_selectedRowChanged;

        private event EventHandler<CySystemTableViewCellValueChangedEventArgs> m_cellValueChanged;

        /// <summary>
        /// Set while RebuildTV or UpdateTV is running, so OnCellValidating and OnCellValueChange
        /// skip their work during programmatic changes.
        /// </summary>
        bool m_updating = false;
        /// <summary>
        /// Decided once in the constructor and read by SetupColumns, child row construction and
        /// _updateTV. Later rebuilds do not change it.
        /// </summary>
        private bool m_createMiscColumn;

        #endregion

        #region Public Events

        public event EventHandler<CySystemTableViewSelectedRowChangedEventArgs> SelectedRowChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_selectedRowChanged += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_selectedRowChanged -= value;
                }
            }
        }

        public event EventHandler<CySystemTableViewCellValueChangedEventArgs> SystemCellValueChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_cellValueChanged += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_cellValueChanged -= value;
                }
            }
        }


        #endregion

        #region Public Methods
        /// <summary>
        /// The file sub type scan has to run before InitTV, because SetupColumns reads
        /// m_createMiscColumn to decide whether the Misc column is created. The constructor adds no
        /// rows; they come from RebuildTV or UpdateTV.
        /// </summary>
        public CySystemTV(IEnumerable<KeyValuePair<string, CySystemDataInfo>> dataInfos)
        {
            foreach (KeyValuePair<string, CySystemDataInfo> entry in dataInfos)
            {
                String key = entry.Key;
                CySystemDataInfo data = entry.Value;

                CySystemDataInfo.StrSubTypeFile stringInfo = data.GetFileSubType();
                if (stringInfo != null)
                {
                    m_createMiscColumn = true;
                    // One file-typed entry is enough to need the column, so the scan stops at the
                    // first one.
                    break;
                }
            }
            InitTV();
        }

        private void InitTV()
        {
            SetupColumns();

            Selection.SelectionChanged += new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(Selection_SelectionChanged);
        }

        #endregion

        #region Table view code

        /// <summary>
        /// Builds a read-only auto-sized Option column, an editable Value column that fills the
        /// remaining width with a 200 minimum, and, only when m_createMiscColumn is set, a
        /// read-only Misc column. Read-only cells are drawn in the disabled colours set here.
        /// </summary>
        public override void SetupColumns()
        {
            DefaultCellStyle.ShowDisabledOnReadonly = true;
            DefaultCellStyle.DisabledForeColor = Color.Black;
            DefaultCellStyle.DisabledBackColor = Color.FromArgb(232, 235, 241);
            DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;

            CyTableViewColumn col = new CyTableViewColumn();
            col.HeaderCell.Text = ralrilor.SystemTreeOptionHeader;
            col.Readonly = true;
            col.Name = OPTION_COL_NAME;
            col.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            Columns.Add(col);

            CyTableViewColumn col1 = new CyTableViewColumn();
            col1.HeaderCell.Text = ralrilor.SystemTreeValueHeader;
            col1.Readonly = false;
            col1.Name = VALUE_COL_NAME;
            col1.SizeMode = CyTableViewSizeMode.Fill;
            col1.MinWidth = 200;

            Columns.Add(col1);

            if (m_createMiscColumn)
            {
                CyTableViewColumn col2 = new CyTableViewColumn();
                col2.Readonly = true;
                col2.Name = MISC_COL_NAME;
                col2.SizeMode = CyTableViewSizeMode.Fill;
                Columns.Add(col2);
            }
        }

        protected virtual void OnSelectedRowChanged(CySystemTableViewSelectedRowChangedEventArgs e)
        {
            CyBasic.RaiseEvent(m_selectedRowChanged, this, e);
        }

        protected virtual void OnCellValueChanged(CySystemTableViewCellValueChangedEventArgs e)
        {
            CyBasic.RaiseEvent(m_cellValueChanged, this, e);
        }

        /// <summary>
        /// Runs a user edit through the row's Validator with the formatted text. A failure shows
        /// the error message and cancels the edit, so the old value stays in place.
        /// </summary>
        protected override void OnCellValidating(CyTableViewCellValidatingEventArgs e)
        {
            if (!m_updating)
            {
                CySystemControlChildRow row = e.Info.Cell.OwningRow as CySystemControlChildRow;

                // Empty child rows are placeholders and should be ignored
                if (row != null)
                {
                    CyErr err = row.Validator(row.Data, e.FormattedValue.ToString());

                    if (err.IsNotOk)
                    {
                        fit.SystemValueError(CyApp.CurrentMsgMgr, err.Message);

                        e.Cancel = true;
                    }
                }
            }

            // Do not attempt recovery
            base.OnCellValidating(e);
        }
        /// <summary>
        /// Reports a user change as SystemCellValueChanged, carrying the cell value as a string and
        /// the entry's official name rather than its display name.
        /// </summary>
        protected override void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            if (!m_updating)
            {
                CySystemControlChildRow row = e.Cell.OwningRow as CySystemControlChildRow;

                // Empty child rows are placeholders and should be ignored
                if (row != null)
                {
                    CySystemTableViewCellValueChangedEventArgs arg = new CySystemTableViewCellValueChangedEventArgs(e.Cell.Value.ToString(), row.OfficialName);

                    OnCellValueChanged(arg);
                }
            }
            base.OnCellValueChange(e);
        }

        /// <summary>
        /// A leaf row sends its description, a group row sends an empty string so listeners can
        /// clear what they show, and an empty selection sends nothing.
        /// </summary>
        void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            if (e.CurrentSelectedItem != null)
            {
                CySystemControlChildRow row = e.CurrentSelectedItem as CySystemControlChildRow;

                if (row != null)
                {
                    CySystemTableViewSelectedRowChangedEventArgs args = new CySystemTableViewSelectedRowChangedEventArgs(row.Description);
                    OnSelectedRowChanged(args);
                }
                else
                {
                    CySystemTableViewSelectedRowChangedEventArgs args = new CySystemTableViewSelectedRowChangedEventArgs(string.Empty);
                    OnSelectedRowChanged(args);
                }
            }
        }

        /// <summary>
        /// Throws away every row and builds the table again from dataInfos. The flag is cleared
        /// before CommitEdit here, so anything that commit triggers goes through validation and
        /// notification as usual.
        /// </summary>
        internal void RebuildTV(IEnumerable<KeyValuePair<String, CySystemDataInfo>> dataInfos)
        {
            m_updating = true;
            base.SuspendUpdates();
            _rebuildTV(dataInfos);
            base.ResumeUpdates();
            m_updating = false;
            CommitEdit();
        }

        /// <summary>
        /// Brings the existing rows in line with dataInfos while keeping the row objects that still
        /// match. CommitEdit runs while m_updating is still set, so a commit it causes is neither
        /// validated nor reported.
        /// </summary>
        internal void UpdateTV(IEnumerable<KeyValuePair<String, CySystemDataInfo>> dataInfos)
        {
            m_updating = true;
            base.SuspendUpdates();
            _updateTV(dataInfos);
            base.ResumeUpdates();

            CommitEdit();
            m_updating = false;
        }

        /// <summary>
        /// Walks the entry's DisplayInfo path from the top, reusing a row with the same name under
        /// the previous level and creating only the missing ones. For ["Clocks","Source"], if a
        /// top-level "Clocks" row exists it is reused, and "Source" is created under it as the
        /// control row. If every level already exists, nothing is added.
        /// </summary>
        private void InsertDataEntry(String officialName, CySystemDataInfo data)
        {
            CyTableViewRow prevRow = null;
            CyTableViewRow exRow = null;

            for (int i = 0; i < data.DisplayInfo.Length; i++)
            {
                // Check if row already exists
                exRow = RowExsits(data.DisplayInfo[i], prevRow);

                if (exRow != null) // reuse display row
                {
                    prevRow = exRow;
                }
                else
                {
                    CyTableViewRow newRow = null;

                    // Only the last path element becomes a control row; every earlier element
                    // becomes a group row.
                    if (i == data.DisplayInfo.Length - 1)
                    {
                        CySystemControlChildRow controlRow = new CySystemControlChildRow(officialName, data, data.DisplayInfo[i], m_createMiscColumn);
                        newRow = controlRow;
                    }
                    else
                    {
                        newRow = new CySystemControlParentRow(data.DisplayInfo[i]);
                    }
                    // New rows are hidden when the entry is not valid. In _updateTV the same rule
                    // is applied to reused rows by CheckAndUpdateDataEntry.
                    newRow.Visible = data.IsValid;

                    if (prevRow == null) // Add a new top level entry
                    {
                        Rows.Insert(Rows.Count, newRow); // add as top level child
                    }
                    else if (i < data.DisplayInfo.Length - 1) // parent entries
                    {
                        prevRow.Rows.Insert(prevRow.Rows.Count, newRow); // add as a child to prev entry
                    }
                    else //leaf, control row
                    {
                        prevRow.Rows.Insert(prevRow.Rows.Count, newRow); // add as a child to prev entry

                        //set readonly or not for the value cell. needs to be done outside of constructor since readonly might change
                        newRow.Cells[VALUE_COL_NAME].Readonly = data.IsReadOnly;
                    }


                    prevRow = newRow;
                }
            }
        }

        /// <summary>
        /// Looks only among the direct children of parentRow, or among the top-level rows when it
        /// is null, and returns the first row whose tag name matches. The same display name can
        /// therefore appear under different branches.
        /// </summary>
        private CyTableViewRow RowExsits(string rowName, CyTableViewRow parentRow)
        {
            CyTableViewRow result = null;

            if (parentRow == null)
            {
                foreach (CyTableViewRow row in Rows)
                {
                    CySystemTVRowTag tag = (CySystemTVRowTag)row.Tag;

                    if (tag.Name == rowName)
                    {
                        result = row;
                        break;
                    }
                }
            }
            else
            {
                foreach (CyTableViewRow row in parentRow.Rows)
                {
                    CySystemTVRowTag tag = (CySystemTVRowTag)row.Tag;

                    if (tag.Name == rowName)
                    {
                        result = row;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the entry's path through existing rows and refreshes any control rows it passes.
        /// It returns true only when every level exists, and false as soon as one is missing, in
        /// which case _updateTV calls InsertDataEntry to add the rest.
        /// </summary>
        private bool CheckAndUpdateDataEntry(CySystemDataInfo data)
        {
            CyTableViewRow prevRow = null;
            CyTableViewRow exRow = null;

            List<CyTableViewRow> displayRows = new List<CyTableViewRow>();

            for (int i = 0; i < data.DisplayInfo.Length; i++)
            {
                // Check if row already exists
                exRow = RowExsits(data.DisplayInfo[i], prevRow);

                if (exRow == null)
                {
                    break;
                }

                displayRows.Add(exRow);

                prevRow = exRow;

                CySystemControlChildRow childRow = exRow as CySystemControlChildRow;
                if (childRow != null)
                {
                    CyTableViewCell visCell = childRow.Cells[VALUE_COL_NAME];

                    //update combobox items
                    if (data.Type == CyExprKind.ENUM)
                    {
                        CySystemDataInfoEnum dataEnum = (CySystemDataInfoEnum)data;
                        CyTableViewComboBoxCell valCell = childRow.Cells[VALUE_COL_NAME] as CyTableViewComboBoxCell;

                        // The drop-down items are replaced with the entry's current valid values
                        // and pushed to any open editing control before the value is set, so the
                        // new value can be found among the items.
                        valCell.Items.Clear();
                        foreach (string validVals in dataEnum.ValidValues)
                        {
                            valCell.Items.Add(validVals);
                        }
                         valCell.UpdateItemsOnEditingControl();                    
                    }


                    //if different update value
                    if (visCell.Value == null || visCell.Value.ToString() != data.Value)
                         childRow.SetValueCellData(data.Value);
                }
            }

            // exRow is non-null here only if the loop found the final level, so the tooltips and
            // read-only state are applied to the row that ends the path.
            if (exRow != null)
            {
                exRow.Cells[OPTION_COL_NAME].ToolTipText = data.Description;
                
                exRow.Cells[VALUE_COL_NAME].Readonly = data.IsReadOnly;
                exRow.Cells[VALUE_COL_NAME].ToolTipText = data.ReadOnlyDescription;

                // Rows along the path are made visible again only for valid entries; otherwise
                // they stay hidden from _updateTV's hiding pass.
                foreach (CyTableViewRow row in displayRows)
                {
                    if (data.IsValid)
                    {
                        row.Visible = true;
                    }
                }

                return true;
            }

            return false;
        }

        private void BuildTV(IEnumerable<KeyValuePair<String, CySystemDataInfo>> dataInfos)
        {
            foreach (KeyValuePair<string, CySystemDataInfo> entry in dataInfos)
            {
                String key = entry.Key;
                CySystemDataInfo data = entry.Value;

                InsertDataEntry(key, data);
            }
        }

        /// <summary>
        /// Builds the row's name path from the row up to the root, leaf first, and checks that it
        /// is a prefix of the entry's DisplayInfo. For a row "B" under "A", the collected list is
        /// ["B","A"] with Count 2, and for DisplayInfo ["A","B","C"] the loop compares data[0]="A"
        /// with "A" and then data[1]="B" with "B", so the row matches.
        /// </summary>
        private bool IsRowForData(CyTableViewRow row, CySystemDataInfo data)
        {
            CyTableViewRow next = row;
            List<String> rowDisplayInfo = new List<String>();

            while (next != null)
            {
                rowDisplayInfo.Add(((CySystemTVRowTag)next.Tag).Name);

                next = next.ParentRow;
            }

            String[] dataDisplayInfo = data.DisplayInfo;

            // A row path longer than the entry's path can never be a prefix of it.
            if (dataDisplayInfo.Length >= rowDisplayInfo.Count)
            {
                for (int i = rowDisplayInfo.Count - 1; i >= 0; i--)
                {
                    // Index i of the row path is level Count - 1 - i of the entry path, so a row
                    // matches when its path is a prefix of the entry's path.
                    if (dataDisplayInfo[rowDisplayInfo.Count - 1 - i] != rowDisplayInfo[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Removes every row, at any depth, whose name path is not a prefix of some entry's path.
        /// Children are handled before their parent is tested.
        /// </summary>
        private void RemoveUnavailableRows(CyTableViewRowCollection rows, 
                                           IEnumerable<KeyValuePair<String, CySystemDataInfo>> dataInfos )
        {
            List<CyTableViewRow> delRows = new List<CyTableViewRow>();

            foreach (CyTableViewRow row in rows)
            {
                if (row.Rows != null && row.Rows.Count > 0)
                {
                    RemoveUnavailableRows(row.Rows, dataInfos);
                }

                bool found = false;
                foreach (KeyValuePair<string, CySystemDataInfo> entry in dataInfos)
                {
                    found = false;
                    CySystemDataInfo data = entry.Value;

                    found = IsRowForData(row, data);

                    if (found)
                    {
                        break;
                    }
                }

                if (!found)
                {
                    delRows.Add(row);
                }
            }

            // Rows are removed only after the loop, so the collection being enumerated is not
            // changed while the loop walks it.
            foreach (CyTableViewRow row in delRows)
            {
                row.OwningCollection.Remove(row);
            }
        }

        private void DestroyTV()
        {
            Rows.Clear();
        }

        private void _rebuildTV(IEnumerable<KeyValuePair<String, CySystemDataInfo>> dataInfos)
        {
            DestroyTV();
            BuildTV(dataInfos);
        }

        /// <summary>
        /// Runs in this order: prune rows no entry covers, hide the top two levels, then refresh or
        /// insert each entry, which shows again the rows of valid entries.
        /// </summary>
        private void _updateTV(IEnumerable<KeyValuePair<String, CySystemDataInfo>> dataInfos)
        {
            RemoveUnavailableRows(Rows, dataInfos);

            foreach (CyTableViewRow row in Rows)
            {
                row.Visible = false;

                foreach (CyTableViewRow childRow in row.Rows)
                {
                    childRow.Visible = false;
                }
            }

            foreach (KeyValuePair<string, CySystemDataInfo> entry in dataInfos)
            {
                String key = entry.Key;
                CySystemDataInfo data = entry.Value;

                if (!CheckAndUpdateDataEntry(data))
                {
                    InsertDataEntry(key, data);
                }
            }

            // The Misc column stays visible only if some row two levels deep has an editable,
            // visible Misc cell, meaning a browse button is actually shown.
            if (m_createMiscColumn)
            {
                CyTableViewColumn miscCol = Columns[MISC_COL_NAME];
                miscCol.Visible = true;

                bool any = false;
                foreach (CyTableViewRow row in Rows)
                {
                    foreach (CyTableViewRow childRow in row.Rows)
                    {
                        CyTableViewCell miscCellVal = childRow.Cells[MISC_COL_NAME];
                        if (!miscCellVal.Readonly && miscCellVal.Visible)
                        {
                            any = true;
                            break;
                        }
                    }
                }

                miscCol.Visible = any;
            }
        }

        /// <summary>
        /// Selects the Value cell of the first row with the given display name and scrolls to it if
        /// it is off screen. If no row has that name, nothing happens.
        /// </summary>
        public void GoToErrorRow(String rowName)
        {
            CyTableViewRow rowToScrollTo = FindExistingRow(rowName);

            if (rowToScrollTo != null)
            {
                CyTableViewColumn column = Columns[VALUE_COL_NAME];
                CurrentCell = rowToScrollTo.Cells[column.Index];

                if (!CurrentCell.Displayed)
                {
                    try
                    {
                        CurrentCell.EnsureCellVisible(CyScrollPosition.None);
                    }
                    catch (Exception)
                    {
                        //Sometimes when expanding or contracting elements an exception gets thrown because the treeview is not ready to modify rows in the CellVisible method. 
                        //In this case do nothing since this could be advisory error (flags) only
                    }
                }
            }
        }

        /// <summary>
        /// Searches the top-level rows in order and each subtree depth first, parents before
        /// children, so the first row in that order with the name wins.
        /// </summary>
        private CyTableViewRow FindExistingRow(string rowName)
        {
            CyTableViewRow result = null;

            foreach (CyTableViewRow row in Rows)
            {
                result = _findExistingRow(rowName, row);

                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns this row if its name matches, otherwise the first match found recursively among
        /// its children, or null.
        /// </summary>
        private CyTableViewRow _findExistingRow(String rowName, CyTableViewRow row)
        {
            CyTableViewRow result = null;
            CySystemTVRowTag tag = (CySystemTVRowTag)row.Tag; ;

            if (tag.Name == rowName)
            {
                result = row;
                return result;
            }

            foreach (CyTableViewRow childRow in row.Rows)
            {
                result = _findExistingRow(rowName, childRow);

                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        #endregion
    }
    #endregion
}
