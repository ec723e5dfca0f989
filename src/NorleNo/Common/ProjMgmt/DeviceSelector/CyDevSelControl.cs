/*
 * Wraps a device table between a top toolbar and a bottom status strip, and forwards loading,
 * selection, saved layout and fit results to that table. Events flow back from the table. A filter
 * change rewrites the match count, a selection change refreshes the datasheet button, and a
 * qualifying left double-click is raised again as DeviceDoubleClicked. Clearing filters and
 * resetting the layout both run inside a SuspendBoundsUpdates/ResumeBoundsUpdates pair, and the
 * resume also refits the column header height. The hidden-column label is refreshed after a state
 * restore and after the column visibility dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.DeviceDb;

namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
    /// <summary>
    /// Wraps the device table with a toolbar for datasheet, column visibility and layout reset,
    /// plus a status strip with match count and a clear-filters link.
    /// </summary>
    public class CyDevSelControl : UserControl
    {
        public CyDevSelControl()
        {
            // This must run first, because every later line uses the child controls it creates.
            InitializeComponent();
            this.DoubleBuffered = true;

            // Clearing inside a suspend/resume pair lets ResumeBoundsUpdates refit the column
            // header height once the table is back.
            SuspendBoundsUpdates();
            m_devSelDGV.ClearAllAppliedFilters();
            ResumeBoundsUpdates();
            // These handlers are attached after the initial filter clear, so that clear does not
            // update the status label. It keeps its designer text until the next filter change.
            m_devSelDGV.FilteredDataChanged += this.m_devSelDGV_FilteredDataChanged;
            m_devSelDGV.MouseDoubleClickedTable += this.m_devSelDGV_MouseDoubleClickedTable;
            m_devSelDGV.SelectedDeviceChanged += this.m_devSelDGV_SelectedDeviceChanged;
            m_clearFiltersToolStripLabel.Click += this.m_clearFiltersToolStripLabel_Click;
            m_viewDataSheetToolStripButton.Click += m_viewDataSheetToolStripButton_Click;

            m_resetLayoutToolStripButton.Click += m_resetLayoutToolStripButton_Click;

            m_hideShowColsToolStripButton.Click += m_hideShowColsToolStripButton_Click;

            // The designer sets the table's SelectedDevice to null, so this first call disables
            // the button and sets its tooltip to "View Datasheet".
            UpdateViewDataSheetButton();
            CyDcPlugin plugin = CyDcPlugin.GetAppPlugin();
            // Columns are defined last, from the device catalog of the application plugin.
            m_devSelDGV.InitializeColumns(plugin.DeviceCatalog);
        }

        /// <summary>
        /// Devices go straight to the table, and this method refreshes neither the status label nor
        /// the datasheet button itself.
        /// </summary>
        public void LoadDevices(IEnumerable<ICyDcDevice> devices)
        {
            m_devSelDGV.LoadDevices(devices);
        }

        /// <summary>
        /// Subscribers are attached straight to the table's event, so the sender they receive is
        /// the table, not this control.
        /// </summary>
        public event EventHandler SelectedDeviceChanged
        {
            add { lock (m_lock) { m_devSelDGV.SelectedDeviceChanged += value; }}
            remove{ lock (m_lock) { m_devSelDGV.SelectedDeviceChanged -= value; }}
        }

        public ICyDcDevice SelectedDevice 
        {
            // This control holds no selection of its own; the table's selection is the only
            // source.
            get { return m_devSelDGV.SelectedDevice; }
            set 
            {
                m_devSelDGV.SelectedDevice = value;
                // Refreshes the datasheet button directly after a programmatic selection instead
                // of relying on the table's event. The handler ignores sender and args, so passing
                // nulls is harmless.
                m_devSelDGV_SelectedDeviceChanged(null, null);
            }
        }

        void m_devSelDGV_FilteredDataChanged(object sender, EventArgs e)
        {
            // Visible count comes first and total second, e.g. 12 of 340.
            m_statusToolStripLabel.Text = String.Format(CyPrjMgmtResource.FilteredDevicesFormatString, m_devSelDGV.VisibleDeviceCount, m_devSelDGV.TotalDeviceCount);
        }

        void m_clearFiltersToolStripLabel_Click(object sender, EventArgs e)
        {
            SuspendBoundsUpdates();
            m_devSelDGV.ClearAllAppliedFilters();
            ResumeBoundsUpdates();
        }

        /// <summary>
        /// The table writes its layout into the caller's dictionary; RestoreState reads the same
        /// keys back.
        /// </summary>
        public void SaveState(Dictionary<String, String> state)
        {
            m_devSelDGV.SaveState(state);
        }

        /// <summary>
        /// The hidden-column label is refreshed here because a restored layout can hide a different
        /// number of columns. The status count and datasheet button are not touched.
        /// </summary>
        public void RestoreState(Dictionary<String, String> state)
        {
            m_devSelDGV.RestoreState(state);
            UpdateNumColumnsHiddenDisplay();
        }

        void m_devSelDGV_SelectedDeviceChanged(object sender, EventArgs e)
        {
            UpdateViewDataSheetButton();
        }

        /// <summary>
        /// Worked cases: a selected device with a non-empty datasheet link enables the button and
        /// sets the tooltip to "View datasheet for " plus its part number. With no device, the
        /// button is disabled with the tooltip "View Datasheet". A device without a datasheet
        /// disables the button, and the tooltip names its part number.
        /// </summary>
        void UpdateViewDataSheetButton()
        {
            ICyDcDevice selectedDevice = m_devSelDGV.SelectedDevice;
            bool hasDataSheet = HasDataSheet(selectedDevice);
            if (hasDataSheet)
            {
                m_viewDataSheetToolStripButton.ToolTipText = "View datasheet for " + selectedDevice.PartNumber;
                m_viewDataSheetToolStripButton.Enabled = true;
            }
            else
            {
                m_viewDataSheetToolStripButton.ToolTipText = (selectedDevice == null) ? "View Datasheet" : selectedDevice.PartNumber + " does not have a datasheet associated with it.";
                m_viewDataSheetToolStripButton.Enabled = false;
            }
        }

        static bool HasDataSheet(ICyDcDevice selectedDevice)
        {
            // The && order matters: GetResource is only reached when the device is non-null and
            // HasResource reports a datasheet. An empty link counts as having none.
            bool hasDataSheet = (selectedDevice != null) && selectedDevice.HasResource(CyDevCatRsc.DATASHEET) &&
                    !String.IsNullOrEmpty(selectedDevice.GetResource(CyDevCatRsc.DATASHEET).StringValue);

            return hasDataSheet;
        }

        void m_hideShowColsToolStripButton_Click(object sender, EventArgs e)
        {
            using (CyVisibleColumnsDialog diag = new CyVisibleColumnsDialog(m_devSelDGV))
            {
                diag.ShowDialog();
                // The dialog result is not checked, so the hidden-count label is refreshed after
                // both OK and Cancel.
                UpdateNumColumnsHiddenDisplay();
            }
        }

        /// <summary>
        /// Shows nothing for 0, the singular text for 1 and the plural otherwise. For example, 3
        /// gives "3 " followed by ColumnsHidden.
        /// </summary>
        void UpdateNumColumnsHiddenDisplay()
        {
            int numHiddenCols = m_devSelDGV.NumHiddenColumns;
            if (numHiddenCols == 0)
            {
                m_numHiddenColsLabel.Text = string.Empty;
            }
            else if (numHiddenCols == 1)
            {
                m_numHiddenColsLabel.Text = string.Format("{0} {1}", numHiddenCols, CyPrjMgmtResource.ColumnHidden);
            }
            else
            {
                m_numHiddenColsLabel.Text = string.Format("{0} {1}", numHiddenCols, CyPrjMgmtResource.ColumnsHidden);
            }
        }

        void m_resetLayoutToolStripButton_Click(object sender, EventArgs e)
        {
            SuspendBoundsUpdates();
            // RestoreState also refreshes the hidden-column label, which a default layout may
            // change.
            RestoreState(null); // reset to default
            ResumeBoundsUpdates();
        }

        /// <summary>
        /// Re-checks for a datasheet even though the button is disabled without one. A failed
        /// browser launch is reported through the message manager rather than thrown.
        /// </summary>
        void m_viewDataSheetToolStripButton_Click(object sender, EventArgs e)
        {
            ICyDcDevice selectedDevice = SelectedDevice;
            bool hasDataSheet = HasDataSheet(selectedDevice);
            if (hasDataSheet)
            {
                CyDcResource resource = selectedDevice.GetResource(CyDevCatRsc.DATASHEET);
                string dataSheetLink = resource.StringValue;
                // The link goes to the default browser exactly as stored. Failure comes back as a
                // CyErr rather than an exception, and its message is passed into the report
                // together with the link and part number.
                CyErr err = CyWinShell.OpenUrlInDefaultBrowser(dataSheetLink);
                if (err.IsNotOk)
                {
                    ddb.CannotOpenDataSheet(CyApp.CurrentMsgMgr, dataSheetLink, selectedDevice.PartNumber, err.Message);
                }
            }
            else
            {
                ddb.NoDataSheetForDevice(CyApp.CurrentMsgMgr, selectedDevice.PartNumber);
            }
        }

        /// <summary>
        /// This is a pass-through, so the flag lives only in the table.
        /// </summary>
        internal bool AutoDeviceSelectionSupported
        {
            get { return m_devSelDGV.AutoDeviceSelectionSupported; }
            set { m_devSelDGV.AutoDeviceSelectionSupported = value; }
        }

        /// <summary>
        /// Fit results are stored per device by the table; this control only forwards them.
        /// </summary>
        internal void SetFitResults(ICyDcDevice device, CyAutoDevSelectorResult result)
        {
            m_devSelDGV.SetFitResults(device, result);
        }

        /// <summary>
        /// One result is applied to every device in the table at once.
        /// </summary>
        internal void SetAllFitResults(CyAutoDevSelectorResult result)
        {
            m_devSelDGV.SetAllFitResults(result);
        }

        /// <summary>
        /// The grouping by marketing category container is computed by the table, from its
        /// currently visible rows only.
        /// </summary>
        internal Dictionary<ICyDcContainer, List<ICyDcDevice>> GetVisibleDevicesByMarketingCategory()
        {
            return m_devSelDGV.GetVisibleDevicesByMarketingCategory();
        }

        /// <summary>
        /// Unlike SelectedDeviceChanged, this event uses a private delegate on this control.
        /// Handlers therefore receive this control as the sender, not the table.
        /// </summary>
        public event EventHandler DeviceDoubleClicked
        {
            add { lock (m_lock) { m_deviceDoubleClicked += value; }}
            remove{ lock (m_lock) { m_deviceDoubleClicked -= value; }}
        }

        /// <summary>
        /// Backing delegate for DeviceDoubleClicked. It is raised only through
        /// OnDeviceDoubleClicked.
        /// </summary>
        private event EventHandler m_deviceDoubleClicked;

        /// <summary>
        /// The current delegate is handed to CyBasic.RaiseEvent with this control as sender.
        /// Derived classes can override this to intercept the event.
        /// </summary>
        protected virtual void OnDeviceDoubleClicked(EventArgs e)
        {
            CyBasic.RaiseEvent(m_deviceDoubleClicked, this, e);
        }

        /// <summary>
        /// The Row null check must come before reading Row.Index. Only a left double-click on a
        /// device row with a selection raises DeviceDoubleClicked.
        /// </summary>
        void m_devSelDGV_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.Info.Row != null &&
                m_devSelDGV.IsDeviceRow(e.Info.Row.Index) &&
                m_devSelDGV.SelectedDevice != null)
            {
                OnDeviceDoubleClicked(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each call must be matched by ResumeBoundsUpdates, which also refits the header height.
        /// </summary>
        internal void SuspendBoundsUpdates()
        {
            m_devSelDGV.SuspendBoundsUpdates();
        }

        internal void ResumeBoundsUpdates()
        {
            m_devSelDGV.ResumeBoundsUpdates();

            // work around auto resize height while m_devSelDGV was suspended
            m_devSelDGV.AutoResizeColumnHeadersHeight();
        }

        /// <summary>
        /// Guards add and remove on both public events.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// Disposes the designer components container only on an explicit dispose. The base call
        /// then disposes the control itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripButton m_viewDataSheetToolStripButton;
        private ToolStripButton m_hideShowColsToolStripButton;
        private ToolStripButton m_resetLayoutToolStripButton;
        private ToolStripLabel m_numHiddenColsLabel;
        /// <summary>
        /// The table that owns all device rows, filters, selection and column layout; this control
        /// keeps only toolbar and label state on top of it.
        /// </summary>
        private CyDevSelTV m_devSelDGV;
        private ToolStrip m_toolStrip;
        private ToolStripLabel m_statusToolStripLabel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel m_clearFiltersToolStripLabel;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;

        /// <summary>
        /// Builds the top toolbar with the datasheet, column and reset buttons plus a right-aligned
        /// hidden-count label. It docks the table to fill and the status strip to the bottom. The
        /// Fill table is added to Controls first, so the two strips are docked before it takes the
        /// remaining space; changing the add order changes which control claims the edges.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.m_viewDataSheetToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.m_hideShowColsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.m_resetLayoutToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.m_numHiddenColsLabel = new System.Windows.Forms.ToolStripLabel();
            this.m_devSelDGV = new CyDevSelTV();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_statusToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_clearFiltersToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStrip1.SuspendLayout();
            this.m_toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_viewDataSheetToolStripButton,
            this.m_hideShowColsToolStripButton,
            this.m_resetLayoutToolStripButton,
            this.m_numHiddenColsLabel});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(545, 25);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // m_viewDataSheetToolStripButton
            // 
            this.m_viewDataSheetToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.m_viewDataSheetToolStripButton.Image = global::NorleNo.Common.ProjMgmt.CyPrjMgmtResource.html;
            this.m_viewDataSheetToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_viewDataSheetToolStripButton.Name = "m_viewDataSheetToolStripButton";
            this.m_viewDataSheetToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.m_viewDataSheetToolStripButton.Text = "View Datasheet";
            // 
            // m_hideShowColsToolStripButton
            // 
            this.m_hideShowColsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.m_hideShowColsToolStripButton.Image = global::NorleNo.Common.ProjMgmt.CyPrjMgmtResource.ShowHideColsImage;
            this.m_hideShowColsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_hideShowColsToolStripButton.Name = "m_hideShowColsToolStripButton";
            this.m_hideShowColsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.m_hideShowColsToolStripButton.Text = "Hide/Show Columns...";
            // 
            // m_resetLayoutToolStripButton
            // 
            this.m_resetLayoutToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
            this.m_resetLayoutToolStripButton.Image = global::NorleNo.Common.ProjMgmt.CyPrjMgmtResource.ResetLayoutImage;
            this.m_resetLayoutToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_resetLayoutToolStripButton.Name = "m_resetLayoutToolStripButton";
            this.m_resetLayoutToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.m_resetLayoutToolStripButton.Text = "Reset to Defaults";
            // 
            // m_numHiddenColsLabel
            // 
            this.m_numHiddenColsLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.m_numHiddenColsLabel.Name = "m_numHiddenColsLabel";
            this.m_numHiddenColsLabel.Size = new System.Drawing.Size(0, 22);
            // 
            // m_devSelDGV
            // 
            this.m_devSelDGV.AllowUserToDeleteRows = false;
            this.m_devSelDGV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_devSelDGV.Font = new System.Drawing.Font("Courier New", 7.8F);
            this.m_devSelDGV.Location = new System.Drawing.Point(0, 25);
            this.m_devSelDGV.Name = "m_devSelDGV";
            this.m_devSelDGV.SelectedDevice = null;
            this.m_devSelDGV.Size = new System.Drawing.Size(545, 325);
            this.m_devSelDGV.TabIndex = 6;
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_statusToolStripLabel,
            this.toolStripSeparator1,
            this.m_clearFiltersToolStripLabel,
            this.toolStripSeparator2,
            this.toolStripSeparator3});
            this.m_toolStrip.Location = new System.Drawing.Point(0, 349);
            this.m_toolStrip.Name = "m_toolStrip";
            this.m_toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolStrip.Size = new System.Drawing.Size(545, 26);
            this.m_toolStrip.TabIndex = 7;
            this.m_toolStrip.Text = "toolStrip1";            
            // 
            // m_statusToolStripLabel
            // 
            this.m_statusToolStripLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.m_statusToolStripLabel.Name = "m_statusToolStripLabel";
            this.m_statusToolStripLabel.Size = new System.Drawing.Size(127, 23);
            this.m_statusToolStripLabel.Text = "0 of 0 parts found";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 26);
            // 
            // m_clearFiltersToolStripLabel
            // 
            this.m_clearFiltersToolStripLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.m_clearFiltersToolStripLabel.IsLink = true;
            this.m_clearFiltersToolStripLabel.Name = "m_clearFiltersToolStripLabel";
            this.m_clearFiltersToolStripLabel.Size = new System.Drawing.Size(82, 23);
            this.m_clearFiltersToolStripLabel.Text = "Clear Filters";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 26);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 26);
            this.toolStripSeparator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            // 
            // CyDevSelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_devSelDGV);
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.toolStrip1);
            this.Name = "CyDevSelControl";
            this.Size = new System.Drawing.Size(545, 375);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
