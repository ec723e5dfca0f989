/*
 * Two-combo device picker for the new-project wizard. The first combo lists marketing families
 * that have valid devices. The second lists that family's series, optional remembered entries, and
 * a final item that opens the device selector dialog. FillFamilyComboBox runs once at
 * construction, and each family change rebuilds the series list through FillSeriesComboBox, which
 * selects the first entry and raises DeviceChanged. Two per-family dictionaries keep the last-used
 * device and the device picked in the dialog or typed in, so they survive rebuilds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjDeviceControl : UserControl
    {
        private IContainer components;
        private ComboBox m_cbFamily;
        private ComboBox m_cbSeries;

        /// <summary>
        /// Filled once in FillFamilyComboBox from the device selector plugin; only families with a
        /// last selected device get an entry.
        /// </summary>
        private Dictionary<ICyDcMarketingFamily, CyComboItem<ICyDcDevice>> m_lastUsedDevices =
            new Dictionary<ICyDcMarketingFamily, CyComboItem<ICyDcDevice>>();
        /// <summary>
        /// Holds the device picked in the selector dialog or typed into the series combo; a later
        /// pick for the same family overwrites it.
        /// </summary>
        private Dictionary<ICyDcMarketingFamily, CyComboItem<ICyDcDevice>> m_devSelectorDevices =
            new Dictionary<ICyDcMarketingFamily, CyComboItem<ICyDcDevice>>();
        /// <summary>
        /// Series index recorded after the last selection change, restored when the selector dialog
        /// is not confirmed; -1 means nothing selected.
        /// </summary>
        private int m_prevSelectedSeriesIndex = -1;

        public CyNewPrjDeviceControl()
        {
            InitializeComponent();

            // Only enable series combo text editing when debugging perf
            m_cbSeries.DropDownStyle = CyApp.Current != null &&
                CyApp.Current.ContainsCommandLineArg("-.perflogdata") ?
                ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;

            // Validating resolves typed text, which the series combo accepts only in DropDown
            // mode.
            m_cbSeries.Validating += new CancelEventHandler(m_cbSeries_Validating);
            // Filling the families also selects one and fills the series combo, so the control
            // starts with a device chosen when the catalog has any.
            FillFamilyComboBox();
        }

        public ICyDcDevice SelectedDevice
        {
            get
            {
                // The launch item is a plain string, so the cast yields null and the property
                // returns null while it is selected.
                CyComboItem<ICyDcDevice> devItem = m_cbSeries.SelectedItem as CyComboItem<ICyDcDevice>;
                return devItem == null ? null : devItem.Item;
            }
            set
            {
                // A null value is ignored and leaves the current selection unchanged.
                if (value != null)
                {
                    m_cbFamily.SelectedItem = value.MarketingSeries.MarketingFamily;
                    FillSeriesComboBox(value.MarketingSeries.MarketingFamily);

                    // Matches by reference; if no entry holds this exact device, the entry at
                    // index 0 chosen by FillSeriesComboBox stays selected.
                    foreach (object obj in m_cbSeries.Items)
                    {
                        CyComboItem<ICyDcDevice> item = obj as CyComboItem<ICyDcDevice>;
                        if (item != null && item.Item == value)
                        {
                            m_cbSeries.SelectedItem = obj;
                            break;
                        }
                    }
                }
            }
        }

        public void SetMarketingSeries(ICyDcMarketingSeries series)
        {
            m_cbFamily.SelectedItem = series.MarketingFamily;
            FillSeriesComboBox(series.MarketingFamily);            

            foreach (object obj in m_cbSeries.Items)
            {
                CyComboItem<ICyDcDevice> item = obj as CyComboItem<ICyDcDevice>;
                // Matches on the entry device's series, so a remembered entry at the top of the
                // list can win over the plain series entry.
                if (item != null && item.Item.MarketingSeries == series)
                {
                    m_cbSeries.SelectedItem = obj;
                    break;
                }
            }
        }

        private void FillFamilyComboBox()
        {
            CyDeviceSelectorPlugin plugin = CyDeviceSelectorPlugin.GetAppPlugin();
            CyDcPlugin catalogPlugin = CyDcPlugin.GetAppPlugin();
            ICyDcCatalog catalog = catalogPlugin != null ? catalogPlugin.DeviceCatalog : null;

            // Without a catalog both combos stay empty.
            if (catalog == null)
            {
                return;
            }

            foreach (ICyDcMarketingFamily entry in catalog.MarketingFamilies)
            {
                // Families without valid devices are left out and can never be selected.
                if (entry.HasValidDevices)
                {
                    m_cbFamily.Items.Add(entry);

                    ICyDcDevice lastDevice = plugin.GetLastSelectedDevice(entry);
                    if (lastDevice != null)
                    {
                        m_lastUsedDevices[entry] = CreateLastUsedItem(lastDevice);
                    }
                }
            }            

            // Initialize selection
            {
                // Prefers the family of the overall last selected device; otherwise the first
                // family, or none when the list is empty.
                ICyDcDevice selected = catalog.GetDevice(plugin.GetLastSelectedDevice());
                
                if (selected != null)
                {
                    m_cbFamily.SelectedItem = selected.MarketingSeries.MarketingFamily;
                }
                else
                {
                    m_cbFamily.SelectedIndex = m_cbFamily.Items.Count > 0 ? 0 : -1;
                }
            
                // With no family this still clears the series combo and raises DeviceChanged.
                FillSeriesComboBox(m_cbFamily.SelectedItem as ICyDcMarketingFamily);
            }
        }

        private void FillSeriesComboBox(ICyDcMarketingFamily family)
        {
            m_cbSeries.Items.Clear();
            
            if (family != null)
            {
                foreach (ICyDcMarketingSeries series in family.MarketingSeries)
                {
                    if (series.HasValidDevices)
                    {
                        m_cbSeries.Items.Add(CreateSeriesItem(series));
                    }
                }

                // Sort the series items once, then keep later inserts in place
                m_cbSeries.Sorted = true;
                // Turning Sorted off again lets the Insert calls below put remembered entries at
                // the top instead of sorting them in.
                m_cbSeries.Sorted = false;

                CyComboItem<ICyDcDevice> lastUsedItem;
                if (m_lastUsedDevices.TryGetValue(family, out lastUsedItem))
                {
                    m_cbSeries.Items.Insert(0, lastUsedItem);
                }

                CyComboItem<ICyDcDevice> devSelectorItem;
                if (m_devSelectorDevices.TryGetValue(family, out devSelectorItem))
                {
                    // Inserted after the last-used entry so it ends above it, giving e.g.
                    // [selector pick, last used, series A, series B, launch item].
                    m_cbSeries.Items.Insert(0, devSelectorItem);
                }

                // The launch item is a plain string rather than a CyComboItem, which is how the
                // selection handler recognises it.
                m_cbSeries.Items.Add(CyPrjMgmtResource.LaunchDevSel);
            }

            // If the family has no valid series and no remembered entries, index 0 is the launch
            // item, so the selector dialog opens.
            m_cbSeries.SelectedIndex = m_cbSeries.Items.Count > 0 ? 0 : -1;
            // Setting the index also runs m_cbSeries_SelectedIndexChanged, which raises
            // DeviceChanged too, so listeners can be notified twice.
            CyBasic.RaiseEvent(DeviceChanged, this, null);
        }

        private void m_cbFamily_SelectedIndexChanged(object sender, EventArgs e)
        {
            ICyDcMarketingFamily family = (ICyDcMarketingFamily)m_cbFamily.SelectedItem;
            // On a cleared family selection the series list is left as it was.
            if (family != null)
            {
                FillSeriesComboBox(family);
            }
        }

        private void m_cbSeries_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_cbSeries.SelectedItem != null &&
                m_cbSeries.SelectedItem.ToString() == CyPrjMgmtResource.LaunchDevSel)
            {
                ICyDcMarketingFamily family = m_cbFamily.SelectedItem as ICyDcMarketingFamily;
                
                CyDeviceSelectorPlugin plugin = CyDeviceSelectorPlugin.GetAppPlugin();
                if (plugin != null)
                {                    
                    // The delegate limits the dialog to devices of the current family.
                    if (plugin.ShowDevSel(FindForm(),
                        /* Pre-Filter*/ delegate(ICyDcDevice device) { return device.MarketingSeries.MarketingFamily == family; })
                        == DialogResult.OK)
                    {
                        // The rebuild selects the new entry at index 0, re-entering this handler
                        // through the index change.
                        m_devSelectorDevices[family] = CreateDeviceItem(plugin.SelectedDevice);
                        FillSeriesComboBox(family);
                    }
                    else
                    {
                        // Restoring the index re-enters this handler with a non-launch item, which
                        // raises DeviceChanged and records the index again.
                        m_cbSeries.SelectedIndex = m_prevSelectedSeriesIndex;
                    }
                }
            }

            CyBasic.RaiseEvent(DeviceChanged, this, null);
            // Recorded last so it reflects any change made by the dialog branch.
            m_prevSelectedSeriesIndex = m_cbSeries.SelectedIndex;
        }

        /// <summary>
        /// Runs when focus leaves the series combo and does nothing when an entry is selected;
        /// otherwise the typed text is matched against entry texts, then looked up as a device of
        /// the selected family.
        /// </summary>
        private void m_cbSeries_Validating(object sender, CancelEventArgs e)
        {
            if (m_cbSeries.SelectedItem == null)
            {
                string deviceItemText = m_cbSeries.Text;
                foreach(object item in m_cbSeries.Items)
                {
                    CyComboItem<ICyDcDevice> deviceItem = item as CyComboItem<ICyDcDevice>;
                    if (item != null && item.ToString() == deviceItemText)
                    {
                       m_cbSeries.SelectedItem = deviceItem;
                       CyBasic.RaiseEvent(DeviceChanged, this, EventArgs.Empty);
                       return;
                    }
                }

                ICyDcMarketingFamily selectedFamily = m_cbFamily.SelectedItem as ICyDcMarketingFamily;
                if (selectedFamily != null)
                {
                    ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
                    // A found device becomes the family's selector entry and, after the rebuild,
                    // the first and selected entry.
                    ICyDcDevice foundDevice = selectedFamily.GetDevice(deviceItemText);

                    if (foundDevice != null)
                    {
                        m_devSelectorDevices[selectedFamily] = CreateDeviceItem(foundDevice);
                        FillSeriesComboBox(selectedFamily);
                        CyBasic.RaiseEvent(DeviceChanged, this, EventArgs.Empty);
                    }
                    else
                    {
                        // Unknown text shows a message and cancels validation, keeping focus in
                        // the combo.
                        CyApp.CurrentMsgMgr.DeviceNotFound(deviceItemText, selectedFamily.Name);
                        e.Cancel = true;
                    }
                }                
            }
        } 
        
        private CyComboItem<ICyDcDevice> CreateDeviceItem(ICyDcDevice device)
        {
            // Labelled by part number alone, unlike the last-used entry.
            return new CyComboItem<ICyDcDevice>(device, device.PartNumber);
        }

        private CyComboItem<ICyDcDevice> CreateSeriesItem(ICyDcMarketingSeries series)
        {
            // A series entry stands for the series' default device, so picking a series yields
            // that device.
            return new CyComboItem<ICyDcDevice>(series.DefaultDevice, series.Name);
        }

        private CyComboItem<ICyDcDevice> CreateLastUsedItem(ICyDcDevice device)
        {
            // Label is the LastUsed resource text, a colon, then the part number.
            return new CyComboItem<ICyDcDevice>(device,
                string.Format("{0}: {1}", CyPrjMgmtResource.LastUsed, device.PartNumber));
        }

        #region Event

        /// <summary>
        /// Raised with null or empty arguments on each series rebuild, selection change, or
        /// resolved typed entry.
        /// </summary>
        public event EventHandler DeviceChanged;

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the handlers added in InitializeComponent and the constructor before the
                // components are disposed.
                m_cbFamily.SelectedIndexChanged -= new EventHandler(m_cbFamily_SelectedIndexChanged);
                m_cbSeries.SelectedIndexChanged -= new EventHandler(m_cbSeries_SelectedIndexChanged);
                m_cbSeries.Validating -= new CancelEventHandler(m_cbSeries_Validating);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_cbFamily = new ComboBox();
            this.m_cbSeries = new ComboBox();
            this.SuspendLayout();
            // 
            // m_cbFamily
            // 
            this.m_cbFamily.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cbFamily.FormattingEnabled = true;
            this.m_cbFamily.Location = new Point(0, 0);
            this.m_cbFamily.Margin = new Padding(0, 0, 3, 0);
            this.m_cbFamily.Name = "m_cbArchitecture";
            this.m_cbFamily.Size = new Size(110, 21);
            this.m_cbFamily.TabIndex = 0;
            this.m_cbFamily.SelectedIndexChanged += new EventHandler(this.m_cbFamily_SelectedIndexChanged);
            // 
            // m_cbSeries
            // 
            this.m_cbSeries.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_cbSeries.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cbSeries.FormattingEnabled = true;
            this.m_cbSeries.Location = new Point(116, 0);
            this.m_cbSeries.Margin = new Padding(3, 0, 0, 0);
            this.m_cbSeries.Name = "m_cbDevice";
            this.m_cbSeries.Size = new Size(224, 21);
            this.m_cbSeries.TabIndex = 1;
            this.m_cbSeries.SelectedIndexChanged += new EventHandler(this.m_cbSeries_SelectedIndexChanged);
            // 
            // CyNewPrjDeviceControl
            // 
            this.AutoSize = true;
            this.Controls.Add(this.m_cbSeries);
            this.Controls.Add(this.m_cbFamily);
            this.Name = "CyNewPrjDeviceControl";
            this.Size = new Size(342, 23);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
