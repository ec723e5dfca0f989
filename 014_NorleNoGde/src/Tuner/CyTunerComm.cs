using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.Settings;
using NorleNo.Extensions.Tuner;
using NorleNo.JalneMex;

namespace NorleNo.Gde.Tuner
{
    /// <summary>
    /// What a tuner uses to talk to the target: the SPI and I2C ports of the transport plugin, the
    /// one selected, and reads and writes through it.
    /// </summary>
    public class CyTunerComm : ICyTunerCommApi_v2
    {
        private CyTunerCommChannel m_channel;

        public event CyTunerStatusChangedDelegate StatusChangedEvent;

        private void OnStatusChanged(string message)
        {
            CyTunerStatusChangedDelegate handler = StatusChangedEvent;
            if (handler != null) handler(message);
        }

        private static IEnumerable<IBrinoVexChannel> Channels()
        {
            BrinoVexPlugin plugin = BrinoVexPlugin.GetAppPlugin();
            if (plugin == null) yield break;
            foreach (ICyChannelMgr mgr in plugin.TransportManager.ChannelManagers)
            {
                foreach (IBrinoVexChannel channel in mgr.Channels)
                {
                    if (channel is ICySpiChannel || channel is ICyI2cChannel) yield return channel;
                }
            }
        }

        public IList<string> GetPorts()
        {
            var ports = new List<string>();
            foreach (IBrinoVexChannel channel in Channels()) ports.Add(channel.Name);
            return ports;
        }

        public int SelectPort(string port)
        {
            foreach (IBrinoVexChannel channel in Channels())
            {
                if (channel.Name != port) continue;
                ICySpiChannel spi = channel as ICySpiChannel;
                m_channel = spi != null
                    ? (CyTunerCommChannel)new CySpiTunerCommChannel(spi, OnStatusChanged)
                    : new CyI2cTunerCommChannel((ICyI2cChannel)channel, OnStatusChanged);
                return 0;
            }
            OnStatusChanged(string.Format("The port '{0}' was not found.", port));
            return -1;
        }

        public string SelectedPort
        {
            get { return m_channel == null ? string.Empty : m_channel.Name; }
        }

        /// <summary>Selects the first port when none is selected yet.</summary>
        public int ConfigureCommunications()
        {
            if (m_channel != null) return 0;
            foreach (string port in GetPorts()) return SelectPort(port);
            OnStatusChanged("No SPI or I2C port is available.");
            return -1;
        }

        public int ConfigureCommunications(IWin32Window owner)
        {
            return ConfigureCommunications();
        }

        /// <summary>
        /// Automation: selects the port and sets its parameters (each "protocol.setting" or
        /// "setting" = value).
        /// </summary>
        public CyAutoErr ConfigureCommunications(string portName, Dictionary<string, string> parameters)
        {
            if (SelectPort(portName) != 0) return new CyAutoErr(string.Format("The port '{0}' was not found.", portName));
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> p in parameters)
                {
                    int dot = p.Key.IndexOf('.');
                    string protocol = dot < 0 ? string.Empty : p.Key.Substring(0, dot);
                    string setting = dot < 0 ? p.Key : p.Key.Substring(dot + 1);
                    CyErr err = m_channel.SetParameter(protocol, setting, p.Value);
                    if (err.IsNotOk) return new CyAutoErr(err.Message);
                }
                CyErr applied = m_channel.ApplyProperties();
                if (applied.IsNotOk) return new CyAutoErr(applied.Message);
            }
            return CyAutoErr.Ok;
        }

        private int NoPort()
        {
            OnStatusChanged("No port is selected.");
            return -1;
        }

        public int Connect() { return m_channel == null ? NoPort() : m_channel.Connect(); }
        public int Disconnect() { return m_channel == null ? NoPort() : m_channel.Disconnect(); }

        public int ReadData(int addr, ref byte[] data, int size)
        {
            return m_channel == null ? NoPort() : m_channel.ReadData(addr, ref data, size);
        }

        /// <summary>Reads with a header and a tail: the packet is header, data read, tail.</summary>
        public int ReadData(int addr, ref byte[] packet, int size, byte[] header, byte[] tail)
        {
            byte[] data = new byte[size];
            int result = ReadData(addr, ref data, size);
            if (result != 0) return result;
            var all = new List<byte>();
            if (header != null) all.AddRange(header);
            all.AddRange(data);
            if (tail != null) all.AddRange(tail);
            packet = all.ToArray();
            return 0;
        }

        public int WriteData(int addr, byte[] data, int size)
        {
            return m_channel == null ? NoPort() : m_channel.WriteData(addr, data, size);
        }

        public int MaxtransferSize { get { return m_channel == null ? 0 : m_channel.MaxTransferSize; } }
        public int AddressSizeBytes { get { return m_channel == null ? 0 : m_channel.AddressSizeBytes; } }
        public string SummaryInfo { get { return m_channel == null ? string.Empty : m_channel.SummaryInfo; } }
        public string ExtendedSummaryInfo { get { return SelectedPort + Environment.NewLine + SummaryInfo; } }
        public bool IsStreamingBased { get { return false; } }
    }
}
