using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Holds the channel managers of every transport (programmer ports, USB, serial, BLE) and the
    /// target providers that turn the raw devices found on a chain into targets a debugger can use.
    /// HardwareChanged is raised when a manager is added or removed, or one of them reports a
    /// channel added or removed.
    /// </summary>
    public class BrinoVexMgr
    {
        private readonly List<ICyChannelMgr> m_channelMgrs = new List<ICyChannelMgr>();
        private readonly List<ICyTargetProvider> m_providers = new List<ICyTargetProvider>();
        private EventHandler m_hardwareChanged;

        public event EventHandler HardwareChanged
        {
            add { lock (BrinoVexUtils.TransportLock) { m_hardwareChanged += value; } }
            remove { lock (BrinoVexUtils.TransportLock) { m_hardwareChanged -= value; } }
        }

        public IEnumerable<ICyChannelMgr> ChannelManagers
        {
            get
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    return m_channelMgrs.ToArray();
                }
            }
        }

        public void AddChannelMgr(ICyChannelMgr mgr)
        {
            lock (BrinoVexUtils.TransportLock)
            {
                if (m_channelMgrs.Contains(mgr))
                {
                    return;
                }
                m_channelMgrs.Add(mgr);
                mgr.ChannelAddedEvent += ChannelsChanged;
                mgr.ChannelRemovedEvent += ChannelsChanged;
            }
            RaiseHardwareChanged();
        }

        public void RemoveChannelMgr(ICyChannelMgr mgr)
        {
            lock (BrinoVexUtils.TransportLock)
            {
                if (!m_channelMgrs.Remove(mgr))
                {
                    return;
                }
                mgr.ChannelAddedEvent -= ChannelsChanged;
                mgr.ChannelRemovedEvent -= ChannelsChanged;
            }
            RaiseHardwareChanged();
        }

        /// <summary>
        /// Registers a provider and lets it refine the targets already found.
        /// </summary>
        public void RegisterTargetProvider(ICyTargetProvider provider)
        {
            lock (BrinoVexUtils.TransportLock)
            {
                if (m_providers.Contains(provider))
                {
                    return;
                }
                m_providers.Add(provider);
            }
            UpdateUnknownTargets();
        }

        public void UnRegisterTargetProvider(ICyTargetProvider provider)
        {
            lock (BrinoVexUtils.TransportLock)
            {
                m_providers.Remove(provider);
            }
        }

        /// <summary>
        /// The target for a device a channel found at position index of its chain: a bus target
        /// on I2C and SPI, a known device by its silicon ID, otherwise an unknown target that a
        /// provider may refine later.
        /// </summary>
        public IBrinoVexTarget CreateTarget(uint siliconID, IBrinoVexChannel channel, int index)
        {
            if (channel is ICyI2cChannel && channel.IsTransportActive<ICyI2cChannel>())
            {
                return new CyI2cBus(channel);
            }
            if (channel is ICySpiChannel && (channel.IsTransportActive<ICySpiChannel>() || channel.IsTransportActive<ICyIsspChannel>()))
            {
                return new CySpiBus(channel);
            }

            IBrinoVexTarget target = null;
            if (channel is ICyJtagChannel && channel.IsTransportActive<ICyJtagChannel>())
            {
                target = CyKnownDevices.GetJtagTargetInstance((ICyJtagChannel)channel, siliconID, index);
            }
            else if (channel is ICySwdChannel && channel.IsTransportActive<ICySwdChannel>())
            {
                target = CyKnownDevices.GetSwdTargetInstance((ICySwdChannel)channel, siliconID);
            }
            return target ?? new CyUnknownTarget(channel, index, siliconID);
        }

        /// <summary>
        /// Unknown devices the user configured (CyConfigureDeviceDialog) take their saved name
        /// and instruction register size; then each provider may replace entries of targets with
        /// targets of its own.
        /// </summary>
        public void TryRefineTargets(IList<IBrinoVexTarget> targets)
        {
            List<CySavedDevice> saved = CyApp.AquireSettings<CySavedDevicesSettings>().SavedDevices;
            for (int i = 0; saved != null && i < targets.Count; i++)
            {
                CyUnknownTarget unknown = targets[i] as CyUnknownTarget;
                CySavedDevice device = unknown == null ? null : saved.FirstOrDefault(d => d.ID == unknown.SiliconID);
                if (device != null)
                {
                    targets[i] = device.JTAG == null || device.JTAG == CySavedDevice.CyJtagOptions.NOT_AVAILABLE
                        ? new CyUnsupportedSwdTarget(unknown.Channel, device.Name, unknown.SiliconID)
                        : new CyUnsupportedJtagTarget(unknown.Channel, unknown.Index, device.Name, unknown.SiliconID, (int)device.JTAG.IrSize);
                }
            }

            ICyTargetProvider[] providers;
            lock (BrinoVexUtils.TransportLock)
            {
                providers = m_providers.ToArray();
            }
            foreach (ICyTargetProvider provider in providers)
            {
                provider.TryRefineTargets(targets);
            }
        }

        private void UpdateUnknownTargets()
        {
            foreach (ICyChannelMgr mgr in ChannelManagers)
            {
                foreach (IBrinoVexChannel channel in mgr.Channels)
                {
                    channel.TryUpdateUnknownTargets();
                }
            }
            RaiseHardwareChanged();
        }

        private void ChannelsChanged(object sender, EventArgs e)
        {
            RaiseHardwareChanged();
        }

        private void RaiseHardwareChanged()
        {
            EventHandler handler;
            lock (BrinoVexUtils.TransportLock)
            {
                handler = m_hardwareChanged;
            }
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
