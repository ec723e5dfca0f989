/*
 * Drives a BLE dongle reached over a serial port. It turns channel and target operations into
 * dongle command packets and matches the dongle's event packets back to them. Every command goes
 * through the private SendPacket, which writes the bytes through the wrapped CySerialChannel and
 * then blocks in ReadResponsePackets until BackgroundResponseReaderThread has queued the matching
 * replies in m_responses under m_lock. The same reader thread adds scan results to the target list
 * and passes other unsolicited events to OnNotificationReceived. Calls must come in order:
 * AcquireChannel, then ApplyBleSettings, then Acquire, because each step reads state (m_config,
 * m_settings, m_characteristic) that the one before it sets.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Text;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.Win32DeviceIO.Serial;
using NorleNo.Common.Transport.Settings;
using NorleNo.Common.Transport.Win32DeviceIO;
using System.Threading;
using System.IO.Ports;
using NorleNo.Common.Base.Containers;
using Timer = System.Timers.Timer;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Transport.DataTransfer;
using System.Diagnostics;
using System.IO;


namespace NorleNo.Common.Transport.Win32DeviceIO.BLE
{
    /// <summary>
    /// Members run on caller threads while BackgroundResponseReaderThread runs beside them. State
    /// touched by both sides is guarded by m_lock (replies and targets) or m_writerLock (the
    /// traffic log). Flags such as m_abortRead and m_isScanning are plain fields read without a
    /// lock. The CySerialChannel built in the constructor owns the port, and every acquire and
    /// release step is passed on to it.
    /// </summary>
    internal class CyBleChannel : ICyBleChannel
    {

        #region Private internal class/structures

        /// <summary>
        /// Immutable bundle built only by GetCurrentConfiguration and stored in m_config by
        /// AcquireChannel. Its connection and scan parts are written back to the dongle at the end
        /// of AcquireChannel. SetLocalDeviceSecurity reads the key size and authentication response
        /// from its Security part, so m_config must be set before ApplyBleSettings runs.
        /// </summary>
        private class CyBleConfiguration
        {
            #region Construction and Finalization

            public CyBleConfiguration(CyBleConnectionParameters connectionParams, CyBleScanParameters scanParams,
                                       CyDeviceIoCapability ioCapabilities, CyBleDeviceSecurity security)
            {
                ConnectionParams = connectionParams;
                ScanParams = scanParams;
                IoCapabilities = ioCapabilities;
                Security = security;
            }

            #endregion

            #region Public members

            /// <summary>
            /// Readonly, so a configuration never changes once built; a different setup needs a new
            /// instance assigned to m_config.
            /// </summary>
            public readonly CyBleConnectionParameters ConnectionParams;
            public readonly CyBleScanParameters ScanParams;
            public readonly CyDeviceIoCapability IoCapabilities;
            public readonly CyBleDeviceSecurity Security;

            #endregion
        }

        /// <summary>
        /// Snapshot of the dongle's identity, read once through GetStatusInfo during AcquireChannel
        /// and kept in m_status. GetStatusReport prints the description and the hardware and
        /// firmware versions from it; the tool version range is stored but not printed there.
        /// </summary>
        private class CyBleStatusInfo
        {
            #region Construction and Finalization

            public CyBleStatusInfo(CyBleDeviceDescription desc, CyBleVersion fwVer, CyBleVersion hwVer, CyBleToolVersionRange toolVer)
            {
                Description = desc;
                FirmwareVersion = fwVer;
                HardwareVersion = hwVer;
                ToolVersion = toolVer;
            }

            #endregion

            #region Public members

            public readonly CyBleDeviceDescription Description;
            public readonly CyBleVersion FirmwareVersion;
            public readonly CyBleVersion HardwareVersion;
            public readonly CyBleToolVersionRange ToolVersion;

            #endregion
        }

        /// <summary>
        /// Security settings as reported by GetLocalDeviceSecurity or GetPeerDeviceSecurity. The
        /// two byte fields are copied from the response event unchanged. SetLocalDeviceSecurity
        /// later sends them back with a new level and a fixed bonding value.
        /// </summary>
        internal class CyBleDeviceSecurity
        {
            #region Construction and Finalization

            public CyBleDeviceSecurity(CyLocalDeviceSecurityLevel securityLevel, CyLocalDeviceBonding bonding,
                                       byte encryptionKeySize, byte authenticationResponse)
            {
                SecurityLevel = securityLevel;
                Bonding = bonding;
                EncryptionKeySize = encryptionKeySize;
                AuthenticationResponse = authenticationResponse;
            }

            #endregion

            #region Public members

            public readonly CyLocalDeviceSecurityLevel SecurityLevel;
            public readonly CyLocalDeviceBonding Bonding;
            public readonly byte EncryptionKeySize;
            public readonly byte AuthenticationResponse;

            #endregion
        }

        /// <summary>
        /// Holds the arguments of the set-scan command. SetScanParameters copies every field into
        /// CyBleCmdSetScanParameters in this order, and GetScanParameters builds one from a
        /// response in the same order, so a new field has to be added in all three places.
        /// </summary>
        internal class CyBleScanParameters
        {
            #region Construction and Finalization

            public CyBleScanParameters(CyScanProcedureType scanProcedureType, CyScanType scanType, ushort scanInterval,
                                       ushort scanWindow, CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType,
                                       CyScanFilterPolicy scanFilterPolicy, ushort scanTimeout, CyDuplicateFilterPolicy duplicateFilterPolicy)
            {
                ScanProcedureType = scanProcedureType;
                ScanType = scanType;
                ScanInterval = scanInterval;
                ScanWindow = scanWindow;
                LocalBDAddrType = localBDAddrType;
                ScanFilterPolicy = scanFilterPolicy;
                ScanTimeout = scanTimeout;
                DuplicateFilterPolicy = duplicateFilterPolicy;
            }

            #endregion

            #region Public members

            public readonly CyScanProcedureType ScanProcedureType;
            public readonly CyScanType ScanType;
            public readonly ushort ScanInterval;
            public readonly ushort ScanWindow;
            public readonly CyBlePacketParamAddr.CyBleAutoBdAddrType LocalBDAddrType;
            public readonly CyScanFilterPolicy ScanFilterPolicy;
            public readonly ushort ScanTimeout;
            public readonly CyDuplicateFilterPolicy DuplicateFilterPolicy;

            #endregion
        }

        /// <summary>
        /// Holds the arguments of the set-connection command. SetConnectionParameters passes every
        /// field to CyBleCmdSetConnectionParameters in this constructor's order, and
        /// GetConnectionParameters fills one from a response the same way. PeerBdAddr is the only
        /// reference-typed field, so that object is shared rather than copied between instances.
        /// </summary>
        internal class CyBleConnectionParameters
        {
            #region Construction and Finalization

            public CyBleConnectionParameters(ushort connectionScanInterval, ushort connectionScanWindow,
                                             CyInitiatorFilterPolicy initiatorFilterPolicy, CyBlePacketParamAddr peerBdAddr,
                                             CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType, ushort connectionIntervalMin,
                                             ushort connectionIntervalMax, ushort slaveLatency, ushort supervisionTimeout,
                                             ushort minimumCeLength, ushort maximumCeLength)
            {
                ConnectionScanInterval = connectionScanInterval;
                ConnectionScanWindow = connectionScanWindow;
                InitiatorFilterPolicy = initiatorFilterPolicy;
                PeerBdAddr = peerBdAddr;
                LocalBDAddrType = localBDAddrType;
                ConnectionIntervalMin = connectionIntervalMin;
                ConnectionIntervalMax = connectionIntervalMax;
                SlaveLatency = slaveLatency;
                SupervisionTimeout = supervisionTimeout;
                MinimumCeLength = minimumCeLength;
                MaximumCeLength = maximumCeLength;
            }

            #endregion

            #region Public members

            public readonly ushort ConnectionScanInterval;
            public readonly ushort ConnectionScanWindow;
            public readonly CyInitiatorFilterPolicy InitiatorFilterPolicy;
            public readonly CyBlePacketParamAddr PeerBdAddr;
            public readonly CyBlePacketParamAddr.CyBleAutoBdAddrType LocalBDAddrType;
            public readonly ushort ConnectionIntervalMin;
            public readonly ushort ConnectionIntervalMax;
            public readonly ushort SlaveLatency;
            public readonly ushort SupervisionTimeout;
            public readonly ushort MinimumCeLength;
            public readonly ushort MaximumCeLength;

            #endregion
        }

        /// <summary>
        /// Minimum and recommended major/minor pairs, filled by GetSupportedToolVersions from the
        /// response event's four fields in the same order as this constructor's parameters.
        /// </summary>
        internal class CyBleToolVersionRange
        {
            #region Construction and Finalization

            public CyBleToolVersionRange(ushort minMajor, ushort minMinor, ushort recMajor, ushort recMinor)
            {
                MinimumMajor = minMajor;
                MinimumMinor = minMinor;
                RecommendedMajor = recMajor;
                RecommendedMinor = recMinor;
            }

            #endregion

            #region Public members

            public readonly ushort MinimumMajor;
            public readonly ushort MinimumMinor;
            public readonly ushort RecommendedMajor;
            public readonly ushort RecommendedMinor;

            #endregion
        }

        internal class CyBleVersion
        {
            #region Construction and Finalization

            public CyBleVersion(ushort major, ushort minor, ushort patch, ushort build)
            {
                Major = major;
                Minor = minor;
                Patch = patch;
                Build = build;
            }

            #endregion

            #region Public members

            public readonly ushort Major;
            public readonly ushort Minor;
            public readonly ushort Patch;
            public readonly ushort Build;

            #endregion
        }

        /// <summary>
        /// The strings reach here already cut short by GetDeviceDescription, which drops a single
        /// trailing zero byte before decoding.
        /// </summary>
        internal class CyBleDeviceDescription
        {
            #region Construction and Finalization

            public CyBleDeviceDescription(string manufacturer, string product)
            {
                Manufacturer = manufacturer;
                Product = product;
            }

            #endregion

            #region Public members

            public readonly string Manufacturer;
            public readonly string Product;

            #endregion
        }

        /// <summary>
        /// Result of InitiatePairingRequest. NoData means the dongle answered with only two packets
        /// and no passkey event; the other two values say which passkey event came back. Acquire
        /// answers only Evt_Passkey_Entry_Request, and the number carried with a display request is
        /// not used there.
        /// </summary>
        private enum PairingRequestResultType
        {
            NoData,
            Evt_Passkey_Entry_Request,
            Evt_Passkey_Display_Request,
        }

        #endregion

        #region Constants

        /// <summary>
        /// Starting value of NegotiatedMaxTransferSize and the size Acquire asks for in the MTU
        /// exchange. After a successful exchange, the size the dongle returns replaces it.
        /// </summary>
        private const int MAX_TRANSFER_DATA = 144;

        /// <summary>
        /// Fallback service UUID. Acquire searches for it only when the other service is not found,
        /// and with it in use SendPacket sends writes without response.
        /// </summary>
        private static readonly CyBlePacketParamUuid CUSTOM_SERVICE_UUID = new CyBlePacketParamUuid(new byte[] { 0x31, 0x01, 0x9b, 0x5f, 0x80, 0x00, 0x00, 0x80, 0x00, 0x10, 0x00, 0x00, 0x00, 0x00, 0x05, 0x00 });
        /// <summary>
        /// Preferred service UUID. Acquire searches for it first; when it is found,
        /// m_useBtldrService is set and SendPacket sends acknowledged writes, switching to long
        /// writes for data above NegotiatedMaxTransferSize.
        /// </summary>
        private static readonly CyBlePacketParamUuid BTLDR_SERVICE_UUID = new CyBlePacketParamUuid(new byte[] { 0x1B, 0xC5, 0xD5, 0xA5, 0x02, 0x00, 0xF4, 0xAB, 0xE4, 0x11, 0xCE, 0xF8, 0x00, 0x00, 0x06, 0x00 });

        /// <summary>
        /// Only one protocol is listed. SupportedTransferTypes returns this same array, and
        /// SetActiveTransferType rejects any other value.
        /// </summary>
        private static readonly CyAutoDbgProtocol[] PROTOCOLS = new CyAutoDbgProtocol[] 
            { 
                CyAutoDbgProtocol.BLE 
            };

        #endregion

        #region Private members

        /// <summary>
        /// Guards m_responses and m_targets. It is also the monitor that ReadResponsePackets waits
        /// on and the reader thread pulses. A reply added without PulseAll under this lock would
        /// only be noticed when a waiter's 100 ms slice ends.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Guards m_writer. The reader thread logs received bytes and caller threads log sent
        /// packets, and this lock keeps their lines from interleaving mid-line. Dispose takes it
        /// before closing the writer.
        /// </summary>
        private readonly object m_writerLock = new object();

        /// <summary>
        /// Replies queued by the reader thread in arrival order. ReadResponsePackets removes the
        /// ones belonging to a command through CyBleUtils.ExtractResponsePacketsForCommand.
        /// Unsolicited events and scan results never enter this list.
        /// </summary>
        private readonly List<CyBleEventPacket> m_responses = new List<CyBleEventPacket>();

        /// <summary>
        /// Set by Acquire from which service was found, and read by SendPacket to choose the write
        /// command type. It keeps its last value across connections until the next Acquire sets it
        /// again.
        /// </summary>
        private bool m_useBtldrService;

        /// <summary>
        /// True whenever no reader loop should run. It starts true, is cleared by
        /// CreateStreamReaderThread and set by CloseStreamReaderThread. Dispose reads it to decide
        /// whether the channel still needs releasing.
        /// </summary>
        private bool m_abortRead = true;
        /// <summary>
        /// Traffic log writer, set only by the constructor when the log argument is present and a
        /// file could be opened; null otherwise, which turns every logging block into a no-op.
        /// </summary>
        private StreamWriter m_writer;
        /// <summary>
        /// Created anew on each CreateStreamReaderThread. It is null until the first one, and
        /// UnacquireChannel reads IsAlive on it without a null check.
        /// </summary>
        private Thread m_readerThread;
        /// <summary>
        /// Targets found while scanning. StartScan replaces the whole list rather than clearing it,
        /// and UpdateTargetDeviceList appends to whichever list is current when it takes m_lock.
        /// </summary>
        private List<CyBleTarget> m_targets = new List<CyBleTarget>();

        /// <summary>
        /// Set in AcquireChannel from GetCurrentConfiguration, and read by AcquireChannel's final
        /// steps and by SetLocalDeviceSecurity.
        /// </summary>
        private CyBleConfiguration m_config;
        private CyBleStatusInfo m_status;
        /// <summary>
        /// Stored by ApplyBleSettings. Acquire reads the selected security level and passkey from
        /// it, so ApplyBleSettings must run before Acquire.
        /// </summary>
        private ICyBleSettings m_settings;

        /// <summary>
        /// Owns the serial port and its acquire/release state. Every byte to and from the dongle
        /// passes through this channel's port.
        /// </summary>
        private readonly CySerialChannel m_serialChannel;
        /// <summary>
        /// Connection handle returned by EstablishConnection in Acquire. It is used by every GATT
        /// step, by SendPacket and by Unacquire, and is not cleared after termination.
        /// </summary>
        private ushort m_connectionHandle;
        /// <summary>
        /// First characteristic found in the chosen service during Acquire; its ValueHandle is the
        /// target of every SendPacket(byte[]) write.
        /// </summary>
        private CyBlePacketParamCharacteristicWithUuid m_characteristic;
        /// <summary>
        /// Set by StartScan and cleared by StopScan, each before its command is sent.
        /// UnacquireChannel reads it to decide whether a stop-scan command is needed.
        /// </summary>
        private bool m_isScanning;

        #endregion

        #region Events

        /// <summary>
        /// Raised on the reader thread for the opcodes listed as unsolicited in
        /// BackgroundResponseReaderThread, so handlers run concurrently with caller threads and
        /// must not call back into SendPacket from that thread, or the reply they wait for would
        /// never be read.
        /// </summary>
        public event EventHandler<CyBleEventPacket> OnNotificationReceived;

        /// <summary>
        /// Raised when the list of devices are changed.
        /// </summary>
        /// <remarks>
        /// Normally think this event will be raised by a channel mgr, but using Bluetooth for an LE dongle requires
        /// enumerating over Bluetooth advertisements so the event should actually be raised by the dongle.
        /// </remarks>
        public event EventHandler OnDeviceListChanged;

        #endregion

        #region Construction and Finalization

        /// <summary>
        /// Wraps a new CySerialChannel for the given manager and port path, and starts
        /// NegotiatedMaxTransferSize at MAX_TRANSFER_DATA until an MTU exchange changes it. No port
        /// is opened here; that happens in AcquireChannel or IsBleDongle.
        /// </summary>
        public CyBleChannel(ICyChannelMgr manager, string path, string pretty)
        {
            m_serialChannel = new CySerialChannel(manager, path, pretty);
            NegotiatedMaxTransferSize = MAX_TRANSFER_DATA;

            // i.e., if -.iolog is passed in our arguments
            if (CyApp.GetCurrentApp().ContainsCommandLineArg("-.iolog"))
            {
                // Tries numbered names in the temp folder until one opens. For example, if
                // cybleio-000.log and cybleio-001.log are held by other processes, logging goes to
                // cybleio-002.log. If all thousand fail, m_writer stays null and logging is off.
                for (int i = 0; i < 1000; i += 1)
                {
                    string filePath = Path.Combine(Path.GetTempPath(), string.Format("cybleio-{0:000}.log", i));
                    try
                    {
                        // Taking the writer lock here matches every other access to m_writer,
                        // although no reader thread exists yet during construction.
                        lock (m_writerLock)
                        {
                            m_writer = new StreamWriter(filePath);
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from opening the file, such as one already in use, moves
                        // on to the next index instead of failing construction.
                        continue;
                    }

                    // Reached only after a writer was created, so the first file that opens wins
                    // and later names are not tried.
                    break;
                }
            }
        }

        #endregion

        #region IBrinoVexChannel members

        public string Name
        {
            get
            {
                // Fixed display name. SetActiveTransferType puts it in its error text, and
                // GetStatusReport starts its fallback report with it.
                return "Galdenia BLE Dongle";
            }
        }

        public string Serialize
        {
            get
            {
                // Builds on the manager's serialized form and appends ":BLE", so this channel's
                // string differs from that of the serial channel sharing the same manager.
                return ChannelMgr.Serialize + ":BLE";
            }
        }

        public bool IsAcquired
        {
            get
            {
                // Reports acquired regardless of port or connection state; nothing in this class
                // tracks a separate acquired flag.
                return true;
            }
        }

        public ICyChannelMgr ChannelMgr
        {
            get
            {
                // Comes from the wrapped serial channel, which received the manager in this
                // class's constructor.
                return m_serialChannel.ChannelMgr;
            }
        }

        public int NumberOfTargets
        {
            get
            {
                // Counted under m_lock because the reader thread may be appending scan results at
                // the same time.
                lock (m_lock)
                {
                    return m_targets.Count;
                }
            }
        }

        public IEnumerable<IBrinoVexTarget> Targets
        {
            get
            {
                // The lock is held from the first MoveNext until the enumeration ends or the
                // enumerator is disposed. New scan results wait until then, so callers should
                // finish or dispose the enumeration promptly.
                lock (m_lock)
                {
                    foreach (IBrinoVexTarget target in m_targets)
                    {
                        yield return target;
                    }
                }
            }
        }

        public ICyProgrammer CreateProgrammer()
        {
            return null;  // use ICyProgrammer from our CySerialChannel
        }

        public IEnumerable<CyAutoDbgProtocol> SupportedTransferTypes
        {
            get
            {
                // Returns the shared static array itself, not a copy.
                return PROTOCOLS;
            }
        }

        public bool VisualIdentify
        {
            get;
            set;
        }

        public double OperatingFrequency
        {
            get
            {
                return 0;
            }
        }

        public BrinoVexPowered TargetInterfacePowered
        {
            get;
            protected set;
        }

        public CyErr SetActiveTransferType(CyAutoDbgProtocol protocol)
        {
            // Accepts only BLE; any other protocol gets an error that names this channel, and
            // nothing is changed in either case.
            if (protocol != CyAutoDbgProtocol.BLE)
            {
                // The channel name fills the format placeholder in this message.
                return new CyErr(string.Format("Channel '{0}' only supports BLE protocol", Name));
            }
            else
            {
                return CyErr.Ok;
            }
        }

        /// <summary>
        /// Prefers the dongle details read during AcquireChannel. justVersion affects only the
        /// fallback path, where it is passed on to the serial channel's report.
        /// </summary>
        public string GetStatusReport(bool justVersion)
        {
            string rtn;
            if (m_status != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(m_status.Description.Product).AppendLine();
                sb.Append(m_status.Description.Manufacturer).AppendLine();
                // Prints the hardware version before the firmware version, each dotted in
                // Major.Minor.Patch.Build order.
                sb.AppendFormat("Hardware Version: {0}.{1}.{2}.{3}", m_status.HardwareVersion.Major, m_status.HardwareVersion.Minor, m_status.HardwareVersion.Patch, m_status.HardwareVersion.Build).AppendLine();
                sb.AppendFormat("Firmware Version: {0}.{1}.{2}.{3}", m_status.FirmwareVersion.Major, m_status.FirmwareVersion.Minor, m_status.FirmwareVersion.Patch, m_status.FirmwareVersion.Build).AppendLine();
                rtn = sb.ToString();
            }
            else
            {
                // Taken before a successful AcquireChannel, or when the status query failed;
                // m_status is never cleared afterwards, so a later report still uses the last
                // status read.
                rtn = Name + Environment.NewLine + m_serialChannel.GetStatusReport(justVersion);
            }
            return rtn;
        }

        /// <summary>
        /// Always returns false; SetProperty below ignores its arguments and returns false as well,
        /// and ApplyAllProperties reports success without doing anything.
        /// </summary>
        bool IBrinoVexChannel.ConfigureProperties()
        {
            return false;
        }

        public CyErr ApplyAllProperties()
        {
            return CyErr.Ok;
        }

        public bool SetProperty(string property, int value)
        {
            return false;
        }

        public CyErr EnumerateDevices(bool detailedSearch, out bool changed)
        {
            // Never reports a change. Targets for this channel come from scan results handled in
            // UpdateTargetDeviceList, which raises OnDeviceListChanged instead.
            changed = false;
            return CyErr.Ok;
        }

        public CyErr PortAcquire(CyPortAcquireData portAcquireData)
        {
            return CyErr.Ok;
            // Silently succeed, since we are a generic resource,
            // and therefore the typecast of IBrinoVexPort to
            // CyXXUsbTarget in CyPortAcquire will not happen.
        }

        public void TryUpdateUnknownTargets()
        {
        }

        /// <summary>
        /// Opens the serial channel and port, starts the reader thread, then talks to the dongle:
        /// status, stack init, configuration read, then connection and scan defaults written back.
        /// Each dongle step runs only if every earlier one succeeded. On failure the target and the
        /// channel are released and the reader is stopped, so a failed call leaves the port closed.
        /// </summary>
        public CyErr AcquireChannel()
        {
            CyErr error = m_serialChannel.AcquireChannel();
            if (error.IsOk)
            {
                error = m_serialChannel.Acquire(m_serialChannel.Target);
                // The reader starts even when Acquire failed; the failure block below stops it
                // again. It has to run before any dongle command, because SendPacket waits for
                // replies that only this thread collects.
                CreateStreamReaderThread();
                if (error.IsOk)
                {
                    // The port is switched to the fixed BleDongleSettings before the first command
                    // is sent.
                    error = m_serialChannel.ApplySerialSettings(new BleDongleSettings());
                    // get current config
                    CyRsltOrErr<CyBleStatusInfo> statusInfoRslt = GetStatusInfo();
                    if (statusInfoRslt.IsOk)
                    {
                        m_status = statusInfoRslt.Value;
                    }
                    else
                    {
                        error = statusInfoRslt.Error;
                    }

                    // initialize the dongle
                    if (error.IsOk)
                    {
                        // Initializing the stack comes before reading the configuration, and
                        // m_status keeps the values read before initialization.
                        error = InitializeBleStack();
                    }

                    // get current config
                    if (error.IsOk)
                    {
                        CyRsltOrErr<CyBleConfiguration> configRslt = GetCurrentConfiguration();
                        if (configRslt.IsOk)
                        {
                            m_config = configRslt.Value;
                        }
                        else
                        {
                            error = configRslt.Error;
                        }
                    }

                    // and set the defaults that we want
                    if (error.IsOk)
                    {
                        // m_config is non-null here because this branch is reached only when the
                        // configuration result was Ok.
                        error = SetConnectionParameters(m_config.ConnectionParams);
                    }
                    if (error.IsOk)
                    {
                        error = SetScanParameters(m_config.ScanParams);
                    }

                    // Releases the target only, on an error from any step after it; the channel
                    // itself is released by the outer failure check.
                    if (error.IsNotOk)
                    {
                        m_serialChannel.Unacquire(m_serialChannel.Target);
                    }
                }

                // Also catches an error from Acquire on the target, the case where the inner block
                // was skipped, and undoes the reader thread started just before that check.
                if (error.IsNotOk)
                {
                    CloseStreamReaderThread();
                    m_serialChannel.UnacquireChannel();
                }
            }

            return error;
        }

        /// <summary>
        /// Tries to stop an active scan first, then stops the reader, then closes the target and
        /// the channel if the port is open. The channel is released only if the target was released
        /// without error.
        /// </summary>
        public CyErr UnacquireChannel()
        {
            CyErr error = CyErr.Ok;
            // The stop-scan command waits for its reply through SendPacket, so it has to be sent
            // while the reader thread is still alive.
            if(m_isScanning)
            {
                // The stop-scan command goes through SendPacket, which waits for replies, so it is
                // sent while the reader thread is still running to collect them.
                StopScan();
            }

            // Reads IsAlive on m_readerThread, which exists only after a reader was started once;
            // the reader is stopped before the port is released.
            if (m_readerThread.IsAlive)
            {
                CloseStreamReaderThread();
            }

            // When the port is already closed or no target exists, nothing is released and Ok is
            // returned. The channel is released only after the target released cleanly.
            if (m_serialChannel.Target != null && m_serialChannel.Target.Port.IsOpen)
            {
                error = m_serialChannel.Unacquire(m_serialChannel.Target);
                if (error.IsOk)
                {
                    error = m_serialChannel.UnacquireChannel();
                }
            }

            return error;
        }

        /// <summary>
        /// Connects to a scanned peer, optionally pairs, finds the data service, characteristic and
        /// descriptor, and subscribes to notifications. After this succeeds, m_connectionHandle,
        /// m_useBtldrService, m_characteristic and NegotiatedMaxTransferSize describe the link that
        /// SendPacket(byte[]) writes to. Any failure terminates the connection and re-initializes
        /// the BLE stack.
        /// </summary>
        public CyErr Acquire(ICyUsableTarget target)
        {
            CyErr error = CyErr.Ok;
            // The target must be a CyBleTarget, such as those UpdateTargetDeviceList builds from
            // scan results; its scanned peer address is what gets connected.
            CyBleTarget t = (CyBleTarget)target;

            // establish connection
            CyRsltOrErr<ushort> establishConnectionRslt = EstablishConnection(t.ScanData.PeerBDAddr);
            if (establishConnectionRslt.IsOk)
            {
                // Stored at once so that the cleanup at the end can terminate this connection if a
                // later step fails.
                m_connectionHandle = establishConnectionRslt.Value;

                // if security is not null, then pair.
                if (m_settings.SelectedBleSecurityLevel != CyLocalDeviceSecurityLevel.NO_SECURITY)
                {
                    CyRsltOrErr<CyPair<PairingRequestResultType, uint>> pairingRequestRslt = InitiatePairingRequest(m_connectionHandle);
                    // Only a passkey entry request is answered. A failed pairing request, a
                    // display request or no passkey event at all leaves error Ok, and discovery
                    // goes ahead.
                    if (pairingRequestRslt.IsOk && pairingRequestRslt.Value.First == PairingRequestResultType.Evt_Passkey_Entry_Request)
                    {
                        // Replies with the passkey from the settings and always marks it accepted;
                        // a failed reply leads to the passkey error below.
                        error = PairingPasskeyResponse(m_connectionHandle, m_settings.SelectedBlePasskey, CyPasskeyResponseStatus.ACCEPTED);
                    }
                }

                if (error.IsOk)
                {
                    // discover primary services
                    CyRsltOrErr<CyBlePacketParamService[]> discoverPrimaryServicesByUuidRslt = DiscoverPrimaryServicesByUuid(m_connectionHandle, BTLDR_SERVICE_UUID);
                    if (discoverPrimaryServicesByUuidRslt.IsOk && discoverPrimaryServicesByUuidRslt.Value.Length != 0)
                    {
                        m_useBtldrService = true;
                    }
                    else
                    {
                        // m_useBtldrService is cleared even when this search also finds nothing;
                        // the empty check below then fails Acquire.
                        discoverPrimaryServicesByUuidRslt = DiscoverPrimaryServicesByUuid(m_connectionHandle, CUSTOM_SERVICE_UUID);
                        m_useBtldrService = false;
                    }

                    if (discoverPrimaryServicesByUuidRslt.IsOk && discoverPrimaryServicesByUuidRslt.Value.Length != 0)
                    {
                        // Only the first service returned is used, and its handle range bounds the
                        // characteristic and descriptor searches.
                        CyBlePacketParamService svc = discoverPrimaryServicesByUuidRslt.Value[0];

                        // exchange GATT mtu size (even though we may not be using BTLDR_SERVICE_UUID service)
                        CyRsltOrErr<ushort> exchangeGattMtuSizeRslt = ExchangeGattMtuSize(m_connectionHandle, MAX_TRANSFER_DATA);
                        if (exchangeGattMtuSizeRslt.IsOk)
                        {
                            // only assign NegotiatedMaxTransferSize if exchangeGattMtuSize succeeded.
                            NegotiatedMaxTransferSize = exchangeGattMtuSizeRslt.Value;

                            // find characteristic 
                            CyRsltOrErr<CyBlePacketParamCharacteristicWithUuid[]> discoverCharacteristicsAll = DiscoverCharacteristicsAll(m_connectionHandle,
                                                                                                                                    svc.StartHandle,
                                                                                                                                    svc.EndHandle);
                            if (discoverCharacteristicsAll.IsOk && discoverCharacteristicsAll.Value.Length != 0)
                            {
                                m_characteristic = discoverCharacteristicsAll.Value[0];

                                // find descriptor
                                CyRsltOrErr<CyBlePacketParamDescriptor[]> discoverCharacteristicsDescriptors = DiscoverCharacteristicsDescriptors(m_connectionHandle,
                                                                                                                                                  (ushort)(m_characteristic.ValueHandle + 1),
                                                                                                                                                  svc.EndHandle);
                                if (discoverCharacteristicsDescriptors.IsOk && discoverCharacteristicsDescriptors.Value.Length != 0)
                                {
                                    // Writes to the first descriptor found after the value handle.
                                    // A failed write is replaced by the resource error, so the
                                    // dongle's own status text is dropped.
                                    error = WriteCharacteristicDescriptor(m_connectionHandle,
                                                                          discoverCharacteristicsDescriptors.Value[0].DeclarationHandle,
                                                                          new byte[] { 0x01, 0x00 }); // register for notifications.
                                    if (error.IsNotOk)
                                    {
                                        error = new CyErr(resource.BleErrorWriteDescriptorFailed);
                                    }
                                }
                                else
                                {
                                    error = new CyErr(resource.BleErrorNoBootloaderDescriptor);
                                }
                            }
                            else
                            {
                                error = new CyErr(resource.BleErrorNoBootloaderCharacteristic);
                            }
                        }
                        else
                        {
                            error = new CyErr(resource.BleErrorMtuSize);
                        }
                    }
                    else
                    {
                        error = new CyErr(resource.BleErrorNoBootloaderService);
                    }
                }
                else
                {
                    // Reached only when the passkey reply above failed, because error is otherwise
                    // still Ok at the check before this.
                    error = new CyErr(resource.BleErrorPassKeyResponse);
                }
            }
            else
            {
                error = new CyErr(resource.BleErrorConnectionFailed);
            }

            // Both calls run whatever their results, and their errors are ignored, so the error
            // returned is always the first one found.
            if (error.IsNotOk)
            {
                // m_connectionHandle may still hold the handle from an earlier connection if
                // EstablishConnection itself failed.
                TerminateConnection(m_connectionHandle);
                InitializeBleStack();
            }

            return error;
        }

        public CyErr Unacquire(ICyUsableTarget target)
        {
            // Ends the connection set up by the last Acquire; the target argument is not
            // consulted. A failure is reported through a resource message, and the dongle's status
            // text is dropped.
            CyErr error = TerminateConnection(m_connectionHandle);
            return error.IsOk ? error : new CyErr(resource.BleErrorTerminateConnectionFalied);
        }

        public bool IsTransportActive<T>() where T : IBrinoVexChannel
        {
            // Compares types exactly, so only ICyBleChannel itself matches, not another interface
            // or class that derives from it.
            return typeof(T) == typeof(ICyBleChannel);
        }

        public CyErr ResetDevices()
        {
            return CyErr.Ok;
        }

        public bool IsStreamingBased
        {
            get 
            { 
                return false; // i.e., our reading/writing behaves like blockbased
            }
        }

        /// <summary>
        /// Starts at MAX_TRANSFER_DATA in the constructor and changes only after a successful MTU
        /// exchange in Acquire. SendPacket(byte[]) compares payload length against it.
        /// </summary>
        public int NegotiatedMaxTransferSize
        {
            get; 
            private set;
        }

        /// <summary>
        /// Wraps payload data in a write command for the characteristic chosen in Acquire, so
        /// Acquire must have succeeded first. With the preferred service, data up to
        /// NegotiatedMaxTransferSize goes as one acknowledged write, and anything longer goes as a
        /// long write from offset 0. For example, with a size of 144, a 200-byte payload becomes a
        /// long write. The fallback service always uses write without response.
        /// </summary>
        public CyErr SendPacket(byte[] data)
        {
            CyBleCommandPacket packet;

            if (m_useBtldrService)
            {
                if (data.Length <= NegotiatedMaxTransferSize)
                {
                    packet = new CyBleCmdWriteCharacteristicValue(m_connectionHandle, m_characteristic.ValueHandle, data);
                }
                else
                {
                    packet = new CyBleCmdWriteLongCharacteristicValue(m_connectionHandle, m_characteristic.ValueHandle, 0, data);
                }
            }
            else
            {
                packet = new CyBleCmdWriteCharacteristicValueWithoutResponse(m_connectionHandle, m_characteristic.ValueHandle, data);
            }

            // Returns only the send error. Replies are still waited for and stored in the packet's
            // Responses, but they are not checked here.
            return SendPacket(packet);                
        }

        public CyBleTransportHandler GetTransportHandler(ICyBleSettings settings)
        {
            // Each call builds a new handler bound to this channel and the given settings; nothing
            // is cached.
            return new CyBleTransportHandler(this, settings);
        }

        /// <summary>
        /// Keeps the settings for Acquire, then sends IO capabilities and then the security level.
        /// Security is skipped when the IO step fails. SetLocalDeviceSecurity reads m_config, so
        /// this must come after a successful AcquireChannel.
        /// </summary>
        public CyErr ApplyBleSettings(ICyBleSettings settings)
        {
            m_settings = settings;
            CyErr error = SetDeviceIoCapabilities(settings.SelectedBleIoCapabilities);
            if (error.IsOk)
            {
                error = SetLocalDeviceSecurity(settings.SelectedBleSecurityLevel);
            }

            return error;
        }

        #endregion

        #region Internal members

        /// <summary>
        /// Probes whether the port leads to the expected dongle by opening it, asking for the
        /// device ID and releasing everything again. It returns true only when the query succeeded
        /// and the ID is one of the two accepted values. Any error along the way gives false rather
        /// than an error.
        /// </summary>
        internal bool IsBleDongle()
        {
            bool rtn = false;
            CyErr error = m_serialChannel.AcquireChannel();
            if (error.IsOk)
            {
                error = m_serialChannel.ApplySerialSettings(new BleDongleSettings());
                if (error.IsOk)
                {
                    error = m_serialChannel.Acquire(m_serialChannel.Target);
                }
                if (error.IsOk)
                {
                    // start control IO as async port read/write are limited to a single pending operation.
                    CreateStreamReaderThread();
                    // The ID query needs the reader thread for its reply, and the thread is
                    // stopped right after, before the port is released.
                    CyRsltOrErr<bool> res = IsValidDeviceID();
                    CloseStreamReaderThread();
                    rtn = res.IsOk && res.Value;
                    m_serialChannel.Unacquire(m_serialChannel.Target);
                }

                // Runs whenever the channel was acquired, even if the target could not be.
                m_serialChannel.UnacquireChannel();
            }

            return rtn;
        }

        /// <summary>
        /// m_abortRead is false only while a reader thread started by CreateStreamReaderThread is
        /// running. In that case the full release path runs first, and the log writer is closed
        /// afterwards.
        /// </summary>
        internal void Dispose()
        {
            if(!m_abortRead)
            {
                UnacquireChannel();
            }

            // Disposed under the writer lock so that a reader thread cannot write to it halfway
            // through; setting it to null makes later logging blocks skip.
            lock (m_writerLock)
            {
                if (m_writer != null)
                {
                    m_writer.Dispose();
                    m_writer = null;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sends one command and blocks until its replies arrive or its timeout passes, then stores
        /// them in packet.Responses for the calling worker to read. A send error leaves Responses
        /// untouched. A timeout stores null, which the workers report as a missing response.
        /// </summary>
        private CyErr SendPacket(CyBleCommandPacket packet)
        {
            CySerialPacket serialPacket = new CySerialPacket(packet.GetBytes());

            lock (m_writerLock)
            {
                if (m_writer != null)
                {
                    // Each logged line holds a round-trip timestamp, "W:", the frame bytes as
                    // two-digit hex, and then the command class name after two tabs.
                    m_writer.Write("{0:o}: W: ", DateTime.UtcNow);

                    foreach (byte b in serialPacket.Data)
                    {
                        m_writer.Write("{0:X2} ", b);
                    }

                    m_writer.WriteLine("\t\t" + packet.GetType().Name);
                    m_writer.Flush();
                }
            }

            // The serial layer sends the framed bytes. Replies are gathered only after a
            // successful send, so a failed send never waits.
            CyErr err = m_serialChannel.SendPacket(serialPacket);
            if (err.IsOk)
            {
                packet.Responses = ReadResponsePackets(packet);
            }

            return err;
        }

        /// <summary>
        /// The flag is cleared before Start so that the new loop does not exit at once. The port
        /// object is passed as the thread argument instead of being read from a field.
        /// </summary>
        private void CreateStreamReaderThread()
        {
            m_abortRead = false;
            m_readerThread = CyBasic.CreateThreadWithInvariantCulture(BackgroundResponseReaderThread);
            m_readerThread.Start(m_serialChannel.Target.Port);
        }

        /// <summary>
        /// Stops the loop by raising the flag and then blocks until it exits, which takes up to one
        /// 10 ms poll or the end of the current read and dispatch.
        /// </summary>
        private void CloseStreamReaderThread()
        {
            m_abortRead = true;
            m_readerThread.Join();
        }

        /// <summary>
        /// Polls the serial port, gathers bytes into a stream, and takes at most one packet per
        /// pass. Replies go to m_responses with a pulse, scan results go to the target list, and
        /// listed unsolicited opcodes go to OnNotificationReceived. It runs until m_abortRead is
        /// set.
        /// </summary>
        private void BackgroundResponseReaderThread(object portObj)
        {
            // Size of each port read. Larger bursts are read in 256-byte pieces by the inner loop.
            const int TMP_BUFFER_SIZE = 256;
                        
            byte[] tmpBuf = new byte[TMP_BUFFER_SIZE];
            SerialPort port = (SerialPort)portObj;
            // Kept across passes, so a packet split over several reads is completed later, and
            // bytes left after one packet wait for the next pass.
            CyByteStream readStream = new CyByteStream();
            while (!m_abortRead)
            {
                try
                {
                    // Sleeps only while there is nothing to do. If readStream still holds bytes,
                    // the wait is skipped so that the next buffered packet is tried at once.
                    while (!m_abortRead && port.BytesToRead == 0 && readStream.Count == 0)
                    {
                        Thread.Sleep(10);
                    }

                    // Drains everything the port currently holds before trying to build a packet.
                    while (port.BytesToRead > 0)
                    {
                        int n = port.Read(tmpBuf, 0, tmpBuf.Length);
                        // The same lock covers appending to readStream and logging, so each read
                        // shows up as one log line of hex bytes.
                        lock (m_writerLock)
                        {
                            if (m_writer != null)
                            {
                                m_writer.Write("{0:o} R: ", DateTime.UtcNow);
                            }

                            for (int i = 0; i < n; i += 1)
                            {
                                readStream.Add(tmpBuf[i]);
                                if (m_writer != null)
                                {
                                    m_writer.Write("{0:X2} ", tmpBuf[i]);
                                }
                            }

                            if (m_writer != null)
                            {
                                m_writer.WriteLine();
                                m_writer.Flush();
                            }
                        }
                    }

                    // A null result means the buffer does not yet hold a whole packet. The loop
                    // then goes back to waiting for more bytes.
                    CyBleEventPacket packet = CyBleUtils.TryMakePacket(readStream);
                    if (packet != null)
                    {
                        lock (m_writerLock)
                        {
                            if (m_writer != null)
                            {
                                m_writer.WriteLine("Received packet opcode 0x{0:X4}", packet.OpCode);
                                m_writer.Flush();
                            }
                        }

                        // Dispatches on opcode. Only opcodes not listed here count as replies to a
                        // sent command, so a new unsolicited event opcode must be added to the
                        // middle group or it will be queued as a reply.
                        switch (packet.OpCode)
                        {
                            // devices found during scanning
                            case 0x068A:
                                // Cast to the scan result type; the target list is updated on this
                                // thread before the next packet is read.
                                UpdateTargetDeviceList((CyBleEvtScanProgressResult)packet);
                                break;

                            case 0x0404:
                            case 0x0500:
                            case 0x0502:
                            case 0x0504:
                            case 0x0505:
                            case 0x0506:
                            case 0x060C:
                            case 0x060D:
                            case 0x0610:
                            case 0x0611:
                            case 0x0684:
                            case 0x0690:
                            case 0x0691:
                            case 0x0694:
                            case 0x0696:
                            case 0x06FF:
                            case 0xFC08:
                            case 0xFC09:

                                // these are unsolicited events from the dongle
                                CyBasic.RaiseEvent(OnNotificationReceived, this, packet);
                                break;

                            default:

                                // this the common response to a message previously sent
                                lock (m_lock)
                                {
                                    m_responses.Add(packet);
                                    Monitor.PulseAll(m_lock);
                                }
                                break;
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                    // this will be raised when we close port while asynchronous port read is in progress.
                }
            }
        }

        /// <summary>
        /// Waits on m_lock until the replies for this command can be taken from m_responses. A null
        /// result from the extractor counts as not complete yet. A TimeOutMs of zero waits
        /// indefinitely. For example, with a timeout of 1000 and no reply, about ten 100 ms waits
        /// pass and null is returned.
        /// </summary>
        private IList<CyBleEventPacket> ReadResponsePackets(CyBleCommandPacket cmdPacket)
        {
            IList<CyBleEventPacket> ret;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            lock (m_lock)
            {
                do
                {
                    ret = CyBleUtils.ExtractResponsePacketsForCommand(m_responses, cmdPacket);

                    if (ret == null)
                    {
                        // Releases m_lock while waiting so that the reader thread can queue and
                        // pulse. A pulse or the 100 ms limit wakes it to check again.
                        Monitor.Wait(m_lock, 100);
                    }
                } while (ret == null && (cmdPacket.TimeOutMs == 0 || (sw.ElapsedMilliseconds < cmdPacket.TimeOutMs)));
            }

            return ret;
        }

        /// <summary>
        /// Adds scanned devices whose address is not yet in the list, and raises
        /// OnDeviceListChanged once per result if anything was added. It runs on the reader thread.
        /// </summary>
        private void UpdateTargetDeviceList(CyBleEvtScanProgressResult scanResult)
        {
            bool raiseDeviceListChanged = false;
            LinkedList<CyBleTarget> currentTargets;
            lock (m_lock)
            {
                // Compares against a copy, so the lock is not held during the scan loop. New
                // targets are still added to the live list under the lock.
                currentTargets = new LinkedList<CyBleTarget>(m_targets);
            }

            foreach (CyBlePacketParamScan scanDevice in scanResult.ScanDevices)
            {
                bool alreadyExits = false;
                foreach (CyBleTarget existingTarget in currentTargets)
                {
                    // Matches devices only by the Address member of the peer address, compared
                    // with ==.
                    if (existingTarget.ScanData.PeerBDAddr.Address == scanDevice.PeerBDAddr.Address)
                    {
                        alreadyExits = true;
                        break;
                    }
                }

                if (!alreadyExits)
                {
                    lock (m_lock)
                    {
                        m_targets.Add(new CyBleTarget(this, scanDevice));
                    }
                    raiseDeviceListChanged = true;
                }
            }

            if (raiseDeviceListChanged)
            {
                // Raised after all locks are released, on the reader thread, so handlers can read
                // Targets without deadlocking on m_lock.
                CyBasic.RaiseEvent(OnDeviceListChanged, this, new EventArgs());
            }
        }

        #endregion

        #region Complicated Commands

        /// <summary>
        /// Builds the configuration AcquireChannel applies. The connection and scan parameters and
        /// the IO capability are fixed values written into the code. Only the security settings are
        /// read from the dongle, and failing to read them fails the whole call.
        /// </summary>
        private CyRsltOrErr<CyBleConfiguration> GetCurrentConfiguration()
        {
            CyBleConnectionParameters connectionParams = null;
            CyBleScanParameters scanParams = null;
            CyDeviceIoCapability ioCapabilities = default(CyDeviceIoCapability);
            CyBleDeviceSecurity security = null;

            CyErr err = CyErr.Ok;

            // Arguments follow the CyBleConnectionParameters constructor order: scan interval,
            // scan window, filter policy, peer address, address type, minimum and maximum
            // connection interval, slave latency, supervision timeout, and CE lengths.
            connectionParams = new CyBleConnectionParameters(16, 16, CyInitiatorFilterPolicy.USE_PEER_DEVICE_ADDRESS, new CyBlePacketParamAddr(CyBlePacketParamAddr.CyBleAutoBdAddrType.PUBLIC_ADDRESS, 0), CyBlePacketParamAddr.CyBleAutoBdAddrType.PUBLIC_ADDRESS, 6, 8, 0, 10, 0, 0);
            // Arguments follow the CyBleScanParameters constructor order; the 0 before the
            // duplicate policy is the scan timeout.
            scanParams = new CyBleScanParameters(CyScanProcedureType.GENERAL_DISCOVERY_PROCEDURE, CyScanType.ACTIVE_SCAN, 16, 16, CyBlePacketParamAddr.CyBleAutoBdAddrType.PUBLIC_ADDRESS, CyScanFilterPolicy.ACCEPT_ALL_ADV_PACKETS, 0, CyDuplicateFilterPolicy.ENABLE_DUPLICATE_FILTERING);
            ioCapabilities = CyDeviceIoCapability.NO_INPUT_NO_OUTPUT;
            CyRsltOrErr<CyBleDeviceSecurity> securityRslt = GetLocalDeviceSecurity();
            if (securityRslt.IsOk)
            {
                security = securityRslt.Value;
            }
            // Taken whether or not the query succeeded, which relies on Error being Ok for a
            // successful result.
            err = securityRslt.Error;

            if (!err.IsOk)
            {
                return new CyRsltOrErr<CyBleConfiguration>(err);
            }
            else
            {
                return new CyRsltOrErr<CyBleConfiguration>(new CyBleConfiguration(connectionParams, scanParams, ioCapabilities, security));
            }
        }

        /// <summary>
        /// Asks for the description, firmware version, hardware version and supported tool
        /// versions, in that order, and stops at the first failure, whose error is returned. The
        /// status object is built only when all four succeed.
        /// </summary>
        private CyRsltOrErr<CyBleStatusInfo> GetStatusInfo()
        {
            CyErr error = CyErr.Ok;

            CyBleDeviceDescription desc = null;
            CyBleVersion firmwareVer = null;
            CyBleVersion hardwareVer = null;
            CyBleToolVersionRange toolVer = null;

            // error starts Ok, so this first check always passes; it matches the form of the steps
            // that follow.
            if (error.IsOk)
            {
                CyRsltOrErr<CyBleDeviceDescription> descRslt = GetDeviceDescription();
                if (descRslt.IsOk)
                {
                    desc = descRslt.Value;
                }
                else
                {
                    error = descRslt.Error;
                }
            }

            if (error.IsOk)
            {
                CyRsltOrErr<CyBleVersion> firmwareVersionRslt = GetFirmwareVersion();
                if (firmwareVersionRslt.IsOk)
                {
                    firmwareVer = firmwareVersionRslt.Value;
                }
                else
                {
                    error = firmwareVersionRslt.Error;
                }
            }

            if (error.IsOk)
            {
                CyRsltOrErr<CyBleVersion> hardwareVersionRslt = GetHardwareVersion();
                if (hardwareVersionRslt.IsOk)
                {
                    hardwareVer = hardwareVersionRslt.Value;
                }
                else
                {
                    error = hardwareVersionRslt.Error;
                }
            }

            if (error.IsOk)
            {
                CyRsltOrErr<CyBleToolVersionRange> toolVersionRslt = GetSupportedToolVersions();
                if (toolVersionRslt.IsOk)
                {
                    toolVer = toolVersionRslt.Value;
                }
                else
                {
                    error = toolVersionRslt.Error;
                }
            }

            if (!error.IsOk)
            {
                return new CyRsltOrErr<CyBleStatusInfo>(error);
            }
            else
            {
                return new CyRsltOrErr<CyBleStatusInfo>(new CyBleStatusInfo(desc, firmwareVer, hardwareVer, toolVer));
            }
        }

        #endregion

        #region Simple Commands

        // Address Packet Setup/Retrieval Functions

        private CyRsltOrErr<bool> IsValidDeviceID()
        {
            // Checks the ID the dongle reports. An error result means the query itself failed,
            // while an Ok result carries whether the ID is accepted.
            CyBleCmdGetDeviceId cmd = new CyBleCmdGetDeviceId();

            CyRsltOrErr<bool> devIdRslt = PerformDataRequestCommand<bool, CyBleEvtGetDeviceIdRsp>(cmd, 
                                                                                                  delegate(CyBleEvtGetDeviceIdRsp evt)
                                                                                                  {
                                                                                                      // Only these two IDs count as the dongle; any other
                                                                                                      // ID gives an Ok result of false.
                                                                                                      return evt.DeviceID == CyBleDeviceId.BLE_DONGLE_V1 ||
                                                                                                             evt.DeviceID == CyBleDeviceId.BLE_DONGLE_V2;
                                                                                                  });
            return devIdRslt;
        }

        private CyRsltOrErr<CyBleToolVersionRange> GetSupportedToolVersions()
        {
            CyBleCmdGetSupportedToolVersion cmd = new CyBleCmdGetSupportedToolVersion();

            // Copies the four version fields into a range in minimum-then-recommended order.
            CyRsltOrErr<CyBleToolVersionRange> ret = PerformDataRequestCommand<CyBleToolVersionRange, CyBleEvtGetSupportedToolVersionRsp>(cmd, 
                                                                                                                                          delegate(CyBleEvtGetSupportedToolVersionRsp evt)
                                                                                                                                          {
                                                                                                                                              return new CyBleToolVersionRange(evt.VersionMinimumMajor,
                                                                                                                                                                               evt.VersionMinimumMinor,
                                                                                                                                                                               evt.VersionRecommendedMajor,
                                                                                                                                                                               evt.VersionRecommendedMinor);
                                                                                                                                          });
            return ret;
        }

        private CyRsltOrErr<CyBleVersion> GetFirmwareVersion()
        {
            CyBleCmdGetFirmwareVersion cmd = new CyBleCmdGetFirmwareVersion();
            // Copies the four version fields into a CyBleVersion in major, minor, patch, build
            // order.
            CyRsltOrErr<CyBleVersion> ret = PerformDataRequestCommand<CyBleVersion, CyBleEvtGetFirmwareVersionRsp>(cmd, 
                                                                                                                    delegate(CyBleEvtGetFirmwareVersionRsp evt)
                                                                                                                    {
                                                                                                                        return new CyBleVersion(evt.VersionMajor, evt.VersionMinor, evt.VersionPatch, evt.VersionBuild);
                                                                                                                    });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBleGapRolls> GetSupportedGapRoles()
        {
            CyBleCmdGetSupportedGapRoles cmd = new CyBleCmdGetSupportedGapRoles();
            // Returns the flags field from the response as it is, using the same single-data-event
            // pattern as the other queries.
            CyRsltOrErr<CyBleGapRolls> ret = PerformDataRequestCommand<CyBleGapRolls, CyBleEvtGetSupportedGapRolesRsp>(cmd, 
                                                                                                                        delegate(CyBleEvtGetSupportedGapRolesRsp evt)
                                                                                                                        {
                                                                                                                            return evt.SupporetedGapRolesFlag; 
                                                                                                                        });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBleGapRolls> GetCurrentGapRole()
        {
            CyBleCmdGetCurrentGapRole cmd = new CyBleCmdGetCurrentGapRole();
            // Returns the current role field from the response, with status checking left to
            // PerformDataRequestCommand.
            CyRsltOrErr<CyBleGapRolls> ret = PerformDataRequestCommand<CyBleGapRolls, CyBleEvtGetCurrentGapRoleRsp>(cmd, 
                                                                                                                     delegate(CyBleEvtGetCurrentGapRoleRsp evt) 
                                                                                                                     { 
                                                                                                                         return evt.CurrentGapRole; 
                                                                                                                     });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyGattRolesFlags> GetSupportedGattRoles()
        {
            CyBleCmdGetSupportedGattRoles cmd = new CyBleCmdGetSupportedGattRoles();
            CyRsltOrErr<CyGattRolesFlags> ret = PerformDataRequestCommand<CyGattRolesFlags, CyBleEvtGetSupportedGattRolesRsp>(cmd, 
                                                                                                                               delegate(CyBleEvtGetSupportedGattRolesRsp evt) 
                                                                                                                               { 
                                                                                                                                   return evt.SupportedGattRolesFlag; 
                                                                                                                               });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyGattRolesFlags> GetCurrentGattRole()
        {
            CyBleCmdGetCurrentGattRole cmd = new CyBleCmdGetCurrentGattRole();
            CyRsltOrErr<CyGattRolesFlags> ret = PerformDataRequestCommand<CyGattRolesFlags, CyBleEvtGetCurrentGattRoleRsp>(cmd, 
                                                                                                                            delegate(CyBleEvtGetCurrentGattRoleRsp evt) 
                                                                                                                            { 
                                                                                                                                return evt.CurrentGattRole; 
                                                                                                                            });
            return ret;
        }

        // Device Configuration Functions
        private CyErr InitializeBleStack()
        {
            // Called by AcquireChannel before the configuration is read, and by Acquire's failure
            // cleanup, where its result is ignored.
            CyBleCmdInitBleStack cmd = new CyBleCmdInitBleStack();
            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr ResetBleStack()
        {
            CyBleCmdResetBleStack cmd = new CyBleCmdResetBleStack();
            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr ReportHostTimeout()
        {
            // Uses the no-response worker, so only the send error is returned, though SendPacket
            // still waits for and stores any replies.
            CyBleCmdHostTimedoutNotification cmd = new CyBleCmdHostTimedoutNotification();
            return PerformNoResponseCommand(cmd);
        }

        private CyRsltOrErr<CyBleDeviceDescription> GetDeviceDescription()
        {
            CyBleCmdGetDeviceDescription cmd = new CyBleCmdGetDeviceDescription();

            // The response holds raw byte arrays; the delegate turns them into strings.
            CyRsltOrErr<CyBleDeviceDescription> ret = PerformDataRequestCommand<CyBleDeviceDescription, CyBleEvtGetDeviceDescriptionRsp>(cmd, 
                                                                                                                                          delegate(CyBleEvtGetDeviceDescriptionRsp evt)
                                                                                                                                          {
                                                                                                                                              // Drops one trailing zero byte if present. For
                                                                                                                                              // example, the bytes for "ABC" followed by 0 decode
                                                                                                                                              // as "ABC", while bytes with no trailing zero are
                                                                                                                                              // decoded whole.
                                                                                                                                              int manufactureLen = evt.ManufacturerString[evt.ManufacturerString.Length - 1] == 0 ? (evt.ManufacturerString.Length - 1) : evt.ManufacturerString.Length;
                                                                                                                                              int productLen = evt.ProductString[evt.ProductString.Length - 1] == 0 ? (evt.ProductString.Length - 1) : evt.ProductString.Length;

                                                                                                                                              // Decoded as ASCII from the start of the array up to
                                                                                                                                              // the computed length.
                                                                                                                                              string manufactureStr = System.Text.Encoding.ASCII.GetString(evt.ManufacturerString, 0, manufactureLen);
                                                                                                                                              string productStr = System.Text.Encoding.ASCII.GetString(evt.ProductString, 0, productLen);
                                                                                                                                              return new CyBleDeviceDescription(manufactureStr, productStr);
                                                                                                                                          });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr ReportHostDisconnect()
        {
            CyBleCmdHostDisconnectNotification cmd = new CyBleCmdHostDisconnectNotification();
            return PerformNoResponseCommand(cmd);
        }

        private CyRsltOrErr<CyBleVersion> GetHardwareVersion()
        {
            CyBleCmdGetHardwareVersion cmd = new CyBleCmdGetHardwareVersion();

            // Same mapping as the firmware query, from the hardware version response.
            CyRsltOrErr<CyBleVersion> ret = PerformDataRequestCommand<CyBleVersion, CyBleEvtGetHardwareVersionRsp>(cmd, 
                                                                                                                    delegate(CyBleEvtGetHardwareVersionRsp evt)
                                                                                                                    {
                                                                                                                        return new CyBleVersion(evt.VersionMajor, evt.VersionMinor, evt.VersionPatch, evt.VersionBuild);
                                                                                                                    });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBleVersion> GetStackVersion()
        {
            CyBleCmdGetBleStackVersion cmd = new CyBleCmdGetBleStackVersion();

            CyRsltOrErr<CyBleVersion> ret = PerformDataRequestCommand<CyBleVersion, CyBleEvtGetBleStackVersionRsp>(cmd, 
                                                                                                                   delegate(CyBleEvtGetBleStackVersionRsp evt)
                                                                                                                   {
                                                                                                                       return new CyBleVersion(evt.VersionMajor, evt.VersionMinor, evt.VersionPatch, evt.VersionBuild);
                                                                                                                   });
            return ret;
        }

        private CyErr SetDeviceIoCapabilities(CyDeviceIoCapability ioCapabilities)
        {
            // Result status is checked by PerformNoResultCommand, so a non-zero status becomes an
            // error with the text from CyBleUtils.
            CyBleCmdSetDeviceIoCapabilities cmd = new CyBleCmdSetDeviceIoCapabilities(ioCapabilities);
            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyDeviceIoCapability> GetDeviceIoCapabilities()
        {
            CyBleCmdGetDeviceIoCapabilities cmd = new CyBleCmdGetDeviceIoCapabilities();
            // Returns the IO capability enum from the response as it is.
            CyRsltOrErr<CyDeviceIoCapability> ret = PerformDataRequestCommand<CyDeviceIoCapability, CyBleEvtGetDeviceIoCapabilitiesRsp>(cmd, 
                                                                                                                                         delegate(CyBleEvtGetDeviceIoCapabilitiesRsp evt)
                                                                                                                                         {
                                                                                                                                             return evt.IoCapabilities;
                                                                                                                                         });
            return ret;
        }

        // Device Operating Function(s)
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBlePacketParamAddr> GetLocalBdAddress(CyBlePacketParamAddr.CyBleAutoBdAddrType type)
        {
            CyBleCmdGetLocalBDAddr cmd = new CyBleCmdGetLocalBDAddr(type);

            // Returns the address object from the response for the requested address type.
            CyRsltOrErr<CyBlePacketParamAddr> ret = PerformDataRequestCommand<CyBlePacketParamAddr, CyBleEvtGetLocalBDAddrRsp>(cmd, 
                                                                                                                               delegate(CyBleEvtGetLocalBDAddrRsp evt)
                                                                                                                               {
                                                                                                                                   return evt.LocalBDAddr;
                                                                                                                               });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr SetLocalBdAddress(CyBlePacketParamAddr localBDAddr)
        {
            CyBleCmdSetLocalBDAddr cmd = new CyBleCmdSetLocalBDAddr(localBDAddr);

            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBlePacketParamAddr> GetPeerBdAddress(ushort connectionHandle)
        {
            CyBleCmdGetPeerBDAddr cmd = new CyBleCmdGetPeerBDAddr(connectionHandle);

            CyRsltOrErr<CyBlePacketParamAddr> ret = PerformDataRequestCommand<CyBlePacketParamAddr, CyBleEvtGetPeerBDAddrRsp>(cmd, delegate(CyBleEvtGetPeerBDAddrRsp evt) { return evt.PeerBDAddr; });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<ushort> GetPeerDeviceHandle(CyBlePacketParamAddr peerBDAddr)
        {
            CyBleCmdGetPeerDeviceHandle cmd = new CyBleCmdGetPeerDeviceHandle(peerBDAddr);

            // Looks up the connection handle the dongle holds for a peer address.
            CyRsltOrErr<ushort> ret = PerformDataRequestCommand<ushort, CyBleEvtGetPeerDeviceHandleRsp>(cmd, 
                                                                                                         delegate(CyBleEvtGetPeerDeviceHandleRsp evt)
                                                                                                         {
                                                                                                             return evt.ConnectionHandle;
                                                                                                         });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBleConnectionParameters> GetConnectionParameters()
        {
            CyBleCmdGetConnectionParameters cmd = new CyBleCmdGetConnectionParameters();

            // Builds a CyBleConnectionParameters from the response, in the same field order
            // SetConnectionParameters sends.
            CyRsltOrErr<CyBleConnectionParameters> ret = PerformDataRequestCommand<CyBleConnectionParameters, CyBleEvtGetConnectionParametersRsp>(cmd, 
                                                                                                                                                  delegate(CyBleEvtGetConnectionParametersRsp evt)
                                                                                                                                                  {
                                                                                                                                                      return new CyBleConnectionParameters(evt.ConnectionScanInterval,
                                                                                                                                                                                           evt.ConnectionScanWindow,
                                                                                                                                                                                           evt.InitiatorFilterPolicy,
                                                                                                                                                                                           evt.PeerBdAddr,
                                                                                                                                                                                           evt.LocalBDAddrType,
                                                                                                                                                                                           evt.ConnectionIntervalMin,
                                                                                                                                                                                           evt.ConnectionIntervalMax,
                                                                                                                                                                                           evt.SlaveLatency,
                                                                                                                                                                                           evt.SupervisionTimeout,
                                                                                                                                                                                           evt.MinimumCeLength,
                                                                                                                                                                                           evt.MaximumCeLength);
                                                                                                                                                  });
            return ret;
        }

        private CyErr SetConnectionParameters(CyBleConnectionParameters parameters)
        {
            // Copies every field, in constructor order, into the set command; the dongle's status
            // reply decides success.
            CyBleCmdSetConnectionParameters cmd = new CyBleCmdSetConnectionParameters(parameters.ConnectionScanInterval,
                                                                                      parameters.ConnectionScanWindow,
                                                                                      parameters.InitiatorFilterPolicy,
                                                                                      parameters.PeerBdAddr,
                                                                                      parameters.LocalBDAddrType,
                                                                                      parameters.ConnectionIntervalMin,
                                                                                      parameters.ConnectionIntervalMax,
                                                                                      parameters.SlaveLatency,
                                                                                      parameters.SupervisionTimeout,
                                                                                      parameters.MinimumCeLength,
                                                                                      parameters.MaximumCeLength);

            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBleScanParameters> GetScanParameters()
        {
            CyBleCmdGetScanParameters cmd = new CyBleCmdGetScanParameters();

            CyRsltOrErr<CyBleScanParameters> ret = PerformDataRequestCommand<CyBleScanParameters, CyBleEvtGetScanParametersRsp>(cmd, 
                                                                                                                                delegate(CyBleEvtGetScanParametersRsp evt)
                                                                                                                                {
                                                                                                                                    return new CyBleScanParameters(evt.ScanProcedureType,
                                                                                                                                                                   evt.ScanType,
                                                                                                                                                                   evt.ScanInterval,
                                                                                                                                                                   evt.ScanWindow,
                                                                                                                                                                   evt.LocalBDAddrType,
                                                                                                                                                                   evt.ScanFilterPolicy,
                                                                                                                                                                   evt.ScanTimeout,
                                                                                                                                                                   evt.DuplicateFilterPolicy);
                                                                                                                                });
            return ret;
        }

        private CyErr SetScanParameters(CyBleScanParameters parameters)
        {
            // Copies every scan field, in constructor order, into the set command; a non-zero
            // status becomes an error.
            CyBleCmdSetScanParameters cmd = new CyBleCmdSetScanParameters(parameters.ScanProcedureType,
                                                                          parameters.ScanType,
                                                                          parameters.ScanInterval,
                                                                          parameters.ScanWindow,
                                                                          parameters.LocalBDAddrType,
                                                                          parameters.ScanFilterPolicy,
                                                                          parameters.ScanTimeout,
                                                                          parameters.DuplicateFilterPolicy);
            return PerformNoResultCommand(cmd);
        }

        private CyRsltOrErr<CyBleDeviceSecurity> GetLocalDeviceSecurity()
        {
            CyBleCmdGetLocalDeviceSecurity cmd = new CyBleCmdGetLocalDeviceSecurity();
            // Read during GetCurrentConfiguration; the result becomes m_config.Security.
            CyRsltOrErr<CyBleDeviceSecurity> ret = PerformDataRequestCommand<CyBleDeviceSecurity, CyBleEvtGetLocalDeviceSecurityRsp>(cmd, 
                                                                                                                                      delegate(CyBleEvtGetLocalDeviceSecurityRsp evt)
                                                                                                                                      {
                                                                                                                                          return new CyBleDeviceSecurity(evt.SecurityLevel,
                                                                                                                                                                         evt.Bonding,
                                                                                                                                                                         evt.EncryptionKeySize,
                                                                                                                                                                         evt.AuthenticationResponse);
                                                                                                                                      });
            return ret;
        }

        private CyErr SetLocalDeviceSecurity(CyLocalDeviceSecurityLevel level)
        {
            // Combines the new level with a fixed bonding value and the key size and
            // authentication response from m_config.Security. It therefore needs AcquireChannel to
            // have set m_config.
            CyBleCmdSetLocalDeviceSecurity cmd = new CyBleCmdSetLocalDeviceSecurity(level,
                                                                                    CyLocalDeviceBonding.BONDING_SUPPORTED, // BONDING_DISABLED not supported in current stack.
                                                                                    m_config.Security.EncryptionKeySize,
                                                                                    m_config.Security.AuthenticationResponse);

            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBleDeviceSecurity> GetPeerDeviceSecurity(ushort connectionHandle)
        {
            CyBleCmdGetPeerDeviceSecurity cmd = new CyBleCmdGetPeerDeviceSecurity(connectionHandle);
            CyRsltOrErr<CyBleDeviceSecurity> ret = PerformDataRequestCommand<CyBleDeviceSecurity, CyBleEvtGetPeerDeviceSecurityRsp>(cmd, 
                                                                                                                                     delegate(CyBleEvtGetPeerDeviceSecurityRsp evt)
                                                                                                                                     {
                                                                                                                                         return new CyBleDeviceSecurity(evt.SecurityLevel,
                                                                                                                                                                        evt.Bonding,
                                                                                                                                                                        evt.EncryptionKeySize,
                                                                                                                                                                        evt.AuthenticationResponse);
                                                                                                                                     });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBlePacketParamAddr[]> GetDeviceWhiteList()
        {
            CyBleCmdGetWhiteList cmd = new CyBleCmdGetWhiteList();

            // Returns the white list array from the response as it is.
            CyRsltOrErr<CyBlePacketParamAddr[]> ret = PerformDataRequestCommand<CyBlePacketParamAddr[], CyBleEvtGetWhiteListRsp>(cmd, 
                                                                                                                                  delegate(CyBleEvtGetWhiteListRsp evt)
                                                                                                                                  {
                                                                                                                                      return evt.WhiteList;
                                                                                                                                  });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr AddDeviceToWhiteList(CyBlePacketParamAddr peerBDAddr)
        {
            CyBleCmdAddDeviceToWhiteList cmd = new CyBleCmdAddDeviceToWhiteList(peerBDAddr);

            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr RemoveDeviceFromWhiteList(CyBlePacketParamAddr peerBDAddr)
        {
            CyBleCmdRemoveDeviceFromWhiteList cmd = new CyBleCmdRemoveDeviceFromWhiteList(peerBDAddr);

            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr ClearDeviceWhiteList()
        {
            CyBleCmdClearWhiteList cmd = new CyBleCmdClearWhiteList();

            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBlePacketParamAddr[]> GetBondedDeviceList()
        {
            CyBleCmdGetBondedDeviceList cmd = new CyBleCmdGetBondedDeviceList();

            // Returns the bonded list array from the response as it is.
            CyRsltOrErr<CyBlePacketParamAddr[]> ret = PerformDataRequestCommand<CyBlePacketParamAddr[], CyBleEvtGetBondedDeviceListRsp>(cmd, 
                                                                                                                                         delegate(CyBleEvtGetBondedDeviceListRsp evt)
                                                                                                                                         {
                                                                                                                                             return evt.BondedList;
                                                                                                                                         });
            return ret;
        }

        // Device (i.e., dongle) Scan(ning) functions
        public CyErr StartScan()
        {
            // Gives scanning a fresh target list. Results from the reader thread then fill it
            // through UpdateTargetDeviceList.
            CyBleCmdStartScan cmd = new CyBleCmdStartScan();
            lock (m_lock)
            {
                // Replacing the list rather than clearing it means an enumeration already holding
                // the old list, inside Targets, keeps seeing the old entries.
                m_targets = new List<CyBleTarget>();
            }

            // Set before the command is sent and kept even if the command fails, so
            // UnacquireChannel still sends a stop.
            m_isScanning = true;
            return PerformNoResultCommand(cmd);
        }

        public CyErr StopScan()
        {
            CyBleCmdStopScan cmd = new CyBleCmdStopScan();

            // Cleared before sending, so a failed stop is not retried by UnacquireChannel.
            m_isScanning = false;
            return PerformNoResultCommand(cmd);
        }

        // Connection/Pairing Functions
        private CyRsltOrErr<ushort> EstablishConnection(CyBlePacketParamAddr peerBDAddr)
        {
            CyBleCmdEstablishConnection cmd = new CyBleCmdEstablishConnection(peerBDAddr);

            // The handle comes from the second of exactly three reply packets; any other count is
            // an "Invalid response" error.
            CyRsltOrErr<ushort> ret = PerformDataRequestCommand<ushort, CyBleEvtEstablishConnectionRsp>(cmd, delegate(CyBleEvtEstablishConnectionRsp evt) { return evt.ConnectionHandle; });
            return ret;
        }

        private CyErr TerminateConnection(ushort connectionHandle)
        {
            CyBleCmdTerminateConnection cmd = new CyBleCmdTerminateConnection(connectionHandle);

            // The status reply decides success; Unacquire and Acquire's cleanup both go through
            // here.
            return PerformNoResultCommand(cmd);
        }

        private CyRsltOrErr<CyPair<PairingRequestResultType, uint>> InitiatePairingRequest(ushort connectionHandle)
        {
            CyBleCmdInitiatePairingRequest cmd = new CyBleCmdInitiatePairingRequest(connectionHandle);
            // Accepts two or three reply packets. With two there was no passkey event and NoData
            // with 0 is returned. With three, the second packet decides between an entry request,
            // with 0, and a display request, which carries the value to display.
            return PerformOneOrZeroDataRequestCommand<CyPair<PairingRequestResultType, uint>, CyBleEvtPasskeyEntryRequest, CyBleEvtPasskeyDisplayRequest>(cmd,
                                                                                                                                                         delegate()
                                                                                                                                                         {
                                                                                                                                                             return new CyPair<PairingRequestResultType, uint>(PairingRequestResultType.NoData, 0);
                                                                                                                                                         },
                                                                                                                                                         delegate(CyBleEvtPasskeyEntryRequest evt)
                                                                                                                                                         {
                                                                                                                                                             return new CyPair<PairingRequestResultType, uint>(PairingRequestResultType.Evt_Passkey_Entry_Request, 0);
                                                                                                                                                         },
                                                                                                                                                         delegate(CyBleEvtPasskeyDisplayRequest evt)
                                                                                                                                                         {
                                                                                                                                                             return new CyPair<PairingRequestResultType, uint>(PairingRequestResultType.Evt_Passkey_Display_Request, evt.DisplayData);
                                                                                                                                                         });
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr TerminatePairingRequest(ushort connectionHandle)
        {
            CyBleCmdTerminatePairingRequest cmd = new CyBleCmdTerminatePairingRequest(connectionHandle);

            return PerformNoResultCommand(cmd);
        }

        private CyErr PairingPasskeyResponse(ushort connectionHandle, uint passKey, CyPasskeyResponseStatus status)
        {
            CyBleCmdPairingPasskeyResponse cmd = new CyBleCmdPairingPasskeyResponse(connectionHandle, passKey, status);

            // The passkey and status are sent as given; the dongle's status reply decides the
            // result.
            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr UpdateConnectionParameters(ushort connectionHandle, ushort connectionIntervalMin, ushort connectionIntervalMax, ushort slaveLatency, ushort supervisionTimeout)
        {
            CyBleCmdUpdateConnectionParameters cmd = new CyBleCmdUpdateConnectionParameters(connectionHandle, connectionIntervalMin, connectionIntervalMax, slaveLatency, supervisionTimeout);

            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr CancelConnection(CyBlePacketParamAddr peerBDAddr)
        {
            CyBleCmdCancelConnection cmd = new CyBleCmdCancelConnection(peerBDAddr);

            return PerformNoResultCommand(cmd);
        }

        // GATT Service/Characteristic/Descriptor Procedures functions

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBlePacketParamServiceWithUuid[]> DiscoverPrimaryServicesAll(ushort connectionHandle)
        {
            CyBleCmdDiscoverAllPrimaryServices cmd = new CyBleCmdDiscoverAllPrimaryServices(connectionHandle);

            // Flattens the service lists of all progress events into one array, in arrival order.
            CyRsltOrErr<CyBlePacketParamServiceWithUuid[]> ret = PerformMultiDataRequestCommand<CyBlePacketParamServiceWithUuid[], CyBleEvtDiscoverAllPrimaryServicesResultProgress>(cmd, 
                                                                                                                                                                                  delegate(CyBleEvtDiscoverAllPrimaryServicesResultProgress[] evts)
                                                                                                                                                                                  {
                                                                                                                                                                                      List<CyBlePacketParamServiceWithUuid> rslt = new List<CyBlePacketParamServiceWithUuid>();

                                                                                                                                                                                      foreach (CyBleEvtDiscoverAllPrimaryServicesResultProgress evt in evts)
                                                                                                                                                                                      {
                                                                                                                                                                                          rslt.AddRange(evt.Services);
                                                                                                                                                                                      }
                                                                                                                                                                                      return rslt.ToArray();
                                                                                                                                                                                  });
            return ret;
        }

        private CyRsltOrErr<CyBlePacketParamService[]> DiscoverPrimaryServicesByUuid(ushort connectionHandle, CyBlePacketParamUuid primaryServiceUuid)
        {
            CyBleCmdDiscoverPrimaryServicesByUUID cmd = new CyBleCmdDiscoverPrimaryServicesByUUID(connectionHandle, primaryServiceUuid);

            // Flattens every progress event's services into one array. Acquire treats an empty
            // array the same as a failure.
            CyRsltOrErr<CyBlePacketParamService[]> ret = PerformMultiDataRequestCommand<CyBlePacketParamService[], CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress>(cmd, 
                                                                                                                                                                           delegate(CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress[] evts)
                                                                                                                                                                           {
                                                                                                                                                                               List<CyBlePacketParamService> rslt = new List<CyBlePacketParamService>();

                                                                                                                                                                               foreach (CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress evt in evts)
                                                                                                                                                                               {
                                                                                                                                                                                   rslt.AddRange(evt.Services);
                                                                                                                                                                               }
                                                                                                                                                                               return rslt.ToArray();
                                                                                                                                                                           });            
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBlePacketParamIncludedService[]> FindIncludedServices(ushort connectionHandle, ushort startHandle, ushort endHandle)
        {
            CyBleCmdFindIncludedServices cmd = new CyBleCmdFindIncludedServices(connectionHandle, startHandle, endHandle);

            // Flattens the included services of all progress events into one array.
            CyRsltOrErr<CyBlePacketParamIncludedService[]> ret = PerformMultiDataRequestCommand<CyBlePacketParamIncludedService[], CyBleEvtFindIncludedServicesResultProgress>(cmd, 
                                                                                                                                                                               delegate(CyBleEvtFindIncludedServicesResultProgress[] evts)
                                                                                                                                                                               {
                                                                                                                                                                                   List<CyBlePacketParamIncludedService> rslt = new List<CyBlePacketParamIncludedService>();

                                                                                                                                                                                   foreach (CyBleEvtFindIncludedServicesResultProgress evt in evts)
                                                                                                                                                                                   {
                                                                                                                                                                                       rslt.AddRange(evt.IncludedServices);
                                                                                                                                                                                   }
                                                                                                                                                                                   return rslt.ToArray();
                                                                                                                                                                               });
            return ret;
        }

        private CyRsltOrErr<CyBlePacketParamCharacteristicWithUuid[]> DiscoverCharacteristicsAll(ushort connectionHandle, ushort startHandle, ushort endHandle)
        {
            CyBleCmdDiscoverAllCharacteristics cmd = new CyBleCmdDiscoverAllCharacteristics(connectionHandle, startHandle, endHandle);

            // Flattens characteristics from all progress events, in arrival order; Acquire keeps
            // only element 0.
            CyRsltOrErr<CyBlePacketParamCharacteristicWithUuid[]> ret = PerformMultiDataRequestCommand<CyBlePacketParamCharacteristicWithUuid[], CyBleEvtDiscoverAllCharacteristicsResultProgress>(cmd, 
                                                                                                                                                                                                   delegate(CyBleEvtDiscoverAllCharacteristicsResultProgress[] evts)
                                                                                                                                                                                                   {
                                                                                                                                                                                                       List<CyBlePacketParamCharacteristicWithUuid> rslt = new List<CyBlePacketParamCharacteristicWithUuid>();

                                                                                                                                                                                                       foreach (CyBleEvtDiscoverAllCharacteristicsResultProgress evt in evts)
                                                                                                                                                                                                       {
                                                                                                                                                                                                           rslt.AddRange(evt.Characteristics);
                                                                                                                                                                                                       }
                                                                                                                                                                                                       return rslt.ToArray();
                                                                                                                                                                                                   });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBlePacketParamCharacteristic[]> DiscoverCharacteristicsByUuid(ushort connectionHandle, CyBlePacketParamUuid characteristicUUID, ushort startHandle, ushort endHandle)
        {
            CyBleCmdDiscoverCharacteristicsByUUID cmd = new CyBleCmdDiscoverCharacteristicsByUUID(connectionHandle, characteristicUUID, startHandle, endHandle);

            CyRsltOrErr<CyBlePacketParamCharacteristic[]> ret = PerformMultiDataRequestCommand<CyBlePacketParamCharacteristic[], CyBleEvtDiscoverCharacteristicsByUUIDResultProgress>(cmd, 
                                                                                                                                                                                     delegate(CyBleEvtDiscoverCharacteristicsByUUIDResultProgress[] evts)
                                                                                                                                                                                     {
                                                                                                                                                                                         List<CyBlePacketParamCharacteristic> rslt = new List<CyBlePacketParamCharacteristic>();

                                                                                                                                                                                         foreach (CyBleEvtDiscoverCharacteristicsByUUIDResultProgress evt in evts)
                                                                                                                                                                                         {
                                                                                                                                                                                             rslt.AddRange(evt.Characteristics);
                                                                                                                                                                                         }
                                                                                                                                                                                         return rslt.ToArray();
                                                                                                                                                                                     });
            return ret;
        }

        private CyRsltOrErr<CyBlePacketParamDescriptor[]> DiscoverCharacteristicsDescriptors(ushort connectionHandle, ushort startHandle, ushort endHandle)
        {
            CyBleCmdDiscoverAllCharacteristicDescriptors cmd = new CyBleCmdDiscoverAllCharacteristicDescriptors(connectionHandle, startHandle, endHandle);

            // Flattens descriptors from all progress events; Acquire writes only to the first.
            CyRsltOrErr<CyBlePacketParamDescriptor[]> ret = PerformMultiDataRequestCommand<CyBlePacketParamDescriptor[], CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress>(cmd, 
                                                                                                                                                                                      delegate(CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress[] evts)
                                                                                                                                                                                      {
                                                                                                                                                                                          List<CyBlePacketParamDescriptor> rslt = new List<CyBlePacketParamDescriptor>();

                                                                                                                                                                                          foreach (CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress evt in evts)
                                                                                                                                                                                          {
                                                                                                                                                                                              rslt.AddRange(evt.Descriptors);
                                                                                                                                                                                          }
                                                                                                                                                                                          return rslt.ToArray();
                                                                                                                                                                                      });
            return ret;
        }

        // GATT Attribute Read Procedure(s)
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<byte[]> ReadCharacteristicValue(ushort connectionHandle, ushort attributeHandle)
        {
            CyBleCmdReadCharacteristicValue cmd = new CyBleCmdReadCharacteristicValue(connectionHandle, attributeHandle);

            // Returns the value bytes of the single data event.
            CyRsltOrErr<byte[]> ret = PerformDataRequestCommand<byte[], CyBleEvtReadCharacteristicValueRsp>(cmd, delegate(CyBleEvtReadCharacteristicValueRsp evt) { return evt.Value; });

            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBlePacketParamCharacteristicValue[]> ReadCharacteristicValueByUuid(ushort connectionHandle, CyBlePacketParamUuid characteristicUUID, ushort startHandle, ushort endHandle)
        {
            CyBleCmdReadUsingCharacteristicUUID cmd = new CyBleCmdReadUsingCharacteristicUUID(connectionHandle, characteristicUUID, startHandle, endHandle);

            // Returns the value array of the single data event.
            CyRsltOrErr<CyBlePacketParamCharacteristicValue[]> ret = PerformDataRequestCommand<CyBlePacketParamCharacteristicValue[], CyBleEvtReadUsingCharacteristicUUIDRsp>(cmd, delegate(CyBleEvtReadUsingCharacteristicUUIDRsp evt) { return evt.Values; });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<byte[]> ReadCharacteristicValueLong(ushort connectionHandle, ushort attributeHandle, ushort offset)
        {
            CyBleCmdReadLongCharacteristicValue cmd = new CyBleCmdReadLongCharacteristicValue(connectionHandle, attributeHandle, offset);

            CyRsltOrErr<byte[]> ret = PerformDataRequestCommand<byte[], CyBleEvtReadLongCharacteristicValueRsp>(cmd, delegate(CyBleEvtReadLongCharacteristicValueRsp evt) { return evt.Value; });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<byte[]> ReadCharacteristicValuesMultiple(ushort connectionHandle, ushort[] attributeHandles)
        {
            CyBleCmdReadMultipleCharacteristicValues cmd = new CyBleCmdReadMultipleCharacteristicValues(connectionHandle, attributeHandles);

            CyRsltOrErr<byte[]> ret = PerformDataRequestCommand<byte[], CyBleEvtReadMultipleCharacteristicsValueRsp>(cmd, delegate(CyBleEvtReadMultipleCharacteristicsValueRsp evt) { return evt.Value; });
            return ret;
        }

        // GATT Attribute Write Procedure(s)
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr WriteCharacteristicValueNoResponse(ushort connectionHandle, ushort attributeHandle, byte[] values)
        {
            // The no-response worker returns only the send error; any replies are stored but not
            // examined.
            CyBleCmdWriteCharacteristicValueWithoutResponse cmd = new CyBleCmdWriteCharacteristicValueWithoutResponse(connectionHandle, attributeHandle, values);

            return PerformNoResponseCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr WriteCharacteristicValue(ushort connectionHandle, ushort attributeHandle, byte[] values)
        {
            // Also uses the no-response worker, so the dongle's status reply for this write is not
            // examined either.
            CyBleCmdWriteCharacteristicValue cmd = new CyBleCmdWriteCharacteristicValue(connectionHandle, attributeHandle, values);

            return PerformNoResponseCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr WriteCharacteristicValueLong(ushort connectionHandle, ushort attributeHandle, ushort offset, byte[] values)
        {
            CyBleCmdWriteLongCharacteristicValue cmd = new CyBleCmdWriteLongCharacteristicValue(connectionHandle, attributeHandle, offset, values);

            return PerformNoResponseCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr WriteCharacteristicValueReliable(ushort connectionHandle, CyBlePacketParamCharacteristicValueWithOffset[] values)
        {
            CyBleCmdReliableCharacteristicValueWrites cmd = new CyBleCmdReliableCharacteristicValueWrites(connectionHandle, values);

            return PerformNoResponseCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<byte[]> ReadCharacteristicDescriptor(ushort connectionHandle, ushort attributeHandle)
        {
            CyBleCmdReadCharacteristicDescriptor cmd = new CyBleCmdReadCharacteristicDescriptor(connectionHandle, attributeHandle);

            // Returns the descriptor bytes of the single data event.
            CyRsltOrErr<byte[]> ret = PerformDataRequestCommand<byte[], CyBleEvtReadCharacteristicDescriptorRsp>(cmd, delegate(CyBleEvtReadCharacteristicDescriptorRsp evt) { return evt.DescriptorValue; });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<byte[]> ReadCharacteristicDescriptorLong(ushort connectionHandle, ushort attributeHandle, ushort offset)
        {
            CyBleCmdReadLongCharacteristicDescriptor cmd = new CyBleCmdReadLongCharacteristicDescriptor(connectionHandle, attributeHandle, offset);

            CyRsltOrErr<byte[]> ret = PerformDataRequestCommand<byte[], CyBleEvtReadLongCharacteristicDescriptorRsp>(cmd, delegate(CyBleEvtReadLongCharacteristicDescriptorRsp evt) { return evt.DescriptorValue; });
            return ret;
        }

        private CyErr WriteCharacteristicDescriptor(ushort connectionHandle, ushort attributeHandle, byte[] values)
        {
            // Unlike the characteristic writes, this one goes through PerformNoResultCommand, so a
            // non-zero status from the dongle fails Acquire's notification step.
            CyBleCmdWriteCharacteristicDescriptor cmd = new CyBleCmdWriteCharacteristicDescriptor(connectionHandle, attributeHandle, values);

            return PerformNoResultCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr WriteCharacteristicDescriptorLong(ushort connectionHandle, ushort attributeHandle, ushort offset, byte[] values)
        {
            CyBleCmdWriteLongCharacteristicDescriptor cmd = new CyBleCmdWriteLongCharacteristicDescriptor(connectionHandle, attributeHandle, offset, values);

            return PerformNoResponseCommand(cmd);
        }

        // GATT Exchange Mtu Procedure Function(s)
        private CyRsltOrErr<ushort> ExchangeGattMtuSize(ushort connectionHandle, ushort mtuSize)
        {
            CyBleCmdExchangeGattMtuSize cmd = new CyBleCmdExchangeGattMtuSize(connectionHandle, mtuSize);

            // Returns the size the dongle reports. Acquire stores it as NegotiatedMaxTransferSize,
            // which may differ from the size asked for.
            CyRsltOrErr<ushort> ret = PerformDataRequestCommand<ushort, CyBleEvtExchangeGattMtuSizeRsp>(cmd, delegate(CyBleEvtExchangeGattMtuSizeRsp evt) { return evt.MtuSize; });
            return ret;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr GattStop(ushort connectionHandle)
        {
            CyBleCmdGattStop cmd = new CyBleCmdGattStop(connectionHandle);

            return PerformNoResponseCommand(cmd);
        }

        /// <summary>
        /// The host must register a PSM and provide a low watermark credit that will be used by the dongle to know when to 
        /// give credit back to the peer platform that is sending L2CAP LE data packets.
        /// </summary>
        /// <param name="pSM">A valid PSM.  Currently only PSM = 5 is supported</param>
        /// <param name="creditLowWatermark">reserved</param>
        /// <returns>
        /// CyType.INT32 The status of the operation. Each EZ-BLE API function is documented with its associated return types
        /// CyType.UINT16 The registered PSM. 
        /// </returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr RegisterPsm(ushort pSM, ushort creditLowWatermark)
        {
            CyBleCmdRegisterPsm cmd = new CyBleCmdRegisterPsm(pSM, creditLowWatermark);

            return PerformNoResponseCommand(cmd);
        }

        /// <summary>
        /// The host shall call this function to unregister the SPSM when it has a callback to receive a disconnect indication, 
        /// causing the SPSM entry to be removed and the associated resources (Control CID, Credit, MTU,etc.) to be freed up.
        /// </summary>
        /// <param name="pSM">SPSM. Currently only PSM = 5 is supported</param>
        /// <returns>
        /// CyType.INT32 The status of the operation. Each EZ-BLE API function is documented with its associated return types
        /// </returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr UnregisterPsm(ushort pSM)
        {
            CyBleCmdUnregisterPsm cmd = new CyBleCmdUnregisterPsm(pSM);

            return PerformNoResponseCommand(cmd);
        }
        
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr CbfcEstablishConnection(ushort connectionHandle, ushort remotePSM, ushort localPSM, ushort mTU, ushort mPS, ushort credit)
        {
            CyBleCmdCbfcEstablishConnection cmd = new CyBleCmdCbfcEstablishConnection(connectionHandle, remotePSM, localPSM, mTU, mPS, credit);

            // Maps a non-successful L2CAP response code to a CyErr and passes back only the
            // wrapper's Error, which reflects the send and status steps.
            return PerformDataRequestCommand<CyErr, CyBleEvtCbfcConnectionConfirmation>(cmd,
                                                                                        delegate(CyBleEvtCbfcConnectionConfirmation evt)
                                                                                        {
                                                                                            return (evt.ResponseCode != CyBleL2capResponseCode.L2CAP_CONNECTION_SUCCESSFUL) ? new CyErr(CyBleUtils.GetMessageForErrorCode(evt.ResponseCode)) : CyErr.Ok;
                                                                                        }).Error;                                                                                  
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr CbfcSendConnectionResponse(ushort localCID, CyBleL2capResponseCode responseCode, ushort mTU, ushort mPS, ushort credit)
        {
            CyBleCmdCbfcSendConnectionResponse cmd = new CyBleCmdCbfcSendConnectionResponse(localCID, responseCode, mTU, mPS, credit);

            return PerformNoResponseCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr CbfcSendFlowControlCredit(ushort localCID, ushort credit)
        {
            CyBleCmdCbfcSendFlowControlCredit cmd = new CyBleCmdCbfcSendFlowControlCredit(localCID, credit);

            return PerformNoResponseCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr CbfcSendData(ushort connectionHandle, ushort localCID, byte[] data)
        {
            CyBleCmdCbfcSendData cmd = new CyBleCmdCbfcSendData(connectionHandle, localCID, data);

            return PerformNoResponseCommand(cmd);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyRsltOrErr<CyBleL2capResponseCode> CbfcSendDisconnect(ushort localCID)
        {
            CyBleCmdCbfcSendDisconnect cmd = new CyBleCmdCbfcSendDisconnect(localCID);

            // Returns the result code carried in the disconnect confirmation event.
            return PerformDataRequestCommand<CyBleL2capResponseCode, CyBleEvtCbfcDisconnectConfirmation>(cmd, delegate(CyBleEvtCbfcDisconnectConfirmation evt) { return evt.Result; });
        }

        #endregion

        #region Command Execution Workers

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyErr PerformNoResponseCommand(CyBleCommandPacket cmd)
        {
            CyErr err = SendPacket(cmd);
            return err;
        }

        /// <summary>
        /// For commands whose only reply is a status packet. It casts Responses[0] to the status
        /// event, so the first reply for the command must always be a status packet.
        /// </summary>
        private CyErr PerformNoResultCommand(CyBleCommandPacket cmd)
        {
            CyErr err = SendPacket(cmd);

            if (err.IsOk)
            {
                if (cmd.Responses != null)
                {
                    CyBleEvtCmdStatus status = (CyBleEvtCmdStatus)cmd.Responses[0];
                    // Zero means success. Any other status becomes an error with the text
                    // CyBleUtils gives for that code.
                    err =  ((int)status.Status != 0) ? new CyErr(CyBleUtils.GetMessageForErrorCode(status.Status)) : CyErr.Ok;
                }
                else
                {
                    // Reached after a timeout in ReadResponsePackets. For example, opcode 0x1A
                    // prints as "0x001A".
                    err = new CyErr("No status received for command: 0x" + cmd.OpCode.ToString("X4"));
                }
            }

            return err;
        }

        /// <summary>
        /// For commands answered by a status packet, one data event and one more packet. It returns
        /// the delegate's value built from the data event, or an error for a send failure, a
        /// timeout, a different packet count or a non-zero status.
        /// </summary>
        private CyRsltOrErr<T> PerformDataRequestCommand<T, U>(CyBleCommandPacket cmd, Func<U, T> getDataFromEvt) where U : CyBleEventPacket
        {
            CyRsltOrErr<T> ret;
            CyErr err = SendPacket(cmd);
            if (err.IsNotOk)
            {
                ret = new CyRsltOrErr<T>(err);
            }
            else
            {
                if (cmd.Responses == null)
                {
                    ret = new CyRsltOrErr<T>(new CyErr("No response received from dongle."));
                }
                else
                {
                    // Exactly three packets are required. Index 0 must be the status and index 1
                    // the data event; index 2 is not read.
                    if(cmd.Responses.Count != 3)
                    {
                        ret = new CyRsltOrErr<T>(new CyErr("Invalid response"));
                    }
                    else
                    {
                        CyBleEvtCmdStatus status = (CyBleEvtCmdStatus)cmd.Responses[0];
                        if ((int)status.Status == 0)
                        {
                            // The cast assumes the second reply is of the expected event type; the
                            // delegate then maps it to the result.
                            U data = (U)cmd.Responses[1];
                            ret = new CyRsltOrErr<T>(getDataFromEvt(data));
                        }
                        else
                        {
                            ret = new CyRsltOrErr<T>(new CyErr(CyBleUtils.GetMessageForErrorCode(status.Status)));
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Like PerformDataRequestCommand, but the data event is optional and may be one of two
        /// types. Two packets mean no data event; three mean the second is either a U or a V.
        /// </summary>
        private CyRsltOrErr<T> PerformOneOrZeroDataRequestCommand<T, U, V>(CyBleCommandPacket cmd, Func<T> noDataEvt, Func<U, T> getDataFromEvt1, Func<V, T> getDataFromEvt2) where U : CyBleEventPacket
                                                                                                                                                                                                where V : CyBleEventPacket
        {
            CyRsltOrErr<T> ret;
            CyErr err = SendPacket(cmd);
            if (err.IsNotOk)
            {
                ret = new CyRsltOrErr<T>(err);
            }
            else
            {
                if (cmd.Responses == null)
                {
                    ret = new CyRsltOrErr<T>(new CyErr("No response received from dongle."));
                }
                else
                {
                    // Two or three packets are accepted; with two, only the status at index 0 and
                    // one more packet came back.
                    if (cmd.Responses.Count != 3 && cmd.Responses.Count != 2)
                    {
                        ret = new CyRsltOrErr<T>(new CyErr("Invalid response"));
                    }
                    else
                    {
                        CyBleEvtCmdStatus status = (CyBleEvtCmdStatus)cmd.Responses[0];
                        if ((int)status.Status == 0)
                        {
                            if(cmd.Responses.Count == 2)
                            {
                                ret = new CyRsltOrErr<T>(noDataEvt());
                            }
                            else if (cmd.Responses[1] is U)
                            {
                                // The type test decides which delegate runs; anything that is not
                                // a U is cast to V.
                                U data = (U)cmd.Responses[1];
                                ret = new CyRsltOrErr<T>(getDataFromEvt1(data));
                            }
                            else
                            {
                                V data = (V)cmd.Responses[1];
                                ret = new CyRsltOrErr<T>(getDataFromEvt2(data));                                
                            }
                        }
                        else
                        {
                            ret = new CyRsltOrErr<T>(new CyErr(CyBleUtils.GetMessageForErrorCode(status.Status)));
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// For commands whose data comes as a variable number of progress events. It checks the
        /// status at index 0 and passes packets from index 1 up to, but not including, the last one
        /// to the delegate, as an array.
        /// </summary>
        private CyRsltOrErr<T> PerformMultiDataRequestCommand<T, U>(CyBleCommandPacket cmd, Func<U[], T> getDataFromEvt) where U : CyBleEventPacket
        {
            CyRsltOrErr<T> ret;
            CyErr err = SendPacket(cmd);
            if (err.IsNotOk)
            {
                ret = new CyRsltOrErr<T>(err);
            }
            else
            {
                if (cmd.Responses == null)
                {
                    ret = new CyRsltOrErr<T>(new CyErr("No response received from dongle."));
                }
                else
                {
                    // Fewer than two packets means there is not even a status plus a closing
                    // packet, so it is reported as an invalid response.
                    if(cmd.Responses.Count < 2)
                    {
                        ret = new CyRsltOrErr<T>(new CyErr("Invalid response"));
                    }
                    else
                    {
                        // err is already known to be Ok on this path, so the else branch below is
                        // never taken.
                        if (err.IsOk)
                        {
                            CyBleEvtCmdStatus status = (CyBleEvtCmdStatus)cmd.Responses[0];
                            if ((int)status.Status == 0)
                            {
                                // For example, five reply packets give an array of three, taken
                                // from indices 1, 2 and 3; two packets give an empty array.
                                U[] data = new U[cmd.Responses.Count - 2];
                                for(int i = 0; i < data.Length; i += 1)
                                {
                                    data[i] = (U)cmd.Responses[i + 1];
                                }
                                ret = new CyRsltOrErr<T>(getDataFromEvt(data));
                            }
                            else
                            {
                                ret = new CyRsltOrErr<T>(new CyErr(CyBleUtils.GetMessageForErrorCode(status.Status)));
                            }
                        }
                        else
                        {
                            ret = new CyRsltOrErr<T>(err);
                        }
                    }
                }
            }

            return ret;
        }

        #endregion

        // fixed serial port settings used to talk to the dongle
        private class BleDongleSettings : ICySerialSettings
        {
            /// <summary>
            /// Fixed serial settings: 115200 baud, 8 data bits, 1 stop bit, parity value 0. Setters
            /// discard what they are given, so the settings cannot be changed from outside.
            /// </summary>
            int ICySerialSettings.SelectedSerialBaud
            {
                get { return 115200; }
                set { }
            }

            int ICySerialSettings.SelectedSerialDataBits
            {
                get { return 8; }
                set { }
            }

            int ICySerialSettings.SelectedSerialStopBits
            {
                get { return 1; }
                set { }
            }

            int ICySerialSettings.SelectedSerialParity
            {
                get { return 0; }
                set { }
            }

            /// <summary>
            /// Nothing is stored, so saving is a no-op.
            /// </summary>
            void ICySerialSettings.Save()
            {
            }
        }
    }
}
