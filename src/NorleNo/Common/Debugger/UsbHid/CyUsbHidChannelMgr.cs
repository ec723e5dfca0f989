/*
 * Tracks the HID device interfaces currently present on the machine and keeps one channel object
 * per device path. The constructor scans once, then hands UpdateChannels to a CyHardwareDetect, so
 * later rescans go through that same method. Each rescan builds a fresh dictionary under
 * BrinoVexUtils.TransportLock. It reuses channel objects for paths seen before, creates new ones
 * for unseen paths, and treats any leftovers as removed. The same lock guards event subscription
 * and the Channels snapshot, and the added and removed events are raised after the lock block
 * ends.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Diagnostics;

using NorleNo.Common.Base;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.UsbHid
{
    /// <summary>
    /// The Guid property returns this value through typeof(...).GUID, so the two stay in step.
    /// </summary>
    [Guid("93DC5C16-CB17-4aa8-81C1-DAFBE46A2A6D")]
    public class CyUsbHidChannelMgr : ICyChannelMgr, IDisposable
    {
        #region Members

        private const string SERIALIZED_NAME = "USB";
        /// <summary>
        /// SetupAPI flags combined at the SetupDiGetClassDevs call: list only devices currently
        /// present, and treat the class GUID as a device interface class.
        /// </summary>
        private const uint DigcfPresent = 0x00000002;
        private const uint DigcfDeviceinterface = 0x00000010;

        #endregion Members

        #region ICyChannelMgr Members

        public string Serialize
        {
            get { return SERIALIZED_NAME; }
        }

        public Guid Guid
        {
            get { return typeof(CyUsbHidChannelMgr).GUID; }
        }

        bool ICyChannelMgr.IsSimulation
        {
            get { return false; }
        }

        string ICyChannelMgr.SettingsFilePath
        {
            get { return null; }
        }

        public IEnumerable<IBrinoVexChannel> Channels
        {
            get
            {
                // Returns a copy taken under the lock, so callers can enumerate it while a rescan
                // replaces m_channels.
                lock (BrinoVexUtils.TransportLock)
                {
                    return new List<IBrinoVexChannel>(m_channels.Values);
                }
            }
        }

        private event EventHandler<EventArgs> m_addedEvt;

        private event EventHandler<EventArgs> m_removedEvt;

        public event EventHandler<EventArgs> ChannelAddedEvent
        {
            // Subscription is serialized on the same lock that UpdateChannels holds while it
            // rewrites the channel set.
            add { lock (BrinoVexUtils.TransportLock) { this.m_addedEvt += value; } }
            remove { lock (BrinoVexUtils.TransportLock) { this.m_addedEvt -= value; } }
        }

        public event EventHandler<EventArgs> ChannelRemovedEvent
        {
            add { lock (BrinoVexUtils.TransportLock) { this.m_removedEvt += value; } }
            remove { lock (BrinoVexUtils.TransportLock) { this.m_removedEvt -= value; } }
        }

        #endregion ICyChannelMgr Members

        #region Constructor/Destructor

        public CyUsbHidChannelMgr()
        {
            // Must exist before the detector is created and before the first scan, since
            // UpdateChannels reads entries from it and moves them out.
            m_channels = new CyDictionary<string, IBrinoVexChannel>();

            Guid hidGuid;
            CyWin32Usb.HidD_GetHidGuid(out hidGuid);

            m_hwDetect = new CyHardwareDetect(this.UpdateChannels, hidGuid);
            // The initial scan lets callers see the devices present at construction without
            // waiting for a hardware notification.
            UpdateChannels(true);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CyUsbHidChannelMgr()
        {
            Dispose(false);
        }

        public void Dispose(bool wasUser)
        {
            // Only explicit disposal releases the detector; the finalizer path does nothing.
            // Nulling inside the null check makes a second Dispose a no-op.
            if (wasUser)
            {
                if (null != m_hwDetect)
                {
                    m_hwDetect.Dispose();
                    m_hwDetect = null;
                    m_channels = null;
                }
            }
        }

        #endregion Constructor/Destructor

        #region Utility Methods

        private void UpdateChannels(bool added)
        {
            bool changed = false;
            bool removed = false;

            CyDictionary<string, IBrinoVexChannel> newChannels = new CyDictionary<string, IBrinoVexChannel>();

            lock (BrinoVexUtils.TransportLock)
            {

                //Determine current list of chips
                Guid hidClassguid;
                CyWin32Usb.HidD_GetHidGuid(out hidClassguid);
                IntPtr hDevInfoSet = CyWin32Usb.SetupDiGetClassDevs(ref hidClassguid, null, IntPtr.Zero, DigcfPresent | DigcfDeviceinterface);
                try
                {
                    uint idx = 0;
                    CyWin32Usb.DeviceInterfaceData deviceInterfaceData = new CyWin32Usb.DeviceInterfaceData();
                    // The interface data struct must carry its own size before
                    // SetupDiEnumDeviceInterfaces will fill it.
                    deviceInterfaceData.Size = Marshal.SizeOf(deviceInterfaceData);
                    // The index walks the interface list from 0 until the enumeration call returns
                    // false, which ends the loop.
                    while (CyWin32Usb.SetupDiEnumDeviceInterfaces(hDevInfoSet, 0, ref hidClassguid, idx, ref deviceInterfaceData))
                    {
                        string devicePath = GetDevicePath(hDevInfoSet, ref deviceInterfaceData);

                        // Only continue if this is a supported devicem otherwise move on
                        // to the next enumerated device
                        if (IsSupportedDevice(devicePath))
                        {
                            // Known paths are moved rather than copied, so whatever remains in
                            // m_channels after the loop is a device that is no longer present.
                            if (m_channels.ContainsKey(devicePath))
                            {
                                newChannels.Add(devicePath, m_channels[devicePath]);
                                m_channels.Remove(devicePath);
                            }
                            else
                            {
                                CyUsbHidChannel newChannel = this.CreateChannel(devicePath);
                                newChannels.Add(devicePath, newChannel);
                                changed = true;
                            }
                        }
                        idx++;
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                    // Enumeration stopped early; channels not yet visited are kept.
                    foreach (KeyValuePair<string, IBrinoVexChannel> entry in m_channels)
                    {
                        newChannels.Add(entry.Key, entry.Value);
                    }
                    // Emptying m_channels here keeps the check below from reporting removals after
                    // a failed enumeration.
                    m_channels = new CyDictionary<string, IBrinoVexChannel>();
                }
                finally
                {
                    CyWin32Usb.SetupDiDestroyDeviceInfoList(hDevInfoSet);
                }
            
                // Example: m_channels holds A and B, and the scan finds A and C. A is moved over,
                // C is created (changed), and B is left behind, so both events fire and m_channels
                // becomes {A, C}.
                if (m_channels.Count > 0)
                {
                    // All the other channels are removed
                    removed = true;
                }

                m_channels = newChannels;
            }

            // Both events are raised after the lock block has been left, with the lock handed to
            // CyBasic.RaiseEvent.
            if (changed)
            {
                CyBasic.RaiseEvent(m_addedEvt, this, null, BrinoVexUtils.TransportLock);
            }
            if (removed)
            {
                CyBasic.RaiseEvent(m_removedEvt, this, null, BrinoVexUtils.TransportLock);
            }
        }

        /// <summary>
        /// The default accepts every enumerated path; subclasses can override it to filter, and
        /// override CreateChannel to supply a different channel type.
        /// </summary>
        protected virtual bool IsSupportedDevice(string devicePath)
        {
            return true;
        }

        protected virtual CyUsbHidChannel CreateChannel(string devicePath)
        {
            return new CyUsbHidChannel(this, devicePath);
        }

        private string GetDevicePath(IntPtr infoSet, ref CyWin32Usb.DeviceInterfaceData data)
        {
            uint requiredSize = 0;
            string devicePath = string.Empty;

            
            // Get the size of the detail struct
            if (!CyWin32Usb.SetupDiGetDeviceInterfaceDetail(infoSet, ref data, IntPtr.Zero, 0, ref requiredSize, IntPtr.Zero))
            {
                // Marchal the buffer into our struct
                CyWin32Usb.DeviceInterfaceDetailData detailData = new CyWin32Usb.DeviceInterfaceDetailData();
                // cbSize is the size of the fixed header, not of the buffer: 8 in 64-bit
                // processes, otherwise 4 plus one character (6 with two-byte characters).
                detailData.Size = (IntPtr.Size == 8) ? 8 : 4 + Marshal.SystemDefaultCharSize;

                // Rerieve the device information
                if (CyWin32Usb.SetupDiGetDeviceInterfaceDetail(infoSet, ref data, ref detailData, requiredSize, ref requiredSize, IntPtr.Zero))
                {
                    devicePath = detailData.DevicePath;
                }
            }
            // Stays an empty string when either call fails.
            return devicePath;
        }




        #endregion Utility Methods

        #region Members

        private CyDictionary<string, IBrinoVexChannel> m_channels;
        private CyHardwareDetect m_hwDetect;

        #endregion Members
    }
}
