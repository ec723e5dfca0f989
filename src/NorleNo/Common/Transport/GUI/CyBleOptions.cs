/*
 * Presents BLE connection options: a device list filled from the channel's targets, combo boxes
 * for I/O capability and security level, and a passkey text box. The runtime constructor fills the
 * combos, selects the values held in the settings, and only then hooks the change handlers. Each
 * change goes through OptionChanged, which copies the control state into the fields through
 * ReverseSaveSettings before raising the base options-changed event. SaveSettings writes those
 * fields to the settings object and saves it, so it stores the UI state as of the last change
 * event. Device list refreshes arrive through the channel's event and are moved onto the UI thread
 * first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.GUI {
    public class CyBleOptions : BrinoVexOptions {
        /// <summary>
        /// Toggled by the scan button; ValidSettings reports false while this is set.
        /// </summary>
        private bool m_isScaning;
        private readonly ICyBleChannel m_channel;
        private CyDeviceIoCapability m_ioCapabilities;
        private CyLocalDeviceSecurityLevel m_deviceSecurity;
        private uint m_encryptionKey;
        /// <summary>
        /// Display text of the selected device row, or an empty string when no row is selected;
        /// SaveSettings stores it as the pairing device.
        /// </summary>
        private string m_device;

        public readonly ICyBleSettings Settings;
        private Action<ICyBleTarget> m_updateBleTarget;

        private System.ComponentModel.IContainer components;
        private Label m_lblScannedDevices;
        private CyTableView<CyTableViewRowSelector> m_tblDevices;
        private TextBox m_txtEncryptionKey;
        private Label m_lblEncryptionKey;
        private ComboBox m_cboIoCapabilities;
        private Label m_lblIOCapabilities;
        private ComboBox m_cboSecurityLevel;
        private Label m_lblSecurityLevel;
        private Button m_btnScan;
        private Panel m_pnlDevices;

        ///<summary>
        /// Returns the IO Capabilities selected in the combobox.
        /// Also sets the selected item in the combobox.
        /// </summary>
        public CyDeviceIoCapability IoCapabilities {
            get { return m_ioCapabilities; }
            // The field changes even when the value is not among the combo items; the combo
            // selection is then left as it was.
            set {
                m_ioCapabilities = value;
                if(m_cboIoCapabilities != null) {
                    // Selecting an item fires SelectedIndexChanged, and once handlers are hooked
                    // OptionChanged reads the same value back into the field.
                    SelectIfContains(m_cboIoCapabilities, value);
                }
            }
        }

        ///<summary>
        /// Returns the Security Level selected in the combobox.
        /// Also sets the selected item in the combobox.
        /// </summary>
        public CyLocalDeviceSecurityLevel DeviceSecurity {
            get { return m_deviceSecurity; }
            set {
                m_deviceSecurity = value;
                if(m_cboSecurityLevel != null) {
                    SelectIfContains(m_cboSecurityLevel, value);
                }
            }
        }

        ///<summary>
        /// Either returns the int in the textbox, or sets the textbox to the passed in int.
        /// </summary>
        public uint EncryptionKey {
            get { return m_encryptionKey; }
            set {
                m_encryptionKey = value;
                if(m_txtEncryptionKey != null) {
                    // Formats as eight upper-case hex digits, for example 1234 becomes
                    // "0x000004D2".
                    m_txtEncryptionKey.Text = "0x" + value.ToString("X8");
                }
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor, for use in the designer.
        /// </summary>
        private CyBleOptions() {//required for designer support
            InitializeComponent();

            // Need to make sure handle is created before modifying anything else
            // that may cause the Handle to be created and will invoke callbacks
            // and will fail.
            CreateHandle();

            // The device table is built in code rather than in InitializeComponent, with headers
            // hidden and no cell required to be current.
            m_tblDevices = new CyTableView<CyTableViewRowSelector> {
                RowHeadersVisible = false,
                ColumnHeadersVisible = false,
                DefaultCellStyle = { BorderStyle = ButtonBorderStyle.None },
                BackColor = SystemColors.ControlLightLight,
                CurrentCellRequired = false
            };

            // One column that fills the table width and cannot be edited; each row holds a single
            // text cell with the device name.
            CyTableViewColumn col = new CyTableViewColumn {
                SizeMode = CyTableViewSizeMode.Fill,
                Readonly = true
            };
            m_tblDevices.Columns.Add(col);
            m_tblDevices.Dock = DockStyle.Fill;
            m_pnlDevices.Controls.Add(m_tblDevices);
        }

        /// <summary>
        /// Constructor that is used at runtime.
        /// </summary>
        /// <param name="channel">The BLE Channel that is used to communicate with the Device</param>
        /// <param name="settings">The settings that are used to initialize the local BLE UI (stores the pairing mode and ioc)</param>
        /// <param name="updateTarget">Callback for when the target has updated.</param>
        public CyBleOptions(ICyBleChannel channel, ICyBleSettings settings, Action<ICyBleTarget> updateTarget)
            : this() {

            Settings = settings;
            m_updateBleTarget = updateTarget;

            // Combo items pair each enum value with its display name, and SelectIfContains and the
            // loops below match on the enum value.
            m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapability.DISPLAY_ONLY));
            m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapability.KEYBOARD_DISPLAY));
            m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapability.KEYBOARD_ONLY));
            m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapability.NO_INPUT_NO_OUTPUT));
            m_cboIoCapabilities.Items.Add(CreateComboBoxItem(CyDeviceIoCapability.DISPLAY_YES_NO));

            m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.NO_SECURITY));
            m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.UNAUTHENTICATED_WITH_ENCRYPTION));
            m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.AUTHENTICATED_WITH_ENCRYPTION));
            m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.UNAUTHENTICATED_WITH_DATA_SIGNING));
            m_cboSecurityLevel.Items.Add(CreateComboBoxItem(CyLocalDeviceSecurityLevel.AUTHENTICATED_WITH_DATA_SIGNING));

            m_channel = channel;
            // If no item matches the stored value, nothing is selected, SelectedIndex stays -1 and
            // ValidSettings returns false.
            foreach(CyComboItem<CyDeviceIoCapability> item in m_cboIoCapabilities.Items) {
                if(item.Item == settings.SelectedBleIoCapabilities) {
                    m_cboIoCapabilities.SelectedItem = item;
                }
            }

            foreach(CyComboItem<CyLocalDeviceSecurityLevel> item in m_cboSecurityLevel.Items) {
                if(item.Item == settings.SelectedBleSecurityLevel) {
                    m_cboSecurityLevel.SelectedItem = item;
                }
            }

            // Initial control values are set before any change handler is attached, so
            // ReverseSaveSettings is called explicitly to bring the fields in line with the
            // controls.
            m_txtEncryptionKey.Text = "0x" + settings.SelectedBlePasskey.ToString("X8");
            ReverseSaveSettings();

            UpdateDeviceList();
            // The matching removal is in Dispose.
            m_channel.OnDeviceListChanged += new EventHandler(DeviceListChanged);

            m_tblDevices.Selection.SelectionChanged += TargetDeviceChanged;
            m_cboSecurityLevel.SelectedIndexChanged += OptionChanged;
            m_cboIoCapabilities.SelectedIndexChanged += OptionChanged;
            m_txtEncryptionKey.TextChanged += OptionChanged;
            // A selection change runs both TargetDeviceChanged and OptionChanged.
            m_tblDevices.Selection.SelectionChanged += OptionChanged;


        }

        private static CyComboItem<CyDeviceIoCapability> CreateComboBoxItem(CyDeviceIoCapability enumValue) {
            return new CyComboItem<CyDeviceIoCapability>(enumValue, CyBleUtils.GetPrettyNameForEnum(enumValue));
        }

        private static CyComboItem<CyLocalDeviceSecurityLevel> CreateComboBoxItem(CyLocalDeviceSecurityLevel enumValue) {
            return new CyComboItem<CyLocalDeviceSecurityLevel>(enumValue, CyBleUtils.GetPrettyNameForEnum(enumValue));
        }


        #endregion

        /// <summary>
        ///Returns the target device of the selected row. 
        /// </summary>
        public ICyBleTarget SelectedTarget { get { return m_tblDevices.Selection.SelectedItem != null ? (ICyBleTarget)(m_tblDevices.Selection.SelectedItem).Tag : null; } }

        private void TargetDeviceChanged(object sender, EventArgs args) {
            // The row Tag holds the target object put there by UpdateDeviceList; null is passed on
            // when no row is selected.
            ICyBleTarget target = m_tblDevices.Selection.SelectedItem != null ? (ICyBleTarget)(m_tblDevices.Selection.SelectedItem).Tag : null;
            m_updateBleTarget.Invoke(target);
        }

        private void DeviceListChanged(object sender, EventArgs args) {
            // When the event arrives on another thread in a graphical app, the call is re-posted
            // through Invoke and the re-entered call then takes the else branch on the UI thread.
            if(CyApp.GetCurrentApp().IsGraphical && m_tblDevices.InvokeRequired) {
                m_tblDevices.Invoke(new Action<object, EventArgs>(DeviceListChanged), sender, args);
            }
            else {
                UpdateDeviceList();
            }
        }

        private void m_btnScan_Click(object sender, EventArgs args) {
            // Stopping restores the start label; starting clears the current rows first, so the
            // selection is lost until the device list is rebuilt.
            if(m_isScaning) {
                m_btnScan.Text = resource.BleStartScan;
                m_channel.StopScan();
            }
            else {
                m_tblDevices.Rows.Clear();
                m_btnScan.Text = resource.BleStopScan;
                m_channel.StartScan();
            }
            m_isScaning = !m_isScaning;
            // ValidSettings depends on the scan state, so listeners are notified after every
            // toggle; the null event args are not read.
            OptionChanged(this, null);
        }

        private void UpdateDeviceList() {
            string selectedText = null;
            m_tblDevices.SuspendLayout();

            if (m_tblDevices.Selection.SelectedItem != null)
            {
                // The selection is remembered by its display text because the rows are rebuilt
                // from scratch below.
                selectedText = m_tblDevices.Selection.SelectedItem.Cells[0].Value.ToString();
            }

            m_tblDevices.Rows.Clear();


            foreach (IBrinoVexTarget target in m_channel.Targets)
            {
                CyTableViewTextCell cell = new CyTableViewTextCell(false, target.DisplayName) { ToolTipText = target.Description };
                CyTableViewRow row = new CyTableViewRow();
                row.Cells.Add(cell);
                row.Tag = target;
                m_tblDevices.Rows.Add(row);
                // A new row whose name matches the previous selection is selected again; if
                // several targets share that name, the last one ends up selected.
                if (cell.Text == selectedText) {
                    m_tblDevices.Selection.SelectedItem = row;
                }
            }
            m_tblDevices.ResumeLayout();
        }


        /// <summary>
        /// Overrides since the only valid settings are when a device has been discovered, selected, the combox box itmes have been selected, and scanning is not running.
        /// </summary>
        public override bool ValidSettings {
            // The passkey text is parsed here as a uint, the same way ReverseSaveSettings reads
            // it; that method stores 0 when the parse fails.
            get { return m_tblDevices.Selection.SelectedItem != null && m_cboIoCapabilities.SelectedIndex >= 0 && m_cboSecurityLevel.SelectedIndex >= 0 && !m_isScaning && CyBasic.ParseUnsignedIntegerStrict(m_txtEncryptionKey.Text, out uint _); }

        }

        ///<summary>
        /// Saves the selected settings.
        /// </summary>
        public override void SaveSettings() {
            // The properties return the fields last filled by ReverseSaveSettings, not a fresh
            // read of the controls.
            Settings.SelectedBleIoCapabilities = IoCapabilities;
            Settings.SelectedBleSecurityLevel = DeviceSecurity;
            Settings.SelectedBlePasskey = EncryptionKey;
            Settings.SelectedBlePairingDevice = m_device;
            Settings.Save();
        }

        private void ReverseSaveSettings() {
            // When nothing is selected, the device text becomes an empty string.
            m_device = (m_tblDevices.Selection.SelectedItem != null) ? m_tblDevices.Selection.SelectedItem.Cells[0].Value.ToString() : string.Empty;
            // Passkey text that does not parse is stored as 0.
            m_encryptionKey = (CyBasic.ParseUnsignedIntegerStrict(m_txtEncryptionKey.Text, out uint value)) ? value : 0;
            // With no combo selection, the value from the settings object is kept.
            m_ioCapabilities = m_cboIoCapabilities.SelectedItem != null ? ((CyComboItem<CyDeviceIoCapability>)m_cboIoCapabilities.SelectedItem).Item : Settings.SelectedBleIoCapabilities;
            m_deviceSecurity = m_cboSecurityLevel.SelectedItem != null ? ((CyComboItem<CyLocalDeviceSecurityLevel>)m_cboSecurityLevel.SelectedItem).Item : Settings.SelectedBleSecurityLevel;
        }

        /// <summary>
        /// The order matters: the fields are refreshed before listeners are told, so a listener
        /// calling SaveSettings or the properties sees the new values.
        /// </summary>
        private void OptionChanged(object sender, System.EventArgs e) {
            ReverseSaveSettings();
            DoOptionsChanged();
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(m_channel != null) {
                    // A new delegate instance still removes the earlier subscription, because
                    // delegate equality compares target and method.
                    m_channel.OnDeviceListChanged -= new EventHandler(DeviceListChanged);
                }
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent() {
            this.m_lblScannedDevices = new Label();
            this.m_txtEncryptionKey = new TextBox();
            this.m_lblEncryptionKey = new Label();
            this.m_cboIoCapabilities = new ComboBox();
            this.m_lblIOCapabilities = new Label();
            this.m_cboSecurityLevel = new ComboBox();
            this.m_lblSecurityLevel = new Label();
            this.m_btnScan = new Button();
            this.m_pnlDevices = new Panel();
            this.SuspendLayout();
            // 
            // m_lblScannedDevices
            // 
            this.m_lblScannedDevices.AutoSize = true;
            this.m_lblScannedDevices.Location = new Point(4, 6);
            this.m_lblScannedDevices.Margin = new Padding(2, 0, 2, 0);
            this.m_lblScannedDevices.Name = "m_lblScannedDevices";
            this.m_lblScannedDevices.Size = new Size(95, 13);
            this.m_lblScannedDevices.TabIndex = 0;
            this.m_lblScannedDevices.Text = "Scanned Devices:";
            // 
            // m_txtEncryptionKey
            // 
            this.m_txtEncryptionKey.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_txtEncryptionKey.Location = new Point(7, 194);
            this.m_txtEncryptionKey.Margin = new Padding(2);
            this.m_txtEncryptionKey.Name = "m_txtEncryptionKey";
            this.m_txtEncryptionKey.Size = new Size(186, 20);
            this.m_txtEncryptionKey.TabIndex = 8;
            // 
            // m_lblEncryptionKey
            // 
            this.m_lblEncryptionKey.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_lblEncryptionKey.AutoSize = true;
            this.m_lblEncryptionKey.Location = new Point(4, 179);
            this.m_lblEncryptionKey.Margin = new Padding(2, 0, 2, 0);
            this.m_lblEncryptionKey.Name = "m_lblEncryptionKey";
            this.m_lblEncryptionKey.Size = new Size(81, 13);
            this.m_lblEncryptionKey.TabIndex = 7;
            this.m_lblEncryptionKey.Text = "Encryption Key:";
            // 
            // m_cboIoCapabilities
            // 
            this.m_cboIoCapabilities.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_cboIoCapabilities.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cboIoCapabilities.FormattingEnabled = true;
            this.m_cboIoCapabilities.Location = new Point(7, 156);
            this.m_cboIoCapabilities.Margin = new Padding(2);
            this.m_cboIoCapabilities.Name = "m_cboIoCapabilities";
            this.m_cboIoCapabilities.Size = new Size(186, 21);
            this.m_cboIoCapabilities.TabIndex = 6;
            // 
            // m_lblIOCapabilities
            // 
            this.m_lblIOCapabilities.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_lblIOCapabilities.AutoSize = true;
            this.m_lblIOCapabilities.Location = new Point(4, 141);
            this.m_lblIOCapabilities.Margin = new Padding(2, 0, 2, 0);
            this.m_lblIOCapabilities.Name = "m_lblIOCapabilities";
            this.m_lblIOCapabilities.Size = new Size(82, 13);
            this.m_lblIOCapabilities.TabIndex = 5;
            this.m_lblIOCapabilities.Text = "I/O Capabilities:";
            // 
            // m_cboSecurityLevel
            // 
            this.m_cboSecurityLevel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_cboSecurityLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cboSecurityLevel.FormattingEnabled = true;
            this.m_cboSecurityLevel.Location = new Point(7, 118);
            this.m_cboSecurityLevel.Margin = new Padding(2);
            this.m_cboSecurityLevel.Name = "m_cboSecurityLevel";
            this.m_cboSecurityLevel.Size = new Size(186, 21);
            this.m_cboSecurityLevel.TabIndex = 4;
            // 
            // m_lblSecurityLevel
            // 
            this.m_lblSecurityLevel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_lblSecurityLevel.AutoSize = true;
            this.m_lblSecurityLevel.Location = new Point(4, 103);
            this.m_lblSecurityLevel.Margin = new Padding(2, 0, 2, 0);
            this.m_lblSecurityLevel.Name = "m_lblSecurityLevel";
            this.m_lblSecurityLevel.Size = new Size(77, 13);
            this.m_lblSecurityLevel.TabIndex = 3;
            this.m_lblSecurityLevel.Text = "Security Level:";
            // 
            // m_btnScan
            // 
            this.m_btnScan.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_btnScan.Location = new Point(128, 2);
            this.m_btnScan.Margin = new Padding(2);
            this.m_btnScan.Name = "m_btnScan";
            this.m_btnScan.Size = new Size(65, 21);
            this.m_btnScan.TabIndex = 1;
            this.m_btnScan.Text = "Start Scan";
            this.m_btnScan.UseVisualStyleBackColor = true;
            this.m_btnScan.Click += new EventHandler(this.m_btnScan_Click);
            // 
            // m_pnlDevices
            // 
            this.m_pnlDevices.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_pnlDevices.BorderStyle = BorderStyle.FixedSingle;
            this.m_pnlDevices.Location = new Point(7, 27);
            this.m_pnlDevices.Margin = new Padding(2);
            this.m_pnlDevices.Name = "m_pnlDevices";
            this.m_pnlDevices.Size = new Size(186, 74);
            this.m_pnlDevices.TabIndex = 2;
            // 
            // CyBleOptions
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_pnlDevices);
            this.Controls.Add(this.m_txtEncryptionKey);
            this.Controls.Add(this.m_lblEncryptionKey);
            this.Controls.Add(this.m_cboIoCapabilities);
            this.Controls.Add(this.m_lblIOCapabilities);
            this.Controls.Add(this.m_cboSecurityLevel);
            this.Controls.Add(this.m_lblSecurityLevel);
            this.Controls.Add(this.m_lblScannedDevices);
            this.Controls.Add(this.m_btnScan);
            this.Margin = new Padding(2);
            this.Name = "CyBleOptions";
            this.Size = new Size(200, 216);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
