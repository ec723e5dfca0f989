/*
 * Presents one named port from a channel manager as a JTAG, SWD, SWV, I2C and SPI channel. It
 * opens and closes the port through the manager's PortMgrWrapper, turns the silicon IDs the port
 * reports into target objects, and converts protocol packets to byte streams for the port and
 * back. m_port (null when not acquired), m_targets and m_activeProtocol are shared state guarded
 * by m_ppioLock; SWV bytes pass from a background reader thread to callers through m_buffer under
 * m_lock. The usual order is AcquireChannel, then a protocol applied through ApplyAllProperties,
 * SetActiveTransferType or an Apply...Settings method, then EnumerateDevices and packet calls.
 * UnacquireChannel or Dispose closes the port and clears the targets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.Settings;
using NorleNo.Common.Transport.GUI;
using NorleNo.JalneMex;


namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// The debugger shows each instance by its channel Name.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class CyPPIOChannel : ICyJtagChannel, ICyI2cChannel, ICySpiChannel, ICySwvChannel, ICySwdChannel
    {
        #region Private Data
        /// <summary>
        /// Passed unchanged as the handle argument to every target's Initialize call in Acquire.
        /// </summary>
        private const long HANDLE = 1;
        /// <summary>
        /// Guards m_port, m_targets and m_activeProtocol, and most port calls run inside it, so
        /// device I/O from different threads is serialized. When it is taken together with
        /// BrinoVexUtils.TransportLock, that lock is always taken first.
        /// </summary>
        private readonly object m_ppioLock = new object();
        /// <summary>
        /// Guards m_buffer between the SWV reader thread and RequestSwvPackets. RequestSwvPackets
        /// also uses it as the monitor it waits on.
        /// </summary>
        private readonly object m_lock = new object();
        protected CyPPIOChannelMgr m_channelMgr;
        /// <summary>
        /// Replaced as a whole list rather than edited in place, so the copies returned by Targets
        /// stay unchanged after a new enumeration.
        /// </summary>
        private List<IBrinoVexTarget> m_targets;
        /// <summary>
        /// Null means the channel is not acquired. AcquireChannel sets it and UnacquireChannel
        /// clears it.
        /// </summary>
        private CyPPIOPortWrapper m_port = null;
        /// <summary>
        /// Only ApplyAllProperties(protocol) sets this, and only after the port accepts the
        /// settings. IsTransportActive, IsStreamingBased, EnumerateDevices, Acquire and
        /// RequestSwvPackets all read it.
        /// </summary>
        private PP_Accessor.CyTransferProtocol m_activeProtocol;
        /// <summary>
        /// Set by SetParameters. When it is nonzero, ApplyAllProperties() uses it instead of the
        /// plugin's selected protocol.
        /// </summary>
        private PP_Accessor.CyTransferProtocol m_explicitProtocol;
        /// <summary>
        /// Stays null until a protocol query succeeds. After that, SupportedTransferTypes returns
        /// this cached list.
        /// </summary>
        private List<CyAutoDbgProtocol> m_supportedTransferTypes;
        private Thread m_swvThread;
        /// <summary>
        /// Bytes read by the SWV thread and waiting for RequestSwvPackets.
        /// </summary>
        private Queue<byte> m_buffer;
        /// <summary>
        /// Initial capacity of the SWV queue created in Acquire. The queue still grows past it.
        /// </summary>
        const int DEFAULT_SIZE = 10000;
		/// <summary>
		/// Volatile so the reader loop in ReadSwvData sees a stop request from another thread
		/// without taking a lock.
		/// </summary>
		volatile bool m_swvThreadAbort;
        /// <summary>
        /// Last value the port accepted for VISUAL_IDENTIFY. It is not read back from the device.
        /// </summary>
        private bool m_identify = false;
        /// <summary>
        /// Highest silicon-ID count accepted. A JTAG enumeration or SWJ sequence that returns more
        /// IDs is treated as a failure.
        /// </summary>
        private const int MAX_JTAG_TARGETS = 1000;
        #endregion

        #region Constructor
        /// <summary>
        /// Only records the manager and name. No port is opened until AcquireChannel runs.
        /// </summary>
        public CyPPIOChannel(CyPPIOChannelMgr mgr, string channelName)
        {
            m_channelMgr = mgr;
            Name = channelName;
            // string.Contains compares ordinally and case-sensitively, so only names containing
            // exactly "CMSIS-DAP" set the flag.
            RequiresCmsisDapWorkaround = Name.Contains("CMSIS-DAP");
            m_port = null;
            m_targets = new List<IBrinoVexTarget>();
            m_supportedTransferTypes = null;
            m_activeProtocol = PP_Accessor.CyTransferProtocol.NO_TRANSFER;
            m_swvThreadAbort = false;
            m_explicitProtocol = PP_Accessor.CyTransferProtocol.NO_TRANSFER;
            m_buffer = new Queue<byte>();
        }
        #endregion

        #region General Channel Properties
        public string Name { get; private set; }
        /// <summary>
        /// Joins the manager's serialized form and the channel name with a colon, for example
        /// "&lt;mgr&gt;:&lt;Name&gt;".
        /// </summary>
        public string Serialize { get { return ChannelMgr.Serialize + ":" + Name; } }
   

        /// <summary>
        /// Tests m_port without taking m_ppioLock, so the answer can change right after it is read.
        /// </summary>
        public bool IsAcquired
        {
            get

            {
                return (m_port != null);
            }
        }
        #endregion

        #region IBrinoVexChannel
        public ICyChannelMgr ChannelMgr { get { return m_channelMgr; } }

        public int NumberOfTargets
        {
            get
            {
                lock (m_ppioLock)
                {
                    return m_targets.Count;
                }
            }
        }

        public IEnumerable<IBrinoVexTarget> Targets
        {
            get
            {
                lock (m_ppioLock)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while
                    // EnumerateDevices swaps m_targets.
                    return new List<IBrinoVexTarget>(m_targets);
                }
            }
        }
		
		/// <summary>
		/// Returns null when the channel is not acquired. Otherwise the programmer is built on the
		/// currently open port.
		/// </summary>
		public ICyProgrammer CreateProgrammer()
		{
			if (null == m_port)
			{
				return null;
			}
			
			return new TelteTiaProgrammer(m_port);
		}
        #endregion

        #region ICyConfigurableChannel
        public IEnumerable<CyAutoDbgProtocol> SupportedTransferTypes
        {
            get
            {
                // Reads the cache once. A concurrent first query may run the device query twice,
                // and the later result replaces the earlier one.
                List<CyAutoDbgProtocol> supportedTypes = m_supportedTransferTypes;
                if (null == supportedTypes)
                {
                    supportedTypes = new List<CyAutoDbgProtocol>();

                    lock (m_ppioLock)
                    {
                        // If the channel was not acquired, it is opened just for the query and
                        // closed again afterwards. Closing also empties m_targets.
                        bool connected = IsAcquired;
                        if (!connected)
                        {
                            AcquireChannel();
                        }

                        if (null != m_port)
                        {
                            PP_Accessor.CyTransferProtocol protocols;
                            // The port type's protocol bit mask is turned into a list. For
                            // example, a mask of JTAG|SWD yields [JTAG, SWD] in the fixed order
                            // I2C, ISSP, JTAG, SPI, SWD, SWV.
                            if (m_channelMgr.PortMgrWrapper.GetProtocols(m_port.GetPortType(), out protocols).IsOk)
                            {
                                if (0 != (protocols & PP_Accessor.CyTransferProtocol.I2C))
                                {
                                    supportedTypes.Add(CyAutoDbgProtocol.I2C);
                                }
                                if (0 != (protocols & PP_Accessor.CyTransferProtocol.ISSP))
                                {
                                    supportedTypes.Add(CyAutoDbgProtocol.ISSP);
                                }
                                if (0 != (protocols & PP_Accessor.CyTransferProtocol.JTAG))
                                {
                                    supportedTypes.Add(CyAutoDbgProtocol.JTAG);
                                }
                                if (0 != (protocols & PP_Accessor.CyTransferProtocol.SPI))
                                {
                                    supportedTypes.Add(CyAutoDbgProtocol.SPI);
                                }
                                if (0 != (protocols & PP_Accessor.CyTransferProtocol.SWD))
                                {
                                    supportedTypes.Add(CyAutoDbgProtocol.SWD);
                                }
                                if (0 != (protocols & PP_Accessor.CyTransferProtocol.SWV))
                                {
                                    supportedTypes.Add(CyAutoDbgProtocol.SWV);
                                }

                                // Only a successful query is cached. If opening the port or
                                // GetProtocols fails, an empty list is returned and the next call
                                // tries again.
                                m_supportedTransferTypes = supportedTypes;
                            }

                            // Closes the port only when this getter opened it, so a channel that
                            // was already acquired stays open.
                            if (!connected)
                            {
                                UnacquireChannel();
                            }
                        }
                    }
                }
                return supportedTypes;
            }
        }

        /// <summary>
        /// Fails before any port change if the channel is not acquired or the protocol is not in
        /// SupportedTransferTypes.
        /// </summary>
        public CyErr SetActiveTransferType(CyAutoDbgProtocol protocol)
        {
            if (null == m_port) { return new CyErr("Must acquire the channel before setting the transport type."); }

            bool supported = false;
            foreach (CyAutoDbgProtocol proto in SupportedTransferTypes)
            {
                if (proto == protocol)
                {
                    supported = true;
                    break;
                }
            }
            if (!supported) { return new CyErr("Channel '{0}' does not support protocol '{1}'", Name, protocol); }

            PP_Accessor.CyTransferProtocol targetProtocol;
            // CyAutoDbgProtocol is mapped to PP_Accessor.CyTransferProtocol by enum name, so both
            // enums must use the same member name for a protocol.
            if (!Enum.TryParse(protocol.ToString(), out targetProtocol)) { return new CyErr("Channel '{0}' does not support protocol '{1}'", Name, protocol); }

            // The chosen protocol goes to CyPPIOOptions for this port type before the properties
            // are applied.
            CyPPIOOptions.ApplySetting(m_port.GetPortType(), targetProtocol);

            // ApplyAllProperties() works out the protocol for itself (explicit, plugin selection,
            // then SWD/JTAG fallback). So the protocol that becomes active comes from that lookup,
            // not from this method's argument.
            CyErr properties = ApplyAllProperties();
            // On failure the channel name fills the {0} placeholder and properties.Message
            // follows it.
            if (properties.IsNotOk) { return new CyErr("Unable to apply settings to channel {0}. {1}", Name, properties.Message); }

            return CyErr.Ok;
        }
        #endregion

        #region Protocol Settings

        /// <summary>
        /// The getter returns the cached flag. The setter writes VISUAL_IDENTIFY as 1 or 0 and
        /// updates the cache only when SetProperty succeeds.
        /// </summary>
        public bool VisualIdentify
        {
            get
            {
                return m_identify;
            }
            set
            {
                if (SetProperty("VISUAL_IDENTIFY", value ? 1 : 0))
                {
                    m_identify = value;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the port is closed, when its info string starts with "CMSIS-DAP", or when
        /// FREQUENCY is missing or not numeric.
        /// </summary>
        public double OperatingFrequency
        {
            get
            {
                double frequency = 0;

                lock (m_ppioLock)
                {
                    if (null != m_port)
                    {
                        string portType = string.Empty;
                        CyErr err = m_port.GetPortInfo(out portType);
                        if (err.IsOk && (!portType.StartsWith("CMSIS-DAP", StringComparison.Ordinal)))
                        {
                            Dictionary<string, object> status;
                            err = m_port.GetStatus(out status);
                            if (err.IsOk && status.TryGetValue("FREQUENCY", out object frequencyObj))
                            {
                                if (double.TryParse(frequencyObj.ToString(), out frequency))
                                {
                                    // The reported value is divided by 1,000,000. For example, a
                                    // status FREQUENCY of 1500000 gives 1.5.
                                    frequency /= 1000000;
                                }
                                else
                                {
                                    frequency = 0;
                                }
                            }
                        }
                    }
                }

                return frequency;
            }
        }

        /// <summary>
        /// Reports INDETERMINANT unless the port's VOLTAGE_ADC status parses as a number inside one
        /// of the two ranges below.
        /// </summary>
        public BrinoVexPowered TargetInterfacePowered
        {
            get
            {
                BrinoVexPowered powered = BrinoVexPowered.INDETERMINANT;

                lock (m_ppioLock)
                {
                    if (null != m_port)
                    {
                        Dictionary<string, object> status = new Dictionary<string, object>();
                        CyErr err = m_port.GetStatus(out status);
                        if (err.IsOk && status.TryGetValue("VOLTAGE_ADC", out object voltageObj))
                        {
                            double voltage;
                            if (double.TryParse(voltageObj.ToString(), out voltage))
                            {
                                // The POWERED range is above 1600 (0.8 × 2000) and below 5700;
                                // UNPOWERED is below 600 (0.3 × 2000). For example, 3300 gives
                                // POWERED, 400 gives UNPOWERED, and 1000 or 6000 stay
                                // INDETERMINANT.
                                if (voltage > 0.8 * 2000.0 && voltage < 5700)
                                {
                                    powered = BrinoVexPowered.POWERED;
                                }
                                else if (voltage < 0.3 * 2000)
                                {
                                    powered = BrinoVexPowered.UNPOWERED;
                                }
                            }
                        }
                    }
                }

                return powered;
            }
        }

        /// <summary>
        /// Returns an empty string when the port is closed. If justVersion is true, only the port's
        /// version text is returned.
        /// </summary>
        public string GetStatusReport(bool justVersion)
        {
            string report = string.Empty;
            PP_Accessor.CyVersionStatus status;
            Dictionary<string, object> portStatus;

            lock (m_ppioLock)
            {
                if (null != m_port)
                {
                    m_port.GetPortVersion(out status, out report);
                    if (!justVersion)
                    {
                        CyErr err = m_port.GetStatus(out portStatus);
                        if (err.IsOk)
                        {
                            StringBuilder sb = new StringBuilder();
                            // Each status entry becomes a "key = value" line, followed by a blank
                            // line and the version text. If GetStatus fails, only the version text
                            // from GetPortVersion is returned.
                            foreach (KeyValuePair<string, object> status_kvp in portStatus)
                            {
                                sb.AppendLine(string.Format("{0} = {1}", status_kvp.Key, status_kvp.Value));
                            }
                            sb.AppendLine();
                            sb.AppendLine(report);

                            report = sb.ToString();
                        }
                    }
                }
            }

            return report;
        }

        public bool ConfigureProperties()
        {
            string portType = string.Empty;
            lock (m_ppioLock)
            {
                if (null != m_port)
                {
                    portType = m_port.GetPortType();
                }
            }

            // Returns false without showing anything when no port is open. Otherwise it returns
            // the plugin's result for configuring this port type.
            return (portType != string.Empty) && SolmeRexPlugin.GetAppPlugin().ConfigureChannel(portType);
        }
        #endregion

        #region IChannelProperties<ITransportProperty>

        /// <summary>
        /// The protocol name must parse as a CyTransferProtocol member. FREQUENCY, CONNECTOR, POWER
        /// and MODE must be strict integers; any other setting is passed to the port as the raw
        /// string.
        /// </summary>
        public CyErr SetParameter(string protocol, string setting, string value)
        {
            CyErr err = CyErr.Ok;

            PP_Accessor.CyTransferProtocol transferProtocol;
            if (! Enum.TryParse(protocol, out transferProtocol))
            {
                return new CyErr($"Unsupported protocol '{protocol}'");
            }

            object parsedValue = "";  // avoid compiler error: value not assigned
            int parsedInt;
            switch (setting)
            {
                case "FREQUENCY":
                case "CONNECTOR":
                case "POWER":
                case "MODE":
                    if (CyBasic.ParseIntegerStrict(value, out parsedInt))
                    {
                        parsedValue = parsedInt;
                    }
                    else
                    {
                        err = new CyErr(string.Format("Expected value: \"{0}\" to be of type integer", value));
                    }
                    break;

                default:
                    parsedValue = value;
                    break;
            }

            if (err.IsOk)
            {
                // The port is called only when parsing succeeded. A bad integer returns the parse
                // error and writes nothing.
                err = m_port.SetParameter(transferProtocol, setting, parsedValue);
            }

            return err;
        }

        /// <summary>
        /// Chooses the protocol in this order: m_explicitProtocol, then the plugin's selection for
        /// this port type, then SWD, then JTAG if the port type offers it. Returns "Protocol not
        /// set" if none applies, including when no port is open.
        /// </summary>
        public CyErr ApplyAllProperties()
        {
            PP_Accessor.CyTransferProtocol proto = m_explicitProtocol;
            if (0 == proto)
            {
                SolmeRexPlugin plugin = SolmeRexPlugin.GetAppPlugin();
                string portType = string.Empty;
                lock (m_ppioLock)
                {
                    if (null != m_port)
                    {
                        portType = m_port.GetPortType();
                    }
                }

                if (portType != string.Empty)
                {
                    // A zero result here means the plugin has no selection, so the port type's
                    // capabilities decide.
                    proto = plugin.GetSelectedProtocol(portType);
                    if (0 == proto)
                    {
                        PP_Accessor.CyTransferProtocol protocols;
                        lock (m_ppioLock)
                        {
                            m_channelMgr.PortMgrWrapper.GetProtocols(portType, out protocols);
                        }

                        // SWD is preferred when both are offered. For example, a mask of
                        // JTAG|SWD|SWV picks SWD, and a mask with only JTAG picks JTAG.
                        if ((protocols & PP_Accessor.CyTransferProtocol.SWD) == PP_Accessor.CyTransferProtocol.SWD)
                        {
                            proto = PP_Accessor.CyTransferProtocol.SWD;
                        }
                        else if ((protocols & PP_Accessor.CyTransferProtocol.JTAG) == PP_Accessor.CyTransferProtocol.JTAG)
                        {
                            proto = PP_Accessor.CyTransferProtocol.JTAG;
                        }
                    }
                }
            }

            if (0 != proto)
            {
                return ApplyAllProperties(proto);
            }

            return new CyErr("Protocol not set");
        }

        /// <summary>
        /// Applies the port settings for the given protocol and records it as m_activeProtocol only
        /// when the port accepts them. A failure leaves the previous active protocol in place.
        /// </summary>
        CyErr ApplyAllProperties(PP_Accessor.CyTransferProtocol protocol)
        {
            // m_port is tested again under the lock, since a concurrent UnacquireChannel can null
            // it after the first check.
            if (null != m_port)
            {
                lock (m_ppioLock)
                {
                    if (null == m_port)
                    {
                        return new CyErr("Port has not been opened");
                    }

                    CyErr err = m_port.ApplySettings(protocol);

                    if (err.IsOk)
                    {
                        m_activeProtocol = protocol;
                    }

                    return err;
                }
            }
            else
            {
                return new CyErr("Port has not been opened");
            }
        }

        /// <summary>
        /// Returns false when no port is open or the port rejects the value. After each accepted
        /// value the manager's whole settings file is saved.
        /// </summary>
        public bool SetProperty(string prop, int value)
        {
            bool valueSet = false;
            lock (m_ppioLock)
            {
                if (null != m_port)
                {
                    valueSet = m_port.SetParameter(prop, value).IsOk;

                    if (valueSet)
                    {
                        m_channelMgr.PortMgrWrapper.SaveSettings(ChannelMgr.SettingsFilePath);
                    }
                }
            }

            return valueSet;
        }

        #endregion

        #region IBrinoVexPortProperties
        /// <summary>
        /// Turns a text value from SetParameters into a typed value. Keys not listed, and the first
        /// four listed, fall through to a false result with a null value.
        /// </summary>
        private bool TryParseProperty(string property, string value, out object parsedValue)
		{
			switch (property)
			{
				case "ACQUIRE_MODE":        // Currently 'Initialize Device' from Automation Scripts supports only list of protocols in proper order
				case "ACQUIRE_PROTOCOL":    //     Other options (these two, and 'fast', 'hardwired', 'levels') are deferred until required by another project
				case "JTAG_CHAIN_CONFIG":
				case "VOLTAGE_ADC":
					break;

				// These three keys accept CyTransferProtocol member names. Enum.Parse throws on an
				// unknown name, and the catch turns that into a false result.
				case "SHIFT_DIR":
				case "PINS":
				case "PROTOCOL":
					try
					{
						parsedValue = Enum.Parse(typeof(PP_Accessor.CyTransferProtocol), value);
						return true;
					}
					catch
					{
						break;
					}
                // These four keys need a value that int.TryParse accepts. For example, "4000"
                // becomes the int 4000 and "4k" is rejected.
                case "MODE":
                case "CONNECTOR":
                case "FREQUENCY":
                case "POWER":
                    int intValue;
                    if (int.TryParse(value, out intValue))
                    {
                        parsedValue = intValue;
                        return true;
                    }
                    break;
			}
			parsedValue = null;
			return false;
		}

        /// <summary>
        /// Sets changed when the ordered list of enumerated IDs differs from the new scan, or when
        /// a failed scan empties a non-empty target list.
        /// </summary>
        public CyErr EnumerateDevices(bool detailedSearch, out bool changed)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            changed = false;
            CyErr err = CyErr.Ok;
            string[] siliconIDs;
            IList<IBrinoVexTarget> oldTargets;
            lock (m_ppioLock)
            {
                // I2C and SPI do not query the port. They use one placeholder ID "0", which gives
                // exactly one target with silicon ID 0.
                if ((m_activeProtocol == PP_Accessor.CyTransferProtocol.I2C) ||
                    (m_activeProtocol == PP_Accessor.CyTransferProtocol.SPI))
                {
                    siliconIDs = new string[] { "0" };
                    err = CyErr.Ok;
                }
                else if (null != m_port)
                {
                    err = m_port.EnumerateDevices(out siliconIDs);
                }
                else
                {
                    siliconIDs = new string[] { };
                    err = new CyErr("{0}: Port is not open", Name);
                }

				// A JTAG scan that returns more than MAX_JTAG_TARGETS IDs is treated as a failed
				// enumeration, so every target is dropped below.
				if (err.IsOk && (m_activeProtocol == PP_Accessor.CyTransferProtocol.JTAG) && (siliconIDs.Length > MAX_JTAG_TARGETS))
				{
					err = new CyErr("{0}: Failed to enumerate JTAG devices", Name);
				}

                // Keeps a reference to the current list so the rebuild below can run outside
                // m_ppioLock. m_targets is only ever replaced, never edited.
                oldTargets = m_targets;
            }

            List<IBrinoVexTarget> new_targets = new List<IBrinoVexTarget>();
            if (err.IsOk)
            {
                // Starts with one null slot for each scanned ID. Unenumerated old targets are
                // inserted between slots later.
                new_targets = new List<IBrinoVexTarget>(new IBrinoVexTarget[siliconIDs.Length]);
                BrinoVexMgr transportMgr = BrinoVexPlugin.GetAppPlugin().TransportManager;

                List<uint> possible_new_enumerated_targets = oldTargets.Where(t => t.IsEnumerated).Select(t => t.SiliconID).ToList(); ;

                // Compares the enumerated old IDs, in order, with the new IDs parsed as
                // hexadecimal. For example, old [0x10, 0x20] and new ["10", "20"] leave changed
                // false.
                if (!possible_new_enumerated_targets.SequenceEqual(siliconIDs.Select(t => uint.Parse(t, NumberStyles.HexNumber, culture))))
                {
                    changed = true;
                }

                // i walks the scan, j the old list and k the new list. All three advance together,
                // and the inner loop advances j and k further for each unenumerated target it
                // carries over.
                for (int j = 0, k = 0, i = 0; i < siliconIDs.Length; j++, k++, i++)
                {
                    if (uint.TryParse(siliconIDs[i], NumberStyles.HexNumber, culture, out uint id))
                    {
                        // An old target is reused only when the old target at the same position
                        // has the same ID. For example, old [A 0x10, B unenumerated, C 0x20] with
                        // scan ["10", "20"] gives [A, B, C]. An ID that fails to parse leaves its
                        // slot null.
                        if ((oldTargets.Count > j) && (null != oldTargets[j]) && (oldTargets[j].SiliconID == id))
                        {
                            new_targets[k] = oldTargets[j];
                            while (((j + 1) < oldTargets.Count) && !oldTargets[j + 1].IsEnumerated)
                            {
                                new_targets.Insert(++k, oldTargets[++j]);
                            }
                        }
                        else
                        {
                            // A new target gets its scan position i as its index. If IDs shift,
                            // every target from the first mismatch onward is created again rather
                            // than reused.
                            new_targets[k] = transportMgr.CreateTarget(id, this, i);
                        }
                    }
                }

                // TransportLock is taken before m_ppioLock, the same order as in
                // TryUpdateUnknownTargets, which is called while both are held.
                lock (BrinoVexUtils.TransportLock)
                lock (m_ppioLock)
                {
                    m_targets = new_targets;
                    TryUpdateUnknownTargets();
                }
            }
            else
            {
                // On failure the targets are cleared, and changed is set only if there had been
                // any.
                lock (m_ppioLock)
                {
                    if (m_targets.Count != 0)
                    {
                        changed = true;
                        m_targets = new List<IBrinoVexTarget>();
                    }
                }
            }

            return err;
        }

		/// <summary>
		/// Needs an open port and an active SWD or JTAG protocol. Success means one enumeration
		/// returned between 1 and MAX_JTAG_TARGETS IDs. The targets are not rebuilt.
		/// </summary>
		public CyErr SendSwjSequence()
		{
			lock (m_ppioLock)
			{
				if (null == m_port)
				{
					return new CyErr("{0}: Port is not open", Name);
				}

				if (m_activeProtocol != PP_Accessor.CyTransferProtocol.SWD && m_activeProtocol != PP_Accessor.CyTransferProtocol.JTAG)
				{
					return new CyErr("SendSwjSequence: not supported for {0}", m_activeProtocol);
				}
				
				string[] siliconIDs;
				CyErr err = m_port.EnumerateDevices(out siliconIDs);
				if (err.IsNotOk)
				{
					return err;
				}
				
				if ((0 == siliconIDs.Length) || (MAX_JTAG_TARGETS < siliconIDs.Length))
				{
					return new CyErr("Target failed to respond to {0} initialization sequence", m_activeProtocol);
				}

				return CyErr.Ok;
			}
		}

        /// <summary>
        /// Points the port at the given chain position through SwitchTo, then sets ACQUIRE_PROTOCOL
        /// to JTAG. m_ppioLock can be taken again inside SwitchTo.
        /// </summary>
        public CyErr SetJtagParameters(byte targetId)
        {
            lock (m_ppioLock)
            {
                CyErr err = SwitchTo(targetId);
                if (err.IsOk)
                {
                    err = m_port.SetParameter("ACQUIRE_PROTOCOL", PP_Accessor.CyTransferProtocol.JTAG);
                }

                return err;
            }
        }

		/// <summary>
		/// PRIVONO3_TEST, PRIVONO3_DEBUG and PRIVONO5_ES2 map to acquire targets of the same name.
		/// Any other value acquires with ALL.
		/// </summary>
		public CyErr PortAcquire(CyPortAcquireData portAcquireData)
		{
			lock (m_ppioLock)
			{
				if (null != m_port)
				{
					PP_Accessor.CyAcquireTarget target;
					if (portAcquireData == CyPortAcquireData.PRIVONO3_TEST)
					{
						target = PP_Accessor.CyAcquireTarget.PRIVONO3_TEST;
					}
					else if (portAcquireData == CyPortAcquireData.PRIVONO3_DEBUG)
					{
						target = PP_Accessor.CyAcquireTarget.PRIVONO3_DEBUG;
					}
					else if (portAcquireData == CyPortAcquireData.PRIVONO5_ES2)
					{
						target = PP_Accessor.CyAcquireTarget.PRIVONO5_ES2;
					}
					else
					{
						target = PP_Accessor.CyAcquireTarget.ALL;
					}

					CyErr err = m_port.PortAcquire(target);
					// The 100 ms wait happens while m_ppioLock is held, so other channel calls are
					// held up until it ends.
					Thread.Sleep(100); //intentionally add some time for acquire to work

					return err;
				}
				else
				{
					return new CyErr("Port has not been opened");
				}
			}
		}

        /// <summary>
        /// Passes the live target list to the transport manager's TryRefineTargets under both
        /// locks, taken in the same order as in EnumerateDevices.
        /// </summary>
        public void TryUpdateUnknownTargets()
        {
            BrinoVexMgr transportMgr = BrinoVexPlugin.GetAppPlugin().TransportManager;
            lock (BrinoVexUtils.TransportLock)
            lock (m_ppioLock)
            {
                transportMgr.TryRefineTargets(m_targets);
            }
        }

        public CyErr AcquireChannel()
        {
            CyErr err = CyErr.Ok;
            lock (m_ppioLock)
            {
                if (null == m_port)
                {
                    // Opens the port by channel name. If the channel is already acquired, nothing
                    // is done and Ok is returned.
                    err = m_channelMgr.PortMgrWrapper.OpenPort(Name, out m_port);
                    // A failed open drops targets left from an earlier session, so Targets cannot
                    // report devices on a port that is closed.
                    if (err.IsNotOk && m_targets.Count > 0)
                    {
                        m_targets = new List<IBrinoVexTarget>();
                    }
                }
            }

            return err;
        }

        public CyErr UnacquireChannel()
        {
            CyErr err;
            lock (m_ppioLock)
            {
                if (null != m_port)
                {
                    // m_port is cleared and the targets are emptied even if ClosePort fails, and
                    // that close error is still returned.
                    err = m_channelMgr.PortMgrWrapper.ClosePort(m_port);
                    m_targets = new List<IBrinoVexTarget>();
                    m_port = null;
                }
                else
                {
                    err = CyErr.Ok;
                }
            }

            return err;
        }

        /// <summary>
        /// Runs on the thread started by Acquire until m_swvThreadAbort is set. Each poll adds the
        /// port's SWV bytes to m_buffer and then pauses 20 ms.
        /// </summary>
        private void ReadSwvData()
        {
            byte[] swvBytes = null;
            CyErr result = CyErr.Ok;
            while (!m_swvThreadAbort)
            {
                if (null != m_port)
                {
                    // m_port is read without m_ppioLock, so this SWV request can run at the same
                    // time as packet calls on other threads.
                    result = m_port.RequestSwvPackets(out swvBytes);
                    if (result.IsOk && null != swvBytes)
                    {
                        lock (m_lock)
                        {
                            for (int j = 0; j < swvBytes.Length; j++)
                            {
                                m_buffer.Enqueue(swvBytes[j]);
                            }
                        }
                    }
                    Thread.Sleep(20);
                }
            }
        }

        /// <summary>
        /// The SWV reader is started only when m_activeProtocol includes the SWV flag, so a
        /// protocol must be applied first. Target initialization runs in every case.
        /// </summary>
        public CyErr Acquire(ICyUsableTarget target)
        {
            // A reader thread starts only when the active protocol includes the SWV flag. Calling
            // Acquire again stops the previous reader before starting a new one.
            if (((m_activeProtocol) & (PP_Accessor.CyTransferProtocol.SWV)) > PP_Accessor.CyTransferProtocol.NO_TRANSFER)
            {
                if (null != m_swvThread)
                {
                    m_swvThreadAbort = true;
                    // Join waits until the old reader has seen the flag and left its loop. Only
                    // then is the flag cleared and a new buffer created.
                    m_swvThread.Join();
                }
                if (m_swvThreadAbort)
                {
                    m_swvThreadAbort = false;
                }
                lock (m_lock)
                {
                    // A new queue throws away any SWV bytes left from the previous session.
                    m_buffer = new Queue<byte>(DEFAULT_SIZE);
                }
                m_swvThread = new Thread(ReadSwvData);
                m_swvThread.Start();
            }
            CyErr result = CyErr.Ok;
            if (result.IsOk)
            {
                result = target.Initialize(HANDLE);
            }
            
            return result;
        }

        /// <summary>
        /// Sets the stop flag without waiting for the reader to finish. The thread ends on its next
        /// loop check, and Dispose or the next Acquire joins it.
        /// </summary>
        public CyErr Unacquire(ICyUsableTarget target)
        {
            m_swvThreadAbort = true;
            if (null == m_port)
            {
                return new CyErr("Channel is not acquired");
            }

            return target.UnInitialize();
        }

        /// <summary>
        /// Matches T exactly against the single active protocol. When SWV is active, both
        /// ICySwvChannel and ICySwdChannel report true. A combined flag value such as SWD|SWV
        /// matches no case and gives false.
        /// </summary>
        public bool IsTransportActive<T>() where T : IBrinoVexChannel
        {
            bool res;
            PP_Accessor.CyTransferProtocol protocol;
            lock (m_ppioLock)
            {
                protocol = m_activeProtocol;
            }
            switch (protocol)
            {
                case PP_Accessor.CyTransferProtocol.JTAG:
                    res = typeof(T) == typeof(ICyJtagChannel);
                    break;
                case PP_Accessor.CyTransferProtocol.SWD:
                    res = typeof(T) == (typeof(ICySwdChannel));
                    break;
                case PP_Accessor.CyTransferProtocol.SWV:
                    res = (typeof(T) == typeof(ICySwvChannel) || typeof(T) == typeof(ICySwdChannel));
                    break;
                case PP_Accessor.CyTransferProtocol.I2C:
                    res = typeof(T) == typeof(ICyI2cChannel);
                    break;
                case PP_Accessor.CyTransferProtocol.ISSP:
                    res = typeof(T) == (typeof(ICyIsspChannel));
                    break;
                case PP_Accessor.CyTransferProtocol.SPI:
                    // An active SPI protocol reports true only for ICySpiChannel.
                    res = typeof(T) == (typeof(ICySpiChannel));
                    break;
                default:
                    res = false;
                    break;
            }
            return res;
        }

        #endregion

        #region IBrinoVexDeviceProperties
        public CyErr ResetDevices()
        {
            lock (m_ppioLock)
            {
                if (null != m_port)
                {
                    // Asks the port to toggle reset under m_ppioLock. Returns an error without
                    // touching the device when no port is open.
                    CyErr err = m_port.ToggleReset(false, 10);

                    return err;
                }
                else
                {
                    return new CyErr("Port has not been opened");
                }
            }
        }
        #endregion

        #region IBrinoVexProtocol

        /// <summary>
        /// Only an active SWV protocol counts as streaming. Combined or unknown values fall to the
        /// default and give false.
        /// </summary>
        public bool IsStreamingBased
        {
            get
            {
                PP_Accessor.CyTransferProtocol protocol;
                lock (m_ppioLock)
                {
                    protocol = m_activeProtocol;
                }
                switch (protocol)
                {
                    case PP_Accessor.CyTransferProtocol.SPI:
                    case PP_Accessor.CyTransferProtocol.JTAG:
                    case PP_Accessor.CyTransferProtocol.I2C:
                    case PP_Accessor.CyTransferProtocol.ISSP:
                    case PP_Accessor.CyTransferProtocol.SWD:
                        return false;
                    case PP_Accessor.CyTransferProtocol.SWV:
                        return true;
                    default:
                        return false;
                }
            }
        }
        #endregion

        #region ICyJtagChannelTransfer
        /// <summary>
        /// Empty unless JTAG is the active protocol. Otherwise it lists the enumerated targets from
        /// a copy of m_targets, in scan order.
        /// </summary>
        public IEnumerable<ICyJtagTarget> JtagChain
        {
            get
            {
                if (!IsTransportActive<ICyJtagChannel>())
                {
                    return Enumerable.Empty<ICyJtagTarget>();
                }

                // Unenumerated targets are filtered out, so chain positions refer only to devices
                // that answered the scan.
                return Targets.OfType<ICyJtagTarget>().Where(t => (t.IsEnumerated));
            }
        }

        /// <summary>
        /// Rejects targets with index -1 before doing any work. The packets are encoded against the
        /// current JtagChain, so the chain must match the device order.
        /// </summary>
        public CyErr SendPacket(ICyJtagTarget target, IEnumerable<CyJtagPacket> packets)
		{
			if (target.Index == -1)
			{
				return new CyErr("JTAG target does not have valid index");
			}

			List<KeyValuePair<int, int>> dataOffsets;
			// dataOffsets records where each packet's data sits in the stream.
			// ExtractJtagResultData uses it to copy the returned bits back into the packets.
			byte[] tmsTdi = BrinoVexUtils.ConvertToByteStream(packets, JtagChain, target.Index, out dataOffsets);

			lock (m_ppioLock)
			{
				if (null == m_port)
				{
					return new CyErr("Failed to send JTAG packet, port is not open");
				}

				byte[] result;
				CyErr err = m_port.SendJtagPacket(tmsTdi, out result);

				if (err.IsOk)
				{
					// Results are written into the packets only when the transfer succeeds. On
					// error the packets keep their earlier contents.
					BrinoVexUtils.ExtractJtagResultData(packets, result, dataOffsets);
				}

				return err;
			}
		}

		/// <summary>
		/// Conditional("DEBUG_JTAG") removes every call to this method unless that symbol is
		/// defined where the call is compiled.
		/// </summary>
		[Conditional("DEBUG_JTAG")]
		private static void LogJtagData(byte[] data, byte[] result, IEnumerable<CyJtagPacket> packets, List<KeyValuePair<int, int>> dataOffsets)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("TMS: ");
			for (int i = 0; i < data.Length; i++)
			{
			}

			sb.AppendLine().Append("TDI: ");
			for (int i = 0; i < data.Length; i++)
			{
			}

			sb.AppendLine().Append("INST:");
			foreach (var pair in dataOffsets)
			{
				var len = pair.Value;
			}

			sb.AppendLine().Append("TDO: ");
			for (int i = 0; i < result.Length; i++)
			{
			}

			sb.AppendLine().Append("DATA:");
			int bitOffset = 0;
			int pos = 0;
			using (var packetEnumerator = packets.GetEnumerator())
			{
				for (int i = 0; i < dataOffsets.Count; i++)
				{
					var dataOffset = dataOffsets[i];

					var target_pos = pos + dataOffset.Key;
					if (target_pos > bitOffset)
					{
						sb.Append(' ', target_pos - bitOffset);
					}
					packetEnumerator.MoveNext();
					var count = packetEnumerator.Current.Data.Length;
					bitOffset = target_pos + count;
					pos += dataOffset.Value * 4;
				}
			}
		}

		/// <summary>
		/// Appends the lowest numBits bits of value, least significant bit first. For example,
		/// value 6 with 4 bits appends "0110".
		/// </summary>
		[Conditional("DEBUG_JTAG")]
		private static void AppendBits(StringBuilder sb, int value, int numBits)
		{
			for (int bit = 0; bit < numBits; ++bit)
			{
				sb.Append((value & 1) != 0 ? '1' : '0');
				value >>= 1;
			}
		}

		/// <summary>
		/// Appends a bar followed by len-1 dashes. For example, len 3 appends "|--".
		/// </summary>
		[Conditional("DEBUG_JTAG")]
		private static void AppendRange(StringBuilder sb, int len)
		{
			if (len != 0) sb.Append('|');
			sb.Append('-', len - 1);
		}

		/// <summary>
		/// Appends to a temp-folder file named after the entry assembly and the process ID. Each
		/// entry is a round-trip ("o") timestamp, the data and a blank line.
		/// </summary>
		[Conditional("DEBUG_JTAG")]
		private static void LogJtagData(string data)
		{
			var path = Path.Combine(Path.GetTempPath(), string.Format("jtag_{0}_{1}.log", Assembly.GetEntryAssembly().GetName().Name, Process.GetCurrentProcess().Id));
			using (var file = new StreamWriter(path, true))
			{
				file.WriteLine(DateTimeOffset.Now.ToString("o"));
				file.WriteLine(data);
				file.WriteLine();
			}
		}

        /// <summary>
        /// The array holds the instruction-register size of every enumerated chain member, cut down
        /// to a byte. It is sent with targetId as JTAG_CHAIN_CONFIG.
        /// </summary>
        public CyErr SwitchTo(byte targetId)
        {
            lock (m_ppioLock)
            {
                byte[] numDevicesBeforeTarget = JtagChain.Select(t => (byte)t.InstrRegisterSize).ToArray();

                object[] params1 = new object[] { targetId, numDevicesBeforeTarget };
                return m_port.SetParameter("JTAG_CHAIN_CONFIG", params1);
            }
        }

        #endregion

        #region ICySwdTransfer

        /// <summary>
        /// With maxRetry of 1 or less, every packet goes in one transfer checked only for length.
        /// Otherwise each packet is sent alone and resent while the target answers WAIT.
        /// </summary>
        public CyErr SendPacket(ICySwdTarget target, IEnumerable<CySwdPacket> packets, int maxRetry)
        {
            lock (m_ppioLock)
            {
                CyErr err = CyErr.Ok;
                if (null == m_port)
                {
                    err = new CyErr("Failed to send SWD packet, port is not open");
                }
                else if (maxRetry <= 1)
                {
                    // Batch path: the reply must be exactly the length GetSwdResultLength predicts
                    // before any result data goes into the packets.
                    byte[] request = BrinoVexUtils.ConvertToByteStream(packets);
                    int expectedLength = BrinoVexUtils.GetSwdResultLength(packets);
                    byte[] result;
                    if ((err = m_port.SendSwdPacket(request, out result)).IsNotOk)
                    {
                        return err;
                    }

                    // A reply of the wrong length returns an error at once, and no packet is
                    // updated.
                    if (result.Length != expectedLength)
                    {
                        return new CyErr("Expected result length {0} from SWD request but received {1}", expectedLength, result.Length);
                    }

                    BrinoVexUtils.ExtractSwdResultData(packets, result);
                }
                else
                {
                    // Per-packet path: stops at the first packet whose transfer or length check
                    // fails. Packets already sent keep their results.
                    foreach (CySwdPacket packet in packets)
                    {
                        CySwdPacket[] tempPacket = new[] { packet };
                        byte[] request = BrinoVexUtils.ConvertToByteStream(tempPacket);
                        int expectedLength = BrinoVexUtils.GetSwdResultLength(tempPacket);

                        byte ack = 0;
                        byte[] result;
                        // The loop condition decrements retryCount after testing it, so maxRetry
                        // 50 gives up to 51 sends: the first try plus 50 WAIT retries.
                        int retryCount = maxRetry;
                        do
                        {
                            err = m_port.SendSwdPacket(request, out result);
                            if (err.IsNotOk)
                            {
                                break;
                            }

                            if (result.Length != expectedLength)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendFormat("Expected result length {0} from SWD request but received {1}", expectedLength, result.Length).AppendLine();
                                sb.Append("Request:  ").Append(string.Join(" ", request.Select(x => x.ToString("X2")))).AppendLine();
                                sb.Append("Response: ").Append(string.Join(" ", result.Select(x => x.ToString("X2")))).AppendLine();

                                err = new CyErr(sb.ToString());
                                if (m_channelMgr.PortMgrWrapper.LoggingEnabled)
                                {
                                    m_channelMgr.PortMgrWrapper.Log(err.Message);
                                }

                                break;
                            }

                            // If a reply longer than one byte ends in 0, that last byte is
                            // replaced by the first byte before extraction. For example, [0x01,
                            // 0x20, 0x00] becomes [0x01, 0x20, 0x01].
                            if (result.Length > 1 && result[result.Length - 1] == 0)
                            {
                                result[result.Length - 1] = result[0];
                            }

                            BrinoVexUtils.ExtractSwdResultData(tempPacket, result);

                            // The low three bits hold the SWD acknowledge. In SWD, 1 means OK and
                            // 2 means WAIT.
                            ack = (byte)(packet.Ack & 0x7);     //3:1
                            if (ack == 2)       // Wait
                            {
                                // Join on the current thread with a timeout acts as a 1 ms pause
                                // before the packet is resent.
                                Thread.CurrentThread.Join(1);
                            }
                        } while (ack == 2 && retryCount-- > 0);

                        if (err.IsNotOk)
                        {
                            break;
                        }

                        // A final acknowledge other than OK, including a WAIT that used up all
                        // retries, is only logged when logging is on. The returned error stays Ok.
                        if ((ack != 1) && m_channelMgr.PortMgrWrapper.LoggingEnabled)
                        {
                            m_channelMgr.PortMgrWrapper.Log("SWD ERROR IN PACKET: {0}: {1}", packet.Error.Message, packet);
                        }
                    }
                }

                return err;
            }
        }

        public CyErr SendPacket(ICySwdTarget target, IEnumerable<CySwdPacket> packets)
        {
            // The default overload uses the per-packet path with up to 50 WAIT retries per packet.
            return SendPacket(target, packets, 50);
        }

        /// <summary>
        /// Set once in the constructor from whether the channel name contains "CMSIS-DAP".
        /// </summary>
        public bool RequiresCmsisDapWorkaround { get; private set; }

        #endregion

        #region ICySwvChannel
        event EventHandler<CySwvEventArgs> ICySwvChannel.OnPacketsReceived
        {
            add { }
            remove { }
        }

        public bool ConfigureSwvSettings(int clock, CySwvEncoding encoding)
        {
            return true;
        }

        /// <summary>
        /// Fails unless the active protocol includes SWV. Otherwise it waits up to timeout
        /// milliseconds for data and returns everything buffered.
        /// </summary>
        public CyErr RequestSwvPackets(out byte[] result, uint timeout)
        {
            CyErr err = CyErr.Ok;
            result = new byte[0];

            if (m_activeProtocol.HasFlag(PP_Accessor.CyTransferProtocol.SWV))
            {
                lock (m_lock)
                {
                    // Waits in slices of up to 10 ms, checking the queue after each one. For
                    // example, a timeout of 25 waits 10, 10, then 5. Monitor.Wait releases m_lock
                    // during each slice, so the reader thread can enqueue bytes.
                    while (0 < timeout && 0 == m_buffer.Count)
                    {
                        uint waitTime = Math.Min(10, timeout);
                        timeout -= waitTime;
                        Monitor.Wait(m_lock, (int) waitTime);
                    }

                    // When nothing arrives before the timeout, or timeout is 0 and the queue is
                    // empty, the result is an empty array and the error is still Ok.
                    result = new byte[m_buffer.Count];
                    // The bytes are copied and then removed, so each call returns only what was
                    // buffered since the previous call.
                    m_buffer.CopyTo(result, 0);
                    m_buffer.Clear();
                }
            }
            else
            {
                err = new CyErr("Active channel is not in SWV mode");
            }

            return err;
        }

        public void ForceSync()
        {
        }
        #endregion

        #region ICyI2cTransfer

        /// <summary>
        /// outputLength comes from the packet encoding. It is passed to both the port and
        /// ExtractI2cResultData so the read part of the reply is split out consistently.
        /// </summary>
        public CyErr SendPacket(ICyI2cTarget target, CyI2cPacket packet)
        {
            int outputLength;
            byte[] wrData = BrinoVexUtils.ConvertToByteStream(packet, out outputLength);

            lock (m_ppioLock)
            {
                if (null == m_port)
                {
                    return new CyErr("Failed to send I2C packet, port is not open");
                }

                byte[] result;
                CyErr err = m_port.SendI2CPacket(wrData, outputLength, out result);
                if (err.IsOk)
                {
                    err = BrinoVexUtils.ExtractI2cResultData(packet, result, outputLength);
                }

                return err;
            }
        }

        /// <summary>
        /// Returns null when the manager cannot supply I2C settings for this port type. Otherwise
        /// it wraps those settings with the caller's settings in a handler bound to this channel.
        /// </summary>
        public CyI2cTransportHandler GetTransportHandler(ICyI2cSettings settings)
        {
            CyPortSettingsControl ctrl;
            CyErr err = CyErr.Ok;
            lock (m_ppioLock)
            {
                err = m_channelMgr.PortMgrWrapper.GetSettings(m_port.GetPortType(), PP_Accessor.CyTransferProtocol.I2C, out ctrl);
            }
            if (err.IsOk)
            {
                BrinoVexOptionsWrapper transportOptions = new BrinoVexOptionsWrapper(ctrl);
                CyI2cOptionsWrapper i2cSettings = new CyI2cOptionsWrapper(settings, transportOptions);

                return new CyI2cTransportHandler(this, i2cSettings);
            }        

            return null;
        }

        /// <summary>
        /// Makes I2C the active protocol through ApplyAllProperties. The manager's settings file is
        /// saved only if the port accepted the settings.
        /// </summary>
        public CyErr ApplyI2cSettings(ICyI2cSettings settings)
        {
            CyErr err = ApplyAllProperties(PP_Accessor.CyTransferProtocol.I2C);
            if (err.IsOk)
            {
                m_channelMgr.PortMgrWrapper.SaveSettings(ChannelMgr.SettingsFilePath);
            }

            return err;
        }
        #endregion

        #region ICySpiTransfer

        /// <summary>
        /// The reply is stored in packet.DataOut only when the transfer succeeds. On error DataOut
        /// keeps its earlier value.
        /// </summary>
        public CyErr SendPacket(CySpiPacket packet, ICySpiTarget target)
        {
            lock (m_ppioLock)
            {
                if (null == m_port)
                {
                    return new CyErr("Failed to send SPI packet, port is not open");

                }
                byte[] result;
                CyErr err = m_port.SendSpiPacket(10, packet.DataIn, out result);
                if (err.IsOk)
                {
                    packet.DataOut = result;
                }

                return err;
            }
        }

        /// <summary>
        /// Returns null when the manager cannot supply SPI settings for this port type. Otherwise
        /// it builds a handler bound to this channel.
        /// </summary>
        public CySpiTransportHandler GetTransportHandler(ICySpiSettings settings)
        {
            CyPortSettingsControl ctrl;
            CyErr err = CyErr.Ok;
            lock (m_ppioLock)
            {
                err = m_channelMgr.PortMgrWrapper.GetSettings(m_port.GetPortType(), PP_Accessor.CyTransferProtocol.SPI, out ctrl);
            }
            if (err.IsOk)
            {
                BrinoVexOptionsWrapper transportOptions = new BrinoVexOptionsWrapper(ctrl);
                return new CySpiTransportHandler(this, transportOptions, settings);
            }

            return null;
        }

        /// <summary>
        /// Makes SPI the active protocol through ApplyAllProperties. The manager's settings file is
        /// saved only if the port accepted the settings.
        /// </summary>
        public CyErr ApplySpiSettings(ICySpiSettings settings)
        {
            CyErr err = ApplyAllProperties(PP_Accessor.CyTransferProtocol.SPI);
            if (err.IsOk)
            {
                m_channelMgr.PortMgrWrapper.SaveSettings(ChannelMgr.SettingsFilePath);
            }

            return err;
        }

        #endregion

        /// <summary>
        /// Stops the SWV reader thread, then closes the port if it is open.
        /// </summary>
        public void Dispose()
        {
            m_swvThreadAbort = true;
            if (null != m_swvThread)
            {
                // Join waits for ReadSwvData to leave its loop, so no SWV read is in progress when
                // the port is closed below.
                m_swvThread.Join();
            }
            // UnacquireChannel checks m_port again under the lock, so a port closed by another
            // thread in between is handled.
            if (null != m_port)
            {
                UnacquireChannel();
            }
        }

        #region Custom methods/properties for TelteTiaProgrammer
        /// <summary>
        /// Returns an empty string when no port is open. ConfigureProperties and ApplyAllProperties
        /// read the port type the same way.
        /// </summary>
        public string PortType
        {
            get
            {
                lock (m_ppioLock)
                {
                    return (null != m_port) ? m_port.GetPortType() : string.Empty;
                }
            }
        }

        /// <summary>
        /// When no port is open, the out values are set to Unknown and an empty string, so callers
        /// always get defined values along with the error.
        /// </summary>
        internal CyErr GetPortVersion(out PP_Accessor.CyVersionStatus status, out string msg)
        {
            CyErr err = CyErr.Ok;
            lock (m_ppioLock)
            {
                if (null != m_port)
                {
                    err = m_port.GetPortVersion(out status, out msg);
                }
                else
                {
                    err = new CyErr("Port is not opened");
                    status = PP_Accessor.CyVersionStatus.Unknown;
                    msg = string.Empty;
                }
            }

            return err;
        }

        /// <summary>
        /// When no port is open, msg is set to an empty string and an error is returned.
        /// </summary>
        public CyErr GetPortInfo(out string msg)
        {
            CyErr err = CyErr.Ok;
            lock (m_ppioLock)
            {
                if (null != m_port)
                {
                    err = m_port.GetPortInfo(out msg);
                }
                else
                {
                    err = new CyErr("Port is not opened");
                    msg = "";
                }
            }

            return err;
        }

        /// <summary>
        /// Each entry is parsed with TryParseProperty. Protocol-valued entries pick the protocol
        /// and the rest are written to the port under it. The returned error is the last failure
        /// seen.
        /// </summary>
        public CyErr SetParameters(IDictionary<string, string> parameters)
        {
            CyErr err = CyErr.Ok;
            PP_Accessor.CyTransferProtocol proto = PP_Accessor.CyTransferProtocol.NO_TRANSFER;
            Dictionary<string, object> intSettings = new Dictionary<string, object>();

            foreach (var setting in parameters)
            {
                object value;
                // A key that fails to parse is reported but does not stop the loop. Later keys are
                // still processed, and a later failure replaces this error.
                if (TryParseProperty(setting.Key, setting.Value, out value))
                {
                    // Any entry that parses to a CyTransferProtocol (PROTOCOL, PINS or SHIFT_DIR)
                    // sets proto. If several appear, the last one in dictionary order wins.
                    if (value is PP_Accessor.CyTransferProtocol)
                    {
                        proto = (PP_Accessor.CyTransferProtocol)value;
                    }
                    else
                    {
                        intSettings.Add(setting.Key, value);
                    }
                }
                else
                {
                    err = new CyErr($"Failed to parse {setting.Key}: {setting.Value} is not valid");
                }
            }

            // Without a protocol no setting is written, and this error replaces any parse error
            // recorded above.
            if (0 == proto)
            {
                err = new CyErr("No protocol found in parameters");
            }
            else
            {
                foreach (var setting in intSettings)
                {
                    // A rejected setting is reported in the returned error. m_explicitProtocol is
                    // set even if some settings were rejected.
                    CyErr setErr = (null != m_port) ? m_port.SetParameter(proto, setting.Key, setting.Value) : new CyErr("Port is not opened");
                    if (setErr.IsNotOk) { err = setErr; }
                }

                m_explicitProtocol = proto;
            }

            return err;
        }
        #endregion
    }
}
