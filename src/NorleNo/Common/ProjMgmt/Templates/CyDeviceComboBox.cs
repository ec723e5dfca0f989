/*
 * Offers a device pick list for a set of hardware dies in a drop-down-only combo box. Each rebuild
 * lists, in order, the device picked in the device selector, each die's last-used device where one
 * is recorded, each die's default device, and a final entry that opens the device selector.
 * Choosing that final entry runs the selector filtered to the dies' devices; OK makes the picked
 * device the first, selected item, while Cancel returns to the earlier pick. State and CyState let
 * callers save and restore the pick and the selector device across rebuilds. SetDcContainers must
 * run before any rebuild, since each rebuild walks the containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Common.ProjMgmt.Model;


namespace NorleNo.Common.ProjMgmt.Templates
{
    public class CyDeviceComboBox : System.Windows.Forms.ComboBox
    {
        /// <summary>
        /// Hardware dies whose last-used and default devices fill the list; also used to filter
        /// which devices the selector shows.
        /// </summary>
        private IEnumerable<ICyDcHardwareDie> m_dcContainers;
        /// <summary>
        /// Device last chosen in the device selector; shown as the first item while non-null.
        /// </summary>
        private ICyDcDevice m_devSelSelectedDevice;

        /// <summary>
        /// Last selected item that is not the launch entry, so Cancel in the selector can return to
        /// it and the selector can open on its device.
        /// </summary>
        private object m_lastSelectedDevice;

        public CyDeviceComboBox()
        {
            // DropDownList makes the box non-editable, so the user can only pick listed entries.
            this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_dcContainers = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Snapshot of the selected item and the selector device. Setting it rebuilds the list and
        /// reselects an equal item if one still exists, else the first item; null clears the
        /// selector device.
        /// </summary>
        public CyState State
        {
            get
            {
                return new CyState(SelectedItem, m_devSelSelectedDevice);
            }

            set
            {
                if (value != null)
                {
                    m_devSelSelectedDevice = value.DevSelDevice;
                    ResetToDefaults();

                    // Items match by Equals, so a wrapper for the same device and type matches
                    // even though the rebuild created new objects.
                    bool found = false;
                    foreach( var item in Items)
                    {
                        if (item.Equals(value.SelectedObject))
                        {
                            SelectedItem = item;
                            found = true;
                            break;
                        }
                    }

                    // Falls back to the first entry when the saved item is no longer listed.
                    if (!found && SelectedIndex != 0)
                    {
                        SelectedIndex = 0;
                    }
                }
                else
                {
                    m_devSelSelectedDevice = null;
                    SelectedIndex = 0;
                    ResetToDefaults();
                }
            }
        }

        /// <summary>
        /// Rebuilds Items in display order and keeps the current pick when an equal item survives.
        /// The launch entry is never carried over, so if it was selected the pick falls to index 0.
        /// </summary>
        private void ResetToDefaults()
        {
            // With 4 items and index 3 selected, 3 == 4 - 1 means the launch entry is selected, so
            // nothing is kept.
            object selected = SelectedIndex != Items.Count - 1 ? SelectedItem : null;
            Items.Clear();

            AddDeviceSelectedFromDevSel();

            AddLastUsedDevices();
            AddDcElementContainerDefaultDevices();

            // add the option to launch device sel
            Items.Add(CyPrjMgmtResource.LaunchDevSel);

            if (selected != null && Items.Contains(selected))
            {
                SelectedItem = selected;
            }
            else
            {
                SelectedIndex = 0;
            }
        }

        private void AddDeviceSelectedFromDevSel()
        {
            if (m_devSelSelectedDevice != null)
            {
                // Empty category because the DevSel label shows only the part number.
                CyDeviceWrapper devWrapper = new CyDeviceWrapper(CyDeviceWrapper.CyDeviceType.DevSel, m_devSelSelectedDevice, string.Empty);
                Items.Add(devWrapper);
            }
        }

        private void AddDcElementContainerDefaultDevices()
        {
            // Every container gets an entry even if its default also appears as last-used; the two
            // wrappers differ by type, so both stay.
            foreach (ICyDcContainer container in m_dcContainers)
            {
                ICyDcDevice defaultDevice = container.DefaultDevice;

                CyDeviceWrapper defaultDevWrapper = new CyDeviceWrapper(CyDeviceWrapper.CyDeviceType.Default, defaultDevice, container.DisplayName);
                Items.Add(defaultDevWrapper);
            }
        }

        private void AddLastUsedDevices()
        {
            CyDeviceSelectorPlugin devSel = CyDeviceSelectorPlugin.GetAppPlugin();

            foreach( ICyDcHardwareDie container in m_dcContainers)
            {
                ICyDcDevice lastUsedDevice = devSel.GetLastSelectedDevice(container);
                // Dies with no recorded last device add nothing.
                if (lastUsedDevice != null)
                {
                    CyDeviceWrapper wrapper = new CyDeviceWrapper(CyDeviceWrapper.CyDeviceType.LastUsed, lastUsedDevice, container.DisplayName);
                    Items.Add(wrapper);
                }
            }
        }

        /// <summary>
        /// Compares the selected item's label text with the resource string.
        /// </summary>
        private bool LaunchDevSelSelected
        {
            get
            {
                return SelectedItem.ToString() == CyPrjMgmtResource.LaunchDevSel;
            }
        }

        public ICyDcDevice SelectedDevice
        {
            get
            {
                // Null when nothing or the launch entry is selected.
                return ((SelectedItem is CyDeviceWrapper) ? ((CyDeviceWrapper)SelectedItem).Device : null);
            }
        }

        public void SetDcContainers(IEnumerable<ICyDcHardwareDie> dcContainers)
        {
            // Clears the selector pick and rebuilds for the new containers.
            m_dcContainers = dcContainers;
            m_devSelSelectedDevice = null;
            ResetToDefaults();
        }

        /// <summary>
        /// Picking the launch entry opens the device selector instead of keeping that entry as the
        /// pick; any other pick is recorded in m_lastSelectedDevice.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (LaunchDevSelSelected)
            {
                CyDeviceSelectorPlugin devSel = CyDeviceSelectorPlugin.GetAppPlugin();
                if (devSel != null)
                {
                    // The cast holds because every item other than the launch entry is a
                    // CyDeviceWrapper; the selector opens on the last real pick, or on none.
                    CyDeviceWrapper lastSelDeviceWrapper = (m_lastSelectedDevice != null) ? (CyDeviceWrapper)m_lastSelectedDevice : null;
                    ICyDcDevice lastSelectedDevice = (lastSelDeviceWrapper != null) ? lastSelDeviceWrapper.Device : null;
                    devSel.SelectedDevice = lastSelectedDevice;

                    List<ICyDcHardwareDie> dieContainers = new List<ICyDcHardwareDie>(m_dcContainers);
                    // With exactly one die the title names that die; otherwise the selector's
                    // default title is used.
                    if (dieContainers.Count == 1)
                    {
                        devSel.DeviceSelectorTitleText = String.Format(CyPrjMgmtResource.ArchDevSelTitleFmtString, dieContainers[0].DisplayName);
                    }
                    else
                    {
                        devSel.DeviceSelectorTitleText = devSel.DefaultTitleText;
                    }

                    // The selector lists only devices belonging to these containers.
                    if (devSel.ShowDevSel(this.FindForm(), DeviceShouldBeDisplayed) == System.Windows.Forms.DialogResult.OK)
                    {
                        m_devSelSelectedDevice = devSel.SelectedDevice;
                        // The rebuild puts the new device first and, because the launch entry was
                        // selected, selects index 0, which is that device.
                        ResetToDefaults();
                    }
                    else
                    {
                        // Setting the earlier item raises this handler again, which records it as
                        // the last pick.
                        SelectedItem = m_lastSelectedDevice;
                    }
                }
            }
            else
            {
                m_lastSelectedDevice = SelectedItem;
            }
            base.OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// Uses == on the interface, so a device passes only if it is the same object as one
        /// returned by a container's GetDevices.
        /// </summary>
        private bool DeviceShouldBeDisplayed(ICyDcDevice device)
        {
            foreach (ICyDcContainer container in m_dcContainers)           
            { 
                foreach (ICyDcDevice containerDevice in container.GetDevices())
                {
                    if (containerDevice == device)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// List entry pairing a device with the reason it is offered; ToString gives the label
        /// shown in the box.
        /// </summary>
        private class CyDeviceWrapper
        {
            public enum CyDeviceType
            {
                LastUsed,
                Default,
                DevSel
            }

            private CyDeviceType m_type;
            private ICyDcDevice m_device;
            private string m_category;

            public CyDeviceWrapper(CyDeviceType type, ICyDcDevice device, string category)
            {
                m_type = type;
                m_device = device;
                m_category = category;
            }

            public ICyDcDevice Device { get { return m_device; }}

            public CyDeviceType DeviceType { get { return m_type; } }

            public override string ToString()
            {
                switch (DeviceType)
                {
                    case CyDeviceType.LastUsed:
                        return String.Format(CyPrjMgmtResource.LastUsedDeviceFmtString, Device.PartNumber, m_category);
                    case CyDeviceType.Default:
                        return String.Format(CyPrjMgmtResource.DefaultDeviceFmtString, Device.PartNumber, m_category);
                    case CyDeviceType.DevSel:
                        return Device.PartNumber;
                    default:
                        return Device.PartNumber;
                }
            }

            /// <summary>
            /// Equality needs the same device and the same type, so one part offered as last-used
            /// and as default gives two entries; GetHashCode combines both fields to match.
            /// </summary>
            public override bool Equals(object obj)
            {
                CyDeviceWrapper wrapper = obj as CyDeviceWrapper;
                return (wrapper != null &&
                        Device.Equals(wrapper.Device) &&
                        DeviceType == wrapper.DeviceType);
            }

            public override int GetHashCode()
            {
                return Device.GetHashCode() ^ DeviceType.GetHashCode();
            }
        }

        /// <summary>
        /// Opaque snapshot used by State; only this assembly can build it or read its fields.
        /// </summary>
        public class CyState
        {
            /// <summary>No saved pick: the box keeps the selection it makes itself.</summary>
            internal static readonly CyState DEFAULT = null;

            private object m_selectedObject;
            private ICyDcDevice m_devSelDevice;

            internal CyState(object selectedOject, ICyDcDevice devSelDevice)
            {
                m_selectedObject = selectedOject;
                m_devSelDevice = devSelDevice;
            }

            internal object SelectedObject
            {
                get
                {
                    return m_selectedObject;
                }
            }

            internal ICyDcDevice DevSelDevice
            {
                get
                {
                    return m_devSelDevice;
                }
            }
        }

        private string m_templateName = String.Empty;
    }
}
