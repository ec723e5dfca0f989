/*
 * Lets the user keep a list of saved devices on an options page, each with a name, an ID and
 * transport choices. The list view is filled from CySavedDevicesSettings, and each item's Tag
 * holds its CySavedDevice. Add, Edit and Save work on the items through an edit panel, and m_item
 * tells Save whether to replace an item or add one. Nothing reaches the settings until OnApplyOk
 * copies every Tag back and saves. Save and Remove raise Dirty, and Configure queues an ID that
 * OnLoad puts into a fresh add panel.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.Transport.GUI
{
	public class CyDeviceConfigurationOptions : UserControl, ICyOptionsControl
	{
        /// <summary>
        /// Guards m_dirty while handlers are added or removed, and is passed to CyBasic.RaiseEvent
        /// when the event is raised.
        /// </summary>
        private object m_lock = new object();

		public CyDeviceConfigurationOptions()
		{
            m_settings = CyApp.AquireSettings<CySavedDevicesSettings>();

            InitializeComponent();

			m_item = null;
			m_toConfigure = null;
            // Needs both m_settings and the controls made by InitializeComponent, so it must come
            // after both.
            UpdateControlValuesFromSettings();
            // Called with nulls only to set Edit and Remove from the current selection, which is
            // empty at this point.
            m_lstDevices_SelectedIndexChanged(null, null);
		}

        private event EventHandler m_dirty;
        public event EventHandler Dirty
        {
            // Each subscriber is combined into the private delegate under m_lock.
            add { lock (m_lock) m_dirty = (EventHandler)Delegate.Combine(m_dirty, value); }
            remove { lock (m_lock) m_dirty = (EventHandler)Delegate.Remove(m_dirty, value); }
        }

        #region ICyOptionsControl implementation

        public Control Control
        {
            get { return this; }
        }

        public void OnApplyOk()
        {
            // Rebuilds the list in display order from each item's Tag, so removed items drop out
            // and edited items are saved as replaced.
            m_settings.SavedDevices = new List<CySavedDevice>(m_lstDevices.Items.Count);
            for (int i = 0; i < m_lstDevices.Items.Count; i++)
            {
                m_settings.SavedDevices.Add((CySavedDevice)m_lstDevices.Items[i].Tag);
            }
            m_settings.Save();
        }

        public void ResetToDefaults()
        {
            // The page shows the default; the setting keeps its value until OnApplyOk.
            m_settings.ShowDefaults(UpdateControlValuesFromSettings, "SavedDevices");
            // The rebuilt list has no selection, so Edit and Remove are switched off to match.
            m_btnEdit.Enabled = false;
            m_btnRemove.Enabled = false;
        }

        #endregion

        #region Event Handlers

        public void Configure(uint id)
        {
            // Formats the ID as 0x plus eight lowercase hex digits; for example, 26 becomes
            // 0x0000001a.
            m_toConfigure = "0x" + id.ToString("x8");
        }

        private void UpdateControlValuesFromSettings()
        {
            // Closing the panel first also clears m_item, so a reload never leaves a stale item as
            // the edit target.
            m_btnCancel_Click(null, null);

            m_lstDevices.Items.Clear();
            if (m_settings.SavedDevices != null)
            {
                ListViewItem item;
                foreach (CySavedDevice device in m_settings.SavedDevices)
                {
                    item = m_lstDevices.Items.Add(device.ToString());
                    item.Tag = device;
                }
            }
        }

        private void m_btnAdd_Click(object sender, EventArgs e)
        {
            // Only shows the panel; m_item is left as it is, null for a new device or set by Edit.
            m_pnlEditDevice.Visible = true;
            m_txtName.Focus();
        }

        private void m_btnRemove_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection items = m_lstDevices.SelectedItems;

            foreach (ListViewItem item in items)
            {
                m_lstDevices.Items.Remove(item);
            }

            // Only the list has changed; the settings keep the removed devices until OnApplyOk.
            CyBasic.RaiseEvent(m_dirty, this, e, m_lock);
        }

        private void m_btnEdit_Click(object sender, EventArgs e)
        {
            // Uses the first selected item. Keeping it in m_item makes Save replace this item
            // instead of adding a new one.
            m_item = m_lstDevices.SelectedItems[0];
            CySavedDevice device = (CySavedDevice)m_item.Tag;
            m_txtName.Text = device.Name;
            // Uses the same 0x plus eight hex digits format as Configure.
            m_txtId.Text = "0x" + device.ID.ToString("x8");

            // JTAG counts as on whenever the options differ from NOT_AVAILABLE, and the IR size
            // box is filled only in that case.
            m_chkJtag.Checked = device.JTAG != CySavedDevice.CyJtagOptions.NOT_AVAILABLE;
            if (m_chkJtag.Checked)
            {
                m_txtIrSize.Text = device.JTAG.IrSize.ToString();
            }

            m_txtName.Focus();

            // Reuses Add to show the panel, so editing and adding share one panel.
            m_btnAdd_Click(sender, e);
        }

        private void m_btnSave_Click(object sender, EventArgs e)
        {
            // Collects the label text of each missing field, each followed by a space. For
            // example, an empty name and an empty ID give the name label, a space, the ID label
            // and a space.
            string missingFields = string.Empty;
            bool allFieldsAreFilled = m_txtName.Text.Trim() != string.Empty;
            if (!allFieldsAreFilled)
            {
                missingFields =  m_lblName.Text + " ";
            }
            if (m_txtId.Text == string.Empty)
            {
                allFieldsAreFilled = false;
                missingFields = missingFields + m_lblId.Text + " ";
            }
            // At least one transport, JTAG or SWD, must be ticked.
            if (!(m_chkJtag.Checked || m_chkSwd.Checked))
            {
                allFieldsAreFilled = false;
                missingFields = missingFields + resource.DeviceConfigurationTransport + " ";
            }
            // The IR size is required only when JTAG is ticked.
            if (m_chkJtag.Checked && m_txtIrSize.Text == string.Empty)
            {
                allFieldsAreFilled = false;
                missingFields = missingFields + m_lblIrSize.Text + " ";
            }

            if (allFieldsAreFilled)
            {
                // An existing device gets a new object in the item's Tag, so the settings keep the
                // old one until OnApplyOk.
                CySavedDevice savedDevice = new CySavedDevice(string.Empty, 0, CySavedDevice.CyJtagOptions.NOT_AVAILABLE);
                savedDevice.Name = m_txtName.Text.Trim();
                uint value;
                CyBasic.ParseUnsignedInteger(m_txtId.Text, out value);
                savedDevice.ID = value;

                if (m_chkJtag.Checked)
                {
                    uint irSize;
                    CyBasic.ParseUnsignedInteger(m_txtIrSize.Text, out irSize);

                    savedDevice.JTAG = new CySavedDevice.CyJtagOptions(irSize);
                }
                else
                {
                    savedDevice.JTAG = CySavedDevice.CyJtagOptions.NOT_AVAILABLE;
                }

                // A null m_item means the panel was opened by Add. Otherwise the edited item keeps
                // its place in the list and gets new text and a new Tag.
                if (m_item == null)
                {
                    ListViewItem item = m_lstDevices.Items.Add(savedDevice.ToString());
                    item.Tag = savedDevice;
                }
                else
                {
                    m_item.Text = savedDevice.ToString();
                    m_item.Tag = savedDevice;
                }

                // Clears the fields, hides the panel and resets m_item, so the next Add starts
                // blank.
                m_btnCancel_Click(sender, e);

                CyBasic.RaiseEvent(m_dirty, this, e, m_lock);

                return;
            }

            // Reached only when a field is missing; the collected label names go into the message.
            trn.SaveConfiguredDevice(CyApp.GetCurrentApp().MessageManager, missingFields);
        }

        private void m_btnCancel_Click(object sender, EventArgs e)
        {
            // Forgets any item being edited, so the next Save adds a new item.
            m_item = null;

            m_pnlEditDevice.Visible = false;
            m_txtName.Text = string.Empty;
            m_txtId.Text = string.Empty;
            m_txtIrSize.Text = string.Empty;
            m_chkJtag.Checked = false;
            m_chkSwd.Checked = false;
        }

        private void m_chkJtag_CheckedChanged(object sender, EventArgs e)
        {
            // The IR size box and its label appear only while JTAG is ticked.
            m_txtIrSize.Visible = m_chkJtag.Checked;
            m_lblIrSize.Visible = m_chkJtag.Checked;
        }

        private void m_lstDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit and Remove are enabled together, and only while at least one item is selected.
            m_btnRemove.Enabled = m_lstDevices.SelectedItems.Count > 0;
            m_btnEdit.Enabled = m_btnRemove.Enabled;
        }

        private void m_lstDevices_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double click goes through the same path as the Edit button.
            m_btnEdit_Click(this, null);
        }

        protected override void WndProc(ref Message message)
        {
            if (message.Msg == WM_PAINT)
            {
                // The single column is kept as wide as the list view whenever the control is painted.
                m_lstDevices.Columns[0].Width = m_lstDevices.Width - 5;
            }

            base.WndProc(ref message);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Reloading the settings each time the page loads drops any list changes that were
            // never applied.
            UpdateControlValuesFromSettings();

            base.OnLoad(e);

            // A queued ID opens a blank add panel with only the ID filled in. It is cleared
            // afterwards, so it is applied only once.
            if (!String.IsNullOrEmpty(m_toConfigure))
            {
                m_btnAdd_Click(null, null);
                m_txtId.Text = m_toConfigure;
            }
            m_toConfigure = null;
        }

        #endregion

        #region Overrides
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The button and checkbox handlers are unhooked only when components exists, just
                // before it is disposed.
                if (components != null)
                {
                    m_btnAdd.Click -= new EventHandler(m_btnAdd_Click);
                    m_btnRemove.Click -= new EventHandler(m_btnRemove_Click);
                    m_btnEdit.Click -= new EventHandler(m_btnEdit_Click);
                    m_chkJtag.CheckedChanged -= new EventHandler(m_chkJtag_CheckedChanged);
                    m_btnSave.Click -= new EventHandler(m_btnSave_Click);
                    m_btnCancel.Click -= new EventHandler(m_btnCancel_Click);

                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CyDeviceConfigurationOptions));
            m_lstDevices = new ListView();
            m_colName = new ColumnHeader();
            m_lblName = new Label();
            m_txtName = new TextBox();
            m_lblId = new Label();
            m_txtId = new CyNumberTextBox();
            m_chkSwd = new CheckBox();
            m_chkJtag = new CheckBox();
            m_lblIrSize = new Label();
            m_txtIrSize = new CyNumberTextBox();
            m_pnlEditDevice = new Panel();
            m_btnSave = new CyButton();
            m_btnCancel = new CyButton();
            m_btnEdit = new CyButton();
            m_btnRemove = new CyButton();
            m_btnAdd = new CyButton();
            m_pnlEditDevice.SuspendLayout();
            SuspendLayout();
            //
            // m_lstDevices
            //
            resources.ApplyResources(m_lstDevices, "m_lstDevices");
            m_lstDevices.Columns.AddRange(new ColumnHeader[] { m_colName });
            m_lstDevices.FullRowSelect = true;
            m_lstDevices.HeaderStyle = ColumnHeaderStyle.None;
            m_lstDevices.Name = "m_lstDevices";
            m_lstDevices.UseCompatibleStateImageBehavior = false;
            m_lstDevices.View = View.Details;
            m_lstDevices.MouseDoubleClick += new MouseEventHandler(m_lstDevices_MouseDoubleClick);
            m_lstDevices.SelectedIndexChanged += new EventHandler(m_lstDevices_SelectedIndexChanged);
            //
            // m_colName
            //
            resources.ApplyResources(m_colName, "m_colName");
            //
            // m_lblName
            //
            resources.ApplyResources(m_lblName, "m_lblName");
            m_lblName.Name = "m_lblName";
            //
            // m_txtName
            //
            resources.ApplyResources(m_txtName, "m_txtName");
            m_txtName.Name = "m_txtName";
            //
            // m_lblId
            //
            resources.ApplyResources(m_lblId, "m_lblId");
            m_lblId.Name = "m_lblId";
            //
            // m_txtId
            //
            resources.ApplyResources(m_txtId, "m_txtId");
            m_txtId.Name = "m_txtId";
            m_txtId.RequireInteger = true;
            //
            // m_chkSwd
            //
            resources.ApplyResources(m_chkSwd, "m_chkSwd");
            m_chkSwd.Name = "m_chkSwd";
            m_chkSwd.UseVisualStyleBackColor = true;
            //
            // m_chkJtag
            //
            resources.ApplyResources(m_chkJtag, "m_chkJtag");
            m_chkJtag.Name = "m_chkJtag";
            m_chkJtag.UseVisualStyleBackColor = true;
            m_chkJtag.CheckedChanged += new EventHandler(m_chkJtag_CheckedChanged);
            //
            // m_lblIrSize
            //
            resources.ApplyResources(m_lblIrSize, "m_lblIrSize");
            m_lblIrSize.Name = "m_lblIrSize";
            //
            // m_txtIrSize
            //
            resources.ApplyResources(m_txtIrSize, "m_txtIrSize");
            m_txtIrSize.Name = "m_txtIrSize";
            m_txtIrSize.RequireInteger = true;
            //
            // m_pnlEditDevice
            //
            resources.ApplyResources(m_pnlEditDevice, "m_pnlEditDevice");
            m_pnlEditDevice.BorderStyle = BorderStyle.FixedSingle;
            m_pnlEditDevice.Controls.Add(m_lblName);
            m_pnlEditDevice.Controls.Add(m_lblIrSize);
            m_pnlEditDevice.Controls.Add(m_txtName);
            m_pnlEditDevice.Controls.Add(m_txtIrSize);
            m_pnlEditDevice.Controls.Add(m_btnSave);
            m_pnlEditDevice.Controls.Add(m_lblId);
            m_pnlEditDevice.Controls.Add(m_btnCancel);
            m_pnlEditDevice.Controls.Add(m_txtId);
            m_pnlEditDevice.Controls.Add(m_chkJtag);
            m_pnlEditDevice.Controls.Add(m_chkSwd);
            m_pnlEditDevice.Name = "m_pnlEditDevice";
            //
            // m_btnSave
            //
            resources.ApplyResources(m_btnSave, "m_btnSave");
            m_btnSave.Name = "m_btnSave";
            m_btnSave.UseVisualStyleBackColor = true;
            m_btnSave.Click += new EventHandler(m_btnSave_Click);
            //
            // m_btnCancel
            //
            resources.ApplyResources(m_btnCancel, "m_btnCancel");
            m_btnCancel.Name = "m_btnCancel";
            m_btnCancel.UseVisualStyleBackColor = true;
            m_btnCancel.Click += new EventHandler(m_btnCancel_Click);
            //
            // m_btnEdit
            //
            resources.ApplyResources(m_btnEdit, "m_btnEdit");
            m_btnEdit.Name = "m_btnEdit";
            m_btnEdit.UseVisualStyleBackColor = true;
            m_btnEdit.Click += new EventHandler(m_btnEdit_Click);
            //
            // m_btnRemove
            //
            resources.ApplyResources(m_btnRemove, "m_btnRemove");
            m_btnRemove.Name = "m_btnRemove";
            m_btnRemove.UseVisualStyleBackColor = true;
            m_btnRemove.Click += new EventHandler(m_btnRemove_Click);
            //
            // m_btnAdd
            //
            resources.ApplyResources(m_btnAdd, "m_btnAdd");
            m_btnAdd.Name = "m_btnAdd";
            m_btnAdd.UseVisualStyleBackColor = true;
            m_btnAdd.Click += new EventHandler(m_btnAdd_Click);
            //
            // CyDeviceConfigurationOptions
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_pnlEditDevice);
            Controls.Add(m_btnEdit);
            Controls.Add(m_btnRemove);
            Controls.Add(m_btnAdd);
            Controls.Add(m_lstDevices);
            Name = "CyDeviceConfigurationOptions";
            m_pnlEditDevice.ResumeLayout(false);
            m_pnlEditDevice.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Attributes
        /// <summary>
        /// The Win32 paint message, matched in WndProc to resize the list's column.
        /// </summary>
        private const int WM_PAINT = 0x000F;

        private IContainer components;

        private CySavedDevicesSettings m_settings;

		private CyButton m_btnAdd;
		private CyButton m_btnEdit;
		private CyButton m_btnRemove;
		private CyButton m_btnSave;
		private CyButton m_btnCancel;
		private ColumnHeader m_colName;
		private CheckBox m_chkJtag;
		private CheckBox m_chkSwd;
		private ListView m_lstDevices;
		private Label m_lblIrSize;
		private Label m_lblId;
		private Label m_lblName;
		private Panel m_pnlEditDevice;
		private CyNumberTextBox m_txtIrSize;
		private CyNumberTextBox m_txtId;
		private TextBox m_txtName;

		/// <summary>
		/// The list item being edited; null while adding a new device or when the panel is closed.
		/// </summary>
		private ListViewItem m_item;
		/// <summary>
		/// The ID text queued by Configure, waiting for OnLoad to use it.
		/// </summary>
		private string m_toConfigure;
		#endregion
	}
}
