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
    /// What a tuner uses to talk to the target: the I2C and SPI ports of the transport plugin's
    /// channels ("channel - I2C"), the one selected, and reads and writes through it. The tuner
    /// runs in an application domain of its own and calls this one across it. It also holds the
    /// bus settings its port's handler is made with (the target's I2C address and sub-address
    /// size, the SPI shift direction, mode and frequency).
    /// </summary>
    public class CyTunerComm : MarshalByRefObject, ICyTunerCommApi_v2, ICyI2cSettings, ICySpiSettings
    {
        private static readonly CyAutoDbgProtocol[] TunerProtocols = { CyAutoDbgProtocol.I2C, CyAutoDbgProtocol.SPI };

        private CyPort m_port;
        private CyTunerCommChannel m_channel;

        public event CyTunerStatusChangedDelegate StatusChangedEvent;

        private void OnStatusChanged(string message)
        {
            CyTunerStatusChangedDelegate handler = StatusChangedEvent;
            if (handler != null) handler(message);
        }

        private static IEnumerable<CyPort> Ports()
        {
            BrinoVexPlugin plugin = BrinoVexPlugin.GetAppPlugin();
            if (plugin == null) yield break;
            foreach (ICyChannelMgr mgr in plugin.TransportManager.ChannelManagers)
            {
                foreach (IBrinoVexChannel channel in mgr.Channels)
                {
                    foreach (CyPort port in CyPort.CreateTranportFromChannel(channel, TunerProtocols)) yield return port;
                }
            }
        }

        public IList<string> GetPorts()
        {
            var ports = new List<string>();
            foreach (CyPort port in Ports()) ports.Add(port.Name);
            return ports;
        }

        /// <summary>
        /// Takes the port's channel (the transport handler of the port's protocol needs it) and
        /// gives back the one selected before.
        /// </summary>
        public int SelectPort(string port)
        {
            foreach (CyPort candidate in Ports())
            {
                if (candidate.Name != port) continue;
                Release();
                CyErr err = candidate.Channel.IsAcquired ? CyErr.Ok : candidate.AcquireChannel();
                if (err.IsNotOk)
                {
                    OnStatusChanged(err.Message);
                    return -1;
                }
                m_port = candidate;
                CyTunerCommChannel.CommSettings = this;
                m_channel = candidate.Protocol == CyAutoDbgProtocol.SPI
                    ? new CySpiTunerCommChannel((ICySpiChannel)candidate.Channel, OnStatusChanged)
                    : new CyI2cTunerCommChannel((ICyI2cChannel)candidate.Channel, OnStatusChanged);
                return 0;
            }
            OnStatusChanged(string.Format("The port '{0}' was not found.", port));
            return -1;
        }

        private void Release()
        {
            if (m_port != null) m_port.UnacquireChannel();
            m_port = null;
            m_channel = null;
        }

        public string SelectedPort
        {
            get { return m_port == null ? string.Empty : m_port.Name; }
        }

        /// <summary>Selects the first port when none is selected yet.</summary>
        public int ConfigureCommunications()
        {
            if (m_channel != null) return 0;
            foreach (string port in GetPorts()) return SelectPort(port);
            OnStatusChanged("No I2C or SPI port is available.");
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

        /// <summary>Ends the connection and gives the port's channel back.</summary>
        public int Disconnect()
        {
            int result = m_channel == null ? NoPort() : m_channel.Disconnect();
            Release();
            return result;
        }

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

        public int SelectedI2cAddress { get; set; } = 8;

        /// <summary>0 none, 1 one byte, 2 two bytes.</summary>
        public int SelectedI2cMemoryOffsetSize { get; set; } = 1;

        public int SelectedSPIShiftDirection { get; set; }
        public int SelectedSPIMode { get; set; }
        public int SelectedSPIFrequency { get; set; }

        /// <summary>The settings hold for this tuner's session only.</summary>
        public void Save()
        {
        }

        /// <summary>A tuner may stay open for long; its domain holds this object as long.</summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
