/*
 * Shows an ordered list of folder paths from the settings object's TemplatePaths1 as a one-column
 * table and writes the edited list back. OnLoad fills the rows from settings. The Add, Remove, Up
 * and Down buttons and cell editing change the rows, and each change raises Dirty unless rows are
 * being reloaded. OnApplyOk copies the non-empty cell values back in row order and saves, while
 * ResetToDefaults resets that setting and reloads the rows. The table is built in code and placed
 * in panel2, so InitializeComponent must run before InitializeTableView.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    public partial class ValleRixTemplateOptions : UserControl, ICyOptionsControl
    {
        /// <summary>
        /// Guards subscription changes to the m_dirty delegate so concurrent add and remove calls
        /// cannot lose a handler.
        /// </summary>
        private readonly object m_lock = new object();
        private CyTableView<CyTableViewRowSelector> m_templatePathsTableView;
        private EventHandler m_dirty;
        private GarreTecSettings m_settings;
        /// <summary>
        /// While true, OnDirty does nothing, so rebuilding rows from settings is not reported as a
        /// user change.
        /// </summary>
        private bool m_loading;
        /// <summary>
        /// While true, cell validation is skipped, covering the time the Add button's folder dialog
        /// is open and its row is inserted.
        /// </summary>
        private bool m_addingRow;
        /// <summary>
        /// Raised when the dirty state has changed
        /// </summary>
        public event EventHandler Dirty
        {
            add { lock (m_lock) m_dirty += value; }
            remove { lock (m_lock) m_dirty -= value; }
        }
        /// <summary>
        /// Gets the control
        /// </summary>
        public Control Control { get { return this; } }

        /// <summary>
        /// The settings object is only stored here; its values are first read in OnLoad.
        /// </summary>
        public ValleRixTemplateOptions(GarreTecSettings settings)
        {
            InitializeComponent();
            InitializeTableView();
            m_loading = false;

            m_settings = settings;

            m_addButton.Click += m_addButton_Click;
            m_removeButton.Click += m_removeButton_Click;
            m_upButton.Click += m_upButton_Click;
            m_downButton.Click += m_downButton_Click;
            m_templatePathsTableView.CellValidating += m_templatePathsTableView_CellValidating;
            // Rows the table creates for user input get one text cell, matching the single column
            // built in InitializeTableView.
            m_templatePathsTableView.UserAddRowPlaceHolderCreator = NewRowCreator;
            m_templatePathsTableView.CurrentCellDirtyStateChanged += m_templatePathsTableView_CurrentCellDirtyStateChanged;
        }

        /// <summary>
        /// Builds the path table with one column that fills the width. Dock Fill makes the table
        /// fill panel2, so the Location and Size set here are overridden by docking.
        /// </summary>
        void InitializeTableView()
        {
            m_templatePathsTableView = new CyTableView<CyTableViewRowSelector>();
            panel2.Controls.Add(m_templatePathsTableView);

            m_templatePathsTableView.ShowScrollbars = true;
            m_templatePathsTableView.CellEditMode = CyTableViewEditModes.OnKeyStroke | CyTableViewEditModes.OnF2;
            m_templatePathsTableView.Location = new System.Drawing.Point(0, 0);
            m_templatePathsTableView.TabIndex = 0;
            m_templatePathsTableView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_templatePathsTableView.Dock = DockStyle.Fill;
            m_templatePathsTableView.Margin = new Padding(4);
            m_templatePathsTableView.Size = new System.Drawing.Size(500, 360);
            m_templatePathsTableView.RowHeadersVisible = false;
            m_templatePathsTableView.ShowLines = false;

            // setup columns
            CyTableViewColumn column;
            column = new CyTableViewColumn();
            column.SizeMode = CyTableViewSizeMode.Fill;
            column.HeaderCell.Text = "Sheet Template Search SymbolPath";
            m_templatePathsTableView.Columns.Add(column);
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor; called from Dispose only when
        /// disposing is true.
        /// </summary>
        void PerformDispose()
        {
            m_addButton.Click -= m_addButton_Click;
            m_removeButton.Click -= m_removeButton_Click;
            m_upButton.Click -= m_upButton_Click;
            m_downButton.Click -= m_downButton_Click;
            m_templatePathsTableView.CellValidating -= m_templatePathsTableView_CellValidating;
            m_templatePathsTableView.CurrentCellDirtyStateChanged -= m_templatePathsTableView_CurrentCellDirtyStateChanged;
        }

        CyTableViewRow NewRowCreator()
        {
            CyTableViewRow r = new CyTableViewRow();
            r.Cells.Add(new CyTableViewTextCell(false));
            return r;
        }

        /// <summary>
        /// Placeholder rows and rows being added by the Add button are not checked. Otherwise the
        /// formatted text must pass IsValidPartialPath; on failure a message is shown and the
        /// cancel keeps the edit from being committed.
        /// </summary>
        private void m_templatePathsTableView_CellValidating(object sender, CyTableViewCellValidatingEventArgs e)
        {
            if (m_addingRow || e.Info.Row.IsPlaceholder)
                return;
            string val = e.FormattedValue.ToString();
            CyErr err = CyDirectory.IsValidPartialPath(val);
            if (err.IsNotOk)
            {
                gde.InvalidPath(CyApp.GetCurrentApp().MessageManager, val, err.Message);
                e.Cancel = true;
            }
        }

        private void m_templatePathsTableView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            OnDirty(EventArgs.Empty);
        }

        /// <summary>
        /// Moves the selected row one place down, but only when neither it nor the next row is a
        /// placeholder. With rows A, B and a placeholder, selecting A moves it to index 1, while
        /// selecting B changes nothing. Dirty is raised whether or not a move happened.
        /// </summary>
        void m_downButton_Click(object sender, EventArgs e)
        {
            var row = m_templatePathsTableView.Selection.SelectedItem;
            if (row == null)
                return;

            int tempIndex = row.Index;
            if (!row.IsPlaceholder && m_templatePathsTableView.Rows.Count > tempIndex + 1 && !m_templatePathsTableView.Rows[tempIndex + 1].IsPlaceholder)
            {
                // Edit mode is switched to programmatic so that setting CurrentCell does not open
                // an editor; CancelEdit drops any open edit before the keystroke and F2 modes are
                // restored.
                m_templatePathsTableView.CellEditMode = CyTableViewEditModes.Programmatically;
                m_templatePathsTableView.Rows.Remove(row);
                m_templatePathsTableView.Rows.Insert(tempIndex + 1, row);

                m_templatePathsTableView.CurrentCell = row.Cells[0];
                m_templatePathsTableView.CancelEdit();
                m_templatePathsTableView.CellEditMode = CyTableViewEditModes.OnKeyStroke | CyTableViewEditModes.OnF2;
            }
            StateChanged(null, EventArgs.Empty);
        }

        void m_upButton_Click(object sender, EventArgs e)
        {
            var row = m_templatePathsTableView.Selection.SelectedItem;
            if (row == null)
                return;

            int tempIndex = row.Index;

            // The condition tempIndex - 1 > -1 excludes the first row, since it has nothing above
            // it.
            if (!row.IsPlaceholder && tempIndex - 1 > -1 && !m_templatePathsTableView.Rows[tempIndex - 1].IsPlaceholder)
            {
                m_templatePathsTableView.CellEditMode = CyTableViewEditModes.Programmatically;
                m_templatePathsTableView.Rows.Remove(row);
                m_templatePathsTableView.Rows.Insert(tempIndex - 1, row);

                m_templatePathsTableView.CurrentCell = row.Cells[0];
                m_templatePathsTableView.CancelEdit();
                m_templatePathsTableView.CellEditMode = CyTableViewEditModes.OnKeyStroke | CyTableViewEditModes.OnF2;
            }
            StateChanged(null, EventArgs.Empty);
        }

        void m_removeButton_Click(object sender, EventArgs e)
        {
            var row = m_templatePathsTableView.Selection.SelectedItem;
            if (row == null)
                return;

            if (!row.IsPlaceholder)
                m_templatePathsTableView.Rows.Remove(row);

            // When the table shows a placeholder row for user input, it is subtracted from the
            // count. For example, one path plus the placeholder gives 2 - 1 = 1, so the move
            // buttons stay enabled.
            int count = m_templatePathsTableView.AllowUserToAddRow ? m_templatePathsTableView.Rows.Count - 1 : m_templatePathsTableView.Rows.Count;
            m_upButton.Enabled = m_downButton.Enabled = (count > 0);

            OnDirty(EventArgs.Empty);
        }

        void m_addButton_Click(object sender, EventArgs e)
        {
            // The flag is set before the dialog opens so that validation triggered while focus
            // leaves the table is skipped. It is cleared only after the row is added.
            m_addingRow = true;
            CyFolderBrowserDialog d = new CyFolderBrowserDialog();
            d.Description = ValleRixResource.SheetTemplateAddDesc;

            if (d.ShowDialog(this) == DialogResult.OK)
            {
                // add new row.
                var r = new CyTableViewRow();
                r.Cells.Add(new CyTableViewTextCell(false, d.SelectedPath));
                m_templatePathsTableView.Rows.Add(r);
            }

            int count = m_templatePathsTableView.AllowUserToAddRow ? m_templatePathsTableView.Rows.Count - 1 : m_templatePathsTableView.Rows.Count;
            m_upButton.Enabled = m_downButton.Enabled = (count > 0);
            m_addingRow = false;

            OnDirty(EventArgs.Empty);
        }


        /// <summary>
        /// Rows are filled before base.OnLoad raises the Load event, so Load handlers already see
        /// the loaded paths.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            UpdateControlValuesFromSettings();
            base.OnLoad(e);
        }

        #region control and settings interaction

        void UpdateControlValuesFromSettings()
        {
            // CancelEdit runs before Clear so that an open edit is discarded rather than committed
            // into a row being removed.
            m_loading = true;
            m_templatePathsTableView.CancelEdit();
            m_templatePathsTableView.Rows.Clear();
            foreach (string path in m_settings.TemplatePaths1)
            {
                var r = new CyTableViewRow();
                r.Cells.Add(new CyTableViewTextCell(false, path));
                m_templatePathsTableView.Rows.Add(r);
            }
            m_loading = false;
        }

        /// <summary>
        /// Raises the Dirty event
        /// </summary>
        /// <param name="e">Data for the event</param>
        protected virtual void OnDirty(EventArgs e)
        {
            // Dirty is not raised during a reload, even though clearing and adding rows can
            // trigger change notifications.
            if (!m_loading)
                CyBasic.RaiseEvent(m_dirty, this, e);
        }

        void StateChanged(object sender, EventArgs e)
        {
            OnDirty(e);
        }

        /// <summary>
        /// Rows whose first cell is null or empty are skipped, so an empty placeholder row is not
        /// saved as a path. The remaining paths keep the table's current order.
        /// </summary>
        public void OnApplyOk()
        {
            var templatePaths = new List<string>();
            foreach (var row in m_templatePathsTableView.Rows)
            {
                if (row.Cells[0].Value != null && !String.IsNullOrEmpty(row.Cells[0].Value.ToString()))
                    templatePaths.Add(row.Cells[0].Value.ToString());
            }
            m_settings.TemplatePaths1 = templatePaths.ToArray();
            m_settings.Save();
        }

        /// <summary>
        /// After the setting is reset, the reload runs with m_loading set, so no Dirty event
        /// follows the reset.
        /// </summary>
        public void ResetToDefaults()
        {
            m_settings.ResetSetting("TemplatePaths1");
            UpdateControlValuesFromSettings();
        }

        #endregion //control and settings interaction

        /// <summary>
        /// Handlers are detached before the designer components and the base control are disposed;
        /// on the finalizer path, where disposing is false, only the base call runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
