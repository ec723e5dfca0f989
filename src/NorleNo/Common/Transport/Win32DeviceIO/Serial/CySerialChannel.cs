/*
 * Wraps a single COM port as a channel with exactly one target, so the transport layer can open
 * it, configure it and move packet bytes through it. The target holds the SerialPort, and the
 * channel reaches it through Target.Port for every operation. Callers open the port with
 * AcquireChannel, may apply settings, then call Acquire to initialize the target and SendPacket to
 * transfer data; UnacquireChannel closes the port again. A private lock serializes opening,
 * closing, configuring and transfers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.Settings;
using NorleNo.JalneMex;

namespace NorleNo.Common.Transport.Win32DeviceIO.Serial
{
    /// <summary>
    /// One COM port. Its only target is the port itself. AcquireChannel opens the port,
    /// ApplySerialSettings sets baud rate, data bits, stop bits and parity, and SendPacket writes
    /// or reads the packet's bytes.
    /// </summary>
    public class CySerialChannel : ICySerialChannel
    {
        /// <summary>
        /// Fixed value handed to target.Initialize by Acquire; the same value is passed on every
        /// acquire.
        /// </summary>
        private const long HANDLE = 1;
        /// <summary>
        /// Set in AcquireChannel before Open, so each blocking Read in SendPacket waits at most
        /// this long before throwing TimeoutException, which SendPacket returns as an error.
        /// </summary>
        private const int READ_TIMEOUT_MS = 1000;

        private readonly ICyChannelMgr m_mgr;
        private readonly string m_portName;
        private readonly string m_prettyName;
        /// <summary>
        /// Serializes SendPacket, ApplySerialSettings, AcquireChannel, UnacquireChannel and
        /// IsAcquired on the one shared port.
        /// </summary>
        private readonly object m_lock = new object();

        public CySerialChannel(ICyChannelMgr manager, string portName, string prettyName)
        {
            m_mgr = manager;
            m_portName = portName;
            m_prettyName = prettyName;
            // The port is created here but stays closed until AcquireChannel opens it.
            Target = new CySerialTarget(this, new SerialPort(portName));
        }

        /// <summary>
        /// The port as a target; Port is the port the channel opens.
        /// </summary>
        public CySerialTarget Target { get; private set; }

        #region ICySerialChannel

        /// <summary>
        /// Reads fill packet.Data from offset 0 until packet.Size bytes have arrived; writes send
        /// the first packet.Size bytes. A closed port gives an error without any transfer.
        /// </summary>
        public CyErr SendPacket(CySerialPacket packet)
        {
            lock (m_lock)
            {
                SerialPort port = Target.Port;
                if (!port.IsOpen)
                {
                    return new CyErr("{0}: port is not open", m_portName);
                }
                try
                {
                    if (packet.Read)
                    {
                        int count = 0;
                        // Read may return fewer bytes than asked, so the offset advances each
                        // pass: for Size 10, a first read of 4 makes the next call ask for 6 at
                        // offset 4. Size 0 reads nothing.
                        while (count < packet.Size)
                        {
                            count += port.Read(packet.Data, count, packet.Size - count);
                        }
                    }
                    else
                    {
                        port.Write(packet.Data, 0, packet.Size);
                    }
                }
                catch (TimeoutException e)
                {
                    return new CyErr(e);
                }
                catch (IOException e)
                {
                    return new CyErr(e);
                }
                catch (InvalidOperationException e)
                {
                    return new CyErr(e);
                }
                return CyErr.Ok;
            }
        }

        /// <summary>
        /// Only builds the handler with an Ok status; no settings are applied to the port here.
        /// </summary>
        public CySerialTransportHandler GetTransportHandler(ICySerialSettings settings)
        {
            return new CySerialTransportHandler(this, settings, CyErr.Ok);
        }

        /// <summary>
        /// The stop-bits and parity integers are cast straight to the SerialPort enums, so they
        /// must hold those enums' numeric values; bad values surface as ArgumentException, which
        /// also covers ArgumentOutOfRangeException. Properties set before a failure keep their new
        /// values.
        /// </summary>
        public CyErr ApplySerialSettings(ICySerialSettings settings)
        {
            lock (m_lock)
            {
                try
                {
                    SerialPort port = Target.Port;
                    port.BaudRate = settings.SelectedSerialBaud;
                    port.DataBits = settings.SelectedSerialDataBits;
                    port.StopBits = (StopBits)settings.SelectedSerialStopBits;
                    port.Parity = (Parity)settings.SelectedSerialParity;
                }
                catch (ArgumentException e)
                {
                    return new CyErr(e);
                }
                catch (IOException e)
                {
                    return new CyErr(e);
                }
                return CyErr.Ok;
            }
        }

        #endregion

        #region IBrinoVexChannel

        public string Name
        {
            get { return m_prettyName; }
        }

        public string Serialize
        {
            // The manager's serialized form, a colon, then the port name, so channels of one
            // manager differ only by port name.
            get { return m_mgr.Serialize + ":" + m_portName; }
        }

        public bool IsAcquired
        {
            // "Acquired" means only that the port is open; it doesn't track whether the target was
            // initialized.
            get { lock (m_lock) { return Target.Port.IsOpen; } }
        }

        public ICyChannelMgr ChannelMgr
        {
            get { return m_mgr; }
        }

        public int NumberOfTargets
        {
            get { return 1; }
        }

        public IEnumerable<IBrinoVexTarget> Targets
        {
            get { yield return Target; }
        }

        /// <summary>
        /// UART is the only protocol; SetActiveTransferType rejects every other value.
        /// </summary>
        public IEnumerable<CyAutoDbgProtocol> SupportedTransferTypes
        {
            get { return new[] { CyAutoDbgProtocol.UART }; }
        }

        public bool VisualIdentify
        {
            get { return false; }
            set { }
        }

        public double OperatingFrequency
        {
            get { return 0; }
        }

        public BrinoVexPowered TargetInterfacePowered
        {
            get { return BrinoVexPowered.INDETERMINANT; }
        }

        public bool IsStreamingBased
        {
            get { return true; }
        }

        public CyErr SetActiveTransferType(CyAutoDbgProtocol protocol)
        {
            return protocol == CyAutoDbgProtocol.UART ? CyErr.Ok : new CyErr("{0}: only UART is supported", m_portName);
        }

        /// <summary>
        /// With justVersion only the port name is returned; otherwise the port's current values,
        /// which are the SerialPort defaults until ApplySerialSettings runs.
        /// </summary>
        public string GetStatusReport(bool justVersion)
        {
            SerialPort port = Target.Port;
            return justVersion ? m_portName :
                string.Format("{0}: {1} baud, {2} data bits, stop bits {3}, parity {4}", m_portName, port.BaudRate, port.DataBits, port.StopBits, port.Parity);
        }

        public bool ConfigureProperties()
        {
            return false;
        }

        public CyErr ApplyAllProperties()
        {
            return CyErr.Ok;
        }

        public bool SetProperty(string prop, int value)
        {
            return false;
        }

        public CyErr EnumerateDevices(bool detailedSearch, out bool changed)
        {
            changed = false;
            return CyErr.Ok;
        }

        public CyErr PortAcquire(CyPortAcquireData portAcquireData)
        {
            return CyErr.Ok;
        }

        public void TryUpdateUnknownTargets()
        {
        }

        /// <summary>
        /// Calling it on an open port returns Ok without touching the timeout. A port held
        /// elsewhere, a missing port or an invalid name comes back as CyErr.
        /// </summary>
        public CyErr AcquireChannel()
        {
            lock (m_lock)
            {
                SerialPort port = Target.Port;
                if (port.IsOpen)
                {
                    return CyErr.Ok;
                }
                try
                {
                    port.ReadTimeout = READ_TIMEOUT_MS;
                    port.Open();
                }
                catch (UnauthorizedAccessException e)
                {
                    return new CyErr(e);
                }
                catch (IOException e)
                {
                    return new CyErr(e);
                }
                catch (ArgumentException e)
                {
                    return new CyErr(e);
                }
                return CyErr.Ok;
            }
        }

        /// <summary>
        /// Does not open the port itself, so AcquireChannel must succeed first or this returns an
        /// error.
        /// </summary>
        public CyErr Acquire(ICyUsableTarget target)
        {
            return IsAcquired ? target.Initialize(HANDLE) : new CyErr("{0}: port is not open", m_portName);
        }

        /// <summary>
        /// Closing is skipped when the port is already closed, so the result is always Ok.
        /// </summary>
        public CyErr UnacquireChannel()
        {
            lock (m_lock)
            {
                if (Target.Port.IsOpen)
                {
                    Target.Port.Close();
                }
                return CyErr.Ok;
            }
        }

        /// <summary>
        /// Leaves the port open; only UnacquireChannel closes it.
        /// </summary>
        public CyErr Unacquire(ICyUsableTarget target)
        {
            return target.UnInitialize();
        }

        /// <summary>
        /// Exact type comparison: true only for ICySerialChannel itself, not for CySerialChannel or
        /// IBrinoVexChannel.
        /// </summary>
        public bool IsTransportActive<T>() where T : IBrinoVexChannel
        {
            return typeof(T) == typeof(ICySerialChannel);
        }

        public CyErr ResetDevices()
        {
            return CyErr.Ok;
        }

        public ICyProgrammer CreateProgrammer()
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// The device on the other end of a COM port.
    /// </summary>
    public class CySerialTarget : CyGenericBus, ICySerialTarget
    {
        public CySerialTarget(CySerialChannel channel, SerialPort port)
            : base(channel)
        {
            Port = port;
        }

        /// <summary>
        /// The same SerialPort instance the owning channel opens, configures and transfers through.
        /// </summary>
        public SerialPort Port { get; private set; }
    }
}
